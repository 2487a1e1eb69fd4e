/*
 * Helpers for a StudyPatientModel. ToPatientStudyInfo flattens a model into a new PatientStudyInfo
 * record. UpdateProperties copies another model's values into an existing instance and then
 * reloads the parts that instance already holds. GetLoggingContext builds a StudyContext for log
 * entries. None of them check the model arguments for null, so a null model throws
 * NullReferenceException at its first member access.
 */
using System;
using System.Linq;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.Pacs.Documents.Models
{
    public static class StudyPatientModelExtensions
    {
        /// <summary>
        /// Returns a new record on each call and does not change src.
        /// </summary>
        public static PatientStudyInfo ToPatientStudyInfo(this StudyPatientModel src)
        {
            var studyInfo = new PatientStudyInfo();
            studyInfo.Accession = src.AccessionNumber;
            // A missing AssignedTo, CurrentUser, Radiologist or ReferringPhysician is stored as ID
            // -1 with empty name strings. For example, a study with no radiologist yields
            // RadiologistID -1 and three empty radiologist name fields.
            studyInfo.AssignedTo = src.AssignedTo != null ? src.AssignedTo.ID : -1;
            studyInfo.AssignedToDate = src.AssignedToDate;
            studyInfo.AssignedToUserName = src.AssignedTo != null ? src.AssignedTo.UserName : string.Empty;
            studyInfo.Comments = src.Comments;
            studyInfo.Custom1 = src.Custom01;
            studyInfo.Custom2 = src.Custom02;
            studyInfo.Custom3 = src.Custom03;
            studyInfo.FacilityID = src.FacilityID;
            studyInfo.FacilityName = src.FacilityName;
            studyInfo.HasCriticalFindings = src.HasCriticalFindings;
            studyInfo.HasKeyImages = src.HasKeyImages;
            studyInfo.HasReport = src.HasReport;
            studyInfo.Institution = src.InstitutionName;
            studyInfo.IsTeachingFile = src.IsTeachingFile;
            studyInfo.IsStudyOfInterest = src.IsStudyOfInterest;
            studyInfo.Modality = src.Modality;
            studyInfo.NumImages = src.NumberOfFiles;
            // ProcedureStatus and StudyPriority are narrowed to Byte, and StudyStatus to Int32, by
            // explicit casts. In an unchecked context, a Byte cast of a value outside 0 to 255
            // keeps only the low eight bits.
            studyInfo.ProcedureStatus = (Byte) src.ProcedureStatus;
            studyInfo.SiteCode = src.SiteCode;
            studyInfo.StudyID = src.StudyID;
            studyInfo.StudyUID = src.StudyInstanceUID;
            studyInfo.StudyDate = src.StudyDate;
            // The study description is what fills AnatomicalArea.
            studyInfo.AnatomicalArea = src.StudyDescription;
            studyInfo.Priority = (Byte) src.StudyPriority;
            studyInfo.Status = (Int32) src.StudyStatus;
            studyInfo.OrganSystem = src.OrganSystem;
            studyInfo.AnatomicLocation = src.AnatomicLocation;
            studyInfo.PathologicCategory = src.PathologicCategory;
            studyInfo.PathologicEntity = src.PathologicEntity;
            studyInfo.Quality = src.Quality;
            studyInfo.Difficulty = src.Difficulty;
            studyInfo.CurrentUser = src.CurrentUser != null ? src.CurrentUser.ID : -1;
            studyInfo.CurrentUserFirstName = src.CurrentUser != null ? src.CurrentUser.FirstName : string.Empty;
            studyInfo.CurrentUserLastName = src.CurrentUser != null ? src.CurrentUser.LastName : string.Empty;
            studyInfo.CurrentUserUserName = src.CurrentUser != null ? src.CurrentUser.UserName : string.Empty;
            studyInfo.RadiologistID = src.Radiologist != null ? src.Radiologist.ID : -1;
            studyInfo.RadiologistFirstName = src.Radiologist != null ? src.Radiologist.FirstName : string.Empty;
            studyInfo.RadiologistLastName = src.Radiologist != null ? src.Radiologist.LastName : string.Empty;
            studyInfo.RadiologistUserName = src.Radiologist != null ? src.Radiologist.UserName : string.Empty;
            studyInfo.StudiesPhysicianID = src.ReferringPhysician != null ? src.ReferringPhysician.ID : -1;
            studyInfo.PhysicianFirstName = src.ReferringPhysician != null ? src.ReferringPhysician.FirstName : string.Empty;
            studyInfo.PhysicianLastName = src.ReferringPhysician != null ? src.ReferringPhysician.LastName : string.Empty;
            studyInfo.PhysicianUserName = src.ReferringPhysician != null ? src.ReferringPhysician.UserName : string.Empty;
            // Unlike the other text fields, these two are coalesced, so a null becomes empty text.
            studyInfo.InstitutionalDepartmentName = src.InstitutionalDepartmentName ?? string.Empty;
            studyInfo.AdmissionID = src.AdmissionID ?? string.Empty;
            // Without a patient, the patient ID, names, group, gender and birth time keep the new
            // record's default values.
            if (src.Patient != null)
            {
                studyInfo.PatientID = src.Patient.ID;
                studyInfo.FirstName = src.Patient.FirstName;
                studyInfo.LastName = src.Patient.LastName;
                studyInfo.PatientGroup = src.Patient.PatientGroup;
                studyInfo.Gender = src.Patient.Gender.ToString();
                studyInfo.BirthTime = src.Patient.DateOfBirth;
            }

            return studyInfo;
        }


        /// <summary>
        /// Overwrites obj's values with src's, and src must not be null. Scalar values are assigned
        /// unconditionally. The patient and the four people references are assigned only when !=
        /// finds them different. Series, related studies and extended info are not copied from src.
        /// </summary>
        public static void UpdateProperties(this StudyPatientModel obj, StudyPatientModel src)
        {
            obj.Datasource = src.Datasource;
            obj.CacheDatasource = src.CacheDatasource;
            obj.MultiSourcePatientMatchingDatasources = src.MultiSourcePatientMatchingDatasources;
            obj.AccessionNumber = src.AccessionNumber;
            obj.AssignedToDate = src.AssignedToDate;
            obj.Comments = src.Comments;
            obj.Custom01 = src.Custom01;
            obj.Custom02 = src.Custom02;
            obj.Custom03 = src.Custom03;
            obj.FacilityID = src.FacilityID;
            obj.FacilityName = src.FacilityName;
            obj.HasCriticalFindings = src.HasCriticalFindings;
            obj.HasKeyImages = src.HasKeyImages;
            obj.HasReport = src.HasReport;
            obj.InstitutionName = src.InstitutionName;
            obj.IsTeachingFile = src.IsTeachingFile;
            obj.IsStudyOfInterest = src.IsStudyOfInterest;
            obj.Modality = src.Modality;
            obj.NumberOfFiles = src.NumberOfFiles;
            obj.ProcedureStatus = src.ProcedureStatus;
            obj.SiteCode = src.SiteCode;
            obj.StudyDate = src.StudyDate;
            obj.StudyDescription = src.StudyDescription;
            obj.StudyID = src.StudyID;
            obj.StudyInstanceUID = src.StudyInstanceUID;
            obj.StudyPriority = src.StudyPriority;
            obj.StudyStatus = src.StudyStatus;
            obj.OrganSystem = src.OrganSystem;
            obj.AnatomicLocation = src.AnatomicLocation;
            obj.PathologicCategory = src.PathologicCategory;
            obj.PathologicEntity = src.PathologicEntity;
            obj.Quality = src.Quality;
            obj.Difficulty = src.Difficulty;
            obj.InstitutionalDepartmentName = src.InstitutionalDepartmentName;
            obj.AdmissionID = src.AdmissionID;

            // When != reports no difference, obj keeps its current reference instead of taking
            // src's.
            if (obj.Patient != src.Patient)
            {
                obj.Patient = src.Patient;
            }

            if (obj.AssignedTo != src.AssignedTo)
            {
                obj.AssignedTo = src.AssignedTo;
            }

            if (obj.CurrentUser != src.CurrentUser)
            {
                obj.CurrentUser = src.CurrentUser;
            }

            if (obj.Radiologist != src.Radiologist)
            {
                obj.Radiologist = src.Radiologist;
            }

            if (obj.ReferringPhysician != src.ReferringPhysician)
            {
                obj.ReferringPhysician = src.ReferringPhysician;
            }

            // Refreshes only the parts obj already holds. Series are reloaded when obj has at
            // least one, related studies likewise, and extended info when it is non-null. The
            // Async calls are started here but not awaited.
            if (obj.Series.Count() > 0)
            {
                obj.LoadSeriesAsync();
            }

            if (obj.RelatedStudies.Count() > 0)
            {
                obj.LoadRelatedStudiesAsync();
            }

            if (obj.ExtendedStudyInfo != null)
            {
                obj.LoadExtendedStudyInfoAsync();
            }
        }

        /// <summary>
        /// Passes empty text for the four patient values when no patient is set, so a study without
        /// a patient still yields a context. Accession number, study date and modality are passed
        /// as they are, nulls included.
        /// </summary>
        public static Context GetLoggingContext(this StudyPatientModel obj)
        {
            return new StudyContext(
                obj.Patient == null ? String.Empty : obj.Patient.PatientGroup,
                obj.Patient == null ? String.Empty : obj.Patient.ID,
                obj.Patient == null ? String.Empty : obj.Patient.FirstName,
                obj.Patient == null ? String.Empty : obj.Patient.LastName,
                obj.AccessionNumber,
                obj.StudyDate,
                obj.Modality );
        }
    }
}
