/*
 * Sets up the main filter view by creating a FilterViewModel that holds the FilterTabControl. When
 * the main window reports no preliminary-report support, it collapses the PreliminaryReadResult
 * context-menu entry, and only then does it bind the model as DataContext. The static helpers
 * search a menu tree depth-first by element name and collapse the first match.
 */
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Viewer.StudyBrowser.ViewModels.Filters.MainFilterView;
using System.Windows;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.MainFilterView
{
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
            var viewModel = new FilterViewModel() { TabControl = FilterTabControl };

            if (!StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                HideContextMenuItem(FilterTabControl.ContextMenu, "PreliminaryReadResult");
            }

            DataContext = viewModel;
        }

        public static void HideContextMenuItem(ContextMenu contextMenu, string menuName)
        {
            // A control without a context menu is left as it is, and a name that is not found
            // changes nothing either.
            if (contextMenu == null) { return; }

            MenuItem itemToHide = FindItemToHide(contextMenu.Items, menuName);
            if (itemToHide != null)
            {
                itemToHide.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the first MenuItem whose Name matches exactly (ordinal and case-sensitive), or
        /// null if none does. Each item is checked before its submenu, and entries that are not
        /// MenuItems, such as separators, are skipped.
        /// </summary>
        public static MenuItem FindItemToHide(ItemCollection items, string menuName)
        {
            MenuItem itemToHide = null;

            foreach (var item in items)
            {
                var menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    if (string.Equals(menuItem.Name, menuName))
                    {
                        itemToHide = menuItem;
                        break;
                    }
                    else if (menuItem.Items != null)
                    {
                        itemToHide = FindItemToHide(menuItem.Items, menuName);
                        if (itemToHide != null)
                        {
                            return itemToHide;
                        }
                    }
                }
            }
            return itemToHide;
        }

    }
}
