using System.Data;
using System.Linq;
using Newtonsoft.Json;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    using Gender = RenriNex.ValreRix.Basismodul.Gender;

    [Collection("Basismodul")]
    public class ExportImportTests
    {
        private readonly BasismodulDatenbank db;

        public ExportImportTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        [Fact]
        public void LLSExportSchreibtDieSchülerDerKlasseTabulatorGetrennt()
        {
            using (var context = db.Service.CreateContext(null))
            {
                var klasse = context.CreateKlasse(2024);
                klasse.Stufe = Klassenstufe.Drei;
                klasse.Parallelkennung = "c";
                // Schulz has no gender on purpose: including him later makes the preview throw.
                foreach (var (name, geschlecht) in new[] { ("Schmitt", (Gender?)Gender.Männlich), ("Schulz", null) })
                {
                    var schüler = context.Create<Schüler>();
                    schüler.Name = name;
                    schüler.Geschlecht = geschlecht;
                    var bewegung = context.Create<SchülerBewegung>();
                    bewegung.Schuljahr = 2024;
                    bewegung.Klasse = klasse;
                    bewegung.LLSBezahlt = true;
                    schüler.SchülerBewegungen.Add(bewegung);
                }
                // This id appears in the Schule_ID column of the export.
                context.Schule.LLS_Schule_ID = "4711";
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            {
                var lls = new LLSContext(context) { Quelle = LLSQuelle.Aktuell, SelectedColumns = new[] { "bezahlt" } };
                var klasse3c = lls.SelectedKlassen.Single(k => k.Stufe == Klassenstufe.Drei);
                // Only Schmitt is selected, so the preview has exactly one row.
                lls.SchülerBewegungen = klasse3c.SchülerBewegungenAlle.Where(b => b.Schüler.Name == "Schmitt").ToList();

                var zeile = lls.Vorschau.ReadCsv().Rows.Cast<DataRow>().Single();
                Assert.Equal("4711", zeile["Schule_ID"]);
                Assert.Equal("3", zeile["Klassenstufe"]);
                Assert.Equal("c", zeile["Klassenkennung"]);
                Assert.Equal("männlich", zeile["Geschlecht"]);
                // LLSBezahlt = true is written as "j" in the column "bezahlt" chosen in
                // SelectedColumns.
                Assert.Equal("j", zeile["bezahlt"]);
                // The class is listed as its level followed by its Parallelkennung.
                Assert.Equal(new[] { "3c" }, lls.Klassenliste);

                lls.SchülerBewegungen = klasse3c.SchülerBewegungenAlle.ToList();
                // Reading Vorschau throws as soon as one selected pupil has no gender.
                Assert.Throws<LLSGeschlechtMissingException>(() => lls.Vorschau);
            }
        }

        [Fact]
        public void ImportZuordnungWirdErratenGespeichertUndAufDenSchülerAngewandt()
        {
            using (var context = db.Service.CreateContext(null))
            {
                var mapping = new ImportMapping { SourceColumns = new[] { "Familienname", "Geschlecht", "Staat" } };
                var spalten = new ImportSourceTargetMappingInstance(mapping.SourceColumns, new object[] { "Name", "Geschlecht", "Nationalität" },
                    f => (string)f, f => (string)f, mapping.ColumnMapping);
                // The source columns are mapped by hand. The test reads back only Familienname →
                // Name after the JSON round trip.
                spalten.MapIfNoConflict("Familienname", "Name");
                spalten.MapIfNoConflict("Geschlecht", "Geschlecht");
                var geschlechter = new ImportGenderMapping();
                var staaten = new ImportStammdatenEintragMapping { StammdatenTableName = "Staat" };
                mapping.DataMappings.Add(geschlechter);
                mapping.DataMappings.Add(staaten);
                // The heuristic maps each value to a target; unmapped values have no target.
                var geschlechtWerte = geschlechter.CreateInstance(new[] { "männlich", "weiblich" }, context);
                geschlechtWerte.MapHeuristic(context);
                var staatWerte = staaten.CreateInstance(new[] { "F", "Deutschland", "Atlantis" }, context);
                staatWerte.MapHeuristic(context);

                // the settings are stored as JSON (Global.Import) and read again with the binder
                var json = JsonConvert.SerializeObject(new ImportSettings { ImportMappings = { mapping } },
                    new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new ImportDataMappingBinder() });
                // Both sides use TypeNameHandling.Objects and the same binder, so the concrete
                // DataMappings types written are resolved again on reading.
                var gelesen = JsonConvert.DeserializeObject<ImportSettings>(json,
                    new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new ImportDataMappingBinder() }).ImportMappings.Single();
                Assert.Equal("Name", gelesen.ColumnMapping.Items.Single(i => i.Source == "Familienname").Target);
                var geschlechtGelesen = gelesen.DataMappings.OfType<ImportGenderMapping>().Single()
                    .CreateInstance(new[] { "männlich", "weiblich" }, context);
                var staatGelesen = gelesen.DataMappings.OfType<ImportStammdatenEintragMapping>().Single()
                    .CreateInstance(new[] { "F", "Deutschland", "Atlantis" }, context);
                // "Atlantis" has no entry in Staat, so it gets no target.
                Assert.Null(staatGelesen.GetTarget("Atlantis"));

                var schüler = context.Create<Schüler>();
                schüler.Geschlecht = (Gender)geschlechtGelesen.GetValue(geschlechtGelesen.GetTarget("weiblich").Id, context);
                schüler.Nationalität = (StammdatenEintrag)staatGelesen.GetValue(staatGelesen.GetTarget("F").Id, context);
                Assert.Equal("w", geschlechtGelesen.GetTarget("weiblich").Id); // the enum's own name, not one of its aliases
                Assert.Equal(Gender.w, schüler.Geschlecht);
                // The heuristic mapped "F" to the entry Frankreich and "Deutschland" to entry
                // "000".
                Assert.Equal("Frankreich", schüler.Nationalität.Bezeichnung);
                Assert.Equal("000", staatGelesen.GetTarget("Deutschland").Id);
            }
        }
    }
}
