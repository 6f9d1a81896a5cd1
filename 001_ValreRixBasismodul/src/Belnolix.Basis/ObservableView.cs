/*
 * Presents a source sequence through a query function as a live, observable view. Counting and
 * enumerating rerun the query against the source each time, and each enumeration hands out a
 * snapshot list. When the source raises CollectionChanged, the view translates the event for its
 * own listeners and then reports that Count changed. A single removal becomes a Remove, a single
 * addition that survives the query becomes an Add at its position in the view, and anything else
 * becomes a Reset. A caller may preset Count through Override before the first enumeration, and
 * enumerating clears that preset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Specialized;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace System
{
    public static class ObservableView
    {
        /// <summary>
        /// Shortcut for a view whose query keeps the element type, so T serves as both the source
        /// and the result type.
        /// </summary>
        public static IObservableView<T> ToView<T>(this IEnumerable<T> collection, Func<IEnumerable<T>, IEnumerable<T>> query)
        {
            return new ObservableView<T, T>(collection, query);
        }
    }

    public class ObservableView<T, S> : INotifyCollectionChanged, INotifyPropertyChanged, IObservableView<S>
    {
        private readonly IEnumerable<T> collection;
        private readonly INotifyCollectionChanged notifyCollectionChanged;
        private readonly Func<IEnumerable<T>, IEnumerable<S>> query;

        /// <summary>
        /// Set by the first enumeration; after that, Override with a value throws.
        /// </summary>
        private bool isFetched;
        /// <summary>
        /// Preset count that Count returns instead of running the query; cleared by each
        /// enumeration.
        /// </summary>
        private int? overrideCount;

        public ObservableView(IEnumerable<T> collection, Func<IEnumerable<T>, IEnumerable<S>> query)
        {
            this.collection = collection;
            this.query = query;

            // A source that raises no change events still works, but the view then raises events
            // only when Notify is called directly.
            notifyCollectionChanged = collection as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged += notifyCollectionChanged_CollectionChanged;
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        [Remote]
        public int Count
        {
            get
            {
                // Without a preset, each read runs the query over the whole source again.
                return overrideCount.HasValue ? overrideCount.Value : query(collection).Count();
            }
        }

        /// <summary>
        /// Null leaves any earlier preset in place, and a value is accepted only before the first
        /// enumeration: Override(40) makes Count return 40 until GetEnumerator runs.
        /// </summary>
        public void Override(int? count)
        {
            if (count == null)
            {
                return;
            }

            if (isFetched)
            {
                throw new InvalidOperationException("Collection already fetched");
            }

            overrideCount = count;
        }

        public void Notify(NotifyCollectionChangedEventArgs eCollection)
        {
            // Reset is the fallback for every case the two checks below do not narrow down, such
            // as batch changes, Replace, Move or a Reset from the source.
            var collectionEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

            // A single removal is forwarded with the removed item but without an index.
            if (eCollection.Action == NotifyCollectionChangedAction.Remove && eCollection.OldItems.Count == 1)
            {
                collectionEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, eCollection.OldItems[0]);
            }
            // A single added item is reported as Add only if the query result contains it; an item
            // the query filters out falls back to Reset. Any and TakeWhile enumerate this view,
            // which clears a preset count and marks the view fetched.
            if (eCollection.Action == NotifyCollectionChangedAction.Add && eCollection.NewItems.Count == 1 && this.Any(item => Equals(item, eCollection.NewItems[0])))
            {
                // The index is the number of view items before the first equal one, so a view [a,
                // b, x, c] with x added gives index 2.
                var newIndex = this.TakeWhile(item => !Equals(item, eCollection.NewItems[0])).Count();
                collectionEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, eCollection.NewItems[0], newIndex);
            }

            CollectionChanged.InvokeSafe(this, collectionEventArgs);
            // Count is reported as changed on every notification, whatever the action.
            PropertyChanged.Raise(this, () => Count);
        }

        private void notifyCollectionChanged_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Notify(e);
        }

        #region IObservableView<S> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<S> GetEnumerator()
        {
            // Enumerating drops the preset, so from now on Count reflects the real query.
            overrideCount = null;
            isFetched = true;

            // ToList takes a snapshot, so changes to the source during iteration do not affect
            // this enumerator.
            return query(collection).ToList().GetEnumerator();
        }

        #endregion

        #region IObservableView<S> Members


        /// <summary>
        /// Adds straight to the source and bypasses the query; nothing happens when the source is
        /// not an ICollection of S.
        /// </summary>
        public void Add(S item)
        {
            (collection as ICollection<S>)?.Add(item);
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(S item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(S[] array, int arrayIndex)
        {
            var elements = query(collection).ToArray();

            // With arrayIndex 3, 4 view elements and an array of length 6, the sum 7 exceeds 6, so
            // it throws before anything is copied.
            if (arrayIndex + elements.Length > array.Length)
            {
                throw new ArgumentException("arrayIndex");
            }

            Array.Copy(elements, 0, array, arrayIndex, elements.Length);
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(S item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IObservableView<S> Members


        /// <summary>
        /// Same bounds check as the generic CopyTo, applied to the non-generic ICollection form.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            var elements = query(collection).ToArray();

            if (index + elements.Length > array.Length)
            {
                throw new ArgumentException("index");
            }

            Array.Copy(elements, 0, array, index, elements.Length);
        }

        public bool IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IObservableView<S> Members


        public void Override(IEnumerable<S> enumerable)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IObservableView<S> Members


        /// <summary>
        /// Yields null when the source does not support creating new items.
        /// </summary>
        public object AddNew()
        {
            return (collection as IAddNewSupportingCollection)?.AddNew();
        }

        #endregion
    }
}
