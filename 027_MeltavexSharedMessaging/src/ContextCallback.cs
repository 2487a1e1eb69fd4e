/*
 * Holds one context-scoped subscription, a callback plus an integer context, and compares two
 * subscriptions by both values.
 */
using System;

namespace Meltavex.Shared.Messaging
{
    public class ContextCallback : IEquatable<ContextCallback>
    {
        private int _context;
        private Action<object> _action;

        public Action<object> Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public int Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public bool Equals(ContextCallback other)
        {
            // Delegates compare by method and target, and a null other gives false because the
            // base reference comparison against null fails.
            return other != null ? (other.Context == Context) && (other.Action == Action) : base.Equals(other);
        }
    }
}
