using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    /// <summary>
    /// Locates a study. PatientID is scoped by PatientGroup, and Modality is the modality of the
    /// study's procedure.
    /// </summary>
    [Serializable]
    [DataContract]
    public class StudyIdentifier
    {
        /// <summary>
        /// The identifier of the patient.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// The identifier of the patient group.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary>
        /// The identifier for the study.
        /// </summary>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// The accession number of the study.
        /// </summary>
        [DataMember]
        public string Accession { get; set; }

        /// <summary>
        /// The modality associated with the procedure for the study.
        /// </summary>
        [DataMember]
        public string Modality { get; set; }
    }
}
