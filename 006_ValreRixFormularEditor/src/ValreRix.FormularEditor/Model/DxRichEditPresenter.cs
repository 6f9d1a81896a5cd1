/*
 * Drives a rich edit server that shows a form document in one of two modes. In template mode,
 * contentServer and contentDocument hold the stored document's content regions. The server shows
 * the template with those regions filled in and protected so that only the region ranges are
 * editable, and Save writes the regions back into the content document. Otherwise the server holds
 * the stored document itself and saves it whole. HasTemplate reports the mode and is announced
 * through PropertyChanged whenever it may change, while the DataSource setter feeds mail merge
 * records whose images are refitted per record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using DevExpress.Office.Services;
using DevExpress.XtraRichEdit;

namespace RenriNex.ValreRix.Basismodul
{
    public class DxRichEditPresenter : INotifyPropertyChanged
    {
        private readonly IRichEditDocumentServer server;
        private readonly bool showFieldsIfNull;
        private IRichEditDocumentServer contentServer;
        private DxContentDocument contentDocument;
        private Formular templateFormular;
        public DxRichEditPresenter(IRichEditDocumentServer server, bool showFieldsIfNull)
        {
            this.server = server;
            this.showFieldsIfNull = showFieldsIfNull;

            // Every record produced by mail merge has its text box images refitted to their
            // shapes.
            server.MailMergeRecordFinished += (sender, e) =>
            {
                e.RecordDocument.UpdateImages();
            };
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// templateFormular is stored even when value has no data; in that case nothing is loaded
        /// and the current mode stays as it is.
        /// </summary>
        public void SetFormular(Formular value, Formular templateFormular)
        {
            this.templateFormular = templateFormular;
            if (value.Daten != null)
            {
                contentServer = new RichEditDocumentServer();
                using (var stm = new MemoryStream(value.Daten))
                {
                    // Only the ".docx" type is loaded as OpenXml; any other type, including null,
                    // is read as Doc.
                    contentServer.LoadDocument(stm, value.Dateityp == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);
                }
                contentDocument = new DxContentDocument(contentServer.Document);
                // A stored document with at least one content region is treated as the filled
                // regions of a template. The template itself is always loaded as OpenXml.
                if (contentDocument.Regions.Length > 0)
                {
                    using (var streamTemplate = new MemoryStream(templateFormular.Daten))
                    {
                        server.LoadDocument(streamTemplate, DocumentFormat.OpenXml);
                        // ApplyFrom copies matching region content into the template and sets one
                        // range permission per region. Protect then locks the rest, leaving
                        // editable only the ranges whose permission user name matches the one set
                        // here, which equals DxTemplateDocument.UserName.
                        server.Document.ApplyFrom(contentDocument);
                        server.Options.Authentication.UserName = "asdf";
                        server.Document.Protect("asdf");
                    }
                }
                else
                {
                    // Without regions, the probe server is discarded and HasTemplate becomes false
                    // before the document is loaded directly.
                    contentServer.Dispose();
                    contentServer = null;
                    contentDocument = null;
                    using (var stm = new MemoryStream(value.Daten))
                    {
                        server.LoadDocument(stm, value.Dateityp == ".docx" ? DocumentFormat.OpenXml : DocumentFormat.Doc);
                    }
                }

                // Loading is not counted as a change, so the newly shown document starts
                // unmodified.
                server.Modified = false;

            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
        }

        public bool HasTemplate => this.contentServer != null;

        public FormularDataSource DataSource
        {
            set
            {
                IUriStreamService service = (IUriStreamService)server.GetService(typeof(IUriStreamService));
                service.RegisterProvider(new DxUriStreamProvider(value.DictImagesBytes));
                
                List<dynamic> list = new List<dynamic>();
                
                // Each row becomes one record whose members are named by Headers in column order;
                // a header repeated in Headers makes Add throw.
                foreach (var cell in value.Cells)
                {
                    dynamic result = new ExpandoObject();
                    var dict = ((IDictionary<String, object>)result); 
                    for(int i=0; i < value.Headers.Length; i++)
                    {
                        var cellvalue = cell[i];
                        // With showFieldsIfNull false, every value is passed as is. With it true,
                        // a null or whitespace value is replaced by a prompt built from the
                        // header's display name, so an empty cell whose display name is "City"
                        // shows ◊Please enter 'City'.
                        if(!showFieldsIfNull || cellvalue != null && !string.IsNullOrWhiteSpace(cellvalue.ToString()))
                        {
                             dict.Add(value.Headers[i], cellvalue);
                        }
                        else
                        {
                             dict.Add(value.Headers[i], $"◊Please enter '{value.DisplayNames[value.Headers[i]]}'");
                        }
                    }
                    
                    list.Add(result);
                }
                // The modified flag is saved and restored so that assigning merge data does not
                // count as an edit.
                var isModified = server.Modified;
                server.Options.MailMerge.DataSource = list;
                server.Options.MailMerge.ViewMergedData = true;
                server.Modified = isModified;
            }
        }

        /// <summary>
        /// Leaves the merged template in the server as an ordinary document without protection or
        /// permissions. After this, Save writes the whole server document instead of only the
        /// regions.
        /// </summary>
        public void DetachTemplate()
        {
            if (HasTemplate)
            {
                server.Document.Unprotect();
                server.Document.ClearPermissions();
                contentServer.Dispose();
                contentServer = null;
                contentDocument = null;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
            }
        }

        /// <summary>
        /// Runs only when the presenter is not already in template mode and a template is known.
        /// The current document becomes the single region "Content", so only a template region
        /// named Content receives it; other template regions keep their default text, with their
        /// markers removed.
        /// </summary>
        public void AttachTemplate()
        {
            if (!HasTemplate && templateFormular != null)
            {
                contentServer = new RichEditDocumentServer();
                contentDocument = new DxContentDocument(contentServer.Document);
                // The region must be filled before the server document is replaced, because its
                // content is read from the server's current range.
                contentDocument.SetRegionContent("Content", server.Document.Range);
                using (var streamTemplate = new MemoryStream(templateFormular.Daten))
                {
                    server.CreateNewDocument();
                    server.LoadDocument(streamTemplate, DocumentFormat.OpenXml);
                    server.Document.ApplyFrom(contentDocument);
                    server.Options.Authentication.UserName = "asdf";
                    server.Document.Protect("asdf");

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasTemplate)));
                }
            }
        }

        /// <summary>
        /// Output is always OpenXml, whatever type the document was loaded from.
        /// </summary>
        public byte[] Save()
        {
            byte[] result;
            if (HasTemplate)
            {
                // Copies each permitted range back into the content region named by its permission
                // group, so the saved bytes hold only the regions and not the template.
                server.Document.SaveTo(contentDocument);
                using (var ms = new MemoryStream())
                {
                    contentServer.SaveDocument(ms, DocumentFormat.OpenXml);
                    result = ms.ToArray();
                }
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    server.SaveDocument(ms, DocumentFormat.OpenXml);
                    result = ms.ToArray();
                }
            }
            

            return result;
        }

        public void UpdateImages()
        {
            // Keeps the modified flag unchanged, so refitting images does not count as an edit.
            var isModified = server.Modified;
            server.Document.UpdateImages();
            server.Modified = isModified;

        }

        public IEnumerable<string> GetFields()
        {
            List<string> fields = new List<string>();

            // Fields from headers and footers come first, then those from the body; a field used
            // in several places appears once per use.
            server.Document.ExecHeadersAndFooters(subDoc => fields.AddRange(GetFields(subDoc)));

            return fields;
        }

        private IEnumerable<string> GetFields(DevExpress.XtraRichEdit.API.Native.SubDocument doc)
        {
            
            string code = "MERGEFIELD";
            // Takes each field's code text, keeps the codes that start with MERGEFIELD after
            // trimming, and strips that word, so " MERGEFIELD Name " yields "Name".
            return doc.Fields.Select(f => doc.GetText(f.CodeRange)).Where(f => f.Trim().StartsWith(code)).Select(f => f.Replace(code,string.Empty).Trim()).ToList();

        }
    }


}
