using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Contains the error info about a data set that had an error.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteError
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public virtual Int32 ID
        {
            // DataMember names come from the property names. The matching members of RouteQueue
            // must keep the same names for values to carry over between the two types.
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
            // TimeQueued and LastTryTime are non-nullable, so an unset time travels as
            // DateTime.MinValue.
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
            // A byte, so the priority is limited to 0-255.
            get;
            set;
        }

        /// <summary>
        /// Error string from last error.
        /// </summary>
        [DataMember()]
        public virtual string Error
        {
            // This can be null when no error text was recorded.
            get;
            set;
        }

        /// <summary>
        /// The dataset number that will be routed.
        /// </summary>
        [DataMember()]
        public virtual long Dataset
        {
            // Dataset is a long while ID is an Int32, so the two hold different ranges and must
            // not be swapped.
            get;
            set;
        }

        /// <summary>
        /// A value representing the time this dataset was last tried.
        /// </summary>
        [DataMember()]
        public virtual DateTime LastTryTime
        {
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
    }
}
