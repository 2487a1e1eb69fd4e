/*
 * Data contract for a patient's identity and demographics, keyed by PatientID within PatientGroup.
 * DateOfBirth is nullable, so an unknown birth date stays null instead of becoming
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class Patient
    {
        [DataMember]
        public string PatientID { get; set; }

        [DataMember]
        public string PatientGroup { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public string Gender { get; set; }

        [DataMember]
        public DateTime? DateOfBirth { get; set; }
    }
}
