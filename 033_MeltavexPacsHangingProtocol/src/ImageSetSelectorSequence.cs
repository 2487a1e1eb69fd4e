namespace Meltavex.Pacs.HangingProtocol
{
    using System;
    using System.Collections.Generic;
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Definition of Image Set Selector Sequence object
    /// </summary>
    public class ImageSetSelectorSequence : IList<ImageSetSelectorDefinition>, ICloneable
    {
        /// <summary>
        /// The list is created once in the constructor and never replaced, so it is never null and
        /// every member below can use it without a check.
        /// </summary>
        private List<ImageSetSelectorDefinition> mList;

        /// <summary>
        /// Constructor. Creates an empty sequence.
        /// </summary>
        public ImageSetSelectorSequence()
        {
            mList = new List<ImageSetSelectorDefinition>();
        }

        #region IList<ImageSetSelectorDefinition> methods

        /// <summary>
        /// The number of sequence items in the list
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// Whether the sequence list is read only
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // List<T> is never read-only, so this is always false and callers can always add,
                // insert or remove.
                return ((ICollection<ImageSetSelectorDefinition>)mList).IsReadOnly;
            }
        }

        /// <summary>
        /// Add a sequence item to the list
        /// </summary>
        /// <param name="item"></param>
        public void Add(ImageSetSelectorDefinition item)
        {
            // Null and duplicate items are both accepted; nothing here keeps the selectors unique.
            this.mList.Add(item);
        }

        /// <summary>
        /// Clears all sequence items from the list
        /// </summary>
        public void Clear()
        {
            this.mList.Clear();
        }

        /// <summary>
        /// Checks whether this sequence contains the image selector definition item provided
        /// </summary>
        /// <param name="item">The \c ImageSetSelectorDefinition item to look for</param>
        /// <returns>True, if found, otherwise false</returns>
        public bool Contains(ImageSetSelectorDefinition item)
        {
            // Contains, IndexOf and Remove go through the items' own equality, so what counts as a
            // match depends on how ImageSetSelectorDefinition defines Equals.
            return this.mList.Contains(item);
        }

        /// <summary>
        /// Copies contents of the sequence to an array
        /// </summary>
        /// <param name="array">Array to be filled</param>
        /// <param name="arrayIndex">Index in the array where items should be filled</param>
        public void CopyTo(ImageSetSelectorDefinition[] array, int arrayIndex)
        {
            this.mList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Get an enumerator for this sequence
        /// </summary>
        /// <returns>An \c IEnumerator&lt;ImageSetSelectorDefinition&gt;</returns>
        public IEnumerator<ImageSetSelectorDefinition> GetEnumerator()
        {
            return this.mList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator hands off to the generic one, so both walk the same list in
        /// the same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Get the index of a item in the sequence
        /// </summary>
        /// <param name="item">The item to find</param>
        /// <returns>The location of the item in the sequence</returns>
        public int IndexOf(ImageSetSelectorDefinition item)
        {
            return mList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item into the sequence at a specified index
        /// </summary>
        /// <param name="index">The index for a new sequence item</param>
        /// <param name="item">The \c ImageSetSelectorDefinition item to insert</param>
        public void Insert(int index, ImageSetSelectorDefinition item)
        {
            mList.Insert(index, item);
        }

        /// <summary>
        /// Removes a sequence item from the list
        /// </summary>
        /// <param name="item">The \c ImageSetSelectorDefinition to remove</param>
        /// <returns>True, if the item was found and removed, false otherwise</returns>
        public bool Remove(ImageSetSelectorDefinition item)
        {
            return mList.Remove(item);
        }

        /// <summary>
        /// Removes a sequence item from the list at a specified index
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public void RemoveAt(int index)
        {
            mList.RemoveAt(index);
        }

        /// <summary>
        /// An indexer for this sequence by a specified index
        /// </summary>
        /// <param name="index">The index of the desired item</param>
        /// <returns>The item at the specified index</returns>
        public ImageSetSelectorDefinition this[int index]
        {
            get
            {
                return this.mList[index];
            }
            set
            {
                // The setter replaces the slot with no copy, so the caller and this sequence then
                // share the same object.
                this.mList[index] = value;
            }
        }

        #endregion

        #region ICloneable Methods

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public ImageSetSelectorSequence Clone()
        {
            ImageSetSelectorSequence result = new ImageSetSelectorSequence();
            // Each item's own Clone is called, so no item is shared with the copy; a null item
            // would throw here.
            foreach (ImageSetSelectorDefinition item in this)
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
