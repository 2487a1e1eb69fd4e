/*
 * Holds window center and width settings and passes monochrome pixel data to a routine chosen by
 * format and signedness. Streams whose photometric interpretation is not MONOCHROME1 or
 * MONOCHROME2 come back as the same stream object, unchanged.
 */
using System;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
    public partial class WindowLevelFilter : AbstractPixelDataFilter
    {
        /// <summary>
        /// Both default to 1; the width setter keeps width at 1 or more, while the center accepts
        /// any value.
        /// </summary>
        private double _center = 1;
        private double _width = 1;

        public double WindowCenter
        {
            get
            {
                return _center;
            }
            set
            {
                _center = value;
            }
        }

        public double WindowWidth
        {
            get
            {
                return _width;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than or equal to 1.");
                }
                _width = value;
            }
        }

        public override PixelDataStream Apply(PixelDataStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            PixelDataStream result = null;
            //Make sure fresh image
            stream.Position = 0;
            // The finally block replaces a null result with the input stream, so a non-monochrome
            // stream, or a routine that returns null, yields the input itself; when the default
            // case throws, the exception still propagates.
            try
            {
                // The comparison is exact and case-sensitive, so any other interpretation string
                // skips the switch.
                if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" ||
                    stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2")
                {
                    switch (stream.PixelDataInfo.PixelDataFormat)
                    {
                        case PixelDataFormat.Format8bppGrayScale:
                            if (stream.PixelDataInfo.Signed)
                            {
                                result = Apply_8bppGrayScale_Signed(stream);
                            }
                            else
                            {
                                result = Apply_8bppGrayScale_Unsigned(stream);
                            }
                            break;

                        case PixelDataFormat.Format16bppGrayScale:
                            if (stream.PixelDataInfo.Signed)
                            {
                                result = Apply_16bppGrayScale_Signed(stream);
                            }
                            else
                            {
                                result = Apply_16bppGrayScale_Unsigned(stream);
                            }
                            break;

                        case PixelDataFormat.FormatGrayScaleFloat:
                            result = Apply_GrayScale_Float(stream);
                            break;

                        // Only the 8-bit and 16-bit integer and the floating-point grayscale
                        // formats are handled; any other format in a monochrome stream raises
                        // DicomDataException with InvalidOperation.
                        default:
                            throw new DicomDataException(string.Format("Unknown or unsupported PixelDataFormat: {0}.", stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.InvalidOperation);
                    }
                }
            }
            finally
            {
                if (result == null)
                {
                    result = stream;
                }
            }

            return result;
        }
    }
}
