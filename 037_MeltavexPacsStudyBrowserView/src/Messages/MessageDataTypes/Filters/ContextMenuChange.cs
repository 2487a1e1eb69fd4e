/*
 * Pairs a WPF context menu with a filter tab, so a handler knows which tab the menu change
 * concerns.
 */
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class ContextMenuChange
    {
        public ContextMenu ContextMenu;
        public FilterTabBase CurrentTab;
    }
}
