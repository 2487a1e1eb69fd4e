namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// The map rows of one anonymized image, from its patient down: each level's row id, source
    /// hash and replacement identifiers. A level that has no row has id 0 and null strings.
    /// </summary>
    public class AnonymizeStudySeriesImageInfo
    {
        public long Patient { get; set; }

        public string SourcePatientHash { get; set; }

        public string AnonymizedPatientId { get; set; }

        public string AnonymizedPatientGroup { get; set; }

        public long StudyId { get; set; }

        public string SourceStudyHash { get; set; }

        public string AnonymizedStudyUid { get; set; }

        public string AnonymizedStudyId { get; set; }

        public string AnonymizedAccession { get; set; }

        public long SeriesId { get; set; }

        public string SourceSeriesHash { get; set; }

        public string AnonymizedSeriesUid { get; set; }

        public long ImageId { get; set; }

        public string SourceImageHash { get; set; }

        public string AnonymizedImageUid { get; set; }
    }
}
