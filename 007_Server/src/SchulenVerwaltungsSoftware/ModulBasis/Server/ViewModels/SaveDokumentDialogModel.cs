/*
 * Dialog for choosing a name under which a document is saved into an IDokumentStorage. The name
 * field and the selected existing document are kept in step, and saving is confirmed only with a
 * name and, if the name already exists, after the user agrees to overwrite.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class SaveDokumentDialogModel : DialogModel
	{
		private IDokumentStorage dokumentStorage;

		public SaveDokumentDialogModel(ViewModel owner, IDokumentStorage dokumentStorage)
			: base(owner)
		{
			this.dokumentStorage = dokumentStorage;
		}

		public string DokumentName
		{
			get { return this.Store.Get(() => this.DokumentName); }
			set
			{
				this.Store.Set(() => this.DokumentName, value);

				// Typing a name selects the first existing document with that exact name, or
				// clears the selection when none matches. For example, "Liste" selects the "Liste"
				// entry, while "Liste2" with no match sets the selection to null.
				if (this.SelectedDokumentInfo == null || this.SelectedDokumentInfo.DokumentInfo.Name != this.DokumentName)
					this.SelectedDokumentInfo = this.DokumentInfos
						.Cast<DokumentInfoViewModel>()
						.FirstOrDefault((vm) => vm.DokumentInfo.Name == this.DokumentName);
			}
		}

		public DokumentInfoViewModel SelectedDokumentInfo
		{
			get { return Store.Get(() => SelectedDokumentInfo); }
			set
			{
				Store.Set(() => SelectedDokumentInfo, value);

				// Choosing a document copies its name into DokumentName. That setter then finds
				// the name already matching the selection and stops, so the two setters do not
				// call each other endlessly; a null selection leaves the name unchanged.
				if (SelectedDokumentInfo != null && DokumentName != SelectedDokumentInfo.DokumentInfo.Name)
					DokumentName = SelectedDokumentInfo.DokumentInfo.Name;
			}
		}

		public ViewModelCollection DokumentInfos
		{
			get
			{
				// The collection is built from the storage's DokumentInfos; DokumentName casts its
				// entries to DokumentInfoViewModel.
				return this.Store.GetViewModel<ViewModelCollection>(
					() => this.DokumentInfos,
					() => dokumentStorage.DokumentInfos
					);
			}
		}

		[Remote(Fetch = true)]
		public ICommand CommandSpeichern
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandSpeichern,
					() =>
					{
						// A null name only shows a hint and leaves DialogResult unset.
						if (this.DokumentName != null)
						{
							// An unused name saves at once. An existing name asks first, and
							// DialogResult becomes true only after a Yes.
							if (dokumentStorage.Exists(this.DokumentName) == false
							|| this.Resolve<IDialogService>().ShowMessageBox("Ein Layout mit diesem Namen existiert bereits. Übrerschreiben?", "Überschreiben", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
							{
								DialogResult = true;
							}
						}
						else
						{
							this.Resolve<IDialogService>().ShowMessageBox("Bitte geben Sie einen Dateinamen an!", "", MessageBoxButton.OK);
						}
					});
			}
		}
	}
}
