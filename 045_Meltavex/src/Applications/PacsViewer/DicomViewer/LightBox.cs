using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Practices.Unity;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.Multimedia;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.WindowsControls.Win32;

using Meltavex.Security;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Meltavex.Pacs.ViewerDicomImaging;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
using AnnotationSpineLabel = Meltavex.Pacs.ViewerDicomImaging.AnnotationSpineLabel;
using StudyFindingPart = Meltavex.Pacs.ViewerDicomImaging.FindingPartType;
using ImageBoxReformattingOperation = Meltavex.Pacs.HangingProtocol.ImageBoxReformattingOperation;
using AnnotationType = Meltavex.Pacs.ViewerDicomImaging.AnnotationType;

using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser.Controls;

using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.ViewerMessaging;

using Meltavex.Applications.PacsViewer.StudyBrowser.Messaging;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.AdvancedImaging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer.Lightbox;

using ViewerExtension = Meltavex.Libraries.Viewer.Extensions;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IFindingsProvider = Meltavex.Pacs.ViewerDicomImaging.IFindingsProvider;
    using DatasetFinding = Meltavex.Pacs.ViewerDicomImaging.DatasetFinding;

	/// <summary>	A light box (study form). </summary>
	public sealed class LightBox : Form, ICustomToolbarContainer
	{
		#region Native Win32 Methods
		private class Win32
		{
			[DllImport("user32.dll", EntryPoint = "SetCapture")]
			public static extern IntPtr SetCapture(IntPtr hwnd);

			[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
			public static extern bool ReleaseCapture();
		}
		#endregion

		#region Constants
		private static int MainMenuStripPosition = 2;

		private const int NO_MATCH_TIMEOUT = 5000; // ms
		#endregion

		#region Private Constants

		/// <summary>	Number of panels. </summary>
		private const int PANEL_COUNT = 4;

		/// <summary>	The top panel index. </summary>
		private const int TOP_PANEL		= 0;

		/// <summary>	The left panel index. </summary>
		private const int LEFT_PANEL	= 1;

		/// <summary>	The right panel index. </summary>
		private const int RIGHT_PANEL	= 2;

		/// <summary>	The bottom panel index. </summary>
		private const int BOTTOM_PANEL = 3;

		#endregion // Private Constants

		#region Fields

		/// <summary>	Number of instances created. </summary>
		private static int _numInstances = 0;

		/// <summary>	Identifier for the light box. </summary>
		private int _id = -1;

        private bool _tileAll = false;

		private bool _crossLocalizing = false;

		// The Timer to cause the flashing of the matching icon (exact, compatible, none)
		private System.Windows.Forms.Timer flashTimer;

		// The colors to use when flashing
		private Color flashColor = Color.Blue;

		public bool _suprressCmdKeyProcessing = false;

		/// <summary>	The customizable topbar split control. </summary>
		private Splitter _topbarSplitControl = new Splitter();

		/// <summary>	The customizable toolbar split control. </summary>
        private Splitter _workspaceSplitControl = new Splitter();

		/// <summary>	Width of the border. </summary>
		private const int BORDER_WIDTH = 4;

		/// <summary>	true if mouse is in left edge. </summary>
		private bool _inLeftEdge = false;

		/// <summary>	true if mouse is in right edge. </summary>
		private bool _inRightEdge = false;

		/// <summary>	true if sizing left edge. </summary>
		private bool _sizingLeftEdge = false;

		/// <summary>	true if sizing right edge. </summary>
		private bool _sizingRightEdge = false;

		/// <summary>	The last mouse move location. </summary>
		private Point _lastMouseMove = new Point(0, 0);

		/// <summary>	List of cine layouts currently suspended. </summary>
		/// <remarks>	Added to support mid add-series split</remarks>
		private List<CineImageBox> _suspendedCines = new List<CineImageBox>();

		#endregion // Fields

		#region Constructors
		internal LightBox(int index, IOpenStudiesManager openStudiesManager)
		{
            if (openStudiesManager == null)
                throw new ArgumentNullException("openStudiesManager");

            _openStudiesManager = openStudiesManager;

			// The shared preference list is locked while it is extended. Only one entry is
			// appended, so index must be at most the current count, or later
			// StudyFormPreferenceList[index] lookups fail.
			lock (App.Instance.Preferences.General.StudyFormPreferenceList)
			{
				Interlocked.Increment(ref _numInstances);
				_instanceNumber = index;

				if (App.Instance.Preferences.General.StudyFormPreferenceList.Count <= index)
				{
					App.Instance.Preferences.General.StudyFormPreferenceList.Add(new StudyFormPreferences());
				}
			}
			 
			for (int i = 0; i < PANEL_COUNT; i++)
			{
				_panelList[i] = new ToolStripPanel();

			}

			this._studyPresenterContainer = new Control()
			                                	{
			                                		BackColor = Color.Black,
			                                		Dock = DockStyle.Fill,
			                                	};
			this.Controls.Add (this._studyPresenterContainer);
			
			this._seriesChooserPanel = new SeriesChooserPanel();
			this._seriesChooserPanel.Visible = false;
			this.Controls.Add (this._seriesChooserPanel);

			// The series chooser needs this form's preference entry, which the block above
			// guarantees exists.
			this._seriesChooserDlg = new SeriesChooserDialog (this, this._seriesChooserPanel, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
			this._seriesChooserDlg.SeriesSelected += new EventHandler<GenericValueEventArgs<DisplaySetDocumentViewModel>> (this.OnSeriesChooserSeriesSelected);
			this._seriesChooserDlg.DockingModeChanged += new EventHandler (this.OnSeriesChooserDockingModeChanged);
			this._seriesChooserDlg.DialogDisplayed += new EventHandler (this.OnSeriesChooserDialogDisplayed);
			this._seriesChooserDlg.DialogHidden += new EventHandler (this.OnSeriesChooserDialogHidden);

			InitializeComponent();
			ScaleMenuImages();
			InitializePanels();

			Controls.AddRange(new[]
			                  {
			                  	_panelList[LEFT_PANEL],
			                  	_panelList[RIGHT_PANEL],
			                  	_panelList[BOTTOM_PANEL],
			                  });
			_tableLayoutPanel1.Controls.Add(_panelList[TOP_PANEL], 0, 0);

			//Load defaults just in case the Menu Management form isn't launched
			if (App.Instance.Preferences.Tool.StudyForm_CustomToolBar == null)
			{
				// Creating the default toolbars here means later code can read
				// StudyForm_CustomToolBar without a null check.
				App.Instance.Preferences.Tool.StudyForm_CustomToolBar = new CustomToolStripToolbars();
				
			}
			
			App.Instance.Preferences.ToolPreferencesLoadedEvent += OnToolPreferencesLoaded;
			#region Setup Panel 1
			_tableLayoutPanel1.Dock = DockStyle.Fill;

			_panel1.Controls.Add (_tableLayoutPanel1);

			// Add the component that allows resizing of the panel sections
			_topbarSplitControl.Dock = DockStyle.Left;
			_topbarSplitControl.SplitterMoved += OnSplitterMoved;

			_panel1.Controls.Add (_topbarSplitControl);

			_studyTabControl = new StudyTabControlStrip (openStudiesManager)
			                   	{
			                   		Dock = DockStyle.Left,
									BackColor = SystemColors.ActiveCaption,
			                   	};
			_studyTabControl.SelectionChanged += OnTabControlSelectionChanged;
			_studyTabControl.StudyClosed += OnTabControlsTabClosed;
			_studyTabControl.StudyClosing += OnTabControlsTabClosing;
			_studyTabControl.DragOver += OnTabControlDragOver;
			_studyTabControl.DragDrop += OnTabControlDragDrop;


			this._panel1.Controls.Add (_studyTabControl);

			_workspaceButton = new CaptionBarButton()
			                     	{
			                     		BackColor = SystemColors.ActiveCaption,
			                     		EnabledImage = Resources.Bitmaps.GetBitmap("Workspace32.png"),
			                     		AutoSize = true,
			                     		Dock = DockStyle.Left,
			                     		Width = _panel1.Height,
			                     		FlatStyle = FlatStyle.Flat
			                     	};
			_workspaceButton.Click += OnWorkspaceButtonClicked;

			this._panel1.Controls.Add (_workspaceButton);
			
			_panel1.SizeChanged += OnToolBarSizeChanged;

			_globalTooltips = new System.Windows.Forms.ToolTip();
			_globalTooltips.ShowAlways = true;
			_globalTooltips.SetToolTip(_workspaceButton, Strings.R_LightBox0001);

			#endregion // Setup Panel 1

			this.flashTimer = new System.Windows.Forms.Timer(components);

			// Seems like 5 seconds is a reasonable time to flash,
			// but of course the user can see the no-match indicator
			// anytime by hovering over the camera icon.
			this.flashTimer.Interval = NO_MATCH_TIMEOUT;
			this.flashTimer.Tick += new EventHandler(this.OnFlashTimerTick);

			this.AutoScaleMode = AutoScaleMode.None;
	
			// The quick-access control's starting position is kept, so
			// AddOrRemoveHPTitleComboFromMainToolbar can put it back in the same slot after
			// removing it.
			_hpTitleComboControlIndex = _mainToolStrip.Items.IndexOf(_spQuickAccessControl);

			this.AllowDrop = true;

			this.RefreshStudyInfo();

			// This applies the saved splitter percentages once at construction, before any real
			// resize happens.
			this.OnSizeChanged(EventArgs.Empty);

			// This accommodates the case where study form and patient browser are open simultaniosly, and the exam list is initially the only view
			// visible.  In this case the user will be unable to show the series chooser despite the preferences, and must toggle it manually.
			this.VisibleChanged += this.LightBoxVisibleChanged;

			// This form is registered for keyboard input through the tool manager at construction.
			App.Instance.MainForm.ToolManager.RegisterControlForKeyboardInput(this);
		}

        public static void RegisterForMessages()
        {
            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.TransferSettingsBetweenLightboxes, OnUpdatePatientHistorySettings);
        }

		private void LightBoxVisibleChanged(object sender, EventArgs e)
		{
            if (this.ActiveStudy != null && this.ActiveStudy.Visible != this.Visible)
                this.ActiveStudy.Visible = this.Visible;
		}
		#endregion

		#region Private Variables
		/// <summary>	Identifier for the instance. </summary>
		private int _instanceNumber;

		/// <summary>	The series chooser dialog. </summary>
		private SeriesChooserDialog _seriesChooserDlg;

		/// <summary>	The study report form. </summary>
		private StudyReportForm _studyReportForm;
        
		/// <summary>	The study documents form. (modeless) </summary>
		private StudyDocumentsForm _studyDocumentsForm;

		/// <summary>	Form for viewing the risinfo. </summary>
		private RISInformationForm _risInfoForm = null;

		/// <summary>	The spine label form. (Trauma Kit) </summary>
		private SpineLabelForm _spineLabelForm = null;

		/// <summary>	The calcium scoring form. </summary>
		private CalciumScoringForm _calciumScoringForm = null;

		/// <summary>	The echocardiogram form. </summary>
		private MeasurementAnalysisForm _measurementsForm = null;

		/// <summary>	The floating key images series form. </summary>
		private FloatingSeriesForm _keyImagesSeriesForm;

		/// <summary>	The floating teaching file form. </summary>
		private FloatingTeachingFileForm _floatingTeachingFileForm;

		/// <summary>	Table parent panel. </summary>
		private System.Windows.Forms.Panel _panel1;

        private IOpenStudiesManager _openStudiesManager;

        private CaptionBarButton _workspaceButton; 

        private ToolTip _globalTooltips;

		private GetWorkspaceMenuCallback _getWorkspaceMenuCallback;

		/// <summary>	true while the display panel layout is suspended. </summary>
		private bool _layoutSuspended;

		/// <summary>	true once all mapped display sets were found visible. </summary>
		private bool _allMappedDisplaySetsVisible;

		/// <summary>	The active image box control. </summary>
		private ImageBoxControl _activeImageBoxControl;

		/// <summary>	The current study tab. </summary>
		private StudyTab _currentStudyTab;

		/// <summary>	Container of the study presenter display surface. </summary>
		private Control _studyPresenterContainer;

		/// <summary>	Name of the currently checked view state menu item. </summary>
		private string _viewStateMenuItemName;

		/// <summary>	The study tab control. </summary>
		private StudyTabControlStrip _studyTabControl;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip _hpComboToolTip;
		private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel1;
		private CustomToolStrip _mainToolStrip;
		private StudyPresenterQuickAccessControl _spQuickAccessControl;
		private System.Windows.Forms.ToolStripButton _studyBrowserBtn;
		private System.Windows.Forms.ToolStripButton _minimizeBtn;
		private System.Windows.Forms.ToolStripButton _exitBtn;
		private System.Windows.Forms.MenuItem _addVerticalSplitMI;
		private System.Windows.Forms.ContextMenu _addSplitMenu;
		#endregion Private Vars

        #region Public Variables

		internal HangingProtocolViewModel HangingProtocol
		{
			get 
			{
				if (_currentStudyTab != null)
					return this._currentStudyTab.StudyPresenterAdapter.HangingProtocol;
				return null;
			}
			set
			{
				if (_currentStudyTab != null)
					this._currentStudyTab.StudyPresenterAdapter.HangingProtocol = value;
			}
		}

		internal IStudyPresenterAdapter StudyPresenterAdapter
		{
			get 
			{
				if (_currentStudyTab != null)
					return this._currentStudyTab.StudyPresenterAdapter;
				return null;
			}
		}

		public bool IsKeyImagesFloating
		{
			get
			{
				bool retVal = false;
				if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.DisplaySurface != null && this.StudyPresenterAdapter.Study != null)
				{
					foreach (DisplaySetDocumentViewModel series in this.StudyPresenterAdapter.Study.Series)
					{
						if (series.DocumentData.IsKeyImages)
						{
							// The first key-images series found decides, and false is returned
							// when there is none.
							return series.IsFloating;
						}
					}
				}

				return retVal;
			}
			set
			{
				if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.DisplaySurface != null && this.StudyPresenterAdapter.Study != null)
				{
					foreach (DisplaySetDocumentViewModel series in this.StudyPresenterAdapter.Study.Series)
					{
						if (series.DocumentData.IsKeyImages)
						{
							series.IsFloating = value;
							// Floating and layout exclusion are set together for the first
							// key-images series only.
							series.ExcludeFromLayout = value;
							break;
						}
					}
				}
			}
		}

        public bool MagnifyMode
        {
            get
            {
                bool setting = false;
                if (this.StudyPresenterAdapter != null)
                    setting = this.StudyPresenterAdapter.MagnifyMode;
                return setting;
            }
            set
            {
                if (this.StudyPresenterAdapter != null)
                    this.StudyPresenterAdapter.MagnifyMode = value;
            }
        }

		/// <summary>	Gets the control of the active image. </summary>
		/// <value>	The control of the active image. </value>
		internal ImageBoxControl ActiveImageBox
		{
			get
			{
				ImageBoxControl retVal = null;
				if (this._currentStudyTab != null)
				{
					// The box tracked from selection events wins. The presenter's selected box is
					// the fallback when nothing is tracked.
					if ((retVal = this._activeImageBoxControl) == null && this._currentStudyTab.StudyPresenterAdapter != null)
					{
						retVal = this._currentStudyTab.StudyPresenterAdapter.SelectedImageBoxControl;
					}
				}
				return retVal;
			}
		}

		public StudyDocumentViewModel ActiveStudy
		{
			get
			{
				if (this.StudyPresenterAdapter != null)
					return this.StudyPresenterAdapter.Study;
				return null;
			}
		}

		/// <summary>	Gets the study group for the active studys tab . </summary>
		/// <value>	The study group. </value>
		internal StudyDocumentViewModel ActiveStudyGroup
		{
			get
			{
				if (this._currentStudyTab != null)
					return this._currentStudyTab.Study;
				return null;
			}
		}

		/// <summary>	Gets or sets the active hanging protocol's model. </summary>
		/// <value>	HangingProtocol Model. </value>
		internal Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol ActiveHangingProtocol
		{
			get
			{
				if (_currentStudyTab != null && _currentStudyTab.StudyPresenterAdapter.HangingProtocol != null)
					return _currentStudyTab.StudyPresenterAdapter.HangingProtocol.Model;
				return null;
			}
			set
			{
				if (_currentStudyTab != null && _currentStudyTab.Study != null)
				{
					if (value == null)
					{
						_currentStudyTab.StudyPresenterAdapter.HangingProtocol = null;
					}
					else
					{
						// The protocol model is cloned, so later edits in this study do not change
						// the caller's model.
						_currentStudyTab.StudyPresenterAdapter.HangingProtocol = new HangingProtocolViewModel(value.Clone() as Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol);
					}
				}
			}
		}

		public IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocumentViewModels
		{
			get
			{
				if (this.StudyPresenterAdapter != null)
					return this.StudyPresenterAdapter.DisplaySetDocumentViewModels;
				else
					return null;
			}
		}

		public bool CrossLocalizing
		{
			get { return _crossLocalizing; }
		}


		/// <summary>	Gets or sets an object identifier for the instance. </summary>
		/// <value>	The id. </value>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>	Gets the studies that the LightBox currently contains. </summary>
		/// <value>	The studies displayed in this lightbox. </value>
		internal StudyDocumentViewModel[] Studies
		{
			get
			{
				if (_studyTabControl == null)
					return new StudyDocumentViewModel[] { };

				StudyDocumentViewModel[] retVal = new StudyDocumentViewModel[_studyTabControl.ItemCount];
				for (int i = 0; i < _studyTabControl.ItemCount; i++)
				{
					retVal[i] = _studyTabControl[i];
				}

				return retVal;
			}
		}

		/// <summary>	tile all - (non-xperience only) </summary>
		/// <remarks>
		///      If true, the study will tile all series contained in the study when new series are added or removed
		///over-ride any previous series settings
		/// 
		///      if false, user settings are respected and can only be changed by pressing the tile all button
		///      </remarks>
		public bool TilingAll
		{
			get { return _tileAll; }
			set
			{
				if (_tileAll != value)
				{
					_tileAll = value;
					// Only switching to true re-tiles. Setting the same value again does nothing.
					if (_tileAll == true)
						this.TileAllSeries();
				}
			}
		}

		/// <summary>	Gets the number of instances currently in use. </summary>
		/// <value>	The instance count. </value>
		public static int StudyFormCount
		{
			get { return _numInstances; }
		}

		/// <summary>	Gets the instance number. </summary>
		/// <value>	The instance number. </value>
		public int InstanceNumber
		{
			get { return _instanceNumber; }
		}

		/// <summary>	Gets a value indicating whether the sizing left edge. </summary>
		/// <value>	true if sizing left edge, false if not. </value>
		public bool SizingLeftEdge
		{
			get { return _sizingLeftEdge; }
		}

		/// <summary>	Gets a value indicating whether the sizing right edge. </summary>
		/// <value>	true if sizing right edge, false if not. </value>
		public bool SizingRightEdge
		{
			get { return _sizingRightEdge; }
		}

		#endregion // Public Variables

		#region Public Methods

		/// <summary>	Resets the instance number. </summary>
		public void ResetInstanceNumber()
		{
			_instanceNumber = 0;
		}

		public void ShowPatientHistory(StudyDocumentViewModel studyDoc, bool showModal)
		{
			if (studyDoc == null)
            {
                return;
            }

			// The key combines patient group and patient ID as "group:id", so the same ID in two
			// groups opens separate history windows.
			String uniquePatientKey = String.Format("{0}:{1}", studyDoc.Model.DocumentData.Patient.PatientGroup, studyDoc.Model.DocumentData.Patient.ID);

            // A non-modal request for a patient whose history window is already open does nothing.
            // Modal requests always go ahead.
            if (OpenPatientHistoryForms.PatientHistoryFormIsOpen(uniquePatientKey) == true && showModal == false)
            {
                return;
            }

            if (showModal == true)
            {
                // Modal windows get their own key suffix, so they never collide with the open
                // non-modal window of the same patient.
                uniquePatientKey += ":MODAL";
            }

			DataSource dataSource = studyDoc.Model.DocumentData.Datasource;
			Meltavex.Pacs.Documents.Models.StudyPatientModel patientStudyInfo = studyDoc.Model.DocumentData.ToPatientStudyInfo().ToStudyPatientModel();
            patientStudyInfo.Datasource = dataSource;
			patientStudyInfo.CacheDatasource = App.Instance.DataSources.CacheDataSource;

            if (patientStudyInfo.Datasource.MultiSourcePatientMatchingEnabled)
            {
                patientStudyInfo.MultiSourcePatientMatchingDatasources = App.Instance.DataSources.MultiSourcePatientMatchingOnlineSources;
            }

            OpenPatientHistoryForms.AddKeyForNewPatientHistoryForm(uniquePatientKey);

			StudyFormPreferences studyFormPreferences = App.Instance.Preferences.General.StudyFormPreferenceList[InstanceNumber];
			IDialogPreferenceProvider dialogPreferenceProvider = studyFormPreferences;

	        if (dialogPreferenceProvider != null)
	        {
		        dialogPreferenceProvider.GetPreferences(new PatientHistoryForm(this, dialogPreferenceProvider));
	        }

			LoadPatientHistoryMessage loadMessage = new LoadPatientHistoryMessage()
			{
				Modal = showModal,
				Study = patientStudyInfo.ToBrowserStudyModel(),
				InstancePrefs = new PatientHistoryWindowInstancePreferences()
				{
					Location = studyFormPreferences.PatientHistoryFormPreferences.GetLocation(studyFormPreferences.PatientHistoryFormPreferences.Size, this),
					Size = studyFormPreferences.PatientHistoryFormPreferences.Size,
					InstanceNumber = this.InstanceNumber,
					ParentWindow = this,
					PatientKey = uniquePatientKey
				}
			};

			PatientHistoryWindowSharedPreferences sharedPrefs = App.Instance.Preferences.General.SharedPatientHistoryPreferences;

			// Shared preferences below schema 1 are rebuilt from the older per-form preferences.
			// The related-study grouping flag is copied over from the main form settings.
			if( sharedPrefs.Schema < 1 )
			{
				sharedPrefs = App.Instance.Preferences.General.PatientHistoryPrefs.ToSharedpatientHistoryPreferences();
				sharedPrefs.GroupByStudyRelationship = App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences.RelatedStudyListControlPreferences.GroupByRelationship;
			}

			loadMessage.SharedPrefs = sharedPrefs;

			PatientHistoryIncomingMediator.Instance.NotifyColleagues(
				PatientHistoryIncomingMessages.LoadStudyHistory_New, 0, loadMessage, false);
        }

		/// <summary>	Updates the patient history settings. </summary>
		/// <remarks>	Handles update requests from patient history forms. </remarks>
        private static void OnUpdatePatientHistorySettings(object obj)
        {
			var message = obj as SavePatientHistorySettingsMessage;
			
			if (message != null)
			{
				App.Instance.Preferences.General.SharedPatientHistoryPreferences = message.SharedPrefs;

				// The instance number in the message indexes the per-form preference list. It must
				// refer to an entry that exists, or the indexer throws.
				StudyFormPreferences studyFormPreferences = App.Instance.Preferences.General.StudyFormPreferenceList[message.InstancePrefs.InstanceNumber];

				if (studyFormPreferences != null)
				{
					studyFormPreferences.PatientHistoryFormPreferences.Size = message.InstancePrefs.Size;
					studyFormPreferences.PatientHistoryFormPreferences.SetLocation(new Point() { X = (int)message.InstancePrefs.Location.X, Y = (int)message.InstancePrefs.Location.Y }, (Form)message.InstancePrefs.ParentWindow);
				}
			}
        }

		public void SetPatientHistoryFormVisible(bool visible)
        {
            if (this.ActiveStudy == null)
            {
                return;
            }

            if (ActiveStudy.Model == null)
            {
                return;
            }

            if (ActiveStudy.Model.DocumentData == null)
            {
                return;
            }

			UniqueStudyIdentifier uniqueStudyIdentifier = new UniqueStudyIdentifier()
			{
				StudyUID = (string)ActiveStudy.Model.DocumentData.StudyInstanceUID,
				PatientGroup = ActiveStudy.Model.DocumentData.Patient.PatientGroup
			};

			PatientHistoryVisibilityMessage message = new PatientHistoryVisibilityMessage() {StudyIdentifier = uniqueStudyIdentifier, Visible = visible};
	        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
				PatientHistoryIncomingMessages.SetVisible, 0, message, true);
        }

		///<summary>
		///   Suspart the laying out of the display panel
		///</summary>
		public void SuspendDisplayPanelLayout()
		{
			_layoutSuspended = true;
		}

		/// <summary>	Resume Layout of the display panel </summary>
		public void ResumeDisplayPanelLayout()
		{
			_layoutSuspended = false;
			LaunchTools();
		}

		/// <summary>	Sets floating series image box as active. </summary>
		/// <param name="control">	The Image Box control. </param>
		internal void SetFloatingSeriesActiveImageBox( ImageBoxControl control)
		{
			ClearLayoutSelections();
			InitializeSelectedImageBoxControl(control);
		}


		/// <summary>	Start spine labeling, if it is the active tool. </summary>
		public void StartSpineLabelingIfNeeded()
		{
			if (App.Instance.MainForm.DicomViewer.ActiveWorkspace.CurrentTool == RadiologistTool.SpineLabeling)
				CommandProcessor.StartSpineLabeling();
		}
				
		/// <summary>	Activate me. </summary>
		public void ActivateMe()
		{
			UpdateImageBoxMenuItems(ActiveImageBox, true);
			UpdateRenderers(true);

			if (_studyTabControl != null)
			{
				_studyTabControl.BackColor = SystemColors.ActiveCaption;
			}
			if (_workspaceButton != null)
			{
				_workspaceButton.BackColor = SystemColors.ActiveCaption;
			}
			if (_currentStudyTab != null && _currentStudyTab.StudyPresenterAdapter != null)
				this.InitializeStudyPresenterCommands(_currentStudyTab.StudyPresenterAdapter);

			Refreshmenus(true);
            
			App.Instance.MainForm.PauseAllCines = false;

		}

		/// <summary>	Show it on top of everything, but don't call this.Activate() to change WindowState or set
		/// 			it as the active child window of the parent (May want this in the future).
		/// 			</summary>
		public void ActivateWithoutSettingAsActiveChild()
		{
			this.WindowState = FormWindowState.Normal;
			this.Activate();
		}

		/// <summary>	Add series horizontal split. </summary>
		public void AddSeriesHorizontalSplit()
		{
			SeriesHorizontalSplit();
		}

		/// <summary>	Add series vertical split. </summary>
		public void AddSeriesVerticalSplit()
		{
			SeriesVerticalSplit();
		}



		/// <summary>	Adds a study to this light box. </summary>
		/// <param name="study">	The study. </param>
		internal void AddStudyGroup(StudyDocumentViewModel study)
		{
			AppendStudyGroup(study);
		}

		/// <summary>	Open study group. </summary>
		/// <param name="study">	The study. </param>
		internal void OpenStudyGroup(StudyDocumentViewModel study)
		{
			if (AppendStudyGroup(study))
				_newlyAddedStudyGroups.Add(study);
		}

		/// <summary>	Brings the next study window to front. </summary>
		public void BringNextStudyToFront()
		{
			_studyTabControl.SelectedIndex = _studyTabControl.SelectedIndex + 1;
		}

		/// <summary>	Brings the previous study window to front. </summary>
		public void BringPreviousStudyToFront()
		{
			_studyTabControl.SelectedIndex = _studyTabControl.SelectedIndex - 1;
		}

		/// <summary>	Brings a particular study window to front. </summary>
		/// <exception cref="ArgumentNullException">	Thrown when study is null. </exception>
		/// <param name="study">	The study. </param>
		public bool BringStudyToFront(StudyDocumentViewModel study)
		{
			if (study == null)
				throw new ArgumentNullException(Strings.R_LightBox0002);

			bool retVal = false;
			for (int i = 0; i < _studyTabControl.ItemCount; i++)
			{
				if (_studyTabControl[i].Model.InstanceUID == study.Model.InstanceUID)
				{
					_studyTabControl.SelectedIndex = i;
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		/// <summary>	Bring study and series to front. </summary>
		/// <exception cref="ArgumentNullException">	Thrown when study is null. </exception>
		/// <param name="study">	The study. </param>
		/// <param name="seriesList">	List of series. </param>
		/// <returns> true if it succeeds, false if it fails</returns>
		internal bool BringStudyAndSeriesToFront(StudyDocumentViewModel study, List<DisplaySetDocumentViewModel> seriesList)
		{
			if (study == null)
				throw new ArgumentNullException(Strings.R_LightBox0002);

			bool retVal = false;
			if (this.StudyPresenterAdapter != null)
			{
				for (int i = 0; i < _studyTabControl.ItemCount; i++)
				{
					if (_studyTabControl[i].Model.InstanceUID == study.Model.InstanceUID)
					{
						_studyTabControl.SelectedIndex = i;
						StudyPresenterAdapter.BringSeriesToFront(seriesList);
						retVal = true;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>	Change active image box view mode. </summary>
		/// <param name="viewMode">	The view mode. </param>
		public void ChangeActiveImageBoxViewMode(SeriesViewMode viewMode)
		{
			if (ActiveImageBox != null && ActiveImageBox.DataContext != null)
			{
				var activeImageBoxDef = ActiveImageBox.DataContext;
				switch (viewMode)
				{
					case SeriesViewMode.Cine:
					    // Key-images series always fall back to tiled layout for cine, MPR, fusion
					    // and ECG, and the menu then shows tiled.
					    if (ActiveImageBox.DisplaySetDocument.DocumentData.IsKeyImages)
					    {
                            activeImageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
                            viewMode = SeriesViewMode.Tiled;
					    }
                        else
                        {
                            activeImageBoxDef.LayoutType = ImageBoxLayoutType.Cine;
                        }
						break;
					case SeriesViewMode.MPR:
					    if (ActiveImageBox.DisplaySetDocument.DocumentData.IsKeyImages)
					    {
					        activeImageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
					        viewMode = SeriesViewMode.Tiled;
					    }
					    else
					    {
                            activeImageBoxDef.ReformattingOperation = ImageBoxReformattingOperation.MPR;
                            activeImageBoxDef.LayoutType = ImageBoxLayoutType.Reformat;
						}
						break;
					case SeriesViewMode.ImageFusion:
					    if (ActiveImageBox.DisplaySetDocument.DocumentData.IsKeyImages)
					    {
					        activeImageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
					        viewMode = SeriesViewMode.Tiled;
                            MessageBox.Show(this, Strings.R_ImageFusionBox0004);
					    }
					    else
					    {
                            activeImageBoxDef.ReformattingOperation = ImageBoxReformattingOperation.Fusion;
                            activeImageBoxDef.LayoutType = ImageBoxLayoutType.Reformat;
						}
						break;
					case SeriesViewMode.Tiled:
						activeImageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
						break;
					case SeriesViewMode.ECG:
						if (ActiveImageBox.DisplaySetDocument.DocumentData.IsKeyImages)
						{
                            activeImageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
                            viewMode = SeriesViewMode.Tiled;
						}
						else if (ActiveImageBox.DisplaySetDocument.DocumentData.Modality != "ECG")
						{
							MessageBox.Show(this, Strings.OnlyECGAllowed);
						}
						else
						{
							activeImageBoxDef.ReformattingOperation = ImageBoxReformattingOperation.ECG;
							activeImageBoxDef.LayoutType = ImageBoxLayoutType.ECG;
						}
						break;
					case SeriesViewMode.Doc:
						activeImageBoxDef.ReformattingOperation = ImageBoxReformattingOperation.Doc;
						// Documents reuse the ECG layout type with the Document reformatting
						// operation.
						activeImageBoxDef.LayoutType = ImageBoxLayoutType.ECG;
						break;
					default:
						throw new InvalidEnumArgumentException(string.Format(Strings.R_LightBox0003, viewMode.ToString()));
				}

				UpdateViewStateMenu(viewMode);
			}
		}

		/// <summary>	Closes the active study series. </summary>
		/// <param name="series">	The series. </param>
		public void CloseActiveStudySeries(DisplaySetDocumentViewModel series)
		{
			if (StudyPresenterAdapter != null)
				StudyPresenterAdapter.CloseDocument(series);
		}

		/// <summary>	Closes the active study. </summary>
		public void CloseActiveStudy()
		{
			if (_studyTabControl.SelectedIndex >= 0)
			{
				var study = _studyTabControl[_studyTabControl.SelectedIndex];
				CloseStudy(study);
			}
		}

		/// <summary>	Closes the all studies. </summary>
		/// <returns>	True if it succeeds, false if it fails. </returns>
		public bool CloseAllStudies()
		{
			var allStudiesCompletlyClosed = true;
			if (_studyTabControl != null)
			{
				List<StudyDocumentViewModel> studiesToClose = new List<StudyDocumentViewModel>();
				for (int i = 0; i < _studyTabControl.ItemCount; i++)
				{
					// The selected study is queued last, so all background tabs close before the
					// visible one. Closing stops at the first study that refuses, and the
					// remaining ones stay open.
					if (i != _studyTabControl.SelectedIndex)
						studiesToClose.Add(_studyTabControl[i]);
				}

				if (_studyTabControl.SelectedItem != null)
					studiesToClose.Add(_studyTabControl.SelectedItem.Study);

				foreach (var study in studiesToClose)
				{
					if (!CloseStudy(study))
					{
						allStudiesCompletlyClosed = false;
						break;
					}
				}

				studiesToClose.Clear();
				studiesToClose = null;
			}

			return allStudiesCompletlyClosed;
		}

		/// <summary>	Closes the given study. </summary>
		/// <exception cref="ArgumentNullException">	Thrown when study is null. </exception>
		/// <param name="study">	The study. </param>
		/// <returns>	Returns whether or not the study closed successfully. </returns>
		internal bool CloseStudy(StudyDocumentViewModel study)
		{
			// The status text is shown before the null check, so a null study still updates the
			// status bar with an empty name before the exception.
			string patientFirstLastName = study != null && study.Model != null && study.Model.DocumentData != null && study.Model.DocumentData.Patient != null ? study.Model.DocumentData.Patient.ToFirstNameLastNameString() : string.Empty;
			App.Instance.MainForm.ShowStatus(string.Format(Strings.ClosingStudyFor, patientFirstLastName), false);

			if (study == null)
				throw new ArgumentNullException(Strings.R_LightBox0004);

			// Colleagues are told the study closed before the close can still be cancelled by
			// ClosingStudyGroup or the workflow prompt.
			if (study.Model != null && study.Model.DocumentData != null)
				StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.CloseStudy, new BrowserStudyModel() { Accession = study.Model.DocumentData.AccessionNumber, StudyUID = (string)study.Model.DocumentData.StudyInstanceUID, Modality = study.Model.DocumentData.Modality });

			CancelEventArgs<StudyDocumentViewModel> args = new CancelEventArgs<StudyDocumentViewModel>(study);
			ClosingStudyGroup(args);

			if (args.Cancel)
				return false;
			else
			{
				if (StudyPresenterAdapter != null)
				{
					// A non-null description means the presenter has unfinished workflow. The user
					// must confirm before the close goes ahead.
					string msg = StudyPresenterAdapter.IncompleteWorkflowDescription;
					if (msg != null)
					{
						if (MessageBox.Show(msg + Environment.NewLine + Environment.NewLine + Strings.DicomViewer_CloseWorkspacePrompt, Strings.DicomViewer_CloseAllStudiesIncompleteMammoSequence, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
						{
							return false;
						}
					}
				}

				// The tab is removed before CloseStudyGroup saves and disposes the study, so the
				// tab strip never shows a disposed study.
				if (_studyTabControl != null)
					_studyTabControl.RemoveStudyGroup(study);

				if (_newlyAddedStudyGroups != null)
					_newlyAddedStudyGroups.Remove(study);

				CloseStudyGroup(study);

				return true;
			}
		}

		/// <summary>	Query if this LightBox contains study documents for single patient. </summary>
		/// <param name="patientID">	Identifier for the patient. </param>
		/// <returns>	true if study documents for single patient, false if not. </returns>
		public bool ContainsStudiesForSinglePatient(string patientID)
		{
			// An empty lightbox never counts as holding a single patient.
			bool retVal = _studyTabControl.ItemCount > 0;
			foreach (var doc in this.Studies)
			{
				if (doc.Model.DocumentData.Patient.ID != patientID)
				{
					retVal = false;
					break;
				}
			}
			return retVal;
		}

		/// <summary>	Query if this object contains current study document. </summary>
		/// <returns>	true if current study document, false if not. </returns>
		public bool ContainsCurrentStudy()
		{
			if (!this.IsDisposed && _studyTabControl != null)
			{
				foreach (var doc in this.Studies)
				{
					if (doc.IsCurrentStudy)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>	Query if this LightBox contains study document. </summary>
		/// <param name="study">	The study. </param>
		/// <returns>	true if study document, false if not. </returns>
		public bool ContainsStudy(StudyDocumentViewModel study)
		{
			bool retVal = false;
			foreach (var doc in this.Studies)
			{
				if (doc == study)
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		/// <summary>	Deactivate me. </summary>
		public void DeactivateMe()
		{
			if (_viewStateMenuItemName != null)
				App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(false, _viewStateMenuItemName);

			if (_currentStudyTab != null && _currentStudyTab.StudyPresenterAdapter != null)
				this.DeinitializeStudyPresenterCommands(_currentStudyTab.StudyPresenterAdapter);

			UpdateRenderers(false);
			Refreshmenus(false);

			if (_studyTabControl != null)
				_studyTabControl.BackColor = SystemColors.InactiveCaption;
			if (_workspaceButton != null)
			{
				_workspaceButton.BackColor = SystemColors.InactiveCaption;
			}
		}

		/// <summary>	Gets the child at point. </summary>
		/// <param name="point">	The point. </param>
		/// <returns>	The child at point. </returns>
		internal ImageBoxControl GetChildAtPoint(Point point)
		{
			ImageBoxControl retVal = null;
			
			if (this.StudyPresenterAdapter != null)
			{
				foreach (ImageBoxControl ibc in this.StudyPresenterAdapter.DisplaySurface.Controls)
				{
					if (ibc.Bounds.Contains(point))
					{
						retVal = ibc;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>	Gets most recent study date. </summary>
		/// <value>	The most recent study date. </value>
		public DateTime MostRecentStudyDate
		{
			get
			{
				// With no studies the result is DateTime.MinValue.
				DateTime retVal = DateTime.MinValue;
				foreach (var doc in this.Studies)
				{
					if (doc.Model.DocumentData.StudyDate.CompareTo(retVal) > 0)
						retVal = doc.Model.DocumentData.StudyDate;
				}
				return retVal;
			}
		}

		/// <summary>	Navigate to next series. </summary>
		internal void NavigateToNextSeries()
		{
			if (this.StudyPresenterAdapter != null)
				this.StudyPresenterAdapter.NavigateToNextDocument();
		}

		/// <summary>	Navigate to previous series. </summary>
		internal void NavigateToPreviousSeries()
		{
			if (this.StudyPresenterAdapter != null)
				this.StudyPresenterAdapter.NavigateToPreviousDocument();
		}

		/// <summary>	Removes all study documents. </summary>
		public void RemoveAllStudyDocuments()
		{
			_studyTabControl.RemoveAll();
		}

		/// <summary>	Removes the study group. </summary>
		/// <param name="study">	The study. </param>
		internal void RemoveStudyGroup(StudyDocumentViewModel study)
		{
			if (study == this.ActiveStudyGroup)
				CloseStudyRelatedDialogs();

			this._studyTabControl.RemoveStudyGroup(study);
			OnStudyGroupClosed(study);
		}

		/// <summary>	Sets a get workspace menu callback. </summary>
		/// <param name="callback">	The callback. </param>
		internal void SetGetWorkspaceMenuCallback(GetWorkspaceMenuCallback callback)
		{
			_getWorkspaceMenuCallback = callback;
		}

		/// <summary>	Shows the image selection warning. </summary>
		public void ShowImageSelectionWarning()
		{
			MessageBox.Show(this, Strings.StudyForm0001);
		}

		/// <summary>	Stops all cines. </summary>
		public void StopAllCines()
		{
			if (this.StudyPresenterAdapter != null)
			{
				foreach (ImageBoxControl c in this.StudyPresenterAdapter.DisplaySurface.Controls)
				{
					if (c.DataContext.LayoutType == ImageBoxLayoutType.Cine)
					{
						CineImageBox cinebox = c as CineImageBox;
						if (cinebox.CinePlaying || cinebox.CinePaused)
						{
							cinebox.StopCine();
						}
					}
				}
			}
		}

		/// <summary>	Resume all cines. </summary>
		public void ResumeAllCines()
		{
			foreach (CineImageBox cinebox in this._suspendedCines)
			{
				cinebox.StartCine();
			}
			this._suspendedCines.Clear();
		}

		/// <summary>	Suspend all cines. </summary>
		public void SuspendAllCines()
		{
			if (this.StudyPresenterAdapter != null)
			{
				foreach (ImageBoxControl c in this.StudyPresenterAdapter.DisplaySurface.Controls)
				{
					if (c.DataContext.LayoutType == ImageBoxLayoutType.Cine)
					{
						CineImageBox cinebox = c as CineImageBox;
						if (cinebox.CinePlaying)
						{
							cinebox.PauseCine();
							this._suspendedCines.Add(cinebox);
						}
					}
				}
			}
		}
		#endregion // Public Methods

		#region Dictation Methods

		/// <summary>	Default microphone has problem. </summary>
		/// <exception cref="ArgumentNullException">	Thrown when message is null. </exception>
		/// <param name="message">	  	The message. </param>
		/// <returns>	true if it succeeds, false if it fails. (true if problem found.) </returns>
		public bool DefaultMicrophoneHasProblem(ref string message)
		{
			bool retVal = false;

			if (message == null)
				throw new ArgumentNullException("message");

			// The device is checked once per application session. After the settings load, later
			// calls return false without checking again.
			if (!App.Instance.MainForm.DefaultMicSettingsLoaded)
			{
				MicrophoneSettings settings = RecordingDevices.LoadDefaultMicSettings();
				if (settings != null)
				{
					App.Instance.MainForm.DefaultMicSettingsLoaded = true;

					// Calc volume percentage
					int vol = 10;
					bool volumeIsLow = false;
					if (settings.ContainsVolume)
					{
						if (settings.Volume >= settings.VolumeMin && settings.Volume <= settings.VolumeMax)
						{
							float volRange = settings.VolumeMax - settings.VolumeMin;
							if (volRange > 0.0f)
								vol = (int)(((settings.Volume - settings.VolumeMin) / volRange) * 100.0f);
						}

						if (vol < 10)
							volumeIsLow = true;
					}

					// Mute together with low volume gets its own message, so this combined test
					// must come before the single-condition branches.
					if (settings.Mute && volumeIsLow)
					{
						message = string.Format(Strings.R_LightBox0020);
						retVal = true;
					}
					else if (settings.Mute)
					{
						message = string.Format(Strings.R_LightBox0021);
						retVal = true;
					}
					else if (volumeIsLow)
					{
						message = string.Format(Strings.R_LightBox0022);
						retVal = true;
					}
				}
			}
			return retVal;
		}

		/// <summary>	Dictates the given study. </summary>
		/// <param name="studyDoc">	The study. </param>
		public void Dictate(StudyDocumentViewModel studyDoc = null)
		{
			if (studyDoc == null)
				studyDoc = this.ActiveStudy;

			if (studyDoc == null)
			{
				App.Instance.ShowMessage(Strings.CommandProcessor0023);
				return;
			}

			bool dictationAllowed = true;
			if (studyDoc.Model != null && studyDoc.Model.DocumentData != null)
			{
				if (studyDoc.Model.DocumentData.Modality == "ECG")
				{
					App.Instance.ShowMessage(Strings.CommandProcessor0078);
					return;
				}
				if (studyDoc.Model.DocumentData.Datasource != null)
				{
					try
					{
						// If the setting cannot be read from the data source, comparison dictation
						// stays allowed.
						dictationAllowed = studyDoc.Model.DocumentData.Datasource.GetMeltavexServiceInterface<IDictationSettings>().AllowComparisonDictation;
					}
					catch
					{
					}
				}
			}

			// Comparison dictation (a study that is not the current study) is refused only when
			// the data source forbids it. The current study may always be dictated here.
			if (!dictationAllowed && !studyDoc.IsCurrentStudy)
			{
				App.Instance.ShowMessage(Strings.ComparisonDictationNotAllowed);
				return;
			}
			
			// Authorize is expected to throw when the permission is missing, which ends the method
			// before any prompt.
			App.Instance.Authorize(NovaPacsPermission.Dictation);

			if (studyDoc.IsReviewed)
			{
				if (DialogResult.No == App.Instance.ShowMessage(Strings.DictationForm0002, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					return;
			}

			if (!studyDoc.OpenedExplicitly)
			{
				Logging.Default.Warning(string.Format("Attempted to dictate a study not opened explicitly by the user. InstanceUID: {0}.", studyDoc.Model.InstanceUID));
				if (App.Instance.AppSettings.WarnStudyNotOpenedExplicitly)
				{
					if (DialogResult.No == App.Instance.ShowMessage("The current study was not opened explicitly. Are you sure you want to dictate this study?", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						return;
				}
			}

			string message = "";
			// DefaultMicrophoneHasProblem runs last in the condition, so the device is only
			// queried when the check is enabled and the provider needs it. A problem is only
			// reported; dictation still starts.
			if (App.Instance.AppSettings.CheckMicrophoneOnDictationStart && DictationProviderRequiresMicrophoneCheck() && DefaultMicrophoneHasProblem(ref message))
			{
				App.Instance.ShowMessage(string.Format(Strings.R_LightBox0023, message));
			}

			StartDictation(DictationProviders.Current, studyDoc);
			// StartedDictation is set even when StartDictation catches and reports a provider
			// error.
			studyDoc.StartedDictation = true;
		}

		/// <summary>	Starts a dictation. </summary>
		/// <param name="provider">	The provider. </param>
		/// <param name="studyDoc">   	The study. </param>
		public void StartDictation(ViewerExtension.Dictation.IDictationProvider provider, StudyDocumentViewModel studyDoc)
		{
			try
			{
				string displayString = string.Format(Strings.LightBox_ContextDisplay, studyDoc.Model.DocumentData.Patient.LastName
					, studyDoc.Model.DocumentData.Patient.FirstName
					, studyDoc.Model.DocumentData.Patient.ID
					, studyDoc.Model.DocumentData.Patient.PatientGroup
					, studyDoc.Model.DocumentData.AccessionNumber);

				Hashtable contextData = new Hashtable();
				contextData["SITECODE"] = studyDoc.Model.DocumentData.Patient.PatientGroup;
				contextData["PATIENTID"] = studyDoc.Model.DocumentData.Patient.ID;
				contextData["ACCESSIONNUMBER"] = studyDoc.Model.DocumentData.AccessionNumber;
				contextData["STUDYUID"] = studyDoc.Model.InstanceUID;
				contextData["PATIENTGROUP"] = studyDoc.Model.DocumentData.Patient.PatientGroup;
				contextData["REMOTEADDRESS"] = studyDoc.Model.DocumentData.Datasource.IPAddress;
				contextData["REMOTEPORT"] = studyDoc.Model.DocumentData.Datasource.Port;
				contextData["REMOTINGOBJECT"] = PacsServiceNames.RISIntegrationService.ToString();
				contextData["TICKET"] = AuthenticationHelper.GetAuthenticationTicket(studyDoc.Model.DocumentData.Datasource.AuthToken).ToString();
				contextData["CONTEXTDISPLAY"] = String.Format("{0}", displayString);
				contextData["FACILITY"] = studyDoc.Model.DocumentData.FacilityName;
				contextData["MODALITY"] = studyDoc.Model.DocumentData.Modality;
				contextData["MESSAGE"] = "";
				contextData["FILENAME"] = "";
				contextData["ISCURRENTSTUDY"] = studyDoc.IsCurrentStudy;
				// The provider setting is compared in upper case with whitespace trimmed. An
				// unknown provider passes an empty form type through to the provider.
				switch (App.Instance.AppSettings.DictationProvider.ToUpper().Trim())
				{
					case "BASIC": contextData["AUDIOFORMTYPE"] = "Meltavex.Common.Multimedia.BasicAudioForm,Meltavex"; break;
					case "DRAGON": contextData["AUDIOFORMTYPE"] = "Meltavex.Common.Multimedia.VoiceRecognitionForm,Meltavex"; break;
					default: contextData["AUDIOFORMTYPE"] = ""; break;
				}

				System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Calling dictation provider. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
				provider.Dictate(contextData);
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(studyDoc.Model.DocumentData.Datasource, Strings.R_StudyForm0020, studyDoc.Model.GetContext(), ex);
			}
		}

		/// <summary>	Dictation provider requires microphone check. </summary>
		/// <returns>	true if it succeeds, false if it fails. </returns>
		public bool DictationProviderRequiresMicrophoneCheck()
		{
			// The check defaults to required. Only the DRAGON provider skips it, and an error
			// reading the setting also leaves it required.
			bool retVal = true;
			try
			{
				string provider = App.Instance.AppSettings.DictationProvider.ToUpper().Trim();
				if (provider == "DRAGON")
				{
					retVal = false;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(String.Format("<Dictation> Exception in DictationProviderRequiresMicrophoneCheck. {0} {1}", DateTime.Now.ToString("HH:mm:ss FFFF"), ex.Message));
			}

			return retVal;
		}

		#endregion // Dictation Methods

		#region Refactored Study Methods

		/// <summary>	Call this to update the text in the title bar.  Intended to be called when
		/// 			changes are made to the studies open, or when the currently selected
		/// 			image changes
		/// 			</summary>
		public void RefreshStudyTitle()
		{
			AddOrRemoveHPTitleComboFromMainToolbar();

			if (this.StudyPresenterAdapter != null && StudyPresenterAdapter.Study != null)
			{
				var study = StudyPresenterAdapter.Study;
				DisplaySetDocumentViewModel selectedSeries = this.ActiveImageBox == null ? null : this.ActiveImageBox.DisplaySetDocument;
				_studyTabControl.RefreshStudyTab(study, selectedSeries);

				if (!study.ExactProtocolMatchFound && !study.NoMatchNotificationShown)
				{
					study.NoMatchNotificationShown = true;
					StartFlashing();
				}
			}
			else
			{
				StopFlashing();
			}
		}

		private void AddOrRemoveHPTitleComboFromMainToolbar()
		{
			string activeSeriesModality = string.Empty;
			DisplaySetDocumentViewModel selectedSeries = this.ActiveImageBox == null ? null : this.ActiveImageBox.DisplaySetDocument;
			if (selectedSeries != null)
				activeSeriesModality = selectedSeries.DocumentData.Modality.ToLower();

			if (App.Instance.IsAuthorized(NovaPacsPermission.CreateApplyProtocols) || App.Instance.IsAuthorized(Permission.UserAdmin))
			{
				// The quick-access control is shown only to users who may apply protocols or
				// administer users, and never for document or ECG series.
				if (activeSeriesModality != "doc" && activeSeriesModality != "ecg")
				{
					if (_mainToolStrip != null && !_mainToolStrip.Items.Contains(_spQuickAccessControl))
						_mainToolStrip.Items.Insert(_hpTitleComboControlIndex, _spQuickAccessControl);
					return;
				}
			}

			if (_mainToolStrip != null && _mainToolStrip.Items.Contains(_spQuickAccessControl))
				_mainToolStrip.Items.Remove(_spQuickAccessControl);
		}

		/// <summary>	Starts flashing. </summary>
		/// <remarks>	Outline matching icon red to notify user that HP did not result in an exact match </remarks>
		public void StartFlashing()
		{
			StopFlashing();

			// The timer's first tick, after 5000 ms, stops the flashing, so each start flashes
			// once for that time.
			this.flashTimer.Enabled = true;
		}

		/// <summary>	Stops flashing. </summary>
		public void StopFlashing()
		{
			this.flashTimer.Enabled = false;
		}

		/// <summary>	Sets a series control. </summary>
		/// <param name="control">	The control. </param>
		/// <param name="doc">	  	The document. </param>
		internal void SetSeriesControl(TiledImageBox control, DisplaySetDocumentViewModel doc)
		{
		}

		/// <summary>	Sets synchronise between control and series. </summary>
		/// <param name="otherSeries">	The other series. </param>
		public void SetSyncWithSeries(DisplaySetDocumentViewModel otherSeries)
		{
			if (this.ActiveImageBox != null && otherSeries != null && otherSeries.Parent != null)
			{
                // Key-images, aggregate and teaching-file series are never synced with.
                if (otherSeries.DocumentData.IsKeyImages || otherSeries.IsAggregate || otherSeries.Parent.Model.DocumentData.IsTeachingFile)
                    return;
                ImageBoxCommand command = new ImageBoxCommand(10u, new object[] { otherSeries });
                this.ActiveImageBox.PerformOperation(ref command);
			}
		}

		/// <summary>	Synchronise with image. </summary>
		/// <param name="refDoc">			The reference document. </param>
		/// <param name="refSlot">			The reference slot. </param>
		/// <param name="onlyCorrespondingSlot">	True to only corresponding slot. </param>
		/// <param name="refPoint">				The reference point. </param>
		/// <param name="imageLayout">			The image layout. </param>
		public void SyncWithImage(ImageDocumentViewModel refDoc, int refSlot, bool onlyCorrespondingSlot, Vector3D refPoint, ImageSlotManager imageLayout)
		{
			// Syncing is skipped for aggregate, key-images and teaching-file sources. A null
			// source image is passed on to every tiled box.
			if (StudyPresenterAdapter == null || (refDoc != null && (refDoc.Parent.IsAggregate || refDoc.Parent.DocumentData.IsKeyImages || (refDoc.Parent.Parent != null && refDoc.Parent.Parent.Model.DocumentData.IsTeachingFile))))
				return;

            foreach (var c in this.StudyPresenterAdapter.DisplaySurface.Controls)
			{
                if (c is TiledImageBox)
                    (c as TiledImageBox).SyncWithImage(refDoc, refSlot, onlyCorrespondingSlot, refPoint, imageLayout);
			}
		}

		/// <summary>	Searches for the first tiled image box. </summary>
		/// <param name="displaySetDocumentView">	The display set document view model. </param>
		/// <returns>	null if it fails, else the found tiled image box. </returns>
		internal TiledImageBox FindTiledImageBox(DisplaySetDocumentViewModel displaySetDocumentView)
		{
            if (_currentStudyTab != null && _currentStudyTab.StudyPresenterAdapter != null && _currentStudyTab.StudyPresenterAdapter.DisplaySurface != null && _currentStudyTab.StudyPresenterAdapter.DisplaySurface.Controls != null)
			{
                foreach (var obj in _currentStudyTab.StudyPresenterAdapter.DisplaySurface.Controls)
                {
                    TiledImageBox ctl = obj as TiledImageBox;
                    if (ctl != null)
                    {
                        if (ctl.DisplaySetDocument != null && ctl.DisplaySetDocument.InstanceUID == displaySetDocumentView.InstanceUID)
                            return ctl;
                    }
                }
			}
			return null;
		}

		/// <summary>	Toggles a cross localize. </summary>
		public void ToggleCrossLocalize()
		{
			App.Instance.Authorize(NovaPacsPermission.CreateCrossImages);
			
			if (this.StudyPresenterAdapter != null)
				_crossLocalizing = this.StudyPresenterAdapter.CrossLocalize = !this.StudyPresenterAdapter.CrossLocalize;
		}


        /// <summary>
        /// Saving any critical findings to database
        /// </summary>
        public void SaveCriticalFindings(StudyDocumentViewModel study)
        {
            if (study == null || study.Model == null || study.Model.DocumentData == null || study.Model.DocumentData.Datasource.PatientData == null)
            {
                Logging.Default.Warning(Strings.CriticalFindings006);
                return;
            }

            Dictionary<string, List<DatasetFinding>> datasetCriticalFindings = study.DatasetCriticalFindings;
            Uid studyInstanceUID = study.Model.InstanceUID;
            Meltavex.PACS.Data.Interfaces.IClientPatientData patientData = study.Model.DocumentData.Datasource.PatientData;
            // This starts empty. RemoveOldCriticalFindings fills it from the database before
            // comparing, so it carries no state between calls.
            Dictionary<string, List<DatasetFinding>> storedStudyDatasetCriticalFindings = new Dictionary<string, List<DatasetFinding>>();

            try
            {
                if (study.DatasetCriticalFindings.Count > 0)
                {
                    bool buildStudyRecord = false;

                    foreach (var datasetInstanceUID in study.DatasetCriticalFindings.Keys)
                    {
                        foreach (DatasetFinding currentDatasetFinding in study.DatasetCriticalFindings[datasetInstanceUID])
                        {
                            // Only findings that are new, not immutable, and entered by the user
                            // logged into the study's data source are written. Findings of other
                            // users and already-stored findings are left untouched.
                            if (currentDatasetFinding.IsNew && !currentDatasetFinding.IsImmutable && study.Model.DocumentData.Datasource.UserID == currentDatasetFinding.UserID)
                            {
                                // Each insert runs on its own background task and is not awaited.
                                // Failures there are only logged verbosely and do not reach the
                                // catch below.
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        patientData.InsertOrUpdateDatasetsCriticalFindings(new PACS.Services.DatasetsCriticalFinding() { Finding = currentDatasetFinding.Finding, UserID = currentDatasetFinding.UserID, ModifiedDate = currentDatasetFinding.ModifiedDate }, datasetInstanceUID);
                                    }
                                    catch (Exception e)
                                    {
                                        Logging.Default.Verbose("Error occurred while inserting or updating critical findings.", e);
                                    }
                                });

                                Logging.Default.Verbose(string.Format(Strings.CriticalFindings015, currentDatasetFinding.Finding, currentDatasetFinding.UserID, currentDatasetFinding.DatasetInstanceUID, study.Model.InstanceUID, currentDatasetFinding.ModifiedDate));

                                // The finding is marked as no longer new as soon as its write is
                                // queued, not after the write succeeds. A failed write is
                                // therefore not retried on the next save.
                                currentDatasetFinding.IsNew = false;

                                // The study findings record form is shown once, after the loop,
                                // and only if at least one written finding is not yet among the
                                // study's stored findings.
                                if (!study.StoredFindings.Contains(currentDatasetFinding.Finding))
                                {
                                    buildStudyRecord = true;
                                }
                            }
                        }
                    }

                    if (buildStudyRecord)
                    {
                        this.AddStudyFindingRecord(null, study);
                    }
                }

                //delete records that become unchecked
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        this.RemoveOldCriticalFindings(patientData, (string)studyInstanceUID, storedStudyDatasetCriticalFindings, datasetCriticalFindings);
                    }
                    catch (Exception e)
                    {
                        Logging.Default.Verbose("Error occurred while removing old critical findings.", e);
                    }
                });
            }
            catch (Exception e)
            {
                Logging.Default.Warning(Strings.CriticalFindings006, e);
            }
        }

        /// <summary>
        /// Used to remove older critical findings from database
        /// </summary>
        private void RemoveOldCriticalFindings(Meltavex.PACS.Data.Interfaces.IClientPatientData patientData, string studyInstanceUID, Dictionary<string, List<DatasetFinding>> storedStudyDatasetCriticalFindings, Dictionary<string, List<DatasetFinding>> datasetCriticalFindings)
        {
            try
            {
                // This reads all findings stored for the study. A record is deleted when the
                // study's current findings for the same dataset UID hold no finding with equal
                // text. For example, stored {A, B} with current {A} deletes B.
                List<DatasetsCriticalFindingsStudyInfo> existingDatasetCriticalFindings = patientData.ReadDatasetsCriticalFindingsDetailsByStudyUID(studyInstanceUID);

                if (existingDatasetCriticalFindings.Count == 0)
                {
                    return;
                }

                foreach (var info in existingDatasetCriticalFindings)
                {
                    DatasetFinding newStoredDatasetFinding = new DatasetFinding(info.ModifiedDate) { UserID = info.UserID, Finding = info.Finding, DatasetInstanceUID = info.InstanceUID };

                    if (!storedStudyDatasetCriticalFindings.ContainsKey(info.InstanceUID))
                    {
                        storedStudyDatasetCriticalFindings.Add(info.InstanceUID, new List<DatasetFinding>());
                    }

                    storedStudyDatasetCriticalFindings[info.InstanceUID].Add(newStoredDatasetFinding);
                }

                foreach (var datasetInstanceUID in storedStudyDatasetCriticalFindings.Keys)
                {
                    foreach (DatasetFinding oldStoredDatasetFinding in storedStudyDatasetCriticalFindings[datasetInstanceUID])
                    {
                        bool foundMatchingRecordToKeepFromDatabase = false;

                        if (datasetCriticalFindings.ContainsKey(datasetInstanceUID))
                        {
                            foreach (DatasetFinding currentStudyDatasetFinding in datasetCriticalFindings[datasetInstanceUID])
                            {
                                if (currentStudyDatasetFinding.Finding.Equals(oldStoredDatasetFinding.Finding))
                                {
                                    foundMatchingRecordToKeepFromDatabase = true;
                                    break;
                                }
                            }
                        }

                        if (!foundMatchingRecordToKeepFromDatabase)
                        {
                            // This runs on a background task, so deletes are performed off the UI
                            // thread. Any failure stops the remaining deletes and is logged as a
                            // warning.
                            patientData.DeleteDatasetCriticalFinding(datasetInstanceUID, oldStoredDatasetFinding.Finding);

                            Logging.Default.Verbose(string.Format(Strings.CriticalFindings016, oldStoredDatasetFinding.Finding, oldStoredDatasetFinding.UserID, oldStoredDatasetFinding.DatasetInstanceUID, studyInstanceUID, DateTime.Now));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Warning(Strings.CriticalFindings006, ex);
            }
        }

        /// <summary>
        /// Update key image icons for display set
        /// </summary>
        public void UpdateSourceFileKeyImageIcons()
        {
            this.UpdateKeyImageIconForDisplaySetImages();
        }

        public void UpdateFloatingKeyImageSeriesToolbarState(bool state)
        {
            this.SetLightBoxMenuItemCheckState(state, "StudyForm_KeyImages");
        }

		public void ChangeVisibilityOfFloatingKeyImageSeriesDisplay(bool show)
		{
			if (this._keyImagesSeriesForm != null)
			{
				if (show)
				{
					if (!this._keyImagesSeriesForm.Visible)
					{
						this._keyImagesSeriesForm.Show(this);
					}
				}
				else
				{
					this._keyImagesSeriesForm.Hide();
				}
			}
		}

        public void ToggleFloatingKeyImageSeriesDisplay()
        {
	        if (this._keyImagesSeriesForm == null)
	        {
				if (_currentStudyTab != null)
				{
					// SingleOrDefault throws when the tab's study holds more than one key-images
					// series.
					var keyImagesSeries = _currentStudyTab.Study.Series.SingleOrDefault(o => o.DocumentData.IsKeyImages);
					this.ShowFloatingSeriesForm(keyImagesSeries);
				}
	        }
			else
	        {
		        this.HideFloatingSeriesForm();
	        }
        }

		/// <summary>	Copies the given images into the study's key images series. </summary>
		/// <param name="imageDocuments">	The images to add. </param>
		public void AddToKeyImages(List<ImageDocumentViewModel> imageDocuments)
		{
			if (_currentStudyTab != null && GetStudyModifyAuthorization())
			{
				StudyDocumentViewModel study = _currentStudyTab.Study;
				study.Model.DocumentData.Datasource.UserPermissions.Authorize(NovaPacsPermission.CreateKeyImages);

				foreach (ImageDocumentViewModel imageDocument in imageDocuments)
				{
					// Any image still locked for download stops the whole operation before a
					// series is created or changed.
					if (imageDocument.ImageView.DicomImage.Model.DicomFile.IsLocked)
					{
						App.Instance.ShowWarning(imageDocument.Parent.Parent.Model.DocumentData.Datasource, Strings.UnableToAddToKeyImages_ImagesDownloading, imageDocument != null ? imageDocument.GetContext() : null, null, MessageBoxButtons.OK);
						return;
					}
				}

				DisplaySetDocumentViewModel keyImagesSeries = null;
				try
				{
					// More than one key-images series makes SingleOrDefault throw. That case is
					// logged and the first series is used.
					keyImagesSeries = study.Series.SingleOrDefault(o => o.DocumentData.IsKeyImages);
				}
				catch (InvalidOperationException errKeyImageSeries)
				{
					StudyPatientModel modelInfo = study.Model.DocumentData.ToPatientStudyInfo().ToStudyPatientModel();
					modelInfo.Datasource = study.Model.DocumentData.Datasource;
					modelInfo.Datasource.Logging.Warning("Study contains multiple key-image series!", errKeyImageSeries, ErrorSeverity.Warning, modelInfo.GetLoggingContext());
					keyImagesSeries = study.Series.First(o => o.DocumentData.IsKeyImages);
				}

				// A study flagged as having key images but with no loaded key-images series only
				// gets a message. Creating a second series there is avoided.
				if (keyImagesSeries == null)
				{
					if (study.Model.DocumentData.HasKeyImages)
					{
						App.Instance.ShowMessage(Strings.StudyAlreadyContainsKeyImages);
					}
					else
					{
						keyImagesSeries = CreateKeyImageSeries(study);
						study.AddSeries(keyImagesSeries);
						study.Model.DocumentData.HasKeyImages = true;
						study.Model.IsDirty = true;
					}
				}
				else
				{
					// Changing an existing key-images series forces it to be saved as a new series
					// along with its images.
					keyImagesSeries.ForceNewSeries = true;
					keyImagesSeries.ForceSaveImages = true;
					keyImagesSeries.IsDirty = true;
				}

				if (keyImagesSeries != null)
				{
					if (App.Instance.Preferences.General.ShowKeyImagesDialog)
						ShowFloatingSeriesForm(keyImagesSeries);

					foreach (ImageDocumentViewModel imageDocument in imageDocuments)
					{
						// Images that already belong to a key-images series are skipped, so key
						// images are never copied into themselves.
						if (!imageDocument.Parent.DocumentData.IsKeyImages)
						{
							ImageDocumentViewModel keyImage = null;
							try
							{
								keyImage = imageDocument.CopyToSeries(keyImagesSeries, null);
								// The copy is tagged as a key image in its SOP common module. That
								// tag is what IsDicomFileKeyImageSource matches against.
								keyImage.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().MeltavexKeyImageFlag = true;
								keyImage.ImageIconMask = ImageIconType.TeachingFile;

								IEnumerable<Annotation> annotations = imageDocument.ImageView.DicomImage.AnnotationManager.GetAnnotations(imageDocument.ImageView.DicomImage, imageDocument.ImageView.OriginalFrameNumber);
								List<Annotation> keyImageAnnotations = new List<Annotation>();
								foreach (Annotation annotation in annotations)
								{
									// Annotations other than Meltavex annotations are cloned for
									// the copy, while Meltavex annotations are shared by reference
									// with the source image.
									if (!annotation.IsMeltavexAnnotation)
										keyImageAnnotations.Add(annotation.Clone());
									else
										keyImageAnnotations.Add(annotation);
								}

								if (keyImageAnnotations.Count > 0)
								{
									keyImage.ImageView.DicomImage.AnnotationManager.AddAnnotations(keyImageAnnotations, keyImage.ImageView.DicomImage.InstanceUidForAnnotations, keyImage.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPClassUID, 0, false);
									keyImage.ImageView.DicomImage.AnnotationManager.AnnotationsModified = true;
								}
							}
							catch (Exception ex)
							{
								// A failed copy stops the loop. Images already copied stay in the
								// key-images series.
								App.Instance.ShowWarning(imageDocument.Parent.Parent.Model.DocumentData.Datasource, Strings.LightBox_0001, imageDocument != null ? imageDocument.GetContext() : null, ex, MessageBoxButtons.OK);
								return;
							}

							keyImagesSeries.AddImage(keyImage, true, true);
						}
					}

					// The source-image icons are refreshed only when the input list is not empty.
					if (imageDocuments.Count > 0)
						UpdateKeyImageIconForDisplaySetImages();
				}
			}
		}

		/// <summary>	Removes the selected images from the key images series. </summary>
		public void RemoveFromKeyImages()
		{
			if (_currentStudyTab != null && GetStudyModifyAuthorization())
			{
				StudyDocumentViewModel study = _currentStudyTab.Study;
				study.Model.DocumentData.Datasource.UserPermissions.Authorize(NovaPacsPermission.CreateKeyImages);

				DisplaySetDocumentViewModel keyImagesSeries = study.Series.SingleOrDefault(o => o.DocumentData.IsKeyImages);
				if (keyImagesSeries != null)
				{
					List<ImageDocumentViewModel> imagesToRemove = new List<ImageDocumentViewModel>();
					// When the floating key-images form is visible, its selection decides what is
					// removed. Otherwise the selection in the displayed key-images series is used.
					if (_keyImagesSeriesForm != null && _keyImagesSeriesForm.Visible)
					{
						foreach (ImageDocumentViewModel imageDocument in _keyImagesSeriesForm.SelectedImageDocuments)
						{
							if (imageDocument.Parent.DocumentData.IsKeyImages)
								imagesToRemove.Add(imageDocument);
						}
					}
					else
					{
						DisplaySetDocumentViewModel displayedKeyImagesSeries = null;
						foreach (DisplaySetDocumentViewModel displaySet in _currentStudyTab.StudyPresenterAdapter.DisplaySetDocumentViewModels)
						{
							// The displayed key-images series is found by matching its Series
							// Instance UID to the study's key-images series.
							if (displaySet.Model.IsSeries() && displaySet.Model.GetSeriesInstanceUID() == keyImagesSeries.DocumentData.SeriesInstanceUID)
							{
								displayedKeyImagesSeries = displaySet;
								break;
							}
						}

						if (displayedKeyImagesSeries != null)
						{
							foreach (ImageDocumentViewModel imageDocument in displayedKeyImagesSeries.SelectedImageDocuments)
								imagesToRemove.Add(imageDocument);
						}
					}

					if (imagesToRemove.Count > 0)
					{
						keyImagesSeries.RemoveImages(imagesToRemove);
						keyImagesSeries.ForceNewSeries = true;
						keyImagesSeries.ForceSaveImages = true;
						keyImagesSeries.IsDirty = true;
						UpdateKeyImageIconForDisplaySetImages();
					}
				}
			}
		}

		/// <summary>	Removes the given images from the key images series. </summary>
		/// <param name="filesToRemove">	The images to remove. </param>
		public void RemoveFromKeyImages(IEnumerable<ImageDocumentViewModel> filesToRemove)
		{
			if (_currentStudyTab != null && GetStudyModifyAuthorization())
			{
				StudyDocumentViewModel study = _currentStudyTab.Study;
				study.Model.DocumentData.Datasource.UserPermissions.Authorize(NovaPacsPermission.CreateKeyImages);

				DisplaySetDocumentViewModel keyImagesSeries = study.Series.SingleOrDefault(o => o.DocumentData.IsKeyImages);
				if (keyImagesSeries != null)
				{
					keyImagesSeries.RemoveImages(filesToRemove);
					keyImagesSeries.ForceNewSeries = true;
					keyImagesSeries.ForceSaveImages = true;
					keyImagesSeries.IsDirty = true;
					UpdateKeyImageIconForDisplaySetImages();
				}
			}
		}

		/// <summary>	Clears the image selection of every series in the active study. </summary>
		public void UndoSelectAllStudyImages()
		{
			foreach (DisplaySetDocumentViewModel displaySet in this.ActiveStudy)
			{
				foreach (ImageDocumentViewModel imageDocument in displaySet.SelectedImageDocuments)
				{
					imageDocument.IsSelected = false;
				}
			}
		}

		/// <summary>	Creates an empty aggregate series and shows it in the current layout. </summary>
		public void CreateAggregateWindow()
		{
			if (this.StudyPresenterAdapter == null || this.StudyPresenterAdapter.Study == null)
				return;

			IDisplaySetContentController controller = new DisplaySetContentController(new DisplaySetDefinitionViewModel(new DisplaySetDefinition()
			{
				AllowNonFilteredContent = false,
				ImageSetNumber = this.StudyPresenterAdapter.Study.ImageSetNumber,
				Label = Strings.R_LightBox0007
			}));
			DisplaySetDocumentViewModel aggregateSeries = new DisplaySetDocumentViewModel(this.StudyPresenterAdapter.Study, Strings.R_LightBox0007) { Model = controller, Parent = this.StudyPresenterAdapter.Study };
			this.StudyPresenterAdapter.InsertDocumentIntoCurrentLayout(aggregateSeries);
			this.StudyPresenterAdapter.MakeSeriesVisible(aggregateSeries);
		}

		/// <summary>	Creates a duplicate view of the given series. </summary>
		/// <param name="seriesDoc">	The series to duplicate. </param>
		public void CreateNewSeriesView(DisplaySetDocumentViewModel seriesDoc)
		{
			if (this.StudyPresenterAdapter == null || this.StudyPresenterAdapter.Study == null || seriesDoc == null || this.StudyPresenterAdapter.Study != seriesDoc.Parent)
				return;

			// The duplicate gets a cloned display set labelled with a Duplicate suffix, and copies
			// the source's window and level.
			DisplaySetDefinition displaySetDefinition = seriesDoc.Displayset.Clone();
			IDisplaySetContentController controller = new DisplaySetContentController(new DisplaySetDefinitionViewModel(displaySetDefinition));
			displaySetDefinition.Label = string.Format("{0} ({1})", seriesDoc.Name, Strings.Duplicate);

			DisplaySetDocumentViewModel newSeries = new DisplaySetDocumentViewModel(seriesDoc) { Model = controller, Parent = this.StudyPresenterAdapter.Study };
			newSeries.SetImageWindowLevel(seriesDoc.Window, seriesDoc.Level, false, true);
			this.StudyPresenterAdapter.InsertDocumentIntoCurrentLayout(newSeries);
			this.StudyPresenterAdapter.MakeSeriesVisible(newSeries);
		}

		/// <summary>	Lets the user choose a grid layout for the series. </summary>
		public void ChooseSeriesLayout()
		{
			if (this.StudyPresenterAdapter == null || this.StudyPresenterAdapter.Study == null)
				return;

			// The chooser offers up to 6x8 grids, starts at 1x1 and opens at the cursor.
			FormatChooserDialog dlg = new FormatChooserDialog(6, 8);
			dlg.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
			dlg.FormatChosen += this.OnFormatChosen;
			dlg.NumRows = 1;
			dlg.NumColumns = 1;
			dlg.Text = Strings.ChooseSeriesLayoutTitle;
			dlg.Show();
		}

		/// <summary>	Shows the study findings record form. </summary>
		/// <param name="location">	The form location, or null to center it on screen. </param>
		/// <param name="study">	The study. </param>
		public void AddStudyFindingRecord(Point? location, StudyDocumentViewModel study)
		{
			if (this.InvokeRequired)
			{
				// Calls from other threads, such as the critical-findings save task, are queued
				// back to the UI thread, and this call returns at once.
				this.BeginInvoke(new AddStudyFindingRecordHandler(this.AddStudyFindingRecord), new object[] { location, study });
				return;
			}

			try
			{
				App.Instance.Authorize(NovaPacsPermission.CriticalFindings);

				StudyFindingsRecordForm dlg = new StudyFindingsRecordForm(this, study, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
				if (location.HasValue)
					dlg.SetFormLocation(location);
				else
					dlg.StartPosition = FormStartPosition.CenterScreen;

				dlg.ShowDialog();

				UniqueStudyIdentifier studyIdentifier = new UniqueStudyIdentifier()
				{
					PatientGroup = study.Model.DocumentData.Patient.PatientGroup,
					StudyUID = (string)study.Model.DocumentData.StudyInstanceUID
				};
				// The study browser is told the study has critical findings after the dialog
				// closes, however the dialog was dismissed.
				StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.UpdateStudyProperty, new StudyPropertyUpdate(studyIdentifier, "HasCriticalFindings", true), true);
			}
			catch (Exception ex)
			{
				ErrorBox.Show(Strings.CriticalFindings011, ex, Strings.CriticalFindings002);
			}
		}

		/// <summary>	Shows the critical findings form for the given images. </summary>
		/// <param name="imageDocuments">	The images. </param>
		public void SetCriticalFindings(List<ImageDocumentViewModel> imageDocuments)
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.CriticalFindings);

				if (imageDocuments.Count > 0)
				{
					CriticalFindingsForm dlg = new CriticalFindingsForm(this, this, imageDocuments[0], App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
					dlg.ShowDialog();

					// Only a Yes result goes on to the study findings record, opened at the
					// dialog's last location.
					if (dlg.DialogResult == DialogResult.Yes)
					{
						this.AddStudyFindingRecord(dlg.Location, this.ActiveStudy);
						this.ActiveImageBox.Refresh();
					}
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(Strings.CriticalFindings011, ex, Strings.CriticalFindings002);
			}
		}

		/// <summary>	Tiles all series of the active study. </summary>
		public void TileAllSeries()
		{
			if (this.StudyPresenterAdapter == null || this.StudyPresenterAdapter.Study == null)
				return;

			this.StudyPresenterAdapter.ShowAllSeries();
		}

		/// <summary>	Shows the comments form of the active study. </summary>
		public void ShowCommentsForm()
		{
			StudyDocumentViewModel study = this.ActiveStudy;
			if (study != null)
				study.ShowCommentsForm(this, true);
		}

		/// <summary>	Shows the QCA form for the active series. </summary>
		public void ShowQCAForm()
		{
			if (this.StudyPresenterAdapter != null && this.ActiveImageBox != null)
			{
				App.Instance.Authorize(NovaPacsPermission.QCA);

				DisplaySetDocumentViewModel series = this.ActiveImageBox.DisplaySetDocument;
				if (series != null && series.Parent != null && series.IsSeries)
				{
					// The cine pause state is saved and restored in finally, so cines resume as
					// before even if the dialog throws.
					bool pauseAllCines = App.Instance.MainForm.PauseAllCines;
					try
					{
						App.Instance.MainForm.PauseAllCines = true;

						bool proceed = true;
						// Only the first image is checked. Without pixel spacing or any
						// calibration, the user must confirm that measurements may be
						// uncalibrated.
						if (!series[0].ImageView.DicomImage.HasPixelSpacing && !series[0].ImageView.DicomImage.HasBeenCalibrated && !series[0].ImageView.DicomImage.HasRegionalCalibration)
						{
							proceed = DialogResult.Yes == MessageBox.Show(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox, Strings.CommandProcessor0061, Strings.CommandProcessor0063, MessageBoxButtons.YesNo);
						}

						if (proceed)
						{
							QCAForm dlg = new QCAForm(series, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
							if (DialogResult.Cancel != dlg.ShowDialog(this))
							{
								series.Parent.AddSeries(dlg.NewSeries);
								series.Parent.Model.IsDirty = true;
								SetSeriesControl(this.StudyPresenterAdapter.DisplaySurface.Controls[0] as TiledImageBox, dlg.NewSeries);
							}
						}
					}
					finally
					{
						App.Instance.MainForm.PauseAllCines = pauseAllCines;
					}
				}
			}
		}

		/// <summary>	Shows the QLVA form for the active series. </summary>
		public void ShowQLVAForm()
		{
			if (this.StudyPresenterAdapter != null && this.ActiveImageBox != null)
			{
				App.Instance.Authorize(NovaPacsPermission.QLVA);

				DisplaySetDocumentViewModel series = this.ActiveImageBox.DisplaySetDocument;
				if (series != null && series.Parent != null && series.IsSeries)
				{
					bool pauseAllCines = App.Instance.MainForm.PauseAllCines;
					try
					{
						App.Instance.MainForm.PauseAllCines = true;

						bool proceed = true;
						if (!series[0].ImageView.DicomImage.HasPixelSpacing && !series[0].ImageView.DicomImage.HasBeenCalibrated && !series[0].ImageView.DicomImage.HasRegionalCalibration)
						{
							proceed = DialogResult.Yes == MessageBox.Show(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox, Strings.CommandProcessor0061, Strings.CommandProcessor0062, MessageBoxButtons.YesNo);
						}

						if (proceed)
						{
							QLVAForm dlg = new QLVAForm(series, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
							if (DialogResult.Cancel != dlg.ShowDialog(this))
							{
								series.Parent.AddSeries(dlg.NewSeries);
								series.Parent.Model.IsDirty = true;
								SetSeriesControl(this.StudyPresenterAdapter.DisplaySurface.Controls[0] as TiledImageBox, dlg.NewSeries);
							}
						}
					}
					finally
					{
						App.Instance.MainForm.PauseAllCines = pauseAllCines;
					}
				}
			}
		}

		/// <summary>	Shows the MR ejection fraction form for the active series. </summary>
		public void ShowMREjectionFractionForm()
		{
			if (this.StudyPresenterAdapter != null && this.ActiveImageBox != null)
			{
				App.Instance.Authorize(NovaPacsPermission.QLVA);

				DisplaySetDocumentViewModel series = this.ActiveImageBox.DisplaySetDocument;
				if (series != null && series.Parent != null)
				{
					bool pauseAllCines = App.Instance.MainForm.PauseAllCines;
					try
					{
						App.Instance.MainForm.PauseAllCines = true;

						bool proceed = true;
						// Unlike QCA and QLVA, regional calibration is not considered here, and
						// the series need not be a plain series.
						if (!series[0].ImageView.DicomImage.HasPixelSpacing && !series[0].ImageView.DicomImage.HasBeenCalibrated)
						{
							proceed = DialogResult.Yes == MessageBox.Show(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox, Strings.CommandProcessor0061, Strings.CommandProcessor0062, MessageBoxButtons.YesNo);
						}

						if (proceed)
						{
							using (MREjectionFractionForm dlg = new MREjectionFractionForm(series, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]))
							{
								if (DialogResult.Cancel != dlg.ShowDialog(this))
								{
									series.Parent.AddSeries(dlg.EjectionFractionSeries);
									series.Parent.Model.IsDirty = true;
									SetSeriesControl(this.StudyPresenterAdapter.DisplaySurface.Controls[0] as TiledImageBox, dlg.EjectionFractionSeries);
								}
							}
						}
					}
					finally
					{
						App.Instance.MainForm.PauseAllCines = pauseAllCines;
					}
				}
			}
		}

		/// <summary>	Shows the ROI over time window for the active series. </summary>
		public void ShowRoiOverTime()
		{
			if (this.ActiveImageBox != null)
			{
				DisplaySetDocumentViewModel series = this.ActiveImageBox.DisplaySetDocument;
				if (series != null)
				{
					new RoiOverTime() { Owner = this, DisplaySet = series }.Show();
				}
			}
		}

		/// <summary>	Shows the MR phase contrast flow volume form for the active series. </summary>
		public void ShowRoiFlowVolume()
		{
			if (this.StudyPresenterAdapter != null && this.ActiveImageBox != null)
			{
				DisplaySetDocumentViewModel series = this.ActiveImageBox.DisplaySetDocument;
				if (series != null)
				{
					using (MRPhaseContrastForm dlg = new MRPhaseContrastForm(series, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]))
					{
						if (DialogResult.Cancel != dlg.ShowDialog(this))
						{
							series.Parent.Model.IsDirty = true;
							SetSeriesControl(this.StudyPresenterAdapter.DisplaySurface.Controls[0] as TiledImageBox, null);
						}
					}
				}
			}
		}

		/// <summary>	Shows the teaching study images. </summary>
		public void ShowTeachingStudyImageForm()
		{
			InitializeFloatingTeachingFileForm();
			_floatingTeachingFileForm.ShowAllTeachingStudyImages();
		}

		/// <summary>	Shows the report of the given study, or of the active study. </summary>
		/// <param name="study">	The study. </param>
		public void ShowStudyReport(StudyDocumentViewModel study)
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.ViewReports);

				StudyDocumentViewModel reportStudy = study;
				if (reportStudy == null)
					reportStudy = this.ActiveStudy;

				if (reportStudy == null)
				{
					ErrorBox.Show(this, Strings.CommandProcessor0023, null, Strings.CommandProcessor0055);
					return;
				}

				try
				{
					if (_studyReportForm == null || _studyReportForm.IsDisposed)
					{
						_studyReportForm = new StudyReportForm(this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
						// The field is cleared when the form closes, so the next request builds a
						// new form.
						_studyReportForm.FormClosed += (sender, e) => { _studyReportForm = null; };
						// The form is shown hidden with this window as owner, so it exists before
						// its content is set below.
						_studyReportForm.Visible = false;
						_studyReportForm.Show(this);
					}

					if (reportStudy.Model.DocumentData.IsTeachingFile)
					{
						ShowTeachingFileReport(reportStudy);
					}
					else
					{
						string patientFirstLastName = reportStudy != null && reportStudy.Model != null && reportStudy.Model.DocumentData != null && reportStudy.Model.DocumentData.Patient != null ? reportStudy.Model.DocumentData.Patient.ToFirstNameLastNameString() : string.Empty;
						_studyReportForm.Text = string.Format(Strings.R_MainForm0102, patientFirstLastName);
						_studyReportForm.StudyItem = reportStudy.Model.DocumentData.ToPatientStudyInfo().ToBrowserStudyModel(reportStudy.Model.DocumentData.Datasource.SourceName);
					}
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(reportStudy.Model.DocumentData.Datasource, string.Format(Strings.MainForm0015, reportStudy.Model.DocumentData.Patient.ID), reportStudy != null ? reportStudy.Model.GetContext() : null, ex);
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show("Unable to open study report.", ex, "Reports");
			}
		}

		/// <summary>	Query if all display sets mapped by the hanging protocol are visible. </summary>
		/// <returns>	true if all mapped display sets show an image. </returns>
		public bool AreAllMappedDisplaySetsVisible()
		{
			// Once every mapped display set has been seen visible, the answer stays true for the
			// life of the form.
			if (_allMappedDisplaySetsVisible)
				return true;

			if (this.StudyPresenterAdapter == null)
				return false;

			HangingProtocolViewModel hangingProtocol = this.StudyPresenterAdapter.HangingProtocol;
			if (hangingProtocol == null)
				return false;

			PresentationGroupPairViewModel selectedGroup = hangingProtocol.PresentationGroups.FirstOrDefault(o => o.IsSelected);
			if (selectedGroup == null)
				return false;

			// The display-set list is taken from the multi- or single-lightbox group according to
			// the protocol's current mode. A missing group counts as not all visible.
			if (hangingProtocol.InMultiLightboxMode && selectedGroup.MultiLightboxPresentationGroup == null)
				return false;

			if (!hangingProtocol.InMultiLightboxMode && selectedGroup.SingleLightboxPresentationGroup == null)
				return false;

			IObservableEnumerable<DisplaySetDefinitionViewModel> displaySets = hangingProtocol.InMultiLightboxMode ? selectedGroup.MultiLightboxPresentationGroup.DisplaySetsSequence : selectedGroup.SingleLightboxPresentationGroup.DisplaySetsSequence;
			if (displaySets == null)
				return false;

			int displaySetCount = displaySets.Count();
			if (displaySetCount == 0)
				return false;

			Control.ControlCollection imageBoxes = this.StudyPresenterAdapter.DisplaySurface.Controls;
			// There must be at least as many image boxes as mapped display sets, and every box
			// must show a display set with a visible image.
			if (imageBoxes.Count < displaySetCount)
				return false;

			foreach (ImageBoxControl imageBox in imageBoxes)
			{
				if (imageBox.DisplaySetDocument == null || !imageBox.DisplaySetDocument.HasVisibleImage)
					return false;
			}

			_allMappedDisplaySetsVisible = true;
			return true;
		}

		/// <summary>	Opens the documents of the given study, or of the active study. </summary>
		/// <param name="study">	The study. </param>
		public void ShowStudyDocuments(StudyDocumentViewModel study)
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.ViewStudyDocuments);

				StudyDocumentViewModel documentsStudy = study;
				if (documentsStudy == null)
					documentsStudy = this.ActiveStudy;

				if (documentsStudy == null)
				{
					ErrorBox.Show(this, Strings.CommandProcessor0023, null, "Documents");
					return;
				}

				try
				{
					Process.Start(documentsStudy.Model.DocumentData.Datasource.CreateStudyDocumentsURL(documentsStudy.Model.DocumentData.Patient.ID, documentsStudy.Model.DocumentData.AccessionNumber, documentsStudy.Model.DocumentData.StudyDate, (string)documentsStudy.Model.InstanceUID, false, documentsStudy.Model.DocumentData.Patient.PatientGroup));
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(documentsStudy.Model.DocumentData.Datasource, string.Format("Unable to open study documents for patient {0}.", documentsStudy.Model.DocumentData.Patient.ID), documentsStudy != null ? documentsStudy.Model.GetContext() : null, ex);
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show("Unable to open study document.", ex, "Documents");
			}
		}

		/// <summary>	Shows the teaching file report of the given study. </summary>
		/// <param name="study">	The study. </param>
		private void ShowTeachingFileReport(StudyDocumentViewModel study)
		{
			_studyReportForm.Text = "Teaching File Report";
			ITeachingFileMapData teachingFileMapData = study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<ITeachingFileMapData>();
			_studyReportForm.RenderStaticText(teachingFileMapData.GetReportHTML((string)study.Model.DocumentData.StudyInstanceUID));
		}

		/// <summary>	Shows the documents of the active study in the documents form. </summary>
		public void ShowDocumentsAction()
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.ViewStudyDocuments);

				StudyDocumentViewModel study = this.ActiveStudy;
				if (study == null)
				{
					ErrorBox.Show(this, Strings.CommandProcessor0023, null, "Documents");
					return;
				}

				try
				{
					string url = study.Model.DocumentData.Datasource.CreateStudyDocumentsURL(study.Model.DocumentData.Patient.ID, study.Model.DocumentData.AccessionNumber, study.Model.DocumentData.StudyDate, (string)study.Model.InstanceUID, false, study.Model.DocumentData.Patient.PatientGroup);

					if (_studyDocumentsForm == null)
					{
						_studyDocumentsForm = new StudyDocumentsForm(this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
						_studyDocumentsForm.FormClosed += (sender, e) =>
						{
							// The documents form is disposed and dropped on close, so a later call
							// builds a new one.
							_studyDocumentsForm.Dispose();
							_studyDocumentsForm = null;
						};
						_studyDocumentsForm.Show(this);
					}

					_studyDocumentsForm.Text = string.Format("Documents - {0}", study.Name);
					_studyDocumentsForm.URL = url;
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(study.Model.DocumentData.Datasource, string.Format("Unable to open study documents for patient {0}.", study.Model.DocumentData.Patient.ID), study != null ? study.Model.GetContext() : null, ex);
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show("Unable to open study document.", ex, "Documents");
			}
		}

		/// <summary>	Retrieves and shows the RIS information of the given study, or of the active study. </summary>
		/// <param name="studyDoc">	The study. </param>
		public void ShowRISInfo(StudyDocumentViewModel studyDoc)
		{
			if (studyDoc == null)
				studyDoc = this.ActiveStudy;

			if (studyDoc == null)
			{
				ErrorBox.Show(this, Strings.CommandProcessor0023, null, Strings.CommandProcessor0076);
				return;
			}

			// RIS information is fetched on a thread-pool thread through an asynchronous delegate.
			// OnRISInfoRetrieved gets the study as the async state.
			new RISInformation.RISInfoRetriever(RISInformation.RetrieveRISInfo).BeginInvoke(studyDoc.Model.DocumentData, new AsyncCallback(this.OnRISInfoRetrieved), studyDoc);
		}

		/// <summary>	Places a spine label on the clicked image, or starts spine labeling. </summary>
		/// <param name="sender">	The image control clicked. </param>
		/// <param name="e">	 	Click event information. </param>
		public void AnnotateSpine(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
		{
			if (IsSpineLabeling)
			{
				ImageControl imageControl = sender as ImageControl;
				if (imageControl != null)
				{
					string imageUserName = imageControl.GetImageUserName();
					if (imageControl.ImageView.AnnotationInProgress == null)
					{
						string spineLabel = _spineLabelForm.SpineLabel;
						if (spineLabel != "")
						{
							// A spine label is placed only when no other annotation is in progress
							// and the label form holds non-empty text. The point is converted from
							// control to image space.
							AnnotationSpineLabel annotation = (AnnotationSpineLabel)Annotation.CreateAnnotation(AnnotationType.SpineLabeling, imageUserName, App.Instance.MainForm.ToolManager.AnnotationPen, App.Instance.MainForm.ToolManager.AnnotationBrush, App.Instance.MainForm.ToolManager.AnnotationFont);
							annotation.Text = spineLabel;
							annotation.TextAnchor = imageControl.ImageView.ConvertPointToImageSpace(e.Point);
							imageControl.ImageView.AnnotationInProgress = annotation;
							// The label is saved with the image only if the user may save
							// annotations.
							imageControl.ImageView.AnnotationInProgress.SaveAnnotation = App.Instance.IsAuthorized(NovaPacsPermission.SaveAnnotations);
							imageControl.ImageView.SetAnnotationInProgressAsCompleted();
						}
					}
				}
			}
			else
			{
				StartSpineLabeling();
			}
		}

		/// <summary>	Sets the label text of a dragged spine label. </summary>
		public void AnnotateDragSpine(AnnotationSpineLabel annotation, DicomImageControl sender, DicomImageControl.DragOpEventArgs e, CommandProcessor.DragSubOp subOp)
		{
			if (IsSpineLabeling && annotation != null && annotation.Text == null)
			{
				annotation.Text = _spineLabelForm.SpineLabel;
			}
		}

		/// <summary>	Starts spine labeling. </summary>
		public void StartSpineLabeling()
		{
			if (_spineLabelForm == null)
			{
				_spineLabelForm = new SpineLabelForm(this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
				_spineLabelForm.FormClosed += this.OnSpineLabelFormClosed;

				if (this.ActiveStudy != null && this.ActiveStudy.Model != null && this.ActiveStudy.Model.DocumentData != null)
				{
					_spineLabelForm.StudyDescription = this.ActiveStudy.Model.DocumentData.StudyDescription;
					_spineLabelForm.Modality = this.ActiveStudy.Model.DocumentData.Modality;
				}

				_spineLabelForm.Show();
			}
		}

		/// <summary>	Ends spine labeling. </summary>
		public void EndSpineLabeling()
		{
			if (_spineLabelForm != null)
			{
				_spineLabelForm.FormClosed -= this.OnSpineLabelFormClosed;
				// Unhooking FormClosed before disposing keeps OnSpineLabelFormClosed from calling
				// back into this method.
				_spineLabelForm.Dispose();
				_spineLabelForm = null;
			}
		}

		/// <summary>	Starts calcium scoring. </summary>
		/// <exception cref="NotSupportedException">	Thrown when the active image box doesn't support scoring. </exception>
		public void StartCalciumScoring()
		{
			if (_calciumScoringForm == null)
			{
				ICalciumScoringController controller = this.ActiveImageBox as ICalciumScoringController;
				if (controller == null)
					throw new NotSupportedException(Strings.R_LightBox0017);

				_calciumScoringForm = new CalciumScoringForm(this, controller, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
				_calciumScoringForm.FormClosed += this.OnCalciumScoringFormClosed;
				_calciumScoringForm.Show();
			}
		}

		/// <summary>	Ends calcium scoring. </summary>
		public void EndCalciumScoring()
		{
			if (_calciumScoringForm != null)
			{
				// The handler is removed before Close, so closing from here does not call
				// EndCalciumScoring again.
				_calciumScoringForm.FormClosed -= this.OnCalciumScoringFormClosed;
				_calciumScoringForm.Close();
				_calciumScoringForm.Dispose();
				_calciumScoringForm = null;
			}
		}

		/// <summary>	Shows the echocardiogram measurements form. </summary>
		public void EchocardiogramMeasurements()
		{
			if (this.ActiveStudy == null)
				return;

			if (_measurementsForm == null)
			{
				IFindingsProvider findingsProvider = this.ActiveStudy;
				// The measurements form's finding requests reach the tool manager through this
				// form. The subscription ends when the form closes.
				findingsProvider.FindingRequested += this.OnFindingRequested;

				EchoMeasurementsPresenter presenter = new EchoMeasurementsPresenter(findingsProvider);
				_measurementsForm = new MeasurementAnalysisForm(this, presenter, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
				_measurementsForm.MinimumSize = new Size(252, 280);
				_measurementsForm.TopMost = true;
				_measurementsForm.FormClosed += (sender, e) =>
				{
					findingsProvider.FindingRequested -= this.OnFindingRequested;
					_measurementsForm = null;
				};
				_measurementsForm.Show();
			}
		}

		/// <summary>	Connects the active study's finding requests while a cardio provider has it open. </summary>
		/// <param name="cardioProvider">	The cardio provider. </param>
		public void EchocardiogramMeasurements(ViewerExtension.Cardio.ICardioProvider cardioProvider)
		{
			if (this.ActiveStudy == null)
				return;

			if (_measurementsForm == null)
			{
				IFindingsProvider findingsProvider = this.ActiveStudy;
				findingsProvider.FindingRequested += this.OnFindingRequested;
				// Without a form, the subscription lasts until the cardio provider reports the
				// study closed.
				cardioProvider.StudyClosed += (sender, e) =>
				{
					findingsProvider.FindingRequested -= this.OnFindingRequested;
				};
			}
		}

		/// <summary>	Activates the tool for the requested finding. </summary>
		private void OnFindingRequested(string findingType, string findingName)
		{
			App.Instance.MainForm.ToolManager.ActivateTool(this, findingType, findingName);
		}

		/// <summary>	Forwards a command key from a child window. </summary>
		/// <param name="keyData">	Information describing the key. </param>
		public void ProcessCmdKeyFromChild(Keys keyData)
		{
			if (this.CmdKeyDown != null)
				this.CmdKeyDown(this, new KeyEventArgs(keyData));
		}

		/// <summary>	Shows the series chooser. </summary>
		public void ShowSeriesChooser()
		{
			if (_seriesChooserDlg.HideEnabled)
				_seriesChooserDlg.RestoreToLastKnownSizeAndLocation();

			if (!_seriesChooserDlg.Visible)
			{
				_seriesChooserDlg.Text = string.Format(Strings.ChooseSeries, this.ActiveStudy == null ? string.Empty : this.ActiveStudy.Model.DocumentData.StudyDate.ToShortDateString());
				_seriesChooserDlg.DisplayDialog();
			}
		}

		/// <summary>	Adds a split to the active workspace. </summary>
		public void AddVerticalSplit()
		{
			App.Instance.MainForm.DicomViewer.ActiveWorkspace.AddSplit();
		}

		/// <summary>	Redo the toolbar layout. </summary>
		public void RedoToolbarLayout()
		{
		}

		/// <summary>	Refreshes the display set menu items. </summary>
		/// <param name="isActive">	True if view state should reflect active mode</param>
		internal void Refreshmenus(bool isActive)
		{
			UpdateDisplaySetMenuItems(this.ActiveImageBox, isActive);
		}

        private DisplaySetDocumentViewModel CreateKeyImageSeries(StudyDocumentViewModel study)
        {
            // A new key-images series is dirty from the start and saves its images. SC is the
            // DICOM modality code for secondary capture.
            var keyImageSeries = new DisplaySetDocumentViewModel(study) { IsDirty = true, ForceSaveImages = true };
            keyImageSeries.DocumentData.Modality = "SC";

            return keyImageSeries;
        }

        /// <summary>
        /// Show Floating Series Form
        /// </summary>
        /// <param name="series">The key images series.</param>
        private void ShowFloatingSeriesForm(DisplaySetDocumentViewModel series)
        {
            if (this._keyImagesSeriesForm == null)
            {
                this._keyImagesSeriesForm = new FloatingSeriesForm(this, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
                InitializeFloatingSeriesForm(this._keyImagesSeriesForm);
            }

            if (series != null)
            {
	            // A series without a model gets a display set generated from its own contents, so
	            // the floating form has something to show.
	            if (series.Model == null)
	            {
		            DisplaySetDefinition displaySetDefinition = DisplaySetDocumentViewModel.GenerateDisplaySet(series);
		            IDisplaySetContentController controller = new DisplaySetContentController(new DisplaySetDefinitionViewModel(displaySetDefinition));
		            series.Model = controller;
	            }
	            // While the series floats it is left out of the layout, and its images are flagged
	            // with the key-image icon.
	            series.ExcludeFromLayout = true;

                foreach (ImageDocumentViewModel df in series)
                {
                    df.ImageIconMask = ImageIconType.TeachingFile;
                    df.ImageViewSettingsProvider = series;
                }
            }

            this._keyImagesSeriesForm.DataContext.Document = series;
            if (!this._keyImagesSeriesForm.Visible)
            {
	            this._keyImagesSeriesForm.Show(this);
			}
            this.UpdateFloatingKeyImageSeriesToolbarState(true);
        }

        /// <summary>
        /// Hide Floating Series Form
        /// </summary>
        private void HideFloatingSeriesForm()
        {
            if (this._keyImagesSeriesForm != null)
            {
                this._keyImagesSeriesForm.Close();
            }
            this.UpdateFloatingKeyImageSeriesToolbarState(false);
        }

        /// <summary>
        /// Initializes a form and enables keyboard input
        /// </summary>
        /// <param name="dlg">The floating series form.</param>
        private void InitializeFloatingSeriesForm(FloatingSeriesForm dlg)
        {
            dlg.FormClosing += OnFloatingSeriesFormClosing;
            App.Instance.MainForm.ToolManager.RegisterControlForKeyboardInput(dlg);
        }

        /// <summary>
        /// Deinitializes a form and disables keyboard input
        /// </summary>
        /// <param name="dlg">The floating series form.</param>
        private void DeinitializeFloatingSeriesForm(FloatingSeriesForm dlg)
        {
            dlg.FormClosing -= OnFloatingSeriesFormClosing;
            App.Instance.MainForm.ToolManager.UnregisterControlForKeyboardInput(dlg);
        }

        /// <summary>
        /// Handles changing keyboard states when floating series form is closed
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Form closing event information.</param>
        private void OnFloatingSeriesFormClosing(object sender, FormClosingEventArgs e)
        {
            // The floating series is put back into the layout and the form reference is cleared,
            // so the next toggle creates a new form.
            if (this._keyImagesSeriesForm.DataContext.Document != null)
            {
                this._keyImagesSeriesForm.DataContext.Document.ExcludeFromLayout = false;
                this._keyImagesSeriesForm.DataContext.Document = null;
            }

            DeinitializeFloatingSeriesForm(this._keyImagesSeriesForm);
            this._keyImagesSeriesForm = null;
        }

        #endregion Refactored Study Methods

		#region Private Methods

        /// <summary>	Handles the action buttons of the image boxes. </summary>
        /// <param name="sender">	Source of the event. </param>
        /// <param name="args">	 	Action button event information. </param>
        private void OnActionButtonClicked(object sender, ActionButtonClickEventArgs args)
        {
            try
            {
                if (args.ActionCommand == "StudyForm_AddToKeyImages")
                {
                    using (new Activity(args.ActionCommand))
                    {
	                    AddToKeyImages(new List<ImageDocumentViewModel> { args.Document as ImageDocumentViewModel });
                    }
                }
                else if (args.ActionCommand == "StudyForm_AddCriticalFindings")
                {
                    using (new Activity(args.ActionCommand))
                    {
                        SetCriticalFindings(new List<ImageDocumentViewModel> { args.Document as ImageDocumentViewModel });
                    }
                }
                else if (args.ActionCommand == "StudyForm_AddToTeachingFile")
                {
                    StudyDocumentViewModel study = _currentStudyTab.Study;
                    ImageDocumentViewModel image = (args.Document as ImageDocumentViewModel);

                    if (study != null && image != null)
                    {
                        string instanceUID = (string)image.InstanceUID;
                        string seriesInstanceUID = image.Parent != null ? (string)image.Parent.InstanceUID : string.Empty;

                        this.ShowTeachingStudyImageForm();

                        study.TeachingStudy.AddRemoveTeachingStudyImage(instanceUID, seriesInstanceUID);
                    }
                }
            }
            catch (SecurityException securityException)
            {
                App.Instance.ShowMessage(securityException.Message, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Activated"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            Globals.IsStudyFormActive = true;
        }

        /// <summary>
        /// Updates the series related dialogs.
        /// </summary>
        private void UpdateSeriesRelatedDialogs()
        {
            if (_calciumScoringForm != null && this.ActiveImageBox is ICalciumScoringController)
            {
                _calciumScoringForm.ScoringController = this.ActiveImageBox as ICalciumScoringController;
            }
        }


		private void OnAddVerticalSplitClicked(object sender, EventArgs e)
		{
			AddVerticalSplit();
		}

		/// <summary>Raises the <see cref="E::Deactivate" /> event .</summary>
		/// <param name="e">An <see cref="T::EventArgs" /> that contains the event data. </param>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);

			Globals.IsStudyFormActive = false;
		}

		/// <summary>	Handles documents being changed </summary>
		/// <remarks>	Whenever a new series is added, this event fires, and we need to invalidate
		/// 			the title bars to reflect newly added series.
		/// 			</remarks>
		/// <param name="sender">	Source of the event. </param>
		private void OnDocumentChanged(StudyDocumentViewModel sender)
		{
			if (this.InvokeRequired)
				this.Invoke(new MethodInvoker(this.RefreshStudyInfo));
			else
				this.RefreshStudyInfo();
		}

		/// <summary>	Handles property changes of the study document. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Property changed event information. </param>
		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			StudyDocumentViewModel doc = sender as StudyDocumentViewModel;
			if (doc != null)
			{
				switch (e.PropertyName)
				{
					case "State":
						this.OnDocumentStatusChanged(doc);
						break;
					case "ShowFindingPart":
						if (!App.Instance.IsCdMode)
						{
							SetLightBoxMenuItemCheckState((doc.ShowFindingPart & StudyFindingPart.Center) == StudyFindingPart.Center, "StudyForm_SRShowFindingCenter");
							SetLightBoxMenuItemCheckState((doc.ShowFindingPart & StudyFindingPart.Outline) == StudyFindingPart.Outline, "StudyForm_SRShowFindingOutline");
							SetLightBoxMenuItemCheckState((doc.ShowFindingPart & StudyFindingPart.IndCalc) == StudyFindingPart.IndCalc, "StudyForm_SRShowIndividualCalcifcations");

							this.Invalidate(true);
						}
						break;
				}			
			}
		}

		/// <summary>	Executes document status changed action. </summary>
		/// <param name="sender">	The study document being changed. </param>
		private void OnDocumentStatusChanged(StudyDocumentViewModel sender)
		{
			if (StudyPresenterAdapter != null && StudyPresenterAdapter.DisplaySurface != null)
			{
				// Need to invalidate something to show/hide the statistics icon
				RefreshStudyInfo();
				if (sender != null && sender.Model.Equals(ActiveStudy.Model) && sender.State == DocumentState.Loaded)
					this.Invalidate(true);
			}
		}

		/// <summary>	Executes the form closed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Form closed event information. </param>
		private void OnFixHPDlgClosed(object sender, FormClosedEventArgs e)
		{
			if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.Study != null)
				this.RefreshStudyInfo();
		}

		/// <summary>	 Raises the <see cref="E::FlashTimerTick" /> event. </summary>
		/// <remarks>	Called by form timer, used to stop flashing the icon of the HP's matching result. </remarks>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	   	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnFlashTimerTick(object sender, EventArgs e)
		{
			this.StopFlashing();
		}

		/// <summary>	Executes the format chosen action. </summary>
		/// <param name="sender">	The sender. </param>
		/// <param name="e">	 	Event information to send to registered event handlers. </param>
		private void OnFormatChosen(object sender, EventArgs e)
		{
			FormatChooserDialog dlg = sender as FormatChooserDialog;
			if (this.StudyPresenterAdapter != null)
			{
				// The grid chosen in the dialog lays out the series. Without a presenter the
				// choice is ignored.
				this.StudyPresenterAdapter.ShowSeriesUsingGrid(dlg.NumRows, dlg.NumColumns);
			}
		}

		/// <summary>	 Raises the <see cref="M::Control.OnLoad" /> event. </summary>
		/// <param name="e">	An <see cref="T::EventArgs" /> that contains the event data. </param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (App.Instance.MainForm != null && App.Instance.MainForm.ToolManager != null)
			{
				App.Instance.MainForm.ToolManager.EnforceFeatureSet();
			}

			// This position is static, so the last form to load sets it for every instance. It
			// points two items before the end of the main tool strip and is never below 0.
			LightBox.MainMenuStripPosition = this._mainToolStrip.Items.Count - 2;
			if (LightBox.MainMenuStripPosition < 0)
				LightBox.MainMenuStripPosition = 0;

			// When preferences are not loaded yet, the toolbars are built later by
			// OnToolPreferencesLoaded.
			if (App.Instance.Preferences.LoadedPreferences == true)
				SetupToolbars();

			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(App.Instance.Preferences.General.AutoSync, "StudyForm_AutoSync");
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(this.IsKeyImagesFloating, "StudyForm_KeyImages");
			App.Instance.DataSources.PermissionsChanged += this.OnPermissionsChanged;
		}

		/// <summary>	Executes the mouse activate action. </summary>
		private void OnMouseActivate()
		{
			if (MouseActivate != null)
			{
				MouseActivate(this, EventArgs.Empty);
			}
		}

		/// <summary>	Executes the wm nc hit test action. </summary>
		/// <param name="m">	[in,out] The const Message& to process. </param>
		/// <returns>	true if it succeeds, false if it fails. </returns>
		// When we're not in client space, mouse messages may go here
		private bool OnWmNcHitTest(ref Message m)
		{
			bool inLeftEdge = false;
			bool inRightEdge = false;
			System.Windows.Forms.Cursor cursor = this.DefaultCursor;
			// The hit-test message packs the screen position into LParam, with x in the low word
			// and y in the high word.
			Point screenPos = new Point(Macros.LOWWORD(m.LParam), Macros.HIWORD(m.LParam));
			Point clientPos = PointToClient(screenPos);

			Rectangle leftEdge = new Rectangle();
			Rectangle rightEdge = new Rectangle();
            leftEdge.X = 0;
			leftEdge.Y = 0;
            // Each resize strip is BORDER_WIDTH / 2 = 2 pixels wide, on the left and right edges.
            leftEdge.Width = BORDER_WIDTH / 2;
            leftEdge.Height = this.Size.Height;
            
			rightEdge.X = this.Size.Width - (BORDER_WIDTH / 2);
			rightEdge.Y = 0;
            rightEdge.Width = BORDER_WIDTH / 2;
            rightEdge.Height = this.Size.Height;
            
			if(leftEdge.Contains(clientPos))
			{
				// Don't allow close to another studyForm
				if( !App.Instance.MainForm.IsPointNearSideEdge(screenPos) )
				{

					inLeftEdge = true;
					cursor = System.Windows.Forms.Cursors.VSplit; // Left resize cursor 
				}
			}
			else if(rightEdge.Contains(clientPos))
			{
				if( !App.Instance.MainForm.IsPointNearSideEdge(screenPos) )
				{
					inRightEdge = true;
					cursor = System.Windows.Forms.Cursors.VSplit; // Right resize cursor 
				}
			}
			this.Cursor = cursor;
			_inLeftEdge = inLeftEdge;
			_inRightEdge = inRightEdge;
			// This always returns false, so WndProc passes the hit test on to the base handler.
			return false;
		}

		/// <summary>	Executes the mouse leave action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnMouseLeave(object sender, EventArgs e)
		{
			_inLeftEdge = false;
			_inRightEdge = false;
			this.Cursor = this.DefaultCursor;
		}

		/// <summary>	Executes the resize begin action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnResizeBegin(object sender, EventArgs e)
		{
			_sizingLeftEdge = _inLeftEdge;
			_sizingRightEdge = _inRightEdge;
		}

		/// <summary>	Executes the resize end action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnResizeEnd(object sender, EventArgs e)
		{
			_sizingLeftEdge = _sizingRightEdge = false;
		}

		/// <summary>	Executes the mouse down action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Mouse event information. </param>
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (_inLeftEdge || _inRightEdge)
				{
					Win32.ReleaseCapture();
					// Mouse capture is released and a non-client button-down on the left or right
					// edge is sent, so Windows runs its own border resize for this borderless
					// form.
					Win32API.SendMessage(Handle, Macros.WM_NCLBUTTONDOWN, _inLeftEdge ? (IntPtr)HitTest.Left : (IntPtr)HitTest.Right, IntPtr.Zero);
				}
			}

			SetFocusToActiveImageBox();
		}

		/// <summary>	Executes the mouse move action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Mouse event information. </param>
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			Point location = new Point(e.X, e.Y);

			// Repeated move events at the same point are ignored.
			if (this._lastMouseMove == location)
				return;

			this._lastMouseMove = location;

			Point p = new Point(location.X + this.Location.X, location.Y + this.Location.Y);
			if (App.Instance.MainForm.IsPointNearEdge(p))
			{
				// Near an edge, the browser is offered only more than 50 px below the top of the
				// top tool panel, so the toolbar area does not trigger it.
				if (p.Y > this.Location.Y + _panelList[TOP_PANEL].Height + 50)
				{
					App.Instance.MainForm.DelayShowStudyBrowser(p, App.Instance.MainForm.IsPointNearSideEdge(p));
				}
			}
			else
				App.Instance.MainForm.DelayShowStudyBrowser(p, false);
		}

		/// <summary>	Executes the mouse up action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Mouse event information. </param>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && (_inRightEdge || _inLeftEdge))
			{
				// Do nothing to keep the default contaxt menu from appearing
			}
			else if (e.Button == MouseButtons.Right && e.Y < this._tableLayoutPanel1.Location.Y + this._tableLayoutPanel1.Height)
			{
				_addSplitMenu.Show(this, new Point(e.X, e.Y));
			}
			else if (e.Button == MouseButtons.Left && e.Y < this._tableLayoutPanel1.Location.Y + this._tableLayoutPanel1.Height)
			{
				this.Activate();

				if (_seriesChooserDlg.HideEnabled == true)
				{
					// When the chooser is set to hide, it pops up at the click position in screen
					// coordinates.
					_seriesChooserDlg.Location = new Point(e.X + this.Location.X, e.Y + this.Location.Y);
				}
				bool visible = _seriesChooserDlg.Visible;
				if (!visible)
				{
					_seriesChooserDlg.DisplayDialog();
				}
			}
			else
				SetFocusToActiveImageBox();
		}

		/// <summary>	Caches and inserts an image captured from an MPR view. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Image captured event information. </param>
		private void OnMprImageCaptured(object sender, ImageCapturedEventArgs e)
		{
			if (this.StudyPresenterAdapter != null)
			{
				string patientGroup = this.StudyPresenterAdapter.Study.Model.DocumentData.Patient.PatientGroup;
				string patientIdString = this.StudyPresenterAdapter.Study.Model.DocumentData.Patient.ID;
				string studyInstanceUID = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.STUDY_INSTANCE_UID);
				string seriesInstanceUID = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID);
				string modality = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.MODALITY);
				int instanceNumber = e.Image.GetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER);
				// The capture is cached under the active study's patient, with the study, series,
				// modality and instance number read from the image's own tags.
				ClientPatientData.CacheImage(e.Image.Model.DicomFile, patientGroup, patientIdString, studyInstanceUID, modality, seriesInstanceUID, instanceNumber, true);
				
				App.Instance.MainForm.InsertImage((string)this.StudyPresenterAdapter.Study.Model.InstanceUID, e.Image, true);
				// The captured image now belongs to the inserted study image, so the event must
				// not dispose it.
				e.DisposeImage = false;

				foreach (DisplaySetDocumentViewModel seriesViewModel in this.StudyPresenterAdapter.Study)
				{
					if ((string)seriesViewModel.InstanceUID == seriesInstanceUID)
					{
						seriesViewModel.ForceSaveImages = true;
						// The series that receives the capture is marked aggregate and made to
						// save its images.
						seriesViewModel.IsAggregate = true;

						List<DisplaySetDocumentViewModel> newSeriesList = new List<DisplaySetDocumentViewModel>();
						newSeriesList.Add(seriesViewModel);
						break;
					}
				}
			}
		}

		/// <summary>	Executes the ris information retrieved action. </summary>
		/// <param name="result">	The study document. </param>
		private void OnRISInfoRetrieved(IAsyncResult result)
		{
			// The callback may arrive after this form was disposed. It is then dropped before any
			// Invoke is tried.
			if (this.IsDisposed)
				return;

			if (this.InvokeRequired)
				this.Invoke(new AsyncCallback(OnRISInfoRetrieved), new object[] { result });
			else
			{
				StudyDocumentViewModel study = null;
				try
				{
					study = result.AsyncState as StudyDocumentViewModel;
					// EndInvoke on the original delegate returns the result and rethrows any
					// exception from the retrieval, which the catch below reports.
					RISInformation.RISOrderProceduresInfo orderProcedure = (((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate as RISInformation.RISInfoRetriever).EndInvoke(result);
					if (_risInfoForm != null)
					{
						// Any earlier RIS form is disposed so only one stays open per lightbox.
						_risInfoForm.Dispose();
						_risInfoForm = null;
					}

					_risInfoForm = new RISInformationForm(this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber]);
					if (orderProcedure != null)
						_risInfoForm.OrderProcedure = orderProcedure;

					_risInfoForm.Visible = false;
					_risInfoForm.Show(this);
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(study.Model.DocumentData.Datasource, string.Format(Strings.R_StudyForm0022, study.Model.DocumentData.Patient.ID), study != null ? study.Model.GetContext() : null, ex);
				}
			}
		}

		/// <summary>	Executes the permissions changed action. </summary>
		private void OnPermissionsChanged()
		{
			System.Windows.Forms.MethodInvoker invoker = () =>
				{
					App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetDisabledItemsList(App.Instance.DisabledCommands);
					App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ChangeMenu(this);
				};

			if (this.InvokeRequired)
			{
				this.BeginInvoke(invoker);
			}
			else
			{
				invoker();
			}

		}

		/// <summary>	Executes the series chooser series selected action. </summary>
		/// <exception cref="ApplicationException">	Thrown when an Application error condition occurs. </exception>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Generic value event information. </param>
		private void OnSeriesChooserSeriesSelected(object sender, GenericValueEventArgs<DisplaySetDocumentViewModel> e)
		{
			// A chooser selection with no study loaded is treated as an error and throws.
			if (this.StudyPresenterAdapter == null || this.StudyPresenterAdapter.Study == null)
				throw new ApplicationException(Strings.R_LightBox0012);

			this.StudyPresenterAdapter.MakeSeriesVisible(e.Value);
		}

		/// <summary>	Executes the series chooser docking mode changed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnSeriesChooserDockingModeChanged(object sender, EventArgs e)
		{
			this.UpdateSeriesChooserPanel((DockStyle)sender);
			if (this._currentStudyTab != null)
			{
				this._currentStudyTab.StudyPresenterAdapter.DisplaySurface.OnDockingChanged(this._seriesChooserDlg);
			}
		}

		/// <summary>	Executes the series chooser dialog displayed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnSeriesChooserDialogDisplayed(object sender, EventArgs e)
		{
			this.UpdateSeriesChooserPanel(this._seriesChooserDlg.DockingMode);
		}

		/// <summary>	Updates the series chooser panel described by lastDockStyle. </summary>
		/// <param name="lastDockStyle">	The last dock style. </param>
		private void UpdateSeriesChooserPanel(DockStyle lastDockStyle)
		{
			bool changedDockMode = this._seriesChooserDlg.DockingMode != lastDockStyle;
			switch (this._seriesChooserDlg.DockingMode)
			{
				case DockStyle.Top:
				case DockStyle.Bottom:
				case DockStyle.Left:
				case DockStyle.Right:
					// Docked, the panel uses a fixed 130x135 size.
					this._seriesChooserPanel.Size = new Size(130, 135);
					break;
				case DockStyle.None:
					if (changedDockMode)
					{
						// Undocking from the right or bottom opens the 200x300 dialog to the left
						// of or above the cursor, so it stays on screen.
						this._seriesChooserDlg.Size = new Size(200, 300);
						// If it was docked right, popup to the left, and vice-versa
						if (lastDockStyle == DockStyle.Right)
							this._seriesChooserDlg.Location = new Point(Cursor.Position.X - this._seriesChooserDlg.Width, Cursor.Position.Y);
						else if (lastDockStyle == DockStyle.Bottom)
							this._seriesChooserDlg.Location = new Point(Cursor.Position.X, Cursor.Position.Y - this._seriesChooserDlg.Height);
						else
							this._seriesChooserDlg.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
						this._seriesChooserDlg.Show();
					}
					else
					{
						this._seriesChooserDlg.RestoreToLastKnownSizeAndLocation();
						this._seriesChooserDlg.Show();
					}
					break;
			}
			this._seriesChooserPanel.Dock = this._seriesChooserDlg.DockingMode;
			// The panel is shown only while the chooser is docked. Floating, the dialog is used
			// instead.
			this._seriesChooserPanel.Visible = this._seriesChooserDlg.DockingMode != DockStyle.None;
		}

		/// <summary>	Executes the series chooser dialog hidden action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnSeriesChooserDialogHidden(object sender, EventArgs e)
		{
			this._seriesChooserPanel.Visible = false;
		}

		/// <summary>	Executes the size changed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnSizeChanged(object sender, EventArgs e)
		{
			this.RedoToolbarLayout();
		}

		/// <summary>	 Raises the <see cref="E::SizeChanged" /> event. </summary>
		/// <param name="e">	An <see cref="T:System.EventArgs"/> that contains the event data. </param>
		protected override void OnSizeChanged(EventArgs e)
		{
			// Size changes during or after disposal are ignored, because the controls used below
			// may already be gone.
			if (IsDisposed || Disposing)
				return;

			try 
			{
				int width = 50;

				base.OnSizeChanged(e);

				if (_mainToolStrip != null && !_mainToolStrip.IsDisposed && !_mainToolStrip.Disposing && _mainToolStrip.Parent != null)
				{
					_mainToolStrip.Location = new Point(_mainToolStrip.Parent.Size.Width - _mainToolStrip.Width, 0);
				}

				if (_topbarSplitControl.Parent != null)
				{
					float percentWidth = App.Instance.Preferences.General.StudyFormPreferenceList[this._instanceNumber].SplitterPercentLocation;
					// MinExtra is half the form width plus 50, but no more than what MinSize
					// leaves free. For width 1000 that is 550, unless MinSize is above 450.
					if (this._topbarSplitControl.MinSize + ((this.Width / 2) + width) > this.Width)
					{
						_topbarSplitControl.MinExtra = (this.Width - this._topbarSplitControl.MinSize);
					}
					else
					{
						_topbarSplitControl.MinExtra = (this.Width / 2) + width;
					}

					// The splitter is placed from the saved fraction. For example, 0.3 of width
					// 1000 puts it at 300. It is then clamped between MinSize and Width -
					// MinExtra.
					_topbarSplitControl.SplitPosition = (int)(this.Width * percentWidth);
					// Move the splitter if it extends past its original position into the side panel
					if (_topbarSplitControl.SplitPosition > (this.Width - _topbarSplitControl.MinExtra))
					{
						_topbarSplitControl.SplitPosition = this.Width - _topbarSplitControl.MinExtra;
						percentWidth = (float)_topbarSplitControl.SplitPosition / this.Width;
					}
					else if (_topbarSplitControl.SplitPosition < _topbarSplitControl.MinSize)
					{
						_topbarSplitControl.SplitPosition = _topbarSplitControl.MinSize;
						percentWidth = (float)_topbarSplitControl.SplitPosition / this.Width;
					}
					// The possibly clamped fraction is written back, so a narrow window can shrink
					// the saved splitter position for good.
					App.Instance.Preferences.General.StudyFormPreferenceList[this._instanceNumber].SplitterPercentLocation = percentWidth;
				}

				if (_workspaceSplitControl.Parent != null)
				{
					float percentWidth = App.Instance.Preferences.General.StudyFormPreferenceList[this._instanceNumber].WorkspaceSplitterPercent;
					if (this._workspaceSplitControl.MinSize + ((this.Width / 2) + width) > this.Width)
					{
						_workspaceSplitControl.MinExtra = (this.Width - this._workspaceSplitControl.MinSize);
					}
					else
					{
						_workspaceSplitControl.MinExtra = (this.Width / 2) + width;
					}

					_workspaceSplitControl.SplitPosition = (int)(this.Width * percentWidth);
					// Move the splitter if it extends past its original position into the side panel
					if (_workspaceSplitControl.SplitPosition > (this.Width - _workspaceSplitControl.MinExtra))
					{
						_workspaceSplitControl.SplitPosition = this.Width - _workspaceSplitControl.MinExtra;
						percentWidth = (float)_workspaceSplitControl.SplitPosition / this.Width;
					}
					else if (_workspaceSplitControl.SplitPosition < _workspaceSplitControl.MinSize)
					{
						_workspaceSplitControl.SplitPosition = _workspaceSplitControl.MinSize;
						percentWidth = (float)_workspaceSplitControl.SplitPosition / this.Width;
					}
					App.Instance.Preferences.General.StudyFormPreferenceList[this._instanceNumber].WorkspaceSplitterPercent = percentWidth;
				}
			}
			catch (ObjectDisposedException)
			{
				// Eat this exception.  Supposedly it means that
				// some control that we didn't create is already
				// disposed due to dialog boxes or message boxes or something.
			}
		}

		/// <summary>	Executes the spine label form closed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Form closed event information. </param>
		private void OnSpineLabelFormClosed(object sender, FormClosedEventArgs e)
		{
			EndSpineLabeling();
			CommandProcessor.StudyForm_ResetCursor(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
		}

		/// <summary>	Executes the calcium scoring form closed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Form closed event information. </param>
		private void OnCalciumScoringFormClosed(object sender, FormClosedEventArgs e)
		{
		    EndCalciumScoring();
			CommandProcessor.StudyForm_ResetCursor(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
		}

		/// <summary>	Executes the splitter moved action </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnSplitterMoved(object sender, SplitterEventArgs e)
		{
			// Save the result in preferences
			float percent = (float)this._topbarSplitControl.SplitPosition / (float)this.Width;
			App.Instance.Preferences.General.StudyFormPreferenceList[this._instanceNumber].SplitterPercentLocation = percent;
		}

		/// <summary>	Executes the study display panel study group closed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnStudyDisplayPanelStudyGroupClosed(object sender, EventArgs e)
		{
			var study = sender as StudyDocumentViewModel;
			CloseStudy(study);
		}

		/// <summary>	Executes the study document removed action. </summary>
		/// <param name="document">	The document. </param>
		private void OnStudyDocumentRemoved(StudyDocumentViewModel document)
		{
			if (StudyDocumentRemoved != null)
				StudyDocumentRemoved(this, document);
		}

		/// <summary>	Executes the study group closed action. </summary>
		/// <param name="study">	The study. </param>
		private void OnStudyGroupClosed(StudyDocumentViewModel study)
		{
			if (StudyGroupClosed != null)
				StudyGroupClosed(this, study);
		}

		/// <summary>	Executes the study group opened action. </summary>
		/// <param name="study">	The study. </param>
		private void OnStudyGroupOpened(StudyDocumentViewModel study)
		{
			if (StudyGroupOpened != null)
				StudyGroupOpened(this, study);

			ToolConfigurationProcessor.UpdateMenus(null, ViewerType.Diagnostic);
		}

		/// <summary>	Executes the study group saved action. </summary>
		/// <param name="study">	The study. </param>
		private void OnStudyGroupSaved(StudyDocumentViewModel study)
		{
			// Subscribers are told the study is closed before it is disposed. The model is read
			// first because it is disposed after the study.
			OnStudyGroupClosed(study);
			var model = study.Model;
			study.Dispose();
			model.Dispose();
			study = null;
		}

		private void OnTabControlDragDrop(object sender, DragEventArgs e)
		{
			this.OnDragDrop(e);
		}

		private void OnTabControlDragOver(object sender, DragEventArgs e)
		{
			this.OnDragOver(e);
		}

		/// <summary>	Executes the tab control selection changed action. </summary>
		/// <param name="tabControl">	Source of the event. </param>
		/// <param name="newIdx">	 	Zero-based index of the new. </param>
		private void OnTabControlSelectionChanged(StudyTabControlStrip tabControl, int newIdx)
		{
			// Listeners hear about the change before the old tab is torn down and after the new
			// one is set up. Either study argument may be null when no tab is selected.
			if (this.StudyGroupChanging != null)
				this.StudyGroupChanging(this, this._currentStudyTab == null ? null : this._currentStudyTab.Study);

			if (this._currentStudyTab != null)
				this.DeinitializeStudyTab(this._currentStudyTab);

			if (tabControl.SelectedItem != null)
				this.InitializeStudyTab(tabControl.SelectedItem);

			if (this.StudyGroupChanged != null)
				this.StudyGroupChanged(this, this._currentStudyTab == null ? null : this._currentStudyTab.Study);
		}

		/// <summary>	Executes the tab control's tab closing action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="args">	 	An object to process. </param>
		private void OnTabControlsTabClosing(object sender, CancelEventArgs<StudyDocumentViewModel> args)
		{
			ClosingStudyGroup(args);
		}

		/// <summary>	Executes the tab control's tab closed action. </summary>
		/// <param name="sender">   	Source of the event. </param>
		/// <param name="obj">	 		The object. </param>
		private void OnTabControlsTabClosed(object sender, object obj)
		{
			var study = obj as StudyDocumentViewModel;
			CloseStudyGroup(study);
		}

		/// <summary>	Executes the tool preferences loaded action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnToolPreferencesLoaded(object sender, EventArgs e)
		{
			SetupToolbars();
		}

		/// <summary>	Executes the tool strip item click action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		public void OnToolStripItemClick(object sender, EventArgs e)
		{
			if (App.Instance.MainForm != null && App.Instance.MainForm.ToolManager != null)
			{
				App.Instance.MainForm.ToolManager.ProcessToolStripItemClick(this, sender as ToolStripItem);
			}
		}

		/// <summary>	Executes the tool strip mouse activate action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnToolStripMouseActivate(object sender, EventArgs e)
		{
			this.OnMouseActivate();
		}

		/// <summary>	Executes the tool bar size changed action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnToolBarSizeChanged(object sender, EventArgs e)
		{
			//  Resize the button to match the height of the toolbar
			_workspaceButton.Width = _panel1.Height;

			// Below 40 px the smaller 32 px icon is used, and the 48 px icon above that.
			if (_workspaceButton.Width < 40)
				_workspaceButton.EnabledImage = Resources.Bitmaps.GetBitmap("Workspace32.png");
			else
				_workspaceButton.EnabledImage = Resources.Bitmaps.GetBitmap("Workspace48.png");
		}

		/// <summary>	Raises the <see cref="E::VisibleChanged" /> event. </summary>
		/// <remarks>	This is used to hide/show the spine label form when this study
		/// 			form is deactivated/activated during workspace change
		/// 			</remarks>
		/// <param name="e">	An <see cref="T::EventArgs" /> that contains the event data. </param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (this.Visible)
			{
				if (_spineLabelForm != null)
				{
					_spineLabelForm.Show();
				}
			}
			else
			{
				if (_spineLabelForm != null)
				{
					_spineLabelForm.Hide();
				}
			}
		}

		/// <summary>	Executes the workspace button clicked action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void OnWorkspaceButtonClicked(object sender, EventArgs e)
		{
			if (this.StudyPresenterAdapter != null && this._getWorkspaceMenuCallback != null)
			{
				Point p = this.PointToScreen(this.StudyPresenterAdapter.DisplaySurface.Location);
				this._getWorkspaceMenuCallback().Show(p);
			}
		}

		/// <summary>	Tool strip end drag. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		private void ToolStripEndDrag(object sender, EventArgs e)
		{
			ToolStrip ts = sender as ToolStrip;
			if (ts != null)
			{
				if (ts.Location.X + ts.Width > _mainToolStrip.Location.X)
				{
					if (ts.Location.Y < _mainToolStrip.Location.Y + _mainToolStrip.Height)
					{
						ts.Location = new Point(_mainToolStrip.Location.X - ts.Width, ts.Location.Y);
					}
				}
			}
		}

		#endregion // Private Methods

		#region Private Fields

		/// <summary>	The series chooser panel. </summary>
		private SeriesChooserPanel _seriesChooserPanel;

		/// <summary>	Index of the hanging protocol quick access control in the main tool strip. </summary>
		private int _hpTitleComboControlIndex = -1;

		/// <summary>	Array of panels. </summary>
		private ToolStripPanel[] _panelList = new ToolStripPanel[PANEL_COUNT];

		/// <summary>	List of newly added study groups. </summary>
		private List<StudyDocumentViewModel> _newlyAddedStudyGroups = new List<StudyDocumentViewModel>();
		#endregion // Private Fields

		#region Events and Delegates
        /// <summary>
        /// Occurs when [mouse activate].
        /// </summary>
		public event EventHandler MouseActivate;

		/// <summary>	Invoked when the selected study is changed. A study is typically selected after being added to the study form's tab control. </summary>
		internal event ObjectChangedEventHandler StudyGroupChanged;
		internal event ObjectChangingEventHandler StudyGroupChanging;

		public event LightBoxStudyDocumentHandler StudyDocumentRemoved;
		internal event ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>> StudyGroupClosing;
		internal event ObjectClosedEventHandler StudyGroupClosed;
		internal event ObjectOpenedEventHandler StudyGroupOpened;
		#endregion


		public ToolStripContainer GetContainer()
		{
			return null;
		}

		/// <summary>	Executes the menu change action. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	An <see cref="T::EventArgs" /> that contains the event data. </param>
		public void OnMenuChange(object sender, EventArgs e)
		{
			_panelList[TOP_PANEL].ContextMenuStrip = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.CustomContextMenu;
			_panelList[LEFT_PANEL].ContextMenuStrip = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.CustomContextMenu;
			_panelList[RIGHT_PANEL].ContextMenuStrip = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.CustomContextMenu;
			_panelList[BOTTOM_PANEL].ContextMenuStrip = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.CustomContextMenu;


			// The stored position may be past the end of this form's tool strip. In that case the
			// main menu item is neither replaced nor updated.
			if (MainMenuStripPosition < this._mainToolStrip.Items.Count)
			{
				if (App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolBarsChanged)
				{
					// Only an item tagged as the study-form menu is removed, so other items at
					// that slot are never disposed by mistake.
					if ((string)this._mainToolStrip.Items[MainMenuStripPosition].Tag == "StudyForm_Menu")
					{
						ToolStripItem old = this._mainToolStrip.Items[MainMenuStripPosition];
						this._mainToolStrip.Items.RemoveAt(MainMenuStripPosition);
						CleanupToolStripItem(old);
					}

					this._mainToolStrip.Items.Insert(MainMenuStripPosition, App.Instance.Preferences.Tool.StudyForm_CustomToolBar.GetMainMenuAsToolStripItem(this.OnToolStripItemClick));
				}
				else
					App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateMainMenu(_mainToolStrip.Items[LightBox.MainMenuStripPosition]);
			}

			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateToolStripPanels(this._panelList, this.OnToolStripItemClick, this._instanceNumber, this.OnToolStripMouseActivate);
		}

		/// <summary>	Executes cleanup tool strip item action. </summary>
		/// <param name="tsi">	The tsi. </param>
		private void CleanupToolStripItem(ToolStripItem tsi)
		{
			tsi.Click -= this.OnToolStripMouseActivate;
			tsi.Click -= this.OnToolStripItemClick;

			var dropdown = tsi as ToolStripDropDownItem;
			if (dropdown != null)
			{
				// The children are copied to an array first, because disposing an item removes it
				// from the DropDownItems collection being walked.
				ToolStripItem[] items = new ToolStripItem[dropdown.DropDownItems.Count];
				dropdown.DropDownItems.CopyTo(items, 0);
				foreach (var child in items)
				{
					CleanupToolStripItem(child);
				}
			}

			// Children are cleaned up before their parent is disposed, and click handlers are
			// detached so disposed items keep no reference to this form.
			tsi.Dispose();
		}
		
		/// <summary>	 Occurs when a cmd key is down. </summary>
		public event KeyEventHandler CmdKeyDown;

		/// <summary>	Gets a value indicating whether we are spine labeling. </summary>
		/// <returns>	true if spine labeling, false if not. </returns>
		private bool IsSpineLabeling
		{
			get { return _spineLabelForm != null; }
		}

		private bool IsCalciumScoring
		{
			get { return _calciumScoringForm != null; }
		}


		/// <summary>	Initializes the light box for a study tab. </summary>
		/// <param name="studyTab">	The study tab. </param>
		private void InitializeStudyTab(StudyTab studyTab)
		{
			// The current tab is assigned before LoadStudyPresenter and the dictation check, which
			// read the active study through it.
			this._currentStudyTab = studyTab;
			this._currentStudyTab.Study.DocumentChanged += this.OnDocumentChanged;
			this._currentStudyTab.Study.PropertyChanged += this.OnDocumentPropertyChanged;
			this._currentStudyTab.Study.Visible = true;
			// Auto-dictation is checked before the presenter loads, so it sees the study as opened
			// explicitly.
			this.CheckAutoStartDictation(this._currentStudyTab.Study);
			this._currentStudyTab.LoadStudyPresenter();
			if (studyTab.StudyPresenterAdapter != null)
			{
				this._studyPresenterContainer.Controls.Add(studyTab.StudyPresenterAdapter.DisplaySurface);
                this._spQuickAccessControl.DataContext = studyTab.StudyPresenterAdapter.QuickAccessCommands;
				this.InitializeStudyPresenterCommands(studyTab.StudyPresenterAdapter);
				studyTab.StudyPresenterAdapter.StudyGroupClosed += this.OnStudyDisplayPanelStudyGroupClosed;
                studyTab.StudyPresenterAdapter.ActionButtonClicked += this.OnActionButtonClicked;
                studyTab.StudyPresenterAdapter.PropertyChanging += OnStudyPresenterAdapterPropertyChanging;
                studyTab.StudyPresenterAdapter.PropertyChanged += OnStudyPresenterAdapterPropertyChanged;

                if (studyTab.StudyPresenterAdapter.SelectedImageBoxControl != null)
                {
                    this.InitializeSelectedImageBoxControl(studyTab.StudyPresenterAdapter.SelectedImageBoxControl);
                }

				this._seriesChooserDlg.DataContext = this._currentStudyTab.StudyPresenterAdapter.DisplaySetDocumentViewModels;
			}

			// Switching tabs always turns tile-all off, and turning it off causes no re-layout.
			this.TilingAll = false;

			if (this._seriesChooserDlg.SeriesChooserPreferences.StayVisible)
			{
				this._seriesChooserDlg.RestoreToLastKnownSizeAndLocation();
				bool visible = this._seriesChooserDlg.Visible;
				if (!visible)
				{
					// When the chooser should stay visible, its title shows the study date. This
					// reads ActiveStudy, so it assumes the presenter was loaded above.
					_seriesChooserDlg.Text = string.Format(Strings.ChooseSeries, this.ActiveStudy.Model.DocumentData.StudyDate.ToShortDateString());
					this._seriesChooserDlg.DisplayDialog();
				}
			}

			this.RefreshStudyInfo();
			// LaunchTools runs last, after the presenter and layout exist, so the report, RIS info
			// and comments open only once.
			this.LaunchTools();

		}

		/// <summary>	Deinitializes the light box for a study tab. </summary>
		/// <param name="studyTab">	The study tab. </param>
		private void DeinitializeStudyTab(StudyTab studyTab)
		{
			// The current tab is cleared first, so everything read through ActiveStudy during
			// teardown sees no study.
			this._spQuickAccessControl.DataContext = null;
			this._currentStudyTab = null;

			// The display surface is detached before the study's events are unhooked, so the
			// surface shown is never the torn-down study's.
			this._studyPresenterContainer.Controls.Clear();
			studyTab.Study.DocumentChanged -= this.OnDocumentChanged;
			studyTab.Study.PropertyChanged -= this.OnDocumentPropertyChanged;
			if (studyTab.StudyPresenterAdapter != null)
			{
				studyTab.StudyPresenterAdapter.StudyGroupClosed -= this.OnStudyDisplayPanelStudyGroupClosed;
                studyTab.StudyPresenterAdapter.ActionButtonClicked -= this.OnActionButtonClicked;
                studyTab.StudyPresenterAdapter.PropertyChanging -= OnStudyPresenterAdapterPropertyChanging;
                studyTab.StudyPresenterAdapter.PropertyChanged -= OnStudyPresenterAdapterPropertyChanged;
				this.DeinitializeStudyPresenterCommands(studyTab.StudyPresenterAdapter);
			}

			this.StopFlashing();
			this.HideFloatingSeriesForm();
			this.FloatingTeachingFileFormClose();
			this.CloseTools();
			this._seriesChooserDlg.HideDialog();
			this._seriesChooserDlg.DataContext = null;

			this.RefreshStudyInfo();
		}

		/// <summary>	Creates the floating teaching file form if needed. </summary>
		private void InitializeFloatingTeachingFileForm()
		{
			if (_floatingTeachingFileForm == null)
			{
				_floatingTeachingFileForm = new FloatingTeachingFileForm(this, this, App.Instance.Preferences.General.StudyFormPreferenceList[this.InstanceNumber], _currentStudyTab.Study);
				_floatingTeachingFileForm.FormClosed += this.OnFloatingTeachingFileClosed;
			}
		}

		/// <summary>	Closes the floating teaching file form. </summary>
		private void FloatingTeachingFileFormClose()
		{
			if (_floatingTeachingFileForm == null)
				return;

			_floatingTeachingFileForm.Close();
			_floatingTeachingFileForm = null;
		}

		private void OnFloatingTeachingFileClosed(object sender, FormClosedEventArgs e)
		{
			_floatingTeachingFileForm.FormClosed -= this.OnFloatingTeachingFileClosed;
			FloatingTeachingFileFormClose();
		}

		/// <summary>	Deinitializes the selection that is about to change. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Property changing event information. </param>
		private void OnStudyPresenterAdapterPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SelectedImageBoxControl":
					if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.SelectedImageBoxControl != null)
						this.DeinitializeSelectedImageBoxControl(this.StudyPresenterAdapter.SelectedImageBoxControl);
					break;
				case "SelectedDisplaySetDocument":
					if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.SelectedDisplaySetDocument != null)
						this.DeinitializeSelectedDisplaySetDocument(this.StudyPresenterAdapter.SelectedDisplaySetDocument);
					break;
			}
		}

		/// <summary>	Initializes the selection that has changed. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">	 	Property changed event information. </param>
		private void OnStudyPresenterAdapterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SelectedImageBoxControl":
					if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.SelectedImageBoxControl != null)
						this.InitializeSelectedImageBoxControl(this.StudyPresenterAdapter.SelectedImageBoxControl);
					break;
				case "SelectedDisplaySetDocument":
					if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.SelectedDisplaySetDocument != null)
						this.InitializeSelectedDisplaySetDocument(this.StudyPresenterAdapter.SelectedDisplaySetDocument);
					break;
			}
		}

		private void InitializeStudyPresenterCommands(IStudyPresenter sp)
		{
			try
			{
				// Failures while registering commands are swallowed, so a tab without a command
				// aggregator still opens.
				ICommandAggregator commandAggregator = App.Instance.ServiceProvider.Resolve<ICommandAggregator>();
				sp.RegisterCommands(commandAggregator);
			}
			catch
			{
			}
		}

		private void DeinitializeStudyPresenterCommands(IStudyPresenter sp)
		{
			ICommandAggregator commandAggregator = App.Instance.ServiceProvider.Resolve<ICommandAggregator>();
			sp.UnregisterCommands(commandAggregator);
		}

        private void InitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            // Update menus
            this._activeImageBoxControl = ibc;
            this.UpdateImageBoxMenuItems(ibc, true);
			this.UpdateDisplaySetMenuItems(ibc, true);
            this.UpdateSeriesRelatedDialogs();
            this.UpdateKeyImageIconForDisplaySetImages();

            // Selecting an image box on the main surface deselects the floating key-images form.
            if (this._currentStudyTab != null && this._currentStudyTab.StudyPresenterAdapter.DisplaySurface.Controls.Contains(ibc))
            {
                if (this._keyImagesSeriesForm != null)
                {
                    this._keyImagesSeriesForm.DataContext.IsSelected = false;
                }
            }
        }

        private void DeinitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            this._activeImageBoxControl = null;
            this.UpdateImageBoxMenuItems(ibc, false);
			this.UpdateDisplaySetMenuItems(ibc, false);
        }

        private void InitializeSelectedDisplaySetDocument(DisplaySetDocumentViewModel dsdvm)
        {
            // Update menus
            this.UpdateImageBoxMenuItems(this.ActiveImageBox, true);
			this.UpdateDisplaySetMenuItems(dsdvm, true);
            this.UpdateSeriesRelatedDialogs();
        }

        private void DeinitializeSelectedDisplaySetDocument(DisplaySetDocumentViewModel dsdvm)
        {
			this.UpdateDisplaySetMenuItems(dsdvm, false);
        }

        private StudyDocumentViewModel GetLegacyImageSetViewModel(StudyDocumentViewModel study)
        {
            StudyDocumentViewModel destination = null;
            for (int i = 0; i < this._studyTabControl.ItemCount; i++)
            {
                StudyDocumentViewModel tempIS = this._studyTabControl[i];

                if ((object)tempIS.Model == (object)study)
                {
                    destination = tempIS;
                    break;
                }
            }

            return destination;
        }

		/// <summary>	Clears the layout selections. </summary>
		private void ClearLayoutSelections()
		{
			if( this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.HangingProtocol != null && this.StudyPresenterAdapter.HangingProtocol.SelectedPresentationGroup != null)
			{
				foreach (DisplaySetDefinitionViewModel dsdvm in this.StudyPresenterAdapter.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence)
				{
					foreach (ImageBoxDefinitionViewModel ibdvm in dsdvm.ImageBoxesSequence)
					{
						ibdvm.IsSelected = false;
					}
				}
			}
		}
		
		/// <summary>	Iterates through the newly added studies to display RIS info, the exam report
		/// 			and the comments if applicable
		/// 			</summary>
        /// <remarks>	Called after updating layout to avoid opening these tools multiple times upon opening the study,
        /// 			as would be the case every time a new series is added.
        /// 			</remarks>
		private void LaunchTools()
		{
			if (_layoutSuspended || this.ActiveStudy == null)
				return;

			foreach (var study in _newlyAddedStudyGroups)
			{
				// Tools auto-open only for the study in the current tab, even when several studies
				// are still marked as newly added.
				if (_currentStudyTab != null && study == _currentStudyTab.Study)
				{
					// Automatically show the RIS info if enabled
					if (App.Instance.Preferences.General.ShowRISInfoWhenOpeningStudy && this.ActiveStudy.Model.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs)
					{
						this.ShowRISInfo(null);
					}
					// Automatically show reports		
					if (this.ActiveStudy.Model.DocumentData.HasReport && App.Instance.Preferences.General.ShowExamReportWhenOpeningStudy)
					{
						this.ShowExamReport(this.StudyPresenterAdapter.Study);
					}
					// Automatically show comments
					if (App.Instance.IsAuthorized(NovaPacsPermission.ManageStudyComments) && App.Instance.Preferences.General.ShowCommentsFormAutomatically)
					{
						this.StudyPresenterAdapter.Study.UpdateComments();
						if (StudyPresenterAdapter.Study.HasComments)
							this.StudyPresenterAdapter.Study.ShowCommentsForm(this, false);
					}						
				}
			}

			// Only the active study leaves the newly-added list. Studies opened in background tabs
			// keep their pending auto-launch until they are shown.
			_newlyAddedStudyGroups.Remove(this.ActiveStudyGroup);
		}

		private void CheckAutoStartDictation(StudyDocumentViewModel study)
		{
			if (study == null)
			{
				if (this.ActiveStudy == null)
					return;
				study = this.ActiveStudy;
			}

			if (study.OpenedExplicitly && study.Model != null && App.Instance.AppSettings.DictateOnStudyOpen && App.Instance.IsAuthorized(NovaPacsPermission.Dictation) && study.Model.DocumentData.StudyStatus != StudyStatus.LockedForEdit)
			{
				this.Dictate(study);
			}
		}

		/// <summary>	Shows the exam report. </summary>
		/// <param name="study">	The study. </param>
		private void ShowExamReport(StudyDocumentViewModel study)
		{
			ShowStudyReport(study);
		}

		/// <summary>	Closes the tools. </summary>
		private void CloseTools()
		{
			if (_risInfoForm != null && !_risInfoForm.IsDisposed)
				_risInfoForm.Close();

			// Make sure comments always autoshow for each new study-form tab
			// so that if studies have been opened with the tab not active the
			// comments window doesn't prematurely flash
			if (StudyPresenterAdapter != null 
                && StudyPresenterAdapter.DisplaySurface != null 
                && StudyPresenterAdapter.Study != null)
			{
				// The comments form is closed when leaving a tab, so it opens again automatically
				// the next time a study is shown.
				StudyPresenterAdapter.Study.CloseCommentsForm();
			}
		}

		/// <summary>	Appends a study group. </summary>
		/// <param name="study">	The study. </param>
		private bool AppendStudyGroup(StudyDocumentViewModel study)
		{
            bool newlyAdded = false;
			int index = _studyTabControl.AddStudyGroup(study, out newlyAdded);
			// With the second-study split preference off, a study opened implicitly does not take
			// focus. The tab holding the current study is selected instead.
			if(!App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy && !study.OpenedExplicitly)
			{
				for(int i = 0; i < this.Studies.Count(); i++ )
				{
					if (this.Studies[i].IsCurrentStudy)
					{
						index = i;
						break;
					}
				}
			}
			// A negative index from the tab strip means nothing was added or found, so no
			// selection, open event or spine labeling follows.
			if (index >= 0)
			{
				_studyTabControl.SelectedIndex = index;
				this.OnStudyGroupOpened(study);
				StartSpineLabelingIfNeeded();
			}
			// OpenStudyGroup queues auto-launched tools only when this is true, meaning the tab
			// strip added the study rather than finding it already open.
			return newlyAdded;
		}
		
		/// <summary>	Query if 'study' can close study. </summary>
		/// <param name="study">	The study. </param>
		/// <returns>	true if we can close study, false if not. </returns>
		private bool CanCloseStudy(StudyDocumentViewModel study)
		{
			bool retVal = true;
			bool streaming = false;

			foreach (var ds in study.Series)
			{
				foreach (ImageDocumentViewModel df in ds)
				{
					// A study counts as streaming only when an image is still streaming and
					// already has pixel operations applied. The first such image stops the scan.
					streaming = df.IsStreaming && df.ImageView.DicomImage.PixelDataOperationsApplied;
					if (streaming)
						break;
				}

				if (streaming)
					break;
			}

			if (streaming)
			{
				if (MessageBox.Show(this, Strings.PromptAbandonChangesAndCloseStudy, Strings.ImagesStillStreaming, MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					foreach (var ds in study.Series)
					{
						foreach (ImageDocumentViewModel df in ds)
						{
							// Abandoning clears the dirty flag of every image, so the later save
							// does not write partially streamed images.
							df.IsDirty = false;
						}
					}
				}
				else
					retVal = false;
			}

			return retVal;
		}

		/// <summary>	Executes the closing light box action. </summary>
		/// <param name="args">	An <see cref="T::CancelEventArgs{Node}" /> that contains the event data. </param>
		private void ClosingStudyGroup(CancelEventArgs<StudyDocumentViewModel> args)
		{
			// If images are still streaming and the user declines to abandon them, the close is
			// cancelled before any StudyGroupClosing subscriber is told.
			if (!CanCloseStudy(args.TargetObject))
			{
				args.Cancel = true;
			}
			else
			{
				if (this.StudyGroupClosing != null)
				{
					this.StudyGroupClosing(this, args);
				}

				if (this._activeImageBoxControl != null)
				{
					this._activeImageBoxControl.OnStudyClosing();
				}
			}
		}

		private void CloseStudyGroup(StudyDocumentViewModel study)
		{
			using (new Activity("CloseStudyGroup"))
			{
				using (new Activity("CloseStudyRelatedDialogs"))
				{
					this.CloseStudyRelatedDialogs();
					this.Focus();
				}

				using (new Activity("SaveStudyGroup"))
				{
					// The save runs on a worker task while this UI thread waits in 100 ms slices
					// and pumps messages between them. That keeps the window painting and lets
					// SaveStudyGroup's progress dialog run during the save. OnStudyGroupSaved
					// disposes the study, so it must not run until the task has completed.
					var saving = Task.Factory.StartNew(() => this.SaveStudyGroup(study));
					while (!saving.IsCompleted)
					{
						saving.Wait(100);
						App.Instance.DoEvents();
					}
				}
				using (new Activity("OnStudyGroupSaved"))
				{
					this.OnStudyGroupSaved(study);
				}
			}

			// After a close there is no selected image box, so the menus are reset using the box
			// that was active.
			this.DeinitializeSelectedImageBoxControl(this._activeImageBoxControl);
		}

		/// <summary>	Delegate for creating AddStudyFindingRecord. </summary>
		/// <param name="location">	The form location. </param>
		/// <param name="study">	The study. </param>
		private delegate void AddStudyFindingRecordHandler(Point? location, StudyDocumentViewModel study);

		/// <summary>	Delegate for SaveStudyGroup updates. </summary>
		/// <param name="study">	The study. </param>
		private delegate void SaveStudyGroupDelegate(StudyDocumentViewModel study);

		/// <summary>	Save study group. </summary>
		/// <param name="study">	The study. </param>
		private void SaveStudyGroup(StudyDocumentViewModel study)
		{
			DocumentState state;
			// Only the read of State is done under the study lock. The decision below uses this
			// snapshot and may lag a concurrent change.
			lock(study)
			{
			    state = study.Model.State;
			}

			StudyCloseProgressDialog progress = null;
			// In the Loaded state the progress dialog takes over the close. In any other
			// state loading is cancelled and the study is saved directly on this worker thread.
			if(state == DocumentState.Loaded)
			{
				progress = new StudyCloseProgressDialog();
				progress.BringToFront();
				progress.Study = study;
			}

			if (progress == null)
			{
				try
				{
					lock (study)
					{
						// Pending work is cancelled before saving, and both happen under one lock
						// so no other locked access can run between them. Save errors are
						// swallowed, so the close always continues.
						study.Cancel();
						study.Save();
					}
				}
				catch
				{
				}
			}
			else
			{
				progress.ShowDialog();
				progress = null;
			}
		}

		/// <summary>	Sets light box menu item check state. </summary>
		/// <param name="isChecked"> true if checked. </param>
		/// <param name="itemName">  Name of the item. </param>
		private void SetLightBoxMenuItemCheckState(bool isChecked, string itemName)
		{
			if (itemName != null)
				App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(isChecked, itemName);
		}

		/// <summary>	Updates the display set menu items described by imageBoxControl. </summary>
		/// <param name="imageBoxControl">	The image box control. </param>
		/// <param name="isActive">		True if view state should reflect active mode</param>
        private void UpdateDisplaySetMenuItems(ImageBoxControl imageBoxControl, bool isActive)
		{
			if (imageBoxControl != null)
			{
                this.UpdateDisplaySetMenuItems(imageBoxControl.DisplaySetDocument, isActive);
			}
		}
	
        /// <summary>	Updates the display set menu items described by document. </summary>
		/// <param name="displaySetDocument">	The display set document. </param>
		/// <param name="isActive">		True if view state should reflect active mode</param>
        private void UpdateDisplaySetMenuItems(DisplaySetDocumentViewModel displaySetDocument, bool isActive)
		{
			if(App.Instance.IsCdMode)
			{

			}
			else{
				if (displaySetDocument != null)
				{
					// The colour map's check follows Colorize only while this form is active.
					// Deactivation unchecks it.
					SetLightBoxMenuItemCheckState(isActive && displaySetDocument.Colorize, displaySetDocument.ColorMapName);
					SetLightBoxMenuItemCheckState(displaySetDocument.ApplyToAll, Strings.R_LightBox0013);
					SetLightBoxMenuItemCheckState(displaySetDocument.ShowScale, "StudyForm_ShowScale");
				}

				if (ActiveStudy != null)
				{
					App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(ActiveStudy.HasStructuredReport, "StudyForm_SR");
					SetLightBoxMenuItemCheckState((ActiveStudy.ShowFindingPart & StudyFindingPart.Center) == StudyFindingPart.Center, "StudyForm_SRShowFindingCenter");
					SetLightBoxMenuItemCheckState((ActiveStudy.ShowFindingPart & StudyFindingPart.Outline) == StudyFindingPart.Outline, "StudyForm_SRShowFindingOutline");
					SetLightBoxMenuItemCheckState((ActiveStudy.ShowFindingPart & StudyFindingPart.IndCalc) == StudyFindingPart.IndCalc, "StudyForm_SRShowIndividualCalcifcations");
				}
				
				// Teaching-file checking is updated even with no active study, and is then
				// cleared.
				SetLightBoxMenuItemCheckState(ActiveStudy != null && ActiveStudy.Model.DocumentData.IsTeachingFile, "StudyForm_TeachingFile");

				if (App.Instance.MainForm.ToolManager != null)
				{
					App.Instance.MainForm.ToolManager.UpdateStudyFormToolbars();
				}
			}

		}

        /// <summary>	Updates the image box menu items described by imageBoxControl. </summary>
		/// <param name="imageBoxControl">	The image box control. </param>
		/// <param name="isActive">		True if view state should reflect active mode</param>
        private void UpdateImageBoxMenuItems(ImageBoxControl imageBoxControl, bool isActive)
        {
            if (imageBoxControl != null && imageBoxControl.DataContext != null)
            {
                SeriesViewMode viewMode = SeriesViewMode.Tiled;

                switch (imageBoxControl.DataContext.LayoutType)
                {
                    case ImageBoxLayoutType.Cine:
                        viewMode = SeriesViewMode.Cine;
                        break;
                    case ImageBoxLayoutType.Reformat:
                        switch (imageBoxControl.DataContext.ReformattingOperation)
                        {
                            case ImageBoxReformattingOperation.MPR:
                                viewMode = SeriesViewMode.MPR;
                                break;
                            case ImageBoxReformattingOperation.Fusion:
                                viewMode = SeriesViewMode.ImageFusion;
                                break;
                            default:
                                viewMode = SeriesViewMode.Unknown;
                                break;
                        }
                        break;
                    case ImageBoxLayoutType.Tiled:
                        viewMode = SeriesViewMode.Tiled;
                        break;
                }

                UpdateViewStateMenu(viewMode);

                TiledImageBox tiledImageBox = imageBoxControl as TiledImageBox;
                UpdateTiledImageBoxMenuItems(tiledImageBox, isActive);
            }
        }


		/// <summary>	Updates the tiled image box menu items described by tiledImageBox. </summary>
		/// <param name="tiledImageBox">	The tiled image box. </param>
		/// <param name="isActive">		True if view state should reflect active mode</param>
		private void UpdateTiledImageBoxMenuItems(TiledImageBox tiledImageBox, bool isActive)
		{
			if (tiledImageBox != null && tiledImageBox.ActiveChild != null && tiledImageBox.ActiveChild.Document != null)
			{
				IDicomImageView ctl = ((ImageDocumentViewModel)tiledImageBox.ActiveChild.Document).ImageView;
				if (ctl != null)
				{
					SetLightBoxMenuItemCheckState(!ctl.Stretch, Strings.R_LightBox0014);
				}
			}
		}

		/// <summary>	Releases the unmanaged resources used by the Form and optionally releases the managed
		/// 			resources.
		/// 			</summary>
		/// <param name="disposing">	true to release both managed and unmanaged resources; false to release
		/// 							only unmanaged resources. 
		/// 							</param>
        protected override void Dispose(bool disposing)
        {
            // Static application events hold a reference to this form. They are unhooked on every
            // Dispose call, disposing or not.
            App.Instance.Preferences.ToolPreferencesLoadedEvent -= this.OnToolPreferencesLoaded;
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.MenuChanged -= this.OnMenuChange;
			App.Instance.DataSources.PermissionsChanged -= this.OnPermissionsChanged;
            _addVerticalSplitMI.Click -= this.OnAddVerticalSplitClicked;

            if (flashTimer != null)
                flashTimer.Tick -= this.OnFlashTimerTick;


			// Custom Control Events
			this.MouseLeave -= this.OnMouseLeave;
			this.ResizeBegin -= this.OnResizeBegin;
			this.ResizeEnd -= this.OnResizeEnd;
			this.MouseDown -= this.OnMouseDown;
			this.MouseUp -= this.OnMouseUp;
            this.MouseMove -= this.OnMouseMove;
            
			// Series Chooser Dialog
            if (this._seriesChooserDlg != null)
            {
                _seriesChooserDlg.SeriesSelected -= this.OnSeriesChooserSeriesSelected;
                _seriesChooserDlg.DockingModeChanged -= this.OnSeriesChooserDockingModeChanged;
                _seriesChooserDlg.DialogDisplayed -= this.OnSeriesChooserDialogDisplayed;
                _seriesChooserDlg.DialogHidden -= this.OnSeriesChooserDialogHidden;
            }

            this.SizeChanged -= this.OnSizeChanged;

			// Panel 1 Controls
			if(_topbarSplitControl != null)
				_topbarSplitControl.SplitterMoved -= this.OnSplitterMoved;
            if(_panel1 != null)
                _panel1.SizeChanged -= this.OnToolBarSizeChanged;
			if (_workspaceButton != null) _workspaceButton.Click -= this.OnWorkspaceButtonClicked;

			_panelList[TOP_PANEL].ContextMenuStrip = null;
			_panelList[LEFT_PANEL].ContextMenuStrip = null;
			_panelList[RIGHT_PANEL].ContextMenuStrip = null;
			_panelList[BOTTOM_PANEL].ContextMenuStrip = null;

            if (this._studyTabControl != null)
            {
                this._studyTabControl.SelectionChanged -= this.OnTabControlSelectionChanged;
                this._studyTabControl.DragDrop -= this.OnTabControlDragDrop;
                this._studyTabControl.DragOver -= this.OnTabControlDragOver;
                this._studyTabControl.StudyClosed -= this.OnTabControlsTabClosed;
                this._studyTabControl.StudyClosing -= this.OnTabControlsTabClosing;
                this._studyTabControl.Dispose();
                this._studyTabControl = null;
            }

            if (this._mainToolStrip != null)
            {
                this._mainToolStrip.ToolStripMouseActivate -= this.OnToolStripMouseActivate;
                this._mainToolStrip.Dispose();
                this._mainToolStrip = null;
            }

            if (disposing)
            {
                if (this.flashTimer != null)
                {
                    this.flashTimer.Enabled = false;
                    this.flashTimer.Dispose();
                    this.flashTimer = null;
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                    this.components = null;
                }

                if (this._seriesChooserDlg != null)
                {
                    this._seriesChooserDlg.Dispose();
                    this._seriesChooserDlg = null;
                }
                

                if (this._panel1 != null)
                {
                    this._panel1.Dispose();
                    this._panel1 = null;
                }

                if (_tableLayoutPanel1 != null)
                {
                    _tableLayoutPanel1.Dispose();
                    _tableLayoutPanel1 = null;
                }

				// The toolbar menus built for this form's instance number are removed, but the
				// form's preference entry stays in the list.
				App.Instance.Preferences.Tool.StudyForm_CustomToolBar.RemoveMenusForForm(_instanceNumber);
                // The instance count drops only on an explicit dispose, which matches the single
                // increment in the constructor.
                Interlocked.Decrement(ref _numInstances);
            }

            base.Dispose(disposing);
        }

		/// <summary>	Handles WndProc messages. </summary>
		/// <remarks>	Handles mouse activation, edge hit testing and closing from the taskbar. </remarks>
		/// <param name="m">	The Message to process. </param>
		protected override void WndProc(ref Message m)
		{
			try
			{
				switch ((uint)m.Msg)
				{
					case Macros.WM_MOUSEACTIVATE:
						this.OnMouseActivate();
						break;
					case Macros.WM_NCHITTEST:
						if (this.OnWmNcHitTest(ref m))
							return; // Ignore this message
						break;
					case Macros.WM_SYSCOMMAND:
						if (m.WParam.ToInt32() == Macros.SC_CLOSE)
						{
							// A close with LParam 0 reaches here as a taskbar close. The study
							// form is exited first, and the flag stops this branch from running
							// again.
							if (m.LParam.ToInt32() == 0 && !CommandProcessor.PerformingTaskbarClose)
							{
								// SC_CLOSE got called from indirectly via taskbar, close studyform prior to pacsmainform
								// to avoid closing with studyforms opened (throwing exception)
								CommandProcessor.PerformingTaskbarClose = true;

								CommandProcessor.StudyForm_Exit(true);
							}
						}
						break;
				}

				base.WndProc(ref m);
			}
			catch (Exception bad)
			{
				// Exceptions from message handling are reported and logged but not rethrown, so
				// this window procedure never throws.
				bad.CreateMeltavexExceptionReport(m);
				Logging.LogExceptionReport("LightBox.Private.WndProc", bad, "");
			}
		}

		/// <summary>	Procedure command key. </summary>
		/// <param name="msg">	[in,out] The const Message& to process. </param>
		/// <param name="keyData">	Information describing the key. </param>
		/// <returns>	true if it succeeds, false if it fails. </returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
            // While anyone listens and processing is not suppressed, every command key is
            // forwarded and consumed, so none reach the focused control.
            if (this.CmdKeyDown != null && this._suprressCmdKeyProcessing == false)
            {
                this.CmdKeyDown(this, new KeyEventArgs(keyData));
                return true;
            }
			return false;
		}
        
		private void SetFocusToActiveImageBox()
		{
			if (ActiveImageBox != null)
				ActiveImageBox.Focus();
		}

		/// <summary>	Update the tab control with active or inactive colors depending on the parent form
		/// 			Activated / Desctivated events
		/// 
		/// 			Popups are not deactivate events
		/// 			</summary>
		/// <param name="active">	true if active. </param>
		private void UpdateRenderers(bool active)
		{
			if (_mainToolStrip != null)
				_mainToolStrip.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors(active));
			if (_panelList != null)
			{
				foreach (var ctrl in _panelList)
				{
					ctrl.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors(active));
				}
			}
		}

		/// <summary>	Series Split Vertical - </summary>
		/// <remarks>	! Now adds a vertical split (side by side). </remarks>
		private void SeriesVerticalSplit()
		{
			if (StudyPresenterAdapter != null)
				StudyPresenterAdapter.AddSeriesVerticalSplit();
		}
		
		/// <summary>	Series Split Horizontal - </summary>
		/// <remarks>	! Now adds a horizontal split. </remarks>
		private void SeriesHorizontalSplit()
		{
			if (StudyPresenterAdapter != null)
				StudyPresenterAdapter.AddSeriesHorizontalSplit();
		}

		/// <summary>	Refreshs the tab control, hanging protocol name, floating series props, window text,
		/// 			and number of series loaded.
		/// 			</summary>
		/// <remarks>	Use this to avoid annoyance of having to call each individually each time
		/// 			the studies gets modified.
		/// 			</remarks>
		private void RefreshStudyInfo()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(this.RefreshStudyInfo));
				return;
			}

			this.RefreshStudyTitle();
			
			// A presenter left with no study clears the floating key-images form and the current
			// image-box selection.
			if (this.StudyPresenterAdapter != null && this.StudyPresenterAdapter.Study == null && this._keyImagesSeriesForm != null)
			{
			    this._keyImagesSeriesForm.DataContext.Document = null;

			    if (this._activeImageBoxControl != null)
			    {
			        this.DeinitializeSelectedImageBoxControl(this._activeImageBoxControl);
			    }
			}
		}

		public void DropData(System.Windows.Forms.IDataObject data)
		{
		}

		/// <summary>	Closes the study related dialogs. </summary>
		private void CloseStudyRelatedDialogs()
		{
			if (_studyDocumentsForm != null)
			{
				_studyDocumentsForm.Close();
				_studyDocumentsForm = null;
			}

			if (_studyReportForm != null)
			{
				_studyReportForm.Close();
				_studyReportForm = null;
			}

			if (_measurementsForm != null)
			{
				_measurementsForm.Close();
			}

			if (_risInfoForm != null)
			{
			    _risInfoForm.FadeOnClose = false;
				_risInfoForm.Close();
			}

            if (_keyImagesSeriesForm != null)
			{
                App.Instance.MainForm.ToolManager.UnregisterControlForKeyboardInput(this._keyImagesSeriesForm);
				this._keyImagesSeriesForm.CloseForm(true);
			}

			EndSpineLabeling();
		    EndCalciumScoring();
		}

		/// <summary>	Scale menu images. </summary>
		private void ScaleMenuImages()
		{
            new ToolStripMenuItem();
        }

		/// <summary>	Initializes the panels. </summary>
		private void InitializePanels()
		{
			_panelList[TOP_PANEL].Dock = DockStyle.Fill;
			_panelList[TOP_PANEL].Tag = TOP_PANEL;
			_panelList[BOTTOM_PANEL].Dock = DockStyle.Bottom;
			_panelList[BOTTOM_PANEL].Tag = BOTTOM_PANEL;
			_panelList[LEFT_PANEL].Dock = DockStyle.Left;
			_panelList[LEFT_PANEL].Tag = LEFT_PANEL;
			_panelList[RIGHT_PANEL].Dock = DockStyle.Right;
			_panelList[RIGHT_PANEL].Tag = RIGHT_PANEL;
		}

		/// <summary>	Updates the view state menu described by viewMode. </summary>
		/// <param name="viewMode">	The view mode. </param>
		private void UpdateViewStateMenu(SeriesViewMode viewMode)
		{
			if(App.Instance.IsCdMode)
			{
			}
			else
			{
				// The previous view-state item is unchecked before the new one is checked, so only
				// one view mode stays checked.
				SetLightBoxMenuItemCheckState(false, _viewStateMenuItemName);
				_viewStateMenuItemName = string.Format(Strings.R_LightBox0015, viewMode.ToString());
				SetLightBoxMenuItemCheckState(true, _viewStateMenuItemName);
			}
		}

		/// <summary>	Setup toolbars. </summary>
		private void SetupToolbars()
		{
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetDisabledItemsList(App.Instance.DisabledCommands);
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.LoadMainMenu("StudyForm");
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateShortcuts(App.Instance.Preferences.Keyboard.GetStudyFormItemToKeyDictionary());
			// Removing the handler before adding it keeps it subscribed once, however often the
			// toolbars are rebuilt.
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.MenuChanged -= this.OnMenuChange;
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.MenuChanged += this.OnMenuChange;
			// Setting ToolBarsChanged makes the following ChangeMenu rebuild the main menu item
			// rather than only update it.
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolBarsChanged = true;
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ChangeMenu(this);
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateColorMenu();

			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(App.Instance.Preferences.General.AutoSync, "StudyForm_AutoSync");
			// The key-images check starts cleared here. OnLoad sets it from the real floating
			// state afterwards.
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(false, "StudyForm_KeyImages");
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolEnable(false, "StudyForm_TabarFilter");
			App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(App.Instance.Preferences.General.ZoomMapEnabled, "StudyForm_ZoomMap");

			// The orbital menu is a WPF window: where WPF is not installed (Mono) its item type,
			// which holds a WPF image, cannot load and there is no menu to feed (as in MainForm).
			try { LoadOrbitalMenuMasterList(); }
			catch (TypeInitializationException) { }
		}

		/// <summary>	Load orbital menu master list. </summary>
		private void LoadOrbitalMenuMasterList()
		{
			var studyFormMenu = App.Instance.Preferences.Tool.StudyForm_CustomToolBar;
			var mainMenu = studyFormMenu.MainMenu;
			var disabledCommands = App.Instance.DisabledCommands;

			var globalToolbarOrbitalModel = mainMenu.ChildNodes.Select(customToolbarItem =>
					new OrbitalMenuCommandItem
					{
						CommandIdentifier = customToolbarItem.Name,
						GestureText = customToolbarItem.ShortcutKey == 0 ? string.Empty : customToolbarItem.ShortcutKeyDisplayString,
						DisplayText = !string.IsNullOrEmpty(customToolbarItem.FriendlyText) ? customToolbarItem.FriendlyText.Replace('&', '_') : null,
						ChildrenCommands = customToolbarItem.ConvertChildNodesToOrbitalMenu(studyFormMenu, disabledCommands),
						IsChecked = customToolbarItem.CheckedState
					}).ToList();

			OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.ViewerMenuItemsLoaded, globalToolbarOrbitalModel);
			OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.OnLoadDisabledCommands, disabledCommands);
		}

		/// <summary>	Updates the key image icons for display set images. </summary>
		private void UpdateKeyImageIconForDisplaySetImages()
		{
		    if (this._currentStudyTab != null)
		    {
		        DisplaySetDocumentViewModel keyImagesSeries = null;
		        
		        try
		        {
		            // SingleOrDefault throws InvalidOperationException when a study holds more
		            // than one key-images series. That case is logged, and the first such series
		            // is used instead.
		            keyImagesSeries = _currentStudyTab.Study.Series.SingleOrDefault(o => o.DocumentData.IsKeyImages);
		        }
		        catch (InvalidOperationException errKeyImgeSeries)
		        {
		            var dataSource = this._currentStudyTab.Study.Model.DocumentData.Datasource;
		            var document = this._currentStudyTab.Study;
		            if (dataSource != null && document != null && document.Model != null && document.Model.DocumentData != null)
		            {
			            dataSource.Logging.Warning("Study contains multiple key-image series.", errKeyImgeSeries, ErrorSeverity.Information,
							new StudyContext()
							{
								PatientGroup = document.Model.DocumentData.Patient == null ? string.Empty : document.Model.DocumentData.Patient.PatientGroup,
								PatientID = document.Model.DocumentData.Patient == null ? string.Empty : document.Model.DocumentData.Patient.ID,
								PatientFirstName = document.Model.DocumentData.Patient == null ? string.Empty : document.Model.DocumentData.Patient.FirstName,
								PatientLastName = document.Model.DocumentData.Patient == null ? string.Empty : document.Model.DocumentData.Patient.LastName,
								Accession = document.Model.DocumentData.AccessionNumber,
								StudyDate = document.Model.DocumentData.StudyDate,
								Modality = document.Model.DocumentData.Modality
							});
		            }
		            keyImagesSeries = _currentStudyTab.Study.Series.FirstOrDefault(o => o.DocumentData.IsKeyImages);
		        }

		        if (keyImagesSeries != null)
		        {
		            List<ImageDocumentViewModel> originalKeyImagesSeries = new List<ImageDocumentViewModel>();
		            // This enumerates a snapshot (ToList), so display sets added or removed while
		            // messages are pumped above do not break the enumeration.
		            foreach (DisplaySetDocumentViewModel displaySet in _currentStudyTab.StudyPresenterAdapter.DisplaySetDocumentViewModels.ToList())
		            {
		                try
		                {
		                    bool lockTaken = false;
		                    while (!lockTaken)
		                    {
		                        // The lock is only tried, never waited on. While another thread
		                        // holds the display set's file list, queued UI messages are pumped
		                        // and the attempt is repeated, so this thread never blocks
		                        // outright. Exceptions thrown while pumping are ignored so the
		                        // retry loop keeps going.
		                        if (Monitor.TryEnter(displaySet.DicomFiles))
		                        {
		                            lockTaken = true;
		                        }
		                        else
		                        {
		                            // Retry to get display set images after processing ui events
		                            try
		                            {
		                                Application.DoEvents();
		                            }
		                            catch
		                            {
		                            }
		                        }
		                    }

		                    foreach (ImageDocumentViewModel dicomFile in displaySet.DicomFiles)
		                    {
		                        // Every image is reset first and then marked again, so an image
		                        // that stopped being a key-image source loses its flag.
		                        dicomFile.IsKeyImagesOriginal = false;

		                        if (this.IsDicomFileKeyImageSource(dicomFile))
		                        {
		                            originalKeyImagesSeries.Add(dicomFile);
		                        }
		                    }
		                }
		                finally
		                {
		                    // This runs only after the loop above has taken the lock. The lock is
		                    // released even if marking an image throws.
		                    Monitor.Exit(displaySet.DicomFiles);
		                }
		            }

		            // The originals are flagged only after every display set has been scanned and
		            // unlocked. The form is then repainted once so the key-image icons update.
		            foreach (ImageDocumentViewModel originalImage in originalKeyImagesSeries)
		            {
		                originalImage.IsKeyImagesOriginal = true;
		            }
		            Refresh();
		        }
		    }
		}

		/// <summary>	Query if 'df' is dicom file key image source. </summary>
		/// <param name="df">	The <see cref="DicomFileDocument"/> to process.</param>
		/// <returns>
		/// true if dicom file key image source, false if not.
		/// </returns>
		private bool IsDicomFileKeyImageSource(DicomFileDocument df)
		{
			bool isKeyImage = false;
			if (_currentStudyTab != null)
			{
				List<DicomFileDocument> keyImagesSeriesDocuments = new List<DicomFileDocument>();

				try
				{
					foreach (DisplaySetDocumentViewModel displaySetDocument in _currentStudyTab.Study.Series.Where(o => o.DocumentData.IsKeyImages))
					{
						keyImagesSeriesDocuments.AddRange(displaySetDocument.DicomFiles);
					}
				}
				catch (InvalidOperationException errKeyImgeSeries)
				{
				    StudyPatientModel modelInfo = _currentStudyTab.Study.Model.DocumentData.ToPatientStudyInfo().ToStudyPatientModel();
				    modelInfo.Datasource = _currentStudyTab.Study.Model.DocumentData.Datasource;
                    modelInfo.Datasource.Logging.Warning("Exception getting key image series.", errKeyImgeSeries, ErrorSeverity.Warning, modelInfo.GetLoggingContext());
				}

				var sopCommonModelModule = df.GetIOD<NRSOPCommonModuleIOD>();
				foreach (DicomFileDocument keyImagesSeriesDocument in keyImagesSeriesDocuments)
				{
					var candidateSopCommonModelModule = keyImagesSeriesDocument.GetIOD<NRSOPCommonModuleIOD>();
					// A file counts as a key-image source when some key-images series holds a copy
					// whose stored original SOP Instance UID equals this file's SOP Instance UID.
					// If either file lacks the SOP common module, it is not a match.
					if (sopCommonModelModule != null && candidateSopCommonModelModule != null && candidateSopCommonModelModule.MeltavexKeyImageOriginalSOPInstanceUID == sopCommonModelModule.SOPInstanceUID)
					{
						isKeyImage = true;
						break;
					}
				}

				keyImagesSeriesDocuments.Clear();
				keyImagesSeriesDocuments = null;
			}

			return isKeyImage;
		}

		/// <summary>	Gets the modify authorization for the study. </summary>
		/// <returns>	The modify authorization for the study. </returns>
		private bool GetStudyModifyAuthorization()
		{
			// Only a study locked by another user is refused, and the user is told who holds the
			// lock. A study locked by the current user may still be changed.
			if (this.ActiveStudy.Model.DocumentData.StudyStatus == StudyStatus.LockedForEdit && this.ActiveStudy.Model.DocumentData.CurrentUser.ID != this.ActiveStudy.Model.DocumentData.Datasource.UserID)
			{
				MessageBox.Show(this, Strings.StudyForm0004 + this.ActiveStudy.Model.DocumentData.CurrentUser.ToFirstNameLastNameString() + ".", Strings.StudyForm0003);
				return false;
			}
			return true;
		}

		#region Component Designer generated code
		/// <summary>	 Required method for Designer support - do not modify the contents of this
		/// 			 method with the code editor.
		/// 			 </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightBox));
			this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._mainToolStrip = new CustomToolStrip();
			this._spQuickAccessControl = new StudyPresenterQuickAccessControl();
			this._studyBrowserBtn = new System.Windows.Forms.ToolStripButton();
			this._minimizeBtn = new System.Windows.Forms.ToolStripButton();
			this._exitBtn = new System.Windows.Forms.ToolStripButton();
			this._hpComboToolTip = new System.Windows.Forms.ToolTip(this.components);
			this._addVerticalSplitMI = new System.Windows.Forms.MenuItem();
			this._addSplitMenu = new System.Windows.Forms.ContextMenu();
			this._panel1 = new System.Windows.Forms.Panel();
			this._tableLayoutPanel1.SuspendLayout();
			this._mainToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _tableLayoutPanel1
			// 
			resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
			this._tableLayoutPanel1.Controls.Add(this._mainToolStrip, 1, 0);
			this._tableLayoutPanel1.ForeColor = System.Drawing.Color.Black;
			this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
			// 
			// _mainToolStrip
			// 
			resources.ApplyResources(this._mainToolStrip, "_mainToolStrip");
			this._mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._spQuickAccessControl,
            this._studyBrowserBtn,
            this._minimizeBtn,
            this._exitBtn});
			this._mainToolStrip.ToolStripMouseActivate += new System.EventHandler(this.OnToolStripMouseActivate);
			this._mainToolStrip.Name = "_mainToolStrip";
			// 
			// _spQuickAccessControl
			//
			this._spQuickAccessControl.BackColor = SystemColors.Window;
			this._spQuickAccessControl.DropDownStyle = ComboBoxStyle.DropDownList;
			this._spQuickAccessControl.Name = "_hpTitleCombo";
			// 
			// _studyBrowserBtn
			// 
			this._studyBrowserBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._studyBrowserBtn, "_studyBrowserBtn");
			this._studyBrowserBtn.Name = "_studyBrowserBtn";
			this._studyBrowserBtn.Tag = "StudyForm_ShowStudyBrowser";
			this._studyBrowserBtn.Click += new System.EventHandler(this.OnToolStripItemClick);
			// 
			// _minimizeBtn
			// 
			this._minimizeBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._minimizeBtn, "_minimizeBtn");
			this._minimizeBtn.Name = "_minimizeBtn";
			this._minimizeBtn.Tag = "StudyForm_Minimize";
			this._minimizeBtn.Click += new System.EventHandler(this.OnToolStripItemClick);
			// 
			// _exitBtn
			// 
			this._exitBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._exitBtn, "_exitBtn");
			this._exitBtn.Name = "_exitBtn";
			this._exitBtn.Tag = "StudyForm_Exit";
			this._exitBtn.Click += new System.EventHandler(this.OnToolStripItemClick);
			// 
			// _addVerticalSplitMI
			// 
			this._addVerticalSplitMI.Index = 0;
			resources.ApplyResources(this._addVerticalSplitMI, "_addVerticalSplitMI");
			this._addVerticalSplitMI.Click += new System.EventHandler(this.OnAddVerticalSplitClicked);
			// 
			// _addSplitMenu
			// 
			this._addSplitMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._addVerticalSplitMI});
			// 
			// _panel1
			// 
			resources.ApplyResources(this._panel1, "_panel1");
			this._panel1.Name = "_panel1";
			// 
			// LightBox
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this._panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StudyForm";
			this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			this.ResizeBegin += new System.EventHandler(this.OnResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.OnResizeEnd);
			this._tableLayoutPanel1.ResumeLayout(false);
			this._tableLayoutPanel1.PerformLayout();
			this._mainToolStrip.ResumeLayout(false);
			this._mainToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
