using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.PacsViewer.StudyBrowser.Controls;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Applications.PacsViewer;
using ViewerDicomImaging = Meltavex.Pacs.ViewerDicomImaging; 
using StudyBrowserViewMessage = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;

namespace Meltavex.Applications.PacsViewer.AppCore.Options {
	//Keeps track of user settings for individual filterset 
	public class SingleFilterPreferences {

		private FilterPreferences _filterPreferences;
		/// <summary>
		/// One flag per filter control, indexed by (int)Filter.FilterControls like
		/// VisibleFilterControls; every entry starts false.
		/// </summary>
		public bool[] VisibleFiltersList = new bool[34];

		public SingleFilterPreferences() {
			// The getter can return null until a value is assigned, even though the setter itself
			// rejects null.
			_filterPreferences = null;
		}

		//Getter setter for private instance of filterpreference
		public FilterPreferences FilterPreferences {
			get {
				return _filterPreferences;
			}

			set {
				// Rejects null so a filter set never loses its filter preferences after one has
				// been assigned.
				if (value == null)
					throw new ArgumentNullException();

				_filterPreferences = value;
			}
		}
	}
	
	//Keeps track of user preferences for FilterSets
	public class FilterSetPreferences {
		
		public string Name;
		
		private List<SingleFilterPreferences> _filterSet = new List<SingleFilterPreferences>();

		//Constructor
		public FilterSetPreferences() {
		}
		
		//getter/setter for list of FilterPreferences
		public SingleFilterPreferences[] FilterSetsPrefs {
			get {
				// Returns a copy, so editing the returned array does not change the stored list;
				// assign the property to make a change stick.
				return _filterSet.ToArray();
			}

			set {
				if (value == null) 
					throw new ArgumentNullException();

				// The setter copies the elements, so later changes to the caller's array are not
				// seen here.
				_filterSet.Clear();
				_filterSet.AddRange(value);
			}
		}
	}

	// Legacy: Keep track of user settings for Filter
	public class FilterPreferences {
		
		public string[] SelectedDataSources;

		public bool UsesDataSources = true;
		
		// Timeframe settings
		public string TimeFrame = Filter.FieldDefaults[(int) Filter.Fields.TimeFrame]; 
		public TimeSpan TimeFrameContextSpan;
		public DateRange TimeFrameContextRange;	
		public bool TimeFrameIsCustom;
		
		// Modality settings 
		public string Modality = Filter.FieldDefaults[(int)Filter.Fields.Modality];
		public string ModalityContext = Filter.ModalityDefaultQueryValue;
		public ControlItem[] ModlityContextSet;
		public bool ModalityIsCustom;

		// Status settings	
		public string Status = Filter.FieldDefaults[(int) Filter.Fields.Status];
		public ControlItem[] StatusContext;

		// Patient Group
		public string PatientGroup = Filter.FieldDefaults[(int)Filter.Fields.PatientGroup];
		public ControlItem[] PatientGroupContext;

		// HasKeyImage
		public string HasKeyImages = Filter.FieldDefaults[(int)Filter.Fields.HasKeyImages];
		public object HasKeyImagesContext = Filter.HasKeyImagesDefaultQueryValue;
		
		// IsTeachingFile
		public string IsTeachingFile = Filter.FieldDefaults[(int)Filter.Fields.IsTeachingFile];
		public object IsTeachingFileContext = Filter.IsTeachingFileDefaultQueryValue;
				
		//IsStudyOfInterest
		public string IsStudyOfInterest = Filter.FieldDefaults[(int) Filter.Fields.IsStudyOfInterest];
		public object IsStudyOfInterestContext = Filter.IsStudyOfInterestDefaultQueryValue;

		// HasReport
		public string HasReport = Filter.FieldDefaults[(int) Filter.Fields.HasReport];
		public object HasReportContext = Filter.HasReportDefaultQueryValue;

		// HasNotes
		public string HasNotes = Filter.FieldDefaults[(int) Filter.Fields.HasNotes];		
		public object HasNotesContext = Filter.HasNotesDefaultQueryValue;

		// Procedure Status
		public string ProcedureStatus = Filter.FieldDefaults[(int) Filter.Fields.ProcedureStatus];
		public ControlItem[] ProcedureStatusContext; 
		
		// Priority
		public string Priority = Filter.FieldDefaults[(int) Filter.Fields.Priority];
		public ControlItem[] PriorityContext;

		// Facility 
		public string Facility = Filter.FieldDefaults[(int) Filter.Fields.Facility];
		public ControlItem[] FacilityContext;

		// Birth Date
		public string BirthDate = Filter.FieldDefaults[(int) Filter.Fields.BirthDate];
		public TimeSpan BirthDateContextSpan;
		public DateRange BirthDateContextRange;
		public bool BirthDateIsCustom;
		
