using System;
using System.IO;
using System.Xml.Serialization;
using ClosedXML.Excel;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    using Gender = RenriNex.ValreRix.Basismodul.Gender;

    public class StalaExportTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly BasismodulDatenbank db;

        public StalaExportTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        // an RLP install: Einschulung (read for Schulbogen II) is written for RLP only
        private ItemPersistenceServiceFactory<BasisItemContext> CreatePersistenceServiceFactory()
        {
            using (var reader = new StreamReader(new FileSystemService().StammdatenFile))
            {
                var stammdaten = (Stammdaten)new XmlSerializer(typeof(Stammdaten)).Deserialize(reader);
                stammdaten.Bundesland = Bundesland.RLP;
                return new BasisItemPersistenceServiceFactory(db.ConnectionDescription, new BasisItemContextParam(stammdaten, db.SchuleId));
            }
        }

        [Fact]
        public void SchulbogenAusDerDatenbankInEinerKopieDerVorlage()
        {
            var service = CreatePersistenceServiceFactory().CreatePersistenceService();
            using (var context = service.CreateContext(null))
            {
                // The running year is set to 2025 before the class is created, so the class and
                // the movements of Server007Daten.NeuerSchüler share the year.
                context.Schule.LaufendesSchuljahr = 2025;
                context.Schule.Schulnummer = context.Stammdaten["Schulnummer"]["10001"];
                var klasse = context.Create<Klasse>();
                klasse.Schuljahr = 2025;
                klasse.Stufe = Klassenstufe.Eins;
                klasse.Parallelkennung = "a";
                // One girl and one boy put exactly 1 into each of E11 and F11 on Schulbogen I.
                foreach (var (name, geschlecht) in new[] { ("Roth", Gender.Weiblich), ("Lang", Gender.Männlich) })
                {
                    var bewegung = Server007Daten.NeuerSchüler(context, name, "Kim");
                    bewegung.Schüler.Geschlecht = geschlecht;
                    bewegung.Klasse = klasse;
                    bewegung.Schüler.Geburtsdatum = new DateTime(2018, 5, 1); // im Schuljahr 2025 sieben Jahre alt
                }
                context.Save();
            }
            string kopie, vorlage;
            using (var context = service.CreateContext(null))
            {
                var stala = new StalaExportContext(new FileSystemService(), context, new UserCommandLineOptions());
                // Without the template file the export cannot run, so the test stops here.
                Assert.True(stala.IsExcelFileAvailable);
                stala.CreateWorkbook();
                vorlage = stala.InputExcelFile;
                kopie = new StalaExcelExporter(stala.Workbook, s => { }, stala.InputExcelFile).CreateExcelFile();
            }
            using (var mappe = new XLWorkbook(kopie))
            {
                Assert.Equal("Grundschule 1", mappe.Worksheet("Deckblatt").Cell("A14").GetString());
                Assert.Equal(1, mappe.Worksheet("Schulbogen I").Cell("E11").GetValue<int>()); // stufe 1: girls
                Assert.Equal(1, mappe.Worksheet("Schulbogen I").Cell("F11").GetValue<int>()); // boys
                Assert.Equal("1a", mappe.Worksheet("KL1a").Cell("I14").GetString());
                // Row 37, column 17 is cell Q37.
                Assert.Equal(1, mappe.Worksheet("KL1a").Cell(37, 17).GetValue<int>()); // Geburtsjahr vom Schuljahr aus, nicht vom Tag des Exports
            }
            // A14 still empty in the template shows that only the copy was written.
            using (var unverändert = new XLWorkbook(vorlage))
                Assert.True(unverändert.Worksheet("Deckblatt").Cell("A14").IsEmpty());
        }
    }
}
