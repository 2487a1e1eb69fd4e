/*
 * Loads the control's XAML, then fills the priority combo box with every
 * System.Threading.ThreadPriority value, from Lowest to Highest, as its items.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltavex.Pacs.RequestProcessor.Diagnostics.Views
{
  /// <summary>
  /// Interaction logic for RequestProcessorDetailsView.xaml
  /// </summary>
  public partial class RequestProcessorDetailsView : UserControl
  {
    public RequestProcessorDetailsView()
    {
      InitializeComponent();

      priorityComboBox.ItemsSource = Enum.GetValues(typeof(System.Threading.ThreadPriority));
    }
  }
}
