/*
 * Carries a custom date range for a filter type on a filter list, plus a callback the handler can
 * invoke to revert the setting.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class TimeSpanMessage
    {
        public StudyFilterType FilterType;
        public CustomTimeSpan CustomTimeSpan;
        public FilterListViewModel FilterList;
        public Action RevertSettingCallback;
    }
}
