using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.Entities
{
	/// <summary>
	/// An enumeration of values that can be looked up by a key. The indexer returns the default value for an unknown key.
	/// </summary>
	public interface IIndexedEnumerable<TKey, TValue> : IEnumerable<TValue>
	{
		TValue this[TKey key] { get; }
	}

	/// <summary>
	/// Indexes the values by the key selector once, in the order of the values.
	/// </summary>
	public class IndexedEnumerable<TKey, TValue> : IIndexedEnumerable<TKey, TValue>
	{
		private readonly List<TValue> values = new List<TValue>();
		private readonly Dictionary<TKey, TValue> index = new Dictionary<TKey, TValue>();

		public IndexedEnumerable(IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
		{
			foreach (var value in values)
			{
				var key = keySelector(value);
				if (!index.ContainsKey(key))
				{
					index.Add(key, value);
					this.values.Add(value);
				}
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				return key != null && index.TryGetValue(key, out value) ? value : default(TValue);
			}
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Creates the value of a key on first access and keeps it. The keys are read anew at each access,
	/// the filter (if not null) decides instead of the keys which keys belong to the enumeration.
	/// </summary>
	public class LazyIndexedEnumerable<TKey, TValue> : IIndexedEnumerable<TKey, TValue>
	{
		private readonly IEnumerable<TKey> keys;
		private readonly Func<TKey, TValue> factory;
		private readonly Func<TKey, bool> filter;
		private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();

		public LazyIndexedEnumerable(IEnumerable<TKey> keys, Func<TKey, TValue> factory, Func<TKey, bool> filter)
		{
			this.keys = keys;
			this.factory = factory;
			this.filter = filter;
		}

		public TValue this[TKey key]
		{
			get
			{
				if (key == null || !(filter != null ? filter(key) : keys.Contains(key)))
				{
					return default(TValue);
				}
				TValue value;
				if (!values.TryGetValue(key, out value))
				{
					value = factory(key);
					values.Add(key, value);
				}
				return value;
			}
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			return keys.Where(key => filter == null || filter(key)).Select(key => this[key]).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public static class LazyEnumerable
	{
		/// <summary>
		/// An enumeration that calls the source function at each enumeration.
		/// </summary>
		public static IEnumerable<T> ToLazy<T>(Func<IEnumerable<T>> source)
		{
			foreach (var item in source())
			{
				yield return item;
			}
		}
	}
}
