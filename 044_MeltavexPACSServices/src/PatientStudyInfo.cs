/*
 * Flattens one study into a single data-contract row, together with its patient, radiologist,
 * physician, current user, assignee and classification labels. User references come as nullable
 * IDs alongside their user names and name strings, so no nested objects travel. Members carry no
 * Name or Order, so each wire name is the property name and DataContractSerializer orders the
 * members alphabetically; renaming a property changes the contract.
 */
namespace Meltavex.PACS.Services
{
    using System;
    using System.Runtime.Serialization;


    [DataContract]
    [Serializable]
    public class PatientStudyInfo
    {
        [DataMember]
        public string       PatientID                   { get; set; }

        [DataMember]
        public string       LastName                    { get; set; }

        [DataMember]
        public string       FirstName                   { get; set; }

        /// <summary>
        /// Nullable, unlike StudyDate, so a missing birth time stays null.
        /// </summary>
        [DataMember]
        public DateTime?    BirthTime                   { get; set; }

        [DataMember]
        public string       Gender                      { get; set; }

        /// <summary>
        /// Long numeric key, distinct from the string StudyUID and StudyID below.
        /// </summary>
        [DataMember]
        public long         Study                       { get; set; }

        [DataMember]
        public string       StudyUID                    { get; set; }

        [DataMember]
        public string       StudyID                     { get; set; }

        [DataMember]
        public string       Accession                   { get; set; }

        [DataMember]
        public string       SiteCode                    { get; set; }

        [DataMember]
        public string       Institution                 { get; set; }

        /// <summary>
        /// Non-nullable; an unset value is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime     StudyDate                   { get; set; }

        [DataMember]
        public string       Modality                    { get; set; }

        [DataMember]
        public string       AnatomicalArea              { get; set; }

        /// <summary>
        /// RadiologistID and StudiesPhysicianID are nullable, and the user-name and name strings
        /// further down accompany them.
        /// </summary>
        [DataMember]
        public int?         RadiologistID               { get; set; }

        [DataMember]
        public int?         StudiesPhysicianID          { get; set; }

        [DataMember]
        public bool         HasKeyImages                { get; set; }

        /// <summary>
        /// Written as Nullable&lt;bool&gt;: null, true and false are three distinct states, unlike
        /// the plain bool HasKeyImages above.
        /// </summary>
        [DataMember]
        public Nullable<bool> HasCriticalFindings       { get; set; }

        [DataMember]
        public bool         IsTeachingFile              { get; set; }

        [DataMember]
        public bool         HasReport                   { get; set; }

        [DataMember]
        public int          Status                      { get; set; }

        /// <summary>
        /// Nullable user ID; CurrentUserUserName and the name fields below go with it.
        /// </summary>
        [DataMember]
        public int?         CurrentUser                 { get; set; }

        /// <summary>
        /// Nullable here, while ExchangeCacheSeriesInfo.NumImages is a plain int.
        /// </summary>
        [DataMember]
        public int?         NumImages                   { get; set; }

        [DataMember]
        public string       RadiologistUserName         { get; set; }

        [DataMember]
        public string       RadiologistFirstName        { get; set; }

        [DataMember]
        public string       RadiologistLastName         { get; set; }

        [DataMember]
        public string       PhysicianUserName           { get; set; }

        [DataMember]
        public string       PhysicianFirstName          { get; set; }

        [DataMember]
        public string       PhysicianLastName           { get; set; }

        [DataMember]
        public string       CurrentUserUserName         { get; set; }

        [DataMember]
        public string       CurrentUserFirstName        { get; set; }

        [DataMember]
        public string       CurrentUserLastName         { get; set; }

        /// <summary>
        /// Custom1 to Custom3 are free-form strings whose meaning this class does not fix.
        /// </summary>
        [DataMember]
        public string       Custom1                     { get; set; }

        [DataMember]
        public string       Custom2                     { get; set; }

        [DataMember]
        public string       Custom3                     { get; set; }

        [DataMember]
        public string       Comments                    { get; set; }

        /// <summary>
        /// ProcedureStatus and Priority are bytes (0–255), narrower than the int Priority on
        /// ExchangeCacheStudyInfo, so copying from there needs an explicit cast.
        /// </summary>
        [DataMember]
        public byte         ProcedureStatus             { get; set; }

        [DataMember]
        public byte         Priority                    { get; set; }

        [DataMember]
        public bool         IsValid                     { get; set; }

        [DataMember]
        public string       PatientGroup                { get; set; }

        [DataMember]
        public int          FacilityID                  { get; set; }

        [DataMember]
        public string       FacilityName                { get; set; }

        /// <summary>
        /// AssignedTo and AssignedToDate are both nullable, and no code here ties one to the other.
        /// </summary>
        [DataMember]
        public int?         AssignedTo                  { get; set; }

        [DataMember]
        public DateTime?    AssignedToDate              { get; set; }

        [DataMember]
        public string       AssignedToUserName          { get; set; }

        /// <summary>
        /// OrganSystem through Difficulty hold labels as plain strings, not as OrganSystemInfo,
        /// AnatomicLocationInfo or the similar types.
        /// </summary>
        [DataMember]
        public string       OrganSystem                 { get; set; }

        [DataMember]
        public string       AnatomicLocation            { get; set; }

        [DataMember]
        public string       PathologicCategory          { get; set; }

        [DataMember]
        public string       PathologicEntity            { get; set; }

        [DataMember]
        public string       Quality                     { get; set; }

        [DataMember]
        public string       Difficulty                  { get; set; }

        [DataMember]
        public bool         IsStudyOfInterest           { get; set; }

        /// <summary>
        /// Read-only alias with no setter that always returns InstitutionalDepartmentName, so only
        /// that property can change the value.
        /// </summary>
        [Obsolete("Please use InstitutionalDepartmentName")]
        [DataMember]
        public string       DepartmentName              { get { return InstitutionalDepartmentName; } }

        [DataMember]
        public string       PreliminaryReadResult       { get; set; }

        [DataMember]
        public string       InstitutionalDepartmentName { get; set; }

        [DataMember]
        public string       AdmissionID                 { get; set; }

        [DataMember]
        public bool         CachedStudy                 { get; set; }

        [DataMember]
        public string       NovaExchangeID              { get; set; }
    }
}
