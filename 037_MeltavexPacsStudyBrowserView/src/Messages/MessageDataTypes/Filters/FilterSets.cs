/*
 * Bundles the filter data for each fixed filter tab (search, teaching files, worklist, preliminary
 * reports), custom and saved filters keyed by name, reset flags for each tab, the advanced
 * worklist tab names, and details of settings migration.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterSets
    {
        public FilterData SearchFilterDictionary { get; set; }
        public FilterData TeachingFilesFilterDictionary { get; set; }
        public FilterData WorklistFilterDictionary { get; set; }
        public FilterData PreliminaryReportFilterDictionaryList { get; set; }
        /// <summary>
        /// Each string key maps to a whole list of filter data, not to a single entry.
        /// </summary>
        public Dictionary<string, List<FilterData>> CustomFiltersDictionaryList { get; set; }
        public Dictionary<string, FilterData> SavedFiltersData { get; set; }
        /// <summary>
        /// There is one reset flag for each of the four fixed tabs, matching the four filter data
        /// properties above.
        /// </summary>
        public bool ResetSearchFilter { get; set; }
        public bool ResetTeachingFilesFilter { get; set; }
        public bool ResetPreliminaryResultsFilter { get; set; }
        public bool ResetWorklistFilter { get; set; }
        //returns list of Worklist names.
        public List<string> AdvancedWorklistTabs { get; set; }
        public bool SettingsWereMigrated { get; set; }
        public string MigratedActiveTab { get; set; }
        public string SelectedSavedFilter { get; set; }
    }
}
