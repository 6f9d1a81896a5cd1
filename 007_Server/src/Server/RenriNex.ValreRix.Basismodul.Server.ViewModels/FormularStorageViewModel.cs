/*
 * View model for IDokumentStorage<Formular> models; it relies entirely on
 * DokumentStorageViewModel.
 */
using RenriNex.ValreRix.Basismodul;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(IDokumentStorage<Formular>))]
	public class FormularStorageViewModel
		: DokumentStorageViewModel
	{
		public
		FormularStorageViewModel(ViewModel owner, IDokumentStorage<Formular> formularStorage)
			: base(owner, formularStorage)
		{
		}
	}
}
