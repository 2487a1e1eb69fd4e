/*
 * Runs the mammography provider end to end against a separate station process. The test reserves a
 * local port and points the provider's machine settings at it. It then starts the station under a
 * copied runtime that carries the station's process name, and waits for the station to print that
 * it is listening. Next it launches a case through the provider with an Archive object, and the
 * station's reading status is expected to come back through SetStudyGroupStatus. The station's
 * output lines are collected to check what it was asked to show and that TearDown made it quit,
 * and cleanup happens in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Viewer.Extensions.Mammo;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Xunit;

namespace Meltavex.Tests.ViewerExtensions
{
    /// <summary>
    /// The mammography station is played by the WorkstationOne stand-in (stubs/BELLENO), started
    /// beside the tests on a free local port that the provider finds through its machine settings.
    /// The provider connects only when a process named WorkstationOne runs (else it starts the
    /// station through kernel32's CreateProcess, which Mono lacks). Mono names another process after
    /// the file it runs, which for a managed program is the runtime, so the stand-in is run by a
    /// copy of this runtime named WorkstationOne.
    /// </summary>
    public class BELLENOMammoProviderTests
    {
        /// <summary>The archive side that the viewer hands to Launch (the findings provider).</summary>
        private class Archive : ITPSStatusChangedProvider, IFindingsProvider
        {
            /// <summary>
            /// Set by SetStudyGroupStatus, so the test can wait for a call that arrives after
            /// Launch returns.
            /// </summary>
            public readonly ManualResetEvent StatusSet = new ManualResetEvent(false);
            public string[] StudyUIDs;
            public string PatientID;
            public string PatientGroup;
            public StudyStatusTransition Transition;
            /// <summary>
            /// Filled by ReportError and shown in the failure message if no status arrives.
            /// </summary>
            public readonly List<string> Errors = new List<string>();

            public void SetStudyGroupStatus(string[] studyInstanceUIDs, string patientID, string patientGroup, StudyStatusTransition transitionStatus)
            {
                StudyUIDs = studyInstanceUIDs;
                PatientID = patientID;
                PatientGroup = patientGroup;
                Transition = transitionStatus;
                StatusSet.Set();
            }

            public BELLENOModalityGroup[] GetStudiesForPatient(string patientID)
            {
                // Builds one image record for a study UID, with the series UID and file path
                // derived from it.
                Func<string, BELLENODicomObject> image = uid => new BELLENODicomObject
                {
                    StudyInstanceUID = uid, SeriesInstanceUID = uid + ".1", SeriesNumber = 1, InstanceNumber = 1,
                    Path = "/tmp/" + uid + ".dcm", StudyDateTime = new DateTime(2020, 1, 2)
                };
                // Two current images and one prior image give the counts that the expected ViewAs
                // line checks: MGcurrent:2,MGprior:1.
                return new[]
                {
                    new BELLENOModalityGroup { Modality = "MGcurrent", BELLENODicomObjects = new[] { image("1.2.3.4"), image("1.2.3.4") } },
                    new BELLENOModalityGroup { Modality = "MGprior", BELLENODicomObjects = new[] { image("1.2.3.3") } }
                };
            }

            public BELLENOModalityGroup[] GetModalityGroupForSinglePriorStudy(string studyUID)
            {
                throw new NotSupportedException();
            }

            public void ReportError(string error, Exception ex)
            {
                Errors.Add(error + ": " + ex);
            }

            /// <summary>
            /// These findings members are empty. Only the status and study calls above carry data
            /// in this test.
            /// </summary>
            void IFindingsProvider.Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame) { }
            FindingPartType IFindingsProvider.ShowFindingPart { get; set; }
            void IFindingsProvider.Request(string findingType, string findingName) { }
            void IFindingsProvider.Report(string datasetUID, IFinding finding) { }
            event FindingRequestedHandler IFindingsProvider.FindingRequested { add { } remove { } }
            event FindingReportedHandler IFindingsProvider.FindingReported { add { } remove { } }
        }

        [Fact]
        public void LaunchOpensTheCaseAndTheStationsReadingStatusReachesTheArchive()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string endpoint = "net.tcp://127.0.0.1:" + port + "/Enterprise";
            // The station program is expected to sit next to the test assembly.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(BELLENOMammoProviderTests).Assembly.Location), "WorkstationOne.exe");

            var settings = new ApplicationSettings();
            settings.Machine.SetString("Mammo BELLENO Workstation Endpoint", endpoint);
            settings.Machine.SetString("Mammo Executable Path", exe);

            // A new GUID directory keeps File.Copy, which does not overwrite, from failing on a
            // copy left by an earlier run.
            string runtimeDir = Path.Combine(Path.GetTempPath(), "belleno-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(runtimeDir);
            string runtime = Path.Combine(runtimeDir, "WorkstationOne");
            // Copies the running runtime's own executable.
            File.Copy("/proc/self/exe", runtime);

            var received = new List<string>();
            var listening = new ManualResetEvent(false);
            // The program path is quoted so that a path with spaces stays one argument. Output is
            // redirected so its lines can be checked.
            var station = new Process
            {
                StartInfo = new ProcessStartInfo(runtime, "\"" + exe + "\" -noworklist -endpoint=" + endpoint)
                {
                    UseShellExecute = false, RedirectStandardOutput = true
                }
            };
            station.OutputDataReceived += (sender, e) =>
            {
                // A null line marks the end of the output stream.
                if (e.Data == null)
                    return;
                // Lines arrive on a reader thread, so received is locked here and wherever the
                // test reads it.
                lock (received)
                    received.Add(e.Data);
                if (e.Data.StartsWith("Listening", StringComparison.Ordinal))
                    listening.Set();
            };
            station.Start();
            station.BeginOutputReadLine();
            var provider = new BELLENOMammoProvider();
            try
            {
                // Launch waits until the station has reported that it is listening.
                Assert.True(listening.WaitOne(30000), "the station stand-in did not start");
                var archive = new Archive();

                provider.Launch(new Dictionary<string, string>
                {
                    { "PATIENTID", "P42" }, { "PATIENTGROUP", "G1" }, { "STUDYUID", "1.2.3.4" },
                    { "FIRSTNAME", "Jane" }, { "LASTNAME", "Doe" }
                }, archive);

                Assert.True(archive.StatusSet.WaitOne(20000), "no status came back: " + string.Join(" | ", archive.Errors));
                Assert.Equal(StudyStatusTransition.ReadingInBELLENO, archive.Transition);
                Assert.Equal(new[] { "1.2.3.4" }, archive.StudyUIDs);
                Assert.Equal("P42", archive.PatientID);
                Assert.Equal("G1", archive.PatientGroup);
                Assert.True(provider.InitialReadOnLaunch);
                lock (received)
                    Assert.Contains("ViewAs P42 JaneDoe MGcurrent:2,MGprior:1", received);

                provider.TearDown();
                Assert.True(station.WaitForExit(10000), "the station did not quit");
                lock (received)
                    Assert.Contains("ApplicationQuit True", received);
            }
            finally
            {
                // The station is killed only if it still runs, for instance after a failed
                // assertion. The settings are removed whatever happened.
                if (!station.HasExited)
                    station.Kill();
                settings.Machine.DeleteSetting("Mammo BELLENO Workstation Endpoint");
                settings.Machine.DeleteSetting("Mammo Executable Path");
                // The process gets time to exit before the directory holding its runtime copy is
                // deleted.
                station.WaitForExit(5000);
                Directory.Delete(runtimeDir, true);
            }
        }
    }
}
