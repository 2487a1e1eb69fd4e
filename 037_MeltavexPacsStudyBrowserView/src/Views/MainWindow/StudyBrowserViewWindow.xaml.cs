/*
 * Hosts the study browser's docked Telerik panes and keeps their layout, window geometry, theme
 * and hotkeys in step with preferences and mediator messages. The constructor subscribes every
 * handler, and the window stays hidden until both the window has loaded and a preferences object
 * has arrived; whichever of WindowLoaded and OnPreferencesLoaded runs second calls
 * LoadLayoutPreferences, which applies the geometry, the docking XML and the theme, then shows the
 * window. Later user changes to size, position, state or docking feed a one-second debounce on a
 * timer that writes the layout back into Preferences and broadcasts it. Pane visibility changes
 * are reported to the view menu through VisibilityChanged messages. Report and thumbnail requests
 * for the selected study are deferred until their pane is the selected, pinned tab.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Reports;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Shared.Messaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Meltavex.Pacs.StudyBrowserView.ViewModels.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Styles;

using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes.Menus;
using Meltavex.Pacs.StudyBrowserView.Resources;


namespace Meltavex.Pacs.StudyBrowserView.Views.MainWindow {
    public partial class StudyBrowserViewWindow : Window
    {
        /// <summary>
        /// Current preferences, replaced on each load; SaveLayoutPreferences writes the live layout
        /// back into this same object before broadcasting it.
        /// </summary>
        public static StudyBrowserViewPreferences Preferences;
        /// <summary>
        /// The preferences that were current before the latest load; LoadLayoutPreferences compares
        /// against them so an unchanged window state or docking layout is not reapplied.
        /// </summary>
        public static StudyBrowserViewPreferences PreviousPreferences;
        /// <summary>
        /// Set from the AllowAutoSearchChanged message by an unboxing cast, so that message must
        /// carry a bool.
        /// </summary>
        public static bool AllowAutoLoadResultsSetting;
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed window.
        /// </summary>
        public static StudyBrowserViewWindow Instance;
        /// <summary>
        /// Set once in WindowLoaded; together with _preferencesLoaded it gates layout loading,
        /// saving and change tracking.
        /// </summary>
        bool _windowLoaded = false;
        private bool _preferencesLoaded = false;
        /// <summary>
        /// True while the debounce timer is running; read and written only under a lock on
        /// _preferencesChangedTimer, because the timer's Elapsed handler runs off the UI thread.
        /// </summary>
        private bool _timerStarted = false;
        /// <summary>
        /// Time at which LoadLayoutPreferences began applying values; layout events within one
        /// second after it are ignored so that restoring a layout does not schedule a save of
        /// itself.
        /// </summary>
        private DateTime _calledUpdateWindowLayout;
        /// <summary>
        /// Time of the latest user layout change; the timer saves only once more than one second
        /// has passed since this value.
        /// </summary>
        private DateTime _lastLayoutUpdateTime;
        /// <summary>
        /// Study the last report request was sent for; compared by reference so the same study
        /// object is not requested twice.
        /// </summary>
        private object _lastStudyProcessedForReport;
        /// <summary>
        /// Study the last thumbnail request was sent for, compared by reference like the report
        /// counterpart.
        /// </summary>
        private object _lastStudyProcessedForImages;
        /// <summary>
        /// Drives the delayed save and also serves as the lock object for _timerStarted.
        /// </summary>
        private readonly Timer _preferencesChangedTimer = new Timer();
        /// <summary>
        /// Whether docking tabs are shown; each call to OnShowHideDockingTabs flips it.
        /// </summary>
        private bool _showDockingTabs = true;

        /// <summary>
        /// Set by the constructor; when false, preliminary panes are stripped from restored
        /// layouts, and when true their legacy headers are renamed.
        /// </summary>
        public static bool SupportsPreliminaryReports = false;
        public static bool ShowStatStudiesOnTopInPatientHistory = false;

        public static bool IsCdMode = false;

        public static bool IsBetaSite = false;

        public static bool IsAutomated = false;

        public static bool ShowAutoSearchInBeta = true;

        /// <summary>
        /// Latest study from either selection message; LoadReport and LoadImages read it and may
        /// act on it later, when their pane is activated.
        /// </summary>
        public object LastStudySelected;

        /// <summary>
        /// Registers every mediator handler before any message can be processed. Any registered
        /// message may arrive before WindowLoaded, so handlers that depend on the loaded window
        /// check _windowLoaded first.
        /// </summary>
        public StudyBrowserViewWindow(bool supportsPreliminaryReports, bool isCdMode)
        {
            Instance = this;
            SupportsPreliminaryReports = supportsPreliminaryReports;
            IsCdMode = isCdMode;

            // Suppress output of DataBinding messages.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;

            // Set this to StudyBrowser so we can distinguish between reports on different views
            ReportView.CreationContext = new ReportViewCreationContext
            {
                CreationType = ReportViewCreationType.StudyBrowser
            };

            // Load up all the controls defined in the front end XAML
            InitializeComponent();
            // Kept hidden until LoadLayoutPreferences finishes, so the user never sees the default
            // layout before the saved one replaces it.
            Visibility = Visibility.Hidden;
            DataContext = new StudyBrowserViewModel();

            // Register for notification about menu item updates
            InternalMediator.Instance.Register(InternalMessages.ViewMenuItemClicked,
                                               OnViewMenuItemClicked);

            // Register for notification about showing or hiding the docking tabs
            InternalMediator.Instance.Register(InternalMessages.ShowHideDockingTabs,
                                               OnShowHideDockingTabs);

            //selected study inside study browser
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal,
                                               OnSelectedStudyChanged);


            // Register for notification about preferences loaded
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded,
                                                           OnPreferencesLoaded);

            // Save the layout when the application exits
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ApplicationExiting,
                                                           o => SaveLayoutPreferences());

            // Rebuilds the window's hotkeys whenever the command list arrives.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserMenuItemsLoaded, OnMenuItemsLoaded);

            // StudyBrowserView Requested
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ShowStudyBrowserRequested, OnShowStudyBrowserRequested);

            // PatientHistory study selected
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.PatientHistoryStudySelected, OnSelectedStudyChanged);

            // Register for notification about the auto search setting
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.AllowAutoSearchChanged,
                                                           OnAllowAutoSearchChanged);

            // The window also receives its own ColorThemeChanged broadcast from SetupTheme, which
            // is how the toolbar matching a restored theme gets chosen.
            ThemesMediator.Instance.Register(ThemesMediatorMessages.ColorThemeChanged, OnColorThemeChanged);

            // Register to retrieve the height of the Studies filter
            FilterMediator.Instance.Register(FilterMessages.FilterHeightChanged,
                                             OnFilterHeightChanged);

            // With a 1000 ms tick and a one-second quiet period, a save lands one to two seconds
            // after the last change. Example: a change at t=0 starts the timer; a further change
            // at t=1.5 moves the stamp; the tick at t=2 sees 0.5 s and waits; the tick at t=3 sees
            // 1.5 s and saves.
            _preferencesChangedTimer.Interval = 1000;
            _preferencesChangedTimer.Elapsed += PreferencesChangedTimerElapsed;

            // If preliminary reports are supported, make these controls visible
            if (SupportsPreliminaryReports)
                ShowPreliminaryReportsViews();

            // In CD mode, the image, hanging protocol and statistics panes are collapsed for good;
            // nothing else in the window changes their Visibility back.
            if(isCdMode)
            {
                this.SeriesImages.Visibility = Visibility.Collapsed;
                this.HangingProtocols.Visibility = Visibility.Collapsed;
                this.ViewerStatistics.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Forwards the version to the view model only when DataContext still holds a
        /// StudyBrowserViewModel; otherwise the call does nothing.
        /// </summary>
        public void SetVersion(int majorVersion, int minorVersion) 
        {
            StudyBrowserViewModel model = this.DataContext as StudyBrowserViewModel;
            if (model != null)
            {
                model.SetVersion(majorVersion, minorVersion);
            }
        }

        /// <summary>
        /// Ignores its payload and always toggles; SetupDockingTabVisibility relies on this by
        /// presetting the inverse value and calling it with null.
        /// </summary>
        private void OnShowHideDockingTabs(object obj)
        {
            _showDockingTabs = !_showDockingTabs;
            // Collapses or restores the panes before the menu is told the new state.
            UpdateDockingTabVisibility();
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.DockingTabs, Visible = _showDockingTabs });

            // Skips the outgoing notice while an incoming message is being handled, so a toggle
            // requested from outside is not echoed back to its sender.
            if (StudyBrowserIncomingMediator.ProcessingIncomingMessage == false)
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ShowDockingTabsChanged, _showDockingTabs);
        }

        /// <summary>
        /// With tabs hidden, a pane is collapsed only if it is pinned, sits in a group, and that
        /// group has at most one pinned pane that is not hidden. Example: a group with two such
        /// panes keeps both visible (count 2), while a group with one collapses it. With tabs
        /// shown, every pane is made visible.
        /// </summary>
        private void UpdateDockingTabVisibility()
        {
            //Ensure There's more than 1 tab pinned in the group.
            //This is to prevent the weird selection/highlight issue where the floating window opens behind the StudyBrowser
            //if not, make sure it's visible.

            foreach (RadPane pane in RadDocking.Panes)
            {
                var paneGroup = pane.PaneGroup;
                int paneGroupCount = 0;
                if (paneGroup != null)
                {
                    foreach (RadPane p in paneGroup.EnumeratePanes())
                    {
                        // Counts panes by IsHidden and IsPinned only; a pane already collapsed by
                        // an earlier pass still counts, because Visibility is not checked here.
                        if (p.IsHidden == false && p.IsPinned)
                            paneGroupCount++;
                    }
                }

                var keepVisible = paneGroup == null || paneGroupCount > 1 || pane.IsPinned == false;
                if (_showDockingTabs || keepVisible)
                {
                    pane.Visibility = Visibility.Visible;
                    // The close button follows visibility, so a collapsed pane cannot be closed by
                    // the user.
                    pane.CanUserClose = true;
                }
                else
                {
                    pane.Visibility = Visibility.Collapsed;
                    pane.CanUserClose = false;
                }
            }
        }

        private void OnColorThemeChanged(object obj)
        {
            // Payloads that are not an IColorSet are ignored, leaving the current toolbar.
            IColorSet colorSet = obj as IColorSet;
            if (colorSet != null)
            {
                // Only the set named exactly "ClassicColorSet" gets the classic toolbar; every
                // other set gets the standard one.
                if (colorSet.Name == "ClassicColorSet")
                {
                    this.StandardToolbar.Visibility = Visibility.Collapsed;
                    this.ClassicToolbar.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ClassicToolbar.Visibility = Visibility.Collapsed;
                    this.StandardToolbar.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnAllowAutoSearchChanged(object obj)
        {
            AllowAutoLoadResultsSetting = (bool)obj;
        }

        private void OnShowStudyBrowserRequested(object obj)
        {
            // Restores the window from minimized before the on-screen check, because that check
            // uses the current bounds.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            // Runs before any requested location is applied, so a location carried by the message
            // is used as given without the on-screen check.
            EnsureWindowVisibility();

            // The message is optional; with any other payload the window is shown at its current
            // size and position.
            StudyBrowserSizeAndLocationMessage msg = obj as StudyBrowserSizeAndLocationMessage;
            if (msg != null)
            {
                this.Left = msg.Location.X;
                this.Top = msg.Location.Y;
                Width = msg.Width;
                Height = msg.Height;
            }

            Visibility = Visibility.Visible;
            Activate();
        }

        public void EnsureWindowVisibility()
        {
            // Get all screens, then check whether the window lies on any of them.
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            // Builds the window rectangle from WPF Left, Top and actual size, truncated to
            // integers, for comparison with each screen's bounds.
            Rectangle windowRect = new Rectangle((int)this.Left, (int)this.Top,
                                                (int)this.ActualWidth, (int)this.ActualHeight);
            // When the rectangle overlaps no screen, the window is put back in the normal state at
            // 100,100; its size is left unchanged.
            if (!screens.Select(screen => screen.Bounds).Any(screenRect => screenRect.IntersectsWith(windowRect)))
            {
                this.WindowState = WindowState.Normal;
                this.Left = 100;
                this.Top = 100;
            }
        }

        private void OnMenuItemsLoaded(object obj)
        {
            // Payloads that are not CommandItems leave the current hotkeys in place.
            CommandItems menuItems = obj as CommandItems;
            if (menuItems != null)
            {
                InputBindingCollection hotKeyCollection = this.StudyBrowserView.InputBindings;
                // Cleared first so that repeated menu loads replace the bindings rather than
                // adding duplicates.
                hotKeyCollection.Clear();

                // Setup hotkeys
                CommandDataHelper commandHelper = new CommandDataHelper();
                commandHelper.SetHokeys(menuItems.Commands, hotKeyCollection);
            }
        }

        private void ShowPreliminaryReportsViews()
        {
            // Unhides the two preliminary panes, which the constructor does only when preliminary
            // reports are supported.
            this.PreliminaryReportComments.IsHidden = false;
            this.PreliminaryReport.IsHidden = false;
        }

        private void OnFilterHeightChanged(object obj)
        {
            // The height arrives boxed as a double; any other payload gives null and is ignored.
            var height = obj as double?;

            if (height != null)
            {
                foreach (var pane in this.RadDocking.Panes)
                {
                    // Panes are matched by Name against the localized Filters string, and floating
                    // panes are skipped.
                    if (pane.Name == Strings.Filters && pane.IsFloating == false)
                    {
                        var paneGroup = pane.PaneGroup;
                        if (paneGroup != null)
                        {
                            RadSplitContainer splitContainer = DockingLogicalTreeHelper.GetParentSplitContainer(paneGroup);
                            // Only a horizontal parent split container gets the height; a vertical
                            // one is left unchanged.
                            if (splitContainer != null && splitContainer.Orientation == System.Windows.Controls.Orientation.Horizontal)
                            {
                                splitContainer.Height = (double)height;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the split container around the first Filters pane that has a group. Unlike
        /// OnFilterHeightChanged, it does not skip floating panes or check orientation. Returns
        /// null when no such pane exists.
        /// </summary>
        RadSplitContainer GetFiltersRadSplitPanel()
        {
            foreach (var pane in this.RadDocking.Panes)
            {
                if (pane.Name == Strings.Filters)
                {
                    var paneGroup = pane.PaneGroup;
                    if (paneGroup != null)
                    {
                        return DockingLogicalTreeHelper.GetParentSplitContainer(paneGroup);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on a timer thread. It saves only after one second with no new layout change,
        /// stopping the timer so the next change starts it again.
        /// </summary>
        private void PreferencesChangedTimerElapsed(object sender, ElapsedEventArgs e)
        {
            bool timerStarted;
            lock (_preferencesChangedTimer)
            {
                timerStarted = _timerStarted;
            }

            if (timerStarted)
            {
                // _lastLayoutUpdateTime is read outside the lock, so a change arriving now may
                // still be followed by an immediate save.
                TimeSpan timeSinceLastLayoutChange = DateTime.Now - _lastLayoutUpdateTime;

                if (timeSinceLastLayoutChange > TimeSpan.FromSeconds(1))
                {
                    lock (_preferencesChangedTimer)
                    {
                        // The flag is cleared before Stop so that a change arriving after this
                        // point restarts the timer through UpdateLastLayoutChangedTime.
                        _timerStarted = false;
                    }
                    _preferencesChangedTimer.Stop();

                    // SaveLayoutPreferences touches WPF elements, so it is run synchronously on
                    // the UI dispatcher.
                    MediatorDispatcher.GetUIDDispatcher().Invoke(new Action(SaveLayoutPreferences));
                }
            }
        }

        private void OnPreferencesLoaded(object obj)
        {
            // Other payload types are ignored, leaving Preferences and the loaded flag untouched.
            if (obj is StudyBrowserViewPreferences)
            {
                _preferencesLoaded = true;
                // The outgoing set is kept so LoadLayoutPreferences can skip work whose values did
                // not change.
                PreviousPreferences = Preferences;
                Preferences = obj as StudyBrowserViewPreferences;
                ShowStatStudiesOnTopInPatientHistory = Preferences.ShowStatStudiesOnTopInPatientHistory;
                // Copies the stat-study display settings into statics that other views read.
                BrowserStudyModel.DaysToEmphasizeStatStudies = Preferences.DaysToEmphasizeStatStudies;

                // When the window has not loaded yet, WindowLoaded applies the layout later.
                if (_windowLoaded)
                    LoadLayoutPreferences();
            }
        }

        /// <summary>
        /// Set all layout preferences to UI
        /// </summary>
        private void LoadLayoutPreferences()
        {
            // Only reachable with a null Preferences when a load arrived with null; the method
            // then leaves the window hidden.
            if (Preferences == null)
                return;

            // Stamped first so that size, state and docking events raised while applying below
            // fall inside the one-second ignore window.
            _calledUpdateWindowLayout = DateTime.Now;
            // The state is switched to Normal so size and position are applied in that state; the
            // saved state is restored afterwards. This happens only on the first load or when the
            // saved state changed.
            if (PreviousPreferences == null || PreviousPreferences.WindowState != Preferences.WindowState)
                this.WindowState = WindowState.Normal;
            // Stored values at or below these limits are ignored. For example, a width of 400 or a
            // height of 300 keeps the current size, and a negative Left, such as a monitor placed
            // left of the primary, is not applied.
            if (Preferences.Width > 400)
                Width = Preferences.Width;
            if (Preferences.Height > 300)
                Height = Preferences.Height;
            if (Preferences.Left >= 0)
                this.Left = Preferences.Left;
            if (Preferences.Top >= 0)
                this.Top = Preferences.Top;
            // Casts the WinForms FormWindowState back to a WPF WindowState; both enums number
            // Normal, Minimized and Maximized as 0, 1 and 2.
            if (PreviousPreferences == null || PreviousPreferences.WindowState != Preferences.WindowState)
                this.WindowState = (WindowState)Preferences.WindowState;

            // Holds the docking XML as text for RadDocking.LoadLayout; the StreamWriter's using
            // block disposes it.
            MemoryStream compressedStream = new MemoryStream();
            if (!string.IsNullOrWhiteSpace(Preferences.DockingPreferences))
            {
                // The docking layout is rebuilt only on the first load or when the XML differs, so
                // repeated preference broadcasts with the same layout leave the panes alone.
                if (PreviousPreferences == null ||
                    string.IsNullOrWhiteSpace(PreviousPreferences.DockingPreferences) ||
                    PreviousPreferences.DockingPreferences != Preferences.DockingPreferences)
                {
                    string prefs = Preferences.DockingPreferences;
                    // Without preliminary support, their panes are removed from the XML; with it,
                    // legacy headers are renamed and all headers are uppercased.
                    if (!SupportsPreliminaryReports)
                        prefs = RemovePreliminaryReportViews(prefs);
                    else
                        prefs = UpdateViewHeadersIfNecessary(prefs);

                    // Loading happens inside the using block because disposing the writer also
                    // closes the stream that LoadLayout reads.
                    using (StreamWriter writer = new StreamWriter(compressedStream))
                    {
                        writer.Write(prefs);
                        writer.Flush();
                        // Rewound after writing so LoadLayout reads the XML from its start.
                        compressedStream.Position = 0;
                        this.RadDocking.LoadLayout(compressedStream);
                        // Reports the restored Filters container height so the filter view can
                        // size itself to it.
                        RadSplitContainer filtersPanel = GetFiltersRadSplitPanel();
                        if (filtersPanel != null)
                            FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterTabSizeLoaded, filtersPanel.Height);
                        // Sends the menu each pane's visibility as restored from the XML.
                        UpdateViewMenu();
                    }
                    // Uses the same edited XML that was loaded, so header-based lookups match the
                    // panes that now exist.
                    CorrectTelerikTabSelection(prefs);
                }
            }

            // These run on every load, even when the docking XML was unchanged.
            SetupDockingTabVisibility();
            SetupTheme();

            //Show Results Window
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Works in three phases, each in its own try so a failure in one still lets the others
        /// run. It records every pane's IsHidden by header text and unhides all panes, selects the
        /// tab at each corrected index, then puts the recorded IsHidden values back.
        /// </summary>
        private void CorrectTelerikTabSelection(string preferences)
        {
            // Get information accurate to the current state of panes, which
            // have all been added to the docking control.
            Dictionary<string, bool> preservedIsHiddenValues = new Dictionary<string, bool>();
            // The dictionary is keyed by header text; a repeated header makes Add throw, which
            // ends this loop and leaves the remaining panes neither recorded nor unhidden.
            try
            {
                foreach (
                    RadPane possibleTab in this.RadDocking.Panes.ToList()
                    )
                {
                    string strippedTitle = possibleTab.Header.ToString();
                    preservedIsHiddenValues.Add(strippedTitle, possibleTab.IsHidden);
                    // Every pane is unhidden while the corrected indices are applied, so group
                    // positions are counted with hidden panes included.
                    possibleTab.IsHidden = false;
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            try
            {
                // Selected-tab indices are derived by the helper from the saved XML and the
                // current panes.
                var telerikAdjustedIndices =
                    TelerikPreferencesHelper.CorrectSelectedIndices(preferences, this.RadDocking.Panes);

                foreach (TelerikAdjustedIndexInfo indexInfo in telerikAdjustedIndices)
                {
                    var paneGroup = indexInfo.FirstPaneInGroup.PaneGroup;
                    if (paneGroup != null)
                    {
                        var tabs = paneGroup.EnumeratePanes().ToList();
                        // Indices past the end of a group's pane list are skipped instead of
                        // selecting anything.
                        if (indexInfo.AdjustedIndex < tabs.Count)
                        {
                            tabs[indexInfo.AdjustedIndex].IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            // Restore those hacked IsHidden states.
            try
            {
                List<RadPane> allPanes = this.RadDocking.Panes.ToList();
                for (int i = 0; i < allPanes.Count; i++)
                {
                    RadPane pane = allPanes[i];
                    string cleanTitle = pane.Header.ToString();
                    // Only panes recorded in the first phase are restored; panes not recorded stay
                    // unhidden.
                    if (preservedIsHiddenValues.ContainsKey(cleanTitle))
                    {
                        pane.IsHidden = preservedIsHiddenValues[cleanTitle];
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// When the preference differs from the field, the field is set to the opposite of the
        /// preference so the toggle in OnShowHideDockingTabs lands on it. Example: preference
        /// false, field true; the field is set to !false = true, and the toggle makes it false.
        /// </summary>
        private void SetupDockingTabVisibility()
        {
            //Setup docking tab state
            if (_showDockingTabs != Preferences.ShowDockingTabs)
            {
                _showDockingTabs = !Preferences.ShowDockingTabs;
                OnShowHideDockingTabs(null);
            }
            else
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.DockingTabs, Visible = _showDockingTabs });
        }

        /// <summary>
        /// The size is broadcast before the color set. The theme name is matched against six known
        /// sets, and only the first match is broadcast; an unknown name sends no theme message, so
        /// the toolbar stays as it is.
        /// </summary>
        private void SetupTheme()
        {
            ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.SizeChanged, Preferences.UISize);

            List<IColorSet> colorSets = new List<IColorSet>();
            colorSets.Add(BlueGrayColorSet.Instance);
            colorSets.Add(BlueWhiteColorSet.Instance);
            colorSets.Add(ClassicColorSet.Instance);
            colorSets.Add(PinkColorSet.Instance);
            colorSets.Add(GrayColorSet.Instance);
            colorSets.Add(PeriwinkleColorSet.Instance);

            foreach (IColorSet set in colorSets)
            {
                if (set.Name == Preferences.UITheme)
                {
                    ThemesMediator.Instance.NotifyColleagues(ThemesMediatorMessages.ColorThemeChanged, set);
                    return;
                }
            }
        }

        /// <summary>
        /// Remove all references to PreliminaryReportActivity and PreliminaryReportResult if system does not
        /// support preliminary reports.
        /// </summary>
        /// <param name="dockPrefs"></param>
        /// <returns></returns>
        private string RemovePreliminaryReportViews(string dockPrefs)
        {
            // Removes text starting at a RadPane tag whose SerializationTag begins with this
            // prefix, up to but not including the next '<'. Any tag that merely starts with the
            // prefix is removed too.
            string retVal = Regex.Replace(dockPrefs, "<RadPane SerializationTag=\"PreliminaryReportActivity[^<]*", "");
            retVal = Regex.Replace(retVal, "<RadPane SerializationTag=\"PrelimCritique[^<]*", "");
            return retVal;
        }

        /// <summary>
        /// Maps legacy localized preliminary headers to current ones; several old names collapse
        /// onto the same new header.
        /// </summary>
        private string UpdateViewHeadersIfNecessary(string dockPrefs)
        {
            // Replace preliminary report views with their new name.
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements.Add(
                String.Format("Header=\"{0}\"", Strings.PreliminaryReportActivity),
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpressionActivity));

            replacements.Add(
                String.Format("Header=\"{0}\"", Strings.PreliminaryReadActivity),
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpressionActivity));

            replacements.Add(
                String.Format("Header=\"{0}\"", Strings.PreliminaryReportResult),
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpression));

            replacements.Add(
                String.Format("Header=\"{0}\"", Strings.PreliminaryRead),
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpression));

            replacements.Add(
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpressionResult),
                String.Format("Header=\"{0}\"", Strings.PreliminaryImpression));

            // Replacements run before uppercasing, so they match headers in their saved case.
            foreach (KeyValuePair<string, string> pair in replacements)
            {
                dockPrefs = ReplaceTagIfExists(dockPrefs, pair.Key, pair.Value);
            }

            // Every header in the XML, not just the preliminary ones, comes out uppercased.
            dockPrefs = EnsureHeadersAreUpperCase(dockPrefs);

            return dockPrefs;
        }

        /// <summary>
        /// Walks each Header="..." attribute in order and uppercases its text with the current
        /// culture, for example Header="Report" becoming Header="REPORT". The search resumes after
        /// the closing quote found before the replacement.
        /// </summary>
        private static string EnsureHeadersAreUpperCase(string dockPrefs)
        {
            int index = 0;
            const string HEADER_MARKER = "Header=\"";
            index = dockPrefs.IndexOf(HEADER_MARKER, index, StringComparison.Ordinal);
            while (index != -1)
            {
                int closingQuoteIndex = dockPrefs.IndexOf('"', (index + HEADER_MARKER.Length));
                string headerText = dockPrefs.Substring(index + HEADER_MARKER.Length,
                    closingQuoteIndex - index - HEADER_MARKER.Length);
                string oldHeader = HEADER_MARKER + headerText;
                string newHeader = HEADER_MARKER + headerText.ToUpper();
                // Regex.Replace uses the old header text as a pattern and replaces every
                // occurrence at once, so identical headers elsewhere change in the same pass.
                dockPrefs = Regex.Replace(dockPrefs, oldHeader, newHeader);
                index = closingQuoteIndex + 1;
                index = dockPrefs.IndexOf(HEADER_MARKER, index, StringComparison.Ordinal);
            }
            return dockPrefs;
        }

        private static string ReplaceTagIfExists(string dockPrefs, string oldHeader, string newHeader)
        {
            // The presence check is culture-sensitive, while the replacement treats the old header
            // as a regular expression and replaces all matches.
            if (dockPrefs.IndexOf(oldHeader, StringComparison.CurrentCulture) != -1)
            {
                dockPrefs = Regex.Replace(dockPrefs, oldHeader, newHeader);
            }
            return dockPrefs;
        }

        /// <summary>
        /// Sends the menu the visibility of all nine panes from their current IsHidden, typically
        /// after a layout load has reset them.
        /// </summary>
        private void UpdateViewMenu()
        {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.FilteredStudiesView, Visible = !this.FilteredStudies.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PatientHistoryView, Visible = !this.PatientHistory.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.SeriesImageView, Visible = !this.SeriesImages.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.SeriesInformationView, Visible = !this.SeriesInfo.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.ReportView, Visible = !this.Report.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.HangingProtocolsView, Visible = !this.HangingProtocols.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PreliminaryReportActivity, Visible = !this.PreliminaryReportComments.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PreliminaryReport, Visible = !this.PreliminaryReport.IsHidden });
            InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.ViewerStatisticsTab, Visible = !this.ViewerStatistics.IsHidden });
        }

        /// <summary>
        /// Toggles the pane named by the command key and tells the menu the result. The assignment
        /// expression leaves changedViewVisibility holding the new IsHidden value, hence Visible =
        /// !changedViewVisibility. Example: FilteredStudies hidden, click, IsHidden becomes false,
        /// so Visible is sent as true.
        /// </summary>
        private void OnViewMenuItemClicked(object obj)
        {
            if (obj is string)
            {
                bool changedViewVisibility = false;
                BroswerViewType affectedView = BroswerViewType.None;
                string cmdKey = obj as string;
                switch (cmdKey)
                {
                    case "StudyBrowser_ViewFilteredStudies":
                        changedViewVisibility = FilteredStudies.IsHidden = !FilteredStudies.IsHidden;
                        affectedView = BroswerViewType.FilteredStudiesView;
                        break;
                    case "StudyBrowser_ViewPatientHistory":
                        changedViewVisibility = PatientHistory.IsHidden = !PatientHistory.IsHidden;
                        affectedView = BroswerViewType.PatientHistoryView;
                        break;
                    case "StudyBrowser_ViewSeriesInformation":
                        changedViewVisibility = SeriesInfo.IsHidden = !SeriesInfo.IsHidden;
                        affectedView = BroswerViewType.SeriesInformationView;
                        break;
                    case "StudyBrowser_SeriesImages":
                        // A pane with no group, for example one absent from the restored layout,
                        // is first placed as a tab beside its sibling so that unhiding it has
                        // somewhere to show it.
                        AddToRadPaneGroupIfNeeded(SeriesImages, SeriesInfo);
                        changedViewVisibility = SeriesImages.IsHidden = !SeriesImages.IsHidden;
                        affectedView = BroswerViewType.SeriesImageView;
                        break;
                    case "StudyBrowser_ViewReport":
                        changedViewVisibility = Report.IsHidden = !Report.IsHidden;
                        affectedView = BroswerViewType.ReportView;
                        break;
                    case "StudyBrowser_ViewHangingProtocols":
                        changedViewVisibility = HangingProtocols.IsHidden = !HangingProtocols.IsHidden;
                        affectedView = BroswerViewType.HangingProtocolsView;
                        break;
                    case "StudyBrowser_ViewPreliminaryReportComments":
                        // The preliminary panes are given a group only when preliminary reports
                        // are supported.
                        if (SupportsPreliminaryReports)
                            AddToRadPaneGroupIfNeeded(PreliminaryReportComments, PatientHistory);
                        changedViewVisibility = PreliminaryReportComments.IsHidden = !PreliminaryReportComments.IsHidden;
                        affectedView = BroswerViewType.PreliminaryReportActivity;
                        break;
                    case "StudyBrowser_ViewPreliminaryReportResult":
                        if (SupportsPreliminaryReports)
                            AddToRadPaneGroupIfNeeded(PreliminaryReport, SeriesInfo);
                        changedViewVisibility = PreliminaryReport.IsHidden = !PreliminaryReport.IsHidden;
                        affectedView = BroswerViewType.PreliminaryReport;
                        break;
                    case "StudyBrowser_ViewerStatistics":
                        changedViewVisibility = ViewerStatistics.IsHidden = !ViewerStatistics.IsHidden;
                        affectedView = BroswerViewType.ViewerStatisticsTab;
                        break;
                }

                // An unrecognised key sends no visibility message but still counts as a layout
                // change below.
                if (affectedView != BroswerViewType.None)
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData {ViewType = affectedView, Visible = !changedViewVisibility});
                
                UpdateLastLayoutChangedTime();
            }
        }

        /// <summary>
        /// Both the filter selection and patient history selection route here; the study is
        /// recorded even when neither pane can load it yet.
        /// </summary>
        private void OnSelectedStudyChanged(object obj)
        {
            LastStudySelected = obj;
            LoadReport();
            LoadImages();
        }

        private void LoadImages()
        {
            // Don't remotely request the data until we need it
            if (LastStudySelected == null || LastStudySelected == _lastStudyProcessedForImages)
            {
                return;
            }

            // Requests thumbnails only when the pane is docked in a group, pinned, and is its
            // group's selected tab (or the group has no selection). Otherwise the request waits
            // for OnImagesActivated.
            if (SeriesImages.PaneGroup != null && SeriesImages.IsPinned &&
                (Equals(SeriesImages.PaneGroup.SelectedItem, SeriesImages) || SeriesImages.PaneGroup.SelectedItem == null))
            {
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SeriesThumbnailsRequested, LastStudySelected);
                _lastStudyProcessedForImages = LastStudySelected;
            }
        }

        private void LoadReport()
        {
            // Don't remotely request the data until we need it
            if (LastStudySelected == null || LastStudySelected == _lastStudyProcessedForReport)
            {
                return;
            }

            // When the report pane is not the visible, pinned tab, ReportActivated retries once it
            // is activated.
            if (Report.PaneGroup != null && Report.IsPinned &&
                (Equals(Report.PaneGroup.SelectedItem, Report) || Report.PaneGroup.SelectedItem == null))
            {
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.NewReportURLNeeded, LastStudySelected);
                _lastStudyProcessedForReport = LastStudySelected;
            }
        }

        private void AddToRadPaneGroupIfNeeded(RadPane paneToAdd, RadPane sibling)
        {
            // Does nothing when the pane already has a group or the sibling has none; otherwise
            // the pane is added to the sibling's group as a centre tab.
            if (paneToAdd.PaneGroup == null && sibling.PaneGroup != null)
            {
                sibling.PaneGroup.AddItem(paneToAdd, DockPosition.Center);
            }
        }

        /// <summary>
        /// Retrieve all the UI layout values
        /// </summary>
        private void SaveLayoutPreferences()
        {
            // Before both the window and preferences are ready there is nothing to store into, so
            // requests from application exit or pane activation are ignored.
            if (!_windowLoaded || !_preferencesLoaded)
                return;

            // The docking layout is serialized to the stream and read back as text; any exception
            // is swallowed, so the previous docking string stays while geometry is still saved.
            MemoryStream compressedStream = new MemoryStream();
            try
            {
                this.RadDocking.SaveLayout(compressedStream);
                compressedStream.Position = 0;
                using (StreamReader reader = new StreamReader(compressedStream))
                {
                    Preferences.DockingPreferences = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                string oops = ex.Message;
            }

            // The nudge runs only when the live position differs from the stored one by more than
            // one unit.
            if (Math.Abs(this.Top - Preferences.Top) > 1 || Math.Abs(this.Left - Preferences.Left) > 1)
            {
                // This gets around a known bug, where a left- or top-positioned window 
                // will get repositioned after showing.
                this.Height = this.ActualHeight + 1;
                this.Width = this.ActualWidth + 1;
                this.Height = this.ActualHeight - 1;
                this.Width = this.ActualWidth - 1;
            }

            // Geometry is stored only in the normal state, so a maximized window does not
            // overwrite the saved normal size and position.
            if (this.WindowState == WindowState.Normal)
            {
                Preferences.Left = Left;
                Preferences.Top = Top;
                Preferences.Height = (int)ActualHeight;
                Preferences.Width = (int)ActualWidth;
            }
            // Minimized is never stored, so a restored window never starts minimized.
            if (WindowState != WindowState.Minimized)
                Preferences.WindowState = (System.Windows.Forms.FormWindowState)WindowState;
            // Like the docking-tab toggle, no outgoing broadcast is sent while an incoming message
            // is being handled.
            if (StudyBrowserIncomingMediator.ProcessingIncomingMessage == false)
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudyBrowserViewPreferencesUpdated, Preferences);
        }

        /// <summary>
        /// The layout is applied here only when preferences already arrived; otherwise
        /// OnPreferencesLoaded does it, and the window stays hidden meanwhile.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            _windowLoaded = true;
            if (_preferencesLoaded)
                LoadLayoutPreferences();
            else
                Visibility = Visibility.Hidden;

            // Subscribed after the initial layout is applied, so docking events raised by that
            // first load are not handled.
            RadDocking.LayoutChangeEnded += RadDockingLayoutUpdated;
            RadDocking.Pin += RadDockingLayoutUpdated;
            RadDocking.Unpin += RadDockingLayoutUpdated;
        }

        public bool StudyBrowserWindowLoaded
        {
            // Exposes whether WindowLoaded has run.
            get { return _windowLoaded; }
        }

        /// <summary>
        /// Reapplies the tab-collapse rules after any docking change, since pane groups may have
        /// gained or lost panes, then schedules a save.
        /// </summary>
        private void RadDockingLayoutUpdated(object sender, EventArgs e)
        {
            UpdateDockingTabVisibility();
            UpdateLastLayoutChangedTime();
        }

        /// <summary>
        /// Size, state and location changes all feed the same debounced save.
        /// </summary>
        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLastLayoutChangedTime();
        }

        private void WindowStateChanged(object sender, EventArgs e)
        {
            UpdateLastLayoutChangedTime();
        }

        private void WindowLocationChanged(object sender, EventArgs e)
        {
            UpdateLastLayoutChangedTime();
        }

        /// <summary>
        /// Ignored until both the window and preferences are ready, and for one second after a
        /// layout load. Otherwise it stamps the change time and starts the timer if it is not
        /// running; later calls only move the stamp.
        /// </summary>
        private void UpdateLastLayoutChangedTime()
        {
            if (!_windowLoaded || !_preferencesLoaded)
                return;

            if ((DateTime.Now - _calledUpdateWindowLayout) < TimeSpan.FromSeconds(1))
                return;

            _lastLayoutUpdateTime = DateTime.Now;
            lock (_preferencesChangedTimer)
            {
                if (!_timerStarted)
                {
                    _timerStarted = true;
                    _preferencesChangedTimer.Start();
                }
            }
        }

        /// <summary>
        /// Closing is cancelled and the window hidden, so the instance and its mediator
        /// registrations stay alive and a show request can bring it back.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Activation of the report pane sends a report request that was held back while the pane
        /// was not selected.
        /// </summary>
        private void ReportActivated(object sender, EventArgs e)
        {
            LoadReport();
        }

        /// <summary>
        /// Activation of the image pane likewise sends a held-back thumbnail request.
        /// </summary>
        private void OnImagesActivated(object sender, EventArgs e)
        {
            LoadImages();
        }

        /// <summary>
        /// Panes closed through the docking control are reported to the menu as hidden.
        /// </summary>
        private void RadDockingClose(object sender, StateChangeEventArgs e)
        {
            foreach (RadPane pane in e.Panes)
            {
                UpdatePaneVisibility(pane, false);
            }
        }

        /// <summary>
        /// Panes shown through the docking control are reported to the menu as visible.
        /// </summary>
        private void RadDockingOnShow(object sender, StateChangeEventArgs e)
        {
            foreach (RadPane pane in e.Panes)
            {
                UpdatePaneVisibility(pane, true);
            }
        }

        /// <summary>
        /// Maps a known pane to its view type; any other pane sends nothing.
        /// </summary>
        private void UpdatePaneVisibility(RadPane radPane, bool visible)
        {
            if (radPane.Equals(FilteredStudies))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.FilteredStudiesView, Visible = visible });
            else if (radPane.Equals(PatientHistory))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PatientHistoryView, Visible = visible });
            else if (radPane.Equals(SeriesInfo))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.SeriesInformationView, Visible = visible });
            else if (radPane.Equals(SeriesImages))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.SeriesImageView, Visible = visible });
            else if (radPane.Equals(Report))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.ReportView, Visible = visible });
            else if (radPane.Equals(HangingProtocols))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.HangingProtocolsView, Visible = visible });
            else if (radPane.Equals(PreliminaryReportComments))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PreliminaryReportActivity, Visible = visible });
            else if (radPane.Equals(PreliminaryReport))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PreliminaryReport, Visible = visible });
            else if (radPane.Equals(ViewerStatistics))
                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.ViewerStatisticsTab, Visible = visible });
        }

        /// <summary>
        /// Saves at once instead of through the debounce timer, still subject to the loaded checks
        /// in SaveLayoutPreferences.
        /// </summary>
        private void RadDockingActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            SaveLayoutPreferences();
        }

        /// <summary>
        /// Static, so the localized strings can be switched without a window instance; headers
        /// already in the layout are not touched here.
        /// </summary>
        public static void UpdateLanguage(CultureInfo currentUICulture, string currentDirectory)
        {
            Strings.UpdateLanguage(currentUICulture, currentDirectory);
        }
    }
}
