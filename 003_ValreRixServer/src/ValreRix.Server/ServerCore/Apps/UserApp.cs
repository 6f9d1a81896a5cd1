using System.Collections.Generic;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Die Anwendung der Schulverwaltung (App-Name ""): Startseite nach Lizenzprüfung und Ersteinrichtung des Schuljahres.
    /// </summary>
    public class UserApp : SchuleApp {
        readonly FormularService formularService;

        public UserApp(SchuleServerState serverState, ServerCommandLineOptions options, string commandLine, DownloadService downloadService, DesktopService desktopService, FormularService formularService)
            : base(serverState, options, commandLine, downloadService, desktopService) {
            this.formularService = formularService;
        }

        public override BrowserSessionCollection Sessions => serverState.BrowserSessions;

        public override IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args) {
            // während der Wartung (Administration) keine neuen Sitzungen
            if (serverState.UserServerStatus == UserServerStatus.NotRunning) {
                return null;
            }

            var topicFactory = CreateTopicFactory(browserSessionState, new MandantRedirector(new UserInitRedirector(new LicensingCheckRedirector())), typeof(StartseiteInitViewModel), FindUser(browserSessionState));

            topicFactory.AddService(formularService, typeof(IFormularService));

            return topicFactory;
        }
    }
}
