/*
 * Runs the requesting side of a DICOM association over a stream. Associate sends an A-ASSOCIATE-RQ
 * built from NegotiableItems and then hands the stream to Listen. ProcessMessage dispatches each
 * received PDU by type: P-DATA is decoded through the association's services, an accept goes to
 * AcceptorHandler, and rejects, aborts and releases are reported through state changes and
 * callbacks. AcceptorHandler defaults to ConformantOnAcceptHandler, which maps accepted
 * presentation contexts back to services by the ids assigned while the request was encoded. An
 * associate request or unknown type is reported as a protocol violation and answered with an
 * abort.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace Meltavex.Common.DicomCommunications
{
    public sealed class InitiatorACSE : Acse, IDisposable
    {
/// <summary>
/// Represents a delegate which accepts Meltavex.Common.DicomCommunications.InitiatorACSE.OnAcceptedEventArgs containing
/// information about an associate request from peer.  Used by blocked initiator to conduct association acceptance.
/// </summary>
/// <param value="acse" var="InitiatorACSE">The associated ACSE.</param>
/// <param value="args" var="OnAcceptedEventargs">The OnAcceptedEventArgs which were passed by the blocked initiator.</param>

        public delegate bool AssociationAcceptedEventHandler(object acse, OnAcceptedEventArgs args);

/// <summary>
/// Argument object for use with Meltavex.Common.DicomCommunications.InitiatorACSE.AssociationAcceptedEventHandler.
/// </summary>

        public class OnAcceptedEventArgs : EventArgs
        {
            private Association accosc;
            private AssociateAcceptPDU pdu1;

            public Association association
            {
                get
                {
                    return accosc;
                }
            }

            public AssociateAcceptPDU Pdu
            {
                get
                {
                    return pdu1;
                }
            }

            /// <summary>
            /// Carries the received accept and an empty Association for the handler to fill; the
            /// ACSE adopts it only if the handler returns true.
            /// </summary>
            public OnAcceptedEventArgs(AssociateAcceptPDU pdu, Association association)
            {
                this.pdu1 = pdu;
                this.accosc = association;
            }
        }

        public InitiatorACSE()
        {
            // Stays empty until Associate records the called AE title.
            Destination = "";
            AcceptorHandler = new AssociationAcceptedEventHandler(ConformantOnAcceptHandler);
        }

        /// <summary>
        /// Read back by ConformantOnAcceptHandler as the peer AE title.
        /// </summary>
        private string Destination
        {
            get { return calledAETitle; }
            set { calledAETitle = value; }
        }

        public void Associate(Stream stream, string destinationAETitle)
        {
            // Ignored unless Idle, so a second call while awaiting a reply does nothing.
            if (State != AssociationState.Idle) return;

            Destination = destinationAETitle;
            // The state changes before the request is written, so a reply handled during Listen
            // finds the ACSE awaiting accept or reject.
            ChangeState(AssociationState.AwaitingAAssociateAcceptOrAAssociateReject);
            AssociateRequestPDU associateRequestPDU = 
                new AssociateRequestPDU(this.NegotiableItems, destinationAETitle, SendOptionalNegotiables);
            // The request is written straight to the stream rather than through Send.
            associateRequestPDU.WriteTo(stream);
            Listen(stream);
        }

        public void Release()
        {
            // Acts only from the established state; otherwise returns without sending anything.
            if (State != AssociationState.AssociationEstablished) return;
            ReleaseRequestPDU pdu = new ReleaseRequestPDU();
            Send(pdu);
            ChangeState(AssociationState.AwaitingAReleaseResponse);
        }

        protected override void ProcessMessage(Pdu pdu)
        {
            switch (pdu.Type)
            {
                case Pdu.PduType.PDataTransfer:
                    // Each PDV goes to the service registered under its context id; an id absent
                    // from the association makes GetService throw.
                    foreach (Pdv pdv in (PDataPDU)pdu)
                    {
                        Association.GetService((int)pdv.Pci).Decode(pdv);
                    }
                    break;

                case Pdu.PduType.AssociateAccept:
                    AssociateAcceptPDU acceptPdu = (AssociateAcceptPDU)pdu;
                    Association association = new Association();
                    // On false nothing is adopted and the state stays awaiting accept or reject.
                    if (AcceptorHandler(this, new OnAcceptedEventArgs(acceptPdu, association)))
                    {
                        // Assigned before the state change and OnAssociationEstablished, so
                        // listeners see the populated association.
                        this.Association = association;
                        ChangeState(AssociationState.AssociationEstablished);
                        OnAssociationEstablished();
                    }
                    break;

                case Pdu.PduType.AssociateReject:
                    AssociateRejectPDU arPdu = (AssociateRejectPDU)pdu;
                    // After a reject the ACSE only waits for the transport to close, then reports
                    // result, source and raw reason byte.
                    ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                    OnAssociationRejected(arPdu.Result, arPdu.Source, arPdu.Reason);
                    break;

                case Pdu.PduType.AssociationAbort:
                    AbortPDU abortPdu = (AbortPDU)pdu;
                    HandlePeerAbort(abortPdu.Source, abortPdu.Reason);
                    break;

                case Pdu.PduType.ReleaseResponse:
                    // After the release response the initiator only waits for the connection to
                    // close.
                    ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                    //Inicator shouldn't need to do anything here
                    break;

                case Pdu.PduType.ReleaseRequest:
                    // A peer release request calls Release, which sends one only while still
                    // established.
                    Release();
                    break;

                case Pdu.PduType.AssociateRequest:
                // An associate request is never valid for the initiator, so it is handled with
                // unknown types.
                default:
                    OnProtocolViolation("Unexpected PDU " + pdu.Type.ToString() + " was received from peer.", null);
                    // The violation is reported first, then the association is aborted as a
                    // service-provider unexpected-PDU abort.
                    Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);

                    break;
            }
        }
        
        public AssociationAcceptedEventHandler AcceptorHandler
        {
            set { acceptorHandler = value; }
            get { return acceptorHandler; }
        }


/// <summary>
/// Checks the protocol version and records the accepted presentation contexts and negotiated items in the association.
/// </summary>

        public static bool ConformantOnAcceptHandler(object acse, OnAcceptedEventArgs args)
        {
            AssociateAccept accept = new AssociateAccept(args.Pdu);
            // The sender must be an InitiatorACSE, since its negotiables and destination are read
            // below.
            InitiatorACSE asce = acse as InitiatorACSE;

            //in the initiator role, check for compliance with local supported syntaxes
            if (accept.ProtocolVersion != 1) return false;

            // Index the offered services by the context id written into the request, so accepted
            // items can be matched.
            Dictionary<byte, DicomService> svcs = new Dictionary<byte, DicomService>();
            foreach (DicomService svc in asce.NegotiableItems.EnumerateServices())
            {
                svcs[svc.Pci] = svc;
            }
            foreach (AssociateAccept.NegotiatedPresentationContextItem item in accept.acceptedItems)
            {
                // Result 0 means accepted; any other result leaves that service out of the
                // association.
                if ((byte)item.Result == 0)
                {
                    // An accepted id that was not offered in the request throws
                    // KeyNotFoundException here.
                    DicomService svc = svcs[item.Pci];
                    AssociateAccept.AcceptedRole ar = accept.GetRole(svc.Asn);
                    // With a role item, scu and scp both 1 gives Both, scu alone gives Scu, and
                    // anything else, even both 0, gives Scp.
                    if (ar != null)
                    {
                        if (ar.scu == 1 && ar.scp == 1)
                        {
                            svc.Accepted(DicomService.Role.Both, item.Tsn, item.Pci, asce);
                        }
                        else if (ar.scu == 1)
                        {
                            svc.Accepted(DicomService.Role.Scu, item.Tsn, item.Pci, asce);
                        }
                        else
                        {
                            svc.Accepted(DicomService.Role.Scp, item.Tsn, item.Pci, asce);
                        }
                    }
                    else
                    {
                        // Without a role item the service defaults to Scu.
                        svc.Accepted(DicomService.Role.Scu, item.Tsn, item.Pci, asce);
                    }
                    // Keyed by the accepted id, which P-DATA dispatch later looks up.
                    args.association.AddService(svc, item.Pci);
                }
            }

            //this is where we conduct our conformance tests and fill in our response
            //for negotiated roles if they are requested.  Then we return true for successful negotiation
            args.association.HostAETitle = asce.NegotiableItems.AETitle;
            // Host values come from this side's own negotiables.
            args.association.HostImplementationUID = asce.NegotiableItems.ImplementationUID;
            args.association.HostImplementationVersionName = asce.NegotiableItems.ImplementationVersionName;
            args.association.HostMaxPDUSize = asce.NegotiableItems.MaxPDUSize;
            // A zero window from the accept is stored as 1; perform gets the same treatment below.
            if (accept.invoke == 0) accept.invoke = 1;
            args.association.Invoke = accept.invoke;
            if (args.association.Invoke == 0) args.association.Invoke = 1;
            // The peer AE title is the destination passed to Associate, not a value from the
            // accept.
            args.association.PeerAETitle = asce.Destination;
            args.association.PeerImplementationUID = accept.implmentationUID;
            args.association.PeerImplementationVersionName = accept.implmentationVersionName;
            // Zero keeps the configured limit; otherwise the smaller wins, e.g. accept 16384 with
            // configured 32768 gives 16384.
            if (accept.maxpdusize == 0)
            {
                args.association.PeerMaxPDUSize = asce.PeerMaxPDUSize;
            }
            else
            {
                args.association.PeerMaxPDUSize = Math.Min(accept.maxpdusize, asce.PeerMaxPDUSize);
            }
            if (accept.perform == 0) accept.perform = 1;
            args.association.Perform = accept.perform;

            // Returns true whenever the protocol version check passes, regardless of how many
            // contexts were accepted.
            return true;

        }

        public override void Dispose()
        {
            // The base is disposed first, then the handler reference is dropped.
            base.Dispose();
            AcceptorHandler = null;
        }
        private string calledAETitle;
        private AssociationAcceptedEventHandler acceptorHandler;
    }
}
