/*
 * Carries preliminary reports for a selected study, along with whether the server supports them
 * and the name of the signed-in user.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.PreliminaryImpressions;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PreliminaryImpressions
{
    public class PreliminaryImpressionsMessage
    {
        public bool ServerSupportsPrelimReports;
        public string AuthenticatedUserName;
        public List<PreliminaryImpression> PrelimReports;
        public BrowserStudyModel SelectedStudy;
    }
}
