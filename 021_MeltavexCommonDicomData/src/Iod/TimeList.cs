using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Typed list view over a TM element's string values. It holds no copy, so every read parses
    /// the stored text and every write formats a DateTime into it.
    /// </summary>
    public sealed class TimeList : IList<DateTime>
    {
        /// <summary>
        /// Formats accepted when parsing stored values with ParseExact. Any value matching none of
        /// them makes the indexer, CopyTo and the enumerator throw FormatException. Writes always
        /// use "HHmmss.ffffff", which is in the list, so values written here read back.
        /// </summary>
        private static string[] Formats = { "HH", 
                                              "HHmm", 
                                              "HHmmss", 
                                              "HHmmssf", 
                                              "HHmmssff", 
                                              "HHmmssfff", 
                                              "HHmmssffff", 
                                              "HHmmssfffff", 
                                              "HHmmssffffff", 
                                              "HHmmss.f", 
                                              "HHmmss.ff", 
                                              "HHmmss.fff", 
                                              "HHmmss.ffff", 
                                              "HHmmss.fffff", 
                                              "HHmmss.ffffff", 
                                              "HHmmss.fffffffff", 
                                              "HH.mm", 
                                              "HH.mm.ss", 
                                              "HH.mm.ss.f", 
                                              "HH.mm.ss.ff", 
                                              "HH.mm.ss.fff", 
                                              "HH.mm.ss.ffff", 
                                              "HH.mm.ss.fffff", 
                                              "HH.mm.ss.ffffff", 
                                              "HH:mm", 
                                              "HH:mm:ss", 
                                              "HH:mm:ss:f", 
                                              "HH:mm:ss:ff", 
                                              "HH:mm:ss:fff", 
                                              "HH:mm:ss:ffff", 
                                              "HH:mm:ss:fffff", 
                                              "HH:mm:ss:ffffff", 
                                              "HH:mm:ss.f", 
                                              "HH:mm:ss.ff", 
                                              "HH:mm:ss.fff", 
                                              "HH:mm:ss.ffff", 
                                              "HH:mm:ss.fffff", 
                                              "HH:mm:ss.ffffff" };
        /// <summary>
        /// The wrapped element. Every list operation reads or changes its values directly, so
        /// changes made through this list show up on the element and the reverse.
        /// </summary>
        private Element m_be;
        /// <summary>
        /// type safe access to the base ivr element
        /// </summary>
        public Element BaseElement
        {
            get { return m_be; }
        }
        //ctor
        /// <summary>
        /// Constructs a TimeList which is a  IList of DateTime, based on the given Element.
        /// </summary>
        /// <param name="e">The element from which to construct the TimeList.</param>
        /// <exception cref="System.ArgumentNullException ">Thrown if e is null.</exception>
        /// <exception cref="IncompatibleTypeException">Thrown if the given Element is not a TM element.</exception>
        public TimeList(Element e)
        {
            // Check for null before the VR check, so a null element gives ArgumentNullException
            // rather than a NullReferenceException.
            if (e == null)
                throw new ArgumentNullException("e");
            //Check to ensure that it is indeed a TM
            if (e.VR != VR.TM)
                throw new IncompatibleTypeException();
            // Kept only after it is known to be a TM element, so later parsing can assume
            // time-of-day text.
            m_be = e;
        }

        //IList<DateTime> methods

        #region IList<DateTime> Members

        /// <summary>
        /// Gets the index of the first occurence of the given item.
        /// </summary>
        /// <param name="item">The DateTime for which to search.</param>
        /// <returns>The index of the first occurence of the given item, and -1 if it doesn't exist.</returns>
        int IList<DateTime>.IndexOf(DateTime item)
        {
            // Matching is by exact text. A stored value written in any other accepted format, for
            // example "10:30", is not found even if it is the same time, and the result is -1.
            return m_be.ValuesLocal.IndexOf(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Inserts the given item into the list at the given index.
        /// </summary>
        /// <param name="index">The index at which to insert the item.</param>
        /// <param name="item">The item to insert.</param>
        void IList<DateTime>.Insert(int index, DateTime item)
        {
            // Only the time of day is stored, so the date part of item is lost. 10:30:05.25 is
            // stored as "103005.250000".
            m_be.ValuesLocal.Insert(index, item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Removes the item at the given index.
        /// </summary>
        /// <param name="index">The index at which to remove the item.</param>
        void IList<DateTime>.RemoveAt(int index)
        {
            m_be.ValuesLocal.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the item at the given index.
        /// </summary>
        /// <param name="index">The index at which to get or set the item.</param>
        /// <returns>The item at the given index.</returns>
        DateTime IList<DateTime>.this[int index]
        {
            get
            {
                // An index past the value multiplicity returns DateTime(0) instead of throwing.
                // With VM 2, index 2 gives DateTime(0).
                if (m_be.VM < index + 1)
                    return new DateTime(0);

                //Get the value at the index.
                string dic = m_be.GetValue(index) as string;

                //Test for a value of all zeros. This denotes that a datetime element is empty.
                bool alzero = true;
                // A value made only of '0' characters counts as empty. An empty string also passes
                // this loop and is treated as empty.
                foreach (char c in dic)
                {
                    if (c != '0')
                    {
                        alzero = false;
                        break;
                    }
                }
                if (alzero)
                    return new DateTime(0);
                else
                    //It has been verified that there is a value at the given index and it is valid.
                    return DateTime.ParseExact(dic, Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            }
            set
            {
                // Setting past the end appends rather than placing the value at index. With VM 2,
                // setting index 5 adds the value as the third entry.
                DateTime sv = (DateTime)value;
                //Test to see if there is a value at the given index.
                if (m_be.VM >= (index + 1))
                {
                    //Set the value at the index.
                    m_be.SetValue(index, sv.ToString("HHmmss.ffffff"));
                }
                else
                {
                    m_be.Add(sv.ToString("HHmmss.ffffff"));
                }
            }
        }

        #endregion

        #region ICollection<DateTime> Members

        /// <summary>
        /// Adds the given item to the end of the list.
        /// </summary>
        /// <param name="item">The item to add.</param>
        void ICollection<DateTime>.Add(DateTime item)
        {
            m_be.ValuesLocal.Add(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Clears the element.
        /// </summary>
        void ICollection<DateTime>.Clear()
        {
            m_be.ValuesLocal.Clear();
        }

        /// <summary>
        /// Determines if the given DateTime is in the element.
        /// </summary>
        /// <param name="item">The DateTime for which to search.</param>
        /// <returns>Whether the given DateTime is in the element.</returns>
        bool ICollection<DateTime>.Contains(DateTime item)
        {
            return m_be.ValuesLocal.Contains(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Copies the values of the list, starting at arrayIndex, into the given array.
        /// </summary>
        /// <param name="array">The array into which to copy.</param>
        /// <param name="arrayIndex">The index at which to begin copying.</param>
        /// <exception cref="System.ArgumentNullException ">Thrown if array is null</exception>
        void ICollection<DateTime>.CopyTo(DateTime[] array, int arrayIndex)
        {
            // The enumerator is bounded by arrayIndex and array.Length, but writes always start at
            // array[0]. A null array throws NullReferenceException here, not
            // ArgumentNullException.
            IEnumerator ie = m_be.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
            int j = -1; //-1 which will increment below where the index is used, so it will start at 0

            while (ie.MoveNext())
            {
                // Each stored value must match one of Formats. A value that matches none throws
                // FormatException partway through, leaving the earlier entries already written.
                array[++j] = DateTime.ParseExact(ie.Current.ToString(), Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            }
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        int ICollection<DateTime>.Count
        {
            get { return m_be.ValuesLocal.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the list is read only.
        /// </summary>
        bool ICollection<DateTime>.IsReadOnly
        {
            get { return m_be.ValuesLocal.IsReadOnly; }
        }

        /// <summary>
        /// Removes the given item from the list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        bool ICollection<DateTime>.Remove(DateTime item)
        {
            // Contains is checked first so the return value can report whether a value was
            // removed. Matching is by exact "HHmmss.ffffff" text.
            if (m_be.ValuesLocal.Contains(item.ToString("HHmmss.ffffff")))
            {
                m_be.ValuesLocal.Remove(item.ToString("HHmmss.ffffff"));
                return true;
            }
            else
                return false;
        }

        #endregion

        #region IEnumerable<DateTime> Members

        /// <summary>
        /// Returns a type-safe enumerator for the TimeList.
        /// </summary>
        /// <returns>The type-safe enumerator.</returns>
        IEnumerator<DateTime> IEnumerable<DateTime>.GetEnumerator()
        {
            // Each call gets a fresh enumerator over the element's current values.
            return new TimeListEnumberator(m_be);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns a type-safe enumerator for the TimeList.
        /// </summary>
        /// <returns>The type-safe enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TimeListEnumberator(m_be);
        }

        #endregion

        //TimeList implementation of IList<DateTime> Methods
        /// <summary>
        /// Gets the index of the first occurence of the given item.
        /// </summary>
        /// <param name="item">The DateTime for which to search.</param>
        /// <returns>The index of the first occurence of the given item, and -1 if it doesn't exist.</returns>
        public int IndexOf(DateTime item)
        {
            // Same exact-text match as the explicit IList implementation. A value stored in
            // another accepted format is not found.
            return m_be.ValuesLocal.IndexOf(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Inserts the given item into the list at the given index.
        /// </summary>
        /// <param name="index">The index at which to insert the item.</param>
        /// <param name="item">The item to insert.</param>
        public void Insert(int index, DateTime item)
        {
            // Only the time of day is written, so the date part of item is dropped.
            m_be.ValuesLocal.Insert(index, item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Removes the item at the given index.
        /// </summary>
        /// <param name="index">The index at which to remove the item.</param>
        public void RemoveAt(int index)
        {
            m_be.ValuesLocal.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the item at the given index.
        /// </summary>
        /// <param name="index">The index at which to get or set the item.</param>
        /// <returns>The item at the given index.</returns>
        public DateTime this[int index]
        {
            get
            {
                // Same behaviour as the explicit indexer: an index past the value multiplicity
                // returns DateTime(0) instead of throwing.
                if (m_be.VM < index + 1)
                    return new DateTime(0);

                //Get the value at the index.
                string dic = m_be.GetValue(index) as string;

                //Test for a value of all zeros. This denotes that a datetime element is empty.
                bool alzero = true;
                // A value of all '0' characters, or an empty string, is read as DateTime(0)
                // without parsing.
                foreach (char c in dic)
                {
                    if (c != '0')
                    {
                        alzero = false;
                        break;
                    }
                }
                if (alzero)
                    return new DateTime(0);
                else
                    //It has been verified that there is a value at the given index and it is valid.
                    return DateTime.ParseExact(dic, Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            }
            set
            {
                // Setting past the end appends one value, whatever the index, so the list never
                // has gaps.
                DateTime sv = (DateTime)value;
                //Test to see if there is a value at the given index.
                if (m_be.VM >= (index + 1))
                {
                    //Set the value at the index.
                    m_be.SetValue(index, sv.ToString("HHmmss.ffffff"));
                }
                else
                {
                    m_be.Add(sv.ToString("HHmmss.ffffff"));
                }
            }
        }

        //TimeList implementation of TimeList Methods
        /// <summary>
        /// Adds the given item to the end of the list.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void Add(DateTime item)
        {
            // Appends the time in "HHmmss.ffffff" form. 08:00 becomes "080000.000000".
            m_be.ValuesLocal.Add(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Clears the element.
        /// </summary>
        public void Clear()
        {
            m_be.ValuesLocal.Clear();
        }

        /// <summary>
        /// Determines if the given DateTime is in the element.
        /// </summary>
        /// <param name="item">The DateTime for which to search.</param>
        /// <returns>Whether the given DateTime is in the element.</returns>
        public bool Contains(DateTime item)
        {
            return m_be.ValuesLocal.Contains(item.ToString("HHmmss.ffffff"));
        }

        /// <summary>
        /// Copies the values of the list into the given array starting at arrayIndex.
        /// </summary>
        /// <param name="array">The array into which to copy.</param>
        /// <param name="arrayIndex">The index in the array at which to begin copying.</param>
        /// <exception cref="System.ArgumentNullException ">Thrown if array is null</exception>
        public void CopyTo(DateTime[] array, int arrayIndex)
        {
            // Unlike the explicit CopyTo, this one starts at arrayIndex in the target and copies
            // every stored value. The array must have Count free slots from arrayIndex on, or
            // IndexOutOfRangeException is thrown.
            for (int i = 0; i < m_be.ValuesLocal.Count; i++)
            {
                string dic = m_be.ValuesLocal[i].ToString();
                // There is no all-zero check here, so an all-zero value goes to ParseExact and may
                // throw, while the indexer returns DateTime(0) for the same value.
                array[arrayIndex++] = DateTime.ParseExact(dic, Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            }
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        public int Count
        {
            get { return m_be.ValuesLocal.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the list is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return m_be.ValuesLocal.IsReadOnly; }
        }

        /// <summary>
        /// Removes the given item from the list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public bool Remove(DateTime item)
        {
            // Matches by exact formatted text. Only the first match is removed, as Contains/Remove
            // on a collection normally do.
            if (m_be.ValuesLocal.Contains(item.ToString("HHmmss.ffffff")))
            {
                m_be.ValuesLocal.Remove(item.ToString("HHmmss.ffffff"));
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets the type safe enumerator.
        /// </summary>
        /// <returns>A TimeListEnumberator</returns>
        public IEnumerator<DateTime> GetEnumerator()
        {
            return new TimeListEnumberator(m_be);
        }

        /// <summary>
        /// Type safe enumerator.
        /// </summary>
        public class TimeListEnumberator : IEnumerator<DateTime>
        {
            /// <summary>
            /// Dispose clears both fields. Any use of the enumerator after that throws
            /// NullReferenceException.
            /// </summary>
            private Element be;
            private IEnumerator el;

            public TimeListEnumberator(Element e)
            {
                be = (Element)e;
                // Enumeration runs over the element's own value enumerator, so changing the
                // element while enumerating follows that enumerator's rules.
                el = be.GetValueEnumerator();
            }

            DateTime IEnumerator<DateTime>.Current
            {
                get
                {
                    // Parses on every read of Current. There is no all-zero check, so it can throw
                    // where the indexer would return DateTime(0).
                    return DateTime.ParseExact(el.Current.ToString(), Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                }
            }
            void IDisposable.Dispose()
            {
                be = null;
                el = null;
            }

            object IEnumerator.Current
            {
                get
                {
                    return DateTime.ParseExact(el.Current.ToString(), Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                }
            }
            bool IEnumerator.MoveNext()
            {
                return el.MoveNext();
            }
            void IEnumerator.Reset()
            {
                el.Reset();
            }
        }
    }
}
