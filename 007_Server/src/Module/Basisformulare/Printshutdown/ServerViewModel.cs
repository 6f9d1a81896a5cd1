/*
 * Provides two navigation commands for a print-shutdown view: one goes back, the other asks the
 * IGraphEdges service for the next page, passing null.
 */
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class PrintShutDownViewModel : RenriNex.ViewModels.ViewViewModel
	{
		public PrintShutDownViewModel(RenriNex.ViewModels.ViewModel owner) : base(owner)
		{ }

		public ICommand CommandBrowseBack {
			get {
				return Store.GetCommand(() => CommandBrowseBack, () => {
					Resolve<INavigationService>().BrowseBack();
				});
			}
		}

		public ICommand CommandNextPage {
			get {
				return Store.GetCommand(() => CommandNextPage, () => {
					Resolve<IGraphEdges>().BrowseNextPage(null);
				});
			}
		}
	}
}
