namespace Meltavex.Libraries.Dicom
{
  using System;
  using System.Collections;
  using System.IO;
	using System.Security.Permissions;

  /// <summary>
  /// Server that will listen for incoming associations on the specified port number.
  /// </summary>
  public class DicomSCPManager
  {
    private ScpServer mSCPService = null;
    private ErrorOccurredHandler mErrorHandler = null;
    private AssociationEventHandler mAssociationEstablished = null;
    private AssociationEventHandler mAssociationClosed = null;
    private AssociationEventHandler mAssociationAborted = null;
    private AssociationEventHandler mAssociationProtocolViolated = null;
    private AssociationEventHandler mAssociationRequestReceived = null;
    private StorageNotificationHandler mStorageRequestReceived = null;
    private StorageCommitmentNotificationHandler mStorageCommitmentRequestReceived = null;
    private StorageCommitResultsNotificationHandler mStorageCommitResultsRequestReceived = null;
    private FindEventHandler mFindRequestReceived = null;
    private LookupAEEventHandler mLookupAE = null;
    private UnsupportedASNEncounteredHandler mUnsupportedASNEncountered = null;
    private MoveEventHandler mMoveRequestReceived = null;
    private MoveFileEventHandler mMoveFile = null;
    private MoveEndedEventHandler mMoveEnded = null;

    /// <summary>
    /// Services that the SCP can support.
    /// </summary>
    [Flags] public enum Services
    {
      /// <summary>
      /// SCP will service an incoming STORE request.
      /// </summary>
      STORAGE = 0x1,
      /// <summary>
      /// SCP will service an incoming FIND request.
      /// </summary>
      FIND = 0x2,
      /// <summary>
      /// SCP will service an incoming MOVE request.
      /// </summary>
      MOVE = 0x4,
      /// <summary>
      /// SCP will service a storage commitment SCP request.
      /// </summary>
      STORAGECOMMITMENTSCP = 0x10,
      /// <summary>
      /// DicomSCPManager will be able to make a STORAGE COMMITMENT SCP request.  You must use
      /// the StorageCommitJob to make the underlying request.
      /// </summary>
      STORAGECOMMITMENTSCU = 0x20
    }

    // Instantiate a new manager.
		/// <summary>
		/// Constructs the new DICOM SCP Manager with the specified information
		/// </summary>
		/// <param name="aeTitle">The title to use for the SCP</param>
		/// <param name="unsecurePort">The port number on which to listen for incoming associations</param>
		/// <param name="services">The services that this SCP will support</param>
		/// <param name="workingDirectory">The directory where image packages are stored</param>
    public DicomSCPManager(string aeTitle, int unsecurePort, Services services, string workingDirectory)
      :this(aeTitle, unsecurePort, 2762, 2762, services, workingDirectory)
    {
    }

		/// <summary>
		/// Constructs the new DICOM SCP Manager with the specified information
		/// </summary>
		/// <param name="aeTitle">The title to use for the SCP</param>
		/// <param name="unsecurePort">The port number on which to listen for incoming associations</param>
		/// <param name="limitedSecurePort">The port number on which to listen for incoming limited secure associations</param>
		/// <param name="securePort">The port number on which to listen for incoming secure associations</param>
		/// <param name="services">The services that this SCP will support</param>
		/// <param name="workingDirectory">The directory where image packages are stored</param>
    public DicomSCPManager(string aeTitle, int unsecurePort, int limitedSecurePort, int securePort, Services services, string workingDirectory)
    {
      // Every ScpServer callback below is routed through a private Handle* method instead of
      // straight to the public event. The public events can therefore be subscribed and
      // unsubscribed at any time, before or after construction, without touching the server's own
      // handler lists.
      mSCPService = new ScpServer(services, aeTitle, unsecurePort, limitedSecurePort, securePort, workingDirectory);
			// Each registration here is made exactly once, during construction. The matching
			// public events only add to or remove from the manager's own delegate fields, so
			// re-registering with the server would make every callback fire twice.
			mSCPService.AddExceptionHandler(new ScpServer.ServerExceptionHandler(this.HandleErrorOccurred));
			mSCPService.AddAssociationAcceptedHandler(new ScpServer.PeerValidationHandler(this.HandleAssociationEstablished));
			mSCPService.AddAssociationClosedHandler(new ScpServer.PeerValidationHandler(this.HandleAssociationClosed));
			mSCPService.AddAbortingHandler(new ScpServer.PeerValidationHandler(this.HandleAssociationAborted));
			mSCPService.AddProtocolViolationHandler(new ScpServer.PeerValidationHandler(this.HandleAssociationProtocolViolated));

			mSCPService.AddAssociationRequestHandler(new ScpServer.PeerValidationHandler(this.HandleAssociationRequestReceived));
			mSCPService.AddStorageHandler(new StorageNotificationHandler(this.HandleStorageRequestReceived));

			mSCPService.AddStorageCommitmentHandler(new StorageCommitmentNotificationHandler(this.HandleStorageCommitmentRequestReceived));
			mSCPService.AddStorageCommitResultsHandler(new StorageCommitResultsNotificationHandler(this.HandleStorageCommitResultsRequestReceived));
			mSCPService.AddFindHandler(new FindEventHandler(this.HandleFindRequestReceived));
			mSCPService.AddLookupAEHandler(new LookupAEEventHandler(this.HandleLookupAE));
			mSCPService.AddUnsupportedAsnHandler(new UnsupportedASNEncounteredHandler(this.HandleUnsupportedASNEncountered));
			mSCPService.AddMoveHandler(new MoveEventHandler(this.HandleMoveRequestReceived));
			mSCPService.AddMoveFileHandler(new MoveFileEventHandler(this.HandleMoveFile));
			mSCPService.AddMoveEndedHandler(new MoveEndedEventHandler(this.HandleMoveEnded));
    }

