using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
  /// <summary>
  /// This service class is used to Visit Management operations.
  /// </summary>
  public class VisitManagementService : NormalizedService
  {
    /// <summary>
    /// The syntax uid for Visit Management SOP
    /// </summary>
    public static readonly AbstractSyntax VisitManagementSOP =
      new AbstractSyntax("1.2.840.10008.3.1.2.2.1", "Visit Management SOP");

    /// <summary>
    /// This enumerated type defines the possible values 
    /// of the Event Type ID, to be used to specify the type of 
    /// state event that is sent by this service class provider.
    /// </summary>
    public enum VisitEvent : ushort
    {
      /// <summary>
      /// The identified state is visit created.
      /// </summary>
      Created         = 1,

      /// <summary>
      /// The identified state is patient scheduled.
      /// </summary>
      Scheduled       = 2,

      /// <summary>
      /// The identified state is patient admitted.
      /// </summary>
      Admitted        = 3,

      /// <summary>
      /// The identified state is patient transferred.
      /// </summary>
      Transferred     = 4,

      /// <summary>
      /// The identified state is patient discharged.
      /// </summary>
      Discharged      = 5,

      /// <summary>
      /// The identified state is visit deleted.
      /// </summary>
      Deleted         = 6,

      /// <summary>
      /// The identified state is visit updated.
      /// </summary>
      Updated         = 7

    }

    /// <summary>
    /// OnGetIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onGetIndication;

    /// <summary>
    /// OnGetConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onGetConfirmation;

    /// <summary>
    /// OnSetIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onSetIndication;

    /// <summary>
    /// OnSetConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onSetConfirmation;

    /// <summary>
    /// OnCreatedIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onCreatedIndication;

    /// <summary>
    /// OnCreatedConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onCreatedConfirmation;

    /// <summary>
    /// OnScheduledIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onScheduledIndication;

    /// <summary>
    /// OnScheduledConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onScheduledConfirmation;

    /// <summary>
    /// OnPatientAdmittedIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientAdmittedIndication;

    /// <summary>
    /// OnPatientAdmittedConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientAdmittedConfirmation;

    /// <summary>
    /// OnPatientTransferredIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientTransferredIndication;

    /// <summary>
    /// OnPatientTransferredConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientTransferredConfirmation;

    /// <summary>
    /// OnPatientDischargedIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientDischargedIndication;

    /// <summary>
    /// OnPatientDischargedConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onPatientDischargedConfirmation;

    /// <summary>
    /// OnUpdatedIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onUpdatedIndication;

    /// <summary>
    /// OnUpdatedConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onUpdatedConfirmation;

    /// <summary>
    /// OnDeletedIndication Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onDeletedIndication;

    /// <summary>
    /// OnDeletedConfirmation Event
    /// </summary>
    private event EventHandler<MessageEventArgs> _onDeletedConfirmation;


    /// <summary>
    /// Constructor for a single transfer syntax.
    /// </summary>
    /// <param name="role">Service role resource(SCU or SCP)</param>
    /// <param name="tsn">Transfer syntax to use</param>
    public VisitManagementService(Role role, TransferSyntax tsn)
      : base(VisitManagementSOP, role, tsn)
    {
      
    }

    /// <summary>
    /// Constructor for multiple transfer syntax.
    /// </summary>
    /// <param name="role">Service role resource(SCU or SCP)</param>
    /// <param name="tsns">Transfer syntax to use</param>
    public VisitManagementService(Role role, List<TransferSyntax> tsns)
      : base(VisitManagementSOP, role, tsns)
    {
      
    }

    #region Get

    /// <summary>
    /// Starts a Get Request transaction, if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Requested attribute list</param>
    /// <returns>Message ID</returns>
    public ushort Get(Uid instanceUID,
      ElementList iod)
    {
      // The returned message ID is the value the matching Get confirmation will answer. Keep it to
      // pair the response with this request.
      return NGetRequest(instanceUID, iod, Asn);
    }

    /// <summary>
    /// OnGetIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnGetIndication
    {
      // The accessors wrap the private event, so Decode can invoke the backing delegate directly.
      add { _onGetIndication += value; }
      remove { _onGetIndication -= value; }
    }

    #endregion

    #region Get Response

    /// <summary>
    /// OnGetConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnGetConfirmation
    {
      add { _onGetConfirmation += value; }
      remove { _onGetConfirmation -= value; }
    }

    /// <summary>
    /// Starts a Get Response transaction is used in the SCP role.
    /// </summary>
    /// <param name="status">Response status.</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <param name="msgID">Message id being responded to</param>
    /// <param name="instanceUID">SOP instance uid</param>
    public void GetResponse(ElementList status,
      ElementList iod,
      ushort msgID,
      Uid instanceUID)
    {
      // msgID must be the message ID of the Get indication being answered, so the peer can pair
      // this response with its request.
      NGetResponse(status, iod, msgID, instanceUID, Asn);
    }

    #endregion

    #region Set

    /// <summary>
    /// Starts a Set Request transaction, if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Modified attribute list</param>
    /// <returns>Message ID</returns>
    public ushort Set(Uid instanceUID,
      ElementList iod)
    {
      // The returned message ID identifies this Set request, and the Set confirmation answers it.
      return NSetRequest(instanceUID, iod, Asn);
    }

    /// <summary>
    /// OnSetIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnSetIndication
    {
      add { _onSetIndication += value; }
      remove { _onSetIndication -= value; }
    }

    #endregion

    #region Set Response

    /// <summary>
    /// OnSetConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnSetConfirmation
    {
      add { _onSetConfirmation += value; }
      remove { _onSetConfirmation -= value; }
    }

    /// <summary>
    /// Starts a Set Response transaction is used in the SCP role.
    /// </summary>
    /// <param name="status">Response status.</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <param name="msgID">Message id being responded to</param>
    /// <param name="instanceUID">SOP instance uid</param>
    public void SetResponse(ElementList status,
      ElementList iod,
      ushort msgID,
      Uid instanceUID)
    {
      // msgID must be the message ID of the Set indication being answered.
      NSetResponse(status, iod, msgID, instanceUID, Asn);
    }

    #endregion

    #region Event Response

    /// <summary>
    /// Starts an Event Response transaction, if this service is used in the SCP role.
    /// </summary>
    /// <param name="status">Response status.</param>
    /// <param name="msgID">Message id being responded to</param>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="type">Identifies which notification</param>
    public void EventResponse(ElementList status,
      ushort msgID,
      Uid instanceUID,
      VisitEvent type)
    {
      // The event type is sent as its numeric enum value. It should match the type in the request
      // being answered, so the peer raises the confirmation for the same event.
      NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
    }
    #endregion

    #region Visit Created

    /// <summary>
    /// Starts a Visit Created Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort Created(Uid instanceUID,
      ElementList iod)
    {
      // The numeric value of the VisitEvent member is what goes on the wire. Renumbering the enum
      // would change the event reported to the peer. For example, Created is sent as 1.
      return NEventRequest(instanceUID, Asn, iod, 
        (ushort)VisitEvent.Created);
    }

    /// <summary>
    /// OnCreatedIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnCreatedIndication
    {
      add { _onCreatedIndication += value; }
      remove { _onCreatedIndication -= value; }
    }

    /// <summary>
    /// OnCreatedConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnCreatedConfirmation
    {
      add { _onCreatedConfirmation += value; }
      remove { _onCreatedConfirmation -= value; }
    }

    #endregion

    #region Visit Scheduled

    /// <summary>
    /// Starts a Visit Scheduled Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort Scheduled(Uid instanceUID,
      ElementList iod)
    {
      // Scheduled is sent as event type 2.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Scheduled);
    }

    /// <summary>
    /// OnScheduledIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnScheduledIndication
    {
      add { _onScheduledIndication += value; }
      remove { _onScheduledIndication -= value; }
    }

    /// <summary>
    /// OnScheduledConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnScheduledConfirmation
    {
      add { _onScheduledConfirmation += value; }
      remove { _onScheduledConfirmation -= value; }
    }

    #endregion

    #region Patient Admitted

    /// <summary>
    /// Starts a Patient Admitted Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort PatientAdmitted(Uid instanceUID,
      ElementList iod)
    {
      // Admitted is sent as event type 3.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Admitted);
    }

    /// <summary>
    /// OnPatientAdmittedIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientAdmittedIndication
    {
      add { _onPatientAdmittedIndication += value; }
      remove { _onPatientAdmittedIndication -= value; }
    }

    /// <summary>
    /// OnPatientAdmittedConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientAdmittedConfirmation
    {
      add { _onPatientAdmittedConfirmation += value; }
      remove { _onPatientAdmittedConfirmation -= value; }
    }

    #endregion

    #region Patient Transferred

    /// <summary>
    /// Starts a Patient Transferred Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort PatientTransferred(Uid instanceUID,
      ElementList iod)
    {
      // Transferred is sent as event type 4.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Transferred);
    }

    /// <summary>
    /// OnPatientTransferredIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientTransferredIndication
    {
      add { _onPatientTransferredIndication += value; }
      remove { _onPatientTransferredIndication -= value; }
    }

    /// <summary>
    /// OnPatientTransferredConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientTransferredConfirmation
    {
      add { _onPatientTransferredConfirmation += value; }
      remove { _onPatientTransferredConfirmation -= value; }
    }

    #endregion

    #region Patient Discharged

    /// <summary>
    /// Starts a Patient Discharged Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort PatientDischarged(Uid instanceUID,
      ElementList iod)
    {
      // Discharged is sent as event type 5.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Discharged);
    }

    /// <summary>
    /// OnPatientDischargedIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientDischargedIndication
    {
      add { _onPatientDischargedIndication += value; }
      remove { _onPatientDischargedIndication -= value; }
    }

    /// <summary>
    /// OnPatientDischargedConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnPatientDischargedConfirmation
    {
      add { _onPatientDischargedConfirmation += value; }
      remove { _onPatientDischargedConfirmation -= value; }
    }

    #endregion

    #region Visit Updated

    /// <summary>
    /// Starts a Visit Updated Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort Updated(Uid instanceUID,
      ElementList iod)
    {
      // Updated is sent as event type 7.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Updated);
    }

    /// <summary>
    /// OnUpdatedIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnUpdatedIndication
    {
      add { _onUpdatedIndication += value; }
      remove { _onUpdatedIndication -= value; }
    }

    /// <summary>
    /// OnUpdatedConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnUpdatedConfirmation
    {
      add { _onUpdatedConfirmation += value; }
      remove { _onUpdatedConfirmation -= value; }
    }

    #endregion

    #region Visit Deleted

    /// <summary>
    /// Starts a Visit Deleted Normalized Event Report, 
    /// if this service is used in the SCU role.
    /// </summary>
    /// <param name="instanceUID">SOP instance uid</param>
    /// <param name="iod">Sop instance dicom object</param>
    /// <returns>Message ID</returns>
    public ushort Deleted(Uid instanceUID,
      ElementList iod)
    {
      // Deleted is sent as event type 6. It is declared before Updated, so its number is lower
      // even though its region comes later.
      return NEventRequest(instanceUID, Asn, iod,
        (ushort)VisitEvent.Deleted);
    }

    /// <summary>
    /// OnDeletedIndication Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnDeletedIndication
    {
      add { _onDeletedIndication += value; }
      remove { _onDeletedIndication -= value; }
    }

    /// <summary>
    /// OnDeletedConfirmation Event
    /// </summary>
    public event EventHandler<MessageEventArgs> OnDeletedConfirmation
    {
      add { _onDeletedConfirmation += value; }
      remove { _onDeletedConfirmation -= value; }
    }

    #endregion

    #region Decode

    /// <summary>
    /// Handles PDV's. Decodes messages and calls events.
    /// </summary>
    /// <param name="pdv">Pdv received</param>
    public override void Decode(Pdv pdv)
    {
      if(pdv == null)
      {
        // A null fragment is rejected before the current message is created or changed.
        throw new ArgumentNullException("pdv");
      }
      // The Message is built lazily on the first fragment and carried across calls until it is
      // complete. Several calls to Decode therefore make up one message.
      if (curMessage == null)
      {
        curMessage = new Message(AcceptedTsn, pci);
        // The private dictionary is attached before any fragment is received, so that private
        // elements in this message are decoded with it.
        curMessage.PrivateDictionary = privateDictionary;
      }
      // The fragment is added before the completeness test, because the test reads this fragment's
      // header and the command's data-set type.
      curMessage.OnRecieve(pdv);

      // A message is complete only on the last data-set fragment, or on the last command fragment
      // when the command says no data set follows. Any other fragment is only accumulated, and no
      // event is raised for it.
      if(pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast 
        || (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast 
        && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
      {
        switch(curMessage.Command)
        {
          // Requests from the peer raise the Indication events. Responses to requests sent from
          // here raise the Confirmation events.
          case Message.CommandId.NGetRequest:
            _onGetIndication(this, new MessageEventArgs(curMessage));
            break;
          case Message.CommandId.NGetResponse:
            _onGetConfirmation(this, new MessageEventArgs(curMessage));
            break;
          case Message.CommandId.NSetRequest:
            _onSetIndication(this, new MessageEventArgs(curMessage));
            break;
          case Message.CommandId.NSetResponse:
            _onSetConfirmation(this, new MessageEventArgs(curMessage));
            break;
          case Message.CommandId.NEventReportRequest:
            // The event type is the first value of the Event Type ID in the command set, cast
            // directly to VisitEvent. Only the values 1 to 7 reach a handler, and anything else
            // falls to the default branch and throws.
            VisitEvent eventType1 =
              (VisitEvent)curMessage.CommandSet.Get(
              VrDictionary.Tags.EventTypeId).GetValue(0);
            switch (eventType1)
            {
              case VisitEvent.Created:
                _onCreatedIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Scheduled:
                _onScheduledIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Admitted:
                _onPatientAdmittedIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Transferred:
                _onPatientTransferredIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Discharged:
                _onPatientDischargedIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Deleted:
                _onDeletedIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Updated:
                _onUpdatedIndication(this,
                  new MessageEventArgs(curMessage));
                break;
              default:
                // An unknown event type throws here, after the fragment has already been added to
                // the current message.
                throw new ArgumentException("Invalid Action");
            }
            break;
          case Message.CommandId.NEventReportResponse:
            // Responses carry the same Event Type ID as their request. That lets each confirmation
            // be routed to the event matching the report that was sent.
            VisitEvent eventType2 =
              (VisitEvent)curMessage.CommandSet.Get(
              VrDictionary.Tags.EventTypeId).GetValue(0);
            switch (eventType2)
            {
              case VisitEvent.Created:
                _onCreatedConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Scheduled:
                _onScheduledConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Admitted:
                _onPatientAdmittedConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Transferred:
                _onPatientTransferredConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Discharged:
                _onPatientDischargedConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Deleted:
                _onDeletedConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              case VisitEvent.Updated:
                _onUpdatedConfirmation(this,
                  new MessageEventArgs(curMessage));
                break;
              default:
                throw new ArgumentException("Invalid Action");
            }
            break;
          default:
            // Any command other than N-GET, N-SET or N-EVENT-REPORT, as a request or a response,
            // is rejected by this service.
            throw new ArgumentException("Invalid Action");
        }
        // This is cleared only after dispatch, so the next fragment received starts a new Message
        // instead of being appended to the one just delivered.
        curMessage = null;
      }
    }

    #endregion

  }
}
