#pragma warning disable 1591
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// DICOM X-Ray Image Module Attributes
    /// </summary>
    public sealed class XRayImageModuleIOD : IODLegacy
    {
        /// <summary>
        /// Creates a new XRayImageModuleIOD.
        /// </summary>
        public XRayImageModuleIOD() { }

        /// <summary>
        /// Wraps an existing element list, so every property reads and writes straight through to
        /// the elements passed in here.
        /// </summary>
        public XRayImageModuleIOD(ElementList el) : base(el)
        {
        }

        /// <summary>
        /// Tag that points to Tag of the data item which defines the dimension (dimension index pointer) in this multi-dimensional frame matrix. 
        /// </summary>
        public VrDictionary.Tags FrameIncrementPointer
        {
            // Reading this property adds an empty AT element when the tag is missing, so a read
            // alone changes the element list.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameIncrementPointer))
                {
                    elist.Add(new Element(VrDictionary.Tags.FrameIncrementPointer, VR.AT));
                }

                return GetAttributeTag(VrDictionary.Tags.FrameIncrementPointer);
            }
            set
            {
                SetAttributeTag(VrDictionary.Tags.FrameIncrementPointer, value);
            }
        }

        /// <summary>
        /// Any trimmed value that ends in "1" reads as true, so both "01" and "1" count; an empty
        /// or missing value reads as false.
        /// </summary>
        public bool LossyImageCompression
        {
            get
            {
                if (GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper().EndsWith("1"))
                {
                    return true;
                }

                return false;
            }
            set
            {
                // The setter always writes a two-character code, "01" or "00", and the getter
                // accepts either it or a bare digit.
                if (value)
                {
                    SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01");
                }
                else
                {
                    SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00");
                }
            }
        }

        /// <summary>
        /// 1 to 4 character strings that identify the important image identification characteristics of the image. Values 1 and 2 define the image pixel contrast, spatial, or temporal characteristics. Value 3 defines the image or pixel data creation process. Value 4 is an identifier that distinguishes the class of data. Additional values may be used to specify the modality. [C.7.6.1.1.2, PS 3.3]
        /// </summary>
        public ImageTypeIOD ImageType
        {
            // The getter adds an empty CS element on first access, so the returned wrapper always
            // has an element behind it.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImageType))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
                }

                return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
            }
        }

        /// <summary>
        /// Description of the relationship between the pixel sample values and the real world units [C.7.6.3.1.3, PS 3.3]
        /// </summary>
        /// <remarks>DEFINED TERMS:
        /// LOG: Presented pixel value P(x) = max*[log(k*f(x)+1)/log(k*max+1)] for 0 <=
        /// f(x)<= max
        /// P(x) = 0 for f(x)< 0
        /// P(x) = max for f(x) > max
        /// k = ( e**(1/max) ) - 1
        /// max = 2 ** ( bit stored) - 1
        /// e = Euler's number
        /// LIN: Linear
        /// LINOD: Output = m*SV + b
        /// </remarks>
        public string PixelIntensityRelationship
        {
            get
            {
                return GetString(VrDictionary.Tags.PixelIntensityRelationship);
            }
            set
            {
                // Null is rejected here rather than stored; pass an empty string to clear the
                // value.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PixelIntensityRelationship, VR.CS, value);
            }
        }

        /// <summary>
        /// Number of samples/pixel [C.7.6.3.1.1, PS 3.3]
        /// </summary>
        public int SamplesPerPixel
        {
            get
            {
                // The value is stored as an unsigned short, so only 0 to 65535 fits even though
                // the property type is int.
                return GetUShort(VrDictionary.Tags.SamplesPerPixel);
            }
            set
            {
                SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
            }
        }

        /// <summary>
        /// Specifies the Intended interpretation of the image pixel data [C.7.6.3.1.2, PS 3.3]
        /// </summary>
        public string PhotometricInterpretation
        {
            get { return GetString(VrDictionary.Tags.PhotometricInterpretation); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
            }
        }

        /// <summary>
        /// Number of bits allocated for each pixel sample. [C.7.6.3.1.1, PS 3.3]
        /// </summary>
        public int BitsAllocated
        {
            get
            {
                return GetUShort(VrDictionary.Tags.BitsAllocated);
            }
            set
            {
                // Only 8, 16 or 32 are accepted; any other width throws before anything is
                // written.
                switch (value)
                {
                    case 8:
                    case 16:
                    case 32:
                        SetUShort(VrDictionary.Tags.BitsAllocated, value);
                        // This runs after the new width is stored, so the pixel data VR is derived
                        // from the updated bits allocated.
                        UpdatePixelDataVr();
                        break;
                    default:
                        throw new ArgumentException(" Invalid argument");
                }
            }
        }

        /// <summary>
        /// Number of bits stored for each pixel sample. Each sample shall have the same number of bits stored. [C.7.6.3.1.1, PS 3.3]
        /// </summary>
        public int BitsStored
        {
            get
            {
                return GetUShort(VrDictionary.Tags.BitsStored);
            }
            set
            {
                // Nothing here checks BitsStored against BitsAllocated or HighBit; callers must
                // keep them consistent.
                SetUShort(VrDictionary.Tags.BitsStored, value);
            }
        }

        /// <summary>
        /// Most significant bit for pixel sample data. Each sample shall have the same high bit. [C.7.6.3.1.1, PS 3.3]
        /// </summary>
        public int HighBit
        {
            get
            {
                return GetUShort(VrDictionary.Tags.HighBit);
            }
            set
            {
                SetUShort(VrDictionary.Tags.HighBit, value);
            }
        }

        /// <summary>
        /// Data representation of the pixel samples. Each sample shall have the same pixel representation. [C.7.6.3.1.1, PS 3.3]
        /// </summary>
        public int PixelRepresentation
        {
            get
            {
                return GetUShort(VrDictionary.Tags.PixelRepresentation);
            }
            set
            {
                SetUShort(VrDictionary.Tags.PixelRepresentation, value);
            }
        }

        /// <summary>
        /// Sequence that conveys the anatomic region(s) represented in the image. PathologyAnatomicRegionSequenceIOD should be used for pathology microscopy images. [C.8.4.1.1, PS 3.3]
        /// </summary>
        public AnatomicRegionSequenceIOD AnatomicRegionSequence
        {
            // Each sequence getter creates an empty SQ element when it is absent and then wraps
            // the stored element.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }

                return new AnatomicRegionSequenceIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }

        /// <summary>
        /// Sequence that conveys the primary anatomic structures represented in the image [C.8.4.2, PS 3.3]
        /// </summary>
        public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
                }

                return new PrimaryAnatomicStructureSequenceIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }

        /// <summary>
        /// Character string(s) identifying image scan options. 
        /// </summary>
        public StringList ScanOptions
        {
            get
            {
                // ScanOptions, FrameLabelVector and FrameDimensionPointer are lists that are
                // created empty on first read and edited through the returned wrapper.
                if (!elist.Exists(VrDictionary.Tags.ScanOptions))
                {
                    elist.Add(new Element(VrDictionary.Tags.ScanOptions, VR.CS));
                }

                return new StringList(elist.Get(VrDictionary.Tags.ScanOptions));
            }
        }

        /// <summary>
        /// Pointer Attribute to R wave associated with multi frame images. [C.7.6.9.1.17, PS 3.3]
        /// </summary>
        public IntegerList RWavePointer
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RWavePointer))
                {
                    // The R wave pointer is stored as US, so each entry must fit an unsigned
                    // short.
                    elist.Add(new Element(VrDictionary.Tags.RWavePointer, VR.US));
                }

                return new IntegerList(elist.Get(VrDictionary.Tags.RWavePointer));
            }
        }

        /// <summary>
        /// References image(s) from which this image or frame was derived. In the case of a multi-frame image each frame may have a different set of references, in which case the sequence shall contain items with corresponding sequence position in sequence of Functional Group Sequence (5200,9230). [C.7.6.14.1.2, PS 3.3]
        /// </summary>
        public ReferencedImageSequenceIOD ReferencedImageSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedImageSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
                }

                return new ReferencedImageSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedImageSequence));
            }
        }

        /// <summary>
        /// A textual description of how this image was derived from the referenced images. In the case of multi-frame images this provides a description of how all frames were derived. [C.7.6.14.1.1, PS 3.3]
        /// </summary>
        public string DerivationDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.DerivationDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.DerivationDescription, VR.ST, value);
            }
        }

        /// <summary>
        /// Text description of the application of the algorithm(s) or process to acquire the images. [C.8.18.4.3.3, PS 3.3] 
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
                SetString(VrDictionary.Tags.AcquisitionDeviceProcessingDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// Actual image frame label used to identify the multi-dimensional image frame content. Pointed-to attribute shall be a Multi-valued Attribute with VM that shall be equal to the product of counts of all entries in the frame dimension pointer vector. [C.7.6.17.5, PS 3.3]
        /// </summary>
        public StringList FrameLabelVector
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameLabelVector))
                {
                    elist.Add(new Element(VrDictionary.Tags.FrameLabelVector, VR.SH));
                }

                return new StringList(elist.Get(VrDictionary.Tags.FrameLabelVector));
            }
        }

        /// <summary>
        /// Non collapsible tag vector in which each value is an Attribute Tag [C.7.6.17.3, PS 3.3]
        /// </summary>
        public TagList FrameDimensionPointer
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameDimensionPointer))
                {
                    elist.Add(new Element(VrDictionary.Tags.FrameDimensionPointer, VR.AT));
                }

                return new TagList(elist.Get(VrDictionary.Tags.FrameDimensionPointer));
            }
        }

        /// <summary>
        /// Only a trimmed, case-insensitive "YES" reads as true; "NO", empty or any other text
        /// reads as false.
        /// </summary>
        public bool CalibrationImage
        {
            get
            {
                if (GetString(VrDictionary.Tags.CalibrationImage).Trim().ToUpper() == "YES")
                {
                    return true;
                }

                return false;
            }
            set
            {
                string temp;

                if (value)
                {
                    temp = "YES";
                }
                else
                {
                    temp = "NO";
                }

                // Unlike the other setters, this one adds an element directly rather than calling
                // SetString.
                elist.Add(new Element(VrDictionary.Tags.CalibrationImage, VR.CS, temp));
            }
        }
    }
}
