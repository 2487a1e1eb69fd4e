using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Keys of one procedure. ProcedureExtensions converts it to and from Procedure and maps
    /// Modality to ModalityType.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcedureIdentifier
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
        /// The modality of the procedure
        /// </summary>
        [DataMember]
        public string Modality { get; set; }

        /// <summary>
        /// The start date of the procedure if applicable.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The identifier of the procedure if multiple procedures exist for one study.
        /// </summary>
        [DataMember]
        public long? ProcedureID { get; set; }

        /// <summary>
        /// Copied in both directions by the ProcedureExtensions methods.
        /// </summary>
        [DataMember]
        public string FacilityName { get; set; }
    }
}
