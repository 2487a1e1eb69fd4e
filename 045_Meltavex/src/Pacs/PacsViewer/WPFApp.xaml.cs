using System.Windows;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// Interaction logic for WPFApp.xaml
    /// </summary>
    public partial class WPFApp
    {
        /// <summary>
        /// Empty constructor; the class adds nothing to the WPF Application base.
        /// </summary>
        public WPFApp()
        {
        }
    }
}
