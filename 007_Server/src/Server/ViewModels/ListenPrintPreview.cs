/*
 * Brings the resolved list filter's grid up to date, then registers that grid as the print source
 * before creating the preview.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class ListenPrintPreviewViewModel : ContentViewModel<PrintPreviewViewModel>
	{
		public ListenPrintPreviewViewModel(ViewModel owner) : base(owner)
		{
			var filter  = Resolve<ListeFilter>();

			filter.UpdateItemsSource();

			RegisterInstance<IPrintViewSource>(filter.GridControl);
			Content = new PrintPreviewViewModel(this);
		}
	}
}
