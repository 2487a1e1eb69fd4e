using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.Controllers;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Services;
using Meltavex.Applications.PacsViewer.Services.Application;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Libraries;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Services;
using Meltavex.Pacs.PacsViewer.Services.AnalysisService;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Meltavex.Utilities;
using Unity;
using Unity.Lifetime;
using Xunit;
using IStudyStatusController = Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController;
using Strings = Meltavex.Applications.PacsViewer.Strings;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;
using Viewer = Meltavex.Applications.PacsViewer.DicomViewer.DicomViewer;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// PacsViewer's start. Started as the README says, it stops at the licence check. Behind the
    /// check the tests build what Program.Main builds after the Bootstrapper (the container's
    /// registrations, App, DataSources, MainForm; the WPF study browser does not run under Mono)
    /// and open a study from an offline folder of DICOM files, as OpenInitialStudies does.
    /// </summary>
    [Collection("WinForms")]
    public class PacsViewerStartTests
    {
        private const string PatientId = "PV-19";
        private static readonly string StudyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
        private static readonly string[] SeriesUids = { Meltavex.Common.DicomData.DicomData.GenerateUid(), Meltavex.Common.DicomData.DicomData.GenerateUid() };

        [Fact]
        public void StartWithoutLicenceStopsAtTheCheckWithItsMessage()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(PacsViewerStartTests).Assembly.Location), "PacsViewer.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process viewer = Process.Start(start))
            {
                var errorText = viewer.StandardError.ReadToEndAsync();
                string errors = viewer.StandardOutput.ReadToEnd() + errorText.Result;
                // A main window would keep the message loop, and the process, running.
                Assert.True(viewer.WaitForExit(60000));
                Assert.NotEqual(0, viewer.ExitCode);
                Assert.Contains("LicenseNotFoundException", errors);
                Assert.Contains("Unable to locate license file", errors);
            }
        }

        [Fact]
        public void MainWindowOpensTheOfflineStudyShowsItsFirstImagesAndClosingEmptiesTheLightBox()
        {
            OnViewerThread(() =>
            {
                MainForm mainForm = StartBehindTheCheck();
                App.CommandLine = new Arguments(new[] { "/StudyUID=" + StudyUid, "/DatasourceName=" + App.Instance.DataSources.PatientCDDataSource.SourceName });
                var dialogs = new List<Form>();
                using (DismissDialogs(dialogs))
                {
                    mainForm.OpenInitialStudies();
                }
                Assert.Empty(dialogs);

                Viewer viewer = mainForm.DicomViewer;
                Func<LightBox> active = () => viewer.ActiveWorkspace.ActiveLightbox;
                PumpUntil(() => active() != null && active().DisplaySetDocumentViewModels != null
                    && active().DisplaySetDocumentViewModels.Count() == 2
                    && active().DisplaySetDocumentViewModels.All(series => series.ImageCount == 2 && series.HasVisibleImage));
                LightBox lightBox = active();
                StudyDocumentViewModel study = Assert.Single(viewer.Studies.Cast<StudyDocumentViewModel>());
                Assert.Equal(StudyUid, (string)study.Model.DocumentData.StudyInstanceUID);
                Assert.Equal(SeriesUids.OrderBy(uid => uid), lightBox.DisplaySetDocumentViewModels.Select(series => (string)series.InstanceUID).OrderBy(uid => uid));

                // The light box saves the closed study through CloseStudyDocument, behind its
                // StudyCloseProgressDialog.
                viewer.CloseStudy(study);
                PumpUntil(() => viewer.Studies.Count == 0 && lightBox.ActiveStudy == null
                    && (lightBox.DisplaySetDocumentViewModels == null || !lightBox.DisplaySetDocumentViewModels.Any()));
            });
        }

        [Fact]
        public void UnknownStudyIdIsReportedAsNotFound()
        {
            OnViewerThread(() =>
            {
                MainForm mainForm = StartBehindTheCheck();
                App.CommandLine = new Arguments(new[] { "/StudyUID=" + Meltavex.Common.DicomData.DicomData.GenerateUid(), "/DatasourceName=" + App.Instance.DataSources.PatientCDDataSource.SourceName });
                var dialogs = new List<Form>();
                using (DismissDialogs(dialogs))
                {
                    mainForm.OpenInitialStudies();
                }

                ErrorBox error = Assert.IsType<ErrorBox>(Assert.Single(dialogs));
                Assert.Equal(Strings.MainForm0023, Field<System.Windows.Forms.Label>(error, "messageLabel").Text);
                Assert.Equal(Strings.MainForm0006, Field<System.Windows.Forms.Label>(error, "errorLabel").Text);
                Assert.Equal(0, mainForm.DicomViewer.Studies.Count);
            });
        }

        // App is one per process and answers on the thread it was made on, so every test runs on
        // this one thread, as the viewer runs on its message loop's thread.
        private static readonly BlockingCollection<Action> ViewerWork = StartViewerThread();

        private static BlockingCollection<Action> StartViewerThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        private static void OnViewerThread(Action test)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                ViewerWork.Add(() =>
                {
                    try { test(); }
                    catch (Exception ex) { failure = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
                throw new TargetInvocationException(failure);
        }

        private static MainForm _mainForm;

        /// <summary>
        /// What Program.Main builds once the Bootstrapper has passed the licence check: the
        /// Bootstrapper's registrations, App, DataSources and the shown MainForm. The offline data
        /// source is the patient-CD folder (the image cache) that DataSources.Load opens in CD mode.
        /// </summary>
        private static MainForm StartBehindTheCheck()
        {
            if (_mainForm != null)
                return _mainForm;

            WriteOfflineStudy();
            App.CommandLine = new Arguments(new string[0]);
            App app = App.Instance;

            var container = new UnityContainer();
            container.RegisterInstance(App.CommandLine);
            container.RegisterInstance<ILicenseManager>(new CheckedLicence());
            container.RegisterInstance<ICommandAggregator>(new CommandAggregatorService(app.Preferences));
            container.RegisterType<IStudyPresenterFactoryService, StudyPresenterFactoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IImageBoxDisplaySurfaceFactoryService, ImageBoxDisplaySurfaceFactoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IStudyStatusController, StudyStatusController>(new ContainerControlledLifetimeManager());
            container.RegisterType<IStudyAnonymizer, StudyAnonymizerService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILoadDicomFileFromDataSourceRequestScheduler, LoadDicomFileFromDataSourceScheduler>(new ContainerControlledLifetimeManager());
            container.RegisterType<RequestProcessorManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMemoryManagementService, MemoryManagementService>(new ContainerControlledLifetimeManager());
            new Meltavex.Pacs.SeriesStudyPresenter.SeriesStudyPresenterModule(container).Initialize();
            new Meltavex.Pacs.MammographyStudyPresenter.MammographyStudyPresenterModule(container).Initialize();
            app.ServiceProvider = container;

            app.IsCdMode = true;
            app.AnalysisService = AnalysisServiceFactory.Create();
            app.AnalysisServiceMonitor = new AnalysisServiceMonitor(app.AnalysisService);
            app.DataSources = new DataSources();
            new UserAuthentication(app.DataSources);
            app.MainForm = new MainForm();
            app.MainForm.InitializeInstance();
            app.DataSources.Load();
            PluginManager.Instance.LoadPlugins();

            var shown = false;
            app.MainForm.Shown += (sender, e) => { app.MainForm.SetFinishedLoading(); shown = true; };
            var dialogs = new List<Form>();
            using (DismissDialogs(dialogs))
            {
                app.MainForm.Show();
                PumpUntil(() => shown);
            }
            Assert.NotNull(app.DataSources.PatientCDDataSource);
            Assert.NotNull(app.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
            return _mainForm = app.MainForm;
        }

        /// <summary>
        /// Two CT series of two images each, written into the cache folder layout of the image
        /// store and indexed (Studies.xml, Series.xml, Datasets.xml) as a patient CD holds them.
        /// </summary>
        private static void WriteOfflineStudy()
        {
            string root = Path.Combine(Path.GetTempPath(), "pv19-" + Guid.NewGuid().ToString("N"));
            DicomFileSystem.Instance.BaseDirectory = root;
            var index = new OfflinePatientData();
            for (int series = 0; series < SeriesUids.Length; series++)
            {
                for (int image = 1; image <= 2; image++)
                {
                    string folder = DicomFileSystem.Instance.CreateCacheFolderName("", PatientId, StudyUid);
                    Directory.CreateDirectory(folder);
                    string path = Path.Combine(folder, DicomFileSystem.Instance.CreateFileName("CT", SeriesUids[series], image));
                    MakeImage(SeriesUids[series], series + 1, image).SaveAs(path);
                    index.ProcessFile(path);
                }
            }
            index.UpdateStudyModalities();
            index.Save(DicomFileSystem.Instance.CacheDirectory);
        }

        private static DicomFile MakeImage(string seriesUid, int seriesNumber, int instanceNumber)
        {
            string instanceUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.CTImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = instanceUid;
            file.DataSet.Add(new Element(Tags.SopClassUid, VR.UI, "1.2.840.10008.5.1.4.1.1.2"));
            file.DataSet.Add(new Element(Tags.SopInstanceUid, VR.UI, instanceUid));
            file.DataSet.Add(new Element(Tags.StudyDate, VR.DA, "20240105"));
            file.DataSet.Add(new Element(Tags.AccessionNumber, VR.SH, "A19"));
            file.DataSet.Add(new Element(Tags.Modality, VR.CS, "CT"));
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^Jane"));
            file.DataSet.Add(new Element(Tags.PatientId, VR.LO, PatientId));
            file.DataSet.Add(new Element(Tags.StudyInstanceUid, VR.UI, StudyUid));
            file.DataSet.Add(new Element(Tags.SeriesInstanceUid, VR.UI, seriesUid));
            file.DataSet.Add(new Element(Tags.StudyId, VR.SH, "19"));
            file.DataSet.Add(new Element(Tags.SeriesNumber, VR.IS, seriesNumber.ToString()));
            file.DataSet.Add(new Element(Tags.InstanceNumber, VR.IS, instanceNumber.ToString()));
            var pixels = new ImagePixelModuleIOD(file.DataSet);
            pixels.Rows = 8;
            pixels.Columns = 8;
            pixels.SamplesPerPixel = 1;
            pixels.PhotometricInterpretation = "MONOCHROME2";
            pixels.BitsAllocated = 16;
            pixels.BitsStored = 12;
            pixels.HighBit = 11;
            pixels.PixelRepresentation = 0;
            var data = new byte[8 * 8 * 2];
            for (int i = 0; i < 64; i++)
                data[2 * i] = (byte)(i * 4 * instanceNumber);
            file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(data)));
            return file;
        }

        /// <summary>
        /// While it is undisposed, every modal dialog that opens on this thread is noted and
        /// closed, as a user would answer it.
        /// </summary>
        private static IDisposable DismissDialogs(List<Form> dialogs)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && !dialogs.Contains(form)).ToArray())
                {
                    dialogs.Add(form);
                    form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            return timer;
        }

        private static void PumpUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// What the container holds after the Bootstrapper's check has passed: a licence already
        /// validated. The check itself is not passed here; validating again is refused.
        /// </summary>
        private sealed class CheckedLicence : ILicenseManager
        {
            public string Edition { get { return "Test"; } }

            public string Name { get { return "PacsViewer"; } }

            public void ValidateLicense()
            {
                throw new InvalidOperationException("The tests begin behind the licence check.");
            }

            public bool IsAuthorized<T>(T feature)
            {
                return true;
            }
        }
    }
}
