using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Full procedure record. ToProcedureIdentifier keeps only its key fields, and ToProcedure
    /// fills only those back in.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Procedure
    {
        /// <summary>
        /// The identifier of the patient, so we know which patient is affected by procedure actions.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// The identifier of the patient group, so we know which patient is affected by procedure actions.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary>
        /// The name of the patient of this procedure.
        /// </summary>
        [DataMember]
        public string PatientName { get; set; }

        /// <summary>
        /// Returns the straight status/token that exists in the external system without translation.
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// The identifier of the procedure if multiple procedures exist for one study.
        /// </summary>
        [DataMember]
        public long? ProcedureID { get; set; }

        /// <summary>
        /// The identifier of the study to which the procedure belongs.
        /// </summary>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// The identifier of the procedure if it is the only procedure in the study.
        /// </summary>
        [DataMember]
        public string Accession { get; set; }

        /// <summary>
        /// The human-accessible description of the procedure.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// The modality type of the procedure.
        /// </summary>
        [DataMember]
        public string ModalityType { get; set; }

        /// <summary>
        /// The facility where this procedure was occurred.
        /// </summary>
        [DataMember]
        public string FacilityName { get; set; }

        /// <summary>
        /// Copied to ProcedureIdentifier.StartDate; EndDate has no counterpart there.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public ProcedurePriority? Priority { get; set; }

        [DataMember]
        public string Notes { get; set; }

        /// <summary>
        /// Non-nullable, so false covers both "no report" and "never set".
        /// </summary>
        [DataMember]
        public bool HasReport { get; set; }
    }
}
