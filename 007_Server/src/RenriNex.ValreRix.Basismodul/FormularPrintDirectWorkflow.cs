/*
 * Workflow that prints a stored form directly. It looks up the form definition and loads the form
 * from the definition's folder. It builds a filter from the context and arguments, then registers
 * definition, filter, id and form for the pages to resolve. Pages run filter, then print preview,
 * then attachments, and recipient selection also leads to the preview.
 */
using System;
using RenriNex.Entities;
using System.Windows;
using RenriNex.Ambassador.Platform;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul.Localization;

using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("FormulareDrucken")]
    public class FormularPrintDirectWorkflow : GraphWorkflow
    {
        public FormularPrintDirectWorkflow(ViewModel owner, FormularEditorWorkflowArgs args)
        : base(owner)
        {
            try
            {
                IFormularDefinition definition = FormularDefinition.GetDefinition(args.Definition);

                BasisItemContext context = Resolve<BasisItemContext>();
                // Load uses the same IsSystem and Name pair that is registered as FormularId
                // below, so the pages see the id of exactly the form loaded here.
                Formular formular = new FormularStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), definition.Ordner).Load(new FormularId(args.IsSystem, args.Name));
                // The filter is created before any node exists; it needs both the resolved context
                // and the raw arguments.
                FormularFilter filter = definition.CreateFilter(context, args);

                RegisterInstance(definition);
                RegisterInstance(filter);
                RegisterInstance(new FormularId(args.IsSystem, args.Name));
                RegisterInstance(formular);

                // Registration comes before the nodes, so every page can resolve these instances
                // when it is built.
                AddNode<FormularFilterViewModel, NextGraphEdges<FormularPrintPreviewViewModel>>();
                AddNode<EmpfängerAuswahlViewModel, NextGraphEdges<FormularPrintPreviewViewModel>>();
                AddNode<FormularPrintPreviewViewModel, NextGraphEdges<AnhängeControlModel>>();
                AddNode<AnhängeControlModel, ShutdownGraphEdges>();

                // Recipient IDs already supplied mean no filtering step is needed, so the preview
                // page comes first. A null list starts at the filter page instead.
                if (args.EmpfängerIds != null)
                {
                    Start<FormularPrintPreviewViewModel>();
                }
                else
                {
                    Start<FormularFilterViewModel>();
                }
            }
            catch (VersionException)
            {
                // A VersionException from any step above shows this warning, which says the form
                // was made with a newer program version. The workflow then browses back and leaves
                // the constructor.
                Resolve<IDialogService>().ShowMessageBox(
                    "Das Formular wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm, um das Formular verwenden zu können.", "Warnung",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                Resolve<INavigationService>().BrowseBack();

                return;
            }
        }
    }
}
