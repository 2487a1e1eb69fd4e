/*
 * Code-behind for a user control whose content comes wholly from its XAML; the constructor only
 * calls InitializeComponent itself.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuNavigation.xaml
    /// </summary>
    public partial class MainMenuNavigation : UserControl
    {
        public MainMenuNavigation()
        {
            InitializeComponent();
        }
    }
}
