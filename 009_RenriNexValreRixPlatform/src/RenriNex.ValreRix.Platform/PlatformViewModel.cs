/*
 * Model-backed view model base that uses a new ViewModelFactory unless one is given. It exposes
 * the INavigationService, resolved again on every access.
 */
using System;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class PlatformViewModel : ModelViewModel
	{
		public PlatformViewModel(ViewModel owner, Object model)
			: this(owner, model, new ViewModelFactory())
		{
		}

		public PlatformViewModel(ViewModel owner, Object model, IViewModelFactory factory)
			: base(owner, model, factory)
		{
		}

		protected INavigationService NavigationContext => Resolve<INavigationService>();
	}
}
