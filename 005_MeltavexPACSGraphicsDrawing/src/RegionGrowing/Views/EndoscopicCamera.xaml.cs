/*
 * Code-behind for a user control with no logic of its own; the constructor only loads its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Properties;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing.Views
{
    public partial class EndoscopicCamera : UserControl
    {
        public EndoscopicCamera()
        {
            InitializeComponent();
        }
    }
}
