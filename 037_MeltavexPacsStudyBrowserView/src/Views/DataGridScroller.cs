using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views
{
    /// <summary>
    /// Scrolls a data grid so that a given item sits in the middle of its visible rows.
    /// </summary>
    public static class DataGridScroller
    {
        /// <summary>
        /// The grid scrolls by items, so the offset is the item's index less half the rows in view.
        /// An item that is not in the grid, or a grid with no scroll viewer yet, is left alone.
        /// </summary>
        public static void ScrollToCenterOfView(DataGrid grid, object item)
        {
            var scrollViewer = DataGridUtil.FindVisualChild<ScrollViewer>(grid);
            int index = grid.Items.IndexOf(item);
            if (scrollViewer == null || index < 0)
            {
                return;
            }
            grid.UpdateLayout();
            scrollViewer.ScrollToVerticalOffset(index - scrollViewer.ViewportHeight / 2);
        }
    }
}
