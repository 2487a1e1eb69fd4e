namespace Meltavex.Common.ComponentModel
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Runtime.ExceptionServices;
	using System.Windows.Threading;

	/// <summary>
	/// Calls each listener of an event on the thread it belongs to: a Windows Forms control (or
	/// other ISynchronizeInvoke) through BeginInvoke, a WPF object through its Dispatcher's
	/// BeginInvoke, any other listener on the calling thread, in order; an exception from a listener
	/// called on the calling thread reaches the caller unwrapped.
	/// </summary>
	public sealed class ThreadSafeEventDispatcher
	{
		private readonly ISynchronizeInvoke _synchronizingObject;

		/// <param name="synchronizingObject">When given, listeners that belong to no thread of
		/// their own are called on this object's thread; null calls them on the raising thread.</param>
		public ThreadSafeEventDispatcher(ISynchronizeInvoke synchronizingObject)
		{
			this._synchronizingObject = synchronizingObject;
		}

		public void DispatchEvent<T>(Delegate handler, object sender, T e) where T : EventArgs
		{
			if (handler == null)
			{
				return;
			}

			foreach (Delegate listener in handler.GetInvocationList())
			{
				object[] args = new object[] { sender, e };

				ISynchronizeInvoke synchronizeInvoke = listener.Target as ISynchronizeInvoke ?? this._synchronizingObject;
				DispatcherObject dispatcherObject = listener.Target as DispatcherObject;

				// Another thread's listener is posted to it, not waited on: the models raise their
				// events while they hold their collections' locks, which that thread may be waiting on.
				if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
				{
					synchronizeInvoke.BeginInvoke(listener, args);
				}
				else if (dispatcherObject != null && dispatcherObject.Dispatcher != null && !dispatcherObject.CheckAccess())
				{
					dispatcherObject.Dispatcher.BeginInvoke(listener, args);
				}
				else
				{
					Unwrap(() => listener.DynamicInvoke(args));
				}
			}
		}

		private static void Unwrap(Func<object> call)
		{
			try
			{
				call();
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}
	}
}
