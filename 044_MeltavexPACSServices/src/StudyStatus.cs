namespace Meltavex.PACS.Services
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum StudyStatus
    {
        /// <summary>
        /// The values are fixed explicitly, so they stay stable when stored or sent even if members
        /// are reordered.
        /// </summary>
        [EnumMember]
        New = 0,

        /// <summary>
        /// Study has been reviewed by any user
        /// </summary>
        [EnumMember]
        Reviewed = 1,

        /// <summary>
        /// Study has been checked out by an user for transcription
        /// </summary>
        [EnumMember]
        Checked_Out = 2,

        /// <summary>
        /// Has been signed
        /// </summary>
        [EnumMember]
        Verified = 3,

        /// <summary>
        /// Has arrived from another PACS system; can not be deleted or undone
        /// </summary>
        [EnumMember]
        Imported = 4,

        /// <summary>
        /// Indicates a study has a "password" on it, requiring the password to view the study.
        /// It can be deleted and undone.
        /// </summary>
        [EnumMember]
        LockedForEdit = 5,

        // Statuses of the mammography reading station's workflow (BELLENOPriorStudyRetriever).
        [EnumMember]
        UpdatesRequested = 6,

        [EnumMember]
        Draft = 7,

        [EnumMember]
        Complete = 8,

        [EnumMember]
        ComponentReviewed = 9
    }
}
