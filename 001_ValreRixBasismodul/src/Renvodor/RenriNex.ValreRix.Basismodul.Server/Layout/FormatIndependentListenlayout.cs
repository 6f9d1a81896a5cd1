/*
 * Reads only the Version attribute of a Listenlayout root, ignoring everything else.
 */
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
    [XmlRoot("Listenlayout")]
    public class FormatIndependentListenlayout
    {
        [XmlAttribute]
        public int Version { get; set; }
    }
}