    /// <summary>
    /// Errors about the implementation that can be returned to the caller.
    /// </summary>
    public enum ResponseStatus : ushort
    {
      /// <summary>
      /// Success
      /// </summary>
      Success                   =  0x0000,
      /// <summary>
      /// SOP Class is not supported.
      /// </summary>
      ClassNotSupported         =  0x0122,
      /// <summary>
      /// The specified SOP Instance is not a member of the specified SOP class.
      /// </summary>
      ClassIntanceConflict      =  0x0119,
      /// <summary>
      /// The SOP Instance UID provided was a duplicate of an existing request.
      /// </summary>
      DuplicateSOPInstance      =  0x0111,
      /// <summary>
      /// The Message ID (0000,0110) specified is allocated to another notification or operation.
      /// </summary>
      DuplicateInvocation       =  0x0210,
      /// <summary>
      /// The event information value specified was out of range or otherwise inappropriate.
      /// </summary>
      InvalidArgumentValue      =  0x0115,
      /// <summary>
      /// Attribute value is out of range, is the wrong VR, has the wrong value multiplicity, or is otherwide invalid.
      /// </summary>
      InvalidAttributeValue     =  0x0106,
      /// <summary>
      /// The SOP Instance UID specified implied a violation of the UID construction rules.
      /// </summary>
      InvalidObjectInstance     =  0x0117,
      /// <summary>
      /// Required attribute missing from request.
      /// </summary>
      MissingAttribute          =  0x0120,
      /// <summary>
      /// Required attribute missing value.
      /// </summary>
      MissingAttributeValue     =  0x0121,
      /// <summary>
      /// One of the parameters supplied has not been agreed for use on the Association between the DIMSE-service-users.
      /// </summary>
      MistypedArgument          =  0x0212,
      /// <summary>
      /// The event information specified was not recognized.
      /// </summary>
      NoSuchArgument            =  0x0114,
      /// <summary>
      /// The event information specified was not recognized.
      /// </summary>
      NoSuchAttribute           =  0x0105,
      /// <summary>
      /// The event type specified was not recognized.
      /// </summary>
      NoSuchEventType           =  0x0113,
      /// <summary>
      /// No object could be found for the SOP Instance UID provided.
      /// </summary>
      NoSuchObjectInstance      =  0x0112,
      /// <summary>
      /// The SOP Class was not recognized.
      /// </summary>
      NoSuchSOPClass            =  0x0118,
      /// <summary>
      /// A general failure in processing the operation was encountered.
      /// </summary>
      ProcessingFailure         =  0x0110,
      /// <summary>
      /// SOP Class is out of resources to process the request.
      /// </summary>
      ResourceLimitation        =  0x0213,
      /// <summary>
      /// The operation is not one of those agreed between the DIMSE - service - users.
      /// </summary>
      UnrecognizedOperation     =  0x0211,
      /// <summary>
      /// The requested action type does not exist.
      /// </summary>
      NoSuchActionType          =  0x0123,
    }
    
    /// <summary>
    /// Storage error codes
    /// </summary>
    public enum StorageResponse : int
    {
      /// <summary>
      /// Success
      /// </summary>
      Success                       = 0x0000,
      /// <summary>
      /// Refused: Out of Resources
      /// </summary>
      RefusedOutOfResources         = 0xA700,
      /// <summary>
      /// Error: Data Set Does Not Match SOP Class
      /// </summary>
      ErrorDataSetDoesNotMatch      = 0xA900,
      /// <summary>
      /// Error: Cannot Understand
      /// </summary>
      ErrorCannotUnderstand         = 0xC000,
      /// <summary>
      /// Warning: Coercion of data elements
      /// </summary>
      WarningCoercionOfDataElements = 0xB000,
      /// <summary>
      /// Warning: Data Set Does Not Match SOP Class
      /// </summary>
      WarningDataSetDoesNotMatch    = 0xB007,
      /// <summary>
      /// Warning: ElementsDiscarded
      /// </summary>
      WarningElementsDiscarded      = 0xB006
    };

