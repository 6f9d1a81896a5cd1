using System;
using System.IO;
using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;
using RenriNex.Entities;
using RenriNex.Entities.DataAccess.Firebird;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Configurator;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    /// <summary>
    /// Every class marked [Collection("Basismodul")] shares one BasismodulDatenbank, which xUnit
    /// creates once and disposes after the last of those tests. The tests then run one after
    /// another, so each test that changes shared state (version, school year) must put it back.
    /// </summary>
    [CollectionDefinition("Basismodul")]
    public class BasismodulCollection : ICollectionFixture<BasismodulDatenbank>
    {
    }

    /// <summary>
    /// A new Basismodul database on the Firebird server (see Entities/firebird-setup.sh), created by BasismodulFactory,
    /// with one school (Mandant) in the school year 2024, opened for it through the program's factory chain.
    /// </summary>
    public class BasismodulDatenbank : IDisposable
    {
        public BasismodulDatenbank()
        {
            // The order matters: the database must exist before a context can open it, and the
            // school must be saved before the factory is built, because the factory needs its Id.
            ConnectionDescription = CreateConnectionDescription();
            BasismodulFactory.CreateDatabaseIfNotExists(ConnectionDescription);
            using (var context = BasismodulFactory.CreateContext(ConnectionDescription))
            {
                var schule = context.Create<Schule>();
                schule.Schulname = "Grundschule am Bach";
                schule.LaufendesSchuljahr = 2024;
                context.Save();
                SchuleId = schule.Id;
            }
            // The factory and the service are bound to this one school (Mandant) by its Id.
            Factory = BasismodulFactory.CreatePersistenceServiceFactory(ConnectionDescription, SchuleId);
            Service = Factory.CreatePersistenceService(null);
        }

        public static IConnectionDescription CreateConnectionDescription()
        {
            // The password comes from the environment variable, or else from the server's
            // SYSDBA.password file. The regex takes what follows ISC_PASSWORD=, leaving out an
            // opening quote and stopping at a quote or line end.
            var password = Environment.GetEnvironmentVariable("VALRERIX_FB_PASSWORD")
                ?? Regex.Match(File.ReadAllText("/etc/firebird/3.0/SYSDBA.password"), "ISC_PASSWORD=\"?([^\"\\n]*)").Groups[1].Value;
            var folder = Environment.GetEnvironmentVariable("VALRERIX_FB_DATA") ?? "/var/lib/firebird/3.0/data";
            return BasismodulFactory.CreateConnectionDescription(new NetworkConfig
            {
                Server = Environment.GetEnvironmentVariable("VALRERIX_FB_SERVER") ?? "localhost",
                Port = 3050,
                Alias = Path.Combine(folder, $"valrerix-basis-{Guid.NewGuid():N}.fdb"),
                DbUser = "SYSDBA",
                DbPassword = password
            });
        }

        public static void Drop(IConnectionDescription connectionDescription)
        {
            // Clearing the pools first means no idle pooled connection still holds the database
            // when it is dropped.
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase(connectionDescription.ConnectionString);
        }

        public IConnectionDescription ConnectionDescription { get; }

        public ItemPersistenceServiceFactory<BasisItemContext> Factory { get; }

        public ItemPersistenceService<BasisItemContext> Service { get; }

        public int SchuleId { get; }

        /// <summary>
        /// This drops the database, so nothing written by any test in the collection remains.
        /// </summary>
        public void Dispose()
        {
            Drop(ConnectionDescription);
        }
    }
}
