/*
 * Opens the list layout editor. It builds a storage service for the folder given in the arguments,
 * picks the layout id and loads the layout. On success it registers the layout, its grid
 * definition, filter, grid and access rules for the nodes, then starts at the filter step. A
 * missing layout, a VersionException or an IOException shows a message and browses back instead of
 * building the graph. Only the steps inside the try are covered; creating the storage service and
 * looking up the default id run outside it.
 */
#pragma warning disable 108 // [cil-ignore]
using System;
using System.ComponentModel;
using RenriNex.ViewModels;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix;
using System.IO;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
	[AclWorkflow("ListenBearbeiten")]
	[DisplayName("Listeneditor")]
	public class ListenlayoutEditorWorkflow : GraphWorkflow
	{
		public ListenlayoutEditorWorkflow(ViewModel owner, ListenlayoutWorkflowArgs args)
			: base(owner)
		{
			var listenlayoutStorageService = new ListenlayoutStorageService(
				this,
				Resolve<ItemPersistenceService<BasisItemContext>>(),
				Resolve<FileSystemService>(),
				args.Ordner);
			RegisterInstance(listenlayoutStorageService);

			// Without a name in the arguments, the storage service's default id is used, and
			// IsSystem from the arguments is then ignored.
			var id = args.Name != null ? new ListenlayoutId(args.IsSystem, args.Name) : listenlayoutStorageService.GetDefaultId();
			RegisterInstance(id);
			
			try {
				var listenlayout = listenlayoutStorageService.Load(id);
				
				// Returning here skips every AddNode and Start call, so no graph is started after
				// BrowseBack.
				if (listenlayout == null) {
					Resolve<IDialogService>().ShowMessageBox("Die Liste wurde nicht gefunden.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
					Resolve<INavigationService>().BrowseBack();
					return;
				}
				
				RegisterInstance(listenlayout);
				RegisterInstance(ViewModelMode.Ansicht);
				
				var definition = GridControlModel.GetDefinition(listenlayout);
				
				var filter = definition.CreateFilter(this, Resolve<BasisItemContext>(), listenlayout, args);
				filter.GridControl.Name = id.Name;
				RegisterInstance(definition.CreateAcl(Resolve<UserSessionState>().User));
				RegisterInstance(filter);
				RegisterInstance(filter.GridControl);

				// The filter leads to the editor, the editor leads to the print preview, and the
				// preview shuts the workflow down. The data editor node only has back edges.
				AddNode<ListeFilterViewModel, NextGraphEdges<ListenlayoutEditorViewModel>>();
				AddNode<ListenlayoutEditorViewModel, NextGraphEdges<ListenPrintPreviewViewModel>>();
				AddNode<ListenDatenEditorViewModel, BackGraphEdges>();
				AddNode<ListenPrintPreviewViewModel, ShutdownGraphEdges>();
				Start<ListeFilterViewModel>();
			}
			catch (VersionException) {
				Resolve<IDialogService>().ShowMessageBox(
					"Die Liste wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm.", "Achtung", MessageBoxButton.OK, MessageBoxImage.Stop);
				Resolve<INavigationService>().BrowseBack();
			}
			catch (IOException ex) {
				Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);
				Resolve<INavigationService>().BrowseBack();
			}
		}
	}
}
