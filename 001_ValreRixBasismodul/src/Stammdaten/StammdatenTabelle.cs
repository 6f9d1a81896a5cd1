using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Eine Stammdatentabelle (Daten/stammdaten.xml), bezeichnet durch ihren Namen.
    /// </summary>
    [Serializable]
    public class StammdatenTabelle
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Eintrag")]
        public List<StammdatenEintrag> Einträge { get; set; } = new List<StammdatenEintrag>();
    }
}
