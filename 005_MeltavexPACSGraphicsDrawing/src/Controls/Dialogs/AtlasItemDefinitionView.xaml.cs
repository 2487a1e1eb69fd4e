using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
   /// <summary>
   /// Interaction logic for AtlasItemDefinitionView.xaml
   /// </summary>
   public partial class AtlasItemDefinitionView : Window
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public AtlasItemDefinitionView()
      {
         InitializeComponent();
      }

      /// <summary>
      /// User clicked ok, so exit dialog with a true result
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void OnOkButtonClicked(object sender, RoutedEventArgs e)
      {
         // ShowDialog returns this value to the caller. WPF allows setting DialogResult only on a
         // window opened with ShowDialog.
         DialogResult = true;
         Close();
      }

      /// <summary>
      /// User clicked cancel, exit dialog with false result
      /// </summary>
      /// <param name="sener"></param>
      /// <param name="e"></param>
      private void OnCancelButtonClicked(object sener, RoutedEventArgs e)
      {
         // A false result tells the caller the user declined.
         DialogResult = false;
         Close();
      }
   }
}
