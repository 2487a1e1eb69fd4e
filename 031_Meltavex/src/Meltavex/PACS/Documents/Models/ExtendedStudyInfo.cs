/*
 * Keeps extra study details and works out how another study relates to a given study.
 * ExtendedStudyInfo deserializes a JSON DICOM-details string into DicomDetailsForHP and exposes
 * its lists, never returning null. It also loads mapped procedure codes on a background call
 * through CacheLoader, guarded by a lock and a subscription handle. PrimaryStudyRelationship
 * listens to PropertyChanged on a base study, a primary study and the primary study's
 * ExtendedStudyInfo. It recomputes Relationship and RelatedProcedureCodePriority whenever
 * ExtendedStudyInfo or MappedProcedureCodes changes, so results fill in as asynchronous loads
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading;

using Meltavex.Common.ComponentModel;
using Meltavex.HealthInformation;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Resources;

using DicomCode = Meltavex.PACS.Services.DicomDetailsForHP.DicomCode;
using Strings = Meltavex.Pacs.Documents.Resources.Strings;

namespace Meltavex.Pacs.Documents.Models
{
    public sealed class ExtendedStudyInfo : Model
    {
        /// <summary>
        /// Null means the mapped codes are not loaded yet; the MappedProcedureCodes getter treats
        /// null as a cue to start a load.
        /// </summary>
        private IEnumerable<ProcedureCodeRelationshipInfo> mappedProcedureCodes;
        /// <summary>
        /// Guards retrievingMappedProcedureCodeObservable so that a start, a finish and Dispose
        /// never interleave on it.
        /// </summary>
        private object mappedProcedureCodesLock;
        /// <summary>
        /// Non-null only while a load is running, so it doubles as the "load in progress" flag that
        /// stops duplicate requests.
        /// </summary>
        private IDisposable retrievingMappedProcedureCodeObservable;

        /// <summary>
        /// The study is required, but dicomDetails may be null or empty, in which case
        /// DicomDetailsHealthCare stays null and every list property returns an empty array.
        /// </summary>
        internal ExtendedStudyInfo(StudyPatientModel study, string dicomDetails)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }
            mappedProcedureCodesLock = new object();
            this.Study = study;
            this.SetDicomDetails(dicomDetails);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the subscription under the lock unsubscribes from a pending load, so a
                // late result cannot set MappedProcedureCodes on a disposed object.
                lock (mappedProcedureCodesLock)
                {
                    if (retrievingMappedProcedureCodeObservable != null)
                    {
                        retrievingMappedProcedureCodeObservable.Dispose();
                        retrievingMappedProcedureCodeObservable = null;
                    }
                }

                this.SetDicomDetails(null);
                this.Study = null;
                this.DicomDetailsHealthCare = null;
            }
            base.Dispose(disposing);
        }

        #region Accessors

        internal StudyPatientModel Study { get; private set; }

        internal DicomDetailsForHP DicomDetailsHealthCare { get; private set; }

        #endregion

        #region Properties

        /// <summary>Gets the list of Modalities as found in the DicomDetails stored in the database, or as read off the first image, depending on the datasource.</summary>
        /// <value>The Modalities</value>
        public IEnumerable<string> Modalities
        {
            get
            {
                // Each list property follows this pattern: it returns the deserialized list when
                // details exist, otherwise a new empty array, so callers can enumerate without
                // null checks.
                if (this.DicomDetailsHealthCare != null)
                {
                    return this.DicomDetailsHealthCare.Modalities;
                }
                else
                {
                    return new string[0];
                }
            }
        }

        /// <summary>Gets the list of Lateralities as found in the DicomDetails stored in the database, or as read off the first image, depending on the datasource.</summary>
        /// <value>The Lateralities.</value>
        public IEnumerable<string> Lateralities
        {
            get
            {
                if (this.DicomDetailsHealthCare != null)
                {
                    return this.DicomDetailsHealthCare.Lateralities;
                }
                else
                {
                    return new string[0];
                }
            }
        }

        /// <summary>Gets the list of Anatomic Regions as found in the DicomDetails stored in the database, or as read off the first image, depending on the datasource.</summary>
        /// <value>The list of anatomic region codes.</value>
        public IEnumerable<DicomCode> AnatomicRegions
        {
            get
            {
                if (this.DicomDetailsHealthCare != null)
                {
                    return this.DicomDetailsHealthCare.AnatomicRegions;
                }
                else
                {
                    return new DicomCode[0];
                }
            }
        }

        /// <summary>Gets the list of Procedure Codes as found in the DicomDetails stored in the database, or as read off the first image, depending on the datasource.</summary>
        /// <value>The list of procedure codes.</value>
        public IEnumerable<DicomCode> ProcedureCodes
        {
            get
            {
                if (this.DicomDetailsHealthCare != null)
                {
                    return this.DicomDetailsHealthCare.ProcedureCodes;
                }
                else
                {
                    return new DicomCode[0];
                }
            }
        }

        /// <summary>Gets the list of Reason For Procedure codes as found in the DicomDetails stored in the database, or as read off the first image, depending on the datasource.</summary>
        /// <value>The list of reason for procedure codes.</value>
        public IEnumerable<DicomCode> ReasonForProcedureCodes
        {
            get
            {
                if (this.DicomDetailsHealthCare != null)
                {
                    return this.DicomDetailsHealthCare.ReasonForProcedureCodes;
                }
                else
                {
                    return new DicomCode[0];
                }
            }
        }

        /// <summary>Gets the list of ProcedureCodeRelationshipInfos, as created from calling the ProcedureCodeRelationship service with the ProcedureCodes.</summary>
        /// <value>The list of mapped Procedure Codes.</value>
        public IEnumerable<ProcedureCodeRelationshipInfo> MappedProcedureCodes
        {
            get
            {
                // The first read only starts the load and returns an empty array; the real list
                // arrives later through the PropertyChanged notification raised by the setter. If
                // there is no datasource or no procedure codes, no load starts, the field stays
                // null, and every read repeats this check.
                if (mappedProcedureCodes == null)
                {
                    this.RefreshMappedProcedureCodes();
                }
                return mappedProcedureCodes != null ? mappedProcedureCodes : new ProcedureCodeRelationshipInfo[0];
            }
            private set
            {
                mappedProcedureCodes = value;
                // PrimaryStudyRelationship listens for this name to recompute the procedure-code
                // priority.
                OnPropertyChanged("MappedProcedureCodes");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// If a load is already running, this does nothing, so repeated calls cannot stack
        /// requests.
        /// </summary>
        public void RefreshMappedProcedureCodes()
        {
            lock (mappedProcedureCodesLock)
            {
                if (this.retrievingMappedProcedureCodeObservable == null)
                    LoadMappedProcedureCodes();
            }
        }

        private void SetDicomDetails(string dicomDetails)
        {
            // Both null and "" clear the details rather than attempting to deserialize.
            if(string.IsNullOrEmpty(dicomDetails))
            {
                this.DicomDetailsHealthCare = null;
                return;
            }
            this.DicomDetailsHealthCare = DicomDetailsForHP.DeSerializeWithJSON(dicomDetails);
        }

        private void LoadMappedProcedureCodes()
        {
            // A lookup needs both a datasource and at least one procedure code; otherwise nothing
            // is requested and the handle stays null.
            if (this.Study.Datasource != null && this.ProcedureCodes.Count() > 0)
            {
                var procedureCodeArgs = new CacheLoader.ProcedureCodeArgs
                {
                    DataSource = this.Study.Datasource,
                    Codes = this.ProcedureCodes
                };
                // ToAsync wraps the synchronous CacheLoader call so it runs off the calling
                // thread, and invoking it with procedureCodeArgs starts it. The handle is assigned
                // while RefreshMappedProcedureCodes still holds the lock.
                retrievingMappedProcedureCodeObservable = Observable.ToAsync<object, IEnumerable<ProcedureCodeRelationshipInfo>>(CacheLoader.LoadProcedureCodeRelations)(procedureCodeArgs)
                    .Subscribe(OnLoadMappedProcedureCodesSuccess, OnLoadMappedProcedureCodesFailed, OnLoadMappedProcedureCodesEnded);
            }
        }

        private void OnLoadMappedProcedureCodesSuccess(IEnumerable<ProcedureCodeRelationshipInfo> items)
        {
            // Goes through the property setter so listeners get a MappedProcedureCodes change.
            MappedProcedureCodes = items;
        }

        /// <summary>
        /// Logs with the datasource name and study UID. It then clears the handle itself, because
        /// an Rx sequence that ends in OnError does not also call OnCompleted.
        /// </summary>
        private void OnLoadMappedProcedureCodesFailed(Exception exception)
        {
            var Log = new LogRequestEventArgs(
                string.Format(Strings.ErrorReadingDicomDetailsFromDatasource, this.Study.Datasource.SourceName, this.Study.StudyInstanceUID), 
                LogLevel.Error, exception);
            base.OnLogRequest(Log);

            OnLoadMappedProcedureCodesEnded();
        }

        /// <summary>
        /// Clearing the handle lets a later RefreshMappedProcedureCodes start a new load.
        /// </summary>
        private void OnLoadMappedProcedureCodesEnded()
        {
            lock (mappedProcedureCodesLock)
            {
                if (this.retrievingMappedProcedureCodeObservable != null)
                {
                    this.retrievingMappedProcedureCodeObservable.Dispose();
                    this.retrievingMappedProcedureCodeObservable = null;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Compares a fixed base study with a changeable primary study. It keeps the relationship
    /// between the two and a procedure-code priority current as either study's extended info
    /// arrives.
    /// </summary>
    public sealed class PrimaryStudyRelationship : Model
    {
        private StudyPatientModel baseStudy;
        private StudyPatientModel primaryStudy;
        private StudyRelationship relationship;
        /// <summary>
        /// -1 means no procedure-code relationship; 0 is used when the primary study is the base
        /// study itself; any other value comes from StudiesHelper.
        /// </summary>
        private int relatedProcedureCodePriority = -1;

        internal PrimaryStudyRelationship(StudyPatientModel study)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }
            // Hooks the base study's change events and starts loading its extended info if needed.
            this.SetOwnStudy(study);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting PrimaryStudy to null detaches its handlers and resets Relationship to
                // None and the priority to -1 before the base study is released.
                this.PrimaryStudy = null;
                this.SetOwnStudy(null);
            }
            base.Dispose(disposing);
        }

        /// <summary>Gets the study that the PrimaryStudy will be compared against.</summary>
        /// <returns>The base study.</returns>
        internal StudyPatientModel GetOwnStudy()
        {
            return baseStudy;
        }

        /// <summary>Sets the study that the PrimaryStudy will be compared against.</summary>
        /// <param name="value">The base study.</param>
        private void SetOwnStudy(StudyPatientModel value)
        {
            if (baseStudy != null)
            {
                // Detaches from the previous base study first, so an old study cannot keep
                // triggering recomputation.
                baseStudy.PropertyChanged -= baseStudy_PropertyChanged;
            }
            if ((baseStudy = value) != null)
            {
                baseStudy.PropertyChanged += baseStudy_PropertyChanged;
                // The load is asynchronous; its completion is seen through the "ExtendedStudyInfo"
                // change handled by baseStudy_PropertyChanged.
                if (baseStudy.ExtendedStudyInfo == null)
                {
                    baseStudy.LoadExtendedStudyInfoAsync();
                }
            }
        }

        /// <summary>Gets or sets the study that should be compared against the BaseStudy.</summary>
        /// <value>The primary study.</value>
        public StudyPatientModel PrimaryStudy
        {
            get { return primaryStudy; }
            set
            {
                // Assigning the same study again changes nothing and raises no events.
                if (value != primaryStudy)
                {
                    if (primaryStudy != null)
                    {
                        primaryStudy.PropertyChanged -= primaryStudy_PropertyChanged;
                        if (primaryStudy.ExtendedStudyInfo != null)
                        {
                            // Also detaches from the old study's extended info, otherwise its
                            // MappedProcedureCodes changes would still update this relationship.
                            primaryStudy.ExtendedStudyInfo.PropertyChanged -= primaryStudyExtendedInfo_PropertyChanged;
                        }
                    }
                    if ((primaryStudy = value) != null)
                    {
                        primaryStudy.PropertyChanged += primaryStudy_PropertyChanged;
                        if (primaryStudy.ExtendedStudyInfo == null)
                        {
                            // When extended info is not loaded yet, the subscription to it is made
                            // later in primaryStudy_PropertyChanged, once the study reports the
                            // new value.
                            primaryStudy.LoadExtendedStudyInfoAsync();
                        }
                        else
                        {
                            primaryStudy.ExtendedStudyInfo.PropertyChanged += primaryStudyExtendedInfo_PropertyChanged;
                        }
                    }
                    OnPropertyChanged("PrimaryStudy");
                    // Recomputes at once with whatever data is available; later events refine the
                    // result.
                    UpdateStudyRelationship();
                }
            }
        }

        /// <summary>Gets the relationship between the PrimaryStudy and the BaseStudy based on their patient data.</summary>
        /// <value>The relationship between the PrimaryStudy and the BaseStudy.</value>
        public StudyRelationship Relationship
        {
            get { return relationship; }
            private set
            {
                if (value != relationship)
                {
                    relationship = value;
                    OnPropertyChanged("Relationship");
                }
            }
        }

        /// <summary>Gets the relationship between the ProcedureCodes found in the PrimaryStudy with those found in the BaseStudy. Returns -1 if no relationship.</summary>
        /// <value>The relationship between the ProcedureCodes in the PrimaryStudy and those found in the BaseStudy.</value>
        public int RelatedProcedureCodePriority
        {
            get { return relatedProcedureCodePriority; }
            private set
            {
                if (value != relatedProcedureCodePriority)
                {
                    relatedProcedureCodePriority = value;
                    OnPropertyChanged("RelatedProcedureCodePriority");
                }
            }
        }

        /// <summary>
        /// Only ExtendedStudyInfo matters for the base study, since its mapped procedure codes are
        /// never used in the comparison.
        /// </summary>
        private void baseStudy_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExtendedStudyInfo":// refresh the relationship
                    UpdateStudyRelationship();
                    break;

            }
        }

        private void primaryStudy_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExtendedStudyInfo":// refresh the relationship
                    // Subscribes to the newly loaded extended info so that its asynchronously
                    // loaded MappedProcedureCodes also trigger a recompute.
                    if (PrimaryStudy.ExtendedStudyInfo != null)
                    {
                        PrimaryStudy.ExtendedStudyInfo.PropertyChanged += primaryStudyExtendedInfo_PropertyChanged;
                    }
                    UpdateStudyRelationship();
                    break;
            }
        }

        private void primaryStudyExtendedInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MappedProcedureCodes":
                    UpdateStudyRelationship();
                    break;
            }
        }

        /// <summary>Determines the relationship between the PrimaryStudy and BaseStudy</summary>
        private void UpdateStudyRelationship()
        {
            // Three cases. No primary study gives None and -1. The primary being the same instance
            // as the base gives Self and 0. Otherwise both are computed by StudiesHelper from the
            // patient data and DICOM details.
            if (PrimaryStudy == null)
            {
                this.Relationship = StudyRelationship.None;
                this.RelatedProcedureCodePriority = -1;
            }
            else if (this.GetOwnStudy() == this.PrimaryStudy)
            {
                this.Relationship = StudyRelationship.Self;
                this.RelatedProcedureCodePriority = 0;
            }
            else
            {
                // A primary study without extended info contributes null details and null mapped
                // codes. Reading MappedProcedureCodes may itself start a load, and ToList takes a
                // snapshot of whatever is loaded now, possibly empty.
                var primaryStudyDataExtension = new RelatedPatientStudyInfo
                {
                    DicomDetails = PrimaryStudy.ExtendedStudyInfo == null ? null : PrimaryStudy.ExtendedStudyInfo.DicomDetailsHealthCare,
                    MappedProcedureCodes = PrimaryStudy.ExtendedStudyInfo == null ? null : PrimaryStudy.ExtendedStudyInfo.MappedProcedureCodes.ToList(),
                    PatientData = PrimaryStudy.ToPatientStudyInfo()
                };
                // The base side supplies no mapped codes; only its raw procedure codes are
                // compared, below.
                var baseStudyDataExtension = new RelatedPatientStudyInfo
                {
                    DicomDetails = this.GetOwnStudy().ExtendedStudyInfo == null ? null : this.GetOwnStudy().ExtendedStudyInfo.DicomDetailsHealthCare,
                    PatientData = this.GetOwnStudy().ToPatientStudyInfo()
                };

                this.Relationship = StudiesHelper.GetStudyRelationship(primaryStudyDataExtension, baseStudyDataExtension);

                // Stays -1 unless the primary has mapped codes and the base has DICOM details. For
                // example, a primary with extended info but no codes loaded yet passes an empty
                // list, and the helper decides the result from that.
                int procedureCodeRelationship = -1;
                if (primaryStudyDataExtension.MappedProcedureCodes != null && baseStudyDataExtension.DicomDetails != null)
                {
                    // Only the Code values of the base study's procedure codes are compared
                    // against the primary's mapped relationships.
                    procedureCodeRelationship = StudiesHelper.GetProcedureCodeRelationship(primaryStudyDataExtension.MappedProcedureCodes,
                                                                                        baseStudyDataExtension.DicomDetails.ProcedureCodes.Select(x => x.Code));
                }
                this.RelatedProcedureCodePriority = procedureCodeRelationship;
            }
        }
    }
}
