using System.Data;
using System.Linq;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Tests.Basismodul;
using Xunit;

namespace ValreRix.Tests.Server007
{
    public class WeiterführenRückgängigTests : IClassFixture<BasismodulDatenbank>
    {
        private readonly ItemPersistenceService<BasisItemContext> service;

        public WeiterführenRückgängigTests(BasismodulDatenbank db)
        {
            service = BasismodulFactory.CreatePersistenceServiceFactory(db.ConnectionDescription, db.SchuleId).CreatePersistenceService();
        }

        [Fact]
        public void NurOhneNeueSchülerKannDasSchuljahrZurückgenommenWerden()
        {
            using (var context = service.CreateContext(null))
            {
                var bewegung2024 = Server007Daten.NeuerSchüler(context, "Lang", "Lea");
                // A 2023 movement for the same pupil makes Lea a pupil from before the running
                // year.
                var bewegung2023 = context.Create<SchülerBewegung>();
                bewegung2023.Schüler = bewegung2024.Schüler;
                bewegung2023.Schuljahr = 2023;
                context.Save();
            }
            using (var context = service.CreateContext(null))
            {
                // With only Lea, the school year can still be rolled back.
                Assert.True(context.GetCanWeiterführenRückgängig());
                Server007Daten.NeuerSchüler(context, "Neu", "Nina");
                context.Save();
                Assert.False(context.GetCanWeiterführenRückgängig()); // Nina has no movement before 2024
            }
        }
    }
}
