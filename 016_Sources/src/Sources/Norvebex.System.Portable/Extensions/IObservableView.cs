using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System
{
    /// <summary>
    /// Sicht auf eine Sammlung über eine Abfrage, die Änderungen der Sammlung meldet
    /// </summary>
    public interface IObservableView<T> : ICollection<T>, ICollection, INotifyCollectionChanged, IAddNewSupportingCollection
    {
        new int Count { get; }

        void Notify(NotifyCollectionChangedEventArgs eCollection);

        void Override(IEnumerable<T> enumerable);
    }
}
