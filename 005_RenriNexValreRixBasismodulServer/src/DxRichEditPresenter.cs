/*
 * Drives a DevExpress document server that shows a form in one of two ways: as the loaded document
 * itself, or as a protected template built from a separate content document. SetFormular must run
 * first. It picks the mode by whether the content has regions, and it keeps the content in a
 * second server when it does. DetachTemplate and AttachTemplate switch modes at run time, and
 * HasTemplate reports which one is active. Save writes from whichever server holds the content,
 * the DataSource setter supplies mail-merge rows, and GetFields lists the merge field names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using System.Windows;
using DevExpress.Office.Services;
using System.ComponentModel;
using DevExpress.XtraRichEdit.Import.OpenXml;
using System.Dynamic;
using DevExpress.XtraRichEdit.Layout.Engine;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxRichEditPresenter : INotifyPropertyChanged
    {
        /// <summary>
        /// The visible server; it is supplied by the caller, and the presenter never disposes it.
        /// </summary>
        private readonly IRichEditDocumentServer server;
        private readonly bool showFieldsIfNull;
        /// <summary>
        /// Holds the form's own content while a template is shown; it is non-null exactly in
        /// template mode, and the presenter creates and disposes it.
        /// </summary>
        private IRichEditDocumentServer contentServer;

        private DxContentDocument contentDocument;
        private Formular templateFormular;

        public DxRichEditPresenter(IRichEditDocumentServer server, bool showFieldsIfNull)
        {
            this.server = server;
            this.showFieldsIfNull = showFieldsIfNull;
            // After each merged record is produced, images in that record's document are refreshed
            // through DxImageHelper.
            server.MailMergeRecordFinished += (sender, e) => { DxImageHelper.UpdateImages(e.RecordDocument); };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetFormular(Formular value, Formular templateFormular)
        {
            this.templateFormular = templateFormular;
            // When Daten is null, nothing is loaded and the previous state stays, but
            // templateFormular is still replaced and HasTemplate is still announced.
            if (value.Daten != null)
            {
                contentServer = new RichEditDocumentServer();
                using (var stream = new MemoryStream(value.Daten))
                {
                    // The check is an exact, case-sensitive match: ".docx" loads as OpenXml, and
                    // anything else, including ".DOCX", loads as Doc.
                    contentServer.LoadDocument(stream, value.Dateityp == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);
                }
                contentDocument = new DxContentDocument(contentServer.Document);
                // Content with regions is shown inside the template; templateFormular is
                // dereferenced here, so it must be non-null in that case.
                if(contentDocument.Regions.Length > 0) 
                {
                    using (var stream = new MemoryStream(templateFormular.Daten))
                    {
                        server.LoadDocument(stream, DocumentFormat.OpenXml);
                        DxTemplateDocument.ApplyFrom(server.Document, contentDocument);
                        server.Options.Authentication.UserName = "asdf";
                        server.Document.Protect("asdf");
                    }
                }
                else  // nicht regelkonformes Template
                {
                    // Without regions the separate content server is dropped, so HasTemplate
                    // becomes false, and the same bytes load straight into the visible server.
                    contentServer.Dispose();
                    contentServer = null;
                    contentDocument = null;
                    using (var stream = new MemoryStream(value.Daten))
                    {
                        server.LoadDocument(stream, value.Dateityp == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);
                    }
                }
                // A freshly loaded document counts as unedited, whichever branch ran.
                server.Modified = false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
        }

        /// <summary>
        /// Save, DetachTemplate and AttachTemplate all branch on this flag, so contentServer must
        /// be nulled whenever it is disposed.
        /// </summary>
        public bool HasTemplate { get { return contentServer != null; } }

        /// <summary>
        /// The setter registers a stream provider that serves DictImagesBytes by URI, then builds
        /// one ExpandoObject per row, keyed by Headers.
        /// </summary>
        public FormularDataSource DataSource { set {
                ((IUriStreamService)((IServiceProvider)server).GetService(typeof(IUriStreamService)))
                .RegisterProvider(new DxUriStreamProvider(value.DictImagesBytes));
                List<dynamic> listDynamic = new List<dynamic>();
                foreach (var r in value.Cells)
                {
                    dynamic expando = new ExpandoObject();
                    var row = expando as IDictionary<string, object>;
                    // Each row r must have at least Headers.Length cells, and a duplicate header
                    // makes the dictionary Add throw.
                    for (var i = 0; i < value.Headers.Length; i++)
                    {
                        var cellValue = r[i];
                        // With showFieldsIfNull set, a null, empty or whitespace cell such as "  "
                        // is replaced by a marker string so the field stays visible; otherwise the
                        // raw value, null included, is stored.
                        if (showFieldsIfNull && (cellValue == null || string.IsNullOrWhiteSpace(cellValue.ToString())))
                        {
                            row.Add(value.Headers[i], string.Format("◊", value.DisplayNames[value.Headers[i]]));
                        }
                        else
                        {
                            row.Add(value.Headers[i], cellValue);
                        }
                    }
                    listDynamic.Add(expando);
                }
                // Assigning the merge source and turning on the merged view must not change the
                // document's Modified state, so that state is saved and restored around it.
                var isModified = server.Modified;
                server.Options.MailMerge.DataSource = listDynamic;
                server.Options.MailMerge.ViewMergedData = true;
                server.Modified = isModified;
            }}

        /// <summary>
        /// The merged template document stays in the visible server, now unprotected, and from then
        /// on it is what Save writes.
        /// </summary>
        public void DetachTemplate()
        {
            if (HasTemplate)
            {
                server.Document.Unprotect();
                DxTemplateDocument.ClearPermissions(server.Document);
                contentServer.Dispose();
                contentServer = null;
                contentDocument = null;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
            }
        }


        /// <summary>
        /// This needs a templateFormular from an earlier SetFormular call and does nothing if a
        /// template is already active.
        /// </summary>
        public void AttachTemplate()
        {
            if (!HasTemplate && templateFormular != null)
            {
                contentServer = new RichEditDocumentServer();
                contentDocument = new DxContentDocument(contentServer.Document);
                // The current document must be copied into the "Content" region first, because the
                // next steps replace the server's document.
                contentDocument.SetRegionContent("Content", server.Document.Range);
                using (var stream = new MemoryStream(templateFormular.Daten))
                {
                    server.CreateNewDocument(false);
                    server.LoadDocument(stream, DocumentFormat.OpenXml);
                    DxTemplateDocument.ApplyFrom(server.Document, contentDocument);
                    server.Options.Authentication.UserName = "asdf";
                    server.Document.Protect("asdf");

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
                }
            }
        }

        /// <summary>
        /// In both modes the output is OpenXml, so a form loaded from a .doc file comes back as
        /// docx bytes.
        /// </summary>
        public byte[] Save()
        {
            byte[] result;
            if(HasTemplate)
            {
                // The template document and the content document are passed to SaveTo before
                // saving, so the bytes come from contentServer, not from the template shown in
                // server.
                DxTemplateDocument.SaveTo(server.Document, contentDocument);
                using (var stream = new MemoryStream())
                {
                    contentServer.SaveDocument(stream, DocumentFormat.OpenXml);
                    result = stream.ToArray();
                }
            } 
            else
            {
                using (var stream = new MemoryStream())
                {
                    server.SaveDocument(stream, DocumentFormat.OpenXml);
                    result = stream.ToArray();
                }
            }
            return result;
        }

        public void UpdateImages()
        {
            // Refreshing images must not mark the document as edited, so Modified is restored
            // afterwards.
            var isModified = server.Modified;
            DxImageHelper.UpdateImages(server.Document);
            server.Modified = isModified;

        }

        public IEnumerable<string> GetFields()
        {
            var fields = new List<string>();
            // Names are gathered from each sub-document that
            // DxDocumentHelper.ExecHeadersAndFooters passes to the callback; duplicates are kept.
            DxDocumentHelper.ExecHeadersAndFooters(server.Document, subDoc => { fields.AddRange(GetFields(subDoc)); });
            return fields;
        }

        /// <summary>
        /// Each field's code text is read, and only codes that start with MERGEFIELD after trimming
        /// are kept. Every "MERGEFIELD" is removed and the rest trimmed, so " MERGEFIELD Name \*
        /// MERGEFORMAT " becomes "Name \* MERGEFORMAT".
        /// </summary>
        private IEnumerable<string> GetFields(SubDocument doc)
        {
            var code = "MERGEFIELD";
            return doc.Fields.Select(f =>
            {
                var d = doc.GetText(f.CodeRange);

                return d;
            }
            ).Where(f => f.Trim().StartsWith(code)).Select(f => f.Replace(code, string.Empty).Trim()).ToList();
        }
    }
}
