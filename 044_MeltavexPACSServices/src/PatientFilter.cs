/*
 * Collects patient search criteria sent between client and server. The four string criteria pass
 * through the inherited PrepStringForDBQuery on every read. The stored text therefore keeps its
 * '*' wildcards, and callers see '%' instead only while IsDBQuery is true. The remaining criteria
 * are nullable, so a caller can leave each one without a value instead of sending a default such
 * as false or DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class PatientFilter : FilterBase
    {
        private string _patientGroup;

        [DataMember]
        public string PatientGroup
        {
            get { return PrepStringForDBQuery(_patientGroup); }
            set { _patientGroup = value; }
        }

        private string _patientID;

        [DataMember]
        public string PatientID
        {
            // Example: PatientID set to "12*" reads as "12%" with IsDBQuery true, and as "12*"
            // again once IsDBQuery is set to false.
            get { return PrepStringForDBQuery(_patientID); }
            set { _patientID = value; }
        }

        private string _lastName;

        [DataMember]
        public string LastName
        {
            get { return PrepStringForDBQuery(_lastName); }
            set { _lastName = value; }
        }

        private string _firstName;

        [DataMember]
        public string FirstName
        {
            get { return PrepStringForDBQuery(_firstName); }
            set { _firstName = value; }
        }

        [DataMember]
        public DateTime? BirthTime { get; set; }

        [DataMember]
        public char? Gender { get; set; }

        [DataMember]
        public DateTime? ModifiedDateStart { get; set; }

        [DataMember]
        public DateTime? ModifiedDateEnd { get; set; }

        [DataMember]
        public bool? IsVerified { get; set; }

        [DataMember]
        public bool? IsValid { get; set; }
        
        [DataMember]
        public DateTime? StudyDateStart { get; set; }
        
        [DataMember]
        public DateTime? StudyDateEnd { get; set; }

        [DataMember]
        public long? ID { get; set; }
    }
}
