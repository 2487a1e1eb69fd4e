using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Lookup by name only. PhysicianDataFilter adds the UserID and IsReferring criteria.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PhysicianFilter
    {
        /// <summary>
        /// The first name of the physician.
        /// </summary>
        [DataMember]
        public string FirstName { get; set; }

        /// <summary>
        /// The last name of the physician.
        /// </summary>
        [DataMember]
        public string LastName { get; set; }
    }
}