    /// <summary>
    /// Builds a readable description of the specified response status, including its error code.
    /// </summary>
    /// <param name="status">The response status to describe</param>
    /// <returns>The description followed by the numeric error code</returns>
    public static string ResponseStatusAsString(ResponseStatus status)
    {
      // The null start value is always overwritten, because every path through the switch,
      // including default, assigns a description.
      string description = null;
      switch (status)
      {
        case ResponseStatus.Success:
          description = "Success";
          break;
        case ResponseStatus.ClassNotSupported:
          description = "SOP Class is not supported.";
          break;
        case ResponseStatus.ClassIntanceConflict:
          description = "The specified SOP Instance is not a member of the specified SOP class.";
          break;
        case ResponseStatus.DuplicateSOPInstance:
          description = "The SOP Instance UID provided was a duplicate of an existing request.";
          break;
        case ResponseStatus.DuplicateInvocation:
          description = "The Message ID (0000,0110) specified is allocated to another notification or operation.";
          break;
        case ResponseStatus.InvalidArgumentValue:
          description = "The event information value specified was out of range or otherwise inappropriate.";
          break;
        case ResponseStatus.InvalidObjectInstance:
          description = "The SOP Instance UID specified implied a violation of the UID construction rules.";
          break;
        case ResponseStatus.MissingAttribute:
          description = "Required attribute missing from request.";
          break;
        case ResponseStatus.MissingAttributeValue:
          description = "Required attribute missing value";
          break;
        case ResponseStatus.MistypedArgument:
          description = "One of the parameters supplied has not been agreed for use on the Association between the DIMSE-service-users.";
          break;
        case ResponseStatus.NoSuchArgument:
          // This text and the NoSuchAttribute text start with a space and are identical, so the
          // two statuses can only be told apart by their numeric code.
          description = " The event information specified was not recognized.";
          break;
        case ResponseStatus.NoSuchAttribute:
          description = " The event information specified was not recognized.";
          break;
        case ResponseStatus.NoSuchEventType:
          description = "The event type specified was not recognized.";
          break;
        case ResponseStatus.NoSuchObjectInstance:
          description = "No object could be found for the SOP Instance UID provided.";
          break;
        case ResponseStatus.NoSuchSOPClass:
          description = "The SOP Class was not recognized.";
          break;
        case ResponseStatus.ProcessingFailure:
          description = "A general failure in processing the operation was encountered.";
          break;
        case ResponseStatus.ResourceLimitation:
          // This wording differs from the ResourceLimitation member's own summary. Callers that
          // compare strings should go by the numeric code instead.
          description = "The operation was not performed due to resource limitation.";
          break;
        case ResponseStatus.UnrecognizedOperation:
          description = "The operation is not one of those agreed between the DIMSE - service - users.";
          break;
        case ResponseStatus.NoSuchActionType:
          description = "The requested action type does not exist.";
          break;
        default:
          // This branch covers any value cast into ResponseStatus that has no named member, since
          // the enum is a ushort and accepts any 16-bit value. InvalidAttributeValue (0x0106) also
          // lands here, because it has no case above.
          description = "Custom error response based on requested action. See DICOM standard for details.";
          break;
      }
      // The code is written as a decimal ushort, not hex. For example, NoSuchActionType (0x0123)
      // appears as "Error code: 291", and ResourceLimitation (0x0213) appears as "Error code:
      // 531".
      return string.Format("{0} Error code: {1}", description, (ushort)status);
    }

    /// <summary>
    /// Represents the AETitle of the SCP.  Used by the peer implementation when attempting to
    /// connect with this manager to determine if this manager.
    /// </summary>
    public string AETitle
    {
      get { return mSCPService.GetAeTitle(); }
    }

		/// <summary>
		/// Represents the port on which this SCP is listening for connections.
		/// </summary>
		public int UnsecurePort
		{
			get { return mSCPService.GetUnsecurePort(); }
		}

		/// <summary>
		/// Represents the port on which this SCP is listening for connections.
		/// </summary>
		public int LimitedSecurePort
		{
			get { return mSCPService.GetLimitedPort(); }
		}

		/// <summary>
		/// Represents the port on which this SCP is listening for connections.
		/// </summary>
		public int SecurePort
		{
			get { return mSCPService.GetSecurePort(); }
		}
    
    /// <summary>
    /// Starts the SCP in an asynchronous mode. The caller will not be blocked, it will return back to 
    /// the calling function.
    /// </summary>
    public void StartServices()
    {
      mSCPService.Start();
    }

    /// <summary>
    /// Stops the SCP services.
    /// </summary>
    public void StopServices()
    {
      mSCPService.Stop();
    }
    
    /// <summary>
    /// Occurs when an error is encountered.  The SCP has be shutdown in these cases and will need to be
    /// restarted with StartServices()
    /// </summary>
    public event ErrorOccurredHandler ErrorOccurred
    {
      // A custom add/remove pair over a private field lets the Handle* methods test for null and
      // invoke the delegate directly. Delegate.Combine and Delegate.Remove return null once the
      // last subscriber is removed, which is what the null checks in those methods depend on.
      add { mErrorHandler = (ErrorOccurredHandler)Delegate.Combine(mErrorHandler, value); }
      // Removing a handler that was never added leaves the field unchanged. These accessors take
      // no lock, so concurrent add and remove on different threads can lose an update.
      remove { mErrorHandler = (ErrorOccurredHandler)Delegate.Remove(mErrorHandler, value); }
    }

    /// <summary>
    /// Occurs when the initial association has been established and all abstract syntaxes have
    /// been negotiated.
    /// 
    /// This event will occur BEFORE any image transfers will take place.
    /// </summary>
    public event AssociationEventHandler AssociationEstablished
    {
      add { mAssociationEstablished = (AssociationEventHandler)Delegate.Combine(mAssociationEstablished, value); }
      remove { mAssociationEstablished = (AssociationEventHandler)Delegate.Remove(mAssociationEstablished, value); }
    }

