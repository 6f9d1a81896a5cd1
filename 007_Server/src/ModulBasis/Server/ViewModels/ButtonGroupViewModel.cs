/*
 * Holds the text buttons of one group within a ButtonBarViewModel; the constructor copies its
 * arguments into a list in the given order, and Buttons exposes that list for remote fetch.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
	public class ButtonGroupViewModel : ViewViewModel
	{
		private readonly List<TextButtonViewModel> buttons = new List<TextButtonViewModel>();

		public ButtonGroupViewModel(params TextButtonViewModel[] buttons)
			: base(null)
		{
			this.buttons.AddRange(buttons);
		}

		[Remote(Fetch = true)]
		public IEnumerable<TextButtonViewModel> Buttons
		{
			get { return this.buttons; }
		}
	}
}
