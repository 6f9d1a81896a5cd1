/*
 * Holds one license's fields as an XML-serializable object and reads or writes it with
 * XmlSerializer, either to a file or to a string. Load deserializes without any check. Save and
 * SaveToString first call LizenzHelper.IsSignaturValid and refuse to write a license whose
 * signature does not verify. Only the fields in LizenzHelper's signed strings affect that check,
 * so LatestVersion and IsSaarbruecken can change without making a signed license invalid.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace RenriNex.Licensing
{
    [XmlRoot]
    public class License : ILizenz
    {

        #region ILizenz Member

        /// <summary>
        /// IsNullable makes XmlSerializer write a null value as an element marked xsi:nil instead
        /// of leaving the element out.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public Guid? Guid { get; set; }

        [XmlElement]
        public string Lizenznehmer { get; set; }

        [XmlElement(IsNullable = true)]
        public int? Schuljahr { get; set; }

        [XmlElement(IsNullable = true)]
        public bool? IsDemo { get; set; }

        [XmlElement]
        public string Signatur { get; set; }

        [XmlElement]
        public string Signatur2 { get; set; }

        [XmlElement(IsNullable = true)]
        public bool? IsMandantenfaehig { get; set; }

        [XmlElement]
        public string LatestVersion { get; set; }

        [XmlElement]
        public bool? IsSaarbruecken { get; set; }

        #endregion

        /// <summary>
        /// Formats as name and school year; for example, Lizenznehmer "Schule A" with Schuljahr
        /// null gives "Schule A - ".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", Lizenznehmer, Schuljahr);
        }

        /// <summary>
        /// Returns null when the file does not exist; a present but malformed file lets
        /// XmlSerializer's InvalidOperationException propagate to the caller.
        /// </summary>
        public static License Load(string filename)
        {
            License lic = null;
            if (File.Exists(filename))
            {
                using (TextReader r = new StreamReader(filename))
                {
                    XmlSerializer s = new XmlSerializer(typeof(License));

                    lic = (License)s.Deserialize(r);
                }
            }
            else
            {
                return null;
            }
            return lic;
        }

        /// <summary>
        /// A null license writes nothing; an existing file at filename is overwritten.
        /// </summary>
        public static void Save(License lic, string filename)
        {
            if (lic != null)
            {
                if (!LizenzHelper.IsSignaturValid(lic))
                {
                    throw new ArgumentException("Unsignierte Lizenz kann nicht gespeichert werden.");
                }
                else
                {
                    using (TextWriter w = new StreamWriter(filename))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(License));

                        serializer.Serialize(w, lic);
                    }
                }
            }
        }

        public static string SaveToString(License lic)
        {
            if (lic != null)
            {
                StringBuilder sb = new StringBuilder();
                // The signature check runs before any serialization, so an invalid license
                // produces the exception and no partial XML.
                if (!LizenzHelper.IsSignaturValid(lic))
                {
                    throw new ArgumentException("Unsignierte Lizenz kann nicht gespeichert werden.");
                }
                else
                {
                    using (TextWriter w = new StringWriter(sb))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(License));

                        serializer.Serialize(w, lic);
                    }

                    return sb.ToString();
                }
            }

            // Reached only for a null license.
            return null;
        }
    }
}