		// Physicians
		public string Physicians = Filter.FieldDefaults[(int) Filter.Fields.Physicians];
		public ControlItem[] PhysiciansContext;

		//Teaching File
		public string Pathology = Filter.FieldDefaults[(int)Filter.Fields.PathologicEntity];
		public ControlItem PathologyContext;

		// Organ System
		public string OrganSystem = Filter.FieldDefaults[(int)Filter.Fields.OrganSystem];
		public ControlItem[] OrganSystemContext;

		// Pathologic Category
		public string PathologicCategory = Filter.FieldDefaults[(int)Filter.Fields.PathologicCategory];
		public ControlItem[] PathologicCategoryContext;

		// Anatomic Location
		public string AnatomicLocation = Filter.FieldDefaults[(int)Filter.Fields.AnatomicLocation];
		public ControlItem[] AnatomicLocationContext;

		// Difficulty
		public string Difficulty = Filter.FieldDefaults[(int)Filter.Fields.Difficulty];
		public ControlItem[] DifficultyContext;

		// Quality
		public string Quality = Filter.FieldDefaults[(int)Filter.Fields.Quality];
		public ControlItem[] QualityContext;

		// Current User Name
		public string CurrentUserName=Filter.CurrentUserNameDefaultQueryValue;

		//Radiologist
		public string RadiologistLastNameOrUserName=Filter.RadiologistLastNameOrUserNameDefaultQueryValue;

		//Physician
		public string PhysicianLastNameOrUserName = Filter.PhysicianLastNameOrUserNameDefaultQueryValue;

		// StudyId
		public string StudyID = Filter.StudyIDDefaultQueryValue;

		// PatientId
		public string PatientID = Filter.PatientIDDefaultQueryValue;

		// last name
		public string LastName = Filter.LastNameDefaultQueryValue;

		// first name
		public string FirstName=Filter.FirstNameDefaultQueryValue;

		// body part
		public string AnatomicalArea = Filter.AnatomicalAreaDefaultQueryValue;

		// accession number
		public string AccessionNum = Filter.AccessionNumDefaultQueryValue;

		// Custom
		public string Custom1 = Filter.Custom1DefaultQueryValue;

		// Custom
		public string Custom2 = Filter.Custom2DefaultQueryValue;

		// Custom
		public string Custom3 = Filter.Custom3DefaultQueryValue;

		// Institution
		public string Institution = Filter.InstitutionDefaultQueryValue;

		//Search by who study is assigned to
		public string AssignedToDisplay = Filter.AssignedToDefaultQueryValue;
		public string AssignedToValue = Filter.AssignedToDefaultQueryValue;

		
		/// <summary>
		/// Indexed by (int)Filter.FilterControls; a zero entry means no width has been stored for
		/// that control.
		/// </summary>
		public int[] FilterControlWidths = new int[34];

		/// <summary>
		/// Indexed the same way; all false until a caller or DefaultTeachingFilePreferences turns
		/// controls on.
		/// </summary>
		public bool[] VisibleFilterControls = new bool[34];


