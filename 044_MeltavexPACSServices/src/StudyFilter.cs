using System;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Filter a query for studies.
    /// </summary>
    [Serializable]
    public class StudyFilter : FilterBase
	{
        /// <summary>
        /// Group of the requested studies.
        /// </summary>
        private string _patientGroup;
        /// <summary>
        /// Each string getter returns PrepStringForDBQuery applied to the stored value, never the
        /// raw text. Null means the criterion was not supplied.
        /// </summary>
        [DataMember]
        public string PatientGroup
        {
            get { return this.PrepStringForDBQuery(_patientGroup); }
            set { _patientGroup = value; }
        }

        /// <summary>
        /// Unique patient Identifier of the requested studies.
        /// </summary>
        private string _patientID;
        [DataMember]
        public string PatientID
        {
            get { return this.PrepStringForDBQuery(_patientID); }
            set { _patientID = value; }
        }

        /// <summary>
        /// Unique study instance identifier for a requested image file.
        /// </summary>
        private string _studyUID;
        [DataMember]
        public string StudyUID
        {
            get { return this.PrepStringForDBQuery(_studyUID); }
            set { _studyUID = value; }
        }

        /// <summary>
        /// Institution specific identifier for the requested studies.
        /// </summary>
        private string _studyID;
        [DataMember]
        public string StudyID
        {
            get { return this.PrepStringForDBQuery(_studyID); }
            set { _studyID = value; }
        }

        /// <summary>
        /// Another study identifier that identifies specific modality instances and the corresponding imaging order.
        /// </summary>
        private string _accession;
		[DataMember]
		public string Accession
        {
            get { return this.PrepStringForDBQuery(_accession); }
            set { _accession = value; }
        }

        /// <summary>
        /// Modality of the requested studies.
        /// </summary>
        private string _modality;
        [DataMember]
        public string Modality
        {
            get { return this.PrepStringForDBQuery(_modality); }
            set { _modality = value; }
        }

        /// <summary>
        /// Start Time of the study as retrived from the header.
        /// </summary>
        [DataMember] public DateTime? StudyStart { get; set; }

        /// <summary>
        /// End Time of the study as retrived from the header.
        /// </summary>
        [DataMember] public DateTime? StudyEnd { get; set; }
    }
}
