/*
 * Runs the Basic Film Box SOP Class over N-CREATE, N-SET, N-DELETE and N-ACTION (print). Outgoing
 * requests and responses are thin wrappers that hand their arguments and Asn to the
 * NormalizedService base. Incoming traffic arrives through Decode, which gathers PDV fragments
 * into one pending message in curMessage. Once the last fragment is in, Decode raises a single
 * event chosen by the command: an Indication for a received request and a Confirmation for a
 * received response. The Response methods take a msgID and an instance UID to address the reply.
 */
using System;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomCommunications.DicomService;

namespace Meltavex.Common.DicomCommunications.Print
{
    public class FilmBoxService : NormalizedService
    {
        /// <summary>
        /// 1.2.840.10008.5.1.1.2 is the standard Basic Film Box SOP Class UID, and both
        /// constructors bind the service to it through the base constructor.
        /// </summary>
        public static readonly AbstractSyntax BasicFilmBoxSOPClass = 
            new AbstractSyntax
            ("1.2.840.10008.5.1.1.2", "Basic Film Box SOP Class");

        /// <summary>
        /// N-ACTION type IDs of the SOP class (PS3.4: 1 prints the object).
        /// </summary>
        public enum ActionType : ushort
        {
            /// <summary>
            /// Print and PrintResponse pass the literal 1 rather than this member, so changing the
            /// value here does not change the action ID that is sent.
            /// </summary>
            PrintSOPClass = 1
        }

        public FilmBoxService(Role role, TransferSyntax tsn) :
            base(BasicFilmBoxSOPClass, role, tsn)
        {

        }

        public FilmBoxService(Role role, System.Collections.Generic.List<TransferSyntax> tsns) :
            base(BasicFilmBoxSOPClass, role, tsns)
        {
        }

        public ushort Create(Uid instanceUID, ElementList iod)
        {
            // NCreateRequest takes the data set before the UID, the reverse of NSetRequest, so
            // keep the argument order when editing either call.
            return NCreateRequest(iod, instanceUID, Asn);
        }

        public event EventHandler<MessageEventArgs> OnCreateConfirmation;

        public event EventHandler<MessageEventArgs> OnCreateIndication;

        public void CreateResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            NCreateResponse(status, iod, msgID, instanceUID, Asn);
        }

        public ushort Set(Uid instanceUID, ElementList iod)
        {
            return NSetRequest(instanceUID, iod, Asn);
        }

        public event EventHandler<MessageEventArgs> OnSetConfirmation;

        public event EventHandler<MessageEventArgs> OnSetIndication;

        public void SetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            NSetResponse(status, iod, msgID, instanceUID, Asn);
        }

        public ushort Delete(Uid instanceUID)
        {
            return NDeleteRequest(instanceUID, Asn);
        }

        public event EventHandler<MessageEventArgs> OnDeleteConfirmation;

        public event EventHandler<MessageEventArgs> OnDeleteIndication;

        public void DeleteResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            NDeleteResponse(status, msgID, instanceUID, Asn);
        }

        public ushort Print(Uid instanceUID, ElementList iod)
        {
            return NActionRequest(instanceUID, iod, Asn, 1);
        }

        public event EventHandler<MessageEventArgs> OnPrintConfirmation;

        public event EventHandler<MessageEventArgs> OnPrintIndication;

        public void PrintResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            NActionResponse(status, msgID, instanceUID, Asn, 1);
        }

        public override void Decode(Pdv pdv)
        {
            if (pdv == null)
                throw new ArgumentNullException("pdv");

            // A null curMessage means no message is in progress. The first PDV of a new message
            // creates one from AcceptedTsn and pci, and the private dictionary is attached before
            // OnRecieve sees that first fragment.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }
            curMessage.OnRecieve(pdv);
            // A message is complete on its last data-set fragment, or on its last command fragment
            // when Command Data Set Type is 0x0101, which in DICOM means no data set follows. For
            // example, an N-DELETE request with only a command set dispatches here.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x0101))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NCreateRequest:
                        OnCreateIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateResponse:
                        OnCreateConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetRequest:
                        OnSetIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetResponse:
                        OnSetConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteRequest:
                        OnDeleteIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteResponse:
                        OnDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionRequest:
                        OnPrintIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionResponse:
                        OnPrintConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    default:
                        // Any command outside the four N-service request/response pairs is
                        // rejected.
                        throw new ArgumentException("Invalid Action");
                }
                // Clearing the message lets the next PDV start a fresh one instead of appending to
                // a finished message.
                curMessage = null;
            }
        }
    }
}
