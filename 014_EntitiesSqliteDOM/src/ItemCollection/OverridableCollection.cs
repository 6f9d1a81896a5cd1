using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace RenriNex.Entities
{
    /// <summary>
    /// A list of loaded items whose content can be overridden (<see cref="ItemCollectionExtensions.ToOverridable{T}"/>).
    /// </summary>
    public class OverridableCollection<T> : IOverridableCollection<T>, ICollection
    {
        private List<T> items;

        public OverridableCollection(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Override(IEnumerable<T> newItems)
        {
            items = newItems.ToList();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            items.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items.Count - 1));
        }

        public bool Remove(T item)
        {
            var index = items.IndexOf(item);
            if (index < 0)
                return false;
            items.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void Clear()
        {
            items.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item) => items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        object ICollection.SyncRoot => this;

        bool ICollection.IsSynchronized => false;

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
