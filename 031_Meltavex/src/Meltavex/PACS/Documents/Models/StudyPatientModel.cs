/*
 * Holds one imaging study for one patient, with its descriptive fields, its series, its related
 * studies and its extended DICOM details, and raises change notifications as fields change. The
 * series are loaded through a LoadSeriesRequest handed to the static request processor. Related
 * studies and extended details are fetched from CacheLoader, either synchronously or on a
 * background Rx subscription. Each finished load merges results into the held lists and raises
 * LoadCompleted. Datasource, CacheDatasource and StudyInstanceUID are pushed down to the held
 * series, and the model converts to and from a BrowserStudyModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.Documents.Resources;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Strings = Meltavex.Pacs.Documents.Resources.Strings;

namespace Meltavex.Pacs.Documents.Models
{
	public sealed class StudyPatientModel : Meltavex.Common.ComponentModel.Model
	{
		#region Public Delegates and Events
		// Events
		// ============================================================
		public event EventHandler<LoadCompletedEventArgs> LoadCompleted;
		#endregion // Events

		#region Public Constructors
		// Constructors
		// ============================================================
		public StudyPatientModel()
		{
			// Both load gates start signaled, so the first LoadRelatedStudiesAsync and
			// LoadExtendedStudyInfoAsync call is let through; each gate is set again by that
			// load's completion or error handler.
			IsDisposeValidationEnabled = true;
			relatedStudiesLoadEvent = new AutoResetEvent(true);
			extendedStudyInfoLoadEvent = new AutoResetEvent(true);
		}

		public StudyPatientModel(Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel model, Meltavex.PACS.Data.DataSource dataSource)
			: this()
		{
			// Copies every browser field into this model, including Datasource before
			// StudyInstanceUID; at this point the series list is still empty, so neither setter
			// has any series to update.
			this.InitializeFromBrowserStudyModel(model, dataSource);
		}
		#endregion // Constructors

		#region Protected Properties
		// Protected
		// ============================================================
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// ClearSeries already cancels a pending series request and disposes each held
				// series, and ClearRelatedStudies disposes each related study and the
				// related-studies subscription, so both run before the fields they use are nulled
				// below.
				ClearSeries();
				this.ClearRelatedStudies();

				lock(this)
				{
					if (seriesRequest != null)
					{
						// The lock matches the one SubmitSeriesRequest and
						// ProcessSeriesLoadCompleted take when they touch seriesRequest.
						seriesRequest.Cancel();
					}
				}
				this.DisposeRelatedStudiesSubscription();
				this.DisposeExtendedStudyInfoSubscription();
				seriesList = null;
				manuallyAddedSeriesList = null;
				relatedStudiesList = null;
				relatedStudiesLoadEvent = null;
				extendedStudyInfoLoadEvent = null;
				// The extended info and the primary relationship are owned by this model and are
				// disposed here, while the user, patient and datasource objects are only dropped.
				if (extendedStudyInfo != null)
				{
					extendedStudyInfo.Dispose();
					extendedStudyInfo = null;
				}
				if (primaryStudyRelationship != null)
				{
					primaryStudyRelationship.Dispose();
					primaryStudyRelationship = null;
				}
				patient = null;
				datasource = null;
				cacheDatasource = null;
				multiSourcePatientMatchingDatasources = null;
				accessionNumber = null;
				assignedTo = null;
				currentUser = null;
				radiologist = null;
				referringPhysician = null;
				studyInstanceUid = null;
			}
			base.Dispose(disposing);
		}
		#endregion // Protected Properties

		#region Public Properties
		// Public
		// ============================================================
		public Patient Patient
		{
			get { return patient; }
			set
			{
				if (value != patient)
				{
					patient = value;
					OnPropertyChanged("Patient");
				}
			}
		}
		public DataSource Datasource
		{
			get { return datasource; }
			set
			{
				if (value != datasource)
				{
					// The old value is kept so that only related studies that were still following
					// this study's datasource get moved to the new one.
					var previousDatasource = datasource;
					datasource = value;
					if (seriesList != null)
					{
						lock(seriesList)
						{
							// Every held series takes the new datasource, whatever source it had
							// before.
							foreach (var seriesModel in seriesList)
							{
								seriesModel.Datasource = this.datasource;
							}
						}
					}
					if (relatedStudiesList != null)
					{
						lock(relatedStudiesList)
						{
							foreach (var relatedStudy in relatedStudiesList)
							{
								// A related study on another datasource keeps its own. For
								// example, with old source S1 and new S2, a related study on S1
								// moves to S2 and one on S3 stays on S3.
								if (relatedStudy.Datasource == previousDatasource)
								{
									relatedStudy.Datasource = this.datasource;
								}
							}
						}
					}
					OnPropertyChanged("Datasource");
				}
			}
		}
		public DataSource CacheDatasource
		{
			get { return cacheDatasource; }
			set
			{
				if (value != cacheDatasource)
				{
					cacheDatasource = value;
					if (seriesList != null)
					{
						lock(seriesList)
						{
							foreach (var seriesModel in seriesList)
							{
								seriesModel.CacheDatasource = this.cacheDatasource;
							}
						}
					}
					if (relatedStudiesList != null)
					{
						lock(relatedStudiesList)
						{
							foreach (var relatedStudy in relatedStudiesList)
							{
								// Only related studies on this study's current datasource take the
								// new cache datasource; those on other sources keep their cache.
								if (relatedStudy.Datasource == this.datasource)
								{
									relatedStudy.CacheDatasource = this.cacheDatasource;
								}
							}
						}
					}
					OnPropertyChanged("CacheDatasource");
				}
			}
		}
		public IList<DataSource> MultiSourcePatientMatchingDatasources
		{
			get { return multiSourcePatientMatchingDatasources; }
			set
			{
				if (value != multiSourcePatientMatchingDatasources)
				{
					multiSourcePatientMatchingDatasources = value;
					OnPropertyChanged("MultiSourcePatientMatchingDatasources");
				}
			}
		}
		public string AccessionNumber
		{
			get { return accessionNumber; }
			set
			{
				// The static string.Equals accepts nulls, so null to null raises nothing and null
				// to "" counts as a change.
				if (!string.Equals(value, accessionNumber, StringComparison.CurrentCulture))
				{
					accessionNumber = value;
					OnPropertyChanged("AccessionNumber");
				}
			}
		}
		public SystemUser AssignedTo
		{
			get { return assignedTo; }
			set
			{
				if (value != assignedTo)
				{
					assignedTo = value;
					OnPropertyChanged("AssignedTo");
				}
			}
		}
		public DateTime AssignedToDate
		{
			get { return assignedToDate; }
			set
			{
				if (value != assignedToDate)
				{
					assignedToDate = value;
					OnPropertyChanged("AssignedToDate");
				}
			}
		}
		public string Comments
		{
			get { return comments; }
			set
			{
				if (!string.Equals(value, comments, StringComparison.CurrentCulture))
				{
					comments = value;
					OnPropertyChanged("Comments");
				}
			}
		}
		public SystemUser CurrentUser
		{
			get { return currentUser; }
			set
			{
				if (value != currentUser)
				{
					currentUser = value;
					OnPropertyChanged("CurrentUser");
				}
			}
		}
		public string Custom01
		{
			get { return custom01; }
			set
			{
				if (!string.Equals(value, custom01, StringComparison.CurrentCulture))
				{
					custom01 = value;
					OnPropertyChanged("Custom01");
				}
			}
		}
		public string Custom02
		{
			get { return custom02; }
			set
			{
				if (!string.Equals(value, custom02, StringComparison.CurrentCulture))
				{
					custom02 = value;
					OnPropertyChanged("Custom02");
				}
			}
		}
		public string Custom03
		{
			get { return custom03; }
			set
			{
				if (!string.Equals(value, custom03, StringComparison.CurrentCulture))
				{
					custom03 = value;
					OnPropertyChanged("Custom03");
				}
			}
		}
		public int FacilityID
		{
			get { return facilityId; }
			set
			{
				if (value != facilityId)
				{
					facilityId = value;
					OnPropertyChanged("FacilityID");
				}
			}
		}
		public string FacilityName
		{
			get { return facilityName; }
			set
			{
				if (!string.Equals(value, facilityName, StringComparison.CurrentCulture))
				{
					facilityName = value;
					OnPropertyChanged("FacilityName");
				}
			}
		}
		public bool HasCriticalFindings
		{
			get { return hasCriticalFindings; }
			set
			{
				if (value != hasCriticalFindings)
				{
					hasCriticalFindings = value;
					OnPropertyChanged("HasCriticalFindings");
				}
			}
		}
		public bool HasKeyImages
		{
			get { return hasKeyImages; }
			set
			{
				if (value != hasKeyImages)
				{
					hasKeyImages = value;
					OnPropertyChanged("HasKeyImages");
				}
			}
		}
		public bool HasReport
		{
			get { return hasReport; }
			set
			{
				if (value != hasReport)
				{
					hasReport = value;
					OnPropertyChanged("HasReport");
				}
			}
		}
		public string InstitutionName
		{
			get { return institutionName; }
			set
			{
				if (!string.Equals(value, institutionName, StringComparison.CurrentCulture))
				{
					institutionName = value;
					OnPropertyChanged("InstitutionName");
				}
			}
		}
		public bool IsTeachingFile
		{
			get { return isTeachingFile; }
			set
			{
				if (value != isTeachingFile)
				{
					isTeachingFile = value;
					OnPropertyChanged("IsTeachingFile");
				}
			}
		}
		public bool IsStudyOfInterest
		{
			get { return isStudyOfInterest; }
			set
			{
				if (value != isStudyOfInterest)
				{
					isStudyOfInterest = value;
					OnPropertyChanged("IsStudyOfInterest");
				}
			}
		}
		public string Modality
		{
			get { return modality; }
			set
			{
				// This and the StudyDescription and StudyID setters compare ordinally, while the
				// other string setters above use a culture-sensitive comparison.
				if (!string.Equals(value, modality))
				{
					modality = value;
					OnPropertyChanged("Modality");
				}
			}
		}
		public int NumberOfFiles
		{
			get { return numberOfFiles; }
			set
			{
				if (value != numberOfFiles)
				{
					numberOfFiles = value;
					OnPropertyChanged("NumberOfFiles");
				}
			}
		}
		public ProcedureStatus ProcedureStatus
		{
			get { return procedureStatus; }
			set
			{
				if (value != procedureStatus)
				{
					procedureStatus = value;
					OnPropertyChanged("ProcedureStatus");
				}
			}
		}
		public SystemUser Radiologist
		{
			get { return radiologist; }
			set
			{
				if (value != radiologist)
				{
					radiologist = value;
					OnPropertyChanged("Radiologist");
				}
			}
		}
		public SystemUser ReferringPhysician
		{
			get { return referringPhysician; }
			set
			{
				if (value != referringPhysician)
				{
					referringPhysician = value;
					OnPropertyChanged("ReferringPhysician");
				}
			}
		}
		public string SiteCode
		{
			get { return siteCode; }
			set
			{
				// For strings, != compares values, so assigning an equal string with a new
				// reference raises nothing.
				if (value != siteCode)
				{
					siteCode = value;
					OnPropertyChanged("SiteCode");
				}
			}
		}
		public DateTime StudyDate
		{
			get { return studyDate; }
			set
			{
				if (value != studyDate)
				{
					studyDate = value;
					OnPropertyChanged("StudyDate");
				}
			}
		}
		public string StudyDescription
		{
			get { return studyDescription; }
			set
			{
				if (!string.Equals(value, studyDescription))
				{
					studyDescription = value;
					OnPropertyChanged("StudyDescription");
				}
			}
		}
		public string StudyID
		{
			get { return studyId; }
			set
			{
				if (!string.Equals(value, studyId))
				{
					studyId = value;
					OnPropertyChanged("StudyID");
				}
			}
		}
		public Uid StudyInstanceUID
		{
			get { return studyInstanceUid; }
			set
			{
				// Uid is compared with its != operator, so the outcome depends on how Uid defines
				// equality.
				if (value != studyInstanceUid)
				{
					studyInstanceUid = value;
					if (seriesList != null)
					{
						lock(seriesList)
						{
							// Each held series is given the new UID; unlike the other setters
							// here, no PropertyChanged notification is raised.
							foreach (var seriesModel in seriesList)
							{
								seriesModel.StudyInstanceUID = studyInstanceUid;
							}
						}
					}
				}
			}
		}
		public StudyPriority StudyPriority
		{
			get { return studyPriority; }
			set
			{
				if (value != studyPriority)
				{
					studyPriority = value;
					OnPropertyChanged("StudyPriority");
				}
			}
		}
		public StudyStatus StudyStatus
		{
			get { return studyStatus; }
			set
			{
				if (value != studyStatus)
				{
					studyStatus = value;
					OnPropertyChanged("StudyStatus");
				}
			}
		}
		public string OrganSystem
		{
			get { return organSystem; }
			set
			{
				if (value != organSystem)
				{
					organSystem = value;
					OnPropertyChanged("OrganSystem");
				}
			}
		}
		public string AnatomicLocation
		{
			get { return anatomicLocation; }
			set
			{
				if (value != anatomicLocation)
				{
					anatomicLocation = value;
					OnPropertyChanged("AnatomicLocation");
				}
			}
		}
		public string PathologicCategory
		{
			get { return pathologicCategory; }
			set
			{
				if (value != pathologicCategory)
				{
					pathologicCategory = value;
					OnPropertyChanged("PathologicCategory");
				}
			}
		}
		public string PathologicEntity
		{
			get { return pathologicEntity; }
			set
			{
				if (value != pathologicEntity)
				{
					pathologicEntity = value;
					OnPropertyChanged("PathologicEntity");
				}
			}
		}
		public string Quality
		{
			get { return quality; }
			set
			{
				if (value != quality)
				{
					quality = value;
					OnPropertyChanged("Quality");
				}
			}
		}
		public string Difficulty
		{
			get { return difficulty; }
			set
			{
				if (value != difficulty)
				{
					difficulty = value;
					OnPropertyChanged("Difficulty");
				}
			}
		}
		/// <summary>
		/// Set to true once a series load finishes, whatever its status; no change notification is
		/// raised.
		/// </summary>
		public bool IsSeriesLoaded
		{
			get { return isSeriesLoaded; }
			private set
			{
				isSeriesLoaded = value;
			}
		}
		/// <summary>
		/// Set to true by ApplyRelatedStudies, or by the error handler when the background load
		/// fails.
		/// </summary>
		public bool IsRelatedStudiesLoaded
		{
			get { return isRelatedStudiesLoaded; }
			private set
			{
				isRelatedStudiesLoaded = value;
			}
		}
		public bool IsExtendedStudyInfoLoaded
		{
			get { return isExtendedStudyInfoLoaded; }
			private set
			{
				isExtendedStudyInfoLoaded = value;
			}
		}
		/// <summary>
		/// Reading this creates the backing list on first use, so it never returns null.
		/// </summary>
		public IEnumerable<SeriesModel> Series
		{
			get { return this.GetSeriesList(); }
		}
		public IEnumerable<StudyPatientModel> RelatedStudies
		{
			get { return this.GetRelatedStudiesList(); }
		}
		public ExtendedStudyInfo ExtendedStudyInfo
		{
			get { return extendedStudyInfo; }
			private set
			{
				extendedStudyInfo = value;
				OnPropertyChanged("ExtendedStudyInfo");
			}
		}
		/// <summary>
		/// Created lazily on first read with this model as its owner, and disposed in Dispose.
		/// </summary>
		public PrimaryStudyRelationship PrimaryStudyRelationship
		{
			get
			{
				if (primaryStudyRelationship == null)
				{
					primaryStudyRelationship = new PrimaryStudyRelationship(this);
				}
				return primaryStudyRelationship;
			}
		}
		/// <summary>
		/// This setter and the next two raise a notification on every assignment, even when the
		/// value is unchanged.
		/// </summary>
		public string PreliminaryReadResult
		{
			get { return preliminaryReadResult; }
			set
			{
				preliminaryReadResult = value;
				OnPropertyChanged("PreliminaryReadResult");
			}
		}
		public string InstitutionalDepartmentName
		{
			get { return institutionalDepartmentName; }
			set
			{
				institutionalDepartmentName = value;
				OnPropertyChanged("InstitutionalDepartmentName");
			}
		}
		public string AdmissionID
		{
			get { return admissionId; }
			set
			{
				admissionId = value;
				OnPropertyChanged("AdmissionID");
			}
		}
		public string NovaExchangeServer
		{
			get { return novaExchangeServer; }
			private set
			{
				novaExchangeServer = value;
				OnPropertyChanged("NovaExchangeServer");
			}
		}
		#endregion // Public Properties

		#region Private Properties
		// Private
		// ============================================================
		private IList<SeriesModel> GetSeriesList()
		{
			if (seriesList == null)
			{
				seriesList = new List<SeriesModel>();
			}
			return seriesList;
		}
		/// <summary>
		/// Series that were added through AddSeries are kept in this list so that a later server
		/// load does not remove them.
		/// </summary>
		private IList<SeriesModel> GetManuallyAddedSeriesList()
		{
			if (manuallyAddedSeriesList == null)
			{
				manuallyAddedSeriesList = new List<SeriesModel>();
			}
			return manuallyAddedSeriesList;
		}
		private IList<StudyPatientModel> GetRelatedStudiesList()
		{
			if (relatedStudiesList == null)
			{
				relatedStudiesList = new List<StudyPatientModel>();
			}
			return relatedStudiesList;
		}
		#endregion // Private Properties

		#region Publics
		// Public methods
		public void AddSeries(SeriesModel series)
		{
			// Contains relies on SeriesModel equality. A series that is already present throws
			// instead of being merged.
			bool containsSeries = Series.Contains(series);
			if(containsSeries)
			{
				throw new InvalidOperationException(
					string.Format(
						Strings.ErrorSeriesIsAlreadyAMemberOfStudy,
						series.SeriesInstanceUID,
						StudyInstanceUID));
			}

			// Passing true records the series as manually added.
			this.AddOrUpdateSeries(series, true);
		}
		public void RemoveSeries(SeriesModel series)
		{
			// The series is removed from the list but is not disposed, unlike the series removed
			// in ClearSeries.
			this.RemoveSeriesInternal(series);
		}
		public void ClearSeries()
		{
			this.ClearSeriesInternal();
		}
		public void LoadSeriesAsync()
		{
			bool queueRequest = false;
			// Only one series request is in flight at a time; ProcessSeriesLoadCompleted nulls
			// seriesRequest, which lets the next call submit again.
			lock (this)
			{
				queueRequest = this.seriesRequest == null;
			}
			if (queueRequest)
			{
				this.SubmitSeriesRequest();
			}
		}
		public void LoadRelatedStudies()
		{
			IEnumerable<StudyPatientModel> relatedStudies = null;
			if (Datasource != null && Patient != null)
			{
				// The query carries this model as the selector, so CacheLoader gets the
				// datasource, patient and other criteria from this study.
				var query = default(CacheLoader.StudyPatientArgs);
				query.AdvancedStudySelector = this;
				relatedStudies = CacheLoader.GetStudyPatients(query);
			}
			// A null result, from a missing Datasource or Patient, makes ApplyRelatedStudies
			// remove every held related study.
			this.ApplyRelatedStudies(relatedStudies);
		}
		public void LoadRelatedStudiesAsync()
		{
			// WaitOne(0) returns at once. It is true only when the gate is signaled, which means
			// no background load is running; otherwise the call does nothing.
			if (relatedStudiesLoadEvent.WaitOne(0))
			{
				// We've waited up to 0ms, so the WaitHandle is Reset()
				relatedStudiesLoadEvent.Reset();
				// The gate stays closed until OnRelatedStudiesLoadCompleted or
				// OnRelatedStudiesLoadError sets it.
				this.LoadRelatedStudiesInBackground();
			}
		}
		public void LoadExtendedStudyInfo()
		{
			StudyDicomDetails details = null;
			if (Datasource != null && StudyInstanceUID != null)
			{
				var query = default(CacheLoader.StudyDetailsArgs);
				query.DataSource = Datasource;
				query.StudyId = StudyInstanceUID;
				details = CacheLoader.GetStudyDetails(query);
			}
			// With no Datasource or UID, details stay null and the extended info is built from an
			// empty string.
			this.ApplyExtendedStudyInfo(details);
		}
		public void LoadExtendedStudyInfoAsync()
		{
			if (extendedStudyInfoLoadEvent.WaitOne(0))
			{
				// We've waited up to 0ms, so the WaitHandle is Reset()
				extendedStudyInfoLoadEvent.Reset();
				// Runs as the related-studies version does: one background load at a time, with
				// the gate reopened by the completion or error handler.
				this.LoadExtendedStudyInfoInBackground();
			}
		}
		public override bool Equals(object obj)
		{
			return Equals(obj as StudyPatientModel);
		}
		public bool Equals(StudyPatientModel obj)
		{
			// Base equality is tried first. If it fails, two models still match when datasource,
			// study UID and NovaExchangeServer are all equal.
			bool equals = base.Equals(obj);
			if (!equals && obj != null)
			{
				equals = Datasource == obj.Datasource &&
						 StudyInstanceUID == obj.StudyInstanceUID &&
						 NovaExchangeServer == obj.NovaExchangeServer;
			}
			return equals;
		}
		public override int GetHashCode()
		{
			// Hashing is left to the base class; GenerateHashCode below is the override that
			// builds a value from this model's fields.
			return base.GetHashCode();
		}

		/// <summary>
		/// Two nulls are equal, and a null on one side only is unequal; otherwise the typed Equals
		/// above decides.
		/// </summary>
		public static bool operator==(StudyPatientModel lhs, StudyPatientModel rhs)
		{
			bool equals = false;
			if ((object)lhs == null) // cast needed to avoid recursion as == operator is overriden
			{
				equals = (object)rhs == null;
			}
			else
			{
				equals = lhs.Equals(rhs);
			}
			return equals;
		}
		public static bool operator!=(StudyPatientModel lhs, StudyPatientModel rhs)
		{
			bool notEquals = false;
			if ((object)lhs == null) // cast needed to avoid recursion as != operator is overriden
			{
				notEquals = (object)rhs != null;
			}
			else
			{
				notEquals = !lhs.Equals(rhs);
			}
			return notEquals;
		}
		#endregion

		#region Privates
		// Private methods
		private void OnSeriesRequestCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// Runs on whatever thread the request raises Completed from, and passes straight on to
			// the merge logic.
			this.ProcessSeriesLoadCompleted(e);
		}
		protected override int GenerateHashCode()
		{
			// XORs the UID hash with the patient hash; a missing part falls back to the base hash
			// for that side.
			return (StudyInstanceUID == null ? base.GenerateHashCode() : StudyInstanceUID.GetHashCode()) ^
				(Patient == null ? base.GenerateHashCode() : Patient.GetHashCode());
		}
		private void SubmitSeriesRequest()
		{
			if (Datasource != null && StudyInstanceUID != null)
			{
				lock(this)
				{
					// The request is created and its Completed handler attached under the lock, so
					// Dispose or ClearSeries can cancel it at any time after.
					seriesRequest = new LoadSeriesRequest(
						Datasource,
						StudyInstanceUID);
					seriesRequest.Completed += this.OnSeriesRequestCompleted;
				}
				// NetworkIORequestProcessor is static and starts as null, so it must be assigned
				// before any series load.
				NetworkIORequestProcessor.SubmitRequest(seriesRequest);
			}
		}
		private void LoadRelatedStudiesInBackground()
		{
			// Any earlier subscription is dropped first, so results from a superseded query are
			// not applied.
			this.DisposeRelatedStudiesSubscription();
			if (Datasource != null && Patient != null)
			{
				// Create query
				var query = default(CacheLoader.StudyPatientArgs);
				query.AdvancedStudySelector = this;
				// Performing search
				relatedStudiesSubscription = Observable.ToAsync<object, IEnumerable<StudyPatientModel>>(CacheLoader.GetStudyPatients)(query).Subscribe(
					this.ApplyRelatedStudies,
					this.OnRelatedStudiesLoadError,
					this.OnRelatedStudiesLoadCompleted);
			}
		}
		private void LoadExtendedStudyInfoInBackground()
		{
			this.DisposeExtendedStudyInfoSubscription();
			if (Datasource != null && StudyInstanceUID != null)
			{
				var query = default(CacheLoader.StudyDetailsArgs);
				query.DataSource = Datasource;
				query.StudyId = StudyInstanceUID;
				// The query is passed as object to match the function signature. The details
				// arrive in ApplyExtendedStudyInfo, followed by completion or error.
				extendedStudyInfoSubscription = Observable.ToAsync<object, StudyDicomDetails>(CacheLoader.GetStudyDetails)(query).Subscribe(
					this.ApplyExtendedStudyInfo,
					this.OnExtendedStudyInfoLoadError,
					this.OnExtendedStudyInfoLoadCompleted);
			}
		}
		private void ProcessSeriesLoadCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
		{
			lock (this)
			{
				// The handler is detached and the field cleared first, so LoadSeriesAsync can
				// queue a new request even while this merge runs.
				seriesRequest.Completed -= this.OnSeriesRequestCompleted;
				seriesRequest = null;
			}

			LoadCompletedStatus status = LoadCompletedStatus.Unknown;
			AcquireLock(GetSeriesList());
			try
			{
				if (e.Error != null)
				{
					status = LoadCompletedStatus.Error;
					LogRequestEventArgs eventArgs = new LogRequestEventArgs(
						string.Format(Strings.ErrorReadingSeriesFromDatasource, Datasource.SourceName, StudyInstanceUID),
						LogLevel.Error,
						e.Error,
						new DatasourceLoggingContext(this.Datasource, this.GetLoggingContext()));
					OnLogRequest(eventArgs);
					// The early returns still run the finally block, so IsSeriesLoaded is set, the
					// lock is released and LoadCompleted reports Error or Canceled.
					return;
				}
				if (e.Cancelled)
				{
					status = LoadCompletedStatus.Canceled;
					return;
				}

				status = LoadCompletedStatus.Success;
				if (e.UserState != null)
				{
					// Add/Update series 
					IList<SeriesModel> removalList = new List<SeriesModel>(GetSeriesList());
					var receievedSeries = e.UserState as IEnumerable<SeriesModel>;
					foreach (SeriesModel thisSeries in receievedSeries)
					{
						// False means series from the server never count as manually added.
						this.AddOrUpdateSeries(thisSeries, false);
						removalList.Remove(thisSeries);
					}

					// Remove all other series
					foreach (SeriesModel thisSeries in removalList)
					{
						// Manually added series survive even when the server no longer returns
						// them.
						if (!GetManuallyAddedSeriesList().Contains(thisSeries))
						{
							this.RemoveSeries(thisSeries);
						}
					}
				}
			}
			finally
			{
				IsSeriesLoaded = true;
				ReleaseLock(GetSeriesList());
				// Raised after the lock is released.
				this.RaiseLoadCompleted("Series", status, null);
			}
		}
		private void ApplyRelatedStudies(IEnumerable<StudyPatientModel> relatedStudies)
		{
			// Every currently held study starts out as a candidate for removal. Each study that
			// comes back is updated or added and taken off the list; whatever is left is removed.
			// Matching uses the Equals override above.
			var nonMatchingRelatedStudies = new List<StudyPatientModel>(GetRelatedStudiesList());
			AcquireLock(GetRelatedStudiesList());
			try
			{
				if (relatedStudies != null)
				{
					foreach (StudyPatientModel relatedStudy in relatedStudies)
					{
						this.AddOrUpdateRelatedStudy(relatedStudy);
						nonMatchingRelatedStudies.Remove(relatedStudy);
					}
				}

				foreach (var nonMatchingRelatedStudy in nonMatchingRelatedStudies)
				{
					this.RemoveRelatedStudy(nonMatchingRelatedStudy);
				}
			}
			finally
			{
				// Set in finally, so the flag is true even when the merge throws.
				IsRelatedStudiesLoaded = true;
				ReleaseLock(GetRelatedStudiesList());
				nonMatchingRelatedStudies.Clear();
				nonMatchingRelatedStudies = null;
			}
		}
		private void OnRelatedStudiesLoadError(System.Exception ex)
		{
			LogRequestEventArgs eventArgs = new LogRequestEventArgs(
				string.Format(Strings.ErrorReadingPatientStudiesFromDatasource, Datasource.SourceName, this.Patient.ToFirstNameLastNameString()),
				LogLevel.Error,
				ex,
				new DatasourceLoggingContext(this.Datasource, this.GetLoggingContext()));
			// The flag is set to true even on failure, so it means the load attempt has finished,
			// not that data is present.
			IsRelatedStudiesLoaded = true;
			OnLogRequest(eventArgs);
			this.RaiseLoadCompleted("RelatedStudies", LoadCompletedStatus.Error, ex);
			this.DisposeRelatedStudiesSubscription();
			// Reopens the gate so LoadRelatedStudiesAsync can start another load.
			relatedStudiesLoadEvent.Set();
		}
		private void OnRelatedStudiesLoadCompleted()
		{
			this.RaiseLoadCompleted("RelatedStudies", LoadCompletedStatus.Success, null);
			this.DisposeRelatedStudiesSubscription();
			relatedStudiesLoadEvent.Set();
		}
		private void DisposeRelatedStudiesSubscription()
		{
			if (relatedStudiesSubscription != null)
			{
				relatedStudiesSubscription.Dispose();
				relatedStudiesSubscription = null;
			}
		}
		private void ApplyExtendedStudyInfo(StudyDicomDetails details)
		{
			// A new ExtendedStudyInfo replaces the field each time; a null result gives an empty
			// DICOM details string.
			ExtendedStudyInfo = new ExtendedStudyInfo(this, details == null ? string.Empty : details.DicomDetails);
			IsExtendedStudyInfoLoaded = true;
		}
		private void OnExtendedStudyInfoLoadError(System.Exception ex)
		{
			LogRequestEventArgs eventArgs = new LogRequestEventArgs(
				string.Format(Strings.ErrorReadingDicomDetailsFromDatasource, Datasource.SourceName, StudyInstanceUID),
				LogLevel.Error,
				ex,
				new DatasourceLoggingContext(this.Datasource, this.GetLoggingContext()));
			IsExtendedStudyInfoLoaded = true;
			OnLogRequest(eventArgs);
			this.RaiseLoadCompleted("ExtendedStudyInfo", LoadCompletedStatus.Error, ex);
			this.DisposeExtendedStudyInfoSubscription();
			extendedStudyInfoLoadEvent.Set();
		}
		private void OnExtendedStudyInfoLoadCompleted()
		{
			this.RaiseLoadCompleted("ExtendedStudyInfo", LoadCompletedStatus.Success, null);
			this.DisposeExtendedStudyInfoSubscription();
			extendedStudyInfoLoadEvent.Set();
		}
		private void DisposeExtendedStudyInfoSubscription()
		{
			if (extendedStudyInfoSubscription != null)
			{
				extendedStudyInfoSubscription.Dispose();
				extendedStudyInfoSubscription = null;
			}
		}
		private void AddOrUpdateSeries(SeriesModel series, bool addToRemovalList)
		{
			// The incoming series is stamped with this study's datasource, cache source and UID
			// before the lookup, whether it will be stored or only used for an update.
			series.Datasource = Datasource;
			series.CacheDatasource = CacheDatasource;
			series.StudyInstanceUID = StudyInstanceUID;

			// The index is found before the lock is taken.
			int index = this.GetSeriesList().IndexOf(series);
			AcquireLock(GetSeriesList());
			try
			{
				// Update or add a new series
				if (index >= 0)
				{
					// An existing entry is kept and passed with the incoming series to
					// UpdateProperties. The incoming instance is not stored, so outside references
					// to the held series stay valid.
					SeriesModelExtensions.UpdateProperties(this.GetSeriesList()[index], series);
				}
				else
				{
					this.GetSeriesList().Add(series);

					// Only new entries are recorded as manual, so AddSeries cannot re-flag a
					// series that already came from the server.
					if (addToRemovalList)
					{
						this.GetManuallyAddedSeriesList().Add(series);
					}
				}
			}
			finally
			{
				ReleaseLock(GetSeriesList());
			}
		}
		private void RemoveSeriesInternal(SeriesModel series)
		{
			AcquireLock(GetSeriesList());
			try
			{
				this.GetSeriesList().Remove(series);
				this.GetManuallyAddedSeriesList().Remove(series);
			}
			finally
			{
				ReleaseLock(GetSeriesList());
			}
		}
		private void ClearSeriesInternal()
		{
			// Cancels any request in flight first, under the same lock used for seriesRequest.
			lock(this)
			{
				if (seriesRequest != null)
				{
					seriesRequest.Cancel();
				}
			}
			IEnumerable<SeriesModel> deleteList = null;
			AcquireLock(GetSeriesList());
			try
			{
				// Create new list since the list will be emptied below.
				deleteList = new List<SeriesModel>(GetSeriesList());
				GetSeriesList().Clear();
			}
			finally
			{
				ReleaseLock(GetSeriesList());
			}

			if (manuallyAddedSeriesList != null)
			{
				manuallyAddedSeriesList.Clear();
				// The manual list is dropped, and GetManuallyAddedSeriesList recreates it on
				// demand.
				manuallyAddedSeriesList = null;
			}

			foreach (SeriesModel sm in deleteList)
			{
				sm.Dispose();
			}
			deleteList = null;
		}
		private void AddOrUpdateRelatedStudy(StudyPatientModel studyPatientModel)
		{
			// The index is found before the lock; equality follows the Equals override above.
			int index = GetRelatedStudiesList().IndexOf(studyPatientModel);
			AcquireLock(GetRelatedStudiesList());
			try
			{
				// Update or add a new related study
				if (index >= 0)
				{
					// An existing related study is kept and passed with the new one to
					// UpdateProperties; the new instance is not stored.
					StudyPatientModelExtensions.UpdateProperties(GetRelatedStudiesList()[index], studyPatientModel);
				}
				else
				{
					GetRelatedStudiesList().Add(studyPatientModel);
				}
			}
			finally
			{
				ReleaseLock(GetRelatedStudiesList());
			}
		}
		private void RemoveRelatedStudy(StudyPatientModel studyPatientModel)
		{
			AcquireLock(GetRelatedStudiesList());
			try
			{
				GetRelatedStudiesList().Remove(studyPatientModel);
			}
			finally
			{
				ReleaseLock(GetRelatedStudiesList());
			}
		}
		private void ClearRelatedStudies()
		{
			IEnumerable<StudyPatientModel> deleteList = null;
			AcquireLock(GetRelatedStudiesList());
			try
			{
				// Create new list since the list will be emptied below.
				deleteList = new List<StudyPatientModel>(GetRelatedStudiesList());
				GetRelatedStudiesList().Clear();
				// The background subscription is disposed while the lock is held, so it delivers
				// no results into the list after it is cleared.
				this.DisposeRelatedStudiesSubscription();
			}
			finally
			{
				ReleaseLock(GetRelatedStudiesList());
			}

			foreach (StudyPatientModel sm in deleteList)
			{
				// Related studies are owned by this model and are disposed once they are out of
				// the list and the lock is released.
				sm.Dispose();
			}
			deleteList = null;
		}
		private void RaiseLoadCompleted(string changedItemName, LoadCompletedStatus status, System.Exception error)
		{
			var eventArgs = new LoadCompletedEventArgs(changedItemName, status, error);
			// DispatchEvent is passed the handler together with arguments that carry the item name
			// (Series, RelatedStudies or ExtendedStudyInfo), the status and any exception.
			DispatchEvent(LoadCompleted, eventArgs);
		}
		#endregion // Privates

		#region Model Factory
		public Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel ToBrowserStudyModel()
		{
			// Built on the first call. Later calls return the same instance, so changes made after
			// that point are not carried into it.
			if (cachedBrowserStudyModel == null)
			{
				BrowserStudyModel.StatusTypes browserStudyModelStatus;
				// Underscores are stripped before parsing by name, so a member named A_B is tried
				// as AB. A name that cannot be parsed falls back to the browser enum's default.
				if (!Enum.TryParse(StudyStatus.ToString().Replace("_", ""), out browserStudyModelStatus))
				{
					browserStudyModelStatus = default(BrowserStudyModel.StatusTypes);
				}

				BrowserStudyModel.PriorityTypes browserStudyModelPriority;
				// Priority names are parsed as they stand, with no underscores removed.
				if (!Enum.TryParse(StudyPriority.ToString(), out browserStudyModelPriority))
				{
					browserStudyModelPriority = default(BrowserStudyModel.PriorityTypes);
				}

				BrowserStudyModel.ProcedureStatuses browserStudyModelProcedureStatus;
				if (!Enum.TryParse(ProcedureStatus.ToString().Replace("_", ""), out browserStudyModelProcedureStatus))
				{
					browserStudyModelProcedureStatus = default(BrowserStudyModel.ProcedureStatuses);
				}

				// Gives "UserName (LastName, FirstName)", or an empty string when the user name is
				// null or empty. ReferringPhysician itself must not be null.
				string referringPhysician = string.IsNullOrEmpty(ReferringPhysician.UserName) ? string.Empty :
											(ReferringPhysician.UserName +
											 string.Format(" ({0}, {1})", ReferringPhysician.LastName, ReferringPhysician.FirstName));

				// Patient, AssignedTo, CurrentUser, Radiologist, ReferringPhysician,
				// StudyInstanceUID and Datasource are all dereferenced here and must be set;
				// InitializeFromBrowserStudyModel sets all of them.
				cachedBrowserStudyModel = new Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel
				{
					Accession = AccessionNumber,
					StudyDescription = StudyDescription,
					AssignedTo = AssignedTo.UserName,
					AssignedToDate = AssignedToDate,
					BirthDate = Patient.DateOfBirth,
					FirstName = Patient.FirstName,
					Gender = Patient.Gender.ToString(),
					HasReport = HasReport,
					ImageCount = NumberOfFiles,
					LastName = Patient.LastName,
					Modality = Modality,
					PatientId = Patient.ID,
					StatusType = browserStudyModelStatus,
					PriorityType = browserStudyModelPriority,
					StudyDate = StudyDate,
					PatientGroup = Patient.PatientGroup,
					CurrentUser = CurrentUser.UserName,
					Custom1 = Custom01,
					Custom2 = Custom02,
					Custom3 = Custom03,
					Facility = FacilityName,
					HasCriticalFindings = HasCriticalFindings,
					HasKeyImages = HasKeyImages,
					InstitutionName = InstitutionName,
					IsTeachingFile = IsTeachingFile,
					IsStudyOfInterest = IsStudyOfInterest,
					ProcedureStatusesType = browserStudyModelProcedureStatus,
					PreliminaryReadResult = PreliminaryReadResult,
					Radiologist = Radiologist.UserName,
					ReferringPhysician = referringPhysician,
					SiteCode = SiteCode,
					StudyUID = StudyInstanceUID.ToString(),
					OrganSystem = OrganSystem,
					AnatomicLocation = AnatomicLocation,
					PathologicCategory = PathologicCategory,
					Quality = Quality,
					Difficulty = Difficulty,
					Comments = Comments,
					FacilityID = FacilityID,
					StudyID = StudyID,
					PathologicEntity = PathologicEntity,
					// get user tracking information
					CurrentUserID = CurrentUser.ID,
					CurrentUserFirstName = CurrentUser.FirstName,
					CurrentUserLastName = CurrentUser.LastName,
					CurrentUserUserName = CurrentUser.UserName,
					RadiologistID = Radiologist.ID,
					RadiologistFirstName = Radiologist.FirstName,
					RadiologistLastName = Radiologist.LastName,
					RadiologistUserName = Radiologist.UserName,
					ReferringPhysicianID = ReferringPhysician.ID,
					ReferringPhysicianFirstName = ReferringPhysician.FirstName,
					ReferringPhysicianLastName = ReferringPhysician.LastName,
					ReferringPhysicianUserName = ReferringPhysician.UserName,
					AssignedToID = AssignedTo.ID,
					Datasource = Datasource.SourceName,
					InstitutionalDepartmentName = this.InstitutionalDepartmentName,
					AdmissionID = this.AdmissionID,
				};
			}
			return cachedBrowserStudyModel;
		}
		private void InitializeFromBrowserStudyModel(Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel browserStudyModel, DataSource dataSource)
		{
			// Starts from the enum default and overwrites it only when the browser status name
			// parses; names are matched as they stand.
			StudyStatus = default(StudyStatus);
			StudyStatus procedureStudyStatus;
			if (Enum.TryParse(browserStudyModel.Status.ToString(), out procedureStudyStatus)) 
			{ 
				StudyStatus = procedureStudyStatus;
			}

			AccessionNumber = browserStudyModel.Accession;
			StudyDescription = browserStudyModel.StudyDescription;
			// A missing date becomes DateTime.MinValue, which is also the field's initial value,
			// so it raises no change.
			AssignedToDate = browserStudyModel.AssignedToDate.HasValue ? browserStudyModel.AssignedToDate.Value : DateTime.MinValue;
			Patient = new Patient 
			{ 
				DateOfBirth = browserStudyModel.BirthDate.HasValue ? browserStudyModel.BirthDate.Value : DateTime.MinValue, 
				FirstName = browserStudyModel.FirstName, 
				Gender = PersonGender.Male, 
			};
			PersonGender parsedGender;
			if (Enum.TryParse<PersonGender>(browserStudyModel.Gender, out parsedGender))
			{
				Patient.Gender = parsedGender;
			}
			HasReport = browserStudyModel.HasReport;
			NumberOfFiles = browserStudyModel.ImageCount;
			Patient.LastName = browserStudyModel.LastName; 
			Modality = browserStudyModel.Modality;
			Patient.ID = browserStudyModel.PatientId;
			StudyDate = browserStudyModel.StudyDate;
			Patient.PatientGroup = browserStudyModel.PatientGroup;
			// Datasource is set here, before StudyInstanceUID.
			Datasource = dataSource;
			Custom01 = browserStudyModel.Custom1;
			Custom02 = browserStudyModel.Custom2;
			Custom03 = browserStudyModel.Custom3;
			FacilityName = browserStudyModel.Facility;
			HasCriticalFindings = browserStudyModel.HasCriticalFindings;
			HasKeyImages = browserStudyModel.HasKeyImages;
			InstitutionName = browserStudyModel.InstitutionName;
			IsTeachingFile = browserStudyModel.IsTeachingFile;
			IsStudyOfInterest = browserStudyModel.IsStudyOfInterest;
			ProcedureStatus = default(ProcedureStatus);
			ProcedureStatus procedureStatus;
			if (Enum.TryParse(browserStudyModel.ProcedureStatus, out procedureStatus))
			{
				ProcedureStatus = procedureStatus;
			}
			SiteCode = browserStudyModel.SiteCode;
			// The Uid is built from the browser string as it stands.
			StudyInstanceUID = new Uid(browserStudyModel.StudyUID);

			StudyPriority = default(StudyPriority);
			StudyPriority procedureStudyPriority;
			if (Enum.TryParse(browserStudyModel.PriorityType.ToString(), out procedureStudyPriority)) 
			{ 
				StudyPriority = procedureStudyPriority;
			}
			OrganSystem = browserStudyModel.OrganSystem;
			AnatomicLocation = browserStudyModel.AnatomicLocation;
			PathologicCategory = browserStudyModel.PathologicCategory;
			Quality = browserStudyModel.Quality;
			Difficulty = browserStudyModel.Difficulty;
			Comments = browserStudyModel.Comments;
			FacilityID = browserStudyModel.FacilityID;
			StudyID = browserStudyModel.StudyID;
			PathologicEntity = browserStudyModel.PathologicEntity;
			PreliminaryReadResult = browserStudyModel.PreliminaryReadResult;
			InstitutionalDepartmentName = browserStudyModel.InstitutionalDepartmentName;
			AdmissionID = browserStudyModel.AdmissionID;

			// Load the user tracking models
			CurrentUser = new SystemUser
			{
				ID = browserStudyModel.CurrentUserID ?? -1,
				FirstName = browserStudyModel.CurrentUserFirstName,
				LastName = browserStudyModel.CurrentUserLastName,
				UserName = browserStudyModel.CurrentUserUserName,
			};

			Radiologist = new SystemUser
			{
				ID = browserStudyModel.RadiologistID ?? -1,
				FirstName = browserStudyModel.RadiologistFirstName,
				LastName = browserStudyModel.RadiologistLastName,
				UserName = browserStudyModel.RadiologistUserName,
			};

			ReferringPhysician = new SystemUser
			{
				ID = browserStudyModel.ReferringPhysicianID ?? -1,
				FirstName = browserStudyModel.ReferringPhysicianFirstName,
				LastName = browserStudyModel.ReferringPhysicianLastName,
				UserName = browserStudyModel.ReferringPhysicianUserName,
			};

			// Only an ID and a user name are known for the assignee, so its first and last names
			// stay unset.
			AssignedTo = new SystemUser
			{
				ID = browserStudyModel.AssignedToID ?? -1,
				UserName = browserStudyModel.AssignedTo,
			};
		}
		#endregion // MModel Factory
		#region Members
		// Member Variables
		// ============================================================
		private Patient patient;
		private DataSource datasource;
		private DataSource cacheDatasource;
		private IList<DataSource> multiSourcePatientMatchingDatasources;
		private string accessionNumber;
		private SystemUser assignedTo;
		private DateTime assignedToDate = DateTime.MinValue;
		private string comments;
		private SystemUser currentUser;
		private string custom01;
		private string custom02;
		private string custom03;
		/// <summary>
		/// -1 is the starting value until a facility is assigned.
		/// </summary>
		private int facilityId = -1;
		private string facilityName;
		private bool hasCriticalFindings;
		private bool hasKeyImages;
		private bool hasReport;
		private string institutionName;
		private bool isTeachingFile;
		private bool isStudyOfInterest;
		private string modality;
		private int numberOfFiles;
		private ProcedureStatus procedureStatus;
		private SystemUser radiologist;
		private SystemUser referringPhysician;
		private string siteCode;
		private DateTime studyDate = DateTime.MinValue;
		private string studyDescription;
		private string studyId;
		private Uid studyInstanceUid;
		private StudyPriority studyPriority;
		private StudyStatus studyStatus;
		private string organSystem;
		private string anatomicLocation;
		private string pathologicCategory;
		private string pathologicEntity;
		private string quality;
		private string difficulty;
		private string preliminaryReadResult;
		private string institutionalDepartmentName;
		private string admissionId;
		private string novaExchangeServer;
		/// <summary>
		/// The lists are created lazily by their Get methods and nulled in Dispose. Changes to them
		/// go through AcquireLock and ReleaseLock, while the datasource and UID setters lock the
		/// list object directly.
		/// </summary>
		private IList<SeriesModel> seriesList;
		private IList<SeriesModel> manuallyAddedSeriesList;
		private IList<StudyPatientModel> relatedStudiesList;
		private ExtendedStudyInfo extendedStudyInfo;
		private PrimaryStudyRelationship primaryStudyRelationship;
		/// <summary>
		/// Non-null only while a series request is in flight; it is read and written under
		/// lock(this).
		/// </summary>
		private LoadSeriesRequest seriesRequest;
		/// <summary>
		/// Both subscriptions are disposed and set back to null when their load completes or fails,
		/// when a new load starts, and on Dispose.
		/// </summary>
		private IDisposable relatedStudiesSubscription;
		private AutoResetEvent relatedStudiesLoadEvent;
		private IDisposable extendedStudyInfoSubscription;
		private AutoResetEvent extendedStudyInfoLoadEvent;
		private bool isSeriesLoaded;
		private bool isRelatedStudiesLoaded;
		private bool isExtendedStudyInfoLoaded;
		/// <summary>
		/// Filled by the first call to ToBrowserStudyModel and never rebuilt.
		/// </summary>
		private Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel cachedBrowserStudyModel;
		#endregion // Members
		// Network request processor.
		public static IRequestProcessor NetworkIORequestProcessor = null;
	}
}
