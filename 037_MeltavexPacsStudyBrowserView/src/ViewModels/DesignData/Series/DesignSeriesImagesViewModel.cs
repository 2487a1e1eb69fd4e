/*
 * Fills the series thumbnail strip for the designer with twenty unselected entries. Each entry
 * carries an empty image stream and a numbered description, running from "Series 0" to "Series
 * 19".
 */
using System.Collections.ObjectModel;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Series
{
    public class DesignSeriesImagesViewModel : SeriesImagesViewModel
    {
        public DesignSeriesImagesViewModel()
        {
            // SeriesThumbnails is replaced with a new empty collection before the loop. The result
            // therefore holds exactly these twenty entries, whatever the base constructor put
            // there.
            SeriesThumbnails = new ObservableCollection<SeriesImageViewModel>();
            // Create a bunch of new series image view models
            for (var i = 0; i < 20; i++)
            {
                var seriesImageViewModel = new SeriesImageViewModel(1)
                {
                    Thumbnail = new Models.Series.SeriesThumbnail
                    {
                        ImageMemoryStream = new System.IO.MemoryStream(),
                        SeriesModel = new Models.Series.BrowserSeriesModel()
                        {
                            Description = $"Standard Description for Series {i}"
                        }
                    },
                    Selected = false
                };
                SeriesThumbnails.Add(seriesImageViewModel);
            }
        }
    }
}
