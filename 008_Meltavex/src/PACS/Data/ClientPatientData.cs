#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Drawing;

using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries;

#endregion Using Directives

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// An object to hold data about an asynchronous read operation
    /// </summary>
    public class ClientPatientDataAsyncTask
    {
        /// <summary>
        /// Both values are fixed at construction; a caller waits on the result and sets the event
        /// to ask the running read to stop.
        /// </summary>
        readonly IAsyncResult ar;
        readonly ManualResetEvent cancelEvent;

        /// <summary>
        /// Create a new PACS Access asynchronous task.
        /// </summary>
        /// <param name="ar">The asynchronous task being run</param>
        /// <param name="cancelEvent">The event to listen on to cancel the invoked asynchronous task</param>
        internal ClientPatientDataAsyncTask(IAsyncResult ar, ManualResetEvent cancelEvent)
        {
            this.ar = ar;
            this.cancelEvent = cancelEvent;
        }

        /// <summary>
        /// The asynchronous task being run
        /// </summary>
        public IAsyncResult AsyncResult { get { return ar; } }

        /// <summary>
        /// The event to listen on to cancel the invoked asynchronous task
        /// </summary>
        public ManualResetEvent CancelEvent { get { return cancelEvent; } }
    }

    /// <summary>
    /// Base-class for client wrappers to the service used to access database Patient data.
    /// </summary>
    public abstract class ClientPatientData : IClientPatientData, IDisposable
    {
        #region Public methods
        /// <summary>
        /// Test the connection to the remote PACS service
        /// <param name="buffer">The buffer to use</param>
        /// <param name="timeOut">the timeout value to wait</param>
        ///</summary>
        /// <exception cref="System.ObjectDisposedException">Thrown if connection to the PACS service fails</exception>
        /// <exception cref="System.Runtime.Remoting.RemotingTimeoutException">Thrown if the forwarding operation does not respond within the specified timeout</exception>
        /// <exception cref="System.Exception">Thrown only if unknown error occurs</exception>
        /// <returns>The amount of time the roundtrip connection took</returns>
        public abstract TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut);

        /// <summary>
        /// Determine which of the filters the particular client supports
        /// </summary>
        public abstract PatientDataFilters SupportedFilters { get; }

        /// <summary>
        /// Determine which of the Patient/Study fields the particular client supports
        /// </summary>
        public abstract StudyFields SupportedFields { get; }

        /// <summary>
        /// Get all study information for all studies in the DB associated with the input
        ///  unqiue PatientID.  This is used to populate the Patient History Box, see
        ///  IPacsBrowserPresenter::SelectAndDisplayStudies
        ///  PatientGroup + '~' + PatientID uniquely identifies each patient
        /// </summary>
        /// <param name="patientID">The unique identifier used to look up the entries
        ///  in the database</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidArgumentException">Thrown if patientID is not found in the database</exception>
        /// <returns>A generic list of all studies for input patientID regardless of date
        /// ordered by StudyDate/Time from most recent to oldest
        public abstract List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID);

        /// <summary>
        /// Same as ReadPatientStudies but returns studies in partial pages for optimal server/client communication.
        /// </summary>
        /// <param name="patientID">The unique identifier used to look up the entries
        ///  in the database</param>
        /// <returns></returns>
        public abstract PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID);

        /// <summary>
        /// Find the older studies for the specified patient. Study criteria are specified to look for the
        /// study data backwards from a primary study.  Study data taken into consideration is modality, 
        /// study description, body part and number of studies to include.
        /// </summary>
        /// <param name="primaryStudy">Information regarding the primary study including patient group,
        /// study date, patient id, modality, body part and study description.</param>
        /// <param name="relatedStudyCriteria">Using of study description, modality, body part and / or number of studies to find in search.</param>
        /// <returns>A generic list of study information regarding older studies that match the specified criteria.</returns>
        public abstract List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria);

        /// <summary>
        /// Read the studies for the input StudyUID and return the StudyInfo DB Objects
        /// </summary>
        /// <param name="studyUID">The unique identification number of the study</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <returns>The study information associated with the input StudyUID</returns>
        public abstract List<PatientStudyInfo> ReadStudiesByUID(string studyUID);

        /// <summary>
        /// Read studies from database that match specified filter and 
        /// return the PatientStudyInfo DB Objects
        /// </summary>
        /// <param name="filter">Filter criteria with which to query the database</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <returns>The studies matching the input filter</returns>
        public abstract List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter);

        /// <summary>
        /// Read the Dicom Details about Studies specified by UIDs in studyUIDs parameter
        /// </summary>
        /// <param name="studyUIDs">The UIDs of the Studies</param>
        /// <returns>An List of StudyDicomDetails objects which contain DICOM detail fields for the studies</returns>
        public abstract List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs);

        /// <summary>
        /// Read the worklist for the user.
        /// </summary>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException"> Thrown if the query for the worklist for the specified user fails to return data</exception>
        /// <returns>The list of StudyInfo objects for the worklist for the logged-in user.</returns>
        public abstract List<PatientStudyInfo> ReadWorklist();

        /// <summary>
        /// Assigns the study to the user.
        /// </summary>
        /// <param name="study">The Study to be assigned to the user.</param>
        public abstract void AssignWorklistStudy(WorklistStudy study);

        /// <summary>
        /// Assigns the study to the user.
        /// </summary>
        /// <param name="study">The Study to be unassigned to the user.</param>
        public abstract void UnAssignWorklistStudy(WorklistStudy study);

        /// <summary>
        /// Delete all Worklist studies for a particular user
        /// </summary>
        /// <param name="userID">user's ID from user table</param>
        public abstract void ClearAssignedWorklist(int userID);

        /// <summary>
        /// Read the study info for a specific study
        /// </summary>
        /// <param name="studyUID">The UID of the study to select info for</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if query for study info  fails to return data</exception>
        /// <returns>The StudyInfo object associated with the input StudyUID</returns>
        public abstract StudyInfo ReadStudy(string studyUID);

        ///<summary>
        /// Update the Study Database entry with KeyImages/TeachingFile entries
        ///<param name="studyUID">The unique identifier used to update the entries
        ///in the database</param>
        ///<param name="hasKeyImages">If the study has key images</param>
        ///<param name="isTeachingFile">If the study is a teaching file</param>
        ///<remarks>PACS Access call</remarks>
        ///<exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        ///<exception cref="Meltavex.PACS.Data.PacsAccessInvalidArgumentException">Thrown if studyUID is not found in the database</exception>
        ///</summary>
        public abstract void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile);

        /// <summary>
        /// Update a study's study/patient description and Type information.
        /// </summary>
        /// <param name="studyUID">Study UID of the study to update</param>
        /// <param name="studyFlagsInfo">The StudyFlagsInfo containing properties to update.
        /// Properties that are null are not updated.</param>
        public abstract void UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo);

        /// <summary>
        /// Update the database with the new patientID/accessionNum/studyDescription/patientGroup if not null
        /// Note: update of studies from one patientGroup to another is not permitted
        /// </summary>
        /// <param name="currentStudyUID">The current study UID</param>
        /// <param name="newPatientID">The new patient ID object</param>
        /// <param name="newStudy">The new (modified) Study info object</param>
        public abstract void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy);

        /// <summary>
        /// Read the StudyStatus for the input StudyUID
        /// </summary>
        /// <param name="studyUID">The unique identification number of the study</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if query for data fails</exception>
        /// <returns>The StudyStatus value for the study associated with the input StudyUID
        public abstract StudyStatus ReadStudyStatus(string studyUID);

        /// <summary>
        /// Update the study status to the new value.
        /// </summary>
        /// <param name="studyUID">The UID of the study to update</param>
        /// <param name="transition">The new transition status that defines the new state of the study</param>
        public abstract void UpdateStudyStatus(string studyUID, StudyStatusTransition transition);

        /// <summary>
        /// Updates the procedure status for the procedure with the input studyUID, accession number
        ///  and patient id.
        /// </summary>
        /// <param name="studyUID">The studyUID of the study to update.</param>
        /// <param name="accession">The accession number of the procedure to update</param>
        /// <param name="patientID">The patient id of the study to update</param>
        /// <param name="status">The new status of the procedure</param>
        public abstract void UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status);

        /// <summary>
        /// Load the study comments from RIS if SWS enabled or database if SWS is disabled.
        /// </summary>
        /// <param name="studyUID">The studyUID of the study to load.</param>
        /// <returns>The study comments.</returns>
        public abstract string ReadStudyComments(string studyUID);

        /// <summary>
        /// Update the study comments either in the database or in RIS if SWS is enabled.
        /// </summary>
        /// <param name="studyUID">The studyUID of the study to save</param>
        /// <param name="comments">New study comments to save</param>
        public abstract void UpdateStudyComments(string studyUID, string comments);

        /// <summary>
        /// Updates the procedure status for the procedure with the input studyUID, accession number
        ///  and patient id.
        /// </summary>
        /// <param name="studyUID">The studyUID of the exam to update.</param>
        /// <param name="accession">The accession number of the exam to update</param>
        /// <param name="patientID">The patient id of the exam to update</param>
        /// <param name="priority">StudyPriority Value of Routine or Being Worked On</param>
        public abstract void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority);

        /// <summary>
        /// Read all distinct values of the study institution described by the PACS
        /// </summary>
        /// <remarks>
        /// Used in autocompletion for borrowing studies in specifying the Institution
        /// to be in either accept or reject list.
        /// </remarks>
        /// <returns>A list of distinct study institutions</returns>
        public abstract List<string> ReadDistinctStudyInstitutions();

        /// <summary>
        /// Read all distinct values of the patient group described by the PACS
        /// </summary>
        /// <returns>A list of distinct patient groups</returns>
        public abstract List<string> ReadDistinctPatientGroups();

        /// <summary>
        /// Read all distinct values of the patient group described by the PACS for the current user
        /// </summary>
        /// <returns>A list of distinct patient groups for the current login user</returns>
        public abstract List<string> ReadDistinctPatientGroupsForUser();

        /// <summary>
        /// Insert a unique row in the studies_password table into NovaPACS.  The row indicates the
        /// password for the study and an expiration for the password.
        /// </summary>
        /// <param name="studyUID">The studyUID for the study which should be password protected.</param>
        /// <param name="password">The password which should be associated with the study.</param>
        /// <param name="expiration">The expiration to associate with the study's password.</param>
        public abstract void InsertStudyPassword(string studyUID, string password, DateTime expiration);

        /// <summary>
        /// Read the series info for the input series UID
        /// </summary>
        /// <param name="seriesUID">The unique identification of the series</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if query for series info fails</exception>
        /// <returns>The SeriesInfo object for the input seriesUID</returns>
        public abstract SeriesStudyInfo ReadSeries(string seriesUID);

        /// <summary>
        /// Read the series information for the input study UID
        /// </summary>
        /// <param name="studyUID">The unique identification number of the study</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if query for data fails</exception>
        /// <returns>A generic list of SeriesInfo objects for the input studyUID</returns>
        public abstract List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID);

        /// <summary>
        /// Delete the series and all associated datasets
        /// </summary>
        /// <param name="seriesUID">The unique ID of the series to delete</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if the connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidArgumentException">Thrown if the seriesUID is not found in the database</exception>
        /// <returns>void</returns>
        /// <seealso cref="PacsAccess::DeleteDataset"/>
        public abstract void DeleteSeries(string seriesUID);

        /// <summary>
        /// Update the DB to indicate if the series row has critical findings or not
        /// </summary>
        /// <param name="seriesUID">The input series instance UID to update</param>
        /// <param name="hasCriticalFindings">A flag to indicate whether the SERIES has critical Findings</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if update occurs on zero rows</exception>
        public abstract void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings);

        /// <summary>
        /// Read a single dataset info for the input seriesUID and image number
        /// </summary>
        /// <param name="seriesUID">The unique identification number of the series</param>
        /// <param name="instanceNumber">The unique number of the dataset in the series</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidArgumentException">Thrown if the seriesUID is not found in the database</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if the query to retrieve the series data does not return any rows (for non-null SeriesUIDs)</exception>
        /// <returns>The DatasetInfo object for the input seriesUID/instanceNumber pair</returns>
        public abstract DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber);

        /// <summary>
        /// Read the dataset information for the input series UID
        /// </summary>
        /// <param name="seriesUID">The unique identification number of the series</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidArgumentException">Thrown if the seriesUID is not found in the database</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if the query to retrieve the series data does not return any rows (for non-null SeriesUIDs)</exception>
        /// <returns>A generic list of DatasetInfo objects for the input seriesUID</returns>
        public abstract List<DatasetsSeriesInfo> ReadDatasets(string seriesUID);

        /// <summary>
        /// Update the database record for the dataset to indicate the instance UID.
        /// </summary>
        /// <param name="dataset">The unique number identifying the dataset in the database</param>
        /// <param name="instanceUID">The DICOM UID to assign to the dataset upon storage in the PACS</param>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessSqlException">Thrown if the connection to the database fails</exception>
        /// <exception cref="Meltavex.PACS.Data.PacsAccessInvalidDatabaseOperationException">Thrown if the attempted regard fails to update at least one row in the database</exception>
        public abstract void UpdateDatasetInstanceUID(long dataset, string instanceUID);

        /// <summary>
        /// Retrieve the file(s) corresponding to the set of input arguments.
        /// </summary>
        /// <param name="patientGroup">The patient group to which the patient ID belongs</param>
        /// <param name="patientID">The patient who owns the study</param>
        /// <param name="studyUID">The specific StudyUID to retrieve</param>
        /// <param name="modality">The modality of the series</param>
        /// <returns>An array of dataset file system locations</returns>
        public abstract String[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality);

        /// <summary>
        /// Retrieve the file specified by the DicomDatasetIdentifier.
        /// </summary>
        /// <param name="datasetId">The DicomDatasetIdentifier to retrieve</param>
        /// <param name="serverVersion">The current version of the server</param>
        /// <returns>The file system location of the dataset retrieved</returns>
        public abstract string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion);

        /// <summary>
        /// Read the image file specified by the DicomDatasetIdentifier.
        /// </summary>
        /// <param name="datasetId">Information necessary to uniquely retrieve an image</param>
        /// <param name="cached">On return, indicates whether the image was cached.</param>
        /// <returns>A byte array representing the bytes of the image</returns>
        public abstract byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached);

        /// <summary>
        /// Retrieve a single image chunk using specific limits for low-bandwidth methods.
        /// </summary>
        /// <param name="datasetId">Information necessary to uniquely retrieve an image</param>
        /// <param name="frame">The frame of the dataset to retrieve</param>
        /// <param name="chunk">The chunk of the frame to retrieve</param>
        /// <returns>A byte array representing the chunk requested</returns>
        public abstract byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk);

        /// <summary>
        /// Retrieve and save an image to the local file system using the original pixel data buffer size.
        /// </summary>
        /// <param name="patientGroup">The patient group to which the patient ID belongs</param>
        /// <param name="patientID">The patient who owns the study</param>
        /// <param name="studyUID">The specific StudyUID retrieve</param>
        /// <param name="modality">The modality of the series</param>
        /// <param name="seriesUID">The particular SeriesUID to retrieve</param>
        /// <param name="imageNumber">The number of the image to retrieve</param>
        /// <param name="file">Information identifying the dataset to retrieve</param>
        public abstract void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, DicomFile file);

        /// <summary>
        /// Saves the DICOM file to the cache. This is used to store files newly uploaded from
        /// the user's local machine.
        /// </summary>
        /// <param name="patientGroup">The patient group of the file.</param>
        /// <param name="patientID">ID of the patient.</param>
        /// <param name="studyUID">Study UID of the study.</param>
        /// <param name="modality">Modality of the image.</param>
        /// <param name="seriesUID">Series UID of the series.</param>
        /// <param name="imageNumber">Position of the image in the series.</param>
        /// <param name="file">DICOM file to save.</param>
        public abstract void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file);

        /// <summary>
        /// Save the supplied report to the PACS
        /// </summary>
        /// <param name="patientStudyInfo">Information about the study on which the report is based</param>
        /// <param name="report">The text of the report text to save</param>
        /// <param name="reportType">The type of the report</param>
        public abstract void SaveReport(PatientStudyInfo patientStudyInfo, String report, ReportType reportType);

        /// <summary>
        /// Save the supplied report to the PACS
        /// </summary>
        /// <param name="patientStudyInfo">Information about the study on which the report is based</param>
        /// <param name="report">The actual report contents</param>
        /// <param name="reportType">The type of the report</param>
        public abstract void SaveReport(PatientStudyInfo patientStudyInfo, Byte[] report, ReportType reportType);

        /// <summary>
        /// Retrieve the thumbnail image for the input dataset.
        /// </summary>
        /// <param name="sopInstanceUID">The unique identifier for the dataset</param>
        /// <param name="size">The size of the thumbnail.</param>
        /// <returns>The thumbnail image for the input dataset</returns>
        public abstract Image GetDatasetThumbnail(string sopInstanceUID, Size size = default(Size));

        /// <summary>
        /// Retrieve the thumbnail image for the key image of the specified series.
        /// </summary>
        /// <param name="seriesInstanceUID">The unique identifier for the series</param>
        /// <param name="size">The size of the thumbnail.</param>
        /// <returns>The thumbnail image for the key image of the series</returns>
        public abstract Image GetSeriesThumbnail(string seriesInstanceUID, Size size = default(Size));

        /// <summary>
        /// Insert or update a new critical finding for the dataset into the database.
        /// </summary>
        /// <param name="finding">The object which encapsulates the critical finding</param>
        /// <param name="instanceUID">The SOP instance UID which the critical finding corresponds</param>
        public abstract void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID);

        /// <summary>
        /// Selects and returns the set of ALL critical findings attached to the images in the series
        /// </summary>
        /// <param name="StudyUID">The StudyUID to find critical findings for</param>
        /// <returns>A collection of the critical finding information</returns>
        public abstract List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID);

        /// <summary>
        /// Delete specified critical finding for the dataset from the database
        /// </summary>
        ///<remarks>Remove the referenced to the critical finding from the datasets_critical_findings table.
        /// If the critical finding is no longer referenced by any datasets, it is removed from the
        /// critical_findings table.</remarks>
        /// <param name="instanceUID">The SOP instance UID which the critical finding corresponds</param>
        /// <param name="finding">The specific find to be removed</param>
        public abstract void DeleteDatasetCriticalFinding(string instanceUID, string finding);

        /// <summary>
        /// Selects and returns the set of critical findings attached to the dataset whose instance UID is specified.
        /// </summary>
        /// <param name="instanceUID">The instance to return critical findings for</param>
        /// <returns>A collection of the critical finding information</returns>
        public abstract List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID);

        /// <summary>
        /// Remove all critical findings associated with the specified dataset.
        /// </summary>
        /// <remarks>Remove all references to critical findings specified in the datasets_critical_findings table, which
        /// is referred to by the SOP Instance UID. If any of the findings are no longer referenced by any datasets, they
        /// are removed from the critical_findings table.</remarks>
        /// <param name="instanceUID">The SOP instance UID which the critical findings corresponds</param>
        public abstract void DeleteDatasetCriticalFindings(string instanceUID);

        /// <summary>
        /// Selects and returns the set of critical findings attached to images in the series that match the
        /// specific finding name
        /// </summary>
        /// <param name="finding">The type of finding to look for</param>
        /// <returns>A collection of the critical finding information</returns>
        public abstract List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding);

        /// <summary>
        /// Selects and returns the set of ALL critical findings attached to the images in teh series along with the associated risid
        /// </summary>
        /// <param name="studyUID">The StudyUID to find critical findings for</param>
        /// <returns>A collection of the critical finding information</returns>
        public abstract List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID);
        /// <summary>
        ///  /// Updates or inserts a view settings into the database
        /// </summary>
        /// <param name="setting">The setting to be updated or inserted in the database</param>
        public abstract void UpdateViewSettings(ViewSetting setting);

        /// <summary>
        /// Read the view settings matching the filter from NovaPACS database.
        /// </summary>
        /// <param name="filter">The criteria to select settings from NovaPACS.</param>
        /// <returns>The list of view settings matching the filter criteria.</returns>
        public abstract List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter);

        /// <summary>
        /// Insert datasets Utilization entries
        /// </summary>
        /// <param name="utilization">Utilization object from PACS Services Lib</param>
        public abstract void InsertUtilization(Utilization utilization);

        /// <summary>
        /// Retrieve a collection of peer review information for studies with patient names
        /// and other data matching the input filter
        /// </summary>
        /// <param name="studyUID">The filter for studies to retrieve reviews on</param>
        public abstract List<PeerReviewInfo> ReadPeerReviews(string studyUID);

        /// <summary>
        /// Inserts a new peer review into the database
        /// </summary>
        /// <param name="review">The object encapsulating the review data to insert</param>
        public abstract void InsertPeerReview(PeerReview review);

        /// <summary>
        /// Find preliminary reports with the input study UID, patient group, patient id, and physician username 
        /// and dictated between the two input dates.
        /// </summary>
        /// <param name="studyUID">The studyUID of the report, use null to indicate any study</param>
        /// <param name="patientGroup">The patientGroup of the report, use null to indicate any patient group</param>
        /// <param name="patientID">The patientID of the report, use null to indicated any study</param>
        /// <returns>A PreliminaryImpressionGroup object containing the list of preliminary reports found in the database.</returns>
        public abstract PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID);

        /// <summary>
        /// Inserts a preliminary report reference into the database
        /// </summary>
        /// <param name="prelimInfo">The PreliminaryReport object to insert</param>
        public abstract void InsertPreliminaryReport(PreliminaryReportInfo prelimInfo);

        /// <summary>
        /// Retrieve the preliminary results string to used by the query for studies.
        /// </summary>
        /// <returns>A string containing regular expressions used to search for studies with 
        /// preliminary reports.</returns>
        public abstract string GetCustomPreliminaryResults();

        /// <summary>
        /// Assign the search filter override to the specified medical groups. 
        /// </summary>
        /// <param name="filterOverrideId">The filter override to assign.</param>
        /// <param name="userIds">The users to be given access to the search filter override.</param>
        public abstract void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] userIds);

        /// <summary>
        /// Get the list of all search filter override assigned to the supplied medical group.
        /// </summary>
        /// <param name="medicalGroupId">The medical group to locate the filter override for.</param>
        /// <returns>An array of filter override information.</returns>
        public abstract SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId);

        /// <summary>
        /// Removes the supplied search filter override from the medical groups of those supplied. 
        /// </summary>
        /// <param name="filterOverrideId">The filter override to remove.</param>
        /// <param name="medicalGroupIds">The medica groups to remove access from.</param>
        public abstract void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds);

        /// <summary>
        /// Get the list of all search filter override assigned to the supplied user.
        /// </summary>
        /// <param name="userId">The user to locate the filter override for.</param>
        /// <returns>An array of filter override information.</returns>
        public abstract SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId);

        /// <summary>
        /// Gets a list of all search filter overrides in the system.
        /// </summary>
        /// <returns>An array of all search filter override information.</returns>
        public abstract SearchFilterOverrideInfo[] GetAllFilterOverrides();

        /// <summary>
        /// Insert a new search filter override into the system.
        /// </summary>
        /// <param name="filterOverrideInfo">The search filter override information to add.</param>
        public abstract void InsertOrUpdateSearchFilterOverride(SearchFilterOverrideInfo filterOverrideInfo);

        /// <summary>
        /// Remove a search filter override from the system.
        /// </summary>
        /// <param name="filterOverrideId">The search filter overrides unique id.</param>
        public abstract void RemoveSearchFilterOverride(int filterOverrideId);

        /// <summary>
        /// Retrieve a specific report. This method returns the report via
        /// a streaming connection.
        /// </summary>
        /// <param name="reportIdentifier">The identifier specifying which report to retrieve</param>
        /// <returns>A report object</returns>
        public abstract ReportData GetReport(ReportIdentifier reportIdentifier);
        #endregion Public methods

        #region Public static methods

        /// <summary>
        ///   This method caches the passed image to the cache folder
        /// </summary>
        /// <param name="image">The image to cache/write.</param>
        /// <param name="patientGroup">The patientGroup parameter.</param>
        /// <param name="patientID">The patient id to which to save the image</param>
        /// <param name="studyUID">The study UID of the study</param>
        /// <param name="modality">The modality of the image</param>
        /// <param name="seriesUID">The series UID of the image</param>
        /// <param name="imageNumber">The number/position of the image in the series to the image</param>
        /// <param name="forceWrite">Whether the image should be written even if one already exists.</param>
        public static void CacheImage(DicomFile image, string patientGroup, string patientID, string studyUID, string modality,
                                             string seriesUID, int imageNumber, bool forceWrite)
        {
            // Write to the acquired image_path 
            string fileName = GetCachedFileName(patientGroup, patientID, studyUID, modality, seriesUID, imageNumber);
            // An existing cached file is kept unless forceWrite is set, so repeated caching of the
            // same image does not rewrite the disk.
            if (!File.Exists(fileName) || forceWrite)
            {
                // decompress the image data and save it to disk.
                if (image.NumFrames == 1)
                    image.Decompress();
                // Only single-frame images are decompressed before saving; multi-frame images are
                // written in their stored encoding.
                image.SaveAs(fileName);
            }
            // FileName is pointed at the cache path even when the write was skipped, so callers
            // always read from the cache location.
            image.FileName = fileName;

            // The download copy is made on every call, including when the cache write was skipped
            // because the file already existed.
            if (ClientSettings.SaveImagesToDownloadFolder)
            {
                // A new temp name per call means the same image cached twice yields two copies in
                // the download directory.
                string image_path = Path.Combine(DicomFileSystem.Instance.DownloadDirectory, DicomFileSystem.Instance.CreateTempFileName(DicomFileSystem.Instance.DicomFileExtension));
                // overwrite is false, so a name clash with an existing file throws instead of
                // replacing it.
                File.Copy(fileName, image_path, false);
            }
        }

        /// <summary>
        /// This method caches the passed image to the cache folder
        /// </summary>
        /// <param name="dicomFile">The image to cache/write.</param>
        /// <param name="patientGroup">The patientGroup parameter.</param>
        /// <param name="patientID">The patient id to which to save the image</param>
        /// <param name="studyUID">The study UID of the study</param>
        /// <param name="modality">The modality of the image</param>
        /// <param name="seriesUID">The series UID of the image</param>
        /// <param name="imageNumber">The number/position of the image in the series to the image</param>
        /// <param name="forceWrite">Whether the image should be written even if one already exists.</param>
        public static void CacheImage(Meltavex.Common.DicomData.DicomFile dicomFile, string patientGroup, string patientID,
                                      string studyUID, string modality,
                                      string seriesUID, int imageNumber, bool forceWrite)
        {
            // Wraps the common DicomFile in the library DicomFile with no required tags and
            // forwards to the overload above, so both paths share the same cache rules.
            CacheImage(new DicomFile(dicomFile, Meltavex.Dicom.RequiredTags.None, false, false), patientGroup, patientID, studyUID, modality, seriesUID, imageNumber, forceWrite);
        }

        /// <summary>
        /// Retrieve the disk location for the dataset identified by the input arguments
        /// </summary>
        /// <param name="patientGroup">The patient group of the dataset</param>
        /// <param name="patientID">The patient ID of the dataset</param>
        /// <param name="studyUID">The specific StudyUID of the dataset</param>
        /// <param name="modality">The modality of the dataset's series</param>
        /// <param name="seriesUID">The series UID of the dataset</param>
        /// <param name="imageNumber">The unique number of the dataset in the series</param>
        /// <returns>A string representing the location on disk to save the dataset.</returns>
        internal static string GetCachedFileName(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            // The cache path is folder by patient group, patient and study, then a file named from
            // modality, series and image number; every cache lookup must use this same layout.
            return Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(patientGroup, patientID, studyUID),
                                DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber));
        }

        /// <summary>
        /// Find out details about the old studies of the current patient. Allow
        /// studies to be filtered by matching certain criteria like Modality,
        /// Study Description, Body Part which come from the input patientStudyInfo
        /// struction.
        /// </summary>
        /// <param name="patientStudyInfo">Information about the new study to use to
        /// search for the old studies.</param>
        /// <returns>A generic list of patient study information of the old studis that 
        /// were found.</returns>
        protected List<PatientStudyInfo> GetOlderRelatedStudies(RelatedPatientStudyData patientStudyInfo)
        {
            // Starts empty so the caller gets an empty list, never null, when the patient has no
            // studies.
            List<PatientStudyInfo> oldStudies = new List<PatientStudyInfo>();
            PatientIdentifier patientId = new PatientIdentifier()
                                               {
                                                   PatientID = patientStudyInfo.PatientID,
                                                   PatientGroup = patientStudyInfo.PatientGroup
                                               };
            List<PatientStudyInfo> patientStudies = ReadPatientStudiesForPatient(patientId);
            if ((patientStudies != null) && (patientStudies.Count >= 1))
            {
                // The helper gets every study of the patient plus the new study's UID and is asked
                // for at most one older related study.
                oldStudies = Meltavex.PACS.Services.StudiesHelper.FindOlderRelatedStudies(patientStudies, patientStudyInfo.StudyUID, 1);
            }
            return oldStudies;
        }

        /// <summary>
        /// Determine if the DICOM file for the supplied dicom identifier is already cached on the local machine.
        /// </summary>
        /// <param name="patientGroup">The patient group</param>
        /// <param name="patientID">The patient id</param>
        /// <param name="studyUID">The study uid</param>
        /// <param name="modality">The modality</param>
        /// <param name="seriesUID">The series uid</param>
        /// <param name="imageNumber">The instance number</param>
        /// <returns>true if the file exists on the local cache, false otherwise</returns>
        public virtual bool IsCached(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            // Only checks that the file is on disk at the computed path; it does not open or
            // validate the file.
            return File.Exists(GetCachedFileName(patientGroup, patientID, studyUID, modality, seriesUID, imageNumber));
        }

        /// <summary>
        /// Set the file name of the image to the fully qualified path of the image in 
        /// the local cache.
        /// </summary>
        /// <param name="image">The DicomFile object to apply the fully qualified path to the FileName property.</param>
        /// <param name="patientGroup">The patient group</param>
        /// <param name="patientID">The patient id</param>
        /// <param name="studyUID">The study uid</param>
        /// <param name="modality">The modality</param>
        /// <param name="seriesUID">The series uid</param>
        /// <param name="imageNumber">The instance number</param>
        public virtual void SetImagePath(DicomFile image, string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            string cachedPath = GetCachedFileName(patientGroup, patientID, studyUID, modality, seriesUID, imageNumber);
            // The path is applied only if the file is already cached; otherwise a
            // FileNotFoundException names the missing path.
            if (File.Exists(cachedPath))
            {
                image.FileName = cachedPath;
                return;
            }
            throw new FileNotFoundException(Strings.ImageCachedBeforePathSet, cachedPath);

        }

        #endregion Public static methods

        #region Public events
        /// <summary>
        /// Event that fires when there is an asynchronous error
        /// </summary>
        public virtual event AsynchronousErrorHandler AsynchronousError;
        #endregion Public events

        #region Public Dispose methods

        /// <summary>
        /// Base class for classes which utilize IDisposable pattern does nothing here.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion Public Dispose Methods

        #region Protected methods

        /// <summary>
        /// Fires the Asynchronous error handler event
        /// </summary>
        /// <param name="msg">The message to pass as the second parameter to event subscribers</param>
        /// <param name="ex">The exception to pass as the second parameter to event subscribers</param>
        protected void OnAsynchronousError(string msg, Exception ex)
        {
            // No handler attached means the error is silently dropped.
            if (AsynchronousError != null)
                AsynchronousError(msg, ex);
        }
        #endregion Protected Methods
    }
}
