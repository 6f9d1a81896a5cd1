using System.Collections.Generic;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Platform;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Die Administration (App-Name "admin"): Schulen, Benutzer, Sicherung, Sitzungen, Beenden.
    /// Solange es keinen Benutzer gibt (erster Start), führt sie ohne Passwort zur Ersteinrichtung (Seriennummer, erster Benutzer).
    /// </summary>
    public class AdminApp : SchuleApp {
        readonly BrowserSessionCollection sessions = new BrowserSessionCollection();

        public AdminApp(SchuleServerState serverState, ServerCommandLineOptions options, string commandLine, DownloadService downloadService, DesktopService desktopService)
            : base(serverState, options, commandLine, downloadService, desktopService) {
        }

        public override BrowserSessionCollection Sessions => sessions;

        public override bool Authenticate(string userName, string password, out string authError) {
            authError = null;

            return !UserService.AnyUser(serverState.ConfigurationService) || base.Authenticate(userName, password, out authError);
        }

        public override IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args) =>
            CreateTopicFactory(browserSessionState, new InitSerialRedirector(new InitUserRedirector()), typeof(AdminStartseiteViewModel), FindUser(browserSessionState));
    }
}
