/*
 * Main window code-behind: a Go button click runs the Go command of the AppShellViewModel set as
 * DataContext, and a public EventHandler-shaped method shows a message box.
 */
using System;
using System.Windows;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// Interaction logic for AppShell.xaml
    /// </summary>
    public partial class AppShell : Window
    {
        public AppShell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is unset or is some other type, and then the click handler does
        /// nothing.
        /// </summary>
        private AppShellViewModel ViewModel
        {
            get
            {
                return DataContext as AppShellViewModel;
            }
        }

        private void OnGoButtonClicked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                var command = ViewModel.GoCommand;
                command.Execute(null);
            }
        }

        public void OnGoEvent(object sender, EventArgs e)
        {
            MessageBox.Show("Go like you stole it.");
        }
    }
}
