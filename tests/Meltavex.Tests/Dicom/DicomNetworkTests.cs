/*
 * Runs the library's echo, store, find/move, worklist and print clients and its storage SCP
 * against dcmtk command-line peers on loopback. Each test creates a DcmtkPeer that writes DICOM
 * files with dump2dcm, starts a tool, and exposes its port, output and working directory. Images
 * come from the Image helper with distinct patient, study, series and SOP UIDs, so each received
 * or moved file can be checked against the one sent. Tests that use the library's own storage SCP
 * start it through StorageScp and stop it in a finally block, so the listener is released even
 * when an assertion fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Meltavex.Common.DicomData.Enums;
using Meltavex.Libraries.Dicom;
using Xunit;

namespace Meltavex.Tests.Dicom
{
    /// <summary>The DICOM network jobs of 019 and 020 against dcmtk peers on 127.0.0.1.</summary>
    public class DicomNetworkTests
    {
        /// <summary>
        /// Every client call and SCP in these tests is addressed on loopback, so no test needs
        /// another machine.
        /// </summary>
        private const string Host = "127.0.0.1";

        // A 2x2 8-bit secondary capture image written with dump2dcm.
        private static string Image(DcmtkPeer peer, string name, string patient, string study, string series, string sop)
        {
            // Each string is one dump2dcm line of tag, VR and value, and the patient argument
            // fills three of them. For example, "P1" gives accession "AP1", name "Doe^P1" and ID
            // "P1". The pixel data is two 16-bit words, which is four bytes, one per pixel of the
            // 2x2 8-bit frame. The path dump2dcm wrote is returned.
            return peer.Dump2Dcm(name,
                "(0008,0016) UI =SecondaryCaptureImageStorage", "(0008,0018) UI [" + sop + "]",
                "(0008,0020) DA [20240315]", "(0008,0030) TM [093000]", "(0008,0050) SH [A" + patient + "]",
                "(0008,0060) CS [OT]", "(0010,0010) PN [Doe^" + patient + "]", "(0010,0020) LO [" + patient + "]",
                "(0020,000d) UI [" + study + "]", "(0020,000e) UI [" + series + "]", "(0020,0010) SH [1]",
                "(0020,0011) IS [1]", "(0020,0013) IS [1]", "(0028,0002) US 1", "(0028,0004) CS [MONOCHROME2]",
                "(0028,0010) US 2", "(0028,0011) US 2", "(0028,0100) US 8", "(0028,0101) US 8",
                "(0028,0102) US 7", "(0028,0103) US 0", "(7fe0,0010) OW 4000\\ff80");
        }

        /// <summary>
        /// Three free ports are taken, but only the first is passed back to the caller; the other
        /// two go to the SCP's other arguments. The SCP is started with STORAGE services only and
        /// writes under dir. The caller owns the returned SCP and must call StopServices.
        /// </summary>
        private static DicomSCPManager StorageScp(string dir, out int port)
        {
            port = DcmtkPeer.FreePort();
            var scp = new DicomSCPManager("MELTAVEX", port, DcmtkPeer.FreePort(), DcmtkPeer.FreePort(), DicomSCPManager.Services.STORAGE, dir);
            scp.StartServices();
            // Blocks until the port accepts connections, so a client started by the test cannot
            // connect before the SCP is listening.
            Assert.True(DcmtkPeer.AwaitListener(port, () => false));
            return scp;
        }

        /// <summary>
        /// storescp is started with -v so that it logs what it receives; the test reads that log
        /// from peer.Output. The echo request carries no payload, so null is passed.
        /// </summary>
        [Fact]
        public void EchoIsAnswered()
        {
            using (var peer = new DcmtkPeer().Start("storescp", "-v {port}"))
            {
                new DicomEchoSCU("MELTAVEX").SendRequest("STORESCP", Host, peer.Port, null);
                Assert.Contains("Received Echo Request", peer.Output);
            }
        }

        [Fact]
        public void StoredFileArrivesWhole()
        {
            using (var peer = new DcmtkPeer())
            using (var request = new DicomStoreRequest())
            {
                // The "in" directory is created before storescp starts, because -od points
                // storescp at it as the place to write what it receives.
                peer.Start("storescp", "-od " + Directory.CreateDirectory(Path.Combine(peer.Dir, "in")).FullName + " {port}");
                string sent = Image(peer, "out/sent.dcm", "P1", "1.2.826.0.1.3680043.2.1.1", "1.2.826.0.1.3680043.2.1.1.1", "1.2.826.0.1.3680043.2.1.1.1.1");
                request.AddFile(sent);
                new DicomStoreSCU("MELTAVEX").SendRequest("STORESCP", Host, peer.Port, request);
                // Single fails the test if no file arrived or if more than one did.
                string received = Directory.GetFiles(Path.Combine(peer.Dir, "in")).Single();
                Assert.Equal(peer.DataSet(sent), peer.DataSet(received));
            }
        }

        /// <summary>
        /// The archive is given MELTAVEX and the local SCP's port along with both images, so a move
        /// to MELTAVEX can reach the storage SCP started here.
        /// </summary>
        [Fact]
        public void StudyFindListsTheStudiesAndMoveBringsASeriesBack()
        {
            using (var files = new DcmtkPeer())
            {
                string scpDir = Path.Combine(files.Dir, "scp");
                var scp = StorageScp(scpDir, out int scpPort);
                try
                {
                    string a = Image(files, "a.dcm", "P1", "1.2.826.0.1.3680043.2.2.1", "1.2.826.0.1.3680043.2.2.1.1", "1.2.826.0.1.3680043.2.2.1.1.1");
                    string b = Image(files, "b.dcm", "P2", "1.2.826.0.1.3680043.2.2.2", "1.2.826.0.1.3680043.2.2.2.1", "1.2.826.0.1.3680043.2.2.2.1.1");
                    using (var archive = DcmtkPeer.QueryRetrieve("QRSCP", "MELTAVEX", scpPort, a, b))
                    {
                        using (var scu = new DicomFindMoveSCU("MELTAVEX"))
                        {
                            var found = (DicomFindMoveResponse[])scu.SendRequest("QRSCP", Host, archive.Port, new DicomQuery { Level = LevelType.STUDY });
                            // Only the level is set on the study query, so both studies match. The
                            // UIDs are ordered before the comparison because the test does not
                            // rely on the order of the responses.
                            Assert.Equal(new[] { "1.2.826.0.1.3680043.2.2.1", "1.2.826.0.1.3680043.2.2.2" }, found.Select(r => r.Study.StudyUID).OrderBy(u => u));
                        }
                        // Setting RetrieveImages makes this a move. The study and series keys
                        // narrow it to image b's one series.
                        var move = new DicomQuery { RetrieveImages = true };
                        move.AddParameter(DicomDataset.Tag.STUDY_INSTANCE_UID, "1.2.826.0.1.3680043.2.2.2");
                        move.AddParameter(DicomDataset.Tag.SERIES_INSTANCE_UID, "1.2.826.0.1.3680043.2.2.2.1");
                        using (var scu = new DicomFindMoveSCU("MELTAVEX"))
                            scu.SendRequest("QRSCP", Host, archive.Port, move);
                        // AllDirectories is used because the SCP files what it stores in a
                        // subdirectory. Single then proves that exactly the one image of that
                        // series arrived.
                        string moved = Directory.GetFiles(scpDir, "*", SearchOption.AllDirectories).Single();
                        Assert.Equal(files.DataSet(b), files.DataSet(moved));
                    }
                }
                finally { scp.StopServices(); }
            }
        }

        [Fact]
        public void WorklistQueryReturnsTheScheduledStep()
        {
            using (var peer = new DcmtkPeer())
            {
                // wlmscpfs reads worklist files from a subdirectory named after the called AE
                // title, WLMSCP, and that directory must contain a lockfile. The worklist item
                // follows, with one scheduled procedure step inside an undefined-length sequence.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(peer.Dir, "WLMSCP")).FullName, "lockfile"), "");
                peer.Dump2Dcm("WLMSCP/item.wl",
                    "(0008,0005) CS [ISO_IR 100]", "(0008,0050) SH [ACC7]", "(0010,0010) PN [Roe^Richard]",
                    "(0010,0020) LO [W7]", "(0010,0030) DA [19700101]", "(0010,0040) CS [M]",
                    "(0020,000d) UI [1.2.826.0.1.3680043.2.3.1]", "(0032,1032) PN [Ref^Doc]", "(0032,1060) LO [Head CT]",
                    "(0040,0100) SQ (Sequence with undefined length)", "(fffe,e000) na (Item with undefined length)",
                    "(0008,0060) CS [CT]", "(0040,0001) AE [CT1]", "(0040,0002) DA [20240315]", "(0040,0003) TM [093000]",
                    "(0040,0006) PN [Rad^Ray]", "(0040,0007) LO [Head CT]", "(0040,0009) SH [SPS7]",
                    "(fffe,e00d) na (ItemDelimitationItem)", "(fffe,e0dd) na (SequenceDelimitationItem)",
                    "(0040,1001) SH [RP7]");
                peer.Start("wlmscpfs", "-dfp {dir} {port}");

                // The non-empty keys are patient ID W7, modality CT, a birth date and a scheduled
                // date and time, all matching the item; every empty string leaves a key
                // unrestricted.
                var items = (ArrayList)new DicomWorklistSCU(Host, peer.Port, "MELTAVEX", "WLMSCP").Query(
                    "W7", "", "", "", new DateTime(1970, 1, 1), "", "", "", "CT", "", new DateTime(2024, 3, 15, 9, 30, 0));
                var item = items.Cast<DicomWorklist>().Single();
                string physician = null;
                // GetString writes into physician through ref, so the variable is initialised to
                // null first.
                item.GetSequence(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_SEQUENCE).GetString(DicomDataset.Tag.SCHEDULED_PERFORMING_PHYSICIANS_NAME, ref physician);
                Assert.Equal("Rad^Ray", physician);
                Assert.Equal("ACC7", item.Study.AccessionNumber);
            }
        }

        [Fact]
        public void PrintJobReachesThePrinter()
        {
            using (var peer = new DcmtkPeer())
            {
                string file = Image(peer, "image.dcm", "P3", "1.2.826.0.1.3680043.2.4.1", "1.2.826.0.1.3680043.2.4.1.1", "1.2.826.0.1.3680043.2.4.1.1.1");
                // A print SCP is started under the called AE title used in the SendRequest call
                // below.
                peer.StartPrintScp("PRINTSCP");

                using (var job = new DicomPrintJob { PrintPriority = "MED", FilmDestination = "MAGAZINE", MediumType = "PAPER", FilmSessionLabel = "Default",
                    DisplayType = "STANDARD", FilmSize = "8INX10IN", FilmOrientation = "PORTRAIT", BorderDensity = "BLACK",
                    MagnificationType = "REPLICATE", SmoothingType = "Default" })
                {
                    job.AddImage(new DicomImage(file));
                    new DicomPrintSCU("MELTAVEX").SendRequest("PRINTSCP", Host, peer.Port, job);
                }
                // The print action makes the printer store the film (session, box) and the image box's image.
                string db = Path.Combine(peer.Dir, "db");
                // Exactly one SP_ file is expected in the printer's db directory. The image file
                // is then dumped with dcmdump, and its text must show the same pixel value text
                // that Image wrote.
                Assert.Single(Directory.GetFiles(db, "SP_*"));
                Assert.Contains("4000\\ff80", peer.Run("dcmdump", "-q " + Directory.GetFiles(db, "HG_*").Single()));
            }
        }

        [Fact]
        public void ScpStoresAFileSentByStorescuInItsWorkingDirectory()
        {
            using (var files = new DcmtkPeer())
            {
                string scpDir = Path.Combine(files.Dir, "scp");
                var scp = StorageScp(scpDir, out int port);
                try
                {
                    string sent = Image(files, "sent.dcm", "P4", "1.2.826.0.1.3680043.2.5.1", "1.2.826.0.1.3680043.2.5.1.1", "1.2.826.0.1.3680043.2.5.1.1.1");
                    // Here dcmtk's storescu is the client and the library's SCP is the receiver.
                    // -aec sets the called AE title to MELTAVEX.
                    files.Run("storescu", "-aec MELTAVEX " + Host + " " + port + " \"" + sent + "\"");
                    // The SCP stores the file under a folder named after the current date in
                    // MM-dd-yy form.
                    string stored = Directory.GetFiles(Path.Combine(scpDir, DateTime.Now.ToString("MM-dd-yy"))).Single();
                    Assert.Equal(files.DataSet(sent), files.DataSet(stored));
                }
                finally { scp.StopServices(); }
            }
        }

        [Fact]
        public void StoreToAPortWhereNothingListensIsAnAssociationError()
        {
            using (var request = new DicomStoreRequest())
            using (var files = new DcmtkPeer())
            {
                request.AddFile(Image(files, "a.dcm", "P5", "1.2.826.0.1.3680043.2.6.1", "1.2.826.0.1.3680043.2.6.1.1", "1.2.826.0.1.3680043.2.6.1.1.1"));
                // Nothing listens on the freshly chosen free port, so opening the association
                // fails. The exception must wrap the underlying SocketException.
                var error = Assert.Throws<DicomStoreSCU.StoreAssociationException>(
                    () => new DicomStoreSCU("MELTAVEX").SendRequest("STORESCP", Host, DcmtkPeer.FreePort(), request));
                Assert.IsType<SocketException>(error.InnerException);
            }
        }

        [Fact]
        public void EchoToAWrongCalledAETitleIsRejected()
        {
            // The archive holds no files and is known by QRSCP, so an echo that calls NOSUCHAE is
            // refused during association, before any echo is sent.
            using (var archive = DcmtkPeer.QueryRetrieve("QRSCP", "MELTAVEX", DcmtkPeer.FreePort()))
            {
                var error = Assert.Throws<Exception>(() => new DicomEchoSCU("MELTAVEX").SendRequest("NOSUCHAE", Host, archive.Port, null));
                Assert.StartsWith("Association rejected", error.Message);
            }
        }
    }
}
