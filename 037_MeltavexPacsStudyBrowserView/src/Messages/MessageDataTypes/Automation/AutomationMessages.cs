/*
 * Carry filter changes aimed at a tab picked by name: one holds a list of filter data to apply,
 * the other a custom date range together with a display set index.
 */
using System.Collections.Generic;
using System.Windows;

using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Automation
{
    public class ChangeFilterDataMessage
    {
        public string TabName { get; set; }
        public List<FilterData> Filters { get; set; }
    }

    public class ChangeTimeSpanFilterMessage
    {
        public string TabName { get; set; }
        public CustomTimeSpan CustomTimeSpan { get; set; }
        public int DisplaySetIndex { get; set; }
    }
}
