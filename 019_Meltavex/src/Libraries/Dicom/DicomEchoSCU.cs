/*
 * Sends a DICOM verification (echo) request as an SCU and blocks the calling thread through each
 * asynchronous step. SendRequest proposes the verification service with implicit VR little endian.
 * It then associates, verifies and releases, in that order, waiting after each step. Every
 * association and service callback signals one shared auto-reset event. A rejection callback
 * records an exception, which SendRequest rethrows after its wait returns.
 */
using System;
using System.Net.Sockets;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Verification;
using Meltavex.Common.DicomData;
using System.Threading;
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Dicom
{
    public class DicomEchoSCU : DicomSCU
    {
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne, and a Set that arrives before the wait is
        /// kept for it.
        /// </summary>
        AutoResetEvent _waitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Set only by the rejection handler and checked after each of the first two waits.
        /// </summary>
        Exception _associationFailedException;
        public DicomEchoSCU(string callingAETitle) : base(callingAETitle) { }
        public override object SendRequest(string aeTitle, string ip, int port, DicomRequest request)
        {
            InitiatorACSE initiator = new InitiatorACSE();
            initiator.NegotiableItems.AETitle = this.CallingAETitle;
            initiator.NegotiableItems.ImplementationUID = new Uid(ImplementationUID);
            initiator.NegotiableItems.ImplementationVersionName = ImplementationVersionName;
            initiator.NegotiableItems.Invoke = 1;
            initiator.NegotiableItems.Perform = 1;
            initiator.NegotiableItems.MaxPDUSize = (UInt32)DicomSettings.SCUMaxPDUSize;
            // Closed, established and rejected all signal the same event, so the first wait
            // returns on whichever of them fires first.
            initiator.AssociationClosed += new EventHandler<EventArgs>(ProcessEvent);
            initiator.AssociationEstablished += new EventHandler<Acse.AssociationEstablishedEventArgs>(ProcessEvent);
            initiator.AssociationRejected += new EventHandler<Acse.AssociationRejectedEventArgs>(ProcessEvent);
            VerificationService ss = new VerificationService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
            ss.OnConfirmation += new EventHandler<DicomService.MessageEventArgs>(ProcessEvent);
            initiator.NegotiableItems.AddService(ss);
            _tcpClient = new TcpClient(ip, port);
            initiator.Associate(_tcpClient.GetStream(), aeTitle);
            // Blocks without a timeout until the peer answers the association request.
            _waitHandle.WaitOne();
            if (_associationFailedException != null)
            {
                throw _associationFailedException;
            }
            // Reached when the wake-up came from AssociationClosed rather than a rejection, since
            // no exception was recorded.
            if (initiator.State != Acse.AssociationState.AssociationEstablished)
            {
                initiator.Dispose();
                throw new Exception(Strings.DicomEchoSCU0001);
            }
            else
            {
                // Fetches the service instance the peer accepted for the verification SOP class;
                // null means the peer declined it.
                ss = initiator.GetAcceptedService(VerificationService.VerificationSOP, WellKnownTSNs.ImplicitVrLittleEndian) as VerificationService;
                if (ss == null)
                {
                    throw new Exception(Strings.DicomEchoSCU0002);
                }
                ss.VerifyRequest();
                // Woken by OnConfirmation for the echo response, or by a close or rejection.
                _waitHandle.WaitOne();
                if (_associationFailedException != null)
                {
                    throw _associationFailedException;
                }
                if (initiator.State == Acse.AssociationState.AssociationEstablished)
                {
                    initiator.Release();
                    // Waits for AssociationClosed so the release completes before the stream is
                    // disposed and closed.
                    _waitHandle.WaitOne();
                    initiator.Dispose();
                    _tcpClient.Close();
                    _tcpClient = null;
                }
            }
            // An echo has no payload, so success is signalled only by returning without an
            // exception.
            return null;
        }
        void ProcessEvent(object sender, EventArgs e)
        {
            _waitHandle.Set();
        }
        void ProcessEvent(object sender, Acse.AssociationEstablishedEventArgs e)
        {
            _waitHandle.Set();
        }
        void ProcessEvent(object sender, Acse.AssociationRejectedEventArgs e)
        {
            // The handler only records the failure; SendRequest throws it after its wait returns.
            _associationFailedException = new Exception("Association rejected: " + e.Reason.ToString());
            _waitHandle.Set();
        }
        void ProcessEvent(object sender, DicomService.MessageEventArgs e)
        {
            _waitHandle.Set();
        }
    }
}
