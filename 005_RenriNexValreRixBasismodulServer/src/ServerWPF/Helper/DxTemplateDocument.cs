/*
 * Fills a rich-edit template from a DxContentDocument and writes edited text back. Each public
 * method hands a per-SubDocument callback to DxDocumentHelper.ExecHeadersAndFooters. Regions are
 * text between "%Begin name%" and "%End name%" markers. ApplyFrom swaps each region's body for the
 * matching content, or drops the markers when there is none, then gives each region a range
 * permission whose Group is the region name. SaveTo reads those permissions back to find the
 * regions, so it depends on ApplyFrom having run first.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit.API.Native;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DxTemplateDocument
    {
        public const string UserName = "asdf";

        /// <summary>
        /// Only pulls the name out of text already matched by the line-aware begin pattern in
        /// FindRegions.
        /// </summary>
        private static Regex regexBegin = new Regex(@"\%Begin ((?:\w|\d)+)\%");

        public static void ApplyFrom(this Document doc, DxContentDocument contentDoc)
            => DxDocumentHelper.ExecHeadersAndFooters(doc, d => ApplyFromIntern(d, contentDoc));

        private static void ApplyFromIntern(this SubDocument doc, DxContentDocument contentDoc)
        {
            var regions = doc.FindRegions();
            foreach (var region in regions)
            {
                var contentRegion = contentDoc.Regions.FirstOrDefault(b => b.Name == region.Name);
                // A missing content region gives null here, so it takes the same marker-stripping
                // branch as empty content.
                if (contentRegion?.InnerRange.Length > 0)
                {
                    var rangeDocument = region.Range.BeginUpdateDocument();
                    // Removes the markers together with the old body, and the inserted content's
                    // range becomes the region's new InnerRange.
                    rangeDocument.Delete(region.Range);
                    region.InnerRange = rangeDocument.InsertDocumentContent(region.Range.Start, contentRegion.InnerRange);
                    region.Range.EndUpdateDocument(rangeDocument);
                }
                else
                {
                    var rangeDocument = region.Range.BeginUpdateDocument();
                    // Deleting the later end marker first leaves the begin marker's position
                    // unchanged.
                    rangeDocument.Delete(region.EndRange);
                    rangeDocument.Delete(region.BeginRange);
                    region.Range.EndUpdateDocument(rangeDocument);
                }
            }

            var permis = doc.BeginUpdateRangePermissions();
            permis.Clear();
            // Each region name becomes a permission group, which SaveToIntern reads back as the
            // region name.
            foreach (var region in regions) permis.Add(new RangePermission(region.InnerRange) { Group = region.Name, UserName = UserName });
            doc.EndUpdateRangePermissions(permis);
        }

        public static void ClearPermissions(this Document doc)
            => DxDocumentHelper.ExecHeadersAndFooters(doc, d => ClearPermissionsIntern(d));

        private static void ClearPermissionsIntern(this SubDocument doc)
        {
            var permis = doc.BeginUpdateRangePermissions();
            permis.Clear();
            doc.EndUpdateRangePermissions(permis);
        }

        public static void SaveTo(this Document doc, DxContentDocument targetDoc)
            => DxDocumentHelper.ExecHeadersAndFooters(doc, d => SaveToIntern(d, targetDoc));

        private static void SaveToIntern(this SubDocument doc, DxContentDocument targetDoc)
        {
            var permis = doc.BeginUpdateRangePermissions();
            // The permissions are kept in an array and removed while content is copied, then added
            // back so the document keeps the same ranges.
            var perms = permis.ToArray();
            permis.Clear();
            doc.EndUpdateRangePermissions(permis);
            foreach (var perm in perms)
            {
                targetDoc.SetRegionContent(perm.Group, perm.Range);
            }
            var permis2 = doc.BeginUpdateRangePermissions();
            permis2.AddRange(perms);
            doc.EndUpdateRangePermissions(permis2);
        }

        private static DxTemplateRegion[] FindRegions(this SubDocument doc)
        {
            // The begin pattern also takes a following line break, and the end pattern takes a
            // preceding one.
            var regexBeginLine = new Regex(@"\%Begin ((?:\w|\d)+)\%(?:\r\n|\n)?");

            return
            (
                from range in doc.FindAll(regexBeginLine)
                let gdoc = doc
                let name = regexBegin.Match(gdoc.GetText(range)).Groups[1].Value
                let regexEnd = new Regex(@"(?:\r\n|\n)?\%End " + name + @"\%")
                select new
                {
                    range,
                    name,
                    endRange = gdoc.FindAll(regexEnd)?.FirstOrDefault()
                }
            )
            .Where(region => region.endRange != null && region.range.End.ToInt() <= region.endRange.Start.ToInt() + 1)
            .Select(region => new DxTemplateRegion(region.range, region.name, region.endRange))
            .ToArray();
        }
    }
}
