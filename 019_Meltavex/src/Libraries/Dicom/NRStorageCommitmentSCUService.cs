/*
 * Acts as a storage commitment service user. Commit opens a TCP connection, negotiates an
 * association that offers this service, sends the request and blocks until the peer confirms, then
 * releases the association. Result indications arrive separately. OnNEventReport unpacks each one
 * into lists of committed and failed references, passes them to the caller's handler and answers
 * with the handler's status. A single AutoResetEvent, signalled by the association handlers and by
 * the commit confirmation, steps Commit through each wait. Each wait takes whichever signal comes
 * next, so overlapping Commit calls on one instance would consume each other's signals.
 */
namespace Meltavex.Libraries.Dicom {
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Threading;

    using Meltavex.Common.DicomCommunications.Storage;
    using Meltavex.Common.DicomCommunications;
    using Meltavex.Common.DicomData;
    using Meltavex.Common;

    public class NRStorageCommitmentSCUService : StorageCommitmentService {
        /// <summary>
        /// Each Set releases exactly one WaitOne and then resets itself. It is set on association
        /// established, on association closed and on commit confirmation.
        /// </summary>
        AutoResetEvent reset = new AutoResetEvent(false);
        /// <summary>
        /// Written by OnNCommit just before it signals reset, then read by Commit after its wait.
        /// </summary>
        DicomSCPManager.ResponseStatus responseStatus;

        public NRStorageCommitmentSCUService(TransferSyntax tsn, DicomSCPManager.StorageCommitResultsNotificationHandler responseHandler)
            : base(Role.Scu, tsn) {

            // A commit confirmation stores the peer's status and wakes Commit. Result indications
            // go to the caller's handler, which the closure captures.
            this.OnCommitConfirmation += delegate(object s, DicomService.MessageEventArgs e) {
                this.OnNCommit(e.message);
            };

            this.OnResultIndication += delegate(object s, DicomService.MessageEventArgs e) {
                this.OnNEventReport(responseHandler, e.message);
            };
        }

        /// <summary>
        /// Same wiring as the single-syntax constructor, but several transfer syntaxes are offered.
        /// </summary>
        public NRStorageCommitmentSCUService(List<TransferSyntax> tsns, DicomSCPManager.StorageCommitResultsNotificationHandler responseHandler)
            : base(Role.Scu, tsns) {

            this.OnCommitConfirmation += delegate(object s, DicomService.MessageEventArgs e) {
                this.OnNCommit(e.message);
            };

            this.OnResultIndication += delegate(object s, DicomService.MessageEventArgs e) {
                this.OnNEventReport(responseHandler, e.message);
            };
        }

