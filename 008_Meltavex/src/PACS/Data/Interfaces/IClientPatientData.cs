/*
 * Declares the client-side data contract for patients, studies, series, datasets, images, reports,
 * critical findings, view settings, peer reviews and search filter overrides. Callers reach it
 * through IDataSource.PatientData. Image storage calls share a six-part key: patient group,
 * patient ID, study UID, modality, series UID and image number. Study-level operations are keyed
 * by study UID strings, and dataset reads by series UID plus instance number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;
using Meltavex.Libraries.Dicom;

namespace Meltavex.PACS.Data.Interfaces
{
    public interface IClientPatientData
    {
        /// <summary>
        /// SetImagePath, IsCached, SaveImageFile and SaveDicomFile all take the same six-part key,
        /// in the same order.
        /// </summary>
        void SetImagePath(DicomFile image, string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber);
        bool IsCached(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber);

        /// <summary>
        /// Dispose is declared here rather than inherited from IDisposable, so a variable typed as
        /// this interface cannot be placed in a using statement and must be disposed explicitly.
        /// </summary>
        void Dispose();

        /// <summary>
        /// The caller supplies both the payload buffer and the time limit, and the result comes
        /// back as a TimeSpan.
        /// </summary>
        TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut);
        event AsynchronousErrorHandler AsynchronousError;

        PatientDataFilters SupportedFilters { get; }
        StudyFields SupportedFields { get; }

        List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID);
        /// <summary>
        /// This is the partial-query form of ReadPatientStudiesForPatient: the patient identifier
        /// is wrapped in PartialQueryParams and the studies come back in PartialQueryResults
        /// instead of a plain list.
        /// </summary>
        PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID);
        List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy,
            RelatedStudyCriteria relatedStudyCriteria);

        List<PatientStudyInfo> ReadStudiesByUID(string studyUID);
        List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter);
        List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs);

        List<PatientStudyInfo> ReadWorklist();
        void AssignWorklistStudy(WorklistStudy study);
        void UnAssignWorklistStudy(WorklistStudy study);
        /// <summary>
        /// Assign and unassign work on a single WorklistStudy, while clearing goes by user ID, so
        /// it is not tied to one study.
        /// </summary>
        void ClearAssignedWorklist(int userID);

        StudyInfo ReadStudy(string studyUID);
        void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile);
        void UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo);
        /// <summary>
        /// The study is found by its current UID and given a new patient identifier and Study, so
        /// the old UID is needed even when the study itself changes.
        /// </summary>
        void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy);

        //studystatus
        StudyStatus ReadStudyStatus(string studyUID);
        void UpdateStudyStatus(string studyUID, StudyStatusTransition transition);
        void UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status);
        string ReadStudyComments(string studyUID);
        void UpdateStudyComments(string studyUID, string comments);
        void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority);
        List<string> ReadDistinctStudyInstitutions();
        List<string> ReadDistinctPatientGroups();
        List<string> ReadDistinctPatientGroupsForUser();
        void InsertStudyPassword(string studyUID, string password, DateTime expiration);

        SeriesStudyInfo ReadSeries(string seriesUID);
        List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID);
        void DeleteSeries(string seriesUID);
        void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings);
        DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber);
        List<DatasetsSeriesInfo> ReadDatasets(string seriesUID);
        /// <summary>
        /// Datasets are addressed here by a long key instead of the series UID and instance number
        /// used by ReadDataset.
        /// </summary>
        void UpdateDatasetInstanceUID(long dataset, string instanceUID);

        /// <summary>
        /// Only four of the six key parts are taken, without series UID or image number, and an
        /// array of strings is returned.
        /// </summary>
        string[] RetrieveDicomFiles(string patientGroup,
                                            string patientID,
                                            string studyUID,
                                            string modality);

        string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion);
        /// <summary>
        /// Because cached is an out parameter, every implementation must assign it before returning
        /// normally.
        /// </summary>
        byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached);
        /// <summary>
        /// A single piece of image data is selected by dataset, frame and chunk index together.
        /// </summary>
        byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk);

        void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, 
            string seriesUID, int imageNumber, DicomFile file);
        /// <summary>
        /// Overload of SaveImageFile that takes the Meltavex.Common.DicomData file type instead of
        /// the Meltavex.Libraries.Dicom one.
        /// </summary>
        void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality,
            string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file);

        /// <summary>
        /// SaveReport
        /// </summary>
        /// <param name="patientStudyInfo">Patient Study Information</param>
        /// <param name="report">Full report text</param>
        void SaveReport(PatientStudyInfo patientStudyInfo, string report, ReportType reportType);
        /// <summary>
        /// This overload takes the report as raw bytes instead of text, with the same study info
        /// and report type.
        /// </summary>
        void SaveReport(PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType);

        /// <summary>
        /// If no size is passed, the default is new Size(), which has width 0 and height 0.
        /// </summary>
        Image GetDatasetThumbnail(string sopInstanceUID, Size size = new Size());
        Image GetSeriesThumbnail(string seriesInstanceUID, Size size = new Size());
        void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID);
        List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID);
        void DeleteDatasetCriticalFinding(string instanceUID, string finding);
        List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID);
        void DeleteDatasetCriticalFindings(string instanceUID);
        List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding);

        List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID);
        void UpdateViewSettings(ViewSetting setting);
        List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter);

        void InsertUtilization(Utilization utilization);

        List<PeerReviewInfo> ReadPeerReviews(string studyUID);
        void InsertPeerReview(PeerReview review);
        PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID);
        void InsertPreliminaryReport(PreliminaryReportInfo prelimInfo);

        string GetCustomPreliminaryResults();

        /// <summary>
        /// Assigning and removing an override both take one override ID and an array of medical
        /// group IDs, so several groups change in one call.
        /// </summary>
        void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds);
        SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId);
        void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds);
        SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId);
        SearchFilterOverrideInfo[] GetAllFilterOverrides();
        void InsertOrUpdateSearchFilterOverride(SearchFilterOverrideInfo filterOverrideInfo);
        void RemoveSearchFilterOverride(int filterOverrideId);

        /// <summary>
        /// Retrieves a report's data
        /// </summary>
        /// <param name="reportIdentifier">A ReportIdentifier instance containing the identifiers of the report</param>
        /// <returns>A ReportData instance containing the report's data</returns>
        ReportData GetReport(ReportIdentifier reportIdentifier);
    }
}
