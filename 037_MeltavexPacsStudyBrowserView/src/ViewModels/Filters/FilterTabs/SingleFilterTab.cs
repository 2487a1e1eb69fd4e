/*
 * Tab holding exactly one filter list. Query data, active filters, incoming filter data and custom
 * date ranges all go to that list. Its width follows theme size changes. The Filter field must be
 * assigned before any override runs, since none checks it for null.
 */
using System;
using System.Collections.Generic;
using CustomFilterData = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public class SingleFilterTab : FilterTabBase
    {
        /// <summary>
        /// A public field rather than a property, so replacing it raises no PropertyChanged.
        /// </summary>
        public FilterListViewModel Filter;

        /// <summary>
        /// Starts at 158 wide, which matches OnSizeChanged's result for size 2, and subscribes to
        /// theme size changes.
        /// </summary>
        public SingleFilterTab()
        {
            Width = 158;
            ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnSizeChanged);
        }

        /// <summary>
        /// The payload must be a boxed int, or the cast throws. Size 3 gives 96 + 31 × 3 = 189, and
        /// the preliminary reports template adds 30 to make 219.
        /// </summary>
        private void OnSizeChanged(object obj)
        {
            var val = (int)obj;
            Width = 96 + (31 * val);

            if (TemplateName == "PreliminaryReportsTemplate")
                Width += 30;
        }

        public override FilterQueryInfo GatherQueryInformation()
        {
            return new FilterQueryInfo
            {
                FilterDictionaries = new List<FilterData>
                {
                    Filter.GetFilterValues()
                }
            };
        }

        public override bool HasFilterList(FilterListViewModel filterList)
        {
            return Filter.Equals(filterList);
        }

        public override List<FilterListViewModel> GetActiveFilters()
        {
            return new List<FilterListViewModel> { Filter };
        }

        /// <summary>
        /// Only the first entry is used and any others are ignored. A null or empty list leaves the
        /// filter unchanged.
        /// </summary>
        public override void SetFilterData(List<FilterData> filterList)
        {
            if (filterList != null && filterList.Count >= 1)
            {
                Filter.UpdateFiltersFromDictionary(filterList[0], true);
            }
        }

        /// <summary>
        /// The index is ignored. The span is applied only when the TimeFrames list exists and its
        /// GetFilterInfo yields a FilterInfo.
        /// </summary>
        public override void SetCustomTimeSpanFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex)
        {
            if ((Filter.TimeFrames != null) && (customTimeSpan != null) 
                && Filter.TimeFrames.GetFilterInfo() is FilterInfo filterInfo)
            {
                filterInfo.SetCustomFilterData(customTimeSpan);
            }
        }

        /// <summary>
        /// Same pattern as the time span case, but for the BirthDate list.
        /// </summary>
        public override void SetCustomBirthDateFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex)
        {
            if ((Filter.BirthDate != null) && (customTimeSpan != null) 
                && Filter.BirthDate.GetFilterInfo() is FilterInfo filterInfo)
            {
                filterInfo.SetCustomFilterData(customTimeSpan);
            }
        }
    }
}
