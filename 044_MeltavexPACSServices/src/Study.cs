using System;
using System.Linq;
using System.Runtime.Serialization;
using Meltavex.Storage;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Full study record. Status, ProcedureStatus, Priority and StorageID are sent through the
    /// private m_ members marked DataMember. The enum properties have no DataMember, so they are
    /// never written themselves.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Study
    {
        [DataMember()]
        public virtual long ID
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string StudyUID
        {
            get;
            set;
        }

        /// <summary>
        /// The long key of the patient, not the patient ID string.
        /// </summary>
        [DataMember()]
        public virtual long Patient
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string StudyID
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Institution
        {
            get;
            set;
        }

        [DataMember()]
        public virtual DateTime StudyDate
        {
            get;
            set;
        }

        /// <summary>
        /// The accession number of this study
        /// </summary>
        [DataMember()]
        public virtual string Accession
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Modality
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string AnatomicalArea
        {
            get;
            set;
        }

        /// <summary>
        /// RadiologistID, PhysicianID, CurrentUser, TechID and AssignedTo are nullable, so null
        /// means no one is assigned.
        /// </summary>
        [DataMember()] 
        public virtual Int32? RadiologistID
        {
            get;
            set; 
        }

        [DataMember()] 
        public virtual Int32? PhysicianID
        {
            get;
            set;
        }

        [DataMember()]
        public virtual Boolean HasKeyImages
        {
            get;
            set;
        }

        [DataMember()]
        public virtual Boolean IsTeachingFile
        {
            get;
            set;
        }

        /// <summary>
        /// This is private but still a DataMember, so DataContractSerializer writes it under the
        /// name "m_Status". Renaming it breaks the contract.
        /// </summary>
        [DataMember()]
        private Int32 m_Status
        {
            get;
            set;
        }

        [DataMember()]
        public virtual DateTime LastStatusUpdate
        {
            get;
            set;
        }

        [DataMember()]
        public virtual Int32? CurrentUser
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Custom1
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Custom2
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Custom3
        {
            get;
            set;
        }

        /// <summary>
        /// The last time this study was updated.
        /// </summary>
        [DataMember()]
        public virtual DateTime ModifiedDate
        {
            get;
            set;
        }

        /// <summary>
        /// The ID of the current technician assigned to this study.
        /// </summary>
        [DataMember()]
        public virtual Int32? TechID
        {
            get;
            set;
        }

        /// <summary>
        /// a flag that indicates this study has a report.
        /// </summary>
        [DataMember()]
        public virtual bool HasReport
        {
            get;
            set;
        }

        [DataMember()]
        public virtual string Comments
        {
            get;
            set;
        }

        /// <summary>
        /// A flag indicating this study is invalid for transferring.  It should be removed
        /// from db (this can happen if patient is already present and has a dup accession).
        /// </summary>
        [DataMember()]
        public virtual bool IsValid
        {
            // Defaults to false when the value is not sent, so a study whose sender omits this is
            // read as invalid.
            get;
            set;
        }

        /// <summary>
        /// Holds ProcedureStatus as a byte. The enum value must fit in 0-255, or the cast in the
        /// setter truncates it.
        /// </summary>
        [DataMember()]
        private Byte m_ProcedureStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Holds Priority as a byte, so StudyPriority values above 255 would be truncated by the
        /// setter's cast.
        /// </summary>
        [DataMember()]
        private Byte m_Priority
        {
            get;
            set;
        }

        /// <summary>
        /// The facility this patient is in.
        /// </summary>
        [DataMember()]
        public virtual Int32 FacilityID
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the site code string.
        /// </summary>
        [DataMember()]
        public virtual string SiteCode
        {
            get;
            set;
        }

        [DataMember()]
        public virtual Int32? AssignedTo
        {
            get;
            set;
        }

        [DataMember()]
        public virtual DateTime? AssignedToDate
        {
            get;
            set;
        }

        /// <summary>
        /// This is the dicom details from HP
        /// </summary>
        [DataMember()]
        public virtual string DicomDetails
        {
            // A single string carrying the details. Its format is not defined here.
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a study can exist with no storage recorded.
        /// </summary>
        [DataMember()]
        private Byte? m_StorageID
        {
            get;
            set;
        }

        /// <summary>
        /// The status level of this study.
        /// </summary>
        public StudyStatus Status
        {
            get
            {
                // An enum cast does not check its value, so a number with no StudyStatus name
                // passes through unchanged.
                return (StudyStatus)m_Status;
            }
            set
            {
                // Writes only the int. Status itself is not serialized, so this backing member is
                // what goes on the wire.
                m_Status = (int)value;
            }
        }

        // Shadow properties for the enums
        public ProcedureStatus ProcedureStatus
        {
            get
            {
                // The cast does not check the value, so unnamed byte values survive a round trip.
                return (ProcedureStatus)m_ProcedureStatus;
            }
            set
            {
                m_ProcedureStatus = (Byte)value;
            }

        }

        public StudyPriority Priority
        {
            get
            {
                return (StudyPriority)m_Priority;
            }
            set
            {
                m_Priority = (Byte)value;
            }
        }

        /// <summary>
        /// Contains the ID of the storage that the image data is stored in.
        /// </summary>
        public StorageTypes StorageID
        {
            get
            {
                // When m_StorageID is null, this read throws InvalidOperationException. Callers
                // must know a storage is set before reading this.
                return (StorageTypes)m_StorageID.Value;
            }

            set
            {
                // Setting this always makes m_StorageID non-null, so the getter works from then
                // on. StorageTypes values must fit in a byte.
                m_StorageID = (Byte)value;
            }
        }
    }
}
