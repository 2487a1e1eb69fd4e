/*
 * Maps the service-layer PatientStudyInfo to and from the viewer's study models.
 * ToStudyPatientModel builds a StudyPatientModel with nested SystemUser and Patient objects,
 * replacing most nulls with defaults and parsing the gender text through GenderToPersonGender.
 * ToBrowserStudyModel builds a flat BrowserStudyModel for a given data source name and passes most
 * nullable values through. FromBrowserStudyModel copies a BrowserStudyModel back into a new
 * PatientStudyInfo. Enum fields cross between the types as plain numeric casts, which do not check
 * that a number names a defined member.
 */
using System;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.PACS.Services
{
    public static class PatientStudyInfoExtensions
    {
        /// <summary>
        /// patientInfo is not null-checked. Most text fields map null to string.Empty, and nullable
        /// values get fixed defaults: HasCriticalFindings false, NumImages 0, AssignedToDate and
        /// birth date DateTime.MinValue. FacilityName, Modality, SiteCode, the coding fields and
        /// the patient's names are copied as they are, null included.
        /// </summary>
        public static StudyPatientModel ToStudyPatientModel(this PatientStudyInfo patientInfo)
        {
            // All four SystemUser objects and the Patient are always created, even when the source
            // has no such user or patient. A null user ID becomes -1, so a missing user appears as
            // ID -1 rather than a null reference. AssignedTo receives only an ID and a user name,
            // and a null Gender becomes PersonGender.Unknown without calling GenderToPersonGender.
            return new StudyPatientModel()
                {
                    AccessionNumber = patientInfo.Accession ?? string.Empty,
                    Comments = patientInfo.Comments ?? string.Empty,
                    Custom01 = patientInfo.Custom1 ?? string.Empty,
                    Custom02 = patientInfo.Custom2 ?? string.Empty,
                    Custom03 = patientInfo.Custom3 ?? string.Empty,
                    FacilityID = patientInfo.FacilityID,
                    FacilityName = patientInfo.FacilityName,
                    HasCriticalFindings = patientInfo.HasCriticalFindings ?? false,
                    HasKeyImages = patientInfo.HasKeyImages,
                    HasReport = patientInfo.HasReport,
                    InstitutionName = patientInfo.Institution ?? string.Empty,
                    IsTeachingFile = patientInfo.IsTeachingFile,
                    IsStudyOfInterest = patientInfo.IsStudyOfInterest,
                    Modality = patientInfo.Modality,
                    NumberOfFiles = patientInfo.NumImages ?? 0,
                    ProcedureStatus = (ProcedureStatus) patientInfo.ProcedureStatus,
                    SiteCode = patientInfo.SiteCode,
                    StudyID = patientInfo.StudyID ?? string.Empty,
                    StudyInstanceUID = new Meltavex.Common.DicomData.Uid(patientInfo.StudyUID),
                    StudyDate = patientInfo.StudyDate,
                    StudyDescription = patientInfo.AnatomicalArea ?? string.Empty,
                    StudyPriority = (StudyPriority) patientInfo.Priority,
                    StudyStatus = (StudyStatus) patientInfo.Status,
                    OrganSystem = patientInfo.OrganSystem,
                    AnatomicLocation = patientInfo.AnatomicLocation,
                    PathologicCategory = patientInfo.PathologicCategory,
                    PathologicEntity = patientInfo.PathologicEntity,
                    Quality = patientInfo.Quality,
                    Difficulty = patientInfo.Difficulty,
                    PreliminaryReadResult = patientInfo.PreliminaryReadResult,
                    InstitutionalDepartmentName = patientInfo.InstitutionalDepartmentName,
                    AdmissionID = patientInfo.AdmissionID,
                    CurrentUser = new SystemUser()
                        {
                            ID = patientInfo.CurrentUser ?? -1,
                            FirstName = patientInfo.CurrentUserFirstName ?? string.Empty,
                            LastName = patientInfo.CurrentUserLastName ?? string.Empty,
                            UserName = patientInfo.CurrentUserUserName ?? string.Empty
                        },
                    Radiologist = new SystemUser()
                        {
                            ID = patientInfo.RadiologistID ?? -1,
                            FirstName = patientInfo.RadiologistFirstName ?? string.Empty,
                            LastName = patientInfo.RadiologistLastName ?? string.Empty,
                            UserName = patientInfo.RadiologistUserName ?? string.Empty
                        },
                    ReferringPhysician = new SystemUser()
                        {
                            ID = patientInfo.StudiesPhysicianID ?? -1,
                            FirstName = patientInfo.PhysicianFirstName ?? string.Empty,
                            LastName = patientInfo.PhysicianLastName ?? string.Empty,
                            UserName = patientInfo.PhysicianUserName ?? string.Empty
                        },
                    AssignedToDate = patientInfo.AssignedToDate ?? DateTime.MinValue,
                    AssignedTo = new SystemUser
                        {
                            ID = patientInfo.AssignedTo ?? -1,
                            UserName = patientInfo.AssignedToUserName ?? string.Empty
                        },
                    Patient = new Meltavex.Pacs.Documents.Models.Patient()
                        {
                            ID = patientInfo.PatientID,
                            FirstName = patientInfo.FirstName,
                            LastName = patientInfo.LastName,
                            DateOfBirth = patientInfo.BirthTime ?? DateTime.MinValue,
                            Gender = patientInfo.Gender == null ? PersonGender.Unknown : GenderToPersonGender(patientInfo.Gender),
                            PatientGroup = patientInfo.PatientGroup
                        }
                };
        }

        /// <summary>
        /// dataSource is only copied into Datasource. Unlike ToStudyPatientModel, nulls mostly pass
        /// through: only HasCriticalFindings (to false) and NumImages (to 0) get defaults. Users
        /// stay as separate ID and name values rather than SystemUser objects.
        /// </summary>
        public static BrowserStudyModel ToBrowserStudyModel(this PatientStudyInfo patientInfo, string dataSource)
        {
            // The referring physician text is empty when the user name is null or empty. Otherwise
            // it is the user name followed by last and first name in parentheses: user name u1,
            // last L and first F give "u1 (L, F)", and a null last name leaves an empty slot, "u1
            // (, F)".
            var referringPhysicianName = string.IsNullOrEmpty(patientInfo.PhysicianUserName) ? string.Empty : patientInfo.PhysicianUserName + string.Format(" ({0}, {1})", patientInfo.PhysicianLastName, patientInfo.PhysicianFirstName);
            // Radiologist and RadiologistUserName both receive RadiologistUserName, and
            // CurrentUser here holds the user name, not an ID.
            return new BrowserStudyModel
                {
                    Accession = patientInfo.Accession,
                    AnatomicLocation = patientInfo.AnatomicLocation,
                    AssignedTo = patientInfo.AssignedToUserName,
                    AssignedToDate = patientInfo.AssignedToDate,
                    AssignedToID = patientInfo.AssignedTo,
                    BirthDate = patientInfo.BirthTime,
                    Comments = patientInfo.Comments,
                    CurrentUser = patientInfo.CurrentUserUserName,
                    CurrentUserFirstName = patientInfo.CurrentUserFirstName,
                    CurrentUserLastName = patientInfo.CurrentUserLastName,
                    Custom1 = patientInfo.Custom1,
                    Custom2 = patientInfo.Custom2,
                    Custom3 = patientInfo.Custom3,
                    Datasource = dataSource,
                    Difficulty = patientInfo.Difficulty,
                    Facility = patientInfo.FacilityName,
                    FacilityID = patientInfo.FacilityID,
                    FirstName = patientInfo.FirstName,
                    Gender = patientInfo.Gender,
                    HasCriticalFindings = patientInfo.HasCriticalFindings ?? false,
                    HasKeyImages = patientInfo.HasKeyImages,
                    HasReport = patientInfo.HasReport,
                    ImageCount = patientInfo.NumImages ?? 0,
                    InstitutionName = patientInfo.Institution,
                    IsStudyOfInterest = patientInfo.IsStudyOfInterest,
                    IsTeachingFile = patientInfo.IsTeachingFile,
                    LastName = patientInfo.LastName,
                    Modality = patientInfo.Modality,
                    OrganSystem = patientInfo.OrganSystem,
                    PathologicCategory = patientInfo.PathologicCategory,
                    PathologicEntity = patientInfo.PathologicEntity,
                    PatientGroup = patientInfo.PatientGroup,
                    PatientId = patientInfo.PatientID,
                    PriorityType = (BrowserStudyModel.PriorityTypes)patientInfo.Priority,
                    ProcedureStatusesType = (BrowserStudyModel.ProcedureStatuses)patientInfo.ProcedureStatus,
                    Quality = patientInfo.Quality,
                    RadiologistID = patientInfo.RadiologistID,
                    RadiologistFirstName = patientInfo.RadiologistFirstName,
                    RadiologistLastName = patientInfo.RadiologistLastName,
                    Radiologist = patientInfo.RadiologistUserName,
                    RadiologistUserName = patientInfo.RadiologistUserName,
                    ReferringPhysicianID = patientInfo.StudiesPhysicianID,
                    ReferringPhysician = referringPhysicianName,
                    ReferringPhysicianFirstName = patientInfo.PhysicianFirstName,
                    ReferringPhysicianLastName = patientInfo.PhysicianLastName,
                    ReferringPhysicianUserName = patientInfo.PhysicianUserName,
                    SiteCode = patientInfo.SiteCode,
                    StatusType = (BrowserStudyModel.StatusTypes)patientInfo.Status,
                    StudyDate = patientInfo.StudyDate,
                    StudyDescription = patientInfo.AnatomicalArea,
                    StudyID = patientInfo.StudyID,
                    StudyUID = patientInfo.StudyUID,
                    InstitutionalDepartmentName = patientInfo.InstitutionalDepartmentName,
                    AdmissionID = patientInfo.AdmissionID,
                    CachedOnServer = patientInfo.CachedStudy
                };
        }

        /// <summary>
        /// Inverse of ToBrowserStudyModel, reading only the separate ID and name fields. The
        /// composed ReferringPhysician text, Radiologist and Datasource are not read back, and the
        /// current user's ID is taken from CurrentUserID.
        /// </summary>
        public static PatientStudyInfo FromBrowserStudyModel(this BrowserStudyModel model)
        {
            // Status passes through byte before int, so only enum values from 0 to 255 come back
            // unchanged; Priority and ProcedureStatus are narrowed straight to byte.
            return new PatientStudyInfo()
                {
                    Accession = model.Accession,
                    Comments = model.Comments,
                    Custom1 = model.Custom1,
                    Custom2 = model.Custom2,
                    Custom3 = model.Custom3,
                    FacilityID = model.FacilityID,
                    FacilityName = model.Facility,
                    HasCriticalFindings = model.HasCriticalFindings,
                    HasKeyImages = model.HasKeyImages,
                    HasReport = model.HasReport,
                    Institution = model.InstitutionName,
                    IsTeachingFile = model.IsTeachingFile,
                    IsStudyOfInterest = model.IsStudyOfInterest,
                    Modality = model.Modality,
                    NumImages = model.ImageCount,
                    ProcedureStatus = (byte)model.ProcedureStatusesType,
                    SiteCode = model.SiteCode,
                    StudyID = model.StudyID,
                    StudyUID = model.StudyUID,
                    StudyDate = model.StudyDate,
                    AnatomicalArea = model.StudyDescription,
                    Priority = (byte)model.PriorityType,
                    Status = (int)((byte)model.StatusType),
                    OrganSystem = model.OrganSystem,
                    AnatomicLocation = model.AnatomicLocation,
                    PathologicCategory = model.PathologicCategory,
                    PathologicEntity = model.PathologicEntity,
                    Quality = model.Quality,
                    Difficulty = model.Difficulty,
                    CurrentUser = model.CurrentUserID,
                    CurrentUserFirstName = model.CurrentUserFirstName,
                    CurrentUserLastName = model.CurrentUserLastName,
                    CurrentUserUserName = model.CurrentUserUserName,
                    RadiologistID = model.RadiologistID,
                    RadiologistFirstName = model.RadiologistFirstName,
                    RadiologistLastName = model.RadiologistLastName,
                    RadiologistUserName = model.RadiologistUserName,
                    StudiesPhysicianID = model.ReferringPhysicianID,
                    PhysicianFirstName = model.ReferringPhysicianFirstName,
                    PhysicianLastName = model.ReferringPhysicianLastName,
                    PhysicianUserName = model.ReferringPhysicianUserName,
                    AssignedToDate = model.AssignedToDate,
                    AssignedTo = model.AssignedToID,
                    AssignedToUserName = model.AssignedTo,
                    PatientID = model.PatientId,
                    FirstName = model.FirstName,
                    LastName = model.LastName,
                    BirthTime = model.BirthDate,
                    Gender = model.Gender,
                    PatientGroup = model.PatientGroup,
                    InstitutionalDepartmentName = model.InstitutionalDepartmentName,
                    AdmissionID = model.AdmissionID,
                    CachedStudy = model.CachedOnServer
                };
         }

        /// <summary>
        /// Matches the uppercase form of the text, so m, Male and MALE all give Male and f or
        /// Female give Female. Any other text, including an empty string, gives Unknown. The caller
        /// tests for null first, because calling ToUpper on null throws NullReferenceException.
        /// </summary>
        private static PersonGender GenderToPersonGender(string gender)
        {
            // Unknown is the starting value and is returned unchanged when no case matches, since
            // the switch has no default branch.
            PersonGender personGender = PersonGender.Unknown;
            switch (gender.ToUpper())
            {
                case "M":
                case "MALE":
                    personGender = PersonGender.Male;
                    break;
                case "F":
                case "FEMALE":
                    personGender = PersonGender.Female;
                    break;
            }
            return personGender;
        }
    }
}
