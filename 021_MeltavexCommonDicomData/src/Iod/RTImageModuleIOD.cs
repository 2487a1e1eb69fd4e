/*
 * Exposes the RT Image module attributes of an ElementList as typed properties over the shared
 * list held by IODLegacy. Single values go through the base helpers as ints, decimals, strings or
 * unsigned shorts, and every string setter rejects null and writes with a fixed VR. Multi-valued
 * and sequence attributes are returned as DecimalList, FloatList, PersonNameList, ImageTypeIOD or
 * sequence wrappers, each created empty in the list on first read, so reading them can add tags.
 * BitsAllocated and PixelIntensityRelationshipSign validate their input;
 * PixelIntensityRelationshipSign also manages its SS element directly instead of using a helper.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Image Module
    /// C.8.8.4.1 RT IMAGE MODULE
    /// </summary>
    public sealed class RTImageModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTImageModuleIOD default constructor
        /// </summary>
        public RTImageModuleIOD() : base() { }

        /// <summary>
        /// RTImageModuleIOD constructor
        /// </summary>
        /// <param name="el">Element list to use</param>
        public RTImageModuleIOD(ElementList el) : base(el) { }


        /// <summary>
        /// SamplesPerPixel
        /// </summary>
        public int SamplesPerPixel
        {
            // Int property backed by the unsigned-short helpers; this setter adds no check of its
            // own.
            get { return GetUShort(VrDictionary.Tags.SamplesPerPixel); }
            set { SetUShort(VrDictionary.Tags.SamplesPerPixel, value); }
        }

        /// <summary>
        /// PhotometricInterpretation
        /// </summary>
        public string PhotometricInterpretation
        {
            get { return GetString(VrDictionary.Tags.PhotometricInterpretation); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Photometric interpretation is written as CS after the null check; any code text
                // is accepted.
                SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
            }
        }

        /// <summary>
        /// BitsAllocated
        /// </summary>
        public int BitsAllocated
        {
            get { return GetUShort(VrDictionary.Tags.BitsAllocated); }
            set
            {
                // Only 8, 16 or 32 pass; any other value, such as 12 or 0, throws
                // ArgumentException before the list changes.
                switch (value)
                {
                    case 8:
                    case 16:
                    case 32:
                        // The value is stored first, and UpdatePixelDataVr is then called, only on
                        // this accepted path.
                        SetUShort(VrDictionary.Tags.BitsAllocated, value);
                        UpdatePixelDataVr();
                        break;
                    default:
                        throw new ArgumentException(" Invalid argument");
                }
            }
        }

        /// <summary>
        /// BitsStored
        /// </summary>
        public int BitsStored
        {
            // No cross-check against BitsAllocated; keeping BitsStored at or below BitsAllocated
            // (16 allocated, 12 stored) is left to callers.
            get { return GetUShort(VrDictionary.Tags.BitsStored); }
            set { SetUShort(VrDictionary.Tags.BitsStored, value); }
        }

        /// <summary>
        /// HighBit
        /// </summary>
        public int HighBit
        {
            // HighBit is not derived from BitsStored; it must be set separately, for example 11
            // for 12 stored bits.
            get { return GetUShort(VrDictionary.Tags.HighBit); }
            set { SetUShort(VrDictionary.Tags.HighBit, value); }
        }

        /// <summary>
        /// PixelRepresentation
        /// </summary>
        public int PixelRepresentation
        {
            // Stored as an unsigned short; this setter does not restrict the value.
            get { return GetUShort(VrDictionary.Tags.PixelRepresentation); }
            set { SetUShort(VrDictionary.Tags.PixelRepresentation, value); }
        }

        /// <summary>
        /// PixelIntensityRelationship
        /// </summary>
        public string PixelIntensityRelationship
        {
            get { return GetString(VrDictionary.Tags.PixelIntensityRelationship); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Pixel intensity relationship is a CS code; only null is refused.
                SetString(VrDictionary.Tags.PixelIntensityRelationship, VR.CS, value);
            }
        }

        /// <summary>
        /// PixelIntensityRelationshipSign
        /// </summary>
        public int PixelIntensityRelationshipSign
        {
            get { 
                // The first stored value is returned only when the tag exists and holds at least
                // one value; in every other case the getter falls through to 0.
                if (elist.Exists(VrDictionary.Tags.PixelIntensityRelationshipSign))
                {
                    Element el = elist.Get(VrDictionary.Tags.PixelIntensityRelationshipSign);
                    // The VM check stops GetValue(0) from being called on an element that is
                    // present but holds no values.
                    if (el.VM > 0)
                        return (short)(el.GetValue(0));
                }

                // The setter never accepts 0, so a result of 0 means the tag is missing or empty
                // rather than a stored sign.
                return 0;
            }
            set 
            {
                // Only +1 or -1 are allowed; 0 or 2, for example, throw ArgumentException and
                // nothing is written.
                if (value != 1 && value != -1)
                    throw new ArgumentException(" Invalid argument");


                // Narrowed to short for the signed-short (SS) element; the getter casts the first
                // value back to short, so both sides use the same stored type.
                short shValue = (short)value;

                // Three cases: tag missing, so a new SS element is created holding the value; tag
                // present but empty, so the value is appended; tag present with values, so only
                // index 0 is overwritten and any later values stay.
                if (!elist.Exists(VrDictionary.Tags.PixelIntensityRelationshipSign))
                    this.elist.Add(new Element(VrDictionary.Tags.PixelIntensityRelationshipSign, VR.SS, shValue));
                else
                {
                    Element el = elist.Get(VrDictionary.Tags.PixelIntensityRelationshipSign);
                    // With VM 0 there is no index 0 to overwrite, so the value is added instead of
                    // set.
                    if (el.VM == 0)
                        el.Add(shValue );
                    else
                        el.SetValue(0, shValue);
                }
                
            }
        }

        /// <summary>
        /// RTImageLabel
        /// </summary>
        public string RTImageLabel
        {
            get { return GetString(VrDictionary.Tags.RTImageLabel); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The label is written as SH; empty text is accepted, only null is refused.
                SetString(VrDictionary.Tags.RTImageLabel, VR.SH, value);
            }
        }

        /// <summary>
        /// RTImageName
        /// </summary>
        public string RTImageName
        {
            get { return GetString(VrDictionary.Tags.RTImageName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The name is written as LO after the null check.
                SetString(VrDictionary.Tags.RTImageName, VR.LO, value);
            }
        }

        /// <summary>
        /// RTImageDescription
        /// </summary>
        public string RTImageDescription
        {
            get { return GetString(VrDictionary.Tags.RTImageDescription); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The description is written as ST text after the null check.
                SetString(VrDictionary.Tags.RTImageDescription, VR.ST, value);
            }
        }

        /// <summary>
        /// OperatorsName
        /// </summary>
        public PersonNameList OperatorsName
        {
            get
            {
                // Unlike the string properties, operator names are created on read: an empty PN
                // element is added if missing and then wrapped in a PersonNameList, so there is no
                // setter and names are edited through the list.
                if (!elist.Exists(VrDictionary.Tags.OperatorsName))
                    elist.Add(new Element(VrDictionary.Tags.OperatorsName, VR.PN));

                return new PersonNameList(elist.Get(VrDictionary.Tags.OperatorsName));
            }
        }

        /// <summary>
        /// ImageType
        /// </summary>
        public ImageTypeIOD ImageType
        {
            get
            {
                // Image type values are CS; the element is created empty when absent so that
                // ImageTypeIOD has an element to wrap.
                if (!elist.Exists(VrDictionary.Tags.ImageType))
                    elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));

                return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
            }
        }

        /// <summary>
        /// ConversionType
        /// </summary>
        public string ConversionType
        {
            get { return GetString(VrDictionary.Tags.ConversionType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Conversion type is a CS code stored after the null check.
                SetString(VrDictionary.Tags.ConversionType, VR.CS, value);
            }
        }

        /// <summary>
        /// ReportedValuesOrigin
        /// </summary>
        public string ReportedValuesOrigin
        {
            get { return GetString(VrDictionary.Tags.ReportedValuesOrigin); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Reported values origin is a CS code; any non-null text is stored.
                SetString(VrDictionary.Tags.ReportedValuesOrigin, VR.CS, value);
            }
        }

        /// <summary>
        /// RTImagePlane
        /// </summary>
        public string RTImagePlane
        {
            get { return GetString(VrDictionary.Tags.RTImagePlane ); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Image plane is a CS code written after the null check.
                SetString(VrDictionary.Tags.RTImagePlane, VR.CS, value);
            }
        }

        /// <summary>
        /// XRayImageReceptorTranslation
        /// </summary>
        public DecimalList XRayImageReceptorTranslation
        {
            get
            {
                // Multi-valued DS attribute: created empty on first read, then exposed as a
                // DecimalList.
                if (!elist.Exists(VrDictionary.Tags.XRayImageReceptorTranslation))
                    elist.Add(new Element(VrDictionary.Tags.XRayImageReceptorTranslation, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.XRayImageReceptorTranslation));
            }
        }

        /// <summary>
        /// XRayImageReceptorAngle
        /// </summary>
        public decimal XRayImageReceptorAngle
        {
            // Single decimal through GetDecimal and SetDecimal; the value returned for a missing
            // tag is decided by the base helper.
            get { return GetDecimal(VrDictionary.Tags.XRayImageReceptorAngle); }
            set { SetDecimal(VrDictionary.Tags.XRayImageReceptorAngle, value); }
        }

        /// <summary>
        /// RTImageOrientation
        /// </summary>
        public DecimalList RTImageOrientation
        {
            get
            {
                // Orientation uses the same create-on-read DS list as the receptor translation.
                if (!elist.Exists(VrDictionary.Tags.RTImageOrientation ))
                    elist.Add(new Element(VrDictionary.Tags.RTImageOrientation , VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.RTImageOrientation  ));
            }
        }

        /// <summary>
        /// ImagePlanePixelSpacing
        /// </summary>
        public DecimalList ImagePlanePixelSpacing
        {
            get
            {
                // Pixel spacing is a DS list, added empty when absent before it is wrapped.
                if (!elist.Exists(VrDictionary.Tags.ImagePlanePixelSpacing))
                    elist.Add(new Element(VrDictionary.Tags.ImagePlanePixelSpacing, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.ImagePlanePixelSpacing));
            }
        }

        /// <summary>
        /// RTImagePosition
        /// </summary>
        public DecimalList RTImagePosition
        {
            get
            {
                // Image position is a DS list, added empty when absent before it is wrapped.
                if (!elist.Exists(VrDictionary.Tags.RTImagePosition ))
                    elist.Add(new Element(VrDictionary.Tags.RTImagePosition , VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.RTImagePosition  ));
            }
        }

        /// <summary>
        /// RadiationMachineName
        /// </summary>
        public string RadiationMachineName
        {
            get { return GetString(VrDictionary.Tags.RadiationMachineName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Machine name is stored as SH; only null is refused.
                SetString(VrDictionary.Tags.RadiationMachineName, VR.SH, value);
            }
        }

        /// <summary>
        /// PrimaryDosimeterUnit
        /// </summary>
        public string PrimaryDosimeterUnit
        {
            get { return GetString(VrDictionary.Tags.PrimaryDosimeterUnit); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Dosimeter unit is a CS code written after the null check.
                SetString(VrDictionary.Tags.PrimaryDosimeterUnit, VR.CS, value);
            }
        }

        /// <summary>
        /// RadiationMachineSAD
        /// </summary>
        public decimal RadiationMachineSAD
        {
            // SAD and SSD are single decimals on their own tags, read and written through the
            // decimal helpers.
            get { return GetDecimal(VrDictionary.Tags.RadiationMachineSad); }
            set { SetDecimal(VrDictionary.Tags.RadiationMachineSad, value); }
        }

        /// <summary>
        /// RadiationMachineSSD
        /// </summary>
        public decimal RadiationMachineSSD
        {
            get { return GetDecimal(VrDictionary.Tags.RadiationMachineSsd); }
            set { SetDecimal(VrDictionary.Tags.RadiationMachineSsd, value); }
        }

        /// <summary>
        /// RTImageSID
        /// </summary>
        public decimal RTImageSID
        {
            get { return GetDecimal(VrDictionary.Tags.RadiationMachineSsd); }
            set { SetDecimal(VrDictionary.Tags.RadiationMachineSsd, value); }
        }

        /// <summary>
        /// SourceToReferenceObjectDistance
        /// </summary>
        public decimal SourceToReferenceObjectDistance
        {
            // Single decimal; no relation to the other distances is checked here.
            get { return GetDecimal(VrDictionary.Tags.SourceToReferenceObjectDistance); }
            set { SetDecimal(VrDictionary.Tags.SourceToReferenceObjectDistance, value); }
        }

        /// <summary>
        /// ReferencedRTPlanSequence
        /// </summary>
        public ReferencedInstanceIOD ReferencedRTPlanSequence
        {
            get
            {
                // The referenced plan sequence is created empty on read and wrapped as a
                // ReferencedInstanceIOD, unlike the RT Dose module, which wraps the same tag in
                // ReferencedRTPlanSequenceIOD.
                if (!elist.Exists(VrDictionary.Tags.ReferencedRTPlanSequence ))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedRTPlanSequence  , VR.SQ));

                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedRTPlanSequence   ));
            }
        }

        /// <summary>
        /// ReferencedBeamNumber
        /// </summary>
        public int ReferencedBeamNumber
        {
            // Beam number goes through the integer helpers, so callers deal with an int and not
            // with the stored text.
            get { return GetInteger(VrDictionary.Tags.ReferencedBeamNumber); }
            set { SetInteger(VrDictionary.Tags.ReferencedBeamNumber, value); }
        }

        /// <summary>
        /// ReferencedFractionGroupNumber
        /// </summary>
        public int ReferencedFractionGroupNumber
        {
            // Here the fraction group number is an int, while both session record modules expose
            // the same tag as a string.
            get { return GetInteger(VrDictionary.Tags.ReferencedFractionGroupNumber); }
            set { SetInteger(VrDictionary.Tags.ReferencedFractionGroupNumber, value); }
        }

        /// <summary>
        /// FractionNumber
        /// </summary>
        public int FractionNumber
        {
            // Fraction number is also an int through the integer helpers.
            get { return GetInteger(VrDictionary.Tags.FractionNumber); }
            set { SetInteger(VrDictionary.Tags.FractionNumber, value); }
        }

        /// <summary>
        /// StartCumulativeMetersetWeight
        /// </summary>
        public decimal StartCumulativeMetersetWeight
        {
            // Start and end meterset weights are independent decimals; nothing here checks that
            // the start is not greater than the end.
            get { return GetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight); }
            set { SetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight, value); }
        }

        /// <summary>
        /// EndCumulativeMetersetWeight
        /// </summary>
        public decimal EndCumulativeMetersetWeight
        {
            get { return GetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight); }
            set { SetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight, value); }
        }

        /// <summary>
        /// ExposureSequence
        /// </summary>
        public ExposureSequenceIOD ExposureSequence
        {
            get
            {
                // Exposure sequence: an empty SQ element is added when absent, then wrapped.
                if (!elist.Exists(VrDictionary.Tags.ExposureSequence))
                    elist.Add(new Element(VrDictionary.Tags.ExposureSequence, VR.SQ));

                return new ExposureSequenceIOD(elist.Get(VrDictionary.Tags.ExposureSequence));
            }
        }

        /// <summary>
        /// FluenceMapSequence
        /// </summary>
        public FluenceMapSequenceIOD FluenceMapSequence
        {
            get
            {
                // Fluence map sequence follows the same create-on-read rule.
                if (!elist.Exists(VrDictionary.Tags.FluenceMapSequence))
                    elist.Add(new Element(VrDictionary.Tags.FluenceMapSequence, VR.SQ));

                return new FluenceMapSequenceIOD(elist.Get(VrDictionary.Tags.FluenceMapSequence));
            }
        }

        /// <summary>
        /// GantryAngle
        /// </summary>
        public string GantryAngle
        {
            // Although written with VR DS, the gantry angle is exposed as a string, so callers
            // format the number themselves (for example "90"); the collimator and couch angles
            // below use the decimal helpers instead.
            get { return GetString(VrDictionary.Tags.GantryAngle ); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.GantryAngle, VR.DS, value);
            }
        }

        /// <summary>
        /// GantryPitchAngle
        /// </summary>
        public FloatList GantryPitchAngle
        {
            get
            {
                // Pitch angle has VR FL, so it is wrapped in a FloatList rather than a
                // DecimalList; it is created empty when absent.
                if (!elist.Exists(VrDictionary.Tags.GantryPitchAngle  ))
                    elist.Add(new Element(VrDictionary.Tags.GantryPitchAngle, VR.FL));

                return new FloatList(elist.Get(VrDictionary.Tags.GantryPitchAngle  ));
            }
        }

        /// <summary>
        /// BeamLimitingDeviceAngle
        /// </summary>
        public decimal BeamLimitingDeviceAngle
        {
            get { return GetDecimal(VrDictionary.Tags.BeamLimitingDeviceAngle); }
            set { SetDecimal(VrDictionary.Tags.BeamLimitingDeviceAngle, value); }
        }

        /// <summary>
        /// PatientSupportAngle
        /// </summary>
        public decimal PatientSupportAngle
        {
            // Patient support angle and the table-top values below are single decimals with no
            // range checks in these setters.
            get { return GetDecimal(VrDictionary.Tags.PatientSupportAngle); }
            set { SetDecimal(VrDictionary.Tags.PatientSupportAngle, value); }
        }

        /// <summary>
        /// TableTopEccentricAxisDistance
        /// </summary>
        public decimal TableTopEccentricAxisDistance
        {
            get { return GetDecimal(VrDictionary.Tags.TableTopEccentricAxisDistance); }
            set { SetDecimal(VrDictionary.Tags.TableTopEccentricAxisDistance, value); }
        }

        /// <summary>
        /// TableTopEccentricAngle
        /// </summary>
        public decimal TableTopEccentricAngle
        {
            get { return GetDecimal(VrDictionary.Tags.TableTopEccentricAngle); }
            set { SetDecimal(VrDictionary.Tags.TableTopEccentricAngle, value); }
        }

        /// <summary>
        /// TableTopVerticalPosition
        /// </summary>
        public decimal TableTopVerticalPosition
        {
            get { return GetDecimal(VrDictionary.Tags.TableTopVerticalPosition); }
            set { SetDecimal(VrDictionary.Tags.TableTopVerticalPosition, value); }
        }

        /// <summary>
        /// TableTopLongitudinalPosition
        /// </summary>
        public decimal TableTopLongitudinalPosition
        {
            get { return GetDecimal(VrDictionary.Tags.TableTopLongitudinalPosition); }
            set { SetDecimal(VrDictionary.Tags.TableTopLongitudinalPosition, value); }
        }

        /// <summary>
        /// TableTopLateralPosition
        /// </summary>
        public decimal TableTopLateralPosition
        {
            get { return GetDecimal(VrDictionary.Tags.TableTopLateralPosition); }
            set { SetDecimal(VrDictionary.Tags.TableTopLateralPosition, value); }
        }

        /// <summary>
        /// IsocenterPosition 
        /// </summary>
        public string IsocenterPosition 
        {
            // Isocenter position is a multi-valued DS attribute but is exposed here as one string,
            // so all coordinates are set together in DICOM's backslash-separated form, such as
            // three numbers joined by backslashes.
            get { return GetString(VrDictionary.Tags.IsocenterPosition); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.IsocenterPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// PatientPosition
        /// </summary>
        public string PatientPosition
        {
            get { return GetString(VrDictionary.Tags.PatientPosition); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Patient position is a CS code stored after the null check.
                SetString(VrDictionary.Tags.PatientPosition, VR.CS, value);
            }
        }
    } // end class RTImageModuleIOD
}
