using System;
using System.Xml.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Liest und schreibt die Steuerdaten eines Formulars (Document.xaml der .fsdoc-Datei bzw. Spalte Steuerdaten):
    /// die Formulardefinition und die Version des Formularformats. Steuerdaten ohne Version stammen aus Version 1.
    /// </summary>
    public static class LegacyFormularConverter
    {
        public static Formular Convert(byte[] daten, string steuerdaten, string dateityp)
        {
            var root = XElement.Parse(steuerdaten);
            return new Formular((string)root.Attribute("Definition"), daten, dateityp ?? Formular.DefaultDateityp)
            {
                Version = (int?)root.Attribute("Version") ?? 1
            };
        }

        public static string CreateSteuerdaten(Formular formular)
        {
            return new XElement("Formular",
                new XAttribute("Version", Formular.CurrentFormularFormatVersion),
                new XAttribute("Definition", formular.Definition ?? string.Empty)).ToString();
        }
    }
}
