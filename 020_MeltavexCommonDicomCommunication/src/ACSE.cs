/*
 * Runs the association side of a DICOM upper-layer connection over a stream and leaves the meaning
 * of each PDU to subclasses through ProcessMessage. Listen starts a background inbox thread that
 * frames incoming PDUs by type and length and hands each one to ProcessMessage. Post queues
 * outgoing messages, which a lazily started outbox thread splits into P-DATA PDUs. ChangeState,
 * Post and Dispose all set one shared AutoResetEvent that wakes the outbox, so every state change
 * also triggers an outbox drain. A one-shot ARTIM timer guards the wait for an associate response,
 * and a repeating idle check raises ClientMalingered. Whenever the inbox thread exits, it runs
 * OnAssociationClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Timers;
using System.Diagnostics;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    public class Acse : IDisposable
    {
        #region Events
        /// <summary>
        /// Raised when the inbox or outbox thread fails. OnConnectionDropped suppresses it when the
        /// state is already Idle or AwaitingTransportConnectionCloseIndication, so an expected
        /// teardown is not reported as a drop.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionDropped;
        public event EventHandler<AssociationRejectedEventArgs> AssociationRejected;
        public event EventHandler<ProtocolViolationEventArgs> ProtocolViolation;
        public event EventHandler<AssociationEstablishedEventArgs> AssociationEstablished;
        /// <summary>
        /// Raised through BeginInvoke from OnAssociationClosed, so handlers run off the inbox
        /// thread and see the state already set to Idle.
        /// </summary>
        public event EventHandler<EventArgs> AssociationClosed;
        public event EventHandler<AcseAbortingEventArgs> Aborting;
        public event EventHandler<AcseStateChangeEventArgs> StateChanging;
        /// <summary>
        /// Raised only when the ARTIM timer fires before the association is established; if it
        /// fires in the established state, the timer is just stopped.
        /// </summary>
        public event EventHandler<EventArgs> ArtimTimerExpired;
        /// <summary>
        /// Raised on each malingering tick while the association is established and has been idle
        /// longer than MalingeringTimeout. Nothing in this class closes the association on that
        /// condition, so handlers decide what happens.
        /// </summary>
        public event EventHandler<EventArgs> ClientMalingered;
        #endregion

        #region Enum Definitions
        /// <summary>
        /// These enums are byte-valued so they match the one-byte result, source and reason fields
        /// of reject and abort PDUs.
        /// </summary>
        public enum RejectResult : byte { Permanent = 1, Transient = 2, }
        public enum RejectSource : byte { ServiceUser = 1, ServiceProviderAcse = 2, ServiceProviderPresentation = 3, }
        public enum ServiceUserRejectReason : byte
        {
            NoReasonGiven = 1,
            ApplicationContextNameNotSupported = 2,
            CallingAeTitleNotRecognized = 3,
            CalledAeTitleNotRecognized = 7
        }
        public enum ServiceProviderAcseRejectReason : byte
        {
            NoReasonGiven = 1,
            ProtocolVersionNotSupported = 2,
        }
        public enum ServiceProviderPresentationRejectReason : byte
        {
            TemporaryCongestion = 1,
            LocalLimitExceeded = 2,
        }
        /// <summary>
        /// No abort source value 1 is defined here; only service user (0) and service provider (2)
        /// exist.
        /// </summary>
        public enum AbortSource : byte { ServiceUser = 0, ServiceProvider = 2, }
        public enum AbortReason : byte 
        {
            ReasonNotSpecified = 0,
            UnrecognizedPdu = 1,
            UnexpectedPdu = 2,
            UnrecognizedPduParameter = 4,
            UnexpectedPduParameter = 5,
            InvalidPduParameter = 6
        }
        /// <summary>
        /// The numbers follow the DICOM upper-layer state machine's state numbering, with gaps for
        /// states not represented here.
        /// </summary>
        public enum AssociationState : int
        {
            Idle = 1,
            TransportConnectionOpen = 2,
            AwaitingLocalAAssociateResponsePrimitive = 3,
            AwaitingTransportConnectionOpeningToComplete = 4,
            AwaitingAAssociateAcceptOrAAssociateReject = 5,
            AssociationEstablished = 6,
            AwaitingAReleaseResponse = 7,
            AwaitingLocalAReleaseResponse = 8,
            AwaitingTransportConnectionCloseIndication = 13,
        }
        #endregion

        #region Sub-classes
        public class AssociationRejectedEventArgs : EventArgs
        {
            private RejectResult result;
            public RejectResult Result { get { return result; } }

            RejectSource source;
            public RejectSource Source { get { return source; } }
            /// <summary>
            /// Kept as a raw byte because its meaning depends on Source. Read it as
            /// ServiceUserRejectReason, ServiceProviderAcseRejectReason or
            /// ServiceProviderPresentationRejectReason accordingly.
            /// </summary>
            byte reason;
            public byte Reason { get { return reason; } }
            public AssociationRejectedEventArgs(RejectResult result, RejectSource source, byte reason)
            {
                this.result = result;
                this.source = source;
                this.reason = reason;
            }
        }
        public class ProtocolViolationException : ApplicationException { public ProtocolViolationException(string details) : base(details) { } }
        public class ProtocolViolationEventArgs : EventArgs
        {
            private string _details;
            public string Details { get { return _details; } private set { _details = value; } }

            private Exception _cause;
            public Exception Cause { get { return _cause; } private set { _cause = value; } }
            public ProtocolViolationEventArgs(string details, Exception x) { Details = details; Cause = x; }
        }
        public class AssociationEstablishedEventArgs : EventArgs
        {
            private Association _a;
            public Association AcceptedAssociation { get { return _a; } private set { _a = value; } }
            public AssociationEstablishedEventArgs(Association a) { AcceptedAssociation = a; }
        }
        public class AcseAbortingEventArgs : EventArgs
        {
            private AbortSource abortSource;
            public AbortSource Source { get { return abortSource; } }

            AbortReason abortReason;
            public AbortReason Reason { get { return abortReason; } }

            public AcseAbortingEventArgs(AbortSource source, AbortReason reason) { this.abortSource = source; this.abortReason = reason; }
        }
        public class AcseStateChangeEventArgs : EventArgs
        {
            private AssociationState _current;
            public AssociationState Current { get { return _current; } private set { _current = value; } }

            private AssociationState _next;
            public AssociationState Next { get { return _next; } private set { _next = value; } }
            public AcseStateChangeEventArgs(AssociationState current, AssociationState next) { Current = current; Next = next; }
        }
        public class ErrorArgs : EventArgs
        {
            public Exception Exception;
            public string Message;
            public ErrorArgs(string message, Exception ex)
            {
                this.Message = message;
                this.Exception = ex;
            }
        }
        /// <summary>
        /// Wraps a System.Timers.Timer so that expiry calls a parameterless handler. Elapsed is
        /// raised on a thread-pool thread, so the handler runs concurrently with the inbox and
        /// outbox threads.
        /// </summary>
        protected sealed class ArtimTimer : IDisposable
        {
            public delegate void TimerExpiredHandler();
            private bool _autoReset;
            public bool AutoReset
            {
                get { return _autoReset; }
                // Pushes the value to the live timer so that setting it after construction takes
                // effect; the constructor copies the field while it is still false.
                set
                {
                    _autoReset = value;
                    if (timer != null) timer.AutoReset = value;
                }
            }
            private System.Timers.Timer timer;
            private TimerExpiredHandler TimerExpiredEvent;
            public ArtimTimer(TimerExpiredHandler handler, TimeSpan interval)
            {
                // A null handler is rejected because OnArtimTimerExpired invokes it without a
                // check.
                if (handler == null) throw new NullReferenceException();

                this.TimerExpiredEvent = handler;
                this.timer = new System.Timers.Timer();
                this.timer.AutoReset = AutoReset;
                this.timer.Interval = interval.TotalMilliseconds;
                this.timer.Elapsed += OnArtimTimerExpired;
            }
            public void Start() { timer.Start(); }
            public void Stop() { timer.Stop(); }
            private void OnArtimTimerExpired(object o, ElapsedEventArgs e) { TimerExpiredEvent(); }
            public void Dispose() { timer.Dispose(); TimerExpiredEvent = null; }
        }
        #endregion

        #region Data Members
        object _tag;
        public object Tag { get { return _tag; } set { _tag = value; } }

        protected readonly uint PeerMaxPDUSize = uint.MaxValue;
        private bool disposed = false;
        private Stream peer;
        private Thread InThread;
        private AssociationState state;
        /// <summary>
        /// Refreshed by the inbox and outbox threads on every read and write;
        /// MalingeringTimerExpiredInternal subtracts it from the current time to measure idle time.
        /// </summary>
        private DateTime lastsocketactivity = DateTime.Now;
        /// <summary>
        /// Auto-reset, so each Set releases one wait in ProcessOutbox. A Set made while no thread
        /// is waiting stays signaled until the next wait.
        /// </summary>
        private readonly AutoResetEvent syncAutoResetEvent = new AutoResetEvent(false);
        private readonly ArtimTimer artimTimer;
        private readonly ArtimTimer malingeringThread;
        /// <summary>
        /// Holds messages from Post, which ProcessOutbox sends in FIFO order; Post, Abort,
        /// ProcessOutbox and Dispose all access it under outLock.
        /// </summary>
        private Queue<Message> outbox = new Queue<Message>();
        private object outLock = new object();
        private TimeSpan malingeringTimeout;
        private Thread OutThread;
        private bool sendOptionalNegotiables;
        private Negotiables negotiableItems;
        #endregion

        #region Construction
        /// <summary>
        /// Both timers are created stopped. ARTIM (30 s, one-shot) starts in
        /// ExpectAssociationResponse, and the malingering check (every 10 s, repeating) starts when
        /// the association is established.
        /// </summary>
        public Acse()
        {
            SendOptionalNegotiables = true;
            NegotiableItems = new Negotiables();
            State = AssociationState.Idle;

            //initialize the timer threads
            artimTimer = new ArtimTimer(new ArtimTimer.TimerExpiredHandler(ArtimTimerExpiredIntenal), TimeSpan.FromSeconds(30));
            artimTimer.AutoReset = false;

            MalingeringTimeout = TimeSpan.FromSeconds(60);
            malingeringThread = new ArtimTimer(new ArtimTimer.TimerExpiredHandler(MalingeringTimerExpiredInternal), TimeSpan.FromSeconds(10));
            malingeringThread.AutoReset = true;
        }
        #endregion

        #region Event Handlers
        protected virtual void OnConnectionDropped()
        {
            if (State == AssociationState.Idle) return;
            if (State == AssociationState.AwaitingTransportConnectionCloseIndication) return;
            if (ConnectionDropped != null) ConnectionDropped(this, new EventArgs());
        }

        /// <summary>
        /// Called when a peer associate requests is rejected.
        /// </summary>
        /// <param name="result">The type of rejection</param>
        /// <param name="source">The source of the rejection</param>
        /// <param name="reason">The reason for the rejection</param>
        public void OnAssociationRejected(RejectResult result, RejectSource source, byte reason)
        {
            if (AssociationRejected != null) AssociationRejected(this, new AssociationRejectedEventArgs(result, source, reason));
        }


        protected void OnProtocolViolation(string details, Exception x)
        {
            if (ProtocolViolation != null) ProtocolViolation(this, new ProtocolViolationEventArgs(details, x));
        }

        /// <summary>
        /// Resets the activity timestamp before starting the malingering timer, so time spent
        /// negotiating does not count as idle time.
        /// </summary>
        protected void OnAssociationEstablished()
        {
            ChangeState(AssociationState.AssociationEstablished);
            if (AssociationEstablished != null) AssociationEstablished(this, new AssociationEstablishedEventArgs(this.Association));
            UpdateSocketActivity();
            malingeringThread.Start();
        }
        /// <summary>
        /// These two calls bracket the wait for the peer's associate response; if the stop does not
        /// come within 30 seconds, ArtimTimerExpiredIntenal runs.
        /// </summary>
        protected void ExpectAssociationResponse() { artimTimer.Start(); }
        protected void ExpectedAssociationResponseReceived() { artimTimer.Stop(); }

        private Association _association;
        public Association Association { get { return _association; } protected set { _association = value; } }

        /// <summary>
        /// Called from the inbox thread's finally block, so it runs when the inbox loop ends,
        /// whether by a closing PDU, an error or an unrecognized PDU.
        /// </summary>
        protected void OnAssociationClosed()
        {
            ChangeState(AssociationState.Idle);
            malingeringThread.Stop();
            artimTimer.Stop();

            //Let any abstract syntaxes that were accepted know that they're not carrying anymore
            if (Association != null)
            {
                foreach (DicomService service in Association.AcceptedServices.Values)
                {
                    // Each service is notified separately and its failure is only traced, so one
                    // failing service stops neither the others nor the close event.
                    try { service.UnAccepted(); }
                    catch (Exception x) { Trace.WriteLine("DicomService unaccepted error", x.Message); }
                }
            }

            if (AssociationClosed != null) AssociationClosed.BeginInvoke(this, new EventArgs(), null, null);
        }

        /// <summary>
        /// Abort the current association.
        /// </summary>
        /// <param name="source">The source of the abort request.</param>
        /// <param name="reason">The reason for the abort request.</param>
        public void Abort(AbortSource source, AbortReason reason)
        {
            // Does nothing when there is no association or a teardown is already under way, so
            // repeated aborts send no further PDU.
            if (State == AssociationState.Idle || State ==  AssociationState.AwaitingTransportConnectionCloseIndication) return;
            malingeringThread.Stop();
            artimTimer.Stop();

            //Clear the outbox
            lock (outLock)
            {
                // Queued messages are closed and dropped rather than sent, which leaves the outbox
                // thread nothing more to transmit after the abort.
                while (outbox.Count > 0)
                {
                    Message msg = outbox.Dequeue();
                    msg.Close();
                }
            }

            // Written straight to the stream on the calling thread rather than queued, so it goes
            // out even though the outbox was just emptied.
            Send(new AbortPDU(source, reason));
            ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
            OnAborting(source, reason);
        }
        /// <summary>
        /// Unlike Abort, this sends nothing and leaves artimTimer untouched. The inbox loop stops
        /// after an abort PDU and then runs OnAssociationClosed.
        /// </summary>
        protected void HandlePeerAbort(AbortSource source, AbortReason reason)
        {
            malingeringThread.Stop();
            ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
            OnAborting(source, reason);
        }
        protected void OnAborting(AbortSource source, AbortReason reason)
        {
            if (Aborting != null) Aborting(this, new AcseAbortingEventArgs(source, reason));
        }

        /// <summary>
        /// The state of the DICOM Acse
        /// </summary>
        public AssociationState State { get { return state; } private set { state = value; } }
        /// <summary>
        /// Change the state of the DICOM Acse.
        /// </summary>
        /// <remarks>
        /// This relies heavily on the state machines described in Sections 9.1.1.1 and 9.2.1.1 of DICOM Part 8.
        /// </remarks>
        /// <param name="newstate"></param>
        protected void ChangeState(AssociationState newstate)
        {
            // StateChanging handlers still see the old State because the event fires before the
            // assignment. The Set afterwards wakes the outbox thread on every transition.
            OnStateChanging(State, newstate);
            State = newstate;
            syncAutoResetEvent.Set();
        }
        protected void OnStateChanging(AssociationState current, AssociationState next)
        {
            if (StateChanging != null) StateChanging(this, new AcseStateChangeEventArgs(current, next));
        }

        /// <summary>
        /// Subscribe to this event to be notified when a network error has occurred.
        /// </summary>
        public event EventHandler<ErrorArgs> ErrorOccurred;
        protected void OnErrorOccurred(string msg, Exception ex)
        {
            // With no subscribers the error goes to Trace instead, which reads ex.Message, so ex
            // must be non-null in that case.
            if (ErrorOccurred != null) ErrorOccurred(this, new ErrorArgs(msg, ex));
            else
                Trace.WriteLine(string.Format("{0} {1}", msg, ex.Message));
        }

        /// <summary>
        /// Runs on a timer thread. Expiry after establishment is ignored; otherwise subscribers are
        /// told and the state moves to awaiting transport close. Exceptions go to ErrorOccurred
        /// because nothing above a timer callback would observe them.
        /// </summary>
        private void ArtimTimerExpiredIntenal()
        {
            try
            {
                if (State == AssociationState.AssociationEstablished)
                {
                    artimTimer.Stop();
                    return;
                }
                if (ArtimTimerExpired != null) ArtimTimerExpired(this, new EventArgs());
                Trace.WriteLine("Dicom ARTIM timer expired!");
                ChangeState(AssociationState.AwaitingTransportConnectionCloseIndication);
                Abort(AbortSource.ServiceProvider, AbortReason.ReasonNotSpecified);
            }
            catch (Exception ex)
            {
                OnErrorOccurred("An error occurred while handling an expired ARTIM timer.", ex);
            }
        }
        /// <summary>
        /// Call this method to update the last socket activity time of the socket.
        /// The malingering timeout works off of this timestamp.
        /// </summary>
        private void UpdateSocketActivity()
        {
            lastsocketactivity = DateTime.Now;
        }
        /// <summary>
        /// Determine how long to wait without any socket activity before closing an open association.
        /// </summary>
        public TimeSpan MalingeringTimeout { get { return malingeringTimeout; } set { malingeringTimeout = value; } }
        /// <summary>
        /// Example with the defaults: if the last activity was 65 s ago, period is 65 s, which
        /// exceeds 60 s, so ClientMalingered fires. It fires again on every later 10 s tick until
        /// traffic refreshes the timestamp or the state leaves AssociationEstablished, which stops
        /// the timer.
        /// </summary>
        private void MalingeringTimerExpiredInternal()
        {
            if (State != AssociationState.AssociationEstablished)
            {
                malingeringThread.Stop();
                return;
            }

            TimeSpan period = new TimeSpan(DateTime.Now.Ticks - lastsocketactivity.Ticks);
            if (period > MalingeringTimeout) OnClientMalingered();
        }
        private void OnClientMalingered()
        {
            if (ClientMalingered != null) ClientMalingered(this, new EventArgs());
        }
        #endregion
        #region Socket IO
        /// <summary>
        /// Each PDU starts with a one-byte type, a reserved byte and a 4-byte big-endian body
        /// length. A type byte equal to Null is consumed alone, and the loop then reads the next
        /// byte.
        /// </summary>
        private void ProcessInbox()
        {
            try
            {
                DicomData.StreamReader reader = new DicomData.StreamReader(peer, WellKnownTSNs.ExplicitVrBigEndian);
                while (true)
                {
                    Pdu.PduType type = (Pdu.PduType)reader.ReadByte();
                    UpdateSocketActivity();

                    if (type != Pdu.PduType.Null)
                    {
                        reader.ReadByte();  //skip reserved
                        uint length = reader.ReadUInt32();
                        Pdu pdu = null;
                        try
                        {
                            switch (type)
                            {
                                //data
                                case Pdu.PduType.PDataTransfer: pdu = new PDataPDU(length); break;

                                //association
                                case Pdu.PduType.AssociateAccept: pdu = new AssociateAcceptPDU(length); break;
                                case Pdu.PduType.AssociateReject: pdu = new AssociateRejectPDU(length); break;
                                case Pdu.PduType.AssociationAbort: pdu = new AbortPDU(length); break;
                                case Pdu.PduType.ReleaseResponse: pdu = new ReleaseResponsePDU(length); break;
                                case Pdu.PduType.ReleaseRequest: pdu = new ReleaseRequestPDU(length); break;
                                case Pdu.PduType.AssociateRequest: pdu = new AssociateRequestPDU(length); break;
                                // An unknown type aborts with UnrecognizedPdu and returns; the
                                // outer finally still runs OnAssociationClosed.
                                default:
                                    {
                                        //invalid pdu type...
                                        Abort(AbortSource.ServiceProvider, AbortReason.UnrecognizedPdu);
                                        return;
                                    }
                            }

                            // The body is placed after the 6 header bytes already in the PDU
                            // buffer. Example: a 74-byte body fills offsets 6 to 79, possibly over
                            // several reads, each advancing offset and reducing length.
                            int offset = 6; //6 bytes already got assigned in the PDU constructor
                            while (length > 0)
                            {
                                try
                                {
                                    int read = peer.Read(pdu.GetBuffer(), offset, (int)length);
                                    // A read of 0 means the stream ended mid-PDU; without this
                                    // check the loop would spin without progress.
                                    if (read <= 0) throw new EndOfStreamException("The peer closed the connection before the PDU was complete.");
                                    UpdateSocketActivity();
                                    length -= (uint)read;
                                    offset += read;
                                }
                                catch (Exception ex)
                                {
                                    OnErrorOccurred("An error occurred while reading data from the inbox stream.", ex);
                                    // Rethrown so the outer catch reports a dropped connection and
                                    // the loop ends.
                                    throw;
                                }
                            }

                            try
                            {
                                // Skips the 6-byte header so ProcessMessage starts reading at the
                                // PDU body.
                                pdu.Position = 6;
                                ProcessMessage(pdu);
                                // These PDU types end the association, so the inbox stops reading
                                // after handling them and falls through to OnAssociationClosed.
                                if (type == Pdu.PduType.AssociateReject || type == Pdu.PduType.AssociationAbort || type == Pdu.PduType.ReleaseRequest || type == Pdu.PduType.ReleaseResponse)
                                {
                                    Trace.WriteLine("Dicom inbox processor exiting gracefully.");
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                OnErrorOccurred(string.Format("An error occurred while processing a '{0}' message from the inbox.", type.ToString()), ex);
                                // A PDU that fails in handling is reported as a protocol violation
                                // and the association is aborted; rethrowing ends the loop.
                                OnProtocolViolation(ex.Message, ex);
                                Abort(AbortSource.ServiceProvider, AbortReason.ReasonNotSpecified);
                                throw;
                            }
                        }
                        finally
                        {
                            // Each PDU is closed once handled or on failure, so ProcessMessage
                            // must not keep it beyond the call.
                            if (pdu != null) pdu.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccurred("An error occurred while processing the inbox.", ex);
                OnConnectionDropped();
            }
            finally
            {
                OnAssociationClosed();
            }
        }
        /// <summary>
        /// Subclasses must override this. It is called on the inbox thread with each complete PDU
        /// and Position at the start of its body.
        /// </summary>
        protected virtual void ProcessMessage(Pdu pdu) { throw new NotImplementedException("ProcessMessage"); }
        /// <summary>
        /// Waits on the shared event, then drains the whole queue. A signal that arrives while peer
        /// is null is the exit request that Dispose sends.
        /// </summary>
        private void ProcessOutbox()
        {
            try
            {
                while (syncAutoResetEvent.WaitOne())
                {
                    if (peer == null)
                    {
                        Trace.WriteLine("Dicom outbox processor exiting gracefully.");
                        return;
                    }

                    while (true)
                    {
                        Message msg = null;
                        // The lock covers only the dequeue, so Post can keep enqueuing while a
                        // long message is being written.
                        lock (outLock)
                        {
                            if (outbox.Count == 0) break;
                            msg = outbox.Dequeue();
                        }

                        // A message goes out as a series of P-DATA PDUs. OnSend fills each one
                        // within MaxSize and returns true when it has filled the last one, and the
                        // using block disposes the message afterwards.
                        using (msg)
                        {
                            bool final = false;
                            while (!final)
                            {
                                PDataPDU pdu = new PDataPDU(0);
                                // Needs an established Association; while it is null this throws,
                                // and the outer catch reports a dropped connection.
                                pdu.MaxSize = this.Association.PeerMaxPDUSize;
                                final = msg.OnSend(pdu);

                                pdu.WriteTo(peer);
                                UpdateSocketActivity();
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                OnErrorOccurred("An error occurred while processing the outbox.", err);
                OnProtocolViolation("An error occurred while processing the outbox.", err);
                OnConnectionDropped();
            }
        }
        public void Post(DicomService service, Message msg) { Post(service, msg, true); }
        /// <summary>
        /// With post false, the message is only queued and goes out on the next signal from a later
        /// Post or a state change. The outbox thread is created on first use under outLock, so
        /// concurrent first posts start only one thread.
        /// </summary>
        public void Post(DicomService service, Message msg, bool post)
        {
            if (disposed) throw new ObjectDisposedException("Acse");
            if (service.ACSE != this) throw new ApplicationException("Service posted to wrong ACSE");

            lock (outLock)
            {
                if (OutThread == null)
                {
                    OutThread = new Thread(ProcessOutbox);
                    OutThread.IsBackground = true;
                    OutThread.Name = string.Format("{0} {1} Outbox Processor", NegotiableItems.AETitle.Trim(), this.GetType().Name);
                    OutThread.Start();
                }
                outbox.Enqueue(msg);
            }
            if (post)
            {
                syncAutoResetEvent.Set();
                // Yields the rest of the time slice so the woken outbox thread can begin sending.
                Thread.Sleep(0);
            }
        }
        /// <summary>
        /// Writes on the caller's thread, outside the outbox queue and its lock.
        /// </summary>
        protected void Send(Pdu pdu)
        {
            pdu.WriteTo(peer);
        }
        #endregion

        #region Public Surface Area
        /// <summary>
        /// Call this method to start the ACSE.
        /// </summary>
        /// <param name="stream">The opened stream used to send and receive dicom messages.</param>
        protected void Listen(Stream stream)
        {
            // Starts the only reader of the stream, so it is called once per connection. Building
            // the thread name requires NegotiableItems with an AETitle.
            if (disposed) throw new ObjectDisposedException("Acse");
            if (stream == null) throw new NullReferenceException();

            peer = stream;
            InThread = new Thread(ProcessInbox);
            InThread.IsBackground = true;
            InThread.Name = string.Format("{0} {1} Inbox Processor", NegotiableItems.AETitle.Trim(), this.GetType().Name);
            InThread.Start();
        }

        /// <summary>
        /// Determines if optional negotiables will be sent with the associate request.
        /// </summary>
        public bool SendOptionalNegotiables { get { return sendOptionalNegotiables; } set { sendOptionalNegotiables = value; } }
        /// <summary>
        /// These are the negotiables that this service uses to negotiate agreeable characteristics with the
        /// remote ACSE.
        /// </summary>
        public Negotiables NegotiableItems { get { return negotiableItems; } set { negotiableItems = value; } }

        /// <summary>
        /// Throws until an Association has been set; the lookup itself is done by
        /// Association.GetService.
        /// </summary>
        public DicomService GetAcceptedService(AbstractSyntax asn, TransferSyntax tsn)
        {
            if (Association == null) throw new ApplicationException("Acse is not associated.");
            return Association.GetService(asn, tsn);
        }

        public virtual void Dispose()
        {            
            // The inbox thread gets up to 3 seconds to finish before the stream is closed. The
            // event is set only after peer is null, so the woken outbox thread sees the exit
            // request.
            if (InThread != null && InThread.IsAlive)
            {
                //Give the thread 3 seconds to shut down on its own
                InThread.Join(TimeSpan.FromSeconds(3));
            }
            //kill the outbox
            disposed = true;

            malingeringThread.Stop();
            malingeringThread.Dispose();
            artimTimer.Stop();
            artimTimer.Dispose();

            if (peer != null)
            {
                peer.Close();
                peer = null;
            }
            lock (outLock)
            {
                outbox.Clear();
            }
            syncAutoResetEvent.Set();

            if (Association != null)
            {
                Association.Dispose();
                Association = null;
            }
            if (NegotiableItems != null)
            {
                NegotiableItems.Dispose();
                NegotiableItems = null;
            }
        }
        /// <summary>
        /// Computed lazily from a freshly generated Uid and cached, giving each instance a stable
        /// hash that does not depend on its contents.
        /// </summary>
        private int? _hashcode;
        public override int GetHashCode()
        {
            if (!_hashcode.HasValue) _hashcode = Uid.Generate(114368UL).ToString().GetHashCode();
            return _hashcode.Value;
        }
        #endregion
    }
}
