/*
 * Prints a list layout directly. It loads the layout named in the arguments, or the default one
 * when no name is given, and prepares a filter with a configured grid. It then runs a two-step
 * graph from the filter view to the print preview, which shuts the workflow down. A layout from a
 * newer program version or a file error ends in a message box and a step back.
 */
using RenriNex.Bind;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ObjectAccess;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex.Xml;
using System;
using System.ComponentModel;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("ListenDrucken")]
    [DisplayName("Listendruck")]
    public class ListenDirectPrintWorkflow : GraphWorkflow
    {
        public ListenDirectPrintWorkflow(ViewModel owner, ListenlayoutWorkflowArgs args) : base(owner)
        {
            var service = new ListenlayoutStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), args.Ordner);
            // The service and the id are built before the try block, so exceptions thrown while
            // creating them are not handled by the catches below.
            var id = args.Name != null ? new ListenlayoutId(args.IsSystem, args.Name) : service.GetDefaultId();
            try
            {
                Listenlayout liste = service.Load(id);
                RegisterInstance(liste);
                RegisterInstance(ViewModelMode.Ansicht);

                // The filter comes from the definition matching the loaded layout and receives the
                // workflow arguments; its grid is adjusted below and named after the layout.
                ListeFilter filter = GridControlModel.GetDefinition(liste).CreateFilter(this, Resolve<BasisItemContext>(), liste, args);
                GridControlModel grid = filter.GridControl;

                grid.ShowAutoFilterRow = true;
                grid.ShowFilterPanel = true;
                grid.ShowGroupPanel = true;
                grid.NavigationStyle = GridControlNavigationStyle.Cell;
                grid.ShowTotalSummary = true;
                grid.ShowVerticalLines = true;
                grid.ShowIndicator = false;
                grid.ShowPageMargin = true;
                grid.Name = id.Name;

                RegisterInstance(filter);

                AddNode<ListeFilterViewModel, NextGraphEdges<ListenPrintPreviewViewModel>>();
                AddNode<ListenPrintPreviewViewModel, ShutdownGraphEdges>();

                Start<ListeFilterViewModel>();
            }
            catch (VersionException)
            {
                Resolve<IDialogService>().ShowMessageBox($"Die Liste wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm.", "Achtung", MessageBoxButton.OK, MessageBoxImage.Hand);
                Resolve<INavigationService>().BrowseBack();
            }
            catch (System.IO.IOException ex)
            {
                Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                Resolve<INavigationService>().BrowseBack();
            }
        }
    }
}