    /// <summary>
    /// Occurs when the initial association has been closed in a nominal manner.
    /// 
    /// This event will occur AFTER any image transfers will have taken place.
    /// 
    /// The details of the event indicate the number of images that were transfered.
    /// </summary>
    public event AssociationEventHandler AssociationClosed
    {
      add { mAssociationClosed = (AssociationEventHandler)Delegate.Combine(mAssociationClosed, value); }
      remove { mAssociationClosed = (AssociationEventHandler)Delegate.Remove(mAssociationClosed, value); }
    }

    /// <summary>
    /// Occurs when the association has been aborted.
    /// </summary>
    public event AssociationEventHandler AssociationAborted
    {
      add { mAssociationAborted = (AssociationEventHandler)Delegate.Combine(mAssociationAborted, value); }
      remove { mAssociationAborted = (AssociationEventHandler)Delegate.Remove(mAssociationAborted, value); }
    }

    /// <summary>
    /// Occurs when the association has been aborted due to a protocol violation.
    /// </summary>
    public event AssociationEventHandler AssociationProtocolViolated
    {
      add { mAssociationProtocolViolated = (AssociationEventHandler)Delegate.Combine(mAssociationProtocolViolated, value); }
      remove { mAssociationProtocolViolated = (AssociationEventHandler)Delegate.Remove(mAssociationProtocolViolated, value); }
    }

    /// <summary>
    /// Occurs when the association request has been received, prior to actually establishing
    /// the association.  Allows the caller to accept or reject the incoming association request.
    /// </summary>
    public event AssociationEventHandler AssociationRequestReceived
    {
      add { mAssociationRequestReceived = (AssociationEventHandler)Delegate.Combine(mAssociationRequestReceived, value); }
      remove { mAssociationRequestReceived = (AssociationEventHandler)Delegate.Remove(mAssociationRequestReceived, value); }
    }

    /// <summary>
    /// Occurs when an image is received.  Will occur for each instance that it is received.
    /// </summary>
    public event StorageNotificationHandler StorageRequestReceived
    {
      add { mStorageRequestReceived = (StorageNotificationHandler)Delegate.Combine(mStorageRequestReceived, value); }
      remove { mStorageRequestReceived = (StorageNotificationHandler)Delegate.Remove(mStorageRequestReceived, value); }
    }

    /// <summary>
    /// Occurs when a storage commitment is being requested.
    /// </summary>
    public event StorageCommitmentNotificationHandler StorageCommitmentRequestReceived
    {
      add { mStorageCommitmentRequestReceived = (StorageCommitmentNotificationHandler)Delegate.Combine(mStorageCommitmentRequestReceived, value); }
      remove { mStorageCommitmentRequestReceived = (StorageCommitmentNotificationHandler)Delegate.Remove(mStorageCommitmentRequestReceived, value); }
    }

    /// <summary>
    /// Occurs when a storage commitment result is received.
    /// </summary>
    public event StorageCommitResultsNotificationHandler StorageCommitmentResultsReceived
    {
      add { mStorageCommitResultsRequestReceived = (StorageCommitResultsNotificationHandler)Delegate.Combine(mStorageCommitResultsRequestReceived, value); }
      remove { mStorageCommitResultsRequestReceived = (StorageCommitResultsNotificationHandler)Delegate.Remove(mStorageCommitResultsRequestReceived, value); }
    }

    /// <summary>
    /// Occurs when a FIND request is received.  Results can be generated by the application
    /// and dropped into the responses array of the FindEventArgs object passed to the event.
    /// </summary>
    public event FindEventHandler FindRequestReceived
    {
      add { mFindRequestReceived = (FindEventHandler)Delegate.Combine(mFindRequestReceived, value); }
      remove { mFindRequestReceived = (FindEventHandler)Delegate.Remove(mFindRequestReceived, value); }
    }

    /// <summary>
    /// Occurs when MoveSCPJob is requesting destination information.
    /// </summary>
    public event LookupAEEventHandler LookupAE
    {
      add { mLookupAE = (LookupAEEventHandler)Delegate.Combine(mLookupAE, value); }
      remove { mLookupAE = (LookupAEEventHandler)Delegate.Remove(mLookupAE, value); }
    }

    /// <summary>
    /// Occurs when an unsupported abstract syntax is encountered when this manager is about to
    /// replay an incoming MOVE request.
    /// </summary>
    public event UnsupportedASNEncounteredHandler UnsupportedASNEncountered
    {
      add { mUnsupportedASNEncountered = (UnsupportedASNEncounteredHandler)Delegate.Combine(mUnsupportedASNEncountered, value); }
      remove { mUnsupportedASNEncountered = (UnsupportedASNEncounteredHandler)Delegate.Remove(mUnsupportedASNEncountered, value); }
    }

    /// <summary>
    /// Occurs when a MOVE request is being replayed by this manager.
    /// </summary>
    public event MoveEventHandler MoveRequestReceived
    {
      add { mMoveRequestReceived = (MoveEventHandler)Delegate.Combine(mMoveRequestReceived, value); }
      remove { mMoveRequestReceived = (MoveEventHandler)Delegate.Remove(mMoveRequestReceived, value); }
    }
    
    /// <summary>
    /// Occurs when a file is about to be sent within a move request.
    /// </summary>
    public event MoveFileEventHandler MoveFile
    {
      add { mMoveFile = (MoveFileEventHandler)Delegate.Combine(mMoveFile, value); }
      remove { mMoveFile = (MoveFileEventHandler)Delegate.Remove(mMoveFile, value); }
    }

