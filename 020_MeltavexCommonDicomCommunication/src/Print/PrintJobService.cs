/*
 * Handles the Print Job service on a DICOM association. It sends N-GET and N-EVENT-REPORT messages
 * through the base class and turns incoming fragments back into .NET events. Decode gathers PDVs
 * into curMessage until the last fragment arrives. It then reads the command and, for event
 * reports, the event type id, and raises one private event: requests raise the Indication events
 * and responses raise the Confirmation events. Subscribers reach these private events through
 * public add/remove accessors that update them with a compare-and-swap loop.
 */
using System;

using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomData;
using DicomService = Meltavex.Common.DicomCommunications.DicomService;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
  public class PrintJobService : NormalizedService
  {
    /// <summary>
    /// Both constructors pass this abstract syntax to the base class, so every instance of the
    /// service works under this one SOP class.
    /// </summary>
    public static readonly AbstractSyntax PrintJobSOPClass = new AbstractSyntax("1.2.840.10008.5.1.1.14", "Print Job SOP Class");

    /// <summary>
    /// The enum is backed by ushort so a value casts straight to and from the EventTypeId field.
    /// Decode handles only these four values and throws InvalidOperationException for any other,
    /// for example 5.
    /// </summary>
    public enum PrintJobEventType : ushort 
    {
      Pending = 1,
      Printing = 2,
      Done = 3,
      Failure = 4
    };

    /// <summary>
    /// Builds the service for one role with a single transfer syntax. The other constructor takes a
    /// list of transfer syntaxes instead.
    /// </summary>
    public PrintJobService(DicomService.Role role, TransferSyntax tsn)
      : base(PrintJobSOPClass, role, tsn) 
    { 
    }

    public PrintJobService(DicomService.Role role, System.Collections.Generic.List<TransferSyntax> tsns)
      : base(PrintJobSOPClass, role, tsns) 
    { 
    }

    /// <summary>
    /// Answers an event report by sending an N-EVENT-REPORT response with the status, the request's
    /// message id and instance UID, and the event type cast to ushort. For example, Done is sent as
    /// 3.
    /// </summary>
    public void EventResponse(ElementList status, ushort msgID, Uid instanceUID, PrintJobEventType type)
    {
      NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
    }

    /// <summary>
    /// Backing event for OnPendingConfirmation. Decode raises it for a complete N-EVENT-REPORT
    /// response whose event type is Pending.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnPendingConfirm;
    public event EventHandler<DicomService.MessageEventArgs> OnPendingConfirmation
    {
      // Lock-free add: the loop reads the current delegate, builds the combined one, and stores it
      // only if the field still holds what was read. If another thread changed the field in
      // between, CompareExchange returns a different value and the loop retries, so no
      // subscription is lost. Every accessor below uses the same pattern, with Delegate.Remove for
      // unsubscribing.
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPendingConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnPendingConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPendingConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnPendingConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for a complete N-EVENT-REPORT request whose event type is Pending.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnPendingIndica;
    public event EventHandler<DicomService.MessageEventArgs> OnPendingIndication
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPendingIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnPendingIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPendingIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnPendingIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT response whose event type is Printing.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnPrintingConfirm;
    public event EventHandler<DicomService.MessageEventArgs> OnPrintingConfirmation
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPrintingConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnPrintingConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPrintingConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnPrintingConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT request whose event type is Printing.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnPrintingIndica;
    public event EventHandler<DicomService.MessageEventArgs> OnPrintingIndication
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPrintingIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnPrintingIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnPrintingIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnPrintingIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT response whose event type is Done.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnDoneConfirm;
    public event EventHandler<DicomService.MessageEventArgs> OnDoneConfirmation
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnDoneConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnDoneConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnDoneConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnDoneConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT request whose event type is Done.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnDoneIndica;
    public event EventHandler<DicomService.MessageEventArgs> OnDoneIndication 
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnDoneIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnDoneIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnDoneIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnDoneIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT response whose event type is Failure.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnFailureConfirm;
    public event EventHandler<DicomService.MessageEventArgs> OnFailureConfirmation
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnFailureConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnFailureConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnFailureConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnFailureConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode for an N-EVENT-REPORT request whose event type is Failure.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnFailureIndica;
    public event EventHandler<DicomService.MessageEventArgs> OnFailureIndication
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnFailureIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnFailureIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnFailureIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnFailureIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Sends an N-GET request for the given instance through the base class and returns the ushort
    /// that NGetRequest gives back. The answer later arrives through Decode and raises
    /// OnGetConfirmation.
    /// </summary>
    public ushort Get(Uid instanceUID, ElementList iod)
    {
      return NGetRequest(instanceUID, iod, Asn);
    }

    /// <summary>
    /// Raised by Decode once a complete N-GET response has been assembled.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnGetConfirm;
    public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnGetConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnGetConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnGetConfirm; } while (System.Threading.Interlocked.CompareExchange(ref OnGetConfirm, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Raised by Decode once a complete N-GET request has been assembled. A handler can answer it
    /// with GetResponse.
    /// </summary>
    private event EventHandler<DicomService.MessageEventArgs> OnGetIndica;
    public event EventHandler<DicomService.MessageEventArgs> OnGetIndication
    {
      add { EventHandler<DicomService.MessageEventArgs> d; do { d = OnGetIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnGetIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(d, value), d) != d); }
      remove { EventHandler<DicomService.MessageEventArgs> d; do { d = OnGetIndica; } while (System.Threading.Interlocked.CompareExchange(ref OnGetIndica, (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(d, value), d) != d); } 
    }

    /// <summary>
    /// Sends the N-GET response with the status and the requested attributes in iod, echoing msgID
    /// and instanceUID from the request.
    /// </summary>
    public void GetResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID)
    {
      NGetResponse(status, iod, msgID, instanceUID, Asn);
    }

    /// <summary>
    /// Called once per received PDV. A message can span several PDVs, so the partly built message
    /// is kept in curMessage between calls.
    /// </summary>
    public override void Decode(Pdv pdv)
    {
      if (pdv == null) { throw new ArgumentNullException("pdv"); }

      // The first fragment starts a new message using the accepted transfer syntax and the
      // presentation context id. The private dictionary is attached so private tags in the message
      // can be read.
      if (curMessage == null)
      {
        curMessage = new Message(AcceptedTsn, pci);
        curMessage.PrivateDictionary = privateDictionary;
      }
      // Hands this fragment to the message being assembled.
      curMessage.OnRecieve(pdv);
      // A message is complete after its last data-set fragment, or after its last command fragment
      // when the command says no data set follows. For example, an N-GET request with DataSetType
      // NotPresent is dispatched on CommandSetLast, while one carrying a data set waits for
      // DataSetLast.
      if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
        (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
      {
        // Only N-GET and N-EVENT-REPORT requests and responses are dispatched. Any other command
        // throws InvalidOperationException.
        switch (curMessage.Command)
        {
          case Message.CommandId.NGetRequest: OnGetIndica(this, new DicomService.MessageEventArgs(curMessage)); break;
          case Message.CommandId.NGetResponse: OnGetConfirm(this, new DicomService.MessageEventArgs(curMessage)); break;
          case Message.CommandId.NEventReportRequest:
            // The event type is the first value of the EventTypeId element in the command set. For
            // example, 2 selects Printing and raises OnPrintingIndica.
            PrintJobEventType eventType = (PrintJobEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0);
            switch (eventType)
            {
              case PrintJobEventType.Pending: OnPendingIndica(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Printing: OnPrintingIndica(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Done: OnDoneIndica(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Failure: OnFailureIndica(this, new DicomService.MessageEventArgs(curMessage)); break;
              default: throw new System.InvalidOperationException();
            }
            break;
          case Message.CommandId.NEventReportResponse:
            // Responses carry the event type too, so the same value chooses which Confirmation
            // event fires.
            switch ((PrintJobEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0))
            {
              case PrintJobEventType.Pending: OnPendingConfirm(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Printing: OnPrintingConfirm(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Done: OnDoneConfirm(this, new DicomService.MessageEventArgs(curMessage)); break;
              case PrintJobEventType.Failure: OnFailureConfirm(this, new DicomService.MessageEventArgs(curMessage)); break;
              default: throw new System.InvalidOperationException();
            }
            break;
          default: throw new System.InvalidOperationException();
        }
        // Cleared only after dispatch, so the next PDV starts a fresh message instead of being
        // added to this one.
        curMessage = null;
      }
    }
  }
}
