/*
 * Implements the Presentation LUT SOP Class on the normalized service base, sending N-CREATE and
 * N-DELETE requests and responses on the service's association. Incoming PDVs are fed to Decode,
 * which gathers them into one current message. Once that message is complete, its command selects
 * which create or delete event to raise, and the message is then cleared. Handlers subscribe to
 * the indication events to serve requests and to the confirmation events to receive responses.
 */
using System;
using System.Collections.Generic;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print
{
    public class PresentationLutService : NormalizedService
    {
        public static readonly AbstractSyntax PresentationLUTSOP = new AbstractSyntax("1.2.840.10008.5.1.1.23", "Presentation LUT SOP Class");

        public PresentationLutService(Role role, TransferSyntax tsn)
            : base(PresentationLUTSOP, role, tsn)
        {
        }

        public PresentationLutService(Role role, List<TransferSyntax> tsns)
            : base(PresentationLUTSOP, role, tsns)
        {
        }

        #region Create

        public event EventHandler<MessageEventArgs> OnCreateConfirmation;
        public event EventHandler<MessageEventArgs> OnCreateIndication;

        /// <summary>
        /// Sends an N-CREATE request for a Presentation LUT on the service's association
        /// </summary>
        /// <param name="instanceUID">SOP instance UID of the Presentation LUT to create</param>
        /// <param name="iod">Attributes of the Presentation LUT</param>
        /// <returns>Message ID of the request</returns>
        public ushort Create(Uid instanceUID, ElementList iod)
        {
            // The message ID comes from the base class's N-CREATE request. The peer's reply later
            // reaches Decode and is raised as OnCreateConfirmation.
            return NCreateRequest(iod, instanceUID, Asn);
        }

        public void CreateResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // The msgID parameter is the message ID of the request being answered, passed through
            // to the base N-CREATE response.
            NCreateResponse(status, iod, msgID, instanceUID, Asn);
        }
        #endregion

        #region Delete

        public event EventHandler<MessageEventArgs> OnDeleteConfirmation;
        public event EventHandler<MessageEventArgs> OnDeleteIndication;

        public ushort Delete(Uid instanceUID)
        {
            // Works like Create: it returns the request's message ID, and the reply surfaces
            // through Decode as OnDeleteConfirmation.
            return NDeleteRequest(instanceUID, Asn);
        }

        public void DeleteResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            NDeleteResponse(status, msgID, instanceUID, Asn);
        }

        #endregion

        public override void Decode(Pdv pdv)
        {
            if (pdv == null) throw new ArgumentNullException("pdv");
            // A new message is started only when none is in progress, so fragments of one message
            // build up across calls. The private dictionary is attached before the first PDV is
            // received.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }
            curMessage.OnRecieve(pdv);
            // A message is complete after its last data set fragment, or after its last command
            // fragment when the data set type is 0x0101, which in DICOM means no data set follows.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast &&
                curMessage.DataSetType == 0x0101))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NCreateRequest:
                        if (OnCreateIndication != null)
                            OnCreateIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateResponse:
                        if (OnCreateConfirmation != null)
                            OnCreateConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteRequest:
                        if (OnDeleteIndication != null)
                            OnDeleteIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteResponse:
                        if (OnDeleteConfirmation != null)
                            OnDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    // Any other command throws before curMessage is reset, so the same message
                    // stays current on the next call.
                    default:
                        throw new ArgumentException("Invalid Action");
                }
                // Clearing the message makes the next PDV start a fresh message.
                curMessage = null;
            }
            return;
        }

    }
}