    /// <summary>
    /// Occurs when a file has been sent within a move request.
    /// </summary>
    public event MoveEndedEventHandler MoveEnded
    {
      add { mMoveEnded = (MoveEndedEventHandler)Delegate.Combine(mMoveEnded, value); }
      remove { mMoveEnded = (MoveEndedEventHandler)Delegate.Remove(mMoveEnded, value); }
    }

    private void HandleErrorOccurred(object sender, System.Exception ex)
    {
      // The delegate field is read twice, once for the null test and once for the call. A removal
      // on another thread between the two reads could leave a null to invoke.
      if (mErrorHandler != null)
      {
        // The server passes its own sender, but subscribers always receive this manager as the
        // sender.
        mErrorHandler(this, ex);
      }
    }

    /// <summary>
    /// The five association handlers share one shape: they wrap the raw peer data in
    /// AssociationEventArgs, raise the matching public event, and return the subscribers' Abort
    /// flag. With several subscribers, they all share one args object, so the last one to set Abort
    /// decides the result.
    /// </summary>
    private void HandleAssociationEstablished(string peerAETitle, string peerIP, string details, int numImagesReceived, ref bool abort)
    {
      if (mAssociationEstablished != null)
      {
        // A new args object is built for each call, so Abort always starts false. A handler that
        // sets Abort affects only this association.
        AssociationEventArgs args = new AssociationEventArgs(peerAETitle, peerIP, details, numImagesReceived);
        mAssociationEstablished(this, args);
        // The handler's choice is copied back through the ref parameter. If nobody subscribes, the
        // branch is skipped and abort keeps whatever value the server passed in.
        abort = args.Abort;
      }
    }

    private void HandleAssociationClosed(string peerAETitle, string peerIP, string details, int numImagesReceived, ref bool abort)
    {
      if (mAssociationClosed != null)
      {
        AssociationEventArgs args = new AssociationEventArgs(peerAETitle, peerIP, details, numImagesReceived);
        mAssociationClosed(this, args);
        abort = args.Abort;
      }
    }

    private void HandleAssociationAborted(string peerAETitle, string peerIP, string details, int numImagesReceived, ref bool abort)
    {
      if (mAssociationAborted != null)
      {
        AssociationEventArgs args = new AssociationEventArgs(peerAETitle, peerIP, details, numImagesReceived);
        mAssociationAborted(this, args);
        abort = args.Abort;
      }
    }

    private void HandleAssociationProtocolViolated(string peerAETitle, string peerIP, string details, int numImagesReceived, ref bool abort)
    {
      if (mAssociationProtocolViolated != null)
      {
        AssociationEventArgs args = new AssociationEventArgs(peerAETitle, peerIP, details, numImagesReceived);
        mAssociationProtocolViolated(this, args);
        abort = args.Abort;
      }
    }

    /// <summary>
    /// This is the point where a subscriber can refuse an incoming association. Setting Abort to
    /// true is passed back to the server before the association is established.
    /// </summary>
    private void HandleAssociationRequestReceived(string peerAETitle, string peerIP, string details, int numImagesReceived, ref bool abort)
    {
      if (mAssociationRequestReceived != null)
      {
        AssociationEventArgs args = new AssociationEventArgs(peerAETitle, peerIP, details, numImagesReceived);
        mAssociationRequestReceived(this, args);
        abort = args.Abort;
      }
    }

    /// <summary>
    /// The sender parameter is ignored, and the event is re-raised with this manager as sender. The
    /// same args instance is passed on, so values a subscriber sets, such as Response,
    /// ResponseMessage and OffendingElement, are seen by the caller that built it.
    /// </summary>
    private void HandleStorageRequestReceived(DicomSCPManager sender, StorageEventArgs e)
    {
      if (mStorageRequestReceived != null)
      {
        // If nobody subscribes, Response keeps its default of StorageResponse.Success, which is
        // zero.
        mStorageRequestReceived(this, e);
      }
    }

    private void HandleStorageCommitmentRequestReceived(DicomSCPManager sender, StorageCommitmentEventArgs e)
    {
      if (mStorageCommitmentRequestReceived != null)
      {
        // If nobody subscribes, Response keeps its default of ResponseStatus.Success, which is
        // zero.
        mStorageCommitmentRequestReceived(this, e);
      }
    }

    private void HandleStorageCommitResultsRequestReceived(DicomSCPManager sender, StorageCommitResponseEventArgs e)
    {
      if (mStorageCommitResultsRequestReceived != null)
      {
        mStorageCommitResultsRequestReceived(this, e);
      }
    }

    private void HandleFindRequestReceived(DicomSCPManager sender, FindEventArgs e)
    {
      if (mFindRequestReceived != null)
      {
        // Subscribers fill e.Responses, or replace it entirely, and set
        // FilteredByAllRequestedAttributes. With no subscriber, the list stays empty and the flag
        // stays false.
        mFindRequestReceived(this, e);
      }
    }

    private void HandleLookupAE(DicomSCPManager sender, AE ae)
    {
      if (mLookupAE != null)
      {
        // The AE is filled in place. Subscribers set IPAddress and Port on the same instance the
        // caller holds. With no subscriber, those stay null and zero.
        mLookupAE(this, ae);
      }
    }

