using System;
namespace Meltavex.Common.DicomCommunications.Ris
{
    using Meltavex.Common.DicomData;// (DICOM data and encode/decode)

    /// <summary>Implements Modality Performed Procedure Step Notification Service Class (a.k.a. MPPS Class)
    /// (PS 3.4 Annex GG)
    /// </summary>
    public class ModalityPerformedProcedureStepNotificationService : NormalizedService
    {
        /// <summary>value for SOP enum</summary>
        public static readonly AbstractSyntax ModalityPerformedProcedureStepNotificationSOP =
            new AbstractSyntax("1.2.840.10008.3.1.2.3.5", "Modality Performed Procedure Step Notification SOP");

        /// <summary>CTOR for scu/scp</summary>
        /// <param name="role">scp or scu</param>
        /// <param name="tsn">Transfer syntax</param>
        public ModalityPerformedProcedureStepNotificationService(Role role, TransferSyntax tsn)
            : base(ModalityPerformedProcedureStepNotificationSOP, role, tsn)
        {
        }

        /// <summary>CTOR for scu/scp</summary>
        /// <param name="role">scp or scu</param>
        /// <param name="tsns">Allowed transfer syntaxes</param>
        public ModalityPerformedProcedureStepNotificationService(Role role, System.Collections.Generic.List<TransferSyntax> tsns)
            : base(ModalityPerformedProcedureStepNotificationSOP, role, tsns)
        {
        }

        /// <summary>Event Type for MPPS Notification</summary>
        public enum MppsNotificationEventType : ushort
        {
            /// <summary>MPPS In Progress</summary>
            InProgress=1,
            /// <summary>MPPS Completed</summary>
            Completed=2,
            /// <summary>MPPS Discontinued</summary>
            Discontinued=3,
            /// <summary>MPPS Updated</summary>
            Updated=4,
            /// <summary>MPPS Deleted</summary>
            Deleted=5,
        }
        /// <summary>N-Event Report response</summary>
        /// <param name="status">Status</param>
        /// <param name="msgID">.</param>
        /// <param name="instanceUID">.</param>
        /// <param name="type">Event Type</param>
        public void EventResponse(ElementList status, ushort msgID, Uid instanceUID, MppsNotificationEventType type)
        {
            // The event type is sent as its numeric ushort value so the peer can match the
            // response to the notification it answers.
            base.NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
        }


        #region In Progress 

        /// <summary>MPPS In-Progress request
        /// </summary>
        /// <param name="instanceUID">SOP UID</param>
        /// <param name="iod">MPPS IOD</param>
        /// <returns>Message ID of request</returns>
        public ushort InProgress(Uid instanceUID, ElementList iod)
        {
            // The returned message ID identifies this request, so a caller can match it to the
            // confirmation raised later from Decode.
            return base.NEventRequest(instanceUID, Asn, iod, (ushort)MppsNotificationEventType.InProgress);
        }
        /// <summary>In progress response handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnInProgressConfirmation;
        /// <summary>In progress indication (recieved request) handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnInProgressIndication;
        #endregion

        #region Completed

        /// <summary>recieved Completed response handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCompletedConfirmation;
        /// <summary>recieved Completed indication (recieved request) handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCompletedIndication;
        /// <summary>MPPS Completed request
        /// </summary>
        /// <param name="instanceUID">SOP UID</param>
        /// <param name="iod">MPPS IOD</param>
        /// <returns>Message ID of request</returns>
        public ushort Completed(Uid instanceUID, ElementList iod)
        {
            return base.NEventRequest(instanceUID, Asn, iod, (ushort)MppsNotificationEventType.Completed);
        }
        #endregion

        #region Discontinued

        /// <summary>MPPS Discontinued request
        /// </summary>
        /// <param name="instanceUID">SOP UID</param>
        /// <param name="iod">MPPS IOD</param>
        /// <returns>Message ID of request</returns>
        public ushort Discontinued(Uid instanceUID, ElementList iod)
        {
            return base.NEventRequest(instanceUID, Asn, iod, (ushort)MppsNotificationEventType.Discontinued);
        }
        /// <summary>recieved Discontinued response handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDiscontinuedConfirmation;
        /// <summary>recieved Discontinued indication (recieved request) handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDiscontinuedIndication;

