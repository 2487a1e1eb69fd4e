/*
 * A collection that raises events carrying the item and its position when items are added or
 * removed, and a separate event before it is cleared. Each public mutator calls the base operation
 * and then the matching protected raiser, which invokes the event only when a handler is attached.
 */
using System.Collections.ObjectModel;

namespace Meltavex.Applications.PacsViewer.AppCore
{
	/// <summary>
	/// This is like "ObservableCollection" except that the event handlers provide the index at which an object was inserted
	/// </summary>
	public class CollectionEx<T> : Collection<T>
	{
        #region event handlers
        public event CollectionEventHandler ItemAdded;
		public event CollectionEventHandler ItemRemoved;
        public event CollectionClearEventHandler CollectionClear;
        #endregion

        #region overrides
        public void Add(T item)
		{
			base.Add(item);
			// After the base append the new item sits at Count - 1, so a collection going from 2
			// to 3 items reports index 2.
			this.OnItemAdded(item, (uint)(this.Count - 1));
        }
		public void Insert(int index, T item)
		{
			base.Insert(index, item);
			this.OnItemAdded(item, (uint)index);
		}
		public bool Remove(T item)
		{
			// The index is read before removal because it no longer exists afterwards; an absent
			// item yields -1, but the event fires only when the base removal succeeded, so that
			// wrapped value is never passed on.
			uint index = (uint)this.IndexOf(item);
			bool returnValue = base.Remove(item);
			if (returnValue)
			{
				this.OnItemRemoved(item, index);
			}
			return returnValue;
		}
		public void RemoveAt(int index)
		{
			// The item is captured first so the removal event can still report what was at that
			// position.
			T item = this[index];
			base.RemoveAt(index);
			this.OnItemRemoved(item, (uint)index);
		}
		public void Clear()
		{
            // Raised before the base clear, so handlers can still read the contents being
            // discarded.
            OnCollectionClear();
            base.Clear();
		}
        #endregion

        #region event Calls
        protected virtual void OnItemAdded(T item, uint index)
		{
			if (this.ItemAdded != null)
			{
				this.ItemAdded(item, index);
			}
		}
		protected virtual void OnItemRemoved(T item, uint index)
		{
			if (this.ItemRemoved != null)
			{
				this.ItemRemoved(item, index);
			}
		}
        protected virtual void OnCollectionClear()
        {
            if(this.CollectionClear != null)
            {
                this.CollectionClear();
            }
        }
        #endregion
    }
}
