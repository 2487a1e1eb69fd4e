/*
 * Code-behind for the activation atlas window: its constructor only loads the window's
 * XAML-defined content through InitializeComponent, with no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    /// <summary>
    /// Interaction logic for ActivationAtlasView.xaml
    /// </summary>
    public partial class ActivationAtlasView : Window
    {
        public ActivationAtlasView()
        {
            this.InitializeComponent();
        }
    }
}
