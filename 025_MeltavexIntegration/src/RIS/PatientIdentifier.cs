using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Same shape as PACS.PatientIdentifier but a distinct type, so neither is assignable to the
    /// other.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PatientIdentifier
    {
        /// <summary>
        /// The ID of the patient.
        /// </summary>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary>
        /// The group to which the patient ID belongs.
        /// </summary>
        [DataMember]
        public string PatientGroup { get; set; }
    }
}
