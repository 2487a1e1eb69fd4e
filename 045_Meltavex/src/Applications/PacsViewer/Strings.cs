/*
 * Exposes localized text as public static read-only properties, each of which looks up one entry
 * by a fixed key through the shared ResourceManager, using the culture held in resourceCulture.
 * Nothing is stored here, so every read does a fresh lookup and returns whatever the resource data
 * and culture give at that moment. All properties share the same ResourceManager and
 * resourceCulture, so one culture setting governs every string at once. Callers use the property
 * name, but the lookup depends only on the quoted key. That key must stay matched with an entry in
 * the resource data, or the getter yields no text.
 */
namespace Meltavex.Applications.PacsViewer {
    public partial class Strings {
        
        /// <summary>
        /// The property has no setter, so this text can only change by editing the resource entry
        /// stored under PaperPrintJob0002. Nothing in this class can assign it.
        /// </summary>
        public static string PaperPrintJob0002 {
            get {
                // GetString returns null when the key cannot be found in any resource set it
                // searches. A caller that concatenates, measures or displays this value must
                // therefore allow for null.
                return ResourceManager.GetString("PaperPrintJob0002", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key passed to GetString is spelled the same as the property. Renaming only the
        /// property keeps the lookup working. Changing only the quoted key, without renaming the
        /// resource entry to match, makes the getter come back null.
        /// </summary>
        public static string PatientCDCreator_AddFile {
            get {
                return ResourceManager.GetString("PatientCDCreator_AddFile", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup falls back through parent cultures. For example, if resourceCulture is de-AT
        /// and only a de entry exists under PatientCDCreator_BurnComplete, GetString goes from
        /// de-AT to de and returns the German text. If neither exists, it returns the
        /// neutral-culture text.
        /// </summary>
        public static string PatientCDCreator_BurnComplete {
            get {
                return ResourceManager.GetString("PatientCDCreator_BurnComplete", resourceCulture);
            }
        }
        
        /// <summary>
        /// When resourceCulture is null, GetString uses the calling thread's current UI culture.
        /// Two threads with different UI cultures can therefore read different text from this same
        /// property.
        /// </summary>
        public static string PatientCDCreator_BurnProgress {
            get {
                return ResourceManager.GetString("PatientCDCreator_BurnProgress", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read repeats the lookup instead of keeping the string in a field. ResourceManager
        /// caches the resource sets it has already loaded, so repeated reads do not reload the
        /// resource data from scratch.
        /// </summary>
        public static string PatientCDCreator_DriveNotReadyYet {
            get {
                return ResourceManager.GetString("PatientCDCreator_DriveNotReadyYet", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter is static and needs no Strings instance, so any code that can see the class
        /// can read this text at any point, including before any window is created.
        /// </summary>
        public static string PatientCDCreator_Finalizing {
            get {
                return ResourceManager.GetString("PatientCDCreator_Finalizing", resourceCulture);
            }
        }
        
        /// <summary>
        /// A caller that saves the returned string keeps the text of the culture active at that
        /// moment. To show a culture change made later, the caller must read the property again
        /// rather than reuse the saved copy.
        /// </summary>
        public static string PatientCDCreator_FormattingMedia {
            get {
                return ResourceManager.GetString("PatientCDCreator_FormattingMedia", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the entry under this key holds an object that is not a string, GetString throws
        /// InvalidOperationException instead of converting it. The resource must therefore stay a
        /// plain string entry.
        /// </summary>
        public static string PatientCDCreator_IMAPI2NotInstalled {
            get {
                return ResourceManager.GetString("PatientCDCreator_IMAPI2NotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        /// Failure modes differ by cause. A key missing from the resources gives null. No usable
        /// resource set for the neutral culture makes GetString throw
        /// MissingManifestResourceException, which surfaces at this read.
        /// </summary>
        public static string PatientCDCreator_InitializingHardware {
            get {
                return ResourceManager.GetString("PatientCDCreator_InitializingHardware", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key matching is case-sensitive unless IgnoreCase is set on the shared ResourceManager.
        /// Under the default, an entry named patientcdcreator_noblankdisc would not satisfy this
        /// lookup.
        /// </summary>
        public static string PatientCDCreator_NoBlankDisc {
            get {
                return ResourceManager.GetString("PatientCDCreator_NoBlankDisc", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup runs only when the getter is called. A wrong or absent entry therefore shows
        /// up where the text is first used, not when the application starts.
        /// </summary>
        public static string PatientCDCreator_OptimizingLaser {
            get {
                return ResourceManager.GetString("PatientCDCreator_OptimizingLaser", resourceCulture);
            }
        }
        
        public static string PatientCDCreator_ValidatingMedia {
            get {
                return ResourceManager.GetString("PatientCDCreator_ValidatingMedia", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling VerifiyingData exactly as written. The resource entry must
        /// carry the same spelling, or the lookup returns null.
        /// </summary>
        public static string PatientCDCreator_VerifiyingData {
            get {
                return ResourceManager.GetString("PatientCDCreator_VerifiyingData", resourceCulture);
            }
        }
        
        /// <summary>
        /// Numbered keys such as PatientCDCreator0001 carry no wording in their names. Finding what
        /// a numbered property says means opening the resource data, and finding where it is shown
        /// means searching for its callers.
        /// </summary>
        public static string PatientCDCreator0001 {
            get {
                return ResourceManager.GetString("PatientCDCreator0001", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0002 {
            get {
                return ResourceManager.GetString("PatientCDCreator0002", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0003 {
            get {
                return ResourceManager.GetString("PatientCDCreator0003", resourceCulture);
            }
        }
        
        /// <summary>
        /// An entry that exists but is blank returns an empty string, whereas a missing entry
        /// returns null. Checking with string.IsNullOrEmpty covers both cases when the caller only
        /// needs to know whether there is text to show.
        /// </summary>
        public static string PatientCDCreator0004 {
            get {
                return ResourceManager.GetString("PatientCDCreator0004", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0005 {
            get {
                return ResourceManager.GetString("PatientCDCreator0005", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0006 {
            get {
                return ResourceManager.GetString("PatientCDCreator0006", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned value is an immutable string. Changing it in a caller produces a new string
        /// and never alters what later reads of this property return.
        /// </summary>
        public static string PatientCDCreator0007 {
            get {
                return ResourceManager.GetString("PatientCDCreator0007", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0008 {
            get {
                return ResourceManager.GetString("PatientCDCreator0008", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0009 {
            get {
                return ResourceManager.GetString("PatientCDCreator0009", resourceCulture);
            }
        }
        
        /// <summary>
        /// Adding text follows the same pattern used throughout: create the resource entry, then
        /// add a static getter whose GetString key matches that entry exactly. No registration step
        /// exists in this class beyond the property itself.
        /// </summary>
        public static string PatientCDCreator0010 {
            get {
                return ResourceManager.GetString("PatientCDCreator0010", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0011 {
            get {
                return ResourceManager.GetString("PatientCDCreator0011", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0012 {
            get {
                return ResourceManager.GetString("PatientCDCreator0012", resourceCulture);
            }
        }
        
        /// <summary>
        /// Every key literal in this class differs from the others, so each property reads its own
        /// entry. Two properties return the same wording only if the resource data stores that
        /// wording under both keys.
        /// </summary>
        public static string PatientCDCreator0013 {
            get {
                return ResourceManager.GetString("PatientCDCreator0013", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0014 {
            get {
                return ResourceManager.GetString("PatientCDCreator0014", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0015 {
            get {
                return ResourceManager.GetString("PatientCDCreator0015", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0016 {
            get {
                return ResourceManager.GetString("PatientCDCreator0016", resourceCulture);
            }
        }
        
        /// <summary>
        /// Deleting this property does not remove the entry under PatientCDCreator0018 from the
        /// resource data. Deleting the entry while keeping the property leaves a getter that
        /// returns null.
        /// </summary>
        public static string PatientCDCreator0018 {
            get {
                return ResourceManager.GetString("PatientCDCreator0018", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0019 {
            get {
                return ResourceManager.GetString("PatientCDCreator0019", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0020 {
            get {
                return ResourceManager.GetString("PatientCDCreator0020", resourceCulture);
            }
        }
        
        public static string PatientCDCreator0021 {
            get {
                return ResourceManager.GetString("PatientCDCreator0021", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cultures other than the neutral one are resolved from per-culture resource data, such as
        /// satellite assemblies. A culture with no translation for PatientCDFormatUpdate gets the
        /// neutral text.
        /// </summary>
        public static string PatientCDFormatUpdate {
            get {
                return ResourceManager.GetString("PatientCDFormatUpdate", resourceCulture);
            }
        }
        
        public static string PatientCDIMAPI2NotEmptyMedia {
            get {
                return ResourceManager.GetString("PatientCDIMAPI2NotEmptyMedia", resourceCulture);
            }
        }
        
        /// <summary>
        /// PatientCDPromptForFormatCaption and the next property are looked up separately, so they
        /// can resolve to different cultures. For example, if fr has an entry for the text but not
        /// for the caption, the text appears in French and the caption falls back to neutral.
        /// </summary>
        public static string PatientCDPromptForFormatCaption {
            get {
                return ResourceManager.GetString("PatientCDPromptForFormatCaption", resourceCulture);
            }
        }
        
        public static string PatientCDPromptForFormatText {
            get {
                return ResourceManager.GetString("PatientCDPromptForFormatText", resourceCulture);
            }
        }
        
        public static string PatientCDUnsupportedMedia {
            get {
                return ResourceManager.GetString("PatientCDUnsupportedMedia", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every property here, this one reads through the same resourceCulture field.
        /// Changing that field changes the text returned by all properties at once, not just this
        /// one.
        /// </summary>
        public static string PatientHistoryStudiesControlName {
            get {
                return ResourceManager.GetString("PatientHistoryStudiesControlName", resourceCulture);
            }
        }
        
        public static string PatientHistoryStudyGroupOthers {
            get {
                return ResourceManager.GetString("PatientHistoryStudyGroupOthers", resourceCulture);
            }
        }
        
        public static string PatientHistoryStudyGroupRelated {
            get {
                return ResourceManager.GetString("PatientHistoryStudyGroupRelated", resourceCulture);
            }
        }
        
        public static string PatientStudyItem0001 {
            get {
                return ResourceManager.GetString("PatientStudyItem0001", resourceCulture);
            }
        }
        
        public static string PeerReviewForm0001 {
            get {
                return ResourceManager.GetString("PeerReviewForm0001", resourceCulture);
            }
        }
        
        public static string PeerReviewForm0002 {
            get {
                return ResourceManager.GetString("PeerReviewForm0002", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four PeerReviewPositions_ properties are independent getters. Nothing in this class
        /// groups them or maps any value onto one of them.
        /// </summary>
        public static string PeerReviewPositions_Concur {
            get {
                return ResourceManager.GetString("PeerReviewPositions_Concur", resourceCulture);
            }
        }
        
        public static string PeerReviewPositions_Discrepancy_Intermediate {
            get {
                return ResourceManager.GetString("PeerReviewPositions_Discrepancy_Intermediate", resourceCulture);
            }
        }
        
        public static string PeerReviewPositions_Discrepancy_Major {
            get {
                return ResourceManager.GetString("PeerReviewPositions_Discrepancy_Major", resourceCulture);
            }
        }
        
        public static string PeerReviewPositions_Discrepancy_Minor {
            get {
                return ResourceManager.GetString("PeerReviewPositions_Discrepancy_Minor", resourceCulture);
            }
        }
        
        public static string PendingChanges {
            get {
                return ResourceManager.GetString("PendingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        /// Names such as PowerScribe0001 are used exactly as they stand in the key. The resource
        /// entry must match that spelling, including capitals and digits.
        /// </summary>
        public static string PowerScribe0001 {
            get {
                return ResourceManager.GetString("PowerScribe0001", resourceCulture);
            }
        }
        
        public static string PowerScribe0002 {
            get {
                return ResourceManager.GetString("PowerScribe0002", resourceCulture);
            }
        }
        
        public static string PowerScribe0003 {
            get {
                return ResourceManager.GetString("PowerScribe0003", resourceCulture);
            }
        }
        
        public static string PowerScribe0004 {
            get {
                return ResourceManager.GetString("PowerScribe0004", resourceCulture);
            }
        }
        
        public static string PreferenceLoadedWillNotBeSaved {
            get {
                return ResourceManager.GetString("PreferenceLoadedWillNotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing underscore is part of both the property name and the key. An entry named
        /// without it would not be found, and the getter would return null.
        /// </summary>
        public static string Preferences_Load_Error_Loading_Preferences_ {
            get {
                return ResourceManager.GetString("Preferences_Load_Error_Loading_Preferences_", resourceCulture);
            }
        }
        
        public static string Preferences_Load_Preferences_Load_Error {
            get {
                return ResourceManager.GetString("Preferences_Load_Preferences_Load_Error", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each Preferences_Updating_ property is a separate lookup with no ordering between them.
        /// Reading one never affects what another returns.
        /// </summary>
        public static string Preferences_Updating_Data_Sources {
            get {
                return ResourceManager.GetString("Preferences_Updating_Data_Sources", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_General_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_General_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Hanging_Protocols {
            get {
                return ResourceManager.GetString("Preferences_Updating_Hanging_Protocols", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Keyboard_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Keyboard_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Label_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Label_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Lexicon_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Lexicon_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Mouse_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Mouse_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_MPR_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_MPR_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Orbital_Menu_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Orbital_Menu_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Study_Presenters {
            get {
                return ResourceManager.GetString("Preferences_Updating_Study_Presenters", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Tool_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Tool_Preferences", resourceCulture);
            }
        }
        
        public static string Preferences_Updating_Window_Level_Preferences {
            get {
                return ResourceManager.GetString("Preferences_Updating_Window_Level_Preferences", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing here formats the text. If an entry contains placeholders such as {0}, the caller
        /// must fill them itself, for example by passing the result to string.Format with matching
        /// arguments.
        /// </summary>
        public static string Preferences0001 {
            get {
                return ResourceManager.GetString("Preferences0001", resourceCulture);
            }
        }
        
        public static string Preferences0002 {
            get {
                return ResourceManager.GetString("Preferences0002", resourceCulture);
            }
        }
        
        public static string Preferences0003 {
            get {
                return ResourceManager.GetString("Preferences0003", resourceCulture);
            }
        }
        
        public static string Preferences0004 {
            get {
                return ResourceManager.GetString("Preferences0004", resourceCulture);
            }
        }
        
        public static string Preferences0005 {
            get {
                return ResourceManager.GetString("Preferences0005", resourceCulture);
            }
        }
        
        public static string Preferences0006 {
            get {
                return ResourceManager.GetString("Preferences0006", resourceCulture);
            }
        }
        
        public static string Preferences0008 {
            get {
                return ResourceManager.GetString("Preferences0008", resourceCulture);
            }
        }
        
        public static string PreferencesBase0001 {
            get {
                return ResourceManager.GetString("PreferencesBase0001", resourceCulture);
            }
        }
        
        public static string PreferencesCannotBeSaved {
            get {
                return ResourceManager.GetString("PreferencesCannotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing translation for this key does not raise an error. GetString quietly falls back
        /// to a parent or neutral culture, so an untranslated entry appears in the fallback
        /// language rather than failing.
        /// </summary>
        public static string PreferencesExportAllQuestion {
            get {
                return ResourceManager.GetString("PreferencesExportAllQuestion", resourceCulture);
            }
        }
        
        public static string PreferencesExportAllTitle {
            get {
                return ResourceManager.GetString("PreferencesExportAllTitle", resourceCulture);
            }
        }
        
        public static string PreferencesExportError {
            get {
                return ResourceManager.GetString("PreferencesExportError", resourceCulture);
            }
        }
        
        public static string PreferencesExportException {
            get {
                return ResourceManager.GetString("PreferencesExportException", resourceCulture);
            }
        }
        
        public static string PreferencesExportLocationError {
            get {
                return ResourceManager.GetString("PreferencesExportLocationError", resourceCulture);
            }
        }
        
        public static string PreferencesExportOtherUserError {
            get {
                return ResourceManager.GetString("PreferencesExportOtherUserError", resourceCulture);
            }
        }
        
        public static string PreferencesExportPartialError {
            get {
                return ResourceManager.GetString("PreferencesExportPartialError", resourceCulture);
            }
        }
        
        public static string PreferencesExportSuccess {
            get {
                return ResourceManager.GetString("PreferencesExportSuccess", resourceCulture);
            }
        }
        
        public static string PreferencesExportUnauthorized {
            get {
                return ResourceManager.GetString("PreferencesExportUnauthorized", resourceCulture);
            }
        }
        
        public static string PreferencesExportUsersTitle {
            get {
                return ResourceManager.GetString("PreferencesExportUsersTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key PreferencesHPLoadError is passed as written. GetString applies no transformation
        /// to the key before searching the resource sets.
        /// </summary>
        public static string PreferencesHPLoadError {
            get {
                return ResourceManager.GetString("PreferencesHPLoadError", resourceCulture);
            }
        }
        
        public static string PreliminaryResults {
            get {
                return ResourceManager.GetString("PreliminaryResults", resourceCulture);
            }
        }
        
        public static string PrimaryStudyPrompt {
            get {
                return ResourceManager.GetString("PrimaryStudyPrompt", resourceCulture);
            }
        }
        
        public static string PrimaryStudyPromptTitle {
            get {
                return ResourceManager.GetString("PrimaryStudyPromptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Primera prefix belongs to the key, so PrimeraPatientCDCreator0001 and
        /// PatientCDCreator0001 are distinct entries. Each may hold entirely different text.
        /// </summary>
        public static string PrimeraPatientCDCreator0001 {
            get {
                return ResourceManager.GetString("PrimeraPatientCDCreator0001", resourceCulture);
            }
        }
        
        public static string PrimeraPatientCDCreator0002 {
            get {
                return ResourceManager.GetString("PrimeraPatientCDCreator0002", resourceCulture);
            }
        }
        
        public static string PrimeraPatientCDCreator0003 {
            get {
                return ResourceManager.GetString("PrimeraPatientCDCreator0003", resourceCulture);
            }
        }
        
        public static string PrimeraPatientCDCreator0004 {
            get {
                return ResourceManager.GetString("PrimeraPatientCDCreator0004", resourceCulture);
            }
        }
        
        public static string PrimeraPatientCDCreator0005 {
            get {
                return ResourceManager.GetString("PrimeraPatientCDCreator0005", resourceCulture);
            }
        }
        
        public static string PrintBackgroundTask0001 {
            get {
                return ResourceManager.GetString("PrintBackgroundTask0001", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrintPriorities_High, PrintPriorities_Low and PrintPriorities_Med are three unrelated
        /// lookups. This class defines no order or relation among them.
        /// </summary>
        public static string PrintPriorities_High {
            get {
                return ResourceManager.GetString("PrintPriorities_High", resourceCulture);
            }
        }
        
        public static string PrintPriorities_Low {
            get {
                return ResourceManager.GetString("PrintPriorities_Low", resourceCulture);
            }
        }
        
        public static string PrintPriorities_Med {
            get {
                return ResourceManager.GetString("PrintPriorities_Med", resourceCulture);
            }
        }
        
        public static string PrintWizardChooseTypePage0001 {
            get {
                return ResourceManager.GetString("PrintWizardChooseTypePage0001", resourceCulture);
            }
        }
        
        public static string PriorStudy {
            get {
                return ResourceManager.GetString("PriorStudy", resourceCulture);
            }
        }
        
        public static string PromptAbandonChangesAndCloseStudy {
            get {
                return ResourceManager.GetString("PromptAbandonChangesAndCloseStudy", resourceCulture);
            }
        }
        
        /// <summary>
        /// QCAForm and QLVAForm keys are taken literally. The getters do not combine form names
        /// with numbers at run time.
        /// </summary>
        public static string QCAForm0001 {
            get {
                return ResourceManager.GetString("QCAForm0001", resourceCulture);
            }
        }
        
        public static string QCAForm0002 {
            get {
                return ResourceManager.GetString("QCAForm0002", resourceCulture);
            }
        }
        
        public static string QCAForm0003 {
            get {
                return ResourceManager.GetString("QCAForm0003", resourceCulture);
            }
        }
        
        public static string QCAForm0004 {
            get {
                return ResourceManager.GetString("QCAForm0004", resourceCulture);
            }
        }
        
        public static string QCAForm0005 {
            get {
                return ResourceManager.GetString("QCAForm0005", resourceCulture);
            }
        }
        
        public static string QLVAForm0001 {
            get {
                return ResourceManager.GetString("QLVAForm0001", resourceCulture);
            }
        }
        
        public static string QLVAForm0002 {
            get {
                return ResourceManager.GetString("QLVAForm0002", resourceCulture);
            }
        }
        
        public static string QLVAForm0003 {
            get {
                return ResourceManager.GetString("QLVAForm0003", resourceCulture);
            }
        }
        
        public static string QLVAForm0004 {
            get {
                return ResourceManager.GetString("QLVAForm0004", resourceCulture);
            }
        }
        
        public static string QLVAForm0005 {
            get {
                return ResourceManager.GetString("QLVAForm0005", resourceCulture);
            }
        }
        
        public static string QLVAForm0006 {
            get {
                return ResourceManager.GetString("QLVAForm0006", resourceCulture);
            }
        }
        
        /// <summary>
        /// The R_ in front of 3DProviders is part of the literal key. The resource entry must be
        /// named R_3DProviders0001 exactly for this getter to find it.
        /// </summary>
        public static string R_3DProviders0001 {
            get {
                return ResourceManager.GetString("R_3DProviders0001", resourceCulture);
            }
        }
        
        public static string R_3DProviders0002 {
            get {
                return ResourceManager.GetString("R_3DProviders0002", resourceCulture);
            }
        }
        
        public static string R_3DProviders0003 {
            get {
                return ResourceManager.GetString("R_3DProviders0003", resourceCulture);
            }
        }
        
        public static string R_3DProviders0004 {
            get {
                return ResourceManager.GetString("R_3DProviders0004", resourceCulture);
            }
        }
        
        public static string R_3DProviders0006 {
            get {
                return ResourceManager.GetString("R_3DProviders0006", resourceCulture);
            }
        }
        
        public static string R_3DProviders0007 {
            get {
                return ResourceManager.GetString("R_3DProviders0007", resourceCulture);
            }
        }
        
        public static string R_AbstractMprControlContainer0001 {
            get {
                return ResourceManager.GetString("R_AbstractMprControlContainer0001", resourceCulture);
            }
        }
        
        public static string R_AnnotationHistoryForm0001 {
            get {
                return ResourceManager.GetString("R_AnnotationHistoryForm0001", resourceCulture);
            }
        }
        
        public static string R_AnnotationHistoryForm0002 {
            get {
                return ResourceManager.GetString("R_AnnotationHistoryForm0002", resourceCulture);
            }
        }
        
        public static string R_AnnotationTextConfigForm0001 {
            get {
                return ResourceManager.GetString("R_AnnotationTextConfigForm0001", resourceCulture);
            }
        }
        
        public static string R_AnnotationTextConfigForm0002 {
            get {
                return ResourceManager.GetString("R_AnnotationTextConfigForm0002", resourceCulture);
            }
        }
        
        public static string R_AutoCheckoutNotificationForm0001 {
            get {
                return ResourceManager.GetString("R_AutoCheckoutNotificationForm0001", resourceCulture);
            }
        }
        
        public static string R_AutoCheckoutNotificationForm0002 {
            get {
                return ResourceManager.GetString("R_AutoCheckoutNotificationForm0002", resourceCulture);
            }
        }
        
        public static string R_BarcodeStudyPickerForm0001 {
            get {
                return ResourceManager.GetString("R_BarcodeStudyPickerForm0001", resourceCulture);
            }
        }
        
        public static string R_BarcodeStudyPickerForm0002 {
            get {
                return ResourceManager.GetString("R_BarcodeStudyPickerForm0002", resourceCulture);
            }
        }
        
        public static string R_CacheStreamedFilesBackgroundTask0001 {
            get {
                return ResourceManager.GetString("R_CacheStreamedFilesBackgroundTask0001", resourceCulture);
            }
        }
        
        public static string R_CalciumScoringEraseForm0001 {
            get {
                return ResourceManager.GetString("R_CalciumScoringEraseForm0001", resourceCulture);
            }
        }
        
        public static string R_CalciumScoringForm0001 {
            get {
                return ResourceManager.GetString("R_CalciumScoringForm0001", resourceCulture);
            }
        }
        
        public static string R_CalciumScoringForm0002 {
            get {
                return ResourceManager.GetString("R_CalciumScoringForm0002", resourceCulture);
            }
        }
        
        public static string R_CardioProviders0002 {
            get {
                return ResourceManager.GetString("R_CardioProviders0002", resourceCulture);
            }
        }
        
        public static string R_CardioProviders0003 {
            get {
                return ResourceManager.GetString("R_CardioProviders0003", resourceCulture);
            }
        }
        
        public static string R_CardioProviders0004 {
            get {
                return ResourceManager.GetString("R_CardioProviders0004", resourceCulture);
            }
        }
        
        public static string R_CardioProviders0005 {
            get {
                return ResourceManager.GetString("R_CardioProviders0005", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0001 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0001", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0002 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0002", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0003 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0003", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0004 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0004", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0005 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0005", resourceCulture);
            }
        }
        
        public static string R_CDBurningProviders0006 {
            get {
                return ResourceManager.GetString("R_CDBurningProviders0006", resourceCulture);
            }
        }
        
        public static string R_CineController0001 {
            get {
                return ResourceManager.GetString("R_CineController0001", resourceCulture);
            }
        }
        
        public static string R_CineImageBox0001 {
            get {
                return ResourceManager.GetString("R_CineImageBox0001", resourceCulture);
            }
        }
        
        public static string R_CineImageBox0002 {
            get {
                return ResourceManager.GetString("R_CineImageBox0002", resourceCulture);
            }
        }
        
        public static string R_CollaborationErrorDialog0002 {
            get {
                return ResourceManager.GetString("R_CollaborationErrorDialog0002", resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbers in these keys are fixed labels, not indexes. No code here builds a key from
        /// a number, so each getter can only ever read the single entry its literal names.
        /// </summary>
        public static string R_CommandProcessor0021 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0021", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0023 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0023", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0072 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0072", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0073 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0073", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0074 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0074", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0075 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0075", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0076 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0076", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0077 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0077", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0078 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0078", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0079 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0079", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0080 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0080", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0081 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0081", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0082 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0082", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0084 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0084", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0085 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0085", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0086 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0086", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0087 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0087", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0088 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0088", resourceCulture);
            }
        }
        
        public static string R_CommandProcessor0089 {
            get {
                return ResourceManager.GetString("R_CommandProcessor0089", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the resource entry behind this key is replaced, the getter needs no change. Only the
        /// quoted key ties the property to its entry.
        /// </summary>
        public static string R_CreateDicomFieldDialog0005 {
            get {
                return ResourceManager.GetString("R_CreateDicomFieldDialog0005", resourceCulture);
            }
        }
        
        public static string R_CreateDicomFieldDialog0006 {
            get {
                return ResourceManager.GetString("R_CreateDicomFieldDialog0006", resourceCulture);
            }
        }
        
        public static string R_CreateDicomFieldDialog0007 {
            get {
                return ResourceManager.GetString("R_CreateDicomFieldDialog0007", resourceCulture);
            }
        }
        
        public static string R_CreateDicomFieldDialog0008 {
            get {
                return ResourceManager.GetString("R_CreateDicomFieldDialog0008", resourceCulture);
            }
        }
        
        public static string R_CustomizeNewToolbarForm0001 {
            get {
                return ResourceManager.GetString("R_CustomizeNewToolbarForm0001", resourceCulture);
            }
        }
        
        public static string R_CustomizeNewToolbarForm0002 {
            get {
                return ResourceManager.GetString("R_CustomizeNewToolbarForm0002", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbar0001 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbar0001", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbar0002 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbar0002", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0001 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0001", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0002 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0002", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0003 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0003", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0004 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0004", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0005 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0005", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0006 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0006", resourceCulture);
            }
        }
        
        public static string R_CustomizeToolbarsForm0007 {
            get {
                return ResourceManager.GetString("R_CustomizeToolbarsForm0007", resourceCulture);
            }
        }
        
        public static string R_CustomToolbars0001 {
            get {
                return ResourceManager.GetString("R_CustomToolbars0001", resourceCulture);
            }
        }
        
        public static string R_CustomToolStripToolbars0001 {
            get {
                return ResourceManager.GetString("R_CustomToolStripToolbars0001", resourceCulture);
            }
        }
        
        public static string R_CustomWorklistControl0001 {
            get {
                return ResourceManager.GetString("R_CustomWorklistControl0001", resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing entry returns null, but GetString can still throw if the neutral resources
        /// cannot be found at all. Callers that must never fail on display text need to handle that
        /// exception at the read.
        /// </summary>
        public static string R_DatasetDocument0001 {
            get {
                return ResourceManager.GetString("R_DatasetDocument0001", resourceCulture);
            }
        }
        
        public static string R_DatasetDocument0002 {
            get {
                return ResourceManager.GetString("R_DatasetDocument0002", resourceCulture);
            }
        }
        
        public static string R_DatasetDocument0003 {
            get {
                return ResourceManager.GetString("R_DatasetDocument0003", resourceCulture);
            }
        }
        
        public static string R_DataSourceEditControl0002 {
            get {
                return ResourceManager.GetString("R_DataSourceEditControl0002", resourceCulture);
            }
        }
        
        public static string R_DataSourceEditControl0003 {
            get {
                return ResourceManager.GetString("R_DataSourceEditControl0003", resourceCulture);
            }
        }
        
        public static string R_DataSources0007 {
            get {
                return ResourceManager.GetString("R_DataSources0007", resourceCulture);
            }
        }
        
        public static string R_DataSources0008 {
            get {
                return ResourceManager.GetString("R_DataSources0008", resourceCulture);
            }
        }
        
        public static string R_DataSources0009 {
            get {
                return ResourceManager.GetString("R_DataSources0009", resourceCulture);
            }
        }
        
        public static string R_DataSources0010 {
            get {
                return ResourceManager.GetString("R_DataSources0010", resourceCulture);
            }
        }
        
        public static string R_DataSources0011 {
            get {
                return ResourceManager.GetString("R_DataSources0011", resourceCulture);
            }
        }
        
        public static string R_DataSources0012 {
            get {
                return ResourceManager.GetString("R_DataSources0012", resourceCulture);
            }
        }
        
        public static string R_DataSources0013 {
            get {
                return ResourceManager.GetString("R_DataSources0013", resourceCulture);
            }
        }
        
        public static string R_DataSourcesAddForm0006 {
            get {
                return ResourceManager.GetString("R_DataSourcesAddForm0006", resourceCulture);
            }
        }
        
        public static string R_DataSourcesForm0006 {
            get {
                return ResourceManager.GetString("R_DataSourcesForm0006", resourceCulture);
            }
        }
        
        public static string R_DataSourcesForm0007 {
            get {
                return ResourceManager.GetString("R_DataSourcesForm0007", resourceCulture);
            }
        }
        
        public static string R_DataSourcesForm0008 {
            get {
                return ResourceManager.GetString("R_DataSourcesForm0008", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reads are independent and side-effect free from this class's point of view. Reading the
        /// four R_DataSourceStatusControl properties in any order gives the same results.
        /// </summary>
        public static string R_DataSourceStatusControl0001 {
            get {
                return ResourceManager.GetString("R_DataSourceStatusControl0001", resourceCulture);
            }
        }
        
        public static string R_DataSourceStatusControl0002 {
            get {
                return ResourceManager.GetString("R_DataSourceStatusControl0002", resourceCulture);
            }
        }
        
        public static string R_DataSourceStatusControl0003 {
            get {
                return ResourceManager.GetString("R_DataSourceStatusControl0003", resourceCulture);
            }
        }
        
        public static string R_DataSourceStatusControl0004 {
            get {
                return ResourceManager.GetString("R_DataSourceStatusControl0004", resourceCulture);
            }
        }
        
        public static string R_DataSourceStatusToolTip0001 {
            get {
                return ResourceManager.GetString("R_DataSourceStatusToolTip0001", resourceCulture);
            }
        }
        
        public static string R_DcmPrintJob0002 {
            get {
                return ResourceManager.GetString("R_DcmPrintJob0002", resourceCulture);
            }
        }
        
        public static string R_DcmPrintJob0003 {
            get {
                return ResourceManager.GetString("R_DcmPrintJob0003", resourceCulture);
            }
        }
        
        public static string ImageRetriever0001 {
            get {
                return ResourceManager.GetString("ImageRetriever0001", resourceCulture);
            }
        }
    }
}
