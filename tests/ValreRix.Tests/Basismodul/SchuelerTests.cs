using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    [Collection("Basismodul")]
    public class SchuelerTests
    {
        private readonly BasismodulDatenbank db;

        public SchuelerTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        /// <summary>
        /// The movement is created in the school's current year, which WeiterführenUndRückgängig
        /// changes and then restores.
        /// </summary>
        private static SchülerBewegung NeuerSchüler(BasisItemContext context, string name, Klasse klasse)
        {
            var schüler = context.Create<Schüler>();
            schüler.Name = name;
            schüler.Vorname = "Anna";
            schüler.Geschlecht = RenriNex.ValreRix.Basismodul.Gender.Weiblich;
            var bewegung = context.Create<SchülerBewegung>();
            bewegung.Schuljahr = context.Schule.LaufendesSchuljahr;
            bewegung.Klasse = klasse;
            schüler.SchülerBewegungen.Add(bewegung);
            return bewegung;
        }

        private static Klasse NeueKlasse(BasisItemContext context, int schuljahr, Klassenstufe stufe, Lehrer lehrer = null)
        {
            var klasse = context.CreateKlasse(schuljahr);
            klasse.Stufe = stufe;
            klasse.Parallelkennung = "a";
            klasse.Klassenlehrer = lehrer;
            return klasse;
        }

        [Fact]
        public void SchülerInKlasseMitLehrerWirdGespeichertAbgefragtGeändertUndGelöscht()
        {
            using (var context = db.Service.CreateContext(null))
            {
                var lehrerBewegung = context.CreateNewLehrerBewegung();
                lehrerBewegung.Lehrer.Name = "Lehmann";
                var bewegung = NeuerSchüler(context, "Becker", NeueKlasse(context, 2024, Klassenstufe.Eins, lehrerBewegung.Lehrer));
                bewegung.Schüler.Nationalität = context.Stammdaten["Staat"].Einträge.First(e => e.Id == "129");
                bewegung.Extension.AddField("Bus");
                bewegung.Extension["Merkmal1"] = "Linie 3";
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            {
                SchülerBewegung bewegung;
                // Fetch/ThenFetch load the class and its teacher with the movement, so they can be
                // read after the transaction ends.
                using (var tx = context.BeginTransaction())
                    bewegung = tx.Query<SchülerBewegung>().Where(b => b.Schüler.Name == "Becker" && b.Klasse.Stufe == Klassenstufe.Eins)
                        .Fetch(b => b.Klasse).ThenFetch(k => k.Klassenlehrer).Single();
                Assert.Equal("Lehmann", bewegung.Klasse.Klassenlehrer.Name);
                // Spaces are removed because only level and Parallelkennung are checked.
                Assert.Equal("1a", bewegung.Klasse.ToString().Replace(" ", ""));
                Assert.Contains(bewegung, bewegung.Klasse.SchülerBewegungenAlle);
                Assert.Equal("Frankreich", bewegung.Schüler.Nationalität.Bezeichnung);
                // Weiblich is set and read back as Gender.w.
                Assert.Equal(RenriNex.ValreRix.Basismodul.Gender.w, bewegung.Schüler.Geschlecht);
                Assert.Equal("Linie 3", bewegung.Extension["Merkmal1"]);
                Assert.Single(bewegung.Klasse.Klassenlehrer.LehrerBewegungen);

                // The pupil leaves the class but keeps a class level of his own, which the query
                // below finds him by.
                bewegung.Klasse = null;
                bewegung.Klassenstufe = Klassenstufe.Zwei;
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            {
                using (var tx = context.BeginTransaction())
                {
                    var bewegung = tx.Query<SchülerBewegung>().WhereKlassenstufe(Klassenstufe.Zwei).Single(b => b.Schüler.Name == "Becker");
                    Assert.Null(bewegung.Klasse);
                    // The delete is made inside the transaction and written by Save after it.
                    bewegung.Schüler.Delete();
                }
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            using (var tx = context.BeginTransaction())
                Assert.Empty(tx.Query<Schüler>().Where(s => s.Name == "Becker").ToList());
        }

        [Fact]
        public void WeiterführenUndRückgängig()
        {
            using (var context = db.Service.CreateContext(null))
            {
                var klasse1 = NeueKlasse(context, 2024, Klassenstufe.Eins);
                // The 2025 class of level Zwei is where promoted pupils go.
                NeueKlasse(context, 2025, Klassenstufe.Zwei);
                NeuerSchüler(context, "Weber", klasse1);
                NeuerSchüler(context, "Wolf", klasse1);
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            {
                List<Klasse> klassen;
                List<SchülerBewegung> bewegungen;
                using (var tx = context.BeginTransaction())
                {
                    klassen = tx.Query<Klasse>().ToList();
                    // Names beginning with W limit the movements to this test's pupils, since the
                    // database is shared.
                    bewegungen = tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(b => b.Schüler.Name.StartsWith("W")).ToList();
                }
                var nichtVersetzung = new NichtVersetzung(context, klassen);
                var wolf = nichtVersetzung.KlasseNichtVersetzungen.Single().Add();
                wolf.Schüler = bewegungen.Single(b => b.Schüler.Name == "Wolf").Schüler;
                // Wolf is not promoted and gets no target class.
                wolf.TargetKlasse = null;
                // Empty arrays: no teacher or staff movements are carried into the new year.
                context.Weiterführen(klassen, bewegungen, new LehrerBewegung[0], new VerwaltungsmitarbeiterBewegung[0], nichtVersetzung);
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            {
                Assert.Equal(2025, context.Schule.LaufendesSchuljahr);
                using (var tx = context.BeginTransaction())
                {
                    var neu = tx.QuerySchülerBewegungenAktuellDesSchuljahres().Where(b => b.Schüler.Name.StartsWith("W")).ToList();
                    Assert.Equal(Klassenstufe.Zwei, neu.Single(b => b.Schüler.Name == "Weber").Klasse.Stufe);
                    var wolf = neu.Single(b => b.Schüler.Name == "Wolf");
                    Assert.Null(wolf.Klasse);
                    // Without a class, Wolf keeps level Eins in 2025.
                    Assert.Equal(Klassenstufe.Eins, wolf.Klassenstufe);
                    Assert.Equal("0", wolf.NichtVersetzt.Id);
                    Assert.True(context.GetCanWeiterführenRückgängig());
                    // Undoing sets the school year back to 2024, which other tests rely on, and
                    // removes the 2025 movements.
                    context.WeiterführenRückgängig(tx);
                }
                context.Save();
            }

            using (var context = db.Service.CreateContext(null))
            using (var tx = context.BeginTransaction())
            {
                Assert.Equal(2024, context.Schule.LaufendesSchuljahr);
                Assert.Empty(tx.Query<SchülerBewegung>().Where(b => b.Schuljahr == 2025).ToList());
            }
        }
    }
}
