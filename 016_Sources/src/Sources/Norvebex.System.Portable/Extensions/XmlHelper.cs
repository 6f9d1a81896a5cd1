/*
 * Converts objects to and from XML strings with an XmlSerializer built for the static type T.
 */
using System.IO;
using System.Xml.Serialization;

namespace System
{
    public static class XmlHelper
    {
        public static T Deserialize<T>(this string s)
        {
            // XmlSerializer.Deserialize throws InvalidOperationException when the text is not
            // valid XML for T.
            using (TextReader reader = new StringReader(s))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            }
        }

        public static string Serialize<T>(this T obj)
        {
            using (TextWriter writer = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, obj);
                // StringWriter reports UTF-16, so the XML declaration names utf-16 as its
                // encoding.
                return writer.ToString();
            }
        }
    }
}
