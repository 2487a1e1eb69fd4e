/*
 * Renders pixel data streams as displayable bitmaps. The per-format builders differ only in
 * channel count, sample width and whether the first and third samples are swapped. They pass these
 * to CreateBitmapFromSamples, which pins the stream buffer and builds a typed sample reader.
 * Grayscale then goes to CreateGrayBitmap with the stored pixel range, and color goes to
 * CreateColorBitmap with the sample range. Floating point grayscale takes its own path and finds
 * its range by scanning every sample first. Both builders map each value linearly onto 0..255,
 * clamp it, honor the optional mask, and write rows through LockBits.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Meltavex.Common.DicomImaging.Imaging
{
    /// <summary>
    /// The bitmap builders for every intermediate format but 8-bpp unsigned grayscale (which
    /// CreateBitmap8bppGrayscaleUnsigned builds the same way): grayscale is scaled linearly from
    /// [Smallest, Largest] stored value onto an 8-bpp indexed bitmap with a gray palette
    /// (reversed for MONOCHROME1); color samples are scaled from their sample range onto bytes of
    /// a 24-bpp (32-bpp with alpha) bitmap. Masked pixels (mask byte not 0) are black.
    /// </summary>
    public static partial class DicomPixelDataConverter
    {
        static DicomImage CreateBitmap8bppGrayscaleSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 1, false, false);
        }

        /// <summary>
        /// Each signed/unsigned pair below passes identical arguments. The reader picks signed or
        /// unsigned reads from PixelDataInfo.Signed, not from which method was called, and the
        /// swapped flag is derived from the stream's own format.
        /// </summary>
        static DicomImage CreateBitmap16bppGrayscaleSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 1, true, false);
        }

        static DicomImage CreateBitmap16bppGrayscaleUnsigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 1, true, false);
        }

        static DicomImage CreateBitmap24bppFormatSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 3, false, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppBgr);
        }

        static DicomImage CreateBitmap24bppFormatUnsigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 3, false, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppBgr);
        }

        static DicomImage CreateBitmap32bppFormatSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 4, false, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppAbgr);
        }

        static DicomImage CreateBitmap32bppFormatUnsigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 4, false, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppAbgr);
        }

        static DicomImage CreateBitmap48bppFormatSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 3, true, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format48bppBgr);
        }

        static DicomImage CreateBitmap48bppFormatUnsigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 3, true, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format48bppBgr);
        }

        static DicomImage CreateBitmap64bppFormatSigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 4, true, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format64bppAbgr);
        }

        static DicomImage CreateBitmap64bppFormatUnsigned(PixelDataStream stream)
        {
            return CreateBitmapFromSamples(stream, 4, true, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format64bppAbgr);
        }

        /// <summary>
        /// 32-bit floating point grayscale, scaled from its own smallest and largest sample.
        /// </summary>
        static unsafe DicomImage CreateBitmapGrayScaleFloat(PixelDataStream stream)
        {
            int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
            byte[] pixels = stream.GetBuffer();
            EnsureBufferLength(pixels, (long)count * 4);
            // min starts at float.MaxValue and max at float.MinValue, so the first sample sets
            // both. With no pixels they stay crossed, and CreateGrayBitmap falls back to a range
            // of 1.
            float min = float.MaxValue, max = float.MinValue;
            fixed (byte* buffer = pixels)
            {
                float* samples = (float*)buffer;
                for (int i = 0; i < count; i++)
                {
                    min = Math.Min(min, samples[i]);
                    max = Math.Max(max, samples[i]);
                }
                // The call sits inside the fixed block because the lambda reads through the pinned
                // pointer. The buffer has to stay pinned until every pixel of the bitmap has been
                // written.
                return CreateGrayBitmap(stream, i => samples[i], min, max);
            }
        }

        static unsafe DicomImage CreateBitmapFromSamples(PixelDataStream stream, int channels, bool wide, bool swapped)
        {
            stream.Position = 0;
            int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
            bool signed = stream.PixelDataInfo.Signed;
            byte[] pixels = stream.GetBuffer();
            // This is the byte count the reader below will touch: for example, 512×512 pixels with
            // 3 channels of 16 bits is 1,572,864 bytes.
            EnsureBufferLength(pixels, (long)count * channels * (wide ? 2 : 1));

            fixed (byte* buffer = pixels)
            {
                byte* bytes = buffer;
                Func<int, int> sample;
                if (wide)
                    sample = signed ? (Func<int, int>)(i => ((short*)bytes)[i]) : (i => ((ushort*)bytes)[i]);
                else
                    sample = signed ? (Func<int, int>)(i => ((sbyte*)bytes)[i]) : (i => bytes[i]);

                // Grayscale is scaled by the smallest and largest stored pixel values, and color
                // by the minimum and maximum sample values.
                if (channels == 1)
                {
                    return CreateGrayBitmap(stream, i => sample(i),
                        stream.PixelDataInfo.SmallestStoredPixelValue, stream.PixelDataInfo.LargestStoredPixelValue);
                }
                return CreateColorBitmap(stream, channels, swapped, sample,
                    stream.PixelDataInfo.MinimumSampleValue, stream.PixelDataInfo.MaximumSampleValue);
            }
        }

        static unsafe DicomImage CreateGrayBitmap(PixelDataStream stream, Func<int, double> sample, double min, double max)
        {
            int rows = (int)stream.PixelDataInfo.Rows;
            int columns = (int)stream.PixelDataInfo.Columns;
            // A flat or empty range falls back to 1 so the division stays finite. With min = max =
            // 100, every pixel then maps to index 0.
            double range = max > min ? max - min : 1;
            bool invert = stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1";
            byte[] mask = stream.Mask == null ? null : stream.Mask.GetBuffer();

            // With indexed 8-bpp output, one byte per pixel selects a palette gray.
            DicomImage output = new DicomImage(columns, rows, PixelFormat.Format8bppIndexed);
            ColorPalette palette = output.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                // Index i shows gray i, or 255 − i under MONOCHROME1. The written indices are
                // therefore the same for both interpretations, and only their display flips.
                byte val = (byte)(invert ? 255 - i : i);
                palette.Entries[i] = Color.FromArgb(val, val, val);
            }
            // The edited palette is assigned back through the setter so that it takes effect on
            // the image.
            output.Palette = palette;

            BitmapData data = output.LockBits(new Rectangle(0, 0, columns, rows), ImageLockMode.WriteOnly, output.PixelFormat);
            try
            {
                for (int y = 0; y < rows; y++)
                {
                    // Each row starts at Scan0 plus y times Stride, because GDI+ may pad a row
                    // beyond columns bytes.
                    byte* dest = (byte*)data.Scan0 + y * data.Stride;
                    for (int x = 0; x < columns; x++)
                    {
                        int i = y * columns + x;
                        // Example: with min −1024 and max 3071, sample 1023 gives 2047 / 4095 ×
                        // 255 ≈ 127.5, which the byte cast truncates to 127. Values outside [min,
                        // max] clamp to 0 or 255.
                        double value = (sample(i) - min) / range * 255;
                        // A masked pixel gets index 0, which the palette shows as black, or as
                        // white when MONOCHROME1 reverses the palette.
                        dest[x] = mask != null && mask[i] != 0 ? (byte)0 : (byte)Math.Min(255, Math.Max(0, value));
                    }
                }
            }
            finally
            {
                output.UnlockBits(data);
            }
            return output;
        }

        static unsafe DicomImage CreateColorBitmap(PixelDataStream stream, int channels, bool swapped, Func<int, int> sample, double min, double max)
        {
            int rows = (int)stream.PixelDataInfo.Rows;
            int columns = (int)stream.PixelDataInfo.Columns;
            double range = max > min ? max - min : 1;
            byte[] mask = stream.Mask == null ? null : stream.Mask.GetBuffer();
            // Each output pixel takes 4 bytes in the 32-bpp ARGB bitmap built for four channels,
            // and 3 bytes otherwise.
            int outputBytes = channels == 4 ? 4 : 3;

            DicomImage output = new DicomImage(columns, rows, channels == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            BitmapData data = output.LockBits(new Rectangle(0, 0, columns, rows), ImageLockMode.WriteOnly, output.PixelFormat);
            try
            {
                for (int y = 0; y < rows; y++)
                {
                    byte* dest = (byte*)data.Scan0 + y * data.Stride;
                    for (int x = 0; x < columns; x++, dest += outputBytes)
                    {
                        int i = y * columns + x;
                        bool masked = mask != null && mask[i] != 0;
                        for (int c = 0; c < channels; c++)
                        {
                            // Samples come as R, G, B(, A), or B, G, R(, A) when swapped; GDI+
                            // keeps B, G, R, A in memory.
                            int source = swapped && c < 3 ? 2 - c : c;
                            // Logical channels R, G and B go to bytes 2, 1 and 0, and alpha goes
                            // to byte 3 of the GDI+ pixel.
                            int target = c < 3 ? 2 - c : 3;
                            // The sample index is pixel × channels + source. All channels, alpha
                            // included, share one min/max: with 12-bit samples 0..4095, value 2048
                            // gives about 127.5, truncated to 127.
                            double value = (sample(i * channels + source) - min) / range * 255;
                            // Masking zeroes only the color bytes; alpha keeps its scaled value.
                            dest[target] = masked && c < 3 ? (byte)0 : (byte)Math.Min(255, Math.Max(0, value));
                        }
                    }
                }
            }
            finally
            {
                output.UnlockBits(data);
            }
            return output;
        }
    }
}
