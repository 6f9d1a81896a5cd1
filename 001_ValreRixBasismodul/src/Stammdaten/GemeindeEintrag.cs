using System;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Eine Gemeinde (mit Gemeindeteil) der Stammdaten; Bundesland und Land stehen für Wohnorte außerhalb des Bundeslands bzw. im Ausland.
    /// </summary>
    [Serializable]
    public class GemeindeEintrag
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Gemeinde { get; set; }

        [XmlAttribute]
        public string Gemeindeteil { get; set; }

        /// <summary>Der amtliche Gemeindeschlüssel (Statistik).</summary>
        [XmlAttribute]
        public string Kennziffer { get; set; }

        [XmlAttribute]
        public bool Bundesland { get; set; }

        [XmlAttribute]
        public bool Land { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Gemeindeteil) ? Gemeinde : Gemeinde + " - " + Gemeindeteil;
        }
    }
}
