using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Libraries;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Factories;
using Meltavex.Pacs.PacsViewer;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// Issue 17: the MPR image box the viewer's factory makes (NR3dImageBox, 005's layout panel and
    /// volume) given a series of four parallel axial 8x8 slices 2 mm apart, written by the test.
    /// </summary>
    [Collection("WinForms")]
    public class MprImageBoxTests
    {
        [Fact]
        public void TheSagittalPlaneCrossesTheSlicesWithTheVolumesPixels()
        {
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid(), seriesUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            ViewerBehindTheCheck.Run(() =>
            {
                // Slices in the order written, 2 mm apart along z: a volume of parallel slices.
                int written = 0;
                ViewerBehindTheCheck.WriteOfflineStudy("PV-17M", studyUid, new[] { seriesUid }, 4, "CT", (seriesIndex, file) =>
                {
                    string z = (2 * ++written).ToString();
                    file.DataSet.Add(new Element(Tags.ImageOrientationPatient, VR.DS, "1\\0\\0\\0\\1\\0"));
                    file.DataSet.Add(new Element(Tags.ImagePositionPatient, VR.DS, "0\\0\\" + z));
                    file.DataSet.Add(new Element(Tags.PixelSpacing, VR.DS, "1\\1"));
                    file.DataSet.Add(new Element(Tags.SliceThickness, VR.DS, "2"));
                });
                ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
                Func<DisplaySetDocumentViewModel> series = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.DisplaySetDocumentViewModels
                    .FirstOrDefault(s => s.DocumentData.SeriesInstanceUID.ToString() == seriesUid && s.ImageCount == 4 && s.HasVisibleImage);
                ViewerBehindTheCheck.PumpUntil(() => series() != null);

                var box = (MipMprImageBox)new ImageBoxControlFactory().Create(ImageBoxControlUIDs.NR3dImageBoxUID);
                var form = new Form { ClientSize = new Size(400, 400) };
                box.Dock = DockStyle.Fill;
                form.Controls.Add(box);
                form.Show();
                box.DataContext = new ImageBoxDefinitionViewModel(new ImageBoxDefinition()) { Document = series() };
                Func<LayoutPanel> panel = () => ViewerBehindTheCheck.Descendants(box).OfType<LayoutPanel>().FirstOrDefault();
                ViewerBehindTheCheck.PumpUntil(() => panel() != null && panel().Scene.GetAllDecendantsOfType<Image3DModel>().Any(v => v.ModelValid));

                Image3DModel volume = panel().Scene.GetAllDecendantsOfType<Image3DModel>().Single();
                DrawingContainerBase sagittal = panel().SwitchableControls.Single(c => c.FixedView == FixedView.Sagittal).DrawingContainer;
                var samples = Enumerable.Range(0, sagittal.Height).Select(y => sagittal.TransformContainerToWorld(sagittal.Width / 2f, y))
                    .Where(volume.Contains).Select(world => Vector3.TransformCoordinate(world, volume.FromWorldTransform)).ToArray();
                Assert.Single(samples.Select(p => (int)Math.Round(p.X)).Distinct());
                Assert.Equal(4, samples.Select(p => (int)Math.Round(p.Z)).Distinct().Count());
                Assert.All(samples, p =>
                {
                    PixelValue value;
                    volume.GetPixelIntensityNearest(p, out value);
                    int col = (int)Math.Round(p.X), row = (int)Math.Round(p.Y), slice = (int)Math.Round(p.Z);
                    Assert.Equal(((8 * row + col) * (slice + 1)) & 0xFF, value.R);
                });
                form.Close();
            });
        }
    }
}
