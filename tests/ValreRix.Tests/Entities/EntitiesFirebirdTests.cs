using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;
using RenriNex.Entities;
using RenriNex.Entities.DataAccess.Firebird;
using ValreRix.Configurator;
using Xunit;

namespace ValreRix.Tests.Entities
{
    [TableName("Testklasse")]
    public class TestKlasse : ItemBase, IStandardConstructable
    {
        private readonly ItemCollection<TestSchüler> schüler = new ItemCollection<TestSchüler>();

        [ColumnMember(20)]
        public virtual string Name { get; set; }

        [OneToManyMember("FK_Testschueler_Testklasse", ColumnName = "Klasse")]
        public virtual ItemCollection<TestSchüler> Schüler => schüler;
    }

    [TableName("Testschueler")]
    public class TestSchüler : ItemBase, IStandardConstructable
    {
        private readonly Extension extension = new Extension();

        [ColumnMember(50)]
        public virtual string Name { get; set; }

        [ColumnMember]
        public virtual DateTime? Geburtsdatum { get; set; }

        [ConvertedColumnMember(typeof(JaNeinConverter))]
        public virtual bool? Aktiv { get; set; }

        [ManyToOneMember("FK_Testschueler_Testklasse", ColumnName = "Klasse")]
        public virtual TestKlasse Klasse { get; set; }

        [ExtensionMember("Extension")]
        public virtual Extension Extension => extension;
    }

    public class JaNeinConverter : IFieldConverter
    {
        public Type ValueType => typeof(bool?);
        public Type DataColumnType => typeof(string);
        public string StandardPrefix => null;
        public int StandardLength => 1;
        public object ConvertToDbValue(object value) => (bool)value ? "j" : "n";
        public object ConvertFromDbValue(object dbValue) => (string)dbValue == "j";
    }

    public class TestContext : ItemContext<TestContext>
    {
        public TestContext(DisposableObject owner, ItemPersistenceService<TestContext> persistenceService)
            : base(owner, persistenceService, typeof(TestContext).Assembly)
        {
        }
    }

    public class TestContextFactory : IItemContextFactory<TestContext>
    {
        public TestContext CreateItemContext(DisposableObject owner, ItemPersistenceService<TestContext> persistenceService) => new TestContext(owner, persistenceService);

        public Assembly Assembly => typeof(TestContext).Assembly;
    }

    /// <summary>Refuses every database version but the current one.</summary>
    public class TestAnpassung : IDatenbankanpassung
    {
        public int DatabaseCurrentVersion => 54;

        public void CheckForDatenbankanpassung(IConnectionDescription connectionDescription)
        {
            int version = 0;
            connectionDescription.ExecuteInTransaction(connectionDescription.ConnectionString, tx => version = connectionDescription.GetVersion(tx));
            if (version != DatabaseCurrentVersion)
                throw new DatabaseVersionException();
        }
    }

    /// <summary>A new Firebird database (server from firebird-setup.sh), created from the entity metadata of this assembly.</summary>
    public class FirebirdDatabase : IDisposable
    {
        public FirebirdDatabase()
        {
            var password = Environment.GetEnvironmentVariable("VALRERIX_FB_PASSWORD")
                ?? Regex.Match(File.ReadAllText("/etc/firebird/3.0/SYSDBA.password"), "ISC_PASSWORD=\"?([^\"\\n]*)").Groups[1].Value;
            var folder = Environment.GetEnvironmentVariable("VALRERIX_FB_DATA") ?? "/var/lib/firebird/3.0/data";
            var config = new NetworkConfig
            {
                Server = Environment.GetEnvironmentVariable("VALRERIX_FB_SERVER") ?? "localhost",
                Port = 3050,
                Alias = Path.Combine(folder, $"valrerix-test-{Guid.NewGuid():N}.fdb"),
                DbUser = "SYSDBA",
                DbPassword = password
            };
            ConnectionDescription = new FbServerConnectionDescription(config);
            ConnectionDescription.CreateDatabaseIfNotExists(ItemMetadata.GetMetadata(typeof(TestContext).Assembly).CreateDataSet(), 54);
            Factory = new ItemPersistenceServiceFactory<TestContext>(ConnectionDescription, new TestAnpassung(), new TestContextFactory(), new NhDataAccessFactory());
        }

        public IConnectionDescription ConnectionDescription { get; }

        public ItemPersistenceServiceFactory<TestContext> Factory { get; }

