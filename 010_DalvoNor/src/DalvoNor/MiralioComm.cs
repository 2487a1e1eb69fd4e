/*
 * Keeps one static TCP connection to a proxy, sends it XML messages plus optional binary payloads,
 * and turns replies from the proxy into static events. Outgoing traffic is staged in two queues:
 * the XML message goes to messageQueue, and any payload goes in the same order to bytesToSend. A
 * 200 ms timer sends one queued message per tick. The proxy answers "send bytes", and only then is
 * the first payload written; it is confirmed by "bytes received". Incoming data is read on a
 * dedicated thread: XML messages are sent to subscribers by body type, and reports announced by
 * size are rebuilt from raw chunks before being raised. EstablishConnection must succeed before
 * any sender runs, because the timers and the receive thread are created only when the connection
 * is opened.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Net;
using System.Timers;
using System.Threading;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DalvoNor
{
    /// <summary>
    /// All state is static, so the whole process shares one proxy connection, one pair of outgoing
    /// queues and one set of subscribers.
    /// </summary>
    public class MiralioComm
    {
        #region members

        /// <summary>
        /// Logger keyed on the declaring type; every debug line is guarded by IsDebugEnabled so the
        /// message strings are only built when debug logging is on.
        /// </summary>
        private static readonly Log log = new Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Backing delegates for the public events; ReceiveMessage invokes them directly from the
        /// receive thread, so handlers run on that thread and not on the caller's.
        /// </summary>
        private static OpenStudyReceived openStudyReceivedEvent;
        private static NavCommandReceived navCommandReceivedEvent;
        private static ClosedStudyReceived closedStudyReceivedEvent;
        private static ClosingStudyReceived closingStudyReceivedEvent;

        /// <summary>
        /// ReceiveSocketData raises proxyConnectionUnexpectedlyClosedEvent when the receive loop
        /// ends with a SocketException.
        /// </summary>
        private static ClientStatusReceived clientStatusReceivedEvent;
        private static MeasurementsRequestReceived measRequestReceivedEvent;
        private static ReportDataReceived reportDataReceivedEvent;
        /// <summary>
        /// ReceiveMessage raises the other fields in this group: measRequestReceivedEvent,
        /// reportDataReceivedEvent, getKeyboardShortcutsReceivedEvent, and (through
        /// FocusOnWebclient) focusOnWebclientReceivedEvent.
        /// </summary>
        private static ProxyConnectionUnexpectedlyClosed proxyConnectionUnexpectedlyClosedEvent;
        private static GetKeyboardShortcutsReceived getKeyboardShortcutsReceivedEvent;
        private static FocusOnWebclientReceived focusOnWebclientReceivedEvent;
        /// <summary>
        /// Private readiness signal: ReceiveMessage fires it on "send bytes", and
        /// EstablishConnection subscribes SendBytesToProxy to it.
        /// </summary>
        private static ProxyReady proxReadyEvent;

        /// <summary>
        /// Replaced by a fresh socket inside Connect, so this initial instance is only what the
        /// null and Connected checks see before the first connection attempt.
        /// </summary>
        private static Socket socketConnection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// Appended to the "Client Type = Viewer - " handshake string that Connect sends right
        /// after connecting.
        /// </summary>
        private static string passwd = "PROXY_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// True from the moment SendBytesToProxy writes a payload until the proxy answers "bytes
        /// received" or timeoutTimer fires; while it is set, ProcessMessageQueue sends nothing, so
        /// the next XML header cannot overtake an unconfirmed payload.
        /// </summary>
        private static bool sendingBytes = false;
        /// <summary>
        /// Fires every 200 ms with AutoReset on and drives ProcessMessageQueue for as long as the
        /// connection is up.
        /// </summary>
        private static System.Timers.Timer sendTimer;
        /// <summary>
        /// One-shot 5000 ms timer started after a payload is written; if "bytes received" does not
        /// stop it first, SendTimeoutHandler clears sendingBytes so the queue can move on.
        /// </summary>
        private static System.Timers.Timer timeoutTimer;
        /// <summary>
        /// One-shot 2000 ms timer started by the senders that queue a payload; SendBytesToProxy
        /// disables it when "send bytes" arrives, otherwise SendBytesTimeoutHandler drops the
        /// oldest queued payload.
        /// </summary>
        private static System.Timers.Timer sendBytesTimer;
        /// <summary>
        /// Outgoing MiralioMessage objects in FIFO order, always used through
        /// ArrayList.Synchronized wrappers because caller threads add to it while timer threads
        /// remove from it.
        /// </summary>
        private static ArrayList messageQueue = new ArrayList();
        /// <summary>
        /// Outgoing byte payloads in FIFO order; a payload is queued only for messages that carry
        /// one, so index 0 is matched with the oldest pending "send bytes" reply, not with
        /// messageQueue[0].
        /// </summary>
        private static ArrayList bytesToSend = new ArrayList();
        /// <summary>
        /// Incoming DataElement records that are still being filled: each ReportSizeMsg appends
        /// one, and raw chunks always go into element 0.
        /// </summary>
        private static ArrayList dataArray = new ArrayList();

        /// <summary>
        /// Shared UTF-8 encoder for every control string and XML message written to the socket.
        /// </summary>
        private static UTF8Encoding encoding = new UTF8Encoding();

        /// <summary>
        /// Address and port of the proxy server, set by the caller from its settings.
        /// </summary>
        public static string ProxyAddress = "127.0.0.1";
        /// <summary>
        /// The defaults are read only when Connect runs, so changes made after connecting have no
        /// effect until the next connection.
        /// </summary>
        public static int ProxyPort = 9876;
        /// <summary>
        /// Runs ReceiveSocketData; a new thread is started on each successful Connect and aborted
        /// by Disconnect.
        /// </summary>
        private static Thread receiveThread;
        private static ThreadStart receiveThreadWorkFunction;

        /// <summary>
        /// Write offset inside dataArray[0] for the next raw chunk; it is set equal to received
        /// after each chunk and reset to 0 when an element completes or is dropped.
        /// </summary>
        private static int position = 0;
        /// <summary>
        /// Running count of raw bytes received for dataArray[0]; when it reaches the element's
        /// expSize, the element is complete.
        /// </summary>
        private static int received = 0;
        #endregion

        #region helper classes

        /// <summary>
        /// Pairs a socket with a receive buffer of the requested size; the receive path shown here
        /// reads into its own local array and does not use it.
        /// </summary>
        private class SocketPacket
        {
            public SocketPacket(Socket connection, int size)
            {
                thisSocket = connection;
                dataBuffer = new byte[size];
            }

            public Socket thisSocket;
            public byte[] dataBuffer;
        }

        #endregion
        #region dll imports
        /// <summary>
        /// Win32 call used by FocusOnWebclient to bring a process's main window to the front.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        #endregion
        #region event handlers
        /// <summary>
        /// Every event below uses the same lock-free accessor: read the current delegate, build a
        /// combined or reduced copy, and publish it with Interlocked.CompareExchange, retrying
        /// until no other thread has changed the field in between.
        /// </summary>
        public static event OpenStudyReceived OpenStudyReceivedEvent
        {
            add
            {
                OpenStudyReceived openStudyReceivedHandler;
                OpenStudyReceived currentOpenStudyReceivedEvent = openStudyReceivedEvent;

                // If a concurrent add or remove swapped the field, CompareExchange returns that
                // newer delegate, which becomes the base for the next try, so neither change is
                // lost.
                do
                {
                    openStudyReceivedHandler = currentOpenStudyReceivedEvent;
                    OpenStudyReceived newOpenStudyReceivedEvent = (OpenStudyReceived)Delegate.Combine(openStudyReceivedHandler, value);
                    // CompareExchange writes only if the field still holds the snapshot, and
                    // returns the value found; equality with the snapshot ends the loop.
                    currentOpenStudyReceivedEvent = Interlocked.CompareExchange(ref openStudyReceivedEvent, newOpenStudyReceivedEvent, openStudyReceivedHandler);
                } while (currentOpenStudyReceivedEvent != openStudyReceivedHandler);
            }
            // Delegate.Remove takes away the last matching entry from the invocation list;
            // removing a handler that was never added leaves the list as it was.
            remove
            {
                OpenStudyReceived openStudyReceivedHandler;
                OpenStudyReceived currentOpenStudyReceivedEvent = openStudyReceivedEvent;
                do
                {
                    openStudyReceivedHandler = currentOpenStudyReceivedEvent;
                    OpenStudyReceived newOpenStudyReceivedEvent = (OpenStudyReceived)Delegate.Remove(openStudyReceivedHandler, value);
                    currentOpenStudyReceivedEvent = Interlocked.CompareExchange(ref openStudyReceivedEvent, newOpenStudyReceivedEvent, openStudyReceivedHandler);
                } while (currentOpenStudyReceivedEvent != openStudyReceivedHandler);
            }
        }

        /// <summary>
        /// Raised for every CommandMsg whose type is not one of the four command types that
        /// ReceiveMessage handles separately.
        /// </summary>
        public static event NavCommandReceived NavCommandReceivedEvent
        {
            add
            {
                NavCommandReceived navCommandReceivedHandler;
                NavCommandReceived currentNavCommandReceivedEvent = navCommandReceivedEvent;

                do
                {
                    navCommandReceivedHandler = currentNavCommandReceivedEvent;
                    NavCommandReceived newNavCommandReceivedEvent = (NavCommandReceived)Delegate.Combine(navCommandReceivedHandler, value);
                    currentNavCommandReceivedEvent = Interlocked.CompareExchange(ref navCommandReceivedEvent, newNavCommandReceivedEvent, navCommandReceivedHandler);
                } while (currentNavCommandReceivedEvent != navCommandReceivedHandler);
            }
            remove
            {
                NavCommandReceived navCommandReceivedHandler;
                NavCommandReceived currentNavCommandReceivedEvent = navCommandReceivedEvent;
                do
                {
                    navCommandReceivedHandler = currentNavCommandReceivedEvent;
                    NavCommandReceived newNavCommandReceivedEvent = (NavCommandReceived)Delegate.Remove(navCommandReceivedHandler, value);
                    currentNavCommandReceivedEvent = Interlocked.CompareExchange(ref navCommandReceivedEvent, newNavCommandReceivedEvent, navCommandReceivedHandler);
                } while (currentNavCommandReceivedEvent != navCommandReceivedHandler);
            }
        }

        /// <summary>
        /// Raised when an incoming CommandMsg has type CLOSED_STUDY.
        /// </summary>
        public static event ClosedStudyReceived ClosedStudyReceivedEvent
        {
            add
            {
                ClosedStudyReceived closedStudyReceivedHandler;
                ClosedStudyReceived currentClosedStudyReceivedEvent = closedStudyReceivedEvent;

                do
                {
                    closedStudyReceivedHandler = currentClosedStudyReceivedEvent;
                    ClosedStudyReceived newClosedStudyReceivedEvent = (ClosedStudyReceived)Delegate.Combine(closedStudyReceivedHandler, value);
                    currentClosedStudyReceivedEvent = Interlocked.CompareExchange(ref closedStudyReceivedEvent, newClosedStudyReceivedEvent, closedStudyReceivedHandler);
                } while (currentClosedStudyReceivedEvent != closedStudyReceivedHandler);
            }
            remove
            {
                ClosedStudyReceived closedStudyReceivedHandler;
                ClosedStudyReceived currentClosedStudyReceivedEvent = closedStudyReceivedEvent;
                do
                {
                    closedStudyReceivedHandler = currentClosedStudyReceivedEvent;
                    ClosedStudyReceived newClosedStudyReceivedEvent = (ClosedStudyReceived)Delegate.Remove(closedStudyReceivedHandler, value);
                    currentClosedStudyReceivedEvent = Interlocked.CompareExchange(ref closedStudyReceivedEvent, newClosedStudyReceivedEvent, closedStudyReceivedHandler);
                } while (currentClosedStudyReceivedEvent != closedStudyReceivedHandler);
            }
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY: Applications should use the ClosedStudyReceivedEvent instead
        /// </summary>
        public static event ClosingStudyReceived ClosingStudyReceivedEvent
        {
            // Raised when an incoming CommandMsg has type CLOSING_STUDY; same compare-and-swap
            // accessor as above.
            add
            {
                ClosingStudyReceived closingStudyReceivedHandler;
                ClosingStudyReceived currentClosingStudyReceivedEvent = closingStudyReceivedEvent;

                do
                {
                    closingStudyReceivedHandler = currentClosingStudyReceivedEvent;
                    ClosingStudyReceived newClosingStudyReceivedEvent = (ClosingStudyReceived)Delegate.Combine(closingStudyReceivedHandler, value);
                    currentClosingStudyReceivedEvent = Interlocked.CompareExchange(ref closingStudyReceivedEvent, newClosingStudyReceivedEvent, closingStudyReceivedHandler);
                } while (currentClosingStudyReceivedEvent != closingStudyReceivedHandler);
            }
            remove
            {
                ClosingStudyReceived closingStudyReceivedHandler;
                ClosingStudyReceived currentClosingStudyReceivedEvent = closingStudyReceivedEvent;
                do
                {
                    closingStudyReceivedHandler = currentClosingStudyReceivedEvent;
                    ClosingStudyReceived newClosingStudyReceivedEvent = (ClosingStudyReceived)Delegate.Remove(closingStudyReceivedHandler, value);
                    currentClosingStudyReceivedEvent = Interlocked.CompareExchange(ref closingStudyReceivedEvent, newClosingStudyReceivedEvent, closingStudyReceivedHandler);
                } while (currentClosingStudyReceivedEvent != closingStudyReceivedHandler);
            }
        }


        /// <summary>
        /// Raised for every incoming ClientStatusMsg body, which IsReporterAvailable's
        /// documentation points to for client status.
        /// </summary>
        public static event ClientStatusReceived ClientStatusReceivedEvent
        {
            add
            {
                ClientStatusReceived clientStatusReceivedHandler;
                ClientStatusReceived currentClientStatusReceivedEvent = clientStatusReceivedEvent;

                do
                {
                    clientStatusReceivedHandler = currentClientStatusReceivedEvent;
                    ClientStatusReceived newClientStatusReceivedEvent = (ClientStatusReceived)Delegate.Combine(clientStatusReceivedHandler, value);
                    currentClientStatusReceivedEvent = Interlocked.CompareExchange(ref clientStatusReceivedEvent, newClientStatusReceivedEvent, clientStatusReceivedHandler);
                } while (currentClientStatusReceivedEvent != clientStatusReceivedHandler);
            }
            remove
            {
                ClientStatusReceived clientStatusReceivedHandler;
                ClientStatusReceived currentClientStatusReceivedEvent = clientStatusReceivedEvent;
                do
                {
                    clientStatusReceivedHandler = currentClientStatusReceivedEvent;
                    ClientStatusReceived newClientStatusReceivedEvent = (ClientStatusReceived)Delegate.Remove(clientStatusReceivedHandler, value);
                    currentClientStatusReceivedEvent = Interlocked.CompareExchange(ref clientStatusReceivedEvent, newClientStatusReceivedEvent, clientStatusReceivedHandler);
                } while (currentClientStatusReceivedEvent != clientStatusReceivedHandler);
            }
        }

        /// <summary>
        /// Raised for every incoming RequestMeasurementsMsg; the field it writes is named
        /// measRequestReceivedEvent.
        /// </summary>
        public static event MeasurementsRequestReceived MeasurementsRequestReceivedEvent
        {
            add
            {
                MeasurementsRequestReceived measurementsRequestReceivedHandler;
                MeasurementsRequestReceived currentMeasurementsRequestReceivedEvent = measRequestReceivedEvent;

                do
                {
                    measurementsRequestReceivedHandler = currentMeasurementsRequestReceivedEvent;
                    MeasurementsRequestReceived newMeasurementsRequestReceivedEvent = (MeasurementsRequestReceived)Delegate.Combine(measurementsRequestReceivedHandler, value);
                    currentMeasurementsRequestReceivedEvent = Interlocked.CompareExchange(ref measRequestReceivedEvent, newMeasurementsRequestReceivedEvent, measurementsRequestReceivedHandler);
                } while (currentMeasurementsRequestReceivedEvent != measurementsRequestReceivedHandler);
            }
            remove
            {
                MeasurementsRequestReceived measurementsRequestReceivedHandler;
                MeasurementsRequestReceived currentMeasurementsRequestReceivedEvent = measRequestReceivedEvent;
                do
                {
                    measurementsRequestReceivedHandler = currentMeasurementsRequestReceivedEvent;
                    MeasurementsRequestReceived newMeasurementsRequestReceivedEvent = (MeasurementsRequestReceived)Delegate.Remove(measurementsRequestReceivedHandler, value);
                    currentMeasurementsRequestReceivedEvent = Interlocked.CompareExchange(ref measRequestReceivedEvent, newMeasurementsRequestReceivedEvent, measurementsRequestReceivedHandler);
                } while (currentMeasurementsRequestReceivedEvent != measurementsRequestReceivedHandler);
            }
        }


        /// <summary>
        /// Raised for a SendReportMsg body, and for a report rebuilt from raw chunks once its
        /// announced size has been received.
        /// </summary>
        public static event ReportDataReceived ReportDataReceivedEvent
        {
            add
            {
                ReportDataReceived reportDataReceivedHandler;
                ReportDataReceived currentReportDataReceivedEvent = reportDataReceivedEvent;

                do
                {
                    reportDataReceivedHandler = currentReportDataReceivedEvent;
                    ReportDataReceived newReportDataReceivedEvent = (ReportDataReceived)Delegate.Combine(reportDataReceivedHandler, value);
                    currentReportDataReceivedEvent = Interlocked.CompareExchange(ref reportDataReceivedEvent, newReportDataReceivedEvent, reportDataReceivedHandler);
                } while (currentReportDataReceivedEvent != reportDataReceivedHandler);
            }
            remove
            {
                ReportDataReceived reportDataReceivedHandler;
                ReportDataReceived currentReportDataReceivedEvent = reportDataReceivedEvent;
                do
                {
                    reportDataReceivedHandler = currentReportDataReceivedEvent;
                    ReportDataReceived newReportDataReceivedEvent = (ReportDataReceived)Delegate.Remove(reportDataReceivedHandler, value);
                    currentReportDataReceivedEvent = Interlocked.CompareExchange(ref reportDataReceivedEvent, newReportDataReceivedEvent, reportDataReceivedHandler);
                } while (currentReportDataReceivedEvent != reportDataReceivedHandler);
            }
        }



        /// <summary>
        /// Raised only by the receive thread when Receive throws a SocketException; a clean close
        /// from the peer (Receive returning 0) ends the loop without raising it.
        /// </summary>
        public static event ProxyConnectionUnexpectedlyClosed ProxyConnectionUnexpectedlyClosedEvent
        {
            add
            {
                ProxyConnectionUnexpectedlyClosed proxyConnectionUnexpectedlyClosedHandler;
                ProxyConnectionUnexpectedlyClosed currentProxyConnectionUnexpectedlyClosedEvent = proxyConnectionUnexpectedlyClosedEvent;

                do
                {
                    proxyConnectionUnexpectedlyClosedHandler = currentProxyConnectionUnexpectedlyClosedEvent;
                    ProxyConnectionUnexpectedlyClosed newProxyConnectionUnexpectedlyClosedEvent = (ProxyConnectionUnexpectedlyClosed)Delegate.Combine(proxyConnectionUnexpectedlyClosedHandler, value);
                    currentProxyConnectionUnexpectedlyClosedEvent = Interlocked.CompareExchange(ref proxyConnectionUnexpectedlyClosedEvent, newProxyConnectionUnexpectedlyClosedEvent, proxyConnectionUnexpectedlyClosedHandler);
                } while (currentProxyConnectionUnexpectedlyClosedEvent != proxyConnectionUnexpectedlyClosedHandler);
            }
            remove
            {
                ProxyConnectionUnexpectedlyClosed proxyConnectionUnexpectedlyClosedHandler;
                ProxyConnectionUnexpectedlyClosed currentProxyConnectionUnexpectedlyClosedEvent = proxyConnectionUnexpectedlyClosedEvent;
                do
                {
                    proxyConnectionUnexpectedlyClosedHandler = currentProxyConnectionUnexpectedlyClosedEvent;
                    ProxyConnectionUnexpectedlyClosed newProxyConnectionUnexpectedlyClosedEvent = (ProxyConnectionUnexpectedlyClosed)Delegate.Remove(proxyConnectionUnexpectedlyClosedHandler, value);
                    currentProxyConnectionUnexpectedlyClosedEvent = Interlocked.CompareExchange(ref proxyConnectionUnexpectedlyClosedEvent, newProxyConnectionUnexpectedlyClosedEvent, proxyConnectionUnexpectedlyClosedHandler);
                } while (currentProxyConnectionUnexpectedlyClosedEvent != proxyConnectionUnexpectedlyClosedHandler);
            }
        }


        /// <summary>
        /// Raised when an incoming CommandMsg has type GET_KEYBOARD_SHORTCUTS; a typical reply is
        /// SendKeyboardShortcuts.
        /// </summary>
        public static event GetKeyboardShortcutsReceived GetKeyboardShortcutsEvent
        {
            add
            {

                GetKeyboardShortcutsReceived getKeyboardShortcutsHandler;
                GetKeyboardShortcutsReceived currentGetKeyboardShortcutsEvent = getKeyboardShortcutsReceivedEvent;

                do
                {
                    getKeyboardShortcutsHandler = currentGetKeyboardShortcutsEvent;
                    GetKeyboardShortcutsReceived newGetKeyboardShortcutsEvent = (GetKeyboardShortcutsReceived)Delegate.Combine(getKeyboardShortcutsHandler, value);
                    currentGetKeyboardShortcutsEvent = Interlocked.CompareExchange(ref getKeyboardShortcutsReceivedEvent, newGetKeyboardShortcutsEvent, getKeyboardShortcutsHandler);
                } while (currentGetKeyboardShortcutsEvent != getKeyboardShortcutsHandler);
            }
            remove
            {
                GetKeyboardShortcutsReceived getKeyboardShortcutsHandler;
                GetKeyboardShortcutsReceived currentGetKeyboardShortcutsEvent = getKeyboardShortcutsReceivedEvent;
                do
                {
                    getKeyboardShortcutsHandler = currentGetKeyboardShortcutsEvent;
                    GetKeyboardShortcutsReceived newGetKeyboardShortcutsEvent = (GetKeyboardShortcutsReceived)Delegate.Remove(getKeyboardShortcutsHandler, value);
                    currentGetKeyboardShortcutsEvent = Interlocked.CompareExchange(ref getKeyboardShortcutsReceivedEvent, newGetKeyboardShortcutsEvent, getKeyboardShortcutsHandler);
                } while (currentGetKeyboardShortcutsEvent != getKeyboardShortcutsHandler);
            }
        }

        /// <summary>
        /// Raised by FocusOnWebclient only when no process window matched or the search threw an
        /// exception.
        /// </summary>
        public static event FocusOnWebclientReceived FocusOnWebclientEvent
        {
            add
            {
                FocusOnWebclientReceived getFocusOnWebclientHandler;
                FocusOnWebclientReceived currentFocusOnWebclientEvent = focusOnWebclientReceivedEvent;

                do
                {
                    getFocusOnWebclientHandler = currentFocusOnWebclientEvent;
                    FocusOnWebclientReceived newFocusOnWebclientEvent = (FocusOnWebclientReceived)Delegate.Combine(getFocusOnWebclientHandler, value);
                    currentFocusOnWebclientEvent = Interlocked.CompareExchange(ref focusOnWebclientReceivedEvent, newFocusOnWebclientEvent, getFocusOnWebclientHandler);
                } while (currentFocusOnWebclientEvent != getFocusOnWebclientHandler);
            }
            remove
            {
                FocusOnWebclientReceived getFocusOnWebclientHandler;
                FocusOnWebclientReceived currentFocusOnWebclientEvent = focusOnWebclientReceivedEvent;
                do
                {
                    getFocusOnWebclientHandler = currentFocusOnWebclientEvent;
                    FocusOnWebclientReceived newFocusOnWebclientEvent = (FocusOnWebclientReceived)Delegate.Remove(getFocusOnWebclientHandler, value);
                    currentFocusOnWebclientEvent = Interlocked.CompareExchange(ref focusOnWebclientReceivedEvent, newFocusOnWebclientEvent, getFocusOnWebclientHandler);
                } while (currentFocusOnWebclientEvent != getFocusOnWebclientHandler);
            }
        }

        /// <summary>
        /// Private so that only this class can subscribe; EstablishConnection adds SendBytesToProxy
        /// each time it runs.
        /// </summary>
        private static event ProxyReady ProxyReadyEvent
        {
            add
            {
                ProxyReady proxyReadyHandler;
                ProxyReady currentProxyReadyEvent = proxReadyEvent;

                do
                {
                    proxyReadyHandler = currentProxyReadyEvent;
                    ProxyReady newProxyReadyEvent = (ProxyReady)Delegate.Combine(proxyReadyHandler, value);
                    currentProxyReadyEvent = Interlocked.CompareExchange(ref proxReadyEvent, newProxyReadyEvent, proxyReadyHandler);
                } while (currentProxyReadyEvent != proxyReadyHandler);
            }
            remove
            {
                ProxyReady proxyReadyHandler;
                ProxyReady currentProxyReadyEvent = proxReadyEvent;
                do
                {
                    proxyReadyHandler = currentProxyReadyEvent;
                    ProxyReady newProxyReadyEvent = (ProxyReady)Delegate.Remove(proxyReadyHandler, value);
                    currentProxyReadyEvent = Interlocked.CompareExchange(ref proxReadyEvent, newProxyReadyEvent, proxyReadyHandler);
                } while (currentProxyReadyEvent != proxyReadyHandler);
            }
        }
        #endregion


        /// <summary>
        /// Entry point: subscribes the payload sender, then opens the socket. Any connection
        /// failure reaches the caller as ProxyServerUnresponsiveException.
        /// </summary>
        public static void EstablishConnection()
        {
            
            try
            {
                // Subscribing before connecting means that a "send bytes" reply arriving on the
                // new receive thread already has a handler; calling this method again adds another
                // copy of the handler.
                ProxyReadyEvent += new ProxyReady(SendBytesToProxy);
                ConnectSocket();
            }
            catch (ProxyServerUnresponsiveException e)
            {
                // Rethrowing with "throw e" resets the exception's stack trace to this method.
                throw e;
            }
        }

        /// <summary>
        /// Opens a new socket, starts the receive thread, sends the viewer handshake and builds all
        /// three timers; it runs from ConnectSocket on the first connection and whenever a sender
        /// finds the socket disconnected.
        /// </summary>
        private static void Connect()
        {
            try
            {

                // A new Socket each time, because a socket that has been shut down or has failed
                // cannot be connected again.
                socketConnection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // IPAddress.Parse accepts only a literal address, so a host name in ProxyAddress
                // throws FormatException, which the SocketException handler below does not catch.
                socketConnection.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);
                IPAddress ipAdress = IPAddress.Parse(ProxyAddress);
                int port = ProxyPort;
                IPEndPoint endPoint = new IPEndPoint(ipAdress, port);
                // A failure to connect throws SocketException; ConnectSocket turns it into
                // ProxyServerUnresponsiveException.
                socketConnection.Connect(endPoint);
                if (socketConnection.Connected)
                {
                    if (log.IsDebugEnabled) log.Debug("SOCKET CONNECTION ESTABLISHED.");
                    // The reader starts before the handshake is written, so nothing the proxy
                    // sends in reply can arrive before a reader exists.
                    receiveThread = new Thread(() =>
                    {
                        ReceiveSocketData();
                    }
                    );

                    receiveThread.Start();
                    // The first bytes on the wire identify this end as a viewer, followed by the
                    // password string.
                    string viewerInfo = "Client Type = Viewer - " + passwd;
                    byte[] byteData = encoding.GetBytes(viewerInfo);
                    socketConnection.Send(byteData);

                    // Every reconnect creates new timers without stopping the old ones, and only
                    // the newest is reachable through these fields afterwards.
                    sendTimer = new System.Timers.Timer();
                    sendTimer.Elapsed += new ElapsedEventHandler(ProcessMessageQueue);
                    sendTimer.Interval = 200;
                    sendTimer.Start();

                    // Built with AutoReset false and left stopped; SendBytesToProxy starts it once
                    // per payload written.
                    timeoutTimer = new System.Timers.Timer();
                    timeoutTimer.Elapsed += new ElapsedEventHandler(SendTimeoutHandler);
                    timeoutTimer.Interval = 5000;
                    timeoutTimer.AutoReset = false;

                    // Also built stopped; the senders that queue a payload start it before the
                    // payload is queued.
                    sendBytesTimer = new System.Timers.Timer();
                    sendBytesTimer.Elapsed += new ElapsedEventHandler(SendBytesTimeoutHandler);
                    sendBytesTimer.Interval = 2000;
                    sendBytesTimer.AutoReset = false;

                }
            }
            catch (SocketException e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Blocks on Receive in a loop and passes each chunk to ReceiveMessage; the loop ends when
        /// Receive returns 0 (peer closed) or throws.
        /// </summary>
        private static void ReceiveSocketData()
        {
            try
            {
                int bytesRead = 0;
                // The buffer holds 5024 bytes, so one Receive call yields at most 5024 bytes, and
                // a message larger than that reaches ReceiveMessage in several calls.
                Byte[] inBytes = new Byte[5024];
                // A zero return means the proxy closed the connection in an orderly way, and the
                // thread then exits without raising an event.
                while ((bytesRead = socketConnection.Receive(inBytes)) > 0)
                {
                    if (bytesRead > 0)
                    {
                        ReceiveMessage(bytesRead, inBytes);
                        bytesRead = 0;
                        // A fresh zeroed buffer per read matters because ReceiveMessage decodes
                        // the whole array, not just bytesRead bytes; leftover bytes from a longer
                        // earlier read would otherwise be decoded again.
                        inBytes = new Byte[5024];
                    }
                }
            }
            catch (SocketException)
            {
                // If nobody subscribed, the field is null and invoking it throws
                // NullReferenceException, which is swallowed so the thread can end quietly.
                try
                {
                    proxyConnectionUnexpectedlyClosedEvent();
                }
                catch (NullReferenceException){}
            }
        }

        /// <summary>
        /// Timer callback running on a thread-pool thread: sends at most one queued XML message per
        /// tick, and only while no payload is waiting for confirmation.
        /// </summary>
        private static void ProcessMessageQueue(System.Object source, ElapsedEventArgs e)
        {
            if (log.IsDebugEnabled) log.Debug("ProcessMessageQueue");
            // sendingBytes is checked both here and below because the receive thread can set it
            // between the two checks.
            if (!sendingBytes)
            {
                // Synchronized returns a locking wrapper around the same list; each single call is
                // atomic, but the read at index 0 and the RemoveAt below are separate steps.
                ArrayList syncMessageQueue = ArrayList.Synchronized(messageQueue);
                if (syncMessageQueue.Count > 0 && !sendingBytes)
                {
                    // Always the oldest message, so messages leave in the order the Send methods
                    // queued them.
                    MiralioMessage msg = (MiralioMessage)syncMessageQueue[0];
                    if (log.IsDebugEnabled) log.Debug("ProcessMessageQueue - sending message body: " + msg.EnBody.ToXML());
                    SendMessage(msg);
                    // The message is dequeued only after SendMessage returns; if sending throws,
                    // it stays at the head and the next tick tries it again.
                    syncMessageQueue.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Runs when no "bytes received" arrived within 5000 ms of writing a payload: it drops the
        /// head of bytesToSend and reopens the queue by clearing sendingBytes.
        /// </summary>
        private static void SendTimeoutHandler(System.Object source, ElapsedEventArgs e)
        {
            if (log.IsDebugEnabled) log.Debug("Sending bytes timeout occured!, No response from proxy.");
            ArrayList syncBytesToSend = ArrayList.Synchronized(bytesToSend);
            // RemoveAt(0) on an empty list throws ArgumentOutOfRangeException, and this timer
            // callback has no catch around it.
            syncBytesToSend.RemoveAt(0);
            // Clearing the flag lets ProcessMessageQueue send the next XML message on its next 200
            // ms tick.
            sendingBytes = false;

        }

        /// <summary>
        /// When a send bytes message is sent from the proxy a timer is started to ensure the message was not lost 
        /// </summary>
        /// <param name="sournce"></param>
        /// <param name="e"></param>
        private static void SendBytesTimeoutHandler(System.Object sournce, ElapsedEventArgs e)
        {
            // Fires 2000 ms after a payload-carrying message was queued if "send bytes" never
            // disabled the timer; it discards the oldest payload and does not touch messageQueue
            // or sendingBytes.
            if (log.IsDebugEnabled) log.Debug("Send Bytes Message was not received when expected!!");
            ArrayList syncBytesToSend = ArrayList.Synchronized(bytesToSend);
            syncBytesToSend.RemoveAt(0);
        }


        /// <summary>
        /// Wraps Connect so that callers only ever see ProxyServerUnresponsiveException, never a
        /// SocketException, for a failed connect.
        /// </summary>
        private static void ConnectSocket()
        {
            try
            {
                Connect();
            }
            catch (SocketException)
            {
                // we didn't connect ok
                throw new ProxyServerUnresponsiveException("Server Down");
            }
        }

        /// <summary>
        /// Stops the timers, tells the proxy "Close Connection", aborts the receive thread and
        /// shuts the socket down; it does nothing if the socket is not connected.
        /// </summary>
        public static void Disconnect()
        {
            try
            {
                if (socketConnection != null && socketConnection.Connected)
                {
                    // Each timer is checked for null because Disconnect may run before Connect
                    // ever created the timers.
                    if (sendTimer != null && sendTimer.Enabled)
                        sendTimer.Stop();

                    if (timeoutTimer != null && timeoutTimer.Enabled)
                        timeoutTimer.Stop();

                    if (sendBytesTimer != null && sendBytesTimer.Enabled)
                        sendBytesTimer.Stop();

                    // The close notice is written before the shutdown, while the socket can still
                    // send.
                    string closeConnection = "Close Connection";
                    byte[] byteData = encoding.GetBytes(closeConnection);
                    socketConnection.Send(byteData);
                    // Thread.Abort on the reader; a ThreadAbortException raised here is caught
                    // below, while other exceptions, such as a SocketException from Send, reach
                    // the caller.
                    receiveThread.Abort();
                    socketConnection.Shutdown(SocketShutdown.Both);
                    if (log.IsDebugEnabled) log.Debug("SOCKET CONNECTION CLOSED");
                }
            }
            catch (ThreadAbortException)
            {

                
            }
            
        }

        /// <summary>
        /// Writes one message's XML to the socket, reconnecting first if the socket is down; it is
        /// called only from ProcessMessageQueue on the timer thread.
        /// </summary>
        private static void SendMessage(MiralioMessage msg)
        {
            try
            {
                // Reconnecting here creates a new receive thread and new timers via Connect, and
                // the ProxyServerUnresponsiveException from a failed reconnect escapes into the
                // timer callback.
                if (!socketConnection.Connected)
                {
                    ConnectSocket();
                }
                // msg.ToXML() is called again for the log line below, so the logged text is a
                // second serialization of the message.
                byte[] outBytes = encoding.GetBytes(msg.ToXML());
                socketConnection.Send(outBytes);
                if (log.IsDebugEnabled) log.Debug("MESSAGE SENT: " + msg.ToXML());
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Control string sent when the client is ready to take the next announced report's raw
        /// bytes.
        /// </summary>
        private static void SendBytesMessage()
        {
            string sendBytesMsg = "send bytes";
            byte[] outBytes = encoding.GetBytes(sendBytesMsg);
            socketConnection.Send(outBytes);
            if (log.IsDebugEnabled) log.Debug("Send Bytes Message Sent");
        }

        /// <summary>
        /// Acknowledgement sent after a whole incoming report has been taken or finished.
        /// </summary>
        private static void SendReceivedBytesMessage()
        {
            string medBytesRcdMsg = "bytes received";
            byte[] outBytes = encoding.GetBytes(medBytesRcdMsg);
            socketConnection.Send(outBytes);
            if (log.IsDebugEnabled) log.Debug("Bytes Received Message Sent");
        }



        /// <summary>
        /// Stages an outgoing message: the payload (if any) goes to bytesToSend first, then the XML
        /// to messageQueue, and the timer sends both later.
        /// </summary>
        private static void AddToMessageQueue(MiralioMessage msg, byte[] bytes)
        {
            try
            {
                if (!socketConnection.Connected)
                {
                    ConnectSocket();
                }
                ArrayList syncBytesToSend;
                // A null payload means the message is XML-only, and nothing is added to the bytes
                // queue.
                if (bytes != null)
                {
                    syncBytesToSend = ArrayList.Synchronized(bytesToSend);
                    syncBytesToSend.Add(bytes);
                    if (log.IsDebugEnabled) log.Debug("BYTES added to bytes queue - size = " + bytes.Length);
                }
                // Queuing the payload before the message means that, by the time the timer sends
                // this header and the proxy asks for bytes, the payload is already in bytesToSend.
                ArrayList syncMessageQueue = ArrayList.Synchronized(messageQueue);
                syncMessageQueue.Add(msg);
                if (log.IsDebugEnabled) log.Debug("MESSAGE added to message queue");



            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }

        }
        /// <summary>
        /// Sends a single measurement to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader that containes the Session ID</param>
        /// <param name="label">The label of the message</param>
        /// <param name="val">The value</param>
        /// <param name="unit">The unit the measurement is captured in</param>
        public static void SendMeasurement(MsgHeader header, string label, double val, SingleMeasMsg.UnitTypes unit)
        {
            // A single measurement carries no payload, so it is sent as one XML message.
            try
            {
                MiralioMessage miralioMeasMsg = new MiralioMessage(header, new SingleMeasMsg(label, val, unit));
                AddToMessageQueue(miralioMeasMsg, null);
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }

        }


        /// <summary>
        /// Sends a list of measurements to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader that contains the Session ID </param>
        /// <param name="measurements">The ArrayList of measurement objects. This list needs to contains the measurements as Dictionary objects where the datatype of each field should be defined as follows:
        /// Label - string
        /// Value - double
        /// Unit  - int
        /// UnitVal - double
        /// Normalized - bool
        /// ShowLabel - bool
        /// Delimiter - string
        /// </param>
        public static void SendMeasurements(MsgHeader header, ArrayList measurements)
        {
            try
            {
                // A null list throws InvalidMessageStateException; an empty list is still sent.
                if (measurements != null)
                {
                    SendMeasurementsMsg sendMeasurementsMsg = new SendMeasurementsMsg(measurements);
                    MiralioMessage miralioMsg = new MiralioMessage(header, sendMeasurementsMsg);

                    // The 2000 ms watchdog starts before queuing, so the time the message waits in
                    // messageQueue counts against it.
                    sendBytesTimer.Enabled = true;
                    sendBytesTimer.Start();

                    // The measurements go twice: the message wraps sendMeasurementsMsg, and its
                    // MeasXML bytes are queued as the payload that follows "send bytes".
                    AddToMessageQueue(miralioMsg, sendMeasurementsMsg.MeasXML);
                }
                else throw new InvalidMessageStateException("SendMeasurements: null measurements detected");
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
            catch (InvalidMessageStateException i)
            {
                throw i;
            }
        }


        /// <summary>
        /// Sends the keyboard shortcuts to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader containing thes Session ID </param>
        /// <param name="keyboardShortcutsXML">The XML encoded string containing the keyboard shortcuts.
        /// The format is:
        /// &lt;Struct1&gt;
        ///      &lt;Struct1 SocName="Actions" Text="Harvest Measures" Shortcut="CTRL+SHIFT+H"
        ///       Action="HarvestMeasures" Icon="bitmaps/HarvestMeasures.ico" Image="bitmaps/MarkObject.png"/&gt;
        ///      &lt;Struct1 SocName="Views" Text="Window/Level" Shortcut="CTRL+W" Action="ToggleWindowLevel"
        ///        Icon="bitmaps/windowlevel.ico"/&gt;
        /// &lt;/Struct1&gt;
        /// </param>
        public static void SendKeyboardShortcuts(string keyboardShortcutsXML)
        {
            // The message is built from the shortcut XML string alone, with no session header, and
            // is sent without a payload.
            MiralioMessage miralioMsg = new MiralioMessage(keyboardShortcutsXML);
            try
            {
                AddToMessageQueue(miralioMsg, null);
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
        }



        /// <summary>
        /// Sends a no file OpenStudy message to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader containing the Session ID</param>
        public static void SendOpenStudyMessage(MsgHeader header)
        {
            try
            {
                // The parameterless OpenStudyMsg carries no length, so no payload is queued and no
                // watchdog is started.
                MiralioMessage miralioMsg = new MiralioMessage(header, new OpenStudyMsg());
                AddToMessageQueue(miralioMsg, null);
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends an open study message with the specified files to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader containing the Session ID</param>
        /// <param name="filePaths">ArrayList containing the string complete paths to SR or DICOM files</param>
        public static void SendOpenStudyMessage(MsgHeader header, ArrayList filePaths)
        {
            // Same as the three-argument form with no metadata.
            SendOpenStudyMessage(header, filePaths, null);
        }

        /// <summary>
        /// Picks at most one study file, reads it fully into memory and queues it as the payload of
        /// an OpenStudyMsg carrying its length and the metadata; without a usable file it falls
        /// back to a metadata-only or an empty open-study message.
        /// </summary>
        public static void SendOpenStudyMessage(MsgHeader header, ArrayList filePaths, string metaData)
        {
            try
            {
                // A null or empty list goes straight to the metadata or empty fallback at the end.
                if (filePaths != null && filePaths.Count > 0)
                {
                    string pathToSend = null;
                    int largestSize = 0;
                    int numValidPaths = 0;
                    if (log.IsDebugEnabled) log.Debug("SendOpenStudyMessage SR files passed: " + filePaths.Count);
                    // We allow only one file to be loaded, so if
                    // more than one we need to find the biggest file and remove the rest
                    // if there are any html files passed as well we'll ignore this since
                    // they will just be kep in a different vector
                    if (filePaths.Count > 1)
                    {
                        // Each path is opened twice in this loop, once for the length and once in
                        // IsTextReportSR; a missing file makes OpenRead throw
                        // FileNotFoundException, which this method does not catch.
                        foreach (string path in filePaths)
                        {
                            FileInfo info = new FileInfo(path);
                            int fileSize;
                            using (System.IO.FileStream fs = info.OpenRead())
                            {
                                // The cast to int wraps around for files of 2 GB or more.
                                fileSize = (int)fs.Length;
                            }
                            // if we find an html file we don't need to do anything
                            if (IsTextReportSR(path))
                            {
                                // do nothing - keep the file
                            }
                            // otherwise keep track of the largest file
                            else
                            {
                                // Example: A is non-text at 100 bytes, B is a text SR at 500
                                // bytes, C is non-text at 300 bytes. B is skipped, A is taken
                                // first, and C replaces it, so C is sent. When two files have the
                                // same size, the earlier one is kept.
                                if (numValidPaths > 0)
                                {
                                    if (fileSize > largestSize)
                                    {
                                        largestSize = fileSize;
                                        pathToSend = path;
                                    }
                                }
                                else
                                {
                                    largestSize = fileSize;
                                    pathToSend = path;
                                }
                                // Only non-text files are counted; if every path is a text SR,
                                // pathToSend stays null and the metadata or empty fallback runs.
                                numValidPaths++;
                            }
                        }
                    }
                    else pathToSend = filePaths[0].ToString();

                    // With exactly one path, that file is sent as is, without the text-SR test.
                    if (pathToSend != null)
                    {
                        // get byte array from file
                        FileInfo finfo = new FileInfo(pathToSend);
                        int lengthInBytes;
                        byte[] bytes;
                        using (FileStream fs = finfo.OpenRead())
                        {
                            // The stream length is used both as the announced size in OpenStudyMsg
                            // and as the size of the buffer.
                            lengthInBytes = (int)fs.Length;
                            bytes = new byte[lengthInBytes];
                            int read = fs.Read(bytes, 0, lengthInBytes);
                        }
                        // The announced length comes from the file's length, not from the count
                        // fs.Read returned.
                        OpenStudyMsg openStudyMsg = new OpenStudyMsg(lengthInBytes, metaData);

                        // create miralioMessage
                        MiralioMessage miralioMsg = new MiralioMessage(header, openStudyMsg);
                        // A zero-length file starts no watchdog, but an empty array is still
                        // queued as a payload.
                        if (lengthInBytes  > 0)
                        {
                            sendBytesTimer.Enabled = true;
                            sendBytesTimer.Start();
                        }
                        
                        // bytes is always a new array at this point, so the exception branch is
                        // never reached from this path.
                        if (bytes != null) AddToMessageQueue(miralioMsg, bytes);
                        else
                        {
                            throw new InvalidMessageStateException("SendOpenStudyMessage received a null byte array from path: " + pathToSend);
                        }
                    }
                    else
                    {
                        // When no file qualified, non-empty metadata is sent with a zero length
                        // and no payload; otherwise the plain empty open-study message is sent.
                        if (metaData != null && metaData.Length > 0)
                        {
                            OpenStudyMsg openStudyMsg = new OpenStudyMsg(0, metaData);
                            MiralioMessage miralioMsg = new MiralioMessage(header, openStudyMsg);
                            AddToMessageQueue(miralioMsg, null);
                        }
                        else
                        {
                            SendOpenStudyMessage(header);
                        }
                    }
                }
                else
                {
                    // Same fallback as above, for a null or empty path list.
                    if (metaData != null && metaData.Length > 0)
                    {
                        OpenStudyMsg openStudyMsg = new OpenStudyMsg(0, metaData);
                        MiralioMessage miralioMsg = new MiralioMessage(header, openStudyMsg);
                        AddToMessageQueue(miralioMsg, null);
                    }
                    else
                    {
                        SendOpenStudyMessage(header);
                    }
                }

            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
            catch (InvalidMessageStateException i)
            {
                throw i;
            }
        }

        /// <summary>
        ///  Opens an SR file and determines if it is a "text" SR - defined as not being based on templates
        /// </summary>
        /// <param name="filePath">The absolute path of the file to test</param>
        /// <returns> true if the file is a text SR, false otherwise</returns>
        private static bool IsTextReportSR(string filePath)
        {
            // Reads the whole file as text and reports true if it contains the identifier string
            // below; the file's structure is not parsed.
            if (log.IsDebugEnabled) log.Debug("ISTextReportSR called path: " + filePath);
            // Text SR (not template based) VR is 'UN'  - This means the type of dicom header is implicit VR little endian and series descrip tag is the VR
            try
            {
                // StreamReader decodes as UTF-8 by default, and a binary file with invalid
                // sequences still yields a string for the substring test.
                StreamReader sr = new StreamReader(filePath);
                string fileData = sr.ReadToEnd();
                sr.Close();
                // Matching is a plain substring search over the whole file, so the identifier
                // string anywhere in it counts.
                if (fileData.Contains("1.2.840.10008.5.1.4.1.1.88.11"))
                {
                    if (log.IsDebugEnabled) log.Debug("Text SR Found");
                    return true;
                }
                else
                {
                    if (log.IsDebugEnabled) log.Debug("SR is NOT a text SR");
                    return false;
                }
            } 
            catch (Exception e)
            {
                log.Error("Error Opening SR File: " + filePath, e);
            }
            // Reached only after a caught read error: the file is logged and treated as text, so
            // the largest-file pick in SendOpenStudyMessage skips it.
            return true;
        }

        /// <summary>
        /// Sends an image file to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader containing the Session ID</param>
        /// <param name="image">The image to send</param>
        public static void SendImageMessage(MsgHeader header, System.Drawing.Image image)
        {

            try
            {
                // A null image throws InvalidMessageStateException before anything is queued.
                if (image != null)
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    // Always re-encoded as JPEG whatever the source format, and the announced
                    // length is that of the encoded buffer.
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    byte[] imageBuf = ms.ToArray();
                    // create image message and header
                    ImageMsg imagemsg = new ImageMsg(ImageMsg.ImageType.JPG, imageBuf.Length);
                    MiralioMessage miralioMsg = new MiralioMessage(header, imagemsg);

                    // Watchdog first, then queuing, the same order as SendMeasurements.
                    sendBytesTimer.Enabled = true;
                    sendBytesTimer.Start();

                    // The MemoryStream is not disposed; ToArray copies its contents, so the buffer
                    // stays valid.
                    AddToMessageQueue(miralioMsg, imageBuf);
                }
                else throw new InvalidMessageStateException("SendImageMessage: Image is null");
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
            catch (InvalidMessageStateException i)
            {
                throw i;
            }

        }

        /// <summary>
        /// Called when PowerScribe responds to the send bytes message -- framing miralioMessage commands.
        /// </summary>
        private static void SendBytesToProxy()
        {
            // Handler for "send bytes": it writes the oldest payload, and does nothing when no
            // payload is waiting.
            if (bytesToSend.Count > 0)
            {
                // Disarms the 2000 ms watchdog, because the proxy has asked for bytes.
                sendBytesTimer.Enabled = false;
                ArrayList syncBytesToSend = ArrayList.Synchronized(bytesToSend);
                // Set before Send, so ProcessMessageQueue stops sending further headers before the
                // payload goes out.
                sendingBytes = true;
                byte[] bytes = (byte[])syncBytesToSend[0];
                int i = socketConnection.Send(bytes);
                // Starts the 5000 ms wait for "bytes received"; ReceiveMessage disables it when
                // the acknowledgement arrives.
                timeoutTimer.Enabled = true;
                timeoutTimer.Start();
                // The payload is dequeued as soon as it is written, so a later timeout handler
                // removes the next payload, not this one.
                syncBytesToSend.RemoveAt(0);
            }
        }

        /// <summary>
        /// Sends a command to PowerScribe.
        /// </summary>
        /// <param name="header">The MsgHeader containing the Session ID</param>
        /// <param name="commandType">The specific command to send</param>
        public static void SendCommandMessage(MsgHeader header, CommandMsg.CommandTypes commandType)
        {
            try
            {

                // Only these ten command types are sent; any other type is ignored without an
                // error.
                if (commandType == CommandMsg.CommandTypes.VIEWING_STUDY || commandType == CommandMsg.CommandTypes.CLOSED_STUDY || commandType == CommandMsg.CommandTypes.CLOSING_STUDY
                 || commandType == CommandMsg.CommandTypes.LOCK || commandType == CommandMsg.CommandTypes.UNLOCK
                 || commandType == CommandMsg.CommandTypes.EXIT || commandType == CommandMsg.CommandTypes.MINIMIZE
                 || commandType == CommandMsg.CommandTypes.MAXIMIZE || commandType == CommandMsg.CommandTypes.FOCUS_ON_WEBCLIENT
                 || commandType == CommandMsg.CommandTypes.LOGIN )
                {
                    MiralioMessage miralioMsg = new MiralioMessage(header, new CommandMsg(commandType));
                    AddToMessageQueue(miralioMsg, null);
                }
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Classifies each chunk from the receive thread: the "send bytes" or "bytes received"
        /// control strings, a complete XML message, or raw bytes for the report currently being
        /// collected.
        /// </summary>
        private static void ReceiveMessage(int bytesRead, byte[] inBytes)
        {
            try
            {
                // Decodes the whole buffer rather than the first bytesRead bytes, so the trailing
                // zero bytes of the 5024-byte array are part of msgStr.
                string msgStr = System.Text.Encoding.UTF8.GetString(inBytes);
                // Control strings are found by substring, so one chunk carrying both a control
                // string and XML takes only the first matching branch.
                if (msgStr.Contains("send bytes"))
                {
                    if (log.IsDebugEnabled) log.Debug("SEND BYTES Message received from proxy");
                    // Runs SendBytesToProxy on the receive thread; if nothing is subscribed, the
                    // NullReferenceException is swallowed by the catch at the end.
                    proxReadyEvent();
                }
                else if (msgStr.Contains("bytes received"))
                {
                    if (log.IsDebugEnabled) log.Debug("BYTES RECEIVED message received from proxy");
                    // Acknowledgement of our payload: stopping the 5000 ms timer keeps
                    // SendTimeoutHandler from firing, and clearing the flag reopens the outgoing
                    // queue.
                    timeoutTimer.Enabled = false;
                    sendingBytes = false;
                } // if we contain and xml message 
                else if (msgStr.Contains("<Message") && msgStr.Contains("</Message>"))
                {
                    // A chunk counts as XML only when both the opening and closing Message tags
                    // are present, so an XML message split across two reads falls through to the
                    // raw-bytes branch.
                    MiralioMessage miralioMessage = new MiralioMessage(msgStr);
                    if (log.IsDebugEnabled) log.Debug("MESSAGE RECEIVED: " + miralioMessage.ToXML());
                    if (miralioMessage.EnBody is OpenStudyMsg)
                    {
                        // Each dispatch below invokes its field directly, so a type with no
                        // subscriber ends in the swallowed NullReferenceException and that message
                        // is dropped.
                        openStudyReceivedEvent(miralioMessage);
                    } // if the open study has bytes coming with it
                    // all miralio messages besides report get sent with bytes
                    else if (miralioMessage.EnBody is CommandMsg)
                    {
                        // Four command types have their own routes (FOCUS_ON_WEBCLIENT is handled
                        // locally, not by a subscriber), and every other command type goes to
                        // navCommandReceivedEvent.
                        if (((CommandMsg)miralioMessage.EnBody).CmdType == CommandMsg.CommandTypes.CLOSED_STUDY)
                            closedStudyReceivedEvent(miralioMessage);
                        else if (((CommandMsg)miralioMessage.EnBody).CmdType == CommandMsg.CommandTypes.CLOSING_STUDY)
                            closingStudyReceivedEvent(miralioMessage);
                        else if (((CommandMsg)miralioMessage.EnBody).CmdType == CommandMsg.CommandTypes.GET_KEYBOARD_SHORTCUTS)
                            getKeyboardShortcutsReceivedEvent(miralioMessage);
                        else if (((CommandMsg)miralioMessage.EnBody).CmdType == CommandMsg.CommandTypes.FOCUS_ON_WEBCLIENT)
                            FocusOnWebclient();
                        else navCommandReceivedEvent(miralioMessage);
                    }
                    else if (miralioMessage.EnBody is ClientStatusMsg)
                    {
                        clientStatusReceivedEvent(miralioMessage);
                    }
                    else if (miralioMessage.EnBody is RequestMeasurementsMsg)
                    {
                        measRequestReceivedEvent(miralioMessage);
                    }
                    else if (miralioMessage.EnBody is ReportSizeMsg)
                    {
                        if (log.IsDebugEnabled) log.Debug("ReportSize message received");
                        // Announces an incoming report: a DataElement is queued with the announced
                        // size, and "send bytes" asks the proxy to start streaming.
                        ReportSizeMsg sizeMsg = miralioMessage.EnBody as ReportSizeMsg;
                        DataElement dataElement = new DataElement(sizeMsg.RepSize, msgStr,
                            DataElement.DataTypes.REPORT);
                        dataArray.Add(dataElement);
                        // The proxy is asked for bytes each time a size announcement arrives, even
                        // while an earlier element is still being filled.
                        SendBytesMessage();
                    }

                    else if (miralioMessage.EnBody is SendReportMsg)
                    {
                        // If a report element was pending, it is dropped, the counters are reset
                        // and receipt is acknowledged, because the report arrived whole as XML.
                        if (dataArray.Count > 0)
                        {
                            received = 0;
                            position = 0;
                            dataArray.RemoveAt(0);
                            SendReceivedBytesMessage();
                        }
                        if (log.IsDebugEnabled) log.Debug("Sending ReportDataReceivedEvent with message: " + miralioMessage.ToString());
                        // Raised even when no element was pending, so a SendReportMsg with no size
                        // announcement before it still reaches subscribers.
                        reportDataReceivedEvent(miralioMessage);
                        // If more sizes were announced, the next report is requested right away.
                        if (dataArray.Count > 0) SendBytesMessage();

                    }
                }
                else
                {

                    // Raw bytes arriving with no announced report are dropped without a log entry.
                    if (dataArray.Count > 0)
                    {
                        // Uses bytesRead, not the array length, so only the bytes actually
                        // received are counted and copied.
                        int amountRead = bytesRead;
                        received += amountRead;
                        DataElement dataElement = (DataElement)dataArray[0];

                        // Example: expSize 1000, position 800, a 300-byte chunk gives 1100, which
                        // is over 1000; the error is logged, and the counters and every pending
                        // element are discarded.
                        if (position + amountRead > dataElement.expSize)
                        {
                            log.Error("Length Exceeded! Exp: " + dataElement.expSize + " rec: " + (position+amountRead));
                            position = 0;
                            received = 0;
                            dataArray.Clear();
                            return;
                        }

                        ((DataElement)dataArray[0]).AddToDataArray(inBytes, position, amountRead);

                        // Example: expSize 10 and chunks of 4 then 6. After the first chunk
                        // received and position are 4; after the second received reaches 10, so
                        // the report is complete, received is reset, and position follows it back
                        // to 0.
                        if (received >= ((DataElement)dataArray[0]).expSize)
                        {
                            received = 0;
                            if (((DataElement)dataArray[0]).dtype == DataElement.DataTypes.REPORT)
                            {
                                // The collected bytes are turned into text and parsed as a whole
                                // MiralioMessage, which is then acknowledged, dequeued and raised.
                                MiralioMessage miralioMessage = new MiralioMessage(((DataElement)dataArray[0])
                                      .ConvertDataToString());
                                SendReceivedBytesMessage();
                                dataArray.RemoveAt(0);
                                if (log.IsDebugEnabled) log.Debug("Sending ReportDataReceivedEvent with message: " + miralioMessage.ToString());
                                reportDataReceivedEvent(miralioMessage);
                                if (dataArray.Count > 0) SendBytesMessage();
                            }
                        }

                        // Keeps position equal to received, so the next chunk is appended right
                        // after the bytes already stored.
                        position = received;
                    }

                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException e)
            {
                log.Error("Socket Exception occurred", e);
            }
            catch (NullReferenceException)
            {

            }

        }

        /// <summary>
        /// Sends the fixed control string below on its own, reconnecting first if needed;
        /// SocketExceptions are logged and not rethrown.
        /// </summary>
        public static void OpenWebClient()
        {
            try
            {
                if (!socketConnection.Connected)
                {
                    ConnectSocket();
                }

                // A raw string, not XML, so it bypasses messageQueue and goes out at once, even
                // while a payload is waiting for confirmation.
                string name = "Open EC Web Client";
                byte[] byteData = encoding.GetBytes(name);
                socketConnection.Send(byteData);
            }
            catch (SocketException e)
            {
                log.Error("Socket Exception occurred", e);
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }

        }
        

        /// <summary>
        /// Sends a login message to PowerScribe.
        /// </summary>
        /// <param name="username">The name to login with</param>
        public static void Login(string username)
        {
            // The user name is written to the debug log unescaped.
            if(log.IsDebugEnabled) log.Debug("Login(" + username + ") called.");
            try
            {
                if (!socketConnection.Connected)
                {
                    ConnectSocket();
                }

                // SecurityElement.Escape replaces the XML special characters, so a name such as
                // a"b is sent as username="a&quot;b".
                string loginCommand = String.Format("<Login username=\"{0}\" />", System.Security.SecurityElement.Escape(username));
                byte[] byteData = encoding.GetBytes(loginCommand);
                socketConnection.Send(byteData);
            }
            catch (SocketException e)
            {
                log.Error("Socket Exception occurred", e);
            }
            catch (ProxyServerUnresponsiveException e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Returns false. Please use the ClientStatusReceivedEvent to find out the client status
        /// </summary>
        /// <returns>always returns false.</returns>
        [Obsolete("The method always returns false, use the ClientStatusReceivedEvent instead")]
        public static bool IsReporterAvailable()
        {
            // Fixed result; client status is available only through ClientStatusReceivedEvent.
            bool result = false; ;
            return result;
        }

        /// <summary>
        /// Brings to the front the first process whose main window title contains the string below;
        /// it runs for both a FOCUS_ON_WEBCLIENT command from the proxy and a direct call.
        /// </summary>
        public static void FocusOnWebclient()
        {
            try
            {
                // Process.GetProcesses lists every process, and processes without a main window
                // have an empty title, so they never match.
                Process[] processes = Process.GetProcesses();
                foreach (Process proc in processes)
                {
                    // A match returns at once and skips the event; if no process matches or an
                    // exception is caught, focusOnWebclientReceivedEvent is raised instead, and a
                    // null event throws to the caller.
                    if (proc.MainWindowTitle.Contains("MiralioMD"))
                    {
                        SetForegroundWindow(proc.MainWindowHandle);
                        return;
                    }
                }
            } catch (Exception e)
            {
                log.Error("Exception bringing webclient to foreground.", e);
            }
            // this way if we have bugs that hose things 
            // the webclient will still come to the foreground in some way
            focusOnWebclientReceivedEvent();
        }

    }
}
