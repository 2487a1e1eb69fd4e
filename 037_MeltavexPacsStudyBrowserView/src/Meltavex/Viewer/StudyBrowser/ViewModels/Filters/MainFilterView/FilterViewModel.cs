/*
 * Manages the study browser's filter tab strip: fixed search, assigned worklist and teaching files
 * tabs, a preliminary reports tab when that feature is supported, and custom query tabs that grow
 * out of a trailing tab whose header is "+". Mediator messages for preferences, filter
 * preferences, authentication, automation and view creation change tab membership, visibility,
 * data contexts and the selection. Every real selection change goes through SelectedTabIndex into
 * HandleTabChange, which publishes the active filters, starts a query and adjusts the filter
 * height. Queries are held back until authentication completes and the browser has been shown, and
 * data source changes wait in a cache until a tab is selected. The -1 and -2 values of
 * _savedSelectedTabIndex and the _removingTab flag coordinate these steps when preferences and
 * filter preferences load in either order.
 */
namespace Meltavex.Viewer.StudyBrowser.ViewModels.Filters.MainFilterView
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Meltavex.Shared.Messaging;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Automation;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Models.Filters;
    using Meltavex.Pacs.StudyBrowserView.Resources;
    using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters;
    using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
    using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;
    using Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterLists;
    using Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs;
    using Meltavex.Pacs.StudyBrowserView.Views.Filters.MainFilterView;
    using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
    
    public class FilterViewModel : NotifyPropertyObject, IFilterControl
    {
        /// <summary>
        /// Data source change messages that arrive before any tab is selected;
        /// ProccessCachedDataSourceChanges replays them after preferences load and then clears the
        /// list.
        /// </summary>
        private readonly List<FilterDataSourceChanged> _cachedDataSourceChanges = new List<FilterDataSourceChanged>();

        /// <summary>
        /// Custom query tabs in the same order they have in Tabs, including the "+" placeholder
        /// once AddNewCustomTab has run; OnNewCustomQueryTabViewCreated indexes this list by offset
        /// from the first custom tab, so RemoveTab removes from both lists to keep them in step.
        /// </summary>
        public List<CustomQueryTabViewModel> CustomQueryTabModels = new List<CustomQueryTabViewModel>();

        /// <summary>
        /// Tab index saved in preferences: -1 means none saved, -2 means a migrated active tab was
        /// already selected and OnPreferencesLoaded must leave it alone; any other value is also
        /// used by OnFilterPreferencesLoaded once the custom tabs exist.
        /// </summary>
        private int _savedSelectedTabIndex = -1;

        private int _selectedTabIndex = -1;

        public SearchTabViewModel SearchTabModel;

        public AssignedWorklistTabViewModel AssignedTabModel;

        public TeachingFilesTabViewModel TeachFilesTabModel;

        public PreliminaryReportsTabViewModel PreliminaryReportsTabModel;

        private ContextMenu _savedContextMenu;

        /// <summary>
        /// The three visibility fields start Collapsed while SetupDefaultTabs adds all three tabs,
        /// so when OnPreferencesLoaded assigns Collapsed the setters still remove those tabs from
        /// Tabs.
        /// </summary>
        private Visibility _assignedWorklistTabVisibility = Visibility.Collapsed;

        private Visibility _teachingFilesTabVisibility = Visibility.Collapsed;

        private Visibility _preliminaryResultsTabVisibility = Visibility.Collapsed;

        private FilterEventManager _filterEventManager;

        /// <summary>
        /// When false and the search tab is selected, auto queries only set WaitingForSearchButton
        /// instead of querying; the automation AutoSearchChanged message and
        /// FilterMessages.AutoLoadResultsChanged both overwrite it.
        /// </summary>
        private bool _autoLoadStudyResults = true;

        /// <summary>
        /// Copied into MaxStudies of every refresh request; FilteredStudiesCountChanged replaces it
        /// with a parsed number.
        /// </summary>
        private int _maxStudies = 350;

        /// <summary>
        /// True while a tab is being removed from Tabs, so any SelectedTabIndex assignment made in
        /// the meantime only stores the index, with no notification, query or height change.
        /// </summary>
        private bool _removingTab;

        /// <summary>
        /// Height sent back through FilterHeightChanged when the selection leaves a custom query
        /// tab; it is always stored as a measured or restored height plus 27.
        /// </summary>
        private double _lastFilterHeight;

        /// <summary>
        /// Tab selected before the current change; AdjustFilterControlHeight compares it with the
        /// new tab to detect entering or leaving a custom query tab.
        /// </summary>
        private FilterTabBase _lastSelectedViewModel;

        /// <summary>
        /// Tab that queries, active filter lists and data source checks run against; null until a
        /// selection or preferences set it, and while it is null data source changes are cached and
        /// queries do nothing.
        /// </summary>
        private FilterTabBase _selectedTabViewModel;

        private bool _waitingForSearchButton;

        /// <summary>
        /// Set when a data source change concerns the selected tab; the next OnPreferencesLoaded
        /// clears it and runs an auto query.
        /// </summary>
        private bool _triggerQueryOnPreferencesLoaded;

        /// <summary>
        /// Records that a query was asked for before authentication; OnAuthenticationComplete runs
        /// it once and clears the flag.
        /// </summary>
        private bool _triggerQueryOnAuthenticationComplete;

        /// <summary>
        /// Until this is true every query request is turned into the deferred flag above.
        /// </summary>
        private bool _initialAuthenticationCompleted;

        /// <summary>
        /// OnAutoQueryStudiesEvent ignores every request until the StudyBrowserShown message sets
        /// this.
        /// </summary>
        private bool _studyBrowserShown;

        /// <summary>
        /// Message handlers are registered before SetupDefaultTabs runs, and Tabs is only created
        /// by SetupDefaultTabs, so Tabs stays null until the last step of construction.
        /// </summary>
        public FilterViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            _filterEventManager = new FilterEventManager(this);
            RegisterForMessages();
            SetupDefaultTabs();
        }

        /// <summary>
        /// Automation messages are wired here from RegisterForMessages; the AutoSearchChanged
        /// payload is unboxed directly to bool and replaces the auto-load setting without starting
        /// a query.
        /// </summary>
        public void RegisterAutomationMessages()
        {
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.SwitchFilterTab, OnSwitchFilterTab);
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.AddNewAdvancedWorklistTab, OnAddNewAdvancedWorklistTab);
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.SetFilterData, OnSetFilterData);
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.SetCustomTimeSpan, OnSetCustomTimeSpan);
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.SetCustomBirthDate, OnSetCustomBirthDate);
            AutomationIncomingMediator.Instance.Register(AutomationIncomingMessages.AutoSearchChanged, (o) => { _autoLoadStudyResults = (bool)o; });
        }

        /// <summary>
        /// Applies the custom time span to the first tab whose Header equals TabName using ordinal
        /// string equality; a payload of another type or a name no tab carries changes nothing.
        /// </summary>
        private void OnSetCustomTimeSpan(object obj)
        {
            ChangeTimeSpanFilterMessage message = obj as ChangeTimeSpanFilterMessage;
            if (message == null)
            {
                return;
            }

            foreach (FilterTabBase tab in Tabs)
            {
                if (tab.Header == message.TabName)
                {
                    tab.SetCustomTimeSpanFilter(message.CustomTimeSpan, message.DisplaySetIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same ChangeTimeSpanFilterMessage as the time span handler, but passes its
        /// CustomTimeSpan to SetCustomBirthDateFilter on the first tab with a matching header.
        /// </summary>
        private void OnSetCustomBirthDate(object obj)
        {
            ChangeTimeSpanFilterMessage message = obj as ChangeTimeSpanFilterMessage;
            if (message == null)
            {
                return;
            }

            foreach (FilterTabBase tab in Tabs)
            {
                if (tab.Header == message.TabName)
                {
                    tab.SetCustomBirthDateFilter(message.CustomTimeSpan, message.DisplaySetIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// On the first tab whose header matches, the incoming filters are first made visible where
        /// they carry a value and then applied, so values set by automation are not left in hidden
        /// controls.
        /// </summary>
        private void OnSetFilterData(object obj)
        {
            ChangeFilterDataMessage message = obj as ChangeFilterDataMessage;
            if (message == null)
            {
                return;
            }

            foreach (FilterTabBase tab in Tabs)
            {
                if (tab.Header == message.TabName)
                {
                    EnsureFiltersAreVisible(message.Filters);
                    tab.SetFilterData(message.Filters);
                    break;
                }
            }
        }

        /// <summary>
        /// Changes the passed FilterInfo objects in place: only values with a non-empty FilterValue
        /// become visible, and values that are empty keep their current visibility.
        /// </summary>
        private void EnsureFiltersAreVisible(List<FilterData> filters)
        {
            foreach (FilterData filter in filters)
            {
                foreach (FilterInfo filterValues in filter.Values.Where(value => !string.IsNullOrEmpty(value.FilterValue)))
                {
                    filterValues.Visible = true;
                }
            }
        }

        /// <summary>
        /// Adds a named custom tab by turning the last tab into it: when that tab's header is "+",
        /// AddNewTabIfNeeded renames it to the title exactly (no number suffix) and appends a new
        /// placeholder; the renamed tab then gets the worklist and is selected by header.
        /// </summary>
        private void OnAddNewAdvancedWorklistTab(object obj)
        {
            string title = obj as string;
            if (title != null)
            {
                string worklistName = title;

                // The last tab is taken as the placeholder; if its header is not "+",
                // AddNewTabIfNeeded does nothing and SetWorklist still runs on it when it is a
                // custom query tab.
                FilterTabBase selectedTab = Tabs[Tabs.Count - 1];
                this.AddNewTabIfNeeded(selectedTab, worklistName, false);

                CustomQueryTabViewModel viewModel = (selectedTab as CustomQueryTabViewModel);
                if (viewModel != null)
                {
                    viewModel.SetWorklist(worklistName);
                    // Selection is by header, so if an earlier tab already has the same name, that
                    // earlier tab is the one selected.
                    this.OnSwitchFilterTab(worklistName);
                }
            }
        }

        /// <summary>
        /// Selects the first tab whose header equals the string payload; a non-string payload or an
        /// unknown header leaves the selection as it was.
        /// </summary>
        private void OnSwitchFilterTab(object obj)
        {
            if (obj is string)
            {
                string header = obj as string;
                for (int i = 0; i < this.Tabs.Count; ++i)
                {
                    if (this.Tabs[i].Header == header)
                    {
                        this.SelectedTabIndex = i;
                        break;
                    }
                }
            }
        }

        public ObservableCollection<AdvancedWorklist> SharedAdvancedWorklists { get; set; }

        public ObservableCollection<FilterTabBase> Tabs { get; set; }

        public System.Windows.Controls.TabControl TabControl { get; set; }

        public int SelectedTabIndex
        {
            get { return this._selectedTabIndex; }
            set
            {
                // The new value is stored before any early return, so -1 or a value assigned
                // during tab removal is remembered but does not notify, query or change the
                // selected view model.
                if (this._selectedTabIndex != value)
                {
                    this._selectedTabIndex = value;

                    if (value == -1 || _removingTab)
                    {
                        return;
                    }

                    this.RaisePropertyChanged(() => this.SelectedTabIndex);

                    // A change made while an incoming message is being processed is not reported
                    // back out as SelectedTabChanged.
                    if (StudyBrowserIncomingMediator.ProcessingIncomingMessage == false)
                    {
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedTabChanged, value);
                    }

                    // An index past the end falls back to 0 through a recursive call that runs the
                    // full path for tab 0; for example, with 5 tabs a value of 7 is first notified
                    // as 7 and then selection moves to tab 0.
                    if (this._selectedTabIndex >= 0 && this._selectedTabIndex < this.Tabs.Count)
                    {
                        this._selectedTabViewModel = this.Tabs[this._selectedTabIndex];
                        HandleTabChange();
                    }
                    else
                    {
                        this.SelectedTabIndex = 0;
                    }

                    // Updated only after HandleTabChange, so AdjustFilterControlHeight still sees
                    // the previous tab while it runs.
                    _lastSelectedViewModel = this._selectedTabViewModel;
                }
            }
        }

        /// <summary>
        /// Order matters: a "+" tab is renamed to Strings.NewWorklist plus a number and a new
        /// placeholder appended before anything is published, so the active filters, the
        /// SelectedTabChanging message and the query all refer to the renamed tab.
        /// </summary>
        private void HandleTabChange()
        {
            this.AddNewTabIfNeeded(this._selectedTabViewModel, Strings.NewWorklist);
            this.UpdateFilterControlData(null);
            FilterMediator.Instance.NotifyColleagues(FilterMessages.SelectedTabChanging, this._selectedTabViewModel);
            this.ReadyQueryResultsForNewTab();
            this.AdjustFilterControlHeight();
        }

        /// <summary>
        /// Publishes the selected tab's active filter lists as ActiveFilterSetChanged; it is also
        /// the handler for RequestFilterDataForAuthenticatedDataSource, which is why it takes an
        /// object argument.
        /// </summary>
        private void UpdateFilterControlData(object o)
        {
            if (this._selectedTabViewModel != null)
            {
                List<FilterListViewModel> activeFilters = this._selectedTabViewModel.GetActiveFilters();
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ActiveFilterSetChanged, activeFilters);
            }
        }

        /// <summary>
        /// Runs only once a tab is selected and something is cached; it replays the cached changes
        /// in arrival order and stops at the first one that concerns one of the selected tab's
        /// filter lists.
        /// </summary>
        private void ProccessCachedDataSourceChanges()
        {
            if (this._selectedTabViewModel != null && this._cachedDataSourceChanges.Count > 0)
            {
                bool sentMessage = false;
                foreach (FilterDataSourceChanged cachedChange in this._cachedDataSourceChanges)
                {
                    sentMessage = this.SendMessagesIfDataSourceListChangedForActiveFilter(cachedChange);
                    if (sentMessage)
                    {
                        break;
                    }
                }

                // When no cached change touched the selected tab, SelectedDataSourcesChanged is
                // still sent, with null, and the cache is cleared in both cases.
                if (!sentMessage)
                {
                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedDataSourcesChanged, null);
                }

                this._cachedDataSourceChanges.Clear();
            }
        }

        /// <summary>
        /// Only a switch between a custom query tab and another kind of tab changes anything;
        /// custom to custom or fixed to fixed leaves the height alone.
        /// </summary>
        private void AdjustFilterControlHeight()
        {
            CustomQueryTabViewModel selectedTabViewModel = this._selectedTabViewModel as CustomQueryTabViewModel;
            if (selectedTabViewModel != null)
            {
                if (!(this._lastSelectedViewModel is CustomQueryTabViewModel))
                {
                    // Entering a custom tab stores the current height plus 27, for example 200
                    // becomes 227, which is broadcast through FilterHeightChanged when the user
                    // later returns to a fixed tab.
                    this._lastFilterHeight = this.TabControl.ActualHeight + 27;
                    selectedTabViewModel.UpdateCustomFilterSize();
                }
            }

            else if (this._lastSelectedViewModel is CustomQueryTabViewModel)
            {
                FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterHeightChanged, this._lastFilterHeight);
            }
        }

        /// <summary>
        /// Acts only when the given tab's header is "+": it names that tab, sets its width and
        /// appends a new placeholder, so a "+" tab stays at the end of Tabs after each conversion.
        /// </summary>
        private void AddNewTabIfNeeded(FilterTabBase selectedTabViewModel, string header, bool autoNumber = true)
        {
            if (selectedTabViewModel == null)
            {
                return;
            }

            if (selectedTabViewModel.Header == "+")
            {
                // With auto numbering the lowest free suffix from 1 upward is used; for a base
                // header "X" and existing tabs "X1" and "X3", the loop tries "X1", finds it taken,
                // and settles on "X2".
                if (autoNumber)
                {
                    int worklistNum = 1;
                    string newHeader = header + worklistNum;

                    while (this.Tabs.Any(tab => tab.Header == newHeader))
                    {
                        ++worklistNum;
                        newHeader = header + worklistNum;
                    }
                    header = newHeader;
                }

                selectedTabViewModel.Header = header;
                selectedTabViewModel.Width = GetTabWidth(header);
                this.AddNewCustomTab();
            }
        }

        /// <summary>
        /// Width depends only on preferences, not on the header length: "+" gets 30, otherwise 96 +
        /// 31 + Preferences.UISize, so a UISize of 4 gives 131; without preferences the width is
        /// 129.
        /// </summary>
        private static int GetTabWidth(string header)
        {
            if (header == "+")
            {
                return 30;
            }

            int width;
            if (StudyBrowserViewWindow.Preferences != null)
            {
                const int sizeOffset = 31;
                const int tabWidth = 96;
                width = tabWidth + (sizeOffset + (StudyBrowserViewWindow.Preferences.UISize));
            }
            else
            {
                width = 129;
            }

            return width;
        }

        /// <summary>
        /// After a tab change, automated runs never query; while an incoming message is being
        /// processed the query is deferred through the auto-load timer with 100, otherwise it runs
        /// at once without checking the auto-load setting.
        /// </summary>
        private void ReadyQueryResultsForNewTab()
        {
            if (StudyBrowserViewWindow.IsAutomated)
            {
                return;
            }

            if (StudyBrowserIncomingMediator.ProcessingIncomingMessage)
            {
                this._filterEventManager.ResetAutoLoadTimer(100);
            }
            else
            {
                this.UnconditionalUpdateStudiesFromQuery(null);
            }
        }

        /// <summary>
        /// Only a real change is reported outward, but the VisibilityChanged message and the tab
        /// insertion or removal below run on every assignment, so assigning the current value
        /// brings Tabs back in line with it.
        /// </summary>
        public Visibility AssignedWorklistTabVisibility
        {
            get { return this._assignedWorklistTabVisibility; }
            set
            {
                if (this._assignedWorklistTabVisibility != value)
                {
                    this._assignedWorklistTabVisibility = value;
                    if (StudyBrowserIncomingMediator.ProcessingIncomingMessage == false)
                    {
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.WorklistVisibilityChanged, this.AssignedWorklistTabVisibility == Visibility.Visible);
                    }
                }

                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.WorklistTab, Visible = this.AssignedWorklistTabVisibility == Visibility.Visible });

                if (this.AssignedWorklistTabVisibility == Visibility.Visible)
                {
                    // The worklist tab always goes at index 1, right after the search tab, and
                    // becomes the selected tab.
                    if (!this.Tabs.Contains(this.AssignedTabModel))
                    {
                        this.Tabs.Insert(1, this.AssignedTabModel);
                        this.SelectedTabIndex = 1;
                    }
                }
                else if (this.Tabs.Contains(this.AssignedTabModel))
                {
                    // _removingTab is held while removing, and selection then moves to the tab
                    // before the removed one whether or not the removed tab was selected; removing
                    // from index 1 selects the search tab at 0.
                    this._removingTab = true;
                    int tabIndex = this.Tabs.IndexOf(this.AssignedTabModel);
                    this.Tabs.Remove(this.AssignedTabModel);
                    this._removingTab = false;
                    this.SelectedTabIndex = tabIndex - 1;
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the worklist tab setter: outward notification only on a change, tab
        /// membership synced on every assignment.
        /// </summary>
        public Visibility TeachingFilesTabVisibility
        {
            get { return this._teachingFilesTabVisibility; }
            set
            {
                if (this._teachingFilesTabVisibility != value)
                {
                    this._teachingFilesTabVisibility = value;
                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                    {
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.TeachingFilesVisibilityChanged, this.TeachingFilesTabVisibility == Visibility.Visible);
                    }
                }

                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.TeachingFilesTab, Visible = this.TeachingFilesTabVisibility == Visibility.Visible });

                if (this.TeachingFilesTabVisibility == Visibility.Visible)
                {
                    if (!this.Tabs.Contains(this.TeachFilesTabModel))
                    {
                        // The teaching files tab goes after the worklist tab when that is shown,
                        // at index 2, otherwise at index 1.
                        int index = this.Tabs.Contains(this.AssignedTabModel) ? 2 : 1;

                        this.Tabs.Insert(index, this.TeachFilesTabModel);
                        this.SelectedTabIndex = index;
                    }
                }
                else if (this.Tabs.Contains(this.TeachFilesTabModel))
                {
                    this._removingTab = true;
                    int tabIndex = this.Tabs.IndexOf(this.TeachFilesTabModel);
                    this.Tabs.Remove(this.TeachFilesTabModel);
                    this._removingTab = false;
                    this.SelectedTabIndex = tabIndex - 1;
                }
            }
        }

        /// <summary>
        /// Same pattern as the other two visibility setters; the tab model exists only when
        /// preliminary reports are supported.
        /// </summary>
        public Visibility PrelminaryResultsTabVisibility
        {
            get { return this._preliminaryResultsTabVisibility; }
            set
            {
                if (this._preliminaryResultsTabVisibility != value)
                {
                    this._preliminaryResultsTabVisibility = value;
                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                    {
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.PreliminaryResultsVisbilityChanged, this.PrelminaryResultsTabVisibility == Visibility.Visible);
                    }
                }

                InternalMediator.Instance.NotifyColleagues(InternalMessages.VisibilityChanged, new ViewVisibilityData { ViewType = BroswerViewType.PreliminaryResultsTab, Visible = this.PrelminaryResultsTabVisibility == Visibility.Visible });

                if (this.PrelminaryResultsTabVisibility == Visibility.Visible)
                {
                    if (!this.Tabs.Contains(this.PreliminaryReportsTabModel))
                    {
                        // Insert position counts the optional tabs in front of it: 1, plus 1 for a
                        // shown worklist tab, plus 1 for a shown teaching files tab, so with both
                        // shown it goes to index 3.
                        int index = 1;
                        if (this.Tabs.Contains(this.AssignedTabModel))
                        {
                            ++index;
                        }

                        if (this.Tabs.Contains(this.TeachFilesTabModel))
                        {
                            ++index;
                        }

                        this.Tabs.Insert(index, this.PreliminaryReportsTabModel);
                        this.SelectedTabIndex = index;
                    }
                }
                else if (this.Tabs.Contains(this.PreliminaryReportsTabModel))
                {
                    this._removingTab = true;
                    int tabIndex = this.Tabs.IndexOf(this.PreliminaryReportsTabModel);
                    this.Tabs.Remove(this.PreliminaryReportsTabModel);
                    this._removingTab = false;
                    this.SelectedTabIndex = tabIndex - 1;
                }
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged and broadcasts QueryPendingStatusChanged on every
        /// assignment, even when the value does not change.
        /// </summary>
        public bool WaitingForSearchButton
        {
            get
            {
                return this._waitingForSearchButton;
            }

            set
            {
                this._waitingForSearchButton = value;
                RaisePropertyChanged(() => this.WaitingForSearchButton);
                FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryPendingStatusChanged, this._waitingForSearchButton);
            }
        }

        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// Builds the fixed tabs in their fixed order: search, assigned worklist, teaching files,
        /// then preliminary reports if supported; no custom tab or "+" placeholder exists until
        /// filter preferences load.
        /// </summary>
        private void SetupDefaultTabs()
        {
            this.Tabs = new ObservableCollection<FilterTabBase>();

            this.SearchTabModel = new SearchTabViewModel { Filter = new SearchFilterViewModel() };
            this.AssignedTabModel = new AssignedWorklistTabViewModel { Filter = new AssignedWorklistFilterViewModel() };
            this.TeachFilesTabModel = new TeachingFilesTabViewModel { Filter = new TeachingFilesFilterViewModel() };

            if(StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                this.PreliminaryReportsTabModel = new PreliminaryReportsTabViewModel { Filter = new PreliminaryReportsFilterViewModel() };
            }

            this.Tabs.Add(this.SearchTabModel);
            this.Tabs.Add(this.AssignedTabModel);
            this.Tabs.Add(this.TeachFilesTabModel);
            
            if (StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                this.Tabs.Add(this.PreliminaryReportsTabModel);
            }

            this.SharedAdvancedWorklists = new ObservableCollection<AdvancedWorklist>();
        }

        /// <summary>
        /// Each new custom tab shares the same SharedAdvancedWorklists collection, so a worklist
        /// change made through one tab is visible from all of them.
        /// </summary>
        private void AddNewCustomTab()
        {
            CustomQueryTabViewModel tab = new CustomQueryTabViewModel { AdvancedWorklists = this.SharedAdvancedWorklists };
            this.Tabs.Add(tab);
            this.CustomQueryTabModels.Add(tab);
        }

        /// <summary>
        /// Parameterless form that forwards null, used by OnPreferencesLoaded.
        /// </summary>
        private void OnAutoQueryStudiesEvent()
        {
            this.OnAutoQueryStudiesEvent(null);
        }

        /// <summary>
        /// All handlers go to process-wide mediator instances; the automation handlers are
        /// registered last through RegisterAutomationMessages.
        /// </summary>
        private void RegisterForMessages()
        {
            InternalMediator.Instance.Register(InternalMessages.ViewMenuItemClicked, this.OnTabVisibilityChanged);

            FilterMediator.Instance.Register(FilterMessages.AutoLoadResultsChanged, this.OnAutoLoadResultsChanged);
            FilterMediator.Instance.Register(FilterMessages.QueryStudies, this.UnconditionalUpdateStudiesFromQuery);
            FilterMediator.Instance.Register(FilterMessages.AutoQueryStudiesEventTriggered, this.OnAutoQueryStudiesEvent);

            FilterMediator.Instance.Register(FilterMessages.NewSearchTabViewCreated, this.OnNewSearchTabViewCreated);
            FilterMediator.Instance.Register(FilterMessages.NewAssignedWorklistTabViewCreated, this.OnNewAssignedWorklistTabViewCreated);
            FilterMediator.Instance.Register(FilterMessages.NewTeachingFilesTabViewCreated, this.OnNewTeachingFilesTabViewCreated);
            FilterMediator.Instance.Register(FilterMessages.NewPreliminaryReportsTabViewCreated, this.OnNewPrelimaryReportsTabViewCreated);
            
            FilterMediator.Instance.Register(FilterMessages.NewCustomQueryTabViewCreated, this.OnNewCustomQueryTabViewCreated);
            FilterMediator.Instance.Register(FilterMessages.AddCustomQueryFilter, this.OnAddCustomQueryFilter);
            FilterMediator.Instance.Register(FilterMessages.DeleteCustomQueryFilter, this.OnDeleteCustomQueryFilter);

            FilterMediator.Instance.Register(FilterMessages.FilterTabSizeLoaded, this.OnFiltersTabSizeRestored);
            FilterMediator.Instance.Register(FilterMessages.FilterTabNameChanged, this.OnFilterTabsChanged);

            FilterMediator.Instance.Register(FilterMessages.FilteredStudiesCountChanged, this.OnFilteredStudiesCountChanged);
            FilterMediator.Instance.Register(FilterMessages.DataSourceListChanged, this.OnDataSourceListChanged);

            FilterMediator.Instance.Register(FilterMessages.WorklistTabClosed, CloseWorklistTab);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded, this.OnPreferencesLoaded);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.FilterPreferencesLoaded, this.OnFilterPreferencesLoaded);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.AuthenticationComplete, this.OnAuthenticationComplete);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyAddedToWorklist, this.OnStudyAddedToWorklist);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ResetFilters, this.OnResetFilters);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.RequestFilterDataForAuthenticatedDataSource, this.UpdateFilterControlData);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserShown, OnStudyBrowserShown);

            this.RegisterAutomationMessages();
        }

        /// <summary>
        /// Marks the browser as shown before the auto query, because OnAutoQueryStudiesEvent
        /// ignores every request until this flag is set.
        /// </summary>
        private void OnStudyBrowserShown(object obj)
        {
            _studyBrowserShown = true;
            this.OnAutoQueryStudiesEvent(null);
        }

        /// <summary>
        /// Passes the incoming reset request on to filter listeners as FilterMessages.ResetFilters
        /// with no payload.
        /// </summary>
        private void OnResetFilters(object obj)
        {
            FilterMediator.Instance.NotifyColleagues(FilterMessages.ResetFilters, null);
        }

        /// <summary>
        /// When the worklist tab is already selected its results are just refreshed; otherwise it
        /// is shown if needed and selected.
        /// </summary>
        private void OnStudyAddedToWorklist(object obj)
        {
            if (this._selectedTabViewModel == this.AssignedTabModel)
            {
                this.UnconditionalUpdateStudiesFromQuery(null);
            }
            else
            {
                // Showing the tab through the setter already inserts it at 1 and selects it, so
                // the assignment below only changes the selection when the tab was already present
                // elsewhere.
                if (!this.Tabs.Contains(this.AssignedTabModel))
                {
                    this.AssignedWorklistTabVisibility = Visibility.Visible;
                }

                // Counts the tabs in front of the worklist tab, which is its index in Tabs.
                int index = this.Tabs.TakeWhile(tab => tab.Equals(this.AssignedTabModel) == false).Count();
                this.SelectedTabIndex = index;
            }
        }

        /// <summary>
        /// Removes a custom tab and selects the tab before it; a tab not found in Tabs or in the
        /// last position, where the "+" placeholder sits, is left in place.
        /// </summary>
        private void CloseWorklistTab(object obj)
        {
            var worklistFilter = obj as CustomQueryTabViewModel;
            if (worklistFilter == null)
            {
                return;
            }

            int tabIndex = 0;
            while (tabIndex < this.Tabs.Count && this.Tabs[tabIndex].Equals(worklistFilter) == false)
            {
                ++tabIndex;
            }

            if (tabIndex < this.Tabs.Count - 1)
            {
                this.RemoveTab(worklistFilter);

                if (tabIndex > 0)
                {
                    this.SelectedTabIndex = tabIndex - 1;
                }
                else
                {
                    this.SelectedTabIndex = 0;
                }
            }
        }

        /// <summary>
        /// Removes a custom tab from both Tabs and CustomQueryTabModels under _removingTab, and by
        /// default publishes the new list of custom tab headers.
        /// </summary>
        private void RemoveTab (CustomQueryTabViewModel customTab, bool suppressTabsChangedEvent = false)
        {
            this._removingTab = true;
            Tabs.Remove(customTab);
            CustomQueryTabModels.Remove(customTab);
            if (!suppressTabsChangedEvent)
            {
                OnFilterTabsChanged(null);
            }

            this._removingTab = false;
        }

        /// <summary>
        /// Messages of another type are ignored; a valid one is handled at once when a tab is
        /// selected or cached until OnPreferencesLoaded replays it.
        /// </summary>
        private void OnDataSourceListChanged(object obj)
        {
            FilterDataSourceChanged changedMessage = obj as FilterDataSourceChanged;
            if (changedMessage != null)
            {
                if (this._selectedTabViewModel != null)
                {
                    this.SendMessagesIfDataSourceListChangedForActiveFilter(changedMessage);
                }
                else
                {
                    // Cache the message until a tab has been selected.
                    this._cachedDataSourceChanges.Add(changedMessage);
                }
            }
        }

        /// <summary>
        /// Returns true only when the changed filter list belongs to the selected tab; in that case
        /// it arms the preferences-loaded query and always sends SelectedDataSourcesChanged with
        /// the change.
        /// </summary>
        private bool SendMessagesIfDataSourceListChangedForActiveFilter(FilterDataSourceChanged dataSourceChanged)
        {
            if (this._selectedTabViewModel.HasFilterList(dataSourceChanged.FilterListWhereDataSourceChanged))
            {
                this._triggerQueryOnPreferencesLoaded = true;
                if (dataSourceChanged.PreviousCount > 0)
                {
                    // When previously the filters had been set to default, do not raise the message, even
                    //  though this could be considered a change to the filter.
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.ActiveFilterDataSourceListChanged, dataSourceChanged);
                }

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedDataSourcesChanged, dataSourceChanged);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The count arrives as a string, for example "500" sets the limit to 500; a non-numeric
        /// string or another payload type is ignored, and the refresh is skipped while an incoming
        /// message is being processed.
        /// </summary>
        private void OnFilteredStudiesCountChanged(object obj)
        {
            int newIntCount;
            if (obj is string && int.TryParse(obj as string, out newIntCount))
            {
                this._maxStudies = newIntCount;
                if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                {
                    this.UnconditionalUpdateStudiesFromQuery(null);
                }
            }
        }

        /// <summary>
        /// Sends the header of every entry in CustomQueryTabModels, which can include the "+"
        /// placeholder, as CustomTabsUpdated.
        /// </summary>
        private void OnFilterTabsChanged(object obj)
        {
            var advancedWorklists = this.CustomQueryTabModels.Select(model => model.Header).ToList();
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.CustomTabsUpdated, advancedWorklists);
        }

        /// <summary>
        /// Loads each fixed tab's filters from its dictionary and resets controls and visibility
        /// when asked, then rebuilds worklists and custom tabs, appends the placeholder and
        /// restores the selection.
        /// </summary>
        private void OnFilterPreferencesLoaded(object obj)
        {
            FilterSets filters = obj as FilterSets;
            if (filters != null)
            {
                if (StudyBrowserViewWindow.IsCdMode)
                {
                    // In CD mode the search tab's time frame filter is hidden before the
                    // dictionary is applied to the search filter.
                    filters.SearchFilterDictionary[StudyFilterType.TimeFrames].Visible = false;
                }

                this.SearchTabModel.Filter.UpdateFiltersFromDictionary(filters.SearchFilterDictionary);
                if (filters.ResetSearchFilter)
                {
                    this.SearchTabModel.Filter.ResetControls();
                    this.SearchTabModel.Filter.ResetVisibility();
                }

                this.SearchTabModel.Filter.LoadSavedFilters(filters.SavedFiltersData, filters.SelectedSavedFilter);

                this.AssignedTabModel.Filter.UpdateFiltersFromDictionary(filters.WorklistFilterDictionary);
                if (filters.ResetWorklistFilter)
                {
                    this.AssignedTabModel.Filter.ResetControls();
                    this.AssignedTabModel.Filter.ResetVisibility();
                }

                // Saved filters stay hidden on the worklist and teaching files tabs; only the
                // search tab loads saved filter data.
                this.AssignedTabModel.Filter.SavedFilters.Visibility = Visibility.Collapsed;

                this.TeachFilesTabModel.Filter.UpdateFiltersFromDictionary(filters.TeachingFilesFilterDictionary);
                if (filters.ResetTeachingFilesFilter)
                {
                    this.TeachFilesTabModel.Filter.ResetControls();
                    this.TeachFilesTabModel.Filter.ResetVisibility();
                }

                this.TeachFilesTabModel.Filter.SavedFilters.Visibility = Visibility.Collapsed;

                if(StudyBrowserViewWindow.SupportsPreliminaryReports)
                {
                    this.PreliminaryReportsTabModel.Filter.UpdateFiltersFromDictionary(filters.PreliminaryReportFilterDictionaryList);
                    if (filters.ResetPreliminaryResultsFilter)
                    {
                        this.PreliminaryReportsTabModel.Filter.ResetControls();
                        this.PreliminaryReportsTabModel.Filter.ResetVisibility();
                        // After a reset the preliminary reports filter writes its reset state back
                        // into its dictionary, which the other tabs do not do.
                        this.PreliminaryReportsTabModel.Filter.UpdateDictionaryFromFilters();
                    }
                }

                // Worklists must exist before SetupCustomTabs, which looks tab names up in
                // SharedAdvancedWorklists, and the placeholder is appended after the saved tabs so
                // it stays last.
                this.SetupAdvancedWorklists(filters);
                this.SetupCustomTabs(filters);
                this.AddNewCustomTab();
                if (this._savedSelectedTabIndex != -1)
                {
                    // A saved index that points at the placeholder or beyond becomes 0; for
                    // example with 6 tabs, 5 (the placeholder) selects tab 0 and 3 selects tab 3.
                    this.SelectedTabIndex = this._savedSelectedTabIndex < (this.Tabs.Count - 1) ? this._savedSelectedTabIndex : 0;
                }

                this.SetMigratedActiveTab(filters);
            }
        }

        /// <summary>
        /// Applies only when settings were migrated and name an active tab; the first tab with that
        /// exact header is selected and _savedSelectedTabIndex is set to -2.
        /// </summary>
        private void SetMigratedActiveTab(FilterSets filters)
        {
            if (filters.SettingsWereMigrated && !string.IsNullOrEmpty(filters.MigratedActiveTab))
            {
                int index = 0;
                bool foundTab = false;
                for (; index < this.Tabs.Count; index++)
                {
                    if ((this.Tabs[index] != null) && (this.Tabs[index].Header == filters.MigratedActiveTab))
                    {
                        foundTab = true;
                        break;
                    }
                }

                if (foundTab)
                {
                    // We set the selected index directly and set the new index so that
                    // it overrides the preference setting and does not use the user's
                    // last saved active tab
                    this._selectedTabViewModel = this.Tabs[index];
                    // The view model is assigned directly as well, because the setter does nothing
                    // when the index already has this value.
                    this.SelectedTabIndex = index;
                    // -2 tells OnPreferencesLoaded not to apply the saved preference tab, and it
                    // resets the value to -1 afterwards.
                    this._savedSelectedTabIndex = -2;
                }
            }
        }

        /// <summary>
        /// Existing custom tabs are removed without per-tab notifications, saved tab names are
        /// matched to worklists ignoring case, names with no worklist are skipped, and one
        /// CustomTabsUpdated message is sent at the end.
        /// </summary>
        private void SetupCustomTabs(FilterSets filters)
        {
            this.RemoveCustomTabs(true);

            if (filters.AdvancedWorklistTabs != null)
            {
                foreach (string tabName in filters.AdvancedWorklistTabs)
                {
                    AdvancedWorklist worklistItem = this.SharedAdvancedWorklists.FirstOrDefault(worklist => worklist.WorklistName.Equals(tabName, StringComparison.OrdinalIgnoreCase));

                    if (worklistItem != null)
                    {
                        var tab = new CustomQueryTabViewModel
                            {
                                AdvancedWorklists = this.SharedAdvancedWorklists,
                                CurrentWorklist = worklistItem,
                                Header = worklistItem.WorklistName,
                                Width = GetTabWidth(worklistItem.WorklistName)
                            };

                        this.Tabs.Add(tab);

                        this.CustomQueryTabModels.Add(tab);
                    }
                }
            }

            this.OnFilterTabsChanged(null);
        }

        /// <summary>
        /// Walks backwards so removals do not shift indexes not yet visited, and stops before index
        /// 0, which is never examined.
        /// </summary>
        private void RemoveCustomTabs(bool suppressTabsChangedEvent = false)
        {
            for(int i = this.Tabs.Count - 1; i > 0; --i)
            {
                if (this.Tabs[i] is CustomQueryTabViewModel)
                {
                    this.RemoveTab(this.Tabs[i] as CustomQueryTabViewModel, suppressTabsChangedEvent);
                }
            }
        }

        /// <summary>
        /// Rebuilds every worklist from the saved custom filter dictionaries; the first filter of a
        /// worklist cannot be deleted, and a disabled blank entry is appended after the saved ones.
        /// </summary>
        private void SetupAdvancedWorklists(FilterSets filters)
        {
            this.SharedAdvancedWorklists.Clear();
            foreach (KeyValuePair<string, List<FilterData>> customFiltersDictionary in filters.CustomFiltersDictionaryList)
            {
                var worklistItem = new AdvancedWorklist
                    {
                        WorklistName = customFiltersDictionary.Key,
                        FilterSet = new ObservableCollection<CustomQueryItem>()
                    };

                int customFilterCount = 0;

                // A worklist with no saved filters keeps an empty FilterSet with no blank entry;
                // with two saved filters the set has three items: fixed, deletable and the
                // disabled blank.
                if(customFiltersDictionary.Value.Count > 0)
                {
                    foreach (FilterData customFilterDictionary in customFiltersDictionary.Value)
                    {
                        var customQuery = new CustomQueryItem 
                            {
                                Filter = new CustomQueryFilterViewModel(false)
                                    {
                                        Enabled = true
                                    },
                                CanBeDeleted = customFilterCount > 0
                            };

                        customQuery.Filter.UpdateFiltersFromDictionary(customFilterDictionary);
                        worklistItem.FilterSet.Add(customQuery);

                        ++customFilterCount;
                    }

                    worklistItem.FilterSet.Add(
                        new CustomQueryItem
                        {
                            Filter = new CustomQueryFilterViewModel(true)
                                {
                                    Enabled = false
                                },
                            CanBeDeleted = true
                        });
                }

                this.SharedAdvancedWorklists.Add(worklistItem);
            }
        }

        /// <summary>
        /// A restored height is stored plus 27, for example 300 becomes 327; when a custom tab is
        /// selected at this point, a fixed height of 110.0 is broadcast instead.
        /// </summary>
        private void OnFiltersTabSizeRestored(object obj)
        {
            if (obj is double)
            {
                double height = (double)obj;
                this._lastFilterHeight = height + 27;
            }

            if (this._selectedTabViewModel is CustomQueryTabViewModel)
            {
                FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterHeightChanged, 110.0);
            }
        }

        /// <summary>
        /// Binds a newly created search tab view and its filter list to the search view models and
        /// sets automation ids with the "SearchTab" prefix.
        /// </summary>
        private void OnNewSearchTabViewCreated(object obj)
        {
            FilterTabViewData filterTabView = obj as FilterTabViewData;
            if (filterTabView != null)
            {
                filterTabView.FilterTabView.DataContext = this.SearchTabModel;

                filterTabView.FilterListView.DataContext = this.SearchTabModel.Filter;

                var filterView = filterTabView.FilterListView as FilterListView;
                if (filterView != null)
                {
                    filterView.SetupAutomationIds("SearchTab");
                }

                // A context menu taken off the TabControl when a custom tab view was created is
                // put back, and then bound to this tab's filter; the other fixed tab handlers do
                // the same.
                if ((this.TabControl != null) && (this.TabControl.ContextMenu == null) && (this._savedContextMenu != null))
                {
                    this.TabControl.ContextMenu = this._savedContextMenu;
                }

                if (this.TabControl != null && this.TabControl.ContextMenu != null)
                {
                    this.TabControl.ContextMenu.DataContext = this.SearchTabModel.Filter;
                }
            }
        }

        /// <summary>
        /// Same binding as for the search tab, for the assigned worklist tab view, with the
        /// "AssignedWorklistTab" automation prefix.
        /// </summary>
        private void OnNewAssignedWorklistTabViewCreated(object obj)
        {
            FilterTabViewData filterTabView = obj as FilterTabViewData;
            if (filterTabView != null)
            {
                filterTabView.FilterTabView.DataContext = this.AssignedTabModel;

                filterTabView.FilterListView.DataContext = this.AssignedTabModel.Filter;

                if ((this.TabControl != null) && (this.TabControl.ContextMenu == null) && (this._savedContextMenu != null))
                {
                    this.TabControl.ContextMenu = this._savedContextMenu;
                }

                var filterView = filterTabView.FilterListView as FilterListView;
                if (filterView != null)
                {
                    filterView.SetupAutomationIds("AssignedWorklistTab");
                }

                if (this.TabControl != null && this.TabControl.ContextMenu != null)
                {
                    this.TabControl.ContextMenu.DataContext = this.AssignedTabModel.Filter;
                }
            }
        }

        /// <summary>
        /// Same binding for the teaching files tab view, with the "TeachingFilesTab" automation
        /// prefix.
        /// </summary>
        private void OnNewTeachingFilesTabViewCreated(object obj)
        {
            FilterTabViewData filterTabView = obj as FilterTabViewData;
            if (filterTabView != null)
            {
                filterTabView.FilterTabView.DataContext = this.TeachFilesTabModel;

                filterTabView.FilterListView.DataContext = this.TeachFilesTabModel.Filter;

                var filterView = filterTabView.FilterListView as FilterListView;
                if (filterView != null)
                {
                    filterView.SetupAutomationIds("TeachingFilesTab");
                }

                if ((this.TabControl != null) && (this.TabControl.ContextMenu == null) && (this._savedContextMenu != null))
                {
                    this.TabControl.ContextMenu = this._savedContextMenu;
                }

                if (this.TabControl != null && this.TabControl.ContextMenu != null)
                {
                    this.TabControl.ContextMenu.DataContext = this.TeachFilesTabModel.Filter;
                }
            }
        }

        /// <summary>
        /// Same binding for the preliminary reports tab view, with the "PreliminaryResultsTab"
        /// automation prefix.
        /// </summary>
        private void OnNewPrelimaryReportsTabViewCreated(object obj)
        {
            FilterTabViewData filterTabView = obj as FilterTabViewData;
            if (filterTabView != null)
            {
                filterTabView.FilterTabView.DataContext = this.PreliminaryReportsTabModel;

                filterTabView.FilterListView.DataContext = this.PreliminaryReportsTabModel.Filter;

                var filterView = filterTabView.FilterListView as FilterListView;
                if (filterView != null)
                {
                    filterView.SetupAutomationIds("PreliminaryResultsTab");
                }

                if ((this.TabControl != null) && (this.TabControl.ContextMenu == null) && (this._savedContextMenu != null))
                {
                    this.TabControl.ContextMenu = this._savedContextMenu;
                }

                if (this.TabControl != null && this.TabControl.ContextMenu != null)
                {
                    this.TabControl.ContextMenu.DataContext = this.PreliminaryReportsTabModel.Filter;
                }
            }
        }

        /// <summary>
        /// Matches a new custom tab view to its view model by position: it depends on the view
        /// being created for the selected tab and on custom tabs forming one run that matches
        /// CustomQueryTabModels in order.
        /// </summary>
        private void OnNewCustomQueryTabViewCreated(object obj)
        {
            CustomQueryTabView customFilterTabView = obj as CustomQueryTabView;
            if (customFilterTabView != null)
            {
                int index = 0;
                for (; index < this.Tabs.Count; ++index)
                {
                    if (this.Tabs[index].TemplateName == "CustomQueryTemplate")
                    {
                        break;
                    }
                }

                // The offset of the selection from the first custom tab picks the model; with
                // custom tabs starting at index 3 and tab 5 selected, the view gets
                // CustomQueryTabModels[2].
                customFilterTabView.DataContext = this.CustomQueryTabModels[this._selectedTabIndex - index];

                // The context menu is taken off while a custom tab view is in use and kept in
                // _savedContextMenu so a fixed tab view can restore it.
                if (this.TabControl.ContextMenu != null)
                {
                    this._savedContextMenu = this.TabControl.ContextMenu;
                    this.TabControl.ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// The payload is unboxed to the int UniqueID of a worklist entry; in each custom tab that
        /// holds that entry, the entry is enabled and a new disabled blank entry is appended after
        /// it.
        /// </summary>
        private void OnAddCustomQueryFilter(object obj)
        {
            int customFilterID = (int)obj;
            foreach (FilterTabBase tab in this.Tabs)
            {
                CustomQueryTabViewModel customFilterTab = tab as CustomQueryTabViewModel;
                if (customFilterTab != null)
                {
                    bool fromExistingFilter = false;
                    if (customFilterTab.CurrentWorklist != null)
                    {
                        foreach (CustomQueryItem customQueryItem in customFilterTab.CurrentWorklist.FilterSet)
                        {
                            if (customFilterID == customQueryItem.UniqueID)
                            {
                                fromExistingFilter = true;
                                customQueryItem.Filter.Enabled = true;
                                customQueryItem.RaiseEnabledNotifications();
                                break;
                            }
                        }
                    }

                    if (fromExistingFilter)
                    {
                        var newCustomQueryItem = new CustomQueryItem
                        {
                            CanBeDeleted = true,
                            Filter = new CustomQueryFilterViewModel(true)
                            {
                                Enabled = false
                            },
                            AutomationPrefix = string.Format("{0}Filter{1}", customFilterTab.Header, customFilterTab.CurrentWorklist.FilterSet.Count)
                        };

                        customFilterTab.CurrentWorklist.FilterSet.Add(newCustomQueryItem);
                        customFilterTab.NotifyActiveFilterSetChanged();
                        customFilterTab.UpdateCustomFilterSize();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry with the given int UniqueID from each custom tab's current worklist
        /// and updates that tab's active filters and size; tabs without a match are unchanged.
        /// </summary>
        private void OnDeleteCustomQueryFilter(object obj)
        {
            int uniqueID = (int)obj;
            foreach (FilterTabBase tab in this.Tabs)
            {
                CustomQueryTabViewModel customFilterTab = tab as CustomQueryTabViewModel;
                if (customFilterTab != null && customFilterTab.CurrentWorklist != null)
                {
                    CustomQueryItem customQueryItem = customFilterTab.CurrentWorklist.FilterSet.FirstOrDefault(item => uniqueID == item.UniqueID);

                    if (customQueryItem != null)
                    {
                        customFilterTab.CurrentWorklist.FilterSet.Remove(customQueryItem);

                        customFilterTab.NotifyActiveFilterSetChanged();
                        customFilterTab.UpdateCustomFilterSize();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the query deferred by UnconditionalUpdateStudiesFromQuery once; any number of
        /// earlier requests collapse into this single query.
        /// </summary>
        private void OnAuthenticationComplete(object obj)
        {
            this._initialAuthenticationCompleted = true;
            if (this._triggerQueryOnAuthenticationComplete)
            {
                this._triggerQueryOnAuthenticationComplete = false;
                this.UnconditionalUpdateStudiesFromQuery(null);
            }
        }

        /// <summary>
        /// Skips the auto-load checks and queries the selected tab; before the first authentication
        /// it only sets the deferred flag, and when GatherQueryInformation returns null nothing is
        /// sent.
        /// </summary>
        public void UnconditionalUpdateStudiesFromQuery(object obj)
        {
            if (!this._initialAuthenticationCompleted)
            {
                this._triggerQueryOnAuthenticationComplete = true;
            }
            else
            {
                if (this._selectedTabViewModel != null)
                {
                    FilterQueryInfo filterQueryInfo = this._selectedTabViewModel.GatherQueryInformation();
                    if (filterQueryInfo != null)
                    {
                        // QueryingStudies is sent before QueryOperationType and MaxStudies are
                        // filled in, so at that moment listeners see the object as
                        // GatherQueryInformation returned it.
                        FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryingStudies, filterQueryInfo);
                        filterQueryInfo.QueryOperationType = FilterQueryInfo.QueryOperation.Refresh;
                        filterQueryInfo.MaxStudies = this._maxStudies;
                        // Clearing WaitingForSearchButton here broadcasts that no query is pending
                        // any longer.
                        this.WaitingForSearchButton = false;
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesListRefreshRequested, filterQueryInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry that goes through the auto-load rules, unlike
        /// UnconditionalUpdateStudiesFromQuery.
        /// </summary>
        public void UpdateStudiesFromQuery(object obj)
        {
            this.OnAutoQueryStudiesEvent(obj);
        }

        private void OnAutoQueryStudiesEvent(object obj)
        {                        
            // Automated runs, and any request before the browser has been shown, never query from
            // here.
            if (StudyBrowserViewWindow.IsAutomated || !_studyBrowserShown)
            {
                return;
            }

            // Queries when auto-load is on, when a tab other than search is selected, or on a beta
            // site that does not show auto search; with auto-load off, the search tab selected and
            // no beta exception, it only sets WaitingForSearchButton.
            if (this._autoLoadStudyResults || this._selectedTabViewModel != this.SearchTabModel || ((StudyBrowserViewWindow.IsBetaSite && !StudyBrowserViewWindow.ShowAutoSearchInBeta) ))
            {
                this.UnconditionalUpdateStudiesFromQuery(obj);
            }
            else
            {
                WaitingForSearchButton = true;
            }
        }

        /// <summary>
        /// Turning auto-load on queries at once only after the browser is shown and outside
        /// incoming message processing; turning it off sends no query.
        /// </summary>
        private void OnAutoLoadResultsChanged(object obj)
        {
            if (obj is bool)
            {
                this._autoLoadStudyResults = (bool)obj;
                if (this._autoLoadStudyResults && !StudyBrowserIncomingMediator.ProcessingIncomingMessage && _studyBrowserShown)
                {
                    this.UnconditionalUpdateStudiesFromQuery(null);
                }
            }
        }

        /// <summary>
        /// Applies tab visibilities first, since the setters insert and remove tabs and change
        /// indexes, then restores the saved tab, replays cached data source changes and runs an
        /// armed query.
        /// </summary>
        private void OnPreferencesLoaded(object obj)
        {
            if (obj is StudyBrowserViewPreferences)
            {
                StudyBrowserViewPreferences preferences = obj as StudyBrowserViewPreferences;

                this.AssignedWorklistTabVisibility = preferences.WorklistFilterTabVisible ? Visibility.Visible : Visibility.Collapsed;
                this.TeachingFilesTabVisibility = preferences.TeachingFilesFilterTabVisible ? Visibility.Visible : Visibility.Collapsed;
                this.PrelminaryResultsTabVisibility = preferences.PreliminaryResultsTabVisible ? Visibility.Visible : Visibility.Collapsed;

                if (this._savedSelectedTabIndex != -2)
                {
                    this._savedSelectedTabIndex = preferences.SelectedTab;
                    // An out-of-range saved index is still kept so OnFilterPreferencesLoaded can
                    // apply it after custom tabs are added; meanwhile the search tab becomes the
                    // selected view model without going through the setter.
                    if (this._savedSelectedTabIndex >= 0 && this._savedSelectedTabIndex < this.Tabs.Count)
                    {
                        this._selectedTabViewModel = this.Tabs[this._savedSelectedTabIndex];
                        this.SelectedTabIndex = this._savedSelectedTabIndex;
                    }
                    else
                    {
                        this._selectedTabViewModel = this.Tabs[0];
                    }
                }
                else
                {
                    this._savedSelectedTabIndex = -1;
                }

                // Replay must come after the selection is set, because the cached changes are
                // checked against the selected tab.
                this.ProccessCachedDataSourceChanges();
            }

            // This check runs even when the payload is not preferences, so an armed query fires on
            // any StudyBrowserPreferencesLoaded message.
            if (this._triggerQueryOnPreferencesLoaded)
            {
                this._triggerQueryOnPreferencesLoaded = false;
                this.OnAutoQueryStudiesEvent();
            }
        }

        /// <summary>
        /// Each known menu item string toggles its tab between Visible and Collapsed through the
        /// matching setter; any other string is ignored.
        /// </summary>
        private void OnTabVisibilityChanged(object obj)
        {
            if (obj is string)
            {
                string menuItemClicked = obj as string;

                switch (menuItemClicked)
                {
                    case "StudyBrowser_WorkList":
                        this.AssignedWorklistTabVisibility = this.AssignedWorklistTabVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible; 
                        break;
                    case "StudyBrowser_SearchTeachingFiles":
                        this.TeachingFilesTabVisibility = this.TeachingFilesTabVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible; 
                        break;
                    case "StudyBrowser_ViewPreliminaryResultsTab":
                        PrelminaryResultsTabVisibility = (PrelminaryResultsTabVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
                        break;
                }
            }
        }
    }
}
