/*
 * Presents one imaging study to the viewer. It wraps a StudyDocument model, keeps the study's
 * image display sets in a locked, ordered ArrayList and its non-image datasets in a separate list,
 * and raises collection, property and load events for the UI. LoadOld drives loading through
 * blocking requests sent to the static NetworkIORequestProcessor: it splits series into display
 * sets and dataset series, starts each child load, then registers the study with a load scheduler.
 * One PresentationStateManager is shared by all children and creates new presentation-state files
 * through CreateDicomFile. Cancel signals ExitEvent, which the load loops poll, and Dispose
 * cancels, saves and then disposes the children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;

using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.WindowsControls.Win32;
using Meltavex.PACS.Services;
using Meltavex.Common.Configuration;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using AnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.AnnotationReferencesProvider;
using IAnnotationManager = Meltavex.Pacs.ViewerDicomImaging.IAnnotationManager;
using IAnnotationReferencesProvider = Meltavex.Pacs.ViewerDicomImaging.IAnnotationReferencesProvider;
using PresentationStateManager = Meltavex.Pacs.ViewerDicomImaging.PresentationStateManager;
using SpineLabelReference = Meltavex.Pacs.ViewerDicomImaging.SpineLabelReference;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Dicom;
using Meltavex.PACS.Data;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Applications.PacsViewer.TeachingStudies;
using Meltavex.Pacs.RequestProcessor;
using static Meltavex.Instrumentation.Logging;
using Microsoft.Practices.Unity;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.Shared.Messaging;


namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.IGraphicsRenderer;
    using IFindingsProvider = Meltavex.Pacs.ViewerDicomImaging.IFindingsProvider;
    using IFinding = Meltavex.Pacs.ViewerDicomImaging.IFinding;
    using DatasetFinding = Meltavex.Pacs.ViewerDicomImaging.DatasetFinding;
    using FindingReportedHandler = Meltavex.Pacs.ViewerDicomImaging.FindingReportedHandler;
    using FindingRequestedHandler = Meltavex.Pacs.ViewerDicomImaging.FindingRequestedHandler;

    /// <summary>
    /// Enumerating this view model yields its display sets from a snapshot, and CollectionChanged
    /// reports inserts, removals and resets of that list. Equality and hashing go by the model's
    /// InstanceUID, so two view models over the same study compare equal.
    /// </summary>
    public class StudyDocumentViewModel : ViewModel<StudyDocument>, IEnumerable, IFindingsProvider, System.Collections.Specialized.INotifyCollectionChanged
    {
        #region Static members

        private static readonly ApplicationSettings _settings = new ApplicationSettings();

        private static List<uint> _commonRequiredTags = new List<uint>(300);
        /// <summary>
        /// Orders studies by StudyDate, oldest first. Both arguments are cast directly, so every
        /// item in the sorted collection must be a StudyDocumentViewModel.
        /// </summary>
        public class StudyDateAscComparer : IComparer
        {
            public StudyDateAscComparer() {}

            /// <summary>
            /// Compares this StudyDocument to another.
            /// </summary>
            public int Compare(object x, object y)
            {
                StudyDocumentViewModel studyX = (StudyDocumentViewModel)x;
                StudyDocumentViewModel studyY = (StudyDocumentViewModel)y;
                return studyX.Model.DocumentData.StudyDate.CompareTo(studyY.Model.DocumentData.StudyDate);
            }
        }
        /// <summary>
        /// Same cast and key as StudyDateAscComparer, but it compares y to x, which gives newest
        /// first.
        /// </summary>
        public class StudyDateDescComparer : IComparer
        {
            public StudyDateDescComparer() { }

            /// <summary>
            /// Compares this StudyDocument to another.
            /// </summary>
            public int Compare(object x, object y)
            {
                StudyDocumentViewModel studyX = (StudyDocumentViewModel)x;
                StudyDocumentViewModel studyY = (StudyDocumentViewModel)y;
                return studyY.Model.DocumentData.StudyDate.CompareTo(studyX.Model.DocumentData.StudyDate);
            }
        }

        /// <summary>
        /// Sorts by study date, oldest first. A study whose patient ID differs from currentStudy's
        /// is given DateTime.MinValue or MaxValue instead of its date, so it lands at one end
        /// rather than mixing in with the current patient's studies.
        /// </summary>
        public class StudyDateAscWithPIDComparer : IComparer
        {
            StudyDocumentViewModel currentStudy = null;

            public StudyDateAscWithPIDComparer(StudyDocumentViewModel currentStudy)
            {
                this.currentStudy = currentStudy;
            }

            public int Compare(object x, object y)
            {
                StudyDocumentViewModel studyX = (StudyDocumentViewModel)x;
                StudyDocumentViewModel studyY = (StudyDocumentViewModel)y;

                DateTime dateX = GetDate(studyX);
                DateTime dateY = GetDate(studyY);

                return dateX.CompareTo(dateY);
            }

            /// <summary>
            /// Picks the end for a study of another patient. Suppose it was shown in an image box
            /// (ID 0 or more) with a lower control ID than the current study: it goes first when
            /// NewStudiesOnLeft is off and last when it is on. Every other such study, including
            /// one never shown (-1), goes to the opposite end. Example with NewStudiesOnLeft off
            /// and a current LastControlID of 3: a study with ID 1 gets MinValue and sorts first,
            /// while IDs 5 or -1 get MaxValue and sort last.
            /// </summary>
            private DateTime GetDate(StudyDocumentViewModel doc)
            {
                if (doc.Model.DocumentData.Patient.ID != currentStudy.Model.DocumentData.Patient.ID)
                {
                    if (doc.LastControlID >= 0 && doc.LastControlID < currentStudy.LastControlID)
                    {
                        if (!App.Instance.Preferences.General.NewStudiesOnLeft)
                            return DateTime.MinValue;
                        else
                            return DateTime.MaxValue;
                    }
                    else
                    {
                        if (!App.Instance.Preferences.General.NewStudiesOnLeft)
                            return DateTime.MaxValue;
                        else
                            return DateTime.MinValue;
                    }
                }
                return doc.Model.DocumentData.StudyDate;
            }
        }
        /// <summary>
        /// Descending counterpart of StudyDateAscWithPIDComparer. GetDate is identical, but Compare
        /// takes y's date before x's, so both the date order and the MinValue/MaxValue ends are
        /// reversed: a foreign study given MinValue sorts last here.
        /// </summary>
        public class StudyDateDescWithPIDComparer : IComparer
        {
            StudyDocumentViewModel currentStudy = null;
            public StudyDateDescWithPIDComparer(StudyDocumentViewModel currentStudy)
            {
                this.currentStudy = currentStudy;
            }

            public int Compare(object x, object y)
            {
                StudyDocumentViewModel studyX = (StudyDocumentViewModel)x;
                StudyDocumentViewModel studyY = (StudyDocumentViewModel)y;

                // dateX holds y's date and dateY holds x's; this swap is what makes the result
                // descending.
                DateTime dateX = GetDate(studyY);
                DateTime dateY = GetDate(studyX);

                return dateX.CompareTo(dateY);
            }

            private DateTime GetDate(StudyDocumentViewModel doc)
            {
                if (doc.Model.DocumentData.Patient.ID != currentStudy.Model.DocumentData.Patient.ID)
                {
                    if (doc.LastControlID >= 0 && doc.LastControlID < currentStudy.LastControlID)
                    {
                        if (!App.Instance.Preferences.General.NewStudiesOnLeft)
                            return DateTime.MinValue;
                        else
                            return DateTime.MaxValue;
                    }
                    else
                    {
                        if (!App.Instance.Preferences.General.NewStudiesOnLeft)
                            return DateTime.MaxValue;
                        else
                            return DateTime.MinValue;
                    }
                }
                return doc.Model.DocumentData.StudyDate;
            }
        }

		/// <summary>
		/// Shared by all instances. DoSynchronousRemotingRequest submits every request to it, so it
		/// has to be assigned before LoadOld runs.
		/// </summary>
		public static IRequestProcessor NetworkIORequestProcessor = null;

        #endregion

        #region Private members
        private bool _isCurrentStudy = false;
        private bool _isSecondStudy = false;
        private bool _startedDictation = false;
        private bool _exactProtocolMatchFound = false;
        private bool _noMatchNotificationShown = false;
        private string _closestModality = null;
        private string _closestAnatomicalArea = null;
        private bool _cached = false;
        private uint _imageSetNumber = 1;
        /// <summary>
        /// One frame-of-reference map per image plane, indexed by the plane value cast to int.
        /// Entries stay null until InitFrameOfReferenceMaps fills them.
        /// </summary>
        private FrameOfReferenceMap[] _forMaps = new FrameOfReferenceMap[3];
        private List<uint> _requiredTags;
        
        /// <summary>
        /// Display sets in the order InsertSeries chooses. Readers and writers lock on this list,
        /// and the enumerator walks a clone taken under that lock.
        /// </summary>
        private ArrayList _series = new ArrayList();
        private List<DatasetSeriesDocumentViewModel> _datasetSeriesList = new List<DatasetSeriesDocumentViewModel>();
        /// <summary>
        /// Critical findings grouped by dataset instance UID; DiscoverDefinedCriticalFindings
        /// rebuilds it.
        /// </summary>
        private Dictionary<string, List<DatasetFinding>> _datasetCriticalFindings = new Dictionary<string, List<DatasetFinding>>();
        private FindingPartType _findingType = FindingPartType.Interpretation;
        private CommentsForm _commentsForm;
        /// <summary>
        /// Becomes true once ShowFindingPart is assigned a value that differs from the current one;
        /// after that the getter stops reading the preference.
        /// </summary>
        private bool _findingPartSet;
        
        /// <summary>
        /// Starts true when the preference to prompt before saving annotations is off, so the
        /// prompt counts as already shown and the default answer, true, applies.
        /// </summary>
        public bool SavePromptShown = !App.Instance.Preferences.General.PromptBeforeSavingAnnotations;
        public bool SavePromptAnswer = true;

        /// <summary>
        /// Same pattern as SavePromptShown: with the frame-of-reference prompt turned off the
        /// warning counts as shown, and the default answer is false.
        /// </summary>
        public bool FrameOfRefWarningShown = !App.Instance.Preferences.General.PromptToAllowDifferentFramesOfReference;
        public bool FrameOfRefWarningAnswer = false;

        public bool ForceReview = false;
        /// <summary>
        /// Running total of images the child series say they expect. LoadOld adds to it for each
        /// child load it starts.
        /// </summary>
        public int NumImagesExpected = 0;

        public bool ShowComments = true;

        public bool FirstImageLoaded;
        public bool AllMappedDisplaySetsVisible;
        /// <summary>
        /// Set by OnModelPropertyChanged the first time State becomes Loaded, so the study-loaded
        /// notifications go out only once per instance.
        /// </summary>
        public bool AllImagesLoaded;

        public DateTime _loadTimeStart = DateTime.MinValue;
        public DateTime _loadTimeEnd = DateTime.MinValue;

        //The control ID of the last ImageBoxControl to show this study
        private int _lastControlID = -1;

        /// <summary>
        /// Use this reference counter to keep track of whether or not a StudyDocumentViewModel
        /// is being viewed in an ImageBox that is actually in the ImageGrid. In the new
        /// StudyTree interface, it's possible for a study to be viewed in a detail pane or thumbnail.
        /// It should still have a StudyDocumentViewModel, but not be viewed for the purposes
        /// of: stream limiting, load prioritization, etc.
        /// </summary>
        private long _visibleRefCount = 0;

        //purposely placed on StudyViewModel so that all series within share the same annotations
        private PresentationStateManager _psManager;

        /// <summary>
        /// Manual-reset event signalled by Cancel. The load loops test it with a zero timeout, so
        /// they stop at the next series instead of blocking. This class never resets it, so once it
        /// is set every later load loop exits at its first check.
        /// </summary>
        protected System.Threading.ManualResetEvent ExitEvent { get; set; }

        #endregion

        #region Delegates and Events

        public delegate void DocumentChangedHandler(StudyDocumentViewModel sender);
        public delegate void SeriesAddedHandler(StudyDocumentViewModel sender, DisplaySetDocumentViewModel newSeries);

        public event DocumentChangedHandler DocumentChanged;
        protected virtual void OnDocumentChanged()
        {
            if (DocumentChanged != null)
                DocumentChanged(this);
        }

        /// <summary>
        /// Reacts only to the model's State. Each change rebuilds Name and re-raises State for this
        /// view model's listeners.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":
                    UpdateName();
                    OnPropertyChanged("State");

                    // AllImagesLoaded keeps the automation and study-event notifications from
                    // repeating when State returns to Loaded later. For example, Save sets State
                    // to Saving and then restores Loaded, which passes through here again.
                    if (State == DocumentState.Loaded && !AllImagesLoaded)
                    {
                        if (Model != null && Model.DocumentData != null)
                        {
                            AllImagesLoaded = true;
                            PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.StudyLoaded);
                            StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.AllImagesLoaded, new BrowserStudyModel
                            {
                                Accession = Model.DocumentData.AccessionNumber,
                                StudyUID = Model.DocumentData.StudyInstanceUID,
                                Modality = Model.DocumentData.Modality
                            });
                        }
                    }
                    break;
            }  
        }

        #endregion

        /// <summary>
        /// The presentation state manager is created first, with CreateDicomFile as its callback
        /// for making new presentation-state files. Then the annotation filter is taken from the
        /// model's user, and finally the model's PropertyChanged is hooked.
        /// </summary>
        public StudyDocumentViewModel(StudyDocument model)
            : base(model)
        {
            IsTracingEnabled = false;
            ExitEvent = new System.Threading.ManualResetEvent(false);

            _psManager = new PresentationStateManager(null, CreateDicomFile);
            UpdateAnnotationFilter();

            InitializeModel(Model);
        }

        /// <summary>
        /// Builds a fresh view model over a clone of the study data and copies the
        /// frame-of-reference maps. Array.CopyTo copies element references, so both instances share
        /// the same map objects. The new instance starts with no display sets or dataset series.
        /// </summary>
        public StudyDocumentViewModel CreateNewInstance()
        {
            //Create a new studyDocument with the same DataSet within the StudyDocumentData.
            StudyDocumentViewModel newstudyDoc = new StudyDocumentViewModel(new StudyDocument(Model.DocumentData.Clone()));

            //Copy over the FrameOfReference values
            _forMaps.CopyTo(newstudyDoc._forMaps, 0);
            return newstudyDoc;
        }

        #region Public properties

        public bool AutoOpened { get; set; }

        private TeachingStudyImages _teachingStudyImages;
        /// <summary>
        /// Created on first access and kept for the life of the view model.
        /// </summary>
        public TeachingStudyImages TeachingStudy
        {
            get 
            {
                if (_teachingStudyImages == null)
                {
                    _teachingStudyImages = new TeachingStudyImages(this);
                }
                return _teachingStudyImages;
            }
        }

        /// <summary>
        /// Each read rebuilds the name from the patient name and DateString through UpdateName,
        /// which assigns it through this property's setter.
        /// </summary>
        public override string Name
        {
            get
            {
                UpdateName();
				return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Builds a new list on every call: files of the display sets first, then files of the
        /// dataset series.
        /// </summary>
        public IEnumerable<DicomFileDocument> DicomFiles
        {
            get
            {
                List<DicomFileDocument> files = new List<DicomFileDocument>();
                foreach (DisplaySetDocumentViewModel displaySet in Series)
                {
                    foreach (DicomFileDocument f in displaySet)
                        files.Add(f);
                }
                foreach (DatasetSeriesDocumentViewModel seriesDataset in DatasetSeriesList)
                {
                    foreach (DicomFileDocument f in seriesDataset)
                        files.Add(f);
                }

                return files;
            }
        }

        public bool IsCurrentStudy
        {
            get
            {
                return _isCurrentStudy;
            }

            // Only a real change does anything. The flag is copied to every current display set,
            // and display sets added later pick it up in AddSeries and InsertSeries.
            set
            {
                if (value != _isCurrentStudy)
                {
                    _isCurrentStudy = value;

                    foreach (DisplaySetDocumentViewModel displaySet in Series)
                        displaySet.IsMemberOfCurrentStudy = _isCurrentStudy;
 
                    OnPropertyChanged("IsCurrentStudy");
                }
            }
        }

        public bool IsSecondStudy
        {
            get
            {
                return _isSecondStudy;
            }

            set
            {
                if (value != _isSecondStudy)
                {
                    _isSecondStudy = value;

                    foreach (DisplaySetDocumentViewModel displaySet in Series)
                        displaySet.IsMemberOfSecondStudy = _isSecondStudy;

                    OnPropertyChanged("IsSecondStudy");
                }
            }
        }

        public bool StartedDictation
        {
            get
            {
                return _startedDictation;
            }

            set
            {
                if (value != _startedDictation)
                {
                    _startedDictation = value;

                    OnPropertyChanged("StartedDictation");
                }
            }
        }

        public DocumentState State
        {
            get
            {
                return Model.State;
            }
        }

        /// <summary>
        /// LoadOld sets this to the number of series descriptions returned, including ones that are
        /// skipped or become dataset series.
        /// </summary>
        public int NumSeriesExpected
        {
            get;
            private set;
        }

        public CommentsForm CommentsForm
        {
            get { return this._commentsForm; }
        }


        /// <summary>
        /// Resolved from the service provider on every access rather than cached. Used when the
        /// data source does not stream images.
        /// </summary>
        ILoadDicomFileFromDataSourceRequestScheduler LoadRequestPrioritizer
        {
            get
            {
                return App.Instance.ServiceProvider.Resolve<ILoadDicomFileFromDataSourceRequestScheduler>();
            }
        }
        /// <summary>
        /// Looked up on every access; the as-cast yields null if the registered service is of a
        /// different type. Used when the data source streams images.
        /// </summary>
        DicomFileLoadRequestPrioritizer StreamingLoadRequestPrioritizer
        {
            get
            {
                return App.Instance.GetServiceProvider("DocumentServiceProvider").Components.ServiceContainer.GetService(typeof(Meltavex.Pacs.DocumentServices.IDicomFileFromDatasourceRequestPrioritizer)) as DicomFileLoadRequestPrioritizer;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// OldDispose runs while the model handler is still attached, so the State changes made by
        /// Cancel and Save still refresh Name and raise State. The handler is detached only
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OldDispose();
                DeinitializeModel(Model);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order matters. Loading is cancelled and the study leaves the scheduler before Save.
        /// Save runs before the children are disposed, so SaveChildren still reaches live display
        /// sets and dataset series.
        /// </summary>
        private void OldDispose()
        {
            Cancel();

            if (this._commentsForm != null)
            {
                this._commentsForm.Dispose();
                this._commentsForm = null;
            }

            RemoveStudyFromRequestScheduler(this);

            UnregisterStudyUIDForNewImageNotifications();

            Save();

            // Dispose of associated datasets translated into Viewer user as images
            lock (this._series)
            {
                foreach (DisplaySetDocumentViewModel displaySet in this)
                    displaySet.Dispose();

                _series.Clear();
                // A single Reset event tells CollectionChanged listeners that the whole list was
                // cleared.
                OnSeriesCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }

            // Dispose of datasets NOT translated into Viewer user as images
            // (primarily things like structured reports)
            lock (this._datasetSeriesList)
            {
                foreach (DatasetSeriesDocumentViewModel seriesDataset in this._datasetSeriesList)
                    seriesDataset.Dispose();

                this._datasetSeriesList.Clear();
            }
        }

        private void InitializeModel(StudyDocument model)
        {
            model.PropertyChanged += OnModelPropertyChanged;
        }

        private void DeinitializeModel(StudyDocument model)
        {
            if (model == null) return;
            model.PropertyChanged -= OnModelPropertyChanged;
        }

        /// <summary>
        /// Opens a study from a study-list item as not explicitly opened.
        /// </summary>
        public StudyDocumentViewModel(PatientStudyItem studyItem)
			: this(studyItem, false)
        {
        }

        /// <summary>
        /// The cached flag and the explicit-open flag are copied after the data-source constructor
        /// has built the model.
        /// </summary>
        public StudyDocumentViewModel(PatientStudyItem studyItem, bool openExplicitly)
            : this(studyItem.DataSource, studyItem.Data)
        {
            _cached = studyItem.Cached;
			OpenedExplicitly = openExplicitly;
        }

        public StudyDocumentViewModel(DataSource dataSource, PatientStudyInfo row)
            : this(new StudyDocument(new PatientStudyDocumentData(row, dataSource))) { }

        /// <summary>
        /// Create a Phony study. Used when loading DICOM file from disk or CD.
        /// </summary>
        /// <param name="image"></param>
        public StudyDocumentViewModel(Meltavex.Libraries.Dicom.DicomFile image, DataSource datasource)
        {
            // Builds the patient and study data from the file's own dataset instead of a query. It
            // ends by setting State to Loaded, which through OnModelPropertyChanged also fires the
            // all-images-loaded notifications.
            ExitEvent = new System.Threading.ManualResetEvent(false);
            _psManager = new PresentationStateManager(null, CreateDicomFile);

            NRPatientModuleIOD patientModule = new NRPatientModuleIOD(image.MyDicomFile.DataSet);
            NRGeneralStudyModuleIOD generalStudyModule = new NRGeneralStudyModuleIOD(image.MyDicomFile.DataSet);

            PatientStudyDocumentData data = new PatientStudyDocumentData();
            data.Datasource = datasource;
            data.Patient.ID = patientModule.PatientID;
            data.Patient.FirstName = patientModule.PatientName.GivenName;
            data.Patient.LastName = patientModule.PatientName.FamilyName;
            data.Patient.Gender = PatientStudyDocumentData.PersonGenderFromString(patientModule.PatientSex);
            data.Patient.DateOfBirth = patientModule.PatientBirthDateTime;
            data.Patient.PatientGroup = patientModule.PatientGroup;
            data.InstitutionName = patientModule.InstitutionName;

            data.StudyInstanceUID = generalStudyModule.StudyInstanceUID;
            data.StudyID = generalStudyModule.StudyID;
            data.StudyDescription = generalStudyModule.StudyDescription;
            data.SiteCode = generalStudyModule.SiteCode;
            data.AccessionNumber = generalStudyModule.AccessionNumber;
            data.StudyDate = generalStudyModule.StudyDateTime;
            
            Model = new StudyDocument(data);

            string modality = string.Empty;
            // modality starts as an empty string and is passed by reference for GetString to fill.
            image.GetString((DicomDataset.Tag)0x00080060, ref modality);
            Model.DocumentData.Modality = modality;

            // Hooked before State is set to Loaded, so the handler sees that transition.
            InitializeModel(Model);
            
            UpdateAnnotationFilter();
            Model.State = DocumentState.Loaded;
        }

        /// <summary>
        /// The control ID of the last ImageBoxControl to show this study
        /// </summary>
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
        /// Reference-counted: each true adds one, each false removes one, and the count is clamped
        /// at zero. Example: two image boxes set true, giving a count of 2. One sets false, the
        /// count drops to 1 and nothing is raised. The second sets false, the count reaches 0, and
        /// Visible plus the StudyClosed automation message are raised. Events fire only when the
        /// count crosses between zero and non-zero.
        /// </summary>
        public bool Visible
        {
            get { return _visibleRefCount > 0; }
            
            set
            {
                bool visWas = (Visible == true);

                if (value)
                {
                    Interlocked.Increment(ref this._visibleRefCount);
                }
                else
                {
                    Interlocked.Decrement(ref this._visibleRefCount);

                    if (this._visibleRefCount < 0)
                        this._visibleRefCount = 0;
                }

                if (Visible != visWas)
                {
                    OnPropertyChanged("Visible");

                    if (Visible == false)
                        PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.StudyClosed, this);
                }
            }
        }

        public bool OpenedExplicitly { get; set; }

		/// <summary>
		/// The AnnotationReferencesProvider controls how annotations will be shown in the viewer.
		/// This setter can be used to set a different IAnnotationReferencesProvider.
		/// </summary>
		private IAnnotationReferencesProvider _annotationReferencesProvider =
			new AnnotationReferencesProvider();

		/// <summary>
		/// Null assignments are ignored; since the field starts with an instance, the getter never
		/// returns null.
		/// </summary>
		public IAnnotationReferencesProvider AnnotationReferencesProvider
		{
			get { return this._annotationReferencesProvider; }
			set
			{
				if (value != null)
				{
					this._annotationReferencesProvider = value;
				}
			}
		}

		private List<SpineLabelReference> _studySpineLabelReferences = new List<SpineLabelReference>();

		public List<SpineLabelReference> StudySpineLabelReferences
		{
			get { return _studySpineLabelReferences; }
			// Null assignments are ignored, so the list reference stays non-null.
			set
			{
				if (value != null)
				{
					_studySpineLabelReferences = value;
				}
			}
		}

		private string _storedFindings = "";

		public string StoredFindings
		{
			get { return _storedFindings; }
			set { _storedFindings = value; }
		}

        /// <summary>
        /// Contains number assigned to image set in hanging protocol. 
        /// </summary>
        public uint ImageSetNumber
        {
            get
            {
                return _imageSetNumber;
            }
            // Unlike the other setters, this one propagates to every display set and raises
            // ImageSetNumberChanged even when the value is unchanged. InsertSeries also stamps
            // this number on each new display set.
            set
            {
                _imageSetNumber = value;

                foreach (DisplaySetDocumentViewModel displaySet in _series)
                    displaySet.ImageSetNumber = _imageSetNumber;

                OnImageSetNumberChanged();
            }        
        }

        /// <summary>
        /// Convert underlying ArrayList to List for easier access. 
        /// </summary>
        public List<DisplaySetDocumentViewModel> Series
        {
            // Returns a new list on each call, in stored order, so callers can change it without
            // affecting the study.
            get
            {
                List<DisplaySetDocumentViewModel> allSeries = new List<DisplaySetDocumentViewModel>(); ;
                foreach (DisplaySetDocumentViewModel displaySet in _series)
                    allSeries.Add(displaySet);

                return allSeries;
            }
        }

        /// <summary>
        /// Convert underlying ArrayList to List sorted by series number and description for easier access. 
        /// </summary>
        public List<DisplaySetDocumentViewModel> SortedSeries
        {
            // A fresh copy sorted with SeriesDocumentComparer; the stored order is left as it is.
            get
            {
                List<DisplaySetDocumentViewModel> allSeries = new List<DisplaySetDocumentViewModel>(); ;
                foreach (DisplaySetDocumentViewModel displaySet in _series)
                    allSeries.Add(displaySet);

                IComparer<DisplaySetDocumentViewModel> comparer = new SeriesDocumentComparer();
                allSeries.Sort(comparer);

                return allSeries;
            }
        }

        /// <summary>
        /// Orders display sets by series number as an integer, then by description. Nulls sort
        /// first. A number whose text does not parse becomes 0, so series "A" ties with series 0
        /// and falls back to description order. Because the comparison is numeric, 2 sorts before
        /// 10.
        /// </summary>
        public class SeriesDocumentComparer : IComparer<DisplaySetDocumentViewModel>
        {
            int IComparer<DisplaySetDocumentViewModel>.Compare(DisplaySetDocumentViewModel x, DisplaySetDocumentViewModel y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                DisplaySetDocumentViewModel lhsSeriesDocument = x as DisplaySetDocumentViewModel;
                DisplaySetDocumentViewModel rhsSeriesDocument = y as DisplaySetDocumentViewModel;

                // first comparing by Series Number
                int lhsSeriesNumber = 0;
                int rhsSeriesNumber = 0;

                int.TryParse(lhsSeriesDocument.DocumentData.SeriesNumber.ToString(), out lhsSeriesNumber);
                int.TryParse(rhsSeriesDocument.DocumentData.SeriesNumber.ToString(), out rhsSeriesNumber);

                int comparisonResult1 = lhsSeriesNumber.CompareTo(rhsSeriesNumber);

                if (comparisonResult1 != 0)
                    return comparisonResult1;

                // then comparing by Series Description
                int comparisonResult2 = lhsSeriesDocument.DocumentData.SeriesDescription.CompareTo(rhsSeriesDocument.DocumentData.SeriesDescription);
                return comparisonResult2;
            }
        }

        public List<DatasetSeriesDocumentViewModel> DatasetSeriesList
        {
            get { return this._datasetSeriesList; }
        }

		/// <summary>
		/// True when any dataset series is of type MeltavexDiagnosticReport.
		/// </summary>
		public bool HasStructuredReport
		{
			get
			{
				return
					this._datasetSeriesList.Any(
						seriesDocumentModel => (seriesDocumentModel.DocumentData.SeriesType == DatasetType.MeltavexDiagnosticReport));
			}
		}

        public event EventHandler HangingProtocolChanged;
        public event EventHandler HangingProtocolChanging;
        public event EventHandler ImageSetNumberChanged;

        #region visible Event

        #endregion visible Event

        public event EventHandler<ProgressChangedEventArgs> CancellingProgressChanged;
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnHangingProtocolChanged()
        {
            if (this.HangingProtocolChanged != null)
                this.HangingProtocolChanged(this, new EventArgs());
        }

        private void OnHangingProtocolChanging()
        {
            if (this.HangingProtocolChanging != null)
                this.HangingProtocolChanging(this, new EventArgs());
        }

        private void OnImageSetNumberChanged()
        {
            if (this.ImageSetNumberChanged != null)
                this.ImageSetNumberChanged(this, new EventArgs());            
        }

        /// <summary>
        /// DispatchEvent is inherited; CancelChildren supplies the percentages.
        /// </summary>
        private void OnCancellingProgressChanged(int progressPercentage)
        {
            this.DispatchEvent(this.CancellingProgressChanged, new ProgressChangedEventArgs(progressPercentage, null));
        }

        private void OnSeriesCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.DispatchEvent(this.CollectionChanged, e);
        }
        #endregion

        // Used by FindingsBrowser to display critical findings
        // associated with a study.
		public Dictionary<string, List<DatasetFinding>> DatasetCriticalFindings
        {
            get { return this._datasetCriticalFindings; }
        }

        /// <summary>
        /// Empty when there is no model. Otherwise it is the study date in the current culture's
        /// short date and short time forms, joined by a space.
        /// </summary>
        public string DateString
        {
            get
            {
                if (this.Model == null)
                    return "";
                return this.Model.DocumentData.StudyDate.ToShortDateString() + " " + this.Model.DocumentData.StudyDate.ToShortTimeString();
            }
        }

        /// <summary>
        /// Formats Strings.StudyDocument.StudyName with the last-name-first patient name and
        /// DateString; the Name setter stores the result.
        /// </summary>
        void UpdateName()
        {
            Name = Model == null ? "" : string.Format(Strings.StudyDocument.StudyName, Model.DocumentData.Patient.ToLastNameFirstNameString(), DateString);       
        }

        #region Critical Finding (hasCriticalFindings)
        /// <summary>
        /// True when any dataset UID has at least one finding. An empty dictionary gives false, for
        /// example before DiscoverDefinedCriticalFindings runs or after it fails early.
        /// </summary>
        public bool HasCriticalFindings
        {
            get 
            {
				List<DatasetFinding> findingList = new List<DatasetFinding>();
				foreach (string key in this.DatasetCriticalFindings.Keys)
				{
					if (this.DatasetCriticalFindings.TryGetValue(key, out findingList) && findingList.Count > 0)
						return true;
				}
				return false; 
            }
        }
        #endregion

        #region Comments
        /// <summary>
        /// Reads the comments by study InstanceUID from the data source. With no data source, the
        /// comments are left untouched. On any exception the error is logged and the comments
        /// become empty.
        /// </summary>
        public void UpdateComments()
        {
            if (Model == null) return;
            try
            {
                if (Model.DocumentData.Datasource != null)
                {
                    IClientPatientData patientData = Model.DocumentData.Datasource.PatientData;
                    Model.DocumentData.Comments = patientData.ReadStudyComments(Model.InstanceUID);
                }
            }
            catch (Exception e)
            {
                Model.DocumentData.Datasource.Logging.Error(string.Format(Strings.StudyDocument.ReadingPatientData, Model.InstanceUID), e, Model.GetContext());
                Model.DocumentData.Comments = "";
            }
        }

        public bool HasComments
        {
            get
            {
                return (Model != null && Model.DocumentData.Comments.Length > 0);
            }
        }

        /// <summary>
        /// Any existing form is disposed first, so there is at most one per study. The form takes
        /// the preference entry indexed by the light box's InstanceNumber. With getFocus false it
        /// is shown on top without taking keyboard focus.
        /// </summary>
        public void ShowCommentsForm(LightBox studyForm, bool getFocus = true)
        {
            if (this._commentsForm != null)
                this._commentsForm.Dispose();

            this._commentsForm = new CommentsForm(studyForm,
                App.Instance.Preferences.General.StudyFormPreferenceList[studyForm.InstanceNumber]
                );
            this._commentsForm.Study = this;
            if (getFocus) this._commentsForm.Show();
            else Win32API.ShowFormTopMostWithoutFocus(this._commentsForm);
        }

        public void CloseCommentsForm()
        {
            if (_commentsForm != null && !_commentsForm.IsDisposed)
                _commentsForm.Close();

        }

        #region Collaboration Status (CollaborationStatus, IsReviewed)
        /// <summary>
        /// Without a model the status reads as New and assignments are ignored.
        /// </summary>
        public StudyStatus CollaborationStatus
        {
            get
            {
                if (Model == null)
                    return StudyStatus.New;
                else
                    return Model.DocumentData.StudyStatus;
            }
            set
            {
                // Only a real change refreshes every image's info label, under the series lock,
                // and raises DocumentChanged.
                if (Model != null && Model.DocumentData.StudyStatus != value)
                {
                    Model.DocumentData.StudyStatus = value;

                    lock (this._series)
                    {
                        // Image Info can be displayed in these cases for particular images. Updating each series's displaySets images so can display appropriate string in Image Info for collaboration status
                        foreach (DisplaySetDocumentViewModel displaySet in this._series)
                            foreach (ImageDocumentViewModel img in displaySet)
                                img.UpdateImageInfoLabel();
                    }

                    this.OnDocumentChanged();
                }             
            }
        }

        public bool IsReviewed
        {
            get
            {
                if (Model != null && Model.DocumentData.StudyStatus == StudyStatus.Reviewed)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// In case the user changes the Collaboration Status as a Peer Group Member, they can later modify back to whatever the document data had originally
        /// </summary>
        public StudyStatus PreviousStudyStatus { get; set; }
        #endregion

        public int SeriesCount
        {
            get
            {
                lock (this._series)
                {
                    return this._series.Count;
                }
            }
        }

        /// <summary>
        /// The indexer takes the same lock again. Monitor locks are re-entrant, so the nested lock
        /// on the same thread does not block.
        /// </summary>
        public DisplaySetDocumentViewModel FirstSeries
        {
            get
            {
                lock (this._series)
                {
                    if (this._series.Count > 0)
                        return this[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Get a series in this study.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public DisplaySetDocumentViewModel this[int idx]
        {
            // Out-of-range indexes, including negatives, throw IndexOutOfRangeException.
            get
            {
                lock (this._series)
                {
                    if (idx < 0 || idx >= this._series.Count)
                        throw new IndexOutOfRangeException(Strings.StudyDocument.IndexOutOfRange);

                    return (DisplaySetDocumentViewModel)this._series[idx];
                }
            }
        }

        #region Event Handlers
        public event SeriesAddedHandler SeriesAdded;
        public event SeriesAddedHandler SeriesRemoved;
        #endregion

        /// <summary>
        /// Make sure all series exist, otherwise create them.
        /// Should only be called after Load().</summary>
        public void AddSeries(DisplaySetDocumentViewModel series)
        {
            // Defaults forceAdd to true.
            AddSeries(series, true);
        }
        /// <summary>
        /// If forceAdd is true or the series is not listed yet, the series goes through
        /// InsertSeries, is parented to this study, and SeriesAdded fires. If forceAdd is false and
        /// an equal series is already present, the images are merged into the stored instance
        /// instead. The study then counts as changed only if some AddImage returns true.
        /// DocumentChanged is raised only when something changed.
        /// </summary>
        public void AddSeries(DisplaySetDocumentViewModel series, bool forceAdd)
        {
            series.IsMemberOfCurrentStudy = this.IsCurrentStudy;
            series.IsMemberOfSecondStudy = this.IsSecondStudy;

            bool dirty = false;
            lock (series)
            {
                // Contains goes by the display set's Equals.
                bool alreadyExists = this._series.Contains(series);
                dirty = forceAdd || !alreadyExists;

                if (dirty)
                {
                    this.InsertSeries(series);
                    series.Parent = this;
                    if (SeriesAdded != null)
                        SeriesAdded(this, series);
                }
                else if (alreadyExists)
                {
                    // Fetches the stored instance, which may be a different object equal to
                    // series, and merges into that one.
                    DisplaySetDocumentViewModel matchingSeries = (DisplaySetDocumentViewModel)this._series[this._series.IndexOf(series)];
                    foreach (ImageDocumentViewModel image in series)
                        dirty |= matchingSeries.AddImage(image, false, false);
                }
            }

            if (dirty)
                OnDocumentChanged();
        }

        /// <summary>
        /// Series that are not listed are ignored. Before removal the study's handler is detached,
        /// so the removed series no longer drives the model's IsDirty. The series is saved after
        /// removal, then SeriesRemoved and DocumentChanged fire.
        /// </summary>
        public void RemoveSeries(DisplaySetDocumentViewModel series)
        {
            lock (series)
            {
                if (this._series.IndexOf(series) >= 0)
                {
                    series.PropertyChanged -= OnSeriesPropertyChanged;
                    this._series.Remove(series);
                    OnSeriesCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, series));
                    series.Save();
                    if (this.SeriesRemoved != null)
                        this.SeriesRemoved(this, series);

                    OnDocumentChanged();
                }
            }
        }

        /// <summary>
        /// Duplicates are ignored. The study's presentation state manager serves each dataset
        /// series as both its presentation-state manager and its annotation manager, so all series
        /// share one set of annotations.
        /// </summary>
        public void AddDatasetSeries(DatasetSeriesDocumentViewModel sr)
        {
            if (!this._datasetSeriesList.Contains(sr))
            {
                if (this._psManager != null)
                {
                    sr.PresentationStateManager = this._psManager;
                    sr.AnnotationManager = this._psManager;
                }
                this._datasetSeriesList.Add(sr);
            }
        }

        /// <summary>
        /// Combined selection across all display sets, built over the enumerator's snapshot.
        /// </summary>
        public ArrayList SelectedImageDocuments
        {
            get
            {
                ArrayList selectedImageDocumentList = new ArrayList();
                foreach (DisplaySetDocumentViewModel seriesDocument in this)
                    selectedImageDocumentList.AddRange(seriesDocument.SelectedImageDocuments);

                return selectedImageDocumentList;
            }
        }

        /// <summary>
        /// An error in one display set is logged and does not stop syncing the rest.
        /// </summary>
        public void SyncWithImage(ImageDocumentViewModel refDoc, Vector3D refPoint, bool crossLocalizing)
        {
            foreach (DisplaySetDocumentViewModel displaySet in this)
            {
                try
                {
                    displaySet.SyncWithImage(refDoc, refPoint, crossLocalizing);
                }
                catch (Exception error)
                {
                    if (Model != null)
                    {
                        Model.DocumentData.Datasource.Logging.Error(Strings.StudyDocument.SyncingImages, error, Model.GetContext());
                    }
                }
            }
        }

        /// <summary>
        /// Authorization is checked first. A negative ClosestPlane means no plane, and images in
        /// different planes are not synced. Otherwise the map for that plane links the two images'
        /// slices.
        /// </summary>
        public void SetSync(ImageDicomFileDocumentViewModel ourImage, ImageDicomFileDocumentViewModel theirImage)
        {
            App.Instance.Authorize(NovaPacsPermission.SynchronizeReferenceLines);
            if ((int)ourImage.ClosestPlane < 0)
                return;

            if (ourImage.ClosestPlane != theirImage.ClosestPlane)
                return;

            InitFrameOfReferenceMaps();

            this._forMaps[(int)ourImage.ClosestPlane].SyncSlices(ourImage, theirImage);
        }
        
        /// <summary>
        /// Returns 0 when theirImage has no plane. Otherwise the offset between ourFOR and
        /// theirImage's frame of reference comes from the map for that plane.
        /// </summary>
        public float GetSliceLocOffset(string ourFOR, ImageDicomFileDocumentViewModel theirImage)
        {
            if ((int)theirImage.ClosestPlane < 0)
                return 0f;

            InitFrameOfReferenceMaps();

            return this._forMaps[(int)theirImage.ClosestPlane].GetSliceLocationOffset(ourFOR, theirImage.FrameOfReferenceUID);
        }

        /// <summary>
        /// The same PresentationStateManager is exposed here and given to every dataset series, so
        /// annotations are shared across the whole study.
        /// </summary>
        public IAnnotationManager AnnotationManager
        {
            get { return this._psManager; }
        }

        public IOrientationManager OrientationManager
        {
            get { return this._psManager.OrientationManager; }
        }

        #endregion

        #region Equality

        /// <summary>
        /// Two view models are equal when their models' InstanceUIDs match; without a model this
        /// falls back to base equality. GetHashCode follows the same rule, so Contains, IndexOf and
        /// dictionaries stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            StudyDocumentViewModel obj2 = obj as StudyDocumentViewModel;
            if (obj2 != null)
                if (this.Model != null)
                    return this.Model.InstanceUID.Equals(obj2.Model.InstanceUID);
                else
                    return base.Equals(obj);
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (this.Model != null)
                return this.Model.InstanceUID.GetHashCode();

            return base.GetHashCode();
        }

        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// Clones the list under the lock and enumerates the clone. Callers iterate without holding
        /// the lock, and inserts or removals made during a loop do not affect it.
        /// </summary>
        public IEnumerator GetEnumerator()
        {          
            lock (this._series)
            {
                return new StudyEnumerator((ArrayList)this._series.Clone());
            }
        }
        #endregion

        #region IFindingsProvider implementation

        /// <summary>
        /// Draws each dataset series' findings over the image, passing the current ShowFindingPart.
        /// </summary>
        void IFindingsProvider.Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame)
        {
            foreach (DatasetSeriesDocumentViewModel seriesDataset in this._datasetSeriesList)
            {
                seriesDataset.Draw(g, clientRect, destRect, imageRect, datasetUIDs, frame, ShowFindingPart);
            }
        }

        public FindingPartType ShowFindingPart
        {
            // On first read the value comes from the SRFindingType preference. The flag is set
            // only when the setter sees a different value. If the preference equals the current
            // value, the preference is read again on each get until a different value is assigned.
            get
            {
                if (!_findingPartSet)
                    this.ShowFindingPart = App.Instance.Preferences.Tool.SRFindingType;
                return this._findingType;
            }
            set
            {
                if (value != _findingType)
                {
                    _findingType = value;
                    _findingPartSet = true;
                    OnPropertyChanged("ShowFindingPart");
                }
            }
        }

        /// <summary>
        /// The explicit interface members forward to the protected On methods, which raise the
        /// public events.
        /// </summary>
        void IFindingsProvider.Request(string type, string name)
        {
            this.OnFindingRequested(type, name);
        }

        void IFindingsProvider.Report(string datasetUID, IFinding finding)
        {
            this.OnFindingReported(datasetUID, finding);
        }

        public event FindingRequestedHandler FindingRequested;
        public event FindingReportedHandler FindingReported;

        protected virtual void OnFindingRequested(string type, string name)
        {
            if (this.FindingRequested != null)
                this.FindingRequested(type, name);
        }

        protected virtual void OnFindingReported(string datasetUID, IFinding finding)
        {
            if (this.FindingReported != null)
                this.FindingReported(datasetUID, finding);
        }
        #endregion

		/// <summary>
		/// Marks the model Loading, checks that a remote study exists, and builds the series lists
		/// if they are empty. It then fetches teaching-file and critical-finding data, starts each
		/// child's LoadOld, and finally hands the study to a load scheduler. Any exception sets
		/// State to Error. IsDirty is cleared and DocumentChanged raised in every case.
		/// </summary>
		public void LoadOld()
		{
            try
            {
                // Returns without changing State when there is no model or the view model is
                // disposing or disposed.
                if (this.Model == null || this.IsDisposed || this.IsDisposing) return;

                Model.State = DocumentState.Loading;

                DelegateRequest dr = null;
                // Only remote sources announce the open and verify the study. If the data source
                // returns no study for this UID, the load fails with NoSeries and ends in the
                // Error state.
                if (Model != null && Model.DocumentData != null && Model.DocumentData.Datasource != null && Model.DocumentData.Datasource.Type == DataSource.SourceType.Remote)
                {
                    StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.OpenStudy, new BrowserStudyModel 
                    {
                             Accession = Model.DocumentData.AccessionNumber,
                             StudyUID = Model.DocumentData.StudyInstanceUID,
                             Modality = Model.DocumentData.Modality
                    }); 

                    if (Model.DocumentData.Datasource.PatientData.ReadStudiesByUID(this.Model.InstanceUID).Count == 0)
                        throw new ApplicationException(Strings.StudyDocument.NoSeries);                            
                }

                // Series are read only when none are listed yet, so a repeated call, for example
                // after a merge, reuses the existing lists.
                if (this._series.Count == 0)
                {
                    IClientPatientData patientData = this.Model.DocumentData.Datasource.PatientData;
                    List<SeriesStudyInfo> seriesList = null;
                    
                    // An offline source without series-level queries gives an empty list, so
                    // NumSeriesExpected becomes 0 and no series are added here.
                    if (Model.DocumentData.Datasource.Type == DataSource.SourceType.Offline && !App.Instance.AppSettings.AllowSeriesLevelDICOMQuery)
                    {
                        seriesList = new List<SeriesStudyInfo>();
                    }
                    else
                    {
                        // The read runs on the request processor while this thread waits. The list
                        // is taken from StateData once the request has completed.
                        dr = new DelegateRequest(delegate() { return patientData.ReadSeriesForStudy(this.Model.InstanceUID); });

                        this.DoSynchronousRemotingRequest(dr);
                        if (dr.State == RequestState.Completed)
                        {
                            seriesList = dr.StateData as List<SeriesStudyInfo>;
                        }
                    }

                    this.NumSeriesExpected = seriesList.Count();

                    foreach (SeriesStudyInfo seriesInfo in seriesList)
                    {
                        // Break if the StudyDocument was cancelled for some reason
                        if (this.ExitEvent.WaitOne(0, false))
                            break;

                        // ViewerCommands series are skipped entirely; they are neither displayed
                        // nor kept as datasets.
                        if (seriesInfo.Type == (int)DatasetType.ViewerCommands) continue;

                        // this is a display set                         
                        if (seriesInfo.Type == (int)DatasetType.Image || 
                            seriesInfo.Type == (int)(DatasetType.OrientationGraphics) || 
                            (seriesInfo.Modality.ToUpper() == "DOC"))
                        {
                            // Images, orientation graphics and series whose modality upper-cases
                            // to DOC become display sets. InsertSeries runs under the series lock
                            // and ignores a series whose SeriesInstanceUID is already listed.
                            // Every other type becomes a dataset series.
                            DisplaySetDocumentViewModel newSeries = new DisplaySetDocumentViewModel(this, seriesInfo);

                            newSeries.IsMemberOfCurrentStudy = this.IsCurrentStudy;
                            newSeries.IsMemberOfSecondStudy = this.IsSecondStudy;

                            lock (_series)
                            {
                                this.InsertSeries(newSeries);
                            }
                        }
                        else
                        {
                            // this is a dataset
                            this.AddDatasetSeries(new DatasetSeriesDocumentViewModel(this, seriesInfo));
                        }
                    }
                }

                //If we have multiple duplicate requests to GetTeachingFileInprogressInfo, we form a queue. This says to only 
                //request this queue when the study is actually fully on the screen.
                dr = new DelegateRequest(delegate() {
                                                        this.TeachingStudy.GetTeachingFileInprogressInfo();
                }); 
                // Both this request and the critical-findings request block the loading thread
                // until they finish, and an error from either aborts the load into Error.
                DoSynchronousRemotingRequest(dr);

                dr = new DelegateRequest(delegate() {
                    DiscoverDefinedCriticalFindings();
                });
                DoSynchronousRemotingRequest(dr);

                // Dataset series are started before display sets. Each child started here adds its
                // expected image count to NumImagesExpected and has its IsDirty watched.
                foreach (DatasetSeriesDocumentViewModel seriesDataset in this._datasetSeriesList)
                {
                    // Break if the StudyDocument was cancelled for some reason
                    if (this.ExitEvent.WaitOne(0, false))
                        break;

                    // important! We must check that dataset is not already 
                    // loaded because this function can be invoked as 
                    // a result of a merge.
                    if (seriesDataset.State != DocumentState.Loaded &&
                        seriesDataset.State != DocumentState.Loading)
                    { 
                        seriesDataset.LoadOld();
                        NumImagesExpected += seriesDataset.NumExpectedImages;
                        seriesDataset.PropertyChanged += OnSeriesPropertyChanged;
                    }
                }

                // Walks a snapshot of the display sets, so display sets inserted while this loop
                // runs are not started here.
                foreach (DisplaySetDocumentViewModel displaySet in this)
                {
                    // Break if the StudyDocument was cancelled for some reason
                    if (this.ExitEvent.WaitOne(0, false))
                        break;

                    // important! We must check that display set is not already 
                    // loaded because this function can be invoked as a result of a merge.
                    if (displaySet.State != DocumentState.Loaded &&
                        displaySet.State != DocumentState.Loading)
                    {
                        displaySet.LoadOld();
                        NumImagesExpected += displaySet.NumExpectedImages;
                        displaySet.PropertyChanged += OnSeriesPropertyChanged;
                    }
                }

                this.Trace("LoadOld", string.Format("Number of series loaded for study: {0} - {1}", _series.Count + _datasetSeriesList.Count, this.ToString()));

                // NOTE: Until the problem with streaming in sync (i.e. problem with DicomStream
                //       supporting multiple iterators) is solved, the function below must not 
                //       use streaming because multiple LoadOld requests might be pending, in
                //       which case we would end up with a crash.
                if (Model.DocumentData.Datasource != null && Model.DocumentData.Datasource.PatientData is Meltavex.PACS.Data.DicomPatientData)
                {
                    ((Meltavex.PACS.Data.DicomPatientData)Model.DocumentData.Datasource.PatientData).SubscribeToNewDatasetReceivedJustOnce(Meltavex.Pacs.PacsViewer.App.Instance.MainForm.InsertDataset);
                    // For DICOM sources, MainForm.InsertDataset is subscribed before the retrieve
                    // starts. The study is marked Loaded as soon as the retrieve call returns.
                    Model.DocumentData.Datasource.PatientData.RetrieveDicomFiles(Model.DocumentData.Patient.PatientGroup, Model.DocumentData.Patient.ID, Model.InstanceUID, Model.DocumentData.Modality);
                    Model.State = DocumentState.Loaded;
                }

                // Scheduler registration runs on a separate task, so LoadOld returns without
                // waiting for it. AddStudyToRequestScheduler chooses which scheduler.
                Task addToScheduler = new Task(() =>
                {
                    AddStudyToRequestScheduler(this);
                });
                addToScheduler.Start();
            }
            catch
            {
                // Any failure ends here, including the NoSeries check and errors rethrown by
                // DoSynchronousRemotingRequest.
                if (Model != null)
                    Model.State = DocumentState.Error;
            }
            finally
            {
                // IsDirty is cleared after every load attempt, successful or not, so a later Save
                // skips UpdateStudy unless something marks the study dirty again.
                if (Model != null)
                    Model.IsDirty = false;
                OnDocumentChanged();
            }
		}

        /// <summary>
        /// Rebuilds the findings dictionary from the data source. It is cleared first, then each
        /// record is appended to the list for its dataset InstanceUID, creating the list the first
        /// time that UID appears. Two records for one dataset give one key with two findings. On
        /// failure a warning is logged, and whatever was added before the exception stays.
        /// </summary>
        public void DiscoverDefinedCriticalFindings()
        {
            _datasetCriticalFindings.Clear();

            if (Model == null) 
                return;

            try
            {         
                    foreach (DatasetsCriticalFindingsStudyInfo ci in Model.DocumentData.Datasource.PatientData.ReadDatasetsCriticalFindingsDetailsByStudyUID(Model.InstanceUID))
                    {
                        DatasetFinding mod = new DatasetFinding(ci.ModifiedDate)
                        {
                            UserID = ci.UserID,
                            Finding = ci.Finding,
                            DatasetInstanceUID = ci.InstanceUID
                        };
                        if (!this._datasetCriticalFindings.ContainsKey(ci.InstanceUID))
                            this._datasetCriticalFindings.Add(ci.InstanceUID, new List<DatasetFinding>());

                        this._datasetCriticalFindings[ci.InstanceUID].Add(mod);
                    }

            }
            catch (Exception e)
            {
                Model.DocumentData.Datasource.Logging.Warning(Strings.CriticalFindings.CriticalFindingRetrievalFailure, e, new StudyContext { PatientGroup = Model.DocumentData.Patient.PatientGroup, PatientID = Model.DocumentData.Patient.ID, Accession = Model.DocumentData.AccessionNumber, Modality = Model.DocumentData.Modality });
            }
        }

        public bool Cached
        {
            get { return this._cached; }
        }

        /// <summary>
        /// Allows the Client Sync Service to push updates to known Studies during the application session.
        /// </summary>
        public void RegisterWithClientSyncService()
        {
            if (Model == null)
            {
                return;
            }

            // A failure is only logged at verbose level and does not affect opening the study.
            try
            {
                if (App.Instance.MainForm.ClientSyncNotifier != null)
                {
                    App.Instance.MainForm.ClientSyncNotifier.AddOpenStudyUID(Model.InstanceUID);
                }
            }
            catch (Exception error)
            {
                Model.DocumentData.Datasource.Logging.Verbose("Unable to notify the Client Sync Service that a study was opened.", error.Message, Model.GetContext());
            }
        }

        public bool ExactProtocolMatchFound
        {
            get { return this._exactProtocolMatchFound; }
            set { this._exactProtocolMatchFound = value; }
        }

        /// <summary>
        /// Scans the display sets over a snapshot and stops at the first image not yet viewed; a
        /// study with no images gives false.
        /// </summary>
        public bool HasUnviewedImages
        {
            get
            {
                foreach (DisplaySetDocumentViewModel displaySet in this)
                    foreach (ImageDocumentViewModel image in displaySet)
                        if (!image.HasBeenViewed)
                            return true;

                return false;
            }
        }

        public bool NoMatchNotificationShown
        {
            get { return this._noMatchNotificationShown; }
            set { this._noMatchNotificationShown = value; }
        }

        public List<uint> RequiredTags
        {
            get { return _requiredTags; }
        }

        public string ClosestModality
        {
            get { return _closestModality; }
            set { _closestModality = value; }
        }

        public bool HasClosestModality
        {
            // Null and empty both count as absent.
            get { return _closestModality != null && _closestModality.Length > 0; }
        }

        public string ClosestAnatomicalArea
        {
            get { return _closestAnatomicalArea; }
            set { _closestAnatomicalArea = value; }
        }

        public bool HasClosestAnatomicalArea
        {
            // Null and empty both count as absent.
            get { return _closestAnatomicalArea != null && _closestAnatomicalArea.Length > 0; }
        }

        /// <summary>
        /// Logs a verbose trace line, "method: message".
        /// </summary>
        private void Trace(string method, string message)
        {
            Meltavex.Instrumentation.Logging.Default.Verbose(string.Format("{0}: {1}", method, message));
        }

        /// <summary>
        /// Nested format: first and last name fill PatientNameDetail, which together with the
        /// patient ID and accession number fills PatientName. LoadOld's trace line uses this text.
        /// </summary>
        public override string ToString()
        {
            if (Model != null)
            {
                return string.Format(Strings.StudyDocument.PatientName,
                    string.Format(Strings.StudyDocument.PatientNameDetail, Model.DocumentData.Patient.FirstName, Model.DocumentData.Patient.LastName),
                    Model.DocumentData.Patient.ID, Model.DocumentData.AccessionNumber);
            }
            else return "";
        }

        public bool AreStudiesFromDifferentPatientsVisible { get; set; }
        public bool IsTabarFilterEnabled { get; set; }

        /// <summary>
        /// Delegates to the teaching study, which is created on first use, and matches on image and
        /// series UIDs.
        /// </summary>
        public bool IsTeachingStudyImage(string imageUID, string seriesUID, string studyUID)
        {
            return TeachingStudy.ContainsSeriesImageUID(imageUID, seriesUID);
        }

        #region Private methods


        /// <summary>
        /// Checks only the first slot, because all three maps are created together: a null first
        /// entry means none exist yet. Maps copied in by CreateNewInstance are already present and
        /// are kept.
        /// </summary>
        private void InitFrameOfReferenceMaps()
        {
            if (_forMaps[0] == null)
                for (int i = 0; i < _forMaps.Length; i++)
                    _forMaps[i] = new FrameOfReferenceMap();
        }

        #region //InsertSeries
        /// <summary>
        /// Inserts the given series into the _series arrayList at the position 
        /// determined by its series number.
        /// </summary>
        /// <param name="series"></param>
        private void InsertSeries(DisplaySetDocumentViewModel seriesDoc)
        {
            // A series whose SeriesInstanceUID is already listed is ignored, so nothing is
            // subscribed or inserted twice for one UID.
            if (_series != null && _series.Cast<DisplaySetDocumentViewModel>().Any(displaySet => displaySet.DocumentData.SeriesInstanceUID == seriesDoc.DocumentData.SeriesInstanceUID)) // a SeriesDocument with seriesDoc.SeriesInstanceUID already exists
                return;

            // The new display set takes the study's image set number and current/second-study
            // flags, and the study starts listening for its IsDirty.
            seriesDoc.ImageSetNumber = this.ImageSetNumber;
            seriesDoc.IsMemberOfCurrentStudy = this.IsCurrentStudy;
            seriesDoc.IsMemberOfSecondStudy = this.IsSecondStudy;
            seriesDoc.PropertyChanged += OnSeriesPropertyChanged;

            int index = 0;
            // The position comes from comparing formatted number-and-description text, not
            // numbers. Because the comparison is between strings, "10 Axial" sorts before "2
            // Axial" if the format starts with the number. SortedSeries gives numeric order
            // instead.
            string seriesDocToInsert = string.Format(Strings.StudyDocument.SeriesNumberAndDescription, seriesDoc.DocumentData.SeriesNumber, seriesDoc.DocumentData.SeriesDescription).Trim();
            // If the trimmed text is empty, the series is appended, and the Add event reports the
            // last index.
            if (seriesDocToInsert.Length == 0)
            {
                _series.Add(seriesDoc);
                OnSeriesCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, seriesDoc, _series.Count - 1));
                return;  //if the title of the study is an empty string, add at the end
            }
            // Finds the first listed entry whose text is greater than or equal to the new one, and
            // the new series goes before it. Example: entries "1", "3", "5" with a new "4" stop at
            // "5", giving index 2.
            foreach (DisplaySetDocumentViewModel doc in this._series)
            {
                string oldSeriesDoc = string.Format(Strings.StudyDocument.SeriesNumberAndDescription, doc.DocumentData.SeriesNumber, doc.DocumentData.SeriesDescription).Trim();
                if (seriesDocToInsert.CompareTo(oldSeriesDoc) <= 0)
                {
                    break;
                }
                index++;         
            }
            DisplaySetDocumentViewModel temp = _series.Cast<DisplaySetDocumentViewModel>().FirstOrDefault(displaySet => displaySet.DocumentData.SeriesInstanceUID == seriesDoc.DocumentData.SeriesInstanceUID);

            if (temp != null)
            {
                _series.Remove(temp);
                OnSeriesCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, temp, index));
            }

            _series.Insert(index, seriesDoc);
            OnSeriesCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, seriesDoc, index));
        }
        #endregion

        /// <summary>
        /// Forwards only IsDirty changes from display sets and dataset series. The study's IsDirty
        /// mirrors whichever child changed last, so a child turning clean also clears the study
        /// flag.
        /// </summary>
        void OnSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DicomDocument series = sender as DicomDocument;
            switch (e.PropertyName)
            {
                case "IsDirty":
                    OnSeriesNeedsSavingChanged(series, series.IsDirty);
                    break;
            }
        }

        /// <summary>
        /// Called by series when they need saving. This function propagates that information
        /// up to the main StudyModel.
        /// </summary>
        /// <param name="sender">DicomSeries</param>
        protected void OnSeriesNeedsSavingChanged(DicomDocument sender, bool needsSaving)
        {
            if (this.Model == null) return;

            this.Model.IsDirty = needsSaving;
        }

        /// <summary>
        /// A failure is logged as a warning, so disposal goes on.
        /// </summary>
        private void UnregisterStudyUIDForNewImageNotifications()
        {
            if (Model == null) return;

            if (App.Instance.MainForm.ClientSyncNotifier != null)
            {
                try
                {
                    App.Instance.MainForm.ClientSyncNotifier.RemoveOpenStudyUID(Model.InstanceUID);
                }
                catch (Exception e)
                {
                    Meltavex.Instrumentation.Logging.Default.Warning(string.Format("Client Sync Service unavailable: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Annotation.UsersToShow is static and shared by every study. When other users'
        /// annotations are shown, the list is cleared. Otherwise this study's data-source user name
        /// is added once, and names added by other studies stay in the list.
        /// </summary>
        public void UpdateAnnotationFilter()
        {
            if (App.Instance.Preferences.General.ShowOtherUsersAnnotations)
            {
                Annotation.UsersToShow.Clear();
                return;
            }

            string username = Model == null ? "" : Model.DocumentData.Datasource.UserName;
            if (!string.IsNullOrEmpty(username) && !Annotation.UsersToShow.Contains(username)) Annotation.UsersToShow.Add(username);
        }

        /// <summary>
        /// State is Saving while SaveData runs and is restored in finally, even if SaveData throws.
        /// Each switch raises State through OnModelPropertyChanged.
        /// </summary>
        public void Save()
        {
            if (Model == null) return;

            DocumentState state = this.Model.State;
            this.Model.State = DocumentState.Saving;
            try
            {
                SaveData();
            }
            finally
            {
                this.Model.State = state;
            }
        }

        /// <summary>
        /// UpdateStudy runs only when the study is dirty and its patient data is
        /// NovaPacsPatientData. HasKeyImages is set from the first display set flagged as key
        /// images: true when that set holds any images. Children are saved either way.
        /// </summary>
        private void SaveData()
        {
            if (Model == null) return;

            if (this.Model.IsDirty && Model.DocumentData.Datasource != null && Model.DocumentData.Datasource.PatientData is NovaPacsPatientData)
            {
                // Determine if there are Key Images
                foreach (DisplaySetDocumentViewModel displaySet in this)
                {
                    if (displaySet.DocumentData.IsKeyImages)
                    {
                        Model.DocumentData.HasKeyImages = (displaySet.ImageCount != 0);
                        break;
                    }
                }

                Model.DocumentData.Datasource.PatientData.UpdateStudy(this.Model.InstanceUID, Model.DocumentData.HasKeyImages, this.Model.DocumentData.IsTeachingFile);
            }

            SaveChildren();
        }

        /// <summary>
        /// Presentation states are saved before each display set and dataset series.
        /// </summary>
        protected void SaveChildren()
        {
            //the presentation states don't belong to the model, they belong to the view
            _psManager.Save();

            foreach (DisplaySetDocumentViewModel doc in this)
                doc.Save();

            foreach (DatasetSeriesDocumentViewModel l in this._datasetSeriesList)
                l.Save();

        }

        /// <summary>
        /// Signals ExitEvent first so running load loops stop. The study then shows Cancelling
        /// while it leaves the scheduler and its children cancel, and afterwards the previous State
        /// is restored.
        /// </summary>
        public void Cancel()
        {
            if (this.Model == null) return;

            DocumentState state = this.Model.State;

            this.ExitEvent.Set();
            this.Model.State = DocumentState.Cancelling;
            RemoveStudyFromRequestScheduler(this);
            CancelChildren();

            this.Model.State = state;
        }

        /// <summary>
        /// Every child is cancelled even if earlier ones throw. Exceptions are collected and thrown
        /// together as one AggregateException at the end. Progress counts display sets and dataset
        /// series together.
        /// </summary>
        protected void CancelChildren()
        {
            List<Exception> caughtExceptions = null;
            int seriesCounter = 0;
            int totalSeries = this.SeriesCount + this.DatasetSeriesList.Count;
            foreach (DisplaySetDocumentViewModel displaySet in this)
            {
                try
                {
                    displaySet.Cancel();
                }
                catch (Exception e)
                {
                    if (caughtExceptions == null) caughtExceptions = new List<Exception>();
                    caughtExceptions.Add(e);
                }
                finally
                {
                    seriesCounter++;
                    // The percentage is truncated to an int. Example: three display sets and one
                    // dataset series give a total of 4, so progress reports 25, 50, 75 and 100.
                    int progressPercentage = (int)(((float)seriesCounter / (float)totalSeries) * 100.0);
                    this.OnCancellingProgressChanged(progressPercentage);
                }
            }

            foreach (DatasetSeriesDocumentViewModel seriesDataset in this.DatasetSeriesList)
            {
                try
                {
					seriesDataset.Cancel();
				}
                catch (Exception e)
                {
                    if (caughtExceptions == null)
                        caughtExceptions = new List<Exception>();
                    caughtExceptions.Add(e);
                }
                finally
                {
                    seriesCounter++;
                    int progressPercentage = (int)(((float)seriesCounter / (float)totalSeries) * 100.0);
                    this.OnCancellingProgressChanged(progressPercentage);
                }
            }

            // When there were children, a final 100 is reported even though the last loop step
            // already reached it. With no children, nothing is reported.
            if (totalSeries > 0) this.OnCancellingProgressChanged(100);

            if (caughtExceptions != null)
                throw new AggregateException(caughtExceptions);
		}

        /// <summary>
        /// Callback given to the PresentationStateManager. It builds a new presentation-state DICOM
        /// file for this study, registers a matching dataset series, and returns the file. Only the
        /// grayscale and color softcopy presentation-state classes pass the modality step; any
        /// other class throws NotImplementedException. Without a model it returns null.
        /// </summary>
        private Meltavex.Common.DicomData.DicomFile CreateDicomFile(Meltavex.Common.DicomData.AbstractSyntax sopClass)
        {
            if (null == this.Model) return null;

            Meltavex.Common.DicomData.DicomFile dcmFile = new Meltavex.Common.DicomData.DicomFile();

            // 1) Fill dicom file meta data
            MetaDataIod metadata = dcmFile.MetaData;

            metadata.ImplementationClassUid = new Uid("1.2.840.114051.6.0");
            metadata.ImplementationVersionName = "MeltaVex 6.0";
            metadata.MediaStorageSopClassUid = sopClass;
            metadata.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;

            // 2) Fill dicom patient info
            NRPatientModuleIOD patientModule = new NRPatientModuleIOD(dcmFile.DataSet);
            // Length checks are turned off, so patient values copied from the model are stored as
            // they are.
            patientModule.CheckStringLengthRequirements = false;
            patientModule.PatientID = Model.DocumentData.Patient.ID;
            patientModule.PatientName.GivenName = Model.DocumentData.Patient.FirstName;
            patientModule.PatientName.FamilyName = Model.DocumentData.Patient.LastName;
            // Any gender other than male or female is written as O.
            if ((int)Model.DocumentData.Patient.Gender == (int)Meltavex.Pacs.Documents.Models.PersonGender.Male)
                patientModule.PatientSex = "M";
            else if ((int)Model.DocumentData.Patient.Gender == (int)Meltavex.Pacs.Documents.Models.PersonGender.Female)
                patientModule.PatientSex = "F";
            else
                patientModule.PatientSex = "O";
            patientModule.PatientBirthDateTime = Model.DocumentData.Patient.DateOfBirth;
            patientModule.InstitutionName = Model.DocumentData.InstitutionName;

            // 3) Fill dicom general equipment info			
            GeneralEquipmentModuleIOD generalEquipment = new GeneralEquipmentModuleIOD(dcmFile.DataSet);
            generalEquipment.Manufacturer = "";

            // 4) Fill dicom study info
            NRGeneralStudyModuleIOD studyModule = new NRGeneralStudyModuleIOD(dcmFile.DataSet);
            studyModule.CheckStringLengthRequirements = false;
            studyModule.StudyDateTime = Model.DocumentData.StudyDate;

            studyModule.ReferringPhysiciansName.GivenName = "";
            studyModule.ReferringPhysiciansName.FamilyName = "";

            if (!string.IsNullOrEmpty(Model.DocumentData.ReferringPhysician.FirstName))
            {
                studyModule.ReferringPhysiciansName.GivenName = Model.DocumentData.ReferringPhysician.FirstName;
            }
            if (!string.IsNullOrEmpty(Model.DocumentData.ReferringPhysician.LastName))
            {
                studyModule.ReferringPhysiciansName.FamilyName = Model.DocumentData.ReferringPhysician.LastName;
            }
            studyModule.StudyID = Model.DocumentData.StudyID;
            studyModule.StudyDescription = Model.DocumentData.StudyDescription;

            // 5) Fill dicom series info
            GeneralSeriesModuleIOD seriesModule = new GeneralSeriesModuleIOD(dcmFile.DataSet);
            // A new series UID is generated on every call, and the instance UID is that UID with
            // ".1" appended, so each presentation state sits alone in its own series.
            seriesModule.SeriesInstanceUID = new Meltavex.Common.DicomData.Uid(DicomDataset.GenerateUID());
            seriesModule.SeriesNumber = 1;

            // 5.1) Set series modality according to SOP class UID
            if (sopClass == WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage ||
                sopClass == WellKnownASNs.ColorSoftcopyPresentationStateStorage)
                seriesModule.Modality = "PR";
            else
                throw new NotImplementedException("Dicom dataset cannot be created for specified SOP class.");

            // 6) Fill SOP Common Module IOD
            Uid instanceUID = new Uid(string.Format("{0}.1", seriesModule.SeriesInstanceUID.AsString));
            SOPCommonModuleIOD sopModule = new SOPCommonModuleIOD(dcmFile.DataSet);
            sopModule.SOPClassUID = sopClass;
            sopModule.InstanceNumber = 1;
            sopModule.InstanceCreationDateTime = DateTime.Now;

            metadata.MediaStorageSopInstanceUid = instanceUID;
            sopModule.SOPInstanceUID = instanceUID;

            // All dicom info is filled at this point

            // Populate the extraInfo section of the 'common source relative' form of the  dicomfile metadata 
            Meltavex.Libraries.Dicom.DicomFile dataSet = new Meltavex.Libraries.Dicom.DicomFile(dcmFile, Meltavex.Dicom.RequiredTags.Dataset, true, false);
            // The wrapper dataset gets the study UID, accession number and patient group from the
            // model, which ties the new file to this study.
            dataSet.SetString((DicomDataset.Tag)0x0020000D, Model.InstanceUID);
            dataSet.SetString((DicomDataset.Tag)0x00080050, Model.DocumentData.AccessionNumber);
            dataSet.SetString((DicomDataset.Tag)0x00500065, Model.DocumentData.Patient.PatientGroup);

            // Set the radiologist
            dataSet.SetName((DicomDataset.Tag)0x00081060, Model.DocumentData.Radiologist.FirstName, Model.DocumentData.Radiologist.LastName);

            // The dataset series is parented to this study and added through AddDatasetSeries,
            // which attaches the shared presentation state manager.
            DatasetSeriesDocumentViewModel ds = new DatasetSeriesDocumentViewModel(Model, dataSet);
            ds.InstanceUID = seriesModule.SeriesInstanceUID;

            ds.Parent = this;

            dataSet.SetString((DicomDataset.Tag)0x00401003, Model.DocumentData.StudyPriority.ToString());

            AddDatasetSeries(ds);

            // Sets the content label from the presentation state manager on the IOD that matches
            // the SOP class.
            if (sopClass == WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage)
            {
                GrayscaleSoftcopyPresentationStateIOD psIod = new GrayscaleSoftcopyPresentationStateIOD(dataSet.Dataset);
                psIod.PresentationState.ContentLabel = this._psManager.MeltavexPRContentLabel;
            }
            else if (sopClass == WellKnownASNs.ColorSoftcopyPresentationStateStorage)
            {
                ColorSoftcopyPresentationStateIOD psIod = new ColorSoftcopyPresentationStateIOD(dataSet.Dataset);
                psIod.PresentationState.ContentLabel = this._psManager.MeltavexPRContentLabel;
            }
            else if (sopClass == WellKnownASNs.PseudoColorSoftcopyPresentationStateStorage)
            {
                PseudoColorSoftcopyPresentationStateIOD psIod = new PseudoColorSoftcopyPresentationStateIOD(dataSet.Dataset);
                psIod.PresentationState.ContentLabel = this._psManager.MeltavexPRContentLabel;
            }

            DatasetDocumentViewModel data = new DatasetDocumentViewModel(ds, dataSet);
            data.IsDirty = false; // prevent dataset saving

            ds.AddDataset(data);
            return dcmFile;
        }

        /// <summary>
        /// Forward-only enumerator over the list cloned in GetEnumerator. Current throws before the
        /// first MoveNext and after the end. MoveNext past the end pins the index at Count, so
        /// repeated calls keep returning false.
        /// </summary>
        private class StudyEnumerator : IEnumerator
        {
            private ArrayList series;
            private int currentIdx = -1;

            public StudyEnumerator(ArrayList series)
            {
                this.series = series;
            }

            #region IEnumerator implementation

            public void Reset()
            {
                this.currentIdx = -1;
            }

            public object Current
            {
                get
                {
                    if (currentIdx < 0 || currentIdx >= this.series.Count)
                        throw new Exception(Strings.StudyDocument.StudyEnumerator);

                    return this.series[this.currentIdx];
                }
            }

            public bool MoveNext()
            {
                if (++this.currentIdx >= this.series.Count)
                {
                    this.currentIdx = this.series.Count;
                    return false;
                }

                return true;
            }
            #endregion
        }

        /// <summary>
        /// Streaming sources use the streaming prioritizer and all others use the scheduler
        /// resolved from the service provider. RemoveStudyFromRequestScheduler makes the same
        /// choice, so a study leaves the scheduler it joined.
        /// </summary>
        void AddStudyToRequestScheduler(StudyDocumentViewModel study)
        {
            if (Model.DocumentData.Datasource != null && Model.DocumentData.Datasource.StreamImages)
                StreamingLoadRequestPrioritizer.AddLoadingStudy(study);
            else
                LoadRequestPrioritizer.AddLoadingStudy(study);
        }

        void RemoveStudyFromRequestScheduler(StudyDocumentViewModel study)
        {
            if (Model.DocumentData.Datasource != null && Model.DocumentData.Datasource.StreamImages)
                StreamingLoadRequestPrioritizer.RemoveLoadingStudy(study);
            else
                LoadRequestPrioritizer.RemoveLoadingStudy(study);
        }

        /// <summary>
        /// Turns an asynchronous request into a blocking call. The completion handler is attached
        /// before submitting, so a fast completion cannot be missed, and the thread then waits with
        /// no timeout. For a request that ends in Error, its StateData is rethrown as the
        /// exception.
        /// </summary>
        private void DoSynchronousRemotingRequest(IRequest r)
        {
            System.Threading.AutoResetEvent blockingEvent = new System.Threading.AutoResetEvent(false);
            r.Completed += delegate(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
            {
                blockingEvent.Set();
            };

            NetworkIORequestProcessor.SubmitRequest(r);

            blockingEvent.WaitOne();

            if (r.State == RequestState.Error)
                throw r.StateData as Exception;
        }

        #endregion //Private methods
    }
}
