/*
 * Wraps a private List of layout pairs and forwards every IList member to it unchanged, so order,
 * indexing, null entries and duplicates behave as in List. The one addition is Clone, which builds
 * a new sequence holding a clone of each pair in the same order, so changes to the copy's pairs do
 * not reach the original's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.Models
{
    public class LayoutsSequence : IList<DisplaySetPresentationGroupPair>, ICloneable
    {
        private List<DisplaySetPresentationGroupPair> _impl;

        public LayoutsSequence()
        {
            _impl = new List<DisplaySetPresentationGroupPair>();
        }

        public int Count
        {
            get { return _impl.Count; }
        }

        public bool IsReadOnly
        {
            // List implements IsReadOnly only explicitly, hence the cast; for a List it is false.
            get { return ((ICollection<DisplaySetPresentationGroupPair>)_impl).IsReadOnly; }
        }

        public void Add(DisplaySetPresentationGroupPair item)
        {
            _impl.Add(item);
        }

        public void Clear()
        {
            _impl.Clear();
        }

        public bool Contains(DisplaySetPresentationGroupPair item)
        {
            // Contains, IndexOf and Remove find items through the pairs' overridden Equals, so a
            // different instance with the same number and layouts counts as a match.
            return _impl.Contains(item);
        }

        public void CopyTo(DisplaySetPresentationGroupPair[] array, int arrayIndex)
        {
            _impl.CopyTo(array, arrayIndex);
        }

        public int IndexOf(DisplaySetPresentationGroupPair item)
        {
            return _impl.IndexOf(item);
        }

        public void Insert(int index, DisplaySetPresentationGroupPair item)
        {
            _impl.Insert(index, item);
        }

        public bool Remove(DisplaySetPresentationGroupPair item)
        {
            return _impl.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _impl.RemoveAt(index);
        }

        public IEnumerator<DisplaySetPresentationGroupPair> GetEnumerator()
        {
            return _impl.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public DisplaySetPresentationGroupPair this[int index]
        {
            get { return _impl[index]; }
            set { _impl[index] = value; }
        }

        public LayoutsSequence Clone()
        {
            var clone = new LayoutsSequence();

            // A null entry would throw here, since each pair is cloned through its own Clone.
            foreach (DisplaySetPresentationGroupPair pair in this)
            {
                clone.Add(pair.Clone());
            }

            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
