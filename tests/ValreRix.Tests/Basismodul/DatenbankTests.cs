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
    }
}
