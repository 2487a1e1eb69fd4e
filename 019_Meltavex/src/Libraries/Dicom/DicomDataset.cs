/*
 * Wraps a DICOM element collection behind typed getters and setters keyed by the Tag enum. The
 * collection is either a top-level ElementList or a single sequence element. Setters first resolve
 * the value representation through LookupVR's three dictionaries and convert the input to the
 * matching .NET type or string. They then call SetTag, which creates, replaces or appends values
 * through GetElement, Remove and AddElement. Getters run the other way: they fetch the element,
 * convert its value by its stored VR, and several of them return true with zero or an empty string
 * when parsing raises FormatException. The nested Patient, Study, Series and Image wrappers and
 * the GetData table all read and write through these same methods.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using StreamReader = System.IO.StreamReader;

#endregion

namespace Meltavex.Libraries.Dicom
{
    #region DicomDataset

    public class DicomDataset : Model
    {
        #region Enums

        /// <summary>
        /// Dicom data type.
        /// </summary>
        public enum DatasetType : byte
        {
            /// <summary>
            /// Members count up from 0 in byte storage; Unknown is the value the Type property
            /// falls back to when none of its checks match.
            /// </summary>
            Unknown = 0,
            Image,
            StructuredReport,
            PresentationState,
            WaveForm,
            Doc,
            MeltavexDiagnosticReport
        }

        /// <summary>
        /// Dicom tags implemented by the dataset.
        /// </summary>
        public enum Tag : uint
        {
            /// <summary>
            /// Each value packs a DICOM tag as group in the high 16 bits and element in the low 16
            /// bits, so 0x00100010 is group 0010, element 0010; casts to VrDictionary.Tags and uint
            /// rely on this layout.
            /// </summary>
            NR_INTERNAL_IMAGE_INDEX = 0x00010001,
            MEDIA_STORAGE_SOP_CLASS_UID = 0x00020002,
            MEDIA_STORAGE_SOP_INSTANCE_UID = 0x00020003,
            IMPLEMENTATION_VERSION_NAME = 0x00020013,
            SOURCE_APPLICATION_ENTITY_TITLE = 0x00020016,

            /// <summary>
            /// Groups 0025, 0027, 0029 and 0071 are odd, which DICOM reserves for private data, so
            /// setters for these entries work only when one of LookupVR's dictionaries defines a VR
            /// for them.
            /// </summary>
            NR_COMPRESSION_RATIO = 0x00251003,
            NR_KEY_IMAGE_FLAG = 0x00251005,
            NR_TEACHING_FILE_FLAG = 0x00251007,
            NR_AUDIO_ANNOTATION = 0x00251009,
            NR_PACS_VERSION = 0x0025100b,
            NR_FILE_VERSION = 0x0025100d,
            NR_PIXEL_OFFSET = 0x0025100f,
            NR_SITE_CODE = 0x00251011,
            NR_ZOOM_X = 0x00251013,
            NR_ZOOM_Y = 0x00251015,
            NR_ZOOM_WIDTH = 0x00251017,
            NR_ZOOM_HEIGHT = 0x00251019,
            NR_WINDOW_CENTER = 0x0025101b,
            NR_WINDOW_WIDTH = 0x0025101d,
            NR_NUMBER_OF_EXTRA_CHUNKS = 0x0025101f,
            NR_MOVIE_FLAG = 0x00251021,
            NR_PIXEL_SPACING = 0x00251023,
            NR_ORIGINAL_SERIES_UID = 0x00251025,
            NR_ORIGINAL_STUDY_UID = 0x00251026,
            NR_ORIGINAL_PATIENT_NAME = 0x00251027,
            NR_ORIGINAL_IMAGE_NUMBER = 0x00251029,
            NR_ORIGINAL_SOP_INSTANCE_UID = 0x0025102b,
            NR_ORIGINAL_NUMBER_OF_FRAMES = 0x0025102d,
            NR_PATIENT_GROUP = 0x0025102f,
            NR_COLOR_MAP_NAME = 0x00251031,

            NR_MISSION_NAME = 0x00271001,
            NR_MISSION_PRESIDENT_NAME = 0x00271002,
            NR_MISSION_PRESIDENT_PHONE = 0x00271003,
            NR_MISSION_PRESIDENT_EMAIL = 0x00271004,
            NR_MISSION_DOCTOR_NAME = 0x00271005,
            NR_MISSION_DOCTOR_PHONE = 0x00271006,
            NR_MISSION_DOCTOR_EMAIL = 0x00271007,
            NR_START_DATE = 0x00271008,
            NR_PARENT_NAME = 0x00271009,
            NR_PARENT_PHONE = 0x00271010,
            NR_HOME_CITY = 0x00271011,
            NR_HOME_STATE = 0x00271012,

            NR_REVIEW_SYSTEMS = 0x00291001,
            NR_GENERAL_SYMPTOMS = 0x00291002,
            NR_RESP_RATE = 0x00291003,
            NR_BLOOD_PRESSURE = 0x00291004,
            NR_OXYGEN_PERCENTAGE = 0x00291005,
            NR_LAB_TESTS_1 = 0x00291006,
            NR_LAB_TESTS_2 = 0x00291007,
            NR_PATHOLOGY = 0x00291008,
            NR_PATIENT_HEIGHT = 0x00291009,
            NR_PATIENT_WEIGHT = 0x0029100a,
            NR_TEMPERATURE = 0x0029100b,
            NR_ALLERGIES = 0x0029100c,
            NR_SURGERIES = 0x0029100d,
            NR_PAST_MED_PROBLEMS = 0x0029100e,
            NR_MEDICATIONS = 0x0029100f,
            NR_MENTAL_ILLNESS = 0x00291010,
            NR_HEART_RATE = 0x00291011,

            NR_ANNOTATION_DATA = 0x00711001,
            NR_ANNOTATION_USERNAME = 0x00711002,
            /// <summary>
            /// Annotation date and time are stored as text, so GetDate parses them by digit count
            /// like any other DA or TM value.
            /// </summary>
            NR_ANNOTATION_DATE = 0x00711003, // DA
            NR_ANNOTATION_TIME = 0x00711004, // TM

            /* General */
            SPECIFIC_CHARACTER_SET = 0x00080005,
            SOP_CLASS_UID = 0x00080016,
            SOP_INSTANCE_UID = 0x00080018,
            STUDY_DATE = 0x00080020,
            SERIES_DATE = 0x00080021,
            ACQUISITION_DATE = 0x00080022,
            CONTENT_DATE = 0x00080023,
            STUDY_TIME = 0x00080030,
            SERIES_TIME = 0x00080031,
            ACQUISITION_TIME = 0x00080032,
            CONTENT_TIME = 0x00080033,
            ACCESSION_NUMBER = 0x00080050,
            MODALITY = 0x00080060,
            MODALITIES_IN_STUDY = 0x00080061,
            MANUFACTURER = 0x00080070,
            INSTITUTION_NAME = 0x00080080,
            INSTITUTION_ADDRESS = 0x00080081,
            REFERRING_PHYSICIAN = 0x00080090,
            REQUESTED_PROCEDURE_CODE_VALUE = 0x00080100,
            REQUESTED_PROCEDURE_CODE_SCHEME_DESIGNATOR = 0x00080102,
            REQUESTED_PROCEDURE_CODE_MEANING = 0x00080104,
            STATION_NAME = 0x00081010,
            STUDY_DESCRIPTION = 0x00081030,
            SERIES_DESCRIPTION = 0x0008103E,
            INSTITUTIONAL_DEPARTMENT_NAME = 0x00081040,
            PERFORMING_PHYSICIANS_NAME = 0x00081050,
            PHYSICIAN_READING_STUDY = 0x00081060,
            TECHNICIAN = 0x00081070,
            REFERENCED_PERFORMED_PROCEDURE_STEP_SEQUENCE = 0x00081111,
            REFERENCED_SOP_CLASS_UID = 0x00081150,
            REFERENCED_SOP_INSTANCE_UID = 0x00081155,

            REFERENCED_IMAGE_SEQUENCE = 0x00082112,
            START_TRIM = 0x00082142,
            STOP_TRIM = 0x00082143,
            RECOMMENDED_DISPLAY_FRAME_RATE = 0x00082144,

            /* Patient module */
            PATIENT_NAME = 0x00100010,
            PATIENT_ID = 0x00100020,
            PATIENT_BIRTH_DATE = 0x00100030,
            PATIENT_BIRTH_TIME = 0x00100032,
            PATIENT_GENDER = 0x00100040,
            PATIENT_AGE = 0x00101010,
            MEDICAL_ALERTS = 0x00102000,
            CONTRAST_ALLERGIES = 0x00102110,
            PATIENTS_TELEPHONE_NUMBERS = 0x00102154,
            ADDITIONAL_PATIENT_HISTORY = 0x001021B0,

            /* Image module */
            CONTRAST = 0x00180010,
            SEQUENCE_VARIANT = 0x00180021,
            CINE_RATE = 0x00180040,
            SLICE_THICKNESS = 0x00180050,
            KVP = 0x00180060,
            REPETITION_TIME = 0x00180080,
            ECHO_TIME = 0x00180081,
            INVERSION_TIME = 0x00180082,
            ECHO_NUMBERS = 0x00180086,
            SLICE_SPACING = 0x00180088,
            ECHO_TRAIN_LENGTH = 0x00180091,
            DEVICE_SERIAL_NUMBER = 0x00181000,
            PLATE_ID = 0x00181004,
            TRIGGER_TIME = 0x00181060,
            FRAME_TIME = 0x00181063,
            FRAME_TIME_VECTOR = 0x00181065,
            RECONSTRUCTION_DIAMETER = 0x00181100,
            DISTANCE_TO_DETECTOR = 0x00181110,
            DISTANCE_TO_PATIENT = 0x00181111,
            GANTRY_TILT = 0x00181120,
            TABLE_HEIGHT = 0x00181130,
            ROTATION_DIRECTION = 0x00181140,
            FIELD_OF_VIEW_DIMENSIONS = 0x00181149,
            EXPOSURE_TIME = 0x00181150,
            XRAY_TUBE_CURRENT = 0x00181151,
            FILTER_TYPE = 0x00181160,
            IMAGER_PIXEL_SPACING = 0x00181164,
            BODY_PART_THICKNESS = 0x001811A0,
            COMPRESSION_FORCE = 0x001811A2,
            CONVOLUTION_KERNEL = 0x00181210,
            PREFERRED_PLAYBACK_SEQUENCING = 0x00181244,
            FLIP_ANGLE = 0x00181314,
            PATIENT_POSITION = 0x00185100,
            SEQUENCE_OF_US_REGIONS = 0x00186011,
            PHYSICAL_UNITS_X_DIR = 0x00186024,
            PHYSICAL_UNITS_Y_DIR = 0x00186026,
            PHYSICAL_DELTA_X = 0x0018602c,
            PHYSICAL_DELTA_Y = 0x0018602e,
            PULSE_SEQUENCE_NAME = 0x00189005,

            /* frame of reference module */
            STUDY_INSTANCE_UID = 0x0020000D,
            SERIES_INSTANCE_UID = 0x0020000E,
            STUDY_ID = 0x00200010,
            SERIES_NUMBER = 0x00200011,
            ACQUISITION_NUMBER = 0x00200012,
            INSTANCE_NUMBER = 0x00200013,
            IMAGE_POSITION_PATIENT = 0x00200032,
            IMAGE_ORIENTATION_PATIENT = 0x00200037,
            FRAME_OF_REFERENCE_UID = 0x00200052,
            IMAGE_LATERALITY = 0x00200062,
            SLICE_LOCATION = 0x00201041,

            IMAGE_COMMENTS = 0x00204000,

            /* Image presentation module */
            SAMPLES_PER_PIXEL = 0x00280002,
            PHOTOMETRIC_INTERPRETATION = 0x00280004,
            PLANAR_CONFIGURATION = 0x00280006,
            NUMBER_OF_FRAMES = 0x00280008,
            ROWS = 0x00280010,
            COLUMNS = 0x00280011,
            PIXEL_SPACING = 0x00280030,
            BITS_ALLOCATED = 0x00280100,
            BITS_STORED = 0x00280101,
            HIGH_BIT = 0x00280102,
            PIXEL_REPRESENTATION = 0x00280103,
            SMALLEST_VALID_PIXEL_VALUE_RETIRED = 0x00280104,
            LARGEST_VALID_PIXEL_VALUE_RETIRED = 0x00280105,
            SMALLEST_IMAGE_PIXEL_VALUE = 0x00280106,
            LARGEST_IMAGE_PIXEL_VALUE = 0x00280107,
            PIXEL_PADDING_VALUE = 0x00280120,
            WINDOW_CENTER = 0x00281050,
            WINDOW_WIDTH = 0x00281051,
            RESCALE_INTERCEPT = 0x00281052,
            RESCALE_SLOPE = 0x00281053,
            RECOMMENDED_VIEWING_MODE = 0x00281090,

            RED_PALETTE_COLOR_LUT_DESCRIPTOR = 0x00281101,
            GREEN_PALETTE_COLOR_LUT_DESCRIPTOR = 0x00281102,
            BLUE_PALETTE_COLOR_LUT_DESCRIPTOR = 0x00281103,
            RED_PALETTE_COLOR_LUT_DATA = 0x00281201,
            GREEN_PALETTE_COLOR_LUT_DATA = 0x00281202,
            BLUE_PALETTE_COLOR_LUT_DATA = 0x00281203,

            LOSSY_IMAGE_COMPRESSION = 0x00282110,
            LOSSY_IMAGE_COMPRESSION_RATIO = 0x00282112,

            BURNED_IN_ANNOTATION = 0x00280301,

            VOI_LUT_DESCRIPTOR = 0x00283002,
            VOI_LUT_DATA = 0x00283006,
            VOI_LUT = 0x00283010,

            /* cine */
            REPRESENTATIVE_FRAME_NUMBER = 0x00286010,

            /* DSA presentation */
            MASK_SUBTRACTION_SEQUENCE = 0x00286100,
            MASK_OPERATION = 0x00286101,
            APPLICABLE_FRAME_RANGE = 0x00286102,
            MASK_FRAME_NUMBERS = 0x00286110,
            MASK_SUB_PIXEL_SHIFT = 0x00286114,

            /* Mammo */
            REQUESTING_PHYSICIAN = 0x00321032,
            REQUESTED_PROCEDURE_DESCRIPTION = 0x00321060,
            REQUESTED_PROCEDURE_CODE_SEQUENCE = 0x00321064,
            REQUESTED_CONTRAST_AGENT = 0x00321070,
            STUDY_COMMENTS = 0x00324000,

            /* HL7 Specific */
            ADMISSION_ID = 0x00380010,

            /* schedule proc module */
            SCHEDULED_STATION_AE_TITLE = 0x00400001,
            SCHEDULED_PROCEDURE_STEP_START_DATE = 0x00400002,
            SCHEDULED_PROCEDURE_STEP_START_TIME = 0x00400003,
            SCHEDULED_PROCEDURE_STEP_END_DATE = 0x00400004,
            SCHEDULED_PROCEDURE_STEP_END_TIME = 0x00400005,
            SCHEDULED_PERFORMING_PHYSICIANS_NAME = 0x00400006,
            SCHEDULED_PROCEDURE_STEP_DESCRIPTION = 0x00400007,
            SCHEDULED_PROCEDURE_STEP_ID = 0x00400009,
            SCHEDULED_STATION_NAME = 0x00400010,
            SCHEDULED_PROCEDURE_STEP_LOCATION = 0x00400011,
            PRE_MEDICATION = 0x00400012,
            SCHEDULED_PROCEDURE_STEP_SEQUENCE = 0x00400100,
            COMMENTS_ON_THE_SCHEDULED_PROCEDURE_STEP = 0x00400400,
            REQUESTED_PROCEDURE_ID = 0x00401001,
            REASON_FOR_THE_REQUESTED_PROCEDURE = 0x00401002,
            REQUESTED_PROCEDURE_PRIORITY = 0x00401003,
            REQUESTED_PROCEDURE_LOCATION = 0x00401005,
            PLACER_ORDER_NUMBER = 0x00402016,
            FILLER_ORDER_NUMBER = 0x00402017,

            /* SR Document content module */
            VERIFYING_ORGANIZATION = 0x0040a027,
            VERIFICATION_DATETIME = 0x0040a030,
            VERIFYING_OBSERVER_SEQUENCE = 0x0040a073,
            VERIFYING_OBSERVER_NAME = 0x0040a075,
            VERIFYING_OBSERVER_ID_CODE_SEQUENCE = 0x0040a088,
            REFERENCED_REQUEST_SEQUENCE = 0x0040a370,
            COMPLETION_FLAG = 0x0040a491,
            VERIFICATION_FLAG = 0x0040a493,

            /* EncapsulatedDocument */
            DOCUMENT_TITLE = 0x00420010,
            ENCAPSULATED_DOCUMENT = 0x00420011,
            ENCAPSULATED_DOCUMENT_MIME_TYPE = 0x00420012,

            /* Overlay tags */
            OVERLAY_GROUP_LENGTH = 0x60000000,
            OVERLAY_ROWS = 0x60000010,
            OVERLAY_COLUMNS = 0x60000011,
            OVERLAY_PLANES = 0x60000012,
            NUMBER_OF_FRAMES_IN_OVERLAY = 0x60000015,
            OVERLAY_DESCRIPTION = 0x60000022,
            OVERLAY_TYPE = 0x60000040,
            OVERLAY_SUBTYPE = 0x60000045,
            OVERLAY_ORIGIN = 0x60000050,
            IMAGE_FRAME_ORIGIN = 0x60000051,
            OVERLAY_PLANE_ORIGIN = 0x60000052,
            OVERLAY_BITS_ALLOCATED = 0x60000100,
            OVERLAY_BIT_POSITION = 0x60000102,

            ROI_AREA = 0x60001301,
            ROI_MEAN = 0x60001302,
            ROI_STANDARD_DEVIATION = 0x60001303,

            OVERLAY_LABEL = 0x60001500,
            OVERLAY_DATA = 0x60003000,

            /* Pixel data tag */
            PIXEL_DATA = 0x7fe00010,

            /// <summary>
            /// Group 6001 is odd and therefore private, unlike the standard overlay entries of
            /// group 6000 above.
            /// </summary>
            NR_OVERLAY_COUNT = 0x60011000,
            NR_OVERLAY_DATA = 0x60011001,
            NR_OVERLAY_USERNAME = 0x60011002,
            NR_OVERLAY_DATE = 0x60011003,
            NR_OVERLAY_TIME = 0x60011004,

            /* Private overlay tags of older files, one set in each overlay group */
            NR_OVERLAY_PRIVATE_1 = (uint)OldMeltavexTag.NR_OVERLAY_DATA,
            NR_OVERLAY_PRIVATE_2 = (uint)OldMeltavexTag.NR_OVERLAY_USERNAME,
            NR_OVERLAY_PRIVATE_3 = (uint)OldMeltavexTag.NR_OVERLAY_DATE,
            NR_OVERLAY_PRIVATE_4 = (uint)OldMeltavexTag.NR_OVERLAY_TIME,

            /* Private compression tags of older files (the legacy compression fields) */
            COMPRESSION_FACTOR = (uint)OldMeltavexTag.NR_COMPRESSION_RATIO,
            COMPRESSION_VERSION = (uint)OldMeltavexTag.NR_5_1_COMPATIBILITY,
            COMPRESSION_LIBRARY = (uint)OldMeltavexTag.NR_COMPRESSION_LIB_NAME,
            COMPRESSION_LIBRARY_VERSION = (uint)OldMeltavexTag.NR_PIXEL_OFFSET,
            COMPRESSION_DISABLED = (uint)OldMeltavexTag.NR_MOVIE_FLAG,

            /* Private tags dropped from all but the last frame of a split multi-frame image */
            PRIVATE_CREATOR_6003 = 0x60030010,
            PRIVATE_6003_1010 = 0x60031010,
            PRIVATE_CREATOR_7FE1 = 0x7fe10010,
            PRIVATE_7FE1_1001 = 0x7fe11001,
        }

        #endregion

        #region Static

        /// <summary>
        /// Created with useUserOverride false, so GetFloatList parses decimal text with fixed en-US
        /// rules, whatever the user's regional settings.
        /// </summary>
        private static readonly CultureInfo _culture;
        /// <summary>
        /// Public, static and mutable, so every instance shares it; GetString with cleanIt replaces
        /// each listed character with a space.
        /// </summary>
        public static readonly List<char> InvalidChars;

        /// <summary>
        /// The legacy private tags.
        /// </summary>
        public Tag[] NRPrivateTags = new Tag[]{    (Tag)OldMeltavexTag.NR_COMPRESSION_RATIO, 
                                                        (Tag)OldMeltavexTag.NR_KEY_IMAGE_FLAG,
                                                        (Tag)OldMeltavexTag.NR_TEACHING_FILE_FLAG, 
                                                        (Tag)OldMeltavexTag.NR_STUDY_OF_INTEREST,
                                                        (Tag)OldMeltavexTag.NR_ANNOTATING_DOCTOR, 
                                                        (Tag)OldMeltavexTag.NR_ANNOTATION_DATE,
                                                        (Tag)OldMeltavexTag.NR_PEN_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_TEXT_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_MEASURE_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_ANGLE_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_AUDIO_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_CURSOR_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_5_1_COMPATIBILITY, 
                                                        (Tag)OldMeltavexTag.NR_COMPRESSION_LIB_NAME,
                                                        (Tag)OldMeltavexTag.NR_PACS_VERSION, 
                                                        (Tag)OldMeltavexTag.NR_FILE_VERSION,
                                                        (Tag)OldMeltavexTag.NR_PIXEL_OFFSET, 
                                                        (Tag)OldMeltavexTag.NR_COMPRESSED_DCM_ANNOTATIONS,
                                                        (Tag)OldMeltavexTag.NR_SITE_CODE, 
                                                        (Tag)OldMeltavexTag.NR_TECH_SETTINGS,
                                                        (Tag)OldMeltavexTag.NR_PREV_ANNOTATING_DOCTOR, 
                                                        (Tag)OldMeltavexTag.NR_PREV_ANNOTATION_DATE,
                                                        (Tag)OldMeltavexTag.NR_PREV_LINE_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_PREV_TEXT_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_PREV_MEASURE_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_PREV_ANGLE_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_PREV_AUDIO_ANNOTATION, 
                                                        (Tag)OldMeltavexTag.NR_PREV_CURSOR_ANNOTATION,
                                                        (Tag)OldMeltavexTag.NR_ZOOM_X_SOURCE_53, 
                                                        (Tag)OldMeltavexTag.NR_ZOOM_Y_SOURCE_53,
                                                        (Tag)OldMeltavexTag.NR_ZOOM_X_FACTOR_53, 
                                                        (Tag)OldMeltavexTag.NR_ZOOM_Y_FACTOR_53,
                                                        (Tag)OldMeltavexTag.NR_MILENEX_INFO, 
                                                        (Tag)OldMeltavexTag.NR_REVIEW_DATE,
                                                        (Tag)OldMeltavexTag.NR_REVIEW_TIME, 
                                                        (Tag)OldMeltavexTag.NR_REVIEW_USER,
                                                        (Tag)OldMeltavexTag.NR_ZOOM_X, 
                                                        (Tag)OldMeltavexTag.NR_ZOOM_Y,
                                                        (Tag)OldMeltavexTag.NR_ZOOM_WIDTH, 
                                                        (Tag)OldMeltavexTag.NR_ZOOM_HEIGHT,
                                                        (Tag)OldMeltavexTag.NR_WINDOW_CENTER, 
                                                        (Tag)OldMeltavexTag.NR_WINDOW_WIDTH,
                                                        (Tag)OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS, 
                                                        (Tag)OldMeltavexTag.NR_MOVIE_FLAG,
                                                        (Tag)OldMeltavexTag.NR_PIXEL_SPACING, 
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_SERIES_UID,
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_STUDY_UID, 
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_PATIENT_NAME,
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_IMAGE_NUMBER, 
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_SOP_INSTANCE_UID,
                                                        (Tag)OldMeltavexTag.NR_ORIGINAL_NUMBER_OF_FRAMES, 
                                                        (Tag)OldMeltavexTag.NR_PATIENT_GROUP, 
                                                        (Tag)OldMeltavexTag.NR_MISSION_NAME,
                                                        (Tag)OldMeltavexTag.NR_MISSION_PRESIDENT_NAME, 
                                                        (Tag)OldMeltavexTag.NR_MISSION_PRESIDENT_PHONE,
                                                        (Tag)OldMeltavexTag.NR_MISSION_PRESIDENT_EMAIL, 
                                                        (Tag)OldMeltavexTag.NR_MISSION_DOCTOR_NAME,
                                                        (Tag)OldMeltavexTag.NR_MISSION_DOCTOR_PHONE, 
                                                        (Tag)OldMeltavexTag.NR_MISSION_DOCTOR_EMAIL,
                                                        (Tag)OldMeltavexTag.NR_START_DATE, 
                                                        (Tag)OldMeltavexTag.NR_PARENT_NAME,
                                                        (Tag)OldMeltavexTag.NR_PARENT_PHONE, 
                                                        (Tag)OldMeltavexTag.NR_HOME_CITY,
                                                        (Tag)OldMeltavexTag.NR_HOME_STATE, 
                                                        (Tag)OldMeltavexTag.NR_REVIEW_SYSTEMS,
                                                        (Tag)OldMeltavexTag.NR_GENERAL_SYMPTOMS, 
                                                        (Tag)OldMeltavexTag.NR_RESP_RATE,
                                                        (Tag)OldMeltavexTag.NR_BLOOD_PRESSURE, 
                                                        (Tag)OldMeltavexTag.NR_OXYGEN_PERCENTAGE,
                                                        (Tag)OldMeltavexTag.NR_LAB_TESTS_1, 
                                                        (Tag)OldMeltavexTag.NR_LAB_TESTS_2,
                                                        (Tag)OldMeltavexTag.NR_PATHOLOGY, 
                                                        (Tag)OldMeltavexTag.NR_PATIENT_HEIGHT,
                                                        (Tag)OldMeltavexTag.NR_PATIENT_WEIGHT, 
                                                        (Tag)OldMeltavexTag.NR_TEMPERATURE,
                                                        (Tag)OldMeltavexTag.NR_ALLERGIES, 
                                                        (Tag)OldMeltavexTag.NR_SURGERIES,
                                                        (Tag)OldMeltavexTag.NR_PAST_MED_PROBLEMS, 
                                                        (Tag)OldMeltavexTag.NR_MEDICATIONS,
                                                        (Tag)OldMeltavexTag.NR_MENTAL_ILLNESS, 
                                                        (Tag)OldMeltavexTag.NR_HEART_RATE};

        /// <summary>
        /// Runs once before first use of the type; it builds the shared character list and reads
        /// the time-format preference, and any registry failure leaves 12-hour display in place.
        /// </summary>
        static DicomDataset()
        {
            // The period decimal separator of this culture matches the DS text stored in DICOM
            // values.
            _culture = new CultureInfo("en-US", false);

            InvalidChars = new List<char>();
            // Path and file-name characters are combined; duplicates between the two sets are
            // harmless because the list is only used for Replace calls.
            InvalidChars.AddRange(Path.GetInvalidPathChars());
            InvalidChars.AddRange(Path.GetInvalidFileNameChars());
            InvalidChars.Add(Path.AltDirectorySeparatorChar);
            InvalidChars.Add(Path.DirectorySeparatorChar);
            InvalidChars.Add(Path.VolumeSeparatorChar);
            // Caret is the DICOM name component separator and the apostrophe, comma, asterisk and
            // question mark are added so cleaned values can also serve in paths and queries.
            InvalidChars.AddRange(new char[] { '^', '\'', ',', '*', '?' });

            try
            {
                // Set before the registry read so a missing key, a missing value or an exception
                // all leave the default of false.
                Use24HourTime = false;

                // Reads the current user's Windows regional settings; OpenSubKey returns null when
                // the key is absent, which is handled below.
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\International");

                if (key != null)
                {
                    // The using block disposes the key handle once the value has been read.
                    using (key)
                    {
                        string s = (string)key.GetValue("sTimeFormat");

                        // The .NET time format convention uses uppercase H for 24-hour clock
                        // hours, so "HH:mm:ss" turns 24-hour display on while "h:mm:ss tt" leaves
                        // it off.
                        if (s != null)
                            Use24HourTime = s.IndexOf('H') >= 0;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// One of the two backing stores; at most one of _dataset and _element is set through the
        /// constructors and the Dataset and Element setters, and every accessor checks _dataset
        /// first.
        /// </summary>
        private Meltavex.Common.DicomData.ElementList _dataset;
        /// <summary>
        /// Set when the instance wraps a sequence element; lookups, adds and removes then go
        /// through the element's sequence-item methods instead of an ElementList.
        /// </summary>
        private Element _element;
        /// <summary>
        /// Generates a new Dicom UID.
        /// </summary>
        /// <returns>The UID.</returns>
        public static string GenerateUID()
        {
            // Delegates UID creation to Uid.Generate with a fixed numeric argument and returns its
            // string form.
            return Uid.Generate(114051UL).ToString();
        }

        /// <summary>
        /// Leaves both backing fields null, so reads find nothing and AddElement silently drops
        /// elements until Dataset or Element is assigned.
        /// </summary>
        public DicomDataset()
        { }

        /// <summary>
        /// Creates an empty SQ element for the given tag, so the instance starts in sequence mode
        /// and can later be attached to a parent with SetSequence.
        /// </summary>
        public DicomDataset(Tag tag)
        {
            _element = new Element((Meltavex.Common.DicomData.VrDictionary.Tags)tag, VR.SQ);
        }

        /// <summary>
        /// Wraps the caller's list by reference, so changes made through this instance show up in
        /// that list.
        /// </summary>
        public DicomDataset(Meltavex.Common.DicomData.ElementList dataset)
        {
            _dataset = dataset;
        }

        /// <summary>
        /// Wraps an existing element, typically a sequence returned by GetSequence, so edits go
        /// straight into that element.
        /// </summary>
        public DicomDataset(Element element)
        {
            _element = element;
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Static, so one setting governs time display for every instance in the process.
        /// </summary>
        private static bool _bUse24HourTime;

        /// <summary>
        /// Read by GetString for TM values to choose between a 24-hour format string and the
        /// culture's short time format.
        /// </summary>
        public static bool Use24HourTime
        {
            get { return _bUse24HourTime; }
            set { _bUse24HourTime = value; }
        }

        #endregion

        #region DatasetType

        /// <summary>
        /// The type of data in this Dicom dataset.
        /// </summary>
        public DatasetType Type
        {
            // Checks run in a fixed order, so the first match wins: a dataset that is both a
            // Meltavex report and has pixel data reports MeltavexDiagnosticReport, and an image
            // whose modality is "SR" reports Image.
            get
            {
                // GetIOD binds the IOD to _dataset, so in sequence mode the IOD is given a null
                // list.
                if (GetIOD<Meltavex.Common.DicomData.Iod.MeltavexGeneralDataIod>().IsMeltavexReport)
                    return DatasetType.MeltavexDiagnosticReport;

                if (Exists(Tag.PIXEL_DATA))
                    return DatasetType.Image;

                // GetString(Tag) reads the raw, unformatted value, and the comparison ignores
                // case, so a modality of "sr" also yields StructuredReport.
                if (Exists(Tag.MODALITY))
                    if (string.Equals(GetString(Tag.MODALITY), "SR", StringComparison.InvariantCultureIgnoreCase)) return DatasetType.StructuredReport;

                if (Exists(Tag.MODALITY))
                    if (string.Equals(GetString(Tag.MODALITY), "PR", StringComparison.InvariantCultureIgnoreCase)) return DatasetType.PresentationState;

                if (Exists(Tag.MODALITY))
                    if (string.Equals(GetString(Tag.MODALITY), "ECG", StringComparison.InvariantCultureIgnoreCase)) return DatasetType.WaveForm;

                if (Exists(Tag.MODALITY))
                    if (string.Equals(GetString(Tag.MODALITY), "DOC", StringComparison.InvariantCultureIgnoreCase)) return DatasetType.Doc;

                return DatasetType.Unknown;
            }
        }

        #endregion

        #region Sort

        /// <summary>
        /// Per-instance lock; it guards each single read or change of the backing fields, but
        /// multi-step setters such as SetTag and SetString take it separately for each step.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Sorts the elements in the datset. This is normally unnecessary.
        /// </summary>
        public void Sort()
        {
            // Sorts whichever backing store is active; with neither set it does nothing.
            lock (_lock)
            {
                if (_dataset != null)
                    _dataset.Sort();
                else
                    if (_element != null)
                    Element.Sort(_element);
            }
        }

        #endregion

        #region Integer

        /// <summary>
        /// Sets a value in the specified integer tag. Throws an exception if the tag is not an integer tag.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="val">The value to set.</param>
        public void SetInteger(Tag tag, int val)
        {
            // The VR comes from the dictionaries, not from any existing element, so the stored
            // type follows the dictionary even when the element was read in with another VR.
            VR vr = DicomDataset.LookupVR(tag);

            // A tag that no dictionary knows cannot be written as an integer, because the storage
            // type would be undetermined.
            if (vr == VR.UN) throw (new Exception("DicomDataset.SetInteger -> Unknown VR for tag " + tag.ToString("X")));

            object newval = null;
            // VRs absent from both lists below leave newval null, and SetTag then stores that
            // null.
            switch (vr)
            {
                case VR.AE:
                case VR.AS:
                case VR.AT:
                case VR.DA:
                case VR.DT:
                case VR.FL:
                case VR.FD:
                case VR.LO:
                case VR.LT:
                case VR.OB:
                case VR.OW:
                case VR.PN:
                case VR.SH:
                case VR.SQ:
                case VR.ST:
                case VR.TM:
                case VR.UI:
                case VR.UT:
                    // OB is rejected here even though GetInteger can read one-, two- and four-byte
                    // OB values.
                    throw (new Exception("DicomDataset.SetInteger -> non-integer tag specified " + tag.ToString("X")));

                // Numeric casts keep the low bits under default unchecked arithmetic, so -1 stored
                // as UL becomes 4294967295 and 70000 stored as SS becomes 4464.
                case VR.SL: newval = val; break;
                case VR.UL: newval = (uint)val; break;
                case VR.SS: newval = (short)val; break;
                case VR.US: newval = (ushort)val; break;
                case VR.CS:
                    // CS values are stored without a sign, so SetInteger(tag, -5) writes "5".
                    val = (val < 0 ? val * -1 : val);
                    newval = val.ToString();
                    break;
                case VR.DS:
                case VR.IS:
                    // Integers are written as plain decimal text; DS and IS accept that form, so
                    // 42 becomes "42".
                    newval = val.ToString();
                    break;
            }

            // The single value goes to index 0 through the params overload; any further values the
            // tag already holds remain in place.
            SetTag(tag, vr, newval);
        }

        /// <summary>
        /// Gets the integer value at the specified tag. The method is false if the tag does not exist. This method throws an exception for non-integer tags.
        /// </summary>
        /// <param name="tag">The tag to get.</param>
        /// <param name="retval">The value in the tag.</param>
        /// <returns>True if the tag exists and has a value, otherwise false.</returns>
        public bool GetInteger(Tag tag, ref int retval)
        {
            // Reads only the first value of a multi-valued tag.
            return GetInteger(tag, 0, ref retval);
        }

        /// <summary>
        /// Gets the integer value at the specified multi-valued tag position. The method is false if the tag does not exist or the index does not exist. 
        /// This method throws an exception for non-integer tags.
        /// </summary>
        /// <param name="tag">The tag to get.</param>
        /// <param name="idx">The index to get.</param>
        /// <param name="retval">The value in the tag.</param>
        /// <returns>True if the tag exists and has a value, otherwise false.</returns>
        public bool GetInteger(Tag tag, int idx, ref int retval)
        {
            // A missing tag or an index at or past the value count gives false and leaves retval
            // unchanged, so callers can preset a default such as -1.
            Element element = GetElement(tag);

            if ((element == null) || (element.VM <= idx))
                return false;

            // The stored object's runtime type must match what the VR branch casts to; a mismatch
            // raises InvalidCastException, which is not caught here.
            object val = element.GetValue(idx);

            try
            {
                switch (element.VR)
                {
                    case VR.AE:
                    case VR.AS:
                    case VR.AT:
                    case VR.DA:
                    case VR.DT:
                    case VR.FL:
                    case VR.FD:
                    case VR.LO:
                    case VR.LT:
                    case VR.OW:
                    case VR.PN:
                    case VR.SH:
                    case VR.SQ:
                    case VR.ST:
                    case VR.TM:
                    case VR.UI:
                    case VR.UT:
                        // Text and floating-point VRs are refused rather than converted; use
                        // GetFloat for FL and FD.
                        throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));

                    // OB and UN binary values are accepted only at lengths 1, 2 or 4, read
                    // little-endian by BinaryReader, so bytes 34 12 give 4660 and FF FF gives -1
                    // because Int16 is sign-extended.
                    case VR.OB:
                        try
                        {
                            Stream stream = val as Stream;
                            BinaryReader ms = new BinaryReader(stream);
                            long length = stream.Length;
                            // The switch is on length minus one, so case 0 means one byte, case 1
                            // two bytes and case 3 four bytes; any other length, including an
                            // empty stream, throws.
                            switch (length - 1)
                            {
                                case 0: retval = ms.ReadByte(); break;
                                case 1: retval = ms.ReadInt16(); break;
                                case 3: retval = ms.ReadInt32(); break;
                                default: throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));
                            }
                        }
                        catch (Exception)
                        {
                            throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));
                        }

                        break;

                    // DS text is parsed with the current culture and cast to int, which truncates
                    // toward zero: "3.9" gives 3 and "-2.7" gives -2.
                    case VR.DS:
                        float f = float.Parse((string)val);
                        retval = (int)f;
                        break;

                    // UL reinterprets the bits, so 4294967295 comes back as -1.
                    case VR.UL:
                        retval = (int)(uint)val;
                        break;

                    case VR.US:
                        retval = (ushort)val;
                        break;

                    case VR.SL:
                        retval = (int)val;
                        break;

                    case VR.SS:
                        retval = (short)val;
                        break;

                    // int.Parse allows surrounding whitespace, so an IS value padded with spaces
                    // still reads; non-numeric text raises FormatException, which is caught below
                    // and yields 0.
                    case VR.IS:
                        retval = int.Parse((string)val);
                        break;

                    // Unparsable CS text turns into a general exception instead of the zero result
                    // that other VRs give on FormatException.
                    case VR.CS:
                        try
                        {
                            retval = int.Parse((string)val);
                        }
                        catch (Exception)
                        {
                            throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));
                        }

                        break;

                    case VR.UN:
                        try
                        {
                            Stream stream = val as Stream;
                            BinaryReader ms = new BinaryReader(stream);
                            long length = stream.Length;
                            switch (length - 1)
                            {
                                case 0: retval = ms.ReadByte(); break;
                                case 1: retval = ms.ReadInt16(); break;
                                case 3: retval = ms.ReadInt32(); break;
                                default: throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));
                            }
                        }
                        catch (Exception)
                        {
                            throw (new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X")));
                        }

                        break;
                }
            }
            catch (FormatException)
            {
                // A FormatException reached here still returns true, so callers cannot tell an
                // unreadable value from a stored zero.
                retval = 0;
            }

            // VRs not handled by the switch also reach this line, leaving retval as it was and
            // returning true.
            return true;
        }

        /// <summary>
        /// Gets the integer value at the specified tag position, or 0 if the tag does not exist.
        /// </summary>
        /// <param name="tag">The tag to get.</param>
        /// <returns>The integer value, or 0 if the tag does not exist.</returns>
        public int GetInteger(Tag tag)
        {
            // A missing tag and a stored zero both produce 0 here; use the bool overload to tell
            // them apart.
            int retval = 0;

            GetInteger(tag, ref retval);

            return retval;
        }

        #endregion

        #region Float

        /// <summary>
        /// Sets a value in the specified float tag. Throws an exception if the tag is not a float tag.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="val">The value to set.</param>
        public void SetFloat(Tag tag, float val)
        {
            // As with SetInteger, the VR comes from the dictionaries and an unknown tag throws
            // before any conversion.
            VR vr = DicomDataset.LookupVR(tag);

            if (vr == VR.UN) throw (new Exception("DicomDataset.SetFloat -> Unknown VR for tag " + tag.ToString("X")));

            object newval = null;
            switch (vr)
            {
                case VR.AE:
                case VR.AS:
                case VR.AT:
                case VR.CS:
                case VR.DA:
                case VR.DT:
                case VR.LO:
                case VR.LT:
                case VR.OB:
                case VR.OW:
                case VR.PN:
                case VR.SH:
                case VR.SL:
                case VR.SQ:
                case VR.SS:
                case VR.ST:
                case VR.TM:
                case VR.UI:
                case VR.UL:
                case VR.US:
                case VR.UT:
                    // Integer VRs are refused here, so storing 2.0 in a US tag requires
                    // SetInteger.
                    throw (new Exception("DicomDataset.SetFloat -> non-number tag specified " + tag.ToString("X")));

                // The value is boxed as float, which matches the (float) unbox in GetFloat.
                case VR.FL:
                    newval = (float)val;
                    break;

                // FD tags are also stored as a boxed float; GetFloat and GetString read FD values
                // as boxed double, so a value written here is not in the form those readers cast
                // to.
                case VR.FD:
                    newval = (float)(double)val;
                    break;

                // Invariant formatting keeps a period separator, so 2.5 is written as "2.5" in
                // every locale.
                case VR.DS:
                    newval = val.ToString(NumberFormatInfo.InvariantInfo);
                    break;

                // The cast truncates toward zero, so 2.9 is stored in an IS tag as "2" and -2.9 as
                // "-2".
                case VR.IS:
                    newval = ((int)val).ToString();
                    break;
            }
            // Writes index 0 only; existing values at higher indexes stay.
            SetTag(tag, vr, newval);
        }

        /// <summary>
        /// Gets the float value at the specified float tag. The method is false if the tag does not exist. This method throws an exception for non-float tags.
        /// </summary>
        /// <param name="tag">The tag to get.</param>
        /// <param name="retval">The float value in the tag.</param>
        /// <returns>True if the tag exists and has a value, otherwise false.</returns>
        public bool GetFloat(Tag tag, ref float retval)
        {
            // Only the first value is read; use GetFloatList for multi-valued DS tags.
            Element element = GetElement(tag);

            if ((element == null) || (element.VM == 0))
                return false;

            object val = element.GetValue(0);

            try
            {
                // Cleared first so a FormatException further down leaves 0 rather than the
                // caller's preset value.
                retval = 0;
                switch (element.VR)
                {
                    case VR.AE:
                    case VR.AS:
                    case VR.AT:
                    case VR.CS:
                    case VR.DA:
                    case VR.DT:
                    case VR.LO:
                    case VR.LT:
                    case VR.OW:
                    case VR.PN:
                    case VR.SH:
                    case VR.SQ:
                    case VR.ST:
                    case VR.TM:
                    case VR.UI:
                    case VR.UT:
                        throw (new Exception("DicomDataset.GetFloat -> non-number tag requested " + tag.ToString("X")));

                    // OB data is reinterpreted: the first four bytes are read as a float in the
                    // machine's byte order, and any remaining bytes are ignored.
                    case VR.OB:
                        try
                        {
                            Stream stream = val as Stream;
                            // Reads from the stream's current position and advances it, so the
                            // stream stored in the element is left positioned after the bytes
                            // read.
                            byte[] bytes = new byte[stream.Length];
                            stream.Read(bytes, 0, (int)stream.Length);
                            unsafe
                            {
                                fixed (byte* buf = bytes)
                                {
                                    float* fbuf = (float*)buf;
                                    retval = fbuf[0];
                                }
                            }
                        }
                        catch (Exception)
                        {
                            throw (new Exception("DicomDataset.GetFloat -> non-float tag requested " + tag.ToString("X")));
                        }

                        break;

                    case VR.FL:
                        retval = (float)val;
                        break;

                    case VR.FD:
                        retval = (float)(double)val;
                        break;

                    // Integer VRs widen to float; UL values above 2^24 lose precision, for example
                    // 16777217 reads back as 16777216.
                    case VR.SL:
                        retval = (int)val;
                        break;
                    case VR.SS:
                        retval = (short)val;
                        break;
                    case VR.UL:
                        retval = (uint)val;
                        break;
                    case VR.US:
                        retval = (ushort)val;
                        break;

                    // Invariant parsing here differs from GetInteger and GetString, which parse DS
                    // with the current culture.
                    case VR.DS:
                    case VR.IS:
                        retval = float.Parse((string)val, NumberFormatInfo.InvariantInfo);
                        break;

                    // UN values are tried first as a boxed float and then as current-culture text;
                    // any other stored type ends in the exception below.
                    case VR.UN:
                        try
                        {
                            retval = (float)val;
                        }
                        catch (Exception)
                        {
                            try
                            {
                                retval = float.Parse((string)val);
                            }
                            catch (Exception)
                            {
                                throw (new Exception("DicomDataset.GetFloat -> non-float tag requested " + tag.ToString("X")));
                            }
                        }
                        break;
                }
            }
            catch (FormatException)
            {
                // As in GetInteger, unparsable text yields 0 with a true result.
                retval = 0;
            }
            // VRs not handled by the switch, such as a boxed value under an unlisted VR, return
            // true with retval at 0.
            return true;
        }

        #endregion

        #region Float List

        /// <summary>
        /// Sets a list of float values at the specified tag, which overwrites any values already in the tag.
        /// </summary>
        /// <param name="tag">The tag to use.</param>
        /// <param name="list">The values to set.</param>
        public void SetFloatList(Tag tag, List<float> list)
        {
            // Both checks come from the dictionary VR; only DS can hold the list because values
            // are written as text.
            VR vr = DicomDataset.LookupVR(tag);

            if (vr == VR.UN) throw (new Exception("DicomDataset.SetFloatList -> Unknown VR for tag " + tag.ToString("X")));
            if (vr != VR.DS) throw (new Exception("DicomDataset.SetFloatList -> Only DS tags allowed " + tag.ToString("X")));

            // Each float becomes text with the current culture's ToString, one string per value,
            // in list order.
            object[] newvals = new object[list.Count];
            for (int i = 0; i < newvals.Length; i++)
                newvals[i] = ((float)list[i]).ToString();

            // The object array binds directly to the params parameter, so value i goes to index i;
            // if the tag already had more values than the list, the extra ones remain.
            SetTag(tag, vr, newvals);
        }

        /// <summary>
        /// Gets a list of floats at the specified tag. Returns false if there is not tag with that name or the tag has no values.
        /// Throws an exception for non-DS tags.
        /// </summary>
        /// <param name="tag">The tag to read.</param>
        /// <param name="list">An array of float values.</param>
        /// <returns>True if the tag exists and has a value, otherwise false.</returns>
        public bool GetFloatList(Tag tag, ref List<float> list)
        {
            // A missing or empty tag returns false and leaves the caller's list unchanged.
            Element element = GetElement(tag);

            if ((element == null) || (element.VM == 0))
                return false;

            // The caller's list is replaced before the VR check, so even a throwing call leaves
            // the reference pointing at a new, empty list.
            list = new List<float>(6);
            VR vr = element.VR;

            // Unlike GetFloat, no other numeric VR is converted; a non-DS element throws.
            if (vr != VR.DS) throw (new Exception("DicomDataset.GetFloatList -> non-DS tag requested " + tag.ToString("X")));

            try
            {
                for (int i = 0; i < element.VM; i++)
                {
                    string val = (string)element.GetValue(i);
                    // Parsed with the fixed en-US culture so "1.5" reads the same on any machine;
                    // a non-string value fails the cast and is handled by the catch below.
                    list.Add(float.Parse(val, NumberStyles.Float, _culture));
                }
            }
            catch
            {
                // Any failure empties the whole list instead of returning the values parsed so
                // far, yet the method still returns true.
                list.Clear();
            }
            // True here means only that the tag exists with at least one value; an empty list
            // signals unreadable content.
            return true;
        }

        #endregion

        #region Name

        /// <summary>
        /// Sets the patient name tag in the dataset from the first and last name.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        public void SetName(Tag tag, string firstName, string lastName)
        {
            // The names are joined into the "LAST^FIRST" form before SetString, which also splits
            // on backslash into separate values.
            SetString(tag, JoinNames(firstName, lastName));
        }

        /// <summary>
        /// Sets the patient name tag in the dataset from the first, middle and last name.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="middleName"></param>
        public void SetName(Tag tag, string firstName, string lastName, string middleName)
        {
            // Middle name becomes the component after all parts of the first name, as JoinNames
            // shows.
            SetString(tag, JoinNames(firstName, lastName, middleName));
        }

        /// <summary>
        /// Returns a value from the dataset split up into a "First Middle Last" format. 
        /// Requires the tag to be set with a value in the form "LAST^FIRST^MIDDLE".
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>		
        public string[] GetName(Tag tag)
        {
            // GetString with cleanIt false returns the raw name; multi-valued non-patient PN tags
            // come back joined with backslashes before splitting.
            string val = null;
            GetString(tag, ref val, false);

            // A missing tag yields two empty strings rather than null, so callers can index [0]
            // and [1] without a null check.
            if (val == null) return (new string[] { "", "" });
            return (SplitName(val));
        }

        /// <summary>
        /// Splits a DICOM format name into old first/last style name.
        /// </summary>
        /// <param name="name">The Last^First... name to split.</param>
        /// <returns>First/Last two part name.</returns>
        public static string[] SplitName(string name)
        {
            // Index 0 holds the first name plus any further parts, index 1 the last name, the
            // reverse of the DICOM component order.
            string[] retval = new string[] { "", "" };

            // Trailing empty components are dropped first, so "DOE^JOHN^^" is treated as
            // "DOE^JOHN"; a null name throws here, so GetName checks for null before calling.
            name = name.TrimEnd(new char[] { '^' });
            // Caret-separated text is split on carets; otherwise commas, periods and semicolons
            // split it, so "Doe, John" gives "Doe" and " John".
            string[] nameparts = (name.IndexOf('^') != -1 ?
                name.Split(new char[] { '^' }) :
                name.Split(new char[] { ',', '.', ';' }));

            // A single part containing a space is retried with spaces turned into carets, so "John
            // Smith" yields last "John" and first "Smith"; the retry contains carets and does not
            // recurse again.
            if ((nameparts.Length == 1) && (nameparts[0].Trim().IndexOf(' ') != -1))
                return SplitName(nameparts[0].Replace(' ', '^'));

            // The first part is always treated as the last name, so "DOE^JOHN^Q" gives last "DOE".
            if (nameparts.Length >= 1)
                retval[1] = nameparts[0].Trim();

            if (nameparts.Length > 1)
            {
                // Every later part is appended with a space and empty parts are skipped, so
                // "DOE^^JOHN^Q" gives first "JOHN Q".
                for (int i = 1; i < nameparts.Length; i++)
                {
                    string part = nameparts[i].Trim();

                    if (part.Length > 0)
                        retval[0] += part + " ";
                }

                // Removes the trailing space left by the loop.
                retval[0] = retval[0].Trim();
            }

            return retval;
        }

        /// <summary>
        /// Gets a Last^First^Middle formatted value from a name in newer formats.
        /// </summary>
        /// <param name="firstName">The first name.</param>
        /// <param name="lastName">The last name.</param>
        /// <returns>The combined DICOM format name.</returns>
        public static string JoinNames(string firstName, string lastName)
        {
            // Spaces in the first name become component separators, so first "Mary Ann" and last
            // "Smith" give "Smith^Mary^Ann"; a null part becomes empty, and both null gives "^".
            return (string.Join("^", new string[] { 
                                    lastName != null ? lastName : "", 
                                    firstName != null ? firstName.Replace(' ', '^') : "" }));
        }

        /// <summary>
        /// Gets a Last^First^Middle formatted value from a name in newer formats.
        /// </summary>
        /// <param name="firstName">The first name.</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="middleName">The middle name.</param>
        /// <returns>The combined DICOM format name.</returns>
        public static string JoinNames(string firstName, string lastName, string middleName)
        {
            // With first "Mary Ann", last "Smith" and middle "Lee" the result is
            // "Smith^Mary^Ann^Lee", so the middle name lands after every first-name part.
            return (string.Join("^", new string[] { 
                        lastName != null ? lastName: "", 
                        firstName != null ? firstName.Replace(' ', '^') : "", middleName != null ? middleName : "" }));
        }

        /// <summary>
        /// Gets a date in standard DICOM format for the specified tag from the DateTime object.
        /// </summary>
        /// <param name="tag">The tag to compute for. Date/time/datetime tags give a value, all else gives an empty string.</param>
        /// <param name="date">The date to convert to DICOM format.</param>
        /// <returns>The DICOM date.</returns>
        public static string GetDateTimeString(Tag tag, DateTime date)
        {
            // Any VR other than DT, TM or DA, including an unknown tag, returns the empty string.
            string retval = "";

            // The tag decides the layout through its dictionary VR, so the same DateTime formats
            // differently for a DA and a TM tag.
            switch (DicomDataset.LookupVR(tag))
            {
                case VR.DT:
                    retval = string.Format(Strings.DicomDataset0029, date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
                    break;
                case VR.TM:
                    retval = string.Format(Strings.DicomDataset0030, date.Hour, date.Minute, date.Second);
                    break;
                case VR.DA:
                    retval = string.Format(Strings.DicomDataset0031, date.Year, date.Month, date.Day);
                    break;
            }

            // Spaces left by the format strings are turned into zeros, so padded numbers come out
            // zero-filled.
            return (retval.Replace(' ', '0'));
        }

        #endregion

        #region String

        /// <summary>
        /// Gets a string value for the specified tag. This method throws an exception for numeric tags. This method returns false
        /// if there is no tag with the specified name or no values.
        /// </summary>
        /// <param name="tag">The tag name</param>
        /// <param name="retval">An empty string, or the value requested.</param>
        public bool GetString(Tag tag, ref string retval, bool cleanIt)
        {
            // Defaults formatIt to true, so numeric, date and time values are converted to display
            // text.
            return GetString(tag, ref retval, cleanIt, true);
        }

        public bool GetString(Tag tag, ref string retval, bool cleanIt, bool formatIt)
        {
            // These identity tags, including the legacy site code, return only their first value,
            // with floats truncated, instead of joining every value with backslashes.
            if (
                (tag == (DicomDataset.Tag)OldMeltavexTag.NR_SITE_CODE) ||
                (tag == DicomDataset.Tag.PATIENT_ID) ||
                (tag == DicomDataset.Tag.PATIENT_NAME) ||
                (tag == DicomDataset.Tag.STUDY_INSTANCE_UID) ||
                (tag == DicomDataset.Tag.SERIES_INSTANCE_UID) ||
                (tag == DicomDataset.Tag.SOP_INSTANCE_UID) ||
                (tag == DicomDataset.Tag.SOP_CLASS_UID) ||
                (tag == DicomDataset.Tag.INSTANCE_NUMBER))
                return GetString(tag, ref retval, cleanIt, 0, true);

            // From here all values are joined; an element with no values returns true with an
            // empty string.
            Element element = GetElement(tag);

            if (element == null)
                return false;

            // Initial capacity only; the builder grows for longer values.
            StringBuilder result = new StringBuilder(1024);

            for (int i = 0; i < element.VM; ++i)
            {
                string val = "";

                // With formatIt false, raw strings are copied unchanged; values that are not
                // strings are still formatted, since they have no text form.
                if (formatIt || (!(element.GetValue(i) is string)))
                    GetString(tag, ref val, cleanIt, i, true);
                else
                    val = (string)element.GetValue(i);

                // Each value is cut at its first null character, removing the padding that may
                // follow it.
                int nullIndex = val.IndexOf("\0");
                if (nullIndex >= 0) val = val.Remove(nullIndex);

                // The separator is added only once the result is non-empty, so values "", "B" join
                // to "B" and not "\B".
                if (result.Length > 0) result.Append("\\");
                result.Append(val);
            }

            retval = result.ToString();

            // Returns true whenever the element exists, even when it has no values.
            return true;
        }

        /// <summary>
        /// Gets a string value for the value at the specified index. Returns false if the tag or index does not exist.
        /// You can specify if the string is cleaned of offending characters, such as path modifiers, slashes, and carets.
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="retval">The returned value</param>
        /// <param name="cleanIt">Whether or not to clean the value of offending characters.</param>
        /// <param name="index">The index to retrieve.</param>
        public bool GetString(Tag tag, ref string retval, bool cleanIt, int index, bool truncateFloatingPoints)
        {
            // The index is checked against the value count; an out-of-range index returns false
            // with retval unchanged.
            Element element = GetElement(tag);

            if ((element == null) || (index >= element.VM))
                return false;

            object val = element.GetValue(index);
            // Cleared before conversion so a false result from a DA or TM branch below, or a
            // caught FormatException, leaves an empty string.
            retval = "";
            DateTime dt = DateTime.MinValue;

            try
            {
                switch (element.VR)
                {
                    // OW and SQ hold binary or nested data and have no text form here.
                    case VR.OW:
                    case VR.SQ:
                        throw (new Exception("DicomDataset.GetString -> non-string tag requested " + tag.ToString("X")));

                    case VR.AE:
                    case VR.AS:
                    case VR.AT:
                    case VR.CS:
                    case VR.DT:
                    case VR.IS:
                    case VR.LO:
                    case VR.LT:
                    case VR.SH:
                    case VR.ST:
                    case VR.UI:
                    case VR.UT:
                        // These VRs already hold text and are returned as stored, apart from the
                        // cleaning, trimming and null cut below.
                        retval = (string)val;
                        break;

                    case VR.PN:
                        // Cleaning a name calls GetName, which reads the tag through GetString
                        // with cleanIt false, so the call does not recurse a second time; the
                        // result orders first before last.
                        if (cleanIt)
                        {
                            string[] name = GetName(tag);
                            retval = string.Format(Strings.DicomDataset0018, name[0], (name.Length > 1 ? name[1] : ""));
                        }
                        else
                            retval = (string)val;
                        break;

                    case VR.DS:
                        // DS is parsed with the current culture; with truncation "12.345" becomes
                        // "12.3" through the F1 format, otherwise the float's default text is
                        // used.
                        float f = float.Parse((string)val);
                        if (truncateFloatingPoints)
                            retval = f.ToString("F1");
                        else
                            retval = f.ToString();
                        break;

                    case VR.SL:
                        retval = ((int)val).ToString();
                        break;

                    case VR.UL:
                        retval = ((uint)val).ToString();
                        break;

                    case VR.SS:
                        retval = ((short)val).ToString();
                        break;

                    case VR.US:
                        retval = ((ushort)val).ToString();
                        break;

                    case VR.FL:
                        // FL and FD are unboxed as float and double respectively and shown with
                        // one decimal when truncating, so 2.25 may become "2.2" or "2.3" depending
                        // on float rounding.
                        retval = (truncateFloatingPoints) ? ((float)val).ToString("F1") : ((float)val).ToString();
                        break;

                    case VR.FD:
                        retval = (truncateFloatingPoints) ? ((float)((double)val)).ToString("F1") : ((float)((double)val)).ToString();
                        break;

                    case VR.DA:
                        // Dates go through GetDate, which can report false and so end this method
                        // with false.
                        if (!GetDate(tag, ref dt)) return false;

                        retval = dt.ToShortDateString();
                        break;

                    case VR.TM:
                        if (!GetDate(tag, ref dt)) return false;

                        // The static preference picks a fixed hour-minute-second format; otherwise
                        // the current culture's short time is used, which drops seconds in many
                        // cultures.
                        if (DicomDataset.Use24HourTime)
                            retval = string.Format(Strings.DicomDataset0019, dt.Hour, dt.Minute, dt.Second).Replace(' ', '0');
                        else
                            retval = dt.ToShortTimeString();
                        break;

                    // Short binary values become ASCII text; longer ones are summarised so a large
                    // blob does not turn into a huge string.
                    case VR.OB:
                        Stream stream = (Stream)val;

                        // Reading starts at the stream's current position and advances it.
                        if (stream.Length > 0)
                        {
                            byte[] data = new byte[stream.Length];
                            stream.Read(data, 0, (int)stream.Length);
                            // For a 200-byte value the result is "#200: " followed by the first 50
                            // bytes, each formatted by the resource string, then "...".
                            if (data.Length > 100)
                            {
                                retval = string.Format("#{0}: ", data.Length);
                                for (int i = 0; i < 50; i++)
                                    retval += string.Format(Strings.DicomDataset0021, data[i]);
                                retval += "...";
                            }
                            else
                                unsafe
                                {
                                    // Each byte is decoded as ASCII and the result trimmed, so a
                                    // value padded with spaces loses the padding.
                                    fixed (byte* buf = data)
                                        retval = new string((sbyte*)buf, 0, data.Length, Encoding.ASCII).Trim();
                                }
                        }
                        else
                            retval = "";
                        break;

                    case (VR.UN):
                        // In the Meltavex Private VR we do not know what the actual VR is because we read the VR from the meltavex dictionary instead of from the dicom dictionary
                        // this is necessary to read sequence data which is conflicting with some of our private tags
                        try
                        {
                            // Each fallback is tried in turn on the stored object's runtime type:
                            // string, boxed int, boxed float, then a stream read as ASCII.
                            retval = (string)val;
                        }
                        catch
                        {
                            try
                            {
                                retval = ((int)val).ToString();
                            }
                            catch
                            {
                                try
                                {
                                    retval = ((float)val).ToString();
                                }
                                catch
                                {
                                    try
                                    {
                                        // The reader may detect a byte-order mark and switch
                                        // encoding, and it reads from the stream's current
                                        // position to its end.
                                        StreamReader sr = new StreamReader(((Stream)val), System.Text.Encoding.ASCII, true);
                                        retval = sr.ReadToEnd();
                                    }
                                    catch
                                    {
                                        throw (new Exception("DicomDataset.GetString -> unknown tag requested " + tag.ToString("X")));
                                    }
                                }
                            }
                        }
                        break;
                }

                // PN values are skipped because their caret form is already handled by the name
                // branch above.
                if (cleanIt && (VR.PN != element.VR))
                {
                    foreach (char val3 in InvalidChars)
                        retval = retval.Replace(val3, ' ');

                    // Spaces inserted by cleaning are removed only for modality, so a value such
                    // as "C T" becomes "CT".
                    if (tag == Tag.MODALITY)
                        retval = retval.Replace(" ", "");		// only remove spaces from modality, this is used a lot
                }

                // Trimming runs after cleaning, so characters that were replaced by spaces at
                // either end also disappear.
                if (retval != null) retval = retval.Trim();

                // Drops everything from the first null character on, which strips trailing padding
                // from fixed-length values.
                int nullIndex = retval.IndexOf("\0");
                if (nullIndex >= 0) retval = retval.Remove(nullIndex);
            }
            catch (FormatException)
            {
                // Only FormatException becomes an empty result; InvalidCastException and the
                // explicit throws above reach the caller.
                retval = "";
            }
            // True even when the value could not be parsed; only a missing tag or index, or a
            // failed date or time read, gives false.
            return true;
        }


        /// <summary>
        /// Gets the string at the specified tag, or "" or the tag does not exist or contains no values.
        /// </summary>
        /// <param name="tag">The tag to retrieve.</param>
        public bool GetString(Tag tag, ref string newval)
        {
            // Uses cleanIt false and formatIt true, so identity tags give their first value and
            // others join all values.
            return GetString(tag, ref newval, false);
        }

        /// <summary>
        /// Gets the string at the specified tag, or "" or the tag does not exist or contains no values.
        /// </summary>
        /// <returns>The string, or "" or the tag does not exist or contains no values.</returns>
        public string GetString(Tag tag)
        {
            // Returns raw, unformatted values, so a DS value keeps its stored text rather than the
            // F1 form.
            return GetString(tag, false, false);
        }

        /// <summary>
        /// Gets the string at the specified tag, or "" or the tag does not exist or contains no values.
        /// </summary>
        /// <param name="tag">The tag to retrieve.</param>
        /// <returns>The string, or "" or the tag does not exist or contains no values.</returns>
        public string GetString(Tag tag, bool cleanIt)
        {
            // Defaults formatIt to true, unlike GetString(Tag), which passes false.
            return GetString(tag, cleanIt, true);
        }

        /// <summary>
        /// The result starts as the empty string, so a missing tag returns "" rather than null.
        /// </summary>
        public string GetString(Tag tag, bool cleanIt, bool formatIt)
        {
            string res = "";
            GetString(tag, ref res, cleanIt, formatIt);
            return res;
        }

        /// <summary>
        /// Sets the value of any tag with a string or number representation. If the value specified is not in the correct format, 
        /// then an exception will be thrown. If the tag does not exist, then it will be created. The tag is created as the unknown or group 
        /// level for group tags. This method can set the values of group tags such as Patient ID, PatientName, Modality, etc.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="input">The string value to set.</param>
        public void SetString(Tag tag, string input)
        {
            // A null input is rejected up front so the element is not removed before failing.
            if (input == null)
                throw new NullReferenceException(string.Format("Invalid input in SetString for tag {0}", tag));

            // A missing element is created with its dictionary VR so there is something to clone
            // and restore if the write fails.
            Element foundElement = GetElement(tag);
            Element releasedElement;

            if (foundElement == null)
            {
                VR vr1 = DicomDataset.LookupVR(tag);
                foundElement = new Element((Meltavex.Common.DicomData.VrDictionary.Tags)tag, vr1);
                AddElement(foundElement);
            }

            // The clone is the rollback copy; the original element is removed so the new values
            // start from an empty tag.
            releasedElement = foundElement.Clone();

            // Removing first matters because SetTag overwrites by index: without it, writing "A"
            // over a tag holding "X\Y\Z" would leave "A\Y\Z".
            Remove(tag);
            try
            {
                // Backslash separates DICOM values, so "A\B" writes value 0 as "A" and value 1 as
                // "B"; an empty input writes one empty value.
                string[] vals = input.Split(new string[] { @"\" }, StringSplitOptions.None);
                for (int i = 0; i < vals.Length; i++)
                    SetString(tag, vals[i], i);
            }
            catch (Exception)
            {
                // On any failure, such as a parse error in SetString(tag, val, index), the
                // previous element is put back and the exception is rethrown.
                if (releasedElement != null)
                    SetElement(tag, releasedElement);

                throw;
            }
        }

        /// <summary>
        /// Sets the string value at the specified tag position, or appends if the position does not exist as long as index is 0.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="val">The string value to set.</param>
        /// <param name="index">The index position or 0 to append. Any greater index will throw an exception.</param>
        public void SetString(Tag tag, string val, int index)
        {
            // Conversion depends on the dictionary VR, so numeric VRs parse the text and throw
            // FormatException on bad input.
            VR vr = DicomDataset.LookupVR(tag);

            // An unknown VR is refused because the storage type would be undetermined.
            if (vr == VR.UN) throw (new Exception("DicomDataset.SetString -> Unknown VR for tag " + tag.ToString("X")));

            object newval = null;
            switch (vr)
            {
                // OW and SQ cannot be built from a string.
                case VR.OW:
                case VR.SQ:
                    throw (new Exception("DicomDataset.SetString -> non-string tag specified " + tag.ToString("X")));

                case VR.AE:
                case VR.AS:
                case VR.AT:
                case VR.CS:
                case VR.DA:
                case VR.DS:
                case VR.DT:
                case VR.IS:
                case VR.LO:
                case VR.LT:
                case VR.PN:
                case VR.SH:
                case VR.ST:
                case VR.TM:
                case VR.UI:
                case VR.UT:
                    // Text VRs are stored as given, with no length or character-set check.
                    newval = val;
                    break;

                // Parsed with the current culture; text like "12.5" throws FormatException for an
                // integer VR.
                case VR.SL: newval = int.Parse(val); break;
                case VR.UL: newval = uint.Parse(val); break;
                case VR.SS: newval = short.Parse(val); break;
                case VR.US: newval = ushort.Parse(val); break;
                case VR.FL:
                case VR.FD:
                    // Both FL and FD are stored as a boxed float.
                    newval = float.Parse(val);
                    break;

                // The string's UTF-16 code units are copied byte for byte in memory order, so each
                // character takes two bytes and the length is always even.
                case VR.OB:
                    char[] chars = val.ToCharArray();
                    // An empty string gives an empty array, and the copy below is skipped because
                    // a zero-length array has no address to pin.
                    Byte[] bytes = new Byte[chars.Length * 2];
                    unsafe
                    {
                        if (bytes.Length > 0)
                        {
                            fixed (byte* bufferPtr = bytes)
                            {
                                // Marshal.Copy of a char array counts characters, not bytes, so
                                // chars.Length characters fill all chars.Length * 2 bytes.
                                Marshal.Copy(chars, 0, (IntPtr)bufferPtr, chars.Length);
                            }
                        }
                    }
                    // The stream is writable and exposes its buffer, over the whole byte array.
                    newval = new MemoryStream(bytes, 0, bytes.Length, true, true);
                    break;
            }
            // SetTag replaces the element when the stored VR differs and index is 0; an index at
            // or beyond the current count appends.
            SetTag(tag, vr, newval, index);
        }

        #endregion

        #region AddString

        /// <summary>
        /// Adds a string to the specified tag.
        /// </summary>
        /// <param name="tag">The tag to add to.</param>
        /// <param name="val">The string value to add.</param>
        public void AddString(Tag tag, string val)
        {
            // Delegates to SetString, which replaces the tag's values instead of adding to them; a
            // backslash in val still splits into several values.
            SetString(tag, val);
        }

        #endregion

        #region Bool

        /// <summary>
        /// Gets a boolean value from the specified tag. Returns false if the tag does not exist.
        /// </summary>
        /// <param name="tag">The tag to read.</param>
        /// <param name="retval">The boolean value.</param>
        public bool GetBool(Tag tag, ref bool retval)
        {
            // Starts at 0, so a tag that exists but fails to parse reads as false.
            int n = 0;

            if (!GetInteger(tag, ref n))
                return false;

            // Any nonzero value counts as true, so 2 and -1 both read as true.
            retval = (n != 0);

            return true;
        }

        /// <summary>
        /// Sets the boolean value at the specified tag.
        /// </summary>
        /// <param name="tag">The tag to write.</param>
        /// <param name="val">The value to write.</param>
        public void SetBool(Tag tag, bool val)
        {
            // Stored as 1 or 0 through SetInteger, so the tag must have an integer-compatible VR.
            SetInteger(tag, val ? 1 : 0);
        }

        #endregion

        #region Date

        /// <summary>
        /// Gets a date from the specified tag. Returns false if the date does not exist or the tag does not exist.
        /// </summary>
        /// <param name="tag">The tag to read.</param>
        /// <param name="dt">The DateTime value read.</param>
        public bool GetDate(Tag tag, ref DateTime dt)
        {
            // Only the first value is read; callers pass a preset dt whose time or date part may
            // be kept.
            Element element = GetElement(tag);
            if ((element == null) || (element.VM == 0))
                return false;

            // The value must be stored as a string; other types fail the cast with
            // InvalidCastException.
            string val = (string)element.GetValue(0);

            // Slash-containing text is parsed with the current culture first and returned on
            // success, whatever the VR.
            if (val.IndexOf('/') != -1)
            {
                try { dt = DateTime.Parse(val); return true; }
                catch { }
            }
            // Removes all non-digits, so "2020-03-15" becomes "20200315" and "14:30" becomes
            // "1430".
            val = Regex.Replace(val, @"[^0-9]", "");
            switch (element.VR)
            {
                case VR.DA:
                    // Fewer than 8 digits gives false; more than 8 is allowed and the extra digits
                    // are ignored.
                    if (val.Length < 8) // won't fit the yyyymmdd format
                        return false;

                    // With "03152020", left over when a slash date failed to parse, yr is 315 and
                    // mo is 20, which leads to MinValue below.
                    int yr = int.Parse(val.Substring(0, 4));
                    int mo = int.Parse(val.Substring(4, 2));
                    int dy = int.Parse(val.Substring(6, 2));

                    // The zero and range checks come before DaysInMonth because that method throws
                    // for a month outside 1 to 12; an invalid date yields MinValue but still
                    // returns true.
                    if ((yr == 0) || (mo == 0) || (dy == 0) ||
                        (mo > 12) || (dy > DateTime.DaysInMonth(yr, mo)))
                        dt = DateTime.MinValue;
                    else
                        dt = new DateTime(yr, mo, dy, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                    break;

                case VR.TM:
                    int hr = 0, mn = 0, sc = 0;
                    // Digit count picks the parts: six or more give hour, minute and second, so
                    // "143005.123" gives 14:30:05; four or five give hour and minute; two or three
                    // give hour only.
                    if (val.Length < 6)	// won't fit hhmmss format
                    {
                        if (val.Length < 4)
                        {
                            if (val.Length < 2)	// no time to get
                                return false;
                            hr = int.Parse(val.Substring(0, 2));
                        }
                        else
                        {
                            hr = int.Parse(val.Substring(0, 2));
                            mn = int.Parse(val.Substring(2, 2));
                        }
                    }
                    else
                    {
                        hr = int.Parse(val.Substring(0, 2));
                        mn = int.Parse(val.Substring(2, 2));
                        sc = int.Parse(val.Substring(4, 2));
                    }
                    // The date part comes from the caller's dt, so with a MinValue preset "1430"
                    // gives 0001-01-01 14:30:00; an hour above 23 or minute above 59 makes the
                    // constructor throw.
                    dt = new DateTime(dt.Year, dt.Month, dt.Day, hr, mn, sc);
                    break;

                default:
                    // Only DA and TM are parsed by digits; any other VR throws unless the slash
                    // branch above already returned.
                    throw (new Exception("DicomDataset.GetString -> non-date/time tag requested " + tag.ToString("X")));
            }
            return true;
        }

        /// <summary>
        /// Sets a date value in the specified tag.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="dt">The DateTime value to set.</param>
        public void SetDate(Tag tag, DateTime dt)
        {
            // The value is formatted by the tag's dictionary VR, so a non-date VR writes an empty
            // string.
            VR vr = DicomDataset.LookupVR(tag);

            if (vr == VR.UN) throw (new Exception("DicomDataset.SetDate -> Unknown VR for tag " + tag.ToString("X")));

            // Overwrites index 0 only, leaving any further values in place.
            SetTag(tag, vr, DicomDataset.GetDateTimeString(tag, dt));
        }

        /// <summary>
        /// Sets a date range in the specified tag.
        /// </summary>
        /// <param name="tag">The tag to set.</param>
        /// <param name="dt">The beginning DateTime value to set.</param>
        /// <param name="endDT">The ending DateTime value to set.</param>
        public void SetDate(Tag tag, DateTime dt, DateTime endDT)
        {
            VR vr = DicomDataset.LookupVR(tag);

            if (vr == VR.UN) throw (new Exception("DicomDataset.SetDate -> Unknown VR for tag " + tag.ToString("X")));

            // Writes a range as start and end joined by a hyphen, each formatted for the tag's VR.
            SetTag(tag, vr, string.Format("{0}-{1}",
                DicomDataset.GetDateTimeString(tag, dt), DicomDataset.GetDateTimeString(tag, endDT)));
        }

        #endregion

        #region Dicom Subsets

        /// <summary>
        /// Gets the sequence element for the specified tag. Returns null if the tag does not exist. Throws an exception if it is not a sequence tag.
        /// </summary>
        /// <param name="tag">The tag to use.</param>
        /// <returns></returns>
        public DicomDataset GetSequence(Tag tag)
        {
            // The check uses the dictionary VR, not the stored element, and throws before any
            // lookup.
            if (DicomDataset.LookupVR(tag) != VR.SQ)
                throw (new Exception(string.Format(Strings.DicomDataset0027, ((uint)tag).ToString("X"))));

            Element element = GetElement(tag);

            if (element == null)
                return null;

            // The returned wrapper shares the element, so edits through it change this dataset's
            // sequence directly.
            return new DicomDataset(element);
        }

        /// <summary>
        /// Sets a sequence element for a reported tag. Throws an exception if the sequence is not a SQ tag.
        /// </summary>
        /// <param name="sequence">The tag to use.</param>
        public void SetSequence(DicomDataset sequence)
        {
            // The sequence's own element tag picks the target; SetTag removes any existing element
            // with that tag and adds the sequence's element instance.
            SetTag((Tag)sequence.Element.Tag, VR.SQ, sequence, 0);
        }

        #endregion

        #region Binary

        /// <summary>
        /// Gets the stream at the specified tag, provided the supplied tag is an OB or OW tag. Otherwise an exception is thrown. If the tag does not contain
        /// value, or it does not exist, false is returned.
        /// </summary>
        /// <param name="tag">The tag to retrieve from.</param>
        /// <param name="stream">The stream at that tag.</param>
        /// <returns></returns>
        public bool GetBinaryData(Tag tag, ref Stream stream)
        {
            // A missing tag or one without values returns false and leaves the caller's stream
            // untouched.
            Element element = GetElement(tag);
            if ((element == null) || (element.VM == 0))
                return false;

            // OB and OW are both accepted, unlike GetInteger and GetFloat, which handle OB only.
            if (element.VR != VR.OB && element.VR != VR.OW)
                throw (new Exception("DicomDataset.GetBinaryData -> non-OB tag specified " + tag.ToString("X")));

            // The stored stream instance is returned, so reading from it moves the position that
            // other readers of this element will see.
            stream = (Stream)element.GetValue(0);

            return true;
        }

        /// <summary>
        /// Sets the binary data of the tag from the stream. The stream length is padded to ensure that it is even. A missing tag is
        /// created as an OB tag.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="stream"></param>
        public void SetBinaryDataStream(Tag tag, Stream stream)
        {
            // Odd lengths get one zero byte written at the stream's current position, so a 7-byte
            // stream grows to 8 when positioned at its end.
            if (stream.Length % 2 == 1)
                stream.Write(new byte[] { 0 }, 0, 1);

            // An existing element keeps its VR, so the padded stream may be stored in an OW
            // element.
            Element element = GetElement(tag);

            if (element == null)
            {
                // A new element is created as OB with the stream as its only value.
                AddElement(new Element((Meltavex.Common.DicomData.VrDictionary.Tags)tag, VR.OB, stream));
                return;
            }

            // Replaces only value 0, and the caller's stream itself is stored rather than a copy.
            element.SetValue(0, stream);
        }

        #endregion

        #region GetData

        /// <summary>
        /// Builds one table row per element, with its tag, name, VR and backslash-joined value
        /// text.
        /// </summary>
        public virtual DicomData GetData(bool recognizedOnly)
        {
            DicomData retval = new DicomData();

            IEnumerable list = null;

            // Only the choice of the source list is locked; enumeration below runs outside the
            // lock.
            lock (_lock)
            {
                if (_dataset != null)
                {
                    list = _dataset;

                }
                else
                {
                    Meltavex.Common.DicomData.ElementList allList = new Meltavex.Common.DicomData.ElementList();
                    // Items of a sequence are flattened into one list, so a tag that appears in
                    // several items produces several rows.
                    for (int i = 0; i < _element.SequenceItemCount; i++)
                        allList.AddRange(_element.GetSequenceItem(i));
                    list = allList;
                }
            }

            // Sequence elements inside the top-level list are visited as single rows; their items
            // are not expanded here.
            foreach (Element element in list)
            {
                // With recognizedOnly set, elements read with an unknown VR are left out of the
                // table.
                if (recognizedOnly && element.VR == VR.UN)
                    continue;

                DicomData.ElementsRow row = retval.Elements.NewElementsRow();
                row.Tag = (uint)element.Tag;

                // Tag names take precedence over old names, so a legacy value that Tag also
                // defines, such as COMPRESSION_FACTOR, shows the Tag name.
                if (Enum.GetName(typeof(Tag), element.Tag) != null)
                    row.Name = ((Tag)element.Tag).ToString();
                else
                    if (Enum.GetName(typeof(OldMeltavexTag), element.Tag) != null)
                    row.Name = ((OldMeltavexTag)element.Tag).ToString();
                else
                    row.Name = element.Tag.ToString();

                // The VR is shown by its enum name, such as "DS" or "UN".
                row.Type = element.VR.ToString();

                try
                {
                    string value = "";
                    string retstring = "";
                    // Each value is formatted without truncating floats, and an empty formatted
                    // value adds no separator, as in GetString.
                    for (int i = 0; i < element.VM; ++i)
                    {
                        this.GetString((Tag)element.Tag, ref retstring, false, i, false);
                        // retstring is reset to "" by each call before formatting, so a value that
                        // fails does not repeat the previous one.
                        if (value.Length > 0)
                            value += "\\";
                        value += retstring;
                    }
                    row.Value = value;
                }
                catch (Exception ex)
                {
                    // A failing element still gets a row, with the exception message as its value,
                    // so one bad element does not stop the table.
                    row.Value = ex.Message;
                }

                retval.Elements.AddElementsRow(row);
            }

            return retval;
        }

        #endregion

        #region List & Data

        /// <summary>
        /// Removes from whichever backing store is active; with neither set it does nothing.
        /// </summary>
        public void Remove(Tag tag)
        {
            lock (_lock)
            {
                if (_dataset != null)
                    _dataset.Remove((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
                else
                    if (_element != null)
                    _element.RemoveSequenceElement((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
            }
        }

        /// <summary>
        /// Returns false when neither backing store is set.
        /// </summary>
        public bool Exists(Tag tag)
        {
            lock (_lock)
            {
                if (_dataset != null)
                    return _dataset.Exists((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
                if (_element != null)
                    return _element.Exists((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
                return false;
            }
        }

        #endregion

        #region Data Accessors

        /// <summary>
        /// Each access creates a new wrapper over this same dataset, so its values are read and
        /// written live rather than copied.
        /// </summary>
        public PatientData Patient
        {
            get { return new PatientData(this); }
        }

        public StudyData Study
        {
            get { return new StudyData(this); }
        }

        public SeriesData Series
        {
            get { return new SeriesData(this); }
        }

        public ImageData Image
        {
            get { return new ImageData(this); }
        }

        #endregion

        #region Sub-Classes

        #region PatientData

        /// <summary>
        /// Thin view that maps patient properties to tags on the wrapped dataset; it holds no
        /// values of its own.
        /// </summary>
        public class PatientData
        {
            protected DicomDataset dicomDataset;

            public PatientData(DicomDataset dds)
            {
                dicomDataset = dds;
            }

            #region Properties

            public string Name
            {
                // A missing tag leaves null, because the inner GetString returns false before
                // assigning.
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.PATIENT_NAME, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.PATIENT_NAME, value); }
            }

            public string FirstName
            {
                get
                {
                    // Name is read only to detect a missing tag; the split comes from GetName, so
                    // "DOE^JOHN^Q" gives "JOHN Q".
                    if (Name != null)
                        return (dicomDataset.GetName(DicomDataset.Tag.PATIENT_NAME))[0];
                    return null;
                }
                // Keeps the current last name and replaces the first, so setting "Mary" on
                // "DOE^JOHN" gives "DOE^Mary".
                set { dicomDataset.SetName(DicomDataset.Tag.PATIENT_NAME, value, dicomDataset.GetName(DicomDataset.Tag.PATIENT_NAME)[1]); }
            }

            public string LastName
            {
                get
                {
                    if (Name != null)
                        return (dicomDataset.GetName(DicomDataset.Tag.PATIENT_NAME))[1];
                    return null;
                }
                // The current first name, middle parts included, is kept, so setting "ROE" on
                // "DOE^JOHN^Q" gives "ROE^JOHN^Q" because JoinNames turns the space in "JOHN Q"
                // back into a caret.
                set { dicomDataset.SetName(DicomDataset.Tag.PATIENT_NAME, dicomDataset.GetName(DicomDataset.Tag.PATIENT_NAME)[0], value); }
            }

            public string ID
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.PATIENT_ID, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.PATIENT_ID, value); }
            }

            public DateTime BirthDate
            {
                // A missing or unparsable tag leaves the MinValue preset; a valid date keeps
                // midnight from that preset.
                get { DateTime ret = DateTime.MinValue; dicomDataset.GetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, ref ret); return ret; }
                set { dicomDataset.SetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, value); }
            }

            public DateTime BirthTime
            {
                get { DateTime ret = DateTime.MinValue; dicomDataset.GetDate(DicomDataset.Tag.PATIENT_BIRTH_TIME, ref ret); return ret; }
                set { dicomDataset.SetDate(DicomDataset.Tag.PATIENT_BIRTH_TIME, value); }
            }

            public string Gender
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.PATIENT_GENDER, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.PATIENT_GENDER, value); }
            }

            public int Age
            {
                // A missing tag returns -1 instead of the 0 that GetInteger(Tag) would give.
                get { int ret = -1; dicomDataset.GetInteger(DicomDataset.Tag.PATIENT_AGE, ref ret); return ret; }
                set { dicomDataset.SetInteger(DicomDataset.Tag.PATIENT_AGE, value); }
            }

            public string PatientGroup
            {
                // Reads the legacy tag through GetString and has no setter.
                get { string ret = null; dicomDataset.GetString((DicomDataset.Tag)DicomDataset.OldMeltavexTag.NR_PATIENT_GROUP, ref ret); return ret; }
            }
            #endregion
        }

        #endregion

        #region StudyData

        /// <summary>
        /// View over the study instance UID and accession number of the wrapped dataset.
        /// </summary>
        public class StudyData
        {
            protected DicomDataset dicomDataset;

            public StudyData(DicomDataset dds)
            {
                dicomDataset = dds;
            }

            #region Properties

            public string UID
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.STUDY_INSTANCE_UID, value); }
            }

            public string AccessionNumber
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.ACCESSION_NUMBER, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.ACCESSION_NUMBER, value); }
            }
            #endregion
        }

        #endregion

        #region SeriesData

        /// <summary>
        /// View over the series instance UID and modality of the wrapped dataset.
        /// </summary>
        public class SeriesData
        {
            protected DicomDataset dicomDataset;

            public SeriesData(DicomDataset dds)
            {
                dicomDataset = dds;
            }

            #region Properties

            public string UID
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.SERIES_INSTANCE_UID, value); }
            }

            public string Modality
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.MODALITY, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.MODALITY, value); }
            }
            #endregion
        }

        #endregion

        #region ImageData

        /// <summary>
        /// View over the SOP instance UID and instance number of the wrapped dataset.
        /// </summary>
        public class ImageData
        {
            protected DicomDataset dicomDataset;

            public ImageData(DicomDataset dds)
            {
                dicomDataset = dds;
            }

            #region Properties

            public string UID
            {
                get { string ret = null; dicomDataset.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref ret); return ret; }
                set { dicomDataset.SetString(DicomDataset.Tag.SOP_INSTANCE_UID, value); }
            }

            public int InstanceNumber
            {
                // Uses GetInteger(Tag), so a missing instance number reads as 0.
                get { return dicomDataset.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER); }
                set { dicomDataset.SetInteger(DicomDataset.Tag.INSTANCE_NUMBER, value); }
            }
            #endregion
        }

        #endregion

        #region Private

        /// <summary>
        /// Adapts an element's value enumerator to IEnumerable so foreach can walk its values.
        /// </summary>
        private class ElementEnumerable : IEnumerable
        {
            private Element _parent;

            public ElementEnumerable(Element element)
            {
                _parent = element;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                // Each enumeration asks the element for a fresh enumerator.
                return _parent.GetValueEnumerator();
            }
        }

        #endregion        
        #endregion

        #region Element/Dataset

        /// <summary>
        /// Gets or sets the ElementList instance which contains all the top level data in the dataset. The dataset and element may not be 
        /// set at the same time. Setting a non-null value clears the other.
        /// </summary>
        public virtual Meltavex.Common.DicomData.ElementList Dataset
        {
            get
            {
                return _dataset;
            }
            set
            {
                lock (_lock)
                {
                    _dataset = value;
                    // Assigning a list switches the instance to dataset mode by clearing the
                    // element; assigning null clears only the list.
                    if (value != null) _element = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the element instance. The dataset and element may not be set at the same time. Setting a non-null value 
        /// clears the other. Only use this if the tag represents a VR_SQ tag.
        /// </summary>
        public Element Element
        {
            get
            {
                return _element;
            }
            set
            {
                lock (_lock)
                {
                    _element = value;
                    // Assigning an element switches to sequence mode by clearing the list;
                    // assigning null leaves the list untouched.
                    if (value != null) _dataset = null;
                }
            }
        }

        /// <summary>
        /// Creates a new IOD each call and binds it to this instance's top-level list; in sequence
        /// mode that list is null.
        /// </summary>
        public T GetIOD<T>() where T : Meltavex.Common.DicomData.Iod.PrivateDataIOD, new()
        {
            // The new() constraint lets the IOD be created with its default constructor before it
            // is bound to the list.
            T iod = new T();
            ((Meltavex.Common.DicomData.Iod.IODLegacy)iod).BaseElementList = _dataset;
            ((Meltavex.Common.DicomData.Iod.IODLegacy)iod).Owned = false;
            return iod;
        }

        #endregion

        #region GetElement

        /// <summary>
        /// Virtual, so derived datasets can change where every typed getter and setter finds its
        /// element.
        /// </summary>
        public virtual Element GetElement(Tag tag)
        {
            lock (_lock)
            {
                Element retval = null;

                // Dataset mode looks up the top-level list; sequence mode searches the sequence
                // element; with neither set the result is null.
                if (_dataset != null)
                    retval = _dataset.Get((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
                else
                    if (_element != null)
                    retval = _element.GetSequenceElement((Meltavex.Common.DicomData.VrDictionary.Tags)tag);

                return retval;
            }
        }

        #endregion

        #region SetElement

        /// <summary>
        /// Replaces any element with this tag by the supplied instance, which is stored as is, not
        /// copied.
        /// </summary>
        public void SetElement(Tag tag, Element newElement)
        {
            lock (_lock)
            {
                if (_dataset != null)
                    _dataset.Remove((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
                else
                    if (_element != null)
                    _element.RemoveSequenceElement((Meltavex.Common.DicomData.VrDictionary.Tags)tag);

                // The lock is reentrant, so calling AddElement while holding it does not deadlock.
                AddElement(newElement);
            }
        }

        #endregion

        #region AddElement

        /// <summary>
        /// Adds the specified element to the dataset.
        /// </summary>
        /// <param name="e"></param>
        public void AddElement(Meltavex.Common.DicomData.Element e)
        {
            // With neither backing store set, the element is silently discarded.
            lock (_lock)
            {
                if (_dataset != null)
                    _dataset.Add(e);
                else
                    if (_element != null)
                    _element.Add(e);
            }
        }

        #endregion

        #region LookupVR

        /// <summary>
        /// Attempts to look up a VR for a tag first from the Dicom Dictionary, then from the private dictionary.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static VR LookupVR(Tag tag)
        {
            // UN doubles as "not found", so callers treat an unknown result as an error.
            VR retval = VR.UN;

            // New dictionary objects are created on every call; the standard dictionary is tried
            // first, so it decides the VR for any tag it defines.
            Meltavex.Common.DicomData.IVrDictionary dictionary = new Meltavex.Common.DicomData.VrDictionary();

            if (dictionary.Exists((uint)tag))
                retval = dictionary.Vr((uint)tag);

            // The Meltavex dictionary is consulted only when the standard one has no VR or reports
            // UN.
            if (retval == VR.UN)
            {
                dictionary = new MeltaVexDictionary();
                if (dictionary.Exists((uint)tag))
                    retval = dictionary.Vr((uint)tag);
            }

            // The private tags of group 0025 (site code, patient group, ...) are in 021's private
            // dictionary.
            if (retval == VR.UN)
            {
                dictionary = new Meltavex.Common.DicomData.PrivateDictionary();
                if (dictionary.Exists((uint)tag))
                    retval = dictionary.Vr((uint)tag);
            }

            // UN is returned when none of the three dictionaries defines the tag.
            return retval;
        }

        #endregion

        #region SetTag

        /// <summary>
        /// A wrapper method to make setting multiple tags easier to use.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="vr"></param>
        /// <param name="newvals"></param>
        /// <returns></returns>
        protected void SetTag(Tag tag, VR vr, params object[] newvals)
        {
            // Value i is written at index i, so a call with one value overwrites index 0 and
            // leaves higher indexes alone.
            for (int i = 0; i < newvals.Length; i++)
                SetTag(tag, vr, newvals[i], i);
        }

        /// <summary>
        /// Creates, replaces or appends a single value; every typed setter ends here.
        /// </summary>
        protected void SetTag(Tag tag, VR vr, object newval, int index)
        {
            Element foundElement = GetElement(tag);
            // A sequence is always replaced whole, and a VR change at index 0 drops the old
            // element so it is rebuilt with the new VR; a mismatch at a later index keeps the old
            // VR.
            if (vr == VR.SQ || (foundElement != null && foundElement.VR != vr && index == 0))
            {
                Remove(tag);
                foundElement = null;
            }

            // For SQ, newval must be a DicomDataset in sequence mode; its Element is added
            // directly and index is ignored.
            if (vr == VR.SQ)
            {
                foundElement = ((DicomDataset)newval).Element;
                AddElement(foundElement);
                return;
            }

            // A missing element is created with the VR the caller resolved, usually from LookupVR.
            if (foundElement == null)
            {
                foundElement = new Element((Meltavex.Common.DicomData.VrDictionary.Tags)tag, vr);
                AddElement(foundElement);
            }
            // An index at or past the value count appends at the end, so index 5 on a two-value
            // tag becomes the third value.
            if (index >= foundElement.VM)
                foundElement.Add(newval);
            else
                foundElement.SetValue(index, newval);
        }

        #endregion

        #region General

        /// <summary>
        /// Writes one trace line per element, showing the tag as eight hex digits and only the
        /// first value.
        /// </summary>
        public static void TraceElementList(string name, Meltavex.Common.DicomData.ElementList list)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} element list:", name));

            if (list == null || list.Count == 0)
            {
                System.Diagnostics.Trace.WriteLine("<none>");
                return;
            }

            foreach (Meltavex.Common.DicomData.Element e in list)
            {
                // Elements without values print "(null)"; multi-valued elements show only value 0.
                object val = (e.VM > 0 ? e.GetValue(0) : null);
                System.Diagnostics.Trace.WriteLine(string.Format("{0:X8}: {1}", (uint)e.Tag,
                    (val == null ? "(null)" : val.ToString())));
            }
        }

        #endregion

        #region Old Meltavex Tags -- no longer used

        /// <summary>
        /// Legacy tag numbers, still referenced by the Tag aliases, the private tag array,
        /// GetString's identity check, GetData naming and PatientGroup.
        /// </summary>
        public enum OldMeltavexTag : uint
        {
            NR_COMPRESSION_RATIO = 0x00030003,
            NR_KEY_IMAGE_FLAG = 0x00030005,
            NR_TEACHING_FILE_FLAG = 0x00030007,
            NR_STUDY_OF_INTEREST = 0x00030009,
            NR_ANNOTATING_DOCTOR = 0x0003000f,
            NR_ANNOTATION_DATE = 0x00030011,
            NR_PEN_ANNOTATION = 0x00030013,
            NR_TEXT_ANNOTATION = 0x00030015,
            NR_MEASURE_ANNOTATION = 0x00030017,
            NR_ANGLE_ANNOTATION = 0x00030019,
            NR_AUDIO_ANNOTATION = 0x0003001b,
            NR_CURSOR_ANNOTATION = 0x0003001d,
            NR_5_1_COMPATIBILITY = 0x00050001,
            NR_COMPRESSION_LIB_NAME = 0x00050003,
            NR_PACS_VERSION = 0x00050005,
            NR_FILE_VERSION = 0x00050006,
            NR_PIXEL_OFFSET = 0x00050007,
            NR_COMPRESSED_DCM_ANNOTATIONS = 0x00050009,
            NR_SITE_CODE = 0x0005000b,
            NR_TECH_SETTINGS = 0x0005000d,
            NR_PREV_ANNOTATING_DOCTOR = 0x0005000f,
            NR_PREV_ANNOTATION_DATE = 0x00050011,
            NR_PREV_LINE_ANNOTATION = 0x00050013,
            NR_PREV_TEXT_ANNOTATION = 0x00050015,
            NR_PREV_MEASURE_ANNOTATION = 0x00050017,
            NR_PREV_ANGLE_ANNOTATION = 0x00050019,
            NR_PREV_AUDIO_ANNOTATION = 0x0005001b,
            NR_PREV_CURSOR_ANNOTATION = 0x0005001d,
            NR_ZOOM_X_SOURCE_53 = 0x0005001f,
            NR_ZOOM_Y_SOURCE_53 = 0x00050021,
            NR_ZOOM_X_FACTOR_53 = 0x00050023,
            NR_ZOOM_Y_FACTOR_53 = 0x00050025,
            NR_MILENEX_INFO = 0x00050027,
            NR_REVIEW_DATE = 0x00050029,
            NR_REVIEW_TIME = 0x00050031,
            NR_REVIEW_USER = 0x00050033,
            NR_ZOOM_X = 0x00050035,
            NR_ZOOM_Y = 0x00050037,
            NR_ZOOM_WIDTH = 0x00050039,
            NR_ZOOM_HEIGHT = 0x00050041,
            NR_WINDOW_CENTER = 0x00050043,
            NR_WINDOW_WIDTH = 0x00050045,
            NR_NUMBER_OF_EXTRA_CHUNKS = 0x00050051,
            NR_MOVIE_FLAG = 0x00050053,
            NR_PIXEL_SPACING = 0x00050055,
            NR_ORIGINAL_SERIES_UID = 0x00050057,
            NR_ORIGINAL_STUDY_UID = 0x00050058,
            NR_ORIGINAL_PATIENT_NAME = 0x00050059,
            NR_ORIGINAL_IMAGE_NUMBER = 0x00050061,
            NR_ORIGINAL_SOP_INSTANCE_UID = 0x00050062,
            NR_ORIGINAL_NUMBER_OF_FRAMES = 0x00050063,
            NR_PATIENT_GROUP = 0x00500065,

            NR_MISSION_NAME = 0x00050101,
            NR_MISSION_PRESIDENT_NAME = 0x00050102,
            NR_MISSION_PRESIDENT_PHONE = 0x00050103,
            NR_MISSION_PRESIDENT_EMAIL = 0x00050104,
            NR_MISSION_DOCTOR_NAME = 0x00050105,
            NR_MISSION_DOCTOR_PHONE = 0x00050106,
            NR_MISSION_DOCTOR_EMAIL = 0x00050107,
            NR_START_DATE = 0x00050108,
            NR_PARENT_NAME = 0x00050109,
            NR_PARENT_PHONE = 0x00050110,
            NR_HOME_CITY = 0x00050111,
            NR_HOME_STATE = 0x00050112,

            NR_REVIEW_SYSTEMS = 0x00050119,
            NR_GENERAL_SYMPTOMS = 0x00050120,
            NR_RESP_RATE = 0x00050121,
            NR_BLOOD_PRESSURE = 0x00050122,
            NR_OXYGEN_PERCENTAGE = 0x00050123,
            NR_LAB_TESTS_1 = 0x00050124,
            NR_LAB_TESTS_2 = 0x00050125,
            NR_PATHOLOGY = 0x00050126,
            NR_PATIENT_HEIGHT = 0x00050127,
            NR_PATIENT_WEIGHT = 0x00050128,
            NR_TEMPERATURE = 0x00050129,
            NR_ALLERGIES = 0x00050130,
            NR_SURGERIES = 0x00050131,
            NR_PAST_MED_PROBLEMS = 0x00050132,
            NR_MEDICATIONS = 0x00050133,
            NR_MENTAL_ILLNESS = 0x00050134,
            NR_HEART_RATE = 0x00050135,

            /// <summary>
            /// These group 6000 entries share their numbers with NR_OVERLAY_PRIVATE_1 to
            /// NR_OVERLAY_PRIVATE_4 in Tag, so either enum addresses the same elements.
            /// </summary>
            NR_OVERLAY_DATA = 0x60003002,
            NR_OVERLAY_USERNAME = 0x60003003,
            NR_OVERLAY_DATE = 0x60003004,
            NR_OVERLAY_TIME = 0x60003005,
        }

        #endregion
    }
    #endregion
}
#pragma warning restore
