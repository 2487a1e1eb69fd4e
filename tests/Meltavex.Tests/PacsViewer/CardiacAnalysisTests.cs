using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;
using System.Reflection;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The viewer's cardiac and measurement analysis (issue 36), each opened by its command on a study
    /// written here with the geometry it reads, its input drawn as the mouse draws it (the drag handlers
    /// the tools call, in the image box's own coordinates), its figure checked against the shapes.
    /// </summary>
    [Collection("WinForms")]
    public class CardiacAnalysisTests
    {
        [Fact]
        public void EchoMeasurementsTakeTheLengthsCapturedOnTheMModeRegionAndComputeTheirCalculations()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.Run(() =>
            {
              using (ViewerBehindTheCheck.DismissDialogs(dialogs))
              {
                // An M-mode strip: 0.01 s a column across, 0.1 cm a row down.
                LightBox lightBox = OpenStudy("PV-36E", "US", 1, 64, (image, file) =>
                {
                    var regions = new Element(Tags.SequenceOfUltrasoundRegions, VR.SQ);
                    regions.Add(new Element(Tags.RegionSpatialFormat, 0, VR.US, (ushort)3));
                    regions.Add(new Element(Tags.RegionLocationMinX0, 0, VR.UL, 0u));
                    regions.Add(new Element(Tags.RegionLocationMinY0, 0, VR.UL, 0u));
                    regions.Add(new Element(Tags.RegionLocationMaxX1, 0, VR.UL, 63u));
                    regions.Add(new Element(Tags.RegionLocationMaxY1, 0, VR.UL, 63u));
                    regions.Add(new Element(Tags.PhysicalUnitsXDirection, 0, VR.US, (ushort)4));
                    regions.Add(new Element(Tags.PhysicalUnitsYDirection, 0, VR.US, (ushort)3));
                    regions.Add(new Element(Tags.PhysicalDeltaX, 0, VR.FD, 0.01));
                    regions.Add(new Element(Tags.PhysicalDeltaY, 0, VR.FD, 0.1));
                    file.DataSet.Add(regions);
                    return 100;
                });
                App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_EchocardiogramMeasurements", null);
                var form = Application.OpenForms.OfType<MeasurementAnalysisForm>().Single();
                Func<string, Control> box = name => ViewerBehindTheCheck.Descendants(form).Single(c =>
                    (c as MeasurementBox)?.Definition.Name == name || (c as CalculationBox)?.Definition.Name == name);
                Func<string, string> shown = name => ViewerBehindTheCheck.Descendants(box(name)).OfType<ValueBox>().Single().Text;

                // A length drawn without the form asking for it names no measurement: nothing is taken.
                Drag(lightBox, "StudyForm_MeasureLength", new Point(10, 5), new Point(20, 55));
                Assert.Equal("", shown("LVIDd"));

                // Capture (the group's "C" button) arms the length tool for the measurement; the line drawn gives its DeltaY.
                foreach (var length in new[] { Tuple.Create("LVIDd", 50), Tuple.Create("LVIDs", 32) })
                {
                    ViewerBehindTheCheck.Descendants(box(length.Item1)).OfType<Button>().First().PerformClick();
                    Drag(lightBox, null, new Point(30, 5), new Point(40, 5 + length.Item2));
                }
                Assert.Equal("5.00", shown("LVIDd"));
                Assert.Equal("3.20", shown("LVIDs"));
                Assert.Equal("36.00", shown("FS"));
                double edv = 7.0 / (2.4 + 5) * Math.Pow(5, 3), esv = 7.0 / (2.4 + 3.2) * Math.Pow(3.2, 3);
                Assert.Equal(edv.ToString("F2"), shown("EDV"));
                Assert.Equal(esv.ToString("F2"), shown("ESV"));
                Assert.Equal(((edv - esv) / edv * 100).ToString("F2"), shown("EF"));
                form.Close();
              }
            });
        }

        [Fact]
        public void RoiOverTimePlotsTheRegionsMeanAtEachTriggerTime()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    // Four phases of one slice, 100 ms apart; the bright square holds 10, 20, 30, 40.
                    LightBox lightBox = OpenStudy("PV-36R", "MR", 4, 16, (image, file) =>
                    {
                        file.DataSet.Add(new Element(Tags.TriggerTime, VR.DS, (100 * image).ToString()));
                        file.DataSet.Add(new Element(Tags.SliceLocation, VR.DS, "12.5"));
                        return (ushort)(10 * image);
                    });
                    // No region drawn: the graph has no curve.
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_ROIOverTime", null);
                    RoiOverTime empty = Application.OpenForms.OfType<RoiOverTime>().Single();
                    Assert.Empty(ViewerBehindTheCheck.Field<GraphXY>(empty, "graph").Series);
                    empty.Close();

                    Drag(lightBox, "StudyForm_ROIRectangle", new Point(5, 5), new Point(10, 10));
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_ROIOverTime", null);
                    RoiOverTime form = Application.OpenForms.OfType<RoiOverTime>().Single();
                    var curve = (SeriesXYCurve)Assert.Single(ViewerBehindTheCheck.Field<GraphXY>(form, "graph").Series);
                    Assert.Equal(new[] { new PointF(0.1f, 10), new PointF(0.2f, 20), new PointF(0.3f, 30), new PointF(0.4f, 40) }, curve.Points.ToArray());
                    form.Close();
                }
            });
        }

        [Fact]
        public void CalciumScoringScoresTheCalciumInsideTheCircleDrawn()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    // One slice 3 mm thick of 0.5 mm pixels; the square of 16x16 pixels (64 mm²) holds 250 HU.
                    LightBox lightBox = OpenStudy("PV-36C", "CT", 1, 32, (image, file) =>
                    {
                        file.DataSet.Add(new Element(Tags.PixelSpacing, VR.DS, "0.5\\0.5"));
                        file.DataSet.Add(new Element(Tags.SliceThickness, VR.DS, "3"));
                        return 250;
                    });
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_CalciumScoring", null);
                    CalciumScoringForm form = Application.OpenForms.OfType<CalciumScoringForm>().Single();
                    Func<string[][]> rows = () => ViewerBehindTheCheck.Field<ListView>(form, "_scoresList").Items.Cast<ListViewItem>()
                        .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToArray();
                    // Nothing marked: only the total, with no lesion.
                    Assert.Equal(new[] { new[] { "All", "0", "0.0", "0.0" } }, rows());

                    // A circle around the square: its pixels above 130 HU are one lesion of the active
                    // artery (LM); volume 64 mm² x 3 mm, Agatston score 64 mm² x 2 (peak 200-299 HU) x 3 mm / 3 mm.
                    Drag(lightBox, null, new Point(1, 15), new Point(30, 15));
                    Assert.Equal(new[] { new[] { "LM", "1", "192.0", "128.0" }, new[] { "All", "1", "192.0", "128.0" } }, rows());
                    form.Close();
                }
            });
        }

        [Fact]
        public void MREjectionFractionSumsTheVentricleDrawnAtEachPhaseIntoVolumesAndItsEjectionFraction()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                // One short-axis slice 8 mm thick at two phases; the bright 16x16 square is the blood
                // pool: 1 mm pixels at end-diastole (256 mm²), 0.5 mm at end-systole (64 mm²).
                LightBox lightBox;
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                lightBox = OpenStudy("PV-36M", "MR", 2, 32, (image, file) =>
                {
                    file.DataSet.Add(new Element(Tags.TriggerTime, VR.DS, (400 * (image - 1)).ToString()));
                    Set(file, new Element(Tags.ImagePositionPatient, VR.DS, "0\\0\\40"));
                    Set(file, new Element(Tags.ImageOrientationPatient, VR.DS, "1\\0\\0\\0\\1\\0"));
                    Set(file, new Element(Tags.PixelSpacing, VR.DS, image == 1 ? "1\\1" : "0.5\\0.5"));
                    Set(file, new Element(Tags.SliceThickness, VR.DS, "8"));
                    return 200;
                });
                DisplaySetDocumentViewModel report = null;
                using (ViewerBehindTheCheck.Answer<MREjectionFractionForm>(form =>
                {
                    // It asks to be maximized, which takes a window manager (Xvfb has none): it keeps the size
                    // its preferences give a dialog they do not list (200x400), too small to draw in. The user enlarges it.
                    form.Size = new Size(1000, 700);
                    Application.DoEvents();
                    var selection = ViewerBehindTheCheck.Field<TiledImageBox>(form, "_selectionControl");
                    foreach (string phase in new[] { "_diastole", "_systole" })
                    {
                        // The phase's image dragged from the selection box onto its edit panel, then
                        // its ventricle marked: the muscle traced first, the circle around the pool after.
                        ImageDocumentViewModel image = selection.DisplaySetDocuments[0][phase == "_diastole" ? 0 : 1];
                        var drop = typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
                        drop.Invoke(ViewerBehindTheCheck.Field<Control>(form, phase + "EditPanel"), new object[] { new DragEventArgs(
                            new DataObject(typeof(DragDropData).FullName, new DragDropData(image)), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                        ViewerBehindTheCheck.Field<Button>(form, "_mark" + char.ToUpper(phase[1]) + phase.Substring(2) + "VentricleBtn").PerformClick();
                        var box = ViewerBehindTheCheck.Field<TiledImageBox>(form, phase + "Control");
                        ViewerBehindTheCheck.PumpUntil(() => ViewerBehindTheCheck.Descendants(box).OfType<ImageControl>().Any(c => c.ImageRectangle.Width > 64));
                        Drag(box, null, new Point(2, 2), new Point(29, 2), new Point(29, 29), new Point(2, 29));
                        Drag(box, null, new Point(1, 15), new Point(30, 15));
                    }
                    // OK: the report (a DICOM image here: the server has no report template) becomes a new series of the study.
                    ViewerBehindTheCheck.Field<Button>(form, "_okBtn").PerformClick();
                    report = form.EjectionFractionSeries;
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MREjectionFraction", null);
                Assert.Contains(report, lightBox.ActiveImageBox.DisplaySetDocument.Parent.Series);
                // End-diastolic 256 mm² x 8 mm, end-systolic 64 mm² x 8 mm (in ml): ejection fraction 75%.
                // The value column of the report's table: 60-pixel rows from y 225.
                string[] figures = { "2.048", "0.512", "1.536", "75.0%" };
                for (int i = 0; i < figures.Length; i++)
                    Assert.True(Shows(report[0], new Rectangle(512, 225 + 60 * i, 192, 60), figures[i]), figures[i]);
            });
        }

        [Fact]
        public void MREjectionFractionAsksBeforeMeasuringASeriesWithoutPixelSpacing()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                {
                    LightBox lightBox = OpenStudy("PV-36N", "MR", 1, 16, (image, file) => 100);
                    int before = dialogs.Count;
                    // The question whether to go on uncalibrated is not answered Yes: no form opens.
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_MREjectionFraction", null);
                    Form asked = Assert.Single(dialogs.Skip(before));
                    Assert.Equal(Strings.CommandProcessor0061, asked.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(asked));
                    Assert.Empty(Application.OpenForms.OfType<MREjectionFractionForm>());
                }
            });
        }

        [Fact]
        public void QLVAGoesOnOnlyFromOutlinesOfMoreThanTenPointsAndReportsTheirAreaLengthVolumes()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                LightBox lightBox;
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                lightBox = OpenStudy("PV-36Q", "XA", 2, 32, (image, file) =>
                {
                    Set(file, new Element(Tags.PixelSpacing, VR.DS, "0.5\\0.5"));
                    return 200;
                });
                // A square outline of sixteen pen points from the corner (a, a), side 3 x step, closed at its start.
                Func<int, int, Point[]> square = (a, step) => Enumerable.Range(0, 16).Select(i => new Point(i < 4 ? a + step * i : i < 8 ? a + 3 * step : i < 12 ? a + 3 * step - step * (i - 8) : a,
                    i < 4 ? a : i < 8 ? a + step * (i - 4) : i < 12 ? a + 3 * step : a + 3 * step - step * (i - 12))).ToArray();
                var enabled = new List<bool>();
                DisplaySetDocumentViewModel result = null;
                using (ViewerBehindTheCheck.Answer<QLVAForm>(form =>
                {
                    // It opens at the size its preferences took from the base window before it laid itself out.
                    form.Size = new Size(800, 600);
                    ViewerBehindTheCheck.PumpUntil(() => ViewerBehindTheCheck.Descendants(form).OfType<ImageControl>().Any(c => c.ImageRectangle.Width > 64));
                    Button next = ViewerBehindTheCheck.Field<Button>(form, "nextButton");
                    // The systolic outline traced with the pen on the first image: four points, then sixteen (side 15).
                    Drag(form, null, new Point(8, 8), new Point(23, 8), new Point(23, 23), new Point(8, 23));
                    enabled.Add(next.Enabled);
                    Drag(form, null, square(8, 5));
                    enabled.Add(next.Enabled);
                    // Next: the diastolic outline on the second image (side 24), then the results, then Finish.
                    next.PerformClick();
                    ViewerBehindTheCheck.Field<Button>(form, "_nextImageBtn").PerformClick();
                    Drag(form, null, square(4, 8));
                    next.PerformClick();
                    result = form.NewSeries;
                    next.PerformClick();
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_EjectionFraction", null);
                Assert.Equal(new[] { false, true }, enabled);
                Assert.Contains(result, lightBox.ActiveImageBox.DisplaySetDocument.Parent.Series);

                // Area-length: a square outline of side d (0.5 mm pixels) has area (d/2)² and its long
                // axis, from the start to the farthest point, is its diagonal; V = 8A²/(3πL), in ml.
                Func<int, double> volume = d => 8 * Math.Pow(d * d / 4.0, 2) / (3 * Math.PI * d / 2.0 * Math.Sqrt(2)) / 1000;
                double diastolic = volume(24), systolic = volume(15);
                // The value column of the result table: 60-pixel rows from y 125 (the first is the header).
                Func<int, string, bool> row = (i, text) => Shows(result[0], new Rectangle(588, 125 + 60 * i, 308, 60), text);
                Assert.True(row(1, diastolic.ToString("F3")), diastolic.ToString("F3"));
                Assert.True(row(2, systolic.ToString("F3")), systolic.ToString("F3"));
                Assert.True(row(3, (diastolic - systolic).ToString("F3")));
                Assert.True(row(4, ((diastolic - systolic) / diastolic * 100).ToString("F1") + "%"));
            });
        }

        [Fact]
        public void MRPhaseContrastGivesTheFlowThroughTheRegionFromItsVelocityAndArea()
        {
            // A GE phase contrast slice of four phases 100 ms apart, the phase images (200 in the
            // square) followed by their magnitude images (100); venc 150 cm/s (stored x10), venc scale
            // 1, magnitude mask on: velocity = phase / magnitude x venc / (pi x scale).
            string shown;
            var result = Assert.Single(PhaseContrastResults("PV-39Ba", true, out shown));
            // 1 mm pixels: the 16x16 square is 2.56 cm²; the region drawn around it takes its flow
            // (the pixels around it are still). Over one beat of 0.4 s the flow gives its volume.
            double flow = 200 / 100.0 * 150 / Math.PI * 2.56;
            Assert.Equal(flow, result.Item1, 2);
            Assert.Equal(flow * 0.4, result.Item2, 2);
            Assert.Equal("", shown);
        }

        [Fact]
        public void MRPhaseContrastRefusesASeriesWithoutVelocityEncoding()
        {
            // The same series without the GE (or Siemens) velocity encoding: the form says the images
            // lack the data and computes nothing.
            string shown;
            Assert.Empty(PhaseContrastResults("PV-39Bb", false, out shown));
            Assert.Equal("Unable to perform a Flow calculation.  The images do not contain required data.", shown);
        }

        /// <summary>
        /// Opens the MR phase contrast form (StudyForm_RoiFlowVolume) on the phase contrast series
        /// (with its velocity encoding or not), draws a region around the square with Specify region
        /// and computes: each result's average flow rate (ml/s) and net volume per beat (ml), and the
        /// error shown, if any.
        /// </summary>
        private static List<Tuple<double, double>> PhaseContrastResults(string patientId, bool venc, out string shown)
        {
            var dialogs = new List<Form>();
            string error = null;
            var results = new List<Tuple<double, double>>();
            ViewerBehindTheCheck.RunSignedIn(Permissions + ",AnnotatePixel", () =>
            {
                LightBox lightBox;
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                lightBox = OpenStudy(patientId, "MR", 8, 32, (image, file) =>
                {
                    file.DataSet.Add(new Element(Tags.TriggerTime, VR.DS, (100 * ((image - 1) % 4)).ToString()));
                    file.DataSet.Add(new Element(Tags.CardiacNumberOfImages, VR.IS, "4"));
                    file.DataSet.Add(new Element(Tags.SliceLocation, VR.DS, "0"));
                    Set(file, new Element(Tags.ImagePositionPatient, VR.DS, "0\\0\\0"));
                    Set(file, new Element(Tags.PixelSpacing, VR.DS, "1\\1"));
                    if (venc)
                    {
                        file.DataSet.Add(new Element(0x001910CCu, VR.IS, "1500"));
                        file.DataSet.Add(new Element(0x001910E2u, VR.DS, "1"));
                        file.DataSet.Add(new Element(0x00431032u, VR.IS, "2"));
                    }
                    return image <= 4 ? 200 : 100;
                });
                using (ViewerBehindTheCheck.Answer<MRPhaseContrastForm>(form =>
                {
                    // Its selection view opens at the splitter's least width (Mono keeps the options side the
                    // resources give it): the user drags the splitter.
                    ViewerBehindTheCheck.Field<SplitContainer>(form, "_leftRightSplitter").SplitterDistance = 500;
                    ViewerBehindTheCheck.PumpUntil(() => ViewerBehindTheCheck.Descendants(form).OfType<ImageControl>().Any(c => c.ImageRectangle.Width > 64));
                    dialogs.Add(form);
                    using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                    {
                        int before = dialogs.Count;
                        ViewerBehindTheCheck.Field<Button>(form, "_btnSpecifyRegion").PerformClick();
                        Drag(form, null, new Point(4, 4), new Point(27, 4), new Point(27, 27), new Point(4, 27));
                        ViewerBehindTheCheck.Field<Button>(form, "_btnCompute").PerformClick();
                        ViewerBehindTheCheck.PumpUntil(() => venc || dialogs.Count > before);
                        error = string.Concat(dialogs.Skip(before).Select(d => ViewerBehindTheCheck.Field<Label>(d, "messageLabel").Text));
                    }
                    foreach (object result in ViewerBehindTheCheck.Field<System.Collections.IList>(form, "_results"))
                        results.Add(Tuple.Create((double)result.GetType().GetProperty("AvgFlowRatePerBeat").GetValue(result),
                            (double)result.GetType().GetProperty("NetVolumePerBeat").GetValue(result)));
                    form.DialogResult = DialogResult.Cancel;
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_RoiFlowVolume", null);
            });
            shown = error;
            return results;
        }

        /// <summary> What the signed-in user may do here: draw regions, score calcium, QCA and QLVA. </summary>
        private const string Permissions = "AnnotateROI,CalciumScoring,QCA,QLVA";

        /// <summary>
        /// A study of one series of square images, each black but for a centred square of half the
        /// side (or the shape given: its pixels) whose value the callback returns (after adding the elements it writes).
        /// </summary>
        internal static LightBox OpenStudy(string patientId, string modality, int images, int size, Func<int, DicomFile, int> write, Func<int, int, bool> shape = null)
        {
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            ViewerBehindTheCheck.WriteOfflineStudy(patientId, studyUid, new string[] { Meltavex.Common.DicomData.DicomData.GenerateUid() }, images, modality, (series, file) =>
            {
                int image = int.Parse(file.DataSet.Get(Tags.InstanceNumber).GetValue(0).ToString());
                int value = write(image, file);
                Set(file, new Element(Tags.Rows, VR.US, (ushort)size));
                Set(file, new Element(Tags.Columns, VR.US, (ushort)size));
                var data = new byte[size * size * 2];
                for (int y = 0; y < size; y++)
                    for (int x = 0; x < size; x++)
                        if (shape != null ? shape(x, y) : x >= size / 4 && x < size * 3 / 4 && y >= size / 4 && y < size * 3 / 4)
                            data[2 * (y * size + x)] = (byte)value;
                Set(file, new Element(Tags.PixelData, VR.OW, new MemoryStream(data)));
            });
            ViewerBehindTheCheck.OpenInitialStudyFrom(App.Instance.DataSources.PatientCDDataSource, studyUid, new List<Form>());
            Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            ViewerBehindTheCheck.PumpUntil(() => active() != null && active().ActiveImageBox != null
                && active().ActiveImageBox.DisplaySetDocument != null && active().ActiveImageBox.DisplaySetDocument.HasVisibleImage
                && active().ActiveImageBox.DisplaySetDocument.ImageCount == images);
            return active();
        }

        /// <summary>
        /// Whether a result image (8-bit grey, as the forms write their result bitmaps) shows the
        /// text in the table cell: the text drawn white in Arial 20, centred in the cell as the forms
        /// draw their figures, gives the same pixels inside the cell's lines.
        /// </summary>
        internal static bool Shows(ImageDocumentViewModel result, Rectangle cell, string text)
        {
            var image = result.ImageView.DicomImage;
            byte[] grey = image.GetPixelData(0).GetPixelDataBuffer();
            using (var bitmap = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            using (var font = new Font("Arial", 20))
            {
                SizeF size = g.MeasureString(text, font);
                g.DrawString(text, font, Brushes.White, cell.X + cell.Width / 2 - size.Width / 2, cell.Y + cell.Height / 2 - size.Height / 2);
                for (int y = cell.Top + 2; y < cell.Bottom - 2; y++)
                    for (int x = cell.Left + 2; x < cell.Right - 2; x++)
                        if (grey[y * image.Width + x] != Math.Max(bitmap.GetPixel(x, y).R, Math.Max(bitmap.GetPixel(x, y).G, bitmap.GetPixel(x, y).B)))
                            return false;
            }
            return true;
        }

        internal static void Set(DicomFile file, Element element)
        {
            file.DataSet.Remove(element.Tag);
            file.DataSet.Add(element);
        }

        /// <summary>
        /// Draws with a tool (picked by its command unless null) through image points (pixel centres)
        /// on the first image shown: the drag its image control reports on a drag with the button the
        /// selected tool takes, in the control's client space.
        /// </summary>
        internal static void Drag(Control lightBox, string tool, params Point[] imagePoints)
        {
            if (tool != null)
                App.Instance.MainForm.ToolManager.ActivateTool((LightBox)lightBox, tool, null);
            ImageControl control = null;
            ViewerBehindTheCheck.PumpUntil(() => (control = ViewerBehindTheCheck.Descendants(lightBox).OfType<ImageControl>().FirstOrDefault(c => c.ImageView != null)) != null);
            Point[] points = imagePoints.Select(p => Point.Round(control.ImageView.ConvertPointToClientSpace(new PointF(p.X + 0.5f, p.Y + 0.5f)))).ToArray();
            var mode = DicomImageControl.DragModes[(int)App.Instance.Preferences.Mouse.SelectedToolDragSlot];
            Action<string, Point> report = (name, point) => ((Delegate)typeof(DicomImageControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control))
                .DynamicInvoke(control, new DicomImageControl.DragOpEventArgs(mode, point, Point.Empty));
            report("DragOpBeginning", points[0]);
            foreach (Point point in points.Skip(1))
                report("DragOpPerformed", point);
            report("DragOpEnded", points.Last());
        }

        [Fact]
        public void QCATakesTheStenosisFromTheVesselsNormalAndNarrowestDiameters()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                // A vessel across the image 10 pixels wide (5 mm of 0.5 mm pixels), narrowed to 4
                // pixels (2 mm) over 12 pixels (6 mm) of its length.
                LightBox lightBox;
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                lightBox = OpenStudy("PV-36A", "XA", 1, 32, (image, file) =>
                {
                    Set(file, new Element(Tags.PixelSpacing, VR.DS, "0.5\\0.5"));
                    return 200;
                }, (x, y) => x >= 10 && x < 22 ? y >= 14 && y < 18 : y >= 11 && y < 21);
                var figures = new List<object>();
                using (ViewerBehindTheCheck.Answer<QCAForm>(form =>
                {
                    form.Size = new Size(800, 600);
                    ViewerBehindTheCheck.PumpUntil(() => ViewerBehindTheCheck.Descendants(form).OfType<ImageControl>().Any(c => c.ImageRectangle.Width > 64));
                    var next = ViewerBehindTheCheck.Field<Button>(form, "nextButton");
                    figures.Add(next.Enabled);
                    // Each step's line drawn from edge to edge, then Next: the normal diameter, the
                    // narrowest one, the lesion's length along the vessel.
                    foreach (Point[] line in new[] { new[] { new Point(4, 11), new Point(4, 21) }, new[] { new Point(16, 14), new Point(16, 18) }, new[] { new Point(10, 16), new Point(22, 16) } })
                    {
                        Drag(form, null, line);
                        next.PerformClick();
                    }
                    foreach (string step in new[] { "_normalDiameterAnnotation", "_minimumDiameterAnnotation", "_lesionLengthAnnotation" })
                        figures.Add(Math.Round(ViewerBehindTheCheck.Field<Meltavex.Pacs.ViewerDicomImaging.AnnotationMeasureLength>(form, step).Length, 3));
                    // The percentage is kept only in the result page: its table cell shows (5 - 2) / 5.
                    figures.Add(Shows(ViewerBehindTheCheck.Field<ImageDocumentViewModel>(form, "_newImage"), new Rectangle(589, 366, 306, 58), "60.0%"));
                    form.DialogResult = DialogResult.Cancel;
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_PercentStenosis", null);
                Assert.Equal(new object[] { false, 5.0, 2.0, 6.0, true }, figures);
            });
        }

        [Fact]
        public void QCARefusesOnlyALineThatCrossesFromOneCalibrationRegionIntoAnother()
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.RunSignedIn(Permissions, () =>
            {
                // The vessel image calibrated in cm by two regions, its left and right halves.
                LightBox lightBox;
                using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                lightBox = OpenStudy("PV-36B", "XA", 1, 32, (image, file) =>
                {
                    var regions = new Element(Tags.SequenceOfUltrasoundRegions, VR.SQ);
                    for (int half = 0; half < 2; half++)
                    {
                        regions.Add(new Element(Tags.RegionSpatialFormat, half, VR.US, (ushort)1));
                        regions.Add(new Element(Tags.RegionLocationMinX0, half, VR.UL, 16u * (uint)half));
                        regions.Add(new Element(Tags.RegionLocationMinY0, half, VR.UL, 0u));
                        regions.Add(new Element(Tags.RegionLocationMaxX1, half, VR.UL, 16u * (uint)half + 15));
                        regions.Add(new Element(Tags.RegionLocationMaxY1, half, VR.UL, 31u));
                        regions.Add(new Element(Tags.PhysicalUnitsXDirection, half, VR.US, (ushort)3));
                        regions.Add(new Element(Tags.PhysicalUnitsYDirection, half, VR.US, (ushort)3));
                        regions.Add(new Element(Tags.PhysicalDeltaX, half, VR.FD, 0.05));
                        regions.Add(new Element(Tags.PhysicalDeltaY, half, VR.FD, 0.05));
                    }
                    file.DataSet.Add(regions);
                    return 200;
                }, (x, y) => x >= 10 && x < 22 ? y >= 14 && y < 18 : y >= 11 && y < 21);
                var messages = new List<string>();
                using (ViewerBehindTheCheck.Answer<QCAForm>(form =>
                {
                    form.Size = new Size(800, 600);
                    ViewerBehindTheCheck.PumpUntil(() => ViewerBehindTheCheck.Descendants(form).OfType<ImageControl>().Any(c => c.ImageRectangle.Width > 64));
                    dialogs.Add(form);
                    using (ViewerBehindTheCheck.DismissDialogs(dialogs))
                    {
                        // The three lines in the left region; then, back, the lesion's length drawn
                        // again across into the right region.
                        foreach (Point[] line in new[] { new[] { new Point(4, 11), new Point(4, 21) }, new[] { new Point(12, 14), new Point(12, 18) },
                            new[] { new Point(10, 16), new Point(14, 16) }, new[] { new Point(10, 16), new Point(22, 16) } })
                        {
                            if (line[1].X == 22)
                                ViewerBehindTheCheck.Field<Button>(form, "backButton").PerformClick();
                            int before = dialogs.Count;
                            Drag(form, null, line);
                            ViewerBehindTheCheck.Field<Button>(form, "nextButton").PerformClick();
                            messages.Add(string.Concat(dialogs.Skip(before).Select(d => d.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d))));
                        }
                    }
                    form.DialogResult = DialogResult.Cancel;
                }))
                    App.Instance.MainForm.ToolManager.ActivateTool(lightBox, "StudyForm_PercentStenosis", null);
                Assert.Equal(new[] { "", "", "", Strings.InvalidMeasurements }, messages);
            });
        }
    }
}
