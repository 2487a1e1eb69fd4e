using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Common.DicomImaging.Imaging.Filters;
using System.Diagnostics;

namespace Meltavex.Common.DicomImaging.Imaging
{
    public static partial class DicomPixelDataConverter
    {
        /// <summary>
        /// MemCpy: Copy a block of memory to another place.
        /// </summary>
        /// <param name="destination">Destination pointer.</param>
        /// <param name="source">Source pointer.</param>
        /// <param name="size">Size to copy.</param>
        /// <returns>Destination pointer.</returns>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy")]
        private extern static IntPtr MemCpy(IntPtr destination, IntPtr source, int size);

        /// <summary>
        /// Ensure a pixel buffer holds at least the number of bytes described by the pixel-data header.
        /// </summary>
        /// <param name="buffer">The pixel buffer.</param>
        /// <param name="required">The number of bytes required.</param>
        private static void EnsureBufferLength(byte[] buffer, long required)
        {
            if (buffer == null || buffer.LongLength < required)
            {
                throw new DicomDataException("Pixel-data not formatted properly.",
                   DicomDataExceptionErrorCodes.ImageIODataError);
            }
        }

        static byte Byte(byte a, byte b, byte c)
        {
            return (byte)(a * 0.299f + b * 0.587f + c * 0.114f);
        }

        static ushort UInt16(ushort a, ushort b, ushort c)
        {
            return (ushort)(a * 0.299f + b * 0.587f + c * 0.114f);
        }
        
        /// <summary>
        /// Create a StopWatch object to use to time code.
        /// </summary>
        static System.Diagnostics.Stopwatch StartTimer(string perfLabel)
        {
#if DEBUG
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            return sw;
#endif
            return null;
        }

        /// <summary>
        /// Complete timing do some code.
        /// </summary>
        static void StopTimer(System.Diagnostics.Stopwatch sw, string perfLabel)
        {}

