/*
 * Runs the Pull Print Request SOP class as a normalized DICOM service. Create, Delete and Print
 * post N-CREATE, N-DELETE and N-ACTION requests. Decode gathers incoming PDVs into one message and
 * raises the matching indication or confirmation event once that message is complete. The partly
 * built message is kept in the inherited curMessage between Decode calls, so the PDVs of one
 * message must arrive in order before the next message begins.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print
{
    public class PullPrintRequestService : NormalizedService
    {
        #region Constructors
        public PullPrintRequestService(Role role, TransferSyntax tsn) : base(PullPrintRequestSOP, role, tsn) { }

        public PullPrintRequestService(Role role, List<TransferSyntax> tsns) : base(PullPrintRequestSOP, role, tsns) { }
        #endregion

        #region PullPrintRequest Methods

        /// <summary>
        /// Because this field is static readonly, it is set before any instance constructor runs,
        /// so it is already non-null when the constructors pass it to the base class.
        /// </summary>
        public static readonly AbstractSyntax PullPrintRequestSOP = new AbstractSyntax("1.2.840.10008.5.1.1.31", "Pull Print Request SOP");

        public ushort Create(Uid instanceUID, ElementList iod)
        {
            // Create Normalized message and post for writing
            return NCreateRequest(iod, instanceUID, Asn);
        }
        public event EventHandler<MessageEventArgs> OnCreateConfirmation;

        /// <summary>
        /// Backing delegate for OnCreateIndication. Decode invokes this field directly because the
        /// event declares its own add and remove accessors.
        /// </summary>
        private EventHandler<MessageEventArgs> privEv_OnCreateIndication;
        public event EventHandler<MessageEventArgs> OnCreateIndication { add { privEv_OnCreateIndication += value; } remove { privEv_OnCreateIndication -= value; } }

        public ushort Delete(Uid instanceUID)
        {
            // Create Normalized message and post for writing
            return NDeleteRequest(instanceUID, Asn);
        }
        public event EventHandler<MessageEventArgs> OnDeleteConfirmation;

        private EventHandler<MessageEventArgs> privEv_OnDeleteIndication;
        public event EventHandler<MessageEventArgs> OnDeleteIndication { add { privEv_OnDeleteIndication += value; } remove { privEv_OnDeleteIndication -= value; } }

        public ushort Print(Uid instanceUID, ElementList iod)
        {
            return NActionRequest(instanceUID, iod, Asn, 1);
        }
        public event EventHandler<MessageEventArgs> OnPrintConfirmation;

        public event EventHandler<MessageEventArgs> OnPrintIndication;


        public override void Decode(Pdv pdv)
        {
            if (pdv == null) throw new ArgumentNullException("pdv");

            // A new message is started only when no partial message is pending. It takes the
            // accepted transfer syntax, pci and the private dictionary.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);
            // A message is complete when its data-set fragment ends, or when its command fragment
            // ends and the command says no data set follows. For example, an N-DELETE request with
            // no data set is dispatched on CommandSetLast, while an N-CREATE that carries
            // attributes waits for DataSetLast.
            if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) ||
                ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) &&
                 (curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NCreateRequest:
                        privEv_OnCreateIndication.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateResponse:
                        OnCreateConfirmation.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteRequest:
                        privEv_OnDeleteIndication.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteResponse:
                        OnDeleteConfirmation.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionRequest:
                        OnPrintIndication.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionResponse:
                        OnPrintConfirmation.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    default:
                        break;
                }
                // The message is cleared after dispatch, including for commands that the default
                // case drops, so the next PDV starts a new message.
                curMessage = null;
            }
        }
        #endregion
    }
}
