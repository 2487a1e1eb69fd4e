using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This class holds the params needed to find any comparison studies, not including the
    /// specific variables of mod and proc-code (which depend on looping through all of these
    /// to find the comparisons).
    /// </summary>
    [Serializable]
    [DataContract]
    public class ComparisonStudyInfo
    {
        /// <summary>
        /// Maximum number of studies to return.
        /// </summary>
        [DataMember()]
        public int MaxStudies { get; set; }

        /// <summary>
        /// The modality we need to match
        /// </summary>
        [DataMember()]
        public virtual string Modality { get; set; }
        
        /// <summary>
        /// This is a CSV list of what search algorithm methods we want to try (based on the options stored in RelatedStudyCriteria)
        /// </summary>
        [DataMember()]
        public virtual string Methods { get; set; }
    }
}
