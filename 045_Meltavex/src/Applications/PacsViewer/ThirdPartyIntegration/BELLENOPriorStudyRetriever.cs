/*
 * Gathers a patient's current mammography study and a limited set of prior MG, breast US and
 * breast MR studies, caches their images on the client, and sorts the DICOM files into labelled
 * modality groups for an external mammography system. It also applies study status changes that
 * the system requests. GetThisAndPriorStudies picks the studies. GetStudiesForPatient uses that
 * pick (or one study looked up by UID), runs CacheStudies on a delegate while a modal progress
 * form waits on its handle, and then buckets each file by file-name prefix, SOP class and
 * modality. SetGroupStatus runs on a Task and reuses the same pick to decide which studies to
 * transition. Both paths start from GetCurrentPatientStudyInfoAndDataSource. The history counts
 * and description terms are read from machine settings once and kept in static fields.
 */
using System;
using System.IO;
using Meltavex.Common.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.Applications.PacsViewer.DataConverters;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Data.Linq;
using Meltavex.Libraries.Viewer.Extensions.Mammo;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
    /// <summary>
    /// Implementation of the interface to get prior studies for mammography third party systems.
    /// Note that this shouldn't be used by other modules.  If we need it in another module we should
    /// move this to an interface in Meltavex.Pacs.ViewerDicomImaging like the ITPSHelper is in the
    /// component browser.  There isn't a neat way to do the main viewer without this components 
    /// closer integration with the studybrowser
    /// </summary>
    public class BELLENOPriorStudyRetriever : ITPSStatusChangedProvider, IFindingsProvider
    {
        /// <summary>Holds the used application settings object.</summary>
        private static readonly ApplicationSettings _settings = new ApplicationSettings();

        /// <summary>
        /// The open study's view model. SetGroupStatus reuses it for the matching study and reads
        /// its document data, and GetCurrentPatientStudyInfoAndDataSource reads its AutoOpened flag
        /// and fallback data source.
        /// </summary>
        private StudyDocumentViewModel _studyDocViewModel;
        /// <summary>
        /// When this is null, SetGroupStatus changes no study status, but it still runs its
        /// CompleteFinal handling and filter refresh.
        /// </summary>
        private IStudyStatusController _studyStatusController;

        /// <summary>
        /// Signature used to run CacheStudies asynchronously through BeginInvoke/EndInvoke in
        /// GetStudiesForPatient.
        /// </summary>
        private delegate void CacheStudiesDelegate(PatientStudyItem[] selectedStudies);

        /// <summary>
        /// Constructor for the belleno interface object.  It is assumable that the studyDocViewModel is for the
        /// open study that we are interested in getting prior studies for and modifying the status of.
        /// </summary>
        /// <param name="studyDocViewModel">view model for the open mammography study</param>
        /// <param name="studyStatusController">controller used to change the study status; may be null.</param>
        public BELLENOPriorStudyRetriever(StudyDocumentViewModel studyDocViewModel, IStudyStatusController studyStatusController)
        {
            // Both references are stored as given; the view model is dereferenced later in several
            // methods, so it must be non-null.
            _studyDocViewModel = studyDocViewModel;
            _studyStatusController = studyStatusController;
        }

        #region Settings

        /// <summary>
        /// Gets the number of prior mammo exams to download for a mammo
        /// </summary>
        private static int MammoBELLENOPatientHistoryCount
        {
            get
            {
                // Lazy one-time read: the first access parses the machine setting and stores it in
                // the static nullable, and later changes to the setting are not seen. For example,
                // "5" gives 5 and "five" falls back to 3. A negative value such as "-1" parses and
                // is kept.
                if (!_MammoBELLENOPatientHistoryCount.HasValue)
                {
                    string mammoBELLENOPatientHistoryCountString = _settings.Machine.GetString("Mammo BELLENO Patient History Count", "3");
                    int parseInt;
                    if (!Int32.TryParse(mammoBELLENOPatientHistoryCountString, out parseInt))
                        _MammoBELLENOPatientHistoryCount = 3;
                    else
                        _MammoBELLENOPatientHistoryCount = parseInt;
                }
                return _MammoBELLENOPatientHistoryCount.Value;
            }
        }
        /// <summary>
        /// Backing field for the MG history count; null means the setting has not been read yet.
        /// </summary>
        private static int? _MammoBELLENOPatientHistoryCount = null;

        /// <summary>
        /// Gets the number of prior ultrasounds to download for a mammo
        /// </summary>
        private static int MammoBELLENOUsPatientHistoryCount
        {
            get
            {
                // Same lazy pattern as the MG count, with a default of 1 when the key is missing
                // or unparsable.
                if (!_MammoBELLENOUsPatientHistoryCount.HasValue)
                {
                    string mammoBELLENOUsPatientHistoryCountString = _settings.Machine.GetString("Mammo BELLENO US Patient History Count", "1");
                    int parseInt;
                    if (!Int32.TryParse(mammoBELLENOUsPatientHistoryCountString, out parseInt))
                        _MammoBELLENOUsPatientHistoryCount = 1;
                    else
                        _MammoBELLENOUsPatientHistoryCount = parseInt;
                }
                return _MammoBELLENOUsPatientHistoryCount.Value;
            }
        }
        private static int? _MammoBELLENOUsPatientHistoryCount = null;

        /// <summary>
        /// Gets the number of MRIs to download
        /// </summary>
        private static int MammoBELLENOMriPatientHistoryCount
        {
            get
            {
                // Same lazy pattern again for MR/MRI priors, defaulting to 1.
                if (!_MammoBELLENOMriPatientHistoryCount.HasValue)
                {
                    string mammoBELLENOMriPatientHistoryCountString = _settings.Machine.GetString("Mammo BELLENO MR Patient History Count", "1");
                    int parseInt;
                    if (!Int32.TryParse(mammoBELLENOMriPatientHistoryCountString, out parseInt))
                        _MammoBELLENOMriPatientHistoryCount = 1;
                    else
                        _MammoBELLENOMriPatientHistoryCount = parseInt;
                }
                return _MammoBELLENOMriPatientHistoryCount.Value;
            }
        }
        private static int? _MammoBELLENOMriPatientHistoryCount = null;

        /// <summary>
        /// Gets the anatomical areas to match for US or MRI
        /// </summary>
        private static string[] MammoBELLENOPriorStudyDescriptionMatch
        {
            get
            {
                // Splits the setting on semicolons and drops empty entries, so "breast;;chest"
                // gives two terms. Entries are not trimmed, so "breast; chest" keeps the leading
                // space in " chest".
                if (null == _MammoBELLENOPriorStudyDescriptionMatch)
                    _MammoBELLENOPriorStudyDescriptionMatch = _settings.Machine.GetString("Mammo BELLENO Prior Study Description Match", "breast").Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
                return _MammoBELLENOPriorStudyDescriptionMatch;
            }
        }
        /// <summary>
        /// The same array instance is handed to every caller, so modifying it would change what
        /// later reads see.
        /// </summary>
        private static string[] _MammoBELLENOPriorStudyDescriptionMatch = null;

        #endregion

        #region GetThisAndPriorStudies

        /// <summary>
        /// Using the currently selected study, will return the studies for this patient that we want to examine
        /// </summary>
        /// <returns></returns>
        public List<PatientStudyInfo> GetThisAndPriorStudies(PatientStudyInfo primaryStudy, DataSource dataSource)
        {
            // Feeds the cached machine settings into the overload that does the work.
            return GetThisAndPriorStudies(primaryStudy, dataSource, MammoBELLENOPriorStudyDescriptionMatch, MammoBELLENOPatientHistoryCount, MammoBELLENOMriPatientHistoryCount, MammoBELLENOUsPatientHistoryCount);
        }

        /// <summary>
        /// Using the currently selected study, will return the studies for this patient that we want to examine
        /// </summary>
        /// <remarks>
        /// Viewer might need to call this
        /// </remarks>
        /// <returns></returns>
        public List<PatientStudyInfo> GetThisAndPriorStudies(PatientStudyInfo primaryStudy, DataSource dataSource, string[] mammoBELLENOPriorStudyDescriptionMatch, int mammoBELLENOPatientHistoryCount, int mammoBELLENOMriPatientHistoryCount, int mammoBELLENOUsPatientHistoryCount)
        {
            // Missing input yields an empty list rather than null. GetStudiesForPatient then
            // returns an empty array, and SetGroupStatus transitions nothing.
            if (null == dataSource || null == primaryStudy)
                return new List<PatientStudyInfo>();

            // The lookup key is the primary study's patient ID and group.
            var athlete = new PatientIdentifier { PatientID = primaryStudy.PatientID, PatientGroup = primaryStudy.PatientGroup};
            // Sorting newest-first before filtering makes each Take below keep the most recent
            // studies of its modality. The query is deferred, so the ordering and filter run again
            // for each of the three enumerations below.
            var retVal = dataSource.PatientData.ReadPatientStudiesForPatient(athlete)
                                   .OrderByDescending(st => st.StudyDate)
                                   .Where(st =>
                                          {
                                              // Rechecks the patient ID on each returned record
                                              // and drops any that differ.
                                              if (st.PatientID != athlete.PatientID) 
                                                  return false;
                                              // MG studies are kept regardless of anatomical area;
                                              // only US and MR are filtered by the configured
                                              // description terms.
                                              if (st.Modality == "MG")
                                                  return true;
                                              // A US study is kept only when its AnatomicalArea
                                              // partially matches one of the configured terms.
                                              if (st.Modality == "US" && mammoBELLENOPriorStudyDescriptionMatch.ContainsPartialStringMatch(st.AnatomicalArea))
                                                  return true;
                                              // Both "MR" and "MRI" modality codes are accepted
                                              // here and in the MR limit below.
                                              if ((st.Modality == "MR" || st.Modality == "MRI") && mammoBELLENOPriorStudyDescriptionMatch.ContainsPartialStringMatch(st.AnatomicalArea))
                                                  return true;
                                              return false;
                                          });

            // Limit each region to a specified number
            List<PatientStudyInfo> mgHistory = retVal.Where(st => st.Modality == "MG").Take(mammoBELLENOPatientHistoryCount + 1).ToList();
            // The MG list above takes count + 1 so it can hold the current study plus count
            // priors. With a count of 3, up to four MG studies are kept. MR and US take exactly
            // their configured counts.
            IEnumerable<PatientStudyInfo> mriHistory = retVal.Where(st => st.Modality == "MR" || st.Modality == "MRI").Take(mammoBELLENOMriPatientHistoryCount);
            IEnumerable<PatientStudyInfo> usHistory = retVal.Where(st => st.Modality == "US").Take(mammoBELLENOUsPatientHistoryCount);

            // Sanity check
            if (!mgHistory.Any(st => st.StudyUID == primaryStudy.StudyUID))
                mgHistory.Insert(0, primaryStudy);

            // If the primary study is not among the kept MG studies, it is inserted first, so the
            // result always contains it. With a count of 3 and four newer MG studies, the MG part
            // then holds five entries. Otherwise the primary study sits at its date position. MG
            // entries come first, then MR, then US.
            return mgHistory.Concat(mriHistory).Concat(usHistory).ToList();
        }

        #endregion

        #region ITPSStatusChangedProvider Implementation

        /// <summary>
        /// Implements ITPSStatusChangedProvider.SetStudyGroupStatus
        /// </summary>
        void ITPSStatusChangedProvider.SetStudyGroupStatus(string[] studyInstanceUIDs, string patientID, string patientGroup, StudyStatusTransition transitionStatus)
        {
            // Runs SetGroupStatus on a thread-pool task and returns at once, so the caller gets
            // neither completion nor any exception back.
            Task loadWorkToDo = new Task(() => this.SetGroupStatus(studyInstanceUIDs, patientID, patientGroup, transitionStatus));
            loadWorkToDo.Start();
        }

        /// <summary>
        /// Implements ITPSStatusChangedProvider.ReportError
        /// </summary>
        void ITPSStatusChangedProvider.ReportError(string error, Exception ex)
        {
            // Log error for support to resolve / diagnose
            Meltavex.Instrumentation.Logging.Default.Error(error, ex);
            // Also inform the user a problem occurred
            Meltavex.Pacs.PacsViewer.App.Instance.ShowError(null, error, null, ex);
        }

        /// <summary>
        /// Implements ITPSStatusChangedProvider.GetModalityGroupForSinglePriorStudy
        /// </summary>
        public BELLENOModalityGroup[] GetModalityGroupForSinglePriorStudy(string studyUID)
        {
            // GetStudiesForPatient never reads its patientID argument. In this mode the single
            // study is looked up by UID in the current data source.
            return this.GetStudiesForPatient(null, studyUID, StudyRetrievalMode.SinglePriorByUID);
        }
        
        /// <summary>
        /// Implements ITPSStatusChangedProvider.GetStudiesForPatient
        /// </summary>
        BELLENOModalityGroup[] ITPSStatusChangedProvider.GetStudiesForPatient(string patientID)
        {
            // In this mode the studies come from the current browser selection through
            // GetThisAndPriorStudies, not from the patientID passed in.
            return this.GetStudiesForPatient(patientID, null, StudyRetrievalMode.AllStudiesForPatient);
        }

        #endregion

        #region GetStudiesForPatient

        /// <summary>
        /// Caches the requested studies and groups their files by type
        /// </summary>
        private BELLENOModalityGroup[] GetStudiesForPatient(string patientID, string studyUID, StudyRetrievalMode retrievalMode)
        {
            // Only non-empty groups are appended, in the fixed order at the end of this method.
            List<BELLENOModalityGroup> retVal = new List<BELLENOModalityGroup>();
            DataSource dataSource = null;

            bool parseSecondaryCapture;
            // Read on every call rather than cached. It defaults to true, but an unparsable value
            // such as "yes" leaves the flag false, because TryParse sets false on failure.
            Boolean.TryParse(_settings.Machine.GetString("Mammo BELLENO Parse Secondary Capture", "true"), out parseSecondaryCapture);

            // Also supplies the data source that both branches below use for lookups and file
            // retrieval.
            var currentStudyInfo = GetCurrentPatientStudyInfoAndDataSource(out dataSource);
            List<PatientStudyItem> selectedStudies = null;

            if (retrievalMode == StudyRetrievalMode.AllStudiesForPatient)
            {
                // Wraps each selected study with its data source so CacheStudies and file
                // retrieval can reach the study's patient data.
                selectedStudies = GetThisAndPriorStudies(currentStudyInfo, dataSource).Select(psi => new PatientStudyItem(dataSource, psi)).ToList();
            }
            else
            {
                // Looks the requested study up by UID and wraps it as a one-item selection.
                var study = dataSource.PatientData.ReadStudy(studyUID);
                var patientStudy = new PatientStudyItem(dataSource, study.ToPatientStudyInfo());
                selectedStudies = new List<PatientStudyItem>();
                selectedStudies.Add(patientStudy);
            }


            // Exit now if nothing found
            if (selectedStudies == null || !selectedStudies.Any())
                return retVal.ToArray();

            // Cache the patient studies
            var cacheDel = new CacheStudiesDelegate(CacheStudies);
            // CacheStudies runs on a background thread, and the progress form is given the call's
            // wait handle.
            var cacheAsyncResult = cacheDel.BeginInvoke(selectedStudies.ToArray(), null, null);
            using (AsyncStatusForm asForm = new AsyncStatusForm(Strings.BELLENOCachingImagesTitle, Strings.BELLENOCachingImages, cacheAsyncResult.AsyncWaitHandle))
            {
                // ShowDialog blocks this thread while the form is open.
                asForm.ShowDialog();
                asForm.Visible = true;
                // EndInvoke waits for caching to finish and rethrows any exception that escaped
                // CacheStudies. CacheStudies itself logs and swallows per-study failures.
                cacheDel.EndInvoke(cacheAsyncResult);
            }

            // Construct the structure that we are going to return
            BELLENOModalityGroup bellenoModalityMGCurrent = new BELLENOModalityGroup { Modality = "MGcurrent" };
            // Each group's Modality string is the label the caller receives, paired with the list
            // that fills it.
            List<BELLENODicomObject> bellenoMGCurrent = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalityMGPrior = new BELLENOModalityGroup { Modality = "MGprior" };
            List<BELLENODicomObject> bellenoMGPrior = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalityPRGSPS = new BELLENOModalityGroup { Modality = "GSPS" };
            List<BELLENODicomObject> bellenoPRGSPS = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalityMamoCAD = new BELLENOModalityGroup { Modality = "CAD" };
            List<BELLENODicomObject> bellenoMamoCAD = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalitySRKOS = new BELLENOModalityGroup { Modality = "KOS" };
            List<BELLENODicomObject> bellenoSRKOS = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalitySR = new BELLENOModalityGroup { Modality = "SR" };
            List<BELLENODicomObject> bellenoSR = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalitySC = new BELLENOModalityGroup { Modality = "SC" };
            List<BELLENODicomObject> bellenoSC = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalityMRI = new BELLENOModalityGroup { Modality = "MRI" };
            List<BELLENODicomObject> bellenoMRIBreast = new List<BELLENODicomObject>();
            BELLENOModalityGroup bellenoModalityUS = new BELLENOModalityGroup { Modality = "US" };
            List<BELLENODicomObject> bellenoUSBreast = new List<BELLENODicomObject>();

            // Loop through and split up the files into the various buckets
            foreach (PatientStudyItem psi in selectedStudies)
            {
                // Files are listed per study after caching has completed.
                string[] files = dataSource.PatientData.RetrieveDicomFiles(psi.Data.PatientGroup, psi.Data.PatientID, psi.Data.StudyUID, psi.Data.Modality);
                foreach (string file in files)
                {
                    BELLENODicomObject tmpObj = new BELLENODicomObject
                    {
                        StudyInstanceUID = psi.Data.StudyUID,
                        StudyDateTime = psi.Data.StudyDate,
                        Path = file
                    };

                    // Each modality has weirdness about how we are supposed to tell each type of study.  This is going to be complicated and ugly
                    string fname = Path.GetFileName(file) ?? string.Empty;
                    // The file is opened only when its name starts with "SR" or secondary-capture
                    // parsing is enabled. With parsing off, non-SR files are never read and cannot
                    // move to the SC group.
                    var dicomFile = (fname.StartsWith("SR") || parseSecondaryCapture) ? DicomFile.FromFile(file) : null;
                    // Stays null for files that match no branch below, and such files are left out
                    // of every group.
                    List<BELLENODicomObject> currentList = null;
                    // The file-name prefix is tested first ("SR" before "PR"), and only then the
                    // study's modality. So a PR-named file in an MG study goes to GSPS, not to an
                    // MG group.
                    if (fname.StartsWith("SR"))
                    {
                        if (null != dicomFile)
                        {
                            var md = dicomFile.MetaData;
                            // The media storage SOP class from the file meta information splits SR
                            // files into CAD, KOS or plain SR.
                            Uid abstact = md.MediaStorageSopClassUid;
                            if (abstact == WellKnownASNs.MammographyCADStructuredReport) 
                                currentList = bellenoMamoCAD;
                            else if (abstact == WellKnownASNs.KeyObjectSelectionDocument)
                                currentList = bellenoSRKOS; // Yes, this is weird, I'm sorry that 3rd party vendors don't know the smart way of encoding KOS
                            else
                                currentList = bellenoSR;
                        }
                    }
                    else if (fname.StartsWith("PR"))
                        currentList =bellenoPRGSPS;
                    else if (psi.Data.StudyUID == currentStudyInfo.StudyUID && psi.Data.Modality == "MG" )
                    {
                        // The open study's MG files go to MGcurrent when all studies are fetched,
                        // but to MGprior when the study is requested as a single prior.
                        if (retrievalMode == StudyRetrievalMode.AllStudiesForPatient)
                            currentList = bellenoMGCurrent;
                        else
                            currentList = bellenoMGPrior;
                    }
                    else if (psi.Data.Modality == "US") 
                        currentList = bellenoUSBreast;
                    else if (psi.Data.Modality == "MR" || psi.Data.Modality == "MRI") 
                        currentList = bellenoMRIBreast;
                    else if (psi.Data.Modality == "MG")
                        currentList = bellenoMGPrior;

                    if (currentList != null)
                    {
                        // Every matched file is added to its bucket first. The check below may
                        // then move it to the SC group.
                        currentList.Add(tmpObj);

                        // Handle Secondary Capture or Key Object Selection documents
                        if (parseSecondaryCapture && null != dicomFile && !(new SOPCommonModuleIOD(dicomFile.DataSet).SOPClassUID != WellKnownASNs.SecondaryCaptureImageStorage))
                        {
                            // Sometimes Hebrew syngo puts CAD results as Secondary Capture, but we need to take those results and treat them like CAD
                            bellenoSC.Add(tmpObj);
                            // A file whose SOP class is Secondary Capture Image Storage ends up
                            // only in the SC group, whichever bucket it first landed in. This
                            // requires parsing to be enabled and the file to have matched some
                            // bucket.
                            if (currentList.Contains(tmpObj))
                                currentList.Remove(tmpObj);
                        }
                    }
                }
            }

            // When fetching all studies, at least one current MG, US or MR file is required. A
            // selection with only prior MG, GSPS or SR files throws. Single-prior requests may
            // return an empty result.
            if (!bellenoMGCurrent.Any() && !bellenoUSBreast.Any() && !bellenoMRIBreast.Any() && (retrievalMode != StudyRetrievalMode.SinglePriorByUID))
                throw new ApplicationException("An active study was not detected. Please restart PACS and start over.");
            
            // Groups are appended in this order: MGcurrent, MGprior, GSPS, CAD, KOS, SR, SC, US,
            // MRI. Empty groups are skipped, so the result has at most nine entries.
            if (bellenoMGCurrent.Any())
            {
                bellenoModalityMGCurrent.BELLENODicomObjects = bellenoMGCurrent.ToArray();
                retVal.Add(bellenoModalityMGCurrent);
            }
            if (bellenoMGPrior.Any())
            {
                bellenoModalityMGPrior.BELLENODicomObjects = bellenoMGPrior.ToArray();
                retVal.Add(bellenoModalityMGPrior);
            }
            if (bellenoPRGSPS.Any())
            {
                bellenoModalityPRGSPS.BELLENODicomObjects = bellenoPRGSPS.ToArray();
                retVal.Add(bellenoModalityPRGSPS);
            }
            if (bellenoMamoCAD.Any())
            {
                bellenoModalityMamoCAD.BELLENODicomObjects = bellenoMamoCAD.ToArray();
                retVal.Add(bellenoModalityMamoCAD);
            }
            if (bellenoSRKOS.Any())
            {
                bellenoModalitySRKOS.BELLENODicomObjects = bellenoSRKOS.ToArray();
                retVal.Add(bellenoModalitySRKOS);
            }
            if (bellenoSR.Any())
            {
                bellenoModalitySR.BELLENODicomObjects = bellenoSR.ToArray();
                retVal.Add(bellenoModalitySR);
            }
            if (bellenoSC.Any())
            {
                bellenoModalitySC.BELLENODicomObjects = bellenoSC.ToArray();
                retVal.Add(bellenoModalitySC);
            }
            if (bellenoUSBreast.Any())
            {
                bellenoModalityUS.BELLENODicomObjects = bellenoUSBreast.ToArray();
                retVal.Add(bellenoModalityUS);
            }
            if (bellenoMRIBreast.Any())
            {
                bellenoModalityMRI.BELLENODicomObjects = bellenoMRIBreast.ToArray();
                retVal.Add(bellenoModalityMRI);
            }
            return retVal.ToArray();
        }

        #endregion

        #region SetGroupStatus

        /// <summary>
        /// Handles setting the status for real
        /// </summary>
        private void SetGroupStatus(string[] studyInstanceUIDs, string patientID, string patientGroup, StudyStatusTransition transitionStatus)
        {
            // Set when any study changed or a final completion ran; it triggers the filter refresh
            // at the end.
            bool anyAffected = false;
            DataSource ds = null;

            // Get all the studies for the current patient
            var firstStudy = GetCurrentPatientStudyInfoAndDataSource(out ds);
            // Uses the same pick as the caching path, so requested UIDs outside the history window
            // are ignored.
            var studies = GetThisAndPriorStudies(firstStudy, ds);
            // Matches requested UIDs by exact string comparison against each selected study.
            foreach (var cur in studies.Where(st => studyInstanceUIDs.Contains(st.StudyUID)))
            {
                bool satisfactoryDraft = false;
                // Allowed transitions by stored status: New allows any except MarkAsDraft.
                // UpdatesRequested allows any except CompleteReview. Draft allows any except
                // CompleteAddendum. Complete allows any except CompleteReview and MarkAsDraft.
                // ComponentReviewed and unknown values allow none. For example, a Draft study with
                // CompleteFinal is changed.
                switch (cur.Status)
                {
                    case (int)StudyStatus.New:
                        if (transitionStatus != StudyStatusTransition.MarkAsDraft)
                            satisfactoryDraft = true;
                        break;
                    case (int)StudyStatus.UpdatesRequested:
                        if (transitionStatus != StudyStatusTransition.CompleteReview)
                            satisfactoryDraft = true;
                        break;
                    case (int)StudyStatus.Draft:
                        if (transitionStatus != StudyStatusTransition.CompleteAddendum)
                            satisfactoryDraft = true;
                        break;
                    case (int)StudyStatus.Complete:
                        satisfactoryDraft = true;
                        if (transitionStatus == StudyStatusTransition.CompleteReview || transitionStatus == StudyStatusTransition.MarkAsDraft)
                            satisfactoryDraft = false;
                        break;
                    case (int)StudyStatus.ComponentReviewed:
                    default:
                        satisfactoryDraft = false;
                        break;
                }
                // Studies that pass the check are still skipped when no status controller was
                // supplied.
                if (satisfactoryDraft && _studyStatusController != null)
                {
                    // The open view model is reused when its study UID matches. Any other study
                    // gets a new view model built from the data source.
                    StudyDocumentViewModel current = cur.StudyUID == _studyDocViewModel.Model.DocumentData.StudyInstanceUID ? _studyDocViewModel : new StudyDocumentViewModel(ds, cur);
                    _studyStatusController.ChangeStudyStatus(current, transitionStatus, true);
                    anyAffected = true;
                }
            }

            // CompleteFinal always takes this branch, whether or not any study changed, and it
            // always leads to the filter refresh below.
            if (transitionStatus == StudyStatusTransition.CompleteFinal)
            {
                bool autoOpen;
                // Defaults to true; an unparsable value leaves auto-open false.
                Boolean.TryParse(_settings.Machine.GetString("Mammo BELLENO Auto Open Next", "true"), out autoOpen);

                var currentList = studies;
                // Takes the first study of the pick, which is an MG entry: the inserted primary
                // study or the newest kept MG study. It is null when the pick is empty.
                var nextThingToDo = currentList != null && currentList.Count > 0 ? currentList[0] : null;
                if (nextThingToDo != null && _studyDocViewModel.Model != null && _studyDocViewModel.Model.DocumentData != null)
                {
                    // Asks the study browser to scroll to and select that study by UID and patient
                    // group.
                    StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                        StudyBrowserIncomingMessages.ScrollToAndSelectStudyViaUID,
                        new UniqueStudyIdentifier { StudyUID = nextThingToDo.StudyUID, PatientGroup = nextThingToDo.PatientGroup }, true);
                    if (_studyDocViewModel.Model != null && _studyDocViewModel.Model.DocumentData != null)
                    {
                        // Then announces the open document's accession, UID and modality with
                        // MammoOpenNextFromStudy.
                        StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.MammoOpenNextFromStudy, new BrowserStudyModel
                        {
                            Accession = _studyDocViewModel.Model.DocumentData.AccessionNumber,
                            StudyUID = _studyDocViewModel.Model.DocumentData.StudyInstanceUID,
                            Modality = _studyDocViewModel.Model.DocumentData.Modality
                        });
                    }
                }
                // Runs whenever auto-open is on, even if no next study was found above.
                if (autoOpen)
                    CommandProcessor.StudyBrowser_CloseAndOpenNextWorklistItem();
                anyAffected = true;
            }
            // One filter re-apply is broadcast after all changes, not one per study.
            if (anyAffected)
                FilterMediator.Instance.NotifyColleagues(FilterMessages.Apply, null);
        }

        /// <summary>
        /// Caches the images of the given studies on the client
        /// </summary>
        private void CacheStudies(PatientStudyItem[] selectedStudies)
        {
            // A null array throws; an empty array simply does nothing.
            if (null == selectedStudies)
                throw new ArgumentException("Programmer error: studies are required");

            // Copy old objects from cache to module folder, if any exist
            foreach (PatientStudyItem currentStudy in selectedStudies)
            {
                // Each study has its own try block, so a failure is logged and the loop moves on
                // to the next study. The failing study's remaining series and images are skipped.
                try
                {
                    IEnumerable<SeriesStudyInfo> series = currentStudy.DataSource.PatientData.ReadSeriesForStudy(currentStudy.Data.StudyUID);
                    foreach (var currentSeries in series)
                    {
                        // Image rows for the series from the study's own data source.
                        List<DatasetsSeriesInfo> imageRows = currentStudy.DataSource.PatientData.ReadDatasets(currentSeries.SeriesUID);
                        // Stays null unless the study is flagged as cached and a cache data source
                        // exists. In that case each image's own version is used.
                        List<DatasetsSeriesInfo> cachedImageRows = null;

                        // Find the same image in the module folder - if any exist
                        if (currentStudy.Cached && App.Instance.DataSources.CacheDataSource != null)
                            cachedImageRows = App.Instance.DataSources.CacheDataSource.PatientData.ReadDatasets(currentSeries.SeriesUID);

                        // Copy the cached image to the module folder, only if it is newer
                        foreach (var imageRow in imageRows)
                        {
                            byte version = imageRow.Version;
                            if (cachedImageRows != null)
                            {
                                // Cached rows are matched on series UID and instance number, and
                                // the first match is used.
                                DatasetsSeriesInfo[] imageRowArr = cachedImageRows.Where(d => d.SeriesUID == imageRow.SeriesUID && d.InstanceNumber == imageRow.InstanceNumber).ToArray();
                                if (imageRowArr.Length > 0)
                                {
                                    DatasetsSeriesInfo cachedImageRow = imageRowArr[0];
                                    // The larger of the cached and source versions is requested.
                                    // For example, source 2 and cached 5 request version 5.
                                    version = Math.Max((cachedImageRow == null ? (byte)0 : cachedImageRow.Version), version);
                                }
                            }
                            // Each image is requested individually with its full identifier, and
                            // the return value is not used.
                            currentStudy.DataSource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier
                            {
                                PatientGroup = currentStudy.Data.PatientGroup,
                                PatientID = currentStudy.Data.PatientID,
                                StudyUID = currentStudy.Data.StudyUID,
                                SeriesModality = currentSeries.Modality,
                                SeriesUID = imageRow.SeriesUID,
                                ImageNum = imageRow.InstanceNumber,
                                InstanceUID = imageRow.InstanceUID
                            }, version);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only logs the failure. The exception does not reach EndInvoke in
                    // GetStudiesForPatient.
                    Meltavex.Instrumentation.Logging.Default.Error("Encountered issue caching image on client.", ex);
                }
            }
        }

        #endregion

        #region Get Current Patient Study Info And Data Source

        /// <summary>
        /// Handles getting current patient study as well as the datasource
        /// </summary>
        private PatientStudyInfo GetCurrentPatientStudyInfoAndDataSource(out DataSource dataSource)
        {
            // Stays null when nothing is selected in the browser for a study that was not
            // auto-opened. GetThisAndPriorStudies then returns an empty list.
            PatientStudyInfo studyInfo = null;
            // For a manually opened study, the browser selection is used, falling back to the open
            // document's data source. For an auto-opened study, the selection is read directly, so
            // a selection must exist.
            if (!_studyDocViewModel.AutoOpened)
            {
                // A one-element array wrapping the current selection; the check below tests
                // whether that single element is null.
                var browserSelectedStudies = new[] { App.CurrentWPFBrowserSelection };
                if (browserSelectedStudies == null || browserSelectedStudies.Length == 0 || browserSelectedStudies[0] == null)
                {
                    dataSource = _studyDocViewModel.Model.DocumentData.Datasource;
                    return studyInfo;
                }
                studyInfo = browserSelectedStudies[0].Data;
                dataSource = browserSelectedStudies[0].DataSource;
            }
            else
            {
                // The auto-opened path takes both study info and data source from the current
                // browser selection.
                studyInfo = App.CurrentWPFBrowserSelection.Data;
                dataSource = App.CurrentWPFBrowserSelection.DataSource;
            }
            return studyInfo;
        }

        #endregion

        #region IFindingsProvider Implementation

        /// <summary>
        /// Implements IFindingsProvider.Draw
        /// </summary>
        public void Draw(IGraphicsRenderer g, System.Drawing.Rectangle clientRect, System.Drawing.Rectangle destRect, System.Drawing.Rectangle imageRect, List<string> datasetUIDs, int frame)
        {
            // This class implements only the status and retrieval side. Every drawing, request and
            // report member throws NotSupportedException, and the two events are never raised
            // here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Implements IFindingsProvider.FindingRequested
        /// </summary>
        public event FindingRequestedHandler FindingRequested;
        
        /// <summary>
        /// Implements IFindingsProvider.FindingReported
        /// </summary>
        public event FindingReportedHandler FindingReported;

        /// <summary>
        /// Implements IFindingsProvider.Request
        /// </summary>
        public void Request(string findingType, string findingName)
        {
            // Finding requests are not supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Implements IFindingsProvider.Report
        /// </summary>
        public void Report(string datasetUID, IFinding finding)
        {
            // Finding reports are not supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Implements IFindingsProvider.ShowFindingPart
        /// </summary>
        public FindingPartType ShowFindingPart
        {
            get
            {
                // Reading ShowFindingPart is not supported.
                throw new NotSupportedException();
            }
            set
            {
                // Setting ShowFindingPart is not supported either.
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
