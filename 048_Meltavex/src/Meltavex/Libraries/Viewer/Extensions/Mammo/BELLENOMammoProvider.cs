/*
 * Drives an external mammography workstation process over a duplex WCF channel. The class starts
 * the station when its process is absent, connects an EnterpriseControlClient with a callback
 * object, keeps the link alive with a heartbeat, and asks the station to show a patient's modality
 * groups. Launch with a findings provider first loads or extends the study list through the status
 * provider, then the plain Launch runs OpenStudyGroup on a task, which closes the current case and
 * sends ViewAs. The callback writes CurrentPatientInBELLENO and InitialReadOnLaunch and reads the
 * study list. A failed heartbeat nulls the channel so the next Launch rebuilds it, and failed
 * calls re-run Initialize once before giving up.
 */
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Viewer.Extensions.Resources;

using Meltavex.PACS.Services;
using Meltavex.Pacs.ViewerDicomImaging;

using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

using System.Threading.Tasks;

using System.Windows.Forms;
using BELLENO.WS1;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public class BELLENOMammoProvider : IMammoProvider, IExternalDisplayProvider
    {
        /// <summary>
        /// Replaced by each Initialize and set to null by it and by a failed heartbeat; a null
        /// value is what makes Launch call Initialize again.
        /// </summary>
        private IEnterpriseControl _bellenoControl;
        private BELLENOEnterpriseControlCallback _bellenoCallback;
        /// <summary>
        /// Captured by the first Launch that passes an ITPSStatusChangedProvider; every error
        /// report in this class is skipped while it is null.
        /// </summary>
        private ITPSStatusChangedProvider _statusChangeProvider;
        /// <summary>
        /// Modality groups of the patient last sent to the station; null until a Launch with a
        /// status provider fills it, and read by the callback and by OpenStudyGroup.
        /// </summary>
        public BELLENOModalityGroup[] BELLENOStudies
        {
            get { return _bellenoStudies; }
        }

        /// <summary>
        /// Written by the callback: set when the station reports a viewed case and cleared when it
        /// reports the case closed.
        /// </summary>
        public string CurrentPatientInBELLENO { get; set; }

        /// <summary>
        /// Set by LaunchBELLENO and cleared after the retry loop in OpenStudyGroup; while set, opening
        /// a case waits for the freshly started station before sending ViewAs.
        /// </summary>
        private bool _launch_in_progress;
        /// <summary>
        /// Upper bound on ViewAs attempts after a fresh start; with two 1500 ms sleeps per
        /// unanswered attempt, the loop lasts about 45 seconds at most after the initial wait.
        /// </summary>
        private const int MAX_LOAD_ATTEMPTS = 15;

        #region "WS1 Constants"

        /// <summary>
        /// Event names passed to Subscribe in Initialize.
        /// </summary>
        private const string STATUS_CHANGED = "StatusChanged";
        private const string RECALL_REPORT_GENERATED = "RecallReport";
        /// <summary>
        /// Process name that IsBELLENORunning and TearDown look for.
        /// </summary>
        private const string WORKSTATION_ONE = "WorkstationOne";
        private const string HEARTBEAT_RESPONSE = "HeartbeatResponse";
        private const string REPORT_VIEWING_CASE = "ViewingCase";
        private const string REPORT_CASE_CLOSED = "ClosedCase";
        /// <summary>
        /// Value that InitialWaitTime is reset to after each launch-path open in OpenStudyGroup, so
        /// the next fresh start can wait the full 12 seconds again.
        /// </summary>
        private const int INITIAL_WAIT_TIME = 12000;
        /// <summary>
        /// Step by which the countdown timer in Launch lowers InitialWaitTime every 2 seconds; from
        /// 12000 it reaches 0 after six ticks, and the seventh tick stops the timer.
        /// </summary>
        private const int WAIT_ADJUSTMENT = 2000;
        private const int HEARTBEAT_WAIT_TIME = 60000; //one minute for heartbeat timeouts
        private int _initialWaitTime = 12000; // preferred: 12000 (12sec)
        /// <summary>
        /// Remaining wait before the first ViewAs after a fresh start; it is locked because the
        /// Windows Forms countdown lowers it while OpenStudyGroup reads it on a task thread.
        /// </summary>
        public int InitialWaitTime
        {
            get
            {
                lock (_locker)
                {
                    return _initialWaitTime;
                }
            }
            set
            {
                lock (_locker)
                {
                    _initialWaitTime = value;
                }
            }
        }
        #endregion

        private BELLENOModalityGroup[] _bellenoStudies;
        public string[] StudyUIDs
        {
            // Every distinct study UID across all modality groups; throws if BELLENOStudies is still
            // null.
            get { return BELLENOStudies.SelectMany<BELLENOModalityGroup, string>(st => { return st.BELLENODicomObjects.Select(obj => { return obj.StudyInstanceUID; }); }).Distinct().ToArray(); }
        }

        /// <summary>
        /// Study UID of the first object in the first group whose modality is MGcurrent; First
        /// throws InvalidOperationException when no such group exists or the group is empty.
        /// </summary>
        public string PrimaryStudyUID
        {
            get { return BELLENOStudies.First(st => { return st.Modality == "MGcurrent"; }).BELLENODicomObjects.First().StudyInstanceUID; } 
        }

        /// <summary>
        /// Guards InitialWaitTime and InitialReadOnLaunch, which timers, station callbacks and the
        /// OpenStudyGroup task all touch.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Orders the reset of the channel fields in Initialize against the heartbeat tick's use of
        /// _bellenoControl.
        /// </summary>
        private readonly object _bellenoLocker = new object();
        
        /// <summary>
        /// True when any process named WorkstationOne exists on this machine, whoever started it.
        /// </summary>
        private bool IsBELLENORunning
        {
            get { return System.Diagnostics.Process.GetProcessesByName(WORKSTATION_ONE).Any(); }
        }

        private bool _initialReadOnLaunch;
        /// <summary>
        /// Set by the callback when the station reports "Reading" and cleared by LaunchBELLENO; the
        /// retry loop in OpenStudyGroup treats it as proof the case loaded.
        /// </summary>
        public bool InitialReadOnLaunch
        {
            get
            {
                lock (_locker)
                {
                    return _initialReadOnLaunch;
                }
            }
            set
            {
                lock (_locker)
                {
                    _initialReadOnLaunch = value;
                }
            }
        }

        #region Heartbeat timer

        /// <summary>
        /// Sends a heartbeat once a minute; created in Initialize and torn down there and on the
        /// first failed heartbeat.
        /// </summary>
        private System.Windows.Forms.Timer _heartbeatTimer;

        #endregion 

        /// <summary>
        /// PatientID is the identifier passed to ViewAs, and PatientGroup goes to
        /// SetStudyGroupStatus in the callback; both come from the last Launch with a status
        /// provider.
        /// </summary>
        public string PatientID { get; set; }
        public string PatientGroup { get; set; }

        /// <summary>
        /// Set while a prior study is merged into an already open case; the callback then skips
        /// SetStudyGroupStatus.
        /// </summary>
        public bool AppendingPriorGroupToStudy { get; set; }

        /// <summary>
        /// Rebuilds the whole connection. The old timer and channel are dropped first so the old
        /// heartbeat stops, the station is started if its process is missing, and a new client
        /// subscribes to five events before the callback is linked back to this provider. Any
        /// exception is reported and swallowed, so callers see no failure and the fields may be
        /// left null.
        /// </summary>
        public void Initialize()
        {

            try
            {
                //clean up the timer first... it'll be restarted in this super duper method
                if (_heartbeatTimer != null)
                {
                    _heartbeatTimer.Stop();
                    _heartbeatTimer.Dispose();
                    _heartbeatTimer = null;
                }

                // Cleared under the lock that the heartbeat tick takes, so a tick in progress
                // finishes before the fields go null.
                lock (_bellenoLocker)
                {
                    _bellenoControl = null;
                    _bellenoCallback = null;
                }

              // Starting the station here also sets _launch_in_progress, so the next
              // OpenStudyGroup waits for it.
              if(!IsBELLENORunning)
              {
                {
                    LaunchBELLENO();
                }
              }

                // Without the transaction-flow element (flow is off in NetTcpBinding anyway): Mono's
                // one opens a TransactionScope on this thread that is never disposed.
                var binding = new System.ServiceModel.Channels.CustomBinding(new NetTcpBinding());
                binding.Elements.Remove<System.ServiceModel.Channels.TransactionFlowBindingElement>();
                var endpointAddress = new EndpointAddress(MammoSettings.MammoBELLENOWorkstationEndpoint);
                _bellenoCallback = new BELLENOEnterpriseControlCallback();
                // The InstanceContext routes the station's notifications to _bellenoCallback over
                // the same channel.
                _bellenoControl = new EnterpriseControlClient(new System.ServiceModel.InstanceContext(_bellenoCallback), binding, endpointAddress);
                _bellenoControl.Subscribe(STATUS_CHANGED);    //We are subscribing to Status Changed Events as well
                _bellenoControl.Subscribe(RECALL_REPORT_GENERATED);   //We are subscribing to Recall Report Events as well
                _bellenoControl.Subscribe(HEARTBEAT_RESPONSE);
                _bellenoControl.Subscribe(REPORT_VIEWING_CASE);
                _bellenoControl.Subscribe(REPORT_CASE_CLOSED);

                // These back-references let the callback update this provider's state and delete
                // cases on the station.
                _bellenoCallback.BELLENOMammoProvider = this;
                _bellenoCallback.EnterpriseControl = _bellenoControl;
               // The timer interval and the timeout sent with each Heartbeat are both 60000 ms.
               _heartbeatTimer = new System.Windows.Forms.Timer { Interval = HEARTBEAT_WAIT_TIME };
                _heartbeatTimer.Tick += (sender, args) =>
                {
                    try
                    {
                        lock (_bellenoLocker)
                        {
                            if (_bellenoControl != null)
                            {
                                _bellenoControl.Heartbeat(BELLENOMammoProvider.HEARTBEAT_WAIT_TIME);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed heartbeat drops the timer and both channel fields instead of
                        // retrying; the next Launch finds them null and calls Initialize.
                        System.Diagnostics.Trace.WriteLine(@"*** *** *** *** " + e.Message);

                        if (_statusChangeProvider != null)
                        {
                            _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_ViewCaseAborted, e);
                        }

                        _heartbeatTimer.Stop();
                        _heartbeatTimer.Dispose();
                        _heartbeatTimer = null;
                        _bellenoControl = null;
                        _bellenoCallback = null;
                        return;
                    }
                };
                _heartbeatTimer.Start();
            }
            catch (Exception e)
            {
                // Failures anywhere above end here, including the exception from LaunchBELLENO,
                // and nothing is rethrown.
                if(_statusChangeProvider != null)
                {
                    _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_LaunchFailed, e);
                }
                System.Diagnostics.Trace.WriteLine(@"*** *** *** " + Strings.BELLENOMammoProvider_LaunchFailed);
                return;
            }
        }

        /// <summary>
        /// Prepares the study list before opening. If the requested patient and study are already
        /// shown, nothing is sent. If the patient is shown but the study is not, the study's
        /// modality groups are merged into _bellenoStudies; otherwise the list is reloaded for the
        /// patient. Providers that are not ITPSStatusChangedProvider skip all of this and go
        /// straight to the plain Launch with the previous list.
        /// </summary>
        public void Launch(Dictionary<string, string> patientStudyParameters, IFindingsProvider provider)
        {
            if (_bellenoCallback == null) //just a quick, first time initialization.
            {
                Initialize();
            }

            //quick thing to make sure that status notifications work
            if (provider is ITPSStatusChangedProvider)
            {
                // The same provider is kept here and on the callback, so error reports and status
                // updates both go through it.
                var statusChangedProvider = provider as ITPSStatusChangedProvider;
                _bellenoCallback.BELLENOStatusChangedProvider = statusChangedProvider;
                _statusChangeProvider = statusChangedProvider;
                // After a fresh start the countdown lowers InitialWaitTime, so the sleep in
                // OpenStudyGroup covers only what is left of 12 seconds; for example, if
                // OpenStudyGroup reaches its sleep 4 seconds after launch, two ticks have passed
                // and it sleeps 8000 ms.
                if (!IsBELLENORunning)
                {
                    LaunchBELLENO();
                    var initialWaitTimer = new Timer { Interval = BELLENOMammoProvider.WAIT_ADJUSTMENT };
                    initialWaitTimer.Tick += (sender, args) =>
                    {
                        if(InitialWaitTime > 0)
                        {
                            InitialWaitTime -= BELLENOMammoProvider.WAIT_ADJUSTMENT;
                        }
                        else
                        {
                            initialWaitTimer.Stop();
                        }
                    };
                    initialWaitTimer.Start();
                }

                // These keys must be present; the Dictionary indexer throws KeyNotFoundException
                // otherwise.
                PatientID = patientStudyParameters[@"PATIENTID"];
                PatientGroup = patientStudyParameters[@"PATIENTGROUP"];
                var studyUID = patientStudyParameters[@"STUDYUID"];

                // Matches the requested study UID against every object in every loaded group.
                var groupContainsRequestedStudy = BELLENOStudies != null && BELLENOStudies.Any(st => st.BELLENODicomObjects.Any(s => s.StudyInstanceUID == studyUID));
                if (PatientID == CurrentPatientInBELLENO && groupContainsRequestedStudy)
                {
                    //the patient w/study is already open in the BELLENO... don't do anything... don't change anything on the BELLENO side...
                    return;
                }

                if (PatientID == CurrentPatientInBELLENO)
                {
                    // Tells the callback not to push group status while the case is only being
                    // extended.
                    AppendingPriorGroupToStudy = true;
                    
                    //if a user is appending a prior to BELLENO, the patient is already open...
                    //query the single study... and append any additional modality groups to _bellenoStudies
                    var studies = statusChangedProvider.GetModalityGroupForSinglePriorStudy(studyUID);
                    foreach (var study in studies)
                    {
                        var modality = study.Modality;

                        //if appending a prior... if there's additional paths to the same modality groups, combine them into the same ModalityGroup 
                        var bellenoMG = BELLENOStudies.FirstOrDefault(mg => mg.Modality == modality);

                        // Same modality: the prior's objects are appended to the existing group,
                        // which is changed in place. New modality: a new group is added to a copy
                        // of the array, and the copy is swapped in.
                        if (bellenoMG != null)
                        {
                          var paths = new List<BELLENODicomObject>(bellenoMG.BELLENODicomObjects);

                          var studyPaths = studies.FirstOrDefault(st => st.Modality == modality).BELLENODicomObjects;
                          if(studyPaths != null)
                          {
                              paths.AddRange(studyPaths);
                              bellenoMG.BELLENODicomObjects = paths.ToArray();
                          }
                        }
                        else
                        {
                            var bellenoModalityGroup = new BELLENOModalityGroup
                            {
                                Modality = modality,
                                BELLENODicomObjects = study.BELLENODicomObjects
                            };

                            var existing = new List<BELLENOModalityGroup>(BELLENOStudies);
                            existing.Add(bellenoModalityGroup);
                            _bellenoStudies = existing.ToArray();
                        }
                    }
                }
                else
                {
                    //query the studies
                    AppendingPriorGroupToStudy = false;
                    // A different patient replaces the list entirely.
                    _bellenoStudies = statusChangedProvider.GetStudiesForPatient(PatientID);
                }
            }

            // Reached for every provider type, including after a merge.
            Launch(patientStudyParameters);
        }

        /// <summary>
        /// Makes sure the channel exists, then opens the study group on a Task so the sleeps and
        /// retries in OpenStudyGroup do not block the caller. FIRSTNAME and LASTNAME are joined
        /// with no separator to form the patient name. Returns silently when no studies are loaded.
        /// Exceptions thrown inside the task are not seen by this method's catch.
        /// </summary>
        public void Launch(Dictionary<string, string> patientStudyParameters)
        {
            try
            {
                if (_bellenoControl == null || _bellenoCallback == null) //just a quick, first time initialization.
                {
                    Initialize();
                }

                if (_bellenoStudies == null || _bellenoStudies.Length == 0)
                {
                    //should never happen...
                    return;
                }

                var task = new Task(() => OpenStudyGroup(PatientID, patientStudyParameters[@"FIRSTNAME"] + patientStudyParameters[@"LASTNAME"]));
                task.Start();
            }
            catch (Exception)
            {
                // One retry after a forced Initialize; a second failure is reported and rethrown
                // as ApplicationException.
                try
                {
                    Initialize();
                    var task = new Task(() => OpenStudyGroup(PatientID, patientStudyParameters[@"FIRSTNAME"] + patientStudyParameters[@"LASTNAME"]));
                    task.Start();
                }
                catch (Exception e2)
                {
                    System.Diagnostics.Trace.WriteLine(@"*** *** *** *** " + Strings.BELLENOMammoProvider_ViewCaseAborted);

                    if (_statusChangeProvider != null)
                    {
                        _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_ViewCaseAborted, e2);
                    }

                    throw new System.ApplicationException(Strings.BELLENOMammoProvider_ViewCaseAborted, e2);
                }
            }
        }

        /// <summary>
        /// Runs on a task thread: closes whatever case is open, converts _bellenoStudies into the
        /// WS1 ModalityGroup and DicomObject types field by field, and sends ViewAs. After a fresh
        /// station start it waits, then resends ViewAs until the callback reports Reading;
        /// otherwise it sends once and retries once after Initialize.
        /// </summary>
        private void OpenStudyGroup(string patientID, string patientName)
        {
            try
            {
                // CloseCase(true) clears the station before the new group is sent; a failure
                // triggers one reconnect and retry.
                _bellenoControl.CloseCase(true);
            }
            catch (Exception)
            {
                //try one more time
                Initialize();

                try
                {
                    _bellenoControl.CloseCase(true);
                }
                catch (Exception e2)
                {
                    System.Diagnostics.Trace.WriteLine(@"*** *** *** *** " + e2.Message);

                    if (_statusChangeProvider != null)
                    {
                        _statusChangeProvider.ReportError(@"Error deleting case in BELLENO", e2);
                    }

                    throw new ApplicationException(Strings.BELLENOMammoProvider_ViewCaseAborted, e2);
                }
            }

            var studyGroup = new List<ModalityGroup>();
            foreach (var modalityGroup in BELLENOStudies)
            {
                studyGroup.Add(
                    new ModalityGroup
                        {
                            Modality = modalityGroup.Modality,
                            objects = modalityGroup.BELLENODicomObjects.Select(mg => new DicomObject
                                                                                     {
                                                                                         InstanceNumber =
                                                                                             mg.InstanceNumber,
                                                                                         Path = mg.Path,
                                                                                         SeriesInstanceUID =
                                                                                             mg.SeriesInstanceUID,
                                                                                         SeriesNumber =
                                                                                             mg.SeriesNumber,
                                                                                         StudyDateTime =
                                                                                             mg.StudyDateTime,
                                                                                         StudyInstanceUID =
                                                                                             mg.StudyInstanceUID
                                                                                     }).ToArray()
                        }
                    );
            }

            // Example: if a Reading status arrives during the first 1500 ms sleep, the loop ends
            // after one ViewAs; if it never arrives, ViewAs is resent up to 15 times, 3 seconds
            // apart.
            if (_launch_in_progress)
            {
                bool success = false;
                System.Threading.Thread.Sleep(InitialWaitTime);
                for (int cnt = 0; cnt < MAX_LOAD_ATTEMPTS; cnt++) //new trial & error logic..
                {
                    try
                    {
                        _bellenoControl.ViewAs(patientID, patientName, studyGroup.ToArray());
                        // Gives the callback time to set InitialReadOnLaunch from a Reading
                        // status.
                        System.Threading.Thread.Sleep(1500); //wait for messages from the BELLENO                            
                        if (InitialReadOnLaunch)
                        {
                            success = true;
                            break;
                        }

                        System.Threading.Thread.Sleep(1500);
                    }
                    catch (TimeoutException e)
                    {
                        // A timeout aborts at once and resets the launch flag and the wait time,
                        // so the next open takes the single-ViewAs path.
                        _launch_in_progress = false;
                        InitialWaitTime = BELLENOMammoProvider.INITIAL_WAIT_TIME;
                        if (_statusChangeProvider != null)
                        {
                            _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_ViewCaseRetry, e);
                        }

                        throw new System.ApplicationException(Strings.BELLENOMammoProvider_ViewCaseRetry);
                    }
                }

                // Reset on both success and failure, so later opens take the single-ViewAs path.
                _launch_in_progress = false;
                InitialWaitTime = BELLENOMammoProvider.INITIAL_WAIT_TIME;

                if (!success)
                {
                    _launch_in_progress = false;
                    if (_statusChangeProvider != null)
                    {
                        _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_ViewCaseRetry, null);
                    }
                    throw new System.ApplicationException(Strings.BELLENOMammoProvider_ViewCaseRetry);
                }
            }
            else
            {
                // Station already running: one ViewAs, with one reconnect and retry before
                // reporting and throwing.
                try
                {
                    _bellenoControl.ViewAs(patientID, patientName, studyGroup.ToArray());
                }
                catch (Exception)
                {
                    Initialize();
                    try
                    {
                        _bellenoControl.ViewAs(patientID, patientName, studyGroup.ToArray());
                    }
                    catch (Exception e2)
                    {
                        System.Diagnostics.Trace.WriteLine(@"*** *** *** " + Strings.BELLENOMammoProvider_ViewCaseAborted);
                        System.Diagnostics.Trace.WriteLine(@"*** *** *** " + e2.Message);
                        if (_statusChangeProvider != null)
                        {
                            _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_ViewCaseAborted, e2);
                        }

                        throw new Exception(Strings.BELLENOMammoProvider_ViewCaseAborted, e2);
                    }
                }
            }
        }
        
        /// <summary>
        /// Asks the station to quit through the channel; if that call throws, the first
        /// WorkstationOne process is killed instead. Nothing happens when no channel exists.
        /// </summary>
        public void TearDown()
        {
            if (_bellenoControl != null)
            {
                try
                {
                    _bellenoControl.ApplicationQuit(true);
                }
                catch (Exception)
                {
                    var proc =
                        Process.GetProcessesByName(WORKSTATION_ONE).FirstOrDefault();
                    if (proc != null)
                    {
                        proc.Kill();
                    }
                }
            }
        }

        #region IMammoProvider Implementation

        public string DisplayName
        {
            get { return Meltavex.Libraries.Viewer.Extensions.Resources.Strings.R_CommandLineMammoProvider0001; }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Starts the station executable with the BELLENO arguments from MammoSettings; on failure
        /// it traces, reports and throws, leaving both flags untouched.
        /// </summary>
        private void LaunchBELLENO()
        {
            try
            {
                ProcessLauncher.StartProcess(MammoSettings.MammoExecutablePath, MammoSettings.MammoBELLENOCommandLineArguments);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(@"*** *** *** " + Strings.BELLENOMammoProvider_LaunchFailed);
                System.Diagnostics.Trace.WriteLine(@"*** *** *** " + e.Message);

                if (_statusChangeProvider != null)
                {
                    _statusChangeProvider.ReportError(Strings.BELLENOMammoProvider_LaunchFailed, e);
                }
                throw new ApplicationException(Strings.BELLENOMammoProvider_LaunchFailed, e);
            }

            // Set only after a successful start, so OpenStudyGroup waits for a new Reading status
            // and not a stale one.
            _launch_in_progress = true;
            InitialReadOnLaunch = false;
        }
    
        #endregion
    }
}
