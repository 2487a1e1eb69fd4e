using System;
using System.Runtime.Serialization;
using Meltavex.PACS.Data.Storage;

namespace Meltavex.PACS.Services.DTOs
{
    /// <summary>
    /// All members are serialized through DataContract; properties without DataMember would be
    /// dropped on the wire.
    /// </summary>
    [Serializable]
    [DataContract]
    //Encapsulates all the information needed to retrieve a specipic dataset from hard drive or tape media.
    public class DatasetFileStorageInfo
    {
        [DataMember]
        public bool IsLocal { get; set; }
        [DataMember]
        public bool IsCompressed { get; set; }
        /// <summary>
        /// FileSize is an int, so it holds sizes only up to int.MaxValue bytes.
        /// </summary>
        [DataMember]
        public int FileSize { get; set; } //in bytes
        /// <summary>
        /// FileName holds the name only, with no directory path.
        /// </summary>
        [DataMember]
        public String FileName { get; set; } //Just Filename
        [DataMember]
        public DateTime CreationTime { get; set; }
        [DataMember]
        public DicomDatasetIdentifier DatasetIdentifier { get; set; }
        [DataMember]
        public byte StorageType { get; set; }
        //Needed to construct the file download name properly.
        [DataMember]
        public String InstanceUID { get; set; }
        [DataMember]
        public bool IsArchived { get; set; }
        [DataMember]
        public bool IsReplicated { get; set; }

    }
}
