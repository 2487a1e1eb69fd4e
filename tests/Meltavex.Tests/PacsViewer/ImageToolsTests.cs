/*
 * Runs the light box's image tools the way its menus do, through ToolManager.ActivateTool or
 * CommandProcessor, on small generated studies, and checks each outcome by looking at pixels,
 * annotations or the windows that open. The helpers at the end work as a chain: ShownImage polls
 * until a visible ImageControl exists, Drawn renders that control into a new bitmap which each
 * caller disposes, and CenterPixel, LeftAndRight and LitPixels read colours from it. Mouse input
 * reaches the images through Xdo command strings, with screen points placed at eighths of the
 * image's screen rectangle. Tests that switch shared state (CD mode, the magnify mode, the spine
 * label form) put it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.PacsViewer;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The light box's image menu tools (issue 35), run through the ToolManager as the menus run
    /// them, on a study of the patient-CD start; each result is read off the drawn image or the
    /// window the tool opens.
    /// </summary>
    [Collection("WinForms")]
    public class ImageToolsTests
    {
        /// <summary>
        /// The check before the tool runs matters: without it, a centre pixel that was never grey
        /// would make the last assertion meaningless.
        /// </summary>
        [Fact]
        public void ColorMapColorsTheShownImageAndResetColorsTakesItOff()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // The study helper is shared with ViewerJobsTests, and each test gives it a
                // patient ID of its own.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35A");
                Assert.True(IsGray(CenterPixel(lightBox)));

                // The colour table is applied to the active light box, and the effect shows up in
                // the pixel the control draws.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_ColorLUT3", null);
                Assert.False(IsGray(CenterPixel(lightBox)));

                // After the reset the same pixel must be grey again, so its red, green and blue
                // values are equal.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_ResetColors", null);
                Assert.True(IsGray(CenterPixel(lightBox)));
            });
        }

        /// <summary>
        /// Runs the command the way the study browser's menu does, with no study open, so only
        /// Start is needed to bring the viewer up.
        /// </summary>
        [Fact]
        public void WindowLevelPresetsFormListsModalitiesAndPresetsAndCloses()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.Start();
                // As the study browser's menu runs it.
                CommandProcessor.StudyBrowser_WLPresets();
                // The form is reached through its static Instance and not through a return value,
                // and the same property must be null again once the form closes.
                WinLevelPresetsForm form = WinLevelPresetsForm.Instance;
                // Pumps the queued messages once before the combo boxes are read.
                Application.DoEvents();
                // The expected counts are the entries the form lists; both boxes are read through
                // private fields.
                Assert.Equal(23, ViewerBehindTheCheck.Field<ComboBox>(form, "comboBoxModality").Items.Count);
                Assert.Equal(12, ViewerBehindTheCheck.Field<ComboBox>(form, "comboBoxPreset").Items.Count);

                // Closing must dispose the form and clear Instance, or the next caller of the
                // command would get a disposed form.
                form.Close();
                Assert.True(form.IsDisposed);
                Assert.Null(WinLevelPresetsForm.Instance);
            });
        }

        [Fact]
        public void RoiFlowVolumeAboutAndDetailsOpenTheirWindows()
        {
            // The flow volume form needs ImagePositionPatient on every file, so the callback adds
            // it to each one as the study is written.
            ViewerBehindTheCheck.Run(() =>
            {
                // The flow volume form takes a series' images by their position (ImagePositionPatient).
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35B", (series, file) =>
                    file.DataSet.Add(new Element(Tags.ImagePositionPatient, VR.DS, "0\\0\\0")));
                // DismissDialogs gathers each dialog that opens inside the using block, in the
                // order it opens, so dialogs[0] is the flow volume form and dialogs[1] is About.
                var dialogs = new List<Form>();
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_RoiFlowVolume", null);
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_About", null);
                }
                Assert.IsType<MRPhaseContrastForm>(dialogs[0]);
                // Checks that the About form really loaded its picture, not only that it opened.
                Assert.NotNull(ViewerBehindTheCheck.Field<PictureBox>(Assert.IsType<AboutForm>(dialogs[1]), "pictureBox").Image);

                // The details viewer, DicomViewer.exe beside the program, opens the shown image's file.
                string file = CommandProcessor.GetActiveImageDocument().ImageView.DicomImage.Model.CachedFilePath;
                // App.Instance is shared with later tests, so CD mode is saved, turned off for the
                // details tool only, and restored in finally even if the tool throws.
                bool cdMode = App.Instance.IsCdMode;
                App.Instance.IsCdMode = false;
                try
                {
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Details", null);
                }
                finally
                {
                    App.Instance.IsCdMode = cdMode;
                }
                // The external viewer is found by a command line that names both DicomViewer.exe
                // and the cached path of the shown image, so a viewer opened on some other file
                // does not count.
                Func<Process> viewer = () => Process.GetProcesses().FirstOrDefault(p => CommandLine(p).Contains("DicomViewer.exe") && CommandLine(p).Contains(file));
                ViewerBehindTheCheck.PumpUntil(() => viewer() != null);
                // Kills the external viewer once it is found so that it does not outlive the test.
                viewer().Kill();
            });
        }

        /// <summary>
        /// Sets up an image that is hidden first, so that the auto window has a real change to
        /// undo.
        /// </summary>
        [Fact]
        public void AutoWindowLevelBringsBackTheImageFromAWindowThatHidesIt()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35F");
                // A window far above the pixels draws the image all black.
                lightBox.ActiveImageBox.DisplaySetDocument.SetImageWindowLevel(1, 30000, true, true);
                float[] hidden = LeftAndRight(lightBox);
                Assert.Equal(hidden[0], hidden[1]);

                // The screen shows the new window only if the tool has the image control repainted.
                bool repainted = false;
                // Invalidated fires when something asks the control to repaint; the flag records
                // whether the tool made that request.
                ShownImage(lightBox).Invalidated += (sender, e) => repainted = true;
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_AutoWinLevel", null);
                Assert.True(repainted);
                // After auto windowing the ramp shows again, so the left sample must be darker
                // than the right one.
                float[] shown = LeftAndRight(lightBox);
                Assert.True(shown[0] < shown[1]);
            });
        }

        [Fact]
        public void MeasureLengthDragGivesMillimetresFromThePixelSpacing()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // Pixels 0.5 mm apart; the drag crosses 6 of the 8 columns: 3 mm.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35H", (series, file) =>
                    file.DataSet.Add(new Element(Tags.PixelSpacing, VR.DS, "0.5\\0.5")));
                // The tool has to be active before the drag, because the drag is what creates the
                // length annotation.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MeasureLength", null);
                ImageControl control = ShownImage(lightBox);
                Rectangle image = control.RectangleToScreen(control.ImageRectangle);
                int y = image.Y + image.Height / 2;
                // On 8 columns, a drag from 1/8 to 7/8 of the width covers about columns 1 to 7: 6
                // pixels times 0.5 mm gives 3 mm, and the range allows for rounding at the ends.
                ViewerBehindTheCheck.Xdo("mousemove " + (image.X + image.Width / 8) + " " + y, "mousedown 1",
                    "mousemove " + (image.X + image.Width / 2) + " " + y, "mousemove " + (image.X + 7 * image.Width / 8) + " " + y, "mouseup 1");
                // LastAnnotation has to be a length annotation; the cast fails if the drag
                // produced anything else.
                var line = Assert.IsType<Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureLength>(((ImageDocumentViewModel)control.Document).ImageView.LastAnnotation);
                Assert.InRange(line.Length, 2.5, 3.5);
            });
        }

        [Fact]
        public void CalibrateMeasurementOnAnImageWithoutPixelSpacingGivesItsPixelsTheMillimetresGiven()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // The images carry no pixel spacing; the calibration line crosses 6 of the 8 columns, said to be 30 mm.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35L");
                ImageControl control = ShownImage(lightBox);
                Rectangle image = control.RectangleToScreen(control.ImageRectangle);
                int y = image.Y + image.Height / 2;
                string[] drag = { "mousemove " + (image.X + image.Width / 8) + " " + y, "mousedown 1", "mousemove " + (image.X + image.Width / 2) + " " + y, "mousemove " + (image.X + 7 * image.Width / 8) + " " + y, "mouseup 1" };
                // Answer handles the warning shown when the calibration tool starts, clicking its
                // OK button through the private field, so the tool does not stop on it.
                using (ViewerBehindTheCheck.Answer<CalibrationWarningDialog>(warning => ViewerBehindTheCheck.Field<Button>(warning, "okButton").PerformClick()))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_CalibrateMeasurement", null);
                // The calibration dialog opens only after the line is dragged, so its answer wraps
                // the Xdo call and not ActivateTool.
                using (ViewerBehindTheCheck.Answer<CalibrationDialog>(dialog =>
                {
                    ViewerBehindTheCheck.Field<TextBox>(dialog, "lengthBox").Text = "30";
                    ViewerBehindTheCheck.Field<Button>(dialog, "okButton").PerformClick();
                }))
                    ViewerBehindTheCheck.Xdo(drag);

                // The image's pixels are now 30 mm over the line's 6 or 7 pixels apart; the spent line is taken off the image.
                var view = ((ImageDocumentViewModel)control.Document).ImageView;
                // 30 mm over 6 or 7 pixels gives about 4.3 to 5 mm; the range from 30/8 = 3.75 to
                // 30/5 = 6 also takes in 5 to 8 pixels, for rounding at the ends of the drag.
                Assert.InRange(view.DicomImage.PixelSpacingX, 30.0 / 8, 30.0 / 5);
                Assert.Null(view.LastAnnotation);

                // The same drag again is a new length line, in the calibrated millimetres.
                ViewerBehindTheCheck.Xdo(drag);
                // 6 pixels at about 5 mm each gives 30 mm, so the range of 28 to 32 shows the new
                // spacing is in use.
                Assert.InRange(Assert.IsType<Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureLength>(view.LastAnnotation).Length, 28, 32);
            });
        }

        [Fact]
        public void MeasureAngleAndAreaGiveDegreesAndSquareMillimetresFromThePixelSpacing()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // 64x64 pixels 0.5 mm apart; the points lie 1/8 and 7/8 across the image, 48 pixels apart.
                LightBox lightBox = CardiacAnalysisTests.OpenStudy("PV-35I", "CT", 1, 64, (image, file) =>
                {
                    CardiacAnalysisTests.Set(file, new Element(Tags.PixelSpacing, VR.DS, "0.5\\0.5"));
                    return 200;
                });
                ImageControl control = ShownImage(lightBox);
                Rectangle shown = control.RectangleToScreen(control.ImageRectangle);
                // at(x, y) turns eighths of the image into a screen mousemove, so on 64 pixels
                // each step is 8 pixels; the points at 1/8 and 7/8 are 48 pixels apart.
                Func<int, int, string> at = (x, y) => "mousemove " + (shown.X + shown.Width * x / 8) + " " + (shown.Y + shown.Height * y / 8);
                var view = ((ImageDocumentViewModel)control.Document).ImageView;

                // Each short drag places a point where it ends: two arms meeting at a right angle.
                CommandProcessor.StudyForm_MeasureAngle(lightBox);
                // The drags end at (1,1), (1,7) and (7,7) in eighths: one arm runs straight up
                // from (1,7) and the other straight right, a right angle.
                ViewerBehindTheCheck.Xdo(at(2, 2), "mousedown 1", at(1, 1), "mouseup 1", at(2, 6), "mousedown 1", at(1, 7), "mouseup 1", at(6, 6), "mousedown 1", at(7, 7), "mouseup 1");
                var angle = Assert.IsType<Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureAngle>(view.LastAnnotation);
                // The annotation's text ends in a symbol that is cut off before the number is
                // parsed, and the parsed value must lie within 2 degrees of 90.
                Assert.InRange(double.Parse(angle.GetText().TrimEnd('º')), 88, 92);

                // One drag round a square of 48 by 48 pixels: 576 mm².
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MeasureArea", null);
                // One drag traces the square's outline through its corners and the midpoints of
                // its sides, 48 by 48 pixels at 0.5 mm, or 24 mm by 24 mm.
                ViewerBehindTheCheck.Xdo(at(1, 1), "mousedown 1", at(4, 1), at(7, 1), at(7, 4), at(7, 7), at(4, 7), at(1, 7), at(1, 4), "mouseup 1");
                var area = Assert.IsType<Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureArea>(view.LastAnnotation);
                // The area is read from the finding's measurement named "Area"; the range of 540
                // to 620 allows for how the outline is sampled.
                Assert.InRange(((Meltavex.Pacs.ViewerDicomImaging.IFinding)area).Measurements.First(m => m.Name == "Area").Value, 540, 620);
            });
        }

        [Fact]
        public void SpineLabelsArePlacedWhereClickedOneLevelAfterAnother()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35M");
                ImageControl control = ShownImage(lightBox);
                Rectangle shown = control.RectangleToScreen(control.ImageRectangle);
                var view = ((ImageDocumentViewModel)control.Document).ImageView;
                // Starting the spine tool creates the label form the light box keeps in its
                // private _spineLabelForm field.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Spine", null);
                var form = ViewerBehindTheCheck.Field<SpineLabelForm>(lightBox, "_spineLabelForm");

                // Clicks into rows 4 and 6 on the right of the image (the label form stands at the top left), going down the spine from C2.
                Func<int, string> at = row => "mousemove " + (shown.X + shown.Width * 7 / 8) + " " + (shown.Y + shown.Height * (2 * row + 1) / 16);
                try
                {
                    // Each click should place the next level's label: C2 first, then C3, with the
                    // expected text read off the form's buttons.
                    foreach (var level in new[] { new { Row = 4, Button = "_vertebralBodyC2Button" }, new { Row = 6, Button = "_vertebralBodyC3Button" } })
                    {
                        ViewerBehindTheCheck.Xdo(at(level.Row), "click 1");
                        var label = Assert.IsType<Meltavex.Pacs.ViewerDicomImaging.AnnotationSpineLabel>(view.LastAnnotation);
                        Assert.Equal(ViewerBehindTheCheck.Field<Button>(form, level.Button).Text, label.Text);
                        // The label's anchor row, truncated, must be the row that was clicked.
                        Assert.Equal(level.Row, (int)label.TextAnchor.Y);
                    }
                }
                finally
                {
                    // Labelling ends as the user ends it, closing the form while the light box is up.
                    form.Close();
                }
            });
        }

        [Fact]
        public void MagnifyModeEnlargesTheImageUnderTheCursor()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // The images grow brighter downwards: enlarged, the span about the cursor holds less of the ramp.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35J");
                ImageControl control = ShownImage(lightBox);
                Rectangle shown = control.RectangleToScreen(control.ImageRectangle);
                ViewerBehindTheCheck.Xdo("mousemove " + (shown.X + shown.Width / 2) + " " + (shown.Y + shown.Height / 2));
                Func<float> spread = () =>
                {
                    using (Bitmap drawn = Drawn(lightBox))
                        return drawn.GetPixel(drawn.Width / 2, drawn.Height / 2 + shown.Height / 10).GetBrightness() - drawn.GetPixel(drawn.Width / 2, drawn.Height / 2 - shown.Height / 10).GetBrightness();
                };
                float plain = spread();

                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MagnifyMode", null);
                try
                {
                    // Under magnification the spread must stay above 0.01, so the image is still
                    // drawn, and fall to 95% or less of the plain spread.
                    Assert.InRange(spread(), 0.01f, plain * 0.95f);
                }
                finally
                {
                    // The same tool is activated a second time so that the magnify mode is not
                    // left on for the next test.
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MagnifyMode", null);
                }
            });
        }

        /// <summary>
        /// Checks both halves of the flip: that it needs a selection, and that once images are
        /// selected it mirrors the shown image.
        /// </summary>
        [Fact]
        public void FlipOfTheSelectedImagesTurnsTheShownImageOver()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // The images grow brighter to the right.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35C");
                float[] before = LeftAndRight(lightBox);
                Assert.True(before[0] < before[1]);

                // With no image selected the flip only warns (the light box's selection warning).
                var warnings = new List<Form>();
                // With nothing selected the tool must open exactly one dialog and leave the pixels
                // as they were.
                using (ViewerBehindTheCheck.DismissDialogs(warnings))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_FlipHorizontal", null);
                Assert.Single(warnings);
                Assert.Equal(before, LeftAndRight(lightBox));

                // Selects every image, so that the second flip has something to act on.
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_SelectAllImages", null);
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_FlipHorizontal", null);
                float[] after = LeftAndRight(lightBox);
                Assert.True(after[0] > after[1]);
            });
        }

        /// <summary>
        /// A single bright pixel makes any smoothing visible as a rise in the count of lit pixels.
        /// </summary>
        [Fact]
        public void SmoothSpreadsABrightPointOverItsNeighbours()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                // One bright pixel in the middle of black 8x8 images.
                var point = new byte[8 * 8 * 2];
                // 8x8 pixels of 2 bytes each; pixel 4 * 8 + 4 = 36 (row 4, column 4) begins at
                // byte 72, and this sets the byte after it.
                point[2 * (4 * 8 + 4) + 1] = 0x0f;
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35D", (series, file) =>
                {
                    // The existing PixelData element is removed before the new one is added, so
                    // each file carries only the one-point image.
                    file.DataSet.Remove(Tags.PixelData);
                    file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(point)));
                });
                // The lit count before smoothing is the baseline, and smoothing must raise it.
                int before = LitPixels(lightBox);

                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_SelectAllImages", null);
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Smooth", null);
                Assert.True(LitPixels(lightBox) > before);
            });
        }

        [Fact]
        public void SubtractSignedInTakesTheActiveImageFromItsSeries()
        {
            // RunSignedIn runs the body signed in with the named permission, which the subtraction
            // tool is run under here.
            ViewerBehindTheCheck.RunSignedIn("UseDynamicImageProcessing", () =>
            {
                // Image n holds the ramp times n: the second image less the first is the ramp.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35G");
                // The series is taken before the tool runs, and its images are later checked for
                // the Subtracted flag.
                DisplaySetDocumentViewModel series = lightBox.ActiveImageBox.DisplaySetDocument;
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_Subtract", null);

                // The differences (a few tens) fall inside the subtraction's window of 143 at level 1.
                Assert.All(LeftAndRight(lightBox), brightness => Assert.InRange(brightness, 0.1f, 0.9f));
                // At least one image of the series has to be marked as subtracted.
                Assert.Contains(series.GetImageList(), image => image.ImageView.Subtracted);
            });
        }

        [Fact]
        public void AdvancedAnalysisSignedInSubtractsTheActiveImageIntoANewNamedSeries()
        {
            ViewerBehindTheCheck.RunSignedIn("UseDynamicImageProcessing", () =>
            {
                // A second series, named through the dialog, is expected to appear in the active
                // study.
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35N");
                // Answer fills the series name and confirms the computation dialog while the tool
                // is showing it.
                using (ViewerBehindTheCheck.Answer<ImageComputationDialog>(dialog =>
                {
                    ViewerBehindTheCheck.Field<TextBox>(dialog, "seriesNameBox").Text = "Difference";
                    ViewerBehindTheCheck.Field<Button>(dialog, "okButton").PerformClick();
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_AdvancedAnalysis", null);
                // Single fails unless exactly one series in the study has the name "Difference".
                DisplaySetDocumentViewModel difference = lightBox.ActiveStudy.Cast<DisplaySetDocumentViewModel>().Single(series => series.DocumentData.SeriesDescription == "Difference");
                // The new series must hold 2 images, and at least one of them must be marked as
                // subtracted.
                Assert.Equal(2, difference.ImageCount);
                Assert.Contains(difference.GetImageList(), image => image.ImageView.Subtracted);
            });
        }

        [Fact]
        public void DiagnosticDetailsListsThePropertiesOfTheShownImage()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35O");
                // The object the active image draws from, compared later by reference.
                object shown = CommandProcessor.GetActiveImageDocument().ImageView.DicomImage;
                object listed = null;
                // The property grid's selected object is captured from inside the dialog handler,
                // before the form is closed.
                using (ViewerBehindTheCheck.Answer<MissionForm>(form =>
                {
                    listed = ViewerBehindTheCheck.Field<PropertyGrid>(form, "propertyGrid").SelectedObject;
                    form.Close();
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_DiagnosticDetails", null);
                // Assert.Same requires the grid to list the very image object, not an equal copy.
                Assert.Same(shown, listed);
            });
        }

        [Fact]
        public void ExportToFileSignedInWithItsPermissionWritesTheShownImage()
        {
            // A fresh temporary path, so that an earlier run's file cannot satisfy the check made
            // once Run returns.
            string png = Path.Combine(Path.GetTempPath(), "pv35-" + Guid.NewGuid().ToString("N") + ".png");
            ViewerBehindTheCheck.RunSignedIn("ExportLocalFile", () =>
            {
                LightBox lightBox = ViewerJobsTests.OpenStudy("PV-35E");
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_SelectAllImages", null);
                // The save dialog (Mono's own) takes the file name as a user types it and is saved.
                var save = new Timer { Interval = 200 };
                save.Tick += (sender, e) =>
                {
                    // Each tick looks for an open form whose type is named DialogForm; the timer
                    // stops on the first one found, so the file name is entered once.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToArray())
                    {
                        save.Stop();
                        // The file name goes into the dialog's editable combo box, and its Save
                        // button is then clicked.
                        ViewerBehindTheCheck.Descendants(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = png;
                        ViewerBehindTheCheck.Descendants(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                    }
                };
                save.Start();
                using (save)
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_ExportToFile", null);
            });
            // The exported file is read only after Run has returned; its upper quarter must come
            // out darker than its lower quarter.
            using (var exported = new Bitmap(png))
                Assert.True(exported.GetPixel(exported.Width / 2, exported.Height / 4).GetBrightness() < exported.GetPixel(exported.Width / 2, 3 * exported.Height / 4).GetBrightness());
        }

        [Fact]
        public void CrossLocalizeSignedInDrawsTheActiveSliceAcrossTheSeriesAtAnAngle()
        {
            ViewerBehindTheCheck.RunSignedIn("CreateCrossImages", () =>
            {
                // 8x8 ramps (white only in their last row) of 1 mm pixels in one frame of reference: an axial slice at z = 3 mm, and a
                // sagittal one whose rows run down from z = 7 mm: the axial slice crosses it at row 4. One image a series: with two, the box's
                // active image, whose line is drawn, was at times the second slice.
                Func<string> uid = () => Meltavex.Common.DicomData.DicomData.GenerateUid();
                string studyUid = uid(), frame = uid(), sagittal = uid();
                ViewerBehindTheCheck.WriteOfflineStudy("PV-35K", studyUid, new[] { uid(), sagittal }, 1, "CT", (series, file) =>
                {
                    // Each series has a single image, so InstanceNumber is 1; that gives z = 3 for
                    // the axial slice and x = 2 for the sagittal one.
                    int image = int.Parse(file.DataSet.Get(Tags.InstanceNumber).GetValue(0).ToString());
                    CardiacAnalysisTests.Set(file, new Element(Tags.FrameOfReferenceUid, VR.UI, frame));
                    CardiacAnalysisTests.Set(file, new Element(Tags.PixelSpacing, VR.DS, "1\\1"));
                    // The first series lies in the x-y plane; the second has rows along y and
                    // columns running down z.
                    CardiacAnalysisTests.Set(file, new Element(Tags.ImageOrientationPatient, VR.DS, series == 0 ? "1\\0\\0\\0\\1\\0" : "0\\1\\0\\0\\0\\-1"));
                    CardiacAnalysisTests.Set(file, new Element(Tags.ImagePositionPatient, VR.DS, series == 0 ? "0\\0\\" + 3 * image : 2 * image + "\\0\\7"));
                });
                ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
                Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
                // Waits until both series are loaded, as OpenStudy in ImageDisplayTests does,
                // before all series are shown side by side.
                ViewerBehindTheCheck.PumpUntil(() => active() != null && active().DisplaySetDocumentViewModels != null && active().DisplaySetDocumentViewModels.Count() == 2
                    && active().DisplaySetDocumentViewModels.First().HasVisibleImage);
                CommandProcessor.StudyForm_ShowAllSeries();
                ViewerBehindTheCheck.PumpUntil(() => active().DisplaySetDocumentViewModels.All(series => series.HasVisibleImage && series.State == Meltavex.Pacs.Documents.DocumentState.Loaded));
                // Picks the visible control that shows the sagittal series, which is where the
                // line from the active axial slice should be drawn.
                ImageControl control = ViewerBehindTheCheck.Descendants(active()).OfType<ImageControl>().First(c => c.Visible && c.Document is ImageDocumentViewModel && ((ImageDocumentViewModel)c.Document).Parent.DocumentData.SeriesInstanceUID == sagittal);
                Func<int[]> lit = () =>
                {
                    using (var drawn = new Bitmap(control.Width, control.Height))
                    {
                        control.DrawToBitmap(drawn, new Rectangle(0, 0, control.Width, control.Height));
                        // Image column 2.5 from row 1 to row 7 is mapped into control pixels; the
                        // range stops before the client row of image row 7, so the image's own
                        // white last row is never counted.
                        Point top = Point.Round(control.ImageView.ConvertPointToClientSpace(new PointF(2.5f, 1))), bottom = Point.Round(control.ImageView.ConvertPointToClientSpace(new PointF(2.5f, 7)));
                        // Each pixel brighter than 0.9 is mapped back into image space, and its
                        // row is truncated to an integer.
                        return Enumerable.Range(top.Y, bottom.Y - top.Y).Where(y => drawn.GetPixel(top.X, y).GetBrightness() > 0.9f)
                            .Select(y => (int)control.ImageView.ConvertPointToImageSpace(new PointF(top.X, y)).Y).ToArray();
                    }
                };
                // Before the tool runs, nothing in the scanned span is white.
                Assert.Empty(lit());

                App.Instance.MainForm.ToolManager.ActivateTool(active(), "StudyForm_CrossLocalize", null);
                int[] seen = null;
                // PumpUntil polls until the line has been drawn; seen keeps the last scan so that
                // its rows can be checked.
                ViewerBehindTheCheck.PumpUntil(() => (seen = lit()).Length > 0);
                // Every lit pixel must lie on image row 4, where z = 7 - 4 = 3 matches the axial
                // slice.
                Assert.Equal(new[] { 4 }, seen.Distinct());
            });
        }

        /// <summary>
        /// Reads a process's arguments from /proc, where they are separated by NUL characters, here
        /// turned into spaces.
        /// </summary>
        private static string CommandLine(Process process)
        {
            // A process that exits or cannot be read gives an empty string, so it never matches
            // the search for the viewer.
            try { return File.ReadAllText("/proc/" + process.Id + "/cmdline").Replace('\0', ' '); }
            catch (IOException) { return ""; }
            catch (UnauthorizedAccessException) { return ""; }
        }

        /// <summary>
        /// A pixel is grey when its red, green and blue values are all equal.
        /// </summary>
        private static bool IsGray(Color color)
        {
            return color.R == color.G && color.G == color.B;
        }

        /// <summary>
        /// The pixel in the middle of the active image box, as the image control draws it.
        /// </summary>
        private static Color CenterPixel(LightBox lightBox)
        {
            // Samples the middle of the whole control, not the middle of its image rectangle.
            using (Bitmap drawn = Drawn(lightBox))
                return drawn.GetPixel(drawn.Width / 2, drawn.Height / 2);
        }

        /// <summary>
        /// The brightness left and right of the middle of the image fitted into the box.
        /// </summary>
        private static float[] LeftAndRight(LightBox lightBox)
        {
            // The bitmap is disposed here, once both brightness values have been read.
            using (Bitmap drawn = Drawn(lightBox))
            {
                // For a control 200 by 160, quarter = 40, and the samples are taken at x = 60 and
                // x = 140 on row 80.
                int quarter = Math.Min(drawn.Width, drawn.Height) / 4;
                return new[] { drawn.GetPixel(drawn.Width / 2 - quarter, drawn.Height / 2).GetBrightness(), drawn.GetPixel(drawn.Width / 2 + quarter, drawn.Height / 2).GetBrightness() };
            }
        }

        private static int LitPixels(LightBox lightBox)
        {
            // Counts the pixels brighter than 0.05, walking one flat index; pixel i is at column i
            // % width and row i / width.
            using (Bitmap drawn = Drawn(lightBox))
                return Enumerable.Range(0, drawn.Width * drawn.Height).Count(i => drawn.GetPixel(i % drawn.Width, i / drawn.Width).GetBrightness() > 0.05);
        }

        /// <summary>
        /// The image control the light box shows, once it shows one (a moment after the series has its image).
        /// </summary>
        private static ImageControl ShownImage(LightBox lightBox)
        {
            // The first visible ImageControl, or null until the light box has made one.
            Func<ImageControl> shown = () => ViewerBehindTheCheck.Descendants(lightBox).OfType<ImageControl>().FirstOrDefault(c => c.Visible);
            // The study helpers return once a series has an image, but the control shows up a
            // little later, so this polls for it.
            ViewerBehindTheCheck.PumpUntil(() => shown() != null);
            return shown();
        }

        /// <summary>
        /// Renders the shown image control, at its full size, into a new bitmap that the caller
        /// owns and must dispose.
        /// </summary>
        private static Bitmap Drawn(LightBox lightBox)
        {
            Control image = ShownImage(lightBox);
            var bitmap = new Bitmap(image.Width, image.Height);
            image.DrawToBitmap(bitmap, new Rectangle(0, 0, image.Width, image.Height));
            return bitmap;
        }
    }
}
