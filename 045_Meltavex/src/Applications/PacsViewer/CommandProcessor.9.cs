/*
 * Static viewer command helpers that find the active image control and its document, apply or save
 * window/level presets, record a utilization review and open the report workflow manager. The
 * active-image lookups return null unless the active image box is a tiled box, and the callers
 * here stop quietly when they get null. Window/level presets are read from and written back to the
 * application preferences. They are keyed by modality and addressed by a 1-based slot number. The
 * dialog helpers catch exceptions and show them to the user instead of letting them propagate.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.PACS.Common;
using Meltavex.PACS.Data;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.PACS.Services;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Security;
using Meltavex.Utilities;



using Meltavex.Pacs.Documents;
using Meltavex.PACS.Graphics.Drawing;
using IWindowLevel = Meltavex.Applications.PacsViewer.DicomViewer.Interfaces.IWindowLevel;

namespace Meltavex.Applications.PacsViewer
{
    public static partial class CommandProcessor
    {
        #region ---------- Active property helpers  --------
        /// <summary>
        /// Yields null when there is no active image box or when it is not a TiledImageBox.
        /// </summary>
        public static ImageControl ActiveImageControl
        {
            get { 
                ImageControl activeImageControl = null;
                if (ActiveImageBox != null && ActiveImageBox is TiledImageBox) {
                    activeImageControl = (ActiveImageBox as TiledImageBox).GetActiveImageControl();
                }
                return activeImageControl; 
            }
        }

        /// <summary>
        /// The explicit cast means a control holding any other document type throws
        /// InvalidCastException rather than returning null.
        /// </summary>
        public static ImageDocumentViewModel ActiveImageDocument
        {
            get { return (ActiveImageControl == null) ? null : (ImageDocumentViewModel)ActiveImageControl.Document; }
        }

        #endregion

        #region Window level

        /// <summary>
        /// Applies a stored preset to the active image box without changing the stored values;
        /// returns early when the box has no window/level support or no series is active.
        /// </summary>
        private static void ApplyWLPreset(LightBox studyForm, int selectedPreset)
        {
            App.Instance.Authorize(NovaPacsPermission.Page3WindowingControl);

            IWindowLevel imageBox = ActiveImageBox as IWindowLevel;
            if( imageBox == null )
                return;
            
            var activeSeries = ActiveSeriesDocument;
            if (activeSeries == null)
                return;

            var presets = App.Instance.Preferences.WinLevel.WinLevelPresets;

            // May be null when the series modality has no preset set; the non-fusion branch then
            // does nothing.
            WinLevelPresets.Presets preset = presets.LookupPresetsByModality(activeSeries.DocumentData.Modality);

            ImageFusionBox fusionImageBox = imageBox as ImageFusionBox;
            // Fusion boxes get the CT presets and the whole preset collection whatever the active
            // series modality is, so the modality lookup above matters only for other boxes.
            if (fusionImageBox != null)
            {
                fusionImageBox.SetWindowAndLevelWithModalityPreset("CT", presets, selectedPreset);
            }
            else if (preset != null)
            {
                // Slots are 1-based: selectedPreset 1 reads Windows[0] and Levels[0].
                imageBox.SetWindowAndLevel(preset.Windows[selectedPreset - 1], preset.Levels[selectedPreset - 1], false);
            }
        }

        /// <summary>
        /// Reverse of ApplyWLPreset: saves the active image's current width and center into a
        /// preset slot for its series modality, leaving the image itself unchanged.
        /// </summary>
        private static void SetWLPreset(LightBox studyForm, int selectedPreset)
        {
            App.Instance.Authorize(NovaPacsPermission.Page3WindowingControl);

            ImageDocumentViewModel doc = CommandProcessor.ActiveImageDocument;
            if (doc != null)
            {
                var presets = App.Instance.Preferences.WinLevel.WinLevelPresets;
                
                var preset = presets.LookupPresetsByModality(doc.Parent.DocumentData.Modality);
                if (preset == null)
                    return;

                // store the current window width and center in the selected preset slot
                preset.Windows[selectedPreset - 1] = doc.ImageView.WindowWidth;
                preset.Levels[selectedPreset - 1] = doc.ImageView.WindowCenter;
                // The edited set is handed back to preferences; for example selectedPreset 3
                // overwrites index 2 of both arrays and nothing else.
                App.Instance.Preferences.WinLevel.WinLevelPresets.SetPresets(preset);
            }

        }


        





        public enum DragSubOp
        {
            DragBegin, DragMove, DragEnd, None
        }
        #endregion


        /// <summary>
        /// Shows the utilization dialog modally; only OK stores a record, keyed by the data
        /// source's user ID and the study UID, with the position and comment chosen in the form.
        /// </summary>
        private static void UtilizationReview(IWin32Window parent, DataSource dataSource, string studyID, string studyUID, string accessionNum,
            string patientID, string lastName, string firstName, DateTime? birthDate, string anatomicalArea, string modality, string patientGroup)
        {
            try
            {
                UtilizationForm form = new UtilizationForm(studyID, studyUID, accessionNum, patientID, lastName, firstName, birthDate, anatomicalArea, modality, patientGroup);
                if (DialogResult.OK == form.ShowDialog(parent))
                {
                    dataSource.PatientData.InsertUtilization(new Meltavex.PACS.Services.Utilization() { UserID = dataSource.UserID, StudyUID = studyUID, Position = form.Position, Comment = form.Comment });
                }
            }
            catch (Exception ex)
            {
                // The message names the accession number, or the study UID when the accession is
                // null or empty.
                App.Instance.ShowError(dataSource, string.Format(Strings.CommandProcessor0074, String.IsNullOrEmpty(accessionNum) ? studyUID : accessionNum), new StudyContext() { PatientGroup = patientGroup, PatientID = patientID, Accession = accessionNum, Modality = modality }, ex);
            }
        }

        private static void ShowReportManager()
        {
            try
            {
                // With exactly one connected source the constructor itself acts, launching the
                // browser or throwing when no usable URL exists, so the dialog is only shown for
                // two or more sources.
                var reportMgrForm = new ReportWorkflowMgrForm(App.Instance.DataSources.ConnectedDataSources);

                if (App.Instance.DataSources.ConnectedDataSources.Length > 1)
                    reportMgrForm.ShowDialog(App.Instance.BrowserParentWindow);
            }
            catch (Exception ex)
            {
                // we already know the current one chosen does not have the URL setup, therefore we display a valid error message.
                if (ex.Message.Equals(Strings.ReportManagerNotConfiguredError, StringComparison.InvariantCultureIgnoreCase))
                {
                    App.Instance.ShowMessage(Strings.ReportManagerNotConfiguredError);
                    return;
                }

                // Any other failure is shown with the exception text appended below a generic
                // heading.
                string msg = string.Format("{0}\n\nError:\n{1}", Strings.ReportManagerGenericError, ex.Message);
                App.Instance.ShowMessage(msg);
            }
        }
    }
}
