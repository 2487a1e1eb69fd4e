/*
 * Provides a bindable row model for one study in the browser list, combining patient, scheduling,
 * assignment, caching and teaching-file details. Notifying setters raise change only on a real
 * change, and also raise the derived text or visibility properties that read the same field, such
 * as ImageCountText and Status. Derived values are recomputed on every read. Priority, study
 * status and procedure status are enums whose display text comes from localized resources keyed by
 * enum name. IsSameStudy decides identity from three identifiers, and CopyValues refreshes an
 * existing row from another model through its setters so bound views are notified.
 */
using System;
using System.Text;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.UI_Tools.Sorting;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.Studies
{
    public class BrowserStudyModel : NotifyPropertyObject, IGroupable
    {
        /// <summary>
        /// Shared by every instance and read by IsStatPriority. It starts at 0, which limits
        /// emphasis to studies less than one whole day old until some value is assigned.
        /// </summary>
        public static int DaysToEmphasizeStatStudies;

        /// <summary>
        /// Numeric values do not follow urgency. PriorityRank supplies the urgency order: for
        /// example, Routine is 0 here but ranks 3.
        /// </summary>
        public enum PriorityTypes
        {
            Routine = 0,
            Stat = 1,
            High = 2,
            Medium = 3,
            Low = 4
        }

        /// <summary>
        /// Member names become part of the resource keys built by ProcedureStatus, so renaming a
        /// member changes which text is looked up.
        /// </summary>
        public enum ProcedureStatuses
        {
            Unknown, ScanStarted, ScanComplete, ReportDictated, ReportTranscribed, ReportNeedsCorrection, ReportSigned, ReportFinalized
        }

        /// <summary>
        /// Member names form the StudyStatus_ resource keys read by Status, so renaming one needs a
        /// matching resource entry.
        /// </summary>
        public enum StatusTypes
        {
            New,
            Reviewed,
            CheckedOut,
            Verified,
            Imported,
            LockedForEdit
        }

        #region Fields and Properties
        /// <summary>
        /// Plain auto-properties like this one raise no change notification when set.
        /// </summary>
        public string PatientId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// Notifying setters compare with != before raising, so assigning an equal value, including
        /// an identical string, raises nothing.
        /// </summary>
        private string _assignedTo;
        public string AssignedTo
        {
            get { return _assignedTo; }
            set
            {
                if (_assignedTo != value)
                {
                    _assignedTo = value;
                    RaisePropertyChanged(() => this.AssignedTo);
                }
            }
        }

        private DateTime? _assignedToDate;
        public DateTime? AssignedToDate
        {
            get { return _assignedToDate; }
            set
            {
                if ((_assignedToDate != value))
                {
                    _assignedToDate = value;
                    RaisePropertyChanged(() => this.AssignedToDate);
                    RaisePropertyChanged(() => this.AssignedToDateString);
                }
            }
        }

        /// <summary>
        /// Empty when no date is set or when its year is 1990 or earlier. Later dates use the
        /// current culture's general date-and-time pattern.
        /// </summary>
        public string AssignedToDateString
        {
            get
            {
                return _assignedToDate.HasValue && _assignedToDate.Value.Year > 1990
                    ? _assignedToDate.Value.ToString(System.Globalization.CultureInfo.CurrentCulture)
                    : string.Empty;
            }
        }

        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// Uses the current culture's short date pattern ("d"), or empty when no birth date is set.
        /// </summary>
        public string BirthDateString
        {
            get { return (BirthDate.HasValue) ?
                        BirthDate.Value.ToString("d", System.Globalization.CultureInfo.CurrentCulture)
                        :
                        String.Empty; }
        }
        public DateTime StudyDate { get; set; }

        /// <summary>
        /// Uses the general short pattern ("g"): the date plus hours and minutes, without seconds.
        /// </summary>
        public string StudyDateString
        {
            get { return StudyDate.ToString("g",System.Globalization.CultureInfo.CurrentCulture); }
        }

        public string Gender { get; set; }

        public string Modality { get; set; }

        public string StudyDescription { get; set; }

        public string InstitutionalDepartmentName { get; set; }

        public string AdmissionID { get; set; }

        private int _imageCount;
        /// <summary>
        /// Raises ImageCountText but leaves FullyCached as it was. FullyCached is recomputed only
        /// when CacheCount changes, so ImageCount should be set before CacheCount.
        /// </summary>
        public int ImageCount
        {
            get { return _imageCount; }
            set
            {
                if (this._imageCount != value)
                {
                    this._imageCount = value;
                    RaisePropertyChanged(()=>this.ImageCount);
                    RaisePropertyChanged(() => this.ImageCountText);  // needs to be raised whenever this is raised
                } 
            }
        }

        public string Accession { get; set; }

        public bool HasReport { get; set; }

        public string PatientGroup { get; set; }

        public string CurrentUser { get; set; }

        public string Custom1 { get; set; }

        public string Custom2 { get; set; }

        public string Custom3 { get; set; }

        public string Facility { get; set; }

        private bool _hasCriticalFindings;
        public bool HasCriticalFindings
        {
            get { return _hasCriticalFindings; }
            set 
            {
                if (value != _hasCriticalFindings)
                {
                    this._hasCriticalFindings = value;
                    this.RaisePropertyChanged(() => this.HasCriticalFindings);
                }
            }
        }

        private bool _hasKeyImages;
        public bool HasKeyImages
        {
            get { return _hasKeyImages; }
            set 
            {
                if (value != _hasKeyImages)
                {
                    this._hasKeyImages = value;
                    this.RaisePropertyChanged(() => this.HasKeyImages);
                }
            }
        }

        private StatusTypes _statusType;
        public StatusTypes StatusType
        {
            get { return _statusType; }
            set
            {
                if (_statusType != value)
                {
                    _statusType = value;
                    RaisePropertyChanged(() => this.StatusType);
                    RaisePropertyChanged(() => this.Status);
                }
            }
        }

        /// <summary>
        /// Looks up "StudyStatus_" plus the enum name; for example, Verified reads
        /// "StudyStatus_Verified". A null or empty lookup falls back to the fixed text "NOT
        /// SET!!!".
        /// </summary>
        public string Status
        {
            get
            {
                string loc = Strings.GetString("StudyStatus_" + StatusType);
                if (string.IsNullOrEmpty(loc))
                {
                    return "NOT SET!!!";
                }

                return loc;
            }
        }

        private int _cacheCount;
        public int CacheCount
        {
            get { return _cacheCount; }
            // Recomputes FullyCached against the current ImageCount. With ImageCount 15, a
            // CacheCount of 15 or more gives true and 12 gives false. Assigning an equal value
            // does nothing, so on a new model, where both counts are 0, FullyCached stays false
            // until CacheCount actually changes.
            set
            {
                if (this._cacheCount != value)
                {
                    this._cacheCount = value;
                    this.FullyCached = this.ImageCount <= this.CacheCount;
                    RaisePropertyChanged(() => this.CacheCount);
                    RaisePropertyChanged(() => this.ImageCountText);  // needs to be raised whenever this is raised
                }
            }
        }

        private bool _fullyCached;
        public bool FullyCached
        {
            get { return _fullyCached; }
            // Can also be set directly, but the next real CacheCount change overwrites it with the
            // count comparison.
            set 
            {
                if (this._fullyCached != value)
                {
                    this._fullyCached = value;
                    this.RaisePropertyChanged(() => this.FullyCached);
                    // By name: the WPF-typed property cannot be named in an expression where WPF is not installed (Mono).
                    this.OnPropertyChanged(nameof(CachedSymbolVisible));
                }
            }
        }

        //NOTE: If the image counts are the same, just show 15 instead of 15/15
        public string ImageCountText
        {
            // With ImageCount 15 and CacheCount 0 or 15 this shows "15". With CacheCount 7 it
            // shows "7/15", cached count first.
            get 
            {
                if (this.ImageCount == this.CacheCount || this.CacheCount == 0)
                    return this.ImageCount.ToString(System.Globalization.CultureInfo.InvariantCulture);

                return String.Format("{0}/{1}", this.CacheCount, this.ImageCount);
            }
        }

        /// <summary>
        /// Follows FullyCached, not the counts themselves. Hidden rather than Collapsed, so the
        /// symbol keeps its layout space.
        /// </summary>
        public Visibility CachedSymbolVisible
        {
            get
            {
                if (!_fullyCached)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        } 

        public string InstitutionName { get; set; }

        public bool IsTeachingFile { get; set; }

        private bool _isStudyOfInterest;

        public bool IsStudyOfInterest
        {
            get { return _isStudyOfInterest; }
            set 
            {
                if (_isStudyOfInterest != value)
                {
                    _isStudyOfInterest = value; 
                    this.RaisePropertyChanged(()=>this.IsStudyOfInterest);
                }
            }
        }
        
        private string _preliminaryReadResult;
        public string PreliminaryReadResult
        {
            get { return _preliminaryReadResult; }
            set
            {
                if (_preliminaryReadResult != value)
                {
                    _preliminaryReadResult = value;
                    RaisePropertyChanged(()=>this.PreliminaryReadResult);
                }
            }
        }

        public string Radiologist { get; set; }

        public string ReferringPhysician { get; set; }

        public string SiteCode { get; set; }

        public string StudyUID { get; set; }

        /// <summary>
        /// Starts at High, not the enum's zero value Routine, so a model whose priority is never
        /// set ranks 4 and shows the High text.
        /// </summary>
        private PriorityTypes _priorityType = PriorityTypes.High;
        public PriorityTypes PriorityType
        {
            get { return _priorityType; }
            set
            {
                if (_priorityType != value)
                {
                    _priorityType = value;
                    RaisePropertyChanged(() => this.PriorityType);
                    RaisePropertyChanged(() => this.Priority);
                    RaisePropertyChanged(() => this.IsStatPriority);
                }
            }
        }

        /// <summary>
        /// Maps priority to urgency order: Stat 5, High 4, Routine 3, Medium 2, Low 1. A value
        /// outside the enum gives 0. Computed on each read and never notified.
        /// </summary>
        public int PriorityRank
        {
            get
            {
                int rank = 0;
                switch (_priorityType)
                {
                    case PriorityTypes.Stat:
                        rank = 5;
                        break;
                    case PriorityTypes.High:
                        rank = 4;
                        break;
                    case PriorityTypes.Routine:
                        rank = 3;
                        break;
                    case PriorityTypes.Medium:
                        rank = 2;
                        break;
                    case PriorityTypes.Low:
                        rank = 1;
                        break;
                }

                return rank;
            }
        }

        /// <summary>
        /// Uses the same lookup pattern as Status with the "StudyPriority_" prefix; for example,
        /// Stat reads "StudyPriority_Stat", falling back to "NOT SET!!!".
        /// </summary>
        public string Priority
        {
            get 
            {
                string loc = Strings.GetString("StudyPriority_" + PriorityType);
                if (string.IsNullOrEmpty(loc))
                {
                    return "NOT SET!!!";
                }

                return loc;
            }
        }

        /// <summary>
        /// True only for Stat priority with a status other than Reviewed and an age in whole days
        /// within DaysToEmphasizeStatStudies. Days truncates, so with a limit of 2 a study 2 days
        /// 20 hours old qualifies and one 3 days old does not. A StudyDate in the future gives a
        /// negative age and qualifies. Notified only when PriorityType changes; status changes and
        /// passing time show only on the next read.
        /// </summary>
        public bool IsStatPriority
        {
            get
            {
                bool IsStat = false;

                if (this._priorityType == PriorityTypes.Stat)
                {
                    if (this._statusType != StatusTypes.Reviewed)            // Check status type since verified/checkedout status is also reviewed
                    {
                        TimeSpan studyAge = DateTime.Now - StudyDate;
                        if (studyAge.Days <= DaysToEmphasizeStatStudies)
                        {
                            IsStat = true;
                        }
                    }
                }

                return IsStat;
            }
        }

        private bool _openInViewer;
        public bool OpenInViewer
        {
            get { return _openInViewer; }
            set 
            {
                if (_openInViewer != value)
                {
                    _openInViewer = value;
                    RaisePropertyChanged(() => this.OpenInViewer);
                    // By name: the WPF-typed property cannot be named in an expression where WPF is not installed (Mono).
                    this.OnPropertyChanged(nameof(ShowOpenInViewer));
                }
            }
        }

        /// <summary>
        /// Hidden keeps the marker's layout space when OpenInViewer is false.
        /// </summary>
        public Visibility ShowOpenInViewer
        {
            get
            {
                if (!OpenInViewer)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts at Unknown, so ProcedureStatus reads the Unknown resource text until a status is
        /// set.
        /// </summary>
        private ProcedureStatuses _procedcureStatus = ProcedureStatuses.Unknown;
        public ProcedureStatuses ProcedureStatusesType
        {
            get { return _procedcureStatus; }
            set
            {
                if (_procedcureStatus != value)
                {
                    _procedcureStatus = value;
                    RaisePropertyChanged(() => this.ProcedureStatusesType);
                    RaisePropertyChanged(() => this.ProcedureStatus);
                }
            }
        }

        /// <summary>
        /// The resource key is "ProcedureStatus_" plus the enum name; for example, ReportSigned
        /// reads "ProcedureStatus_ReportSigned". Empty or missing text falls back to "NOT SET!!!".
        /// </summary>
        public string ProcedureStatus
        {
            get
            {
                string loc = Strings.GetString("ProcedureStatus_" + ProcedureStatusesType);
                if (string.IsNullOrEmpty(loc))
                {
                    return "NOT SET!!!";
                }

                return loc;
            }
        }

        private string _organSystem;
        public string OrganSystem
        {
            get { return _organSystem; }
            set
            {
                if (_organSystem != value)
                {
                    _organSystem = value;
                    RaisePropertyChanged(() => this.OrganSystem);
                }
            }
        }

        private string _anatomicLocation;
        public string AnatomicLocation
        {
            get { return _anatomicLocation; }
            set
            {
                if (_anatomicLocation != value)
                {
                    _anatomicLocation = value;
                    RaisePropertyChanged(() => this.AnatomicLocation);
                }
            }
        }

        private string _pathologicCategory;
        public string PathologicCategory
        {
            get { return _pathologicCategory; }
            set
            {
                if (_pathologicCategory != value)
                {
                    _pathologicCategory = value;
                    RaisePropertyChanged(() => this.PathologicCategory);
                }
            }
        }

        private string _quality;
        public string Quality
        {
            get { return _quality; }
            set
            {
                if (_quality != value)
                {
                    _quality = value;
                    RaisePropertyChanged(() => this.Quality);
                }
            }
        }

        private string _difficulty;
        public string Difficulty
        {
            get { return _difficulty; }
            set
            {
                if (_difficulty != value)
                {
                    _difficulty = value;
                    RaisePropertyChanged(() => this.Difficulty);
                }
            }
        }

        private bool _isVisible = true;
        /// <summary>
        /// Starts true, so a new study counts as visible until something clears the flag.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => this.IsVisible);
                }
            }
        }

        private string _pathologicEntity;
        public string PathologicEntity
        {
            get { return _pathologicEntity; }
            set
            {
                if (_pathologicEntity != value)
                {
                    _pathologicEntity = value;
                    RaisePropertyChanged(() => this.PathologicEntity);
                }
            }
        }

        private bool _hasNotes = false;
        /// <summary>
        /// Driven by the Comments setter, but it can also be set on its own without touching
        /// Comments.
        /// </summary>
        public bool HasNotes
        {
            get { return _hasNotes; }
            set
            {
                if (_hasNotes != value)
                {
                    _hasNotes = value;
                    RaisePropertyChanged(() => this.HasNotes);
                }
            }
        }

        private string _comments;
        public string Comments
        {
            get { return _comments; }
            // Keeps HasNotes in step: any non-empty text sets it true, and null or empty sets it
            // false. HasNotes raises its own notification only when its value flips.
            set
            {
                if (_comments != value)
                {
                    _comments = value;
                    RaisePropertyChanged(() => this.Comments);
                    this.HasNotes = !String.IsNullOrEmpty(_comments);
                }
            }
        }
        #endregion

        private bool _cachedOnServer = false;
        public bool CachedOnServer
        {
            get { return _cachedOnServer; }
            set
            {
                if (_cachedOnServer != value)
                {
                    _cachedOnServer = value;
                    RaisePropertyChanged(() => this.CachedOnServer);
                    // By name: the WPF-typed property cannot be named in an expression where WPF is not installed (Mono).
                    this.OnPropertyChanged(nameof(CachedOnServerVisibility));
                }
            }
        }

        /// <summary>
        /// Follows CachedOnServer, hiding without collapsing the indicator's space.
        /// </summary>
        public Visibility CachedOnServerVisibility
        {
            get
            {
                if (!CachedOnServer)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        #region Non UI Fields

        /// <summary>
        /// Plain auto-properties with no change notification, holding identifiers and name parts
        /// beside the display strings above.
        /// </summary>
        public int FacilityID { get; set; }

        public string StudyID { get; set; }

        public int? CurrentUserID { get; set; }

        public string CurrentUserFirstName { get; set; }

        public string CurrentUserLastName { get; set; }

        public string CurrentUserUserName { get; set; }

        public int? RadiologistID { get; set; }

        public string RadiologistFirstName { get; set; }

        public string RadiologistLastName { get; set; }

        public string RadiologistUserName { get; set; }

        public int? ReferringPhysicianID { get; set; }

        public string ReferringPhysicianFirstName { get; set; }

        public string ReferringPhysicianLastName { get; set; }

        public string ReferringPhysicianUserName { get; set; }

        public int? AssignedToID { get; set; }
		
		/// <summary>
		/// One of the three values that IsSameStudy compares.
		/// </summary>
		public string Datasource { get; set; }

        public int ProcedureCodePriority { get; set; }
        public string ProcedureCodes { get; set; }
        public string RelatedProcedureCodes { get; set; }

        #endregion

        #region IGroupable Fields

        /// <summary>
        /// Grouping key required by IGroupable. It is not notified and is not copied by CopyValues.
        /// </summary>
        public string GroupName { get; set; }

        #endregion

        #region ExtendedQuery

        public bool FromExtendedQuery { get; set; }

        #endregion

        #region Custom Methods
        /// <summary>
        /// Identity is the triple StudyUID, PatientGroup and Datasource, compared ordinally and
        /// case-sensitively. Two nulls count as equal, so models missing all three match each
        /// other. No other field, such as PatientId or Accession, takes part.
        /// </summary>
        public Boolean IsSameStudy(BrowserStudyModel comparison)
        {
            // Is this a null object?
            if (comparison == null) return false;

            // Are any of the identifiers different?
            if (StudyUID != comparison.StudyUID) return false;
            if (PatientGroup != comparison.PatientGroup) return false;
            if (Datasource != comparison.Datasource) return false;

            // Everything is the same, thus the same studies
            return true;
        }

        /// <summary>
        /// Assigns through the property setters, so notifying properties raise change only for
        /// values that differ, and their derived texts follow. model must be non-null. CacheCount,
        /// FullyCached, OpenInViewer, IsVisible, GroupName and RelatedProcedureCodes are not copied
        /// and keep this model's values.
        /// </summary>
        public void CopyValues(BrowserStudyModel model)
        {
            PatientId = model.PatientId;
            LastName = model.LastName;
            FirstName = model.FirstName;
            AssignedTo = model.AssignedTo;
            AssignedToDate = model.AssignedToDate;
            BirthDate = model.BirthDate;
            StudyDate = model.StudyDate;
            Gender = model.Gender;
            Modality = model.Modality;
            StudyDescription = model.StudyDescription;
            // Copied without CacheCount, so ImageCountText refreshes but FullyCached keeps its
            // earlier value even if the new count changes the comparison.
            ImageCount = model.ImageCount;
            Accession = model.Accession;
            HasReport = model.HasReport;
            PatientGroup = model.PatientGroup;
            CurrentUser = model.CurrentUser;
            Custom1 = model.Custom1;
            Custom2 = model.Custom2;
            Custom3 = model.Custom3;
            Facility = model.Facility;
            HasCriticalFindings = model.HasCriticalFindings;
            HasKeyImages = model.HasKeyImages;
            StatusType = model.StatusType;
            InstitutionName = model.InstitutionName;
            IsTeachingFile = model.IsTeachingFile;
            IsStudyOfInterest = model.IsStudyOfInterest;
            PreliminaryReadResult = model.PreliminaryReadResult;
            Radiologist = model.Radiologist;
            ReferringPhysician = model.ReferringPhysician;
            SiteCode = model.SiteCode;
            StudyUID = model.StudyUID;
            // A different priority also raises Priority and IsStatPriority.
            PriorityType = model.PriorityType;
            ProcedureStatusesType = model.ProcedureStatusesType;
            OrganSystem = model.OrganSystem;
            AnatomicLocation = model.AnatomicLocation;
            PathologicCategory = model.PathologicCategory;
            Quality = model.Quality;
            Difficulty = model.Difficulty;
            // Also resets HasNotes from the copied text, so HasNotes is never copied directly.
            Comments = model.Comments;
            FacilityID = model.FacilityID;
            StudyID = model.StudyID;
            PathologicEntity = model.PathologicEntity;
            CurrentUserID = model.CurrentUserID;
            CurrentUserFirstName = model.CurrentUserFirstName;
            CurrentUserLastName = model.CurrentUserLastName;
            CurrentUserUserName = model.CurrentUserUserName;
            RadiologistID = model.RadiologistID;
            RadiologistFirstName = model.RadiologistFirstName;
            RadiologistLastName = model.RadiologistLastName;
            RadiologistUserName = model.RadiologistUserName;
            ReferringPhysicianID = model.ReferringPhysicianID;
            ReferringPhysicianFirstName = model.ReferringPhysicianFirstName;
            ReferringPhysicianLastName = model.ReferringPhysicianLastName;
            ReferringPhysicianUserName = model.ReferringPhysicianUserName;
            AssignedToID = model.AssignedToID;
            Datasource = model.Datasource;
            ProcedureCodes = model.ProcedureCodes;
            ProcedureCodePriority = model.ProcedureCodePriority;
            InstitutionalDepartmentName = model.InstitutionalDepartmentName;
            AdmissionID = model.AdmissionID;
            CachedOnServer = model.CachedOnServer;
            FromExtendedQuery = model.FromExtendedQuery;
        }


        #endregion
    }
}