        /// <summary>
        /// Parse a native dicom format PixelDataStream. If the dicom image is a single plane image, e.g.
        /// MONOCHROME2, the function returns a PixelDataStream. If the image comprises multiple planes,
        /// e.g. RGB, the function returns a PixelDataStream consisting of samples from each plane. I.e
        /// the planes are merged into a single raster.
        /// </summary>
        /// <param name="stream">The dicom format pixel data.</param>
        /// <param name="filters">An optional set of filters to apply to the pixel-data.</param>
        /// <returns>The bitmap stream.</returns>
        public static PixelDataStream PixelStreamFromUncompressedNativeDicomPixelStream(PixelDataStream stream, IPixelDataFilter filters)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // ensure native uncompressed pixel-data.
            if (stream.IsUncompressedNativeDicomStream == false)
            {
                throw new DicomDataException(
                    String.Format("Pixel-data not in uncompressed native DICOM format: {0}", stream.PixelDataInfo.PixelDataFormat.ToString()),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = null;
            sw = StartTimer("PixelStreamFromNativeDicomPixelStream");
            PixelDataStream output = null;

            try
            {
                if (stream.PixelDataInfo.SamplesPerPixel == 1)
                {
                    output = PixelStreamFromNativeDicomSinglePlanePixelData(stream, filters);
                }
                else
                {
                    output = PixelStreamFromNativeDicomMultiplanePixelData(stream, filters);
                }
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromNativeDicomPixelStream");
            }

            return output;
        }

        /// <summary>
        /// Create an output bitmap file.
        /// </summary>
        /// <param name="stream">The intermediate pixel-data (e.g. 8/24/32-bit RGB).</param>
        /// <returns>A Dicom Image containing the bitmap.</returns>
        public static DicomImage BitmapFromPixelStream(PixelDataStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // ensure uncompressed, native stream
            if (stream.IsCompressed)
            {
                throw new DicomDataException(
                    String.Format("Unable to create bitmap from compressed stream: {0}.", stream.PixelDataInfo.PixelDataFormat.ToString()),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }
            else if (stream.IsUncompressedNativeDicomStream)
            {
                throw new DicomDataException(
                    String.Format("Unable to create bitmap from native Dicom stream: {0}.", stream.PixelDataInfo.PixelDataFormat.ToString()),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = null;
            sw = StartTimer("BitmapFromPixelStream");
            DicomImage bitmap = null;

            try
            {
                bitmap = CreateBitmap(stream);
            }
            finally
            {
                StopTimer(sw, "BitmapFromPixelStream");
            }

            // return the bitmap
            return bitmap;
        }

        /// <summary>
        /// Creates a pixel data array from a bitmap. Intended to be used to convert
        /// a raster graphics format such as bmp, png, jpeg and tiff for import into Dicom.
        /// </summary>
        /// <param name="bitmap">The bitmap to process.</param>
        /// <returns>Returns a byte array containing the extracted pixel-data.</returns>
        public static PixelDataStream PixelStreamFromBitmap(DicomImage bitmap)
        {
            // validate parameter
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            Stopwatch sw = null;
            sw = StartTimer("PixelStreamFromBitmap");
            PixelDataStream output = null;

            try
            {
                output = ExtractPixelStreamFromBitmap(bitmap);
            }
            finally
            {
                StopTimer(sw, "PixelStreamFromBitmap");
            }

            // return the new pixels
            return output;
        }

        /// <summary>
        /// Creates a pixel data array from an arbitrary stream. The ouput of this function should subsequently
        /// be serialized as a native dicom stream to a Dicom Image file that then references this stream.
        /// </summary>
        /// <param name="iod">The pixel-module describing the native dicom format.</param>
        /// <param name="stream">The pixel-data stream to process into a native dicom format.</param>
        /// <returns>Returns a byte array containing the extracted pixel-data.</returns>
        public static PixelDataStream PixelStreamToUncompressedNativeDicomPixelStream(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            // validate parameter
            if (iod == null)
            {
                throw new ArgumentNullException("iod");
            }

            // ensure uncompressed, native stream
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            else if (stream.IsNativeDicomStream)
            {
                throw new DicomDataException(
                    String.Format("Unable to format a native Dicom stream: {0}.", stream.PixelDataInfo.PixelDataFormat),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            // ensure photometric interpretation
            if ((iod.PhotometricInterpretation != "MONOCHROME1") &&
                (iod.PhotometricInterpretation != "MONOCHROME2") &&
                (iod.PhotometricInterpretation != "RGB"))
            {
                throw new DicomDataException(
                    String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                    DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            Stopwatch sw = null;
            sw = StartTimer("PixelStreamToNativeDicomPixelStream");
            PixelDataStream output = null;

            try
            {
                output = ProcessM1M2RGBPixelStream(iod, stream);
            }
            finally
            {
                StopTimer(sw, "PixelStreamToNativeDicomPixelStream");
            }

            return output;
        }

        /// <summary>
        /// Create a new pixel-data stream from the original dicom format stream.
        /// </summary>
        /// <param name="stream">The Dicom pixel data stream.</param>
        /// <param name="format">The new pixel-formart.</param>
        /// <returns>The converted pixel-stream.</returns>
        public static PixelDataStream TransformPixelStream(PixelDataStream stream, PixelDataFormat format)
        {
            // validate parameter
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // ensure uncompressed, native stream
            if (stream.IsCompressed)
            {
                throw new DicomDataException(
                    String.Format("Unable to format a compressed stream: {0}.", stream.PixelDataInfo.PixelDataFormat),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }
            else if (stream.IsUncompressedNativeDicomStream)
            {
                throw new DicomDataException(
                    String.Format("Unable to format a native Dicom stream: {0}.", stream.PixelDataInfo.PixelDataFormat),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = null;
            sw = StartTimer("TransformPixelStream");
            PixelDataStream output = null;

            stream.Position = 0;

            try
            {
                // division of labor
                if (stream.PixelDataInfo.PixelDataFormat == format)
                {
                    // N.B. this is really two operations as signed-unsigned is not an output DicomFormat
                    // but is separated as the signed-unsigned path is shared with other conversion paths
                    // where the input dicom format is also signed and the output dicom format is not.
                    if (stream.PixelDataInfo.Signed)
                    {
                        output = new SignedToUnsignedPixelDataFilter().Apply(stream);
                    }
                    else
                    {
                        output = stream.Clone();
                    }

                    output.Position = 0;
                }
                else if (stream.PixelDataInfo.Signed)
                {
                    output = ConvertSignedPixelStream(stream, format);
                }
                else
                {
                    output = ConvertUnsignedPixelStream(stream, format);
                }
            }
            finally
            {
                StopTimer(sw, "TransformPixelStream");
            }

            return output;
        }

        /// <summary>
        /// Extract a PixelDataStream from a bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>A PixelDataStream containing the pixel-data.</returns>
        static PixelDataStream ExtractPixelStreamFromBitmap(DicomImage bitmap)
        {
            Stopwatch sw = null;
            sw = StartTimer("ExtractPixelStreamFromBitmap");
            PixelDataStream output = null;

            try
            {
                PixelFormat format = bitmap.PixelFormat;

                switch (format)
                {
                    case PixelFormat.Format24bppRgb:
                    case PixelFormat.Format16bppGrayScale:
                    case PixelFormat.Format48bppRgb:
                    case PixelFormat.Format32bppArgb:
                    case PixelFormat.Format64bppArgb:
                        {
                            output = ExractFormatNonIndexedPixelStreamFromBitmap(bitmap);
                            break;
                        }
                    case PixelFormat.Format8bppIndexed:
                        {
                            output = ExractFormat8bppIndexedPixelStreamFromBitmap(bitmap);
                            break;
                        }
                    default:
                        {
                            throw new DicomDataException(
                                string.Format("Unsupported pixel-format: {0}.", bitmap.PixelFormat.ToString()),
                                DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                }
           }
            finally
            {
                StopTimer(sw, "ExtractPixelStreamFromBitmap");
            }

            return output;
        }

        /// <summary>
        /// Extract a PixelDataStream from a non-indexed bitmap-format.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>A PixelDataStream containing the pixel-data.</returns>
        static unsafe PixelDataStream ExractFormatNonIndexedPixelStreamFromBitmap(DicomImage bitmap)
        {
            if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                throw new DicomDataException(
                    String.Format("Invalid PixelDataFormat: {0}.", bitmap.PixelFormat.ToString()),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = null;
            sw = StartTimer("ExtractPixelStreamFromNonIndexedFormat");
            BitmapData bmpData = null;
            PixelDataStream output = null;

            // access the bitmap for writing
            uint columns = (uint)bitmap.Width;
            uint rows = (uint)bitmap.Height;
            uint bytesPerPixel = (uint)PixelDataInfo.GetBytesPerPixelFromPixelDataFormat((PixelDataFormat)bitmap.PixelFormat);
            uint size = rows * bytesPerPixel;

            try
            {
                PixelDataFormat pdf = PixelDataFormat.Unknown;

                switch (bitmap.PixelFormat)
                {
                    case PixelFormat.Format16bppGrayScale:
                        pdf = PixelDataFormat.Format16bppGrayScale;
                        break;

                    case PixelFormat.Format24bppRgb:
                        pdf = PixelDataFormat.Format24bppBgr;
                        break;

                    case PixelFormat.Format32bppArgb:
                        pdf = PixelDataFormat.Format32bppAbgr;
                        break;

                    case PixelFormat.Format48bppRgb:
                        pdf = PixelDataFormat.Format48bppBgr;
                        break;

                    case PixelFormat.Format64bppArgb:
                        pdf = PixelDataFormat.Format64bppAbgr;
                        break;
                        
                    default:
                        throw new DicomDataException(
                            String.Format("Invalid PixelDataFormat: {0}.", bitmap.PixelFormat.ToString()),
                            DicomDataExceptionErrorCodes.ImageIODataError);
                }

                // setup the new stream
                output = new PixelDataStream(columns, rows, pdf);
                output.SetLength((long)(size * columns));
                Rectangle rect = new Rectangle(0, 0, (int)rows, (int)columns);
                bmpData = bitmap.LockBits(rect,
                    ImageLockMode.ReadOnly, bitmap.PixelFormat);
                uint offset = (uint)bmpData.Stride;

                // access the bitmap data
                byte* scan0 = (byte*)(void*)bmpData.Scan0;

                fixed (byte* output0 = output.GetBuffer())
                {
                    byte* outputPtr = output0;

                    for (int j = 0; j < columns; j++)
                    {
                        MemCpy((IntPtr)outputPtr, (IntPtr)scan0, (int)size);
                        scan0 += offset;
                        outputPtr += size;
                    }
                }

                // misc. output fields
                output.Position = 0;

                switch (output.PixelDataInfo.PixelDataFormat)
                {
                    case PixelDataFormat.Format8bppGrayScale:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 1;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                        break;

                    case PixelDataFormat.Format16bppGrayScale:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 1;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                        break;

                    case PixelDataFormat.Format24bppBgr:            
                    case PixelDataFormat.Format24bppRgb:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 3;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "RGB";
                        break;

                    case PixelDataFormat.Format32bppAbgr:
                    case PixelDataFormat.Format32bppArgb:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 4;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                        break;

                    case PixelDataFormat.Format48bppBgr:            
                    case PixelDataFormat.Format48bppRgb:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 3;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "RGB";
                        break;

                    case PixelDataFormat.Format64bppAbgr:
                    case PixelDataFormat.Format64bppArgb:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 4;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                        break;

                    default:
                        throw new DicomDataException(
                            String.Format("Unsupported output PixelDataFormat: {0}.", output.PixelDataInfo.PixelDataFormat.ToString()),
                            DicomDataExceptionErrorCodes.ImageIODataError);
                }
            }
            finally
            {
                if (bmpData != null)
                {
                    bitmap.UnlockBits(bmpData);
                }

                StopTimer(sw, "ExtractPixelStreamFromNonIndexedFormat");
            }

            return output;
        }

        /// <summary>
        /// Extract a PixelDataStream from an 8-bit indexed bitmap-format.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>A PixelDataStream containing the pixel-data.</returns>
        static unsafe PixelDataStream ExractFormat8bppIndexedPixelStreamFromBitmap(DicomImage bitmap)
        {
            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new DicomDataException(
                    String.Format("Invalid PixelDataFormat: {0}.", bitmap.PixelFormat.ToString()),
                    DicomDataExceptionErrorCodes.ImageIODataError);
            }

            Stopwatch sw = null;
            sw = StartTimer("ExractFormat8bppIndexed");
            BitmapData bmpData = null;
            PixelDataStream output = null;

            // access the bitmap for writing
            uint columns = (uint)bitmap.Width;
            uint rows = (uint)bitmap.Height;

            try
            {
                // check out to see if this is a grayscale bitmap
                bool bWin32Format8bppGrayscale = true;

                for (int c = 0; c < bitmap.Palette.Entries.Length; c++)
                {
                    Color color = bitmap.Palette.Entries[c];

                    if ((color.R != color.G) || (color.R != color.B))
                    {
                        bWin32Format8bppGrayscale = false;
                        break;
                    }
                }

                PixelDataFormat pdf = (bWin32Format8bppGrayscale ? PixelDataFormat.Format8bppGrayScale : PixelDataFormat.Format24bppRgb);
                uint bytesPerPixel = PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(pdf);
                uint size = rows * bytesPerPixel;

                // setup the new stream
                output = new PixelDataStream(columns, rows, pdf); 
                output.SetLength((long)(size * columns));
                Rectangle rect = new Rectangle(0, 0, (int)rows, (int)columns);
                bmpData = bitmap.LockBits(rect,
                    ImageLockMode.ReadOnly, bitmap.PixelFormat);
                long offset = bmpData.Stride;

                // access the bitmap data
                byte* srcPtr = (byte*)(void*)bmpData.Scan0;

                fixed (byte* output0 = output.GetBuffer())
                {
                    byte* outputPtr = output0;

                    if (bWin32Format8bppGrayscale)
                    {
                        for (int columnIndex = 0; columnIndex < columns; columnIndex++)
                        {
                            for (int rowIndex = 0; rowIndex < rows; rowIndex++)
                            {
                                *outputPtr = bitmap.Palette.Entries[*srcPtr++].R;
                                outputPtr++;
                            }
                            srcPtr += bmpData.Stride - rows;
                        }
                    }
                    else
                    {
                        for (int columnIndex = 0; columnIndex < columns; columnIndex++)
                        {
                            for (int rowIndex = 0; rowIndex < rows; rowIndex++)
                            {
                                Color rgb = bitmap.Palette.Entries[*srcPtr++];
                                outputPtr[0] = rgb.R;
                                outputPtr[1] = rgb.G;
                                outputPtr[2] = rgb.B;

                                outputPtr += bytesPerPixel;
                            }
                            srcPtr += bmpData.Stride - rows;
                        }
                    }
                }

                // misc. output fields
                output.Position = 0;

                switch (output.PixelDataInfo.PixelDataFormat)
                {
                    case PixelDataFormat.Format8bppGrayScale:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 1;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                        break;

                    case PixelDataFormat.Format16bppGrayScale:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 1;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                        break;

                    case PixelDataFormat.Format24bppBgr:            
                    case PixelDataFormat.Format24bppRgb:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 3;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "RGB";
                        break;

                    case PixelDataFormat.Format32bppAbgr:
                    case PixelDataFormat.Format32bppArgb:
                        output.PixelDataInfo.BitsAllocated = 8;
                        output.PixelDataInfo.BitsStored = 8;
                        output.PixelDataInfo.HighBit = 7;
                        output.PixelDataInfo.SamplesPerPixel = 4;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                        break;

                    case PixelDataFormat.Format48bppBgr:            
                    case PixelDataFormat.Format48bppRgb:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 3;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "RGB";
                        break;

                    case PixelDataFormat.Format64bppAbgr:
                    case PixelDataFormat.Format64bppArgb:
                        output.PixelDataInfo.BitsAllocated = 16;
                        output.PixelDataInfo.BitsStored = 16;
                        output.PixelDataInfo.HighBit = 15;
                        output.PixelDataInfo.SamplesPerPixel = 4;
                        output.PixelDataInfo.Signed = false;
                        output.PixelDataInfo.PlanarConfigurationByPixel = true;
                        output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                        break;

                    default:
                        throw new DicomDataException(
                            String.Format("Unsupported output PixelDataFormat: {0}.", output.PixelDataInfo.PixelDataFormat.ToString()),
                            DicomDataExceptionErrorCodes.ImageIODataError);
                }
            }
            finally
            {
                if (bmpData != null)
                {
                    bitmap.UnlockBits(bmpData);
                }

                StopTimer(sw, "ExractFormat8bppIndexed");
            }

            return output;
        }
    }
}
