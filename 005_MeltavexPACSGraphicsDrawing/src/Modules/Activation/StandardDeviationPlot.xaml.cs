/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    /// <summary>
    /// Interaction logic for StandardDeviationPlot.xaml
    /// </summary>
    public partial class StandardDeviationPlot : UserControl
    {
        public StandardDeviationPlot()
        {
            InitializeComponent();
        }
    }
}
