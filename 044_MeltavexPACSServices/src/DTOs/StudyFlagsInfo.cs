/*
 * Holds three optional study flags, each true, false or null when the flag does not apply.
 */
using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services.DTOs
{
    [Serializable]
    [DataContract]
    public class StudyFlagsInfo  // null = not applicable
    {
        public bool? HasKeyImages { get; set; }

        public bool? IsTeachingFile { get; set; }

        public bool? IsStudyOfInterest { get; set; }
    }
}
