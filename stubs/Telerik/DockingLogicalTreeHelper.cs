// Stand-in for Telerik UI for WPF's DockingLogicalTreeHelper: finds the split container that holds
// a pane group.
using System.Windows;

namespace Telerik.Windows.Controls.Docking
{
    public static class DockingLogicalTreeHelper
    {
        public static RadSplitContainer GetParentSplitContainer(DependencyObject element)
        {
            for (DependencyObject d = LogicalTreeHelper.GetParent(element); d != null; d = LogicalTreeHelper.GetParent(d))
            {
                var container = d as RadSplitContainer;
                if (container != null)
                    return container;
            }
            return null;
        }
    }
}
