/*
 * Code-behind for a tool window that works with a ColorizeViewModel taken from its DataContext.
 * LoadImages caches that view model, hooks its key handler, refreshes the images and scrolls the
 * list to the selection. OK and Cancel both stop the view model's background worker and close the
 * window, and Closing unhooks the key handler and notifies the view model.
 */
using Meltavex.PACS.Graphics.Drawing.Wpf;
using System.ComponentModel;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Colorize
{
	/// <summary>
	/// Interaction logic for Colorize.xaml
	/// </summary>
    public partial class Colorize : ToolWindowWpf
	{
        /// <summary>
        /// Set in LoadImages; the selection and closing handlers read it, so LoadImages must run
        /// before them.
        /// </summary>
        private ColorizeViewModel _colorize;

	    public Colorize()
		{
			InitializeComponent();
		}

        public void LoadImages()
        {
            _colorize = this.DataContext as ColorizeViewModel;
            // The same handler is removed in ToolWindowWpf_Closing, so the subscription ends with
            // the window.
            this.KeyDown += _colorize.Container_KeyDown;

            if (_colorize != null)
            {
                _colorize.ForceRefreshImages();
            }

            if (_colorize.Selected != null)
            {
                listBoxMain.ScrollIntoView(_colorize.Selected);
            }
        }

	    private void userControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (WindowState == System.Windows.WindowState.Maximized)
				WindowState = System.Windows.WindowState.Normal;
		}

        /// <summary>
        /// Unlike OK, Cancel first calls ResetInverted before stopping the worker.
        /// </summary>
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            (DataContext as ColorizeViewModel).ResetInverted();
            (DataContext as ColorizeViewModel).CancelBackgroundWorker();
			Close();
		}

		private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            (DataContext as ColorizeViewModel).CancelBackgroundWorker();
			Close();
		}

        private void listBoxMain_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            listBoxMain.ScrollIntoView(_colorize.Selected);
        }

        private void ToolWindowWpf_Closing(object sender, CancelEventArgs e)
        {
            this.KeyDown -= _colorize.Container_KeyDown;
            (DataContext as ColorizeViewModel).OnClosing();
        }
	}
}
