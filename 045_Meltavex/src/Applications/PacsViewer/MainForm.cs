/*
 * Serves as the viewer's main window: it hosts the study browser panel, tool strip menus and
 * status bar, and owns the DICOM viewer that opens, shows and closes studies. InitializeInstance
 * creates the viewer, hooks its study lifecycle events and the preference events, builds the UI
 * and loads preferences; OnLoad then starts the providers and the default light box. The open
 * paths (browser selection, command line, barcode filter, limited-use token, files and folders)
 * build OpenStudyInfo lists, pass them through SortStudies and hand them to the resolved
 * IStudyOpener. The viewer's opening, opened, closing and closed events then handle checkout,
 * auditing and cache cleanup, tracking in-progress studies in a static list guarded by a lock.
 * Exit and OnClosed run shutdown, and several public methods re-enter themselves on the UI thread
 * through Invoke before touching controls.
 */
#pragma warning disable CA2213
using Meltavex.Common.CrashLogger;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.OrbitalMenu.Messages.MessageDataTypes;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.PacsViewer.StudyBrowser.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.PopupWindows.StudyPicker;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerDicomImaging.Extensions;
using Meltavex.Pacs.WPFCommon;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Security.Interfaces;
using Meltavex.ViewerMessaging;
using Meltavex.Applications.PacsViewer.AdvancedImaging;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Dialogs;
using Meltavex.Libraries.Dicom;
using Meltavex.Dicom;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Utilities;

using System;
using System.IO;

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;

using Meltavex.Interfaces;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Applications.PacsViewer.AppCore.Features;
using Meltavex.Pacs.ViewerStatistics;

