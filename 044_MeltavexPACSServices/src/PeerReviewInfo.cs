/*
 * Records one peer-review entry, linking a user to a study with a position and a comment, as
 * virtual data-contract properties.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class PeerReviewInfo
    {
        [DataMember]
        public virtual int          PeerReviewID    { get; set; }

        [DataMember]
        public virtual int          UserID          { get; set; }

        [DataMember]
        public virtual string       StudyUID        { get; set; }

        [DataMember]
        public virtual string       Position        { get; set; }

        [DataMember]
        public virtual string       Comment         { get; set; }

        /// <summary>
        /// Non-nullable; an unset value is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public virtual DateTime     LastUpdate      { get; set; }

        [DataMember]
        public virtual string       StudyID         { get; set; }

        /// <summary>
        /// Nullable, unlike UserID, which defaults to 0 when unset.
        /// </summary>
        [DataMember]
        public virtual int?         CurrentUser     { get; set; }
    }
}
