using Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar;

namespace Meltavex.Pacs.StudyBrowserView.Views.Toolbar
{
    /// <summary>
    /// Interaction logic for StudyBrowserToolbar.xaml: the buttons the host sends for the study browser's toolbar.
    /// </summary>
    public partial class StudyBrowserToolbar
    {
        public StudyBrowserToolbar()
        {
            InitializeComponent();
            DataContext = new StudyBrowserToolbarViewModel();
        }
    }
}
