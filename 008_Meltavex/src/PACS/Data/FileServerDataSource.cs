/*
 * Serves patient, study, series and dataset queries for a remote image server by forwarding them
 * to remoting proxies, and fetches DICOM images from that server in fixed-size chunks when they
 * are not already in the local cache folder. The constructor validates the DataSource and opens
 * three remote objects on the same address and port: one patient-data service used under four read
 * interfaces, one dataset provider for image bytes and reports, and one diagnostics service for
 * connection tests. Image lookups first build a cache path from the dataset identifier and go to
 * the network only when no file exists there. Most write, worklist, critical-finding,
 * report-saving and settings operations throw NotSupportedException instead of reaching the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Meltavex.PACS.Data;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services;
using System.IO;
using System.Diagnostics;
using Meltavex.Libraries.Configuration;
using System.Runtime.CompilerServices;
using Meltavex.Libraries;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using DataTransfer = Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// A ClientPatientData implementation whose reads are served by the remote proxies created in
    /// the constructor; many writes are rejected rather than forwarded.
    /// </summary>
    class FileServerDataSource : ClientPatientData
    {
        #region Fields
        /// <summary>
        /// The connection settings given to the constructor; later supplies the logger, the source
        /// name and the compression options used while downloading images.
        /// </summary>
        private DataSource _source;

        /// <summary>
        /// This field and the next three refer to the same remote IPatientData object, kept under
        /// separate interface types so each read method uses only the part it needs.
        /// </summary>
        private IReadPatientStudies _patientStudies;
        private IReadStudies _studies;
        private IReadSeries _series;
        private IReadDatasets _datasets;
        /// <summary>
        /// Remote provider for raw or compressed image bytes, single image chunks and reports.
        /// </summary>
        private IDatasetProvider _datasetProvider;
        /// <summary>
        /// Remote diagnostics endpoint, used only by TestConnection.
        /// </summary>
        private IDiagnostics m_diagnosticsService;
        #endregion

        /// <summary>
        /// Fails fast before any remoting call: the source type must match the one checked below
        /// and an address must be present, otherwise no proxy is created.
        /// </summary>
        public FileServerDataSource( DataSource source )
        {
            // Any other SourceType is rejected with NotSupportedException; the message names the
            // one type this class accepts.
            if( source.Type != DataSource.SourceType.NovaPacsLite )
            {
                throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                    DataSource.SourceType.NovaPacsLite.ToString() ) );
            }
            // An address that is null, empty or only whitespace raises ArgumentException naming
            // the "source" parameter.
            if( string.IsNullOrWhiteSpace( source.IPAddress ) )
            {
                throw new ArgumentException( Strings.DicomPatientData0002, "source" );
            }
            _source = source;

            // All three proxies are built from the same IPAddress and Port; only the service name
            // differs, so one address setting selects every endpoint.
            var service = RemotingHelper.GetRemoteObject<IPatientData>( PacsServiceNames.PatientDataService.ToString(),
                                                                         _source.IPAddress,
                                                                         _source.Port );
            // One proxy serves the four read roles, so patient, study, series and dataset queries
            // all reach the same service object.
            _patientStudies = service;
            _studies = service;
            _series = service;
            _datasets = service;

            // Image downloads and report reads go through this separate provider instead of the
            // patient-data service.
            _datasetProvider = RemotingHelper.GetRemoteObject<IDatasetProvider>(
                PacsServiceNames.DatasetProviderService.ToString(),
                _source.IPAddress,
                _source.Port );

            // The diagnostics proxy is looked up under a different group of service names from the
            // two above, but still at the same address and port.
            m_diagnosticsService = Meltavex.Common.Remoting.RemotingHelper.GetRemoteObject<Meltavex.Instrumentation.IDiagnostics>(ServiceNames.Diagnostics.ToString(), _source.IPAddress, _source.Port);
        }
        #region ClientPatientData Members



        public override void Dispose()
        {
        }

        /// <summary>
        /// Checks reachability by making one remote Test call; any exception from that call reaches
        /// the caller unchanged.
        /// </summary>
        public override TimeSpan TestConnection( byte[] buffer, TimeSpan timeOut )
        {
            // The call is not timed.
            m_diagnosticsService.Test();
            // The reported round-trip time is always this fixed one second, whatever the call
            // actually took.
            return TimeSpan.FromSeconds( 1 );
        }

        public override List<PatientStudyInfo> ReadPatientStudiesForPatient( PatientIdentifier patientID )
        {
            return _patientStudies.ReadPatientStudiesForPatient( patientID );
        }

        public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient( PartialQueryParams<PatientIdentifier> patientID )
        {
            return _patientStudies.ReadExtendedPatientStudiesForPatient( patientID );
        }

        public override List<PatientStudyInfo> ReadOlderRelatedPatientStudies( RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria )
        {
            // Only the primary study is handed to the shared GetOlderRelatedStudies helper.
            return GetOlderRelatedStudies( primaryStudy );
        }

        public override List<PatientStudyInfo> ReadStudiesByUID( string studyUID )
        {
            return _patientStudies.ReadStudiesByUID( studyUID );
        }

        public override PatientDataFilters SupportedFilters
        {
            // Flag arithmetic: starting from All and clearing the CreationDate and DuplicateData
            // bits leaves every other filter marked as supported.
            get { return PatientDataFilters.All & ~PatientDataFilters.CreationDate & ~PatientDataFilters.DuplicateData; }
        }

        public override StudyFields SupportedFields
        {
            // Same pattern as SupportedFilters: every study field except DuplicateState and
            // CreationDate is reported as available.
            get { return StudyFields.All & ~StudyFields.DuplicateState & ~StudyFields.CreationDate; }
        }

        public override List<PatientStudyInfo> FindStudies( PatientStudiesFilter filter )
        {
            // The filter is passed on to the remote service unchanged; the result list is written
            // to the trace output before being returned.
            var studies = _patientStudies.FindStudies( filter );

            System.Diagnostics.Trace.WriteLine( "***** ReadFilteredStudyList returns: " + studies.ToString() );
            return studies;

        }

        public override List<StudyDicomDetails> ReadDicomDetailsForStudies( IEnumerable<string> studyUIDs )
        {
            // From here on, each unsupported operation fails immediately with
            // NotSupportedException and makes no remote call, so callers must check the source
            // type or catch the exception.
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void InsertOrUpdateDatasetsCriticalFindings( DatasetsCriticalFinding finding, string instanceUID )
        {
            // The critical-finding operations use fixed English messages, while the other
            // unsupported members build theirs from a resource string.
            throw new NotSupportedException( "Storing Critical Findings to Datasets is not supported." );
        }

        public override void DeleteDatasetCriticalFinding( string instanceUID, string finding )
        {
            throw new NotSupportedException( "Deleting Critical Findings is not supported." );
        }
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings( string instanceUIDt )
        {
            throw new NotSupportedException( "Selecting Critical Findings is not supported." );
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding( string finding )
        {
            throw new NotSupportedException( "Selecting Critical Findings is not supported." );
        }

        public override void DeleteDatasetCriticalFindings( string instanceUID )
        {
            throw new NotSupportedException( "Deleting Critical Findings is not supported." );

        }

        public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID( string studyUID )
        {
            throw new NotSupportedException( "Retrieving Critical Findings is not supported." );
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID( string StudyUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override List<PatientStudyInfo> ReadWorklist()
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void ClearAssignedWorklist( int userID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UnAssignWorklistStudy( WorklistStudy study )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void AssignWorklistStudy( WorklistStudy study )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override StudyInfo ReadStudy( string studyUID )
        {
            return _studies.ReadStudy( studyUID );
        }

        public override void UpdateStudy( string studyUID, bool hasKeyImages, bool isTeachingFile )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyFlags( string studyUID, DataTransfer.StudyFlagsInfo studyFlagsInfo )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyFiles( string currentStudyUID,
                                               PatientIdentifier newPatientID,
                                               Study newStudy )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override StudyStatus ReadStudyStatus( string studyUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyStatus( string studyUID, StudyStatusTransition transition )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyProcedureStatus( string studyUID,
                                                         string accession,
                                                         PatientIdentifier patientID,
                                                         ProcedureStatus status )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override string ReadStudyComments( string studyUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyComments( string studyUID, string comments )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateStudyPriority( string studyUID,
                                                  string accession,
                                                  PatientIdentifier patientID,
                                                  StudyPriority priority )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override List<string> ReadDistinctStudyInstitutions()
        {
            // Each of these three distinct-value queries returns a new empty list rather than
            // throwing, so pick-lists simply show nothing for this source.
            return new List<string>();
        }

        public override List<string> ReadDistinctPatientGroups()
        {
            return new List<string>();
        }

        public override List<string> ReadDistinctPatientGroupsForUser()
        {
            return new List<string>();
        }


        public override void InsertStudyPassword( string studyUID, string password, DateTime expiration )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override SeriesStudyInfo ReadSeries( string seriesUID )
        {
            return _series.ReadSeries( seriesUID );
        }

        public override List<SeriesStudyInfo> ReadSeriesForStudy( string studyUID )
        {
            return _series.ReadSeriesForStudy( studyUID );
        }

        public override void DeleteSeries( string seriesUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateSeriesHasCriticalFindings( string seriesUID, bool hasCriticalFindings )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override Image GetSeriesThumbnail( string seriesInstanceUID, Size size = new Size() )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateDatasetInstanceUID( long dataset, string instanceUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override DatasetsSeriesInfo ReadDataset( string seriesUID, int instanceNumber )
        {
            return _datasets.ReadDataset( seriesUID, instanceNumber );
        }

        public override List<DatasetsSeriesInfo> ReadDatasets( string seriesUID )
        {
            return _datasets.ReadDatasets( seriesUID );
        }

        /// <summary>
        /// Collects a local file path for every dataset in every series of the study, downloading
        /// the ones that are not cached; the paths follow series order and then dataset order.
        /// </summary>
        public override string[] RetrieveDicomFiles( string patientGroup,
                                                     string patientID,
                                                     string studyUID,
                                                     string modality )
        {
            var filenames = new List<string>();
            // Two remote reads per series: the series list once, then the dataset list for each
            // series; an empty study gives an empty array.
            var seriesList = _series.ReadSeriesForStudy( studyUID );
            foreach( var series in seriesList )
            {
                var datasetList = _datasets.ReadDatasets( series.SeriesUID );
                foreach( var dataset in datasetList )
                {
                    // Each file is fetched one after another; the modality is taken from each
                    // series record, so files from a multi-modality study land under their own
                    // modality names.
                    var filename = RetrieveDicomFile( new DicomDatasetIdentifier
                    {
                        PatientGroup = patientGroup,
                        PatientID = patientID,
                        StudyUID = studyUID,
                        SeriesModality = series.Modality,
                        SeriesUID = series.SeriesUID,
                        ImageNum = dataset.InstanceNumber,
                        InstanceUID = dataset.InstanceUID
                    }, dataset.Version );

                    filenames.Add( filename );
                }
            }

            // One path per dataset, with no de-duplication, so two datasets that map to the same
            // cache name produce the same path twice.
            return filenames.ToArray();
        }

        /// <summary>
        /// Returns the cache path for one dataset, downloading and caching the file first if it is
        /// not already on disk.
        /// </summary>
        public override string RetrieveDicomFile( DicomDatasetIdentifier datasetId, byte serverVersion )
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();

            // The cache folder comes from patient group, patient ID and study UID, and the file
            // name from modality, series UID and image number; ReadImageFile and GetImageChunk
            // build the same path, so all three find the same cached file.
            DicomFileSystem dfs = DicomFileSystem.Instance;
            // The path is computed before the existence check so that the cached and freshly
            // downloaded cases return the identical string.
            string imagePath = Path.Combine( dfs.CreateCacheFolderName( datasetId.PatientGroup,
                                                                        datasetId.PatientID,
                                                                        datasetId.StudyUID ),
                                             dfs.CreateFileName( datasetId.SeriesModality,
                                                                 datasetId.SeriesUID,
                                                                 datasetId.ImageNum ) );

            // A cache hit returns at once: no network call, no log entry, and the stopwatch result
            // is discarded.
            if( File.Exists( imagePath ) )
            {
                return imagePath;
            }

            // The configured maximum transmission size sets both the request size and the
            // end-of-data test in the loop below.
            int chunkSize = NovaPacsSettings.MaximumTransmissionSize;
            byte[] bytesRead = null;
            int offset = 0;

            // Only cache misses are logged, and the path is passed along as context.
            _source.Logging.Verbose( "Retrieving image from server.", imagePath );

            // Filesystem image not found, get it from the server
            using( MemoryStream memoryStream = new MemoryStream( 100000 ) )
            {
                // Chunked download: for example, with chunkSize 1000 and a 2500-byte dataset the
                // calls use offsets 0, 1000 and 2000 and receive 1000, 1000 and 500 bytes; the
                // short last chunk ends the loop with offset at 2500.
                do
                {
                    // Each chunk request is compressed or uncompressed according to the source
                    // setting, checked on every pass, with the source's compression ratio.
                    if( _source.RequestCompressionRatio )
                    {
                        bytesRead = _datasetProvider.GetCompressedDataset( datasetId,
                                                                                  offset,
                                                                                  chunkSize,
                                                                                  _source.RetrievalCompressionRatio );
                    }
                    else
                    {
                        bytesRead = _datasetProvider.GetDataset( datasetId,
                                                                        offset,
                                                                        chunkSize );
                    }

                    // Chunks are appended in arrival order; the offset below keeps each request
                    // contiguous with the previous one.
                    memoryStream.Write( bytesRead, 0, bytesRead.Length );

                    // The offset advances by the bytes actually received, not by chunkSize, so a
                    // short chunk moves it only by its own length.
                    offset += bytesRead.Length;
                } while( bytesRead.Length == chunkSize );

                // Rewinding is required because the writes left the position at the end, and
                // DicomFile reads from the current position.
                memoryStream.Position = 0;

                // The file is now in memoryStream, save it to the filesystem.
                using( var file = new DicomFile( memoryStream, Meltavex.Dicom.RequiredTags.None, true ) )
                {
                    // CacheImage is given the same identifier parts used to build imagePath, so
                    // the file it writes is the one that later File.Exists checks find.
                    CacheImage( file, datasetId.PatientGroup,
                                      datasetId.PatientID,
                                      datasetId.StudyUID,
                                      datasetId.SeriesModality,
                                      datasetId.SeriesUID,
                                      datasetId.ImageNum,
                                      true );
                }
            }

            timer.Stop();
            _source.Logging.Verbose( string.Format( "Image retrieved from server and saved locally (elapsed time: {0}).", timer.Elapsed.ToString() ), imagePath );

            // The returned path is the one computed at the start, not a value reported back by
            // CacheImage.
            return imagePath;
        }

        /// <summary>
        /// Returns the bytes of one dataset, from the cache file if it exists or from the server
        /// otherwise; cached tells the caller which source was used.
        /// </summary>
        public override byte[] ReadImageFile( DicomDatasetIdentifier datasetId, out bool cached )
        {
            DicomFileSystem dfs = DicomFileSystem.Instance;
            string sopCacheFolderName = dfs.CreateCacheFolderName( datasetId.PatientGroup,
                                                                datasetId.PatientID,
                                                                datasetId.StudyUID );

            string imagePath = Path.Combine( sopCacheFolderName, dfs.CreateFileName( datasetId.SeriesModality,
                                                                                  datasetId.SeriesUID,
                                                                                  datasetId.ImageNum ) );
            // A null result means no cache file exists; an existing file, even an empty one,
            // counts as cached.
            byte[] imageBytes = FileCacheLocal( sopCacheFolderName, imagePath );
            // cached is always assigned before either return path, as the out parameter requires.
            cached = imageBytes != null;

            if( cached )
            {
                _source.Logging.Verbose( "Reading image from local cache folder.", imagePath );
                return imageBytes;
            }

            Stopwatch timer = new Stopwatch();
            timer.Start();

            _source.Logging.Verbose( string.Format( "Reading image from server ({0}).", _source.SourceName ), imagePath );

            // Image not cached locally, get it from the server
            byte[] bytesRead = null;
            // Same chunked loop as RetrieveDicomFile, but the downloaded bytes are only returned
            // to the caller and nothing is written to the cache folder.
            int chunkSize = NovaPacsSettings.MaximumTransmissionSize;
            int offset = 0;
            using( MemoryStream memoryStream = new MemoryStream( 100000 ) )
            {
                do
                {
                    if( _source.RequestCompressionRatio )
                    {
                        bytesRead = _datasetProvider.GetCompressedDataset(
                            datasetId, offset, chunkSize, _source.RetrievalCompressionRatio );
                    }
                    else
                    {
                        bytesRead = _datasetProvider.GetDataset( datasetId, offset, chunkSize );
                    }

                    memoryStream.Write( bytesRead, 0, bytesRead.Length );

                    offset += bytesRead.Length;
                }
                while( bytesRead.Length == chunkSize );

                // The array is sized to the whole downloaded length, which equals the final
                // offset.
                imageBytes = new byte[memoryStream.Length];

                // The stream must be rewound before Read; otherwise reading starts at the end and
                // copies no bytes.
                memoryStream.Position = 0;
                memoryStream.Read( imageBytes, 0, imageBytes.Length );
            }

            timer.Stop();
            _source.Logging.Verbose( string.Format( "Image read from server (elapsed time: {0}).", timer.Elapsed.ToString() ), imagePath );

            return imageBytes;
        }

        /// <summary>
        /// Returns either the whole cached file or one chunk of one frame fetched from the server.
        /// </summary>
        public override byte[] GetImageChunk( DicomDatasetIdentifier datasetId, int frame, int chunk )
        {
            DicomFileSystem dfs = DicomFileSystem.Instance;
            string sopCacheFolderName = dfs.CreateCacheFolderName( datasetId.PatientGroup,
                                                                datasetId.PatientID,
                                                                datasetId.StudyUID );

            string imagePath = Path.Combine( sopCacheFolderName, dfs.CreateFileName( datasetId.SeriesModality,
                                                                                  datasetId.SeriesUID,
                                                                                  datasetId.ImageNum ) );
            // When the file is cached, the whole file's bytes are returned whatever frame and
            // chunk were asked for.
            byte[] imageChunk = FileCacheLocal( sopCacheFolderName, imagePath );

            if( imageChunk == null )
            {
                // Only a cache miss sends the frame and chunk indexes to the remote provider.
                imageChunk = _datasetProvider.GetImageChunk( datasetId, frame, chunk );
            }

            return imageChunk;
        }

        public override void SaveImageFile( string patientGroup,
                                            string patientID,
                                            string studyUID,
                                            string modality,
                                            string seriesUID,
                                            int imageNumber,
                                            DicomFile file )
        {
            // The two save methods use a different resource string from the other unsupported
            // operations.
            throw new NotSupportedException( string.Format( Strings.SaveImageOrDatasetNotSupported,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void SaveDicomFile( string patientGroup,
                                            string patientID,
                                            string studyUID,
                                            string modality,
                                            string seriesUID,
                                            int imageNumber,
                                            Meltavex.Common.DicomData.DicomFile file )
        {
            throw new NotSupportedException( string.Format( Strings.SaveImageOrDatasetNotSupported,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override Image GetDatasetThumbnail( string sopInstanceUID, Size size = new Size() )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void UpdateViewSettings( ViewSetting setting )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override List<ViewSettingsInfo> ReadViewSettingsForSeries( ViewSettingsFilter filter )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void InsertUtilization( Utilization utilization )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override List<PeerReviewInfo> ReadPeerReviews( string studyUID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void InsertPeerReview( PeerReview review )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void AssignFilterOverrideToMedicalGroups( int filterOverrideId, int[] medicalGroupIds )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override PACS.Services.DTOs.PreliminaryImpressionGroup FindPreliminaryReports( string studyUID, string patientGroup, string patientID )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetAllFilterOverrides()
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override string GetCustomPreliminaryResults()
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup( int medicalGroupId )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForUser( int userId )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void InsertOrUpdateSearchFilterOverride( PACS.Services.DTOs.SearchFilterOverrideInfo filterOverrideInfo )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void InsertPreliminaryReport( PACS.Services.DTOs.PreliminaryReportInfo prelimInfo )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void RemoveFilterOverrideFromMedicalGroups( int filterOverrideId, int[] medicalGroupIds )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void RemoveSearchFilterOverride( int filterOverrideId )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void SaveReport( PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override void SaveReport( PatientStudyInfo patientStudyInfo, string report, ReportType reportType )
        {
            throw new NotSupportedException( string.Format( Strings.FunctionalityOnlySupportedByXSources,
                DataSource.SourceType.NovaPacs.ToString() ) );
        }

        public override ReportData GetReport(ReportIdentifier reportIdentifier)
        {
            // Reports come from the dataset provider, not from the patient-data service, and the
            // result is returned without local caching.
            return _datasetProvider.GetReport( reportIdentifier );
        }
        #endregion

        #region Implementation Methods

        /// <summary>
        /// Reads a whole cache file into memory, or returns null when the file does not exist; only
        /// imagePath is used for the lookup.
        /// </summary>
        byte[] FileCacheLocal( string folderName, string imagePath )
        {
            byte[] imageBytes = null;
            // The existence check and the open are separate steps, so a file removed in between
            // makes the FileStream constructor throw instead of returning null.
            if( File.Exists( imagePath ) )
            {
                // Open file
                using( FileStream fStream = new FileStream( imagePath, FileMode.Open, FileAccess.Read, FileShare.None ) )
                {
                    // Read file
                    imageBytes = new byte[fStream.Length];
                    // FileShare.None holds an exclusive lock while reading, and one Read call is
                    // expected to fill the array of the file's length.
                    fStream.Read( imageBytes, 0, imageBytes.Length );
                }
            }
            return imageBytes;
        }
        #endregion

    }
}
