namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.ComponentModel;

	using Meltavex.Shared.Messaging;

	/// <summary>
	/// Base of the project's models: property change notification (from NotifyPropertyObject)
	/// and its forewarning PropertyChanging, events dispatched to each listener's own thread, a
	/// Disposed event and a hash code that subclasses supply through GenerateHashCode.
	/// </summary>
	public abstract class Model : NotifyPropertyObject, INotifyPropertyChanging, IDisposable
	{
		private ThreadSafeEventDispatcher _dispatcher;
		private bool _isDisposing;
		private bool _isDisposed;
		private bool _isDisposeValidationEnabled;
		private bool _isTracingEnabled;
		private bool _isTimingEnabled = true;

		public event EventHandler Disposed;

		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Raised by any model that asks for a message to be logged; the application listens once
		/// for all of them.
		/// </summary>
		public static event EventHandler<LogRequestEventArgs> LogRequest;

		/// <summary>
		/// True while Dispose is running, so overrides and handlers can skip work on an object
		/// being torn down.
		/// </summary>
		public bool IsDisposing
		{
			get
			{
				return this._isDisposing;
			}
		}

		public bool IsDisposed
		{
			get
			{
				return this._isDisposed;
			}
		}

		/// <summary>
		/// Set by models that ask for their disposal to be checked. No code in this source reads it.
		/// </summary>
		protected bool IsDisposeValidationEnabled
		{
			get
			{
				return this._isDisposeValidationEnabled;
			}

			set
			{
				this._isDisposeValidationEnabled = value;
			}
		}

		/// <summary>
		/// Set by models that ask for the names of their property changes to be checked, as
		/// IsDisposeValidationEnabled a plain flag: no code in this source reads it.
		/// </summary>
		protected bool ThrowOnInvalidPropertyName { get; set; }

		/// <summary>
		/// Whether the model's verbose trace lines are logged (off unless a model turns it on: the
		/// loaders' scheduler traces each pass, and every line posted to the main window's thread
		/// flooded it).
		/// </summary>
		public bool IsTracingEnabled
		{
			get
			{
				return this._isTracingEnabled;
			}

			set
			{
				this._isTracingEnabled = value;
			}
		}

		/// <summary>
		/// Whether the timers from CreateMetricTimer log the time taken (on unless turned off).
		/// </summary>
		public bool IsTimingEnabled
		{
			get
			{
				return this._isTimingEnabled;
			}

			set
			{
				this._isTimingEnabled = value;
			}
		}

		private ThreadSafeEventDispatcher Dispatcher
		{
			get
			{
				if (this._dispatcher == null)
				{
					this._dispatcher = new ThreadSafeEventDispatcher(null);
				}

				return this._dispatcher;
			}
		}

		public void Dispose()
		{
			// Runs once; a second call, or a call from inside Dispose(bool), does nothing.
			if (this._isDisposing || this._isDisposed)
			{
				return;
			}

			this._isDisposing = true;
			try
			{
				this.Dispose(true);
			}
			finally
			{
				this._isDisposing = false;
				this._isDisposed = true;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DispatchEvent<EventArgs>(this.Disposed, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised before a property takes its new value, so listeners can let go of the old one.
		/// </summary>
		protected virtual void OnPropertyChanging(string propertyName)
		{
			PropertyChangingEventHandler handler = this.PropertyChanging;
			if (handler != null)
			{
				handler(this, new PropertyChangingEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises an event with this model as the sender; each listener is called on the thread
		/// it belongs to (see ThreadSafeEventDispatcher).
		/// </summary>
		protected void DispatchEvent<T>(Delegate handler, T e) where T : EventArgs
		{
			this.Dispatcher.DispatchEvent(handler, this, e);
		}

		/// <summary>
		/// Asks the application to log a message, with this model as the sender.
		/// </summary>
		protected void OnLogRequest(LogRequestEventArgs e)
		{
			DispatchEvent<LogRequestEventArgs>(LogRequest, e);
		}

		/// <summary>
		/// Takes the monitor of a shared object; each call is paired with ReleaseLock in a finally.
		/// </summary>
		protected void AcquireLock(object lockObject)
		{
			System.Threading.Monitor.Enter(lockObject);
		}

		protected void ReleaseLock(object lockObject)
		{
			System.Threading.Monitor.Exit(lockObject);
		}

		/// <summary>
		/// A timer whose Stop logs the description with the time taken through OnLogRequest, while
		/// IsTimingEnabled is on.
		/// </summary>
		protected MetricTimer CreateMetricTimer(string description)
		{
			return new MetricTimer(description, this.OnTimingLogRequest);
		}

		private void OnTimingLogRequest(LogRequestEventArgs e)
		{
			if (this._isTimingEnabled)
			{
				this.OnLogRequest(e);
			}
		}

		public override int GetHashCode()
		{
			return this.GenerateHashCode();
		}

		/// <summary>
		/// The hash code of this model; subclasses whose Equals compares values return a hash of
		/// those values.
		/// </summary>
		protected virtual int GenerateHashCode()
		{
			return base.GetHashCode();
		}
	}
}
