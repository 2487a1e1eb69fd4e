namespace Meltavex.Applications.PacsViewer {
    public partial class Strings {
        
        public static string R_OptionsPageLabels0003 {
            get {
                return ResourceManager.GetString("R_OptionsPageLabels0003", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLabels0004 {
            get {
                return ResourceManager.GetString("R_OptionsPageLabels0004", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLabels0005 {
            get {
                return ResourceManager.GetString("R_OptionsPageLabels0005", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLabels0006 {
            get {
                return ResourceManager.GetString("R_OptionsPageLabels0006", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLabels0007 {
            get {
                return ResourceManager.GetString("R_OptionsPageLabels0007", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLexicon0001 {
            get {
                return ResourceManager.GetString("R_OptionsPageLexicon0001", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLexicon0002 {
            get {
                return ResourceManager.GetString("R_OptionsPageLexicon0002", resourceCulture);
            }
        }
        
        public static string R_OptionsPageLexicon0003 {
            get {
                return ResourceManager.GetString("R_OptionsPageLexicon0003", resourceCulture);
            }
        }
        
        public static string R_OptionsPageMouse0001 {
            get {
                return ResourceManager.GetString("R_OptionsPageMouse0001", resourceCulture);
            }
        }
        
        public static string R_OptionsPageMouse0002 {
            get {
                return ResourceManager.GetString("R_OptionsPageMouse0002", resourceCulture);
            }
        }
        
        public static string R_OptionsPageMouse0003 {
            get {
                return ResourceManager.GetString("R_OptionsPageMouse0003", resourceCulture);
            }
        }
        
        public static string R_OptionsPageMouse0004 {
            get {
                return ResourceManager.GetString("R_OptionsPageMouse0004", resourceCulture);
            }
        }
        
        public static string R_OptionsPagePlugins0001 {
            get {
                return ResourceManager.GetString("R_OptionsPagePlugins0001", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0021 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0021", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0022 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0022", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0023 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0023", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0024 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0024", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0025 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0025", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0026 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0026", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0027 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0027", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0028 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0028", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0029 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0029", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0030 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0030", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0031 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0031", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0032 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0032", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0033 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0033", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0034 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0034", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0035 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0035", resourceCulture);
            }
        }
        
        public static string R_PatientCDCreator0036 {
            get {
                return ResourceManager.GetString("R_PatientCDCreator0036", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0001 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0001", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0002 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0002", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0003 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0003", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0005 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0005", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0006 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0006", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0007 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0007", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0008 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0008", resourceCulture);
            }
        }
        
        public static string R_PatientHistoryForm0009 {
            get {
                return ResourceManager.GetString("R_PatientHistoryForm0009", resourceCulture);
            }
        }
        
        public static string R_PatientStudyItem0002 {
            get {
                return ResourceManager.GetString("R_PatientStudyItem0002", resourceCulture);
            }
        }
        
        public static string R_PatientStudyItem0003 {
            get {
                return ResourceManager.GetString("R_PatientStudyItem0003", resourceCulture);
            }
        }
        
        public static string R_PatientUSBCreator0001 {
            get {
                return ResourceManager.GetString("R_PatientUSBCreator0001", resourceCulture);
            }
        }
        
        public static string R_PatientUSBCreator0002 {
            get {
                return ResourceManager.GetString("R_PatientUSBCreator0002", resourceCulture);
            }
        }
        
        public static string R_PeerReviewForm0003 {
            get {
                return ResourceManager.GetString("R_PeerReviewForm0003", resourceCulture);
            }
        }
        
        public static string R_PeerReviewForm0004 {
            get {
                return ResourceManager.GetString("R_PeerReviewForm0004", resourceCulture);
            }
        }
        
        public static string R_Preferences0009 {
            get {
                return ResourceManager.GetString("R_Preferences0009", resourceCulture);
            }
        }
        
        public static string R_Preferences0010 {
            get {
                return ResourceManager.GetString("R_Preferences0010", resourceCulture);
            }
        }
        
        public static string R_Preferences0011 {
            get {
                return ResourceManager.GetString("R_Preferences0011", resourceCulture);
            }
        }
        
        public static string R_Preferences0012 {
            get {
                return ResourceManager.GetString("R_Preferences0012", resourceCulture);
            }
        }
        
        public static string R_Preferences0013 {
            get {
                return ResourceManager.GetString("R_Preferences0013", resourceCulture);
            }
        }
        
        public static string R_Preferences0014 {
            get {
                return ResourceManager.GetString("R_Preferences0014", resourceCulture);
            }
        }
        
        public static string R_Preferences0015 {
            get {
                return ResourceManager.GetString("R_Preferences0015", resourceCulture);
            }
        }
        
        public static string R_Preferences0016 {
            get {
                return ResourceManager.GetString("R_Preferences0016", resourceCulture);
            }
        }
        
        public static string R_Preferences0017 {
            get {
                return ResourceManager.GetString("R_Preferences0017", resourceCulture);
            }
        }
        
        public static string R_Preferences0018 {
            get {
                return ResourceManager.GetString("R_Preferences0018", resourceCulture);
            }
        }
        
        public static string R_PrimeraPatientCDCreator0006 {
            get {
                return ResourceManager.GetString("R_PrimeraPatientCDCreator0006", resourceCulture);
            }
        }
        
        public static string R_PrimeraPatientCDCreator0007 {
            get {
                return ResourceManager.GetString("R_PrimeraPatientCDCreator0007", resourceCulture);
            }
        }
        
        public static string R_PrintBackgroundTask0002 {
            get {
                return ResourceManager.GetString("R_PrintBackgroundTask0002", resourceCulture);
            }
        }
        
        public static string R_PrintBackgroundTask0003 {
            get {
                return ResourceManager.GetString("R_PrintBackgroundTask0003", resourceCulture);
            }
        }
        
        public static string R_PrintWizardChooseTypePage0001 {
            get {
                return ResourceManager.GetString("R_PrintWizardChooseTypePage0001", resourceCulture);
            }
        }
        
        public static string R_PrintWizardChooseTypePage0002 {
            get {
                return ResourceManager.GetString("R_PrintWizardChooseTypePage0002", resourceCulture);
            }
        }
        
        public static string R_PrintWizardFinalPage0001 {
            get {
                return ResourceManager.GetString("R_PrintWizardFinalPage0001", resourceCulture);
            }
        }
        
        public static string R_PrintWizardFinalPage0002 {
            get {
                return ResourceManager.GetString("R_PrintWizardFinalPage0002", resourceCulture);
            }
        }
        
        public static string R_PrintWizardFinalPage0003 {
            get {
                return ResourceManager.GetString("R_PrintWizardFinalPage0003", resourceCulture);
            }
        }
        
        public static string R_PrintWizardFinalPage0004 {
            get {
                return ResourceManager.GetString("R_PrintWizardFinalPage0004", resourceCulture);
            }
        }
        
        public static string R_PrintWizardFinalPage0005 {
            get {
                return ResourceManager.GetString("R_PrintWizardFinalPage0005", resourceCulture);
            }
        }
        
        public static string R_PrintWizardOptionsPage0001 {
            get {
                return ResourceManager.GetString("R_PrintWizardOptionsPage0001", resourceCulture);
            }
        }
        
        public static string R_PrintWizardOptionsPage0002 {
            get {
                return ResourceManager.GetString("R_PrintWizardOptionsPage0002", resourceCulture);
            }
        }
        
        public static string R_QCAForm0005 {
            get {
                return ResourceManager.GetString("R_QCAForm0005", resourceCulture);
            }
        }
        
        public static string R_QCAForm0006 {
            get {
                return ResourceManager.GetString("R_QCAForm0006", resourceCulture);
            }
        }
        
        public static string R_QCAForm0007 {
            get {
                return ResourceManager.GetString("R_QCAForm0007", resourceCulture);
            }
        }
        
        public static string R_QCAForm0008 {
            get {
                return ResourceManager.GetString("R_QCAForm0008", resourceCulture);
            }
        }
        
        public static string R_QCAForm0009 {
            get {
                return ResourceManager.GetString("R_QCAForm0009", resourceCulture);
            }
        }
        
        public static string R_QCAForm0010 {
            get {
                return ResourceManager.GetString("R_QCAForm0010", resourceCulture);
            }
        }
        
        public static string R_QCAForm0011 {
            get {
                return ResourceManager.GetString("R_QCAForm0011", resourceCulture);
            }
        }
        
        public static string R_QCAForm0012 {
            get {
                return ResourceManager.GetString("R_QCAForm0012", resourceCulture);
            }
        }
        
        public static string R_QCAForm0013 {
            get {
                return ResourceManager.GetString("R_QCAForm0013", resourceCulture);
            }
        }
        
        public static string R_QCAForm0014 {
            get {
                return ResourceManager.GetString("R_QCAForm0014", resourceCulture);
            }
        }
        
        public static string R_QCAForm0015 {
            get {
                return ResourceManager.GetString("R_QCAForm0015", resourceCulture);
            }
        }
        
        public static string R_QCAForm0016 {
            get {
                return ResourceManager.GetString("R_QCAForm0016", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0006 {
            get {
                return ResourceManager.GetString("R_QLVAForm0006", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0007 {
            get {
                return ResourceManager.GetString("R_QLVAForm0007", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0008 {
            get {
                return ResourceManager.GetString("R_QLVAForm0008", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0009 {
            get {
                return ResourceManager.GetString("R_QLVAForm0009", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0010 {
            get {
                return ResourceManager.GetString("R_QLVAForm0010", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0011 {
            get {
                return ResourceManager.GetString("R_QLVAForm0011", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0012 {
            get {
                return ResourceManager.GetString("R_QLVAForm0012", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0013 {
            get {
                return ResourceManager.GetString("R_QLVAForm0013", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0014 {
            get {
                return ResourceManager.GetString("R_QLVAForm0014", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0015 {
            get {
                return ResourceManager.GetString("R_QLVAForm0015", resourceCulture);
            }
        }
        
        public static string R_QLVAForm0016 {
            get {
                return ResourceManager.GetString("R_QLVAForm0016", resourceCulture);
            }
        }
        
        public static string R_RefreshFiltersBackgroundTask0002 {
            get {
                return ResourceManager.GetString("R_RefreshFiltersBackgroundTask0002", resourceCulture);
            }
        }
        
        public static string R_RenderingProviders0001 {
            get {
                return ResourceManager.GetString("R_RenderingProviders0001", resourceCulture);
            }
        }
        
        public static string R_ReportWorkflowMgrForm0001 {
            get {
                return ResourceManager.GetString("R_ReportWorkflowMgrForm0001", resourceCulture);
            }
        }
        
        public static string R_ReportWorkflowMgrForm0002 {
            get {
                return ResourceManager.GetString("R_ReportWorkflowMgrForm0002", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledCombo0001 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledCombo0001", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledDateRangeCombo0002 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledDateRangeCombo0002", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledDateRangeCombo0003 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledDateRangeCombo0003", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledDateRangeCombo0004 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledDateRangeCombo0004", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledModalityCombo0001 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledModalityCombo0001", resourceCulture);
            }
        }
        
        public static string R_ResizableLabeledWorklistCombo0001 {
            get {
                return ResourceManager.GetString("R_ResizableLabeledWorklistCombo0001", resourceCulture);
            }
        }
        
        public static string R_RISInformationForm0001 {
            get {
                return ResourceManager.GetString("R_RISInformationForm0001", resourceCulture);
            }
        }
        
        public static string R_SelectProfileForm0002 {
            get {
                return ResourceManager.GetString("R_SelectProfileForm0002", resourceCulture);
            }
        }
        
        public static string R_SelectRoleForm0001 {
            get {
                return ResourceManager.GetString("R_SelectRoleForm0001", resourceCulture);
            }
        }
        
        public static string R_SeriesChooserDialog0002 {
            get {
                return ResourceManager.GetString("R_SeriesChooserDialog0002", resourceCulture);
            }
        }
        
        public static string R_SeriesChooserDialog0003 {
            get {
                return ResourceManager.GetString("R_SeriesChooserDialog0003", resourceCulture);
            }
        }
        
        public static string R_SeriesControl0011 {
            get {
                return ResourceManager.GetString("R_SeriesControl0011", resourceCulture);
            }
        }
        
        public static string R_SeriesControl0012 {
            get {
                return ResourceManager.GetString("R_SeriesControl0012", resourceCulture);
            }
        }
        
        public static string R_SeriesControl0013 {
            get {
                return ResourceManager.GetString("R_SeriesControl0013", resourceCulture);
            }
        }
        
        public static string R_SeriesControl0014 {
            get {
                return ResourceManager.GetString("R_SeriesControl0014", resourceCulture);
            }
        }
        
        public static string R_SeriesControl0015 {
            get {
                return ResourceManager.GetString("R_SeriesControl0015", resourceCulture);
            }
        }
        
        public static string R_SeriesDisplayManager0001 {
            get {
                return ResourceManager.GetString("R_SeriesDisplayManager0001", resourceCulture);
            }
        }
        
        public static string R_SeriesDisplayManager0002 {
            get {
                return ResourceManager.GetString("R_SeriesDisplayManager0002", resourceCulture);
            }
        }
        
        public static string R_SeriesDisplayManager0003 {
            get {
                return ResourceManager.GetString("R_SeriesDisplayManager0003", resourceCulture);
            }
        }
        
        public static string R_SeriesDisplayManager0004 {
            get {
                return ResourceManager.GetString("R_SeriesDisplayManager0004", resourceCulture);
            }
        }
        
        public static string R_SeriesDisplayManager0005 {
            get {
                return ResourceManager.GetString("R_SeriesDisplayManager0005", resourceCulture);
            }
        }
        
        public static string R_SeriesDocument0023 {
            get {
                return ResourceManager.GetString("R_SeriesDocument0023", resourceCulture);
            }
        }
        
        public static string R_SeriesDocument0024 {
            get {
                return ResourceManager.GetString("R_SeriesDocument0024", resourceCulture);
            }
        }
        
        public static string R_SeriesDocument0025 {
            get {
                return ResourceManager.GetString("R_SeriesDocument0025", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0003 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0003", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0004 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0004", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0005 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0005", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0006 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0006", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0007 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0007", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0008 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0008", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0009 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0009", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0010 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0010", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0011 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0011", resourceCulture);
            }
        }
        
        public static string R_SeriesListControl0012 {
            get {
                return ResourceManager.GetString("R_SeriesListControl0012", resourceCulture);
            }
        }
        
        public static string R_SingleImageFinding0001 {
            get {
                return ResourceManager.GetString("R_SingleImageFinding0001", resourceCulture);
            }
        }
        
        public static string R_SingleInstance0002 {
            get {
                return ResourceManager.GetString("R_SingleInstance0002", resourceCulture);
            }
        }
        
        public static string R_SpineLabelForm0001 {
            get {
                return ResourceManager.GetString("R_SpineLabelForm0001", resourceCulture);
            }
        }
        
        public static string R_SpineLabelForm0002 {
            get {
                return ResourceManager.GetString("R_SpineLabelForm0002", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0001 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0001", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0002 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0002", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0003 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0003", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0004 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0004", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0005 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0005", resourceCulture);
            }
        }
        
        public static string R_SpineLabelingOptionsForm0006 {
            get {
                return ResourceManager.GetString("R_SpineLabelingOptionsForm0006", resourceCulture);
            }
        }
        
        public static string R_StatisticsQueryBackgroundTask0001 {
            get {
                return ResourceManager.GetString("R_StatisticsQueryBackgroundTask0001", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0019 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0019", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0020 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0020", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0021 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0021", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0022 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0022", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0023 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0023", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0024 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0024", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0025 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0025", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0026 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0026", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0027 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0027", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0028 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0028", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0029 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0029", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0030 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0030", resourceCulture);
            }
        }
        
        public static string R_StudyBrowserControl0031 {
            get {
                return ResourceManager.GetString("R_StudyBrowserControl0031", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0001 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0001", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0002 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0002", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0003 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0003", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0004 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0004", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0005 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0005", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0006 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0006", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0007 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0007", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0008 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0008", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0009 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0009", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0010 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0010", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0011 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0011", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0012 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0012", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0013 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0013", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0014 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0014", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0015 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0015", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0016 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0016", resourceCulture);
            }
        }
        
        public static string R_StudyDisplayPanel0017 {
            get {
                return ResourceManager.GetString("R_StudyDisplayPanel0017", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0005 {
            get {
                return ResourceManager.GetString("R_StudyDocument0005", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0010 {
            get {
                return ResourceManager.GetString("R_StudyDocument0010", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0011 {
            get {
                return ResourceManager.GetString("R_StudyDocument0011", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0012 {
            get {
                return ResourceManager.GetString("R_StudyDocument0012", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0013 {
            get {
                return ResourceManager.GetString("R_StudyDocument0013", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0014 {
            get {
                return ResourceManager.GetString("R_StudyDocument0014", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0015 {
            get {
                return ResourceManager.GetString("R_StudyDocument0015", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0016 {
            get {
                return ResourceManager.GetString("R_StudyDocument0016", resourceCulture);
            }
        }
        
        public static string R_StudyDocument0017 {
            get {
                return ResourceManager.GetString("R_StudyDocument0017", resourceCulture);
            }
        }
        
        public static string R_StudyFindingsRecordForm0001 {
            get {
                return ResourceManager.GetString("R_StudyFindingsRecordForm0001", resourceCulture);
            }
        }
        
        public static string R_StudyForm0011 {
            get {
                return ResourceManager.GetString("R_StudyForm0011", resourceCulture);
            }
        }
        
        public static string R_StudyForm0013 {
            get {
                return ResourceManager.GetString("R_StudyForm0013", resourceCulture);
            }
        }
        
        public static string R_StudyForm0014 {
            get {
                return ResourceManager.GetString("R_StudyForm0014", resourceCulture);
            }
        }
        
        public static string R_StudyForm0015 {
            get {
                return ResourceManager.GetString("R_StudyForm0015", resourceCulture);
            }
        }
        
        public static string R_StudyForm0017 {
            get {
                return ResourceManager.GetString("R_StudyForm0017", resourceCulture);
            }
        }
        
        public static string R_StudyForm0018 {
            get {
                return ResourceManager.GetString("R_StudyForm0018", resourceCulture);
            }
        }
        
        public static string R_StudyForm0019 {
            get {
                return ResourceManager.GetString("R_StudyForm0019", resourceCulture);
            }
        }
        
        public static string R_StudyForm0020 {
            get {
                return ResourceManager.GetString("R_StudyForm0020", resourceCulture);
            }
        }
        
        public static string R_StudyForm0021 {
            get {
                return ResourceManager.GetString("R_StudyForm0021", resourceCulture);
            }
        }
        
        public static string R_StudyForm0022 {
            get {
                return ResourceManager.GetString("R_StudyForm0022", resourceCulture);
            }
        }
        
        public static string R_StudyForm0023 {
            get {
                return ResourceManager.GetString("R_StudyForm0023", resourceCulture);
            }
        }
        
        public static string R_StudyForm0024 {
            get {
                return ResourceManager.GetString("R_StudyForm0024", resourceCulture);
            }
        }
        
        public static string R_StudyForm0025 {
            get {
                return ResourceManager.GetString("R_StudyForm0025", resourceCulture);
            }
        }
        
        public static string R_StudyForm0026 {
            get {
                return ResourceManager.GetString("R_StudyForm0026", resourceCulture);
            }
        }
        
        public static string R_StudyForm0027 {
            get {
                return ResourceManager.GetString("R_StudyForm0027", resourceCulture);
            }
        }
        
        public static string R_StudyForm0028 {
            get {
                return ResourceManager.GetString("R_StudyForm0028", resourceCulture);
            }
        }
        
        public static string R_StudyForm0029 {
            get {
                return ResourceManager.GetString("R_StudyForm0029", resourceCulture);
            }
        }
        
        public static string R_StudyForm0030 {
            get {
                return ResourceManager.GetString("R_StudyForm0030", resourceCulture);
            }
        }
        
        public static string R_StudyForm0031 {
            get {
                return ResourceManager.GetString("R_StudyForm0031", resourceCulture);
            }
        }
        
        public static string R_StudyForm0032 {
            get {
                return ResourceManager.GetString("R_StudyForm0032", resourceCulture);
            }
        }
        
        public static string R_StudyGroup0001 {
            get {
                return ResourceManager.GetString("R_StudyGroup0001", resourceCulture);
            }
        }
        
        public static string R_StudyGroup0002 {
            get {
                return ResourceManager.GetString("R_StudyGroup0002", resourceCulture);
            }
        }
        
        public static string R_StudyGroup0003 {
            get {
                return ResourceManager.GetString("R_StudyGroup0003", resourceCulture);
            }
        }
        
        public static string R_StudyListControl0005 {
            get {
                return ResourceManager.GetString("R_StudyListControl0005", resourceCulture);
            }
        }
        
        public static string R_StudyLoader0003 {
            get {
                return ResourceManager.GetString("R_StudyLoader0003", resourceCulture);
            }
        }
        
        public static string R_StudyQueryBackgroundTask0003 {
            get {
                return ResourceManager.GetString("R_StudyQueryBackgroundTask0003", resourceCulture);
            }
        }
        
        public static string R_StudyQueryBackgroundTask0004 {
            get {
                return ResourceManager.GetString("R_StudyQueryBackgroundTask0004", resourceCulture);
            }
        }
        
        public static string R_StudyQueryBackgroundTask0005 {
            get {
                return ResourceManager.GetString("R_StudyQueryBackgroundTask0005", resourceCulture);
            }
        }
        
        public static string R_StudyQueryBackgroundTask0006 {
            get {
                return ResourceManager.GetString("R_StudyQueryBackgroundTask0006", resourceCulture);
            }
        }
    }
}
