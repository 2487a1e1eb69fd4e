#region Using

using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer.Views;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Pacs.Documents.Models;
using Meltavex.PACS.Services;
using Meltavex.Pacs.AutomationHost;
using Meltavex.PACS.Data;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using DicomDataset = Meltavex.Libraries.Dicom.DicomDataset;
using PrefsG = Meltavex.Applications.PacsViewer.AppCore.Options.GeneralPreferences;
using Meltavex.PACS.Data.Interfaces;
using System.Threading;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Libraries;
using Meltavex.Instrumentation;

#endregion

namespace Meltavex.Applications.PacsViewer.DicomViewer {
	/// <summary>
	/// View model for one displayed image or frame. It owns the image view (guarded by
	/// _imageViewLock), the four corner label lists, the orientation labels and the icon state, and
	/// it registers itself with the memory management service in every constructor.
	/// </summary>
	public class ImageDocumentViewModel : ImageDicomFileDocument, IImageViewSettingsProvider, ILoadDatasetDocument, INotifyPropertyChanged
	{
		#region Variables

		// Used to draw status (loading, unloaded, error)
		private static Font _statusFont = null;
		private static SolidBrush _statusBrush = null;

		// Used to draw a square around the window
		private static Pen _selectedPen = null;

		// Used to draw the reference image overlays
		private static Pen _referencePen = null;
		private static Pen _shadowPen = null;
		private static Font _referenceFont = null;
		private static SolidBrush _referenceBrush = null;

		// Used to draw labels indicating whether corresponding images of the comparison study are visible
		private static Font _comparisonStudyFont = null;
		private static SolidBrush _comparisonStudyBrush =null;
		private static Pen _comparisonStudyBackgroundPen = null;
		private static string _comparisonLabelText = string.Empty;

		// Used to draw labels indicating that multiple patients are visible
		private static Font _differentPatientLabelFont = null;
		private static SolidBrush _differentPatientLabelBrush = null;
		private static Pen _differentPatientLabelBackgroundPen = null;
		private static string _differentPatientLabelText = string.Empty;

		// Used by subclass BookmarkedImageDocumentViewModel
		protected bool _forceWriteToCache = false;

		// Used to force an image not to use an unused tabar scaling factor tag when the image loads.
		// Add true to the CreateDocument() Dictionary<string, object> to use.
		protected bool _ignoreUnusedTags = false;

		public byte[] _buffer = default(byte[]);

		private bool _isTabarFilterEnabled;
		private bool _cached;
		private IDicomImageView _imageView = null;
		protected ImageDocumentViewModel _sourceImage = null;
		private Reference[] _references = null;
		private bool _hasBeenViewed = false;

		private MagnificationDicomImageLabel _magLabel = null;
		private OrientationLabel _topLabel = null;
		private OrientationLabel _bottomLabel = null;
		private OrientationLabel _leftLabel = null;
		private OrientationLabel _rightLabel = null;

		//
		//	Cached Key Images Icons
		//
		private static System.Drawing.Icon EnabledKeyImagesIcon;		
		private static System.Drawing.Icon DisabledKeyImagesIcon;		
        private static System.Drawing.Icon HoveredKeyImagesIcon;

		//
		//	Cached Critical Finding Icons
		//
		private static System.Drawing.Icon CriticalFindingDisabledIcon;
		private static System.Drawing.Icon CriticalFindingEnabledIcon;
		private static System.Drawing.Icon CriticalFindingHoveredIcon;

		//
		//	Cached Teaching File Icons
		//
		private static System.Drawing.Icon TeachingFileEnabledIcon;
		private static System.Drawing.Icon TeachingFileDisabledIcon;
		private static System.Drawing.Icon TeachingFileHoveredIcon;

		private bool _mouseIsOverCriticalFindingIcon = false;
		private bool _mouseWasOverCriticalFindingIcon = false;

		private IImageViewSettingsProvider _imageViewSettingsProvider = null;
		private IAnnotationReferencesProvider _annotationReferencesProvider = null;
		private bool _showScale = false;

		private DisplaySetDocumentViewModel _parent = null;
		protected ImageDicomFileDocumentViewModel _dicomImage = null;
		private long _visibleRefCount = 0;

		private List<Reference> _visibleReferences = new List<Reference>();
		private List<SpineLabelReference> _spineLabelReferences = new List<SpineLabelReference>();

		private ArrayList _upperLeftLabels = new ArrayList();
		private ArrayList _upperRightLabels = new ArrayList();
		private ArrayList _lowerLeftLabels = new ArrayList();
		private ArrayList _lowerRightLabels = new ArrayList();

		protected TextImageLabel _infoLabel = new TextImageLabel(Strings.R_ImageDocument0012, true, ImageLabel.LabelType.NOTIFICATION);
		private TextImageLabel _partialImageLabel = new TextImageLabel(Strings.R_ImageDocument0020, true, ImageLabel.LabelType.NOTIFICATION);
		private TextImageLabel _annotationLabel = new TextImageLabel("", true, ImageLabel.LabelType.NOTIFICATION);
		private TextImageLabel _criticalFindingLabel = new TextImageLabel("", true, ImageLabel.LabelType.NOTIFICATION);
		private TextImageLabel _spineLabelingLabel = new TextImageLabel("", true, ImageLabel.LabelType.NOTIFICATION);
		private ImageIconType _imageIconMask = ImageIconType.none;

		protected object _imageViewLock = new object();
		private DisplaySetPatientOrientation _desiredImageOrientation = null;
		private DisplaySetJustification _horizontalJustification = DisplaySetJustification.Center;
		private DisplaySetJustification _verticalJustification = DisplaySetJustification.Center;

		private Icon _currentKeyImagesIcon = DisabledKeyImagesIcon;
		private Icon _currentCriticalFindingIcon = CriticalFindingDisabledIcon;
		private Icon _currentTeachingFileIcon = TeachingFileDisabledIcon;
		private static readonly Dictionary<string, bool> _AnonymizationSupportedCache = new Dictionary<string, bool>();

		private bool _disposed;

		private static int _disposedOnce;

		private static int _disposedTwice;

		private int _lastControlID = -1;
		#endregion

		#region Events

		public delegate void DocumentChangedHandler(DicomDocument sender);

