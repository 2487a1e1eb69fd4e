/*
 * Single shared mediator for StudyBrowserIncomingMessages that delivers messages on the UI
 * dispatcher unless the caller opts out. InternalNotifyColleagues counts deliveries atomically in
 * a static field, except NextWorkItemRequested and UpdatedQueryResultsReceived. It then runs an
 * IDirectedCall argument directly or calls each subscriber from a locked snapshot of the list. The
 * count is lowered in finally under the same condition as the increment, so
 * ProcessingIncomingMessage reports whether a counted delivery is still under way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;

using Meltavex.Shared.Messaging;
using System.Threading;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class StudyBrowserIncomingMediator : Mediator<StudyBrowserIncomingMessages>
    {
        private static readonly StudyBrowserIncomingMediator _Instance = new StudyBrowserIncomingMediator();
        public static StudyBrowserIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Counted deliveries in progress, changed only through Interlocked; the two excluded
        /// message kinds never touch it.
        /// </summary>
        private static int _processingIncomingMessage = 0;
        /// <summary>
        /// First counted message of an overlapping run, used only in the trace line.
        /// </summary>
        private static StudyBrowserIncomingMessages _lastMessage;

        /// <summary>
        /// Public static flag that starts false.
        /// </summary>
        public static bool StartupCompleted = false;

        public static bool ProcessingIncomingMessage
        {
            get { return _processingIncomingMessage > 0; }
        }

        private StudyBrowserIncomingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Browser Incoming Mediator";
        }

        public void NotifyColleagues(StudyBrowserIncomingMessages message, object args, bool switchToUIThread = true)
        {
            StudyBrowserIncomingMessages copyMessage = message;
            // Queued through BeginInvoke when a UI dispatcher exists and the caller wants it;
            // otherwise delivery completes before this method returns.
            if (switchToUIThread && MediatorDispatcher.UIDispatcher != null)
            {
                MediatorDispatcher.UIDispatcher.BeginInvoke(new Action(() => InternalNotifyColleagues(copyMessage, args)));
            }
            else
                InternalNotifyColleagues(message, args);
        }

        private void InternalNotifyColleagues(StudyBrowserIncomingMessages message, object args)
        {
            try
            {
                // Leaving these two messages out keeps ProcessingIncomingMessage false while only
                // they are being delivered. For example, with nothing else running, an
                // UpdatedQueryResultsReceived delivery leaves the count at 0.
                if (message != StudyBrowserIncomingMessages.NextWorkItemRequested && message != StudyBrowserIncomingMessages.UpdatedQueryResultsReceived)
                {
                    // Atomic, so counts stay correct if deliveries run on several threads at once.
                    Interlocked.Increment(ref _processingIncomingMessage);
                    // Example: a counted message arrives while another is still open, the count
                    // becomes 2, and the trace reports the first one with Count = 2.
                    if (_processingIncomingMessage == 1)
                        _lastMessage = message;
                    else
                        System.Diagnostics.Trace.WriteLine(string.Format("Previous Messages Haven't Returned Yet:  {0} - Count = {1}", _lastMessage, _processingIncomingMessage));
                }

                IDirectedCall directedCall = args as IDirectedCall;
                // An argument asking for a direct call is executed instead of notifying
                // subscribers, and the finally block still runs.
                if (directedCall != null && directedCall.UseDirectCall)
                {
                    directedCall.Execute();
                    return;
                }
                else
                {
                    List<Callback> subscribers = new List<Callback>();

                    // Safely get the current set of subcribers for this message
                    lock (InternalListLock)
                    {
                        // The copy made under the lock lets callbacks change subscriptions without
                        // affecting this loop, and the lock is not held while they run.
                        if (InternalList.ContainsKey(message))
                            subscribers = new List<Callback>(InternalList[message]);
                    }

                    CheckDisplayMessage(message, args);

                    // Iterate over the subcribers and notify each one
                    foreach (var subscriber in subscribers)
                    {
                        try
                        {
                            // Each subscriber's exception is caught, so the rest are still
                            // notified.
                            subscriber.Action.Invoke(args);
                        }
                        catch { }
                        CheckDisplaySentMessage(message, subscriber);
                    }
                }
            }
            catch { }
            finally
            {
                // Repeats the opening test so that each counted delivery is decremented exactly
                // once and uncounted ones are never decremented.
                if (message != StudyBrowserIncomingMessages.NextWorkItemRequested && message != StudyBrowserIncomingMessages.UpdatedQueryResultsReceived)
                {
                    Interlocked.Decrement(ref _processingIncomingMessage);
                }
            }
        }
    }
}
