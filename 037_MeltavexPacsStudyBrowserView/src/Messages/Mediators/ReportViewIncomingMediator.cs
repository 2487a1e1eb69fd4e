/*
 * Single shared context mediator for ReportViewIncomingMessages. Its NotifyColleagues runs the
 * base context delivery either queued on the UI dispatcher or directly on the calling thread. The
 * caller's switchToUIThread flag and whether a dispatcher exists decide which.
 */
using System;

using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class ReportViewIncomingMediator : ContextMediator<ReportViewIncomingMessages>
    {
        private static readonly ReportViewIncomingMediator _Instance = new ReportViewIncomingMediator();
        public static ReportViewIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private ReportViewIncomingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Report View Incoming Mediator";
        }

        /// <summary>
        /// Hides the base method with new, so a call through a ContextMediator reference skips this
        /// dispatcher switch and delivers on the calling thread.
        /// </summary>
        new public void NotifyColleagues(ReportViewIncomingMessages message, int context, object args, bool switchToUIThread = true)
        {
            ReportViewIncomingMessages copyMessage = message;
            if (switchToUIThread && MediatorDispatcher.UIDispatcher != null)
                MediatorDispatcher.UIDispatcher.BeginInvoke(new Action(() => base.NotifyColleagues(copyMessage, context, args)));
            else
                base.NotifyColleagues(message, context, args);
        }
    }
}
