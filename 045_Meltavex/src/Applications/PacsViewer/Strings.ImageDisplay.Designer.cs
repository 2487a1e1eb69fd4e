namespace Meltavex.Applications.PacsViewer {
    public partial class Strings {
        
        public static class StudyDocument {
            
            public static string StudyName {
                get {
                    return ResourceManager.GetString("StudyDocument_StudyName", resourceCulture);
                }
            }
            
            public static string ReadingPatientData {
                get {
                    return ResourceManager.GetString("StudyDocument_ReadingPatientData", resourceCulture);
                }
            }
            
            public static string IndexOutOfRange {
                get {
                    return ResourceManager.GetString("StudyDocument_IndexOutOfRange", resourceCulture);
                }
            }
            
            public static string SyncingImages {
                get {
                    return ResourceManager.GetString("StudyDocument_SyncingImages", resourceCulture);
                }
            }
            
            public static string NoSeries {
                get {
                    return ResourceManager.GetString("StudyDocument_NoSeries", resourceCulture);
                }
            }
            
            public static string PatientName {
                get {
                    return ResourceManager.GetString("StudyDocument_PatientName", resourceCulture);
                }
            }
            
            public static string PatientNameDetail {
                get {
                    return ResourceManager.GetString("StudyDocument_PatientNameDetail", resourceCulture);
                }
            }
            
            public static string SeriesNumberAndDescription {
                get {
                    return ResourceManager.GetString("StudyDocument_SeriesNumberAndDescription", resourceCulture);
                }
            }
            
            public static string StudyEnumerator {
                get {
                    return ResourceManager.GetString("StudyDocument_StudyEnumerator", resourceCulture);
                }
            }
        }
        
        public static class CriticalFindings {
            
            public static string CriticalFindingRetrievalFailure {
                get {
                    return ResourceManager.GetString("CriticalFindings_CriticalFindingRetrievalFailure", resourceCulture);
                }
            }
        }
    }
}
