/*
 * Code-behind for a UserControl that does nothing beyond loading its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuSearchResults.xaml
    /// </summary>
    public partial class MainMenuSearchResults : UserControl
    {
        public MainMenuSearchResults()
        {
            InitializeComponent();
        }
    }
}
