/*
 * Maps the RT Dose module attributes of an ElementList onto typed properties: pixel descriptors as
 * integers, dose codes and the comment as strings, and multi-valued decimal attributes and the
 * referenced plan as wrapper objects. Scalar properties go straight through the IODLegacy get and
 * set helpers; string setters reject null and fix the VR per tag. BitsAllocated is the only setter
 * that validates its value, and it calls UpdatePixelDataVr once the new value is stored. The
 * DecimalList and sequence properties add an empty element of the matching VR when the tag is
 * missing, so reading them can grow the list.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Dose Module
    /// C.8.8.3.2 RT DOSE MODULE
    /// </summary>
    public sealed class RTDoseModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTDoseModuleIOD default constructor
        /// </summary>
        public RTDoseModuleIOD() : base() { }

        /// <summary>
        /// RTDoseModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTDoseModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// SamplesPerPixel
        /// </summary>
        public int SamplesPerPixel
        {
            // Exposed as int but read and written through the unsigned 16-bit helpers; this setter
            // itself does no range check.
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
                // Photometric interpretation is a code string; only null is refused, so an empty
                // or unknown code is stored as given.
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
                // Only 8, 16 and 32 are accepted; for example 12 falls to the default branch and
                // throws ArgumentException before the list is touched.
                switch (value)
                {
                    case 8:
                    case 16:
                    case 32:
                        // The value is stored first and UpdatePixelDataVr is called afterwards,
                        // only on this accepted path; a rejected value never reaches either call.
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
            // Nothing here ties BitsStored or HighBit to BitsAllocated; keeping BitsStored no
            // larger than BitsAllocated and HighBit one below BitsStored (16 allocated, 12 stored,
            // high bit 11) is up to the caller.
            get { return GetUShort(VrDictionary.Tags.BitsStored); }
            set { SetUShort(VrDictionary.Tags.BitsStored, value); }
        }

        /// <summary>
        /// HighBit
        /// </summary>
        public int HighBit
        {
            get { return GetUShort(VrDictionary.Tags.HighBit); }
            set { SetUShort(VrDictionary.Tags.HighBit, value); }
        }

        /// <summary>
        /// PixelRepresentation
        /// </summary>
        public int PixelRepresentation
        {
            get { return GetUShort(VrDictionary.Tags.PixelRepresentation); }
            // Stored as an unsigned short like the other pixel descriptors; this setter accepts
            // any int without a check of its own.
            set { SetUShort(VrDictionary.Tags.PixelRepresentation, value); }
        }

        /// <summary>
        /// DoseUnits
        /// </summary>
        public string DoseUnits
        {
            get { return GetString(VrDictionary.Tags.DoseUnits); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Dose units are a CS code; the setter adds nothing beyond the null check.
                SetString(VrDictionary.Tags.DoseUnits, VR.CS, value);
            }
        }

        /// <summary>
        /// DoseType
        /// </summary>
        public string DoseType
        {
            get { return GetString(VrDictionary.Tags.DoseType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Dose type is likewise a CS code written after the null check.
                SetString(VrDictionary.Tags.DoseType, VR.CS, value);
            }
        }

        /// <summary>
        /// DoseComment
        /// </summary>
        public string DoseComment
        {
            get { return GetString(VrDictionary.Tags.DoseComment); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Free text written with VR LO; an empty string passes, only null is refused.
                SetString(VrDictionary.Tags.DoseComment, VR.LO, value);
            }
        }

        /// <summary>
        /// NormalizationPoint
        /// </summary>
        public DecimalList NormalizationPoint
        {
            get
            {
                // NormalizationPoint is a multi-valued DS attribute; when it is missing an empty
                // DS element is added so a DecimalList can be built over it, which means reading
                // it adds the tag.
                if (!elist.Exists(VrDictionary.Tags.NormalizationPoint))
                    elist.Add(new Element(VrDictionary.Tags.NormalizationPoint, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.NormalizationPoint));
            }
        }

        /// <summary>
        /// DoseSummationType
        /// </summary>
        public string DoseSummationType
        {
            get { return GetString(VrDictionary.Tags.DoseSummationType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Summation type is a CS code; null throws, any other text is stored.
                SetString(VrDictionary.Tags.DoseSummationType, VR.CS, value);
            }
        }

        /// <summary>
        /// ReferencedRTPlanSequence
        /// </summary>
        public ReferencedRTPlanSequenceIOD ReferencedRTPlanSequence
        {
            get
            {
                // The referenced plan sequence is created empty on first read and then wrapped in
                // ReferencedRTPlanSequenceIOD, so callers can add items without creating the tag
                // themselves.
                if (!elist.Exists(VrDictionary.Tags.ReferencedRTPlanSequence))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedRTPlanSequence, VR.SQ));

                return new ReferencedRTPlanSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedRTPlanSequence));
            }
        }

        /// <summary>
        /// GridFrameOffsetVector
        /// </summary>
        public DecimalList GridFrameOffsetVector
        {
            get
            {
                // Frame offsets follow the same create-on-read rule as NormalizationPoint: an
                // empty DS element is added if absent.
                if (!elist.Exists(VrDictionary.Tags.GridFrameOffsetVector))
                    elist.Add(new Element(VrDictionary.Tags.GridFrameOffsetVector, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.GridFrameOffsetVector));
            }
        }

        /// <summary>
        /// DoseGridScaling
        /// </summary>
        public DecimalList DoseGridScaling
        {
            get
            {
                // Dose grid scaling is exposed as a DecimalList rather than a single decimal, so
                // callers read the factor from the list; the DS element is added empty if missing.
                if (!elist.Exists(VrDictionary.Tags.DoseGridScaling))
                    elist.Add(new Element(VrDictionary.Tags.DoseGridScaling, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.DoseGridScaling));
            }
        }

        /// <summary>
        /// TissueHeterogeneityCorrection
        /// </summary>
        public string TissueHeterogeneityCorrection
        {
            get { return GetString(VrDictionary.Tags.TissueHeterogeneityCorrection); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Stored as CS; like the other string setters, only null is rejected.
                SetString(VrDictionary.Tags.TissueHeterogeneityCorrection, VR.CS, value);
            }
        }
    } // end class RTDoseModuleIOD
}