    private void HandleUnsupportedASNEncountered(DicomSCPManager sender, UnsupportedASNEncouteredArgs args)
    {
      if (mUnsupportedASNEncountered != null)
      {
        // AllowIt starts as true. With no subscriber, or a subscriber that leaves it alone, the
        // unsupported syntax is let through.
        mUnsupportedASNEncountered(this, args);
      }
    }

    private void HandleMoveRequestReceived(DicomSCPManager sender, AE ae)
    {
      if (mMoveRequestReceived != null)
      {
        mMoveRequestReceived(this, ae);
      }
    }

    private void HandleMoveFile(DicomSCPManager sender, MoveFileEventArgs e)
    {
      if (mMoveFile != null)
      {
        // With no subscriber, e.File stays null, and the MoveFile summary says the move needs it
        // set to succeed.
        mMoveFile(this, e);
      }
    }

    private void HandleMoveEnded(DicomSCPManager sender, AE ae, int numSucceeded, int numFailed, int numWarnings)
    {
      if (mMoveEnded != null)
      {
        // The counts are passed on unchanged, so this manager adds no totals or checks of its own.
        mMoveEnded(this, ae, numSucceeded, numFailed, numWarnings);
      }
    }

    /// <summary>
    /// Event passed into AssociationEstablished and AssociationClosed to give information
    /// about the Association that is occurring.
    /// </summary>
    public class AssociationEventArgs
    {
      private string mPeerAE;
      private string mPeerIP;
      private string mDetails;
      /// <summary>
      /// Abort starts false, so an association goes ahead unless a subscriber opts out.
      /// </summary>
      private bool mAbort = false;
      private int mNumImagesReceived;
      
      internal AssociationEventArgs(string peerAETitle, string peerIP, string details, int numImagesReceived)
      {
        mPeerAE = peerAETitle;
        mPeerIP = peerIP;
        mDetails = details;
        mNumImagesReceived = numImagesReceived;
      }

      public string PeerAETitle { get { return mPeerAE; } }
      public string PeerIPAddress { get { return mPeerIP; } }
      public string Details { get { return mDetails; } }
      public int NumImagesReceived { get { return mNumImagesReceived; } }

      /// <summary>
      /// Abort is the only writable member. It is the single value that flows back from a
      /// subscriber to the server.
      /// </summary>
      public bool Abort { get { return mAbort; } set { mAbort = value; } }
    }

    /// <summary>
    /// Event passed into StorageRequestReceived to give information about the
    /// image that was received.
    /// </summary>
    public class StorageEventArgs
    {
      /// <summary>
      /// mError is never set by the constructor, so it reads as StorageResponse.Success, which is
      /// zero, until a subscriber assigns it.
      /// </summary>
      private StorageResponse mError;
      private string mFileName;
      private string mCallersIP;
      private string mCallersAE;
      private System.Exception mEx;
      private string mResponseMessage;
      /// <summary>
      /// This holds a uint so that it can carry a full group/element tag value, with the group in
      /// the upper 16 bits and the element in the lower 16. For example, (0008,0018) would be
      /// 0x00080018.
      /// </summary>
      private uint mOffendingElement;
      private string mSopInstanceUID;

      internal StorageEventArgs(string filename, string callersIP, string callersAE, string sopInstanceUID, System.Exception ex)
      {
        mFileName = filename;
        mCallersIP = callersIP;
        mCallersAE = callersAE;
        mEx = ex;
        mSopInstanceUID = sopInstanceUID;
      }
      
      public StorageResponse Response { get { return mError; } set { mError = value; } }
      public string ResponseMessage { get { return mResponseMessage; } set { mResponseMessage = value; } }
      public uint OffendingElement { get { return mOffendingElement; } set { mOffendingElement = value; } }
      /// <summary>
      /// ErrorOccurred is derived from whether an exception was passed in. It is not tied to
      /// Response, so a subscriber can report a failure status even when this is false.
      /// </summary>
      public bool ErrorOccurred { get { return mEx != null; } }
      public System.Exception Error { get { return mEx; } }
      public string FileName { get { return mFileName; } }
      public string CallersIP { get { return mCallersIP; } }
      public string CallersAETitle { get { return mCallersAE; } }
      public string AffectedSopInstanceUID { get { return mSopInstanceUID; } }
    }

    /// <summary>
    /// Event passed into StorageCommitmentRequestReceived to give information about the
    /// storage commitment request.
    /// </summary>
    public class StorageCommitmentReference
    {
      private string mSopClassUID;
      private string mSopInstanceUID;
      private StorageCommitmentResultStatus mStatus;

      /// <summary>
      /// The setters are internal, so only this assembly fills in references. Host code reads
      /// Status but cannot change it.
      /// </summary>
      public string SOPClassUID { get { return mSopClassUID; } internal set { mSopClassUID = value; } }
      public string SOPInstanceUID { get { return mSopInstanceUID; } internal set { mSopInstanceUID = value; } }
      public StorageCommitmentResultStatus Status { get { return mStatus; } internal set { mStatus = value; } }
    }

    /// <summary>
    /// Event passed into StorageCommitmentRequestReceived to give information about the
    /// storage commitment request.
    /// </summary>
    public class StorageCommitmentEventArgs
    {
      private string mTransactionUID;
      private StorageCommitmentReference[] mReferences;
      private string mCallersAET;
      private ResponseStatus mResponse;
      private System.Exception mEx;

