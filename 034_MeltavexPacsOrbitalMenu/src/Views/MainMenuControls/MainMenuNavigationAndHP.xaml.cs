/*
 * Code-behind that adds no behaviour of its own; the control's content is loaded from XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuNavigationAndHP.xaml
    /// </summary>
    public partial class MainMenuNavigationAndHP : UserControl
    {
        public MainMenuNavigationAndHP()
        {
            InitializeComponent();
        }
    }
}