        public void Dispose()
        {
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase(ConnectionDescription.ConnectionString);
        }
    }

    public class EntitiesFirebirdTests : IClassFixture<FirebirdDatabase>
    {
        private readonly FirebirdDatabase db;

        public EntitiesFirebirdTests(FirebirdDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void ItemWirdGespeichertAbgefragtGeändertUndGelöscht()
        {
            var service = db.Factory.CreatePersistenceService();
            using (var context = service.CreateContext())
            {
                var klasse = context.Create<TestKlasse>();
                klasse.Name = "1a";
                var schüler = context.Create<TestSchüler>();
                schüler.Name = "Anna";
                schüler.Geburtsdatum = new DateTime(2017, 3, 4);
                klasse.Schüler.Add(schüler);
                schüler.Aktiv = true;
                Assert.Same(klasse, schüler.Klasse);
                schüler.Extension.AddField("Lieblingsfarbe");
                schüler.Extension["Merkmal1"] = "blau";
                Assert.True(context.IsDirty);
                context.Save();
                Assert.False(context.IsDirty);
            }

            // the existing database is kept, its version is usable
            db.ConnectionDescription.CreateDatabaseIfNotExists(ItemMetadata.GetMetadata(typeof(TestContext).Assembly).CreateDataSet(), 54);
            using (var context = db.Factory.CreatePersistenceService().CreateContext())
            {
                Assert.True(context.IsDatabaseVersionUsable());
                TestSchüler schüler;
                using (var tx = context.BeginTransaction())
                {
                    schüler = tx.QueryDirect<TestSchüler>().Where(s => s.Name == "Anna").Fetch(s => s.Klasse).ThenFetchMany(k => k.Schüler).Single();
                    Assert.Equal("j", tx.DataAccess.ExecuteScalar("SELECT \"Aktiv\" FROM \"Testschueler\""));
                    Assert.True(tx.DataAccess.IsCorrectVersion());
                }
                Assert.True(context.IsFetched(schüler.Klasse));
                Assert.Equal("1a", schüler.Klasse.Name);
                Assert.Same(schüler, schüler.Klasse.Schüler.Single());
                Assert.Equal(new DateTime(2017, 3, 4), schüler.Geburtsdatum);
                Assert.True(schüler.Aktiv);
                Assert.Equal("blau", schüler.Extension["Merkmal1"]);
                Assert.Equal("Lieblingsfarbe", schüler.Extension.GetDisplayName("Merkmal1"));
                Assert.Equal("blau", schüler["Extension_Merkmal1"]);

                schüler.Name = "Anna-Lena";
                context.Save();
            }

            using (var context = service.CreateContext())
            {
                using (var tx = context.BeginTransaction())
                {
                    var schüler = tx.QueryDirect<TestSchüler>().Single(s => s.Klasse.Name == "1a");
                    Assert.Equal("Anna-Lena", schüler.Name);
                    schüler.Delete();
                }
                context.Save();
            }

            // a typed scope inside an untyped transaction (as ItemBase.GetCandidates opens it) continues that transaction
            using (var context = service.CreateContext())
            using (var untyped = ((ItemContext)context).BeginTransaction())
            using (var tx = context.BeginTransaction())
            {
                Assert.Same(untyped.DataAccess, tx.DataAccess);
                Assert.Empty(tx.QueryDirect<TestSchüler>().ToList());
                Assert.Single(tx.QueryDirect<TestKlasse>().Where(k => k.Name == "1a").ToList());
            }
        }

        [Fact]
        public void GleichzeitigeÄnderungWirdAlsKonfliktAbgewiesen()
        {
            var service = db.Factory.CreatePersistenceService();
            int id;
            using (var context = service.CreateContext())
            {
                var klasse = context.Create<TestKlasse>();
                klasse.Name = "2b";
                context.Save();
                id = klasse.Id;
            }

            using (var first = service.CreateContext())
            using (var second = service.CreateContext())
            {
                TestKlasse a, b;
                using (var tx = first.BeginTransaction()) a = tx.DataAccess.Get<TestKlasse>(id);
                using (var tx = second.BeginTransaction()) b = tx.DataAccess.Get<TestKlasse>(id);
                a.Name = "2c";
                first.Save();
                b.Name = "2d";
                Assert.Throws<DBConcurrencyException>(() => second.Save());
            }
        }
    }
}
