/*
 * Provides ICommand implementations for the component model. Command is an abstract base whose
 * Execute refuses to run unless its subclass's OnCanExecute allows it. CommandViewModel wraps any
 * ICommand, forwards CanExecute and Execute to it, and re-raises the wrapped command's
 * CanExecuteChanged to its own subscribers. It keeps that subscription from construction until it
 * is disposed. DelegateCommand runs caller-supplied delegates and announces availability changes
 * only when RaiseCanExecuteChanged is called.
 */
namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.Threading;
	using System.Windows.Input;

	public abstract class Command : Model, ICommand
	{
		public event EventHandler CanExecuteChanged;

		protected abstract bool OnCanExecute(object state);
		protected abstract void OnExecute(object state);

		public bool CanExecute(object state = null)
		{
			return this.OnCanExecute(state);
		}

		/// <summary>
		/// Execute guards itself with the same CanExecute test a bound control would use, so
		/// calling it while disabled throws InvalidOperationException instead of running OnExecute.
		/// </summary>
		public void Execute(object state = null)
		{
			if (!this.CanExecute(state))
			{
				throw new InvalidOperationException();
			}

			this.OnExecute(state);
		}

		/// <summary>
		/// Subclasses call this whenever the inputs to OnCanExecute change; the current handler
		/// list is passed to DispatchEvent with empty event args.
		/// </summary>
		protected void RaiseCanExecuteChanged()
		{
			DispatchEvent<EventArgs>(this.CanExecuteChanged, EventArgs.Empty);
		}
	}

	public class CommandViewModel : ViewModel<ICommand>, ICommand
	{
		private string _description = string.Empty;
		private bool _isActive;

		private EventHandler _eventHandler;

		/// <summary>
		/// Subscribing here means the wrapped model holds a delegate to this instance until
		/// Dispose(true) unsubscribes it.
		/// </summary>
		public CommandViewModel(ICommand model) : base(model)
		{
			RegisterModelEvents();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnregisterModelEvents();
			}

			base.Dispose(disposing);
		}

		public bool Active
		{
			get
			{
				return this._isActive;
			}

			set
			{
				if (this._isActive != value)
				{
					this._isActive = value;
					this.OnPropertyChanged("Active");
				}
			}
		}

		public string Description
		{
			get
			{
				return this._description;
			}

			set
			{
				// string.Compare with ignoreCase false is a case-sensitive culture comparison, so
				// changing only letter case ("save" to "Save") counts as a change and raises
				// Description; a null value compares as different from the empty string.
				if (string.Compare(this._description, value, false) != 0)
				{
					this._description = value;
					this.OnPropertyChanged("Description");
				}
			}
		}

		public bool CanExecute(object state = null)
		{
			return this.Model.CanExecute(state);
		}

		public void Execute(object state = null)
		{
			this.Model.Execute(state);
		}

		public override string ToString()
		{
			return this.Name;
		}


		/// <summary>
		/// Handlers are stored in _eventHandler with a lock-free compare-and-swap loop. Each pass
		/// combines the handler into the list last read and retries if another thread replaced the
		/// field in between, so concurrent add and remove calls are not lost. Every custom event
		/// accessor in this code uses the same pattern.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler comparand;
				EventHandler value2 = this._eventHandler;
				do
				{
					comparand = value2;
					EventHandler handler = (EventHandler)Delegate.Combine(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._eventHandler, handler, comparand);
				}
				while (value2 != comparand);
			}

			remove
			{
				EventHandler comparand;
				EventHandler value2 = this._eventHandler;
				do
				{
					comparand = value2;
					EventHandler handler = (EventHandler)Delegate.Remove(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._eventHandler, handler, comparand);
				}
				while (value2 != comparand);
			}
		}

		private void RegisterModelEvents()
		{
			this.Model.CanExecuteChanged += this.Model_CanExecuteChanged;
		}

		private void UnregisterModelEvents()
		{
			this.Model.CanExecuteChanged -= this.Model_CanExecuteChanged;
		}

		/// <summary>
		/// Forwards the wrapped command's notification to this wrapper's own subscribers, reusing
		/// the original event args.
		/// </summary>
		private void Model_CanExecuteChanged(object sender, EventArgs e)
		{
			DispatchEvent<EventArgs>(this._eventHandler, e);
		}
	}

	/// <summary>
	/// Delegate command is provided to simplify simple short lived
	/// commands.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		private Action<object> _executeMethod;
		private Func<object, bool> _canExecuteMethod;

		private ThreadSafeEventDispatcher _dispatcher;
		private EventHandler _eventHandler;

		public DelegateCommand()
		{
		}

		public DelegateCommand(Action<object> executeMethod)
		{
			this._executeMethod = executeMethod;
		}

		public DelegateCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
		{
			this._executeMethod = executeMethod;
			this._canExecuteMethod = canExecuteMethod;
		}

		public Action<object> ExecuteMethod
		{
			set
			{
				this._executeMethod = value;
			}
		}

		public Func<object, bool> CanExecuteMethod
		{
			set
			{
				this._canExecuteMethod = value;
			}
		}

		/// <summary>
		/// Created on first use, so a DelegateCommand that never raises CanExecuteChanged never
		/// allocates a dispatcher.
		/// </summary>
		private ThreadSafeEventDispatcher AsyncDispatcher
		{
			get
			{
				if (_dispatcher == null)
				{
					_dispatcher = new ThreadSafeEventDispatcher(null);
				}

				return _dispatcher;
			}
		}

		#region ICommand Members

		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler comparand;
				EventHandler value2 = this._eventHandler;
				do
				{
					comparand = value2;
					EventHandler handler = (EventHandler)Delegate.Combine(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._eventHandler, handler, comparand);
				}
				while (value2 != comparand);
			}

			remove
			{
				EventHandler comparand;
				EventHandler value2 = this._eventHandler;
				do
				{
					comparand = value2;
					EventHandler handler = (EventHandler)Delegate.Remove(comparand, value);
					value2 = Interlocked.CompareExchange(ref this._eventHandler, handler, comparand);
				}
				while (value2 != comparand);
			}
		}

		/// <summary>
		/// With no predicate the command is always executable; otherwise the predicate receives the
		/// parameter unchanged.
		/// </summary>
		public bool CanExecute(object parameter = null)
		{
			return this._canExecuteMethod == null || this._canExecuteMethod(parameter);
		}

		/// <summary>
		/// Unlike Command.Execute, this does not consult CanExecute first, and with no execute
		/// delegate it does nothing.
		/// </summary>
		public void Execute(object parameter = null)
		{
			if (_executeMethod != null)
			{
				this._executeMethod(parameter);
			}
		}

		#endregion


		/// <summary>
		/// Passes this command as the sender, so handlers can tell which command changed.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			this.AsyncDispatcher.DispatchEvent(this._eventHandler, this, EventArgs.Empty);
		}
	}
}
