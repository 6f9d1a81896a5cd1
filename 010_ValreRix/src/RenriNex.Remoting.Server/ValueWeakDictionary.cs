/*
 * Maps keys held strongly to values held through WeakReference, so entries do not keep their
 * values alive. A dead entry is removed when a lookup finds it, and every 10,001st call to
 * TryGetValue or enumeration of Values sweeps the whole map. There is no locking.
 */
namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ValueWeakDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, WeakReference> dict = new Dictionary<TKey, WeakReference>();

        private int cleanupCount;

        public void Add(TKey key, TValue value)
        {
            // Throws ArgumentException for an existing key even if its value was already
            // collected, until that entry has been cleaned up.
            this.dict.Add(key, new WeakReference(value));
        }

        public void Remove(TKey key)
        {
            this.dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value, bool suppressCleanup = false)
        {
            if (!suppressCleanup)
            {
                this.CheckCleanup();
            }

            WeakReference weakReference;
            if (this.dict.TryGetValue(key, out weakReference))
            {
                value = (TValue)weakReference.Target;

                if (value == null)
                {
                    this.dict.Remove(key);
                }

                return value != null;
            }

            value = default(TValue);
            return false;
        }

        public IEnumerable<TValue> Values
        {
            get
            {
                this.CheckCleanup();

                foreach (var key in this.dict.Keys.ToArray())
                {
                    TValue value;
                    // Keys are copied first so entries can be removed while iterating; cleanup is
                    // suppressed per key, so one enumeration counts as one call.
                    if (this.TryGetValue(key, out value, true))
                    {
                        yield return value;
                    }
                }
            }
        }

        private void CheckCleanup()
        {
            this.cleanupCount += 1;
            if (this.cleanupCount > 10000)
            {
                this.cleanupCount = 0;
                foreach (var key in this.dict.Keys.ToArray())
                {
                    if (this.dict[key].Target == null)
                    {
                        this.dict.Remove(key);
                    }
                }
            }
        }
    }
}
