using System;
using System.IO;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    /// <summary>
    /// The database is shared with the other test classes, so tests that change its version put it
    /// back in finally.
    /// </summary>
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
            // The version is read inside a transaction of its own.
            db.ConnectionDescription.ExecuteInTransaction(db.ConnectionDescription.ConnectionString, tx => version = db.ConnectionDescription.GetVersion(tx));
            Assert.Equal(FbBasismodulDatenbankanpassung.DatabaseCurrentVersion, version);

            // again: the database stays, the version check passes
            BasismodulFactory.CreateDatabaseIfNotExists(db.ConnectionDescription);
            using (var context = BasismodulFactory.CreateContext(db.ConnectionDescription))
            {
                Assert.Equal("Grundschule am Bach", context.Schule.Schulname);
                Assert.Equal(Bundesland.Saar, context.Bundesland);
                // A new database is filled with master data: entry "000" of table Staat is
                // Deutschland.
                Assert.Equal("Deutschland", context.Stammdaten["Staat"].Einträge.Single(e => e.Id == "000").Bezeichnung);
            }
        }
    
        /// <summary>
        /// The test runs once per value: one too old and one too new, and both must be refused.
        /// </summary>
        [Theory]
        [InlineData(16)] // older than ValreRix Online supports
        [InlineData(55)] // from a newer program
        public void DatenbankAndererVersionWirdAbgewiesen(int version)
        {
            var cd = db.ConnectionDescription;
            // The version must be restored in finally, or every later test in the collection would
            // fail the version check.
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
        public void ÄltereDatenbankWirdMitDenSqlSkriptenAktualisiert()
        {
            var cd = db.ConnectionDescription;
            var sql = new FileSystemService().SqlDirectory;
            // Only the script from 53 to 54 is written, into the program's own SQL directory.
            Directory.CreateDirectory(sql);
            File.WriteAllText(Path.Combine(sql, "update-sql-53to54.sql"), "UPDATE \"Version\" SET \"ContentGuid\" = 'aktualisiert'\n");
            try
            {
                cd.ExecuteInTransaction(cd.ConnectionString, tx => cd.SetVersion(tx, 52));
                // From 52 the update would first need a script from 52 to 53. So scripts run one
                // version step at a time, and a missing step fails with FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => BasismodulFactory.CheckForDatenbankanpassung(cd)); // no script 52 to 53

                cd.ExecuteInTransaction(cd.ConnectionString, tx => cd.SetVersion(tx, 53));
                // From 53 exactly one script runs. The changed ContentGuid shows that the script,
                // not just a version bump, was applied.
                BasismodulFactory.CheckForDatenbankanpassung(cd);
                int version = 0;
                object guid = null;
                cd.ExecuteInTransaction(cd.ConnectionString, tx =>
                {
                    version = cd.GetVersion(tx);
                    guid = new FirebirdSql.Data.FirebirdClient.FbCommand("SELECT \"ContentGuid\" FROM \"Version\"", (FirebirdSql.Data.FirebirdClient.FbConnection)tx.Connection, (FirebirdSql.Data.FirebirdClient.FbTransaction)tx).ExecuteScalar();
                });
                Assert.Equal(FbBasismodulDatenbankanpassung.DatabaseCurrentVersion, version);
                Assert.Equal("aktualisiert", guid);
            }
            finally
            {
                // The version is restored before the directory is removed, whichever assertion
                // fails.
                cd.ExecuteInTransaction(cd.ConnectionString, tx => cd.SetVersion(tx, FbBasismodulDatenbankanpassung.DatabaseCurrentVersion));
                Directory.Delete(sql, true);
            }
        }

        [Fact]
        public void MandantWirdAusDerSicherungEingelesen()
        {
            using (var context = db.Service.CreateContext(null))
            {
                var klasse = context.CreateKlasse(2024);
                klasse.Stufe = Klassenstufe.Vier;
                klasse.Parallelkennung = "m";
                var schüler = context.Create<Schüler>();
                schüler.Name = "Mandantenkind";
                schüler.Adresse.Ort = "Saarbrücken";
                var bewegung = context.Create<SchülerBewegung>();
                bewegung.Schuljahr = 2024;
                bewegung.Klasse = klasse;
                schüler.SchülerBewegungen.Add(bewegung);
                context.Save();
            }
            // The backup goes to a unique temp file with the extension BackupService expects.
            var sicherung = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + BackupService.Extension);
            new BackupService(db.ConnectionDescription).Backup(sicherung);

            // as the administration does: restore the backup into a database of its own, open it through BasismodulFactory, copy the school
            var quelle = BasismodulDatenbank.CreateConnectionDescription();
            var ziel = BasismodulDatenbank.CreateConnectionDescription();
            new BackupService(quelle).Restore(sicherung);
            File.Delete(sicherung);
            BasismodulFactory.CreateDatabaseIfNotExists(ziel);
            try
            {
                using (var contextSrc = BasismodulFactory.CreateContext(quelle))
                using (var contextDst = BasismodulFactory.CreateContext(ziel))
                {
                    using (var txSrc = contextSrc.BeginTransaction())
                        contextDst.Save(txDst =>
                        {
                            var schulen = new System.Collections.Generic.Dictionary<Schule, Schule>();
                            var schuleSrc = txSrc.Query<Schule>().Single();
                            // The school is copied first. The map from the old school to its copy
                            // lets the users' copies point to the new school.
                            schulen.Add(schuleSrc, schuleSrc.CopyTo(txSrc, txDst, new DummyProgressInfo()));
                            foreach (var user in txSrc.Query<User>().ToList())
                                user.CopyTo(txSrc, txDst, schulen);
                        });
                }

                using (var context = BasismodulFactory.CreateContext(ziel))
                using (var tx = context.BeginTransaction())
                {
                    Assert.Equal("Grundschule am Bach", context.Schule.Schulname);
                    var bewegung = tx.Query<SchülerBewegung>().Single(b => b.Schüler.Name == "Mandantenkind");
                    Assert.Equal("Saarbrücken", bewegung.Schüler.Adresse.Ort);
                    Assert.Equal(Klassenstufe.Vier, bewegung.Klasse.Stufe);
                    // The copied pupil movement and its class both belong to the copied school,
                    // not to the source.
                    Assert.Equal(context.Schule, bewegung.Mandant);
                    Assert.Equal(context.Schule, bewegung.Klasse.Mandant);
                }

                // the administration deletes a school with all its data
                using (var context = BasismodulFactory.CreateContext(ziel))
                {
                    // Deleting the school has to remove the movements that belong to it as well.
                    context.Schule.DeleteWithProgress(new DummyProgressInfo());
                    context.Save();
                    using (var tx = context.BeginTransaction())
                    {
                        Assert.Empty(tx.QueryDirect<Schule>().ToList());
                        Assert.Empty(tx.QueryDirect<SchülerBewegung>().ToList());
                    }
                }
            }
            finally
            {
                // Both databases are dropped in finally, so no extra database files remain when an
                // assertion fails.
                BasismodulDatenbank.Drop(quelle);
                BasismodulDatenbank.Drop(ziel);
            }
        }
    }
}
