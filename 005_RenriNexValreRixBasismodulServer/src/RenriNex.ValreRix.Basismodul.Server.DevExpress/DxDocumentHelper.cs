/*
 * Runs one action on every First, Odd and Even header and footer that each section has, and then
 * on the main document body. Each header or footer is handed to the action between its BeginUpdate
 * and EndUpdate calls, so the action's edits take effect when the update ends.
 */
using System;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using Document = DevExpress.XtraRichEdit.API.Native.Document;
using Section = DevExpress.XtraRichEdit.API.Native.Section;

namespace RenriNex.ValreRix.Basismodul {
    public static class DxDocumentHelper {
        public static void ExecHeadersAndFooters(this Document doc, Action<SubDocument> action) {
            foreach (Section section in doc.Sections) {
                var types = new[] {
                    HeaderFooterType.First, HeaderFooterType.Odd, HeaderFooterType.Even
                };
                foreach (var type in types) {
                    if (section.HasHeader(type)) {
                        var header = section.BeginUpdateHeader(type);
                        action(header);
                        section.EndUpdateHeader(header);
                    }

                    if (section.HasFooter(type)) {
                        var footer = section.BeginUpdateFooter(type);
                        action(footer);
                        section.EndUpdateFooter(footer);
                    }
                }
            }

            // The body is processed last, after every section's headers and footers.
            action(doc);
        }
    }
}
