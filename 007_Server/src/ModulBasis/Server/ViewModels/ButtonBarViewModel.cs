/*
 * Server-side view model for a bar of button groups: the constructor copies the given groups into
 * a private list, and Groups publishes that list for remote fetch.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
	public class ButtonBarViewModel : ViewViewModel
	{
		private readonly List<ButtonGroupViewModel> groups = new List<ButtonGroupViewModel>();

		public ButtonBarViewModel(params ButtonGroupViewModel[] groups)
			: base(null)
		{
			this.groups.AddRange(groups);
		}

		[Remote(Fetch = true)]
		public IEnumerable<ButtonGroupViewModel> Groups
		{
			get { return this.groups; }
		}
	}
}
