/*
 * Writes native DICOM pixel data from an intermediate pixel stream. Each of the ProcessFormatNTo
 * methods fixes four choices: target samples per pixel, inversion, bits allocated and signedness.
 * They delegate to ProcessToNative, which reads the source layout itself from the stream's
 * PixelDataFormat, so the source width in a method's name never reaches the conversion.
 * ProcessToNative normalizes each pixel to 0..1 R, G, B, then derives gray or expands gray as the
 * target needs. It maps the result onto the integer range set by bits stored and sign, and wraps
 * the bytes in a new stream whose info is built from the IOD with the Explicit VR Little Endian
 * transfer syntax.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomImaging.Imaging
{
    /// <summary>
    /// The export routines that ProcessM1M2RGBFormat8..64 pick by source layout, target
    /// photometric interpretation, bits allocated and pixel representation: each pixel is read
    /// as R, G, B scaled from the sample range of the source, turned to gray by luminance for a
    /// monochrome target (inverted for MONOCHROME1), and written as native little-endian samples
    /// scaled onto the target's bits stored (signed samples centered on zero), RGB interleaved.
    /// </summary>
    public static partial class DicomPixelDataConverter
    {
        /// <summary>
        /// The variants for sources of 16, 24, 32, 48 and 64 bits pass the same arguments to this
        /// 8-bit signed MONOCHROME1 target. With BitsStored 8, inversion turns a white source into
        /// −128 and a black one into 127.
        /// </summary>
        static PixelDataStream ProcessFormat8ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        /// <summary>
        /// For a 16-bit signed MONOCHROME1 target with BitsStored 12, output runs −2048..2047. A
        /// source at 25% of its range inverts to 0.75, and 0.75 × 4095 = 3071.25 rounds to 3071,
        /// giving 1023.
        /// </summary>
        static PixelDataStream ProcessFormat8ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        /// <summary>
        /// For an 8-bit unsigned MONOCHROME1 target, values run 0..255 when BitsStored is 8, and
        /// inversion puts the source maximum at 0.
        /// </summary>
        static PixelDataStream ProcessFormat8ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        /// <summary>
        /// For a 16-bit unsigned MONOCHROME1 target, an IOD BitsStored of 0 or above 16 falls back
        /// to 16, giving 0..65535.
        /// </summary>
        static PixelDataStream ProcessFormat8ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        /// <summary>
        /// MONOCHROME2 targets skip inversion, so the source minimum lands on the target minimum,
        /// which is −128 here with BitsStored 8.
        /// </summary>
        static PixelDataStream ProcessFormat8ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat8ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat8ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat8ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        /// <summary>
        /// RGB targets use 8 bits per sample with three interleaved samples per pixel, so the
        /// output holds 3 bytes per pixel. A gray source is spread to equal R, G and B.
        /// </summary>
        static PixelDataStream ProcessFormat8ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat8ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        /// <summary>
        /// The 16-bit-source group repeats the calls of the 8-bit group one for one; only the
        /// stream's PixelDataFormat decides how samples are read.
        /// </summary>
        static PixelDataStream ProcessFormat16ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        static PixelDataStream ProcessFormat16ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        static PixelDataStream ProcessFormat16ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        static PixelDataStream ProcessFormat16ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        static PixelDataStream ProcessFormat16ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat16ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat16ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat16ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        /// <summary>
        /// The signed RGB export centers each sample on zero: with BitsStored 8, a channel at 0.5
        /// rounds to 128, and −128 + 128 gives 0.
        /// </summary>
        static PixelDataStream ProcessFormat16ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat16ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        /// <summary>
        /// A color source reaching a gray target is reduced by luminance before inversion: pure red
        /// maps to 0.299, which inverts to 0.701.
        /// </summary>
        static PixelDataStream ProcessFormat24ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        static PixelDataStream ProcessFormat24ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        static PixelDataStream ProcessFormat24ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        static PixelDataStream ProcessFormat24ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        static PixelDataStream ProcessFormat24ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat24ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat24ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat24ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        /// <summary>
        /// Color to color keeps channel meaning: ChannelOf reorders a Bgr source to R, G, B while
        /// reading, and the output is written as R, G, B.
        /// </summary>
        static PixelDataStream ProcessFormat24ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat24ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        /// <summary>
        /// Four-channel sources read alpha into the fourth slot, which no export writes because
        /// every target here has at most three samples.
        /// </summary>
        static PixelDataStream ProcessFormat32ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        static PixelDataStream ProcessFormat32ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        static PixelDataStream ProcessFormat32ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        static PixelDataStream ProcessFormat32ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        static PixelDataStream ProcessFormat32ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat32ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat32ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat32ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        static PixelDataStream ProcessFormat32ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat32ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        /// <summary>
        /// 48-bpp sources are read as two-byte samples, signed or not according to the source info,
        /// then normalized like the narrow ones.
        /// </summary>
        static PixelDataStream ProcessFormat48ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        static PixelDataStream ProcessFormat48ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        static PixelDataStream ProcessFormat48ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        static PixelDataStream ProcessFormat48ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        static PixelDataStream ProcessFormat48ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat48ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat48ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat48ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        static PixelDataStream ProcessFormat48ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat48ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        static PixelDataStream ProcessFormat64ToMonochrome1Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, true);
        }

        static PixelDataStream ProcessFormat64ToMonochrome1Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, true);
        }

        static PixelDataStream ProcessFormat64ToMonochrome1Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 8, false);
        }

        static PixelDataStream ProcessFormat64ToMonochrome1Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, true, 16, false);
        }

        static PixelDataStream ProcessFormat64ToMonochrome2Signed8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, true);
        }

        static PixelDataStream ProcessFormat64ToMonochrome2Signed16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, true);
        }

        static PixelDataStream ProcessFormat64ToMonochrome2Unsigned8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 8, false);
        }

        static PixelDataStream ProcessFormat64ToMonochrome2Unsigned16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 1, false, 16, false);
        }

        static PixelDataStream ProcessFormat64ToRgbSigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, true);
        }

        static PixelDataStream ProcessFormat64ToRgbUnsigned24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            return ProcessToNative(iod, stream, 3, false, 8, false);
        }

        static PixelDataStream ProcessToNative(ImagePixelModuleIOD iod, PixelDataStream stream, int targetChannels, bool invert, int bitsAllocated, bool signed)
        {
            PixelDataInfo info = stream.PixelDataInfo;
            int count = (int)(info.Rows * info.Columns);
            int sourceChannels = (int)PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(info.PixelDataFormat);
            bool sourceWide = PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(info.PixelDataFormat) / (uint)sourceChannels == 2;
            double sourceMinimum = info.MinimumSampleValue;
            // The source range is at least 1, so a constant image maps to 0 instead of dividing by
            // zero.
            double sourceRange = Math.Max(1, info.MaximumSampleValue - info.MinimumSampleValue);
            // BitsStored from the IOD is used only when it lies in 1..bitsAllocated. For example,
            // 12 with 8 allocated falls back to 8.
            int bitsStored = iod.BitsStored > 0 && iod.BitsStored <= bitsAllocated ? iod.BitsStored : bitsAllocated;
            // Signed targets start at −2^(bitsStored−1), for example −2048 for 12 bits, and
            // unsigned targets start at 0. Either way, the range spans 2^bitsStored − 1 steps.
            int targetMinimum = signed ? -(1 << (bitsStored - 1)) : 0;
            int targetRange = (1 << bitsStored) - 1;

            byte[] source = stream.GetBuffer();
            EnsureBufferLength(source, (long)count * sourceChannels * (sourceWide ? 2 : 1));
            // The output size is pixels × target samples × bytes per sample; 256×256 gray at 16
            // bits, for example, is 131,072 bytes.
            byte[] target = new byte[count * targetChannels * (bitsAllocated / 8)];

            double[] rgb = new double[4];
            for (int i = 0; i < count; i++)
            {
                for (int c = 0; c < sourceChannels; c++)
                {
                    int position = i * sourceChannels + c;
                    int raw = sourceWide
                        ? (info.Signed ? BitConverter.ToInt16(source, position * 2) : BitConverter.ToUInt16(source, position * 2))
                        : (info.Signed ? (sbyte)source[position] : source[position]);
                    // ChannelOf puts each sample into its R, G, B or A slot, so Bgr sources land
                    // in the same slots as Rgb ones.
                    rgb[ChannelOf(info.PixelDataFormat, c)] = Math.Min(1, Math.Max(0, (raw - sourceMinimum) / sourceRange));
                }
                if (sourceChannels == 1)
                {
                    rgb[1] = rgb[2] = rgb[0];
                }
                else if (targetChannels == 1)
                {
                    rgb[0] = 0.299 * rgb[0] + 0.587 * rgb[1] + 0.114 * rgb[2];
                }
                // Inversion applies only to the gray value in slot 0, after any luminance step.
                if (invert)
                {
                    rgb[0] = 1 - rgb[0];
                }

                for (int c = 0; c < targetChannels; c++)
                {
                    // Slot c of rgb feeds target sample c, so RGB output is always in R, G, B
                    // order.
                    int value = targetMinimum + (int)Math.Round(rgb[c] * targetRange);
                    int position = i * targetChannels + c;
                    if (bitsAllocated == 16)
                    {
                        target[position * 2] = (byte)value;
                        // Samples are written low byte first, and negative values keep their two's
                        // complement form: −2048 writes 0x00 then 0xF8.
                        target[position * 2 + 1] = (byte)(value >> 8);
                    }
                    else
                    {
                        // The byte cast keeps the low 8 bits, so −128 is stored as 0x80.
                        target[position] = (byte)value;
                    }
                }
            }

            // The info is built from iod, not from the targetChannels, bitsAllocated or signed
            // arguments, so the IOD's own attributes describe these bytes. The transfer syntax
            // matches the little-endian writes above.
            PixelDataInfo targetInfo = new PixelDataInfo(iod, WellKnownTSNs.ExplicitVrLittleEndian);
            return new PixelDataStream(target, targetInfo);
        }
    }
}