        /// <summary>
        /// Sends a storage commitment request.
        /// </summary>
        /// <param name="request">Request to include in the commit.</param>
        /// <returns>True on success, false on failure.</returns>
        public bool Commit(StorageCommitmentRequestIOD request, string address, int port, string destinationAE, string sourceAE, out DicomSCPManager.ResponseStatus status) {
            Meltavex.Common.DicomCommunications.InitiatorACSE initiator = null;

            System.Net.Sockets.TcpClient tc = null;

            // Status starts as Success, and the early false returns leave it there, so callers
            // must check the return value before trusting status.
            status = DicomSCPManager.ResponseStatus.Success;
            
            // Clears any leftover signal from a previous call, so the first wait below waits only
            // for this association.
            reset.Reset();

            // setup the ACSE        
            if (initiator == null) {
                initiator = new InitiatorACSE();
                // Only the established and closed handlers signal reset. Abort, rejection,
                // protocol violation and dropped-connection events do nothing.
                initiator.AssociationEstablished += new EventHandler<Meltavex.Common.DicomCommunications.Acse.AssociationEstablishedEventArgs>(this.acse_AssociationEstablished);
                initiator.Aborting += new EventHandler<Meltavex.Common.DicomCommunications.Acse.AcseAbortingEventArgs>(this.acse_Aborting);
                initiator.AssociationClosed += new EventHandler<EventArgs>(this.acse_AssociationClosed);
                initiator.AssociationRejected += new EventHandler<Meltavex.Common.DicomCommunications.Acse.AssociationRejectedEventArgs>(this.acse_AssociationRejected);
                initiator.ProtocolViolation += new EventHandler<Meltavex.Common.DicomCommunications.Acse.ProtocolViolationEventArgs>(this.acse_ProtocolViolation);
                initiator.ConnectionDropped += new EventHandler<EventArgs>(this.acse_ConnectionDropped);

                initiator.NegotiableItems.AETitle = sourceAE;
                initiator.NegotiableItems.ImplementationUID = new Uid("1.2.840.114051.6.0");
                initiator.NegotiableItems.ImplementationVersionName = "MeltaVex 6.0";
                // Registering this service puts it in the association negotiation. Storing the
                // initiator in the base acse field lets the state checks and OnNEventReport reach
                // the association.
                initiator.NegotiableItems.AddService(this);

                acse = initiator;
            }

            // perform the association            
            string peerTitle = destinationAE;
            string peerAddr = address;

            try {
                // Any exception while connecting or associating disposes the ACSE and returns
                // false.
                tc = new System.Net.Sockets.TcpClient(peerAddr, port);

                initiator.Associate(tc.GetStream(), peerTitle);
            } catch {
                // catch any exception that may occur during the
                // connection phase.
                acse.Dispose();
                acse = null;

                return false;
            }

            // ** always ** wait until signaled before continuing.
            //
            // this is still useful even in a synchronous association because
            // the association accepted/rejected notification is sent using
            // a thread from the thread pool if thread pooling is on
            this.reset.WaitOne();

            // The wait is released either by establishment or by closing, so the state tells which
            // one happened.
            if (acse.State != Meltavex.Common.DicomCommunications.Acse.AssociationState.AssociationEstablished) {
                acse.Dispose();
                acse = null;

                return false;
            } else {
                // if something goes wrong, acse.GetAcceptedService() will
                // return null.
                if (acse.GetAcceptedService(base.Asn, base.AcceptedTsn) == null) {
                    // The service was not accepted, so the association is released politely. The
                    // wait then lets the closed signal arrive before disposal.
                    initiator.Release();

                    this.reset.WaitOne();

                    acse.Dispose();
                    acse = null;

                    return false;
                } else {
                    // Calls the base Commit overload that takes an element list. This is not a
                    // recursive call into this method.
                    this.Commit(request.BaseElementList);

                    // blocking
                    this.reset.WaitOne();

                    // Copies the status that OnNCommit stored before it signalled.
                    status = this.responseStatus;

                    // be sure never to leave an association without notifying your peer
                    if (acse.State != Meltavex.Common.DicomCommunications.Acse.AssociationState.AssociationEstablished) {
                        // if something serious happened, then its useless
                        // to try anymore
                        acse.Dispose();
                        // The association is no longer established, so it is disposed without
                        // sending a release.
                        acse = null;
                    } else {
                        // the releasing request
                        initiator.Release();

                        // wait once more for the response
                        this.reset.WaitOne();

                        // Disposed only after the second wait, which ends when the closed
                        // notification arrives.
                        acse.Dispose();
                        acse = null;
                    }
                }
            }

            // Closing the socket comes after the ACSE is disposed. A true return means the
            // exchange ran to the end, with status holding the peer's answer.
            if (tc != null) {
                tc.Close();
                tc = null;
            }

            return true;
        }

        private void OnNCommit(Meltavex.Common.DicomCommunications.Message m) {
            Element element = m.CommandSet.Get(VrDictionary.Tags.Status);
            // The command set's Status element holds its first value as a ushort, which is then
            // cast to ResponseStatus.
            this.responseStatus = (DicomSCPManager.ResponseStatus)(ushort)element.GetValue(0);

            // Signals only after responseStatus is written, so Commit reads the new value.
            this.reset.Set();
        }

