/*
 * Presents the contents of a DICOMDIR index file as a read-only patient data source. The
 * constructor walks the directory record sequence once and fills three in-memory lists (studies,
 * series, image datasets), plus a map from generated image file names to paths on disk. Query
 * methods then read only those lists, each under a lock on the list it reads. Image lookups
 * (SetImagePath, IsCached, ReadImageFile) rebuild a key with
 * DicomFileSystem.Instance.CreateFileName from modality, series UID and instance number, and find
 * a file only if that key equals the one stored during loading. Write, update, worklist, report,
 * thumbnail and critical-finding calls throw NotImplementedException or NotSupportedException.
 */
using Meltavex.Libraries;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Services.DTOs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Strings = Meltavex.PACS.Data.Strings;

namespace ClientServicesDLL.Data.Offline
{
	/// <summary>
	/// All data is loaded during construction and never re-read from the DICOMDIR, so the lists
	/// reflect the file as it was when the object was created.
	/// </summary>
	internal class DicomDirPatientData : ClientPatientData
	{
		/// <summary>
		/// Path of the DICOMDIR itself. TestConnection only checks that this file still exists.
		/// </summary>
		private string dicomDirFilePath;

		/// <summary>
		/// Copied from the file-set identification module during loading.
		/// </summary>
		private string fileSetId;

		private string specificCharacterSet;

		/// <summary>
		/// Cleared and refilled with the file-set descriptor file ID components each time
		/// LoadDicomDirectory runs.
		/// </summary>
		private List<string> fileSetDescriptorFileIds = new List<string>();

		/// <summary>
		/// Holds one entry per STUDY record, and is also the lock object for every study query
		/// below.
		/// </summary>
		private List<PatientStudyInfo> patientStudies = new List<PatientStudyInfo>();

		/// <summary>
		/// Holds one entry per SERIES record, linked to its study by StudyUID. Also the lock object
		/// for series reads.
		/// </summary>
		private List<SeriesStudyInfo> seriesStudies = new List<SeriesStudyInfo>();

		/// <summary>
		/// Holds one entry per distinct IMAGE record, linked to its series by SeriesUID and
		/// identified within that series by InstanceNumber. Loading reads this list back through
		/// ReadDataset to detect instance numbers that are already taken.
		/// </summary>
		private List<DatasetsSeriesInfo> datasets = new List<DatasetsSeriesInfo>();

		/// <summary>
		/// Maps a CreateFileName key (modality, series UID, instance number) to the path of the
		/// referenced image file. Entries are added with Dictionary.Add, so a key that already
		/// exists throws ArgumentException during loading.
		/// </summary>
		private Dictionary<string, string> imageFilePaths = new Dictionary<string, string>();

		/// <summary>
		/// Used as both SiteCode and PatientGroup of every loaded study, so all studies from one
		/// DICOMDIR fall into a single patient group with this name.
		/// </summary>
		private static string dicomDirSiteCode = "DICOMDIR";

		/// <summary>
		/// Loading runs synchronously here and nothing catches its exceptions, so any failure while
		/// parsing the DICOMDIR propagates out of the constructor.
		/// </summary>
		public DicomDirPatientData(string dicomDirFilePath)
		{
			this.dicomDirFilePath = dicomDirFilePath;
			this.LoadDicomDirectory(dicomDirFilePath);
		}

		/// <summary>
		/// Reachability means only that the file exists. A missing DICOMDIR throws
		/// FileNotFoundException; otherwise a zero round-trip time is returned. The buffer and
		/// timeOut arguments are not used.
		/// </summary>
		public override TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut)
		{
			if (!File.Exists(this.dicomDirFilePath))
			{
				throw new FileNotFoundException(null, this.dicomDirFilePath);
			}
			return new TimeSpan(0L);
		}

		/// <summary>
		/// Looks up the path recorded at load time. The key must match exactly, so modality, series
		/// UID and image number must equal the IMAGE record's series values and its final, possibly
		/// renumbered, instance number.
		/// </summary>
		public override void SetImagePath(Meltavex.Libraries.Dicom.DicomFile image, string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
		{
			string fileName = DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber);
			if (!this.imageFilePaths.ContainsKey(fileName))
			{
				// An image that was not listed in the DICOMDIR cannot be located, so setting its
				// path fails.
				throw new ApplicationException(Strings.UnableToSetFilePath);
			}
			image.FileName = this.imageFilePaths[fileName];
		}

