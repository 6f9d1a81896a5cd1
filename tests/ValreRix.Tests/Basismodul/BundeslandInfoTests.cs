using System;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    public class BundeslandInfoTests
    {
        private readonly BundeslandInfo saar = new BundeslandInfo(Bundesland.Saarland);

        [Fact]
        public void SchuljahrBeginntAmErstenSchultagDerTabelle()
        {
            // In the table, school year 2024 begins on 26 August 2024. So 1 September 2024 belongs
            // to 2024, and 1 August 2024 still belongs to 2023.
            Assert.Equal(new DateTime(2024, 8, 26), saar.GetStartSchuljahr(2024));
            Assert.Equal(2024, saar.GetSchuljahrByDate(new DateTime(2024, 9, 1)));
            Assert.Equal(2023, saar.GetSchuljahrByDate(new DateTime(2024, 8, 1)));
            Assert.Equal(new DateTime(2025, 9, 3), saar.GetStatistikStichtag(2025));
        }

        [Fact]
        public void JahrAußerhalbDerTabelleFolgtDerRegelUndÜberspringtWochenende()
        {
            // 1 August 2027 is a Sunday, 1 July 2028 a Saturday
            Assert.Equal(new DateTime(2027, 8, 2), saar.GetStartSchuljahr(2027));
            // Without a table the rule applies: the start moves forward from Sunday to Monday 2
            // August, and the end moves back from Saturday 1 July to Friday 30 June.
            Assert.Equal(new DateTime(2028, 6, 30), saar.GetEndSchuljahr(2027));
            // For 2030 the period runs from 1 September of the year before to 1 September 2030.
            var zeitraum = saar.GetStatistikzeitraum(2030);
            Assert.Equal(new DateTime(2029, 9, 1), zeitraum.Start);
            Assert.Equal(new DateTime(2030, 9, 1), zeitraum.End);
            // The 2025 test below finds 10 July in the holidays, but a year outside the table
            // knows no holidays.
            Assert.False(saar.IsFerientag(new DateTime(2030, 7, 10)));
        }

        [Fact]
        public void FeiertageUndFerienImSaarland()
        {
            Assert.True(saar.IsFeiertag(new DateTime(2025, 6, 19)));  // Fronleichnam
            Assert.True(saar.IsFeiertag(new DateTime(2025, 8, 15)));  // Mariä Himmelfahrt
            Assert.True(saar.IsSowiesoNichtAnwesend(new DateTime(2025, 4, 18))); // Karfreitag
            Assert.False(saar.IsSowiesoNichtAnwesend(new DateTime(2025, 4, 22)));
            Assert.True(saar.IsFerientag(new DateTime(2025, 7, 10)));
        }

        [Fact]
        public void AnderesBundeslandIstNichtUmgesetzt()
        {
            // Constructing the object for RLP works; only the query throws.
            Assert.Throws<NotImplementedException>(() => new BundeslandInfo(Bundesland.RLP).GetStartSchuljahr(2024));
        }
    }
}
