using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Configurator;
using SchuleConfig = ValreRix.Configurator.Config;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Dienste über der Datenbank, die config.xml nennt (lokal oder auf einem Firebird-Server).
    /// </summary>
    public class ConfigurationService : IConfigurationService {
        readonly IConnectionDescription connectionDescription;

        public ConfigurationService(SchuleConfig config) {
            connectionDescription = config.DbType == DbTypes.Network
                ? BasismodulFactory.CreateConnectionDescription(new NetworkConfig {
                    Server = config.DbNetworkServer,
                    Port = config.DbNetworkPort,
                    Alias = config.DbNetworkAlias,
                    DbUser = config.DbNetworkUser,
                    DbPassword = config.DbNetworkPassword
                })
                : BasismodulFactory.CreateConnectionDescription(config.DbLocalPath);

            // Datenbank anlegen oder öffnen und auf den aktuellen Stand bringen
            BasismodulFactory.CreateDatabaseIfNotExists(connectionDescription);
            BasismodulFactory.CheckForDatenbankanpassung(connectionDescription);

            FileSystemService = new FileSystemService();
            BackupService = new BackupService(connectionDescription);
        }

        public FileSystemService FileSystemService { get; }

        public IBackupService BackupService { get; }

        public ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(int? mandantId = null) =>
            BasismodulFactory.CreatePersistenceServiceFactory(connectionDescription, mandantId);
    }
}
