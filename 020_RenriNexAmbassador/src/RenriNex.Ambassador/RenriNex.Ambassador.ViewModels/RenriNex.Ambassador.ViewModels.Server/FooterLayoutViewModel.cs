/*
 * Content view model that also keeps an arbitrary Footer object in the same property store,
 * fetched remotely along with the content.
 */
using System.Linq.Expressions;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	public class FooterLayoutViewModel :
		ContentViewModel
	{
		public FooterLayoutViewModel(ViewModel owner) :
			base(owner)
		{
		}

		[Remote(Fetch = true)]
		public object Footer
		{
			get { return this.Store.Get(() => Footer); }
			set { this.Store.Set(() => Footer, value); }
		}
	}
}
