/*
 * Data-contract counterpart of the study password entity that names the study by its UID string
 * rather than a numeric key. It sits alongside the password, its expiry time and the record ID.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class StudyPasswordInfo
    {
        [DataMember]
        public string StudyUID
        {
            get;
            set;
        }

        [DataMember]
        public string Password
        {
            get;
            set;
        }

        [DataMember]
        public DateTime Expires
        {
            get;
            set;
        }

        [DataMember]
        public Int64 ID
        {
            get;
            set;
        }

        public StudyPasswordInfo()
        {
        }
    }
}
