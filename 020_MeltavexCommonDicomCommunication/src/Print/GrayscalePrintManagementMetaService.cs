/*
 * Carries film session, film box and grayscale image box operations over one association
 * negotiated for the grayscale print management meta SOP class. Outgoing calls hand an IOD's
 * element list, or only an instance UID, to the base class's N-CREATE, N-SET, N-DELETE or N-ACTION
 * request methods. Each call names the target SOP class and returns the ushort those methods
 * produce. Incoming PDVs build up in curMessage until a message is complete. Decode then picks an
 * event from the command and the SOP class, and clears curMessage so the next PDV starts a new
 * message.
 */
using System;
using System.Collections.Generic;
using static Meltavex.Common.DicomCommunications.DicomService;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print
{
    public class GrayscalePrintManagementMetaService : NormalizedService
    {
        /// <summary>
        /// Both constructors register the meta SOP class as the abstract syntax; they differ only
        /// in offering one transfer syntax or a list of candidates.
        /// </summary>
        public GrayscalePrintManagementMetaService(Role role, TransferSyntax tsn) : base(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, role, tsn) { }
        public GrayscalePrintManagementMetaService(Role role, List<TransferSyntax> tsns) : base(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, role, tsns) { }

        /// <summary>
        /// Throws on a null IOD. Note that NCreateRequest takes the element list before the UID,
        /// while NSetRequest takes the UID first.
        /// </summary>
        public ushort CreateFilmSession(Uid instanceUID, FilmSessionIOD iod)
        {
            if (iod == null)
                throw new ArgumentNullException("iod");

            return NCreateRequest(iod.BaseElementList, instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }
        /// <summary>
        /// The Confirmation events are raised by Decode when a response arrives, and the Indication
        /// events when a request arrives. Each handler receives the assembled Message.
        /// </summary>
        public event EventHandler<MessageEventArgs> OnFilmSessionCreateConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmSessionCreateIndication;

        public ushort SetFilmSession(Uid instanceUID, FilmSessionIOD iod)
        {
            if (iod == null)
                throw new ArgumentNullException("iod");

            return NSetRequest(instanceUID, iod.BaseElementList, FilmSessionService.BasicFilmSessionSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnFilmSessionSetConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmSessionSetIndication;

        /// <summary>
        /// Deletion needs only the instance UID and the SOP class; no data set is passed.
        /// </summary>
        public ushort DeleteFilmSession(Uid instanceUID)
        {
            return NDeleteRequest(instanceUID, FilmSessionService.BasicFilmSessionSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnFilmSessionDeleteConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmSessionDeleteIndication;

        /// <summary>
        /// Sends an N-ACTION with no data set and action id 1. PrintFilmBox uses the same id, so
        /// only the SOP class tells the two requests apart.
        /// </summary>
        public ushort PrintFilmSession(Uid instanceUID)
        {
            return NActionRequest(instanceUID, null, FilmSessionService.BasicFilmSessionSOPClass, 1);
        }
        public event EventHandler<MessageEventArgs> OnFilmSessionPrintConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmSessionPrintIndication;

        public ushort CreateFilmBox(Uid instanceUID, FilmBoxIOD iod)
        {
            if (iod == null)
                throw new ArgumentNullException("iod");

            return NCreateRequest(iod.BaseElementList, instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnFilmBoxCreateConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmBoxCreateIndication;

        /// <summary>
        /// Unlike the other setters, a null IOD does not throw. It sends an N-SET with a null
        /// element list instead.
        /// </summary>
        public ushort SetFilmBox(Uid instanceUID, FilmBoxIOD iod)
        {
            if (iod == null)
                return NSetRequest(instanceUID, null, FilmBoxService.BasicFilmBoxSOPClass);

            return NSetRequest(instanceUID, iod.BaseElementList, FilmBoxService.BasicFilmBoxSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnFilmBoxSetConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmBoxSetIndication;

        public ushort DeleteFilmBox(Uid instanceUID)
        {
            return NDeleteRequest(instanceUID, FilmBoxService.BasicFilmBoxSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnFilmBoxDeleteConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmBoxDeleteIndication;

        public ushort PrintFilmBox(Uid instanceUID)
        {
            return NActionRequest(instanceUID, null, FilmBoxService.BasicFilmBoxSOPClass, 1);
        }
        public event EventHandler<MessageEventArgs> OnFilmBoxPrintConfirmation;
        public event EventHandler<MessageEventArgs> OnFilmBoxPrintIndication;

        /// <summary>
        /// The image box is reachable only through N-SET here. Decode likewise routes only set
        /// requests and responses for this SOP class.
        /// </summary>
        public ushort SetImageBox(Uid instanceUID, GrayscaleImageBoxIOD iod)
        {
            if (iod == null)
                throw new ArgumentNullException("iod");

            return NSetRequest(instanceUID, iod.BaseElementList, GrayscaleImageBoxService.BasicGrayscaleImageBoxSOPClass);
        }
        public event EventHandler<MessageEventArgs> OnImageBoxSetConfirmation;
        public event EventHandler<MessageEventArgs> OnImageBoxSetIndication;


        /// <summary>
        /// Rebuilds one message from a sequence of PDVs, then raises exactly one event for it, or
        /// none if the SOP class is not matched.
        /// </summary>
        public override void Decode(Pdv pdv)
        {
            if (pdv == null)
                throw new ArgumentNullException("pdv");

            // A new Message is created lazily on the first PDV after a reset. It uses the accepted
            // transfer syntax and presentation context, and takes over this service's private
            // dictionary.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = this.privateDictionary;
            }
            
            // Every PDV, command or data set fragment, is passed to the same Message before the
            // completeness test.
            curMessage.OnRecieve(pdv);
            // A message is complete on its last data set fragment. It is also complete on its last
            // command fragment when the command says no data set follows. For example, a command
            // whose DataSetType equals NotPresent finishes at CommandSetLast without waiting for a
            // data set.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
                (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast && curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
            {
                // The SOP class is read once from the finished message and compared against the
                // SOP class of each known service.
                AbstractSyntax asn = SopClassOf(curMessage);
                switch (curMessage.Command)
                {
                    // If a known command carries a SOP class not listed in its branch, no event is
                    // raised. curMessage is still cleared below.
                    case Message.CommandId.NCreateRequest:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionCreateIndication(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxCreateIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NCreateResponse:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionCreateConfirmation(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxCreateConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    // N-SET is the only command with three targets, because it is also the only
                    // one the image box supports.
                    case Message.CommandId.NSetRequest:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionSetIndication(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxSetIndication(this, new MessageEventArgs(curMessage));
                        else if (asn == GrayscaleImageBoxService.BasicGrayscaleImageBoxSOPClass)
                            OnImageBoxSetIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NSetResponse:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionSetConfirmation(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxSetConfirmation(this, new MessageEventArgs(curMessage));
                        else if (asn == GrayscaleImageBoxService.BasicGrayscaleImageBoxSOPClass)
                            OnImageBoxSetConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteRequest:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionDeleteIndication(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxDeleteIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NDeleteResponse:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxDeleteConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    // N-ACTION maps to the print events; the action id in the message is not
                    // checked here.
                    case Message.CommandId.NActionRequest:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionPrintIndication(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxPrintIndication(this, new MessageEventArgs(curMessage));
                        break;
                    case Message.CommandId.NActionResponse:
                        if (asn == FilmSessionService.BasicFilmSessionSOPClass)
                            OnFilmSessionPrintConfirmation(this, new MessageEventArgs(curMessage));
                        else if (asn == FilmBoxService.BasicFilmBoxSOPClass)
                            OnFilmBoxPrintConfirmation(this, new MessageEventArgs(curMessage));
                        break;
                    // Any command outside these eight aborts the whole association as the service
                    // user; the message is then dropped.
                    default:
                        acse.Abort(Acse.AbortSource.ServiceUser, Acse.AbortReason.ReasonNotSpecified);
                        break;
                }
                // Clearing here is what makes the next PDV start a fresh Message rather than
                // append to a finished one.
                curMessage = null;
            }
        }
    }
}
