using System;
using System.Collections.Generic;
using log4net;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using SchuleConfig = ValreRix.Configurator.Config;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Zustand des Servers: Datenbank und Dienste, Sitzungen der Benutzer-Anwendung, Wartung und Beenden (für die Administration).
    /// </summary>
    public class SchuleServerState : IAdminServerState {
        static readonly ILog log = LogManager.GetLogger(typeof(SchuleServerState));

        UserServerStatus userServerStatus = UserServerStatus.Running;

        public SchuleServerState(ServerCommandLineOptions options, SchuleConfig config) {
            Options = options;
            ConfigurationService = new ConfigurationService(config);
            Update = new Update(options, ConfigurationService);
            Update.StartBackGroundThread();
        }

        public ServerCommandLineOptions Options { get; }

        public ConfigurationService ConfigurationService { get; }

        /// <summary>Automatisches Update (fragt den Update-Server der Option UpdateUrl)</summary>
        public Update Update { get; }

        /// <summary>Beenden wurde angefordert (Administration)</summary>
        public event EventHandler ShutdownExecuted;

        public event EventHandler UserServerStatusChanged;

        public BrowserSessionCollection BrowserSessions { get; } = new BrowserSessionCollection();

        public DisposedObjectCollectionProvider MemoryState { get; } = new DisposedObjectCollectionProvider();

        public UserServerStatus UserServerStatus {
            get => userServerStatus;
            private set {
                userServerStatus = value;
                UserServerStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RequestShutdown() {
            log.Info("Shutdown requested");
            ShutdownExecuted?.Invoke(this, EventArgs.Empty);
        }

        public void StartUserServer() => UserServerStatus = UserServerStatus.Running;

        /// <summary>Benutzer-Anwendung anhalten: keine Anmeldungen mehr, offene Sitzungen schließen</summary>
        public void Shutdown() {
            UserServerStatus = UserServerStatus.NotRunning;
            BrowserSessions.CloseAllSessions();
        }

        public IEnumerable<string> GetAutoBackups() => ConfigurationService.BackupService.GetAutoBackups();

        public void Backup(string fileName) => ConfigurationService.BackupService.Backup(fileName);

        public void Restore(string fileName) => ConfigurationService.BackupService.Restore(fileName);
    }
}
