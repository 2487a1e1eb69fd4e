/*
 * Defines the edit lifecycle shared by editable models: a new object is loaded once by key, then
 * edited through begin, apply, cancel and end steps whose persistence and backup work goes to
 * abstract hooks. Public edit methods refuse to run on child objects. The internal variants check
 * the editing state and validity, then call the virtual OnXxx steps, which a collection overrides
 * to cascade to its items. IsLoading suppresses MarkAsDirty, so data written during load or cancel
 * does not make the object dirty.
 */
namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.Diagnostics;

	public abstract class EditableModel<KEY_TYPE> : Model
	{
		private bool _isInstanceDataTrackingEnabled;
		private bool _isBackingUpData = false;
		private bool _isChild = false;
		private bool _isDirty = false;
		private bool _isEditing = false;
		private bool _isLoading = false;
		private bool _isNew = true;

		public EditableModel()
		{
			// The backing field already starts true, so this raises no change; tracking is
			// switched on explicitly because its field defaults to false.
			this.IsNew = true;
			this.IsChild = false;
			this.IsInstanceDataTrackingEnabled = true;
		}

		#region Read/Write properties

		internal bool IsInstanceDataTrackingEnabled
		{
			get
			{
				return this._isInstanceDataTrackingEnabled;
			}

			set
			{
				this._isInstanceDataTrackingEnabled = value;
			}
		}

		internal virtual bool IsBackingUpData
		{
			get
			{
				return this._isBackingUpData;
			}

			set
			{
				if (this._isBackingUpData != value)
				{
					this._isBackingUpData = value;
				}
			}
		}

		internal virtual bool IsChild
		{
			get
			{
				return this._isChild;
			}

			set
			{
				this._isChild = value;
			}
		}

		#endregion

		#region Read-only properties

		/// <summary>
		/// Changes only through the edit steps in this class, and raises PropertyChanged only when
		/// the value actually flips.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return this._isDirty;
			}

			private set
			{
				if (value != this._isDirty)
				{
					this._isDirty = value;
					this.OnPropertyChanged("IsDirty");
				}
			}
		}

		public bool IsEditing
		{
			get
			{
				return this._isEditing;
			}

			private set
			{
				if (value != this._isEditing)
				{
					this._isEditing = value;
					this.OnPropertyChanged("IsEditing");
				}
			}
		}

		public virtual bool IsLoading
		{
			get
			{
				return this._isLoading;
			}

			set
			{
				if (value != this._isLoading)
				{
					this._isLoading = value;
					this.OnPropertyChanged("IsLoading");
				}
			}
		}

		public bool IsNew
		{
			get
			{
				return this._isNew;
			}

			private set
			{
				if (value != this._isNew)
				{
					this._isNew = value;
					this.OnPropertyChanged("IsNew");
				}
			}
		}

		public abstract bool IsValid { get; }

		#endregion

		#region Common command methods

		/// <summary>
		/// The four public edit methods share this guard: child objects must be edited through
		/// their parent, which calls the internal variant directly.
		/// </summary>
		public void ApplyEdit()
		{
			if (this.IsChild)
			{
				throw new InvalidOperationException("Command is unavailable for child objects.");
			}
			this.ApplyEditInternal();
		}

		internal void ApplyEditInternal()
		{
			if (!this.IsEditing)
			{
				throw new InvalidOperationException("Can not apply editing changes to an object that is not being edited.");
			}

			if (!this.IsValid)
			{
				throw new InvalidOperationException("Can not save the object because it is in an invalid state.");
			}

			OnApplyEdit();
		}

		public void BeginEdit()
		{
			if (this.IsChild)
			{
				throw new InvalidOperationException("Command is unavailable for child objects.");
			}
			this.BeginEditInternal();
		}

		internal void BeginEditInternal()
		{
			if (this.IsEditing)
			{
				throw new InvalidOperationException("Already editing");
			}

			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (this.IsChild)
			{
				throw new InvalidOperationException("Command is unavailable for child objects.");
			}
			this.CancelEditInternal();
		}

		internal void CancelEditInternal()
		{
			if (!this.IsEditing)
			{
				throw new InvalidOperationException("Can not cancel editing on an object that is not being edited.");
			}

			// Restoring runs with IsLoading set, so any MarkAsDirty calls made while the backup is
			// restored leave IsDirty false.
			this.IsLoading = true;
			OnCancelEdit();
			this.IsLoading = false;
		}

		public void EndEdit()
		{
			if (this.IsChild)
			{
				throw new InvalidOperationException("Command is unavailable for child objects.");
			}
			this.EndEditInternal();
		}

		internal void EndEditInternal()
		{
			if (!this.IsEditing)
			{
				throw new InvalidOperationException("Can not cancel editing on an object that is not being edited.");
			}

			if (!this.IsValid)
			{
				throw new InvalidOperationException("Can not save the object because it is in an invalid state.");
			}

			this.OnEndEdit();
		}

		public virtual object Clone()
		{
			var clone = this.CreateInstance();
			// Only IsNew is copied onto the instance from CreateInstance; any other data must be
			// copied by CreateInstance or an override.
			clone.IsNew = this.IsNew;
			return clone;
		}

		public void Load(KEY_TYPE key)
		{
			// A model can be loaded once: IsNew is cleared after OnLoad, so a second Load throws.
			if (!this.IsNew)
			{
				throw new InvalidOperationException("Object has already been initialized.");
			}

			this.IsLoading = true;
			this.OnLoad(key);
			this.IsLoading = false;
			this.IsNew = false;
		}

		#endregion

		#region Editable node overrides

		protected virtual void OnApplyEdit()
		{
			// Applying saves but stays in edit mode. The old backup is replaced by a fresh one of
			// the saved values, so a later cancel returns to the applied state rather than the
			// state before editing began.
			Save();

			if (IsInstanceDataTrackingEnabled)
			{
				OnDeleteBackupData();
				this.IsBackingUpData = true;
				this.OnBackupInstanceData();
				this.IsBackingUpData = false;
			}

			this.IsDirty = false;
			this.IsNew = false;
		}

		protected virtual void OnBeginEdit()
		{
			if (IsInstanceDataTrackingEnabled)
			{
				this.OnBackupInstanceData();
			}

			this.IsEditing = true;
		}

		protected virtual void OnCancelEdit()
		{
			// IsEditing and IsDirty are cleared before the backup is restored, and the backup is
			// then discarded.
			this.IsEditing = false;
			this.IsDirty = false;

			if (IsInstanceDataTrackingEnabled)
			{
				this.OnRestoreInstanceData();
				this.OnDeleteBackupData();
			}
		}

		protected virtual void OnEndEdit()
		{
			// Ending saves, leaves edit mode and discards the backup without taking a new one.
			Save();
			this.IsEditing = false;
			this.IsDirty = false;
			this.IsNew = false;

			if (IsInstanceDataTrackingEnabled)
			{
				OnDeleteBackupData();
			}
		}

		#endregion

		protected virtual void MarkAsDirty()
		{
			if( !this.IsLoading )
			{
				this.IsDirty = true;
			}
		}

		private void Save()
		{
			this.OnSave();
		}

		#region Abstract methods

		protected abstract void OnBackupInstanceData();
		protected abstract void OnDeleteBackupData();
		protected abstract void OnRestoreInstanceData();
		protected abstract void OnLoad(KEY_TYPE key);
		protected abstract void OnSave();
		protected abstract EditableModel<KEY_TYPE> CreateInstance();

		#endregion

		/// <summary>
		/// The Conditional attribute removes calls to this method from builds without DEBUG, so the
		/// check runs only in DEBUG builds. Loading also passes the check, because load writes
		/// happen outside edit mode.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		protected virtual void VerifyEditMode()
		{
			if( !this.IsEditing && !IsLoading)
			{
				throw new InvalidOperationException("Must be in edit mode to perform this operation.");
			}
		}

		[Conditional("DEBUG")]
		public virtual void Dump()
		{
			Trace.WriteLine(string.Format( "********* Debug Dump: {0} ***********", GetType().Name));
			Trace.WriteLine(string.Format("\tIsDirty: {0}", this.IsDirty.ToString()));
			Trace.WriteLine(string.Format("\tIsEditing: {0}", this.IsEditing.ToString()));
			Trace.WriteLine(string.Format("\tIsLoading: {0}", this.IsLoading.ToString()));
			Trace.WriteLine(string.Format("\tIsNew: {0}", this.IsNew.ToString()));
			Trace.WriteLine(string.Format("\tIsChild: {0}", this.IsChild.ToString()));
			Trace.WriteLine(string.Format("\tDisableInstanceDataTracking: {0}", this.IsInstanceDataTrackingEnabled.ToString()));
		}
	}
}
