/*
 * Serializable data-contract entity that ties a password and an expiry time to a study. Study is a
 * 64-bit numeric key, not a UID string. Expires is non-nullable, so an unset value reads as
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using Meltavex.Common.Remoting;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This table holds all study~password correlation information
    /// </summary>
    [Serializable]
    [DataContract]
    public class StudyPassword
    {
        [DataMember]
        public virtual Int64 ID
        {
            get;
            set;
        }

        [DataMember]
        public virtual Int64 Study
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Password
        {
            get;
            set;
        }

        [DataMember]
        public virtual DateTime Expires
        {
            get;
            set;
        }

        public StudyPassword() { }
    }
}
