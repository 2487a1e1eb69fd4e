/*
 * Code-behind for the activation user control: its constructor only loads the control's
 * XAML-defined content through InitializeComponent, with no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    /// <summary>
    /// Interaction logic for ActivationView.xaml
    /// </summary>
    public partial class ActivationView : UserControl
    {
        public ActivationView()
        {
            this.InitializeComponent();
        }
    }
}
