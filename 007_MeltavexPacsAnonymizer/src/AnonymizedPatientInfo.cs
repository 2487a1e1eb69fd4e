using System;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// The replacement identity kept for one source patient, read from its patient map row.
    /// </summary>
    public class AnonymizedPatientInfo
    {
        public long Patient { get; set; }

        public string SourcePatientHash { get; set; }

        public string AnonymizedPatientId { get; set; }

        public string AnonymizedPatientGroup { get; set; }

        public string AnonymizedFirstName { get; set; }

        public string AnonymizedLastName { get; set; }

        public string AnonymizedPatientGender { get; set; }

        public DateTime AnonymizedBirthTime { get; set; }
    }
}
