using System;

namespace Meltavex.PACS.Services
{
    [Flags]
    public enum StudyRelationship
    {
        None                                = 0,
        SameProcedure                       = 1 << 0,
        SameModality                        = 1 << 1,
        RelatedProcedure                    = 1 << 2,
        SimilarStudyDescription             = 1 << 3,
        SamePatient                         = 1 << 4,
        OtherStudyForSPS                    = 1 << 5,
        SpsFromSameAccession                = 1 << 6,

        /// <summary>
        /// 0xFF sets every defined bit along with one unused one, so any HasFlag check on Self
        /// returns true.
        /// </summary>
        Self                                = 0xFF,
        
        /// <summary>
        /// Combined shortcut; a relationship of 6 (4 | 2) matches it.
        /// </summary>
        RelatedProcedureSameModality        = RelatedProcedure | SameModality,
        SimilarStudyDescriptionSameModality = SimilarStudyDescription | SameModality,
    }
}
