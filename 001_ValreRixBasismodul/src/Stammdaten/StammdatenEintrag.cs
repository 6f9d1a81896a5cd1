using System;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Ein Eintrag einer Stammdatentabelle (z.B. Staat, Konfession): eine Kennung, die in der Datenbank gespeichert wird, und seine Bezeichnung.
    /// </summary>
    [Serializable]
    public class StammdatenEintrag
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Kürzel { get; set; }

        [XmlAttribute]
        public string Bezeichnung { get; set; }

        public override string ToString()
        {
            return Bezeichnung;
        }
    }
}
