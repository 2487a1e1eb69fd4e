using System;

namespace Meltavex.Common.DicomData.Iod
{

    /// <summary>
    /// This class aids in accessing and manipulating elements within a CR Image IOD.
    /// </summary>
    public sealed class CRImageIOD : ImageIOD
    {
        #region constructors
        /// <summary>
        /// CRImage Constructor
        /// </summary>
        public CRImageIOD()
        {
            // Only this parameterless constructor sets MONOCHROME2. The rows/cols constructor
            // leaves PhotometricInterpretation unset.
            CRImageModule.PhotometricInterpretation = "MONOCHROME2";
            // The SOP class marks the object as a Computed Radiography image. It is set in both
            // building constructors but not in the ElementList one.
            SOPCommonModule.SOPClassUID = WellKnownASNs.ComputedRadiographyImageStorage;
            // The instance UID comes from Uid.Generate when the object is built, not from a fixed
            // value.
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368ul);
            // The character set is added to a list. A dataset that already holds entries would
            // gain one more.
            SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
        }

        /// <summary>
        /// CRImageIOD Constructor
        /// </summary>
        /// <param name="rows">Rows.</param>
        /// <param name="cols">Columns.</param>
        public CRImageIOD(int rows, int cols)
        {
            // Rows and columns are set from the arguments as given, with no check for zero or
            // negative values.
            ImagePixelModule.Rows = rows;
            ImagePixelModule.Columns = cols;
            // This constructor also sets the SOP class and instance UID, but not the photometric
            // interpretation.
            SOPCommonModule.SOPClassUID = WellKnownASNs.ComputedRadiographyImageStorage;
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368ul);
            SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
        }

        /// <summary>
        /// Constructor for CR Image IOD
        /// </summary>
        /// <param name="el">Element list for CR Image IOD.</param>
        public CRImageIOD(ElementList el)
            : base(el)
        {
        }
        #endregion // constructors

        #region Properties

        /// <summary>
        /// Get the CR Series Module.
        /// </summary>
        public CRSeriesModuleIOD CRSeriesModule
        {
            get
            {
                // Each read builds a new module wrapper over the shared element list. Values set
                // through one wrapper are seen through any other.
                return new CRSeriesModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Contrast/Bolus Module.
        /// </summary>
        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get
            {
                // Returns a new wrapper on each call. All wrappers work on the same elist.
                return new ContrastBolusModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the CR Image Module.
        /// </summary>
        public CRImageModuleIOD CRImageModule
        {
            get
            {
                // The CR Image Module is built over the same list, which lets the constructor
                // above set PhotometricInterpretation through it.
                return new CRImageModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Overlay Plane Module.
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get
            {
                return new OverlayPlaneModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Curve Module.
        /// </summary>
        public CurvemoduleIOD Curvemodule
        {
            get
            {
                return new CurvemoduleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Modality LUT Module.
        /// </summary>
        public ModalityLUTModuleIOD ModalityLUTModule
        {
            get
            {
                return new ModalityLUTModuleIOD(elist);
            }
        }


        /// <summary>
        /// Get the VOILUT Module.
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get
            {
                // A fresh wrapper over the shared element list is returned each time.
                return new VOILUTModuleIOD(elist);
            }
        }
        #endregion
    }

    /// <summary>
    /// This class aids in accessing and manipulating elements within a CR Image Module.
    /// </summary>
    public sealed class CRImageModuleIOD : IODLegacy
    {
        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public CRImageModuleIOD()
        {
        }

        /// <summary>
        /// Constructor for CR Image Module.
        /// </summary>
        /// <param name="el">Element list for CR Image Module.</param>
        public CRImageModuleIOD(ElementList el)
            : base(el)
        {
        }

        #endregion // constructors

        #region Properties
        /// <summary>
        /// PhotometricInterpretation: Specifies the intended interpretation of the pixel data–MONOCHROME2 expected.
        /// </summary>
        public string PhotometricInterpretation
        {
            get
            {
                // The interpretation is returned as stored CS text.
                return GetString(VrDictionary.Tags.PhotometricInterpretation);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as CS. MONOCHROME2 is expected but not enforced.
                SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
            }
        }

        /// <summary>
        /// KVP: The NOMINAL Potential Difference in Kilo Volts (kV) across the X-Ray tube.
        /// </summary>
        public decimal KVP
        {
            get
            {
                // The tag constant here is Kvp, while the property is KVP.
                return GetDecimal(VrDictionary.Tags.Kvp);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.Kvp, value);
            }
        }
        
        /// <summary>
        /// PlateID: User or machine generated Identification of the Plate (e.g. Cassette – IP).
        /// </summary>
        public string PlateID
        {
            get
            {
                // The tag constant here is PlateId, while the property is PlateID.
                return GetString(VrDictionary.Tags.PlateId);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as LO text exactly as given.
                SetString(VrDictionary.Tags.PlateId, VR.LO, value);
            }
        }

        /// <summary>
        /// DistanceSourceToDetector: The measured distance from the source to the center of the entrance surface area of the Image Receptor in mm.
        /// </summary>
        public decimal DistanceSourceToDetector
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToDetector);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }
        }

        /// <summary>
        /// DistanceSourceToPatient: The measured distance from the source to a specified point on the patient in mm.
        /// </summary>
        public decimal DistanceSourceToPatient
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToPatient);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToPatient, value);
            }
        }

        /// <summary>
        /// ExposureTime: Time of X-ray exposure in msec.
        /// </summary>
        public int ExposureTime
        {
            get
            {
                // Exposure time is handled as an int in msec. Fractions cannot be represented.
                return GetInteger(VrDictionary.Tags.ExposureTime);
            }

            set
            {
                SetInteger(VrDictionary.Tags.ExposureTime, value);
            }
        }

        /// <summary>
        /// XrayTubeCurrent: The X-ray tube current in milliAmperes (mA).
        /// </summary>
        public int XrayTubeCurrent
        {
            get
            {
                return GetInteger(VrDictionary.Tags.XrayTubeCurrent);
            }

            set
            {
                SetInteger(VrDictionary.Tags.XrayTubeCurrent, value);
            }
        }

        /// <summary>
        /// Exposure: Product of current and time of exposure in mAs.
        /// </summary>
        public int Exposure
        {
            get
            {
                // Exposure is handled as an int in mAs, so a value such as 2.5 mAs cannot be held.
                return GetInteger(VrDictionary.Tags.Exposure);
            }

            set
            {
                SetInteger(VrDictionary.Tags.Exposure, value);
            }
        }

        /// <summary>
        /// ExposureInuAs: The product of Current and Exposure Time in Units of 0.1 µA-s.
        /// </summary>
        public int ExposureInUAs
        {
            get
            {
                // Units are 0.1 µA-s. For example, 25 mAs is stored as 250000.
                return GetInteger(VrDictionary.Tags.ExposureInUas);
            }

            set
            {
                SetInteger(VrDictionary.Tags.ExposureInUas, value);
            }
        }

        /// <summary>
        /// ImagerPixelSpacing:  Physical distance in the imaging plane measured at the Plane of Interest, 
        /// between the centers of each pixel, specified by a numeric pair : adjacent row spacing (delimiter) adjacent column spacing in mm.
        /// Key Attribute Conditional
        /// </summary>
        public PixelSpacingIOD ImagerPixelSpacing
        {
            get
            {
                // The DS element is added on first read, so the spacing wrapper always has an
                // element behind it.
                if (!elist.Exists(VrDictionary.Tags.ImagerPixelSpacing))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImagerPixelSpacing, VR.DS));
                }
                // The returned wrapper edits the stored element directly.
                return new PixelSpacingIOD(elist.Get(VrDictionary.Tags.ImagerPixelSpacing));
            }
        }

        /// <summary>
        /// BasicPixelSpacingCalibrationMacroIOD: 
        /// Attributes of the image pixel spacing calibration. Include if Pixel Spacing Calibration Type (0028,0A02) is PHYSICAL or GEOMETRY; otherwise do not include.
        /// </summary>
        public BasicPixelSpacingCalibrationMacroIOD BasicPixelSpacingCalibrationMacro
        {
            get
            {
                return new BasicPixelSpacingCalibrationMacroIOD();
            }
        }

        /// <summary>
        /// GeneratorPower: Power of the X-ray generator in kW.
        /// </summary>
        public int GeneratorPower
        {
            get
            {
                return GetInteger(VrDictionary.Tags.GeneratorPower);
            }

            set
            {
                // Stored through SetInteger. The kW unit is not checked.
                SetInteger(VrDictionary.Tags.GeneratorPower, value);
            }
        }

        /// <summary>
        /// AcquisitionDeviceProcessingDescription: Phrase describing the Processing that has occurred on the Image in the Acquisition Device.
        /// </summary>
        public string AcquisitionDeviceProcessingDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.AcquisitionDeviceProcessingDescription);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as LO text as given.
                SetString(VrDictionary.Tags.AcquisitionDeviceProcessingDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// AcquisitionDeviceProcessingCode: Code defined outside the standard that describes the  Processing that has occurred on the Image in the Acquisition Device.
        /// </summary>
        public string AcquisitionDeviceProcessingCode
        {
            get
            {
                return GetString(VrDictionary.Tags.AcquisitionDeviceProcessingCode);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as LO text as given.
                SetString(VrDictionary.Tags.AcquisitionDeviceProcessingCode, VR.LO, value);
            }
        }

        /// <summary>
        /// CassetteOrientation: Orientation of the cassette with respect to the detector coordinate system: HORIZONTAL or VERTICAL.
        /// </summary>
        public string CassetteOrientation
        {
            get
            {
                return GetString(VrDictionary.Tags.CassetteOrientation);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // HORIZONTAL and VERTICAL are not enforced by this setter.
                SetString(VrDictionary.Tags.CassetteOrientation, VR.CS, value);
            }
        }

        /// <summary>
        /// CassetteSize: This attribute describes the size of the cassette without any knowledge of the orientation: 
        /// e.g., 18cm x 24cm or 18in x 24in.
        /// </summary>
        public string CassetteSize
        {
            get
            {
                return GetString(VrDictionary.Tags.CassetteSize);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as CS text, so a size is stored in a form such as "18CMX24CM" chosen by
                // the caller.
                SetString(VrDictionary.Tags.CassetteSize, VR.CS, value);
            }
        }

        /// <summary>
        /// ExposuresonPlate: Number of times the Cassette with the same Plate ID has been used for capturing images. 
        /// The value of this Attribute shall be greater than or equal to one.
        /// </summary>
        public int ExposuresOnPlate
        {
            get
            {
                // The element is read and written as an unsigned short but exposed as int. The
                // meaningful range is 0–65535, and the summary requires at least one.
                return GetUShort(VrDictionary.Tags.ExposuresOnPlate);
            }

            set
            {
                // The int is handed to SetUShort. This setter applies no lower limit of one.
                SetUShort(VrDictionary.Tags.ExposuresOnPlate, value);
            }
        }

        /// <summary>
        /// RelativeXrayExposure: Exposure level indicated by the equipment at the time of exposure.  Units are vendor dependent.
        /// </summary>
        public int RelativeXrayExposure
        {
            get
            {
                // The units are set by the vendor, so the value is only comparable within one
                // source.
                return GetInteger(VrDictionary.Tags.RelativeXrayExposure);
            }

            set
            {
                SetInteger(VrDictionary.Tags.RelativeXrayExposure, value);
            }
        }

        /// <summary>
        /// Sensitivity: Sensitivity of the plate used to record the image. Value is in unspecified units.
        /// </summary>
        public decimal Sensitivity
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.Sensitivity);
            }

            set
            {
                // Stored through SetDecimal. The units are unspecified, as the summary says.
                SetDecimal(VrDictionary.Tags.Sensitivity, value);
            }
        }

        /// <summary>
        /// PatientIdentityRemoved: Whether or not the patient identity was removed from the CR image. Value is "YES" or "NO".
        /// </summary>
        public bool PatientIdentityRemoved
        {
            get
            {
                // Surrounding spaces and case are ignored. Only "YES" gives true, and every other
                // text, including "NO", gives false.
                if (GetString(VrDictionary.Tags.PatientIdentityRemoved).Trim().ToUpper() == "YES")
                    return true;
                else
                    return false;
            }

            set
            {
                // The bool is written as the code string YES or NO.
                string val = value ? "YES" : "NO";
                // The value is written through elist.Add rather than SetString. What happens to an
                // element already present depends on ElementList.Add.
                elist.Add(new Element(VrDictionary.Tags.PatientIdentityRemoved, VR.CS, val));
            }
        }

        /// <summary>
        /// De-identification methods are kept as an LO multi-value list. The element is created on
        /// first read.
        /// </summary>
        public StringList DeIdentificationMethod
        {
            get
            {
                // Reading this property adds an empty LO element when absent.
                if (!elist.Exists(VrDictionary.Tags.DeIdentificationMethod))
                {
                    elist.Add(new Element(VrDictionary.Tags.DeIdentificationMethod, VR.LO ));
                }
                return new StringList(elist.Get(VrDictionary.Tags.DeIdentificationMethod));
            }
        }

        /// <summary>
        /// DeIdentificationMethodCodeSequence: Contains attributes that all together encode the de-identification methods (including versions) applied to the dataset.
        /// </summary>
        public CodeSequenceMacroIOD  DeIdentificationMethodCodeSequence
        {
            get
            {
                // A read adds an empty SQ element if absent, so the getter changes the dataset.
                if (!elist.Exists(VrDictionary.Tags.DeIdentificationMethodCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.DeIdentificationMethodCodeSequence , VR.SQ));
                }
                // The code-sequence macro wraps the stored element, so items added through it are
                // kept.
                return new CodeSequenceMacroIOD (
                    elist.Get(VrDictionary.Tags.DeIdentificationMethodCodeSequence)
                    );
            }
        }

        /// <summary>
        /// GeneralAnatomyOptionalMacro: Attributes describing the where the anatomical images were acquired in the context of human body. Optional.
        /// </summary>
        public GeneralAnatomyOptionalMacroIOD GeneralAnatomyOptionalMacro
        {
            get
            {
                return new GeneralAnatomyOptionalMacroIOD();
            }
        }

        #endregion // properties
    }


    /// <summary>
    /// This class aids in accessing and manipulating elements within a CR Series Module.
    /// </summary>
    public sealed class CRSeriesModuleIOD : ImageIOD
    {
        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public CRSeriesModuleIOD()
        {
        }
        /// <summary>
        /// Constructor for CR Series Module IOD
        /// </summary>
        /// <param name="el">Element list for the CR Series Module.</param>
        public CRSeriesModuleIOD(ElementList el)
            : base(el)
        {
        }
        #endregion // constructors

        #region Properties
        /// <summary>
        /// BodyPartExamined: CS Required.
        /// </summary>
        public string BodyPartExamined
        {
            get
            {
                return GetString(VrDictionary.Tags.BodyPartExamined);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as CS text without validation.
                SetString(VrDictionary.Tags.BodyPartExamined, VR.CS, value);
            }
        }

        /// <summary>
        /// ViewPosition: Describes the projection/orientation of the patient relative to the image receptor.
        /// AP anterior - posterior - PA
        /// LL left - lateral
        /// LPO left posterior oblique
        /// RL right lateral
        /// </summary>
        public string ViewPosition
        {
            get
            {
                return GetString(VrDictionary.Tags.ViewPosition);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Only the text is stored. The codes listed in the summary are not enforced.
                SetString(VrDictionary.Tags.ViewPosition, VR.CS, value);
            }
        }


        /// <summary>
        /// FilterType: FilterType Used in Image Acquisition: SH Required.
        /// </summary>
        public string FilterType
        {
            get
            {
                return GetString(VrDictionary.Tags.FilterType);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as SH text as given.
                SetString(VrDictionary.Tags.FilterType, VR.SH, value);
            }
        }

        /// <summary>
        /// CollimatorGridName: Consult Standard.
        /// </summary>
        public string CollimatorGridName
        {
            get
            {
                return GetString(VrDictionary.Tags.CollimatorGridName);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as SH text as given.
                SetString(VrDictionary.Tags.CollimatorGridName, VR.SH, value);
            }
        }

        /// <summary>
        /// FocaSpot: Focal spot(s) of the X-Ray Tube in mm.
        /// </summary>
        public DecimalList FocalSpot
        {
            get
            {
                // The DS element backs a decimal list, one value per focal spot. It is added on
                // first read.
                if (!elist.Exists(VrDictionary.Tags.FocalSpots))
                {
                    elist.Add(new Element(VrDictionary.Tags.FocalSpots, VR.DS));
                }
                // The returned list writes through to the stored element.
                return new DecimalList(elist.Get(VrDictionary.Tags.FocalSpots));
            }
        }

        /// <summary>
        /// PlateType: Type of plate the image is being captured on.
        /// </summary>
        public string PlateType
        {
            get
            {
                return GetString(VrDictionary.Tags.PlateType);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as SH text as given.
                SetString(VrDictionary.Tags.PlateType, VR.SH, value);
            }
        }

        /// <summary>
        /// Phosphor Type: Type of Phosphorus used in image receptor.
        /// </summary>
        public string PhosphorType
        {
            get
            {
                return GetString(VrDictionary.Tags.PhosphorType);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as LO text as given.
                SetString(VrDictionary.Tags.PhosphorType, VR.LO, value);
            }
        }
        #endregion
    }
}
