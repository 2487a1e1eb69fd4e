/*
 * Each test writes small synthetic CT images with WriteStudies, which also returns the expected
 * result: the patient's study UIDs, each with its sorted SOP instance UIDs. The test builds a
 * DataSource for one kind and filters on the patient ID. The found study UIDs must match, then one
 * study's images are fetched and their instance UIDs compared with the expected list.
 * DicomFileSystem.Instance is shared, so the constructor points it at this instance's folder.
 * Dispose stops any PACS server process and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Meltavex.Common.Configuration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Libraries;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Security;
using Meltavex.Storage;
using Meltavex.Tests.Dicom;
using Xunit;
using LibraryDicomFile = Meltavex.Libraries.Dicom.DicomFile;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.DataSources
{
    /// <summary>
    /// Issue 24: each kind of data source finds a patient's studies (and no others) and loads a
    /// study's images, from files the test writes; the server kinds through the PacsServer stand-in
    /// (stubs/PacsServer), signing in first where the kind asks to; Dicom through dcmtk's dcmqrscp.
    /// </summary>
    public class DataSourceTests : IDisposable
    {
        /// <summary>
        /// The group is written into every image's other patient IDs. The same user and password go
        /// to the server process at start and to SignIn, so they must match.
        /// </summary>
        private const string PatientId = "P24", Group = "G24", User = "reader", Password = "secret";
        /// <summary>
        /// A folder unique to this test instance; every file the test writes goes under it, and
        /// Dispose deletes it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds24-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Every path WriteStudies writes, in order, including the other patient's file. The
        /// offline test indexes these paths and the Dicom test loads them into dcmqrscp.
        /// </summary>
        private readonly List<string> written = new List<string>();
        /// <summary>
        /// Set only by StartServer; Dispose kills it if it is still running.
        /// </summary>
        private Process server;

        public DataSourceTests()
        {
            // Points the shared DicomFileSystem singleton at this test's own folder before
            // anything uses it.
            DicomFileSystem.Instance.BaseDirectory = Path.Combine(folder, "viewer");
        }

        [Theory]
        [InlineData(DataSource.SourceType.NovaPacs)]
        [InlineData(DataSource.SourceType.NovaPacsLite)]
        [InlineData(DataSource.SourceType.DicomPassThrough)]
        public void AServerKindFindsThePatientsStudiesAndLoadsAStudysImages(DataSource.SourceType type)
        {
            string archive = Path.Combine(folder, "archive");
            // Files are named after their instance UID and sit in the archive folder that the
            // server process serves.
            var studies = WriteStudies(archive, s => Path.Combine(archive, s + ".dcm"));
            // The port comes from FreePort, which takes it from the loopback listener's endpoint,
            // so it fits the ushort. SignIn supplies the credentials when the kind signs in.
            var source = new DataSource { Type = type, IPAddress = "127.0.0.1", Port = (ushort)StartServer(archive), Monitor = new SignIn() };
            if (type == DataSource.SourceType.DicomPassThrough)
                source.StorageTypeInfo = PassThroughStorage();

            List<PatientStudyInfo> found = source.PatientData.FindStudies(new PatientStudiesFilter { PatientID = PatientId });
            Assert.Equal(studies.Keys.OrderBy(s => s), found.Select(s => s.StudyUID).OrderBy(s => s));
            // NovaPacsLite is expected to hold no token, and the null-conditional turns that into
            // a null name; the other kinds must have signed in as the test user.
            Assert.Equal(type == DataSource.SourceType.NovaPacsLite ? null : User, source.AuthToken?.UserInformation.UserName);

            PatientStudyInfo study = found.First();
            string[] files = source.PatientData.RetrieveDicomFiles(study.PatientGroup, PatientId, study.StudyUID, study.Modality);
            // Each returned file is opened and its SOP instance UID read; InstanceUid disposes the
            // file. The sorted UIDs must equal those recorded for this study.
            Assert.Equal(studies[study.StudyUID], files.Select(f => InstanceUid(new LibraryDicomFile(f, Meltavex.Dicom.RequiredTags.Dataset))).OrderBy(s => s));
        }

        [Fact]
        public void AnOfflineSourceFindsThePatientsStudiesAndReadsAStudysImages()
        {
            // With no directory and a path function that returns null, WriteStudies puts each file
            // into the viewer's cache folder layout.
            var studies = WriteStudies(null, s => null);
            var index = new OfflinePatientData();
            // Every written file is indexed, including OTHER24's, so the patient filter below must
            // leave that study out.
            written.ForEach(index.ProcessFile);
            index.UpdateStudyModalities();
            index.Save(DicomFileSystem.Instance.CacheDirectory);
            // Built over the cache directory where the index was just saved, with the test folder
            // as the second location.
            var source = new DataSource("Offline", DicomFileSystem.Instance.CacheDirectory, folder);

            List<PatientStudyInfo> found = source.PatientData.FindStudies(new PatientStudiesFilter { PatientID = PatientId });
            Assert.Equal(studies.Keys.OrderBy(s => s), found.Select(s => s.StudyUID).OrderBy(s => s));

            PatientStudyInfo study = found.First();
            // Walks study, then series, then data sets, and reads each image by a full identifier;
            // the cached flag is discarded. The query is lazy, so nothing is read until the assert
            // enumerates it.
            var images = from series in source.PatientData.ReadSeriesForStudy(study.StudyUID)
                         from dataset in source.PatientData.ReadDatasets(series.SeriesUID)
                         select source.PatientData.ReadImageFile(new DicomDatasetIdentifier { PatientGroup = study.PatientGroup, PatientID = PatientId, StudyUID = study.StudyUID, SeriesModality = series.Modality, SeriesUID = series.SeriesUID, ImageNum = dataset.InstanceNumber }, out bool cached);
            Assert.Equal(studies[study.StudyUID], images.Select(bytes => InstanceUid(new LibraryDicomFile(new MemoryStream(bytes), Meltavex.Dicom.RequiredTags.Dataset, true))).OrderBy(s => s));
        }

        [Fact]
        public void ADicomSourceFindsThePatientsStudiesAndRetrievesAStudysImages()
        {
            string store = Path.Combine(folder, "store");
            var studies = WriteStudies(store, s => Path.Combine(store, s + ".dcm"));
            // Port for the viewer's own DICOM listener, which dcmqrscp knows as the move
            // destination that receives retrieved images.
            int viewerPort = DcmtkPeer.FreePort();
            var viewer = new ApplicationSettings("Viewer").Machine;
            viewer.SetString("AE Title", "VIEWER24");
            // The AE title and port must match the moveAE and movePort given to QueryRetrieve
            // below, or dcmqrscp cannot reach the viewer.
            viewer.SetInt("Dicom Port", viewerPort);
            using (var peer = DcmtkPeer.QueryRetrieve("QR24", "VIEWER24", viewerPort, written.ToArray()))
            {
                var signIn = new SignIn();
                var source = new DataSource { Type = DataSource.SourceType.Dicom, IPAddress = "127.0.0.1", Port = (ushort)peer.Port, AETitle = "QR24", Monitor = signIn };
                List<PatientStudyInfo> found = source.PatientData.FindStudies(new PatientStudiesFilter { PatientID = PatientId });
                Assert.Equal(studies.Keys.OrderBy(s => s), found.Select(s => s.StudyUID).OrderBy(s => s));

                PatientStudyInfo study = found.First();
                var data = (DicomPatientData)source.PatientData;
                var received = new ConcurrentQueue<string>();
                // Retrieved images arrive through this event, not as a return value; each one's
                // SOP instance UID is queued for the polling loop below.
                DicomPatientData.NewDatasetReceivedHandler handler = (uid, file) => received.Enqueue(new SOPCommonModuleIOD(file.DataSet).SOPInstanceUID);
                data.NewDatasetReceived += handler;
                // The give-up callback always returns false, so this waits the full polling time
                // before the assertion fails.
                Assert.True(DcmtkPeer.AwaitListener(viewerPort, () => false), "the viewer's storage service does not listen");
                data.RetrieveDicomFiles(study.PatientGroup, PatientId, study.StudyUID, study.Modality);
                // Polls up to 200 times at 100 ms, about 20 seconds, and stops early once as many
                // UIDs have arrived as the study has images (3 or 2).
                for (int i = 0; i < 200 && received.Count < studies[study.StudyUID].Count(); i++)
                    Thread.Sleep(100);
                // Asynchronous failures reach the monitor instead of being thrown, so checking for
                // an empty list shows any retrieval exception in the failure message.
                Assert.Equal(new Exception[0], signIn.Errors);
                Assert.Equal(studies[study.StudyUID], received.OrderBy(s => s));
            }
        }

        [Fact]
        public void AServerThatDoesNotAnswerIsMarkedUnavailable()
        {
            // The port comes from FreePort and no process is started on it, so the connection
            // cannot succeed.
            var source = new DataSource { Type = DataSource.SourceType.NovaPacs, IPAddress = "127.0.0.1", Port = (ushort)DcmtkPeer.FreePort(), Monitor = new SignIn() };
            Assert.Throws<ApplicationException>(() => source.Test());
            Assert.Equal(DataSourceStatus.Unavailable, source.Status);
        }

        /// <summary>
        /// Two CT studies of the patient (three and two images) and one of another patient; a null
        /// path puts a file into the viewer's own cache. Returns the patient's studies with their
        /// images' SOP instance UIDs.
        /// </summary>
        private Dictionary<string, IOrderedEnumerable<string>> WriteStudies(string dir, Func<string, string> pathOf)
        {
            // Keyed by study UID; each value is the study's instance UIDs sorted, so Assert.Equal
            // compares them in a fixed order.
            var studies = new Dictionary<string, IOrderedEnumerable<string>>();
            // Three studies: P24 with 3 images, P24 with 2, and OTHER24 with 1. Each study gets a
            // fresh study UID and series UID, and each image a fresh instance UID.
            foreach (var (patient, count) in new[] { (PatientId, 3), (PatientId, 2), ("OTHER24", 1) })
            {
                string study = Meltavex.Common.DicomData.DicomData.GenerateUid(), series = Meltavex.Common.DicomData.DicomData.GenerateUid();
                var instances = new List<string>();
                for (int image = 1; image <= count; image++)
                {
                    string instance = Meltavex.Common.DicomData.DicomData.GenerateUid();
                    // When pathOf returns null, the folder comes from group, patient and study,
                    // and the file name from modality, series UID and image number.
                    string path = pathOf(instance) ?? Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(Group, patient, study), DicomFileSystem.Instance.CreateFileName("CT", series, image));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    MakeImage(patient, study, series, instance, image).SaveAs(path);
                    written.Add(path);
                    instances.Add(instance);
                }
                // Only the patient's studies are returned; OTHER24's file is still written and
                // listed in written.
                if (patient == PatientId)
                    studies[study] = instances.OrderBy(s => s);
            }
            return studies;
        }

        private static DicomFile MakeImage(string patient, string study, string series, string instance, int number)
        {
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.CTImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = new Uid(instance);
            file.DataSet.Add(new Element(Tags.SopClassUid, VR.UI, "1.2.840.10008.5.1.4.1.1.2"));
            file.DataSet.Add(new Element(Tags.SopInstanceUid, VR.UI, instance));
            file.DataSet.Add(new Element(Tags.StudyDate, VR.DA, "20240105"));
            file.DataSet.Add(new Element(Tags.Modality, VR.CS, "CT"));
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^" + patient));
            file.DataSet.Add(new Element(Tags.PatientId, VR.LO, patient));
            file.DataSet.Add(new Element(Tags.OtherPatientIds, VR.LO, Group));
            file.DataSet.Add(new Element(Tags.StudyInstanceUid, VR.UI, study));
            file.DataSet.Add(new Element(Tags.SeriesInstanceUid, VR.UI, series));
            file.DataSet.Add(new Element(Tags.SeriesNumber, VR.IS, "1"));
            file.DataSet.Add(new Element(Tags.InstanceNumber, VR.IS, number.ToString()));
            // Built only for its property setters on file.DataSet and then discarded. At 4×4
            // pixels and 16 bits allocated, the pixel data needs 16 × 2 = 32 bytes, the size of
            // the buffer below.
            new ImagePixelModuleIOD(file.DataSet) { Rows = 4, Columns = 4, SamplesPerPixel = 1, PhotometricInterpretation = "MONOCHROME2", BitsAllocated = 16, BitsStored = 12, HighBit = 11, PixelRepresentation = 0 };
            file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(new byte[32])));
            return file;
        }

        private static string InstanceUid(LibraryDicomFile file)
        {
            // The using block disposes the file passed in once its UID has been read, so callers
            // can hand over a new file inline.
            using (file)
            {
                string uid = null;
                file.GetString(Meltavex.Libraries.Dicom.DicomDataset.Tag.SOP_INSTANCE_UID, ref uid);
                return uid;
            }
        }

        /// <summary>The pass-through storage of the source: the DICOM node the server forwards to.</summary>
        private static StorageTypeInfo PassThroughStorage()
        {
            var text = new StringWriter();
            // The settings are serialized to XML and stored as the storage type's context string.
            new XmlSerializer(typeof(DicomPassthroughStorageSettings)).Serialize(text, new DicomPassthroughStorageSettings { DicomAETitle = "QR24", DicomAddress = "127.0.0.1", DicomPort = 104 });
            return new StorageTypeInfo { Type = (byte)StorageTypes.DicomPassThrough, Context = text.ToString() };
        }

        private int StartServer(string archive)
        {
            // Starts the server with an empty permissions list; the port is returned, and the
            // process is kept for Dispose.
            server = StartPacsServer(archive, User, Password, "", out int port);
            return port;
        }

        /// <summary>
        /// Starts the PacsServer stand-in on a free port, serving the archive folder; its user holds
        /// the permissions of the list (NovaPacsPermission names separated by commas, or "all").
        /// </summary>
        internal static Process StartPacsServer(string archive, string user, string password, string permissions, out int port)
        {
            port = DcmtkPeer.FreePort();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacsServer.exe");
            // Runs PacsServer.exe from the test output folder under mono; the executable and
            // archive paths are quoted so they can hold spaces.
            var server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" {3} {4} {5}", exe, port, archive, user, password, permissions)) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks on the server's first output line and fails unless it starts with
            // "listening", so no test connects before the server is ready.
            Assert.StartsWith("listening", server.StandardOutput.ReadLine());
            return server;
        }

        /// <summary>The viewer's sign-in as a user would give it: the configured user name and password.</summary>
        private class SignIn : DataSource.IDataSourceMonitor
        {
            public AuthenticationToken Authenticate(DataSource dataSource, bool autoLogin)
            {
                // autoLogin is ignored; every call signs in with the test's user and password at
                // the source's address and port.
                return AuthenticationHelper.Authenticate(dataSource.IPAddress, dataSource.Port, User, Password);
            }

            public void AuthenticationExpiring(DataSource dataSource) { }
            public void AuthenticationExpired(DataSource dataSource) { }
            public readonly List<Exception> Errors = new List<Exception>();
            /// <summary>
            /// Only the exception is kept, so the Dicom test can assert that none arrived.
            /// </summary>
            public void AsynchronousError(DataSource dataSource, string message, Exception ex) { Errors.Add(ex); }
        }

        public void Dispose()
        {
            // Kills the server only if it was started and is still running. An IOException during
            // the folder delete is swallowed, which can leave the folder behind.
            if (server != null && !server.HasExited)
                server.Kill();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
