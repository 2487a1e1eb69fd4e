/*
 * Internal contract that pairs a CanExecute check with a method sending a related-study data
 * request.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.UI_Tools;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies 
{
    interface IExtendedRelatedStudiesRequester
    {
        bool CanExecute();
        void SendRelatedStudyDataRequest();
    }
}
