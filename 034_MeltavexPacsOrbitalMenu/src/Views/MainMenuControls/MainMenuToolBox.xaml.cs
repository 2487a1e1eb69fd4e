/*
 * Code-behind for a user control whose content comes wholly from its XAML; the constructor only
 * calls InitializeComponent.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuToolBox.xaml
    /// </summary>
    public partial class MainMenuToolBox : UserControl
    {
        public MainMenuToolBox()
        {
            InitializeComponent();
        }
    }
}
