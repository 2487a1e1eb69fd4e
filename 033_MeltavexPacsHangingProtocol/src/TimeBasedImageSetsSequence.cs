using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Definition of a list of \c TimeBasedImageSetDefinition
    /// </summary>
    public class TimeBasedImageSetsSequence : IList<TimeBasedImageSetDefinition>, ICloneable
    {
        /// <summary>
        /// The list is created once in the constructor and never replaced, so it is never null.
        /// </summary>
        private List<TimeBasedImageSetDefinition> mList;

        /// <summary>
        /// Constructor. Creates an empty sequence.
        /// </summary>
        public TimeBasedImageSetsSequence()
        {
            mList = new List<TimeBasedImageSetDefinition>();
        }

        #region IList<TimeBasedImageSetDefinition> methods

        /// <summary>
        /// The number of items in the sequence list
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
                return ((ICollection<TimeBasedImageSetDefinition>)mList).IsReadOnly;
            }
        }

        /// <summary>
        /// Add an item to the list
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Add(TimeBasedImageSetDefinition item)
        {
            // Null items and repeated ImageSetNumber values are accepted without any check.
            this.mList.Add(item);
        }

        /// <summary>
        /// Clear the content of the list
        /// </summary>
        public void Clear()
        {
            this.mList.Clear();
        }

        /// <summary>
        /// Test whether this sequence contains a specific item
        /// </summary>
        /// <param name="item">The item to look for</param>
        /// <returns>True or false</returns>
        public bool Contains(TimeBasedImageSetDefinition item)
        {
            // Contains, IndexOf and Remove use the value-based Equals of
            // TimeBasedImageSetDefinition, so an equal copy matches as well as the same instance.
            return this.mList.Contains(item);
        }

        /// <summary>
        /// Copy the contents of the list into an existing array
        /// </summary>
        /// <param name="array">The array to fill</param>
        /// <param name="arrayIndex">The position in the array to start filling</param>
        public void CopyTo(TimeBasedImageSetDefinition[] array, int arrayIndex)
        {
            this.mList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Return an enumerator for this sequence
        /// </summary>
        /// <returns>An enumerator</returns>
        public IEnumerator<TimeBasedImageSetDefinition> GetEnumerator()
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
        /// Find the position of an item in the sequence
        /// </summary>
        /// <param name="item">The item to locate</param>
        /// <returns>The position of the found item</returns>
        public int IndexOf(TimeBasedImageSetDefinition item)
        {
            return mList.IndexOf(item);
        }

        /// <summary>
        /// Insert a new item into the sequence at a specific position
        /// </summary>
        /// <param name="index">The desired index for a new sequence item</param>
        /// <param name="item">The item to insert</param>
        public void Insert(int index, TimeBasedImageSetDefinition item)
        {
            mList.Insert(index, item);
        }

        /// <summary>
        /// Remove an item to the sequence
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>True, if found and removed, otherwise false</returns>
        public bool Remove(TimeBasedImageSetDefinition item)
        {
            return mList.Remove(item);
        }

        /// <summary>
        /// Remove an item from the sequence at a specific position
        /// </summary>
        /// <param name="index">The position of the item to remove</param>
        public void RemoveAt(int index)
        {
            mList.RemoveAt(index);
        }

        /// <summary>
        /// An indexer for this sequence
        /// </summary>
        /// <param name="index">The index of the desired item</param>
        /// <returns>The item at the provided index</returns>
        public TimeBasedImageSetDefinition this[int index]
        {
            get
            {
                return this.mList[index];
            }
            set
            {
                // The assigned item is stored as given, not copied, so the caller and this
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
        public TimeBasedImageSetsSequence Clone()
        {
            TimeBasedImageSetsSequence result = new TimeBasedImageSetsSequence();
            // Each item is cloned, so the copy shares no item with this sequence; a null item
            // would throw here.
            foreach (TimeBasedImageSetDefinition item in this)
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
