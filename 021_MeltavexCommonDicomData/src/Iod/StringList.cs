/*
 * Presents the values of one multi-valued element as an IList<string>, working directly on the
 * element's ValuesLocal list so that no separate copy is kept. Adds, inserts and indexer writes
 * first pass through Validate, which limits each value's length by the element's VR. Reads,
 * lookups and removals skip validation. Most members appear twice, as an explicit interface
 * implementation and as a public method, and the pairs share their bodies except for Clear.
 * Enumeration goes through the nested StringListEnumerator, which wraps the element's own value
 * enumerator and turns each value into a string.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class StringList : IList<string>
    {
        /// <summary>
        /// Keeps a reference to the element. Validate reads the element's VR at every call, so the
        /// limits follow the element and not the moment of construction.
        /// </summary>
        public StringList(Element e)
        {
            fe = e;
        }

        private Element fe;
        public Element BaseElement
        {
            get { return fe; }
        }

        /// <summary>
        /// Picks the maximum length for the element's VR and throws ApplicationException when the
        /// item is longer. AS must be exactly four characters. For PN the item is split on '=' into
        /// at most three groups, each allowed 64 characters, and the separators count toward the
        /// total: "A=B" has two groups and may be up to 128 characters long. A VR not listed leaves
        /// the limit at 0, so only an empty string passes.
        /// </summary>
        private void Validate(string item)
        {
            long MaxLength = 0;
            switch (fe.VR)
            {
                case VR.AE:
                    MaxLength = 16;
                    break;
                case VR.AS:
                    MaxLength = 4;
                    if (item.Length != 4)
                    {
                        throw new ApplicationException("Invalid length for Age String");
                    }
                    break;
                case VR.CS:
                    MaxLength = 16;
                    break;
                case VR.DA:
                    MaxLength = 10;
                    break;
                case VR.DS:
                    MaxLength = 16;
                    break;
                case VR.DT:
                    MaxLength = 26;
                    break;
                case VR.IS:
                    MaxLength = 12;
                    break;
                case VR.LO:
                    MaxLength = 64;
                    break;
                case VR.LT:
                    MaxLength = 10240;
                    break;
                case VR.PN:
                    string[] components = item.Split(new char[] { '=' });
                    if (components.Length > 3)
                    {
                        throw new ApplicationException("Too many Value seperators for Person Name");
                    }
                    MaxLength = 64 * components.Length;
                    break;
                case VR.SH:
                    MaxLength = 16;
                    break;
                case VR.ST:
                    MaxLength = 1024;
                    break;
                case VR.TM:
                    MaxLength = 16;
                    break;
                case VR.UI:
                    MaxLength = 64;
                    break;
                case VR.UT:
                    // This limit exceeds the largest length a .NET string can have, so a UT value
                    // is never rejected by the length check.
                    MaxLength = UInt32.MaxValue - 1;
                    break;
            }
            // Length counts the .NET string's UTF-16 chars, not encoded bytes.
            if (item.Length > MaxLength)
            {
                throw new ApplicationException("Value Exceeds Maximum Length");
            }
        }

        #region IList<string> Members

        int IList<string>.IndexOf(string item)
        {
            return fe.ValuesLocal.IndexOf(item);
        }

        void IList<string>.Insert(int index, string item)
        {
            Validate(item);
            fe.ValuesLocal.Insert(index, item);
        }

        void IList<string>.RemoveAt(int index)
        {
            fe.ValuesLocal.RemoveAt(index);
        }

        string IList<string>.this[int index]
        {
            get
            {
                // Each stored value is converted with ToString, so values kept in another type
                // come back in their string form.
                return fe.ValuesLocal[index].ToString();
            }
            set
            {
                Validate(value);
                fe.ValuesLocal[index] = value;
            }
        }

        #endregion


        #region ICollection<string> Members

        void ICollection<string>.Add(string item)
        {
            Validate(item);
            fe.ValuesLocal.Add(item);
        }

        /// <summary>
        /// Through the interface, Clear goes through the element itself, while the public Clear
        /// empties ValuesLocal.
        /// </summary>
        void ICollection<string>.Clear()
        {
            fe.Clear();
        }

        bool ICollection<string>.Contains(string item)
        {
            return fe.ValuesLocal.Contains(item);
        }

        void ICollection<string>.CopyTo(string[] array, int arrayIndex)
        {
            fe.ValuesLocal.CopyTo(array, arrayIndex);
        }

        int ICollection<string>.Count
        {
            get { return fe.ValuesLocal.Count; }
        }

        bool ICollection<string>.IsReadOnly
        {
            get { return fe.ValuesLocal.IsReadOnly; }
        }

        /// <summary>
        /// Contains is checked first so that the result reports whether a value was removed, as
        /// ICollection&lt;T&gt;.Remove expects.
        /// </summary>
        bool ICollection<string>.Remove(string item)
        {
            if (fe.ValuesLocal.Contains(item))
            {
                fe.ValuesLocal.Remove(item);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<string> Members

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return new StringListEnumerator(fe);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new StringListEnumerator(fe);
        }

        #endregion

        #region StringListEnumerator

        /// <summary>
        /// Follows the position and Reset behavior of the element's value enumerator and converts
        /// the current value to a string on each read of Current.
        /// </summary>
        public class StringListEnumerator : IEnumerator<string>
        {
            private Element fe;
            private IEnumerator ien;
            public StringListEnumerator(Element e)
            {
                fe = e;
                ien = fe.GetValueEnumerator();
            }

            #region IEnumerator<string> Members

            string IEnumerator<string>.Current
            {
                get { return ien.Current.ToString(); }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Drops both references, so the enumerator can't be used after disposal.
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
                get { return ien.Current.ToString(); }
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

        #region IList<string> Members

        /// <summary>
        /// Compares against the stored values as they are held in ValuesLocal, without converting
        /// them to strings first.
        /// </summary>
        public int IndexOf(string item)
        {
            return fe.ValuesLocal.IndexOf(item);
        }

        public void Insert(int index, string item)
        {
            Validate(item);
            fe.ValuesLocal.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            fe.ValuesLocal.RemoveAt(index);
        }

        public string this[int index]
        {
            get
            {
                return fe.ValuesLocal[index].ToString();
            }
            set
            {
                Validate(value);
                fe.ValuesLocal[index] = value;
            }
        }

        #endregion

        #region ICollection<string> Members

        /// <summary>
        /// Validates before appending, so a value that is too long leaves the list unchanged.
        /// </summary>
        public void Add(string item)
        {
            Validate(item);
            fe.ValuesLocal.Add(item);
        }

        /// <summary>
        /// Empties ValuesLocal directly.
        /// </summary>
        public void Clear()
        {
            fe.ValuesLocal.Clear();
        }

        public bool Contains(string item)
        {
            return fe.ValuesLocal.Contains(item);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            fe.ValuesLocal.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return fe.ValuesLocal.Count; }
        }

        public bool IsReadOnly
        {
            get { return fe.ValuesLocal.IsReadOnly; }
        }

        public bool Remove(string item)
        {
            if (fe.ValuesLocal.Contains(item))
            {
                fe.ValuesLocal.Remove(item);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<string> Members

        /// <summary>
        /// Returns a new enumerator on each call, positioned before the first value.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return new StringListEnumerator(fe);
        }

        #endregion
    }
}
