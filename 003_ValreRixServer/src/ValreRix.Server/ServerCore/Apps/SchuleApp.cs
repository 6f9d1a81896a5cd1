using System;
using System.Collections.Generic;
using Plossum.CommandLine;
using RenriNex.Ambassador.Platform;
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Gemeinsames der drei Anwendungen des Servers: Anmeldung gegen die Benutzer der Datenbank und die Dienste,
    /// die die View-Models über Resolve<> finden.
    /// </summary>
    public abstract class SchuleApp : App {
        protected readonly SchuleServerState serverState;
        readonly string commandLine;
        readonly DownloadService downloadService;
        readonly DesktopService desktopService;

        protected SchuleApp(SchuleServerState serverState, ServerCommandLineOptions options, string commandLine, DownloadService downloadService, DesktopService desktopService)
            : base(options) {
            this.serverState = serverState;
            this.commandLine = commandLine;
            this.downloadService = downloadService;
            this.desktopService = desktopService;
        }

        public override bool CanAuthenticate() => true;

        public override bool Authenticate(string userName, string password, out string authError) =>
            UserService.Authenticate(serverState.ConfigurationService, userName, password, out authError) != null;

        protected TopicFactory CreateTopicFactory(BrowserSessionState browserSessionState, IRedirector redirector, Type typeRootWorkflow, User user) {
            var configurationService = serverState.ConfigurationService;
            var userSessionState = new UserSessionState(user);
            var persistenceServiceFactory = configurationService.CreatePersistenceServiceFactory(userSessionState.MandantId);
            var userOptions = new UserCommandLineOptions();

            new CommandLineParser(userOptions).Parse(commandLine, parseEmptyLine: false);

            var topicFactory = new TopicFactory(redirector, typeRootWorkflow, "", typeRootWorkflow.Assembly);

            topicFactory.AddService(configurationService, typeof(IConfigurationService));
            topicFactory.AddService(configurationService.FileSystemService, typeof(FileSystemService));
            topicFactory.AddService(configurationService.BackupService, typeof(IBackupService));
            topicFactory.AddService(persistenceServiceFactory, typeof(ItemPersistenceServiceFactory<BasisItemContext>));
            topicFactory.AddService(persistenceServiceFactory.CreatePersistenceService(null), typeof(ItemPersistenceService<BasisItemContext>));
            topicFactory.AddService(downloadService, typeof(DownloadService));
            topicFactory.AddService(desktopService, typeof(IDesktopService));
            topicFactory.AddService(browserSessionState, typeof(BrowserSessionState));
            topicFactory.AddService(userSessionState, typeof(UserSessionState));
            topicFactory.AddService(userOptions, typeof(UserCommandLineOptions));
            topicFactory.AddService(serverState, typeof(IAdminServerState));
            topicFactory.AddService(new UserService(configurationService, user), typeof(IUserService));

            return topicFactory;
        }

        protected User FindUser(BrowserSessionState browserSessionState) =>
            UserService.Authenticate(serverState.ConfigurationService, browserSessionState.UserName, browserSessionState.Password, out _);
    }
}
