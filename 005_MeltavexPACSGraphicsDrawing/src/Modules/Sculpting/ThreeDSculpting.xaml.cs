/*
 * Code-behind for the sculpting window. Pressing the left mouse button drags the window, and the
 * Undo, Redo and Reset buttons forward to the SculptingViewModel set as its DataContext. OK
 * removes the clipper from the scene and then closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Modules.Sculpting;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Sculpting
{
    /// <summary>
    /// Interaction logic for ThreeDSculpting.xaml
    /// </summary>
    public partial class ThreeDSculpting : Window
    {
        public ThreeDSculpting()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);   
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window while the left button stays held down.
            DragMove();
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            // Each button handler does nothing when DataContext is not a SculptingViewModel.
            var viewModel = this.DataContext as SculptingViewModel;
            if (viewModel != null)
            {
                viewModel.Undo();
            }
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as SculptingViewModel;
            if (viewModel != null)
            {
                viewModel.Redo();
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as SculptingViewModel;
            if (viewModel != null)
            {
                viewModel.Reset();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as SculptingViewModel;
            if (viewModel != null)
            {
                // Closing calls the view model's Dispose through the handler attached when the
                // window was opened, and that Dispose leaves the clipper in the scene, so the
                // clipper is deleted first.
                viewModel.DeleteClipper();
            }
            this.Close();
        }
    }
}
