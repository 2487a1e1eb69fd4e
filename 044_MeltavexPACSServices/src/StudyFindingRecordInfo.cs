/*
 * Serializable data-contract record that pairs one study finding with details of its author and of
 * the study it belongs to. It carries the finding text and modification date, and the author's
 * user ID and names. It also holds the study's UID, accession number, date and modality, and the
 * patient's group, ID and names. Every property is a plain auto-property with no checks, and the
 * parameterless constructor leaves all of them at their defaults.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class StudyFindingRecordInfo
    {
        [DataMember]
        public string UserFirstName
        {
            get;
            set;
        }

        [DataMember]
        public string UserLastName
        {
            get;
            set;
        }

        [DataMember]
        public string UserName
        {
            get;
            set;
        }

        [DataMember]
        public string AccessionNumber
        {
            get;
            set;
        }

        /// <summary>
        /// StudyDate is a non-nullable DateTime, so an unset value reads as DateTime.MinValue,
        /// unlike ModifiedDate, which can be null.
        /// </summary>
        [DataMember]
        public DateTime StudyDate
        {
            get;
            set;
        }

        [DataMember]
        public string PatientGroup
        {
            get;
            set;
        }

        [DataMember]
        public string PatientID
        {
            get;
            set;
        }

        [DataMember]
        public string LastName
        {
            get;
            set;
        }

        [DataMember]
        public string FirstName
        {
            get;
            set;
        }

        [DataMember]
        public string Modality
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? ModifiedDate
        {
            get;
            set;
        }

        [DataMember]
        public int UserID
        {
            get;
            set;
        }

        [DataMember]
        public string Findings
        {
            get;
            set;
        }

        [DataMember]
        public Int64 RecordID
        {
            get;
            set;
        }

        [DataMember]
        public string StudyUID
        {
            get;
            set;
        }

        public StudyFindingRecordInfo() { }
    }
}
