/*
 * Two photo view-model types: an empty placeholder, and a control model holding a Picture value.
 */
using RenriNex.Entities;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    public class FotoPlatzhalterViewModel:IViewModel
    {
    }

    public class FotoViewModel : CommonControlModel<Picture>
    {
        public FotoViewModel(ViewModel owner) : base(owner)
        { }
    }

}
