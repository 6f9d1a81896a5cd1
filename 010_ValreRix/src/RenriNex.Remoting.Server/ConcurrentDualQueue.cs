namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Priorität eines Eintrags in der <see cref="ConcurrentDualQueue{T}"/>
    /// </summary>
    public enum DualQueuePriority
    {
        Low,
        High,
    }

    /// <summary>
    /// Threadsichere Warteschlange mit zwei Prioritäten: Einträge hoher Priorität werden vor allen Einträgen
    /// niedriger Priorität entnommen, innerhalb einer Priorität in Einfügereihenfolge.
    /// </summary>
    /// <typeparam name="T">Typ der Einträge</typeparam>
    public class ConcurrentDualQueue<T> : IProducerConsumerCollection<KeyValuePair<DualQueuePriority, T>>
    {
        private readonly Queue<T> high = new Queue<T>();
        private readonly Queue<T> low = new Queue<T>();
        private readonly object sync = new object();

        public int Count
        {
            get
            {
                lock (this.sync)
                {
                    return this.high.Count + this.low.Count;
                }
            }
        }

        public object SyncRoot => this.sync;

        public bool IsSynchronized => false;

        public bool TryAdd(KeyValuePair<DualQueuePriority, T> item)
        {
            lock (this.sync)
            {
                (item.Key == DualQueuePriority.High ? this.high : this.low).Enqueue(item.Value);
                return true;
            }
        }

        public bool TryTake(out KeyValuePair<DualQueuePriority, T> item)
        {
            lock (this.sync)
            {
                if (this.high.Count > 0)
                {
                    item = new KeyValuePair<DualQueuePriority, T>(DualQueuePriority.High, this.high.Dequeue());
                    return true;
                }

                if (this.low.Count > 0)
                {
                    item = new KeyValuePair<DualQueuePriority, T>(DualQueuePriority.Low, this.low.Dequeue());
                    return true;
                }

                item = default(KeyValuePair<DualQueuePriority, T>);
                return false;
            }
        }

        public KeyValuePair<DualQueuePriority, T>[] ToArray()
        {
            lock (this.sync)
            {
                return this.high.Select(value => new KeyValuePair<DualQueuePriority, T>(DualQueuePriority.High, value))
                    .Concat(this.low.Select(value => new KeyValuePair<DualQueuePriority, T>(DualQueuePriority.Low, value)))
                    .ToArray();
            }
        }

        public void CopyTo(KeyValuePair<DualQueuePriority, T>[] array, int index)
        {
            this.ToArray().CopyTo(array, index);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            this.ToArray().CopyTo(array, index);
        }

        public IEnumerator<KeyValuePair<DualQueuePriority, T>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<DualQueuePriority, T>>)this.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
