/*
 * Prepares a form in a headless rich-edit server through DxRichEditPresenter and attaches a data
 * source to it. CreatePdf then mail-merges that server into a second, separate server and exports
 * the merged result as PDF bytes.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Document = DevExpress.XtraRichEdit.API.Native.Document;

namespace RenriNex.ValreRix.Basismodul {
    public class DxRichEditDocumentServer : IDisposable {
        private readonly RichEditDocumentServer server;
        private readonly Formular formular;
        public DxRichEditDocumentServer(Formular formular, Formular templateFormular, FormularDataSource dataSource) {
            this.formular = formular;
            server = new RichEditDocumentServer();
            var editPresenter = new DxRichEditPresenter(server, false);
            // The presenter receives the form and its template only when the form has Daten; the
            // data source is assigned in either case.
            if (formular.Daten != null) {
                editPresenter.SetFormular(formular, templateFormular);
            }
            editPresenter.DataSource = dataSource;
        }
        
        public byte[] CreatePdf() {
            using (var stream = new MemoryStream()) {
                var printingDocumentServer = new RichEditDocumentServer();
                var mergeOptions = server.CreateMailMergeOptions();
                // NewSection puts each merged record into its own section of the target document.
                mergeOptions.MergeMode = MergeMode.NewSection;
                // The merge result is written into the separate server's document, and that
                // document is what gets exported, not the one holding the form.
                server.MailMerge(mergeOptions, printingDocumentServer.Document);
                printingDocumentServer.ExportToPdf(stream);
                return stream.ToArray();
            }
        }

        public void Dispose() {
        }
    }
}