namespace Meltavex.Applications.PacsViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;

	internal partial class MainForm : HideOnMouseLeaveDialog, ISavePreferences, ICustomToolbarContainer
	{
		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the MainForm class.
		/// </summary>
		public MainForm()
		{
			// The load counter starts at zero. OpenCDModeStudy forwards a pending CD-mode study
			// only once the counter reaches 2, and the counter counts this form's own ready
			// message plus each SetFinishedLoading call.
			this._finishedLoading = 0;
			// The title starts as Strings.Error. InitializeUIElements later formats the license
			// name and the current Text into the final title through Strings.MainForm0001.
			this.Text = Strings.Error;
			// Registered in the constructor, so a ready message sent any time after construction
			// is caught, even before InitializeInstance runs.
			StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.OpenCDModeStudyReady, OnOpenCDModeStudyReady);
		}

		/// <summary>
		/// Stores the operation and tries to forward it at once. Example: if SetFinishedLoading
		/// already ran once, the counter goes from 1 to 2 here and the study is sent. If this
		/// message comes first, the counter is 1 and nothing is sent; the operation waits in
		/// _openCDStudyOperation until OpenCDModeStudy is called again.
		/// </summary>
		private void OnOpenCDModeStudyReady(object obj)
		{
			// Increase number of loaded components
			this._finishedLoading++;

			// A payload that is not a SelectedStudiesOperation leaves the field null, and
			// OpenCDModeStudy then sends nothing.
			this._openCDStudyOperation = obj as SelectedStudiesOperation;
			OpenCDModeStudy();
		}

		#endregion

		#region Private Fields

		private AutoCheckoutNotificationForm _autoCheckoutForm;
		private DicomViewer.DicomViewer _dicomViewer;
		private System.Drawing.Color _backgroundColor = System.Drawing.Color.Black;
		private IContainer _components;
		private ToolStripContainer _toolStripContainer1;
		private Panel _panelStudyBrowserWillGoHere;
		private StudyBrowserControl _studyBrowser;
		/// <summary>
		/// Set true only by OnClosed. Exit returns it, so Exit reports success only after the form
		/// has really gone through its Closed handling.
		/// </summary>
		private bool _closed;
		/// <summary>
		/// Stays false until OnLoad, so OnSizeChanged does not store sizes that are applied during
		/// construction and preference loading.
		/// </summary>
		private bool _allowSizeChanges;
		private bool _pauseAllCines = false;
		private ArrayList _orphanedStudies = new ArrayList();
		private StudyDocumentViewModel _currentStudy = null;
		private ToolManager _toolManager;
		private bool _portraitMonitors = false;
		private IViewerNotifier _clientSyncNotifier;
		private ViewerNotifierWrapper _viewerNotifierWrapper = new ViewerNotifierWrapper();
		private AnimatedIconControl _animatedIconControl;
		private StatusBar _statusBar;
		private System.Windows.Forms.Timer _timerPopup;
		private ImageList _animationImageList;
		/// <summary>
		/// Width reserved at the right end of the status bar. InitializeUIElements adds the
		/// animated icon's width plus a 2-pixel gap.
		/// </summary>
		private int _statusBarRightSpace;
		private bool _defaultMicSettingsLoaded = false;

		private bool _HPBackupEnabled = false;
		/// <summary>
		/// Status text shown whenever ShowStatus receives a null message.
		/// </summary>
		private static string DefaultStatus = Strings.R_MainForm0104;
		/// <summary>
		/// Remembers whether the form was maximized before it was minimized. OnClientSizeChanged
		/// updates it and ShowStudyBrowser uses it to restore the matching state.
		/// </summary>
		private bool _windowStateWasMaximized;
		private bool _useExactMatchingRelatedStudies;
		/// <summary>
		/// CD-mode open request waiting for OpenCDModeStudy. It is cleared once sent, so it is
		/// forwarded only once.
		/// </summary>
		private SelectedStudiesOperation _openCDStudyOperation;
		private int _finishedLoading;
		/// <summary>
		/// Holds the studies that are between their StudyOpening event and their StudyOpened or
		/// StudyClosed event. Being static, it is shared by every MainForm instance. Adds and
		/// removes take _Locker.
		/// </summary>
		private static List<StudyDocumentViewModel> _StudiesBeingOpened = new List<StudyDocumentViewModel>();

		private static object _Locker = new object();

		/// <summary>
		/// Position and size computed by CalculateNewStudyBrowserPosition and sent to the study
		/// browser by ShowStudyBrowser.
		/// </summary>
		private Point _location = new Point();
		private int _height = 0;
		private int _width = 0;

		/// <summary>
		/// Fixed culture for upper-casing the render provider name, so the result does not depend
		/// on the user's culture rules for letters such as i.
		/// </summary>
		private static readonly CultureInfo ForceEnUsCultureInfo = new CultureInfo("en-US", false);

		#endregion

		public DicomViewer.DicomViewer DicomViewer
		{
			get { return this._dicomViewer; }
		}

		/// <summary>
		/// Set when the form may really close: by Exit and when Windows ends the session or minimizes it.
		/// </summary>
		public bool AllowClose { get; set; }

		/// <summary>
		/// The viewable rectangle reported by the viewer's display monitors. MakeFormVisible and
		/// the edge tests measure against it.
		/// </summary>
		public Rectangle DisplayRegion
		{
			get { return this._dicomViewer.DisplayMonitors.MaximumViewableBounds; }
		}

		#region Public Methods
		/// <summary>
		/// Must run before the form is shown, because it creates the viewer and the ToolManager
		/// that OnLoad uses. It hooks the update and logging events, creates the viewer and its
		/// study events, and starts the client sync connection on a pool thread. It then adds the
		/// barcode and audio filters by permission, builds the UI and loads preferences. Last, it
		/// blocks until the sync connection attempt ends.
		/// </summary>
		public void InitializeInstance()
		{
			App.UpdateSplashScreenStatus(Strings.MainForm_InitializeInstance_Connecting_event_handlers);
			Meltavex.Utilities.UpdateWatcher.UpdateFound += OnViewerUpdateFound;
			// Pumps pending messages so the splash screen can repaint with the new status.
			Application.DoEvents();

			// The handlers are attached before LoadPreferences at the end of this method, so a
			// load there reaches them. OnGeneralPreferencesLoaded needs _dicomViewer and
			// OnToolPreferencesLoaded needs the tool strip container, and both are created earlier
			// in this method.
			App.Instance.Preferences.GeneralPreferencesLoadedEvent += this.OnGeneralPreferencesLoaded;
			App.Instance.Preferences.ToolPreferencesLoadedEvent += this.OnToolPreferencesLoaded;
			App.Instance.Preferences.OrbitalMenuPerferenceLoadedEvent += OnOrbitalMenuPreferencesLoaded;
			PacsApplication.LogRequest += OnModelLogRequest;

			Meltavex.Common.DicomData.Uid.EnforceDigitDot = false;
			Meltavex.Common.DicomData.Uid.EnforceUIDLength = false;

			// Add in the code to construct the Dicom Viewer
			_dicomViewer = new DicomViewer.DicomViewer((uint)App.Instance.AppSettings.DisplayCountOverride);
			// Subscriptions to the viewer's study lifecycle. OnClosed removes all four after the
			// form closes.
			_dicomViewer.StudyClosing += this.OnStudyClosing;
			_dicomViewer.StudyClosed += this.OnStudyClosed;
			_dicomViewer.StudyOpened += this.OnStudyOpened;
			_dicomViewer.StudyOpening += this.OnStudyOpening;

			InitThirdPartyIntegrations();
			_useExactMatchingRelatedStudies = App.Instance.AppSettings.UseExactMatchingForRelatedStudies;
			StudyDocument.AllowSeriesLevelDICOMQuery = App.Instance.AppSettings.AllowSeriesLevelDICOMQuery;

			DicomFileDocument.CacheLoadedDicomFiles = App.Instance.CacheImages;
			// Delegate BeginInvoke runs ConnectToClientSyncService on a thread-pool thread while
			// the UI is built here on the calling thread. The WaitOne at the end joins it.
			IAsyncResult async = new MethodInvoker(ConnectToClientSyncService).BeginInvoke(null, null);

			// Message filters are added only for permissions the current user holds, so a user
			// without barcode scanning rights gets no barcode filter at all.
			if (App.Instance.IsAuthorized(NovaPacsPermission.Barcode_Scanning))
				Application.AddMessageFilter(new BarcodeFilter());

			if (App.Instance.IsAuthorized(NovaPacsPermission.Microphone_Recording))
				Application.AddMessageFilter(new AudioMessageFilter());

			// Creates the designer controls, study browser, menu container, ToolManager and
			// auto-checkout form. It must run before LoadPreferences because the preference
			// handlers use those controls.
			InitializeUIElements();
			App.Instance.LoadPreferences();
			// Blocks until the sync connection attempt finishes. When this method returns,
			// ClientSyncNotifier is either a proxy or null.
			async.AsyncWaitHandle.WaitOne();
		}

		private void InitThirdPartyIntegrations()
		{
			// Tells third-party integrations through the mediator that the main form is ready. It
			// runs after the viewer is created and before the UI is built.
			ThirdPartyMediator.Instance.NotifyColleagues(ThirdParyMediatorMessages.OnMainFormReady, null);
		}

		/// <summary>
		/// Routes log requests from PacsApplication into the logging library. It uses the default
		/// logger unless UserState is a DatasourceLoggingContext. In that case the context is
		/// passed along, and when the context names a datasource, that datasource's logger is used.
		/// </summary>
		private void OnModelLogRequest(object sender, LogRequestEventArgs e)
		{
			Instrumentation.Logging log = Instrumentation.Logging.Default;
			Instrumentation.Logging.Context context = null;

			if (null != e.UserState)
			{
				PACS.Data.DatasourceLoggingContext dlc = e.UserState as PACS.Data.DatasourceLoggingContext;
				if (null != dlc)
				{
					if (null != dlc.Datasource)
						log = dlc.Datasource.Logging;
					context = dlc.Context;
				}
			}

			// Debug collapses into Verbose and Info into Notify, and only Warning and Error pass
			// the exception on. A level outside these five throws ApplicationException back into
			// the code that raised the log request.
			switch (e.LogLevel)
			{
				case LogLevel.Verbose:
				case LogLevel.Debug:        // intentionally maps to verbose
					log.Verbose(e.Message, (string)null, context);
					break;
				case LogLevel.Info:         // intentionally maps to notification
					log.Notify(e.Message, (string)null, context);
					break;
				case LogLevel.Warning:
					log.Warning(e.Message, e.Exception, Instrumentation.ErrorSeverity.Warning, context);
					break;
				case LogLevel.Error:
					log.Error(e.Message, Instrumentation.ErrorSeverity.Error, e.Exception, context);
					break;
				default:
					throw new ApplicationException(string.Format("Unknown or unsupported severity: {0}", e.LogLevel.ToString()));
			}
		}

		/// <summary>
		/// Shows the monitor chooser on a copy of the current monitor set, so cancelling leaves the
		/// viewer untouched. On OK the copy becomes the viewer's set, and the choice is stored
		/// twice: as an index array in the general preferences and as a comma string in the app
		/// settings.
		/// </summary>
		public void SelectMonitors()
		{
			SelectMonitorsDialog dialog = new SelectMonitorsDialog();
			dialog.Monitors = this._dicomViewer.DisplayMonitors.Clone();
			dialog.NewStudiesOnLeft = App.Instance.Preferences.General.NewStudiesOnLeft;

			// move dialog box near cursor, after it's moved it will be snapped back into place
			dialog.Location = Cursor.Position;

			if (dialog.ShowDialog(App.Instance.BrowserParentWindow) == DialogResult.OK)
			{
				bool anyMonitorsEnabled = false;

				this._dicomViewer.DisplayMonitors = dialog.Monitors;
				App.Instance.Preferences.General.NewStudiesOnLeft = dialog.NewStudiesOnLeft;

				// Example: with three monitors where 0 and 2 are enabled, enabledMonitors becomes
				// [0, 2] and the joined string becomes "view,,view". ConfigureDisplayMonitors
				// reads this string back by position.
				int[] enabledMonitors = new int[dialog.Monitors.EnabledCount];
				string[] wpfConfigviewedMonitors = new string[_dicomViewer.DisplayMonitors.Count];

				for (int i = 0, j = 0; i < this._dicomViewer.DisplayMonitors.Count; i++)
				{
					if (this._dicomViewer.DisplayMonitors[i].Enabled)
					{
						enabledMonitors[j++] = i;
						wpfConfigviewedMonitors[i] = "view";
						anyMonitorsEnabled = true;
					}
				}

				App.Instance.Preferences.General.Monitors = enabledMonitors;
				// When no monitor is enabled the setting is stored empty, so
				// ConfigureDisplayMonitors falls back to the index list in the general
				// preferences.
				App.Instance.AppSettings.LocalConfiguredMonitors = anyMonitorsEnabled ? String.Join(",", wpfConfigviewedMonitors) : String.Empty;
			}
		}

		/// <summary>
		/// Opens every selected item as a new study through IStudyOpener. The passed study becomes
		/// CurrentStudy only when three things hold: comparing is permitted, there is at least one
		/// item, and no comparison is already running, that is, CurrentStudy was null.
		/// </summary>
		public void LoadStudy(PatientStudyItem[] selectedItems, StudyDocumentViewModel study)
		{
			if (App.Instance.IsAuthorized(NovaPacsPermission.Comparing_Studies) && selectedItems.Length != 0 && !ComparingStudies)
			{
				CurrentStudy = study;
			}
			// Each item gets its own view model with no series list, and SortStudies keeps the
			// first item first.
			var studies = new List<OpenStudyInfo>(Array.ConvertAll(selectedItems,
					selectedItem => new OpenStudyInfo(new StudyDocumentViewModel(selectedItem, true), null)));
			App.Instance.ServiceProvider.Resolve<IStudyOpener>().Open(SortStudies(studies), false);
		}
		 
		/// <summary>
		/// Rebuilds which monitors are enabled from settings. It first disables all, then enables
		/// the positions marked "view" in the comma setting. If none matched, it falls back to the
		/// preference index list. If monitors exist but none ends up enabled, the primary display
		/// is enabled.
		/// </summary>
		private void ConfigureDisplayMonitors()
		{
			this._dicomViewer.DisplayMonitors.EnableAll(false);

			bool anyWpfViewerMonitorsEnabled = false;

			if(!string.IsNullOrEmpty(App.Instance.AppSettings.LocalConfiguredMonitors))
			{
				// Example: "view,,view" on a two-monitor system enables monitor 0 only. Entries
				// beyond the monitor count are ignored, and any text other than "view" leaves that
				// monitor off.
				string[] monitors = App.Instance.AppSettings.LocalConfiguredMonitors.Split(",".ToCharArray());
				for (int i = 0; i < _dicomViewer.DisplayMonitors.Count; ++i)
				{
					if (i < monitors.Count<string>())
					{
						string monitor = monitors[i];
						if (!String.IsNullOrEmpty(monitor) && monitor == "view")
						{
							_dicomViewer.DisplayMonitors[i].Enabled = true;
							anyWpfViewerMonitorsEnabled = true;
						}
					}
				}
			}

			if (!anyWpfViewerMonitorsEnabled)
			{
				// Indices at or beyond the current monitor count are skipped, so a list saved on a
				// machine with more monitors does not throw.
				int[] displayMonitors = App.Instance.Preferences.General.Monitors;
				foreach (int displayMonitorIndex in displayMonitors)
				{
					if (displayMonitorIndex < this._dicomViewer.DisplayMonitors.Count)
					{
						this._dicomViewer.DisplayMonitors[displayMonitorIndex].Enabled = true;
					}
				}
			}

			if (this._dicomViewer.DisplayMonitors.Count > 0 && this._dicomViewer.DisplayMonitors.EnabledCount == 0)
			{
				this._dicomViewer.DisplayMonitors.PrimaryDisplay.Enabled = true;
			}

			App.Instance.Preferences.General.NewStudiesOnLeft = App.Instance.Preferences.General.NewStudiesOnLeft;
		}

		/// <summary>
		/// ToolManager comes from InitializeInstance, so that method must have run first. Providers
		/// are initialized before the default light box is created. base.OnLoad runs last, so Load
		/// event handlers see the finished setup.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			this._toolManager.EnforceFeatureSet();
			this.BringToFront();
			this.CheckHeight();

			// In CD mode the study browser instructions are shown when the form loads.
			if (App.Instance.IsCdMode)
				CommandProcessor.StudyBrowser_Instructions();

			// From here on, OnSizeChanged stores Normal-state sizes in the preferences.
			this._allowSizeChanges = true;

			// Add the default Light box
			InitializeProviders();
			_dicomViewer.CreateDefaultLightBox();
			_dicomViewer.ActiveWorkspace.Visible = true;

			// Datasource permission changes rebuild the study browser menus through
			// OnPermissionsChanged.
			App.Instance.DataSources.PermissionsChanged += this.OnPermissionsChanged;

			base.OnLoad(e);
		}

		/// <summary>
		/// May be raised off the UI thread. In that case the menu rebuild is queued with
		/// BeginInvoke, which returns at once, instead of running on the raising thread.
		/// </summary>
		private void OnPermissionsChanged()
		{
			MethodInvoker changeMenu = (MethodInvoker) (() =>
			{
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.SetDisabledItemsList(App.Instance.DisabledCommands);
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ChangeMenu(this);
			});

			if (this.InvokeRequired)
				this.BeginInvoke(changeMenu);
			else
				changeMenu();
		}

		/// <summary>
		/// Asks the status controller to mark the study reviewed. If the controller reports that
		/// the close should be ignored, the close is cancelled. The teaching-file step runs
		/// whenever the study's teaching set holds images, whether or not the close was cancelled.
		/// </summary>
		private void OnStudyClosing(object sender, CancelEventArgs<StudyDocumentViewModel> args)
		{
			var studyDoc = args.TargetObject;
			bool ignoreClose;
            

			App.Instance.ServiceProvider.Resolve<IStudyStatusController>().MarkStudyReviewedOnStudyClose(out ignoreClose, studyDoc);
			if (ignoreClose)
				args.Cancel = true;
			if (studyDoc.TeachingStudy.ImageCount > 0)
				CommandProcessor.StudyForm_TeachingFile(false, null, studyDoc, true);

		}

		/// <summary>
		/// Centers the auto-checkout notification in the viewable bounds. Example: bounds X 1920,
		/// width 3840 and a 400-pixel form give X = 1920 − 200 + 1920 = 3640. The form's center
		/// then lands at 3840, the middle of the bounds. Y is computed the same way.
		/// </summary>
		public void ShowNotificationOfStatusChange()
		{

			var monitorBounds = this.DicomViewer.DisplayMonitors.MaximumViewableBounds;
			this._autoCheckoutForm.Location = new Point(monitorBounds.Width / 2 - this._autoCheckoutForm.Width / 2 + monitorBounds.X, monitorBounds.Height / 2 - this._autoCheckoutForm.Height / 2 + monitorBounds.Y);
			this._autoCheckoutForm.ShowNotification(false);
		}

		/// <summary>
		/// Clears per-study state after the viewer closes a study: its in-progress entry,
		/// CurrentStudy if it is the same object, the study's window-level cache and the histogram
		/// cache of each series.
		/// </summary>
		private void OnStudyClosed(object sender, EventArgs e)
		{
			var studyDoc = sender as StudyDocumentViewModel;
			if (_StudiesBeingOpened.Contains(studyDoc))
			{
				lock (_Locker)
				{
					_StudiesBeingOpened.Remove(studyDoc);
				}
			}
			if (object.ReferenceEquals(this.CurrentStudy, studyDoc))
			{
				this.CurrentStudy = null;
			}

			// With at most one study left in the viewer's list, the global hide-all-annotations
			// flag is reset and the matching browser tool button is unchecked. The next study
			// therefore opens with annotations visible.
			if (this.DicomViewer.Studies.Count <= 1)
			{
				DicomImageView.HideAllAnnotationsInAllViews = false;
				App.Instance.MainForm.ToolManager.SetBrowserToolCheckState(DicomImageView.HideAllAnnotationsInAllViews, "StudyForm_HideAll");
			}

			App.Instance.ServiceProvider.Resolve<Meltavex.Applications.PacsViewer.Interfaces.IMemoryManagementService>().TraceMemoryStatus();

			Meltavex.Pacs.ViewerDicomImaging.WindowLevelCacheUtil.Instance.RemoveStudyWindowLevelCache(studyDoc.Model.InstanceUID);

			var seriesList = studyDoc.Series;
			if (seriesList != null)
			{
				foreach (var series in seriesList)
				{
					Meltavex.Pacs.ViewerDicomImaging.WindowLevelCacheUtil.Instance.RemoveHistogramCache(series.InstanceUID);
				}
			}
			
			
		}


		/// <summary>
		/// Guards each opening study. A study already in the in-progress list is let through
		/// without further checks. Otherwise it is added to the list, then cancelled and removed if
		/// its source reports it locked for edit, and it may be checked out first.
		/// </summary>
		private void OnStudyOpening(object sender, CancelEventArgs<StudyDocumentViewModel> args)
		{
			var studyDoc = args.TargetObject;
			// Cancel starts false, so only the explicit branches below can block the open.
			args.Cancel = false;

			#region MultiThreadSupport

			if (_StudiesBeingOpened.Contains(studyDoc))
				return;

			lock (_Locker)
				_StudiesBeingOpened.Add(studyDoc);
			#endregion

			// The current status is read from the archive only for sources of the checked type. A
			// study locked for edit is refused with a warning and dropped from the in-progress
			// list.
			if (studyDoc.Model.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs &&
							studyDoc.Model.DocumentData.Datasource.PatientData.ReadStudyStatus(studyDoc.Model.DocumentData.StudyInstanceUID) == StudyStatus.LockedForEdit)
			{
				App.Instance.ShowMessage(string.Format(Strings.UnableToOpen_StudyLocked, studyDoc.Name), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				args.Cancel = true;
				#region MultiThreadSupport

				lock (_Locker)
					_StudiesBeingOpened.Remove(studyDoc);
				#endregion
				return;
			}

			// The previous status is kept on the view model before any automatic checkout changes
			// it.
			studyDoc.PreviousStudyStatus = studyDoc.Model.DocumentData.StudyStatus;
			// Auto checkout runs only when the study is not already checked out, the preference is
			// on and the source is of the checked type.
			if (studyDoc.Model.DocumentData.StudyStatus != StudyStatus.Checked_Out &&
					App.Instance.Preferences.General.AutoCheckoutOnOpen &&
					studyDoc.Model.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs)
			{
				try
				{
					// ChangeStudyStatus reports failure by returning an exception. The user is
					// then asked whether to open anyway; No cancels the open and removes the study
					// from the in-progress list.
					var ex = App.Instance.ServiceProvider.Resolve<IStudyStatusController>().ChangeStudyStatus(
							studyDoc, StudyStatusTransition.Checkout, false);
					if (ex != null && System.Windows.Forms.DialogResult.No == App.Instance.ShowMessage(string.Format(Strings.R_MainForm0145,
							Strings.MainForm0047, Environment.NewLine, studyDoc.Name, Environment.NewLine, Instrumentation.Logging.ExceptionMessages(ex), Environment.NewLine, Strings.R_MainForm0146),
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						#region MultiThreadSupport
						lock (_Locker)
							_StudiesBeingOpened.Remove(studyDoc);
						#endregion
						args.Cancel = true;
					}
				}
				catch (Exception ex)
				{
					// An exception thrown during checkout is shown but does not cancel the open.
					// The open continues, and the study stays in the in-progress list until
					// StudyOpened or StudyClosed removes it.
					App.Instance.ShowError(studyDoc.Model.DocumentData.Datasource, Strings.MainForm0047, studyDoc != null ? studyDoc.Model.GetContext() : null, ex);
				}
			}
			return;
		}

		/// <summary>
		/// Runs follow-up work only for studies that passed through OnStudyOpening; anything not in
		/// the in-progress list returns at once. The work can show patient history, bring the
		/// workspace forward and write an audit entry with the study's patient, accession, date and
		/// modality.
		/// </summary>
		private void OnStudyOpened(object sender, EventArgs e)
		{
			var studyDoc = sender as StudyDocumentViewModel;
			if (_StudiesBeingOpened.Contains(studyDoc))
			{
				lock (_Locker)
					_StudiesBeingOpened.Remove(studyDoc);
			}
			else
				return;

			if (App.Instance.Preferences.General.AlwaysShowPatientHistory)
				this.ShowPatientHistoryForm(studyDoc);

			if (App.Instance.AppSettings.HideStudyBrowserAfterOpeningImages)
				this._dicomViewer.ActiveWorkspace.BringToFront();

			// The audit entry is written through the study's own datasource logger under that
			// source's user name. A study without a datasource gets no audit entry.
			if (studyDoc.Model.DocumentData.Datasource != null)
			{
				PACS.Services.StudyContext context = new PACS.Services.StudyContext()
				{
					PatientGroup = studyDoc.Model.DocumentData.Patient.PatientGroup,
					PatientID = studyDoc.Model.DocumentData.Patient.ID,
					Accession = studyDoc.Model.DocumentData.AccessionNumber,
					StudyDate = studyDoc.Model.DocumentData.StudyDate,
					Modality = studyDoc.Model.DocumentData.Modality
				};

				studyDoc.Model.DocumentData.Datasource.Logging.Audit(Strings.R_MainForm0093, null,
														studyDoc.Model.DocumentData.Datasource.UserName,
														context);
			}
		}

		#region Event Handlers

		/// <summary>
		/// Raised when UpdateWatcher finds an update. RequestRestart moves itself to the UI thread,
		/// so this may be raised from any thread.
		/// </summary>
		private void OnViewerUpdateFound(object sender, UpdatedVersionEventArgs e)
		{
			this.RequestRestart(string.Format(Strings.R_MainForm0138, Meltavex.Common.Configuration.License.Current.Package), Strings.R_MainForm0141);
		}

		#endregion

		#region Protected Methods

		protected delegate void RequestRestartInvoker(string caption, string title);
		/// <summary>
		/// Asks the user to restart. From a worker thread it re-enters itself on the UI thread
		/// through Invoke, waiting for the call. On OK it tears down the dictation providers. It
		/// restarts the application only when Exit reports that the form really closed; if Exit is
		/// declined or a study refuses to close, nothing restarts.
		/// </summary>
		private void RequestRestart(string caption, string title)
		{
			if ( this.InvokeRequired )
			{
				this.Invoke(new RequestRestartInvoker(this.RequestRestart), caption, title);
				return;
			}

			// Notify user
			if(DialogResult.OK == MessageBox.Show((IWin32Window)this,
					caption,
					title,MessageBoxButtons.OKCancel))
			{
				DictationProviders.TearDown();

				if ( this.Exit() )
				{
					// Restart viewer
					Trace.WriteLine("Requesting APPLICATION Restart");
					Application.Restart();

				}
			}
		}

		#endregion
		#region Private Methods
		/// <summary>
		/// Builds the UI once per instance: designer controls, title, status bar animation, the
		/// study browser control, optional scaling, the shared custom toolbar preferences, the
		/// ToolManager and the auto-checkout form. Auto-hide is turned off first, so the form is
		/// not hidden while it is being built.
		/// </summary>
		private void InitializeUIElements()
		{
			IUnityContainer container = App.Instance.ServiceProvider;

			HideEnabled = false;

			InitializeComponent();
			// Set after InitializeComponent, so the designer layout is used as it is and only the
			// explicit Scale call below changes control sizes.
			this.AutoScaleMode = AutoScaleMode.None;  // No auto resizing on auto scale

			this.Text = String.Format(Strings.MainForm0001, container.Resolve<ILicenseManager>().Name, this.Text);

			_animatedIconControl = new AnimatedIconControl();
			_animatedIconControl.Delay = 200;
			_animatedIconControl.ImageList = _animationImageList;
			_animatedIconControl.Name = "animatedIconControl";
			_animatedIconControl.TabStop = false;
			// The icon is square and 5 pixels shorter than the status bar. With a 22-pixel bar it
			// is 17 × 17 and sits 19 pixels from the right edge. It is anchored bottom-right, so
			// it stays there when the bar resizes.
			_animatedIconControl.Width = _statusBar.Height - 5;
			_animatedIconControl.Height = _statusBar.Height - 5;
			_animatedIconControl.Location = new Point(_statusBar.Width - _animatedIconControl.Width - 2, 4);
			_animatedIconControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			_statusBarRightSpace += _animatedIconControl.Width + 2;
			_statusBar.Controls.Add(_animatedIconControl);

			// None of the runtime-only browser setup runs in design mode.
			if (!this.DesignMode)
			{
				//initialize the HideOnMouseLeaveDialog - must be done while visible
				HideStudyBrowser();

				_studyBrowser = new StudyBrowserControl();
				_studyBrowser.Dock = DockStyle.Fill;
				_studyBrowser.DockPadding.All = 4;
				_studyBrowser.Location = new System.Drawing.Point(0, 49);
				_studyBrowser.Name = "studyBrowser";
				_studyBrowser.Size = new System.Drawing.Size(792, 496);
				_studyBrowser.TabIndex = 4;

				this._panelStudyBrowserWillGoHere.Controls.Add(_studyBrowser);

				// Scales when the form's font-based dimensions differ from the base size. Example:
				// dimensions 7 × 15 against a base of 6 × 13 give a factor of about 1.167 × 1.154.
				// The base is then updated, so the same scaling is not applied twice.
				SizeF autoScaleDimensions = this.AutoScaleDimensions;
				if (autoScaleDimensions.Width != this.AutoScaleBaseSize.Width)
				{
					SizeF factor = new SizeF(autoScaleDimensions.Width / this.AutoScaleBaseSize.Width,
							autoScaleDimensions.Height / this.AutoScaleBaseSize.Height);
					this.Scale(factor);
					this.AutoScaleBaseSize = autoScaleDimensions.ToSize();

				}
			}
			// The study browser toolbar preferences are created on demand with a single menu, so
			// later code can use them without a null check.
			if (  App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar == null )
			{
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar =
						new CustomToolStripToolbars();
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.MaxMenus = 1;
			}

			_toolManager = new ToolManager();

			_autoCheckoutForm = new AutoCheckoutNotificationForm();
		}

		/// <summary>
		/// Starts one asynchronous RIS lookup per selected study, each with its own document as
		/// state, and shows a status line naming the patient. A null selection only shows a
		/// message.
		/// </summary>
		public void OpenRISInformation(PatientStudyItem[] selectedStudies)
		{
			if (selectedStudies == null)
			{
				App.Instance.ShowMessage(Strings.StudyBrowserControl0006);
				return;
			}

			foreach (var study in selectedStudies)
			{
				App.Instance.MainForm.ShowStatus(String.Format(Strings.R_StudyBrowserControl0023, study.Data.PatientID), false );

				PatientStudyDocumentData document = new PatientStudyDocumentData(study.Data, study.DataSource);
				new RISInformation.RISInfoRetriever(RISInformation.RetrieveRISInfo).BeginInvoke(document, OnRISInfoRetrieved, document);
			}

		}

		/// <summary>
		/// Completion callback from the thread pool. It returns if the form is disposed; otherwise
		/// it re-enters itself on the UI thread, ends the delegate call to get the order
		/// procedures, and shows a RIS information form owned by this form. Any failure, including
		/// one thrown by the lookup and surfaced by EndInvoke, is shown as an error naming the
		/// patient when known.
		/// </summary>
		private void OnRISInfoRetrieved(IAsyncResult result)
		{
			#region MultiThreadSupport
			if (this.IsDisposed) return;
			if (this.InvokeRequired)
			{
				Invoke(new AsyncCallback(this.OnRISInfoRetrieved), result);
				return;
			}
			#endregion
			PatientStudyDocumentData studyData = null;
			try
			{
				studyData = result.AsyncState as PatientStudyDocumentData;
				// The delegate is recovered from the AsyncResult that delegate BeginInvoke
				// produces, because EndInvoke must be called on the same delegate that began the
				// call.
				RISInformation.RISOrderProceduresInfo orderProcdures = ((result as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate as RISInformation.RISInfoRetriever).EndInvoke(result);
				RISInformationForm form = new RISInformationForm(App.Instance.MainForm, App.Instance.Preferences.General.MainFormPreferences);
				if (orderProcdures != null)
					form.OrderProcedure = orderProcdures;
				form.Visible = false;
				form.Show(this);
				// A null message puts the status bar back to the default text.
				App.Instance.MainForm.ShowStatus(null, true);

			}
			catch (Exception ex)
			{
				App.Instance.ShowError(studyData != null ? studyData.Datasource : App.Instance.DataSources.PrimaryArchive,
					 String.Format(Strings.R_StudyForm0022, studyData != null ? studyData.Patient.ID : ""), null, ex);
			}
		}

		private delegate void MenuChangedDelegate(object sender, EventArgs e);

		/// <summary>
		/// Rebuilds the tool strip container on the UI thread after the custom toolbar reports a
		/// menu change. If the top panel already holds controls, the existing main menu is updated
		/// in place. Otherwise the tool strips are updated and the main menu is added for the first
		/// time.
		/// </summary>
		public void OnMenuChange(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MenuChangedDelegate(this.OnMenuChange), new object[] { sender, e });
				return;
			}

			//WORKAROUND TO RESOLVE BUDDING ISSUE
			this._toolStripContainer1.SuspendLayout();

			// Layout stays suspended until the final ResumeLayout, so the panel is laid out once
			// after all menu changes.
			if (this._toolStripContainer1.TopToolStripPanel.Controls.Count > 0)
			{
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UpdateMainMenuOnToolStripContainer(this._toolStripContainer1, OnToolStripItemClick, 0);
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UpdateToolStripContainer(this._toolStripContainer1, OnToolStripItemClick, 0);
			}
			else
			{
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UpdateToolStripContainer(this._toolStripContainer1, OnToolStripItemClick, 0);
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.AddMainMenuToToolStripContainer(this._toolStripContainer1, OnToolStripItemClick, 0);
			}

			this._toolStripContainer1.ResumeLayout();
		}

		/// <summary>
		/// Hands the tool strip container to the custom toolbar code through
		/// ICustomToolbarContainer.
		/// </summary>
		public ToolStripContainer GetContainer()
		{
			return this._toolStripContainer1;
		}
		#endregion
		#region Public Properties


		public bool DefaultMicSettingsLoaded
		{
			get { return this._defaultMicSettingsLoaded; }
			set { this._defaultMicSettingsLoaded = value; }
		}

		public bool HPBackupEnabled
		{
			get { return this._HPBackupEnabled; }
		}

		/// <summary>
		/// Returns one rectangle per monitor in the viewer's list, enabled or not, in the same
		/// order as the monitor indexes.
		/// </summary>
		public Rectangle[] ScreenRects
		{
			get
			{
				Rectangle [] rects = new Rectangle[this._dicomViewer.DisplayMonitors.Count];
				for(int i = 0; i< this._dicomViewer.DisplayMonitors.Count; i++)
				{
					rects[i] = this._dicomViewer.DisplayMonitors[i].Bounds;
				}
				return rects;
			}
		}

		public int NumMonitorsUsed
		{
			get { return (int)this._dicomViewer.DisplayMonitors.EnabledCount; }
		}
		/// <summary>
		/// Uses the user's prompt-before-closing preference.
		/// </summary>
		public bool Exit()
		{
			return Exit(App.Instance.Preferences.General.PromptBeforeClosingApplication);
		}
		/// <summary>
		/// Closes the application and returns whether the form really closed. Unless the app runs
		/// automated, the user may be asked to confirm. The method then allows closing, asks the
		/// viewer to close all studies, and calls Close only if they all closed. OnClosed sets
		/// _closed during Close; only then does cleanup run, and with a positive shutdown wait a
		/// timer ends the process.
		/// </summary>
		public bool Exit(bool  promptBeforeClose)
		{
			bool ok = true;

			if (!App.IsAutomated)
			{
				if (promptBeforeClose)
				{
					var msg = new DoNotShowAgainMessageBox { Text = App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name, Message = Strings.R_MainForm0083, Button1Text = Strings.R_MainForm0084, Button2Text = Strings.R_MainForm0085 };
					msg.AcceptButton = msg.Button1;
					msg.CancelButton = msg.Button2;

					ok = (System.Windows.Forms.DialogResult.OK == this.ShowForm(msg));

					// Ticking "do not show again" turns the preference off, so the next Exit skips
					// the prompt. The choice is stored even when the user cancelled.
					App.Instance.Preferences.General.PromptBeforeClosingApplication = !msg.DontShowAgain;
				}
			}
			if ( ok )
			{
				this.AllowClose = true;
				ShowStatus(Strings.R_MainForm0106, true);
				// CloseAllStudies returning false means a study refused to close. The form stays
				// open and Exit returns false.
				if (this.DicomViewer != null && !this.DicomViewer.CloseAllStudies(false, true))
				{
					_closed = false;
				}
				else
				{
					// This may cause our app to start wrapping up before the dicom cancel code
					//	can finish, but the viewer is closing as a result of the user asking,
					//	  so they shouldn't care...

					// Also, the app will hang if the user clicks No to the save message box:
					//	however, the app should be able to be closed correctly before
					//		the save action is taken, but since we're throwing exceptions because
					//		we are trying to save in a read only mode, we can live with the hang.
					// synchronizing these threads would not be a functional solution, as
					//	this action is taking place on the UI thread.
					this.Close();
				}


				// True only when Close ran OnClosed. A close cancelled by a FormClosing handler
				// leaves it false and skips this cleanup.
				if (_closed)
				{
					Trace.WriteLine(String.Format(Strings.ExitClosingMainForm, _closed.ToString()));

					ShowStatus(String.Format(Strings.ExitClosingMainForm, _closed.ToString()), true);

					/*******************************************************************/
					//  CLEAN UP ALL THE STUFF THAT NEEDS TO BE CLEANED UP
					/*******************************************************************/
					try
					{
						// Errors from the cardio teardown are swallowed, so datasource disposal
						// still runs.
						if ( CardioProviders.Current != null )
						{
							ShowStatus(Strings.ShuttingDownCardioProviders, true);
							CardioProviders.Current.TearDown();
						}

					}
					catch { }

					//  CLOSE ALL CONNECTIONS
					ShowStatus(Strings.ShuttingDownDatasourceConnections, true);
					App.Instance.DataSources.Dispose();

					//  WAIT 'X' Seconds Before Closing
					int waitTime = App.Instance.AppSettings.ShutdownWaitTime;
					// Example: a ShutdownWaitTime of 3 creates a 3000-ms System.Timers.Timer. Its
					// Elapsed handler calls Environment.Exit(0) on a pool thread. With 0 or less,
					// no timer is started.
					if (waitTime > 0)
					{
						ShowStatus(String.Format(Strings.WaitingXSecondsBeforeShutdown, waitTime * 1000), true);
						System.Timers.Timer timer = new System.Timers.Timer(waitTime * 1000);
						timer.Elapsed += new System.Timers.ElapsedEventHandler(EnvironmentExit);
						timer.Enabled = true;
					}
				}

			}

			return _closed;
		}

		/// <summary>
		/// Ends the process with exit code 0. It runs on the timer's thread, not the UI thread.
		/// </summary>
		private void EnvironmentExit(object sender, System.Timers.ElapsedEventArgs e)
		{
			Environment.Exit(0);
		}

		public bool PortraitMonitors
		{
			get { return _portraitMonitors; }
		}

		/// <summary>
		/// Shows the separate study browser window. Nothing happens when running in limited-use
		/// mode as a ClickOnce app. With auto-positioning on and the browser not maximized, the
		/// browser is moved to the mouse's screen only if the mouse is on another screen and the
		/// browser overlaps an enabled viewer monitor. Otherwise the open message carries no size
		/// or location. A minimized main form is restored to its last Normal or Maximized state.
		/// </summary>
		public void ShowStudyBrowser()
		{
			if (App.Instance.IsRunningLimitedUseMode && App.Instance.IsRunningAsClickOnce)
			{
				return;
			}

			if (App.Instance.Preferences.General.AutoPositionStudyBrowser && App.Instance.StudyBrowser.WindowState != System.Windows.WindowState.Maximized)
			{
				StudyBrowserSizeAndLocationMessage sizeAndLocationMessage = null;

				bool mouseIsOnSameScreenAsWpfBrowser = IsBrowserOnSameScreenAsMouse();
				bool wpfBrowserIsOnViewerScreen = IsBrowserOnViewerScreen();

				if (!mouseIsOnSameScreenAsWpfBrowser && wpfBrowserIsOnViewerScreen)
				{
					CalculateNewStudyBrowserPosition();
					sizeAndLocationMessage = new StudyBrowserSizeAndLocationMessage { Location = _location, Height = _height, Width = _width };
				}

				StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.OnOpenStudyBrowser, sizeAndLocationMessage);
			}
			else
			{
				StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.OnOpenStudyBrowser, null);
			}

			if (App.Instance.Preferences.General.ResetFiltersWhenShowingStudyBrowser)
			{
				// Clears the browser's search when the preference asks for fresh filters each time
				// the browser is shown.
				StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.OnClearSearch, null);
			}

			if (this.WindowState == FormWindowState.Minimized)
				this.WindowState = (_windowStateWasMaximized? FormWindowState.Maximized : FormWindowState.Normal);
		}

		/// <summary>
		/// Centers the browser on the screen under the mouse, shrinking it to fit the working area.
		/// Example: a 2200 × 900 browser on a 1920 × 1040 working area at (0, 0) becomes 1920 wide
		/// at X 0, with Y = (1040 − 900) / 2 = 70. This form's auto-hide is also turned off.
		/// </summary>
		private void CalculateNewStudyBrowserPosition()
		{
			HideEnabled = false;
			var currentScreen = Screen.FromPoint(System.Windows.Forms.Control.MousePosition);
			int width = (int)App.Instance.StudyBrowser.Width;
			int height = (int)App.Instance.StudyBrowser.Height;


			if (currentScreen.WorkingArea.Width < width)
			{
				width = currentScreen.WorkingArea.Width;
			}

			if (currentScreen.WorkingArea.Height < height)
			{
				height = currentScreen.WorkingArea.Height;
			}

			Point p = new Point(0, 0);
			p.X = currentScreen.WorkingArea.Left + (currentScreen.WorkingArea.Width - width) / 2;
			p.Y = currentScreen.WorkingArea.Top + (currentScreen.WorkingArea.Height - height) / 2;
			_location = p;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// True when the browser's rectangle intersects any enabled viewer monitor.
		/// ShowStudyBrowser repositions the browser only in that case.
		/// </summary>
		private bool IsBrowserOnViewerScreen()
		{
			StudyBrowserViewWindow wpfBrowser = App.Instance.StudyBrowser;
			var studyBrowserBounds = new Rectangle((int) wpfBrowser.Left, (int) wpfBrowser.Top, (int) wpfBrowser.Width, (int) wpfBrowser.Height);

			return this._dicomViewer.DisplayMonitors.Where(monitor => monitor.Enabled).Any(monitor => monitor.Bounds.IntersectsWith(studyBrowserBounds));
		}

		/// <summary>
		/// Uses the full bounds of the screen under the mouse, not its working area, so a browser
		/// overlapping that screen by a single pixel still counts.
		/// </summary>
		private bool IsBrowserOnSameScreenAsMouse()
		{
			var screenMouseIsOn = Screen.FromPoint(System.Windows.Forms.Control.MousePosition);
			StudyBrowserViewWindow wpfBrowser = App.Instance.StudyBrowser;
			var wpfBrowserBounds = new Rectangle((int)wpfBrowser.Left, (int)wpfBrowser.Top, (int)wpfBrowser.Width, (int)wpfBrowser.Height);

			return screenMouseIsOn.Bounds.IntersectsWith(wpfBrowserBounds);
		}

		/// <summary>
		/// A minimized state leaves the flag as it was, so the flag still holds the state to
		/// restore.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			if (this.WindowState == FormWindowState.Maximized)
			{
				this._windowStateWasMaximized = true;
			}
			else if (this.WindowState == FormWindowState.Normal)
			{
				this._windowStateWasMaximized = false;
			}

			base.OnClientSizeChanged(e);
		}

		/// <summary>
		/// Pulls a form back toward the viewable bounds. Y is held between the top and 5 pixels
		/// above the bottom. X may go as far left as bounds.X minus the form width, which puts the
		/// form's right edge on the left border, and no further right than 5 pixels before the
		/// right border. Example: with bounds 0–1920, a 400-wide form at X −600 moves to −400, and
		/// one at X 2000 moves to 1915.
		/// </summary>
		public void MakeFormVisible(Form form)
		{
			Rectangle bounds = this._dicomViewer.DisplayMonitors.MaximumViewableBounds;

			if (form.Location.Y < bounds.Y)
			{
				form.Location = new Point(form.Location.X, bounds.Y);
			}
			else if (form.Location.Y > bounds.Bottom - 5)
			{
				form.Location = new Point(form.Location.X, bounds.Bottom - 5);
			}

			// BEGIN: Bug 2881 fix
			if (form.Location.X < bounds.X - form.Width)
			{
				form.Location = new Point(bounds.X - form.Width, form.Location.Y);
			}
			else if (form.Location.X > bounds.Right - 5)
			{
				form.Location = new Point(bounds.Right - 5, form.Location.Y);
			}
			// END: Bug 2881 fix
		}

		/// <summary>
		/// Checks whether the distance to the nearest of the four borders is below 4 pixels.
		/// Example: bounds X 0, width 1920 and a point at X 1918 give lowX = min(1918, 2) = 2, so
		/// the point is near. A point outside the bounds has a negative distance and also counts as
		/// near.
		/// </summary>
		public bool IsPointNearEdge(Point point)
		{
			Rectangle bounds = this._dicomViewer.DisplayMonitors.MaximumViewableBounds;
			int lowX = Math.Min(point.X - bounds.X, bounds.X + bounds.Width - point.X);
			int lowY = Math.Min(point.Y - bounds.Y, bounds.Y + bounds.Height - point.Y);

			return Math.Min(lowX, lowY) < 4;
		}

		/// <summary>
		/// Same test on the left and right borders only. OnTimerPopupTick uses it to decide whether
		/// to show the study browser.
		/// </summary>
		public bool IsPointNearSideEdge(Point point)
		{
			Rectangle bounds = this._dicomViewer.DisplayMonitors.MaximumViewableBounds;
			int lowX = Math.Min(point.X - bounds.X, bounds.X + bounds.Width - point.X);

			if (lowX < 4)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Determines if an image is larger than the screen so it opens in a maximized/workspace mode.
		/// </summary>
		/// <param name="modality">Modality of the StudyDocumentViewModel</param>
		/// <returns>A boolean if the modality is considered "Large".</returns>
		public bool IsLargeImageModality(string modality)
		{
			if (modality == null)
			{
				// Default behavior:  When modality is null, every large image opens in a maximized workspace
				return true;
			}

			// Compared in upper case with the invariant culture, so "mg" and "MG" both match. Any
			// modality not listed, such as CT, returns false.
			switch (modality.ToUpperInvariant())
			{
				case "CR":
				case "DR":
				case "DX":
				case "MG":
				case "OT":
				case "AN":
				case "RF":
				case "XA":
				case "RG":
					return true;
				default:
					return false;
			}
		}

		public bool PauseAllCines
		{
			get { return this._pauseAllCines; }
			set { this._pauseAllCines = value; }
		}

		/// <summary>
		/// Hides this form by making it invisible, disabled, borderless, transparent, zero-sized
		/// and absent from the taskbar, with auto-hide turned off. Layout is suspended, so these
		/// changes apply in one pass.
		/// </summary>
		public void HideStudyBrowser()
		{
			this.Visible = false;
			this.SuspendLayout();

			//Set to false to avoid event handling
			this.Enabled = false;
			this.HideEnabled = false;
			this.Opacity = 0;
			this.FormBorderStyle = FormBorderStyle.None;
			// MinimumSize is cleared first; otherwise the zero Size below would be raised back to
			// the minimum.
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Size = new System.Drawing.Size(0, 0);
			this.ShowInTaskbar = false;
			this.ResumeLayout(true);

		}

		/// <summary>
		/// Starts or stops the 400-ms popup timer, but only when the auto-hide preference is on. On
		/// the tick the browser is shown only if the mouse is still near a side edge, so a brief
		/// touch of the edge does nothing.
		/// </summary>
		public void DelayShowStudyBrowser(Point point, bool show)
		{
			if (App.Instance.Preferences.General.AutoHideStudyBrowser)
			{
				_timerPopup.Interval = 400;
				_timerPopup.Enabled = show;
			}
		}

		/// <summary>
		/// A comparison counts as running while CurrentStudy is set. The Open methods set it and
		/// OnStudyClosed clears it.
		/// </summary>
		public bool ComparingStudies
		{
			get { return this.CurrentStudy != null; }
		}

		public System.Drawing.Color BackgroundColor
		{
			get { return _backgroundColor; }
		}

		public ToolManager ToolManager
		{
			get { return _toolManager; }
		}

		public IViewerNotifier ClientSyncNotifier
		{
			get { return this._clientSyncNotifier; }
		}

		public StudyBrowserControl StudyBrowser
		{
			get
			{
				return this._studyBrowser;
			}
		}

		private StudyDocumentViewModel CurrentStudy
		{
			get { return this._currentStudy; }
			set { this._currentStudy = value; }
		}
		#endregion
		/// <summary>
		/// Shrinks the form to the working-area height of the screen under the client area's
		/// top-left corner. Width and position are not changed.
		/// </summary>
		public void CheckHeight()
		{
			Screen screen = Screen.FromPoint(RectangleToScreen(ClientRectangle).Location);
			if (screen != null)
			{
				if (this.Height > screen.WorkingArea.Height)
					this.Height = screen.WorkingArea.Height;
			}
		}

		/// <summary>
		/// Takes an XML snapshot of the preferences before the options dialog. On OK it saves them,
		/// compares the snapshot with a fresh export, and signals the preference-loaded events only
		/// when the two differ. A failed save is logged, the status line is always reset, and the
		/// comparison still runs.
		/// </summary>
		public void EditOptions()
		{
			OptionsForm form = new OptionsForm();
			System.Xml.XmlDocument oldPreferences = new System.Xml.XmlDocument();
			App.Instance.Preferences.ExportToXMLDocument(oldPreferences);
			if (DialogResult.OK == form.ShowDialog(App.Instance.BrowserParentWindow))
			{
				try
				{
					ShowStatus(Strings.R_MainForm0105, false);
					App.Instance.Preferences.Save();

				}
				catch (Exception ex)
				{
					Instrumentation.Logging.Default.Error(Strings.MainForm0002, ex);
				}
				finally
				{
					ShowStatus(null, false);
				}

				System.Xml.XmlDocument newPreferences = new System.Xml.XmlDocument();
				App.Instance.Preferences.ExportToXMLDocument(newPreferences);
				if (App.Instance.Preferences.IsThereADifference(oldPreferences, newPreferences))
				{
					App.Instance.Preferences.SignalPreferencesLoadedEvents();
				}
			}
		}

		private delegate void ShowStatusDelegate(string message, bool doEvents);

		/// <summary>
		/// Writes the status bar text, using DefaultStatus for null, and forwards the same text to
		/// the study browser. A call from a worker thread with a message re-enters on the UI thread
		/// through Invoke. When doEvents is true, pending messages are pumped, so the text repaints
		/// during long work on the UI thread.
		/// </summary>
		public void ShowStatus(string message, bool doEvents = false)
		{
			// Nothing is shown before InitializeComponent creates the bar or after the form is
			// disposed.
			if ( _statusBar == null)
				return;

			#region MultiThreadSupport
			if (this.IsDisposed)
				return;

			if (this.InvokeRequired && message != null)
			{
				this.Invoke(new ShowStatusDelegate(this.ShowStatus), new object[] { message, doEvents });
				return;
			}
			#endregion
			if (message == null)
				_statusBar.Text = DefaultStatus;
			else
				_statusBar.Text = message;

			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.OnUpdateStatusBar, _statusBar.Text, false);

			if (doEvents)
				Application.DoEvents();
		}

		public DialogResult ShowForm(Form dlg)
		{
			return ShowForm(dlg, true);
		}

		/// <summary>
		/// Shows a modal dialog while pausing all cines and flagging that an error needs attention;
		/// the flag also stops CanHide from auto-hiding the form. Both values are restored in
		/// finally, even if ShowDialog throws. The pause flag goes back to its earlier value, not
		/// to false.
		/// </summary>
		public DialogResult ShowForm(Form dlg, bool addParent)
		{
			bool oldPauseCinesFlag = PauseAllCines;

			try
			{
				PauseAllCines = true;
				App.Instance.ErrorRequiresAttention = true;

				if (addParent)
					return dlg.ShowDialog(App.Instance.BrowserParentWindow);
				else
					return dlg.ShowDialog();
			}
			finally
			{
				App.Instance.ErrorRequiresAttention = false;
				PauseAllCines = oldPauseCinesFlag;
			}
		}

		/// <summary>
		/// Same handling for common dialogs, except that cines keep their current pause state.
		/// </summary>
		public DialogResult ShowForm(System.Windows.Forms.CommonDialog dlg)
		{
			try
			{
				App.Instance.ErrorRequiresAttention = true;

				return dlg.ShowDialog(App.Instance.BrowserParentWindow);
			}
			finally
			{
				App.Instance.ErrorRequiresAttention = false;
			}
		}

		#region TEST HAVE MOVED TO StudyBrowserControl.BringToFront
		/// <summary>
		/// Builds a fresh study view model and one display set per selected series, each with an
		/// empty DisplaySetDefinition, and asks the viewer to bring that study to the front. With
		/// null series the list is empty.
		/// </summary>
		internal void BringToFront(PatientStudyItem patientStudyItem , Meltavex.PACS.Services.SeriesStudyInfo[] selectedSeries)
		{
			StudyDocumentViewModel study = new StudyDocumentViewModel(patientStudyItem);
			List<DisplaySetDocumentViewModel> seriesToOpen = new List<DisplaySetDocumentViewModel>();
			if (selectedSeries != null)
			{
				foreach (var series in selectedSeries)
				{
					var displaySet = new DisplaySetDocumentViewModel(study, series);
					displaySet.Displayset = new DisplaySetDefinition();
					seriesToOpen.Add(displaySet);
				}
			}

			_dicomViewer.BringToFront(new OpenStudyInfo(study, seriesToOpen));
		}
		#endregion


		/// <summary>
		/// Entry point for a browser selection. No items clears the current browser selection and
		/// opens nothing. One item takes the single-study path with no series or related studies.
		/// More items take the multi-study path.
		/// </summary>
		public void Open(PatientStudyItem[] studies, bool addToCurrentWorkspace)
		{
			if (studies == null || studies.Length == 0)
			{
				App.CurrentWPFBrowserSelection = null;
				return;
			}
			else if (studies.Length == 1)
			{
				this.Open(studies[0], addToCurrentWorkspace);
				return;
			}
			else
			{
				this.Open(studies, null, null, addToCurrentWorkspace);
			}
		}
		
		public void Open(PatientStudyItem study, bool addToCurrentWorkspace)
		{
			this.Open(study, (PACS.Services.SeriesStudyInfo[])null, addToCurrentWorkspace);
		}

		public void Open(PatientStudyItem study, PACS.Services.SeriesStudyInfo[] seriesToOpen, bool addToCurrentWorkspace)
		{
			this.Open(study, seriesToOpen, null, addToCurrentWorkspace);
		}

		public void Open(PatientStudyItem study, PatientStudyItem[] relatedStudiesToOpen, bool addToCurrentWorkspace)
		{
			this.Open(study, null, relatedStudiesToOpen, addToCurrentWorkspace);
		}

		/// <summary>
		/// Wraps the single item in an array; the private overload treats a one-element array as
		/// the single-study case.
		/// </summary>
		public void Open(PatientStudyItem studyItem, PACS.Services.SeriesStudyInfo[] seriesToOpen, PatientStudyItem[] relatedStudiesToOpen, bool addToCurrentWorkspace)
		{
			this.Open(new PatientStudyItem[] { studyItem }, seriesToOpen, relatedStudiesToOpen, addToCurrentWorkspace);
		}

		/// <summary>
		/// Builds the list handed to IStudyOpener. With one item, that item becomes CurrentStudy,
		/// its series become display sets or dataset series, and related items are appended. With
		/// several items all sharing a patient ID and group, the items are ordered newest first,
		/// and the first becomes CurrentStudy. SortStudies then keeps that first study and orders
		/// the rest oldest first. Example: same-patient studies from 2021, 2023 and 2022 give
		/// CurrentStudy 2023 and the final order 2023, 2021, 2022.
		/// </summary>
		private void Open(PatientStudyItem[] studyItems, PACS.Services.SeriesStudyInfo[] seriesToOpen, PatientStudyItem[] relatedStudiesToOpen, bool addToCurrentWorkspace)
		{
			int itemCount = studyItems.Length;
			// The first item is recorded as the current browser selection before anything is
			// opened.
			App.CurrentWPFBrowserSelection = studyItems[0];
			this.Cursor = Cursors.WaitCursor;

			List<OpenStudyInfo> studies = new List<OpenStudyInfo>();

			if (studyItems.Length == 1)
			{
				StudyDocumentViewModel document = new StudyDocumentViewModel(studyItems[0], true) { IsCurrentStudy = true, AutoOpened = studyItems[0].AutoOpened };
				CurrentStudy = document;

				List<DisplaySetDocumentViewModel> openSeries = new List<DisplaySetDocumentViewModel>();
				if (seriesToOpen != null)
				{
					foreach (var series in seriesToOpen)
					{
						// Series whose Type is 1 are opened as display sets. Any other value is
						// attached to the document as a dataset series and is not opened as
						// images.
						if (series.Type == 1)
						{
							openSeries.Add(new DisplaySetDocumentViewModel(document, series));
						}
						else
						{
							document.AddDatasetSeries(new DatasetSeriesDocumentViewModel(document, series));
						}

					}
				}

				studies.Add(new OpenStudyInfo(document, openSeries));

				//Open Related Studies
				if (relatedStudiesToOpen != null)
				{
					foreach (var item in relatedStudiesToOpen)
					{
						// Skips a related item that is the study itself, as compared by !=, so the
						// study is not opened twice.
						if (item != studyItems[0])
						{
							StudyDocumentViewModel doc = new StudyDocumentViewModel(item) { IsCurrentStudy = false };
							studies.Add(new OpenStudyInfo(doc, null));
						}
					}
				}
			}
			else if (studyItems.Length > 1)
			{
				bool setCurrentStudy = true;

				var orderedStudyItems = studyItems;
				var firstStudy = studyItems.First();
				if (
					studyItems.All(s => s.Data.PatientID == firstStudy.Data.PatientID && s.Data.PatientGroup == firstStudy.Data.PatientGroup)
					)
				{
					//Sort when all studies are from the same patient from newest to oldest
					orderedStudyItems = studyItems.OrderByDescending(s => s.Data.StudyDate).ToArray();
				}

				foreach (var item in orderedStudyItems)
				{
					// Every study in a multi-study open is marked current, but only the first is
					// stored in CurrentStudy.
					StudyDocumentViewModel document = new StudyDocumentViewModel(item, true) { IsCurrentStudy = true };

					if (setCurrentStudy)
					{
						CurrentStudy = document;
						setCurrentStudy = false;
					}

					studies.Add(new OpenStudyInfo(document, null));
				}
			}
			// Open errors are shown, not thrown, and the wait cursor is reset either way.
			try
			{
				App.Instance.ServiceProvider.Resolve<IStudyOpener>().Open(SortStudies(studies), addToCurrentWorkspace);
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, ex.Message, null, ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}

		}

		/// <summary>
		/// Opens studies found by a filter across the given sources; the command-line path ends
		/// here. Unavailable sources are skipped, and Accession or StudyUID, when set, must match
		/// exactly even if the source's search is looser. No match throws. One match opens it, with
		/// related studies from PromptForRelatedStudies when the barcode history preference is on.
		/// Several matches from one patient all open; otherwise the user picks one.
		/// </summary>
		public static void Open(DataSource[] source, PatientStudiesFilter filter)
		{
			List<PatientStudyItem> patientStudyItems = new List<PatientStudyItem>();
			List<BrowserStudyModel> browserStudies = new List<BrowserStudyModel>();

			bool filterByAccession = !string.IsNullOrEmpty(filter.Accession);
			bool filterByStudyUID = !string.IsNullOrEmpty(filter.StudyUID);

			foreach (DataSource tmpSource in source)
			{
				if (tmpSource.Status == DataSourceStatus.Unavailable)
					continue;

				var tmp = tmpSource.PatientData.FindStudies(filter);

				if (tmp.Count > 0)
				{
					for (int i = 0; i < tmp.Count; i++)
					{
						// Example: filter Accession "A1" drops a returned study whose accession is
						// "A10". An empty filter value skips the check.
						if (filterByAccession)
						{
							if (tmp[i].Accession != filter.Accession) continue;
						}

						if (filterByStudyUID)
						{
							if (tmp[i].StudyUID != filter.StudyUID) continue;
						}

						patientStudyItems.Add(new PatientStudyItem(tmpSource, tmp[i]));
						browserStudies.Add(tmp[i].ToBrowserStudyModel(tmpSource.SourceName));
					}
				}
			}

			if (patientStudyItems.Count == 0)
			{
				throw new ApplicationException(Strings.MainForm0006);
			}
			else if (patientStudyItems.Count == 1)
			{
				if (App.Instance.Preferences.General.ShowHistoryWhenOpeningWithBarcode)
				{
					App.Instance.MainForm.Open(patientStudyItems[0], App.Instance.MainForm.PromptForRelatedStudies(patientStudyItems[0]), false);
				}
				else
				{
					App.Instance.MainForm.Open(patientStudyItems[0], false);
				}

				return;
			}
			else
			{
				bool studiesBelongToSamePatient = true;

				
				{
					// The patient key built for the first item, from patient group and ID, is
					// compared with the key built for each later item. One mismatch makes the
					// result false for all remaining items.
					string patientKey = null;
					for (int ndx = 0; ndx < patientStudyItems.Count; ndx++)
					{
						if (patientKey == null)
						{
							patientKey = String.Format(Strings.MainForm0007, patientStudyItems[ndx].Data.PatientGroup, patientStudyItems[ndx].Data.PatientID);
						}
						else
						{
							studiesBelongToSamePatient = studiesBelongToSamePatient &&
									(patientKey == String.Format(Strings.MainForm0008, patientStudyItems[ndx].Data.PatientGroup, patientStudyItems[ndx].Data.PatientID));
						}
					}


					if (studiesBelongToSamePatient)
					{
						App.Instance.MainForm.Open(patientStudyItems.ToArray(), false);
						return;
					}
					else
					{
						PromptUserForStudyToOpen(browserStudies);
					}
				}
			}
		}

		/// <summary>
		/// Shows the study picker for ambiguous matches. The picker's preferences are saved whether
		/// or not the user accepted. On acceptance only the first selected study is opened, with
		/// its datasource looked up by the stored name.
		/// </summary>
		private static void PromptUserForStudyToOpen(List<BrowserStudyModel> browserStudies)
		{
			var window = new StudyPickerView(browserStudies, App.Instance.Preferences.General.BarCodeStudyPickerPreferences);
			var didUserAcceptGivenOptions = window.ShowDialog();

			App.Instance.Preferences.General.BarCodeStudyPickerPreferences = window.Preferences;

			if (didUserAcceptGivenOptions == true)
			{
				//only one study is allowed to be chosen
				var acceptedStudyData = window.SelectedStudies.First();

				if (acceptedStudyData != null)
				{
					var patientStudyItem = new PatientStudyItem(App.Instance.DataSources.FindByName(acceptedStudyData.Datasource), acceptedStudyData.FromBrowserStudyModel());
					App.Instance.MainForm.Open(new[] {patientStudyItem}, false);
				}
			}
			return;
		}


		public void OpenWithRelated(PatientStudyItem studyToRead)
		{
			OpenWithRelated(studyToRead, null, false);
		}

		/// <summary>
		/// Looks up related studies first, then opens the study with them through the single-study
		/// path.
		/// </summary>
		public void OpenWithRelated(PatientStudyItem studyToRead , PACS.Services.SeriesStudyInfo[] seriesForStudyToRead, bool addToCurrentWorkspace)
		{
			this.Open(studyToRead, seriesForStudyToRead, FindRelatedStudies(studyToRead), addToCurrentWorkspace);
		}

		/// <summary>
		/// Keeps the first study first and orders the remaining studies
		/// by study date, oldest first.
		/// </summary>
		/// <param name="studies">List of studies to be sorted</param>
		/// <returns>Sorted copy of studies.</returns>
		private List<OpenStudyInfo> SortStudies(List<OpenStudyInfo> studies)
		{
			// With two studies or fewer, the same list object is returned unchanged. Otherwise the
			// first entry stays first, entries with the same study UID as the first are dropped,
			// and the rest are ordered by study date ascending. Example: A 2020, B 2023, C 2019
			// and a second A give A, C, B.
			if (studies.Count() <= 2) return studies;

			List<OpenStudyInfo> sorted = new List<OpenStudyInfo>() { studies[0] };
			sorted.AddRange(studies.Where(st => st.Study.Model.InstanceUID != studies[0].Study.Model.InstanceUID).OrderBy(st => st.Study.Model.DocumentData.StudyDate).ToList());
			return sorted;
		}

		/// <summary>
		/// Sets each study's procedure status to scan complete in the study's own datasource. A
		/// failure shows an error. With more than one study the user may choose Cancel, which stops
		/// the remaining updates.
		/// </summary>
		public void ScanCompleteStudies(StudyDocumentViewModel[] studyDocs)
		{
			foreach (StudyDocumentViewModel study in studyDocs)
			{
				try
				{
					study.Model.DocumentData.Datasource.PatientData.UpdateStudyProcedureStatus(study.Model.InstanceUID,
							study.Model.DocumentData.AccessionNumber,
							new PatientIdentifier()
							{
								PatientID = study.Model.DocumentData.Patient.ID,
								PatientGroup = study.Model.DocumentData.Patient.PatientGroup

							},
							ProcedureStatus.Scan_Complete);
				}
				catch (Exception ex)
				{
					if (DialogResult.Cancel == App.Instance.ShowError(study.Model.DocumentData.Datasource,
							String.Format(Strings.MainForm00821, study.Model.DocumentData.Patient.ID), study != null ? study.Model.GetContext() : null, ex,
							(studyDocs.Length > 1) ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK))
						break;
				}
			}
		}

		/// <summary>
		/// Groups studies by datasource and shows one modal route dialog per group. Example: two
		/// studies from source S1 and one from S2 give one dialog for S1 with two studies and
		/// another for S2 with one, shown one after the other.
		/// </summary>
		public void RouteStudies(StudyDocumentViewModel[] studyDocs)
		{
			Dictionary<DataSource, List<StudyDocumentViewModel>> groups = new Dictionary<DataSource, List<StudyDocumentViewModel>>();
			foreach (StudyDocumentViewModel study in studyDocs)
			{
				if (!groups.ContainsKey(study.Model.DocumentData.Datasource))
					groups.Add(study.Model.DocumentData.Datasource, new List<StudyDocumentViewModel>());

				groups[study.Model.DocumentData.Datasource].Add(study);
			}

			foreach (DataSource ds in groups.Keys)
			{
				RouteDialog dlg = new RouteDialog(ds, groups[ds].ToArray());
				dlg.ShowDialog(App.Instance.BrowserParentWindow);
			}
		}

		public bool ValidateStudyDates(StudyDocumentViewModel docToAdd, LightBox targetForm)
		{
			return this._dicomViewer.ValidateStudyDates(docToAdd, targetForm);
		}

		/// <summary>
		/// Reads a DICOM file from disk and inserts it into the open study with the given UID. It
		/// is the handler the client sync wrapper calls for new images.
		/// </summary>
		public void InsertFile(string studyUID, string filename)
		{
			Trace.WriteLine(String.Format(Strings.MainForm0016, filename));
			Meltavex.Common.DicomData.DicomFile df = Meltavex.Common.DicomData.DicomFile.FromFile(filename);
			InsertDataset(studyUID, df);
		}

		private delegate void InsertDatasetDelegate(string studyUID, Meltavex.Common.DicomData.DicomFile dataset);
		/// <summary>
		/// Inserts a dataset into an open study on the UI thread, re-entering through Invoke from
		/// other threads. Images go to InsertImage, and errors there are only logged. Presentation
		/// states and structured reports go to InsertNonImageDataset. Anything else, including
		/// Unknown, is ignored.
		/// </summary>
		public void InsertDataset(string studyUID, Meltavex.Common.DicomData.DicomFile dataset)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new InsertDatasetDelegate(this.InsertDataset), studyUID, dataset);
				return;
			}

			switch (this.GetDicomFileType(dataset))
			{
				case DicomDataset.DatasetType.Image:
					try
					{
						this.InsertImage(studyUID, new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(dataset)), false);
					}
					catch (Exception ex)
					{
						Instrumentation.Logging.Default.Verbose("Error inserting image to study", ex);
					}
					break;
				case DicomDataset.DatasetType.PresentationState:
				case DicomDataset.DatasetType.StructuredReport:
					this.InsertNonImageDataset(studyUID, dataset);
					break;
			}

		}

		/// <summary>
		/// Adds a non-image dataset to the matching open study's dataset series. Ownership passes
		/// to the series only when the dataset is added; otherwise the dataset is disposed here. If
		/// the study is not open in the viewer, or the series already holds a dataset with the same
		/// file name, the dataset goes unused.
		/// </summary>
		private void InsertNonImageDataset(string studyUID, Meltavex.Common.DicomData.DicomFile dataset)
		{
			DatasetSeriesDocumentViewModel series = null;

			try
			{
				// Get the StudyDocumentViewModel
				StudyDocumentViewModel study = null;
				bool addSeriesToStudy = true;
				bool imageAlreadyExists = false;

				foreach (StudyDocumentViewModel tmp in this.DicomViewer.Studies)
				{
					if ((string)tmp.Model.InstanceUID == studyUID)
					{
						study = tmp;
						// A new series built from the study serves as the search key. An existing
						// series equal to it is reused instead.
						series = new DatasetSeriesDocumentViewModel(tmp);

						foreach (DatasetSeriesDocumentViewModel ss in tmp.DatasetSeriesList)
						{
							if (ss.Equals(series) == true)
							{
								series = ss;
								addSeriesToStudy = false;

								foreach (DatasetDocumentViewModel dd in ss)
								{
									if (dd.FileName == dataset.Name)
									{
										imageAlreadyExists = true;
										break;
									}
								}
								break;
							}
						}
						break;
					}
				}

				// BUG#4618 fix
				if ((study != null) && (imageAlreadyExists == false))
				{
					if (addSeriesToStudy == true)
						study.AddDatasetSeries(series);

					series.AddDataset(new DatasetDocumentViewModel(series, dataset));
					// Null marks that the series now owns the dataset, so the dispose below skips
					// it.
					dataset = null;

				}
			}
			catch (Exception ex)
			{
				Instrumentation.Logging.Default.Warning(Strings.R_MainForm0147, ex, series.GetContext());
			}

			if ((dataset != null))
				dataset.Dispose();

		}

		/// <summary>
		/// Adds an image to the matching open study, finding its series by series instance UID or
		/// creating one from the image's DICOM file. An image whose instance UID is already in the
		/// series is not added again; if that image's file changed, frame 0 reloads through
		/// LoadOld. As with datasets, a consumed image is set to null and any unused one is closed
		/// at the end. Errors are shown with the series context when known.
		/// </summary>
		public void InsertImage(string studyUID, ImageDicomFileDocumentViewModel image, bool canSaveSeries)
		{
			DisplaySetDocumentViewModel series = null;
			try
			{

				// Get the StudyDocumentViewModel
				StudyDocumentViewModel study = null;
				bool addSeriesToStudy = true;
				bool imageAlreadyExists = false;
				Meltavex.Common.DicomData.Uid seriesUID = image.Model.GetIOD<Meltavex.Common.DicomData.Iod.GeneralSeriesModuleIOD>().SeriesInstanceUID;

				foreach (StudyDocumentViewModel tmp in this.DicomViewer.Studies)
				{
					if ((string)tmp.Model.InstanceUID == studyUID)
					{
						study = tmp;

						foreach (DisplaySetDocumentViewModel s in tmp)
						{
							if (s.DocumentData.SeriesInstanceUID == seriesUID)
							{
								series = s;
								addSeriesToStudy = false;

								foreach (ImageDocumentViewModel img in s)
								{
									if (img.ImageView.DicomImage.Model.InstanceUID == image.Model.InstanceUID)
									{
										imageAlreadyExists = true;

										if (img.ImageView.DicomImage.HasFileChanged == true)
										{
											// dataset was changed and is locked so can't overwrite
											// need to create a new image so new Dicom File is loaded
											if (img.FrameNumber == 0)
											{
												img.LoadOld();
											}

										}

									}
								}
								break;
							}
						}

						if (series != null)
							break;

						// No series with the image's UID exists in this study, so a new one is
						// built from the image's file. canSaveSeries is used only here.
						series = new DisplaySetDocumentViewModel(tmp,
								new DicomFile(image.Model.DicomFile, RequiredTags.None, false, false), canSaveSeries);
						break;
					}

				}
				// BUG#4618 fix
				if ((study != null) && (imageAlreadyExists == false))
				{
					if (addSeriesToStudy == true)
						study.AddSeries(series);

					series.AddImage(new ImageDocumentViewModel(series, image, 0), false, false);
					image = null;
				}
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, Strings.MainForm0017, series != null ? series.GetContext() : null, ex);
			}

			if (image != null)
				image.TryClose();
		}

		/// <summary>
		/// Classifies a file. Any pixel data makes it an image. Otherwise modality SR or PR,
		/// compared in upper case, makes it a structured report or presentation state. Everything
		/// else stays Unknown.
		/// </summary>
		private DicomDataset.DatasetType GetDicomFileType(Meltavex.Common.DicomData.DicomFile df)
		{
			DicomDataset.DatasetType type = DicomDataset.DatasetType.Unknown;
			Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD pixelModule = new Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD(df.DataSet);
			if (pixelModule.HasPixelData)
			{
				type = DicomDataset.DatasetType.Image;
			}
			else
			{
				Meltavex.Common.DicomData.Iod.GeneralSeriesModuleIOD generalSeries = new Meltavex.Common.DicomData.Iod.GeneralSeriesModuleIOD(df.DataSet);
				if (generalSeries.HasModality)
				{
					switch (generalSeries.Modality.ToUpper())
					{
						case "SR":
							type = DicomDataset.DatasetType.StructuredReport;
							break;
						case "PR":
							type = DicomDataset.DatasetType.PresentationState;
							break;
					}
				}
			}
			return type;
		}

		/// <summary>
		/// Loads every file under the folder and its subfolders, reports the last load error if
		/// any, then opens whatever studies loaded, without series lists, through IStudyOpener. A
		/// failure of the open itself is shown with the folder path.
		/// </summary>
		public void OpenDirectory(string path)
		{
			this.Cursor = Cursors.WaitCursor;

			try
			{
				ArrayList studies = new ArrayList();
				Exception error = null;
				this.LoadDirectory(path, studies, ref error);

				if (error != null)
				{
					App.Instance.ShowError(null, Strings.MainForm0018, null, error);
				}

				List<OpenStudyInfo> studyInfos = new List<OpenStudyInfo>();

				foreach (StudyDocumentViewModel study in studies)
				{
					studyInfos.Add(new OpenStudyInfo(study, null));
				}

				App.Instance.ServiceProvider.Resolve<IStudyOpener>().Open(SortStudies(studyInfos), false);
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, String.Format(Strings.MainForm0019, path), null, ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Loads the given files into studies, reports the last load error if any, marks each study
		/// loaded and opens the studies with their sorted series. A study whose series cannot be
		/// listed is reported and left out, while the others still open.
		/// </summary>
		public void OpenFiles(string[] files)
		{
			this.Cursor = Cursors.WaitCursor;

			Exception error = null;
			ArrayList studies = new ArrayList();

			foreach (string file in files)
			{
				this.LoadFile(file, studies, ref error);
			}

			if (error != null)
			{
				App.Instance.ShowError(null, Strings.MainForm0020, null, error);
			}

			List<OpenStudyInfo> studyInfo = new List<OpenStudyInfo>();
			foreach (StudyDocumentViewModel study in studies)
			{
				study.Model.State = DocumentState.Loaded;
				try
				{
					studyInfo.Add(new OpenStudyInfo(study, study.SortedSeries));
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(null, Strings.MainForm0021, study != null ? study.Model.GetContext() : null, ex);
				}
			}

			try
			{
				App.Instance.ServiceProvider.Resolve<IStudyOpener>().Open(SortStudies(studyInfo), false);
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, Strings.MainForm0021, null, ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}
		#endregion
		#region ISavePreferences Members

		/// <summary>
		/// Writes the window's location, state and background color into the preferences. A
		/// minimized state is not saved, and the size is saved only in the Normal state, so a
		/// maximized or minimized size never replaces the last normal size.
		/// </summary>
		public void SavePreferences(Preferences preferences)
		{
			MainFormPreferences mainForm = preferences.General.MainFormPreferences;
			mainForm.Location = this.Location;
			if (this.WindowState != FormWindowState.Minimized)
				mainForm.WindowState = this.WindowState;

			// When the viewer is minimized when it exits, w&h are set to 0.
			//  This is an invalid window size and prevents the viewer from restoring, so don't save it
			// 	Add note: We only save the 'normal' size of the window
			//		Also changedto mainForm.Size to fix Bug 1543
			if (this.WindowState == FormWindowState.Normal)
			{
				mainForm.Size = this.Size;
			}

			mainForm.BackgroundColor = this._backgroundColor.ToArgb();
		}


		#endregion
		#region Loading/Saving Preferences
		/// <summary>
		/// Applies the saved window placement, drag distance and background color, then
		/// reconfigures the monitors. A saved location of (0, 0) leaves the start position as
		/// designed; any other location switches to manual placement. A saved Minimized state is
		/// not applied.
		/// </summary>
		private void OnGeneralPreferencesLoaded(object sender, EventArgs e)
		{
			this.Location = App.Instance.Preferences.General.MainFormPreferences.Location;
			if (this.Location.X != 0 || this.Location.Y != 0)
			{
				this.StartPosition = FormStartPosition.Manual;
			}
			this.Size = App.Instance.Preferences.General.MainFormPreferences.Size;
			if (App.Instance.Preferences.General.MainFormPreferences.WindowState != FormWindowState.Minimized)
				this.WindowState = App.Instance.Preferences.General.MainFormPreferences.WindowState;


			DicomImageControl.DragFudgeFactor = App.Instance.Preferences.General.MinMouseDragDistance;
			this._backgroundColor = System.Drawing.Color.FromArgb(App.Instance.Preferences.General.MainFormPreferences.BackgroundColor);

			this.ConfigureDisplayMonitors();
		}

		/// <summary>
		/// Rebuilds the study browser menus from the tool preferences. Old top-panel strips are
		/// hidden, disabled and removed. The menu set is configured as one locked, stretched,
		/// non-dockable menu with the current shortcuts and disabled commands, applied to this form
		/// and converted to the browser view menu. The method also registers for orbital menu
		/// messages.
		/// </summary>
		private void OnToolPreferencesLoaded(object sender, EventArgs e)
		{
			try
			{
				foreach (Control ctrl in this._toolStripContainer1.TopToolStripPanel.Controls)
				{
					ctrl.Visible = false;
					ctrl.Enabled = false;
				}

				this._toolStripContainer1.TopToolStripPanel.Controls.Clear();
			}
			catch (ArgumentException) { }  //This can happen intermittently and when it does the menus are corrupted and look deformed(top menu missing)
			this._toolStripContainer1.TopToolStripPanel.MouseClick += App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.CustomMenu_MouseClick;

			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.SetDisabledItemsList(App.Instance.DisabledCommands);
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.MaxMenus = 1;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.LoadMainMenu("MainForm");
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UpdateShortcuts((App.Instance.Preferences.Keyboard.GetStudyBrowserItemToKeyDictionary()));

			// Detach then attach, so repeated preference loads leave exactly one MenuChanged
			// handler from this form.
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.MenuChanged -= this.OnMenuChange;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.MenuChanged += this.OnMenuChange;

			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.Stretch = true;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.Dockable = false;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.Locked = true;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ToolBarsChanged = true;
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UserCanChangeMenus = false; //NRG-4081 Add toolbar/menu context menu option

			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ChangeMenu(this);

			ConvertMainMenuToStudyBrowserViewMenu();

			OrbitalOutgoingMediator.Instance.Register(OrbitalOutgoingMessages.CollectionChanged, OnOrbitalMenuCollectionChanged);
			OrbitalOutgoingMediator.Instance.Register(OrbitalOutgoingMessages.OnResetRadiusMode, OnResetRadiusMode);
		}

		private void ConvertMainMenuToStudyBrowserViewMenu()
		{
			var menus = App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar;
			menus.MainMenu.ConvertToStudyBrowserViewMenu(menus);
		}

		/// <summary>
		/// Only an int payload changes the stored orbital mode; anything else is ignored.
		/// </summary>
		private void OnResetRadiusMode(object obj)
		{
			if (obj is int)
				App.Instance.Preferences.OrbitalMenuPrefs.Mode = (int)obj;
		}

		/// <summary>
		/// Turns the orbital menu items sent by the menu back into preference categories, keeping
		/// the current mode. The preference-loaded handler is detached during the rebuild and
		/// reattached in finally, so any preference-loaded event raised meanwhile does not reach
		/// it. Any failure is rethrown, wrapped with a fixed message.
		/// </summary>
		private void OnOrbitalMenuCollectionChanged(object obj)
		{
			try
			{
				App.Instance.Preferences.OrbitalMenuPerferenceLoadedEvent -= OnOrbitalMenuPreferencesLoaded;

				var orbitalMenus = obj as List<OrbitalMenuCommandItem>;

				if (orbitalMenus != null)
				{
					var orbitalMenuPrefs = new AppCore.Options.OrbitalMenuPreferences();
					var allSettings = new List<OrbitalMenuCategory>();
					foreach (var orbitalMenuItem in orbitalMenus)
					{
						// A missing brush becomes Transparent. A brush that is not a
						// SolidColorBrush makes the cast throw, which ends in the wrapped
						// exception.
						var orbitalMenuCategory = new OrbitalMenuCategory
						{
							CategoryName = orbitalMenuItem.CommandIdentifier,
							Color = orbitalMenuItem.Brush == null ? Colors.Transparent : ((SolidColorBrush) orbitalMenuItem.Brush).Color
						};
						orbitalMenuCategory.ChildNodes = FillInOrbitalMenuItems(orbitalMenuItem);
						allSettings.Add(orbitalMenuCategory);
					};
					orbitalMenuPrefs.OrbitalMenuCategories = allSettings;
					orbitalMenuPrefs.Mode = App.Instance.Preferences.OrbitalMenuPrefs.Mode;
					App.Instance.Preferences.OrbitalMenuPrefs = orbitalMenuPrefs;

				}
			}
			catch (Exception e)
			{
				throw new Exception("Orbital menu preference failed to update.", e);
			}
			finally
			{
				App.Instance.Preferences.OrbitalMenuPerferenceLoadedEvent += OnOrbitalMenuPreferencesLoaded;
			}
		}

		/// <summary>
		/// Recursively copies child commands into preference items. A null child list gives an
		/// empty list, and a child's own children are copied only when there is at least one.
		/// </summary>
		private List<OrbitalMenuItem> FillInOrbitalMenuItems(OrbitalMenuCommandItem orbitalMenuItem)
		{
			if (orbitalMenuItem.ChildrenCommands == null) return new List<OrbitalMenuItem>();

			try
			{
				var childNodes = new List<OrbitalMenuItem>();
				foreach (var orbitalMenuCommandItem in orbitalMenuItem.ChildrenCommands)
				{
					var orbitalMenuChildItem = new OrbitalMenuItem
					{
						CommandIdentifier = orbitalMenuCommandItem.CommandIdentifier,
						Color = orbitalMenuCommandItem.Brush != null ? ((SolidColorBrush) orbitalMenuCommandItem.Brush).Color : Colors.Transparent
					};
					if (orbitalMenuCommandItem.ChildrenCommands != null && orbitalMenuCommandItem.ChildrenCommands.Count > 0)
						orbitalMenuChildItem.ChildNodes = FillInOrbitalMenuItems(orbitalMenuCommandItem);
					childNodes.Add(orbitalMenuChildItem);
				}

				return childNodes;
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Orbital menu preference failed to update."), e);
			}
		}

		private void OnOrbitalMenuPreferencesLoaded(Object sender, EventArgs e)
		{
			// The orbital menu is a WPF window: where WPF is not installed (Mono) there is none to
			// feed, and the method that builds its WPF items cannot load.
			try { SendPreferencesToOrbitalMenu(); }
			catch (System.IO.FileNotFoundException) { }
			// A mode of −1 or lower disables the orbital menu in the general preferences, and 0 or
			// above enables it. This line runs even when sending the preferences threw the ignored
			// exception.
			App.Instance.Preferences.General.OrbitalMenuEnabled = App.Instance.Preferences.OrbitalMenuPrefs.Mode > -1;
		}

		/// <summary>
		/// Converts the saved orbital categories into command items with parent links and brushes,
		/// and sends them with the mode to the orbital menu. With no categories it first asks for
		/// defaults. Null categories are skipped, and a null color gives a null brush.
		/// </summary>
		private void SendPreferencesToOrbitalMenu()
		{
			if (App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories == null || App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories.Count == 0)
			{ //Fallback edge case setting
				OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.OnLoadDefaultPreferences, null);
			}
			var jsonMessage = new List<OrbitalMenuCommandItem>();
			foreach (var category in App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories)
			{
				if (category != null)
				{
					var categoryCommand = new OrbitalMenuCommandItem
					{
						CommandIdentifier = category.CategoryName,
						DisplayText = category.CategoryName,
						Brush = category.Color == null ? null : new SolidColorBrush(category.Color.Value)
					};
					categoryCommand.ChildrenCommands = new List<OrbitalMenuCommandItem>();
					foreach (var childCommandItem in category.ChildNodes)
					{
						var childCommand = new OrbitalMenuCommandItem()
						{
							CommandIdentifier = childCommandItem.CommandIdentifier,
							Parent = categoryCommand,
							Brush = childCommandItem.Color == null ? null : new SolidColorBrush(childCommandItem.Color.Value)
						};
						// Children below the second level are converted by
						// FillInOrbitalCommandItems. A child with no children gets a null list,
						// not an empty one.
						childCommand.ChildrenCommands = childCommandItem.ChildNodes.Count > 0 ? FillInOrbitalCommandItems(childCommandItem, childCommand) : null;
						categoryCommand.ChildrenCommands.Add(childCommand);
					}
					jsonMessage.Add(categoryCommand);
				}
			};
			var orbitalMessage = new OrbitalIncomingPrefMessage
			{
				Menus = jsonMessage,
				Mode = App.Instance.Preferences.OrbitalMenuPrefs.Mode
			};
			OrbitalIncomingMediator.Instance.NotifyColleagues(OrbitalIncomingMessages.OrbitalMenuPreferencesLoadedEvent, orbitalMessage);
		}

		/// <summary>
		/// Converts in the opposite direction to FillInOrbitalMenuItems, recursing through
		/// ChildNodes and setting each new command's Parent to the command passed in.
		/// </summary>
		public static List<OrbitalMenuCommandItem> FillInOrbitalCommandItems(OrbitalMenuItem orbitalMenuItem,
				OrbitalMenuCommandItem parent)
		{
			var childNodes = new List<OrbitalMenuCommandItem>();
			foreach (var childNode in orbitalMenuItem.ChildNodes)
			{
				var childCommand = new OrbitalMenuCommandItem()
				{
					CommandIdentifier = childNode.CommandIdentifier,
					Parent = parent,
					Brush = childNode.Color == null ? null : new SolidColorBrush(childNode.Color.Value)
				};

				if (childNode.ChildNodes != null && childNode.ChildNodes.Count > 0)
				{
					childCommand.ChildrenCommands = FillInOrbitalCommandItems(childNode, childCommand);
				}

				childNodes.Add(childCommand);
			}
			return childNodes;
		}

		#endregion
		/// <summary>
		/// Passes the sync request straight to the viewer.
		/// </summary>
		public void SyncWithImage(ImageDocumentViewModel refDoc,
				int refSlot,
				bool onlyCorrespondingSlot,
				Vector3D refPoint,
				Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete.ImageSlotManager imageLayout)
		{

			this._dicomViewer.SyncWithImage(refDoc, refSlot, onlyCorrespondingSlot, refPoint, imageLayout);
		}

		/// <summary>
		/// DisposeProviders runs only on an explicit Dispose, not on finalization.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
						if (_components != null)
							_components.Dispose();

						DisposeProviders();
					
			}

			base.Dispose(disposing);
		}

		protected override void AutoHide()
		{
			base.AutoHide();
		}

		/// <summary>
		/// Auto-hide is also blocked while the form owns other forms or while a dialog shown
		/// through ShowForm is open.
		/// </summary>
		protected override bool CanHide
		{
			get
			{
				return base.CanHide && this.OwnedForms.Length == 0 && !App.Instance.ErrorRequiresAttention;
			}
		}


		/// <summary>
		/// Chooses the start-up open path. Limited-use mode opens the token user's studies;
		/// otherwise the studies named on the command line are opened.
		/// </summary>
		public void OpenInitialStudies()
		{
			if (App.Instance.IsRunningLimitedUseMode)
				OpenStudiesUsingLimitedUseToken();
			else
				OpenFromCommandLine();
		}

		/// <summary>
		/// Optionally creates and authenticates a retrieve datasource from the command line, then
		/// opens the studies of every authenticated limited-use source. One study opens directly,
		/// and several show the picker. Errors are logged per source and the next source is tried.
		/// If no source had any study, a message box says so.
		/// </summary>
		private void OpenStudiesUsingLimitedUseToken()
		{
			Arguments commandLine = App.CommandLine;

			if (commandLine.ContainsKey(IntegrationParameters.RetrieveServerURI.ToString()))
			{
				if (commandLine.ContainsKey(IntegrationParameters.RetrieveServicePort.ToString()))
				{
					int numDatasources = App.Instance.DataSources.OnlineSources.Count();
					// UInt16.Parse throws for a port that is not a whole number from 0 to 65535,
					// and that exception leaves this method.
					var retrieveDataSource = App.Instance.DataSources.CreateDataSource(App.CommandLine[IntegrationParameters.RetrieveServerURI.ToString()], UInt16.Parse(App.CommandLine[IntegrationParameters.RetrieveServicePort.ToString()].ToString()));

					// A changed count of online sources means CreateDataSource added a source,
					// which is then kept out of the saved preferences.
					if (App.Instance.DataSources.OnlineSources.Count() != numDatasources)
					{
						retrieveDataSource.ShouldSaveToPreferences = false;
					}

					if (!retrieveDataSource.Authenticated)
					{
						retrieveDataSource.Authenticate();
					}
				}
			}

			var limitedUseHostDatasources = App.Instance.DataSources.Sources.Where(source => source.Authenticated && source.AuthToken != null && source.AuthToken.UserInformation != null && source.AuthToken.UserInformation.IsLimitedUse);

			bool anyStudiesFound = false;
			foreach (var source in limitedUseHostDatasources)
			{
				try
				{
					// An empty filter is passed, so no patient, accession or study UID limits the
					// search here.
					PatientStudiesFilter filter = new PatientStudiesFilter();

					// Read in patient studies
					var studiesForLimitedUseUserName = source.PatientData.FindStudies(filter);
					if (studiesForLimitedUseUserName.Count() > 1)
					{
						anyStudiesFound = true;
						var patientStudies = new List<BrowserStudyModel>();
						foreach (var study in studiesForLimitedUseUserName)
						{
							patientStudies.Add(study.ToBrowserStudyModel(source.SourceName));
						}

						PromptUserForStudyToOpen(patientStudies);
					}
					else if (studiesForLimitedUseUserName.Count() == 1)
					{
						anyStudiesFound = true;
						PatientStudyItem patientStudyItem = new PatientStudyItem(source, studiesForLimitedUseUserName.First());
						App.Instance.MainForm.Open(new[] { patientStudyItem }, false);
					}
				}
				catch (Exception exception)
				{
					Instrumentation.Logging.Default.Error(Strings.CannotOpenStudyFromURL, exception);
				}
			}

			if (!anyStudiesFound)
			{
				MessageBox.Show(Strings.LimitedURLNoStudiesFound);
			}
		}

		/// <summary>
		/// Opens studies named on the command line by patient, accession or study UID; without at
		/// least one non-empty value it returns at once. The source is the named datasource, or a
		/// retrieve source built from URI and port, or else the primary archive, which must be
		/// available. Any failure, including no matching study, is shown as an error.
		/// </summary>
		private static void OpenFromCommandLine()
		{
			Arguments commandLine = App.CommandLine;

			if (!(commandLine.ContainsKey(IntegrationParameters.PatientUID.ToString()) &&
					!string.IsNullOrEmpty(commandLine[IntegrationParameters.PatientUID.ToString()]))
			&&
			!(commandLine.ContainsKey(IntegrationParameters.Accession.ToString()) &&
					!string.IsNullOrEmpty(commandLine[IntegrationParameters.Accession.ToString()])) &&
					!(commandLine.ContainsKey(IntegrationParameters.StudyUID.ToString()) &&
					!string.IsNullOrEmpty(commandLine[IntegrationParameters.StudyUID.ToString()])))
				return;

			DataSource source = App.Instance.DataSources.PrimaryArchive;
			try
			{
				if (commandLine.ContainsKey(IntegrationParameters.DatasourceName.ToString()))
				{
					source = App.Instance.DataSources.FindByName(App.CommandLine[IntegrationParameters.DatasourceName.ToString()]);
					if (source == null)
						throw new Exception(string.Format(Strings.R_MainForm0103, App.CommandLine[IntegrationParameters.DatasourceName.ToString()]));
				}
				else if (commandLine.ContainsKey(IntegrationParameters.RetrieveServerURI.ToString()) &&
						commandLine.ContainsKey(IntegrationParameters.RetrieveServicePort.ToString()))
					source = App.Instance.DataSources.CreateDataSource(App.CommandLine[IntegrationParameters.RetrieveServerURI.ToString()], UInt16.Parse(App.CommandLine[IntegrationParameters.RetrieveServicePort.ToString()].ToString()));
				else if (!App.Instance.DataSources.IsPrimaryArchiveAvailable)
					throw new ApplicationException(Strings.MainForm0022);

				PatientStudiesFilter filter = new PatientStudiesFilter();

				// Each parameter present on the command line narrows the filter. An empty
				// Accession or StudyUID value is later ignored by the exact-match checks in Open.
				if (commandLine.ContainsKey(IntegrationParameters.StudyUID.ToString()))
				{
					filter.StudyUID = commandLine[IntegrationParameters.StudyUID.ToString()];
				}
				if (commandLine.ContainsKey(IntegrationParameters.Accession.ToString()))
				{
					filter.Accession = commandLine[IntegrationParameters.Accession.ToString()];
				}
				if (commandLine.ContainsKey(IntegrationParameters.PatientGroup.ToString()))
				{
					filter.PatientGroup = new[] { commandLine[IntegrationParameters.PatientGroup.ToString()] };
				}
				if (commandLine.ContainsKey(IntegrationParameters.PatientUID.ToString()))
				{
					filter.PatientID = commandLine[IntegrationParameters.PatientUID.ToString()];
				}
				Open(new[] { source }, filter);
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(source, Strings.MainForm0023,
						new PatientContext() { PatientGroup = IntegrationParameters.PatientGroup.ToString(), PatientID = IntegrationParameters.PatientUID.ToString() }, ex);
			}
		}

		protected override void OnContextMenuChanged(EventArgs e)
		{
			e.ToString();
			base.OnContextMenuChanged(e);
		}

	#region Protected Methods

	const int SW_SHOW = 5;
	const int SW_RESTORE = 9;

	[DllImport("user32.dll", EntryPoint = "GetLastActivePopup")]
	private static extern IntPtr GetLastActivePopup(IntPtr handle);

	[DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
	private static extern bool IsWindowVisible(IntPtr handle);

	[DllImport("user32.dll", EntryPoint = "IsWindowEnabled")]
	private static extern bool IsWindowEnabled(IntPtr handle);

	[DllImport("User32", EntryPoint = "SetForegroundWindow")]
	private static extern int SetForegroundWindow(IntPtr hwnd);

	[DllImport("User32.DLL", EntryPoint = "ShowWindow")]
	private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

	/// <summary>
	/// Before normal handling, sets AllowClose for message 0x0011, and for message 0x0112 when
	/// wParam is 0xF020 and lParam is 0. Nothing in this class sets AllowClose back to false, and
	/// base.WndProc still processes every message.
	/// </summary>
	protected override void WndProc(ref System.Windows.Forms.Message m)
	{
	  long wParam = m.WParam.ToInt64();
	  long lParam = m.LParam.ToInt64();
	  if (0x0011 == m.Msg) { AllowClose = true; }
	  if (0x0112 == m.Msg
		  && 0xF020 == wParam
		  && 0x00 == lParam)
	  {
		AllowClose = true;
	  }
	  base.WndProc(ref m);

	}

	#endregion
	#region OnFormClosed

		/// <summary>
		/// Raises the Closed event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnClosed(EventArgs e)
		{
			// Set first, so Exit, which called Close, sees a completed close. The steps run in
			// this order: wait for print jobs, notify the browser, end background tasks, save
			// preferences, stop datasource testing and save sources when licensed, delete the temp
			// cache, remove menus, log out, then unhook the viewer and flush analysis and logging.
			// Each guarded step reports its own error, so later steps still run.
			_closed = true;
			this.Cursor = Cursors.WaitCursor;
			ShowStatus(Strings.R_MainForm0107, true);

			if (PrintBackgroundTask.HasActivePrintJobs)
			{
				ShowStatus(Strings.R_MainForm0108, true);
				PrintBackgroundTask.WaitForPrintJobs();
			}

			ShowStatus(Strings.R_MainForm0109, true);
			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplicationExiting, null);
			BackgroundTask.EndAllTasks();

			#region Save Preferences
			try
			{
				//Save User Preferences
				App.Instance.MainForm.ShowStatus(Strings.R_MainForm0105, true);
				App.Instance.Preferences.Save();

			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, Strings.MainForm0043, null, ex);
			}
			#endregion

			if (App.Instance.ServiceProvider.Resolve<ILicenseManager>().IsAuthorized(ViewerFeatures.DataSources))
			{
				#region Stop Searching for Online Datasources
				try
				{
					ShowStatus(Strings.StoppingDataSourceTests, true);
					App.Instance.DataSourceTester.Stop();
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(null, Strings.ErrorStoppingDataSourceTests, null, ex);
				}
				#endregion
				try
				{
					ShowStatus(Strings.R_MainForm0149, true);
					App.Instance.DataSources.SavePreferredDatasources();
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(null, Strings.R_MainForm0150, null, ex);
				}
				#region Saving DataSource Settings
				try
				{
					ShowStatus(Strings.R_MainForm0110, true);
					App.Instance.DataSources.Save();
				}
				catch (Exception ex)
				{
					App.Instance.ShowError(null, Strings.MainForm0044, null, ex);
				}
				#endregion
			}

			#region Delete Temp folder in Cache
			// The cache folder is deleted only when images are not being cached and the app is not
			// in CD mode.
			if (!App.Instance.CacheImages && Directory.Exists(Meltavex.Libraries.DicomFileSystem.Instance.CacheDirectory) && !App.Instance.IsCdMode)
			{
				try
				{
					ShowStatus(Strings.DeletingTempImageCache, true);
					Directory.Delete(Meltavex.Libraries.DicomFileSystem.Instance.CacheDirectory, true);
				}
				catch (Exception ex)
				{
					string cacheDirectory = Meltavex.Libraries.DicomFileSystem.Instance.CacheDirectory != null ? Meltavex.Libraries.DicomFileSystem.Instance.CacheDirectory : "";
					App.Instance.ShowError(null, "Error deleting temporary image cache.", new Instrumentation.Logging.Context("CacheDirectory", cacheDirectory), ex);
				}
			}
			#endregion
			ShowStatus(Strings.CleaningUpMenus, true);
			App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.RemoveMenusForForm(0);

			#region Log Out
			try
			{
				ShowStatus(Strings.LoggingOut, true);
				App.Instance.DataSources.Logout();
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, "Error logging out current user.", null, ex);
			}
			#endregion
			// Shut down viewer
			ShowStatus(null, true);
			this.Cursor = Cursors.Default;
			base.OnClosed(e);
			// Viewer events are removed after base.OnClosed, so no handler here runs against a
			// closed form.
			if (this._dicomViewer != null)
			{
				// Unsubscribe all outside event handlers and anything else that might call into
				// the viewer after the viewer is closed
				this._dicomViewer.StudyOpening -= this.OnStudyOpening;
				this._dicomViewer.StudyOpened -= this.OnStudyOpened;
				this._dicomViewer.StudyClosed -= this.OnStudyClosed;
				this._dicomViewer.StudyClosing -= this.OnStudyClosing;
			}
			App.Instance.AnalysisService.Publish();

			ShowStatus(Strings.WaitingForBackgroundProcesses, true);
			Instrumentation.Logging.Default.Dispose();

			ShowStatus(Strings.CleaningUpOrphanedFiles, true);
			Meltavex.Common.DicomData.DicomFile.CleanupTempFolder();
		}



		#endregion
		#region LoadDirectory

		/// <summary>
		/// Depth-first: a folder's files are loaded before its subfolders. An error in a single
		/// file is recorded and loading goes on. An error listing a folder itself is thrown to the
		/// caller, which OpenDirectory reports.
		/// </summary>
		private void LoadDirectory(string path, ArrayList studies, ref Exception error)
		{
			foreach (string file in Directory.GetFiles(path))
			{
				this.LoadFile(file, studies, ref error);
			}

			foreach (string dir in Directory.GetDirectories(path))
			{
				this.LoadDirectory(dir, studies, ref error);
			}
		}

		#endregion
		#region LoadFile

		/// <summary>
		/// Loads one file into the shared study list, merging by study and series. An image gets an
		/// image document in a display set matched by series instance UID. Any other dataset gets a
		/// dataset document in a dataset series matched by equality. All files are filed under the
		/// default offline datasource. A failure is logged and stored in error, so after many files
		/// only the last failure remains.
		/// </summary>
		private void LoadFile(string fileName, ArrayList studies, ref Exception error)
		{
			try
			{
				Meltavex.Common.DicomData.DicomFile dataset = Meltavex.Common.DicomData.DicomFile.FromFile(fileName);

				if(DicomDataset.DatasetType.Image == new NRGeneralSeriesModuleIOD(dataset.DataSet).SeriesType())
				{
					ImageDicomFileDocumentViewModel image =
					       new ImageDicomFileDocumentViewModel(new ImageDicomFileDocument(dataset));
	
					PACS.Data.DataSource source = App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName);
					StudyDocumentViewModel study = new StudyDocumentViewModel(new DicomFile(image.Model.DicomFile, RequiredTags.None, false, false), source);

					// Matching uses the view model's equality, so a second file of the same study
					// joins the study already in the list instead of adding a duplicate.
					int existingStudyIndex = studies.IndexOf(study);
					if (existingStudyIndex >= 0)
					{
						study = (StudyDocumentViewModel)studies[existingStudyIndex];
					}
					else
					{
						studies.Add(study);
					}

					DisplaySetDocumentViewModel series = new DisplaySetDocumentViewModel(study,
					       new DicomFile(image.Model.DicomFile, RequiredTags.None, false, false));

					List<DisplaySetDocumentViewModel> orderedSeries = study.Series;
					int existingSeriesIndex = orderedSeries.FindIndex(s => ((string)s.InstanceUID == (string)series.InstanceUID));

					if (existingSeriesIndex >= 0)
					{
						series = orderedSeries[existingSeriesIndex];
					}
					else
					{
						study.AddSeries(series);
					}

					ImageDocumentViewModel displayController = new ImageDocumentViewModel(series, image, 0);
					series.AddImage(displayController);
				}
				else
				{
					PACS.Data.DataSource source = App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName);
					DicomFile file = new DicomFile(fileName, RequiredTags.Dataset, true);
					StudyDocumentViewModel study = new StudyDocumentViewModel(file, source);

					int existingStudyIndex = studies.IndexOf(study);
					if (existingStudyIndex >= 0)
					{
						study = (StudyDocumentViewModel)studies[existingStudyIndex];
					}
					else
					{
						studies.Add(study);
					}

					DatasetSeriesDocumentViewModel series = new DatasetSeriesDocumentViewModel(study);
					List<DatasetSeriesDocumentViewModel> orderedSeries = study.DatasetSeriesList;

					int existingSeriesIndex = orderedSeries.IndexOf(series);
					if (existingSeriesIndex >= 0)
					{
						series = orderedSeries[existingSeriesIndex];
					}
					else
					{
						study.AddDatasetSeries(series);
					}

					DatasetDocumentViewModel displayController = new DatasetDocumentViewModel(series, file);
					series.AddDataset(displayController);
				}
			}
			catch (Exception ex)
			{
				Instrumentation.Logging.Default.Verbose(Strings.MainForm0045, ex);
				error = ex;
			}
		}

		#endregion
		#region FindRelatedStudies
		/// <summary>
		/// Finds one older related study for the given study, or prompts for one. With multi-source
		/// matching, each matching online source is asked for at most one study within 3
		/// differences, and the newest result is kept, preferring the study's own source on a tie.
		/// Otherwise only the study's own source is asked. If none is found and the preference is
		/// set, PromptForRelatedStudies is tried. Errors are shown, and the results gathered so far
		/// are returned.
		/// </summary>
		private PatientStudyItem[] FindRelatedStudies(PatientStudyItem studyItem)
		{
			List<PatientStudyItem> resultsList = new List<PatientStudyItem>();

			try
			{
				if (studyItem.DataSource != null)
				{
					var relatedStudyData = new RelatedPatientStudyData
					{
						PatientGroup = studyItem.Data.PatientGroup,
						PatientID = studyItem.Data.PatientID,
						StudyUID = studyItem.Data.StudyUID,
						Modality = studyItem.Data.Modality,
						AnatomicalArea = studyItem.Data.AnatomicalArea,
						StudyDate = studyItem.Data.StudyDate
					};

					PatientStudyItem patientStudyItem = null;

					if (studyItem.DataSource.MultiSourcePatientMatchingEnabled)
					{
						foreach (var dataSource in App.Instance.DataSources.MultiSourcePatientMatchingOnlineSources)
						{
							var patientData = dataSource.PatientData;
							var relatedStudies = patientData.ReadOlderRelatedPatientStudies(relatedStudyData, new RelatedStudyCriteria
							{
								MaxDiffs = 3,
								NumberOfStudies = 1
							});
							foreach (var relatedStudyInfo in relatedStudies)
							{
								patientStudyItem = new PatientStudyItem(dataSource, relatedStudyInfo);
								resultsList.Add(patientStudyItem);
							}
						}

						// Example: B on day 12 from another source, C on day 12 from the study's
						// own source and A on day 10 sort as B, C, A. Day 12 is newest, and C is
						// from the own source, so C is kept. Without C, B would be kept.
						resultsList = resultsList.OrderByDescending(s => s.Data.StudyDate).ToList();

						if (resultsList.Count() > 0)
						{
							var mostRecentDateTime = resultsList[0].Data.StudyDate;
							var allMostRecentStudyItems = resultsList.Where(o => (o.Data.StudyDate == mostRecentDateTime && o.DataSource == studyItem.DataSource));
							if (allMostRecentStudyItems.Count() > 0)
							{
								resultsList = allMostRecentStudyItems.Take(1).ToList();
							}
							else
							{
								resultsList = resultsList.Take(1).ToList();
							}
						}
					}
					else
					{
						var patientData = studyItem.DataSource.PatientData;

						var relatedStudies = patientData.ReadOlderRelatedPatientStudies(relatedStudyData, new RelatedStudyCriteria
						{
							MaxDiffs = 3,
							NumberOfStudies = 1
						});
						foreach (var relatedStudyInfo in relatedStudies)
						{
							patientStudyItem = new PatientStudyItem(studyItem.DataSource, relatedStudyInfo);
							resultsList.Add(patientStudyItem);
						}
					}

					// patientStudyItem stays null only when no source returned a related study.
					if (patientStudyItem == null && App.Instance.Preferences.General.PromptForRelatedStudies)
					{
						var promptedRelatedStudies = PromptForRelatedStudies(studyItem);
						if (promptedRelatedStudies != null)
							resultsList.AddRange(promptedRelatedStudies);
					}
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(Strings.R_MainForm0049, ex,
				     Strings.ErrorFindingOlderStudiesMsg);
			}

			return resultsList.ToArray();
		}


		/// <summary>
		/// Shows patient history in the active light box; with no active light box nothing happens.
		/// </summary>
		private void ShowPatientHistoryForm(StudyDocumentViewModel study)
		{
			if (this.DicomViewer.ActiveWorkspace.ActiveLightbox != null)
			{
				this.DicomViewer.ActiveWorkspace.ActiveLightbox.ShowPatientHistory(study, false);
			}
		}

		/// <summary>
		/// If the patient has more than one study and a light box is active, it shows the patient
		/// history with the second argument true and returns null. In every other case it returns
		/// an empty array. Failures are rethrown as ApplicationException.
		/// </summary>
		private PatientStudyItem[] PromptForRelatedStudies(PatientStudyItem studyItem)
		{
			try
			{
				ArrayList resultsArray = new ArrayList();
				if (studyItem.DataSource != null)
				{
					var patientData = studyItem.DataSource.PatientData;

					List<PatientStudyInfo> studies = patientData.ReadPatientStudiesForPatient(new PatientIdentifier() { PatientID = studyItem.Data.PatientID, PatientGroup = studyItem.Data.PatientGroup });

					if (studies != null && studies.Count > 1 && this.DicomViewer.ActiveWorkspace.ActiveLightbox != null)
					{
						StudyDocumentViewModel study = new StudyDocumentViewModel(studyItem);
						this.DicomViewer.ActiveWorkspace.ActiveLightbox.ShowPatientHistory(study,true);

						return null;
					}
				}
				return (PatientStudyItem[])resultsArray.ToArray(typeof(PatientStudyItem));
			}
			catch (Exception ex)
			{
				throw new ApplicationException(Strings.R_MainForm0095, ex);
			}
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Comparer for ordering studies by date: newest first when new studies go on the left,
		/// oldest first otherwise. CurrentStudy is passed to it.
		/// </summary>
		private IComparer StudyComparer
		{
			get
			{
				if (App.Instance.Preferences.General.NewStudiesOnLeft)
					return new StudyDocumentViewModel.StudyDateDescWithPIDComparer(this.CurrentStudy);
				else
					return new StudyDocumentViewModel.StudyDateAscWithPIDComparer(this.CurrentStudy);
			}
		}

		/// <summary>
		/// One-shot: the timer stops itself, and the browser appears only if the mouse is still
		/// within 4 pixels of the left or right viewable edge.
		/// </summary>
		private void OnTimerPopupTick(object sender, EventArgs e)
		{
			_timerPopup.Enabled = false;

			if (this.IsPointNearSideEdge(System.Windows.Forms.Control.MousePosition))
			{
				this.ShowStudyBrowser();
			}
		}

		/// <summary>
		/// A command in the item's Tag runs only if CanExecute allows it. Items without a command
		/// go to the ToolManager.
		/// </summary>
		private void OnToolStripItemClick(object sender, EventArgs e)
		{
			System.Windows.Input.ICommand command = (sender as ToolStripItem).Tag as System.Windows.Input.ICommand;
			if (command != null)
			{
				if (command.CanExecute(null))
				{
					command.Execute(null);
				}
			}
			else if (this._toolManager != null)
				this._toolManager.ProcessToolStripItemClick(null, sender as ToolStripItem);
		}

		/// <summary>
		/// Normal-state sizes are written to the preferences only after OnLoad, which keeps the
		/// saved size current even before SavePreferences runs.
		/// </summary>
		private void OnSizeChanged(object sender, System.EventArgs e)
		{
			this.SyncWindowStates();

			if (_allowSizeChanges && WindowState == FormWindowState.Normal)
			{
				App.Instance.Preferences.General.MainFormPreferences.Size = this.Size;
			}
		}

		private void OnLocationChanged(object sender, EventArgs e)
		{

		}
		#endregion
		/// <summary>
		/// Whenever this form is not minimized, the viewer's active workspace is set back to the
		/// Normal state.
		/// </summary>
		private void SyncWindowStates()
		{
			if (WindowState != FormWindowState.Minimized)
			{

				this._dicomViewer.ActiveWorkspace.WindowState = FormWindowState.Normal;    // 5111
			}


		}

		#region ClientSync Service Integration

		/// <summary>
		/// Connects to the client sync service through .NET Remoting; CD mode skips it.
		/// Activator.GetObject only creates a proxy, so the ClearOpenStudyUIDs call is what first
		/// reaches the service, and it fails when the service is absent. New images from the
		/// service pass through the wrapper into InsertFile, which moves them to the UI thread. On
		/// failure the notifier is null and the error is logged.
		/// </summary>
		private void ConnectToClientSyncService()
		{
			if (App.Instance.IsCdMode) return;

			//Connect to Sync Server
			try
			{
				_clientSyncNotifier = (IViewerNotifier)Activator.GetObject(typeof(IViewerNotifier),
				                                                           string.Format(Strings.MainForm0051, App.Instance.AppSettings.ClientSyncPort));

				_clientSyncNotifier.ClearOpenStudyUIDs();

				_clientSyncNotifier.NewImageReceived += _viewerNotifierWrapper.LocallyHandleNewImageReceived;
				_viewerNotifierWrapper.NewImageReceived += InsertFile;
			}
			catch (Exception ex)
			{
				_clientSyncNotifier = null;
				Instrumentation.Logging.Default.Verbose(Strings.MainForm0052, ex);
			}

		}

		#endregion
		/// <summary>
		/// Starts the optional providers after clearing any external display providers. Each starts
		/// in its own try, so one failing provider does not stop the rest. 3D, MPR and fusion
		/// failures show errors, dictation failures are silent, and CD burning, cardio and
		/// mammography failures show warnings. Rendering starts between CD burning and cardio.
		/// Cardio study notifications are hooked into the viewer, and mammography is added as an
		/// external display provider.
		/// </summary>
		private void InitializeProviders()
		{
			this.DicomViewer.ClearExternalDisplayProviders();


			try
			{
				if (Viewer3DProviders.IsAvailable)
					Viewer3DProviders.Initialize();
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, Strings.R_MainForm0111, null, ex);
			}

			try
			{
				if (ViewerMprProviders.IsAvailable)
					ViewerMprProviders.Initialize();
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, "Unable to initialize configured MPR provider.", null, ex);
			}

			try
			{
				if (FusionProviders.IsAvailable)
					FusionProviders.Initialize();
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(null, "Unable to initialize configured Fusion provider.", null, ex);
			}

			try
			{
				if (DictationProviders.IsAvailable)
					DictationProviders.Initialize();
			}
			catch (Exception)
			{
			}

			try
			{
				if (CDBurningProviders.IsAvailable)
					CDBurningProviders.Initialize();
			}
			catch (Exception ex)
			{
				App.Instance.ShowWarning(null, Strings.R_MainForm0113, null, ex, MessageBoxButtons.OK);
			}

			TryRenderInitialization();

			try
			{
				if (CardioProviders.IsAvailable)
					CardioProviders.Initialize();

				if (CardioProviders.StudyNotification != null)
				{
					this.DicomViewer.SubscribeStudyNotifications(CardioProviders.StudyNotification);
				}
			}
			catch (Exception ex)
			{
				App.Instance.ShowWarning(null, Strings.R_MainForm0140, null, ex, MessageBoxButtons.OK);
			}

			try
			{
				if (MammoProviders.IsAvailable)
				{
					MammoProviders.Initialize();
					this.DicomViewer.AddExternalDisplayProvider(MammoProviders.Current);
				}
			}
			catch (Exception ex)
			{
				App.Instance.ShowWarning(null, Strings.R_MainForm0142, null, ex, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Initializes rendering with the configured provider, retrying twice after 100-ms pauses
		/// and logging each failure, then falls back to the provider named by Strings.R_GDIPLUS.
		/// Only a failure of that fallback is shown to the user. The name is upper-cased with the
		/// fixed en-US culture and trimmed before use.
		/// </summary>
		private static void TryRenderInitialization()
		{
			string renderProvider = App.Instance.AppSettings.RenderProvider.ToUpper(ForceEnUsCultureInfo).Trim();
			try
			{
				RenderingProviders.Initialize(renderProvider);
				return;
			}
			catch (Exception ex)
			{
				try
				{
					Instrumentation.Logging.Default.Verbose(ex.Message, ex);
					Thread.Sleep(100);
					RenderingProviders.Initialize(renderProvider);
					return;
				}
				catch (Exception ex2)
				{
					try
					{
						Instrumentation.Logging.Default.Verbose(ex2.Message, ex2);
						Thread.Sleep(100);
						RenderingProviders.Initialize(renderProvider);
						return;
					}
					catch (Exception ex3)
					{
						try
						{
							Instrumentation.Logging.Default.Verbose(ex3.Message, ex3);
							renderProvider = Strings.R_GDIPLUS;
							RenderingProviders.Initialize(renderProvider);
						}
						catch (Exception exFinal)
						{
							App.Instance.ShowError(null, Strings.R_MainForm0139, null, exFinal);
						}
					}
				}
			}

		}

		/// <summary>
		/// Undoes what InitializeProviders set up for shutdown. It clears the external display
		/// providers, tears down dictation, unhooks cardio notifications and tears down cardio and
		/// mammography. Each step swallows its own errors, so the rest still run.
		/// </summary>
		private void DisposeProviders()
		{
			if (this.DicomViewer != null)
				this.DicomViewer.ClearExternalDisplayProviders();

			try { if (DictationProviders.IsAvailable) DictationProviders.TearDown(); }

			catch { }


			try
			{
				if (CardioProviders.StudyNotification != null && this.DicomViewer != null)
				{
					this.DicomViewer.UnSubscribeStudyNotifications(CardioProviders.StudyNotification);
				}

				if (CardioProviders.Current != null)
					CardioProviders.Current.TearDown();
			}

			catch { }

			try { if (MammoProviders.Current != null) MammoProviders.Current.TearDown(); }
			catch { }
		}

		/// <summary>
		/// Forwards the pending CD-mode study to the study browser as the selected study, but only
		/// once a request is waiting and the load counter has reached 2. The request is then
		/// cleared, so it is sent only once.
		/// </summary>
		public void OpenCDModeStudy()
		{
			if (_openCDStudyOperation != null && _finishedLoading >= 2)
			{
				StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedStudy, _openCDStudyOperation);
				_openCDStudyOperation = null;
			}
		}
		/// <summary>
		/// Counts one finished loading step. OpenCDModeStudy must still be called to forward a
		/// waiting study.
		/// </summary>
		public void SetFinishedLoading()
		{
			_finishedLoading++;
		}
	}
}
#pragma warning restore CA2213
