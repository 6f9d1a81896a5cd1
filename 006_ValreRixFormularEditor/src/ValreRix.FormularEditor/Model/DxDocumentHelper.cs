/*
 * Runs an action over each part of a document: first every existing even, odd and first-page
 * header and footer of each section, then the main body.
 */
using DevExpress.XtraRichEdit.API.Native;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DxDocumentHelper
    {
        public static void ExecHeadersAndFooters(this Document doc, System.Action<SubDocument> action)
        {
            foreach(Section item in doc.Sections)
            {
                foreach(HeaderFooterType type in new[] { HeaderFooterType.Even, HeaderFooterType.Odd, HeaderFooterType.First } )
                {
                    if(item.HasHeader(type))
                    {
                        // Each header or footer is opened with BeginUpdate and closed with the
                        // matching EndUpdate after the action, so the action works on that
                        // subdocument alone.
                        var doc2 = item.BeginUpdateHeader(type);
                        action(doc2);
                        item.EndUpdateHeader(doc2);
                    }

                    if (item.HasFooter(type))
                    {
                        var doc2 = item.BeginUpdateFooter(type);
                        action(doc2);
                        item.EndUpdateFooter(doc2);
                    }
                }
            }
            // The body comes after all headers and footers, so anything collected or written per
            // part ends with the body's results.
            action(doc);
        }

        
    }
}
