/*
 * Code-behind for a top-level WPF window whose constructor only loads the layout declared in its
 * markup.
 */
using System.Windows;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
    /// <summary>
    /// Interaction logic for RequestProcessorManagerView.xaml
    /// </summary>
    public partial class RequestProcessorManagerView : Window
    {
        public RequestProcessorManagerView()
        {
            this.InitializeComponent();
        }
    }
}
