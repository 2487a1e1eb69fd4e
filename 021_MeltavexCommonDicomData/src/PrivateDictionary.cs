/*
 * Maps 32-bit tag numbers to value representations for a set of private and legacy tags, so
 * callers can find the VR for a tag by number. A static constructor fills one shared Dictionary a
 * single time, using explicit Add calls for fixed tags and loops for the repeating 60xx overlay
 * groups. Exists tests membership and Vr returns the stored representation. The Tags enum names
 * many of the same numbers, but it is a separate list: an enum member can only be used with Vr if
 * the same number was also added in the constructor.
 */
using System;
using System.Collections.Generic;


namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Implements IVrDictionary with only two lookups, Exists and Vr; all data is static, so every
    /// instance reads the same table.
    /// </summary>
    public sealed class PrivateDictionary : IVrDictionary
    {

        /// <summary>
        /// Each value packs a tag with the group in the high 16 bits and the element in the low 16
        /// bits, e.g. 0x00251013 is group 0x0025, element 0x1013; cast a member to uint to pass it
        /// to Vr or Exists.
        /// </summary>
        public enum Tags : uint
        {
            /// <summary>
            /// Current names sit mostly in the odd groups 0x0025, 0x0027, 0x0029 and 0x0071, which
            /// DICOM reserves for private data, plus overlay entries in group 0x6001.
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
            NR_ORIGINAL_MODALITY = 0x00251033,
            NR_IS_ANONYMIZED = 0x00251035,
            NR_IS_REPORT = 0x00251037,
            /// <summary>
            /// Group 0x0027 elements count up from 0x1001, and 0x1009 is followed directly by
            /// 0x1010, skipping 0x100a to 0x100f.
            /// </summary>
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
            /// <summary>
            /// Group 0x0029 runs without gaps from 0x1001 to 0x1011 and does use 0x100a to 0x100f.
            /// </summary>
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
            /// <summary>
            /// Of the 0x6001 overlay names, only NR_OVERLAY_COUNT has a VR registered in the
            /// constructor, so Vr throws for the other four.
            /// </summary>
            NR_OVERLAY_COUNT = 0x60011000,
            NR_OVERLAY_DATA = 0x60011001,
            NR_OVERLAY_USERNAME = 0x60011002,
            NR_OVERLAY_DATE = 0x60011003,
            NR_OVERLAY_TIME = 0x60011004,
            /// <summary>
            /// None of the group 0x0071 tags are added to the table, so Exists returns false for
            /// them.
            /// </summary>
            NR_ANNOTATION_DATA = 0x00711001,
            NR_ANNOTATION_USERNAME = 0x00711002,
            NR_ANNOTATION_DATE = 0x00711003,
            NR_ANNOTATION_TIME = 0x00711004,
            NR_COLOR_MAP_NAME = 0x00251031,
            NR_ORIENTATION_SEQUENCE = 0x00713001,


            //depricated tags
            NR_COMPRESSION_RATIO_DEPRICATED = 0x00030003,
            /// <summary>
            /// Older numbers for much of the same data, mostly in groups 0x0003, 0x0005 and 0x6000;
            /// the constructor registers VRs for many of them too, so lookups can work for either
            /// numbering.
            /// </summary>
            NR_KEY_IMAGE_FLAG_DEPRICATED = 0x00030005,
            NR_TEACHING_FILE_FLAG_DEPRICATED = 0x00030007,
            NR_IS_STUDY_OF_INTEREST_DEPRECATED = 0x00030009,
            NR_ANNOTATING_DOCTOR_DEPRICATED = 0x0003000f,
            NR_ANNOTATION_DATE_DEPRICATED = 0x00030011,
            NR_PEN_ANNOTATION_DEPRICATED = 0x00030013,
            NR_TEXT_ANNOTATION_DEPRICATED = 0x00030015,
            NR_MEASURE_ANNOTATION_DEPRICATED = 0x00030017,
            NR_ANGLE_ANNOTATION_DEPRICATED = 0x00030019,
            NR_AUDIO_ANNOTATION_DEPRICATED = 0x0003001b,
            NR_CURSOR_ANNOTATION_DEPRICATED = 0x0003001d,
            NR_5_1_COMPATIBILITY_DEPRICATED = 0x00050001,
            NR_COMPRESSION_LIB_NAME_DEPRICATED = 0x00050003,
            NR_PACS_VERSION_DEPRICATED = 0x00050005,
            NR_FILE_VERSION_DEPRICATED = 0x00050006,
            NR_PIXEL_OFFSET_DEPRICATED = 0x00050007,
            NR_COMPRESSED_DCM_ANNOTATIONS_DEPRICATED = 0x00050009,
            NR_SITE_CODE_DEPRICATED = 0x0005000b,
            NR_TECH_SETTINGS_DEPRICATED = 0x0005000d,
            NR_PREV_ANNOTATING_DOCTOR_DEPRICATED = 0x0005000f,
            NR_PREV_ANNOTATION_DATE_DEPRICATED = 0x00050011,
            NR_PREV_LINE_ANNOTATION_DEPRICATED = 0x00050013,
            NR_PREV_TEXT_ANNOTATION_DEPRICATED = 0x00050015,
            NR_PREV_MEASURE_ANNOTATION_DEPRICATED = 0x00050017,
            NR_PREV_ANGLE_ANNOTATION_DEPRICATED = 0x00050019,
            NR_PREV_AUDIO_ANNOTATION_DEPRICATED = 0x0005001b,
            NR_PREV_CURSOR_ANNOTATION_DEPRICATED = 0x0005001d,
            NR_ZOOM_X_SOURCE_53_DEPRICATED = 0x0005001f,
            NR_ZOOM_Y_SOURCE_53_DEPRICATED = 0x00050021,
            NR_ZOOM_X_FACTOR_53_DEPRICATED = 0x00050023,
            NR_ZOOM_Y_FACTOR_53_DEPRICATED = 0x00050025,
            NR_MILENEX_INFO_DEPRICATED = 0x00050027,
            NR_REVIEW_DATE_DEPRICATED = 0x00050029,
            NR_REVIEW_TIME_DEPRICATED = 0x00050031,
            NR_REVIEW_USER_DEPRICATED = 0x00050033,
            NR_ZOOM_X_DEPRICATED = 0x00050035,
            NR_ZOOM_Y_DEPRICATED = 0x00050037,
            NR_ZOOM_WIDTH_DEPRICATED = 0x00050039,
            NR_ZOOM_HEIGHT_DEPRICATED = 0x00050041,
            NR_WINDOW_CENTER_DEPRICATED = 0x00050043,
            NR_WINDOW_WIDTH_DEPRICATED = 0x00050045,
            NR_NUMBER_OF_EXTRA_CHUNKS_DEPRICATED = 0x00050051,
            NR_MOVIE_FLAG_DEPRICATED = 0x00050053,
            NR_PIXEL_SPACING_DEPRICATED = 0x00050055,
            NR_ORIGINAL_SERIES_UID_DEPRICATED = 0x00050057,
            NR_ORIGINAL_STUDY_UID_DEPRICATED = 0x00050058,
            NR_ORIGINAL_PATIENT_NAME_DEPRICATED = 0x00050059,
            NR_ORIGINAL_IMAGE_NUMBER_DEPRICATED = 0x00050061,
            NR_ORIGINAL_SOP_INSTANCE_UID_DEPRICATED = 0x00050062,
            NR_ORIGINAL_NUMBER_OF_FRAMES_DEPRICATED = 0x00050063,
            NR_PATIENT_GROUP_DEPRICATED = 0x00500065,
            NR_MISSION_NAME_DEPRICATED = 0x00050101,
            NR_MISSION_PRESIDENT_NAME_DEPRICATED = 0x00050102,
            NR_MISSION_PRESIDENT_PHONE_DEPRICATED = 0x00050103,
            NR_MISSION_PRESIDENT_EMAIL_DEPRICATED = 0x00050104,
            NR_MISSION_DOCTOR_NAME_DEPRICATED = 0x00050105,
            NR_MISSION_DOCTOR_PHONE_DEPRICATED = 0x00050106,
            NR_MISSION_DOCTOR_EMAIL_DEPRICATED = 0x00050107,
            NR_START_DATE_DEPRICATED = 0x00050108,
            NR_PARENT_NAME_DEPRICATED = 0x00050109,
            NR_PARENT_PHONE_DEPRICATED = 0x00050110,
            NR_HOME_CITY_DEPRICATED = 0x00050111,
            NR_HOME_STATE_DEPRICATED = 0x00050112,
            NR_REVIEW_SYSTEMS_DEPRICATED = 0x00050119,
            NR_GENERAL_SYMPTOMS_DEPRICATED = 0x00050120,
            NR_RESP_RATE_DEPRICATED = 0x00050121,
            NR_BLOOD_PRESSURE_DEPRICATED = 0x00050122,
            NR_OXYGEN_PERCENTAGE_DEPRICATED = 0x00050123,
            NR_LAB_TESTS_1_DEPRICATED = 0x00050124,
            NR_LAB_TESTS_2_DEPRICATED = 0x00050125,
            NR_PATHOLOGY_DEPRICATED = 0x00050126,
            NR_PATIENT_HEIGHT_DEPRICATED = 0x00050127,
            NR_PATIENT_WEIGHT_DEPRICATED = 0x00050128,
            NR_TEMPERATURE_DEPRICATED = 0x00050129,
            NR_ALLERGIES_DEPRICATED = 0x00050130,
            NR_SURGERIES_DEPRICATED = 0x00050131,
            NR_PAST_MED_PROBLEMS_DEPRICATED = 0x00050132,
            NR_MEDICATIONS_DEPRICATED = 0x00050133,
            NR_MENTAL_ILLNESS_DEPRICATED = 0x00050134,
            NR_HEART_RATE_DEPRICATED = 0x00050135,
            /// <summary>
            /// These four 0x6000 numbers are the x = 0 case of the 60xx overlay loop in the
            /// constructor, which adds the same four elements for every group from 0x6001 to
            /// 0x60FF.
            /// </summary>
            NR_OVERLAY_DATA_DEPRICATED = 0x60003002,
            NR_OVERLAY_USERNAME_DEPRICATED = 0x60003003,
            NR_OVERLAY_DATE_DEPRICATED = 0x60003004,
            NR_OVERLAY_TIME_DEPRICATED = 0x60003005,
        }

        #region Static initializer and String Maps
        /// <summary>
        /// A single shared table, filled by the static constructor and only read afterwards by Vr
        /// and Exists.
        /// </summary>
        private static Dictionary<uint, VR> dictionary;
        /// <summary>
        /// Runs once before the type is first used. Dictionary.Add throws on a repeated key, so
        /// adding any tag twice anywhere in here would make the constructor fail, and every later
        /// use of the type would then throw TypeInitializationException.
        /// </summary>
        static PrivateDictionary()
         {
             dictionary = new Dictionary<uint, VR>();
            //group 0x0025
             dictionary.Add(0x00251003, VR.OB);
             // Group 0x0025 entries; hex digits are uppercase here and lowercase in the enum, but
             // the values are the same, e.g. 0x0025100B equals NR_PACS_VERSION.
             dictionary.Add(0x00251005, VR.SS);
             dictionary.Add(0x00251007, VR.SS);
             dictionary.Add(0x00251009, VR.OB);
             dictionary.Add(0x0025100B, VR.CS);
             dictionary.Add(0x0025100D, VR.SS);
             dictionary.Add(0x0025100F, VR.SS);
             dictionary.Add(0x00251011, VR.LO);
             dictionary.Add(0x00251013, VR.US);
             dictionary.Add(0x00251015, VR.US);
             dictionary.Add(0x00251017, VR.US);
             dictionary.Add(0x00251019, VR.US);
             dictionary.Add(0x0025101B, VR.DS);
             dictionary.Add(0x0025101D, VR.DS);
             dictionary.Add(0x0025101F, VR.US);
             dictionary.Add(0x00251021, VR.US);
             dictionary.Add(0x00251023, VR.DS);
             dictionary.Add(0x00251025, VR.UI);
             // A Dictionary ignores insertion order, so 0x00251033 can sit between 0x00251025 and
             // 0x00251027 without effect.
             dictionary.Add(0x00251033, VR.CS);
             dictionary.Add(0x00251027, VR.PN);
             dictionary.Add(0x00251029, VR.US);
             dictionary.Add(0x0025102B, VR.UI);
             dictionary.Add(0x0025102D, VR.US);
             dictionary.Add(0x0025102F, VR.LO);

            
             //group 0x0027
             dictionary.Add(0x00271001, VR.CS);
             // Group 0x0027 fields are all registered as CS, except 0x00271008, which is DA.
             dictionary.Add(0x00271002, VR.CS);
             dictionary.Add(0x00271003, VR.CS);
             dictionary.Add(0x00271004, VR.CS);
             dictionary.Add(0x00271005, VR.CS);
             dictionary.Add(0x00271006, VR.CS);
             dictionary.Add(0x00271007, VR.CS);
             // This group 0x0025 tag is listed inside the 0x0027 block; only uniqueness matters,
             // not where the Add call stands.
             dictionary.Add(0x00251035, VR.SS);
             dictionary.Add(0x00271008, VR.DA);
             dictionary.Add(0x00271009, VR.CS);
             dictionary.Add(0x00271010, VR.CS);
             dictionary.Add(0x00271011, VR.CS);
             dictionary.Add(0x00271012, VR.CS);

            //group 0x0029
            dictionary.Add(0x00291001, VR.CS);
            dictionary.Add(0x00291002, VR.CS);
            dictionary.Add(0x00291003, VR.CS);
            dictionary.Add(0x00291004, VR.CS);
            dictionary.Add(0x00291005, VR.CS);
            dictionary.Add(0x00291006, VR.CS);
            dictionary.Add(0x00291007, VR.CS);
            dictionary.Add(0x00291008, VR.CS);
            dictionary.Add(0x00291009, VR.CS);           
            dictionary.Add(0x0029100A, VR.CS);
            dictionary.Add(0x0029100B, VR.CS);
            dictionary.Add(0x0029100C, VR.CS);
            dictionary.Add(0x0029100D, VR.CS);
            dictionary.Add(0x0029100E, VR.CS);
            dictionary.Add(0x0029100F, VR.CS);
            dictionary.Add(0x00291010, VR.CS);
            dictionary.Add(0x00291011, VR.CS);

            //overlay count
            dictionary.Add(0x60011000, VR.UL);

            //color map name
            dictionary.Add(0x00251031, VR.ST);

            //depricated 60XX
            for (int x = 1; x < 256; x++)
            {
                // Deprecated overlay fields are repeated for each group 0x6001 to 0x60FF: OR-ing x
                // << 16 into 0x60003002 sets the low byte of the group, e.g. x = 1 gives
                // 0x60013002 and x = 255 gives 0x60FF3002. The loop starts at 1 because the x = 0
                // tags 0x60003002 to 0x60003005 are added explicitly at the end, and adding the
                // same key a second time would throw.
                uint ui = (uint)(0x60003002 | (x << 16));
                dictionary.Add(ui, VR.OB);
                ui = (uint)(0x60003003 | (x << 16));
                dictionary.Add(ui, VR.CS);
                ui = (uint)(0x60003004 | (x << 16));
                dictionary.Add(ui, VR.DA);
                ui = (uint)(0x60003005 | (x << 16));
                dictionary.Add(ui, VR.TM);
            }


            // A second pass over all 256 groups, 0x6000 to 0x60FF, this time including x = 0,
            // registers the same 17 element numbers for each group, 4352 entries in all. None of
            // these elements is 0x1000 or 0x3002 to 0x3005, so they never clash with the
            // overlay-count tag or with the loop above.
            for (int x = 0; x < 256; x++)
            {
                // Example: x = 0x10 gives group 0x6010, so this line adds 0x60100010 as US.
                dictionary.Add((uint)(0x60000010 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000011 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000012 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000015 | (x << 16)), VR.IS);
                dictionary.Add((uint)(0x60000022 | (x << 16)), VR.LO);
                dictionary.Add((uint)(0x60000040 | (x << 16)), VR.CS);
                dictionary.Add((uint)(0x60000045 | (x << 16)), VR.LO);
                dictionary.Add((uint)(0x60000050 | (x << 16)), VR.SS);
                dictionary.Add((uint)(0x60000051 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000052 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000100 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60000102 | (x << 16)), VR.US);
                dictionary.Add((uint)(0x60001301 | (x << 16)), VR.IS);
                dictionary.Add((uint)(0x60001302 | (x << 16)), VR.DS);
                dictionary.Add((uint)(0x60001303 | (x << 16)), VR.DS);
                dictionary.Add((uint)(0x60001500 | (x << 16)), VR.LO);
                dictionary.Add((uint)(0x60003000 | (x << 16)), VR.OW);

            }

             //depricated
            dictionary.Add(0x00030003, VR.OB);
            // Entries for the deprecated groups 0x0003 and 0x0005; as elsewhere, the order of the
            // Add calls has no effect.
            dictionary.Add(0x00030005, VR.SS);
            dictionary.Add(0x00030007, VR.SS);
            dictionary.Add(0x00030009, VR.SS);
            dictionary.Add(0x0003000f, VR.CS);
            dictionary.Add(0x00030011, VR.CS);
            dictionary.Add(0x00030013, VR.OB);
            dictionary.Add(0x00030015, VR.OB);
            dictionary.Add(0x00030017, VR.OB);
            dictionary.Add(0x00030019, VR.OB);
            dictionary.Add(0x0003001b, VR.OB);
            dictionary.Add(0x0003001d, VR.OB);
            dictionary.Add(0x00050001, VR.SL);
            dictionary.Add(0x00050003, VR.CS);
            dictionary.Add(0x00050005, VR.CS);
            dictionary.Add(0x00050006, VR.SS);
            dictionary.Add(0x00050007, VR.SS);
            dictionary.Add(0x00050009, VR.OB);
            dictionary.Add(0x0005000b, VR.LO);
            dictionary.Add(0x0005000d, VR.IS);
            dictionary.Add(0x0005000f, VR.OB);
            dictionary.Add(0x00050011, VR.OB);
            dictionary.Add(0x00050013, VR.OB);
            dictionary.Add(0x00050015, VR.OB);
            dictionary.Add(0x00050017, VR.OB);
            dictionary.Add(0x00050019, VR.OB);
            dictionary.Add(0x0005001b, VR.OB);
            dictionary.Add(0x0005001d, VR.OB);
            dictionary.Add(0x0005001f, VR.OB);
            dictionary.Add(0x00050021, VR.OB);
            dictionary.Add(0x00050023, VR.OB);
            dictionary.Add(0x00050025, VR.OB);
            dictionary.Add(0x00050027, VR.OB);
            dictionary.Add(0x00050029, VR.DA);
            dictionary.Add(0x00050031, VR.TM);
            dictionary.Add(0x00050033, VR.CS);
            dictionary.Add(0x00050035, VR.US);
            dictionary.Add(0x00050037, VR.US);
            dictionary.Add(0x00050039, VR.US);
            dictionary.Add(0x00050041, VR.US);
            dictionary.Add(0x00050043, VR.DS);
            dictionary.Add(0x00050045, VR.DS);
            dictionary.Add(0x00050059, VR.PN);
            dictionary.Add(0x00050061, VR.US);
            dictionary.Add(0x00050057, VR.UI);
            dictionary.Add(0x00050062, VR.UI);
            dictionary.Add(0x00050063, VR.US);
            dictionary.Add(0x00500065, VR.LO);
            dictionary.Add(0x00050055, VR.DS);
            dictionary.Add(0x00050101, VR.CS);
            dictionary.Add(0x00050102, VR.CS);
            dictionary.Add(0x00050103, VR.CS);
            dictionary.Add(0x00050104, VR.CS);
            dictionary.Add(0x00050105, VR.CS);
            dictionary.Add(0x00050106, VR.CS);
            dictionary.Add(0x00050107, VR.CS);
            dictionary.Add(0x00050108, VR.DA);
            dictionary.Add(0x00050109, VR.CS);
            dictionary.Add(0x00050110, VR.CS);
            dictionary.Add(0x00050111, VR.CS);
            dictionary.Add(0x00050112, VR.CS);
            dictionary.Add(0x00050120, VR.CS);
            dictionary.Add(0x00050121, VR.CS);
            dictionary.Add(0x00050122, VR.CS);
            dictionary.Add(0x00050123, VR.CS);
            dictionary.Add(0x00050135, VR.CS);
            dictionary.Add(0x00050124, VR.CS);
            dictionary.Add(0x00050125, VR.CS);
            dictionary.Add(0x00050126, VR.CS);
            dictionary.Add(0x00050130, VR.CS);
            dictionary.Add(0x00050131, VR.CS);
            dictionary.Add(0x00050132, VR.CS);
            dictionary.Add(0x00050133, VR.CS);
            dictionary.Add(0x00050134, VR.CS);
            dictionary.Add(0x00050127, VR.CS);
            dictionary.Add(0x00050128, VR.CS);
            dictionary.Add(0x00050129, VR.CS);
            dictionary.Add(0x00050119, VR.CS);
            // The x = 0 case of the deprecated overlay loop; keep these VRs (OB, CS, DA, TM) in
            // step with that loop.
            dictionary.Add(0x60003002, VR.OB);
            dictionary.Add(0x60003003, VR.CS);
            dictionary.Add(0x60003004, VR.DA);
            dictionary.Add(0x60003005, VR.TM);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the Dictionary indexer, so a tag with no entry throws KeyNotFoundException rather
        /// than returning a default; call Exists first when a tag may be unknown. Enum members with
        /// no constructor entry, such as NR_ANNOTATION_DATA, end up in that case.
        /// </summary>
        public VR Vr(uint tag)
        {
            return dictionary[tag];
        }

        /// <summary>
        /// True only for tags the static constructor added; the Tags enum plays no part in the
        /// check.
        /// </summary>
        public bool Exists(uint tag)
        {
            return dictionary.ContainsKey(tag);
        }
   
        #endregion

    }
}
