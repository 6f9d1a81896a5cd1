/*
 * Finds and rewrites named regions in a rich-edit sub-document, each region being the text between
 * a %BeginContentRegion name% marker and its %EndContentRegion name% marker. DxContentDocument
 * scans the sub-document once, when it is constructed, and builds a DxContentRegion for each begin
 * marker; each region then finds its end marker and derives its outer and inner ranges.
 * SetRegionContent removes any region with the given name, writes fresh markers at the start of
 * the document and copies the source content between them. The region list changes only in the
 * constructor and in SetRegionContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit.API.Native;
using Document = DevExpress.XtraRichEdit.API.Native.Document;
using InsertOptions = DevExpress.XtraRichEdit.API.Native.InsertOptions;

namespace RenriNex.ValreRix.Basismodul {
    public class DxContentRegion {

        public DxContentRegion(DocumentRange range) {
            var doc = range.BeginUpdateDocument();
            // The name is the word-character run captured between the begin keyword and the
            // closing percent sign.
            Name = regexBegin.Match(doc.GetText(range)).Groups[1].Value;
            BeginRange = range;
            var regex = new Regex("\\%EndContentRegion " + Name + "\\%");
            // Takes the first end marker with the same name anywhere in the document; if there is
            // none, indexing the empty result throws.
            EndRange = doc.FindAll(regex)[0];
            // Range covers both markers and InnerRange covers only the text between them, e.g.
            // begin marker at 10..35 and end marker at 50..70 give Range start 10 length 60 and
            // InnerRange start 35 length 15.
            Range = doc.CreateRange(BeginRange.Start, EndRange.End.ToInt() - BeginRange.Start.ToInt());
            InnerRange = doc.CreateRange(BeginRange.End, EndRange.Start.ToInt() - BeginRange.End.ToInt());
            range.EndUpdateDocument(doc);
        }

        public DxContentRegion() {
        }

        public DocumentRange Range { get; set; }
        public DocumentRange BeginRange { get; set; }
        public DocumentRange InnerRange { get; set; }
        public DocumentRange EndRange { get; set; }
        public string Name { get; set; }

        public void Replace(DocumentRange sourceRange) {
            var doc = Range.BeginUpdateDocument();
            doc.Delete(InnerRange);
            // The copied content is placed right after the begin marker, and the range it occupies
            // becomes the new InnerRange, so a later Replace removes exactly this content.
            InnerRange = doc.InsertDocumentContent(BeginRange.End, sourceRange, InsertOptions.KeepSourceFormatting);
            Range.EndUpdateDocument(doc);
        }
        
        static Regex regexBegin = new Regex("\\%BeginContentRegion ((?:\\w|\\d)+)\\%");

    }
    public class DxContentDocument {
        private readonly SubDocument doc;
        private readonly List<DxContentRegion> regions = new List<DxContentRegion>();
        public DxContentDocument(SubDocument doc) {
            this.doc = doc;
            regions.AddRange(FindRegions());
        }

        public DxContentRegion[] Regions => regions.ToArray();

        /// <summary>
        /// Replacing a region moves it to the top of the document, because the old region, markers
        /// included, is deleted and then rebuilt at the start.
        /// </summary>
        public void SetRegionContent(string name, DocumentRange sourceRange) {
            var region = regions.FirstOrDefault((r) => r.Name == name);
            if (region != null) {
                doc.Delete(region.Range);
                regions.Remove(region);
                region = null;
            } 
            // After the block above, region is always null here, so existing and new names both go
            // through fresh marker insertion.
            if (region == null) {
                // Each insert goes to the document start, so inserting the end marker first, then
                // the begin marker, then two line breaks leaves the line breaks, begin marker, end
                // marker, then the old content, in that order.
                var endRange = doc.InsertText(doc.Range.Start, $"%EndContentRegion {name}%");
                var beginRange = doc.InsertText(doc.Range.Start, $"%BeginContentRegion {name}%");
                doc.InsertText(doc.Range.Start, "\n\n");
                region = new DxContentRegion {
                    Name = name,
                    BeginRange = beginRange,
                    EndRange = endRange,
                    Range = doc.CreateRange(beginRange.Start, endRange.End.ToInt() - beginRange.Start.ToInt()),
                    InnerRange = doc.CreateRange(beginRange.End, endRange.Start.ToInt() - beginRange.End.ToInt())
                };
                regions.Add(region);
            }
            region.Replace(sourceRange);
        }

        private DxContentRegion[] FindRegions() {
            var regex = new Regex("\\%BeginContentRegion ((?:\\w|\\d)+)\\%");
            return doc.FindAll(regex).Select((DocumentRange range) => new DxContentRegion(range)).ToArray();
        }
    }
}
