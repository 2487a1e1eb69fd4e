/*
 * Offers the Retrieve Modality Performed Procedure Step SOP as a normalized service whose only
 * operation here is N-GET. Get sends a request through the base class. Decode assembles incoming
 * PDVs into curMessage and raises OnGetIndication for a received request or OnGetConfirmation for
 * a received response.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Ris
{
	public class RetrieveModalityPerformedProcedureStepService : NormalizedService
	{
		public static readonly AbstractSyntax RetrieveModalityPerformedProcedureStepSOP = new AbstractSyntax("1.2.840.10008.3.1.2.3.4", "Retrieve Modality Performed Procedure Step SOP");

		public RetrieveModalityPerformedProcedureStepService(DicomService.Role role, TransferSyntax tsn)
			: base(RetrieveModalityPerformedProcedureStepSOP, role, tsn)
		{
		}

		public RetrieveModalityPerformedProcedureStepService(DicomService.Role role, List<TransferSyntax> tsns)
			: base(RetrieveModalityPerformedProcedureStepSOP, role, tsns)
		{
		}

		/// <summary>
		/// A GetIndication happens on the server, and should be responded to with a GetResponse
		/// </summary>
		public event EventHandler<DicomService.MessageEventArgs> OnGetIndication;

		/// <summary>
		/// A GetConfirmation happens on the client, after a Get request has been sent and a response has been received.
		/// </summary>
		public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation;

		/// <summary>
		/// Passes the call to NGetRequest with this service's abstract syntax and returns that
		/// call's result.
		/// </summary>
		public ushort Get(Uid instanceUID, ElementList iod)
		{
			return NGetRequest(instanceUID, iod, Asn);
		}

		public override void Decode(Pdv pdv)
		{
			if (pdv == null) throw new ArgumentNullException("pdv");

			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}

			curMessage.OnRecieve(pdv);
			// A message is complete either at its last data set PDV or, when its data set type is
			// 0x0101 (no data set), at its last command set PDV.
			if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) ||
				(pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x0101))
			{
				switch (curMessage.Command)
				{
					case Message.CommandId.NGetRequest:
						OnGetIndication(this, new DicomService.MessageEventArgs(curMessage));
						break;
					case Message.CommandId.NGetResponse:
						OnGetConfirmation(this, new DicomService.MessageEventArgs(curMessage));
						break;
					default:
						throw new ArgumentException("Invalid Action");
				}

				// Clearing curMessage makes the next Decode call start a new message.
				curMessage = null;
			}
		}
	}
}
