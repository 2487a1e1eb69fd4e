/*
 * Models one DICOM message as a command set plus an optional data set and moves it to and from the
 * network one PDV at a time. The building constructor fills the command set through the property
 * setters, which read and write command elements by tag. On receipt, OnRecieve is called once per
 * incoming PDV. Non-final fragments are buffered in a MemoryStream until the last one arrives,
 * then deserialized: the command always as implicit VR little endian, the data with the negotiated
 * transfer syntax. On send, OnSend is called with successive PDUs and returns false while output
 * remains, keeping its progress in a NetworkEncoderHelper.
 */
using System;
using System.Text;
using System.IO;
using Meltavex.Common.DicomData;
using StreamReader = Meltavex.Common.DicomData.StreamReader;
using StreamWriter = Meltavex.Common.DicomData.StreamWriter;

namespace Meltavex.Common.DicomCommunications {
	public class Message : IDisposable {
		/// <summary>
		/// Each response value is its request value plus 0x8000, but the constructor's switch lists
		/// every member explicitly rather than testing that bit.
		/// </summary>
		public enum CommandId : ushort {
			// Request
			CStoreRequest = 0x0001,
			CGetRequest = 0x0010,
			CFindRequest = 0x0020,
			CMoveRequest = 0x0021,
			CEchoRequest = 0x0030,
			NEventReportRequest = 0x0100,
			NGetRequest = 0x0110,
			NSetRequest = 0x0120,
			NActionRequest = 0x0130,
			NCreateRequest = 0x0140,
			NDeleteRequest = 0x0150,
			CCancelRequest = 0x0FFF,

			// Response
			CStoreResponse = 0x8001,
			CGetResponse = 0x8010,
			CFindResponse = 0x8020,
			CMoveResponse = 0x8021,
			CEchoResponse = 0x8030,
			NEventReportResponse = 0x8100,
			NGetResponse = 0x8110,
			NSetResponse = 0x8120,
			NActionResponse = 0x8130,
			NCreateResponse = 0x8140,
			NDeleteResponse = 0x8150
		}

		/// <summary>
		/// The building constructor sets Request or Response, OnRecieve sets Indication or
		/// Confirmation, and the receiving constructor leaves Unknown.
		/// </summary>
		public enum MessageType : byte {
			Unknown,
			Request,
			Indication,
			Response,
			Confirmation
		}

		/// <summary>
		/// Values of the command's Data Set Type (0000,0800): 0101H means no data set follows; any
		/// other value means one does.
		/// </summary>
		public enum DataSetId : ushort {
			Present = 0x0102,
			NotPresent = 0x0101
		}

		/// <summary>
		/// Static, so it applies to every message. When true, OnSend returns right after the
		/// command set, so the data set always starts in a later PDU.
		/// </summary>
		public static bool ForceOnePDVPerPDU = false;

		protected System.Text.Encoding encoding = null;
		protected Message.MessageType type = MessageType.Unknown;
		/// <summary>
		/// Presentation context ID written into every PDV that OnSend creates.
		/// </summary>
		byte pci;
		TransferSyntax tsn;
		protected ElementList commandSet = null;
		protected ElementList dataSet = null;
		protected IVrDictionary privateDictionary = null;
		/// <summary>
		/// When true, OnRecieve reads data sets with the opposite VR mode to tsn.
		/// </summary>
		protected bool toggleVR = false;


		/// <summary>
		/// Used for incoming messages: the command set starts empty and the type stays Unknown
		/// until OnRecieve parses the last command fragment.
		/// </summary>
		public Message(TransferSyntax tsn, byte pci) {
			PrivateDictionary = Meltavex.Common.DicomData.Dicom.NRDictionary;
			this.tsn = tsn;
			this.pci = pci;
			this.type = MessageType.Unknown;
			commandSet = new ElementList();
		}

