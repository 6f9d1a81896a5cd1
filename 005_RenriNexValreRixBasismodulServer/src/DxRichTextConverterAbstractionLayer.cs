/*
 * Converts form documents between the legacy layout and merge-field documents. ConvertLegacy loads
 * doc or docx, replaces fields whose text matches a legacy control's EmptyText with MERGEFIELD
 * codes, and returns RTF. Convert loads RTF, turns "ImageName:" text boxes into picture fields
 * driven by merge fields, and returns docx. Both visit every header, footer and the main body
 * through IterateAllSubDocuments.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Office.Services;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxRichTextConverterAbstractionLayer: RichTextConverterAbstractionLayer
    {
        public override byte[] ConvertLegacy(byte[] daten, string dateityp, Formulare.Xaml.Document legacyDoc)
        {
            using (RichEditDocumentServer server = new RichEditDocumentServer())
            {
                using (var stream = new MemoryStream(daten))
                {
                    using (var resStream = new MemoryStream())
                    {
                        // As in the presenter, only an exact ".docx" loads as OpenXml, and any
                        // other type loads as Doc.
                        server.LoadDocument(stream, dateityp == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);
                        IterateAllSubDocuments(server.Document, subDocument => {
                            ConvertFields(subDocument, legacyDoc);
                        });
                        server.SaveDocument(resStream, DocumentFormat.Rtf);
                        return resStream.ToArray();
                    }
                }
            }
        }

        private static void ConvertFields(SubDocument doc, Formulare.Xaml.Document legacyDoc)
        {
            // The fields are copied to an array first because the loop deletes and creates fields
            // while it runs.
            foreach (var field in doc.Fields.ToArray())
            {
                // The full field range is compared with each control's EmptyText, and the first
                // match wins. No match, or a null binding, leaves the field unchanged.
                var originalFieldCodeText = doc.GetText(field.Range);

                var binding = legacyDoc.ChildControllers
                    .Where(f => f.EmptyText == originalFieldCodeText)
                    .Select(f => ConvertErsteErzb(f.Binding))
                    .FirstOrDefault();

                if (binding != null)
                {
                    // The new MERGEFIELD is created at the old field's start, so it takes the same
                    // place in the text.
                    var fieldStartPosition = field.Range.Start;
                    doc.Delete(field.Range);
                    var newField = doc.Fields.Create(fieldStartPosition, $"MERGEFIELD " +binding);
                }
            }
        }

        /// <summary>
        /// Five flat guardian bindings are rewritten to paths through ErsteErzbPerson; for example
        /// "Empfänger.Schüler.ErsteErzbPLZ" becomes
        /// "Empfänger.Schüler.ErsteErzbPerson.Adresse.PLZ". The street binding also changes its
        /// spelling to Strasse, and all other bindings pass through unchanged.
        /// </summary>
        private static string ConvertErsteErzb(string binding)
        {
            if (binding == "Empfänger.Schüler.ErsteErzbName") return "Empfänger.Schüler.ErsteErzbPerson.Name";
            if (binding == "Empfänger.Schüler.ErsteErzbVorname") return "Empfänger.Schüler.ErsteErzbPerson.Vorname";
            if (binding == "Empfänger.Schüler.ErsteErzbStraße") return "Empfänger.Schüler.ErsteErzbPerson.Adresse.Strasse";
            if (binding == "Empfänger.Schüler.ErsteErzbPLZ") return "Empfänger.Schüler.ErsteErzbPerson.Adresse.PLZ";
            if (binding == "Empfänger.Schüler.ErsteErzbOrt") return "Empfänger.Schüler.ErsteErzbPerson.Adresse.Ort";
            return binding;
        }

        public override byte[] Convert(byte[] daten, Formulare.Xaml.Document doc)
        {
            var server = new RichEditDocumentServer();
            using (var stream = new MemoryStream(daten))
            {
                server.LoadDocument(stream, DocumentFormat.Rtf);
            }

            IterateAllSubDocuments(server.Document, subDocument => {
                ConvertShapes(subDocument, doc);
            });
            using (var resStream = new MemoryStream())
            {
                var format = DocumentFormat.OpenXml;
                server.SaveDocument(resStream, format);
                return resStream.ToArray();
            }
        }

        /// <summary>
        /// For each section, the action runs on the primary header, then on the first-page header
        /// if DifferentFirstPage is set, then on the odd and even headers if the document sets
        /// DifferentOddAndEvenPages. Footers follow in the same order, and the main body comes
        /// last. Each header or footer is edited between its Begin and End update calls.
        /// </summary>
        private static void IterateAllSubDocuments(Document document, Action<SubDocument> action)
        {
            foreach (Section section in document.Sections)
            {
                var headerDoc = section.BeginUpdateHeader();
                action(headerDoc);
                section.EndUpdateHeader(headerDoc);
                
                if (section.DifferentFirstPage)
                {
                    var firstDoc = section.BeginUpdateHeader(HeaderFooterType.First);
                    action(firstDoc);
                    section.EndUpdateHeader(firstDoc);
                }
                
                if (document.DifferentOddAndEvenPages)
                {
                    var oddDoc = section.BeginUpdateHeader(HeaderFooterType.Odd);
                    action(oddDoc);
                    section.EndUpdateHeader(oddDoc);
                }
                
                if (document.DifferentOddAndEvenPages)
                {
                    var evenDoc = section.BeginUpdateHeader(HeaderFooterType.Even);
                    action(evenDoc);
                    section.EndUpdateHeader(evenDoc);
                }
               
                var footerDoc = section.BeginUpdateFooter();
                action(footerDoc);
                section.EndUpdateFooter(footerDoc);

                if (section.DifferentFirstPage)
                {
                    var firstDoc = section.BeginUpdateFooter(HeaderFooterType.First);
                    action(firstDoc);
                    section.EndUpdateFooter(firstDoc);
                }
                
                if (document.DifferentOddAndEvenPages)
                {
                    var oddDoc = section.BeginUpdateFooter(HeaderFooterType.Odd);
                    action(oddDoc);
                    section.EndUpdateFooter(oddDoc);
                }
                
                if (document.DifferentOddAndEvenPages)
                {
                    var evenDoc = section.BeginUpdateFooter(HeaderFooterType.Even);
                    action(evenDoc);
                    section.EndUpdateFooter(evenDoc);
                }
            }
            action(document);
        }

        private static void ConvertShapes(SubDocument document, Formulare.Xaml.Document doc)
        {
            // Only text boxes whose text starts with "ImageName:" are rebuilt; other shapes are
            // left as they are.
            var shapes = document.Shapes.Get(document.Range);
            foreach (var shape in shapes)
            {
                if (shape.TextBox != null)
                {
                    var shapeText = shape.TextBox.Document.GetText(shape.TextBox.Document.Range);
                    if (shapeText.StartsWith("ImageName:"))
                    {
                        // The text after the prefix is matched against controller Name. If nothing
                        // matches, the binding is null and the code becomes "MERGEFIELD " with no
                        // name.
                        var fieldName = shapeText.Substring("ImageName:".Length);
                        shape.TextBox.Document.Delete(shape.TextBox.Document.Range);
                        var code = string.Format("INCLUDEPICTURE \"\"");
                        var value = string.Format("MERGEFIELD {0}", doc.ChildControllers.Where(f => f.Name == fieldName).Select(f => f.Binding).FirstOrDefault());
                        
                        var field = shape.TextBox.Document.Fields.Create(shape.TextBox.Document.Range.Start, code);
                        // The code starts with "INCLUDEPICTURE " (15 characters) followed by a
                        // quote. Offset 15 + 1 = 16 therefore lands between the two quotes, which
                        // nests the MERGEFIELD as the picture's source.
                        shape.TextBox.Document.Fields.Create(shape.TextBox.Document.CreatePosition(field.CodeRange.Start.ToInt() + (
                            "INCLUDEPICTURE ").Length + 1), value);
                        
                        ((DevExpress.XtraRichEdit.Model.FloatingObjectProperties)shape.GetType().GetProperty("Properties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                            GetValue(shape)).TextWrapType = DevExpress.XtraRichEdit.Model.FloatingObjectTextWrapType.TopAndBottom;
                        // The white, zero-width line and zero margins let the frame fit tightly
                        // around the picture; wrapping was set to top-and-bottom just above
                        // through the shape's non-public Properties.
                        shape.Line.Color = Color.White;
                        shape.Line.Thickness = 0;
                        shape.TextBox.MarginTop = 0;
                        shape.TextBox.MarginLeft = 0;
                        shape.TextBox.MarginRight = 0;
                        shape.TextBox.MarginBottom = 0;
                    }
                }
            }
        }

    }
}
