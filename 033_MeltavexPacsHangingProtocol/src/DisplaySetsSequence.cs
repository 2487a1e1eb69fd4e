/*
 * Wraps a private List of DisplaySetDefinition behind IList and forwards every list member to it.
 * Clone builds a new sequence from each display set's own Clone, in the original order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Pacs.HangingProtocol
{
    public class DisplaySetsSequence : IList<DisplaySetDefinition>, ICloneable
    {
        /// <summary>
        /// Set once in the constructor with no way to replace it, so the forwarding members never
        /// meet a null list.
        /// </summary>
        private List<DisplaySetDefinition> _displaySets;

        public DisplaySetsSequence()
        {
            _displaySets = new List<DisplaySetDefinition>();
        }
        #region IList Implementation
        public int Count
        {
            get { return _displaySets.Count; }
        }

        public bool IsReadOnly
        {
            get { return ((ICollection<DisplaySetDefinition>)_displaySets).IsReadOnly; }
        }

        public void Add(DisplaySetDefinition item)
        {
            _displaySets.Add(item);
        }

        public void Clear()
        {
            _displaySets.Clear();
        }

        /// <summary>
        /// DisplaySetDefinition overrides Equals with a value comparison, so Contains, IndexOf and
        /// Remove match a structurally equal set. Remove takes the first such match, which need not
        /// be the same instance.
        /// </summary>
        public bool Contains(DisplaySetDefinition item)
        {
            return _displaySets.Contains(item);
        }

        public void CopyTo(DisplaySetDefinition[] array, int arrayIndex)
        {
            _displaySets.CopyTo(array, arrayIndex);
        }

        public int IndexOf(DisplaySetDefinition item)
        {
            return _displaySets.IndexOf(item);
        }

        public void Insert(int index, DisplaySetDefinition item)
        {
            _displaySets.Insert(index, item);
        }

        public bool Remove(DisplaySetDefinition item)
        {
            return _displaySets.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _displaySets.RemoveAt(index);
        }

        public IEnumerator<DisplaySetDefinition> GetEnumerator()
        {
            return _displaySets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public DisplaySetDefinition this[int index]
        {
            // An out-of-range index throws ArgumentOutOfRangeException from the inner list.
            get { return _displaySets[index]; }
            set { _displaySets[index] = value; }
        }

        /// <summary>
        /// The result holds new DisplaySetDefinition instances with their own sequences, so
        /// replacing or editing their scalar settings leaves the source's sets as they were.
        /// </summary>
        public DisplaySetsSequence Clone()
        {
            DisplaySetsSequence displaySets = new DisplaySetsSequence();
            foreach (DisplaySetDefinition displaySet in this)
            {
                displaySets.Add(displaySet.Clone());
            }
            return displaySets;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
