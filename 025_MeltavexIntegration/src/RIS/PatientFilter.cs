using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Patient search criteria. A patient ID belongs to a patient group, per PatientIdentifier, so
    /// the two are read as a pair.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PatientFilter
    {
        /// <summary>
        /// The ID of a patient.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// The ID of a patient group.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary>
        /// The first name of a patient.
        /// </summary>
        [DataMember]
        public string FirstName { get; set; }

        /// <summary>
        /// The last name of a patient.
        /// </summary>
        [DataMember]
        public string LastName { get; set; }
    }
}
