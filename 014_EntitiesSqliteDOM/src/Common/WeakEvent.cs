using System;
using System.Collections.Generic;

namespace RenriNex.Entities
{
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
}
