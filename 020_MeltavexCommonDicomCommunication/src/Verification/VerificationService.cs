/*
 * Implements the DICOM Verification service. VerifyRequest sends a C-ECHO request under a newly
 * allocated message ID, VerifyResponse answers a request with a success status, and Decode
 * assembles incoming PDVs into a message and raises OnConfirmation or OnIndication. Neither
 * message carries a data set, so Decode treats the end of the command fragment as the end of the
 * message.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Verification
{
    public class VerificationService : DicomService
    {
        #region Constructors
        public VerificationService(Role role, TransferSyntax tsn) : base(VerificationSOP, role, tsn) {}

        public VerificationService(Role role, List<TransferSyntax> tsns) : base(VerificationSOP, role, tsns) {}
        #endregion

        public static readonly AbstractSyntax VerificationSOP = new AbstractSyntax("1.2.840.10008.1.1", "Verification SOP");

        #region Status Codes
        public enum Status : ushort
        {
            /// <summary>
            /// This is the value written into the Status element of every echo response.
            /// </summary>
            Success = 0
        };
        #endregion



        #region Methods

        public ushort VerifyRequest()
        {
            // Allocate message ID for transaction
            ushort id = NextMessageID();

            // Create message and post to ACSE service for write
            Message msg = new Message((Message.CommandId) Message.CommandId.CEchoRequest, id, pci, null, (ushort)Message.DataSetId.NotPresent, Asn, AcceptedTsn);
            // The group length is computed over the command set before it is added. Sort then puts
            // all elements, group length included, into tag order before the message is posted.
            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));
            msg.CommandSet.Sort();
            acse.Post(this, msg);

            // return allocated message id to caller.
            return id;
        }

        /// <summary>
        /// Reuses the caller's messageID instead of allocating a new one, which ties the response
        /// to the request it answers.
        /// </summary>
        public void VerifyResponse(ushort messageID)
        {
            // Create message and post to ACSE service for write
            Message msg = new Message((Message.CommandId) Message.CommandId.CEchoResponse, messageID, pci, null, (ushort)Message.DataSetId.NotPresent, Asn, AcceptedTsn);
            // Status is added before the group length is computed, so its bytes count toward that
            // length.
            msg.CommandSet.Add(new Element(VrDictionary.Tags.Status, VR.US, Status.Success));
            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));
            msg.CommandSet.Sort();
            acse.Post(this, msg);
        }

        #region Events
        public event EventHandler<MessageEventArgs> OnIndication;
        public event EventHandler<MessageEventArgs> OnConfirmation;
        #endregion
        #endregion

        #region Decode
        public override void Decode(Pdv pdv)
        {
            if (pdv == null) throw new ArgumentNullException("pdv");

            // Make sure there is a message to populate
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }
            // Sort out pdv into current message
            curMessage.OnRecieve(pdv);

            // Send complete messages to events outside the Pdv Service that are registered with it.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast)
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.CEchoResponse:
                        OnConfirmation.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.CEchoRequest:
                        OnIndication.Invoke(this, new MessageEventArgs(curMessage));
                        break;
                    default:
                        // Any other command throws an exception, and the throw skips the reset
                        // below, so curMessage stays set.
                        throw new InvalidOperationException("Invalid operation for Verification Service");
                }
                curMessage = null;
            }
        }
        #endregion
    }
}
