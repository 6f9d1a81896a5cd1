using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using ValreRix.Desktop;
using ValreRix.ServerCore.Controllers;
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
            // Decode has to find the encoded part inside the whole file name, with its prefix and
            // the ".exe" ending.
            var exe = "ValreRix_Desktop_Integration_" + konfiguration.Encode() + ".exe";

            var gelesen = DesktopConfiguration.Decode(exe);
            Assert.Equal(("https", "schule.example", "8443", konfiguration.DesktopIds.Single()), (gelesen.Protocol, gelesen.Hostname, gelesen.Port, gelesen.DesktopIds.Single()));
            Assert.Equal(new Uri("https://schule.example:8443"), ServerConfiguration.Decode(exe).GetBaseUri());
            // A file name without an encoded part gives null rather than throwing.
            Assert.Null(DesktopConfiguration.Decode("ValreRix.Desktop.exe"));
        }

        [Fact]
        public void SettingsJsonBehältDieDesktopIdsUndNimmtDenServerDerNeuenExe()
        {
            // eine eigene settings.json statt der des Benutzers
            var install = new InstallMySelf();
            var settingsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-settings.json");
            // settingsPath is a private instance field, so it is set by reflection to point
            // WriteConfiguration at a temp file. If the field is renamed, GetField returns null
            // and this line throws.
            typeof(InstallMySelf).GetField("settingsPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(install, settingsPath);
            var (alt, neu) = (Guid.NewGuid(), Guid.NewGuid());
            File.WriteAllText(settingsPath, JsonConvert.SerializeObject(new DesktopConfiguration { Protocol = "http", Hostname = "altserver", DesktopIds = new[] { alt } }));
            try
            {
                // The exe name carries protocol, host, port and one desktop id between dollar
                // signs, separated by semicolons.
                var zusammen = install.WriteConfiguration(DesktopConfiguration.Decode($"ValreRix_Desktop_Integration_$https;neuserver;8443;{neu}$.exe"));

                // The id already in the file is kept first and the new one is appended. The server
                // fields come only from the new exe.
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
            var gemeldet = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
            EventHandler<ValueEventArgs<Exception>> melden = (s, e) => gemeldet.Enqueue(e.Value);
            // Built only for its side effect; the instance is not kept.
            new AppServer(new RequestSocketServer()); // wie beim Serverstart: setzt den AssembliesProvider, den ServerRepository braucht
            using (var server = StarteServer(new RequestSocketServer(), out var uri))
            {
                // A repository named by a fresh Guid keeps this test's appenders apart from every
                // other log4net repository in the process.
                var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
                GlobalContext.Properties["ExeFileName"] = "ValreRix.Tests";
                // The release configuration embedded in the assembly of ServerAppender, so the
                // appender setup tested is the one shipped.
                using (var config = typeof(ServerAppender).Assembly.GetManifestResourceStream("ValreRix.DesktopBase.log4net.release.config"))
                {
                    XmlConfigurator.Configure(repository, config);
                }

                // das Token, das der Server dem Modul mitgibt (FormularClientEditorViewModel → DesktopModuleInstance)
                ServerAppender.UriBase = uri;
                ServerAppender.Token = AppToken.Guid.ToString();
                ServerRepository.ExceptionThrown += melden;
                var log = LogManager.GetLogger(repository.Name, "FormularEditor");
                // An Info entry must not be reported. Together with the rejected token below, this
                // is why exactly one exception is expected.
                log.Info("nur eine Info");
                log.Error("Speichern fehlgeschlagen", new IOException("Datenträger voll"));
                // A token the server does not know makes it reject this error, so it never reaches
                // ExceptionThrown.
                ServerAppender.Token = Guid.NewGuid().ToString();
                log.Error("mit fremdem Token abgewiesen");
                // UriBase and the handler are static and are reset here so they do not carry over
                // into other tests.
                ServerAppender.UriBase = null;
                ServerRepository.ExceptionThrown -= melden;
                // Shutdown closes the appenders before the reported exceptions are checked.
                repository.Shutdown();

                var fehler = Assert.IsType<ClientException>(Assert.Single(gemeldet));
                Assert.Contains("Speichern fehlgeschlagen", fehler.Message);
                Assert.Contains("System.IO.IOException: Datenträger voll", fehler.Message);
            }
        }

        [Fact]
        public async Task ReceiverEmpfängtEineDesktopMessageVomDesktopsocket()
        {
            var sockets = new RequestSocketServer();
            using (var server = StarteServer(sockets, out var uri))
            {
                var desktops = new DesktopService(sockets, Path.GetTempPath());
                var desktopId = Guid.NewGuid();
                var empfangen = new TaskCompletionSource<string>();
                // Code that posts to this context keeps running on pool threads that have the same
                // context installed.
                SynchronizationContext.SetSynchronizationContext(new PoolContext()); // wie der Dispatcher der Desktop-App
                var receiver = new Receiver(uri, new[] { desktopId });
                receiver.MessageReceived += (s, e) => empfangen.TrySetResult(e.Message);
                receiver.Start();

                // Polls at most 100 times at 50 ms, about 5 seconds, so the message is sent only
                // once the server has registered the id and the receiver is online.
                for (var i = 0; i < 100 && !(desktops.IsRegistered(desktopId) && receiver.IsOnline); i++)
                {
                    await Task.Delay(50);
                }
                Assert.True(receiver.IsOnline);
                desktops.Send(desktopId, new DesktopMessage(DesktopModuleDescription.FormularEditor, "{\"Name\":\"Zeugnis\"}"));

                // The 10-second delay bounds the wait; if nothing arrives, Assert.Same fails
                // instead of hanging.
                Assert.Same(empfangen.Task, await Task.WhenAny(empfangen.Task, Task.Delay(10000)));
                var nachricht = JsonConvert.DeserializeObject<DesktopMessage>(await empfangen.Task);
                Assert.Equal(("ValreRix.FormularEditor", "{\"Name\":\"Zeugnis\"}"), (nachricht.ModuleName, nachricht.Message));

                receiver.Stop();
                Assert.False(receiver.IsOnline);
                // Stop also removes the registration on the server side.
                Assert.False(desktops.IsRegistered(desktopId));
            }
        }

        private class PoolContext : SynchronizationContext
        {
            /// <summary>
            /// Installs itself on the pool thread before running the callback, so nested posts use
            /// this context too.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); });
        }

        // die Controller des Servers (DesktopSocketController, LoggingController, …) wie in ServerTests.DesktopRoutenAntwortenDemDesktopClient
        private static IWebHost StarteServer(RequestSocketServer sockets, out Uri uri)
        {
            // Port 0 makes the OS pick a free port. The listener is stopped again so Kestrel can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            uri = new Uri($"http://127.0.0.1:{port}/");
            var host = new WebHostBuilder()
                .UseKestrel(o => o.Listen(IPAddress.Loopback, port))
                .ConfigureServices(services => services.AddSingleton<Func<Type, RequestSocketServer>>(type => sockets)
                    .AddSingleton<IHttpContextAccessor, HttpContextAccessor>().AddMvc().AddApplicationPart(typeof(DesktopSocketController).Assembly))
                .Configure(app => app.UseMvc())
                .Build();
            host.Start();
            return host;
        }
    }
}
