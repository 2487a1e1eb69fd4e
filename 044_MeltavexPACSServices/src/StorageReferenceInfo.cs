using System;
using System.Linq;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Same shape as StorageReference, but the members are not virtual. The DataMember names must
    /// stay the same for the two types to map onto each other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StorageReferenceInfo
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public long ID
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the relative location from the base of the data directory.
        /// </summary>
        [DataMember()]
        public string Location
        {
            // Relative to the base of the data directory, so it is not usable alone as a path.
            get;
            set;
        }

        /// <summary>
        /// The ID of the storage that this file is on or uploaded to.
        /// </summary>
        [DataMember()]
        public byte StorageID
        {
            // A plain byte, so it cannot be absent. The value 0 is a real storage ID.
            get;
            set;
        }
    }
}
