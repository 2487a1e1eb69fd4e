/*
 * Base class for pluggable procedure code importers. A subclass supplies Name and overrides
 * Import. It reports progress and failures through two events, which ProcedureCodeImporterManager
 * subscribes to and logs.
 */
using System;

namespace Meltavex.HealthInformation
{
	public abstract class ProcedureCodeImporterBase
	{
		public class ProcedureCodeImporterEventArgs : EventArgs
		{
			public ProcedureCodeImporterEventArgs()
			{
			}

			public ProcedureCodeImporterEventArgs(string message)
			{
				this.Message = message;
			}

			public ProcedureCodeImporterEventArgs(Exception exception)
			{
				this.Exception = exception;
			}

			/// <summary>
			/// Chains to the exception constructor, then sets the message, so both values are
			/// filled.
			/// </summary>
			public ProcedureCodeImporterEventArgs(string message, Exception exception)
				: this(exception)
			{
				this.Message = message;
			}

			public string Message { get; set; }

			public Exception Exception { get; set; }
		}

		public abstract string Name { get; }

		public event EventHandler<ProcedureCodeImporterEventArgs> UnhandledException;

		public event EventHandler<ProcedureCodeImporterEventArgs> Notify;

		public ProcedureCodeImporterBase()
		{
		}

		/// <summary>
		/// The base version only announces the start; a Name of "Sample" gives "Sample importing.".
		/// Overrides can call it to keep that message.
		/// </summary>
		public virtual void Import(IProcedureCodeImport procedureCodeImport)
		{
			this.OnNotify(string.Format("{0} importing.", this.Name));
		}

		/// <summary>
		/// Raises Notify only when a handler is attached; with none, the message is dropped.
		/// </summary>
		protected void OnNotify(string message)
		{
			if (this.Notify != null)
				this.Notify(this, new ProcedureCodeImporterEventArgs(message));
		}

		/// <summary>
		/// Works like OnNotify but raises UnhandledException and passes both the message and the
		/// exception.
		/// </summary>
		protected void OnException(string message, Exception ex)
		{
			if (this.UnhandledException != null)
				this.UnhandledException(this, new ProcedureCodeImporterEventArgs(message, ex));
		}
	}
}
