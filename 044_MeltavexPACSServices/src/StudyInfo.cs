/*
 * Defines data-transfer types for studies and related records exchanged with the PACS services.
 * Most are plain property bags marked Serializable and DataContract. Their public parameterless
 * constructors leave every property at its type default: null for strings and nullable values, 0
 * for numbers, false for flags and DateTime.MinValue for dates. NovaExchangeFilter<TFilter>
 * differs: it wraps any filter together with a NovaExchangeID, and it checks once per closed
 * generic type that TFilter is marked serializable before it can be used. WorklistStudy carries
 * only the Serializable attribute.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class StudyInfo
    {
        #region Constructors (1) 

        public StudyInfo()
            
        {
        }

        #endregion Constructors
        
        #region Properties (41) 

        [DataMember]
        public string AdmissionID { get; set; }

        [DataMember]
        public string Accession { get; set; }

        /// <summary>
        /// ModifiedDate, LastStatusUpdate and StudyDate are non-nullable, unlike AssignedToDate, so
        /// an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime ModifiedDate { get; set; }

        [DataMember]
        public string AnatomicalArea { get; set; }

        [DataMember]
        public int? AssignedTo { get; set; }

        [DataMember]
        public DateTime? AssignedToDate { get; set; }

        /// <summary>
        /// Read-only alias with no backing field: it always returns InstitutionalDepartmentName, so
        /// setting that property changes what this one reports.
        /// </summary>
        [Obsolete("Please use InstitutionalDepartmentName")]
        [DataMember]
        public string DepartmentName
        {
            get { return InstitutionalDepartmentName; }
        }

        [DataMember]
        public string InstitutionalDepartmentName { get; set; }

        [DataMember]
        public string Comments { get; set; }

        [DataMember]
        public int? CurrentUser { get; set; }

        [DataMember]
        public string Custom1 { get; set; }

        [DataMember]
        public string Custom2 { get; set; }

        [DataMember]
        public string Custom3 { get; set; }

        [DataMember]
        public int FacilityID { get; set; }

        [DataMember]
        public string FacilityName { get; set; }

        [DataMember]
        public bool HasKeyImages { get; set; }

        [DataMember]
        public bool HasReport { get; set; }

        [DataMember]
        public string Institution { get; set; }

        [DataMember]
        public bool IsStudyOfInterest { get; set; }

        [DataMember]
        public bool IsTeachingFile { get; set; }

        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public DateTime LastStatusUpdate { get; set; }

        [DataMember]
        public string Modality { get; set; }

        [DataMember]
        public string PatientGroup { get; set; }

        [DataMember]
        public string PatientID { get; set; }

        [DataMember]
        public int? PhysicianID { get; set; }

        [DataMember]
        public int PreviousStatus { get; set; }

        [DataMember]
        public int? PreviousStatusUser { get; set; }

        /// <summary>
        /// Priority and ProcedureStatus are bytes and hold 0 to 255, while Status and
        /// PreviousStatus are ints.
        /// </summary>
        [DataMember]
        public byte Priority { get; set; }

        [DataMember]
        public byte ProcedureStatus { get; set; }

        [DataMember]
        public int? RadiologistID { get; set; }

        [DataMember]
        public string SiteCode { get; set; }

        [DataMember]
        public DateTime StudyDate { get; set; }

        [DataMember]
        public string DicomDetails { get; set; }

        [DataMember]
        public string StudyID { get; set; }

        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// Nullable byte, so a null StorageID is kept apart from 0.
        /// </summary>
        [DataMember]
        public byte? StorageID { get; set; }

        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public int? TechID { get; set; }

        [DataMember]
        public bool CachedStudy { get; set; }
        
        [DataMember]
        public string NovaExchangeID { get; set; }
        
        #endregion Properties
    }

    [Serializable]
    [DataContract]
    public class StudyPresentationStatesInfo : DatasetUIDInfo
    {
        #region Constructors (1) 

        /// <summary>
        /// Adds no members of its own; everything it carries comes from DatasetUIDInfo.
        /// </summary>
        public StudyPresentationStatesInfo()
        {
        }

        #endregion Constructors
    }

    [Serializable]
    [DataContract]
    public class StudyUtilizationInfo
    {
        #region Constructors (1) 

        public StudyUtilizationInfo()
            
        {
        }

        #endregion Constructors

        #region Properties (13) 

        /// <summary>
        /// All properties are virtual; StudyDate is non-nullable while LastUpdate is nullable.
        /// </summary>
        [DataMember]
        public virtual string Accession { get; set; }

        [DataMember]
        public virtual string Assessment { get; set; }

        [DataMember]
        public virtual string Comment { get; set; }

        [DataMember]
        public virtual string Facility { get; set; }

        [DataMember]
        public virtual DateTime? LastUpdate { get; set; }

        [DataMember]
        public virtual string Modality { get; set; }

        [DataMember]
        public virtual string PatientGroup { get; set; }

        [DataMember]
        public virtual string PatientID { get; set; }

        [DataMember]
        public virtual string ReviewedFirstName { get; set; }

        [DataMember]
        public virtual string ReviewedLastName { get; set; }

        [DataMember]
        public virtual DateTime StudyDate { get; set; }

        [DataMember]
        public virtual string StudyUID { get; set; }

        [DataMember]
        public virtual string UserName { get; set; }

        #endregion Properties
    }

    [Serializable]
    [DataContract]
    public class UserDestinationInfo
    {
        #region Constructors (1) 

        public UserDestinationInfo()
        {
        }

        #endregion Constructors

        #region Properties (3) 

        /// <summary>
        /// Pairs a UserID with a DestinationID under its own ID; all three are non-nullable ints
        /// that start at 0.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int UserID { get; set; }

        [DataMember]
        public int DestinationID { get; set; }

        #endregion Properties
    }

    [Serializable]
    public class NovaExchangeFilter<TFilter>
    {
        #region Constructors (1) 

        /// <summary>
        /// A static constructor runs once per closed generic type before its first use, so
        /// NovaExchangeFilter&lt;PatientFilter&gt; and NovaExchangeFilter&lt;DicomStudyFilter&gt;
        /// are each checked separately.
        /// </summary>
        static NovaExchangeFilter()
        {
            ConstrainType(typeof (TFilter));
        }

        #endregion Constructors

        #region Properties (2) 

        [DataMember]
        public TFilter Filter { get; set; }

        [DataMember]
        public string NovaExchangeID { get; set; }

        #endregion Properties

        #region Methods (1) 

        // <summary>
        // Constrains the Type which can be used this way to that we can ensure that we
        // end up with something that is serializable
        // </summary>
        // <param name="type"></param>
        private static void ConstrainType(Type type)
        {
            // Type.IsSerializable is true when the type carries the Serializable attribute, as
            // every filter class here does, and also for primitives and string. Example:
            // NovaExchangeFilter<PatientFilter> passes, while a class without the attribute fails
            // the check.
            if (!type.IsSerializable)
            {
                // An exception thrown here escapes a static constructor, so callers see it wrapped
                // in a TypeInitializationException, and every later use of the same closed type
                // throws again.
                throw new InvalidOperationException("The type " + type + " is not serializable");
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Every property is virtual, so a derived class can override any of them; Study holds a long
    /// while StudyUID holds the string UID.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UtilizationInfo
    {
        #region Constructors (1) 

        public UtilizationInfo()
            
        {
        }

        #endregion Constructors

        #region Properties (7) 

        [DataMember]
        public virtual long ID { get; set; }

        [DataMember]
        public virtual string Comment { get; set; }

        [DataMember]
        public virtual DateTime LastUpdate { get; set; }

        [DataMember]
        public virtual string Position { get; set; }

        [DataMember]
        public virtual long Study { get; set; }

        [DataMember]
        public virtual string StudyUID { get; set; }

        [DataMember]
        public virtual int UserID { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// UserID is nullable, so null is kept apart from user 0; the other two values are strings.
    /// </summary>
    [Serializable]
    public class WorklistStudy
    {
        public int? UserID { get; set; }
        public string StudyUID { get; set; }
        public string AssignedUserName { get; set; }
    }
}
