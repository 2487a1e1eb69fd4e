using Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar;

namespace Meltavex.Pacs.StudyBrowserView.Views.Toolbar
{
    /// <summary>
    /// Interaction logic for ClassicStudyBrowserToolbar.xaml: the buttons the host sends for the study browser's toolbar.
    /// </summary>
    public partial class ClassicStudyBrowserToolbar
    {
        public ClassicStudyBrowserToolbar()
        {
            InitializeComponent();
            DataContext = new ClassicStudyBrowserToolbarViewModel();
        }
    }
}
