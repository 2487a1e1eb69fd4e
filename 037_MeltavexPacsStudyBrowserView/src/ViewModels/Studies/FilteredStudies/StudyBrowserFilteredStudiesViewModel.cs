/*
 * Adds one flag to the shared filtered-studies list for the study browser window: assign-to-user
 * is collapsed in CD mode and visible otherwise, fixed when the object is built.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies
{
    public class StudyBrowserFilteredStudiesViewModel : FilteredStudiesBaseViewModel
    {
        private Visibility _assignToUserVisibility;

        public Visibility AssignToUserVisibility
        {
            get { return _assignToUserVisibility; }
            set
            {
                // Change notification is raised only when the value actually differs.
                if (_assignToUserVisibility != value)
                {
                    _assignToUserVisibility = value;
                    RaisePropertyChanged(() => AssignToUserVisibility);
                }
            }
        }

        public StudyBrowserFilteredStudiesViewModel()
        {
            AssignToUserVisibility = StudyBrowserViewWindow.IsCdMode ? Visibility.Collapsed : Visibility.Visible;
        }
    }

}
