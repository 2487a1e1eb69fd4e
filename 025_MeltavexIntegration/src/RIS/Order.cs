/*
 * Data contract for the ordering details of a study, linked to it only through Accession. It holds
 * who referred the patient, how to reach them, and the complaint, reason and notes.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    [Serializable]
    [DataContract]
    public class Order
    {
        [DataMember]
        public string Accession { get; set; }

        [DataMember]
        public string ReferringPhysicianLastName { get; set; }

        [DataMember]
        public string ReferringPhysicianFirstName { get; set; }

        /// <summary>
        /// Phone numbers are free-form strings, and their format is not checked here.
        /// </summary>
        [DataMember]
        public string ReferringPhysicianWorkPhone { get; set; }

        [DataMember]
        public string ReferringPhysicianMobilePhone { get; set; }

        [DataMember]
        public string PatientComplaint { get; set; }

        [DataMember]
        public string PhysicianReason { get; set; }

        [DataMember]
        public string Notes { get; set; }
    }
}
