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

	/// <summary>
	/// The candidates (possible values) of the members of an item.
	/// </summary>
	public class CandidateCollection
	{
		private readonly ItemBase item;

		public CandidateCollection(ItemBase item)
		{
			this.item = item;
		}

		public object[] this[string name]
		{
			get { return item.GetCandidates(name); }
		}
	}

	/// <summary>
	/// An event that does not keep the targets of its handlers alive.
	/// </summary>
	public class WeakEvent<T>
		where T : Delegate
	{
		private readonly List<KeyValuePair<WeakReference, System.Reflection.MethodInfo>> handlers =
			new List<KeyValuePair<WeakReference, System.Reflection.MethodInfo>>();

		public void Add(T handler)
		{
			foreach (var d in handler.GetInvocationList())
			{
				handlers.Add(new KeyValuePair<WeakReference, System.Reflection.MethodInfo>(new WeakReference(d.Target), d.Method));
			}
		}

		public void Remove(T handler)
		{
			foreach (var d in handler.GetInvocationList())
			{
				handlers.RemoveAll(h => h.Key.Target == d.Target && h.Value == d.Method);
			}
		}

		public void Raise(object sender, EventArgs e)
		{
			handlers.RemoveAll(h => h.Key.Target == null && !h.Value.IsStatic);
			foreach (var h in handlers.ToArray())
			{
				var target = h.Key.Target;
				if (target != null || h.Value.IsStatic)
				{
					h.Value.Invoke(target, new[] { sender, e });
				}
			}
		}
	}

	/// <summary>
	/// Marks an item type that can be created by <see cref="ItemContext.Create{T}"/>.
	/// </summary>
	public interface IStandardConstructable
	{
	}

	/// <summary>
	/// Maps an item type onto a database table.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableNameAttribute : Attribute
	{
		private readonly string tableName;

		public TableNameAttribute(string tableName)
		{
			this.tableName = tableName;
		}

		public string TableName
		{
			get { return tableName; }
		}
	}

	/// <summary>
	/// The database has a version this application can not use.
	/// </summary>
	public class DatabaseVersionException : Exception
	{
		public DatabaseVersionException()
			: base("Die Datenbank hat eine Version, die von dieser Programmversion nicht unterstützt wird.")
		{
		}

		public DatabaseVersionException(string message)
			: base(message)
		{
		}
	}
}
