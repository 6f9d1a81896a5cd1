/*
 * Opens the form editor for an existing or a new form, depending on the kind given in the
 * arguments. It registers a FormularId for the editor node to resolve, then starts a graph whose
 * only node is the FormularClientEditorViewModel. If the form was created by a newer program
 * version, the user gets a warning and is sent back instead.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.Report;
using RenriNex.ViewModels;
using System;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("ListenBearbeiten")]
    public class FormularEditorNeuÄndernWorkflow : GraphWorkflow
    {
        public FormularEditorNeuÄndernWorkflow(ViewModel owner, FormularEditorWorkflowArgs args) : base(owner)
        {
            var context = Resolve<BasisItemContext>();
            try
            {
                var definition = FormularDefinition.GetDefinition(args.Definition);
                var service = new FormularStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), definition.Ordner);
                if (args.Kind == FormularKind.Open)
                {
                    // For an opened form the first FormularId argument is true when the name is
                    // not found in the database storage; a new form always gets false and the new
                    // name.
                    RegisterInstance(new FormularId(!((IDokumentStorage)service.DBStorage).Exists(args.Name), args.Name));
                }
                else
                {
                    RegisterInstance(new FormularId(false, args.NewName));
                }
                AddNode<FormularClientEditorViewModel, ShutdownGraphEdges>();

                Start<FormularClientEditorViewModel>();
            }
            catch (VersionException)
            {
                Resolve<IDialogService>().ShowMessageBox("Das Formular wurde mit einer neueren Version von ValreRix erstellt. " +
                    "Bitte aktualisieren Sie das Programm, um das Formular verwenden zu können.",
                    "Warnung", MessageBoxButton.OK, MessageBoxImage.Warning);
                Resolve<INavigationService>().BrowseBack();
            }
        }
    }
}
