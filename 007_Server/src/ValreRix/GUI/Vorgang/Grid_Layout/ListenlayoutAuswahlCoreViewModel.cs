/*
 * Provides the list layout selection for one folder, without GUI-specific parts. The constructor
 * builds a storage service for that folder and registers a DokumentLauncher with three actions:
 * open the layout editor, print directly, and export a layout as a .fslay file. Vorgegebene and
 * Eigene expose the file storage and the database storage as view models. Import reads a .fslay
 * file into the database storage. All three launcher actions write into one shared args object
 * before they navigate.
 */
using RenriNex.Entities;
using RenriNex.Entities.Linq;
using RenriNex.ValreRix;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    // Klasse beinhaltet die nicht-GUI spezifischen Strukturen & Ressourcen für die Listenlayout-Auswahl.
    public class ListenlayoutAuswahlCoreViewModel : ViewViewModel
    {
        private ListenlayoutStorageService storageService;
        
        public ListenlayoutAuswahlCoreViewModel(ViewModel owner, string ordner, ListenlayoutWorkflowArgs args = null)
            : base(owner)
        {
            // Ordner is always overwritten with the folder parameter, even when the caller passed
            // args.
            if (args == null) args = new ListenlayoutWorkflowArgs();

            args.Ordner = ordner;

            storageService = new ListenlayoutStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), ordner);

            // All three actions capture the same args instance and overwrite Name and IsSystem on
            // each call, so each workflow receives the document chosen last.
            RegisterInstance(new DokumentLauncher(
                dokumentInfo =>
                {
                    args.Name = dokumentInfo.Name;
                    args.IsSystem = dokumentInfo.Storage.IsSystem;
                    NavigationContextHelper.BrowseTo<ListenlayoutEditorWorkflow>(Resolve<INavigationService>(), args);
                },
                dokumentInfo =>
                {
                    args.Name = dokumentInfo.Name;
                    args.IsSystem = dokumentInfo.Storage.IsSystem;
                    NavigationContextHelper.BrowseTo<ListenDirectPrintWorkflow>(Resolve<INavigationService>(), args);
                },
                dokumentInfo =>
                {
                    // The export file name is the document name plus ".fslay"; the layout is
                    // loaded by name and system flag and written as a string.
                    var dialog = new SaveFileDialogModel(this)
                    {
                        ContentType = "application/xml",
                        FileName = dokumentInfo.Name + ".fslay"
                    };
                    
                    // ShowDialog returns a nullable bool, and only true leads to the export.
                    if (Resolve<IDialogService>().ShowDialog(dialog) == true)
                    {
                        Listenlayout layout = storageService.Load(new ListenlayoutId(dokumentInfo.Storage.IsSystem, dokumentInfo.Name));
                        
                        dialog.Content.WriteAllText(ListenlayoutFileStorage.SaveToString(layout));
                    }
                }, "Layout bearbeiten"));
        }

        public ViewModel Vorgegebene { get { return Store.GetViewModel(() => Vorgegebene, () => storageService.FileStorage); } }

        public ViewModel Eigene { get { return Store.GetViewModel(() => Eigene, () => storageService.DBStorage); } }

        [Remote(Fetch=true)]
        public ICommand Import { get { return Store.GetCommand(() => Import, () =>
        {
            OpenFileDialogModel dialog = new OpenFileDialogModel(this);
            if (Resolve<IDialogService>().ShowDialog(dialog) == true)
            {
                try
                {
                    // Example: "Klassenliste.fslay" is stored as "Klassenliste"; the false flag in
                    // the id makes it a non-system layout.
                    string filename = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);
                    
                    Listenlayout layout = ListenlayoutFileStorage.LoadFromString(dialog.Content.ReadAllText());
                    ListenlayoutId id = new ListenlayoutId(false, filename);
                    bool ok = true;
                    // The name is checked only against the database storage; answering anything
                    // but Yes skips the save.
                    if (storageService.DBStorage.Exists(filename))
                    {
                        MessageBoxResult result = Resolve<IDialogService>().ShowMessageBox("Ein Listenlayout mit diesem Namen existiert bereits. Überschreiben?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result != MessageBoxResult.Yes)
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        storageService.Save(id, layout);
                    }
                }
                catch(Exception e)
                {
                    // A failure in reading, parsing or saving shows this message with the
                    // exception text, and the import ends there.
                    Resolve<IDialogService>().ShowMessageBox("Beim Einlesen der Datei ist ein Fehler aufgerteten. Möglicherweise ist es keine gültige .fslay-Datei.\n" + e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }); } }

        public User User { get { return Resolve<UserSessionState>().User; } }
    }
}
