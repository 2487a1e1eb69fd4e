/*
 * Implements a retired DICOM Patient Management service on top of NormalizedService: outgoing
 * N-GET requests and responses and N-EVENT-REPORT requests and responses are handed to the base
 * class's NGet/NEvent helpers on the association Asn. Incoming PDVs pass through Decode, which
 * gathers them into one Message across calls and, once the message is complete, raises the event
 * matching its command and, for event reports, its event type ID. The PatientEventType values
 * serve both directions: sent as the event type when reporting, and read back to choose the
 * handler when decoding.
 */
using System;
using System.Collections.Generic;
using static Meltavex.Common.DicomCommunications.DicomService;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
    // description: http://medical.nema.org/Dicom/2009/09_17pu3.pdf  page 191
    public class PatientManagementService : NormalizedService
    {
        /// <summary>
        /// Single abstract syntax shared by both constructors, so every instance negotiates the
        /// same SOP class and differs only in role and transfer syntaxes.
        /// </summary>
        public static readonly AbstractSyntax PatientManagementSOP = new AbstractSyntax("1.2.840.10008.3.1.2.1.1", "Patient Management SOP");

        public PatientManagementService(Role role, TransferSyntax tsn)
            : base(PatientManagementSOP, role, tsn)
        {
        }

        public PatientManagementService(Role role, List<TransferSyntax> tsns)
            : base(PatientManagementSOP, role, tsns)
        {
        }

        /// <summary>
        /// Sends an N-GET for the given instance, with iod as the element list handed to
        /// NGetRequest, and returns NGetRequest's ushort result unchanged.
        /// </summary>
        public ushort Get(Uid instanceUID, ElementList iod)
        {
            return NGetRequest(instanceUID, iod, Asn);
        }

        public event EventHandler<MessageEventArgs> OnGetConfirmation;

        public event EventHandler<MessageEventArgs> OnGetIndication;

        /// <summary>
        /// Answers a received N-GET indication; msgID and instanceUID should come from the request
        /// being answered.
        /// </summary>
        public void GetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            NGetResponse(status, iod, msgID, instanceUID, Asn);
        }

        /// <summary>
        /// The type is cast to ushort and passed on as the event type, so a reply to a Created
        /// report carries 1.
        /// </summary>
        public void EventResponse(ElementList status, ushort msgID, Uid instanceUID, PatientEventType type)
        {
            NEventResponse(status, msgID, instanceUID, Asn, (ushort)type);
        }

        /// <summary>
        /// Created, Updated and Deleted differ only in the event type passed to NEventRequest, here
        /// 1.
        /// </summary>
        public ushort Created(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (int)PatientEventType.Created);
        }

        public event EventHandler<MessageEventArgs> OnCreatedConfirmation;

        public event EventHandler<MessageEventArgs> OnCreatedIndication;

        public ushort Updated(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (int)PatientEventType.Updated);
        }


        public event EventHandler<MessageEventArgs> OnUpdatedConfirmation;

        public event EventHandler<MessageEventArgs> OnUpdatedIndication;

        public ushort Deleted(Uid instanceUID, ElementList iod)
        {
            return NEventRequest(instanceUID, Asn, iod, (int)PatientEventType.Deleted);
        }

        public event EventHandler<MessageEventArgs> OnDeletedConfirmation;

        public event EventHandler<MessageEventArgs> OnDeletedIndication;

        /// <summary>
        /// Numeric values are the event type IDs on the wire; Decode casts the received ID back to
        /// this enum, so an unlisted number reaches its default branch.
        /// </summary>
        public enum PatientEventType : ushort
        {
            Created = 1,
            Deleted = 2,
            Updated = 3
        };

        #region DicomService.Service.AbstractSyntax

        /// <summary>
        /// Called once per PDV; a message may span several calls, so curMessage persists between
        /// them until the final fragment arrives.
        /// </summary>
        public override void Decode(Pdv pdv)
        {
            /*
             * Traffic direction
             * 
             * SCU
             *  - N-GET Request
             *  - N-EVENT-REPORT Response 
             * 
             * SCP
             *  - N-GET Response
             *  - N-EVENT-REPORT Request
             */
            if (pdv == null) throw new ArgumentNullException("pdv");
            // A new Message is created only at the start of a message, so later fragments append
            // to the same one.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);
            // A message is complete after its last data set fragment, or after its last command
            // fragment when DataSetType is 0x0101, which marks a command with no data set.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x0101))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NGetRequest:
                        this.OnGetIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NGetResponse:
                        this.OnGetConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NEventReportRequest:
                        {
                            // Element value 0 of the command set's EventTypeId picks the handler,
                            // e.g. 3 raises OnUpdatedIndication.
                            PatientEventType type = (PatientEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0);
                            switch (type)
                            {
                                case PatientEventType.Created:
                                    this.OnCreatedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case PatientEventType.Deleted:
                                    this.OnDeletedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                case PatientEventType.Updated:
                                    this.OnUpdatedIndication(this, new MessageEventArgs(curMessage));
                                    break;
                                default:
                                    throw new ArgumentException("Invalid Action");
                            }
                        }
                        break;
                    case Message.CommandId.NEventReportResponse:
                        {
                            // Responses carry the same event type ID as the report, so the reply
                            // goes to the matching confirmation event.
                            PatientEventType type = (PatientEventType)curMessage.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0);
                            switch (type)
                            {
                                case PatientEventType.Created:
                                    this.OnCreatedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case PatientEventType.Deleted:
                                    this.OnDeletedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                case PatientEventType.Updated:
                                    this.OnUpdatedConfirmation(this, new MessageEventArgs(curMessage));
                                    break;
                                default:
                                    throw new ArgumentException("Invalid Action");
                            }
                        }
                        break;
                    default:
                        throw new ArgumentException("Invalid Action");
                }
                // Cleared only after a handler returns, so the next PDV starts a fresh message.
                curMessage = null;
            }
        }

        #endregion

    }
}
