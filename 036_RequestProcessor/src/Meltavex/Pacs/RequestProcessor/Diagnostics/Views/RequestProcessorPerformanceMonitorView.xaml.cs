/*
 * Code-behind for a WPF user control that has no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
    /// <summary>
    /// Interaction logic for RequestProcessorPerformanceMonitorView.xaml
    /// </summary>
    public partial class RequestProcessorPerformanceMonitorView : UserControl
    {
        public RequestProcessorPerformanceMonitorView()
        {
            // Builds the control's content from its XAML, so nothing from the markup exists before
            // this call.
            InitializeComponent();
        }
    }
}
