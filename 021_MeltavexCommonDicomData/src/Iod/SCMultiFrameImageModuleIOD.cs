using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCMultiFrameImageModuleIOD : IODLegacy
    {
        #region Constructors

        /// <summary>
        /// Initializes an empty SC Multi-Frame Image module
        /// </summary>
        public SCMultiFrameImageModuleIOD()
        {
        }

        /// <summary>
        /// Initializes an SC Multi-Frame Image module over the given element list
        /// </summary>
        public SCMultiFrameImageModuleIOD(ElementList el)
            : base(el)
        {
        }

        #endregion

        #region IOD Properties
        /// <summary>
        /// Indicates if burned in annotations exist in image.
        /// </summary>
        public bool BurnedInAnnotation
        {
            get {
                    // Any stored text other than YES, ignoring spaces and case, reads as false.
                    if (GetString(VrDictionary.Tags.BurnedInAnnotation).Trim().ToUpper().Equals("YES"))
                        return true;

                    return false;
                }
            set {
                    String val = value? "YES" : "NO";
                    // This uses Add instead of SetString, with "YES" or "NO" written as CS.
                    elist.Add(new Element(VrDictionary.Tags.BurnedInAnnotation, VR.CS, val));
                }
        }

        /// <summary>
        /// IOD Tag 2050,0020 Cond: If (2050,0010) Presentation LUT Sequence is present then (2050, 0020)
        /// Presentation LUT Shape Must not be present.  Otherwise it may be present with a value of:
        /// IDENTITY or INVERSE - DEFAULT IDENTITY.
        /// </summary>
        public string PresentationLUTShape
        {
            get { return GetString(VrDictionary.Tags.PresentationLutShape); }
            set 
            {
                    if (value == null)
                        throw new ArgumentNullException("value");
 
                    SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value);
            }
        }

        /// <summary>
        /// Optional, Illumination used in the original scanning of the film.
        /// </summary>
        public int Illumination
        {
            // Stored as an unsigned short, so only values from 0 to 65535 fit even though the
            // property type is int.
            get { return GetUShort(VrDictionary.Tags.Illumination); }
            set { SetUShort(VrDictionary.Tags.Illumination, value); }
        }

        /// <summary>
        /// Optional, Ambient light reflected when examining the viewed results.
        /// </summary>
        public int ReflectedAmbientLight
        {
            get { return GetUShort(VrDictionary.Tags.ReflectedAmbientLight); }
            set { SetUShort(VrDictionary.Tags.ReflectedAmbientLight, value); }
        }

        /// <summary>
        /// IOD Tag 0028,1052, Cond: It is a Type 1 Value if Modality LUT Sequence 0028,3000
        /// is absent. Must be absent if Modality LUT Sequence is present.
        /// Must be present otherwise and be type 1.  Used when Pixels are manipulated to 
        /// get to the actual meaningfull values and is solely dependant on the Modality LUT
        /// fragment. Not used to detect physical presence.
        /// </summary>
        public decimal RescaleIntercept
        {
            get { return GetDecimal(VrDictionary.Tags.RescaleIntercept); }
            set { SetDecimal(VrDictionary.Tags.RescaleIntercept, value); }
        }

        /// <summary>
        /// IOD Tag 0028,1053, Cond: It is a Type 1 Value if Modality LUT Sequence 0028,3000
        /// is absent. Must be absent if Modality LUT Sequence is present.
        /// Must be present otherwise and be type 1.  Used when Pixels are manipulated to 
        /// get to the actual meaningfull values and is solely dependant on the Modality LUT
        /// fragment. Not used to detect physical presence.
        /// </summary>
        public decimal RescaleSlope
        {
            get { return GetDecimal(VrDictionary.Tags.RescaleSlope); }
            set { SetDecimal(VrDictionary.Tags.RescaleSlope, value); }
        }

        /// <summary>
        /// Specifies the output units of the Rescale Slope and Rescale Intercept.
        /// </summary>
        public string RescaleType
        {
            get { return GetString(VrDictionary.Tags.RescaleType); }
            set {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    SetString(VrDictionary.Tags.RescaleType, VR.LO, value);
                }
        }

        /// <summary>
        /// IOD Tag 0028,0009, one to many tags encoded as a attribute tag (vr=AT) 
        /// Frame Increment Pointer: Pointers to Attributes that provide the interpretation
        /// of the values, higher order dimensions and increments of those dimensions
        /// within a multi-frame image.
        /// Always implies mutlidimensional coordinates for the frame numbers.
        /// Encode and interpret from top of list to bottom.  Outermost component to innermost.
        /// </summary>
        public TagList FrameIncrementPointer
        {
            get {
                    // Reading adds an empty AT element when none exists, so a read changes the
                    // list.
                    if (!elist.Exists(VrDictionary.Tags.FrameIncrementPointer))
                        elist.Add(new Element(VrDictionary.Tags.FrameIncrementPointer, VR.AT));

                    // Order matters: the first tag is the outermost dimension, for example a time
                    // tag then a slice tag means time changes slowest.
                    return new TagList(elist.Get(VrDictionary.Tags.FrameIncrementPointer)); 
                }
        }

        /// <summary>
        /// Optional : Nominal spacing between digitized or scanned pixels
        /// of an original scanned film hardcopy.
        /// </summary>
        public DecimalList NominalScannedPixelSpacing
        {
            get {
                    // Same tag and behaviour as NominalScannedPixelSpacing in the SC image module;
                    // both wrappers edit the same element.
                    if(!elist.Exists(VrDictionary.Tags.NominalScannedPixelSpacing))
                        elist.Add(new Element(VrDictionary.Tags.NominalScannedPixelSpacing, VR.DS));

                    return new DecimalList(elist.Get(VrDictionary.Tags.NominalScannedPixelSpacing)); 
                }
        }

        /// <summary>
        /// Optional:  Direction in which the film is
        /// moved through the digitizer.
        /// </summary>
        public string DigitizingDeviceTransportDirection
        { 
            get { return GetString(VrDictionary.Tags.DigitizingDeviceTransportDirection); }
            set {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    SetString(VrDictionary.Tags.DigitizingDeviceTransportDirection, VR.CS, value);
                }
        }

        /// <summary>
        /// Optional: The rotation of the scanned film.  Measured in degrees.
        /// </summary>
        public decimal RotationOfScannedFilm
        {
            get { return GetDecimal(VrDictionary.Tags.RotationOfScannedFilm); }
            set { SetDecimal(VrDictionary.Tags.RotationOfScannedFilm, value); }
        }

        #endregion
    }
}
