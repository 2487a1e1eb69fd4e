/*
 * Runs a DICOM acceptor that listens on TCP ports, with one background thread for each security
 * level, and builds a fresh AcceptorACSE for every incoming connection using the services chosen
 * at construction. Start launches listener threads for the Unsecure and Limited levels. Each
 * thread polls its TcpListener until Stop sets the shared stopEvent. Each accepted socket is
 * wrapped in ScpClient and stored as the ACSE's Tag; on the Limited level it is also wrapped in an
 * SslStream that must authenticate within five seconds. Association life-cycle events and service
 * callbacks are forwarded to subscriber delegate lists, which are changed with compare-and-swap
 * loops. The define makes the Trace.WriteLine calls in this file compile in whatever the build
 * settings are.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Verification;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.Dicom.Properties;

///<summary>
///Class for MR80 DICOM server.
///Allows optional storage classes to be supported by the server (specified at construction time).
///Always supports verification.
///</summary>
internal class ScpServer
{
	/// <summary>
	/// A TcpClient built around a socket that the listener has already accepted, so the server can
	/// set buffer sizes, get a stream and read the peer address from one object.
	/// </summary>
	public class ScpClient : TcpClient
	{
		/// <summary>
		/// Null until the first RemoteIpAddress call, then holds the peer address as text.
		/// </summary>
		private string remoteIpAddress;

		public ScpClient(Socket sock)
			: base()
		{
			// Assigning Client makes the accepted socket the client's underlying socket, so
			// GetStream and the buffer-size setters act on the live connection.
			Client = sock;
		}

		/// <summary>
		/// Reads the peer address from the socket only on the first call and returns the cached
		/// text afterwards. ListenerThread calls it right after accepting, so later callers such as
		/// the close and abort handlers get the stored value.
		/// </summary>
		public string RemoteIpAddress()
		{
			if (remoteIpAddress == null)
			{
				// The cast assumes the socket's remote endpoint is an IPEndPoint, which holds for
				// a TCP socket accepted by TcpListener.
				IPAddress ip = ((IPEndPoint)Client.RemoteEndPoint).Address;
				remoteIpAddress = ip.ToString();
			}
			return remoteIpAddress;
		}
	}

	/// <summary>
	/// Builds the transfer syntax list once per process, before the first ScpServer is used; every
	/// instance and connection shares it. For example, if only AcceptJpeg2000 is set, the list ends
	/// up as Implicit VR Little Endian, JPEG 2000, JPEG 2000 Lossless.
	/// </summary>
	static ScpServer()
	{
		AcceptedTransferSyntaxes = new List<TransferSyntax>();
		SharedAssociations = new ArrayList();

		// Build a list of supported transfer syntaxes
		AcceptedTransferSyntaxes.Clear();

		// Explicit VR Little Endian is optional and, when enabled, is placed ahead of the implicit
		// syntax.
		if (AppSettings.AcceptExplicitLittleEndian)
		{
			AcceptedTransferSyntaxes.Add(WellKnownTSNs.ExplicitVrLittleEndian);
		}

		// Implicit VR Little Endian is added unconditionally, so the list is never empty whatever
		// the settings say.
		AcceptedTransferSyntaxes.Add(WellKnownTSNs.ImplicitVrLittleEndian);

		if (AppSettings.AcceptJpeg2000)
		{
			AcceptedTransferSyntaxes.Add(WellKnownTSNs.JPEG2000);
			AcceptedTransferSyntaxes.Add(WellKnownTSNs.JPEG2000Lossless);
		}

		// AcceptCompressedTSNs implies JPEG. The flag is written back into AppSettings, so other
		// code reading AcceptJpeg afterwards also sees true.
		if (AppSettings.AcceptCompressedTSNs)
		{
			AppSettings.AcceptJpeg = true;
		}

		// Checked after the line above so that the implied value takes effect here.
		if (AppSettings.AcceptJpeg)
		{
			AcceptedTransferSyntaxes.Add(WellKnownTSNs.Jpeg_1);
		}
	}

	/// <summary>
	/// Compared against activeAssociations.Count in ListenerThread. With this value, the
	/// auto-reject branch is taken only once Int32.MaxValue associations are tracked.
	/// </summary>
	int maxAssociations = Int32.MaxValue;
	/// <summary>
	/// Holds the AcceptorACSE of each accepted connection. The listener threads add to it, and
	/// OnAssociationClosed removes from it.
	/// </summary>
	private ArrayList activeAssociations = new ArrayList();
	/// <summary>
	/// Shared by both listener threads. While it is unsignalled, its timed WaitOne also serves as
	/// the poll delay; setting it ends both loops.
	/// </summary>
	ManualResetEvent stopEvent = new ManualResetEvent(false);

	/// <summary>
	/// Bit flags tested in ListenerThread to decide which services are offered on each new
	/// connection. Verification is offered regardless of these flags.
	/// </summary>
	DicomSCPManager.Services services;
	/// <summary>
	/// Kept so that Stop can Join the thread after signalling stopEvent.
	/// </summary>
	Thread unsecureListenerThread;
	Thread limitedListenerThread;

	/// <summary>
	/// These callback delegates are bound to this instance's On* forwarding methods and handed to
	/// every service object. They are created once in the constructor and reused for each
	/// connection.
	/// </summary>
	DicomSCPManager.StorageNotificationHandler storageCallback;
	DicomSCPManager.StorageCommitmentNotificationHandler storageCommitmentCallback;
	DicomSCPManager.StorageCommitResultsNotificationHandler commitResultsCallback;
	DicomSCPManager.FindEventHandler findCallback;
	DicomSCPManager.LookupAEEventHandler lookupAECallback;
	DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedAsnCallback;
	DicomSCPManager.MoveEventHandler moveCallback;
	DicomSCPManager.MoveFileEventHandler moveFileCallback;
	DicomSCPManager.MoveEndedEventHandler moveEndedCallback;

	#region Constructors Destructor
	/// <summary>
	/// Only stores configuration and prepares callbacks; no socket is opened until Start.
	/// </summary>
	public ScpServer(DicomSCPManager.Services services, string aeTitle, int unsecurePort, int limitedPort, int securePort, string workingDirectory)
	{
		this.services = services;
		this.aeTitle = aeTitle;
		this.unsecurePort = unsecurePort;
		this.limitedPort = limitedPort;
		this.securePort = securePort;
		// workingDir is static, so with several servers, GetWorkingDirectory returns the directory
		// of the most recently constructed one.
		ScpServer.workingDir = workingDirectory;

		// Binding the forwarders here means a subscriber added later through Add*Handler still
		// receives events from services built before it subscribed.
		this.storageCallback = new DicomSCPManager.StorageNotificationHandler(this.OnStorage);
		this.storageCommitmentCallback = new DicomSCPManager.StorageCommitmentNotificationHandler(this.OnStorageCommitment);
		this.commitResultsCallback = new DicomSCPManager.StorageCommitResultsNotificationHandler(this.OnCommitResults);
		this.findCallback = new DicomSCPManager.FindEventHandler(this.OnFind);
		this.lookupAECallback = new DicomSCPManager.LookupAEEventHandler(this.OnLookupAE);
		this.unsupportedAsnCallback = new DicomSCPManager.UnsupportedASNEncounteredHandler(this.OnUnsupportedAsn);
		this.moveCallback = new DicomSCPManager.MoveEventHandler(this.OnMove);
		this.moveFileCallback = new DicomSCPManager.MoveFileEventHandler(this.OnMoveFile);
		this.moveEndedCallback = new DicomSCPManager.MoveEndedEventHandler(this.OnMoveEnded);
	}

	#endregion

	/// <summary>
	/// Replaces the whole content of the static SharedAssociations list while holding a lock on
	/// that list. Other code touching the list should lock the same object to see a consistent set.
	/// </summary>
	static public void SetAssociations(ArrayList s)
	{
		lock (SharedAssociations)
		{
			SharedAssociations.Clear();
			// AddRange copies the element references, so later changes to the caller's list s are
			// not reflected here.
			SharedAssociations.AddRange(s);
		}
	}

	static string workingDir;
	string aeTitle;
	/// <summary>
	/// These defaults are replaced by the constructor's arguments.
	/// </summary>
	int unsecurePort = 104;
	int limitedPort = 2763;
	int securePort = 2762;
	/// <summary>
	/// Static accessor, so it reads whichever directory the last constructor stored.
	/// </summary>
	public static string GetWorkingDirectory()
	{
		return ScpServer.workingDir;
	}

	public string GetAeTitle()
	{
		return aeTitle;
	}

	public int GetUnsecurePort()
	{
		return unsecurePort;
	}

	public int GetLimitedPort()
	{
		return limitedPort;
	}

	public int GetSecurePort()
	{
		return securePort;
	}

	/// <summary>
	/// Creates new thread objects on every call. Only the Unsecure and Limited levels get a thread;
	/// securePort is stored, but no listener is started for it here. Stop must not run before
	/// Start, since it joins these fields.
	/// </summary>
	public void Start()
	{
		unsecureListenerThread = new Thread(new ParameterizedThreadStart(this.ListenerThread));
		limitedListenerThread = new Thread(new ParameterizedThreadStart(this.ListenerThread));

		// Resets the event before the threads start, so a previous Stop does not make the new
		// loops exit on their first wait.
		stopEvent.Reset();

		// Background threads do not keep the process alive if Stop is never called.
		unsecureListenerThread.IsBackground = true;
		// The level travels as the thread argument; ListenerThread casts it back to pick the port
		// and whether to use SSL.
		unsecureListenerThread.Start(ConnectionSecurityLevel.Unsecure);

		limitedListenerThread.IsBackground = true;
		limitedListenerThread.Start(ConnectionSecurityLevel.Limited);
	}

	public void Stop()
	{
		// Stop listener thread and exit
		// Note: connections being handled by worker thread are unaffected
		//
		// Currently stops ALL connection types
		this.stopEvent.Set();

		// Wait for thead to exit
		this.unsecureListenerThread.Join();
		// Join returns once each loop finishes its current pass and sees the event. That pass may
		// include an SSL handshake of up to five seconds.
		this.limitedListenerThread.Join();
	}

	#region Service and listener thread events

	/// <summary>
	/// Invoked on a listener thread with the server as sender whenever a pass of the listener loop
	/// throws.
	/// </summary>
	public delegate void ServerExceptionHandler(object sender, Exception ex);

	/// <summary>
	/// The ref abort flag lets a subscriber veto. Only the association-request and
	/// association-established paths act on it; the closed, aborting and protocol-violation paths
	/// ignore it.
	/// </summary>
	public delegate void PeerValidationHandler(string peerAE, string peerIP, string details, int numImagesReceived, ref bool abort);

	/// <summary>
	/// Multicast list, null when there are no subscribers. ListenerThread checks it for null before
	/// invoking it.
	/// </summary>
	ServerExceptionHandler exceptionHandlers;

	/// <summary>
	/// Adds a subscriber without a lock. It combines onto a snapshot and swaps in the result only
	/// if the field still holds that snapshot. If another thread changed the field meanwhile,
	/// CompareExchange returns the newer list, and the loop retries against it.
	/// </summary>
	public void AddExceptionHandler(ServerExceptionHandler value)
	{
		ServerExceptionHandler dlg;
		ServerExceptionHandler dlg_orig = this.exceptionHandlers;
		do
		{
			dlg = dlg_orig;
			ServerExceptionHandler dlg_new = (ServerExceptionHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<ServerExceptionHandler>(ref this.exceptionHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Same swap loop as the add method. Delegate.Remove drops the last matching entry, returns the
	/// list unchanged if the handler is absent, and yields null when the final subscriber is
	/// removed.
	/// </summary>
	public void RemoveExceptionHandler(ServerExceptionHandler value)
	{
		ServerExceptionHandler dlg;
		ServerExceptionHandler dlg_orig = this.exceptionHandlers;
		do
		{
			dlg = dlg_orig;
			ServerExceptionHandler dlg_new = (ServerExceptionHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<ServerExceptionHandler>(ref this.exceptionHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Invoked from OnAssociationEstablished; setting abort makes the server abort the
	/// just-established association.
	/// </summary>
	PeerValidationHandler associationAcceptedHandlers;

	/// <summary>
	/// Same compare-and-swap pattern as AddExceptionHandler.
	/// </summary>
	public void AddAssociationAcceptedHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationAcceptedHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationAcceptedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveAssociationAcceptedHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationAcceptedHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationAcceptedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Invoked from OnAssociationClosed with the number of images stored on the association.
	/// </summary>
	PeerValidationHandler associationClosedHandlers;

	public void AddAssociationClosedHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationClosedHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationClosedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveAssociationClosedHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationClosedHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationClosedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Invoked from OnAborting; the details text carries the abort source and reason.
	/// </summary>
	PeerValidationHandler abortingHandlers;

	public void AddAbortingHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.abortingHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.abortingHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveAbortingHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.abortingHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.abortingHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Invoked from OnProtocolViolation; the details text carries the violation details and the
	/// cause message.
	/// </summary>
	PeerValidationHandler protocolViolationHandlers;

	public void AddProtocolViolationHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.protocolViolationHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.protocolViolationHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveProtocolViolationHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.protocolViolationHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.protocolViolationHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Invoked from NegotiateAssociation before any presentation contexts are negotiated; setting
	/// abort rejects the request.
	/// </summary>
	PeerValidationHandler associationRequestHandlers;

	// Lets the subscriber reject an association request from an unsupported AE
	public void AddAssociationRequestHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationRequestHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationRequestHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveAssociationRequestHandler(PeerValidationHandler value)
	{
		PeerValidationHandler dlg;
		PeerValidationHandler dlg_orig = this.associationRequestHandlers;
		do
		{
			dlg = dlg_orig;
			PeerValidationHandler dlg_new = (PeerValidationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<PeerValidationHandler>(ref this.associationRequestHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through storageCallback and OnStorage, and invoked with a null sender.
	/// </summary>
	DicomSCPManager.StorageNotificationHandler storageHandlers;

	public void AddStorageHandler(DicomSCPManager.StorageNotificationHandler value)
	{
		DicomSCPManager.StorageNotificationHandler dlg;
		DicomSCPManager.StorageNotificationHandler dlg_orig = this.storageHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageNotificationHandler dlg_new = (DicomSCPManager.StorageNotificationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageNotificationHandler>(ref this.storageHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveStorageHandler(DicomSCPManager.StorageNotificationHandler value)
	{
		DicomSCPManager.StorageNotificationHandler dlg;
		DicomSCPManager.StorageNotificationHandler dlg_orig = this.storageHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageNotificationHandler dlg_new = (DicomSCPManager.StorageNotificationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageNotificationHandler>(ref this.storageHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through storageCommitmentCallback and OnStorageCommitment.
	/// </summary>
	DicomSCPManager.StorageCommitmentNotificationHandler storageCommitmentHandlers;

	public void AddStorageCommitmentHandler(DicomSCPManager.StorageCommitmentNotificationHandler value)
	{
		DicomSCPManager.StorageCommitmentNotificationHandler dlg;
		DicomSCPManager.StorageCommitmentNotificationHandler dlg_orig = this.storageCommitmentHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageCommitmentNotificationHandler dlg_new = (DicomSCPManager.StorageCommitmentNotificationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageCommitmentNotificationHandler>(ref this.storageCommitmentHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveStorageCommitmentHandler(DicomSCPManager.StorageCommitmentNotificationHandler value)
	{
		DicomSCPManager.StorageCommitmentNotificationHandler dlg;
		DicomSCPManager.StorageCommitmentNotificationHandler dlg_orig = this.storageCommitmentHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageCommitmentNotificationHandler dlg_new = (DicomSCPManager.StorageCommitmentNotificationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageCommitmentNotificationHandler>(ref this.storageCommitmentHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through commitResultsCallback and OnCommitResults, from the storage commitment SCU
	/// service.
	/// </summary>
	DicomSCPManager.StorageCommitResultsNotificationHandler storageCommitResultsHandlers;

	public void AddStorageCommitResultsHandler(DicomSCPManager.StorageCommitResultsNotificationHandler value)
	{
		DicomSCPManager.StorageCommitResultsNotificationHandler dlg;
		DicomSCPManager.StorageCommitResultsNotificationHandler dlg_orig = this.storageCommitResultsHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageCommitResultsNotificationHandler dlg_new = (DicomSCPManager.StorageCommitResultsNotificationHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageCommitResultsNotificationHandler>(ref this.storageCommitResultsHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveStorageCommitResultsHandler(DicomSCPManager.StorageCommitResultsNotificationHandler value)
	{
		DicomSCPManager.StorageCommitResultsNotificationHandler dlg;
		DicomSCPManager.StorageCommitResultsNotificationHandler dlg_orig = this.storageCommitResultsHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.StorageCommitResultsNotificationHandler dlg_new = (DicomSCPManager.StorageCommitResultsNotificationHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.StorageCommitResultsNotificationHandler>(ref this.storageCommitResultsHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through findCallback, which both the find services and the move services receive.
	/// </summary>
	DicomSCPManager.FindEventHandler findHandlers;

	// Event for FIND service
	public void AddFindHandler(DicomSCPManager.FindEventHandler value)
	{
		DicomSCPManager.FindEventHandler dlg;
		DicomSCPManager.FindEventHandler dlg_orig = this.findHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.FindEventHandler dlg_new = (DicomSCPManager.FindEventHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.FindEventHandler>(ref this.findHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveFindHandler(DicomSCPManager.FindEventHandler value)
	{
		DicomSCPManager.FindEventHandler dlg;
		DicomSCPManager.FindEventHandler dlg_orig = this.findHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.FindEventHandler dlg_new = (DicomSCPManager.FindEventHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.FindEventHandler>(ref this.findHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through lookupAECallback, which is given only to the move services.
	/// </summary>
	DicomSCPManager.LookupAEEventHandler lookupAEHandlers;

	// Event for AE lookups
	public void AddLookupAEHandler(DicomSCPManager.LookupAEEventHandler value)
	{
		DicomSCPManager.LookupAEEventHandler dlg;
		DicomSCPManager.LookupAEEventHandler dlg_orig = this.lookupAEHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.LookupAEEventHandler dlg_new = (DicomSCPManager.LookupAEEventHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.LookupAEEventHandler>(ref this.lookupAEHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveLookupAEHandler(DicomSCPManager.LookupAEEventHandler value)
	{
		DicomSCPManager.LookupAEEventHandler dlg;
		DicomSCPManager.LookupAEEventHandler dlg_orig = this.lookupAEHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.LookupAEEventHandler dlg_new = (DicomSCPManager.LookupAEEventHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.LookupAEEventHandler>(ref this.lookupAEHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Reached through unsupportedAsnCallback, which is given only to the move services.
	/// </summary>
	DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedAsnHandlers;

	// Event for if the SCP comes across UIDs it doesn't support
	public void AddUnsupportedAsnHandler(DicomSCPManager.UnsupportedASNEncounteredHandler value)
	{
		DicomSCPManager.UnsupportedASNEncounteredHandler dlg;
		DicomSCPManager.UnsupportedASNEncounteredHandler dlg_orig = this.unsupportedAsnHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.UnsupportedASNEncounteredHandler dlg_new = (DicomSCPManager.UnsupportedASNEncounteredHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.UnsupportedASNEncounteredHandler>(ref this.unsupportedAsnHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveUnsupportedAsnHandler(DicomSCPManager.UnsupportedASNEncounteredHandler value)
	{
		DicomSCPManager.UnsupportedASNEncounteredHandler dlg;
		DicomSCPManager.UnsupportedASNEncounteredHandler dlg_orig = this.unsupportedAsnHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.UnsupportedASNEncounteredHandler dlg_new = (DicomSCPManager.UnsupportedASNEncounteredHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.UnsupportedASNEncounteredHandler>(ref this.unsupportedAsnHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Move notifications arrive through moveCallback from the three move services built in
	/// ListenerThread.
	/// </summary>
	DicomSCPManager.MoveEventHandler moveHandlers;

	public void AddMoveHandler(DicomSCPManager.MoveEventHandler value)
	{
		DicomSCPManager.MoveEventHandler dlg;
		DicomSCPManager.MoveEventHandler dlg_orig = this.moveHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveEventHandler dlg_new = (DicomSCPManager.MoveEventHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveEventHandler>(ref this.moveHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveMoveHandler(DicomSCPManager.MoveEventHandler value)
	{
		DicomSCPManager.MoveEventHandler dlg;
		DicomSCPManager.MoveEventHandler dlg_orig = this.moveHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveEventHandler dlg_new = (DicomSCPManager.MoveEventHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveEventHandler>(ref this.moveHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// Per-file move notifications arrive through moveFileCallback.
	/// </summary>
	DicomSCPManager.MoveFileEventHandler moveFileHandlers;

	public void AddMoveFileHandler(DicomSCPManager.MoveFileEventHandler value)
	{
		DicomSCPManager.MoveFileEventHandler dlg;
		DicomSCPManager.MoveFileEventHandler dlg_orig = this.moveFileHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveFileEventHandler dlg_new = (DicomSCPManager.MoveFileEventHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveFileEventHandler>(ref this.moveFileHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveMoveFileHandler(DicomSCPManager.MoveFileEventHandler value)
	{
		DicomSCPManager.MoveFileEventHandler dlg;
		DicomSCPManager.MoveFileEventHandler dlg_orig = this.moveFileHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveFileEventHandler dlg_new = (DicomSCPManager.MoveFileEventHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveFileEventHandler>(ref this.moveFileHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	/// <summary>
	/// End-of-move notifications with the remaining, completed and failed counts arrive through
	/// moveEndedCallback.
	/// </summary>
	DicomSCPManager.MoveEndedEventHandler moveEndedHandlers;

	public void AddMoveEndedHandler(DicomSCPManager.MoveEndedEventHandler value)
	{
		DicomSCPManager.MoveEndedEventHandler dlg;
		DicomSCPManager.MoveEndedEventHandler dlg_orig = this.moveEndedHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveEndedEventHandler dlg_new = (DicomSCPManager.MoveEndedEventHandler)Delegate.Combine(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveEndedEventHandler>(ref this.moveEndedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	public void RemoveMoveEndedHandler(DicomSCPManager.MoveEndedEventHandler value)
	{
		DicomSCPManager.MoveEndedEventHandler dlg;
		DicomSCPManager.MoveEndedEventHandler dlg_orig = this.moveEndedHandlers;
		do
		{
			dlg = dlg_orig;
			DicomSCPManager.MoveEndedEventHandler dlg_new = (DicomSCPManager.MoveEndedEventHandler)Delegate.Remove(dlg, value);
			dlg_orig = System.Threading.Interlocked.CompareExchange<DicomSCPManager.MoveEndedEventHandler>(ref this.moveEndedHandlers, dlg_new, dlg);
		}
		while (dlg_orig != dlg);
	}

	#endregion

	/// <summary>
	/// Installed as the ACSE negotiator when the association limit is not reached. It first lets
	/// subscribers reject the caller, then delegates to the library's compliant negotiator.
	/// </summary>
	public Pdu NegotiateAssociation(AcceptorACSE acse, AssociateRequestPDU pdu, Negotiables supported, Association pendingAssociation)
	{
		// Parsing the request moves the PDU's read position, so the position is saved first.
		long pos = pdu.Position;

		AssociateRequest ar = new AssociateRequest(pdu);
		// Restoring the position lets the compliant negotiator read the PDU from its start again;
		// without this step it would begin where AssociateRequest stopped reading.
		pdu.Position = pos;

		if (this.associationRequestHandlers != null)
		{
			bool abort = false;

			// AE titles are space-padded fields, so the calling title is trimmed before
			// subscribers compare it. The Tag is always an ScpClient, set in ListenerThread before
			// Associate.
			this.associationRequestHandlers(ar.CallingAETitle.Trim(), ((ScpClient)acse.Tag).RemoteIpAddress(), "", 0, ref abort);

			if (abort)
			{
				// The ACSE is informed of the rejection, and the returned reject PDU is the answer
				// sent to the peer.
				acse.OnAssociationRejected(
					Acse.RejectResult.Permanent,
					Acse.RejectSource.ServiceUser,
					7);

				return new AssociateRejectPDU(
					Acse.RejectResult.Permanent,
					Acse.ServiceUserRejectReason.CallingAeTitleNotRecognized);
			}
		}

		// Read on each request, so a change to ReceiveFromAnyone applies from the next association
		// onward.
		acse.EnforceAETitle = !AppSettings.ReceiveFromAnyone;
		return AcceptorACSE.CompliantAssociationRequestNegotiator(acse, pdu, supported, pendingAssociation);
	}

	#region private implementation

	/// <summary>
	/// Gives subscribers a second chance to refuse the peer once the association is up; a veto here
	/// aborts the association instead of rejecting it.
	/// </summary>
	void OnAssociationEstablished(object sender, Acse.AssociationEstablishedEventArgs e)
	{
		AcceptorACSE acse = (AcceptorACSE)sender;

		if (this.associationAcceptedHandlers != null)
		{
			bool abort = false;

			this.associationAcceptedHandlers(e.AcceptedAssociation.PeerAETitle, ((ScpClient)acse.Tag).RemoteIpAddress(), "", 0, ref abort);

			if (abort)
			{
				acse.Abort(
					Acse.AbortSource.ServiceProvider,
					Acse.AbortReason.ReasonNotSpecified);
			}
		}
	}

	/// <summary>
	/// Sums StoredCount over the StoreRequestHandler services negotiated on the ACSE; other service
	/// types add nothing. For example, handlers that stored 2, 0 and 5 images give 7. A null ACSE
	/// or a null item set gives 0.
	/// </summary>
	int CountStoredImages(AcceptorACSE s)
	{
		int numberOfImages = 0;

		if ((null == s) || (null == s.NegotiableItems))
		{
			return 0;
		}

		foreach (DicomService D in s.NegotiableItems.EnumerateServices())
		{
			StoreRequestHandler pcState = D as StoreRequestHandler;

			if (null != pcState)
			{
				numberOfImages += pcState.StoredCount;
			}
		}

		return numberOfImages;
	}

	/// <summary>
	/// Notifies subscribers first, while the association and Tag can still be read. It then
	/// disposes the ACSE, drops it from activeAssociations and closes the socket.
	/// </summary>
	private void OnAssociationClosed(object sender, EventArgs e)
	{
		if (this.associationClosedHandlers != null)
		{
			bool abort = false;

			// Each value passed to the subscribers falls back to an empty string when the ACSE has
			// no association or no Tag.
			if (null != sender)
			{
				AcceptorACSE s = (AcceptorACSE)sender;

				this.associationClosedHandlers(
					s.Association == null ? "" : s.Association.PeerAETitle,
					s.Tag == null ? "" : ((ScpClient)s.Tag).RemoteIpAddress(),
					"",
					this.CountStoredImages(s),
					ref abort);
			}
			else
			{
				// Without a sender, subscribers still receive the event, with empty values and a
				// zero count.
				this.associationClosedHandlers("", "", "", 0, ref abort);
			}
		}

		if (null != sender)
		{
			AcceptorACSE s = (AcceptorACSE)sender;

			// Disposed before removal; Remove below matches on the same reference, so disposal
			// does not affect the lookup.
			s.Dispose();

			Trace.WriteLine(string.Format(Strings.NRServerAE0001, DateTime.Now.ToShortTimeString()));

			if (null != this.activeAssociations)
			{
				// The count before removal feeds the trace line: before minus after is 1 when the
				// ACSE was tracked and 0 when it was not.
				int before = this.activeAssociations.Count;

				this.activeAssociations.Remove(sender);

				((TcpClient)s.Tag).Close();

				Trace.WriteLine(string.Format(Strings.NRServerAE0002, DateTime.Now.ToShortTimeString(), before - this.activeAssociations.Count));
			}
		}
	}

	/// <summary>
	/// Only reports the abort to subscribers; the abort flag they may set is not read afterwards.
	/// </summary>
	private void OnAborting(object sender, Acse.AcseAbortingEventArgs e)
	{
		AcceptorACSE acse = (AcceptorACSE)sender;

		if (null != this.abortingHandlers)
		{
			bool abort = false;

			// Null checks give empty strings when the abort happens before an association exists
			// or before a Tag is set.
			this.abortingHandlers(
				null != acse.Association ? acse.Association.PeerAETitle : "",
				null != acse.Tag ? ((ScpClient)acse.Tag).RemoteIpAddress() : "",
				string.Format(Strings.NRServerAE0003, e.Source, e.Reason),
				this.CountStoredImages(acse),
				ref abort);
		}
	}

	/// <summary>
	/// Only reports the violation; like OnAborting, it ignores the abort flag.
	/// </summary>
	private void OnProtocolViolation(object sender, Acse.ProtocolViolationEventArgs e)
	{
		AcceptorACSE acse = (AcceptorACSE)sender;

		if (null != this.protocolViolationHandlers)
		{
			bool abort = false;

			// The cause text falls back to "none" when the event carries no exception.
			this.protocolViolationHandlers(
				null != acse.Association ? acse.Association.PeerAETitle : "",
				null != acse.Tag ? ((ScpClient)acse.Tag).RemoteIpAddress() : "",
				string.Format(Strings.NRServerAE0004, e.Details, e.Cause != null ? e.Cause.Message : "none"),
				this.CountStoredImages(acse),
				ref abort);
		}
	}

	/// <summary>
	/// Answers a verification request by reading the first value of the Status element in the
	/// incoming command set and passing it to VerifyResponse.
	/// </summary>
	private void OnVerification(object sender, DicomService.MessageEventArgs e)
	{
		VerificationService vs = (VerificationService)sender;
		ushort status = (ushort)e.message.CommandSet.Get(VrDictionary.Tags.Status).GetValue(0);

		vs.VerifyResponse(status);
	}

	/// <summary>
	/// OnStorage and the methods below relay a service event to the matching subscriber list with a
	/// null sender, dropping the DicomSCPManager argument. If there are no subscribers, the event
	/// is discarded.
	/// </summary>
	private void OnStorage(DicomSCPManager dss, DicomSCPManager.StorageEventArgs e)
	{
		if (null != this.storageHandlers)
		{
			this.storageHandlers(null, e);
		}
	}

	private void OnStorageCommitment(DicomSCPManager dss, DicomSCPManager.StorageCommitmentEventArgs e)
	{
		if (null != this.storageCommitmentHandlers)
		{
			this.storageCommitmentHandlers(null, e);
		}
	}

	private void OnCommitResults(DicomSCPManager dss, DicomSCPManager.StorageCommitResponseEventArgs e)
	{
		if (null != this.storageCommitResultsHandlers)
		{
			this.storageCommitResultsHandlers(null, e);
		}
	}

	private void OnFind(DicomSCPManager dss, DicomSCPManager.FindEventArgs e)
	{
		if (null != this.findHandlers)
		{
			this.findHandlers(null, e);
		}
	}

	private void OnLookupAE(DicomSCPManager dss, DicomSCPManager.AE e)
	{
		if (null != this.lookupAEHandlers)
		{
			this.lookupAEHandlers(null, e);
		}
	}

	private void OnUnsupportedAsn(DicomSCPManager dss, DicomSCPManager.UnsupportedASNEncouteredArgs e)
	{
		if (null != this.unsupportedAsnHandlers)
		{
			this.unsupportedAsnHandlers(null, e);
		}
	}

	private void OnMove(DicomSCPManager dss, DicomSCPManager.AE e)
	{
		if (null != this.moveHandlers)
		{
			this.moveHandlers(null, e);
		}
	}

	private void OnMoveFile(DicomSCPManager dss, DicomSCPManager.MoveFileEventArgs e)
	{
		if (null != this.moveFileHandlers)
		{
			this.moveFileHandlers(null, e);
		}
	}

	/// <summary>
	/// Passes the three move counters through unchanged.
	/// </summary>
	private void OnMoveEnded(DicomSCPManager dss, DicomSCPManager.AE e, int numberRemaining, int numberCompleted, int numberFailed)
	{
		if (null != this.moveEndedHandlers)
		{
			this.moveEndedHandlers(null, e, numberRemaining, numberCompleted, numberFailed);
		}
	}

	#endregion

	// Connection handling specific to security level
	void ListenerThread(object security)
	{
		// The Unsecure port is the starting value, and it stays in use if the level matches none
		// of the cases.
		int port = unsecurePort;

		ConnectionSecurityLevel level = (ConnectionSecurityLevel)security;

		switch (level)
		{
			case ConnectionSecurityLevel.Unsecure:
				port = unsecurePort;
				break;

			case ConnectionSecurityLevel.Limited:
				port = limitedPort;
				break;

			case ConnectionSecurityLevel.Secure:
				port = securePort;
				break;
		}

		// Counts idle polls; the trace line fires on the 101st, which at one-second waits is
		// roughly every 101 seconds of inactivity.
		int logtimer = 0;
		TcpListener listener = null;
		// Despite its name, this delay is 0 seconds right after an accept, 1 second when idle and
		// 1 minute after an exception.
		TimeSpan pauseTimeoutMinutes = TimeSpan.FromSeconds(1);

		// Loaded at most once per thread and reused for every Limited connection on it.
		X509Certificate2 serverSSLCertificate = null;

		// WaitOne returns true only when Stop has signalled; otherwise it times out after the
		// current delay and the loop polls again.
		while (!stopEvent.WaitOne(pauseTimeoutMinutes))
		{
			try
			{
				System.IO.Stream networkStream = null;

				// The listener is created lazily, so after an exception (which nulls it) the next
				// pass rebinds the port.
				if (listener == null)
				{
					// Loaded here so that a missing certificate goes to the exception handlers
					// (and the limited port waits) instead of ending the process.
					if (level == ConnectionSecurityLevel.Limited && serverSSLCertificate == null)
					{
						// Built from the embedded resource and only for the Limited level; the
						// Unsecure thread never loads it.
						serverSSLCertificate = new X509Certificate2(
							Meltavex.Libraries.Dicom.Properties.Resources.MeltavexDicomSSL, "Place password here");
					}
					// Binds all local interfaces. If the port is taken, Start throws, and the
					// catch block retries after a minute.
					listener = new TcpListener(IPAddress.Any, port);
					listener.Start();
				}

				// Pending does not block, so AcceptSocket below returns at once and the loop keeps
				// checking stopEvent.
				if (listener.Pending())
				{
					Trace.WriteLine(string.Format(Strings.NRServerAE0005, DateTime.Now.ToShortTimeString()));

					Socket sock = listener.AcceptSocket();

					Trace.WriteLine(string.Format(Strings.NRServerAE0006, DateTime.Now.ToShortTimeString()));

					ScpClient client = new ScpClient(sock);
					// Buffer sizes come from DicomSettings and apply to this connection only.
					client.ReceiveBufferSize = DicomSettings.SCPTCPReceiveBufferSize;
					client.SendBufferSize = DicomSettings.SCPTCPSendBufferSize;

					// This first RemoteIpAddress call fills the ScpClient cache used by every
					// later caller.
					Trace.WriteLine(string.Format(Strings.NRServerAE0007, DateTime.Now.ToShortTimeString(), client.RemoteIpAddress()));

					// Each connection gets its own ACSE and its own set of negotiable service
					// objects.
					AcceptorACSE acse = new AcceptorACSE();

					Negotiables supported = acse.NegotiableItems;

					supported.AETitle = aeTitle;
					supported.ImplementationUID = new Uid("1.2.840.114051.6.0");
					supported.ImplementationVersionName = "MeltaVex 6.0";
					supported.Invoke = 65535;
					// The configured maximum PDU size is cast to uint, so it is expected to be
					// non-negative.
					supported.MaxPDUSize = (uint)DicomSettings.SCPMaxPDUSize;
					supported.Perform = 65535;

					// Handlers are attached before Associate, so no life-cycle event on this
					// connection is missed.
					acse.AssociationClosed += this.OnAssociationClosed;
					acse.Aborting += this.OnAborting;
					acse.AssociationEstablished += this.OnAssociationEstablished;
					acse.ProtocolViolation += this.OnProtocolViolation;

					// At the limit, no services are added and the built-in negotiator rejects the
					// request. The ACSE is still tracked and associated so that the rejection can
					// be sent.
					if (activeAssociations.Count >= maxAssociations)
					{
						Trace.WriteLine(string.Format(Strings.NRServerAE0008, DateTime.Now.ToShortTimeString(), client.RemoteIpAddress()));

						acse.Negotiator =
							new AcceptorACSE.AssociationRequestNegotiator(
								AcceptorACSE.MaxAssociationsAutoReject);
					}
					else
					{
						acse.Negotiator =
							new AcceptorACSE.AssociationRequestNegotiator(
								this.NegotiateAssociation);

						Trace.WriteLine(string.Format(Strings.NRServerAE0009, DateTime.Now.ToShortTimeString()));

						// Verification is added on every accepted connection, using Implicit VR
						// Little Endian only.
						VerificationService vr =
							new VerificationService(
								DicomService.Role.Scp,
								WellKnownTSNs.ImplicitVrLittleEndian);

						vr.OnIndication += this.OnVerification;

						supported.AddService(vr);

						// One StoreRequestHandler is added per abstract and transfer syntax pair.
						// For example, 3 accepted syntaxes and N storage classes give 3N handlers,
						// all of which CountStoredImages sums.
						if ((this.services & DicomSCPManager.Services.STORAGE) == DicomSCPManager.Services.STORAGE)
						{
							Trace.WriteLine(string.Format(Strings.NRServerAE0010, DateTime.Now.ToShortTimeString()));

							foreach (AbstractSyntax A in WellKnownASNs.AllStorageASNs)
							{
								foreach (TransferSyntax T in AcceptedTransferSyntaxes)
								{
									supported.AddService(new StoreRequestHandler(client.RemoteIpAddress(), A, T, this.storageCallback));
								}
							}
						}

						if ((this.services & DicomSCPManager.Services.STORAGECOMMITMENTSCP) == DicomSCPManager.Services.STORAGECOMMITMENTSCP)
						{
							Trace.WriteLine(string.Format(Strings.NRServerAE0016, DateTime.Now.ToShortTimeString()));

							// The commitment SCP receives the full accepted transfer syntax list,
							// not only the implicit syntax.
							supported.AddService(new StorageCommitmentScp(AcceptedTransferSyntaxes, storageCommitmentCallback));
						}

						if ((this.services & DicomSCPManager.Services.STORAGECOMMITMENTSCU) == DicomSCPManager.Services.STORAGECOMMITMENTSCU)
						{
							Trace.WriteLine(string.Format(Strings.NRServerAE0019, DateTime.Now.ToShortTimeString()));

							supported.AddService(new NRStorageCommitmentSCUService(AcceptedTransferSyntaxes, commitResultsCallback));
						}

						if ((this.services & DicomSCPManager.Services.FIND) == DicomSCPManager.Services.FIND)
						{
							Trace.WriteLine(string.Format(Strings.NRServerAE0011, DateTime.Now.ToShortTimeString()));

							// Find services are limited to Implicit VR Little Endian, and this one
							// list instance is shared by all three find services.
							List<TransferSyntax> TSNs = new List<TransferSyntax>();
							TSNs.Add(WellKnownTSNs.ImplicitVrLittleEndian);

							supported.AddService(new PatientRootFindService(this, client.RemoteIpAddress(), TSNs, this.findCallback));
							supported.AddService(new PatientStudyOnlyFindService(this, client.RemoteIpAddress(), TSNs, this.findCallback));
							supported.AddService(new StudyRootFindService(this, client.RemoteIpAddress(), TSNs, this.findCallback));
						}

						if ((this.services & DicomSCPManager.Services.MOVE) == DicomSCPManager.Services.MOVE)
						{
							Trace.WriteLine(string.Format(Strings.NRServerAE0012, DateTime.Now.ToShortTimeString()));

							List<TransferSyntax> TSNs = new List<TransferSyntax>();
							TSNs.Add(WellKnownTSNs.ImplicitVrLittleEndian);

							// Move services also receive the find and lookup callbacks, since they
							// query before sending and resolve the destination AE.
							supported.AddService(new PatientRootMoveService(this, client.RemoteIpAddress(), TSNs, this.findCallback, this.lookupAECallback, this.unsupportedAsnCallback, this.moveCallback, this.moveFileCallback, this.moveEndedCallback));

							supported.AddService(new PatientStudyOnlyMoveService(this, client.RemoteIpAddress(), TSNs, this.findCallback, this.lookupAECallback, this.unsupportedAsnCallback, this.moveCallback, this.moveFileCallback, this.moveEndedCallback));

							supported.AddService(new StudyRootMoveService(this, client.RemoteIpAddress(), TSNs, this.findCallback, this.lookupAECallback, this.unsupportedAsnCallback, this.moveCallback, this.moveFileCallback, this.moveEndedCallback));
						}
					}

					// Tracked before the handshake and Associate, so OnAssociationClosed can find
					// it and remove it.
					activeAssociations.Add(acse);
					Trace.WriteLine(string.Format(Strings.NRServerAE0013, DateTime.Now.ToShortTimeString(), client.RemoteIpAddress()));

					// Every event handler casts this Tag to ScpClient or TcpClient, so it must be
					// set before Associate raises events.
					acse.Tag = client;

					if (level == ConnectionSecurityLevel.Limited)
					{
						// Passing false means disposing the SslStream also disposes the underlying
						// network stream.
						SslStream sslStream = new SslStream(client.GetStream(), false);

						try
						{
							// Both timeout and handshake failure are traced and rethrown wrapped,
							// landing in the outer catch. That catch notifies the exception
							// handlers, stops the listener and pauses for a minute.
							AuthenticateWithTimeout(sslStream, serverSSLCertificate);
						}
						catch (TimeoutException te)
						{
							Trace.WriteLine(Strings.NRServerAE0018 + " " + te.Message + " " + DateTime.Now.ToShortTimeString());

							throw new Exception(Strings.NRServerAE0018, te);
						}
						catch (Exception e)
						{
							Trace.WriteLine(Strings.NRServerAE0017 + " " + e.Message + " " + DateTime.Now.ToShortTimeString());

							throw new Exception(Strings.NRServerAE0017, e);
						}

						networkStream = sslStream;
					}
					else if (level == ConnectionSecurityLevel.Unsecure)
					{
						networkStream = client.GetStream();
					}

					// Hands the chosen stream to the ACSE, which then drives negotiation and
					// raises the events wired above.
					acse.Associate(networkStream);

					// Immediately process any more connections in the pipe
					pauseTimeoutMinutes = TimeSpan.FromSeconds(0);
				}
				else
				{
					// Along with the call suppressing exception, this prevents rapid cycling
					// of the DICOM server listener thread when it is not necessary
					//
					// There is no mechanism (that I know of) to wait for a connection or
					// the stop event
					if (++logtimer > 100)
					{
						Trace.WriteLine(string.Format(Strings.NRServerAE0014, DateTime.Now.ToShortTimeString()));

						logtimer = 0;
					}

					// The delay returns to one second once the queue is empty.
					pauseTimeoutMinutes = TimeSpan.FromSeconds(1);
				}
			}
			catch (Exception e)
			{
				if (exceptionHandlers != null)
				{
					// Subscribers run synchronously on this listener thread, so a slow handler
					// delays further accepts.
					exceptionHandlers(this, e);
				}

				if (null != listener)
				{
					// Stopping and nulling the listener forces a fresh bind on the next pass,
					// after the one-minute back-off below.
					listener.Stop();
					listener = null;
				}
				pauseTimeoutMinutes = TimeSpan.FromMinutes(1);
			}
		}

		if (null != listener)
		{
			// Releases the port when the loop exits after Stop.
			listener.Stop();
			listener = null;
		}

		Trace.WriteLine(string.Format(Strings.NRServerAE0015, DateTime.Now.ToShortTimeString()));
	}

	/// <summary>
	/// Exists so that the handshake can run through BeginInvoke on another thread while the caller
	/// waits with a limit.
	/// </summary>
	private delegate void AuthenticateHandler(SslStream stream, X509Certificate certificate);

	// Hardcoded timeout for SSL authentication;
	// This is necessary because if the client fails
	// to attempt a valid authentication, the server can
	// wait quite a long time before shutting down
	public void AuthenticateWithTimeout(SslStream s, X509Certificate t)
	{
		// The wait limit for the whole TLS handshake is five seconds.
		TimeSpan timeout = TimeSpan.FromSeconds(5);

		AuthenticateHandler b = new AuthenticateHandler(this.AuthenticateAsServerCore);
		// BeginInvoke runs AuthenticateAsServerCore on a thread-pool thread, and this thread waits
		// on its handle.
		IAsyncResult ar = b.BeginInvoke(s, t, null, null);
		if (!ar.AsyncWaitHandle.WaitOne(timeout, false))
		{
			// On timeout, the handshake call is left running on its own thread, and the caller
			// receives the TimeoutException.
			throw new TimeoutException();
		}
		else
		{
			// EndInvoke rethrows any exception raised by AuthenticateAsServer, such as a failed
			// handshake.
			b.EndInvoke(ar);
		}
	}

	void AuthenticateAsServerCore(SslStream s, X509Certificate t)
	{
		// No client certificate is requested, revocation is not checked, and the protocol set is
		// SslProtocols.Default.
		s.AuthenticateAsServer(t, false, SslProtocols.Default, false);
	}

	/// <summary>
	/// Filled by the static constructor and read for each new connection by the storage and
	/// commitment services. Changes made through this public field affect only connections accepted
	/// afterwards.
	/// </summary>
	public static List<TransferSyntax> AcceptedTransferSyntaxes;

	/// <summary>
	/// Written only through SetAssociations, under a lock on the list itself.
	/// </summary>
	internal static ArrayList SharedAssociations;
}
