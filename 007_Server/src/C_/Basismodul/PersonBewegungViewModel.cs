/*
 * Registers PersonBewegung through ModelType with BasisItemViewModel behaviour unchanged.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [ModelType(typeof(PersonBewegung))]
    public class PersonBewegungViewModel : BasisItemViewModel
    {
        public PersonBewegungViewModel(ViewModel owner, PersonBewegung item) :
            base(owner, item)
        {
        }
    }
}
