/*
 * Commands that need an active light box, study, series or image selection check for it first.
 * When it is missing, they record the shared UnavailableFeatureUsageAttempt name instead of their
 * own name and return. Reset and import both write a complete preferences object to the user's
 * preferences file, then load it back and signal the loaded events, so the running program sees
 * what was stored. The help and contact commands end in a message whenever there is nothing to
 * open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The study browser's remaining preference and help commands and the study form's series
    /// selection, sync, print and findings commands that ToolManager dispatches. The help
    /// documents have no address the program knows, so those commands say so, as the other
    /// commands do when their setting is missing.
    /// </summary>
    public static partial class CommandProcessor
    {
        public static void StudyBrowser_ResetPreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ResetPreferences");
            // Any answer other than Yes leaves the preferences as they are.
            if (App.Instance.ShowMessage(Strings.ResetPreferencesConfirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The defaults are what a new AllPreferences holds; they replace the user's file.
            Directory.CreateDirectory(Preferences.PreferencesDirectory);
            // The directory created just above exists for this save. CreateDirectory does nothing
            // when the folder is already there.
            App.Instance.Preferences.SaveToFile(Preferences.PreferencesFile, new AllPreferences());
            // Load runs before signalling, as in a reload, so listeners read the defaults.
            App.Instance.Preferences.Load();
            App.Instance.Preferences.SignalPreferencesLoadedEvents();
        }

        public static void StudyBrowser_ImportPreferences()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ImportPreferences");
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "XML (*.xml)|*.xml";
                // A cancelled dialog returns before the file is opened.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                try
                {
                    // The file is what StudyBrowser_ExportPreferences wrote; it is read whole
                    // before it replaces the user's preferences.
                    AllPreferences imported;
                    using (FileStream stream = File.OpenRead(dialog.FileName))
                        imported = (AllPreferences)Preferences.Serializer.Deserialize(stream);
                    Directory.CreateDirectory(Preferences.PreferencesDirectory);
                    App.Instance.Preferences.SaveToFile(Preferences.PreferencesFile, imported);
                    App.Instance.Preferences.Load();
                    App.Instance.Preferences.SignalPreferencesLoadedEvents();
                }
                catch (Exception ex)
                {
                    // A failure in reading, saving or loading ends here with the import message.
                    // If the failure came from deserializing, the user's file has not been
                    // touched.
                    App.Instance.ShowError(null, Strings.UnableToImportPreferences, exceptionToRethrow: ex);
                }
            }
        }

        public static void StudyBrowser_VideoHelp()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_VideoHelp");
            // There is no video help to open, so showing the message is the whole command.
            App.Instance.ShowMessage(Strings.UnableToShowVideoHelp);
        }

        public static void StudyBrowser_ContactSupport()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ContactSupport");
            // An empty support address setting leads to the message instead of the shell.
            OpenAddress(App.Instance.AppSettings.CrashLogSupportURL, Strings.UnableToContactSupport);
        }

        public static void StudyBrowser_SubmitFeedback()
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_SubmitFeedback");
            string email = App.Instance.AppSettings.CrashLogSupportEMail;
            // An empty e-mail setting becomes null, so OpenAddress shows the message. Otherwise
            // the mailto: prefix makes the shell hand the address to the mail program registered
            // for that scheme.
            OpenAddress(string.IsNullOrEmpty(email) ? null : "mailto:" + email, Strings.UnableToSubmitFeedback);
        }

        private static void ShowUserManual()
        {
            App.Instance.ShowMessage(Strings.UnableToShowUserManual);
        }

        private static void DisplayWhatsNew()
        {
            App.Instance.ShowMessage(Strings.UnableToDisplayWhatsNew);
        }

        /// <summary>
        /// Hands an address to the shell; without one, or when the shell cannot open it, the
        /// message is shown instead.
        /// </summary>
        private static void OpenAddress(string address, string message)
        {
            if (string.IsNullOrEmpty(address))
            {
                App.Instance.ShowMessage(message);
                return;
            }
            try
            {
                // Process.Start hands the address to the shell, which opens it with the program
                // registered for its scheme.
                Process.Start(address);
            }
            catch (Exception ex)
            {
                // A failure to start, such as when no program is registered, is reported with the
                // same message as a missing address.
                App.Instance.ShowError(null, message, exceptionToRethrow: ex);
            }
        }

        public static void StudyForm_SelectAllSeries()
        {
            var lightBox = ActiveLightBox;
            // A light box without an active study also counts as unavailable.
            if (lightBox == null || lightBox.ActiveStudy == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_SelectAllSeries");
            // Each series of the active study selects all of its images, so the selection covers
            // the whole study.
            foreach (DisplaySetDocumentViewModel series in lightBox.ActiveStudy)
                series.SelectAllImages();
        }

        public static void StudyForm_AutoSync(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_AutoSync");
            // The stored flag is toggled first, then the toolbar button's check state is set to
            // the new value so the button matches it.
            App.Instance.Preferences.General.AutoSync = !App.Instance.Preferences.General.AutoSync;
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(App.Instance.Preferences.General.AutoSync, "StudyForm_AutoSync");
        }

        public static void StudyForm_SetSync(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetSync");
            // Sync is set on the main form's active workspace.
            App.Instance.MainForm.DicomViewer.ActiveWorkspace.SetSync();
        }

        public static void StudyForm_Print()
        {
            if (ActiveLightBox == null || ActiveStudyDocument == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_Print");
            using (var wizard = new PrintWizard(ActiveLightBox))
            {
                // The wizard is modal over the main form. Only OK queues its print job with
                // PrintBackgroundTask, and the wizard is disposed afterwards in either case.
                if (wizard.ShowDialog(App.Instance.MainForm) == DialogResult.OK)
                    PrintBackgroundTask.QueuePrintJob(wizard.PrintJob);
            }
        }

        public static void StudyForm_AddCriticalFindings()
        {
            var series = ActiveSeriesDocument;
            // At least one image must be selected in the active series. A series with an empty
            // selection counts as unavailable.
            if (ActiveLightBox == null || series == null || series.SelectedImageDocuments.Count == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_AddCriticalFindings");
            // The selected images of the active series are handed to the light box in one call.
            ActiveLightBox.SetCriticalFindings(series.SelectedImageDocuments);
        }

        public static void StudyForm_AddStudyFindingRecord()
        {
            if (ActiveLightBox == null || ActiveStudyDocument == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_AddStudyFindingRecord");
            ActiveLightBox.AddStudyFindingRecord(null, ActiveStudyDocument);
        }
    }
}
