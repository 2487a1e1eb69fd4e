/*
 * Rewrites pixel streams between sample layouts. ConvertStream16 works in place on the 16-bit
 * buffer: it isolates the stored bits of each sample and records the smallest and largest result
 * in the stream's PixelDataInfo. The palette path looks each stored index up in the red, green and
 * blue LUTs, fills a new 24-bpp RGB stream, then runs any filters. ConvertPixelStream reads every
 * pixel into normalized R, G, B, A, converts between gray and color as needed, and writes a new
 * stream in the target layout. It uses ChannelOf to honor the Bgr/Abgr sample orders on both
 * sides.
 */
using System;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Imaging
{
    /// <summary>
    /// The stream conversions: native 16-bit samples to the intermediate 16-bpp grayscale
    /// (the 16-bit twins of ConvertSignedStream/ConvertUnsignedStream), PALETTE COLOR through the
    /// red, green and blue palette LUTs, and one intermediate format to another (channels
    /// scaled from their sample range; color to gray by luminance 0.299 R + 0.587 G + 0.114 B).
    /// </summary>
    public static partial class DicomPixelDataConverter
    {
        static unsafe PixelDataStream ConvertSignedStream16(PixelDataStream stream)
        {
            return ConvertStream16(stream, true);
        }

        static unsafe PixelDataStream ConvertUnsignedStream16(PixelDataStream stream)
        {
            return ConvertStream16(stream, false);
        }

        static unsafe PixelDataStream ConvertStream16(PixelDataStream stream, bool signed)
        {
            uint rows = stream.PixelDataInfo.Rows;
            int columns = (int)stream.PixelDataInfo.Columns;
            int bitsStored = (int)stream.PixelDataInfo.BitsStored;
            // min starts at the maximum sample value and max at the minimum, so the samples seen
            // move them. A sample outside that pair still updates them.
            int min = (int)stream.PixelDataInfo.MaximumSampleValue;
            int max = (int)stream.PixelDataInfo.MinimumSampleValue;
            // The high bit is raised to at least bitsStored − 1 so the shifts keep all stored
            // bits.
            int bitsHigh = (int)Math.Max(stream.PixelDataInfo.HighBit, bitsStored - 1);
            // The stored bits are moved to the top of an int and back down, which drops the
            // bits above the high bit and sign-extends signed samples.
            int shift = sizeof(int) * 8 - bitsHigh - 1;
            // Example: BitsStored 12 with HighBit 11 gives shift 20 and shift2 20, so 0x0FFF comes
            // out as −1 signed or 4095 unsigned. With HighBit 15, shift is 16 and shift2 is 20, so
            // bits 15..4 are kept and moved down to bits 11..0.
            int shift2 = sizeof(int) * 8 - bitsStored;

            byte[] pixels = stream.GetBuffer();
            EnsureBufferLength(pixels, (long)rows * columns * 2);

            fixed (byte* buffer = pixels)
            {
                ushort* ptr = (ushort*)buffer;

                // The loop counts down over rows × columns samples while ptr walks forward two
                // bytes per sample.
                for (int i = (int)(rows * columns); i > 0; i--)
                {
                    // The unsigned branch shifts right as uint, so zeros fill in from the top
                    // rather than copies of the sign bit.
                    int v = signed ? ((*ptr) << shift) >> shift2 : (int)((uint)((*ptr) << shift) >> shift2);
                    min = Math.Min(v, min);
                    max = Math.Max(v, max);

                    *ptr++ = (ushort)v;
                }
            }

            // These are the stored-value bounds that the grayscale bitmap builder scales between.
            stream.PixelDataInfo.SmallestStoredPixelValue = min;
            stream.PixelDataInfo.LargestStoredPixelValue = max;

            return stream;
        }

        static PixelDataStream PixelStreamFromNativeDicomPaletteColor(PixelDataStream stream, IPixelDataFilter filters)
        {
            PixelDataInfo info = stream.PixelDataInfo;
            int count = (int)(info.Rows * info.Columns);
            // Indices are 16-bit when more than 8 bits are allocated, and BitConverter reads them
            // in machine byte order.
            bool wide = info.BitsAllocated > 8;
            byte[] pixels = stream.GetBuffer();
            EnsureBufferLength(pixels, (long)count * (wide ? 2 : 1));

            PixelDataStream output = new PixelDataStream(info.Rows, info.Columns, PixelDataFormat.Format24bppRgb);
            // The output is sized to three bytes per pixel before its buffer is taken.
            output.SetLength(count * 3);
            byte[] target = output.GetBuffer();
            ushort[][] luts = { info.RedPaletteLutData, info.GreenPaletteLutData, info.BluePaletteLutData };
            ushort[][] descriptors = { info.RedPaletteLutDescriptor, info.GreenPaletteLutDescriptor, info.BluePaletteLutDescriptor };

            for (int c = 0; c < 3; c++)
            {
                ushort[] lut = luts[c];
                // Descriptor: number of entries (0 means 65536), first value mapped, bits per entry.
                int first = descriptors[c][PixelDataInfo.FirstStoredPixelValueMapped];
                // For 16-bit entries only the high byte is kept, so entry 0xABCD writes 0xAB. For
                // 8-bit entries, the byte cast keeps the entry's low byte.
                int shift = descriptors[c][PixelDataInfo.LutElementBitsAllocated] > 8 ? 8 : 0;
                for (int i = 0; i < count; i++)
                {
                    int v = wide ? BitConverter.ToUInt16(pixels, i * 2) : pixels[i];
                    // The index is clamped into the LUT: with first = 100, stored value 50 reads
                    // entry 0, and values past the end read the last entry.
                    int index = Math.Min(lut.Length - 1, Math.Max(0, v - first));
                    // Channel c fills byte c of each three-byte pixel, so the three passes
                    // interleave R, G and B.
                    target[i * 3 + c] = (byte)(lut[index] >> shift);
                }
            }

            output.Position = 0;
            if (filters != null)
            {
                // Filters run on the finished RGB stream and may return a different stream, which
                // is what the caller then receives.
                output = filters.Apply(output);
            }
            return output;
        }

        /// <summary>
        /// The signed and unsigned variants behave the same; sign comes from the source's
        /// PixelDataInfo.Signed.
        /// </summary>
        static PixelDataStream ConvertSignedPixelStream(PixelDataStream stream, PixelDataFormat format)
        {
            return ConvertPixelStream(stream, format);
        }

        static PixelDataStream ConvertUnsignedPixelStream(PixelDataStream stream, PixelDataFormat format)
        {
            return ConvertPixelStream(stream, format);
        }

        static PixelDataStream ConvertPixelStream(PixelDataStream stream, PixelDataFormat format)
        {
            PixelDataInfo info = stream.PixelDataInfo;
            int count = (int)(info.Rows * info.Columns);
            int sourceChannels = (int)PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(info.PixelDataFormat);
            int targetChannels = (int)PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(format);
            // A format counts as wide when its bytes per pixel divided by its samples per pixel is
            // 2, for example 6 bytes over 3 samples at 48 bpp.
            bool sourceWide = PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(info.PixelDataFormat) / (uint)sourceChannels == 2;
            bool targetWide = PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(format) / (uint)targetChannels == 2;
            double minimum = info.MinimumSampleValue;
            // The range is at least 1, so a flat source maps every sample to 0.
            double range = Math.Max(1, info.MaximumSampleValue - info.MinimumSampleValue);
            double outputMaximum = targetWide ? ushort.MaxValue : byte.MaxValue;

            byte[] source = stream.GetBuffer();
            EnsureBufferLength(source, (long)count * sourceChannels * (sourceWide ? 2 : 1));
            PixelDataStream output = new PixelDataStream(info.Rows, info.Columns, format);
            output.SetLength(count * targetChannels * (targetWide ? 2 : 1));
            byte[] target = output.GetBuffer();

            double[] rgba = new double[4];
            for (int i = 0; i < count; i++)
            {
                // Read the pixel as R, G, B, A in 0..1.
                rgba[3] = 1;
                for (int c = 0; c < sourceChannels; c++)
                {
                    int position = i * sourceChannels + c;
                    int raw = sourceWide
                        ? (info.Signed ? BitConverter.ToInt16(source, position * 2) : BitConverter.ToUInt16(source, position * 2))
                        : (info.Signed ? (sbyte)source[position] : source[position]);
                    // Example: for 8-bit unsigned samples with range 0..255, raw 51 gives 0.2. A
                    // raw value outside the range clamps to 0 or 1.
                    rgba[ChannelOf(info.PixelDataFormat, c)] = Math.Min(1, Math.Max(0, (raw - minimum) / range));
                }
                if (sourceChannels == 1)
                {
                    // Gray sources copy their value into G and B so that any target can read R, G
                    // and B.
                    rgba[1] = rgba[2] = rgba[0];
                }
                else if (targetChannels == 1)
                {
                    // A one-channel target reads only rgba[0], so G, B and alpha are then ignored.
                    rgba[0] = 0.299 * rgba[0] + 0.587 * rgba[1] + 0.114 * rgba[2];
                }

                for (int c = 0; c < targetChannels; c++)
                {
                    // Sources without alpha leave rgba[3] at 1, so a four-channel target gets full
                    // alpha. As a rounding example, 0.5 × 255 = 127.5 rounds to even, giving 128.
                    int value = (int)Math.Round(rgba[ChannelOf(format, c)] * outputMaximum);
                    int position = i * targetChannels + c;
                    if (targetWide)
                    {
                        // Wide samples are written low byte first, whatever the machine's byte
                        // order.
                        target[position * 2] = (byte)value;
                        target[position * 2 + 1] = (byte)(value >> 8);
                    }
                    else
                    {
                        target[position] = (byte)value;
                    }
                }
            }

            // The new stream records its stored range as the full output scale: 0..255 for narrow
            // samples or 0..65535 for wide ones.
            output.PixelDataInfo.SmallestStoredPixelValue = 0;
            output.PixelDataInfo.LargestStoredPixelValue = (int)outputMaximum;
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Which of R (0), G (1), B (2), A (3) sample c of a pixel holds: the Bgr and Abgr orders
        /// swap the first and third samples.
        /// </summary>
        static int ChannelOf(PixelDataFormat format, int c)
        {
            bool swapped = format == PixelDataFormat.Format24bppBgr || format == PixelDataFormat.Format32bppAbgr
                || format == PixelDataFormat.Format48bppBgr || format == PixelDataFormat.Format64bppAbgr;
            return swapped && c < 3 ? 2 - c : c;
        }
    }
}
