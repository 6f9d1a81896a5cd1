/*
 * Describes one content region: its name, the begin and end marker ranges, the whole span and the
 * inner span between the markers. It can replace the inner content while keeping the markers.
 */
using DevExpress.XtraRichEdit.API.Native;
using System.Text.RegularExpressions;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxContentRegion
    {
        private static readonly Regex regexBegin = new Regex(@"\%BeginContentRegion ((?:\w|\d)+)\%");

        public DxContentRegion(DocumentRange range)
        {
            var doc = range.BeginUpdateDocument();
            // The name is the first capture group of the begin marker text. The first end marker
            // with that name anywhere in the document is taken, so a missing end marker makes the
            // [0] index throw.
            this.Name = regexBegin.Match(doc.GetText(range)).Groups[1].Value;
            this.BeginRange = range;

            var regexEnd = new Regex($@"\%EndContentRegion {Name}\%");
            this.EndRange = doc.FindAll(regexEnd)[0];

            // Example: a begin marker at 10 to 35 and an end marker at 40 to 63 give a Range
            // starting at 10 with length 53, and an InnerRange starting at 35 with length 5.
            this.Range = doc.CreateRange(this.BeginRange.Start, this.EndRange.End.ToInt() - this.BeginRange.Start.ToInt());
            this.InnerRange = doc.CreateRange(this.BeginRange.End, this.EndRange.Start.ToInt() - this.BeginRange.End.ToInt());
            range.EndUpdateDocument(doc);
        }

        public DxContentRegion()
        {
        }


        public DocumentRange Range { get; set; }
        public DocumentRange BeginRange { get; set; }
        public DocumentRange InnerRange { get; set; }
        public DocumentRange EndRange { get; set; }

        public string Name { get; set; }

        public void Replace(DocumentRange sourceRange)
        {
            var doc = this.Range.BeginUpdateDocument();
            doc.Delete(this.InnerRange);
            // The content is inserted at the begin marker's end so that it sits between the
            // markers. InnerRange is reassigned to the inserted range because the old one was
            // deleted.
            this.InnerRange = doc.InsertDocumentContent(this.BeginRange.End, sourceRange, InsertOptions.KeepSourceFormatting);
            this.Range.EndUpdateDocument(doc);
        }
    }
}
