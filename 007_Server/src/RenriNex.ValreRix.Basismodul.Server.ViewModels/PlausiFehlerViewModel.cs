/*
 * Abstract view model base that adds nothing beyond requiring each subclass to report a FehlerTyp.
 */
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public abstract class PlausiFehlerViewModel : ViewViewModel
    {
        public PlausiFehlerViewModel(ViewModel owner) : base(owner)
        {
        }

        public abstract PlausiFehlerTyp FehlerTyp { get; }
    }
}
