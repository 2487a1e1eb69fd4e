/*
 * Holds the single shared mediator for ReportViewOutgoingMessages. Callers reach it through
 * Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators.ReportView
{
    public class ReportViewOutgoingMediator : Mediator<ReportViewOutgoingMessages>
    {
        private static readonly ReportViewOutgoingMediator _Instance = new ReportViewOutgoingMediator();
        public static ReportViewOutgoingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private constructor keeps Instance unique; turns WatchMessages off and sets the prefix.
        /// </summary>
        private ReportViewOutgoingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Report View Outgoing Mediator";
        }
    }
}
