/*
 * Says whether one filter type on one filter tab type should be shown.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterVisibilityData
    {
        public bool Visible { get; set; }
        public StudyFilterType FilterType { get; set; }
        public FilterTabType TabType { get; set; }
    }
}
