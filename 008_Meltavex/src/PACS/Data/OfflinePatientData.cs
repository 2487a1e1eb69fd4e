/*
 * Holds patient, study, series and dataset records in memory for a data source with no server
 * behind it, with images read from and written to a local DICOM cache. Records come in two ways.
 * The folder constructor deserializes three XML lists, and ProcessFile reads tags from one DICOM
 * file at a time and creates or extends the matching study, series and dataset entries. Save
 * writes the three lists back under the same file names. Queries run over the lists while holding
 * a lock on the list they read, and each list is its own lock object. Image lookups go through the
 * cache folder, where an image is stored directly or named by a companion ".LINK" file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.PACS.Services;
using Meltavex.Libraries;
using System.Collections.Generic;
using Meltavex.Libraries.Dicom;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Answers the ClientPatientData overrides from the three in-memory lists and the file cache.
    /// The extra public members ProcessFile, UpdateStudyModalities, UpdateReportStatusForStudy and
    /// Save let a caller build, correct and persist the data.
    /// </summary>
    public class OfflinePatientData : ClientPatientData
    {
        /// <summary>
        /// Modalities that CanComeFromAnApp rejects. The comparison ignores case and includes the
        /// empty string, so a study modality of "", "sr" or "PR" can be replaced by
        /// UpdateStudyModalities.
        /// </summary>
        private static string[] SILLY_MODALITIES = new string[] { "", "OT", "SR", "SC", "PR", "DOC" };

        /// <summary>
        /// Study records; ProcessFile keeps one per StudyUID. This list, like the two below, is
        /// also the object locked around reads and updates of it, so other code touching it from
        /// several threads should lock it the same way.
        /// </summary>
        private List<PatientStudyInfo> _PatientStudyInfo = new List<PatientStudyInfo>();
        /// <summary>
        /// Series records, linked to studies by StudyUID; ReadSeries expects at most one entry per
        /// SeriesUID.
        /// </summary>
        private List<SeriesStudyInfo> _SeriesStudyInfo = new List<SeriesStudyInfo>();
        /// <summary>
        /// Dataset records, linked to series by SeriesUID; ProcessFile appends one entry for each
        /// file it processes.
        /// </summary>
        private List<DatasetsSeriesInfo> _DatasetsSeriesInfo = new List<DatasetsSeriesInfo>();

        public OfflinePatientData() : base()
        {
        }

        /// <summary>
        /// Loads the three lists from Studies.xml, Series.xml and Datasets.xml in dataFolder, the
        /// same names Save writes. FileMode.Open throws if any of the three is missing, so all must
        /// exist. Deserialized items are appended to the empty lists created by the field
        /// initializers.
        /// </summary>
        public OfflinePatientData(string dataFolder) : this()
        {
            string studiesFileName = Path.Combine(dataFolder, "Studies.xml");
            string seriesFileName = Path.Combine(dataFolder, "Series.xml");
            string datasetsFileName = Path.Combine(dataFolder, "Datasets.xml");

            var serializerStudies = new XmlSerializer(typeof(List<PatientStudyInfo>));
            using (var fs = File.Open(studiesFileName, FileMode.Open, FileAccess.Read))
            {
                _PatientStudyInfo.AddRange((List<PatientStudyInfo>)serializerStudies.Deserialize(fs));
            }
            var serializerSeries = new XmlSerializer(typeof(List<SeriesStudyInfo>));
            using (var fs = File.Open(seriesFileName, FileMode.Open, FileAccess.Read))
            {
                _SeriesStudyInfo.AddRange((List<SeriesStudyInfo>)serializerSeries.Deserialize(fs));
            }
            var serializerDatasets = new XmlSerializer(typeof(List<DatasetsSeriesInfo>));
            using (var fs = File.Open(datasetsFileName, FileMode.Open, FileAccess.Read))
            {
                _DatasetsSeriesInfo.AddRange((List<DatasetsSeriesInfo>)serializerDatasets.Deserialize(fs));
            }
        }

        /// <summary>
        /// Serializes the three lists into dataFolder and returns the written paths in the order
        /// studies, series, datasets. FileMode.Create truncates an existing file, so an earlier
        /// save is replaced rather than merged. The folder itself must already exist. The output
        /// can be reloaded with the folder constructor.
        /// </summary>
        public string[] Save(string dataFolder)
        {
            string studiesFileName = Path.Combine(dataFolder, "Studies.xml");
            string seriesFileName = Path.Combine(dataFolder, "Series.xml");
            string datasetsFileName = Path.Combine(dataFolder, "Datasets.xml");

            var serializerStudies = new XmlSerializer(typeof(List<PatientStudyInfo>));
            using (var fs = File.Open(studiesFileName, FileMode.Create))
                serializerStudies.Serialize(fs, _PatientStudyInfo);
            var serializerSeries = new XmlSerializer(typeof(List<SeriesStudyInfo>));
            using (var fs = File.Open(seriesFileName, FileMode.Create))
                serializerSeries.Serialize(fs, _SeriesStudyInfo);
            var serializerDatasets = new XmlSerializer(typeof(List<DatasetsSeriesInfo>));
            using (var fs = File.Open(datasetsFileName, FileMode.Create))
                serializerDatasets.Serialize(fs, _DatasetsSeriesInfo);

            return new string[] { studiesFileName, seriesFileName, datasetsFileName };
        }

        /// <summary>
        /// There is no connection to test, so a zero duration is returned at once and buffer and
        /// timeOut are not used.
        /// </summary>
        public override TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut)
        {
            return new TimeSpan(0);
        }

        /// <summary>
        /// Suffix of a link file. When a file named as the cache file plus this suffix exists, its
        /// first line holds the real image path relative to DicomFileSystem.Instance.BaseDirectory.
        /// </summary>
        public static readonly string FileLinkExtension = ".LINK";

        /// <summary>
        /// Full path of an image in the local cache: the patient and study cache folder combined
        /// with the file name built from modality, series and image number.
        /// </summary>
        private static string CreateCachedFileName(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            return Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(patientGroup, patientID, studyUID), DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber));
        }

        /// <summary>
        /// Points image.FileName at the cached copy of one image. The link file is checked first,
        /// so when both a link and a direct file exist the link target wins. With neither present
        /// an ApplicationException is thrown. ReadImageFile checks the two in the opposite order.
        /// </summary>
        public override void SetImagePath(DicomFile image, string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            string cacheFileName = CreateCachedFileName(patientGroup, patientID, studyUID, modality, seriesUID, imageNumber);
            string linkFileName = cacheFileName + FileLinkExtension;
            if (File.Exists(linkFileName))
            {
                // The first line of the link, trimmed of whitespace, is combined with
                // BaseDirectory. Path.Combine returns the second part unchanged when it is already
                // an absolute path.
                using (var sr = new StreamReader(linkFileName, System.Text.Encoding.ASCII))
                    image.FileName = Path.Combine(DicomFileSystem.Instance.BaseDirectory, sr.ReadLine().Trim());
            }
            else if (File.Exists(cacheFileName))
            {
                image.FileName = cacheFileName;
            }
            else
                throw new ApplicationException(Strings.UnableToSetFilePath);
        }

        /// <summary>
        /// True when either the link file or the direct file exists for the image; the target named
        /// inside a link is not checked.
        /// </summary>
        public override bool IsCached(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
        {
            string cacheFileName = CreateCachedFileName(patientGroup, patientID, studyUID, modality, seriesUID, imageNumber);
            if (File.Exists(cacheFileName + FileLinkExtension) || File.Exists(cacheFileName))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the studies whose PatientID and PatientGroup both equal the identifier's values
        /// exactly. ToList runs inside the lock so the query is evaluated before the lock is
        /// released. The returned list is new, but it holds the same study objects as the store, so
        /// later changes to them show through it.
        /// </summary>
        public override List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
        {
            lock (_PatientStudyInfo)
            {
                return
                    _PatientStudyInfo
                    .Cast<PatientStudyInfo>()
                    .Where(ps => ps.PatientID == patientID.PatientID && ps.PatientGroup == patientID.PatientGroup)
                    .ToList();
            }
        }

        public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Passes only the primary study to GetOlderRelatedStudies; relatedStudyCriteria is not
        /// used.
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
            get
            {
                return (PatientDataFilters)0xFFFFFFE0u;
            }
        }

        public override StudyFields SupportedFields
        {
            get
            {
                return (StudyFields)0xFFFFFFC0u;
            }
        }

        /// <summary>
        /// Adds one condition for each filter field that is not null, so every given condition must
        /// hold. A null field, or an empty PatientGroup collection, places no restriction. For
        /// example, with PatientID and HasReport = true set and every other field null, the result
        /// is the studies that match the PatientID pattern and have a report. Both date and birth
        /// bounds are inclusive.
        /// </summary>
        public override List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
        {
            lock (_PatientStudyInfo)
            {
                // The query is deferred, and the lambdas below read filter only when it runs. The
                // ToList at the end of this lock is what scans the list, which is why it must stay
                // inside the lock.
                var query = from psInfo in _PatientStudyInfo.AsQueryable() select psInfo;
                if (filter.PatientID != null)
                {
                    query = query.WhereLike(ps => ps.PatientID, filter.PatientID);
                }
                if (filter.StudyID != null)
                {
                    query = query.WhereLike(ps => ps.StudyID, filter.StudyID);
                }
                if (filter.Accession != null)
                {
                    query = query.WhereLike(ps => ps.Accession, filter.Accession);
                }
                if (filter.PatientGroup != null && filter.PatientGroup.Count() > 0)
                {
                    query = query.Where(ps => filter.PatientGroup.Contains(ps.PatientGroup));
                }
                if (filter.Institution != null)
                {
                    query = query.WhereLike(ps => ps.Institution, filter.Institution);
                }
                if (filter.StudyDateRangeStart != null)
                {
                    query = query.Where(ps => ps.StudyDate >= filter.StudyDateRangeStart);
                }
                if (filter.StudyDateRangeEnd != null)
                {
                    query = query.Where(ps => ps.StudyDate <= filter.StudyDateRangeEnd);
                }
                // Unlike PatientGroup, a StudyModalities collection that is empty but not null is
                // still applied, and then it matches no study.
                if (filter.StudyModalities != null)
                {
                    query = query.Where(ps => filter.StudyModalities.Contains(ps.Modality));
                }
                if (filter.StudyAnatomicalArea != null)
                {
                    query = query.WhereLike(ps => ps.AnatomicalArea, filter.StudyAnatomicalArea);
                }
                if (filter.HasKeyImages != null)
                {
                    query = query.Where(ps => ps.HasKeyImages == filter.HasKeyImages.Value);
                }
                if (filter.HasReport != null)
                {
                    query = query.Where(ps => ps.HasReport == filter.HasReport.Value);
                }
                if (filter.PatientLastName != null)
                {
                    query = query.WhereLike(ps => ps.LastName, filter.PatientLastName);
                }
                if (filter.PatientFirstName != null)
                {
                    query = query.WhereLike(ps => ps.FirstName, filter.PatientFirstName);
                }
                if (filter.BirthDateRangeStart != null)
                {
                    query = query.Where(ps => ps.BirthTime >= filter.BirthDateRangeStart);
                }
                if (filter.BirthDateRangeEnd != null)
                {
                    query = query.Where(ps => ps.BirthTime <= filter.BirthDateRangeEnd);
                }
                if (filter.PatientGender != null)
                {
                    query = query.Where(ps => ps.Gender == filter.PatientGender);
                }

                return query.ToList();
            }
        }

        /// <summary>
        /// Returns null instead of a list, so callers must check for null. RetrieveDicomFiles,
        /// RetrieveDicomFile and GetImageChunk below also return null.
        /// </summary>
        public override List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
        {
            return null;
        }

        /// <summary>
        /// The critical findings operations here and below are not available offline; each throws
        /// NotImplementedException with a message saying so.
        /// </summary>
        public override void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID)
        {
            throw new NotImplementedException("Storing Critical Findings to Datasets is not supported for offline data sources.");
        }

        public override void DeleteDatasetCriticalFinding(string instanceUID, string finding)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported for offline data sources.");
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported for offline data sources.");
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding)
        {
            throw new NotImplementedException("Selecting Critical Findings is not supported for offline data sources.");
        }

        public override void DeleteDatasetCriticalFindings(string instanceUID)
        {
            throw new NotImplementedException("Deleting Critical Findings is not supported for offline data sources.");
        }

        public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID)
        {
            throw new NotImplementedException("Retrieving Critical Findings is not supported for offline data sources.");
        }

        public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID)
        {
            throw new NotImplementedException("Retrieving Critical Findings is not supported for offline data sources.");
        }

        /// <summary>
        /// The worklist operations and GetReport throw NotSupportedException with a message naming
        /// the source type that supports them. The other unsupported members throw
        /// NotImplementedException instead, so a caller catching one exception type will not catch
        /// the other.
        /// </summary>
        public override List<PatientStudyInfo> ReadWorklist()
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void AssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void UnAssignWorklistStudy(WorklistStudy study)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        public override void ClearAssignedWorklist(int userID)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Single-study reads and updates are not implemented. After loading, study records change
        /// only through ProcessFile, UpdateStudyModalities and UpdateReportStatusForStudy.
        /// </summary>
        public override StudyInfo ReadStudy(string studyUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudy(string studyUID, bool hasKeyImages, bool isTeachingFile)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyFlags(string studyUID, Meltavex.PACS.Services.DTOs.StudyFlagsInfo studyFlagsInfo)
        {
            throw new NotImplementedException();
        }

        public override void UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Meltavex.PACS.Services.Study newStudy)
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
        /// Collects each distinct Institution value, including null if some study has none. Default
        /// string equality is ordinal and case-sensitive, so "Clinic" and "clinic" are listed
        /// separately. Distinct is deferred, so the list is built before the lock is released.
        /// </summary>
        public override List<string> ReadDistinctStudyInstitutions()
        {
            lock (_PatientStudyInfo)
            {
                var query = (from PatientStudyInfo ps in _PatientStudyInfo select ps.Institution).Distinct();
                return ConvertIntoList(query);
            }
        }

        /// <summary>
        /// Works like ReadDistinctStudyInstitutions, over PatientGroup instead of Institution.
        /// </summary>
        public override List<string> ReadDistinctPatientGroups()
        {
            lock (_PatientStudyInfo)
            {
                var query = (from PatientStudyInfo ps in _PatientStudyInfo select ps.PatientGroup).Distinct();
                return ConvertIntoList(query);
            }

        }

        /// <summary>
        /// There is no per-user restriction, so every patient group is returned.
        /// </summary>
        public override List<string> ReadDistinctPatientGroupsForUser()
        {
            return ReadDistinctPatientGroups();
        }

        public override void InsertStudyPassword(string studyUID, string password, DateTime expiration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null when no series has the UID. SingleOrDefault throws
        /// InvalidOperationException if two entries share it, which ProcessFile avoids by extending
        /// an existing series instead of adding another.
        /// </summary>
        public override SeriesStudyInfo ReadSeries(string seriesUID)
        {
            lock (_SeriesStudyInfo)
            {
                return
                    _SeriesStudyInfo
                    .Where(d => d.SeriesUID == seriesUID)
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Copies the matching series into a new list inside the lock, in the order they were
        /// added.
        /// </summary>
        public override List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
        {
            lock (_SeriesStudyInfo)
            {
                List<SeriesStudyInfo> list = new List<SeriesStudyInfo>();

                foreach (var series in _SeriesStudyInfo.Where(d => d.StudyUID == studyUID))
                {
                    list.Add(series);
                }

                return list;
            }
        }

        public override void DeleteSeries(string seriesUID)
        {
            throw new NotImplementedException();
        }

        public override void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A dataset is found by series UID plus instance number. The result is null when there is
        /// no match, and InvalidOperationException is thrown when the same pair occurs twice, as it
        /// does after one file is processed twice.
        /// </summary>
        public override DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber)
        {
            lock (_DatasetsSeriesInfo)
            {
                return
                    _DatasetsSeriesInfo
                    .Where(d => d.SeriesUID == seriesUID && d.InstanceNumber == instanceNumber)
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Returns all datasets of the series in insertion order, materialized inside the lock.
        /// </summary>
        public override List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
        {
            lock (_DatasetsSeriesInfo)
            {
                return
                    _DatasetsSeriesInfo
                    .Where(d => d.SeriesUID == seriesUID)
                    .ToList();
            }
        }

        public override void UpdateDatasetInstanceUID(long dataset, string instanceUID)
        {
            throw new NotImplementedException();
        }

        public override string[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality)
        {
            return null;
        }

        public override string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion)
        {
            return null;
        }

        /// <summary>
        /// Reads the whole cached image into memory. The direct cache file is tried first;
        /// otherwise the link file is opened, so when neither exists the StreamReader constructor
        /// throws FileNotFoundException. The path is built the same way as in CreateCachedFileName.
        /// </summary>
        public override byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached)
        {
            // Always true: this method has no path that fetches the image from anywhere else.
            cached = true;

            string cacheFileName = Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(datasetId.PatientGroup, datasetId.PatientID, datasetId.StudyUID),
                DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum));

            byte[] buffer = null;
            if (File.Exists(cacheFileName))
            {
                // FileShare.None denies every other open of the file, reads included, until this
                // stream is closed.
                using (var fs = new FileStream(cacheFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
            else
            {
                // The link's first line, trimmed, is resolved against BaseDirectory just as in
                // SetImagePath, and the target is then read like a direct file.
                using (StreamReader sr = new StreamReader(cacheFileName + FileLinkExtension, System.Text.Encoding.ASCII))
                {
                    cacheFileName = Path.Combine(DicomFileSystem.Instance.BaseDirectory, sr.ReadLine().Trim());
                }
                using (var fs = new FileStream(cacheFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
        }

        public override byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk)
        {
            return null;
        }

        /// <summary>
        /// Writes the image to the direct cache path that IsCached, SetImagePath and ReadImageFile
        /// look up, creating the patient and study folder first. The in-memory lists are not
        /// updated, so the image appears in queries only after ProcessFile is run on the saved
        /// file. Any failure is rethrown as ApplicationException with the original as its inner
        /// exception.
        /// </summary>
        public override void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, DicomFile file)
        {
            try
            {
                string filename = DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber);
                string folder = DicomFileSystem.Instance.CreateCacheFolderName(patientGroup, patientID, studyUID);
                // CreateDirectory also creates missing parent folders and does nothing when the
                // folder already exists.
                Directory.CreateDirectory(folder);
                file.SaveAs(Path.Combine(folder, filename));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Strings.OfflinePatientData0011, ex);
            }
        }

        /// <summary>
        /// Follows the same steps as the SaveImageFile overload above, for the other DicomFile
        /// type.
        /// </summary>
        public override void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file)
        {
            try
            {
                string filename = DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber);
                string folder = DicomFileSystem.Instance.CreateCacheFolderName(patientGroup, patientID, studyUID);
                Directory.CreateDirectory(folder);
                file.SaveAs(Path.Combine(folder, filename));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Strings.OfflinePatientData0011, ex);
            }
        }

        public override void SaveReport(PatientStudyInfo patientStudyInfo, string report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        public override void SaveReport(PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType)
        {
            throw new NotImplementedException();
        }

        public override Image GetDatasetThumbnail(string sopInstanceUID, System.Drawing.Size size = new Size())
        {
            throw new NotImplementedException();
        }

        public override Image GetSeriesThumbnail(string seriesInstanceUID, System.Drawing.Size size = new Size())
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

        public override PACS.Services.DTOs.PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID)
        {
            throw new NotImplementedException();
        }

        public override void InsertPreliminaryReport(PACS.Services.DTOs.PreliminaryReportInfo prelimInfo)
        {
            throw new NotImplementedException();
        }

        public override string GetCustomPreliminaryResults()
        {
            throw new NotImplementedException();
        }

        public override void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            throw new NotImplementedException();
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId)
        {
            throw new NotImplementedException();
        }

        public override void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
        {
            throw new NotImplementedException();
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId)
        {
            throw new NotImplementedException();
        }

        public override PACS.Services.DTOs.SearchFilterOverrideInfo[] GetAllFilterOverrides()
        {
            throw new NotImplementedException();
        }

        public override void InsertOrUpdateSearchFilterOverride(PACS.Services.DTOs.SearchFilterOverrideInfo filterOverrideInfo)
        {
            throw new NotImplementedException();
        }

        public override void RemoveSearchFilterOverride(int filterOverrideId)
        {
            throw new NotImplementedException();
        }

        public override Meltavex.PACS.Services.ReportData GetReport(Meltavex.PACS.Services.ReportIdentifier reportIdentifier)
        {
            throw new NotSupportedException(String.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
        }

        /// <summary>
        /// Adds one DICOM file to the in-memory records in two phases. First every needed tag is
        /// read into locals; then the study, series and dataset lists are updated in that order,
        /// each under its own lock. Errors in either phase are rethrown as ApplicationException
        /// carrying the file name. The three updates are not one atomic step: if a later one fails,
        /// the earlier ones stay applied.
        /// </summary>
        public void ProcessFile(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException(Strings.OfflinePatientData0012, filename);

            Meltavex.Instrumentation.Logging.Default.Verbose(String.Format(Strings.OfflinePatientData0013, Path.GetFileName(filename)));

            // These locals are passed by reference to the dataset getters below, and their initial
            // values are what gets stored for any tag whose getter leaves the argument unchanged.
            // For example, numFrames starts at 1, so such a file adds one image to the counts.
            string lastName = "";
            string firstName = "";
            string patientID = null;
            DateTime birthTime = DateTime.MinValue;
            string patientSex = "";
            string seriesModality = null;
            string seriesUID = null;
            string institution = "";
            string siteCode = "";
            string patientGroup = "";
            string studyID = null;
            string studyUID = null;
            string accession = "";
            DateTime studyDate = DateTime.Now;
            string anatomicalArea = "";
            string physicianFirstName = "";
            string physicianLastName = "";
            string radFirstName = "";
            string radLastName = "";

            string seriesID = "";
            string seriesDescription = "";
            long instanceRef = 0;
            int echoNumber = 1;
            int instanceNum = -1;
            int numFrames = 1;
            string instanceUID = "";
            bool isTeachingFile = false;
            bool isStudyOfInterest = false;
            bool hasKeyImages = false;
            DicomDataset.DatasetType seriesType = 0;

            try
            {
                using (var ds = new DicomFile(filename, Meltavex.Dicom.RequiredTags.Dataset))
                {
                    ds.Close(true);

                    // GetName results are used as the first name at index 0 and the last name at
                    // index 1, for the patient, the referring physician and the reading physician
                    // alike.
                    string[] patientName = ds.GetName(DicomDataset.Tag.PATIENT_NAME);
                    firstName = patientName[0];
                    lastName = patientName[1];
                    string[] physicianName = ds.GetName(DicomDataset.Tag.REFERRING_PHYSICIAN);
                    physicianFirstName = physicianName[0];
                    physicianLastName = physicianName[1];
                    string[] radName = ds.GetName(DicomDataset.Tag.PHYSICIAN_READING_STUDY);
                    radFirstName = radName[0];
                    radLastName = radName[1];

                    ds.GetString(DicomDataset.Tag.PATIENT_ID, ref patientID);
                    ds.GetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, ref birthTime);
                    ds.GetString(DicomDataset.Tag.PATIENT_GENDER, ref patientSex);
                    ds.GetString(DicomDataset.Tag.MODALITY, ref seriesModality);
                    // The patient group comes from the other patient IDs tag, and further down the
                    // study description is stored as the anatomical area.
                    ds.GetString((DicomDataset.Tag)Meltavex.Common.DicomData.VrDictionary.Tags.OtherPatientIds, ref patientGroup);
                    ds.GetString(DicomDataset.Tag.NR_SITE_CODE, ref siteCode);
                    ds.GetString(DicomDataset.Tag.STUDY_ID, ref studyID);
                    ds.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID, ref studyUID);
                    ds.GetDate(DicomDataset.Tag.STUDY_DATE, ref studyDate);
                    ds.GetString(DicomDataset.Tag.INSTITUTION_NAME, ref institution);
                    ds.GetString(DicomDataset.Tag.ACCESSION_NUMBER, ref accession);
                    ds.GetString(DicomDataset.Tag.STUDY_DESCRIPTION, ref anatomicalArea);
                    ds.GetDate(DicomDataset.Tag.STUDY_TIME, ref studyDate);
                    ds.GetString(DicomDataset.Tag.SERIES_NUMBER, ref seriesID);
                    ds.GetString(DicomDataset.Tag.SERIES_DESCRIPTION, ref seriesDescription);
                    ds.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref seriesUID);
                    ds.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref instanceNum);
                    ds.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref instanceUID);
                    ds.GetBool(DicomDataset.Tag.NR_TEACHING_FILE_FLAG, ref isTeachingFile);
                    ds.GetBool((DicomDataset.Tag)DicomDataset.OldMeltavexTag.NR_STUDY_OF_INTEREST, ref isStudyOfInterest);
                    ds.GetBool(DicomDataset.Tag.NR_KEY_IMAGE_FLAG, ref hasKeyImages);
                    ds.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);
                    ds.GetInteger(DicomDataset.Tag.ECHO_NUMBERS, ref echoNumber);
                    seriesType = ds.Type;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format(Strings.OfflinePatientData0018, Path.GetFileName(filename)), ex);
            }

            try
            {
                lock (_PatientStudyInfo)
                {
                    // A study is matched by StudyUID alone. When it already exists, this file's
                    // patient, date and other study fields are ignored and only its frame count is
                    // added.
                    PatientStudyInfo studyInfo = _PatientStudyInfo.Find(delegate (PatientStudyInfo psInfo)
                    {
                        return psInfo.StudyUID == studyUID;
                    }
                    );
                    // The new study takes its modality from this first file, which may be one of
                    // SILLY_MODALITIES and is later corrected by UpdateStudyModalities. Fields
                    // with no offline source get fixed values: zero user IDs, null user names,
                    // HasReport false and Status New.
                    if (studyInfo == null)
                    {
                        int centerNum = -1;
                        string centerName = "";

                        _PatientStudyInfo.Add(new PatientStudyInfo()
                        {
                            PatientID = patientID,
                            LastName = lastName,
                            FirstName = firstName,
                            BirthTime = birthTime,
                            Gender = patientSex,
                            StudyUID = studyUID,
                            StudyID = studyID,
                            Accession = accession,
                            SiteCode = siteCode,
                            Institution = institution,
                            StudyDate = studyDate,
                            Modality = seriesModality,
                            AnatomicalArea = anatomicalArea,
                            RadiologistID = 0,
                            StudiesPhysicianID = 0,
                            HasKeyImages = hasKeyImages,
                            HasCriticalFindings = false,
                            IsTeachingFile = isTeachingFile,
                            IsStudyOfInterest = isStudyOfInterest,
                            HasReport = false,
                            Status = (int)StudyStatus.New,
                            CurrentUser = 0,
                            NumImages = numFrames,
                            RadiologistUserName = null,
                            RadiologistFirstName = radFirstName,
                            RadiologistLastName = radLastName,
                            PhysicianUserName = null,
                            PhysicianFirstName = physicianFirstName,
                            PhysicianLastName = physicianLastName,
                            CurrentUserUserName = null,
                            CurrentUserFirstName = null,
                            CurrentUserLastName = null,
                            Custom1 = null,
                            Custom2 = null,
                            Custom3 = null,
                            Comments = null,
                            ProcedureStatus = 0,
                            Priority = 0,
                            IsValid = false,
                            PatientGroup = patientGroup,
                            FacilityID = centerNum,
                            FacilityName = centerName,
                            AssignedTo = -1,
                            AssignedToDate = DateTime.MinValue,
                            AssignedToUserName = ""
                        });
                    }
                    else
                    {
                        // NumImages counts frames, not files. A study created from a 3-frame file
                        // and then given a 2-frame file reaches 5. A null count is treated as 0
                        // before adding.
                        studyInfo.NumImages = (studyInfo.NumImages ?? 0) + numFrames;
                    }
                }

                lock (_SeriesStudyInfo)
                {
                    // Series are matched by SeriesUID only. If the UID were already present twice,
                    // SingleOrDefault would throw, and the error would surface as the wrapped
                    // ApplicationException.
                    var series = _SeriesStudyInfo.Where(d => d.SeriesUID == seriesUID).SingleOrDefault();
                    if (series == null)
                    {
                        series = (new SeriesStudyInfo
                        {
                            SeriesUID = seriesUID,
                            SeriesID = seriesID,
                            ModifiedDate = DateTime.Now,
                            Modality = seriesModality,
                            Description = seriesDescription,
                            NumImages = numFrames,
                            IsKeyImages = hasKeyImages,
                            Manufacturer = null,
                            StudyUID = studyUID,
                            Type = (byte)seriesType,
                            HasCriticalFindings = false
                        });
                        _SeriesStudyInfo.Add(series);
                    }
                    else
                    {
                        // Frames accumulate here the same way as in the study count above.
                        series.NumImages = series.NumImages + numFrames;
                    }
                }

                lock (_DatasetsSeriesInfo)
                {
                    try
                    {
                        // A dataset is appended for every processed file without looking for an
                        // existing entry. Processing the same file twice therefore adds a
                        // duplicate and counts its frames again in both the study and the series.
                        _DatasetsSeriesInfo.Add(
                            new DatasetsSeriesInfo()
                            {
                                InstanceUID = instanceUID,
                                Series = instanceRef,
                                InstanceNumber = instanceNum,
                                ModifiedDate = DateTime.Now,
                                Version = 0,
                                HasVoiceAnnotation = false,
                                SeriesUID = seriesUID,
                                FileSize = 0,
                                StorageReference = null
                            }
                        );
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format(Strings.OfflinePatientData0019, Path.GetFileName(filename)), ex);
            }
        }

        /// <summary>
        /// True when modality is not one of SILLY_MODALITIES under a case-insensitive comparison:
        /// "CT" gives true, while "ot" and "" give false.
        /// </summary>
        private bool CanComeFromAnApp(string modality)
        {
            return !Array.Exists(SILLY_MODALITIES,
                delegate (string m)
                {
                    return modality.Equals(m, StringComparison.InvariantCultureIgnoreCase);
                }
            );
        }

        /// <summary>
        /// For each study whose modality is one of SILLY_MODALITIES, takes the modality of the
        /// first series of that study, in list order, that is not. A study whose series all have
        /// such modalities keeps its value. For example, a study stored as "SR" with series "SR"
        /// then "MR" becomes "MR". Running this after a batch of ProcessFile calls corrects the
        /// modality ProcessFile copied from each study's first file. The study list lock is taken
        /// before the series lock.
        /// </summary>
        public void UpdateStudyModalities()
        {
            lock (_PatientStudyInfo)
            {
                foreach (var study in _PatientStudyInfo)
                {
                    // The modality from the original image can't be an application state, and the first series image should contain the modality!
                    if (!CanComeFromAnApp(study.Modality))
                    {
                        lock (_SeriesStudyInfo)
                        {
                            var seriesInfos =
                                _SeriesStudyInfo.Where(d => d.StudyUID == study.StudyUID && CanComeFromAnApp(d.Modality))
                                    .ToArray();

                            if (seriesInfos.Length != 0)
                                study.Modality = seriesInfos[0].Modality;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets HasReport on the first study with this UID and does nothing when no study matches.
        /// </summary>
        public void UpdateReportStatusForStudy(string studyUID, bool hasReport)
        {
            var studies = _PatientStudyInfo.Cast<PatientStudyInfo>().Where(d => d.StudyUID == studyUID);
            if (studies.Count() > 0)
                studies.First().HasReport = hasReport;
        }

        /// <summary>
        /// Copies any string sequence into a new list, which forces a deferred query to run at the
        /// call. That is why callers invoke it while still holding their lock.
        /// </summary>
        private List<string> ConvertIntoList(IEnumerable<string> query)
        {
            List<string> list = new List<string>();
            foreach (string item in query)
            {
                list.Add(item);
            }
            return list;
        }
    }
}