        #endregion

        #region Updated

        /// <summary>MPPS Updated request
        /// </summary>
        /// <param name="instanceUID">SOP UID</param>
        /// <param name="iod">MPPS IOD</param>
        /// <returns>Message ID of request</returns>
        public ushort Updated(Uid instanceUID, ElementList iod)
        {
            return base.NEventRequest(instanceUID, Asn, iod, (ushort)MppsNotificationEventType.Updated);
        }
        ///<summary>recieved Updated response handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedConfirmation;
        /// <summary>recieved Updated indication (recieved request) handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedIndication;

        #endregion

        #region Deleted

        /// <summary>MPPS Deleted request
        /// </summary>
        /// <param name="instanceUID">SOP UID</param>
        /// <param name="iod">MPPS IOD</param>
        /// <returns>Message ID of request</returns>
        public ushort Deleted(Uid instanceUID, ElementList iod)
        {
            return base.NEventRequest(instanceUID, Asn, iod, (ushort)MppsNotificationEventType.Deleted);
        }

        /// <summary>recieved Deleted response handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedConfirmation;
        /// <summary>recieved Deleted indication (recieved request) handler
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedIndication;
        #endregion

        /// <summary> decode data and raise events</summary>
        /// <param name="pdv">Presentation Data Value</param>
        public override void Decode(Pdv pdv)
        {
            // Checked before any message state is created so a null fragment leaves curMessage
            // untouched.
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }
            // A null curMessage means the previous message was finished or none has started, so
            // this fragment begins a new message built with the accepted transfer syntax and
            // presentation context.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                // The private dictionary must be attached before OnRecieve so private tags in the
                // first fragment can be decoded with it.
                curMessage.PrivateDictionary = privateDictionary;
            }
            curMessage.OnRecieve(pdv);

            // A message is complete when its last data-set fragment arrives, or when the last
            // command fragment arrives and the command declares no data set; only then is it
            // dispatched. The && binds tighter than ||, so the data-set check applies only to the
            // command-set branch.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NEventReportRequest:
                        // The Event Type ID from the command set selects which indication event to
                        // raise; the numbers map directly onto MppsNotificationEventType (1 =
                        // InProgress to 5 = Deleted).
                        switch ((MppsNotificationEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0))
                        {
                            case MppsNotificationEventType.InProgress:
                                // Events are invoked without a null check, so a handler must be
                                // subscribed for every event type that can arrive, or a
                                // NullReferenceException is thrown.
                                OnInProgressIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Completed:
                                OnCompletedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Discontinued:
                                OnDiscontinuedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Updated:
                                OnUpdatedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Deleted:
                                OnDeletedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            default:
                                // Event type values outside 1 to 5 are rejected; curMessage is not
                                // reset before the throw, so the partial message remains for the
                                // next call.
                                throw new ArgumentException("Invalid Action");
                        }
                        break;
                    case Message.CommandId.NEventReportResponse:
                        // A response carries the same Event Type ID as its request, so the reply
                        // is routed to the matching confirmation event.
                        switch ((MppsNotificationEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0))
                        {
                            case MppsNotificationEventType.InProgress:
                                OnInProgressConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Completed:
                                OnCompletedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Discontinued:
                                OnDiscontinuedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Updated:
                                OnUpdatedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case MppsNotificationEventType.Deleted:
                                OnDeletedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            default:
                                throw new ArgumentException("Invalid Action");
                        }
                        break;

                    // Other commands are ignored here, but their message state is still cleared
                    // below.
                    default:
                        break;
                }
                // Reset so the next fragment starts a new Message; messages with unhandled
                // commands are also discarded here, after their last fragment.
                curMessage = null;
            }
        }
    }
}
