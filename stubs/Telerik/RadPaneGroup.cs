// Stand-in for Telerik UI for WPF's RadPaneGroup: a tab control whose tabs are RadPanes.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    public class RadPaneGroup : TabControl
    {
        /// <summary> The pane whose tab is selected; null when none is. </summary>
        public RadPane SelectedPane
        {
            get { return SelectedItem as RadPane; }
        }

        public IEnumerable<RadPane> EnumeratePanes()
        {
            return Items.OfType<RadPane>();
        }

        /// <summary> Adds a pane to this group; the stand-in docks every position as a new tab. </summary>
        public void AddItem(RadPane pane, DockPosition dockPosition)
        {
            Items.Add(pane);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var pane = SelectedItem as RadPane;
            RadDocking docking = RadDocking.FindDocking(this);
            if (pane != null && docking != null)
                docking.OnPaneSelected(pane);
        }
    }
}
