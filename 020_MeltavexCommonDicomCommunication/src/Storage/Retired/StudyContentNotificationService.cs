using System;
using System.Collections.Generic;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Storage.Retired
{
	/// <summary>
	/// Represents Study Content Notification SOP class
	/// PS 3.4, Annex B.1
	/// </summary>
	public class StudyContentNotificationService : DicomService
	{
		#region StudyContentNotification
		/// <summary>
		/// PS 3.4 ANNEX B.5
		/// The Study Content Notification SOP Class supports the recording of specific results that are related to an Image referenced within the Requested Procedure.
		/// The Study Content Notification SOP Class uses the DIMSE service Notify.
		/// </summary>
		public static readonly AbstractSyntax StudyContentNotificationSOP =
			new AbstractSyntax("1.2.840.10008.1.9", "Study Content Notification SOP");

		#endregion

		public StudyContentNotificationService(Role role, TransferSyntax tsn)
			: base(StudyContentNotificationSOP, role, tsn)
		{ }
		public StudyContentNotificationService(Role role, List<TransferSyntax> tsns)
		  : base(StudyContentNotificationSOP, role, tsns)
		{ }

		#region N-EVENT-REPORT-RQ / N-EVENT-REPORT-RSP

		public ushort NotifyRequest(ElementList iod)
		{
			ushort msgID = NextMessageID();

			// The IOD is posted as the data set of the request, and the returned ID identifies the
			// matching response.
			Message message = new Message(Message.CommandId.CStoreRequest, msgID, pci, iod,
				(ushort)(ushort)Message.DataSetId.Present, Asn, AcceptedTsn);
			message.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL,
				StreamWriter.CalculateGroupLength(message.CommandSet, AcceptedTsn, false, false)));
			message.CommandSet.Sort();
			acse.Post(this, message);
			return msgID;
		}
		public void NotifyResponse(ushort messageID, ElementList status)
		{
			Message message = new Message(Message.CommandId.CStoreResponse, messageID, pci, null,
				(ushort)(ushort)Message.DataSetId.NotPresent, Asn, AcceptedTsn);
			// The caller's status elements are merged into the command set before the group length
			// is computed, so the length includes them.
			message.CommandSet.AddRange(status);
			message.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL,
				StreamWriter.CalculateGroupLength(message.CommandSet, AcceptedTsn, false, false)));
			message.CommandSet.Sort();
			acse.Post(this, message);
		}
		#endregion

		/// <summary>
		/// Occurs when a remote client receives a new data set
		/// </summary>
		public event EventHandler<MessageEventArgs> OnConfirmation;
		public event EventHandler<MessageEventArgs> OnIndication;

		#region Indication DataSetLast / CommandSetLast
		/// <summary>
		/// Decode of a Message, translates bytes to a Message
		/// </summary>
		public override void Decode(Pdv pdv)
		{
			if (pdv == null)
				throw new ArgumentNullException("pdv");

			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}
			curMessage.OnRecieve(pdv);

			// A message with no data set (data set type 0x0101) is complete at the end of its
			// command set. Any other message waits for DataSetLast.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
				(pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x101))
			{
				if (curMessage.Command == Message.CommandId.CStoreResponse)
				{
					OnConfirmation(this, new MessageEventArgs(curMessage));
				}
				// here are the event reports / notification; the server callback
				else
				{
					OnIndication(this, new MessageEventArgs(curMessage));
				}
				// Subscribers receive the message before it is dropped. Here it is only cleared,
				// not closed.
				curMessage = null;
			}
		}
		#endregion
	}
}
