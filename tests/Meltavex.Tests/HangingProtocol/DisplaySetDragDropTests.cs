using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Tests.PacsViewer;
using Xunit;

namespace Meltavex.Tests.HangingProtocol
{
    /// <summary>
    /// Issue 20: the display set of one image box dragged onto the other (the drag-drop controller
    /// the series presenter hooks on every image box) swaps the two series.
    /// </summary>
    [Collection("WinForms")]
    public class DisplaySetDragDropTests
    {
        [Fact]
        public void DroppingTheLeftSeriesOnTheRightImageBoxSwapsThem()
        {
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            string[] seriesUids = { Meltavex.Common.DicomData.DicomData.GenerateUid(), Meltavex.Common.DicomData.DicomData.GenerateUid() };
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.WriteOfflineStudy("PV-20", studyUid, seriesUids, 2);
                ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
                LightBox lightBox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
                System.Func<TiledImageBox[]> boxes = () => ViewerBehindTheCheck.Descendants(lightBox).OfType<TiledImageBox>()
                    .Where(box => box.DisplaySetDocument != null && seriesUids.Contains(box.DisplaySetDocument.DocumentData.SeriesInstanceUID.ToString())).OrderBy(box => box.Left).ToArray();
                // The generated layout of a CT study is one tiled image box; the light box's
                // vertical split button lays a second one beside it.
                ViewerBehindTheCheck.PumpUntil(() => boxes().Length == 1);
                lightBox.AddSeriesVerticalSplit();
                ViewerBehindTheCheck.PumpUntil(() => boxes().Length == 2);
                TiledImageBox left = boxes()[0], right = boxes()[1];
                DisplaySetDocumentViewModel dragged = left.DisplaySetDocument, other = right.DisplaySetDocument;

                // What a series thumbnail's DoDragDrop hands to the image box under the mouse.
                var data = new DataObject(new DisplaySetDragDropValueProvider(dragged, dragged.Parent.Model.DocumentData.Patient));
                var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                Raise(right, "OnDragOver", e);
                Assert.Equal(DragDropEffects.Copy, e.Effect);
                Raise(right, "OnDragDrop", e);
                Assert.Equal(DragDropEffects.Copy, e.Effect);
                ViewerBehindTheCheck.PumpUntil(() => right.DisplaySetDocument == dragged && left.DisplaySetDocument == other);

                // Closed again, so no load of the study is left running after the test.
                var viewer = App.Instance.MainForm.DicomViewer;
                StudyDocumentViewModel study = dragged.Parent;
                viewer.CloseStudy(study);
                ViewerBehindTheCheck.PumpUntil(() => !viewer.Studies.Contains(study));
            });
        }

        private static void Raise(Control target, string handler, DragEventArgs e)
        {
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(target, new object[] { e });
        }
    }
}
