/*
 * Holds fixed layout sizes for filter panels: collapsed and initial expanded custom-filter sizes,
 * the single-filter base size and the tab dimensions.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters
{
    public class FilterConstants
    {
        public const double CustomFilterCollapsedSize = 110.0;
        public const double CustomFilterInitialExpandedSize = 220.0;
        public const double SingleFilterBaseSize = 65.0;
        public const double TabHeight = 27.0;
        public const int TabWidth = 96;
    }
}
