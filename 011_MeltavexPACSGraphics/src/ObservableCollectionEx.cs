/*
 * Redeclares CollectionChanged as an override so change notifications go to subscribers of this
 * class's own event, raised under BlockReentrancy.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using Meltavex.PACS.Collections;

namespace Meltavex.PACS.Graphics
{
    /// <summary>A version of Observable collection that raises CollectionChanged through its own overridden event</summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>, IReadOnlyObservableCollection<T>
    {



        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (this.BlockReentrancy())
            {
                // Copying the handler to a local means one removed between the null check and the
                // call can't cause a null invocation.
                var eh = CollectionChanged;
                if (eh != null)
                    eh(this, e);
            }
        }
    }
}
