using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace RenriNex.Entities
{
    /// <summary>
    /// A collection of items: the to-many member of an item (one-to-many, many-to-many) or a list of items of a context.
    /// Adding an item to a member sets the other end of the relation.
    /// </summary>
    public class ItemCollection<T> : IItemCollection, ICollection<T>, IOverridableCollection<T>
        where T : ItemBase
    {
        private ICollection<T> collection;
        private ItemContext context;
        private ItemBase owner;
        private IToManyMemberDescription memberDescription;
        private bool isDirty;
        private List<T> overridden;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Constructor of a to-many member; initialized by its member description.
        /// </summary>
        public ItemCollection()
        {
            collection = new List<T>();
        }

        /// <summary>
        /// Constructor of a list of items of the context.
        /// </summary>
        public ItemCollection(ItemContext context, IEnumerable<T> items)
        {
            this.context = context;
            collection = new List<T>(items);
        }

        internal void Init(ItemBase owner, IToManyMemberDescription memberDescription)
        {
            this.owner = owner;
            this.memberDescription = memberDescription;
        }

        /// <summary>
        /// The stored collection (the persistent collection of the data access).
        /// </summary>
        internal ICollection<T> Collection
        {
            get { return collection; }
            set { collection = value; }
        }

        public ItemContext Context
        {
            get { return owner != null ? owner.Context : context; }
        }

        public IItemType Type
        {
            get { return Context.GetItemType(typeof(T)); }
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        public void ResetLoadedState()
        {
            isDirty = false;
        }

        /// <summary>
        /// Shows already loaded items instead of loading the stored collection; the stored collection stays unchanged (not dirty).
        /// </summary>
        public void Override(IEnumerable<T> items)
        {
            overridden = new List<T>(items);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int Count
        {
            get { return overridden?.Count ?? collection.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            collection.Add(item);
            overridden?.Add(item);
            isDirty = true;
            if (memberDescription != null)
            {
                memberDescription.SyncOtherEnd(owner, item);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        void IItemCollection.Add(ItemBase item)
        {
            Add((T)item);
        }

        public bool Remove(T item)
        {
            var list = (overridden ?? collection).ToList();
            var index = list.IndexOf(item);
            if (!collection.Remove(item))
            {
                return false;
            }
            overridden?.Remove(item);
            isDirty = true;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void Clear()
        {
            collection.Clear();
            overridden?.Clear();
            isDirty = true;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item)
        {
            return (overridden ?? collection).Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            (overridden ?? collection).CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var item in overridden ?? collection)
            {
                array.SetValue(item, index++);
            }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return (overridden ?? collection).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }
    }
}
