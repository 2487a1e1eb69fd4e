/*
 * Pairs a series with its thumbnail image stream and the time it was fetched.
 */
using System;
using System.CodeDom;
using System.IO;

namespace Meltavex.Pacs.StudyBrowserView.Models.Series
{
    public  class SeriesThumbnail
    {
        public MemoryStream ImageMemoryStream;
        public BrowserSeriesModel SeriesModel;
        public DateTime WhenRetrieved;
    }
}
