/*
 * Maps the general-image attributes of an element list to typed properties on an IODLegacy base,
 * covering numbers, dates and times, strings, UIDs, yes/no flags and nested sequences. Each
 * attribute has a Has... test against BaseElementList that does not add anything, paired with an
 * accessor. Sequence and multi-valued getters add an empty element with the matching VR to elist
 * when the tag is missing, then wrap it. The yes/no flags and the lossy-compression flag are
 * decoded from coded strings on read and encoded back on write, and ContentDateTime spans two
 * separate tags.
 */
using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{

    public sealed class GeneralImageModuleIOD : IODLegacy
    {
        public GeneralImageModuleIOD() : base() { }
        public GeneralImageModuleIOD(ElementList elist) : base(elist) { }

        // (0020,0013) Instance Number
        public bool HasInstanceNumber
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.InstanceNumber); }
        }
        public int InstanceNumber
        {
            // This goes through the base integer helpers and makes no presence check of its own,
            // so HasInstanceNumber is the way to tell whether the tag is stored.
            get { return GetInteger(VrDictionary.Tags.InstanceNumber); }
            set { SetInteger(VrDictionary.Tags.InstanceNumber, value); }
        }

        // (0020,0020) Patient Orientation
        public bool HasPatientOrientation
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.PatientOrientation); }
        }
        public PatientOrientationIOD PatientOrientation
        {
            get
            {
                // Patient Orientation is created as an empty CS element when missing, so Get
                // always finds an element for PatientOrientationIOD to wrap.
                if (!elist.Exists(VrDictionary.Tags.PatientOrientation)) elist.Add(new Element(VrDictionary.Tags.PatientOrientation, VR.CS));
                return new PatientOrientationIOD(elist.Get(VrDictionary.Tags.PatientOrientation));
            }
        }

        // (0008,0023) Content Date
        public bool HasContentDate
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ContentDate); }
        }
        public DateTime ContentDate
        {
            // ContentDate uses GetDate and ContentTime uses GetTime, and each property touches
            // only its own tag; ContentDateTime below reads or sets both at once.
            get { return GetDate(VrDictionary.Tags.ContentDate); }
            set { SetDate(VrDictionary.Tags.ContentDate, value); }
        }

        // (0008,0033) Content Time
        public bool HasContentTime
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ContentTime); }
        }
        public DateTime ContentTime
        {
            get { return GetTime(VrDictionary.Tags.ContentTime); }
            set { SetTime(VrDictionary.Tags.ContentTime, value); }
        }

        // Combined Date and Time in to a Single DateTime
        public DateTime ContentDateTime
        {
            // The getter hands both the date tag and the time tag to GetCombinedDateTime and
            // returns the single DateTime it builds.
            get { return GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime); }
            // The same DateTime goes to SetDate and then to SetTime, so one assignment rewrites
            // both tags. If SetTime throws, ContentDate has already been written.
            set { SetDate(VrDictionary.Tags.ContentDate, value); SetTime(VrDictionary.Tags.ContentTime, value); }
        }

        // (0008,0008) Image Type
        public bool HasImageType
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ImageType); }
        }
        public ImageTypeIOD ImageType
        {
            get
            {
                // Image Type is multi-valued CS, so a missing tag is created as an empty CS
                // element before ImageTypeIOD wraps it.
                if (!elist.Exists(VrDictionary.Tags.ImageType)) elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
                return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
            }
        }

        // (0020,0012) Acquisition Number
        public bool HasAcquisitionNumber
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.AcquisitionNumber); }
        }
        public int AcquisitionNumber
        {
            get { return GetInteger(VrDictionary.Tags.AcquisitionNumber); }
            set { SetInteger(VrDictionary.Tags.AcquisitionNumber, value); }
        }

        // (0008,0022) Acquisition Date
        public bool HasAcquisitionDate
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.AcquisitionDate); }
        }
        public DateTime AcquisitionDate
        {
            get { return GetDate(VrDictionary.Tags.AcquisitionDate); }
            set { SetDate(VrDictionary.Tags.AcquisitionDate, value); }
        }

        // (0008,0032) Acquisition Time
        public bool HasAcquisitionTime
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.AcquisitionTime); }
        }
        public DateTime AcquisitionTime
        {
            get { return GetTime(VrDictionary.Tags.AcquisitionTime); }
            set { SetTime(VrDictionary.Tags.AcquisitionTime, value); }
        }

        // Acquisition Date Time
        public bool HasAcquisitionDateTime
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.AcquisitionDateTime); }
        }
        public DateTime AcquisitionDateTime
        {
            // AcquisitionDateTime is its own tag, read and written through GetDateTime and
            // SetDateTime. Unlike ContentDateTime it does not combine AcquisitionDate and
            // AcquisitionTime, and setting it touches neither of them.
            get { return GetDateTime(VrDictionary.Tags.AcquisitionDateTime); }
            set { SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value); }
        }

        // (0008,1140) Referenced Image Sequence
        public bool HasReferencedImageSequence
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedImageSequence); }
        }
        public ReferencedImageSequenceIOD ReferencedImageSequence
        {
            get
            {
                // A missing sequence is created as an empty SQ element before it is wrapped;
                // DerivationCodeSequence, SourceImageSequence, ReferencedInstanceSequence and
                // IconImageSequence below follow the same steps.
                if (!elist.Exists(VrDictionary.Tags.ReferencedImageSequence)) elist.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
                return new ReferencedImageSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedImageSequence));
            }
        }

        // (0008,2111) Derivation Description
        public bool HasDerivationDescription
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.DerivationDescription); }
        }
        public string DerivationDescription
        {
            get { return GetString(VrDictionary.Tags.DerivationDescription); }
            // Null is rejected before SetString is called, and the value is written with VR ST,
            // while ImageComments below uses LT.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.DerivationDescription, VR.ST, value); }
        }

        // (0008,9215) Derivation Code Sequence
        public bool HasDerivationCodeSequence
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.DerivationCodeSequence); }
        }
        public CodeSequenceMacroIOD DerivationCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.DerivationCodeSequence)) elist.Add(new Element(VrDictionary.Tags.DerivationCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.DerivationCodeSequence));
            }
        }

        // (0008,2112) Source Image Sequence
        public bool HasSourceImageSequence
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.SourceImageSequence); }
        }
        public SourceImageSequenceIOD SourceImageSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.SourceImageSequence)) elist.Add(new Element(VrDictionary.Tags.SourceImageSequence, VR.SQ));
                return new SourceImageSequenceIOD(elist.Get(VrDictionary.Tags.SourceImageSequence));
            }
        }

        // (0008,114A) Referenced Instance Sequence
        public bool HasReferencedInstanceSequence
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedInstanceSequence); }
        }
        public ReferencedInstanceIOD ReferencedInstanceSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedInstanceSequence)) elist.Add(new Element(VrDictionary.Tags.ReferencedInstanceSequence, VR.SQ));
                // The Referenced Instance Sequence is wrapped in ReferencedInstanceIOD rather than
                // in a ...SequenceIOD type like the other sequences in this class.
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedInstanceSequence));
            }
        }

        // (0020,1002) Images In Acquisition
        public bool HasImagesInAcquisition
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ImagesInAcquisition); }
        }
        public int ImagesInAcquisition
        {
            get { return GetInteger(VrDictionary.Tags.ImagesInAcquisition); }
            set { SetInteger(VrDictionary.Tags.ImagesInAcquisition, value); }
        }

        // (0020,4000) Image Comments
        public bool HasImageComments
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ImageComments); }
        }
        public string ImageComments
        {
            get { return GetString(VrDictionary.Tags.ImageComments); }
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.ImageComments, VR.LT, value); }
        }

        // Quality Control Image
        public bool HasQualityControlIMage
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.QualityControlImage); }
        }
        public bool QualityControlImage
        {
            // The stored string is trimmed and upper-cased before the comparison, so " yes " reads
            // as true. Any other value, such as "NO" or an unexpected code, reads as false.
            get { if (GetString(VrDictionary.Tags.QualityControlImage).Trim().ToUpper() == "YES") { return true; } return false; }
            // The flag is encoded as "YES" or "NO" and stored by adding a new CS element through
            // elist.Add rather than SetString; BurnedInAnnotation and SpatialLocationsPreserved
            // use the same encoding.
            set { string tvalue = (value == true ? "YES" : "NO"); elist.Add(new Element(VrDictionary.Tags.QualityControlImage, VR.CS, tvalue)); }
        }

        // (0028,0301) Burned In Annotation
        public bool HasBurnedInAnnotation
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.BurnedInAnnotation); }
        }
        public bool BurnedInAnnotation
        {
            get { if (GetString(VrDictionary.Tags.BurnedInAnnotation).Trim().ToUpper() == "YES") { return true; } return false; }
            set { string tvalue = (value == true ? "YES" : "NO"); elist.Add(new Element(VrDictionary.Tags.BurnedInAnnotation, VR.CS, tvalue)); }
        }


        // (0028,2110) Lossy Image Compression
        public bool HasLossyImageCompression
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.LossyImageCompression); }
        }
        public bool LossyImageCompression
        {
            // The getter returns true when the trimmed, upper-cased value ends in "1", so "01"
            // reads as true and "00" as false. The setter writes "01" or "00" through SetString
            // with VR CS, so a value set here reads back as the same bool.
            get { if (GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper().EndsWith("1")) { return true; } return false; }
            // CS encoding
            // 00 Image has not been subjected to lossy compression. 
            // 01 Image has been subjected to lossy compression.
            set { if (value == true) SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01"); else SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00"); }
        }

        // (0028,2112) Lossy Image Compression Ratio
        public bool HasLossyImageCompressionRatio
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.LossyImageCompressionRatio); }
        }
        public DecimalList LossyImageCompressionRatio
        {
            get
            {
                // The ratio may have several DS values, so a missing tag is added as an empty DS
                // element and then wrapped in a DecimalList.
                if (!elist.Exists(VrDictionary.Tags.LossyImageCompressionRatio)) elist.Add(new Element(VrDictionary.Tags.LossyImageCompressionRatio, VR.DS));
                return new DecimalList(elist.Get(VrDictionary.Tags.LossyImageCompressionRatio));
            }
        }
        // (0028,2114) Lossy Image Compression Method
        public bool HasLossyImageCompressionMethod
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.LossyImageCompressionMethod); }
        }
        public StringList LossyImageCompressionMethod
        {
            get
            {
                // The compression methods are kept as CS strings, and a missing tag is added as an
                // empty CS element before StringList wraps it.
                if (!elist.Exists(VrDictionary.Tags.LossyImageCompressionMethod)) elist.Add(new Element(VrDictionary.Tags.LossyImageCompressionMethod, VR.CS));
                return new StringList(elist.Get(VrDictionary.Tags.LossyImageCompressionMethod));
            }
        }

        // (0088,0200) Icon Image Sequence
        public bool HasIconImageSequence
        {
            get
            {
                return BaseElementList.Exists(VrDictionary.Tags.IconImageSequence);
            }
        }
        public IconImageSequenceIOD IconImageSequence
        {
            get
            {
                // There are no braces here, so only the Add depends on the check, and the return
                // runs in both cases.
                if (!elist.Exists(VrDictionary.Tags.IconImageSequence))
                    elist.Add(new Element(VrDictionary.Tags.IconImageSequence, VR.SQ));
                return new IconImageSequenceIOD(elist.Get(VrDictionary.Tags.IconImageSequence));
            }
        }


        // (2050,0020) Presentation LUT Shape
        public bool HasPresentationLUTShape
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.PresentationLutShape); }
        }
        public string PresentationLUTShape
        {
            get { return GetString(VrDictionary.Tags.PresentationLutShape); }
            // The same null guard applies here, and Presentation LUT Shape is written with VR CS.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value); }
        }





        // Spatial Locations Preserved
        public bool HasSpatialLocationsPreserved
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.SpatialLocationsPreserved); }
        }
        public bool SpatialLocationsPreserved
        {
            get { if (GetString(VrDictionary.Tags.SpatialLocationsPreserved).Trim().ToUpper() == "YES") { return true; } return false; }
            set { string tvalue = (value == true ? "YES" : "NO"); elist.Add(new Element(VrDictionary.Tags.SpatialLocationsPreserved, VR.CS, tvalue)); }
        }

        // Referenced SOP Class UID
        public bool HasReferencedSOPClassUID
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedSopClassUid); }
        }
        public AbstractSyntax ReferencedSOPClassUID
        {
            // The class UID is read back as an AbstractSyntax through GetASN but written through
            // the same SetUid used for the instance UIDs below.
            get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid); }
            set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value); }
        }

        // Referenced SOP Instance UID
        public bool HasReferencedSOPInstanceUID
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.ReferencedSopInstanceUid); }
        }
        public Uid ReferencedSOPInstanceUID
        {
            // The instance UID is read through GetUid and written through SetUid as a Uid, the
            // same pairing IrradiationEventUID uses.
            get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid); }
            set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value); }
        }

        // Irradiation Event UID
        public bool HasIrradiationEventUID
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.IrradiationEventUID); }
        }
        public Uid IrradiationEventUID
        {
            get { return GetUid(VrDictionary.Tags.IrradiationEventUID); }
            set { SetUid(VrDictionary.Tags.IrradiationEventUID, value); }
        }

    }
}
