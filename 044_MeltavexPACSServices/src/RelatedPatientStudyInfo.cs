/*
 * Groups a patient study with its relationship to the current study and its DICOM details, from
 * which ProcedureCodes is derived.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.HealthInformation;

namespace Meltavex.PACS.Services
{
    public class RelatedPatientStudyInfo
    {
        public bool RelatedToCurrentSortCriteria { get; set; }
        public StudyRelationship HowRelated { get; set; }
        public PatientStudyInfo PatientData { get; set; }
        public DicomDetailsForHP DicomDetails { get; set; }
        public List<ProcedureCodeRelationshipInfo> MappedProcedureCodes { get; set; }

        public Dictionary<StudyRelationship, int> RelationshipPriority;

        public List<string> ProcedureCodes
        {
            get
            {
                // This is null when DicomDetails is null; otherwise it is a fresh list of each
                // code's Code value, built on every read.
                return DicomDetails == null? null: DicomDetails.ProcedureCodes.Select(d => d.Code).ToList();
            }
        }
    }
}
