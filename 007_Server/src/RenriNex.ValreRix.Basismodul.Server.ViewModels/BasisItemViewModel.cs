/*
 * Wraps a BasisItem for the view layer: the non-generic class offers a delete command that calls
 * the item's Delete and exposes the session's User, while the generic subclass also keeps the item
 * typed as T.
 */
using RenriNex.Entities;
using RenriNex.ViewModels;
using System.Windows.Input;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
	public class BasisItemViewModel<T> : BasisItemViewModel where T : BasisItem
	{
		readonly T item;

		public BasisItemViewModel(ViewModel owner, T item)
			: base(owner, item)
		{
			this.item = item;
		}

		public T Item => item;
	}

	[ModelType(typeof(BasisItem))]
	public class BasisItemViewModel : BasismodulViewModel
	{
		readonly BasisItem item;

		public BasisItemViewModel(ViewModel owner, BasisItem item)
			: base(owner, item)
		{
			this.item = item;
		}

		public ICommand CommandDelete => this.Store.GetCommand(() => CommandDelete, () => item.Delete());

		[Remote(Fetch = true)]
		public User User => Resolve<UserSessionState>().User;
	}
}
