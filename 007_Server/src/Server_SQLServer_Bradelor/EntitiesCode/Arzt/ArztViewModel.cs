/*
 * Wraps one Arzt entity for display. It counts how many Schüler in the supplied collection
 * reference this Arzt, and offers a delete command that marks the Arzt for deletion only after the
 * user confirms a yes/no dialog.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class ArztViewModel : BasismodulViewModel
	{
		private readonly Arzt arzt;
		private readonly IEnumerable<Schüler> schülers;

		public ArztViewModel(ViewModel owner, Arzt arzt, IEnumerable<Schüler> schülers)
			: base(owner, arzt)
		{
			this.arzt = arzt;
			this.schülers = schülers;
		}

		public Arzt Arzt
		{
			get
			{
				return this.arzt;
			}
		}

		public int SchülerCount
		{
			get
			{
				// Recomputed on every read by comparing each Schüler's Arzt with ==, so it
				// reflects the collection as it is at the time of the call.
				return schülers.Where(s => s.Arzt == arzt).Count();
			}
		}

		public ICommand CommandDelete
		{
			get
			{
				// Store.GetCommand keys the command by this property; Delete runs only when the
				// user answers Yes, and the dialog says the removal happens at the next save.
				return Store.GetCommand(() => CommandDelete, () =>
				{
					if (Resolve<IDialogService>().ShowMessageBox("Wollen Sie den Arzt zum Löschen markieren?\nDieser wird beim nächsten Speichern gelöscht.", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None, MessageBoxOptions.None) == MessageBoxResult.Yes)
					{
						arzt.Delete();
					}
				});
			}
		}
	}
}
