/*
 * Provides each localized user-interface string as a static read-only property whose getter asks
 * the class's ResourceManager for one fixed key, using the resourceCulture member as the culture.
 * No value is stored in this class, so each read repeats the lookup, and the text returned follows
 * whatever resourceCulture holds at that moment. When resourceCulture is null, GetString uses the
 * calling thread's current UI culture. The lookup falls back from a specific culture to its parent
 * and then to the neutral resources, so a missing translation shows the neutral text instead of
 * failing. Every key literal here is spelled the same as the property that wraps it.
 */
#pragma warning restore 1591

namespace Meltavex.Applications.PacsViewer
{
    public partial class Strings
    {

        /// <summary>
        /// The getter has no state of its own. It forwards the key to GetString on each access, so
        /// switching resourceCulture between two reads can make the same property return text in
        /// two different languages.
        /// </summary>
        public static string MagnificationTypes_Replicate
        {
            get
            {
                // GetString searches from the requested culture toward the neutral resources. For
                // a culture such as fr-CA it tries fr-CA, then fr, then the neutral set, and it
                // returns the first entry it finds. It returns null only if no set in that chain
                // has the key.
                return ResourceManager.GetString("MagnificationTypes_Replicate", resourceCulture);
            }
        }

        /// <summary>
        /// The four MagnifyGlassSize keys are looked up independently. If a satellite assembly
        /// translates only some of them, the others fall back to neutral text, so one list can show
        /// mixed languages.
        /// </summary>
        public static string MagnifyGlassSize_AutoSize
        {
            get
            {
                // Key matching is case-sensitive unless ResourceManager.IgnoreCase is set. The
                // literal must therefore match the entry in the resource file exactly, including
                // the capital S in AutoSize.
                return ResourceManager.GetString("MagnifyGlassSize_AutoSize", resourceCulture);
            }
        }

        public static string MagnifyGlassSize_Large
        {
            get
            {
                return ResourceManager.GetString("MagnifyGlassSize_Large", resourceCulture);
            }
        }

        public static string MagnifyGlassSize_Medium
        {
            get
            {
                return ResourceManager.GetString("MagnifyGlassSize_Medium", resourceCulture);
            }
        }

        public static string MagnifyGlassSize_Small
        {
            get
            {
                return ResourceManager.GetString("MagnifyGlassSize_Small", resourceCulture);
            }
        }

        /// <summary>
        /// This key carries a longer descriptive name than its neighbours, but the lookup is
        /// identical. Only the exact literal matters, not how it reads, and a single changed
        /// character makes GetString return null.
        /// </summary>
        public static string MainForm_InitializeInstance_Connecting_event_handlers
        {
            get
            {
                return ResourceManager.GetString("MainForm_InitializeInstance_Connecting_event_handlers", resourceCulture);
            }
        }

        /// <summary>
        /// The MainForm keys are bare sequence numbers, so the text they return cannot be told from
        /// the name. Every caller that reads MainForm0001 shows whatever entry is stored under that
        /// key. Reassigning a number changes the text at every place that reads it.
        /// </summary>
        public static string MainForm0001
        {
            get
            {
                // A literal that has no entry in any culture along the fallback chain gives null
                // rather than an exception, as long as at least the neutral resource set can be
                // loaded. A caller that concatenates or formats the result then sees null, not a
                // string.
                return ResourceManager.GetString("MainForm0001", resourceCulture);
            }
        }

        public static string MainForm0002
        {
            get
            {
                return ResourceManager.GetString("MainForm0002", resourceCulture);
            }
        }

        public static string MainForm0003
        {
            get
            {
                return ResourceManager.GetString("MainForm0003", resourceCulture);
            }
        }

        public static string MainForm0004
        {
            get
            {
                return ResourceManager.GetString("MainForm0004", resourceCulture);
            }
        }

        public static string MainForm0005
        {
            get
            {
                return ResourceManager.GetString("MainForm0005", resourceCulture);
            }
        }

        public static string MainForm0006
        {
            get
            {
                return ResourceManager.GetString("MainForm0006", resourceCulture);
            }
        }

        public static string MainForm0007
        {
            get
            {
                return ResourceManager.GetString("MainForm0007", resourceCulture);
            }
        }

        public static string MainForm0008
        {
            get
            {
                return ResourceManager.GetString("MainForm0008", resourceCulture);
            }
        }

