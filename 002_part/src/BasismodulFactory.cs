/*
 * Static entry points that connect a Firebird connection description to the Basismodul persistence
 * setup. The overloads that take a path build an FbLocalConnectionDescription and forward to the
 * overloads that take an IConnectionDescription. Building a persistence service factory reads and
 * deserializes the Stammdaten XML file from FileSystemService. Creating and checking the database
 * are passed on to FbBasismodulDatenbankanpassung and its current schema version.
 */
using ValreRix.Configurator;
using RenriNex.Entities;
using System.IO;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Fabrik für die Erzeugung von BasisItemPersistenceService.
    /// </summary>
    public static class BasismodulFactory
    {
        public static BasisItemContext CreateContext(string pathDb)
        {
            return CreateContext(CreateConnectionDescription(pathDb), null);
        }

        public static BasisItemContext CreateContext(IConnectionDescription connectionDescription, System.DisposableObject owner = null)
        {
            // Passes null to CreatePersistenceService and creates the context with the given
            // owner, which may be null.
            return CreatePersistenceServiceFactory(connectionDescription).CreatePersistenceService(null).CreateContext(owner);
        }

        public static ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(string pathDb)
        {
            return CreatePersistenceServiceFactory(CreateConnectionDescription(pathDb));
        }

        public static ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory(
            IConnectionDescription connectionDescription,
            int? mandantId = null
            )
        {
            // The Stammdaten file is read again on every call, and the optional mandantId is
            // passed into the context parameter. The reader is disposed once the factory has been
            // built.
            using (TextReader reader = new StreamReader(new FileSystemService().StammdatenFile))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(Stammdaten));
                var contextParam = new BasisItemContextParam((Stammdaten)deserializer.Deserialize(reader), mandantId);
                return new BasisItemPersistenceServiceFactory(connectionDescription, contextParam);
            }
        }

        public static void CreateDatabaseIfNotExists(string pathDb)
        {
            CreateDatabaseIfNotExists(CreateConnectionDescription(pathDb));
        }

        public static void CreateDatabaseIfNotExists(IConnectionDescription connectionDescription)
        {
            // The dataset comes from the item metadata of the assembly that contains Anchor, and a
            // new database is stamped with DatabaseCurrentVersion.
            connectionDescription.CreateDatabaseIfNotExists(
                ItemMetadata.GetMetadata(typeof(Anchor).Assembly).CreateDataSet(),
                FbBasismodulDatenbankanpassung.DatabaseCurrentVersion
                );
        }

        public static void CheckForDatenbankanpassung(IConnectionDescription connectionDescription)
        {
            new FbBasismodulDatenbankanpassung().CheckForDatenbankanpassung(connectionDescription);
        }

        public static IConnectionDescription CreateConnectionDescription(string pathDb)
        {
            // Local database files use FbLocalConnectionDescription, while the NetworkConfig
            // overload below uses FbServerConnectionDescription.
            return new Entities.DataAccess.Firebird.FbLocalConnectionDescription(pathDb);
        }

        public static IConnectionDescription CreateConnectionDescription(NetworkConfig networkConfig)
        {
            return new Entities.DataAccess.Firebird.FbServerConnectionDescription(networkConfig);
        }
    }
}
