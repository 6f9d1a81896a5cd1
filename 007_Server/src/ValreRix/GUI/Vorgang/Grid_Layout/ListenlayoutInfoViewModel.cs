/*
 * Wraps a ListenlayoutInfo for the view, adding nothing to DokumentInfoViewModel beyond the model
 * type it declares.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(ListenlayoutInfo))]
    public class ListenlayoutInfoViewModel : DokumentInfoViewModel
    {
        public ListenlayoutInfoViewModel(ViewModel owner, ListenlayoutInfo dokumentInfo) : base(owner, dokumentInfo)
        {
        }
    }
}
