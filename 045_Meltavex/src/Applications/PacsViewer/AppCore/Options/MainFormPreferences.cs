/*
 * Holds main window placement, a background colour and the stored sizes and locations of several
 * child dialogs. The preference provider interface hands each known dialog type its own
 * DialogPreferences, creating it on first request with a default size. After that, the same
 * instance is returned, so changes to it are kept.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options {

    public class MainFormPreferences : PreferencesBase, IDialogPreferenceProvider {
        public System.Drawing.Point Location = new System.Drawing.Point(100, 100);
        /// <summary>
        /// Default window size used until a saved value replaces it.
        /// </summary>
        public System.Drawing.Size Size = new System.Drawing.Size(792, 871);
        public System.Windows.Forms.FormWindowState WindowState;

        public DialogPreferences StudyReportFormPreferences, RISInformationFormPreferences;
        public DialogPreferences PatientHistoryFormPreferences, BarcodeStudyPickerFormPreferences, StudyDocumentsFormPreferences, AutoReviewStudyPromptFormPreferences;

        /// <summary>
        /// The colour is stored as an ARGB int rather than a Color value.
        /// </summary>
        public int BackgroundColor = System.Drawing.Color.Black.ToArgb();

        public StudyBrowserControlPreferences StudyBrowserControlPreferences = new StudyBrowserControlPreferences();

        public DialogPreferences AssignStudiesDialogPrefs { get; set; }

        public int SelectedRoleForStudyAssignment = -1;

        /// <summary>
        /// Matches the dialog by runtime type. The first request creates a default size and
        /// position from the dialog's current location; later requests return the stored object
        /// unchanged.
        /// </summary>
        DialogPreferences IDialogPreferenceProvider.GetPreferences(System.Windows.Forms.Form dialog) {
            if (dialog is StudyReportForm) {
                if (StudyReportFormPreferences == null) StudyReportFormPreferences = new DialogPreferences(new System.Drawing.Size(508, 396), dialog.Location);
                return StudyReportFormPreferences;
            } else if (dialog is Meltavex.Applications.PacsViewer.RISInformationForm) {
                if (RISInformationFormPreferences == null) RISInformationFormPreferences = new DialogPreferences(new System.Drawing.Size(292, 252), dialog.Location);
                return RISInformationFormPreferences;
            } else if (dialog is Meltavex.Pacs.PacsViewer.StudyBrowser.Controls.PatientHistoryForm) {
                if (PatientHistoryFormPreferences == null) PatientHistoryFormPreferences = new DialogPreferences(new System.Drawing.Size(544, 343), dialog.Location);
                return PatientHistoryFormPreferences;
            } else if (dialog is Meltavex.Applications.PacsViewer.StudyDocumentsForm) {
                if (StudyDocumentsFormPreferences == null) StudyDocumentsFormPreferences = new DialogPreferences(new System.Drawing.Size(508, 396), dialog.Location);
                return StudyDocumentsFormPreferences;
            } else if (dialog is Meltavex.Applications.PacsViewer.DoNotShowAgainViewerChildMessageBox) {
                // This prompt is positioned at the centre of the primary screen rather than at the
                // dialog's own location.
                if (AutoReviewStudyPromptFormPreferences == null) AutoReviewStudyPromptFormPreferences = new DialogPreferences(new System.Drawing.Size(475, 146), GetCenterScreen(dialog));
                return AutoReviewStudyPromptFormPreferences;
            }

            // Other dialog types get a fresh default object on every call that is never stored, so
            // their changes are not kept.
            return new DialogPreferences();
        }

        /// <summary>
        /// Centres the dialog's current size on the primary screen using integer division. For a
        /// 1920x1080 screen at 0,0 and a 475x146 dialog, X = 960 - 237 = 723 and Y = 540 - 73 =
        /// 467.
        /// </summary>
        private System.Drawing.Point GetCenterScreen(System.Windows.Forms.Form dialog) {
            return new System.Drawing.Point(
                System.Windows.Forms.Screen.PrimaryScreen.Bounds.X + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2 - dialog.Size.Width / 2,
                System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2 - dialog.Size.Height / 2);
        }
    }
}
