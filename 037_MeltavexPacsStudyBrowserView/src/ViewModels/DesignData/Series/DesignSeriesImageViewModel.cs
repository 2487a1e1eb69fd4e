/*
 * Design-time single series thumbnail: unselected, with a series model that holds only a
 * description and no image stream.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Series
{
    public class DesignSeriesImageViewModel : SeriesImageViewModel
    {
        public DesignSeriesImageViewModel() : base(1)
        {
            // Set design image
            var thumbnail = new SeriesThumbnail()
            {
                SeriesModel = new BrowserSeriesModel()
                {
                    // Set description
                    Description = "Standard Series Description",

                }
            };
            // Unlike the entries in DesignSeriesImagesViewModel, this thumbnail gets no
            // ImageMemoryStream, so only its description carries sample content.
            Thumbnail = thumbnail;
            Selected = false;
        }
    }
}
