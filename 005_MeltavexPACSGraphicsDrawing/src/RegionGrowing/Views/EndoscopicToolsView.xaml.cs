/*
 * Code-behind for a window that the user can move by pressing the left mouse button on any part
 * that raises the handler.
 */
using System.Windows;
using Meltavex.PACS.Graphics.Drawing.Properties;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing.Views
{
    /// <summary>
    /// Interaction logic for EndoscopicToolsView.xaml
    /// </summary>
    public partial class EndoscopicToolsView : Window
    {
        public EndoscopicToolsView()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which holds here because it runs from
            // MouseLeftButtonDown.
            this.DragMove();
        }
    }
}
