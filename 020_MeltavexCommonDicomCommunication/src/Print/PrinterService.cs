using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print {

/// <summary>Implementation of Printer Services.</summary>
public class PrinterService : NormalizedService {
	/// <summary>Printer SOP Class</summary>
	public static readonly AbstractSyntax PrinterSOPClass =
		new AbstractSyntax("1.2.840.10008.5.1.1.16", "Printer SOP Class");

	/// <summary>Printer SOP Instance</summary>
	public static readonly AbstractSyntax PrinterSOPInstance =
		new AbstractSyntax("1.2.840.10008.5.1.1.17", "Printer SOP Instance");

	/// <summary>Event type</summary>
	public enum PrinterEventType : ushort {
		/// <summary>Normal printer event</summary>
		Normal = 1,
		/// <summary>Printer warning</summary>
		Warning = 2,
		/// <summary>Printer failure</summary>
		Failure = 3
	}

	/// <summary>Created new Printer Service.</summary>
	public PrinterService(Role role, TransferSyntax tsn)
			: base(PrinterSOPClass, role, tsn) {
	}

	/// <summary>Created new Printer Service.</summary>
	public PrinterService(Role role, System.Collections.Generic.List<TransferSyntax> tsns)
			: base(PrinterSOPClass, role, tsns) {
	}

	/// <summary>Requests printer status</summary>
	public ushort Get(ElementList iod) {
		// The request always targets the well-known Printer SOP Instance rather than a
		// caller-supplied instance UID; the returned value is the message ID used to match the
		// confirmation.
		return NGetRequest(PrinterSOPInstance, iod, Asn);
	}

	/// <summary>Received after printer status request</summary>
	public event EventHandler<MessageEventArgs> OnGetConfirmation;

	/// <summary>Received to request printer status</summary>
	public event EventHandler<MessageEventArgs> OnGetIndication;

	/// <summary>Set response to printer status</summary>
	public void GetResponse(ElementList status, ElementList iod, ushort msgID) {
		NGetResponse(status, iod, msgID, PrinterSOPInstance, Asn);
	}

	/// <summary>
	/// Backing delegates for the event-report events, so Decode can pick one by event type; a null
	/// field means no subscriber.
	/// </summary>
	private EventHandler<MessageEventArgs> OnNormalConfirmation_;
	private EventHandler<MessageEventArgs> OnNormalIndication_;
	private EventHandler<MessageEventArgs> OnWarningConfirmation_;
	private EventHandler<MessageEventArgs> OnWarningIndication_;
	private EventHandler<MessageEventArgs> OnFailureConfirmation_;
	private EventHandler<MessageEventArgs> OnFailureIndication_;

	/// <summary>Sets the printer event response</summary>
	public void EventResponse(ElementList status, ushort msgID, PrinterEventType type) {
		// The event type is echoed back in the response so the requester can route the
		// confirmation to the matching Normal, Warning or Failure handler.
		NEventResponse(status, msgID, PrinterSOPInstance, Asn, (ushort)type);
	}

	/// <summary>Requests for a normal status printer event report</summary>
	public ushort Normal(ElementList iod) {
		return NEventRequest(PrinterSOPInstance, Asn, iod, (ushort)PrinterEventType.Normal);
	}
	/// <summary>Received after sending a Normal Event Report</summary>
	public event EventHandler<MessageEventArgs> OnNormalConfirmation {
		add { OnNormalConfirmation_ += value; }
		remove { OnNormalConfirmation_ -= value; }
	}
	/// <summary>Received after receiving a Normal Event Report</summary>
	public event EventHandler<MessageEventArgs> OnNormalIndication {
		add { OnNormalIndication_ += value; }
		remove { OnNormalIndication_ -= value; }
	}

	/// <summary>Requests for a warning status printer event report</summary>
	public ushort Warning(ElementList iod) {
		return NEventRequest(PrinterSOPInstance, Asn, iod, (ushort)PrinterEventType.Warning);
	}
	/// <summary>Received after sending a Warning Event Report</summary>
	public event EventHandler<MessageEventArgs> OnWarningConfirmation {
		add { OnWarningConfirmation_ += value; }
		remove { OnWarningConfirmation_ -= value; }
	}
	/// <summary>Received after receiving a Warning Event Report</summary>
	public event EventHandler<MessageEventArgs> OnWarningIndication {
		add { OnWarningIndication_ += value; }
		remove { OnWarningIndication_ -= value; }
	}

	/// <summary>Requests for a failure status printer event report</summary>
	public ushort Failure(ElementList iod) {
		return NEventRequest(PrinterSOPInstance, Asn, iod, (ushort)PrinterEventType.Failure);
	}
	/// <summary>Received after sending a Failure Event Report</summary>
	public event EventHandler<MessageEventArgs> OnFailureConfirmation {
		add { OnFailureConfirmation_ += value; }
		remove { OnFailureConfirmation_ -= value; }
	}
	/// <summary>Received after receiving a Failure Event Report</summary>
	public event EventHandler<MessageEventArgs> OnFailureIndication {
		add { OnFailureIndication_ += value; }
		remove { OnFailureIndication_ -= value; }
	}

	/// <summary>Decodes an incoming <see cref="Pdv" /> message.</summary>
	public override void Decode(Pdv pdv) {
		if (pdv == null)
			throw new ArgumentNullException("pdv");
		// A message can span several PDVs, so it is created on the first fragment and reused until
		// the last one completes it.
		if (curMessage == null) {
			curMessage = new Message(AcceptedTsn, pci);
			curMessage.PrivateDictionary = privateDictionary;
		}
		curMessage.OnRecieve(pdv);
		// Dispatch only once the message is complete: after the last data-set fragment, or after
		// the last command fragment when the data-set type is 0x101, which marks a command with no
		// data set.
		if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
				|| (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x101)) {
			switch (curMessage.Command) {
				case Message.CommandId.NGetRequest:
					// Events are raised without a null check, so a message arriving with no
					// subscriber throws NullReferenceException.
					OnGetIndication(this, new MessageEventArgs(curMessage));
					break;
				case Message.CommandId.NGetResponse:
					OnGetConfirmation(this, new MessageEventArgs(curMessage));
					break;
				case Message.CommandId.NEventReportRequest:
					// The event type comes from the first value of Event Type ID in the command
					// set; a value outside 1 to 3 falls to the default branch and throws.
					PrinterEventType eventType =
						(PrinterEventType)curMessage.CommandSet.Get(
						VrDictionary.Tags.EventTypeId).GetValue(0);
					switch (eventType) {
						case PrinterEventType.Normal:
							OnNormalIndication_(this, new MessageEventArgs(curMessage));
							break;
						case PrinterEventType.Warning:
							OnWarningIndication_(this, new MessageEventArgs(curMessage));
							break;
						case PrinterEventType.Failure:
							OnFailureIndication_(this, new MessageEventArgs(curMessage));
							break;
						default:
							throw new ArgumentException("Invalid Action");
					}
					break;
				case Message.CommandId.NEventReportResponse:
					PrinterEventType responseType =
						(PrinterEventType)curMessage.CommandSet.Get(
						VrDictionary.Tags.EventTypeId).GetValue(0);
					switch (responseType) {
						case PrinterEventType.Normal:
							OnNormalConfirmation_(this, new MessageEventArgs(curMessage));
							break;
						case PrinterEventType.Warning:
							OnWarningConfirmation_(this, new MessageEventArgs(curMessage));
							break;
						case PrinterEventType.Failure:
							OnFailureConfirmation_(this, new MessageEventArgs(curMessage));
							break;
						default:
							throw new ArgumentException("Invalid Action");
					}
					break;
				default:
					throw new ArgumentException("Invalid Action");
			}
			// Cleared only after dispatch; if a handler throws, the partial message remains and
			// the next PDV is appended to it.
			curMessage = null;
		}
	}

}

}
