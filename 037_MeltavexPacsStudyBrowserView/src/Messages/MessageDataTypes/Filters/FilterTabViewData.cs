/*
 * Pairs the WPF control for a filter tab with the control for its filter list.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterTabViewData
    {
        public Control FilterTabView { get; set; }
        public Control FilterListView { get; set; }
    }
}
