/*
 * Most commands first record their own feature name with the analysis service and then act. Where
 * one command runs another that takes trackUsage, it passes false, so only the command the user
 * picked is counted. Commands on the active light box use a null-conditional call: with no active
 * light box they do nothing, but their usage is still recorded. The commands that take a LightBox
 * parameter act on the one the caller passes rather than on ActiveLightBox.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The study browser's preference and help menu commands and the study form's series, study
    /// and workspace commands that ToolManager dispatches. Each hands on to the preferences
    /// manager, the main form or the active light box, or to the study form command of the same job.
    /// </summary>
    public static partial class CommandProcessor
    {
        #region Study browser: preferences and help

        public static void StudyBrowser_SavePreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_SavePreferences");
            App.Instance.Preferences.Save();
        }

        public static void StudyBrowser_SaveSitePreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_SaveSitePreferences");
            // Site preferences are saved by the same call as user preferences, so the two commands
            // differ only in the feature name they record.
            App.Instance.Preferences.Save();
        }

        public static void StudyBrowser_ReloadPreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ReloadPreferences");
            App.Instance.Preferences.Load();
            // Loading comes before signalling so that listeners read the reloaded values.
            App.Instance.Preferences.SignalPreferencesLoadedEvents();
        }

        public static void StudyBrowser_ExportPreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ExportPreferences");
            ExportPreferences();
        }

        public static void StudyBrowser_ExportUserPreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ExportUserPreferences");
            // Both export commands write the same document and differ only in the feature name
            // they record.
            ExportPreferences();
        }

        /// <summary>
        /// Writes the current preferences as XML to a file the user picks.
        /// </summary>
        private static void ExportPreferences()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "XML (*.xml)|*.xml";
                // A cancelled dialog returns before any document is built, so no file is written.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                XmlDocument document = new XmlDocument();
                // The preferences fill the empty document, which is then saved under the chosen
                // name and replaces any file already there.
                App.Instance.Preferences.ExportToXMLDocument(document);
                document.Save(dialog.FileName);
            }
        }

        public static void StudyBrowser_ImportArchivePreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ImportArchivePreferences");
            // The form is disposed when its dialog closes, whatever the user chose.
            using (ImportArchivePrefs form = new ImportArchivePrefs())
                form.ShowDialog();
        }

        public static void StudyBrowser_CustomizeToolbar()
        {
            // The study browser's customize and help commands record no usage here and run the
            // study form command for the same job.
            StudyForm_CustomizeToolbar();
        }

        public static void StudyBrowser_Instructions()
        {
            StudyForm_Instructions();
        }

        public static void StudyBrowser_UserManual()
        {
            StudyForm_UserManual();
        }

        public static void StudyBrowser_WhatsNew()
        {
            StudyForm_WhatsNew();
        }

        public static void StudyBrowser_About()
        {
            StudyForm_About();
        }

        public static void StudyBrowser_CurrentUserInfo()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_CurrentUserInfo");
            using (CurrentUserInfoForm form = new CurrentUserInfoForm())
                form.ShowDialog();
        }

        #endregion

        #region Study form: series, studies and workspaces

        public static void StudyForm_ChooseSeriesLayout()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_ChooseSeriesLayout");
            // With no active light box the call is skipped, but the usage is still recorded.
            ActiveLightBox?.ChooseSeriesLayout();
        }

        public static void StudyForm_ShowAllSeries()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_ShowAllSeries");
            ActiveLightBox?.TileAllSeries();
        }

        public static void StudyForm_UndoSelectAllImages()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_UndoSelectAllImages");
            ActiveLightBox?.UndoSelectAllStudyImages();
        }

        public static void StudyForm_StudyClose(bool trackUsage)
        {
            if (trackUsage)
                App.Instance.AnalysisService.TrackFeature("StudyForm_StudyClose");
            // Composite commands pass false for trackUsage, so a close they perform is not counted
            // a second time.
            ActiveLightBox?.CloseActiveStudy();
        }

        public static void StudyForm_StudyCloseAndShowStudyBrowser()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_StudyCloseAndShowStudyBrowser");
            // The study is closed before the browser is shown. Passing false keeps both steps out
            // of the usage record, which holds only this composite command.
            StudyForm_StudyClose(false);
            StudyForm_ShowStudyBrowser(false);
        }

        public static void StudyForm_WorkspaceClose(bool trackUsage)
        {
            if (trackUsage)
                App.Instance.AnalysisService.TrackFeature("StudyForm_WorkspaceClose");
            // Closes only the studies of the active workspace, whereas StudyForm_StudyCloseAll
            // closes the studies of the whole viewer.
            App.Instance.MainForm.DicomViewer.ActiveWorkspace.CloseAllStudies();
        }

        public static void StudyForm_StudyCloseAll(bool trackUsage)
        {
            if (trackUsage)
                App.Instance.AnalysisService.TrackFeature("StudyForm_StudyCloseAll");
            App.Instance.MainForm.DicomViewer.CloseAllStudies();
        }

        public static void StudyForm_CloseAllAndShowStudyBrowser()
        {
            // Records no usage of its own and tells the study browser command it runs to record
            // usage.
            StudyBrowser_CloseAll(true);
        }

        public static void StudyForm_MarkReviewedCloseWorkspaceAndShowStudyBrowser()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_MarkReviewedCloseWorkspaceAndShowStudyBrowser");
            // Marking as reviewed runs first, while the workspace and its studies are still open,
            // and only then does the workspace close.
            StudyForm_Reviewed();
            StudyForm_WorkspaceClose(false);
            StudyForm_ShowStudyBrowser(false);
        }

        public static void StudyForm_StudySplitVertical(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_StudySplitVertical");
            // These light box commands act on the light box the caller passes rather than on
            // ActiveLightBox.
            lightBox.AddVerticalSplit();
        }

        public static void StudyForm_ChooseSeries(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_ChooseSeries");
            lightBox.ShowSeriesChooser();
        }

        public static void StudyForm_CrossLocalize(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CrossLocalize");
            lightBox.ToggleCrossLocalize();
        }

        public static void StudyForm_Aggregate(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Aggregate");
            lightBox.CreateAggregateWindow();
        }

        #endregion
    }
}
