/*
 * Converts a PatientStudyDocumentData into the service-layer PatientStudyInfo, copying fields one
 * by one under the service's names; for example StudyDescription becomes AnatomicalArea and
 * NumberOfFiles becomes NumImages. Enum values are narrowed to byte or int, the study UID is cast
 * to string, and the three user references are flattened into separate ID and name fields.
 */
namespace Meltavex.Pacs.Documents
{
    public static class PatientStudyDocumentDataExtensions
    {
        /// <summary>
        /// src is not checked; a null src fails with NullReferenceException on the first member
        /// read.
        /// </summary>
        public static PACS.Services.PatientStudyInfo ToPatientStudyInfo(this PatientStudyDocumentData src)
        {
            var dest = new PACS.Services.PatientStudyInfo();
            dest.Accession = src.AccessionNumber;
            dest.Comments = src.Comments;
            dest.Custom1 = src.Custom01;
            dest.Custom2 = src.Custom02;
            dest.Custom3 = src.Custom03;
            dest.FacilityID = src.FacilityID;
            dest.FacilityName = src.FacilityName;
            dest.HasCriticalFindings = src.HasCriticalFindings;
            dest.HasKeyImages = src.HasKeyImages;
            dest.HasReport = src.HasReport;
            dest.Institution = src.InstitutionName;
            dest.IsTeachingFile = src.IsTeachingFile;
            dest.IsStudyOfInterest = src.IsStudyOfInterest;
            dest.Modality = src.Modality;
            dest.NumImages = src.NumberOfFiles;
            // ProcedureStatus and StudyPriority are cast to byte and StudyStatus to int, the
            // numeric fields that ToStudyPatientModel casts back to its enums.
            dest.ProcedureStatus = (byte)src.ProcedureStatus;
            dest.SiteCode = src.SiteCode;
            dest.StudyID = src.StudyID;
            dest.StudyUID = (string)src.StudyInstanceUID;
            dest.StudyDate = src.StudyDate;
            dest.AnatomicalArea = src.StudyDescription;
            dest.Priority = (byte)src.StudyPriority;
            dest.Status = (int)src.StudyStatus;
            // A missing user is written as ID -1 with three empty names. For example, a null
            // CurrentUser gives CurrentUser = -1 and empty first, last and user names, and
            // ToStudyPatientModel later turns that into a SystemUser with ID -1 rather than null.
            dest.CurrentUser = src.CurrentUser == null ? -1 : src.CurrentUser.ID;
            dest.CurrentUserFirstName = src.CurrentUser == null ? string.Empty : src.CurrentUser.FirstName;
            dest.CurrentUserLastName = src.CurrentUser == null ? string.Empty : src.CurrentUser.LastName;
            dest.CurrentUserUserName = src.CurrentUser == null ? string.Empty : src.CurrentUser.UserName;
            dest.RadiologistID = src.Radiologist == null ? -1 : src.Radiologist.ID;
            dest.RadiologistFirstName = src.Radiologist == null ? string.Empty : src.Radiologist.FirstName;
            dest.RadiologistLastName = src.Radiologist == null ? string.Empty : src.Radiologist.LastName;
            dest.RadiologistUserName = src.Radiologist == null ? string.Empty : src.Radiologist.UserName;
            dest.StudiesPhysicianID = src.ReferringPhysician == null ? -1 : src.ReferringPhysician.ID;
            dest.PhysicianFirstName = src.ReferringPhysician == null ? string.Empty : src.ReferringPhysician.FirstName;
            dest.PhysicianLastName = src.ReferringPhysician == null ? string.Empty : src.ReferringPhysician.LastName;
            dest.PhysicianUserName = src.ReferringPhysician == null ? string.Empty : src.ReferringPhysician.UserName;
            dest.InstitutionalDepartmentName = src.InstitutionalDepartmentName;
            dest.AdmissionID = src.AdmissionID;
            // With no Patient, the patient fields keep whatever values a newly constructed
            // PatientStudyInfo has.
            if (src.Patient != null)
            {
                dest.PatientID = src.Patient.ID;
                dest.FirstName = src.Patient.FirstName;
                dest.LastName = src.Patient.LastName;
                dest.PatientGroup = src.Patient.PatientGroup;
                // Gender is stored as its ToString text; GenderToPersonGender reads such text back
                // by uppercasing it and accepting M, MALE, F or FEMALE.
                dest.Gender = src.Patient.Gender.ToString();
                dest.BirthTime = src.Patient.DateOfBirth;
            }

            return dest;
        }
    }
}
