using System.Windows;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PatientHistoryWindow;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.PatientHistoryDialog
{
    /// <summary>
    /// Internal, unlike the other design view models, so it is visible only inside this assembly.
    /// </summary>
    class DesignPatientHistoryDialogViewModel : PatientHistoryDialogViewModel
    {
        public DesignPatientHistoryDialogViewModel()
        {
            // Hide 'Please select a study' message on this design view
            SelectStudyMessageVisibility = Visibility.Collapsed;
        }
    }
}