		/// <summary>
		/// Builds an outgoing message; the dataSetType argument is written as given and is not
		/// checked against the data set.
		/// </summary>
		public Message(CommandId command, ushort msgID, byte pci,
			ElementList dataSet, ushort dataSetType,
			AbstractSyntax affectedSopClassUID,
			TransferSyntax tsn) {

			this.PrivateDictionary = Meltavex.Common.DicomData.Dicom.NRDictionary;
			this.affectedSopClassUID = affectedSopClassUID;
			this.commandSet = new ElementList();
			this.tsn = tsn;
			this.pci = pci;
			this.dataSet = dataSet;
			// A data set whose 0x00080005 element holds at least one value selects the encoding
			// from its first value; otherwise encoding stays null.
			if (dataSet != null) {
				if (this.dataSet.Exists((VrDictionary.Tags)0x00080005)) {
					if (this.dataSet.Get((VrDictionary.Tags)0x00080005).VM > 0) {
						CharacterSet cs = new CharacterSet(this.dataSet.Get((VrDictionary.Tags)0x00080005));
						encoding = cs.GetEncoder(0);
					}
				}
			}
			// The type must be set before MsgId is assigned below, because MsgId picks its tag
			// from the type. Any value not listed throws an ApplicationException.
			switch (command) {
				case Message.CommandId.CStoreRequest:
				case Message.CommandId.CGetRequest:
				case Message.CommandId.CFindRequest:
				case Message.CommandId.CMoveRequest:
				case Message.CommandId.CEchoRequest:
				case Message.CommandId.NEventReportRequest:
				case Message.CommandId.NGetRequest:
				case Message.CommandId.NSetRequest:
				case Message.CommandId.NActionRequest:
				case Message.CommandId.NCreateRequest:
				case Message.CommandId.NDeleteRequest:
				case Message.CommandId.CCancelRequest:
					this.type = MessageType.Request;
					break;
				case Message.CommandId.CStoreResponse:
				case Message.CommandId.CGetResponse:
				case Message.CommandId.CFindResponse:
				case Message.CommandId.CMoveResponse:
				case Message.CommandId.CEchoResponse:
				case Message.CommandId.NEventReportResponse:
				case Message.CommandId.NGetResponse:
				case Message.CommandId.NSetResponse:
				case Message.CommandId.NActionResponse:
				case Message.CommandId.NCreateResponse:
				case Message.CommandId.NDeleteResponse:
					this.type = MessageType.Response;
					break;
				default:
					throw new System.ApplicationException("Unknown DICOM Command");
			}
			this.Command = command;
			this.MsgId = msgID;
			this.AffectedSopClassUID = affectedSopClassUID;
			this.DataSetType = dataSetType;
		}

		/// <summary>
		/// Each step checks for null before releasing, so repeated calls do not throw on these
		/// fields.
		/// </summary>
		public virtual void Close() {
			if (this.commandSet != null) {
				this.commandSet.Dispose();
			}
			this.commandSet = null;
			if (this.dataSet != null) {
				this.dataSet.Dispose();
			}
			this.dataSet = null;
			if (ods != null) {
				this.ods.Close();
			}
			this.ods = null;
			if (modstrm != null) {
				this.modstrm.Dispose();
				this.modstrm = null;
			}
			this.privateDictionary = null;
			this.tsn = null;
		}

		public System.Text.Encoding SpecificCharacterSetEncoding {
			get {
				return encoding;
			}
			set {
				encoding = value;
			}
		}

		/// <summary>
		/// Returns 0 when the element is missing or has no value; the setter adds a US element or
		/// overwrites value 0.
		/// </summary>
		public ushort DataSetType {
			get {
				if (!commandSet.Exists((VrDictionary.Tags)0x00000800)) {
					return 0;
				}
				Element e = commandSet.Get((VrDictionary.Tags)0x00000800);
				if (e.VM == 0) {
					return 0;
				}
				return (ushort)e.GetValue(0);
			}
			set {
				if (!commandSet.Exists((VrDictionary.Tags)0x00000800)) {
					commandSet.Add(new Element((VrDictionary.Tags)0x00000800, VR.US, value));
				}
				else {
					commandSet.Get((VrDictionary.Tags)0x00000800).SetValue(0, value);
				}
			}
		}

