/*
 * Drives the viewer's jobs end to end on the WinForms thread: a mouse-wheel preference saved to a
 * file and read back, the data-source add form refusing a blank address, a tool command through
 * the main form's ToolManager, a study browser search sent and answered through the mediators, and
 * paper and DICOM printing. Most viewer tests run inside ViewerBehindTheCheck.Run and use
 * OpenStudy, which writes a fresh offline study and waits until its two images are shown. Modal
 * dialogs are answered by a WinForms Timer whose Tick fires while the dialog's modal loop pumps
 * messages. Print tests end with AwaitPrintJobs. Process-wide state changed by a test is put back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Xunit;
using Preferences = Meltavex.Applications.PacsViewer.AppCore.Options.Preferences;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// PacsViewer's jobs behind the licence check (issue 18), through the classes the viewer joins:
    /// preferences, the options dialog's data source page, commands, filter search and printing.
    /// </summary>
    [Collection("WinForms")]
    public class ViewerJobsTests
    {
        [Fact]
        public void MouseWheelModeIsSavedToThePreferencesFileAndReadBack()
        {
            // The current config directory variable and CD mode are kept so the finally block can
            // restore them for later tests sharing App.Instance.
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            bool cdMode = App.Instance.IsCdMode;
            // Points the config directory at a new directory under the temp path, the GUID keeping
            // each run apart from others.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "pv18-" + Guid.NewGuid().ToString("N")));
            App.Instance.IsCdMode = false;
            try
            {
                // The program's one preferences object saves the user's file.
                Preferences preferences = App.Instance.Preferences;
                // The preferences object is shared by the whole process, so it is loaded only if
                // an earlier test has not already done so.
                if (!preferences.LoadedPreferences)
                    preferences.Load();
                // Only the ZOOM slot is changed; the last assertion expects the SCALE_AND_LEVEL
                // slot, not set here, to read back as WINDOW_LEVEL.
                preferences.Mouse.SetWheelMode(MouseWheelProperties.MouseWheelSlot.ZOOM, MouseWheelProperties.MouseWheelMode.SLICE);
                preferences.Save();
                Assert.True(File.Exists(Preferences.PreferencesFile));

                // Read back as a stored profile: the sections read register with the running
                // preferences, which write the user's file out on a change while it would be read.
                File.Copy(Preferences.PreferencesFile, Path.Combine(Preferences.PreferencesDirectory, "ReadBack.xml"));
                // The profile name is the copied file's name without ".xml", so this reads the
                // ReadBack.xml just written beside the preferences file.
                MousePreferences read = preferences.ReadPrefsForProfile("ReadBack").MousePrefs;
                Assert.Equal(MouseWheelProperties.MouseWheelMode.SLICE, read.GetWheelMode(MouseWheelProperties.MouseWheelSlot.ZOOM));
                Assert.Equal(MouseWheelProperties.MouseWheelMode.WINDOW_LEVEL, read.GetWheelMode(MouseWheelProperties.MouseWheelSlot.SCALE_AND_LEVEL));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                App.Instance.IsCdMode = cdMode;
            }
        }

        [Fact]
        public void DataSourceWithoutAnAddressIsRefusedWithItsMessage()
        {
            // The add form needs a DataSources list; one is created only when none exists, so an
            // existing list is not replaced.
            if (App.Instance.DataSources == null)
                App.Instance.DataSources = new Meltavex.Applications.PacsViewer.AppCore.DataSources();
            using (var form = new DataSourcesAddForm())
            {
                form.Show();
                form.Controls.Find("textBoxName", true).Single().Text = "PV18 archive";
                // A whitespace-only address must count as missing, just like an empty one.
                form.Controls.Find("textBoxIPAddress", true).Single().Text = "  ";
                string message = null;
                // Clicking OK opens a modal message box, so PerformClick does not return until the
                // box closes; this 100 ms timer ticks inside that modal loop, reads the box's text
                // from its private msgbox_text field and closes it.
                var answer = new Timer { Interval = 100 };
                answer.Tick += (s, e) =>
                {
                    // ToArray takes a snapshot first, because closing a box changes
                    // Application.OpenForms while it is enumerated.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }
                };
                answer.Start();
                ((Button)form.Controls.Find("okButton", true).Single()).PerformClick();
                // Disposing stops the timer once the click has returned, so it cannot close boxes
                // in later tests.
                answer.Dispose();

                Assert.Equal(Strings.DataSourcesAddForm0002, message);
                // A refused entry leaves the form without a DataSource and adds nothing under the
                // typed name.
                Assert.Null(form.DataSource);
                Assert.Null(App.Instance.DataSources.FindByName("PV18 archive"));
            }
        }
        [Fact]
        public void InvertCommandRunThroughTheToolManagerInvertsTheShownImage()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenStudy("PV-18A");
                DisplaySetDocumentViewModel series = lightBox.ActiveImageBox.DisplaySetDocument;
                // Checks first that nothing is inverted, so the later assertion shows the
                // command's own effect.
                Assert.All(series.GetImageList(), image => Assert.False(image.ImageView.Inverted));

                // The tool is found by its command name and applied to the lightbox; every image
                // in the active display set must then be inverted.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Invert", null);
                Assert.All(series.GetImageList(), image => Assert.True(image.ImageView.Inverted));
            });
        }

        [Fact]
        public void FilterSearchOverTheOfflineDataSourceListsItsStudy()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // A fresh UID makes the match below find this study and not one left by another
                // test.
                string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
                ViewerBehindTheCheck.WriteOfflineStudy("PV-18B", studyUid, new string[] { Meltavex.Common.DicomData.DicomData.GenerateUid() }, 1);
                // What the Bootstrapper's RegisterTypes joins: the study browser's searches.
                Meltavex.Pacs.PacsViewer.StudyBrowser.StudyQueryForStudyBrowserView.RegisterForQueryRequests();
                // found stays null until the results message arrives; PumpUntil waits on that.
                IEnumerable<object> found = null;
                // The results are copied into a list as soon as the message arrives.
                StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NewQueryResultsLoaded, studies => found = ((System.Collections.IEnumerable)studies).Cast<object>().ToList());
                var filter = new FilterData();
                // Restricts the search to the data source named by PatientCDDataSource and to the
                // patient ID just written.
                filter[StudyFilterType.DataSources].FilterValue = App.Instance.DataSources.PatientCDDataSource.SourceName;
                filter[StudyFilterType.PatientId].FilterValue = "PV-18B";
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.LoadStudiesList,
                    new FilterQueryInfo { FilterDictionaries = new List<FilterData> { filter }, MaxStudies = 100 });
                ViewerBehindTheCheck.PumpUntil(() => found != null);
                // Results are typed only as object here, so each study's StudyUID is read by
                // reflection.
                Assert.Contains(found, study => study.GetType().GetProperty("StudyUID").GetValue(study).ToString() == studyUid);
            });
        }

        [Fact]
        public void PaperPrintOfTheShownImageReachesItsPrinter()
        {
            // PrivateCups is disposed after the test; Spooled lists the files it received.
            using (var cups = new PrivateCups())
            {
                ViewerBehindTheCheck.Run(() =>
                {
                    LightBox lightBox = OpenStudy("PV-18C");
                    // The print wizard: Next on the type page (paper), then Print on the options page.
                    var next = new Timer { Interval = 100 };
                    // Every tick clicks nextButton on each open PrintWizard, so the modal wizard
                    // is moved on page by page while ActivateTool is blocked.
                    next.Tick += (s, e) => { foreach (PrintWizard wizard in Application.OpenForms.OfType<PrintWizard>().ToArray()) ((Button)wizard.Controls.Find("nextButton", true).Single()).PerformClick(); };
                    next.Start();
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Print", null);
                    // Stopped once ActivateTool returns, before waiting for the queued jobs.
                    next.Dispose();
                    AwaitPrintJobs();
                });
                // Exactly one job must have been spooled, and it must start with the PostScript
                // header.
                Assert.StartsWith("%!PS", File.ReadAllText(Assert.Single(cups.Spooled())));
            }
        }

        [Fact]
        public void DicomPrintJobOfTheShownImageReachesThePrintScp()
        {
            using (var peer = new Meltavex.Tests.Dicom.DcmtkPeer())
            {
                // The AE title given here must match the job's PrinterAETitle.
                peer.StartPrintScp("PRINTSCP");
                ViewerBehindTheCheck.Run(() =>
                {
                    LightBox lightBox = OpenStudy("PV-18D");
                    // What the wizard's DICOM page copies into the job from the chosen printer.
                    var job = new DcmPrintJob("pv18") { PrinterAETitle = "PRINTSCP", PrinterIP = "127.0.0.1", PrinterPort = peer.Port,
                        Priority = PrinterOptions.PrintPriorities.Med, FilmDestination = PrinterOptions.FilmDestinations.MAGAZINE,
                        MediumType = PrinterOptions.MediumTypes.Paper, FilmSize = PrinterOptions.FilmSizes._8inX10in,
                        FilmOrientation = PrinterOptions.FilmOrientations.Portrait, BorderDensity = PrinterOptions.BorderDensities.Black,
                        MagType = PrinterOptions.MagnificationTypes.Replicate, SmoothingType = PrinterOptions.SmoothingTypes.Default,
                        ZoomType = Meltavex.Dicom.ZoomType.ToFit };
                    // The queue takes all active series of the lightbox, read through the open
                    // study's data source.
                    job.ImagePrintQueue = new StudyFormImagePrintQueue(lightBox, StudyFormImagePrintQueue.SelectionOption.ALL_ACTIVE_SERIES,
                        lightBox.ActiveStudy.Model.DocumentData.Datasource, false);
                    PrintBackgroundTask.QueuePrintJob(job);
                    AwaitPrintJobs();
                });
                // The print SCP must have written at least one SP_ file and exactly two HG_ files
                // into its db directory; the study shown has two images.
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(peer.Dir, "db"), "SP_*"));
                Assert.Equal(2, Directory.GetFiles(Path.Combine(peer.Dir, "db"), "HG_*").Length);
            }
        }

        /// <summary>
        /// Returns once HasActivePrintJobs is false, with the pumping letting the print thread's
        /// events run on this thread.
        /// </summary>
        private static void AwaitPrintJobs()
        {
            // Not WaitForPrintJobs: it sleeps on this thread, to which the printing thread hands its events.
            ViewerBehindTheCheck.PumpUntil(() => !PrintBackgroundTask.HasActivePrintJobs);
            // As MainForm.OnClosed ends them: the print threads are foreground threads.
            BackgroundTask.EndAllTasks();
        }

        /// <summary>
        /// Writes a study of one CT series with two images, passing perSeries through to the
        /// writer, opens it with an empty form list, then pumps until the active image box shows a
        /// visible image and holds both images; returns that lightbox.
        /// </summary>
        internal static LightBox OpenStudy(string patientId, Action<int, Meltavex.Common.DicomData.DicomFile> perSeries = null)
        {
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            ViewerBehindTheCheck.WriteOfflineStudy(patientId, studyUid, new string[] { Meltavex.Common.DicomData.DicomData.GenerateUid() }, 2, "CT", perSeries);
            ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
            // Read again on each check, because the workspace and lightbox only exist once opening
            // has progressed far enough.
            Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            ViewerBehindTheCheck.PumpUntil(() => active() != null && active().ActiveImageBox != null
                && active().ActiveImageBox.DisplaySetDocument != null && active().ActiveImageBox.DisplaySetDocument.HasVisibleImage
                && active().ActiveImageBox.DisplaySetDocument.ImageCount == 2);
            return active();
        }
    }
}
