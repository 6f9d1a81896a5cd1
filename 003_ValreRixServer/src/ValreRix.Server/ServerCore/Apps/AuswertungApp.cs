using System.Collections.Generic;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Die Auswertungen (App-Name "auswertung").
    /// </summary>
    public class AuswertungApp : SchuleApp {
        readonly BrowserSessionCollection sessions = new BrowserSessionCollection();

        public AuswertungApp(SchuleServerState serverState, ServerCommandLineOptions options, string commandLine, DownloadService downloadService, DesktopService desktopService)
            : base(serverState, options, commandLine, downloadService, desktopService) {
        }

        public override BrowserSessionCollection Sessions => sessions;

        public override IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args) =>
            serverState.UserServerStatus == UserServerStatus.NotRunning
                ? null
                : CreateTopicFactory(browserSessionState, new LicensingCheckRedirector(), typeof(StartseiteAuswertungViewModel), FindUser(browserSessionState));
    }
}
