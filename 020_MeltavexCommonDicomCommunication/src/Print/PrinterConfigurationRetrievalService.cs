using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print {

/// <summary>Service to retrieve the configuration for a print service class user from a printer.</summary>
public class PrinterConfigurationRetrievalService : NormalizedService {
	/// <summary>Normalized Service Class UID for printer configuration retrieval</summary>
	public static readonly AbstractSyntax PrinterConfigurationRetrievalSOP =
		new AbstractSyntax("1.2.840.10008.5.1.1.16.376", "Printer Configuration Retrieval SOP");

	/// <summary>
	/// Well-known instance UID used as the target of every N-GET this service sends.
	/// </summary>
	public static readonly AbstractSyntax PrinterConfigurationRetrievalSOPInstance =
		new AbstractSyntax("1.2.840.10008.5.1.1.17.376", "Printer Configuration Retrieval SOP Instance");

	/// <summary>Created new Printer configuration retrieval Service.</summary>
	public PrinterConfigurationRetrievalService(Role role, TransferSyntax tsn)
			: base(PrinterConfigurationRetrievalSOP, role, tsn) {
	}

	/// <summary>Created new Printer configuration retrival Service.</summary>
	public PrinterConfigurationRetrievalService(Role role, System.Collections.Generic.List<TransferSyntax> tsns)
			: base(PrinterConfigurationRetrievalSOP, role, tsns) {
	}

	/// <summary>Requests printer configuration</summary>
	public ushort Get(ElementList iod) {
		// Returns the message ID, which the caller matches against the confirmation.
		return NGetRequest(PrinterConfigurationRetrievalSOPInstance, iod, Asn);
	}

	/// <summary>Received after printer configuration request</summary>
	public event EventHandler<MessageEventArgs> OnGetConfirmation;

	/// <summary>Received to request printer configuration</summary>
	public event EventHandler<MessageEventArgs> OnGetIndication;

	/// <summary>Set response to printer configuration request</summary>
	public void GetResponse(ElementList status, ElementList iod, ushort msgID) {
		NGetResponse(status, iod, msgID, PrinterConfigurationRetrievalSOPInstance, Asn);
	}

	/// <summary>Decodes an incoming <see cref="Pdv" /> message.</summary>
	public override void Decode(Pdv pdv) {
		if (pdv == null)
			throw new ArgumentNullException("pdv");
		// Accumulates PDV fragments into one message until the final fragment arrives.
		if (curMessage == null) {
			curMessage = new Message(AcceptedTsn, pci);
			curMessage.PrivateDictionary = privateDictionary;
		}
		curMessage.OnRecieve(pdv);
		// Complete after the last data-set fragment, or after the last command fragment when
		// data-set type 0x101 marks a command with no data set.
		if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
				|| (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x101)) {
			switch (curMessage.Command) {
				case Message.CommandId.NGetRequest:
					// Raised without a null check; with no subscriber this throws.
					OnGetIndication(this, new MessageEventArgs(curMessage));
					break;
				case Message.CommandId.NGetResponse:
					OnGetConfirmation(this, new MessageEventArgs(curMessage));
					break;
				default:
					// Only N-GET is valid for this SOP class; any other command ends decoding with
					// an exception and leaves the partial message in place.
					throw new System.InvalidOperationException("Invalid operation for Printer Configuration Retrieval");
			}
			curMessage = null;
		}
	}
}

}
