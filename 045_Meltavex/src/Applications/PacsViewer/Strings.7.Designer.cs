namespace Meltavex.Applications.PacsViewer {
    public partial class Strings {
        
        public static string R_StudyTab0001 {
            get {
                return ResourceManager.GetString("R_StudyTab0001", resourceCulture);
            }
        }
        
        public static string R_StudyTab0002 {
            get {
                return ResourceManager.GetString("R_StudyTab0002", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0005 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0005", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0006 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0006", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0007 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0007", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0008 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0008", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0009 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0009", resourceCulture);
            }
        }
        
        public static string R_StudyTabControl0010 {
            get {
                return ResourceManager.GetString("R_StudyTabControl0010", resourceCulture);
            }
        }
        
        public static string R_SupportForm0003 {
            get {
                return ResourceManager.GetString("R_SupportForm0003", resourceCulture);
            }
        }
        
        public static string R_SupportForm0004 {
            get {
                return ResourceManager.GetString("R_SupportForm0004", resourceCulture);
            }
        }
        
        public static string R_TiledImageBox0001 {
            get {
                return ResourceManager.GetString("R_TiledImageBox0001", resourceCulture);
            }
        }
        
        public static string R_TiledImageBox0002 {
            get {
                return ResourceManager.GetString("R_TiledImageBox0002", resourceCulture);
            }
        }
        
        public static string R_TiledImageBox0003 {
            get {
                return ResourceManager.GetString("R_TiledImageBox0003", resourceCulture);
            }
        }
        
        public static string R_TiledImageBox0004 {
            get {
                return ResourceManager.GetString("R_TiledImageBox0004", resourceCulture);
            }
        }
        
        public static string R_TiledImageBox0005 {
            get {
                return ResourceManager.GetString("R_TiledImageBox0005", resourceCulture);
            }
        }
        
        public static string R_TiledImageDisplayPanel0001 {
            get {
                return ResourceManager.GetString("R_TiledImageDisplayPanel0001", resourceCulture);
            }
        }
        
        public static string R_TiledImageDisplayPanel0002 {
            get {
                return ResourceManager.GetString("R_TiledImageDisplayPanel0002", resourceCulture);
            }
        }
        
        public static string R_TiledLayoutControl0001 {
            get {
                return ResourceManager.GetString("R_TiledLayoutControl0001", resourceCulture);
            }
        }
        
        public static string R_TiledLayoutControl0002 {
            get {
                return ResourceManager.GetString("R_TiledLayoutControl0002", resourceCulture);
            }
        }
        
        public static string R_TiledLayoutControl0003 {
            get {
                return ResourceManager.GetString("R_TiledLayoutControl0003", resourceCulture);
            }
        }
        
        public static string R_ToolManager0008 {
            get {
                return ResourceManager.GetString("R_ToolManager0008", resourceCulture);
            }
        }
        
        public static string R_ToolManager0009 {
            get {
                return ResourceManager.GetString("R_ToolManager0009", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0001 {
            get {
                return ResourceManager.GetString("R_TypeDefs0001", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0002 {
            get {
                return ResourceManager.GetString("R_TypeDefs0002", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0003 {
            get {
                return ResourceManager.GetString("R_TypeDefs0003", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0004 {
            get {
                return ResourceManager.GetString("R_TypeDefs0004", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0005 {
            get {
                return ResourceManager.GetString("R_TypeDefs0005", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0006 {
            get {
                return ResourceManager.GetString("R_TypeDefs0006", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0007 {
            get {
                return ResourceManager.GetString("R_TypeDefs0007", resourceCulture);
            }
        }
        
        public static string R_TypeDefs0008 {
            get {
                return ResourceManager.GetString("R_TypeDefs0008", resourceCulture);
            }
        }
        
        public static string R_UserAuthentication0002 {
            get {
                return ResourceManager.GetString("R_UserAuthentication0002", resourceCulture);
            }
        }
        
        public static string R_UserAuthentication0003 {
            get {
                return ResourceManager.GetString("R_UserAuthentication0003", resourceCulture);
            }
        }
        
        public static string R_UserAuthentication0004 {
            get {
                return ResourceManager.GetString("R_UserAuthentication0004", resourceCulture);
            }
        }
        
        public static string R_UserAuthentication0005 {
            get {
                return ResourceManager.GetString("R_UserAuthentication0005", resourceCulture);
            }
        }
        
        public static string R_UserAuthentication0006 {
            get {
                return ResourceManager.GetString("R_UserAuthentication0006", resourceCulture);
            }
        }
        
        public static string R_UserManualForm0002 {
            get {
                return ResourceManager.GetString("R_UserManualForm0002", resourceCulture);
            }
        }
        
        public static string R_UtilizationForm0001 {
            get {
                return ResourceManager.GetString("R_UtilizationForm0001", resourceCulture);
            }
        }
        
        public static string R_UtilizationForm0002 {
            get {
                return ResourceManager.GetString("R_UtilizationForm0002", resourceCulture);
            }
        }
        
        public static string R_VcrPanel0001 {
            get {
                return ResourceManager.GetString("R_VcrPanel0001", resourceCulture);
            }
        }
        
        public static string R_VcrPanel0002 {
            get {
                return ResourceManager.GetString("R_VcrPanel0002", resourceCulture);
            }
        }
        
        public static string R_ViewerChildWindow0001 {
            get {
                return ResourceManager.GetString("R_ViewerChildWindow0001", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0001 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0001", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0002 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0002", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0003 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0003", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0004 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0004", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0005 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0005", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0006 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0006", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0007 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0007", resourceCulture);
            }
        }
        
        public static string R_VoxarImageBox0008 {
            get {
                return ResourceManager.GetString("R_VoxarImageBox0008", resourceCulture);
            }
        }
        
        public static string R_WorkListControl0003 {
            get {
                return ResourceManager.GetString("R_WorkListControl0003", resourceCulture);
            }
        }
        
        public static string R_WorkListControl0004 {
            get {
                return ResourceManager.GetString("R_WorkListControl0004", resourceCulture);
            }
        }
        
        public static string R_WorkListControl0005 {
            get {
                return ResourceManager.GetString("R_WorkListControl0005", resourceCulture);
            }
        }
        
        public static string R_WorkListControl0006 {
            get {
                return ResourceManager.GetString("R_WorkListControl0006", resourceCulture);
            }
        }
        
        public static string R_Workspace0001 {
            get {
                return ResourceManager.GetString("R_Workspace0001", resourceCulture);
            }
        }
        
        public static string R_Workspace0002 {
            get {
                return ResourceManager.GetString("R_Workspace0002", resourceCulture);
            }
        }
        
        public static string R_Workspace0003 {
            get {
                return ResourceManager.GetString("R_Workspace0003", resourceCulture);
            }
        }
        
        public static string R_Workspace0004 {
            get {
                return ResourceManager.GetString("R_Workspace0004", resourceCulture);
            }
        }
        
        public static string R_Workspace0005 {
            get {
                return ResourceManager.GetString("R_Workspace0005", resourceCulture);
            }
        }
        
        public static string R_Workspace0007 {
            get {
                return ResourceManager.GetString("R_Workspace0007", resourceCulture);
            }
        }
        
        public static string R_Workspace0008 {
            get {
                return ResourceManager.GetString("R_Workspace0008", resourceCulture);
            }
        }
        
        public static string R_XPPatientCDCreator0003 {
            get {
                return ResourceManager.GetString("R_XPPatientCDCreator0003", resourceCulture);
            }
        }
        
        public static string RefreshCacheFileCountCommandDescription {
            get {
                return ResourceManager.GetString("RefreshCacheFileCountCommandDescription", resourceCulture);
            }
        }
        
        public static string RefreshCacheFileCountCommandName {
            get {
                return ResourceManager.GetString("RefreshCacheFileCountCommandName", resourceCulture);
            }
        }
        
        public static string RefreshFiltersBackgroundTask0001 {
            get {
                return ResourceManager.GetString("RefreshFiltersBackgroundTask0001", resourceCulture);
            }
        }
        
        public static string RefreshStudiesCommandDescription {
            get {
                return ResourceManager.GetString("RefreshStudiesCommandDescription", resourceCulture);
            }
        }
        
        public static string RefreshStudiesCommandName {
            get {
                return ResourceManager.GetString("RefreshStudiesCommandName", resourceCulture);
            }
        }
        
        public static string RelatedStudiesControlName {
            get {
                return ResourceManager.GetString("RelatedStudiesControlName", resourceCulture);
            }
        }
        
        public static string RemoveAllDisplaySetPresentationGroupsCommandDescription {
            get {
                return ResourceManager.GetString("RemoveAllDisplaySetPresentationGroupsCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveAllDisplaySetPresentationGroupsCommandName {
            get {
                return ResourceManager.GetString("RemoveAllDisplaySetPresentationGroupsCommandName", resourceCulture);
            }
        }
        
        public static string RemoveAllDisplaySetsCommandDescription {
            get {
                return ResourceManager.GetString("RemoveAllDisplaySetsCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveAllDisplaySetsCommandName {
            get {
                return ResourceManager.GetString("RemoveAllDisplaySetsCommandName", resourceCulture);
            }
        }
        
        public static string RemoveAllImageBoxesCommandDescription {
            get {
                return ResourceManager.GetString("RemoveAllImageBoxesCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveAllImageBoxesCommandName {
            get {
                return ResourceManager.GetString("RemoveAllImageBoxesCommandName", resourceCulture);
            }
        }
        
        public static string RemoveDisplaySetCommandDescription {
            get {
                return ResourceManager.GetString("RemoveDisplaySetCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveDisplaySetCommandName {
            get {
                return ResourceManager.GetString("RemoveDisplaySetCommandName", resourceCulture);
            }
        }
        
        public static string RemoveDisplaySetPresentationGroupCommandDescription {
            get {
                return ResourceManager.GetString("RemoveDisplaySetPresentationGroupCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveDisplaySetPresentationGroupCommandName {
            get {
                return ResourceManager.GetString("RemoveDisplaySetPresentationGroupCommandName", resourceCulture);
            }
        }
        
        public static string RemoveImageBoxCommandDescription {
            get {
                return ResourceManager.GetString("RemoveImageBoxCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveImageBoxCommandName {
            get {
                return ResourceManager.GetString("RemoveImageBoxCommandName", resourceCulture);
            }
        }
        
        public static string RemoveStudyFromWorklistCommandDescription {
            get {
                return ResourceManager.GetString("RemoveStudyFromWorklistCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveStudyFromWorklistCommandName {
            get {
                return ResourceManager.GetString("RemoveStudyFromWorklistCommandName", resourceCulture);
            }
        }
        
        public static string RemoveStudyPresenterMapCommandDescription {
            get {
                return ResourceManager.GetString("RemoveStudyPresenterMapCommandDescription", resourceCulture);
            }
        }
        
        public static string RemoveStudyPresenterMapCommandName {
            get {
                return ResourceManager.GetString("RemoveStudyPresenterMapCommandName", resourceCulture);
            }
        }
        
        public static string ReportManagerError {
            get {
                return ResourceManager.GetString("ReportManagerError", resourceCulture);
            }
        }
        
        public static string ReportManagerGenericError {
            get {
                return ResourceManager.GetString("ReportManagerGenericError", resourceCulture);
            }
        }
        
        public static string ReportManagerNotConfigured {
            get {
                return ResourceManager.GetString("ReportManagerNotConfigured", resourceCulture);
            }
        }
        
        public static string ReportManagerNotConfiguredError {
            get {
                return ResourceManager.GetString("ReportManagerNotConfiguredError", resourceCulture);
            }
        }
        
        public static string RepositionDisplaySetPresentationGroupCommandDescription {
            get {
                return ResourceManager.GetString("RepositionDisplaySetPresentationGroupCommandDescription", resourceCulture);
            }
        }
        
        public static string RepositionDisplaySetPresentationGroupCommandName {
            get {
                return ResourceManager.GetString("RepositionDisplaySetPresentationGroupCommandName", resourceCulture);
            }
        }
        
        public static string RequiredDicomElementMissing {
            get {
                return ResourceManager.GetString("RequiredDicomElementMissing", resourceCulture);
            }
        }
        
        public static string ResetCountersCommandDescription {
            get {
                return ResourceManager.GetString("ResetCountersCommandDescription", resourceCulture);
            }
        }
        
        public static string ResetCountersCommandName {
            get {
                return ResourceManager.GetString("ResetCountersCommandName", resourceCulture);
            }
        }
        
        public static string RISInformationForm0001 {
            get {
                return ResourceManager.GetString("RISInformationForm0001", resourceCulture);
            }
        }
        
        public static string ROIOverTimeTitle {
            get {
                return ResourceManager.GetString("ROIOverTimeTitle", resourceCulture);
            }
        }
        
        public static string ROIOverTimeXLabel {
            get {
                return ResourceManager.GetString("ROIOverTimeXLabel", resourceCulture);
            }
        }
        
        public static string ROIOverTimeYLabel {
            get {
                return ResourceManager.GetString("ROIOverTimeYLabel", resourceCulture);
            }
        }
        
        public static string RoleLimitExceeded {
            get {
                return ResourceManager.GetString("RoleLimitExceeded", resourceCulture);
            }
        }
        
        public static string RouteDialog0001 {
            get {
                return ResourceManager.GetString("RouteDialog0001", resourceCulture);
            }
        }
        
        public static string RouteDialog0002 {
            get {
                return ResourceManager.GetString("RouteDialog0002", resourceCulture);
            }
        }
        
        public static string RouteDialog0003 {
            get {
                return ResourceManager.GetString("RouteDialog0003", resourceCulture);
            }
        }
        
        public static string RouteDialog0004 {
            get {
                return ResourceManager.GetString("RouteDialog0004", resourceCulture);
            }
        }
        
        public static string RouteDialog0005 {
            get {
                return ResourceManager.GetString("RouteDialog0005", resourceCulture);
            }
        }
        
        public static string RouteDialog0006 {
            get {
                return ResourceManager.GetString("RouteDialog0006", resourceCulture);
            }
        }
        
        public static string RouteDialog0007 {
            get {
                return ResourceManager.GetString("RouteDialog0007", resourceCulture);
            }
        }
        
        public static string RouteDialog0008 {
            get {
                return ResourceManager.GetString("RouteDialog0008", resourceCulture);
            }
        }
        
        public static string RouteDialog0009 {
            get {
                return ResourceManager.GetString("RouteDialog0009", resourceCulture);
            }
        }
        
        public static string RouteDialog0010 {
            get {
                return ResourceManager.GetString("RouteDialog0010", resourceCulture);
            }
        }
        
        public static string RouteDialog0011 {
            get {
                return ResourceManager.GetString("RouteDialog0011", resourceCulture);
            }
        }
        
        public static string RouteDialog0012 {
            get {
                return ResourceManager.GetString("RouteDialog0012", resourceCulture);
            }
        }
        
        public static string RouteDialog0013 {
            get {
                return ResourceManager.GetString("RouteDialog0013", resourceCulture);
            }
        }
        
        public static string RouteDialog0014 {
            get {
                return ResourceManager.GetString("RouteDialog0014", resourceCulture);
            }
        }
        
        public static string RSA0001 {
            get {
                return ResourceManager.GetString("RSA0001", resourceCulture);
            }
        }
        
        public static string RSA0002 {
            get {
                return ResourceManager.GetString("RSA0002", resourceCulture);
            }
        }
        
        public static string RSA0003 {
            get {
                return ResourceManager.GetString("RSA0003", resourceCulture);
            }
        }
        
        public static string RSA0004 {
            get {
                return ResourceManager.GetString("RSA0004", resourceCulture);
            }
        }
        
        public static string RSA0005 {
            get {
                return ResourceManager.GetString("RSA0005", resourceCulture);
            }
        }
        
        public static string RSA0006 {
            get {
                return ResourceManager.GetString("RSA0006", resourceCulture);
            }
        }
        
        public static string RSA0007 {
            get {
                return ResourceManager.GetString("RSA0007", resourceCulture);
            }
        }
        
        public static string RSA0008 {
            get {
                return ResourceManager.GetString("RSA0008", resourceCulture);
            }
        }
        
        public static string RSA0009 {
            get {
                return ResourceManager.GetString("RSA0009", resourceCulture);
            }
        }
        
        public static string RSA0010 {
            get {
                return ResourceManager.GetString("RSA0010", resourceCulture);
            }
        }
        
        public static string RSA0011 {
            get {
                return ResourceManager.GetString("RSA0011", resourceCulture);
            }
        }
        
        public static string RSA0012 {
            get {
                return ResourceManager.GetString("RSA0012", resourceCulture);
            }
        }
        
        public static string RSA0013 {
            get {
                return ResourceManager.GetString("RSA0013", resourceCulture);
            }
        }
        
        public static string RSA0014 {
            get {
                return ResourceManager.GetString("RSA0014", resourceCulture);
            }
        }
        
        public static string RSA0015 {
            get {
                return ResourceManager.GetString("RSA0015", resourceCulture);
            }
        }
        
        public static string RSA0016 {
            get {
                return ResourceManager.GetString("RSA0016", resourceCulture);
            }
        }
        
        public static string RSA0017 {
            get {
                return ResourceManager.GetString("RSA0017", resourceCulture);
            }
        }
        
        public static string RSA0018 {
            get {
                return ResourceManager.GetString("RSA0018", resourceCulture);
            }
        }
        
        public static string RSA0019 {
            get {
                return ResourceManager.GetString("RSA0019", resourceCulture);
            }
        }
        
        public static string RSA0020 {
            get {
                return ResourceManager.GetString("RSA0020", resourceCulture);
            }
        }
        
        public static string RSA0021 {
            get {
                return ResourceManager.GetString("RSA0021", resourceCulture);
            }
        }
        
        public static string RSA0022 {
            get {
                return ResourceManager.GetString("RSA0022", resourceCulture);
            }
        }
        
        public static string RSA0023 {
            get {
                return ResourceManager.GetString("RSA0023", resourceCulture);
            }
        }
        
        public static string RSA0024 {
            get {
                return ResourceManager.GetString("RSA0024", resourceCulture);
            }
        }
        
        public static string RSA0025 {
            get {
                return ResourceManager.GetString("RSA0025", resourceCulture);
            }
        }
        
        public static string RSA0026 {
            get {
                return ResourceManager.GetString("RSA0026", resourceCulture);
            }
        }
        
        public static string SameModality {
            get {
                return ResourceManager.GetString("SameModality", resourceCulture);
            }
        }
        
        public static string SameModalityWarning {
            get {
                return ResourceManager.GetString("SameModalityWarning", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveCurrentLayoutCommandDescription {
            get {
                return ResourceManager.GetString("SaveCurrentLayoutCommandDescription", resourceCulture);
            }
        }
        
        public static string SaveCurrentLayoutCommandName {
            get {
                return ResourceManager.GetString("SaveCurrentLayoutCommandName", resourceCulture);
            }
        }
        
        public static string SaveStudyGroupWaitDialogBody {
            get {
                return ResourceManager.GetString("SaveStudyGroupWaitDialogBody", resourceCulture);
            }
        }
        
        public static string SaveStudyGroupWaitDialogTitle {
            get {
                return ResourceManager.GetString("SaveStudyGroupWaitDialogTitle", resourceCulture);
            }
        }
        
        public static string SaveToFileLocation {
            get {
                return ResourceManager.GetString("SaveToFileLocation", resourceCulture);
            }
        }
        
        public static string Saving {
            get {
                return ResourceManager.GetString("Saving", resourceCulture);
            }
        }
        
        public static string SavingDefaultPreferences {
            get {
                return ResourceManager.GetString("SavingDefaultPreferences", resourceCulture);
            }
        }
        
        public static string SavingDefaultPreferencesFor {
            get {
                return ResourceManager.GetString("SavingDefaultPreferencesFor", resourceCulture);
            }
        }
        
        public static string SelectAllCommandDescription {
            get {
                return ResourceManager.GetString("SelectAllCommandDescription", resourceCulture);
            }
        }
        
        public static string SelectAllCommandName {
            get {
                return ResourceManager.GetString("SelectAllCommandName", resourceCulture);
            }
        }
        
        public static string SelectDisplaySetPresentationGroupByNumberCommandDescription {
            get {
                return ResourceManager.GetString("SelectDisplaySetPresentationGroupByNumberCommandDescription", resourceCulture);
            }
        }
        
        public static string SelectDisplaySetPresentationGroupByNumberCommandName {
            get {
                return ResourceManager.GetString("SelectDisplaySetPresentationGroupByNumberCommandName", resourceCulture);
            }
        }
        
        public static string SelectNextDisplaySetPresentationGroupCommandDescription {
            get {
                return ResourceManager.GetString("SelectNextDisplaySetPresentationGroupCommandDescription", resourceCulture);
            }
        }
        
        public static string SelectNextDisplaySetPresentationGroupCommandName {
            get {
                return ResourceManager.GetString("SelectNextDisplaySetPresentationGroupCommandName", resourceCulture);
            }
        }
        
        public static string SelectPreviousDisplaySetPresentationGroupCommandDescription {
            get {
                return ResourceManager.GetString("SelectPreviousDisplaySetPresentationGroupCommandDescription", resourceCulture);
            }
        }
        
        public static string SelectPreviousDisplaySetPresentationGroupCommandName {
            get {
                return ResourceManager.GetString("SelectPreviousDisplaySetPresentationGroupCommandName", resourceCulture);
            }
        }
        
        public static string SelectProfileForm0001 {
            get {
                return ResourceManager.GetString("SelectProfileForm0001", resourceCulture);
            }
        }
        
        public static string SelectSereisToFuse {
            get {
                return ResourceManager.GetString("SelectSereisToFuse", resourceCulture);
            }
        }
        
        public static string SelectSeriesForFusion {
            get {
                return ResourceManager.GetString("SelectSeriesForFusion", resourceCulture);
            }
        }
        
        public static string SelectSeriesToFuse {
            get {
                return ResourceManager.GetString("SelectSeriesToFuse", resourceCulture);
            }
        }
        
        public static string SeriesChooserDialog0001 {
            get {
                return ResourceManager.GetString("SeriesChooserDialog0001", resourceCulture);
            }
        }
        
        public static string SeriesControl0002 {
            get {
                return ResourceManager.GetString("SeriesControl0002", resourceCulture);
            }
        }
        
        public static string SeriesControl0003 {
            get {
                return ResourceManager.GetString("SeriesControl0003", resourceCulture);
            }
        }
        
        public static string SeriesControl0004 {
            get {
                return ResourceManager.GetString("SeriesControl0004", resourceCulture);
            }
        }
        
        public static string SeriesControl0005 {
            get {
                return ResourceManager.GetString("SeriesControl0005", resourceCulture);
            }
        }
        
        public static string SeriesControl0008 {
            get {
                return ResourceManager.GetString("SeriesControl0008", resourceCulture);
            }
        }
        
        public static string SeriesControl0009 {
            get {
                return ResourceManager.GetString("SeriesControl0009", resourceCulture);
            }
        }
        
        public static string SeriesControl0010 {
            get {
                return ResourceManager.GetString("SeriesControl0010", resourceCulture);
            }
        }
        
        public static string SeriesDescription {
            get {
                return ResourceManager.GetString("SeriesDescription", resourceCulture);
            }
        }
        
        public static string SeriesDocument0001 {
            get {
                return ResourceManager.GetString("SeriesDocument0001", resourceCulture);
            }
        }
        
        public static string SeriesDocument0002 {
            get {
                return ResourceManager.GetString("SeriesDocument0002", resourceCulture);
            }
        }
        
        public static string SeriesDocument0003 {
            get {
                return ResourceManager.GetString("SeriesDocument0003", resourceCulture);
            }
        }
        
        public static string SeriesDocument0004 {
            get {
                return ResourceManager.GetString("SeriesDocument0004", resourceCulture);
            }
        }
        
        public static string SeriesDocument0005 {
            get {
                return ResourceManager.GetString("SeriesDocument0005", resourceCulture);
            }
        }
        
        public static string SeriesDocument0006 {
            get {
                return ResourceManager.GetString("SeriesDocument0006", resourceCulture);
            }
        }
        
        public static string SeriesDocument0007 {
            get {
                return ResourceManager.GetString("SeriesDocument0007", resourceCulture);
            }
        }
        
        public static string SeriesDocument0008 {
            get {
                return ResourceManager.GetString("SeriesDocument0008", resourceCulture);
            }
        }
        
        public static string SeriesDocument0009 {
            get {
                return ResourceManager.GetString("SeriesDocument0009", resourceCulture);
            }
        }
        
        public static string SeriesDocument0010 {
            get {
                return ResourceManager.GetString("SeriesDocument0010", resourceCulture);
            }
        }
        
        public static string SeriesDocument0011 {
            get {
                return ResourceManager.GetString("SeriesDocument0011", resourceCulture);
            }
        }
        
        public static string SeriesDocument0012 {
            get {
                return ResourceManager.GetString("SeriesDocument0012", resourceCulture);
            }
        }
        
        public static string SeriesDocument0013 {
            get {
                return ResourceManager.GetString("SeriesDocument0013", resourceCulture);
            }
        }
        
        public static string SeriesDocument0014 {
            get {
                return ResourceManager.GetString("SeriesDocument0014", resourceCulture);
            }
        }
        
        public static string SeriesDocument0015 {
            get {
                return ResourceManager.GetString("SeriesDocument0015", resourceCulture);
            }
        }
        
        public static string SeriesDocument0016 {
            get {
                return ResourceManager.GetString("SeriesDocument0016", resourceCulture);
            }
        }
        
        public static string SeriesDocument0017 {
            get {
                return ResourceManager.GetString("SeriesDocument0017", resourceCulture);
            }
        }
        
        public static string SeriesDocument0018 {
            get {
                return ResourceManager.GetString("SeriesDocument0018", resourceCulture);
            }
        }

        public static string SeriesDocument0019 {
            get {
                return ResourceManager.GetString("SeriesDocument0019", resourceCulture);
            }
        }
        
        public static string SeriesDocument0020 {
            get {
                return ResourceManager.GetString("SeriesDocument0020", resourceCulture);
            }
        }
        
        public static string SeriesDocument0021 {
            get {
                return ResourceManager.GetString("SeriesDocument0021", resourceCulture);
            }
        }
        
        public static string SeriesDocument0022 {
            get {
                return ResourceManager.GetString("SeriesDocument0022", resourceCulture);
            }
        }
        
        public static string SeriesListControl0001 {
            get {
                return ResourceManager.GetString("SeriesListControl0001", resourceCulture);
            }
        }
        
        public static string SeriesListControl0002 {
            get {
                return ResourceManager.GetString("SeriesListControl0002", resourceCulture);
            }
        }
        
        public static string SeriesNumber {
            get {
                return ResourceManager.GetString("SeriesNumber", resourceCulture);
            }
        }
        
        public static string SeriesPickerForm0001 {
            get {
                return ResourceManager.GetString("SeriesPickerForm0001", resourceCulture);
            }
        }
        
        public static string SeriesPickerForm0002 {
            get {
                return ResourceManager.GetString("SeriesPickerForm0002", resourceCulture);
            }
        }
        
        public static string SeriesStudyPresenterDescription {
            get {
                return ResourceManager.GetString("SeriesStudyPresenterDescription", resourceCulture);
            }
        }
        
        public static string SeriesStudyPresenterName {
            get {
                return ResourceManager.GetString("SeriesStudyPresenterName", resourceCulture);
            }
        }
        
        public static string SessionExpired {
            get {
                return ResourceManager.GetString("SessionExpired", resourceCulture);
            }
        }
        
        public static string SetValueText {
            get {
                return ResourceManager.GetString("SetValueText", resourceCulture);
            }
        }
        
        public static string SetWindowLevelDialog0001 {
            get {
                return ResourceManager.GetString("SetWindowLevelDialog0001", resourceCulture);
            }
        }
        
        public static string SetWindowLevelDialog0002 {
            get {
                return ResourceManager.GetString("SetWindowLevelDialog0002", resourceCulture);
            }
        }
        
        public static string SetWindowLevelDialog0003 {
            get {
                return ResourceManager.GetString("SetWindowLevelDialog0003", resourceCulture);
            }
        }
        
        public static string ShuttingDownCardioProviders {
            get {
                return ResourceManager.GetString("ShuttingDownCardioProviders", resourceCulture);
            }
        }
        
        public static string ShuttingDownDatasource {
            get {
                return ResourceManager.GetString("ShuttingDownDatasource", resourceCulture);
            }
        }
        
        public static string ShuttingDownDatasourceConnections {
            get {
                return ResourceManager.GetString("ShuttingDownDatasourceConnections", resourceCulture);
            }
        }
        
        public static string ShuttingDownDictationProvider {
            get {
                return ResourceManager.GetString("ShuttingDownDictationProvider", resourceCulture);
            }
        }
        
        public static string SingleInstance0001 {
            get {
                return ResourceManager.GetString("SingleInstance0001", resourceCulture);
            }
        }
        
        public static string SingleStudyLayoutDefault {
            get {
                return ResourceManager.GetString("SingleStudyLayoutDefault", resourceCulture);
            }
        }
        
        public static string SingleStudyLayoutDefaultNoPermission {
            get {
                return ResourceManager.GetString("SingleStudyLayoutDefaultNoPermission", resourceCulture);
            }
        }
        
        public static string SlabThickness_ToolTip {
            get {
                return ResourceManager.GetString("SlabThickness_ToolTip", resourceCulture);
            }
        }
        
        public static string SlotManager0001 {
            get {
                return ResourceManager.GetString("SlotManager0001", resourceCulture);
            }
        }
        
        public static string SmoothingTypes_Cubic {
            get {
                return ResourceManager.GetString("SmoothingTypes_Cubic", resourceCulture);
            }
        }
        
        public static string SmoothingTypes_Default {
            get {
                return ResourceManager.GetString("SmoothingTypes_Default", resourceCulture);
            }
        }
        
        public static string SmoothingTypes_None {
            get {
                return ResourceManager.GetString("SmoothingTypes_None", resourceCulture);
            }
        }
        
        public static string SmoothingTypes_Sharp {
            get {
                return ResourceManager.GetString("SmoothingTypes_Sharp", resourceCulture);
            }
        }
        
        public static string SmoothingTypes_Smooth {
            get {
                return ResourceManager.GetString("SmoothingTypes_Smooth", resourceCulture);
            }
        }
    }
}
