/*
 * Opens a study inside ViewerBehindTheCheck.RunSignedIn under the name Page3WindowingControl. It
 * writes an offline study of one series with two images, opens it, and pumps until the active
 * light box shows a visible image from ViewerBehindTheCheck.Server. The window preset command must
 * set every image's window width to the first CT preset window. The export command must throw a
 * SecurityException naming ExportLocalFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// Issue 34: signed in to the PacsServer stand-in, the viewer holds the permissions that the
    /// stand-in's start gave its user, and no others.
    /// </summary>
    [Collection("WinForms")]
    public class SignedInViewerTests
    {
        [Fact]
        public void SignedInTheGrantedWindowPresetRunsAndAnExportNotGrantedIsRefused()
        {
            ViewerBehindTheCheck.RunSignedIn("Page3WindowingControl", () =>
            {
                string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
                ViewerBehindTheCheck.WriteOfflineStudy("PV-34", studyUid, new string[] { Meltavex.Common.DicomData.DicomData.GenerateUid() }, 2);
                // Collects any dialogs raised while opening; this test does not check them.
                ViewerBehindTheCheck.OpenInitialStudy(studyUid, new List<Form>());
                Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
                // The study comes from the stand-in.
                ViewerBehindTheCheck.PumpUntil(() => active() != null && active().ActiveImageBox != null && active().ActiveImageBox.DisplaySetDocument != null
                    && active().ActiveImageBox.DisplaySetDocument.DocumentData.Datasource == ViewerBehindTheCheck.Server && active().ActiveImageBox.DisplaySetDocument.HasVisibleImage);
                // Captured once loaded, so both commands and the checks act on this same series.
                LightBox lightBox = active();
                DisplaySetDocumentViewModel series = lightBox.ActiveImageBox.DisplaySetDocument;

                CommandProcessor.StudyForm_WLPreset1(lightBox);
                var preset = App.Instance.Preferences.WinLevel.WinLevelPresets.LookupPresetsByModality("CT");
                Assert.All(series.GetImageList(), image => Assert.Equal(preset.Windows[0], image.ImageView.WindowWidth));

                // The refusal surfaces from the command call itself, with the denied permission
                // named in the message.
                var refused = Assert.Throws<SecurityException>(() => CommandProcessor.StudyForm_ExportToFile(lightBox));
                Assert.Equal("The user is not authorized: ExportLocalFile", refused.Message);
            });
        }
    }
}
