/*
 * Defines a session-bound WCF contract of study reads: distinct institutions, passwords, patient
 * studies, details, filtered searches, a single study's comments and status, and DICOM details for
 * many studies.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadStudies")]
    public interface IReadStudies
    {
        [OperationContract(Name = "Stud_05_01_01")]
        List<string> ReadDistinctStudyInstitutions();
        /// <summary>
        /// Looks up by password and returns a list of StudyPasswordInfo.
        /// </summary>
        [OperationContract(Name = "Stud_05_01_02")]
        List<StudyPasswordInfo> ReadStudyPasswords(string password);
        [OperationContract(Name = "Load_07_01_02")]
        List<StudyInfo> ReadStudiesForPatient(PatientIdentifier patientID);
        [OperationContract(Name = "Stud_05_01_03")]
        List<StudiesStorageInfo> ReadStudyDetailByStudyUID(string studyUID);
        /// <summary>
        /// Takes a StudyFilter, a different type from the PatientStudiesFilter in
        /// IReadPatientStudies.
        /// </summary>
        [OperationContract(Name = "Stud_05_01_04")]
        List<StudyInfo> FindStudies(StudyFilter studyFilter);
        [OperationContract(Name = "Stud_05_01_05")]
        StudyInfo ReadStudy(string studyUID);
        [OperationContract(Name = "Stud_05_01_06")]
        String ReadStudyComments(string studyUID);
        [OperationContract(Name = "Stud_05_01_07")]
        StudyStatus ReadStudyStatus(string studyUID);
        /// <summary>
        /// Takes any IEnumerable of UIDs so details for many studies come back in one call.
        /// </summary>
        [OperationContract(Name = "Stud_05_01_09")]
        List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs);
    }
}