      public string TransactionUID { get { return mTransactionUID; } internal set { mTransactionUID = value; } }
      public StorageCommitmentReference[] References { get { return mReferences; } internal set { mReferences = value; } }
      public string CallersAETitle { get { return mCallersAET; } internal set { mCallersAET = value; } }
      /// <summary>
      /// Response is the only public setter here. It is how a subscriber answers the commitment
      /// request, and it stays zero, meaning Success, unless assigned.
      /// </summary>
      public ResponseStatus Response { get { return mResponse; } set { mResponse = value; } }
      /// <summary>
      /// ErrorOccurred is derived from Error rather than stored, so the two can never disagree.
      /// </summary>
      public bool ErrorOccurred { get { return Error != null; } }
      public System.Exception Error { get { return mEx; } internal set { mEx = value; } }
    }

    /// <summary>
    /// Event passed into StorageCommitResultsRequestReceived to give information about the
    /// storage commitment result.
    /// </summary>
    public class StorageCommitResponseEventArgs
    {
      private string mTransactionUID;
      private StorageCommitmentReference[] mReferences;
      private StorageCommitmentReference[] mFailedReferences;
      private string mCallersAET;
      private ResponseStatus mResponse;
      private System.Exception mEx;

      public string TransactionUID { get { return mTransactionUID; } internal set { mTransactionUID = value; } }
      public StorageCommitmentReference[] References { get { return mReferences; } internal set { mReferences = value; } }
      /// <summary>
      /// Succeeded and failed references are kept in separate arrays, and either one may be null if
      /// it was never assigned.
      /// </summary>
      public StorageCommitmentReference[] FailedReferences { get { return mFailedReferences; } internal set { mFailedReferences = value; } }
      public string CallersAETitle { get { return mCallersAET; } internal set { mCallersAET = value; } }
      public ResponseStatus Response { get { return mResponse; } set { mResponse = value; } }
      public bool ErrorOccurred { get { return Error != null; } }
      public System.Exception Error { get { return mEx; } internal set { mEx = value; } }
    }

    /// <summary>
    /// Attributes on which to filter during FIND operations.
    /// </summary>
    public class FilterAttribute
    {
      bool mRange;
      uint mTag;
      String[] mFilterValues;

      /// <summary>
      /// Initializes the new FilterAttribute
      /// </summary>
      /// <param name="tag">The attribute tag</param>
      /// <param name="values">The attribute values to filter on</param>
      /// <param name="range">Whether it is a range rather than a list of specific values</param>
      public FilterAttribute(uint tag, String[] values, bool range)
      {
        mTag = tag;
        // The array is stored by reference, not copied, so later changes by the caller are visible
        // through Values. A null array is accepted without a check.
        mFilterValues = values;
        // When range is true, Values describes bounds to match between. When it is false, it lists
        // exact values to match.
        mRange = range;
      }

      /// <summary>
      /// The tag of the attribute that is to be filtered on
      /// </summary>
      public uint Tag { get { return mTag; } }
      /// <summary>
      /// The specified filter values to filter by
      /// </summary>
      public string[] Values { get { return mFilterValues; } }
      /// <summary>
      /// Indicates whether the values are a range to filter between, or a listing of specific values.
      /// </summary>
      public bool Range { get { return mRange; } }
    }

    /// <summary>
    /// Represents a FindRequest
    /// </summary>
    public class FindEventArgs
    {
      private string mCallersIP;
      private string mCallersAE;
      private Level mLevel;
      private ArrayList mFilterAttributes;
      private bool mFilteredByAll;

      /// <summary>
      /// The list is created eagerly, so Responses is never null unless a subscriber sets it to
      /// null.
      /// </summary>
      private ArrayList mResponses = new ArrayList();

      internal FindEventArgs(string callersIP, string callersAE, Level level, ArrayList filterAttrs)
      {
        mCallersIP = callersIP;
        mCallersAE = callersAE;
        mLevel = level;
        // The filter list is kept by reference as passed, and its elements are expected to be
        // FilterAttribute, though the ArrayList does not enforce this.
        mFilterAttributes = filterAttrs;
      }

      /// <summary>
      /// IP that this request originated from
      /// </summary>
      public string CallersIP { get { return mCallersIP; } }
      /// <summary>
      /// AE Title that this request originated from
      /// </summary>
      public string CallersAETitle { get { return mCallersAE; } }
      /// <summary>
      /// The level that this request was made at (Patient, Study, and Series)
      /// </summary>
      public Level Level { get { return mLevel; } }
      /// <summary>
      /// A list of the attributes that were specified as Query/Retrieve keys
      /// </summary>
      public ArrayList FilterAttributes { get { return mFilterAttributes; } }
      /// <summary>
      /// A method to indicate that the request has been filtered by all requested criteria
      /// </summary>
      public bool FilteredByAllRequestedAttributes { get { return mFilteredByAll; } set { mFilteredByAll = value; } }
      /// <summary>
      /// An array of responses to the request.  The responses must have matching attributes to the request.
      /// </summary>
      public ArrayList Responses { get { return mResponses; } set { mResponses = value; } }
    }

    /// <summary>
    /// Application Entity that can be the target of a MoveRequest
    /// </summary>
    public class AE
    {
      private string mAE;
      private string mIP;
      private int mPort;
      /// <summary>
      /// The list is created eagerly and has no setter. Subscribers add supported syntaxes to this
      /// same list rather than replacing it.
      /// </summary>
      private ArrayList mAbstractSyntaxes = new ArrayList();

