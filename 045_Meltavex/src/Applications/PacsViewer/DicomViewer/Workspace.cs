/*
 * Manages one viewer workspace: the lightbox windows held by a layout manager, the list of studies
 * open across them, and the active annotation tool with its cursor and mouse bindings. Some
 * requests that arrive while the workspace is hidden are queued and replayed in order when Visible
 * becomes true: opening a study, creating a default lightbox, and changing monitors or window
 * state. Lightbox events flow back through handlers that keep the open-study list, the description
 * and the study browser's open/closed state in step. Layout suspension is counted, and a lightbox
 * emptied while suspended is detached at once but only closed by the resume that brings the count
 * to zero.
 */
#pragma warning disable 1634, 1691

using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Drawing;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Libraries.Viewer.Extensions.Mammo;
using Meltavex.Pacs.DicomViewer;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
    /// <summary>
    /// Owns the layout manager and subscribes to its events in the constructor. Dispose clears the
    /// manager, unhooks those events and nulls the field, so Dispose must be the last call made on
    /// an instance.
    /// </summary>
    internal class Workspace : IDisposable
    {
        #region Constants

        /// <summary>
        /// Timeout in milliseconds for the "Multiple patients open" notification
        /// </summary>
        private const uint PATIENT_WARNING_TIMEOUT = 3000;

        /// <summary>
        /// Text representing an empty workspace.
        /// </summary>
        public const string EMPTY_WORKSPACE_TEXT = "[Empty]";

        #endregion Constants

        #region Members

        /// <summary>
        /// Static, so it is shared by every Workspace. CloseAllStudies sets it for the length of
        /// the bulk close and clears it in a finally block, so other code can tell that a bulk
        /// close is running.
        /// </summary>
        public static bool ClosingAllStudies = false;
        /// <summary>
        /// Holds and lays out the lightbox windows. Most members enumerate it, and it raises the
        /// add, remove, clear, activate, closing and closed events handled below.
        /// </summary>
        private LightBoxLayoutManager _lightboxLayoutManager = null;
        /// <summary>
        /// Cached patient-name text. UpdateDescription recomputes it, and the Description getter
        /// calls UpdateDescription on every read.
        /// </summary>
        private string _description = EMPTY_WORKSPACE_TEXT;
        /// <summary>
        /// Starts at the class default and can be replaced through MultiplePatientWarningTimeout.
        /// </summary>
        private uint _multiplePatientWarningTimeout = PATIENT_WARNING_TIMEOUT;
        private bool _visible = false;
        private bool _closeNonRelatedStudiesOnOpen = false;
        /// <summary>
        /// Studies opened in this workspace, in opening order. OpenStudy adds to it before the
        /// study reaches a lightbox, and the study-closed and lightbox-removed handlers remove from
        /// it. Each change is followed by NotifyStudiesStateChanged.
        /// </summary>
        private List<StudyDocumentViewModel> _openStudies = new List<StudyDocumentViewModel>();
        /// <summary>
        /// Operations requested while hidden. ApplyPendingUpdateOperations replays them in
        /// insertion order when Visible is set to true and then clears the list.
        /// </summary>
        private List<PendingUpdateInfo> _pendingUpdates = new List<PendingUpdateInfo>();
        /// <summary>
        /// -1 means nothing is saved. SelectMouseMapping stores here the click mode it overwrote in
        /// the tool click slot. The CurrentTool setter writes it back and resets this field to -1
        /// before the next tool is mapped.
        /// </summary>
        private int _previousClickMode = -1;
        /// <summary>
        /// Drag-mode counterpart of _previousClickMode, using the same -1 marker and the same save
        /// and restore cycle for the tool drag slot.
        /// </summary>
        private int _previousDragMode = -1;
        /// <summary>
        /// Last open/closed state sent to the study browser. NotifyStudiesStateChanged compares
        /// against it so a message goes out only when the list changes between empty and non-empty.
        /// </summary>
        private bool _lastStudyOpenFlag = false;

        /// <summary>
        /// Written only through the CurrentTool setter, which performs the teardown of the old tool
        /// and the setup of the new one.
        /// </summary>
        private RadiologistTool _currentTool = RadiologistTool.None;

        private Meltavex.Pacs.StudyBrowser.Controls.PresenterViewControl _favoriteViewsControl = null;
        private FavoriteViewsForm _favoriteViewsForm = null;

        /// <summary>
        /// The warning currently on screen, if any. CheckForMultiplePatientsVisible closes any
        /// earlier instance before it creates a new one, and OnLightboxClosed closes it when a
        /// lightbox closes.
        /// </summary>
        private MultiplePatientNotificationForm _multiplePatientWarningForm = null;

        /// <summary>
        /// Mirrors the value most recently pushed to all lightboxes by the MagnifyMode setter.
        /// RefreshMenus also reads it for the toolbar check state.
        /// </summary>
        private bool _magnifyMode = false;

        private GetWorkspaceMenuCallback _getWorkspaceMenuCallback = null;

        // Layout suspension variables.
        private bool _layoutSuspended = false;
        /// <summary>
        /// Nesting depth of SuspendLayout calls. _layoutSuspended stays true until ResumeLayout
        /// brings this to zero. The SuspendCount property clamps it at zero, so an extra resume
        /// cannot drive it negative.
        /// </summary>
        private int _suspendCount = 0;

        /// <summary>
        /// Changing it through AssociatedWorklist raises AssociatedWorklistChanged. UpdateMenus
        /// puts its name into two toolbar captions.
        /// </summary>
        private Meltavex.Pacs.StudyBrowserView.Models.Filters.AdvancedWorklist _associatedWorklist = null;
        /// <summary>
        /// Created once in the constructor and passed to every lightbox built here, so all
        /// lightboxes of the workspace share one open-study tracker. OnLightboxStudyGroupClosed
        /// removes closed studies from it.
        /// </summary>
        private IOpenStudiesManager _openStudiesManager = null;

        /// <summary>
        /// For tracking those LightBoxes that should be closed when Layout is resumed.
        /// See the comment in the override of the OnSizeChanged() method on the DisplayPanel
        /// class for how this came about.
        /// </summary>
        private List<LightBox> _lightBoxesToClose = new List<LightBox>();

        /// <summary>
        /// Guards access to the list of open studies
        /// </summary>
        private object _studiesLock = new object();

        #endregion Members

        #region Delegates and Events

        /// <summary>
        /// Raised with the lightbox as sender when a lightbox is activated, and with this workspace
        /// as sender when a lightbox changes its study group.
        /// </summary>
        public event EventHandler ActiveLightBoxStudyChanged = null;
        public event ObjectClosedEventHandler LightboxClosed = null;
        public event ObjectClosedEventHandler LightBoxRemoved = null;
        public event FormClosingEventHandler LightboxClosing = null;
        public event ObjectOpenedEventHandler LightboxOpened = null;
        /// <summary>
        /// Relays each lightbox's cancelable study-closing event with the same args object, so
        /// subscribers see and can set the Cancel flag the lightbox raised.
        /// </summary>
        public event ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>> StudyGroupClosing = null;
        /// <summary>
        /// Raised only after the study has been removed from the open list and the browser and
        /// statistics messages have been sent.
        /// </summary>
        public event ObjectClosedEventHandler StudyGroupClosed = null;
        public event ObjectOpenedEventHandler StudyGroupOpened = null;
        public event EventHandler AssociatedWorklistChanged = null;

        #endregion Delegates and Events

        #region Constructors

        /// <summary>
        /// Throws on a null monitor set. All layout-manager events are wired before any lightbox
        /// exists, so every lightbox added later is hooked through
        /// OnLightboxLayoutManagerItemAdded.
        /// </summary>
        public Workspace(DisplayMonitors enabledMonitors)
        {
            if (enabledMonitors == null)
            {
                throw new ArgumentNullException(Strings.R_Workspace0001);
            }

            _lightboxLayoutManager = new LightBoxLayoutManager();
            _lightboxLayoutManager.EnabledMonitors = enabledMonitors;
            _lightboxLayoutManager.ItemAdded += new CollectionEventHandler(OnLightboxLayoutManagerItemAdded);
            _lightboxLayoutManager.ItemRemoved += new CollectionEventHandler(OnLightboxLayoutManagerItemRemoved);
            _lightboxLayoutManager.CollectionClear += new CollectionClearEventHandler(OnLightboxLayoutManagerCollectionClear);
            _lightboxLayoutManager.LightBoxActivated += new EventHandler(OnLightboxActivated);
            _lightboxLayoutManager.LightBoxClosed += new EventHandler(OnLightboxClosed);
            _lightboxLayoutManager.LightBoxClosing += new EventHandler(OnLightBoxClosing);
            _lightboxLayoutManager.LightBoxRemoved += new EventHandler(OnLightBoxRemoved);

            _openStudiesManager = new WorkspaceOpenStudiesManager();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Delegates to the layout manager. The private setter is unused here; OpenStudyInfo and
        /// AddSplit assign the manager's property directly.
        /// </summary>
        public LightBox ActiveLightbox
        {
            get
            {
                return _lightboxLayoutManager.ActiveLightBox;
            }

            private set
            {
                _lightboxLayoutManager.ActiveLightBox = value;
            }
        }

        /// <summary>
        /// Stores the flag first and then pushes it to every lightbox in the layout at that moment.
        /// CreateLightBox does not read it, so lightboxes added afterwards keep their own setting.
        /// </summary>
        public bool MagnifyMode
        {
            get { return _magnifyMode; }
            set
            {
                _magnifyMode = value;
                foreach (LightBox lightbox in this.Lightboxes)
                {
                    lightbox.MagnifyMode = this.MagnifyMode;
                }
            }
        }

        /// <summary>
        /// Adjusts the shared magnification preference by one wheel step, then redraws the
        /// magnifier under the mouse cursor if the cursor is over a magnifiable image box.
        /// </summary>
        public void MagnifyImage(bool magnifyUp)
        {
            this.SetMagnificationLevel(magnifyUp);
            this.UpdateMagnifyImage();
        }

        /// <summary>
        /// Cycles the glass-size preference to the next size, wrapping from Large back to Small,
        /// then redraws the magnifier under the cursor.
        /// </summary>
        public void ChangeMagnifyGlassSize()
        {
            this.SetMagnifyGlassSize();
            this.UpdateMagnifyImage();
        }

        /// <summary>
        /// When true, OpenStudyInfo closes every study whose patient ID or patient group differs
        /// from the incoming study before it places that study.
        /// </summary>
        public bool CloseNonrelatedStudiesOnOpen
        {
            get { return _closeNonRelatedStudiesOnOpen; }
            set { _closeNonRelatedStudiesOnOpen = value; }
        }

        public void ActivateTool(RadiologistTool tool)
        {
            this.ActivateTool(tool, null);
        }

        /// <summary>
        /// The purpose is set before the tool, so it is already in place when the CurrentTool
        /// setter runs the start hooks for the new tool.
        /// </summary>
        public void ActivateTool(RadiologistTool tool, string purpose)
        {
            this.CurrentToolPurpose = purpose;
            this.CurrentTool = tool;
        }

        /// <summary>
        /// Clears the purpose and switches to None. The None case of SelectMouseMapping then
        /// reloads both tool slots from the mouse preferences.
        /// </summary>
        public void DeactivateTool()
        {
            this.CurrentToolPurpose = null;
            this.CurrentTool = RadiologistTool.None;
        }

        public string CurrentToolPurpose { get; set; }

        /// <summary>
        /// Switching follows a fixed order. First any spine-labeling or calcium-scoring session of
        /// the old tool ends. Then half-drawn annotations in every study are finished and cleared,
        /// the mouse modes the old tool overwrote are restored, and the new value is stored. Only
        /// while visible are the new tool's cursor, mouse mapping and start hook applied. When
        /// hidden, the Visible setter applies the cursor and mapping later.
        /// </summary>
        public RadiologistTool CurrentTool
        {
            get { return _currentTool; }
            private set
            {
                if (_currentTool == RadiologistTool.SpineLabeling)
                {
                    CommandProcessor.EndSpineLabeling();
                }
                if (_currentTool == RadiologistTool.CalciumScoring)
                {
                    CommandProcessor.EndCalciumScoring();
                }
                foreach (LightBox lightbox in _lightboxLayoutManager)
                {
                    foreach (StudyDocumentViewModel study in lightbox.Studies)
                    {
                        // Each study gets the same finish-then-clear pair used when a study
                        // closes, so a tool switch leaves no annotation half drawn.
                        FinishAnnotationsInProgress(study);
                        ClearAnnotationsInProgress(study);
                    }
                }

                // Restoring happens before the new tool is mapped, so the value the next tool
                // saves is the setting from before any tool, not the previous tool's mode. The
                // field goes back to -1 so a second switch cannot restore the same value twice.
                if (_previousClickMode >= 0)
                {
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = (DicomImageControl.ClickMode)_previousClickMode;
                    _previousClickMode = -1;
                }
                if (_previousDragMode >= 0)
                {
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = (DicomImageControl.DragMode)_previousDragMode;
                    _previousDragMode = -1;
                }

                _currentTool = value;

                // Cursor, mapping and start hooks apply only while shown. A tool chosen while
                // hidden takes effect when Visible is set to true.
                if (Visible)
                {
                    SelectCursor(_currentTool);
                    SelectMouseMapping(_currentTool);

                    if (_currentTool == RadiologistTool.SpineLabeling)
                    {
                        CommandProcessor.StartSpineLabeling();
                    }

                    if (_currentTool == RadiologistTool.CalciumScoring)
                    {
                        CommandProcessor.StartCalciumScoring();
                    }
                }
            }
        }

        /// <summary>
        /// Every read recomputes the text through UpdateDescription. That method runs
        /// ClearOrphanedOpenStudiesSafely first, so reading this property can empty the open-study
        /// list and send a browser notification.
        /// </summary>
        public string Description
        {
            get
            {
                UpdateDescription();
                return _description;
            }

            private set
            {
                _description = value;
            }
        }

        /// <summary>
        /// While hidden, the change is queued. ApplyPendingUpdateOperations later assigns it back
        /// through this same setter, which then applies it directly because Visible is already
        /// true.
        /// </summary>
        public DisplayMonitors EnabledMonitors
        {
            get
            {
                return _lightboxLayoutManager.EnabledMonitors;
            }

            set
            {
                if (Visible)
                {
                    _lightboxLayoutManager.EnabledMonitors = value;
                }
                else
                {
                    PendingUpdateInfo info = new PendingUpdateInfo(UpdateOperation.EnableMonitors, value);
                    _pendingUpdates.Add(info);
                }
            }
        }

        /// <summary>
        /// Host panel for the active lightbox's presenter view. Activating a lightbox swaps in its
        /// view, and closing or removing a lightbox takes its view out.
        /// </summary>
        public Meltavex.Pacs.StudyBrowser.Controls.PresenterViewControl FavoriteViewsControl
        {
            get { return _favoriteViewsControl; }
            set
            {
                if (value != _favoriteViewsControl)
                {
                    _favoriteViewsControl = value;
                }
            }
        }

        public FavoriteViewsForm FavoriteViewsForm
        {
            get { return _favoriteViewsForm; }
            set
            {
                if (value != _favoriteViewsForm)
                {
                    _favoriteViewsForm = value;
                }
            }
        }

        /// <summary>
        /// Returns a new read-only copy on each read, so callers can enumerate it while lightboxes
        /// are added or removed.
        /// </summary>
        public ReadOnlyCollection<LightBox> Lightboxes
        {
            get { return new List<LightBox>(_lightboxLayoutManager).AsReadOnly(); }
        }

        public uint MultiplePatientWarningTimeout
        {
            get { return _multiplePatientWarningTimeout; }
            set { _multiplePatientWarningTimeout = value; }
        }

        /// <summary>
        /// Clears the open-study list when the layout holds exactly one lightbox that is not
        /// disposed, has no studies, and no open-study operation is queued. The queue check keeps
        /// studies that OpenStudy added while hidden from being dropped before they reach a
        /// lightbox. Example: one empty lightbox, nothing queued and two entries in _openStudies
        /// means both entries are dropped and the browser is told no study is open.
        /// </summary>
        public void ClearOrphanedOpenStudiesSafely()
        {
            lock (_studiesLock)
            {
                if (Lightboxes.Count == 1 && (!Lightboxes[0].IsDisposed && Lightboxes[0].Studies.Length == 0))
                {
                    foreach (var update in _pendingUpdates)
                    {
                        if (update.PendingOperation == UpdateOperation.OpenStudy)
                        {
                            return;
                        }
                    }
                    _openStudies.Clear();
                    NotifyStudiesStateChanged();
                }
            }
        }

        /// <summary>
        /// Copies the list under the same lock used by ClearOrphanedOpenStudiesSafely into a new
        /// StudyList. Callers can then count or enumerate it while studies open or close.
        /// </summary>
        public StudyList Studies
        {
            get
            {
                lock (_studiesLock)
                {
                    // MUST return a clone of the collection.
                    StudyList studies = new StudyList();
                    foreach (var item in this._openStudies)
                    {
                        studies.Add(item);
                    }
                    return studies;
                }
            }
        }

        /// <summary>
        /// The field is assigned inside the ShowAll argument, so _visible holds the new value
        /// before ShowAll runs and before the queue is replayed; ApplyPendingUpdateOperations
        /// throws unless it is true. Showing replays the queue, re-applies the tool's cursor and
        /// mouse mapping, and resumes cines, floating key-image displays and patient history forms.
        /// Hiding suspends those three on every lightbox that is not disposed.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _lightboxLayoutManager.ShowAll(_visible = value);
                if (_visible)
                {
                    ApplyPendingUpdateOperations();
                    SelectCursor(CurrentTool);
                    SelectMouseMapping(CurrentTool);

                    foreach (var box in _lightboxLayoutManager)
                    {
                        if (!box.IsDisposed)
                        {
                            box.ResumeAllCines();
                            box.ChangeVisibilityOfFloatingKeyImageSeriesDisplay(true);
                            box.SetPatientHistoryFormVisible(true);
                        }
                    }
                }
                else
                {
                    foreach (var box in _lightboxLayoutManager)
                    {
                        if (!box.IsDisposed)
                        {
                            box.SuspendAllCines();
                            box.ChangeVisibilityOfFloatingKeyImageSeriesDisplay(false);
                            box.SetPatientHistoryFormVisible(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same queue-while-hidden rule as EnabledMonitors. The value is boxed into the pending
        /// entry and unboxed during replay.
        /// </summary>
        public FormWindowState WindowState
        {
            get { return _lightboxLayoutManager.WindowState; }
            set
            {
                if (Visible)
                {
                    _lightboxLayoutManager.WindowState = value;
                }
                else
                {
                    PendingUpdateInfo info = new PendingUpdateInfo(UpdateOperation.WindowState, value);
                    _pendingUpdates.Add(info);
                }
            }
        }

        /// <summary>
        /// True from the first SuspendLayout until the ResumeLayout that brings the count back to
        /// zero.
        /// </summary>
        public bool LayoutSuspended { get { return _layoutSuspended; } }

        /// <summary>
        /// Write-only pass-through to the open-studies manager shared by all lightboxes.
        /// </summary>
        public bool IsOpeningMultipleStudies
        {
            set { _openStudiesManager.IsOpeningMultipleStudies = value; }
        }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// This getter has side effects. It compares the patient ID of each lightbox's active study
        /// against the first one seen and stops at the first mismatch. It then sets
        /// AreStudiesFromDifferentPatientsVisible on every active study to the result and refreshes
        /// every lightbox. Example: active studies for patients A, A, B give true and all three are
        /// flagged; A, A gives false and both flags end cleared.
        /// </summary>
        private bool MultiplePatientsVisible
        {
            get
            {
                string previousPatientID = "";
                bool multiplePatientPresent = false;

                // First, check if more than one patient is visible
                foreach (LightBox lightbox in _lightboxLayoutManager)
                {
                    if (lightbox.ActiveStudy != null)
                    {
                        StudyDocumentViewModel study = lightbox.ActiveStudy;
                        lightbox.ActiveStudy.AreStudiesFromDifferentPatientsVisible = false;
                        // An empty previous ID means no reference patient has been taken yet, so
                        // the first active study's ID becomes the reference.
                        if (previousPatientID.Length > 0)
                        {
                            if (previousPatientID != study.Model.DocumentData.Patient.ID)
                            {
                                multiplePatientPresent = true;
                                break;
                            }
                        }
                        else
                        {
                            previousPatientID = study.Model.DocumentData.Patient.ID;
                        }
                    }
                }

                // Second, keep track of which patients cause the warning
                foreach (LightBox lightbox in _lightboxLayoutManager)
                {
                    // Runs over every lightbox, not only the ones visited before the break. All
                    // active studies are flagged when a mismatch exists, and every lightbox is
                    // refreshed in both cases.
                    if (multiplePatientPresent && lightbox.ActiveStudy != null)
                    {
                        lightbox.ActiveStudy.AreStudiesFromDifferentPatientsVisible = true;
                    }

                    lightbox.Refresh();
                }

                return multiplePatientPresent;
            }
        }

        /// <summary>
        /// Compares the data-source name of each lightbox's active study with the first one and
        /// returns true at the first difference. A study without a data source counts as a null
        /// name. Because null also means no reference yet, a first study without a source leaves
        /// the reference unset. A later study without a source, after a named one, counts as
        /// different.
        /// </summary>
        private bool PatientsFromDifferentSources
        {
            get
            {
                string previousSource = null;
                string source = null;
                bool differentSources = false;

                // First, check if multiple sources are present in the displayed studies.
                foreach (LightBox lightbox in _lightboxLayoutManager)
                {
                    if (lightbox.ActiveStudy != null)
                    {
                        Meltavex.PACS.Data.DataSource dataSource = lightbox.ActiveStudy.Model.DocumentData.Datasource;
                        if (dataSource != null)
                        {
                            source = dataSource.SourceName;
                        }

                        if (previousSource != null)
                        {
                            if (previousSource != source)
                            {
                                differentSources = true;
                                break;
                            }
                        }
                        else
                        {
                            previousSource = source;
                        }

                        // Reset so that a study with no data source does not inherit the previous
                        // study's name.
                        source = null;
                    }
                }

                return differentSources;
            }
        }

        #endregion Private Properties

        #region Event Handlers

        /// <summary>
        /// Moves the activated lightbox's presenter view into the favorites host only if the view
        /// is not already there. It replaces whatever was shown and initializes the preview
        /// interface only on that swap. Then it raises ActiveLightBoxStudyChanged with the lightbox
        /// as sender and activates every lightbox window, so the whole workspace comes forward
        /// together.
        /// </summary>
        private void OnLightboxActivated(object sender, EventArgs e)
        {
            LightBox lightbox = sender as LightBox;

            // Update the header control for the newly activated lightbox
            if (this.FavoriteViewsControl != null && lightbox.StudyPresenterAdapter != null)
            {
                if (!this.FavoriteViewsControl.Controls.Contains(lightbox.StudyPresenterAdapter.PresenterViewControl))
                {
                    this.FavoriteViewsControl.Controls.Clear();
                    this.FavoriteViewsControl.Controls.Add(lightbox.StudyPresenterAdapter.PresenterViewControl);

                    lightbox.StudyPresenterAdapter.InitializeWpfHpPreviewControlInterface();
                }
            }

            if (ActiveLightBoxStudyChanged != null)
            {
                ActiveLightBoxStudyChanged(lightbox, e);
            }

            this.BringToFront();
        }

        /// <summary>
        /// Runs after a lightbox closes. It detaches the lightbox's presenter view, raises
        /// LightboxClosed and closes the patient warning. If the remaining active studies belong to
        /// one patient, it applies the close-primary preference. That preference runs only if
        /// studies remain and none of them is flagged current: one option closes everything, the
        /// other two pick a new primary with or without a prompt. It ends by balancing the
        /// suspension started in OnLightBoxClosing.
        /// </summary>
        private void OnLightboxClosed(object sender, EventArgs e)
        {
            LightBox lightbox = sender as LightBox;

            // If this lightbox contributed a PresenterViewControl to this workspace, remove it
            if (this.FavoriteViewsControl != null && lightbox.StudyPresenterAdapter != null)
            {
                if (this.FavoriteViewsControl.Controls.Contains(lightbox.StudyPresenterAdapter.PresenterViewControl))
                {
                    this.FavoriteViewsControl.Controls.Remove(lightbox.StudyPresenterAdapter.PresenterViewControl);
                }
            }

            if (LightboxClosed != null)
            {
                LightboxClosed(this, lightbox);
            }

            if (_multiplePatientWarningForm != null)
            {
                _multiplePatientWarningForm.Close();
            }

            // True when some remaining open study is still flagged as current. In that case none
            // of the three preference actions runs.
            bool emptyWorkspaceExpected = (from StudyDocumentViewModel st in Studies where st.IsCurrentStudy select st).Any();

            // Reading MultiplePatientsVisible also re-flags every active study and refreshes every
            // lightbox, whatever the outcome.
            if (!MultiplePatientsVisible)
            {
                switch (App.Instance.Preferences.General.ClosePrimaryOptions)
                {
                    case GeneralPreferences.ClosePrimaryStudyOptions.AlwaysCloseComparisons:
                        if (!emptyWorkspaceExpected && Studies.Count() > 0)
                        {
                            CloseAllStudies();
                        }
                        break;

                    case GeneralPreferences.ClosePrimaryStudyOptions.PromptForComparisonToPrimary:
                        if (!emptyWorkspaceExpected && Studies.Count() > 0)
                        {
                            FindNewPrimaryFromComparisons(lightbox, false);
                        }
                        break;

                    case GeneralPreferences.ClosePrimaryStudyOptions.AutoPromoteToPrimary:
                        if (!emptyWorkspaceExpected && Studies.Count() > 0)
                        {
                            FindNewPrimaryFromComparisons(lightbox, true);
                        }
                        break;
                }
            }

            // Pairs with the SuspendLayout in OnLightBoxClosing. If this brings the count to zero,
            // lightboxes deferred by TryCloseLightBox during the close are closed now.
            this.ResumeLayout(Visible);
        }

        /// <summary>
        /// Suspends layout for the length of the close, so lightboxes emptied meanwhile are
        /// deferred instead of being closed during layout.
        /// </summary>
        private void OnLightBoxClosing(object sender, EventArgs e)
        {
            SuspendLayout();
        }

        private void OnLightBoxRemoved(object sender, EventArgs e)
        {
            LightBox lightbox = sender as LightBox;

            // If this lightbox contributed a PresenterViewControl to this workspace, remove it
            if (this.FavoriteViewsControl != null && lightbox.StudyPresenterAdapter != null)
            {
                if (this.FavoriteViewsControl.Controls.Contains(lightbox.StudyPresenterAdapter.PresenterViewControl))
                {
                    this.FavoriteViewsControl.Controls.Remove(lightbox.StudyPresenterAdapter.PresenterViewControl);
                }
            }

            if (LightBoxRemoved != null)
            {
                LightBoxRemoved(this, lightbox);
            }
        }

        /// <summary>
        /// Moves a dragged study into the lightbox it was dropped on. It finds the source lightbox
        /// holding the same instance and adds the study to the target before removing it from the
        /// source. OnLightboxDragOver sets the effect to None when the target already holds the
        /// study.
        /// </summary>
        void OnLightboxDragDrop(object sender, DragEventArgs e)
        {
            LightBox lbDrop = sender as LightBox;
            StudyDocumentViewModel studyToAdd = e.Data.GetData(typeof(StudyDocumentViewModel)) as StudyDocumentViewModel;
            LightBox lbFrom = null;
            foreach (LightBox light in _lightboxLayoutManager)
            {
                bool found = false;
                foreach (StudyDocumentViewModel study in light.Studies)
                {
                    if (study == studyToAdd)
                    {
                        lbFrom = light;
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }

            // Suspends and resumes the manager here only when no workspace-level suspension is
            // active. Otherwise the outer ResumeLayout performs the layout pass.
            if (!_layoutSuspended)
            {
                _lightboxLayoutManager.SuspendLayout();
            }

            lbDrop.AddStudyGroup(studyToAdd);

            if (!_layoutSuspended)
            {
                _lightboxLayoutManager.ResumeLayout(lbDrop.Visible);
            }

            lbFrom.RemoveStudyGroup(studyToAdd);
        }

        /// <summary>
        /// Allows a move only when the data carries a StudyDocumentViewModel that the target
        /// lightbox does not already hold. Any other drag keeps DragDropEffects.None.
        /// </summary>
        void OnLightboxDragOver(object sender, DragEventArgs e)
        {
            LightBox lbDrop = sender as LightBox;
            e.Effect = DragDropEffects.None;
            StudyDocumentViewModel studyToAdd = e.Data.GetData(typeof(StudyDocumentViewModel)) as StudyDocumentViewModel;
            if (studyToAdd != null)
            {
                bool moveAllowed = true;
                foreach (StudyDocumentViewModel study in lbDrop.Studies)
                {
                    if (study == studyToAdd)
                    {
                        moveAllowed = false;
                        break;
                    }
                }
                if (moveAllowed)
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Treats a clear as the removal of each lightbox the manager still enumerates, so each one
        /// is unhooked and its studies leave the open list.
        /// </summary>
        private void OnLightboxLayoutManagerCollectionClear()
        {
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                OnLightboxLayoutManagerItemRemoved(lightbox, (uint)_lightboxLayoutManager.IndexOf(lightbox));
            }
        }

        /// <summary>
        /// Hooks the new lightbox's study-group, drag and drop events to this workspace and
        /// announces it through LightboxOpened. OnLightboxLayoutManagerItemRemoved removes these
        /// same five subscriptions.
        /// </summary>
        private void OnLightboxLayoutManagerItemAdded(object item, uint index)
        {
            LightBox lightbox = item as LightBox;
            lightbox.StudyGroupChanged += new ObjectChangedEventHandler(OnLightboxSelectionChanged);
            lightbox.StudyGroupClosed += new ObjectClosedEventHandler(OnLightboxStudyGroupClosed);
            lightbox.StudyGroupClosing += new ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>>(OnLightboxStudyGroupClosing);
            lightbox.DragDrop += new DragEventHandler(OnLightboxDragDrop);
            lightbox.DragOver += new DragEventHandler(OnLightboxDragOver);

            if (LightboxOpened != null)
            {
                LightboxOpened(this, lightbox);
            }
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegate removal matches on
        /// target and method. The lightbox's studies are removed from the open list, followed by a
        /// notification and a description refresh, only if it still held any.
        /// </summary>
        private void OnLightboxLayoutManagerItemRemoved(object item, uint index)
        {
            LightBox lightbox = item as LightBox;
            lightbox.DragOver -= new DragEventHandler(OnLightboxDragOver);
            lightbox.DragDrop -= new DragEventHandler(OnLightboxDragDrop);
            lightbox.StudyGroupClosed -= new ObjectClosedEventHandler(OnLightboxStudyGroupClosed);
            lightbox.StudyGroupClosing -= new ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>>(OnLightboxStudyGroupClosing);
            lightbox.StudyGroupChanged -= new ObjectChangedEventHandler(OnLightboxSelectionChanged);

            if (lightbox.Studies.Length > 0)
            {
                foreach (StudyDocumentViewModel study in lightbox.Studies)
                {
                    _openStudies.Remove(study);
                }
                NotifyStudiesStateChanged();
                UpdateDescription();
            }
        }

        /// <summary>
        /// Raised with the workspace as sender, unlike activation, and followed by the
        /// mixed-patient and mixed-source check that may show the warning form.
        /// </summary>
        private void OnLightboxSelectionChanged(object sender, object obj)
        {
            if (ActiveLightBoxStudyChanged != null)
            {
                ActiveLightBoxStudyChanged(this, EventArgs.Empty);
            }
            CheckForMultiplePatientsVisible();
        }

        /// <summary>
        /// Passes the lightbox's own args object on, so a subscriber's Cancel value goes back to
        /// the lightbox.
        /// </summary>
        private void OnLightboxStudyGroupClosing(object sender, CancelEventArgs<StudyDocumentViewModel> args)
        {
            if (StudyGroupClosing != null)
            {
                StudyGroupClosing(this, args);
            }
        }

        /// <summary>
        /// Cleanup after one study leaves a lightbox, in this order: an optional tool reset, the
        /// toolbar state, removal from the open list and the shared manager, the browser and
        /// statistics messages, annotation finish and clear, the critical-findings save,
        /// StudyGroupClosed, and finally an attempt to close the lightbox if it is now empty.
        /// </summary>
        private void OnLightboxStudyGroupClosed(object sender, object obj)
        {
            LightBox lightbox = sender as LightBox;
            StudyDocumentViewModel study = obj as StudyDocumentViewModel;

            // Going through DeactivateTool also runs the CurrentTool setter, which finishes and
            // clears annotations in every lightbox and restores the mouse modes.
            if (App.Instance.Preferences.General.ResetCursorWithStudyClose)
            {
                this.DeactivateTool();
            }

            lightbox.UpdateFloatingKeyImageSeriesToolbarState(false);
            _openStudies.Remove(study);
            NotifyStudiesStateChanged();
            _openStudiesManager.RemoveStudy(study);

            // Tells the study browser to close its entry for this study, identified by study
            // instance UID and patient group.
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.CloseStudyIfOpen, new UniqueStudyIdentifier { StudyUID = study.Model.DocumentData.StudyInstanceUID, PatientGroup = study.Model.DocumentData.Patient.PatientGroup });

            // Fire a mediator event to let statistics know that a study is done
            if (study.Model != null && study.Model.DocumentData != null)
            {
                StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.StudyClosed,
                                                          new BrowserStudyModel()
                                                              {
                                                                  Accession = study.Model.DocumentData.AccessionNumber,
                                                                  StudyUID = study.Model.DocumentData.StudyInstanceUID,
                                                                  Modality = study.Model.DocumentData.Modality
                                                              });
            }

            FinishAnnotationsInProgress(study);
            ClearAnnotationsInProgress(study);

            lightbox.SaveCriticalFindings(study);

            // Make sure notification happens after the close. This is because the UI reverts back to "OPEN"
            // if a study is not closed when the notification is recieved.
            if (StudyGroupClosed != null)
            {
                StudyGroupClosed(this, study);
            }

            // Recomputes the description. Because the orphan check runs there, this can also empty
            // the open list when only one empty lightbox remains.
            UpdateDescription();

            // Closes the lightbox only if it now holds no studies and no LightboxClosing
            // subscriber cancels.
            TryCloseLightBox(lightbox);
        }

        /// <summary>
        /// Closes the lightbox passed in if the related restrictions hold negative.
        /// Restrictions:
        /// 1. No study groups are open in the lightbox.
        /// 2. No one registered with the LightboxClosing event cancels the close.
        /// </summary>
        /// <param name="lightbox">Lightbox to close.</param>
        /// <returns>Did the Lightbox close.</returns>
        private bool TryCloseLightBox(LightBox lightbox)
        {
            // Stays false unless the lightbox is closed or handed to the deferred list.
            bool closed = false;
            try
            {
                if (lightbox.Studies.Length == 0)
                {
                    bool shouldClose = true;
                    if (LightboxClosing != null)
                    {
                        // One args object, starting with Cancel false, is shared by all
                        // subscribers, so the value left by the last subscriber to write Cancel
                        // decides.
                        FormClosingEventArgs args = new FormClosingEventArgs(CloseReason.None, false);
                        LightboxClosing(this, args);
                        shouldClose = (args.Cancel == false);
                    }
                    if (shouldClose)
                    {
                        // If we are in the middle of updating a layout,
                        // then we do not want to close any Lightboxes yet.
                        // We will close the LightBoxes that we have marked
                        // for closure after the layout is resumed.
                        if (_layoutSuspended)
                        {
                            // Removing it from the manager takes it out of the layout now. The
                            // window stays open until the ResumeLayout that brings the count to
                            // zero hides and closes it.
                            _lightBoxesToClose.Add(lightbox);
                            _lightboxLayoutManager.Remove(lightbox);
                        }
                        else
                        {
                            // Without a suspension the lightbox closes at once, which raises the
                            // manager's closing and closed events handled above.
                            lightbox.Close();
                        }
                        closed = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // An exception thrown while checking or closing is swallowed. The result then stays
            // false and the caller carries on.
            return closed;
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Up subtracts 0.02 × wheel sensitivity from the magnification preference and down adds
        /// it, clamping to 0.15 and 0.85. Example: at 0.20 with sensitivity 5, up gives 0.20 − 0.10
        /// = 0.10, which is clamped to 0.15. A further up at 0.15 changes nothing because the outer
        /// check fails.
        /// </summary>
        private void SetMagnificationLevel(bool magnifyUp)
        {
            if (magnifyUp)
            {
                if (App.Instance.Preferences.General.Magnification > 0.15f)
                {
                    App.Instance.Preferences.General.Magnification -= 0.02f * App.Instance.Preferences.General.MouseWheelSensitivity;
                    if (App.Instance.Preferences.General.Magnification < 0.15f)
                    {
                        App.Instance.Preferences.General.Magnification = 0.15f;
                    }
                }
            }
            else
            {
                if (App.Instance.Preferences.General.Magnification < 0.85f)
                {
                    App.Instance.Preferences.General.Magnification += 0.02f * App.Instance.Preferences.General.MouseWheelSensitivity;
                    if (App.Instance.Preferences.General.Magnification > 0.85f)
                    {
                        App.Instance.Preferences.General.Magnification = 0.85f;
                    }
                }
            }
        }

        /// <summary>
        /// Steps the enum's integer value by one and wraps past Large back to Small, so it relies
        /// on the sizes being consecutive from Small to Large. Example: Large + 1 is over the limit
        /// and becomes Small.
        /// </summary>
        private void SetMagnifyGlassSize()
        {
            int newSize = (int)App.Instance.Preferences.General.magnifyGlassSize;
            newSize++;
            if (newSize > (int)GeneralPreferences.MagnifyGlassSize.Large)
            {
                newSize = (int)GeneralPreferences.MagnifyGlassSize.Small;
            }
            App.Instance.Preferences.General.magnifyGlassSize = (Meltavex.Applications.PacsViewer.AppCore.Options.GeneralPreferences.MagnifyGlassSize)newSize;
        }

        /// <summary>
        /// Finds the lightbox under the screen cursor through the main form's viewer, then the
        /// image box under the cursor in that lightbox's client coordinates. Only image boxes that
        /// implement IMagnifiable are redrawn, and each is given the cursor in its own client
        /// coordinates.
        /// </summary>
        private void UpdateMagnifyImage()
        {
            LightBox lightbox = App.Instance.MainForm.DicomViewer.GetLightBoxAtPoint(System.Windows.Forms.Cursor.Position);
            if (lightbox == null)
                return;
            ImageBoxControl imageBox = lightbox.GetChildAtPoint(lightbox.PointToClient(System.Windows.Forms.Cursor.Position));
            if (imageBox != null)
            {
                IMagnifiable magnify = imageBox as IMagnifiable;
                if (magnify != null)
                {
                    ImageBoxControl imageBoxControl = magnify as ImageBoxControl;
                    magnify.RefreshMagnifyImage(imageBoxControl.PointToClient(System.Windows.Forms.Cursor.Position));
                }
            }
        }

        /// <summary>
        /// Replays queued operations in the order requested. It runs only while visible, so the
        /// replayed EnabledMonitors, WindowState and CreateDefaultLightBox calls apply directly
        /// instead of queueing again, and the list is not extended while being enumerated. A queued
        /// open goes through OpenStudyInfo, because OpenStudy already added the study to
        /// _openStudies when it queued it.
        /// </summary>
        private void ApplyPendingUpdateOperations()
        {
            if (!Visible)
            {
                throw new InvalidOperationException(Strings.R_Workspace0005);
            }

            foreach (PendingUpdateInfo info in _pendingUpdates)
            {
                switch (info.PendingOperation)
                {
                    case UpdateOperation.CreateDefaultLightbox:
                        {
                            this.CreateDefaultLightBox();
                            break;
                        }

                    case UpdateOperation.EnableMonitors:
                        {
                            this.EnabledMonitors = info.OperationInfo as DisplayMonitors;
                            break;
                        }

                    case UpdateOperation.OpenStudy:
                        {
                            this.OpenStudyInfo(info.OperationInfo as OpenStudyInfo);
                            break;
                        }

                    case UpdateOperation.WindowState:
                        {
                            this.WindowState = (FormWindowState)info.OperationInfo;
                            break;
                        }
                }
            }

            _pendingUpdates.Clear();
        }

        /// <summary>
        /// The data-source check runs first and uses its own warning text. MultiplePatientsVisible,
        /// with its flagging and refresh, is read only when the sources match. Any existing warning
        /// is closed without fading and replaced. The new one is centered on the enabled monitors'
        /// maximum viewable bounds and shown with the active lightbox as owner.
        /// </summary>
        private void CheckForMultiplePatientsVisible()
        {
            bool multiplePatientPresent = false;
            string warning = null;

            if (PatientsFromDifferentSources)
            {
                warning = Strings.R_Workspace0008;

                multiplePatientPresent = true;
            }
            else if (MultiplePatientsVisible)
            {
                multiplePatientPresent = true;
            }

            if (multiplePatientPresent)
            {
                if (_multiplePatientWarningForm != null)
                {
                    _multiplePatientWarningForm.FadeOnClose = false;
                    _multiplePatientWarningForm.Close();
                    _multiplePatientWarningForm = null;
                }

                _multiplePatientWarningForm = new MultiplePatientNotificationForm();
                if (!string.IsNullOrEmpty(warning))
                { 
                    _multiplePatientWarningForm.DisplayText = warning;
                }

                Rectangle monitor = _lightboxLayoutManager.EnabledMonitors.MaximumViewableBounds;
                // Centering example: bounds at X 1920, Y 0 and 3840 × 2160 with a 400 × 100 form
                // give (1920 − 200 + 1920, 1080 − 50 + 0), which is (3640, 1030).
                _multiplePatientWarningForm.Location = new Point((monitor.Width / 2) - (_multiplePatientWarningForm.Width / 2) + monitor.X, (monitor.Height / 2) - (_multiplePatientWarningForm.Height / 2) + monitor.Y);

                _multiplePatientWarningForm.Show(_lightboxLayoutManager.ActiveLightBox);
            }
        }

        /// <summary>
        /// Visits every image of every series in the study. It is called after
        /// FinishAnnotationsInProgress on both the tool-switch and study-close paths.
        /// </summary>
        private void ClearAnnotationsInProgress(StudyDocumentViewModel study)
        {
            foreach (DisplaySetDocumentViewModel displaySetDocument in study.Series)
            {
                foreach (ImageDocumentViewModel imageDocument in displaySetDocument)
                {
                    imageDocument.ClearAnnotationInProgress();
                }
            }
        }

        /// <summary>
        /// Same walk as ClearAnnotationsInProgress. It runs first, so each image gets the chance to
        /// complete its in-progress annotation before the clear.
        /// </summary>
        private void FinishAnnotationsInProgress(StudyDocumentViewModel study)
        {
            foreach (DisplaySetDocumentViewModel displaySetDocument in study.Series)
            {
                foreach (ImageDocumentViewModel imageDocument in displaySetDocument)
                {
                    imageDocument.FinishAnnotationInProgress();
                }
            }
        }

        /// <summary>
        /// Walks lightboxes from last to first and closes each study whose patient group or patient
        /// ID differs from the given study's. Both values must match for a study to stay. Walking
        /// backwards keeps the earlier indexes valid if a close removes a lightbox from the
        /// manager.
        /// </summary>
        private void CloseNonRelatedStudies(StudyDocumentViewModel study)
        {
            for (int lightboxIndex = _lightboxLayoutManager.Count - 1; lightboxIndex >= 0; lightboxIndex--)
            {
                LightBox lightbox = _lightboxLayoutManager[lightboxIndex];

                foreach (StudyDocumentViewModel studyToClose in lightbox.Studies)
                {
                    if (studyToClose.Model.DocumentData.Patient.PatientGroup != study.Model.DocumentData.Patient.PatientGroup
                        || studyToClose.Model.DocumentData.Patient.ID != study.Model.DocumentData.Patient.ID)
                    {
                        lightbox.CloseStudy(studyToClose);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a lightbox that gets the current count as its index and the shared open-studies
        /// manager, and titles it with the license manager's name. If the workspace layout is
        /// suspended, it also suspends the lightbox's display panel. It does not add the lightbox
        /// to the manager; callers set ID and add it.
        /// </summary>
        private LightBox CreateLightBox()
        {

            LightBox lightbox = new LightBox(_lightboxLayoutManager.Count, _openStudiesManager);
            lightbox.Text = App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name;

            if (_layoutSuspended)
            {
                lightbox.SuspendDisplayPanelLayout();
            }
            return lightbox;
        }

        /// <summary>
        /// A lightbox counts as empty when it has no active study. Returns the first such lightbox
        /// in manager order, or null.
        /// </summary>
        LightBox FindFirstEmptyLightBox()
        {
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                if (lightbox.ActiveStudy == null)
                {
                    return lightbox;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns where the new study should be opened
        /// </summary>
        /// <param name="studyDocument"></param>
        /// <returns></returns>
        private LightBox GetCorrectLightBoxForStudy(StudyDocumentViewModel studyDocument)
        {
            LightBox lightbox = null;

            if (App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy)
            {
                // Note - with the new preference set this is the only way to get out of multistudy mode 
                // without complete workspace close. This is also designed to reset out of multistudy mode
                // when possible to the maximally preferred state. 
                lightbox = GetLightBoxForSplit(studyDocument);
            }
            else
            {
                // Opens the study in the "most appropriate" lightbox - where it should display the "best"
                // when split by preference is off (which is the default behavior for now).
                lightbox = this.LookupSuitableLightBox(studyDocument);

                // With the split preference off, a suitable existing lightbox is reused. If none
                // qualifies, a new one is appended with ID equal to the count before the add.
                if (lightbox == null)
                {
                    lightbox = CreateLightBox();
                    lightbox.ID = _lightboxLayoutManager.Count;
                    _lightboxLayoutManager.Add(lightbox);
                }
            }

            return lightbox;
        }

        /// <summary>
        /// Decision order: an empty lightbox if one exists. Otherwise, when this patient already
        /// has two or more studies in lightboxes and the lightbox count has reached the monitor
        /// count, a suitable existing lightbox, or a new one if none fits. In every other case a
        /// new lightbox. Example: two monitors, two lightboxes and two studies of the patient open
        /// means a suitable lightbox is reused; with only one lightbox, a new split is added.
        /// </summary>
        private LightBox GetLightBoxForSplit(StudyDocumentViewModel studyDocument)
        {
            LightBox lightbox = FindFirstEmptyLightBox();
            if (lightbox == null)
            {
                // If the patient already has studies open and all monitors are in use
                if (GetStudyCountForPatient(studyDocument.Model.DocumentData.Patient.ID) >= 2 && // Current study + one previous study - split monitor required
                    _lightboxLayoutManager.Count >= EnabledMonitors.Count) // We already have as many monitors in use as we have, so we can't add more
                {
                    // Strategic comparison - when a user opens a second study for a patient (which applies stratEmergencyComparisonRules)
                    // We want the comparison to be displayed continuously until the user closes it. This block checks for an available lightbox
                    // which otherwise fits the other comparison rules (same patient group, id and not primary) and puts the study in the existing
                    // lightbox rather than opening a new one for strategic studies (where a user would expect an open new study to behave as an
                    // open new study currently does, but a comparison study to be stable until closed)
                    lightbox = LookupSuitableLightBox(studyDocument);
                    if (lightbox == null)
                    {
                        lightbox = CreateLightBox();
                        lightbox.ID = _lightboxLayoutManager.Count;
                        _lightboxLayoutManager.Add(lightbox);
                    }
                }
                else // There is room for a split, so open the study in a new lightbox
                {
                    lightbox = CreateLightBox();
                    lightbox.ID = _lightboxLayoutManager.Count;
                    _lightboxLayoutManager.Add(lightbox);
                }
            }
            return lightbox;
        }

        /// <summary>
        /// Counts matching studies across all lightboxes by patient ID alone, ignoring patient
        /// group. A study held by two lightboxes is counted twice.
        /// </summary>
        private int GetStudyCountForPatient(string patientID)
        {
            int patientCount = 0;
            foreach (LightBox lightBox in _lightboxLayoutManager)
            {
                foreach (StudyDocumentViewModel studyDocumentInUse in lightBox.Studies)
                {
                    if (studyDocumentInUse.Model.DocumentData.Patient.ID == patientID)
                    {
                        patientCount++;
                    }
                }
            }
            return patientCount;
        }

        private LightBox LookupLightBox(StudyDocumentViewModel study)
        {
            LightBox lightbox = null;
            foreach (LightBox light in _lightboxLayoutManager)
            {
                bool found = false;
                foreach (StudyDocumentViewModel studyInfo in light.Studies)
                {
                    if (object.ReferenceEquals(study, studyInfo.Model))
                    {
                        lightbox = light;
                        found = true;
                        break;
                    }
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
            return lightbox;
        }

        /// <summary>
        /// Prefers the first empty lightbox. Otherwise it scans lightboxes holding only this
        /// patient's studies; with the split preference on, a candidate's ContainsCurrentStudy must
        /// also equal the new study's IsCurrentStudy. Each qualifying lightbox overwrites the
        /// choice, so the last one wins, unless the new study is newer than that candidate's most
        /// recent study, which stops the scan there. Returns null when none qualifies.
        /// </summary>
        private LightBox LookupSuitableLightBox(StudyDocumentViewModel studyDocument)
        {
            LightBox suitableLightBox = FindFirstEmptyLightBox();
            if (suitableLightBox == null)
            {
                foreach (LightBox lightbox in _lightboxLayoutManager)
                {
                    if (lightbox.ContainsStudiesForSinglePatient(studyDocument.Model.DocumentData.Patient.ID))
                    {
                        //Check If current study is in lightbox, because we may not want to open new studies in the current window, when strategic comparison rules are in effect
                        if (studyDocument.IsCurrentStudy == lightbox.ContainsCurrentStudy() || !App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy)
                        {
                            // Example: candidates L1 and L2 qualify, with newest dates d1 < d2 and
                            // a new study dated between them. L1 is chosen, and because the new
                            // date is after d1 the loop stops, so L2 is never considered.
                            suitableLightBox = lightbox;

                            //Check if new study's date is the most recent for this patient, when strategic comparison rules are in effect
                            if (studyDocument.Model.DocumentData.StudyDate.CompareTo(lightbox.MostRecentStudyDate) > 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return suitableLightBox;
        }

        /// <summary>
        /// Places a study in a lightbox while the layout is suspended. OpenStudy added the study to
        /// _openStudies beforehand, so the scan below normally finds it and the placement block
        /// runs. A study already held by some lightbox is brought forward and merged; otherwise it
        /// is prepared and opened in a chosen lightbox.
        /// </summary>
        private void OpenStudyInfo(OpenStudyInfo studyInfo)
        {
            if (studyInfo == null)
            {
                return;
            }

            LightBox lightboxToUse = null;
            StudyDocumentViewModel studyToUse = null;
            bool alreadyExisting = false;
            // Turn off layout when opening a study group.  Re-enabling the layout (ResumeLayout method) sets
            // the images to load.  If we don't suspend layout then OUT OF MEMORY exceptions can be thrown.
            if (!_layoutSuspended)
            {
                _lightboxLayoutManager.SuspendLayout();
            }

            foreach (var study in _openStudies)
            {
                if (study == studyInfo.Study)
                {
                    studyToUse = study;
                    alreadyExisting = true;
                    break;
                }
            }

            // Closing unrelated studies runs their close handlers. Those remove entries and run
            // the orphan check, which can empty _openStudies. The next block re-adds the found
            // study in that case.
            if (CloseNonrelatedStudiesOnOpen)
            {
                CloseNonRelatedStudies(studyInfo.Study);
            }

            if (alreadyExisting && _openStudies.Count == 0)
            {
                _openStudies.Add(studyToUse);
                NotifyStudiesStateChanged();
            }

            if (alreadyExisting)
            {
                // UpdateExistingStudy returns the lightbox already holding the study after
                // bringing it forward and merging new series. The study is set up and opened fresh
                // only when no lightbox holds it.
                if ((lightboxToUse = UpdateExistingStudy(studyInfo.Study, studyInfo.Documents)) == null)
                {
                    // The study is marked current only when no lightbox holds a study with this
                    // patient ID yet. Example: a patient's first study gives a count of 0 and is
                    // current; a second study of the same patient gives a count of 1 and is not.
                    studyInfo.Study.IsCurrentStudy = (this.GetStudyCountForPatient(studyInfo.Study.Model.DocumentData.Patient.ID) == 0);
                    studyToUse.RegisterWithClientSyncService();

                    Instrumentation.Logging.Default.Verbose(Strings.MainForm0078, null, studyInfo.Study.Model.GetContext());
                    // The load start time is recorded before the series are added and the study is
                    // opened, so the later load measurement covers both steps.
                    studyInfo.Study._loadTimeStart = DateTime.Now;
                    if (studyInfo.Documents != null)
                    {
                        foreach (DisplaySetDocumentViewModel displaySetDocument in studyInfo.Documents)
                        {
                            studyToUse.AddSeries(displaySetDocument,false);
                        }
                    }

                    // The lightbox is chosen only after the current flag is set, because
                    // LookupSuitableLightBox compares that flag with each candidate's
                    // ContainsCurrentStudy.
                    lightboxToUse = this.GetCorrectLightBoxForStudy(studyToUse);
                    lightboxToUse.OpenStudyGroup(studyToUse);
                }
            }

            if (_lightboxLayoutManager != null)
            {
                _lightboxLayoutManager.ActiveLightBox = lightboxToUse;
            }
            // Resumes only if this method did the suspend. Under a workspace-level suspension, the
            // outer ResumeLayout lays out and starts the image loads.
            if (!_layoutSuspended)
            {
                _lightboxLayoutManager.ResumeLayout(true);
            }

            // Raised after activation and the resume, with the study instance found in the open
            // list.
            if (StudyGroupOpened != null)
            {
                StudyGroupOpened(this, studyToUse);
            }
        }

        /// <summary>
        /// Maps each tool to a cursor loaded by file name from the bitmap resources or to a stock
        /// cursor. Unlisted tools get the default arrow. The result is set as the cursor shared by
        /// image controls.
        /// </summary>
        private void SelectCursor(RadiologistTool currentTool)
        {
            Cursor cursor = null;
            switch (currentTool)
            {
                case RadiologistTool.AnnotateROIPolygon:
                    cursor = Resources.Bitmaps.GetCursor("roi_polygon.cur");
                    break;

                case RadiologistTool.AnnotateROICircle:
                    cursor = Resources.Bitmaps.GetCursor("roi_circle.cur");
                    break;

                case RadiologistTool.AnnotateROIEllipse:
                    cursor = Resources.Bitmaps.GetCursor("roi_ellipse.cur");
                    break;

                case RadiologistTool.AnnotateROIPoint:
                    cursor = Resources.Bitmaps.GetCursor("roi_point.cur");
                    break;

                case RadiologistTool.AnnotateROIRectangle:
                    cursor = Resources.Bitmaps.GetCursor("roi_rect.cur");
                    break;

                case RadiologistTool.AnnotatePen:
                    cursor = Resources.Bitmaps.GetCursor("pen.cur");
                    break;

                case RadiologistTool.AnnotatePoint:
                case RadiologistTool.AnnotateMeasurePoint:
                    cursor = Resources.Bitmaps.GetCursor("point.cur");
                    break;

                case RadiologistTool.AnnotatePolygon:
                    cursor = Resources.Bitmaps.GetCursor("polygon.cur");
                    break;

                case RadiologistTool.AnnotateMeasure:
                case RadiologistTool.AnnotateMeasurePath:
                case RadiologistTool.AnnotateMeasureArea:
                case RadiologistTool.AnnotateMeasureGraph:
                case RadiologistTool.AnnotateMeasureVolume:
                    cursor = Resources.Bitmaps.GetCursor("measure.cur");
                    break;

                case RadiologistTool.AnnotateCircle:
                    cursor = Resources.Bitmaps.GetCursor("circle.cur");
                    break;

                case RadiologistTool.AnnotateRectangle:
                    cursor = Resources.Bitmaps.GetCursor("rect.cur");
                    break;

                case RadiologistTool.AnnotateEllipse:
                    cursor = Resources.Bitmaps.GetCursor("ellipse.cur");
                    break;

                case RadiologistTool.AnnotateArrow:
                    cursor = Resources.Bitmaps.GetCursor("arrow.cur");
                    break;

                case RadiologistTool.AnnotateText:
                    cursor = Resources.Bitmaps.GetCursor("text.cur");
                    break;

                case RadiologistTool.AnnotateMeasureAngle:
                    cursor = Resources.Bitmaps.GetCursor("measureangle.cur");
                    break;

                case RadiologistTool.AnnotateVoice:
                    cursor = Resources.Bitmaps.GetCursor("voice.cur");
                    break;

                case RadiologistTool.ReverseCrossLocalize:
                    cursor = System.Windows.Forms.Cursors.Cross;
                    break;

                case RadiologistTool.AnnotateCoordinates:
                    cursor = System.Windows.Forms.Cursors.Cross;
                    break;

                case RadiologistTool.MoveImages:
                    cursor = System.Windows.Forms.Cursors.SizeAll;
                    break;

                case RadiologistTool.None:
                    cursor = System.Windows.Forms.Cursors.Default;
                    break;

                default:
                    cursor = System.Windows.Forms.Cursors.Default;
                    break;
            }
            ImageControl.CurrentCursor = cursor;
        }

        /// <summary>
        /// Before overwriting the tool click or drag slot, each case saves the old value into
        /// _previousClickMode or _previousDragMode so the CurrentTool setter can restore it. Spine
        /// labeling saves and overwrites both slots. None saves nothing and reloads both slots from
        /// the user's mouse preferences. Tools with no case leave the mouse modes untouched.
        /// </summary>
        private void SelectMouseMapping(RadiologistTool currentTool)
        {
            switch (currentTool)
            {
                case RadiologistTool.AnnotateArrow:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawArrow;
                    break;

                case RadiologistTool.AnnotateCircle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawCircle;
                    break;

                case RadiologistTool.AnnotateCoordinates:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.CoordinatesLocalize;
                    break;

                case RadiologistTool.AnnotateEllipse:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawEllipse;
                    break;

                case RadiologistTool.AnnotateMeasure:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasureLinear;
                    break;

                case RadiologistTool.AnnotateMeasurePath:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasurePath;
                    break;

                case RadiologistTool.AnnotateMeasureArea:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasureArea;
                    break;

                case RadiologistTool.AnnotateMeasureGraph:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasureGraph;
                    break;

                case RadiologistTool.AnnotateMeasureVolume:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasureVolume;
                    break;

                case RadiologistTool.AnnotateMeasureAngle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.MeasureAngle;
                    break;

                case RadiologistTool.AnnotatePen:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.FreeHand;
                    break;

                case RadiologistTool.AnnotatePoint:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.ClickAnnotation;
                    break;

                case RadiologistTool.AnnotateMeasurePoint:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.MeasurePoint;
                    break;

                case RadiologistTool.AnnotatePolygon:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawPolygon;
                    break;

                case RadiologistTool.AnnotateRectangle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawRectangle;
                    break;

                case RadiologistTool.AnnotateText:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.DrawText;
                    break;

                case RadiologistTool.AnnotateROICircle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawCircularROI;
                    break;

                case RadiologistTool.AnnotateROIEllipse:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawEllipticalROI;
                    break;

                case RadiologistTool.AnnotateROIPoint:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.DrawPointROI;
                    break;

                case RadiologistTool.AnnotateROIPolygon:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawPolygonROI;
                    break;

                case RadiologistTool.AnnotateCobbAngle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.CobbAngle;
                    break;

                // Calcium scoring is bound to the rectangular ROI drag mode. Its start and end
                // hooks run separately in the CurrentTool setter.
                case RadiologistTool.CalciumScoring:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.RectangularROI;
                    break;

                case RadiologistTool.AnnotateROIRectangle:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawRectangularROI;
                    break;

                case RadiologistTool.MoveImages:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.Pan;
                    break;

                // Reloads both slots from the stored mouse preferences instead of from the saved
                // fields. The setter has already restored and reset those fields before this runs.
                case RadiologistTool.None:
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = App.Instance.Preferences.Mouse.GetClickMode(App.Instance.Preferences.Mouse.SelectedToolClickSlot);
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = App.Instance.Preferences.Mouse.GetDragMode(App.Instance.Preferences.Mouse.SelectedToolDragSlot);
                    break;

                case RadiologistTool.ReverseCrossLocalize:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.ReverseCrossLocalize;
                    break;

                // The only case that overwrites both slots, so both saved fields are set and both
                // are restored on the next switch.
                case RadiologistTool.SpineLabeling:
                    _previousClickMode = (int)DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot];
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.ClickModes[(int)App.Instance.Preferences.Mouse.SelectedToolClickSlot] = DicomImageControl.ClickMode.SpineLabeling;
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.SpineLabeling;
                    break;

                case RadiologistTool.AnnotateEjectionFraction:
                    _previousDragMode = (int)DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
                    DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot] = DicomImageControl.DragMode.DrawEF;
                    break;
            }
        }

        /// <summary>
        /// Builds the description from the open studies, keeping one entry per distinct patient ID
        /// in opening order and skipping studies without a model, data or patient. The first
        /// patient is formatted with the name format, and each further one is appended through a
        /// second format that takes the text built so far. With no qualifying study, the
        /// empty-workspace text is kept.
        /// </summary>
        private void UpdateDescription()
        {
            string description = EMPTY_WORKSPACE_TEXT;
            List<StudyDocumentViewModel> studyDocuments = new List<StudyDocumentViewModel>();

            // Runs the orphan check first, so the Studies copy below already reflects a cleared
            // list when only one empty lightbox remains.
            ClearOrphanedOpenStudiesSafely();
            foreach (StudyDocumentViewModel study in this.Studies)
            {
                bool found = false;
                if (study.Model != null && study.Model.DocumentData != null && study.Model.DocumentData.Patient != null)
                {
                    foreach (StudyDocumentViewModel studyInDescription in studyDocuments)
                    {
                        if (studyInDescription.Model != null && studyInDescription.Model.DocumentData != null && studyInDescription.Model.DocumentData.Patient != null &&
                            studyInDescription.Model.DocumentData.Patient.ID == study.Model.DocumentData.Patient.ID)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        studyDocuments.Add(study);
                    }
                }
            }

            // Example: open studies for patients A, A, B give two entries, A then B; the second A
            // is skipped by the patient-ID comparison above.
            if (studyDocuments.Count > 0)
            {
                description = string.Format(Strings.NameFormatter, studyDocuments[0].Model.DocumentData.Patient.LastName, studyDocuments[0].Model.DocumentData.Patient.FirstName);
                for (int i = 1; i < studyDocuments.Count; i++)
                {
                    description = string.Format(Strings.R_Workspace0007, description, studyDocuments[i].Model.DocumentData.Patient.LastName, studyDocuments[i].Model.DocumentData.Patient.FirstName);
                }
            }

            if (_description != description)
            {
                _description = description;
            }
        }

        /// <summary>
        /// Finds the first lightbox that can bring the study to the front and sets the window back
        /// to Normal if it is minimized or maximized. It then merges series into that lightbox's
        /// active study: series not yet present are loaded if needed and added, and series already
        /// present are put back into the layout by clearing ExcludeFromLayout on the matching
        /// presenter view model. Returns null if no lightbox holds the study.
        /// </summary>
        private LightBox UpdateExistingStudy(StudyDocumentViewModel study, List<DisplaySetDocumentViewModel> documents)
        {
            LightBox lightboxToUse = null;
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                if (lightbox.BringStudyToFront(study))
                {
                    if (WindowState != FormWindowState.Normal)
                    {
                        this.WindowState = FormWindowState.Normal;
                    }

                    List<DisplaySetDocumentViewModel> newDocs = null;
                    // A null or empty document list means the whole study is reopened: it is
                    // reloaded and its own series list is used.
                    if (documents == null || documents.Count() == 0)
                    {
                        study.LoadOld();
                        newDocs = study.Series;
                    }
                    else
                    {
                        newDocs = documents;
                    }

                    bool activeStudyDocsExist = (lightbox != null && lightbox.ActiveStudy != null && lightbox.ActiveStudy.Series != null);
                    
                    // Check against lightbox if where is anything to refresh with the new Study
                    if ((newDocs != null && newDocs.Count > 0) && activeStudyDocsExist)
                    {
                        foreach (DisplaySetDocumentViewModel displaySetDocument in newDocs)
                        {
                            // Matches series by instance UID. SingleOrDefault throws if the active
                            // study holds two series with the same UID.
                            DisplaySetDocumentViewModel tempDisplaySetDoc = lightbox.ActiveStudy.Series
                                .SingleOrDefault(o => o.DocumentData.SeriesInstanceUID == displaySetDocument.DocumentData.SeriesInstanceUID);
                            if (tempDisplaySetDoc == null)
                            {
                                if (displaySetDocument.State != DocumentState.Loaded)
                                {
                                    displaySetDocument.LoadOld();
                                }
                                lightbox.ActiveStudy.AddSeries(displaySetDocument,false);
                                
                            }
                            else
                            {
                                foreach (DisplaySetDocumentViewModel documentViewModel in lightbox.StudyPresenterAdapter.DisplaySetDocumentViewModels)
                                {
                                    if (documentViewModel.IsSeries && documentViewModel.Model.GetSeriesInstanceUID() == tempDisplaySetDoc.DocumentData.SeriesInstanceUID)
                                    {
                                        // Only the first matching series view model in the
                                        // presenter adapter is re-included; the loop stops there.
                                        documentViewModel.ExcludeFromLayout = false; 
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    lightboxToUse = lightbox;
                    break;
                }
            }
            return lightboxToUse;
        }

        /// <summary>
        /// Picks a replacement primary from the open studies whose status is not New, sorted by
        /// status descending and then by newest date. A checked-out study is taken only when its
        /// current user's ID equals the data source's user ID; other checked-out studies are
        /// skipped. The first study with any other status is taken at once. If nothing qualifies,
        /// everything is closed. Otherwise the user is asked, with No as the default, unless
        /// autopromote is set, and No also closes everything.
        /// </summary>
        private void FindNewPrimaryFromComparisons(LightBox lightBoxBeingRemoved, bool autoPromoteToPrimary)
        {
            if (Studies.Count == 0)
            {
                return;
            }
            // The null checks in the where clause keep the orderby from dereferencing missing
            // models or data.
            var sortedStudies = from StudyDocumentViewModel st in Studies
                                where st != null && st.Model != null && st.Model.DocumentData != null && st.Model.DocumentData.StudyStatus != Meltavex.PACS.Services.StudyStatus.New
                                orderby st.Model.DocumentData.StudyStatus descending, st.Model.DocumentData.StudyDate descending
                                select st;
            StudyDocumentViewModel studyWeWillAttemptToSwapTo = null;
            foreach (StudyDocumentViewModel study in sortedStudies)
            {
                if (study.Model.DocumentData.StudyStatus == StudyStatus.Checked_Out)
                {
                    //Give priority to assigned studies from current user
                    if (study.Model.DocumentData.CurrentUser.ID == study.Model.DocumentData.Datasource.UserID)
                    {
                        studyWeWillAttemptToSwapTo = study;
                        break;
                    }
                }
                else // if this is the first Study non in-progress - it is what we are swapping to
                {
                    studyWeWillAttemptToSwapTo = study;
                    break;
                }
            }
            // Reached when every candidate was New or was checked out to another user.
            if (studyWeWillAttemptToSwapTo == null)
            {
                // there are no studies we can swap it out for - auto close this
                this.CloseAllStudies();
                return;
            }
            string nl = Environment.NewLine;
            PatientStudyDocumentData temp = studyWeWillAttemptToSwapTo.Model.DocumentData;
            if (autoPromoteToPrimary || DialogResult.Yes == MessageBox.Show(
                                            string.Format(Strings.PrimaryStudyPrompt,
                                                          nl + nl, temp.StudyDescription,
                                                          nl, temp.StudyDate.ToShortDateString() + " " + temp.StudyDate.ToShortTimeString(),
                                                          nl, temp.Patient.ToLastNameFirstNameString(),
                                                          nl, temp.StudyStatus.ToString()), Strings.PrimaryStudyPromptTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                // With more than one study open, the chosen study is removed from whichever other
                // lightbox holds it and placed in a new lightbox added to the layout. With only
                // one study, that study just becomes current in place.
                if (Studies.Count() > 1)
                {
                    try
                    {
                        foreach (LightBox lightbox in _lightboxLayoutManager)
                        {
                            if (!object.ReferenceEquals(lightbox, lightBoxBeingRemoved))
                            {
                                if (lightbox.ContainsStudy(studyWeWillAttemptToSwapTo))
                                {
                                    lightbox.RemoveStudyGroup(studyWeWillAttemptToSwapTo);
                                    break;
                                }
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // reenterant collection change
                    }
                    // and open a new lightbox that replaces studyWe will attempt
                    LightBox lb = new LightBox(0, _openStudiesManager);
                    // Built directly instead of through CreateLightBox, so it gets index 0, no
                    // title from the license manager and no display-panel suspension.
                    lb.AddStudyGroup(studyWeWillAttemptToSwapTo);
                    _lightboxLayoutManager.Add(lb);
                }
                else
                {
                    // A single remaining study only has its flags changed: it becomes current and
                    // stops being a second study.
                    studyWeWillAttemptToSwapTo.IsCurrentStudy = true;
                    studyWeWillAttemptToSwapTo.IsSecondStudy = false;
                }
            }
            else
            {
                // punt close all since user is going to swap it out for study determined another way
                this.CloseAllStudies();
            }
        }

        #endregion Private Methods

        /// <summary>
        /// A queued operation and its argument: a DisplayMonitors, an OpenStudyInfo, a boxed
        /// FormWindowState, or null for creating the default lightbox. As a struct it is stored in
        /// the list by value.
        /// </summary>
        private struct PendingUpdateInfo
        {
            public UpdateOperation PendingOperation;
            public object OperationInfo;

            public PendingUpdateInfo(UpdateOperation operation, object info)
            {
                this.PendingOperation = operation;
                this.OperationInfo = info;
            }
        }

        /// <summary>
        /// None is never queued by this class and has no case during replay, so it would be
        /// ignored.
        /// </summary>
        private enum UpdateOperation
        {
            None,
            EnableMonitors,
            CreateDefaultLightbox,
            OpenStudy,
            WindowState
        }

        /// <summary>
        /// Closes all open studies in workspace
        /// </summary>
        public bool CloseAllStudies()
        {
            // Flag that all studies are being closed
            ClosingAllStudies = true;
            try
            {
                // Surrounds the bulk close with high-resource start and end messages and a layout
                // suspension. Lightboxes emptied during the close are deferred and closed when
                // ResumeLayout brings the count back to zero.
                HighResourceOperationsMediator.Instance.NotifyColleagues(HighResourceMessages.HighResourceOperationStarted, null);
                this.SuspendLayout();
                bool closed = _lightboxLayoutManager.CloseAllStudies();
                this.ResumeLayout(Visible);

                HighResourceOperationsMediator.Instance.NotifyColleagues(HighResourceMessages.HigResourceOperationEnded, null);

                return closed;
            }
            finally
            {
                // Cleared in finally, so the shared flag is reset even when the close throws.
                ClosingAllStudies = false;
            }
        }
        /// <summary>
        /// Closes the specified study.
        /// </summary>
        /// <param name="studyToClose"></param>
        public void CloseStudy(StudyDocumentViewModel studyToClose)
        {
            // Closes the study in the first lightbox that contains it. That lightbox's
            // study-closed event then drives the cleanup in OnLightboxStudyGroupClosed.
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                if (lightbox.Studies.Contains(studyToClose))
                {
                    lightbox.CloseStudy(studyToClose);
                    break;
                }
            }
        }

        /// <summary>
        /// Creates one predefined lightbox.
        /// </summary>
        public void CreateDefaultLightBox()
        {
            // In CD mode no default lightbox is created, whether the workspace is visible or
            // hidden.
            if (App.Instance.IsCdMode)
            {
                return;
            }
            // Visible: the lightbox is added now with ID 0. Hidden: creation is queued and
            // replayed when the workspace is shown.
            if (Visible)
            {
                LightBox lightbox = CreateLightBox();
                lightbox.ID = 0;
                _lightboxLayoutManager.Add(lightbox);
            }
            else
            {
                PendingUpdateInfo info = new PendingUpdateInfo(UpdateOperation.CreateDefaultLightbox, null);
                _pendingUpdates.Add(info);
            }
        }

        /// <summary>
        /// Opens the specified study group in the workspace.
        /// </summary>
        /// <param name="studyInfo">The study and documents to open.</param>
        public void OpenStudy(OpenStudyInfo studyInfo)
        {
            // Looks up a hanging protocol by modality and study description. If it names a
            // registered external display provider, all studies are closed, the viewer is
            // minimized, the study is launched there and an audit entry is written. Otherwise the
            // viewer is restored from minimized, the study joins _openStudies at once, and it is
            // placed now if visible or queued until shown.
            if (studyInfo == null)
            {
                throw new ArgumentNullException(Strings.R_Workspace0003);
            }

            //Get Hanging Protocol for the Study
            IHangingProtocolManagerService hpManagerService = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolManagerService>();
            IHangingProtocolLookupService lookupService = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolLookupService>();
            var match = lookupService.LookupHangingProtocol(studyInfo.Study.Model.DocumentData.Modality, studyInfo.Study.Model.DocumentData.StudyDescription);
            var hp = match as Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol;
            // String.Equals(string) compares display names ordinally and case-sensitively against
            // the protocol's external display name.
            IExternalDisplayProvider extDisplayProvider = hpManagerService.ExternalDisplayProviders.FirstOrDefault(o => o.DisplayName.Equals(hp.ExternalDisplayName));
            HangingProtocolDefinition _currentHangingProtocol = hp;
            if (_currentHangingProtocol != null && extDisplayProvider != null)
            {
                // Close all open studies
                this.CloseAllStudies();

                //Launch Third Party Integration
                _lightboxLayoutManager.WindowState = FormWindowState.Minimized;
                // This provider type first gets the dictation trigger file prepared, then its
                // launch receives a prior-study retriever along with the study parameters.
                if (extDisplayProvider is BELLENOMammoProvider) // Prior Exam Retrieval
                {
                    this.PrepareBELLENODictationTrigger(studyInfo);
                    extDisplayProvider.Launch(DicomViewer.CreateStudyParameterDict(studyInfo.Study, true), new BELLENOPriorStudyRetriever(studyInfo.Study, App.Instance.ServiceProvider.Resolve<IStudyStatusController>()));
                }
                else
                {
                    extDisplayProvider.Launch(DicomViewer.CreateStudyParameterDict(studyInfo.Study, true));
                }
                // Record that the study was launched in an external viewer
                if (studyInfo.Study.Model.DocumentData.Datasource != null)
                {
                    // The audit context is filled from the patient and study fields, and the entry
                    // is written only when the study has a data source to log through.
                    StudyContext context = new StudyContext()
                    {
                        PatientGroup = studyInfo.Study.Model.DocumentData.Patient.PatientGroup,
                        PatientID = studyInfo.Study.Model.DocumentData.Patient.ID,
                        Accession = studyInfo.Study.Model.DocumentData.AccessionNumber,
                        StudyDate = studyInfo.Study.Model.DocumentData.StudyDate,
                        Modality = studyInfo.Study.Model.DocumentData.Modality
                    };
                    studyInfo.Study.Model.DocumentData.Datasource.Logging.Audit(Strings.R_MainForm0093
                        , null, studyInfo.Study.Model.DocumentData.Datasource.UserName, context);
                }
            }
            else
            {
                //Ensure that dicom viewer window is not minimized before opening the study
                if (_lightboxLayoutManager.WindowState == FormWindowState.Minimized)
                {
                    // The viewer is restored before the study is added, so a study opened after an
                    // external launch is not placed in a minimized window.
                    _lightboxLayoutManager.WindowState = FormWindowState.Normal;
                }

                // Added before placement, and even when only queued, so Studies, Description and
                // the browser's open state reflect the request at once. OpenStudyInfo later finds
                // the study in this list.
                _openStudies.Add(studyInfo.Study);
                NotifyStudiesStateChanged();

                // Visible: the study is placed now. Hidden: an OpenStudy entry is queued, which
                // also keeps ClearOrphanedOpenStudiesSafely from dropping the study meanwhile.
                if (Visible)
                {
                    this.OpenStudyInfo(studyInfo);
                }
                else
                {
                    PendingUpdateInfo info = new PendingUpdateInfo(UpdateOperation.OpenStudy, studyInfo);
                    _pendingUpdates.Add(info);
                }

                UpdateDescription();
            }
        }

        /// <summary>
        /// Writes a file in the user's roaming application data folder holding the Base64 of the
        /// UTF-8 dictation URL built for the study. If the data source has no integration point for
        /// its address, any existing file is deleted instead. A report URL with fewer than two
        /// segments is logged and skipped. Errors while building or writing are logged and leave
        /// the file as it was.
        /// </summary>
        private void PrepareBELLENODictationTrigger(OpenStudyInfo studyInfo)
        {
            DataSource datasource = studyInfo.Study.Model.DocumentData.Datasource;
            string path = GetRisDictationConfigPath();
            // The integration point is chosen by the data source's own address. A null result
            // leads to the deletion branch below.
            IntegrationPoint ip = datasource.GetBestIntegrationPoint(datasource.IPAddress);
            if (ip != null)
            {
                if (!string.IsNullOrEmpty(ip.ReportURL))
                {
                    // Empty parts are dropped before indexing. Example: 'a//b/c' splits into a, b,
                    // c, so tmp[1] is b, which fills the template's first slot.
                    string[] tmp = ip.ReportURL.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tmp.Length < 2)
                    {
                        studyInfo.Study.Model.DocumentData.Datasource.Logging.Warning("The DataSource.GetBestIntegrationPoint returned a malformed URL that will not be attempted to be parsed for Dynamic BELLENO Dictation", Instrumentation.ErrorSeverity.Minimal);
                        return;
                    }
                    try
                    {
                        // The second slot gets one of two form names. Which one depends on whether
                        // the configured dictation provider, upper-cased and trimmed, equals the
                        // single name tested here.
                        string url = string.Format(App.Instance.AppSettings.BELLENODictationUrlTemplate,
                                                    tmp[1],
                                                    (App.Instance.AppSettings.DictationProvider.ToUpper().Trim() == "DRAGON") ? 
                                                    "VoiceRecognitionForm" : "BasicAudioForm");
                        url += HandleRisDictationParams(studyInfo.Study.Model.DocumentData);

                        // The URL is stored as Base64 of its UTF-8 bytes, and WriteAllText
                        // replaces any earlier content of the file.
                        string encodedUrl = Convert.ToBase64String(Encoding.UTF8.GetBytes(url));
                        File.WriteAllText(path, encodedUrl);
                    }
                    catch (Exception e)
                    {
                        studyInfo.Study.Model.DocumentData.Datasource.Logging.Error("A problem occurred attempting to parse 'BELLENO Dictation Url Template' from registry: " + 
                                                                              App.Instance.AppSettings.BELLENODictationUrlTemplate, Instrumentation.ErrorSeverity.Minimal, e);
                    }
                }
            }
            else if (File.Exists(path))
            {
                // Reached only when no integration point exists and a file from an earlier study
                // is present. It is deleted so that stale URL is not used for this study.
                studyInfo.Study.Model.DocumentData.Datasource.Logging.Notify("There is no RIS associated with selected Study. Dynamic BELLENO Dictation will not be functional for this study: " + studyInfo.Study.Model.DocumentData.StudyInstanceUID);
                File.Delete(path);
            }
        }

        /// <summary>
        /// Turns a '|'-separated setting of name=field-list entries into '&amp;name=value' pairs. A
        /// field is Patient, PatientGroup, PatientID or the name of any public property of the
        /// study data, which is read by reflection. Several fields are joined with ' - '. Values
        /// are appended as they are, without URL encoding.
        /// </summary>
        private string HandleRisDictationParams(PatientStudyDocumentData studyDocument)
        {
            string inputParams = App.Instance.AppSettings.BELLENODictationUrlParams;
            if(string.IsNullOrEmpty(inputParams))
            {
                return string.Empty;
            }
            // Each entry is handled on its own inside a try, so one bad entry is logged and
            // dropped while the rest are still appended.
            List<string> urlParams = inputParams.Split('|').ToList();
            if (!urlParams.Any())
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < urlParams.Count; i++)
            {
                StringBuilder valueBuilder = new StringBuilder();
                try
                {
                    string[] paramDescriptAndValue = urlParams[i].Split('=');
                    // An entry with no '=' or with more than one '=' is skipped without a warning.
                    if (paramDescriptAndValue.Count() != 2) continue;
                    // For the ContextDisplay entry each field is prefixed with its own name and ':
                    // '. Example: 'Acc=AccessionNumber|ContextDisplay=PatientID,Modality' gives
                    // '&Acc=<accession>&ContextDisplay=PatientID: <id> - Modality: <modality>'.
                    bool IsContextDisplayParam = paramDescriptAndValue[0] == "ContextDisplay";
                    string[] paramValues = paramDescriptAndValue[1].Split(',');
                    for (int j = 0; j < paramValues.Length; j++)
                    {
                        if (IsContextDisplayParam)
                        {
                            valueBuilder.Append(paramValues[j] + ": ");
                        }
                        switch (paramValues[j])
                        {
                            case "Patient":
                                valueBuilder.Append(studyDocument.Patient);
                                break;
                            case "PatientGroup":
                                 valueBuilder.Append(studyDocument.Patient.PatientGroup);
                                break;
                            case "PatientID":
                                valueBuilder.Append(studyDocument.Patient.ID);
                                break;
                            default:
                                // For an unknown name GetProperty returns null, so GetValue throws
                                // and the catch drops the whole entry.
                                valueBuilder.Append(studyDocument.GetType().GetProperty(paramValues[j]).GetValue(studyDocument, null));
                                break;
                        }
                        // The separator goes between fields only, never after the last one.
                        if (j != paramValues.Length - 1)
                        {
                            valueBuilder.Append(" - ");
                        }
                    }
                    builder.Append(string.Format("&{0}={1}", paramDescriptAndValue[0], valueBuilder));
                }
                catch (Exception)
                {
                    studyDocument.Datasource.Logging.Warning("BELLENO Dictation Url Params in registry are malformed.");
                    continue;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds the path of the dictation URL file under the user's roaming application data
        /// folder. Directory.CreateDirectory creates any missing folders, so callers can write to
        /// the file directly.
        /// </summary>
        private string GetRisDictationConfigPath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Meltavex" + Path.DirectorySeparatorChar + "NovaPacsDictationConfig");
            if (!Directory.Exists(sb.ToString()))
            {
                Directory.CreateDirectory(sb.ToString());
            }
            sb.Append(Path.DirectorySeparatorChar + "NovaPacsDictationUrl.txt");
            return sb.ToString();
        }

        /// <summary>
        /// Refresh the Viewer.
        /// </summary>
        public void Refresh()
        {
            foreach (LightBox box in _lightboxLayoutManager)
            {
                box.Refresh();
            }
        }

        /// <summary>
        /// Updates the Lightbox's menus after a state change
        /// </summary>
        /// <param name="isActive"></param>
        public void RefreshMenus(bool isActive)
        {
            // Acts only when a lightbox is active. It refreshes that lightbox's menus and sets the
            // magnify and floating key-image toolbar check states from the workspace and the
            // lightbox.
            if (ActiveLightbox != null)
            {
                ActiveLightbox.Refreshmenus(isActive);

                App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(this.MagnifyMode, "StudyForm_MagnifyMode");
                App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(ActiveLightbox.IsKeyImagesFloating, "StudyForm_KeyImages");
            }
        }

        /// <summary>
        /// Appends the associated worklist name in parentheses to the two close-and-open-next
        /// toolbar captions. With no worklist, each caption ends with a trailing space.
        /// </summary>
        public void UpdateMenus()
        {
            string worklistName = "";
            if (AssociatedWorklist != null)
            {
                worklistName = string.Format("({0})", AssociatedWorklist.WorklistName);
            }

            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateToolbarItemText("StudyForm_CloseAndOpenNextWorklistItem",
                    string.Format("{0} {1}",
                                    Resources.StudyForm_MainMenu.StudyForm_CloseAndOpenNextWorklistItem,
                                    worklistName));

            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateToolbarItemText("StudyForm_MarkReviewedCloseAndOpenNextWorklistItem",
                    string.Format("{0} {1}",
                                    Resources.StudyForm_MainMenu.StudyForm_MarkReviewedCloseAndOpenNextWorklistItem,
                                    worklistName));
        }

        /// <summary>
        /// Resets the cursor for the specified study.
        /// </summary>
        /// <param name="study">The study to use.</param>
        public void ResetCursor(StudyDocumentViewModel study)
        {
            // Throws on null. A study that no lightbox is found for is ignored.
            if (study == null)
            {
                throw new ArgumentNullException(Strings.R_Workspace0004);
            }

            LightBox lightbox = this.LookupLightBox(study);
            if (lightbox != null)
            {
                CommandProcessor.StudyForm_ResetCursor(lightbox);
            }
        }

        /// <summary>
        /// Resets the cursor on every lightbox regardless of which studies it holds.
        /// </summary>
        public void ResetCursorOnAllLightboxes()
        {
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                CommandProcessor.StudyForm_ResetCursor(lightbox);
            }
        }

        /// <summary>
        /// For every ordered pair of lightboxes whose active studies differ, syncs the first with
        /// the series in the second's active image box, but only when that box is tiled and shows a
        /// series that is not key images. A lightbox is never paired with itself, and two
        /// lightboxes sharing an active study are skipped. With n lightboxes this makes up to n ×
        /// (n − 1) calls.
        /// </summary>
        public void SetSync()
        {
            foreach (LightBox lb in _lightboxLayoutManager)
            {
                foreach (LightBox lb2 in _lightboxLayoutManager)
                {
                    if (lb.ActiveStudy != lb2.ActiveStudy)
                    {
                        TiledImageBox ib = lb2.ActiveImageBox as TiledImageBox;
                        if (ib != null && ib.DisplaySetDocument != null && !ib.DisplaySetDocument.DocumentData.IsKeyImages)
                        {
                            lb.SetSyncWithSeries(ib.DisplaySetDocument);
                        }
                    }
                }
            }
        }

        public void SetGetWorkspaceMenuCallback(GetWorkspaceMenuCallback callback)
        {
            _getWorkspaceMenuCallback = callback;
        }

        /// <summary>
        /// Stops all Image Cines in all TiledImageBoxes
        /// </summary>
        public void StopAllCines()
        {
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                lightbox.StopAllCines();
            }
        }

        /// <summary>
        /// Syncs the image provided across all other images from all other studies.
        /// </summary>
        public void SyncWithImage(ImageDocumentViewModel refDoc, int refSlot, bool onlyCorrespondingSlot, Vector3D refPoint, ImageSlotManager imageLayout)
        {
            // The same reference image, slot and point go to every lightbox, including the one the
            // image came from; each lightbox decides how to apply it.
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                lightbox.SyncWithImage(refDoc, refSlot, onlyCorrespondingSlot, refPoint, imageLayout);
            }
        }

        /// <summary>
        /// Returns Description, so each call also recomputes it and runs the orphan check.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Stops at the first lightbox that reports bringing the study and its requested series to
        /// the front.
        /// </summary>
        internal void BringToFront(OpenStudyInfo openStudyInfo)
        {
            foreach (LightBox lightbox in _lightboxLayoutManager)
            {
                if (lightbox.BringStudyAndSeriesToFront(openStudyInfo.Study, openStudyInfo.Documents))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Suspends the drawing of the layout.
        /// </summary>
        public void SuspendLayout()
        {
            // Counts nested calls. Only the first one suspends the manager, so Suspend and Resume
            // pairs can nest.
            SuspendCount++;
            if (!_layoutSuspended)
            {
                _layoutSuspended = true;
                _lightboxLayoutManager.SuspendLayout();
            }
        }

        /// <summary>
        /// Resumes the drawing of the layout.
        /// </summary>
        /// <param name="layout">

        /// <c>true</c> to resume drawing the layout; otherwise, <c>false</c>.

        /// </param>
        public void ResumeLayout(bool layout)
        {
            // Only the resume that brings the count to zero lays out again and hides and closes
            // the lightboxes deferred by TryCloseLightBox. A resume with no matching suspend does
            // nothing: SuspendCount clamps at zero and _layoutSuspended is already false.
            SuspendCount--;

            if (_layoutSuspended && SuspendCount <= 0)
            {
                _lightboxLayoutManager.ResumeLayout(layout);
                
                // See the comment in the override of the OnSizeChanged() method on the DisplayPanel
                // class for how this came about.
                foreach (LightBox lightBoxToClose in _lightBoxesToClose)
                {
                    // Each deferred lightbox was already removed from the manager, so hiding and
                    // closing it here only ends its window.
                    lightBoxToClose.Hide();
                    lightBoxToClose.Close();
                }
                _lightBoxesToClose.Clear();
                _layoutSuspended = false;
            }
        }

        /// <summary>
        /// Raises AssociatedWorklistChanged only when a different reference is assigned.
        /// </summary>
        public Meltavex.Pacs.StudyBrowserView.Models.Filters.AdvancedWorklist AssociatedWorklist
        {
            get { return _associatedWorklist; }
            set
            {
                if (_associatedWorklist != value)
                {
                    _associatedWorklist = value;
                    if (AssociatedWorklistChanged != null)
                    {
                        AssociatedWorklistChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps at zero, so unbalanced ResumeLayout calls cannot leave a negative count that
        /// would absorb later suspensions.
        /// </summary>
        private int SuspendCount
        {
            get { return _suspendCount; }
            set
            {
                _suspendCount = value;
                if (_suspendCount < 0)
                {
                    _suspendCount = 0;
                }
            }
        }

        /// <summary>
        /// Appends a new empty lightbox, with ID equal to the count before the add, and makes it
        /// active. It does not check visibility.
        /// </summary>
        public void AddSplit()
        {
            LightBox lightbox = CreateLightBox();
            lightbox.ID = _lightboxLayoutManager.Count;
            _lightboxLayoutManager.Add(lightbox);

            _lightboxLayoutManager.ActiveLightBox = lightbox;
        }

        /// <summary>
        /// Activates each lightbox from a copied list, so activation events that change the
        /// manager's collection cannot break the loop. The lock is taken on the manager object
        /// itself.
        /// </summary>
        public void BringToFront()
        {
            lock (_lightboxLayoutManager)
            {
                var tempLightboxCopy = _lightboxLayoutManager.ToList();
                foreach (LightBox lightbox in tempLightboxCopy)
                {
                    lightbox.ActivateWithoutSettingAsActiveChild();
                }
            }
        }

        /// <summary>
        /// Clears the manager while this workspace's handlers are still hooked, so the manager's
        /// clear and removal events reach them first. Then it disposes the manager, unhooks the
        /// handlers and nulls the field.
        /// </summary>
        public void Dispose()
        {
            _lightboxLayoutManager.Clear();

            _lightboxLayoutManager.Dispose();
            _lightboxLayoutManager.LightBoxRemoved -= new EventHandler(OnLightBoxRemoved);
            _lightboxLayoutManager.LightBoxClosed -= new EventHandler(OnLightboxClosed);
            _lightboxLayoutManager.LightBoxClosing -= new EventHandler(OnLightBoxClosing);
            _lightboxLayoutManager.LightBoxActivated -= new EventHandler(OnLightboxActivated);
            _lightboxLayoutManager.CollectionClear -= new CollectionClearEventHandler(OnLightboxLayoutManagerCollectionClear);
            _lightboxLayoutManager.ItemRemoved -= new CollectionEventHandler(OnLightboxLayoutManagerItemRemoved);
            _lightboxLayoutManager.ItemAdded -= new CollectionEventHandler(OnLightboxLayoutManagerItemAdded);
            _lightboxLayoutManager = null;
        }

        /// <summary>
        /// Sends the browser the open/closed flag only when it differs from the last one sent.
        /// Example: opening the first study sends true, a second study sends nothing, and closing
        /// the last study sends false.
        /// </summary>
        private void NotifyStudiesStateChanged()
        {
            bool lastStudyOpen = (_openStudies.Count > 0);

            if (lastStudyOpen != _lastStudyOpenFlag)
            {
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudyOpenStateChanged, lastStudyOpen);
            }

            _lastStudyOpenFlag = lastStudyOpen;
        }
    }
}
