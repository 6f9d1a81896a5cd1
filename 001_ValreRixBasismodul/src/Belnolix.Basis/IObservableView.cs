using System.Collections;
using System.Collections.Specialized;
using RenriNex.Entities;

namespace System
{
    /// <summary>
    /// Eine gefilterte/sortierte Sicht auf eine Collection, die deren Änderungen meldet (<see cref="ObservableView"/>).
    /// </summary>
    public interface IObservableView<T> : IOverridableCollection<T>, ICollection, IAddNewSupportingCollection
    {
        new int Count { get; }

        void Override(int? count);

        void Notify(NotifyCollectionChangedEventArgs eCollection);
    }
}
