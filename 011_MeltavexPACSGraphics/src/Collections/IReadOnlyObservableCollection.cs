using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Meltavex.PACS.Collections
{
    /// <summary>
    /// A collection that can be read and watched but not changed through this view.
    /// </summary>
    public interface IReadOnlyObservableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