		private AbstractSyntax affectedSopClassUID;
		/// <summary>
		/// The getter maps the stored UID string through WellKnownASNs, or wraps an unknown UID in
		/// a new AbstractSyntax. Either way it also refreshes the private field, which OnSend reads
		/// to decide the PDU size cap.
		/// </summary>
		public AbstractSyntax AffectedSopClassUID {
			get {
				if (!commandSet.Exists((VrDictionary.Tags)0x00000002)) {
					return null;
				}
				Element e = commandSet.Get((VrDictionary.Tags)0x00000002);
				if (e.VM == 0) {
					return null;
				}
				string asnString = (string)e.GetValue(0);
				if (Meltavex.Common.DicomData.WellKnownASNs.Exists(asnString)) {
					this.affectedSopClassUID = Meltavex.Common.DicomData.WellKnownASNs.Get(asnString);
					return Meltavex.Common.DicomData.WellKnownASNs.Get(asnString);
				}
				else {
					AbstractSyntax asn = new AbstractSyntax(asnString, "Unregistered Store ASN");
					affectedSopClassUID = asn;
					return asn;
				}
			}
			set {
				this.affectedSopClassUID = value;
				if (commandSet.Exists((VrDictionary.Tags)0x00000002)) {
					commandSet.Get((VrDictionary.Tags)0x00000002).SetValue(0, (string)(Uid)value);
				}
				else {
					commandSet.Add(new Element((VrDictionary.Tags)0x00000002, VR.UI, (string)(Uid)value));
				}
			}
		}

		/// <summary>
		/// Returns null when the element is missing or empty; each read builds a new Uid from the
		/// stored string.
		/// </summary>
		public Uid AffectedSopInstanceUID {
			get {
				if (!commandSet.Exists((VrDictionary.Tags)0x00001000)) {
					return null;
				}
				Element e = commandSet.Get((VrDictionary.Tags)0x00001000);
				if (e.VM == 0) {
					return null;
				}
				return new Uid((string)e.GetValue(0));
			}
			set {
				if (commandSet.Exists((VrDictionary.Tags)0x00001000)) {
					commandSet.Get((VrDictionary.Tags)0x00001000).SetValue(0, (string)value);
				}
				else {
					commandSet.Add(new Element((VrDictionary.Tags)0x00001000, VR.UI, (string)value));
				}
			}
		}

		public Uid RequestedSopInstanceUID {
			get {
				if (!commandSet.Exists((VrDictionary.Tags)0x00001001)) {
					return null;
				}
				Element e = commandSet.Get((VrDictionary.Tags)0x00001001);
				if (e.VM == 0) {
					return null;
				}
				return new Uid(e.GetValue(0) as string);
			}
			// Rejects null. An existing but empty element gets the value appended, because it has
			// no value at index 0 to overwrite.
			set {
				if (value == null) {
					throw new System.ArgumentNullException("value");
				}
				if (commandSet.Exists((VrDictionary.Tags)0x00001001)) {
					Element e = commandSet.Get((VrDictionary.Tags)0x00001001);
					if (e.VM > 0) {
						e.SetValue(0, value.ToString());
					}
					else {
						e.Add(value.ToString());
					}
				}
				else {
					commandSet.Add(new Element((VrDictionary.Tags)0x00001001, VR.UI, value.ToString()));
				}
			}
		}


		public MessageType Type {
			get { return type; }
			set { type = value; }
		}

		public byte Pci {
			get { return pci; }
			set { pci = value; }
		}

		/// <summary>
		/// Request and Indication messages use tag 0x00000110; every other type, including Unknown,
		/// uses 0x00000120. For example, a message built with CEchoResponse has type Response, so
		/// its ID goes to 0x00000120.
		/// </summary>
		public ushort MsgId {
			get {
				if (commandSet == null) {
					return 0;
				}
				if (type == MessageType.Request || type == MessageType.Indication) {
					if (!commandSet.Exists((VrDictionary.Tags)0x00000110)) {
						return 0;
					}
					Element e = commandSet.Get((VrDictionary.Tags)0x00000110);
					if (e.VM == 0) {
						return 0;
					}
					return (ushort)e.GetValue(0);
				}
				else {
					if (!commandSet.Exists((VrDictionary.Tags)0x00000120)) {
						return 0;
					}
					Element e = commandSet.Get((VrDictionary.Tags)0x00000120);
					if (e.VM == 0) {
						return 0;
					}
					return (ushort)e.GetValue(0);
				}
			}
			set {
				if (commandSet == null) {
					commandSet = new ElementList();
				}
				if (type == MessageType.Request || type == MessageType.Indication) {
					if (!commandSet.Exists((VrDictionary.Tags)0x00000110)) {
						commandSet.Add(new Element((VrDictionary.Tags)0x00000110, VR.US, value));
					}
					else {
						commandSet.Get((VrDictionary.Tags)0x00000110).SetValue(0, (ushort)value);
					}
				}
				else {
					if (!commandSet.Exists((VrDictionary.Tags)0x00000120)) {
						commandSet.Add(new Element((VrDictionary.Tags)0x00000120, VR.US, value));
					}
					else {
						commandSet.Get((VrDictionary.Tags)0x00000120).SetValue(0, value);
					}
				}
			}
		}

