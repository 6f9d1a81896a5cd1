/*
 * Holds an arbitrary object as content in the property store. Only subclasses can set it, and it
 * has no change events and no Remote attribute.
 */
using System.Linq.Expressions;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class RawContentViewModel :
		ViewViewModel
	{
		public RawContentViewModel(ViewModel owner)
			: base(owner)
		{
		}

		public object Content
		{
			get { return this.Store.Get(() => Content); }
			protected set { this.Store.Set(() => Content, value); }
		}
	}
}
