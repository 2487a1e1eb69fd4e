namespace Meltavex.Pacs.StudyBrowserView.Resources {
    public class Strings {
        public static string GetString(string stringName) {
            if (!_localizedStrings.ContainsKey (stringName))
                return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ResourceManager.GetString (stringName);
            
            return _localizedStrings[stringName];
        }
        
        public static string Accession {
            get {
                if (!_localizedStrings.ContainsKey ("Accession"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Accession;
                
                return _localizedStrings["Accession"];
            }
        }
        
        public static string AccessionNumber {
            get {
                if (!_localizedStrings.ContainsKey ("AccessionNumber"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AccessionNumber;
                
                return _localizedStrings["AccessionNumber"];
            }
        }
        
        public static string Add {
            get {
                if (!_localizedStrings.ContainsKey ("Add"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Add;
                
                return _localizedStrings["Add"];
            }
        }
        
        public static string AddToWorklist {
            get {
                if (!_localizedStrings.ContainsKey ("AddToWorklist"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AddToWorklist;
                
                return _localizedStrings["AddToWorklist"];
            }
        }
        
        public static string AdvancedWorklists {
            get {
                if (!_localizedStrings.ContainsKey ("AdvancedWorklists"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AdvancedWorklists;
                
                return _localizedStrings["AdvancedWorklists"];
            }
        }
        
        public static string Agree {
            get {
                if (!_localizedStrings.ContainsKey ("Agree"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Agree;
                
                return _localizedStrings["Agree"];
            }
        }
        
        public static string All {
            get {
                if (!_localizedStrings.ContainsKey ("All"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.All;
                
                return _localizedStrings["All"];
            }
        }
        
        public static string AnatomicalArea {
            get {
                if (!_localizedStrings.ContainsKey ("AnatomicalArea"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AnatomicalArea;
                
                return _localizedStrings["AnatomicalArea"];
            }
        }
        
        public static string AnatomicLocation {
            get {
                if (!_localizedStrings.ContainsKey ("AnatomicLocation"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AnatomicLocation;
                
                return _localizedStrings["AnatomicLocation"];
            }
        }
        
        public static string ApplyNextHpMammoLayoutCmd {
            get {
                if (!_localizedStrings.ContainsKey ("ApplyNextHpMammoLayoutCmd"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ApplyNextHpMammoLayoutCmd;
                
                return _localizedStrings["ApplyNextHpMammoLayoutCmd"];
            }
        }
        
        public static string ApplyPreviousHpMammoLayoutCmd {
            get {
                if (!_localizedStrings.ContainsKey ("ApplyPreviousHpMammoLayoutCmd"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ApplyPreviousHpMammoLayoutCmd;
                
                return _localizedStrings["ApplyPreviousHpMammoLayoutCmd"];
            }
        }
        
        public static string Assign {
            get {
                if (!_localizedStrings.ContainsKey ("Assign"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Assign;
                
                return _localizedStrings["Assign"];
            }
        }
        
        public static string Assigned {
            get {
                if (!_localizedStrings.ContainsKey ("Assigned"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Assigned;
                
                return _localizedStrings["Assigned"];
            }
        }
        
        public static string AssignedTo {
            get {
                if (!_localizedStrings.ContainsKey ("AssignedTo"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AssignedTo;
                
                return _localizedStrings["AssignedTo"];
            }
        }
        
        public static string AssignedToDate {
            get {
                if (!_localizedStrings.ContainsKey ("AssignedToDate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AssignedToDate;
                
                return _localizedStrings["AssignedToDate"];
            }
        }
        
        public static string AssignedToMe {
            get {
                if (!_localizedStrings.ContainsKey ("AssignedToMe"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AssignedToMe;
                
                return _localizedStrings["AssignedToMe"];
            }
        }
        
        public static string AssignedWorklist {
            get {
                if (!_localizedStrings.ContainsKey ("AssignedWorklist"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AssignedWorklist;
                
                return _localizedStrings["AssignedWorklist"];
            }
        }
        
        public static string AssignToUser {
            get {
                if (!_localizedStrings.ContainsKey ("AssignToUser"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AssignToUser;
                
                return _localizedStrings["AssignToUser"];
            }
        }
        
        public static string AuthenticationFailed {
            get {
                if (!_localizedStrings.ContainsKey ("AuthenticationFailed"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AuthenticationFailed;
                
                return _localizedStrings["AuthenticationFailed"];
            }
        }
        
        public static string AutoLoadResults {
            get {
                if (!_localizedStrings.ContainsKey ("AutoLoadResults"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.AutoLoadResults;
                
                return _localizedStrings["AutoLoadResults"];
            }
        }
        
        public static string BirthDate {
            get {
                if (!_localizedStrings.ContainsKey ("BirthDate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.BirthDate;
                
                return _localizedStrings["BirthDate"];
            }
        }
        
        public static string Cancel {
            get {
                if (!_localizedStrings.ContainsKey ("Cancel"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Cancel;
                
                return _localizedStrings["Cancel"];
            }
        }
        
        public static string CancelUpper {
            get {
                if (!_localizedStrings.ContainsKey ("CancelUpper"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CancelUpper;
                
                return _localizedStrings["CancelUpper"];
            }
        }
        
        public static string ClassicTheme {
            get {
                if (!_localizedStrings.ContainsKey ("ClassicTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ClassicTheme;
                
                return _localizedStrings["ClassicTheme"];
            }
        }
        
        public static string ClearChecked {
            get {
                if (!_localizedStrings.ContainsKey ("ClearChecked"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ClearChecked;
                
                return _localizedStrings["ClearChecked"];
            }
        }
        
        public static string Close {
            get {
                if (!_localizedStrings.ContainsKey ("Close"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Close;
                
                return _localizedStrings["Close"];
            }
        }
        
        public static string Comments {
            get {
                if (!_localizedStrings.ContainsKey ("Comments"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Comments;
                
                return _localizedStrings["Comments"];
            }
        }
        
        public static string Compressed {
            get {
                if (!_localizedStrings.ContainsKey ("Compressed"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Compressed;
                
                return _localizedStrings["Compressed"];
            }
        }
        
        public static string Connected {
            get {
                if (!_localizedStrings.ContainsKey ("Connected"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Connected;
                
                return _localizedStrings["Connected"];
            }
        }
        
        public static string CopyRight {
            get {
                if (!_localizedStrings.ContainsKey ("CopyRight"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CopyRight;
                
                return _localizedStrings["CopyRight"];
            }
        }
        
        public static string CreateHpLayout {
            get {
                if (!_localizedStrings.ContainsKey ("CreateHpLayout"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CreateHpLayout;
                
                return _localizedStrings["CreateHpLayout"];
            }
        }
        
        public static string CreationDate {
            get {
                if (!_localizedStrings.ContainsKey ("CreationDate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CreationDate;
                
                return _localizedStrings["CreationDate"];
            }
        }
        
        public static string CriticalFindings {
            get {
                if (!_localizedStrings.ContainsKey ("CriticalFindings"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CriticalFindings;
                
                return _localizedStrings["CriticalFindings"];
            }
        }
        
        public static string CurrentUser {
            get {
                if (!_localizedStrings.ContainsKey ("CurrentUser"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CurrentUser;
                
                return _localizedStrings["CurrentUser"];
            }
        }
        
        public static string Custom {
            get {
                if (!_localizedStrings.ContainsKey ("Custom"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Custom;
                
                return _localizedStrings["Custom"];
            }
        }
        
        public static string Custom1 {
            get {
                if (!_localizedStrings.ContainsKey ("Custom1"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Custom1;
                
                return _localizedStrings["Custom1"];
            }
        }
        
        public static string Custom2 {
            get {
                if (!_localizedStrings.ContainsKey ("Custom2"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Custom2;
                
                return _localizedStrings["Custom2"];
            }
        }
        
        public static string Custom3 {
            get {
                if (!_localizedStrings.ContainsKey ("Custom3"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Custom3;
                
                return _localizedStrings["Custom3"];
            }
        }
        
        public static string DarkBlueTheme {
            get {
                if (!_localizedStrings.ContainsKey ("DarkBlueTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DarkBlueTheme;
                
                return _localizedStrings["DarkBlueTheme"];
            }
        }
        
        public static string DarkGrayTheme {
            get {
                if (!_localizedStrings.ContainsKey ("DarkGrayTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DarkGrayTheme;
                
                return _localizedStrings["DarkGrayTheme"];
            }
        }
        
        public static string DataSource {
            get {
                if (!_localizedStrings.ContainsKey ("DataSource"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DataSource;
                
                return _localizedStrings["DataSource"];
            }
        }
        
        public static string DataSources {
            get {
                if (!_localizedStrings.ContainsKey ("DataSources"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DataSources;
                
                return _localizedStrings["DataSources"];
            }
        }
        
        public static string Date {
            get {
                if (!_localizedStrings.ContainsKey ("Date"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Date;
                
                return _localizedStrings["Date"];
            }
        }
        
        public static string Delete {
            get {
                if (!_localizedStrings.ContainsKey ("Delete"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Delete;
                
                return _localizedStrings["Delete"];
            }
        }
        
        public static string DeleteWorklist {
            get {
                if (!_localizedStrings.ContainsKey ("DeleteWorklist"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DeleteWorklist;
                
                return _localizedStrings["DeleteWorklist"];
            }
        }
        
        public static string DeleteWorklistWarning {
            get {
                if (!_localizedStrings.ContainsKey ("DeleteWorklistWarning"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DeleteWorklistWarning;
                
                return _localizedStrings["DeleteWorklistWarning"];
            }
        }
        
        public static string Description {
            get {
                if (!_localizedStrings.ContainsKey ("Description"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Description;
                
                return _localizedStrings["Description"];
            }
        }
        
        public static string Difficulty {
            get {
                if (!_localizedStrings.ContainsKey ("Difficulty"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Difficulty;
                
                return _localizedStrings["Difficulty"];
            }
        }
        
        public static string Disagree {
            get {
                if (!_localizedStrings.ContainsKey ("Disagree"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Disagree;
                
                return _localizedStrings["Disagree"];
            }
        }
        
        public static string Disconnected {
            get {
                if (!_localizedStrings.ContainsKey ("Disconnected"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Disconnected;
                
                return _localizedStrings["Disconnected"];
            }
        }
        
        public static string Doctors {
            get {
                if (!_localizedStrings.ContainsKey ("Doctors"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Doctors;
                
                return _localizedStrings["Doctors"];
            }
        }
        
        public static string Documents {
            get {
                if (!_localizedStrings.ContainsKey ("Documents"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Documents;
                
                return _localizedStrings["Documents"];
            }
        }
        
        public static string DuplicateHpLayout {
            get {
                if (!_localizedStrings.ContainsKey ("DuplicateHpLayout"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DuplicateHpLayout;
                
                return _localizedStrings["DuplicateHpLayout"];
            }
        }
        
        public static string DuplicatesMenu {
            get {
                if (!_localizedStrings.ContainsKey ("DuplicatesMenu"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DuplicatesMenu;
                
                return _localizedStrings["DuplicatesMenu"];
            }
        }
        
        public static string Edit {
            get {
                if (!_localizedStrings.ContainsKey ("Edit"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Edit;
                
                return _localizedStrings["Edit"];
            }
        }
        
        public static string EditHpLayout {
            get {
                if (!_localizedStrings.ContainsKey ("EditHpLayout"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.EditHpLayout;
                
                return _localizedStrings["EditHpLayout"];
            }
        }
        
        public static string EditSavedFilters {
            get {
                if (!_localizedStrings.ContainsKey ("EditSavedFilters"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.EditSavedFilters;
                
                return _localizedStrings["EditSavedFilters"];
            }
        }
        
        public static string ERPhysician {
            get {
                if (!_localizedStrings.ContainsKey ("ERPhysician"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ERPhysician;
                
                return _localizedStrings["ERPhysician"];
            }
        }
        
        public static string ErrorLoadingImage {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorLoadingImage"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorLoadingImage;
                
                return _localizedStrings["ErrorLoadingImage"];
            }
        }
        
        public static string ErrorQueryingStudies {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorQueryingStudies"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorQueryingStudies;
                
                return _localizedStrings["ErrorQueryingStudies"];
            }
        }
        
        public static string ExtendQuery {
            get {
                if (!_localizedStrings.ContainsKey ("ExtendQuery"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ExtendQuery;
                
                return _localizedStrings["ExtendQuery"];
            }
        }
        
        public static string ExtendRelatedStudiesQuery {
            get {
                if (!_localizedStrings.ContainsKey ("ExtendRelatedStudiesQuery"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ExtendRelatedStudiesQuery;
                
                return _localizedStrings["ExtendRelatedStudiesQuery"];
            }
        }
        
        public static string External {
            get {
                if (!_localizedStrings.ContainsKey ("External"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.External;
                
                return _localizedStrings["External"];
            }
        }
        
        public static string Facility {
            get {
                if (!_localizedStrings.ContainsKey ("Facility"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Facility;
                
                return _localizedStrings["Facility"];
            }
        }
        
        public static string FillInWorklistName {
            get {
                if (!_localizedStrings.ContainsKey ("FillInWorklistName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.FillInWorklistName;
                
                return _localizedStrings["FillInWorklistName"];
            }
        }
        
        public static string FilteredStudies {
            get {
                if (!_localizedStrings.ContainsKey ("FilteredStudies"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.FilteredStudies;
                
                return _localizedStrings["FilteredStudies"];
            }
        }
        
        public static string Filters {
            get {
                if (!_localizedStrings.ContainsKey ("Filters"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Filters;
                
                return _localizedStrings["Filters"];
            }
        }
        
        public static string FirstName {
            get {
                if (!_localizedStrings.ContainsKey ("FirstName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.FirstName;
                
                return _localizedStrings["FirstName"];
            }
        }
        
        public static string Gender {
            get {
                if (!_localizedStrings.ContainsKey ("Gender"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Gender;
                
                return _localizedStrings["Gender"];
            }
        }
        
        public static string GroupBy {
            get {
                if (!_localizedStrings.ContainsKey ("GroupBy"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.GroupBy;
                
                return _localizedStrings["GroupBy"];
            }
        }
        
        public static string HangingProtocolLayouts {
            get {
                if (!_localizedStrings.ContainsKey ("HangingProtocolLayouts"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HangingProtocolLayouts;
                
                return _localizedStrings["HangingProtocolLayouts"];
            }
        }
        
        public static string HideHideable {
            get {
                if (!_localizedStrings.ContainsKey ("HideHideable"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HideHideable;
                
                return _localizedStrings["HideHideable"];
            }
        }
        
        public static string HPLayoutItemViewTooltipCineAutoStart {
            get {
                if (!_localizedStrings.ContainsKey ("HPLayoutItemViewTooltipCineAutoStart"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HPLayoutItemViewTooltipCineAutoStart;
                
                return _localizedStrings["HPLayoutItemViewTooltipCineAutoStart"];
            }
        }
        
        public static string HPLayoutItemViewToolTipCineInfo {
            get {
                if (!_localizedStrings.ContainsKey ("HPLayoutItemViewToolTipCineInfo"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HPLayoutItemViewToolTipCineInfo;
                
                return _localizedStrings["HPLayoutItemViewToolTipCineInfo"];
            }
        }
        
        public static string HPLayoutItemViewTooltipHeader {
            get {
                if (!_localizedStrings.ContainsKey ("HPLayoutItemViewTooltipHeader"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HPLayoutItemViewTooltipHeader;
                
                return _localizedStrings["HPLayoutItemViewTooltipHeader"];
            }
        }
        
        public static string HPLayoutItemViewToolTipImageView {
            get {
                if (!_localizedStrings.ContainsKey ("HPLayoutItemViewToolTipImageView"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.HPLayoutItemViewToolTipImageView;
                
                return _localizedStrings["HPLayoutItemViewToolTipImageView"];
            }
        }
        
        public static string ImageCount {
            get {
                if (!_localizedStrings.ContainsKey ("ImageCount"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ImageCount;
                
                return _localizedStrings["ImageCount"];
            }
        }
        
        public static string Indeterminate {
            get {
                if (!_localizedStrings.ContainsKey ("Indeterminate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Indeterminate;
                
                return _localizedStrings["Indeterminate"];
            }
        }
        
        public static string Institution {
            get {
                if (!_localizedStrings.ContainsKey ("Institution"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Institution;
                
                return _localizedStrings["Institution"];
            }
        }
        
        public static string KeyImages {
            get {
                if (!_localizedStrings.ContainsKey ("KeyImages"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.KeyImages;
                
                return _localizedStrings["KeyImages"];
            }
        }
        
        public static string Last12Hours {
            get {
                if (!_localizedStrings.ContainsKey ("Last12Hours"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last12Hours;
                
                return _localizedStrings["Last12Hours"];
            }
        }
        
        public static string Last15Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last15Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last15Days;
                
                return _localizedStrings["Last15Days"];
            }
        }
        
        public static string Last18Hours {
            get {
                if (!_localizedStrings.ContainsKey ("Last18Hours"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last18Hours;
                
                return _localizedStrings["Last18Hours"];
            }
        }
        
        public static string Last24Hours {
            get {
                if (!_localizedStrings.ContainsKey ("Last24Hours"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last24Hours;
                
                return _localizedStrings["Last24Hours"];
            }
        }
        
        public static string Last2Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last2Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last2Days;
                
                return _localizedStrings["Last2Days"];
            }
        }
        
        public static string Last30Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last30Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last30Days;
                
                return _localizedStrings["Last30Days"];
            }
        }
        
        public static string Last3Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last3Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last3Days;
                
                return _localizedStrings["Last3Days"];
            }
        }
        
        public static string Last3Hours {
            get {
                if (!_localizedStrings.ContainsKey ("Last3Hours"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last3Hours;
                
                return _localizedStrings["Last3Hours"];
            }
        }
        
        public static string Last7Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last7Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last7Days;
                
                return _localizedStrings["Last7Days"];
            }
        }
        
        public static string Last90Days {
            get {
                if (!_localizedStrings.ContainsKey ("Last90Days"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Last90Days;
                
                return _localizedStrings["Last90Days"];
            }
        }
        
        public static string LastName {
            get {
                if (!_localizedStrings.ContainsKey ("LastName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.LastName;
                
                return _localizedStrings["LastName"];
            }
        }
        
        public static string LightBlueTheme {
            get {
                if (!_localizedStrings.ContainsKey ("LightBlueTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.LightBlueTheme;
                
                return _localizedStrings["LightBlueTheme"];
            }
        }
        
        public static string Local {
            get {
                if (!_localizedStrings.ContainsKey ("Local"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Local;
                
                return _localizedStrings["Local"];
            }
        }
        
        public static string Login {
            get {
                if (!_localizedStrings.ContainsKey ("Login"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Login;
                
                return _localizedStrings["Login"];
            }
        }
        
        public static string LoginWarningMessage {
            get {
                if (!_localizedStrings.ContainsKey ("LoginWarningMessage"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.LoginWarningMessage;
                
                return _localizedStrings["LoginWarningMessage"];
            }
        }
        
        public static string ManageWorkflowHpMammoLayoutCmd {
            get {
                if (!_localizedStrings.ContainsKey ("ManageWorkflowHpMammoLayoutCmd"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ManageWorkflowHpMammoLayoutCmd;
                
                return _localizedStrings["ManageWorkflowHpMammoLayoutCmd"];
            }
        }
        
        public static string Modality {
            get {
                if (!_localizedStrings.ContainsKey ("Modality"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Modality;
                
                return _localizedStrings["Modality"];
            }
        }
        
        public static string ModifiedDate {
            get {
                if (!_localizedStrings.ContainsKey ("ModifiedDate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ModifiedDate;
                
                return _localizedStrings["ModifiedDate"];
            }
        }
        
        public static string Name {
            get {
                if (!_localizedStrings.ContainsKey ("Name"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Name;
                
                return _localizedStrings["Name"];
            }
        }
        
        public static string New {
            get {
                if (!_localizedStrings.ContainsKey ("New"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.New;
                
                return _localizedStrings["New"];
            }
        }
        
        public static string NewWorklist {
            get {
                if (!_localizedStrings.ContainsKey ("NewWorklist"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.NewWorklist;
                
                return _localizedStrings["NewWorklist"];
            }
        }
        
        public static string No {
            get {
                if (!_localizedStrings.ContainsKey ("No"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.No;
                
                return _localizedStrings["No"];
            }
        }
        
        public static string None {
            get {
                if (!_localizedStrings.ContainsKey ("None"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.None;
                
                return _localizedStrings["None"];
            }
        }
        
        public static string Notes {
            get {
                if (!_localizedStrings.ContainsKey ("Notes"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Notes;
                
                return _localizedStrings["Notes"];
            }
        }
        
        public static string OK {
            get {
                if (!_localizedStrings.ContainsKey ("OK"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OK;
                
                return _localizedStrings["OK"];
            }
        }
        
        public static string OneOrMoreFilesNotWritten {
            get {
                if (!_localizedStrings.ContainsKey ("OneOrMoreFilesNotWritten"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OneOrMoreFilesNotWritten;
                
                return _localizedStrings["OneOrMoreFilesNotWritten"];
            }
        }
        
        public static string Open {
            get {
                if (!_localizedStrings.ContainsKey ("Open"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Open;
                
                return _localizedStrings["Open"];
            }
        }
        
        public static string OpenInCurrentWorkspace {
            get {
                if (!_localizedStrings.ContainsKey ("OpenInCurrentWorkspace"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OpenInCurrentWorkspace;
                
                return _localizedStrings["OpenInCurrentWorkspace"];
            }
        }
        
        public static string OpenInDicomEditor {
            get {
                if (!_localizedStrings.ContainsKey ("OpenInDicomEditor"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OpenInDicomEditor;
                
                return _localizedStrings["OpenInDicomEditor"];
            }
        }
        
        public static string OpenInDicomViewer {
            get {
                if (!_localizedStrings.ContainsKey ("OpenInDicomViewer"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OpenInDicomViewer;
                
                return _localizedStrings["OpenInDicomViewer"];
            }
        }
        
        public static string OpenOld {
            get {
                if (!_localizedStrings.ContainsKey ("OpenOld"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OpenOld;
                
                return _localizedStrings["OpenOld"];
            }
        }
        
        public static string OrganSystem {
            get {
                if (!_localizedStrings.ContainsKey ("OrganSystem"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.OrganSystem;
                
                return _localizedStrings["OrganSystem"];
            }
        }
        
        public static string Other {
            get {
                if (!_localizedStrings.ContainsKey ("Other"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Other;
                
                return _localizedStrings["Other"];
            }
        }
        
        public static string Others {
            get {
                if (!_localizedStrings.ContainsKey ("Others"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Others;
                
                return _localizedStrings["Others"];
            }
        }
        
        public static string Password {
            get {
                if (!_localizedStrings.ContainsKey ("Password"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Password;
                
                return _localizedStrings["Password"];
            }
        }
        
        public static string PathologicCategory {
            get {
                if (!_localizedStrings.ContainsKey ("PathologicCategory"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PathologicCategory;
                
                return _localizedStrings["PathologicCategory"];
            }
        }
        
        public static string PathologicEntity {
            get {
                if (!_localizedStrings.ContainsKey ("PathologicEntity"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PathologicEntity;
                
                return _localizedStrings["PathologicEntity"];
            }
        }
        
        public static string Patient {
            get {
                if (!_localizedStrings.ContainsKey ("Patient"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Patient;
                
                return _localizedStrings["Patient"];
            }
        }
        
        public static string PatientGroup {
            get {
                if (!_localizedStrings.ContainsKey ("PatientGroup"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PatientGroup;
                
                return _localizedStrings["PatientGroup"];
            }
        }
        
        public static string PatientHistory {
            get {
                if (!_localizedStrings.ContainsKey ("PatientHistory"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PatientHistory;
                
                return _localizedStrings["PatientHistory"];
            }
        }
        
        public static string PatientHistoryAndPatientName {
            get {
                if (!_localizedStrings.ContainsKey ("PatientHistoryAndPatientName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PatientHistoryAndPatientName;
                
                return _localizedStrings["PatientHistoryAndPatientName"];
            }
        }
        
        public static string PatientHistoryWindow {
            get {
                if (!_localizedStrings.ContainsKey ("PatientHistoryWindow"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PatientHistoryWindow;
                
                return _localizedStrings["PatientHistoryWindow"];
            }
        }
        
        public static string PatientId {
            get {
                if (!_localizedStrings.ContainsKey ("PatientId"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PatientId;
                
                return _localizedStrings["PatientId"];
            }
        }
        
        public static string PeriwinkleTheme {
            get {
                if (!_localizedStrings.ContainsKey ("PeriwinkleTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PeriwinkleTheme;
                
                return _localizedStrings["PeriwinkleTheme"];
            }
        }
        
        public static string Physician {
            get {
                if (!_localizedStrings.ContainsKey ("Physician"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Physician;
                
                return _localizedStrings["Physician"];
            }
        }
        
        public static string PinkTheme {
            get {
                if (!_localizedStrings.ContainsKey ("PinkTheme"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PinkTheme;
                
                return _localizedStrings["PinkTheme"];
            }
        }
        
        public static string PleaseSelectSeriesForThePatientCD {
            get {
                if (!_localizedStrings.ContainsKey ("PleaseSelectSeriesForThePatientCD"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PleaseSelectSeriesForThePatientCD;
                
                return _localizedStrings["PleaseSelectSeriesForThePatientCD"];
            }
        }
        
        public static string PleaseSelectSingleStudyToOpen {
            get {
                if (!_localizedStrings.ContainsKey ("PleaseSelectSingleStudyToOpen"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PleaseSelectSingleStudyToOpen;
                
                return _localizedStrings["PleaseSelectSingleStudyToOpen"];
            }
        }
        
        public static string PreliminaryFindings {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryFindings"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryFindings;
                
                return _localizedStrings["PreliminaryFindings"];
            }
        }
        
        public static string PreliminaryFindingsUnsupported {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryFindingsUnsupported"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryFindingsUnsupported;
                
                return _localizedStrings["PreliminaryFindingsUnsupported"];
            }
        }
        
        public static string PreliminaryImpression {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryImpression"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryImpression;
                
                return _localizedStrings["PreliminaryImpression"];
            }
        }
        
        public static string PreliminaryImpressionActivity {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryImpressionActivity"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryImpressionActivity;
                
                return _localizedStrings["PreliminaryImpressionActivity"];
            }
        }
        
        public static string PreliminaryImpressionHeader {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryImpressionHeader"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryImpressionHeader;
                
                return _localizedStrings["PreliminaryImpressionHeader"];
            }
        }
        
        public static string PreliminaryImpressionResult {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryImpressionResult"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryImpressionResult;
                
                return _localizedStrings["PreliminaryImpressionResult"];
            }
        }
        
        public static string PreliminaryImpressions {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryImpressions"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryImpressions;
                
                return _localizedStrings["PreliminaryImpressions"];
            }
        }
        
        public static string PreliminaryRead {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryRead"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryRead;
                
                return _localizedStrings["PreliminaryRead"];
            }
        }
        
        public static string PreliminaryReadActivity {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryReadActivity"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryReadActivity;
                
                return _localizedStrings["PreliminaryReadActivity"];
            }
        }
        
        public static string PreliminaryReadResult {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryReadResult"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryReadResult;
                
                return _localizedStrings["PreliminaryReadResult"];
            }
        }
        
        public static string PreliminaryReportActivity {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryReportActivity"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryReportActivity;
                
                return _localizedStrings["PreliminaryReportActivity"];
            }
        }
        
        public static string PreliminaryReportResult {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryReportResult"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryReportResult;
                
                return _localizedStrings["PreliminaryReportResult"];
            }
        }
        
        public static string PreliminaryReports {
            get {
                if (!_localizedStrings.ContainsKey ("PreliminaryReports"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PreliminaryReports;
                
                return _localizedStrings["PreliminaryReports"];
            }
        }
        
        public static string PressSearchButtonToUpdateQuery {
            get {
                if (!_localizedStrings.ContainsKey ("PressSearchButtonToUpdateQuery"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.PressSearchButtonToUpdateQuery;
                
                return _localizedStrings["PressSearchButtonToUpdateQuery"];
            }
        }
        
        public static string Print {
            get {
                if (!_localizedStrings.ContainsKey ("Print"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Print;
                
                return _localizedStrings["Print"];
            }
        }
        
        public static string Priority {
            get {
                if (!_localizedStrings.ContainsKey ("Priority"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Priority;
                
                return _localizedStrings["Priority"];
            }
        }
        
        public static string ProcedureCodes {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureCodes"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureCodes;
                
                return _localizedStrings["ProcedureCodes"];
            }
        }
        
        public static string ProcedureStatus {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus;
                
                return _localizedStrings["ProcedureStatus"];
            }
        }
        
        public static string ProcedureStatus_ReportDictated {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ReportDictated"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ReportDictated;
                
                return _localizedStrings["ProcedureStatus_ReportDictated"];
            }
        }
        
        public static string ProcedureStatus_ReportFinalized {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ReportFinalized"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ReportFinalized;
                
                return _localizedStrings["ProcedureStatus_ReportFinalized"];
            }
        }
        
        public static string ProcedureStatus_ReportNeedsCorrection {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ReportNeedsCorrection"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ReportNeedsCorrection;
                
                return _localizedStrings["ProcedureStatus_ReportNeedsCorrection"];
            }
        }
        
        public static string ProcedureStatus_ReportSigned {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ReportSigned"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ReportSigned;
                
                return _localizedStrings["ProcedureStatus_ReportSigned"];
            }
        }
        
        public static string ProcedureStatus_ReportTranscribed {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ReportTranscribed"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ReportTranscribed;
                
                return _localizedStrings["ProcedureStatus_ReportTranscribed"];
            }
        }
        
        public static string ProcedureStatus_ScanComplete {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ScanComplete"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ScanComplete;
                
                return _localizedStrings["ProcedureStatus_ScanComplete"];
            }
        }
        
        public static string ProcedureStatus_ScanStarted {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_ScanStarted"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_ScanStarted;
                
                return _localizedStrings["ProcedureStatus_ScanStarted"];
            }
        }
        
        public static string ProcedureStatus_Unknown {
            get {
                if (!_localizedStrings.ContainsKey ("ProcedureStatus_Unknown"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ProcedureStatus_Unknown;
                
                return _localizedStrings["ProcedureStatus_Unknown"];
            }
        }
        
        public static string Quality {
            get {
                if (!_localizedStrings.ContainsKey ("Quality"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Quality;
                
                return _localizedStrings["Quality"];
            }
        }
        
        public static string Radiologist {
            get {
                if (!_localizedStrings.ContainsKey ("Radiologist"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Radiologist;
                
                return _localizedStrings["Radiologist"];
            }
        }
        
        public static string RadiologistProductivityDisplay {
            get {
                if (!_localizedStrings.ContainsKey ("RadiologistProductivityDisplay"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RadiologistProductivityDisplay;
                
                return _localizedStrings["RadiologistProductivityDisplay"];
            }
        }
        
        public static string ReferringPhysician {
            get {
                if (!_localizedStrings.ContainsKey ("ReferringPhysician"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ReferringPhysician;
                
                return _localizedStrings["ReferringPhysician"];
            }
        }
        
        public static string Refresh {
            get {
                if (!_localizedStrings.ContainsKey ("Refresh"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Refresh;
                
                return _localizedStrings["Refresh"];
            }
        }
        
        public static string RelatedProcedure {
            get {
                if (!_localizedStrings.ContainsKey ("RelatedProcedure"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RelatedProcedure;
                
                return _localizedStrings["RelatedProcedure"];
            }
        }
        
        public static string RelatedProcedureSameModality {
            get {
                if (!_localizedStrings.ContainsKey ("RelatedProcedureSameModality"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RelatedProcedureSameModality;
                
                return _localizedStrings["RelatedProcedureSameModality"];
            }
        }
        
        public static string RememberMe {
            get {
                if (!_localizedStrings.ContainsKey ("RememberMe"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RememberMe;
                
                return _localizedStrings["RememberMe"];
            }
        }
        
        public static string Remove {
            get {
                if (!_localizedStrings.ContainsKey ("Remove"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Remove;
                
                return _localizedStrings["Remove"];
            }
        }
        
        public static string RemoveAll {
            get {
                if (!_localizedStrings.ContainsKey ("RemoveAll"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RemoveAll;
                
                return _localizedStrings["RemoveAll"];
            }
        }
        
        public static string RemoveHpLayout {
            get {
                if (!_localizedStrings.ContainsKey ("RemoveHpLayout"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RemoveHpLayout;
                
                return _localizedStrings["RemoveHpLayout"];
            }
        }
        
        public static string Report {
            get {
                if (!_localizedStrings.ContainsKey ("Report"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Report;
                
                return _localizedStrings["Report"];
            }
        }
        
        public static string ResidentPhysician {
            get {
                if (!_localizedStrings.ContainsKey ("ResidentPhysician"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ResidentPhysician;
                
                return _localizedStrings["ResidentPhysician"];
            }
        }
        
        public static string RetrieveImages {
            get {
                if (!_localizedStrings.ContainsKey ("RetrieveImages"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RetrieveImages;
                
                return _localizedStrings["RetrieveImages"];
            }
        }
        
        public static string RetrievingImage {
            get {
                if (!_localizedStrings.ContainsKey ("RetrievingImage"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RetrievingImage;
                
                return _localizedStrings["RetrievingImage"];
            }
        }
        
        public static string ReviewComments {
            get {
                if (!_localizedStrings.ContainsKey ("ReviewComments"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ReviewComments;
                
                return _localizedStrings["ReviewComments"];
            }
        }
        
        public static string Reviewed {
            get {
                if (!_localizedStrings.ContainsKey ("Reviewed"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Reviewed;
                
                return _localizedStrings["Reviewed"];
            }
        }
        
        public static string RISInfo {
            get {
                if (!_localizedStrings.ContainsKey ("RISInfo"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.RISInfo;
                
                return _localizedStrings["RISInfo"];
            }
        }
        
        public static string SameModality {
            get {
                if (!_localizedStrings.ContainsKey ("SameModality"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SameModality;
                
                return _localizedStrings["SameModality"];
            }
        }
        
        public static string SameProcedure {
            get {
                if (!_localizedStrings.ContainsKey ("SameProcedure"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SameProcedure;
                
                return _localizedStrings["SameProcedure"];
            }
        }
        
        public static string Save {
            get {
                if (!_localizedStrings.ContainsKey ("Save"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Save;
                
                return _localizedStrings["Save"];
            }
        }
        
        public static string SavedFilters {
            get {
                if (!_localizedStrings.ContainsKey ("SavedFilters"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SavedFilters;
                
                return _localizedStrings["SavedFilters"];
            }
        }
        
        public static string SaveToDisk {
            get {
                if (!_localizedStrings.ContainsKey ("SaveToDisk"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SaveToDisk;
                
                return _localizedStrings["SaveToDisk"];
            }
        }
        
        public static string Search {
            get {
                if (!_localizedStrings.ContainsKey ("Search"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Search;
                
                return _localizedStrings["Search"];
            }
        }
        
        public static string SelectAll {
            get {
                if (!_localizedStrings.ContainsKey ("SelectAll"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SelectAll;
                
                return _localizedStrings["SelectAll"];
            }
        }
        
        public static string SelectSeriesTitle {
            get {
                if (!_localizedStrings.ContainsKey ("SelectSeriesTitle"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SelectSeriesTitle;
                
                return _localizedStrings["SelectSeriesTitle"];
            }
        }
        
        public static string SelectStudyToOpen {
            get {
                if (!_localizedStrings.ContainsKey ("SelectStudyToOpen"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SelectStudyToOpen;
                
                return _localizedStrings["SelectStudyToOpen"];
            }
        }
        
        public static string Series {
            get {
                if (!_localizedStrings.ContainsKey ("Series"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Series;
                
                return _localizedStrings["Series"];
            }
        }
        
        public static string SeriesID {
            get {
                if (!_localizedStrings.ContainsKey ("SeriesID"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SeriesID;
                
                return _localizedStrings["SeriesID"];
            }
        }
        
        public static string SeriesImages {
            get {
                if (!_localizedStrings.ContainsKey ("SeriesImages"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SeriesImages;
                
                return _localizedStrings["SeriesImages"];
            }
        }
        
        public static string SeriesImageViewModel_Description_Key_Images {
            get {
                if (!_localizedStrings.ContainsKey ("SeriesImageViewModel_Description_Key_Images"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SeriesImageViewModel_Description_Key_Images;
                
                return _localizedStrings["SeriesImageViewModel_Description_Key_Images"];
            }
        }
        
        public static string SeriesImageViewModel_DescriptionFormat {
            get {
                if (!_localizedStrings.ContainsKey ("SeriesImageViewModel_DescriptionFormat"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SeriesImageViewModel_DescriptionFormat;
                
                return _localizedStrings["SeriesImageViewModel_DescriptionFormat"];
            }
        }
        
        public static string SeriesUID {
            get {
                if (!_localizedStrings.ContainsKey ("SeriesUID"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SeriesUID;
                
                return _localizedStrings["SeriesUID"];
            }
        }
        
        public static string ServerInfo {
            get {
                if (!_localizedStrings.ContainsKey ("ServerInfo"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ServerInfo;
                
                return _localizedStrings["ServerInfo"];
            }
        }
        
        public static string ShowAll {
            get {
                if (!_localizedStrings.ContainsKey ("ShowAll"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ShowAll;
                
                return _localizedStrings["ShowAll"];
            }
        }
        
        public static string SimilarStudyDescription {
            get {
                if (!_localizedStrings.ContainsKey ("SimilarStudyDescription"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SimilarStudyDescription;
                
                return _localizedStrings["SimilarStudyDescription"];
            }
        }
        
        public static string SimilarStudyDescriptionSameModality {
            get {
                if (!_localizedStrings.ContainsKey ("SimilarStudyDescriptionSameModality"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SimilarStudyDescriptionSameModality;
                
                return _localizedStrings["SimilarStudyDescriptionSameModality"];
            }
        }
        
        public static string SiteCode {
            get {
                if (!_localizedStrings.ContainsKey ("SiteCode"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SiteCode;
                
                return _localizedStrings["SiteCode"];
            }
        }
        
        public static string Size {
            get {
                if (!_localizedStrings.ContainsKey ("Size"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Size;
                
                return _localizedStrings["Size"];
            }
        }
        
        public static string SlowConnection {
            get {
                if (!_localizedStrings.ContainsKey ("SlowConnection"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.SlowConnection;
                
                return _localizedStrings["SlowConnection"];
            }
        }
        
        public static string Status {
            get {
                if (!_localizedStrings.ContainsKey ("Status"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Status;
                
                return _localizedStrings["Status"];
            }
        }
        
        public static string Studies {
            get {
                if (!_localizedStrings.ContainsKey ("Studies"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Studies;
                
                return _localizedStrings["Studies"];
            }
        }
        
        public static string StudiesPerDataSource {
            get {
                if (!_localizedStrings.ContainsKey ("StudiesPerDataSource"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudiesPerDataSource;
                
                return _localizedStrings["StudiesPerDataSource"];
            }
        }
        
        public static string Study {
            get {
                if (!_localizedStrings.ContainsKey ("Study"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Study;
                
                return _localizedStrings["Study"];
            }
        }
        
        public static string StudyBrowserViewTitle {
            get {
                if (!_localizedStrings.ContainsKey ("StudyBrowserViewTitle"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyBrowserViewTitle;
                
                return _localizedStrings["StudyBrowserViewTitle"];
            }
        }
        
        public static string StudyDate {
            get {
                if (!_localizedStrings.ContainsKey ("StudyDate"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyDate;
                
                return _localizedStrings["StudyDate"];
            }
        }
        
        public static string StudyDescription {
            get {
                if (!_localizedStrings.ContainsKey ("StudyDescription"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyDescription;
                
                return _localizedStrings["StudyDescription"];
            }
        }
        
        public static string StudyID {
            get {
                if (!_localizedStrings.ContainsKey ("StudyID"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyID;
                
                return _localizedStrings["StudyID"];
            }
        }
        
        public static string StudyOfInterest {
            get {
                if (!_localizedStrings.ContainsKey ("StudyOfInterest"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyOfInterest;
                
                return _localizedStrings["StudyOfInterest"];
            }
        }
        
        public static string StudyPriority_High {
            get {
                if (!_localizedStrings.ContainsKey ("StudyPriority_High"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyPriority_High;
                
                return _localizedStrings["StudyPriority_High"];
            }
        }
        
        public static string StudyPriority_Low {
            get {
                if (!_localizedStrings.ContainsKey ("StudyPriority_Low"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyPriority_Low;
                
                return _localizedStrings["StudyPriority_Low"];
            }
        }
        
        public static string StudyPriority_Medium {
            get {
                if (!_localizedStrings.ContainsKey ("StudyPriority_Medium"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyPriority_Medium;
                
                return _localizedStrings["StudyPriority_Medium"];
            }
        }
        
        public static string StudyPriority_Routine {
            get {
                if (!_localizedStrings.ContainsKey ("StudyPriority_Routine"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyPriority_Routine;
                
                return _localizedStrings["StudyPriority_Routine"];
            }
        }
        
        public static string StudyPriority_Stat {
            get {
                if (!_localizedStrings.ContainsKey ("StudyPriority_Stat"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyPriority_Stat;
                
                return _localizedStrings["StudyPriority_Stat"];
            }
        }
        
        public static string StudyStatus_CheckedOut {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_CheckedOut"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_CheckedOut;
                
                return _localizedStrings["StudyStatus_CheckedOut"];
            }
        }
        
        public static string StudyStatus_Imported {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_Imported"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_Imported;
                
                return _localizedStrings["StudyStatus_Imported"];
            }
        }
        
        public static string StudyStatus_LockedForEdit {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_LockedForEdit"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_LockedForEdit;
                
                return _localizedStrings["StudyStatus_LockedForEdit"];
            }
        }
        
        public static string StudyStatus_New {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_New"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_New;
                
                return _localizedStrings["StudyStatus_New"];
            }
        }
        
        public static string StudyStatus_Reviewed {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_Reviewed"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_Reviewed;
                
                return _localizedStrings["StudyStatus_Reviewed"];
            }
        }
        
        public static string StudyStatus_Verified {
            get {
                if (!_localizedStrings.ContainsKey ("StudyStatus_Verified"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyStatus_Verified;
                
                return _localizedStrings["StudyStatus_Verified"];
            }
        }
        
        public static string StudyUID {
            get {
                if (!_localizedStrings.ContainsKey ("StudyUID"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StudyUID;
                
                return _localizedStrings["StudyUID"];
            }
        }
        
        public static string TeachingFile {
            get {
                if (!_localizedStrings.ContainsKey ("TeachingFile"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.TeachingFile;
                
                return _localizedStrings["TeachingFile"];
            }
        }
        
        public static string TeachingFiles {
            get {
                if (!_localizedStrings.ContainsKey ("TeachingFiles"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.TeachingFiles;
                
                return _localizedStrings["TeachingFiles"];
            }
        }
        
        public static string TimeFrames {
            get {
                if (!_localizedStrings.ContainsKey ("TimeFrames"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.TimeFrames;
                
                return _localizedStrings["TimeFrames"];
            }
        }
        
        public static string Today {
            get {
                if (!_localizedStrings.ContainsKey ("Today"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Today;
                
                return _localizedStrings["Today"];
            }
        }
        
        public static string UknownStatus {
            get {
                if (!_localizedStrings.ContainsKey ("UknownStatus"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UknownStatus;
                
                return _localizedStrings["UknownStatus"];
            }
        }
        
        public static string Unavailable {
            get {
                if (!_localizedStrings.ContainsKey ("Unavailable"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Unavailable;
                
                return _localizedStrings["Unavailable"];
            }
        }
        
        public static string UpperCaseFiles {
            get {
                if (!_localizedStrings.ContainsKey ("UpperCaseFiles"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UpperCaseFiles;
                
                return _localizedStrings["UpperCaseFiles"];
            }
        }
        
        public static string UpperCasePatients {
            get {
                if (!_localizedStrings.ContainsKey ("UpperCasePatients"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UpperCasePatients;
                
                return _localizedStrings["UpperCasePatients"];
            }
        }
        
        public static string UpperCaseReport {
            get {
                if (!_localizedStrings.ContainsKey ("UpperCaseReport"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UpperCaseReport;
                
                return _localizedStrings["UpperCaseReport"];
            }
        }
        
        public static string ServerIsUnavailble {
            get {
                if (!_localizedStrings.ContainsKey ("ServerIsUnavailble"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ServerIsUnavailble;
                
                return _localizedStrings["ServerIsUnavailble"];
            }
        }
        
        public static string UpperCaseStudies {
            get {
                if (!_localizedStrings.ContainsKey ("UpperCaseStudies"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UpperCaseStudies;
                
                return _localizedStrings["UpperCaseStudies"];
            }
        }
        
        public static string UserName {
            get {
                if (!_localizedStrings.ContainsKey ("UserName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UserName;
                
                return _localizedStrings["UserName"];
            }
        }
        
        public static string WorklistName {
            get {
                if (!_localizedStrings.ContainsKey ("WorklistName"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.WorklistName;
                
                return _localizedStrings["WorklistName"];
            }
        }
        
        public static string Yes {
            get {
                if (!_localizedStrings.ContainsKey ("Yes"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Yes;
                
                return _localizedStrings["Yes"];
            }
        }
        
        public static string Yesterday {
            get {
                if (!_localizedStrings.ContainsKey ("Yesterday"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Yesterday;
                
                return _localizedStrings["Yesterday"];
            }
        }
        
        public static string ErrorInitializingServer {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorInitializingServer"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorInitializingServer;
                
                return _localizedStrings["ErrorInitializingServer"];
            }
        }
        
        public static string ErrorReadingDataSetInfo {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingDataSetInfo"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingDataSetInfo;
                
                return _localizedStrings["ErrorReadingDataSetInfo"];
            }
        }
        
        public static string ErrorReadingFacilities {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingFacilities"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingFacilities;
                
                return _localizedStrings["ErrorReadingFacilities"];
            }
        }
        
        public static string ErrorReadingModalities {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingModalities"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingModalities;
                
                return _localizedStrings["ErrorReadingModalities"];
            }
        }
        
        public static string ErrorReadingPatientGroups {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingPatientGroups"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingPatientGroups;
                
                return _localizedStrings["ErrorReadingPatientGroups"];
            }
        }
        
        public static string ErrorReadingPatientStudies {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingPatientStudies"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingPatientStudies;
                
                return _localizedStrings["ErrorReadingPatientStudies"];
            }
        }
        
        public static string ErrorReadingSeries {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorReadingSeries"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorReadingSeries;
                
                return _localizedStrings["ErrorReadingSeries"];
            }
        }
        
        public static string FileExplorerErrorUnknown {
            get {
                if (!_localizedStrings.ContainsKey ("FileExplorerErrorUnknown"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.FileExplorerErrorUnknown;
                
                return _localizedStrings["FileExplorerErrorUnknown"];
            }
        }
        
        public static string FileExplorerErrorTitle {
            get {
                if (!_localizedStrings.ContainsKey ("FileExplorerErrorTitle"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.FileExplorerErrorTitle;
                
                return _localizedStrings["FileExplorerErrorTitle"];
            }
        }
        
        public static string ErrorConvertingFilter {
            get {
                if (!_localizedStrings.ContainsKey ("ErrorConvertingFilter"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ErrorConvertingFilter;
                
                return _localizedStrings["ErrorConvertingFilter"];
            }
        }
        
        public static string CantCreateTempDirectory {
            get {
                if (!_localizedStrings.ContainsKey ("CantCreateTempDirectory"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CantCreateTempDirectory;
                
                return _localizedStrings["CantCreateTempDirectory"];
            }
        }
        
        public static string CantCreateDirectory {
            get {
                if (!_localizedStrings.ContainsKey ("CantCreateDirectory"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.CantCreateDirectory;
                
                return _localizedStrings["CantCreateDirectory"];
            }
        }
        
        public static string DicomFileUpdateFailure {
            get {
                if (!_localizedStrings.ContainsKey ("DicomFileUpdateFailure"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DicomFileUpdateFailure;
                
                return _localizedStrings["DicomFileUpdateFailure"];
            }
        }
        
        public static string UnableToLaunchDicomEditor {
            get {
                if (!_localizedStrings.ContainsKey ("UnableToLaunchDicomEditor"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UnableToLaunchDicomEditor;
                
                return _localizedStrings["UnableToLaunchDicomEditor"];
            }
        }
        
        public static string UnableToLaunchDicomViewer {
            get {
                if (!_localizedStrings.ContainsKey ("UnableToLaunchDicomViewer"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UnableToLaunchDicomViewer;
                
                return _localizedStrings["UnableToLaunchDicomViewer"];
            }
        }
        
        public static string DicomViewerSingleSelectionSupportedError {
            get {
                if (!_localizedStrings.ContainsKey ("DicomViewerSingleSelectionSupportedError"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.DicomViewerSingleSelectionSupportedError;
                
                return _localizedStrings["DicomViewerSingleSelectionSupportedError"];
            }
        }
        
        public static string ZoomIn {
            get {
                if (!_localizedStrings.ContainsKey ("ZoomIn"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ZoomIn;
                
                return _localizedStrings["ZoomIn"];
            }
        }
        
        public static string ZoomOut {
            get {
                if (!_localizedStrings.ContainsKey ("ZoomOut"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ZoomOut;
                
                return _localizedStrings["ZoomOut"];
            }
        }
        
        public static string Copy {
            get {
                if (!_localizedStrings.ContainsKey ("Copy"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.Copy;
                
                return _localizedStrings["Copy"];
            }
        }
        
        public static string StorageType {
            get {
                if (!_localizedStrings.ContainsKey ("StorageType"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.StorageType;
                
                return _localizedStrings["StorageType"];
            }
        }
        
        public static string ImageNumber {
            get {
                if (!_localizedStrings.ContainsKey ("ImageNumber"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.ImageNumber;
                
                return _localizedStrings["ImageNumber"];
            }
        }
        
        public static string UnableToDetermineThatReportIsTheLatestVersion {
            get {
                if (!_localizedStrings.ContainsKey ("UnableToDetermineThatReportIsTheLatestVersion"))
                    return Meltavex.Pacs.StudyBrowserView.Resources.EnglishStrings.UnableToDetermineThatReportIsTheLatestVersion;
                
                return _localizedStrings["UnableToDetermineThatReportIsTheLatestVersion"];
            }
        }
        
        public static void UpdateLanguage(System.Globalization.CultureInfo currentUICulture, string currentDirectory) {
            string languageIso = currentUICulture.TwoLetterISOLanguageName;
            string localizedFileName = System.IO.Path.Combine(currentDirectory, languageIso, "Meltavex.Pacs.StudyBrowserView.Resources.dll");
            if (!System.IO.File.Exists(localizedFileName)) {
                System.Diagnostics.Trace.WriteLine (string.Format ("Warning: Could not load expected language DLL: '{0}'", System.IO.Path.Combine(currentDirectory, localizedFileName)));
                return;
            }
            
            System.Reflection.Assembly resourceAssembly = System.Reflection.Assembly.LoadFrom(localizedFileName);
            foreach (string resourceName in resourceAssembly.GetManifestResourceNames()) {
                System.Reflection.ManifestResourceInfo resourceInfo = resourceAssembly.GetManifestResourceInfo (resourceName);
                if (resourceInfo != null && (resourceInfo.ResourceLocation & System.Reflection.ResourceLocation.ContainedInAnotherAssembly) == 0) {
                    System.IO.Stream resourceStream = resourceAssembly.GetManifestResourceStream (resourceName);
                    if (resourceStream != null) {
                        using (System.Resources.ResourceReader reader = new System.Resources.ResourceReader (resourceStream)) {
                            foreach (System.Collections.DictionaryEntry field in reader) {
                                string key = field.Key.ToString();
                                string value = field.Value.ToString();
                                _localizedStrings[key] = value;
                            }
                        }
                    }
                }
            }
        }
        public Strings() {
        }
        private static readonly System.Collections.Generic.Dictionary<string, string> _localizedStrings = new System.Collections.Generic.Dictionary<string, string>();
    }
}
