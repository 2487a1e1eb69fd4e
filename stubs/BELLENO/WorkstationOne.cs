// Stand-in for the BELLENO WorkstationOne mammography reading station, a host program that is not
// in this source. It serves the enterprise control contract (IEnterpriseControl) on the net.tcp
// address given as -endpoint=ADDRESS, holds the one case it was last asked to view, and calls its
// subscribers back as a station would: opening a case reports "ViewingCase" and the status
// "Reading", closing it "ClosedCase". Each call it receives is written to standard output as a line.
// There is no reading screen. Runs until ApplicationQuit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using BELLENO.WS1;

namespace BELLENO.WorkstationOne
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class EnterpriseControlStandIn : IEnterpriseControl
    {
        internal static readonly ManualResetEvent Quit = new ManualResetEvent(false);
        private static readonly object _caseLock = new object();
        private static string _openPatient;

        private readonly HashSet<string> _subscribed = new HashSet<string>();
        private IEnterpriseControlCallback _client;

        private static void Log(string line)
        {
            Console.WriteLine(line);
        }

        public void Subscribe(string event_type)
        {
            _client = OperationContext.Current.GetCallbackChannel<IEnterpriseControlCallback>();
            _subscribed.Add(event_type);
            Log("Subscribe " + event_type);
        }

        public void Unsubscribe(string event_type)
        {
            _subscribed.Remove(event_type);
            Log("Unsubscribe " + event_type);
        }

        public void Heartbeat(int seq)
        {
            Log("Heartbeat " + seq);
            if (_subscribed.Contains("HeartbeatResponse"))
                _client.HeartbeatResponse(seq);
        }

        public void ViewAs(string patient_id, string patient_name, ModalityGroup[] modalities)
        {
            var groups = modalities ?? new ModalityGroup[0];
            Log("ViewAs " + patient_id + " " + patient_name + " " +
                string.Join(",", groups.Select(g => g.Modality + ":" + (g.objects == null ? 0 : g.objects.Length))));
            lock (_caseLock)
                _openPatient = patient_id;
            if (_subscribed.Contains("ViewingCase"))
                _client.ReportViewingCase(patient_id, Environment.UserName);
            if (_subscribed.Contains("StatusChanged"))
                _client.StatusChanged(patient_id, "Reading", Environment.UserName);
        }

        public void CloseCase(bool force)
        {
            string closed;
            lock (_caseLock)
            {
                closed = _openPatient;
                _openPatient = null;
            }
            Log("CloseCase " + force);
            if (closed != null && _subscribed.Contains("ClosedCase"))
                _client.ReportClosedCase(closed);
        }

        public void DeleteCase(string patient_id)
        {
            lock (_caseLock)
            {
                if (_openPatient == patient_id)
                    _openPatient = null;
            }
            Log("DeleteCase " + patient_id);
        }

        public void ApplicationQuit(bool force)
        {
            Log("ApplicationQuit " + force);
            Quit.Set();
        }

        // The viewer does not call the rest of the station's contract.
        public void ApplicationHide(Screens screen) { throw new NotSupportedException(); }
        public void ApplicationRestore(Screens screen) { throw new NotSupportedException(); }
        public void ViewCase(string patient_id) { throw new NotSupportedException(); }
        public void ViewCaseStartingAt(string patient_id, string accession_number) { throw new NotSupportedException(); }
        public void NextCaseHint(string patient_id) { throw new NotSupportedException(); }
        public void AddCase(string patient_id) { throw new NotSupportedException(); }
        public void DeleteObjects(string[] instance_uids) { throw new NotSupportedException(); }
        public string GetCaseStatus(string patient_id) { throw new NotSupportedException(); }
        public void RulesCase(string patient_id) { throw new NotSupportedException(); }
        public void SetCaseStatus(string patient_id, string status, string user) { throw new NotSupportedException(); }
        public void SetOverallCaseStatus(string patient_id, string status) { throw new NotSupportedException(); }
        public void SetUserOne(string patient_id, string user_value) { throw new NotSupportedException(); }
        public void SetUserTwo(string patient_id, string user_value) { throw new NotSupportedException(); }
        public void ReadyCase(string patient_id, bool ready) { throw new NotSupportedException(); }
        public void RequestSync() { throw new NotSupportedException(); }
        public bool IsPatientPresent(string patient_id) { throw new NotSupportedException(); }
        public bool IsAccessionPresent(string patient_id, string accession_number) { throw new NotSupportedException(); }
        public bool IsStudyPresent(string patient_id, string study_instance_uid) { throw new NotSupportedException(); }
        public int AccessionImageCount(string patient_id, string accession_number) { throw new NotSupportedException(); }
        public int StudyImageCount(string patient_id, string study_instance_uid) { throw new NotSupportedException(); }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string endpoint = args.Where(a => a.StartsWith("-endpoint=", StringComparison.Ordinal))
                                  .Select(a => a.Substring("-endpoint=".Length)).FirstOrDefault();
            if (endpoint == null)
            {
                Console.Error.WriteLine("usage: WorkstationOne -endpoint=net.tcp://HOST:PORT/PATH [-noworklist]");
                return 2;
            }

            using (var host = new ServiceHost(typeof(EnterpriseControlStandIn)))
            {
                host.AddServiceEndpoint(typeof(IEnterpriseControl), new NetTcpBinding(), endpoint);
                host.Open();
                Console.WriteLine("Listening " + endpoint);
                EnterpriseControlStandIn.Quit.WaitOne();
                // The viewer keeps its session open, so the host is not waited on to close.
                host.Abort();
            }
            return 0;
        }
    }
}
