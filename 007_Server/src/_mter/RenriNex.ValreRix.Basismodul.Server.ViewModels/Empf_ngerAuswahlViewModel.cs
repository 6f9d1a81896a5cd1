/*
 * Recipient selection page. It builds a list filter from the resolved FormularFilter and sets its
 * grid up as a read-only list with row navigation and an auto-filter row. The filter is hosted in
 * a layout editor. Moving to the next page hands the editor's selected items back to
 * FormularFilter as an extended filter before the workflow advances.
 */
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class EmpfängerAuswahlViewModel : ViewViewModel
	{
		private readonly ListenlayoutCoreEditorViewModel coreEditor;

		public EmpfängerAuswahlViewModel(ViewModel owner)
			: base(owner)
		{
			var formularFilter = Resolve<FormularFilter>();

			// Registers Ansicht as the view mode instance for this scope before the filter and
			// grid are created.
			this.RegisterInstance(ViewModelMode.Ansicht);

			var listeFilter = formularFilter.CreateListeFilter(this);
			this.RegisterInstance(listeFilter);
			this.RegisterInstance(listeFilter.GridControl);

			{
				var gridControl = listeFilter.GridControl;
				gridControl.AllowEditing = false;
				gridControl.ShowAutoFilterRow = true;
				gridControl.ShowFilterPanel = true;
				gridControl.ShowGroupPanel = false;
				gridControl.NavigationStyle = GridControlNavigationStyle.Row;
				gridControl.ShowTotalSummary = false;
				gridControl.ShowVerticalLines = true;
				gridControl.ShowIndicator = true;
				gridControl.ShowPageMargin = false;
			}

			// Items are loaded after the grid settings are applied and before the editor wraps the
			// filter.
			listeFilter.UpdateItemsSource();

			this.coreEditor = new ListenlayoutCoreEditorViewModel(this, listeFilter);
		}

		// Eigenschaften

		[Remote(Fetch = true)]
		public ListenlayoutCoreEditorViewModel CoreEditor => this.coreEditor;

		// Kommandos

		public ICommand CommandBrowseBack => this.Store.GetCommand(() => this.CommandBrowseBack, () =>
		{
			this.Resolve<INavigationService>().BrowseBack();
		});

		public ICommand CommandNextPage => this.Store.GetCommand(() => this.CommandNextPage, () =>
		{
			var formularFilter = this.Resolve<FormularFilter>();
			// The selection is stored on the filter first; then the workflow advances with a null
			// argument.
			formularFilter.SetExtendedFilter(this.coreEditor.Document.SelectedItems);

			this.Resolve<IGraphEdges>().BrowseNextPage(null);
		});
	}
}
