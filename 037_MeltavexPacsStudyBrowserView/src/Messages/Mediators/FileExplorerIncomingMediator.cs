/*
 * Single shared mediator for FileExplorerIncomingMessages that delivers each message to its
 * subscribers, by default on the UI dispatcher. NotifyColleagues chooses the thread and
 * InternalNotifyColleagues does the delivery. Delivery raises a static in-flight counter, then
 * either runs an IDirectedCall argument directly or calls every subscriber from a snapshot of the
 * base class's list. The counter is lowered in finally, and ProcessingIncomingMessage reports
 * whether any delivery is still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;

using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class FileExplorerIncomingMediator : Mediator<FileExplorerIncomingMessages>
    {
        private static readonly FileExplorerIncomingMediator _Instance = new FileExplorerIncomingMediator();
        public static FileExplorerIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Number of deliveries currently inside InternalNotifyColleagues; above 1 means deliveries
        /// overlap, for example when a subscriber sends another message synchronously.
        /// </summary>
        private static int _processingIncomingMessage = 0;
        /// <summary>
        /// Message that opened the current run of overlapping deliveries, used only in the trace
        /// line.
        /// </summary>
        private static FileExplorerIncomingMessages _lastMessage;

        public static bool ProcessingIncomingMessage
        {
            get { return _processingIncomingMessage > 0; }
        }

        private FileExplorerIncomingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "File Explorer Incoming Mediator";
        }

        public void NotifyColleagues(FileExplorerIncomingMessages message, object args, bool switchToUIThread = true)
        {
            FileExplorerIncomingMessages copyMessage = message;
            // Queued on the UI dispatcher when one exists; otherwise, or when the caller passes
            // false, delivery runs on the calling thread before this returns.
            if (switchToUIThread && MediatorDispatcher.UIDispatcher != null)
            {
                MediatorDispatcher.UIDispatcher.BeginInvoke(new Action(() => InternalNotifyColleagues(copyMessage, args)));
            }
            else
                InternalNotifyColleagues(message, args);
        }

        private void InternalNotifyColleagues(FileExplorerIncomingMessages message, object args)
        {
            try
            {
                _processingIncomingMessage++;
                // Example: A arrives (count 1, _lastMessage = A); a subscriber sends B
                // synchronously, count becomes 2 and the trace reports A with Count = 2.
                if (_processingIncomingMessage == 1)
                    _lastMessage = message;
                else
                    System.Diagnostics.Trace.WriteLine(string.Format("Previous Messages Haven't Returned Yet:  {0} - Count = {1}", _lastMessage, _processingIncomingMessage));

                IDirectedCall directedCall = args as IDirectedCall;
                // A directed call with UseDirectCall set replaces subscriber delivery entirely,
                // and the finally block still lowers the counter.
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
                        // Copying under the lock lets callbacks subscribe or unsubscribe without
                        // changing this loop, and keeps the lock released while they run.
                        if (InternalList.ContainsKey(message))
                            subscribers = new List<Callback>(InternalList[message]);
                    }

                    CheckDisplayMessage(message, args);

                    // Iterate over the subcribers and notify each one
                    foreach (var subscriber in subscribers)
                    {
                        try
                        {
                            // An exception from one subscriber is caught here, so the remaining
                            // subscribers are still called.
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
                // Runs on every path, including the directed-call return, so each increment is
                // matched.
                _processingIncomingMessage--;
            }
        }
    }
}
