using System;
using System.Collections.Generic;
using Meltavex.Common;
using Meltavex.Dicom;
using Meltavex.WPFCommon;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete
{
    /// <summary>
    /// Exception types used by the layout list code. They carry no message or data.
    /// </summary>
    public class LayoutUsedByHpsException : Exception
    {
        public LayoutUsedByHpsException()
            : base()
        { }
    }
    
    public class MaxDisplaysReachedException : Exception
    {
        public MaxDisplaysReachedException()
            : base()
        { }
    }
    
    /// <summary>
    /// This is used because xml serialization of an array of guids does not work.
    /// </summary>
    public class GuidArrayHolder
    {
        public string ListName;
        public Guid[] Guids;
    }

    /// <summary>
    /// Helper class specific to the GUID list. Advantages over ObserveableCollection: can't be null,
    /// doesn't implement Dispose method (so can timeout over WCF.)
    /// </summary>
    public class GuidList : List<Guid>
    {
        public const int MaxGuids = 8;

        private string _listName;
        private bool _ignoreMaxLimit = false;

        public GuidList()
            : base()
        { }

        public GuidList(bool ignoreMaxLimit)
            : base()
        {
            _ignoreMaxLimit = ignoreMaxLimit;
        }

        public event EventHandler LayoutsChanged;

        /// <summary>
        /// Serialization surface. The setter clears the list and refills it through base.AddRange,
        /// which skips the cap and the change event. A null value leaves the list empty.
        /// </summary>
        public Guid[] AsArray
        {
            get
            {
                return ToArray();
            }
            set
            {
                Clear();
                if (value != null)
                {
                    AddRange(value);
                }
            }
        }

        public string ListName
        {
            get
            {
                return _listName;
            }
            set
            {
                _listName = value;
            }
        }

        /// <summary>
        /// The remove-then-insert keeps the count unchanged, so no cap check is needed.
        /// </summary>
        public void Replace(int index, Guid guid)
        {
            if (index < 0 || index >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            base.RemoveAt(index);
            base.Insert(index, guid);
            OnLayoutsChanged();
        }
        
        /// <summary>
        /// Inserts the given guid at the given index.
        /// </summary>
        /// <param name="index">The index to insert the Guid</param>
        /// <param name="guid">The guid to insert</param>
        public void Insert(int index, Guid guid)
        {
            // This checks the count before the insert, so a list with 7 entries accepts an eighth
            // and a list with 8 rejects one.
            if (!_ignoreMaxLimit && Count >= MaxGuids)
            {
                throw new MaxDisplaysReachedException();
            }

            base.Insert(index, guid);
            OnLayoutsChanged();
        }

        /// <summary>
        /// Add Guid to this collection.
        /// </summary>
        public void Add(Guid guid)
        {
            Add(guid, _ignoreMaxLimit);
        }

        /// <summary>
        /// The per-call flag overrides the instance setting for this one add only.
        /// </summary>
        public void Add(Guid guid, bool ignorMaxLimit)
        {
            if (!ignorMaxLimit && Count >= MaxGuids)
            {
                throw new MaxDisplaysReachedException();
            }

            base.Add(guid);
            OnLayoutsChanged();
        }

        /// <summary>
        /// Removes the specified Guid from this collection.
        /// </summary>
        public void Remove(Guid guid)
        {
            // The event fires even when the GUID was not present and nothing was removed.
            base.Remove(guid);
            OnLayoutsChanged();
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            base.RemoveAt(index);
            OnLayoutsChanged();
        }

        /// <summary>
        /// Adds the given guids to the end of this list.
        /// </summary>
        /// <param name="guidList">The list of guids to add to this list.</param>
        public void AddRange(List<Guid> guidList)
        {
            // Checks the combined size: 6 present plus 3 added gives 9, which is more than 8, so
            // the whole range is rejected and none of it is added.
            if (!_ignoreMaxLimit && guidList.Count + Count > MaxGuids)
            {
                throw new MaxDisplaysReachedException();
            }
            base.AddRange(guidList);
            OnLayoutsChanged();
        }

        /// <summary>
        /// Replaces the contents without raising LayoutsChanged. The cap is checked before Clear,
        /// so a rejected list leaves the old contents in place.
        /// </summary>
        public void ReplaceList(List<Guid> guidList)
        {
            if (!_ignoreMaxLimit && guidList.Count > MaxGuids)
            {
                throw new MaxDisplaysReachedException();
            }

            this.Clear();
            base.AddRange(guidList);
        }

        /// <summary>
        /// newIdx is applied after the removal, so it refers to positions in the shortened list.
        /// Invalid indices surface as List exceptions.
        /// </summary>
        public void MoveGuid(int oldIdx, int newIdx)
        {
            Guid gid = base[oldIdx];
            base.RemoveAt(oldIdx);
            base.Insert(newIdx, gid);
            OnLayoutsChanged();
        }

        private void OnLayoutsChanged()
        {
            // Checking for null first avoids invoking an event that has no subscribers.
            if (LayoutsChanged != null)
            {
                LayoutsChanged(this, EventArgs.Empty);
            }
        }
    }
}
