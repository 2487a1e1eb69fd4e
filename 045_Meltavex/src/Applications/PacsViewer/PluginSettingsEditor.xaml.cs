/*
 * Hosts plugin settings pages in a WPF dialog: the constructor has the loader fill the Tabs
 * control with the plugin pages, and Save closes the window only when the loader reports success.
 */
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;
using System.Windows;

namespace Meltavex.Applications.PacsViewer
{
    public partial class PluginSettingsEditor : Window
    {
        private PluginUILoader _uiLoader = new PluginUILoader();

        public PluginSettingsEditor()
        {
            InitializeComponent();

            Title = Strings.MeltavexPluginSettingsEditor;
            _uiLoader.LoadPlugins(Tabs);
        }

        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            // A false result leaves the dialog open with DialogResult unset, so the user can
            // correct the settings or cancel.
            if (_uiLoader.Save())
            {
                DialogResult = true;
                Close();
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
