using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Procedure query criteria. Per their summaries, StartDate and EndDate both test the
    /// procedure's start time, both inclusively, and either can be sent alone.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcedureFilter
    {
        /// <summary>
        /// Only include the procedures which started on or after this time.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Only include the procedures which started on or before this time.
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones associated with this patient.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones associated with this patient group.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones that have the following Study UID.
        /// </summary>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones that have the following Accession.
        /// </summary>
        [DataMember]
        public string Accession { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones that have the following Description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// When fetching procedures, only include ones that have the following Modality.
        /// </summary>
        [DataMember]
        public string Modality { get; set; }
    }
}
