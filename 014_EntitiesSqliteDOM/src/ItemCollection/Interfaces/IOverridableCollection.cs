using System.Collections.Generic;
using System.Collections.Specialized;

namespace RenriNex.Entities
{
    /// <summary>
    /// A collection whose content can be replaced by an already loaded one (so that it is not loaded again).
    /// </summary>
    public interface IOverridableCollection<T> : ICollection<T>, INotifyCollectionChanged
    {
        void Override(IEnumerable<T> items);
    }
}
