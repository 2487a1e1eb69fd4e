/*
 * Keeps a List<T> guarded by one private lock. Each change is made inside the lock, where the
 * index and the old or removed item needed for the event are also read. The matching
 * NotifyCollectionChangedEventArgs is built and passed to Model.DispatchEvent only after the lock
 * is left. Reads take the same lock, and enumeration hands out an array copied under it.
 */
namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;

	/// <summary>
	/// A list that any thread may change. Every call takes the list's lock; CollectionChanged is
	/// raised after the lock is released and reaches each listener on the thread it belongs to, so
	/// a bound control or collection view is told on its own thread. Enumeration walks a copy taken
	/// under the lock.
	/// </summary>
	public class ThreadSafeObservableCollection<T> : Model, IObservableList<T>
	{
		private readonly List<T> _items = new List<T>();
		/// <summary>
		/// Private, so no outside code can hold it, and listeners never run while it is held.
		/// </summary>
		private readonly object _sync = new object();

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public ThreadSafeObservableCollection()
		{
		}

		public int Count
		{
			get
			{
				lock (this._sync)
				{
					return this._items.Count;
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public T this[int index]
		{
			get
			{
				lock (this._sync)
				{
					return this._items[index];
				}
			}

			set
			{
				T oldItem;
				lock (this._sync)
				{
					// Read under the same lock as the write, so the Replace event names the item
					// actually overwritten.
					oldItem = this._items[index];
					this._items[index] = value;
				}

				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
			}
		}

		public void Add(T item)
		{
			int index;
			lock (this._sync)
			{
				// The count before the add is the new item's index, e.g. 3 items give an Add event
				// at index 3.
				index = this._items.Count;
				this._items.Add(item);
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		public void Insert(int index, T item)
		{
			lock (this._sync)
			{
				this._items.Insert(index, item);
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		public bool Remove(T item)
		{
			int index;
			lock (this._sync)
			{
				index = this._items.IndexOf(item);
				// An item not in the list changes nothing and raises no event. Only the first
				// equal item is removed, so for [a, b, a] Remove(a) reports index 0.
				if (index < 0)
				{
					return false;
				}

				this._items.RemoveAt(index);
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			return true;
		}

		public void RemoveAt(int index)
		{
			T item;
			lock (this._sync)
			{
				item = this._items[index];
				this._items.RemoveAt(index);
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		public void Clear()
		{
			lock (this._sync)
			{
				this._items.Clear();
			}

			// Reset carries no items, and it is raised even when the list was already empty.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public bool Contains(T item)
		{
			lock (this._sync)
			{
				return this._items.Contains(item);
			}
		}

		public int IndexOf(T item)
		{
			lock (this._sync)
			{
				return this._items.IndexOf(item);
			}
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			lock (this._sync)
			{
				this._items.CopyTo(array, arrayIndex);
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			T[] copy;
			lock (this._sync)
			{
				// Enumerating the copy neither sees later changes nor fails when another thread
				// changes the list meanwhile.
				copy = this._items.ToArray();
			}

			return ((IEnumerable<T>)copy).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			DispatchEvent(this.CollectionChanged, e);
		}
	}
}
