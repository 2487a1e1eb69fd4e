using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// These are actions that could be taken against a study.
    /// </summary>
    [DataContract]
    public enum StudyStatusTransition
    {
        /// <summary>
        /// Not marked with EnumMember, so only the declaration order fixes these values: Checkout
        /// is 0 and Unlock is 6.
        /// </summary>
        Checkout = 0,
        Undo_Checkout,
        Review,
        Reset_To_New,
        Verify,
        LockForEdit,
        Unlock,
        // Transitions of the mammography reading station's workflow (BELLENOPriorStudyRetriever).
        MarkAsDraft,
        CompleteReview,
        CompleteAddendum,
        CompleteFinal,
        // Status reports of the mammography workstation (048 BELLENOEnterpriseControlCallback).
        ViewingInBELLENO,
        UnreadToViewingInBELLENO,
        ReadingInBELLENO
    }
}
