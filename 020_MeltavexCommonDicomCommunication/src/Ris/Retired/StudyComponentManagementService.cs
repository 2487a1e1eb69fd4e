#region Using

using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

#endregion

namespace Meltavex.Common.DicomCommunications.Ris.Retired
{
    /// <summary>
    /// This class implements the service associated with StudyComponentManagement
    /// </summary>
    public class StudyComponentManagementService : NormalizedService
    {
        #region Constants

        /// <summary>
        /// This <see cref="AbstractSyntax"/> represents the Study Component Management SOP
        /// </summary>
        public static readonly AbstractSyntax StudyComponentManagementSOP =
            new AbstractSyntax("1.2.840.10008.3.1.2.3.2", "Study Component Management SOP");

        #endregion Constants

        #region Creation

        /// <summary>
        /// Creates an instance of the Study Component Management class using a negotiated
        /// <see cref="TransferSyntax"/>
        /// </summary>
        /// <param name="role">The type of the managed service</param>
        /// <param name="tsn">The transfer syntax to negotiate (if available)</param>
        public StudyComponentManagementService(Role role,
                                               TransferSyntax tsn)
            : base(StudyComponentManagementSOP, role, tsn)
        {
        }

        /// <summary>
        /// Creates an instance of the Study Component Management class using a negotiated
        /// <see cref="TransferSyntax"/>
        /// </summary>
        /// <param name="role">The type of the managed service</param>
        /// <param name="tsns">The transfer syntaxes to negotiate (if available)</param>
        public StudyComponentManagementService(Role role,
                                               List<TransferSyntax> tsns)
            : base(StudyComponentManagementSOP, role, tsns)
        {
        }

        #endregion Creation

        #region Events

        /// <summary>
        /// Raised when the CreateResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreateConfirmation;

        /// <summary>
        /// Raised when the CreateRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreateIndication;

        /// <summary>
        /// Raised when a GetResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation;

        /// <summary>
        /// Raised when the GetRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetIndication;


        /// <summary>
        /// Raised when the SetResponse message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnSetConfirmation;

        /// <summary>
        /// Raised when the SetRequest message is seen
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnSetIndication;

        #endregion

        #region Actions

        /// <summary>
        /// Used to create a new study component
        /// </summary>
        /// <param name="iod">The new study component IOD</param>
        /// <param name="instanceUID">The Instance UID of the study component IOD</param>
        /// <returns>The MessageID of the request.</returns>
        public ushort Create(ElementList iod,
                             Uid instanceUID)
        {
            // The returned MessageID identifies this N-CREATE request, so a caller can pair it
            // with the response raised through OnCreateConfirmation.
            return (NCreateRequest(iod, instanceUID, Asn));
        }

        /// <summary>
        /// Used by actors to request an IOD for a study component
        /// </summary>
        /// <param name="instanceUID">The instance UID to request</param>
        /// <param name="iod">The IOD containing the attributes to request</param>
        /// <returns>The MessageID of the request.</returns>
        public ushort Get(Uid instanceUID, ElementList iod)
        {
            // The returned MessageID lets a caller pair this N-GET request with the response
            // raised through OnGetConfirmation.
            return (NGetRequest(instanceUID, iod, Asn));
        }

        /// <summary>
        /// Used by actors to set an IOD for a study component
        /// </summary>
        /// <param name="instanceUID">The instance UID to set</param>
        /// <param name="iod">The IOD containing the attributes to set</param>
        /// <returns>The MessageID of the request.</returns>
        public ushort Set(Uid instanceUID, ElementList iod)
        {
            // The returned MessageID lets a caller pair this N-SET request with the response
            // raised through OnSetConfirmation.
            return (NSetRequest(instanceUID, iod, Asn));
        }

        #endregion Actions

        #region Decoding

        /// <summary>
        /// Indicates that PDVs have been recieved over the network. The PDVs are
        /// collected into the current message and, once it is complete, the event
        /// matching its command is raised.
        /// </summary>
        /// <param name="pdv">The PDV to handle.</param>
        /// <exception cref="ArgumentException">The command of the message is not
        /// handled by this service.</exception>
        /// <exception cref="ArgumentNullException">The PDV is null</exception>
        public override void Decode(Pdv pdv)
        {
            // The check comes before any message state is touched, so a null PDV leaves a partly
            // assembled message unchanged.
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }

            // PDVs are gathered into one message until it is complete. A new Message is created
            // only when none is in progress.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                // The private dictionary is set before the first PDV is received so that private
                // elements in this message are decoded with it.
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);

            // A message is complete on its last data set fragment, or on its last command fragment
            // when no data set follows. Only then is an event raised.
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
                    case Message.CommandId.NSetRequest:
                        OnSetIndication(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetResponse:
                        OnSetConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateRequest:
                        OnCreateIndication(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateResponse:
                        OnCreateConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        break;
                    // Only the N-GET, N-SET and N-CREATE requests and responses belong to this
                    // service. Any other command raises ArgumentException.
                    default:
                        throw new ArgumentException("Invalid Action");
                }
                // Clearing the current message after dispatch makes the next PDV begin a new
                // message.
                curMessage = null;
            }
        }

        #endregion
    }
}
