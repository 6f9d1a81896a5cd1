using System.IO;
using System.Xml.Serialization;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Basismodul
{
    public class StammdatenTests
    {
        private readonly IAdressdatenbank adressen;
        private readonly Stammdaten stammdaten;

        public StammdatenTests()
        {
            using (var reader = new StreamReader(new FileSystemService().StammdatenFile))
                stammdaten = (Stammdaten)new XmlSerializer(typeof(Stammdaten)).Deserialize(reader);
            // The same object seen through IAdressdatenbank; address lookups go through the
            // interface, the rest through Stammdaten.
            adressen = stammdaten;
        }

        [Fact]
        public void SchulbezirkNachHausnummerUndOrtsteil()
        {
            Assert.Equal("GS1", adressen.GetSchulbezirkByAdresse("Bahnhofstraße", "12a", "Mitte"));
            // The street is given in lower case and still matches, so the street lookup ignores
            // case. House number 120 falls in a different district than 12a.
            Assert.Equal("GS2", adressen.GetSchulbezirkByAdresse("bahnhofstraße", "120", "Mitte"));
            // An Ortsteil without a district for this street gives null, not an exception.
            Assert.Null(adressen.GetSchulbezirkByAdresse("Bahnhofstraße", "12", "Dudweiler"));
            Assert.Equal(new[] { "66111" }, adressen.GetPlzsByStrasseAndHausnummerAndOrtsteil("Bahnhofstraße", "3", "Mitte"));
            Assert.Equal(new[] { "Dudweiler" }, adressen.GetOrtsteileByStrasse("Saarbrücker Straße"));
        }

        [Fact]
        public void GemeindenUndSonstige()
        {
            Assert.Equal(new[] { "Saarbrücken" }, adressen.GetOrte());
            Assert.Equal("Saarbrücken", adressen.GetOrtByOrtsteil("Dudweiler"));
            Assert.Equal("2", stammdaten.GetGemeindeOrSonstige("Saarbrücken", "Dudweiler").Id);
            // An unknown Gemeinde falls back to the one shared GemeindeSonstige instance, which
            // Assert.Same checks by reference.
            Assert.Same(stammdaten.GemeindeSonstige, stammdaten.GetGemeindeOrSonstige("Homburg", "Mitte"));
            Assert.True(stammdaten.IsOrtValid("saarbrücken"));
            Assert.Null(stammdaten["Gibt es nicht"]);
            Assert.Equal("Saar", stammdaten.Bundesland.ToString()); // remoted by name: not one of its aliases
        }
    }
}
