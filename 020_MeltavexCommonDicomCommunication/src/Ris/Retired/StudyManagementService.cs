using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
    /// <summary>
    /// Class that represents the study management service
    /// </summary>
    public class StudyManagementService : NormalizedService
    {
        /// <summary>
        /// Event type for the study action
        /// </summary>
        public enum StudyEventType : ushort
        {
            /// <summary>
            /// These numbers travel on the wire as the Event Type ID. Renumbering or reordering
            /// them changes which event a peer sees, and also changes dispatch in Decode.
            /// </summary>
            Created = 0x0001,
            Scheduled = 0x0002,
            Arrived = 0x0003,
            Started = 0x0004,
            Completed = 0x0005,
            Verified = 0x0006,
            Read = 0x0007,
            Deleted = 0x0008,
            Updated = 0x0009,
        }

        /// <summary>
        /// The study management SOP as defined by the DICOM standard.
        /// </summary>
        public static readonly AbstractSyntax StudyManagementSOP = new AbstractSyntax("1.2.840.10008.3.1.2.3.1",
            String.Format("Study Management SOP"));

        /// <summary>
        /// standard constructor
        /// </summary>
        public StudyManagementService(DicomService.Role role, TransferSyntax tsn)
            : base(StudyManagementSOP, role, tsn)
        {
        }

        /// <summary>
        /// standard constructor
        /// </summary>
        public StudyManagementService(DicomService.Role role, List<TransferSyntax> tsns)
            : base(StudyManagementSOP, role, tsns)
        {
        }


        #region Study Management Operations

        /// <summary>
        /// Study Management GET REQUEST
        /// </summary>
        public ushort Get(Uid instanceUID, ElementList iod)
        {
            // The association from the base service carries the request. The returned ushort is
            // passed through unchanged from NGetRequest.
            return NGetRequest(instanceUID, iod, Asn);
        }

        /// <summary>
        /// Study Management GET CONFIRMATION event handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation;

        /// <summary>
        /// Study Management GET INDICATION event handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetIndication;

        /// <summary>
        /// Study Management GET RESPONSE
        /// </summary>
        public void GetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // msgID and instanceUID come from the indication being answered, so the peer can match
            // this response to its request.
            NGetResponse(status, iod, msgID, instanceUID, Asn);
        }

        /// <summary>
        /// Study Management SET REQUEST
        /// </summary>
        public ushort Set(Uid instanceUID, ElementList iod)
        {
            // The returned ushort is passed through unchanged from NSetRequest.
            return NSetRequest(instanceUID, iod, Asn);
        }

        /// <summary>
        /// Study Management SET CONFIRMATION event handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnSetConfirmation;

        /// <summary>
        /// Study Management SET INDICATION event handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnSetIndication;

        /// <summary>
        /// Study Management SET RESPONSE
        /// </summary>
        public void SetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // As with GetResponse, msgID and instanceUID must be those of the N-SET indication
            // being answered.
            NSetResponse(status, iod, msgID, instanceUID, Asn);
        }

        /// <summary>
        /// Study Management EVENT RESPONSE
        /// </summary>
        public void EventResponse(ElementList status, ushort msgID, Uid instanceUID, StudyEventType type)
        {
            // The event type is sent as its ushort value so the response carries the same Event
            // Type ID as the report it answers.
            NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
        }

        /// <summary>
        /// Study Management CREATED Event Request
        /// </summary>
        public ushort Created(Uid instanceUID, ElementList iod)
        {
            // Each event request method differs only in this constant. A new event needs a new
            // enum value, a request method, a pair of events and a case in both switches in
            // Decode.
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Created);
        }

        /// <summary>
        /// Study Management CREATED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreatedConfirmation;

        /// <summary>
        /// Study Management CREATED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreatedIndication;


        /// <summary>
        /// Study Management SCHEDULED Event Request
        /// </summary>
        public ushort Scheduled(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Scheduled);
        }

        /// <summary>
        /// Study Management SCHEDULED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnScheduledConfirmation;

        /// <summary>
        /// Study Management SCHEDULED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnScheduledIndication;


        /// <summary>
        /// Study Management ARRIVED Event Request
        /// </summary>
        public ushort PatientArrived(Uid instanceUID, ElementList iod)
        {
            // PatientArrived sends the Arrived value, 0x0003, and its incoming messages raise the
            // PatientArrived events.
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Arrived);
        }

        /// <summary>
        /// Study Management ARRIVED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnPatientArrivedConfirmation;

        /// <summary>
        /// Study Management ARRIVED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnPatientArrivedIndication;


        /// <summary>
        /// Study Management STARTED Event Request
        /// </summary>
        public ushort Started(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Started);
        }

        /// <summary>
        /// Study Management STARTED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnStartedConfirmation;

        /// <summary>
        /// Study Management STARTED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnStartedIndication;


        /// <summary>
        /// Study Management COMPLETED Event Request
        /// </summary>
        public ushort Completed(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Completed);
        }

        /// <summary>
        /// Study Management COMPLETED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCompletedConfirmation;

        /// <summary>
        /// Study Management COMPLETED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCompletedIndication;


        /// <summary>
        /// Study Management VERIFIED Event Request
        /// </summary>
        public ushort Verified(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Verified);
        }

        /// <summary>
        /// Study Management VERIFIED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnVerifiedConfirmation;

        /// <summary>
        /// Study Management VERIFIED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnVerifiedIndication;


        /// <summary>
        /// Study Management READ Event Request
        /// </summary>
        public ushort Read(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Read);
        }

        /// <summary>
        /// Study Management READ Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnReadConfirmation;

        /// <summary>
        /// Study Management READ Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnReadIndication;


        /// <summary>
        /// Study Management DELETED Event Request
        /// </summary>
        public ushort Deleted(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Deleted);
        }

        /// <summary>
        /// Study Management DELETED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedConfirmation;

        /// <summary>
        /// Study Management DELETED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedIndication;


        /// <summary>
        /// Study Management UPDATED Event Request
        /// </summary>
        public ushort Updated(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)StudyEventType.Updated);
        }

        /// <summary>
        /// Study Management UPDATED Event Confirmation
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedConfirmation;

        /// <summary>
        /// Study Management UPDATED Event Indication
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedIndication;

        #endregion


        #region Implementation

        /// <summary>
        /// decode a dicom packet
        /// </summary>
        public override void Decode(Pdv pdv)
        {
            // A null PDV is rejected before any state changes, so curMessage stays as it was.
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }

            // create a message if we don't have one
            if (curMessage == null)
            {
                // The message takes the accepted transfer syntax and presentation context. The
                // private dictionary is attached before any PDV is added, so private elements in
                // the first fragment already decode with it.
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }

            // add this pdv to the message
            curMessage.OnRecieve(pdv);

            // if this is the end of the data then process it
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
            {
                // Incoming requests are raised as Indication events and incoming responses as
                // Confirmation events.
                switch (curMessage.Command)
                {
                    // get request/response
                    case Message.CommandId.NGetRequest:
                        // Handlers run synchronously inside Decode, before curMessage is cleared.
                        // The message they receive is the live curMessage instance.
                        OnGetIndication(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NGetResponse:
                        OnGetConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        break;

                    // set request/response
                    case Message.CommandId.NSetRequest:
                        OnSetIndication(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetResponse:
                        OnSetConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        break;

                    // event request/response
                    case Message.CommandId.NEventReportRequest:
                        {
                            // The event type is the first value of the Event Type ID element in
                            // the command set, cast straight to StudyEventType. Any number outside
                            // 0x0001 to 0x0009 falls through to the default case below.
                            StudyEventType type = (StudyEventType)curMessage.CommandSet.
                                    Get(VrDictionary.Tags.EventTypeId).GetValue(0);

                            switch (type)
                            {
                                case StudyEventType.Created:
                                    OnCreatedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Scheduled:
                                    OnScheduledIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Arrived:
                                    OnPatientArrivedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Started:
                                    OnStartedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Completed:
                                    OnCompletedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Verified:
                                    OnVerifiedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Read:
                                    OnReadIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Deleted:
                                    OnDeletedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Updated:
                                    OnUpdatedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                    break;
                                    
                                default:
                                    // An event number this service does not know throws instead of
                                    // being ignored.
                                    throw new ArgumentException("Invalid Action");
                            }
                        }
                        break;
                    case Message.CommandId.NEventReportResponse:
                        {
                            // The same rule applies here. The response names its event by the same
                            // Event Type ID value as the request it answers.
                            StudyEventType type = (StudyEventType)curMessage.CommandSet.
                                Get(VrDictionary.Tags.EventTypeId).GetValue(0);

                            switch (type)
                            {
                                case StudyEventType.Created:
                                    OnCreatedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Scheduled:
                                    OnScheduledConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Arrived:
                                    OnPatientArrivedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Started:
                                    OnStartedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Completed:
                                    OnCompletedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Verified:
                                    OnVerifiedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Read:
                                    OnReadConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Deleted:
                                    OnDeletedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                case StudyEventType.Updated:
                                    OnUpdatedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                    break;

                                default:
                                    // An unknown event number in a response throws in the same way
                                    // as for requests.
                                    throw new ArgumentException("Invalid Action");
                            }
                        }
                        break;

                    default:
                        // Any command other than N-GET, N-SET or N-EVENT-REPORT is rejected for
                        // this SOP class.
                        throw new ArgumentException("Invalid Action");
                }

                // Clearing the message only after a complete message has been dispatched means the
                // next PDV always starts a fresh Message. Fragments of one message build up in
                // curMessage across calls.
                curMessage = null;
            }
        }

        #endregion
    }
}
