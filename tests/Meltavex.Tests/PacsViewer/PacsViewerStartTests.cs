using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Libraries.WindowsControls;
using Xunit;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// PacsViewer's start behind the licence check (ViewerBehindTheCheck builds what Program.Main
    /// builds after the Bootstrapper): a study is opened from an offline folder of DICOM files, as
    /// OpenInitialStudies does. The start as the README says is in StartLicenceTests.
    /// </summary>
    [Collection("WinForms")]
    public class PacsViewerStartTests
    {
        private const string PatientId = "PV-19";
        private static readonly string StudyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
        private static readonly string[] SeriesUids = { Meltavex.Common.DicomData.DicomData.GenerateUid(), Meltavex.Common.DicomData.DicomData.GenerateUid() };

        [Fact]
        public void MainWindowOpensTheOfflineStudyShowsItsFirstImagesAndClosingEmptiesTheLightBox()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.WriteOfflineStudy(PatientId, StudyUid, SeriesUids, 2);
                var dialogs = new List<Form>();
                ViewerBehindTheCheck.OpenInitialStudy(StudyUid, dialogs);
                // Studies that other tests left open are closed first, behind their progress dialog.
                Assert.Empty(dialogs.OfType<ErrorBox>());

                Meltavex.Applications.PacsViewer.DicomViewer.DicomViewer viewer = ViewerBehindTheCheck.Start().DicomViewer;
                Func<LightBox> active = () => viewer.ActiveWorkspace.ActiveLightbox;
                // The series presenter's generated protocol has one tiled image box: it shows the
                // first series, the second waits its turn.
                ViewerBehindTheCheck.PumpUntil(() => active() != null && active().DisplaySetDocumentViewModels != null
                    && active().DisplaySetDocumentViewModels.Count() == 2
                    && active().DisplaySetDocumentViewModels.All(series => series.ImageCount == 2)
                    && active().DisplaySetDocumentViewModels.First().HasVisibleImage);
                LightBox lightBox = active();
                StudyDocumentViewModel study = viewer.Studies.Cast<StudyDocumentViewModel>().Single(s => (string)s.Model.DocumentData.StudyInstanceUID == StudyUid);
                Assert.Equal(SeriesUids.OrderBy(uid => uid), lightBox.DisplaySetDocumentViewModels.Select(series => (string)series.InstanceUID).OrderBy(uid => uid));

                // The light box saves the closed study through CloseStudyDocument, behind its
                // StudyCloseProgressDialog.
                viewer.CloseStudy(study);
                ViewerBehindTheCheck.PumpUntil(() => !viewer.Studies.Contains(study) && lightBox.ActiveStudy == null
                    && (lightBox.DisplaySetDocumentViewModels == null || !lightBox.DisplaySetDocumentViewModels.Any()));
            });
        }

        [Fact]
        public void UnknownStudyIdIsReportedAsNotFound()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                MainForm mainForm = ViewerBehindTheCheck.Start();
                int open = mainForm.DicomViewer.Studies.Count;
                var dialogs = new List<Form>();
                ViewerBehindTheCheck.OpenInitialStudy(Meltavex.Common.DicomData.DicomData.GenerateUid(), dialogs);

                ErrorBox error = Assert.IsType<ErrorBox>(Assert.Single(dialogs));
                Assert.Equal(Strings.MainForm0023, ViewerBehindTheCheck.Field<System.Windows.Forms.Label>(error, "messageLabel").Text);
                Assert.Equal(Strings.MainForm0006, ViewerBehindTheCheck.Field<System.Windows.Forms.Label>(error, "errorLabel").Text);
                Assert.Equal(open, mainForm.DicomViewer.Studies.Count);
            });
        }
    }
}
