/*
 * Design-time related-studies view model for the study browser; its constructor adds nothing to
 * what the base constructor sets up.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.Studies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Studies
{
    public class DesignStudyBrowserRelatedStudiesViewModel : StudyBrowserRelatedStudiesViewModel
    {
        public DesignStudyBrowserRelatedStudiesViewModel()
        {
        }
    }
}
