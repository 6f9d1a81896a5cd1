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
    /// Als Adressdatenbank: Orte und Ortsteile aus den Gemeinden, Straßen (und PLZ, 6. Spalte) aus dem Schulbezirksverzeichnis.
    /// </summary>
    [Serializable]
    [XmlRoot("Stammdaten")]
    public class Stammdaten : IAdressdatenbank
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
            int.TryParse(new string((hausnummer ?? string.Empty).TakeWhile(char.IsDigit).ToArray()), out var nummer);
            return Schulbezirke
                .Where(b => string.Equals(b[0], strasse, StringComparison.CurrentCultureIgnoreCase)
                            && (string.IsNullOrEmpty(b[3]) || string.Equals(b[3], ortsteil, StringComparison.CurrentCultureIgnoreCase))
                            && (!int.TryParse(b[1], out var von) || nummer >= von)
                            && (!int.TryParse(b[2], out var bis) || nummer <= bis))
                .Select(b => b[4])
                .FirstOrDefault();
        }

        private List<string[]> Schulbezirke
        {
            get
            {
                if (schulbezirke == null)
                {
                    var file = new FileSystemService().SchulbezirksverzeichnisFile;
                    schulbezirke = File.Exists(file)
                        ? File.ReadAllLines(file).Skip(1).Select(line => line.Split(';')).Where(parts => parts.Length >= 5).ToList()
                        : new List<string[]>();
                }
                return schulbezirke;
            }
        }

        private IEnumerable<GemeindeEintrag> GemeindenImBundesland => Gemeinden.Where(g => !g.Bundesland && !g.Land);

        private static bool Gleich(string a, string b) => string.Equals(a, b, StringComparison.CurrentCultureIgnoreCase);

        public IEnumerable<string> GetOrte()
        {
            return GemeindenImBundesland.Select(g => g.Gemeinde).Distinct().OrderBy(o => o).ToList();
        }

        public IEnumerable<string> GetOrtsteileByOrt(string ort)
        {
            return GemeindenImBundesland.Where(g => Gleich(g.Gemeinde, ort) && !string.IsNullOrEmpty(g.Gemeindeteil)).Select(g => g.Gemeindeteil).Distinct().ToList();
        }

        public string GetOrtByOrtsteil(string value)
        {
            return GemeindenImBundesland.Where(g => Gleich(g.Gemeindeteil, value)).Select(g => g.Gemeinde).FirstOrDefault();
        }

        public IEnumerable<string> GetStrasseByOrtsteil(string ortsteil)
        {
            return Schulbezirke.Where(b => string.IsNullOrEmpty(ortsteil) || Gleich(b[3], ortsteil)).Select(b => b[0]).Distinct().OrderBy(x => x).ToList();
        }

        public IEnumerable<string> GetOrtsteileByStrasse(string strasseOhneHausnummer)
        {
            return Schulbezirke.Where(b => Gleich(b[0], strasseOhneHausnummer) && !string.IsNullOrEmpty(b[3])).Select(b => b[3]).Distinct().ToList();
        }

        public IEnumerable<string> GetPlzsByStrasseAndHausnummerAndOrtsteil(string strasseOhneHausnummer, string hausnummer, string ortsteil)
        {
            return Schulbezirke.Where(b => b.Length >= 6 && Gleich(b[0], strasseOhneHausnummer) && (string.IsNullOrEmpty(ortsteil) || Gleich(b[3], ortsteil)))
                .Select(b => b[5]).Where(plz => !string.IsNullOrEmpty(plz)).Distinct().ToList();
        }
    }
}
