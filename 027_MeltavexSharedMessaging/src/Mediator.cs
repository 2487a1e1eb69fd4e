/*
 * Routes messages of key type T to every callback registered for them, optionally tagged with the
 * registering type. Register and Unregister add and remove a Callback under InternalListLock, and
 * ClearType removes all callbacks tagged with one type. NotifyColleagues runs the callbacks
 * outside the lock on a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Shared.Messaging
{
    public class Mediator<T> : MediatorDispatcher
    {
        protected readonly MultiDictionary<T, Callback> InternalList = new MultiDictionary<T, Callback>();
        protected readonly object InternalListLock = new object();
        protected bool WatchMessages;
        protected string MessagePrefix;

        public void Register(T message, Action<object> callback, Type objectType = null)
        {
            lock (InternalListLock)
            {
                InternalList.AddValue(message, new Callback
                {
                    Action = callback,
                    RegistrantType = objectType
                });
            }
        }

        public void Unregister(T message, Action<object> callback, Type objectType = null)
        {
            lock (InternalListLock)
            {
                // Passes a new Callback carrying the same action and type as at registration for
                // the dictionary to match and remove.
                InternalList.RemoveValue(message, new Callback
                {
                    Action = callback,
                    RegistrantType = objectType
                });
            }
        }

        public virtual void NotifyColleagues(T message, object args)
        {
            var copy = new List<Callback>();

            lock (InternalListLock)
            {
                if (InternalList.ContainsKey(message))
                {
                    CheckDisplayMessage(message, args);
                    // The snapshot taken under the lock lets a callback unregister itself or
                    // others during notification without changing the list being iterated.
                    copy = InternalList[message].ToList();
                }
            }

            foreach (var item in copy)
            {
                // An exception thrown here is not caught, so it stops the remaining callbacks and
                // reaches the caller.
                item.Action(args);
                CheckDisplaySentMessage(message, item);
            }
        }

        public void ClearType(T message, Type type)
        {
            lock (InternalListLock)
            {
                if (InternalList.ContainsKey(message))
                {
                    // The reverse loop keeps indices valid as RemoveAt shifts later items down.
                    for (var i = InternalList[message].Count - 1; i >= 0; i--)
                    {
                        // Compares Type references, so passing null removes the callbacks
                        // registered without a type.
                        if (InternalList[message][i].RegistrantType == type)
                            InternalList[message].RemoveAt(i);
                    }
                }
            }

        } // ClearType

        protected void CheckDisplayMessage(T message, object args)
        {
            if (!WatchMessages)
                return;
        }

        protected void CheckDisplaySentMessage(T message, Callback callback)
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
