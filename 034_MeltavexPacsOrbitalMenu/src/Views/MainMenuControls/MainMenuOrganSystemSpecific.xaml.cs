/*
 * Code-behind for a user control whose content and layout come wholly from its XAML; the
 * constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuOrganSystemSpecific.xaml
    /// </summary>
    public partial class MainMenuOrganSystemSpecific : UserControl
    {
        public MainMenuOrganSystemSpecific()
        {
            InitializeComponent();
        }
    }
}
