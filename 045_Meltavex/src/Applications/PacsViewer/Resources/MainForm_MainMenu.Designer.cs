namespace Meltavex.Applications.PacsViewer.Resources
{
    /// <summary>
    ///   Strongly-typed and parameterized string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MainForm_MainMenu
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainForm_MainMenu()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Meltavex.Applications.PacsViewer.MainForm_MainMenu", typeof(MainForm_MainMenu).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string customBar {
            get {
                return ResourceManager.GetString("customBar", resourceCulture);
            }
        }
        
        internal static string imageControlContextMenu {
            get {
                return ResourceManager.GetString("imageControlContextMenu", resourceCulture);
            }
        }
        
        internal static string imageControlContextMenu_ToolTip {
            get {
                return ResourceManager.GetString("imageControlContextMenu_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap loading {
            get {
                object obj = ResourceManager.GetObject("loading", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string mainMenu {
            get {
                return ResourceManager.GetString("mainMenu", resourceCulture);
            }
        }
        
        internal static string SEPARATOR {
            get {
                return ResourceManager.GetString("SEPARATOR", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_About {
            get {
                return ResourceManager.GetString("StudyBrowser_About", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_About_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_About_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AddToWorklist {
            get {
                return ResourceManager.GetString("StudyBrowser_AddToWorklist", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AddToWorklist_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_AddToWorklist_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AssignPassword {
            get {
                return ResourceManager.GetString("StudyBrowser_AssignPassword", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AssignPassword_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_AssignPassword_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AssignToWorklist {
            get {
                return ResourceManager.GetString("StudyBrowser_AssignToWorklist", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AssignToWorklist_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_AssignToWorklist_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AutoSearch {
            get {
                return ResourceManager.GetString("StudyBrowser_AutoSearch", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_AutoSearch_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_AutoSearch_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Checkout {
            get {
                return ResourceManager.GetString("StudyBrowser_Checkout", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Checkout_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Checkout_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ClearWorklist {
            get {
                return ResourceManager.GetString("StudyBrowser_ClearWorklist", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ClearWorklist_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ClearWorklist_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CloseAll {
            get {
                return ResourceManager.GetString("StudyBrowser_CloseAll", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CloseAll_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_CloseAll_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CloseAndOpenNextWorklistItem {
            get {
                return ResourceManager.GetString("StudyBrowser_CloseAndOpenNextWorklistItem", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CloseAndOpenNextWorklistItem_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_CloseAndOpenNextWorklistItem_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Collaboration {
            get {
                return ResourceManager.GetString("StudyBrowser_Collaboration", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Collaboration_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Collaboration_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ConfigureMonitors {
            get {
                return ResourceManager.GetString("StudyBrowser_ConfigureMonitors", resourceCulture);
            }
        }

        internal static string StudyBrowser_ConfigureMonitors_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ConfigureMonitors_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_ContactSupport {
            get {
                return ResourceManager.GetString("StudyBrowser_ContactSupport", resourceCulture);
            }
        }

        internal static string StudyBrowser_ContactSupport_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ContactSupport_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_CurrentUserInfo {
            get {
                return ResourceManager.GetString("StudyBrowser_CurrentUserInfo", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CurrentUserInfo_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_CurrentUserInfo_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CustomizeToolbar {
            get {
                return ResourceManager.GetString("StudyBrowser_CustomizeToolbar", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_CustomizeToolbar_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_CustomizeToolbar_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Documents {
            get {
                return ResourceManager.GetString("StudyBrowser_Documents", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Documents_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Documents_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ExamReport {
            get {
                return ResourceManager.GetString("StudyBrowser_ExamReport", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ExamReport_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ExamReport_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Exit {
            get {
                return ResourceManager.GetString("StudyBrowser_Exit", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Exit_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Exit_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ExportPreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ExportPreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ExportPreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ExportPreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ExportUserPreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ExportUserPreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_File {
            get {
                return ResourceManager.GetString("StudyBrowser_File", resourceCulture);
            }
        }

        internal static string StudyBrowser_File_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_File_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_Help {
            get {
                return ResourceManager.GetString("StudyBrowser_Help", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Help_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Help_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ImportArchivePreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ImportArchivePreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ImportPreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ImportPreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ImportPreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ImportPreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Instructions {
            get {
                return ResourceManager.GetString("StudyBrowser_Instructions", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Instructions_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Instructions_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_LaunchCardio {
            get {
                return ResourceManager.GetString("StudyBrowser_LaunchCardio", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_LaunchMammo {
            get {
                return ResourceManager.GetString("StudyBrowser_LaunchMammo", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_MagicPad {
            get {
                return ResourceManager.GetString("StudyBrowser_MagicPad", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_MagicPad_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_MagicPad_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ManageReports {
            get {
                return ResourceManager.GetString("StudyBrowser_ManageReports", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ManageReports_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ManageReports_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Open {
            get {
                return ResourceManager.GetString("StudyBrowser_Open", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Open_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Open_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromDirectory {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromDirectory", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromDirectory_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromDirectory_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromFile {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromFile", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromFile_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromFile_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromWorklist {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromWorklist", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OpenFromWorklist_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_OpenFromWorklist_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Options {
            get {
                return ResourceManager.GetString("StudyBrowser_Options", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Options_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Options_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OrthopedicTemplate {
            get {
                return ResourceManager.GetString("StudyBrowser_OrthopedicTemplate", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_OrthopedicTemplate_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_OrthopedicTemplate_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PatientCD {
            get {
                return ResourceManager.GetString("StudyBrowser_PatientCD", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PatientCD_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PatientCD_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PeerReview {
            get {
                return ResourceManager.GetString("StudyBrowser_PeerReview", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PeerReview_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PeerReview_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Preferences {
            get {
                return ResourceManager.GetString("StudyBrowser_Preferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Preferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Preferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Print {
            get {
                return ResourceManager.GetString("StudyBrowser_Print", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Print_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Print_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Priority {
            get {
                return ResourceManager.GetString("StudyBrowser_Priority", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Priority_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Priority_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityHigh {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityHigh", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityHigh_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityHigh_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityLow {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityLow", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityLow_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityLow_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityMedium {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityMedium", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityMedium_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityMedium_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityRoutine {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityRoutine", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityRoutine_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityRoutine_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityStat {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityStat", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_PriorityStat_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_PriorityStat_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RefreshLists {
            get {
                return ResourceManager.GetString("StudyBrowser_RefreshLists", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RefreshLists_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_RefreshLists_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RelatedStudiesList {
            get {
                return ResourceManager.GetString("StudyBrowser_RelatedStudiesList", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RelatedStudiesList_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_RelatedStudiesList_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ReloadPreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ReloadPreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ReloadPreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ReloadPreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RemoveFromWorklist {
            get {
                return ResourceManager.GetString("StudyBrowser_RemoveFromWorklist", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RemoveFromWorklist_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_RemoveFromWorklist_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetFilters {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetFilters", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetFilters_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetFilters_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetPreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetPreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetPreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetPreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetStatus {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetStatus", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ResetStatus_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ResetStatus_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RetrieveImages {
            get {
                return ResourceManager.GetString("StudyBrowser_RetrieveImages", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RetrieveImages_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_RetrieveImages_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Reviewed {
            get {
                return ResourceManager.GetString("StudyBrowser_Reviewed", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Reviewed_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Reviewed_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RISInformation {
            get {
                return ResourceManager.GetString("StudyBrowser_RISInformation", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_RISInformation_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_RISInformation_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_Route {
            get {
                return ResourceManager.GetString("StudyBrowser_Route", resourceCulture);
            }
        }

        internal static string StudyBrowser_Route_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Route_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_SavePreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_SavePreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SavePreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_SavePreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SaveSitePreferences {
            get {
                return ResourceManager.GetString("StudyBrowser_SaveSitePreferences", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SaveSitePreferences_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_SaveSitePreferences_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ScanComplete {
            get {
                return ResourceManager.GetString("StudyBrowser_ScanComplete", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ScanComplete_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ScanComplete_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SearchTeachingFiles {
            get {
                return ResourceManager.GetString("StudyBrowser_SearchTeachingFiles", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SelectAll {
            get {
                return ResourceManager.GetString("StudyBrowser_SelectAll", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SelectAll_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_SelectAll_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SeriesImages {
            get {
                return ResourceManager.GetString("StudyBrowser_SeriesImages", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SeriesList {
            get {
                return ResourceManager.GetString("StudyBrowser_SeriesList", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SeriesList_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_SeriesList_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Settings {
            get {
                return ResourceManager.GetString("StudyBrowser_Settings", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Settings_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Settings_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Study {
            get {
                return ResourceManager.GetString("StudyBrowser_Study", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Study_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Study_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_StudyOfInterest {
            get {
                return ResourceManager.GetString("StudyBrowser_StudyOfInterest", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_StudyOfInterest_Tooltip {
            get {
                return ResourceManager.GetString("StudyBrowser_StudyOfInterest_Tooltip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_StudyVerified {
            get {
                return ResourceManager.GetString("StudyBrowser_StudyVerified", resourceCulture);
            }
        }

        internal static string StudyBrowser_StudyVerified_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_StudyVerified_ToolTip", resourceCulture);
            }
        }

        internal static string StudyBrowser_SubmitFeedback {
            get {
                return ResourceManager.GetString("StudyBrowser_SubmitFeedback", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_SubmitFeedback_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_SubmitFeedback_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_TeachingFile {
            get {
                return ResourceManager.GetString("StudyBrowser_TeachingFile", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_TeachingFile_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_TeachingFile_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_TestCommand {
            get {
                return ResourceManager.GetString("StudyBrowser_TestCommand", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UndoCheckout {
            get {
                return ResourceManager.GetString("StudyBrowser_UndoCheckout", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UndoCheckout_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_UndoCheckout_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UserManual {
            get {
                return ResourceManager.GetString("StudyBrowser_UserManual", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UserManual_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_UserManual_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UtilizationReview {
            get {
                return ResourceManager.GetString("StudyBrowser_UtilizationReview", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_UtilizationReview_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_UtilizationReview_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_VideoHelp {
            get {
                return ResourceManager.GetString("StudyBrowser_VideoHelp", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_VideoHelp_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_VideoHelp_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_View {
            get {
                return ResourceManager.GetString("StudyBrowser_View", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_View_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_View_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewDockingTabs {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewDockingTabs", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewerStatistics {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewerStatistics", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewerStatistics_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewerStatistics_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewFilteredStudies {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewFilteredStudies", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewFilteredStudies_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewFilteredStudies_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewFilters {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewFilters", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewFilters_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewFilters_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewHangingProtocols {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewHangingProtocols", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewHangingProtocols_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewHangingProtocols_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewPreliminaryReportComments {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewPreliminaryReportComments", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewPreliminaryReportResult {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewPreliminaryReportResult", resourceCulture);
            }
        }

        internal static string StudyBrowser_ViewPreliminaryResultsTab {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewPreliminaryResultsTab", resourceCulture);
            }
        }

        internal static string StudyBrowser_ViewReport {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewReport", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewReport_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewReport_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewStudyOnOtherWorkstation {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewStudyOnOtherWorkstation", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_ViewStudyOnOtherWorkstation_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_ViewStudyOnOtherWorkstation_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Web3D {
            get {
                return ResourceManager.GetString("StudyBrowser_Web3D", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_Web3D_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_Web3D_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WhatsNew {
            get {
                return ResourceManager.GetString("StudyBrowser_WhatsNew", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WhatsNew_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_WhatsNew_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WLPresets {
            get {
                return ResourceManager.GetString("StudyBrowser_WLPresets", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WLPresets_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_WLPresets_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorkList {
            get {
                return ResourceManager.GetString("StudyBrowser_WorkList", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorkList_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_WorkList_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorklistPopup {
            get {
                return ResourceManager.GetString("StudyBrowser_WorklistPopup", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorklistPopup_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_WorklistPopup_ToolTip", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorkspaceClose {
            get {
                return ResourceManager.GetString("StudyBrowser_WorkspaceClose", resourceCulture);
            }
        }
        
        internal static string StudyBrowser_WorkspaceClose_ToolTip {
            get {
                return ResourceManager.GetString("StudyBrowser_WorkspaceClose_ToolTip", resourceCulture);
            }
        }
    }
}