		public event DocumentChangedHandler DocumentChanged;
		protected virtual void OnDocumentChanged() {
			if (DocumentChanged != null)
				DocumentChanged(this);
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Fonts, pens, brushes and icons are static and shared by every instance. The comparison
		/// and different-patient pens have their Width changed while drawing, so they must only be
		/// used from the drawing thread.
		/// </summary>
		static ImageDocumentViewModel() {
			EnabledKeyImagesIcon = Bitmaps.GetIcon("KeyImagesEnabled.ico");
			DisabledKeyImagesIcon = Bitmaps.GetIcon("KeyImagesDisabled.ico");
			HoveredKeyImagesIcon = Bitmaps.GetIcon("KeyImagesHovered.ico");
			CriticalFindingDisabledIcon = Bitmaps.GetIcon("CriticalFindingsDisabled.ico");
			CriticalFindingEnabledIcon = Bitmaps.GetIcon("CriticalFindingsEnabled.ico");
			CriticalFindingHoveredIcon = Bitmaps.GetIcon("CriticalFindingsHovered.ico");
			TeachingFileEnabledIcon = Bitmaps.GetIcon("TeachingFileEnabled.ico");
			TeachingFileDisabledIcon = Bitmaps.GetIcon("TeachingFileDisabled.ico");
			TeachingFileHoveredIcon = Bitmaps.GetIcon("TeachingFileHovered.ico");

			_statusFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 6);
			// On an 8-bit display the status text and selection frame are white instead of red.
			_statusBrush = new SolidBrush(DicomImageView.Using8BitDisplay ? Color.White : Color.Red);
			_selectedPen = new Pen(DicomImageView.Using8BitDisplay ? Color.White : Color.Red, 1);
			_referencePen = new Pen(Color.White, 1);
			_shadowPen = new Pen(Color.Black, 2);
			_referenceFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 6);
			_referenceBrush = new SolidBrush(Color.White);
			_comparisonStudyFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 2);
			_comparisonStudyBrush = new SolidBrush(Color.Black);
			_comparisonStudyBackgroundPen = new Pen(Color.LightGray);
			_comparisonLabelText = string.Format("{0}", Strings.Comparison);
			_differentPatientLabelFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 2);
			_differentPatientLabelBrush = new SolidBrush(Color.AntiqueWhite);
			_differentPatientLabelBackgroundPen = new Pen(Color.DarkRed);
			_differentPatientLabelText = Strings.MultiplePatientsVisible;
		}

		/// <summary>
		/// Used only by CreateInstance. Every constructor must create ExitEvent before
		/// InitializeModel runs, because LoadCanceled reads it.
		/// </summary>
		protected ImageDocumentViewModel() {
			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		public ImageDocumentViewModel(DicomFileDocumentData docData)
			: base(docData) {
			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, DatasetsSeriesInfo row) : this(series, row, false) {
		}

		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, DicomFileDocumentData docData) : this(series, docData, false) {
		}

		public ImageDocumentViewModel(DicomFile df)
			: base(df) {

			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		/// <summary>
		/// Parent is assigned twice. The new Parent setter caches the typed series and also writes
		/// base.Parent; the second line sets base.Parent directly.
		/// </summary>
		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, DatasetsSeriesInfo row, bool cached)
			: base(new DicomFileDocumentData(row, series.Parent.Model.DocumentData.Datasource)) {
			Parent = series;
			base.Parent = series;
			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
			// When cached is true, ReadIntoMemory reads from the cache data source while that
			// source is available.
			_cached = cached;
			_annotationReferencesProvider = series.AnnotationReferencesProvider;
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, DicomFileDocumentData docData, bool cached)
			: base(docData) {
			Parent = series;
			base.Parent = series;
			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
			_cached = cached;
			_annotationReferencesProvider = series.AnnotationReferencesProvider;
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		/// <summary>
		/// Create a new image (without the overlays).
		/// </summary>
		/// <param name="src">The look and behaviour of the image can copy the WL/WW/symmetry/stretch/etc, as well as the axial, sagittal, coronal position.</param>
		public ImageDocumentViewModel(ImageDocumentViewModel src)
			: base(src) {
			Parent = src.Parent;
			base.Parent = src.Parent;
			ExitEvent = new ManualResetEvent(false);
			InitializeModel(this);
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		/// <summary>
		/// Create a new image (without the overlays).
		/// </summary>
		/// <param name="src">The look and behaviour of the image can copy the WL/WW/symmetry/stretch/etc, as well as the axial, sagittal, coronal position.</param>
		public ImageDocumentViewModel(ImageDocumentViewModel src, int frameNumber)
			: base(src) {
			Parent = src.Parent;
			base.Parent = src.Parent;
			ExitEvent = new ManualResetEvent(false);
			base.FrameNumber = frameNumber;
			InitializeModel(this);
			// The existing view is cloned only for the same frame. For any other frame, InitImage
			// gets createView true and builds a new view for base.FrameNumber, which is why
			// FrameNumber is set before this block.
			try {
				if (frameNumber == src.FrameNumber)
					_imageView = src.ImageView.Clone();
				InitImage(src.ImageView.DicomImage, _imageView == null);
				// _imageView is non-null from here on, either cloned or created by InitImage. The
				// display state is then copied so the new frame looks like the source.
				_imageView.WindowCenter = src.ImageView.WindowCenter;
				_imageView.WindowWidth = src.ImageView.WindowWidth;
				_imageView.SourceRect = src.ImageView.SourceRect;
				_imageView.Stretch = src.ImageView.Stretch;
				_imageView.Inverted = src.ImageView.Inverted;
				ShowScale = src.ShowScale;
				LoadLabels();

				//If we are going to bind this frame to a keyimages then we need 
				//to take the source rectangle we gave it. We don't want to 
				//re-trim it to the image size again. Without that we'll get
				//bitmaps per frame after cropping.
				if (src.Parent.DocumentData.IsKeyImages)
					_imageView.SaveViewSettings(src.ImageView.SourceRect);
				else
					_imageView.CopyZoomFromView(src.ImageView);
				_annotationReferencesProvider = src.AnnotationReferencesProvider;
				State = DocumentState.Loaded;
			}
			catch (Exception ex) {
				State = DocumentState.Error;
				throw new ApplicationException(Strings.ImageDocument0001, ex);
			}
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, ImageDocumentViewModel source, int frameNumber)
			: base(source.DicomFile) {
			Parent = series;
			base.Parent = series;
			ExitEvent = new ManualResetEvent(false);
			base.FrameNumber = frameNumber;
			InitializeModel(this);
			DocumentData.Datasource = source.DocumentData.Datasource;
			try {
				if (frameNumber == source.FrameNumber)
					_imageView = source.ImageView.Clone();
				// Same steps as the constructor above. The datasource is copied from the source
				// because base(source.DicomFile) does not carry it.
				InitImage(source.ImageView.DicomImage, _imageView == null);
				_imageView.WindowCenter = source.ImageView.WindowCenter;
				_imageView.WindowWidth = source.ImageView.WindowWidth;
				_imageView.SourceRect = source.ImageView.SourceRect;
				_imageView.Stretch = source.ImageView.Stretch;
				_imageView.Inverted = source.ImageView.Inverted;
				ShowScale = source.ShowScale;
				LoadLabels();

				//If we are going to bind this frame to a keyimages then we need 
				//to take the source rectangle we gave it. We don't want to 
				//re-trim it to the image size again. Without that we'll get
				//bitmaps per frame after cropping.
				if (Parent.DocumentData.IsKeyImages)
					_imageView.SaveViewSettings(source.ImageView.SourceRect);
				else
					_imageView.CopyZoomFromView(source.ImageView);
				_annotationReferencesProvider = source.AnnotationReferencesProvider;
				State = DocumentState.Loaded;
			}
			catch (Exception ex) {
				State = DocumentState.Error;
				throw new ApplicationException(Strings.ImageDocument0001, ex);
			}
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		/// <summary>
		/// Creates an image document for the first frame of the given image.
		/// </summary>
		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, ImageDicomFileDocumentViewModel image) : this(series, image, 0) {
		}

		/// <summary>
		/// Creates an image document for one frame of the given image.
		/// </summary>
		/// <param name="image"></param>
		/// <param name="frameNumber"></param>
		public ImageDocumentViewModel(DisplaySetDocumentViewModel series, ImageDicomFileDocumentViewModel image, int frameNumber)
			: base(image.Model.DicomFile) {
			Parent = series;
			base.Parent = series;
			ExitEvent = new ManualResetEvent(false);
			base.FrameNumber = frameNumber;
            InitializeModel(this);
			try {
				// createView true: the frame gets its own view over the shared multi-frame image
				// model.
				InitImage(image, true); //Multiframe doesn't need its own ZoomFactory
				_dicomImage = image;
				LoadLabels();
				_annotationReferencesProvider = series.AnnotationReferencesProvider;
				State = DocumentState.Loaded;
			}
			catch (Exception ex) {
				State = DocumentState.Error;
				throw new ApplicationException(Strings.ImageDocument0002, ex);
			}
            Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService memService = Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>();
            memService.RegisterImageDocument(this);
		}

		#endregion

		#region Properties
		protected ManualResetEvent ExitEvent {
			get;
			set;
		}

		public IAnnotationReferencesProvider AnnotationReferencesProvider {
			get {
				return _annotationReferencesProvider;
			}
			set {
				// Null is ignored, so once set the provider can be replaced but never cleared.
				if (value != null) {
					_annotationReferencesProvider = value;
				}
			}
		}

		public new DisplaySetDocumentViewModel Parent {
			get { return _parent; }
			set { _parent = (DisplaySetDocumentViewModel)(base.Parent = value); }
		}

		public bool Cached {
			get { return _cached; }
			set { _cached = value; }
		}


		// Used by the subclass BookmarkedImageDocumentViewModel
		public byte[] Buffer {
			get { return _buffer; }
			protected set { _buffer = value; }
		}

		protected bool LoadCanceled {
			// WaitOne with a zero timeout only tests whether the event is set; it never blocks.
			// The event is set to cancel loading.
			get { return ExitEvent.WaitOne(0, false); }
		}

		public bool HasVisibleReferences {
			get { return _visibleReferences.Count > 0; }
		}

		public int LastControlID {
			get { return _lastControlID; }
			set {
				if (value != _lastControlID) {
					_lastControlID = value;
					OnPropertyChanged("LastControlID");
				}
			}
		}

		/// <summary>
		/// Visibility is a reference count, because several controls can show the same image. The
		/// document stays visible until every Visible = true has been matched by a Visible = false.
		/// The count is clamped at 0 so that extra false calls cannot push it negative.
		/// PropertyChanged fires only when the count crosses between 0 and 1.
		/// </summary>
		public bool Visible {
			get { return _visibleRefCount > 0; }
			set {
				bool wasVisible = Visible;
				if (value) {
					Interlocked.Increment(ref _visibleRefCount);
				} else {
					Interlocked.Decrement(ref _visibleRefCount);
					if (_visibleRefCount < 0)
						_visibleRefCount = 0;
				}
				if (Visible != wasVisible) {
					OnPropertyChanged("Visible");
					// The study-level "first image loaded" and "all mapped display sets visible"
					// notifications are sent once per study; the flags on the study stop them from
					// repeating.
					if (Visible && Parent != null && Parent.Parent != null && Parent.Parent.Visible) {
						StudyDocumentViewModel study = Parent.Parent;
						if (study != null && study.Model != null && study.Model.DocumentData != null) {
							PatientStudyDocumentData pdd = study.Model.DocumentData;
							if (!study.FirstImageLoaded) {
								study.FirstImageLoaded = true;
								PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.StudyVisible, study);
								StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.FirstImageVisible, new BrowserStudyModel() { Accession = pdd.AccessionNumber, StudyUID = pdd.StudyInstanceUID, Modality = pdd.Modality});
							}
							LightBox lb = CommandProcessor.ActiveLightBox;
							// Without an active light box, the all-display-sets check is skipped.
							// The first-image notification above has already been sent.
							if (lb == null)
				                return;
							if (!study.AllMappedDisplaySetsVisible && lb.AreAllMappedDisplaySetsVisible()) {
								study.AllMappedDisplaySetsVisible = true;
								PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.VisibleSeriesLoaded, null);
								StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.AllSeriesVisible, new BrowserStudyModel() { Accession = pdd.AccessionNumber, StudyUID = pdd.StudyInstanceUID, Modality = pdd.Modality});
							}
						}
					}
				}
			}
		}

		public List<Reference> VisibleReferences {
			get { return _visibleReferences; }
		}

		public bool IsKeyImagesOriginal { get; set; }

		public bool MouseIsOverTeachingFileIcon { get; set; }

		public bool MouseIsOverKeyImagesIcon { get; set; }

		public bool MouseIsOverCriticalFindingsIcon {
			get {
				return _mouseIsOverCriticalFindingIcon;
			}
			set {
				_mouseIsOverCriticalFindingIcon = value;
            }
		}

		public ImageIconType ImageIconMask {
			get {
				return _imageIconMask;
			}
			set {
				_imageIconMask = value;
			}
		}

		public bool HideLabels { get; set; }

		public Rectangle KeyImagesIconRect { get; set; }

		public Rectangle CriticalFindingIconRect { get; set; }

		public Rectangle TeachingFileIconRect { get; set; }

		/// <summary>
		/// The hit box extends 10 px to the left of the drawn icon rectangle. For example, an icon
		/// rectangle X=100, W=32 gives bounds X=90, W=42, so the right edge stays at 132.
		/// </summary>
		public Rectangle KeyImagesIconBounds {
			get {
				return new System.Drawing.Rectangle(KeyImagesIconRect.X - 10, KeyImagesIconRect.Y, KeyImagesIconRect.Width + 10, KeyImagesIconRect.Height);
			}
		}

		public Rectangle TeachingFileIconBounds {
			get {
				return new System.Drawing.Rectangle(TeachingFileIconRect.X - 10, TeachingFileIconRect.Y, TeachingFileIconRect.Width + 10, TeachingFileIconRect.Height);
			}
		}

		/// <summary>
		/// The critical finding hit box is widened by only 4 px on the left.
		/// </summary>
		public Rectangle CriticalFindingIconBounds {
			get {
				return new System.Drawing.Rectangle(CriticalFindingIconRect.X - 4, CriticalFindingIconRect.Y, CriticalFindingIconRect.Width + 4, CriticalFindingIconRect.Height);
			}
		}

		public DisplaySetPatientOrientation DesiredImageOrientation {
			get {
				return _desiredImageOrientation;
			}
			// ApplyDesiredImageOrientation runs only when the value changes and the new value is
			// non-null. Setting null just clears the stored value and leaves the current
			// orientation alone.
			set {
				if (value != _desiredImageOrientation) {
					if ((_desiredImageOrientation = value) != null)
						ApplyDesiredImageOrientation(_desiredImageOrientation);
				}
			}
		}

		public DisplaySetJustification HorizontalJustification {
			get {
				return _horizontalJustification;
			}
			set {
				if (value != _horizontalJustification) {
					_horizontalJustification = value;
					if (_dicomImage != null)
						_dicomImage.HorizontalJustification = _horizontalJustification;
				}
			}
		}

		public DisplaySetJustification VerticalJustification {
			get {
				return _verticalJustification;
			}
			set {
				if (value != _verticalJustification) {
					_verticalJustification = value;
					if (_dicomImage != null)
						_dicomImage.VerticalJustification = _verticalJustification;
				}
			}
		}

		private bool? UseGDIImageView {
			get;
			set;
		}

		/// <summary>
		/// Resets the display orientation and then replays the steps computed for the desired right
		/// and bottom directions. Nothing happens until _dicomImage exists, or when both directions
		/// are Unknown. ModelDicomFilePropertyChanged calls this again after the image is rebuilt.
		/// </summary>
		private void ApplyDesiredImageOrientation(DisplaySetPatientOrientation desiredOrientation) {
			if (_dicomImage != null)
				if ((desiredOrientation.Right != AnatomicDirection.Unspecified) || (desiredOrientation.Bottom != AnatomicDirection.Unspecified)) {
					_dicomImage.ResetImageDisplayOrientation(false);

					char desiredRight = GetAnatomicDirectionValue(desiredOrientation.Right);
					char desiredBottom = GetAnatomicDirectionValue(desiredOrientation.Bottom);

					foreach (AutoOrientationHelper.OrientationStep step in AutoOrientationHelper.Instance.GetOrientationSteps(base.DicomFile, desiredRight, desiredBottom)) {
						switch (step) {
							case AutoOrientationHelper.OrientationStep.FlipAroundVerticalAxis:
								_dicomImage.FlipAroundVerticalAxis(false);
								break;
							case AutoOrientationHelper.OrientationStep.RotateRight:
								_dicomImage.RotateLeft(false);
								break;
							case AutoOrientationHelper.OrientationStep.RotateLeft:
								_dicomImage.RotateRight(false);
								break;
						}
					}
				}
		}

		/// <summary>
		/// Maps a direction to its single-letter code; anything unmapped becomes 'U'.
		/// </summary>
		private char GetAnatomicDirectionValue(AnatomicDirection ad) {
			char value = 'U';
			switch (ad) {
				case AnatomicDirection.Anterior:
					value = 'A';
					break;
				case AnatomicDirection.Posterior:
					value = 'P';
					break;
				case AnatomicDirection.Left:
					value = 'L';
					break;
				case AnatomicDirection.Right:
					value = 'R';
					break;
				case AnatomicDirection.Head:
					value = 'H';
					break;
				case AnatomicDirection.Foot:
					value = 'F';
					break;
			}
			return value;
		}

		public Icon KeyImagesIcon {
			get {
				return _currentKeyImagesIcon;
			}
			set {
				_currentKeyImagesIcon = value;
			}
		}

		/// <summary>
		/// Get/Set the TeachingFileIcon
		/// </summary>
		public Icon TeachingFileIcon {
			get {
				return _currentTeachingFileIcon;
			}
			set {
				_currentTeachingFileIcon = value;
			}
		}

		public Reference[] References {
			get { return _references; }
			set { _references = value; }
		}

		internal bool DisplayDataLoaded {
			get {
				// Throws if the view has not been created yet, because _imageView is dereferenced
				// without a null check.
				lock (_imageViewLock) {
					return _imageView.DisplayDataLoaded;
				}
			}
		}

		private bool HasModifyKeyImagePermission {
			get;
			set;
		}

		/// <summary>
		/// One frame per document; subclasses may report more.
		/// </summary>
		public virtual int NumFrames {
			get { return 1; }
		}
		#endregion

		#region Methods
		public void Cancel() {
			CancelLoading();
		}

		public ImageDocumentViewModel Copy(bool? useGDIImageView = null) {
			return CopyToSeries(Parent, useGDIImageView);
		}

		/// <summary>
		/// Returns an empty string when there is no parent series.
		/// </summary>
		public string GenerateFileName() {						
			DisplaySetDocumentViewModel series = Parent;

			if (series != null) {
				return DicomFileSystem.Instance.CreateFileName(series.DocumentData.Modality, series.InstanceUID, DocumentData.InstanceNumber);
			}

			return "";
		}

		/// <summary>
		/// Create a copy of an image.
		/// </summary>
		/// <param name="series">The new series is used when binding/copying to keyimages.</param>
		/// <returns></returns>
		public ImageDocumentViewModel CopyToSeries(DisplaySetDocumentViewModel series, bool? useGDIImageView = null) {
			// Locked files cannot be copied; the WarningException carries a user-facing message.
			if ( ImageView.DicomImage.Model.DicomFile.IsLocked ) {
				throw new WarningException(Strings.ImageDocument0010);
			}

			// Deep-clones the meta header and dataset so that later edits to the copy never touch
			// the source file.
			DicomFile df = new DicomFile();
			df.MetaData.BaseElementList = ImageView.DicomImage.Model.DicomFile.MetaData.BaseElementList.Clone();
			df.DataSet = ImageView.DicomImage.Model.DicomFile.DataSet.Clone();

			SOPCommonModuleIOD sopIod = new SOPCommonModuleIOD(df.DataSet);
			Uid originalSopUid = sopIod.SOPInstanceUID;
			// The copy gets a fresh SOP Instance UID so it can coexist with the original in the
			// archive. The old UID is kept so it can be written into the copy when the target is
			// key images.
			sopIod.SOPInstanceUID = DicomData.GenerateUid();

			ImageDocumentViewModel other = new ImageDocumentViewModel(df);
			var seriesModule = new GeneralSeriesModuleIOD(df.DataSet);
			// When the target series has a different modality, the copy takes the series modality
			// and the image's own modality is kept in OriginalModality.
			if (seriesModule.Modality != series.DocumentData.Modality) {
				var novaIOD = new MeltavexGeneralDataIod(other.DicomFile.DataSet);
				novaIOD.OriginalModality = seriesModule.Modality;
				seriesModule.Modality = series.DocumentData.Modality;
			}
			other.DocumentData.Datasource = DocumentData.Datasource;
			other.DocumentData.FileSize = DocumentData.FileSize;
			other.DocumentData.FileVersion = DocumentData.FileVersion;
			other.DocumentData.HasVoiceAnnotation = DocumentData.HasVoiceAnnotation;
			other.DocumentData.InstanceNumber = DocumentData.InstanceNumber;
			other.DocumentData.ModifiedDate = DocumentData.ModifiedDate;
			other.DocumentData.SeriesInstanceUID = DocumentData.SeriesInstanceUID;
			other.DocumentData.SOPInstanceUID = sopIod.SOPInstanceUID;
			// _sourceImage makes ReadIntoMemory fetch pixel data under the source image's series
			// and instance number.
			other._sourceImage = this;
			other.UseGDIImageView = useGDIImageView.HasValue ? useGDIImageView : UseGDIImageView;

			other.Parent = series;
			other.AnnotationReferencesProvider = this.AnnotationReferencesProvider;

			ImageDicomFileDocumentViewModel clonedImage = new ImageDicomFileDocumentViewModel(other);
			// The copy shares the source's orientation manager. Rotation and flip are written only
			// when they are not at their default values.
			clonedImage.OrientationManager = this.ImageView.DicomImage.OrientationManager;
			if (clonedImage.OrientationManager != null) {
				if (this.ImageView.DicomImage.RotationDegrees != 0)
					clonedImage.OrientationManager.SetRotationDegrees(sopIod, this.ImageView.DicomImage.RotationDegrees, true);
				if (this.ImageView.DicomImage.FlipAlongVerticalAxis)
					clonedImage.OrientationManager.SetFlipAlongVerticalAccess(sopIod, this.ImageView.DicomImage.FlipAlongVerticalAxis, true);
			}

			other.InitImage(clonedImage, true);
			other.LoadLabels();
			other.State = DocumentState.Loaded;

			// The copy is reduced to the single frame currently shown in the source view.
			other._imageView.DicomImage.ConvertToSingleFrame(this.ImageView.FrameNumber);
			other._imageView.WindowCenter = this.ImageView.WindowCenter;
			other._imageView.WindowWidth = this.ImageView.WindowWidth;
			other._imageView.SourceRect = this.ImageView.SourceRect;
			other._imageView.Stretch = this.ImageView.Stretch;
			other._imageView.Inverted = this.ImageView.Inverted;
			other._imageView.ColorMapName = this.ColorMapName;
			other.ShowScale = this.ShowScale;
			// For key images the copy takes the next instance number in the target series: a
			// series with 4 images gives 5. The copy is re-parented, marked dirty so SaveData will
			// write it, and the original instance number tag is dropped.
			if (series.DocumentData.IsKeyImages) {
				other._imageView.SaveViewSettings(this.ImageView.SourceRect);
				other._imageView.DicomImage.SaveOriginalSeriesUID();
				other._imageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.NR_ORIGINAL_SOP_INSTANCE_UID, originalSopUid);
				other._imageView.DicomImage.Remove(ImageDicomFileDocumentViewModel.Tag.NR_ORIGINAL_IMAGE_NUMBER);
				other.DocumentData.InstanceNumber = other.Parent.ImageCount + 1;
				other.DocumentData.SeriesInstanceUID = series.DocumentData.SeriesInstanceUID;
				other.IsDirty = true;
				// A subtracted display is baked into the copy's pixels. The view is then reset so
				// the subtraction is not applied a second time.
				if (this.ImageView.Subtracted) {
					this.ImageView.CopyDisplayToDicomImage(other._imageView.DicomImage, other._imageView.FrameNumber);
					other._imageView.Reset();
				}
				var tempAnnotations = this.ImageView.ConvertAnnotationReferencesToAnnotations();
				foreach (var tempAnnotation in tempAnnotations) {
					// Annotations carried over are only marked for saving when the user holds
					// SaveAnnotations.
					tempAnnotation.SaveAnnotation = Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.SaveAnnotations);
				}
				other._imageView.AddAnnotations(tempAnnotations);
			} else {
				other._imageView.CopyZoomFromView(this.ImageView);
			}

			// Writes the final window values back into the image model so that they are stored
			// with the copy.
			other._imageView.DicomImage.WindowCenter = other._imageView.WindowCenter;
			other._imageView.DicomImage.WindowWidth = other._imageView.WindowWidth = ImageView.WindowWidth;

			return other;
		}

		public virtual void ClearAnnotationInProgress() {
			if(_imageView != null && _imageView.DicomImage != null ) {
				_imageView.DicomImage.ClearAnnotationInProgress();
			}
		}

		public virtual void FinishAnnotationInProgress() {
			if (_imageView != null && _imageView.DicomImage != null) {
				_imageView.SetAnnotationInProgressAsCompleted();
			}
		}

		/// <summary>
		/// Updates the hover flags from the cursor and reports whether the icon to show differs
		/// from the one drawn last. The checks run in order and return at the first hit, so later
		/// icons are not hit-tested when an earlier one already needs a redraw.
		/// </summary>
		public bool IsRedrawRequired(System.Drawing.Point mouseCursor) {

			IsMouseOverElement(mouseCursor, KeyImagesIconBounds, ImageIconType.keyImages);

			if (MouseIsOverKeyImagesIcon && EnabledKeyImagesIcon != _currentKeyImagesIcon) {
				return true;
			} else if (MouseIsOverKeyImagesIcon && HoveredKeyImagesIcon != _currentKeyImagesIcon) {
				return true;
			} else if (!MouseIsOverKeyImagesIcon && IsKeyImagesOriginal && EnabledKeyImagesIcon != _currentKeyImagesIcon) {
				return true;
			} else if (!MouseIsOverKeyImagesIcon && !Parent.DocumentData.IsKeyImages && !IsKeyImagesOriginal && DisabledKeyImagesIcon != _currentKeyImagesIcon) {
				return true;
			}

			IsMouseOverElement(mouseCursor, CriticalFindingIconBounds , ImageIconType.criticalFinding);

			if (MouseIsOverCriticalFindingsIcon) {
				return true;
			} else if (!MouseIsOverCriticalFindingsIcon && !Parent.DocumentData.IsKeyImages && _mouseWasOverCriticalFindingIcon) {
				_mouseWasOverCriticalFindingIcon = false;
				return true;
			}

			IsMouseOverElement(mouseCursor, TeachingFileIconBounds , ImageIconType.TeachingFile);
			if (MouseIsOverTeachingFileIcon) {
				return true;
			} else if (!MouseIsOverTeachingFileIcon) {
				return true;
			}

			return false;
		}
		/// <summary>
		/// Edges are inclusive. A miss clears all three hover flags, not just the one for this
		/// type, so the order of calls in IsRedrawRequired matters.
		/// </summary>
		public bool IsMouseOverElement(System.Drawing.Point mouseCursor, System.Drawing.Rectangle rect, ImageIconType type) {

			if (mouseCursor.X >= rect.X && mouseCursor.X <= (rect.Width + rect.X) && mouseCursor.Y >= rect.Y && mouseCursor.Y <= (rect.Height + rect.Y)) {
				if (type == ImageIconType.keyImages) {
					MouseIsOverKeyImagesIcon = true;
				} else if (type == ImageIconType.criticalFinding) {
					MouseIsOverCriticalFindingsIcon = true;
				} else if (type == ImageIconType.TeachingFile) {
					MouseIsOverTeachingFileIcon = true;
				}
				return true;
			} else {
				MouseIsOverKeyImagesIcon = false;
				MouseIsOverCriticalFindingsIcon = false;
				MouseIsOverTeachingFileIcon = false;
				return false;
			}
		}

		/// <summary>
		/// Can arrive on a worker thread, so the handlers must not assume they are on the UI
		/// thread.
		/// </summary>
		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// May be called from main thread or non-ui thread
			switch (e.PropertyName) {
				case "LoadException":
					ModelLoadExceptionPropertyChanged(base.LoadException);
					break;
				case "DicomFile":
					ModelDicomFilePropertyChanged(base.DicomFile);
					break;
			}
		}

		private void InitializeModel(DicomFileDocument doc) {
			HasModifyKeyImagePermission = Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.ModifyKeyImages);
			doc.PropertyChanged += OnModelPropertyChanged;
			// The teaching-file icon is masked out when teaching files are disabled, or when the
			// datasource is known and is not a teaching-file server.
			if (!Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.EnableTeachingFiles || (doc.DocumentData.Datasource != null && !doc.DocumentData.Datasource.IsTeachingFileServer)) {
				_imageIconMask = ImageIconType.TeachingFile;
			}
		}

		/// <summary>
		/// Unsubscribes before cancelling so that a cancelled load cannot reach the handlers of a
		/// disposed document.
		/// </summary>
		private void DeinitializeModel(DicomFileDocument doc) {
			doc.PropertyChanged -= OnModelPropertyChanged;
			doc.CancelLoading();
		}

		/// <summary>
		/// After a failed load, an image view model is still built over this document so that the
		/// view and labels exist and Draw can run.
		/// </summary>
		private void ModelLoadExceptionPropertyChanged(Exception ex) {
			_dicomImage = new ImageDicomFileDocumentViewModel(this);
			InitImage(_dicomImage, true);
		}

		/// <summary>
		/// A new DicomFile replaces the old image view model. The old one is closed first.
		/// Justification and desired orientation are reapplied to the new one before the view is
		/// built. DoEvents pumps pending UI messages on the UI thread; reached through the event on a
		/// loader's thread, it pumps nothing (a thread without windows has none; Mono's X11 driver
		/// crashes on it).
		/// </summary>
		private void ModelDicomFilePropertyChanged(DicomFile df) {
			if (_dicomImage != null) {
				_dicomImage.TryClose();
				_dicomImage = null;
			}
			_dicomImage = new ImageDicomFileDocumentViewModel(this) {
				HorizontalJustification = _horizontalJustification,
				VerticalJustification = _verticalJustification
			};
			if (DesiredImageOrientation != null) {
				ApplyDesiredImageOrientation(DesiredImageOrientation);
			}
			InitImage(_dicomImage, true);
			LoadLabels();
			OnDocumentChanged();
			State = DocumentState.Loaded;
			if (Meltavex.Pacs.PacsViewer.App.Instance.MainForm != null && !Meltavex.Pacs.PacsViewer.App.Instance.MainForm.InvokeRequired)
				System.Windows.Forms.Application.DoEvents();
		}

		protected override DicomDocument CreateInstance() {
			return new ImageDocumentViewModel();
		}

		/// <summary>
		/// With no view yet, the file is read and parsed and the method returns; the reset and auto
		/// filters are then applied by LoadLabels. Otherwise the image is reloaded (first frame
		/// only), reset, and the modality auto filters are reapplied. IsDirty is cleared because
		/// this is a fresh state.
		/// </summary>
		public virtual void LoadOld() {
			if (LoadCanceled)
				return;
			lock (_imageViewLock) {
				if (ImageView == null) {
					ReadIntoMemory();
					Parse();
					return;
				} else if (ImageView.FrameNumber == 0) {
					ImageView.DicomImage.Reload();
					UpdateStudySpineLabelReferences(ImageView.DicomImage);
                    if (!Parent.DocumentData.IsKeyImages)
                        ImageView.UpdateAnnotationReferences();
					DicomImageView.RedrawAllViews();
				}
				ImageView.Reset();
				if ((Parent.DocumentData.Modality == "XA") && (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoSharpenXAs))
					Sharpen();
				if ((Parent.DocumentData.Modality == "CR") && (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs))
					LocalContrastEnhancement();
				UpdateImageInfoLabel(false);
				OnDocumentChanged();
				IsDirty = false;
			}
		}

		/// <summary>
		/// Guarded so that a second Dispose only bumps a static counter and does nothing else. The
		/// handlers wired in InitImage and OnImageReload are removed before the view is disposed so
		/// that the shared annotation and orientation managers no longer hold this document.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (_disposed) {
				_disposedTwice++;
				return;
			}
			_disposed = true;
			_disposedOnce++;
			DeinitializeModel(this);
			lock (_imageViewLock) {
				if (_imageView != null) {
					_imageView.DicomImage.AnnotationManager.AnnotationsChanged -= OnAnnotationsChanged;
					_imageView.DicomImage.OrientationManager.OrientationsChanged -= OnOrientationChanged;
					_imageView.DicomImage.Changed -= OnImageChanged;
					_imageView.Reload -= OnImageReload;
					((IDisposable)_imageView).Dispose();
					_imageView = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Saves only dirty documents, only with SaveImages, only when the image loaded without
		/// error, and only for frame 0.
		/// </summary>
		protected override void SaveData() {
			if (!IsDirty)
				return;
			if (!Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.SaveImages))
				return;
			if (ImageView.DicomImage.Model.State != DocumentState.Error) {
				if (ImageView.FrameNumber == 0) {
					// Copies into key images or teaching files take the patient, study and series
					// identity of the target so the archive files them there. The key-images flag
					// is written explicitly.
					if (Parent.DocumentData.IsKeyImages || Parent.Parent.Model.DocumentData.IsTeachingFile) { // saving a keyimage rather than an original image series
						// set keyimages patient and study info
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.PATIENT_ID, Parent.Parent.Model.DocumentData.Patient.ID);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.PATIENT_NAME, String.Format(Strings.ImageDocument0004, Parent.Parent.Model.DocumentData.Patient.LastName, Parent.Parent.Model.DocumentData.Patient.FirstName));
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.STUDY_ID, Parent.Parent.Model.DocumentData.StudyID);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.STUDY_INSTANCE_UID, Parent.Parent.Model.InstanceUID);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.ACCESSION_NUMBER, Parent.Parent.Model.DocumentData.AccessionNumber);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.STUDY_DESCRIPTION, Parent.Parent.Model.DocumentData.StudyDescription);
						ImageView.DicomImage.SetInteger(ImageDicomFileDocumentViewModel.Tag.NR_TEACHING_FILE_FLAG, Parent.Parent.Model.DocumentData.IsTeachingFile ? 1 : 0);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_DESCRIPTION, Parent.DocumentData.SeriesDescription);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID, Parent.InstanceUID);
						ImageView.DicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.SERIES_NUMBER, Parent.DocumentData.SeriesNumber.ToString());
						// important - specifically save this tag as keyimages
						ImageView.DicomImage.SetInteger(ImageDicomFileDocumentViewModel.Tag.NR_KEY_IMAGE_FLAG, Parent.DocumentData.IsKeyImages ? 1 : 0);
						ImageView.DicomImage.SetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER, DocumentData.InstanceNumber);
						ImageView.DicomImage.Remove(ImageDicomFileDocumentViewModel.Tag.ECHO_NUMBERS);
						if (!string.IsNullOrWhiteSpace(ImageView.ColorMapName)) {
							ImageView.DicomImage.Model.GetIOD<NRVOILUTModuleIOD>().MeltavexColorMapName = ImageView.ColorMapName;
						}
						ImageView.SaveViewSettings(ImageView.SourceRect);
					}
					// When there is no cache path yet, one is derived from patient group, patient
					// ID, study UID, modality, series UID and instance number.
					if (ImageView.DicomImage.Model.CachedFilePath == null || ImageView.DicomImage.Model.CachedFilePath == "") {
						String folderName = DicomFileSystem.Instance.CreateCacheFolderName(Parent.Parent.Model.DocumentData.Patient.PatientGroup, Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.InstanceUID);
						ImageView.DicomImage.Model.CachedFilePath = Path.Combine(folderName, DicomFileSystem.Instance.CreateFileName(Parent.DocumentData.Modality, base.Parent.InstanceUID, DocumentData.InstanceNumber));
					}
					// With a study datasource the file goes through the datasource; without one it
					// is saved locally.
					if (Parent.Parent.Model.DocumentData.Datasource != null ) {
						Parent.Parent.Model.DocumentData.Datasource.PatientData.SaveImageFile(Parent.Parent.Model.DocumentData.Patient.PatientGroup, Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.InstanceUID, Parent.DocumentData.Modality, Parent.InstanceUID, DocumentData.InstanceNumber, new Meltavex.Libraries.Dicom.DicomFile(ImageView.DicomImage.Model.DicomFile, Meltavex.Dicom.RequiredTags.None, false, false));
					} else {
						ImageView.DicomImage.Save();
					}
				}
			}
		}

		public IImageViewSettingsProvider ImageViewSettingsProvider {
			get {
				return _imageViewSettingsProvider;
			}
			set {
				_imageViewSettingsProvider = value;
			}
		}

		public virtual void LoadDisplayData() {
			lock(_imageViewLock) {
				if (ImageView != null)
					ImageView.LoadDisplayData();
			}
		}


		/// <summary>
		/// Frees display data, and with thorough also the decoded image. Only Loaded documents are
		/// unloaded.
		/// </summary>
		public virtual void Unload(bool thorough) {
			lock(_imageViewLock) {
				if (_imageView == null || State != DocumentState.Loaded)
					return;
				_imageView.UnloadDisplayData();
				if (thorough)
					_imageView.UnloadDicomImage();
			}
		}

		/// <summary>
		/// Only the DirectX view holds a texture to release.
		/// </summary>
		public virtual void UnloadGraphics() {
			lock (_imageViewLock) {
				if (_imageView == null || State != DocumentState.Loaded)
					return;
				if (_imageView is DirectXImageView)
					((DirectXImageView)_imageView).DisposeTexture();
			}
		}

		public enum Operation {
			FLIP_VERTICAL, FLIP_HORIZONTAL,
			ROTATE_RIGHT, ROTATE_LEFT,
			TOGGLE_STRETCH, EQUALIZE_HISTOGRAM,
			SET_WIN_LEVEL, SET_SOURCE_RECT, TOGGLE_INVERTED, SUBTRACT, COLORIZE, SET_ZOOM_LEVEL,
			SET_ZOOM_TOFIT, SET_ZOOM_TOFILL, MAXIMUM, MINIMUM
		};

        /// <summary>
        /// Every operation runs under _imageViewLock. Geometry operations (flip and rotate) apply
        /// only to frame 0. Operations that take another document act only when both images share
        /// an original series UID, so the settings stay meaningful. data must be a WindowLevelInfo,
        /// an ImageDocumentViewModel, a List&lt;IDicomImageView&gt; or a string, depending on op.
        /// </summary>
        public virtual void PerformOperation(Operation op, object data) {
			lock (_imageViewLock) {
				if (_imageView == null || _imageView.DicomImage.Model.LoadException != null) {
					OnLogRequest(new LogRequestEventArgs("ImageDocumentViewModel's _imageView member variable is null or there was a load exception.", LogLevel.Warning, _imageView != null ? _imageView.DicomImage.Model.LoadException : null, null));
					return;
				}

				switch (op) {
					case Operation.FLIP_VERTICAL:
						if (_imageView.FrameNumber == 0)
							_imageView.DicomImage.FlipAroundHorizontalAxis(true);
						break;
					case Operation.FLIP_HORIZONTAL:
						if (_imageView.FrameNumber == 0)
							_imageView.DicomImage.FlipAroundVerticalAxis(true);
						break;
					case Operation.ROTATE_RIGHT:
						if (_imageView.FrameNumber == 0)
							_imageView.DicomImage.RotateRight(true);
						break;
					case Operation.ROTATE_LEFT:
						if (_imageView.FrameNumber == 0)
							_imageView.DicomImage.RotateLeft(true);
						break;
					case Operation.TOGGLE_STRETCH:
						_imageView.Stretch = !_imageView.Stretch;
						break;
					case Operation.EQUALIZE_HISTOGRAM:
						_imageView.EqualizeHistogram();
						break;
					case Operation.SET_WIN_LEVEL:
						if (data is WindowLevelInfo) {
							_imageView.WindowCenter = ((WindowLevelInfo)data).Level;
							_imageView.WindowWidth = ((WindowLevelInfo)data).Window;
						} else if (_imageView.OriginalSeriesUID == ((ImageDocumentViewModel)data).ImageView.OriginalSeriesUID) {
							_imageView.WindowCenter = ((ImageDocumentViewModel)data).ImageView.WindowCenter;
							_imageView.WindowWidth = ((ImageDocumentViewModel)data).ImageView.WindowWidth;
						}
						break;
					case Operation.SET_SOURCE_RECT:
						if (_imageView.OriginalSeriesUID == ((ImageDocumentViewModel)data).ImageView.OriginalSeriesUID)
							_imageView.SourceRect = ((ImageDocumentViewModel)data).ImageView.SourceRect;
						break;
					case Operation.TOGGLE_INVERTED:
						_imageView.Inverted = !_imageView.Inverted;
						break;
					case Operation.SUBTRACT:
						// Subtraction is refused for multi-frame images. Subtracting an image from
						// itself is skipped.
						if (ImageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 1)
							throw new System.InvalidOperationException(Strings.R_ImageDocument0025);
						if ((data != null) && ((ImageDocumentViewModel)data != this))
							_imageView.Subtract(((ImageDocumentViewModel)data).ImageView);
						break;
					case Operation.MAXIMUM:
						if (data != null && data is List<IDicomImageView>)
							_imageView.Maximum((List<IDicomImageView>)data);
						break;
					case Operation.MINIMUM:
						if (data != null && data is List<IDicomImageView>)
							_imageView.Minimum((List<IDicomImageView>)data);
						break;
					case Operation.COLORIZE:
						_imageView.ColorMapName = (string)data;
						break;
					case Operation.SET_ZOOM_LEVEL:
						if (data != null)
							_imageView.SetZoom(((ImageDocumentViewModel)data).ImageView.ZoomType, ((ImageDocumentViewModel)data).ImageView.ZoomLevel, ((ImageDocumentViewModel)data).ImageView.ZoomCenter);
						break;
					case Operation.SET_ZOOM_TOFIT:
						_imageView.SetZoom(Meltavex.Dicom.ZoomType.ToFit, _imageView.ZoomLevel, _imageView.ZoomCenter);
						break;
					case Operation.SET_ZOOM_TOFILL:
						_imageView.SetZoom(Meltavex.Dicom.ZoomType.ToFill, _imageView.ZoomLevel, _imageView.ZoomCenter);
						break;
				}
			}
		}

		public void UpdateImageInfoLabel() {
			UpdateImageInfoLabel(true);
		}

		public bool HasBeenViewed {
			get { return _hasBeenViewed; }
			set { _hasBeenViewed = value; }
		}

		public virtual IDicomImageView ImageView {
			get { return _imageView; }
		}

		public virtual IDicomImageView RepresentativeView {
			get { return _imageView; }
		}

		public virtual void Smooth() {
			ImageView.Smooth();
			UpdateImageInfoLabel();
		}

		public virtual void Sharpen() {
			ImageView.Sharpen();
			UpdateImageInfoLabel();
		}

		public virtual void LocalContrastEnhancement() {
			ImageView.LocalContrastEnhancement();
			UpdateImageInfoLabel();
		}

		public ArrayList UpperLeftLabels {
			get { return _upperLeftLabels; }
		}

		public ArrayList UpperRightLabels {
			get { return _upperRightLabels; }
		}

		public ArrayList LowerLeftLabels {
			get { return _lowerLeftLabels; }
		}

		public ArrayList LowerRightLabels {
			get { return _lowerRightLabels; }
		}

		public OrientationLabel TopOrientationLabel {
			get { return _topLabel; }
		}

		public OrientationLabel BottomOrientationLabel {
			get { return _bottomLabel; }
		}

		public OrientationLabel LeftOrientationLabel {
			get { return _leftLabel; }
		}

		public OrientationLabel RightOrientationLabel {
			get { return _rightLabel; }
		}

		public MagnificationDicomImageLabel MagnificationLabel {
			get { return _magLabel; }
		}

		/// <summary>
		/// Overlays and labels both follow DrawOverlays here.
		/// </summary>
		public void Draw(ExtraDrawParameters drawParameters) {
			Draw(drawParameters.GraphicsRenderer, drawParameters.SurfaceRectangle, null, drawParameters.ImageRectangle, drawParameters.DrawOverlays, drawParameters.DrawOverlays, true, null, drawParameters.LabelPadding);
		}

		public void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, bool drawOverlaysAndLabels) {
			Draw(g, destRect, null, imageRect, drawOverlaysAndLabels, drawOverlaysAndLabels);
		}

		public void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, bool drawOverlays, bool drawLabels) {
			Draw(g, destRect, null, imageRect, drawOverlays, drawLabels);
		}

		public void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, bool drawOverlays, bool drawLabels, bool drawWarnings, LabelFontManager lfm) {
			Draw(g, destRect, null, imageRect, drawOverlays, drawLabels, drawWarnings, lfm);
		}

		public void Draw(IGraphicsRenderer g, Rectangle destRect, TextImageLabel fpsLabel, Rectangle imageRect, bool drawOverlays, bool drawLabels) {
			Draw(g, destRect, fpsLabel, imageRect, drawOverlays, drawLabels, true, null);
		}

		/// <summary>
		/// Lays labels out left to right, with 3 px between them. A label with NewLine ends the
		/// row: x returns to baseXOffset and y advances by the tallest label in that row. For
		/// example, heights 12 and 16 advance y by 16.
		/// </summary>
		private void DrawLabels(ArrayList labelsToDraw, IGraphicsRenderer g, Rectangle destRect, LabelFontManager lfm, ContentAlignment alignment, ref int x, ref int y, int baseXOffset = 0) {
			float maxLineHeight = 0;
			UpdateLabelsWithDocumentData(labelsToDraw);
			SizeF labelSize;
			foreach (ImageLabel l in labelsToDraw) {
				l.DrawAligned(lfm, g, destRect, alignment, x, y, out labelSize);

				if (maxLineHeight < labelSize.Height)
					maxLineHeight = labelSize.Height;

				x += (int)labelSize.Width + 3;
				if (l.NewLine) {
					x = baseXOffset;
					y += (int)maxLineHeight;
					maxLineHeight = 0;
				}
			}

		}

		/// <summary>
		/// Single-label form. A new line advances y by this label's own height.
		/// </summary>
		private void DrawLabel(ImageLabel labelToDraw, LabelFontManager lfm, IGraphicsRenderer g, Rectangle destRect, ContentAlignment alignment, ref int x, ref int y, int baseXOffset = 0) {
			SizeF labelSize;
			labelToDraw.DrawAligned(lfm, g, destRect, alignment, x, y, out labelSize);

			x += (int)labelSize.Width + 3;
			if (labelToDraw.NewLine) {
				x = baseXOffset;
				y += (int)labelSize.Height;
			}
		}

		/// <summary>
		/// The feature query result is cached statically per SourceIdentifier, so each datasource
		/// is asked once for the process lifetime. A missing datasource or identifier counts as
		/// unsupported.
		/// </summary>
		private bool AnonymizationSupportedForDatasource(DataSource ds) {
			if (ds == null || ds.SourceIdentifier == null)
				return false;
			if (!_AnonymizationSupportedCache.ContainsKey(ds.SourceIdentifier))
				_AnonymizationSupportedCache.Add(ds.SourceIdentifier, ds.SupportsFeature(FeatureListEnum.AnonymizationServices));
			return _AnonymizationSupportedCache.ContainsKey(ds.SourceIdentifier) && _AnonymizationSupportedCache[ds.SourceIdentifier];
		}

		/// <summary>
		/// Order matters: the status text short-circuits, then the corner labels, then the icons,
		/// then the orientation labels and the overlays. x and y carry over within a corner so that
		/// its labels stack.
		/// </summary>
		public void Draw(IGraphicsRenderer g, Rectangle destRect, TextImageLabel fpsLabel, Rectangle imageRect, bool drawOverlays, bool drawLabels, bool drawWarnings, LabelFontManager lfm, LabelsPadding labelsPadding = null) {
			bool hasCriticalFinding = false;
			bool drawKeyIcon = drawOverlays && HasModifyKeyImagePermission;

			labelsPadding = labelsPadding ?? new LabelsPadding(0);

			int centerX = destRect.Width / 2;

			// Until the document is loaded, only the state name is drawn, centered. Error draws
			// nothing.
			if (State != DocumentState.Loaded) {
				if (State != DocumentState.Error) {
					String str = State.ToString();
					SizeF size = g.MeasureString(str, _statusFont);
					g.DrawString(str, _statusFont, _statusBrush, new PointF(centerX - size.Width / 2, destRect.Height / 2 - size.Height / 2));
				}
				return;
			}

			_magLabel.ZoomType = ImageView.ZoomType;
			_magLabel.MagnificationLevel = ImageView.ZoomLevel;

			// When no font manager is passed, the series manager is used and its fonts are fitted
			// to destRect.
			if (lfm == null) {
				lfm = Parent.LabelFontManager;
				if (drawLabels && !HideLabels)
					lfm.AdjustFonts(g, destRect, UpperLeftLabels, UpperRightLabels, LowerLeftLabels, LowerRightLabels);
			}

			if (IsSelected)
				g.DrawRectangle(_selectedPen, new Rectangle(0, 0, destRect.Width - 1, destRect.Height - 1));

			int x = labelsPadding.TopLeft.X;
			int y = labelsPadding.TopLeft.Y;
			if (_infoLabel.Text.Length > 0)
				DrawLabel(_infoLabel, lfm, g, destRect, ContentAlignment.TopLeft, ref x, ref y, labelsPadding.TopLeft.X);
			if (drawLabels && !HideLabels)
				DrawLabels(UpperLeftLabels, g, destRect, lfm, ContentAlignment.TopLeft, ref x, ref y, labelsPadding.TopLeft.X);

			x = labelsPadding.TopRight.X;
			y = labelsPadding.TopRight.Y;
			// The partial-image label shows whenever the source rectangle is not the full image.
			if (ImageView.SourceRect.Width != ImageView.DicomImage.Width || ImageView.SourceRect.Height != ImageView.DicomImage.Height)
				DrawLabel(_partialImageLabel, lfm, g, destRect, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);

			// Warns that annotations exist but overlays are off.
			if ((!drawOverlays) && ImageView.HasAnnotations && drawWarnings) {
				_annotationLabel.Text = Strings.R_ImageDocument0010;
				DrawLabel(_annotationLabel, lfm, g, destRect, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);
			}
			if (drawLabels && !HideLabels) {
				if (fpsLabel != null)
					DrawLabel(fpsLabel, lfm, g, destRect, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);

				_annotationLabel.Text = ImageView.HasVoiceAnnotation ? Strings.R_ImageDocument0011 : "";
				if (_annotationLabel.Text.Length > 0)
					DrawLabel(_annotationLabel, lfm, g, destRect, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);

				List<DatasetFinding> datasetFindings = new List<DatasetFinding>();
				// One label per critical finding recorded for this SOP instance. Any finding turns
				// on the enabled critical finding icon further down.
				if (Parent.Parent.DatasetCriticalFindings.TryGetValue(ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID, out datasetFindings)) {
					foreach (var datasetFinding in datasetFindings) {
						_criticalFindingLabel.Text = string.Format(Strings.R_ImageDocument0023, Strings.CriticalFindings009, datasetFinding.Finding);
						if (_criticalFindingLabel.Text.Length > 0) {
							hasCriticalFinding = true;
							DrawLabel(_criticalFindingLabel, lfm, g, destRect, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);
						}
					}
				}

				DrawLabels(UpperRightLabels, g, destRect, lfm, ContentAlignment.TopRight, ref x, ref y, labelsPadding.TopRight.X);
			}

			x = labelsPadding.BottomLeft.X;
			y = labelsPadding.BottomLeft.Y;
			if (drawLabels && !HideLabels)
				DrawLabels(LowerLeftLabels, g, destRect, lfm, ContentAlignment.BottomLeft, ref x, ref y, labelsPadding.BottomLeft.X);

			// The teaching-file icon requires anonymization support, the key-image permission, a
			// current-study image that is not from the second study, no mask, no existing
			// teaching-file flag, and an unlocked file.
			if (DocumentData.Datasource != null && AnonymizationSupportedForDatasource(DocumentData.Datasource)) {
				bool isTeachingFileAnonymized = GetIOD<NRSOPCommonModuleIOD>().HasTeachingFileFlag && GetIOD<NRSOPCommonModuleIOD>().TeachingFileFlag;
				if (drawKeyIcon && IsMemberOfCurrentStudy() && !Parent.IsMemberOfSecondStudy && (!ImageIconMask.HasFlag(ImageIconType.TeachingFile))
					&& !isTeachingFileAnonymized && !DicomFile.IsLocked) {
					TeachingFileIconRect = new Rectangle(centerX + 43, destRect.Y + 16, TeachingFileDisabledIcon.Width + 7, TeachingFileDisabledIcon.Height);

					if (!MouseIsOverTeachingFileIcon) {
						string seriesUID = GetIOD<GeneralSeriesModuleIOD>().SeriesInstanceUID;
						string studyUID = GetIOD<GeneralStudyModuleIOD>().StudyInstanceUID;
						if (IsTeachingStudyImage(this.InstanceUID, seriesUID, studyUID)) {
							_currentTeachingFileIcon = TeachingFileEnabledIcon;
							g.DrawIcon(_currentTeachingFileIcon, new System.Drawing.Point(TeachingFileIconRect.X, TeachingFileIconRect.Y));
						} else {
							_currentTeachingFileIcon = TeachingFileDisabledIcon;
							g.DrawIcon(_currentTeachingFileIcon, new System.Drawing.Point(TeachingFileIconRect.X, TeachingFileIconRect.Y));
						}
					} else if (MouseIsOverTeachingFileIcon) {
						_currentTeachingFileIcon = TeachingFileHoveredIcon;
						g.DrawIcon(_currentTeachingFileIcon, new System.Drawing.Point(TeachingFileIconRect.X, TeachingFileIconRect.Y));
					}
				}
			}

			// Icon rectangles are stored here so that IsRedrawRequired can hit-test them on the
			// next mouse move. The hovered icon is drawn 2 px up and left of the normal position.
			if (drawKeyIcon && IsMemberOfCurrentStudy() && (!ImageIconMask.HasFlag(ImageIconType.keyImages))) {
				KeyImagesIconRect = new Rectangle(centerX - 30, destRect.Y + 10, EnabledKeyImagesIcon.Width, EnabledKeyImagesIcon.Height);
				if (MouseIsOverKeyImagesIcon && !Parent.DocumentData.IsKeyImages) {
					KeyImagesIconRect = new Rectangle(centerX - 32, destRect.Y + 8, HoveredKeyImagesIcon.Width, HoveredKeyImagesIcon.Height);
					_currentKeyImagesIcon = HoveredKeyImagesIcon;
					g.DrawIcon(_currentKeyImagesIcon, new System.Drawing.Point(KeyImagesIconRect.X, KeyImagesIconRect.Y));
				} else if (IsKeyImagesOriginal && !Parent.DocumentData.IsKeyImages) {
					_currentKeyImagesIcon = EnabledKeyImagesIcon;
					g.DrawIcon(_currentKeyImagesIcon, new System.Drawing.Point(KeyImagesIconRect.X, KeyImagesIconRect.Y));
				} else if (!Parent.DocumentData.IsKeyImages) {
					_currentKeyImagesIcon = DisabledKeyImagesIcon;
					g.DrawIcon(_currentKeyImagesIcon, new System.Drawing.Point(KeyImagesIconRect.X, KeyImagesIconRect.Y));
				}
			}

			if (drawKeyIcon && !ImageIconMask.HasFlag(ImageIconType.criticalFinding)) {

				CriticalFindingIconRect = new Rectangle(centerX + 13, destRect.Y + 18, CriticalFindingDisabledIcon.Width + 5, CriticalFindingDisabledIcon.Height);

				if (MouseIsOverCriticalFindingsIcon && !Parent.DocumentData.IsKeyImages) {
					CriticalFindingIconRect = new Rectangle(centerX + 11, destRect.Y + 15, CriticalFindingHoveredIcon.Width + 5, CriticalFindingHoveredIcon.Height);
					_currentCriticalFindingIcon = CriticalFindingHoveredIcon;
					_mouseWasOverCriticalFindingIcon = true;
					g.DrawIcon(_currentCriticalFindingIcon, new System.Drawing.Point(CriticalFindingIconRect.X, CriticalFindingIconRect.Y));
				} else if (hasCriticalFinding && !Parent.DocumentData.IsKeyImages) {
					_currentCriticalFindingIcon = CriticalFindingEnabledIcon;
					g.DrawIcon(_currentCriticalFindingIcon, new System.Drawing.Point(CriticalFindingIconRect.X, CriticalFindingIconRect.Y));
				} else if (!Parent.DocumentData.IsKeyImages) {
					_currentCriticalFindingIcon = CriticalFindingDisabledIcon;
					g.DrawIcon(_currentCriticalFindingIcon, new System.Drawing.Point(CriticalFindingIconRect.X, CriticalFindingIconRect.Y));
				}
			}

			x = labelsPadding.BottomRight.X;
			y = labelsPadding.BottomRight.Y;
			if (drawLabels && !HideLabels) {
				DrawLabel(_magLabel, lfm, g, destRect, ContentAlignment.BottomRight, ref x, ref y, labelsPadding.BottomRight.X);
				DrawLabels(LowerRightLabels, g, destRect, lfm, ContentAlignment.BottomRight, ref x, ref y, labelsPadding.BottomRight.X);
			}

			// Orientation labels and overlays are skipped for images that failed to load.
			if (ImageView.DicomImage.Model.LoadException == null && !HideLabels) {
				x = y = 0;
				y = labelsPadding.TopCenter;
				DrawLabel(TopOrientationLabel, lfm, g, destRect, ContentAlignment.TopCenter, ref x, ref y);

				x = y = 0;
				y = labelsPadding.BottomCenter;
				DrawLabel(BottomOrientationLabel, lfm, g, destRect, ContentAlignment.BottomCenter, ref x, ref y);

				x = y = 0;
				x = labelsPadding.LeftCenter;
				DrawLabel(LeftOrientationLabel, lfm, g, destRect, ContentAlignment.MiddleLeft, ref x, ref y);

				x = y = 0;
				x = labelsPadding.RightCenter;
				DrawLabel(RightOrientationLabel, lfm, g, destRect, ContentAlignment.MiddleRight, ref x, ref y);

				if (_references != null) {
					UpdateVisibleReferences(imageRect, destRect);
					foreach (Reference reference in _visibleReferences) {
						g.DrawLine(_referencePen, new[] { new PointF(reference.Start.X, reference.Start.Y), new PointF(reference.End.X, reference.End.Y) });
						g.DrawString(reference.Label, _referenceFont, _referenceBrush, new PointF(reference.Start.X - 15, reference.Start.Y - 10));
					}
				}

				// z holds the index of the target image in the series, and -1 means none. The
				// target is drawn twice: a black shadow 1 px down and right, then the white
				// target, so it shows on any background.
				if ((int)Parent.ReverseCrossLocalizePoint.z != -1 && Parent.IndexOf(this) == (int)Parent.ReverseCrossLocalizePoint.z) {
					PointF pGot = ImageView.ConvertPointToClientSpace(new PointF(Parent.ReverseCrossLocalizePoint.x, Parent.ReverseCrossLocalizePoint.y));
					int targetSize = 40;
					Rectangle targetRect = new Rectangle((int)pGot.X - targetSize / 2, (int)pGot.Y - targetSize / 2, targetSize, targetSize);
					if (destRect.IntersectsWith(targetRect)) {
						DrawTarget(g, _shadowPen, new PointF(pGot.X + 1, pGot.Y + 1), targetSize);
						DrawTarget(g, _referencePen, pGot, targetSize);
					}
				}

				if (Parent != null) {
					if (!Parent.IsMemberOfCurrentStudy || Parent.IsMemberOfSecondStudy) {
						SizeF orientationLabelSize = TopOrientationLabel.MeasureString(g, lfm, TopOrientationLabel.FormattedLabel, true);
						// The label sits right of center, at least 38 px away and clear of half
						// the top orientation label plus 10 px.
						float offset = Math.Max(38f, (orientationLabelSize.Width / 2) + 10);

						SizeF s = g.MeasureString(_comparisonLabelText, _comparisonStudyFont);
						// Draws a rounded background. It starts as a line as thick as the text
						// plus 1 px, and each pass thins it by 2 px and extends it 1 px on each
						// side until it reaches half its start width. For example, a text height
						// of 15 gives widths 16, 14, 12, 10, 8: five passes, ending 4 px beyond
						// the text on each side.
						_comparisonStudyBackgroundPen.Width = s.Height + 1;
						float comparisonStudyBackgroundPenYCutoff = _comparisonStudyBackgroundPen.Width / 2;
						PointF[] points = new[] { new PointF(centerX + offset, destRect.Y + 1 + s.Height / 2 + 2), new PointF(centerX + offset + s.Width, destRect.Y + 1 + s.Height / 2 + 2) };
						while (_comparisonStudyBackgroundPen.Width >= comparisonStudyBackgroundPenYCutoff) {
							g.DrawLine(_comparisonStudyBackgroundPen, points);
							points[0].X -= 1;
							points[1].X += 1;
							_comparisonStudyBackgroundPen.Width -= 2;
						}

						g.DrawString(_comparisonLabelText, _comparisonStudyFont, _comparisonStudyBrush, new PointF(centerX + offset, destRect.Y + 1));
					}
				}

				if (this.AreStudiesFromDifferentPatientsVisible) {

					SizeF orientationLabelSize = BottomOrientationLabel.MeasureString(g, lfm, BottomOrientationLabel.FormattedLabel, true);
					float offset = Math.Max(38f, (orientationLabelSize.Width / 2) + 10);

					SizeF s = g.MeasureString(_differentPatientLabelText, _differentPatientLabelFont);
					_differentPatientLabelBackgroundPen.Width = s.Height + 1;
					float differentPatientLabelBackgroundPenYCutoff = _differentPatientLabelBackgroundPen.Width / 2;
					float labelY = destRect.Bottom - 1 - s.Height;
					PointF[] points = new[] { new PointF(centerX + offset, labelY + s.Height / 2 + 2), new PointF(centerX + offset + s.Width, labelY + s.Height / 2 + 2) };
					while (_differentPatientLabelBackgroundPen.Width >= differentPatientLabelBackgroundPenYCutoff) {
						g.DrawLine(_differentPatientLabelBackgroundPen, points);
						points[0].X -= 1;
						points[1].X += 1;
						_differentPatientLabelBackgroundPen.Width -= 2;
					}

					g.DrawString(_differentPatientLabelText, _differentPatientLabelFont, _differentPatientLabelBrush, new PointF(centerX + offset, labelY));
				}

				if (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.DisplaySpineLabelCrossReferences) {
					UpdateSpineLabelReferences(imageRect, destRect);
					if (_spineLabelReferences.Count > 0) {
						string spineLabelReferenceText = string.Format(Strings.R_ImageDocument0026, Strings.R_ImageDocument0027);
						bool fAppendSeparator = false;
						// Spine labels are grouped by text, so each level appears once in the
						// comma-separated list.
						foreach (var spLabelRef in this._spineLabelReferences.GroupBy(sp => sp.SpineLabelAnnotation.GetText())) {
							spineLabelReferenceText = string.Format("{0}{1}{2}", spineLabelReferenceText, fAppendSeparator ? ", " : "", spLabelRef.Key);
							fAppendSeparator = true;
						}
						SizeF textSize = g.MeasureString(spineLabelReferenceText, _referenceFont);
						g.DrawString(spineLabelReferenceText, _referenceFont, _referenceBrush, new PointF(centerX - textSize.Width / 2, destRect.Y + 35));
					}
				}
			}
		}

		public bool IsMemberOfCurrentStudy() {
			if (Parent != null && Parent.Parent != null)
				if(Parent.Parent.Series.Contains(Parent))
					return true;
			return false;
		}

		/// <summary>
		/// Converts each reference line to client space and keeps those whose bounding box meets
		/// clientRect. Zero-length lines are dropped. A width or height equal to Int32.MinValue is
		/// logged with the original and converted points instead of being drawn.
		/// </summary>
		public void UpdateVisibleReferences(Rectangle imageRect, Rectangle clientRect) {
			_visibleReferences.Clear();
			if (_references != null) {
				foreach (Reference reference in _references) {
					if (reference.Start != reference.End) {
						Reference fixedReference = new Reference(reference.Label, ImageView.ConvertPointToClientSpace(reference.Start), ImageView.ConvertPointToClientSpace(reference.End));
						PointF p = fixedReference.Start;
						if (fixedReference.End.X < p.X)
							p.X = fixedReference.End.X;
						if (fixedReference.End.Y < p.Y)
							p.Y = fixedReference.End.Y;
						int width = (int)(fixedReference.End.X - fixedReference.Start.X);
						int height = (int)(fixedReference.End.Y - fixedReference.Start.Y);

						if (width != Int32.MinValue && height != Int32.MinValue) {
							Rectangle refRect = new Rectangle((int)p.X, (int)p.Y, Math.Abs(width), Math.Abs(height));
							if (clientRect.IntersectsWith(refRect))
								_visibleReferences.Add(fixedReference);
						} else
							this.Parent.Parent.Model.DocumentData.Datasource.Logging.Warning(string.Format(Strings.R_ImageDocument0024, reference.Start, reference.End, fixedReference.Start, fixedReference.End));
					}
				}
			}
		}
		public void UpdateSpineLabelReferences(Rectangle imageRect, Rectangle clientRect) {
			// Get all the references associated with this image document
			_spineLabelReferences.Clear();
			// Takes a snapshot of the study-wide list before filtering it for this image.
			var studySpineLabelReferencesArray = Parent.Parent.StudySpineLabelReferences.ToArray();
			List<SpineLabelReference> newlySortedReferences =
				ImageView.DicomImage.GetSpineLabelReferences(new List<SpineLabelReference>(studySpineLabelReferencesArray));
			if (newlySortedReferences != null)
				foreach (SpineLabelReference sp in newlySortedReferences) {
					_spineLabelReferences.Add(sp);
				}
		}

		/// <summary>
		/// Draws a circle with four ticks outside it. For size 40: tick length 6, radius 20 - 6 =
		/// 14, so the ticks reach 20 px from the center.
		/// </summary>
		public void DrawTarget(IGraphicsRenderer g, Pen pen, PointF p, int size) {
			float lineSize = size * 0.15F;
			float radius = (size / 2) - lineSize;

			g.DrawCircle(pen, p, radius);
			g.DrawLine(pen, new[] { new PointF(p.X, p.Y + radius), new PointF(p.X, p.Y + radius + lineSize) });
			g.DrawLine(pen, new[] { new PointF(p.X, p.Y - radius), new PointF(p.X, p.Y - radius - lineSize) });
			g.DrawLine(pen, new[] { new PointF(p.X + radius, p.Y), new PointF(p.X + radius + lineSize, p.Y) });
			g.DrawLine(pen, new[] { new PointF(p.X - radius, p.Y), new PointF(p.X - radius - lineSize, p.Y) });
		}

		/// <summary>
		/// Fills Buffer with the raw file for Parse. Any failure is logged and kept in
		/// LoadException, and Buffer gets a short placeholder so Parse still has a buffer.
		/// </summary>
		public void ReadIntoMemory() {
			State = DocumentState.Loading;
			try {
				string modality = Parent.DocumentData.Modality;
				string seriesUID = Parent.InstanceUID;
				int imageNum = DocumentData.InstanceNumber;

				if (_sourceImage != null) {
					// This image was copied from another (_sourceImage). In order to retrieve the image
					// from the database, we have the databse look it up using the source image's ID,
					// not this image's ID.

					modality = _sourceImage.Parent.DocumentData.Modality;
					seriesUID = _sourceImage.Parent.InstanceUID;
					imageNum = _sourceImage.DocumentData.InstanceNumber;

					// Pending annotations on the source are saved first so that the read below
					// picks them up.
					if (Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.SaveAnnotations)) {
						if (_sourceImage.IsDirty)
							_sourceImage.ImageView.DicomImage.SaveAnnotations();
					}

					if (Parent.DocumentData.IsKeyImages) {
						// save (and overwrite potentially existing) keyimage
						_sourceImage.ImageView.DicomImage.Model.CachedFilePath = Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(Parent.Parent.Model.DocumentData.Patient.PatientGroup, Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.InstanceUID),
							DicomFileSystem.Instance.CreateFileName(Parent.DocumentData.Modality, seriesUID, DocumentData.InstanceNumber));
						_sourceImage.ImageView.DicomImage.Save();
					}
				}

				PatientStudyDocumentData pdd = Parent.Parent.Model.DocumentData;
				// Reads from the cache only when this document was created as cached and the cache
				// is not Unavailable; otherwise it reads from the study's datasource.
				IClientPatientData patientData = (_cached && Meltavex.Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.Status != DataSourceStatus.Unavailable)
					? Meltavex.Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.PatientData
					: Parent.Parent.Model.DocumentData.Datasource.PatientData;
				bool loadedFromCache;
				Buffer = patientData.ReadImageFile(new DicomDatasetIdentifier() { PatientGroup = pdd.Patient.PatientGroup, PatientID = pdd.Patient.ID, StudyUID = Parent.Parent.Model.InstanceUID, SeriesModality = modality, SeriesUID = seriesUID, ImageNum = imageNum, InstanceUID = DocumentData.SOPInstanceUID }, out loadedFromCache);
			}
			catch (Exception ex) {
				Parent.Parent.Model.DocumentData.Datasource.Logging.Error(Strings.ImageDocument0008, ex,
					this.GetContext());
				base.LoadException = ex;
				Buffer = new byte[10];
			}
		}


		/// <summary>
		/// Load from buffer
		/// </summary>
		public virtual bool Parse() {
			try {
				ImageDicomFileDocumentViewModel image = null;
				try {
					image = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(DicomFile.FromStream(new MemoryStream(Buffer, 0, Buffer.Length, false, true))) {
						DocumentData = {Datasource = this.DocumentData.Datasource,
					               	FileSize = this.DocumentData.FileSize,
					               	FileVersion = this.DocumentData.FileVersion,
					               	HasVoiceAnnotation = this.DocumentData.HasVoiceAnnotation,
					               	InstanceNumber = this.DocumentData.InstanceNumber,
					               	ModifiedDate = this.DocumentData.ModifiedDate,
					               	SeriesInstanceUID = this.DocumentData.SeriesInstanceUID,
					               	SOPInstanceUID = this.DocumentData.SOPInstanceUID}
					               });
				}
				catch (Exception) {
					if (image == null)
						image = new ImageDicomFileDocumentViewModel(this);
				}
				InitImage(image, true); // multi frames don't need their own ZoomFactory
				LoadLabels();
				State = DocumentState.Loaded;
			}
			finally {
				Buffer = null;
			}
			return false;
		}

		/// <summary>
		/// Asks the datasource to retrieve the file. When the image has no cache path yet, it sets
		/// the path a later save or load will use.
		/// </summary>
		public void Retrieve() {
			DisplaySetDocumentViewModel series = Parent;
			StudyDocumentViewModel study = series.Parent;
			if (study != null && series != null && ImageView != null) {
				PatientStudyDocumentData pdd = study.Model.DocumentData;

				pdd.Datasource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier() { PatientGroup = pdd.Patient.PatientGroup, PatientID = pdd.Patient.ID, StudyUID = study.Model.InstanceUID, SeriesModality = series.DocumentData.Modality, SeriesUID = series.InstanceUID, ImageNum = DocumentData.InstanceNumber, InstanceUID = DocumentData.SOPInstanceUID }, DocumentData.FileVersion);

				if (string.IsNullOrEmpty(ImageView.DicomImage.Model.CachedFilePath)) {
					string folderName = DicomFileSystem.Instance.CreateCacheFolderName(pdd.Patient.PatientGroup, pdd.Patient.ID, study.Model.InstanceUID);
					string filename = DicomFileSystem.Instance.CreateFileName(series.DocumentData.Modality, series.InstanceUID, DocumentData.InstanceNumber);
					string fullPathToFile = Path.Combine(folderName, filename);
					ImageView.DicomImage.Model.CachedFilePath = fullPathToFile;
				}
			}
		}

		public string FileName {
			get {
				return CachedFilePath;
			}
		}

		/// <summary>
		/// With createView false, the caller must already have set _imageView. Parent and
		/// Parent.Parent must be set, because the shared orientation and annotation managers come
		/// from the study. Handlers added here are removed in Dispose.
		/// </summary>
		protected virtual void InitImage(ImageDicomFileDocumentViewModel image, bool createView) {
			if (image == null)
				throw new ArgumentNullException(Strings.R_ImageDocument0021);

			if (createView) {
				_imageView = image.CreateView(CreateView, FrameNumber, false);
			}

			if (Parent != null && Parent.Parent != null) {
				_imageView.FindingsProvider = Parent.Parent;
			}

			_imageView.SettingsProvider = this;
			_imageView.AnnotationReferencesProvider = AnnotationReferencesProvider;

			image.OrientationManager = Parent.Parent.OrientationManager;
			image.AnnotationManager = Parent.Parent.AnnotationManager;
			image.AnnotationManager.AnnotationsChanged += OnAnnotationsChanged;
			image.OrientationManager.OrientationsChanged += OnOrientationChanged;
			_imageView.Reload += OnImageReload;

			//Once the annotations are loaded, the references need to be updated
			if (Parent != null && !Parent.DocumentData.IsKeyImages) {
				_imageView.UpdateAnnotationReferences();
			}

			image.Changed += OnImageChanged; // Noticed changes (and would like to adjust thumbnails/info accordingly)
			UpdateStudySpineLabelReferences(image);
		}

		/// <summary>
		/// Returns null when GDI is requested or when no renderer fits the image. DirectX is used
		/// only when TestDirectX accepts the image.
		/// </summary>
		protected DicomImageView CreateView(ImageDicomFileDocumentViewModel dicomImage, int frameNum, Boolean throwEx) {
			if (UseGDIImageView.HasValue)
				if (UseGDIImageView.Value)
					return null;
			if (RenderingProviders.ProviderType == RenderingProviders.RendererType.NovaGraphics) {
				return new GCDicomImageView(dicomImage, frameNum, throwEx);
			}
			else if (RenderingProviders.ProviderType == RenderingProviders.RendererType.DirectX && TestDirectX(dicomImage)) {
				return new DirectXImageView(dicomImage, frameNum, throwEx);
			}
			else if (RenderingProviders.ProviderType == RenderingProviders.RendererType.DirectX) {
				Logging.Default.Verbose("Unable to use fast directx for rendering.  Reverting to normal directx.");
			}
			return null;
		}

		/// <summary>
		/// Accepts color images, or grayscale within the supported bit depth, that fit the device's
		/// maximum texture size. Any exception means no.
		/// </summary>
		private bool TestDirectX(ImageDicomFileDocumentViewModel dicomImage)
		{
			try
			{
				if (dicomImage.Model == null || dicomImage.Model.GetIOD<ImagePixelModuleIOD>() == null)
					return false;

				//Determine if we are going to have to be able to display a color image.
				return ((dicomImage.IsColorImage ||
				        (DirectXConfiguration.CanDisplay16BitGrayScale && (dicomImage.Model.GetIOD<ImagePixelModuleIOD>().BitsStored <= DirectXConfiguration.BitsSupported))) &&
				        dicomImage.Width <= DirectXConfiguration.GetDefaultDeviceControl().DeviceCapabilities.MaxTextureWidth &&
				        dicomImage.Height <= DirectXConfiguration.GetDefaultDeviceControl().DeviceCapabilities.MaxTextureHeight);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Replaces this image's entries in the study-wide spine label list, so repeated calls do
		/// not add duplicates.
		/// </summary>
		protected void UpdateStudySpineLabelReferences(ImageDicomFileDocumentViewModel image) {
			if (image != null && Parent != null) {
				Parent.Parent.StudySpineLabelReferences.RemoveAll(delegate(SpineLabelReference searchref) {
					return searchref.ImageSOPInstanceUID == image.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID;
				});
				Parent.Parent.StudySpineLabelReferences.AddRange(image.SpineLabelReferences);
			}
		}

		/// <summary>
		/// Rebuilds every label from the preferences for the series modality. Without a parent,
		/// nothing is built, and Draw would then find no labels.
		/// </summary>
		protected void LoadLabels() {
			if (Parent == null)
				return;

			ArrayList labelTags = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label.GetUpperLeftImageLabelTags(Parent.DocumentData.Modality);
			FillLabelList(_upperLeftLabels, labelTags);
			labelTags = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label.GetUpperRightImageLabelTags(Parent.DocumentData.Modality);
			FillLabelList(_upperRightLabels, labelTags);
			labelTags = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label.GetLowerLeftImageLabelTags(Parent.DocumentData.Modality);
			FillLabelList(_lowerLeftLabels, labelTags);
			labelTags = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label.GetLowerRightImageLabelTags(Parent.DocumentData.Modality);
			FillLabelList(_lowerRightLabels, labelTags);

			_magLabel = new MagnificationDicomImageLabel(true, null);
			_magLabel.Update(ImageView, this);

			_topLabel = new OrientationLabel(OrientationLabel.VisualLocations.Top);
			_topLabel.Update(ImageView);
			_bottomLabel = new OrientationLabel(OrientationLabel.VisualLocations.Bottom);
			_bottomLabel.Update(ImageView);
			_leftLabel = new OrientationLabel(OrientationLabel.VisualLocations.Left);
			_leftLabel.Update(ImageView);
			_rightLabel = new OrientationLabel(OrientationLabel.VisualLocations.Right);
			_rightLabel.Update(ImageView);

			UpdateImageInfoLabel();

			if ((Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoSharpenXAs) && (Parent.DocumentData.Modality == "XA"))
				Sharpen();
			if ((Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoLocalContrastEnhanceCRs) && (Parent.DocumentData.Modality == "CR"))
				LocalContrastEnhancement();

			ImageView.ScaleDrawingProperties = new DrawingProperties() { WarningTextFont = ImageLabel.FontCollection.GetDefaultFont(ImageLabel.LabelFontSize.MEDIUM), WarningTextBrush = ImageLabel.Brushes[5] };
		}

		/// <summary>
		/// Builds a prefix plus a comma-separated list of active states. When nothing was appended,
		/// the builder length equals the prefix length and the label is cleared. For example,
		/// compression 12.5 plus sharpening gives the prefix, "12.5" text, ", " and the sharpened
		/// text. DocumentChanged fires only on request and only if the text changed.
		/// </summary>
		protected virtual void UpdateImageInfoLabel(bool fireEvent) {
			String oldText = _infoLabel.Text;
			String value = Strings.R_ImageDocument0012;
			StringBuilder valueBuilder = new StringBuilder();
			valueBuilder.Append(value);
			bool firstOne = true;

			// CR in Direct radiography mode and manually calibrated bone density images are identical
			bool imageIsManuallyCalibrated = IsImageManuallyCalibrated(ImageView.DicomImage.HasRegionalCalibration, ImageView.DicomImage.HasBeenCalibrated);

			AppendInfo(valueBuilder, ref firstOne, ImageView.DicomImage.CompressionRatio > 1, String.Format(Strings.R_ImageDocument0009, ImageView.DicomImage.CompressionRatio.ToString("F1")));
			AppendInfo(valueBuilder, ref firstOne, imageIsManuallyCalibrated, Strings.R_ImageDocument0014);
			AppendInfo(valueBuilder, ref firstOne, Parent.Parent.IsReviewed, Strings.R_ImageDocument0015);
			AppendInfo(valueBuilder, ref firstOne, ImageView.Equalized, Strings.R_ImageDocument0016);
			AppendInfo(valueBuilder, ref firstOne, ImageView.Smoothed, Strings.R_ImageDocument0017);
			AppendInfo(valueBuilder, ref firstOne, ImageView.Sharpened, Strings.R_ImageDocument0018);
			AppendInfo(valueBuilder, ref firstOne, ImageView.LocalContrastEnhanced, "contrast enhanced");
			AppendInfo(valueBuilder, ref firstOne, ImageView.DicomImage.PaletteColor, Strings.R_ImageDocument0019);

			if (valueBuilder.ToString().Length > value.Length) {
				_infoLabel.Text = valueBuilder.ToString().Trim();
			} else {
				_infoLabel.Text = "";
			}

			if (fireEvent && _infoLabel.Text != oldText) {
				OnDocumentChanged();
			}
		}

		/// <summary>
		/// Determines whether the "Calibrated" label should be displayed:
		/// the image has been calibrated and has no regional calibration.
		/// </summary>
		public static bool IsImageManuallyCalibrated(bool hasRegionalCalibration, bool hasBeenCalibrated) {
			return !hasRegionalCalibration && hasBeenCalibrated;
		}

		protected void AppendInfo(StringBuilder sb, ref bool firstOne, bool append, string text) {
			if (append) {
				if (firstOne) {
					firstOne = false;
				} else {
					sb.Append(", ");
				}
				sb.Append(text);
			}
		}

		/// <summary>
		/// Labels whose tag and modality pair is not in the known DICOM label list are silently
		/// skipped. Per-label properties are looked up by modality followed by tag.
		/// </summary>
		private void FillLabelList(ArrayList labelList, ArrayList prefs) {
			labelList.Clear();

			List<DicomLabelInfo> dicomLabels = Meltavex.Pacs.PacsViewer.App.Instance.DicomLabels;
			LabelPreferences lp = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label;
			DicomImageLabel imageLabel = null;

			foreach (LabelPreferences.Preference pref in prefs) {
				DicomLabelInfo dli = dicomLabels.Find(delegate(DicomLabelInfo dicomLabel) {
					return dicomLabel.DicomTag == (long)pref.tag && dicomLabel.Modality == pref.dicomLabelModality;
				});

				if (dli != null) {
					LabelPreferences.DicomLabelProperties proxyLabelProperties = null;
					string key = dli.Modality + dli.DicomTag;
					if (lp.LabelProperties.ContainsKey(key)) {
						proxyLabelProperties = lp.LabelProperties[key];
					}
					imageLabel = DicomImageLabel.Create((DicomDataset.Tag)pref.tag, (DicomLabelLevel)dli.Level, EnumRes.GetEnumLocaleLabel<DicomDataset.Tag>((DicomDataset.Tag)dli.DicomTag, dli.Label), pref.newLine, proxyLabelProperties);
					imageLabel.Update(ImageView, this);
					labelList.Add(imageLabel);
				}
			}
		}

		protected void UpdateUserAssignedLabels() {
			UpdateLabels(_upperLeftLabels);
			UpdateLabels(_upperRightLabels);
			UpdateLabels(_lowerLeftLabels);
			UpdateLabels(_lowerRightLabels);
		}

		/// <summary>
		/// Gets called when any of the graphics should change.  Including the main image,
		/// as well as other images on which we are drawing.
		/// </summary>
		/// <param name="frame"></param>
		/// <param name="needsSaving"></param>
		protected void OnImageChanged(ImageDicomFileDocumentViewModel sender, int frame, bool needsSaving) {
			UpdateUserAssignedLabels();
			_magLabel.Update(ImageView, this);
			RefreshOrientationLabels();

			if (frame >= 0)
				UpdateStudySpineLabelReferences(sender);

			if (frame >= 0 && !Parent.DocumentData.IsKeyImages)
				ImageView.UpdateAnnotationReferences();

			if (frame >= 0 && frame != FrameNumber)
				return;
			IsDirty |= needsSaving;
			UpdateImageInfoLabel(false);
			OnDocumentChanged();
		}

		protected void OnOrientationChanged(object sender, EventArgs e) {
			RefreshOrientationLabels();
		}

		protected void OnAnnotationsChanged(object sender, EventArgs e) {
			lock (_imageViewLock) {
				if (ImageView != null) {
					UpdateStudySpineLabelReferences(ImageView.DicomImage);
                    if (!Parent.DocumentData.IsKeyImages)
                        ImageView.UpdateAnnotationReferences();
					OnDocumentChanged();
				}
			}
		}

		private void UpdateLabels(ArrayList labels) {
			foreach (object l in labels)
				((DicomImageLabel)l).Update(ImageView, this);
		}

		private void UpdateLabelsWithDocumentData(ArrayList labels) {
			foreach (object l in labels)
				((DicomImageLabel)l).Refresh(this);
		}

		/// <summary>
		/// A reloaded view brings a new image model, so the change handler is attached to it again.
		/// </summary>
		protected void OnImageReload(object sender, EventArgs e) {
			((DicomImageView)sender).DicomImage.Changed += OnImageChanged;
		}

		protected void RefreshOrientationLabels() {
			if (_topLabel != null)
				_topLabel.Update(ImageView);
			if (_bottomLabel != null)
				_bottomLabel.Update(ImageView);
			if (_leftLabel != null)
				_leftLabel.Update(ImageView);
			if (_rightLabel != null)
				_rightLabel.Update(ImageView);
		}


		private ZoomProperties? Zoom {
			get;
			set;
		}

		/// <summary>
		/// With apply-to-all, zoom comes from the shared provider. Otherwise the stored zoom is
		/// used unless it is unset or None.
		/// </summary>
		public ZoomProperties GetZoom(ZoomProperties defaultZoom) {
			if (_imageViewSettingsProvider != null && Parent.ApplyToAll)
				return _imageViewSettingsProvider.GetZoom(defaultZoom);
			if (!Zoom.HasValue || Zoom.Value.Type == Meltavex.Dicom.ZoomType.NoZoom)
				return defaultZoom;
			return Zoom.Value;
		}

		public void SetZoom(ZoomProperties newZoom) {
			Zoom = newZoom;
			if (_imageViewSettingsProvider != null)
				_imageViewSettingsProvider.SetZoom(newZoom);
		}

		public bool IsTeachingStudyImage(string imageUID, string seriesUID, string studyUID) {
			return _imageViewSettingsProvider != null && _imageViewSettingsProvider.IsTeachingStudyImage(imageUID, seriesUID, studyUID);
		}

		public bool AreStudiesFromDifferentPatientsVisible {
			get {
				return _imageViewSettingsProvider != null && _imageViewSettingsProvider.AreStudiesFromDifferentPatientsVisible;
			}
		}

		public bool IsTabarFilterEnabled {
			get {
				if (_imageViewSettingsProvider != null)
					return _imageViewSettingsProvider.IsTabarFilterEnabled;
				return _isTabarFilterEnabled;
			}
			set {
				_isTabarFilterEnabled = value;
			}
		}

		public Rectangle OldClientRectangle {
			get {
				if (_imageViewSettingsProvider != null)
					return _imageViewSettingsProvider.OldClientRectangle;
				return default(Rectangle);
			}
			set {
				if (_imageViewSettingsProvider != null)
					_imageViewSettingsProvider.OldClientRectangle = value;
			}
		}

		public int? GetHighlightThreshold(int? defaultValue) {
			if (_imageViewSettingsProvider != null)
				return _imageViewSettingsProvider.GetHighlightThreshold(defaultValue);
			return defaultValue;
		}

		public void SetHighlightThreshold(int? newValue) {
			if (_imageViewSettingsProvider != null)
				_imageViewSettingsProvider.SetHighlightThreshold(newValue);
		}

		public bool ShowScale {
			get {
				if (_imageViewSettingsProvider != null)
					return _imageViewSettingsProvider.ShowScale;
				return _showScale;
			}
			// The value is stored locally as well, so it survives when there is no provider.
			set {
				if (_imageViewSettingsProvider != null)
					_imageViewSettingsProvider.ShowScale = value;
				_showScale = value;
			}
		}

		public WindowLevelCriteria WindowLevelCriteria {
			get {
				if (_imageViewSettingsProvider != null)
					return _imageViewSettingsProvider.WindowLevelCriteria;
				return new WindowLevelCriteria();
			}
		}

		public bool ShouldColorize(bool defaultValue) {
			if (_imageViewSettingsProvider != null)
				return _imageViewSettingsProvider.ShouldColorize(defaultValue);
			return defaultValue;
		}

		/// <summary>
		/// With no provider or an empty name, this returns null.
		/// </summary>
		public ColorMap[] GetColorMap(string defaultColorMap) {
			if (_imageViewSettingsProvider != null && !String.IsNullOrEmpty(defaultColorMap))
				return _imageViewSettingsProvider.GetColorMap(defaultColorMap);
			return null;
		}

		public string ColorMapName {
			get {
				if (_imageViewSettingsProvider != null)
					return _imageViewSettingsProvider.ColorMapName;
				return null;
			}
			set {
				if (_imageViewSettingsProvider != null)
					_imageViewSettingsProvider.ColorMapName = value;
			}
		}

		/// <summary>
		/// Sorts documents by a DICOM tag, with an optional second tag for ties. A tag2 of 0 means
		/// no tie-breaker.
		/// </summary>
		public class Comparer : IComparer {
			private DicomDataset.Tag tag;
			private DicomDataset.Tag tag2;
			private bool ascending;

			public Comparer(DicomDataset.Tag tag, bool ascending) {
				this.tag = tag;
				this.ascending = ascending;
			}

			public Comparer(DicomDataset.Tag tag, DicomDataset.Tag tag2, bool ascending) {
				this.tag = tag;
				this.tag2 = tag2;
				this.ascending = ascending;
			}

			public int Compare(Object x, Object y) {
				int value = DoCompare(x, y, tag);
				if (value == 0 && tag2 != 0)
					value = DoCompare(x, y, tag2);
				return value;
			}

			private int DoCompare(Object x, Object y, DicomDataset.Tag tag) {
				ImageDocumentViewModel a = (ImageDocumentViewModel)x;
				ImageDocumentViewModel b = (ImageDocumentViewModel)y;

				float value1 = 0f;
				float value2 = 0f;
				if (tag == DicomDataset.Tag.SLICE_LOCATION) {
					value1 = a.ImageView.DicomImage.SliceLocation;
					value2 = b.ImageView.DicomImage.SliceLocation;
				} else if (tag == DicomDataset.Tag.INSTANCE_NUMBER) {
					value1 = a.DocumentData.InstanceNumber;
					value2 = b.DocumentData.InstanceNumber;
					// Equal instance numbers fall back to the frame number, so the frames of one
					// multi-frame instance stay in order.
					if (value1 == value2) {
						// This is to allow multi-frame cd images to be sorted correctly
						value1 = a.FrameNumber;
						value2 = b.FrameNumber;
					}
				} else {
					a.ImageView.DicomImage.GetFloat((ImageDicomFileDocumentViewModel.Tag)tag, ref value1);
					b.ImageView.DicomImage.GetFloat((ImageDicomFileDocumentViewModel.Tag)tag, ref value2);
				}

				if (ascending)
					return value1.CompareTo(value2);
				return value2.CompareTo(value1);
			}
		}
		#endregion

		#region ILoadDatasetDocument

		ILoadDisplaySet ILoadDatasetDocument.Series {
			get { return Parent; }
		}

		DocumentState ILoadDatasetDocument.State {
			get { return State; }
		}

		Exception ILoadDatasetDocument.LoadException {
			get { return LoadException; }
		}

		#endregion
	}

}
