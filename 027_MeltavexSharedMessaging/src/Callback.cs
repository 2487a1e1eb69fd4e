/*
 * Holds one mediator subscription, a callback plus an optional registrant type, and compares two
 * subscriptions by both values.
 */
using System;

namespace Meltavex.Shared.Messaging
{
    public class Callback : IEquatable<Callback>
    {
        private Action<object> _action;

        public Action<object> Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private Type _registrant;

        public Type RegistrantType
        {
            get { return _registrant; }
            set { _registrant = value; }
        }

        public bool Equals(Callback other)
        {
            // Actions compare by delegate equality (same method and target), and a null other
            // gives false through the base comparison.
            return other != null ? (other.RegistrantType == RegistrantType) && (other.Action == Action) : base.Equals(other);
        }
    }
}
