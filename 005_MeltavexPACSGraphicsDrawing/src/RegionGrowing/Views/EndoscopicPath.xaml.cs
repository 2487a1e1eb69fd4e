/*
 * Code-behind whose two button handlers forward undo and redo to the UndoRedo of the
 * RegionPathFinder in DataContext, ignoring clicks when DataContext is any other type.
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
    /// Interaction logic for EndoscopicPath.xaml
    /// </summary>
    public partial class EndoscopicPath : UserControl
    {
        public EndoscopicPath()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Steps UndoRedo back one action; which button raises it is set in the XAML.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as RegionPathFinder;
            if (null != model)
            {
                model.UndoRedo.Undo();
            }
        }

        /// <summary>
        /// Counterpart of Button_Click, stepping UndoRedo forward again.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var model = DataContext as RegionPathFinder;
            if (null != model)
            {
                model.UndoRedo.Redo();
            }
        }
    }
}
