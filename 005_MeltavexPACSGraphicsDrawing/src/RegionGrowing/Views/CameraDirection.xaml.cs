/*
 * Code-behind for a XAML user control whose only logic unchecks PopupButton when the wired toggle
 * button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Properties;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing.Views
{
    /// <summary>
    /// Interaction logic for CameraDirection.xaml
    /// </summary>
    public partial class CameraDirection : UserControl
    {
        public CameraDirection()
        {
            // Builds the XAML tree; PopupButton is null until this runs.
            InitializeComponent();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            PopupButton.IsChecked = false;
        }
    }
}
