using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using RenriNex.Remoting.Server;
using ValreRix.Configurator;
using Xunit;

namespace ValreRix.Tests.Server
{
    // ValreRix.Server.exe als eigener Prozess aus einer Kopie seines Ausgabeordners, mit einer config.xml für diese Maschine
    [Collection("Server")]
    public class ServerStartTests
    {
        /// <summary>
        /// Server build output for the same configuration as this test build. For example,
        /// "&lt;root&gt;/tests/ValreRix.Tests/bin/Debug/net48" leads to
        /// "&lt;root&gt;/build/ValreRix.Server/bin/Debug/net48".
        /// </summary>
        static readonly string serverOutput = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "build", "ValreRix.Server", "bin",
            new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48"));

        /// <summary>
        /// Unique per test. The server runs from a subfolder, and its automatic backups are
        /// expected in "Autosicherungen" directly under this folder.
        /// </summary>
        readonly string baseDir = Path.Combine(Path.GetTempPath(), "vrx-server-" + Guid.NewGuid().ToString("N"));
        readonly int port;

        /// <summary>
        /// Port 0 picks a free port, which is released for the server to use.
        /// </summary>
        public ServerStartTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        /// <summary>
        /// The version-named folder the server is copied into and started from.
        /// </summary>
        string ServerDir => Path.Combine(baseDir, "18.10.0.0");

