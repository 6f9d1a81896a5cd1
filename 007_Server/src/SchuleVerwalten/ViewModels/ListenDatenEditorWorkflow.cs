/*
 * Starts the list data editing flow. It loads the requested layout, or the storage's default when
 * no name is given. When the layout is found, it registers the layout, the Ansicht mode, a filter
 * built from the layout's grid definition, and that filter's grid. It then runs the filter page
 * followed by ListenDatenEditorViewModel. A missing layout or a VersionException shows a message
 * and browses back instead of building the graph.
 */
using System;
using System.Windows;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
  [Workflow(typeof(ItemContextWorkflow<>))]
  public class ListenDatenEditorWorkflow : GraphWorkflow
  {
    public ListenDatenEditorWorkflow(ViewModel owner, ListenlayoutWorkflowArgs args)
      : base(owner)
    {
      var service = new ListenlayoutStorageService(this, Resolve<ItemPersistenceService<BasisItemContext>>(), Resolve<FileSystemService>(), args.Ordner);

      // IsSystem from the args is used only when a name is given.
      var id = args.Name != null
        ? new ListenlayoutId(args.IsSystem, args.Name)
        : service.GetDefaultId();

      try
      {
        var listenlayout = service.Load(id);
        if (listenlayout == null)
        {
          var dialogService = this.Resolve<IDialogService>();
          dialogService.ShowMessageBox("Die Liste wurde nicht gefunden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
          this.Resolve<INavigationService>().BrowseBack();
          // Returning here skips every registration, so no nodes are added and nothing is started.
          return;
        }

        RegisterInstance<Listenlayout>(listenlayout);
        RegisterInstance<ViewModelMode>(ViewModelMode.Ansicht);
        var listeFilter = GridControlModel.GetDefinition(listenlayout).CreateFilter(this, Resolve<BasisItemContext>(), listenlayout, args);
        // jeder Start muss bei der Liste anfangen, deswegen muss die Liste immer die selbe Id behalten
        listeFilter.GridControl.Name = id.Name;
        RegisterInstance<ListeFilter>(listeFilter);
        RegisterInstance<GridControlModel>(listeFilter.GridControl);

        // The filter page's edges lead to the editor, and the editor's edges shut the workflow
        // down.
        AddNode<ListeFilterViewModel, NextGraphEdges<ListenDatenEditorViewModel>>();
        AddNode<ListenDatenEditorViewModel, ShutdownGraphEdges>();
        Start<ListeFilterViewModel>();
      }
      catch (VersionException)
      {
        this.Resolve<IDialogService>().ShowMessageBox("Die Liste wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm.", "Achtung", MessageBoxButton.OK, MessageBoxImage.Hand);
        this.Resolve<INavigationService>().BrowseBack();
      }
    }
  }
}