		/// <summary>
		/// Builds a filter limited to teaching files, with only the time frame and teaching-file
		/// controls visible. Every other field keeps its normal default.
		/// </summary>
		public static FilterPreferences DefaultTeachingFilePreferences() {

			FilterPreferences fp = new FilterPreferences();
			fp.IsTeachingFile = "Yes";
			// The display text "Yes" and the query value true are set together so the shown filter
			// and the query agree.
			fp.IsTeachingFileContext = true;

			fp.VisibleFilterControls[(int)Filter.Fields.TimeFrame] = true;

			// These are the default student teaching file filter settings
			fp.VisibleFilterControls[(int) Filter.Fields.PathologicEntity] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.OrganSystem] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.AnatomicLocation] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.Custom1] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.Custom2] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.IsTeachingFile] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.AnatomicalArea] = true; 
			fp.VisibleFilterControls[(int) Filter.Fields.PathologicCategory] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.Custom3] = true;
			fp.VisibleFilterControls[(int) Filter.Fields.Difficulty] = true;			
			fp.VisibleFilterControls[(int) Filter.Fields.Quality] = true;

			return fp;
		}
	}
	
	// User settings for the various general preferences which are not handled by other preferences
	public class GeneralPreferences:PreferencesBase {

		public string Version = Strings.R_GeneralPreferences0001; // Comes from Pilot's Version String

		//If hangingProtocolPrefs are loaded from this file make sure _hpValuesInThisPref is true
		//So we do not load multipls hanging protocols from both this preferences file and separate config file.
		public bool _hpValuesInThisPref;
		
		//Main form Preferences
		public MainFormPreferences MainFormPreferences = new MainFormPreferences();

		// Print settings
		public PaperPrintSettings PaperPrintSettings = new PaperPrintSettings();
		public DcmPrintSettings   DcmPrintSettings = new DcmPrintSettings();
		
		//settings queue
		private Hashtable _settings = new Hashtable(2);
		
		// aliases
		private Hashtable _modalityAliases = new Hashtable(10);
		private Hashtable _anatomicalAreaAliases = new Hashtable(10);

		// active hanging protocol
		private ArrayList _favoriteViews = new ArrayList();
		private int[] _monitors = new int[1];
		private bool _newStudiesOnLeft = true;
		public Size _favoriteViewsFormSize = new Size(440,414);


		// User settable preferences for the form
		// The form shows multiple forms with different settings
		// based on the number of current studies
		private List<StudyFormPreferences> _studyFormPreferenceList = new List<StudyFormPreferences>();
		public bool CanViewMultipleStudies = true;  // You are allowed to have multiple studies open
        /// <summary>
        /// In milliseconds, so 3000 shows the notification for 3 seconds.
        /// </summary>
        public uint MultiplePatientWarningTimeout = 3000; // Timeout value (ms) for the multiple study notification 
		
		// magnifying glass option
		public float Magnification = 0.85f;
		public MagnifyGlassSize magnifyGlassSize = MagnifyGlassSize.AutoSize;
		
		// Options to close primary study
		public ClosePrimaryStudyOptions ClosePrimaryOptions = ClosePrimaryStudyOptions.PromptForComparisonToPrimary;		

		// use hanging protocols to lay out studies or stack all images
		public bool SmartLayout = true;

		// automatically position Study Browser form to center of primary monitor (if dual monitors)
		public bool AutoPositionStudyBrowser = true;

		// automatically display subtracted image for active image
		public bool AutoSubtract = true;

		// a 1-time warning about calibrating to printer made
		public bool ShowCalibrationWarning = true;

		// automatically display contained study when opening another study
		public bool AutoDisplayOld = true;

		// prompt user before moving unreviewed studies to Pilot reviewed folder
		public bool PromptBeforeAutoReviewing = true;

		// prompt use before reviewing studies that still have un-opened images in them
		public bool PromptBeforeReviewingUnviewedImages = true;

		// show WorkList recent history for any items opened through a barcode scan
		public bool ShowHistoryWhenOpeningWithBarcode = true;
		
		//Adjust speed of scrolling when using left mouse button drag
		public int MouseScrollSensitivity = 5;

		//# of images to scroll when rotating mouse scroll wheel
		public int MouseWheelSensitivity = 3;

		public bool BurnAllSeriesForStudies = true;
		public string SaveToStorageMedium = "CD/DVD";

		// Remembers the size of the series picker
		public Size SeriesPickerSize = new Size(400, 300);

		public StudyPickerPreferences BarCodeStudyPickerPreferences = new StudyPickerPreferences();

		//Shows other users annotations
		public bool ShowOtherUsersAnnotations = true;

		//Add split every time a study is opened (Previously it
		//was false if MostRecentStudies == false)
		public bool AddStudySplitWhenOpeningSecondStudy = true;

		// open all matching studies, or just the most recent one that matches
		public bool MostRecentStudies = true;

		//Sorting Preference - sort studies by priority
		public bool SortStudiesByPriority = true;

		// Hanging Protocol Layouts -
		// Have option to sync studies within a layout, or
		// sync only studies of the same body part, or
		// never sync.
		public HPSyncOptions HPLayoutSyncOption = HPSyncOptions.SmartSync;

		public bool AutoSync;

		// annotations display color
		public int AnnotationColorARGB = Color.Yellow.ToArgb();

		// annotations display font
		public string AnnotationFontName = "Arial";
		public float AnnotationFontSize = 8.0f;
		public GraphicsUnit AnnotationFontGraphicsUnit = GraphicsUnit.Point;
		public byte AnnotationFontGdiCharSet = 1;
		public FontStyle AnnotationFontStyle;
		public bool AnnotationFontGdiVerticalFont;
		/// <summary>
		/// Flags enum: these four statistics are shown by default, and more can be OR-ed in.
		/// </summary>
		public ViewerDicomImaging.RoiStat AnnotationDisplayStats = (ViewerDicomImaging.RoiStat) (ViewerDicomImaging.RoiStat.Area | ViewerDicomImaging.RoiStat.Average | ViewerDicomImaging.RoiStat.Median | ViewerDicomImaging.RoiStat.Max);
		public bool DrawArrowHeadToTail;
		
		public bool EnableTeachingFiles = true;

		// should the app confirm before closing annotations/preferences
		public bool PromptBeforeSavingAnnotations;

		// should the app confirm before closing the worklist
		public bool PromptBeforeClearingWorklist = true;
		
		// should the app confirm before closing the app
		public bool PromptBeforeClosingApplication;

		// should the app ask about loading series that are not all on the same frame of reference
		public bool PromptToAllowDifferentFramesOfReference = true;

		// radiologist is French?
		public bool CalibrationIsFrench;

		// what is millimeters equivalent between screen and radiologist
		public float CalibrationMM;

		// where does Global radiologist info come from - defaults are filled as soon as possible
		// else if no one logged in, this value is used
		public string MileNexPhysician = "";
		public string MileNexInstitution = "";

		// should a list of associated physicians be kept when user modifies PhysicianName for RISInformation
		public bool UseMultipleRISInfoForms = true;

		// automatically open comments form when a study is opened
		public bool ShowCommentsFormAutomatically = true;

		// automatically show RIS information when a study is opened
		public bool ShowRISInfoWhenOpeningStudy;

		// if the form is auto-opened, should it show exam report or physician info
		public bool ShowExamReportWhenOpeningStudy;
		
		// we can automatically refresh the study browser if nothing is going on
		public bool AutoRefreshStudyBrowser = false;

		// calibration to print distortion
		// screen, french, and projector are only variations of calibration
		public int CalibrationFrench = 1; 

		// fading away RIS Information
		public bool FadeAwayRISInfo;

		// the last chosen filter for exporting files
		public int ExportFileFilterIndex;

		// should data sources show up as part of the filter
		public bool UseDataSourceFilters;

		// Sets the reset cursor behavior after a study closes
		public bool ResetCursorWithStudyClose;

		// number of pixels to discard before starting left-click drag
		public int MinMouseDragDistance = DicomImageControl.DragFudgeFactor;

		// timeout, in seconds, for fading away RIS Information
		public int RISInfoTimeout = 5;

		public PatientHistoryPreferences PatientHistoryPrefs = new PatientHistoryPreferences();
		public StudyBrowserViewMessage.PatientHistoryWindowSharedPreferences SharedPatientHistoryPreferences = new StudyBrowserViewMessage.PatientHistoryWindowSharedPreferences();
		public SpineLabelingPreferences SpineLabelingPrefs = new SpineLabelingPreferences();

		//----------------------------------------
		// properties
		//----------------------------------------
		public Size FavoriteViewsFormSize {
			get {
				return _favoriteViewsFormSize;
			}
			set {
				_favoriteViewsFormSize = value;
			}
		}

		public int[] Monitors {
			get 
			{
				return _monitors;
			}
			set 
			{
				_monitors = value;
			}
		}
		public bool NewStudiesOnLeft {
			get 
			{
				return _newStudiesOnLeft;
			}
			set 
			{
				_newStudiesOnLeft =value;
			}
		}

		public Alias[] AnatomicalAreaAliases {
			get {
				Alias[] aliases = new Alias[_anatomicalAreaAliases.Count];
				IDictionaryEnumerator enumerator = _anatomicalAreaAliases.GetEnumerator();
				// Bounded by both the array length and the enumerator, so the loop cannot index
				// past the array even if the counts differed.
				for(int i=0; i<aliases.Length && enumerator.MoveNext(); ++i)
					aliases[i] = new Alias((string)enumerator.Key, (string)enumerator.Value);

				return aliases;
			}
			set {
				// Rebuilds the table from scratch, so the array fully replaces earlier aliases;
				// duplicate alias names keep the last one. A null array throws
				// NullReferenceException at value.Length.
				_anatomicalAreaAliases = new Hashtable(value.Length);
				foreach(Alias a in value)
					_anatomicalAreaAliases[a.alias] = a.realName;
			}
		}

		public DialogPreferences HPEditFormPrefs {
			get;
			set;
		}
		public DialogPreferences HPDisplaySetEditFormPrefs {
			get;
			set;
		}
		/// <summary>
		/// Read-only; only ConvertHpPrefs sets the underlying field, apart from whatever loads it
		/// directly.
		/// </summary>
		public bool HpValuesInThisPref {
			get { return _hpValuesInThisPref; }
		}

		public delegate bool EnumSettingsCallback(Setting setting);

		/// <summary>
		/// Walks every hanging protocol setting and stops early as soon as the callback returns
		/// false. Afterwards it clears both the settings table and the anatomical area aliases,
		/// even if the walk stopped early. So this is a one-shot read: a second call sees nothing
		/// until ConvertHpPrefs fills the tables again.
		/// </summary>
		public void EnumSettings(EnumSettingsCallback callback) {
			if(callback == null)
				throw new ArgumentNullException(Strings.R_HangingProtocolPreferences0003);

			// Hashtable enumeration order is not defined, so callers must not rely on settings
			// arriving in any order; Setting.CompareTo can sort them by modality, then anatomical
			// area.
			IDictionaryEnumerator enumerator = _settings.GetEnumerator();
			while(enumerator.MoveNext()) {
				if(!callback(new Setting( (BodyPart) enumerator.Key, (StudyHangingProtocol) enumerator.Value)))
					break;
			}

			_settings.Clear();
			_anatomicalAreaAliases.Clear();
		}
		/// <summary>
		/// Convert from Hanging Protocol to Preference format
		/// </summary>
		/// <param name="hpPrefs">Hanging Protocol Preferences</param>
		/// <param name="makeConversionStick">This flag indicates whether to make the conversion permanent or not</param>
		public void ConvertHpPrefs( HangingProtocolPreferences hpPrefs, bool makeConversionStick ) {
			// settings
			Setting[] settings = hpPrefs.BodyPartSettings;
			foreach( Setting bodyPartSetting in settings ) {
				// Hashtable.Add throws ArgumentException if an equal BodyPart is already a key.
				// Keys match through BodyPart.Equals and GetHashCode, so "ct"/"chest" and
				// "CT"/"CHEST" are the same key. Settings left over from an earlier conversion
				// that EnumSettings has not cleared also collide here.
				_settings.Add( bodyPartSetting.bodyPart, bodyPartSetting.studyProtocol );
			}

			// modality aliases
			Alias[] aliases = hpPrefs.ModalityAliases;
			// Replaces the alias table instead of merging into it, so only the aliases from
			// hpPrefs remain. If two aliases share a key, the later one in the array wins.
			_modalityAliases = new Hashtable( aliases.Length );
			foreach( Alias alias in aliases ) {
				_modalityAliases[ alias.alias ] = alias.realName;
			}

			// anatomical area aliases
			aliases = hpPrefs.AnatomicalAreaAliases;
			// Same replace-not-merge rule as the modality aliases; this also drops anything the
			// AnatomicalAreaAliases setter put in before.
			_anatomicalAreaAliases = new Hashtable( aliases.Length );
			foreach( Alias alias in aliases ) {
				_anatomicalAreaAliases[ alias.alias ] = alias.realName;
			}

			// favorite views
			FavoriteView[] favorites = hpPrefs.FavoriteViews;
			_favoriteViews.Clear();
			// A null favourites array just leaves the list empty, while a null settings or alias
			// array would throw in the loops above.
			if( favorites != null ) {
				foreach( FavoriteView favoriteView in favorites ) {
					_favoriteViews.Add( favoriteView );
				}
			}

			// Stores the same array instance as hpPrefs, so later changes to either object's
			// monitor array are seen by both.
			_monitors = hpPrefs.Monitors;
			_newStudiesOnLeft = hpPrefs.NewStudiesOnLeft;
			_favoriteViewsFormSize = hpPrefs.FavoriteViewsFormSize;

			// makes the conversion permanent
			// this allows us to have only
			// one copy of the hanging protocol
			// after conversion
			_hpValuesInThisPref = makeConversionStick;
		}
			
		public enum MagnifyGlassSize {Small,Medium,Large,AutoSize};   // size of magnifying glass
		public enum HPSyncOptions
		{
			/// <summary>
			/// Sync studies always.  This is the legacy preference option.  Studies within a hanging protocol will be synced, even if they are not logically linked.
			/// For example, if CT abdomen and MR abdomen studies are open in a normal 2x2 hanging protocol, CT and MR series can be synced.
			/// </summary>
			AlwaySync,

			/// <summary>
			/// When studies are in a HP layout, they are only synced if they are in the same hexant of the screen.
			/// For example, CT abdomen series will not sync to MR abdomen series, but they will sync to CT abdomen series.
			/// </summary>
			SmartSync,

			/// <summary>
			/// Never sync studies.  Studies will only become synced by a Sync Tool action.
			/// A more pacs-like functionality.
			/// </summary>
			NeverSync
		}
		//Sets the closing behavior when you close a primary study
		public enum ClosePrimaryStudyOptions {LeaveComparisonsOpen, 
			AlwaysCloseComparisons, 
			PromptForComparisonToPrimary,
			AutoPromoteToPrimary};

		/// <summary>
		/// Persisted list of studyFormPreferences
		/// </summary>
		public List<StudyFormPreferences> StudyFormPreferenceList {
			get {
				return _studyFormPreferenceList;
			}
			set {
				_studyFormPreferenceList = value;
			}
		}
		
		//settings for navigating through studies
		public bool CloseNonRelatedStudies = false;
		
		// Should the study browser auto-hide on open
		public bool AutoHideStudyBrowser; 

		// Should we check out studies as soon as they open
		public bool AutoCheckoutOnOpen = false;

		// Should we review if when closed
		public bool AutoReviewOnClose = false;

		//Burn all studies for a specific patient
		public bool BurnAllStudiesForPatients;

		//set when burning, how much compression uses 
		public int PatientCDCompressionLevel;

		//Patient History Tree
		public bool AlwaysShowPatientHistory = false;

		//Option to pick the correct split between comparison
		//studies or separate studies.
		public bool PromptForRelatedStudies = false;
		
		// specifies whether the application opens a single, shared studyformcollection
		// or creates a new form per study	
		public bool UseSingleWorkspace = false;

		// determines whether filters should be reset every time the
		// study browser is displayed or not.
		public bool ResetFiltersWhenShowingStudyBrowser = false;
	
		// determines whether a tool should be provided to open multiple views of a
		// single series		
		public bool AllowMultipleViewsOfSeries;
		
		// user preferences for automatic sharpening of XA images on open
		public bool AutoSharpenXAs;

		// user preferences for automatic local contrast enhancement of CR images on open
		public bool AutoLocalContrastEnhanceCRs;

		// Determines whether to launch dicom editor when exporting images
		public bool LaunchDicomEditorOnExportToFile = false;

		// Defines the use of the zoomMap, or the overview map in the lower right of the imageBox
		public bool ZoomMapEnabled = true;
		
		// Show key images dialog
		public bool ShowKeyImagesDialog = false;

		public bool DisplaySpineLabelCrossReferences;

		public bool ShowAllOpenSeriesForPatientDuringImageFusionSeriesSelection;

		public bool OrbitalMenuEnabled;
	}

	//Settings for each StudyForm
	//Previously there was only one dialog preference set for StudyForm.
	public class StudyFormPreferences : IDialogPreferenceProvider {
		/// <summary>
		/// Hands each known dialog type its own stored DialogPreferences, created on first request
		/// and then reused. Changes the dialog makes to the returned object are kept and persisted
		/// with this StudyFormPreferences. The checks use "is", so the first matching branch wins:
		/// a form deriving from a listed type gets that type's slot unless its own check comes
		/// earlier.
		/// </summary>
		DialogPreferences IDialogPreferenceProvider.GetPreferences(System.Windows.Forms.Form dialog) {
			if (dialog is Common.Multimedia.AudioForm || dialog is Common.Multimedia.BasicAudioForm) {
				if (AudioFormPreferences == null) {
					// The first size and position come from the dialog itself, while several
					// branches below use a fixed starting size with the dialog's current location.
					AudioFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return AudioFormPreferences;
			}
			else if (dialog is CommentsForm) {
				if (CommentsFormPreferences == null) {
					// Fixed start size of 412 by 416 regardless of the dialog's designed size;
					// only the location is taken from the dialog.
					CommentsFormPreferences = new DialogPreferences(new Size(412,416),dialog.Location);
				}
				return CommentsFormPreferences;
			}
			else if (dialog is QCAForm) {
				if (QCAFormPreferences == null) {
					QCAFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return QCAFormPreferences;
			}
			else if (dialog is QLVAForm) {
				if (QLVAFormPreferences == null) {
					QLVAFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return QLVAFormPreferences;
			}
			else if (dialog is DicomViewer.SeriesChooserDialog) {
				if (SeriesChooserFormPreferences == null) {
					SeriesChooserFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return SeriesChooserFormPreferences;
			}
			else if (dialog is SpineLabelForm) {
				if (SpineLabelFormPreferences == null) {
					SpineLabelFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return SpineLabelFormPreferences;
			}
			else if(dialog is CalciumScoringForm) {
				if(CalciumScoringFormPreferences == null) {
					CalciumScoringFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return CalciumScoringFormPreferences;
			}
			else if (dialog is DictationForm) {
				if (DictationFormPreferences == null) {
					DictationFormPreferences = new DialogPreferences(dialog.Size,dialog.Location);
				}
				return DictationFormPreferences;
			}
			else if (dialog is StudyReportForm) {
				if (StudyReportFormPreferences == null) {
					StudyReportFormPreferences = new DialogPreferences(new Size(508,396),dialog.Location);
				}
				return StudyReportFormPreferences;
			}
			else if (dialog is RISInformationForm) {
				if (RISInformationFormPreferences == null) {
					RISInformationFormPreferences = new DialogPreferences(new Size(292,252),dialog.Location);
				}
				return RISInformationFormPreferences;
			}
			else if (dialog is PatientHistoryForm) {
				if (PatientHistoryFormPreferences == null) {
					PatientHistoryFormPreferences = new DialogPreferences(new Size(544, 343), dialog.Location);
				}
				return PatientHistoryFormPreferences;
			}
			else if (dialog is MeasurementAnalysisForm) {
				if (this.MeasurementAnalysisForm == null) {
					this.MeasurementAnalysisForm = new DialogPreferences(new Size(283, 611), dialog.Location);
				}
				return this.MeasurementAnalysisForm;
			}
			else if (dialog is DicomViewer.FloatingTeachingFileForm) {
				if (TeachingFileFormPreferences == null) {
					TeachingFileFormPreferences = new DialogPreferences(new Size(516, 508), dialog.Location);
				}
				return TeachingFileFormPreferences;
			}
			else if (dialog is DicomViewer.FloatingSeriesForm) {
				if (KeyImagesSeriesFormPreferences == null) {
					KeyImagesSeriesFormPreferences = new DialogPreferences(new Size(516, 508), dialog.Location);
				}
				return KeyImagesSeriesFormPreferences;
			}
			else if (dialog is CriticalFindingsForm) {
				if (CriticalFindingsFormPreferences == null) {
					CriticalFindingsFormPreferences = new DialogPreferences(new Size(274, 326), dialog.Location);
				}
				return CriticalFindingsFormPreferences;
			}
			else if (dialog is StudyFindingsRecordForm) {
				if (StudyFindingsRecordFormPreferences == null) {
					StudyFindingsRecordFormPreferences = new DialogPreferences(new Size(282, 472), dialog.Location);
				}
				return StudyFindingsRecordFormPreferences;
			}
			else if (dialog is StudyDocumentsForm) {
				if (StudyDocumentsFormPreferences == null) {
                    StudyDocumentsFormPreferences = new DialogPreferences(new Size(508,396), dialog.Location);
				}
				return StudyDocumentsFormPreferences;
			}

			// An unrecognised dialog gets a fresh object that is not stored, so its size and
			// position are not remembered from one call to the next.
			return new DialogPreferences();
		}

		// this allocation is held to create the study split toward
		// the left or bottom of the StudyForm
        public float SplitterPercentLocation = 0.25f;

		// this allocation is held to create the workspace splitter toward
		// the left or bottom of the StudyForm
        public float WorkspaceSplitterPercent = 0.1f;

		//Individual Preferences for each forms
		//Should show/put each preference for each
		//form.
		public DialogPreferences AudioFormPreferences;
		public DialogPreferences CommentsFormPreferences;
		public DialogPreferences QCAFormPreferences;
		public DialogPreferences QLVAFormPreferences;
		public DialogPreferences SeriesChooserFormPreferences;
		public DialogPreferences SpineLabelFormPreferences;
		public DialogPreferences CalciumScoringFormPreferences;
		public DialogPreferences DictationFormPreferences;
		public DialogPreferences StudyReportFormPreferences;
		public DialogPreferences RISInformationFormPreferences;
		public DialogPreferences PatientHistoryFormPreferences;
		public DialogPreferences MeasurementAnalysisForm;
		public DialogPreferences KeyImagesSeriesFormPreferences;
		public DialogPreferences TeachingFileFormPreferences;
		public DialogPreferences CriticalFindingsFormPreferences;
		public DialogPreferences StudyFindingsRecordFormPreferences;
		public DialogPreferences StudyDocumentsFormPreferences;
	}

	//Body Part aliases for hanging protocols
	[System.Xml.Serialization.XmlType("BodyPartAlias")]
	public class BodyPart {

		public string Modality {
			get 
			{
				return modality;
			}
			set 
			{
				// Stored upper-cased so lookups ignore case; a null value throws
				// NullReferenceException here. ToUpper uses the current culture.
				modality = value.ToUpper();
			}
		}
		public string AnatomicalArea {
			get 
			{
				return anatomicalArea;
			}
			set
			{
				anatomicalArea = value.ToUpper();
			}
		}

		private string modality;
		private string anatomicalArea;

		public BodyPart() {}

		public BodyPart( string modality, string anatomicalArea ) {
			// Same upper-casing as the property setters, so both ways of building a BodyPart
			// compare equally; null arguments throw.
			this.modality = modality.ToUpper();
			this.anatomicalArea = anatomicalArea.ToUpper();
		}

		/// <summary>
		/// Equal only when both modality and anatomical area match exactly, after upper-casing.
		/// </summary>
		public override bool Equals(object obj) {
			BodyPart bodyPart = obj as BodyPart;
			if( bodyPart == null ) {
				return false;
			}
			return ( ( this.modality == bodyPart.modality ) && ( this.anatomicalArea == bodyPart.anatomicalArea ) );
		}

		/// <summary>
		/// Hashes the formatted string of both fields, so two equal BodyParts always hash alike, as
		/// a Hashtable key requires.
		/// </summary>
		public override int GetHashCode() {  
			return this.ToString().GetHashCode();
		}


		public override string ToString() {
			return string.Format( Strings.HangingProtocolPreferences0001, modality, anatomicalArea );
		}

	}

	//Instance of a hanging protocol for a body part
	public class StudyHangingProtocol {
		public string studyFormat;
		public string studyProtocol;
		public bool tileAll;

		public StudyHangingProtocol() {}

		public StudyHangingProtocol( bool tileAll, string studyFormat, string studyProtocol ) {
			this.tileAll = tileAll;
			this.studyFormat = studyFormat;
			this.studyProtocol = studyProtocol;
		}
	}


	public class Setting : IComparable {

		public BodyPart bodyPart;
		public StudyHangingProtocol studyProtocol;

		public Setting() {}

		// Constructor
		public Setting( BodyPart bodyPart, StudyHangingProtocol studyProtocol ) {
			this.bodyPart = bodyPart;
			this.studyProtocol = studyProtocol;
		}
		/// <summary>
		/// Orders by modality, then by anatomical area. A non-Setting argument throws
		/// InvalidCastException, and a null bodyPart or field throws NullReferenceException.
		/// </summary>
		public int CompareTo(object obj) {
			 Setting compare = (Setting) obj;
			 int result = this.bodyPart.Modality.CompareTo( compare.bodyPart.Modality );
			 if( result == 0 ) {
				 result = this.bodyPart.AnatomicalArea.CompareTo( compare.bodyPart.AnatomicalArea );
			 }
			 return result;
		}
	}

	public class Alias {

		public string alias;
		public string realName;

		public Alias() {}

		public Alias( string alias, string realName ) {
			// Both names are upper-cased like BodyPart, so alias lookups ignore case; null
			// arguments throw.
			this.alias = alias.ToUpper();
			this.realName = realName.ToUpper();
		}
	}

	// has hp name and showAllSeriesFromOneStudy flag
	public class FavoriteView : IComparable {

		private bool tileAll;
		private string hp;
		private DateTime timeStamp;

		public FavoriteView() {}
		public FavoriteView( bool tileAll, string hp, DateTime timeStamp ) {
			this.tileAll = tileAll;
			this.hp = hp;
			this.timeStamp = timeStamp;
		}

		public bool TileAll {
			get 
			{
				return tileAll;
			}
			set 
			{
				tileAll = value;
			}
		}

		public string HangingProtocol {
			get 
			{
				return hp;
			}
			set 
			{
				hp = value;
			}
		}

		public DateTime TimeStamp {
			get 
			{
				return timeStamp;
			}
			set 
			{
				timeStamp = value;
			}
		}

		/// <summary>
		/// Delegates to operator==, so two favourites are equal when the hanging protocol and
		/// TileAll match; TimeStamp is ignored.
		/// </summary>
		public override bool Equals(object obj) {
			FavoriteView favoriteView = obj as FavoriteView;
			return ( favoriteView != null && this == favoriteView );
		}

		public static bool operator==(FavoriteView fu1, FavoriteView fu2) {
			// Casts to Object force reference comparison, so this operator does not call itself
			// recursively.
			if( ( (Object) fu1 == null && (Object) fu2 == null ) 
				|| (Object) fu1 == (Object) fu2) {
				return true;
			}               
			if((Object) fu1 == null || (Object) fu2 == null)
				return false;

			return ( fu1.HangingProtocol == fu2.HangingProtocol &&
				fu1.TileAll == fu2.TileAll );
		}   

		public static bool operator!=(FavoriteView fu1, FavoriteView fu2) {
			return !(fu1 == fu2);
		}

		/// <summary>
		/// Uses only HangingProtocol, which is consistent with equality because equal favourites
		/// share it; a null HangingProtocol throws.
		/// </summary>
		public override int GetHashCode() {
			return HangingProtocol.GetHashCode();
		}

		/// <summary>
		/// Orders favourites alphabetically by hanging protocol name.
		/// </summary>
		public int CompareTo(object obj) {
			FavoriteView fav = obj as FavoriteView;
			if( obj == null ) { return -1; };
			return HangingProtocol.CompareTo( fav.HangingProtocol );
		}

		/// <summary>
		/// Arguments are compared in reverse, so sorting puts the newest timestamp first: times
		/// 10:00 and 09:00 sort as 10:00, 09:00.
		/// </summary>
		public class TimeStampComparer : IComparer {
			public int Compare(object x, object y) {
				FavoriteView first = (FavoriteView) x;
				return ((FavoriteView)y).TimeStamp.CompareTo( first.TimeStamp );
			}
		}
	}
}
