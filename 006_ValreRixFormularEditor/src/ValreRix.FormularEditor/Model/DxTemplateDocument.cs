/*
 * Moves content between a template document and a DxContentDocument. The template marks editable
 * regions with %Begin name% and %End name%. ApplyFrom fills those regions from same-named content
 * regions, drops the markers and grants one range permission per region. SaveTo later reads the
 * permission ranges back into the content document by group name, and ClearPermissions removes the
 * permissions. Each operation runs over the body and all headers and footers through
 * ExecHeadersAndFooters.
 */
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DxTemplateDocument
    {
        /// <summary>
        /// Extracts the region name from a begin marker match, which may also hold a trailing line
        /// break.
        /// </summary>
        private static readonly Regex regexBegin = new Regex(@"\%Begin ((?:\w|\d)+)\%");
        /// <summary>
        /// User name given to every region permission; the presenter authenticates under the same
        /// value, so these ranges stay editable after protection.
        /// </summary>
        public const string UserName = "asdf";

        public static void ApplyFrom(this Document doc, DxContentDocument contentDoc) 
        {
            doc.ExecHeadersAndFooters(d => ApplyFromIntern(d, contentDoc));
        }

        private static void ApplyFromIntern(this SubDocument doc, DxContentDocument contentDoc)
        {

            var templateRegions = doc.FindRegions();
            foreach (var region in templateRegions)
            {
                var contentRegion = contentDoc.Regions.FirstOrDefault(b => b.Name == region.Name);
                // A content region is used only if it has text between its markers; otherwise the
                // template's own text between the markers is kept.
                if (contentRegion != null && contentRegion.InnerRange.Length > 0)
                {
                    var doc2 = region.Range.BeginUpdateDocument();
                    // The whole template region, markers included, is replaced by the content.
                    // InnerRange is then pointed at the inserted content so the permission below
                    // covers exactly that content.
                    doc2.Delete(region.Range);
                    region.InnerRange = doc2.InsertDocumentContent(region.Range.Start, contentRegion.InnerRange, InsertOptions.KeepSourceFormatting);
                    region.Range.EndUpdateDocument(doc2);
                }
                else
                {
                    var doc2 = region.Range.BeginUpdateDocument();

                    // The end marker is deleted before the begin marker, and only the markers go;
                    // the text between them stays.
                    doc2.Delete(region.EndRange);
                    doc2.Delete(region.BeginRange);

                    region.Range.EndUpdateDocument(doc2);
                }

            }





            // All previous permissions in this part are discarded, then one per region is added
            // with the region name as its group, which is how SaveTo maps ranges back to regions.
            var rangePermissions = doc.BeginUpdateRangePermissions();
            rangePermissions.Clear();
            foreach(var item in templateRegions)
            {
                rangePermissions.Add(new RangePermission(item.InnerRange) 
                { 
                    Group = item.Name,
                    UserName = UserName
                });
            }
            doc.EndUpdateRangePermissions(rangePermissions);
        }

        public static void ClearPermissions(this Document doc)
        {
            doc.ExecHeadersAndFooters(d => ClearPermissionsIntern(d));
        }

        private static void ClearPermissionsIntern(this SubDocument doc)
        {
            var rangePermissions = doc.BeginUpdateRangePermissions();
            rangePermissions.Clear();
            doc.EndUpdateRangePermissions(rangePermissions);
        }


        public static void SaveTo(this Document doc, DxContentDocument targetDoc)
        {
            doc.ExecHeadersAndFooters(d => SaveToIntern(d, targetDoc));
        }

        private static void SaveToIntern(this SubDocument doc, DxContentDocument targetDoc)
        {
            // The permissions are copied out and cleared before the content is read, then the same
            // items are added back, so the template's permissions end up as they were.
            var rangePermissions = doc.BeginUpdateRangePermissions();
            var permissionItems = rangePermissions.ToArray();
            rangePermissions.Clear();
            doc.EndUpdateRangePermissions(rangePermissions);
            foreach (var item in permissionItems)
            {
                // Each call deletes any same-named region and prepends a new one to the content
                // document. A repeated group name therefore keeps the last range read, and because
                // the body runs last, its regions end up first.
                targetDoc.SetRegionContent(item.Group, item.Range);
            }

            var rangePermissions2 = doc.BeginUpdateRangePermissions();
            rangePermissions2.AddRange(permissionItems);
            doc.EndUpdateRangePermissions(rangePermissions2);
        }


        private static DxTemplateRegion[] FindRegions(this SubDocument doc)
        {
            // The begin pattern takes one following line break and the end pattern one preceding
            // line break, so removing the markers also removes the lines they stood on.
            Regex regexBeginLine = new Regex(@"\%Begin ((?:\w|\d)+)\%(?:\r\n|\n)?");
            
            return doc.FindAll(regexBeginLine)
                .Select(range =>
                {
                    var rangeDoc = range.BeginUpdateDocument();
               
                    var name = DxTemplateDocument.regexBegin.Match(rangeDoc.GetText(range)).Groups[1].Value;

                    // The first %End name% anywhere in this part is taken; a begin marker without
                    // one is dropped by the filter below.
                    var regexEnd = new Regex($@"(?:\r\n|\n)?\%End {name}\%");
                    var endDocumentRange = rangeDoc.FindAll(regexEnd);

                    DocumentRange endRange = null;
                    if (endDocumentRange != null && endDocumentRange.Length > 0)
                    {
                        endRange = endDocumentRange[0];
                    }
                    range.EndUpdateDocument(rangeDoc);
                    return new { BeginRange = range, Name = name, EndRange = endRange };
                })
                .Where(region => region.EndRange != null && region.BeginRange.End.ToInt() <= region.EndRange.Start.ToInt() + 1)
                .Select(region => new DxTemplateRegion(beginRange: region.BeginRange, name: region.Name, endRange: region.EndRange)).ToArray();
        }


    }

    /// <summary>
    /// A template region: its marker ranges, its whole span and the span between its markers, which
    /// ApplyFrom can replace.
    /// </summary>
    public class DxTemplateRegion
    {

        public DxTemplateRegion(DocumentRange beginRange, string name, DocumentRange endRange)
        {
            this.BeginRange = beginRange;

            var doc = beginRange.BeginUpdateDocument();

            this.EndRange = endRange;
            this.Name = name;

            this.Range = doc.CreateRange(beginRange.Start, endRange.End.ToInt() - beginRange.Start.ToInt());
            // A negative length arises when both markers share one line break. It is clamped to 0,
            // so the inner range is empty at the begin marker's end.
            int len = endRange.Start.ToInt() - beginRange.End.ToInt();
            this.InnerRange = doc.CreateRange(beginRange.End, len >= 0 ? len : 0);
            beginRange.EndUpdateDocument(doc);
        }


        public DocumentRange Range { get; private set; }
        public DocumentRange BeginRange { get; private set; }
        public DocumentRange InnerRange { get; set; }
        public DocumentRange EndRange { get; private set; }

        public string Name { get; private set; }



    }


}
