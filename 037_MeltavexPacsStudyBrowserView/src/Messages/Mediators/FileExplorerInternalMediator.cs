/*
 * Single shared mediator for FileExplorerInternalMessages, delivering messages to subscribers on
 * the UI dispatcher unless told otherwise. NotifyColleagues picks the thread.
 * InternalNotifyColleagues counts the delivery in a static field, runs an IDirectedCall argument
 * in place of subscribers when asked, and otherwise invokes a snapshot of the subscriber list one
 * by one. The count drops in finally, and ProcessingIncomingMessage exposes it to callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;

using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class FileExplorerInternalMediator : Mediator<FileExplorerInternalMessages>
    {
        private static readonly FileExplorerInternalMediator _Instance = new FileExplorerInternalMediator();
        public static FileExplorerInternalMediator Instance
        {
            get
            {
                return _Instance;
            }
        }
        /// <summary>
        /// Deliveries in progress; a value of 2 or more means one started before another finished.
        /// </summary>
        private static int _processingIncomingMessage = 0;
        /// <summary>
        /// First message of an overlapping run, kept only for the trace output.
        /// </summary>
        private static FileExplorerInternalMessages _lastMessage;

        public static bool ProcessingIncomingMessage
        {
            get { return _processingIncomingMessage > 0; }
        }

        private FileExplorerInternalMediator()
        {
            WatchMessages = false;
            MessagePrefix = "File Explorer Internal Mediator";
        }

        public void NotifyColleagues(FileExplorerInternalMessages message, object args, bool switchToUIThread = true)
        {
            FileExplorerInternalMessages copyMessage = message;
            // With switchToUIThread true and a dispatcher present, the call is queued through
            // BeginInvoke; otherwise it runs synchronously on this thread.
            if (switchToUIThread && MediatorDispatcher.UIDispatcher != null)
            {
                MediatorDispatcher.UIDispatcher.BeginInvoke(new Action(() => InternalNotifyColleagues(copyMessage, args)));
            }
            else
                InternalNotifyColleagues(message, args);
        }

        private void InternalNotifyColleagues(FileExplorerInternalMessages message, object args)
        {
            try
            {
                _processingIncomingMessage++;
                // Only the first delivery records _lastMessage; nested ones log the count instead,
                // e.g. Count = 3 when two earlier deliveries are still open.
                if (_processingIncomingMessage == 1)
                    _lastMessage = message;
                else
                    System.Diagnostics.Trace.WriteLine(string.Format("Previous Messages Haven't Returned Yet:  {0} - Count = {1}", _lastMessage, _processingIncomingMessage));

                IDirectedCall directedCall = args as IDirectedCall;
                // When the argument asks for a direct call, its Execute runs and no subscriber is
                // notified.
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
                        // The list is copied while locked, so subscriptions changed by a callback
                        // take effect from the next message, not this loop.
                        if (InternalList.ContainsKey(message))
                            subscribers = new List<Callback>(InternalList[message]);
                    }

                    CheckDisplayMessage(message, args);

                    // Iterate over the subcribers and notify each one
                    foreach (var subscriber in subscribers)
                    {
                        try
                        {
                            // Failures are caught per subscriber, so one throwing callback does
                            // not block the ones after it.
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
                // Reached after both the normal loop and the early return, keeping the counter
                // balanced.
                _processingIncomingMessage--;
            }
        }
    }
}
