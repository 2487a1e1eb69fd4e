/*
 * Window code-behind for the atlas creator. It answers the model's SelectSourceDirectory request
 * with a folder browser dialog. It attaches and detaches that handler as the DataContext changes.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Meltavex.PACS.Graphics.Drawing.Models.Annotations;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Modules.AtlasCreator
{
    /// <summary>
    /// Interaction logic for AtlasCreatorView.xaml
    /// </summary>
    public partial class AtlasCreatorView : Window
    {
        AtlasCreatorDrawingModel _viewModel = null;

        public AtlasCreatorView()
        {
            InitializeComponent();

            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }

        private void OnDoneClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnSelectSourceDirectory(object sender, NotificationEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();

            // Only an OK result sets ReturnValue; otherwise the value stays null.
            if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                e.ReturnValue = dlg.SelectedPath;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                // Detaches from the previous model so that model no longer opens dialogs from this
                // window.
                if (_viewModel != null)
                {
                    _viewModel.SelectSourceDirectory -= OnSelectSourceDirectory;
                    _viewModel = null;
                }
            }
            else
            {
                // A DataContext of another type leaves _viewModel null and attaches nothing.
                _viewModel = DataContext as AtlasCreatorDrawingModel;

                if (_viewModel != null)
                {
                    _viewModel.SelectSourceDirectory += OnSelectSourceDirectory;
                }
            }
        }
    }

    /// <summary>
    /// Carries an answer from an event handler back to the code that raised the event, through
    /// ReturnValue, which starts as null.
    /// </summary>
    class NotificationEventArgs : System.EventArgs
    {
        public NotificationEventArgs()
        {
            ReturnValue = null;
        }
        public object ReturnValue { get; set; }
    }
}
