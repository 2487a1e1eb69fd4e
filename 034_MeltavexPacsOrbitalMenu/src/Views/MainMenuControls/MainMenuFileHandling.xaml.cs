/*
 * Code-behind that adds no behaviour of its own; the control's content is loaded from XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuFileHandling.xaml
    /// </summary>
    public partial class MainMenuFileHandling : UserControl
    {
        public MainMenuFileHandling()
        {
            InitializeComponent();
        }
    }
}
