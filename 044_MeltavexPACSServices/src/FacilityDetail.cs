/*
 * Describes per-facility settings as a data contract. Every property is virtual, so a subclass can
 * override any of them, and each is serialized under its own property name.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class FacilityDetail
    {
        [DataMember]
        public virtual int     FacilityID           { get; set; }

        [DataMember]
        public virtual bool    CreateRISProcedures  { get; set; }

        [DataMember]
        public virtual bool    HasShortTermStudies  { get; set; }

        [DataMember]
        public virtual bool    OffsiteBackupEnabled { get; set; }

        [DataMember]
        public virtual bool    UpdateRISProcedures  { get; set; }

        /// <summary>
        /// Nullable byte, so either null or 0–255.
        /// </summary>
        [DataMember]
        public virtual byte?   StorageID            { get; set; }
    }
}
