namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Wörterbuch das nur über Referenzidentität funktioniert.
    /// </summary>
    /// <typeparam name="TKey">Schlüsselsdatentyp</typeparam>
    /// <typeparam name="TValue">Wertedatentyp</typeparam>
    public class UniqueWeakDictionary<TKey, TValue>
        where TValue : class
    {
        /// <summary>
        /// Buckets by hash code. Inside a bucket, keys match by reference only, and both key and
        /// value are held weakly.
        /// </summary>
        private readonly Dictionary<int, List<Tuple<WeakReference, WeakReference>>> dict = new Dictionary<int, List<Tuple<WeakReference, WeakReference>>>();

        /// <summary>
        /// Fügt ein Element hinzu. <exception cref="ArgumentException">Falls der Schlüssel bereits existiert.</exception>
        /// </summary>
        /// <param name="key">Schlüssel</param>
        /// <param name="value">Wert</param>
        public void Add(TKey key, TValue value)
        {
            // key must not be null, and its hash code must not change while it is stored.
            int hashCode = key.GetHashCode();
            if (!this.dict.ContainsKey(hashCode))
            {
                this.dict.Add(hashCode, new List<Tuple<WeakReference, WeakReference>>());
            }

            var list = this.dict[hashCode];
            // The same reference again throws. An equal but distinct key is stored separately.
            if (list.Any(tuple => tuple.Item1.Target == (object)key))
            {
                throw new ArgumentException("Doppelter Eintrag");
            }

            list.Add(new Tuple<WeakReference, WeakReference>(new WeakReference(key), new WeakReference(value)));
        }

        /// <summary>
        /// Entfernt den Schlüssel und den Wert, sofern sie sich im Wörterbuch befinden.
        /// </summary>
        /// <param name="key">Schlüssel</param>
        public void Remove(TKey key)
        {
            int hashCode = key.GetHashCode();
            if (this.dict.ContainsKey(hashCode))
            {
                var list = this.dict[hashCode];
                // A missing key gives null, and removing null leaves the list unchanged.
                var item = list.FirstOrDefault(tuple => tuple.Item1.Target == (object)key);
                list.Remove(item);
                if (list.Count == 0)
                {
                    this.dict.Remove(hashCode);
                }
            }
        }

        /// <summary>
        /// Wert anhand des Schlüssels finden, sofern er vorhanden ist.
        /// </summary>
        /// <param name="key">Schlüssel</param>
        /// <param name="value">Gefundener Wert</param>
        /// <returns>Falls der Schlüssel gefunden wurde, <c>true</c>; sonst, <c>false</c>.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            int hashCode = key.GetHashCode();
            if (this.dict.ContainsKey(hashCode))
            {
                var list = this.dict[hashCode];
                var item = list.FirstOrDefault(tuple => tuple.Item1.Target == (object)key);
                
                if (item != null)
                {                    
                    value = (TValue)item.Item2.Target;
                    // A collected value removes the entry and reports not found.
                    if (value == null)
                    {
                        list.Remove(item);
                    }

                    if (list.Count == 0)
                    {
                        this.dict.Remove(hashCode);
                    }

                    return value != null;
                }
            }

            value = default(TValue);
            return false;
        }
    }
}
