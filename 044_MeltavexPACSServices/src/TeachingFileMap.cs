/*
 * Serializable data-contract record that links a source study and patient to a target study and
 * patient, and holds teaching-case content for that pair. The content covers classification fields
 * such as organ system, anatomic location and pathologic category, and free-text reports,
 * diagnosis and typical-findings text. It also has quality and difficulty ratings, and who created
 * and last changed the record and when. Almost every member is a virtual auto-property with no
 * validation. OptionalSettings is the exception: it is non-virtual, keeps its value in a private
 * field, and is the only member given an explicit serialization order.
 */
using System;
using System.Runtime.Serialization;
using Meltavex.HealthInformation;
using Meltavex.Utilities;
using Meltavex.Common.Remoting;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This table holds the mapping between an anonymous study and the source study.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TeachingFileMap
    {
        /// <summary>
        /// Holds the OptionalSettings value; only that property reads or writes it.
        /// </summary>
        private string _OptionalSettings;
        
        /// <summary>
        /// ID is a 32-bit integer here, while the study finding and study password records use
        /// 64-bit IDs.
        /// </summary>
        [DataMember]
        public virtual Int32 ID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string SourceStudyUID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string TargetStudyUID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string TargetPatientID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Notes
        {
            get;
            set;
        }

        [DataMember]
        public virtual string SourcePatientID
        {
            get;
            set;
        }

        [DataMember]
        public virtual string SourcePatientGroup
        {
            get;
            set;
        }

        [DataMember]
        public virtual String OrganSystem
        {
            get;
            set;
        }

        [DataMember]
        public virtual String AnatomicLocation
        {
            get;
            set;
        }

        [DataMember]
        public virtual String PathologicCategory
        {
            get;
            set;
        }

        [DataMember]
        public virtual string PathologicEntity
        {
            get;
            set;
        }

        [DataMember]
        public virtual string StudyDescription
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Report
        {
            get;
            set;
        }

        [DataMember]
        public virtual string PathReport
        {
            get;
            set;
        }

        [DataMember]
        public virtual String DifferentialDiagnosis
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Etiology
        {
            get;
            set;
        }

        [DataMember]
        public virtual string LiteratureReference
        {
            get;
            set;
        }

        [DataMember]
        public virtual String TypicalClinicalPresentation
        {
            get;
            set;
        }

        [DataMember]
        public virtual String TypicalLabFindings
        {
            get;
            set;
        }

        [DataMember]
        public virtual String TypicalImagingFindings
        {
            get;
            set;
        }

        [DataMember]
        public virtual String TypicalPathologyFindings
        {
            get;
            set;
        }

        [DataMember]
        public virtual String Quality
        {
            get;
            set;
        }

        [DataMember]
        public virtual String Difficulty
        {
            get;
            set;
        }

        [DataMember]
        public virtual string CreatedUserName
        {
            get;
            set;
        }

        /// <summary>
        /// CreatedOnDate is non-nullable, so a new instance reports DateTime.MinValue until it is
        /// set, while ModifiedDate stays null.
        /// </summary>
        [DataMember]
        public virtual DateTime CreatedOnDate
        {
            get;
            set;
        }

        [DataMember]
        public virtual string ModifiedUserName
        {
            get;
            set;
        }

        [DataMember]
        public virtual DateTime? ModifiedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Order = 28 places this member after the members that have no Order in data-contract
        /// serialization, because members without an Order are written first.
        /// </summary>
        [DataMember(Order = 28)]
        public String OptionalSettings
        {
            get
            {
                return _OptionalSettings;
            }
            set
            {
                // Compares by string value, so assigning an equal string keeps the instance
                // already stored.
                if (_OptionalSettings != value)
                {
                    _OptionalSettings = value;
                }
            }
        }

        public TeachingFileMap()
        {
        }
    }
}
