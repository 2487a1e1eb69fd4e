/*
 * Tests the dictation launcher's hand-offs. An XML startup file is read into parameters, deleted,
 * and turned into named arguments. The upload manager writes the recording and an XML job beside
 * it, and the uploader refuses a missing job file. SingleInstance passes a second launch's
 * arguments to the first instance. Private members are reached by reflection.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Serialization;
using Meltavex.Applications.Multimedia.DictationLauncher;
using Meltavex.Integration.RIS;
using Xunit;

namespace Meltavex.Tests.Multimedia
{
    public class DictationLauncherTests
    {
        private static readonly Type Launcher = typeof(DictationLauncher);

        /// <summary>
        /// Calls the private static reader through reflection. It rethrows the inner exception so
        /// tests see the reader's own exception type, such as FileNotFoundException, not
        /// TargetInvocationException.
        /// </summary>
        private static FileBasedDictationStartupParameters ProcessDictationFile(string path)
        {
            try
            {
                return (FileBasedDictationStartupParameters)Launcher.GetMethod("ProcessDictationFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { path });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void StartupParametersAreReadFromTheHandOffFileWhichIsThenDeleted()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(FileBasedDictationStartupParameters)).Serialize(stream,
                    new FileBasedDictationStartupParameters { PatientID = "123", AccessionNumber = "A7", RemoteAddress = "127.0.0.1", RemotePort = 9000 });
            }

            FileBasedDictationStartupParameters parameters = ProcessDictationFile(path);
            // CreateArgsFromParameters is an instance method, so a new launcher is created to call
            // it.
            var args = (NameValueCollection)Launcher.GetMethod("CreateArgsFromParameters", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new DictationLauncher(), new object[] { parameters });

            // The hand-off file is gone once it has been read.
            Assert.False(File.Exists(path));
            Assert.Equal("123", args["PatientId"]);
            Assert.Equal("A7", args["AccessionNumber"]);
            // The port comes back as the text "9000". Ticket was never set, so it has no entry.
            Assert.Equal("9000", args["RemotePort"]);
            Assert.Null(args["Ticket"]);
            // These arguments, wrapped in Arguments, give the saving context its procedure
            // accession.
            Assert.Equal("A7", StartupForm.CreateSavingContext(new Meltavex.Utilities.Arguments(args)).ProcedureIdentifier.Accession);
        }

        [Fact]
        public void MissingHandOffFileThrows()
        {
            Assert.Throws<FileNotFoundException>(() => ProcessDictationFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));
        }

        [Fact]
        public void UploadWritesTheRecordingAndItsJobToTheUploadFolder()
        {
            // UploadDirectory is static and points at a folder that does not exist yet, so
            // UploadReport has to create it.
            DictationUploadManager.UploadDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var connection = new ConnectionInfo { Address = "127.0.0.1", Port = 9000, RemotingObject = "Integration" };
            var procedure = new ProcedureIdentifier { PatientGroup = "G", PatientID = "123" };

            DictationUploadManager.UploadReport(connection, procedure, new Patient(), new ReportInfo { Format = ReportFormat.AUDIO }, new byte[] { 1, 2, 3 });

            // The recording is named from the patient group and patient ID. With no accession set
            // the name holds Acc=NONE, then version 001 and the report format as the extension.
            string recording = Path.Combine(DictationUploadManager.UploadDirectory, "G-123 Acc=NONE Ver=001.AUDIO");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(recording));
            DictationUploadJob job;
            // The job file is the recording's name plus "." and ExpectedFileExtension, holding a
            // serialized DictationUploadJob that points back at the recording.
            using (var stream = File.OpenRead(recording + "." + DictationUploader.ExpectedFileExtension))
            {
                job = (DictationUploadJob)new XmlSerializer(typeof(DictationUploadJob)).Deserialize(stream);
            }
            Assert.Equal(recording, job.DictationFile);
            Assert.Equal(9000, job.ConnectionInfo.Port);
            Assert.Equal("123", job.ProcedureIdentifier.PatientID);
        }

        [Fact]
        public void UploaderRejectsAMissingJobFile()
        {
            // Both the exception type and its exact message are checked.
            var e = Assert.Throws<FileNotFoundException>(() => new DictationUploader().Process(Path.Combine(Path.GetTempPath(), "none.upload.xml")));
            Assert.Equal("Dictation Upload Job file is not found.", e.Message);
        }

        [Fact]
        public void SecondLaunchHandsItsArgumentsToTheRunningInstance()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so SingleInstance
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string[] received = null;

            // The first call claims the name and port, returns true, and keeps the callback for
            // arguments from later launches.
            Assert.True(SingleInstance.IsSingleInstance("MeltaVexDictationTest", args => received = args, port, new string[0]));

            // The private constructor plays the second launch with the same name and port.
            ConstructorInfo second = typeof(SingleInstance).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(string), typeof(ushort), typeof(ActivateSingleInstanceDelegate), typeof(string[]) }, null);
            var e = Assert.Throws<TargetInvocationException>(() => second.Invoke(new object[] { "MeltaVexDictationTest", port, null, new[] { "/Exit=true" } }));
            Assert.IsType<SingleInstance.MultipleInstancesException>(e.InnerException);
            // The received arguments are checked with no wait: they have reached the first
            // instance's callback by the time the second instance throws.
            Assert.Equal(new[] { "/Exit=true" }, received);
        }
    }
}
