/*
 * Serializable record of one patient study, identified by patient group, patient ID and study UID,
 * with its modality, area, date and procedure codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class RelatedPatientStudyData
    {
        [DataMember]
        public string PatientGroup { get; set; }
        [DataMember]
        public string PatientID { get; set; }
        [DataMember]
        public string StudyUID { get; set; }
        [DataMember]
        public string Modality { get; set; }
        [DataMember]
        public string AnatomicalArea { get; set; }
        [DataMember]
        public DateTime StudyDate { get; set; }
        /// <summary>
        /// ProcedureCodes is not initialized, so it stays null unless a caller assigns a list.
        /// </summary>
        [DataMember]
        public List<string> ProcedureCodes { get; set; }
    }
}
