/*
 * Shows one item as a part view. The generic class loads the item of type U by reference inside a
 * read-committed transaction, registers it and ViewModelMode.Teil, then resolves T as content; if
 * no item is found it shows a message and navigates back. The base class supplies a browse-back
 * command.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Data;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class ItemansichtAlsTeilViewModel<T, U> : ItemansichtAlsTeilViewModel where T : ViewModel where U : ItemBase
	{
		public ItemansichtAlsTeilViewModel(ViewModel owner, ItemReferenceArgs args) : base(owner, args)
		{
			using (var tx = Resolve<BasisItemContext>().BeginTransaction(IsolationLevel.ReadCommitted))
			{
				var item = tx.GetItem<U>(args.GetReference());
				if (item != null)
				{
					RegisterInstance(typeof(U), item);
					RegisterInstance<ViewModelMode>(ViewModelMode.Teil);
					this.Content = Resolve<T>();
				}
				else
				{
					Resolve<IDialogService>().ShowMessageBox("Datensatz wurde nicht gefunden.", "Hinweis", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
					Resolve<INavigationService>().BrowseBack();
				}
			}
		}
	}

	public class ItemansichtAlsTeilViewModel : ContentViewModel
	{
		public ItemansichtAlsTeilViewModel(ViewModel owner, ItemReferenceArgs args) : base(owner)
		{
		}

		public ICommand CommandBrowseBack => this.Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());
	}
}
