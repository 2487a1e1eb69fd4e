/*
 * Holds the values exchanged during DICOM association negotiation: protocol version, maximum PDU
 * size, the Perform and Invoke values, the implementation name and UID, the local AE title, and a
 * list of services. Protocol version, Perform and Invoke default to 1, and maximum PDU size
 * defaults to 0. The name and AE title setters trim their input and require 1 to 16 characters.
 * Dispose disposes every service passed to AddService, so this object owns them.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications {
	public sealed class Negotiables : System.IDisposable {
		private ushort protocolVersion = 0x0001;
		private uint maxPDUSize = 0;
		private ushort perform = 0x01;
		private ushort invoke = 0x01;
		private string muid = "";
		private Uid uid = new Uid(@"0");
		private string aeTitle = "";
		private List<DicomService> services = new List<DicomService>();

		public Negotiables() {
			;
		}

		public ushort ProtocolVersion {
			get { return protocolVersion; }
			set { protocolVersion = value; }
		}

		public uint MaxPDUSize {
			get { return maxPDUSize; }
			set { maxPDUSize = value; }
		}

		public ushort Perform {
			get { return perform; }
			set { perform = value; }
		}

		public ushort Invoke {
			get { return invoke; }
			set { invoke = value; }
		}

		public string ImplementationVersionName {
			get { return muid; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				// maxLength = 16
				string u = value.Trim();
				// The limit is checked after trimming: "  ABC  " is stored as "ABC", 16 characters
				// are accepted, and 17 are rejected.
				if (u.Length > 16) {
					throw new ApplicationException("Invlid Implementation Version Name must be less than 16");
				}
				else {
					if (u.Length == 0) {
						throw new ApplicationException("Invalid Implementation Version Name Must not be empty");
					}
				}
				muid = u;
			}
		}

		public Uid ImplementationUID {
			get { return uid; }
			set { uid = value; }
		}

		public string AETitle {
			get { return aeTitle; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				string tmp = value.Trim();
				if (tmp.Length > 16) {
					throw new ApplicationException("Invalid AE Title. Must be less than 16");
				}
				else {
					if (tmp.Length == 0) {
						throw new ApplicationException("Invalid AE Title. Must not be empty");
					}
				}
				// The title is stored right-padded to exactly 16 characters, so "MYAE" is kept as
				// "MYAE" followed by 12 spaces, and the getter returns the padded form.
				aeTitle = tmp.PadRight(16, ' ');
			}
		}

		public void AddService(DicomService service) {
			services.Add(service);
		}

		/// <summary>
		/// Returns the list itself, so callers see services added later.
		/// </summary>
		public IEnumerable<DicomService> EnumerateServices() {
			return services;
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes each service and then empties the list, so a second call finds nothing to
		/// dispose.
		/// </summary>
		public void Dispose() {
			foreach (DicomService ds in this.services) {
				ds.Dispose();
			}
			this.services.Clear();
		}

		#endregion
	}

}
