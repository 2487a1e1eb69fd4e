/*
 * Base class for DICOM documents, with change notification for a dirty flag and a lifecycle State.
 * Subclasses supply InstanceUID, loading, SaveData and CreateInstance. Save wraps SaveData in a
 * temporary Saving state. Clone copies the shared fields onto a new instance that the subclass
 * creates. The hash code is taken from InstanceUID on first use and then kept.
 */
using System;
using System.Threading;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Common.DicomData;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Pacs.Documents.Interfaces;

namespace Meltavex.Pacs.Documents
{
	public abstract class DicomDocument : Model, ICloneable
	{
		private bool _isDirty;

		#region State

		private DocumentState _state = DocumentState.New;

		protected DicomDocument()
		{
			Interlocked.Increment(ref _instanceNumber);
			StateLock = new object();
		}

		protected override void Dispose(bool disposing)
		{
			// A shared counter of live documents: the constructor increments it, and here it is
			// decremented and then floored at zero.
			Interlocked.Decrement(ref _instanceNumber);
			if (_instanceNumber < 0)
				_instanceNumber = 0;

			base.Dispose(disposing);
		}


		public static IPacsServiceProvider ServiceProvider { get; set; }

		public abstract Uid InstanceUID { get; set; }

		public bool IsDirty
		{
			get { return _isDirty; }

			set
			{
				if (_isDirty != value)
				{
					_isDirty = value;
					OnPropertyChanged("IsDirty");
				}
			}
		}

		public DocumentState State
		{
			get { return _state; }

			set
			{
				if (_state != value)
				{
					// The lock guards only the write; the State change notification is raised
					// after the lock is released.
					lock (StateLock)
					{
						_state = value;
					}
					OnPropertyChanged("State");
				}
			}
		}


		private object _stateLock;
		protected object StateLock
		{
			get { return _stateLock; }
			private set { _stateLock = value; }
		}

		#endregion

		public abstract Context GetContext();

		public void Save()
		{
			// The earlier state is restored in the finally block even if SaveData throws. IsDirty
			// is cleared only when SaveData returns normally, so a failed save leaves the document
			// dirty.
			DocumentState origState = State;
			State = DocumentState.Saving;

			try
			{
				SaveData();
				IsDirty = false;
			}
			finally
			{
				State = origState;
			}
		}

		public abstract void Load();
        public abstract void CancelLoading();
		protected abstract void SaveData();

		public virtual ISlabController SlabController
		{
			get
			{
				return null;
			}
		}

		#region Equals, GetHashCode and Clone

		protected abstract DicomDocument CreateInstance();

		public virtual DicomDocument Clone()
		{
			// Only the Loading state blocks cloning; a document that is Saving can still be
			// cloned.
			if (State == DocumentState.Loading)
				throw new InvalidOperationException("Can't clone a document while it is loading.");

			DicomDocument newInstance = CreateInstance();

			newInstance.InstanceUID = InstanceUID;
			newInstance.State = State;
			newInstance.IsDirty = IsDirty;
			// Copying the hash cache means the clone returns the same hash code as the original
			// once the original has computed one.
			newInstance._hashCodeSet = _hashCodeSet;
			newInstance._hashCode = _hashCode;
			return newInstance;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public virtual bool Equals(DicomDocument doc)
		{
			// Virtual so subclasses can supply their own comparison; Equals(object) routes here,
			// and any argument that is not a DicomDocument arrives as null.
			return base.Equals(doc);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DicomDocument);
		}

		private bool _hashCodeSet = false;
		private int _hashCode;

		public override int GetHashCode()
		{
			// The hash is fixed on the first call, so a later change to InstanceUID does not alter
			// it; with no UID it falls back to the base hash.
			if (!_hashCodeSet)
			{
				_hashCodeSet = true;
				_hashCode = InstanceUID == null ? base.GetHashCode() : InstanceUID.GetHashCode();
			}

			return _hashCode;
		}

		#endregion

		#region Helpers

		protected string DocumentInInvalidStateText(DocumentState status)
		{
			return string.Format("Document is currently in an invalid state: {0}.", status.ToString());
		}

		protected string MissingRequiredServiceText(Type serviceType)
		{
			return string.Format("Missing required service interface: {0}.", serviceType.Name);
		}

		/// <summary>
		/// Logs a verbose trace line through OnLogRequest; with a method name it reads "method: message".
		/// </summary>
		protected void Trace(string message)
		{
			OnLogRequest(new LogRequestEventArgs(message, LogLevel.Verbose, null));
		}

		protected void Trace(string method, string message)
		{
			Trace(string.Format("{0}: {1}", method, message));
		}

		static private long _instanceNumber = 0;
		#endregion
	}
}
