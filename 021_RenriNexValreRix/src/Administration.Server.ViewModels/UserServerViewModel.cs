/*
 * Runs the given action immediately and synchronously; the view model argument is unused.
 */
using System;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	public static class UserServerHelper
	{
		public static void DoMaintenance(this ViewModel viewModel, Action action)
		{
			action();
		}
	}
}
