/*
 * Context mediator whose notifications can be posted to the shared UI dispatcher. NotifyColleagues
 * either queues UpdateInvokeMethod through BeginInvoke and returns at once, or runs it on the
 * calling thread when switching is off or no dispatcher is set. UpdateInvokeMethod then runs the
 * callbacks whose context matches while holding InternalListLock.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Shared.Messaging
{
    public class UIContextMediator<T> : ContextMediator<T>
    {
        /// <summary>
        /// A three-argument call binds to the base NotifyColleagues, because C# prefers the
        /// overload that needs no default argument, so switchToUIThread must be passed to reach
        /// this one.
        /// </summary>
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
                lock (InternalListLock)
                {
                    List<ContextCallback> copy = new List<ContextCallback>();
                    lock (InternalListLock)
                    {
                        if (InternalList.ContainsKey(message))
                            copy = new List<ContextCallback>(InternalList[message]);
                    }

                    CheckDisplayMessage(message, args);

                    foreach (var item in copy)
                    {
                        if (item.Context == context)
                        {
                            try
                            {
                                // Each callback's exception is swallowed, so one failing callback
                                // does not stop the others.
                                item.Action(args);
                            }
                            catch { }
                            CheckDisplaySentMessage(message, item);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
