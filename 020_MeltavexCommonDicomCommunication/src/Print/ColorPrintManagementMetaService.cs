using System;

using static Meltavex.Common.DicomCommunications.DicomService;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print
{
    #region Color Printer Classes

    /// <summary>
    /// Class that provides Basic Color Printer services
    /// </summary>
    /// <remarks>
    /// Use the Meta Service for printer services because you must always
    /// perform an association with both the print destination and the printer.
    /// </remarks>
    public class ColorPrintManagementMetaService : NormalizedService
    {
        /// <summary>
        /// Create a new instance of the ColorPrintManagementMetaService
        /// </summary>
        /// <param name="role">Service role</param>
        /// <param name="tsn">Transfer syntax</param>
        public ColorPrintManagementMetaService(Role role, TransferSyntax tsn)
            : base(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, role, tsn)
        { }

        /// <summary>
        /// Create a new instance of the ColorPrintManagementMetaService, with multiple transfer syntaxes
        /// </summary>
        /// <param name="role">Service role</param>
        /// <param name="tsns">List of transfer syntaxes</param>
        public ColorPrintManagementMetaService(Role role, System.Collections.Generic.List<TransferSyntax> tsns)
            : base(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, role, tsns)
        { }

        #region Basic Film Session

        /// <summary>
        /// Issues an N-Create.request to create a new Basic Film Session instance
        /// </summary>
        /// <param name="instanceUID">Proposed UID for new Basic Film Session</param>
        /// <param name="iod">Information Object for Basic Film Session</param>
        public ushort CreateFilmSession(Uid instanceUID, FilmSessionIOD iod)
        {
            // Checked before anything is sent, so a null IOD never produces a request on the
            // association.
            if (iod == null) { throw new ArgumentNullException("iod"); }
            // The proposed instance UID is sent as given. The other side's create response carries
            // the UID that was actually used.
            return NCreateRequest(iod.BaseElementList, instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Triggered when an Create Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionCreateConfirmation;

        /// <summary>
        /// Triggered when an Create Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionCreateIndication;

        /// <summary>
        /// Issues an N-Create.response
        /// </summary>
        /// <param name="status">Status of Create</param>
        /// <param name="iod">Created IOD echoed back or closest match corresponds</param>
        /// <param name="msgID">Message ID of create</param>
        /// <param name="instanceUID">Instance UID of created IOD</param>
        public void CreateFilmSessionResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // msgID must be the message ID from the matching create indication, so the requester
            // can pair this response with its request.
            NCreateResponse(status, iod, msgID, instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Issues an N-Set.request
        /// </summary>
        /// <param name="instanceUID">Instance UID of filmsession to change</param>
        /// <param name="iod">Information Object for Basic Film Session</param>
        public ushort SetFilmSession(Uid instanceUID, FilmSessionIOD iod)
        {
            if (iod == null) { throw new ArgumentNullException("iod"); }
            // Only the elements in the IOD's element list are sent, so any attribute left out of
            // it is not changed by this request.
            return NSetRequest(instanceUID, iod.BaseElementList, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Triggered when an Set Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionSetConfirmation;

        /// <summary>
        /// Triggered when an Set Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionSetIndication;

        /// <summary>
        /// Issues an N-Set.response
        /// </summary>
        /// <param name="status">Status of Set</param>
        /// <param name="iod">Set IOD echoed back or closest match corresponds</param>
        /// <param name="msgID">Message ID of set</param>
        /// <param name="instanceUID">Instance UID of created IOD</param>
        public void SetFilmSessionResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID from the set indication being answered, so the reply can be
            // matched to its request.
            NSetResponse(status, iod, msgID, instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Issues an N-Delete.request
        /// </summary>
        /// <param name="instanceUID">Uid of Film Session to delete</param>
        public ushort DeleteFilmSession(Uid instanceUID)
        {
            // No data set goes with a delete, so the command alone identifies the film session by
            // its UID.
            return NDeleteRequest(instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Triggered when an Delete Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionDeleteConfirmation;

        /// <summary>
        /// Triggered when an Delete Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionDeleteIndication;

        /// <summary>
        /// Issues an N-Delete.response
        /// </summary>
        /// <param name="status">Status of Delete</param>
        /// <param name="msgID">Message ID of delete</param>
        /// <param name="instanceUID">InstanceUID of deleted Film Session</param>
        public void DeleteFilmSessionResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID from the delete indication being answered.
            NDeleteResponse(status, msgID, instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }

        /// <summary>
        /// Issues an N-Action.request
        /// </summary>
        /// <param name="instanceUID">Instance UID of Film Session to print</param>
        public ushort PrintFilmSession(Uid instanceUID)
        {
            // The print action carries no action information, so only the instance UID and action
            // type identify what to print.
            return NActionRequest(instanceUID, null, FilmSessionService.BasicFilmSessionSOPClass, (ushort)FilmSessionService.ActionType.PrintSOPClass);
        }

        /// <summary>
        /// Triggered when an Action Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionPrintConfirmation;

        /// <summary>
        /// Triggered when an Action Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmSessionPrintIndication;

        /// <summary>
        /// Issues an N-Action.response
        /// </summary>
        /// <param name="status">Status of Action</param>
        /// <param name="msgID">Message ID of Action</param>
        /// <param name="instanceUID">Instance UID of Film Session in action</param>
        public void PrintFilmSessionResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            // The action type must match the one used in PrintFilmSession, so both sides treat the
            // exchange as the same print action.
            NActionResponse(status, msgID, instanceUID, FilmSessionService.BasicFilmSessionSOPClass, (ushort)FilmSessionService.ActionType.PrintSOPClass);
        }

        #endregion

        #region Basic Film Box

        /// <summary>
        /// Issues an N-Create.request to create a new Basic Film Box instance
        /// </summary>
        /// <param name="instanceUID">Proposed UID for new Basic Film Box</param>
        /// <param name="iod">Information Object for Basic Film Box</param>
        public ushort CreateFilmBox(Uid instanceUID, FilmBoxIOD iod)
        {
            // Checked before anything is sent, as for the film session.
            if (iod == null) { throw new ArgumentNullException("iod"); }
            return NCreateRequest(iod.BaseElementList, instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }

        /// <summary>
        /// Triggered when an Create Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxCreateConfirmation;

        /// <summary>
        /// Triggered when an Create Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxCreateIndication;

        /// <summary>
        /// Issues an N-Create.response
        /// </summary>
        /// <param name="status">Status of Create</param>
        /// <param name="iod">Created IOD echoed back or closest match corresponds</param>
        /// <param name="msgID">Message ID of create</param>
        /// <param name="instanceUID">Instance UID of created IOD</param>
        public void CreateFilmBoxResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID and instance UID from the create indication being answered.
            NCreateResponse(status, iod, msgID, instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }

        /// <summary>
        /// Issues an N-Set.request
        /// </summary>
        /// <param name="instanceUID">Instance UID of filmbox to change</param>
        /// <param name="iod">Information Object for Basic Film Box</param>
        public ushort SetFilmBox(Uid instanceUID, FilmBoxIOD iod)
        {
            // Unlike the other request methods, a null film box IOD is allowed here. It sends an
            // N-Set with no attribute list instead of throwing.
            if (iod == null)
            {
                return NSetRequest(instanceUID, null, FilmBoxService.BasicFilmBoxSOPClass);
            }
            else
            {
                // Only the elements present in the IOD's element list are sent for change.
                return NSetRequest(instanceUID, iod.BaseElementList, FilmBoxService.BasicFilmBoxSOPClass);
            }
        }

        /// <summary>
        /// Triggered when an Set Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxSetConfirmation;

        /// <summary>
        /// Triggered when an Set Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxSetIndication;

        /// <summary>
        /// Issues an N-Set.response
        /// </summary>
        /// <param name="status">Status of Set</param>
        /// <param name="iod">Set IOD echoed back or closest match corresponds</param>
        /// <param name="msgID">Message ID of set</param>
        /// <param name="instanceUID">Instance UID of created IOD</param>
        public void SetFilmBoxResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID from the set indication being answered.
            NSetResponse(status, iod, msgID, instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }

        /// <summary>
        /// Issues an N-Delete.request
        /// </summary>
        /// <param name="instanceUID">Uid of Film Box to delete</param>
        public ushort DeleteFilmBox(Uid instanceUID)
        {
            // No data set is sent, so the command alone identifies the film box by its UID.
            return NDeleteRequest(instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }

        /// <summary>
        /// Triggered when an Delete Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxDeleteConfirmation;

        /// <summary>
        /// Triggered when an Delete Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxDeleteIndication;

        /// <summary>
        /// Issues an N-Delete.response
        /// </summary>
        /// <param name="status">Status of Delete</param>
        /// <param name="msgID">Message ID of delete</param>
        /// <param name="instanceUID">InstanceUID of deleted Film Box</param>
        public void DeleteFilmBoxResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID from the delete indication being answered.
            NDeleteResponse(status, msgID, instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }

        /// <summary>
        /// Issues an N-Action.request
        /// </summary>
        /// <param name="instanceUID">Instance UID of Film Box to print</param>
        public ushort PrintFilmBox(Uid instanceUID)
        {
            // As with the film session, the film box print action sends no action information.
            return NActionRequest(instanceUID, null, FilmBoxService.BasicFilmBoxSOPClass, (ushort)FilmBoxService.ActionType.PrintSOPClass);
        }

        /// <summary>
        /// Triggered when an Action Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxPrintConfirmation;

        /// <summary>
        /// Triggered when an Action Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnFilmBoxPrintIndication;

        /// <summary>
        /// Issues an N-Action.response
        /// </summary>
        /// <param name="status">Status of Action</param>
        /// <param name="msgID">Message ID of Action</param>
        /// <param name="instanceUID">Instance UID of Film Box in action</param>
        public void PrintFilmBoxResponse(ElementList status, ushort msgID, Uid instanceUID)
        {
            // Uses the film box action type, matching PrintFilmBox.
            NActionResponse(status, msgID, instanceUID, FilmBoxService.BasicFilmBoxSOPClass, (ushort)FilmBoxService.ActionType.PrintSOPClass);
        }

        #endregion

        #region Image Box

        /// <summary>
        /// Issues an N-Set.request
        /// </summary>
        /// <param name="instanceUID">Instance UID of imagebox to change</param>
        /// <param name="iod">Information Object for Basic Image Box</param>
        public ushort SetImageBox(Uid instanceUID, ColorImageBoxIOD iod)
        {
            // Unlike SetFilmBox, a null image box IOD is refused here.
            if (iod == null) { throw new ArgumentNullException("iod"); }
            // The request goes to the colour image box SOP class. The instance UID must name an
            // image box that exists under this association.
            return NSetRequest(instanceUID, iod.BaseElementList, ColorImageBoxService.BasicColorImageBoxSOPClass);
        }

        /// <summary>
        /// Triggered when an Set Response is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnImageBoxSetConfirmation;

        /// <summary>
        /// Triggered when an Set Request is recieved from the other end
        /// </summary>
        public event System.EventHandler<MessageEventArgs> OnImageBoxSetIndication;

        /// <summary>
        /// Issues an N-Set.response
        /// </summary>
        /// <param name="status">Status of Set</param>
        /// <param name="iod">Set IOD echoed back or closest match corresponds</param>
        /// <param name="msgID">Message ID of set</param>
        /// <param name="instanceUID">Instance UID of created IOD</param>
        public void SetImageBoxResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID)
        {
            // Pass the message ID from the set indication being answered, with the colour image
            // box SOP class so the reply matches the request.
            NSetResponse(status, iod, msgID, instanceUID, ColorImageBoxService.BasicColorImageBoxSOPClass);
        }


        #endregion

        #region Service Decoding
        /// <summary>
        /// Unpacks the DICOM message and sends an indication to anyone waiting for the data
        /// </summary>
        /// <param name="pdv">PDV to decode</param>
        public override void Decode(Pdv pdv)
        {
            // Throw here, before any state is touched, so a null PDV cannot leave a half-built
            // message in curMessage.
            if (pdv == null) { throw new ArgumentNullException("pdv"); }

            // One message can arrive split across several PDVs. curMessage holds the message being
            // built between calls, so a new one is started only when no message is in progress.
            if (curMessage == null)
            {
                // The message decodes with the transfer syntax accepted for this presentation
                // context, so it must be created with AcceptedTsn and pci rather than a fixed
                // syntax.
                curMessage = new Message(AcceptedTsn, pci);
                // Set the private dictionary before the first PDV is received, so private elements
                // in that first fragment are decoded with it.
                curMessage.PrivateDictionary = privateDictionary;
            }
            // Each fragment is appended to the message in progress. Nothing is dispatched until
            // the final fragment below.
            curMessage.OnRecieve(pdv);

            // A message is complete either on the last data set fragment, or on the last command
            // fragment when the command says no data set follows. Without the second case, a
            // command-only message such as N-Delete or N-Action with no data set would never be
            // dispatched.
            if (((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) ||
                 ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) && (curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))))
            {
                // The affected SOP class picks which event is raised. A SOP class this service
                // does not handle for a known command falls through every branch, so no event is
                // raised and the message is dropped.
                AbstractSyntax sop = SopClassOf(curMessage);

                // Requests from the other side become Indication events and replies become
                // Confirmation events. Handlers get the whole decoded message, including its
                // message ID, which the matching response method needs.
                switch (curMessage.Command)
                {
                    case Message.CommandId.NCreateRequest:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionCreateIndication(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxCreateIndication(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    case Message.CommandId.NCreateResponse:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionCreateConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxCreateConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    // N-Set is the only command routed for the colour image box, because this
                    // service issues no create, delete or action for it.
                    case Message.CommandId.NSetRequest:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionSetIndication(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxSetIndication(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == ColorImageBoxService.BasicColorImageBoxSOPClass)
                        {
                            OnImageBoxSetIndication(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    case Message.CommandId.NSetResponse:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionSetConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxSetConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == ColorImageBoxService.BasicColorImageBoxSOPClass)
                        {
                            OnImageBoxSetConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    case Message.CommandId.NDeleteRequest:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionDeleteIndication(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxDeleteIndication(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    case Message.CommandId.NDeleteResponse:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    // N-Action is always treated as a print here, whatever the action type in the
                    // message.
                    case Message.CommandId.NActionRequest:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionPrintIndication(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxPrintIndication(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    case Message.CommandId.NActionResponse:
                        if (sop == FilmSessionService.BasicFilmSessionSOPClass)
                        {
                            OnFilmSessionPrintConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        else if (sop == FilmBoxService.BasicFilmBoxSOPClass)
                        {
                            OnFilmBoxPrintConfirmation(this, new MessageEventArgs(curMessage));
                        }
                        break;
                    // Any command outside the N-Create, N-Set, N-Delete and N-Action pairs aborts
                    // the whole association, not just this message.
                    default:
                        acse.Abort(Acse.AbortSource.ServiceUser, Acse.AbortReason.ReasonNotSpecified);
                        break;
                }
                // Clear the finished message so the next PDV starts a new one. This runs only
                // after a complete message, including the abort path, and not after intermediate
                // fragments.
                curMessage = null;
            }
        }

        #endregion
    }
    #endregion
}
