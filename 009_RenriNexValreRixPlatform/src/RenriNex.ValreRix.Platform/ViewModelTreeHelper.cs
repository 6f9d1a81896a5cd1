/*
 * Extension helpers. CheckValid shows an invalid object's error text in an error message box and
 * returns false. WalkTree applies the action to the view model and each descendant of type T,
 * parents before children.
 */
using System;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public static class ViewModelTreeHelper
	{
		public static bool CheckValid(this ViewModel owner, IValidatable validatable)
		{
			if (!validatable.IsValid)
			{
				owner.Resolve<IDialogService>().ShowMessageBox(validatable.ErrorText, "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return false;
			}

			return true;
		}

		public static void WalkTree<T>(this ViewModelBase viewModel, Action<T> action) where T : class
		{
			if(viewModel is T)
			{
				action((T)(object)viewModel);
			}

			foreach (var child in viewModel.ActualChildren)
			{
				child.WalkTree(action);
			}
		}
	}
}
