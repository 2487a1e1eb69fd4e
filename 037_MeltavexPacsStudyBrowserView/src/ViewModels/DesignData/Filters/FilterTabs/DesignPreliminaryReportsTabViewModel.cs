/*
 * Empty subclass of PreliminaryReportsTabViewModel whose parameterless constructor adds nothing,
 * so every value comes from the base.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterTabs
{
    public class DesignPreliminaryReportsTabViewModel : PreliminaryReportsTabViewModel
    {
        public DesignPreliminaryReportsTabViewModel()
        {
        }
    }
}
