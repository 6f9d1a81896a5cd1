/*
 * Presents a source sequence as a collection of view models, one made per item by Create,
 * optionally after a query that filters or orders the source. The view models are built lazily on
 * first enumeration and cached by source item. Single-item add and remove notifications from the
 * source update the cache in place and are forwarded as matching events. Any other change resets
 * and disposes the cache so the next enumeration rebuilds it. The generic class only adapts a
 * typed query to the untyped one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
    public class ViewModelCollection<T> : ViewModelCollection
    {
        public ViewModelCollection(ViewModel owner, IEnumerable<T> collection, Func<IEnumerable<T>, IEnumerable<T>> query = null)
            : base(owner, collection, ConvertQuery(query))
        {
        }

        /// <summary>
        /// A null query becomes the identity. Otherwise the untyped sequence is cast to T first, so
        /// a source item that is not a T throws once the query is enumerated.
        /// </summary>
        private static Func<IEnumerable, IEnumerable> ConvertQuery(Func<IEnumerable<T>, IEnumerable<T>> query)
        {
            if (query == null)
            {
                return enumerable => enumerable;
            }

            return enumerable => query(enumerable.Cast<T>());
        }
    }

    public class ViewModelCollection : ViewViewModel, INotifyCollectionChanged, IEnumerable
    {
        /// <summary>
        /// The source is probed once for count, change notification and add-new support; a missing
        /// capability just disables the feature that uses it.
        /// </summary>
        public ViewModelCollection(ViewModel owner, IEnumerable enumerable, Func<IEnumerable, IEnumerable> query = null)
            : base(owner)
        {
            this.enumerable = enumerable;
            if (query == null)
            {
                query = e => e;
            }
            this.query = query;
            this.collection = enumerable as ICollection;
            this.notifyCollectionChanged = enumerable as INotifyCollectionChanged;
            this.addNewSupportingCollection = enumerable as IAddNewSupportingCollection;

            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged += this.notifyCollectionChanged_CollectionChanged;
            }
        }

        protected override void OnDisposing()
        {
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged -= this.notifyCollectionChanged_CollectionChanged;
            }
            this.DisposeCache();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// With an ICollection source this is the source count, which ignores the query. Otherwise
        /// it enumerates this collection, building the cache if needed.
        /// </summary>
        public int Count
        {
            get 
            {
                if (this.collection != null)
	            {
                    return this.collection.Count;
	            }
                return this.Cast<object>().Count();
            }
        }

        public ICommand CommandAdd
        {
            get 
            {
                // The command is created once per store name. It does nothing when the source has
                // no add-new support.
                return this.Store.GetCommand(() => this.CommandAdd, () =>
                {
                    if (this.addNewSupportingCollection != null)
                    {
                        this.addNewSupportingCollection.AddNew();
                    }
                });
            }
        }

        /// <summary>
        /// Cache keys are the queried source items, so duplicate or null items in the query result
        /// make ToDictionary throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (this.cache == null)
            {
                IEnumerable<object> converted = this.query(this.enumerable).Cast<object>();
                this.cache = converted.ToDictionary(item => item, item => this.Create(item));
                this.cacheList = new List<object>(this.cache.Values);
            }

            return this.cacheList.GetEnumerator();
        }

        private void notifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs eCollection)
        {
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

            // Removing one cached item disposes its view model, and a Remove event carrying that
            // view model replaces the default Reset.
            if (eCollection.Action == NotifyCollectionChangedAction.Remove && eCollection.OldItems.Count == 1)
            {
                if (this.cache != null && this.cache.ContainsKey(eCollection.OldItems[0]))
                {
                    object item = this.cache[eCollection.OldItems[0]];
                    item.As<IDisposable>(disp => disp.Dispose());
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item);
                    this.cache.Remove(eCollection.OldItems[0]);
                    this.cacheList.Remove(item);
                }
            }

            if (eCollection.Action == NotifyCollectionChangedAction.Add && eCollection.NewItems.Count == 1)
            {
                if (this.cache != null)
                {
                    List<object> queried = this.query(this.enumerable).Cast<object>().ToList();
                    int index = queried.IndexOf(eCollection.NewItems[0]);
                    // Forwarded only if the cache exists, the rerun query contains the new item
                    // and has exactly one more entry than the cache list. Example: a cache of 3
                    // and a query of 4 with the item at index 1 inserts there and raises Add at
                    // index 1. An item filtered out gives index -1 and falls to Reset.
                    if (index >= 0 && queried.Count == this.cacheList.Count + 1)
                    {
                        object item = this.Create(eCollection.NewItems[0]);
                        e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
                        this.cache.Add(eCollection.NewItems[0], item);
                        this.cacheList.Insert(index, item);
                    }
                }
            }

            // Every change not handled above is a Reset, and the cache is disposed before
            // listeners re-enumerate.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.DisposeCache();
            }

            this.OnCollectionChanged(e);

            this.RaisePropertyChanged(() => this.Count);
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Disposes only the view models that implement IDisposable. Clearing both fields marks the
        /// cache as not built.
        /// </summary>
        private void DisposeCache()
        {
            if (this.cache != null)
            {
                foreach (IDisposable viewModel in this.cacheList.OfType<IDisposable>())
                {
                    viewModel.Dispose();
                }
            }

            this.cache = null;
            this.cacheList = null;
        }

        private readonly IEnumerable enumerable;
        private readonly ICollection collection;
        private readonly INotifyCollectionChanged notifyCollectionChanged;
        private readonly IAddNewSupportingCollection addNewSupportingCollection;
        private readonly Func<IEnumerable, IEnumerable> query;
        private List<object> cacheList;
        private IDictionary<object, object> cache;
    }
}
