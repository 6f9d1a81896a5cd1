using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Stammdaten (Daten/stammdaten.xml, gelesen mit dem XmlSerializer): das Bundesland der Installation,
    /// die Stammdatentabellen und die Gemeinden; dazu als Adressdatenbank das Schulbezirksverzeichnis
    /// (Daten/Schulbezirksverzeichnis.csv: Straße;von Hausnummer;bis Hausnummer;Ortsteil;Schule;PLZ, erste Zeile Überschrift).
    /// </summary>
    [Serializable]
    [XmlRoot("Stammdaten")]
    public class Stammdaten : IAdressdatenbank
    {
        private BundeslandInfo bundeslandInfo;
        private List<string[]> schulbezirke;

        private IEnumerable<string[]> Schulbezirke
        {
            get
            {
                if (schulbezirke == null)
                {
                    var file = new FileSystemService().SchulbezirksverzeichnisFile;
                    schulbezirke = File.Exists(file)
                        ? File.ReadAllLines(file).Skip(1).Select(line => line.Split(';')).Where(parts => parts.Length >= 6).ToList()
                        : new List<string[]>();
                }
                return schulbezirke;
            }
        }

        private static bool IsGleich(string a, string b)
        {
            return string.Equals(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        private IEnumerable<string[]> GetBezirke(string strasse, string hausnummer, string ortsteil)
        {
            int.TryParse(new string((hausnummer ?? string.Empty).TakeWhile(char.IsDigit).ToArray()), out var nummer);
            return Schulbezirke.Where(b => IsGleich(b[0], strasse)
                                           && (string.IsNullOrEmpty(b[3]) || IsGleich(b[3], ortsteil))
                                           && (!int.TryParse(b[1], out var von) || nummer >= von)
                                           && (!int.TryParse(b[2], out var bis) || nummer <= bis));
        }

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

        /// <summary>Das Kürzel der Stammschule des Schulbezirks der Adresse, null wenn unbekannt.</summary>
        public string GetSchulbezirkByAdresse(string strasseOhneHausnummer, string hausnummer, string ortsteil)
        {
            return GetBezirke(strasseOhneHausnummer, hausnummer, ortsteil).Select(b => b[4]).FirstOrDefault();
        }

        public IEnumerable<string> GetPlzsByStrasseAndHausnummerAndOrtsteil(string strasseOhneHausnummer, string hausnummer, string ortsteil)
        {
            return GetBezirke(strasseOhneHausnummer, hausnummer, ortsteil).Select(b => b[5]).Distinct().ToList();
        }

        public IEnumerable<string> GetOrtsteileByStrasse(string strasseOhneHausnummer)
        {
            return Schulbezirke.Where(b => IsGleich(b[0], strasseOhneHausnummer)).Select(b => b[3]).Distinct().ToList();
        }

        public IEnumerable<string> GetStrasseByOrtsteil(string ortsteil)
        {
            return Schulbezirke.Where(b => IsGleich(b[3], ortsteil)).Select(b => b[0]).Distinct().ToList();
        }

        public IEnumerable<string> GetOrtsteileByOrt(string ort)
        {
            return Gemeinden.Where(g => !g.Bundesland && !g.Land && IsGleich(g.Gemeinde, ort) && !string.IsNullOrEmpty(g.Gemeindeteil)).Select(g => g.Gemeindeteil).ToList();
        }

        public string GetOrtByOrtsteil(string value)
        {
            return Gemeinden.FirstOrDefault(g => !g.Bundesland && !g.Land && IsGleich(g.Gemeindeteil, value))?.Gemeinde;
        }

        public IEnumerable<string> GetOrte()
        {
            return Gemeinden.Where(g => !g.Bundesland && !g.Land && g != GemeindeSonstige && g != GemeindeSonstigesAusland).Select(g => g.Gemeinde).Distinct().ToList();
        }
    }
}