        public static string MainForm0009
        {
            get
            {
                return ResourceManager.GetString("MainForm0009", resourceCulture);
            }
        }

        public static string MainForm0010
        {
            get
            {
                return ResourceManager.GetString("MainForm0010", resourceCulture);
            }
        }

        public static string MainForm0011
        {
            get
            {
                return ResourceManager.GetString("MainForm0011", resourceCulture);
            }
        }

        public static string MainForm0012
        {
            get
            {
                return ResourceManager.GetString("MainForm0012", resourceCulture);
            }
        }

        /// <summary>
        /// The numbering here runs from MainForm0012 to MainForm0015. Each property is bound only
        /// to its own literal, so the gap has no effect on lookups.
        /// </summary>
        public static string MainForm0015
        {
            get
            {
                return ResourceManager.GetString("MainForm0015", resourceCulture);
            }
        }

        public static string MainForm0016
        {
            get
            {
                return ResourceManager.GetString("MainForm0016", resourceCulture);
            }
        }

        public static string MainForm0017
        {
            get
            {
                return ResourceManager.GetString("MainForm0017", resourceCulture);
            }
        }

        public static string MainForm0018
        {
            get
            {
                return ResourceManager.GetString("MainForm0018", resourceCulture);
            }
        }

        public static string MainForm0019
        {
            get
            {
                return ResourceManager.GetString("MainForm0019", resourceCulture);
            }
        }

        public static string MainForm0020
        {
            get
            {
                return ResourceManager.GetString("MainForm0020", resourceCulture);
            }
        }

        public static string MainForm0021
        {
            get
            {
                return ResourceManager.GetString("MainForm0021", resourceCulture);
            }
        }

        public static string MainForm0022
        {
            get
            {
                return ResourceManager.GetString("MainForm0022", resourceCulture);
            }
        }

        public static string MainForm0023
        {
            get
            {
                return ResourceManager.GetString("MainForm0023", resourceCulture);
            }
        }

        public static string MainForm0024
        {
            get
            {
                return ResourceManager.GetString("MainForm0024", resourceCulture);
            }
        }

        public static string MainForm0025
        {
            get
            {
                return ResourceManager.GetString("MainForm0025", resourceCulture);
            }
        }

        public static string MainForm0026
        {
            get
            {
                return ResourceManager.GetString("MainForm0026", resourceCulture);
            }
        }

        public static string MainForm0027
        {
            get
            {
                return ResourceManager.GetString("MainForm0027", resourceCulture);
            }
        }

        public static string MainForm0028
        {
            get
            {
                return ResourceManager.GetString("MainForm0028", resourceCulture);
            }
        }

        public static string MainForm0029
        {
            get
            {
                return ResourceManager.GetString("MainForm0029", resourceCulture);
            }
        }

        public static string MainForm0030
        {
            get
            {
                return ResourceManager.GetString("MainForm0030", resourceCulture);
            }
        }

        public static string MainForm0031
        {
            get
            {
                return ResourceManager.GetString("MainForm0031", resourceCulture);
            }
        }

        public static string MainForm0032
        {
            get
            {
                return ResourceManager.GetString("MainForm0032", resourceCulture);
            }
        }

        public static string MainForm0033
        {
            get
            {
                return ResourceManager.GetString("MainForm0033", resourceCulture);
            }
        }

        public static string MainForm0034
        {
            get
            {
                return ResourceManager.GetString("MainForm0034", resourceCulture);
            }
        }

        public static string MainForm0035
        {
            get
            {
                return ResourceManager.GetString("MainForm0035", resourceCulture);
            }
        }

        public static string MainForm0036
        {
            get
            {
                return ResourceManager.GetString("MainForm0036", resourceCulture);
            }
        }

        public static string MainForm0037
        {
            get
            {
                return ResourceManager.GetString("MainForm0037", resourceCulture);
            }
        }

        public static string MainForm0038
        {
            get
            {
                return ResourceManager.GetString("MainForm0038", resourceCulture);
            }
        }

        public static string MainForm0039
        {
            get
            {
                return ResourceManager.GetString("MainForm0039", resourceCulture);
            }
        }

        public static string MainForm0040
        {
            get
            {
                return ResourceManager.GetString("MainForm0040", resourceCulture);
            }
        }

        public static string MainForm0041
        {
            get
            {
                return ResourceManager.GetString("MainForm0041", resourceCulture);
            }
        }

