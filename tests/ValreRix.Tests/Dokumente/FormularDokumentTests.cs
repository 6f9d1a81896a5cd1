using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using RenriNex.ValreRix.Basismodul;
using Xunit;

namespace ValreRix.Tests.Dokumente
{
    /// <summary>
    /// The server's document layer (005's DxRichEditorAbstractionLayer, 006's DxRichEditPresenter) over the DevExpress stand-in.
    /// </summary>
    public class FormularDokumentTests
    {
        public FormularDokumentTests()
        {
            // xUnit creates a new class instance for each test, so every test sets a fresh global
            // layer.
            RichEditorAbstractionLayer.Instance = new DxRichEditorAbstractionLayer();
        }

        /// <summary>A document (.docx) with the body text and the header text; {Name} is a MERGEFIELD.</summary>
        internal static byte[] Dokument(string text, string kopf)
        {
            using (var server = new RichEditDocumentServer())
            {
                Schreibe(server.Document, text);
                var section = server.Document.Sections[0];
                var header = section.BeginUpdateHeader();
                Schreibe(header, kopf);
                // Closes the header edit opened by BeginUpdateHeader before the document is saved.
                section.EndUpdateHeader(header);
                using (var stream = new MemoryStream())
                {
                    server.SaveDocument(stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                    return stream.ToArray();
                }
            }
        }

        private static void Schreibe(SubDocument doc, string text)
        {
            // The capture group keeps each {…} as its own piece; empty pieces from adjacent fields
            // or the ends are dropped. Example: "Liebe {A} x" gives "Liebe ", "{A}", " x".
            foreach (var teil in Regex.Split(text, @"(\{[^}]+\})").Where(t => t.Length > 0))
            {
                if (teil.StartsWith("{"))
                    doc.Fields.Create(doc.Range.End, "MERGEFIELD " + teil.Trim('{', '}'));
                else
                    doc.InsertText(doc.Range.End, teil);
            }
        }

        private static string Text(IRichEditDocumentServer server)
        {
            var section = server.Document.Sections[0];
            // Body and header are joined with "|" so one string comparison covers both.
            return server.Document.GetText(server.Document.Range) + "|" + section.BeginUpdateHeader().GetText(section.BeginUpdateHeader().Range);
        }

        [Fact]
        public void DieFelderEinesFormularsWerdenGelesen()
        {
            var formular = new Formular(SchülerBewegungFormularDefinition.Name,
                Dokument("Liebe Eltern", "{Empfänger.Adressblock}\n{Context.Schule.Schulname}"), ".docx");

            // DxRichEditPresenter.GetFields reads the MERGEFIELDs of the headers and footers (DxDocumentHelper.ExecHeadersAndFooters)
            var felder = RichEditorAbstractionLayer.Instance.GetFields(formular, null).Distinct();

            // Distinct removes repeated fields. The order is the order of first appearance in the
            // header.
            Assert.Equal(new[] { "Empfänger.Adressblock", "Context.Schule.Schulname" }, felder);
            // A Formular without document data gives no fields rather than an exception.
            Assert.Empty(RichEditorAbstractionLayer.Instance.GetFields(new Formular(SchülerBewegungFormularDefinition.Name), null));
        }

        [Fact]
        public void EinFormularWirdMitDenDatenDerSchülerZusammengeführt()
        {
            var formular = new Formular(SchülerBewegungFormularDefinition.Name,
                Dokument("Liebe Eltern von {Empfänger.Schüler.Vorname} {Empfänger.Schüler.Name} ({Empfänger.SchülerBewegung.Klasse})", "{Context.Schule.Schulname}"), ".docx");
            var briefbogen = new Formular("Schule", Dokument("", "Briefbogen"), ".docx");
            // as FormularDataSourceFactory.CreateDataSource gives it: the fields' expressions, a row of values a recipient
            var ds = new FormularDataSource
            {
                Headers = new[] { "Empfänger.Schüler.Name", "Empfänger.Schüler.Vorname", "Empfänger.SchülerBewegung.Klasse", "Context.Schule.Schulname" },
                Cells = new[] { new[] { "Brandt", "Mia", "3b", "Grundschule am Bach" }, new[] { "Öztürk", "Can", "", "Grundschule am Bach" } }
            };

            // Code page 28591 is ISO-8859-1, one char per byte, so the PDF bytes can be searched
            // as text and "Ö" stays one character.
            var pdf = Encoding.GetEncoding(28591).GetString(RichEditorAbstractionLayer.Instance.CreatePdf(formular, briefbogen, ds));

            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("/Count 2", pdf); // a page (section) a recipient
            // The header line comes before the body line. Parentheses in the text are escaped with
            // a backslash inside PDF string literals.
            Assert.Contains("(Grundschule am Bach) Tj T*\n(Liebe Eltern von Mia Brandt \\(3b\\)) Tj", pdf);
            // An empty cell leaves the field empty, so "()" remains.
            Assert.Contains("(Liebe Eltern von Can Öztürk \\(\\)) Tj", pdf);
        }

        [Fact]
        public void DerBriefbogenWirdAngehängtUndAbgelöst()
        {
            var formular = new Formular(SchülerBewegungFormularDefinition.Name, Dokument("Liebe Eltern von {Empfänger.Schüler.Name}", ""), ".docx");
            var briefbogen = new Formular("Schule", Dokument("", "Grundschule am Bach\n%Begin Content%\n%End Content%"), ".docx");
            var server = new RichEditDocumentServer();
            var presenter = new DxRichEditPresenter(server, true);

            presenter.SetFormular(formular, briefbogen);
            // The letterhead is only applied by AttachTemplate, or on load when the form already
            // has content regions (309).
            Assert.False(presenter.HasTemplate); // without content regions the form is shown as it is
            presenter.AttachTemplate();
            Assert.True(presenter.HasTemplate);
            // Attaching protects the document; DetachTemplate lifts the protection again (315).
            Assert.True(server.Document.IsDocumentProtected);
            Assert.Contains("Grundschule am Bach\nLiebe Eltern von", Text(server));

            // saved is the content alone, in regions; opened again it gets the letterhead at once
            var gespeichert = new Formular(formular.Definition, presenter.Save(), ".docx");
            var inhalt = new RichEditDocumentServer();
            inhalt.LoadDocument(new MemoryStream(gespeichert.Daten), DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
            // The saved document holds only the content region with the merge field, not the
            // letterhead text.
            Assert.Matches("^\\s*%BeginContentRegion Content%Liebe Eltern von \u0013MERGEFIELD Empfänger.Schüler.Name\u0014\u0015%EndContentRegion Content%", Text(inhalt));
            var server2 = new RichEditDocumentServer();
            var presenter2 = new DxRichEditPresenter(server2, true);
            presenter2.SetFormular(gespeichert, briefbogen);
            Assert.True(presenter2.HasTemplate);
            // Reopening the saved content gives the same text as attaching by hand.
            Assert.Equal(Text(server), Text(server2));

            presenter2.DetachTemplate();
            Assert.False(presenter2.HasTemplate);
            Assert.False(server2.Document.IsDocumentProtected);
            Assert.Contains("Grundschule am Bach\nLiebe Eltern von", Text(server2));
            // After detaching, the merge field is still found.
            Assert.Contains("Empfänger.Schüler.Name", presenter2.GetFields());
        }
    }
}
