using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// One image to anonymize and the identifiers its copy takes. The window values are written
    /// only when given.
    /// </summary>
    public class AnonymizeImageObject
    {
        public DicomFile DicomFileToAnonymize { get; set; }

        public string AnonymizedStudyUID { get; set; }

        public string AnonymizedStudyID { get; set; }

        public string AnonymizedSeriesUID { get; set; }

        public string AnonymizedImageUID { get; set; }

        public string AnonymizedPatientID { get; set; }

        public string AnonymizedPatientGroup { get; set; }

        public PersonName AnonymizedPatientName { get; set; }

        public PersonName AnonymizedPhysicianName { get; set; }

        public string AnonymizedStudyDescription { get; set; }

        public double? LUTWindowCenter { get; set; }

        public double? LUTWindowWidth { get; set; }

        public bool IsTeachingFile { get; set; }
    }
}
