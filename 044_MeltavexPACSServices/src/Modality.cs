/*
 * Describes one modality code with its description, usage flag and a byte-sized prior-studies
 * value, all as virtual data-contract properties.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
 {
    [DataContract]
    [Serializable]
    public class Modality
    {
        [DataMember]
        public virtual string Code { get; set; }
        
        [DataMember]
        public virtual string Description { get; set; }
        
        /// <summary>
        /// A byte, so values run 0–255.
        /// </summary>
        [DataMember]
        public virtual byte PriorRelatedStudiesToRoute { get; set; }
        
        [DataMember]
        public virtual bool InUse { get; set; }
    }
}
