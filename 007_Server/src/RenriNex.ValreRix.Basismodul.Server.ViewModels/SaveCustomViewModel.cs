/*
 * Adds a navigation layer that can stop the user from leaving when the current save behavior
 * disallows it. SaveCustomViewModel registers itself as the INavigationService for its children
 * and forwards every navigation call to the owner's service, while hooking the parent's Navigating
 * event. SaveCustomWorkflow<T> only resolves T as content on top of this.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class SaveCustomViewModel : ContentViewModel, INavigationService
	{
		readonly INavigationService parentNavigationContext;
		readonly SaveBehaviorProvider saveBehaviorProvider = new SaveBehaviorProvider();

		public SaveCustomViewModel(ViewModel owner)
			: base(owner)
		{
			// The parent service is resolved from the owner before this instance registers itself,
			// so it is the outer service, not this one.
			parentNavigationContext = owner.Resolve<INavigationService>();
			RegisterInstance<INavigationService>(this);
			RegisterInstance<SaveBehaviorProvider>(saveBehaviorProvider);

			// Parent navigation is first passed through this layer's own Navigating handlers via
			// the helper; the callback copies their cancel and instantiated results into the
			// parent's args, and only when neither is set does SaveBehavior.CanNavigate decide, so
			// SaveBehavior must already be set by then.
			parentNavigationContext.Navigating +=
				(sender, e) =>
				BookmarkCancelEventHandlerHelper.Navigate(
					Navigating,
					e.Bookmark,
					e.CheckOnly,
					(cancel, instantiated) =>
					{
						e.Cancel = cancel;
						e.Instantiated = instantiated;
						if (!cancel && !instantiated)
							e.Cancel = !saveBehaviorProvider.SaveBehavior.CanNavigate(e.CheckOnly);
					}
					);
		}

		public event System.EventHandler<BookmarkCancelEventArgs> Navigating;

		public IUrlService UrlService => parentNavigationContext.UrlService;

		public string WorkflowDisplayName => parentNavigationContext.WorkflowDisplayName;

		public void BrowseTo(System.Type typeWorkflow, IWorkflowArgs args = null)
		{
			parentNavigationContext.BrowseTo(typeWorkflow, args);
		}

		public void BrowseTo<S>(IWorkflowArgs args = null)
		{
			parentNavigationContext.BrowseTo<S>(args);
		}

		public void BrowseTo(string url)
		{
			parentNavigationContext.BrowseTo(url);
		}

		public void BrowseBack()
		{
			parentNavigationContext.BrowseBack();
		}

		public void Shutdown()
		{
			parentNavigationContext.Shutdown();
		}

		protected SaveBehaviorProvider SaveBehaviorProvider => saveBehaviorProvider;
	}

	[GenericWorkflowDefinition]
	public class SaveCustomWorkflow<T> : SaveCustomViewModel where T : ViewModel
	{
		public SaveCustomWorkflow(ViewModel owner)
			: base(owner)
		{
			this.Content = Resolve<T>();
		}
	}
}
