/*
 * Drives the attachment step of a form workflow over one shared BasisItemContext. When the form
 * definition allows attachments, construction hooks navigation to guard unsaved changes; otherwise
 * it skips the page at once. AnhangGruppen loads the "Briefbogen" form, asks the resolved
 * FormularFilter for recipients and groups their existing attachments by creation time. CommandOk
 * renders one PDF per non-null recipient from that same form and stamps it with the cached
 * template's time and title. It then saves the context and browses on. ProcessClosing and both
 * save commands rely on the context's dirty flag.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    public class AnhängeControlModel : ViewViewModel
    {
        /// <summary>
        /// This context is resolved once, and every attachment created here is added to it. Save
        /// persists it, and its IsDirty value decides whether closing prompts.
        /// </summary>
        private readonly BasisItemContext context;

        public AnhängeControlModel(ViewModel owner)
            : base(owner)
        {
            context = Resolve<BasisItemContext>();

            var fd = Resolve<IFormularDefinition>();
            // Only attachment-capable forms register the close guard; for other forms the
            // constructor browses to the next page immediately.
            if (fd.CanAnhang)
            {
                Resolve<INavigationService>().Navigating += (sender, e) => ProcessClosing(e);
            }
            else
            {
                Resolve<IGraphEdges>().BrowseNextPage(null);
            }
        }

        public PdfAnhangTemplate AnhangTemplate
        {
            get
            {
                // GetConst builds the template on first access only, so CreationTime stays fixed.
                // All attachments created by one CommandOk run therefore share one timestamp and
                // land in the same group.
                return Store.GetConst(() => AnhangTemplate, () =>
                {
                    return new PdfAnhangTemplate() { CreationTime = DateTime.Now, Titel = Resolve<FormularId>().Name };
                });
            }
        }

        public ViewModelCollection AnhangGruppen
        {
            get
            {
                return Store.GetViewModel(() => AnhangGruppen, () =>
                {
                    var gruppen = new ObservableCollection<AnhangGruppe>();

                    using (var storageService = new FormularStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), FormularDefinition.GetDefinition("Schule").Ordner))
                    {
                        // The first argument is true when the database storage has no "Briefbogen"
                        // entry. It is the same flag position that FormularEditorWorkflow fills
                        // from IsSystem.
                        var id = new FormularId(!storageService.DBStorage.Exists("Briefbogen"), "Briefbogen");
                        var briefbogen = storageService.Load(id);

                        var formular = Resolve<Formular>();
                        var fields = RichEditorAbstractionLayer.Instance.GetFields(formular, briefbogen);
                        var impersonateService = Resolve<FormularFilter>();

                        foreach (IEmpfänger empfänger in impersonateService.GetItemsSource(fields))
                        {
                            if (empfänger != null)
                            {
                                foreach (Anhang anhang in empfänger.Anhänge)
                                {
                                    // Attachments without a CreationTime are left out of every
                                    // group.
                                    if (anhang.CreationTime != null)
                                    {
                                        // Groups match on exact CreationTime equality. For
                                        // example, attachments stamped at one time on two
                                        // recipients plus one with a different time give two
                                        // groups. The first attachment seen supplies the group
                                        // title.
                                        var gruppe = gruppen.FirstOrDefault(g => g.CreationTime == anhang.CreationTime);
                                        if (gruppe != null)
                                            gruppe.Add(anhang);
                                        else
                                        {
                                            gruppe = new AnhangGruppe(anhang.CreationTime.Value, anhang.Titel);
                                            // A deleted group removes itself from the observable
                                            // collection, so the bound list updates without a
                                            // rebuild.
                                            gruppe.Deleted += (sender, e) => gruppen.Remove((AnhangGruppe)sender);
                                            gruppen.Add(gruppe);
                                            gruppe.Add(anhang);
                                        }
                                    }
                                }
                            }
                        }

                        return gruppen;
                    }
                });
            }
        }

        public ICommand CommandBrowseBack
        {
            get
            {
                return Store.GetCommand(() => CommandBrowseBack, () =>
                {
                    Resolve<INavigationService>().BrowseBack();
                });
            }
        }

        public ICommand CommandOk
        {
            get
            {
                return Store.GetCommand(() => CommandOk, () =>
                {
                    var dataSourceFactory = new FormularDataSourceFactory(Resolve<IFormularDefinition>(), context);

                    // The current thread's culture is replaced with de-DE with an empty long time
                    // pattern before the PDFs are rendered. This setting remains on the thread
                    // after the command finishes.
                    var customCulture = new CultureInfo("de-DE");
                    customCulture.DateTimeFormat.LongTimePattern = "";
                    System.Threading.Thread.CurrentThread.CurrentCulture = customCulture;

                    using (var storageService = new FormularStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), FormularDefinition.GetDefinition("Schule").Ordner))
                    {
                        var id = new FormularId(!storageService.DBStorage.Exists("Briefbogen"), "Briefbogen");
                        var briefbogen = storageService.Load(id);

                        var formular = Resolve<Formular>();
                        var fields = RichEditorAbstractionLayer.Instance.GetFields(formular, briefbogen);

                        var impersonateService = Resolve<FormularFilter>();

                        foreach (IEmpfänger empfänger in impersonateService.GetItemsSource(fields))
                        {
                            if (empfänger != null)
                            {
                                // Each recipient gets a fresh Anhang created in the shared
                                // context, so the single Save below persists all of them together.
                                var anhang = context.Create<Anhang>();
                                //prefill data
                                anhang.CreationTime = AnhangTemplate.CreationTime;
                                anhang.Titel = AnhangTemplate.Titel;
                                // Path.GetExtension(".pdf") returns ".pdf", so every attachment is
                                // typed as PDF.
                                anhang.FileType = Path.GetExtension(".pdf");

                                var dataSource = dataSourceFactory.CreateDataSource(new object[] { empfänger });

                                anhang.Blob.SetBlob(RichEditorAbstractionLayer.Instance.CreatePdf(formular, briefbogen, dataSource));

                                empfänger.AddAnhang(anhang);
                            }
                        }
                        // Saving happens once, after the loop, and only then does navigation move
                        // to the next page.
                        Save();
                        Resolve<IGraphEdges>().BrowseNextPage(null);
                    }
                });
            }
        }

        public ICommand CommandSaveAndClose
        {
            get
            {
                return Store.GetCommand(() => CommandSaveAndClose, () =>
                {
                    Save();
                    Resolve<IGraphEdges>().BrowseNextPage(null);
                });
            }
        }

        private void ProcessClosing(BookmarkCancelEventArgs e)
        {
            // In a check-only pass, any dirty state cancels navigation silently. In a real pass
            // the user is asked. Yes saves and continues, No continues without saving, and Cancel
            // keeps the page open.
            if (e.CheckOnly)
            {
                e.Cancel = context.IsDirty;
            }
            else
            {
                if (context.IsDirty)
                {
                    var result = Resolve<IDialogService>().ShowMessageBox("Möchten Sie die Änderungen speichern?", "Frage", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        Save();
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void Save()
        {
            context.Save();
        }
    }
}
