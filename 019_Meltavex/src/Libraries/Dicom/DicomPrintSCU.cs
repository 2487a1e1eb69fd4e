/*
 * Runs a DICOM print job over one association. SendRequest offers grayscale and/or color print
 * management plus verification, opens a TCP connection, and then blocks on an AutoResetEvent while
 * ACSE and service callbacks drive the job. Work proceeds as a chain of confirmations.
 * Establishing the association creates a film session, and that confirmation creates a film box.
 * The film box confirmation sends the first image box. Each image box confirmation then sends the
 * next image, opens a new film box when a page fills, or prints the session once all images are
 * sent. The print confirmation deletes the session, and the delete confirmation ends the wait. The
 * callbacks share _job, _printImageIndex, the UIDs and the film box attribute list, so this order
 * must hold. Failures they report go through Error, which records an exception, clears _associated
 * and wakes SendRequest so it can rethrow after releasing the association.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Print;
using Meltavex.Common.DicomCommunications.Verification;
using MessageEventArgs = Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

using Meltavex.Common.DicomImaging;

namespace Meltavex.Libraries.Dicom
{
	/// <summary>Allows DICOM image printing via a DICOM SCU</summary>
	/// <remarks>Uses this primarily for printing multiple images on a single film or forcing image sizes.
	/// 1. Create a DICOM print job.
	/// 2. Add images to set formatting (combine image/text overlays, force decimation/demagnification etc).
	/// 3. Use DicomPrintSCU to start the print job
	/// </remarks>
	public class DicomPrintSCU : DicomSCU
	{
		#region Private Member Variables
		/// <summary>
		/// Loop condition for the wait in SendRequest; cleared by association close, by the film
		/// session delete confirmation, or by Error.
		/// </summary>
		private bool _associated=false;
		/// <summary>
		/// Set only by Error; the thread blocked in SendRequest throws it after being woken.
		/// </summary>
		private Exception _error=null;

		/// <summary>
		/// Created fresh in each SendRequest and disposed and nulled in its finally block, so the
		/// callbacks only work while a request is running.
		/// </summary>
		private InitiatorACSE _acse=null;
		/// <summary>
		/// Regenerated for each film box (page); later used to delete that film box after it
		/// prints.
		/// </summary>
		private Uid _filmBoxUID = null;
		/// <summary>
		/// Generated when the film session is created; film boxes reference it, and the print and
		/// delete requests target it.
		/// </summary>
		private Uid _filmSessionUID = null;
		private Uid _imageBoxUID = null;

		/// <summary>
		/// The request being printed, cast from SendRequest's argument; its Images, NumRows and
		/// NumColumns drive the page and slot arithmetic.
		/// </summary>
		private DicomPrintJob _job = null;
		/// <summary>
		/// Count of images already sent, which is also the index of the next image in _job.Images.
		/// </summary>
		private int _printImageIndex = 0;
		/// <summary>
		/// Dataset returned with the film box create confirmation; image box UIDs are read from it
		/// by slot.
		/// </summary>
		private ElementList _filmBoxAttrList = null;

		/// <summary>
		/// Wakes the waiting loop in SendRequest; signalled by Error, association close, session
		/// delete and Dispose.
		/// </summary>
		private AutoResetEvent _associationResetEvent = new AutoResetEvent(false);
		/// <summary>
		/// Signalled only on association close, so the finally block in SendRequest can wait for
		/// the release to finish.
		/// </summary>
		private AutoResetEvent _associationClosedEvent = new AutoResetEvent(false);
		#endregion

		#region Constructor
		/// <summary>Constructor.</summary>
		/// <param name="callingAETitle">The calling ae title of this SCU</param>
		public DicomPrintSCU(string callingAETitle)
			: base(callingAETitle)
		{
		}
		#endregion

		#region Destructor
		/// <summary>Destructor.</summary>
		public override void Dispose()
		{
			// Signals the wait event so a thread blocked in SendRequest is woken before the base
			// class disposes.
			_associationResetEvent.Set();
			base.Dispose();
		}
		#endregion

		#region Link Override Methods

		/// <summary>Print job.  The job must contain setting information plus the image.</summary>
		public override object SendRequest(string aeTitle, string ipAddress, int port, DicomRequest request)
		{
			// Throws InvalidCastException if the request is not a DicomPrintJob.
			_job = (DicomPrintJob)request;

			// Clears any signal left from an earlier run, so a stale Set cannot end this request's
			// wait or the close wait early.
			_associationResetEvent.Reset();
			_associationClosedEvent.Reset();

			try
			{
				// Still have to open the connection first.
				_acse = new InitiatorACSE();

				// These handlers are detached again in the finally block before the ACSE is
				// disposed.
				_acse.Aborting += Acse_Aborting;
				_acse.StateChanging += Acse_StateChange;
				_acse.AssociationClosed += Acse_AssociationClosed;
				_acse.AssociationEstablished += Acse_AssociationEstablished;
				_acse.AssociationRejected += Acse_AssociationRejected;
				_acse.ProtocolViolation += Acse_ProtocolViolation;

				// The calling AE title comes from the base class field set by the constructor.
				_acse.NegotiableItems.AETitle = _callingAETitle;
				_acse.NegotiableItems.MaxPDUSize = (uint)DicomSettings.SCUMaxPDUSize;
				_acse.NegotiableItems.ImplementationUID = new Uid("3");
				_acse.NegotiableItems.ImplementationVersionName = "MDBeta3.0g";

				// The grayscale meta service is offered when any image is MONOCHROME1 or
				// MONOCHROME2. The color one is offered when any image is RGB, so a mixed job
				// offers both.
				if (_job.GetPhotometricInterpretations().Contains("MONOCHROME1") ||
					_job.GetPhotometricInterpretations().Contains("MONOCHROME2"))
				{
					GrayscalePrintManagementMetaService grayscalePrinting = new GrayscalePrintManagementMetaService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
					grayscalePrinting.OnFilmBoxCreateConfirmation += FilmBoxCreateConfirmation;
					grayscalePrinting.OnFilmBoxDeleteConfirmation += FilmBoxDeleteConfirmation;
					grayscalePrinting.OnFilmBoxPrintConfirmation += FilmBoxPrintConfirmation;
					grayscalePrinting.OnFilmBoxSetConfirmation += FilmBoxSetConfirmation;

					grayscalePrinting.OnFilmSessionCreateConfirmation += FilmSessionCreateConfirmation;
					grayscalePrinting.OnFilmSessionDeleteConfirmation += FilmSessionDeleteConfirmation;
					grayscalePrinting.OnFilmSessionPrintConfirmation += FilmSessionPrintConfirmation;
					grayscalePrinting.OnFilmSessionSetConfirmation += FilmSessionSetConfirmation;

					grayscalePrinting.OnImageBoxSetConfirmation +=	ImageBoxSetConfirmation;
					_acse.NegotiableItems.AddService(grayscalePrinting);
				}

				if (_job.GetPhotometricInterpretations().Contains("RGB"))
				{
					ColorPrintManagementMetaService colorPrinting = new ColorPrintManagementMetaService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
					colorPrinting.OnFilmSessionCreateConfirmation += FilmSessionCreateConfirmationColor;
					colorPrinting.OnFilmSessionDeleteConfirmation += FilmSessionDeleteConfirmationColor;
					colorPrinting.OnFilmSessionPrintConfirmation += FilmSessionPrintConfirmationColor;
					colorPrinting.OnFilmSessionSetConfirmation += FilmSessionSetConfirmationColor;
					colorPrinting.OnImageBoxSetConfirmation += ImageBoxSetConfirmationColor;

					colorPrinting.OnFilmBoxCreateConfirmation += FilmBoxCreateConfirmationColor;
					colorPrinting.OnFilmBoxDeleteConfirmation += FilmBoxDeleteConfirmationColor;
					colorPrinting.OnFilmBoxPrintConfirmation += FilmBoxPrintConfirmationColor;
					colorPrinting.OnFilmBoxSetConfirmation += FilmBoxSetConfirmationColor;

					_acse.NegotiableItems.AddService(colorPrinting);
				}

				// Verification is always offered alongside print; its confirmation only logs.
				VerificationService verification = new VerificationService(DicomService.Role.Scu, WellKnownTSNs.ImplicitVrLittleEndian);
				verification.OnConfirmation +=	VerificationOnConfirmation;
				_acse.NegotiableItems.AddService(verification);

				Trace.WriteLine(string.Format("PRINT - attempting create socket IP: {0}, Port: {1} ", ipAddress, port));

				// The TcpClient constructor connects immediately, so an unreachable printer throws
				// here and the finally block then runs with _acse already set.
				_tcpClient = new TcpClient(ipAddress, port);
				_tcpClient.ReceiveBufferSize = 65536;
				_tcpClient.SendBufferSize = 65536;

				Trace.WriteLine(string.Format(Strings.DicomPrintSCU0002, aeTitle));

				// Set before Associate so that a callback clearing it during association, such as
				// a rejection, is not overwritten afterwards.
				_associated = true;
				_acse.Associate(_tcpClient.GetStream(), aeTitle);

				// Each wake re-checks _error and the flag. The AutoResetEvent keeps a Set that
				// arrives before WaitOne, so an early callback is not lost.
				while (_associated == true)
				{
					_associationResetEvent.WaitOne();

					if (_error!=null)
						throw _error;
				}
			}
			finally
			{
				// Runs on success and on a thrown error alike. It requests release and waits up to
				// 15 seconds for the close event, only logging a timeout, then detaches the
				// handlers and disposes.
				if (_acse!=null)
				{
					_acse.Release();
					if (!_associationClosedEvent.WaitOne(TimeSpan.FromSeconds(15)))
					{
						Trace.WriteLine("PRINT - Failed to receive an association closed response from DICOM Printer");
					}
					_acse.Aborting -= Acse_Aborting;
					_acse.StateChanging -= Acse_StateChange;
					_acse.AssociationClosed -= Acse_AssociationClosed;
					_acse.AssociationEstablished -= Acse_AssociationEstablished;
					_acse.AssociationRejected -= Acse_AssociationRejected;
					_acse.ProtocolViolation -= Acse_ProtocolViolation;
					_acse.Dispose();
					_acse = null;
				}
			}

			// There is no result value; failure reaches the caller as the ApplicationException
			// thrown from the wait loop.
			return null;
		}

		private void Acse_Aborting(object sender, Acse.AcseAbortingEventArgs e)
		{
			Trace.WriteLine(string.Format(Strings.DicomPrintSCU0003, e.Source, e.Reason));
			// The (Exception)null cast picks the Exception overload of Error, since a bare null
			// would match both overloads.
			Error(string.Format(Strings.DicomPrintSCU0004, e.Source, e.Reason), (Exception)null);
		}

		private void Acse_StateChange(object sender, Acse.AcseStateChangeEventArgs e)
		{
			Trace.WriteLine(string.Format(Strings.DicomPrintSCU0005, e.Current, e.Next));
		}

		private void Acse_AssociationClosed(object sender, EventArgs e)
		{
			Trace.WriteLine("PRINT - Acse Association Closed");
			// Clearing the flag and signalling both events ends the wait loop and the finally
			// block's close wait.
			_associated = false;
			_associationResetEvent.Set();
			_associationClosedEvent.Set();
		}

		private void Acse_AssociationEstablished(object sender, Acse.AssociationEstablishedEventArgs e)
		{
			Trace.WriteLine(string.Format(Strings.DicomPrintSCU0006,
				e.AcceptedAssociation.PeerAETitle,
				e.AcceptedAssociation.PeerImplementationUID,
				e.AcceptedAssociation.PeerImplementationVersionName));

			// Resetting the index makes each association start from the first image; the session
			// create below starts the confirmation chain.
			_printImageIndex = 0;
			SendFilmSessionCreate();
		}

		private void SendFilmSessionCreate()
		{
			// Grayscale is checked first, so a job holding both kinds of image creates its session
			// through the grayscale service.
			if (_job.GetPhotometricInterpretations().Contains("MONOCHROME1") ||
			    _job.GetPhotometricInterpretations().Contains("MONOCHROME2"))
			{
				// Ask for a film session.
				GrayscalePrintManagementMetaService printServiceGrayscale = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;
				// The as cast gives null when the printer did not accept this service, and that is
				// reported through Error.
				if (printServiceGrayscale == null)
				{
					Error("Grayscale printing not supported by AE.", (Exception)null);
					return;
				}

				try
				{
					FilmSessionIOD _filmSet = new FilmSessionIOD();
					// A new session UID is generated for each create; film boxes and the later
					// print and delete requests use it.
					_filmSessionUID = Uid.Generate(0x1BD83);
					// The session's UIDs go in the N-CREATE command only; its attribute list may not
					// carry the SOP Common elements that the IOD starts with (PS3.4 H.4.1.2.1).
					_filmSet.BaseElementList.Remove(VrDictionary.Tags.SopClassUid);
					_filmSet.BaseElementList.Remove(VrDictionary.Tags.SopInstanceUid);
					// Session-level settings are copied from the job: priority, destination,
					// medium, label and copies.
					_filmSet.BasicFilmSessionPresentation.PrintPriority = _job.PrintPriority;
					_filmSet.BasicFilmSessionPresentation.FilmDestination= _job.FilmDestination;
					_filmSet.BasicFilmSessionPresentation.MediumType = _job.MediumType;
					_filmSet.BasicFilmSessionPresentation.FilmSessionLabel = _job.FilmSessionLabel;
					_filmSet.BasicFilmSessionPresentation.NumberOfCopies = _job.NumberCopies;

					// The element list is sorted before it is sent, as every outgoing dataset in
					// this class is.
					_filmSet.BaseElementList.Sort();
					printServiceGrayscale.CreateFilmSession(_filmSessionUID, _filmSet);
				}
				catch (Exception error)
				{
					// Error records the failure and wakes SendRequest; the return ends this step.
					Error("Error sending film session.", error);
					return;
				}
			}
			else if (_job.GetPhotometricInterpretations().Contains("RGB"))
			{
				// Ask for a film session.
				ColorPrintManagementMetaService printServiceColor = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
				if (printServiceColor == null)
				{
					Error("Color printing not supported by AE.", (Exception)null);
					return;
				}

				try
				{
					// Same session setup as the grayscale branch, sent through the color meta
					// service instead.
					FilmSessionIOD _filmSet = new FilmSessionIOD();
					_filmSessionUID = Uid.Generate(0x1BD83);
					// The session's UIDs go in the N-CREATE command only; its attribute list may not
					// carry the SOP Common elements that the IOD starts with (PS3.4 H.4.1.2.1).
					_filmSet.BaseElementList.Remove(VrDictionary.Tags.SopClassUid);
					_filmSet.BaseElementList.Remove(VrDictionary.Tags.SopInstanceUid);
					_filmSet.BasicFilmSessionPresentation.PrintPriority = _job.PrintPriority;
					_filmSet.BasicFilmSessionPresentation.FilmDestination= _job.FilmDestination;
					_filmSet.BasicFilmSessionPresentation.MediumType = _job.MediumType;
					_filmSet.BasicFilmSessionPresentation.FilmSessionLabel = _job.FilmSessionLabel;
					_filmSet.BasicFilmSessionPresentation.NumberOfCopies = _job.NumberCopies;

					_filmSet.BaseElementList.Sort();
					printServiceColor.CreateFilmSession(_filmSessionUID, _filmSet);
				}
				catch (Exception error)
				{
					Error("Error sending film session.", error);
					return;
				}
			}
			else
			{
				// Reached when no image is MONOCHROME1, MONOCHROME2 or RGB, so no session is
				// requested.
				Error("Unsupported photometric interpretation.", (Exception)null);
				return;
			}
		}

		private void Acse_AssociationRejected(object sender, Acse.AssociationRejectedEventArgs e)
		{
			Trace.WriteLine(string.Format(Strings.DicomPrintSCU0007, e.Result, e.Source, e.Reason));
			// A rejected association is routed through Error so SendRequest rethrows it.
			Error(string.Format(Strings.DicomPrintSCU0008, e.Result, e.Source, e.Reason), (Exception)null);
		}

		private void Acse_ProtocolViolation(object sender, Acse.ProtocolViolationEventArgs e)
		{
			// Cause and details are both logged and carried into the recorded exception message.
			string message = String.Format("ACSE Protocol Violation. Cause: {0} -- Details: {1}", e.Cause, e.Details);
			Trace.WriteLine(message);
			Error(message, (Exception)null);
		}
		#endregion

		#region Grayscale Printing Services
		// The main logic for printing
		// 1. Post Film Session (done prior to starting loop)
		// 2. Post Film Box
		// 3. Post Image Box (per image)
		// Repeat steps 2 & 3 for each metaimage (each "appears" to be a different page)

		private void SendImageBoxSet(DicomImage image, int slot, int frame)
		{
			// Builds one grayscale image box for the given slot and frame. The slot is the 1-based
			// position on the current film box, and the N-SET goes to the image box UID that the
			// printer returned for that slot.
			Trace.WriteLine("PRINT - Set image box");
			GrayscaleImageBoxIOD _boxSet = new GrayscaleImageBoxIOD();
			_boxSet.ImagePosition = slot;

			// Each value starts at a default and is passed by ref to GetInteger, which may
			// overwrite it from the image's tag.
			int bitsAllocated = 8;
			int bitsStored = 8;
			int highBit = 7;
			int samplesPerPixel = 1;

			image.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
			_boxSet.BasicGrayscaleImageSequence.BitsAllocated = bitsAllocated;

			image.GetInteger(DicomDataset.Tag.BITS_STORED, ref bitsStored);
			_boxSet.BasicGrayscaleImageSequence.BitsStored = bitsStored;

			_boxSet.BasicGrayscaleImageSequence.Columns = image.Width;

			image.GetInteger(DicomDataset.Tag.HIGH_BIT, ref highBit);
			_boxSet.BasicGrayscaleImageSequence.HighBit = highBit;

			_boxSet.BasicGrayscaleImageSequence.PhotometricInterpretation = image.PhotometricInterpretation;
			_boxSet.BasicGrayscaleImageSequence.PixelRepresentation = image.PixelRepresentation;
			_boxSet.BasicGrayscaleImageSequence.Rows = image.Height;

			image.GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
			_boxSet.BasicGrayscaleImageSequence.SamplesPerPixel = samplesPerPixel;

			_boxSet.Polarity = "NORMAL";

			// If the frame yields no stream, no SET is sent for this slot.
			Stream rawStream = image.GetFrameStream(frame);
			if (rawStream!=null)
			{
				// The stream is rewound so the whole frame is sent, whatever was read from it
				// before.
				rawStream.Position = 0;
				_boxSet.BasicGrayscaleImageSequence.PixelData = rawStream;
				// The pixel data is the image's own stream: the sent message clears the box's
				// elements, which must not close it.
				_boxSet.BaseElementList.ElementsOwned = false;

				// It seems to be required to store the film box attributes and query them directly as below...
				// Otherwise, film box UIDs do NOT match (ie the printer does not match up the image boxes to the film box attribute list).
				FilmBoxIOD _filmBoxSet = new FilmBoxIOD(_filmBoxAttrList);

				// The film box dataset lists image boxes from index 0, so slot is shifted down by
				// one. For example, slot 3 reads the third item, at index 2.
				_imageBoxUID = new Uid((string)_filmBoxSet.ReferencedImageBoxSequence.ReferencedSOPInstanceUID(slot - 1));
				// The sorted box is sent as an N-SET to that image box; its confirmation arrives
				// in ImageBoxSetConfirmation.
				GrayscalePrintManagementMetaService printService = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;
				_boxSet.BaseElementList.Sort();
				printService.SetImageBox(_imageBoxUID, _boxSet);
			}
		}

		private void SendFilmBoxSet()
		{
			// Starts a new page: each call generates a fresh film box UID, references the current
			// film session, and copies the job's layout settings.
			Trace.WriteLine("PRINT - Set film box");

			try
			{
				FilmBoxIOD _filmBoxSet = new FilmBoxIOD();
				_filmBoxSet.ReferencedFilmSessionSequence.ReferencedSOPClassUID = FilmSessionService.BasicFilmSessionSOPClass;

				_filmBoxUID = Uid.Generate(0x1BD83);
				_filmBoxSet.ReferencedFilmSessionSequence.ReferencedSOPInstanceUID = _filmSessionUID;
				_filmBoxSet.BorderDensity = _job.BorderDensity;
				_filmBoxSet.MagnificationType = _job.MagnificationType;
				_filmBoxSet.SmoothingType = _job.SmoothingType;
				_filmBoxSet.FilmOrientation = _job.FilmOrientation;
				_filmBoxSet.ImageDisplayFormat.DisplayType = _job.DisplayType;
				// Columns come first, then rows. For example, NumColumns 3 and NumRows 2 give
				// "3,2", which is a page of six slots.
				_filmBoxSet.ImageDisplayFormat.Format = _job.NumColumns + "," + _job.NumRows;
				_filmBoxSet.FilmSizeID = _job.FilmSize;


				GrayscalePrintManagementMetaService printServiceGrayscale = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;

				_filmBoxSet.BaseElementList.Sort();
				// The create confirmation (FilmBoxCreateConfirmation) carries the image box UIDs
				// that SendImageBoxSet needs.
				printServiceGrayscale.CreateFilmBox(_filmBoxUID, _filmBoxSet);
			}
			catch (Exception error)
			{
				Error("Error setting film box.", error);
				return;
			}
		}

		private void FilmBoxCreateConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Create Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Film box create error.", e);
				return;
			}

			// The returned dataset is kept so image box UIDs can be looked up by slot. The first
			// image of the page then goes into slot 1.
			_filmBoxAttrList = e.message.DataSet.Clone();
			SendImageBoxSet((DicomImage)_job.Images[_printImageIndex], 1, 0);
			_printImageIndex++;
		}

		private void FilmBoxDeleteConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Delete Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film box delete error.", e);
				return;
			}
		}

		private void FilmBoxPrintConfirmation(object sender, MessageEventArgs e)
		{
			// No return follows Error here, so the film box delete is requested whatever the
			// status.
			Trace.WriteLine("PRINT - Film Box Print Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film box print error.", e);
			}

			GrayscalePrintManagementMetaService filmBox = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;
			filmBox.DeleteFilmBox(_filmBoxUID);
		}

		private void FilmBoxSetConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Set Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film box set error.", e);
				return;
			}
		}

		private void FilmSessionCreateConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Create Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film session create error.", e);
				return;
			}
			// A created session leads straight to the first film box.
			SendFilmBoxSet();
		}

		private void FilmSessionDeleteConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Delete Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film session delete error.", e);
			}
			// Reached whatever the delete status; clearing the flag and signalling ends the wait,
			// and SendRequest then releases the association.
			_associated = false;
			_associationResetEvent.Set();
		}

		private void FilmSessionPrintConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Print Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film session print error.", e);
			}

			GrayscalePrintManagementMetaService filmSession = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;
			// No return follows Error here, so the session delete is requested whatever the
			// status; its confirmation ends the job.
			filmSession.DeleteFilmSession(_filmSessionUID);
		}

		private void FilmSessionSetConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Set Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Film session set error.", e);
				return;
			}
		}

		/// <summary>
		/// Only logs; the echo plays no part in the print sequence.
		/// </summary>
		private void VerificationOnConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Echo Service Confirmation");
		}

		private void ImageBoxSetConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Image Box Set Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Image box set error.", e);
				return;
			}

			// Example with 2 columns, 2 rows and 5 images. Confirmations at index 1, 2 and 3 send
			// the next image to slots 2, 3 and 4. At index 4, 4 % 4 is 0 and not equal to 5, so a
			// new film box starts. At index 5 the count is reached, so the session prints.
			if ((_printImageIndex % (_job.NumRows * _job.NumColumns)) == 0 &&
				_printImageIndex != _job.Images.Count)
			{
				SendFilmBoxSet();
			}
			else if (_printImageIndex == _job.Images.Count)
			{
				GrayscalePrintManagementMetaService filmBox = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicGrayscalePrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as GrayscalePrintManagementMetaService;
				filmBox.PrintFilmSession(_filmSessionUID);
			}
			else
			{
				// The slot is the image's position within its page plus one. For example, index 6
				// on a four-slot page goes to slot 3.
				SendImageBoxSet((DicomImage)_job.Images[_printImageIndex], (_printImageIndex % (_job.NumRows * _job.NumColumns)) + 1, 0);
				_printImageIndex++;
			}
		}

		/// <summary>
		/// Builds one status line from the printer attributes in the response dataset, appending
		/// only those whose value multiplicity is above zero.
		/// </summary>
		private void PrinterServiceGetConfirmation(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Printer Service Get Confirmation");
			e.message.CommandSet.Get(VrDictionary.Tags.Status);
			if (HandleCommonServerErrors(e))
			{
				Error("Printer service GET error.", e);
				return;
			}

			string statusString = "";
			ElementList list = e.message.DataSet;
			VrDictionary.Tags[] items = new VrDictionary.Tags[] {
										  VrDictionary.Tags.PrinterStatus,
										  VrDictionary.Tags.PrinterStatusInfo,
										  VrDictionary.Tags.PrinterName,
										  VrDictionary.Tags.Manufacturer,
										  VrDictionary.Tags.ManufacturersModelName,
										  VrDictionary.Tags.DeviceSerialNumber,
										  VrDictionary.Tags.SoftwareVersions
									  };
			foreach(VrDictionary.Tags tag in items)
			{
				Element item = list.Get(tag);
				if (item.VM > 0)
					statusString += string.Format(Strings.DicomPrintSCU0011, tag, item.GetValue(0));
			}
			Trace.WriteLine("PRINT - Status: " + statusString);
		}
		#endregion

		#region Color Printing Services

		//	Our logic to print color is as follows:
		//		- Attach to printer
		//		- Send Film Session Meta information (n Action FilmSessionCreate)
		//		- Add new Film Box (n Action FilmBoxCreate)
		//		- Adds images to the Film box (m Action Image Box SET)
		//		- Ends the print (n Action FilmSessionPrint)
		private void FilmSessionCreateConfirmationColor(object sender, MessageEventArgs e)
		{
			// A created session leads straight to the first color film box.
			Trace.WriteLine("PRINT - Film Session Create Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Film session create error.", e);
				return;
			}

			SendFilmBoxSetColor();
		}

		private void ImageBoxSetConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Image Box Set Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Image box set error.", e);
				return;
			}

			// Because we can print multiple images per film we need to run through
			// some logic to determine what we need to do.
			if ((_printImageIndex % (_job.NumRows * _job.NumColumns)) == 0 &&
				_printImageIndex != _job.Images.Count)
			{
				// Same page logic as the grayscale handler. A full page that is not the last one
				// starts a new color film box; after the final image the session is printed.
				SendFilmBoxSetColor();
			}
			else if (_printImageIndex == _job.Images.Count)
			{
				ColorPrintManagementMetaService filmBox = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
				filmBox.PrintFilmSession(_filmSessionUID);
			}
			else
			{
				SendImageBoxSetColor((DicomImage)_job.Images[_printImageIndex], (_printImageIndex % (_job.NumRows * _job.NumColumns)) + 1, 0);
				_printImageIndex++;
			}
		}

		// Create the film box and send the first image to the printer.
		private void FilmBoxCreateConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Create Confirmation");

			if (HandleCommonServerErrors(e))
			{
				Error("Film box create error.", e);
				return;
			}

			Trace.WriteLine("PRINT - Film Box created successfully");
			// Keeps the response dataset itself, where the grayscale path stores the result of
			// Clone.
			_filmBoxAttrList = e.message.DataSet;

			// The first image of each page goes into slot 1; later ones are sent from
			// ImageBoxSetConfirmationColor.
			SendImageBoxSetColor((DicomImage)_job.Images[_printImageIndex], 1, 0);
			_printImageIndex++;
		}

		/// <summary>
		/// Builds one color image box for the given slot and frame, sent as an N-SET to the UID the
		/// film box lists for that slot.
		/// </summary>
		private void SendImageBoxSetColor(DicomImage image, int slot, int frame)
		{
			Trace.WriteLine("PRINT - Set image box");
			ColorImageBoxIOD _boxSet = new ColorImageBoxIOD();
			_boxSet.ImagePosition = slot;

			int bitsAllocated = 8;
			int bitsStored = 8;
			int highBit = 8;
			int samplesPerPixel = 1;

			image.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
			_boxSet.BasicColorImageSequence.BitsAllocated = bitsAllocated;

			image.GetInteger(DicomDataset.Tag.BITS_STORED, ref bitsStored);
			_boxSet.BasicColorImageSequence.BitsStored = bitsStored;

			_boxSet.BasicColorImageSequence.Columns= image.Width;

			image.GetInteger(DicomDataset.Tag.HIGH_BIT, ref highBit);
			_boxSet.BasicColorImageSequence.HighBit = highBit;

			// The comparison ignores case, so "rgb" passes. Any other interpretation is reported
			// through Error and returns before anything is sent.
			if (String.Compare(image.PhotometricInterpretation, "RGB", true) != 0)
			{
				Error(string.Format(Strings.DicomPrintSCU0012, image.PhotometricInterpretation), (Exception)null);
				return;
			}
			else
			{
				_boxSet.BasicColorImageSequence.PhotometricInterpretation = "RGB";
			}

			Stream rawStream = image.GetFrameStream(frame);

			if (rawStream!=null)
			{
				rawStream.Position = 0;
				_boxSet.BasicColorImageSequence.PixelData = rawStream;
				// The pixel data is the image's own stream: the sent message clears the box's
				// elements, which must not close it.
				_boxSet.BaseElementList.ElementsOwned = false;
				// Pixel representation, rows and samples per pixel are set only once a frame
				// stream exists.
				_boxSet.BasicColorImageSequence.PixelRepresentation = image.PixelRepresentation;
				_boxSet.BasicColorImageSequence.Rows = image.Height;

				image.GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
				_boxSet.BasicColorImageSequence.SamplesPerPixel = samplesPerPixel;

				// It seems to be required to store the film box attributes and query them directly as below...
				// Otherwise, film box UIDs do NOT match (ie the printer does not match up the image boxes to the film box attribute list).
				FilmBoxIOD _filmBoxSet = new FilmBoxIOD(_filmBoxAttrList);

				// Slot 1 maps to the first referenced image box, at index 0.
				_imageBoxUID = new Uid((string)_filmBoxSet.ReferencedImageBoxSequence.ReferencedSOPInstanceUID(slot - 1));
				ColorPrintManagementMetaService printService = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
				_boxSet.BaseElementList.Sort();
				printService.SetImageBox(_imageBoxUID, _boxSet);
			}
		}

		/// <summary>
		/// Only the session reference, display format and film size are set on the color film box;
		/// its create confirmation goes to FilmBoxCreateConfirmationColor.
		/// </summary>
		private void SendFilmBoxSetColor()
		{
			Trace.WriteLine("PRINT - Set film box");
			try
			{
				FilmBoxIOD _filmBoxSet = new FilmBoxIOD();
				_filmBoxSet.ReferencedFilmSessionSequence.ReferencedSOPClassUID = FilmSessionService.BasicFilmSessionSOPClass;

				_filmBoxUID = Uid.Generate(0x1BD83);
				_filmBoxSet.ReferencedFilmSessionSequence.ReferencedSOPInstanceUID = _filmSessionUID;
				_filmBoxSet.ImageDisplayFormat.DisplayType = _job.DisplayType;
				// Columns come first, then rows. For example, 2 columns and 3 rows give "2,3".
				_filmBoxSet.ImageDisplayFormat.Format = _job.NumColumns + "," + _job.NumRows;
				_filmBoxSet.FilmSizeID = _job.FilmSize;

				ColorPrintManagementMetaService printServiceColor = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
				_filmBoxSet.BaseElementList.Sort();
				printServiceColor.CreateFilmBox(_filmBoxUID, _filmBoxSet);
			}
			catch (Exception error)
			{
				Error("Unable to set film box.", error);
				return;
			}
		}

		private void FilmBoxDeleteConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Delete Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Filmbox delete error.", e);
				return;
			}
		}

		private void FilmBoxPrintConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Print Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Filmbox print error.", e);
			}

			ColorPrintManagementMetaService filmBox = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
			// Reached even after a failed print status, since Error does not return the handler.
			filmBox.DeleteFilmBox(_filmBoxUID);
		}

		private void FilmBoxSetConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Box Set Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Filmbox set error.", e);
				return;
			}
		}

		private void FilmSessionDeleteConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Delete Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film session delete error.", e);
				return;
			}
			// On a failed status the return skips these lines, but Error has already cleared the
			// flag and signalled, so the wait ends either way.
			_associated = false;
			_associationResetEvent.Set();
		}

		private void FilmSessionPrintConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Print Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("Film session print error.", e);
			}

			ColorPrintManagementMetaService filmSession = _acse.GetAcceptedService(Meltavex.Common.DicomData.WellKnownASNs.BasicColorPrintManagementMetaSOPClass, Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as ColorPrintManagementMetaService;
			// Deleting the session leads to FilmSessionDeleteConfirmationColor, which ends the
			// wait.
			filmSession.DeleteFilmSession(_filmSessionUID);
		}

		private void FilmSessionSetConfirmationColor(object sender, MessageEventArgs e)
		{
			Trace.WriteLine("PRINT - Film Session Set Confirmation");
			if (HandleCommonServerErrors(e))
			{
				Error("File session set error.", e);
				return;
			}
		}
		#endregion

		#region Print Messages Errors
		// Check for server messages
		// Returns true if there was an error otherwise false.
		private bool HandleCommonServerErrors(MessageEventArgs e)
		{
			// A response with no status element counts as success.
			Element commandStatusElement = e.message.CommandSet.Get(VrDictionary.Tags.Status);
			if (commandStatusElement == null)
				return false;

			// The status value is cast to ushort, so the listed warnings and the zero test below
			// compare against 16-bit codes.
			ushort commandStatus = (ushort)commandStatusElement.GetValue(0);

			switch (commandStatus)
			{
				// These warning codes are logged and treated as success, so the print sequence
				// continues.
				case 0xb600:
					Trace.WriteLine("PRINT - Warning - Memory allocation not supported");
					return false;
				case 0xb601:
					Trace.WriteLine("PRINT - Warning - Film session printing (collation) is not supported");
					return false;
				case 0xb602:
					Trace.WriteLine("PRINT - Warning - Film Session SOP Instance hierarchy does not contain Image Box SOP Instances (empty page)");
					return false;
				case 0xb603:
					Trace.WriteLine("PRINT - Warning - Film Box SOP Instance hierarchy does not contain Image Box SOP Instances (empty page)");
					return false;
				case 0xb604:
					Trace.WriteLine("PRINT - Warning - Image size larger than image box size, the image has been demagnified");
					return false;
				case 0xb605:
					Trace.WriteLine("PRINT - Warning - Requested Min Density or Max Density outside of printer's operating range.  The print will use its respective minimum or maximum density value instead.");
					return false;
				case 0xb609:
					Trace.WriteLine("PRINT - Warning - Image size is larger than the Image Box size.  The Image has been cropped to fit.");
					return false;
				case 0xb60a:
					Trace.WriteLine("PRINT - Warning - Image size or Combined Print Image size is larger than the Image Box size.  The Image or Combined Print Image has been decimated to fit.");
					return false;
				default:
					break;
			}
			// Zero means success; any other unlisted status, such as 0xC603, counts as an error.
			return commandStatus != 0;
		}

		// Handle errors that occur in non-message structure, triggered by messages
		private void Error(string message, MessageEventArgs other)
		{
			// The status text from LastError becomes the inner exception of the recorded error.
			Error(message, new ApplicationException(LastError(other)));
		}

		// Handle errors that occur in non-message structure, triggered by messages
		private void Error(string message, Exception error)
		{
			Trace.WriteLine(string.Format(Strings.DicomPrintSCU0013,message,error));
			// Replaces any earlier error, then clears the flag and signals so the blocked
			// SendRequest thread rethrows this exception.
			_error = new ApplicationException(message, error);
			_associated = false;
			_associationResetEvent.Set();
		}

		// Return status messages
		private string LastError(MessageEventArgs errorMsg)
		{
			// Builds a readable form of a failure status. For example, 0xC603 gives "Error: C603
			// Image size is larger than image box size.", and ToString("X") prints uppercase hex
			// without leading zeros.
			Element commandStatusElement = errorMsg.message.CommandSet.Get(VrDictionary.Tags.Status);
			string lastErrorString = "";

			if (commandStatusElement != null)
			{
				ushort commandStatus = (ushort)commandStatusElement.GetValue(0);
				if (commandStatus!=0)
				{
					lastErrorString += string.Format("Error: {0} ",commandStatus.ToString("X"));

					// Codes not listed here keep only the "Error: <hex>" prefix.
					switch (commandStatus)
					{
						case 0x106:
							lastErrorString += "Invalid attribute value.";
							break;
						case 0x213:
							lastErrorString += "Resource limitation.";
							break;
						case 0xC600:
							lastErrorString += "Film Session SOP Instance hierarchy does not contain Film Box SOP Instances.";
							break;
						case 0xC601:
						case 0xC602:
							lastErrorString += "Unable to create Print Job SOP Instance; print queue is full.";
							break;
						case 0xC603:
							lastErrorString += "Image size is larger than image box size.";
							break;
						case 0xC605:
							lastErrorString += "Insufficient memory in printer to store the image.";
							break;
						case 0xC613:
							lastErrorString += "Combined Print Image size is larger than the Image Box size.";
							break;						
						case 0xC616:
							lastErrorString += "There is an existing Film Box that has not been printed and N-ACTION at theFilm Session level is not supported.  A new Film Box will not be created when  precious Film Box has not been printed.";
							break;
					}

					// An error comment in the command set is appended after the code text when it
					// holds a value.
					if (errorMsg.message.CommandSet.Exists(VrDictionary.Tags.ErrorComment))
					{
						Element comment = errorMsg.message.CommandSet.Get(VrDictionary.Tags.ErrorComment);
						if (comment.VM>0)
							lastErrorString += string.Format(" Comments: {0}", (comment.GetValue(0) as string));
					}
				}
			}
			// Empty when the status element is missing or zero.
			return lastErrorString;
		}
		#endregion
	}
}
