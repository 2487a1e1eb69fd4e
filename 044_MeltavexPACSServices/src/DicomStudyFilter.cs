using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Used for QueryStudyInfo remote messages, this class is the server-side query for DicomStudy Info.
    /// </summary>
    [Serializable]
    public class DicomStudyFilter : FilterBase
    {
        private string[] _patientIDs;

        /// <summary>
        /// An array of patient IDs. This should normally be only one ID, but it's possible that you may have a small range of patient IDs in here.
        /// </summary>
        [DataMember]
        public string[] PatientIDs
        {
            // The caller's array is converted in place on read, so after the first read the
            // original * wildcards are gone from it.
            get
            {
                if (_patientIDs != null)
                {
                    for (var x = 0; x < _patientIDs.Length; x++)
                    {
                        _patientIDs[x] = PrepStringForDBQuery(_patientIDs[x]);
                    }
                }
                return _patientIDs;
            }
            set { _patientIDs = value; }
        }

        private string _patientGroup;

        /// <summary>
        /// Query based on a specific patient group.
        /// </summary>
        [DataMember]
        public string PatientGroup
        {
            get { return PrepStringForDBQuery(_patientGroup); }
            set { _patientGroup = value; }
        }

        private string _lastName;

        /// <summary>
        /// Query based on a patient last name. This may include wild cards.
        /// </summary>
        [DataMember]
        public string LastName
        {
            get { return PrepStringForDBQuery(_lastName); }
            set { _lastName = value; }
        }

        private string _firstName;

        /// <summary>
        /// Query based on a patient first name. This may include wild cards.
        /// </summary>
        [DataMember]
        public string FirstName
        {
            get { return PrepStringForDBQuery(_firstName); }
            set { _firstName = value; }
        }

        /// <summary>
        /// Return any studies that fall within the birth date range queried for.
        /// </summary>
        [DataMember]
        public DateTime? BirthDateRangeStart { get; set; }

        /// <summary>
        /// Return any studies that fall within the birth date range queried for.
        /// </summary>
        [DataMember]
        public DateTime? BirthDateRangeEnd { get; set; }

        private string[] _studyUIDs;

        /// <summary>
        /// Search for Studies with any of the following Study UIDs.
        /// </summary>
        [DataMember]
        public string[] StudyUIDs
        {
            // The UIDs also go through the wildcard conversion, so a * inside a UID becomes %.
            get
            {
                if (_studyUIDs != null)
                {
                    for (var x = 0; x < _studyUIDs.Length; x++)
                    {
                        _studyUIDs[x] = PrepStringForDBQuery(_studyUIDs[x]);
                    }
                }
                return _studyUIDs;
            }
            set { _studyUIDs = value; }
        }

        private string _accession;

        /// <summary>
        /// Query based on a study accession. This may include wild cards.
        /// </summary>
        [DataMember]
        public string Accession
        {
            // The getter returns the accession with * changed to %. For example, "A12*" becomes
            // "A12%".
            get { return PrepStringForDBQuery(_accession); }
            set { _accession = value; }
        }

        private string _modality;

        /// <summary>
        /// Query based on a specific study modality.
        /// </summary>
        [DataMember]
        public string Modality
        {
            // The modality is converted as well, even though no wild cards are documented for it.
            get { return PrepStringForDBQuery(_modality); }
            set { _modality = value; }
        }

        private string _anatomicalArea;

        /// <summary>
        /// Query based on a specific anatomical area. This may include wild cards.
        /// </summary>
        [DataMember]
        public string AnatomicalArea
        {
            get { return PrepStringForDBQuery(_anatomicalArea); }
            set { _anatomicalArea = value; }
        }

        private string _studyID;

        /// <summary>
        /// Query based on a study ID. This may include wild cards.
        /// </summary>
        [DataMember]
        public string StudyID
        {
            get { return PrepStringForDBQuery(_studyID); }
            set { _studyID = value; }
        }

        /// <summary>
        /// Return any DicomStudy Information that falls within the study date range queried for.
        /// </summary>
        [DataMember]
        public DateTime? StudyDateRangeStart { get; set; }

        /// <summary>
        /// Return any DicomStudy Information that falls within the study date range queried for.
        /// </summary>
        [DataMember]
        public DateTime? StudyDateRangeEnd { get; set; }

        private string _institutionName;

        /// <summary>
        /// Query based on a specific Institution. This may include wild cards.
        /// </summary>
        [DataMember]
        public string InstitutionName
        {
            // The institution name is converted on read, for example "City*" becomes "City%". Null
            // stays null.
            get { return PrepStringForDBQuery(_institutionName); }
            set { _institutionName = value; }
        }
    }
}
