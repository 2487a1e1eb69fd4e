using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Used to connect a storage commitment Application Entity to a remote Storage
    /// Commitment Application Entity using TCP/IP to network the DICOM UL messages. This connects to a 
    /// remote Application Entity using a TCP/IP client socket that must already be connected.
    /// Once an association has been established
    /// the object can be used to send storage commitment to the remote Application Entity.
    /// </summary>
    public class StorageCommitmentAE:IDisposable
    {
        AutoResetEvent _activityMonitor = new AutoResetEvent(false);
        InitiatorACSE _acse = null;
        ElementList _response = null;
        private List<TransferSyntax> _implicitIlefOnly = new List<TransferSyntax>(1);

        /// <summary>
        /// Constructor Only sets up the transfer syntax
        /// list used for the storage commitment service.
        /// </summary>
        public StorageCommitmentAE()
        {
            // Only implicit VR little endian is offered, so the accepted-service lookup when
            // sending uses this same syntax.
            _implicitIlefOnly.Add(WellKnownTSNs.ImplicitVrLittleEndian);
        }

        /// <summary>
        /// The Client must be set up first.
        /// Associate with an Storage Commitment SCP.
        /// The Storage Commitment service is the only
        /// service supported. We are only interested in
        /// receiving the Storage Commitment response message.
        /// Blocks until the association is established, rejected or dropped.
        /// </summary>
        /// <param name="client">A tcp/ip client connected to the remote AE </param>
        /// <param name="callingAETitle"> Local client application entity title</param>
        /// <param name="calledAETitle">Remote AE's Title</param>
        /// <param name="implUid">Local Client's Implementation UID</param>
        /// <param name="implName">Local Client's Implementation Version Name</param>
        public void Associate(TcpClient client, string callingAETitle, string calledAETitle, Uid implUid, string implName)
        {
            // A new ACSE is created on every call; a previous one is not disposed here.
            _acse = new InitiatorACSE();

            _acse.NegotiableItems.AETitle = callingAETitle;
            _acse.NegotiableItems.ImplementationUID = implUid;
            _acse.NegotiableItems.ImplementationVersionName = implName;
            _acse.NegotiableItems.Invoke = 1;
            _acse.NegotiableItems.Perform = 1;
            _acse.NegotiableItems.MaxPDUSize = (uint)DicomSettings.SCUMaxPDUSize;

            // These handlers must be attached before Associate is called, or an early outcome
            // would never set the event and the wait below would block forever.
            _acse.Aborting += OnAsceAborting;
            _acse.StateChanging += OnAsceStateChange;
            _acse.AssociationClosed += OnAssociationClosed;
            _acse.AssociationEstablished += OnAssociationEstablished;
            _acse.AssociationRejected += OnAssociationRejected;
            _acse.ArtimTimerExpired += OnArtimTimerExpired;
            _acse.ClientMalingered += OnClientMalingering;
            _acse.ConnectionDropped += OnConnectionDropped;
            _acse.ProtocolViolation += OnProtocolViolation;

            // The buffer sizes are set before the stream is taken and handed to the ACSE.
            client.ReceiveBufferSize = DicomSettings.SCUTCPReceiveBufferSize;
            client.SendBufferSize = DicomSettings.SCUTCPSendBufferSize;

            StorageCommitmentService storageCommitmentService =
                new StorageCommitmentService(Meltavex.Common.DicomCommunications.DicomService.Role.Scu, _implicitIlefOnly);

            // The confirmation handler stores the reply in _response and wakes the waiting sender.
            storageCommitmentService.OnResultConfirmation += OnResultConfirmation;
            _acse.NegotiableItems.AddService(storageCommitmentService);

            _acse.Associate(client.GetStream(), calledAETitle);
            // Every ACSE outcome handler except the state-change one sets this event, so the call
            // returns on establishment, rejection, abort, timer expiry, drop or protocol violation
            // alike; callers must check the association state afterwards.
            _activityMonitor.WaitOne();
        }

        /// <summary>
        /// Dissociate from the remote AE
        /// </summary>
        public void UnAssociate()
        {
            if (_acse!=null)
            {
                _acse.Release();
                // This waits on the same auto-reset event as the other calls, so it returns when
                // the close, or any failure event, fires.
                _activityMonitor.WaitOne();
            }
        }

        /// <summary>
        /// Send storage commitment
        /// </summary>
        /// <param name="status">Storage commitment status </param>
        /// <returns> Result from storage commitment</returns>
        public ElementList SendCommitmentResult(ElementList status, StorageCommitmentService.StorageEventType type)
        {
            // The service must have been accepted for the push-model SOP with implicit little
            // endian; if it was not, the lookup returns null and nothing is sent.
            StorageCommitmentService service =
                _acse.GetAcceptedService(StorageCommitmentService.StorageCommitmentPushModelSOP,
                WellKnownTSNs.ImplicitVrLittleEndian) as StorageCommitmentService;

            if (service == null)
            {
                Trace.WriteLine("<CommitmentAE> No Accepted Service");
                return null;
            }
            else
            {
                Trace.WriteLine("<CommitmentAE> Got Accepted Service");
            }

            Trace.WriteLine("<CommitmentAE> Calling service.CommitmentResult");
            service.CommitmentResult(status, type);

            // This wakes on the result confirmation but also on abort, drop or close, so the state
            // is checked below before the reply is trusted.
            _activityMonitor.WaitOne();

            if (_acse.State != Acse.AssociationState.AssociationEstablished)
            {
                Trace.WriteLine("<CommitmentAE> No Association Established");
                return null;
            }
            else
            {
                Trace.WriteLine("<CommitmentAE> Returning Response");
                // _response holds the most recent confirmation and is not cleared between sends,
                // so a later failed wait could still see an earlier reply if the association stays
                // established.
                return _response;
            }
        }

        /// <summary>
        /// Free resources Tells ACSE to dispose which releases sockets
        /// </summary>
        public void Dispose()
        {
            if (_acse != null)
            {
                _acse.Dispose();
            }
            // Clearing the response drops the last command set returned.
            _response = null;
        }

        private void OnArtimTimerExpired(object s, EventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnArtimTimerExpired Called");
            _activityMonitor.Set();
        }
        private void OnClientMalingering(object s, EventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnClientMalingering Called");
            _activityMonitor.Set();
        }
        private void OnConnectionDropped(object s, EventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnConnectionDropped Called");
            _activityMonitor.Set();
        }
        private void OnResultConfirmation(object s, DicomService.MessageEventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnResultConfirmation Called");
            // The command set is cloned because the message belongs to the service layer.
            _response = e.message.CommandSet.Clone();
            _activityMonitor.Set();
        }
        private void OnAsceAborting(object s, Acse.AcseAbortingEventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnAsceAborting Called");
            _activityMonitor.Set();
        }
        private void OnAsceStateChange(object s, Acse.AcseStateChangeEventArgs e)
        {
            // A state change alone does not set the event, so it never ends a wait.
            Trace.WriteLine("<CommitmentAE> OnAsceStateChange Called");
        }
        private void OnAssociationClosed(object s, EventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnAssociationClosed Called");
            _activityMonitor.Set();
        }
        private void OnAssociationEstablished(object s, Acse.AssociationEstablishedEventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnAssociationEstablished Called");
            _activityMonitor.Set();
        }
        private void OnAssociationRejected(object s, Acse.AssociationRejectedEventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnAssociationRejected Called");
            _activityMonitor.Set();
        }
        private void OnProtocolViolation(object s, Acse.ProtocolViolationEventArgs e)
        {
            Trace.WriteLine("<CommitmentAE> OnProtocolViolation Called");
            _activityMonitor.Set();
        }
    }
}
