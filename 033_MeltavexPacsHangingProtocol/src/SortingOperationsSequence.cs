using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Definition of a sorting sequence
    /// </summary>
    public class SortingOperationsSequence : IList<SortingOperation>, ICloneable
    {
        /// <summary>
        /// The list is created once in the constructor and never replaced, so it is never null.
        /// </summary>
        private List<SortingOperation> mList;

        /// <summary>
        /// Constructor. Creates an empty list.
        /// </summary>
        public SortingOperationsSequence()
        {
            mList = new List<SortingOperation>();
        }

        #region IList<SortingOperation> methods

        /// <summary>
        /// The number of items in the list
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// Whether the sequence is read only
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // List<T> is never read-only, so this is always false.
                return ((ICollection<SortingOperation>)mList).IsReadOnly;
            }
        }

        /// <summary>
        /// Add an item to the sequence
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(SortingOperation item)
        {
            // The order in the list is kept as added; nothing here re-sorts the operations or
            // removes duplicates.
            this.mList.Add(item);
        }

        /// <summary>
        /// Clear the content of the sequence
        /// </summary>
        public void Clear()
        {
            this.mList.Clear();
        }

        /// <summary>
        /// Check whether this sequence contains a specific item
        /// </summary>
        /// <param name="item">The item to check</param>
        /// <returns>True or false</returns>
        public bool Contains(SortingOperation item)
        {
            // Contains, IndexOf and Remove use SortingOperation.Equals, which compares by value,
            // so they match the first operation with equal fields, not just the same instance.
            return this.mList.Contains(item);
        }

        /// <summary>
        /// Copy the list to an existing array
        /// </summary>
        /// <param name="array">The array to fill</param>
        /// <param name="arrayIndex">The position to start filling the array</param>
        public void CopyTo(SortingOperation[] array, int arrayIndex)
        {
            this.mList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Get an enumerator for this sequence
        /// </summary>
        /// <returns>An enumerator</returns>
        public IEnumerator<SortingOperation> GetEnumerator()
        {
            return this.mList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator hands off to the generic one, so both give the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Get the position of an item in this sequence
        /// </summary>
        /// <param name="item">The item to find</param>
        /// <returns>The position of the item</returns>
        public int IndexOf(SortingOperation item)
        {
            return mList.IndexOf(item);
        }

        /// <summary>
        /// Insert an item into this sequence
        /// </summary>
        /// <param name="index">Desired position of the item</param>
        /// <param name="item">The item to insert</param>
        public void Insert(int index, SortingOperation item)
        {
            mList.Insert(index, item);
        }

        /// <summary>
        /// Remove an item from this sequence
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>True, if found and removed, else false</returns>
        public bool Remove(SortingOperation item)
        {
            return mList.Remove(item);
        }

        /// <summary>
        /// Remove an item from this sequence at an index position
        /// </summary>
        /// <param name="index">The position of the item to remove</param>
        public void RemoveAt(int index)
        {
            mList.RemoveAt(index);
        }

        /// <summary>
        /// An indexer for this sequence
        /// </summary>
        /// <param name="index">An index</param>
        /// <returns>The item at the index</returns>
        public SortingOperation this[int index]
        {
            get
            {
                return this.mList[index];
            }
            set
            {
                // The assigned operation is stored as given, not copied, so the caller and this
                // sequence share it.
                this.mList[index] = value;
            }
        }

        #endregion

        #region ICloneable Methods

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public SortingOperationsSequence Clone()
        {
            SortingOperationsSequence result = new SortingOperationsSequence();
            // Each operation is cloned, so no operation is shared with the copy. Cloning may
            // create a default attribute on the source items, and a null item would throw here.
            foreach (SortingOperation item in this)
            {
                result.Add(item.Clone());
            }
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

    }
}
