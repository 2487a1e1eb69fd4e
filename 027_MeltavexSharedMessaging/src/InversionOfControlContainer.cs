/*
 * Process-wide registry, reached through Instance, that maps a container context and a type to one
 * implementer object. Register stores an entry, Resolve looks one up, and Clear drops a whole
 * context.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Shared.Messaging
{
    public class InversionOfControlContainer
    {
        private readonly Dictionary<ContainerContextEnum, Dictionary<Type, object>> _keyValuePairs = new Dictionary<ContainerContextEnum, Dictionary<Type, object>>();
        private static readonly InversionOfControlContainer _instance = new InversionOfControlContainer();

        public static InversionOfControlContainer Instance { get {
            return _instance;
        } }

        public void Register<T>(ContainerContextEnum context, object implementer) where T : class
        {
            if (!_keyValuePairs.ContainsKey(context))
                _keyValuePairs[context] = new Dictionary<Type, object>();

            // A second registration of the same type in the same context replaces the first.
            _keyValuePairs[context][typeof(T)] = implementer;
        } // Register

        public T Resolve<T>(ContainerContextEnum context) where T : class
        {
            if (_keyValuePairs.ContainsKey(context))
            {
                var sub = _keyValuePairs[context];

                if (sub.ContainsKey(typeof(T)))
                    return sub[typeof(T)] as T;
            }

            return null;
        } // Resolve

        public void Clear(ContainerContextEnum context)
        {
            if (_keyValuePairs.ContainsKey(context))
                _keyValuePairs.Remove(context);
        } // Clear

    } // InversionOfControlContainer
}
