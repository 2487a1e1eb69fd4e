/*
 * Exposes localized text as static string properties and defines the viewer's numeric command
 * identifiers. Each Strings property reads one entry through the class's ResourceManager member,
 * passing resourceCulture, with a key spelled exactly like the property's own name. The returned
 * text therefore follows whatever culture that member holds at the moment of the read. StudyList
 * gives a distinct, sealed type name to a list of StudyDocumentViewModel items without adding any
 * members. Commands turns a private enum's implicit ordinals into public uint constants, so every
 * command number depends on the declaration order of the enum members.
 */
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public partial class Strings
    {
        /// <summary>
        /// The lookup runs on every read and nothing is cached in the property. If resourceCulture
        /// changes between two reads, the two reads can return different strings, while a caller
        /// that stored the first result keeps the old text. The literal key must match the resource
        /// entry: renaming only the property leaves the lookup unchanged, and changing only the
        /// literal breaks it.
        /// </summary>
        public static string Tag_IMAGE_POSITION_PATIENT
        {
            get { return ResourceManager.GetString("Tag_IMAGE_POSITION_PATIENT", resourceCulture); }
        }

        /// <summary>
        /// Many tag names come in pairs: a plain key and a separate key with the "_Label" suffix.
        /// The two are read independently and neither is derived from the other in this code, so a
        /// caller that shows both must read both properties.
        /// </summary>
        public static string Tag_IMAGE_POSITION_PATIENT_Label
        {
            get { return ResourceManager.GetString("Tag_IMAGE_POSITION_PATIENT_Label", resourceCulture); }
        }

        public static string Tag_INSTANCE_NUMBER
        {
            get { return ResourceManager.GetString("Tag_INSTANCE_NUMBER", resourceCulture); }
        }

        public static string Tag_INSTANCE_NUMBER_Label
        {
            get { return ResourceManager.GetString("Tag_INSTANCE_NUMBER_Label", resourceCulture); }
        }

        public static string Tag_INSTITUTION_NAME
        {
            get { return ResourceManager.GetString("Tag_INSTITUTION_NAME", resourceCulture); }
        }

        public static string Tag_INVERSION_TIME
        {
            get { return ResourceManager.GetString("Tag_INVERSION_TIME", resourceCulture); }
        }

        /// <summary>
        /// Tag_KVP and Tag_KVP_Label read two distinct entries, "Tag_KVP" and "Tag_KVP_Label".
        /// Changing the stored text of one has no effect on the other.
        /// </summary>
        public static string Tag_KVP
        {
            get { return ResourceManager.GetString("Tag_KVP", resourceCulture); }
        }

        public static string Tag_KVP_Label
        {
            get { return ResourceManager.GetString("Tag_KVP_Label", resourceCulture); }
        }

        public static string Tag_MANUFACTURER
        {
            get { return ResourceManager.GetString("Tag_MANUFACTURER", resourceCulture); }
        }

        public static string Tag_PATIENT_AGE
        {
            get { return ResourceManager.GetString("Tag_PATIENT_AGE", resourceCulture); }
        }

        public static string Tag_PATIENT_BIRTH_DATE
        {
            get { return ResourceManager.GetString("Tag_PATIENT_BIRTH_DATE", resourceCulture); }
        }

        public static string Tag_PATIENT_BIRTH_DATE_Label
        {
            get { return ResourceManager.GetString("Tag_PATIENT_BIRTH_DATE_Label", resourceCulture); }
        }

        public static string Tag_PATIENT_GENDER
        {
            get { return ResourceManager.GetString("Tag_PATIENT_GENDER", resourceCulture); }
        }

        public static string Tag_PATIENT_ID
        {
            get { return ResourceManager.GetString("Tag_PATIENT_ID", resourceCulture); }
        }

        public static string Tag_PATIENT_ID_Label
        {
            get { return ResourceManager.GetString("Tag_PATIENT_ID_Label", resourceCulture); }
        }

        public static string Tag_PATIENT_NAME
        {
            get { return ResourceManager.GetString("Tag_PATIENT_NAME", resourceCulture); }
        }

        public static string Tag_PHYSICIAN_READING_STUDY
        {
            get { return ResourceManager.GetString("Tag_PHYSICIAN_READING_STUDY", resourceCulture); }
        }

        public static string Tag_PHYSICIAN_READING_STUDY_Label
        {
            get { return ResourceManager.GetString("Tag_PHYSICIAN_READING_STUDY_Label", resourceCulture); }
        }

        public static string Tag_PULSE_SEQUENCE_NAME
        {
            get { return ResourceManager.GetString("Tag_PULSE_SEQUENCE_NAME", resourceCulture); }
        }

        public static string Tag_PULSE_SEQUENCE_NAME_Label
        {
            get { return ResourceManager.GetString("Tag_PULSE_SEQUENCE_NAME_Label", resourceCulture); }
        }

        public static string Tag_RECONSTRUCTION_DIAMETER
        {
            get { return ResourceManager.GetString("Tag_RECONSTRUCTION_DIAMETER", resourceCulture); }
        }

        public static string Tag_RECONSTRUCTION_DIAMETER_Label
        {
            get { return ResourceManager.GetString("Tag_RECONSTRUCTION_DIAMETER_Label", resourceCulture); }
        }

        public static string Tag_REFERRING_PHYSICIAN
        {
            get { return ResourceManager.GetString("Tag_REFERRING_PHYSICIAN", resourceCulture); }
        }

        public static string Tag_REFERRING_PHYSICIAN_Label
        {
            get { return ResourceManager.GetString("Tag_REFERRING_PHYSICIAN_Label", resourceCulture); }
        }

        public static string Tag_REPETITION_TIME
        {
            get { return ResourceManager.GetString("Tag_REPETITION_TIME", resourceCulture); }
        }

        public static string Tag_REPETITION_TIME_Label
        {
            get { return ResourceManager.GetString("Tag_REPETITION_TIME_Label", resourceCulture); }
        }

        public static string Tag_SEQUENCE_VARIANT
        {
            get { return ResourceManager.GetString("Tag_SEQUENCE_VARIANT", resourceCulture); }
        }

        public static string Tag_SEQUENCE_VARIANT_Label
        {
            get { return ResourceManager.GetString("Tag_SEQUENCE_VARIANT_Label", resourceCulture); }
        }

        public static string Tag_SERIES_DATE
        {
            get { return ResourceManager.GetString("Tag_SERIES_DATE", resourceCulture); }
        }

        public static string Tag_SERIES_DESCRIPTION
        {
            get { return ResourceManager.GetString("Tag_SERIES_DESCRIPTION", resourceCulture); }
        }

        public static string Tag_SERIES_NUMBER
        {
            get { return ResourceManager.GetString("Tag_SERIES_NUMBER", resourceCulture); }
        }

        public static string Tag_SERIES_NUMBER_Label
        {
            get { return ResourceManager.GetString("Tag_SERIES_NUMBER_Label", resourceCulture); }
        }

        public static string Tag_SLICE_LOCATION
        {
            get { return ResourceManager.GetString("Tag_SLICE_LOCATION", resourceCulture); }
        }

        public static string Tag_SLICE_LOCATION_Label
        {
            get { return ResourceManager.GetString("Tag_SLICE_LOCATION_Label", resourceCulture); }
        }

        public static string Tag_SLICE_SPACING
        {
            get { return ResourceManager.GetString("Tag_SLICE_SPACING", resourceCulture); }
        }

        public static string Tag_SLICE_SPACING_Label
        {
            get { return ResourceManager.GetString("Tag_SLICE_SPACING_Label", resourceCulture); }
        }

        public static string Tag_SLICE_THICKNESS
        {
            get { return ResourceManager.GetString("Tag_SLICE_THICKNESS", resourceCulture); }
        }

        public static string Tag_SLICE_THICKNESS_Label
        {
            get { return ResourceManager.GetString("Tag_SLICE_THICKNESS_Label", resourceCulture); }
        }

        public static string Tag_STUDY_DATE
        {
            get { return ResourceManager.GetString("Tag_STUDY_DATE", resourceCulture); }
        }

        public static string Tag_STUDY_DATE_Label
        {
            get { return ResourceManager.GetString("Tag_STUDY_DATE_Label", resourceCulture); }
        }

        public static string Tag_STUDY_DESCRIPTION
        {
            get { return ResourceManager.GetString("Tag_STUDY_DESCRIPTION", resourceCulture); }
        }

        public static string Tag_STUDY_ID
        {
            get { return ResourceManager.GetString("Tag_STUDY_ID", resourceCulture); }
        }

        public static string Tag_STUDY_ID_Label
        {
            get { return ResourceManager.GetString("Tag_STUDY_ID_Label", resourceCulture); }
        }

        public static string Tag_STUDY_TIME
        {
            get { return ResourceManager.GetString("Tag_STUDY_TIME", resourceCulture); }
        }

        public static string Tag_STUDY_TIME_Label
        {
            get { return ResourceManager.GetString("Tag_STUDY_TIME_Label", resourceCulture); }
        }

        public static string Tag_TECHNICIAN
        {
            get { return ResourceManager.GetString("Tag_TECHNICIAN", resourceCulture); }
        }

        public static string Tag_TECHNICIAN_Label
        {
            get { return ResourceManager.GetString("Tag_TECHNICIAN_Label", resourceCulture); }
        }

        public static string Tag_WINDOW_CENTER
        {
            get { return ResourceManager.GetString("Tag_WINDOW_CENTER", resourceCulture); }
        }

        public static string Tag_XRAY_TUBE_CURRENT
        {
            get { return ResourceManager.GetString("Tag_XRAY_TUBE_CURRENT", resourceCulture); }
        }

        public static string Tag_XRAY_TUBE_CURRENT_Label
        {
            get { return ResourceManager.GetString("Tag_XRAY_TUBE_CURRENT_Label", resourceCulture); }
        }

        /// <summary>
        /// Teaching file keys use several spellings, such as an underscore after "TeachingFileDlg",
        /// no underscore, a "TeachingFiles" prefix and a "TF" prefix. Each key is still exactly its
        /// own property name, so finding an entry in the resources requires the property name
        /// verbatim rather than a shared prefix.
        /// </summary>
        public static string TeachingFileDlg_ClearInprogressStatus_Message
        {
            get { return ResourceManager.GetString("TeachingFileDlg_ClearInprogressStatus_Message", resourceCulture); }
        }

        public static string TeachingFileDlg_In_Progress_Caption
        {
            get { return ResourceManager.GetString("TeachingFileDlg_In_Progress_Caption", resourceCulture); }
        }

        public static string TeachingFileDlg_Non_supported_server_warning
        {
            get { return ResourceManager.GetString("TeachingFileDlg_Non_supported_server_warning", resourceCulture); }
        }

        /// <summary>
        /// The create and edit wordings are separate keys. Choosing between them happens in the
        /// caller, and this class has no logic that selects one.
        /// </summary>
        public static string TeachingFileDlgCreateNewTeachingFile
        {
            get { return ResourceManager.GetString("TeachingFileDlgCreateNewTeachingFile", resourceCulture); }
        }

        public static string TeachingFileDlgEditTeachingFile
        {
            get { return ResourceManager.GetString("TeachingFileDlgEditTeachingFile", resourceCulture); }
        }

        public static string TeachingFileDlgMissingAnatomicLocation
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingAnatomicLocation", resourceCulture); }
        }

        public static string TeachingFileDlgMissingOrganSystem
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingOrganSystem", resourceCulture); }
        }

        public static string TeachingFileDlgMissingPathologicCategory
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingPathologicCategory", resourceCulture); }
        }

        public static string TeachingFileDlgMissingPathologicEntity
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingPathologicEntity", resourceCulture); }
        }

        public static string TeachingFileDlgMissingRequiredFields
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingRequiredFields", resourceCulture); }
        }

        public static string TeachingFileDlgMissingStudyDescription
        {
            get { return ResourceManager.GetString("TeachingFileDlgMissingStudyDescription", resourceCulture); }
        }

        public static string TeachingFileDlgPatientID
        {
            get { return ResourceManager.GetString("TeachingFileDlgPatientID", resourceCulture); }
        }

        public static string TeachingFileFromSeries_NotSupportedMsg
        {
            get { return ResourceManager.GetString("TeachingFileFromSeries_NotSupportedMsg", resourceCulture); }
        }

        public static string TeachingFiles
        {
            get { return ResourceManager.GetString("TeachingFiles", resourceCulture); }
        }

        public static string TeachingFilesAStudyMustBeSelectedMessage
        {
            get { return ResourceManager.GetString("TeachingFilesAStudyMustBeSelectedMessage", resourceCulture); }
        }

        public static string TeachingFileSeriesSelect_Caption
        {
            get { return ResourceManager.GetString("TeachingFileSeriesSelect_Caption", resourceCulture); }
        }

        public static string TeachingFileServerConflictMsg
        {
            get { return ResourceManager.GetString("TeachingFileServerConflictMsg", resourceCulture); }
        }

        /// <summary>
        /// The name ends in "Format", but this getter returns the raw resource text. Any
        /// placeholders in that text are filled, if at all, by the caller, not here.
        /// </summary>
        public static string TeachingFileServicesNotAvailableFormat
        {
            get { return ResourceManager.GetString("TeachingFileServicesNotAvailableFormat", resourceCulture); }
        }

        public static string TeachingFilesFeatureNotAvailableMessage
        {
            get { return ResourceManager.GetString("TeachingFilesFeatureNotAvailableMessage", resourceCulture); }
        }

        public static string TeachingFilesNoImagesAreFlaggedMessage
        {
            get { return ResourceManager.GetString("TeachingFilesNoImagesAreFlaggedMessage", resourceCulture); }
        }

        public static string TeachingFilesStudyMustBeOpenedMessage
        {
            get { return ResourceManager.GetString("TeachingFilesStudyMustBeOpenedMessage", resourceCulture); }
        }

        public static string TeachingFileSyncDlgAlreadyAnonymized
        {
            get { return ResourceManager.GetString("TeachingFileSyncDlgAlreadyAnonymized", resourceCulture); }
        }

        public static string TeachingFileSyncDlgCreateNew
        {
            get { return ResourceManager.GetString("TeachingFileSyncDlgCreateNew", resourceCulture); }
        }

        public static string TeachingFileSyncDlgNotRecognized
        {
            get { return ResourceManager.GetString("TeachingFileSyncDlgNotRecognized", resourceCulture); }
        }

        public static string TeachingFileSyncDlgRemoveTeachingFileMark
        {
            get { return ResourceManager.GetString("TeachingFileSyncDlgRemoveTeachingFileMark", resourceCulture); }
        }

        public static string TeachingFileSyncDlgUnknownTeachingFile
        {
            get { return ResourceManager.GetString("TeachingFileSyncDlgUnknownTeachingFile", resourceCulture); }
        }

        public static string TestingDataSource
        {
            get { return ResourceManager.GetString("TestingDataSource", resourceCulture); }
        }

        /// <summary>
        /// The short "TF" keys are independent entries from the longer "TeachingFile" keys above.
        /// Two properties that seem to describe the same thing can still return different text,
        /// because each reads only its own key.
        /// </summary>
        public static string TFCreationError
        {
            get { return ResourceManager.GetString("TFCreationError", resourceCulture); }
        }

        public static string TFEditTitle
        {
            get { return ResourceManager.GetString("TFEditTitle", resourceCulture); }
        }

        public static string TFMessage
        {
            get { return ResourceManager.GetString("TFMessage", resourceCulture); }
        }

        public static string TFNoImagesSelected
        {
            get { return ResourceManager.GetString("TFNoImagesSelected", resourceCulture); }
        }

        public static string TFTitle
        {
            get { return ResourceManager.GetString("TFTitle", resourceCulture); }
        }

        /// <summary>
        /// TFMessage and TFUpdateMessage, like TFTitle and TFEditTitle, are read separately.
        /// Nothing in this class decides which of the two a situation uses.
        /// </summary>
        public static string TFUpdateMessage
        {
            get { return ResourceManager.GetString("TFUpdateMessage", resourceCulture); }
        }

        /// <summary>
        /// Numbered keys carry no meaning in this code, and the zero padding is part of the key.
        /// For example, "ToolConfiguration001" and "ToolConfiguration1" would be two different
        /// resource entries, so the padding must match exactly.
        /// </summary>
        public static string ToolConfiguration001
        {
            get { return ResourceManager.GetString("ToolConfiguration001", resourceCulture); }
        }

        public static string ToolConfiguration002
        {
            get { return ResourceManager.GetString("ToolConfiguration002", resourceCulture); }
        }

        public static string ToolConfiguration003
        {
            get { return ResourceManager.GetString("ToolConfiguration003", resourceCulture); }
        }

        public static string ToolConfiguration004
        {
            get { return ResourceManager.GetString("ToolConfiguration004", resourceCulture); }
        }

        public static string ToolConfiguration005
        {
            get { return ResourceManager.GetString("ToolConfiguration005", resourceCulture); }
        }

        public static string ToolConfiguration006
        {
            get { return ResourceManager.GetString("ToolConfiguration006", resourceCulture); }
        }

        public static string ToolConfiguration007
        {
            get { return ResourceManager.GetString("ToolConfiguration007", resourceCulture); }
        }

        public static string ToolConfiguration008
        {
            get { return ResourceManager.GetString("ToolConfiguration008", resourceCulture); }
        }

        public static string ToolConfiguration009
        {
            get { return ResourceManager.GetString("ToolConfiguration009", resourceCulture); }
        }

        public static string ToolConfiguration010
        {
            get { return ResourceManager.GetString("ToolConfiguration010", resourceCulture); }
        }

        public static string ToolConfiguration011
        {
            get { return ResourceManager.GetString("ToolConfiguration011", resourceCulture); }
        }

        public static string ToolConfiguration012
        {
            get { return ResourceManager.GetString("ToolConfiguration012", resourceCulture); }
        }

        public static string ToolConfiguration013
        {
            get { return ResourceManager.GetString("ToolConfiguration013", resourceCulture); }
        }

        /// <summary>
        /// ToolManager keys pad the number to four digits, unlike the three digits used by
        /// ToolConfiguration. The key is "ToolManager0001", not "ToolManager001", and copying the
        /// numbering pattern from the group above would produce a key that does not match.
        /// </summary>
        public static string ToolManager0001
        {
            get { return ResourceManager.GetString("ToolManager0001", resourceCulture); }
        }

        public static string ToolManager0003
        {
            get { return ResourceManager.GetString("ToolManager0003", resourceCulture); }
        }

        public static string ToolManager0004
        {
            get { return ResourceManager.GetString("ToolManager0004", resourceCulture); }
        }

        public static string ToolManager0005
        {
            get { return ResourceManager.GetString("ToolManager0005", resourceCulture); }
        }

        public static string ToolManager0006
        {
            get { return ResourceManager.GetString("ToolManager0006", resourceCulture); }
        }

        public static string ToolManager0007
        {
            get { return ResourceManager.GetString("ToolManager0007", resourceCulture); }
        }

        public static string ToolManager0008
        {
            get { return ResourceManager.GetString("ToolManager0008", resourceCulture); }
        }

        public static string BELLENOCachingImages
        {
            get { return ResourceManager.GetString("BELLENOCachingImages", resourceCulture); }
        }

        public static string BELLENOCachingImagesTitle
        {
            get { return ResourceManager.GetString("BELLENOCachingImagesTitle", resourceCulture); }
        }

        /// <summary>
        /// The "UnableTo..." keys are separate entries, and each property returns only its own
        /// text. No shared error prefix or suffix is added by this class.
        /// </summary>
        public static string UnableToAddToKeyImages_ImagesDownloading
        {
            get { return ResourceManager.GetString("UnableToAddToKeyImages_ImagesDownloading", resourceCulture); }
        }

        public static string UnableToChangeStudyPriorityForPatient
        {
            get { return ResourceManager.GetString("UnableToChangeStudyPriorityForPatient", resourceCulture); }
        }

        public static string UnableToChangeUser
        {
            get { return ResourceManager.GetString("UnableToChangeUser", resourceCulture); }
        }

        public static string UnableToConnectToDataSource
        {
            get { return ResourceManager.GetString("UnableToConnectToDataSource", resourceCulture); }
        }

        public static string UnableToDisplayDataset
        {
            get { return ResourceManager.GetString("UnableToDisplayDataset", resourceCulture); }
        }

        public static string UnableToDisplayWhatsNew
        {
            get { return ResourceManager.GetString("UnableToDisplayWhatsNew", resourceCulture); }
        }

        public static string UnableToEditDatasource
        {
            get { return ResourceManager.GetString("UnableToEditDatasource", resourceCulture); }
        }

        public static string UnableToExportFilesToDicomEditor
        {
            get { return ResourceManager.GetString("UnableToExportFilesToDicomEditor", resourceCulture); }
        }

        public static string UnableToFuseSeries
        {
            get { return ResourceManager.GetString("UnableToFuseSeries", resourceCulture); }
        }

        public static string UnableToLoadSeries
        {
            get { return ResourceManager.GetString("UnableToLoadSeries", resourceCulture); }
        }

        public static string UnableToOpen_StudyLocked
        {
            get { return ResourceManager.GetString("UnableToOpen_StudyLocked", resourceCulture); }
        }

        public static string UnableToShowUserManual
        {
            get { return ResourceManager.GetString("UnableToShowUserManual", resourceCulture); }
        }

        public static string UnableToShowVideoHelp
        {
            get { return ResourceManager.GetString("UnableToShowVideoHelp", resourceCulture); }
        }

        public static string UnableToTerminateUnresponsiveProcess
        {
            get { return ResourceManager.GetString("UnableToTerminateUnresponsiveProcess", resourceCulture); }
        }

        public static string UnauthorizedAssignForDS
        {
            get { return ResourceManager.GetString("UnauthorizedAssignForDS", resourceCulture); }
        }

        public static string UnresponsiveInstanceRunning
        {
            get { return ResourceManager.GetString("UnresponsiveInstanceRunning", resourceCulture); }
        }

        /// <summary>
        /// The command name and command description are two keys read independently. A caller that
        /// shows both must read both, and editing one entry leaves the other as it was.
        /// </summary>
        public static string UpdateDisplaySetCommandDescription
        {
            get { return ResourceManager.GetString("UpdateDisplaySetCommandDescription", resourceCulture); }
        }

        public static string UpdateDisplaySetCommandName
        {
            get { return ResourceManager.GetString("UpdateDisplaySetCommandName", resourceCulture); }
        }

        public static string UpdateDisplaySetPresentationGroupCommandDescription
        {
            get { return ResourceManager.GetString("UpdateDisplaySetPresentationGroupCommandDescription", resourceCulture); }
        }

        public static string UpdateDisplaySetPresentationGroupCommandName
        {
            get { return ResourceManager.GetString("UpdateDisplaySetPresentationGroupCommandName", resourceCulture); }
        }

        /// <summary>
        /// The getter returns the text only. Whatever choice or outcome the message describes is
        /// handled wherever the text is shown, not in this property.
        /// </summary>
        public static string UserAuthentication_SelectingNoAtExpiredMessage
        {
            get { return ResourceManager.GetString("UserAuthentication_SelectingNoAtExpiredMessage", resourceCulture); }
        }

        public static string UserAuthentication0001
        {
            get { return ResourceManager.GetString("UserAuthentication0001", resourceCulture); }
        }

        public static string UserChangedApplicationRestart
        {
            get { return ResourceManager.GetString("UserChangedApplicationRestart", resourceCulture); }
        }

        public static string UserFeatureLimitExceeded
        {
            get { return ResourceManager.GetString("UserFeatureLimitExceeded", resourceCulture); }
        }

        public static string Viewer_Error_Recovery
        {
            get { return ResourceManager.GetString("Viewer_Error_Recovery", resourceCulture); }
        }

        public static string WaitingForBackgroundProcesses
        {
            get { return ResourceManager.GetString("WaitingForBackgroundProcesses", resourceCulture); }
        }

        public static string WaitingForServerAuthentication
        {
            get { return ResourceManager.GetString("WaitingForServerAuthentication", resourceCulture); }
        }

        /// <summary>
        /// The name suggests a count of seconds, but this getter inserts no number and returns the
        /// text as stored. Any value placed into it comes from the caller.
        /// </summary>
        public static string WaitingXSecondsBeforeShutdown
        {
            get { return ResourceManager.GetString("WaitingXSecondsBeforeShutdown", resourceCulture); }
        }

        public static string Website_not_available
        {
            get { return ResourceManager.GetString("Website_not_available", resourceCulture); }
        }

        public static string WhenReasonable
        {
            get { return ResourceManager.GetString("WhenReasonable", resourceCulture); }
        }

        public static string WindowLevelError
        {
            get { return ResourceManager.GetString("WindowLevelError", resourceCulture); }
        }

        /// <summary>
        /// Each window-level preset name is its own key, and this class offers no collection of
        /// them. Code that lists the presets has to read each property, such as
        /// WinLevelPresets_Bone or WinLevelPresets_Lung, one by one.
        /// </summary>
        public static string WinLevelPresets_Bone
        {
            get { return ResourceManager.GetString("WinLevelPresets_Bone", resourceCulture); }
        }

        public static string WinLevelPresets_Brain
        {
            get { return ResourceManager.GetString("WinLevelPresets_Brain", resourceCulture); }
        }

        public static string WinLevelPresets_Brain2
        {
            get { return ResourceManager.GetString("WinLevelPresets_Brain2", resourceCulture); }
        }

        public static string WinLevelPresets_Digitized
        {
            get { return ResourceManager.GetString("WinLevelPresets_Digitized", resourceCulture); }
        }

        public static string WinLevelPresets_Frame_Grabbed
        {
            get { return ResourceManager.GetString("WinLevelPresets_Frame_Grabbed", resourceCulture); }
        }

        public static string WinLevelPresets_Lung
        {
            get { return ResourceManager.GetString("WinLevelPresets_Lung", resourceCulture); }
        }

        public static string WinLevelPresets_Soft_Tissue
        {
            get { return ResourceManager.GetString("WinLevelPresets_Soft_Tissue", resourceCulture); }
        }

        /// <summary>
        /// Like ToolManager, these form keys use four-digit padding, so the key here is
        /// "WinLevelPresetsForm0001".
        /// </summary>
        public static string WinLevelPresetsForm0001
        {
            get { return ResourceManager.GetString("WinLevelPresetsForm0001", resourceCulture); }
        }

        public static string WinLevelPresetsForm0002
        {
            get { return ResourceManager.GetString("WinLevelPresetsForm0002", resourceCulture); }
        }

        public static string WinLevelPresetsForm0003
        {
            get { return ResourceManager.GetString("WinLevelPresetsForm0003", resourceCulture); }
        }

        public static string WorkflowSequence
        {
            get { return ResourceManager.GetString("WorkflowSequence", resourceCulture); }
        }

        /// <summary>
        /// The WorkListControl keys run from "WorkListControl0001" to "WorkListControl0013", all
        /// padded to four digits. Each is looked up on its own, so the number in a key has no
        /// ordering effect at run time.
        /// </summary>
        public static string WorkListControl0001
        {
            get { return ResourceManager.GetString("WorkListControl0001", resourceCulture); }
        }

        public static string WorkListControl0002
        {
            get { return ResourceManager.GetString("WorkListControl0002", resourceCulture); }
        }

        public static string WorkListControl0003
        {
            get { return ResourceManager.GetString("WorkListControl0003", resourceCulture); }
        }

        public static string WorkListControl0004
        {
            get { return ResourceManager.GetString("WorkListControl0004", resourceCulture); }
        }

        public static string WorkListControl0005
        {
            get { return ResourceManager.GetString("WorkListControl0005", resourceCulture); }
        }

        public static string WorkListControl0006
        {
            get { return ResourceManager.GetString("WorkListControl0006", resourceCulture); }
        }

        public static string WorkListControl0007
        {
            get { return ResourceManager.GetString("WorkListControl0007", resourceCulture); }
        }

        public static string WorkListControl0008
        {
            get { return ResourceManager.GetString("WorkListControl0008", resourceCulture); }
        }

        public static string WorkListControl0009
        {
            get { return ResourceManager.GetString("WorkListControl0009", resourceCulture); }
        }

        public static string WorkListControl0010
        {
            get { return ResourceManager.GetString("WorkListControl0010", resourceCulture); }
        }

        public static string WorkListControl0011
        {
            get { return ResourceManager.GetString("WorkListControl0011", resourceCulture); }
        }

        public static string WorkListControl0012
        {
            get { return ResourceManager.GetString("WorkListControl0012", resourceCulture); }
        }

        public static string WorkListControl0013
        {
            get { return ResourceManager.GetString("WorkListControl0013", resourceCulture); }
        }

        /// <summary>
        /// WorkspaceNotViewed and WorkspaceNotViewedPrompt are two different entries. Reading one
        /// never returns the text of the other.
        /// </summary>
        public static string WorkspaceNotViewed
        {
            get { return ResourceManager.GetString("WorkspaceNotViewed", resourceCulture); }
        }

        public static string WorkspaceNotViewedPrompt
        {
            get { return ResourceManager.GetString("WorkspaceNotViewedPrompt", resourceCulture); }
        }

        public static string WpfHpMammoLayoutPreviewControlInterfaceWorkflowLabel
        {
            get { return ResourceManager.GetString("WpfHpMammoLayoutPreviewControlInterfaceWorkflowLabel", resourceCulture); }
        }

        /// <summary>
        /// The numbered suffix is part of the key exactly as written, for example
        /// "XPPatientCDCreator0002". No arithmetic on the number happens anywhere in this class.
        /// </summary>
        public static string XPPatientCDCreator0002
        {
            get { return ResourceManager.GetString("XPPatientCDCreator0002", resourceCulture); }
        }

        public static string XPPatientCDCreator0004
        {
            get { return ResourceManager.GetString("XPPatientCDCreator0004", resourceCulture); }
        }

        public static string XPPatientCDCreator0005
        {
            get { return ResourceManager.GetString("XPPatientCDCreator0005", resourceCulture); }
        }

        public static string You_Are_Closing_The_Study_Of
        {
            get { return ResourceManager.GetString("You_Are_Closing_The_Study_Of", resourceCulture); }
        }

        public static string YouCanOnlyChangeTheStatusOfAnOpenStudyMessage
        {
            get { return ResourceManager.GetString("YouCanOnlyChangeTheStatusOfAnOpenStudyMessage", resourceCulture); }
        }

        public static string YouDoNotHavePermissionToReviewStudies
        {
            get { return ResourceManager.GetString("YouDoNotHavePermissionToReviewStudies", resourceCulture); }
        }

        /// <summary>
        /// These getters return display text for zoom choices only. No code here links them to the
        /// zoom constants in Commands, so a caller that matches a label to a command makes that
        /// pairing itself.
        /// </summary>
        public static string ZoomType_Custom
        {
            get { return ResourceManager.GetString("ZoomType_Custom", resourceCulture); }
        }

        public static string ZoomType_NoZoom
        {
            get { return ResourceManager.GetString("ZoomType_NoZoom", resourceCulture); }
        }

        public static string ZoomType_ToFill
        {
            get { return ResourceManager.GetString("ZoomType_ToFill", resourceCulture); }
        }
    }

    /// <summary>
    /// Sealed and empty, this type behaves exactly like List&lt;StudyDocumentViewModel&gt;: items
    /// keep insertion order and duplicates are accepted, since no checks are added. Because it is
    /// internal, the type name can be used only within this assembly. It cannot be subclassed, so
    /// any added behavior would have to go on this class itself.
    /// </summary>
    internal sealed class StudyList : List<StudyDocumentViewModel>
    {
    }

    /// <summary>
    /// Publishes each viewer command as a uint constant equal to the ordinal of the matching
    /// private enum member. Callers compare or switch on these numbers without seeing the enum.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Members take implicit int values from 0 upward in declaration order, so NoZoomImages is
        /// 0, ChooseImageLayout is 1 and ZoomImagesToFill is 13. Inserting, removing or reordering
        /// a member renumbers every member after it, which changes the public constants below as
        /// well.
        /// </summary>
        private enum Command
        {
            /// <summary>
            /// As the first member, this gets 0. That is also the default value of a uint, so an
            /// unset uint command variable compares equal to NoZoomImages.
            /// </summary>
            NoZoomImages,
            ChooseImageLayout,
            ChooseWindowLevel,
            CrossLocalize,
            /// <summary>
            /// Counting from 0, ReloadSelectedImages is the fifth member, so its value is 4.
            /// </summary>
            ReloadSelectedImages,
            SelectActiveImage,
            SelectFromLastSelectedImage,
            SetImageLayout,
            ShowContextMenu,
            /// <summary>
            /// SubtractImage is the tenth member, so its value is 9. Adding a member above this
            /// line would make it 10 and shift every constant that follows.
            /// </summary>
            SubtractImage,
            SyncWithSeries,
            ToggleActiveImageSelection,
            /// <summary>
            /// Although ZoomImagesToFit and ZoomImagesToFill are declared near the top of the
            /// constants below, here they are the last two members, with values 12 and 13. The
            /// order of the constant declarations has no effect on their values.
            /// </summary>
            ZoomImagesToFit,
            ZoomImagesToFill
        }

        /// <summary>
        /// Each constant is cast explicitly because the enum's underlying type is int. All values
        /// here are between 0 and 13, so the cast to uint keeps each number unchanged. Since these
        /// are const, the compiler copies the number into every caller, so code compiled against an
        /// older enum order keeps the old numbers until it is rebuilt.
        /// </summary>
        public const uint NoZoomImages = (uint)Command.NoZoomImages;

        /// <summary>
        /// Traced: ZoomImagesToFit is the thirteenth enum member counting from NoZoomImages at 0,
        /// so this constant is 12.
        /// </summary>
        public const uint ZoomImagesToFit = (uint)Command.ZoomImagesToFit;

        /// <summary>
        /// ZoomImagesToFill is the last enum member, so this constant is 13, the highest command
        /// value.
        /// </summary>
        public const uint ZoomImagesToFill = (uint)Command.ZoomImagesToFill;

        /// <summary>
        /// ChooseImageLayout directly follows NoZoomImages in the enum, so this constant is 1.
        /// </summary>
        public const uint ChooseImageLayout = (uint)Command.ChooseImageLayout;

        public const uint ChooseWindowLevel = (uint)Command.ChooseWindowLevel;

        /// <summary>
        /// CrossLocalize is the fourth enum member, so this constant is 3.
        /// </summary>
        public const uint CrossLocalize = (uint)Command.CrossLocalize;

        public const uint ReloadSelectedImages = (uint)Command.ReloadSelectedImages;

        /// <summary>
        /// SelectActiveImage is 5 and the next constant, SelectFromLastSelectedImage, is 6, because
        /// the two are adjacent in the enum.
        /// </summary>
        public const uint SelectActiveImage = (uint)Command.SelectActiveImage;

        public const uint SelectFromLastSelectedImage = (uint)Command.SelectFromLastSelectedImage;

        /// <summary>
        /// SetImageLayout is 7 and ShowContextMenu is 8, following their enum positions.
        /// </summary>
        public const uint SetImageLayout = (uint)Command.SetImageLayout;

        public const uint ShowContextMenu = (uint)Command.ShowContextMenu;

        public const uint SubtractImage = (uint)Command.SubtractImage;

        /// <summary>
        /// SyncWithSeries is the eleventh enum member, so this constant is 10.
        /// </summary>
        public const uint SyncWithSeries = (uint)Command.SyncWithSeries;

        /// <summary>
        /// ToggleActiveImageSelection is 11. With this line, each of the fourteen enum members has
        /// exactly one constant, and the values 0 through 13 are all distinct with no gaps.
        /// </summary>
        public const uint ToggleActiveImageSelection = (uint)Command.ToggleActiveImageSelection;
    }
}
