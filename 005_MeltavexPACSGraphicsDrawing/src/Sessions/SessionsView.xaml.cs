/*
 * Code-behind for a tool window that lists sessions, with the view model taken from DataContext.
 * Every way of closing the window, including a double-click and the OK button, ends in the Closed
 * handler, which activates the selected session. The delete button asks for confirmation and then
 * passes its row's session to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Sessions
{
    /// <summary>
    /// Interaction logic for SessionsView.xaml
    /// </summary>
    public partial class SessionsView : ToolWindowWpf
    {

        public SessionsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a SessionsViewModel.
        /// </summary>
        private SessionsViewModel SessionsViewModel
        {
            get { return this.DataContext as SessionsViewModel; }
        }

        private LayoutPanel LayoutPanel
        {
            get { return this.SessionsViewModel.LayoutPanel; }
        }

        void Sessions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        void OK_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        void ComboBox_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // When the combo box's context menu closes, the popup toggle is unchecked so that it
            // does not stay pressed.
            PopupButton.IsChecked = false;
        }

        void Delete_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to delete this session?", "Confirm", MessageBoxButton.YesNo);
            if(result == MessageBoxResult.Yes)
            {
                var sender2 = sender as Button;
                // Each delete button's DataContext is the Session of its row.
                var session = (Session)sender2.DataContext;

                this.SessionsViewModel.DeleteSession(session);

            }
        }

        private void ToolWindowWpf_Closed(object sender, System.EventArgs e)
        {
            // Runs after every close path. If nothing is selected, the active session stays as it
            // is.
            var s = (Session)sessions.SelectedItem;
            if (s != null)
            {
                this.SessionsViewModel.ActivateSession(s);
            }
        }
    }
}
