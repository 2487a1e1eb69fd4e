/*
 * Holds the metadata of one image's pixels (storage type, sign handling, padding, rescale, window,
 * SUV factor and identifying strings) and converts pixel values in both directions. A forward
 * conversion removes the sign shift, scales by 255 or 65535 according to PixelType, applies slope
 * and intercept, then applies the SUV factor if one is set. The inverse methods undo the same
 * steps in reverse order. The width variants skip the intercept and the sign shift, because a
 * width is a difference of two values. Clone is a member-by-member copy.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    public class PixelInfo : ICloneable
    {
        #region properties

        public string PresentationId { get; set; }

        public PixelType PixelType { get; set; }

        public bool HasPixelPadding { get; set; }

        public PixelValue PixelPaddingMin { get; set; }

        public PixelValue PixelPaddingMax { get; set; }

        public bool Signed { get; set; }

        public bool SignShifted { get; set; }

        public int SamplesPerPixel { get; set; }

        public int BitsAllocated { get; set; }
        
        public float RescaleSlope { get; set; }
        
        public float RescaleIntercept { get; set; }

        public float SuvScaleFactor { get; set; }

        public float WindowCenter { get; set; }

        public float WindowWidth { get; set; }

        public decimal TriggerTime { get; set; }

        public int AcquisitionTime { get; set; }

        public string SeriesUID { get; set; }

        public string Modality { get; set; }

        public string Units { get; set; }

        public string PhotometricInterpretation { get; set; }

        public int PlanarConfiguration { get; set; }

        public string PatientID { get; set; }

        public string StudyID { get; set; }

        public string SeriesDescription { get; set; }

        #endregion

        #region ctor

        public PixelInfo()
        {
            // Every new instance gets a fresh GUID; Clone copies the field, so a clone shares this
            // id with its source.
            PresentationId = Guid.NewGuid().ToString();
            PixelType = PixelType.Unknown;
            // Slope 1 with the default intercept 0 makes the rescale an identity until real values
            // are assigned.
            RescaleSlope = 1f;
            Units = String.Empty;
            SeriesUID = String.Empty;
            Modality = String.Empty;
            SamplesPerPixel = 1;
            BitsAllocated = 8;
        }

        public PixelInfo(PixelType pixelType) : this()
        {
            PixelType = pixelType;
        }

        #endregion

        #region calculated properties

        /// <summary>
        /// Only the width decides validity; a window with width 0 or less counts as unset, whatever
        /// its center.
        /// </summary>
        public bool WindowValid
        {
            get { return WindowWidth > 0f; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Derives PixelType from the sample count and bit depth. Examples: 1 sample with 16 bits
        /// and Signed gives SignedShort; 3 samples with 8 bits give RGB; 3 samples with 16 bits, or
        /// 1 sample with 32 bits, give Unknown. Signed is ignored at 8 bits or fewer.
        /// </summary>
        public void SetPixelTypeFromBitsAndSamples()
        {
            PixelType p = PixelType.Unknown;
            if (SamplesPerPixel <= 1)
            {
                if (BitsAllocated <= 8)
                {
                    p = PixelType.UnsignedByte;
                }
                else if (BitsAllocated <= 16 && Signed)
                {
                    p = PixelType.SignedShort;
                }
                else if (BitsAllocated <= 16)
                {
                    p = PixelType.UnsignedShort;
                }
            }
            else if (SamplesPerPixel == 3 && BitsAllocated <= 8)
            {
                p = PixelType.RGB;
            }
            else if (SamplesPerPixel == 4 && BitsAllocated <= 8)
            {
                p = PixelType.ARGB;
            }
            PixelType = p;
        }

        /// <summary>
        /// Converts only the R component, so for color types the other channels are ignored.
        /// </summary>
        public float PixelValueToStandardValue(PixelValue pixelValue)
        {
            return PixelValueToStandardValue(pixelValue.R);
        }

        /// <summary>
        /// Scales to the raw integer range without sign shift or rescale; for example 0.5 gives
        /// 127.5 for UnsignedByte. Types outside the listed cases, Unknown among them, throw.
        /// </summary>
        public float PixelValueToRawValue(float pixelValue)
        {
            switch (PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                case PixelType.ARGB:
                    return pixelValue * 255f;
                case PixelType.UnsignedShort:
                case PixelType.SignedShort:
                case PixelType.ABGR10:
                case PixelType.ABGR16:
                    return pixelValue * 65535f;
                default:
                    throw new ArgumentException("invalid pixeltype");
            }
        }

        /// <summary>
        /// Example: UnsignedShort, SignShifted, slope 1, intercept -1024. Input 0.6 becomes 0.1,
        /// then 6553.5, then 5529.5. Unlike PixelValueToRawValue, an unlisted type is not scaled
        /// and does not throw.
        /// </summary>
        public float PixelValueToStandardValue(float pixelValue)
        {
            float ret = pixelValue;
            if (SignShifted)
            {
                ret -= 0.5f;
            }
            switch (PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                case PixelType.ARGB:
                    ret *= 255f;
                    break;
                case PixelType.UnsignedShort:
                case PixelType.SignedShort:
                case PixelType.ABGR10:
                case PixelType.ABGR16:
                    ret *= 65535f;
                    break;
            }
            // SUV scaling applies only above a tiny threshold, so the default factor of 0 means
            // the result is left unscaled.
            if (SuvScaleFactor > 0.00000001f)
            {
                return ((ret * RescaleSlope) + RescaleIntercept) * SuvScaleFactor;
            }
            else
            {
                return (ret * RescaleSlope) + RescaleIntercept;
            }
        }

        /// <summary>
        /// Example: UnsignedShort with slope 2; a normalized width of 0.1 gives 6553.5 × 2 = 13107.
        /// The intercept cancels out in a difference, so it is not added.
        /// </summary>
        public float PixelWidthToStandardWidth(float pixelValue)
        {
            float ret = pixelValue;
            switch (PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                case PixelType.ARGB:
                    ret *= 255f;
                    break;
                case PixelType.UnsignedShort:
                case PixelType.SignedShort:
                case PixelType.ABGR10:
                case PixelType.ABGR16:
                    ret *= 65535f;
                    break;
            }
            if (SuvScaleFactor > 0.00000001f)
            {
                return (ret * this.RescaleSlope) * this.SuvScaleFactor;
            }
            else
            {
                return ret * this.RescaleSlope;
            }
        }

        /// <summary>
        /// Inverse of PixelValueToStandardValue. With the example settings above, -1024 gives 0,
        /// then 0 / 65535 = 0, then adding the sign shift gives 0.5, the starting value.
        /// </summary>
        public float StandardValueToPixelValue(float standardValue)
        {
            float ret;
            if (SuvScaleFactor > 0.00000001f)
            {
                ret = ((standardValue / SuvScaleFactor) - RescaleIntercept)/ RescaleSlope;
            }
            else
            {
                ret = (standardValue - RescaleIntercept) / RescaleSlope;
            }
            switch (PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                case PixelType.ARGB:
                    ret /= 255f;
                    break;
                case PixelType.UnsignedShort:
                case PixelType.SignedShort:
                case PixelType.ABGR10:
                case PixelType.ABGR16:
                    ret /= 65535f;
                    break;
            }
            if (SignShifted)
            {
                ret += 0.5f;
            }
            return ret;
        }

        /// <summary>
        /// Inverse of PixelWidthToStandardWidth: divides by the SUV factor (if set) and the slope,
        /// then divides by the type's range; there is no intercept or sign step.
        /// </summary>
        public float StandardWidthToPixelWidth(float standardValue)
        {
            float ret;
            if (SuvScaleFactor > 0.00000001f)
            {
                ret = standardValue / SuvScaleFactor / RescaleSlope;
            }
            else
            {
                ret = standardValue / RescaleSlope;

            }
            switch (PixelType)
            {
                case PixelType.UnsignedByte:
                case PixelType.RGB:
                case PixelType.ARGB:
                    ret /= 255f;
                    break;
                case PixelType.UnsignedShort:
                case PixelType.SignedShort:
                case PixelType.ABGR10:
                case PixelType.ABGR16:
                    ret /= 65535f;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// MemberwiseClone copies fields one by one, so any reference-typed member is shared with
        /// the original.
        /// </summary>
        public PixelInfo Clone()
        {
            return (PixelInfo)MemberwiseClone();
        }

        /// <summary>
        /// Explicit ICloneable implementation, returning the same kind of copy typed as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
