using System.Windows.Controls;

namespace Meltavex.Pacs.OrbitalMenu.Views.MainMenuControls
{
    /// <summary>
    /// Interaction logic for MainMenuBasic.xaml
    /// </summary>
    public partial class MainMenuBasic : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; no behaviour is defined here.
        /// </summary>
        public MainMenuBasic()
        {
            InitializeComponent();
        }
    }
}
