/*
 * Implements both sides of the DICOM Modality Worklist C-FIND exchange. FindRequest and
 * FindResponse build command messages from the caller's element lists, add a group length and post
 * them through the shared acse connection. Decode gathers incoming PDVs into curMessage until a
 * message is complete, then raises OnFindIndication for a request or OnFindConfirmation for a
 * response. curMessage carries state between Decode calls and is reset to null once an event has
 * received it.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomCommunications.QueryRetrieve;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Ris
{
	public class ModalityWorklistManagementService : QueryRetrieveBaseService
	{
		public static readonly AbstractSyntax ModalityWorklistManagementSOP = new AbstractSyntax("1.2.840.10008.5.1.4.31", "Modality Worklist Management SOP");

		public ModalityWorklistManagementService(DicomService.Role role, TransferSyntax tsn)
			: base(ModalityWorklistManagementSOP, role, tsn)
		{
		}

		public ModalityWorklistManagementService(DicomService.Role role, List<TransferSyntax> tsns)
			: base(ModalityWorklistManagementSOP, role, tsns)
		{
		}

		public event EventHandler<DicomService.MessageEventArgs> OnFindConfirmation;

		public event EventHandler<DicomService.MessageEventArgs> OnFindIndication;

		/// <summary>
		/// Returns the message ID assigned to this request, after sorting the caller's iod in
		/// place.
		/// </summary>
		public ushort FindRequest(ElementList iod, Priority priority)
		{
			if (iod == null) throw new ArgumentNullException("iod");

			iod.Sort();

			var id = NextMessageID();
			var req = new Message(Message.CommandId.CFindRequest, id, pci, iod, (ushort)0x0102, Asn, AcceptedTsn);
			req.CommandSet.Add(new Element(VrDictionary.Tags.Priority, VR.US, (ushort)priority));

			// The group length must be computed only after every other command element is present,
			// or it would leave out Priority; the sort that follows puts it back into tag order.
			req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
			req.CommandSet.Sort();

			acse.Post(this, req);

			return id;
		}

		public void FindResponse(ElementList status, ElementList match, ushort messageID)
		{
			FindResponse(status, match, messageID, false);
		}

		/// <summary>
		/// A non-null match sends one result with its data set and passes on the caller's post
		/// flag; a null match sends a closing response without a data set and always posts with
		/// true.
		/// </summary>
		public void FindResponse(ElementList status, ElementList match, ushort messageID, bool post)
		{
			if (status == null) throw new ArgumentNullException("status");

			status.Sort();
			if (match != null)
			{
				match.Sort();
				var rsp = new Message(Message.CommandId.CFindResponse, messageID, pci, match, (ushort)0x0001, Asn, AcceptedTsn);
				rsp.CommandSet.AddRange(status);
				rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
				rsp.CommandSet.Sort();
				acse.Post(this, rsp, post);
			}
			else
			{
				// 0x0101 is the DICOM data set type meaning that no data set follows, which
				// matches the null element list.
				var rsp = new Message(Message.CommandId.CFindResponse, messageID, pci, (ElementList)null, (ushort)0x0101, Asn, AcceptedTsn);
				rsp.CommandSet.AddRange(status);
				rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
				rsp.CommandSet.Sort();
				acse.Post(this, rsp, true);
			}
		}

		public override void Decode(Pdv pdv)
		{
			if (pdv == null) throw new ArgumentNullException("pdv");

			// curMessage persists across calls so that a message split over several PDVs is
			// assembled before it is reported.
			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}

			curMessage.OnRecieve(pdv);
			// A message whose data set type is 0x0101 is complete when its command set ends,
			// because no data set PDVs follow; such a message with any command other than a C-FIND
			// request or response throws.
			if ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) && (curMessage.DataSetType == 0x0101))
			{
				if (curMessage.Command == Message.CommandId.CFindResponse)
				{
					// The event is raised without a null check, so a handler must be attached
					// before messages arrive.
					OnFindConfirmation(this, new DicomService.MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else if (curMessage.Command == Message.CommandId.CFindRequest)
				{
					OnFindIndication(this, new DicomService.MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else
				{
					throw new ArgumentException("Invalid Action");
				}
			}

			// A message that carries a data set is complete only at its last data set PDV; for
			// commands other than C-FIND, nothing is raised here.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
			{
				if (curMessage.Command == Message.CommandId.CFindResponse)
				{
					OnFindConfirmation(this, new DicomService.MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else if (curMessage.Command == Message.CommandId.CFindRequest)
				{
					OnFindIndication(this, new DicomService.MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
			}
		}
	}
}
