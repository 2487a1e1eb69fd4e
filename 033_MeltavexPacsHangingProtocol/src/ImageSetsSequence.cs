using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Definition of an Image Sets Sequence
    /// </summary>
    ///
    public class ImageSetsSequence : IList<ImageSetDefinition>, ICloneable
    {
        /// <summary>
        /// The list is created once in the constructor and never replaced, so it is never null.
        /// </summary>
        private List<ImageSetDefinition> mList;

        /// <summary>
        /// Constructor. Creates an empty list.
        /// </summary>
        public ImageSetsSequence()
        {
            mList = new List<ImageSetDefinition>();
        }

        #region IList<ImageSetDefinition> methods

        /// <summary>
        /// The number of items in the sequence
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
                return ((ICollection<ImageSetDefinition>)mList).IsReadOnly;
            }
        }

        /// <summary>
        /// Add an item to the sequence
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(ImageSetDefinition item)
        {
            // Null and duplicate items are accepted without any check.
            this.mList.Add(item);
        }

        /// <summary>
        /// Clear all items in the sequence
        /// </summary>
        public void Clear()
        {
            this.mList.Clear();
        }

        /// <summary>
        /// Checks whether the sequence contains a certain item
        /// </summary>
        /// <param name="item">The item to check for</param>
        /// <returns>True or false</returns>
        public bool Contains(ImageSetDefinition item)
        {
            // Contains, IndexOf and Remove use the items' own equality, so a match depends on how
            // ImageSetDefinition defines Equals.
            return this.mList.Contains(item);
        }

        /// <summary>
        /// Copies the contents of the sequence to an array
        /// </summary>
        /// <param name="array">Array to be filled</param>
        /// <param name="arrayIndex">Index to start copying</param>
        public void CopyTo(ImageSetDefinition[] array, int arrayIndex)
        {
            this.mList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Get an enumerator
        /// </summary>
        /// <returns>An enumerator for this sequence</returns>
        public IEnumerator<ImageSetDefinition> GetEnumerator()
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
        /// Get the position of an item in the sequence
        /// </summary>
        /// <param name="item">The item to find</param>
        /// <returns>The position of the item</returns>
        public int IndexOf(ImageSetDefinition item)
        {
            return mList.IndexOf(item);
        }

        /// <summary>
        /// Insert an item into this sequence at an index
        /// </summary>
        /// <param name="index">Desired index for new item</param>
        /// <param name="item">Item to insert</param>
        public void Insert(int index, ImageSetDefinition item)
        {
            mList.Insert(index, item);
        }

        /// <summary>
        /// Remove an item
        /// </summary>
        /// <param name="item">Item to remove</param>
        /// <returns>True, if found and removed, otherwise false</returns>
        public bool Remove(ImageSetDefinition item)
        {
            return mList.Remove(item);
        }

        /// <summary>
        /// Remove an item at a specified index
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public void RemoveAt(int index)
        {
            mList.RemoveAt(index);
        }

        /// <summary>
        /// An indexer for this sequence
        /// </summary>
        /// <param name="index">An index</param>
        /// <returns>The item at the index</returns>
        public ImageSetDefinition this[int index]
        {
            get
            {
                return this.mList[index];
            }
            set
            {
                // The assigned object is stored as given, not copied, so later edits to it show up
                // in this sequence.
                this.mList[index] = value;
            }
        }

        #endregion

        #region ICloneable Methods

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public ImageSetsSequence Clone()
        {
            ImageSetsSequence result = new ImageSetsSequence();
            // Each item is cloned, so the copy shares no item with this sequence; a null item
            // would throw here.
            foreach (ImageSetDefinition item in this)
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
