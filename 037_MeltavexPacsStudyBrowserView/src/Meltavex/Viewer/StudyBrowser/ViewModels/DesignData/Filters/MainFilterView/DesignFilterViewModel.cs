/*
 * Subclasses FilterViewModel without adding members, exposing only an empty parameterless
 * constructor.
 */
using Meltavex.Viewer.StudyBrowser.ViewModels.Filters.MainFilterView;

namespace Meltavex.Viewer.StudyBrowser.ViewModels.DesignData.Filters.MainFilterView
{
    public class DesignFilterViewModel : FilterViewModel
    {
        public DesignFilterViewModel()
        {
        }
    }
}
