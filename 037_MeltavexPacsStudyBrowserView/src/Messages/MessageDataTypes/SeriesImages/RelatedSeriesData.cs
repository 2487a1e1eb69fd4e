/*
 * Request for a series' related data, with an error callback and an integer context.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.Series;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SeriesImages
{
    public class RelatedSeriesData
    {
        public BrowserSeriesModel Series;
        public Action<object> ErrorAction;
        public int Context;
    }
}