        public static string MainForm0042
        {
            get
            {
                return ResourceManager.GetString("MainForm0042", resourceCulture);
            }
        }

        public static string MainForm0043
        {
            get
            {
                return ResourceManager.GetString("MainForm0043", resourceCulture);
            }
        }

        public static string MainForm0044
        {
            get
            {
                return ResourceManager.GetString("MainForm0044", resourceCulture);
            }
        }

        public static string MainForm0045
        {
            get
            {
                return ResourceManager.GetString("MainForm0045", resourceCulture);
            }
        }

        public static string MainForm0046
        {
            get
            {
                return ResourceManager.GetString("MainForm0046", resourceCulture);
            }
        }

        public static string MainForm0047
        {
            get
            {
                return ResourceManager.GetString("MainForm0047", resourceCulture);
            }
        }

        public static string MainForm0048
        {
            get
            {
                return ResourceManager.GetString("MainForm0048", resourceCulture);
            }
        }

        public static string MainForm0049
        {
            get
            {
                return ResourceManager.GetString("MainForm0049", resourceCulture);
            }
        }

        public static string MainForm0050
        {
            get
            {
                return ResourceManager.GetString("MainForm0050", resourceCulture);
            }
        }

        public static string MainForm0051
        {
            get
            {
                return ResourceManager.GetString("MainForm0051", resourceCulture);
            }
        }

        public static string MainForm0052
        {
            get
            {
                return ResourceManager.GetString("MainForm0052", resourceCulture);
            }
        }

        public static string MainForm0053
        {
            get
            {
                return ResourceManager.GetString("MainForm0053", resourceCulture);
            }
        }

        public static string MainForm0054
        {
            get
            {
                return ResourceManager.GetString("MainForm0054", resourceCulture);
            }
        }

        public static string MainForm0055
        {
            get
            {
                return ResourceManager.GetString("MainForm0055", resourceCulture);
            }
        }

        public static string MainForm0056
        {
            get
            {
                return ResourceManager.GetString("MainForm0056", resourceCulture);
            }
        }

        public static string MainForm0057
        {
            get
            {
                return ResourceManager.GetString("MainForm0057", resourceCulture);
            }
        }

        public static string MainForm0058
        {
            get
            {
                return ResourceManager.GetString("MainForm0058", resourceCulture);
            }
        }

        public static string MainForm0059
        {
            get
            {
                return ResourceManager.GetString("MainForm0059", resourceCulture);
            }
        }

        public static string MainForm0060
        {
            get
            {
                return ResourceManager.GetString("MainForm0060", resourceCulture);
            }
        }

        public static string MainForm0061
        {
            get
            {
                return ResourceManager.GetString("MainForm0061", resourceCulture);
            }
        }

        public static string MainForm0062
        {
            get
            {
                return ResourceManager.GetString("MainForm0062", resourceCulture);
            }
        }

        public static string MainForm0063
        {
            get
            {
                return ResourceManager.GetString("MainForm0063", resourceCulture);
            }
        }

        public static string MainForm0064
        {
            get
            {
                return ResourceManager.GetString("MainForm0064", resourceCulture);
            }
        }

        public static string MainForm0065
        {
            get
            {
                return ResourceManager.GetString("MainForm0065", resourceCulture);
            }
        }

        public static string MainForm0066
        {
            get
            {
                return ResourceManager.GetString("MainForm0066", resourceCulture);
            }
        }

        public static string MainForm0067
        {
            get
            {
                return ResourceManager.GetString("MainForm0067", resourceCulture);
            }
        }

        public static string MainForm0068
        {
            get
            {
                return ResourceManager.GetString("MainForm0068", resourceCulture);
            }
        }

        public static string MainForm0069
        {
            get
            {
                return ResourceManager.GetString("MainForm0069", resourceCulture);
            }
        }

        public static string MainForm0070
        {
            get
            {
                return ResourceManager.GetString("MainForm0070", resourceCulture);
            }
        }

        public static string MainForm0071
        {
            get
            {
                return ResourceManager.GetString("MainForm0071", resourceCulture);
            }
        }

        public static string MainForm0072
        {
            get
            {
                return ResourceManager.GetString("MainForm0072", resourceCulture);
            }
        }

        public static string MainForm0073
        {
            get
            {
                return ResourceManager.GetString("MainForm0073", resourceCulture);
            }
        }

        public static string MainForm0074
        {
            get
            {
                return ResourceManager.GetString("MainForm0074", resourceCulture);
            }
        }

