/*
 * Presents the values of a UL or SL element as an IList<long>. Each long is converted to UInt32 on
 * the way in, and each stored value is widened back to Int64 on the way out. Every list operation
 * is forwarded to the element's ValuesLocal collection, so the wrapper holds no values of its own
 * and reflects changes made on the element. The interface members appear twice, explicitly and
 * publicly, with the same bodies. Enumeration goes through the element's GetValueEnumerator via
 * the nested LongListEnumerator rather than through ValuesLocal.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// SL and UL tags
    /// </summary>
    public sealed class LongList : IList<long>, ICollection<long>, IEnumerable<long>
    {
        private Element _element;

        public Element BaseElement
        {
            get { return _element; }
        }

        public LongList(Element e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Any other VR is refused with IncompatibleTypeException, since every conversion below
            // assumes 32-bit values.
            if ((e.VR != VR.UL) && (e.VR != VR.SL)) throw new IncompatibleTypeException();
            _element = e;
        }

        int IList<long>.IndexOf(long item)
        {
            // Convert.ToUInt32 throws OverflowException for an item below 0 or above 4294967295,
            // so such an item raises an exception here instead of being searched for.
            return _element.ValuesLocal.IndexOf((UInt32)Convert.ToUInt32(item));
        }

        void IList<long>.Insert(int index, long item)
        {
            _element.ValuesLocal.Insert(index, Convert.ToUInt32(item));
        }

        void IList<long>.RemoveAt(int index)
        {
            _element.ValuesLocal.RemoveAt(index);
        }

        long IList<long>.this[int index]
        {
            get
            {
                // Stored values are widened with Convert.ToInt64, so 4294967295 reads back as
                // 4294967295.
                return Convert.ToInt64(_element.ValuesLocal[index]);
            }
            set
            {
                _element.ValuesLocal[index] = Convert.ToUInt32(value);
            }
        }

        void ICollection<long>.Add(long item)
        {
            _element.ValuesLocal.Add(Convert.ToUInt32(item));
        }

        void ICollection<long>.Clear()
        {
            _element.ValuesLocal.Clear();
        }

        bool ICollection<long>.Contains(long item)
        {
            // The item is turned into its stored UInt32 form before comparing, under the same
            // range rule as IndexOf.
            uint i = Convert.ToUInt32(item);
            return _element.ValuesLocal.Contains(i);
        }

        void ICollection<long>.CopyTo(long[] array, int arrayIndex)
        {
            // Starting at -1 with a pre-increment puts the first enumerated value at array[0].
            int i = -1;

            IEnumerator ie = _element.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
            while(ie.MoveNext())
            {
                uint u = (uint)ie.Current;
                array[++i] = Convert.ToInt64(u);
            }
        }

        int ICollection<long>.Count
        {
            get { return _element.ValuesLocal.Count; }
        }


        bool ICollection<long>.IsReadOnly
        {
            get { return _element.ValuesLocal.IsReadOnly; }
        }

        bool ICollection<long>.Remove(long item)
        {
            uint i = Convert.ToUInt32(item);
            // Contains is checked first so the return value tells whether the value was present
            // before the removal.
            if (_element.ValuesLocal.Contains(i))
            {
                _element.ValuesLocal.Remove(i);
                return true;
            }

            return false;          
        }

        IEnumerator<long> IEnumerable<long>.GetEnumerator()
        {
            return new LongListEnumerator(_element);
        }



        IEnumerator IEnumerable.GetEnumerator()
        {
            return new LongListEnumerator(_element);
        }

        /// <summary>
        /// The public members below repeat the explicit ones above, with the same UInt32
        /// conversions and OverflowException range.
        /// </summary>
        public int IndexOf(long item)
        {
            return _element.ValuesLocal.IndexOf((UInt32)Convert.ToUInt32(item));
        }

        public void Insert(int index, long item)
        {
            _element.ValuesLocal.Insert(index, Convert.ToUInt32(item));
        }

        public void RemoveAt(int index)
        {
            _element.ValuesLocal.RemoveAt(index);
        }

        public long this[int index]
        {
            get
            {
                return Convert.ToInt64(_element.ValuesLocal[index]);
            }
            set
            {
                _element.ValuesLocal[index] = Convert.ToUInt32(value);
            }
        }

        public void Add(long item)
        {
            _element.ValuesLocal.Add(Convert.ToUInt32(item));
        }

        public void Clear()
        {
            _element.ValuesLocal.Clear();
        }

        public bool Contains(long item)
        {
            uint i = Convert.ToUInt32(item);
            return _element.ValuesLocal.Contains(i);
        }

        public void CopyTo(long[] array, int arrayIndex)
        {
            int i = -1;

            IEnumerator ie = _element.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
            while(ie.MoveNext())
            {
                uint u = (uint)ie.Current;
                array[++i] = Convert.ToInt64(u);
            }
        }

        public int Count
        {
            get { return _element.ValuesLocal.Count; }
        }


        public bool IsReadOnly
        {
            get { return _element.ValuesLocal.IsReadOnly; }
        }

        public bool Remove(long item)
        {
            uint i = Convert.ToUInt32(item);
            if (_element.ValuesLocal.Contains(i))
            {
                _element.ValuesLocal.Remove(i);
                return true;
            }

            return false;
        }

        public IEnumerator<long> GetEnumerator()
        {
            return new LongListEnumerator(_element);
        }

        #region "LongListEnumerator class"

        /// <summary>
        /// Adapts the element's untyped value enumerator to IEnumerator&lt;long&gt;. Each Current
        /// is converted with Convert.ToInt64, and MoveNext and Reset are passed straight through.
        /// </summary>
        internal class LongListEnumerator : IEnumerator<long>
        {
            private Element _element;
            private IEnumerator _valueEnumerator;
                      

            public LongListEnumerator(Element e)
            {
                _element = e;
                _valueEnumerator = _element.GetValueEnumerator();
            }

            long IEnumerator<long>.Current
            {
                get { return Convert.ToInt64(_valueEnumerator.Current); }
            }

            void IDisposable.Dispose()
            {
                // Once both references are null, any later MoveNext, Reset or Current call on this
                // enumerator throws NullReferenceException.
                _valueEnumerator = null;
                _element = null;
            }

            object IEnumerator.Current
            {
                get { return Convert.ToInt64(_valueEnumerator.Current); }
            }

            bool IEnumerator.MoveNext()
            {
                return _valueEnumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                _valueEnumerator.Reset();
            }
        }

        #endregion
    }
}
