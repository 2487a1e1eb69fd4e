/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
    /// <summary>
    /// Interaction logic for RequestProcessorView.xaml
    /// </summary>
    public partial class RequestProcessorView : UserControl
    {
        public RequestProcessorView()
        {
            InitializeComponent();
        }
    }
}
