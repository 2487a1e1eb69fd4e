/*
 * Extends the study selection message with two series collections, SelectedSeries and
 * MarkUpSeries, so one message carries studies and series together.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection
{
    public class SelectedStudiesSeriesOperation : SelectedStudiesOperation
    {
        public IEnumerable<BrowserSeriesModel> SelectedSeries;
        public IEnumerable<BrowserSeriesModel> MarkUpSeries;                
    }
}
