/*
 * Carries one series' patient, study and series identifiers; DataContractSerializer writes only
 * [DataMember] properties, all eleven here, while [Serializable] covers binary formatting.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class SeriesDetailInfo
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string PatientGroup { get; set; }

        [DataMember]
        public string PatientID { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset date arrives as DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime StudyDate { get; set; }

        [DataMember]
        public string Accession { get; set; }

        [DataMember]
        public string SeriesUID { get; set; }

        [DataMember]
        public string Modality { get; set; }

        [DataMember]
        public string SeriesID { get; set; }
    }
}
