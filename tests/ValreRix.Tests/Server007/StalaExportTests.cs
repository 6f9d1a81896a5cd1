using System.Linq;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    public class StalaExportTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly BasismodulDatenbank db;

        public StalaExportTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        [Fact]
        public void OhneVorlageDesSchuljahrsBleibtDieMappeLeer()
        {
            var service = BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, db.SchuleId).CreatePersistenceService();
            using (var context = service.CreateContext(null))
            {
                Server007Daten.NeuerSchüler(context, "Roth", "Ida").KlassenstufeWennKlasseNull = Klassenstufe.Zwei;
                context.Save();
            }
            using (var context = service.CreateContext(null))
            {
                var stala = new StalaExportContext(new FileSystemService(), context, new UserCommandLineOptions());
                Assert.Equal("Roth", stala.SchülerBewegungen.Single().Schüler.Name);
                Assert.Equal("Roth", stala.Klasseneinteilungen.Single(ke => ke.SchülerBewegungen.Any()).SchülerBewegungen.Single().Schüler.Name);
                Assert.Equal(Klassenstufe.Zwei, stala.Klasseneinteilungen.Single(ke => ke.SchülerBewegungen.Any()).Klassenstufe);
                Assert.False(stala.IsExcelFileAvailable); // the Statistik template (Daten/Stala) is not part of the first commit
                stala.CreateWorkbook();
                Assert.Empty(stala.Workbook.Sheets);
            }
        }
    }
}
