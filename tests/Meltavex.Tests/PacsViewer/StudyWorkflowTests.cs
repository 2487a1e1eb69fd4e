/*
 * Drives the viewer's Study commands end to end and checks what the PacsServer process, a DICOM
 * node or the upload folder ended up holding. Every test body goes through
 * ViewerBehindTheCheck.Run, so it executes on the single STA viewer thread and any assertion
 * failure comes back wrapped in a TargetInvocationException. OpenServerStudy signs in, restarting
 * the server only when the permissions differ from the current sign-in, and OpenStudy writes a
 * fresh two-image study, then pumps messages until the light box shows it. Dialogs a command
 * raises are handled by Answer, which fills in the first visible form of a type, and by
 * DismissDialogs, which closes with OK every other modal form not already in its list. The viewer,
 * the sign-in and the server folder with its .site, .destinations and other side files persist
 * across the tests of the collection, so each test overwrites the side files it depends on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.Remoting;
using Meltavex.Pacs.Anonymizer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Tests.Dicom;
using Xunit;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The Study menu's work with the PACS server (issue 37): the viewer signed in to the PacsServer
    /// stand-in, a study of the stand-in's open, each command called as the menu calls it, and what
    /// reached the server read back through the viewer's data source (or at the DICOM node).
    /// </summary>
    [Collection("WinForms")]
    public class StudyWorkflowTests
    {
        [Fact]
        public void CommentAddedInTheCommentsFormIsKeptByTheServer()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // The UID is read before the command so the server can be queried with it
                // afterwards; the model holds it as an object, so it is cast to string.
                string studyUid = (string)OpenServerStudy("PV-37A", "all").ActiveStudy.Model.InstanceUID;
                // The command returns with the form still open, since the next line runs right
                // after it and finds it; Single fails if there is none or more than one.
                CommandProcessor.StudyForm_Comments();
                CommentsForm form = Application.OpenForms.OfType<CommentsForm>().Single();
                // Controls are private fields reached by name through reflection in Field; a
                // renamed field makes GetField return null and the read fails with a
                // NullReferenceException.
                ViewerBehindTheCheck.Field<TextBox>(form, "newCommentsTB").Text = "Compare with the prior";
                ViewerBehindTheCheck.Field<Button>(form, "okButton").PerformClick();

                // The stored text is checked only at its two ends: it must begin with the
                // signed-in user's name and " (" and end with "): " and the typed comment,
                // whatever the viewer places between.
                string stored = ViewerBehindTheCheck.Server.PatientData.ReadStudyComments(studyUid);
                Assert.StartsWith(ViewerBehindTheCheck.Server.UserName + " (", stored);
                Assert.EndsWith("): Compare with the prior", stored);
            });
        }

        [Fact]
        public void StatusAndPriorityCommandsSetTheServersStudy()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37B", "all");
                string studyUid = (string)lightBox.ActiveStudy.Model.InstanceUID;
                Func<StudyStatus> status = () => ViewerBehindTheCheck.Server.PatientData.ReadStudyStatus(studyUid);
                // Collects every modal dialog the status commands raise; DismissDialogs closes
                // each with OK, so a command that asks a question goes on as if confirmed.
                var dialogs = new List<Form>();
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    // Order matters: each assertion reads the server's state left by the command
                    // just before it, so UndoCheckout after Checkout, and ResetStatus after
                    // Verified, must each bring the study back to New.
                    CommandProcessor.StudyForm_Checkout();
                    Assert.Equal(StudyStatus.Checked_Out, status());
                    CommandProcessor.StudyForm_UndoCheckout();
                    Assert.Equal(StudyStatus.New, status());
                    CommandProcessor.StudyForm_Reviewed();
                    Assert.Equal(StudyStatus.Reviewed, status());
                    // Reviewed is also checked on the viewer's own study model, so the open light
                    // box and the server agree.
                    Assert.Equal(StudyStatus.Reviewed, lightBox.ActiveStudy.CollaborationStatus);
                    CommandProcessor.StudyForm_StudyVerified(lightBox);
                    Assert.Equal(StudyStatus.Verified, status());
                    CommandProcessor.StudyForm_ResetStatus(lightBox);
                    Assert.Equal(StudyStatus.New, status());
                    CommandProcessor.StudyForm_PriorityStat(lightBox);
                    // The server record holds the priority as a byte, so the enum value is cast
                    // before comparing.
                    Assert.Equal((byte)StudyPriority.Stat, ViewerBehindTheCheck.Server.PatientData.ReadStudy(studyUid).Priority);
                    CommandProcessor.StudyForm_StudyOfInterest(false, null);
                    Assert.True(ViewerBehindTheCheck.Server.PatientData.ReadStudy(studyUid).IsStudyOfInterest);
                }
                // The questions asked: review a study whose images were not all seen; the study of
                // interest's confirmation.
                Assert.IsType<DoNotShowAgainViewerChildMessageBox>(dialogs.First());
                // Pinning the count at two means any other command in the sequence that started
                // asking a question would fail the test.
                Assert.Equal(2, dialogs.Count);
            });
        }

        [Fact]
        public void PeerReviewOfTheReviewedStudyIsKeptByTheServer()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37F", "all");
                string studyUid = (string)lightBox.ActiveStudy.Model.InstanceUID;
                // Reviewed runs first with its question closed, so the peer review is made on a
                // study the server holds as Reviewed.
                using (ViewerBehindTheCheck.DismissDialogs(new List<Form>()))
                    CommandProcessor.StudyForm_Reviewed();
                // Answer's timer fires while the command's dialog pumps messages; disposing it
                // after the command stops the timer even if no form ever appeared.
                using (ViewerBehindTheCheck.Answer<PeerReviewForm>(form =>
                {
                    ViewerBehindTheCheck.Field<RadioButton>(form, "radioDiscrepancy_Minor").Checked = true;
                    ViewerBehindTheCheck.Field<TextBox>(form, "textBoxComment").Text = "Small nodule missed";
                    ViewerBehindTheCheck.Field<Button>(form, "buttonOK").PerformClick();
                }))
                    CommandProcessor.StudyForm_PeerReview(lightBox);

                // Assert.Single both checks that exactly one review was stored and returns it for
                // the field checks.
                PeerReviewInfo review = Assert.Single(ViewerBehindTheCheck.Server.PatientData.ReadPeerReviews(studyUid));
                // The position is stored as the enum member's name, so it is compared through
                // ToString rather than by value.
                Assert.Equal(PeerReviewPositions.Discrepancy_Minor.ToString(), review.Position);
                Assert.Equal("Small nodule missed", review.Comment);
            });
        }

        [Fact]
        public void UtilizationReviewAndStudyPasswordReachTheServer()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37J", "all");
                string studyUid = (string)lightBox.ActiveStudy.Model.InstanceUID;
                using (ViewerBehindTheCheck.Answer<UtilizationForm>(form =>
                {
                    ViewerBehindTheCheck.Field<ComboBox>(form, "positionCombo").Text = "Appropriate";
                    ViewerBehindTheCheck.Field<TextBox>(form, "commentBox").Text = "As ordered";
                    ViewerBehindTheCheck.Field<Button>(form, "okButton").PerformClick();
                }))
                    CommandProcessor.StudyForm_UtilizationReview();
                // The password's confirmation that follows is answered too.
                IDisposable confirmation = null;
                // The password form is put into the dismiss list first, so DismissDialogs leaves
                // it alone and closes only what comes up after its OK click; the handle is kept in
                // confirmation so that timer can be stopped after the command returns.
                using (ViewerBehindTheCheck.Answer<StudyPasswordForm>(form =>
                {
                    ViewerBehindTheCheck.Field<TextBox>(form, "passwordBox").Text = "pw-37J";
                    confirmation = ViewerBehindTheCheck.DismissDialogs(new List<Form> { form });
                    ViewerBehindTheCheck.Field<Button>(form, "okButton").PerformClick();
                }))
                    CommandProcessor.StudyForm_AssignPassword(lightBox);
                // Stops the dismissal timer started inside the answer, so it cannot close a dialog
                // belonging to a later step or test.
                confirmation.Dispose();

                // Read back through the server's patient data service, as the viewer's source reaches it.
                IPatientData server = RemoteServices.GetPatientData(ViewerBehindTheCheck.Server.IPAddress, (int)ViewerBehindTheCheck.Server.Port);
                UtilizationInfo utilization = Assert.Single(server.ReadUtilizations(studyUid));
                Assert.Equal("Appropriate", utilization.Position);
                Assert.Equal("As ordered", utilization.Comment);
                // ReadStudyPasswords looks rows up by the password, so the single row found for
                // the typed password must point back at this study.
                Assert.Equal(studyUid, Assert.Single(server.ReadStudyPasswords("pw-37J")).StudyUID);
            });
        }

        [Fact]
        public void RisInformationComesFromTheServerAndIsRefusedByThePatientCD()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37G", "all");
                // The RIS form appears only after the command returns, so PumpUntil runs messages
                // until a visible one exists, giving up after 60 seconds.
                CommandProcessor.StudyForm_RISInformation(null);
                ViewerBehindTheCheck.PumpUntil(() => Application.OpenForms.OfType<RISInformationForm>().Any(form => form.Visible));
                RISInformationForm shown = Application.OpenForms.OfType<RISInformationForm>().Single();
                // MakeImage writes the accession number as "A-" plus the patient ID, so PV-37G
                // must come back from the server as A-PV-37G.
                Assert.Equal("A-PV-37G", ViewerBehindTheCheck.Field<TextBox>(shown, "_accessionTextBox").Text);
                shown.Close();

                // The patient CD is no source with a RIS: the retrieval is refused with an error box.
                ViewerBehindTheCheck.SignOut();
                // With no server signed in, OpenStudy opens from the patient-CD source, so the
                // same command now runs against a source that has no RIS.
                OpenStudy("PV-37H");
                var dialogs = new List<Form>();
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    CommandProcessor.StudyForm_RISInformation(null);
                    // The refusal's error box may show after the command returns, so messages are
                    // pumped until DismissDialogs has caught at least one dialog.
                    ViewerBehindTheCheck.PumpUntil(() => dialogs.Any());
                }
                // OpenForms is a non-generic collection, hence the Cast; it holds the forms of
                // every thread, so a RIS form opened anywhere would fail this.
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is RISInformationForm);
            });
        }

        [Fact]
        public void RoutedStudyReachesTheDicomNode()
        {
            using (var node = new DcmtkPeer())
            {
                // Received files land in a fresh "in" folder of the node, so only this route's
                // instances are counted.
                string received = Directory.CreateDirectory(Path.Combine(node.Dir, "in")).FullName;
                node.Start("storescp", "-od " + received + " {port}");
                ViewerBehindTheCheck.Run(() =>
                {
                    // Routing needs more than ViewReports; with that permission alone the same
                    // command throws, as the permissions test checks.
                    LightBox lightBox = OpenServerStudy("PV-37C", "all");
                    // The server's destinations (stubs/PacsServer/RoutingDataService).
                    File.WriteAllText(ViewerBehindTheCheck.ServerFolder + ".destinations", "STORESCP@127.0.0.1:" + node.Port);
                    using (ViewerBehindTheCheck.Answer<RouteDialog>(dialog =>
                    {
                        // Index 0 is the one destination written to the destinations file, and the
                        // first tree node is checked so the study has something to send.
                        ViewerBehindTheCheck.Field<ComboBox>(dialog, "m_cbDestinations").SelectedIndex = 0;
                        ViewerBehindTheCheck.Field<TreeView>(dialog, "m_tree").Nodes[0].Checked = true;
                        // The route dialog itself is in the list, so only dialogs that follow its
                        // OK click are closed with OK.
                        using (ViewerBehindTheCheck.DismissDialogs(new List<Form> { dialog }))
                            ViewerBehindTheCheck.Field<Button>(dialog, "m_btnOk").PerformClick();
                    }))
                        CommandProcessor.StudyForm_Route(lightBox);
                });
                // Two files because OpenStudy writes one series of two images and both must
                // arrive; the count is taken after Run has returned.
                Assert.Equal(2, Directory.GetFiles(received).Length);
            }
        }

        [Fact]
        public void KeyImageAddedIsShownAndTheServerMarksTheStudy()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37D", "all");
                StudyDocumentViewModel study = lightBox.ActiveStudy;
                // The key-image series is then found among the study's series by its IsKeyImages
                // flag; Single fails if there is none or more than one.
                CommandProcessor.StudyForm_AddToKeyImages(lightBox);
                DisplaySetDocumentViewModel keyImages = study.Series.Single(series => series.DocumentData.IsKeyImages);
                Assert.Equal(1, keyImages.ImageCount);
                CommandProcessor.StudyForm_KeyImages(lightBox);
                FloatingSeriesForm shown = Application.OpenForms.OfType<FloatingSeriesForm>().Single();
                // Assert.Same requires the floating window to show that very series object, not an
                // equal one.
                Assert.Same(keyImages, shown.DataContext.Document);
                // Both sides must exceed 200 pixels, so a window that opened without a usable size
                // fails.
                Assert.True(shown.Width > 200 && shown.Height > 200);

                // HasKeyImages is read only after Save; the test expects the study save, not the
                // add command alone, to mark the server's record.
                study.Save();
                Assert.True(ViewerBehindTheCheck.Server.PatientData.ReadStudy(study.Model.InstanceUID).HasKeyImages);
            });
        }

        [Fact]
        public void UploadToMileNexQueuesAnonymizedFilesWithTheirJobs()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.SignOut();
                OpenStudy("PV-37I");
                // The upload folder may be missing on a fresh run; the listing taken before the
                // command lets the test count only files this upload added.
                Directory.CreateDirectory(NovaPacsPatientData.UploadDirectory);
                string[] before = Directory.GetFiles(NovaPacsPatientData.UploadDirectory);
                using (ViewerBehindTheCheck.Answer<MileNexDisclaimerDlg>(dialog =>
                {
                    ViewerBehindTheCheck.Field<RadioButton>(dialog, "_allImagesRadioButton").Checked = true;
                    ViewerBehindTheCheck.Field<Button>(dialog, "okButton").PerformClick();
                }))
                using (ViewerBehindTheCheck.DismissDialogs(new List<Form>()))
                    CommandProcessor.StudyForm_UploadToMileNex();

                // Except drops the files already present, so leftovers from earlier uploads into
                // the same folder are not counted.
                string[] queued = Directory.GetFiles(NovaPacsPatientData.UploadDirectory).Except(before).ToArray();
                // Each image is the job's name with the DICOM extension, beside the job file.
                string extension = Meltavex.Libraries.DicomFileSystem.Instance.DicomFileExtension;
                // Two images match the study's two images; the check below wants, for each one,
                // the same path with the DICOM extension replaced by JobFileExtension among the
                // queued files.
                string[] images = queued.Where(file => file.EndsWith(extension)).ToArray();
                Assert.Equal(2, images.Length);
                Assert.All(images, image => Assert.Contains(image.Substring(0, image.Length - extension.Length) + MileNexUploadJob.JobFileExtension, queued));
                // Reading the file as ASCII is enough to find the patient ID as text, so its
                // absence means the ID did not survive the anonymizing.
                Assert.All(images, image => Assert.DoesNotContain("PV-37I", File.ReadAllText(image, System.Text.Encoding.ASCII)));
            });
        }

        [Fact]
        public void WithoutThePermissionsRoutingAndKeyImagesAreRefused()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // With only ViewReports, the two commands refuse with different exception types,
                // and each type is asserted separately.
                LightBox lightBox = OpenServerStudy("PV-37E", "ViewReports");
                Assert.Throws<SecurityException>(() => CommandProcessor.StudyForm_Route(lightBox));
                Assert.Throws<UnauthorizedAccessException>(() => CommandProcessor.StudyForm_AddToKeyImages(lightBox));
                // The refused add must leave no key-image series behind in the open study.
                Assert.DoesNotContain(lightBox.ActiveStudy.Series, series => series.DocumentData.IsKeyImages);
            });
        }

        [Fact]
        public void DictationRecordedInTheLauncherReachesTheServer()
        {
            // The launcher sits next to the viewer's assembly; its full path is what the cleanup
            // looks for in each process's command line.
            string launcher = Path.Combine(Path.GetDirectoryName(typeof(CommandProcessor).Assembly.Location), "Meltavex.DictationLauncher.exe");
            // The finally block kills the launcher processes whether or not the dictation window
            // showed; it finds them through /proc/<id>/cmdline, the Linux file holding each
            // process's command line.
            try
            {
                ViewerBehindTheCheck.Run(() =>
                {
                    string studyUid = (string)OpenServerStudy("PV-37K", "all").ActiveStudy.Model.InstanceUID;
                    using (ViewerBehindTheCheck.DismissDialogs(new List<Form>()))
                        CommandProcessor.StudyForm_Dictate();
                    // The launcher, a program of its own, shows its dictation window: Record, then Save.
                    string window = null;
                    // Xdotool gives an empty string while no visible window named exactly
                    // Dictation exists, so the wait ends once one is found and keeps its window id
                    // for the moves below.
                    ViewerBehindTheCheck.PumpUntil(() => (window = Xdotool("search --onlyvisible --name ^Dictation$")) != "");
                    // mousemove --window makes each position relative to that window; Xdo waits
                    // for every step to finish and then pumps messages for 300 ms.
                    ViewerBehindTheCheck.Xdo("mousemove --window " + window + " 138 179", "click 1", "sleep 1", "mousemove --window " + window + " 52 210", "click 1");

                    // The recording lands as the study UID with "-1.AUDIO" in the .reports folder
                    // beside the server folder, and only some time after the clicks, so the test
                    // pumps until it exists.
                    string report = Path.Combine(ViewerBehindTheCheck.ServerFolder + ".reports", studyUid + "-1.AUDIO");
                    ViewerBehindTheCheck.PumpUntil(() => File.Exists(report));
                    // The recording, compressed by lame to MP3, as the server's RIS took it.
                    Assert.Contains("LAME", File.ReadAllText(report, System.Text.Encoding.ASCII));
                });
            }
            finally
            {
                // Both starts of the launcher (the provider's and the dictation's) end with the test.
                foreach (Process process in Process.GetProcesses())
                    if (File.Exists("/proc/" + process.Id + "/cmdline") && File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains(launcher))
                        process.Kill();
            }
        }

        [Fact]
        public void TeachingFileOfTheFlaggedImageIsRecordedByTheServer()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37L", "all");
                StudyDocumentViewModel study = lightBox.ActiveStudy;
                // The server's lists a teaching file is described with (stubs/PacsServer/PathologyDataService).
                File.WriteAllLines(ViewerBehindTheCheck.ServerFolder + ".pathology", new[] { "OrganSystem=Chest", "AnatomicLocation=Chest/Lung", "PathologicCategory=Neoplasm" });
                // The image's teaching-file button (LightBox.OnActionButtonClicked) flags it.
                ImageDocumentViewModel image = lightBox.ActiveImageBox.DisplaySetDocument.GetImageList().First();
                // Calls what the image's teaching-file button calls, with the image UID and its
                // series UID; the map read back at the end is keyed by that series UID.
                study.TeachingStudy.AddRemoveTeachingStudyImage((string)image.InstanceUID, (string)image.Parent.InstanceUID);
                using (ViewerBehindTheCheck.Answer<TeachingFileDlg>(dialog =>
                {
                    // Index 0 of each combo is taken from the lists written to .pathology above;
                    // the location written as Chest/Lung is expected back as Lung in the assertion
                    // below.
                    ViewerBehindTheCheck.Field<ComboBox>(dialog, "cbxOrganSystem").SelectedIndex = 0;
                    ViewerBehindTheCheck.Field<ComboBox>(dialog, "cbxAnatomicLocation").SelectedIndex = 0;
                    ViewerBehindTheCheck.Field<ComboBox>(dialog, "cbxPathologicCategory").SelectedIndex = 0;
                    ViewerBehindTheCheck.Field<TextBox>(dialog, "txtPathologicEntity").Text = "Hamartoma";
                    ViewerBehindTheCheck.Field<TextBox>(dialog, "txtStudyDescription").Text = "Solitary nodule";
                    ViewerBehindTheCheck.Field<Button>(dialog, "okButton").PerformClick();
                }))
                    CommandProcessor.StudyForm_TeachingFile(false, null, null);

                // The teaching-file service is reached by its remoting name on the server's
                // address and port, outside the viewer's data source.
                var maps = RemotingHelper.GetRemoteObject<ITeachingFileMapData>("TeachingFileDataService", ViewerBehindTheCheck.Server.IPAddress, (int)ViewerBehindTheCheck.Server.Port);
                TeachingFileMapInfo map = Assert.Single(maps.GetTeachingFileMapInfoBySourceStudyUid((string)study.Model.InstanceUID));
                Assert.Equal("Lung", map.AnatomicLocation);
                // The in-progress dictionary maps a series UID to its flagged image UIDs; exactly
                // the one flagged image must be listed.
                Assert.Equal(new[] { (string)image.InstanceUID }, map.GetInProgressImageDictonary()[(string)image.Parent.InstanceUID]);
            });
        }

        /// <summary>
        /// Runs xdotool with its output redirected and returns the first line of the trimmed
        /// output: two lines of window ids give the first, and no output gives "", because
        /// splitting an empty string yields one empty element.
        /// </summary>
        private static string Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot leave
                // both sides waiting.
                string output = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                return output.Split('\n')[0];
            }
        }

        /// <summary>
        /// Signed in with the permissions (ViewerBehindTheCheck.SignIn), a study opened from the stand-in.
        /// </summary>
        private static LightBox OpenServerStudy(string patientId, string permissions)
        {
            // SignIn returns the current source unchanged when the permissions match, so
            // consecutive tests with the same permissions share one server process.
            ViewerBehindTheCheck.SignIn(permissions);
            return OpenStudy(patientId);
        }

        /// <summary>
        /// A study of two images opened from the stand-in when signed in, else from the patient CD.
        /// </summary>
        private static LightBox OpenStudy(string patientId)
        {
            // A fresh study UID per call keeps each test's study apart in the shared cache and
            // server folders.
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            // One series of two images; the 2 must match the ImageCount the wait below checks.
            ViewerBehindTheCheck.WriteOfflineStudy(patientId, studyUid, new string[] { Meltavex.Common.DicomData.DicomData.GenerateUid() }, 2);
            // The list is not read afterwards: any dialog shown while opening is closed with OK
            // and left unchecked.
            ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
            Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            // Each link of the chain is null-checked because the light box, study, image box and
            // document appear in stages; returning only when both images are counted and one is
            // visible keeps commands from acting on a study that is still loading.
            ViewerBehindTheCheck.PumpUntil(() => active() != null && active().ActiveStudy != null && (string)active().ActiveStudy.Model.InstanceUID == studyUid
                && active().ActiveImageBox != null && active().ActiveImageBox.DisplaySetDocument != null
                && active().ActiveImageBox.DisplaySetDocument.HasVisibleImage && active().ActiveImageBox.DisplaySetDocument.ImageCount == 2);
            return active();
        }

        [Fact]
        public void StudyFindingRecordWithItsNotificationIsStoredByTheServer()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                string studyUid = (string)OpenServerStudy("PV-37P", "all").ActiveStudy.Model.InstanceUID;
                // The server writes findings into this file; deleting it first leaves only the
                // lines of this store.
                string stored = ViewerBehindTheCheck.ServerFolder + ".findings";
                File.Delete(stored);
                StudyFindingsRecordForm record = null;
                // Nested answers: the record form's Add notification click opens the
                // AddNotificationForm, which the outer Answer fills while that click is still
                // running; record is kept so the form can be disposed afterwards.
                using (ViewerBehindTheCheck.Answer<AddNotificationForm>(form =>
                {
                    ViewerBehindTheCheck.Field<ComboBox>(form, "_comboPhysicians").Text = "Dr. Grey";
                    ViewerBehindTheCheck.Field<CheckBox>(form, "cbEmail").Checked = true;
                    ViewerBehindTheCheck.Field<TextBox>(form, "tbEmailAddress").Text = "grey@example.org";
                    ViewerBehindTheCheck.Field<Button>(form, "btnAdd").PerformClick();
                }))
                using (ViewerBehindTheCheck.Answer<StudyFindingsRecordForm>(form =>
                {
                    record = form;
                    ViewerBehindTheCheck.Field<Button>(form, "btnAddNotification").PerformClick();
                    // The store's confirmation is answered too.
                    using (ViewerBehindTheCheck.DismissDialogs(new List<Form> { form }))
                        ViewerBehindTheCheck.Field<Button>(form, "btnStore").PerformClick();
                }))
                    CommandProcessor.StudyForm_AddStudyFindingRecord();
                // The viewer leaves the closed dialog to its finalizer, which cannot take it down off its thread.
                record.Dispose();

                // The study has no critical findings: the record holds none, the notification its method.
                Assert.Equal(new[] { "RECORD\t1\t" + studyUid + "\t1\t", "NOTIFICATION\t1\tDr. Grey\tEmail\tgrey@example.org\tTrue\t" }, File.ReadAllLines(stored));
            });
        }

        [Fact]
        public void StudyDocumentsAddressComesFromTheServersSite()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenServerStudy("PV-37Q", "all");
                // WriteSite replaces the whole site file, so settings written by other tests do
                // not linger.
                WriteSite("DocumentsURL=http://127.0.0.1/documents", "StudyDocumentsParameterFormat=?study=[STUDYUID]&user=[USER]&ticket=[TICKET]");
                // The shell cannot open the address here, so the command's error box is what the
                // test can observe.
                ErrorBox shown = OpenPage(() => CommandProcessor.StudyForm_Documents(null));
                Assert.Equal("Unable to open study documents for patient PV-37Q.", shown.Message);
                Assert.Equal(ShellFailure, shown.ErrorMessage);

                // The address the command hands to the shell.
                StudyDocumentViewModel study = lightBox.ActiveStudy;
                // The command only hands its address to the shell, so the same address is built
                // here by calling the server source with the study's own values.
                string url = ViewerBehindTheCheck.Server.CreateStudyDocumentsURL("PV-37Q", "A-PV-37Q", study.Model.DocumentData.StudyDate, (string)study.Model.InstanceUID, false, study.Model.DocumentData.Patient.PatientGroup);
                // Dots in the UID are escaped for the regex; [USER] must become the signed-in user
                // and [TICKET] 36 hex digits and hyphens, the length of a hyphenated GUID.
                Assert.Matches("^http://127.0.0.1/documents\\?study=" + study.Model.InstanceUID.ToString().Replace(".", "\\.") + "&user=reader&ticket=[0-9a-f-]{36}$", url);
            });
        }

        [Fact]
        public void ViewOnAnotherWorkstationAndReportManagerOpenTheServersPages()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                OpenServerStudy("PV-37M", "all");
                WriteSite("ViewStudyOnOtherWorkstationURL=http://127.0.0.1/view", "ViewStudyOnOtherWorkstationParameterFormat=?study=[STUDYUID]",
                    "ReportManagerURL=http://127.0.0.1/reports", "ReportManagerParameterFormat=?ticket=[TICKET]");
                // Passed as a method group; OpenPage requires exactly one error box.
                ErrorBox shown = OpenPage(CommandProcessor.StudyForm_ViewStudyOnOtherWorkstation);
                Assert.Equal(Strings.R_CommandProcessor0080, shown.Message);
                Assert.Equal(ShellFailure, shown.ErrorMessage);
                // The patient CD is a source too: the report manager lists the server, whose page opens (on
                // a thread of its own) when it is checked.
                var dialogs = new List<Form>();
                // Assigned inside the answer after the form joins the list, so the report manager
                // itself is never dismissed while the error box its Open button raises is.
                IDisposable dismiss = null;
                using (ViewerBehindTheCheck.Answer<ReportWorkflowMgrForm>(form =>
                {
                    // Item 0 is the signed-in server; checking it is what gives Open a page to
                    // try.
                    ViewerBehindTheCheck.Field<CheckedListBox>(form, "listchkbxAvailableSources").SetItemChecked(0, true);
                    dialogs.Add(form);
                    dismiss = ViewerBehindTheCheck.DismissDialogs(dialogs);
                    ViewerBehindTheCheck.Field<Button>(form, "_Openbtn").PerformClick();
                }))
                {
                    CommandProcessor.StudyForm_ManageReports();
                    // The error box comes some time after the Open click, so the pump waits until
                    // the list holds both the form and that box.
                    ViewerBehindTheCheck.PumpUntil(() => dialogs.Count == 2);
                }
                // Stopped only after the using block, once the error box has been caught.
                dismiss.Dispose();
                shown = Assert.IsType<ErrorBox>(dialogs[1]);
                // The message carries the server's source name, the name typed into the add dialog
                // in SignIn.
                Assert.Equal(string.Format(Strings.ReportManagerError, ViewerBehindTheCheck.Server.SourceName), shown.Message);
                Assert.Equal(ShellFailure, shown.ErrorMessage);
            });
        }

        [Fact]
        public void WithoutThePermissionsOrTheSitesPagesTheStudysPagesAndRecordAreRefused()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // ViewReports alone, and WriteSite with no settings empties the site file, so no
                // page address is configured either.
                OpenServerStudy("PV-37N", "ViewReports");
                WriteSite();
                // ShownMessage reads the shown box's text from its private msgbox_text field by
                // reflection.
                Assert.Equal(Strings.R_CommandProcessor0079, ShownMessage(CommandProcessor.StudyForm_ViewStudyOnOtherWorkstation));
                Assert.Equal("Unable to open study document.", OpenPage(() => CommandProcessor.StudyForm_Documents(null)).Message);
                // The finding record is refused with an error box, and the record form must never
                // have been opened.
                Assert.Equal(Strings.CriticalFindings011, OpenPage(CommandProcessor.StudyForm_AddStudyFindingRecord).Message);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is StudyFindingsRecordForm);
            });
        }

        /// <summary>
        /// The stand-in's site settings (stubs/PacsServer/SiteDataService.Site.cs), NAME=VALUE lines.
        /// </summary>
        private static void WriteSite(params string[] settings)
        {
            // Overwrites the file whole; with no arguments it leaves the file empty.
            File.WriteAllLines(ViewerBehindTheCheck.ServerFolder + ".site", settings);
        }

        /// <summary>
        /// The shell's failure to open a page's address: Mono's shell execute starts no opener (README).
        /// </summary>
        private static readonly string ShellFailure = new System.ComponentModel.Win32Exception(2).Message;

        /// <summary>
        /// The one error box the command shows.
        /// </summary>
        private static ErrorBox OpenPage(Action command)
        {
            // Any count but one fails: Assert.Single rejects none or several dialogs, and IsType
            // rejects a box of another type.
            var dialogs = new List<Form>();
            using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                command();
            return Assert.IsType<ErrorBox>(Assert.Single(dialogs));
        }

        /// <summary>
        /// The text of the one message box the command shows.
        /// </summary>
        private static string ShownMessage(Action command)
        {
            var dialogs = new List<Form>();
            using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                command();
            Form box = Assert.Single(dialogs);
            // A box type without that field makes GetField return null and the GetValue call
            // throw.
            return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
        }
    }
}
