/*
 * Keeps a list of LicenseSerial entries and loads or stores the whole list as one XML file through
 * XmlSerializer. Unlike License.Save, storing here checks no signatures. Load returns null when
 * the file is missing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace RenriNex.Licensing
{
    [XmlRoot]
    public class Licenses
    {
        private List<LicenseSerial> lizenzen;

        /// <summary>
        /// The getter creates the list on first access, so it is never null; XmlSerializer fills
        /// this get-only collection by adding items to it.
        /// </summary>
        [XmlArrayItem(typeof(LicenseSerial))]
        public List<LicenseSerial> Lizenzen
        {
            get
            {
                if (lizenzen == null)
                {
                    lizenzen = new List<LicenseSerial>();
                }
                return lizenzen;
            }
        }


        public static Licenses Load(string filename)
        {
            Licenses lics = null;
            if (File.Exists(filename))
            {
                using (TextReader r = new StreamReader(filename))
                {
                    XmlSerializer s = new XmlSerializer(typeof(Licenses));

                    lics = (Licenses)s.Deserialize(r);
                }
            }
            else
            {
                return null;
            }
            return lics;
        }

        /// <summary>
        /// Writes the lics argument rather than this instance; a null argument writes nothing.
        /// </summary>
        public void Save(Licenses lics, string filename)
        {
            if (lics != null)
            {
                using (TextWriter w = new StreamWriter(filename))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Licenses));

                    serializer.Serialize(w, lics);
                }
            }
        }
    }
}
