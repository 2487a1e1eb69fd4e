/*
 * Describes one changed filter on a filter tab type, together with what kind of change caused it.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterChangedData
    {
        public FilterChangedData()
        {
            // A new instance reports Other until the sender sets TextChange or SelectionChange.
            ChangeType = ChangeOriginationType.Other;
        }

        public FilterInfo FilterData;
        public FilterTabType TabType;
        public ChangeOriginationType ChangeType;

        public enum ChangeOriginationType
        {
            Other,
            TextChange,
            SelectionChange
        }
    }
}
