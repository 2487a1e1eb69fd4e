/*
 * Turns an intermediate PixelDataStream into a DicomImage bitmap. CreateBitmap switches on the
 * stream's PixelDataFormat and calls one method per bit depth. Each of those methods only picks a
 * signed or unsigned variant from PixelDataInfo.Signed. The unsigned 8-bit variant builds an 8bpp
 * indexed bitmap: a gray palette does any MONOCHROME1 inversion, and stored values are scaled
 * linearly onto 0-255 using the Smallest/LargestStoredPixelValue range that the parsing step
 * records. Every method wraps its work in StartTimer/StopTimer inside try/finally, so the timer
 * call runs even when a format is rejected.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging.Imaging
{
    /// <summary>
    /// Convert to and from bitmaps with a defined set of formats:
    /// Grayscale 8 or 16-bpp, or RGB 24-bpp.
    /// </summary>
    public static partial class DicomPixelDataConverter
    {
        /// <summary>
        /// Private function to create a Dicom Image from pixel-data.
        /// </summary>
        /// <param name="stream">The pixel data.</param>
        /// <returns>A stream containing the Dicom Image.</returns>
        static DicomImage CreateBitmap(PixelDataStream stream)
        {
            // StartTimer returns a running Stopwatch only in DEBUG builds and null otherwise;
            // StopTimer has an empty body, so a null here is harmless.
            Stopwatch sw = null;
            sw = StartTimer("CreateBitmap");
            DicomImage bitmap = null;

            try
            {
                // Dispatch is on the stream's own PixelDataFormat, not on the photometric
                // interpretation, and it expects a format the parsing or transform step has
                // already set.
                switch (stream.PixelDataInfo.PixelDataFormat)
                {
                    case PixelDataFormat.Format8bppGrayScale:
                        {
                            bitmap = CreateBitmap8bppGrayscale(stream);
                            break;
                        }
                    case PixelDataFormat.Format16bppGrayScale:
                        {
                            bitmap = CreateBitmap16bppGrayscale(stream);
                            break;
                        }
                    // The BGR and RGB orders of one depth share a handler, so any channel-order
                    // difference has to be resolved inside that handler.
                    case PixelDataFormat.Format24bppBgr:
                    case PixelDataFormat.Format24bppRgb:
                        {
                            bitmap = CreateBitmap24bppFormat(stream);
                            break;
                        }
                    case PixelDataFormat.Format48bppBgr:
                    case PixelDataFormat.Format48bppRgb:
                        {
                            bitmap = CreateBitmap48bppFormat(stream);
                            break;
                        }
                    // The ABGR and ARGB 32-bit layouts share one handler, in the same way as the
                    // 24-bit pair above.
                    case PixelDataFormat.Format32bppAbgr:
                    case PixelDataFormat.Format32bppArgb:
                        {
                            bitmap = CreateBitmap32bppFormat(stream);
                            break;
                        }
                    case PixelDataFormat.Format64bppAbgr:
                    case PixelDataFormat.Format64bppArgb:
                        {
                            bitmap = CreateBitmap64bppFormat(stream);
                            break;
                        }
                    // Floating-point grayscale has no signed/unsigned split at this level and goes
                    // straight to its own builder.
                    case PixelDataFormat.FormatGrayScaleFloat:
                        {
                            bitmap = CreateBitmapGrayScaleFloat(stream);
                            break;
                        }
                    // Any other value, including Unknown, throws ImageIODataError; the finally
                    // block below still runs before the exception leaves.
                    default:
                        {
                            throw new DicomDataException(
                                String.Format("Unknown or unsupported output PixelDataFormat: {0}", stream.PixelDataInfo.PixelDataFormat.ToString()),
                                DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                }
            }
            finally
            {
                StopTimer(sw, "CreateBitmap");
            }

            // Every rejected format has already thrown, so this returns whatever the chosen
            // handler produced.
            return bitmap;
        }

        /// <summary>
        /// Create a Bitmap from the 8-bpp pixel stream.
        /// </summary>
        /// <param name="stream">The source bitmap stream.</param>
        /// <returns>A new Dicom Image object.</returns>
        static DicomImage CreateBitmap8bppGrayscale(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom8bppGrayscale");
            DicomImage output = null;

            // see:
            // http://msdn.microsoft.com/en-us/library/system.drawing.imaging.pixelformat.aspx
            // http://www.codeproject.com/KB/GDI-plus/CsTranspTutorial2.aspx?msg=2934266
            // http://www.codeproject.com/KB/graphics/IndexedBitmap.aspx
            // for ideas on working with indexed bitmaps

            try
            {
                // Only PixelDataInfo.Signed decides the branch, and both variants receive the same
                // stream unchanged.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap8bppGrayscaleSigned(stream);
                }
                else
                {
                    output = CreateBitmap8bppGrayscaleUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom8bppGrayscale");
            }

            return output;
        }

        /// <summary>
        /// Create a 8-bpp grayscale Bitmap from an unsigned pixel stream.
        /// </summary>
        /// <param name="stream">The source bitmap stream.</param>
        /// <returns>A new Dicom Image.</returns>
        static unsafe DicomImage CreateBitmap8bppGrayscaleUnsigned(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom8bppGrayscaleUnsigned");

            // reset stream
            stream.Position = 0;

            // get source image info
            uint rows = stream.PixelDataInfo.Rows;
            // columns is both the bitmap width and the number of source bytes read per row, so the
            // source buffer is read as densely packed rows with no padding.
            uint columns = stream.PixelDataInfo.Columns;
            // rowLength is taken as the number of bytes written per bitmap row; it is subtracted
            // from the stride below to find the padding at the end of each row, so it must not
            // exceed the stride.
            uint rowLength = (uint)stream.PixelDataInfo.RowLength;
            int min = stream.PixelDataInfo.SmallestStoredPixelValue;
            // range is the span found when the stream was parsed, e.g. min 20 and max 220 give
            // range 200; a pixel of 120 then maps to (120-20)/200*255 = 127.5, which the byte cast
            // truncates to 127.
            double range = stream.PixelDataInfo.LargestStoredPixelValue - stream.PixelDataInfo.SmallestStoredPixelValue;
            double scale = 255;
            // MONOCHROME1 inversion is done through the palette, not by rewriting pixel values, so
            // the scaling loop below is the same for both interpretations.
            bool bInvertMono1 = (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1");

            DicomImage output = null;
            BitmapData bData = null;

            try
            {
                // setup the new Dicom Image
                output = new DicomImage((int)columns, (int)rows, PixelFormat.Format8bppIndexed);
                // The whole image is locked write-only, in the bitmap's own format; every path up
                // to UnlockBits must stay inside the try so the lock is released.
                bData = output.LockBits(
                    new Rectangle(0, 0, (int)columns, (int)rows),
                    ImageLockMode.WriteOnly,
                    output.PixelFormat);
                // Stride is the real byte length of one locked row, padding included; e.g. a
                // 10-pixel-wide 8bpp image may have a stride of 12.
                uint strip = (uint)bData.Stride;
                ColorPalette palette = output.Palette;

                // Entry i gets gray level i, or 255 - i when inverted, so index 0 is black for
                // MONOCHROME2 and white for MONOCHROME1.
                for (int i = 0; i < palette.Entries.Length; i++)
                {
                    byte val = (byte)(bInvertMono1 ? scale - i : i);
                    palette.Entries[i] = Color.FromArgb(val, val, val);
                }
                // The edited palette is assigned back to the image so that the new entries take
                // effect.
                output.Palette = palette;

                System.IntPtr iPtr = bData.Scan0;
                byte* dest = (byte*)iPtr.ToPointer();

                // GetBuffer exposes the stream's backing array directly; the length check
                // guarantees at least rows*columns bytes before the unchecked pointer walk.
                byte[] pixels = stream.GetBuffer();
                EnsureBufferLength(pixels, (long)rows * columns);

                // The array is pinned for as long as raw pointers into it are in use.
                fixed (byte* buffer = pixels)
                {
                    byte* ptr = buffer;

                    if (stream.Mask == null)
                    {
                        for (int i = 0; i < rows; i++)
                        {
                            for (int j = 0; j < columns; j++)
                            {
                                *dest = (byte)(((*ptr) - min) / range * scale);
                                ptr++;
                                dest++;
                            }
                            // Skips the row padding: with rowLength 10 and stride 12, dest
                            // advances 2 more bytes to reach the start of the next row.
                            dest += (strip - rowLength);
                        }
                    }
                    else
                    {
                        // The mask holds one byte per pixel in the same packed order as the
                        // pixels, so it is checked against the same rows*columns length.
                        byte[] maskBuffer = stream.Mask.GetBuffer();
                        EnsureBufferLength(maskBuffer, (long)rows * columns);

                        fixed (byte* mask0 = maskBuffer)
                        {
                            byte* maskPtr = mask0;

                            for (int i = 0; i < rows; i++)
                            {
                                for (int j = 0; j < columns; j++)
                                {
                                    // A zero mask byte leaves the pixel visible; any nonzero byte
                                    // forces palette index 0, which is black, or white when
                                    // MONOCHROME1 inverts the palette.
                                    if (*maskPtr == 0)
                                    {
                                        *dest = (byte)(((*ptr) - min) / range * scale);
                                    }
                                    else
                                    {
                                        *dest = 0;
                                    }
                                    ptr++;
                                    dest++;
                                    // All three pointers advance together, so pixel, bitmap byte
                                    // and mask byte stay aligned on the same pixel.
                                    maskPtr++;
                                }
                                dest += (strip - rowLength);
                            }
                        }
                    }
                }
            }
            finally
            {
                // UnlockBits runs only if LockBits succeeded, and it also runs when the pixel
                // loops throw.
                if (bData != null)
                {
                    output.UnlockBits(bData);
                }

                StopTimer(sw, "BitmapFrom8bppGrayscaleUnsigned");
            }

            return output;
        }

        /// <summary>
        /// Create a 16-bpp grayscale Bitmap.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The new Dicom Image.</returns>
        static DicomImage CreateBitmap16bppGrayscale(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom16bppGrayscale");
            DicomImage output = null;

            try
            {
                // The 16-bit grayscale builder follows the same split, driven only by the Signed
                // flag of the stream header.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap16bppGrayscaleSigned(stream);
                }
                else
                {
                    output = CreateBitmap16bppGrayscaleUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom16bppGrayscale");
            }

            return output;
        }

        /// <summary>
        /// Create a 24-bpp Bitmap.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The new Dicom image.</returns>
        static DicomImage CreateBitmap24bppFormat(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom24bppFormat");
            DicomImage output = null;

            try
            {
                // Both 24-bit channel orders arrive here; the signed and unsigned variants receive
                // the stream as it is, without any channel reordering at this level.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap24bppFormatSigned(stream);
                }
                else
                {
                    output = CreateBitmap24bppFormatUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom24bppFormat");
            }

            return output;
        }

        /// <summary>
        /// Create a 32-bpp Bitmap.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The new Dicom Image.</returns>
        static DicomImage CreateBitmap32bppFormat(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom32bppFormat");
            DicomImage output = null;

            try
            {
                // The 32-bit ABGR and ARGB layouts are split only by signedness here; the alpha
                // handling is left to the chosen variant.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap32bppFormatSigned(stream);
                }
                else
                {
                    output = CreateBitmap32bppFormatUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom32bppFormat");
            }

            return output;
        }

        /// <summary>
        /// Create a 48-bpp Bitmap.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The new Dicom Image.</returns>
        static DicomImage CreateBitmap48bppFormat(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom48bppFormat");
            DicomImage output = null;

            try
            {
                // The 48-bit layouts, with 16 bits per colour component, split by the same Signed
                // flag.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap48bppFormatSigned(stream);
                }
                else
                {
                    output = CreateBitmap48bppFormatUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom48bppFormat");
            }

            return output;
        }

        /// <summary>
        /// Create a 64-bpp Bitmap.
        /// </summary>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The new Dicom Image.</returns>
        static DicomImage CreateBitmap64bppFormat(PixelDataStream stream)
        {
            Stopwatch sw = null;
            sw = StartTimer("BitmapFrom64bppFormat");
            DicomImage output = null;

            try
            {
                // The 64-bit layouts, with 16 bits per component including alpha, take the last
                // signed/unsigned split in this dispatcher.
                if (stream.PixelDataInfo.Signed)
                {
                    output = CreateBitmap64bppFormatSigned(stream);
                }
                else
                {
                    output = CreateBitmap64bppFormatUnsigned(stream);
                }
            }
            finally
            {
                StopTimer(sw, "BitmapFrom64bppFormat");
            }

            return output;
        }
    }
}
