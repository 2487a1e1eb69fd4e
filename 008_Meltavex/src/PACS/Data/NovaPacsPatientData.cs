/*
 * Serves patient, study, series, dataset, worklist, report and settings requests for one NovaPacs
 * data source, mostly by forwarding each call to a remote object obtained in the constructor from
 * the source's IP address and port. Image bytes take a different path: RetrieveDicomFile and
 * ReadImageFile look for a file in the local DICOM cache first, and otherwise pull the dataset
 * from the remote dataset provider in fixed-size chunks; RetrieveDicomFile then hands the result
 * to CacheImage. Edits go the other way through local folders: SaveImageFile and SaveDicomFile
 * write the image plus an XML upload job into UploadDirectory, and SaveReport writes an
 * encapsulated report as XML into the configured reports folder. Static DirScan instances, started
 * once by the static constructor, scan those folders by file extension and pass matching files to
 * uploader objects, logging status and errors through the default log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Xml.Serialization;

using Meltavex.Common.Remoting;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Libraries;
using Meltavex.Libraries.Configuration;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;
using Meltavex.Security.Interfaces;
using Meltavex.Utilities;

using DicomFile = Meltavex.Libraries.Dicom.DicomFile;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Provides access to the Shared Imaging Network (Nova.PACS)
    /// </summary>
    public class NovaPacsPatientData : ClientPatientData
    {
        #region Private Data

        /// <summary>
        /// Connection details and per-source services used throughout: the address and port for
        /// every remote lookup, the logging used by most methods, user permissions, the user name
        /// for audits, and the compression settings used when pulling datasets.
        /// </summary>
        private DataSource _source;
        /// <summary>
        /// Each of these interface fields is filled by its own RemoteServices.GetPatientData call
        /// in the constructor. Read and change operations for one area are kept in separate fields
        /// even though they come from the same call.
        /// </summary>
        private IChangeDatasetCriticalFindings _dscData;
        private IReadDatasetCriticalFindings _dscReadData;
        private IReadPatientStudies _patientStudyData;
        private IReadPatientPeerReviews _peerReviewData;
        private IChangePatientPeerReviews _changePeerReviewData;
        private IReadPreliminaryReport _readPreliminaryReportData;
        private IChangePreliminaryReport _changePreliminaryReportData;
        private IReadPatientWorklists _worklistData;
        private IChangePatientWorklists _changeWorklistData;
        private IReadStudies _studyData;
        private IChangeStudies _changeStudyData;
        private IReadPatients _readPatientsData;
        private IReadSeries _imageSetData;
        private IChangeSeries _changeImageSetData;
        private IReadDatasets _imageData;
        private IChangeDatasets _changeImageData;
        private IChangeViewSettings _changeViewSettingsData;
        private IReadViewSettings _readViewSettingsData;
        private IReadPatientUtilizations _utilizationData;
        private IChangePatientUtilizations _changeUtilizationData;
        /// <summary>
        /// Remote provider of raw dataset bytes, image chunks and reports. It is the only service
        /// obtained through GetDatasetProvider rather than GetPatientData.
        /// </summary>
        private IDatasetProvider _dataSetProvider;
        /// <summary>
        /// Handles search filter overrides for users and medical groups; it is assigned from
        /// GetPatientData like the fields above.
        /// </summary>
        private IUserFilterOverrides _userFilterOverrides;


        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The server data source information</param>
        public NovaPacsPatientData(DataSource source)
        {
            // Rejects any source whose type is not NovaPacs before any remote object is requested,
            // so a constructed instance always refers to a NovaPacs source.
            if (source.Type != DataSource.SourceType.NovaPacs)
                throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources,
                                                              DataSource.SourceType.NovaPacs.ToString()));

            this._source = source;

            // Every field below is obtained with the same address and port. The result of
            // GetPatientData must be assignable to each of these interfaces, so one remote
            // patient-data service answers all of them. Port is cast to int for each lookup.
            _dscData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _dscReadData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _patientStudyData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _peerReviewData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changePeerReviewData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _readPreliminaryReportData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changePreliminaryReportData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _userFilterOverrides = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _worklistData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeWorklistData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _studyData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeStudyData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _readPatientsData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _imageSetData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeImageSetData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _imageData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeImageData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeViewSettingsData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _readViewSettingsData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _utilizationData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            _changeUtilizationData = RemoteServices.GetPatientData(_source.IPAddress, (int)_source.Port);
            // Dataset bytes come from a separate provider at the same endpoint. RetrieveDicomFile,
            // ReadImageFile, GetImageChunk and GetReport all use it.
            _dataSetProvider = RemoteServices.GetDatasetProvider(_source.IPAddress, (int)_source.Port);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Tests the bandwidth of the connection to the specified data source
        /// </summary>
        /// <param name="buffer">buffer to use for the request</param>
        /// <param name="timeOut">the maximum allowed connection time</param>
        /// <returns></returns>
        public override TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut)
        {
            // A fresh diagnostics proxy is fetched for each test under the Meltavex service name.
            // RemoteServices.TestConnection then sends the caller's buffer through it with the
            // given time limit, and this method returns the TimeSpan it reports.
            var obj = RemotingHelper.GetRemoteObject<IRemoteDiagnostics>(ServiceNames.Meltavex.ToString(), _source.IPAddress, (int)_source.Port);
            return RemoteServices.TestConnection(obj,
                buffer, timeOut);
        }

        #endregion

        #region Critical Finding Properties

        /// <summary>
        /// Critical-finding writes go to _dscData and reads to _dscReadData. Each method here
        /// passes its arguments through unchanged and lets remote exceptions propagate.
        /// </summary>
        public override void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID)
        {
            _dscData.InsertOrUpdateDatasetsCriticalFindings(finding, instanceUID);
        }

        public override void DeleteDatasetCriticalFinding(string instanceUID, string finding)
        {
            _dscData.DeleteDatasetCriticalFinding(instanceUID, finding);
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID)
        {
            return _dscReadData.ReadDatasetCriticalFindings(instanceUID);
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding)
        {
            return _dscReadData.ReadDatasetsCriticalFindingsByFinding(finding);
        }

        public override void DeleteDatasetCriticalFindings(string instanceUID)
        {
            _dscData.DeleteDatasetCriticalFindings(instanceUID);
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string studyUID)
        {
            return _dscReadData.ReadDatasetsCriticalFindingsByStudyUID(studyUID);
        }
        /// <summary>
        /// Unlike the method above, this returns study-level detail records
        /// (DatasetsCriticalFindingsStudyInfo) for the given study UID.
        /// </summary>
        public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID)
        {
            return _dscReadData.ReadDatasetsCriticalFindingsDetailsByStudyUID(studyUID);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Get whether there are image uploads waiting.
        /// </summary>
        public static bool UploadsPending
        {
            // Always reports that no uploads are pending, whatever files sit in UploadDirectory,
            // so callers can't use it to wait for the background uploaders.
            get
            {
                return false;
            }
        }

        #endregion

        #region Patient Studies

        /// <remarks/>
        public override List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
        {
            // Patient-study reads are forwarded without local filtering or caching.
            return _patientStudyData.ReadPatientStudiesForPatient(patientID);
        }

        /// <remarks/>
        public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID)
        {
            // The partial-query wrapper is passed straight to the server, and its partial result
            // set is returned as is.
            return _patientStudyData.ReadExtendedPatientStudiesForPatient(patientID);
        }

        /// <remarks/>
        public override List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria)
        {
            // A RemotingException from the server falls back to the base class lookup. That lookup
            // receives only primaryStudy, so relatedStudyCriteria has no effect on the fallback
            // result. Other exception types still propagate.
            try
            {
                return _patientStudyData.ReadOlderRelatedPatientStudies(primaryStudy, relatedStudyCriteria);
            }
            catch (RemotingException)
            {
                return base.GetOlderRelatedStudies(primaryStudy);
            }
        }

        /// <remarks/>
        public override List<PatientStudyInfo> ReadStudiesByUID(string studyUID)
        {
            return _patientStudyData.ReadStudiesByUID(studyUID);
        }

        /// <summary>
        /// Advertises every filter and field as supported; FindStudies hands the whole filter to
        /// the server and does not evaluate it here.
        /// </summary>
        public override PatientDataFilters SupportedFilters
        {
            get { return PatientDataFilters.All; }
        }

        public override StudyFields SupportedFields
        {
            get { return StudyFields.All; }
        }

        /// <remarks/>
        public override List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
        {
            // The server does the filtering. The count is written to the trace listeners, and the
            // list is returned unchanged.
            var result = _patientStudyData.FindStudies(filter);

            System.Diagnostics.Trace.WriteLine(string.Format("FindStudies returns {0} studies", result.Count));

            return result;
        }
        #endregion

        #region Studies

        /// <remarks/>
        public override List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
        {
            // Study reads use _studyData and study changes use _changeStudyData; these methods add
            // no handling of their own.
            return _studyData.ReadDicomDetailsForStudies(studyUIDs);
        }

        /// <remarks/>
        public override List<PatientStudyInfo> ReadWorklist()
        {
            return _worklistData.ReadWorklist();
        }

        /// <remarks/>
        public override void AssignWorklistStudy(WorklistStudy study)
        {
            // Only a RemotingException is caught. It is logged at Critical severity on the
            // source's log and rethrown as an ApplicationException wrapping the original, so
            // callers see one exception type for transport failures. Other exceptions pass through
            // unlogged.
            try
            {
                _changeWorklistData.AssignWorklistStudy(study);
            }
            catch (RemotingException ex)
            {
                this._source.Logging.Error("Unable to assign studies", ErrorSeverity.Critical, ex);
                throw new ApplicationException("Unable to assign studies", ex);
            }
        }

        /// <remarks/>
        public override void UnAssignWorklistStudy(WorklistStudy study)
        {
            // Uses the same logging and wrapping as AssignWorklistStudy, with its own message.
            try
            {
                _changeWorklistData.UnAssignWorklistStudy(study);
            }
            catch (RemotingException ex)
            {
                this._source.Logging.Error("Unable to unassign studies", ErrorSeverity.Critical, ex);
                throw new ApplicationException("Unable to unassign studies", ex);
            }
        }

        /// <remarks/>
        public override void ClearAssignedWorklist(int userID)
        {
            // Clears the assignments for the given user id on the server. Transport failures are
            // handled as in the assign methods.
            try
            {
                _changeWorklistData.ClearAssignedWorklist(userID);
            }
            catch (RemotingException ex)
            {
                this._source.Logging.Error("Unable to clear assigned studies", ErrorSeverity.Critical, ex);
                throw new ApplicationException("Unable to clear assigned studies", ex);
            }
        }

        /// <remarks/>
        public override StudyInfo ReadStudy(string studyUID)
        {
            return _studyData.ReadStudy(studyUID);
        }

        /// <remarks/>
        public override void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile)
        {
            // Maps the two flags onto the remote key-images/teaching-file update; both values are
            // always sent together in one call.
            _changeStudyData.UpdateStudyKeyImagesTeachingFile(studyUID, hasKeyImages, isTeachingFile);
        }

        /// <remarks/>
        public override void UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo)
        {
            _changeStudyData.UpdateStudyFlags(studyUID, studyFlagsInfo);
        }

        /// <remarks/>
        public override void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy)
        {
            // Passes the current study UID together with the replacement patient identifier and
            // study to the server in one call.
            _changeStudyData.UpdateStudyFiles(currentStudyUID, newPatientID, newStudy);
        }

        /// <remarks/>
        public override StudyStatus ReadStudyStatus(string studyUID)
        {
            return _studyData.ReadStudyStatus(studyUID);
        }

        /// <remarks/>
        public override void UpdateStudyStatus(string studyUID, StudyStatusTransition transition)
        {
            _changeStudyData.UpdateStudyStatus(studyUID, transition);
        }

        /// <remarks/>
        public override void UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status)
        {
            _changeStudyData.UpdateStudyProcedureStatus(studyUID, accession, patientID, status);
        }
        /// <summary>
        /// Comments are read and written as a single string per study UID.
        /// </summary>
        public override string ReadStudyComments(string studyUID)
        {
            return _studyData.ReadStudyComments(studyUID);
        }

        public override void UpdateStudyComments(string studyUID, string comments)
        {
            _changeStudyData.UpdateStudyComments(studyUID, comments);
        }

        /// <remarks/>
        public override void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority)
        {
            _changeStudyData.UpdateStudyPriority(studyUID, accession, patientID, priority);
        }

        /// <remarks/>
        public override List<string> ReadDistinctStudyInstitutions()
        {
            return _studyData.ReadDistinctStudyInstitutions();
        }

        /// <remarks/>
        public override List<string> ReadDistinctPatientGroups()
        {
            // Patient group lists come from the patients reader, not the study reader. The ForUser
            // variant takes no user argument, so this code does not choose the user.
            return _readPatientsData.ReadDistinctPatientGroups();
        }

        /// <remarks/>
        public override List<string> ReadDistinctPatientGroupsForUser()
        {
            return _readPatientsData.ReadDistinctPatientGroupsForUser();
        }

        /// <remarks/>
        public override void InsertStudyPassword(string studyUID, string password, DateTime expiration)
        {
            // The password and expiration are sent as given; no hashing or checking happens in
            // this method.
            _changeStudyData.InsertStudyPassword(studyUID, password, expiration);
        }
        #endregion

        #region Image Sets

        /// <remarks/>
        public override SeriesStudyInfo ReadSeries(string seriesUID)
        {
            // Series reads go to _imageSetData and series changes go to _changeImageSetData.
            return _imageSetData.ReadSeries(seriesUID);
        }

        /// <remarks/>
        public override List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
        {
            return _imageSetData.ReadSeriesForStudy(studyUID);
        }

        /// <remarks/>
        public override void DeleteSeries(string seriesUID)
        {
            _changeImageSetData.DeleteSeries(seriesUID);
        }

        /// <remarks/>
        public override void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings)
        {
            _changeImageSetData.UpdateSeriesHasCriticalFindings(seriesUID, hasCriticalFindings);
        }
        #endregion

        #region Datasets

        /// <remarks/>
        public override DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber)
        {
            // Looks up one dataset of a series by instance number. ReadDatasets below returns all
            // of them and is what RetrieveDicomFiles iterates.
            return _imageData.ReadDataset(seriesUID, instanceNumber);
        }

        /// <remarks/>
        public override List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
        {
            return _imageData.ReadDatasets(seriesUID);
        }

        /// <remarks/>
        public override void UpdateDatasetInstanceUID(long dataset, string instanceUID)
        {
            _changeImageData.UpdateDatasetInstanceUID(dataset, instanceUID);
        }
        #endregion

        /// <remarks/>
        public override string[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality)
        {
            // Collects one local path per dataset: series in the order the server returns them,
            // then the datasets within each series.
            var result = new List<string>();

            // Each series is expanded with its own ReadDatasets call. A study with 2 series of 3
            // and 4 images costs 1 + 2 remote reads plus 7 RetrieveDicomFile calls and yields 7
            // paths. A study with no series returns an empty array.
            var seriesInfo = _imageSetData.ReadSeriesForStudy(studyUID);

            foreach (var series in seriesInfo)
            {
                var datasets = _imageData.ReadDatasets(series.SeriesUID);

                foreach (var dataset in datasets)
                {
                    // The identifier takes each series' own modality, so series of different
                    // modalities in one study get their own cache file names.
                    var id = new DicomDatasetIdentifier
                    {
                        PatientGroup = patientGroup,
                        PatientID = patientID,
                        StudyUID = studyUID,
                        SeriesModality = series.Modality,
                        SeriesUID = series.SeriesUID,
                        ImageNum = dataset.InstanceNumber,
                        InstanceUID = dataset.InstanceUID
                    };

                    // dataset.Version is the server's file version. RetrieveDicomFile compares it
                    // with the cached copy's version, so an image whose cached copy is current is
                    // not downloaded again.
                    var file = RetrieveDicomFile(id, dataset.Version);
                    result.Add(file);
                }
            }

            return result.ToArray();
        }

        /// <remarks/>
        public override string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion)
        {
            // Times the whole retrieval, cache check included, for the verbose log line at the
            // end.
            var time = new Stopwatch();
            time.Start();

            // Despite its name, folder holds the full file path. It is the cache folder for group,
            // patient and study, combined with a file name built from modality, series UID and
            // image number. The same path is checked and returned.
            var folder = Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID), DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            if(File.Exists(folder))
            {
                // The cached file is opened inside a using block, so its handle is released before
                // returning or before the download path runs.
                using (var cachedFile = new DicomFile(folder, RequiredTags.Dataset, true, true))
                {
                    // If the cached file has no file version tag, the value stays 0. Such a file
                    // is reused only when serverVersion is also 0.
                    int cacheVersion = 0;
                    cachedFile.GetInteger(DicomDataset.Tag.NR_FILE_VERSION, ref cacheVersion);
                    // A cached copy is used when its version is at least the server's. For
                    // example, cache 3 with server 2 is reused, while cache 2 with server 3 is
                    // fetched again.
                    if (cacheVersion >= serverVersion)
                    {
                        return folder;
                    }
                }
            }

            _source.Logging.Verbose("Retrieving image from server.", folder);

            // index is the byte offset of the next chunk; it grows by the length of each chunk
            // received.
            byte[] b = null;
            int index = 0;
            // The chunk size limit is read from NovaPacsSettings on every call.
            int maxChunkSize = NovaPacsSettings.MaximumTransmissionSize;

            using (var tempStream = new MemoryStream(100000))
            {
                // Chunks are requested until one comes back shorter than maxChunkSize. With a
                // 65536-byte limit and a 150000-byte dataset, the calls at offsets 0, 65536 and
                // 131072 return 65536, 65536 and 18928 bytes, and the loop stops after the third.
                // A dataset that is an exact multiple of the limit needs one more call returning
                // fewer bytes, such as zero, to end the loop.
                do
                {
                    // When the source asks for compression, the source's retrieval ratio is sent
                    // with every chunk request of this retrieval.
                    if (_source.RequestCompressionRatio)
                    {
                        b = _dataSetProvider.GetCompressedDataset(datasetId, index, maxChunkSize, _source.RetrievalCompressionRatio);
                    }
                    else
                    {
                        b = _dataSetProvider.GetDataset(datasetId, index, maxChunkSize);
                    }
                    tempStream.Write(b, 0, b.Length);
                    index += b.Length;
                } while (b.Length == maxChunkSize);

                // The stream is rewound so DicomFile parses from the first byte, not from the end
                // that was just written.
                tempStream.Position = 0;

                using (var file = new DicomFile(tempStream, RequiredTags.Dataset, true))
                {
                    // Hands the parsed file to the base class's CacheImage, together with the
                    // identifier parts that name its cache location.
                    CacheImage(file, datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID, datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum, true);
                }
            }

            time.Stop();
            _source.Logging.Verbose(string.Format("Image retrieved from server and saved locally (elapsed time: {0}).", time.Elapsed.ToString()), folder);

            // Returns the path computed before the download, whether the file came from the cache
            // or the server.
            return folder;
        }

        /// <remarks/>
        public override Byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out Boolean cached)
        {
            // The path parts are built the same way as in RetrieveDicomFile, so a file cached
            // there is found here.
            string imageFilePath = DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID);
            string imageFile = Path.Combine(imageFilePath, DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            // First attempt to get the image from a local cache
            var rawFile = ReadFromLocalCache(imageFilePath, imageFile);
            // cached tells the caller whether the bytes came from disk (true) or from the server
            // (false).
            cached = rawFile != null;

            if (cached)
            {
                _source.Logging.Verbose("Reading image from local cache folder.", imageFile);
                return rawFile;
            }

            // Timing starts only after a cache miss, so the logged time covers the server read
            // alone.
            var time = new Stopwatch();
            time.Start();

            _source.Logging.Verbose(string.Format("Reading image from server ({0}).", _source.SourceName), imageFile);

            byte[] b = null;
            int maxChunkSize = NovaPacsSettings.MaximumTransmissionSize;
            int index = 0;

            // Uses the same chunked download as RetrieveDicomFile, but the bytes are only copied
            // into a new array and returned. Nothing is written to the cache, so a later call for
            // the same image goes to the server again.
            using (var tempStream = new MemoryStream(100000))
            {
                do
                {
                    if (_source.RequestCompressionRatio)
                    {
                        b = _dataSetProvider.GetCompressedDataset(datasetId, index, maxChunkSize, _source.RetrievalCompressionRatio);
                    }
                    else
                    {
                        b = _dataSetProvider.GetDataset(datasetId, index, maxChunkSize);
                    }
                    tempStream.Write(b, 0, b.Length);
                    index += b.Length;
                } while (b.Length == maxChunkSize);

                // The array is sized from the stream length after the last chunk, and the stream
                // is rewound before copying so every written byte is read.
                rawFile = new Byte[tempStream.Length];
                tempStream.Position = 0;
                tempStream.Read(rawFile, 0, rawFile.Length);
            }

            time.Stop();
            _source.Logging.Verbose(string.Format("Image read from server (elapsed time: {0}).", time.Elapsed.ToString())
                , imageFile);

            return rawFile;
        }

        public override byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk)
        {
            // Stays null unless the cache or the server supplies data, and is returned as null
            // after any exception.
            byte[] imageChunk = null;

            try
            {
                string imageFilePath = DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID);
                string imageFile = Path.Combine(imageFilePath, DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

                // First attempt to get the image chunk from a local cache
                imageChunk = ReadFromLocalCache(imageFilePath, imageFile);

                // A cached file, when present, is returned whole; frame and chunk only take part
                // when the request goes to the server.
                if (imageChunk == null)
                {
                    imageChunk = _dataSetProvider.GetImageChunk(datasetId, frame, chunk);
                }
            }
            catch (Exception e)
            {
                // Every exception is caught here, reported, and logged with the id, frame and
                // chunk as context. It is not rethrown, so callers get a null result instead.
                e.CreateMeltavexExceptionReport(datasetId);

                var dataset = new Logging.Context();
                // datasetId can be null here: building the cache path dereferences it, so a null
                // id ends up in this handler.
                if (datasetId != null)
                    dataset.Add("datasetId", datasetId.ToString());
                dataset.Add("frame", frame.ToString());
                dataset.Add("chunk", chunk.ToString());
                Logging.LogExceptionReport("NovaPacsPatientData.GetImageChunk", e, "Error reading image chunk from NovaPacsPatientData.GetImageChunk. ", dataset);
            }
            return imageChunk;
        }

        private byte[] ReadFromLocalCache(string imageFilePath, string imageFile)
        {
            byte[] cachedFile = null;
            // Returns null when the file does not exist; otherwise the whole file is read into one
            // array.
            if (File.Exists(imageFile))
            {
                // With FileShare.None the open fails while another handle has the file open, and
                // that IOException propagates to the caller.
                using (var fs = new FileStream(imageFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    cachedFile = new Byte[fs.Length];
                    fs.Read(cachedFile, 0, cachedFile.Length);
                }
            }
            return cachedFile;
        }

        /// <remarks/>
        public override void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality
            , string seriesUID, int imageNumber, Libraries.Dicom.DicomFile file)
        {
            try
            {
                // Edited images go to the flat UploadDirectory, not the per-patient cache folders,
                // and are named only by modality, series UID and image number. A second save of
                // the same image overwrites the first file.
                string imageFilePath = UploadDirectory;
                Directory.CreateDirectory(imageFilePath);
                string imageFile = Path.Combine(imageFilePath, DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber));

                file.SaveAs(imageFile);

                // Drop a job file, describing where the file should upload, into the folder.
                string jobFile = Path.ChangeExtension(imageFile, ImageUploadJob.JobFileExtension);
                // The job file shares the image's name with the job extension and is written only
                // when absent. Saving the same image again keeps the existing job and replaces
                // just the image data.
                if (!File.Exists(jobFile))
                {
                    using (var jobStream = new FileStream(jobFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var serializer = new XmlSerializer(typeof(ImageUploadJob));
                        // The job records the image path plus this source's address and port. The
                        // DirScan instances started in the static constructor watch
                        // UploadDirectory by file extension.
                        serializer.Serialize(jobStream, new ImageUploadJob(imageFile, new DatasetArchive(_source.IPAddress, _source.Port)));
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while saving, including directory creation and serialization, is
                // rethrown as an ApplicationException. Its message names this source's address and
                // port, and the cause is kept as the inner exception.
                throw new ApplicationException(
                    string.Format(Strings.NovaPacsPatientData0004, _source.IPAddress, _source.Port)
                    , e);
            }

            // The audit entry is written only after the save succeeded. It records group, patient,
            // modality and image number, but not the study or series UID.
            _source.Logging.Audit("Image modified", null, _source.UserName, new ImageContext()
            {
                PatientGroup = patientGroup,
                PatientID = patientID,
                Modality = modality,
                ImageNumber = imageNumber
            });
        }

        /// <remarks/>
        public override void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality
            , string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file)
        {
            // Follows the same steps as SaveImageFile for a Meltavex.Common.DicomData file, except
            // that the directory is created after the path is built and the audit text differs.
            try
            {
                // Save to the upload directory because it's already outside of the file structure.
                string imageFilePath = UploadDirectory;
                string imageFile = Path.Combine(imageFilePath, DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber));

                Directory.CreateDirectory(imageFilePath);
                file.SaveAs(imageFile);

                // Drop a job file, describing where the file should upload, into the folder.
                string jobFile = Path.ChangeExtension(imageFile, ImageUploadJob.JobFileExtension);
                if (!File.Exists(jobFile))
                {
                    using (var jobStream = new FileStream(jobFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var serializer = new XmlSerializer(typeof(ImageUploadJob));
                        serializer.Serialize(jobStream, new ImageUploadJob(imageFile, new DatasetArchive(_source.IPAddress, _source.Port)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(
                    string.Format(Strings.NovaPacsPatientData0004, _source.IPAddress, _source.Port)
                    , e);
            }

            _source.Logging.Audit("Dataset modified", null, _source.UserName, new ImageContext()
            {
                PatientGroup = patientGroup,
                PatientID = patientID,
                Modality = modality,
                ImageNumber = imageNumber
            });
        }

        /// <remarks/>
        public override void SaveReport(PatientStudyInfo patientStudyInfo, Byte[] report, ReportType reportType)
        {
            // Permission to edit study reports is checked before anything is encapsulated or
            // written.
            this._source.UserPermissions.Authorize(NovaPacsPermission.EditStudyReports);

            var reportEncapsulator = new ReportEncapsulator();
            // The encapsulated string is what the private SaveReport writes as XML into the
            // reports folder, where the report uploader started by the static constructor matches
            // *.xml files.
            string reportString = reportEncapsulator.EncapsulateReport(_source, patientStudyInfo, report, reportType);

            SaveReport(patientStudyInfo, reportString);
        }

        /// <summary>
        /// Works like the byte overload for text reports, using the string overload of
        /// EncapsulateReport.
        /// </summary>
        public override void SaveReport(PatientStudyInfo patientStudyInfo, String report, ReportType reportType)
        {
            this._source.UserPermissions.Authorize(NovaPacsPermission.EditStudyReports);

            var reportEncapsulator = new ReportEncapsulator();
            string reportString = reportEncapsulator.EncapsulateReport(_source, patientStudyInfo, report, reportType);

            SaveReport(patientStudyInfo, reportString);
        }

        /// <summary>
        /// View settings, utilization, peer reviews and preliminary reports are plain pass-through
        /// calls to their remote interfaces.
        /// </summary>
        public override void UpdateViewSettings(ViewSetting setting)
        {
            _changeViewSettingsData.UpdateViewSettings(setting);
        }

        public override List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter)
        {
            return _readViewSettingsData.ReadViewSettingsForSeries(filter);
        }

        public override void InsertUtilization(Utilization utilization)
        {
            _changeUtilizationData.InsertUtilization(utilization);
        }

        public override List<PeerReviewInfo> ReadPeerReviews(string studyUID)
        {
            return _peerReviewData.ReadPeerReviews(studyUID);
        }

        public override void InsertPeerReview(PeerReview review)
        {
            _changePeerReviewData.InsertPeerReview(review);
        }

        public override PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID)
        {
            return _readPreliminaryReportData.FindPreliminaryReports(studyUID, patientGroup, patientID);
        }

        public override void InsertPreliminaryReport(PreliminaryReportInfo prelimInfo)
        {
            _changePreliminaryReportData.InsertPreliminaryReport(prelimInfo);
        }

        public override string GetCustomPreliminaryResults()
        {
            // This value is read through the change interface for preliminary reports, not the
            // read interface.
            return _changePreliminaryReportData.GetCustomPreliminaryResults();
        }

        /// <summary>
        /// Filter override operations all use _userFilterOverrides and return what it returns, with
        /// no caching.
        /// </summary>
        public override void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            _userFilterOverrides.AssignFilterOverrideToMedicalGroups(filterOverrideId, medicalGroupIds);
        }

        public override void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            _userFilterOverrides.RemoveFilterOverrideFromMedicalGroups(filterOverrideId, medicalGroupIds);
        }

        public override SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId)
        {
            return _userFilterOverrides.GetFilterOverridesForMedicalGroup(medicalGroupId);
        }

        public override System.Drawing.Image GetDatasetThumbnail(string sopInstanceUID, System.Drawing.Size size = default(System.Drawing.Size))
        {
            // A new graphic provider is fetched from the same address and port on every thumbnail
            // request; it is not kept in a field.
            var graphicProvider = RemoteServices.GetGraphicProvider(_source.IPAddress, (int)_source.Port);
            // The server renders the graphic from the options below, and an empty or missing
            // result becomes a null Image.
            return ThumbnailFromBytes(graphicProvider.CreateDicomFileGraphic(sopInstanceUID, ThumbnailOptions(size)));
        }

        public override System.Drawing.Image GetSeriesThumbnail(string seriesInstanceUID, System.Drawing.Size size = default(System.Drawing.Size))
        {
            var graphicProvider = RemoteServices.GetGraphicProvider(_source.IPAddress, (int)_source.Port);
            return ThumbnailFromBytes(graphicProvider.CreateSeriesGraphic(seriesInstanceUID, ThumbnailOptions(size)));
        }

        /// <summary>
        /// PNG thumbnail options; an empty size leaves the size to the server.
        /// </summary>
        private static DatasetGraphicOptions ThumbnailOptions(System.Drawing.Size size)
        {
            // Width and Height are copied as given, so default(Size) sends 0 and 0.
            return new DatasetGraphicOptions { Format = DatasetGraphicFormat.Png, Width = size.Width, Height = size.Height };
        }

        private static System.Drawing.Image ThumbnailFromBytes(byte[] graphic)
        {
            // Null or zero-length graphic data yields null instead of an attempt to build a Bitmap
            // from nothing.
            if (graphic == null || graphic.Length == 0)
                return null;
            using (var stream = new MemoryStream(graphic))
            {
                return new System.Drawing.Bitmap(stream);
            }
        }

        public override SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId)
        {
            return _userFilterOverrides.GetFilterOverridesForUser(userId);
        }

        public override SearchFilterOverrideInfo[] GetAllFilterOverrides()
        {
            return _userFilterOverrides.GetAllFilterOverrides();
        }

        public override void InsertOrUpdateSearchFilterOverride(SearchFilterOverrideInfo filterOverrideInfo)
        {
            _userFilterOverrides.InsertOrUpdateSearchFilterOverride(filterOverrideInfo);
        }

        public override void RemoveSearchFilterOverride(int filterOverrideId)
        {
            _userFilterOverrides.RemoveSearchFilterOverride(filterOverrideId);
        }

        public override ReportData GetReport(ReportIdentifier reportIdentifier)
        {
            // Reports are fetched from the dataset provider, not from the patient-data service.
            return _dataSetProvider.GetReport(reportIdentifier);
        }

        #region Static Members

        /// <summary>
        /// These static uploaders are shared by every instance and are created once, in the static
        /// constructor.
        /// </summary>
        static DirScan _imageUploader;
        static DirScan _newImageUploader;
        /// <summary>
        /// Stays null when ReportsFolder is empty or null at type initialization.
        /// </summary>
        static DirScan _reportUploader;

        private static readonly Meltavex.Common.Configuration.ApplicationSettings settings = new Meltavex.Common.Configuration.ApplicationSettings();
        /// <summary>
        /// This public, writable static field is initialized before the static constructor body
        /// runs, so the uploaders below scan this path: LocalUserFolder, then the application name,
        /// then Upload. Assigning it later doesn't change the path the running scanners were given,
        /// but it does change where SaveImageFile and SaveDicomFile write.
        /// </summary>
        public static string UploadDirectory = Path.Combine(Path.Combine(Meltavex.Common.Configuration.Settings.LocalUserFolder, Meltavex.Common.Configuration.ApplicationSettings.ApplicationName), "Upload");

        /// <summary>
        /// Static constructor
        /// </summary>
        static NovaPacsPatientData()
        {
            // Start the background uploading jobs.
            _imageUploader = new DirScan(UploadDirectory, String.Format("*.{0}", ImageUploader.ExpectedFileExtension), new ImageUploader(), true);
            // All three scanners share the same two static handlers, so their log entries can only
            // be told apart by message content.
            _imageUploader.ErrorOccurred += _imageUploader_ErrorOccurred;
            _imageUploader.StatusUpdate += _imageUploader_StatusUpdate;
            _imageUploader.Start();

            // A second scanner watches the same folder for a different extension, with a different
            // uploader type.
            _newImageUploader = new DirScan(UploadDirectory, String.Format("*.{0}", MileNexImageUploader.ExpectedFileExtension), new MileNexImageUploader(), true);
            _newImageUploader.ErrorOccurred += _imageUploader_ErrorOccurred;
            _newImageUploader.StatusUpdate += _imageUploader_StatusUpdate;
            _newImageUploader.Start();

            // ReportsFolder is read once here. When it is empty or null, no report uploader is
            // started.
            var folder = ClientSettings.ReportsFolder;
            if (!string.IsNullOrEmpty(folder))
            {
                // Report files are matched by the xml extension, which is the extension the
                // private SaveReport writes.
                _reportUploader = new DirScan(folder, String.Format("*.{0}", "xml"), new ReportUploader(), true);
                _reportUploader.ErrorOccurred += _imageUploader_ErrorOccurred;
                _reportUploader.StatusUpdate += _imageUploader_StatusUpdate;
                _reportUploader.Start();
            }
        }

        static void _imageUploader_StatusUpdate(object sender, DirScan.StatusUpdateArgs e)
        {
            // These handlers are static, so status messages go to the default log at verbose
            // level, not to any source's log.
            Logging.Default.Verbose(e.Message);
        }

        static void _imageUploader_ErrorOccurred(object sender, DirScan.ErrorArgs e)
        {
            // Errors are logged to the default log together with the exception the scanner
            // supplied.
            Logging.Default.Error(e.Message, e.Exception);
        }

        #endregion

        #region Save Dicom

        /// <summary>
        /// Writes the encapsulated report where the background report uploader scans for *.xml
        /// files.
        /// </summary>
        private void SaveReport(PatientStudyInfo d, string v)
        {
            var folder = ClientSettings.ReportsFolder;

            // The file name joins the patient ID with DateTime.Now.ToFileTime(), the current time
            // in 100-nanosecond ticks. Two saves for one patient get different names unless they
            // fall within the same tick.
            var target = Path.Combine(folder, string.Format("{0}_{1}.xml", d.PatientID, DateTime.Now.ToFileTime()));

            // ReportsFolder must be set: a null value makes Path.Combine above throw, and an empty
            // one makes Directory.CreateDirectory throw.
            Directory.CreateDirectory(folder);

            // WriteAllText creates the file or overwrites an existing one with the same name.
            File.WriteAllText(target, v);
        }

        #endregion
    }
}
