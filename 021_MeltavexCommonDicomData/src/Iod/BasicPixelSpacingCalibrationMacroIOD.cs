namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// PS3.3 2007 - Section C.7.6.5
    /// Basic Pixel Spacing Calibration Macro - Defines the pixel spacing of the image as acquired as well as given values that were used in calibrating the data
    /// </summary>
    public class BasicPixelSpacingCalibrationMacroIOD
        : IODLegacy {

        //PS3.3 2007 - Table C.7-11a - Basic Pixel Spacing Calibration Macro Attributes

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BasicPixelSpacingCalibrationMacroIOD() {
            // no-op
        }

        /// <summary>
        /// Constructor that wraps an element list
        /// </summary>
        /// <param name="elist">List of elements to wrap.</param>
        public BasicPixelSpacingCalibrationMacroIOD(ElementList elist)
            : base(elist) {
            // no-op
        }

        /// <summary>
        /// Type 1
        /// </summary>
        public bool HasPixelSpacing {
            get {
                // Tells whether Pixel Spacing is present without creating it; use this first,
                // because reading PixelSpacing adds an empty element when absent.
                return BaseElementList.Exists(VrDictionary.Tags.PixelSpacing);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.7.6.16.2.1
        /// (0028,0030) Physical distance in the patient between the center of each pixel; specified by a numeric pair - adjacent row spacing (delimiter) adjacent column spacing in mm.
        /// </summary>
        public PixelSpacingIOD PixelSpacing {
            get {
                // On first read an empty DS element is added to the wrapped list, so a check
                // through HasPixelSpacing would then return true.
                if (!BaseElementList.Exists(VrDictionary.Tags.PixelSpacing)) {
                    BaseElementList.Add(new Element(VrDictionary.Tags.PixelSpacing, VR.DS));
                }
                return new PixelSpacingIOD(BaseElementList.Get(VrDictionary.Tags.PixelSpacing));
            }
        }

        /// <summary>
        /// Type 1C
        /// (0028,0A02) Indicates the type of method that was used to determine the pixel spacing.
        /// </summary>
        public bool HasPixelSpacingCalibrationType {
            get {
                // Checks presence without adding the element; the getter below returns whatever
                // GetString gives for an absent tag.
                return BaseElementList.Exists(VrDictionary.Tags.PixelSpacingCalibrationType);
            }
        }
        /// <summary>
        /// PS3.3 2007 - Section C.7.6.5.1.13
        /// Required if Pixel Spacing Calibration Type has a value other than UNKNOWN. Required if a Fiducial Sequence is included in this Icon Image. Enumerated Values:
        /// "GEOMETRY" - Pixel Spacing is based upon geometrical information about the acquisition and has a traceable accuracy as defined by the manufacturer
        /// "FOV" - Pixel Spacing is based upon knowledge of the field of view of the imaging equipment
        /// "FIDUCIAL" - Pixel Spacing is based upon the use of fiducials to which Pixel Spacing is correlated
        /// "UNKNOWN" - Pixel Spacing is unknown
        /// "OFF_FILM_SMALL_FIELD" - Pixel spacing is based on knowledge of the field of view of the imaging equipment that was used to produce an analog image on a film/screen system in an alternative configuration. In this example a large field of view is used to create the image on the film, by taking a picture of part of an original film using the large field of view. The field of the view for the alternative configuration is required, and is recorded in pixel spacing calibration description.
        /// "RECALCULATED" - Pixel Spacing is based upon knowledge of the field of view and calculated distance of the image, and refined fudge factor due to perceived calibration errors of the imaging equipment
        /// </summary>
        public string PixelSpacingCalibrationType {
            get {
                return GetString(VrDictionary.Tags.PixelSpacingCalibrationType);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // The value is already a string, so ToString returns it unchanged; it is stored as
                // CS.
                SetString(VrDictionary.Tags.PixelSpacingCalibrationType, VR.CS, value.ToString());
            }
        }

        /// <summary>
        /// Type 1C
        /// (0028,0A04) Description of method that was used to determine the pixel spacing.
        /// </summary>
        public bool HasPixelSpacingCalibrationDescription {
            get {
                // Presence is checked without creating the description element.
                return BaseElementList.Exists(VrDictionary.Tags.PixelSpacingCalibrationDescription);
            }
        }
        /// <summary>
        /// PS3.3 2007 - Section C.7.6.5.1.14
        /// Required if the value of Pixel Spacing Calibration Type is "GEOMETRY" or "FIDUCIAL". May be present otherwise.
        /// </summary>
        public string PixelSpacingCalibrationDescription {
            get {
                return GetString(VrDictionary.Tags.PixelSpacingCalibrationDescription);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // The description is stored as LO; ToString on the string leaves it unchanged.
                SetString(VrDictionary.Tags.PixelSpacingCalibrationDescription, VR.LO, value.ToString());
            }
        }
    }
}
