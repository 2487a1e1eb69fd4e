/*
 * Converts a service-layer StudyInfo into a PatientStudyInfo by copying its fields one by one into
 * a new object.
 */
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.DataConverters
{
    public static class StudyInfoExtensions
    {
        /// <summary>
        /// Returns a new object on each call and shares no state with the source beyond the copied
        /// values. AnatomicalArea fills both AnatomicLocation and AnatomicalArea. Calling it on a
        /// null StudyInfo throws NullReferenceException at the first property read.
        /// </summary>
        public static PatientStudyInfo ToPatientStudyInfo(this StudyInfo studyInfo)
        {
            var psi = new PatientStudyInfo
                   {
                       Accession = studyInfo.Accession,
                       AdmissionID = studyInfo.AdmissionID,
                       AnatomicLocation = studyInfo.AnatomicalArea,
                       AssignedToDate = studyInfo.AssignedToDate,
                       Comments = studyInfo.Comments,
                       Custom1 = studyInfo.Custom1,
                       Custom2 = studyInfo.Custom2,
                       Custom3 = studyInfo.Custom3,
                       FacilityID = studyInfo.FacilityID,
                       HasKeyImages = studyInfo.HasKeyImages,
                       HasReport = studyInfo.HasReport,
                       InstitutionalDepartmentName = studyInfo.InstitutionalDepartmentName,
                       IsStudyOfInterest = studyInfo.IsStudyOfInterest,
                       IsTeachingFile = studyInfo.IsTeachingFile,
                       Modality = studyInfo.Modality,
                       PatientGroup = studyInfo.PatientGroup,
                       RadiologistID = studyInfo.RadiologistID,
                       SiteCode = studyInfo.SiteCode,
                       StudyDate = studyInfo.StudyDate,
                       StudyID = studyInfo.StudyID,
                       StudyUID = studyInfo.StudyUID,
                       AnatomicalArea = studyInfo.AnatomicalArea,
                       AssignedTo = studyInfo.AssignedTo,
                       PatientID = studyInfo.PatientID,
                       Status = studyInfo.Status
                   };
            return psi;
        }
    }
}
