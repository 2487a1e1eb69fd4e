/*
 * Pairs a filter tab type with the filter data to use when that tab is reset.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterResetMessage
    {
        public FilterData Dictionary { get; set; }
        public FilterTabType TabType { get; set; }
    }
}
