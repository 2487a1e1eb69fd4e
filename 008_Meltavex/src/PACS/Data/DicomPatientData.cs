/*
 * Answers patient, study and series queries from a remote DICOM node, and pulls that node's image
 * files into the local cache. FindDcmStudy builds each query from a FindParameters bag and sends
 * it synchronously. The responses are then turned into PatientStudyInfo or SeriesStudyInfo
 * records. Image retrieval is asynchronous: RetrieveDicomFiles starts a background retrieve
 * request, and the remote node pushes files to one process-wide storage listener. That listener
 * caches each file and raises NewDatasetReceived on the first live instance that asked for the
 * study. The static instance list, per-instance waiting lists and per-study wait handles link
 * these steps, while many write and reporting members simply throw.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;

using Meltavex.Libraries;
using Meltavex.Libraries.Dicom;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Dicom;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;
using Meltavex.Utilities;
using System.IO;
using System.Drawing;
using Meltavex.PACS.Services.DTOs;
using DicomCommonFile = Meltavex.Common.DicomData.DicomFile;


namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Each instance wraps one DICOM DataSource. Construction registers it in the shared instance
    /// list and Dispose takes it out again, so until disposal it can be chosen by the storage
    /// handler.
    /// </summary>
    public class DicomPatientData : ClientPatientData, IDisposable
    {
        #region Static methods and members

        /// <summary>
        /// Every constructed and not yet disposed instance. The storage handler scans it in order
        /// to find the instance waiting for an arriving study; 10 is only the initial capacity.
        /// </summary>
        private static List<DicomPatientData> current = new List<DicomPatientData>(10);

        /// <summary>
        /// Site code stamped on every study record built here and passed to CacheImage for every
        /// received file.
        /// </summary>
        private static string siteCode = "DICOM";

        /// <summary>
        /// One storage listener for the whole process. The first constructor call creates and
        /// starts it and it is never replaced; its title and port come from ClientSettings, not
        /// from any DataSource.
        /// </summary>
        private static DicomSCPManager scManager = null;

        /// <summary>
        /// Shared list returned by the three ReadDistinct methods; every caller gets the same
        /// object, so adding to it would change what later callers see.
        /// </summary>
        private static List<string> emptyList = new List<string>();
        #endregion

        #region Non-Static methods and members


        /// <summary>
        /// Remote node that queries and retrieve requests go to, addressed by its AE title, IP
        /// address and port.
        /// </summary>
        private DataSource source;
        
        /// <summary>
        /// Holds a request object while a find or retrieve request is in flight; TestConnection
        /// reads it to skip the echo when a request is already connected.
        /// </summary>
        private DicomFindMoveSCU finder;
        
        /// <summary>
        /// Study UIDs this instance has asked to retrieve; the storage handler matches arriving
        /// files against it to pick the instance to notify. Entries are added here and not removed.
        /// </summary>
        private List<string> waitingList = new List<string>(5);
        
        /// <summary>
        /// Maps a study UID to the wait handle of its background retrieval; RetrieveDicomFiles
        /// locks on this table and uses the handle to refuse a second retrieval of a study still
        /// being fetched.
        /// </summary>
        private Hashtable asyncWaitHandles = new Hashtable();
        
        /// <summary>
        /// Backing delegate for NewDatasetReceived, changed lock-free by the event accessors and
        /// invoked directly by the static storage handler.
        /// </summary>
        private NewDatasetReceivedHandler newDatasetReceived;

        /// <summary>
        /// Matches FindFilesInStudy so that method can be started with BeginInvoke.
        /// </summary>
        private delegate void AsynchronousRunner(string studyUID);

        /// <summary>
        /// Criteria bag for FindDcmStudy. A null string, a null array or an unset date leaves that
        /// criterion out of the query, and Level defaults to study level.
        /// </summary>
        private class FindParameters
        {
            public string PatientId;
            public string LastName;
            public string FirstName;
            public string PatientGender;
            public DateTime? BirthDateStart;
            public DateTime? BirthDateEnd;
            public string StudyUID;
            public string StudyID;
            public string Accession;
            public DateTime? StudyDateStart;
            public DateTime? StudyDateEnd;
            /// <summary>
            /// Either a string array, sent as one modalities-in-study entry per item, or a single
            /// string, sent under the modality tag; any other type is ignored by FindDcmStudy.
            /// </summary>
            public object StudyModalities;
            public string StudyAnatomicalArea;
            public string SeriesUID;
            public string SeriesNumber;
            public string InstanceNumber;
            public string SOPInstanceUID;
            /// <summary>
            /// When false, FindDcmStudy appends '*' to the text criteria so they match as prefixes;
            /// when true, values are sent exactly as given.
            /// </summary>
            public bool WildcardAtEnd;
            public LevelType Level = LevelType.STUDY;
        }

        /// <summary>
        /// Validates the source before touching any shared state, so a non-DICOM source or one
        /// without IP address or AE title never starts the listener or joins the instance list.
        /// </summary>
        public DicomPatientData(DataSource source)
        {
            if (source.Type != DataSource.SourceType.Dicom)
            {
                throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.Dicom.ToString()));
            }

            if (string.IsNullOrWhiteSpace(source.IPAddress))
                throw new ArgumentException(Strings.DicomPatientData0002, "source");

            if (string.IsNullOrWhiteSpace(source.AETitle))
                throw new ArgumentException(Strings.DicomPatientData0003, "source");


            // The null check is the only guard on the listener. Its handlers are wired and
            // StartServices is called only on the first construction in the process.
            if (scManager == null)
            {
                // The listener offers the storage service only, under the client's own AE title
                // and port, and writes into the file system's cache directory.
                scManager = new DicomSCPManager(ClientSettings.AETitle, ClientSettings.Port, DicomSCPManager.Services.STORAGE, DicomFileSystem.Instance.CacheDirectory);

                scManager.AssociationEstablished += new DicomSCPManager.AssociationEventHandler(scManager_AssociationEstablished);
                scManager.AssociationClosed += new DicomSCPManager.AssociationEventHandler(scManager_AssociationClosed);
                scManager.AssociationAborted += new DicomSCPManager.AssociationEventHandler(scManager_AssociationAborted);
                scManager.AssociationProtocolViolated += new DicomSCPManager.AssociationEventHandler(scManager_AssociationProtocolViolated);
                // Unlike the other handlers this one is an instance method, so it is bound to the
                // instance that happened to create the listener.
                scManager.AssociationRequestReceived += new DicomSCPManager.AssociationEventHandler(scManager_AssociationRequestReceived);
                scManager.StorageRequestReceived += new DicomSCPManager.StorageNotificationHandler(scManager_StorageRequestReceived);
                scManager.StartServices();
            }

            this.source = source;

            // Joining the shared list is what lets the storage handler route arriving files to
            // this instance.
            current.Add(this);
        }

        /// <summary>
        /// Only leaves the shared list; the listener stays running for other and future instances.
        /// </summary>
        public override void Dispose()
        {
            current.Remove(this);
        }

        /// <summary>
        /// Sends an echo to the remote node only when no find or retrieve request is currently
        /// connected. The returned span is zero on every path, whatever the echo took.
        /// </summary>
        public override TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut)
        {
            if (finder == null || !finder.Connected)
            {
                DicomEchoSCU SCU = new DicomEchoSCU(ClientSettings.AETitle);
                SCU.SendRequest(source.AETitle, source.IPAddress, source.Port, null);
            }

            return new TimeSpan(0);
        }

        /// <summary>
        /// Study-level search by patient ID. WildcardAtEnd true makes FindDcmStudy send the ID
        /// unchanged, so only that exact ID matches.
        /// </summary>
        public override List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
        {
            DicomFindMoveResponse[] responses = FindDcmStudy(new FindParameters()
            {
                PatientId = patientID.PatientID,
                WildcardAtEnd = true,
                Level = LevelType.STUDY
            });

            return ConvertResponsesToPatientStudyInfo(responses);
        }
        
        public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Passes only the primary study on to GetOlderRelatedStudies; the criteria argument is not
        /// forwarded.
        /// </summary>
        public override List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria)
        {
            return GetOlderRelatedStudies(primaryStudy);
        }
        
        public override List<PatientStudyInfo> ReadStudiesByUID(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override PatientDataFilters SupportedFilters
        {
            get { return  (PatientDataFilters)0xFFFFFFE0;}
        }

        public override StudyFields SupportedFields
        {
            get { return (StudyFields)0xFFFFFFC0; }
        }

        /// <summary>
        /// Maps every filter field onto one study-level query with WildcardAtEnd false. Patient ID,
        /// names, study ID, accession and anatomical area therefore match as prefixes; for example,
        /// a last name of 'Smi' is sent as 'Smi*'.
        /// </summary>
        public override List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
        {
            // The filter's properties are read while IsDBQuery is false, and the original value is
            // put back before the responses are converted.
            bool origIsDBQuery = filter.IsDBQuery;
            filter.IsDBQuery = false;
            DicomFindMoveResponse[] responses = FindDcmStudy(new FindParameters()
            {
                PatientId = filter.PatientID,
                LastName = filter.PatientLastName,
                FirstName = filter.PatientFirstName,
                PatientGender = filter.PatientGender,
                BirthDateStart = filter.BirthDateRangeStart,
                BirthDateEnd = filter.BirthDateRangeEnd,
                StudyID = filter.StudyID,
                Accession = filter.Accession,
                StudyDateStart = filter.StudyDateRangeStart,
                StudyDateEnd = filter.StudyDateRangeEnd,
                StudyModalities = filter.StudyModalities,
                StudyAnatomicalArea = filter.StudyAnatomicalArea,
                WildcardAtEnd = false,
                Level = LevelType.STUDY
            });
            filter.IsDBQuery = origIsDBQuery;

            return ConvertResponsesToPatientStudyInfo(responses);
        }


        /// <summary>
        /// Like the worklist and report members further down, this throws NotSupportedException
        /// with a message naming the NovaPacs source type.
        /// </summary>
        public override List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
        {
            throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Turns find responses into study records, one per study UID. A repeated UID adds its
        /// image count to the existing record, and all other fields come from the first response
        /// seen for that UID. For example, two responses for one study with 10 and 5 images give
        /// one record with NumImages 15.
        /// </summary>
        private List<PatientStudyInfo> ConvertResponsesToPatientStudyInfo(DicomFindMoveResponse[] responses)
        {
            List<PatientStudyInfo> results = new List<PatientStudyInfo>();

            foreach (DicomFindMoveResponse response in responses)
            {
                // Responses with no study part are skipped. A missing patient part gives empty
                // strings, a DateTime.MinValue birth time and an empty group, and a patient
                // without a group gets 'DICOM'. Fields the node cannot supply get fixed values:
                // status New, routine priority, unknown procedure status, AssignedTo -1 and
                // IsValid false.
                if (response.Study != null)
                {
                    // Looks up the UID among the records already built; only the first match is
                    // updated.
                    IEnumerable<PatientStudyInfo> matches = results.Cast<PatientStudyInfo>().Where(r => r.StudyUID == response.Study.StudyUID);
                    if (matches.Count() > 0)
                    {
                        PatientStudyInfo match = matches.First();
                        // A repeated response with a null image count adds 0.
                        match.NumImages = match.NumImages + (response.Study.IsNumImagesNull() ? 0 : response.Study.NumImages);
                    }
                    else
                        results.Add(new PatientStudyInfo()
                        {
                            PatientID = response.Patient == null ? "" : response.Patient.PatientID,
                            LastName = response.Patient == null ? "" : response.Patient.LastName,
                            FirstName = response.Patient == null ? "" : response.Patient.FirstName,
                            BirthTime = response.Patient == null || response.Patient.IsBirthTimeNull() ? DateTime.MinValue : response.Patient.BirthTime,
                            Gender = response.Patient == null || response.Patient.IsGenderNull() ? "" : response.Patient.Gender,
                            StudyUID = response.Study == null ? "" : response.Study.StudyUID,
                            StudyID = response.Study == null || response.Study.IsStudyIDNull() ? "" : response.Study.StudyID,
                            Accession = response.Study == null || response.Study.IsAccessionNull() ? "" : response.Study.Accession,
                            SiteCode = siteCode,
                            Institution = "",
                            StudyDate = response.Study == null ? DateTime.MinValue : response.Study.StudyDate,
                            Modality = response.Study == null ? "" : response.Study.Modalities,
                            AnatomicalArea = response.Study == null || response.Study.IsAnatomicalAreaNull() ? "" : response.Study.AnatomicalArea,
                            RadiologistID = 0,
                            StudiesPhysicianID = 0,
                            HasKeyImages = false,
                            HasCriticalFindings = false,
                            IsTeachingFile = false,
                            IsStudyOfInterest = false,
                            HasReport = false,
                            Status = (int)StudyStatus.New,
                            CurrentUser = 0,
                            NumImages = response.Study == null || response.Study.IsNumImagesNull() ? 0 : response.Study.NumImages,
                            RadiologistUserName = "",
                            RadiologistFirstName = "",
                            RadiologistLastName = "",
                            PhysicianUserName = "",
                            PhysicianFirstName = "",
                            PhysicianLastName = "",
                            CurrentUserUserName = "",
                            CurrentUserFirstName = "",
                            CurrentUserLastName = "",
                            Custom1 = "",
                            Custom2 = "",
                            Custom3 = "",
                            Comments = null,
                            ProcedureStatus = (byte)ProcedureStatus.Unknown,
                            Priority = (byte)StudyPriority.Routine,
                            IsValid = false,
                            PatientGroup = response.Patient == null ? "" : response.Patient.IsPatientGroupNull() ? "DICOM" : response.Patient.PatientGroup,
                            FacilityID = 0,
                            FacilityName = "",
                            AssignedTo = -1,
                            AssignedToDate = null,
                            AssignedToUserName = "",
                            InstitutionalDepartmentName = "",
                            AdmissionID = ""
                        });
                }
            }

            return results;
        }
        
        /// <summary>
        /// The critical-finding, study update, report, thumbnail, view setting, peer review and
        /// filter override members of this class throw NotImplementedException. Callers must not
        /// send those operations to a DICOM source.
        /// </summary>
        public override void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID)
        {
            throw new NotImplementedException("Storing Critical Findings to Datasets is not supported.");
        }
        
        public override void DeleteDatasetCriticalFinding(string instanceUID, string finding)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported.");
        }
        
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUIDt)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported.");
        }
        
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported.");
        }
        
        public override void DeleteDatasetCriticalFindings(string instanceUID)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported.");
        }
        
        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID)
        {
            throw new NotImplementedException("Retrieving Critical Findings is not supported.");
        }
        
        public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID)
        {
            throw new NotImplementedException("Retrieving Critical Findings is not supported.");
        }

        public override List<PatientStudyInfo> ReadWorklist()
        {
            throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void AssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void UnAssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void ClearAssignedWorklist(int userID)
        {
            throw new NotSupportedException (string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override StudyInfo ReadStudy(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile)
        {
            throw new NotImplementedException();
        }
        
        public override void UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo)
        {
            throw new NotImplementedException();
        }
        
        public override void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy)
        {
            throw new NotImplementedException();
        }

        public override StudyStatus ReadStudyStatus(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyStatus(string studyUID, StudyStatusTransition transition)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status)
        {
            throw new NotImplementedException();
        }

        public override string ReadStudyComments(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyComments(string studyUID, string comments)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The three ReadDistinct methods return the shared empty list instead of throwing.
        /// </summary>
        public override List<string> ReadDistinctStudyInstitutions()
        {
            return emptyList;
        }

        public override List<string> ReadDistinctPatientGroups()
        {
            return emptyList;
        }

        public override List<string> ReadDistinctPatientGroupsForUser()
        {
            return emptyList;
        }

        public override void InsertStudyPassword(string studyUID, string password, DateTime expiration)
        {
            throw new NotImplementedException();
        }

        public override SeriesStudyInfo ReadSeries(string seriesUID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Series-level query for one study UID, sent unchanged. Responses without a series part
        /// are skipped, and each remaining response becomes its own record, with no merging of
        /// duplicates as the study conversion does.
        /// </summary>
        public override List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
        {
            DicomFindMoveResponse[] responses = FindDcmStudy(new FindParameters()
            {
                StudyUID = studyUID,
                WildcardAtEnd = true,
                Level = LevelType.SERIES
            });
            List<SeriesStudyInfo> seriesList = new List<SeriesStudyInfo>();
            foreach (DicomFindMoveResponse response in responses)
            {
                if (response.Series != null)
                {
                    Meltavex.Libraries.Dicom.DicomData.SeriesRow series = response.Series;
                    // The type defaults to Image. Presentation-state series are marked as such and
                    // structured report series as reports. Anything else stays Image.
                    DatasetType type = DatasetType.Image;
                    if (series.Modality == Meltavex.Dicom.Modality.PR.ToString()) type = DatasetType.PresentationState;
                    if (series.Modality == Meltavex.Dicom.Modality.SR.ToString()) type = DatasetType.StructuredReport;
                    // Type is stored as the byte value of the chosen DatasetType. ModifiedDate,
                    // IsKeyImages, Manufacturer and HasCriticalFindings get fixed defaults.
                    seriesList.Add(new SeriesStudyInfo()
                    {
                        SeriesUID = series.SeriesUID,
                        SeriesID = series.SeriesID,
                        ModifiedDate = DateTime.MinValue,
                        Modality = series.Modality,
                        Description = series.Description,
                        NumImages = series.IsNumImagesNull() ? 0 : series.NumImages,
                        IsKeyImages = false,
                        Manufacturer = null,
                        StudyUID = series.StudyUID,
                        Type = (byte)type,
                        HasCriticalFindings = false
                    });
                }
            }
            return seriesList;
        }

        public override void DeleteSeries(string seriesUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings)
        {
            throw new NotImplementedException();
        }


        public override void UpdateDatasetInstanceUID(long dataset, string instanceUID)
        {
            throw new NotImplementedException();
        }
 

        public override DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns an empty list rather than throwing, so dataset listings for a DICOM source are
        /// always empty.
        /// </summary>
        public override List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
        {
            return new List<DatasetsSeriesInfo>();
        }

        /// <summary>
        /// Starts a background retrieve of the whole study identified by studyUID and returns
        /// without waiting. The return value is null on every path; the files reach the local cache
        /// later through the storage listener, which is where ReadImageFile looks for them.
        /// </summary>
        public override string[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality)
        {
            string[] results = null;
            lock (asyncWaitHandles)
            {
                // A retrieval whose handle is not yet signalled (checked with a zero timeout) is
                // still running, so no second one is started. A finished handle is simply
                // overwritten by the new one.
                if (asyncWaitHandles.Contains(studyUID))
                {
                    if (!((WaitHandle)asyncWaitHandles[studyUID]).WaitOne(0, false))
                    {
                        return null;
                    }
                }
                // Starting the run and storing its handle both happen under the lock, so two
                // callers on this instance cannot both start a retrieval of one study.
                asyncWaitHandles[studyUID] = new AsynchronousRunner(this.FindFilesInStudy).BeginInvoke(studyUID, null, null).AsyncWaitHandle;
            }

            return results;
        }

        /// <summary>
        /// Triggers the study retrieval, then returns the first listed path containing the study
        /// UID. It returns an empty string when no list comes back or nothing matches.
        /// </summary>
        public override string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion)
        {
            string[] files = RetrieveDicomFiles(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID, datasetId.SeriesModality);

            if (files == null)
                return string.Empty;

            foreach (string file in files)
            {
                if (file.Contains(datasetId.StudyUID))
                {
                    return file;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads one image from the local cache. The folder is built from patient group, patient ID
        /// and study UID, and the file name from modality, series UID and image number. A hit
        /// returns the file's bytes; a miss starts the study retrieval and returns null, so the
        /// caller must ask again once the file has arrived. cached stays false on both paths.
        /// </summary>
        public override byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached)
        {
            cached = false;
            string patientFolder = DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID);
            string fileName = DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum);
            string filePath = Path.Combine(patientFolder, fileName);

            byte[] result = null;
            if (File.Exists(filePath))
            {
                // FileShare.None makes any other open of the same cache file fail while this read
                // is running.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    result = new byte[stream.Length];
                    stream.Read(result, 0, result.Length);
                    return result;
                }
            }
            else
            {
                // The returned path is not used; the call is made only to start the background
                // retrieval.
                this.RetrieveDicomFile(datasetId, 0);

                return null;
            }
        }

        public override byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk)
        {
            throw new NotImplementedException("Streaming is not supported for DICOM data sources.");
        }

        /// <summary>
        /// Saving into a DICOM source is refused here and in SaveDicomFile with
        /// NotSupportedException.
        /// </summary>
        public override void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Libraries.Dicom.DicomFile file)
        {
            throw new NotSupportedException(string.Format(Strings.SaveImageOrDatasetNotSupported, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void SaveReport(PatientStudyInfo patientStudyInfo, string report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        public override void SaveReport(PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        public override void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, DicomCommonFile file)
        {
            throw new NotSupportedException(string.Format(Strings.SaveImageOrDatasetNotSupported, DataSource.SourceType.NovaPacs.ToString()));
        }
        
        public override System.Drawing.Image GetDatasetThumbnail(string sopInstanceUID, Size size = new Size())
        {
            throw new NotImplementedException();
        }
        
        public override System.Drawing.Image GetSeriesThumbnail(string seriesInstanceUID, Size size = new Size())
        {
            throw new NotImplementedException();
        }

        public override void UpdateViewSettings(ViewSetting setting)
        {
            throw new NotImplementedException();
        }

        public override List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter)
        {
            throw new NotImplementedException();
        }

        public override void InsertUtilization(Utilization utilization)
        {
            throw new NotImplementedException();
        }

        public override List<PeerReviewInfo> ReadPeerReviews(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override void InsertPeerReview(PeerReview review)
        {
            throw new NotImplementedException();
        }

        public override PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID) 
        {
            throw new NotImplementedException();
        }

        public override void InsertPreliminaryReport(PreliminaryReportInfo prelimInfo) 
        {
            throw new NotImplementedException();
        }

        public override string GetCustomPreliminaryResults()
        {
            throw new NotImplementedException();
        }

        public override void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] userIds)
        {
            throw new NotImplementedException();
        }

        public override SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId)
        {
            throw new NotImplementedException();
        }

        public override void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] userIds)
        {
            throw new NotImplementedException();
        }

        public override SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId)
        {
            throw new NotImplementedException();
        }

        public override SearchFilterOverrideInfo[] GetAllFilterOverrides()
        {
            throw new NotImplementedException();
        }

        public override void InsertOrUpdateSearchFilterOverride(SearchFilterOverrideInfo filterOverrideInfo)
        {
            throw new NotImplementedException();
        }

        public override void RemoveSearchFilterOverride(int filterOverrideId)
        {
            throw new NotImplementedException();
        }

        public override ReportData GetReport(ReportIdentifier reportIdentifier)
        {
            throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }


        /// <summary>
        /// Builds a query from the criteria that are set and sends it synchronously to the source.
        /// Text criteria get '*' appended when WildcardAtEnd is false, while UIDs, gender and
        /// instance number are always sent unchanged. RetrieveImages false keeps this a pure
        /// search, unlike the request in FindFilesInStudy.
        /// </summary>
        private DicomFindMoveResponse[] FindDcmStudy(FindParameters parameters)
        {
            string wildcard = "";
            if (!parameters.WildcardAtEnd) wildcard = "*";
            DicomQuery query = new DicomQuery();
            query.RetrieveImages = false;
                      
            if (parameters.PatientId != null)
                query.AddParameter(DicomDataset.Tag.PATIENT_ID, parameters.PatientId + wildcard);

            // When only one name part is set, the other part is just the wildcard, because
            // appending to null gives the wildcard string alone. For example, LastName 'Doe' alone
            // with '*' joins '*' and 'Doe*'.
            if (parameters.LastName != null || parameters.FirstName != null)
                query.AddParameter(DicomDataset.Tag.PATIENT_NAME, DicomDataset.JoinNames(parameters.FirstName + wildcard, parameters.LastName + wildcard)); 

            // A missing end of the range is filled with DateTime.MinValue or DateTime.MaxValue, so
            // a start date alone still yields a full range.
            if (parameters.BirthDateStart.HasValue || parameters.BirthDateEnd.HasValue)
                query.AddDateRange(DicomDataset.Tag.PATIENT_BIRTH_DATE, parameters.BirthDateStart.HasValue ? parameters.BirthDateStart.Value : DateTime.MinValue, parameters.BirthDateEnd.HasValue ? parameters.BirthDateEnd.Value : DateTime.MaxValue);

            if (parameters.PatientGender != null)
                query.AddParameter(DicomDataset.Tag.PATIENT_GENDER, parameters.PatientGender);

            if (parameters.StudyUID != null)
                query.AddParameter(DicomDataset.Tag.STUDY_INSTANCE_UID, parameters.StudyUID);

            if (parameters.StudyID != null)
                query.AddParameter(DicomDataset.Tag.STUDY_ID, parameters.StudyID + wildcard);

            if (parameters.Accession != null)
                query.AddParameter(DicomDataset.Tag.ACCESSION_NUMBER, parameters.Accession + wildcard);

            if (parameters.StudyDateStart.HasValue || parameters.StudyDateEnd.HasValue)
                query.AddDateRange(DicomDataset.Tag.STUDY_DATE, parameters.StudyDateStart.HasValue ? parameters.StudyDateStart.Value : DateTime.MinValue, parameters.StudyDateEnd.HasValue ? parameters.StudyDateEnd.Value : DateTime.MaxValue);

            // A string array becomes repeated modalities-in-study entries, while a single string
            // goes under the modality tag instead.
            if (parameters.StudyModalities != null)
            {
                if (parameters.StudyModalities is string[])
                {
                    foreach (string modality in (string[])parameters.StudyModalities)
                    {
                        query.AddParameter(DicomDataset.Tag.MODALITIES_IN_STUDY, modality);
                    }
                }
                else if (parameters.StudyModalities is string)
                {
                    query.AddParameter(DicomDataset.Tag.MODALITY, (string)parameters.StudyModalities);
                }
            }

            // The anatomical area criterion is matched against the study description tag.
            if (parameters.StudyAnatomicalArea != null)
                query.AddParameter(DicomDataset.Tag.STUDY_DESCRIPTION, parameters.StudyAnatomicalArea + wildcard);

            if (parameters.SeriesUID != null)
                query.AddParameter(DicomDataset.Tag.SERIES_INSTANCE_UID, parameters.SeriesUID);

            if (parameters.SeriesNumber != null)
                query.AddParameter(DicomDataset.Tag.SERIES_NUMBER, parameters.SeriesNumber + wildcard);

            if (parameters.InstanceNumber != null)
                query.AddParameter(DicomDataset.Tag.INSTANCE_NUMBER, parameters.InstanceNumber);

            if (parameters.SOPInstanceUID != null)
                query.AddParameter(DicomDataset.Tag.SOP_INSTANCE_UID, parameters.SOPInstanceUID);


            // Level decides which response parts are filled: study level for the study lists,
            // series level for ReadSeriesForStudy.
            query.Level = parameters.Level;

            DicomFindMoveResponse[] results;
            // The field lets TestConnection see a connected request. The local copy makes the
            // finally block dispose exactly this object, even if the field is replaced meanwhile
            // by another request on this instance.
            DicomFindMoveSCU tempFinder = finder = new DicomFindMoveSCU(ClientSettings.AETitle);
            try
            {
                results = (DicomFindMoveResponse[])finder.SendRequest(source.AETitle, source.IPAddress, source.Port, query);
            }
            finally
            {
                if (tempFinder != null) 
                        tempFinder.Dispose();
            }
            // Clearing the field lets the next TestConnection send an echo again.
            finder = null;
            return results;
        }

        /// <summary>
        /// Runs on a background thread and sends a retrieve request for the whole study, returning
        /// once that request completes. The files themselves arrive through the storage listener.
        /// Failures after the null check are caught and passed to OnAsynchronousError, because no
        /// caller waits on this thread.
        /// </summary>
        private void FindFilesInStudy(string studyUID)
        {
            if (studyUID == null) throw new ArgumentNullException(Strings.DicomPatientData0010);

            try
            {
                DicomQuery query = new DicomQuery();
                query.RetrieveImages = true;
                query.Level = LevelType.STUDY;

                query.AddParameter(DicomDataset.Tag.STUDY_INSTANCE_UID, studyUID);

                // Registered before the request is sent, so files that arrive while the request is
                // still running are already routed to this instance.
                waitingList.Add(studyUID);

                // Uses the same finder and dispose pattern as FindDcmStudy; the response of the
                // retrieve request is discarded.
                DicomFindMoveSCU TempFinder = finder = new DicomFindMoveSCU(ClientSettings.AETitle);
                try
                {
                    finder.SendRequest(source.AETitle, source.IPAddress, source.Port, query);
                }
                finally
                {
                    if (TempFinder != null)
                        TempFinder.Dispose();
                }
                finder = null;
            }
            catch (Exception ex)
            {
                OnAsynchronousError("Unable to request image files from server.", ex);

            }
        }

        #region Static Methods

        /// <summary>
        /// The association handlers only write a verbose log line with the peer's title, address
        /// and details.
        /// </summary>
        private static void scManager_AssociationEstablished(DicomSCPManager sender, DicomSCPManager.AssociationEventArgs e)
        {
            Logging.Default.Verbose(string.Format(Strings.DicomPatientData0011, e.PeerAETitle, e.PeerIPAddress, e.Details));
        }

        private static void scManager_AssociationClosed(DicomSCPManager sender, DicomSCPManager.AssociationEventArgs e)
        {
            Logging.Default.Verbose(string.Format(Strings.DicomPatientData0012, e.PeerAETitle, e.PeerIPAddress, e.Details));
        }

        private static void scManager_AssociationAborted(DicomSCPManager sender, DicomSCPManager.AssociationEventArgs e)
        {
            Logging.Default.Verbose(string.Format(Strings.DicomPatientData0013, e.PeerAETitle, e.PeerIPAddress, e.Details));
        }

        private static void scManager_AssociationProtocolViolated(DicomSCPManager sender, DicomSCPManager.AssociationEventArgs e)
        {
            Logging.Default.Verbose(string.Format(Strings.DicomPatientData0014, e.PeerAETitle, e.PeerIPAddress, e.Details));
        }

        private void scManager_AssociationRequestReceived(DicomSCPManager sender, DicomSCPManager.AssociationEventArgs e)
        {
            Logging.Default.Verbose(string.Format(Strings.DicomPatientData0015, e.PeerAETitle, e.PeerIPAddress, e.Details));
        }

        /// <summary>
        /// Handles each file the remote node pushes to the listener: reads it, caches it, notifies
        /// one waiting instance and sets the storage response. Identifiers start as 'n/a' or 0, so
        /// the log messages stay meaningful when a module lacks a value or parsing stops part way.
        /// </summary>
        private static void scManager_StorageRequestReceived(DicomSCPManager sender, DicomSCPManager.StorageEventArgs e)
        {
            // A transfer error is only logged, and no storage response is set on this path.
            if (e.ErrorOccurred)
            {
                Logging.Default.Error(Strings.DicomPatientData0016, e.Error);
            }
            else
            {
                string PatientName = "n/a";
                string PatientID = "n/a";
                string StudyUID = "n/a";
                string Modality = "n/a";
                string SeriesUID = "n/a";
                int InstanceNumber = 0;
                DicomCommonFile file = null;
                try
                {
                    // Each module wrapper below reads only its own elements, and each value is
                    // taken only when its Has flag is set.
                    file = DicomCommonFile.FromFile(e.FileName);

                    PatientModuleIOD patient = new PatientModuleIOD(file.DataSet);
                    if (patient.HasPatientName) PatientName = patient.PatientName.ToString();
                    if (patient.HasPatientID) PatientID = patient.PatientID;

                    GeneralStudyModuleIOD study = new GeneralStudyModuleIOD(file.DataSet);
                    if (study.HasStudyInstanceUID) StudyUID = study.StudyInstanceUID;

                    GeneralSeriesModuleIOD series = new GeneralSeriesModuleIOD(file.DataSet);
                    if (series.HasModality) Modality = series.Modality;
                    if (series.HasSeriesInstanceUID) SeriesUID = series.SeriesInstanceUID;

                    SOPCommonModuleIOD sop = new SOPCommonModuleIOD(file.DataSet);
                    if (sop.HasInstanceNumber) InstanceNumber = sop.InstanceNumber;

                    Logging.Default.Verbose(string.Format(Strings.DicomPatientData0017, PatientName, Modality, InstanceNumber));

                    // Cached under the shared site code with the identifiers found, including any
                    // 'n/a' or 0 placeholders.
                    ClientPatientData.CacheImage(file, siteCode, PatientID, StudyUID, Modality, SeriesUID, InstanceNumber, true);

                    // If you subscribe to this data source anywhere, be sure you have kept local references, as your object could get garbage collected here.
                    // If that were to happen, your updated dataset may have been serialized to disk after your subscription object got garbage collected.
                    foreach (DicomPatientData source in current)
                    {
                        // Only the first instance in creation order that both has a subscriber and
                        // waits for this study is notified; the break stops there, so a second
                        // instance waiting on the same study hears nothing.
                        if (source.newDatasetReceived != null && source.waitingList.Contains(StudyUID))
                        {
                            source.newDatasetReceived(StudyUID, file);
                            break;
                        }
                    }

                    Logging.Default.Verbose(string.Format(Strings.DicomPatientData0018, PatientName, Modality, InstanceNumber, e.CallersAETitle, e.CallersIP));
                    // Success is reported only after caching and notification have both finished
                    // without an exception.
                    e.Response = DicomSCPManager.StorageResponse.Success;
                }
                catch (Meltavex.Libraries.Dicom.DicomFile.InvalidDicomImageException Ex)
                {
                    // A file the library rejects as invalid is answered with cannot-understand,
                    // plus the offending element and the explanation carried by the exception.
                    Logging.Default.Error(string.Format(Strings.DicomPatientData0019, PatientName, Modality, InstanceNumber, e.CallersAETitle, e.CallersIP), Ex);
                    e.Response = DicomSCPManager.StorageResponse.ErrorCannotUnderstand;
                    e.OffendingElement = Ex.OffendingElement;
                    e.ResponseMessage = Ex.Offense;
                }
                catch (Exception ex)
                {
                    // Any other failure, including one thrown by a subscriber, gives the same
                    // response with offending element 0 and the exception message.
                    Logging.Default.Error(string.Format(Strings.DicomPatientData0020, PatientName, Modality, InstanceNumber, e.CallersAETitle, e.CallersIP), ex);
                    e.Response = DicomSCPManager.StorageResponse.ErrorCannotUnderstand;
                    e.OffendingElement = 0;
                    e.ResponseMessage = ex.Message;
                }
            }
        }
        #endregion

        #region NewDatasetReceived Event

        /// <summary>
        /// Handlers receive the study UID and the parsed file, called from inside the static
        /// storage handler.
        /// </summary>
        public delegate void NewDatasetReceivedHandler(string studyUID, DicomCommonFile dataset);
        /// <summary>
        /// Custom accessors update the backing delegate with a compare-and-swap loop instead of
        /// taking a lock.
        /// </summary>
        public event NewDatasetReceivedHandler NewDatasetReceived
        {
            add
            {
                // Reads the current delegate, builds the combined one, and swaps it in only if the
                // field still holds what was read. If another thread changed the field,
                // CompareExchange returns the newer value and the loop retries with it, so no
                // concurrent subscription is lost.
                NewDatasetReceivedHandler handler = newDatasetReceived;
                NewDatasetReceivedHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    NewDatasetReceivedHandler newHandler = (NewDatasetReceivedHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref newDatasetReceived, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                // Same retry loop using Delegate.Remove; removing a handler that was never added
                // leaves the delegate as it was.
                NewDatasetReceivedHandler handler = newDatasetReceived;
                NewDatasetReceivedHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    NewDatasetReceivedHandler newHandler = (NewDatasetReceivedHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref newDatasetReceived, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        /// <summary>
        /// Adds del only when the event has no subscriber at all; if any handler is already
        /// attached, del is not added and no error is raised.
        /// </summary>
        public void SubscribeToNewDatasetReceivedJustOnce(NewDatasetReceivedHandler del)
        {
            if (newDatasetReceived == null)
            {
                this.NewDatasetReceived += del;
            }
        }
        #endregion
        #endregion
    }
}
