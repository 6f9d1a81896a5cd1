using System.Linq;
using System.Xml.Linq;
using RenriNex.ValreRix.Basismodul.Formulare.Xaml;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Liest und schreibt die Steuerdaten eines Formulars (Document.xaml der .fsdoc-Datei bzw. Spalte Steuerdaten): das XAML eines
    /// <see cref="Document"/> mit Formulardefinition, Version und den Feldern. Formulare der Versionen vor 3 (Felder als
    /// Steuerelemente im Word-Dokument) werden dabei in das aktuelle Format (.docx mit Seriendruckfeldern) umgewandelt.
    /// </summary>
    public static class LegacyFormularConverter
    {
        private static readonly XNamespace xaml = "http://schemas.vendor.example/documents/2009/xaml";

        public static Formular Convert(byte[] daten, string steuerdaten, string dateityp)
        {
            var document = ReadDocument(steuerdaten);
            if (document.Version < Formular.CurrentFormularFormatVersion)
            {
                var rtf = RichTextConverterAbstractionLayer.Instance.ConvertLegacy(daten, dateityp, document);
                daten = RichTextConverterAbstractionLayer.Instance.Convert(rtf, document);
                dateityp = ".docx";
            }
            return new Formular(document.Definition, daten, dateityp);
        }

        public static string CreateSteuerdaten(Formular formular)
        {
            return new XElement(xaml + nameof(Document),
                new XAttribute(nameof(Document.Version), Formular.CurrentFormularFormatVersion),
                new XAttribute(nameof(Document.Definition), formular.Definition ?? string.Empty)).ToString();
        }

        private static Document ReadDocument(string steuerdaten)
        {
            var root = XElement.Parse(steuerdaten);
            var document = new Document { Version = (int?)root.Attribute(nameof(Document.Version)) ?? 0, Definition = (string)root.Attribute(nameof(Document.Definition)) };
            foreach (var element in root.Descendants().Where(e => e.Attribute(nameof(FieldController.Binding)) != null))
            {
                FieldController field;
                switch (element.Name.LocalName)
                {
                    case nameof(BildField): field = new BildField(); break;
                    case nameof(BoolField): field = new BoolField(); break;
                    case nameof(DateTimeField): field = new DateTimeField(); break;
                    default: field = new TextField(); break;
                }
                field.Binding = (string)element.Attribute(nameof(FieldController.Binding));
                field.Name = (string)element.Attribute(nameof(FieldController.Name));
                field.EmptyText = (string)element.Attribute(nameof(FieldController.EmptyText));
                document.ChildControllers.Add(field);
            }
            return document;
        }
    }
}
