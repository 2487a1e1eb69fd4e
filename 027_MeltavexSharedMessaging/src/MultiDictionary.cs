using System.Collections.Generic;

namespace Meltavex.Shared.Messaging
{
    /// <summary>
    /// A dictionary that holds a list of values under each key, in the order they were added.
    /// </summary>
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void AddValue(TKey key, TValue value)
        {
            List<TValue> values;
            if (!TryGetValue(key, out values))
            {
                values = new List<TValue>();
                Add(key, values);
            }

            values.Add(value);
        }

        /// <summary>
        /// Removes the first value equal to the given one; the key stays, even with no values left.
        /// </summary>
        public void RemoveValue(TKey key, TValue value)
        {
            List<TValue> values;
            if (TryGetValue(key, out values))
                values.Remove(value);
        }
    }
}
