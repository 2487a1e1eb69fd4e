using System;
using System.Linq;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Points to a stored file. Location is relative, so it needs the base directory of the storage
    /// given by StorageID to resolve.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StorageReference
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public virtual long ID
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the relative location from the base of the data directory.
        /// </summary>
        [DataMember()]
        public virtual string Location
        {
            // This may be null when no location is stored.
            get;
            set;
        }
        
        /// <summary>
        /// The ID of the storage that this file is on or uploaded to.
        /// </summary>
        [DataMember()]
        public virtual byte StorageID
        {
            // A plain byte, so 0 is a value in use and cannot mark an absent storage.
            // RouteQueueTopPriorityInfo uses byte? for that.
            get;
            set;
        }
    }
}
