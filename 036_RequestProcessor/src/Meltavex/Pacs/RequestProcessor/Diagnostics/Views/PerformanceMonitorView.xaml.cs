/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
  public partial class PerformanceMonitorView : UserControl
  {
    #region Constructor
    public PerformanceMonitorView()
    {
      InitializeComponent();
    }
    #endregion
  }
}
