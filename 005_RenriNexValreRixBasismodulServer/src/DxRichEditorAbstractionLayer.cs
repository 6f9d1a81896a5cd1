/*
 * Puts the DevExpress editor behind RichEditorAbstractionLayer, covering format conversion to
 * docx, PDF creation and listing merge fields. Each method uses its own short-lived document
 * server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Fields;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxRichEditorAbstractionLayer : RichEditorAbstractionLayer
    {
        public override byte[] ConvertToDocx(Stream realStream, string ext)
        {
            using (var server = new RichEditDocumentServer())
            {
                // Matching ignores case: ".DOC" maps to Doc, and any extension other than .docx,
                // .doc or .rtf is passed as Undefined.
                var lowerExt = ext.ToLower();
                try
                {
                    server.LoadDocument(realStream, lowerExt == ".docx" ? DocumentFormat.OpenXml : (lowerExt == ".doc" ? DocumentFormat.Doc : (lowerExt == ".rtf" ? DocumentFormat.Rtf : DocumentFormat.Undefined)));
                 
                }
                catch (RichEditUnsupportedFormatException )
                {
                    // A format the editor rejects surfaces to callers as NotSupportedException,
                    // without the original exception.
                    throw new System.NotSupportedException();
                }
                using (var tempStream = new MemoryStream())
                {
                    server.SaveDocument(tempStream, DocumentFormat.OpenXml);
                    return tempStream.ToArray();
                }
            }
        }

        public override byte[] CreatePdf(Formular formular, Formular templateFormular, FormularDataSource dataSource)
        {
            // PDF creation is handed to DxRichEditDocumentServer, which is disposed once the bytes
            // are returned.
            using (var serverPdf = new DxRichEditDocumentServer(formular, templateFormular, dataSource))
            {
                return serverPdf.CreatePdf();
            }
        }

        public override IEnumerable<string> GetFields(Formular formular, Formular templateFormular)
        {
            using (var server = new RichEditDocumentServer())
            {
                // false means empty cells get no placeholder markers; only field names are needed
                // here.
                var presenter = new DxRichEditPresenter(server, false);
                if(formular.Daten != null)
                {
                    presenter.SetFormular(formular, templateFormular);
                    // The returned list is fully built before the server is disposed, so returning
                    // it inside the using block is sound.
                    return presenter.GetFields();
                }
                return new string[] { };
            }
        }
    }
}
