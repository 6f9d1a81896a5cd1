/*
 * Gives the owning LicensingCheckViewModel a send command that submits Schuelerzahl and then moves
 * to the owner's next page, whatever the outcome.
 */
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class ActivationExpiringViewModel : ViewViewModel
	{
		public ActivationExpiringViewModel(LicensingCheckViewModel owner)
			: base(owner)
		{
			this.CommandSend = new RelayCommand(p =>
			{
				// Only a successful send marks activation pending and saves it. On failure a
				// message box is shown first and the flag stays unchanged.
				if (owner.SendLizenzRequest(this.Schuelerzahl))
				{
					owner.SetActivationPending();
					owner.CommandNextPage.Execute(null);
				}
				else
				{
					this.Resolve<IDialogService>().ShowMessageBox("Die Schülerzahl konnte nicht übermittelt werden. Bitte versuchen Sie es später noch einmal.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
					owner.CommandNextPage.Execute(null);
				}
			});
		}

		/// <summary>
		/// Reactivate prefills this from the context's count before the view is shown.
		/// </summary>
		public int Schuelerzahl { get; set; }
		public ICommand CommandSend { get; }
	}
}
