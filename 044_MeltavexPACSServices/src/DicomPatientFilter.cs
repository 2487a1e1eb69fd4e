using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Used for QueryPatientInfo remote messages, this class is the server-side query for DicomPatient Info.
    /// </summary>
    [Serializable]
    public class DicomPatientFilter : FilterBase
    {
        private string[] _patientIDs;

        /// <summary>
        /// An array of patient IDs. This should normally be only one ID, but it's possible that you may have a small range of patient IDs in here.
        /// </summary>
        [DataMember]
        public string[] PatientIDs
        {
            // This getter rewrites the stored array in place, so the caller's array is changed as
            // well. Reading it a second time finds no * left to replace.
            get
            {
                if (_patientIDs != null)
                {
                    for (var x = 0; x < _patientIDs.Length; x++)
                    {
                        // Null entries go through unchanged. For example, "SMI*" becomes "SMI%".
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
            // As with every other filter getter, the conversion happens on read. The stored value
            // keeps the client's * wildcard.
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
    }
}
