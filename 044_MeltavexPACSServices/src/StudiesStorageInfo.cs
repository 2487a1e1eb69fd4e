/*
 * Serializable data contract that pairs a study's patient and identifying details with where the
 * study is stored. It has no logic, and every property is a DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class StudiesStorageInfo
    {
        [DataMember()]
        public long ID
        {
            get;
            set;
        }

        [DataMember()]
        public string PatientGroup
        {
            get;
            set;
        }

        [DataMember()]
        public string PatientID
        {
            get;
            set;
        }

        [DataMember()]
        public string FirstName
        {
            get;
            set;
        }

        [DataMember()]
        public string LastName
        {
            get;
            set;
        }
        [DataMember()]
        public string StudyUID
        {
            get;
            set;
        }

        /// <summary>
        /// StudyDate is a non-nullable DateTime, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember()]
        public DateTime StudyDate
        {
            get;
            set;
        }
        
        /// <summary>
        /// The accession number of the study.
        /// </summary>
        [DataMember()]
        public string Accession
        {
            get;
            set;
        }
        
        /// <summary>
        /// The modality of the study.
        /// </summary>
        [DataMember()]
        public string Modality
        {
            get;
            set;
        }

        /// <summary>
        /// StorageType is nullable, so a study with no storage type reads null rather than 0.
        /// </summary>
        [DataMember()]
        public Byte? StorageType
        {
            get;
            set;
        }

        /// <summary>
        /// StorageDescription and StorageContext are free strings, and no format is imposed on them
        /// here.
        /// </summary>
        [DataMember()]
        public string StorageDescription
        {
            get;
            set;
        }

        [DataMember()]
        public string StorageContext
        {
            get;
            set;
        }

    }
}
