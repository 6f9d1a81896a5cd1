using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using Xunit;

namespace ValreRix.Tests.Remoting
{
    public class AppServerTests
    {
        /// <summary>
        /// Minimal options: no user or password, zero latency and bandwidth, no trace directory.
        /// </summary>
        private class Options : IRemoteOptions
        {
            public string UserName => null;
            public string Password => null;
            public int Latency => 0;
            public int BandwidthUpload => 0;
            public int BandwidthDownload => 0;
            public string TraceDir => null;
        }

        // eine App, die nur die Anmeldung kennt: ohne Wurzel, denn deren View-Models brauchen WPF
        private class TestApp : App
        {
            public bool KannAnmelden = true;

            public TestApp() : base(new Options()) { }

            public override BrowserSessionCollection Sessions { get; } = new BrowserSessionCollection();

            public override bool CanAuthenticate() => KannAnmelden;

            public override bool Authenticate(string userName, string password, out string authError)
            {
                authError = "Benutzername oder Passwort falsch";
                return false;
            }

            /// <summary>
            /// Never reached: each case below is closed before a root would be created.
            /// </summary>
            public override IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args) => null;
        }

        [Fact]
        public async Task InitCommandOhnePassendeAppOderAnmeldungWirdMitCloseCodeGeschlossen()
        {
            var (server, _) = SocketServerTests.Server();
            // The wrapper turns a session close into a "c;code;reason" reply on the next receive.
            var appServer = new AppServer(new RenriNex.Ambassador.Remoting.CloseCodeWebSocketServer(server));
            var app = new TestApp();
            appServer.RegisterApp(app, "admin");

            async Task<string> Öffnen(string appName, Dictionary<string, string> args)
            {
                var init = JsonHelper.SerializeObject(new InitCommand { AppName = appName, Args = args });
                return await server.ProcessRequestReceiveAsync(server.ProcessRequestOpen(init, IPAddress.Loopback));
            }

            // Close codes as the cases below produce them. 3005 is an unknown app, with the
            // exception type in the reason. 3001 is no UserName/Password args. 3002 is rejected
            // credentials, with authError as the reason. 3003 is CanAuthenticate returning false,
            // even with credentials.
            Assert.StartsWith("c;3005;System.Collections.Generic.KeyNotFoundException", await Öffnen("auswertung", new Dictionary<string, string>()));
            Assert.Equal("c;3001;", await Öffnen("admin", new Dictionary<string, string>()));
            var benutzer = new Dictionary<string, string> { ["UserName"] = "admin", ["Password"] = "falsch" };
            Assert.Equal("c;3002;Benutzername oder Passwort falsch", await Öffnen("admin", benutzer));
            app.KannAnmelden = false;
            Assert.Equal("c;3003;", await Öffnen("admin", benutzer));
        }
    }
}
