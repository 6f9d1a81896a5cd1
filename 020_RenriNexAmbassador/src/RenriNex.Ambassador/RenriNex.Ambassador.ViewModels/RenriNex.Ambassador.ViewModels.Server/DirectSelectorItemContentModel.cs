/*
 * Immutable holder that exposes one value of type T to remoting as a fetched, read-only property.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using RenriNex.ObjectAccess;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using Microsoft.CSharp.RuntimeBinder;

namespace RenriNex.ViewModels
{
	public class DirectSelectorItemContentModel<T>
	{
		private readonly T value;

		public DirectSelectorItemContentModel(T value)
		{
			this.value = value;
		}

		[Remote(Fetch = true)]
		public T Value
		{
			get { return this.value; }
		}
	}
}
