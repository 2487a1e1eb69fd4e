/*
 * Carries a new width for one filter type on one filter tab type.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterWidthChangeData
    {
        public FilterTabType TabType;
        public StudyFilterType FilterType;
        public int Width;
    }
}
