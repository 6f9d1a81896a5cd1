/*
 * Wraps a Listenlayout document storage for the view, adding nothing to DokumentStorageViewModel
 * beyond the model type it declares.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(IDokumentStorage<Listenlayout>))]
    public class ListenlayoutStorageViewModel : DokumentStorageViewModel
    {
        public ListenlayoutStorageViewModel(ViewModel owner, IDokumentStorage<Listenlayout> listenlayoutStorage) : base(owner, listenlayoutStorage)
        {
        }
    }
}
