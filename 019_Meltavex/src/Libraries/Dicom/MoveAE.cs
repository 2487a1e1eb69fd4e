/*
 * Opens a DICOM association as a storage user, sends datasets one at a time, and blocks each
 * caller until the peer answers. AddASNTSNAssociation must build the syntax table before
 * Associate, because Associate turns each entry into a proposed storage service. A single
 * AutoResetEvent is shared by all of the blocking calls. Associate, UnAssociate and Move each wait
 * on it, and every association event handler sets it, so any abort, rejection or close also
 * releases the pending wait. Move returns the command set of the last store confirmation, or null
 * when the association is no longer established.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
    public class MoveAE : IDisposable
    {
        private InitiatorACSE acse;
        private Dictionary<string, List<TransferSyntax>> transferSyntaxes;
        private ElementList response;
        /// <summary>
        /// Starts unsignalled. Each Set releases one waiting call and then resets automatically.
        /// </summary>
        private AutoResetEvent waitEvent = new AutoResetEvent(false);

        public MoveAE()
        {
        }

        /// <summary>
        /// Merges the transfer syntaxes for one abstract syntax UID, skipping any already listed.
        /// </summary>
        public void AddASNTSNAssociation(string asn, List<TransferSyntax> tsns)
        {
            if (transferSyntaxes == null)
                transferSyntaxes = new Dictionary<string, List<TransferSyntax>>();

            if (!transferSyntaxes.ContainsKey(asn))
                transferSyntaxes.Add(asn, new List<TransferSyntax>());

            foreach (TransferSyntax tsn in tsns)
            {
                if (!transferSyntaxes[asn].Contains(tsn))
                    transferSyntaxes[asn].Add(tsn);
            }

            // Both little-endian transfer syntaxes are always appended, so every proposed service
            // offers them even when tsns is empty.
            if (!transferSyntaxes[asn].Contains(WellKnownTSNs.ExplicitVrLittleEndian))
                transferSyntaxes[asn].Add(WellKnownTSNs.ExplicitVrLittleEndian);

            if (!transferSyntaxes[asn].Contains(WellKnownTSNs.ImplicitVrLittleEndian))
                transferSyntaxes[asn].Add(WellKnownTSNs.ImplicitVrLittleEndian);
        }

        /// <summary>
        /// Blocks until the association is established, rejected, aborted or closed, or a protocol
        /// violation is raised. The caller has to check the resulting state separately.
        /// </summary>
        public void Associate(TcpClient client, string callingAETitle, string calledAETitle, Uid implUid, string implName)
        {
            acse = new InitiatorACSE();
            acse.NegotiableItems.AETitle = callingAETitle;
            acse.NegotiableItems.ImplementationUID = implUid;
            acse.NegotiableItems.ImplementationVersionName = implName;
            acse.NegotiableItems.Invoke = 1;
            acse.NegotiableItems.Perform = 1;
            acse.NegotiableItems.MaxPDUSize = (uint)DicomSettings.SCUMaxPDUSize;

            acse.Aborting += OnAborting;
            acse.StateChanging += OnStateChanging;
            acse.AssociationClosed += OnAssociationClosed;
            acse.AssociationEstablished += OnAssociationEstablished;
            acse.AssociationRejected += OnAssociationRejected;
            acse.ProtocolViolation += OnProtocolViolation;

            client.ReceiveBufferSize = DicomSettings.SCUTCPReceiveBufferSize;
            client.SendBufferSize = DicomSettings.SCUTCPSendBufferSize;

            // Throws if AddASNTSNAssociation was never called, because transferSyntaxes is still
            // null.
            foreach (string asn in transferSyntaxes.Keys)
            {
                StoreService service = new StoreService(WellKnownASNs.GetOrCreatePrivateASN(asn), DicomService.Role.Scu, transferSyntaxes[asn]);
                service.OnConfirmation += OnStoreConfirmation;
                acse.NegotiableItems.AddService(service);
            }

            acse.Associate(client.GetStream(), calledAETitle);
            // Released by whichever association event handler fires first.
            waitEvent.WaitOne();
        }

        /// <summary>
        /// Does nothing before Associate. Otherwise it waits for the close or abort that follows
        /// the release request.
        /// </summary>
        public void UnAssociate()
        {
            if (acse != null)
            {
                acse.Release();
                waitEvent.WaitOne();
            }
        }

        /// <summary>
        /// Returns null when the peer accepted no service for the file's SOP class and transfer
        /// syntax. In that case nothing is sent and no wait happens.
        /// </summary>
        public ElementList Move(Meltavex.Common.DicomData.DicomFile df)
        {
            StoreService service = acse.GetAcceptedService(df.MetaData.MediaStorageSopClassUid, df.MetaData.Tsn) as StoreService;

            if (service == null)
                return null;

            service.StoreRequest(StoreService.Priority.Medium, df.DataSet);
            waitEvent.WaitOne();

            // If the wait was ended by an abort or close instead of a confirmation, null is
            // returned rather than a possibly stale response.
            if (acse.State != Acse.AssociationState.AssociationEstablished)
                return null;

            return response;
        }

        /// <summary>
        /// Only valid after Associate, since it reads the negotiated services from acse.
        /// </summary>
        public bool Supports(AbstractSyntax asn, TransferSyntax tsn)
        {
            return acse.GetAcceptedService(asn, tsn) != null;
        }

        public void Dispose()
        {
            if (acse != null)
                acse.Dispose();

            response = null;
        }

        /// <summary>
        /// The command set is cloned before the waiting thread is released so the caller gets its
        /// own copy.
        /// </summary>
        private void OnStoreConfirmation(object sender, DicomService.MessageEventArgs e)
        {
            response = e.message.CommandSet.Clone();
            waitEvent.Set();
        }

        /// <summary>
        /// Sets the event so that no blocked call waits forever once the association ends
        /// abnormally.
        /// </summary>
        private void OnAborting(object sender, Acse.AcseAbortingEventArgs e)
        {
            waitEvent.Set();
        }

        private void OnStateChanging(object sender, Acse.AcseStateChangeEventArgs e)
        {
        }

        private void OnAssociationClosed(object sender, EventArgs e)
        {
            waitEvent.Set();
        }

        private void OnAssociationEstablished(object sender, Acse.AssociationEstablishedEventArgs e)
        {
            waitEvent.Set();
        }

        private void OnAssociationRejected(object sender, Acse.AssociationRejectedEventArgs e)
        {
            waitEvent.Set();
        }

        private void OnProtocolViolation(object sender, Acse.ProtocolViolationEventArgs e)
        {
            waitEvent.Set();
        }
    }
}
