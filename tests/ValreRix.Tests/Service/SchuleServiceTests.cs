using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace ValreRix.Tests.Service
{
    // Der Dienst läuft interaktiv als eigener Prozess; ein kleines Testprogramm spielt ValreRix.Server.exe.
    public class SchuleServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "vrx-service-" + Guid.NewGuid().ToString("N"));

        void Version(string version, bool ok)
        {
            var target = Path.Combine(dir, version);
            Directory.CreateDirectory(target);
            // VERSION is replaced in the source, so each compiled server reports its own version
            // in the log.
            var source = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service", "FakeServer.cs.txt")).Replace("VERSION", version);
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll" }, Path.Combine(target, "ValreRix.Server.exe")) { GenerateExecutable = true };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.False(result.Errors.HasErrors, string.Join("\n", result.Output));
            // _ok.txt marks a version as valid; the first test expects 14.2.0 to start, not the
            // newer 15.0.0 without it.
            if (ok)
                File.WriteAllText(Path.Combine(target, "_ok.txt"), "");
        }

        Process StartService()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValreRix.Service.exe"), Path.Combine(dir, "ValreRix.Service.exe"));
            // It runs under mono; stdin is redirected to send "exit" and stdout to read the
            // console messages.
            var psi = new ProcessStartInfo("mono", "ValreRix.Service.exe")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            return Process.Start(psi);
        }

        string Log(int lines)
        {
            var file = Path.Combine(dir, "log.txt");
            // Polls up to 300 × 100 ms = 30 s for at least the given number of log lines, then
            // returns whatever is there, or "" if there is no file.
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
                if (File.Exists(file) && File.ReadAllLines(file).Length >= lines)
                    break;
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        [Fact]
        public void StartetNeuesteGültigeVersionAusCurrentStartetNachExitNullNeuUndBeendetSieÜberDiePipe()
        {
            Version("14.1.0", ok: false);
            Version("14.2.0", ok: true);
            Version("15.0.0", ok: false);
            // Exit code 0 makes the service restart the server, giving two start lines.
            File.WriteAllText(Path.Combine(dir, "exitcode"), "0");

            using (var service = StartService())
            {
                Assert.Equal("start 14.2.0 current\nstart 14.2.0 current\n", Log(2));
                // The 14.2.0 folder is gone and the log says current, so the chosen version runs
                // from current.
                Assert.False(Directory.Exists(Path.Combine(dir, "14.2.0")));

                service.StandardInput.WriteLine("exit");
                Assert.True(service.WaitForExit(30000));
                Assert.Contains("All services stopped.", service.StandardOutput.ReadToEnd());
            }
            // Log(3) waits for the third line, written on the pipe exit.
            Assert.EndsWith("pipe exit\n", Log(3));
        }

        [Fact]
        public void EndetDerServerMitFehlercodeHältSichDerDienstAn()
        {
            Version("14.1.0", ok: false);
            // Here the only version has no _ok.txt and still gets started; exit code 2 makes it
            // end with an error.
            File.WriteAllText(Path.Combine(dir, "exitcode"), "2");

            using (var service = StartService())
            {
                var output = service.StandardOutput;
                string line;
                while ((line = output.ReadLine()) != null && !line.Contains("Server terminated with error"))
                {
                }
                Assert.NotNull(line);
                // A single start line: after an error exit the server is not restarted.
                Assert.Equal("start 14.1.0 current\n", Log(1));
                service.StandardInput.WriteLine("exit");
                Assert.True(service.WaitForExit(30000));
            }
        }
    }
}
