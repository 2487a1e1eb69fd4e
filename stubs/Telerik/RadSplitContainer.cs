// Stand-in for Telerik UI for WPF's RadSplitContainer: lays its groups and inner containers out in a
// row or a column (no splitter).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadSplitContainer : ItemsControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(RadSplitContainer),
            new PropertyMetadata(Orientation.Horizontal, (d, e) => ((RadSplitContainer)d).SetPanel()));

        /// <summary>
        /// Items share the space evenly in a UniformGrid, unlike Telerik, which sizes them by their
        /// relative sizes.
        /// </summary>
        public RadSplitContainer()
        {
            SetPanel();
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private void SetPanel()
        {
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetValue(UniformGrid.RowsProperty, Orientation == Orientation.Vertical ? 0 : 1);
            panel.SetValue(UniformGrid.ColumnsProperty, Orientation == Orientation.Vertical ? 1 : 0);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }
}
