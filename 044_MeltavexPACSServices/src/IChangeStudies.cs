/*
 * Defines the session-bound WCF contract for study changes. Most operations take a study UID and
 * set one aspect of the study: password, flags, status, priority, facility, comments, storage type
 * or DICOM details. Some also take an accession and PatientIdentifier to identify the study.
 * Deletes carry a recoverable flag, and one operation issues a DICOM UID.
 */
using System;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeStudies")]
    public interface IChangeStudies
    {
        /// <summary>
        /// The expiration DateTime is sent with the password, so the caller chooses how long it
        /// stays valid.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_02")]
        void InsertStudyPassword(string studyUID, string password, DateTime expiration);
        [OperationContract(Name = "Stud_07_01_04")]
        void UpdateStudyKeyImagesTeachingFile(string studyUID, bool hasKeyImages, bool isTeachingFile);
        /// <summary>
        /// Sends the StudyFlagsInfo object as a whole, unlike the single-boolean setters here.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_08")]
        void UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo);
        [OperationContract(Name = "Stud_07_01_10")]
        long UpdateStudy(StudyInfo study);
        [OperationContract(Name = "Stud_07_01_11")]
        void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy);
        /// <summary>
        /// Takes a StudyStatusTransition value rather than a target StudyStatus.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_12")]
        void UpdateStudyStatus(string studyUID, StudyStatusTransition transition);
        /// <summary>
        /// Identifies the study by UID, accession and PatientIdentifier together; the priority and
        /// report-availability calls below take the same three values.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_13")]
        void UpdateStudyProcedureStatus(
            string studyUID,
            string accession, 
            PatientIdentifier patientID, 
            ProcedureStatus status);
        [OperationContract(Name = "Stud_07_01_16")]
        void UpdateStudyPriority(
            string studyUID,
            string accession,
            PatientIdentifier patientID,
            StudyPriority priority);
        [OperationContract(Name = "Stud_07_01_17")]
        void UpdateStudyFacility(string studyUID, int facilityID);
        [OperationContract(Name = "Stud_07_01_18")]
        void UpdateDicomDetails(string studyUID, string dicomDetails);
        [OperationContract(Name = "Stud_07_01_19")]
        void UpdateStudyReportAvailability(string studyUID, string accession, PatientIdentifier patientID, bool available);
        [OperationContract(Name = "Stud_07_01_20")]
        void UpdateStudyComments(string studyUID, string comments);
        /// <summary>
        /// The storage type is a byte ID, the same kind of value IChangeStorageReferences takes.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_21")]
        void UpdateStudyStorageType(string studyUID, byte storageTypeID);
        /// <summary>
        /// DeleteStudy and DeleteStudyFiles each take a recoverable flag.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_22")]
        void DeleteStudy(string studyUID, bool recoverable);
        [OperationContract(Name = "Stud_07_01_23")]
        void DeleteStudyFiles(string studyUID, bool recoverable);
        /// <summary>
        /// Its operation name uses a different prefix from the other study operations, and clients
        /// must call it by that exact string.
        /// </summary>
        [OperationContract(Name = "Storage_07_01_01")]
        string GenerateDicomUID();
        /// <summary>
        /// The new ID comes first and the old ID second, so swapping the two arguments reverses the
        /// change.
        /// </summary>
        [OperationContract(Name = "Stud_07_01_24")]
        void UpdateRadiologistAndPhysicianIDs(int newID, int oldID);
    }
}
