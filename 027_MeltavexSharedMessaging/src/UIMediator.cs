/*
 * Mediator whose notifications can be posted to the shared UI dispatcher through BeginInvoke or
 * run inline. It invokes every callback for the message while holding InternalListLock and
 * swallows the callbacks' exceptions.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Shared.Messaging
{
    public class UIMediator<T> : Mediator<T>
    {
        private int count;

        /// <summary>
        /// True while any UpdateInvokeMethod call is running, including inside callbacks, so a
        /// callback can tell it was reached from a notification.
        /// </summary>
        public bool ProcessingIncomingMessage { get { return count > 0;  } }

        public void NotifyColleagues(T message, int context, object args, bool switchToUIThread = true)
        {
            var copyMessage = message;
            var copyContext = context;
            var copyArgs = args;

            if (switchToUIThread && UIDispatcher != null)
            {
                UIDispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateInvokeMethod(copyMessage, copyContext, copyArgs); 
                }));
            }
            else 
                UpdateInvokeMethod(message, copyContext, copyArgs); 
        }

        private void UpdateInvokeMethod(T message, int context, object args)
        {
            try
            {
                // Incremented before the lock and decremented in finally, so the count returns to
                // its prior value even when something throws.
                count++;
                lock (InternalListLock)
                {
                    List<Callback> copy = new List<Callback>();
                    lock (InternalListLock)
                    {
                        if (InternalList.ContainsKey(message))
                            copy = new List<Callback>(InternalList[message]);
                    }

                    CheckDisplayMessage(message, args);
                    foreach (var item in copy)
                    {
                        try
                        {
                            // A throwing callback is skipped and the next one still runs.
                            item.Action(args);
                        }
                        catch { }

                        CheckDisplaySentMessage(message, item);
                    }
                }
            }
            catch { }
            finally
            {
                count--;
            }
        }
    }
}
