using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    /// <summary>
    /// Path to one instance: patient, study, series, then InstanceNumber within that series.
    /// InstanceNumber is non-nullable, so an unset value reads as 0.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DatasetIdentifier
    {
        /// <summary>
        /// The ID of the patient.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// The group of the patient ID.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary>
        /// The UID of the study to which the dataset belongs.
        /// </summary>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// The UID of the series to which the dataset belongs.
        /// </summary>
        [DataMember]
        public string SeriesUID { get; set; }

        /// <summary>
        /// The modality of the series.
        /// </summary>
        [DataMember]
        public string SeriesModality { get; set; }

        /// <summary>
        /// The instance number of this dataset.
        /// </summary>
        [DataMember]
        public int InstanceNumber { get; set; }
    }
}
