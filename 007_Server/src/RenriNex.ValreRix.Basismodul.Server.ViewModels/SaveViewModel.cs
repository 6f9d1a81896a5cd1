/*
 * SaveViewModel fixes the save behavior to a SaveValidBehavior over the resolved BasisItemContext,
 * and SaveWorkflow<T> resolves T as its content under that behavior.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class SaveViewModel : SaveCustomViewModel
	{
		public SaveViewModel(ViewModel owner)
			: base(owner)
		{
			SaveBehaviorProvider.SaveBehavior = new SaveValidBehavior(this, Resolve<BasisItemContext>());
		}
	}

	[GenericWorkflowDefinition]
	public class SaveWorkflow<T> : SaveViewModel where T : ViewModel
	{
		public SaveWorkflow(ViewModel owner)
			: base(owner)
		{
			this.Content = Resolve<T>();
		}
	}
}
