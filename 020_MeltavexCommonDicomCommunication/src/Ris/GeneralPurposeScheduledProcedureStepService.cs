using System.Collections.Generic;
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;
using VR = Meltavex.Common.DicomData.VR;

namespace Meltavex.Common.DicomCommunications.Ris
{
    /// <summary>
    /// Normalized service for modifying general purpose scheduled procedure steps.
    /// </summary>
    public class GeneralPurposeScheduledProcedureStepService : NormalizedService
    {
        /// <summary>
        /// General Purpose SOP Syntax
        /// </summary>
        public static readonly AbstractSyntax GeneralPurposeScheduledProcedureStepSOP = new AbstractSyntax("1.2.840.10008.5.1.4.32.2", "General Purpose Scheduled Procedure Step SOP");
        /// <summary>
        /// Modify Message received.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnModifyIndication;

        /// <summary>
        /// Modify Response Message received.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnModifyConfirmation;

        /// <summary>
        /// Constructs a nrml service for Modification 
        /// </summary>
        /// <param name="role">User or Provider.</param>
        /// <param name="tsn">Transfer Syntax to use.</param>
        public GeneralPurposeScheduledProcedureStepService(Role role, TransferSyntax tsn)
            : base(GeneralPurposeScheduledProcedureStepSOP, role, tsn)
        {
        }

        /// <summary>
        /// Constructs a nrml service for Modification .
        /// </summary>
        /// <param name="role">User or Provider.</param>
        /// <param name="tsns">Transfer Syntax's to use.</param>
        public GeneralPurposeScheduledProcedureStepService(Role role, List<TransferSyntax> tsns)
            : base(GeneralPurposeScheduledProcedureStepSOP, role, tsns)
        {
        }

        /// <summary>
        /// Sends out a Modify Request.
        /// </summary>
        /// <param name="iod">Information Object Definition of request.</param>
        /// <param name="instanceUID">Uid of the procedure instance to modify.</param>
        /// <returns>Message ID of the request.</returns>
        public ushort ModifyRequest(ElementList iod, Uid instanceUID)
        {
            // The modify operation is sent as an N-ACTION with action type 1. The returned message
            // ID is the one a matching ModifyResponse must echo back.
            return (NActionRequest(instanceUID, iod, Asn, 0x0001));
        }

        /// <summary>
        /// Send out a Modify Response.
        /// </summary>
        /// <param name="status">Status of the reponse.</param>
        /// <param name="msgID">Message ID of the request that is being responded to.</param>
        /// <param name="instanceUID">Uid of the procedure instance that is being changed.</param>
        public void ModifyResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            // The response goes out with the same action type 1 that ModifyRequest uses.
            NActionResponse(status, msgID, instanceUID, Asn, 0x0001);
        }

        /// <summary>
        /// The message decoder for this service.  It decodes the DICOM bytes into .NET
        /// calls.  The service user should never have to call this function.  A single call
        /// specifies either a modify request or response.
        /// </summary>
        /// <param name="pdv">Presentation Data Value received from the CommunicationManager.</param>
        public override void Decode(Pdv pdv)
        {
            if (null == pdv)
            {
                throw new ArgumentNullException("pdv");
            }

            // The PDVs of one message can arrive across several calls. A message being built is
            // kept between calls and only started afresh after the previous one is finished.
            if (null == this.curMessage)
            {
                this.curMessage = new Message(this.AcceptedTsn, this.pci);
                this.curMessage.PrivateDictionary = this.privateDictionary;
            }

            this.curMessage.OnRecieve(pdv);

            // A message is complete either after its last data-set fragment, or after its last
            // command fragment when DataSetType is 0x0101, which marks a command with no data set
            // following.
            if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) || ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) && (this.curMessage.DataSetType == 0x0101)))
            {
                switch (this.curMessage.Command)
                {
                    case Message.CommandId.NActionRequest:
                        // If no handler has been attached, the event is null and this call throws.
                        this.OnModifyIndication(this, new MessageEventArgs(this.curMessage));
                        break;

                    case Message.CommandId.NActionResponse:
                        // As with the request, this raises the event directly, so it throws when
                        // no handler is attached.
                        this.OnModifyConfirmation(this, new MessageEventArgs(this.curMessage));
                        break;

                    default:
                        // This throws before curMessage is cleared, so the next PDV is added to
                        // the same finished message.
                        throw new ArgumentException("Invalid Action");
                }

                // The message is cleared only after a handler has run successfully, so the next
                // PDV starts a new message.
                this.curMessage = null;
            }
        }
    }
}
