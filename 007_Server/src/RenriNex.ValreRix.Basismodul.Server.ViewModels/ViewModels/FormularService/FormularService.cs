/*
 * Serves the form editor. It keeps per-window editor states and loads a form with its letterhead
 * template and data. It also lists and stores forms, and renders forms into PDF attachments for
 * recipients. Window state lives in a dictionary keyed by window id, guarded by a lock on that
 * dictionary, and every change raises an event. Each form operation opens persistence for
 * args.MandantId and resolves the definition by name, so an unknown name falls back to the default
 * definition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularService : IFormularService
    {
        private readonly IConfigurationService configurationService;
        private readonly IFormularOptions options;
        /// <summary>
        /// Shared by all calls, and every access locks on the dictionary itself. Entries leave only
        /// through CloseWindow.
        /// </summary>
        private readonly Dictionary<Guid, FormularClientEditorWindowState> windowStates = new Dictionary<Guid, FormularClientEditorWindowState>();

        public FormularService(IConfigurationService configurationService, IFormularOptions options)
        {
            this.configurationService = configurationService;
            this.options = options;
        }
        public event EventHandler<GuidEventArgs> WindowStateChanged;
        public event EventHandler<GuidEventArgs> WindowClosed;

        public FormularClientEditorWindowState GetWindowState(Guid windowId)
        {
            lock (windowStates)
            {
                FormularClientEditorWindowState state;
                // Returns null for a window id that has no stored state.
                return windowStates.TryGetValue(windowId, out state) ? state : null;
            }
        }

        public void SetState(Guid windowId, FormularClientEditorWindowState state)
        {
            lock (windowStates)
            {
                // An existing entry is overwritten and a new id is added, so repeated calls for
                // one window keep only the latest state.
                if (windowStates.ContainsKey(windowId))
                {
                    windowStates[windowId] = state;
                }
                else
                {
                    windowStates.Add(windowId, state);
                }
                // The handler is copied into a local before the null check, so an unsubscribe
                // between the check and the call cannot leave a null delegate. Handlers run while
                // the lock is held, so other threads touching window states wait until they
                // return.
                EventHandler<GuidEventArgs> windowStateChanged = WindowStateChanged;
                if (windowStateChanged == null)
                {
                    return;
                }
                windowStateChanged(this, new GuidEventArgs(windowId));
            }
        }

        public void CloseWindow(Guid windowId)
        {
            lock (windowStates)
            {
                if (windowStates.ContainsKey(windowId))
                {
                    windowStates.Remove(windowId);
                }
                // WindowClosed is raised even when the id had no stored state.
                EventHandler<GuidEventArgs> windowClosed = WindowClosed;
                if (windowClosed == null)
                {
                    return;
                }
                windowClosed(this, new GuidEventArgs(windowId));
            }
        }

        public FormularEditorData GetFormular(FormularClientEditorArgs args)
        {
            var persistenceService = configurationService.CreatePersistenceServiceFactory(args.MandantId).CreatePersistenceService();
            var definition = FormularDefinition.GetDefinition(args.Definition);
            var data = new FormularEditorData();
            using (var storageService = new FormularStorageService(null, persistenceService, configurationService.FileSystemService, definition.Ordner))
            using (var schuleStorageService = new FormularStorageService(null, persistenceService, configurationService.FileSystemService, FormularDefinition.GetDefinition("Schule").Ordner))
            {
                // The first FormularId argument is the same flag passed as IsSystem when opening a
                // form. A Briefbogen stored in the database is therefore loaded in preference to
                // the system one.
                var templateFormularId = new FormularId(!schuleStorageService.DBStorage.Exists("Briefbogen"), "Briefbogen");
                var templateFormular = schuleStorageService.Load(templateFormularId);
                // A kind other than Open or New leaves FormularId and Formular as the new
                // FormularEditorData had them.
                switch (args.Kind)
                {
                    case FormularKind.Open:
                        data.FormularId = new FormularId(args.IsSystem, args.Name);
                        data.Formular = storageService.Load(data.FormularId);
                        break;
                    case FormularKind.New:
                        // A new form is marked system, named NewName and starts empty for the
                        // requested definition.
                        data.FormularId = new FormularId(true, args.NewName);
                        data.Formular = new Formular(args.Definition);
                        break;
                }
                data.TemplateFormular = templateFormular;
                using (var context = persistenceService.CreateContext())
                {
                    data.Feldgruppen = definition.CreateFeldgruppen(context).ToArray();
                    var factory = new FormularDataSourceFactory(definition, context);
                    if (args.EmpfängerIds != null)
                    {
                        var filter = definition.CreateFilter(context, args);
                        // The fields used in the form and its template are handed to the filter,
                        // which returns the recipient items.
                        var fields = RichEditorAbstractionLayer.Instance.GetFields(data.Formular, templateFormular);
                        var itemsSource = filter.GetItemsSource(fields);
                        if (itemsSource.Length > 0)
                        {
                            data.DataSource = factory.CreateDataSource(itemsSource);
                        }
                        else
                        {
                            // With no matching recipients, and likewise with no recipient ids at
                            // all, the factory gets a one-element array holding null, so it always
                            // receives at least one item.
                            data.DataSource = factory.CreateDataSource(new object[1]);
                        }
                    }
                    else
                    {
                        data.DataSource = factory.CreateDataSource(new object[1]);
                    }
                }
            }
            return data;
        }

        public IEnumerable<FormularClientInfo> GetEigeneFormulare(FormularClientEditorArgs args)
        {
            var persistenceService = configurationService.CreatePersistenceServiceFactory(args.MandantId).CreatePersistenceService();
            var definition = FormularDefinition.GetDefinition(args.Definition);
            using (var storageService = new FormularStorageService(null, persistenceService, configurationService.FileSystemService, definition.Ordner))
            {
                // ToArray runs inside the using block, so the listing is complete before the
                // storage service is disposed. Only documents from database storage are returned.
                return storageService.DBStorage.DokumentInfos.Select(info => new FormularClientInfo
                {
                    Name = info.Name,
                    LastWriteAccess = info.LastWriteAccess
                }).ToArray();
            }
        }

        public void PutFormular(FormularClientEditorArgs args, Formular formular)
        {
            var persistenceService = configurationService.CreatePersistenceServiceFactory(args.MandantId).CreatePersistenceService();
            var definition = FormularDefinition.GetDefinition(args.Definition);
            using (var storageService = new FormularStorageService(null, persistenceService, configurationService.FileSystemService, definition.Ordner))
            {
                // The SaveToVorgegebene option decides whether the form goes to file storage or to
                // the database under args.Name.
                if(options.SaveToVorgegebene)
                {
                    storageService.FileStorage.SetContent(args.Name, formular);
                }
                else
                {
                    storageService.DBStorage.SetContent(args.Name, formular);
                }
            }
        }

        public void AttachFormular(FormularClientEditorArgs args, Formular formular)
        {
            var persistenceService = configurationService.CreatePersistenceServiceFactory(args.MandantId).CreatePersistenceService();
            // The definition comes from the form's own Definition, not from args.Definition as in
            // the other methods.
            var definition = FormularDefinition.GetDefinition(formular.Definition);
            using (var context = persistenceService.CreateContext())
            {
                // A de-DE culture with an empty LongTimePattern is set on the current thread
                // before PDF rendering. The thread keeps this culture after the method returns.
                var culture = new CultureInfo("de-DE");
                culture.DateTimeFormat.LongTimePattern = "";
                Thread.CurrentThread.CurrentCulture = culture;
                
                using (var schuleStorageService = new FormularStorageService(null, persistenceService, configurationService.FileSystemService, FormularDefinition.GetDefinition("Schule").Ordner))
                {
                    var templateFormularId = new FormularId(!schuleStorageService.DBStorage.Exists("Briefbogen"), "Briefbogen");
                    var templateFormular = schuleStorageService.Load(templateFormularId);

                    var filter = definition.CreateFilter(context, args);
                    var factory = new FormularDataSourceFactory(definition, context);
                    var fields = RichEditorAbstractionLayer.Instance.GetFields(formular, templateFormular);
                    var empfängers = filter.GetItemsSource(fields);
                    // Each item is cast to IEmpfänger, so an item that does not implement it
                    // throws InvalidCastException. Each recipient gets a data source holding only
                    // itself, which yields one PDF attachment per recipient.
                    foreach (IEmpfänger empfänger in empfängers)
                    {
                        var anhang = context.Create<Anhang>();
                        anhang.CreationTime = DateTime.Now;
                        anhang.Titel = args.Name;
                        // Path.GetExtension(".pdf") returns ".pdf".
                        anhang.FileType = Path.GetExtension(".pdf");
                        var ds = factory.CreateDataSource(new object[] {empfänger});
                        anhang.Blob.SetBlob(RichEditorAbstractionLayer.Instance.CreatePdf(formular, templateFormular, ds));

                        empfänger.AddAnhang(anhang);
                    }
                    // A single Save after the loop stores all attachments together, and an
                    // exception inside the loop skips it.
                    context.Save();
                }
            }
        }
    }
}
