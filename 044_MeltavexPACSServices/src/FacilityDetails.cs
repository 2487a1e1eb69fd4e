using System;
using Meltavex.Storage;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This facility class is used for updates to facility information. At the current
    /// time, the update procedures offer the ability to supply the negative value of a
    /// specific facility identifier to unlink a facilities' current link configuration.
    /// The links each facility has in their PACS database attributes control (in part) the
    /// methods used to create and update procedures on offsite remote modality worklists
    /// and query procedures on offsite PACS systems.
    /// </summary>
    [Serializable]
    public class FacilityDetails
    {
        /// <summary>
        /// The database identifier of the facility to update attributes for.
        /// </summary>
        public Nullable<Int32> FacilityID { get; set; }

        /// <summary>
        /// The create RIS procedures attribute.
        /// </summary>
        public Nullable<Boolean> CreateRISProcedures { get; set; }

        /// <summary>
        /// The update RIS procedures attribute.
        /// </summary>
        public Nullable<Boolean> UpdateRISProcedures { get; set; }

        /// <summary>
        /// Facility has short terms patients.
        /// </summary>
        public Nullable<Boolean> HasShortTermStudies { get; set; }

        /// <summary>
        /// Offsite Backup enabled for facility.
        /// </summary>
        public Nullable<Boolean> OffsiteBackupEnabled { get; set; }

        /// <summary>
        /// A free text description of the format e.g. how to serialize this identifier.
        /// </summary>
        public String StorageDescription { get; set; }

        /// <summary>
        /// Storage context - could be a URL or other serialized identifier(s) for that storage.
        /// </summary>
        public String StorageContext { get; set; }

        /// <summary>
        /// Storage type.
        /// </summary>
        public StorageTypes StorageType { get; set; }
    }
}
