/*
 * Opens a grid list workflow for view model T. It reads the list name and folder from the
 * GridWorkflowAttribute on T, loads the stored list layout, builds a GridControlModel over a fresh
 * persistence context and registers it together with the layout id and storage service before
 * resolving T as content. A VersionException during these steps shows a message box and navigates
 * back instead.
 */
using System;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[GenericWorkflowDefinition]
	public class GridWorkflow<T> : ContentViewModel where T : ViewModel
	{
		public GridWorkflow(ViewModel owner)
			: base(owner)
		{
			// attr is used without a null check, so T must carry GridWorkflowAttribute.
			var attr = AttributeHelper.FindAttribute<GridWorkflowAttribute>(typeof(T));
			var persistenceService = Resolve<ItemPersistenceService<BasisItemContext>>();
			var storageService = new ListenlayoutStorageService(this, persistenceService, Resolve<FileSystemService>(), attr.Ordner);
			var listenlayoutId = new ListenlayoutId(true, attr.Name);
			try
			{
				var layout = storageService.Load(listenlayoutId);
				var source = new GridControlModel(this, persistenceService.CreateContext(this), layout);
				source.Name = listenlayoutId.Name;
				Resolve<PrintViewSourceProvider>().Source = source;
				// These registrations come before Resolve<T>() so that T can obtain them while it
				// is constructed.
				RegisterInstance<GridControlModel>(source);
				RegisterInstance<ListenlayoutId>(listenlayoutId);
				RegisterInstance<ListenlayoutStorageService>(storageService);
				this.Content = Resolve<T>();
			}
			catch (VersionException)
			{
				Resolve<IDialogService>().ShowMessageBox("Die Liste wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm.", "Achtung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
				Resolve<INavigationService>().BrowseBack();
			}
		}
	}

	public class GridWorkflowAttribute : Attribute
	{
		readonly string name;
		readonly string ordner;

		public GridWorkflowAttribute(string name, string ordner)
		{
			this.name = name;
			this.ordner = ordner;
		}

		public string Name => name;

		public string Ordner => ordner;
	}
}
