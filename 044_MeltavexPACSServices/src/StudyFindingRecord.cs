using System;
using System.Runtime.Serialization;
using Meltavex.Utilities;
using Meltavex.Common.Remoting;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This class provides access to a table that records and retrieves information about the different finding
    /// reports that are created per study
    /// </summary>
    [Serializable]
    [DataContract]
    public class StudyFindingRecord
    {
        [DataMember]
        public virtual Int64 ID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string StudyUID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Findings
        {
            get;
            set;
        }

        [DataMember]
        public virtual int UserID
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a record that has never been modified can carry no date at all.
        /// </summary>
        [DataMember]
        public virtual DateTime? ModifiedDate
        {
            get;
            set;
        }

        public StudyFindingRecord() { }
    }
}
