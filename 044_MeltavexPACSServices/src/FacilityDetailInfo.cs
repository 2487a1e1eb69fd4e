/*
 * Carries the same five settings and StorageID as FacilityDetail, plus three more storage fields.
 * The properties are non-virtual and the class is separate, with no inheritance between the two,
 * so converting one into the other means copying field by field.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class FacilityDetailInfo
    {
        [DataMember]
        public int      FacilityID              { get; set; }

        [DataMember]
        public bool     CreateRISProcedures     { get; set; }

        [DataMember]
        public bool     HasShortTermStudies     { get; set; }

        [DataMember]
        public bool     OffsiteBackupEnabled    { get; set; }

        [DataMember]
        public bool     UpdateRISProcedures     { get; set; }

        /// <summary>
        /// StorageType and StorageID are nullable bytes, allowing null or 0–255.
        /// </summary>
        [DataMember]
        public byte?    StorageType             { get; set; }

        [DataMember]
        public byte?    StorageID               { get; set; }

        [DataMember]
        public string   StorageDescription      { get; set; }

        [DataMember]
        public string   StorageContext          { get; set; }
    }
}
