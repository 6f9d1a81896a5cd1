using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System
{
    /// <summary>
    /// Eine <see cref="ObservableCollection{T}"/>, deren Reihenfolge vom Besitzer bestimmt wird.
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
    }
}