        public static string MainForm0075
        {
            get
            {
                return ResourceManager.GetString("MainForm0075", resourceCulture);
            }
        }

        public static string MainForm0076
        {
            get
            {
                return ResourceManager.GetString("MainForm0076", resourceCulture);
            }
        }

        public static string MainForm0077
        {
            get
            {
                return ResourceManager.GetString("MainForm0077", resourceCulture);
            }
        }

        public static string MainForm0078
        {
            get
            {
                return ResourceManager.GetString("MainForm0078", resourceCulture);
            }
        }

        public static string MainForm0079
        {
            get
            {
                return ResourceManager.GetString("MainForm0079", resourceCulture);
            }
        }

        public static string MainForm0080
        {
            get
            {
                return ResourceManager.GetString("MainForm0080", resourceCulture);
            }
        }

        public static string MainForm0081
        {
            get
            {
                return ResourceManager.GetString("MainForm0081", resourceCulture);
            }
        }

        public static string MainForm0082
        {
            get
            {
                return ResourceManager.GetString("MainForm0082", resourceCulture);
            }
        }

        /// <summary>
        /// MainForm00821 is its own key. It has no link to MainForm0082 beyond its spelling, and
        /// the exact-string lookup treats the two as unrelated entries with separate translations.
        /// </summary>
        public static string MainForm00821
        {
            get
            {
                return ResourceManager.GetString("MainForm00821", resourceCulture);
            }
        }

        public static string MainForm0083
        {
            get
            {
                return ResourceManager.GetString("MainForm0083", resourceCulture);
            }
        }

