using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Liest die Gitter-Einstellungen der Listenlayouts der Version 0 (XML des Gitter-Serialisierers:
    /// &lt;property name="..."&gt;Wert&lt;/property&gt;, Listen als Kind-Elemente &lt;property name="ItemN"&gt;).
    /// </summary>
    internal static class Listenlayout0to1Helper
    {
        public static XElement FirstOrDefaultElement(this XElement element, string name)
        {
            return element.Descendants("property").FirstOrDefault(e => (string)e.Attribute("name") == name);
        }

        public static IEnumerable<XElement> AllElements(this XElement element, string name)
        {
            var list = element.Elements("property").FirstOrDefault(e => (string)e.Attribute("name") == name);
            return list == null ? Enumerable.Empty<XElement>() : list.Elements("property");
        }

        public static string FirstOrDefaultString(this XElement element, string name)
        {
            var property = element.Elements("property").FirstOrDefault(e => (string)e.Attribute("name") == name);
            return property == null || (string)property.Attribute("isnull") == "true" ? null : property.Value;
        }

        public static int FirstOrDefaultInt(this XElement element, string name)
        {
            return int.TryParse(element.FirstOrDefaultString(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public static double FirstOrDefaultDouble(this XElement element, string name)
        {
            return double.TryParse(element.FirstOrDefaultString(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public static bool FirstOrDefaultBool(this XElement element, string name, bool defaultValue)
        {
            return bool.TryParse(element.FirstOrDefaultString(name), out var value) ? value : defaultValue;
        }

        /// <summary>Der Feldname des Gitters (Pfad mit '.') als Spaltenname des Listenlayouts (Pfad mit '_').</summary>
        public static string FirstOrDefaultConvertedColumnName(this XElement element, string name)
        {
            return element.FirstOrDefaultString(name)?.Replace('.', '_');
        }
    }
}
