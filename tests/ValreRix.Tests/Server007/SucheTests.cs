using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    public class SucheTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly BasismodulDatenbank db;
        private readonly ItemPersistenceService<BasisItemContext> service;

        public SucheTests(BasismodulDatenbank db)
        {
            this.db = db;
            this.service = BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, db.SchuleId).CreatePersistenceService();
        }

        [Fact]
        public void JedesWortMussImNamenOderVornamenStehen()
        {
            using (var context = service.CreateContext(null))
            {
                Server007Daten.NeuerSchüler(context, "Müller", "Anna");
                Server007Daten.NeuerSchüler(context, "Müller", "Ben");
                Server007Daten.NeuerSchüler(context, "Schmidt", "Anna");
                context.Save();
            }
            using (var context = service.CreateContext(null))
            using (var tx = context.BeginTransaction())
            {
                // "MÜL" matches both Müllers, so matching ignores case and does not need the whole
                // name.
                Assert.Equal(2, SucheQuery.SchülerBewegungen(tx, "MÜL").Count);
                // Both words must fit the same pupil: "müller" alone gives two, "ben" narrows it
                // to one.
                Assert.Equal("Ben", SucheQuery.SchülerBewegungen(tx, "müller ben").Single().Schüler.Vorname);
                // Each word matches someone, but no single pupil matches both, so the result is
                // empty.
                Assert.Empty(SucheQuery.SchülerBewegungen(tx, "Schmidt Ben"));
                // A query of blanks only gives no hits, not every pupil.
                Assert.Empty(SucheQuery.SchülerBewegungen(tx, "  "));
            }
        }

        [Fact]
        public void EhemaligeMitarbeiterUmfassenDieVerwaltung()
        {
            using (var context = service.CreateContext(null))
            {
                // Eva has a movement only in the previous year, Tom in the running one; only Eva
                // counts as former.
                foreach (var (vorname, schuljahr) in new[] { ("Eva", context.Schule.LaufendesSchuljahr - 1), ("Tom", context.Schule.LaufendesSchuljahr) })
                {
                    var bewegung = context.Create<VerwaltungsmitarbeiterBewegung>();
                    bewegung.Verwaltungsmitarbeiter = context.Create<Verwaltungsmitarbeiter>();
                    bewegung.Verwaltungsmitarbeiter.Name = "Weber";
                    bewegung.Verwaltungsmitarbeiter.Vorname = vorname;
                    bewegung.Schuljahr = schuljahr;
                }
                context.Save();
            }
            using (var context = service.CreateContext(null))
            using (var tx = context.BeginTransaction())
            {
                // The result is cast from a general movement type, showing that administrative
                // staff are part of the former-staff search.
                var ehemalig = (VerwaltungsmitarbeiterBewegung)SucheQuery.MitarbeiterBewegungenEhemalige(tx, "weber").Single();
                Assert.Equal("Eva", ehemalig.Verwaltungsmitarbeiter.Vorname);
            }
        }
    }
}
