using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// Provides the necessary fields and methods for undo/redo functionality
	/// as well as the UNDO/REDO COMMAND STACK Design Pattern.
	/// </summary>
	public abstract class UndoRedoBase : IUndoRedo, INotifyPropertyChanged
	{
		// These variables are used to check for the undo value, as s a shortcut for
		// not needing to raise a changed event every single time one calls Set
		// Instead, we raise an event only when the underlying value actually changes
		private bool _candoPrevious;
		/// <summary>
		/// Last reported CanUndo/CanRedo, so change notifications fire only on actual change.
		/// </summary>
		private bool _canredoPrevious;

		// Whenever an action has a chance to impact the CanUndo or CanRedo value, we
		// raise this event
		public event EventHandler<UndoRedoArgs> UndoRedoStateChanged;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// whether or not undo can be performed.
		/// </summary>
		public abstract bool CanUndo { get; }

		/// <summary>
		/// whether or not redo can be performed.
		/// </summary>
		public abstract bool CanRedo { get; }

		/// <summary>
		/// Undoes an action.
		/// </summary>
		public abstract void Undo();

		/// <summary>
		/// Redoes an action.
		/// </summary>
		public abstract void Redo();

		/// <summary>
		/// Stores the current state of the undo/redo stack and uses the current state until Commit/Rollback is called
		/// </summary>
		public abstract void BeginTransaction();

		/// <summary>
		/// Rolls back the state of the undo/redo stack to the last BeginTransaction call
		/// </summary>
		public abstract void RollbackTransaction();

		/// <summary>
		/// Commits the current elements in the stack to the last committed/rolled-back state and clears any redos.
		/// </summary>
		public abstract void CommitTransaction();

		/// <summary>
		/// Used by subclasses to notify us that we have changed, and we should propogate this information
		/// </summary>
		/// <param name="action">Indicates the action that caused the undo/redo stack to change</param>
		protected virtual void OnUndoRedoStateChanged( UndoRedoActionState action )
		{
			if( UndoRedoStateChanged != null ) {
				UndoRedoStateChanged(this, new UndoRedoArgs(action));
			}

			// Every stack change reports Value as changed, even when the top value is equal.
			OnPropertyChanged("Value");
			CheckCans();
		}

		/// <summary>
		/// Utility function to fire event when property Changed
		/// </summary>
		/// <param name="propertyName"></param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Allows us to know if something candoPrevious has changed.
		/// </summary>
		protected void CheckCans()
		{
			if (_candoPrevious != CanUndo) { _candoPrevious = CanUndo; OnPropertyChanged("CanUndo"); }

			if (_canredoPrevious != CanRedo) { _canredoPrevious = CanRedo; OnPropertyChanged("CanRedo"); }
		}
	}

	/// <summary>
	/// Allows for storage/ownership of one value, particularly when the value is a simple type,
	/// such as an int, float, color, etc. Can also be used for more complex values as well.
	/// Provides undo/redo capability on the value.
	/// </summary>
	/// <typeparam name="T">type of value to store</typeparam>
	public class UndoRedoValue<T> : UndoRedoBase
	{
		/// <summary>
		/// The current value is the top of _undo; undone values move onto _redo.
		/// </summary>
		protected Stack<T> _undo = new Stack<T>();
		protected Stack<T> _redo = new Stack<T>();
		/// <summary>
		/// Each transaction records the undo and redo counts at Begin; undo and redo cannot go
		/// below those counts while it is open.
		/// </summary>
		protected Stack<Tuple<int, int>> _transactions = new Stack<Tuple<int, int>>();

		public T Value
		{
			get
			{
				if (_undo.Count > 0) { return _undo.Peek(); }

				// With nothing stored, Value is default(T).
				return default(T);
			}
			set
			{
				// Any set operation clears any redos.
				ClearRedo();

				// Insert the new set value
				_undo.Push(value);

				// We have to report it
				OnUndoRedoStateChanged(UndoRedoActionState.New);
			}
		}

		/// <summary>
		/// Returns the current undo stack count, taking into account whether or not we are within a transaction
		/// </summary>
		private int GetUndoCount() { return _transactions.Count == 0 ? 0 : _transactions.Peek().Item1; }

		/// <summary>
		/// Returns the current redo stack count, taking into account whether or not we are within a transaction
		/// </summary>
		private int GetRedoCount() { return _transactions.Count == 0 ? 0 : _transactions.Peek().Item2; }

		/// <summary>
		/// whether or not undo can be performed.
		/// </summary>
		public override bool CanUndo
		{
			get { return _undo.Count > GetUndoCount(); }
		}

		/// <summary>
		/// whether or not redo can be performed.
		/// </summary>
		public override bool CanRedo
		{
			get { return _redo.Count > GetRedoCount(); }
		}

		/// <summary>
		/// Performs undo
		/// </summary>
		public override void Undo()
		{
			if (CanUndo)
			{
				_redo.Push(_undo.Pop());
				OnUndoRedoStateChanged(UndoRedoActionState.Undo);
				CheckCans();
			}
		}

		/// <summary>
		/// Performs redo
		/// </summary>
		public override void Redo()
		{
			if (CanRedo)
			{
				_undo.Push(_redo.Pop());
				OnUndoRedoStateChanged(UndoRedoActionState.Redo);
				CheckCans();
			}
		}

		/// <summary>
		/// Clears undo and redo history
		/// </summary>
		public void Clear()
		{
			ClearRedo();
			ClearUndo();
		}

		/// <summary>
		/// Clears undo history
		/// </summary>
		public void ClearUndo()
		{
			var reportAfter = CanUndo;

			// Pops only down to the transaction's floor, keeping entries from before the
			// transaction.
			while (CanUndo)
			{
				_undo.Pop();
			}

			if (reportAfter)
			{
				OnUndoRedoStateChanged(UndoRedoActionState.Undo);
			}

			CheckCans();
		}

		/// <summary>
		/// Clears redo history
		/// </summary>
		public void ClearRedo()
		{
			var reportAfter = CanRedo;

			while (CanRedo)
			{
				_redo.Pop();
			}

			if (reportAfter)
			{
				OnPropertyChanged("CanRedo");
			}

			CheckCans();
		}

		public override void BeginTransaction()
		{
			// Transactions nest; the innermost one sets the floors.
			_transactions.Push(Tuple.Create(_undo.Count, _redo.Count));
			CheckCans();
		}

		public override void RollbackTransaction()
		{
			if( _transactions.Count > 0 ) {
				// Clear runs while the transaction is still on the stack, so only entries added
				// after Begin are removed.
				Clear();
				_transactions.Pop();
				CheckCans();
			}
		}

		public override void CommitTransaction()
		{
			if (_transactions.Count > 0)
			{
				// If everything isn't already at the right level
				if (_undo.Count > (GetUndoCount() + 1))
				{
					// Value requires a peek at the current thing we added. Since it will be the new thing we want to use later on.
					// We peek, pop everything, then re-add the peek, to make that the only thing in our history buffer.
					var newValue = this.Value;
					while (_undo.Count > GetUndoCount())
						_undo.Pop();
					_undo.Push(newValue);
				}

				// Popped before ClearRedo so the outer floor applies when the redo entries are
				// cleared.
				_transactions.Pop();

				// Connrmitting a transaction also causes any trash to be - well - take out the trash.
				ClearRedo();
				CheckCans();
			}
		}
	}
}
