/*
 * Mirrors FilmBoxService line for line but binds to the Basic Film Session SOP Class, so the
 * session that groups film boxes can be created, updated, deleted and printed. Outbound calls
 * forward straight to the NormalizedService base with Asn. Inbound PDVs pass through Decode, which
 * builds one message at a time in curMessage. When that message is complete, Decode fires the
 * Indication or Confirmation event for its command and then drops it. A receiver handles a request
 * in its Indication handler and answers through the matching Response method.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomCommunications.DicomService;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Defines a film session object.
    /// The film session SOP Class is a SOP Class of an Application Entity that prints a set of one or more films.
    /// The printing (DIMSE N-object) operation supported by Film Session object are N-CREATE , N-SET , N-DELETE , and N-ACTION.
    /// </summary>
    public class FilmSessionService : NormalizedService
    {
        /// <summary>
        /// 1.2.840.10008.5.1.1.1 is the standard Basic Film Session SOP Class UID, which differs
        /// from the film box UID only in its last component.
        /// </summary>
        public static readonly AbstractSyntax BasicFilmSessionSOPClass =
            new AbstractSyntax
            ("1.2.840.10008.5.1.1.1", "Basic Film Session SOP Class");

        /// <summary>
        /// N-ACTION type IDs of the SOP class (PS3.4: 1 prints the object).
        /// </summary>
        public enum ActionType : ushort
        {
            /// <summary>
            /// This value is never read by Print or PrintResponse, which hard-code 1; keep the two
            /// in step by hand.
            /// </summary>
            PrintSOPClass = 1
        }

        public FilmSessionService(Role role, TransferSyntax tsn) :
            base(BasicFilmSessionSOPClass, role, tsn)
        {
        }

        public FilmSessionService(Role role, System.Collections.Generic.List<TransferSyntax> tsns) :
            base(BasicFilmSessionSOPClass, role, tsns)
        {

        }

        public ushort Create(Uid instanceUID, ElementList iod)
        {
            // The data set comes first here but second in NSetRequest, so swapping these arguments
            // would not match the base signature.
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
            // N-ACTION type 1 asks the peer to print every film box in the session, per the class
            // summary's print operation.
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

            // Fragments of one message share a single Message object; it is created on the first
            // PDV, with AcceptedTsn and pci, so that later fragments extend it rather than
            // starting over.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                // The private dictionary is set before any fragment is decoded, so the first
                // fragment is decoded with it in place.
                curMessage.PrivateDictionary = privateDictionary;
            }
            curMessage.OnRecieve(pdv);
            // Dispatch waits for the final fragment. That is either DataSetLast, or CommandSetLast
            // when the data set type is 0x0101 (no data set in DICOM), as with a bare N-DELETE
            // request or a status-only response.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == 0x0101))
            {
                // Requests raise Indication events and responses raise Confirmation events.
                // N-ACTION maps to the Print pair, since printing is the only action this class
                // defines.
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
                        throw new ArgumentException("Invalid Action");
                }
                // Resetting curMessage ends the message so the following PDV builds a new one.
                curMessage = null;
            }
        }
    }
}