      /// <summary>
      /// The constructor is internal and takes only the title. The address and port start as null
      /// and zero until a LookupAE subscriber fills them in.
      /// </summary>
      internal AE(string aeTitle)
      {
        mAE = aeTitle;
      }

      /// <summary>
      /// The title of the AE
      /// </summary>
      public string AETitle { get { return mAE; } }
      /// <summary>
      /// The IP Address of the AE
      /// </summary>
      public string IPAddress { get { return mIP; } set { mIP = value; } }
      /// <summary>
      /// The port number of the AE
      /// </summary>
      public int Port { get { return mPort; } set { mPort = value; } }
      /// <summary>
      /// A list of supported ASNs the AE will be able to accept
      /// </summary>
      public ArrayList SupportedASNs { get { return mAbstractSyntaxes; } }
    }

    /// <summary>
    /// Event passed in when an unsupported ASN is found
    /// </summary>
    public class UnsupportedASNEncouteredArgs
    {
      private string mASN;

      /// <summary>
      /// The syntax UID is fixed at construction. The only thing a subscriber can change is
      /// AllowIt.
      /// </summary>
      internal UnsupportedASNEncouteredArgs(string asnUID)
      {
        mASN = asnUID;
      }

      /// <summary>
      /// The ASN that is being sent that is unsupported
      /// </summary>
      public string AsnUID { get { return mASN; } }
      /// <summary>
      /// Indicates whether or not the file is allowed to be sent anyway.  Caller can set this event.
      /// </summary>
      public bool AllowIt = true;
    }

    /// <summary>
    /// Gives information about a file that is being sent out in a move request
    /// </summary>
    public class MoveFileEventArgs
    {
      private DicomFindMoveResponse mResponse;
      private DicomFile mFile;

      /// <summary>
      /// File starts as null. It is a separate settable slot, so a subscriber supplies the file to
      /// send while Response stays read-only.
      /// </summary>
      internal MoveFileEventArgs(DicomFindMoveResponse response)
      {
        mResponse = response;
      }

      /// <summary>
      /// An object containing info regarding the file that is being moved
      /// </summary>
      public DicomFindMoveResponse Response { get { return mResponse; } }
      /// <summary>
      /// You must set this instance to an appropriate file for the move to succeed
      /// </summary>
      public DicomFile File { get { return mFile; } set { mFile = value; } }
    }
    
    /// <summary>
    /// An error has occurred that cannot be recovered and has caused the SCP to shutdown.
    /// </summary>
    /// <param name="sender">Object that encountered the error.</param>
    /// <param name="ex">Exception that indicates what really happened.</param>
    public delegate void ErrorOccurredHandler(object sender, System.Exception ex);
    
    /// <summary>
    /// Callback to handle association events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">AssociationEventArgs that contains relevant information for the event.</param>
    public delegate void AssociationEventHandler(DicomSCPManager sender, AssociationEventArgs e);

    /// <summary>
    /// Callback to handle find events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">FindEventArgs that contains relevant information for the event.</param>
    public delegate void FindEventHandler(DicomSCPManager sender, FindEventArgs e);
    
    /// <summary>
    /// Callback to handle move events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="ae">AE Title of the destination.</param>
    public delegate void MoveEventHandler(DicomSCPManager sender, AE ae);
    
    /// <summary>
    /// Callback to handle a file being sent during a move.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">Response that contains relevant information for the event.</param>
    public delegate void MoveFileEventHandler(DicomSCPManager sender, MoveFileEventArgs e);
    
    /// <summary>
    /// Callback to handle Move End events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="ae">Application Entity that files were sent to.</param>
    /// <param name="numSucceeded">Number of files that were succeeded.</param>
    /// <param name="numFailed">Number of files that failed.</param>
    /// <param name="numWarnings">Number of files that warned.</param>
    public delegate void MoveEndedEventHandler(DicomSCPManager sender, AE ae, int numSucceeded, int numFailed, int numWarnings);
    
    /// <summary>
    /// Callback to handle StorageRequestReceived events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">StorageEventArgs that contains relevant information for the event.</param>
    public delegate void StorageNotificationHandler(DicomSCPManager sender, StorageEventArgs e);

    /// <summary>
    /// Callback to handle StorageCommitmentRequestReceived events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">StorageCommitmentEventArgs that contains relevant information for the event.</param>
    public delegate void StorageCommitmentNotificationHandler(DicomSCPManager sender, StorageCommitmentEventArgs e);

    /// <summary>
    /// Callback to handle StorageCommitmentResultsReceived events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="e">StorageCommitResponseEventArgs that contains relevant information for the event.</param>
    public delegate void StorageCommitResultsNotificationHandler(DicomSCPManager sender, StorageCommitResponseEventArgs e);

    /// <summary>
    /// Callback to handle LookupAE events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="ae">Application Entity that information is being requested for.</param>
    public delegate void LookupAEEventHandler(DicomSCPManager sender, AE ae);
    
    /// <summary>
    /// Callback to handle UnsupportedASNEncountered events.
    /// </summary>
    /// <param name="sender">DicomSCPManager that the event was fired from.</param>
    /// <param name="args">Arguments containing relevant information to the event</param>
    public delegate void UnsupportedASNEncounteredHandler(DicomSCPManager sender, UnsupportedASNEncouteredArgs args);
  }
}
