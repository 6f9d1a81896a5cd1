using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using ValreRix.Desktop;
using Xunit;

namespace ValreRix.Tests.Desktop
{
    public class DesktopTests
    {
        [Fact]
        public void KonfigurationAusDemDateinamenDerExe()
        {
            // so benennt der Server (DesktopDialogModel) die Exe, die er zum Herunterladen anbietet
            var konfiguration = new DesktopConfiguration { Protocol = "https", Hostname = "schule.example", Port = "8443", DesktopIds = new[] { Guid.NewGuid() } };
            var exe = "ValreRix_Desktop_Integration_" + konfiguration.Encode() + ".exe";

            var gelesen = DesktopConfiguration.Decode(exe);
            Assert.Equal(("https", "schule.example", "8443", konfiguration.DesktopIds.Single()), (gelesen.Protocol, gelesen.Hostname, gelesen.Port, gelesen.DesktopIds.Single()));
            Assert.Equal(new Uri("https://schule.example:8443"), ServerConfiguration.Decode(exe).GetBaseUri());
            Assert.Null(DesktopConfiguration.Decode("ValreRix.Desktop.exe"));
        }

        [Fact]
        public void SettingsJsonBehältDieDesktopIdsUndNimmtDenServerDerNeuenExe()
        {
            var install = new InstallMySelf();
            var settingsPath = (string)typeof(InstallMySelf).GetField("settingsPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(install);
            Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
            var (alt, neu) = (Guid.NewGuid(), Guid.NewGuid());
            File.WriteAllText(settingsPath, JsonConvert.SerializeObject(new DesktopConfiguration { Protocol = "http", Hostname = "altserver", DesktopIds = new[] { alt } }));
            try
            {
                var zusammen = install.WriteConfiguration(DesktopConfiguration.Decode($"ValreRix_Desktop_Integration_$https;neuserver;8443;{neu}$.exe"));

                Assert.Equal(new[] { alt, neu }, zusammen.DesktopIds);
                // beim nächsten Start liest der AssemblyResolver daraus den Server, von dem er die DLLs lädt
                Assert.Equal(new Uri("https://neuserver:8443"), ServerConfigurationSerializer.Deserialize(File.ReadAllText(settingsPath)).GetBaseUri());
            }
            finally
            {
                File.Delete(settingsPath);
            }
        }

        [Fact]
        public void ServerAppenderSchicktEinenProtokolliertenFehlerAnApiLogexception()
        {
            using (var server = new TestServer())
            {
                var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
                GlobalContext.Properties["ExeFileName"] = "ValreRix.Tests";
                using (var config = typeof(ServerAppender).Assembly.GetManifestResourceStream("ValreRix.DesktopBase.log4net.release.config"))
                {
                    XmlConfigurator.Configure(repository, config);
                }

                var token = Guid.NewGuid().ToString();
                ServerAppender.UriBase = server.Uri;
                ServerAppender.Token = token;
                var log = LogManager.GetLogger(repository.Name, "FormularEditor");
                log.Info("nur eine Info");
                log.Error("Speichern fehlgeschlagen", new IOException("Datenträger voll"));
                ServerAppender.UriBase = null;

                var anfrage = Assert.Single(server.Anfragen);
                Assert.Equal("PUT /api/logexception?Token=" + token, anfrage.Split('\n')[0]);
                Assert.Contains("Speichern fehlgeschlagen", anfrage);
                Assert.Contains("System.IO.IOException: Datenträger voll", anfrage);
                repository.Shutdown();
            }
        }

        [Fact]
        public async Task ReceiverEmpfängtEineDesktopMessageVomDesktopsocket()
        {
            using (var server = new TestServer())
            {
                var desktops = new DesktopService(server.Sockets, Path.GetTempPath());
                var desktopId = Guid.NewGuid();
                var empfangen = new TaskCompletionSource<string>();
                SynchronizationContext.SetSynchronizationContext(new PoolContext()); // wie der Dispatcher der Desktop-App
                var receiver = new Receiver(server.Uri, new[] { desktopId });
                receiver.MessageReceived += (s, e) => empfangen.TrySetResult(e.Message);
                receiver.Start();

                for (var i = 0; i < 100 && !(desktops.IsRegistered(desktopId) && receiver.IsOnline); i++)
                {
                    await Task.Delay(50);
                }
                Assert.True(receiver.IsOnline);
                desktops.Send(desktopId, new DesktopMessage(DesktopModuleDescription.FormularEditor, "{\"Name\":\"Zeugnis\"}"));

                Assert.Same(empfangen.Task, await Task.WhenAny(empfangen.Task, Task.Delay(10000)));
                var nachricht = JsonConvert.DeserializeObject<DesktopMessage>(await empfangen.Task);
                Assert.Equal(("ValreRix.FormularEditor", "{\"Name\":\"Zeugnis\"}"), (nachricht.ModuleName, nachricht.Message));

                receiver.Stop();
                Assert.False(receiver.IsOnline);
                Assert.False(desktops.IsRegistered(desktopId));
            }
        }

        private class PoolContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); });
        }

        // steht für die Routen des Servers: /desktopsocket/open|receive|close auf 010's RequestSocketServer, /api/* zeichnet auf
        private class TestServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public TestServer()
            {
                var port = new TcpListener(IPAddress.Loopback, 0);
                port.Start();
                Uri = new Uri($"http://localhost:{((IPEndPoint)port.LocalEndpoint).Port}/");
                port.Stop();
                listener.Prefixes.Add(Uri.ToString());
                listener.Start();
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        var context = await listener.GetContextAsync();
                        _ = Task.Run(() => Beantworte(context));
                    }
                });
            }

            public Uri Uri { get; }

            public RequestSocketServer Sockets { get; } = new RequestSocketServer();

            public System.Collections.Concurrent.ConcurrentQueue<string> Anfragen { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();

            private async Task Beantworte(HttpListenerContext context)
            {
                var request = context.Request;
                var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                var pfad = request.Url.AbsolutePath.Split('/');
                string antwort = null;
                try
                {
                    switch (pfad[1] == "desktopsocket" ? pfad[2] : "api")
                    {
                        case "open": antwort = Sockets.ProcessRequestOpen(body, request.RemoteEndPoint.Address).ToString(); break;
                        case "receive": antwort = await Sockets.ProcessRequestReceiveAsync(int.Parse(pfad[3])); break;
                        case "close": Sockets.ProcessRequestClose(int.Parse(pfad[3])); break;
                        default: Anfragen.Enqueue($"{request.HttpMethod} {request.Url.PathAndQuery}\n{body}"); break;
                    }
                }
                catch (RequestSocketServer.SessionClosedException)
                {
                    context.Response.StatusCode = 410;
                }
                using (var writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.Write(antwort ?? "");
                }
            }

            public void Dispose() => listener.Close();
        }
    }
}