        private void OnNEventReport(DicomSCPManager.StorageCommitResultsNotificationHandler responseHandler, Meltavex.Common.DicomCommunications.Message m) {
            try {
                // The caller AE title comes from the current association. If acse is null here,
                // the NullReferenceException lands in the catch below.
                string aet = acse.Association.PeerAETitle;

                StorageCommitmentResultIOD responseIOD = new Meltavex.Common.DicomCommunications.Storage.StorageCommitmentResultIOD(m.DataSet);

                // Unpack the IOD.
                ReferencedSOPSequenceIOD refs = responseIOD.ReferencedSOPSequence;
                List<DicomSCPManager.StorageCommitmentReference> refList = new List<DicomSCPManager.StorageCommitmentReference>();
                // Every entry in the referenced sequence is reported with Success status.
                for (int i = 0; i < refs.Count; i++) {
                    AbstractSyntax sopClassUID = refs.ReferencedSOPClassUID(i);
                    Uid sopInstanceUID = refs.ReferencedSOPInstanceUID(i);

                    refList.Add(new DicomSCPManager.StorageCommitmentReference() {
                        SOPClassUID = sopClassUID.AsString,
                        SOPInstanceUID = sopInstanceUID.AsString,
                        Status = StorageCommitmentResultStatus.Success
                    });
                }

                FailedSOPSequenceIOD failedRefs = responseIOD.FailedSOPSequence;
                List<DicomSCPManager.StorageCommitmentReference> failedRefList = new List<DicomSCPManager.StorageCommitmentReference>();
                for (int i = 0; i < failedRefs.Count; i++) {
                    AbstractSyntax sopClassUID = failedRefs.ReferencedSOPClassUID(i);
                    Uid sopInstanceUID = failedRefs.ReferencedSOPInstanceUID(i);
                    int failureReason = failedRefs.FailureReason(i);

                    failedRefList.Add(new DicomSCPManager.StorageCommitmentReference() {
                        SOPClassUID = sopClassUID.AsString,
                        SOPInstanceUID = sopInstanceUID.AsString,
                        Status = (StorageCommitmentResultStatus)(ushort)failureReason
                    });
                }

                DicomSCPManager.StorageCommitResponseEventArgs e = new DicomSCPManager.StorageCommitResponseEventArgs() {
                    TransactionUID = responseIOD.TransactionUID.AsString,
                    CallersAETitle = aet,
                    References = refList.ToArray(),
                    FailedReferences = failedRefList.ToArray()
                };

                // Provide a response to the client.
                responseHandler(null, e);

                // Now forward back our notification response.
                ElementList response = new ElementList();
                // e.Response is read after the handler returns, so whatever the handler leaves
                // there is the status sent back.
                response.Add(new Element(VrDictionary.Tags.Status, VR.US, e.Response));
                // The reply echoes the incoming message id and the event type id from its command
                // set.
                EventResponse(response, m.MsgId, (StorageEventType)m.CommandSet.Get(VrDictionary.Tags.EventTypeId).GetValue(0));
            } catch (Exception exception) {
                ElementList response = new ElementList();
                // Describes the failure as ProcessingFailure, with the exception message as the
                // error comment.
                response.Add(new Element(VrDictionary.Tags.Status, VR.US, DicomSCPManager.ResponseStatus.ProcessingFailure));
                response.Add(new Element(VrDictionary.Tags.ErrorComment, VR.LO, exception.Message));
            }
        }

        private void acse_AssociationEstablished(object sender, Meltavex.Common.DicomCommunications.Acse.AssociationEstablishedEventArgs e) {
            // Wakes Commit's first wait once negotiation succeeds.
            this.reset.Set();
        }
        private void acse_Aborting(object sender, Meltavex.Common.DicomCommunications.Acse.AcseAbortingEventArgs e) {
        }
        private void acse_AssociationClosed(object sender, EventArgs e) {
            // Wakes the waits that follow a release.
            this.reset.Set();
        }
        private void acse_AssociationRejected(object sender, Meltavex.Common.DicomCommunications.Acse.AssociationRejectedEventArgs e) {
        }
        private void acse_ProtocolViolation(object sender, Meltavex.Common.DicomCommunications.Acse.ProtocolViolationEventArgs e) {
        }
        private void acse_ConnectionDropped(object sender, EventArgs e) {
        }
    }
}
