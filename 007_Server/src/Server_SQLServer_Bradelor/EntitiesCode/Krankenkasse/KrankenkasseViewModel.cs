/*
 * Wraps one Krankenkasse entity for display. It counts how many Schüler in the supplied collection
 * reference it, and offers a delete command that marks the Krankenkasse for deletion only after
 * the user confirms a yes/no dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class KrankenkasseViewModel : BasismodulViewModel
	{
		private readonly Krankenkasse krankenkasse;
		private readonly IEnumerable<Schüler> schülers;

		public KrankenkasseViewModel(ViewModel owner, Krankenkasse krankenkasse, IEnumerable<Schüler> schülers)
			: base(owner, krankenkasse)
		{
			this.krankenkasse = krankenkasse;
			this.schülers = schülers;
		}

		public Krankenkasse Krankenkasse
		{
			get
			{
				return this.krankenkasse;
			}
		}

		public int SchülerCount
		{
			get
			{
				// Recomputed on every read by comparing each Schüler's Krankenkasse with ==, so
				// the count follows the current state of the collection.
				return schülers.Where(s => s.Krankenkasse == krankenkasse).Count();
			}
		}

		public ICommand CommandDelete
		{
			get
			{
				// The command is cached under this property through Store.GetCommand; Delete runs
				// only on Yes, and the dialog states that removal happens at the next save.
				return Store.GetCommand(() => CommandDelete, () =>
				{
					if (Resolve<IDialogService>().ShowMessageBox("Wollen Sie die Krankenkasse zum Löschen markieren?\nDiese wird beim nächsten Speichern gelöscht.", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None, MessageBoxOptions.None) == MessageBoxResult.Yes)
					{
						krankenkasse.Delete();
					}
				});
			}
		}
	}
}
