using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace System
{
    /// <summary>
    /// ObservableCollection, die sich an Ort und Stelle sortieren lässt (meldet dabei Move)
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            var sorted = direction == ListSortDirection.Ascending ? this.OrderBy(keySelector).ToList() : this.OrderByDescending(keySelector).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                var index = this.IndexOf(sorted[i]);
                if (index != i)
                {
                    this.Move(index, i);
                }
            }
        }
    }
}
