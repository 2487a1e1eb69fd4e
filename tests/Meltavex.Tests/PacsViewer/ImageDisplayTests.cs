using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Data;
using Meltavex.Pacs.Documents;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The image display (issue 17), behind the licence check as MainForm joins it: an offline study
    /// of two CT series of three 8x8 images, written by the test, opened in the light box.
    /// </summary>
    [Collection("WinForms")]
    public class ImageDisplayTests
    {
        private const string PatientId = "PV-17";
        private static readonly string StudyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
        private static readonly string[] SeriesUids = { Meltavex.Common.DicomData.DicomData.GenerateUid(), Meltavex.Common.DicomData.DicomData.GenerateUid() };

        [Fact]
        public void LightBoxLaysTheTwoSeriesSideBySideAndAnImageBoxStepsWindowsAndZooms()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenStudy();
                TiledImageBox[] boxes = ViewerBehindTheCheck.Descendants(lightBox).OfType<TiledImageBox>().Where(box => box.DisplaySetDocument != null).ToArray();
                Assert.Equal(2, boxes.Length);
                Assert.Equal(boxes[0].Top, boxes[1].Top);
                Assert.NotEqual(boxes[0].Left, boxes[1].Left);

                TiledImageBox first = boxes.OrderBy(box => box.Left).First();
                DisplaySetDocumentViewModel series = first.DisplaySetDocument;
                Func<ImageDocumentViewModel> shown = () => ViewerBehindTheCheck.Descendants(first).OfType<ImageControl>().Select(c => c.Document).OfType<ImageDocumentViewModel>().First();
                Assert.Equal(1, shown().DocumentData.InstanceNumber);

                series.FirstVisibleImageIdx = 1;
                ViewerBehindTheCheck.PumpUntil(() => shown().DocumentData.InstanceNumber == 2);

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
            });
        }

        /// <summary>
        /// Issue 33: the study tab names the study, the screen (as the X server holds it) shows the
        /// image box's ramp, darker rows above brighter ones, and a right-button drag that the
        /// window system delivers to the box sets that image's window/level.
        /// </summary>
        [Fact]
        public void AnImageBoxShowsItsImageOnTheScreenAndARightDragOnItSetsItsWindowLevel()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenStudy();
                Assert.Contains(PatientId, ViewerBehindTheCheck.Descendants(lightBox).OfType<Meltavex.Applications.PacsViewer.DicomViewer.Lightbox.StudyTab>().Single().TabText);
                ImageControl control = ViewerBehindTheCheck.Descendants(lightBox).OfType<TiledImageBox>().Where(box => box.DisplaySetDocument != null)
                    .OrderBy(box => box.Left).SelectMany(box => ViewerBehindTheCheck.Descendants(box).OfType<ImageControl>()).First();
                Rectangle image = control.RectangleToScreen(control.ImageRectangle);
                Func<int, float> screen = row =>
                {
                    using (var shot = new Bitmap(1, 1))
                    {
                        using (var g = System.Drawing.Graphics.FromImage(shot))
                            g.CopyFromScreen(image.X + image.Width / 2, image.Y + image.Height * row / 8 + image.Height / 16, 0, 0, shot.Size);
                        return shot.GetPixel(0, 0).GetBrightness();
                    }
                };
                ViewerBehindTheCheck.PumpUntil(() => Enumerable.Range(1, 7).All(row => screen(row) > screen(row - 1)));

                var shown = (ImageDocumentViewModel)control.Document;
                double width = shown.ImageView.WindowWidth, center = shown.ImageView.WindowCenter;
                int x = image.X + image.Width / 2, y = image.Y + image.Height / 2;
                ViewerBehindTheCheck.Xdo("mousemove " + x + " " + y, "mousedown 3", "mousemove " + (x + 20) + " " + (y - 10), "mousemove " + (x + 60) + " " + (y - 40), "mouseup 3");
                Assert.True(shown.ImageView.WindowWidth != width || shown.ImageView.WindowCenter != center);
            });
        }

        /// <summary>
        /// Issue 33: with no tool chosen, a plain left click that the window system delivers to an
        /// image selects that image, and "flip horizontal" (the study form's command) then flips it.
        /// </summary>
        [Fact]
        public void ALeftClickOnAnImageSelectsItAndFlipThenFlipsIt()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenStudy();
                ImageControl control = ViewerBehindTheCheck.Descendants(lightBox).OfType<TiledImageBox>().Where(box => box.DisplaySetDocument != null)
                    .OrderBy(box => box.Left).SelectMany(box => ViewerBehindTheCheck.Descendants(box).OfType<ImageControl>()).First();
                var shown = (ImageDocumentViewModel)control.Document;
                Rectangle image = control.RectangleToScreen(control.ImageRectangle);
                Assert.False(shown.IsSelected);

                ViewerBehindTheCheck.Xdo("mousemove " + (image.X + image.Width / 2) + " " + (image.Y + image.Height / 2), "click 1");
                Assert.True(shown.IsSelected);
                bool flipped = shown.ImageView.DicomImage.FlipAlongVerticalAxis;
                CommandProcessor.StudyForm_FlipHorizontal(lightBox);
                Assert.NotEqual(flipped, shown.ImageView.DicomImage.FlipAlongVerticalAxis);
            });
        }

        /// <summary>
        /// Issue 33: with the plain wheel given "show next image" (Options, mouse page: the default
        /// table gives it no mode), a wheel turn the X server delivers over a clicked image steps
        /// that image box's series.
        /// </summary>
        [Fact]
        public void AWheelTurnOverAnImageStepsItsSeries()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = OpenStudy();
                TiledImageBox box = ViewerBehindTheCheck.Descendants(lightBox).OfType<TiledImageBox>().Where(b => b.DisplaySetDocument != null).OrderBy(b => b.Left).First();
                ImageControl control = ViewerBehindTheCheck.Descendants(box).OfType<ImageControl>().First();
                Rectangle image = control.RectangleToScreen(control.ImageRectangle);
                var mouse = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Mouse;
                mouse.SetWheelMode(MouseWheelProperties.MouseWheelSlot.DOWN, MouseWheelProperties.MouseWheelMode.SHOW_NEXT_IMAGE);
                try
                {
                    ViewerBehindTheCheck.Xdo("mousemove " + (image.X + image.Width / 2) + " " + (image.Y + image.Height / 2), "click 1", "click 5");
                    Assert.Equal(1, box.DisplaySetDocument.FirstVisibleImageIdx);
                }
                finally
                {
                    // The other tests open the same study in the same viewer: as it was opened.
                    mouse.SetWheelMode(MouseWheelProperties.MouseWheelSlot.DOWN, MouseWheelProperties.MouseWheelMode.NONE);
                    box.DisplaySetDocument.FirstVisibleImageIdx = 0;
                    foreach (ImageDocumentViewModel shown in box.DisplaySetDocument.GetImageList())
                        shown.IsSelected = false;
                }
            });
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

        /// <summary>
        /// The study opened from the patient-CD folder, behind the licence check, as
        /// OpenInitialStudies opens the study named at the start.
        /// </summary>
        private static LightBox OpenStudy()
        {
            ViewerBehindTheCheck.WriteOfflineStudy(PatientId, StudyUid, SeriesUids, 3);
            ViewerBehindTheCheck.OpenInitialStudy(StudyUid, new List<Form>());
            Func<LightBox> active = () => ViewerBehindTheCheck.Start().DicomViewer.ActiveWorkspace.ActiveLightbox;
            ViewerBehindTheCheck.PumpUntil(() => active() != null && active().DisplaySetDocumentViewModels != null
                && active().DisplaySetDocumentViewModels.Count() == 2
                && active().DisplaySetDocumentViewModels.All(series => series.ImageCount == 3)
                && active().DisplaySetDocumentViewModels.First().HasVisibleImage);
            // The generated protocol shows one series at a time; "show all series" (the study
            // form's command) tiles both side by side.
            CommandProcessor.StudyForm_ShowAllSeries();
            // Both series shown and all their images loaded.
            ViewerBehindTheCheck.PumpUntil(() => active().DisplaySetDocumentViewModels.All(series => series.HasVisibleImage && series.State == DocumentState.Loaded));
            return active();
        }
    }
}
