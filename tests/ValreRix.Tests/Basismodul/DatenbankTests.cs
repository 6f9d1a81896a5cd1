using System;
using System.IO;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    [Collection("Basismodul")]
    public class DatenbankTests
    {
        private readonly BasismodulDatenbank db;

        public DatenbankTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        [Fact]
        public void NeueDatenbankHatVersion54UndÖffnetWieder()
        {
            int version = 0;
            db.ConnectionDescription.ExecuteInTransaction(db.ConnectionDescription.ConnectionString, tx => version = db.ConnectionDescription.GetVersion(tx));
            Assert.Equal(FbBasismodulDatenbankanpassung.DatabaseCurrentVersion, version);

            // again: the database stays, the version check passes
            BasismodulFactory.CreateDatabaseIfNotExists(db.ConnectionDescription);
            using (var context = BasismodulFactory.CreateContext(db.ConnectionDescription))
            {
                Assert.Equal("Grundschule am Bach", context.Schule.Schulname);
                Assert.Equal(Bundesland.Saar, context.Bundesland);
                Assert.Equal("Deutschland", context.Stammdaten["Staat"].Einträge.Single(e => e.Id == "000").Bezeichnung);
            }
        }
    
        [Theory]
        [InlineData(16)] // older than ValreRix Online supports
        [InlineData(55)] // from a newer program
        public void DatenbankAndererVersionWirdAbgewiesen(int version)
        {
            var cd = db.ConnectionDescription;
            cd.ExecuteInTransaction(cd.ConnectionString, tx => cd.SetVersion(tx, version));
            try
            {
                Assert.Throws<DatabaseVersionException>(() => BasismodulFactory.CheckForDatenbankanpassung(cd));
            }
            finally
            {
                cd.ExecuteInTransaction(cd.ConnectionString, tx => cd.SetVersion(tx, FbBasismodulDatenbankanpassung.DatabaseCurrentVersion));
            }
        }

        [Fact]
        public void AutosicherungWirdWiederhergestellt()
        {
            var ordner = Path.Combine(Path.GetTempPath(), "valrerix-autosicherungen-" + Guid.NewGuid().ToString("N"));
            var backupService = new BackupService(db.ConnectionDescription, ordner);
            using (var context = db.Service.CreateContext(null))
            {
                var user = context.Create<User>();
                user.UserName = "sekretariat";
                user.Password = "geheim";
                user.Mandanten.Add(context.Schule);
                context.Save();
            }
            backupService.Autobackup();
            var sicherung = backupService.GetAutoBackups().Single();
            Assert.EndsWith(BackupService.Extension, sicherung);

            using (var context = db.Service.CreateContext(null))
            {
                using (var tx = context.BeginTransaction())
                    tx.Query<User>().Single(u => u.UserName == "sekretariat").Delete();
                context.Save();
            }

            backupService.Restore(sicherung);
            Directory.Delete(ordner, true);
            using (var context = db.Service.CreateContext(null))
            using (var tx = context.BeginTransaction())
            {
                var user = tx.Query<User>().Single(u => u.UserName == "sekretariat");
                Assert.True(user.IsValid("geheim"));
                Assert.False(user.IsValid("Geheim"));
                Assert.Equal(db.SchuleId, user.Mandanten.Single().Id);
            }
        }
    }
}
