using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    /// <summary>
    /// The class fixture shares one database across the tests of this class, so rows saved here
    /// remain for any later test in it.
    /// </summary>
    public class BedarfsmeldungTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly BasismodulDatenbank db;
        private readonly ItemPersistenceService<BasisItemContext> service;

        public BedarfsmeldungTests(BasismodulDatenbank db)
        {
            this.db = db;
            this.service = BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, db.SchuleId).CreatePersistenceService();
        }

        [Fact]
        public void ZuzügeStehenInAnlage1b()
        {
            // Pupils are saved in one context, and the workbook is built in a second one, so it is
            // built from what was saved.
            using (var context = service.CreateContext(null))
            {
                Server007Daten.NeuerSchüler(context, "Klein", "Mia").Schüler.ZuzugVon = "Hamburg";
                Server007Daten.NeuerSchüler(context, "Groß", "Tom");
                context.Save();
            }
            using (var context = service.CreateContext(null))
            {
                var workbook = new BedarfsmeldungContext(context).Workbook;
                Assert.Equal("Bedarfsmeldung.xlsx", workbook.OutputFileName);
                var anlage1 = workbook.Sheets.Single(s => s.Name == "Anlage1");
                Assert.Equal("Grundschule am Bach", anlage1.Cells.Single(c => c.Name == "C4").Content);
                var anlage1a = workbook.Sheets.Single(s => s.Name == "Anlage 1a");
                Assert.Equal("1", anlage1a.Cells.Single(c => c.Name == "C17").Content);
                var anlage1b = workbook.Sheets.Single(s => s.Name == "Anlage 1b");
                Assert.Equal(new[] { "Klein", "Mia" }, anlage1b.Cells.Select(c => c.Content).ToArray());
            }
        }
    }
}
