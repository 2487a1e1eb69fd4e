using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCImageModuleIOD : IODLegacy
    {

        #region Constructors

        /// <summary>
        /// Initializes an empty SC Image module
        /// </summary>
        public SCImageModuleIOD()
        {
        }

        /// <summary>
        /// Initializes an SC Image module over the given element list
        /// </summary>
        public SCImageModuleIOD(ElementList el)
            : base(el)
        {
        }

        #endregion

        #region IOD Properties

        /// <summary>
        /// Optional : Date of the generation of the SC instance.
        /// </summary>
        public DateTime DateofSecondaryCapture
        {
            // Date and time are kept in separate tags and are combined by
            // DateTimeofSecondaryCapture.
            get { return GetDate(VrDictionary.Tags.DateOfSecondaryCapture); }
            set { SetDate(VrDictionary.Tags.DateOfSecondaryCapture, value); }
        }

        /// <summary>
        /// Optional : Time of the generation of the SC instance.
        /// </summary>
        public DateTime TimeofSecondaryCapture
        {
            get { return GetTime(VrDictionary.Tags.TimeOfSecondaryCapture); }
            set { SetTime(VrDictionary.Tags.TimeOfSecondaryCapture, value); }
        }

        /// <summary>
        /// Optional : Date and time of the generation of the SC instance.
        /// </summary>
        public DateTime DateTimeofSecondaryCapture
        {
            get { return GetCombinedDateTime(VrDictionary.Tags.DateOfSecondaryCapture,
                                             VrDictionary.Tags.TimeOfSecondaryCapture); }
            set {
                    // SetDate keeps only the date part and SetTime only the time of day, so one
                    // value fills both tags.
                    SetDate(VrDictionary.Tags.DateOfSecondaryCapture, value);
                    SetTime(VrDictionary.Tags.TimeOfSecondaryCapture, value);
            }
        }

        /// <summary>
        /// Optional : Nominal spacing between digitized or scanned pixels
        /// of an original scanned film hardcopy.
        /// </summary>
        public DecimalList NominalScannedPixelSpacing
        {
            get {
                // Reading adds an empty DS element when none exists, so a read changes the list.
                if(!elist.Exists(VrDictionary.Tags.NominalScannedPixelSpacing))
                    elist.Add(new Element(VrDictionary.Tags.NominalScannedPixelSpacing, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.NominalScannedPixelSpacing)); 
            }
        }

        /// <summary>
        /// Spacing of the Image in mm.
        /// Optional: Row / column Spacing
        /// </summary>
        public PixelSpacingIOD PixelSpacing
        {
            get {
                // Reading adds an empty DS element when none exists; the wrapper edits the stored
                // element.
                if (!elist.Exists(VrDictionary.Tags.PixelSpacing))
                    elist.Add(new Element(VrDictionary.Tags.PixelSpacing, VR.DS));
                return new PixelSpacingIOD(elist.Get(VrDictionary.Tags.PixelSpacing)); 
            }
        }
        
        /// <summary>
        /// Optional: Defines the calibration of the pixel data in the image.
        /// Find a list of defined terms in the standard.
        /// </summary>
        public string PixelSpacingCalibrationType
        {
            get { return GetString(VrDictionary.Tags.PixelSpacingCalibrationType); }
            set {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    // ToString on a string returns the same text, so this stores the value as
                    // given.
                    SetString(VrDictionary.Tags.PixelSpacingCalibrationType, VR.CS, 
                                                             value.ToString() );
            }
        }

        /// <summary>
        /// Optional: A free text description on how this image was calibrated.
        /// </summary>
        public string PixelSpacingCalibrationDescription
        {
            get { return GetString(VrDictionary.Tags.PixelSpacingCalibrationDescription); }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.PixelSpacingCalibrationDescription, VR.LO,
                                                                   value.ToString());
              }
        }

        #endregion
    }
}
