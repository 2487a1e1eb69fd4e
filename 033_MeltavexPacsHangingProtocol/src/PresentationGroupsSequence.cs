namespace Meltavex.Pacs.HangingProtocol
{
    using System;
    using System.Collections.Generic;
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Definition of a Display Presentation Sequence
    /// </summary>
    public class PresentationGroupsSequence : IList<DisplaySetPresentationGroupDefinition>, ICloneable
    {
        /// <summary>
        /// The list is created once in the constructor and never replaced, so it is never null.
        /// </summary>
        private List<DisplaySetPresentationGroupDefinition> mList;

        /// <summary>
        /// Constructor. Creates an empty list.
        /// </summary>
        public PresentationGroupsSequence()
        {
            mList = new List<DisplaySetPresentationGroupDefinition>();
        }

        #region IList<DisplaySetPresentationGroupDefinition> methods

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
                return ((ICollection<DisplaySetPresentationGroupDefinition>)mList).IsReadOnly;
            }
        }

        /// <summary>
        /// Add an item
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(DisplaySetPresentationGroupDefinition item)
        {
            // Null and duplicate items are accepted; nothing here keeps the groups unique.
            this.mList.Add(item);
        }

        /// <summary>
        /// Clear all the contents of the sequence
        /// </summary>
        public void Clear()
        {
            this.mList.Clear();
        }

        /// <summary>
        /// Check whether this sequence contains an item
        /// </summary>
        /// <param name="item">The item to check</param>
        /// <returns>True or false</returns>
        public bool Contains(DisplaySetPresentationGroupDefinition item)
        {
            // Contains, IndexOf and Remove use the items' own equality, so a match depends on how
            // DisplaySetPresentationGroupDefinition defines Equals.
            return this.mList.Contains(item);
        }

        /// <summary>
        /// Copies the content of the sequence to an array
        /// </summary>
        /// <param name="array">The array to be filled</param>
        /// <param name="arrayIndex">The index to start filling the array</param>
        public void CopyTo(DisplaySetPresentationGroupDefinition[] array, int arrayIndex)
        {
            this.mList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Get an enumerator for this sequence
        /// </summary>
        /// <returns>An enumerator</returns>
        public IEnumerator<DisplaySetPresentationGroupDefinition> GetEnumerator()
        {
            return this.mList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator hands off to the generic one, so both walk the same items in
        /// the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Return the position of an item in the list
        /// </summary>
        /// <param name="item">The item to get position for</param>
        /// <returns>The position of the item</returns>
        public int IndexOf(DisplaySetPresentationGroupDefinition item)
        {
            return mList.IndexOf(item);
        }

        /// <summary>
        /// Insert an item into this sequence at a position
        /// </summary>
        /// <param name="index">Desired position of the item</param>
        /// <param name="item">The item</param>
        public void Insert(int index, DisplaySetPresentationGroupDefinition item)
        {
            mList.Insert(index, item);
        }

        /// <summary>
        /// Remove an item from this sequence
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>True, if found and removed, otherwise false</returns>
        public bool Remove(DisplaySetPresentationGroupDefinition item)
        {
            return mList.Remove(item);
        }

        /// <summary>
        /// Removes an item from this sequence at a position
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
        public DisplaySetPresentationGroupDefinition this[int index]
        {
            get
            {
                return this.mList[index];
            }
            set
            {
                // The assigned object is stored as given, not copied, so the caller and this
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
        public PresentationGroupsSequence Clone()
        {
            PresentationGroupsSequence result = new PresentationGroupsSequence();
            // Each item's Clone is called, so no group is shared with the copy; a null item would
            // throw here.
            foreach (DisplaySetPresentationGroupDefinition item in this)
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
