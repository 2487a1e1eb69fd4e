/*
 * Design-time related-studies view model for the patient history dialog; it adds nothing beyond
 * the base constructor's defaults.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Studies
{
    public class DesignPatientHistoryDialogRelatedStudiesViewModel : PatientHistoryDialogRelatedStudiesViewModel
    {
        public DesignPatientHistoryDialogRelatedStudiesViewModel()
        {

        }
    }
}
