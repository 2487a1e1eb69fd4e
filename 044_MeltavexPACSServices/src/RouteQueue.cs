using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Contains the info about a data set that need to be routed
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteQueue
    {
        #region Public Methods

        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public virtual Int32 ID
        {
            // One row of the routing queue. Its member names overlap with RouteError and
            // RouteQueueTopPriorityInfo, so renames should be kept in step across all three.
            get;
            set;
        }

        /// <summary>
        /// The destination that this data set will be routed to.
        /// </summary>
        [DataMember()]
        public virtual Int32 DestinationID
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the time this dataset was queued.
        /// If over the threshold this dataset will be preferentially routed.
        /// </summary>
        [DataMember()]
        public virtual DateTime TimeQueued
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the priority that this data set has. The higher the number,
        /// the preferentially it will be routed.
        /// </summary>
        [DataMember()]
        public virtual byte Priority
        {
            // A byte, so priorities range from 0 to 255.
            get;
            set;
        }

        /// <summary>
        /// The status of the item in the queue.  If this is grater than
        /// 0 it will not be routed again.
        /// </summary>
        [DataMember()]
        public virtual byte Status
        {
            // A byte, so status codes range from 0 to 255.
            get;
            set;
        }

        /// <summary>
        /// The dataset number that will be routed.
        /// </summary>
        [DataMember()]
        public virtual long Dataset
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the next time this dataset will be tried.
        /// </summary>
        [DataMember()]
        public virtual DateTime? NextTryTime
        {
            // Nullable, so null means no retry time is scheduled. This differs from TimeQueued,
            // which is always set.
            get;
            set;
        }

        /// <summary>
        /// An integer that tells how many more times this dataset will be tried.
        /// </summary>
        [DataMember()]
        public virtual int RemainingTries
        {
            // An int, so nothing in this type prevents a negative count. Code that counts down
            // should stop at 0.
            get;
            set;
        }

        /// <summary>
        /// A flag that determines if an image that already exist on the destination
        /// should be overwritten with this one.
        /// </summary>
        [DataMember()]
        public virtual bool OverwriteExisting
        {
            get;
            set;
        }

        #endregion
    }
}
