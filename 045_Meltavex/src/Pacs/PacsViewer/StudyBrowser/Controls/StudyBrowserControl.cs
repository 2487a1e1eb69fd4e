/*
 * Passes preferences back and forth between the saved settings and the study browser view through
 * mediators. The constructor subscribes to outgoing view messages, and each handler writes the
 * change into _prefs. _prefs is assigned only in OnPreferencesLoaded, which runs either from the
 * preferences-loaded event or, failing that, from OnLoad. That method sends the filter sets and
 * the view preferences, with site settings added, back to the view. The control also runs an
 * idle-driven auto refresh: a UsageMonitor switches a WinForms timer on when the user goes idle
 * and off when input is seen, and each tick sends a user-initiated filter message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Common;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.PACS.Data;
using System.Runtime.Remoting;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    internal class StudyBrowserControl : UserControl, ISavePreferences
    {
        /// <summary>
        /// Study Browser List of Filter Sets that will be saved/loaded later.
        /// </summary>
        private readonly List<Applications.PacsViewer.FilterSet> _filterSets = new List<Applications.PacsViewer.FilterSet>();

        /// <summary>
        /// Starts disabled. OnAutoRefreshIdleLimitExceeded enables it, OnAutoRefreshUsageDetected
        /// disables it, and each tick calls OnAutoRefreshStudyBrowser.
        /// </summary>
        private readonly System.Windows.Forms.Timer _refreshTimer;

        /// <summary>
        /// Set by OnPreferencesLoaded so that OnLoad does not run the load a second time when the
        /// event has already fired.
        /// </summary>
        private bool _prefsLoadedBeforeOnLoad;
        /// <summary>
        /// Holds the same object found under App.Instance.Preferences, so the outgoing handlers
        /// change the live preferences directly rather than a copy kept here.
        /// </summary>
        private StudyBrowserControlPreferences _prefs;

        private System.ComponentModel.IContainer components;

        public StudyBrowserControl()
        {
            InitializeComponent();
            App.Instance.Preferences.GeneralPreferencesLoadedEvent += OnPreferencesLoaded;
            App.Instance.Preferences.RegisterForSaving(this);
            // Each registration copies one view change into _prefs. Casts such as (bool)o throw if
            // the payload has a different type.
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.StudyBrowserViewPreferencesUpdated, o => _prefs.FromStudyBrowserViewPreferences(o as StudyBrowserViewPreferences));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.WorklistTabVisibilityUpdated, o => _prefs.WorklistTabVisible = (bool)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.TeachingFilesTabVisibilityUpdated, o => _prefs.TeachingFilesTabVisible = (bool)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.PreliminaryResultsTabVisibilityUpdated, o => _prefs.PreliminaryResultsTabVisible = (bool)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedTabUpdated, o => _prefs.SelectedTab = (int)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.GridColumnOrderUpdated, OnGridColumnOrderUpdated);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.GridSortOrderUpdated, OnGridSortOrderUpdated);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.MaxStudiesUpdated, OnMaxStudiesUpdated);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.AutoSearchFilterUpdated, o => _prefs.AutoSearch = (bool)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.ShowDockingTabsUpdated, o => _prefs.ShowDockingTabs = (bool)o);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.ThumbnailsDragDropped, OnThumbnailDragDrop);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.ColorThemeChanged, OnColorThemeChanged);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.FontSizeChanged, o => _prefs.UISize = (int)o);

            // The view is told once, at construction, whether the auto-search filter may be used.
            var autoSearchAllowed = App.Instance.IsAutoSearchAllowed();
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.AutoSearchFilterAllowedUpdated, autoSearchAllowed);

            // The interval has a floor of 15 seconds. A setting of 5 gives 15000 ms, and a setting
            // of 60 gives 60000 ms.
            _refreshTimer = new System.Windows.Forms.Timer
                                {
                                    Enabled = false,
                                    Interval = (int)TimeSpan.FromSeconds(Math.Max(15, App.Instance.AppSettings.RefreshStudyBrowserInterval)).TotalMilliseconds
                                };
            _refreshTimer.Tick += OnAutoRefreshStudyBrowser;

            // Takes the same floored period as the timer. Adding it as an application message
            // filter lets it see input messages for the whole application, not just this control.
            UsageMonitor usageMonitor = new UsageMonitor(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(Math.Max(15, App.Instance.AppSettings.RefreshStudyBrowserInterval)));
            usageMonitor.IdleLimitExceeded += OnAutoRefreshIdleLimitExceeded;
            usageMonitor.UsageDetected += OnAutoRefreshUsageDetected;
            System.Windows.Forms.Application.AddMessageFilter(usageMonitor);
        }

        #region Preferences Handling

        /// <summary>
        /// Only stamps the filter schema as 7. On the next load this sends OnPreferencesLoaded down
        /// the Schema &gt;= 6 branch, so the migration runs once.
        /// </summary>
        public void SavePreferences(Preferences preferences)
        {
            // update the schema so we can tell its been updated.
            preferences.General.MainFormPreferences.StudyBrowserControlPreferences.StudyBrowserViewFilterPreferences.Schema = 7;
        }

        public void OnPreferencesLoaded(object sender, EventArgs e)
        {
            // Set first, so a Load event raised during this method, for example from DoEvents,
            // does not call back into it.
            _prefsLoadedBeforeOnLoad = true;

            _prefs = App.Instance.Preferences.General.MainFormPreferences.StudyBrowserControlPreferences;
            App.Instance.MainForm.Size = App.Instance.Preferences.General.MainFormPreferences.Size;


            // Handles pending window messages so the resize above takes effect before the filters
            // are set up.
            System.Windows.Forms.Application.DoEvents();

            // These worklist values are forced on every load, replacing whatever was saved.
            _prefs.FilterControlPreferences.WorklistFilterValues.AssignedToDisplay = Applications.PacsViewer.Strings.AssignedToMeLabel;
            _prefs.FilterControlPreferences.WorklistFilterValues.AssignedToValue = CommonStrings.AssignedToMeValue;

            // ensure that the TimeFrame value is using the new -WithParts/dropdownlist format values before saving any user preferences
            _prefs.FilterControlPreferences.WorklistFilterValues.TimeFrame = CommonStrings.FieldName_All;
            // _filterSets must be rebuilt before the migration below, which reads it.
            CreateFilterSetListFromPrefrences(_prefs.FilterControlPreferences.FilterSetPreferencesList);
            // Older schemas keep their filters in the filter control preferences. These are
            // converted, the active tab and saved filter are carried over, the result is sent, and
            // it is then stored in the newer location so the next save keeps it.
            if (_prefs.StudyBrowserViewFilterPreferences.Schema < 6)
            {
                var filterSets = _prefs.FilterControlPreferences.ToStudyBrowserFilterInfo(_filterSets, _prefs.FilterControlPreferences.SelectedFilterSets);
                filterSets.MigratedActiveTab = _prefs.FilterControlPreferences.ActiveFilterSet;
                filterSets.SelectedSavedFilter = _prefs.FilterControlPreferences.SelectedSavedFilterItem;
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.FilterSetUpdated, filterSets);
                _prefs.StudyBrowserViewFilterPreferences.FilterSets = filterSets;
            }
            else
            {
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.FilterSetUpdated, _prefs.StudyBrowserViewFilterPreferences.FilterSets);
            }

            // The view preferences are built from _prefs and then given the site settings before
            // being sent.
            var prefsToSend = _prefs.ToStudyBrowserViewPreferences();
            AddSiteSettings(prefsToSend);
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudyBrowserViewPreferencesUpdated, prefsToSend);
        }

        /// <summary>
        /// Add site specific settings to the study browser...
        /// </summary>
        /// <param name="prefsToSend">preferences object to send to study browser view user control</param>
        private void AddSiteSettings(StudyBrowserViewPreferences prefsToSend)
        {
            // Read the Preferred Archive Settings
            prefsToSend.StatStudiesOnTop = true;
            // These defaults stay in place when there is no primary archive or when reading the
            // query settings fails.
            prefsToSend.DaysToEmphasizeStatStudies = 7;
            prefsToSend.SortFilteredStudiesByPriority = App.Instance.Preferences.General.SortStudiesByPriority;

            DataSource dataSource = App.Instance.DataSources.PrimaryArchive;
            // Remoting and not-supported errors are ignored without a message. Other errors are
            // logged as a warning when a data source exists. A failure after the first assignment
            // leaves StatStudiesOnTop updated but the days value still at its default.
            try
            {
                if (dataSource != null)
                {
                    var querySettings = dataSource.GetMeltavexServiceInterface<IQuerySettingsData>();
                    prefsToSend.StatStudiesOnTop = querySettings.StatStudiesOnTop;
                    // The site value is also kept on App for code outside this control.
                    App.Instance.SiteStatStudiesOnTop = prefsToSend.StatStudiesOnTop;
                    prefsToSend.DaysToEmphasizeStatStudies = querySettings.DaysToEmphasizeStatStudies;
                }
            }
            catch (RemotingException) { }
            catch (NotSupportedException) { }
            catch (Exception ex)
            {
                if (dataSource != null)
                {
                    dataSource.Logging.Warning("Unable to Read Query Settings for Browser", ex);
                }
            }
        }

        private void OnColorThemeChanged(object obj)
        {
            if (obj is IColorSet colorSet)
            {
                // Only the theme name is stored in the preferences. Payloads of any other type are
                // ignored.
                _prefs.UIColorSet = colorSet.Name;
            }
        }

        private void OnMaxStudiesUpdated(object obj)
        {
            // The payload is text and must parse as an int: "250" stores 250, while "abc" or a
            // non-string payload changes nothing.
            if (obj is string pStudiesText && int.TryParse(pStudiesText, out int maxStudies) && _prefs != null)
            {
                _prefs.MaxStudies = maxStudies;
            }
        }

        private void OnGridColumnOrderUpdated(object obj)
        {
            if (obj is GridLayoutChangeMessage layout && _prefs != null)
            {
                _prefs.UpdateGridLayout(layout);
            }
        }

        private void OnGridSortOrderUpdated(object obj)
        {
            if (obj is GridSortOrderMessage sortOrder)
            {
                _prefs.UpdateGridSortOrder(sortOrder);
            }
        }

        private void OnThumbnailDragDrop(object obj)
        {
            // only support dragging single series for now
            if (obj is SelectedStudiesSeriesOperation message && message.SelectedStudies.Any() && message.SelectedSeries.Any())
            {
                // Only the first study and the first series take part, even when more are
                // selected.
                BrowserStudyModel study = message.SelectedStudies.ToList()[0];
                BrowserSeriesModel series = message.SelectedSeries.ToList()[0];

                DataSource datasource = App.Instance.DataSources.FindByName(study.Datasource);

                var studyModel = new StudyPatientModel(study, datasource);
                var seriesModel = new SeriesModel(series, datasource);

                IDragDropValueProvider dataValues = new SeriesDragDropValueProvider(studyModel, seriesModel) { DraggedFromBrowser = true };
                // DoDragDrop blocks until the drop finishes and returns the effect the target
                // accepted.
                DragDropEffects res = this.DoDragDrop(dataValues, DragDropEffects.Copy);

                // if the series was never used (not dropped or was drag/drop cancelled) then
                // dispose of the display set so our DicomFileLoader cache is released.
                if (res == DragDropEffects.None)
                {
                    // None means nothing received the drop, so the display set is disposed here to
                    // release its loader cache.
                    dataValues.GetValue<DisplaySetDocumentViewModel>().Dispose();
                }
            }
        }

        #endregion

        #region FilterSet Utility methods

        /// <summary>
        /// Creates a list of filter sets from the stored preferences.  This is done outside of the FilterSetPreferences class, because
        /// of a circular dependency where FilterSetPreferences cannot have a "FilterSets" list in it because FilterSet has a
        /// "FilterSetPreferences" in it and the preferences system doesn't support circular dependencies.
        /// </summary>
        /// <param name="filterSetPreferences"></param>
        private void CreateFilterSetListFromPrefrences(FilterSetPreferences[] filterSetPreferences)
        {
            // Clear comes before AddRange so that repeated loads replace the list rather than add
            // to it.
            _filterSets.Clear();
            _filterSets.AddRange(Array.ConvertAll(filterSetPreferences, (FilterSetPreferences filterSetPrefs) => { return new Applications.PacsViewer.FilterSet(filterSetPrefs); }));
        }

        #endregion

        private void OnAutoRefreshIdleLimitExceeded(object sender, EventArgs e)
        {
            // Acts only when the timer goes from off to on: it refreshes at once, and the timer
            // then repeats the refresh at each interval.
            if (!_refreshTimer.Enabled)
            {
                OnAutoRefreshStudyBrowser(this, null);
                _refreshTimer.Enabled = true;
            }
        }

        private void OnAutoRefreshUsageDetected(object sender, EventArgs e)
        {
            // Any user input stops periodic refreshes. The next idle period causes another
            // immediate refresh.
            _refreshTimer.Enabled = false;
        }

        private void OnAutoRefreshStudyBrowser(object sender, EventArgs e)
        {
            // The timer keeps ticking, but nothing is sent under automation or when the user has
            // turned auto refresh off.
            if (!App.IsAutomated && App.Instance.Preferences.General.AutoRefreshStudyBrowser)
            {
                FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterWasUserInitiated, null);
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Falls back to loading here when the preferences event did not fire before Load. This
            // is skipped in the designer.
            if (!this.DesignMode && !_prefsLoadedBeforeOnLoad)
            {
                this.OnPreferencesLoaded(null, EventArgs.Empty);
            }
        }

        #region Component Disposal

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The event and save registration are removed whether or not disposing is true.
            App.Instance.Preferences.GeneralPreferencesLoadedEvent -= OnPreferencesLoaded;
            App.Instance.Preferences.UnregisterForSaving(this);

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Stops further refresh ticks once the control is disposed.
                _refreshTimer.Enabled = false;
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Name = "StudyBrowserControl";
            this.Load += OnLoad;
        }
        #endregion

    }

    public class ColumnState
    {
        /// <summary>
        /// Index, Visible and Position start at zero or false until they are filled from saved
        /// preferences.
        /// </summary>
        public int Index = 0;
        public bool Visible = false;
        public int Position = 0;
        // Corresponds to a sane default that we're more-or-less guaranteed not to hide the text of the column when initially created,
        // since we don't know what unit system we're in until we load the column from the saved preferences.
        public int Width = 10;

        /// <summary>
        /// Orders columns by Position in ascending order. Equal positions compare as 0, and
        /// arguments that are not ColumnState throw InvalidCastException.
        /// </summary>
        public class PositionComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                ColumnState column0 = (ColumnState)x;
                ColumnState column1 = (ColumnState)y;
                return (column0.Position.CompareTo(column1.Position));
            }
        }
    }
}
