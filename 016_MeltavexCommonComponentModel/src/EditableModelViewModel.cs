/*
 * Exposes an editable model to a view: it mirrors the model's state flags and offers apply, edit,
 * cancel and save commands whose availability follows those flags. A command runs through
 * CommandViewModel to a private Command subclass, which checks the view model's CanXxx rule and
 * calls OnXxxInternal. That method checks again, performs the step on the model, refreshes all
 * four commands and raises an editing-state event. CreateEditableCopy links a cloned view model
 * back to its origin through that event. The origin takes the clone's model on apply or save and
 * drops the link on save or cancel.
 */
namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.ComponentModel;
	using System.Threading;

	/// <summary>
	/// Carries which of the four edit steps just happened to handlers registered through
	/// RegisterEditingStateChange.
	/// </summary>
	public sealed class EditingStateChangeEventArgs : EventArgs
	{
		private EditingStateChange _editingState;

		public EditingStateChangeEventArgs(EditingStateChange editingState)
		{
			this.EditingState = editingState;		
		}

		public EditingStateChange EditingState
		{
			get
			{
				return this._editingState;
			}

			private set
			{
				this._editingState = value;
			}
		}

		public enum EditingStateChange
		{
			ApplyEdit,
			BeginEdit,
			CancelEdit,
			EndEdit
		}
	}


	public abstract class EditableModelViewModel<T, KEY_TYPE> : ViewModel<T>
		where T : EditableModel<KEY_TYPE>
	{
		private CommandViewModel _commandApplyEdit;
		private CommandViewModel _commandBeginEdit;
		private CommandViewModel _commandCancelEdit;
		private CommandViewModel _commandEndEdit;

		private EventHandler<EditingStateChangeEventArgs> _handlerEditingStateChange;


		#region Standard ctors

		public EditableModelViewModel()
		{ }

		public EditableModelViewModel(T model)
			: base(model)
		{ }

		#endregion

		public abstract EditableModelViewModel<T, KEY_TYPE> Clone();

		#region Model read-only properties

		/// <summary>
		/// These read straight through to the model; their change notifications come from
		/// OnModelPropertyChanged.
		/// </summary>
		public bool IsDirty
		{
			get { return this.Model.IsDirty; }
		}

		public bool IsEditing
		{
			get { return this.Model.IsEditing; }
		}

		public bool IsNew
		{
			get { return this.Model.IsNew; }
		}

		public virtual bool IsValid
		{
			get { return this.Model.IsValid; }
		}

		#endregion

		#region Command properties

		/// <summary>
		/// Each command is built on first access and then reused; UpdateCommands touches all four,
		/// so setting Model creates them all.
		/// </summary>
		public CommandViewModel ApplyEditCommand
		{
			get
			{
				if (this._commandApplyEdit == null)
				{
					this._commandApplyEdit = new CommandViewModel(new CommandApplyEdit(this));
					this._commandApplyEdit.Name = "Apply";
					this._commandApplyEdit.Description = "Apply pending changes";
				}

				return this._commandApplyEdit;
			}
		}


		public CommandViewModel BeginEditCommand
		{
			get
			{
				if (this._commandBeginEdit == null)
				{
					this._commandBeginEdit = new CommandViewModel(new CommandBeginEdit(this));
					this._commandBeginEdit.Name = "Edit";
					this._commandBeginEdit.Description = "Edit the current item.";
				}
				return this._commandBeginEdit;
			}
		}


		public CommandViewModel CancelEditCommand
		{
			get
			{
				if (this._commandCancelEdit == null)
				{
					this._commandCancelEdit = new CommandViewModel(new CommandCancelEdit(this));
					this._commandCancelEdit.Name = "Cancel";
					this._commandCancelEdit.Description = "Cancel editing and restore original values.";
				}

				return this._commandCancelEdit;
			}
		}


		public CommandViewModel EndEditCommand
		{
			get
			{
				if (this._commandEndEdit == null)
				{
					this._commandEndEdit = new CommandViewModel(new CommandEndEdit(this));
					this._commandEndEdit.Name = "Save";
					this._commandEndEdit.Description = "Save current changes.";
				}

				return this._commandEndEdit;
			}
		}

		#endregion

		public override T Model
		{
			get
			{
				return base.Model;
			}

			// Moving the PropertyChanged subscription from the old model to the new one keeps a
			// replaced model's notifications from reaching this view model. OnModelChanging sees
			// the old model and OnModelChanged the new one before the commands are refreshed.
			protected set
			{
				this.OnModelChanging(this.Model);


				if (this.Model != null)
				{
					this.Model.PropertyChanged -= OnModelPropertyChanged;
				}

				base.Model = (value);

				if (this.Model != null)
				{
					this.Model.PropertyChanged += OnModelPropertyChanged;
				}

				this.OnModelChanged(this.Model);
				UpdateCommands();
			}
		}

		public EditableModelViewModel<T, KEY_TYPE> CreateEditableCopy()
		{
			// The view edits the returned copy; this view model listens to it and takes over its
			// model when the copy applies or saves.
			EditableModelViewModel<T, KEY_TYPE> vm = Clone();
			vm.RegisterEditingStateChange(OnModelEditStateChange);
			return vm;
		}

		/// <summary>
		/// Uses the same compare-and-swap loop as the event accessors, so concurrent registration
		/// cannot lose a handler.
		/// </summary>
		private void RegisterEditingStateChange(EventHandler<EditingStateChangeEventArgs> handler)
		{ 
			EventHandler<EditingStateChangeEventArgs> comparand;
			EventHandler<EditingStateChangeEventArgs> originalValue = this._handlerEditingStateChange;
			do
			{
				comparand = originalValue;
				EventHandler<EditingStateChangeEventArgs> handlerToUse =
					(EventHandler<EditingStateChangeEventArgs> )Delegate.Combine(comparand, handler);
				originalValue = Interlocked.CompareExchange(ref this._handlerEditingStateChange, handlerToUse, comparand);
			}
			while (originalValue != comparand);
		}

		private void UnregisterEditingStateChange(EventHandler<EditingStateChangeEventArgs> handler)
		{
			EventHandler<EditingStateChangeEventArgs> comparand;
			EventHandler<EditingStateChangeEventArgs> originalValue = this._handlerEditingStateChange;
			do
			{
				comparand = originalValue;
				EventHandler<EditingStateChangeEventArgs> handlerToUse =
					(EventHandler<EditingStateChangeEventArgs>)Delegate.Remove(comparand, handler);
				originalValue = Interlocked.CompareExchange(ref this._handlerEditingStateChange, handlerToUse, comparand);
			}
			while (originalValue != comparand);
		}


		#region Generic editing / editing events / etc

		protected virtual void OnApplyEdit()
		{
			// The step runs on the model first; if the model throws, commands are not refreshed
			// and no editing-state event is raised.
			this.Model.ApplyEdit();
			UpdateCommands();
			OnEditingStateChange(EditingStateChangeEventArgs.EditingStateChange.ApplyEdit);
		}

		protected virtual void OnBeginEdit()
		{
			this.Model.BeginEdit();
			UpdateCommands();
			OnEditingStateChange(EditingStateChangeEventArgs.EditingStateChange.BeginEdit);
		}

		protected virtual void OnCancelEdit()
		{
			this.Model.CancelEdit();
			UpdateCommands();
			OnEditingStateChange(EditingStateChangeEventArgs.EditingStateChange.CancelEdit);
		}

		protected virtual void OnEndEdit()
		{
			this.Model.EndEdit();
			UpdateCommands();
			OnEditingStateChange(EditingStateChangeEventArgs.EditingStateChange.EndEdit);
		}

		protected virtual void OnEditingStateChange(
			EditingStateChangeEventArgs.EditingStateChange state)
		{
			DispatchEvent(
				this._handlerEditingStateChange,
				new EditingStateChangeEventArgs(state));
		}

		/// <summary>
		/// Apply keeps the link, so later applies and a final save are still received; save and
		/// cancel remove it, and begin is ignored. The model's Clone result comes from
		/// CreateInstance and must be a T for the cast to succeed.
		/// </summary>
		private void OnModelEditStateChange(object sender, EditingStateChangeEventArgs e)
		{
			var source = sender as EditableModelViewModel<T, KEY_TYPE>;
			
			switch (e.EditingState)
			{
				case EditingStateChangeEventArgs.EditingStateChange.ApplyEdit:
					// Assigning through Model moves the property subscription to the new model and
					// refreshes the commands.
					this.Model = (T)  source.Model.Clone();
					break;

				case EditingStateChangeEventArgs.EditingStateChange.BeginEdit:
					break;

				case EditingStateChangeEventArgs.EditingStateChange.EndEdit:
					this.Model = (T) source.Model.Clone();

					// Clear the state change because we've accepted it.
					source.UnregisterEditingStateChange(OnModelEditStateChange);
					break;

				case EditingStateChangeEventArgs.EditingStateChange.CancelEdit:
					source.UnregisterEditingStateChange(OnModelEditStateChange);
					break;
			}
		}
		#endregion

		protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the four state flags are forwarded, under the same name, and each also
			// refreshes the commands; other model properties are ignored here.
			if (!this.IsDisposing)
			{
				bool updateCommand = false;

				if (string.Equals(e.PropertyName, "IsDirty", StringComparison.CurrentCulture) ||
					string.Equals(e.PropertyName, "IsEditing", StringComparison.CurrentCulture) ||
					string.Equals(e.PropertyName, "IsNew", StringComparison.CurrentCulture) ||
					string.Equals(e.PropertyName, "IsValid", StringComparison.CurrentCulture))
				{
					updateCommand = true;
					OnPropertyChanged(e.PropertyName);
				}

				if (updateCommand)
				{
					UpdateCommands();
				} 
			}
		}

		#region Commands

		/// <summary>
		/// Each nested command only forwards. Its availability is the parent's CanXxx rule,
		/// execution goes to the parent's OnXxxInternal, and UpdateState lets the parent raise
		/// CanExecuteChanged, which Command keeps protected.
		/// </summary>
		private class CommandApplyEdit : Command
		{
			private EditableModelViewModel<T, KEY_TYPE> _parent;

			public CommandApplyEdit(EditableModelViewModel<T, KEY_TYPE> parent)
			{
				this._parent = parent;
			}

			public void UpdateState()
			{
				this.RaiseCanExecuteChanged();
			}

			protected override bool OnCanExecute(object state)
			{
				return this._parent.CanApplyEdit(state);
			}

			protected override void OnExecute(object state)
			{
				this._parent.OnApplyEditInternal(state);
			}
		}

		private class CommandBeginEdit : Command
		{
			private EditableModelViewModel<T, KEY_TYPE> _parent;

			public CommandBeginEdit(EditableModelViewModel<T, KEY_TYPE> parent)
			{
				this._parent = parent;
			}

			public void UpdateState()
			{
				this.RaiseCanExecuteChanged();
			}

			protected override bool OnCanExecute(object state)
			{
				return this._parent.CanBeginEdit(state);
			}

			protected override void OnExecute(object state)
			{
				this._parent.OnBeginEditInternal(state);
			}
		}

		private class CommandCancelEdit : Command
		{
			private EditableModelViewModel<T, KEY_TYPE> _parent;

			public CommandCancelEdit(EditableModelViewModel<T, KEY_TYPE> parent)
			{
				this._parent = parent;
			}

			public void UpdateState()
			{
				this.RaiseCanExecuteChanged();
			}

			protected override bool OnCanExecute(object state)
			{
				return this._parent.CanCancelEdit(state);
			}

			protected override void OnExecute(object state)
			{
				this._parent.OnCancelEditInternal(state);
			}
		}

		private class CommandEndEdit : Command
		{
			private EditableModelViewModel<T, KEY_TYPE> _parent;

			public CommandEndEdit(EditableModelViewModel<T, KEY_TYPE> parent)
			{
				this._parent = parent;
			}

			public void UpdateState()
			{
				this.RaiseCanExecuteChanged();
			}

			protected override bool OnCanExecute(object state)
			{
				return this._parent.CanEndEdit(state);
			}

			protected override void OnExecute(object state)
			{
				this._parent.OnEndEditInternal(state);
			}
		}
		#endregion Commands

		#region Command Logic

		/// <summary>
		/// Apply and save need an edit in progress and a valid model, edit needs no edit in
		/// progress, and cancel needs only an edit. For example, while editing an invalid model
		/// only cancel is available.
		/// </summary>
		protected virtual bool CanApplyEdit(object state)
		{
			return this.IsEditing && this.IsValid;
		}

		protected virtual bool CanBeginEdit(object state)
		{
			return !this.IsEditing;
		}

		protected virtual bool CanCancelEdit(object state)
		{
			return this.IsEditing;
		}

		protected virtual bool CanEndEdit(object state)
		{
			return this.IsEditing && this.IsValid;
		}

		private void OnApplyEditInternal(object state)
		{
			// Repeats the check Command.Execute already made; both throw InvalidOperationException
			// when the rule fails.
			if (!this.CanApplyEdit(state))
			{
				throw new InvalidOperationException("Operation is currently invalid.");
			}
			this.OnApplyEdit();
		}

		protected virtual void OnModelChanging(T model)
		{
		}

		protected virtual void OnModelChanged(T model)
		{

		}

		private void OnBeginEditInternal(object state)
		{
			if (!this.CanBeginEdit(state))
			{
				throw new InvalidOperationException("Operation is currently invalid.");
			}

			this.OnBeginEdit();
		}

		private void OnCancelEditInternal(object state)
		{
			if (!this.CanCancelEdit(state))
			{
				throw new InvalidOperationException("Operation is currently invalid.");
			}
			this.OnCancelEdit();
		}

		private void OnEndEditInternal(object state)
		{
			if (!this.CanEndEdit(state))
			{
				throw new InvalidOperationException("Operation is currently invalid.");
			}
			this.OnEndEdit();
		}

		private void UpdateCommands()
		{
			// Raises CanExecuteChanged on each command and is skipped while disposing. The casts
			// depend on the command properties holding the private command types created above.
			if (!this.IsDisposing)
			{
				((CommandApplyEdit)this.ApplyEditCommand.Model).UpdateState();
				((CommandBeginEdit)this.BeginEditCommand.Model).UpdateState();
				((CommandCancelEdit)this.CancelEditCommand.Model).UpdateState();
				((CommandEndEdit)this.EndEditCommand.Model).UpdateState();
			}
		}
		#endregion
	}
}
