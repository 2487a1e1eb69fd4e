using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomCommunications.Ris;
using Meltavex.Common.DicomCommunications.QueryRetrieve;
namespace Meltavex.Common.DicomCommunications.Ris
{
	/// <summary>
	/// A SCU or SCP service class for RIS General Purpose Worklist Information Model - Find
	/// </summary>
	public class GeneralPurposeWorklistService : QueryRetrieveBaseService
	{
		public static readonly AbstractSyntax GeneralPurposeWorklistSOP = new AbstractSyntax("1.2.840.10008.5.1.4.32.1","General Purpose Worklist SOP");


		/// <summary>
		/// Creat an instance of the GeneralPurposeWorklistService with just the accepted transfer syntax
		/// to use as a SCU or SCP
		/// </summary>
		public GeneralPurposeWorklistService(DicomService.Role role, TransferSyntax tsn) : 
			base(GeneralPurposeWorklistSOP,role,tsn)
		{
		}
		/// <summary>
		/// Creat an instance of the GeneralPurposeWorklistService with a list of acceptable transfer syntaxes
		/// to use as a SCU or SCP
		/// </summary>
		public GeneralPurposeWorklistService(DicomService.Role role, List<TransferSyntax> tsns) : 
			base(GeneralPurposeWorklistSOP,role,tsns)
		{
		}
		/// <summary>
		/// As a SCU send a RIS General Purpose Worklist Information Model - Find request
		/// </summary>
		public ushort FindRequest(ElementList iod, QueryRetrieveBaseService.Priority priority)
		{
			if(iod==null) { throw new ArgumentNullException("iod"); }
			// Sorting puts the query elements in tag order before the message is built.
			iod.Sort();
			ushort id = DicomService.NextMessageID();
			Message req = new Message(Message.CommandId.CFindRequest,id,pci,iod,(ushort)(ushort)Message.DataSetId.Present,Asn,AcceptedTsn);
			// Priority travels as a US command element; the shorter overload sends Medium.
			req.CommandSet.Add(new Element(VrDictionary.Tags.Priority,VR.US,(ushort)priority));
			// The group length is computed over the command set as built so far, so it must be
			// added after every other command element; the sort then places it first.
			req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,VR.UL,StreamWriter.CalculateGroupLength(req.CommandSet,AcceptedTsn,false,false)));
			req.CommandSet.Sort();
			acse.Post(this,req);
			return id;
		}
		/// <summary>
		/// As a SCU send a RIS General Purpose Worklist Information Model - Find request using default "MED" priority
		/// </summary>
		public ushort FindRequest(ElementList iod)
		{
			return FindRequest(iod,QueryRetrieveBaseService.Priority.Medium);
		}
		/// <summary>
		/// As a SCP send a RIS General Purpose Worklist Information Model - Find response
		/// </summary>
		public void FindResponse(ElementList status, ElementList match, ushort messageID)
		{
			if(status==null) { throw new ArgumentNullException("status"); }
			status.Sort();
			if(match!=null)
			{
				match.Sort();
				// A match means more results follow, so a data set is attached; with no match the
				// final status goes out with the data set marked absent.
				Message rsp = new Message(Message.CommandId.CFindResponse,messageID,pci,match,(ushort)(ushort)Message.DataSetId.Present,Asn,AcceptedTsn);
				// The caller's status elements are merged into the command set, so they must hold
				// only command group elements.
				rsp.CommandSet.AddRange(status);
				rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,VR.UL,StreamWriter.CalculateGroupLength(rsp.CommandSet,AcceptedTsn,false,false)));
				rsp.CommandSet.Sort();
				acse.Post(this,rsp);
			}
			else
			{
				Message rsp = new Message(Message.CommandId.CFindResponse,messageID,pci,match,(ushort)(ushort)Message.DataSetId.NotPresent,Asn,AcceptedTsn);
				rsp.CommandSet.AddRange(status);
				rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,VR.UL,StreamWriter.CalculateGroupLength(rsp.CommandSet,AcceptedTsn,false,false)));
				rsp.CommandSet.Sort();
				acse.Post(this,rsp);
			}
		}
		public event EventHandler<MessageEventArgs> OnFindConfirmation;
		public event EventHandler<MessageEventArgs> OnFindIndication;

		/// <summary>
		/// The porocessor, takes uncompleted Pdvs and tries to tie together the Messages.  Once an entire
		/// Message is received the appropriate event is fired.
		/// </summary>
		public override void Decode(Pdv pdv)
		{
			if(pdv==null) { throw new ArgumentNullException("pdv"); }
			// One Message is reassembled across calls; it is created on the first fragment and
			// cleared only after its event fires, so fragments of a message must arrive in order
			// on this service.
			if(curMessage==null)
			{ 
				curMessage = new Message(AcceptedTsn,pci);
				curMessage.PrivateDictionary = privateDictionary;
			}
			curMessage.OnRecieve(pdv);
			// A command with no data set is complete at its last command fragment; otherwise
			// completion waits for the last data set fragment below.
			if(pdv.ControlHeader==Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType==(ushort)(ushort)Message.DataSetId.NotPresent)
			{
				if(curMessage.Command==Message.CommandId.CFindResponse)
				{
					// Both events are raised without a null check, so a handler must be attached
					// before any response or request arrives.
					OnFindConfirmation(this,new MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else if(curMessage.Command==Message.CommandId.CFindRequest)
				{
					OnFindIndication(this,new MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else
					throw new ArgumentException("Invalid Action");
			}
			// Reached only for messages carrying a data set; the one above has already been
			// cleared when it completed at its command fragment.
			if(pdv.ControlHeader==Pdv.ControlHeaderId.DataSetLast)
			{
				if(curMessage.Command==Message.CommandId.CFindResponse)
				{
					OnFindConfirmation(this,new MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else if(curMessage.Command==Message.CommandId.CFindRequest)
				{
					OnFindIndication(this,new MessageEventArgs(curMessage));
					curMessage.Close();
					curMessage = null;
				}
				else
					throw new ArgumentException("Invalid Action");
			}
		}
	}
}
