/*
 * Shows the filter view for the current form by resolving the form definition and putting an
 * instance of its FilterViewModelType in as content.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using RenriNex.Bind;
	using RenriNex.Entities;
	using RenriNex.ViewModels;
	using RenriNex.ValreRix.Platform;

	public class FormularFilterViewModel : ContentViewModel
	{
		public FormularFilterViewModel(ViewModel owner)
			: base(owner)
		{
			var definition = this.Resolve<IFormularDefinition>();
			this.Content= (ViewModel)this.Resolve(definition.FilterViewModelType);
		}
	}
}
