using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /* Patients normally do not (and should not) have addresses, etc. in the RIS/PACS. So this class does not implement
     * any such attributes.
     */
    [Serializable]
    [DataContract]
    public class Patient
    {
        /// <summary>
        /// Unlike PACS.Patient, this record has no MiddleName.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        [DataMember]
        public string PatientGroup { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string Gender { get; set; }

        /// <summary>
        /// Nullable, so an unknown birth date is null rather than DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? DateOfBirth { get; set; }
    }
}