        /// <summary>
        /// The hanging-protocol entries come in Name and Description pairs, and each half is a
        /// separate GetString call. If a culture translates only the name, the description falls
        /// back on its own, so a pair shown together can come from two cultures.
        /// </summary>
        public static string MammographyCADMarkersHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyCADMarkersHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyCADMarkersHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyCADMarkersHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyCompareHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyCompareHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyCompareHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyCompareHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyCurrentHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyCurrentHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyCurrentHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyCurrentHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyFullSizeHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyFullSizeHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyFullSizeHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyFullSizeHangingProtocolName", resourceCulture);
            }
        }

        /// <summary>
        /// The _Legacy key is a separate resource entry from
        /// MammographyFullSizeHangingProtocolName. Editing the text of one leaves the other
        /// unchanged, because each is found by its own literal.
        /// </summary>
        public static string MammographyFullSizeHangingProtocolName_Legacy
        {
            get
            {
                return ResourceManager.GetString("MammographyFullSizeHangingProtocolName_Legacy", resourceCulture);
            }
        }

        /// <summary>
        /// The MammographyManageWorkflowCommand key returns its name and description through two
        /// separate lookups, just as the hanging-protocol pairs do.
        /// </summary>
        public static string MammographyManageWorkflowCommandDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyManageWorkflowCommandDescription", resourceCulture);
            }
        }

        public static string MammographyManageWorkflowCommandName
        {
            get
            {
                return ResourceManager.GetString("MammographyManageWorkflowCommandName", resourceCulture);
            }
        }

        public static string MammographyMaskHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyMaskHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyMaskHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyMaskHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyOverviewHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyOverviewHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyOverviewHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyOverviewHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyStudyPresenterDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyStudyPresenterDescription", resourceCulture);
            }
        }

        public static string MammographyStudyPresenterName
        {
            get
            {
                return ResourceManager.GetString("MammographyStudyPresenterName", resourceCulture);
            }
        }

        public static string MammographyTomosynthesisHangingProtocolDescription
        {
            get
            {
                return ResourceManager.GetString("MammographyTomosynthesisHangingProtocolDescription", resourceCulture);
            }
        }

        public static string MammographyTomosynthesisHangingProtocolName
        {
            get
            {
                return ResourceManager.GetString("MammographyTomosynthesisHangingProtocolName", resourceCulture);
            }
        }

        public static string MammographyWorkflow
        {
            get
            {
                return ResourceManager.GetString("MammographyWorkflow", resourceCulture);
            }
        }

        /// <summary>
        /// The underscore in this key is part of the literal. Because the lookup matches the full
        /// string, MammoPresenter_SequenceIncomplete and a key without the underscore would be
        /// different entries.
        /// </summary>
        public static string MammoPresenter_SequenceIncomplete
        {
            get
            {
                return ResourceManager.GetString("MammoPresenter_SequenceIncomplete", resourceCulture);
            }
        }

        /// <summary>
        /// MammoProviders0001 is another sequence-numbered key. Its meaning rests only in the
        /// resource file, and any caller that reads it gets the entry stored under that exact name.
        /// </summary>
        public static string MammoProviders0001
        {
            get
            {
                return ResourceManager.GetString("MammoProviders0001", resourceCulture);
            }
        }

        public static string ManageHangingProtocolsCommandDescription
        {
            get
            {
                return ResourceManager.GetString("ManageHangingProtocolsCommandDescription", resourceCulture);
            }
        }

        public static string ManageHangingProtocolsCommandName
        {
            get
            {
                return ResourceManager.GetString("ManageHangingProtocolsCommandName", resourceCulture);
            }
        }

        public static string ManageStudyPresentersCommandDescription
        {
            get
            {
                return ResourceManager.GetString("ManageStudyPresentersCommandDescription", resourceCulture);
            }
        }

        public static string ManageStudyPresentersCommandName
        {
            get
            {
                return ResourceManager.GetString("ManageStudyPresentersCommandName", resourceCulture);
            }
        }

        /// <summary>
        /// The key prefix ManageWorkflowForm has no effect at runtime. The getter returns the same
        /// string no matter which form reads it, because the lookup depends only on the key and the
        /// culture.
        /// </summary>
        public static string ManageWorkflowForm_Invalid_Settings
        {
            get
            {
                return ResourceManager.GetString("ManageWorkflowForm_Invalid_Settings", resourceCulture);
            }
        }

        /// <summary>
        /// The MediumTypes entries are five independent lookups. Adding a new type requires both a
        /// new property here and a matching entry in the neutral resource file; without the entry,
        /// the new property reads null.
        /// </summary>
        public static string MediumTypes_Blue_Film
        {
            get
            {
                return ResourceManager.GetString("MediumTypes_Blue_Film", resourceCulture);
            }
        }

        public static string MediumTypes_Clear_Film
        {
            get
            {
                return ResourceManager.GetString("MediumTypes_Clear_Film", resourceCulture);
            }
        }

        public static string MediumTypes_Current
        {
            get
            {
                return ResourceManager.GetString("MediumTypes_Current", resourceCulture);
            }
        }

        public static string MediumTypes_Paper
        {
            get
            {
                return ResourceManager.GetString("MediumTypes_Paper", resourceCulture);
            }
        }

        public static string MediumTypes_StoredPrint
        {
            get
            {
                return ResourceManager.GetString("MediumTypes_StoredPrint", resourceCulture);
            }
        }

        public static string MenuCommandFailed
        {
            get
            {
                return ResourceManager.GetString("MenuCommandFailed", resourceCulture);
            }
        }

        /// <summary>
        /// The MenuType keys follow one naming pattern, but nothing ties them into an enumeration
        /// in this class. Each getter is a plain lookup, and their order here does not matter.
        /// </summary>
        public static string MenuType_Doctors
        {
            get
            {
                return ResourceManager.GetString("MenuType_Doctors", resourceCulture);
            }
        }

        public static string MenuType_Facility
        {
            get
            {
                return ResourceManager.GetString("MenuType_Facility", resourceCulture);
            }
        }

        public static string MenuType_None
        {
            get
            {
                return ResourceManager.GetString("MenuType_None", resourceCulture);
            }
        }

        public static string MenuType_Other
        {
            get
            {
                return ResourceManager.GetString("MenuType_Other", resourceCulture);
            }
        }

        public static string MenuType_Patient
        {
            get
            {
                return ResourceManager.GetString("MenuType_Patient", resourceCulture);
            }
        }

        public static string MenuType_Study
        {
            get
            {
                return ResourceManager.GetString("MenuType_Study", resourceCulture);
            }
        }

        /// <summary>
        /// A short single-word key works the same as a long one. The returned text is whatever the
        /// active culture's resources hold for Millimeter, with fallback to the neutral entry.
        /// </summary>
        public static string Millimeter
        {
            get
            {
                return ResourceManager.GetString("Millimeter", resourceCulture);
            }
        }

        public static string MissingCommandLineArgs
        {
            get
            {
                return ResourceManager.GetString("MissingCommandLineArgs", resourceCulture);
            }
        }

        public static string ModalityAlreadyMapped
        {
            get
            {
                return ResourceManager.GetString("ModalityAlreadyMapped", resourceCulture);
            }
        }

        /// <summary>
        /// The MouseWheelMode keys use upper-case segments after the prefix. Case-sensitive
        /// matching means these segments must be reproduced exactly in the resource file; a
        /// lower-case spelling there would produce null unless IgnoreCase is turned on.
        /// </summary>
        public static string MouseWheelMode_MAGNIFY_DOWN
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_MAGNIFY_DOWN", resourceCulture);
            }
        }

        public static string MouseWheelMode_MAGNIFY_UP
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_MAGNIFY_UP", resourceCulture);
            }
        }

        public static string MouseWheelMode_MAMMO_NEXT_STEP
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_MAMMO_NEXT_STEP", resourceCulture);
            }
        }

        public static string MouseWheelMode_MAMMO_PREVIOUS_STEP
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_MAMMO_PREVIOUS_STEP", resourceCulture);
            }
        }

        public static string MouseWheelMode_NEXT_PRESENTATION_GROUP
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_NEXT_PRESENTATION_GROUP", resourceCulture);
            }
        }

        public static string MouseWheelMode_NEXT_ZOOM_QUADRANT
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_NEXT_ZOOM_QUADRANT", resourceCulture);
            }
        }

        public static string MouseWheelMode_NONE
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_NONE", resourceCulture);
            }
        }

        /// <summary>
        /// This key follows the same pattern as the other MouseWheelMode entries. Its getter
        /// returns only text from the resources and holds no count or value of its own.
        /// </summary>
        public static string MouseWheelMode_NUM_WHEEL_MODES
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_NUM_WHEEL_MODES", resourceCulture);
            }
        }

        public static string MouseWheelMode_PREVIOUS_PRESENTATION_GROUP
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_PREVIOUS_PRESENTATION_GROUP", resourceCulture);
            }
        }

        public static string MouseWheelMode_PREVIOUS_ZOOM_QUADRANT
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_PREVIOUS_ZOOM_QUADRANT", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_NEXT_IMAGE
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_NEXT_IMAGE", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_NEXT_PAGE
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_NEXT_PAGE", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_NEXT_SERIES
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_NEXT_SERIES", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_NEXT_STUDY
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_NEXT_STUDY", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_PREVIOUS_IMAGE
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_PREVIOUS_IMAGE", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_PREVIOUS_PAGE
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_PREVIOUS_PAGE", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_PREVIOUS_SERIES
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_PREVIOUS_SERIES", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_PREVIOUS_STUDY
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_PREVIOUS_STUDY", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_ZOOM_IN
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_ZOOM_IN", resourceCulture);
            }
        }

        public static string MouseWheelMode_SHOW_ZOOM_OUT
        {
            get
            {
                return ResourceManager.GetString("MouseWheelMode_SHOW_ZOOM_OUT", resourceCulture);
            }
        }

        /// <summary>
        /// The zoom-quadrant command entries are again Name and Description pairs, each looked up
        /// independently, so each half falls back separately when a translation is missing.
        /// </summary>
        public static string MoveNextZoomQuadrantCommandDescription
        {
            get
            {
                return ResourceManager.GetString("MoveNextZoomQuadrantCommandDescription", resourceCulture);
            }
        }

        public static string MoveNextZoomQuadrantCommandName
        {
            get
            {
                return ResourceManager.GetString("MoveNextZoomQuadrantCommandName", resourceCulture);
            }
        }

        public static string MovePreviousZoomQuadrantCommandDescription
        {
            get
            {
                return ResourceManager.GetString("MovePreviousZoomQuadrantCommandDescription", resourceCulture);
            }
        }

        public static string MovePreviousZoomQuadrantCommandName
        {
            get
            {
                return ResourceManager.GetString("MovePreviousZoomQuadrantCommandName", resourceCulture);
            }
        }

        /// <summary>
        /// MprProviders0001 and MprProviders0002 are sequence-numbered keys, like the MainForm
        /// ones. Their text lives only in the resource entries of those names.
        /// </summary>
        public static string MprProviders0001
        {
            get
            {
                return ResourceManager.GetString("MprProviders0001", resourceCulture);
            }
        }

        public static string MprProviders0002
        {
            get
            {
                return ResourceManager.GetString("MprProviders0002", resourceCulture);
            }
        }

        /// <summary>
        /// These two keys differ in wording, with MultiFrameInCine in one and MultiFramesInCine in
        /// the other. Each literal must match its own resource entry exactly, so neither spelling
        /// can be changed to match the other without editing the resource file too.
        /// </summary>
        public static string MultiFrameInCineWarningTitle
        {
            get
            {
                return ResourceManager.GetString("MultiFrameInCineWarningTitle", resourceCulture);
            }
        }

        public static string MultiFramesInCineWarning
        {
            get
            {
                return ResourceManager.GetString("MultiFramesInCineWarning", resourceCulture);
            }
        }

        public static string MultiplePatientsVisible
        {
            get
            {
                return ResourceManager.GetString("MultiplePatientsVisible", resourceCulture);
            }
        }

        public static string MultiStudyLayoutsComparison
        {
            get
            {
                return ResourceManager.GetString("MultiStudyLayoutsComparison", resourceCulture);
            }
        }

        public static string MultiStudyLayoutsComparisonNoPermission
        {
            get
            {
                return ResourceManager.GetString("MultiStudyLayoutsComparisonNoPermission", resourceCulture);
            }
        }

        /// <summary>
        /// The getter returns the stored text exactly as written in the resources. Any placeholders
        /// it may contain are left for the caller to fill; nothing here formats or checks them.
        /// </summary>
        public static string NameFormatter
        {
            get
            {
                return ResourceManager.GetString("NameFormatter", resourceCulture);
            }
        }

        public static string Never
        {
            get
            {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }

        /// <summary>
        /// New is a legal property name because C# keywords are case-sensitive and only lower-case
        /// new is reserved. The key literal uses the same capitalized spelling.
        /// </summary>
        public static string New
        {
            get
            {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }

        public static string NilFileParseError
        {
            get
            {
                return ResourceManager.GetString("NilFileParseError", resourceCulture);
            }
        }

        /// <summary>
        /// The underscores in this key are part of the literal. A resource entry written with
        /// spaces or with different capitalization would not be found, and the getter would return
        /// null.
        /// </summary>
        public static string No_Critical_Findings_Available
        {
            get
            {
                return ResourceManager.GetString("No_Critical_Findings_Available", resourceCulture);
            }
        }

        public static string NoDisplaySetsToFuse
        {
            get
            {
                return ResourceManager.GetString("NoDisplaySetsToFuse", resourceCulture);
            }
        }

        public static string NoRISReport
        {
            get
            {
                return ResourceManager.GetString("NoRISReport", resourceCulture);
            }
        }

        public static string NoSeriesSelected
        {
            get
            {
                return ResourceManager.GetString("NoSeriesSelected", resourceCulture);
            }
        }

        public static string NotAuthorizedForProduct
        {
            get
            {
                return ResourceManager.GetString("NotAuthorizedForProduct", resourceCulture);
            }
        }

        public static string NoText
        {
            get
            {
                return ResourceManager.GetString("NoText", resourceCulture);
            }
        }

        public static string NotFound
        {
            get
            {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }

        public static string NotInUse
        {
            get
            {
                return ResourceManager.GetString("NotInUse", resourceCulture);
            }
        }

        /// <summary>
        /// This entry sits outside the alphabetical run around it. Its position in the class does
        /// not affect the lookup, which depends only on the key and the culture.
        /// </summary>
        public static string MeltavexPluginSettingsEditor
        {
            get
            {
                return ResourceManager.GetString("MeltavexPluginSettingsEditor", resourceCulture);
            }
        }

        public static string OnlyECGAllowed
        {
            get
            {
                return ResourceManager.GetString("OnlyECGAllowed", resourceCulture);
            }
        }

        /// <summary>
        /// Each command keeps its name and description under two keys, so a caller that needs both
        /// makes two separate lookups. Each one can resolve to a different culture when
        /// translations are incomplete.
        /// </summary>
        public static string OpenDiagnosticReportCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenDiagnosticReportCommandDescription", resourceCulture);
            }
        }

        public static string OpenDiagnosticReportCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenDiagnosticReportCommandName", resourceCulture);
            }
        }

        public static string OpenDocumentsCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenDocumentsCommandDescription", resourceCulture);
            }
        }

        public static string OpenDocumentsCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenDocumentsCommandName", resourceCulture);
            }
        }

        public static string OpenRISInformationCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenRISInformationCommandDescription", resourceCulture);
            }
        }

        public static string OpenRISInformationCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenRISInformationCommandName", resourceCulture);
            }
        }

        public static string OpenSeriesCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenSeriesCommandDescription", resourceCulture);
            }
        }

        public static string OpenSeriesCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenSeriesCommandName", resourceCulture);
            }
        }

        public static string OpenStudyCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenStudyCommandDescription", resourceCulture);
            }
        }

        public static string OpenStudyCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenStudyCommandName", resourceCulture);
            }
        }

        public static string OpenStudyInCurrentWorkspaceCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenStudyInCurrentWorkspaceCommandDescription", resourceCulture);
            }
        }

        public static string OpenStudyInCurrentWorkspaceCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenStudyInCurrentWorkspaceCommandName", resourceCulture);
            }
        }

        public static string OpenStudyWithPriorsCommandDescription
        {
            get
            {
                return ResourceManager.GetString("OpenStudyWithPriorsCommandDescription", resourceCulture);
            }
        }

        public static string OpenStudyWithPriorsCommandName
        {
            get
            {
                return ResourceManager.GetString("OpenStudyWithPriorsCommandName", resourceCulture);
            }
        }

        public static string OperationFailed
        {
            get
            {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }

        /// <summary>
        /// A long key costs nothing extra. The lookup is one hash-based search per resource set in
        /// the fallback chain, whatever the length of the literal.
        /// </summary>
        public static string OptionHasBeenOverriddenBySiteSettingStatStudiesOnTop
        {
            get
            {
                return ResourceManager.GetString("OptionHasBeenOverriddenBySiteSettingStatStudiesOnTop", resourceCulture);
            }
        }

        /// <summary>
        /// The OptionsPage keys share prefixes and sequence numbers, but every getter stands alone.
        /// Renumbering an entry in the resource file without updating the matching literal here
        /// leaves the old property returning null.
        /// </summary>
        public static string OptionsPageAutoWinLevelParams0001
        {
            get
            {
                return ResourceManager.GetString("OptionsPageAutoWinLevelParams0001", resourceCulture);
            }
        }

        public static string OptionsPageAutoWinLevelParams0002
        {
            get
            {
                return ResourceManager.GetString("OptionsPageAutoWinLevelParams0002", resourceCulture);
            }
        }

        public static string OptionsPageContextMenu0001
        {
            get
            {
                return ResourceManager.GetString("OptionsPageContextMenu0001", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0001
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0001", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0002
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0002", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0003
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0003", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0004
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0004", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0005
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0005", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0006
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0006", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0007
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0007", resourceCulture);
            }
        }

        public static string OptionsPageDataSources0008
        {
            get
            {
                return ResourceManager.GetString("OptionsPageDataSources0008", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0001
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0001", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0002
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0002", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0003
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0003", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0004
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0004", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0005
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0005", resourceCulture);
            }
        }

        public static string OptionsPageKeyboardShortcuts0006
        {
            get
            {
                return ResourceManager.GetString("OptionsPageKeyboardShortcuts0006", resourceCulture);
            }
        }

        public static string OptionsPageLabels0001
        {
            get
            {
                return ResourceManager.GetString("OptionsPageLabels0001", resourceCulture);
            }
        }

        public static string OptionsPageLabels0002
        {
            get
            {
                return ResourceManager.GetString("OptionsPageLabels0002", resourceCulture);
            }
        }

        /// <summary>
        /// OptionsPagePlugins_Title uses a descriptive suffix instead of a number, but the lookup
        /// works the same way as for the numbered OptionsPage keys.
        /// </summary>
        public static string OptionsPagePlugins_Title
        {
            get
            {
                return ResourceManager.GetString("OptionsPagePlugins_Title", resourceCulture);
            }
        }

        /// <summary>
        /// The text is fetched fresh on each read. If it is read while resourceCulture is changing,
        /// it reflects whichever value the getter sees at the moment of the call.
        /// </summary>
        public static string PACSViewerStartupExceptionOccurred
        {
            get
            {
                return ResourceManager.GetString("PACSViewerStartupExceptionOccurred", resourceCulture);
            }
        }

        /// <summary>
        /// PaperPrintJob0001 is a sequence-numbered key like the others. It returns the entry of
        /// that exact name for the active culture, or the neutral text when no translation exists.
        /// </summary>
        public static string PaperPrintJob0001
        {
            get
            {
                return ResourceManager.GetString("PaperPrintJob0001", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
