using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Criteria to use when searching for related study comparisons.  This is used for the CriteriaSupported property in the
    /// IFindRelatedStudies interface, so when adding any items here we need to add them to the upgrade script for the interface.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RelatedStudyCriteria
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RelatedStudyCriteria()
        {
            // DataContractSerializer does not run constructors. A deserialized instance therefore
            // gets 0 here, not 3, unless the sender supplied the value.
            MaxDiffs = 3;
            // The same applies on deserialization: without a sent value this becomes 0, not 1.
            NumberOfStudies = 1;    // by default, pick 1 study per modality/procedure code (compare against most recent)
        }

        /// <summary>
        /// These are the bit-wise flags of the ways we can search for matching studies.
        /// </summary>
        [Flags]
        public enum MatchTypes
        {
            /// <summary>
            /// Each value is a distinct power of two, so criteria can be combined. For example,
            /// ModalityAndProcedureCode | ModalityAndRelatedProcedureCodes = 1 | 4 = 5. A new value
            /// must use the next free bit (128).
            /// </summary>
            ModalityAndProcedureCode = 1,
            ModalityAndStudyDescription = 2,
            ModalityAndRelatedProcedureCodes = 4,
            StudyDescription = 8,

            // This can be done across modalities, but is based on Procedure codes and study descriptions.
            RelatedProcedureCodes = 16,

            // This can be done across modalities.
            ModalityAndSimilarDescription = 32,
            SimilarStudyDescription = 64
        }

        /// <summary>
        /// The maximum number of text differences allowed to consider two strings (not currently used)
        /// </summary>
        [DataMember()]
        public int MaxDiffs { get; set; }

        /// <summary>
        /// The maximum number of prior studies we want to return (per modality/procedure match*, at the moment)
        /// </summary>
        [DataMember()]
        public int NumberOfStudies { get; set; }

        /// <summary>
        /// These are the ways we match studies to be considered related.
        /// </summary>
        [DataMember()]
        public MatchTypes MatchCriteria { get; set; }
    }
}