		/// <summary>
		/// Here "cached" means listed in the DICOMDIR with a recorded path. The patientGroup,
		/// patientID and studyUID arguments play no part in the answer.
		/// </summary>
		public override bool IsCached(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber)
		{
			string fileName = DicomFileSystem.Instance.CreateFileName(modality, seriesUID, imageNumber);
			return this.imageFilePaths.ContainsKey(fileName);
		}

		public override PatientDataFilters SupportedFilters
		{
			get
			{
				// The same constant mask is returned for every instance, whatever was loaded.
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
		/// Matches patient ID and patient group exactly and case-sensitively. Every loaded study
		/// has the group DICOMDIR, so a request with any other group returns an empty list.
		/// </summary>
		public override List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID)
		{
			List<PatientStudyInfo> result;
			lock (this.patientStudies)
			{
				result = (from ps in (from PatientStudyInfo ps in this.patientStudies
				where ps.PatientID == patientID.PatientID && ps.PatientGroup == patientID.PatientGroup
				select ps)
				select ps).ToList<PatientStudyInfo>();
			}
			return result;
		}

		public override PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Delegates to the base class with the primary study only; relatedStudyCriteria is not
		/// passed on.
		/// </summary>
		public override List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria)
		{
			return base.GetOlderRelatedStudies(primaryStudy);
		}

