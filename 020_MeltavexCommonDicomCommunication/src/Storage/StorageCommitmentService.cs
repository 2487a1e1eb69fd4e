using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Storage
{
    public class StorageCommitmentService : NormalizedService
    {
        public static readonly AbstractSyntax
            StorageCommitmentPushModelSOP =
                new AbstractSyntax(
                        "1.2.840.10008.1.20.1",
                        "Storage Commitment Push Model SOP");

        public static readonly AbstractSyntax
            StorageCommitmentPushModelSOPInstance =
                new AbstractSyntax(
                        "1.2.840.10008.1.20.1.1",
                        "Storage Commitment Push Model SOP Instance");

        public static readonly AbstractSyntax
            StorageCommitmentPullModelSOPClassRetired
                = new AbstractSyntax(
                        "1.2.840.10008.1.20.2",
                        "Retired Storage Commitment Pull Model SOP Class");

        public static readonly AbstractSyntax
            StorageCommitmentPullModelSOPInstanceRetired
                = new AbstractSyntax(
                        "1.2.840.10008.1.20.2.1",
                        "Retired Storage Commitment Pull Model SOP Instance");

        #region Storage Commitment Service Classes

        /// <remarks>
        /// Constructor
        /// </remarks>
        public StorageCommitmentService(DicomService.Role role,
                        TransferSyntax tsn)
            : base(StorageCommitmentPushModelSOP, role, tsn)
        {
        }

        public StorageCommitmentService(
                    DicomService.Role role,
                    System.Collections.Generic.List<TransferSyntax> tsns)
            : base(StorageCommitmentPushModelSOP, role, tsns)
        {
        }

        /// <remarks>
        /// Commit
        /// </remarks>
        public UInt16 Commit(ElementList iod)
        {
            // Sends the request to the well-known push model SOP instance UID rather than a
            // per-call instance; the returned value is what NActionRequest returns.
            return NActionRequest(StorageCommitmentPushModelSOPInstance, iod,
                    Asn, 1);
        }

        /// <summary>
        /// Indication is called when a Commitment request is recieved
        /// Immediate and asynchonous confirmations of the commitment
        /// request should be performed. Asynchronous confirmation is done
        /// to inform the requester of the status of all downloaded objects
        /// requested for commitment.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnCommitIndication;

        /// <summary>
        /// Confirmation is called when a response to the Commit request
        /// is returned. The standard applies that confirmation of 
        /// commitment request should immediately be returned. If the 
        /// overall status is success then synchronous confirmation of
        /// all commitment actions should be recieved. For failure, failures
        /// would be returned asynchronously.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnCommitConfirmation;

        /// <remarks>
        /// Respond to Commit Action
        /// </remarks>
        public void CommitResponse(ElementList status, ushort msgID)
        {
            NActionResponse(status, msgID, StorageCommitmentPushModelSOPInstance,
                    Asn, 1);
        }

        /// <remarks>
        /// Respond to Commitment Event Report
        /// </remarks>
        public void EventResponse(ElementList status, ushort msgID,
                    StorageEventType type)
        {
            // The event type is passed as the N-EVENT-REPORT event type ID: 1 means all objects
            // succeeded, 2 means failures exist.
            NEventResponse(status, msgID,
                    StorageCommitmentPushModelSOPInstance, Asn, (ushort)type);
        }

        /// <remarks>
        /// Send Back result of commitment 
        /// </remarks>
        public ushort CommitmentResult(ElementList status, StorageEventType type)
        {
            // Starts the asynchronous result report; status should carry the result IOD that
            // matches the type.
            return NEventRequest(StorageCommitmentPushModelSOPInstance, Asn,
                    status, (ushort)type);
        }

        /// <summary>
        /// OnResultIndication is called when an async result
        /// response is requested. This is the result of
        /// commitment.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnResultIndication;

        /// <summary>
        /// OnResultConfirmation is called when the response to
        /// async result is recieved.
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnResultConfirmation;

        /// <remarks>
        /// Performs decode of the defined messages.
        /// </remarks>
        public override void Decode(Pdv pdv)
        {
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }

            // Fragments build up in curMessage across calls, and a new message is started only
            // after the previous one has been dispatched.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                // The private dictionary is attached before any fragment is received, so private
                // tags can be decoded.
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);

            // A message is complete on the last data set fragment, or on the last command fragment
            // when no data set follows. Dispatching earlier would hand over a partial message.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast &&
                curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NActionRequest:
                        OnCommitIndication(this,
                            new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionResponse:
                        OnCommitConfirmation(this,
                            new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NEventReportRequest:
                        OnResultIndication(this,
                            new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NEventReportResponse:
                        OnResultConfirmation(this,
                            new MessageEventArgs(curMessage));
                        break;
                    default:
                        // Any other command throws before curMessage is cleared, so the partial
                        // state stays in place for the next call.
                        throw new System.ArgumentException("Invalid Action");
                }
                // Cleared only after the handler returns, so the next PDV starts a new message.
                curMessage = null;
            }
        }

        #endregion

        #region Storage Commitment Service Types

        /// <summary>
        /// These values go on the wire as event type IDs, so they must not be renumbered.
        /// </summary>
        public enum StorageEventType : ushort
        {
            Successful = 1,
            FailuresExist = 2
        }

        #endregion
    }
}
