/*
 * Routes messages of key type T to callbacks registered under an integer context. Register appends
 * a ContextCallback to the message's list, Unregister and ClearContext drop entries by context,
 * and NotifyColleagues invokes only callbacks whose context matches. Every read and change of
 * InternalList happens under InternalListLock, while the callbacks run outside it on a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Shared.Messaging
{
    public class ContextMediator<T> : MediatorDispatcher
    {
        protected readonly MultiDictionary<T, ContextCallback> InternalList = new MultiDictionary<T, ContextCallback>();
        protected readonly object InternalListLock = new object();
        protected bool WatchMessages;
        protected string MessagePrefix;

        public void Register(T message, int context, Action<object> callback)
        {
            lock (InternalListLock)
            {
                InternalList.AddValue(message, new ContextCallback {
                                                                                Action = callback,
                                                                                Context = context
                                                                            });
            }
        }

        public void Unregister(T message, int context)
        {
            lock (InternalListLock)
            {
                // Removes every callback for this message that has the given context, whatever its
                // action, and leaves an unregistered message untouched.
                if (InternalList.ContainsKey(message))
                    InternalList[message].RemoveAll(k => k.Context == context);
            }
        }

        public virtual void NotifyColleagues(T message, int context, object args)
        {
            // Stays empty when the message has no registrations, so the loop below does nothing.
            var copy = new List<ContextCallback>();

            lock (InternalListLock)
            {
                if (InternalList.ContainsKey(message))
                {
                    CheckDisplayMessage(message, args);
                    // The snapshot is taken under the lock so that callbacks can register or
                    // unregister while running without altering the list being iterated.
                    copy = InternalList[message].ToList();
                }
            }

            foreach (var item in copy)
            {
                // For example, callbacks with contexts 0 and 3, notified with context 3, run only
                // the second.
                if (item.Context == context)
                    item.Action(args);

                CheckDisplaySentMessage(message, item);
            }
        }

        public void ClearContext(T message, int context)
        {
            lock (InternalListLock)
            {
                if (InternalList.ContainsKey(message))
                {
                    // Walks backwards so that RemoveAt does not shift indices still to be visited.
                    for (var i = InternalList[message].Count - 1; i >= 0; i--)
                    {
                        if (InternalList[message][i].Context == context)
                            InternalList[message].RemoveAt(i);
                    }
                }
            }
        }

        protected void CheckDisplayMessage(T message, object args)
        {
            if (!WatchMessages)
                return;
        }

        protected void CheckDisplaySentMessage(T message, ContextCallback callback)
        {
            if (!WatchMessages)
                return;
        }

        public void TurnOnMessageDebugging()
        {
            WatchMessages = true;
        }
    }
}
