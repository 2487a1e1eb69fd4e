/*
 * Declares WCF operations over the map between source studies or patients and their teaching-file
 * targets. They cover lookups from either side by study UID or patient, existence checks, a
 * combined insert-or-update, filtered search, report HTML retrieval, handling of in-progress
 * entries, and removal.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.Pacs.Anonymizer;

namespace Meltavex.PACS.Services
{
    [ServiceContract]
    public interface ITeachingFileMapData
    {
        [OperationContract]
        List<TeachingFileMapInfo> GetTeachingFileMapInfoBySourceStudyUid(string sourceStudyUid);

        [OperationContract]
        List<TeachingFileMapInfo> GetTeachingFileMapInfoByTargetPatientId(string targetPatientId);

        [OperationContract]
        List<TeachingFileMapInfo> GetTeachingFileMapInfoBySourcePatient(PatientIdentifier patientIdentifier);

        /// <summary>
        /// Returns a single map entry for the patient, unlike the list-returning lookup above it.
        /// </summary>
        [OperationContract]
        TeachingFileMapInfo GetFirstTeachingFileMapInfoBySourcePatient(PatientIdentifier patientIdentifier);

        [OperationContract]
        PatientInfo GetTeachingFilePatientInfoByTargetPatientId(string targetPatientId);

        [OperationContract]
        TeachingFileMapInfo GetTeachingFileMapInfoByTargetStudyUid(string targetStudyUid);

        [OperationContract]
        bool SourceStudyHasTeachingFile(string sourceStudyUid);

        [OperationContract]
        bool SourceStudyHasRISReport(string targetStudyUid);

        [OperationContract]
        List<TeachingFileMapInfo> StudyPatientHasTeachingFile(string studyUid);

        /// <summary>
        /// One operation covers both insert and update.
        /// </summary>
        [OperationContract]
        void InsertUpdateTeachingFile(TeachingFileMapInfo teachingFileMapInfo);

        [OperationContract]
        List<TeachingFileMapInfo> FindTeachingFilesByFilter(TeachingFileMapInfo filter);

        [OperationContract]
        void DeleteTeachingFileMapById(long id);

        [OperationContract]
        string GetReportHTML(string targetStudyUid);

        [OperationContract]
        TeachingFileMapInfo GetTeachingFileInfoIfStudyIsInProgress(string sourceStudyUid);

        [OperationContract]
        void ClearTeachingFileMapInfoIfInProgress(string sourceStudyUid);

        /// <summary>
        /// Removal is offered here by the source and target study UID pair, and below by the long
        /// map id, the same key DeleteTeachingFileMapById takes.
        /// </summary>
        [OperationContract]
        void RemoveAllSettingsByUid(string sourceStudyUid, string targetStudyUid);

        [OperationContract]
        void RemoveAllSettingsById(long id);
    }
}
