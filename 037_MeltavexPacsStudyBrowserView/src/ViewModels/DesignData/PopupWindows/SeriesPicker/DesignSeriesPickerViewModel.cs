/*
 * Design-time series picker built by passing the fixed string "Study" to the base constructor,
 * with nothing else set.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.PopupWindows.SeriesPicker;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.PopupWindows.SeriesPicker
{
    public class DesignSeriesPickerViewModel : SeriesPickerViewModel
    {
        public DesignSeriesPickerViewModel() : base("Study")
        {
            
        }
    }
}
