/*
 * Presents the values of an AT element as a list of VrDictionary.Tags. Each tag is stored as a
 * uint in the element's ValuesLocal list and cast back to the enum on the way out. The constructor
 * accepts only elements whose VR is AT, and no value is validated on insert or set. Most members
 * come in pairs, an explicit interface implementation and a public method with the same body.
 * Enumeration goes through the nested TagListEnumerator over the element's value enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class TagList : IList<VrDictionary.Tags>
    {
        private Element fe;
        public Element BaseElement
        {
            get { return fe; }
        }
        /// <summary>
        /// Throws IncompatibleTypeException for any VR other than AT, so every list built here sits
        /// on an attribute-tag element.
        /// </summary>
        public TagList(Element e)
        {
            if (e.VR != VR.AT)
                throw new IncompatibleTypeException();
            fe = e;
        }

        #region IList<VrDictionary.Tags> Members

        /// <summary>
        /// The tag is cast to uint before the lookup, matching the form in which Add, Insert and
        /// the indexer store it.
        /// </summary>
        int IList<VrDictionary.Tags>.IndexOf(VrDictionary.Tags item)
        {
            return fe.ValuesLocal.IndexOf((uint)item);
        }

        void IList<VrDictionary.Tags>.Insert(int index, VrDictionary.Tags item)
        {
            fe.ValuesLocal.Insert(index, (uint)item);
        }

        void IList<VrDictionary.Tags>.RemoveAt(int index)
        {
            fe.ValuesLocal.RemoveAt(index);
        }

        VrDictionary.Tags IList<VrDictionary.Tags>.this[int index]
        {
            get
            {
                // Casts the stored value straight back to the enum.
                return (VrDictionary.Tags)fe.ValuesLocal[index];
            }
            set
            {
                fe.ValuesLocal[index] = (uint)value;
            }
        }

        #endregion


        #region ICollection<VrDictionary.Tags> Members

        void ICollection<VrDictionary.Tags>.Add(VrDictionary.Tags item)
        {
            fe.ValuesLocal.Add((uint)item);
        }

        void ICollection<VrDictionary.Tags>.Clear()
        {
            fe.ValuesLocal.Clear();
        }

        bool ICollection<VrDictionary.Tags>.Contains(VrDictionary.Tags item)
        {
            return fe.ValuesLocal.Contains((uint)item);
        }

        /// <summary>
        /// Writes the values one after another starting at arrayIndex. The index starts one below
        /// arrayIndex and is incremented before each write, so with arrayIndex 2 and three tags,
        /// slots 2, 3 and 4 are filled. The array size isn't checked first: a short array throws
        /// IndexOutOfRangeException at the first slot past its end, after the earlier slots have
        /// been written.
        /// </summary>
        void ICollection<VrDictionary.Tags>.CopyTo(VrDictionary.Tags[] array, int arrayIndex)
        {
            IEnumerator en = fe.ValuesLocal.GetEnumerator();
            int index = arrayIndex - 1;
            while (en.MoveNext())
            {
                array[++index] = (VrDictionary.Tags)en.Current;
            }
        }

        int ICollection<VrDictionary.Tags>.Count
        {
            get { return fe.ValuesLocal.Count; }
        }

        bool ICollection<VrDictionary.Tags>.IsReadOnly
        {
            get { return fe.ValuesLocal.IsReadOnly; }
        }

        /// <summary>
        /// Contains is checked first so that the return value tells whether a value was removed.
        /// </summary>
        bool ICollection<VrDictionary.Tags>.Remove(VrDictionary.Tags item)
        {
            if (fe.ValuesLocal.Contains((uint)item))
            {
                fe.ValuesLocal.Remove((uint)item);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<VrDictionary.Tags> Members

        IEnumerator<VrDictionary.Tags> IEnumerable<VrDictionary.Tags>.GetEnumerator()
        {
            return new TagListEnumerator(fe);
        }

        /// <summary>
        /// Works like StringListEnumerator, but casts each value to the enum instead of calling
        /// ToString.
        /// </summary>
        internal class TagListEnumerator : IEnumerator<VrDictionary.Tags>
        {
            private Element fe;
            private IEnumerator ien;
            public TagListEnumerator(Element e)
            {
                fe = e;
                ien = fe.GetValueEnumerator();
            }

            #region IEnumerator<VrDictionary.Tags> Members

            VrDictionary.Tags IEnumerator<VrDictionary.Tags>.Current
            {
                get { return (VrDictionary.Tags)ien.Current; }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Clears both references, so the enumerator is unusable after disposal.
            /// </summary>
            void IDisposable.Dispose()
            {
                ien = null;
                fe = null;
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return (VrDictionary.Tags)ien.Current; }
            }

            bool IEnumerator.MoveNext()
            {
                return ien.MoveNext();
            }

            void IEnumerator.Reset()
            {
                ien.Reset();
            }

            #endregion
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TagListEnumerator(fe);
        }

        #endregion

        #region IList<VrDictionary.Tags> Members

        public int IndexOf(VrDictionary.Tags item)
        {
            return fe.ValuesLocal.IndexOf((uint)item);
        }

        public void Insert(int index, VrDictionary.Tags item)
        {
            fe.ValuesLocal.Insert(index, (uint)item);
        }

        public void RemoveAt(int index)
        {
            fe.ValuesLocal.RemoveAt(index);
        }

        public VrDictionary.Tags this[int index]
        {
            get
            {
                return (VrDictionary.Tags)fe.ValuesLocal[index];
            }
            set
            {
                fe.ValuesLocal[index] = (uint)value;
            }
        }

        #endregion

        #region ICollection<VrDictionary.Tags> Members

        /// <summary>
        /// Stores the tag as a uint, the same form that IndexOf, Contains and Remove look for.
        /// </summary>
        public void Add(VrDictionary.Tags item)
        {
            fe.ValuesLocal.Add((uint)item);
        }

        public void Clear()
        {
            fe.ValuesLocal.Clear();
        }

        public bool Contains(VrDictionary.Tags item)
        {
            return fe.ValuesLocal.Contains((uint)item);
        }

        /// <summary>
        /// Fills the array in the same order as the explicit CopyTo above, with the same lack of an
        /// upfront size check.
        /// </summary>
        public void CopyTo(VrDictionary.Tags[] array, int arrayIndex)
        {
            IEnumerator en = fe.ValuesLocal.GetEnumerator();
            int index = arrayIndex - 1;
            while (en.MoveNext())
            {
                array[++index] = (VrDictionary.Tags)en.Current;
            }
        }

        public int Count
        {
            get { return fe.ValuesLocal.Count; }
        }

        public bool IsReadOnly
        {
            get { return fe.ValuesLocal.IsReadOnly; }
        }

        public bool Remove(VrDictionary.Tags item)
        {
            if (fe.ValuesLocal.Contains((uint)item))
            {
                fe.ValuesLocal.Remove((uint)item);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<VrDictionary.Tags> Members

        /// <summary>
        /// Returns a new enumerator on each call, positioned before the first value.
        /// </summary>
        public IEnumerator<VrDictionary.Tags> GetEnumerator()
        {
            return new TagListEnumerator(fe);
        }

        #endregion
    }
}