		public TransferSyntax Tsn {
			get {
				return tsn;
			}
			set {
				tsn = value;
			}
		}

		/// <summary>
		/// The setter stores the command as a US value and creates the command set if it is null.
		/// </summary>
		public CommandId Command {
			get {
				Element command = commandSet.Get((VrDictionary.Tags)0x00000100);
				return (CommandId)command.GetValue(0);
			}
			set {
				if (commandSet == null) {
					commandSet = new ElementList();
				}
				if (!commandSet.Exists((VrDictionary.Tags)0x00000100)) {
					commandSet.Add(new Element((VrDictionary.Tags)0x00000100, VR.US, (ushort)value));
				}
				else {
					commandSet.Get((VrDictionary.Tags)0x00000100).SetValue(0, ((ushort)value));
				}
			}
		}

		public ElementList CommandSet {
			get { return commandSet; }
			set { commandSet = value; }
		}

		public virtual ElementList DataSet {
			get { return dataSet; }
			set { dataSet = value; }
		}

		public IVrDictionary PrivateDictionary {
			get { return privateDictionary; }
			set { privateDictionary = value; }
		}

		public bool VRToggle {
			get { return toggleVR; }
			set { toggleVR = value; }
		}
		/// <summary>
		/// Call once per PDV in arrival order; fragments are joined in the shared modstrm between
		/// calls. Reading starts at offset 6 and Size - 2 bytes are copied, so a PDV with Size 102
		/// contributes 100 bytes.
		/// </summary>
		public virtual void OnRecieve(Pdv pdv) {
			if (pdv == null) {
				throw new ArgumentNullException("pdv");
			}
			try {
				pdv.Position = 6;
				// Non-final fragments, with control header CommandSetNotLast or 0, are appended to
				// the buffer, which is created on the first one.
				if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetNotLast || pdv.ControlHeader == 0) {
					if (modstrm == null) {
						modstrm = new MemoryStream();
					}
					BinaryReader br = new BinaryReader(pdv);
					byte[] data = br.ReadBytes((int)pdv.Size - 2);
					modstrm.Write(data, 0, (int)pdv.Size - 2);
				}
				else if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) {
					if (modstrm != null) {
						BinaryReader br = new BinaryReader(pdv);
						byte[] data = br.ReadBytes((int)pdv.Size - 2);
						modstrm.Write(data, 0, (int)pdv.Size - 2);
						modstrm.Position = 0;
						// Command sets are always read as implicit VR little endian, whatever tsn
						// is.
						StreamReader reader = new StreamReader(modstrm, WellKnownTSNs.ImplicitVrLittleEndian);
						reader.PrivateDictionary = privateDictionary;
						reader.UseDeferredStream = false;
						reader.StreamThreshold = int.MaxValue;
						this.commandSet = reader.Deserialize(0, 65535);
						modstrm.Close();
						modstrm = null;
					}
					else {
						StreamReader reader = new StreamReader(pdv, WellKnownTSNs.ImplicitVrLittleEndian);
						reader.PrivateDictionary = privateDictionary;
						reader.UseDeferredStream = false;
						reader.StreamThreshold = int.MaxValue;
						this.commandSet = reader.Deserialize(0, 65535);
					}
					// The presence of 0x00000900 marks the message as a Confirmation; its absence
					// marks it as an Indication.
					if (this.CommandSet.Exists((VrDictionary.Tags)0x00000900)) {
						this.type = MessageType.Confirmation;
					}
					else {
						this.type = MessageType.Indication;
					}
				}
				else {
					// Any other header is taken as the last data fragment and parsed with tsn,
					// after the buffered fragments if there are any.
					if (modstrm != null) {
						BinaryReader br = new BinaryReader(pdv);
						byte[] data = br.ReadBytes((int)pdv.Size - 2);
						modstrm.Write(data, 0, (int)pdv.Size - 2);
						modstrm.Position = 0;
						StreamReader reader = null;
						TransferSyntax tmpTSN = tsn;
						// Flipping keeps the UID, endianness and compression, swaps implicit and
						// explicit VR, and appends " RVR" to the name.
						if (toggleVR) {
							if (tsn.Vr == TransferSyntax.TVR.Implicit) {
								tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Explicit);
							}
							else {
								tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Implicit);
							}
						}
						// Deflated data is decompressed through a DeflateStream over the buffer.
						if ((Uid)tmpTSN == WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
							reader = new StreamReader(new System.IO.Compression.DeflateStream(modstrm, System.IO.Compression.CompressionMode.Decompress), tmpTSN);
						}
						else {
							reader = new StreamReader(modstrm, tmpTSN);
						}
						reader.PrivateDictionary = privateDictionary;
						reader.UseDeferredStream = false;
						reader.StreamThreshold = int.MaxValue;
						try {
							this.dataSet = reader.Deserialize(0, 0xFFFFFFFF);
						}
						catch (DicomData.StreamReader.DicomReaderFailure) {
							if (!VRToggle) {
								if (tsn.Vr == TransferSyntax.TVR.Implicit) {
									tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Explicit);
								}
								else {
									tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Implicit);
								}
								reader.Tsn = tmpTSN;
								reader.BaseStream.Position = 0;
								this.dataSet = reader.Deserialize(0, 0xFFFFFFFF);
								VRToggle = true;
							}
							else {
								modstrm.Close();
								modstrm = null;
								throw;
							}
						}
						modstrm.Close();
						modstrm = null;
					}
					else {
						// Single-fragment data set: read straight from the PDV using the same
						// VR-flip logic.
						StreamReader reader = null;
						TransferSyntax tmpTSN = tsn;
						if (toggleVR) {
							if (tsn.Vr == TransferSyntax.TVR.Implicit) {
								tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Explicit);
							}
							else {
								tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Implicit);
							}
						}
						if ((Uid)tmpTSN == WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
							reader = new StreamReader(new System.IO.Compression.DeflateStream(pdv, System.IO.Compression.CompressionMode.Decompress), tmpTSN);
						}
						else {
							reader = new StreamReader(pdv, tmpTSN);
						}
						reader.PrivateDictionary = privateDictionary;
						reader.UseDeferredStream = false;
						reader.StreamThreshold = int.MaxValue;
						try {
							this.dataSet = reader.Deserialize(0, 0xFFFFFFFF);
						}
						catch (DicomData.StreamReader.DicomReaderFailure) {
							if (!VRToggle) {
								if (tsn.Vr == TransferSyntax.TVR.Implicit) {
									tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Explicit);
								}
								else {
									tmpTSN = new TransferSyntax((string)(Uid)tsn, tsn.ToString() + " RVR", tsn.Endian, tsn.Compressed, TransferSyntax.TVR.Implicit);
								}
								reader.Tsn = tmpTSN;
								reader.BaseStream.Position = 0;
								this.dataSet = reader.Deserialize(0, 0xFFFFFFFF);
							}
							else {
								throw;
							}
						}
					}
				}
			}
			catch (System.Exception) {
				throw;
			}
		}

		/// <summary>
		/// Keeps the encoding position between OnSend calls; it is non-null while a command set or
		/// data set is partly written.
		/// </summary>
		private NetworkEncoderHelper ods = null;
		/// <summary>
		/// 1&lt;&lt;24 is 16,777,216 bytes, the largest PDU size OnSend allows for the multi-frame
		/// SOP classes listed below.
		/// </summary>
		private static uint MaxStreamWidth = 1<<24;
		/// <summary>
		/// Reassembly buffer for fragments that span several OnRecieve calls.
		/// </summary>
		private MemoryStream modstrm;


		/// <summary>
		/// The caller sends each PDU and calls again with a new one while this returns false; true
		/// means both the command set and any data set are fully written. The command set goes
		/// first and is cleared and nulled once done, so later calls go straight to the data set.
		/// </summary>
		public virtual bool OnSend(PDataPDU pdu) {
			if (pdu == null) {
				throw new System.ArgumentNullException("pdu");
			}
			// The check uses the cached field, not the command element. For example, MaxSize 0 or
			// 33,554,432 becomes 16,777,216.
			if (this.affectedSopClassUID != null) {
				if (this.affectedSopClassUID == WellKnownASNs.MultiFrameGrayscaleByteSecondaryCaptureImageStorage
					|| this.affectedSopClassUID == WellKnownASNs.MultiFrameGrayscaleWordSecondaryCaptureImageStorage
					|| this.affectedSopClassUID == WellKnownASNs.MultiFrameSingleBitSecondaryCaptureImageStorage
					|| this.affectedSopClassUID == WellKnownASNs.MultiFrameTrueColorSecondaryCaptureImageStorage
					|| this.affectedSopClassUID == WellKnownASNs.UltrasoundMultiframeImageStorage
					|| this.affectedSopClassUID == WellKnownASNs.UltrasoundMultiframeImageStorageRETIRED
					|| this.affectedSopClassUID == WellKnownASNs.VLMultiframeImageStorageRETIRED
					) {
					if (pdu.MaxSize == 0 || pdu.MaxSize > MaxStreamWidth) {
						pdu.MaxSize = MaxStreamWidth;
					}
				}
			}
			try {
				if (commandSet != null) {
					Pdv pdv = new Pdv();
					pdv.Pci = this.pci;
					StreamWriter writer = new StreamWriter(pdv, WellKnownTSNs.ImplicitVrLittleEndian);
					if (ods == null) {
						ods = new NetworkEncoderHelper();
					}
					// Interrupted means the previous PDU filled up mid-list, so encoding resumes
					// from the saved position. Encode returning true means this PDU is full and
					// more remains, so the PDV is closed as NotLast.
					if (ods.Interrupted) {

						if (ods.Encode(writer, pdv, pdu)) {
							ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.CommandSetNotLast);
							return false;
						}
					}
					else {
						if (ods.Encode(this.commandSet, writer, pdv, pdu)) {
							ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.CommandSetNotLast);
							return false;
						}
					}
					// The command set is complete: the last PDV is marked, the encoder is dropped,
					// and the command set is emptied.
					ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.CommandSetLast);
					ods.Close();
					ods = null;
					commandSet.Clear();
					commandSet = null;
					if (dataSet != null) {
						// Data is deferred to the next PDU when fewer than 16 bytes remain. For
						// example, MaxSize 16384 and Size 16375 leave 9 bytes, so this returns
						// false.
						if ((pdu.MaxSize - pdu.Size) < 16) {
							return false;
						}
					}
					if (ForceOnePDVPerPDU) {
						return false;
					}
				}
				if (dataSet != null) {
					Pdv pdv = new Pdv();
					pdv.Pci = this.pci;
					StreamWriter writer;
					// The compressor leaves the PDV open (leaveOpen true), so closing
					// writer.BaseStream flushes the compressed bytes into the PDV before it is
					// closed.
					if ((Uid)tsn == (Uid)WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
						writer = new StreamWriter(new System.IO.Compression.DeflateStream(pdv, System.IO.Compression.CompressionMode.Compress, true), this.tsn);
					}
					else {
						writer = new StreamWriter(pdv, this.tsn);
					}
					if (ods == null) {
						ods = new NetworkEncoderHelper();
					}
					if (ods.Interrupted) {
						if (ods.Encode(writer, pdv, pdu)) {
							if ((Uid)tsn == (Uid)WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
								writer.BaseStream.Close();
							}
							ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.DataSetNotLast);
							return false;
						}
					}
					else {
						if (ods.Encode(this.dataSet, writer, pdv, pdu)) {
							if ((Uid)tsn == (Uid)WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
								writer.BaseStream.Close();
							}
							ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.DataSetNotLast);
							return false;
						}
					}
					if ((Uid)tsn == (Uid)WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
						writer.BaseStream.Close();
					}
					// The data set is complete: the PDV is marked DataSetLast, and the encoder and
					// data set are released.
					ods.ClosePDV(pdv, pdu, Pdv.ControlHeaderId.DataSetLast);
					ods.Close();
					ods = null;
					dataSet.Clear();
					dataSet = null;
					return true;
				}
				// No data set remains, so the command set alone completes the message.
				return true;
			}
			catch (System.Exception) {
				throw;
			}
		}
		/// <summary>
		/// Both Dispose entry points only call Close.
		/// </summary>
		public void Dispose() {
			Close();
		}

		void IDisposable.Dispose() {
			Close();
		}
	}
}
