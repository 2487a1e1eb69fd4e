namespace Meltavex.Applications.PacsViewer {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string FieldName_RadiologistLastNameOrUserName {
            get {
                return ResourceManager.GetString("FieldName_RadiologistLastNameOrUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Referring Physician.
        /// </summary>
        public static string FieldName_Referring_Physician {
            get {
                return ResourceManager.GetString("FieldName_Referring_Physician", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        public static string FieldName_Report {
            get {
                return ResourceManager.GetString("FieldName_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Study Status.
        /// </summary>
        public static string FieldName_Status {
            get {
                return ResourceManager.GetString("FieldName_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Study Date.
        /// </summary>
        public static string FieldName_Study_Date {
            get {
                return ResourceManager.GetString("FieldName_Study_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Study ID.
        /// </summary>
        public static string FieldName_Study_ID {
            get {
                return ResourceManager.GetString("FieldName_Study_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Study UID.
        /// </summary>
        public static string FieldName_Study_UID {
            get {
                return ResourceManager.GetString("FieldName_Study_UID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Teaching File.
        /// </summary>
        public static string FieldName_Teaching_File {
            get {
                return ResourceManager.GetString("FieldName_Teaching_File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time Frame.
        /// </summary>
        public static string FieldName_Time_Frame {
            get {
                return ResourceManager.GetString("FieldName_Time_Frame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File is missing from the P Drive. It needs to be restored.
        /// </summary>
        public static string FileMissing {
            get {
                return ResourceManager.GetString("FileMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 1.
        /// </summary>
        public static string FilmDestinations_BIN_1 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 2.
        /// </summary>
        public static string FilmDestinations_BIN_2 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 3.
        /// </summary>
        public static string FilmDestinations_BIN_3 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 4.
        /// </summary>
        public static string FilmDestinations_BIN_4 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 5.
        /// </summary>
        public static string FilmDestinations_BIN_5 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 6.
        /// </summary>
        public static string FilmDestinations_BIN_6 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 7.
        /// </summary>
        public static string FilmDestinations_BIN_7 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 8.
        /// </summary>
        public static string FilmDestinations_BIN_8 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BIN 9.
        /// </summary>
        public static string FilmDestinations_BIN_9 {
            get {
                return ResourceManager.GetString("FilmDestinations_BIN_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MAGAZINE.
        /// </summary>
        public static string FilmDestinations_MAGAZINE {
            get {
                return ResourceManager.GetString("FilmDestinations_MAGAZINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PROCESSOR.
        /// </summary>
        public static string FilmDestinations_PROCESSOR {
            get {
                return ResourceManager.GetString("FilmDestinations_PROCESSOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DEFAULT.
        /// </summary>
        public static string FilmOrientations_Default {
            get {
                return ResourceManager.GetString("FilmOrientations_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LANDSCAPE.
        /// </summary>
        public static string FilmOrientations_Landscape {
            get {
                return ResourceManager.GetString("FilmOrientations_Landscape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PORTRAIT.
        /// </summary>
        public static string FilmOrientations_Portrait {
            get {
                return ResourceManager.GetString("FilmOrientations_Portrait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 10in X 12in.
        /// </summary>
        public static string FilmSizes__10inX12in {
            get {
                return ResourceManager.GetString("FilmSizes__10inX12in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 10in X 14in.
        /// </summary>
        public static string FilmSizes__10inX14in {
            get {
                return ResourceManager.GetString("FilmSizes__10inX14in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 11in X 14in.
        /// </summary>
        public static string FilmSizes__11inX14in {
            get {
                return ResourceManager.GetString("FilmSizes__11inX14in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 14in X 14in.
        /// </summary>
        public static string FilmSizes__14inX14in {
            get {
                return ResourceManager.GetString("FilmSizes__14inX14in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 14in X 17in.
        /// </summary>
        public static string FilmSizes__14inX17in {
            get {
                return ResourceManager.GetString("FilmSizes__14inX17in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 24cm X 24cm.
        /// </summary>
        public static string FilmSizes__24cmX24cm {
            get {
                return ResourceManager.GetString("FilmSizes__24cmX24cm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 24cm X 30cm.
        /// </summary>
        public static string FilmSizes__24cmX30cm {
            get {
                return ResourceManager.GetString("FilmSizes__24cmX30cm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 8in X 10in.
        /// </summary>
        public static string FilmSizes__8inX10in {
            get {
                return ResourceManager.GetString("FilmSizes__8inX10in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Panel.
        /// </summary>
        public static string FilterControl0001 {
            get {
                return ResourceManager.GetString("FilterControl0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create annotation portal.  Please look through the event logs for detailed information..
        /// </summary>
        public static string FilterControl0003 {
            get {
                return ResourceManager.GetString("FilterControl0003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} [{1}] Displaying {2} studies.
        /// </summary>
        public static string FilteredStudiesControlName {
            get {
                return ResourceManager.GetString("FilteredStudiesControlName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All matching studies not shown. Configure Max Results in Tools | Options to expand or remove this restriction.
        /// </summary>
        public static string FilteredStudyList_MaxResults {
            get {
                return ResourceManager.GetString("FilteredStudyList_MaxResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contains.
        /// </summary>
        public static string FilterMatch_Contains {
            get {
                return ResourceManager.GetString("FilterMatch_Contains", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is Exactly.
        /// </summary>
        public static string FilterMatch_ExactMatch {
            get {
                return ResourceManager.GetString("FilterMatch_ExactMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Viewer does not support multiple time series studies by default. Enable support for Time Series by making sure that auto sync is disabled and that tag {0} is present in your application.config file.
        /// </summary>
        public static string FilterOverrideWarning {
            get {
                return ResourceManager.GetString("FilterOverrideWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [None].
        /// </summary>
        public static string FixHangingProtocolDialog0001 {
            get {
                return ResourceManager.GetString("FixHangingProtocolDialog0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [Unnamed].
        /// </summary>
        public static string FixHangingProtocolDialog0002 {
            get {
                return ResourceManager.GetString("FixHangingProtocolDialog0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}, ({1}).
        /// </summary>
        public static string Format_0comma1paranthesis2 {
            get {
                return ResourceManager.GetString("Format_0comma1paranthesis2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No suggestion found on this content index.
        /// </summary>
        public static string FormatChooserDialog0001 {
            get {
                return ResourceManager.GetString("FormatChooserDialog0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current frame rate..
        /// </summary>
        public static string FPS_ToolTip {
            get {
                return ResourceManager.GetString("FPS_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radiologist&apos;s last name cannot be empty.
        /// </summary>
        public static string MileNexForm0001 {
            get {
                return ResourceManager.GetString("MileNexForm0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string GroupStudiesByNone {
            get {
                return ResourceManager.GetString("GroupStudiesByNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related Procedures.
        /// </summary>
        public static string GroupStudiesByRelatedProcedure {
            get {
                return ResourceManager.GetString("GroupStudiesByRelatedProcedure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related Procedures + Same Modality.
        /// </summary>
        public static string GroupStudiesByRelatedProcedureSameModality {
            get {
                return ResourceManager.GetString("GroupStudiesByRelatedProcedureSameModality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Same Modality.
        /// </summary>
        public static string GroupStudiesBySameModality {
            get {
                return ResourceManager.GetString("GroupStudiesBySameModality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Same Procedure.
        /// </summary>
        public static string GroupStudiesBySameProcedure {
            get {
                return ResourceManager.GetString("GroupStudiesBySameProcedure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Similar Study Description.
        /// </summary>
        public static string GroupStudiesBySimilarStudyDescription {
            get {
                return ResourceManager.GetString("GroupStudiesBySimilarStudyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Similar Study Description + Same Modality.
        /// </summary>
        public static string GroupStudiesBySimilarStudyDescriptionSameModality {
            get {
                return ResourceManager.GetString("GroupStudiesBySimilarStudyDescriptionSameModality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have made changes to the Hanging Protocol. ~Save the changes before exiting.
        /// </summary>
        public static string HangingProtocolEditedSavePrompt {
            get {
                return ResourceManager.GetString("HangingProtocolEditedSavePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title cannot be empty.
        /// </summary>
        public static string HangingProtocolPreferences0001 {
            get {
                return ResourceManager.GetString("HangingProtocolPreferences0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to reformat image. Please try again..
        /// </summary>
        public static string HPDisplayEditForm0001 {
            get {
                return ResourceManager.GetString("HPDisplayEditForm0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to reformat image. Please try again..
        /// </summary>
        public static string HPDisplayEditForm0002 {
            get {
                return ResourceManager.GetString("HPDisplayEditForm0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic data loading started for @Layout.
        /// </summary>
        public static string HPFormatDescription_AutoStart {
            get {
                return ResourceManager.GetString("HPFormatDescription_AutoStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With &apos;@Filter&apos; filter.
        /// </summary>
        public static string HPFormatDescription_Filters {
            get {
                return ResourceManager.GetString("HPFormatDescription_Filters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A @Row x @Column grid of @ImageType images.
        /// </summary>
        public static string HPFormatDescription_Layout {
            get {
                return ResourceManager.GetString("HPFormatDescription_Layout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No images in this format.
        /// </summary>
        public static string HPFormatDescription_Zero {
            get {
                return ResourceManager.GetString("HPFormatDescription_Zero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoomed to @ZoomLevel.
        /// </summary>
        public static string HPFormatDescription_Zoom {
            get {
                return ResourceManager.GetString("HPFormatDescription_Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scaled to @ZoomX.
        /// </summary>
        public static string HPFormatDescription_ZoomX {
            get {
                return ResourceManager.GetString("HPFormatDescription_ZoomX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to @Rows x @Columns.
        /// </summary>
        public static string HPFormatImageViewMxN {
            get {
                return ResourceManager.GetString("HPFormatImageViewMxN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip empty content.
        /// </summary>
        public static string HPLayoutSkipEmptyContent {
            get {
                return ResourceManager.GetString("HPLayoutSkipEmptyContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select Skip Unneeded and Tomo Tilt filters in order to get a valid set of images.
        /// </summary>
        public static string HPLayoutTomoSequenceWarning {
            get {
                return ResourceManager.GetString("HPLayoutTomoSequenceWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Index.
        /// </summary>
        public static string Image_Index {
            get {
                return ResourceManager.GetString("Image_Index", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Index of Slice.
        /// </summary>
        public static string Image_Index_Of {
            get {
                return ResourceManager.GetString("Image_Index_Of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are too many hidden documents to be displayed..
        /// </summary>
        public static string ImageBoxDisplaySet0001 {
            get {
                return ResourceManager.GetString("ImageBoxDisplaySet0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        public static string ImageBoxDisplaySet0002 {
            get {
                return ResourceManager.GetString("ImageBoxDisplaySet0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cine.
        /// </summary>
        public static string ImageBoxLayoutType_Cine {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Cine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processed.
        /// </summary>
        public static string ImageBoxLayoutType_Processed {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Processed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single.
        /// </summary>
        public static string ImageBoxLayoutType_Single {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stack.
        /// </summary>
        public static string ImageBoxLayoutType_Stack {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Stack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tiles.
        /// </summary>
        public static string ImageBoxLayoutType_Tiled {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Tiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto detect.
        /// </summary>
        public static string ImageBoxLayoutType_Unknown {
            get {
                return ResourceManager.GetString("ImageBoxLayoutType_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fusion.
        /// </summary>
        public static string ImageBoxReformattingOperation_Fusion {
            get {
                return ResourceManager.GetString("ImageBoxReformattingOperation_Fusion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MPR.
        /// </summary>
        public static string ImageBoxReformattingOperation_MPR {
            get {
                return ResourceManager.GetString("ImageBoxReformattingOperation_MPR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3D Volume.
        /// </summary>
        public static string ImageBoxReformattingOperation_Rendering_3D {
            get {
                return ResourceManager.GetString("ImageBoxReformattingOperation_Rendering_3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slab.
        /// </summary>
        public static string ImageBoxReformattingOperation_Slab {
            get {
                return ResourceManager.GetString("ImageBoxReformattingOperation_Slab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Horizontal.
        /// </summary>
        public static string ImageBoxScrollDirection_Horizontal {
            get {
                return ResourceManager.GetString("ImageBoxScrollDirection_Horizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical.
        /// </summary>
        public static string ImageBoxScrollDirection_Vertical {
            get {
                return ResourceManager.GetString("ImageBoxScrollDirection_Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add to Initial Impression.
        /// </summary>
        public static string ImageClickMode_ADD_INITIAL_IMPRESSION {
            get {
                return ResourceManager.GetString("ImageClickMode_ADD_INITIAL_IMPRESSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add to Key Images.
        /// </summary>
        public static string ImageClickMode_ADD_TO_KEY_IMAGES {
            get {
                return ResourceManager.GetString("ImageClickMode_ADD_TO_KEY_IMAGES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Angle.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_MEASURE_ANGLE {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_MEASURE_ANGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point Measurement.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_MEASURE_POINT {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_MEASURE_POINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point Annotation.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_POINT {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_POINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point of Interest.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_ROI_POINT {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_ROI_POINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spin Annotation.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_SPINE {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_SPINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Text Label.
        /// </summary>
        public static string ImageClickMode_ANNOTATE_TEXT {
            get {
                return ResourceManager.GetString("ImageClickMode_ANNOTATE_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annotation Menu.
        /// </summary>
        public static string ImageClickMode_CONTEXT_MENU {
            get {
                return ResourceManager.GetString("ImageClickMode_CONTEXT_MENU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mammo Next Step.
        /// </summary>
        public static string ImageClickMode_MAMMO_NEXT_STEP {
            get {
                return ResourceManager.GetString("ImageClickMode_MAMMO_NEXT_STEP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mammo Previous Step.
        /// </summary>
        public static string ImageClickMode_MAMMO_PREVIOUS_STEP {
            get {
                return ResourceManager.GetString("ImageClickMode_MAMMO_PREVIOUS_STEP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Page.
        /// </summary>
        public static string ImageClickMode_NEXT_PAGE {
            get {
                return ResourceManager.GetString("ImageClickMode_NEXT_PAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next Phase.
        /// </summary>
        public static string ImageClickMode_NEXT_PRESENTATION_GROUP {
            get {
                return ResourceManager.GetString("ImageClickMode_NEXT_PRESENTATION_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zooms to the next quadrant region.
        /// </summary>
        public static string ImageClickMode_NEXT_ZOOM_QUADRANT {
            get {
                return ResourceManager.GetString("ImageClickMode_NEXT_ZOOM_QUADRANT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interactions Off.
        /// </summary>
        public static string ImageClickMode_NONE {
            get {
                return ResourceManager.GetString("ImageClickMode_NONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient Coordinates.
        /// </summary>
        public static string ImageClickMode_PATIENT_COORDINATES {
            get {
                return ResourceManager.GetString("ImageClickMode_PATIENT_COORDINATES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point Cross.
        /// </summary>
        public static string ImageClickMode_POINT_CROSS_LOCALIZE {
            get {
                return ResourceManager.GetString("ImageClickMode_POINT_CROSS_LOCALIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Page.
        /// </summary>
        public static string ImageClickMode_PREVIOUS_PAGE {
            get {
                return ResourceManager.GetString("ImageClickMode_PREVIOUS_PAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Phase.
        /// </summary>
        public static string ImageClickMode_PREVIOUS_PRESENTATION_GROUP {
            get {
                return ResourceManager.GetString("ImageClickMode_PREVIOUS_PRESENTATION_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zooms to the previous quadrant region.
        /// </summary>
        public static string ImageClickMode_PREVIOUS_ZOOM_QUADRANT {
            get {
                return ResourceManager.GetString("ImageClickMode_PREVIOUS_ZOOM_QUADRANT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select / Deselect.
        /// </summary>
        public static string ImageClickMode_SELECT_ACTIVE_IMAGE {
            get {
                return ResourceManager.GetString("ImageClickMode_SELECT_ACTIVE_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Range.
        /// </summary>
        public static string ImageClickMode_SELECT_FROM_LAST_SELECTED_IMAGE {
            get {
                return ResourceManager.GetString("ImageClickMode_SELECT_FROM_LAST_SELECTED_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Selection.
        /// </summary>
        public static string ImageClickMode_TOGGLE_ACTIVE_IMAGE_SELECTION {
            get {
                return ResourceManager.GetString("ImageClickMode_TOGGLE_ACTIVE_IMAGE_SELECTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Control Display.
        /// </summary>
        public static string ImageControl_ContextDisplay {
            get {
                return ResourceManager.GetString("ImageControl_ContextDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Control Context Menu Configuration.
        /// </summary>
        public static string ImageControlContextMenuConfigForm0001 {
            get {
                return ResourceManager.GetString("ImageControlContextMenuConfigForm0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A fatal error occurred while loading your images. This can occur if you lose your network connection..
        /// </summary>
        public static string ImageDocument0001 {
            get {
                return ResourceManager.GetString("ImageDocument0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A fatal error occurred while loading your annotations. This can occur if you lose your network connection..
        /// </summary>
        public static string ImageDocument0002 {
            get {
                return ResourceManager.GetString("ImageDocument0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A fatal error occurred while loading your key images. This can occur if you lose your network connection..
        /// </summary>
        public static string ImageDocument0003 {
            get {
                return ResourceManager.GetString("ImageDocument0003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A fatal error occurred while loading your link images. This can occur if you lose your network connection..
        /// </summary>
        public static string ImageDocument0004 {
            get {
                return ResourceManager.GetString("ImageDocument0004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while converting image to DICOM: {0}.
        /// </summary>
        public static string ImageDocument0005 {
            get {
                return ResourceManager.GetString("ImageDocument0005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not the correct slot count.
        /// </summary>
        public static string ImageDocument0006 {
            get {
                return ResourceManager.GetString("ImageDocument0006", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not enough images for the given Hanging Protocol to fit into Tomo imageboxes.
        /// </summary>
        public static string ImageDocument0007 {
            get {
                return ResourceManager.GetString("ImageDocument0007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Will not reformat image with {0} operation because the child image is in the group that is not synced..
        /// </summary>
        public static string ImageDocument0008 {
            get {
                return ResourceManager.GetString("ImageDocument0008", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measure Region of Interest.
        /// </summary>
        public static string ImageDocument0009 {
            get {
                return ResourceManager.GetString("ImageDocument0009", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spine Measurements.
        /// </summary>
        public static string ImageDocument0010 {
            get {
                return ResourceManager.GetString("ImageDocument0010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw arrow annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ARROW {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ARROW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculate Calcium Score region of interest.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_CALCIUMSCORE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_CALCIUMSCORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw CIRCLE annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_CIRCLE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_CIRCLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculate Cobb angle measurements.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_COBBANGLE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_COBBANGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculate Ejection Fraction region of interest.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_EJECTIONFRACTION {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_EJECTIONFRACTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw ELLIPSE annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ELLIPSE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ELLIPSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw line measurement annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASURE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw angle measurement annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASUREANGLE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASUREANGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculate area measurement region of interest.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASUREAREA {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASUREAREA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TO DO MeasureGraphZZZ.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASUREGRAPH {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASUREGRAPH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw path measurement annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASUREPATH {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASUREPATH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calculate region of interest.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_MEASUREVOLUME {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_MEASUREVOLUME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw PEN annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_PEN {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_PEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw POLYGON annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_POLYGON {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_POLYGON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw RECTANGLE annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_RECT {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_RECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw CIRCLE.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ROICIRCLE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ROICIRCLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw ELLIPSE.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ROIELLIPSE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ROIELLIPSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw POLYGON.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ROIPOLYGON {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ROIPOLYGON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw RECTANGLE.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_ROIRECT {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_ROIRECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw spine measurement annotations.
        /// </summary>
        public static string ImageDragMode_ANNOTATE_SPINE {
            get {
                return ResourceManager.GetString("ImageDragMode_ANNOTATE_SPINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export images.
        /// </summary>
        public static string ImageDragMode_DRAG_DROP_IMAGES {
            get {
                return ResourceManager.GetString("ImageDragMode_DRAG_DROP_IMAGES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing.
        /// </summary>
        public static string ImageDragMode_NONE {
            get {
                return ResourceManager.GetString("ImageDragMode_NONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pan the image.
        /// </summary>
        public static string ImageDragMode_PAN {
            get {
                return ResourceManager.GetString("ImageDragMode_PAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page through images.
        /// </summary>
        public static string ImageDragMode_RAPID_SCROLL {
            get {
                return ResourceManager.GetString("ImageDragMode_RAPID_SCROLL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Window/Level.
        /// </summary>
        public static string ImageDragMode_WINDOW_LEVEL {
            get {
                return ResourceManager.GetString("ImageDragMode_WINDOW_LEVEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom the image.
        /// </summary>
        public static string ImageDragMode_ZOOM {
            get {
                return ResourceManager.GetString("ImageDragMode_ZOOM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 x 1.
        /// </summary>
        public static string ImageFormats__1_x_1 {
            get {
                return ResourceManager.GetString("ImageFormats__1_x_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 x 2.
        /// </summary>
        public static string ImageFormats__1_x_2 {
            get {
                return ResourceManager.GetString("ImageFormats__1_x_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2 x 2.
        /// </summary>
        public static string ImageFormats__2_x_2 {
            get {
                return ResourceManager.GetString("ImageFormats__2_x_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2 x 3.
        /// </summary>
        public static string ImageFormats__2_x_3 {
            get {
                return ResourceManager.GetString("ImageFormats__2_x_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2 x 4.
        /// </summary>
        public static string ImageFormats__2_x_4 {
            get {
                return ResourceManager.GetString("ImageFormats__2_x_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3 x 3.
        /// </summary>
        public static string ImageFormats__3_x_3 {
            get {
                return ResourceManager.GetString("ImageFormats__3_x_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3 x 4.
        /// </summary>
        public static string ImageFormats__3_x_4 {
            get {
                return ResourceManager.GetString("ImageFormats__3_x_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3 x 5.
        /// </summary>
        public static string ImageFormats__3_x_5 {
            get {
                return ResourceManager.GetString("ImageFormats__3_x_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3 x 6.
        /// </summary>
        public static string ImageFormats__3_x_6 {
            get {
                return ResourceManager.GetString("ImageFormats__3_x_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 4 x 4.
        /// </summary>
        public static string ImageFormats__4_x_4 {
            get {
                return ResourceManager.GetString("ImageFormats__4_x_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 4 x 5.
        /// </summary>
        public static string ImageFormats__4_x_5 {
            get {
                return ResourceManager.GetString("ImageFormats__4_x_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fusion.
        /// </summary>
        public static string ImageFusion {
            get {
                return ResourceManager.GetString("ImageFusion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate label from DICOM for annotations.
        /// </summary>
        public static string ImageLabel0001 {
            get {
                return ResourceManager.GetString("ImageLabel0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate label from DICOM for key images.
        /// </summary>
        public static string ImageLabel0002 {
            get {
                return ResourceManager.GetString("ImageLabel0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate label from DICOM for measurements.
        /// </summary>
        public static string ImageLabel0003 {
            get {
                return ResourceManager.GetString("ImageLabel0003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate label from DICOM for links. This label will be applied to the entire slab..
        /// </summary>
        public static string ImageLabel0004 {
            get {
                return ResourceManager.GetString("ImageLabel0004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate label from DICOM for one-to-one relationships. This label will be created for each image in the series..
        /// </summary>
        public static string ImageLabel0005 {
            get {
                return ResourceManager.GetString("ImageLabel0005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Loaded.
        /// </summary>
        public static string ImageNotLoaded {
            get {
                return ResourceManager.GetString("ImageNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Printing: {0} Percent Complete.
        /// </summary>
        public static string ImagePrintQueue0001 {
            get {
                return ResourceManager.GetString("ImagePrintQueue0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Attributes: Point Cross To All.
        /// </summary>
        public static string ImageSlotManager0001 {
            get {
                return ResourceManager.GetString("ImageSlotManager0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Attributes: Image Visibility.
        /// </summary>
        public static string ImageSlotManager0002 {
            get {
                return ResourceManager.GetString("ImageSlotManager0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Attributes: Change Window/Level.
        /// </summary>
        public static string ImageSlotManager0003 {
            get {
                return ResourceManager.GetString("ImageSlotManager0003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images Selected.
        /// </summary>
        public static string ImagesSelected {
            get {
                return ResourceManager.GetString("ImagesSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} images not displayed because images are still streaming.
        /// </summary>
        public static string ImagesStillStreaming {
            get {
                return ResourceManager.GetString("ImagesStillStreaming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Getting plugins, please wait.
        /// </summary>
        public static string Initialize {
            get {
                return ResourceManager.GetString("Initialize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing plugins....
        /// </summary>
        public static string InitializingPlugins {
            get {
                return ResourceManager.GetString("InitializingPlugins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No information available.
        /// </summary>
        public static string Installer0001 {
            get {
                return ResourceManager.GetString("Installer0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download and install will take you to your default web browser. Perform each of the following:
        /// 
        ///1. In the web browser window that opens, you may be prompted to (a) install the ActiveX control by clicking on the &quot;Install this ActiveX Control&quot;, or (b) allow a Java Applet by clicking &quot;Run&quot;.
        ///2. Once Meltavex has fully loaded in your web browser, the web browser should automatically close and Meltavex will start.
        ///3. Shortly, a shortcut to Meltavex will appear on your desktop. After the first launch of Meltavex Viewer, you may start the application at an..
        /// </summary>
        public static string Installer0002 {
            get {
                return ResourceManager.GetString("Installer0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For @comtype disconnect from this application and use your web browser.
        /// </summary>
        public static string Installer0003 {
            get {
                return ResourceManager.GetString("Installer0003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid action argument type..
        /// </summary>
        public static string InvalidActionArgumentType {
            get {
                return ResourceManager.GetString("InvalidActionArgumentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid credential given..
        /// </summary>
        public static string InvalidCredentialType {
            get {
                return ResourceManager.GetString("InvalidCredentialType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid measurement data detected.
        /// </summary>
        public static string InvalidMeasurements {
            get {
                return ResourceManager.GetString("InvalidMeasurements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication failed. Either the username or password is not valid. For any questions regarding your username and password, please contact your site administrator..
        /// </summary>
        public static string InvalidUsernameOrPassword {
            get {
                return ResourceManager.GetString("InvalidUsernameOrPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Placement Rectangle.
        /// </summary>
        public static string LabelPreferences0001 {
            get {
                return ResourceManager.GetString("LabelPreferences0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Z Position.
        /// </summary>
        public static string LabelPreferences0002 {
            get {
                return ResourceManager.GetString("LabelPreferences0002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification.
        /// </summary>
        public static string LabelType_NOTIFICATION {
            get {
                return ResourceManager.GetString("LabelType_NOTIFICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both.
        /// </summary>
        public static string Laterality_Both {
            get {
                return ResourceManager.GetString("Laterality_Both", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string Laterality_Left {
            get {
                return ResourceManager.GetString("Laterality_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string Laterality_Right {
            get {
                return ResourceManager.GetString("Laterality_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Laterality_Unknown {
            get {
                return ResourceManager.GetString("Laterality_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unpaired.
        /// </summary>
        public static string Laterality_Unpaired {
            get {
                return ResourceManager.GetString("Laterality_Unpaired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to L.
        /// </summary>
        public static string LateralityLeft {
            get {
                return ResourceManager.GetString("LateralityLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to R.
        /// </summary>
        public static string LateralityRight {
            get {
                return ResourceManager.GetString("LateralityRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient.
        /// </summary>
        public static string Level_PATIENT {
            get {
                return ResourceManager.GetString("Level_PATIENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series.
        /// </summary>
        public static string Level_SERIES {
            get {
                return ResourceManager.GetString("Level_SERIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Study.
        /// </summary>
        public static string Level_STUDY {
            get {
                return ResourceManager.GetString("Level_STUDY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred while applying tile format.  Please try again..
        /// </summary>
        public static string LightBox_0001 {
            get {
                return ResourceManager.GetString("LightBox_0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Light Box Control Display.
        /// </summary>
        public static string LightBox_ContextDisplay {
            get {
                return ResourceManager.GetString("LightBox_ContextDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No studies to be retrieved by LimitedURL..
        /// </summary>
        public static string LimitedURLNoStudiesFound {
            get {
                return ResourceManager.GetString("LimitedURLNoStudiesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading.
        /// </summary>
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logging out.
        /// </summary>
        public static string LoggingOut {
            get {
                return ResourceManager.GetString("LoggingOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bilinear.
        /// </summary>
        public static string MagnificationTypes_Bilinear {
            get {
                return ResourceManager.GetString("MagnificationTypes_Bilinear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cubic.
        /// </summary>
        public static string MagnificationTypes_Cubic {
            get {
                return ResourceManager.GetString("MagnificationTypes_Cubic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string MagnificationTypes_Default {
            get {
                return ResourceManager.GetString("MagnificationTypes_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string MagnificationTypes_None {
            get {
                return ResourceManager.GetString("MagnificationTypes_None", resourceCulture);
            }
        }
    }
}
