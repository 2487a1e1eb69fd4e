using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Remoting.Messaging;

using Meltavex.Common.Remoting;
using Meltavex.Common.Interfaces;
using Meltavex.Libraries;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.Configuration;
using Meltavex.PACS.Services;
using Meltavex.Storage;
using ServiceNames = Meltavex.Instrumentation.ServiceNames;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// An implementation of all operations for a DICOM pass-through datasource.  Should not be used by clients;
    /// defined as an internal class.
    /// </summary>
    internal class ClientDicomPassThroughPatientData : ClientPatientData, IDisposable
    {
        #region Members
        /// <summary>
        /// A reference to the data source providing this data
        /// </summary>
        private DataSource m_source;
        
        private IPassThroughPatientDataService m_remoteServices;
        
        private IReadPatientStudies m_readPatientStudies;

        private IReadStudies m_readStudies;

        private IReadSeries m_readSeries;

        private IReadDatasets m_readDatasets;

        private IDatasetProvider m_datasetProvider;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates an instance of the ClientPatientData class based on a DICOM Passthrough data source
        /// </summary>
        /// <param name="source">A DICOM Passthrough type DataSource object that contains the DICOM passthrough configuration information</param>
        /// <param name="storageID">The Storage ID concept has been deprecated</param>
        public ClientDicomPassThroughPatientData(DataSource source, byte storageID)
        {
            // Only DICOM pass-through sources are accepted. The remote service and the outbound
            // settings below assume that source type.
            if (source.Type != DataSource.SourceType.DicomPassThrough)
            {
                throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.DicomPassThrough.ToString()));
            }
            // The address is checked here because every remote call, including TestConnection, is
            // made against this address and port.
            if (string.IsNullOrWhiteSpace(source.IPAddress))
            {
                throw new ArgumentException(Strings.DicomPatientData0002, "source");
            }
            
            m_source = source;

            // One remote service object is obtained per instance. The port is cast to int for the
            // remoting lookup.
            m_remoteServices = RemoteServices.GetDicomPassThroughPatientData(m_source.IPAddress, (int)m_source.Port);

            //read the methods that this object is designed to service
            m_readPatientStudies = m_remoteServices;
            // Each role interface points at the same remote object, so every read in this class
            // goes to that one service.
            m_readStudies = m_remoteServices;
            m_readSeries = m_remoteServices;
            m_readDatasets = m_remoteServices;
            m_datasetProvider = m_remoteServices;
        }
        #endregion
    
        #region Methods

        /// <summary>
        /// Destroys this object
        /// </summary>
        public override void Dispose()
        {
            
        }

        #region diagnostics
        /// <summary>
        /// Executes the TestConnection operation to the underlying data service.
        /// </summary>
        /// <param name="buffer">Data block sent through to service and returned back to test connectivity.</param>
        /// <param name="timeOut">Time for operation to complete.</param>
        /// <returns>Returns ellapsed round-trip time of the connection.</returns>
        public override TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut)
        {
            // The first measurement covers the generic diagnostics endpoint at the same address
            // and port. The pass-through service is then timed separately.
            TimeSpan testResult = RemoteServices.TestConnection(RemotingHelper.GetRemoteObject<IRemoteDiagnostics>(ServiceNames.RemoteDiagnostics.ToString(), m_source.IPAddress, (int)m_source.Port), buffer, timeOut);

            // The settings are loaded only before the pass-through test, because the diagnostics
            // call above does not need them.
            LoadOutboundParameters(m_source.StorageTypeInfo);

            // The result is the sum of both round trips, not the time of either one alone.
            testResult = testResult.Add(m_remoteServices.TestConnection(buffer, timeOut));
            return testResult;
        }
        #endregion

        #region role - ReadPatientStudies

        /// <summary>
        /// Retreives all studies for a patient
        /// </summary>
        /// <param name="patientID">Patient to retireve studies for</param>
        public override List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
        {
            // Every call to the remote service is preceded by loading the outbound settings, so
            // the call carries this source's DICOM connection details.
            LoadOutboundParameters(m_source.StorageTypeInfo);
            return m_readPatientStudies.ReadPatientStudiesForPatient(patientID);
        }

        public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);
            return m_readPatientStudies.ReadExtendedPatientStudiesForPatient(patientID);
        }

        public override List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria)
        {
            // The related-study criteria are ignored. Only the primary study is passed to the base
            // lookup.
            return GetOlderRelatedStudies(primaryStudy);
        }

        public override List<PatientStudyInfo> ReadStudiesByUID(string studyUID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);
            return m_readPatientStudies.ReadStudiesByUID(studyUID);
        }
        #endregion

        #region role - PatientStudiesQuery
        public override PatientDataFilters SupportedFilters
        {
            get
            {
                // The filters are given as a fixed bit mask in which the lowest five bits are
                // clear.
                return unchecked((PatientDataFilters)0xFFFFFFE0);
            }
        }

        public override StudyFields SupportedFields
        {
            get
            {
                // The fields are given as a fixed bit mask in which the lowest six bits are clear.
                return unchecked((StudyFields)0xFFFFFFC0);
            }
        }

        public override List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);

            List<PatientStudyInfo> studies = m_readPatientStudies.FindStudies(filter);
            // ToString on a List only writes its type name, not its contents. The call also throws
            // if the service returns null.
            Trace.WriteLine("***** ReadFilteredStudyList returns: " + studies.ToString()); 
            return studies;
        }
        #endregion

        #region role - DicomDetailsQuery
        /// <summary>
        /// Retrieves DICOM details for the specified studies.
        /// </summary>
        /// <param name="studyUIDs">the study uids to get the DICOM details</param>
        /// <returns>the list of DICOM details for the specified studies</returns>
        public override List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - DatasetsCriticalFindings
        /// <summary>Stores Critical Findings to the database</summary>
        /// <param name="finding">a struct with details about the critical findings</param>
        /// <param name="instanceUID">the dataset instance id</param>
        public override void InsertOrUpdateDatasetsCriticalFindings( DatasetsCriticalFinding finding, string instanceUID)
        {
            throw new NotImplementedException("Storing Critical Findings to Datasets is not supported.");
        }

        /// <summary>Remove the critital findings for the specified list of SopInstanceUIDs and finding</summary>
        /// <param name="instanceUID">the dataset instance id</param>
        /// <param name="finding">the finding type</param>
        public override void DeleteDatasetCriticalFinding(string instanceUID, string finding)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported.");
        }

        /// <summary>Return the critical findings for the specified SopInstanceUID</summary>
        /// <param name="instanceUID">the dataset instance id</param>
        /// <returns>A list of DatasetsCriticalFindingInfo objects</returns>
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUIDt)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported.");
        }

        /// <summary>Returns the Datasets Critical Findings that match the specified Finding group</summary>
        /// <param name="finding">the finding group name to return critical findings datasets records for</param>
        /// <returns>A list of DatasetsCriticalFindingsInfo objects</returns>
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported.");
        }

        /// <summary>Removes all critical findings for a specific dataset instance</summary>
        /// <param name="instanceUID">the datset instance id to remove all critical findings for</param>
        public override void DeleteDatasetCriticalFindings(string instanceUID)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported.");
        }

        /// <summary>Retrieves Critical Findings within a specified study</summary>
        /// <param name="studyUID">UID of study to retrieve Critical Findings for</param>
        /// <returns>A list of DatasetsCriticalFindingsStudyInfo objects</returns>
        public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID)
        {
            throw new NotImplementedException("Retrieving Critical Findings is not supported.");
        }

        /// <summary>Retrieves Critical Findings within a specified study</summary>
        /// <param name="StudyUID">UID of study to retrieve Critical Findings for</param>
        /// <returns>A list of DatasetsCriticalFindingsInfo objects</returns>
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role-Worklist Menu (User Worklist)
        /// <summary>
        /// Retrieves the Reading Worklist for the current user
        /// </summary>
        /// <returns>List of studies in the user's worklist</returns>
        public override List<PatientStudyInfo> ReadWorklist()
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Removes all assigned users from all reading worklist studies for the given user
        /// </summary>
        /// <param name="userID">The user to clear the worklist for</param>
        public override void ClearAssignedWorklist(int userID)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Unassigns a study from a reading worklist
        /// </summary>
        /// <param name="study">The study to unassign</param>
        public override void UnAssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Assigns a study to a user
        /// </summary>
        /// <param name="study">The study to assign</param>
        public override void AssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - Studies
        /// <summary>Reads a study's properties</summary>
        /// <param name="studyUID">The UID of the study to retrieve information about</param>
        /// <returns>An object with a variety of messages describing information about the study</returns>
        public override StudyInfo ReadStudy(string studyUID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);
            return m_readStudies.ReadStudy(studyUID);
        }

        /// <summary>Updates properties associated with a study</summary>
        /// <param name="studyUID">the study to update</param>
        /// <param name="hasKeyImages">new has key images value</param>
        /// <param name="isTeachingFile">new is teaching file value</param>
        public override void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile)
        {
            throw new NotImplementedException();
        }

        /// <summary>Updates multiple study columns at once</summary>
        /// <param name="studyUID">the study to update</param>
        /// <param name="studyFlagsInfo">the information to update</param>
        public override void UpdateStudyFlags(string studyUID, PACS.Services.DTOs.StudyFlagsInfo studyFlagsInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>Change the patient information and UIDs associated with a study</summary>
        /// <param name="currentStudyUID">the study to update</param>
        /// <param name="newPatientID">the new patient assigned to the study</param>
        /// <param name="newStudy">the new StudyInfo object describing the information about study</param>
        public override void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy)
        {
            throw new NotImplementedException();
        }

        /// <summary>Retrieves the state of a study (processing state, is approved, etc).</summary>
        /// <param name="studyUID">study for which we're retrieving status</param>
        /// <returns>object containing the current study status</returns>
        public override StudyStatus ReadStudyStatus(string studyUID)
        {
            throw new NotImplementedException();
        }

        /// <summary>Transitions the status of a study to a new status</summary>
        /// <param name="studyUID">study for which to update status</param>
        /// <param name="transition">the new status to set for the study</param>
        public override void UpdateStudyStatus(string studyUID, PACS.Services.StudyStatusTransition transition)
        {
            throw new NotImplementedException();
        }

        /// <summary>Updates the procedure status for the specified study</summary>
        public override void UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status)
        {
            throw new NotImplementedException();
        }

        /// <summary>Fetches comments associated with a study</summary>
        /// <param name="studyUID">the study to fetch comments for</param>
        /// <returns>the comments on the study</returns>
        public override string ReadStudyComments(string studyUID)
        {
            throw new NotImplementedException();
        }

        /// <summary>Updates the comments associated with a study</summary>
        /// <param name="studyUID">study whose comment we should update</param>
        /// <param name="comments">the string to which we want the comment to be equal</param>
        public override void UpdateStudyComments(string studyUID, string comments)
        {
            throw new NotImplementedException();
        }

        /// <summary>Updates the priority associated with a study</summary>
        /// <param name="studyUID">study whose priority we should update</param>
        /// <param name="accession">The accession of the procedure whoose priority should be updated</param>
        /// <param name="patientID">The id of the patient whose priority should be updated</param>
        /// <param name="priority">The priority to which we want the study to be equal</param>
        public override void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority)
        {
            throw new NotImplementedException();
        }

        /// <summary>Retrieves the distinct institutions of all studies</summary>
        /// <returns>An empty list; this source does not provide institutions</returns>
        public override List<string> ReadDistinctStudyInstitutions()
        {
            // An empty list is returned instead of throwing, so callers that merge values across
            // sources still work with this source.
            return new List<string>();
        }

        /// <summary>Retrieves the distinct patient groups</summary>
        /// <returns>An empty list; this source does not provide patient groups</returns>
        public override List<string> ReadDistinctPatientGroups()
        {
            return new List<string>();
        }

        /// <summary>Retrieves the distinct patient groups available to the current user</summary>
        /// <returns>An empty list; this source does not provide patient groups</returns>
        public override List<string> ReadDistinctPatientGroupsForUser()
        {
            return new List<string>();
        }

        /// <summary>Given a password and an expiration date, store a connection between the two and the specified study. This connection enforces the client to have manually entered the password in order to view the study after the expiration date.</summary>
        /// <param name="studyUID">UID of the study to save the password under</param>
        /// <param name="password">plain text password</param>
        /// <param name="expiration">date at which to expire the password</param>
        public override void InsertStudyPassword(string studyUID, string password, DateTime expiration)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Role - Series
        /// <summary>Grab the properties of a series</summary>
        /// <param name="seriesUID">The UID of the series to retrieve information about</param>
        /// <returns>An object with a variety of messages describing information about the series</returns>
        public override SeriesStudyInfo ReadSeries(string seriesUID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);

            return m_readSeries.ReadSeries(seriesUID);
        }

        /// <summary>Grab a list of all series contained within a certain study</summary>
        /// <param name="studyUID">The UID of the study from which to retrieve all series</param>
        /// <returns>A list of messages where each one describes information about the series contained within the parent study</returns>
        public override List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);

            return m_readSeries.ReadSeriesForStudy(studyUID);
        }

        /// <summary>Remove a series from the system</summary>
        /// <param name="seriesUID">The UID of the series to remove</param>
        public override void DeleteSeries(string seriesUID)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>Set a flag for a series to decide whether the series has critical findings</summary>
        /// <param name="seriesUID">The series whose flag we want to set</param>
        /// <param name="hasCriticalFindings">The new value of the flag</param>
        public override void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - SeriesThumbnails
        /// <summary>Retrieves a series' thumbnail at a requested resolution</summary>
        /// <param name="seriesInstanceUID">series for which to retrieve the thumbnail</param>
        /// <param name="size">size of the image that we need to retrieve (not necessary, but if not set, we set it to its original size)</param>
        /// <returns>Never returns; thumbnails are not supported by this source</returns>
        public override Image GetSeriesThumbnail(string seriesInstanceUID, Size size = default(Size))
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - Datasets
        /// <summary>Updates the SOP instance UID</summary>
        /// <param name="dataset">the ID of the dataset</param>
        /// <param name="instanceUID">the updated SopInstance UID</param>
        public override void UpdateDatasetInstanceUID(long dataset, string instanceUID)
        {
            throw new NotImplementedException();
        }

        /// <summary>Grab the properties of a dataset</summary>
        /// <param name="seriesUID">The UID of the series associated with the dataset information to be returned</param>
        /// <param name="instanceNumber">The instance number of the image associated with the datasets to be returned</param>
        /// <returns>An object with a variety of messages describing information about the datasets</returns>
        public override DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber)
        {
            throw new NotImplementedException();
        }

        /// <summary>Grab all datasets contained within a certain series</summary>
        /// <param name="seriesUID">The UID of the series whose datasets should be retrieved</param>
        /// <returns>A list of messages where each one describes information about the datasets contained within the series</returns>
        public override List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
        {
            LoadOutboundParameters(m_source.StorageTypeInfo);
            return m_readDatasets.ReadDatasets(seriesUID);
        }

        /// <summary>Grab all files describing datasets and images in a series</summary>
        /// <param name="patientGroup">the patient group the patient is contained within</param>
        /// <param name="patientID">the patient's ID</param>
        /// <param name="studyUID">the study in which all images to retrieve are included</param>
        /// <param name="modality">the modality of the series</param>
        /// <returns>A list of paths to files on the local disk which contain image data and its DICOM tag data</returns>
        public override string[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality)
        {
            List<string> paths = new List<string>();

            // The study's series and their datasets are listed straight through the remote
            // interfaces, so the settings loaded at this point are the ones those listing calls
            // carry. Each image is then fetched through RetrieveDicomFile, which uses the cache.
            foreach (SeriesStudyInfo series in m_readSeries.ReadSeriesForStudy(studyUID))
            {
                foreach (DatasetsSeriesInfo dataset in m_readDatasets.ReadDatasets(series.SeriesUID))
                {
                    // The modality parameter is not used here. Each file is keyed by the modality
                    // of its own series, which is what keeps these paths consistent with those
                    // built by RetrieveDicomFile and ReadImageFile.
                    string path = RetrieveDicomFile(
                                    new DicomDatasetIdentifier
                                    {
                                        PatientGroup = patientGroup,
                                        PatientID = patientID,
                                        StudyUID = studyUID,
                                        SeriesModality = series.Modality,
                                        SeriesUID = series.SeriesUID,
                                        ImageNum = dataset.InstanceNumber,
                                        InstanceUID = dataset.InstanceUID
                                    },
                                    dataset.Version);
                    // The order of the paths follows the order the service returns series and then
                    // datasets. An image that is already cached is still included, with its
                    // existing path.
                    paths.Add(path);
                }
            }
            return paths.ToArray();
        }

        /// <summary>Retrieves a single image and its DICOM tags and saves to a local file and index</summary>
        /// <param name="datasetId">the image for which to retrieve images.  Expected form like this: (patientGroup, patientID, studyUID, seriesUID, StudyID, SeriesID)</param>
        /// <param name="serverVersion">the image version</param>        
        /// <returns>A path to the file on the local machine containing the image data and its DICOM tag data</returns>
        public override string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion)
        {
            // Only a server retrieval is timed and logged. The timer is simply discarded when the
            // image is already cached.
            var timer = new Stopwatch();
            timer.Start();

            // The cache path is built from patient group, patient ID and study UID for the folder,
            // and from modality, series UID and image number for the file. Two datasets that share
            // those six values share one cache file. The instance UID and the version are not part
            // of the path.
            string imagePath = Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID),
                                          DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            // When the file is already present it is returned with no server call and no timing
            // log. A file left there earlier is therefore never refreshed, even if the server's
            // version differs.
            if (File.Exists(imagePath))
            {
                return imagePath;
            }

            m_source.Logging.Verbose("Retrieving image from server.", imagePath);

            byte[] dataset = null;
            int offset = 0;

            // All chunk requests use this size. It doubles as the end-of-data test, so the service
            // has to return exactly this many bytes for every chunk except the last.
            int chunkSize = NovaPacsSettings.MaximumTransmissionSize;

            using (var memStream = new MemoryStream(100000))
            {
                do
                {
                    // The settings are placed in the call context again before every chunk. Each
                    // remote call then carries the current DICOM settings, even though the
                    // settings are resolved afresh each time.
                    LoadOutboundParameters(m_source.StorageTypeInfo);

                    if (m_source.RequestCompressionRatio)
                        dataset = m_datasetProvider.GetCompressedDataset(datasetId, offset, chunkSize, m_source.RetrievalCompressionRatio);
                    else
                        dataset = m_datasetProvider.GetDataset(datasetId, offset, chunkSize);
                    memStream.Write(dataset, 0, dataset.Length);
                    // The offset moves forward by the bytes actually received, not by the
                    // requested size. For example, with a chunk size of 65536 and a 150000-byte
                    // image, the requests start at 0, 65536 and 131072. The last one returns 18928
                    // bytes and ends the loop.
                    offset += dataset.Length;
                }
                while (dataset.Length == chunkSize);

                // The stream is rewound so that DicomFile parses from the first byte. Without this
                // it would start reading at the end of the written data.
                memStream.Position = 0;
                using (var dicomFile = new DicomFile(memStream, Meltavex.Dicom.RequiredTags.Dataset | Meltavex.Dicom.RequiredTags.Image, true))
                {
                    // The parsed file is written into the cache through CacheImage. The returned
                    // path is the one computed above, so the two must agree for later File.Exists
                    // checks to find the image.
                    CacheImage(dicomFile, datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID, datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum, true);
                }
            }

            timer.Stop();
            m_source.Logging.Verbose(string.Format("Image retrieved from server and saved locally (elapsed time: {0}).", timer.Elapsed.ToString()), imagePath);
            return imagePath;
        }

        /// <summary>Retrieves a single image and its DICOM tags.</summary>
        /// <remarks>Reads the image from the local cache if it is there, otherwise gets the full image from the server.</remarks>
        /// <param name="datasetId">dataset ID for which to retrieve images.</param>
        /// <param name="cached">indicates whether the image is stored in local cache</param>
        /// <returns>The contents of the image file, containing the image data and its DICOM tag data</returns>
        public override byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached)
        {
            string cacheFolder = DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID);
            string imagePath = Path.Combine(cacheFolder,
                                          DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            byte[] contents = ReadCachedImage(cacheFolder, imagePath);

            // A null result from ReadCachedImage means the file was not cached. An existing but
            // empty file still counts as cached and returns a zero-length array.
            cached = contents != null;
            if (cached)
            {
                m_source.Logging.Verbose("Reading image from local cache folder.", imagePath);
                return contents;
            }

            var timer = new Stopwatch();
            timer.Start();

            m_source.Logging.Verbose(String.Format("Reading image from server ({0}).", m_source.SourceName), imagePath);

            byte[] chunk = null;

            int chunkSize = NovaPacsSettings.MaximumTransmissionSize;
            int offset = 0;

            using (var memStream = new MemoryStream(100000))
            {
                do
                {
                    // This is repeated before each chunk for the same reason as in
                    // RetrieveDicomFile: every remote call must carry the DICOM settings.
                    LoadOutboundParameters(m_source.StorageTypeInfo);

                    if (m_source.RequestCompressionRatio)
                        chunk = m_datasetProvider.GetCompressedDataset(datasetId, offset, chunkSize, m_source.RetrievalCompressionRatio);
                    else
                        chunk = m_datasetProvider.GetDataset(datasetId, offset, chunkSize);

                    memStream.Write(chunk, 0, chunk.Length);
                    offset += chunk.Length;
                }
                while (chunk.Length == chunkSize);
                        
                // Unlike RetrieveDicomFile, the bytes are only returned here. They are not parsed
                // or written to the cache, so a later call will read from the server again.
                contents = new byte[memStream.Length];
                memStream.Position = 0;
                memStream.Read(contents, 0, contents.Length);
            }

            timer.Stop();
            m_source.Logging.Verbose(string.Format("Image read from server (elapsed time: {0}).", timer.Elapsed.ToString()), imagePath);
            return contents;
        }

        /// <summary>Retrieve an uncompressed, raw chunk of image data </summary>
        /// <param name="datasetId">dataset ID to retrieve the chunk from</param>
        /// <param name="frame">the number of the frame to retrieve from within the image (integer from 0 - Number of Frames)</param>
        /// <param name="chunk">the chunk of the raw image to retrieve</param>
        /// <returns>A portion of the image corresponding to the frame number and chunk number</returns>
        public override byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk)
        {
            // if the image is cached, this method shouldn't be called in the first place since all the work can be done locally; still, the code below implements this scenario
            string cacheFolder = DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID);
            string imagePath = Path.Combine(cacheFolder,
                                          DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            // When the image is cached, the whole file is returned rather than the requested frame
            // and chunk. Callers get different content depending on whether the cache holds the
            // image.
            byte[] contents = ReadCachedImage(cacheFolder, imagePath);

            if (contents == null)
            {
                // The settings are loaded only on the server path, because a cache hit makes no
                // remote call.
                LoadOutboundParameters(m_source.StorageTypeInfo);
                contents = m_datasetProvider.GetImageChunk(datasetId, frame, chunk);
            }
            
            return contents;
        }

        /// <summary>Saves a DICOM Image file to the system</summary>
        /// <param name="patientGroup">the patient group of the patient</param>
        /// <param name="patientID">The id of the patient associated with the image to save</param>
        /// <param name="studyUID">The UID of the study associated with the image to save</param>
        /// <param name="modality">The modality of the series associated with the image to save</param>
        /// <param name="seriesUID">The UID of the series associated with the image to save</param>
        /// <param name="imageNumber">The instance number of the image associated with the datasets to be saved</param>
        /// <param name="file">The DICOM file that encapsulates the image and its tags</param>
        public override void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Libraries.Dicom.DicomFile file)
        {
            throw new NotSupportedException(string.Format(Strings.SaveImageOrDatasetNotSupported, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>Saves a DICOM Image file to the system</summary>
        /// <param name="patientGroup">the patient group of the patient</param>
        /// <param name="patientID">The id of the patient associated with the image to save</param>
        /// <param name="studyUID">The UID of the study associated with the image to save</param>
        /// <param name="modality">The modality of the series associated with the image to save</param>
        /// <param name="seriesUID">The UID of the series associated with the image to save</param>
        /// <param name="imageNumber">The instance number of the image associated with the datasets to be saved</param>
        /// <param name="file">The DICOM file that encapsulates the image and its tags</param>
        public override void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file)
        {
            throw new NotSupportedException(string.Format(Strings.SaveImageOrDatasetNotSupported, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>Reads an image file from the local cache</summary>
        /// <param name="cacheFolder">the cache folder holding the image</param>
        /// <param name="imagePath">the path of the cached image file</param>
        /// <returns>The file contents, or null if the image is not cached</returns>
        private byte[] ReadCachedImage(string cacheFolder, string imagePath)
        {
            byte[] contents = null;

            if (File.Exists(imagePath))
            {
                // FileShare.None opens the file exclusively. A concurrent reader or writer of the
                // same cache file makes this open throw instead of reading a partly written file.
                using (var fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    contents = new byte[fs.Length];
                    // A single Read call is relied on to fill the whole buffer.
                    fs.Read(contents, 0, contents.Length);
                }
            }

            return contents;
        }
        #endregion

        #region Role - Reports

        /// <summary>Saves a report for a studyUID</summary>
        /// <param name="patientStudyInfo">The study for which the text report is written</param>
        /// <param name="report">The report as an encoded byte array</param>
        /// <param name="reportType">The encoding used to produce the report</param>
        public override void SaveReport(PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        /// <summary>Saves a report for a studyUID</summary>
        /// <param name="patientStudyInfo">The study for which the text report is written</param>
        /// <param name="report">The report as a string</param>
        /// <param name="reportType">The encoding used to produce the report</param>
        public override void SaveReport(PatientStudyInfo patientStudyInfo, string report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Role - DatasetThumbnails
        /// <summary>Retrieves a dataset's thumbnail at a requested resolution</summary>
        /// <param name="sopInstanceUID">dataset instance for which to retrieve the thumbnail</param>
        /// <param name="size">size of the image that we need to retrieve (not necessary, but if not set, we set it to its original size)</param>
        /// <returns>Never returns; thumbnails are not supported by this source</returns>
        public override Image GetDatasetThumbnail(string sopInstanceUID, Size size = default(Size))
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - ViewSettings

        /// <summary>
        /// Persist new Preset settinngs
        /// </summary>
        public override void UpdateViewSettings(ViewSetting setting)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieve the Preset settings for a particualar series
        /// </summary>
        public override List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Role - UtilizationTracking
        /// <summary>Enter into the database a new set of utilization details</summary>
        /// <param name="utilization">The Utilization object containing study and generic timing data</param>
        public override void InsertUtilization(Utilization utilization)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - Peer Review
        /// <summary>Retrieves Peer Reviews for a specific study</summary>
        /// <param name="studyUID">UID of study to retrieve Peer Reviews for</param>
        public override List<PeerReviewInfo> ReadPeerReviews(string studyUID)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>Saves a Peer Review for a specific study</summary>
        /// <param name="review">Information about the review status</param>
        public override void InsertPeerReview(PeerReview review)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }
        #endregion

        #region Role - Preliminary Reports
        /// <summary>
        /// Fetch preliminary reports associated with a specific study.
        /// </summary>
        public override PACS.Services.DTOs.PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Creates or updates a preliminary report for a specific study
        /// </summary>
        public override void InsertPreliminaryReport(PACS.Services.DTOs.PreliminaryReportInfo prelimInfo)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Role - Search List Custom Preliminary Reports
        /// <summary>
        /// Fetch the search list column used as the preliminary results. This is used by the user management tools
        /// rather than specifying the SearchListInfo.SEARCH_LIST_COLUMNS_PRELIM_RESULT_HDR directly because there 
        /// are scenarios in the future where this column could actually be a different column entirely depending 
        /// on how the clinic has chosen to organize their results.
        /// </summary>
        public override string GetCustomPreliminaryResults()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region SearchFilterOverrides

        /// <summary>
        /// Assigns the specified filter override group to the specified medical groups. Users that
        /// are subsequently added to any of these medical groups will inherit the assigned search filters.
        /// Note that any filter overrides set directly on individual users will supersede the
        /// filter overrides group inherited from the medical group.
        /// </summary>
        /// <param name="filterOverrideId">Id of the filter override to assign. Zero to clear.</param>
        /// <param name="medicalGroupIds">Id of the medical group.</param>
        public override void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the state of the specified filter override group
        /// </summary>
        /// <param name="medicalGroupId"> Medical group id.</param>
        /// <returns>The filter override group assigned to the medical group or null.</returns>
        public override Meltavex.PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the direct association between the specified filter group and the specified medical groups.
        /// </summary>
        /// <param name="filterOverrideId">The filter override group.</param>
        /// <param name="medicalGroupIds">The medical groups.</param>
        public override void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the filter overrides for the specified user, including those inherited
        /// through the association of the medical groups that user belongs to.
        /// </summary>
        /// <param name="userId">The user's id.</param>
        /// <returns>The assigned set of filter overrides.</returns>
        public override Meltavex.PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves all known custom filter overrides.
        /// </summary>
        /// <returns>An array (possibly empty) of all known filter override groups.</returns>
        public override Meltavex.PACS.Services.DTOs.SearchFilterOverrideInfo[] GetAllFilterOverrides()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Inserts or updates a search filter group.
        /// </summary>
        /// <param name="filterOverrideInfo">Customer filters details. Id must be specified in update mode.</param>
        public override void InsertOrUpdateSearchFilterOverride(Meltavex.PACS.Services.DTOs.SearchFilterOverrideInfo filterOverrideInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the filter override group from the database.
        /// </summary>
        /// <param name="filterOverrideId">The filter override group identifier.</param>
        public override void RemoveSearchFilterOverride(int filterOverrideId)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Report
        
        /// <summary>
        /// Retrieves an image study's description and measurements data for presenting in reports
        /// </summary>
        public override ReportData GetReport(ReportIdentifier reportIdentifier)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Outbound parameters
        /// <summary>
        /// Places the DICOM pass-through settings of the storage type into the logical call context
        /// so they flow with the next remote call.
        /// </summary>
        /// <param name="storageTypeInfo">the storage type whose settings are passed on</param>
        private void LoadOutboundParameters(StorageTypeInfo storageTypeInfo)
        {
            // The resolver's result is cast with "as". When the storage type does not resolve to
            // DICOM pass-through settings, nothing is placed in the context and earlier values
            // stay in the logical call context.
            var settings = StorageSettingsResolver.ResolveStorageSettings(storageTypeInfo) as DicomPassthroughStorageSettings;
            if (settings != null)
            {
                // The key names must match the ones the remote service reads. Because
                // LogicalSetData flows with remoting calls, these values reach the server without
                // being passed as method arguments.
                CallContext.LogicalSetData("DicomAETitle", settings.DicomAETitle);
                CallContext.LogicalSetData("DicomAddress", settings.DicomAddress);
                CallContext.LogicalSetData("DicomPort", settings.DicomPort);
                CallContext.LogicalSetData("DicomTransferSyntax", settings.DicomTransferSyntax);
            }
        }
        #endregion

        #endregion
    }
}
