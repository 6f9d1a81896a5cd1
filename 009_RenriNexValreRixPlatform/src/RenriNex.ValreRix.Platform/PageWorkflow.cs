/*
 * Generic workflow wrapper: builds a page titled with the current workflow's display name,
 * registers the page, and fills it with a resolved T.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	[GenericWorkflowDefinition]
	public class PageWorkflow<T> : ContentViewModel
	{
		public PageWorkflow(ViewModel owner)
			: base(owner)
		{
			var page = new PageViewModel(this, Resolve<INavigationService>().WorkflowDisplayName);
			RegisterInstance(page);
			Content = page;
			page.Content = Resolve<T>();
		}
	}
}
