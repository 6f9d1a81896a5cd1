/*
 * View model for a Verwaltungsmitarbeiter that shows new-entry content only in Neu mode and
 * navigates to the employee's movement view.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(Verwaltungsmitarbeiter))]
	public class VerwaltungsmitarbeiterViewModel : PersonViewModel
	{
		private readonly Verwaltungsmitarbeiter mitarbeiter;
		
		public VerwaltungsmitarbeiterViewModel(ViewModel owner, Verwaltungsmitarbeiter mitarbeiter)
			: base(owner, mitarbeiter)
		{
			this.mitarbeiter = mitarbeiter;
		}

		public Visibility VisibilityNeu
		{
			get { return Resolve<ViewModelMode>() != ViewModelMode.Neu ? Visibility.Collapsed : Visibility.Visible; }
		}

		public ICommand CommandGoTo
		{
			// Navigates with a reference to the employee's VerwaltungsmitarbeiterBewegung, the
			// item type that the target view shows.
			get { return Store.GetCommand(() => CommandGoTo, () => NavigationContext.BrowseTo<VerwaltungsmitarbeiterBewegungansichtViewModel>(new ItemReferenceArgs(mitarbeiter.VerwaltungsmitarbeiterBewegung))); }
		}
	}
}
