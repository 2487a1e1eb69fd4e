/*
 * A batch of related study results, with a flag telling whether more results are still to come.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace  Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class ExtendedRelatedStudiesResults
    {
        public List<BrowserStudyModel> Studies { get; set; }
        public bool MoreResultsStillPending { get; set; }
    }
}
