/*
 * Parses uncompressed native DICOM pixel data into the converter's intermediate layout. Streams
 * with one sample per pixel go, by photometric interpretation, to a grayscale or palette-colour
 * pipeline; streams with more samples are accepted only as RGB. The grayscale pipeline picks an 8-
 * or 16-bit routine from the bytes per pixel. That routine rewrites the buffer in place,
 * sign-extending or masking the stored bits into right-aligned values and recording the smallest
 * and largest value, then sets PixelDataFormat and HighBit; any filters run last. The RGB routine
 * right-aligns each 8-bit sample, decodes signed samples and interleaves separate colour planes,
 * and it also returns the input stream as its output.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Common.DicomImaging.Imaging.Filters;

namespace Meltavex.Common.DicomImaging.Imaging
{
    public static partial class DicomPixelDataConverter
    {
        /*
         * Parse Dicom pixel-data into a standard representation.
         */

        /// <summary>
        /// Parse a native dicom format PixelDataStream.
        /// </summary>
        /// <param name="stream">The dicom format pixel data.</param>
        /// <param name="filters">An optional set of filters to apply to the pixel-data.</param>
        /// <returns>The bitmap stream.</returns>
        static PixelDataStream PixelStreamFromNativeDicomSinglePlanePixelData(PixelDataStream stream, IPixelDataFilter filters)
        {
            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomSinglePlanePixelData");
            PixelDataStream output = null;

            try
            {
                // A missing or empty interpretation is treated as grayscale, like MONOCHROME1 and
                // MONOCHROME2; the two monochrome variants take the same path here.
                if (String.IsNullOrEmpty(stream.PixelDataInfo.PhotometricInterpretation) ||
                    stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" ||
                    stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2")
                {
                    output = PixelStreamFromNativeDicomGrayScale(stream, filters);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "PALETTE COLOR")
                {
                    // PALETTE COLOR has its own pipeline; any other single-sample interpretation
                    // throws UnsupportedImageContent.
                    output = PixelStreamFromNativeDicomPaletteColor(stream, filters);
                }
                else
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromDicomSinglePlanePixelData");
            }

            return output;
        }

        /// <summary>
        /// Reached when SamplesPerPixel is not 1. Only "RGB" is converted; the YBR variants, HSV,
        /// ARGB and CMYK each throw the same exception as the final else, so listing them changes
        /// no behaviour.
        /// </summary>
        static PixelDataStream PixelStreamFromNativeDicomMultiplanePixelData(PixelDataStream stream, IPixelDataFilter filters)
        {
            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomMultiplanePixelData");
            PixelDataStream output = null;

            try
            {
                // The comparison is exact, so "RGB" with different case or padding falls through
                // to the final throw.
                if (stream.PixelDataInfo.PhotometricInterpretation == "RGB")
                {
                    output = PixelStreamFromNativeDicomRgbColor(stream, filters);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_FULL")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_FULL_422")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_PARTIAL_422")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_PARTIAL_420")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_ICT")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "YBR_RCT")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "HSV")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "ARGB")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else if (stream.PixelDataInfo.PhotometricInterpretation == "CMYK")
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
                else
                {
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported photometric interpretation: {0}", stream.PixelDataInfo.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
                }
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromDicomMultiplanePixelData");
            }

            return output;
        }

        /// <summary>
        /// The Monochrome pipeline.
        /// </summary>
        /// <param name="stream">The DICOM pixel data.</param>
        /// <param name="filters">An optional set of filters to apply to the pixel-data.</param>
        /// <returns>Returns the unsgined stream.</returns>
        static PixelDataStream PixelStreamFromNativeDicomGrayScale(PixelDataStream stream, IPixelDataFilter filters)
        {
            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomGrayScale");
            string fullName = stream.PixelDataInfo.PhotometricInterpretation;
            PixelDataStream output = null;

            // convert pixel-format
            try
            {
                // The path is chosen by bytes per pixel, not by bits stored; e.g. 12 bits stored
                // in 2 bytes per pixel takes the 16-bit path.
                switch (stream.PixelDataInfo.BytesPerPixel)
                {
                    case 1:
                        {
                            output = PixelStreamFromNativeDicom8Bit(stream);
                            break;
                        }
                    case 2:
                        {
                            output = PixelStreamFromNativeDicom16Bit(stream);
                            break;
                        }
                    // The message reports BitsStored*SamplesPerPixel, which can differ from the
                    // byte count that was rejected.
                    default:
                        throw new DicomDataException(
                            String.Format("Unsupported grayscale pixel bit-depth: {0}bpp", stream.PixelDataInfo.BitsStored * stream.PixelDataInfo.SamplesPerPixel),
                            DicomDataExceptionErrorCodes.ImagingNotImplemented);
                }

                // Filters run on the already converted, right-aligned stream, and their result
                // replaces output, so a filter may return a different stream object.
                if (filters != null)
                {
                    output = filters.Apply(output);
                }
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromDicomGrayScale");
            }

            return output;
        }

        /// <summary>
        /// The RGB pipeline.
        /// </summary>
        /// <param name="stream">The DICOM pixel data.</param>
        /// <param name="filters">An optional set of filters to apply to the pixel-data.</param>
        /// <returns>Returns the converted stream.</returns>
        static PixelDataStream PixelStreamFromNativeDicomRgbColor(PixelDataStream stream, IPixelDataFilter filters)
        {
            if ((stream.PixelDataInfo.SamplesPerPixel != 3) &&
                (stream.PixelDataInfo.PhotometricInterpretation != "RGB"))
            {
                throw new DicomDataException("Pixel-data not formatted properly.",
                   DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomRgbColor");
            PixelDataStream output = null;

            try
            {
                // Only 3 bytes per pixel (8 bits per sample) is handled; any other size, such as 6
                // bytes for 16-bit samples, throws ImagingNotImplemented.
                uint bpp = stream.PixelDataInfo.BytesPerPixel;
                if (bpp == 3)
                {
                    output = PixelStreamFromNativeDicomRgb24Bit(stream);
                }
                else
                {
                    throw new DicomDataException(
                        String.Format("Unsupported color pixel bit-depth: {0}bpp", stream.PixelDataInfo.BitsStored * stream.PixelDataInfo.SamplesPerPixel),
                        DicomDataExceptionErrorCodes.ImagingNotImplemented);
                }

                // As in the grayscale pipeline, filters see the interleaved result and may replace
                // it.
                if (filters != null)
                {
                    output = filters.Apply(output);
                }
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromDicomRgbColor");
            }

            return output;
        }

        /// <summary>
        /// Process unsigned, monochrome pixel-data.
        /// </summary>
        /// <param name="stream">The source Dicom pixel data.</param>
        /// <returns>A pixel-data stream.</returns>
        static PixelDataStream PixelStreamFromNativeDicom8Bit(PixelDataStream stream)
        {
            if ((stream.PixelDataInfo.SamplesPerPixel != 1) &&
                (stream.PixelDataInfo.BitsAllocated != 8))
            {
                throw new DicomDataException("Pixel-data not formatted properly.",
                   DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomGrayScale8_1");
            // The conversion reads the backing array directly, so rewinding only matters to later
            // stream readers.
            stream.Position = 0;
            PixelDataStream output = null;

            try
            {
                // Both converters rewrite the buffer in place and return the same stream, updating
                // its smallest and largest stored values.
                if (stream.PixelDataInfo.Signed)
                {
                    output = ConvertSignedStream(stream);
                }
                else
                {
                    output = ConvertUnsignedStream(stream);
                }
            }
            finally
            {
                // The header is updated only after a successful conversion; if a converter throws,
                // output is still null and is left alone.
                if (output != null)
                {
                    output.PixelDataInfo.PixelDataFormat = PixelDataFormat.Format8bppGrayScale;
                    // Values are now right-aligned, so HighBit becomes BitsStored-1; e.g. 6 bits
                    // stored with HighBit 7 becomes HighBit 5.
                    output.PixelDataInfo.HighBit = stream.PixelDataInfo.BitsStored - 1;
                }
                StopTimer(sw, "PixelStreamFromDicomGrayScale8_1");
            }

            return output;
        }

        /// <summary>
        /// Sign-extend the stored bits of signed pixel-data.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The converted pixel-data stream.</returns>
        static unsafe PixelDataStream ConvertSignedStream(PixelDataStream stream)
        {
            // order of access changed to be cache friendly, as per
            // "Code Optimization: Effective memory usage" by Kurt Guntheroth. (Oreilly July 2016)
            uint rows = stream.PixelDataInfo.Rows;
            // Rows and columns give the pixel count, one byte per pixel on this 8-bit path.
            int columns = (int)stream.PixelDataInfo.Columns;
            int bitsStored = (int)stream.PixelDataInfo.BitsStored;
            // min starts at the header's maximum sample value and max at its minimum, so the first
            // pixel replaces both; with zero pixels they stay crossed (min > max).
            int min = (int)stream.PixelDataInfo.MaximumSampleValue;
            int max = (int)stream.PixelDataInfo.MinimumSampleValue;
            // Using the larger of HighBit and BitsStored-1 keeps the shift below from dropping
            // stored bits when HighBit is set lower than BitsStored-1.
            int bitsHigh = (int)Math.Max(stream.PixelDataInfo.HighBit, bitsStored - 1);
            // shift moves the high stored bit to bit 31, which discards every bit above HighBit.
            int shift = sizeof(int) * 8 - bitsHigh - 1;
            // The arithmetic right shift by 32 - BitsStored then sign-extends from that bit and
            // drops the bits below the stored field, leaving a right-aligned signed value.
            int shift2 = sizeof(int) * 8 - bitsStored;

            byte[] pixels = stream.GetBuffer();
            // One byte per pixel must be present before the unchecked pointer loop runs.
            EnsureBufferLength(pixels, (long)rows * columns);

            fixed (byte* buffer = pixels)
            {
                sbyte* ptr = (sbyte*)(buffer);

                // The count rows*columns is computed in uint and cast to int, and the loop counts
                // down over every pixel in buffer order.
                for (int i = (int)(rows * columns); i > 0; i--)
                {
                    // Example with BitsStored 4 and HighBit 3 (shift 28, shift2 28): byte 0x0F
                    // becomes -1 and 0x07 stays 7; with HighBit 7 (shift 24), 0xA0 becomes -6.
                    int v = (((*ptr) << shift) >> shift2);
                    // The running extremes are taken after decoding, so they are in the
                    // right-aligned signed range.
                    min = Math.Min(v, min);
                    max = Math.Max(v, max);

                    *ptr++ = (sbyte)v;
                }
            }

            // These extremes are the range that the bitmap builder later uses to scale values onto
            // 0-255.
            stream.PixelDataInfo.SmallestStoredPixelValue = min;
            stream.PixelDataInfo.LargestStoredPixelValue = max;

            // The same stream is returned, now holding decoded values; no copy is made.
            return stream;
        }

        /// <summary>
        /// Mask the stored bits of unsigned pixel-data.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The converted pixel-data stream.</returns>
        static unsafe PixelDataStream ConvertUnsignedStream(PixelDataStream stream)
        {
            // order of access changed to be cache friendly, as per
            // "Code Optimization: Effective memory usage" by Kurt Guntheroth. (Oreilly July 2016)
            uint rows = stream.PixelDataInfo.Rows;
            // The same geometry and shift setup as the signed version, but the decoding below uses
            // a logical shift.
            int columns = (int)stream.PixelDataInfo.Columns;
            int bitsStored = (int)stream.PixelDataInfo.BitsStored;
            // The same crossed initialisation as the signed path, so the first pixel sets both
            // extremes.
            int min = (int)stream.PixelDataInfo.MaximumSampleValue;
            int max = (int)stream.PixelDataInfo.MinimumSampleValue;
            int bitsHigh = (int)Math.Max(stream.PixelDataInfo.HighBit, bitsStored - 1);
            int shift = sizeof(int) * 8 - bitsHigh - 1;
            int shift2 = sizeof(int) * 8 - bitsStored;

            byte[] pixels = stream.GetBuffer();
            EnsureBufferLength(pixels, (long)rows * columns);

            fixed (byte* buffer = pixels)
            {
                byte* ptr = buffer;

                for (int i = (int)(rows * columns); i > 0; i--)
                {
                    // The byte is shifted left as an int and then cast to uint, so the right shift
                    // fills with zeros; e.g. BitsStored 4 and HighBit 7 turn 0xA0 into 10, and
                    // with HighBit 3 the byte 0xFA also becomes 10 because bits above HighBit are
                    // shifted out.
                    int v = (int)((uint)((*ptr) << shift) >> shift2);
                    min = Math.Min(v, min);
                    max = Math.Max(v, max);

                    *ptr++ = (byte)v;
                }
            }

            // The recorded range is what the 8bpp bitmap builder scales against.
            stream.PixelDataInfo.SmallestStoredPixelValue = min;
            stream.PixelDataInfo.LargestStoredPixelValue = max;

            return stream;
        }

        /// <summary>
        /// Process unsigned, monochrome pixel-data.
        /// </summary>
        /// <param name="stream">The source Dicom pixel data.</param>
        /// <returns>A pixel-data stream.</returns>
        static PixelDataStream PixelStreamFromNativeDicom16Bit(PixelDataStream stream)
        {
            if ((stream.PixelDataInfo.SamplesPerPixel != 1) &&
                (stream.PixelDataInfo.BitsAllocated != 16))
            {
                throw new DicomDataException("Pixel-data not formatted properly.",
                   DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = sw = StartTimer("PixelStreamFromDicomGrayScale16_1");
            stream.Position = 0;
            PixelDataStream output = null;

            try
            {
                if (stream.PixelDataInfo.Signed)
                {
                    output = ConvertSignedStream16(stream);
                }
                else
                {
                    output = ConvertUnsignedStream16(stream);
                }
            }
            finally
            {
                if (output != null)
                {
                    // As on the 8-bit path, the header is rewritten only when a converter returned
                    // a stream, and HighBit is reset for right-aligned samples.
                    output.PixelDataInfo.PixelDataFormat = PixelDataFormat.Format16bppGrayScale;
                    output.PixelDataInfo.HighBit = stream.PixelDataInfo.BitsStored - 1;
                }
                StopTimer(sw, "PixelStreamFromDicomGrayScale16_1");
            }

            return output;
        }

        /// <summary>
        /// Process unsigned, RGB color pixel-data.
        /// </summary>
        /// <param name="stream">The source Dicom pixel-data.</param>
        /// <returns>A pixel-data stream.</returns>
        static unsafe PixelDataStream PixelStreamFromNativeDicomRgb24Bit(PixelDataStream stream)
        {
            // Unlike the other routines, this timer starts before the try, so it is not tied to
            // the finally below.
            Stopwatch sw = StartTimer("PixelStreamFromDicomRgbColor8_3");

            stream.Position = 0;
            // the Rgb pixel-format is composed of three grayscale
            // fields with each pixel component allocated contiguously.

            // N.B. We might see problems with swapped red and blue fields but
            // there is not easy way to tell if the image is or not.

            // original image properties
            uint rows = stream.PixelDataInfo.Rows;
            uint columns = stream.PixelDataInfo.Columns;
            uint bitsAllocated = stream.PixelDataInfo.BitsAllocated;
            uint bitsStored = stream.PixelDataInfo.BitsStored;
            uint samplesPerPixel = stream.PixelDataInfo.SamplesPerPixel;
            // bitShift is the number of unused low bits below the stored field, e.g. HighBit 7 and
            // BitsStored 6 give 2, so 0xFC becomes 63.
            uint bitShift = GetShiftBits(stream);
            bool isSigned = stream.PixelDataInfo.Signed;
            // true means each pixel's samples are stored next to each other (R,G,B,R,G,B) and are
            // processed in place; false means three whole colour planes, which are interleaved
            // below.
            bool planar = stream.PixelDataInfo.PlanarConfigurationByPixel;

            // N.B. this destructive code only works for 8 bits allocated and planar data.
            // More generic code will convert to planar, but this requires a source copy
            // of the data.

            // note: it is possible that instead of returning information to WL, we should
            // treat it as 16-bit RGBA and process it in the display code. Performance may be
            // improved and the 'destructive' example not ignored.

            // The current approach is to ignore un-supported portions.

            uint size = rows * columns;
            // size2 is the offset of the third plane; e.g. a 4x5 image has size 20, so green
            // starts at byte 20 and blue at byte 40.
            uint size2 = size << 1;

            // The loops always touch three components per pixel, so at least three bytes per pixel
            // are required even if the header gives fewer samples.
            long requiredLength = (long)rows * columns * Math.Max(samplesPerPixel, 3u);
            EnsureBufferLength(stream.GetBuffer(), requiredLength);



            // output is the input stream itself, so every step below modifies the caller's stream.
            PixelDataStream output = stream;

            try
            {
                if (planar)
                {
                    fixed (byte* buffer = stream.GetBuffer())
                    {
                        byte* ptr = buffer;

                        // With no alignment shift, only signed data with spare high bits needs
                        // work; unsigned data and full-width signed data are left as they are.
                        if (bitShift == 0)
                        {
                            if (isSigned && bitsAllocated != bitsStored)
                            {
                                // mask clears the stored sign bit; for BitsStored 7 the sign bit
                                // is 0x40 and mask is 0xBF.
                                byte mask = (byte)~(1 << ((int)bitsStored - 1));
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    for (int j = 0; j < samplesPerPixel; j++)
                                    {
                                        // Sets with the sign bit set are decoded as sign and
                                        // magnitude: with BitsStored 7, byte 0x45 gives magnitude
                                        // 5 and is stored as -5.
                                        if ((ptr[j] & (1 << ((int)bitsStored - 1))) != 0)
                                        {
                                            // When only the sign bit is set, e.g. 0x40, the byte
                                            // itself is negated as an sbyte and becomes -64.
                                            if ((ptr[j] & mask) == 0)
                                            {
                                                *((sbyte*)(ptr + j)) = (sbyte)-(*((sbyte*)(ptr + j)));
                                            }
                                            else
                                            {
                                                *((sbyte*)(ptr + j)) = (sbyte)-(ptr[j] & mask);
                                            }
                                        }
                                    }

                                    // ptr steps by samplesPerPixel, so samples beyond the third
                                    // are skipped rather than converted.
                                    ptr += samplesPerPixel;
                                }
                            }
                        }
                        else
                        {
                            if (isSigned)
                            {
                                // When every allocated bit is stored, only the alignment shift is
                                // needed and no sign decoding is done.
                                if (bitsAllocated == bitsStored)
                                {
                                    for (int i = 0; i < rows * columns; i++)
                                    {
                                        *ptr = (byte)(*ptr >> (int)bitShift);
                                        ptr[1] = (byte)(ptr[1] >> (int)bitShift);
                                        ptr[2] = (byte)(ptr[2] >> (int)bitShift);

                                        ptr += samplesPerPixel;
                                    }
                                }
                                else
                                {
                                    // Samples are shifted first and the sign is then decoded on
                                    // the right-aligned value, so the sign bit is at BitsStored-1.
                                    for (int i = 0; i < rows * columns; i++)
                                    {
                                        *ptr = (byte)(*ptr >> (int)bitShift);
                                        ptr[1] = (byte)(ptr[1] >> (int)bitShift);
                                        ptr[2] = (byte)(ptr[2] >> (int)bitShift);

                                        byte mask = (byte)~(1 << ((int)bitsStored - 1));
                                        for (int j = 0; j < samplesPerPixel; j++)
                                        {
                                            if ((ptr[j] & (1 << ((int)bitsStored - 1))) != 0)
                                            {
                                                if ((ptr[j] & mask) == 0)
                                                {
                                                    *((sbyte*)(ptr + j)) = (sbyte)-(*((sbyte*)(ptr + j)));
                                                }
                                                else
                                                {
                                                    *((sbyte*)(ptr + j)) = (sbyte)-(ptr[j] & mask);
                                                }
                                            }
                                        }

                                        ptr += samplesPerPixel;
                                    }
                                }
                            }
                            else
                            {
                                // Unsigned interleaved data needs only the alignment shift.
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    *ptr = (byte)(*ptr >> (int)bitShift);
                                    ptr[1] = (byte)(ptr[1] >> (int)bitShift);
                                    ptr[2] = (byte)(ptr[2] >> (int)bitShift);

                                    ptr += samplesPerPixel;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // load into a non-planar RGB array
                    PixelDataStream rgbPixels = new PixelDataStream(rows, columns, PixelDataFormat.Format24bppRgb);
                    // A temporary interleaved buffer of rows*columns*samplesPerPixel bytes
                    // receives the merged planes.
                    rgbPixels.SetLength((long)(rows * columns * samplesPerPixel));
                    // The temporary buffer is checked against the same three-bytes-per-pixel
                    // minimum as the source.
                    EnsureBufferLength(rgbPixels.GetBuffer(), requiredLength);

                    fixed (byte* rgb = rgbPixels.GetBuffer())
                    {
                        byte* rgbPtr = (byte*)rgb;

                        fixed (byte* buffer = stream.GetBuffer())
                        {
                            byte* ptr = buffer;

                            if (isSigned)
                            {
                                if (bitsAllocated == bitsStored)
                                {
                                    for (int i = 0; i < rows * columns; i++)
                                    {
                                        *rgbPtr = (byte)(*ptr >> (int)bitShift);
                                        // Green and blue for the current pixel are read at the
                                        // same offset inside the second and third planes.
                                        rgbPtr[1] = (byte)(*((byte*)(ptr + size)) >> (int)bitShift);
                                        rgbPtr[2] = (byte)(*((byte*)(ptr + size2)) >> (int)bitShift);

                                        ptr++; // Skip only one, as each pixel has
                                        // a red, green, blue info block

                                        rgbPtr += samplesPerPixel;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < rows * columns; i++)
                                    {
                                        *rgbPtr = (byte)(*ptr >> (int)bitShift);
                                        rgbPtr[1] = (byte)(*((byte*)(ptr + size)) >> (int)bitShift);
                                        rgbPtr[2] = (byte)(*((byte*)(ptr + size2)) >> (int)bitShift);

                                        byte mask = (byte)~(1 << ((int)bitsStored - 1));
                                        for (int j = 0; j < samplesPerPixel; j++)
                                        {
                                            // Signed decoding works on the already shifted values
                                            // in the interleaved buffer, using the same
                                            // sign-and-magnitude rule as the in-place path.
                                            if ((rgbPtr[j] & (1 << ((int)bitsStored - 1))) != 0)
                                            {
                                                if ((rgbPtr[j] & mask) == 0)
                                                {
                                                    *((sbyte*)(rgbPtr + j)) = (sbyte)-(*((sbyte*)(rgbPtr + j)));
                                                }
                                                else
                                                {
                                                    *((sbyte*)(rgbPtr + j)) = (sbyte)-(rgbPtr[j] & mask);
                                                }
                                            }
                                        }

                                        ptr++; // Skip only one, as each pixel has
                                        // a red, green, blue info block

                                        rgbPtr += samplesPerPixel;
                                    }

                                }
                            }
                            else
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    *rgbPtr = (byte)(*ptr >> (int)bitShift);
                                    rgbPtr[1] = (byte)(*((byte*)(ptr + size)) >> (int)bitShift);
                                    rgbPtr[2] = (byte)(*((byte*)(ptr + size2)) >> (int)bitShift);

                                    ptr++; // Skip only one, as each pixel has
                                    // a red, green, blue info block

                                    rgbPtr += samplesPerPixel;
                                }
                            }

                            // The interleaved result is copied back over the source buffer, so the
                            // returned stream, which is the input, now holds interleaved samples;
                            // the source was checked for requiredLength bytes, which equals this
                            // length when there are three samples.
                            MemCpy((IntPtr)buffer, (IntPtr)rgb, (int)rgbPixels.Length);
                        }
                    }
                }

                output.Position = 0;

                // it is nominally 8 bits in the WL processing pipeline
                output.PixelDataInfo.PixelDataFormat = PixelDataFormat.Format24bppRgb;
                // BitsStored is kept, and HighBit becomes BitsStored-1 because the samples are now
                // right-aligned.
                output.PixelDataInfo.BitsStored = bitsStored;
                output.PixelDataInfo.HighBit = bitsStored - 1;
                output.PixelDataInfo.Signed = isSigned;

                // No scan is made on this path, so both extremes are set to 0, unlike the
                // grayscale converters, which record real values.
                output.PixelDataInfo.SmallestStoredPixelValue = 0;
                output.PixelDataInfo.LargestStoredPixelValue = 0;
            }
            finally
            {
                // Rewinding the input also rewinds output, since they are the same object.
                stream.Position = 0;
                StopTimer(sw, "PixelStreamFromDicomRgbColor8_3");
            }

            return output;
        }

        /// <summary>
        /// Returns HighBit + 1 - BitsStored, e.g. HighBit 11 and BitsStored 12 give 0, and HighBit
        /// 15 and BitsStored 12 give 4.
        /// </summary>
        static uint GetShiftBits(PixelDataStream stream)
        {
            return stream.PixelDataInfo.HighBit + 1 - stream.PixelDataInfo.BitsStored;
        }
    }
}
