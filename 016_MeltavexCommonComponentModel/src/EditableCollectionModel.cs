/*
 * Builds an editable model that owns a list of editable child models and keeps their state in step
 * with its own. Every add or remove goes through InitializeItem or DeinitializeItem and then
 * raises CollectionChanged, which also marks the collection dirty; a child reporting IsDirty true
 * marks it dirty as well. Begin, apply, cancel and end edit cascade to each child through their
 * internal methods. Loading, backup and child flags are pushed down to the children when they
 * change.
 */
namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Threading;
	using System.Windows;

	using Meltavex.Common.ComponentModel;


	public abstract class EditableCollectionModel<ITEM_TYPE, ITEM_TYPE_KEY, KEY_TYPE> : 
		EditableModel<KEY_TYPE>,
		INotifyCollectionChanged
		where ITEM_TYPE : EditableModel<ITEM_TYPE_KEY>
	{
		private bool _isChildMonitoringEnabled = false;

		private NotifyCollectionChangedEventHandler _handlerNotifyCollectionChanged;


		protected EditableCollectionModel()
		{
		}

		protected abstract IList<ITEM_TYPE> InternalItems { get; }

		internal override bool IsBackingUpData
		{
			get
			{
				return base.IsBackingUpData;
			}

			set
			{
				base.IsBackingUpData = value;

				foreach (ITEM_TYPE childItem in this.Items)
				{
					childItem.IsBackingUpData = value;
				}
			}
		}

		internal override bool IsChild
		{
			get
			{
				return base.IsChild;
			}

			set
			{
				if (base.IsChild != value)
				{
					// Only the change to true cascades; setting IsChild back to false leaves
					// monitoring and the children's flags as they are.
					if ((base.IsChild = value))
					{
						// Special case:
						// When we get a parent, we force the child monitoring to be on
						// otherwise, this has the ramification that our children are 
						// children and we are not raising events that we are dirty.
						this.IsChildMonitoringEnabled = true;

						foreach (ITEM_TYPE childItem in this.Items)
						{
							childItem.IsChild = true;
						}
					}
				}
			}
		}


		/// <summary>
		/// On forces each current child's IsChild true, which makes their public edit methods throw
		/// so only this collection's cascades can edit them; off clears it. InitializeItem applies
		/// the same setting to items added later.
		/// </summary>
		public bool IsChildMonitoringEnabled
		{
			get
			{
				return _isChildMonitoringEnabled;
			}

			set
			{
				if (_isChildMonitoringEnabled != value)
				{
					if ((_isChildMonitoringEnabled = value))
					{
						foreach (ITEM_TYPE childItem in this.Items)
						{
							childItem.IsChild = true;
						}
					}
					else
					{
						foreach (ITEM_TYPE childItem in this.Items)
						{
							childItem.IsChild = false;
						}
					}
				}
			}
		}

		public override bool IsLoading
		{
			get
			{
				return base.IsLoading;
			}

			set
			{
				// Children copy the new value, so loading the collection also suppresses
				// MarkAsDirty in every child.
				if (value != base.IsLoading)
				{
					base.IsLoading = value;

					foreach (ITEM_TYPE childItem in this.Items)
					{
						childItem.IsLoading = base.IsLoading;
					}

					OnPropertyChanged("IsLoading");
				}
			}
		}

		public virtual IEnumerable<ITEM_TYPE> Items
		{
			get
			{
				return this.InternalItems;
			}
		}

		public virtual void AddItem( ITEM_TYPE item )
		{
			this.InternalItems.Add(item);
			this.InitializeItem(item);
			// The index is taken after the add: with three items already present, Count becomes 4
			// and the new item is reported at index 3.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, this.InternalItems.Count - 1 ));
		}

		public virtual void AddItemAt( ITEM_TYPE item, uint index )
		{
			this.InternalItems.Insert((int)index, item);
			this.InitializeItem(item);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, (int)index ));
		}

		public virtual void RemoveItem( ITEM_TYPE item )
		{
			// The index is read before removal so the Remove notification carries the item's
			// former position. An item not in the list gives -1, Remove returns false, and nothing
			// is raised or deinitialized.
			int index = this.InternalItems.IndexOf(item);

			if (this.InternalItems.Remove(item))
			{
				// Subscribers are notified before DeinitializeItem runs, so they still see the
				// item with this collection's settings.
				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index ));
				this.DeinitializeItem(item);
			}
		}

		public virtual void RemoveItemAt( uint index )
		{
			ITEM_TYPE itemAtIndex = this.InternalItems[(int)index];
			this.InternalItems.RemoveAt((int)index);
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemAtIndex, (int)index ));
			this.DeinitializeItem(itemAtIndex);
		}

		public virtual void ClearItems()
		{
			// Walking from the end keeps the remaining indices stable: for three items this raises
			// Remove at 2, 1 and 0, then a single Reset.
			for (int i = this.InternalItems.Count - 1; i >= 0; i--)
			{
				this.RemoveItem(this.InternalItems[i]);	
			}

			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		#region INotifyCollectionChanged Members

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler comparand;
				NotifyCollectionChangedEventHandler value2 = this._handlerNotifyCollectionChanged;
				do
				{
					comparand = value2;
					NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._handlerNotifyCollectionChanged, handler, comparand);
				}
				while (value2 != comparand);
			}

			remove
			{
				NotifyCollectionChangedEventHandler comparand;
				NotifyCollectionChangedEventHandler value2 = this._handlerNotifyCollectionChanged;
				do
				{
					comparand = value2;
					NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._handlerNotifyCollectionChanged, handler, comparand);
				}
				while (value2 != comparand);
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// While disposing nothing is raised and the collection is not marked dirty; otherwise
			// each add or remove marks it dirty, which MarkAsDirty ignores while loading.
			if (!this.IsDisposing)
			{
				MarkAsDirty();

				if (this._handlerNotifyCollectionChanged != null)
				{
					this._handlerNotifyCollectionChanged(this, e);
				}
			}
		}

		#endregion

		/// <summary>
		/// When any items in the collection are changed, this
		/// will be called.
		/// </summary>
		protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsDirty changes that leave the child dirty propagate; a child becoming clean
			// does not clear the collection's flag.
			if (string.Equals(e.PropertyName, "IsDirty", StringComparison.CurrentCulture))
			{
				ITEM_TYPE item = (ITEM_TYPE)sender;

				if (item.IsDirty)
				{
					this.MarkAsDirty();
				}
			}
		}


		#region EditableNode Overrides

		protected override void OnApplyEdit()
		{
			foreach (ITEM_TYPE item in this.Items)
			{
				if (item.IsEditing)
				{
					item.ApplyEditInternal();
				}
			}

			base.OnApplyEdit();
		}

		protected override void OnBeginEdit()
		{
			// The base call runs first so the collection is already editing before its children
			// start. Children already editing are skipped, because BeginEditInternal would throw
			// for them.
			base.OnBeginEdit();

			foreach (ITEM_TYPE item in this.Items)
			{
				if (!item.IsEditing)
				{
					item.BeginEditInternal();
				}
			}
		}

		protected override void OnCancelEdit()
		{
			foreach (ITEM_TYPE item in this.Items)
			{
				if (item.IsEditing)
				{
					item.CancelEditInternal();
				}
			}

			base.OnCancelEdit();
		}

		protected override void OnEndEdit()
		{
			foreach (ITEM_TYPE item in this.Items)
			{
				if (item.IsEditing)
				{
					item.EndEditInternal();
				}
			}

			base.OnEndEdit();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// ClearItems runs every child through DeinitializeItem, which removes this
				// collection's property-changed handler from each one.
				this.ClearItems();
			}

			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Tracking is turned off for the child, so its own edit steps skip backup and restore. The
		/// child's edit state is then matched to the collection: started if the collection is
		/// editing, cancelled if it is not. Loading is copied afterwards because CancelEditInternal
		/// sets IsLoading to false on exit.
		/// </summary>
		protected virtual void InitializeItem(ITEM_TYPE t)
		{
			t.IsInstanceDataTrackingEnabled = false;
			t.IsChild = this.IsChildMonitoringEnabled;

			if (this.IsEditing)
			{
				if (!t.IsEditing)
				{
					t.BeginEditInternal();
				}
			}
			else if (t.IsEditing)
			{
				t.CancelEditInternal();
			}

			t.IsLoading = this.IsLoading;

			t.PropertyChanged += this.OnItemPropertyChanged;
		}

		/// <summary>
		/// Reverses InitializeItem so a removed item is a standalone model again: no handler, not a
		/// child, not loading, with tracking back on.
		/// </summary>
		protected virtual void DeinitializeItem(ITEM_TYPE t)
		{
			t.PropertyChanged -= this.OnItemPropertyChanged;
			t.IsChild = false;
			t.IsLoading = false;
			t.IsInstanceDataTrackingEnabled = true;
		}

		public override void Dump()
		{
			Trace.WriteLine(string.Format("\tIsChildMonitoringEnabled: {0}", this.IsChildMonitoringEnabled.ToString()));
			Trace.WriteLine(string.Format("=======Begin Child Dump==========", GetType().Name));
			foreach (var item in this.Items)
			{
				item.Dump();
			}
			Trace.WriteLine(string.Format("=======End Child Dump============", GetType().Name));
		}
	}
}
