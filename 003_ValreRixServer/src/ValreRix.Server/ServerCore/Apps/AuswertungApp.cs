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
        readonly FormularService formularService;

        public AuswertungApp(SchuleServerState serverState, ServerCommandLineOptions options, string commandLine, DownloadService downloadService, DesktopService desktopService, FormularService formularService)
            : base(serverState, options, commandLine, downloadService, desktopService) {
            this.formularService = formularService;
        }

        public override BrowserSessionCollection Sessions => sessions;

        public override IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args) {
            if (serverState.UserServerStatus == UserServerStatus.NotRunning) {
                return null;
            }

            var topicFactory = CreateTopicFactory(browserSessionState, new MandantRedirector(new LicensingCheckRedirector()), typeof(StartseiteAuswertungViewModel), FindUser(browserSessionState));

            topicFactory.AddService(formularService, typeof(IFormularService));

            return topicFactory;
        }
    }
}
