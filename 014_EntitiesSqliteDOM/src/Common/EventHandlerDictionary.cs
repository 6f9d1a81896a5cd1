using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace RenriNex.Entities
{
	/// <summary>
	/// The handlers of the property-changed events of an item, by property name.
	/// </summary>
	public class EventHandlerDictionary
	{
		private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

		/// <summary>
		/// The handler of the property. Null if there is none.
		/// </summary>
		public Delegate this[string propertyName]
		{
			get
			{
				Delegate handler;
				return propertyName != null && handlers.TryGetValue(propertyName, out handler) ? handler : null;
			}
		}

		public void AddHandler(Expression<Func<object>> property, Delegate handler)
		{
			var name = ExpressionHelper.GetPropertyName(property);
			handlers[name] = Delegate.Combine(this[name], handler);
		}

		public void RemoveHandler(Expression<Func<object>> property, Delegate handler)
		{
			var name = ExpressionHelper.GetPropertyName(property);
			handlers[name] = Delegate.Remove(this[name], handler);
		}
	}
}
