/*
 * Holds the study browser's filter-control preferences and converts them into the FilterSets
 * message data the study browser uses. The preferences cover per-tab widths, visibility flags and
 * filter values, per-data-source filters, saved filters and filter-set tab choices.
 * ToStudyBrowserFilterInfo drives the conversion: it builds one FilterData per tab, custom set or
 * saved filter through GetFilterVisibility, GetFilterWidths and GetFilterValues. The first two
 * share one fixed mapping from array index to StudyFilterType. Per-data-source preferences live in
 * a private dictionary keyed by data source name, reached through the DataSourceFilters property
 * and the Get, Set and Remove methods. The conversion writes only to newly created objects, so it
 * can run repeatedly on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Common;
using FilterSets = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.FilterSets;


namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    public class FilterControlPreferences : PreferencesBase
    {
        /// <summary>
        /// Number of filter controls in the positional arrays. It sizes controlWidth,
        /// controlVisible and both arrays in each DataSourceFilter, and matches indices 0 to 33
        /// handled by GetFilterWidths and GetFilterVisibility. Raising it without extending those
        /// two methods leaves the extra entries unmapped.
        /// </summary>
        private static int _controlCount = 34;

        // The filter controls
        private Dictionary<string, DataSourceFilter> _datasourceFilters = new Dictionary<string, DataSourceFilter>();
        public int SavedFiltersWidth = 120;
        public int DataSourceWidth = 120;

        /// <summary>
        /// Search-tab widths and visibility, one entry per control index.
        /// ToSearchTabFilterDictionary reads these class-level arrays rather than any arrays inside
        /// AllFilterValues.
        /// </summary>
        public int[] controlWidth = new int[_controlCount];
        public Boolean[] controlVisible = new Boolean[_controlCount];
        public FilterPreferences AllFilterValues = new FilterPreferences();
        public FilterPreferences WorklistFilterValues = new FilterPreferences();
        /// <summary>
        /// Starts from FilterPreferences.DefaultTeachingFilePreferences() instead of a new
        /// instance. Its VisibleFilterControls and FilterControlWidths drive the teaching-files
        /// tab.
        /// </summary>
        public FilterPreferences TeachingFileFilterValues = FilterPreferences.DefaultTeachingFilePreferences();

        // Saved filters
        public string[] SavedFilters_Names = new string[0];
        /// <summary>
        /// Parallel to SavedFilters_Names: entry i of this array and entry i of SavedFilters_Values
        /// belong to name i. ToSavedFiltersDictionary expects both to be at least as long as the
        /// names array.
        /// </summary>
        public bool[][] SavedFilters_VisibleFilters = new bool[0][];
        public FilterPreferences[] SavedFilters_Values = new FilterPreferences[0];
        public string SelectedSavedFilterItem;
        
        // Advanced filter set tabs
        public FilterSetPreferences[] FilterSetPreferencesList = new FilterSetPreferences[0];
        public string[] SelectedFilterSets = new string[0];

        public string ActiveFilterSet;

        /// <summary>
        /// Every control starts hidden at width 120. With all flags false,
        /// ToSearchTabFilterDictionary reports ResetSearchFilter as true until at least one entry
        /// of controlVisible is set.
        /// </summary>
        public FilterControlPreferences()
        {
            // Assign some decent starting values
            for(int i = 0; i < _controlCount; i++)
            {
                controlVisible[i] = false;
                controlWidth[i] = 120;
            }
        }

        /// <summary>
        /// Public get/set accessor for the _datasourceFilters dictionary. When the value is set, the dictionary is emptied and the specified DataSourceFilters are copied into it.
        /// </summary>
        public DataSourceFilter[] DataSourceFilters
        {
            // Returns a new array holding the stored DataSourceFilter objects themselves, in the
            // dictionary's enumeration order. Replacing slots in the returned array does not touch
            // the dictionary, but changing a returned object does.
            get
            {
                DataSourceFilter[] dsFilters = new DataSourceFilter[this._datasourceFilters.Count];
                this._datasourceFilters.Values.CopyTo(dsFilters, 0);
                return dsFilters;
            }

            // Clears first, then adds each filter keyed by its DataSourceName. A repeated name
            // makes Dictionary.Add throw ArgumentException partway through, leaving only the
            // filters added before it. A null element throws when its name is read.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                this._datasourceFilters.Clear();
                foreach (DataSourceFilter filter in value)
                {
                    this._datasourceFilters.Add(filter.DataSourceName, filter);
                }
            }
        }

        /// <summary>
        /// Public accessor that returns the filter visibility list for a specified data source.
        /// </summary>
        /// <param name="datasourceName"></param>
        /// <returns></returns>
        public bool[] GetDataSourceVisibleFilters(string datasourceName)
        {
            // Returns the stored array itself, not a copy, so a caller that changes it alters the
            // stored preferences. Null means no entry exists for that name, and a null name makes
            // ContainsKey throw.
            if (this._datasourceFilters.ContainsKey(datasourceName))
                return this._datasourceFilters[datasourceName].VisibleFiltersList;
            else
                return null;
        }

        /// <summary>
        /// Same lookup as GetDataSourceVisibleFilters, returning the data source's
        /// FilterPreferences, or null when the name has no entry.
        /// </summary>
        public FilterPreferences GetDataSourceFilter(string datasourceName)
        {
            if (this._datasourceFilters.ContainsKey(datasourceName))
                return this._datasourceFilters[datasourceName].FilterPreferences;
            else
                return null;
        }

        /// <summary>
        /// Removing a name that has no entry does nothing.
        /// </summary>
        internal void RemoveDataSourceFilter(string datasourceName)
        {
            if (this._datasourceFilters.ContainsKey(datasourceName))
                this._datasourceFilters.Remove(datasourceName);
        }

        /// <summary>
        /// Public mutator that sets a value for FilterPreferences for a specified data source.
        /// </summary>
        /// <param name="datasourceName">Identifies which data source this filter is associated with.</param>
        /// <param name="filters">The new filter settings for data source.</param>
        /// <param name="visibleControls">The new visibility settings for this data source's filter controls.</param>
        public void SetDataSourceFilter(string datasourceName, FilterPreferences filters, bool[] visibleControls, int[] controlWidths)
        {
            // An existing entry is updated in place, so objects already returned by
            // DataSourceFilters see the new values. FilterPreferences is assigned first and throws
            // on null, in which case the visibility and width arrays stay unchanged.
            if (this._datasourceFilters.ContainsKey(datasourceName))
            {
                this._datasourceFilters[datasourceName].FilterPreferences = filters;
                this._datasourceFilters[datasourceName].VisibleFiltersList = visibleControls;
                this._datasourceFilters[datasourceName].ControlWidths = controlWidths;
            }
            else
            {
                // A new entry keeps the passed arrays without copying them or checking their
                // length. A null name or null filters throws from the DataSourceFilter setters
                // before anything is added to the dictionary.
                DataSourceFilter filter = new DataSourceFilter()
                {
                    DataSourceName = datasourceName,
                    FilterPreferences = filters,
                    VisibleFiltersList = visibleControls,
                    ControlWidths = controlWidths
                };
                this._datasourceFilters.Add(filter.DataSourceName, filter);
            }
        }



        /// <summary>
        /// Builds a fresh FilterSets from the current preferences, with each To... helper filling
        /// its own part of the same object. Neither argument may be null, because the helpers read
        /// Count and Length on them. The preliminary-report tab always gets an empty FilterData
        /// with its reset flag set, whatever the preferences hold.
        /// </summary>
        public FilterSets ToStudyBrowserFilterInfo(List<FilterSet> filterSets, string[] selectedFilterSets)
        {
            FilterSets customfilterSets = new FilterSets();
            customfilterSets.SettingsWereMigrated = true;

            // The three built-in tabs each get their own FilterData instance, so per-tab overrides
            // such as the worklist's AssignedTo entries do not leak into the other tabs.
            ToSearchTabFilterDictionary(customfilterSets);
            ToTeachingFilesTabFilterDictionary(customfilterSets);
            ToWorklistTabFilterDictionary(customfilterSets);
            ToCustomTabsFilterDictionaries(customfilterSets, filterSets);            
            ToCustomTabOrder(customfilterSets, selectedFilterSets);
            ToSavedFiltersDictionary(customfilterSets);    
            customfilterSets.PreliminaryReportFilterDictionaryList = new FilterData();
            customfilterSets.ResetPreliminaryResultsFilter = true;

            return customfilterSets;
        }

        //A reset is needed in two cases: if there was no previous visibility signature, or if all of the
        //filters are hidden from the visibility signature. The latter case corresponds to ensuring that, if
        //all of the filters have been hidden, we allow one of the filters to show, so that things don't look
        //weird in the UI.
        private bool CheckForResetNeededOnVisibility(bool[] visible)
        {
            // Any returns false for an empty array, so an empty visibility array also asks for a
            // reset. Example: {false, false} gives true and {false, true} gives false. A null
            // array makes Any throw ArgumentNullException.
            return !visible.Any(b => b);
        }

        /// <summary>
        /// Search tab: visibility and widths come from the class-level controlVisible and
        /// controlWidth arrays, while the filter values come from AllFilterValues.
        /// </summary>
        private void ToSearchTabFilterDictionary(FilterSets customfilterSets)
        {            
            FilterData filterData = new FilterData();

            GetFilterVisibility(filterData, this.controlVisible);
            customfilterSets.ResetSearchFilter = CheckForResetNeededOnVisibility(this.controlVisible);

            GetFilterWidths(filterData, this.controlWidth);

            GetFilterValues(filterData, this.AllFilterValues);
            customfilterSets.SearchFilterDictionary = filterData;
        }

        /// <summary>
        /// Teaching-files tab: visibility, widths and values all come from
        /// TeachingFileFilterValues.
        /// </summary>
        private void ToTeachingFilesTabFilterDictionary(FilterSets customfilterSets)
        {
            FilterData filterData = new FilterData();

            GetFilterVisibility(filterData, this.TeachingFileFilterValues.VisibleFilterControls);
            customfilterSets.ResetTeachingFilesFilter = CheckForResetNeededOnVisibility(this.TeachingFileFilterValues.VisibleFilterControls);

            GetFilterWidths(filterData, this.TeachingFileFilterValues.FilterControlWidths);

            GetFilterValues(filterData, this.TeachingFileFilterValues);
            customfilterSets.TeachingFilesFilterDictionary = filterData;
        }

        private void ToWorklistTabFilterDictionary(FilterSets customfilterSets)
        {
            FilterData filterData = new FilterData();

            GetFilterVisibility(filterData, this.WorklistFilterValues.VisibleFilterControls);
            // Forces AssignedTo visible after the positional mapping, overriding whatever index 25
            // held. The reset check below still reads the raw preference array, so a worklist
            // whose stored flags are all false is reset even though AssignedTo shows.
            filterData[StudyFilterType.AssignedTo].Visible = true;
            customfilterSets.ResetWorklistFilter = CheckForResetNeededOnVisibility(this.WorklistFilterValues.VisibleFilterControls);

            GetFilterWidths(filterData, this.WorklistFilterValues.FilterControlWidths);

            GetFilterValues(filterData, this.WorklistFilterValues);
            // Must come after GetFilterValues, which writes AssignedToDisplay into the same entry.
            // This line replaces that value, so the worklist always filters on
            // CommonStrings.AssignedToMeValue.
            filterData[StudyFilterType.AssignedTo].FilterValue = CommonStrings.AssignedToMeValue;
            customfilterSets.WorklistFilterDictionary = filterData;
        }

        /// <summary>
        /// Builds one list of FilterData per filter set, keyed by set name, with one FilterData per
        /// SingleFilterPreferences in order. Widths are not mapped here, so every width, including
        /// DataSources, keeps the FilterData default. An empty dictionary is still assigned when
        /// there are no sets.
        /// </summary>
        private void ToCustomTabsFilterDictionaries(FilterSets customfilterSets, List<FilterSet> filterSets)
        {
            Dictionary<string, List<FilterData>> customFiltersDictionary = 
                new Dictionary<string, List<FilterData>>();

            //a null check isn't sufficient because the first FilterSet is set to
            //a new value (then set to null) in PACSConfiguration.LoadOptionsFromRegistry
            if ((filterSets.Count > 0) && (filterSets[0] != null))
            {
                foreach (FilterSet fs in filterSets)
                {
                    // Uses indexer assignment rather than Add, so two sets with the same name do
                    // not throw. The later set replaces the earlier list.
                    List<FilterData> filterList = 
                        customFiltersDictionary[fs.Name] = new List<FilterData>();
                
                    foreach (SingleFilterPreferences preferences in fs.Preferences.FilterSetsPrefs)
                    {
                        FilterData filterData = new FilterData();
                    
                        GetFilterVisibility(filterData, preferences.VisibleFiltersList);
                        GetFilterValues(filterData, preferences.FilterPreferences);
                        filterList.Add(filterData);
                    }
                }
            }

            customfilterSets.CustomFiltersDictionaryList = customFiltersDictionary;            
        }

        private void ToSavedFiltersDictionary(FilterSets customfilterSets)
        {
            //Process the saved filters
            var savedFilters = new Dictionary<string, FilterData>();
            // The loop count comes from SavedFilters_Names only, so a shorter
            // SavedFilters_VisibleFilters or SavedFilters_Values throws IndexOutOfRangeException.
            // Saved filters get no width mapping.
            for (int index = 0, count = SavedFilters_Names.Length; index < count; index++)
            {
                var data = new FilterData();
                GetFilterVisibility(data, SavedFilters_VisibleFilters[index]); 
                GetFilterValues(data, SavedFilters_Values[index]);
                
                var key = SavedFilters_Names[index];
                // Indexer assignment means a repeated name keeps the data from its last
                // occurrence.
                savedFilters[key] = data;
            }
            customfilterSets.SavedFiltersData = savedFilters;
        }

        /// <summary>
        /// Copies the selected tab names, in order, into a new AdvancedWorklistTabs list. When the
        /// array is empty or its first entry is null, AdvancedWorklistTabs keeps whatever a new
        /// FilterSets holds. Null entries after the first are copied as they are.
        /// </summary>
        private void ToCustomTabOrder(FilterSets customfilterSets, string[] selectedFilterSets)
        {
            //List of selected sets
            if (selectedFilterSets.Length != 0 && selectedFilterSets[0] != null)
            {
                customfilterSets.AdvancedWorklistTabs = new List<string>();
                if (customfilterSets.AdvancedWorklistTabs != null) foreach (string t in selectedFilterSets)
                {
                    customfilterSets.AdvancedWorklistTabs.Add(t);
                }
            }
        }

        /// <summary>
        /// Writes every filter value from filterValues into filterData. Multi-select arrays are
        /// joined by JoinSelectedItems into a pipe-separated string, and single values are copied
        /// as they are, including null. Every caller passes a new FilterData, so entries not
        /// written here keep their defaults. A null filterValues throws on the first property read.
        /// </summary>
        private void GetFilterValues(FilterData filterData, FilterPreferences filterValues)
        {
            //this has to be broken across two lines because the box UI component
            //will not work with an entire comma-separated string
            if (filterValues.SelectedDataSources != null)
            {
                // Example: data sources {"A", "B"} give "A|B".
                filterData[StudyFilterType.DataSources].FilterValue = string.Join("|", filterValues.SelectedDataSources);
            }
            // Runs after the join so that an empty list, which Join turns into an empty string,
            // falls back to CommonStrings.All. A null list whose entry is still empty falls back
            // the same way.
            if (string.IsNullOrEmpty(filterData[StudyFilterType.DataSources].FilterValue))
            {
                filterData[StudyFilterType.DataSources].FilterValue = CommonStrings.All;
            }

            filterData[StudyFilterType.TimeFrames].FilterValue = filterValues.TimeFrame;

            string modalityFilterValues = JoinSelectedItems(filterValues.ModlityContextSet);
            filterData[StudyFilterType.Modalities].FilterValue = modalityFilterValues;
            filterData[StudyFilterType.Radiologist].FilterValue = filterValues.RadiologistLastNameOrUserName;
            filterData[StudyFilterType.ReferringPhysician].FilterValue = filterValues.PhysicianLastNameOrUserName;
            string studyStatusFilterValues = JoinSelectedItems(filterValues.StatusContext);
            filterData[StudyFilterType.Statuses].FilterValue = studyStatusFilterValues;

            string patientGroupFilter = JoinSelectedItems(filterValues.PatientGroupContext);
            filterData[StudyFilterType.PatientGroup].FilterValue = patientGroupFilter;

            filterData[StudyFilterType.Institution].FilterValue = filterValues.Institution;
            filterData[StudyFilterType.StudyID].FilterValue = filterValues.StudyID;
            filterData[StudyFilterType.PatientId].FilterValue = filterValues.PatientID;
            filterData[StudyFilterType.LastName].FilterValue = filterValues.LastName;
            filterData[StudyFilterType.FirstName].FilterValue = filterValues.FirstName;
            filterData[StudyFilterType.AnatomicalArea].FilterValue = filterValues.AnatomicalArea;
            filterData[StudyFilterType.AccessionNumber].FilterValue = filterValues.AccessionNum;
            filterData[StudyFilterType.HasKeyImages].FilterValue = filterValues.HasKeyImages;
            filterData[StudyFilterType.IsTeachingFile].FilterValue = filterValues.IsTeachingFile;
            filterData[StudyFilterType.Custom1].FilterValue = filterValues.Custom1;
            filterData[StudyFilterType.Custom2].FilterValue = filterValues.Custom2;
            filterData[StudyFilterType.Custom3].FilterValue = filterValues.Custom3;
            filterData[StudyFilterType.HasReport].FilterValue = filterValues.HasReport;
            filterData[StudyFilterType.HasNotes].FilterValue = filterValues.HasNotes;
            string procStatusFilter = JoinSelectedItems(filterValues.ProcedureStatusContext);
            filterData[StudyFilterType.ProcedureStatus].FilterValue = procStatusFilter;

            string priorityFilterValues = JoinSelectedItems(filterValues.PriorityContext);
            filterData[StudyFilterType.Priority].FilterValue = priorityFilterValues;

            string facilityFilterValues = JoinSelectedItems(filterValues.FacilityContext);
            filterData[StudyFilterType.Facilities].FilterValue = facilityFilterValues;

            filterData[StudyFilterType.BirthDate].FilterValue = filterValues.BirthDate;
            filterData[StudyFilterType.CurrentUser].FilterValue = filterValues.CurrentUserName;
            // ToWorklistTabFilterDictionary later overwrites this value for the worklist tab.
            filterData[StudyFilterType.AssignedTo].FilterValue = filterValues.AssignedToDisplay;
            string physiciansFilterValues = JoinSelectedItems(filterValues.PhysiciansContext);
            filterData[StudyFilterType.Physician].FilterValue = physiciansFilterValues;

            filterData[StudyFilterType.PathologicEntity].FilterValue = filterValues.Pathology;
            string organSystemFilterValues = JoinSelectedItems(filterValues.OrganSystemContext);
            filterData[StudyFilterType.OrganSystem].FilterValue = organSystemFilterValues;

            string anatomicLocationFilterValues = JoinSelectedItems(filterValues.AnatomicLocationContext);
            filterData[StudyFilterType.AnatomicLocation].FilterValue = anatomicLocationFilterValues;

            string pathologicCategoryFilterValues = JoinSelectedItems(filterValues.PathologicCategoryContext);
            filterData[StudyFilterType.PathologicCategory].FilterValue = pathologicCategoryFilterValues;

            string difficultyFilterValues = JoinSelectedItems(filterValues.DifficultyContext);
            filterData[StudyFilterType.Difficulty].FilterValue = difficultyFilterValues;

            string qualityFilterValues = JoinSelectedItems(filterValues.QualityContext);
            filterData[StudyFilterType.Quality].FilterValue = qualityFilterValues;
            filterData[StudyFilterType.IsStudyOfInterest].FilterValue = filterValues.IsStudyOfInterest;
        }

        /// <summary>
        /// Maps widths by position: index i sets the width of the control at position i of the
        /// fixed order shared with GetFilterVisibility. A shorter array leaves the remaining
        /// controls at the FilterData default, and entries past index 33 are ignored. Example: a
        /// 3-entry array sets TimeFrames, Modalities and Radiologist only. A null array throws on
        /// Length.
        /// </summary>
        private void GetFilterWidths(FilterData filterData, int[] widths)
        {
            // DataSources is not part of the positional order, and its width is always 130
            // whatever the array holds.
            filterData[StudyFilterType.DataSources].Width = 130; //DataSource?width=130
            
            if(widths.Length != 0)
                filterData[StudyFilterType.TimeFrames].Width = widths[0];

            if (widths.Length > 1)
                filterData[StudyFilterType.Modalities].Width = widths[1];

            if (widths.Length > 2)
                filterData[StudyFilterType.Radiologist].Width = widths[2];

            if (widths.Length > 3)
                filterData[StudyFilterType.ReferringPhysician].Width = widths[3];

            if (widths.Length > 4)
                filterData[StudyFilterType.Statuses].Width = widths[4];

            // Index 5 is CurrentUser, not the next filter in GetFilterValues' order. The
            // positional order here must stay identical to the one in GetFilterVisibility.
            if (widths.Length > 5)
                filterData[StudyFilterType.CurrentUser].Width = widths[5];

            if (widths.Length > 6)
                filterData[StudyFilterType.PatientGroup].Width = widths[6];

            if (widths.Length > 7)
                filterData[StudyFilterType.Institution].Width = widths[7];

            if (widths.Length > 8)
                filterData[StudyFilterType.StudyID].Width = widths[8];

            if (widths.Length > 9)
                filterData[StudyFilterType.PatientId].Width = widths[9];

            if (widths.Length > 10)
                filterData[StudyFilterType.LastName].Width = widths[10];

            if (widths.Length > 11)
                filterData[StudyFilterType.FirstName].Width = widths[11];

            if (widths.Length > 12)
                filterData[StudyFilterType.AnatomicalArea].Width = widths[12];

            if (widths.Length > 13)
                filterData[StudyFilterType.AccessionNumber].Width = widths[13];

            if (widths.Length > 14)
                filterData[StudyFilterType.HasKeyImages].Width = widths[14];

            if (widths.Length > 15)
                filterData[StudyFilterType.IsTeachingFile].Width = widths[15];

            if (widths.Length > 16)
                filterData[StudyFilterType.Custom1].Width = widths[16];

            if (widths.Length > 17)
                filterData[StudyFilterType.Custom2].Width = widths[17];

            if (widths.Length > 18)
                filterData[StudyFilterType.Custom3].Width = widths[18];

            if (widths.Length > 19)
                filterData[StudyFilterType.HasReport].Width = widths[19];

            if (widths.Length > 20)
                filterData[StudyFilterType.HasNotes].Width = widths[20];

            if (widths.Length > 21)
                filterData[StudyFilterType.ProcedureStatus].Width = widths[21];

            if (widths.Length > 22)
                filterData[StudyFilterType.Priority].Width = widths[22];

            if (widths.Length > 23)
                filterData[StudyFilterType.Facilities].Width = widths[23];

            if (widths.Length > 24)
                filterData[StudyFilterType.BirthDate].Width = widths[24];

            if (widths.Length > 25)
                filterData[StudyFilterType.AssignedTo].Width = widths[25];

            if (widths.Length > 26)
                filterData[StudyFilterType.Physician].Width = widths[26];

            if (widths.Length > 27)
                filterData[StudyFilterType.PathologicEntity].Width = widths[27];

            if (widths.Length > 28)
                filterData[StudyFilterType.OrganSystem].Width = widths[28];

            if (widths.Length > 29)
                filterData[StudyFilterType.AnatomicLocation].Width = widths[29];

            if (widths.Length > 30)
                filterData[StudyFilterType.PathologicCategory].Width = widths[30];

            if (widths.Length > 31)
                filterData[StudyFilterType.Difficulty].Width = widths[31];

            if (widths.Length > 32)
                filterData[StudyFilterType.Quality].Width = widths[32];

            if (widths.Length > 33)
                filterData[StudyFilterType.IsStudyOfInterest].Width = widths[33];
        }

        /// <summary>
        /// Applies the same positional mapping as GetFilterWidths to the Visible flag. Shorter
        /// arrays leave trailing controls at the FilterData default, and entries past index 33 are
        /// ignored.
        /// </summary>
        private void GetFilterVisibility(FilterData filterData, Boolean[] visible)
        {
            // DataSources has no index in the array and is always shown.
            filterData[StudyFilterType.DataSources].Visible = true; //Data source is visible
            
            // Pattern: filterdata[studyfiltertype.control] = visible[control index in preferences file]
            if(visible.Length != 0)
                filterData[StudyFilterType.TimeFrames].Visible = visible[0];

            if (visible.Length > 1)
                filterData[StudyFilterType.Modalities].Visible = visible[1];

            if (visible.Length > 2)
                filterData[StudyFilterType.Radiologist].Visible = visible[2];

            if (visible.Length > 3)
                filterData[StudyFilterType.ReferringPhysician].Visible = visible[3];

            if (visible.Length > 4)
                filterData[StudyFilterType.Statuses].Visible = visible[4];

            if (visible.Length > 5)
                filterData[StudyFilterType.CurrentUser].Visible = visible[5];

            if (visible.Length > 6)
                filterData[StudyFilterType.PatientGroup].Visible = visible[6];

            if (visible.Length > 7)
                filterData[StudyFilterType.Institution].Visible = visible[7];

            if (visible.Length > 8)
                filterData[StudyFilterType.StudyID].Visible = visible[8];

            if (visible.Length > 9)
                filterData[StudyFilterType.PatientId].Visible = visible[9];

            if (visible.Length > 10)
                filterData[StudyFilterType.LastName].Visible = visible[10];

            if (visible.Length > 11)
                filterData[StudyFilterType.FirstName].Visible = visible[11];

            if (visible.Length > 12)
                filterData[StudyFilterType.AnatomicalArea].Visible = visible[12];

            if (visible.Length > 13)
                filterData[StudyFilterType.AccessionNumber].Visible = visible[13];

            if (visible.Length > 14)
                filterData[StudyFilterType.HasKeyImages].Visible = visible[14];

            if (visible.Length > 15)
                filterData[StudyFilterType.IsTeachingFile].Visible = visible[15];

            if (visible.Length > 16)
                filterData[StudyFilterType.Custom1].Visible = visible[16];

            if (visible.Length > 17)
                filterData[StudyFilterType.Custom2].Visible = visible[17];

            if (visible.Length > 18)
                filterData[StudyFilterType.Custom3].Visible = visible[18];

            if (visible.Length > 19)
                filterData[StudyFilterType.HasReport].Visible = visible[19];

            if (visible.Length > 20)
                filterData[StudyFilterType.HasNotes].Visible = visible[20];

            if (visible.Length > 21)
                filterData[StudyFilterType.ProcedureStatus].Visible = visible[21];

            if (visible.Length > 22)
                filterData[StudyFilterType.Priority].Visible = visible[22];

            if (visible.Length > 23)
                filterData[StudyFilterType.Facilities].Visible = visible[23];

            if (visible.Length > 24)
                filterData[StudyFilterType.BirthDate].Visible = visible[24];

            // The worklist tab sets this flag back to true after this call, whatever index 25
            // holds.
            if (visible.Length > 25)
                filterData[StudyFilterType.AssignedTo].Visible = visible[25];

            if (visible.Length > 26)
                filterData[StudyFilterType.Physician].Visible = visible[26];

            if (visible.Length > 27)
                filterData[StudyFilterType.PathologicEntity].Visible = visible[27];

            if (visible.Length > 28)
                filterData[StudyFilterType.OrganSystem].Visible = visible[28];

            if (visible.Length > 29)
                filterData[StudyFilterType.AnatomicLocation].Visible = visible[29];

            if (visible.Length > 30)
                filterData[StudyFilterType.PathologicCategory].Visible = visible[30];

            if (visible.Length > 31)
                filterData[StudyFilterType.Difficulty].Visible = visible[31];

            if (visible.Length > 32)
                filterData[StudyFilterType.Quality].Visible = visible[32];

            if (visible.Length > 33)
                filterData[StudyFilterType.IsStudyOfInterest].Visible = visible[33];
        }

        /// <summary>
        /// Joins item strings with '|' after calling ToString on each item, and a null item throws.
        /// Null or empty input yields an empty string, not null. Example: items printing as CT and
        /// MR build "CT|MR|", and the trim gives "CT|MR". TrimEnd removes every trailing pipe, so
        /// an empty last item disappears too: CT followed by an empty item gives "CT".
        /// </summary>
        private string JoinSelectedItems(ControlItem[] selectedItems)
        {
            if (selectedItems == null || selectedItems.Length == 0)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (ControlItem item in selectedItems)
            {
                sb.Append(item.ToString() + "|");
            }

            return sb.Length > 0 ? sb.ToString().TrimEnd('|') : String.Empty;
        }


        /// <summary>
        /// Represents user filter preferences for a data source.
        /// </summary>
        public class DataSourceFilter
        {
            private String _datasourcename;
            private FilterPreferences _filterPreferences;
            /// <summary>
            /// Sized from the outer _controlCount, so a new instance has 34 hidden flags and 34
            /// zero widths until assigned. Both fields are public and can be replaced by arrays of
            /// any length, as SetDataSourceFilter does.
            /// </summary>
            public Boolean[] VisibleFiltersList = new Boolean[_controlCount];
            public int[] ControlWidths = new int[_controlCount];

            /// <summary>
            /// Name and preferences start as null, but the setters reject null, so once assigned
            /// they cannot be cleared back to null through the properties.
            /// </summary>
            public DataSourceFilter()
            {
                this._datasourcename = null;
                this._filterPreferences = null;
            }

            public String DataSourceName
            {
                get
                {
                    return this._datasourcename;
                }

                set
                {
                    if (value == null)
                        throw new ArgumentNullException();
                    this._datasourcename = value;
                }
            }

            public FilterPreferences FilterPreferences
            {
                get
                {
                    return this._filterPreferences;
                }

                set
                {
                    if (value == null)
                        throw new ArgumentNullException();
                    this._filterPreferences = value;
                }
            }
        }
    }
}
