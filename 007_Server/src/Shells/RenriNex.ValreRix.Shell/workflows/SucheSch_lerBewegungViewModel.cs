/*
 * Derives a pupil movement view model for search that adds no members and passes owner and
 * movement unchanged to SchülerBewegungViewModel.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public class SucheSchülerBewegungViewModel : SchülerBewegungViewModel
    {
        public SucheSchülerBewegungViewModel(RenriNex.ViewModels.ViewModel owner, SchülerBewegung bewegung)
            : base(owner, bewegung)
        { }
    }
}
