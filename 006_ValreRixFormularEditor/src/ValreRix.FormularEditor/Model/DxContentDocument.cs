/*
 * Indexes the named content regions of a rich-text subdocument, each delimited by
 * %BeginContentRegion name% and %EndContentRegion name% markers, and rewrites a region's content
 * on request. Regions are found once at construction and kept in a private list that
 * SetRegionContent updates as it deletes and re-creates regions, so the list reflects only edits
 * made through this class.
 */
using DevExpress.XtraRichEdit.API.Native;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxContentDocument
    {
        private readonly SubDocument doc;
        private readonly List<DxContentRegion> regions = new List<DxContentRegion>();

        public DxContentDocument(SubDocument doc)
        {
            this.doc = doc;
            // One region is built per begin marker, and DxContentRegion then locates the matching
            // end marker by name.
            this.regions.AddRange(FindRegions());
        }

        public DxContentRegion[] Regions
        {
            get
            {
                // Returns a copy, so callers cannot add or remove entries from the tracked list.
                return this.regions.ToArray();
            }
        }

        public void SetRegionContent(string name, DocumentRange sourceRange)
        {

            var region = regions.FirstOrDefault(r => r.Name == name);
            if (region != null)
            {
                // An existing region is deleted along with both of its markers and dropped from
                // the list, so a region is always rebuilt at the start of the document.
                this.doc.Delete(region.Range);
                this.regions.Remove(region);
                region = null;
            }
            if (region == null)
            {
                // Each insert goes at the start, ahead of the previous one, so the text reads two
                // newlines, the begin marker, then the end marker, with an empty inner range
                // between the markers.
                var endRange = this.doc.InsertText(this.doc.Range.Start, $"%EndContentRegion {name}%");
                var beginRange = this.doc.InsertText(this.doc.Range.Start, $"%BeginContentRegion {name}%");
                var newLine = this.doc.InsertText(this.doc.Range.Start, "\n\n");

                region = new DxContentRegion() 
                { 
                    Name = name,
                    BeginRange = beginRange,
                    EndRange = endRange, 
                    Range = this.doc.CreateRange(beginRange.Start, endRange.End.ToInt() - beginRange.Start.ToInt()),
                    InnerRange = this.doc.CreateRange(beginRange.End, endRange.Start.ToInt() - beginRange.End.ToInt()),
                };
                this.regions.Add(region);
            }

            region.Replace(sourceRange);
        }

        private DxContentRegion[] FindRegions()
        {
            Regex regexBegin = new Regex(@"\%BeginContentRegion ((?:\w|\d)+)\%");
            
            return doc.FindAll(regexBegin).Select(range => new DxContentRegion(range)).ToArray();
        }
    }

}
