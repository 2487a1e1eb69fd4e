/*
 * Holds the study browser's filter preferences in one lazily created instance: dictionaries keyed
 * by filter type for the search, teaching files, worklist and preliminary results tabs, plus
 * per-name collections for custom tabs and saved filters. The FilterInfo[] properties flatten
 * these into arrays and rebuild them on assignment, turning time-frame values between TimeSpanEnum
 * names and the resource strings kept in memory, and expanding values that begin with "~[" through
 * FromCustomString. FilterSets reads or replaces all collections at once. Handlers registered on
 * the outgoing mediator at construction keep the collections in step with the browser's messages.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Common.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Shared.Messaging;

namespace Meltavex.Applications.PacsViewer
{
    public partial class StudyBrowserViewFilterPreferences
    {

        #region Backing Variables for the properties

        /// <summary>
        /// Each tab dictionary maps a StudyFilterType to the FilterInfo for that filter; the array
        /// setters below merge into these objects, so they start empty rather than null.
        /// </summary>
        private FilterData _searchTabFilterData = new FilterData();
        private FilterData _teachingFilesTabFilterData = new FilterData();
        private FilterData _worklistTabFilterData = new FilterData();
        private FilterData _preliminaryReportTabFilterData = new FilterData();
        /// <summary>
        /// Custom tab name to one FilterData per filter slot; a slot's position in its list becomes
        /// FilterInfo.Index when CustomFiltersData flattens it.
        /// </summary>
        private Dictionary<string, List<FilterData>> _customTabsFilterData = new Dictionary<string, List<FilterData>>();
        /// <summary>
        /// Custom tab names in display order, with every "+" tab left out by OnCustomTabsUpdated.
        /// </summary>
        private List<string> _customTabOrder = new List<string>();
        /// <summary>
        /// Saved filter name to that filter's entries keyed by type; the name is written into each
        /// entry's Name when flattened.
        /// </summary>
        private Dictionary<string, FilterData> _savedFiltersData = new Dictionary<string, FilterData>();

        #endregion

        /// <summary>
        /// Created on first read of Instance and kept afterwards; because the constructor registers
        /// the message handlers, no browser message updates these preferences until Instance has
        /// been read once.
        /// </summary>
        private static StudyBrowserViewFilterPreferences _instance;
        public static StudyBrowserViewFilterPreferences Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StudyBrowserViewFilterPreferences();
                }
                return _instance;
            }
        }

        public const int CurrentSchema = 7;

        private StudyBrowserViewFilterPreferences()
        {
            RegisterforFilterChangesFromStudyBrowserView();
        }

        public int Schema { get; set; }

        /// <summary>
        /// Merges value into dictionary without clearing it: each entry whose type is not None
        /// replaces any entry of the same type, a later duplicate in value winning, and types
        /// absent from value keep their earlier entries.
        /// </summary>
        private void CopyToDictionary(FilterInfo[] value, FilterData dictionary)
        {
            foreach (FilterInfo filterInfo in value)
            {
                if (filterInfo.Type != StudyFilterType.None)
                {
                    dictionary[filterInfo.Type] = filterInfo;
                    // If timespan was stored as number from user preferences, convert index to string
                    if (filterInfo.Type == StudyFilterType.TimeFrames)
                    {
                        if (filterInfo.FilterValue == null)
                        {
                            filterInfo.FilterValue = TimeSpanMap.ToResourceFromEnum(TimeSpanEnum.Last24Hours);
                        }
                        else
                        {
                            TimeSpanEnum timeSpanEnum;
                            if (System.Enum.TryParse(filterInfo.FilterValue, out timeSpanEnum))
                                dictionary[StudyFilterType.TimeFrames].FilterValue = TimeSpanMap.ToResourceFromEnum(timeSpanEnum);
                        }
                    }
                    // Runs after the time-frame step, so a time-frame value that begins with "~[",
                    // which TryParse rejects, is still expanded here.
                    if (filterInfo.FilterValue != null)
                    {
                        if (filterInfo.FilterValue.StartsWith("~["))
                            // This is a serialized CustomFilterData string
                            filterInfo.FilterValue = filterInfo.FromCustomString(filterInfo.FilterValue);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the stored form of one tab: each entry is cloned so the in-memory dictionary
        /// keeps its resource strings, and a null dictionary gives an empty array.
        /// </summary>
        private FilterInfo[] ConvertFromDictionary(FilterData dictionary)
        {
            var returnList = new List<FilterInfo>();
            if (dictionary != null)
            {
                foreach (FilterInfo info in dictionary.Values)
                {
                    FilterInfo infoClone = info.Clone();

                    // Reverses the time-frame step of CopyToDictionary, turning the resource
                    // string back into its TimeSpanEnum name; a null or empty value passes through
                    // unchanged.
                    if (info.Type == StudyFilterType.TimeFrames &&
                        !string.IsNullOrEmpty(infoClone.FilterValue))
                    {
                        string timeSpan = TimeSpanMap.ToEnumFromResource(infoClone.FilterValue).ToString();
                        infoClone.FilterValue = timeSpan;
                    }
                    // Tested on the original entry; when it has custom filter data its serialized
                    // string replaces the value, even one just converted above.
                    if (info.GetCustomFilterData() != null)
                        infoClone.FilterValue = info.ToCustomString();

                    returnList.Add(infoClone);
                }
            }
            return returnList.ToArray();
        }

        /// <summary>
        /// The four tab properties share one pattern: each read returns a freshly converted array,
        /// and each assignment merges into that tab's existing dictionary instead of replacing it.
        /// </summary>
        public FilterInfo[] FilterData
        {
            get { return ConvertFromDictionary(_searchTabFilterData); }
            set { CopyToDictionary(value, _searchTabFilterData); }
        }

        public FilterInfo[] TeachingTabFilterData
        {
            get { return ConvertFromDictionary(_teachingFilesTabFilterData); }
            set { CopyToDictionary(value, _teachingFilesTabFilterData); }
        }

        public FilterInfo[] WorklistFilterData
        {
            get { return ConvertFromDictionary(_worklistTabFilterData); }
            set { CopyToDictionary(value, _worklistTabFilterData); }
        }

        public FilterInfo[] PreliminaryResultsData
        {
            get { return ConvertFromDictionary(_preliminaryReportTabFilterData); }
            set { CopyToDictionary(value, _preliminaryReportTabFilterData); }
        }

        public FilterInfo[] SavedFiltersData
        {
            // Flattens every saved filter into one array, first writing the saved filter's name
            // into Name on the stored entry and then cloning it, so the entries of one name come
            // out next to each other, the grouping the setter depends on.
            get
            {
                List<FilterInfo> filtersList = new List<FilterInfo>();

                foreach (var nameDictPair in _savedFiltersData)
                {
                    foreach (var pair in nameDictPair.Value)
                    {
                        pair.Value.Name = nameDictPair.Key;
                        FilterInfo filtersInfo = pair.Value.Clone();
                        // Unlike ConvertFromDictionary, only a value beginning with "~[" skips the
                        // resource-to-enum conversion here.
                        if (filtersInfo.Type == StudyFilterType.TimeFrames && !filtersInfo.FilterValue.StartsWith("~["))
                            filtersInfo.FilterValue = TimeSpanMap.ToEnumFromResource(filtersInfo.FilterValue).ToString();
                        if (filtersInfo.GetCustomFilterData() != null)
                            filtersInfo.FilterValue = filtersInfo.ToCustomString();
                        filtersList.Add(filtersInfo);
                    }
                }

                return filtersList.ToArray();
            }

            // Groups consecutive entries by Name: each change of name starts a new FilterData that
            // replaces any saved filter of that name. With names A, A, B, A, filter A ends with
            // only the last entry. Leading entries named "" are skipped because filterDict is
            // still null, and saved filters absent from value are kept.
            set
            {
                string previousName = "";
                FilterData filterDict = null;
                foreach (FilterInfo savedFilter in value)
                {
                    if (savedFilter.Name != previousName)
                    {
                        previousName = savedFilter.Name;
                        filterDict = _savedFiltersData[savedFilter.Name] = new FilterData();
                    }
                    if (savedFilter.Type != StudyFilterType.None && filterDict != null)
                    {
                        filterDict[savedFilter.Type] = savedFilter;
                        // Same time-frame defaulting and "~[" expansion as CopyToDictionary.
                        if (savedFilter.Type == StudyFilterType.TimeFrames)
                        {
                            if (savedFilter.FilterValue == null)
                            {
                                savedFilter.FilterValue = TimeSpanMap.ToResourceFromEnum(TimeSpanEnum.Last24Hours);
                            }
                            else
                            {
                                TimeSpanEnum timeSpanEnum;
                                if (System.Enum.TryParse(savedFilter.FilterValue, out timeSpanEnum))
                                    filterDict[StudyFilterType.TimeFrames].FilterValue = TimeSpanMap.ToResourceFromEnum(timeSpanEnum);
                            }
                        }
                        if (savedFilter.FilterValue != null)
                        {
                            if (savedFilter.FilterValue.StartsWith("~["))
                                // This is a serialized CustomFilterData string
                                savedFilter.FilterValue = savedFilter.FromCustomString(savedFilter.FilterValue);
                        }
                    }
                }
            }
        }

        public string SelectedSavedFilter { get; set; }

        public FilterInfo[] CustomFiltersData
        {
            // Flattens custom tabs into one array, stamping each clone with the tab name and its
            // slot's position; a tab "CT" whose slots hold two filters and one filter gives three
            // entries with Index 0, 0 and 1.
            get
            {
                List<FilterInfo> filtersList = new List<FilterInfo>();

                foreach (var nameFilterListPair in _customTabsFilterData)
                {
                    int index = 0;
                    foreach (FilterData filterDictionary in nameFilterListPair.Value)
                    {
                        foreach (var pair in filterDictionary)
                        {
                            FilterInfo filtersInfo = pair.Value.Clone();
                            filtersInfo.Index = index;
                            filtersInfo.Name = nameFilterListPair.Key;
                            if (filtersInfo.Type == StudyFilterType.TimeFrames && !filtersInfo.FilterValue.StartsWith("~["))
                                filtersInfo.FilterValue = TimeSpanMap.ToEnumFromResource(filtersInfo.FilterValue).ToString();
                            if (filtersInfo.GetCustomFilterData() != null)
                                filtersInfo.FilterValue = filtersInfo.ToCustomString();
                            filtersList.Add(filtersInfo);
                        }
                        index++;
                    }

                }

                return filtersList.ToArray();
            }

            // Rebuilds slots from runs: a new name replaces that tab's list and resets
            // previousIndex to -1, so its first entry always opens a slot, and each later change
            // of Index opens another. Index values only mark boundaries: indexes 0, 0, 3 for one
            // tab give slots at positions 0 and 1, and an index that reappears after a different
            // one opens a new slot rather than rejoining the earlier one.
            set
            {
                string previousName = "";
                int previousIndex = -1;
                List<FilterData> filterList = null;
                FilterData filterDict = null;
                foreach (FilterInfo customFilter in value)
                {
                    if (customFilter.Name != previousName)
                    {
                        previousName = customFilter.Name;
                        filterList = _customTabsFilterData[customFilter.Name] = new List<FilterData>();
                        previousIndex = -1; // Reset loop index to -1
                    }
                    if (customFilter.Index != previousIndex)
                    {
                        previousIndex = customFilter.Index;
                        filterDict = new FilterData();
                        if (filterList != null)
                            filterList.Add(filterDict);
                    }
                    // Entries of type None have already opened their tab and slot above, so a slot
                    // made only of None entries stays in the list as an empty FilterData.
                    if (customFilter.Type != StudyFilterType.None && filterDict != null)
                    {
                        filterDict[customFilter.Type] = customFilter;
                        if (customFilter.Type == StudyFilterType.TimeFrames)
                        {
                            if (customFilter.FilterValue == null)
                            {
                                customFilter.FilterValue = TimeSpanMap.ToResourceFromEnum(TimeSpanEnum.Last24Hours);
                            }
                            else
                            {
                                TimeSpanEnum timeSpanEnum;
                                if (System.Enum.TryParse(customFilter.FilterValue, out timeSpanEnum))
                                    filterDict[StudyFilterType.TimeFrames].FilterValue = TimeSpanMap.ToResourceFromEnum(timeSpanEnum);
                            }
                        }
                        if (customFilter.FilterValue != null)
                        {
                            if (customFilter.FilterValue.StartsWith("~["))
                                // This is a serialized CustomFilterData string
                                customFilter.FilterValue = customFilter.FromCustomString(customFilter.FilterValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns a copy, or an empty array when the list is null; the setter clears
        /// the current list and refills it in the given order.
        /// </summary>
        public string[] CustomTabOrder
        {
            get { return _customTabOrder != null ? _customTabOrder.ToArray() : new string[0] ; }
            set
            {
                _customTabOrder.Clear();
                foreach (string tabName in value)
                    _customTabOrder.Add(tabName);
            }
        }

        /// <summary>
        /// New wrapper around all the filter sets
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public FilterSets FilterSets
        {
            // Each read builds a new FilterSets from the current fields and SelectedSavedFilter.
            get
            {
                return new FilterSets()
                {
                    SearchFilterDictionary = _searchTabFilterData,
                    TeachingFilesFilterDictionary = _teachingFilesTabFilterData,
                    WorklistFilterDictionary = _worklistTabFilterData,
                    CustomFiltersDictionaryList = _customTabsFilterData,
                    PreliminaryReportFilterDictionaryList = _preliminaryReportTabFilterData,
                    AdvancedWorklistTabs = _customTabOrder,
                    SavedFiltersData = _savedFiltersData,
                    SelectedSavedFilter = SelectedSavedFilter
                };
            }
            // A null value leaves everything unchanged; otherwise all eight values are taken from
            // it together.
            set
            {
                var filterSetsValue = value;
                if (filterSetsValue != null)
                {
                    _searchTabFilterData = filterSetsValue.SearchFilterDictionary;
                    _teachingFilesTabFilterData = filterSetsValue.TeachingFilesFilterDictionary;
                    _worklistTabFilterData = filterSetsValue.WorklistFilterDictionary;
                    _customTabsFilterData = filterSetsValue.CustomFiltersDictionaryList;
                    _preliminaryReportTabFilterData = filterSetsValue.PreliminaryReportFilterDictionaryList;
                    _customTabOrder = filterSetsValue.AdvancedWorklistTabs;
                    _savedFiltersData = filterSetsValue.SavedFiltersData;
                    SelectedSavedFilter = filterSetsValue.SelectedSavedFilter;
                }
            }
        }

        public void RegisterforFilterChangesFromStudyBrowserView()
        {
            // Pairs each outgoing study browser message with the handler that mirrors it into
            // these preferences.
            var outgoingMessagesAndMethodsPairs = new List<KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>>()
            {
                //For syncing the Statuses/Visibilities of the filters
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.StudyBrowserView_FilterVisibility_Changed, OnFilterVisibilityChanged),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.StudyBrowserView_FilterValue_Changed, OnFilterValueChanged),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.NewAdvancedFilterCreated, OnNewAdvancedWorklistCreated),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.StudyBrowserView_CustomTabsUpdated, OnCustomTabsUpdated),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.FilterValuesUpdated, OnFilterValuesUpdated),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.StudyBrowserView_FilterWidth_Changed, OnFilterWidthChanged),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.StudyBrowserViewController_WorklistRemoved, OnWorklistRemoved),
                new KeyValuePair<StudyBrowserOutgoingMessages, System.Action<object>>(StudyBrowserOutgoingMessages.SavedFilterListChanged, OnSavedFilterListChanged)
            };

            // For each message, ClearType runs before Register, both keyed by this class's type.
            foreach (var outgoingMessageAndMethodPair in outgoingMessagesAndMethodsPairs)
            {
                StudyBrowserOutgoingMediator.Instance.ClearType(outgoingMessageAndMethodPair.Key, typeof(StudyBrowserViewFilterPreferences));
                StudyBrowserOutgoingMediator.Instance.Register(outgoingMessageAndMethodPair.Key, outgoingMessageAndMethodPair.Value, typeof(StudyBrowserViewFilterPreferences));
            }
        }

        /// <summary>
        /// A payload that is not a string, including null, sets the selection to null.
        /// </summary>
        private void OnSavedFilterListChanged(object obj)
        {
            SelectedSavedFilter = obj as string;
        }

        private void OnFilterValuesUpdated(object obj)
        {
            // Copies a clone of every entry in the reset message into the matching tab, adding
            // types the tab lacked and replacing those it had; custom tabs, other payload types
            // and null tab dictionaries are skipped.
            var resetMessage = obj as FilterResetMessage;
            if (resetMessage != null)
            {
                switch (resetMessage.TabType)
                {
                    case FilterTabType.CustomTab:
                        break;
                    case FilterTabType.SearchTab: // The search and Quick rollback tab is using the same filters
                        if (_searchTabFilterData != null)
                        {
                            foreach (var pair in resetMessage.Dictionary)
                            {
                                _searchTabFilterData[pair.Key] = pair.Value.Clone();
                            }
                        }
                        break;
                    case FilterTabType.AssignedWorklistTab:
                        if (_worklistTabFilterData != null)
                        {
                            foreach (var pair in resetMessage.Dictionary)
                            {
                                _worklistTabFilterData[pair.Key] = pair.Value.Clone();
                            }
                        }
                        break;
                    case FilterTabType.TeachingFilesTab:
                        if (_teachingFilesTabFilterData != null)
                        {
                            foreach (var pair in resetMessage.Dictionary)
                            {
                                _teachingFilesTabFilterData[pair.Key] = pair.Value.Clone();
                            }
                        }
                        break;
                    case FilterTabType.PreliminaryResultsTab:
                        if (_preliminaryReportTabFilterData != null)
                        {
                            foreach (var pair in resetMessage.Dictionary)
                            {
                                _preliminaryReportTabFilterData[pair.Key] = pair.Value.Clone();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets Visible only for filter types the tab already holds; unknown types, custom tabs and
        /// payloads of other types change nothing.
        /// </summary>
        private void OnFilterVisibilityChanged(object obj)
        {
            if (obj is FilterVisibilityData)
            {
                FilterVisibilityData filterVisibilityData = obj as FilterVisibilityData;

                switch (filterVisibilityData.TabType)
                {
                    case FilterTabType.CustomTab:
                        break;
                    case FilterTabType.SearchTab:
                        // The search and Quick rollback tab is using the same filters
                        if (_searchTabFilterData.ContainsKey(filterVisibilityData.FilterType))
                        {
                            _searchTabFilterData[filterVisibilityData.FilterType].Visible = filterVisibilityData.Visible;
                        }
                        break;
                    case FilterTabType.AssignedWorklistTab:
                        if (_worklistTabFilterData.ContainsKey(filterVisibilityData.FilterType))
                        {
                            _worklistTabFilterData[filterVisibilityData.FilterType].Visible = filterVisibilityData.Visible;
                        }
                        break;
                    case FilterTabType.TeachingFilesTab:
                        if (_teachingFilesTabFilterData.ContainsKey(filterVisibilityData.FilterType))
                        {
                            _teachingFilesTabFilterData[filterVisibilityData.FilterType].Visible = filterVisibilityData.Visible;
                        }
                        break;
                    case FilterTabType.PreliminaryResultsTab:
                        if (_preliminaryReportTabFilterData.ContainsKey(filterVisibilityData.FilterType))
                        {
                            _preliminaryReportTabFilterData[filterVisibilityData.FilterType].Visible = filterVisibilityData.Visible;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// As with visibility, only existing entries of the tab take the new value, and the custom
        /// tab is ignored.
        /// </summary>
        private void OnFilterValueChanged(object obj)
        {
            FilterChangedData filterChangedData = obj as FilterChangedData;
            if (filterChangedData == null || filterChangedData.FilterData == null)
                return;

            FilterData filterData = null;
            // Tab types with no case here leave filterData null, so the check below turns the
            // message into a no-op for them.
            switch (filterChangedData.TabType)
            {
                case FilterTabType.SearchTab:
                    filterData = _searchTabFilterData;
                    break;
                case FilterTabType.AssignedWorklistTab:
                    filterData = _worklistTabFilterData;
                    break;
                case FilterTabType.TeachingFilesTab:
                    filterData = _teachingFilesTabFilterData;
                    break;
                case FilterTabType.PreliminaryResultsTab:
                    filterData = _preliminaryReportTabFilterData;
                    break;
            }

            if (filterData != null && filterData.ContainsKey(filterChangedData.FilterData.Type))
            {
                // Only FilterValue is copied across; the stored entry keeps its own visibility and
                // width.
                filterData[filterChangedData.FilterData.Type].FilterValue = filterChangedData.FilterData.FilterValue;
            }
        }

        /// <summary>
        /// Same rule as visibility: only filter types already present in a non-custom tab take the
        /// new Width.
        /// </summary>
        private void OnFilterWidthChanged(object obj)
        {
            if (obj is FilterWidthChangeData)
            {
                FilterWidthChangeData filterWidthChangeData = obj as FilterWidthChangeData;
                switch (filterWidthChangeData.TabType)
                {
                    case FilterTabType.CustomTab:
                        break;
                    case FilterTabType.SearchTab:
                        // The search and Quick rollback tab is using the same filters
                        if (_searchTabFilterData.ContainsKey(filterWidthChangeData.FilterType))
                        {
                            _searchTabFilterData[filterWidthChangeData.FilterType].Width = filterWidthChangeData.Width;
                        }
                        break;
                    case FilterTabType.AssignedWorklistTab:
                        if (_worklistTabFilterData.ContainsKey(filterWidthChangeData.FilterType))
                        {
                            _worklistTabFilterData[filterWidthChangeData.FilterType].Width = filterWidthChangeData.Width;
                        }
                        break;
                    case FilterTabType.TeachingFilesTab:
                        if (_teachingFilesTabFilterData.ContainsKey(filterWidthChangeData.FilterType))
                        {
                            _teachingFilesTabFilterData[filterWidthChangeData.FilterType].Width = filterWidthChangeData.Width;
                        }
                        break;
                    case FilterTabType.PreliminaryResultsTab:
                        if (_preliminaryReportTabFilterData.ContainsKey(filterWidthChangeData.FilterType))
                        {
                            _preliminaryReportTabFilterData[filterWidthChangeData.FilterType].Width = filterWidthChangeData.Width;
                        }
                        break;
                }

            }
        }
        /// <summary>
        /// Drops a removed custom tab's filters by its name; the saved tab order changes only
        /// through OnCustomTabsUpdated.
        /// </summary>
        private void OnWorklistRemoved(object obj)
        {
            var worklist = obj as AdvancedWorklist;
            if (worklist != null)
            {
                if (_customTabsFilterData.ContainsKey(worklist.WorklistName))
                    _customTabsFilterData.Remove(worklist.WorklistName);
            }
        }

        /// <summary>
        /// Used to update the list of filters for a custom tab. The filter states are not updated only which filters are in the list of filters
        /// </summary>
        private void OnNewAdvancedWorklistCreated(object obj)
        {
            var filterWorklistUpdate = obj as FilterWorklistUpdate;
            if (filterWorklistUpdate != null)
            {
                var worklistInfo = filterWorklistUpdate.Worklist;

                var oldWorklistName = filterWorklistUpdate.OldName;
                
                if (worklistInfo != null)
                {
                    // On a rename the old name's entry is removed; the new name's list is then
                    // always replaced, built from enabled filters only, in FilterSet order, each
                    // cast to FilterListViewModel to produce its dictionary. Slot positions
                    // therefore count enabled filters only.
                    if (worklistInfo.WorklistName != oldWorklistName 
                        && _customTabsFilterData.ContainsKey(oldWorklistName))
                        _customTabsFilterData.Remove(oldWorklistName);
  
                    (_customTabsFilterData[worklistInfo.WorklistName] = new List<FilterData>()).AddRange(
                        worklistInfo.FilterSet
                            .Where(customQueryItem => customQueryItem.Filter.Enabled)
                            .Select(customQueryItem => ((FilterListViewModel)customQueryItem.Filter).UpdateDictionaryFromFilters())
                        );
                }
            }
        }

        /// <summary>
        /// Replaces the saved tab order with the given names in their order, dropping every "+"
        /// entry; a payload that is not a List&lt;string&gt; changes nothing.
        /// </summary>
        private void OnCustomTabsUpdated(object obj)
        {
            if (obj is List<string>)
            {
                List<string> tabs = obj as List<string>;

                if(_customTabOrder == null) //should not happen. but protective if for safety
                    _customTabOrder = new List<string>(); 

                _customTabOrder.Clear();
                foreach (string worklist in tabs)
                {
                    if (worklist != "+") // Don't need to save the plus tab, add it at the end if needed
                        _customTabOrder.Add(worklist);
                }
            }
        }
    }
}
