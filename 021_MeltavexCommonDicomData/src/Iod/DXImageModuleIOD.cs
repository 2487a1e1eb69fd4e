using System;
using System.IO;

namespace Meltavex.Common.DicomData.Iod 
{
    /// <summary>
    /// Encapsulates an IOD that contains all the attributes related with the 
    /// DX image acquisition;
    /// </summary>
    public sealed class DXImageModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a DXImageModuleIOD with a new, empty, ElementList.
        /// </summary>
        public DXImageModuleIOD() : base()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Constructs a DXImageModuleIOD around the given ElementList.
        /// </summary>
        /// <param name="el">
        /// An ElementList containing Image Module Attributes.
        /// </param>
        public DXImageModuleIOD(ElementList el) : base(el)
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// CS: Image Type (0008,0008).
        /// 1-n Identifies the DICOM image as an Image Object Definition (IOD).
        /// 
        /// Machine readable case defined terms:
        ///     Pixel Data: (Enumerated Values):
        ///         ORIGINAL or DERIVED
        ///     Data Set Subtype (Enumerated Values):
        ///         PRIMARY or SECONDARY
        ///     Data Set Type or Mode Identity:
        ///         Open
        /// </summary>
        public ImageTypeIOD ImageType
        {
            // Reading this property is not side-effect free: on a dataset without Image Type it
            // adds an empty CS element, so a later write of the dataset will carry that element.
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ImageType))
                {
                    // create the 0008,0008 element, CS is of dim 1-n,
                    // set value multiplicity must be >= 1
                    elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
                }
                // The returned wrapper is built around the element held in the list, so the
                // element it sees is the one stored on this dataset, not a detached copy.
                return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
            }
        }
        /// <summary>
        /// US: Samples Per Pixel (0028,0002).
        /// 1 Number of samples (planes) in this image
        ///     1-3
        /// </summary>
        public int SamplesPerPixel
        {
            get
            {
                // The value is stored as US, so only 0 to 65535 fits; the int type of the property
                // is wider than what the element can hold.
                return this.GetUShort(VrDictionary.Tags.SamplesPerPixel);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
            }
        }
        /// <summary>
        /// CS: Photometric Interpretation (0028,0004).
        /// The intended interpretation of the pixel data.
        ///     Monochrome1 
        ///     Monochrome2
        ///     PaletteColor
        ///     RGB 
        ///     YBR_FULL 
        ///     YBR_FULL_422
        ///     YBR_PARTIAL_422
        ///     YBR_ICT
        ///     YBR_RCT
        /// </summary>
        public string PhotometricInterpretation { 
            get
            {
                return this.GetString(VrDictionary.Tags.PhotometricInterpretation);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
            }
        }
        /// <summary>
        /// US: Bits Allocated (0028,0100).
        /// Number of bits allocated for each sample Pixel Data. Each sample shall have the
        /// same number of bits allocated.
        /// Accepted values:
        ///     8
        ///     16
        ///     32
        /// </summary>
        public int BitsAllocated
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.BitsAllocated);
            }
            set
            {
                // Only 8, 16 and 32 are accepted; any other width, such as 12, throws before
                // anything is written, so the stored value is left unchanged.
                switch (value)
                {
                    case 8:
                    case 16:
                    case 32:
                        this.SetUShort(VrDictionary.Tags.BitsAllocated, value);
                        // This runs only after the new width has been stored, so UpdatePixelDataVr
                        // reads the new Bits Allocated value and not the old one.
                        this.UpdatePixelDataVr();
                        break;
                    default:
                        throw new ArgumentException(" Invalid argument");
                }
            }
        }
        /// <summary>
        /// US: Bits Stored (0028,0101)
        /// Number of bits stored for each pixel sample. Each sample shall have
        /// the same number of bits stored.
        ///     6 - 16
        /// </summary>
        public int BitsStored
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.BitsStored);
            }
            set
            {
                // The range check is inclusive at both ends: 6 and 16 are accepted, while 5 or 17
                // throws and nothing is written.
                if (value < 6 || value > 16)
                {
                    throw new ArgumentException(" Invalid argument");
                }
                this.SetUShort(VrDictionary.Tags.BitsStored, value);
            }
        }
        /// <summary>
        /// US: High Bit (0028,0102).
        /// Most significant bit for pixel sample data. Each sample shall have the same
        /// high bit. Shall be greater than or equal to Bits Stored -1
        /// </summary>
        public int HighBit
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.HighBit);
            }
            set
            {
                // No check is made here against Bits Stored; the value is stored as given, so
                // keeping High Bit consistent with Bits Stored is up to the caller.
                this.SetUShort(VrDictionary.Tags.HighBit, value);
            }
        }
        /// <summary>
        /// US: Pixel Representation (0028,0103).
        /// Data representation of the pixel samples.
        /// Enumerated Values:
        ///     0000H = Unsigned integer
        ///     0001H =  2’s complement.
        /// </summary>
        public int PixelRepresentation
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.PixelRepresentation);
            }
            set
            {
                // Any value is written; restricting it to 0 or 1 is left to the caller.
                this.SetUShort(VrDictionary.Tags.PixelRepresentation, value);
            }
        }
        /// <summary>
        /// CS: Pixel Intensity Relationship (0028,1040).
        /// Intensity relationship of the
        /// pixel sample data. This shall be a value recorded in Photometric
        /// Interpretation (0028,0004). Enumerated Values:
        ///     LIN = linearly proportional
        ///     LOG = monotonically increasing, but not linear.
        /// </summary>
        public string PixelIntensityRelationship
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PixelIntensityRelationship);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PixelIntensityRelationship, VR.CS, value);
            }
        }
        /// <summary>
        /// SS: Pixel Intensity Relationship Sign (0028,1041).
        /// Sign of the intensity relationship of the pixel sample data. Enumerated Values:
        ///     -1 = This table of intensity values (stored or P-Values) is bit-complemented with
        ///     respect to the implicit linear order, so that a pixel value which in a smaller
        ///     integer value (stored value) indicates a higher display intensity and vice
        ///     versa.
        ///     1 = This table of intensity values (stored of P-Values) has an implicit linear
        ///     order so that a pixel value which has a smaller integer value (stored value or
        ///     P-Value) indicates a lower display intensity and vice versa.
        /// This shall be a value recorded in Pixel Intensity Relationship.
        /// </summary>
        public int PixelIntensityRelationshipSign
        {
            // When the element is missing or holds no value, the getter returns 0, which is
            // neither of the two values the setter accepts, so 0 can be read as "not set".
            get
            {
                // due to the inconsistent way in which this value can be stored,
                // if the element does not exist already return 0
                if (elist.Exists(VrDictionary.Tags.PixelIntensityRelationshipSign))
                {
                    Element el = elist.Get(VrDictionary.Tags.PixelIntensityRelationshipSign);
                    if (el.VM > 0)
                    {
                        // The stored value is unboxed as short, so the element must hold a short,
                        // as the setter ensures; a value of any other boxed type would make this
                        // cast throw.
                        return (short)el.GetValue(0);
                    }
                }
                return 0;
            }
            set
            {
                // Only -1 and 1 are accepted; the check runs first, so an invalid value never
                // creates or changes the element.
                if (value != 1 && value != -1)
                {
                    throw new ArgumentException(" Invalid argument");
                }
                short v = (short)value;
                // The three branches cover a missing element, an element with no values and an
                // element that already has one, so value 0 is always the one replaced and no
                // second value is ever appended.
                if (!elist.Exists(VrDictionary.Tags.PixelIntensityRelationshipSign))
                {
                    Element el = new Element(VrDictionary.Tags.PixelIntensityRelationshipSign, VR.SS, v);
                    elist.Add(el);
                }
                else
                {
                    Element el = elist.Get(VrDictionary.Tags.PixelIntensityRelationshipSign);
                    if (el.VM == 0)
                    {
                        el.Add(v);
                    }
                    else
                    {
                        el.SetValue(0, v);
                    }
                }
            }
        }

        /// <summary>
        /// DS: Rescale Intercept (0028,1052). 
        /// The value b in relationship between stored values (SV) and the output
        /// units. Output units = m*SV + b.
        /// </summary>
        public decimal RescaleIntercept
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.RescaleIntercept);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.RescaleIntercept, value);
            }
        }
        /// <summary>
        /// DS: Rescale Slope (0028,1053).
        /// m in the equation specified by Rescale Intercept (0028,1052).
        /// </summary>
        public decimal RescaleSlope
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.RescaleSlope);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.RescaleSlope, value);
            }
        }
        /// <summary>
        /// LO: Rescale Type (0028,1054).
        /// Specifies the output units of Rescale Slope (0028,1053) and Rescale
        /// Intercept (0028,1052).
        /// </summary>
        public string RescaleType
        {
            get
            {
                return this.GetString(VrDictionary.Tags.RescaleType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.RescaleType, VR.LO, value);
            }
        }
        /// <summary>
        /// CS: Presentation LUT Shape (2050,0020).
        /// Enumerated Values:
        ///     IDENTITY = Identity presentation LUT shape
        ///     INVERSE    = Inverts shape of the presentation LUT.
        /// </summary>
        public string PresentationLUTShape
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PresentationLutShape);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value);
            }
        }
        /// <summary>
        /// CS: Lossy Image Compression (0028,2110).
        /// Specifies whether an Image has been subjected to
        /// lossy compression. Enumerated Values:
        ///     00 = Image has not been subjected to lossy compression.
        ///     01 = Image has been subjected to lossy compression.
        /// </summary>
        public bool LossyImageCompression
        {
            get
            {
                // look for '1' in the end of the string value
                string val = this.GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper();
                // Any trimmed value ending in "1" counts as true, so both "01" and "1" read as
                // true and everything else, including an empty value, reads as false.
                if (val.EndsWith("1"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // The setter always writes the two-character codes "01" or "00", and both of them
                // round-trip through the getter above.
                if (value == true)
                {
                    this.SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01");
                }
                else
                {
                    this.SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00");
                }
            }
        }
        /// <summary>
        /// DS: Lossy Image Compression Ratio (0028,2112). 
        /// Describes the approximate lossy compression ratio(s)
        /// </summary>
        public DecimalList LossyImageCompressionRatio
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.LossyImageCompressionRatio))
                {
                    // create the 0028,2112 element, DS is of dim vm 1-n,
                    // if the element is not present any values will be 
                    // added explicitly
                    Element el = new Element(VrDictionary.Tags.LossyImageCompressionRatio, VR.DS);
                    // The element is created with no values, so the returned list starts empty and
                    // the caller adds ratios one at a time.
                    elist.Add(el);
                }
                // The list wraps the stored element, so values added through it are stored on this
                // dataset.
                return new DecimalList(elist.Get(VrDictionary.Tags.LossyImageCompressionRatio));
            }
        }
        /// <summary>
        /// ST: Derivation Description (0008,2111).
        /// A text description of how this image was
        /// derived.
        /// </summary>
        public string DerivationDescription
        {
            get
            {
                return this.GetString(VrDictionary.Tags.DerivationDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.DerivationDescription, VR.ST, value);
            }
        }
        /// <summary>
        /// LO: Acquisition Device Processing Description (0018,7000). 
        /// A description of any unique processing of the projection image data performed by the
        /// acquisition system.
        /// </summary>
        public string AcquisitionDeviceProcessingDescription
        {
            get
            {
                return this.GetString(VrDictionary.Tags.AcquisitionDeviceProcessingDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.AcquisitionDeviceProcessingDescription, VR.LO, value);
            }
        }
        /// <summary>
        /// LO: Acquisition Device Processing Code (0018,7001). 
        /// A label or code used by the equipment manufacturer to identify the particular special
        /// processing or processing package of the projection image data as defined in the equipment
        /// technical data.
        /// </summary>
        public string AcquisitionDeviceProcessingCode
        {
            get
            {
                return this.GetString(VrDictionary.Tags.AcquisitionDeviceProcessingCode);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.AcquisitionDeviceProcessingCode, VR.LO, value);
            }
        }
        /// <summary>
        /// CS: Patient Orientation (0020,0020): 
        /// Patient direction of the rows and columns of the image.
        /// </summary>
        public StringList PatientOrientation
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PatientOrientation))
                {
                    // create the 0020,0020 element with vr CS,
                    Element el = new Element(VrDictionary.Tags.PatientOrientation, VR.CS);
                    // Created empty, like the other list properties; the returned StringList
                    // writes directly into this element.
                    elist.Add(el);
                }
                return new StringList(elist.Get(VrDictionary.Tags.PatientOrientation));
            }
        }
        /// <summary>
        /// CS: Calibration Image (0050,0004): 
        /// Indicates the image is for calibration purposes.
        /// </summary>
        public bool CalibrationImage
        {
            get
            {
                // look for 'YES' in the string value
                string val = this.GetString(VrDictionary.Tags.CalibrationImage).Trim().ToUpper();
                // The match is on the whole trimmed, upper-cased value, so "yes" and " Yes " read
                // as true and any other text, or an empty value, reads as false.
                if (val == "YES" )
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Unlike the string setters, this one builds a new element and passes it to Add,
                // so whether an existing Calibration Image value is replaced or duplicated depends
                // on how the element list handles Add.
                string val = value?"YES":"NO";
                Element el = new Element(VrDictionary.Tags.CalibrationImage, VR.CS, val);
                this.elist.Add(el);
            }
        }
        /// <summary>
        /// CS: Burned In Annotation (0028,0301). 
        /// Indicates whether or not image contains sufficient burned in
        /// annotation to identify the patient and date the image was acquired.
        /// </summary>
        public bool BurnedInAnnotation
        {
            get
            {
                // look for 'YES' in the string value
                string val = this.GetString(VrDictionary.Tags.BurnedInAnnotation).Trim().ToUpper();
                if (val == "YES" )
                {
                    return true;
                }
                return false;
            }
            set
            {
                // This setter also builds a fresh element and passes it to Add, rather than going
                // through SetString like the other CS attributes.
                string val = value?"YES":"NO";
                Element el = new Element(VrDictionary.Tags.BurnedInAnnotation, VR.CS, val);
                this.elist.Add(el);
            }
        }
        /// <summary>
        /// SQ: VOI LUT Sequence (0028,3010). A describes the VOI Lookup Table (LUT) transformation,
        /// if any, to be applied to the image pixel values after any modality LUT or rescale 
        /// transformation.
        /// </summary>
        public VOILUTSequenceIOD VOILUTSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.VoiLutSequence))
                {
                    // create the 0028,3010 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1
                    Element el = new Element(VrDictionary.Tags.VoiLutSequence, VR.SQ);
                    elist.Add(el);
                }
                // Getting the sequence creates it empty if it is missing, so callers can add items
                // without checking first.
                return new VOILUTSequenceIOD(elist.Get(VrDictionary.Tags.VoiLutSequence));
            }
        }
        /// <summary>
        /// US: LUT Descriptor (0028,3002).
        /// Specifies the format of the LUT Data in this Sequence item.
        /// The first value is the number of entries in the lookup table.
        /// When the number of table entries is equal to 2^16 then this
        /// value shall be 0. The second value in the attribute is the first input
        /// value mapped, as defined as follows:
        ///     If a gray LUT is not used and if this allocated pixel sample is represented
        ///         in two's complement notation, then this value shall be interpreted as a
        ///         signed value.
        /// </summary>
        public int LUTDescriptor
        {
            get
            {
                // Only a single US value is read or written here, even though the descriptor
                // documented above has several values.
                return this.GetUShort(VrDictionary.Tags.LutDescriptor);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.LutDescriptor, value);
            }
        }
        /// <summary>
        /// LO: LUT Explanation (0028,3003).
        /// Free form explanation of the meaning of the LUT.
        /// </summary>
        public string LUTExplanation
        {
            get
            {
                return this.GetString(VrDictionary.Tags.LutExplanation);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.LutExplanation, VR.LO, value);
            }
        }
        /// <summary>
        /// OW: LUT Data (0028,3006).
        /// LUT Data in the following format:
        ///     LUT Descriptor Attribute     LUT Data Format
        ///     ------------------------     ---------------
        ///     8 Bits Allocated   Single byte per LUT entry
        ///     16 Bits Allocated  16 bit Words per LUT entry
        ///     32 Bits Allocated  32 bit Words per LUT entry
        /// </summary>
        public Stream LUTData
        {
            get
            {
                // get the stream in which the underlying bits might be stored
                if (this.elist.Exists(VrDictionary.Tags.LutData))
                {
                    Element el = elist.Get(VrDictionary.Tags.LutData);
                    if (el.VM > 0)
                    {
                        // The cast uses as, so a first value that is not a Stream comes back as
                        // null, the same result as when the element is missing or empty.
                        return el.GetValue(0) as Stream;
                    }
                }
                return null;
            }
            set
            {
                // replace the previous value
                if (this.elist.Exists(VrDictionary.Tags.LutData))
                {
                    Element el = elist.Get(VrDictionary.Tags.LutData);
                    if (el.VM > 0)
                    {
                        // The stream reference itself is stored, with no copy made, so the caller
                        // must keep it open and readable for as long as the element is used.
                        el.SetValue(0, value);
                    }
                    else
                    {
                        el.Add(value);
                    }
                }
                else
                {
                    // A null value is passed through unchanged, so setting null stores a null
                    // entry instead of removing the element.
                    elist.Add(new Element(VrDictionary.Tags.LutData, VR.OW, value));
                }
            }
        }
        /// <summary>
        /// DS:Window Center (0028,1050): Window Center for display.
        /// Windows may have multiple presentations.
        /// </summary>
        public DecimalList WindowCenter
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.WindowCenter))
                {
                    // create the 0028,1050 element, DS is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.WindowCenter, VR.DS);
                    elist.Add(el);
                }
                // Window Center and Window Width are separate lists, and nothing here keeps their
                // counts equal; the caller must add centres and widths in matching pairs.
                return new DecimalList(elist.Get(VrDictionary.Tags.WindowCenter));
            }
        }
        /// <summary>
        /// DS:Window Width (0028,1051): Window Width for display.  
        /// Windows may have multiple presentations.
        /// </summary>
        public DecimalList WindowWidth
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.WindowWidth))
                {
                    // create the 0028,1051 element, DS is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.WindowWidth, VR.DS);
                    elist.Add(el);
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.WindowWidth));
            }
        }
        /// <summary>
        /// LO:Window Center / Window Width Explanation (0028,1055):Explanation of
        /// the Window Center and Width (e.g., Bone Window, Abdomen Window) 
        /// </summary>
        public StringList WindowCenterWidthExplanation
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.WindowCenterWidthExplanation))
                {
                    // create the 0028,1055 element, LO is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.WindowCenterWidthExplanation, VR.LO);
                    elist.Add(el);
                }
                // Each explanation corresponds by position to a centre and width pair, so this
                // list must stay in the same order as those two.
                return new StringList(elist.Get(VrDictionary.Tags.WindowCenterWidthExplanation));
            }
        }
    }
}