		public override List<PatientStudyInfo> ReadStudiesByUID(string studyUID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Builds one IQueryable over the in-memory study list and narrows it one criterion at a
		/// time. Each non-null field or set nullable adds an AND condition, and nothing is
		/// evaluated until ToList, which still runs inside the lock. Text fields go through
		/// WhereLike, while group, modality, flags and gender are compared exactly.
		/// </summary>
		public override List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter)
		{
			if (filter.StudyModalities != null && filter.StudyModalities[0] != null)
			{
			}
			object obj = this.patientStudies;
			lock (obj)
			{
				// AsQueryable over a List evaluates the expression trees in memory, so WhereLike
				// and the lambdas run against the loaded objects.
				IQueryable<PatientStudyInfo> query = from psInfo in this.patientStudies.AsQueryable<PatientStudyInfo>() select psInfo;
				if (filter.PatientID != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.PatientID, filter.PatientID);
				}
				if (filter.StudyID != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.StudyID, filter.StudyID);
				}
				if (filter.Accession != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.Accession, filter.Accession);
				}
				if (filter.PatientGroup != null)
				{
					// A null or empty group list applies no restriction. Otherwise the study's
					// group must be one of the listed values, and every loaded study has the group
					// DICOMDIR.
					if (filter.PatientGroup.Count<string>() > 0)
					{
						query = from ps in query
						where filter.PatientGroup.Contains(ps.PatientGroup)
						select ps;
					}
				}
				if (filter.Institution != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.Institution, filter.Institution);
				}
				// Both date bounds are inclusive, and either one may be set alone.
				if (filter.StudyDateRangeStart.HasValue)
				{
					query = from ps in query
					where ps.StudyDate >= filter.StudyDateRangeStart
					select ps;
				}
				if (filter.StudyDateRangeEnd.HasValue)
				{
					query = from ps in query
					where ps.StudyDate <= filter.StudyDateRangeEnd
					select ps;
				}
				// Loaded studies always have Modality set to an empty string, so any modality list
				// without an empty entry excludes every study from this source.
				if (filter.StudyModalities != null)
				{
					query = from ps in query
					where ((IEnumerable<string>)filter.StudyModalities).Contains(ps.Modality)
					select ps;
				}
				if (filter.StudyAnatomicalArea != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.AnatomicalArea, filter.StudyAnatomicalArea);
				}
				// HasKeyImages, IsTeachingFile, IsStudyOfInterest and HasReport are false on every
				// loaded study, so asking for true on any of them returns nothing.
				if (filter.HasKeyImages.HasValue)
				{
					query = from ps in query
					where ps.HasKeyImages == filter.HasKeyImages.Value
					select ps;
				}
				if (filter.IsTeachingFile.HasValue)
				{
					query = from ps in query
					where ps.IsTeachingFile == filter.IsTeachingFile.Value
					select ps;
				}
				if (filter.IsStudyOfInterest.HasValue)
				{
					query = from ps in query
					where ps.IsStudyOfInterest == filter.IsStudyOfInterest.Value
					select ps;
				}
				if (filter.HasReport.HasValue)
				{
					query = from ps in query
					where ps.HasReport == filter.HasReport.Value
					select ps;
				}
				if (filter.PatientLastName != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.LastName, filter.PatientLastName);
				}
				if (filter.PatientFirstName != null)
				{
					query = query.WhereLike((PatientStudyInfo ps) => ps.FirstName, filter.PatientFirstName);
				}
				// Loaded studies carry DateTime.MinValue as BirthTime. Any start bound later than
				// that excludes them all, while any end bound keeps them.
				if (filter.BirthDateRangeStart.HasValue)
				{
					query = from ps in query
					where ps.BirthTime >= filter.BirthDateRangeStart
					select ps;
				}
				if (filter.BirthDateRangeEnd.HasValue)
				{
					query = from ps in query
					where ps.BirthTime <= filter.BirthDateRangeEnd
					select ps;
				}
				// Gender is stored as an empty string, so only an empty PatientGender matches a
				// loaded study.
				if (filter.PatientGender != null)
				{
					query = from ps in query
					where ps.Gender == filter.PatientGender
					select ps;
				}
				return query.ToList<PatientStudyInfo>();
			}
		}

		public override List<StudyDicomDetails> ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs)
		{
			// This source does not offer the operation; the message names the one source type that
			// supports it.
			throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
		}

		public override List<PatientStudyInfo> ReadWorklist()
		{
			throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
		}

		public override void AssignWorklistStudy(WorklistStudy study)
		{
			throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
		}

		public override void UnAssignWorklistStudy(WorklistStudy study)
		{
			throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
		}

		public override void ClearAssignedWorklist(int userID)
		{
			throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, DataSource.SourceType.NovaPacs.ToString()));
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
		/// Every loaded study has an empty Institution, so the result is a single empty string when
		/// any study was loaded and an empty list otherwise.
		/// </summary>
		public override List<string> ReadDistinctStudyInstitutions()
		{
			List<string> result;
			lock (this.patientStudies)
			{
				result = this.ToStringList((from ps in this.patientStudies
				select ps.Institution).Distinct<string>());
			}
			return result;
		}

		/// <summary>
		/// The result is the single group DICOMDIR when at least one study was loaded, else an
		/// empty list.
		/// </summary>
		public override List<string> ReadDistinctPatientGroups()
		{
			List<string> result;
			lock (this.patientStudies)
			{
				result = this.ToStringList((from ps in this.patientStudies
				select ps.PatientGroup).Distinct<string>());
			}
			return result;
		}

		/// <summary>
		/// No per-user restriction exists here, so the user variant returns all groups.
		/// </summary>
		public override List<string> ReadDistinctPatientGroupsForUser()
		{
			return this.ReadDistinctPatientGroups();
		}

		public override void InsertStudyPassword(string studyUID, string password, DateTime expiration)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// SingleOrDefault returns null for an unknown UID and throws InvalidOperationException if
		/// the DICOMDIR listed the same series UID twice.
		/// </summary>
		public override global::Meltavex.PACS.Services.SeriesStudyInfo ReadSeries(string seriesUID)
		{
			object obj = this.seriesStudies;
			global::Meltavex.PACS.Services.SeriesStudyInfo result;
			lock (obj)
			{
				result = (from ss in from SeriesStudyInfo ss in this.seriesStudies
				where ss.SeriesUID == seriesUID
				select ss
				select ss).SingleOrDefault<SeriesStudyInfo>();
			}
			return result;
		}

		/// <summary>
		/// The matches are copied into a new list before the lock is released, so callers never
		/// enumerate the shared list.
		/// </summary>
		public override List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID)
		{
			object obj = this.seriesStudies;
			List<SeriesStudyInfo> result;
			lock (obj)
			{
				List<SeriesStudyInfo> list = new List<SeriesStudyInfo>();
				foreach (SeriesStudyInfo item in from ss in this.seriesStudies
				where ss.StudyUID == studyUID
				select ss)
				{
					list.Add(item);
				}
				result = list;
			}
			return result;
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
		/// Looks up an entry by series UID and instance number. Loading keeps this pair unique by
		/// renumbering, so SingleOrDefault sees at most one entry for any pair that loading added.
		/// </summary>
		public override DatasetsSeriesInfo ReadDataset(string seriesUID, int instanceNumber)
		{
			object obj = this.datasets;
			DatasetsSeriesInfo result;
			lock (obj)
			{
				result = (from ss in from DatasetsSeriesInfo ss in this.datasets
				where ss.SeriesUID == seriesUID && ss.InstanceNumber == instanceNumber
				select ss
				select ss).SingleOrDefault<DatasetsSeriesInfo>();
			}
			return result;
		}

		/// <summary>
		/// As with series, the matches are copied into a fresh list inside the lock.
		/// </summary>
		public override List<DatasetsSeriesInfo> ReadDatasets(string seriesUID)
		{
			object obj = this.datasets;
			List<DatasetsSeriesInfo> result;
			lock (obj)
			{
				List<DatasetsSeriesInfo> list = new List<DatasetsSeriesInfo>();
				foreach (DatasetsSeriesInfo item in from ss in this.datasets
				where ss.SeriesUID == seriesUID
				select ss)
				{
					list.Add(item);
				}
				result = list;
			}
			return result;
		}

		public override void UpdateDatasetInstanceUID(long dataset, string instanceUID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// This source does not retrieve files, so this returns null.
		/// </summary>
		public override string[] RetrieveDicomFiles(string patientGroup, string patientID, string studyUID, string modality)
		{
			return null;
		}

		/// <summary>
		/// Returns an empty string rather than a path.
		/// </summary>
		public override string RetrieveDicomFile(DicomDatasetIdentifier datasetId, byte serverVersion)
		{
			return string.Empty;
		}

		/// <summary>
		/// Always reports cached as true and reads the whole file from the path recorded at load
		/// time. FileShare.None means no other handle may open the file while it is being read.
		/// </summary>
		public override byte[] ReadImageFile(DicomDatasetIdentifier datasetId, out bool cached)
		{
			cached = true;
			string path = null;
			string fileName = DicomFileSystem.Instance.CreateFileName(datasetId.SeriesModality, datasetId.SeriesUID, datasetId.ImageNum);
			if (this.imageFilePaths.ContainsKey(fileName))
			{
				path = this.imageFilePaths[fileName];
			}
			byte[] result = null;
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				result = new byte[fileStream.Length];
				fileStream.Read(result, 0, (int)fileStream.Length);
			}
			return result;
		}

		/// <summary>
		/// Chunked reads are not offered by this source, so this returns null.
		/// </summary>
		public override byte[] GetImageChunk(DicomDatasetIdentifier datasetId, int frame, int chunk)
		{
			return null;
		}

		public override void SaveImageFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Libraries.Dicom.DicomFile file)
		{
			throw new NotImplementedException();
		}

		public override void SaveDicomFile(string patientGroup, string patientID, string studyUID, string modality, string seriesUID, int imageNumber, Meltavex.Common.DicomData.DicomFile file)
		{
			throw new NotImplementedException();
		}

		public override void SaveReport(PatientStudyInfo patientStudyInfo, string report, ReportType reportType)
		{
			throw new NotImplementedException();
		}

		public override void SaveReport(PatientStudyInfo patientStudyInfo, byte[] report, ReportType reportType)
		{
			throw new NotImplementedException();
		}

		public override Image GetDatasetThumbnail(string sopInstanceUID, Size size = default(Size))
		{
			throw new NotImplementedException();
		}

		public override Image GetSeriesThumbnail(string seriesInstanceUID, Size size = default(Size))
		{
			throw new NotImplementedException();
		}

		public override void InsertOrUpdateDatasetsCriticalFindings(DatasetsCriticalFinding finding, string instanceUID)
		{
			throw new NotImplementedException();
		}

		public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string StudyUID)
		{
			throw new NotImplementedException();
		}

		public override void DeleteDatasetCriticalFinding(string instanceUID, string finding)
		{
			throw new NotImplementedException();
		}

		public override List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID)
		{
			throw new NotImplementedException();
		}

		public override void DeleteDatasetCriticalFindings(string instanceUID)
		{
			throw new NotImplementedException();
		}

		public override List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding)
		{
			throw new NotImplementedException();
		}

		public override List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID)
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

		public override void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds)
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
		/// Walks the flat directory record sequence in order and carries the most recent patient,
		/// study and series values in locals. Each STUDY is attached to the last PATIENT seen, each
		/// SERIES to the last STUDY, and each IMAGE to the last SERIES, so results depend on the
		/// DICOMDIR listing parents before their children.
		/// </summary>
		private void LoadDicomDirectory(string dicomDirPath)
		{
			DicomDirectory dicomDirectory = new DicomDirectory(dicomDirPath);
			SeriesStudyInfo seriesStudyInfo = null;
			PatientStudyInfo patientStudyInfo = null;
			try
			{
				// Clearing first ensures the descriptor list holds only the components of this
				// file.
				this.fileSetDescriptorFileIds.Clear();
				this.fileSetId = dicomDirectory.FileSetIdentification.FileSetID;
				if (dicomDirectory.FileSetIdentification.FileSetDescriptorFileID.Count > 0)
				{
					using (IEnumerator<string> enumerator = dicomDirectory.FileSetIdentification.FileSetDescriptorFileID.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							string current = enumerator.Current;
							this.fileSetDescriptorFileIds.Add(current);
						}
					}
				}
				// Only the first character set value is kept, converted to text.
				this.specificCharacterSet = dicomDirectory.FileSetIdentification.SpecificCharacterSetOfFileSetDescriptorFile[0].ToString();
				var offsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity = dicomDirectory.DirectoryInformation.OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity;
				var offsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity = dicomDirectory.DirectoryInformation.OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity;
				var fileSetConsistencyFlag = dicomDirectory.DirectoryInformation.FileSetConsistencyFlag;
				int itemCount = dicomDirectory.DirectoryInformation.DirectoryRecordSequence.ItemCount;
				DirectoryRecordSequenceIOD directoryRecordSequence = dicomDirectory.DirectoryInformation.DirectoryRecordSequence;
				// These carry the current patient, study and series between iterations. They start
				// empty, so a record that comes before any PATIENT or SERIES gets empty strings
				// for those values.
				string givenName = "";
				string familyName = "";
				string patientId = "";
				string studyUid = "";
				string seriesUid = "";
				string seriesModality = "";
				for (int i = 0; i < itemCount; i++)
				{
					string recordType = directoryRecordSequence.DirectoryRecordType(i);
					directoryRecordSequence.OffsetOfReferencedLowerLevelDirectoryEntity(i);
					directoryRecordSequence.OffsetOfTheNextDirectoryRecord(i);
					directoryRecordSequence.PrivateRecordUID(i);
					directoryRecordSequence.RecordInUseFlag(i);
					string referencedFilePath = "";
					// When the referenced-file element is missing or has no components,
					// referencedFilePath stays an empty string.
					if (((SQIOD)directoryRecordSequence).BaseElement.Exists((Meltavex.Common.DicomData.VrDictionary.Tags)0x00041500, i) && directoryRecordSequence.ReferencedFileID(i).Count > 0)
					{
						// The absolute path is built on the DICOMDIR's drive root, not its folder.
						// For example, D:\CD\DICOMDIR has root D:\; removing the trailing
						// separator gives D:, and the components IMAGES and IM0001 then produce
						// D:\IMAGES\IM0001.
						StringBuilder stringBuilder = new StringBuilder(Directory.GetDirectoryRoot(dicomDirPath));
						stringBuilder.Remove(stringBuilder.Length - 1, 1);
						foreach (string fileIdPart in directoryRecordSequence.ReferencedFileID(i))
						{
							stringBuilder.Append('\\');
							stringBuilder.Append(fileIdPart);
						}
						referencedFilePath = stringBuilder.ToString();
					}
					// Record types are compared in upper case, so "image" also matches. Any type
					// other than PATIENT, STUDY, SERIES or IMAGE falls through and is skipped.
					string recordTypeUpper = recordType.ToUpper();
					if (recordTypeUpper != null)
					{
						if (recordTypeUpper == "PATIENT")
						{
							// A PATIENT record replaces the carried patient fields and clears the
							// current study and series references.
							PatientModuleIOD patientModuleIOD = new PatientModuleIOD(directoryRecordSequence.RecordSelectionKeys(i));
							patientId = patientModuleIOD.PatientID;
							givenName = patientModuleIOD.PatientName.GivenName;
							familyName = patientModuleIOD.PatientName.FamilyName;
							seriesStudyInfo = null;
							patientStudyInfo = null;
							continue;
						}
						if (recordTypeUpper == "STUDY")
						{
							// Each STUDY becomes one PatientStudyInfo built from the carried
							// patient fields plus the study's own UID, accession number and date.
							// Almost every other field is a fixed default, and NumImages starts at
							// 0 so that IMAGE records can count up from it.
							GeneralStudyModuleIOD generalStudyModuleIOD = new GeneralStudyModuleIOD(directoryRecordSequence.RecordSelectionKeys(i));
							studyUid = (string)generalStudyModuleIOD.StudyInstanceUID;
							this.patientStudies.Add(new PatientStudyInfo
							{
								PatientID = ((patientId == null) ? "" : patientId),
								LastName = ((familyName == null) ? "" : familyName),
								FirstName = ((givenName == null) ? "" : givenName),
								BirthTime = new DateTime?(DateTime.MinValue),
								Gender = "",
								StudyUID = ((generalStudyModuleIOD.StudyInstanceUID == null) ? "" : generalStudyModuleIOD.StudyInstanceUID.ToString()),
								StudyID = "",
								Accession = ((generalStudyModuleIOD.AccessionNumber == null) ? "" : generalStudyModuleIOD.AccessionNumber),
								SiteCode = dicomDirSiteCode,
								Institution = "",
								StudyDate = generalStudyModuleIOD.StudyDateTime,
								Modality = "",
								AnatomicalArea = "",
								RadiologistID = new int?(0),
								StudiesPhysicianID = new int?(0),
								HasKeyImages = false,
								HasCriticalFindings = new bool?(false),
								IsTeachingFile = false,
								IsStudyOfInterest = false,
								HasReport = false,
								Status = 0,
								CurrentUser = new int?(0),
								NumImages = new int?(0),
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
								Comments = "",
								ProcedureStatus = 0,
								Priority = 0,
								IsValid = false,
								PatientGroup = dicomDirSiteCode,
								FacilityID = 0,
								FacilityName = "",
								AssignedTo = new int?(-1),
								AssignedToDate = new DateTime?(DateTime.MinValue),
								AssignedToUserName = "",
								InstitutionalDepartmentName = "",
								AdmissionID = ""
							});
							// The entry just added becomes the study that following IMAGE records
							// count into.
							patientStudyInfo = this.patientStudies[this.patientStudies.Count - 1];
							continue;
						}
						if (recordTypeUpper == "SERIES")
						{
							GeneralSeriesModuleIOD generalSeriesModuleIOD = new GeneralSeriesModuleIOD(directoryRecordSequence.RecordSelectionKeys(i));
							// Dataset type defaults to Image. The modality string is compared with
							// the enum names, so EPS marks a waveform and SR marks a structured
							// report.
							DicomDataset.DatasetType type = DicomDataset.DatasetType.Image;
							if (generalSeriesModuleIOD.Modality == Meltavex.Dicom.Modality.EPS.ToString())
							{
								type = DicomDataset.DatasetType.WaveForm;
							}
							if (generalSeriesModuleIOD.Modality == Meltavex.Dicom.Modality.SR.ToString())
							{
								type = DicomDataset.DatasetType.StructuredReport;
							}
							// The series UID and modality are carried forward because IMAGE
							// records build their file-name key and dataset link from them.
							seriesUid = generalSeriesModuleIOD.SeriesInstanceUID.ToString();
							seriesModality = generalSeriesModuleIOD.Modality;
							// The assignment inside Add keeps a reference to this series, so IMAGE
							// records can increment its NumImages. StudyUID links it to the last
							// STUDY seen.
							this.seriesStudies.Add((seriesStudyInfo = new SeriesStudyInfo
							{
								SeriesUID = generalSeriesModuleIOD.SeriesInstanceUID.ToString(),
								SeriesID = generalSeriesModuleIOD.SeriesNumber.ToString(),
								ModifiedDate = generalSeriesModuleIOD.SeriesDateTime,
								Modality = generalSeriesModuleIOD.Modality,
								Description = generalSeriesModuleIOD.SeriesDescription,
								NumImages = 0,
								IsKeyImages = false,
								Manufacturer = null,
								StudyUID = studyUid,
								Type = (byte)type,
								HasCriticalFindings = false
							}));
							continue;
						}
						if (recordTypeUpper == "IMAGE")
						{
							// A nullable increment: a count of 0 becomes 1, while a null count
							// stays null. The study and series counts both rise before the
							// duplicate check below, so a repeated IMAGE record still adds to
							// them.
							int? numImages = patientStudyInfo.NumImages;
							patientStudyInfo.NumImages = (numImages != null) ? new int?(numImages.GetValueOrDefault() + 1) : default(int?);
							seriesStudyInfo.NumImages++;
							ElementList elementList = directoryRecordSequence.RecordSelectionKeys(i);
							GeneralImageModuleIOD generalImageModuleIOD = new GeneralImageModuleIOD(elementList);
							int instanceNumber = generalImageModuleIOD.InstanceNumber;
							// If this series already uses the instance number for a different SOP
							// instance UID, the number moves past 9000. For example, a taken 5
							// becomes 9001, then 9002 and so on, until a free number or an entry
							// with the same UID is found. A taken 9500 becomes 9501.
							DatasetsSeriesInfo datasetsSeriesInfo = this.ReadDataset(seriesUid, instanceNumber);
							while (datasetsSeriesInfo != null && datasetsSeriesInfo.InstanceUID != generalImageModuleIOD.ReferencedSOPInstanceUID.ToString())
							{
								instanceNumber = Math.Max(instanceNumber, 9000) + 1;
								datasetsSeriesInfo = this.ReadDataset(seriesUid, instanceNumber);
							}
							// Only an unseen SOP instance is added. Finding an entry with the same
							// UID means this record repeats one that is already loaded, and it is
							// skipped.
							if (datasetsSeriesInfo == null || !(datasetsSeriesInfo.InstanceUID == generalImageModuleIOD.ReferencedSOPInstanceUID.ToString()))
							{
								// The instance UID stored here is read directly from the record's
								// selection keys by tag.
								string referencedSopInstanceUid = elementList.Get((Meltavex.Common.DicomData.VrDictionary.Tags)0x00041511).GetValue(0).ToString();
								this.datasets.Add(new DatasetsSeriesInfo
								{
									InstanceUID = referencedSopInstanceUid,
									Series = 0L,
									InstanceNumber = instanceNumber,
									ModifiedDate = DateTime.MinValue,
									Version = 1,
									HasVoiceAnnotation = false,
									SeriesUID = seriesUid,
									FileSize = new int?(0),
									StorageReference = new long?(0L)
								});
								// The last element is the entry just added, so this clears its
								// StorageReference immediately after creation.
								this.datasets[this.datasets.Count - 1].StorageReference = null;
								// The key uses the possibly renumbered instance number, so lookups
								// must use that same number. An IMAGE with no referenced file
								// stores an empty path.
								this.imageFilePaths.Add(DicomFileSystem.Instance.CreateFileName(seriesModality, seriesUid, instanceNumber), referencedFilePath);
								continue;
							}
							continue;
						}
					}
				}
			}
			finally
			{
				// Closing in finally releases the DICOMDIR even if parsing throws partway through;
				// entries added before the failure stay in the lists.
				dicomDirectory.Close();
			}
		}

		/// <summary>
		/// A null value becomes the literal text "null". DateTime and string values are wrapped by
		/// the format resource, and any other value is returned unchanged.
		/// </summary>
		private object FormatValue(object value)
		{
			if (value == null)
			{
				return "null";
			}
			if (value is DateTime || value is string)
			{
				return string.Format(Strings.OfflinePatientData0021, new object[]
				{
					value
				});
			}
			return value;
		}

		/// <summary>
		/// Materialises the sequence into a new list. Callers invoke this inside their lock, so a
		/// deferred Distinct is fully evaluated before the lock is released.
		/// </summary>
		private List<string> ToStringList(IEnumerable<string> values)
		{
			List<string> list = new List<string>();
			using (IEnumerator<string> enumerator = values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string item = enumerator.Current;
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// Two DBNull values count as equal, and DBNull compared with any other value is unequal.
		/// Otherwise Equals on the first value decides.
		/// </summary>
		private bool ValuesEqual(object first, object second)
		{
			return (first == DBNull.Value && second == DBNull.Value) || (first != DBNull.Value && second != DBNull.Value && first.Equals(second));
		}
	}
}
