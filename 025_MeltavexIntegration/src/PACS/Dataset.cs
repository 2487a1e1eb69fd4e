/*
 * Data contract for one dataset instance, identified by its UID and instance number, with a
 * Version that fits in a byte (0–255).
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class Dataset
    {
        [DataMember]
        public int InstanceNumber { get; set; }

        [DataMember]
        public byte Version { get; set; }

        [DataMember]
        public string InstanceUID { get; set; }
    }
}
