/*
 * Presents the values of a UI-valued Element as a list of AbstractSyntax objects. The class holds
 * nothing but the element, and every member reads or writes through _element.ValuesLocal. An item
 * is stored as its AsString text. A stored value is turned back into an AbstractSyntax by passing
 * its ToString result to WellKnownASNs.GetOrCreatePrivateASN. Each IList and ICollection member
 * appears twice, once as an explicit interface implementation and once as a public shortcut, with
 * the same body. Enumeration goes through a nested enumerator that wraps the element's own value
 * enumerator and converts each value the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class AbstractSyntaxList : IList<AbstractSyntax>, IEnumerable<AbstractSyntax>
    {
        /// <summary>
        /// Walks the element's values through GetValueEnumerator and converts each one only when
        /// Current is read, so Current must follow a MoveNext that returned true, as with any
        /// IEnumerator.
        /// </summary>
        internal class AbstractSyntaxEnumerator : IEnumerator<AbstractSyntax>
        {
            Element _element;
            IEnumerator _enumerator;

            public AbstractSyntaxEnumerator(Element e)
            {
                _element = e;
                _enumerator = _element.GetValueEnumerator();
            }

            AbstractSyntax IEnumerator<AbstractSyntax>.Current
            {
                get { return WellKnownASNs.GetOrCreatePrivateASN(_enumerator.Current.ToString()); }
            }

            void IDisposable.Dispose()
            {
                // Dispose only drops the references, so afterwards MoveNext, Reset and Current
                // throw NullReferenceException.
                _element = null;
                _enumerator = null;
            }

            Object IEnumerator.Current
            {
                get { return WellKnownASNs.GetOrCreatePrivateASN(_enumerator.Current.ToString()); }
            }

            bool IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            void IEnumerator.Reset()
            {
                _enumerator.Reset();
            }
        } // class AbstractSyntaxEnumerator

        private Element _element;

        public AbstractSyntaxList(Element e)
        {
            // Only elements of VR UI are accepted, since every value is read back as a UID string.
            // A null element throws ArgumentNullException and any other VR throws
            // IncompatibleTypeException.
            if (e == null) throw new ArgumentNullException("e");
            if (e.VR != VR.UI) throw new IncompatibleTypeException();
            _element = e;
        }

        #region IList
        int IList<AbstractSyntax>.IndexOf(AbstractSyntax item)
        {
            // Lookups compare by the item's AsString text, so two distinct AbstractSyntax objects
            // with the same text count as equal. A null item throws NullReferenceException here
            // and in every member that reads AsString.
            return _element.ValuesLocal.IndexOf(item.AsString);
        }

        void IList<AbstractSyntax>.Insert(int index, AbstractSyntax item)
        {
            _element.ValuesLocal.Insert(index, item.AsString);
        }

        void IList<AbstractSyntax>.RemoveAt(int index)
        {
            _element.ValuesLocal.RemoveAt(index);
        }

        AbstractSyntax IList<AbstractSyntax>.this[int index]
        {
            get { return WellKnownASNs.GetOrCreatePrivateASN(_element.ValuesLocal[index].ToString()); }
            set { _element.ValuesLocal[index] = value.AsString; }
        }
        #endregion

        #region ICollection
        void ICollection<AbstractSyntax>.Add(AbstractSyntax item)
        {
            _element.ValuesLocal.Add(item.AsString);
        }

        void ICollection<AbstractSyntax>.Clear()
        {
            _element.ValuesLocal.Clear();
        }

        bool ICollection<AbstractSyntax>.Contains(AbstractSyntax item)
        {
            return _element.ValuesLocal.Contains(item.AsString);
        }

        void ICollection<AbstractSyntax>.CopyTo(AbstractSyntax[] array, int arrayIndex)
        {
            // Values come from ValuesLocal's ranged enumerator, given arrayIndex and the array
            // length. Each value is converted with GetOrCreatePrivateASN and written into array
            // with i stepping 0, 1, 2 and onward.
            IEnumerator en = _element.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
            int i = -1;
            while (en.MoveNext())
                array[++i] = WellKnownASNs.GetOrCreatePrivateASN(en.Current.ToString());
        }

        int ICollection<AbstractSyntax>.Count
        {
            get { return _element.ValuesLocal.Count; }
        }

        bool ICollection<AbstractSyntax>.IsReadOnly
        {
            get { return _element.ValuesLocal.IsReadOnly; }
        }

        bool ICollection<AbstractSyntax>.Remove(AbstractSyntax item)
        {
            // Contains is checked first so that an absent item returns false without Remove being
            // called.
            if (_element.ValuesLocal.Contains(item.AsString))
            {
                _element.ValuesLocal.Remove(item.AsString);
                return true;
            }
            return false;
        }
        #endregion

        #region IEnumerable
        IEnumerator<AbstractSyntax> IEnumerable<AbstractSyntax>.GetEnumerator()
        {
            return new AbstractSyntaxEnumerator(_element);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new AbstractSyntaxEnumerator(_element);
        }

        #endregion

        #region IList shortcuts
        public int IndexOf(AbstractSyntax item)
        {
            return _element.ValuesLocal.IndexOf(item.AsString);
        }

        public void Insert(int index, AbstractSyntax item)
        {
            _element.ValuesLocal.Insert(index, item.AsString);
        }

        public void RemoveAt(int index)
        {
            _element.ValuesLocal.RemoveAt(index);
        }

        public AbstractSyntax this[int index]
        {
            // Each read fetches or creates an AbstractSyntax from the stored string. The setter
            // stores only value.AsString, so a null value throws NullReferenceException.
            get { return WellKnownASNs.GetOrCreatePrivateASN(_element.ValuesLocal[index].ToString()); }
            set { _element.ValuesLocal[index] = value.AsString; }
        }
        #endregion

        #region ICollection shortcuts
        public void Add(AbstractSyntax item)
        {
            _element.ValuesLocal.Add(item.AsString);
        }

        public void Clear()
        {
            _element.ValuesLocal.Clear();
        }

        public bool Contains(AbstractSyntax item)
        {
            return _element.ValuesLocal.Contains(item.AsString);
        }

        public void CopyTo(AbstractSyntax[] array, int arrayIndex)
        {
            IEnumerator en = _element.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
            int i = -1;
            while (en.MoveNext())
                array[++i] = WellKnownASNs.GetOrCreatePrivateASN(en.Current.ToString());
        }

        public int Count
        {
            get { return _element.ValuesLocal.Count; }
        }

        public bool IsReadOnly
        {
            get { return _element.ValuesLocal.IsReadOnly; }
        }

        public bool Remove(AbstractSyntax item)
        {
            if (_element.ValuesLocal.Contains(item.AsString))
            {
                _element.ValuesLocal.Remove(item.AsString);
                return true;
            }
            return false;
        }
        #endregion

        #region IEnumerable shortcuts

        public IEnumerator<AbstractSyntax> GetEnumerator()
        {
            return new AbstractSyntaxEnumerator(_element);
        }
        #endregion
    } // AbstractSyntaxList
} // Meltavex.Common.DicomData.Iod
