using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// An Archive Status contains details about the archive as a whole: Size of archive, Free space available, the drive where the
    /// archives reside, and finally a collection containing a list of each archive filename and the size of each archive. 
    /// </summary>
    [Serializable]
    public class ArchiveStatus
    {
        #region Variables (4) 

        /// <summary>
        /// A collection of all the archive files along with their sizes.
        /// </summary>
        public Dictionary<string, ulong> Archives = new Dictionary<string, ulong>();
        /// <summary>
        /// A string representation of the drive containing the archives.
        /// </summary>
        public string ArchiveDrive = "Unknown";
        /// <summary>
        /// A umber representation of the available free space on the archives drive.
        /// </summary>
        public ulong ArchiveFreeSpace;
        /// <summary>
        /// A number representation of the size of the archives.
        /// </summary>
        public ulong ArchiveSize;

        #endregion Variables
    }
}
