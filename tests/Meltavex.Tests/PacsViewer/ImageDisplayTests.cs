using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.Controllers;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Services;
using Meltavex.Applications.PacsViewer.Services.Application;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Libraries;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Services;
using Meltavex.Pacs.PacsViewer.Services.AnalysisService;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Unity;
using Unity.Lifetime;
using Xunit;
using IStudyStatusController = Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The image display (issue 17), behind the licence check as MainForm joins it: an offline study
    /// of two CT series of three 8x8 images, written by the test, opened in the light box. Builds
    /// once the whole 045 chain is in the build.
    /// </summary>
    [Collection("WinForms")]
    public class ImageDisplayTests
    {
        private const string PatientId = "PV-17";
        private static readonly string StudyUid = DicomData.GenerateUid();
        private static readonly string[] SeriesUids = { DicomData.GenerateUid(), DicomData.GenerateUid() };

        [Fact]
        public void LightBoxLaysTheTwoSeriesSideBySideAndAnImageBoxStepsWindowsAndZooms()
        {
            LightBox lightBox = OpenStudy();
            TiledImageBox[] boxes = Descendants(lightBox).OfType<TiledImageBox>().Where(box => box.DisplaySetDocument != null).ToArray();
            Assert.Equal(2, boxes.Length);
            Assert.Equal(boxes[0].Top, boxes[1].Top);
            Assert.NotEqual(boxes[0].Left, boxes[1].Left);

            TiledImageBox first = boxes.OrderBy(box => box.Left).First();
            DisplaySetDocumentViewModel series = first.DisplaySetDocument;
            Func<ImageDocumentViewModel> shown = () => Descendants(first).OfType<ImageControl>().Select(c => c.Document).OfType<ImageDocumentViewModel>().First();
            Assert.Equal(1, shown().DocumentData.InstanceNumber);

            series.FirstVisibleImageIdx = 1;
            PumpUntil(() => shown().DocumentData.InstanceNumber == 2);

            series.SetImageWindowLevel(300, 1200, true, true);
            Assert.All(series.GetImageList(), image =>
            {
                Assert.Equal(300, image.ImageView.WindowWidth);
                Assert.Equal(1200, image.ImageView.WindowCenter);
            });

            ImageDocumentViewModel current = shown();
            current.ImageView.SetZoom(Meltavex.Dicom.ZoomType.Custom, 2.0f, current.ImageView.ZoomCenter);
            series.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_ZOOM_LEVEL, current, true, false);
            Assert.All(series.GetImageList(), image => Assert.Equal(2.0f, image.ImageView.ZoomLevel));
        }

        [Fact]
        public void AFileOfTheSeriesThatIsNotDicomIsReportedByName()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pv17-bad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "IM0001.dcm");
            File.WriteAllText(path, "not a DICOM file");
            var index = new OfflinePatientData();
            ApplicationException error = Assert.Throws<ApplicationException>(() => index.ProcessFile(path));
            Assert.Contains("IM0001.dcm", error.Message);
            Assert.NotNull(error.InnerException);
        }

        private static LightBox _lightBox;

        /// <summary>
        /// What Program.Main builds after the Bootstrapper's check (a licence already checked), then
        /// the study opened from the patient-CD folder as OpenInitialStudies opens it.
        /// </summary>
        private static LightBox OpenStudy()
        {
            if (_lightBox != null)
                return _lightBox;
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
            app.ServiceProvider = container;
            app.IsCdMode = true;
            app.AnalysisService = AnalysisServiceFactory.Create();
            app.AnalysisServiceMonitor = new AnalysisServiceMonitor(app.AnalysisService);
            app.DataSources = new DataSources();
            new UserAuthentication(app.DataSources);
            app.MainForm = new MainForm();
            app.MainForm.InitializeInstance();
            app.DataSources.Load();
            bool shown = false;
            app.MainForm.Shown += (sender, e) => { app.MainForm.SetFinishedLoading(); shown = true; };
            app.MainForm.Show();
            PumpUntil(() => shown);

            App.CommandLine = new Arguments(new[] { "/StudyUID=" + StudyUid, "/DatasourceName=" + app.DataSources.PatientCDDataSource.SourceName });
            app.MainForm.OpenInitialStudies();
            Func<LightBox> active = () => app.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            PumpUntil(() => active() != null && active().DisplaySetDocumentViewModels != null
                && active().DisplaySetDocumentViewModels.Count() == 2
                && active().DisplaySetDocumentViewModels.All(series => series.ImageCount == 3 && series.HasVisibleImage));
            return _lightBox = active();
        }

        private static void WriteOfflineStudy()
        {
            DicomFileSystem.Instance.BaseDirectory = Path.Combine(Path.GetTempPath(), "pv17-" + Guid.NewGuid().ToString("N"));
            var index = new OfflinePatientData();
            for (int series = 0; series < SeriesUids.Length; series++)
            {
                for (int image = 1; image <= 3; image++)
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
            string instanceUid = DicomData.GenerateUid();
            var file = new DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.CTImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = instanceUid;
            file.DataSet.Add(new Element(Tags.SopClassUid, VR.UI, "1.2.840.10008.5.1.4.1.1.2"));
            file.DataSet.Add(new Element(Tags.SopInstanceUid, VR.UI, instanceUid));
            file.DataSet.Add(new Element(Tags.StudyDate, VR.DA, "20240105"));
            file.DataSet.Add(new Element(Tags.AccessionNumber, VR.SH, "A17"));
            file.DataSet.Add(new Element(Tags.Modality, VR.CS, "CT"));
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(Tags.PatientId, VR.LO, PatientId));
            file.DataSet.Add(new Element(Tags.StudyInstanceUid, VR.UI, StudyUid));
            file.DataSet.Add(new Element(Tags.SeriesInstanceUid, VR.UI, seriesUid));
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
                data[2 * i] = (byte)(i * instanceNumber);
            file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(data)));
            return file;
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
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

        private sealed class CheckedLicence : ILicenseManager
        {
            public string Edition { get { return "Test"; } }
            public string Name { get { return "PacsViewer"; } }
            public void ValidateLicense() { throw new InvalidOperationException("The tests begin behind the licence check."); }
            public bool IsAuthorized<T>(T feature) { return true; }
        }
    }
}
