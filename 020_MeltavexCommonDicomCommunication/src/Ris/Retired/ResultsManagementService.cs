#region Using

using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

#endregion

namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
    /// <summary>
    /// This class implements the service associated with the Results Management SOP class
    /// </summary>
    public class ResultsManagementService : NormalizedService
    {
        #region Constants

        /// <summary>
        /// This <see cref="AbstractSyntax"/> represents the Results Management SOP
        /// </summary>
        public static readonly AbstractSyntax ResultsManagementSOP =
            new AbstractSyntax("1.2.840.10008.3.1.2.5.1", "Results Management SOP");

        #endregion Constants

        #region Creation

        /// <summary>
        /// Creates an instance of the Results Management class using a negotiated
        /// <see cref="TransferSyntax"/>
        /// </summary>
        /// <param name="role">The type of the managed service</param>
        /// <param name="tsn">The transfer syntax to negotiate (if available)</param>
        public ResultsManagementService(Role role,
                                        TransferSyntax tsn)
            : base(ResultsManagementSOP, role, tsn)
        {
        }

        /// <summary>
        /// Creates an instance of the Results Management class using a negotiated
        /// <see cref="TransferSyntax"/>
        /// </summary>
        /// <param name="role">The type of the managed service</param>
        /// <param name="tsns">The transfer syntaxes to negotiate (if available)</param>
        public ResultsManagementService(Role role,
                                        List<TransferSyntax> tsns)
            : base(ResultsManagementSOP, role, tsns)
        {
        }

        #endregion Creation

        #region Events

        /// <summary>
        /// Raised when the GetRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetIndication;

        /// <summary>
        /// Raised when a GetResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation;

        /// <summary>
        /// Raised when a created EventResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreatedConfirmation;

        /// <summary>
        /// Raised when a created EventRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreatedIndication;

        /// <summary>
        /// Raised when a deleted EventResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedConfirmation;

        /// <summary>
        /// Raised when a deleted EventRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeletedIndication;

        /// <summary>
        /// Raised when an updated EventResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedConfirmation;

        /// <summary>
        /// Raised when an updated EventRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnUpdatedIndication;

        #endregion Events

        #region Actions

        /// <summary>
        /// Used by actors to request an IOD for a results
        /// </summary>
        /// <param name="instanceUID">The instance UID to request</param>
        /// <param name="iod">The IOD containing the attributes to request</param>
        /// <returns>The MessageID of the request.</returns>
        public ushort Get(Uid instanceUID, ElementList iod)
        {
            // The returned value is the MessageID of the N-GET request, so a caller can match it
            // against the MessageID of the later GetResponse raised through OnGetConfirmation.
            return (NGetRequest(instanceUID, iod, Asn));
        }

        /// <summary>
        /// Used by supporters to respond to a GetRequest
        /// </summary>
        /// <param name="status">The status element to return to the Get Action</param>
        /// <param name="iod">The IOD containing the attributes to request</param>
        /// <param name="msgID">The ID of the message to respond to</param>
        /// <param name="instanceUID">The unique Instance ID of the retrieved IOD</param>
        public void GetResponse(ElementList status,
                                ElementList iod,
                                ushort msgID,
                                Uid instanceUID)
        {
            // The msgID must be the MessageID of the request being answered, as delivered with
            // OnGetIndication, so the requester can pair this response with its Get call.
            NGetResponse(status, iod, msgID, instanceUID, Asn);
        }

        /// <summary>
        /// Used by the supporter to send an EventReportResponse
        /// </summary>
        /// <param name="status">The status element to return</param>
        /// <param name="msgID">The MessageID to be used in the response</param>
        /// <param name="instanceUID">The InstanceUID of the Results IOD</param>
        /// <param name="type">The EventTypeID of the response</param>
        public void EventResponse(ElementList status,
                                  ushort msgID,
                                  Uid instanceUID,
                                  ResultsEventType type)
        {
            // The enum is sent as its ushort value (1, 2 or 3). Decode reads the same value back
            // from EventTypeid to choose between the Created, Deleted and Updated confirmation
            // events.
            NEventResponse(status, msgID, instanceUID, Asn, (ushort) type);
        }

        #region Created

        /// <summary>
        /// Used by the submitter to send an Created event request
        /// defined by the Results Management Service
        /// </summary>
        /// <param name="instanceUID">The InstanceUID of the Results IOD</param>
        /// <param name="iod">The Results IOD</param>
        /// <returns>The MessageID of the Request</returns>
        public ushort Created(Uid instanceUID, ElementList iod)
        {
            // Created, Updated and Deleted differ only in the EventTypeID they send. The receiving
            // side's Decode picks the matching indication event from that number.
            return (NEventRequest(instanceUID, Asn, iod, (ushort) ResultsEventType.Created));
        }

        #endregion Created

        #region Updated

        /// <summary>
        /// Used by the submitter to send an Updated event request
        /// defined by the Results Management Service
        /// </summary>
        /// <param name="instanceUID">The InstanceUID of the Results IOD</param>
        /// <param name="iod">The Results IOD</param>
        /// <returns>The MessageID of the Request</returns>
        public ushort Updated(Uid instanceUID, ElementList iod)
        {
            return (NEventRequest(instanceUID, Asn, iod, (ushort) ResultsEventType.Updated));
        }

        #endregion Updated

        #region Deleted

        /// <summary>
        /// Used by the submitter to send an Deleted event request
        /// defined by the Results Management Service
        /// </summary>
        /// <param name="instanceUID">The InstanceUID of the Results IOD</param>
        /// <param name="iod">The Results IOD</param>
        /// <returns>The MessageID of the Request</returns>
        public ushort Deleted(Uid instanceUID, ElementList iod)
        {
            return (NEventRequest(instanceUID, Asn, iod, (ushort) ResultsEventType.Deleted));
        }

        #endregion Deleted

        #endregion Actions

        #region Decoding

        /// <summary>
        /// Indicates that PDVs have been recieved over the network. The PDVs are
        /// collected into the current message and, once it is complete, the event
        /// matching its command is raised.
        /// </summary>
        /// <param name="pdv">The PDV to handle.</param>
        /// <exception cref="ArgumentException">The command or event type of the
        /// message is not handled by this service.</exception>
        /// <exception cref="ArgumentNullException">The PDV is null</exception>
        public override void Decode(Pdv pdv)
        {
            // The check comes before any message state is touched, so a null PDV leaves a partly
            // assembled message unchanged.
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }

            // A message can span several PDVs. A new Message is started only when none is in
            // progress, so PDVs after the first are appended to the same message.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                // The private dictionary is set before the first PDV is received so that private
                // elements in this message are decoded with it.
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);

            // A message is complete either when its last data set fragment arrives, or when its
            // last command fragment arrives and the command says no data set follows. Until then
            // nothing is raised.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast
                ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast
                 && curMessage.DataSetType == (ushort) (ushort)Message.DataSetId.NotPresent))
            {
                switch (curMessage.Command)
                {
                    case Message.CommandId.NGetRequest:
                        OnGetIndication(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NGetResponse:
                        OnGetConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NEventReportRequest:
                    {
                        // For event reports the command alone does not say which event happened.
                        // The EventTypeid element of the command set holds the ResultsEventType
                        // value: 1 is Created, 2 is Deleted, 3 is Updated.
                        ResultsEventType actionType =
                            (ResultsEventType)
                                curMessage.CommandSet.Get(Meltavex.Common.DicomData.VrDictionary.Tags.
                                                              EventTypeId).GetValue(0);
                        switch (actionType)
                        {
                            case ResultsEventType.Created:
                                OnCreatedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case ResultsEventType.Deleted:
                                OnDeletedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case ResultsEventType.Updated:
                                OnUpdatedIndication(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            // Only the three ResultsEventType values are handled. Any other event
                            // type number ends decoding with an ArgumentException.
                            default:
                                throw new ArgumentException("Invalid Action");
                        }
                    }
                        break;
                    case Message.CommandId.NEventReportResponse:
                    {
                        // Responses carry the same EventTypeid as the request they answer, so
                        // confirmations are split by type in the same way as indications.
                        switch (
                            (ResultsEventType)
                                curMessage.CommandSet.Get(Meltavex.Common.DicomData.VrDictionary.Tags.
                                                              EventTypeId).GetValue(0))
                        {
                            case ResultsEventType.Created:
                                OnCreatedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case ResultsEventType.Deleted:
                                OnDeletedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            case ResultsEventType.Updated:
                                OnUpdatedConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                                break;
                            default:
                                throw new ArgumentException("Invalid Action");
                        }
                    }
                        break;
                    // This service handles only N-GET and N-EVENT-REPORT messages. Any other
                    // command is rejected.
                    default:
                        throw new ArgumentException("Invalid Action");
                }
                // Clearing the current message after dispatch makes the next PDV start a fresh
                // message.
                curMessage = null;
            }
        }

        #endregion

        #region Public Types

        /// <summary>
        /// This enumeration contains the results action types of Results Management services.
        /// </summary>
        public enum ResultsEventType: ushort
        {
            /// <summary>
            /// These numbers go on the wire as the EventTypeID. Changing them would break matching
            /// with the peer and with Decode.
            /// </summary>
            Created = 1, //!< A result has been created
            Deleted = 2, //!<A result has been deleted
            Updated = 3 //!<A result has been updated
        } ;

        #endregion Public Types

    }
}
