/*
 * Maps the photographic parameters of an ophthalmic image onto a shared element list. Device,
 * illumination, filter-stack, lens and channel descriptions are code sequences; filter wavelengths
 * are ints backed by unsigned shorts; pass bands are wrapped US elements; the detector type is a
 * CS string. Every sequence or pass-band getter uses the same check, add and get order, so a read
 * on a list without the tag inserts an empty element of the right VR before wrapping it. The
 * light-path and image-path groups are symmetric: each has a filter-stack code sequence, a
 * pass-through wavelength and a pass band, each under its own tags.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for OphthalmicPhotographicParametersModuleIOD.
    /// </summary>
    public sealed class OphthalmicPhotographicParametersModuleIOD : IODLegacy
    {
        public OphthalmicPhotographicParametersModuleIOD()
        {
        }

        public OphthalmicPhotographicParametersModuleIOD(ElementList el)
            : base(el)
        {

        }

        public CodeSequenceMacroIOD AcquisitionDeviceTypeCodeSequence
        {
            get
            {
                // The Exists check limits the add to the first read; later reads wrap the element
                // already in the list.
                if (!elist.Exists(VrDictionary.Tags.AcquisitionDeviceTypeCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.AcquisitionDeviceTypeCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AcquisitionDeviceTypeCodeSequence));
            }
        }

        public CodeSequenceMacroIOD IlluminationTypeCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.IlluminationTypeCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.IlluminationTypeCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.IlluminationTypeCodeSequence));
            }
        }

        public CodeSequenceMacroIOD LightPathFilterTypeStackCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.LightPathFilterTypeStackCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.LightPathFilterTypeStackCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.LightPathFilterTypeStackCodeSequence));
            }
        }

        /// <summary>
        /// Exposed as int but stored through the unsigned-short accessors, so values belong in the
        /// DICOM US range of 0 to 65535.
        /// </summary>
        public int LightPathFilterPassThroughWavelength
        {
            get
            {
                return GetUShort(VrDictionary.Tags.LightPathFilterPassThroughWavelength);
            }
            set
            {
                SetUShort(VrDictionary.Tags.LightPathFilterPassThroughWavelength, value);
            }
        }

        public FilterPassBandIOD LightPathFilterPassBand
        {
            get
            {
                // Unlike the code sequences, the pass band is created with VR US rather than SQ,
                // and FilterPassBandIOD wraps that numeric element directly.
                if (!elist.Exists(VrDictionary.Tags.LightPathFilterPassBand))
                    elist.Add(new Element(VrDictionary.Tags.LightPathFilterPassBand, VR.US));
                return new FilterPassBandIOD(elist.Get(VrDictionary.Tags.LightPathFilterPassBand));
            }
        }

        public CodeSequenceMacroIOD ImagePathFilterTypeStackCodeSequence
        {
            get
            {
                // This is the image-path counterpart of the light-path filter stack and uses its
                // own tag, so the two stacks never share an element.
                if (!elist.Exists(VrDictionary.Tags.ImagePathFilterTypeStackCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.ImagePathFilterTypeStackCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ImagePathFilterTypeStackCodeSequence));
            }
        }

        public int ImagePathFilterPassThroughWavelength
        {
            get
            {
                // Uses the same US-backed int pattern as the light-path wavelength, under the
                // image-path tag.
                return GetUShort(VrDictionary.Tags.ImagePathFilterPassThroughWavelength);
            }
            set
            {
                SetUShort(VrDictionary.Tags.ImagePathFilterPassThroughWavelength, value);
            }
        }

        public FilterPassBandIOD ImagePathFilterPassBand
        {
            get
            {
                // Created as US on first read, mirroring the light-path pass band.
                if (!elist.Exists(VrDictionary.Tags.ImagePathFilterPassBand))
                    elist.Add(new Element(VrDictionary.Tags.ImagePathFilterPassBand, VR.US));
                return new FilterPassBandIOD(elist.Get(VrDictionary.Tags.ImagePathFilterPassBand));
            }
        }

        public CodeSequenceMacroIOD LensesCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.LensesCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.LensesCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.LensesCodeSequence));
            }
        }

        public string DetectorType
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorType);
            }
            set
            {
                // Null is refused; any non-null text is stored under VR CS.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.DetectorType, VR.CS, value);
            }
        }

        public CodeSequenceMacroIOD ChannelDescriptionCodeSequence
        {
            get
            {
                // Channel descriptions follow the same create-on-first-read order as the other
                // code sequences.
                if (!elist.Exists(VrDictionary.Tags.ChannelDescriptionCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.ChannelDescriptionCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ChannelDescriptionCodeSequence));
            }
        }

    }
}
