/*
 * Design-time filtered-studies view with MaxStudies given as the string "251" and a placeholder
 * warning message.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Studies
{
    public class DesignFilteredStudiesBaseViewModel : FilteredStudiesBaseViewModel
    {
        public DesignFilteredStudiesBaseViewModel()
        {
            MaxStudies = "251";
            WarningMessage = "Warning Message";
        }
    }
}
