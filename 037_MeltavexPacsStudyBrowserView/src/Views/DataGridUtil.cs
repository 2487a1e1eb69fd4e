using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.Pacs.StudyBrowserView.Views
{
    /// <summary>
    /// Visual-tree helpers for the study and series grids.
    /// </summary>
    public static class DataGridUtil
    {
        /// <summary>
        /// True when the element under the mouse lies inside a data grid cell (not a header,
        /// scroll bar or empty area).
        /// </summary>
        public static bool ClickedOnDataGridCell(object originalSource)
        {
            var element = originalSource as DependencyObject;
            while (element != null)
            {
                if (element is DataGridCell)
                {
                    return true;
                }
                if (element is DataGrid)
                {
                    return false;
                }
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return false;
        }

        /// <summary>
        /// The first descendant of the given type, searched depth-first; null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                var child = VisualTreeHelper.GetChild(parent, index);
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
