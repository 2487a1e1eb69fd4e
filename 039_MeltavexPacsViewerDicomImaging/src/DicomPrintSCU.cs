/*
 * Sends a print job to a DICOM print SCP as Basic Grayscale or Basic Color Print Management over
 * one association, and blocks the caller until the job ends or fails. SendRequest proposes the
 * meta services and opens the TCP connection. It then waits on progressEvent while the ACSE and
 * service confirmation handlers drive the exchange: film session N-CREATE, film box N-CREATE, one
 * image box N-SET per image with a new film box each time a page fills, then film session N-ACTION
 * print and N-DELETE. The handlers share the job, the current UIDs, the last film box response and
 * index, the next image to send. Failure statuses, rejections, aborts and caught exceptions go
 * through SetLastError, which stores an exception and wakes SendRequest to throw it; the finally
 * block then releases and disposes the association.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Libraries.Dicom;
using Print = Meltavex.Common.DicomCommunications.Print;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Holds one job's state in instance fields that the event handlers read and write, so an
    /// instance runs one SendRequest at a time.
    /// </summary>
    public class DicomPrintSCU : DicomSCU
    {
        /// <summary>
        /// True while the job is in progress, and SendRequest keeps waiting as long as it stays
        /// true. The association-closed handler, the film session delete handlers and SetLastError
        /// clear it.
        /// </summary>
        private bool printing = false;
        /// <summary>
        /// Set only by SetLastError; SendRequest throws it after each wake-up, so any non-null
        /// value ends the job.
        /// </summary>
        private Exception error = null;
        private InitiatorACSE acse = null;
        /// <summary>
        /// UID of the most recently created film box; each new page overwrites it, and the film box
        /// delete requests send it.
        /// </summary>
        private Uid filmboxIUID;
        /// <summary>
        /// UID of the single film session for the job; every film box references it and the print
        /// and delete requests name it.
        /// </summary>
        private Uid filmSessionIUID = null;
        /// <summary>
        /// UID of the image box last sent an N-SET, read from the film box create response rather
        /// than generated.
        /// </summary>
        private Uid imageboxIUID = null;
        /// <summary>
        /// The job being sent, set at the start of SendRequest and read by the handlers for images,
        /// page layout and film attributes.
        /// </summary>
        private DicomPrintJob printJob = null;
        /// <summary>
        /// Position in printJob.Images of the next image to send. The film box create and image box
        /// confirmation handlers advance it after each N-SET, and it decides when a page is full
        /// and when the job is done.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Data set of the last film box N-CREATE response; the set-image-box methods read its
        /// Referenced Image Box Sequence to find each image box UID.
        /// </summary>
        private ElementList MsgDataSet;
        /// <summary>
        /// Wakes SendRequest's wait loop so it re-checks printing and error.
        /// </summary>
        private AutoResetEvent progressEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signalled when the association closes; the finally block in SendRequest waits on it
        /// after Release.
        /// </summary>
        private AutoResetEvent _closeEvent = new AutoResetEvent(false);

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="callingAETitle">Calling AE Title.</param>
        public DicomPrintSCU(string callingAETitle)
            : base(callingAETitle)
        {
        }

        /// <summary>
        /// Disposal.
        /// </summary>
        public override void Dispose()
        {
            // Signals progressEvent before base disposal so a thread waiting in SendRequest wakes
            // and re-checks printing and error.
            progressEvent.Set();
            base.Dispose();
        }

        #endregion




        #region Print Functions

        /// <summary>
        /// Send a print job to the SCP.
        /// </summary>
        /// <param name="aeTitle">SCP's AE Title.</param>
        /// <param name="ipAddress">SCP's IP address.</param>
        /// <param name="port">SCP's port.</param>
        /// <param name="request">Print job.</param>
        /// <returns>Always null.</returns>
        public override object SendRequest(string aeTitle,
                                            string ipAddress,
                                            int port,
                                            DicomRequest request)
        {
            // The request must be a DicomPrintJob; any other type throws InvalidCastException
            // here, before the try block, so no association is created.
            printJob = (DicomPrintJob)request;

            // Clears signals left from an earlier job so the wait loop and the close wait only
            // react to this association.
            progressEvent.Reset();
            _closeEvent.Reset();
            try
            {
                acse = new InitiatorACSE();

                // Every subscription made here is removed in the finally block before the ACSE
                // object is disposed.
                acse.Aborting += new EventHandler<Acse.AcseAbortingEventArgs>(acse_OnAcseAborting);
                acse.StateChanging += new EventHandler<Acse.AcseStateChangeEventArgs>(acse_OnAcseStateChange);
                acse.AssociationClosed += new EventHandler<EventArgs>(acse_OnAssociationClosed);
                acse.AssociationEstablished += new EventHandler<Acse.AssociationEstablishedEventArgs>(acse_OnAssociationEstablished);
                acse.AssociationRejected += new EventHandler<Acse.AssociationRejectedEventArgs>(acse_OnAssociationRejected);
                acse.ProtocolViolation += new EventHandler<Acse.ProtocolViolationEventArgs>(acse_OnProtocolViolation);

                acse.NegotiableItems.AETitle = _callingAETitle;
                acse.NegotiableItems.MaxPDUSize = (uint)DicomSettings.SCUMaxPDUSize;
                acse.NegotiableItems.ImplementationUID = new Uid("3");
                acse.NegotiableItems.ImplementationVersionName = "MDBeta3.0g";

                

                // A job whose interpretations include both a monochrome value and RGB proposes
                // both meta services, but SendFilmSession then uses only the grayscale one.
                if (printJob.PhotometricInterpretations.Contains("MONOCHROME1") || printJob.PhotometricInterpretations.Contains("MONOCHROME2"))
                {
                    Print.GrayscalePrintManagementMetaService printGrayMeta = new Print.GrayscalePrintManagementMetaService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
                    printGrayMeta.OnFilmBoxCreateConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmBoxCreateConfirmation);
                    printGrayMeta.OnFilmBoxDeleteConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmBoxDeleteConfirmation);
                    printGrayMeta.OnFilmBoxPrintConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmBoxPrintConfirmation);
                    printGrayMeta.OnFilmBoxSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmBoxSetConfirmation);
                    printGrayMeta.OnFilmSessionCreateConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmSessionCreateConfirmation);
                    printGrayMeta.OnFilmSessionDeleteConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmSessionDeleteConfirmation);
                    printGrayMeta.OnFilmSessionPrintConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmSessionPrintConfirmation);
                    printGrayMeta.OnFilmSessionSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnFilmSessionSetConfirmation);
                    printGrayMeta.OnImageBoxSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(printGrayMeta_OnImageBoxSetConfirmation);
                    acse.NegotiableItems.AddService(printGrayMeta);

                }
                // Both meta services are proposed with implicit VR little endian, the same
                // transfer syntax later passed to GetAcceptedService to fetch the accepted
                // service.
                if (printJob.PhotometricInterpretations.Contains("RGB"))
                {
                    Print.ColorPrintManagementMetaService printColorMeta = new Print.ColorPrintManagementMetaService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
                    printColorMeta.OnFilmSessionCreateConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmSessionCreateConfirmation);
                    printColorMeta.OnFilmSessionDeleteConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmSessionDeleteConfirmation);
                    printColorMeta.OnFilmSessionPrintConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmSessionPrintConfirmation);
                    printColorMeta.OnFilmSessionSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmSessionSetConfirmation);
                    printColorMeta.OnImageBoxSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnImageBoxSetConfirmation);
                    printColorMeta.OnFilmBoxCreateConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmBoxCreateConfirmation);
                    printColorMeta.OnFilmBoxDeleteConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmBoxDeleteConfirmation);
                    printColorMeta.OnFilmBoxPrintConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmBoxPrintConfirmation);
                    printColorMeta.OnFilmBoxSetConfirmation += new EventHandler<DicomService.MessageEventArgs>(colorMeta_OnFilmBoxSetConfirmation);
                    acse.NegotiableItems.AddService(printColorMeta);
                }

                // Verification is proposed on every association; its confirmation handler only
                // traces.
                Meltavex.Common.DicomCommunications.Verification.VerificationService echoService = new Meltavex.Common.DicomCommunications.Verification.VerificationService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
                echoService.OnConfirmation += new EventHandler<DicomService.MessageEventArgs>(echoService_OnConfirmation);
                acse.NegotiableItems.AddService(echoService);


                System.Diagnostics.Trace.WriteLine("PRINT - attempting create socket IP: " + ipAddress + ", Port: " + port.ToString() + " ");
                // The TcpClient constructor connects at once and throws if the connection fails;
                // that exception leaves SendRequest through the finally block.
                _tcpClient = new TcpClient(ipAddress, port);
                _tcpClient.ReceiveBufferSize = 65536;
                _tcpClient.SendBufferSize = 65536;
                System.Diagnostics.Trace.WriteLine("PRINT - attempting acse connect AETitle: " + aeTitle);
                // printing is set before Associate, so a handler that clears it during or soon
                // after association setup is not overwritten afterwards.
                printing = true;
                acse.Associate(_tcpClient.GetStream(), aeTitle);
                // Each wake-up re-checks both fields. A recorded error is rethrown at once. The
                // loop ends quietly once a handler clears printing without setting error, as after
                // the film session delete confirmation.
                while (printing)
                {
                    progressEvent.WaitOne();
                    if (error != null)
                        throw error;
                }
            }
            finally
            {
                if (acse != null)
                {
                    // Release runs on success and on failure. The close wait is bounded at 15
                    // seconds so a peer that never answers the release cannot hang the caller, and
                    // a timeout is only traced.
                    acse.Release();
                    if (!_closeEvent.WaitOne(TimeSpan.FromSeconds(15)))
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Failed to receive an association closed response from DICOM Printer");
                    }
                    // Removing the handlers before Dispose means events raised after this point no
                    // longer reach this instance's fields.
                    acse.Aborting -= new EventHandler<Acse.AcseAbortingEventArgs>(acse_OnAcseAborting);
                    acse.StateChanging -= new EventHandler<Acse.AcseStateChangeEventArgs>(acse_OnAcseStateChange);
                    acse.AssociationClosed -= new EventHandler<EventArgs>(acse_OnAssociationClosed);
                    acse.AssociationEstablished -= new EventHandler<Acse.AssociationEstablishedEventArgs>(acse_OnAssociationEstablished);
                    acse.AssociationRejected -= new EventHandler<Acse.AssociationRejectedEventArgs>(acse_OnAssociationRejected);
                    acse.ProtocolViolation -= new EventHandler<Acse.ProtocolViolationEventArgs>(acse_OnProtocolViolation);
                    acse.Dispose();
                    acse = null;
                }
            }
            // No result object is produced; success is shown by returning at all, failure by the
            // exception thrown from the wait loop.
            return null;
        }

        #region ACSE EventHandlers

        /// <summary>
        /// Aborting event.
        /// </summary>
        /// <param name="source">Event source.</param>
        /// <param name="e">Event data.</param>
        private void acse_OnAcseAborting(object source, Acse.AcseAbortingEventArgs e)
        {
            // Any abort ends the job through SetLastError, so SendRequest throws rather than
            // returning.
            System.Diagnostics.Trace.WriteLine("PRINT - Acse Aborting Source: " + e.Source.ToString() + ", Reason: " + e.Reason.ToString());
            SetLastError("Acse aborted. Source: " + e.Source.ToString() + ", Reason: " + e.Reason.ToString(), null);
        }

        /// <summary>
        /// State change event.
        /// </summary>
        /// <param name="source">Event source.</param>
        /// <param name="e">Event data.</param>
        private void acse_OnAcseStateChange(object source, Acse.AcseStateChangeEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - ACSE State Change from: " + e.Current + ", To: " + e.Next);
        }

        /// <summary>
        /// Disassociate event.
        /// </summary>
        /// <param name="acse">Event source.</param>
        /// <param name="args">Event data.</param>
        private void acse_OnAssociationClosed(object acse, EventArgs args)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Acse Association Closed");

            // Clears printing without setting an error, so a close with no error recorded lets
            // SendRequest return normally. It also ends the bounded close wait in the finally
            // block.
            printing = false;
            progressEvent.Set();
            _closeEvent.Set();
        }

        /// <summary>
        /// Association established event.
        /// </summary>
        /// <param name="acse">Event source.</param>
        /// <param name="args">Event data.</param>
        private void acse_OnAssociationEstablished(object acse,
            Acse.AssociationEstablishedEventArgs args)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Association established with" + " " + args.AcceptedAssociation.PeerAETitle + "," +
                args.AcceptedAssociation.PeerImplementationUID + "," + args.AcceptedAssociation.PeerImplementationVersionName);
            // Starts the image count at zero for this association before the first film session
            // request.
            index = 0;
            SendFilmSession();
        }

        /// <summary>
        /// Creates the job's film session with N-CREATE through the print meta service that fits
        /// the job, and its confirmation handler continues by creating the first film box. Errors
        /// are recorded with SetLastError rather than thrown, since the caller is the
        /// association-established handler and SendRequest only learns of failures through the
        /// error field.
        /// </summary>
        private void SendFilmSession()
        {
            // Grayscale takes precedence: if the job has MONOCHROME1 or MONOCHROME2, RGB is
            // ignored here even when it is also present.
            if (printJob.PhotometricInterpretations.Contains("MONOCHROME1") || printJob.PhotometricInterpretations.Contains("MONOCHROME2"))
            {
                // A null result, including one produced by the as cast, ends the job with an error
                // and no film session is sent.
                Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;
                if (grayPrint == null)
                {
                    SetLastError("Grayscale printing not supported by AE.", null);
                    return;
                }
                try
                {
                    Print.FilmSessionIOD filmSession = new Print.FilmSessionIOD();
                    // The generated UID is kept in filmSessionIUID because every later film box
                    // references it and the print and delete requests name it.
                    filmSessionIUID = Uid.Generate(114051UL);
                    // The session's UIDs go in the N-CREATE command only; its attribute list may not
                    // carry the SOP Common elements that the IOD starts with (PS3.4 H.4.1.2.1).
                    filmSession.BaseElementList.Remove(Tags.SopClassUid);
                    filmSession.BaseElementList.Remove(Tags.SopInstanceUid);
                    // Session attributes are copied straight from the job; NumberCopies supplies
                    // Number of Copies.
                    filmSession.BasicFilmSessionPresentation.PrintPriority = printJob.PrintPriority;
                    filmSession.BasicFilmSessionPresentation.FilmDestination = printJob.FilmDestination;
                    filmSession.BasicFilmSessionPresentation.MediumType = printJob.MediumType;
                    filmSession.BasicFilmSessionPresentation.FilmSessionLabel = printJob.FilmSessionLabel;
                    filmSession.BasicFilmSessionPresentation.NumberOfCopies = printJob.NumberCopies;
                    // Sorted before sending, matching the ascending tag order in which DICOM data
                    // sets are encoded.
                    filmSession.BaseElementList.Sort();
                    // Its confirmation arrives at printGrayMeta_OnFilmSessionCreateConfirmation.
                    grayPrint.CreateFilmSession(filmSessionIUID, filmSession);
                }
                catch (Exception ex)
                {
                    SetLastError("Error sending film session.", ex);
                }
            }
            else if (printJob.PhotometricInterpretations.Contains("RGB"))
            {
                // Reached only when no monochrome interpretation is present; the color path
                // mirrors the grayscale one through the color meta service and its handlers.
                Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;
                if (colorPrint == null)
                {
                    SetLastError("Color printing not supported by AE.", null);
                    return;
                }
                try
                {

                    Print.FilmSessionIOD filmSession = new Print.FilmSessionIOD();
                    filmSessionIUID = Uid.Generate(114051UL);
                    // The session's UIDs go in the N-CREATE command only; its attribute list may not
                    // carry the SOP Common elements that the IOD starts with (PS3.4 H.4.1.2.1).
                    filmSession.BaseElementList.Remove(Tags.SopClassUid);
                    filmSession.BaseElementList.Remove(Tags.SopInstanceUid);
                    filmSession.BasicFilmSessionPresentation.PrintPriority = printJob.PrintPriority;
                    filmSession.BasicFilmSessionPresentation.FilmDestination = printJob.FilmDestination;
                    filmSession.BasicFilmSessionPresentation.MediumType = printJob.MediumType;
                    filmSession.BasicFilmSessionPresentation.FilmSessionLabel = printJob.FilmSessionLabel;
                    filmSession.BasicFilmSessionPresentation.NumberOfCopies = printJob.NumberCopies;
                    filmSession.BaseElementList.Sort();
                    // Its confirmation arrives at colorMeta_OnFilmSessionCreateConfirmation.
                    colorPrint.CreateFilmSession(filmSessionIUID, filmSession);


                }
                catch (Exception ex)
                {
                    SetLastError("Error sending film session.", ex);
                }
            }
            else
            {
                // No film session is sent, so the job ends with this error as soon as the
                // association is up.
                SetLastError("Unsupported photometric interpretation.", null);
                return;
            }
        }



        /// <summary>
        /// Rejected event.
        /// </summary>
        /// <param name="source">Event source.</param>
        /// <param name="args">Event data.</param>
        private void acse_OnAssociationRejected(object source,
            Acse.AssociationRejectedEventArgs args)
        {
            // Rejection details are both traced and stored, and SendRequest then throws them as
            // the message of its exception.
            System.Diagnostics.Trace.WriteLine(string.Format("PRINT - Association Rejected. Details: {0}, {1}, {2}", args.Result.ToString(), args.Source.ToString(), args.Reason.ToString()));
            SetLastError(String.Format("Print assocation rejected. Details: {0}, {1}, {2}", args.Result.ToString(), args.Source.ToString(), args.Reason.ToString()), null);
        }

        /// <summary>
        /// Protocol violation event.
        /// </summary>
        /// <param name="source">Event source.</param>
        /// <param name="args">Event data.</param>
        private void acse_OnProtocolViolation(object source,
            Acse.ProtocolViolationEventArgs args)
        {
            // The same text goes to the trace and to the stored error.
            string text = "ACSE Protocol Violation. Cause: " + args.Cause.ToString() +
                " -- Details: " + args.Details;
            System.Diagnostics.Trace.WriteLine(text);
            SetLastError(text, null);
        }
        #endregion


        #region Grayscale/Color Event Handlers
        /// <summary>
        /// Runs after each film box N-CREATE, both for the first page and for each later page
        /// started by the image box handler.
        /// </summary>
        private void printGrayMeta_OnFilmBoxCreateConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Create Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film box create error.", msg);
                return;
            }

            // The response data set lists the image box instances the SCP created for this film
            // box. A clone is kept because every image box N-SET on this page reads it.
            MsgDataSet = msg.message.DataSet.Clone();
            // The first image on each page goes to position 1, and index then counts it as sent.
            printGrayMeta_SetImageBox((ImageDicomFileDocumentViewModel)printJob.Images[index], 1, 0);
            index++;
        }

        /// <summary>
        /// Builds a grayscale image box for one image at a 1-based page position. It sends that box
        /// with N-SET to the image box instance the SCP assigned to that position.
        /// </summary>
        private void printGrayMeta_SetImageBox(ImageDicomFileDocumentViewModel DI, int position, int frame)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Set image box");
            Print.GrayscaleImageBoxIOD iod = new Print.GrayscaleImageBoxIOD();
            iod.ImagePosition = position;

            // Values for 8-bit single-sample data (high bit 7 for 8 bits stored) are preset before
            // the ref lookups. They stay in effect wherever GetInteger does not replace them.
            int bitsAllocated = 8;
            int BitsStored = 8;
            int highBit = 7;
            int samplesPerPixel = 1;

            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_ALLOCATED, ref bitsAllocated);
            iod.BasicGrayscaleImageSequence.BitsAllocated = bitsAllocated;
            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_STORED, ref BitsStored);
            iod.BasicGrayscaleImageSequence.BitsStored = BitsStored;
                // Columns come from the image width and Rows, further down, from its height.
                iod.BasicGrayscaleImageSequence.Columns = DI.Width;
            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.HIGH_BIT, ref highBit);
            iod.BasicGrayscaleImageSequence.HighBit = highBit;
            iod.BasicGrayscaleImageSequence.PhotometricInterpretation = DI.PhotometricInterpretation;
            iod.BasicGrayscaleImageSequence.PixelRepresentation = DI.PixelRepresentation;
            iod.BasicGrayscaleImageSequence.Rows = DI.Height;
            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
            iod.BasicGrayscaleImageSequence.SamplesPerPixel = samplesPerPixel;
            // Polarity is always sent as NORMAL, whatever the job says.
            iod.Polarity = "NORMAL";

            // Both callers pass frame 0, so only the first frame of a multi-frame image is
            // printed.
            Stream input = DI.GetPixelData(frame).GetPixelDataStream();

            // When no pixel stream is returned, no N-SET is sent for this image.
            if (input != null)
            {
                // Rewinds the stream so the pixel data is read from its start.
                input.Position = 0;
                iod.BasicGrayscaleImageSequence.PixelData = input;
                Print.FilmBoxIOD printBox = new Print.FilmBoxIOD(MsgDataSet);
                // The referenced sequence is 0-based while positions are 1-based: position 3 reads
                // the third item, at index 2, of the film box response.
                imageboxIUID = new Uid((string)printBox.ReferencedImageBoxSequence.ReferencedSOPInstanceUID(position - 1));
                Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;
                // N-SET to the chosen image box; its confirmation decides whether to send the next
                // image, start a page or print.
                iod.BaseElementList.Sort();
                grayPrint.SetImageBox(imageboxIUID, iod);
            }
        }

        /// <summary>
        /// Creates one film box, one page, in the current film session with N-CREATE. Called after
        /// the film session is created and again whenever the image box handler finds the page
        /// full.
        /// </summary>
        private void printGrayMeta_SetFilmBox()
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Set film box");
            try
            {

                Print.FilmBoxIOD filmBox = new Print.FilmBoxIOD();
                filmBox.ReferencedFilmSessionSequence.ReferencedSOPClassUID = Print.FilmSessionService.BasicFilmSessionSOPClass;
                // Each page gets a fresh UID, replacing the previous one in filmboxIUID.
                filmboxIUID = Uid.Generate(114051UL);
                filmBox.ReferencedFilmSessionSequence.ReferencedSOPInstanceUID = filmSessionIUID;
                filmBox.BorderDensity = printJob.BorderDensity;
                filmBox.MagnificationType = printJob.MagnificationType;
                filmBox.SmoothingType = printJob.SmoothingType;

                filmBox.FilmOrientation = printJob.FilmOrientation;
                filmBox.ImageDisplayFormat.DisplayType = printJob.DisplayType;
                // For NumColumns = 3 and NumRows = 2 the format value is "3,2", a page of 6 image
                // boxes. That matches the page size of 6 the image box handler computes from the
                // same two numbers.
                filmBox.ImageDisplayFormat.Format = printJob.NumColumns.ToString() + "," + printJob.NumRows.ToString();
                filmBox.FilmSizeID = printJob.FilmSize;



                Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;

                filmBox.BaseElementList.Sort();
                // On success the SCP replies through printGrayMeta_OnFilmBoxCreateConfirmation,
                // whose data set carries this page's image box references.
                grayPrint.CreateFilmBox(filmboxIUID, filmBox);


            }
            catch (Exception ex)
            {
                SetLastError("Error setting film box.", ex);
            }
        }

        private void printGrayMeta_OnFilmBoxDeleteConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Delete Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film box delete error.", msg);
                return;
            }
        }

        /// <summary>
        /// Even after a failing status the deletion of the latest film box is still sent;
        /// ReportError has already recorded the error.
        /// </summary>
        private void printGrayMeta_OnFilmBoxPrintConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Print Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film box print error.", msg);
            }
            Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;
            grayPrint.DeleteFilmBox(filmboxIUID);
        }

        private void printGrayMeta_OnFilmBoxSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film box set error.", msg);
                return;
            }

        }

        /// <summary>
        /// A successful session create moves on to the first film box; a failing status ends the
        /// job through ReportError.
        /// </summary>
        private void printGrayMeta_OnFilmSessionCreateConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Create Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session create error.", msg);
                return;
            }

            printGrayMeta_SetFilmBox();

        }

        /// <summary>
        /// Last step of a grayscale job: clearing printing and signalling progressEvent lets
        /// SendRequest leave its loop and release the association. A failing status is recorded
        /// first, so SendRequest throws instead of returning.
        /// </summary>
        private void printGrayMeta_OnFilmSessionDeleteConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Delete Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session delete error.", msg);
            }
            printing = false;
            progressEvent.Set();
        }


        /// <summary>
        /// Arrives after the film session print request. The film session is deleted whether or not
        /// the print status failed, and its delete confirmation finishes the job.
        /// </summary>
        private void printGrayMeta_OnFilmSessionPrintConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Print Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session print error.", msg);
            }
            Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;
            grayPrint.DeleteFilmSession(filmSessionIUID);
        }

        private void printGrayMeta_OnFilmSessionSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session set error.", msg);
                return;
            }

        }

        /// <summary>
        /// Only traces; the echo confirmation does not affect the print sequence.
        /// </summary>
        private void echoService_OnConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Echo Service Confirmation");

        }
        /// <summary>
        /// Drives the page loop after each image box N-SET, with pageSize = NumRows × NumColumns
        /// and index as the count of images already sent. A multiple of pageSize with images left
        /// starts a new film box, and all images sent prints the session. Otherwise the next image
        /// goes to position (index mod pageSize) + 1.
        /// </summary>
        private void printGrayMeta_OnImageBoxSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Image Box Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Image box set error.", msg);
                return;
            }

            // Example with a 2×2 page and 5 images: confirmations at index 1, 2 and 3 send images
            // to positions 2, 3 and 4. At index 4 a new film box starts, and its create handler
            // sends image 5 to position 1. At index 5 all images are sent and the session is
            // printed. With exactly 4 images the first test fails on the count and the print
            // branch runs. NumRows or NumColumns of 0 makes the modulo divide by zero.
            if ((index % (printJob.NumRows * printJob.NumColumns)) == 0 && index != printJob.Images.Count)
            {
                printGrayMeta_SetFilmBox();
            }
            else if (index == printJob.Images.Count)
            {
                // N-ACTION print on the whole film session; its confirmation leads to the session
                // delete.
                Print.GrayscalePrintManagementMetaService grayPrint = acse.GetAcceptedService(WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.GrayscalePrintManagementMetaService;
                grayPrint.PrintFilmSession(filmSessionIUID);
            }
            else
            {
                // Example: on a 3×2 page with index 8, the image at Images[8] goes to position 8
                // mod 6 + 1 = 3.
                printGrayMeta_SetImageBox((ImageDicomFileDocumentViewModel)printJob.Images[index], (index % (printJob.NumRows * printJob.NumColumns)) + 1, 0);
                index++;
            }

        }
        /// <summary>
        /// Handles a printer N-GET confirmation. If the status shows no failure, it collects
        /// printer status, status info, name, manufacturer, model, serial number and software
        /// versions into one trace line.
        /// </summary>
        private void printerService_OnGetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Printer Service Get Confirmation");

            msg.message.CommandSet.Get(Tags.Status);
            if (ErrorOccurred(msg))
            {
                ReportError("Printer service GET error.", msg);
                return;
            }
            string status = "";


            ElementList attributelist = msg.message.DataSet;
            Tags[] Tagvalues = { Tags.PrinterStatus, Tags.PrinterStatusInfo, Tags.PrinterName, Tags.Manufacturer, Tags.ManufacturersModelName, Tags.DeviceSerialNumber, Tags.SoftwareVersions };
            foreach (Tags singleTags in Tagvalues)
            {
                Element temp = attributelist.Get(singleTags);
                // Only attributes with at least one value are appended, each as "Tag: value" with
                // no separator between entries.
                if (temp.VM > 0)
                    status += String.Format("{0}: {1}", singleTags, temp.GetValue(0));
            }
            System.Diagnostics.Trace.WriteLine("PRINT - Status: " + status);
        }

        /// <summary>
        /// Color counterpart of the grayscale session create handler.
        /// </summary>
        private void colorMeta_OnFilmSessionCreateConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Create Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session create error.", msg);
                return;
            }

            colorMeta_SetFilmBox();
        }

        /// <summary>
        /// Ends a color job like its grayscale counterpart. On a failing status it returns before
        /// clearing printing, but ReportError has already cleared it and signalled progressEvent.
        /// </summary>
        private void colorMeta_OnFilmSessionDeleteConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Delete Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session delete error.", msg);
                return;
            }
            printing = false;
            progressEvent.Set();
        }


        /// <summary>
        /// As in grayscale, the session is deleted even after a failing print status.
        /// </summary>
        private void colorMeta_OnFilmSessionPrintConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Print Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film session print error.", msg);
            }

            Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;
            colorPrint.DeleteFilmSession(filmSessionIUID);


        }

        private void colorMeta_OnFilmSessionSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Session Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("File session set error.", msg);
                return;
            }
        }

        /// <summary>
        /// Same page logic as the grayscale handler: pageSize = NumRows × NumColumns. It starts a
        /// new film box at each full page with images left, prints once index reaches Images.Count,
        /// and otherwise sends the next image to position (index mod pageSize) + 1.
        /// </summary>
        private void colorMeta_OnImageBoxSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Image Box Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Image box set error.", msg);
                return;
            }

            if ((index % (printJob.NumRows * printJob.NumColumns)) == 0 && index != printJob.Images.Count)
            {
                colorMeta_SetFilmBox();
            }
            else if (index == printJob.Images.Count)
            {
                Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;

                colorPrint.PrintFilmSession(filmSessionIUID);
            }
            else
            {
                colorMeta_SetImageBox((ImageDicomFileDocumentViewModel)printJob.Images[index], (index % (printJob.NumRows * printJob.NumColumns)) + 1, 0);
                index++;
            }
        }


        /// <summary>
        /// Color counterpart of the grayscale film box create handler; it stores the response data
        /// set itself rather than a clone.
        /// </summary>
        private void colorMeta_OnFilmBoxCreateConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Create Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Film box create error.", msg);
                return;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("PRINT - Film Box created successfully");
            }
            MsgDataSet = msg.message.DataSet;
            // The first image of the page goes to position 1 before index advances.
            colorMeta_SetImageBox((ImageDicomFileDocumentViewModel)printJob.Images[index], 1, 0);
            index++;
        }

        /// <summary>
        /// Builds a color image box for one image and sends it with N-SET. Unlike the grayscale
        /// version, it ends the job for any image whose photometric interpretation is not RGB.
        /// </summary>
        private void colorMeta_SetImageBox(ImageDicomFileDocumentViewModel DI, int position, int frame)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Set image box");
            Print.ColorImageBoxIOD iod = new Print.ColorImageBoxIOD();
            iod.ImagePosition = position;


            int bitsAllocated = 8;
            int BitsStored = 8;
            // The preset high bit here is 8, not 7 as in the grayscale version; it stays only
            // where GetInteger does not replace it.
            int highBit = 8;
            int samplesPerPixel = 1;

            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_ALLOCATED, ref bitsAllocated);
            iod.BasicColorImageSequence.BitsAllocated = bitsAllocated;
            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_STORED, ref BitsStored);
            iod.BasicColorImageSequence.BitsStored = BitsStored;
            iod.BasicColorImageSequence.Columns = (int)DI.Width;
            DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.HIGH_BIT, ref highBit);
            iod.BasicColorImageSequence.HighBit = highBit;

            string interpretation = DI.PhotometricInterpretation;
            // Case-insensitive comparison, so "rgb" passes and is sent as "RGB". Anything else
            // ends the job through SetLastError before any pixel data is read.
            if (String.Compare(interpretation, "RGB", true) != 0)
            {
                SetLastError(
                    String.Format("Image's photometric interpretation is '{0}' (should be RGB).",
                        interpretation), null);
                return;
            }
            iod.BasicColorImageSequence.PhotometricInterpretation = "RGB";
            Stream input = DI.GetPixelData(frame).GetPixelDataStream();
            // Rows, pixel representation and samples per pixel are filled only when there is pixel
            // data, since nothing is sent otherwise.
            if (input != null)
            {
                input.Position = 0;
                iod.BasicColorImageSequence.PixelData = input;
                iod.BasicColorImageSequence.PixelRepresentation = DI.PixelRepresentation;
                iod.BasicColorImageSequence.Rows = DI.Height;
                DI.GetInteger(ImageDicomFileDocumentViewModel.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
                iod.BasicColorImageSequence.SamplesPerPixel = samplesPerPixel;

                Print.FilmBoxIOD printBox = new Print.FilmBoxIOD(MsgDataSet);
                // Same 0-based lookup as grayscale: position 1 reads item 0 of the film box
                // response.
                imageboxIUID = new Uid((string)printBox.ReferencedImageBoxSequence.ReferencedSOPInstanceUID(position - 1));

                Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;
                iod.BaseElementList.Sort();
                colorPrint.SetImageBox(imageboxIUID, iod);




            }
        }

        /// <summary>
        /// Sends the same session reference, display format and film size as the grayscale version,
        /// but no border density, magnification, smoothing or orientation from the job.
        /// </summary>
        private void colorMeta_SetFilmBox()
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Set film box");
            try
            {
                Print.FilmBoxIOD filmBox = new Print.FilmBoxIOD();

                filmBox.ReferencedFilmSessionSequence.ReferencedSOPClassUID = Print.FilmSessionService.BasicFilmSessionSOPClass;
                filmboxIUID = Uid.Generate(114051UL);
                filmBox.ReferencedFilmSessionSequence.ReferencedSOPInstanceUID = filmSessionIUID;
                filmBox.ImageDisplayFormat.DisplayType = printJob.DisplayType;
                filmBox.ImageDisplayFormat.Format = printJob.NumColumns.ToString() + "," + printJob.NumRows.ToString();
                filmBox.FilmSizeID = printJob.FilmSize;
                Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;
                filmBox.BaseElementList.Sort();
                // The confirmation, colorMeta_OnFilmBoxCreateConfirmation, sends the first image
                // of the page.
                colorPrint.CreateFilmBox(filmboxIUID, filmBox);
            }
            catch (Exception ex)
            {
                SetLastError("Unable to set film box.", ex);
            }
        }

        private void colorMeta_OnFilmBoxDeleteConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Delete Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Filmbox delete error.", msg);
                return;
            }
        }

        /// <summary>
        /// Deletes the latest film box even when the print status failed.
        /// </summary>
        private void colorMeta_OnFilmBoxPrintConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Print Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Filmbox print error.", msg);
            }
            Print.ColorPrintManagementMetaService colorPrint = acse.GetAcceptedService(WellKnownASNs.BasicColorPrintManagementMetaSOPClass, WellKnownTSNs.ImplicitVrLittleEndian) as Print.ColorPrintManagementMetaService;
            colorPrint.DeleteFilmBox(filmboxIUID);
        }

        private void colorMeta_OnFilmBoxSetConfirmation(object source, DicomService.MessageEventArgs msg)
        {
            System.Diagnostics.Trace.WriteLine("PRINT - Film Box Set Confirmation");
            if (ErrorOccurred(msg))
            {
                ReportError("Filmbox set error.", msg);
                return;
            }
        }
        #endregion
        #endregion

        #region Error Handling

        /// <summary>
        /// Check for error status in message.
        /// </summary>
        /// <param name="msg">Message from SCP.</param>
        /// <returns>True if the status is an error.</returns>
        private bool ErrorOccurred(DicomService.MessageEventArgs msg)
        {
            // Decides whether a confirmation failed. A missing Status element and a value of 0
            // count as success, and the listed 0xB6xx print warnings are traced and also count as
            // success. Any other non-zero value counts as failure.
            Element status = msg.message.CommandSet.Get(Tags.Status);
            if (status == null)
                return false;
            // Status is taken as a 16-bit unsigned number from the element's first value.
            UInt16 value = (UInt16)status.GetValue(0);

            switch (value)
            {
                case 0xB600:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Memory allocation not supported");
                        return false;
                    }
                case 0xB601:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Film session printing (collation) is not supported");
                        return false;
                    }

                case 0xB602:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Film Session SOP Instance hierarchy does not contain Image Box SOP Instances (empty page)");
                        return false;
                    }

                case 0xB603:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Film Box SOP Instance hierarchy does not contain Image Box SOP Instances (empty page)");
                        return false;
                    }

                case 0xB604:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Image size larger than image box size, the image has been demagnified");
                        return false;
                    }

                case 0xB605:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Requested Min Density or Max Density outside of printer's operating range.  The print will use its respective minimum or maximum density value instead.");
                        return false;
                    }

                case 0xB609:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Image size is larger than the Image Box size.  The Image has been cropped to fit.");
                        return false;
                    }

                case 0xB60A:
                    {
                        System.Diagnostics.Trace.WriteLine("PRINT - Warning - Image size or Combined Print Image size is larger than the Image Box size.  The Image or Combined Print Image has been decimated to fit.");
                        return false;
                    }


                default:
                    // Example: 0x0000 returns false, 0xB604 is caught above and returns false,
                    // 0xC605 returns true.
                    return value != 0;
            }
        }

        /// <summary>
        /// Call if an error occured.
        /// </summary>
        /// <param name="error">Error.</param>
        /// <param name="msg">Message from SCP.</param>
        private void ReportError(string error, DicomService.MessageEventArgs msg)
        {
            // The SCP's status text becomes the inner exception's message, with the given
            // description as the outer message.
            SetLastError(error, new ApplicationException(FormatErrorMessage(msg)));
        }

        /// <summary>
        /// Sets the error and signals the main thread.
        /// </summary>
        /// <param name="error">Error description.</param>
        /// <param name="ex">Inner exception, may be null.</param>
        private void SetLastError(string error, Exception ex)
        {
            System.Diagnostics.Trace.WriteLine(error + " " + ex);
            // A later call replaces an earlier error that SendRequest has not yet thrown. Clearing
            // printing and setting progressEvent wake SendRequest, which then throws this
            // exception.
            this.error = new ApplicationException(error, ex);
            printing = false;
            progressEvent.Set();
        }





        /// <summary>
        /// Format type of error.
        /// </summary>
        /// <param name="msg">Message with status and status elements.</param>
        /// <returns>Error string.</returns>
        private string FormatErrorMessage(DicomService.MessageEventArgs msg)
        {
            // Builds the text for a failing status: "Error: " and the code in hex, then a known
            // description if there is one, then the Error Comment from the command set if present.
            Element status = msg.message.CommandSet.Get(Tags.Status);
            string error = "";

            if (status != null)
            {
                UInt16 value = (UInt16)status.GetValue(0);

                if (value != 0)
                {
                    // For 0xC605 the text begins "Error: C605 Insufficient memory in printer to
                    // store the image."; an unlisted code such as 0xA700 gives just "Error: A700
                    // ".
                    error += "Error: " + value.ToString("X") + " ";
                    // DICOM status field.
                    switch (value)
                    {
                        case 0x0106: error += "Invalid attribute value.";
                            break;
                        case 0x0213: error += "Resource limitation.";
                            break;

                        case 0xC600: error += "Film Session SOP Instance hierarchy does not contain Film Box SOP Instances.";
                            break;
                        // 0xC601 and 0xC602 share one description through the empty case falling
                        // through.
                        case 0xC601:
                        case 0xC602: error += "Unable to create Print Job SOP Instance; print queue is full.";
                            break;
                        case 0xC603: error += "Image size is larger than image box size.";
                            break;

                        case 0xC605: error += "Insufficient memory in printer to store the image.";
                            break;

                        case 0xC613: error += "Combined Print Image size is larger than the Image Box size.";
                            break;

                        case 0xC616: error += "There is an existing Film Box that has not been printed and N-ACTION at theFilm Session level is not supported.  A new Film Box will not be created when  " +
                        "precious Film Box has not been printed.";
                            break;
                    }

                    // Error Comment is appended only when the element exists and holds at least
                    // one value.
                    if (msg.message.CommandSet.Exists(Tags.ErrorComment))
                    {
                        Element comments = msg.message.CommandSet.Get(Tags.ErrorComment);
                        if (comments.VM > 0)
                            error += " Comments: " + (comments.GetValue(0) as string);
                    }
                }
            }
            // Empty when the status is missing or zero.
            return error;
        }

        #endregion


    }
}
