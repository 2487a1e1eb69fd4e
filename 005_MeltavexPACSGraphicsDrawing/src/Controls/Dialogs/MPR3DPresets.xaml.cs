/*
 * Code-behind for a presets tool window whose handlers act on its MPR3DPresetsViewModel data
 * context. Closing turns off the presets toolbar auto-show unless the toolbar was opened
 * explicitly. Right-clicks run options on the selected overflow or favorites item. The expander
 * switches the window between an auto-sized, fixed-size layout and a narrow, short, grip-resizable
 * one.
 */
using System.Windows;
using System.Windows.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
   /// <summary>
   /// Interaction logic for MPR3DPresets.xaml
   /// </summary>
   public partial class MPR3DPresets : ToolWindowWpf
   {
      public MPR3DPresets()
      {
         InitializeComponent();
      }

      private void Close(object sender, RoutedEventArgs e)
      {
         MPR3DPresetsViewModel vm = DataContext as MPR3DPresetsViewModel;
         if (vm != null)
         {
            //If auto-show mode is on, turn it off if the toolbar is getting closed.
            if (!vm.OpenPresetsToolbarExplicitly)
            {
               vm.DisablePresetsToolbarAutoShow();
            }
         }
         // With no arguments this resolves to Window.Close, so the window closes even when
         // DataContext is not the view model.
         Close();
      }

      private void RightClickOverflowOptionsCommand(object sender, MouseButtonEventArgs e)
      {
        MPR3DPresetsViewModel vm = DataContext as MPR3DPresetsViewModel;
         if (vm.OverflowSelected!=null)
            vm.OverflowSelected.ImplementOptions();
      }

      private void RightClickFavoritesOptionsCommand(object sender, MouseButtonEventArgs e)
      {
         MPR3DPresetsViewModel vm = DataContext as MPR3DPresetsViewModel;
         if (vm.FavoritesSelected != null)
            vm.FavoritesSelected.ImplementOptions();
      }

      private void Expanded(object sender, RoutedEventArgs e)
      {
         Expander.IsExpanded = true;
         // NaN gives the expander its content's width, and SizeToContent then refits the window
         // under the 500 height cap.
         Expander.Width = double.NaN;
         this.MaxHeight = 500;
         SizeToContent = SizeToContent.WidthAndHeight;
         ResizeMode = ResizeMode.NoResize;
      }

      private void Collapsed(object sender, RoutedEventArgs e)
      {
         this.MaxHeight = 115;//set maxheight to make sure the graphtool doesn't get overlayed too much.
         Expander.IsExpanded = false;
         Expander.Width = 35;
         SizeToContent = SizeToContent.WidthAndHeight;
         ResizeMode = ResizeMode.CanResizeWithGrip;
      }
   }
}
