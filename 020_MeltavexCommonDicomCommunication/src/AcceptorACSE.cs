namespace Meltavex.Common.DicomCommunications
{
    using System.IO;
    using Meltavex.Common.DicomData;

    /// <summary>This is the ACSE used by a server. It is an implementation of an Acceptor ACSE.</summary>
    public sealed class AcceptorACSE : Acse
    {
        /// <summary>This is a negotiator method that is compliant with the DICOM standard.</summary>
        public static Pdu CompliantAssociationRequestNegotiator(AcceptorACSE acse, AssociateRequestPDU pdu, Negotiables yourNegotiables, Association association)
        {
            AssociateRequest request = new AssociateRequest(pdu);
            AssociateAccept accept = new AssociateAccept();

            // See if we can even support the protocol version.
            if (request.ProtocolVersion != 1)
            {
                // We can't talk if we can't agree on a protocol version.
                acse.OnAssociationRejected(RejectResult.Permanent, RejectSource.ServiceUser, (byte)ServiceProviderAcseRejectReason.ProtocolVersionNotSupported);
                return new AssociateRejectPDU(RejectResult.Permanent, ServiceProviderAcseRejectReason.ProtocolVersionNotSupported);
            }
            accept.ProtocolVersion = request.ProtocolVersion;

            // Enforce the AE Title.
            if (acse.EnforceAETitle && request.CalledAETitle.Trim() != yourNegotiables.AETitle.Trim())
            {
                acse.OnAssociationRejected(RejectResult.Permanent, RejectSource.ServiceUser, (byte)ServiceUserRejectReason.CalledAeTitleNotRecognized);
                return new AssociateRejectPDU(RejectResult.Permanent, ServiceUserRejectReason.CalledAeTitleNotRecognized);
            }
            // The titles are echoed back padded to 16 characters, while the association stores the
            // trimmed form, so comparisons elsewhere should use trimmed values.
            accept.reserved1 = request.CalledAETitle.PadRight(16).ToCharArray();
            association.HostAETitle = request.CalledAETitle.Trim();

            // Record the Calling AE Title.
            accept.reserved2 = request.CallingAETitle.PadRight(16).ToCharArray();
            association.PeerAETitle = request.CallingAETitle.Trim();

            // Accept the reservered_bytes.
            accept.reserved3 = request.reserved_bytes;

            // Make sure the application context name is supported.
            if (request.ApplicationContextName != AssociationItems.ApplicationContextName)
            {
                acse.OnAssociationRejected(RejectResult.Permanent, RejectSource.ServiceUser, (byte)ServiceUserRejectReason.ApplicationContextNameNotSupported);
                return new AssociateRejectPDU(RejectResult.Permanent, ServiceUserRejectReason.ApplicationContextNameNotSupported);
            }
            accept.NegotiatedApplicationContextName = request.ApplicationContextName;

            // Figure out the implementationUID and version.
            accept.implmentationUID = yourNegotiables.ImplementationUID;
            association.PeerImplementationUID = request.ImplementationUID;
            association.HostImplementationUID = yourNegotiables.ImplementationUID;
            accept.implmentationVersionName = yourNegotiables.ImplementationVersionName;
            association.PeerImplementationVersionName = request.ImplementationVersionName;
            association.HostImplementationVersionName = yourNegotiables.ImplementationVersionName;

            // Accept the max pdu size.
            // NOTE: Even though the other side may send us a 0 max PDU size, we need to set the host to whatever we can handle.
            accept.maxpdusize = yourNegotiables.MaxPDUSize;
            // The host side always advertises its own limit, regardless of what the peer sent.
            association.HostMaxPDUSize = yourNegotiables.MaxPDUSize;
            // however, the peer is allowed to send 0 to mean that whatever we chose is okay.
            if (request.MaxPDUSize == 0)
            {
                association.PeerMaxPDUSize = acse.PeerMaxPDUSize;
            }
            else
            {
                // The peer limit is the smaller of what the peer asked for and this ACSE's own
                // cap; for example a request of 16384 against a cap of 65536 gives 16384. A
                // request of 0 means no limit from the peer, so only the cap applies.
                association.PeerMaxPDUSize = System.Math.Min(request.MaxPDUSize, acse.PeerMaxPDUSize);
            }

            // Accept the min of the invoke and perform.
            accept.invoke = (yourNegotiables.Invoke < request.Invoke) ? yourNegotiables.Invoke : request.Invoke;
            association.Invoke = accept.invoke;
            accept.perform = (yourNegotiables.Perform < request.Perform) ? yourNegotiables.Perform : request.Perform;
            association.Perform = accept.perform;

            // Set up to negotiate the Abstract Syntaxes.
            bool sts = false;
            // Every requested presentation context gets exactly one result item in the accept,
            // whether accepted or rejected, so the reply lists the same ids as the request.
            foreach (AssociateRequest.RequestedPresentationContextItem req_item in request.presentationContextItems)
            {
                // Find the DICOM service.
                DicomService svc = null;
                // Try to find the right service.
                foreach (DicomService t in yourNegotiables.EnumerateServices())
                {
                    if ((Uid)t.Asn == req_item.asn)
                    {
                        svc = t;
                        break;
                    }
                }

                // Check to see if we found the correct service.
                if (svc == null)
                {
                    // We didn't. Let them know that we got a request for the transfer
                    // syntax but we don't support it.
                    string tsn = req_item.tsns[0].ToString();
                    Meltavex.Common.DicomData.TransferSyntax newts = null;
                    if (!WellKnownTSNs.Exists(tsn))
                    {
                        // It is unknown to us.
                        newts = new Meltavex.Common.DicomData.TransferSyntax(tsn, "Unknown TSN", Meltavex.Common.DicomData.TransferSyntax.ByteOrder.LittleEndian, true, Meltavex.Common.DicomData.TransferSyntax.TVR.Explicit);
                    }
                    else
                    {
                        newts = WellKnownTSNs.Get(tsn);
                    }
                    accept.acceptedItems.Add(new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.AbstractSyntaxNotSupported, newts));
                    continue;    // process next presentation syntax
                }

                // We found the correct service. Now search for the desired TSN.
                Meltavex.Common.DicomData.TransferSyntax found_ts = null;
                bool found = false;
                // Transfer syntaxes are tried in the requester's order, so the first one that is
                // both well known and supported by a matching service wins.
                foreach (Uid anotsn in req_item.tsns)
                {
                    // Pick the first TSN that we find.
                    if (!WellKnownTSNs.Exists((string)anotsn))
                    {
                        continue;    // on to the next TSN
                    }
                    Meltavex.Common.DicomData.TransferSyntax ts = WellKnownTSNs.Get((string)anotsn);
                    foreach (DicomService svc2 in yourNegotiables.EnumerateServices())
                    {
                        // Only services with a presentation context id of 0 are considered, so a
                        // service already bound to a context is not reused here.
                        if (svc2.Pci != 0)
                        {
                            continue;
                        }
                        if ((Uid)svc2.Asn != req_item.asn)
                        {
                            continue;
                        }
                        if (svc2.Supports(ts))
                        {
                            // The service chosen here can differ from the one found by the first
                            // lookup, since several services may share one abstract syntax.
                            svc = svc2;
                            found_ts = ts;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;    // out of TSN loop
                    }
                }

                if (!found)
                {
                    // We didn't find a supported Transfer Syntax.
                    // Return an error informing the Requestor that we didn't
                    // like any of their Transfer Syntaxes.
                    string tsn = req_item.tsns[0].ToString();
                    Meltavex.Common.DicomData.TransferSyntax newts = null;
                    if (!WellKnownTSNs.Exists(tsn))
                    {
                        // It is unknown to us.
                        newts = new Meltavex.Common.DicomData.TransferSyntax(tsn, "Unknown TSN", Meltavex.Common.DicomData.TransferSyntax.ByteOrder.LittleEndian, true, Meltavex.Common.DicomData.TransferSyntax.TVR.Explicit);
                    }
                    else
                    {
                        newts = WellKnownTSNs.Get(tsn);
                    }
                    AssociateAccept.NegotiatedPresentationContextItem pc_accept;
                    pc_accept = new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.TransferSyntaxNotSupported, newts);
                    accept.acceptedItems.Add(pc_accept);
                    continue;    // process next presentation syntax
                }

                // Set up our presentation context accept and acceptance result
                // negotations.
                // Look for the role (null if none was requested).
                AssociateRequest.RequestedRole desired_role = request.GetRole(req_item.asn);
                // With no role item the requester is the SCU, so the service must be able to act
                // as SCP.
                if (desired_role == null)
                {
                    // Decide whether we want an inverse role.
                    if (svc.NegotiableRole == DicomService.Role.Scp ||
                        svc.NegotiableRole == DicomService.Role.Both)
                    {
                        // Let the service know that it is okay to go.
                        svc.Accepted(DicomService.Role.Scp, found_ts, req_item.pci, acse);
                        association.AddService(svc, req_item.pci);
                        accept.acceptedItems.Add(new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.Acceptance, found_ts));
                        // Make it known that we have accepted at least one service.
                        sts = true;
                    }
                    else
                    {
                        string tsn = req_item.tsns[0].ToString();
                        Meltavex.Common.DicomData.TransferSyntax newts = null;
                        if (!WellKnownTSNs.Exists(tsn))
                        {
                            // It is unknown to us.
                            newts = new Meltavex.Common.DicomData.TransferSyntax(tsn, "Unknown TSN", Meltavex.Common.DicomData.TransferSyntax.ByteOrder.LittleEndian, true, Meltavex.Common.DicomData.TransferSyntax.TVR.Explicit);
                        }
                        else
                        {
                            newts = WellKnownTSNs.Get(tsn);
                        }
                        AssociateAccept.NegotiatedPresentationContextItem pc_accept;
                        pc_accept = new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.UserRejection, newts);
                        accept.acceptedItems.Add(pc_accept);
                    }
                }
                else    // We have a desired role.
                {
                    // Figure out the role that we can support.
                    if (desired_role.scp > 0 && desired_role.scu > 0 && svc.NegotiableRole == DicomService.Role.Both)
                    {
                        // We support the SCU and SCP roles.
                        // Let the service know that it is okay to go.
                        svc.Accepted(DicomService.Role.Both, found_ts, req_item.pci, acse);
                        association.AddService(svc, req_item.pci);
                        // Now let the requestor know what roles we agreed to.
                        accept.acceptedItems.Add(new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.Acceptance, found_ts));
                        // Roles are keyed by abstract syntax, so several contexts with the same
                        // abstract syntax produce only one role item.
                        if (!accept.acceptedRoles.ContainsKey(desired_role.asn))
                        {
                            accept.acceptedRoles.Add(desired_role.asn, new AssociateAccept.AcceptedRole(desired_role.asn, desired_role.scu, desired_role.scp));
                        }
                        // Make it known that we have accepted at least one service.
                        sts = true;
                    }
                    else
                    {
                        // The requester wants to be SCP, so this side takes the SCU role; the
                        // reply grants scu 0 and scp 1 from the requester's view.
                        if (desired_role.scp > 0 && (svc.NegotiableRole == DicomService.Role.Scu || svc.NegotiableRole == DicomService.Role.Both))
                        {
                            // We support the SCU role.
                            // Let the service know that it is okay to go.
                            svc.Accepted(DicomService.Role.Scu, found_ts, req_item.pci, acse);
                            association.AddService(svc, req_item.pci);
                            // Now let the requestor know what roles we agreed to.
                            accept.acceptedItems.Add(new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.Acceptance, found_ts));
                            if (!accept.acceptedRoles.ContainsKey(desired_role.asn))
                            {
                                accept.acceptedRoles.Add(desired_role.asn, new AssociateAccept.AcceptedRole(desired_role.asn, 0, 1));
                            }
                            // Make it known that we have accepted at least one service.
                            sts = true;
                        }
                        else
                        {
                            // The requester wants to be SCU, so this side acts as SCP; the reply
                            // grants scu 1 and scp 0.
                            if (desired_role.scu > 0 && (svc.NegotiableRole == DicomService.Role.Scp || svc.NegotiableRole == DicomService.Role.Both))
                            {
                                // We support the SCP role.
                                // Let the service know that it is okay to go.
                                svc.Accepted(DicomService.Role.Scp, found_ts, req_item.pci, acse);
                                association.AddService(svc, req_item.pci);
                                // Now let the requestor know what roles we agreed to.
                                accept.acceptedItems.Add(new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.Acceptance, found_ts));
                                if (!accept.acceptedRoles.ContainsKey(desired_role.asn))
                                {
                                    accept.acceptedRoles.Add(desired_role.asn, new AssociateAccept.AcceptedRole(desired_role.asn, 1, 0));
                                }
                                // Make it known that we have accepted at least one service.
                                sts = true;
                            }
                            else
                            {
                                // We can't support either the desired or inverse role.
                                string tsn = req_item.tsns[0].ToString();
                                Meltavex.Common.DicomData.TransferSyntax newts = null;
                                if (!WellKnownTSNs.Exists(tsn))
                                {
                                    // It is unknown to us.
                                    newts = new Meltavex.Common.DicomData.TransferSyntax(tsn, "Unknown TSN", Meltavex.Common.DicomData.TransferSyntax.ByteOrder.LittleEndian, true, Meltavex.Common.DicomData.TransferSyntax.TVR.Explicit);
                                }
                                else
                                {
                                    newts = WellKnownTSNs.Get(tsn);
                                }
                                AssociateAccept.NegotiatedPresentationContextItem pc_accept;
                                pc_accept = new AssociateAccept.NegotiatedPresentationContextItem(req_item.pci, AssociateAccept.ResultReason.UserRejection, newts);
                                accept.acceptedItems.Add(pc_accept);
                            }
                        }
                    }
                }
            }

            // See if we didn't accept, in which case we have no choice but to reject.
            if (!sts)
            {
                return new AssociateRejectPDU(RejectResult.Permanent, ServiceProviderAcseRejectReason.NoReasonGiven);
            }

            // SendOptionalNegotiables controls whether the optional user items go into the accept.
            return new AssociateAcceptPDU(accept, acse.SendOptionalNegotiables);
        }

        /// <summary>This is a negotiator method that will auto-reject all incoming association requests that would cause the maximum association count to be exceeded.</summary>
        public static Pdu MaxAssociationsAutoReject(AcceptorACSE acse, AssociateRequestPDU pdu, Negotiables yourNegotiables, Association association)
        {
            // Checked first because the rejection event is raised on acse before any reply is
            // built.
            if (acse == null)
            {
                throw new System.ArgumentNullException("acse");
            }
            // Every request is declined as transient congestion without reading it, so the
            // requester may retry later; install this as the negotiator while the association
            // limit is reached.
            acse.OnAssociationRejected(RejectResult.Transient, RejectSource.ServiceProviderPresentation, (byte)ServiceProviderPresentationRejectReason.TemporaryCongestion);
            return new AssociateRejectPDU(RejectResult.Transient, ServiceProviderPresentationRejectReason.TemporaryCongestion);
        }

        private bool enforceAETitle;
        private AssociationRequestNegotiator negotiator;

        /// <summary>Default constructor.</summary>
        public AcceptorACSE()
        {
            // By default the called title must match and the standard-compliant negotiator is
            // used.
            this.EnforceAETitle = true;
            this.SendOptionalNegotiables = true;
            this.Negotiator = new AssociationRequestNegotiator(AcceptorACSE.CompliantAssociationRequestNegotiator);
        }

        /// <summary>This method is the entry point for the ACSE and should be called when a connection has been accepted by a scp AE. Do note that this routine will exit without negotiating an Association. This routine will carry out the first half of the negotiation and will wait around until the other Application Entity has a Request for Association.</summary>
        /// <param name="stream">The stream that the acse will use to send and receive data.</param>
        public void Associate(Stream stream)
        {
            // "Listen" will return when the other AE has initiated an ACSE
            // negotiation.
            this.Listen(stream);

            // Listen returns once the peer has started negotiating; this then waits for its
            // Associate Request, and negotiation itself happens later in ProcessMessage.
            this.ExpectAssociationResponse();
        }

        /// <summary>This is a callback method that is called for each PDU received from the peer.</summary>
        protected override void ProcessMessage(Pdu pdu)
        {
            switch (pdu.Type)
            {
                case Pdu.PduType.PDataTransfer:
                    // Data may only arrive on an established association.
                    if (this.State != AssociationState.AssociationEstablished || this.Association == null)
                    {
                        this.OnProtocolViolation("Received unexpected P-DATA-TF PDU", null);
                        this.Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);
                        return;
                    }

                    // Process a set of pdv items.
                    PDataPDU pdvs = pdu as PDataPDU;
                    foreach (Pdv pdv in pdvs)
                    {
                        // Each PDV is routed by its presentation context id; only ids added via
                        // AddService during negotiation resolve, and one unknown id aborts the
                        // whole association and drops the remaining PDVs.
                        var service = this.Association.GetService(pdv.Pci);
                        if (service == null)
                        {
                            this.OnProtocolViolation("Received P-DATA-TF PDU for a presentation context that was not accepted", null);
                            this.Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);
                            return;
                        }
                        service.Decode(pdv);
                    }
                    break;

                case Pdu.PduType.AssociateRequest:

                    #region Single Association

                    // Make sure we don't already have an association.
                    if (this.State != AssociationState.Idle)
                    {
                        this.OnProtocolViolation("Received unexpected Associate Request PDU", null);
                        this.Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);
                        return;
                    }

                    // The pending wait started by Associate is cleared before negotiating, so a
                    // slow negotiator cannot trip that wait.
                    this.ExpectedAssociationResponseReceived();

                    // The state leaves Idle before negotiating, so a second Associate Request
                    // arriving during negotiation is treated as a protocol violation.
                    this.ChangeState(AssociationState.AwaitingLocalAAssociateResponsePrimitive);

                    // Negotiate the association.
                    Association accepted_assoc = new Association();
                    // The negotiator must return an Accept, Reject or Abort PDU; the association
                    // object is only kept on Accept, so a negotiator may fill it freely and a
                    // rejected request leaves this.Association unchanged.
                    Pdu reply = this.Negotiator(this, (AssociateRequestPDU)pdu, this.NegotiableItems, accepted_assoc);
                    switch (reply.Type)
                    {
                        case Pdu.PduType.AssociateAccept:
                            // On acceptance, move into Association Established state.
                            this.Association = accepted_assoc;
                            this.ChangeState(AssociationState.AssociationEstablished);
                            Send(reply);
                            this.OnAssociationEstablished();
                            break;

                        case Pdu.PduType.AssociateReject:
                            // On rejection, move into Sta13.
                            ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                            Send(reply);
                            break;

                        case Pdu.PduType.AssociationAbort:
                            // On abort, move into Sta13.
                            ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                            Send(reply);
                            break;

                        default:
                            this.OnProtocolViolation("Unexpected PDU was returned from negotiation. It has to be either Accept, Reject, or Abort", null);
                            this.Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);
                            break;
                    }
                    break;

                    #endregion
                
                case Pdu.PduType.AssociationAbort:
                    // The abort is handed to the peer-abort handling and no reply is sent.
                    AbortPDU abort = pdu as AbortPDU;
                    this.HandlePeerAbort(abort.Source, abort.Reason);
                    return;

                // A release request is answered in any state, and the state moves straight to
                // waiting for the transport to close.
                case Pdu.PduType.ReleaseRequest:
                    // The association is being released. We need
                    // to respond appropriately.
                    ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                    Send(new ReleaseResponsePDU());
                    break;

                default:
                    this.OnProtocolViolation("Unexpected PDU was received from peer", null);
                    this.Abort(AbortSource.ServiceProvider, AbortReason.UnexpectedPdu);
                    break;
            }
        }

        /// <summary>Determines whether or not the called AE Title must match the AE Title that this ACSE knows about.</summary>
        public bool EnforceAETitle
        {
            get
            {
                return this.enforceAETitle;
            }
            set
            {
                this.enforceAETitle = value;
            }
        }

        /// <summary>The method used to negotiate an association request. This method delegates all the work to a pluggable negotiator. The default value provided is CompliantAssociationRequestNegotiator, which attempts to handle and accept association accept requests that are compliant with the DICOM 2003 standard. You may set the value of this property to a custom user defined negotiation method as you need.</summary>
        public AssociationRequestNegotiator Negotiator
        {
            get
            {
                return this.negotiator;
            }
            set
            {
                this.negotiator = value;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The negotiator is cleared after the base dispose so a disposed instance no longer
            // holds the delegate or its target.
            this.Negotiator = null;
        }

        /// <summary>A delegate for specifying the method for negotiating an association request.</summary>
        public delegate Pdu AssociationRequestNegotiator(AcceptorACSE acse, AssociateRequestPDU pdu, Negotiables yourNegotiables, Association association);
    }
}
