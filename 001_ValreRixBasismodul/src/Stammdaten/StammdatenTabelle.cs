using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Der Eintrag mit der Id; null, wenn es ihn nicht gibt.</summary>
        public StammdatenEintrag this[string id]
        {
            get { return Einträge.FirstOrDefault(eintrag => eintrag.Id == id); }
        }
    }
}
