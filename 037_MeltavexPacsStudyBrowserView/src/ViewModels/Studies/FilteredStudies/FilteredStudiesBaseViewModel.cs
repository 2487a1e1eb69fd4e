/*
 * Keeps a grid's list of studies in step with query results that arrive through several mediators,
 * keeps or restores the user's selection across each refresh, and opens the next eligible worklist
 * study on request. New results replace the list, while updated results are merged by removing,
 * updating and appending rows. A study that was selected and is still open in the viewer can be
 * kept in the list when the loaded preference allows it. A static map from data source name to
 * user id is shared by all instances and feeds the worklist eligibility test. StudiesGridViewModel
 * must be assigned before any message arrives, because every handler works through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands;
using Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands;
using Meltavex.Pacs.StudyBrowserView.Interfaces;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.StatusBar;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.StudyBrowserView.Views.Toolbar;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies
{
    /// <summary>
    /// Each instance registers its handlers in the constructor, and every change to Studies goes
    /// straight into the grid view model's own collection.
    /// </summary>
    public class FilteredStudiesBaseViewModel : NotifyPropertyObject
    {
        #region Variables

        /// <summary>
        /// Selection to restore after the list is rebuilt. It is saved by ClearStudies,
        /// OnUpdatedQueryResultsReceived and OnStudyClosed, used and reset once by
        /// SelectPreviousOrFirstStudy, and reset when results come back empty.
        /// </summary>
        private BrowserStudyModel _previousSelectedStudy;
        /// <summary>
        /// Set by OnStudyClosed while a new query runs, and cleared only at the end of
        /// OnNewQueryResultsReceived.
        /// </summary>
        private bool _delayOpenNextWorklistItem;
        /// <summary>
        /// Marks a next-item request made during the delay, so OnNewQueryResultsReceived can open
        /// the item once results are in.
        /// </summary>
        private bool _nextWorklistItemRequestedWhileDelayed;
        /// <summary>
        /// Makes sure the CD-mode automatic open of the first study runs once per instance.
        /// </summary>
        private bool _firstStudiesReceived;
        /// <summary>
        /// Copied from preferences in OnPreferencesLoaded, and false until they load. It gates
        /// every path that keeps or re-adds the previously selected study.
        /// </summary>
        private bool _keepPreviouslySelectedStudyInFilterResults;

        /// <summary>
        /// Static, so all instances read one map. Only the static OnDataSourcesChanged handler
        /// fills it.
        /// </summary>
        private static readonly Dictionary<string, int> _DataSourceUsers = new Dictionary<string, int>();

        #endregion

        #region Properties

        private PatientStudyGridViewModel _studiesGridViewModel;
        public PatientStudyGridViewModel StudiesGridViewModel
        {
            get { return _studiesGridViewModel; }
            // The new value must be non-null, because SetupStudiesSelectionHelper is called on it
            // before the change is raised.
            set
            {
                if (_studiesGridViewModel != value)
                {
                    _studiesGridViewModel = value;
                    _studiesGridViewModel.SetupStudiesSelectionHelper();
                    RaisePropertyChanged(() => StudiesGridViewModel);
                }
            }
        }
        /// <summary>
        /// Returns the grid view model's collection itself, so adding, removing or clearing here
        /// changes the grid directly.
        /// </summary>
        public ObservableCollection<BrowserStudyModel> Studies { get { return StudiesGridViewModel.Studies; } }
        public ObservableCollection<string> StudyCountOptions { get; set; }
        private string _maxStudies;
        public string MaxStudies
        {
            get 
            { 
                return _maxStudies; 
            }
            set
            {
                // Filter and file-explorer listeners are always told about a change. The outgoing
                // study-browser message is skipped while an incoming message is being handled, so
                // a value set from outside is not sent back out on that channel.
                if (_maxStudies != value)
                {
                    _maxStudies = value;

                    FilterMediator.Instance.NotifyColleagues(FilterMessages.FilteredStudiesCountChanged, _maxStudies);
                    FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.MaxStudiesUpdated, _maxStudies);

                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.MaxStudiesUpdated, _maxStudies);

                    RaisePropertyChanged(() => MaxStudies);
                }
            }
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    RaisePropertyChanged(() => Header);
                }
            }
        }

        private Visibility _queryPending;
        public Visibility QueryPending 
        {
            get { return _queryPending; }
            set 
            {
                // NoQueryPending is derived from this value, so its change is raised along with
                // it.
                if (_queryPending != value)
                {
                    _queryPending = value;
                    RaisePropertyChanged(() => QueryPending);
                    RaisePropertyChanged(() => NoQueryPending);
                }
            }
        }

        private Visibility _worklistTabHidden;
        public Visibility WorklistTabHidden
        {
            get { return _worklistTabHidden; }
            set
            {
                // This value and WorklistTabShown are always set as a complementary pair by
                // OnSelectedTabChanging.
                if (_worklistTabHidden != value)
                {
                    _worklistTabHidden = value;
                    RaisePropertyChanged(() => WorklistTabHidden);
                }
            }
        }

        private Visibility _worklistTabShown;
        public Visibility WorklistTabShown
        {
            get { return _worklistTabShown; }
            set
            {
                if (_worklistTabShown != value)
                {
                    _worklistTabShown = value;
                    RaisePropertyChanged(() => WorklistTabShown);
                }
            }
        }
        
        private string _warningMessage;
        public string WarningMessage
        {
            get { return _warningMessage; }
            set
            {
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    RaisePropertyChanged(() => WarningMessage);
                }
            }
        }

        /// <summary>
        /// Visible gives Collapsed, and Collapsed or Hidden gives Visible.
        /// </summary>
        public Visibility NoQueryPending { get { return (QueryPending == (Visibility.Visible)) ? Visibility.Collapsed : Visibility.Visible; } }
        #endregion

        #region Commands

        public FilteredStudiesViewToolbarCommand FilteredStudiesViewToolbarCommand { get; set; }
        public FilteredStudiesSelectAllStudiesCommand FilteredStudiesSelectAllStudiesCommand { get; set; }

        public SelectedWorklistCommand SelectedWorklistCommand { get; set; }

        #endregion

        #region Display variables

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }
        public ClassicToolbarBitmaps ClassicToolbarBitmaps { get; set; }

        #endregion

        /// <summary>
        /// Runs once per type. The handler is static because the map it fills is shared by every
        /// instance.
        /// </summary>
        static FilteredStudiesBaseViewModel()
        {
            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.DataSourcesChanged,
                OnDataSourcesChanged);
        }

        public FilteredStudiesBaseViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            ClassicToolbarBitmaps = new ClassicToolbarBitmaps();

            FilteredStudiesViewToolbarCommand = new FilteredStudiesViewToolbarCommand();
            FilteredStudiesSelectAllStudiesCommand = new FilteredStudiesSelectAllStudiesCommand();
            SelectedWorklistCommand = new SelectedWorklistCommand();

            // Strings.UpperCaseStudies is the header shown until something else assigns one.
            Header = Strings.UpperCaseStudies;

            // Kept as strings because MaxStudies is a string. OnPreferencesLoaded may set a value
            // outside this list.
            StudyCountOptions = new ObservableCollection<string> { "50", "100", "250", "350", "500", "1000", "2000" };

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.NewQueryResultsReceived,
                OnNewQueryResultsReceived);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.UpdatedQueryResultsReceived,
                OnUpdatedQueryResultsReceived);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded,
                OnPreferencesLoaded);

            FileExplorerIncomingMediator.Instance.Register(
                FileExplorerIncomingMessages.LoadFileExplorerPreferences,
                OnPreferencesLoaded);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.ClearFilteredStudies,
                OnClearStudies);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.NextWorkItemRequested,
                OnNextWorkItemRequested);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.WarningReceived,
                OnWarningReceived);

            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.StudyClosed,
                OnStudyClosed);

            // A change to the active data sources empties the list, and a new query result refills
            // it.
            FilterMediator.Instance.Register(
                FilterMessages.ActiveFilterDataSourceListChanged,
                OnClearStudies);

            FilterMediator.Instance.Register(
                FilterMessages.QueryPendingStatusChanged,
                o => QueryPending = ((bool)o) ? Visibility.Visible : Visibility.Collapsed);
            
            // Cached results take the same full-replace path as a fresh query.
            FilterMediator.Instance.Register(
                FilterMessages.CachedResultsAvailable,
                OnNewQueryResultsReceived);

            FilterMediator.Instance.Register(
                FilterMessages.SelectedTabChanging,
                OnSelectedTabChanging);

            // Internal requests and study-browser requests for the next item share one handler,
            // and so share the same delay logic.
            InternalMediator.Instance.Register(
                InternalMessages.NextWorkItemRequested,
                OnNextWorkItemRequested);

            InternalMediator.Instance.Register(
                InternalMessages.RefreshLists, 
                OnRefreshLists);

            // Visibility.Visible is the enum's zero value, so a new field starts Visible. Setting
            // Collapsed here raises both QueryPending and NoQueryPending. WorklistTabHidden and
            // WorklistTabShown stay Visible until the first tab change.
            QueryPending = Visibility.Collapsed;
        }

        private void OnWarningReceived(object obj)
        {
            // A null or non-string payload leaves the current warning unchanged.
            if (obj is string)
            {
                WarningMessage = obj as string;
            }
        }

        /// <summary>
        /// Rebuilds the whole map from each status message. A non-DataSourcesStatus payload leaves
        /// it untouched, and a repeated data source name keeps the last user id listed.
        /// </summary>
        private static void OnDataSourcesChanged(object obj)
        {
            var newDataSources = obj as DataSourcesStatus;
            if (newDataSources == null) return;

            _DataSourceUsers.Clear();
            foreach(var dataSource in newDataSources.Statuses)
            {
                _DataSourceUsers[dataSource.DataSourceName]= dataSource.DataSourceUser;
            }
        }

        private void OnSelectedTabChanging(object obj)
        {
            var selectedTab = obj as FilterTabBase;
            // A payload that is not a FilterTabBase skips the visibility update, but the studies
            // are still cleared below.
            if (selectedTab != null)
            {
                if (selectedTab is AssignedWorklistTabViewModel)
                {
                    WorklistTabHidden = Visibility.Collapsed;
                    WorklistTabShown = Visibility.Visible;
                }
                else
                {
                    WorklistTabHidden = Visibility.Visible;
                    WorklistTabShown = Visibility.Collapsed;
                }
            }
            OnClearStudies(null);
        }

        /// <summary>
        /// Merges a refreshed result set into the existing rows instead of replacing them. For
        /// example, current {A, B, C} and new {B, C', D}: A is removed (unless it is the kept
        /// previous selection), C takes C's values, and D is appended, giving {B, C, D} before
        /// ForceSort. An empty result clears everything. An empty current list sends the results to
        /// the full-load path.
        /// </summary>
        public void OnUpdatedQueryResultsReceived(object obj)
        {
            var newStudies = obj as List<BrowserStudyModel>;
            if (newStudies != null)
            {
                if (newStudies.Count == 0)
                {
                    _previousSelectedStudy = null;
                    ClearStudies();
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.FilteredStudiesCleared, null);
                    return;
                }

                if (Studies.Count == 0 && newStudies.Count > 0)
                {
                    OnNewQueryResultsReceived(obj);
                    return;
                }

                // The selection is saved before rows are removed, so it can still be restored if
                // its row goes away. An already saved selection is not overwritten.
                if (_studiesGridViewModel.SelectedStudy != null && _previousSelectedStudy == null)
                {
                    _previousSelectedStudy = _studiesGridViewModel.SelectedStudy;
                }

                RemoveItemsNoLongerInResults(newStudies);
                UpdateItemsAlreadyInList(newStudies);
                AddNewItemsToList(newStudies);
                AddPreviouslySelectedItemToList();
                StudiesGridViewModel.UpdateOpenStudyStatus();
            }
            // Runs even when the payload is not a study list.
            SelectPreviousOrFirstStudy();
            if (Studies.Any()) StudiesGridViewModel.ForceSort();
            StudiesGridViewModel.ScrollToSelectedStudy();
        }

        private void ClearStudies()
        {
            // The first saved selection wins. A later clear does not overwrite one that has not
            // been restored yet.
            if (_previousSelectedStudy == null && _studiesGridViewModel.SelectedStudy != null)
            {
                _previousSelectedStudy = _studiesGridViewModel.SelectedStudy;
            }
            Studies.Clear();
        }

        /// <summary>
        /// Re-adds the saved selection only when the preference is on, a selection is saved, and
        /// that study is still open in the viewer. A match on StudyUID and PatientGroup already in
        /// Studies prevents a duplicate row.
        /// </summary>
        public void AddPreviouslySelectedItemToList()
        {
            // We don't want to update this if we are working with a list that isn't the
            // filtered studies list (ie. opened studies)
            if (!_keepPreviouslySelectedStudyInFilterResults) return;
            if (_previousSelectedStudy == null) return;
            if (!_previousSelectedStudy.OpenInViewer) return;

            if (!Studies.Any(currentStudy => currentStudy.StudyUID == _previousSelectedStudy.StudyUID && 
                                              currentStudy.PatientGroup == _previousSelectedStudy.PatientGroup))
            {
                Studies.Add(_previousSelectedStudy);
            }
        }

        /// <summary>
        /// Acts only when the closed study is the grid's current selection. That study is saved and
        /// marked not open, the list is emptied, and a new query is started. The delay flag makes
        /// any next-item request wait for those results.
        /// </summary>
        private void OnStudyClosed(object obj)
        {
            // We don't want to update this if we are working with a list that isn't the
            // filtered studies list (ie. opened studies)
            if (!_keepPreviouslySelectedStudyInFilterResults) return;

            var study = obj as UniqueStudyIdentifier;
            var selectedStudy = _studiesGridViewModel.SelectedStudy;
            if (study != null && selectedStudy != null &&
                study.PatientGroup == selectedStudy.PatientGroup && 
                study.StudyUID == selectedStudy.StudyUID)
            {
                _previousSelectedStudy = selectedStudy;
                _previousSelectedStudy.OpenInViewer = false;
                Studies.Clear();

                // Since a query takes time we need to delay opening the next worklist item until
                // the new results are ready
                _delayOpenNextWorklistItem = true;
                FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryStudies, null);
            }
        }

        /// <summary>
        /// ToList runs every existence check against Studies before any row is added. Two entries
        /// in newStudies with the same StudyUID and PatientGroup are therefore both added when
        /// neither is already in the list.
        /// </summary>
        public void AddNewItemsToList(List<BrowserStudyModel> newStudies)
        {
            foreach (var newStudy in newStudies.Select(newStudy => new { newStudy,
                foundStudy = Studies.Any(currentStudy => 
                currentStudy.StudyUID == newStudy.StudyUID && 
                currentStudy.PatientGroup == newStudy.PatientGroup) }).Where
                (e => !e.foundStudy).Select(e => e.newStudy).ToList())
            {
                Studies.Add(newStudy);
            }
        }

        /// <summary>
        /// The removal list is built with ToList first, because removing from the
        /// ObservableCollection while it is being enumerated throws InvalidOperationException. Rows
        /// are matched on StudyUID and PatientGroup.
        /// </summary>
        public void RemoveItemsNoLongerInResults(List<BrowserStudyModel> newStudies)
        {
            foreach (var studyToRemove in Studies.Select(currentStudy => new { currentStudy, foundStudy = newStudies.Any(
                newStudy => currentStudy.StudyUID == newStudy.StudyUID && 
                currentStudy.PatientGroup == newStudy.PatientGroup) }
                ).Where(e => !e.foundStudy).Select(e => e.currentStudy).ToList())
            {
                // We don't want to remove the previously selected study until after we
                // have finished getting the updated results
                if (!_keepPreviouslySelectedStudyInFilterResults || _previousSelectedStudy == null ||
                    !studyToRemove.IsSameStudy(_previousSelectedStudy))
                {
                    Studies.Remove(studyToRemove);
                }
                    
            }
        }

        /// <summary>
        /// Copies fresh values into the existing row objects, so the same instances stay in
        /// Studies. Matching uses IsSameStudy and compares every new study with every current row.
        /// </summary>
        public void UpdateItemsAlreadyInList(List<BrowserStudyModel> newStudies)
        {
            foreach (var study in newStudies)
            {
                foreach (var cachedStudy in Studies)
                {
                    if (study.IsSameStudy(cachedStudy))
                    {
                        cachedStudy.CopyValues(study);
                    }
                }
            }
        }

        private void OnNextWorkItemRequested(object obj)
        {
            if (_delayOpenNextWorklistItem)
            {
                // If the next worklist item is requested before we have finished getting the query
                // results we need to delay until we have results
                _nextWorklistItemRequestedWhileDelayed = true;
            }
            else
            {
                OpenNextWorkItem();
            }
        }

        /// <summary>
        /// Selects the chosen study, scrolls to it, and asks outgoing listeners to open it as a
        /// filtered-grid operation. If no study is eligible, nothing happens.
        /// </summary>
        private void OpenNextWorkItem()
        {
            var nextStudy = GetNextStudyToOpen();
            if (nextStudy == null)
            {
                return;
            }

            StudiesGridViewModel.SelectedStudy = nextStudy;
            var studiesOperationSelected = new SelectedStudiesOperation
                {
                    Operation = "StudyBrowser_Open",
                    SelectedStudies = new[] { nextStudy },
                    ViewContext = DataGridTypeEnum.FilteredStudiesGrid
                };
            StudiesGridViewModel.ScrollToSelectedStudy(nextStudy);
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(
                StudyBrowserOutgoingMessages.StudiesOperationMenuCommandSelected,
                studiesOperationSelected);
        }

        /// <summary>
        /// A study is eligible when its status is CheckedOut (unverified) or Verified, it is not open, and
        /// it is unassigned (null or -1) or assigned to the user recorded for its data source. An
        /// unknown data source gives -1, so only unassigned studies qualify.
        /// </summary>
        public static bool CanBeNextWorklistItem(BrowserStudyModel study)
        {
            var currentDataSourceUserId = -1;
            if (_DataSourceUsers.ContainsKey(study.Datasource))
            {
                currentDataSourceUserId = _DataSourceUsers[study.Datasource];
            }

            // A study assigned to -1 and a data source missing from the map both give -1, and the
            // two compare equal here.
            if ((study.StatusType == BrowserStudyModel.StatusTypes.CheckedOut ||
                study.StatusType == BrowserStudyModel.StatusTypes.Verified) && !study.OpenInViewer &&
                (study.AssignedToID == null || study.AssignedToID.Value == -1 || study.AssignedToID.Value == currentDataSourceUserId))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Stat-priority studies win first, and the oldest StudyDate comes first within each group.
        /// For example, with eligible A (not stat) older than B (stat): B is returned. OrderBy is
        /// stable, so ties keep list order.
        /// </summary>
        private BrowserStudyModel GetNextStudyToOpen()
        {
            IOrderedEnumerable<BrowserStudyModel> possibleStudies = Studies.Where(CanBeNextWorklistItem).OrderBy(st => st.StudyDate);
            IEnumerable<BrowserStudyModel> stats = possibleStudies.Where(st => st.IsStatPriority);
            if (stats.Count() > 0)
            {
                return stats.FirstOrDefault();
            }
            return possibleStudies.FirstOrDefault();
        }

        private void OnClearStudies(object obj)
        {
            ClearStudies();
        }

        /// <summary>
        /// The grid's last selection is cleared before the list. ClearStudies can still save the
        /// grid's current SelectedStudy.
        /// </summary>
        private void OnRefreshLists(object obj)
        {
            StudiesGridViewModel.ClearLastSelectedStudy();
            OnClearStudies(null);
        }

        /// <summary>
        /// Registered for both study-browser and file-explorer preference messages. Setting
        /// MaxStudies here goes through its setter, so the new value is broadcast. InvariantCulture
        /// keeps the text independent of the current culture.
        /// </summary>
        private void OnPreferencesLoaded(object obj)
        {
            var preferences = obj as IBrowserLayoutPreferences;

            if (preferences == null) return;

            // Without grid preferences, the layout and sort priority are left as they are, but
            // MaxStudies and the keep-selection flag are still applied.
            if (preferences.GridPreferences != null)
            {
                _studiesGridViewModel.StudyGrid.UpdateGridLayout(
                    preferences.GridPreferences.FilteredStudiesGridLayout);
                _studiesGridViewModel.UpdateSortPriorityFromPreferences(
                    preferences.GridPreferences.FilteredStudiesFirstPriority,
                    preferences.GridPreferences.FilteredStudiesSecondPriority);
            }

            MaxStudies = preferences.MaxStudies.ToString(CultureInfo.InvariantCulture);
            _keepPreviouslySelectedStudyInFilterResults = preferences.KeepCurrentSelectionInFilterResults;
        }

        /// <summary>
        /// Replaces the whole list with the payload. After that, it either opens a next worklist
        /// item that was waiting, or restores the selection. Both delay flags are reset on every
        /// call, whatever the payload.
        /// </summary>
        private void OnNewQueryResultsReceived(object obj)
        {
            if (obj is List<BrowserStudyModel>)
            {
                var newStudies = obj as List<BrowserStudyModel>;
                // On an empty result the saved selection is reset first. The ClearStudies call
                // right after can then save the grid's current selection again.
                if (!(obj as List<BrowserStudyModel>).Any())
                {
                    _previousSelectedStudy = null;
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.FilteredStudiesCleared, null);
                }
                OnClearStudies(null);
                foreach (var newStudy in newStudies)
                {
                    StudiesGridViewModel.Studies.Add(newStudy);
                }

                AddPreviouslySelectedItemToList();
                StudiesGridViewModel.UpdateOpenStudyStatus();
            }
            // Opens the next item only when a study close started the delay and a request arrived
            // during it. If the delay was set but no request came, the else branch runs.
            if (_delayOpenNextWorklistItem && _nextWorklistItemRequestedWhileDelayed)
            {
                OpenNextWorkItem();
            }
            else
            {
                // In CD mode, only the first batch of results opens its first study automatically.
                if (StudyBrowserViewWindow.IsCdMode && !_firstStudiesReceived)
                {
                    _firstStudiesReceived = true;
                    StudiesGridViewModel.OpenFirstStudy();
                }
                SelectPreviousOrFirstStudy();
            }
            _delayOpenNextWorklistItem = false;
            _nextWorklistItemRequestedWhileDelayed = false;
            if (Studies.Any()) StudiesGridViewModel.ForceSort();
            StudiesGridViewModel.ScrollToSelectedStudy();
        }

        /// <summary>
        /// With no rows, listeners are told the list is cleared and the saved selection is kept.
        /// Otherwise the saved selection is restored if it is still in the list, or the first row
        /// is selected, and the saved selection is then reset.
        /// </summary>
        public void SelectPreviousOrFirstStudy()
        {
            if (Studies.Count == 0) 
            { 
                InternalMediator.Instance.NotifyColleagues(InternalMessages.FilteredStudiesCleared, null);
                return;
            }

            if (_previousSelectedStudy != null)
            {
                var matchingStudy = Studies.FirstOrDefault(study => study.IsSameStudy( _previousSelectedStudy));

                if (matchingStudy != null)
                {
                    StudiesGridViewModel.SelectStudy(matchingStudy);
                }
                else
                {
                    StudiesGridViewModel.SelectFirstStudy();
                }
                _previousSelectedStudy = null;
            }
            else
            {
                StudiesGridViewModel.SelectFirstStudy();
            }
        }
    }
}
