/*
 * Single shared context mediator for HangingProtocolViewContextIncomingMessages. Its own
 * NotifyColleagues adds a choice of thread in front of the base context delivery. Messages are
 * queued on the UI dispatcher when one exists, otherwise delivered on the calling thread.
 */
using System;

using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public class HangingProtocolViewIncomingContextMediator : ContextMediator<HangingProtocolViewContextIncomingMessages>
    {
        private static readonly HangingProtocolViewIncomingContextMediator _Instance = new HangingProtocolViewIncomingContextMediator();
        public static HangingProtocolViewIncomingContextMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private HangingProtocolViewIncomingContextMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Hanging Protocol Context Incoming Mediator";
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides: only calls made through this
        /// class's type get the dispatcher switch, while calls through a ContextMediator reference
        /// go straight to the base method.
        /// </summary>
        new public void NotifyColleagues(HangingProtocolViewContextIncomingMessages message, int context, object args, bool switchToUIThread = true)
        {
            HangingProtocolViewContextIncomingMessages copyMessage = message;
            if (switchToUIThread && MediatorDispatcher.UIDispatcher != null)
                MediatorDispatcher.UIDispatcher.BeginInvoke(new Action(() => base.NotifyColleagues(copyMessage, context, args)));
            else
                base.NotifyColleagues(message, context, args);
        }
    }
}