        Process Start(Config config)
        {
            foreach (var file in Directory.GetFiles(serverOutput, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the output; +1 skips the separator. File.Copy
                // does not overwrite, so Start runs only once per test instance.
                var target = Path.Combine(ServerDir, file.Substring(serverOutput.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Removes any config.xml shipped in the output, so the server sees only the one
            // written here, or none at all.
            File.Delete(Path.Combine(ServerDir, "config.xml"));
            if (config != null)
            {
                // The server must listen on the free port that WaitUntilListening and Url use.
                config.ServerListenHttpPort = port;
                ConfigControl.WriteConfig(Path.Combine(ServerDir, "config.xml"), config);
            }
            var psi = new ProcessStartInfo("mono", "ValreRix.Server.exe --UpdateUrl http://127.0.0.1:1/")
            {
                WorkingDirectory = ServerDir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            var process = Process.Start(psi);
            // Stdout is redirected and drained asynchronously so a full pipe never blocks the
            // server. Stdin is redirected so "exit" can be sent.
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>
        /// Asserts the status code. Returns the body on success, or null when the expected status
        /// came back as an error response.
        /// </summary>
        static string Http(string method, string url, string body = null, int expected = 200)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = 60000;
            // A POST always sends a body, empty if none is given.
            if (body != null || method == "POST")
                using (var writer = new StreamWriter(request.GetRequestStream()))
                    writer.Write(body ?? "");
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Equal(expected, (int)response.StatusCode);
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                Assert.Equal(expected, (int)response.StatusCode);
                return null;
            }
        }

        string Url(string path) => $"http://127.0.0.1:{port}/{path}";

        void WaitUntilListening(Process server)
        {
            // Up to 240 tries at 500 ms apart, about 120 seconds. Stops early if the process has
            // exited.
            for (int i = 0; i < 240 && !server.HasExited; i++, System.Threading.Thread.Sleep(500))
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                }
            Assert.Fail("the server does not listen");
        }

        string Open(string appName, Dictionary<string, string> args) =>
            Http("POST", Url("remoting/open"), JsonConvert.SerializeObject(new InitCommand { AppName = appName, Args = args }));

        [Fact]
        public void ServerStartetBedientSeineRoutenUndEndetMitExitAufDerKonsole()
        {
            var config = ServerTests.CreateConfig();
            try
            {
                using (var server = Start(config))
                {
                    WaitUntilListening(server);

                    // Anmeldung mit falschem Passwort und an einer unbekannten Anwendung: die Sitzung wird mit dem Code geschlossen
                    var id = Open("", new Dictionary<string, string> { ["UserName"] = "lehrer", ["Password"] = "falsch" });
                    Assert.StartsWith("c;3002;", Http("POST", Url("remoting/receive/" + id)));
                    id = Open("gibtsnicht", new Dictionary<string, string> { ["UserName"] = "lehrer", ["Password"] = "falsch" });
                    Assert.StartsWith("c;3005;", Http("POST", Url("remoting/receive/" + id)));
                    id = Open("auswertung", new Dictionary<string, string> { ["UserName"] = "lehrer", ["Password"] = "falsch" });
                    Assert.StartsWith("c;3002;", Http("POST", Url("remoting/receive/" + id)));
                    // After the close reply has been delivered, the session answers 410.
                    Http("POST", Url("remoting/receive/" + id), expected: 410);
                    // die Verwaltung lässt ohne Benutzer jeden ein; ihre Startseite lädt unter Mono nicht (WPF): 3005
                    id = Open("admin", new Dictionary<string, string> { ["UserName"] = "admin", ["Password"] = "" });
                    Assert.StartsWith("c;3005;", Http("POST", Url("remoting/receive/" + id)));
                    // An unknown session id gives 404 for both receive and close.
                    Http("POST", Url("remoting/receive/4711"), expected: 404);
                    Http("POST", Url("remoting/close/4711"), expected: 404);

                    // Download, Protokoll und Formulare ohne das Token der Anwendung
                    Http("GET", Url("download?query=" + Guid.NewGuid()), expected: 404);
                    Http("PUT", Url("api/logexception"), "Fehler im Client", expected: 401);
                    Http("GET", Url("api/geteigeneformulare?IsSystem=false&MandantId=1&Token=" + Guid.NewGuid()), expected: 401);

                    // der Desktop-Client: Socket und Version des mitgelieferten ValreRix.Desktop.exe
                    var desktop = Http("POST", Url("desktopsocket/open"), JsonConvert.SerializeObject(new[] { Guid.NewGuid() }));
                    Http("POST", Url("desktopsocket/close/" + desktop));
                    Assert.Equal("18.10.0.0", Http("GET", Url("desktop/desktopversion")));
                    Assert.Equal("18.10.0.0", Http("GET", Url("desktop/moduleversion/ValreRix.PdfPrinter")));
                    Http("GET", Url("Desktop/log4net.dll")); // die Exe lädt ihre Referenzen vom Server (AssemblyResolver)

                    // beim Start wurde die Datenbank angelegt und eine Autosicherung geschrieben
                    Assert.NotEmpty(Directory.GetFiles(Path.Combine(baseDir, "Autosicherungen")));

                    // The server reads commands from standard input.
                    server.StandardInput.WriteLine("exit");
                    Assert.True(server.WaitForExit(120000));
                }
            }
            finally
            {
                // The server created the database at startup, so it is dropped even when an
                // assertion fails.
                ServerTests.DropDatabase(config);
            }
        }

        [Fact]
        public void ExitÜberDiePipeBeendetDenServer()
        {
            var config = ServerTests.CreateConfig();
            try
            {
                using (var server = Start(config))
                {
                    WaitUntilListening(server);
                    // The server also takes commands over this named pipe.
                    using (var pipe = new NamedPipeClientStream("ValreRixOnline"))
                    {
                        pipe.Connect(10000);
                        // Disposing the writer flushes "exit" and closes the pipe.
                        using (var writer = new StreamWriter(pipe))
                            writer.Write("exit");
                    }
                    Assert.True(server.WaitForExit(120000));
                    Assert.Equal(0, server.ExitCode);
                }
            }
            finally
            {
                ServerTests.DropDatabase(config);
            }
        }

        [Fact]
        public void OhneConfigEndetDerServerMitHinweis()
        {
            using (var server = Start(null))
            {
                // Without config.xml the server exits on its own and writes the reason to its log
                // under the server folder.
                Assert.True(server.WaitForExit(60000));
                Assert.Contains("config.xml existiert nicht", File.ReadAllText(Path.Combine(ServerDir, "log", "ValreRix.Server.log")));
            }
        }
    }
}
