using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Stammdaten (Daten/stammdaten.xml, gelesen mit dem XmlSerializer): das Bundesland der Installation,
    /// die Stammdatentabellen und die Gemeinden; dazu das Schulbezirksverzeichnis (Daten/Schulbezirksverzeichnis.csv).
    /// </summary>
    [Serializable]
    [XmlRoot("Stammdaten")]
    public class Stammdaten
    {
        private BundeslandInfo bundeslandInfo;
        private List<string[]> schulbezirke;

        [XmlElement]
        public Bundesland Bundesland { get; set; }

        [XmlElement("Tabelle")]
        public List<StammdatenTabelle> Tabellen { get; set; } = new List<StammdatenTabelle>();

        [XmlArray("Gemeinden"), XmlArrayItem("Gemeinde")]
        public List<GemeindeEintrag> Gemeinden { get; set; } = new List<GemeindeEintrag>();

        /// <summary>Die Stammdatentabelle des Namens; null, wenn es sie nicht gibt.</summary>
        public StammdatenTabelle this[string name]
        {
            get { return Tabellen.FirstOrDefault(tabelle => tabelle.Name == name); }
        }

        [XmlIgnore]
        public BundeslandInfo BundeslandInfo
        {
            get { return bundeslandInfo ?? (bundeslandInfo = new BundeslandInfo(Bundesland)); }
        }

        /// <summary>Die Gemeinde für Wohnorte im Bundesland, die in den Stammdaten nicht stehen.</summary>
        [XmlIgnore]
        public GemeindeEintrag GemeindeSonstige
        {
            get { return Gemeinden.FirstOrDefault(g => g.Id == "Sonstige"); }
        }

        /// <summary>Die Gemeinde für Wohnorte im Ausland, deren Land in den Stammdaten nicht steht.</summary>
        [XmlIgnore]
        public GemeindeEintrag GemeindeSonstigesAusland
        {
            get { return Gemeinden.FirstOrDefault(g => g.Id == "SonstigesAusland"); }
        }

        public GemeindeEintrag GetGemeindeOrSonstige(string ort, string ortsteil)
        {
            return Gemeinden.FirstOrDefault(g => !g.Bundesland && !g.Land
                       && string.Equals(g.Gemeinde, ort, StringComparison.CurrentCultureIgnoreCase)
                       && string.Equals(g.Gemeindeteil, ortsteil, StringComparison.CurrentCultureIgnoreCase))
                   ?? GemeindeSonstige;
        }

        /// <summary>Ob der Ort eine Gemeinde der Stammdaten ist.</summary>
        public bool IsOrtValid(string ort)
        {
            return Gemeinden.Any(g => !g.Bundesland && !g.Land && string.Equals(g.Gemeinde, ort, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Das Kürzel der Stammschule des Schulbezirks der Adresse (Schulbezirksverzeichnis: Straße;von Hausnummer;bis Hausnummer;Ortsteil;Schule), null wenn unbekannt.
        /// </summary>
        public string GetSchulbezirkByAdresse(string strasse, string hausnummer, string ortsteil)
        {
            if (schulbezirke == null)
            {
                var file = new FileSystemService().SchulbezirksverzeichnisFile;
                schulbezirke = File.Exists(file)
                    ? File.ReadAllLines(file).Skip(1).Select(line => line.Split(';')).Where(parts => parts.Length >= 5).ToList()
                    : new List<string[]>();
            }

            int.TryParse(new string((hausnummer ?? string.Empty).TakeWhile(char.IsDigit).ToArray()), out var nummer);
            return schulbezirke
                .Where(b => string.Equals(b[0], strasse, StringComparison.CurrentCultureIgnoreCase)
                            && (string.IsNullOrEmpty(b[3]) || string.Equals(b[3], ortsteil, StringComparison.CurrentCultureIgnoreCase))
                            && (!int.TryParse(b[1], out var von) || nummer >= von)
                            && (!int.TryParse(b[2], out var bis) || nummer <= bis))
                .Select(b => b[4])
                .FirstOrDefault();
        }
    }
}
