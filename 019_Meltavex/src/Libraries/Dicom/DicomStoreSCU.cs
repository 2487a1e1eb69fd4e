/*
 * Sends DICOM files to a remote store over one association. Connect opens the TCP link and
 * proposes a store service for every pair of abstract syntax and transfer syntax (default and
 * desired). It then blocks on _storeComplete until the ACSE reports the association as established
 * or rejected. _SendFile picks an accepted service, transcodes the file if needed and issues a
 * store request. It then waits for either the confirmation or the association release, and the
 * event handlers pass any failure back through _storeException. SendRequest connects on demand and
 * disconnects afterwards only if it opened the connection itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomCommunications;
using Meltavex.Dicom;
using System.Threading;
using System.Net.Sockets;


namespace Meltavex.Libraries.Dicom {
    public class DicomStoreSCU : DicomSCU {

        #region Store exception classes

        /// <summary>
        /// This class creates it only in onServiceConfirmation, for warning and unrecognized
        /// statuses. _SendFile then throws it as the inner exception of a
        /// StoreFileTransferException, so a warning status still fails the send.
        /// </summary>
        [Serializable]
        public class StoreWarningException : ApplicationException {
            public StoreWarningException(string msg) : base(msg) { }

            public StoreWarningException(string msg, Exception inner) : base(msg, inner) { }

            public StoreWarningException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        /// <summary>
        /// Created in onServiceConfirmation for error statuses. It reaches callers as the inner
        /// exception of a StoreFileTransferException. _SendFile also throws it directly when no
        /// association is established.
        /// </summary>
        [Serializable]
        public class StoreErrorException : ApplicationException {
            public StoreErrorException(string msg) : base(msg) { }

            public StoreErrorException(string msg, Exception inner) : base(msg, inner) { }

            public StoreErrorException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        /// <summary>
        /// Thrown when the TCP connect fails, when the association is rejected (with the rejection
        /// as inner exception), or when the association is released while a store is pending.
        /// </summary>
        [Serializable]
        public class StoreAssociationException : ApplicationException {
            public StoreAssociationException(string msg) : base(msg) { }

            public StoreAssociationException(string msg, Exception inner) : base(msg, inner) { }

            public StoreAssociationException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        /// <summary>
        /// Thrown by _SendFile when the peer accepted neither the desired nor the default transfer
        /// syntax for the file's SOP class.
        /// </summary>
        [Serializable]
        public class UnsupportedTSNException : Exception {
            public UnsupportedTSNException(string msg) : base(msg) { }

            public UnsupportedTSNException(string msg, Exception inner) : base(msg, inner) { }

            public UnsupportedTSNException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        [Serializable]
        public class StoreFileTransferException : Exception {
            public StoreFileTransferException(string msg) : base(msg) { }

            public StoreFileTransferException(string msg, Exception inner) : base(msg, inner) { }

            public StoreFileTransferException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

        #endregion
        // state
        private InitiatorACSE _acse = null;
        /// <summary>
        /// Written by the ACSE and service event handlers and read by Connect and _SendFile after
        /// their waits. It is cleared at the start of each Connect and each file send, so a stale
        /// failure never carries over.
        /// </summary>
        private Exception _storeException = null; // exception generated from ACSE confirmation


        // handlers of errors, exceptions and warnings
        private InformationMessageHandler _errorMessage;
        private ExceptionMessageHandler _exceptionMessage;
        private InformationMessageHandler _warningMessage;

        // encoding
        private TransferSyntax _desiredTSN = WellKnownTSNs.ExplicitVrLittleEndian;
        /// <summary>
        /// The fallback encoding. Connect always proposes it alongside the desired syntax.
        /// </summary>
        private readonly TransferSyntax _defaultTSN = WellKnownTSNs.ImplicitVrLittleEndian;

        /// <summary> Assocation status </summary>
        private ManualResetEvent _associationReleased = new ManualResetEvent(false);
        /// <summary> Store op status </summary>
        private AutoResetEvent _storeComplete = new AutoResetEvent(false);

        /// <summary> Constructor</summary>
        /// <param name="callingAETitle"> hostname of services client</param>
        public DicomStoreSCU(String callingAETitle) : base(callingAETitle) {
        }

        /// <summary>
        /// True only when an ACSE object exists and reports an established association.
        /// </summary>
        public bool Connected {
            get {
                return (_acse != null &&
                   _acse.State == Acse.AssociationState.AssociationEstablished);
            }
        }

        /// <summary> Connect to a remote store state </summary>
        /// <param name="ip">remote dicom store IP-Address </param>
        /// <param name="port">remote dicom store port number</param>
        /// <param name="desiredTSN">
        /// Desired encoding of file data sent to remote node </param>
        /// <param name="abstractSyntaxes"> list of abstract syntaxes store will send</param>
        ///
        public void Connect(String aeTitle, String ip, int port, string desiredTSN, IList abstractSyntaxes) {

            // Calling Connect while connected replaces the existing association rather than adding
            // a second one.
            if (Connected) { // close previous associations
                Disconnect();
            }
            // reset exception object
            _storeException = null;
            // Without this reset, a release left over from a previous association would make the
            // next _SendFile's WaitAny return index 1 at once.
            _associationReleased.Reset();

            // create acse request object.
            _acse = new InitiatorACSE();
            _acse.NegotiableItems.AETitle = CallingAETitle;
            _acse.NegotiableItems.ImplementationUID = new Uid(ImplementationUID); ;
            _acse.NegotiableItems.ImplementationVersionName = ImplementationVersionName;
            // _SendFile waits for each confirmation before returning, so at most one store
            // operation is outstanding at a time.
            _acse.NegotiableItems.Invoke = 1;
            _acse.NegotiableItems.Perform = 1;
            // Matches the 131072-byte socket send buffer set after connecting.
            _acse.NegotiableItems.MaxPDUSize = 131072;
            _acse.AssociationEstablished +=new EventHandler<Acse.AssociationEstablishedEventArgs>(onAssociationEstablished);
            _acse.AssociationRejected +=new EventHandler<Acse.AssociationRejectedEventArgs>(onAssociationRejected);
            _acse.AssociationClosed +=new EventHandler<EventArgs>(onAssociationReleased);



            // construct list of transfer syntaxes to request.
            List<TransferSyntax> transferSyntaxes = new List<TransferSyntax>();
            _desiredTSN = WellKnownTSNs.Get(desiredTSN);
            // With Explicit VR desired, the list is [Implicit, Explicit]. If Implicit is desired,
            // it is added once only, avoiding a duplicate proposal.
            if (_desiredTSN != _defaultTSN) {
                transferSyntaxes.Add(_defaultTSN);
            }
            transferSyntaxes.Add(_desiredTSN);


            // add list of wanted services
            // The request holds AbstractSyntax objects; ToString gives their UID (a string gives itself).
            foreach (object abstractSyntax in abstractSyntaxes) {
                // create a new abstract syntax if it doesn't exist.
                AbstractSyntax newAbstractSyntax = WellKnownASNs.GetOrCreatePrivateASN(abstractSyntax.ToString());

                // One StoreService is created per abstract syntax per transfer syntax. For
                // example, two SOP classes with a non-default desired TSN yield four proposed
                // services.
                foreach (TransferSyntax tsn in transferSyntaxes) {
                    StoreService service = new StoreService(newAbstractSyntax, DicomService.Role.Scu, tsn);
                    // SCU doesn't handle incoming stores (SCP)
                    service.OnConfirmation += new EventHandler<DicomService.MessageEventArgs>(onServiceConfirmation);
                    // Each service routes its confirmations to onServiceConfirmation, which
                    // signals _storeComplete.
                    _acse.NegotiableItems.AddService(service);
                }
            }


            // tcp/ip connect.
            try {
                // A SocketException is rewrapped as a StoreAssociationException that names the
                // target AE, IP and port.
                _tcpClient = new TcpClient(ip, port);
                _tcpClient.SendBufferSize = 131072;
            } catch (SocketException e2) {
                throw new StoreAssociationException(
                      string.Format(Strings.DicomStoreSCU0001, aeTitle, ip, port), e2);
            }

            // Associate starts negotiation and returns. WaitOne has no timeout, so this call
            // blocks until onAssociationEstablished or onAssociationRejected sets _storeComplete.
            _acse.Associate(_tcpClient.GetStream(), aeTitle);
            _storeComplete.WaitOne();
            // On rejection, _storeException holds the reason set by onAssociationRejected and
            // becomes the inner exception.
            if (_acse.State != Acse.AssociationState.AssociationEstablished) {
                _acse.Dispose();
                _acse = null;
                throw new StoreAssociationException(
                      string.Format(Strings.DicomStoreSCU0001, aeTitle, ip, port), _storeException);
            }
        }

        //
        // Release association
        public void Disconnect() {
            // Does nothing when no ACSE exists. The TCP client is closed only inside this branch.
            if (_acse != null) {
                // Handlers are detached after Release, so an AssociationClosed raised while
                // Release runs still reaches onAssociationReleased.
                _acse.Release();
                _acse.AssociationEstablished -= new EventHandler<Acse.AssociationEstablishedEventArgs>(onAssociationEstablished);
                _acse.AssociationRejected -= new EventHandler<Acse.AssociationRejectedEventArgs>(onAssociationRejected);
                _acse.AssociationClosed -= new EventHandler<EventArgs>(onAssociationReleased);
                _acse.Dispose();
                _acse = null;
                if (_tcpClient != null) {
                    _tcpClient.Close();
                    _tcpClient = null;
                }
            }
        }

        /// <summary>
        /// Disconnect runs first so the association and socket close before the wait handles are
        /// closed. The base Dispose then finds _tcpClient already null.
        /// </summary>
        public override void Dispose() {
            Disconnect();
            _associationReleased.Close();
            _storeComplete.Close();
            base.Dispose();
        }

        // stores a file to the current position
        // stores all accepted frames --- does not support partial frames.
        // transcodes to desiredTSN
        public void SendFile(DicomFile file) {
                _SendFile(file,0);
        }


        /// <summary> Synchronous call. </summary>
        /// <param name="ip">remote dicom store IP-Address </param>
        /// <param name="port">remote dicom store port number</param>
        /// <param name="request"></param>
        ///
        public override object SendRequest(string aeTitle, string ip, int port, DicomRequest request) {
            // Only an association opened by this call is closed at the end. A connection made
            // earlier through Connect stays open for further sends.
            bool closeOnCompletion = false;
            try {
                // A request of any other type throws InvalidCastException here. Because
                // closeOnCompletion is still false at that point, nothing is disconnected.
                DicomStoreRequest dicomStoreRequest = (DicomStoreRequest) request;

                if (!Connected) {
                    // The proposed abstract syntaxes are the distinct SOP class UIDs collected by
                    // the request's AddFile.
                    Connect(aeTitle, ip, port, dicomStoreRequest.DesiredTransferSyntax, dicomStoreRequest.GetAbstractSyntaxes());
                    closeOnCompletion = true;
                }
                // Files are sent in order. The first failing file throws and stops the loop, while
                // the finally block still closes a connection opened here.
                for (int i = 0; i < dicomStoreRequest.GetReadOnlyFiles().Count; i++) {
                    _SendFile((DicomFile)dicomStoreRequest.GetReadOnlyFiles()[i],i);
                }
            }
            finally {
                if (closeOnCompletion)
                    Disconnect();
            }
            // The result is always null; every failure is reported by an exception.
            return null;
        }


        // message infrastructure.
        // set error -- Overall Error indicator.
        public event InformationMessageHandler ErrorMessage {
            // The explicit accessors keep handlers in private delegate fields, which the
            // _InformationMessage, _ExceptionMessage and _WarningMessage helpers invoke.
            add { _errorMessage = (InformationMessageHandler)Delegate.Combine(_errorMessage, value); }
            remove { _errorMessage = (InformationMessageHandler)Delegate.Remove(_errorMessage, value); }
        }

        // problem occurred.
        public event ExceptionMessageHandler ExceptionMessage {
            add { _exceptionMessage = (ExceptionMessageHandler)Delegate.Combine(_exceptionMessage, value); }
            remove { _exceptionMessage = (ExceptionMessageHandler)Delegate.Remove(_exceptionMessage, value); }
        }
        //(warning).
        public event InformationMessageHandler WarningMessage {
            add { _warningMessage = (InformationMessageHandler)Delegate.Combine(_warningMessage, value); }
            remove { _warningMessage = (InformationMessageHandler)Delegate.Remove(_warningMessage, value); }
        }
        //
        // handlers for ACSE incoming indications/conformations.
        //
        //(normal).
        void onAssociationReleased(object o, EventArgs e) {
            // Wakes _SendFile's WaitAny with index 1. As a manual-reset event, it stays signalled
            // until the next Connect resets it.
            _associationReleased.Set();
        }

        //(normal).
        void onAssociationEstablished(object o, Acse.AssociationEstablishedEventArgs e) {
            Trace.WriteLine(string.Format(Strings.DicomStoreSCU0002, e.AcceptedAssociation.HostMaxPDUSize));
            // Wakes Connect's WaitOne. This is the same auto-reset event that store confirmations
            // signal later.
            _storeComplete.Set();
        }

        //(abnormal).
        void onAssociationRejected(object o, Acse.AssociationRejectedEventArgs e) {
            // Kept for Connect, which wraps it as the inner exception after its wait returns.
            _storeException = new StoreAssociationException(string.Format("Association rejected: {0}", e.Reason));
            _storeComplete.Set();
        }

        // message is being received
        void onServiceConfirmation(object o, DicomService.MessageEventArgs e) {
            try {

                // Decodes the response command set; its numeric status is cast to the
                // StoreService.Status enum.
                StoreServiceResponseIOD response = new StoreServiceResponseIOD(e.message.CommandSet);
                StoreService.Status status = (StoreService.Status)response.Status;
                switch (status) {
                    // Success leaves _storeException null, as _SendFile set it before sending.
                    case StoreService.Status.Success: {
                            break;
                        }
                    // Refusal and error statuses become a StoreErrorException carrying the
                    // offending element and comment.
                    case StoreService.Status.RefusedOutOfResources:
                    case StoreService.Status.ErrorDataSetDoesNotMatch:
                    case StoreService.Status.ErrorCanNotUnderstand: {
                            string msg = String.Format("Status: {0}; Offending element: {1}; Comment: {2}",
                                                           status.ToString(), response.OffendingElement, response.ErrorComment);
                            _storeException = new StoreErrorException(msg);
                            break;
                        }

                    // Warnings are also stored in _storeException, so _SendFile fails the file for
                    // them as well.
                    case StoreService.Status.WarningCoercionOfDataElements:
                    case StoreService.Status.WarningElementsDiscarded:
                    case StoreService.Status.WarningDataSetDoesNotMatch: {
                            string msg = String.Format("Status: {0}; Offending element: {1}; Comment: {2}",
                                                           status.ToString(), response.OffendingElement, response.ErrorComment);

                            _storeException = new StoreWarningException(msg);
                            break;
                        }
                    // Any status not listed above is treated as a warning.
                    default:
                        _storeException = new StoreWarningException(string.Format("Unrecognized confirmation status: {0}.", status.ToString()));
                        break;
                }

            } finally {
                // Signalling in finally releases the waiting _SendFile even if decoding the
                // response throws.
                _storeComplete.Set();
            }
        }

        void _InformationMessage(string msg) {
            // The null check skips the call when no handler is attached.
            if (_errorMessage != null) _errorMessage(this, msg);
        }

        void _ExceptionMessage(Exception e) {
            if (_exceptionMessage != null) _exceptionMessage(this, e);
        }

        void _WarningMessage(string msg) {
            if (_warningMessage != null) _warningMessage(this, msg);
        }

        // check transfer syntax, and convert if necessary
        // returns true on success
        private bool checkTransferSyntax(TransferSyntax desiredTSN, ref DicomFile file) {
            // Returns true when the file already has, or was converted to, the target encoding.
            // Decompression and compression failures are reported through ExceptionMessage instead
            // of being thrown. Any compressed target other than the three JPEG cases returns
            // false.
            bool handled = false;

            // no conversion required
            if (file.MyDicomFile.MetaData.Tsn == desiredTSN) {
                handled = true;
            }
            // conversion to uncompressed required
            else if (!desiredTSN.Compressed && !file.MyDicomFile.MetaData.Tsn.Compressed) { // implicit conversion
                // The file is left unchanged: a difference between two uncompressed encodings is
                // not acted on here.
                handled = true;
            }
            else if (!desiredTSN.Compressed && file.MyDicomFile.MetaData.Tsn.Compressed) {
                try {
                    // Compressed data going to an uncompressed target is decompressed in place. On
                    // failure the method returns false.
                    file.Decompress();
                    handled = true;
                } catch (Exception e) {
                    string msg = String.Format("Unable to decompress file '{0}'", file.FileName);
                    _ExceptionMessage(new Exception(msg, e));
                }
            }
            else if (desiredTSN == WellKnownTSNs.Jpeg_1) { // conversion to JPEG required
                try {
                    file.CompressJPEG();
                    // Success is judged by the file's resulting Tsn, not by the call returning
                    // without error.
                    if (desiredTSN == file.MyDicomFile.MetaData.Tsn) handled = true;
                } catch (Exception e) {
                    string msg = String.Format("Unable to compress file '{0}'", file.FileName);
                    _ExceptionMessage(new Exception(msg, e));
                }
            }
            else if (desiredTSN == WellKnownTSNs.JPEG2000) { // conversion to JPEG2000 required
                try {
                    // Both JPEG2000 branches pass the same argument 4. Whether the target was
                    // reached is decided only by the Tsn check that follows.
                    file.Compress(4);
                    if (desiredTSN == file.MyDicomFile.MetaData.Tsn) handled = true;
                } catch (Exception e) {
                    string msg = String.Format("Unable to compress file '{0}'", file.FileName);
                    _ExceptionMessage(new Exception(msg, e));
                }
            }
            else if (desiredTSN == WellKnownTSNs.JPEG2000Lossless)  { // conversion to JPEG2000 lossless required
                try {
                    file.Compress(4);
                    if (desiredTSN == file.MyDicomFile.MetaData.Tsn) handled = true;
                } catch (Exception e) {
                    string msg = String.Format("Unable to compress file '{0}'", file.FileName);
                    _ExceptionMessage(new Exception(msg, e));
                }
            }
            return handled;
        }

        /// <summary>
        /// Requires an established association. It chooses the desired-TSN service when the peer
        /// accepted one and falls back to the default otherwise, transcodes the file, sends it, and
        /// blocks until the confirmation or a release arrives.
        /// </summary>
        private void _SendFile(DicomFile file, int i) {
            // check connectivity
            if (_acse == null || _acse.State != Acse.AssociationState.AssociationEstablished) {
                throw new StoreErrorException(Strings.DicomStoreSCU0004);
            }

            // Cleared so a failure from the previous file cannot fail this one.
            _storeException = null;

            // check wether we can support the file we are going to send.
            AbstractSyntax abstractSyntax = file.MyDicomFile.MetaData.MediaStorageSopClassUid;
            // Both lookups use the file's SOP class, so a file whose class was never proposed
            // finds no service.
            DicomService dicomService = _acse.GetAcceptedService(abstractSyntax, _desiredTSN);
            DicomService defaultTsnDicomService = _acse.GetAcceptedService(abstractSyntax, _defaultTSN);
            // The outer exception names the default TSN and its inner exception names the desired
            // TSN, covering both rejected options.
            if (dicomService == null && defaultTsnDicomService == null) {
                // there is no way we support this abstract syntax.
                UnsupportedTSNException unsupportedTSNException = new UnsupportedTSNException(
                     string.Format(Strings.DicomStoreSCU0005, abstractSyntax.ToString(), _desiredTSN.ToString()));

                throw new UnsupportedTSNException(
                     string.Format(Strings.DicomStoreSCU0005, abstractSyntax, _defaultTSN.ToString()), unsupportedTSNException);
            }
            // The desired-TSN service is preferred whenever it was accepted.
            StoreService storeService = ((dicomService != null)
                                             ? dicomService as StoreService
                                             : defaultTsnDicomService as StoreService);

            // see if we have to warn desired tsn is not available.
            if (dicomService == null) {
                _WarningMessage(string.Format("Desired TSN '{0}' not supported. Using default TSN '{1}'",
                                               _desiredTSN, _defaultTSN));
            }

            // handle transcoding.
            // preferrable to send using desired TSN, but send using default if convertion problems occur
            bool convertSucceeded = false;
            if (dicomService != null) {
                // If conversion to the desired TSN fails but the default TSN is accepted and the
                // file converts to it, the file is sent with the default service. For example, a
                // failed JPEG compression of an uncompressed file still succeeds as Implicit VR.
                if (!(convertSucceeded = checkTransferSyntax(_desiredTSN, ref file))) {
                    if (defaultTsnDicomService != null) {
                        if (checkTransferSyntax(_defaultTSN, ref file)) {
                            string msg = String.Format("Unable to transmit file '{0}' using desired TSN '{1}'. Transmitting file using default TSN '{2}'",
                                                        file.FileName, _desiredTSN, _defaultTSN);
                            _WarningMessage(msg);
                            convertSucceeded = true;
                            storeService = defaultTsnDicomService as StoreService;
                        }
                    }
                }
            } else if (defaultTsnDicomService != null) {
                // Only the default was accepted, so only that conversion is tried.
                convertSucceeded = checkTransferSyntax(_defaultTSN, ref file);
            }
            // Reached when every permitted conversion failed; nothing has been sent at this point.
            if (!convertSucceeded) {
                throw new StoreFileTransferException(
                    string.Format("Unable to convert file '{0}' to proper transfer-syntax.", file.FileName));
            }

            // don't dispose of dataset when we are done.
            file.MyDicomFile.DatasetOwned = false;
            file.Sort();
            // Sends the file's dataset through the chosen store service at medium priority.
            storeService.StoreRequest(StoreService.Priority.Medium,
                                      file.MyDicomFile.DataSet);

            // wait for association release or store operation completion
            int result = WaitHandle.WaitAny(new WaitHandle[] { _storeComplete, _associationReleased });
            if (1 == result) { // association was released.
                throw new StoreAssociationException(Strings.DicomStoreSCU0006);

            } // store operation completed. see if problem.
            // Both error and warning statuses end here as a StoreFileTransferException, with the
            // status detail as its inner exception.
            if (_storeException != null) {
                throw new StoreFileTransferException(string.Format(
                                          "Problem occurred while transmitting file: {0}.", file.FileName),
                                          _storeException);
            }
        }
    }
}
