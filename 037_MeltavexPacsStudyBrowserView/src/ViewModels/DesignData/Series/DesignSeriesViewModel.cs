using System.Windows.Data;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Series
{
    public class DesignSeriesViewModel : SeriesViewModel
    {
        public DesignSeriesViewModel() : base(1)
        {
            // Twenty series. SelectedSeries reads Series[2], so the generated list needs at least
            // three entries.
            Series = DesignService.GenerateSeries(20);

            // Initialize collection view (for sorting/grouping)
            SeriesCollectionView = new ListCollectionView(Series);
            SeriesCollectionView.GroupDescriptions?.Add(new PropertyGroupDescription("Priority"));

            // Set selected Series to the third one in the collection
            SelectedSeries = Series[2];
        }
    }
}
