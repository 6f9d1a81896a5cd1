/*
 * Binds Institution models to a BasisItemViewModel that adds nothing further.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(Institution))]
	public class InstitutionViewModel : BasisItemViewModel
	{
		public InstitutionViewModel(ViewModel owner, Institution institution) : base(owner, institution)
		{
		}
	}
}
