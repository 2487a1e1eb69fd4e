namespace Meltavex.PACS.Services
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Possible values for the PeerReviewPosition
    /// </summary>
    /// <remarks>
    /// Numeric values align with CAT values; do not change unless CAT numbers change.
    /// Spacing of numeric values allows for additional nodes noting type of Discrepancy.
    /// </remarks>
    [DataContract]
    public enum PeerReviewPositions
    {
        /// <summary>
        /// No position chosen yet, the default value; it is not a position to send.
        /// </summary>
        None = 0,

        /// <summary>
        /// Keep the gaps of ten, so that discrepancy subtypes such as 25 can be added between the
        /// existing values.
        /// </summary>
        [EnumMember]
        Concur = 10,

        [EnumMember]
        Discrepancy_Minor = 20,

        [EnumMember]
        Discrepancy_Intermediate = 30,

        [EnumMember]
        Discrepancy_Major = 40
    }
}
