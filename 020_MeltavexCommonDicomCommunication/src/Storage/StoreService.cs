using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using VR = Meltavex.Common.DicomData.VR;
using Tag = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomCommunications.Storage
{
	/// <summary>
	/// Storage service common for Store SCU and Store SCP
	/// </summary>
	public class StoreService : DicomService
	{
		/// <summary> Priority are low, default or high </summary>
		public enum Priority : ushort
		{
			/// <summary> Low Priority </summary>
			Low = 2,
			/// <summary> Medium Priority </summary>
			Medium = 0,
			/// <summary> High Priority </summary>
			High = 1
		}

		/// <summary> Status returns from a C-Store response</summary>
		public enum Status : ushort
		{
			/// <summary> Refused out of resources</summary>
			RefusedOutOfResources = 0xA700,
			/// <summary> Error data set does not match</summary>
			ErrorDataSetDoesNotMatch = 0xA900,
			/// <summary> Data Set can not be understood</summary>
			ErrorCanNotUnderstand = 0xC000,
			/// <summary> Warning data set does not match</summary>
			WarningDataSetDoesNotMatch = 0xB007,
			/// <summary> Warning elements discarded</summary>
			WarningElementsDiscarded = 0xB006,
			/// <summary> Data elements were changed to meet compatibility specs</summary>
			WarningCoercionOfDataElements = 0xB000,
			/// <summary> success</summary>
			Success = 0x0000,
			/// <summary> Processing failure</summary>
			ProcessingFailure = 0x0110
		}

		#region Storage implementation level
		public enum StorageLevel
		{
			/// <summary> The Server can store to memory or to the file system</summary>
			Level0Scp,
			/// <summary> Server can only store to the file system</summary>
			Level1Scp,
			/// <summary> Server can only store to memory </summary>
			Level2Scp,
			/// <summary> Client only </summary>
			ScuOnly
		}
		private StorageLevel storageLevel;
		#endregion

		#region CoercesElements
		private bool coercesElements;
		#endregion
		/// <summary>
		/// Indication event of the Store Service
		/// </summary>
		public event EventHandler<MessageEventArgs> OnIndication;
		/// <summary>
		/// Confirmation event of the Store Service
		/// </summary>
		public event EventHandler<MessageEventArgs> OnConfirmation;
		/// <summary> A temporary directory to cache pdvs for Store NRSCP</summary>
		public static string TemporaryCacheDirectory = System.Environment.GetEnvironmentVariable("TEMP");
		/// <summary> Setting this to false allow the Store SCP to save received images to the file system</summary>
		public static bool UseMemoryStreamOnly = true;

		public StoreService(AbstractSyntax asn, Role role, TransferSyntax tsn) : 
				base(asn, role, tsn)
		{}
		public StoreService(AbstractSyntax asn, Role role, List<TransferSyntax> tsns)
		  : base(asn, role, tsns)
		{}

		#region StoreRequest
		/// <summary>
		/// Store Request send a dataset to a remote store scp.
		/// </summary>
		public ushort StoreRequest(Priority priority, ElementList dataSet, string moveOriginatorAETitle, ushort moveOriginatorMessageID)
		{
			if (dataSet == null)
				throw new ArgumentNullException("dataSet");

			// Sorting puts the data set into ascending tag order before it is handed to the
			// message for encoding.
			dataSet.Sort();

			// The returned ID lets the caller match the later confirmation, which carries it back
			// as the message ID being responded to.
			ushort messageID = NextMessageID();

			Message message = new Message(Message.CommandId.CStoreRequest, messageID, pci, dataSet,
				(ushort)(ushort)Message.DataSetId.Present, Asn, AcceptedTsn);
			message.CommandSet.Add(new Element(VrDictionary.Tags.Priority, VR.US, (ushort)priority));
			// The data set must carry a SOP Instance UID, because its first value becomes the
			// affected SOP instance of the command.
			message.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, (string)dataSet.Get(VrDictionary.Tags.SopInstanceUid).GetValue(0)));
			message.CommandSet.Add(new Element(VrDictionary.Tags.MoveOriginatorApplicationEntityTitle, VR.AE, moveOriginatorAETitle));
			message.CommandSet.Add(new Element(VrDictionary.Tags.MoveOriginatorMessageId, VR.US, moveOriginatorMessageID));

			// The group length covers the encoded command elements, so it is added only after all
			// the others. The sort that follows moves it to the front of the command set.
			message.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(message.CommandSet, AcceptedTsn, false, false)));
			message.CommandSet.Sort();
			acse.Post(this, message);
			return messageID;
		}
		/// <summary>
		/// Store Request send a dataset to a remote store scp.
		/// </summary>
		public ushort StoreRequest(Priority priority, ElementList dataSet)
		{
			if (dataSet == null)
				throw new ArgumentNullException("dataSet");

			dataSet.Sort();

			ushort messageID = NextMessageID();

			Message message = new Message(Message.CommandId.CStoreRequest, messageID, pci, dataSet,
				(ushort)(ushort)Message.DataSetId.Present, Asn, AcceptedTsn);
			message.CommandSet.Add(new Element(VrDictionary.Tags.Priority, VR.US, (ushort)priority));
			message.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, (string)dataSet.Get(VrDictionary.Tags.SopInstanceUid).GetValue(0)));

			// As above, the group length is added last because it measures every command element
			// before it.
			message.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(message.CommandSet, AcceptedTsn, false, false)));
			message.CommandSet.Sort();
			acse.Post(this, message);
			return messageID;
		}
		/// <summary>
		/// Store Response, sends the remote store scu feedback
		/// </summary>
		public void StoreResponse(ushort msgID, Uid affectedSOPInstance, Status status)
		{
			StoreResponseMessage message = new StoreResponseMessage(msgID, pci, Asn, AcceptedTsn, affectedSOPInstance, status);

			acse.Post(this, message);
		}
		/// <summary>
		/// Store Response, sends the remote store scu feedback
		/// </summary>
		public void StoreResponse(ushort msgID, Uid affectedSOPInstance, Status status, uint offendingElement, string errorComment)
		{
			StoreResponseMessage storeResponseMessage = new StoreResponseMessage(msgID, pci, Asn, AcceptedTsn, affectedSOPInstance, status);
			storeResponseMessage.OffendingElement = offendingElement;
			storeResponseMessage.ErrorComment = errorComment;
			// Sorting puts the offending element and error comment into tag order with the rest of
			// the command set.
			storeResponseMessage.CommandSet.Sort();
			acse.Post(this, storeResponseMessage);
		}
		#endregion

		/// <summary>
		/// Method delegate for new c-store requests
		/// </summary>
		public delegate Message IndicationStart(StoreService service, ElementList commandSet);

		/// <summary> Assigns a delegate to handle new requests</summary>
		public IndicationStart IndicationStartHandler = null;
		/// <summary>
		/// This decides where a request's data set is collected, once its command set is known.
		/// </summary>
		public virtual Message OnIndicationStartHandler(object source, ElementList commandSet)
		{
			// With UseMemoryStreamOnly set, only the multi-frame abstract syntaxes listed here are
			// written to a temporary file. Every other class keeps collecting into the message
			// built during the command set.
			if (UseMemoryStreamOnly)
			{
				if (Asn == (Uid)WellKnownASNs.MultiFrameGrayscaleByteSecondaryCaptureImageStorage ||
						Asn == (Uid)WellKnownASNs.MultiFrameGrayscaleWordSecondaryCaptureImageStorage ||
						Asn == (Uid)WellKnownASNs.MultiFrameSingleBitSecondaryCaptureImageStorage ||
						Asn == (Uid)WellKnownASNs.MultiFrameTrueColorSecondaryCaptureImageStorage ||
						Asn == (Uid)WellKnownASNs.UltrasoundMultiframeImageStorage ||
						Asn == (Uid)WellKnownASNs.UltrasoundMultiframeImageStorageRETIRED ||
						Asn == (Uid)WellKnownASNs.VLMultiframeImageStorageRETIRED)
				{
					FileMessage message = new FileMessage(Message.MessageType.Indication, AcceptedTsn, Pci);
					message.PrivateDictionary = privateDictionary;
					message.CommandSet = commandSet;

					MetaDataIod metaDataIOD = new MetaDataIod(Asn, AcceptedTsn, message.AffectedSopInstanceUID,
						acse.NegotiableItems.ImplementationUID);
					metaDataIOD.ImplementationVersionName = acse.NegotiableItems.ImplementationVersionName;
					metaDataIOD.SourceApplicationEntityTitle = acse.Association.PeerAETitle;
					// Each file is named by a freshly generated UID, so concurrent requests in the
					// same cache directory do not share a file.
					string fileName = TemporaryCacheDirectory + "\\" + Uid.Generate(114368).ToString() + ".tmp";
					DicomFile file = new DicomFile(metaDataIOD, fileName);

					// From here on, the data set PDVs of this request go to the file stream
					// instead of memory.
					message.fstream = file.FileStream;
					return message;
				}
				else
				{
					return curMessage;
				}
			}

			{
				// When memory-only storage is off, every request is cached to a temporary file.
				FileMessage message = new FileMessage(Message.MessageType.Indication, AcceptedTsn, Pci);
				message.PrivateDictionary = privateDictionary;
				message.CommandSet = commandSet;

				MetaDataIod metaDataIOD = new MetaDataIod(Asn, AcceptedTsn, message.AffectedSopInstanceUID,
					acse.NegotiableItems.ImplementationUID);
				metaDataIOD.ImplementationVersionName = acse.NegotiableItems.ImplementationVersionName;
				metaDataIOD.SourceApplicationEntityTitle = acse.Association.PeerAETitle;
				string fileName = TemporaryCacheDirectory + "\\" + Uid.Generate(114368).ToString() + ".tmp";
				DicomFile file = new DicomFile(metaDataIOD, fileName);

				message.fstream = file.FileStream;
				return message;
			}
		}

		/// <summary>
		/// Level of storage support for this service
		/// </summary>
		public StorageLevel LevelOfSupport
		{
			get { return storageLevel; }
			set { storageLevel = value; }
		}

		/// <summary>
		/// Flags for Coerces Element support
		/// </summary>
		public bool CoercesElements
		{
			get { return coercesElements; }
			set { coercesElements = value; }
		}

		#region indication handler
		/// <summary>
		/// Decode implementation for store requests and responses
		/// </summary>
		public override void Decode(Pdv pdv)
		{
			if (pdv == null)
				throw new ArgumentNullException("pdv");

			// A message spans several PDVs. curMessage carries the partly decoded message between
			// calls and is reset to null once it has been delivered, so the next PDV starts a new
			// message.
			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}

			curMessage.OnRecieve(pdv);

			// Once the command set is complete, the command is known. A response has no data set
			// and is delivered at once. A request first gets the container that will receive its
			// data set.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast)
			{
				if (curMessage.Command == Message.CommandId.CStoreResponse)
				{
					OnConfirmation.Invoke(this, new MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else
				{
					// A handler assigned by the caller takes precedence over the virtual default.
					if (IndicationStartHandler != null)
						curMessage = IndicationStartHandler(this, curMessage.CommandSet);
					else
						curMessage = OnIndicationStartHandler(this, curMessage.CommandSet);
				}
			}

			// By the time of DataSetLast, curMessage is whatever the start handler returned, so
			// that handler must not return null.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
			{
				if (curMessage.Command == Message.CommandId.CStoreRequest)
				{
					try
					{
						// If a subscriber throws, the message is still closed and cleared before
						// the exception propagates, so the next PDV does not append to it.
						OnIndication.Invoke(this, new MessageEventArgs(curMessage));
					}
					catch (Exception)
					{
						curMessage.Close();
						curMessage = null;
						throw;
					}
					curMessage.Close();
					curMessage = null;
				}
			}
		}
		#endregion

		#region Message
		/// <summary>
		/// Special case of a message for holding StoreResponse object.
		/// </summary>
		internal class StoreResponseMessage : Message
		{
			#region StoreResponseMessage functions
			public StoreResponseMessage(TransferSyntax tsn, byte pci) : base(tsn, pci)
			{}

			public StoreResponseMessage(ushort msgID, byte pci,
					AbstractSyntax asn, TransferSyntax tsn, Uid affectedSOPInstance, Status status)
				: base(Message.CommandId.CStoreResponse, msgID, pci,
				null, (ushort)(ushort)Message.DataSetId.NotPresent, asn, tsn)
			{
				this.Status = status;
				AffectedSopInstanceUID = affectedSOPInstance;
				// The group length is computed after Status and the affected SOP instance are set,
				// so that it covers them.
				commandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL,
					StreamWriter.CalculateGroupLength(commandSet, tsn, false, false)));
				commandSet.Sort();
			}
			#endregion

			#region Values
			public Status Status
			{
				get
				{
					// This assumes a Status element exists. The response constructor always sets
					// one.
					return (Status)commandSet.Get(VrDictionary.Tags.Status).GetValue(0);
				}
				set
				{
					// Setting the status replaces the first value of an existing Status element,
					// so the command set never holds two.
					if (commandSet.Exists(VrDictionary.Tags.Status))
					{
						commandSet.Get(VrDictionary.Tags.Status).SetValue(0, (ushort)value);
					}
					else
					{
						commandSet.Add(new Element(VrDictionary.Tags.Status, VR.US, (ushort)value));
					}
				}
			}
			public uint OffendingElement
			{
				get
				{
					// A missing or empty offending element reads as 0.
					if (!commandSet.Exists(VrDictionary.Tags.OffendingElement))
						return 0;

					Element e = commandSet.Get(VrDictionary.Tags.OffendingElement);

					if (e.VM == 0)
						return 0;

					return (uint)e.GetValue(0);
				}
				set
				{
					if (!commandSet.Exists(VrDictionary.Tags.OffendingElement))
					{
						commandSet.Add(new Element(VrDictionary.Tags.OffendingElement, VR.AT, value));
						return;
					}
					commandSet.Get(VrDictionary.Tags.OffendingElement).SetValue(0, value);
				}
			}
			public string ErrorComment
			{
				get
				{
					// A missing or empty error comment reads as null.
					if (!commandSet.Exists(VrDictionary.Tags.ErrorComment))
						return null;

					Element e = commandSet.Get(VrDictionary.Tags.ErrorComment);

					if (e.VM == 0)
						return null;

					return (string)e.GetValue(0);
				}
				set
				{
					if (!commandSet.Exists(VrDictionary.Tags.ErrorComment))
					{
						commandSet.Add(new Element(VrDictionary.Tags.ErrorComment, VR.LO, value));
						return;
					}
					commandSet.Get(VrDictionary.Tags.ErrorComment).SetValue(0, value);
				}
			}
			#endregion
		}
		#endregion
	}
}
