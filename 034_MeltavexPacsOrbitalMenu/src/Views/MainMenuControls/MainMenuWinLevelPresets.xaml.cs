/*
 * Code-behind for a user control whose content comes wholly from its XAML; the constructor only
 * calls InitializeComponent itself.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuWinLevelPresets.xaml
    /// </summary>
    public partial class MainMenuWinLevelPresets : UserControl
    {
        public MainMenuWinLevelPresets()
        {
            InitializeComponent();
        }
    }
}
