/*
 * View model for FormularInfo models; it adds nothing to the DokumentInfoViewModel base.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(FormularInfo))]
	public class FormularInfoViewModel
		: DokumentInfoViewModel
	{
		public
		FormularInfoViewModel(ViewModel owner, FormularInfo dokumentInfo)
			: base(owner, dokumentInfo)
		{
		}
	}
}
