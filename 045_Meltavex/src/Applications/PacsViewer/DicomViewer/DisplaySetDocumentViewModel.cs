/*
 * Presents one display set of a study as an ordered list of image documents. Depending on the
 * constructor, the list is built from a hanging-protocol content controller, copied from another
 * set, or made from a single dataset or series model. Files arrive through the controller's
 * DicomFiles collection or through the internal load queue, and OnImageStatusChanged passes each
 * one to AddImage. AddImage inserts it in sorted position, samples window/level across the series,
 * replays recorded operations, and drives cine and mask subtraction. Operations such as
 * window/level, source rectangle and colorize reach the selected images or all images, and are
 * recorded in _operationList so that images added later get them too. The same list backs
 * scrolling, slice syncing, cross-localization, memory unloading, and saving of images and
 * per-series view settings.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;
    using ZoomProperties = Meltavex.Pacs.ViewerDicomImaging.ZoomProperties;
    using IImageViewSettingsProvider = Meltavex.Pacs.ViewerDicomImaging.IImageViewSettingsProvider;
    using Strings = Meltavex.Applications.PacsViewer.Strings;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.Practices.Unity;
    using Meltavex.Applications.PacsViewer.AppCore;
    using Meltavex.Applications.PacsViewer.Interfaces;
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Applications.PacsViewer.DicomViewer.Documents.Internal;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using Meltavex.Common.DicomData.MeltavexIODs;
    using static Meltavex.Instrumentation.Logging;
    using static Meltavex.Instrumentation.MemoryMonitor;
    using Meltavex.Libraries.Dicom;
    using static Meltavex.Libraries.Dicom.DicomDataset;
    using Meltavex.Pacs.Documents;
    using Meltavex.Pacs.Documents.Models;
    using Meltavex.Pacs.HangingProtocol;
    using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
    using Meltavex.Pacs.PacsViewer;
    using Meltavex.Pacs.ViewerDicomImaging;
    using AnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.AnnotationReferencesProvider;
    using IAnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.IAnnotationReferencesProvider;
    using Meltavex.PACS.Data;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.RequestProcessor;

    public class DisplaySetDocumentViewModel : SeriesDocument, IEnumerable, IImageViewSettingsProvider, ILoadDisplaySet, INotifyPropertyChanged, Meltavex.Applications.PacsViewer.DicomViewer.Interfaces.ICineable
    {
        /// <summary>
        /// Shared by every instance. DoSynchronousRemotingRequest submits LoadOld's requests to
        /// whatever processor is stored here, so it has to be assigned before LoadOld runs. It
        /// starts null and this class only reads it.
        /// </summary>
        public static Meltavex.Pacs.RequestProcessor.IRequestProcessor NetworkIORequestProcessor = null;
        /// <summary>
        /// Color-map cache shared by all display sets and keyed by the toolbar item name.
        /// TryGetColorMap builds each map once from its embedded resource and returns the cached
        /// array after that, so later sets asking for the same name skip the resource read.
        /// </summary>
        private static Dictionary<string, ColorMap[]> ColorMaps = new Dictionary<string, ColorMap[]>();
        #region Helper Classes
        //////////////////////////////////////////////////////////////////////
        // Comparer for sequential viewing by series. 
        ///////////////////////////////////////////////////////////////////////
        private class ImageStreamingComparer : IComparer
        {
            #region Implementation of IComparer

            /// <summary>
            /// Compares two objects and returns a value indicating whether one is less than, 
            /// equal to, or greater than the other.
            /// </summary>
            /// <param name="x">The first object to compare.</param>
            /// <param name="y">The second object to compare.</param>
            /// <returns>
            /// A signed integer that indicates the relative values of x and  y, as shown in 
            /// the following table. <br /><br /> 
            /// Less than zero: x is less than y.<br /><br /> Zero: x equals y.<br /><br /> 
            /// Greater than zero: x is greater than y.
            /// </returns>
            public int Compare(object x, object y)
            {
                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Enumerates all of the image documents in the series document.
        /// </summary>
        private class SeriesEnumerator : IEnumerator
        {
            /// <summary>
            /// The internal list being enumerated.
            /// </summary>
            private ArrayList images;

            /// <summary>
            /// The image currently being enumerated.
            /// </summary>
            private int currentIdx = -1;

            /// <summary>
            /// Initializes a new instance of the SeriesEnumerator class.
            /// </summary>
            /// <param name="images"></param>
            public SeriesEnumerator(ArrayList images)
            {
                // GetEnumerator passes in a clone of _images, so images added or removed while a
                // caller iterates do not disturb this enumeration or raise a collection-modified
                // error.
                this.images = images;
            }

            /// <summary>
            /// Reset the current item.
            /// </summary>
            public void Reset()
            {
                this.currentIdx = -1;
            }

            /// <summary>
            /// Gets the current image.
            /// </summary>
            public object Current
            {
                get
                {
                    // Current is only valid after a MoveNext that returned true. Before the first
                    // MoveNext (index -1) or after the last one (index equal to Count) it throws.
                    if (this.currentIdx < 0 || this.currentIdx >= this.images.Count)
                    {
                        throw new Exception(Strings.SeriesDocument0006);
                    }
                    return this.images[this.currentIdx];
                }
            }

            /// <summary>
            /// Move to the next image.
            /// </summary>
            /// <returns></returns>
            public bool MoveNext()
            {
                // The index is pinned at Count once the end is passed, so further calls keep
                // returning false without growing it. With three images MoveNext returns true at
                // indices 0, 1 and 2, then false at 3, and stays at 3.
                if (++this.currentIdx >= this.images.Count)
                {
                    this.currentIdx = this.images.Count;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// An operation applied to the images, remembered so it can be applied to images added later.
        /// </summary>
        private class ImageOperation
        {
            /// <summary>
            /// Operation and payload exactly as passed to ImageDocumentViewModel.PerformOperation.
            /// ApplyPreviousOperations replays these records in the order PerformOperationOnImages
            /// stored them.
            /// </summary>
            public ImageDocumentViewModel.Operation Operation;
            public object Data;

            public ImageOperation(ImageDocumentViewModel.Operation op, object data)
            {
                Operation = op;
                Data = data;
            }
        }

        #endregion

        /// <summary>
        /// Set through SlotManagerRef under _slotManagerLock. Its slot count bounds
        /// FirstVisibleImageIdx and sizes WorkingRange and the visible range in UnloadVideoMemory.
        /// When it is null, those ranges cover a single index.
        /// </summary>
        private ImageSlotManager _slotManager;
        /// <summary>
        /// Index into _images of the first image shown. Only the FirstVisibleImageIdx setter writes
        /// it, and that setter clamps it to the image count and the slot count.
        /// </summary>
        private int _firstVisibleImageIdx;
        /// <summary>
        /// Mask frame held outside _images while subtraction is active. The
        /// SubtractionReferenceFrame setter accepts only the first non-null value.
        /// ReinsertSubtractionReferenceFrame puts the frame back and clears this field. Dispose
        /// disposes it separately because it is no longer in _images.
        /// </summary>
        private ImageDocumentViewModel _subtractionRefFrame;
        /// <summary>
        /// _hasViewSettings, _window and _level are filled together by LoadViewSettings from the
        /// first stored view-settings row. They are read through HasViewSettings, Window, Level and
        /// WindowLevelCriteria.
        /// </summary>
        private bool _hasViewSettings;
        private int _window;
        private int _level;
        /// <summary>
        /// Set by MoveImage when a key-images set is reordered. SaveData then deletes the old
        /// series from a NovaPacsPatientData source, gives the set a new UID and clears this flag.
        /// </summary>
        private bool _forceNewSeries;
        /// <summary>
        /// Written only through ForceSaveImages. It makes SaveChildren renumber the images, mark
        /// every loaded image dirty and save it; the flag is then reset.
        /// </summary>
        private bool _forceSaveImages;
        /// <summary>
        /// True only while SaveChildren force-saves images. This keeps the IsDirty changes raised
        /// by those saves from flipping the set's own IsDirty through OnImageNeedsSavingChanged.
        /// </summary>
        private bool _suppressImageNeedsSavingChanged;
        /// <summary>
        /// Aggregate sets are filled with images chosen one by one. SetSyncWithSeries refuses to
        /// sync against them and SyncWithImage returns -1 for them.
        /// </summary>
        private bool _isAggregate;
        /// <summary>
        /// Marks a set built as a view of another set. It cannot be saved, and DisplayString
        /// appends a suffix when it belongs to the current study.
        /// </summary>
        private bool _isSecondaryView;
        /// <summary>
        /// Counts the secondary views made from this set by the copy constructor, which puts the
        /// incremented value into the copy's series UID. SyncWithImage takes its instance-number
        /// fast path only when this set or the reference set has a non-zero count.
        /// </summary>
        private int _viewCounter;
        /// <summary>
        /// Set by AddImage when a representative multi-frame image has a positive frame rate;
        /// exposed through ShouldAutoCine.
        /// </summary>
        private bool _shouldAutoCine;
        /// <summary>
        /// True once any image has an OrientationX; without it SyncWithImage returns -1. AddImage
        /// can only turn it on, while RemoveImages recomputes it from the images that remain.
        /// </summary>
        private bool _hasImagesWithOrientation;
        /// <summary>
        /// True when at least two images lie in different closest planes. SyncWithImage then scans
        /// every image plane by plane instead of running the sorted search. AddImage accumulates it
        /// and RemoveImages recomputes it.
        /// </summary>
        private bool _hasImagesFromMultiplePlanes;
        /// <summary>
        /// Once true, AddImage stops sampling window/level values and applies no series median.
        /// SetImageWindowLevel and SetWindowLevel write it from their userDidIt argument and mirror
        /// it to the reference series.
        /// </summary>
        private bool _userChangedWinLevel;
        /// <summary>
        /// Name of the current toolbar color map, or null for none. ColorMapName keeps the toolbar
        /// button states and Colorize in step with it.
        /// </summary>
        private string _colorMapName;
        /// <summary>
        /// Null until Colorize is assigned. While it is null, ShouldColorize and GetColorMap return
        /// the caller's defaults instead of this set's values.
        /// </summary>
        private bool? _colorize;
        private Rectangle _oldClientRectangle;
        private bool _showScale;
        private bool _hasCriticalFindings;
        /// <summary>
        /// Backing field for Parent. The setter keeps base.Parent, the annotation provider and the
        /// study membership flags in step with it.
        /// </summary>
        private StudyDocumentViewModel _parent;
        /// <summary>
        /// Series that a controller-based set mirrors. Its State is copied here on every change,
        /// and Visible, ReverseCrossLocalizePoint and the user window/level flag are pushed to it.
        /// It is null for sets not built from a series controller, and after Dispose.
        /// </summary>
        private DisplaySetDocumentViewModel _referenceSeries;
        /// <summary>
        /// Cine frame index, validated and set by SetFrame and read through CurrentFrame.
        /// </summary>
        private int _activeDocumentIndex;
        private bool _isMemberOfCurrentStudy;
        private bool _isMemberOfSecondStudy;
        /// <summary>
        /// Backing list for DicomFiles, created on first use by InternalDicomFiles. It holds every
        /// file added from the controller or by AddImage.
        /// </summary>
        private IObservableList<DicomFileDocument> _dicomFiles;
        /// <summary>
        /// Subset of the files whose IsSelected is true. DicomFileDocumentIsSelectedPropertyChanged
        /// and the add and remove helpers keep it current.
        /// </summary>
        private IObservableList<DicomFileDocument> _selectedDicomFiles;
        private IAnnotationReferencesProvider _annotationReferencesProvider;
        /// <summary>
        /// Loader list cached by GetFramesToLoad and dropped by FireFramesChanged.
        /// </summary>
        private List<Meltavex.Applications.PacsViewer.DicomViewer.Loaders.DicomViewLoader> _viewLoaders;
        /// <summary>
        /// Number of outstanding Visible = true requests, changed with Interlocked. The Visible
        /// getter reports whether it is above zero.
        /// </summary>
        private long _visibleRefCount;
        /// <summary>
        /// True only while Cancel runs CancelChildren. During that time OnDatasetPropertyChanged
        /// ignores the State and IsDirty changes that cancellation itself causes.
        /// </summary>
        private bool CancellingLoad;
        /// <summary>
        /// Hanging-protocol controller that feeds files to this set. It is null for sets built any
        /// other way, which affects IsSeries, ApplyToAll, Dispose and window/level sampling in
        /// AddImage.
        /// </summary>
        private IDisplaySetContentController _displaySetContentController;
        /// <summary>
        /// Lets AddImage sample and apply automatic window/level on sets that have no controller.
        /// It is set by SetShouldCalculateWindowLevelWithoutController and copied by
        /// CreateNewInstance.
        /// </summary>
        private bool _shouldSetWindowLevelWithoutController;
        /// <summary>
        /// Created on first use by RemoteReferences. DoCrossLocalize forwards to each entry and
        /// Dispose clears the list.
        /// </summary>
        private IList<DisplaySetDocumentViewModelRemoteRef> _remoteReferences;
        /// <summary>
        /// Maximum number of window/level samples per series, and the divisor for AddImage's
        /// sampling step. For example, 110 expected images give a step of 10, so images 0, 10, ...,
        /// 100 are sampled and the eleventh sample finalizes the median.
        /// </summary>
        private const int NumSamples = 11;

        /// <summary>
        /// Guards _slotManager against being replaced while FirstVisibleImageIdx clamps to its slot
        /// count.
        /// </summary>
        private object _slotManagerLock = new object();
        private FrameOfReferenceMap _frameOfRefMap = new FrameOfReferenceMap();
        /// <summary>
        /// Disposed together with the set and exposed read-only as LabelFontManager.
        /// </summary>
        private LabelFontManager _labelFontManager = new LabelFontManager();
        /// <summary>
        /// Documents that LoadOld did not load at once. GetNextFileToLoad and GetNextDatasetToLoad
        /// move them into FileLoadRequestsBeingProcessed, and CancelChildren empties the queue. It
        /// is locked on itself, and taken before FileLoadRequestsBeingProcessed when both are held.
        /// </summary>
        private Queue<DicomFileDocument> _documentLoadQueue = new Queue<DicomFileDocument>();
        /// <summary>
        /// Documents taken out of the load queue or the in-flight set by CancelChildren. Dispose
        /// disposes them and clears the list.
        /// </summary>
        private List<DicomFileDocument> _documentsToDispose = new List<DicomFileDocument>();
        /// <summary>
        /// Displayed images in their current order, all of them ImageDocumentViewModel instances.
        /// Most access locks the list itself, and enumeration outside the lock works on copies.
        /// </summary>
        private ArrayList _images = new ArrayList();
        /// <summary>
        /// Ordering that AddImage uses to insert images and that ReinsertSubtractionReferenceFrame
        /// uses to re-sort. It starts as an instance-number comparer and SortImages replaces it.
        /// </summary>
        private IComparer _imageComparer = new ImageDocumentViewModel.Comparer(DicomTags.InstanceNumber, true);
        /// <summary>
        /// Signalled by OnPropertyChanged when State becomes Loaded.
        /// </summary>
        private ManualResetEvent _seriesLoadedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Operations recorded by PerformOperationOnImages when they reach every image.
        /// ApplyPreviousOperations replays them onto each image added later, so late arrivals match
        /// the rest.
        /// </summary>
        private ArrayList _operationList = new ArrayList();
        /// <summary>
        /// Cleared the first time AddImage gives the last image fixed window values after mask
        /// subtraction in a real-time sequence, so that step happens once per set.
        /// </summary>
        private bool _needToCalculateWLAfterAutoSubtraction = true;
        /// <summary>
        /// Window/level samples that AddImage collects across the series and turns into medians.
        /// GetMedianWindowLevelValues also reads them.
        /// </summary>
        private DisplaySetWinLevelTrackingData _WinLevelTrackingData = new DisplaySetWinLevelTrackingData();
        /// <summary>
        /// When false, SaveChildren returns immediately. Copies, bookmarks and most secondary views
        /// start with it false.
        /// </summary>
        private bool _canSave = true;
        /// <summary>
        /// For a secondary view, the InstanceUID of the set it was copied from. SyncWithImage
        /// compares it with the reference set so matching images can be found by instance number.
        /// </summary>
        private string _originalUID = "";
        /// <summary>
        /// Value that ApplyToAll returns for plain series. Key-image sets and controller-based
        /// non-series sets do not use it.
        /// </summary>
        private bool _applyToAll = true;
        /// <summary>
        /// Image set this display set belongs to. The ImageSetNumber setter rejects 0.
        /// </summary>
        private uint _imageSetNumber = 1;
        private string _name = string.Empty;
        /// <summary>
        /// Initial cross-localization point. The ReverseCrossLocalizePoint setter mirrors later
        /// changes to the reference series.
        /// </summary>
        private Vector3D _reverseCrossLocalizePoint = new Vector3D(0f, 0f, -1f);
        private int _lastControlID = -1;

        /// <summary>
        /// Set by Dispose and Cancel, and polled with a zero timeout by LoadOld and
        /// OnImageStatusChanged. Once it is signalled, documents that finish loading are no longer
        /// added as images. Being a ManualResetEvent, it stays signalled until it is reset.
        /// </summary>
        protected ManualResetEvent ExitEvent { get; set; }

        public event DocumentChangedHandler DocumentChanged;

        /// <summary>
        /// Raised after reordering, scrolling, selection, removal and cross-localization changes.
        /// Handlers run synchronously on the thread that made the change.
        /// </summary>
        protected virtual void OnDocumentChanged()
        {
            if (DocumentChanged != null)
            {
                DocumentChanged(this);
            }
        }

        /// <summary>
        /// Builds a display set for a hanging-protocol controller, with the controller's first
        /// study as parent. Series controllers copy metadata and state from the matching series of
        /// that study and then follow its State; other controllers take the file count from the
        /// controller. Every existing controller file is then passed through
        /// DicomFileAddedToDisplaySetContentController, and the set subscribes to later changes,
        /// registers with the memory manager and loads stored view settings.
        /// </summary>
        internal DisplaySetDocumentViewModel(IDisplaySetContentController displaySetContentController)
        {
            _displaySetContentController = displaySetContentController;
            ExitEvent = new ManualResetEvent(false);
            if (_displaySetContentController.ImageSetContentController.Studies.Count() > 0)
            {
                Parent = _displaySetContentController.ImageSetContentController.Studies.ElementAt(0);
            }
            DocumentData.SeriesType = Meltavex.PACS.Services.DatasetType.Image;
            Displayset = displaySetContentController.DisplaySet.Model;
            Name = displaySetContentController.DisplaySet.Label;

            if (_displaySetContentController.IsSeries())
            {
                // Requires at least one study in the controller, because Parent is only set when
                // Studies is non-empty. That study must also hold exactly one series with the
                // controller's series UID; Single throws for zero matches or for several.
                _referenceSeries = Parent.Series.Single(o => o.DocumentData.SeriesInstanceUID == _displaySetContentController.GetSeriesInstanceUID());
                DocumentData.Datasource = _referenceSeries.DocumentData.Datasource;
                DocumentData.HasCriticalFindings = _referenceSeries.DocumentData.HasCriticalFindings;
                DocumentData.IsKeyImages = _referenceSeries.DocumentData.IsKeyImages;
                DocumentData.Manufacturer = _referenceSeries.DocumentData.Manufacturer;
                DocumentData.Modality = _referenceSeries.DocumentData.Modality;
                DocumentData.ModifiedDate = _referenceSeries.DocumentData.ModifiedDate;
                DocumentData.NumberOfFiles = _referenceSeries.DocumentData.NumberOfFiles;
                DocumentData.SeriesInstanceUID = _referenceSeries.DocumentData.SeriesInstanceUID;
                DocumentData.SeriesDescription = _referenceSeries.DocumentData.SeriesDescription;
                DocumentData.SeriesNumber = _referenceSeries.DocumentData.SeriesNumber;
                DocumentData.StudyInstanceUID = _referenceSeries.DocumentData.StudyInstanceUID;
                // State starts as the reference series' state, and
                // OnReferenceSeriesPropertyChanged keeps it in step afterwards.
                State = _referenceSeries.State;
                _referenceSeries.PropertyChanged += OnReferenceSeriesPropertyChanged;
            }
            else
            {
                lock (_displaySetContentController.DicomFiles)
                {
                    DocumentData.NumberOfFiles = _displaySetContentController.DicomFiles.Count();
                }
            }

            // Replaying the current files and subscribing to later changes happen inside one lock
            // on the controller's file collection. A writer that also locks the collection
            // therefore cannot add a file in between, which would leave it missed or added twice.
            lock (_displaySetContentController.DicomFiles)
            {
                foreach (var dicomFile in _displaySetContentController.DicomFiles)
                {
                    DicomFileAddedToDisplaySetContentController(dicomFile);
                }
                _displaySetContentController.DicomFiles.CollectionChanged += OnDisplaySetContentControllerDicomFilesCollectionChanged;
            }

            // Adding the replayed files does not count as an edit, so the set starts clean.
            this.IsDirty = false;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        /// <summary>
        /// Used to create the data versions of the display set document for the server/client comm.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="study"></param>
        public DisplaySetDocumentViewModel(StudyDocumentViewModel study, SeriesStudyInfo row)
            : base(new SeriesDocumentData(row, study.Model.DocumentData.Datasource))
        {
            // base.Parent is set to the study model first. The Parent setter that follows sets it
            // again and also copies the study's annotation provider and membership flags. This
            // constructor neither registers with the memory manager nor loads view settings.
            base.Parent = study.Model;
            Parent = study;

            ExitEvent = new ManualResetEvent(false);
            this.IsMemberOfCurrentStudy = study.IsCurrentStudy;
            this.IsMemberOfSecondStudy = study.IsSecondStudy;
            this._imageSetNumber = study.ImageSetNumber;
            // A key-images row marks its study as having key images.
            if (DocumentData.IsKeyImages)
            {
                study.Model.DocumentData.HasKeyImages = true;
            }
            AnnotationReferencesProvider = study.AnnotationReferencesProvider;
        }

        /// <summary>
        /// Constructor used by the ImageSetModel to get the display set for an aggregate series.
        /// </summary>
        /// <param name="study"></param>
        public DisplaySetDocumentViewModel(StudyDocumentViewModel study)
        {
            // Aggregate set: it starts empty, Loaded and dirty, with a freshly generated
            // InstanceUID, series number 0 and the key-images flag set. Images are then added
            // explicitly through AddImage.
            base.Parent = study.Model;
            Parent = study;
            ExitEvent = new ManualResetEvent(false);
            this.IsMemberOfCurrentStudy = study.IsCurrentStudy;
            this.IsMemberOfSecondStudy = study.IsSecondStudy;
            DocumentData.StudyInstanceUID = study.Model.InstanceUID;
            _imageSetNumber = study.ImageSetNumber;
            DocumentData.SeriesDescription = Strings.R_SeriesDocument0023;
            DocumentData.SeriesNumber = 0;
            DocumentData.Modality = study.Model.DocumentData.Modality;
            DocumentData.ModifiedDate = DateTime.Now;
            DocumentData.IsKeyImages = true;
            this.InstanceUID = new Uid(DicomDataset.GenerateUID());
            _isAggregate = true;
            this.IsDirty = true;
            // Marking the window/level as user-chosen stops AddImage from sampling or applying a
            // series median, so the key images added later keep their own settings.
            _userChangedWinLevel = true;
            AnnotationReferencesProvider = study.AnnotationReferencesProvider;
            State = DocumentState.Loaded;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        /// <summary>
        /// Used to create the display set for a bookmarked data set.
        /// </summary>
        /// <param name="study"></param>
        /// <param name="description"></param>
        public DisplaySetDocumentViewModel(StudyDocumentViewModel study, string description)
        {
            // Bookmark set: aggregate, key-images flag cleared, series number -1 and a new
            // InstanceUID. Setting _canSave to false makes SaveChildren skip it.
            base.Parent = study.Model;
            Parent = study;
            Name = description;
            ExitEvent = new ManualResetEvent(false);
            this.IsMemberOfCurrentStudy = study.IsCurrentStudy;
            this.IsMemberOfSecondStudy = study.IsSecondStudy;
            DocumentData.StudyInstanceUID = study.Model.InstanceUID;
            _imageSetNumber = study.ImageSetNumber;
            DocumentData.SeriesDescription = description;
            DocumentData.ModifiedDate = DateTime.Now;
            this.InstanceUID = new Uid(DicomDataset.GenerateUID());
            DocumentData.SeriesNumber = -1;
            DocumentData.Modality = study.Model.DocumentData.Modality;
            DocumentData.IsKeyImages = false;
            _isAggregate = true;
            _canSave = false;
            AnnotationReferencesProvider = study.AnnotationReferencesProvider;
            State = DocumentState.Loaded;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        /// <summary>
        /// Creates a mixed secondary capture series for viewing (for example, the thumbnails in
        /// the classify system) taking the current ordering
        /// and window/level of the image document.
        /// </summary>
        /// <param name="srcDoc"></param>
        public DisplaySetDocumentViewModel(DisplaySetDocumentViewModel srcDoc)
            : base(srcDoc.DocumentData.Clone())
        {
            // Clone
            Parent = srcDoc.Parent;
            // Secondary view of srcDoc: cloned document data, not saveable, flagged as secondary,
            // and holding one copied image document per source image, taken from a snapshot of the
            // source's list.
            ExitEvent = new ManualResetEvent(false);

            // Kept so SyncWithImage can recognise this copy and its source as holding the same
            // images and match them by instance number.
            _originalUID = (string)srcDoc.InstanceUID;
            _imageSetNumber = srcDoc.ImageSetNumber;
            _canSave = false;
            _isSecondaryView = true;
            this.IsMemberOfCurrentStudy = srcDoc.IsMemberOfCurrentStudy;
            this.IsMemberOfSecondStudy = srcDoc.IsMemberOfSecondStudy;

            // The source's view counter is incremented before formatting, so successive copies of
            // one set get distinct series UIDs: the first copy uses 1, the second 2.
            DocumentData.SeriesInstanceUID = new Uid(string.Format(
                Strings.SeriesDocument0001, srcDoc.DocumentData.SeriesInstanceUID, ++srcDoc._viewCounter));
            DocumentData.IsKeyImages = false;
            AnnotationReferencesProvider = srcDoc.AnnotationReferencesProvider;

            // Create the new view documents.
            foreach (ImageDocumentViewModel imageDoc in srcDoc)
            {
                ImageDocumentViewModel newImageDoc = null;
                // DICOM images are copied as full DicomImageDocumentViewModel instances. Other
                // images are copied at the frame their view currently shows.
                if (imageDoc is DicomImageDocumentViewModel)
                {
                    newImageDoc = new DicomImageDocumentViewModel(this, imageDoc as DicomImageDocumentViewModel);
                }
                else
                {
                    newImageDoc = new ImageDocumentViewModel(this, imageDoc, imageDoc.ImageView.FrameNumber);
                }

                lock (_images)
                {
                    _images.Add(newImageDoc);
                }

                // Affix the image parent to this series document
                newImageDoc.ImageViewSettingsProvider = this;
                // The orientation flag is accumulated image by image; one oriented image is enough
                // for SyncWithImage to accept this set.
                _hasImagesWithOrientation = _hasImagesWithOrientation ||
                    (newImageDoc.ImageView.DicomImage.OrientationX != null);
            }
            State = DocumentState.Loaded;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        /// <summary>
        /// Constructor used when creating a secondary view/secondary capture that cannot be saved.
        /// </summary>
        /// <param name="study"></param>
        /// <param name="dataset"></param>
        public DisplaySetDocumentViewModel(StudyDocumentViewModel study, Meltavex.Libraries.Dicom.DicomFile dataset)
            : this(study, dataset, false)
        {
        }

        /// <summary>
        /// Constructor used when creating a secondary view/secondary capture.
        /// </summary>
        /// <param name="study"></param>
        /// <param name="dataset"></param>
        /// <param name="canSave"></param>
        public DisplaySetDocumentViewModel(StudyDocumentViewModel study, Meltavex.Libraries.Dicom.DicomFile dataset, bool canSave)
        {
            // Secondary capture or secondary view built from one dataset. Series UID, description,
            // number and modality come from the dataset's general series module, and the set is
            // Loaded at once. It can be saved only when canSave is true.
            base.Parent = study.Model;
            Parent = study;

            ExitEvent = new ManualResetEvent(false);
            this.IsMemberOfCurrentStudy = study.IsCurrentStudy;
            this.IsMemberOfSecondStudy = study.IsSecondStudy;

            DocumentData.StudyInstanceUID = study.Model.InstanceUID;
            _imageSetNumber = study.ImageSetNumber;

            string sUID = null;
            dataset.GetString(DicomTags.SeriesInstanceUID, ref sUID);

            NRGeneralSeriesModuleIOD module = new NRGeneralSeriesModuleIOD(dataset.MyDicomFile.DataSet);
            DocumentData.SeriesInstanceUID = module.SeriesInstanceUID;
            DocumentData.SeriesDescription = module.SeriesDescription;
            DocumentData.SeriesNumber = module.SeriesNumber;
            DocumentData.Modality = module.Modality;
            // A multi-frame dataset gets an instance-number prefix on its description. Without a
            // RepresentativeFrameNumber, its InstanceUID is taken from the dataset's series UID.
            if (dataset.NumFrames > 1)
            {
                // Stays 1 when the dataset has no instance number.
                int imageNumber = 1;
                dataset.GetInteger(DicomTags.InstanceNumber, ref imageNumber);
                if (!dataset.Exists(DicomTags.RepresentativeFrameNumber))
                {
                    this.InstanceUID = new Uid(dataset.GetString(DicomTags.SeriesInstanceUID));
                }
                // Spaces in the formatted instance number are replaced by zeros. The prefix is
                // added only when the description does not already contain it, so it cannot appear
                // twice.
                string tmp = string.Format(Strings.SeriesDocument0002, imageNumber).Replace(' ', '0');
                if (DocumentData.SeriesDescription.IndexOf(tmp) < 0)
                {
                    DocumentData.SeriesDescription = string.Format(Strings.SeriesDocument0003,
                        tmp, DocumentData.SeriesDescription).Trim();
                }
            }
            // An EchoNumbers value above 1 adds a suffix to both the description and the
            // InstanceUID, unless the description already contains the marker string.
            int frameNumber = 0;
            dataset.GetInteger(DicomTags.EchoNumbers, ref frameNumber);
            if (frameNumber > 1 && DocumentData.SeriesDescription.IndexOf(Strings.R_SeriesDocument0024) < 0)
            {
                DocumentData.SeriesDescription = string.Format(Strings.SeriesDocument0004,
                    DocumentData.SeriesDescription, frameNumber);
                this.InstanceUID = new Uid(string.Format(Strings.SeriesDocument0005,
                    this.InstanceUID, frameNumber));
            }
            DocumentData.ModifiedDate = DateTime.Now;
            // One chained assignment clears both the key-images flag and _isAggregate.
            DocumentData.IsKeyImages = _isAggregate = false;
            _canSave = canSave;
            AnnotationReferencesProvider = study.AnnotationReferencesProvider;
            State = DocumentState.Loaded;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        /// <summary>
        /// Used to create a placeholder before the series document has its series description.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parent"></param>
        public DisplaySetDocumentViewModel(SeriesDocumentData data, StudyDocumentViewModel parent)
            : base(data)
        {
            // Placeholder set holding only the supplied data and parent. LoadViewSettings returns
            // at once when parent is null.
            ExitEvent = new ManualResetEvent(false);
            Parent = parent;
            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
            LoadViewSettings();
        }

        public DisplaySetDocumentViewModel(Meltavex.Pacs.Documents.Models.SeriesModel series)
        {
            // Unparented, unsaveable secondary view built from a series model. Metadata is copied
            // field by field and the display-set definition is a new one with image set number 1.
            // No InstanceUID is assigned here and view settings are not loaded.
            ExitEvent = new ManualResetEvent(false);
            _canSave = false;
            _isSecondaryView = true;
            DocumentData.Datasource = series.Datasource;
            DocumentData.HasCriticalFindings = series.HasCriticalFindings;
            DocumentData.IsKeyImages = series.IsKeyImages;
            DocumentData.Manufacturer = series.Manufacturer;
            DocumentData.Modality = series.Modality;
            DocumentData.ModifiedDate = series.ModifiedDate;
            DocumentData.NumberOfFiles = series.NumberOfFiles;
            DocumentData.SeriesDescription = series.SeriesDescription;
            DocumentData.SeriesInstanceUID = series.SeriesInstanceUID;
            DocumentData.SeriesNumber = series.SeriesNumber;
            DocumentData.SeriesType = series.SeriesType;
            DocumentData.StudyInstanceUID = series.StudyInstanceUID;
            Displayset = new DisplaySetDefinition() { ImageSetNumber = 1 };

            App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().RegisterDisplaySet(this);
        }

        internal IDisplaySetContentController Model
        {
            get
            {
                return _displaySetContentController;
            }
            set
            {
                // Changing the controller first clears Displayset and Name. For a non-null
                // controller it then takes the definition and label from it. Assigning the same
                // controller again does nothing.
                if (value != _displaySetContentController)
                {
                    Displayset = null;
                    Name = string.Empty;
                    if ((_displaySetContentController = value) != null)
                    {
                        DocumentData.SeriesType = Meltavex.PACS.Services.DatasetType.Image;
                        Displayset = _displaySetContentController.DisplaySet.Model;
                        Name = _displaySetContentController.DisplaySet.Label;
                    }
                }
            }
        }

        private bool _excludeFromLayout;
        public bool ExcludeFromLayout
        {
            get
            {
                return _excludeFromLayout;
            }
            set
            {
                if (value != _excludeFromLayout)
                {
                    _excludeFromLayout = value;
                    OnPropertyChanged("ExcludeFromLayout");
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }



        public IAnnotationReferencesProvider AnnotationReferencesProvider
        {
            get
            {
                return _annotationReferencesProvider;
            }
            set
            {
                // Null assignments are ignored, so once a provider is set it cannot be cleared
                // through this property.
                if (value != null)
                {
                    _annotationReferencesProvider = value;
                }
            }
        }

        public uint ImageSetNumber
        {
            get
            {
                return _imageSetNumber;
            }
            set
            {
                // A uint cannot be negative, so 0 is the only value rejected.
                if (value < 1)
                {
                    throw new ArgumentException(Strings.R_DisplaySetDocument0001);
                }
                _imageSetNumber = value;
            }
        }

        public DisplaySetDefinition Displayset { get; set; }

        public StudyDocumentViewModel Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // Assigning a different study also sets base.Parent to that study's model (or to
                // null), copies its annotation provider and membership flags, and gives every file
                // in DicomFiles the same provider. Assigning the current study again does nothing.
                if (value != _parent)
                {
                    _parent = value;
                    if (_parent == null)
                    {
                        base.Parent = null;
                    }
                    else
                    {
                        base.Parent = _parent.Model;
                        AnnotationReferencesProvider = _parent.AnnotationReferencesProvider;
                        IsMemberOfCurrentStudy = _parent.IsCurrentStudy;
                        IsMemberOfSecondStudy = _parent.IsSecondStudy;
                        // AcquireLock and ReleaseLock bracket the walk over DicomFiles in
                        // try/finally, so the lock is released even if a cast throws. Every entry
                        // must be an ImageDocumentViewModel.
                        AcquireLock(DicomFiles);
                        try
                        {
                            foreach (DicomFileDocument df in DicomFiles)
                            {
                                ((ImageDocumentViewModel)df).AnnotationReferencesProvider = _parent.AnnotationReferencesProvider;
                            }
                        }
                        finally
                        {
                            ReleaseLock(DicomFiles);
                        }
                    }
                }
            }
        }

        public bool IsSeries
        {
            get
            {
                // A set without a controller counts as a plain series.
                return _displaySetContentController == null || _displaySetContentController.IsSeries();
            }
        }

        private bool DoAllFilesHaveSameSeriesInstanceUID()
        {
            // Returns true when every file shares the first file's series UID, and also for an
            // empty list. The loop stops at the first mismatch; for example, UIDs A, A, B stop at
            // B and return false.
            bool sameSeriesUid = true;
            Uid seriesInstanceUid = null;

            foreach (DicomFileDocument dicomFileDoc in DicomFiles)
            {
                if (seriesInstanceUid == null)
                {
                    seriesInstanceUid = dicomFileDoc.DocumentData.SeriesInstanceUID;
                }
                else
                {
                    if (dicomFileDoc.DocumentData.SeriesInstanceUID != seriesInstanceUid)
                    {
                        sameSeriesUid = false;
                        break;
                    }
                }
            }

            return sameSeriesUid;
        }

        public bool IsMemberOfCurrentStudy
        {
            get
            {
                return _isMemberOfCurrentStudy;
            }
            set
            {
                if (value != _isMemberOfCurrentStudy)
                {
                    _isMemberOfCurrentStudy = value;
                    OnPropertyChanged("IsMemberOfCurrentStudy");
                }
            }
        }

        public bool IsMemberOfSecondStudy
        {
            get
            {
                return _isMemberOfSecondStudy;
            }
            set
            {
                if (value != _isMemberOfSecondStudy)
                {
                    _isMemberOfSecondStudy = value;
                    OnPropertyChanged("IsMemberOfSecondStudy");
                }
            }
        }

        public int LastControlID
        {
            get
            {
                return _lastControlID;
            }
            set
            {
                if (value != _lastControlID)
                {
                    _lastControlID = value;
                    OnPropertyChanged("LastControlID");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this series is currently visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visibleRefCount > 0;
            }
            // Visibility is reference-counted. Two viewers setting true raise the count to 2, and
            // one of them setting false leaves it at 1, so the set is still visible.
            set
            {
                // Read before the count changes, so PropertyChanged is raised only when the count
                // crosses zero in either direction.
                bool oldState = Visible;
                if (value == true)
                {
                    Interlocked.Increment(ref _visibleRefCount);
                }
                else
                {
                    Interlocked.Decrement(ref _visibleRefCount);
                    // Extra false requests would drive the count negative. It is pulled back to
                    // zero so the next true makes the set visible again.
                    if (_visibleRefCount < 0)
                    {
                        _visibleRefCount = 0;
                    }
                }
                if (Visible != oldState)
                {
                    OnPropertyChanged("Visible");
                }

                // The resulting state is pushed to the reference series on every call, so that
                // series' own count moves by one in the direction of this set's result.
                if (_referenceSeries != null)
                {
                    _referenceSeries.Visible = Visible;
                }
            }
        }

        public Vector3D ReverseCrossLocalizePoint
        {
            get
            {
                return _reverseCrossLocalizePoint;
            }
            set
            {
                // Only a different point is stored. It is mirrored to the reference series before
                // DocumentChanged is raised.
                if (value != _reverseCrossLocalizePoint)
                {
                    _reverseCrossLocalizePoint = value;

                    if (_referenceSeries != null)
                    {
                        _referenceSeries.ReverseCrossLocalizePoint = value;
                    }

                    //Cross localization involves reverse cross localization and may require a synchronous image update
                    OnDocumentChanged();
                }
            }
        }

        public bool IsFloating { get; set; }

        /// <summary>
        /// Zoom used by GetZoom and written by SetZoom; null until a zoom is stored.
        /// </summary>
        public ZoomProperties? Zoom { get; set; }

        /// <summary>
        /// Threshold used by GetHighlightThreshold and written by SetHighlightThreshold; null means
        /// none is set.
        /// </summary>
        public int? HighlightThreshold { get; set; }

        public string Name      //from DisplaySetDefinition
        {

            get
            {
                return _name;
            }
            set
            {
                // Compared using current-culture rules; only a real change raises Name.
                if (!String.Equals(value, _name, StringComparison.CurrentCulture))
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private IObservableList<DicomFileDocument> InternalDicomFiles
        {
            get
            {
                // if a display set is constructed manually (??) then its dataset won't be instantiated yet.
                if (_dicomFiles == null)
                {
                    // Created on first use, so sets built by constructors that never touch the
                    // file list still read an empty list.
                    _dicomFiles = new ThreadSafeObservableCollection<DicomFileDocument>();
                }
                return _dicomFiles;
            }
        }

        private IObservableList<DicomFileDocument> InternalSelectedDicomFiles
        {
            get
            {
                // if a display set is constructed manually (??) then its dataset won't be instantiated yet.
                if (_selectedDicomFiles == null)
                {
                    _selectedDicomFiles = new ThreadSafeObservableCollection<DicomFileDocument>();
                }
                return _selectedDicomFiles;
            }
        }

        /// <summary>
        /// This will attempt to generate an ABD for a DisplaySetDocumentViewModel
        /// Right now, it is just "GetDisplayset" refactored
        /// </summary>
        /// <param name="dsdvm"></param>
        /// <returns></returns>
        public static DisplaySetDefinition GenerateDisplaySet(DisplaySetDocumentViewModel dsdvm)
        {
            // Builds a definition with one filter that selects content whose SeriesInstanceUID
            // equals this set's. Setting AllowNonFilteredContent to false keeps anything else out.
            SelectorAttribute attr = new SelectorAttribute();
            attr.Attribute = (uint)DicomTags.SeriesInstanceUID;
            attr.AttributeVR = VR.UI;
            attr.AttributeValues.Add(dsdvm.DocumentData.SeriesInstanceUID);
            FilterOperation fo = new FilterOperation();
            fo.SelectorAttribute = attr;
            DisplaySetDefinition ds = new DisplaySetDefinition();
            ds.AllowNonFilteredContent = false;
            ds.ImageSetNumber = 0;
            ds.Label = dsdvm.DocumentData.SeriesDescription;
            ds.FilterOperationsSequence.Add(fo);
            return ds;
        }

        public DisplaySetDocumentViewModel CreateNewInstance()
        {
            DisplaySetDocumentViewModel newSvm;
            // Duplicates the set into a fresh instance of its parent study. For image series,
            // every dataset series of the parent is copied into the new study by wrapping the same
            // DicomFile, and the new set is then added to that study. Displayset must not be null
            // because it is cloned below.
            if (Parent != null)
            {
                StudyDocumentViewModel newStudyDoc = Parent.CreateNewInstance();
                newSvm = new DisplaySetDocumentViewModel(DocumentData.Clone(), newStudyDoc);
                if (DocumentData.SeriesType == Meltavex.PACS.Services.DatasetType.Image)
                {
                    foreach (DatasetSeriesDocumentViewModel datasetSeriesDoc in Parent.DatasetSeriesList)
                    {
                        DatasetSeriesDocumentViewModel newDatasetSeriesDoc = new DatasetSeriesDocumentViewModel(newStudyDoc);
                        foreach (DatasetDocumentViewModel datasetDoc in datasetSeriesDoc)
                        {
                            DatasetDocumentViewModel newDatasetDoc =
                                new DatasetDocumentViewModel(newDatasetSeriesDoc, datasetDoc.DicomFile);
                            newDatasetSeriesDoc.AddDataset(newDatasetDoc);
                        }
                        newStudyDoc.AddDatasetSeries(newDatasetSeriesDoc);
                    }
                }
                newStudyDoc.AddSeries(newSvm);
            }
            else
            {
                newSvm = new DisplaySetDocumentViewModel(DocumentData.Clone(), null);
            }
            // The copy cannot be saved, and it shares this set's annotation provider, membership
            // flags and window/level opt-in.
            newSvm.Name = Name;
            newSvm._imageSetNumber = ImageSetNumber;
            newSvm._canSave = false;
            newSvm._annotationReferencesProvider = _annotationReferencesProvider;
            newSvm.IsMemberOfCurrentStudy = IsMemberOfCurrentStudy;
            newSvm.IsMemberOfSecondStudy = IsMemberOfSecondStudy;
            newSvm.Displayset = Displayset.Clone();
            newSvm._shouldSetWindowLevelWithoutController = _shouldSetWindowLevelWithoutController;

            // Create the new view documents.
            IEnumerable<ImageDocumentViewModel> enumerable = null;
            // _images is copied under the lock and iterated outside it, so the lock is not held
            // while the image copies are built.
            lock (_images)
            {
                enumerable = _images.Cast<ImageDocumentViewModel>().ToList();
            }
            foreach (ImageDocumentViewModel imageDoc in enumerable)
            {
                ImageDocumentViewModel newImageDoc = null;
                if (imageDoc is DicomImageDocumentViewModel)
                {
                    // DICOM images get a new file document built from the existing one and start
                    // uncached, with the copy as their parent and annotation source.
                    ImageDicomFileDocumentViewModel dicomFile = new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument((ImageDicomFileDocument)imageDoc));
                    newImageDoc = new DicomImageDocumentViewModel(newSvm, dicomFile)
                    {
                        Parent = newSvm,
                        Cached = false,
                        AnnotationReferencesProvider = newSvm.AnnotationReferencesProvider,
                    };
                }
                else
                {
                    newImageDoc = new ImageDocumentViewModel(imageDoc, imageDoc.ImageView.FrameNumber)
                    {
                        Parent = newSvm
                    };
                }

                newSvm._images.Add(newImageDoc);

                // Affix the image parent to this series document i.e. views the controlling series
                newImageDoc.ImageViewSettingsProvider = this;
                // Each copied view keeps this original set as its ImageViewSettingsProvider, so
                // zoom, color map and window/level criteria still come from the source set.
                newSvm._hasImagesWithOrientation = newSvm._hasImagesWithOrientation ||
                    (newImageDoc.ImageView.DicomImage.OrientationX != null);
            }
            // State is copied last, once the image list is complete.
            newSvm.State = State;
            return newSvm;
        }

        public DisplaySetDocumentViewModel CreateNewInstanceWithRef()
        {
            // The copy is wrapped in a remote reference and recorded in RemoteReferences.
            // DoCrossLocalize on this set then reaches it until Dispose clears that list.
            DisplaySetDocumentViewModel newInstance = CreateNewInstance();
            DisplaySetDocumentViewModelRemoteRef ramRef = new DisplaySetDocumentViewModelRemoteRef(newInstance);

            RemoteReferences.Add(ramRef);

            return newInstance;
        }

        public int IndexOf(DicomDocument document)
        {
            lock (_images)
            {
                // Returns -1 when the document is not in the list.
                return _images.IndexOf(document);
            }
        }

        public void ResetViews()
        {
            lock (_images)
            {
                foreach (ImageDocumentViewModel imageDoc in _images)
                {
                    if (imageDoc.ImageView != null)
                    {
                        imageDoc.ImageView.Reset();
                    }
                }
            }
        }

        public void ResetViewPositions()
        {
            IEnumerable<ImageDocumentViewModel> enumerable = null;
            lock (_images)
            {
                enumerable = _images.Cast<ImageDocumentViewModel>().ToList();
            }
            foreach (ImageDocumentViewModel imageDoc in enumerable)
            {
                if (imageDoc.ImageView != null)
                {
                    imageDoc.ImageView.ResetPosition();
                }
            }
            enumerable = null;
        }

        public override string ToString()
        {
            // Falls back to the InstanceUID text, or to an empty string when there is no UID.
            if (string.IsNullOrEmpty(Name))
            {
                return this.InstanceUID != null ? InstanceUID.ToString() : string.Empty;
            }
            return Name;
        }

        //this function makes sure that the cross-localizing display set has this data set as a reference
        //so to ensure proper pairing of reference to local / local to reference.
        public void DoCrossLocalize(List<ImageDicomFileDocumentViewModel> images)
        {
            // Each copy made by CreateNewInstanceWithRef is cross-localized against the same
            // images.
            foreach (DisplaySetDocumentViewModelRemoteRef ramRef in RemoteReferences)
            {
                ramRef.DoCrossLocalize(images);
            }
        }

        internal ImageBoxControl CurrentImageBox { get; set; }

        internal IList<DisplaySetDocumentViewModelRemoteRef> RemoteReferences
        {
            get
            {
                if (_remoteReferences == null)
                {
                    _remoteReferences = new List<DisplaySetDocumentViewModelRemoteRef>();
                }
                return _remoteReferences;
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (_images)
            {
                // Clones _images under the lock. Every foreach over this set, as in the copy
                // constructor and SaveChildren, works on that snapshot.
                return new SeriesEnumerator((ArrayList)_images.Clone());
            }
        }

        public override Context GetContext()
        {
            SeriesContext ctx;
            // Without a parent, the context carries no patient or study fields.
            if (Parent == null)
            {
                /**
                 * This as occured during broken automation tests.
                */
                ctx = new SeriesContext();
            }
            else
            {
                ctx = new SeriesContext()
                {
                    PatientGroup = Parent.Model.DocumentData.Patient.PatientGroup,
                    PatientID = Parent.Model.DocumentData.Patient.ID,
                    PatientFirstName = Parent.Model.DocumentData.Patient.FirstName,
                    PatientLastName = Parent.Model.DocumentData.Patient.LastName,
                    Accession = Parent.Model.DocumentData.AccessionNumber,
                    StudyDate = Parent.Model.DocumentData.StudyDate,
                    Modality = DocumentData.Modality,
                    SeriesID = DocumentData.SeriesNumber.ToString()
                };
            }
            return ctx;
        }

        /// <summary>
        /// Rebuilds the set from its datasource. It clears images and files, reloads view settings,
        /// reads the dataset rows for this series and builds one image document per row, preferring
        /// current cache rows when the parent is cached. For non-DicomPatientData sources it loads
        /// them early, then reports the loaded documents and queues the rest for GetNextFileToLoad.
        /// Any exception marks the set Error and is rethrown wrapped; DocumentChanged is raised
        /// either way.
        /// </summary>
        public void LoadOld()
        {
            try
            {
                // State goes to Loading first, so DisplayString reports loaded versus expected
                // counts while the rows arrive.
                this.State = DocumentState.Loading;
                // Clear existing images
                lock (_images)
                {
                    _images.Clear();
                }
                // Clears both file lists and removes every image, raising the usual Remove
                // notifications.
                AllDicomFilesRemovedFromDisplaySetContentController();
                this.IsDirty = false;
                // Anything still queued from an earlier load is dropped.
                lock (_documentLoadQueue)
                {
                    _documentLoadQueue.Clear();
                }

                DelegateRequest request;

                request = new DelegateRequest(new Action(()
                    => LoadViewSettings()));
                // Each remoting request blocks this thread until it completes, and throws if it
                // ends in error.
                DoSynchronousRemotingRequest(request);

                List<DicomFileDocument> documentLoadQueue = new List<DicomFileDocument>();

                // Now, we have a fully initialized patient and series and a fully loaded patient
                // object. Retrieve the series from the remoting object.
                List<DatasetsSeriesInfo> data = null;
                request = new DelegateRequest(new Func<object>(()
                    => DocumentData.Datasource.PatientData.ReadDatasets(InstanceUID.ToString())));
                DoSynchronousRemotingRequest(request);
                // Only a completed request yields rows.
                if (request.State == Pacs.RequestProcessor.RequestState.Completed)
                {
                    // map
                    data = request.StateData as List<DatasetsSeriesInfo>;
                }
                // If we have a parent cache datasource, then set the out-of-date bits on anything
                // that is out-of-date. We have this responsibility to the application. 
                if (Parent.Cached && App.Instance.DataSources.CacheDataSource != null &&
                    App.Instance.DataSources.CacheDataSource.Status != DataSourceStatus.Unavailable)
                {
                    // With a usable cache, server rows are matched to cache rows by series UID and
                    // instance number. Only matched rows are queued.
                    List<DatasetsSeriesInfo> cacheData = null;
                    request = new DelegateRequest(new Func<object>(()
                        => App.Instance.DataSources.CacheDataSource.PatientData.ReadDatasets(InstanceUID.ToString())));
                    DoSynchronousRemotingRequest(request);
                    if (request.State == Pacs.RequestProcessor.RequestState.Completed)
                    {
                        // map datasource data
                        cacheData = request.StateData as List<DatasetsSeriesInfo>;
                    }

                    foreach (DatasetsSeriesInfo datasetRow in data)
                    {
                        DatasetsSeriesInfo[] matches
                            = (from d in cacheData where ((d.SeriesUID == datasetRow.SeriesUID && d.InstanceNumber == datasetRow.InstanceNumber)) select d).ToArray();
                        if (matches.Length > 0)
                        {
                            DatasetsSeriesInfo match = matches[0];

                            int matchedVersion = match == null ? 0 : match.Version;
                            int dataVersion = datasetRow.Version;
                            // The cache row wins when its version is at least the server's. Cache
                            // 3 against server 3 builds from the cache row with isCurrent true;
                            // cache 2 against server 3 builds from the server row with isCurrent
                            // false.
                            bool isCurrent = match == null ? false : matchedVersion >= dataVersion;

                            DicomImageDocumentViewModel dataset = new DicomImageDocumentViewModel(this,
                                isCurrent ? match : datasetRow, isCurrent);
                            documentLoadQueue.Add(dataset);
                        }
                    }
                }
                else
                {
                    foreach (DatasetsSeriesInfo datasetRow in data)
                    {
                        // Without a usable cache, every server row becomes a document.
                        DicomImageDocumentViewModel dataset = new DicomImageDocumentViewModel(this, datasetRow);
                        documentLoadQueue.Add(dataset);
                    }
                }
                Trace("LoadOld", string.Format("Document load queue count for series: {0} - {1}.",
                    documentLoadQueue.Count, this.ToString()));

                // Do an early load to speed things up a bit.
                if (!(DocumentData.Datasource.PatientData is DicomPatientData))
                {
                    // Early synchronous load on this thread. ExitEvent is checked before each
                    // document, so Dispose or Cancel stops the load between files.
                    foreach (DicomFileDocument datasetDocument in documentLoadQueue)
                    {
                        if (ExitEvent.WaitOne(0))
                        {
                            Trace("LoadOld", string.Format("Exit event set during load for series: {0}.",
                                this.ToString()));
                            break;
                        }
                        datasetDocument.Load();
                    }
                }

                // Skipped entirely once ExitEvent is set, so nothing is queued or reported after
                // cancellation.
                if (!ExitEvent.WaitOne(0))
                {
                    lock (_documentLoadQueue)
                    {
                        // Trip the state change on the loaded documents. Queue the ones that haven't been loaded.
                        foreach (DicomFileDocument df in documentLoadQueue)
                        {
                            // Documents that are already loaded will not raise another State
                            // change, so they are reported now: added through OnImageStatusChanged
                            // and counted against the study. The rest wait in the queue. Every
                            // document is then subscribed, so its later State and IsDirty changes
                            // reach OnDatasetPropertyChanged.
                            if (df.State == DocumentState.Loaded)
                            {
                                OnImageStatusChanged(df, df.State);
                                OnPropertyChanged("DisplayString");
                                UpdateLoadedStatus(df);
                            }
                            else
                            {
                                _documentLoadQueue.Enqueue(df);
                            }
                            //We need to fire the status propertychanged event
                            df.PropertyChanged += OnDatasetPropertyChanged;
                        }
                    }
                }
                documentLoadQueue.Clear();
            }
            catch (Exception e)
            {
                State = DocumentState.Error;
                // The original exception is kept as the inner exception.
                throw new ApplicationException(Strings.SeriesDocument0007, e);
            }
            finally
            {
                // Raised after both success and failure.
                OnDocumentChanged();
            }
        }

        /// <summary>
        /// Cancellation for this set goes through Cancel and CancelChildren instead.
        /// </summary>
        public override void CancelLoading()
        {
            // no op
        }

        /// <summary>
        /// Unloads at most one image at each end of loadedImages per call and returns whether the
        /// caller should call again. Range is a class, so the changes made here to Start and End
        /// persist between calls. Images shown in any visible display set, and images inside the
        /// working range, are left loaded.
        /// </summary>
        public bool UnloadImages(Range loadedImages, Predicate<ImageDocumentViewModel> isInVisibleDisplaySet)
        {
            if (IsDisposed)
            {
                return false;
            }
            Range workingRange;
            lock (_images)
            {
                // The working range and the image count are read under the same lock, so both
                // describe the same list.
                workingRange = WorkingRange;
                int count = _images.Count;
                if (loadedImages.End != count)
                {
                    loadedImages.End = count - 1;
                }

                // Skip over the images that are shown in a visible display set, from both ends.
                while (loadedImages.Start < count && isInVisibleDisplaySet(this[loadedImages.Start]))
                {
                    // Images shown in a visible display set are skipped from the front and from
                    // the back before anything is unloaded.
                    loadedImages.Start++;
                }
                while (loadedImages.End > 0 && loadedImages.End < count && isInVisibleDisplaySet(this[loadedImages.End]))
                {
                    loadedImages.End--;
                }

                // Unload the initial image in the range
                if (loadedImages.Start < workingRange.Start && loadedImages.Start < _images.Count)
                {
                    ((ImageDocumentViewModel)_images[loadedImages.Start]).Unload(true);
                }

                // Unload the last image in the range. Must not be visible. If we are, defer to another
                // request for it.
                if (loadedImages.End > workingRange.End ||
                    (!Visible && loadedImages.End >= workingRange.End))
                {
                    // The end image is unloaded when it lies past the working range, or at the
                    // range's last index when this set is not visible. The bounds check keeps End
                    // inside the list.
                    if (loadedImages.End >= 0 && loadedImages.End < _images.Count)
                    {
                        ((ImageDocumentViewModel)_images[loadedImages.End]).Unload(true);
                    }
                }
            }

            // And the range is over, so shrink
            loadedImages.Start++;
            // Both ends move inward whether or not anything was unloaded.
            loadedImages.End--;

            // There might be more, if the working range hasn't been completely covered.
            if ((loadedImages.Start >= workingRange.Start && loadedImages.End <= workingRange.End) ||
                loadedImages.Start >= loadedImages.End)
            {
                // Stops once the range lies inside the working range or has closed up.
                return false;
            }
            return true;
        }


        #region Dispose

        /// <summary>
        /// Disposal order matters. ExitEvent is set first so that documents finishing loading are
        /// no longer added. Handlers on the reference series and on the controller are detached
        /// before images are disposed. Documents set aside by cancellation are disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ExitEvent.Set();
                if (_referenceSeries != null)
                {
                    _referenceSeries.PropertyChanged -= OnReferenceSeriesPropertyChanged;
                    _referenceSeries = null;
                }

                if (_displaySetContentController == null)
                {
                    // Only sets without a controller cancel their loads here. Cancel also puts
                    // queued and in-flight documents into _documentsToDispose for the loop further
                    // down.
                    Cancel();
                }

                // The subtraction frame is outside _images, so it is disposed separately.
                if (_subtractionRefFrame != null)
                {
                    _subtractionRefFrame.Dispose();
                }

                if (_colorMapName != null)
                {
                    //Making sure this sv isn't holding the CustomToolbar button disabled.
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(false, _colorMapName);
                }

                _labelFontManager.Dispose();

                // Release event handler.
                if (_displaySetContentController != null)
                {
                    bool lockAcquired = false;
                    // The controller's file collection is polled with TryEnter, and Windows
                    // messages are pumped between attempts, so this thread keeps processing
                    // messages while another thread holds the lock. The handler is removed only
                    // while the lock is held.
                    while (!lockAcquired)
                    {
                        if (Monitor.TryEnter(_displaySetContentController.DicomFiles))
                        {
                            lockAcquired = true;
                            try
                            {
                                _displaySetContentController.DicomFiles.CollectionChanged -= OnDisplaySetContentControllerDicomFilesCollectionChanged;
                            }
                            finally
                            {
                                Monitor.Exit(_displaySetContentController.DicomFiles);
                            }
                        }
                        else
                        {
                            //HACK
                            Application.DoEvents();
                        }
                    }
                    // Clearing the controller makes IsSeries true and switches off the
                    // controller-only paths in AddImage, ApplyToAll and OnImageStatusChanged.
                    _displaySetContentController = null;

                    // Clear the _image collection so that FirstVisibleImageIdx accessor doesn't
                    // try to adjust the position of the slots while the images are being disposed.
                    _images.Clear();
                    // Clears both file lists and detaches their IsSelected handlers.
                    AllDicomFilesRemovedFromDisplaySetContentController();
                }

                if (_images != null)
                {
                    // Disposes whatever images are still listed, then the documents that
                    // CancelChildren set aside.
                    lock (_images)
                    {
                        foreach (ImageDocumentViewModel image in _images)
                        {
                            image.Dispose();
                        }
                        _images.Clear();
                    }

                    lock (_documentsToDispose)
                    {
                        // Dispose all other images that were removed (sort of making it partial)
                        foreach (DicomFileDocument df in _documentsToDispose)
                        {
                            df.Dispose();
                        }
                        _documentsToDispose.Clear();
                    }
                }
            }
            // Runs for both values of disposing, so a finalizer pass also drops the remote
            // references.
            RemoteReferences.Clear();
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Fires when the view settings like color map, colorize, and percent stretch are changed
        /// </summary>
        public event EventHandler ViewSettingsChanged;

        ////Will be used for adding, removing, and replacing
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        //Before invoking any BaseDocumentViewModel method, you must already have aquired the necessary locks!!!
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            DispatchEvent(CollectionChanged, e);
        }

        private void OnDicomFileDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes are handled; they keep SelectedDicomFiles current.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    DicomFileDocumentIsSelectedPropertyChanged(sender as DicomFileDocument);
                    break;
            }
        }
        private void OnDisplaySetContentControllerDicomFilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are removed before new ones are added, so a Replace takes the old file out
            // before the new one arrives. A Reset clears every file and image.
            if (e.OldItems != null)
            {
                foreach (DicomFileDocument dicomFile in e.OldItems)
                {
                    DicomFileRemovedFromDisplaySetContentController(dicomFile);
                }
            }

            if (e.NewItems != null)
            {
                foreach (DicomFileDocument dicomFile in e.NewItems)
                {
                    DicomFileAddedToDisplaySetContentController(dicomFile);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDicomFilesRemovedFromDisplaySetContentController();
            }
        }

        /// <summary>
        /// Parent follows the study collection: an added study becomes the parent, and any removal
        /// or reset clears it.
        /// </summary>
        private void OnImageSetContentControllerStudiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (StudyDocumentViewModel study in e.OldItems)
                {
                    StudyRemovedFromImageSetContentController(study);
                }
            }

            if (e.NewItems != null)
            {
                foreach (StudyDocumentViewModel study in e.NewItems)
                {
                    StudyAddedToImageSetContentController(study);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllStudiesRemovedFromImageSetContentController();
            }
        }

        private void OnReferenceSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":
                    // Only State is mirrored from the reference series.
                    State = (sender as DisplaySetDocumentViewModel).State;
                    break;
            }
        }

        #region ColorMap and Colorize

        public string ColorMapName
        {
            get { return _colorMapName; }

            // The previous map's toolbar button is toggled off, and the new one is toggled on when
            // the name changes. Colorize then follows: a non-null name turns colorizing on and
            // null turns it off, and each assignment reapplies COLORIZE to the images.
            set
            {
                //make sure the previous colormap isn't holding its toolbar button down
                if (_colorMapName != null)
                {
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToggleToolCheckState(_colorMapName);
                }

                //then check on the new colormap's button
                if (value != null && value != _colorMapName)
                {
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToggleToolCheckState(value);
                }

                _colorMapName = value;

                //Colorize will be set to true, but will allow the colorize button to remain unchecked
                if (_colorMapName != null)
                {
                    Colorize = true;
                }
                else
                {
                    Colorize = false;
                }
            }
        }

        public bool Colorize
        {
            // A value that was never set reads as false.
            get { return _colorize.HasValue && _colorize.Value; }

            set
            {
                // Records the choice and applies COLORIZE with the current map name to every image
                // (forceAll). This also records the operation, so images added later are colorized
                // too.
                _colorize = value;
                PerformOperationOnImages(ImageDocumentViewModel.Operation.COLORIZE, _colorMapName, true, false);
            }
        }
        #endregion

        #region SlotManager
        public ImageSlotManager SlotManagerRef
        {
            get
            {
                return _slotManager;
            }
            set
            {
                if (value != _slotManager)
                {
                    lock (_slotManagerLock)
                    {
                        _slotManager = value;
                    }
                    // Running the setter with its own value clamps the first visible index to the
                    // new slot count and raises DocumentChanged.
                    FirstVisibleImageIdx = FirstVisibleImageIdx;
                }
            }
        }
        #endregion

        public LabelFontManager LabelFontManager
        {
            get
            {
                return _labelFontManager;
            }
        }

        public override Int32 GetHashCode()
        {
            // Hashed by InstanceUID when the set has one.
            return this.InstanceUID != null ? InstanceUID.GetHashCode() : base.GetHashCode();
        }

        public bool ApplyToAll
        {
            // Key-image sets never apply operations to all images. Controller-based non-series
            // sets follow the definition's ApplyOperationsToSingleFileOnly flag, inverted. Only
            // plain series return the stored value, and the setter stores its value either way.
            get
            {
                // If this is a key images series, apply to all does not apply at all.
                if (DocumentData.IsKeyImages)
                {
                    return false;
                }

                // If this is a dataset only, do not worry about the following issue - readonly access.
                if (!IsSeries)
                {
                    return _displaySetContentController != null && !_displaySetContentController.DisplaySet.Model.ApplyOperationsToSingleFileOnly;
                }

                return _applyToAll;
            }
            set
            {
                _applyToAll = value;
            }
        }

        public bool ShouldAutoCine
        {
            get
            {
                return _shouldAutoCine;
            }
            set
            {
                _shouldAutoCine = value;
            }
        }

        public bool IsAggregate
        {
            get
            {
                return _isAggregate;
            }
            set
            {
                _isAggregate = value;
            }
        }

        public bool ForceSaveImages
        {
            set
            {
                _forceSaveImages = value;
            }
        }

        public string DisplayString
        {
            get
            {
                string displayString = null;
                // While loading, the text pairs the loaded count with NumExpectedImages, for
                // example 3 and 10 when three of ten files have arrived. Afterwards it pairs the
                // selected count with the image count. Secondary views of the current study get an
                // extra suffix.
                if (State == DocumentState.Loading)
                {
                    displayString = String.Format(Strings.SeriesDocument0008, ImageCount, NumExpectedImages);
                }
                else
                {
                    displayString = String.Format(Strings.SeriesDocument0009, SelectedImageDocuments.Count, ImageCount);
                }
                if (_isSecondaryView && IsMemberOfCurrentStudy)
                {
                    displayString += Strings.R_SeriesDocument0025;
                }
                return displayString;
            }
        }

        public bool HasCriticalFindings
        {
            get
            {
                return _hasCriticalFindings;
            }
            set
            {
                _hasCriticalFindings = value;
            }
        }

        public bool ForceNewSeries
        {
            set
            {
                _forceNewSeries = value;
            }
        }

        public int NumExpectedImages
        {
            get
            {
                // Takes the file count from the series metadata, or 0 without document data.
                // AddImage uses it for the sampling step and for the Loaded test.
                return DocumentData != null ? DocumentData.NumberOfFiles : 0;
            }
        }

        public int ImageCount
        {
            get
            {
                lock (_images)
                {
                    return _images.Count;
                }
            }
        }

        public bool HasVisibleImage
        {
            get
            {
                lock (_images)
                {
                    // Copied under the lock, then checked for any visible image.
                    return _images.Cast<ImageDocumentViewModel>().ToList().Any(image => image.Visible);
                }
            }
        }

        public int FirstVisibleImageIdx
        {
            get
            {
                return _firstVisibleImageIdx;
            }
            // Clamps the requested index. With a slot manager, no slots may be left past the end;
            // the result must then be a valid index and is never negative. For example, 20 images
            // with 4 slots turn 18 into 16, 20 images without a slot manager turn 25 into 19, and
            // no images give 0. DocumentChanged is raised even when the value is unchanged.
            set
            {
                // ImageCount takes the _images lock and releases it before _slotManagerLock is
                // entered, so the two locks are never held together here.
                int count = ImageCount;
                if (count < 1)
                    value = 0;

                lock (_slotManagerLock)
                {
                    if (_slotManager != null)
                    {
                        if (value > count - _slotManager.Slots.Length)
                            value = count - _slotManager.Slots.Length;
                        if (value < 0)
                            value = 0;
                    }

                    if (value >= count)
                        value = count - 1;
                }

                // Adjust for negative indices here. (Should only happen if count is 0)
                if (value < 0)
                {
                    value = 0;
                }

                // If anything changed, then send the notification
                if (_firstVisibleImageIdx != value)
                {
                    _firstVisibleImageIdx = value;
                }
                OnDocumentChanged();
            }
        }

        public void SelectAllImages()
        {
            IEnumerable<ImageDocumentViewModel> enumerable = null;
            lock (_images)
            {
                // Copied under the lock; selection changes run outside it.
                enumerable = _images.Cast<ImageDocumentViewModel>().ToList();
            }
            foreach (ImageDocumentViewModel imageDoc in enumerable)
            {
                imageDoc.IsSelected = true;
            }
            enumerable = null;
            OnDocumentChanged();
        }

        public void CalculateWindowLevelAllImages()
        {
            // Recalculates each image's own window/level, passing false to CalculateWindowLevel.
            foreach (ImageDocumentViewModel imageDoc in _images)
            {
                imageDoc.ImageView.CalculateWindowLevel(false);
            }
        }

        public IObservableEnumerable<DicomFileDocument> DicomFiles
        {
            get
            {
                return InternalDicomFiles;
            }
        }

        public IObservableEnumerable<DicomFileDocument> SelectedDicomFiles
        {
            get
            {
                return InternalSelectedDicomFiles;
            }
        }

        public List<ImageDocumentViewModel> SelectedImageDocuments
        {
            get
            {
                // A new list on each call, in display order, so callers may change it freely.
                List<ImageDocumentViewModel> list = new List<ImageDocumentViewModel>();
                lock (_images)
                {
                    foreach (ImageDocumentViewModel image in _images)
                    {
                        if (image.IsSelected)
                        {
                            list.Add(image);
                        }
                    }
                }
                return list;
            }
        }

        public ImageDocumentViewModel this[int idx]
        {
            get
            {
                lock (_images)
                {
                    // Indices past the end throw IndexOutOfRangeException with the index in the
                    // message. Negative indices reach ArrayList, which throws
                    // ArgumentOutOfRangeException.
                    if (idx >= _images.Count)
                    {
                        throw new IndexOutOfRangeException(String.Format(Strings.SeriesDocument0010, idx));
                    }
                    return ((ImageDocumentViewModel)_images[idx]);
                }
            }
        }

        public void SetImageWindowLevel(int window, int level, bool forceAll, bool userDidIt)
        {
            // Targets are the selected images, or all images when none are selected or forceAll is
            // set. The first target's view receives the values and is then broadcast as the
            // SET_WIN_LEVEL payload. userDidIt is recorded here and on the reference series.
            List<ImageDocumentViewModel> targetImages = SelectedImageDocuments;

            // Based upon all parameters, figure out the targets...
            if (targetImages.Count == 0 || forceAll == true)
            {
                targetImages.Clear();
                ImageDocumentViewModel[] list = GetImageList();
                if (list != null)
                {
                    foreach (ImageDocumentViewModel image in list)
                    {
                        targetImages.Add(image);
                    }
                }
            }

            // If we have targets, do the processing of the list...
            if (targetImages.Count != 0)
            {
                targetImages[0].ImageView.WindowCenter = level;
                targetImages[0].ImageView.WindowWidth = window;
                // The target list only decides whether anything happens. PerformOperationOnImages
                // picks the images again from ApplyToAll, forceAll and the selection.
                PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, targetImages[0], forceAll, false);
            }
            // Recorded even when there were no images. A true value stops AddImage's automatic
            // sampling.
            _userChangedWinLevel = userDidIt;
            if (_referenceSeries != null)
            {
                _referenceSeries._userChangedWinLevel = userDidIt;
            }
        }

        /// <summary>
        /// Builds the summary for a window/level taken from a matching adjustment: its level and
        /// window ranges, the median values that were looked up, and the adjusted result. The same
        /// text is stored on every image.
        /// </summary>
        private void AdjustWindowLevelStats(WinLevelAdjustment adjustment, int medianWidth, int medianCenter)
        {
            //window level stats will display in a pop up when ctrl + h is pressed

            StringBuilder sb = new StringBuilder();
            string str = "";
            sb.Append(string.Format("Window Level Calculation Details\r\n", new object[0]));
            sb.Append(string.Format("------------------------------------\r\n", new object[0]));
            str = "Used Adjustment Setting";
            sb.Append(string.Format("Adjustment Criteria:\r\n", new object[0]));
            sb.Append(string.Format("Level Range:  Lower {0}, Upper {1}\r\n", new object[] { adjustment.ReferenceLevelMin, adjustment.ReferenceLevelMax }));
            sb.Append(string.Format("Window Range:  Lower {0}, Upper {1}\r\n", new object[] { adjustment.ReferenceWindowMin, adjustment.ReferenceWindowMax }));
            sb.Append(string.Format("Adjustment Reference Values:  Window {0}, Level {1}\r\n", new object[] { medianWidth, medianCenter }));
            sb.Append(string.Format("New Values After Adjustment:  Window {0}, Level {1}\r\n", new object[] { adjustment.AdjustedWindow, adjustment.AdjustedLevel }));
            sb.Append(string.Format("\r\nFinal Values:  Window {0}, Level {1}", new object[] { adjustment.AdjustedWindow, adjustment.AdjustedLevel }));
            string windowLevelInfo = string.Format("Summary:\r\n-------------------\r\n\r\n{0}\r\n\r\nWindow = {1} Level = {2}\r\n\r\n\r\n\r\n{3}", new object[] { str, adjustment.AdjustedWindow, adjustment.AdjustedLevel, sb });
            foreach (ImageDocumentViewModel image in this.GetImageList())
            {
                image.ImageView.WindowLevelInfo = windowLevelInfo;
            }
        }

        /// <summary>
        /// Builds the summary for a median computed from samples: image count, sample count and
        /// spacing (the sampling step), plus the final values. The text is stored on every image.
        /// </summary>
        private void AdjustWindowLevelStats(int window, int level, int numsamples, int spacing, int numimages)
        {
            //window level stats will display in a pop up when ctrl + h is pressed

            StringBuilder sb = new StringBuilder();
            string str = "";
            sb.Append(string.Format("Window Level Calculation Details\r\n", new object[0]));
            sb.Append(string.Format("------------------------------------\r\n", new object[0]));
            str = "Used Median Calculated Value From Series Samples";
            sb.Append(string.Format("Number of Images:  {0}\r\n", new object[] { numimages }));
            sb.Append(string.Format("Number of Samples:  {0}\r\n", new object[] { numsamples }));
            sb.Append(string.Format("Spacing of Samples:  {0}\r\n", new object[] { spacing }));
            sb.Append(string.Format("\r\nFinal Values:  Window {0}, Level {1}", new object[] { window, level }));
            string windowLevelInfo = string.Format("Summary:\r\n-------------------\r\n\r\n{0}\r\n\r\nWindow = {1} Level = {2}\r\n\r\n\r\n\r\n{3}", new object[] { str, window, level, sb });
            foreach (ImageDocumentViewModel image in this.GetImageList())
            {
                image.ImageView.WindowLevelInfo = windowLevelInfo;
            }
        }


        public void SetWindowLevel(ImageDocumentViewModel imageDoc, bool forceAll, bool userDidIt)
        {
            // Same target rule as SetImageWindowLevel, but the caller's imageDoc already holds the
            // values and is broadcast unchanged as the payload.
            List<ImageDocumentViewModel> imageList = SelectedImageDocuments;

            // Based upon all parameters, figure out the targets...
            if (imageList.Count == 0 || forceAll == true)
            {
                imageList.Clear();
                ImageDocumentViewModel[] list = GetImageList();
                if (list != null)
                {
                    foreach (ImageDocumentViewModel image in list)
                    {
                        imageList.Add(image);
                    }
                }
            }

            // If we have targets, do the processing of the list...
            if (imageList.Count != 0)
            {
                PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, imageDoc, forceAll, false);
            }
            _userChangedWinLevel = userDidIt;
            if (_referenceSeries != null)
            {
                _referenceSeries._userChangedWinLevel = userDidIt;
            }
        }

        public void SetSourceRect(Rectangle rect, bool forceAll)
        {
            // Writes the rectangle to the first target's view, then broadcasts that image as the
            // SET_SOURCE_RECT payload.
            List<ImageDocumentViewModel> imageList = SelectedImageDocuments;

            // Based upon all parameters, figure out the targets...
            if (imageList.Count == 0 || forceAll == true)
            {
                imageList.Clear();
                ImageDocumentViewModel[] list = GetImageList();
                if (list != null)
                {
                    foreach (ImageDocumentViewModel image in list)
                    {
                        imageList.Add(image);
                    }
                }
            }

            // If we have targets, do the processing of the list...
            if (imageList.Count != 0)
            {
                imageList[0].ImageView.SourceRect = rect;
                PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_SOURCE_RECT, imageList[0], forceAll, false);
            }
        }

        public void SetSourceRect(ImageDocumentViewModel imageDoc, bool forceAll)
        {
            // Broadcasts the given image's current source rectangle without writing one first.
            List<ImageDocumentViewModel> imageList = SelectedImageDocuments;

            // Based upon all parameters, figure out the targets...
            if (imageList.Count == 0 || forceAll == true)
            {
                imageList.Clear();
                ImageDocumentViewModel[] list = GetImageList();
                if (list != null)
                {
                    foreach (ImageDocumentViewModel image in list)
                    {
                        imageList.Add(image);
                    }
                }
            }

            // If we have targets, do the processing of the list...
            if (imageList.Count != 0)
            {
                PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_SOURCE_RECT, imageDoc, forceAll, false);
            }
        }

        /// <summary>
        /// HasViewSettings, Window and Level expose what LoadViewSettings read. Window and Level
        /// stay 0 when nothing was found.
        /// </summary>
        public bool HasViewSettings
        {
            get
            {
                return _hasViewSettings;
            }
        }

        public int Window
        {
            get
            {
                return _window;
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
        }

        public ImageDocumentViewModel SubtractionReferenceFrame
        {
            get
            {
                return _subtractionRefFrame;
            }
            set
            {
                // Only the first non-null assignment takes effect: the frame leaves _images and
                // the file lists and stops taking view settings from this set. Null and later
                // assignments are ignored; ReinsertSubtractionReferenceFrame is the only way to
                // undo this.
                if (_subtractionRefFrame == null && value != null)
                {
                    _subtractionRefFrame = value;
                    lock (_images)
                    {
                        _images.Remove(_subtractionRefFrame);
                    }
                    // Also runs RemoveImages, which recomputes the orientation flags and raises
                    // the removal notifications.
                    DicomFileRemovedFromDisplaySetContentController(_subtractionRefFrame);
                    _subtractionRefFrame.ImageViewSettingsProvider = null;
                }
            }
        }

        public void ReinsertSubtractionReferenceFrame()
        {
            if (_subtractionRefFrame != null)
            {
                lock (_images)
                {
                    // Inserted at the front and then sorted with the current comparer, so it lands
                    // where the ordering puts it. The file lists get it back, and the field is
                    // cleared so that a new frame can be set.
                    _images.Insert(0, _subtractionRefFrame);
                    _images.Sort(_imageComparer);
                }
                DicomFileAddedToDisplaySetContentController(_subtractionRefFrame);
                _subtractionRefFrame = null;
            }
        }

        public bool PerformOperationOnImages(ImageDocumentViewModel.Operation op, object data, bool forceAll, bool onlySelected)
        {
            // Applies an operation either to the selected images or to all images, and returns
            // whether any image received it. The operation is recorded for later images only when
            // it reached every image. Example: with ApplyToAll and forceAll both false and 3 of 10
            // images selected, it reaches 3 images and is not recorded; with forceAll set it
            // reaches all 10 and is recorded.
            List<ImageDocumentViewModel> imageList = new List<ImageDocumentViewModel>();

            // If we are not forceAll, and not applyToAll, then we apply to only the selected
            // images. Or onlySelected is specified.
            if ((ApplyToAll == false && forceAll == false) || onlySelected == true)
            {
                List<ImageDocumentViewModel> selectedImages = SelectedImageDocuments;
                // When every image is selected, the selection path counts as all images, so the
                // operation is recorded as well. With no images, 0 equals 0 and it is recorded
                // too.
                if (selectedImages.Count == ImageCount)
                {
                    _operationList.Add(new ImageOperation(op, data));
                }
                imageList = selectedImages;
            }
            else
            {
                ImageDocumentViewModel[] tmp = GetImageList();
                // Recorded even when no image is loaded yet, so images that arrive later still get
                // it.
                _operationList.Add(new ImageOperation(op, data));
                // We may not have any images loaded.
                if (tmp != null)
                {
                    foreach (ImageDocumentViewModel image in tmp)
                    {
                        imageList.Add(image);
                    }
                }
            }

            foreach (ImageDocumentViewModel image in imageList)
            {
                image.PerformOperation(op, data);
            }

            return imageList.Count > 0;
        }

        public void RemoveImages(IEnumerable<ImageDocumentViewModel> imagesToRemove)
        {
            // Each image leaves the file lists, _images and its settings provider, and a Remove
            // notification is raised for it. The orientation and multi-plane flags are then
            // recomputed from the images that remain, the first visible index is clamped again and
            // DocumentChanged fires.
            foreach (ImageDocumentViewModel image in imagesToRemove)
            {
                AcquireLock(InternalDicomFiles);
                try
                {
                    // DicomFileRemovedFromDisplaySetContentController calls back into RemoveImages
                    // for the same image, but by then the file is gone from the list, so the
                    // recursion is only one level deep.
                    if (InternalDicomFiles.Contains(image))
                    {
                        DicomFileRemovedFromDisplaySetContentController(image);
                    }
                }
                finally
                {
                    ReleaseLock(InternalDicomFiles);
                }

                lock (_images)
                {
                    _images.Remove(image);
                }
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, image));

                image.ImageViewSettingsProvider = null;
            }
            // Reset before the rescan, which can only turn it back on.
            _hasImagesFromMultiplePlanes = false;

            int newCount = 0;
            ImageDocumentViewModel imageDoc = null;
            lock (_images)
            {
                // Recalculates all of the series attributes.
                newCount = _images.Count;
                if (newCount > 0)
                {
                    imageDoc = (ImageDocumentViewModel)_images[0];
                }
            }
            if (newCount > 0)
            {
                _hasImagesWithOrientation = (imageDoc.ImageView.DicomImage.OrientationX != null);
            }

            if (newCount > 1)
            {
                IDicomImageView view = imageDoc.ImageView;
                for (int i = 1; i < newCount; i++)
                {
                    // Each image is compared with the first image's closest plane. The loop stops
                    // as soon as both flags are true, because neither can turn off again.
                    _hasImagesFromMultiplePlanes = _hasImagesFromMultiplePlanes ||
                        (view.DicomImage.ClosestPlane != this[i].ImageView.DicomImage.ClosestPlane);
                    _hasImagesWithOrientation = _hasImagesWithOrientation ||
                        (this[i].ImageView.DicomImage.OrientationX != null);

                    // Don't process more than we need to.
                    if (_hasImagesWithOrientation == true && _hasImagesFromMultiplePlanes == true)
                    {
                        break;
                    }
                }
            }

            // Clamps the first visible index again against the smaller list.
            FirstVisibleImageIdx = FirstVisibleImageIdx;
            OnDocumentChanged();
        }

        public void RemoveAllImages()
        {
            // Plain series keep their images; only controller-based non-series sets may be
            // emptied.
            if (IsSeries)
            {
                throw new InvalidOperationException("Method only valid on displaysets created from hanging-protocol definitions.");
            }

            lock (_images)
            {
                _images.Clear();
            }
            AllDicomFilesRemovedFromDisplaySetContentController();
        }

        public void SortImages(ImageDocumentViewModel.Comparer comparer)
        {
            lock (_images)
            {
                _images.Sort(comparer);
            }
            // Later AddImage insertions and the reinsertion of the subtraction frame use the new
            // comparer.
            _imageComparer = comparer;
            OnDocumentChanged();
        }

        public int FindImage(ImageDocumentViewModel imageDoc)
        {
            int index = -1;

            // Matches by SOP Instance UID, ignoring case, and skips entries without a view or
            // image. Returns -1 when imageDoc is null or nothing matches.
            if (imageDoc != null)
            {
                lock (_images)
                {
                    for (int i = 0; i < _images.Count; i++)
                    {
                        ImageDocumentViewModel tmpDoc = _images[i] as ImageDocumentViewModel;
                        if ((tmpDoc != null) &&
                            (imageDoc.ImageView != null) &&
                            (imageDoc.ImageView.DicomImage != null) &&
                            (tmpDoc.ImageView != null) &&
                            (tmpDoc.ImageView.DicomImage != null))
                        {
                            if (String.Compare(
                                (string)imageDoc.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID,
                                (string)tmpDoc.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID,
                                true) == 0)
                            {
                                index = i;
                                break;
                            }
                        }
                    }
                }
            }
            return index;
        }

        public void MoveImage(int sourceIdx, int targetIdx)
        {
            // This method is accessed via the thumbnail viewer for key images series.
            if (--sourceIdx != --targetIdx)
            {
                // The indices are one-based and converted before use, so MoveImage(3, 1) moves the
                // image at index 2 to index 0. Afterwards the images are renumbered in list order,
                // and a key-images set is flagged to get a new series on its next save.
                lock (_images)
                {
                    ImageDocumentViewModel tmp;

                    tmp = (ImageDocumentViewModel)_images[sourceIdx];
                    _images.RemoveAt(sourceIdx);
                    _images.Insert(targetIdx, tmp);
                }
                RenumberImages();
                OnDocumentChanged();
                if (DocumentData.IsKeyImages)
                {
                    ForceNewSeries = true;
                }
            }
        }

        public bool AddImage(ImageDocumentViewModel imageDoc)
        {
            // Adds the image without scrolling to it.
            return AddImage(imageDoc, false, true);
        }

        public bool AddImage(ImageDocumentViewModel imageDoc, bool scrollToImage, bool allowRenumber)
        {
            // Adds a loaded or failed image at its sorted position. A successfully loaded image
            // first joins window/level sampling, takes the first image's source rectangle, gets
            // the recorded operations replayed and updates the plane flags. In sets with a
            // reference series it also drives cine and mask subtraction. Returns true when the
            // image was added as a normal image, and false when it is invalid, already listed, or
            // taken as the subtraction mask.
            bool rc = false;
            // Set when the mask frame's zero-based index equals the frame count. It lets the State
            // update run even though rc is false.
            bool imageCountChanged = false;
            // An error from replaying operations is held and logged after the image is in place,
            // so it does not stop the add.
            Exception applyPreviousOperationsException = null;

            // Creates the sample lists on the first call only.
            _WinLevelTrackingData.InitializeOnFirstPass();

            // If for some reason, the image is already loaded, then just return early.
            if (IsDocumentValid(imageDoc))
            {
                // An image already in _images is left alone and rc stays false.
                bool imageExists = false;
                lock (_images)
                {
                    imageExists = _images.Contains(imageDoc);
                }
                if (imageExists == false)
                {
                    // Add the image to the collection. First, check to see if the image was
                    // successfully loaded. If so, then get the windows/center. (If we are doing
                    // the aggregated key series creation, then we don't want to calculate our
                    // window/level from the starting state.
                    if (imageDoc.LoadException == null)
                    {
                        // Only images without a load error get view setup. Failed images are still
                        // inserted below, without it.
                        imageDoc.ImageViewSettingsProvider = this;
                        // Image count before this image is added; it drives the sampling step and
                        // the last-image tests.
                        int numImages = _images.Count;

                        // first, manually override this value.. we already know its true
                        var autoWinLevelParams = App.Instance.Preferences.WinLevel.AutoWinLevelParams.LookupParamsByModality(DocumentData.Modality) ?? new AutoWinLevelParams.Params();
                        // Per-image calculation keeps each image's own values, so operations stop
                        // applying to all images.
                        if (autoWinLevelParams.CalculateEachImage)
                        {
                            ApplyToAll = false;
                        }

                        // Sampling runs until the user sets window/level, and only while no
                        // subtraction mask is active.
                        if (_userChangedWinLevel == false && SubtractionReferenceFrame == null)
                        {
                            // We do this early, because we want to batch the numbers.
                            int step = NumExpectedImages / NumSamples;
                            // Fewer than 11 expected images give a step of 0, which is raised to 1
                            // so that every image is sampled.
                            if (step == 0)
                            {
                                step = 1;
                            }

                            if (numImages == 0)
                            {
                                // The first image resets the value type, so the result of an
                                // earlier load does not carry over.
                                _WinLevelTrackingData.WindowLevelValueType = DicomImageView.WindowLevelValueType.Unknown;
                            }

                            // Needs a controller, or the explicit opt-in for sets without one.
                            if (_displaySetContentController != null || _shouldSetWindowLevelWithoutController)
                            {
                                bool hitStep = (numImages == 0 || numImages % step == 0);
                                // An image is sampled when it falls on a step or is the first
                                // image, when every image is calculated, or, through
                                // hasWindowLevelValues, when an earlier image reported DICOM
                                // window/level values.
                                bool checkThis = autoWinLevelParams.CalculateEachImage || hitStep;

                                // Key-image sets never sample; their images take the last tracked
                                // values in the else branch.
                                bool nonKeyImages = (DocumentData.IsKeyImages == false);
                                bool hasWindowLevelValues = (_WinLevelTrackingData.WindowLevelValueType == DicomImageView.WindowLevelValueType.WindowLevel);

                            /*
                                Sample every step-th image of the series, collect the calculated
                                window level values, and set the window level to the median of those values.
                            */
                                if (nonKeyImages && (hasWindowLevelValues || checkThis))
                                {
                                    try
                                    {
                                        // CalculateWindowLevel returns the kind of values it used.
                                        // The resulting center, width and summary are kept as the
                                        // last sample for the images that are not sampled.
                                        _WinLevelTrackingData.WindowLevelValueType = imageDoc.ImageView.CalculateWindowLevel(!autoWinLevelParams.CalculateEachImage);
                                        _WinLevelTrackingData._lastWindowCenter = imageDoc.ImageView.WindowCenter;
                                        _WinLevelTrackingData._lastWindowWidth = imageDoc.ImageView.WindowWidth;
                                        _WinLevelTrackingData._lastWindowLevelInfo = imageDoc.ImageView.WindowLevelInfo;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Failures are logged as warnings, and loading continues
                                        // with whatever was tracked before.
                                        OnLogRequest(new LogRequestEventArgs(string.Format("Error while processing auto window level: {0}.", ex.Message), LogLevel.Warning, ex));
                                    }

                                    if (!autoWinLevelParams.CalculateEachImage)
                                    {
                                        // Only sampling mode collects values, and a null width or
                                        // center leaves the sample out.
                                        if (_WinLevelTrackingData._lastWindowCenter != null && _WinLevelTrackingData._lastWindowWidth != null)
                                        {
                                            _WinLevelTrackingData._widths.Add((int)_WinLevelTrackingData._lastWindowWidth);
                                            _WinLevelTrackingData._centers.Add((int)_WinLevelTrackingData._lastWindowCenter);

                                            // The median is applied once, and only when the values
                                            // were calculated rather than read from DICOM
                                            // window/level tags. It triggers on the last expected
                                            // image or on the eleventh sample. With 110 expected
                                            // images and a step of 10, the samples are images 0,
                                            // 10, ..., 100, and image 100 finalizes.
                                            if (_WinLevelTrackingData.FinalizedWindowLevel == false && _WinLevelTrackingData.WindowLevelValueType != DicomImageView.WindowLevelValueType.WindowLevel)
                                            {
                                                if (numImages == NumExpectedImages - 1 || _WinLevelTrackingData._widths.Count == NumSamples)
                                                {
                                                    _WinLevelTrackingData.FinalizedWindowLevel = true;

                                                    int width = _WinLevelTrackingData.WidthMedian();
                                                    int center = _WinLevelTrackingData.CenterMedian();
                                                    // just to know to print out the stats
                                                    int adjustedWidth = width;
                                                    // These start as the medians and are replaced only
                                                    // by a matching adjustment.
                                                    int adjustedCenter = center;

                                                    bool didAdjustValues = false;
                                                    {
                                                        // if there is an adjustment that matches the median wl, then use its window level instead
                                                        WinLevelAdjustments adjustments = App.Instance.Preferences.WinLevel.WinLevelAdjustments;

                                                        if (adjustments != null)
                                                        {
                                                            // An adjustment for this modality that is close to
                                                            // the median replaces it with the adjustment's own
                                                            // window and level, and the summary records the
                                                            // match.
                                                            WinLevelAdjustment match = adjustments.FindClosestAdjustment(DocumentData.Modality, width, center);

                                                            if (match != null)
                                                            {
                                                                /* we have a match! */
                                                                didAdjustValues = true;
                                                                adjustedWidth = match.AdjustedWindow;
                                                                adjustedCenter = match.AdjustedLevel;

                                                                AdjustWindowLevelStats(match, width, center);
                                                            }
                                                        }
                                                    }

                                                    //just to print out the stats
                                                    if (!didAdjustValues)
                                                    {
                                                        AdjustWindowLevelStats(adjustedWidth, adjustedCenter, NumSamples, step, NumExpectedImages);
                                                    }

                                                    // The final values go to this image directly and to
                                                    // every image through SetImageWindowLevel with
                                                    // forceAll, which also records the operation for
                                                    // later images. userDidIt is false, so the set stays
                                                    // under automatic control.
                                                    imageDoc.PerformOperation(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, new WindowLevelInfo { Window = adjustedWidth, Level = adjustedCenter });
                                                    SetImageWindowLevel(adjustedWidth, adjustedCenter, true, false);
                                                    
                                                }
                                            }
                                        }

                                        // Example: 8 expected images whose sampled centers take 7
                                        // distinct values give 7/8 = 0.875, above 0.75, so a DX,
                                        // CR or MG set switches to per-image window/level.
                                        if (numImages >= NumExpectedImages - 1)
                                        {
                                            //if we are on the last image, and it has reliable window values, and unique values are more than 75%...
                                            if (NumExpectedImages > 1 && _WinLevelTrackingData.WindowLevelValueType == DicomImageView.WindowLevelValueType.WindowLevel &&
                                                (0.75f < (float)_WinLevelTrackingData.UniqueCenters() / NumExpectedImages ||
                                                 0.75f < (float)_WinLevelTrackingData.UniqueWidths() / NumExpectedImages) &&
                                                (DocumentData.Modality == "DX" || DocumentData.Modality == "CR" || DocumentData.Modality == "MG"))
                                            {
                                                ApplyToAll = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Images that are not sampled, including every image of a
                                    // key-image set, copy the last sampled center, width and
                                    // summary and save them as their reference values.
                                    if (_WinLevelTrackingData._lastWindowCenter != null)
                                    {
                                        imageDoc.ImageView.WindowCenter = (int)_WinLevelTrackingData._lastWindowCenter;
                                    }
                                    if (_WinLevelTrackingData._lastWindowWidth != null)
                                    {
                                        imageDoc.ImageView.WindowWidth = (int)_WinLevelTrackingData._lastWindowWidth;
                                    }
                                    imageDoc.ImageView.SaveReferenceWindowLevelValues();
                                    imageDoc.ImageView.WindowLevelInfo = _WinLevelTrackingData._lastWindowLevelInfo;
                                }
                            }
                        }

                        // Runs only when at least one image is already listed and this image is
                        // Loaded.
                        if (_images.Count > 0 && imageDoc.State == DocumentState.Loaded)
                        {
                            //pulling the first image to get the source rect, because the reference could have been removed.
                            IDicomImageView referenceView = null;
                            lock (_images)
                            {
                                referenceView = ((ImageDocumentViewModel)_images[0]).ImageView;
                            }
                            //carry over the source rect so zooming in and out will carry over correctly
                            if (!DocumentData.IsKeyImages)
                            {
                                // The source rectangle is carried over only when the first image
                                // is zoomed, that is, when its rectangle size differs from the
                                // image size. Key-image sets keep each image's own rectangle.
                                if (referenceView.SourceRect.Width != referenceView.DicomImage.Width ||
                                    referenceView.SourceRect.Height != referenceView.DicomImage.Height)
                                {
                                    imageDoc.ImageView.SourceRect = referenceView.SourceRect;
                                }
                            }

                            try
                            {
                                //carry over image filters from the first image.
                                ApplyPreviousOperations(imageDoc);
                            }
                            catch (Exception ex)
                            {
                                // cross localization can throw here if the planar values do not match between display sets with different orientations
                                // it is better to do this due to any loading errors that can occur from finding a nonexistant image plane
                                // just carry on as usual
                                applyPreviousOperationsException = ex;
                            }

                            // Comparing planes needs orientation on the first image; the flag can
                            // only turn on here.
                            if (referenceView.DicomImage.OrientationX != null)
                            {
                                _hasImagesFromMultiplePlanes = _hasImagesFromMultiplePlanes ||
                                    (referenceView.DicomImage.ClosestPlane != imageDoc.ImageView.DicomImage.ClosestPlane);
                            }
                        }
                        _hasImagesWithOrientation = _hasImagesWithOrientation ||
                            (imageDoc.ImageView.DicomImage.OrientationX != null);
                    }

                    rc = true;
                    // Definitions with sorting operations place the image at its index in the
                    // controller's file list, or at 0 when it is not found there. Otherwise the
                    // comparer decides the position.
                    if (_displaySetContentController != null && _displaySetContentController.DisplaySet.Model.SortingOperationsSequence.Count > 0)
                    {
                        int tempIndex = 0;

                        for (int i = 0; i < _displaySetContentController.DicomFiles.Count(); i++)
                        {
                            if (_displaySetContentController.DicomFiles.ElementAt(i) == imageDoc)
                            {
                                tempIndex = i;
                                break;
                            }
                        }

                        _images.Insert(tempIndex, imageDoc);
                    }
                    else
                    {
                        // Now, just insert it under the current sorting methodology. This will
                        // insert it at the highest point in the list that is not its equal.
                        int pos = _images.Count - 1;
                        // Walks back from the end to the last image that sorts strictly before the
                        // new one and inserts after it, so the new image goes ahead of equal ones.
                        // Example: instance numbers 1, 2, 2, 3 and a new 2 stop at the 1 and
                        // insert at index 1. An empty list ends with pos -1 and the image is
                        // appended.
                        for (; pos >= 0; pos--)
                        {
                            ImageDocumentViewModel cur = null;
                            lock (_images)
                            {
                                cur = (ImageDocumentViewModel)_images[pos];
                            }
                            if (_imageComparer.Compare(cur, imageDoc) < 0)
                            {
                                break;
                            }
                        }
                        lock (_images)
                        {
                            if (pos >= _images.Count - 1)
                            {
                                _images.Add(imageDoc);
                            }
                            else
                            {
                                _images.Insert(pos + 1, imageDoc);
                            }
                        }
                    }

                    // Update the number of images that have been loaded.
                    int numFrames = 1;
                    // Frame, cine and subtraction handling applies only to successfully loaded
                    // images in sets that mirror a reference series.
                    if (imageDoc.LoadException == null && _referenceSeries != null)
                    {
                        // numFrames stays 1 when the tag is absent.
                        imageDoc.ImageView.DicomImage.GetInteger(DicomTags.NumberOfFrames, ref numFrames);
                        // Trigger startup of cinesync for a representative frame.
                        if ((imageDoc.ImageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 1 && imageDoc.FrameNumber == 0) ||
                            ((numFrames > 1 && imageDoc.DocumentData.InstanceNumber == 1)))
                        {
                            // The representative image, either frame 0 of a multi-frame image or
                            // instance 1 of a real-time sequence, turns auto-cine on when it has a
                            // positive frame rate.
                            _shouldAutoCine = imageDoc.ImageView.DicomImage.FramesPerSecond > 0;
                        }

                        // Synchronize the subtraction to the real times...
                        if ((numFrames > 1 || imageDoc.ImageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 0))
                        {
                            // Mask subtraction automation.
                            int t1 = -1;
                            // -1 for all three means no automatic subtraction. They are filled in
                            // only when the preference, the mask sequence and the image all allow
                            // it.
                            int t2 = -1;
                            int maskFrameNumber = -1;

                            MaskModuleIOD maskModule = new MaskModuleIOD(imageDoc.ImageView.DicomImage.Model.DicomFile.DataSet);
                            if (App.Instance.Preferences.General.AutoSubtract && maskModule.HasMaskSubtractionSequence &&
                                imageDoc.ImageView.DicomImage.ShouldSubtractAutomatically)
                            {
                                // Retrieve the upper and lower frame bounds for the subtraction reference frame
                                maskFrameNumber = imageDoc.ImageView.DicomImage.MaskFrameNumber;
                                imageDoc.ImageView.DicomImage.GetApplicableFrameRange(ref t1, ref t2);
                            }

                            if (numFrames > 1)
                            {
                                // Zero-based frame taken from the instance number, so instance 1
                                // is frame 0.
                                int curFrame = imageDoc.DocumentData.InstanceNumber - 1;
                                // This handles the subtraction of 1-of-N cases from real time sequences, where the
                                // N starts in the middle of the sequence.
                                if (curFrame == maskFrameNumber)
                                {
                                    // This image is the mask. It becomes the subtraction frame,
                                    // which takes it out of _images again, and every listed frame
                                    // inside t1..t2 is subtracted against it. Example: mask frame
                                    // 0 with range 1..9 subtracts whichever of frames 1 to 9 are
                                    // already present; frames arriving later are handled in the
                                    // next branch.
                                    SubtractionReferenceFrame = imageDoc;
                                    // Iterate through the series and subtract...
                                    IEnumerable<ImageDocumentViewModel> enumerable = null;
                                    lock (_images)
                                    {
                                        enumerable = _images.Cast<ImageDocumentViewModel>().ToList();
                                    }
                                    foreach (ImageDocumentViewModel image in enumerable)
                                    {
                                        int frame = numFrames > 1 ? image.DocumentData.InstanceNumber - 1 : image.FrameNumber;
                                        if (frame >= t1 && frame <= t2 && !image.Equals(imageDoc))
                                        {
                                            image.ImageView.Subtract(imageDoc.ImageView);
                                        }
                                    }

                                    // The mask is not reported as an added image.
                                    rc = false;
                                    imageCountChanged = curFrame == numFrames;
                                }
                                else if (SubtractionReferenceFrame != null && curFrame >= t1 && curFrame <= t2)
                                {
                                    // Frames arriving after the mask are subtracted on arrival
                                    // when they fall inside the applicable range.
                                    imageDoc.ImageView.Subtract(SubtractionReferenceFrame.ImageView);
                                }

                                //Has user changed the window level?
                                //Is there a subtraction reference frame?
                                //Is there an image in the series?
                                //Have we loaded the SubtractionReferenceFrame? If we are the SubtractionReferenceFrame this should fail.
                                //                Make sure we aren't still trying to find the SubtractionReferenceFrame
                                //                If we haven't found it yet, we are still trying to calculate the Window/Level for the series.
                                if (!_userChangedWinLevel && SubtractionReferenceFrame != null && _images.Count > 0 && curFrame > maskFrameNumber && _needToCalculateWLAfterAutoSubtraction == true)
                                {
                                    // Once per set, after the mask is known and a later frame
                                    // arrives, the last listed image gets fixed window values.
                                    // They are pushed to all images as a user change, which also
                                    // ends automatic sampling.
                                    _needToCalculateWLAfterAutoSubtraction = false;
                                    //              Find the last added image, and set its window level to one that minimizes the range of the series.
                                    ImageDocumentViewModel lastImage = null;
                                    lock (_images)
                                    {
                                        lastImage = this[_images.Count - 1];
                                    }
                                    lastImage.ImageView.WindowCenter = 1;
                                    lastImage.ImageView.WindowWidth = 143;
                                    SetImageWindowLevel(lastImage.ImageView.WindowWidth, lastImage.ImageView.WindowCenter, true, true);
                                }
                            }
                            else if (maskFrameNumber >= 0 && imageDoc is DicomImageDocumentViewModel)//Checks for a unique case in where we have a multiframe, and have done Colorize/auto subtraction before we finish calculating the window level. This should change it.
                            {
                                // We do this without regard to the preferences since it is the first entry
                                // and not procedural.
                                DicomImageDocumentViewModel imageDoc2 = imageDoc as DicomImageDocumentViewModel;

                                // Single multi-frame document: show the mask frame and subtract it
                                // across the frames. While the one-shot flag is still set, the
                                // representative view then gets fixed window values.
                                imageDoc2.SetFrame(maskFrameNumber);
                                imageDoc2.SubtractMultiFrame(false);

                                //Has user changed the window level?
                                //Is there a subtraction reference frame?
                                //Is there an image in the series?
                                //Have we loaded the SubtractionReferenceFrame? If we are the SubtractionReferenceFrame this should fail.
                                //                Make sure we aren't still trying to find the SubtractionReferenceFrame
                                //                If we haven't found it yet, we are still trying to calculate the Window/Level for the series.
                                if (imageDoc2.NumFrames > 0 && _needToCalculateWLAfterAutoSubtraction)
                                {
                                    IDicomImageView curView = imageDoc2.RepresentativeView;
                                    imageDoc2.SetFrame(curView.FrameNumber);
                                    curView.WindowCenter = 1;
                                    curView.WindowWidth = 143;
                                    imageDoc2.PerformOperation(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, curView);
                                }
                            }
                        }
                        // Raised for every loaded image in a set with a reference series.
                        OnDocumentChanged();
                    }
                }

                if (scrollToImage)
                {
                    int index = -1;
                    lock (_images)
                    {
                        index = _images.IndexOf(imageDoc);
                    }
                    // Scrolling goes through the clamping setter, so an image near the end still
                    // fills the slots.
                    FirstVisibleImageIdx = index;
                }

                if (applyPreviousOperationsException != null)
                {
                    // Logged only once the image is in place.
                    OnLogRequest(new LogRequestEventArgs(String.Format(Strings.ApplyPreviousOperationsError, applyPreviousOperationsException.Message), LogLevel.Warning, applyPreviousOperationsException));
                }

                // Notify that the we completed loading. What is important here is that the
                // rc value is true (a dataset document finished loading.) We really only want
                // to signal this if the image number has changed.
                if (rc == true)
                {
                    AcquireLock(InternalDicomFiles);
                    try
                    {
                        // Images added through AddImage directly also appear in the file lists.
                        // DicomFileAddedToDisplaySetContentController calls back into AddImage,
                        // which finds the image already listed and returns false, so nothing is
                        // added twice.
                        if (!InternalDicomFiles.Contains(imageDoc))
                        {
                            DicomFileAddedToDisplaySetContentController(imageDoc);
                        }
                    }
                    finally
                    {
                        ReleaseLock(InternalDicomFiles);
                    }
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, imageDoc));
                }

                if (rc == true || imageCountChanged == true)
                {
                    // The set becomes Loaded once the image count reaches the expected file count,
                    // for example with the tenth image of 10. Before that, only a set that is not
                    // Loading and already has images becomes Loaded.
                    if (ImageCount >= DocumentData.NumberOfFiles)
                    {
                        State = DocumentState.Loaded;
                    }
                    else
                    {
                        if (State != DocumentState.Loading && ImageCount > 0)
                        {
                            State = DocumentState.Loaded;
                        }
                    }
                }
            }
            return rc;
        }

        public bool ContainsImage(ImageDocumentViewModel image)
        {
            // A disposed set reports no images.
            if (IsDisposed)
            {
                return false;
            }
            lock (_images)
            {
                return _images.Contains(image);
            }
        }

        private bool IsDocumentValid(ImageDocumentViewModel doc)
        {
            // Only a missing required DICOM element, thrown directly or as the inner exception,
            // makes a document invalid. Other load errors pass, and the image is added without
            // view setup.
            bool isValid = true;
            string errormsg = "";

            if (doc.LoadException != null)
            {
                if (doc.LoadException is MissingRequiredDicomElementException ||
                    doc.LoadException.InnerException is MissingRequiredDicomElementException)
                {
                    isValid = false;

                    MissingRequiredDicomElementException mreex = doc.LoadException as MissingRequiredDicomElementException;
                    if (mreex == null)
                    {
                        mreex = doc.LoadException.InnerException as MissingRequiredDicomElementException;
                    }

                    // The warning names the offending element and goes to the parent study's
                    // datasource log. Without a parent nothing is logged, but the document is
                    // still rejected.
                    errormsg = String.Format(Strings.RequiredDicomElementMissing,
                        ((DicomDataset.Tag)((InvalidDicomImageException)mreex).OffendingElement).ToString());

                    if (Parent != null)
                    {
                        Parent.Model.DocumentData.Datasource.Logging.Warning(
                                String.Format(Strings.UnableToDisplayDataset, errormsg), doc.LoadException,
                                doc.GetContext());
                    }
                }
            }
            return isValid;
        }

        public ImageDocumentViewModel[] GetImageList()
        {
            ImageDocumentViewModel[] images = null;
            lock (_images)
            {
                // Array copy taken under the lock, so callers can iterate it while the list
                // changes.
                images = (ImageDocumentViewModel[])_images.ToArray(typeof(ImageDocumentViewModel));
            }
            return images;
        }

        public void SetSyncWithSeries(DisplaySetDocumentViewModel otherSeries)
        {
            // Nothing happens when either set is empty, when the other set is this one, or when it
            // is a key-image or aggregate set.
            if (ImageCount == 0 || otherSeries == null ||
                otherSeries.ImageCount == 0 || otherSeries == this ||
                otherSeries.DocumentData.IsKeyImages || otherSeries.IsAggregate)
            {
                return;
            }

            // Pairs the first visible image of each set and lets the parent study record the sync.
            ImageDicomFileDocumentViewModel viewDescriptor = this[FirstVisibleImageIdx].ImageView.DicomImage;
            ImageDicomFileDocumentViewModel refDescriptor = otherSeries[otherSeries.FirstVisibleImageIdx].ImageView.DicomImage;
            Parent.SetSync(viewDescriptor, refDescriptor);
        }

        public int SyncWithImage(ImageDocumentViewModel refDoc, Vector3D refPoint, bool crossLocalizing)
        {
            // Returns the index in _images of the slice that best matches the reference image, or
            // -1 when there is none. Without refPoint the match is by slice location after
            // applying the study's frame-of-reference offset. With refPoint it is the image whose
            // plane lies nearest that point.
            int sliceNum = -1;

            // Needs images with orientation, and refuses key-image and aggregate sets.
            if (ImageCount == 0 || !_hasImagesWithOrientation ||
                DocumentData.IsKeyImages || IsAggregate)
            {
                return sliceNum;
            }

            // Failed precondition for cross localization (i.e. sv cannot be reference image)
            // if you are reference sv, dont localize
            // that other displaysets need to localize, give them an sv reference
            if (refDoc.Parent != null && refDoc.Parent.DocumentData.SeriesInstanceUID == DocumentData.SeriesInstanceUID)
                return sliceNum;

            if (refPoint == null)
            {
                // Large starting value so that the first candidate always wins.
                float minSliceDiff = 10000000F;
                float sliceOffset = 0;
                StudyDocumentViewModel model = Parent;
                if (model == null)
                {
                    return sliceNum;
                }
                sliceOffset = model.GetSliceLocOffset(this[0].ImageView.DicomImage.FrameOfReferenceUID,
                    refDoc.ImageView.DicomImage);
                // An offset of 0 is accepted only when both images share a frame of reference;
                // otherwise there is no known relation and -1 is returned.
                if (sliceOffset == 0 && this[0].ImageView.DicomImage.FrameOfReferenceUID
                    != refDoc.ImageView.DicomImage.FrameOfReferenceUID)
                {
                    return sliceNum;
                }
                // Reference slice location expressed in this set's frame of reference.
                float refSliceLoc = refDoc.ImageView.DicomImage.SliceLocation + sliceOffset;


                // Check the locally saved arrays first - they will be a high speed
                // match for pretty much any redisplay / edit.
                if (_viewCounter > 0 || refDoc.Parent._viewCounter > 0)
                {
                    // A secondary view and the set it was copied from hold the same images, so
                    // matching instance numbers gives an exact result without a location search.
                    if ((_originalUID == (string)refDoc.Parent.InstanceUID ||
                        (string)InstanceUID == refDoc.Parent._originalUID))
                    {
                        for (sliceNum = 0; sliceNum < _images.Count; sliceNum++)
                        {
                            if (this[sliceNum].DocumentData.InstanceNumber == refDoc.DocumentData.InstanceNumber)
                            {
                                return sliceNum;
                            }
                        }
                        sliceNum = -1;
                    }
                }

                if (_hasImagesFromMultiplePlanes)
                {
                    // With several planes, only images in the reference's closest plane are
                    // candidates, and the scan stops early on an exact match (difference 0).
                    for (int i = 0; i < ImageCount && minSliceDiff > 0F; i++)
                    {
                        if (this[i].ImageView.DicomImage.ClosestPlane == refDoc.ImageView.DicomImage.ClosestPlane)
                        {
                            float tmpDiff = Math.Abs(this[i].ImageView.DicomImage.SliceLocation - refSliceLoc);
                            if (tmpDiff < minSliceDiff)
                            {
                                minSliceDiff = tmpDiff;
                                sliceNum = i;
                            }
                        }
                        else if (crossLocalizing && _slotManager != null)
                        {
                            int firstFrame = _firstVisibleImageIdx;
                            // The visible slots cover width times height images from the first
                            // visible index; first index 4 with a 2 by 2 layout covers 4 to 7. An
                            // image from another plane shown there makes cross-localization return
                            // -1.
                            int lastFrame = firstFrame + (_slotManager.ActualDimensions.Width * _slotManager.ActualDimensions.Height) - 1;
                            if (i >= firstFrame && i <= lastFrame)
                            {
                                return -1;
                            }
                        }
                    }
                }
                else
                {
                    // With a single plane, a reference image in another plane cannot match.
                    if (this[0].ImageView.DicomImage.ClosestPlane != refDoc.ImageView.DicomImage.ClosestPlane)
                    {
                        return sliceNum;
                    }

                    // Search for the closest match with this series for the ref image sl.
                    ArrayList newImages = new ArrayList(_images);
                    // A copy is sorted by slice location, so _images keeps its display order.
                    newImages.Sort(new ImageDocumentViewModel.Comparer(DicomTags.SliceLocation, true));
                    int begin = 0;
                    int end = newImages.Count - 1;
                    // Binary search for the closest match.
                    while (end - begin >= 5)    // Could find closest match first to continue
                    {
                        // Bisection narrows begin..end until it spans fewer than five positions,
                        // or stops on an exact location. With 100 images it goes from 0..99 down
                        // to a window of at most five positions.
                        int mid = (begin + end) / 2;
                        ImageDicomFileDocumentViewModel midImage =
                            ((ImageDocumentViewModel)newImages[mid]).ImageView.DicomImage;
                        float midSL = midImage.SliceLocation;
                        if (midSL == refSliceLoc)
                        {
                            sliceNum = mid;
                            break;
                        }
                        else if (refSliceLoc < midSL)
                        {
                            end = mid;
                        }
                        else
                        {
                            begin = mid;
                        }
                    }

                    // Linear search for the closest match.
                    if (sliceNum < 0)
                    {
                        // Walks forward from begin while the difference keeps shrinking and stops
                        // at the first increase, which in a sorted list is the closest slice.
                        int i = begin;
                        while (i <= end)
                        {
                            float tmpDiff = Math.Abs(((ImageDocumentViewModel)newImages[i]).ImageView.DicomImage.SliceLocation - refSliceLoc);
                            if (tmpDiff >= minSliceDiff)
                            {
                                break;
                            }
                            minSliceDiff = tmpDiff;
                            sliceNum = i;
                            i++;
                        }
                    }

                    if (sliceNum >= 0)
                    {
                        // Maps the position in the sorted copy back to the index in _images.
                        sliceNum = _images.IndexOf(newImages[sliceNum]);
                    }
                }
            }
            else
            {
                lock (_images)
                {
                    sliceNum = 0;
                    // Starts with image 0 and keeps the smallest distance to refPoint; on a tie
                    // the earlier image is kept.
                    float min = this[0].ImageView.DicomImage.DistanceFromImagePlane(refPoint);
                    for (int i = 1; i < ImageCount; i++)
                    {
                        float distance = this[i].ImageView.DicomImage.DistanceFromImagePlane(refPoint);
                        if (distance < min)
                        {
                            min = distance;
                            sliceNum = i;
                        }
                    }
                }
            }

            return sliceNum;
        }

        #region ILoadDisplaySet interface methods

        /// <summary>
        /// Allow each document to dequeue requests only if they are running.
        /// </summary>
        /// <returns></returns>
        DicomFileDocument ILoadDisplaySet.GetNextFileToLoad()
        {
            // Moves the next queued document into FileLoadRequestsBeingProcessed and returns it,
            // or null when the queue is empty. The locks are taken queue first and in-flight set
            // second, the same order OnImageStatusChanged uses.
            DicomFileDocument doc = null;
            lock (_documentLoadQueue)
            {
                if (_documentLoadQueue.Count > 0)
                {
                    doc = _documentLoadQueue.Dequeue();

                    lock (FileLoadRequestsBeingProcessed)
                    {
                        FileLoadRequestsBeingProcessed.Add(doc);
                        Trace("GetNextDatasetToLoad", string.Format("Number of pending load requests: {0}.",
                            FileLoadRequestsBeingProcessed.Count));
                    }
                }
            }
            return doc;
        }

        #endregion

        #region ILoadDatasetDisplaySet interface methods

        /// <summary>
        /// Allow each document to dequeue requests only if they are running.
        /// </summary>
        /// <returns></returns>
        public ILoadDatasetDocument GetNextDatasetToLoad()
        {
            // Same hand-off as GetNextFileToLoad. The result is null when the queue is empty or
            // when the document does not implement ILoadDatasetDocument.
            DicomFileDocument doc = null;
            lock (_documentLoadQueue)
            {
                if (_documentLoadQueue.Count > 0)
                {
                    doc = _documentLoadQueue.Dequeue();

                    lock (FileLoadRequestsBeingProcessed)
                    {
                        FileLoadRequestsBeingProcessed.Add(doc);
                        Trace("GetNextDatasetToLoad", string.Format("Number of pending load requests: {0}.",
                            FileLoadRequestsBeingProcessed.Count));
                    }
                }
            }
            return doc as ILoadDatasetDocument;
        }
        #endregion

        #region Private Helper Methods

        //for use with WCF sync calls
        private void DoSynchronousRemotingRequest(IRequest r)
        {
            // Completed is subscribed before the request is submitted, so a fast completion still
            // sets the event. The call then blocks with no timeout.
            AutoResetEvent blockingEvent = new AutoResetEvent(false);
            r.Completed += (sender, e) => blockingEvent.Set();

            NetworkIORequestProcessor.SubmitRequest(r);
            blockingEvent.WaitOne();
            // An Error state is rethrown with the request's exception as the inner exception; any
            // other state returns normally.
            if (r.State == RequestState.Error)
                throw new Exception(Strings.ErrorWhileReceivingDataFromServer, r.StateData as System.Exception);
        }

        /// <summary>
        /// Returns the 256-entry gray-to-color map for a toolbar color map name, or null for a null
        /// name or when any step fails.
        /// </summary>
        private ColorMap[] TryGetColorMap(string colorMapName)
        {
            // No color map means we aren't colorizing.
            if (colorMapName == null)
            {
                return null;
            }

            // Finds the toolbar item whose custom object names the embedded resource that holds
            // the map.
            CustomToolbarItem colorMapItem = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.MainMenu.Find(colorMapName);

            // Either the color map wasn't found, or the item wasn't set. 
            try
            {
                // The resource holds three planes of 256 bytes. Entry i maps gray (i, i, i) to the
                // bytes at i, 256 + i and 512 + i, passed as the red, green and blue arguments of
                // Color.FromArgb.
                int count = 256;
                int greenOffset = 0;
                int blueOffset = 256;
                int alphaOffset = 512;

                ColorMap[] map;
                // Cached maps are returned without reading the resource again.
                if (ColorMaps.ContainsKey(colorMapName))
                {
                    //don't need to regenerate a colormap or read the resource, since the colorMaps dictionary holds the colormaps
                    map = ColorMaps[colorMapName];
                }
                else
                {
                    // A missing item or resource, or a resource shorter than 768 bytes, throws
                    // inside this try and ends in the null return below.
                    Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(colorMapItem.GetCustomObject<String>());

                    byte[] rawStream = new byte[stream.Length];
                    map = new ColorMap[count];

                    stream.Read(rawStream, 0, (int)stream.Length);

                    for (int i = 0; i < count; i++)
                    {
                        map[i] = new ColorMap();
                        map[i].OldColor = Color.FromArgb(i, i, i);
                        map[i].NewColor = Color.FromArgb(rawStream[i + greenOffset], rawStream[i + blueOffset], rawStream[i + alphaOffset]);
                    }
                    // Cached only after the whole map has been built.
                    ColorMaps.Add(colorMapName, map);
                }

                return map;
            }
            catch (Exception e)
            {
                // Logged at verbose level; the caller gets null and so no colorizing.
                Meltavex.Instrumentation.Logging.Default.Verbose("Error occurred loading color map", e);
            }
            // No ColorMap...
            return null;
        }

        private void DicomFileDocumentIsSelectedPropertyChanged(DicomFileDocument df)
        {
            // Keeps SelectedDicomFiles equal to the files whose IsSelected is true.
            if (df.IsSelected)
            {
                InternalSelectedDicomFiles.Add(df);
            }
            else
            {
                InternalSelectedDicomFiles.Remove(df);
            }
        }

        private void DicomFileAddedToDisplaySetContentController(DicomFileDocument df)
        {
            //first set the modality then add the dicom file document
            if (string.IsNullOrEmpty(DocumentData.Modality))
            {
                // The modality is taken from the first file's parent when the set has none yet,
                // before the file is listed.
                DocumentData.Modality = df.Parent.DocumentData.Modality;
            }

            lock (InternalDicomFiles)
            {
                InternalDicomFiles.Add(df);
            }

            if (df.IsSelected)
            {
                lock (InternalSelectedDicomFiles)
                {
                    InternalSelectedDicomFiles.Add(df);
                }
            }

            // Subscribed so that later selection changes keep SelectedDicomFiles current.
            df.PropertyChanged += OnDicomFileDocumentPropertyChanged;

            // A file that is already loaded or has failed goes straight into AddImage from here.
            OnImageStatusChanged(df, df.State);
        }

        private void DicomFileRemovedFromDisplaySetContentController(DicomFileDocument df)
        {
            // The handler is detached first, so no selection change arrives while the file is
            // being removed.
            df.PropertyChanged -= OnDicomFileDocumentPropertyChanged;

            if (df.IsSelected)
            {
                lock (InternalSelectedDicomFiles)
                {
                    InternalSelectedDicomFiles.Remove(df);
                }
            }

            lock (InternalDicomFiles)
            {
                InternalDicomFiles.Remove(df);
            }

            // Removes the matching image as well. The file is already gone from the list, so
            // RemoveImages does not call back here.
            RemoveImages(new ImageDocumentViewModel[] { df as ImageDocumentViewModel });
        }

        private void AllDicomFilesRemovedFromDisplaySetContentController()
        {
            // Snapshot taken first, so handlers can still be detached from the files after the
            // lists are cleared.
            IEnumerable<DicomFileDocument> dicomFiles = InternalDicomFiles.ToList();
            IEnumerable<ImageDocumentViewModel> list;

            lock (InternalSelectedDicomFiles)
            {
                InternalSelectedDicomFiles.Clear();
            }

            lock (InternalDicomFiles)
            {
                InternalDicomFiles.Clear();
            }

            foreach (DicomFileDocument dicomFile in dicomFiles)
            {
                dicomFile.PropertyChanged -= OnDicomFileDocumentPropertyChanged;
            }

            list = null;
            lock (_images)
            {
                list = _images.Cast<ImageDocumentViewModel>().ToList();
            }
            // Every listed image is removed, with a Remove notification for each one.
            RemoveImages(list);
        }

        private void StudyAddedToImageSetContentController(StudyDocumentViewModel study)
        {
            Parent = study;
        }

        private void StudyRemovedFromImageSetContentController(StudyDocumentViewModel study)
        {
            Parent = null;
        }

        private void AllStudiesRemovedFromImageSetContentController()
        {
            Parent = null;
        }

        #endregion

        // Generate an instance number for images that are not tagged for the multiple image case.
        private void RenumberImages()
        {
            // Assigns instance numbers 1, 2, ... in list order, writes them into each dataset and
            // marks the images dirty. It stops at the first image that shows a frame other than 0;
            // for frames 0, 0, 2, 0 only the first two images are renumbered. ImageCount takes the
            // same lock again, which Monitor allows on the owning thread.
            lock (_images)
            {
                for (int i = 0; i < ImageCount; i++)
                {
                    ImageDocumentViewModel imageDoc = (ImageDocumentViewModel)_images[i];

                    // Third check for a single frame only.
                    if (imageDoc.FrameNumber != 0)
                    {
                        return;
                    }
                    else
                    {
                        imageDoc.DocumentData.InstanceNumber = i + 1;
                        imageDoc.ImageView.DicomImage.SetInteger(DicomTags.InstanceNumber, i + 1);
                        if (!imageDoc.IsDirty)
                        {
                            imageDoc.IsDirty = true;
                        }
                    }
                }
            }
        }

        protected override void SaveData()
        {
            // A dirty key-image set flagged by MoveImage on a NovaPacsPatientData source gets a
            // fresh series: the old series is deleted, a new UID is generated and written into
            // every image's dataset.
            if (IsDirty && Parent != null && Parent.Model.DocumentData.Datasource != null &&
                _forceNewSeries && Parent.Model.DocumentData.Datasource.PatientData is NovaPacsPatientData)
            {
                if (DocumentData.IsKeyImages)
                {
                    Parent.Model.DocumentData.Datasource.PatientData.DeleteSeries((string)InstanceUID);
                    this.InstanceUID = new Uid(DicomDataset.GenerateUID());
                    foreach (ImageDocumentViewModel image in _images)
                    {
                        image.ImageView.DicomImage.SetString(DicomTags.SeriesInstanceUID, (string)this.InstanceUID);
                    }
                }
                // The flag is cleared after any such save on that kind of source, whether or not
                // the set holds key images.
                ForceNewSeries = false;
            }

            if (ApplyToAll)
            {
                // With a cached histogram, the first image's window/level is converted to stored
                // pixel values and appended to the history file.
                IHistogram histogram = WindowLevelCacheUtil.Instance.GetHistogramData((string)this.DocumentData.SeriesInstanceUID);
                if (histogram != null && _images.Count > 0)
                {
                    var idvm = (ImageDocumentViewModel)_images[0];
                    if (idvm != null && idvm.ImageView != null)
                    {
                        float window = idvm.ImageView.WindowWidth;
                        float level = idvm.ImageView.WindowCenter;
                        float slope = idvm.ImageView.RescaleSlope;
                        float intercept = idvm.ImageView.RescaleIntercept;

                        if (slope == 0)
                        {
                            slope = 1;
                        }

                        // Reverses the rescale. Level 40 with intercept -1024 and slope 2 becomes
                        // (40 + 1024) / 2 = 532, and window 400 becomes 200. A slope of 0 is
                        // treated as 1.
                        level = (level - intercept) / slope;
                        window /= slope;

                        //Lets save this data for the CUATemplateSelector to use when making the template
                        SaveWLHistory(histogram, this.DocumentData.Modality, (int)window, (int)level);
                    }
                }
            }

            // Images and view settings are saved after the series-level changes.
            SaveChildren();
        }

        private void SaveWLHistory(IHistogram histogram, string modality, int window, int level)
        {
            // Appends one record per save to the history file in the local user folder, opened
            // without sharing. The record holds the modality, window, level, the bin count, and
            // each bin's key and value.
            using (FileStream stream = File.Open(Path.Combine(Meltavex.Common.Configuration.Settings.LocalUserFolder, "WLHistory.bin"), FileMode.Append, FileAccess.Write, FileShare.None))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // Padding and then cutting gives exactly two characters: "M" becomes "M"
                    // followed by a space, and "MG1" becomes "MG". BinaryWriter writes the string
                    // with a length prefix.
                    writer.Write((modality + "  ").Substring(0, 2));
                    writer.Write(window);
                    writer.Write(level);

                    var bins = histogram.GetBins();
                    writer.Write(bins.Count());

                    foreach (var bin in bins)
                    {
                        writer.Write(bin.Key);
                        writer.Write(bin.Value);
                    }
                }
            }
        }

        private void LoadViewSettings()
        {
            // Without a parent there is no study description or datasource to query.
            if (Parent == null)
                return;
            // First, get and preset template settings for the series.

            // Look into the datasource for the series first...
            if (Parent.Model.DocumentData.Datasource != null &&
                Parent.Model.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs)
            {
                try
                {
                    // The study's own NovaPacs datasource is asked first, and only the first
                    // matching row is used.
                    List<ViewSettingsInfo> viewSettings = Parent.Model.DocumentData.Datasource.PatientData.ReadViewSettingsForSeries(
                        new ViewSettingsFilter()
                        {
                            UserID = Parent.Model.DocumentData.Datasource.UserID,
                            Manufacturer = DocumentData.Manufacturer,
                            Modality = DocumentData.Modality,
                            StudyDesc = Parent.Model.DocumentData.StudyDescription,
                            SeriesDesc = DocumentData.SeriesDescription
                        });
                    if (viewSettings.Count > 0)
                    {
                        _hasViewSettings = true;
                        _level = viewSettings[0].Level;
                        _window = viewSettings[0].Window;
                    }
                }
                catch (Exception e)
                {
                    Parent.Model.DocumentData.Datasource.Logging.Error(Strings.SeriesDocument0014, e, GetContext());
                }
            }

            // If we didn't load anything from the patient data, and the primary archive is available, then we will
            // use that for updating.
            if (_hasViewSettings == false && App.Instance.DataSources.IsPrimaryArchiveAvailable == true)
            {
                try
                {
                    // The primary archive is asked only when the first lookup found nothing.
                    // Errors in either lookup are logged and leave the defaults in place.
                    List<ViewSettingsInfo> viewSettings = App.Instance.DataSources.PrimaryArchive.PatientData.ReadViewSettingsForSeries(
                        new ViewSettingsFilter()
                        {
                            UserID = App.Instance.DataSources.PrimaryArchive.UserID,
                            Manufacturer = DocumentData.Manufacturer,
                            Modality = DocumentData.Modality,
                            StudyDesc = Parent.Model.DocumentData.StudyDescription,
                            SeriesDesc = DocumentData.SeriesDescription
                        });
                    if (viewSettings.Count > 0)
                    {
                        _hasViewSettings = true;
                        _level = viewSettings[0].Level;
                        _window = viewSettings[0].Window;
                    }
                }
                catch (Exception e)
                {
                    Instrumentation.Logging.Default.Error(Strings.SeriesDocument0015, e, GetContext());
                }
            }
        }

        protected void SaveChildren()
        {
            // Copies, bookmarks and unsaveable secondary views save nothing.
            if (!_canSave)
            {
                return;
            }

            StudyDocument study = null;
            if (Parent != null)
            {
                study = Parent.Model;
            }
            // Only NovaPacs studies with images store view settings. The settings come from the
            // first image and are skipped for key-image sets and subtracted views.
            if (study != null && study.DocumentData.Datasource != null &&
                study.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs && ImageCount > 0)
            {
                try
                {
                    IDicomImageView view = this[0].ImageView;
                    if (view != null && !DocumentData.IsKeyImages)
                    {
                        int window = view.WindowWidth;
                        int level = view.WindowCenter;
                        if (!view.Subtracted)
                        {
                            DataSource datasource = study.DocumentData.Datasource;
                            ViewSetting setting = new ViewSetting()
                            {
                                UserID = study.DocumentData.Datasource.UserID,
                                Manufacturer = DocumentData.Manufacturer,
                                Modality = DocumentData.Modality,
                                StudyDesc = study.DocumentData.StudyDescription,
                                SeriesDesc = DocumentData.SeriesDescription,
                                Window = window,
                                Level = level
                            };

                            // The context is captured before the task starts, so the background
                            // work does not read this set.
                            Context context = GetContext();
                            // The update runs as a background task and its errors go to the
                            // datasource log; SaveChildren does not wait for it.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    datasource.PatientData.UpdateViewSettings(setting);
                                }
                                catch (Exception ee)
                                {
                                    datasource.Logging.Error(Strings.SeriesDocument0016, ee, context);
                                }
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    study.DocumentData.Datasource.Logging.Error(Strings.SeriesDocument0016, e, GetContext());
                }
            }
            if (study != null && study.DocumentData.Datasource != null && _forceSaveImages)
            {
                // Forced save: set-level dirty tracking is suppressed, the images are renumbered,
                // and each loaded image is marked dirty and saved before both flags are reset.
                _suppressImageNeedsSavingChanged = true;
                RenumberImages();
                lock (_images)
                {
                    foreach (ImageDocumentViewModel image in _images)
                    {
                        if (image.LoadException == null)
                        {
                            image.IsDirty = true;
                            image.Save();
                        }
                    }
                }
                _forceSaveImages = false;
                _suppressImageNeedsSavingChanged = false;
            }
            else
            {
                lock (_images)
                {
                    // foreach over this uses the enumerator's snapshot; images with a load error
                    // are not saved.
                    foreach (ImageDocumentViewModel image in this)
                    {
                        if (image.LoadException == null)
                        {
                            image.Save();
                        }
                    }
                }
            }
        }

        public void Cancel()
        {
            // Signals ExitEvent, suppresses state handling while the children are cancelled, then
            // restores the previous State. ExitEvent stays signalled, so documents that finish
            // loading afterwards are no longer added.
            DocumentState oldState = State;

            ExitEvent.Set();
            CancellingLoad = true;
            State = DocumentState.Cancelling;
            CancelChildren();
            CancellingLoad = false;
            State = oldState;
        }

        protected void CancelChildren()
        {
            // Collects the queued and in-flight documents, which are also set aside for disposal,
            // plus the listed images, which are not. Each one is unsubscribed and cancelled, and
            // progress is reported after each.
            int count = 0;
            List<DicomFileDocument> docsToCancel = new List<DicomFileDocument>();
            List<System.Exception> exceptionList = null;

            if (_documentLoadQueue != null)
            {
                lock (_documentLoadQueue)
                {
                    foreach (DicomFileDocument dataDoc in _documentLoadQueue)
                    {
                        docsToCancel.Add(dataDoc);
                        _documentsToDispose.Add(dataDoc);
                    }
                    _documentLoadQueue.Clear();
                }
            }

            if (FileLoadRequestsBeingProcessed != null)
            {
                lock (FileLoadRequestsBeingProcessed)
                {
                    foreach (DicomFileDocument dataDoc in FileLoadRequestsBeingProcessed)
                    {
                        docsToCancel.Add(dataDoc);
                        _documentsToDispose.Add(dataDoc);
                    }
                    FileLoadRequestsBeingProcessed.Clear();
                }
            }

            lock (_images)
            {
                foreach (DicomFileDocument imgDoc in _images)
                {
                    docsToCancel.Add(imgDoc);
                }
            }

            foreach (DicomFileDocument imgDoc in docsToCancel)
            {
                try
                {
                    imgDoc.PropertyChanged -= OnDatasetPropertyChanged;
                    imgDoc.CancelLoading();
                }
                catch (Exception ex)
                {
                    if (exceptionList == null)
                    {
                        exceptionList = new List<Exception>();
                    }
                    exceptionList.Add(ex);
                }
                finally
                {
                    count++;
                    // Percent done after each document: with 4 documents this gives 25, 50, 75 and
                    // 100. 100 is reported once more after the loop, even when there was nothing
                    // to cancel.
                    OnCancellingProgressChanged((int)(((float)count / (float)docsToCancel.Count) * 100));
                }
            }
            OnCancellingProgressChanged(100);

            // Every document is attempted before the failures are thrown together as one flattened
            // AggregateException.
            if (exceptionList != null)
            {
                AggregateException agg = new AggregateException(exceptionList);
                throw agg.Flatten();
            }
        }

        private void ApplyPreviousOperations(ImageDocumentViewModel newImage)
        {
            // set the selection of the new doc...
            bool selectNew = false;
            lock (_images)
            {
                // The new image is selected only when every listed image is selected. With no
                // images listed, 0 equals 0, so the first image starts selected.
                selectNew = SelectedImageDocuments.Count == _images.Count;
            }
            newImage.IsSelected = selectNew;

            // Iterate through the history of operations and do them to the
            // dataset document.
            foreach (ImageOperation op in _operationList)
            {
                // Recorded operations are replayed in the order they were applied.
                newImage.PerformOperation(op.Operation, op.Data);
            }
        }
        protected void OnImageStatusChanged(DicomDocument sender, DocumentState status)
        {
            // Every sender must be an ImageDocumentViewModel; otherwise the cast throws.
            ImageDocumentViewModel doc = (ImageDocumentViewModel)sender;

            //readonly access; HACK hardcoding
            if (_displaySetContentController != null && !IsSeries)
            {
                // Controller-based non-series sets impose the definition's justification and
                // patient orientation on each image.
                doc.HorizontalJustification = _displaySetContentController.DisplaySet.Model.DisplaySetHorizontaJustification;
                doc.VerticalJustification = _displaySetContentController.DisplaySet.Model.DisplaySetVerticalJustification;
                doc.DesiredImageOrientation = _displaySetContentController.DisplaySet.DisplaySetPatientOrientation;
            }

            if (status == DocumentState.Error || status == DocumentState.Loaded)
            {
                // Loaded and failed documents both go to AddImage unless ExitEvent is set;
                // AddImage rejects the invalid ones itself.
                if (!ExitEvent.WaitOne(0, false))
                {
                    AddImage(doc, false, false);
                }

                bool sequentialLoadCompleted = false;

                lock (_documentLoadQueue)
                {
                    lock (FileLoadRequestsBeingProcessed)
                    {
                        // The set becomes Loaded when nothing is queued or in flight and any
                        // reference series is itself Loaded.
                        if (FileLoadRequestsBeingProcessed.Count == 0 &&
                            _documentLoadQueue.Count == 0)
                        {
                            sequentialLoadCompleted = true;
                        }
                    }
                }

                if (sequentialLoadCompleted)
                {
                    if (_referenceSeries == null || _referenceSeries.State == DocumentState.Loaded)
                    {
                        State = DocumentState.Loaded;
                    }
                }

                if (doc.LoadException != null)
                {
                    // Failed documents are also logged with their file name.
                    Instrumentation.Logging.Default.Error(String.Format(Strings.StudyLoader0001,
                        doc.FileName), doc.LoadException, doc.GetContext());
                }
            }
        }
        protected void OnImageNeedsSavingChanged(DicomDocument sender, bool needsSaving)
        {
            if (!_suppressImageNeedsSavingChanged)
            {
                // Mirrors the latest image's dirty flag, so an image that becomes clean also
                // clears the set's flag.
                this.IsDirty = needsSaving;
            }
        }

        protected void OnDatasetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DicomDocument dicomDocument = sender as DicomDocument;

            // All notifications are ignored while Cancel runs.
            if (CancellingLoad == false)
            {
                switch (e.PropertyName)
                {
                    case "State":
                        if (dicomDocument.State == DocumentState.Loaded || dicomDocument.State == DocumentState.Error)
                        {
                            Trace(string.Format("Document finished loading: {0}.", dicomDocument));

                            // The finished document is removed before OnImageStatusChanged, so
                            // that method's completion check can see an empty in-flight set.
                            lock (FileLoadRequestsBeingProcessed)
                            {
                                // This shouldn't be necessary, but it is a safeguard to make very sure
                                // null references don't take out the application.
                                FileLoadRequestsBeingProcessed.Remove(dicomDocument);
                            }
                        }

                        OnImageStatusChanged(dicomDocument, dicomDocument.State);

                        if (dicomDocument.State == DocumentState.Loaded || dicomDocument.State == DocumentState.Error)
                        {
                            // Each finished document counts once against the study's expected
                            // total.
                            UpdateLoadedStatus(dicomDocument);
                        }

                        OnPropertyChanged("DisplayString");

                        break;

                    case "IsDirty":
                        OnImageNeedsSavingChanged(dicomDocument, dicomDocument.IsDirty);
                        break;
                }
            }
        }

        public Range WorkingRange
        {
            get
            {
                int start = _firstVisibleImageIdx;
                // The visible slots start at the first visible index and are widened by five on
                // each side when the set is visible. First index 10 with 4 slots gives 10..13, or
                // 5..18 when visible. Start is floored at 0, but End is not capped at the image
                // count.
                Range range = new Range
                {
                    Start = start,
                    End = start + (_slotManager != null ? _slotManager.Slots.Length - 1 : 0)
                };
                if (Visible)
                {
                    range.Start = Math.Max(range.Start - 5, 0);
                    range.End += 5;
                }
                return range;
            }
        }

        /// <summary>
        /// Narrow range of frames that you probably want. This method is destructive in that it unloads the graphics
        /// data for textures onto the display.
        ///
        /// Unload non-visible video memory first, from the inside out. Then unload visible video memory
        /// other than the currently displayed frames.
        ///
        /// This method will not do anything like switching images, preserving them, etc. It only unloads
        /// video memory, in as orderly a fasion as possible. If you are starting from the "visible"
        /// slots, you may want to ensure your working range is contained in the visible slots, otherwise
        /// you will be reading from graphics memory to system memory which is a pretty slow operation.
        /// </summary>
        public void UnloadVideoMemory()
        {
            try
            {
                // The visible range is the slot span. While video memory is not Ok, everything
                // outside it is unloaded first, from both outer ends inward.
                Range visibleRange = new Range { Start = _firstVisibleImageIdx, End = _firstVisibleImageIdx + (_slotManager != null ? _slotManager.Slots.Length - 1 : 0) };
                //the "count" of the _images, should be the number of loaded images in the _images list, which holds all dicomImages
                int count = 0;
                lock (_images)
                {
                    count = _images.Count;
                }
                Range nonvisibleRange = new Range { Start = 0, End = count - 1 };

                // Each pass unloads the outermost image still outside the visible range on each
                // side. With 20 images and visible slots 8..11, that is 0 and 19, then 1 and 18,
                // until the front reaches 8 and the back reaches 11.
                while (DirectXConfiguration.VideoMemoryStatus != MemoryStatus.Ok)
                {
                    lock (_images)
                    {
                        if (nonvisibleRange.Start < visibleRange.Start && nonvisibleRange.Start < _images.Count)
                        {
                            ((ImageDocumentViewModel)_images[nonvisibleRange.Start]).UnloadGraphics();
                        }

                        if (nonvisibleRange.End > visibleRange.End && nonvisibleRange.End >= 0 && nonvisibleRange.End < _images.Count)
                        {
                            ((ImageDocumentViewModel)_images[nonvisibleRange.End]).UnloadGraphics();
                        }
                    }

                    if (nonvisibleRange.Start >= visibleRange.Start && nonvisibleRange.End <= visibleRange.End)
                    {
                        Instrumentation.Logging.Default.Verbose(string.Format("Unloaded all non visible video memory. State: {0}", DirectXConfiguration.VideoMemoryStatus));
                        //all non-visible have been unloaded
                        break;
                    }

                    nonvisibleRange.Start++;
                    nonvisibleRange.End--;

                    // Images added in the meantime move the back end to the new last index.
                    lock (_images)
                    {
                        //are more images being loaded while unloading them?
                        if (_images.Count > count)
                        {
                            count = _images.Count;
                            nonvisibleRange.End = count - 1;
                        }
                    }

                }

                Range workingRange = new Range { Start = visibleRange.Start, End = visibleRange.End };

                // While memory stays at Warning, visible images are unloaded from the first one
                // onward. The last visible slot is kept, because Start must stay below End.
                while (DirectXConfiguration.VideoMemoryStatus == MemoryStatus.Warning)
                {
                    lock (_images)
                    {
                        if (workingRange.Start < workingRange.End && workingRange.Start < _images.Count)
                        {
                            ((ImageDocumentViewModel)_images[workingRange.Start]).UnloadGraphics();
                        }
                    }

                    if (workingRange.Start >= workingRange.End)
                    {
                        break;
                    }
                    workingRange.Start++;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at low severity through the parent study's datasource.
                Parent.Model.DocumentData.Datasource.Logging.Error(Strings.SeriesDocument0021, Meltavex.Instrumentation.ErrorSeverity.Low, ex, GetContext());
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "State":
                    // A change to Loaded signals _seriesLoadedEvent. Every State change also
                    // raises DisplayString, whose own pass through this method matches no case.
                    if (State == DocumentState.Loaded)
                    {
                        _seriesLoadedEvent.Set();
                    }
                    OnPropertyChanged("DisplayString");
                    break;
            }
        }

        protected void UpdateLoadedStatus(DicomDocument sender)
        {
            ImageDocumentViewModel imageDoc = (ImageDocumentViewModel)sender;
            // Decrements the study's outstanding image count atomically. At zero or below, the
            // study model is marked Loaded.
            if (Interlocked.Decrement(ref imageDoc.Parent.Parent.NumImagesExpected) <= 0)
            {
                if (imageDoc != null && imageDoc.Parent != null && imageDoc.Parent.Parent != null && imageDoc.Parent.Parent.Model != null)
                {
                    //this will cause LoadAllSeries if model is a study
                    imageDoc.Parent.Parent.Model.State = DocumentState.Loaded;
                }
            }
        }

        public ZoomProperties GetZoom(ZoomProperties defaultZoom)
        {
            // A stored zoom is offered only when operations apply to all images and the zoom type
            // is not NoZoom; otherwise the caller's default is used.
            if (ApplyToAll)
            {
                if (Zoom.HasValue && Zoom.Value.Type != Meltavex.Dicom.ZoomType.NoZoom)
                {
                    return Zoom.Value;
                }
            }
            return defaultZoom;
        }

        public void SetZoom(ZoomProperties newZoom)
        {
            bool diff = false;
            // ViewSettingsChanged fires only for a new or different zoom.
            if (!Zoom.HasValue || !Zoom.Value.Equals(newZoom))
            {
                diff = true;
            }

            if (diff)
            {
                Zoom = newZoom;
                if (ViewSettingsChanged != null)
                    ViewSettingsChanged(this, EventArgs.Empty);
            }
        }

        public bool IsTeachingStudyImage(
            String imageUID, String seriesUID, String studyUID)
        {
            // Without a parent, no image counts as a teaching-study image.
            if (Parent != null)
                return Parent.IsTeachingStudyImage(imageUID, seriesUID, studyUID);
            else
                return false;
        }

        public bool AreStudiesFromDifferentPatientsVisible
        {
            get
            {
                if (Parent != null)
                    return Parent.AreStudiesFromDifferentPatientsVisible;
                else
                    return false;
            }
        }

        public bool IsTabarFilterEnabled { get; set; }

        public Rectangle OldClientRectangle
        {
            get { return _oldClientRectangle; }
            set { _oldClientRectangle = value; }
        }

        public int? GetHighlightThreshold(int? defaultValue)
        {
            if (HighlightThreshold != null)
                return new int?(((int?)HighlightThreshold).Value);
            else
                return defaultValue;
        }

        public void SetHighlightThreshold(int? newValue)
        {
            // Stores the value and raises ViewSettingsChanged whenever no threshold is set, even
            // when null is assigned again, or when the value differs.
            if (!HighlightThreshold.HasValue || !HighlightThreshold.Value.Equals(newValue))
            {
                HighlightThreshold = newValue;
                if (ViewSettingsChanged != null)
                    ViewSettingsChanged(this, EventArgs.Empty);
            }
        }

        public void SetShouldCalculateWindowLevelWithoutController(bool shouldSetWindowLevel)
        {
            _shouldSetWindowLevelWithoutController = shouldSetWindowLevel;
        }

        public bool ShowScale
        {
            get
            {
                return _showScale;
            }

            set
            {
                if (_showScale != value)
                {
                    _showScale = value;
                    if (ViewSettingsChanged != null)
                    {
                        ViewSettingsChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public WindowLevelCriteria WindowLevelCriteria
        {
            get
            {
                // When no parameters exist for the modality, min and max pixel stay at the int
                // extremes and the tolerance options keep their defaults.
                AutoWinLevelParams.Params autoWinLevelParams = App.Instance.Preferences.WinLevel.AutoWinLevelParams.LookupParamsByModality(DocumentData.Modality);
                int minWidth = int.MinValue;
                int maxWidth = int.MaxValue;

                if (autoWinLevelParams != null)
                {
                    minWidth = autoWinLevelParams.MinPixel;
                    maxWidth = autoWinLevelParams.MaxPixel;
                }

                // The preferred window and level come from LoadViewSettings and apply only when
                // HasPreferredSettings is true.
                WindowLevelCriteria result = new WindowLevelCriteria
                {
                    MinPixel = minWidth,
                    MaxPixel = maxWidth,
                    Adjustments = App.Instance.Preferences.WinLevel.WinLevelAdjustments,
                    HasPreferredSettings = HasViewSettings,
                    PreferredWindow = Window,
                    PreferredLevel = Level,
                    IsKeyImage = DocumentData.IsKeyImages,
                    Modality = DocumentData.Modality,
                };

                if (autoWinLevelParams != null)
                {
                    result.UseDicomValues = autoWinLevelParams.UseDICOMValues;
                    result.NeverUseDicom = autoWinLevelParams.NeverUseDICOMValues;
                    result.AlwaysUseCalculated = autoWinLevelParams.AlwaysUseCalculated;
                    result.CalculateEachImage = autoWinLevelParams.CalculateEachImage;
                    result.UseLevelLocationTolerance = autoWinLevelParams.UseLocationTest;
                    result.UseUpperWidthTolerance = autoWinLevelParams.UseMaxWidthTest;
                    result.UseLowerWidthTolerance = autoWinLevelParams.UseMinWidthTest;
                    result.PreferSettingsWithinHigherToleranceRange = autoWinLevelParams.PreferCloserValues;

                    result.LevelLocationTolerance = autoWinLevelParams.LevelTolerance;
                    result.CloserLevelLocationTolerance = autoWinLevelParams.CloserLevelTolerance;
                    result.MaxWidthTolerance = autoWinLevelParams.MaxWidthTolerance;
                    result.MinWidthTolerance = autoWinLevelParams.MinWidthTolerance;
                }
                return result;
            }
        }

        public bool ShouldColorize(bool defaultValue)
        {
            // A value set on this set overrides the caller's default.
            if (_colorize != null)
                return (bool)_colorize;
            else
                return defaultValue;
        }
        public ColorMap[] GetColorMap(string defaultColorMap)
        {
            // Once Colorize has been assigned, this set's map name decides, and a null name yields
            // no map. Before that, the caller's default map is used.
            if (_colorize != null)
                return TryGetColorMap(_colorMapName);
            else
                return TryGetColorMap(defaultColorMap);
        }

        /// <summary>
        /// A reference type, so methods such as UnloadImages change the caller's range in place.
        /// </summary>
        public class Range
        {
            public int Start;
            public int End;
        }

        public delegate void DocumentChangedHandler(DicomDocument sender);

        public event Action FramesChanged;

        public void SetFrame(int frame)
        {
            // With more than one image selected, only the selection counts as frames: 3 selected
            // out of 10 allows 0..2, while 1 selected allows 0..9.
            var numFrames = SelectedImageDocuments.Count > 1 ? SelectedImageDocuments.Count : ImageCount;
            if (frame < 0 || frame >= numFrames)
            {
                throw new ArgumentOutOfRangeException();
            }
            _activeDocumentIndex = frame;
        }

        public int NumFrames
        {
            get
            {
                // only show selected image documents, if any.
                return SelectedImageDocuments.Count > 1 ? SelectedImageDocuments.Count : ImageCount;
            }
        }

        public int CurrentFrame
        {
            get
            {
                return _activeDocumentIndex;
            }
        }

        public List<Meltavex.Applications.PacsViewer.DicomViewer.Loaders.DicomViewLoader> GetFramesToLoad()
        {
            // Rebuilt when missing or when its count no longer matches the image list; otherwise
            // the cached loaders are returned.
            if (_viewLoaders == null || _viewLoaders.Count != _images.Count)
            {
                _viewLoaders = new List<Meltavex.Applications.PacsViewer.DicomViewer.Loaders.DicomViewLoader>();
                IEnumerable elems = null;
                lock (_images)
                {
                    // Uses the selection when more than one image is selected, otherwise all
                    // images, and gives each loader its position as index.
                    elems = SelectedImageDocuments.Count <= 1 ?
                        _images.Cast<ImageDocumentViewModel>().ToList() : SelectedImageDocuments;
                }
                int i = 0;
                foreach (ImageDocumentViewModel imageDoc in elems)
                {
                    _viewLoaders.Add(new Meltavex.Applications.PacsViewer.DicomViewer.Loaders.DicomViewLoader(imageDoc.ImageView, i++));
                }
            }
            return _viewLoaders;
        }

        private void FireFramesChanged()
        {
            // Dropping the cache makes GetFramesToLoad rebuild the list before FramesChanged
            // handlers ask for it.
            if (_viewLoaders != null)
            {
                _viewLoaders.Clear();
                _viewLoaders = null;
            }

            if (FramesChanged != null)
            {
                FramesChanged();
            }
        }

        public bool GetMedianWindowLevelValues(out int medianWindow, out int medianLevel)
        {
            medianWindow = medianLevel = 0;

            // Returns the medians of the collected samples, or false with zeros when nothing was
            // sampled. AddImage must have run once so that the sample lists exist.
            if (_WinLevelTrackingData.UniqueCenters() > 0)
            {
                medianWindow = _WinLevelTrackingData.WidthMedian();
                medianLevel = _WinLevelTrackingData.CenterMedian();
                return true;
            }
            return false;
        }
    }
}
