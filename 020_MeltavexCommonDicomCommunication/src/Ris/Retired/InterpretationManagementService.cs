/*
 * Implements the retired DICOM Interpretation Management SOP class as a normalized service.
 * Outgoing N-GET, N-SET and N-EVENT-REPORT requests and responses are forwarded to the base class
 * together with the Asn value. Incoming traffic goes through Decode, which rebuilds PDV fragments
 * into one Message and raises a matching indication or confirmation event. The six event-report
 * kinds are told apart by a ushort event type id, the same number the request methods send and
 * Decode reads back. Decode keeps the partly received message in curMessage between calls, so
 * fragments of one message must arrive in order before the next message starts.
 */
using System;
using Meltavex.Common.DicomData;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
    public class InterpretationManagementService : NormalizedService
    {
        /// <summary>
        /// Both constructors pass this abstract syntax to the base class, binding each instance to
        /// the Interpretation Management SOP class.
        /// </summary>
        public static readonly AbstractSyntax InterpretationManagementSOP
             = new AbstractSyntax("1.2.840.10008.3.1.2.6.1", "Interpretation Management SOP");

        /// <summary>
        /// These numbers are sent as the event type id in N-EVENT-REPORT messages. EventResponse
        /// and the six event methods cast them to ushort, and Decode casts the received id back, so
        /// changing a value breaks agreement with the peer.
        /// </summary>
        public enum InterpretationEventType : ushort
        {
            Created = 1,
            Recorded = 2,
            Transcribed = 3,
            Approved = 4,
            Deleted = 5,
            Updated = 6
        };

        public InterpretationManagementService(Role role, TransferSyntax tsn)
            : base(InterpretationManagementSOP, role, tsn)
        {
        }

        /// <summary>
        /// Same as the single-syntax constructor, but hands a list of transfer syntaxes to the base
        /// class.
        /// </summary>
        public InterpretationManagementService(Role role, List<TransferSyntax> tsns)
            : base(InterpretationManagementSOP, role, tsns)
        {
        }

        /// <summary>
        /// Sends an N-GET request for the given instance and returns the base class's ushort
        /// result; the answer comes back later through Decode as OnGetConfirmation.
        /// </summary>
        public ushort Get(Uid instanceUID, ElementList iod)
        {
            return NGetRequest(instanceUID, iod, Asn);
        }

        public event EventHandler<MessageEventArgs> OnGetIndication;

        public event EventHandler<MessageEventArgs> OnGetConfirmation;

        /// <summary>
        /// Answers an N-GET indication; msgID and instanceUID are passed unchanged to NGetResponse,
        /// so take them from the indication's message to pair the reply with its request.
        /// </summary>
        public void GetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            NGetResponse(status, iod, msgID, instanceUID, Asn);
        }

        public ushort Set(Uid instanceUID, ElementList iod)
        {
            return NSetRequest(instanceUID, iod, Asn);
        }

        public event EventHandler<MessageEventArgs> OnSetIndication;

        public event EventHandler<MessageEventArgs> OnSetConfirmation;

        public void SetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            NSetResponse(status, iod, msgID, instanceUID, Asn);
        }

        /// <summary>
        /// Answers any of the six event reports. The type is cast to ushort and sent so the peer
        /// can route the reply to the matching confirmation; for example, Approved goes out as 4.
        /// </summary>
        public void EventResponse(ElementList status, ushort msgID, Uid instanceUID, InterpretationEventType type)
        {
            NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
        }

        /// <summary>
        /// The six event methods differ only in the event type id they send. Created sends 1, which
        /// the peer receives through OnCreatedIndication.
        /// </summary>
        public ushort Created(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Created);
        }

        public event EventHandler<MessageEventArgs> OnCreatedIndication;

        public event EventHandler<MessageEventArgs> OnCreatedConfirmation;

        public ushort Recorded(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Recorded);
        }

        public event EventHandler<MessageEventArgs> OnRecordedIndication;

        public event EventHandler<MessageEventArgs> OnRecordedConfirmation;

        public ushort Transcribed(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Transcribed);
        }

        public event EventHandler<MessageEventArgs> OnTranscribedIndication;

        public event EventHandler<MessageEventArgs> OnTranscribedConfirmation;

        public ushort Approved(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Approved);
        }

        public event EventHandler<MessageEventArgs> OnApprovedIndication;

        public event EventHandler<MessageEventArgs> OnApprovedConfirmation;

        public ushort Updated(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Updated);
        }

        public event EventHandler<MessageEventArgs> OnUpdatedIndication;

        public event EventHandler<MessageEventArgs> OnUpdatedConfirmation;

        /// <summary>
        /// Deleted sends 5 while Updated sends 6, following the enum values rather than the order
        /// of the methods.
        /// </summary>
        public ushort Deleted(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (ushort)InterpretationEventType.Deleted);
        }

        public event EventHandler<MessageEventArgs> OnDeletedIndication;

        public event EventHandler<MessageEventArgs> OnDeletedConfirmation;



        public override void Decode(Pdv pdv)
        {
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }
            // A new Message is started only when none is in progress; later fragments of the same
            // message are added to the one kept here.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }
            // The fragment is added before the completion test below, so the last fragment is
            // always part of the message passed to handlers.
            curMessage.OnRecieve(pdv);
            // A message is complete on the last data set fragment, or on the last command set
            // fragment when its DataSetType says no data set follows. A message marked NotPresent
            // therefore completes on its command fragment alone.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast
                || (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NGetRequest:
                        OnGetIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NGetResponse:
                        OnGetConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetRequest:
                        OnSetIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetResponse:
                        OnSetConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NEventReportRequest:
                        {
                            // The event type is the first value of the command set's EventTypeId
                            // element; a received 3 becomes Transcribed and raises
                            // OnTranscribedIndication.
                            var eventTypeId = (InterpretationEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0);
                            // An id outside 1 to 6 matches no case, so no event is raised, but the
                            // message is still discarded below.
                            switch (eventTypeId)
                            {
                                case InterpretationEventType.Created:
                                    OnCreatedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Recorded:
                                    OnRecordedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Transcribed:
                                    OnTranscribedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Approved:
                                    OnApprovedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Updated:
                                    OnUpdatedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Deleted:
                                    OnDeletedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                            }
                            break;
                        }
                    case Message.CommandId.NEventReportResponse:
                        {
                            // Responses carry the same event type id as their report, so the reply
                            // to an Approved report raises OnApprovedConfirmation.
                            var eventTypeId = (InterpretationEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0);
                            switch (eventTypeId)
                            {
                                case InterpretationEventType.Created:
                                    OnCreatedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Recorded:
                                    OnRecordedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Transcribed:
                                    OnTranscribedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Approved:
                                    OnApprovedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Updated:
                                    OnUpdatedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case InterpretationEventType.Deleted:
                                    OnDeletedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                            }
                            break;
                        }
                }
                // Clearing the message after dispatch makes the next fragment start a fresh
                // Message. Completed messages with any other command also reach this point and are
                // dropped without an event.
                curMessage = null;
            }
        }
    }
}
