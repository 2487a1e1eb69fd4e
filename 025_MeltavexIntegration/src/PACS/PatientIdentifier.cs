/*
 * Minimal data contract that names one patient by the pair PatientID and PatientGroup.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class PatientIdentifier
    {
        [DataMember]
        public string PatientID { get; set; }

        [DataMember]
        public string PatientGroup { get; set; }
    }
}
