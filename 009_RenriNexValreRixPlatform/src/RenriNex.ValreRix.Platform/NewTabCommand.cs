/*
 * Relay command that also declares a link URL. The URL-only constructor runs a no-op and marks the
 * link to open in a new tab. The action constructor runs the given action in place, with NewTab
 * false.
 */
using System;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class NewTabCommand : RelayCommand, ILinkDeclaration
	{
		private readonly string url;
		private readonly bool newTab;

		private static void Dummy(object param) { }

		public NewTabCommand(string url)
			: base(Dummy)
		{
			this.url = url;
			newTab = true;
		}

		public NewTabCommand(string url, Action<object> action)
			: base(action)
		{
			this.url = url;
			newTab = false;
		}


		public string Url => url;
		public bool NewTab => newTab;
	}

}
