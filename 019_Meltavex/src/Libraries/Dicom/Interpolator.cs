/*
 * Resamples a rectangle of a raw pixel buffer of 8, 16 or 24 bits per pixel into a new buffer of a
 * requested size, using one of several interchangeable resampling strategies. GetInterpolator
 * picks a strategy and caches one instance per mode, so every caller of a mode shares it.
 * StretchImage checks the source geometry, allocates and pins the output, and then chooses a path.
 * When the source rectangle and the output size match, it copies or crops directly. Otherwise it
 * hands the work to the subclass's SuperSample or SubSample hook for the pixel width, which writes
 * through a raw pointer into the pinned output.
 */
using System;
using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Subclasses supply only the six sampling hooks; buffer sizing, validation, pinning and the
    /// choice between copy, enlarge and shrink all live here.
    /// </summary>
    public abstract class Interpolator
    {
        /// <summary>
        /// Created lazily on the first request for each mode and then reused for the life of the
        /// process.
        /// </summary>
        private static Interpolator nearestNeighbor;
        private static Interpolator bilinear;
        private static Interpolator mitchell;

        /// <summary>
        /// Returns the cached instance for the mode and creates it on first use; the Bilinear mode
        /// is served by an ImageResampler.
        /// </summary>
        public static Interpolator GetInterpolator(DicomImageView.InterpolationType interpolationMode)
        {
            switch (interpolationMode)
            {
                case DicomImageView.InterpolationType.NearestNeighbor:
                    if (nearestNeighbor == null)
                        nearestNeighbor = new NearestNeighborInterpolator();
                    return nearestNeighbor;
                
                case DicomImageView.InterpolationType.Bilinear:
                    if (bilinear == null)
                        bilinear = new ImageResampler();
                    return bilinear;

                case DicomImageView.InterpolationType.Mitchell:
                    if (mitchell == null)
                        mitchell = new MitchellInterpolator();
                    return mitchell;
            }

            // Any mode not listed above gives null, so callers must check the result before using
            // it.
            return null;
        }

        /// <summary>
        /// Each hook writes newImageSize.Width * newImageSize.Height samples into newImage. The
        /// caller pins that buffer and sizes it with CalculateBufferSize.
        /// </summary>
        protected abstract void SubSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);
        protected abstract void SuperSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        protected abstract void SubSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);
        protected abstract void SuperSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        protected abstract void SubSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);
        protected abstract void SuperSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary>
        /// Rounds bits per pixel up to whole bytes. For example, 512x512 at 12 bpp gives (12 + 7) /
        /// 8 = 2 bytes per pixel, which is 524288 bytes.
        /// </summary>
        public uint CalculateBufferSize(Size destSize, int bpp)
        {
            return (uint)(destSize.Width * destSize.Height * ((bpp + 7) / 8));
        }

        /// <summary>
        /// The returned array is exactly bufferSize bytes long, and bufferSize is also passed back
        /// through the out parameter. The output buffer stays pinned while the direct copy or a
        /// subclass hook writes to it through a raw pointer.
        /// </summary>
        public unsafe byte[] StretchImage(byte[] image, Size imageSize, Rectangle srcRect,
            Size destSize, int bpp, bool signed, out uint bufferSize)
        {
            // Validation runs before any allocation, so a bad rectangle or a short buffer throws
            // without touching the output.
            ValidateSource(image, imageSize, srcRect, bpp);

            bufferSize = CalculateBufferSize(destSize, bpp);

            byte[] imageBuf = new byte[bufferSize];
            {
                fixed (byte* newImage = imageBuf)
                {
                    // The sizes match, so no resampling is needed and samples are only copied or
                    // cropped.
                    if (destSize.Width == srcRect.Width && destSize.Height == srcRect.Height)
                    {
                        // The lengths can only be equal when the rectangle covers the whole image,
                        // so one block copy is enough.
                        if (bufferSize == image.Length)
                        {
                            System.Runtime.InteropServices.Marshal.Copy(image, 0, (IntPtr)newImage, (int)bufferSize);
                        }
                        else
                        {
                            // This crops row by row. For example, with a 512-wide 8-bit image and
                            // srcRect (100, 50, 256, 256), output row 0 reads source indices
                            // 50*512+100 through 50*512+355.
                            if (bpp <= 8)
                            {
                                byte* dest = newImage;
                                int srcRow = srcRect.Y;
                                for (int row = 0; row < destSize.Height; row++)
                                {
                                    int srcCol = srcRect.X;
                                    for (int col = 0; col < destSize.Width; col++)
                                    {
                                        dest[row * destSize.Width + col] = image[srcRow * imageSize.Width + srcCol];
                                        srcCol++;
                                    }
                                    srcRow++;
                                }
                            }
                            else if (bpp <= 16)
                            {
                                // The source is pinned so it can be read as 16-bit samples, which
                                // makes indices count pixels rather than bytes.
                                fixed (byte* img = image)
                                {
                                    byte* dest = newImage;
                                    ushort* img2 = (ushort*)img;
                                    ushort* dest2 = (ushort*)dest;
                                    int srcRow = srcRect.Y;
                                    for (int row = 0; row < destSize.Height; row++)
                                    {
                                        int srcCol = srcRect.X;
                                        for (int col = 0; col < destSize.Width; col++)
                                        {
                                            dest2[row * destSize.Width + col] = img2[srcRow * imageSize.Width + srcCol];
                                            srcCol++;
                                        }
                                        srcRow++;
                                    }
                                }
                            }
                            else if (bpp <= 24)
                            {
                                // Each pixel spans three consecutive bytes, so the row and column
                                // offsets are multiplied by 3.
                                byte* dest = newImage;
                                int srcRow = srcRect.Y;
                                for (int row = 0; row < destSize.Height; row++)
                                {
                                    int srcCol = srcRect.X;
                                    for (int col = 0; col < destSize.Width; col++)
                                    {
                                        int destCol = col * 3;
                                        int srcCol2 = srcCol * 3;
                                        dest[row * destSize.Width * 3 + destCol] = image[srcRow * imageSize.Width * 3 + srcCol2];
                                        dest[row * destSize.Width * 3 + destCol + 1] = image[srcRow * imageSize.Width * 3 + srcCol2 + 1];
                                        dest[row * destSize.Width * 3 + destCol + 2] = image[srcRow * imageSize.Width * 3 + srcCol2 + 2];
                                        srcCol++;
                                    }
                                    srcRow++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // If either dimension grows, the enlarging hook runs, even when the other
                        // dimension shrinks.
                        if (destSize.Width > srcRect.Width || destSize.Height > srcRect.Height)  //  Enlarging
                        {
                            if (bpp <= 8)
                            {
                                SuperSample8(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                            else if (bpp <= 16)
                            {
                                SuperSample16(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                            else if (bpp <= 24)
                            {
                                SuperSample24(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                        }
                        else                        //  Decimating
                        {
                            // This branch is reached only when neither dimension is larger and at
                            // least one is smaller.
                            if (bpp <= 8)
                            {
                                SubSample8(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                            else if (bpp <= 16)
                            {
                                SubSample16(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                            else if (bpp <= 24)
                            {
                                SubSample24(image, imageSize, srcRect, destSize, (IntPtr)newImage, signed);
                            }
                        }
                    }
                }
            }
            // For bpp above 24 none of the branches runs, and the zero-filled buffer is returned.
            return imageBuf;
        }

        /// <summary>
        /// Checks that the rectangle lies inside the image and that the buffer holds at least Width
        /// * Height * bytesPerPixel bytes; longer buffers are accepted.
        /// </summary>
        private static void ValidateSource(byte[] image, Size imageSize, Rectangle srcRect, int bpp)
        {
            if (imageSize.Width < 0 || imageSize.Height < 0)
                throw new ArgumentOutOfRangeException("imageSize");

            // The sums are computed as long, so a large X + Width cannot overflow int and slip
            // past the bound check.
            if (srcRect.X < 0 || srcRect.Y < 0 || srcRect.Width < 0 || srcRect.Height < 0 ||
                (long)srcRect.X + srcRect.Width > imageSize.Width ||
                (long)srcRect.Y + srcRect.Height > imageSize.Height)
                throw new ArgumentOutOfRangeException("srcRect");

            // This uses the same byte-per-pixel rounding as CalculateBufferSize. For example,
            // 256x256 at 16 bpp requires 131072 bytes.
            long required = (long)imageSize.Width * imageSize.Height * ((bpp + 7) / 8);
            if (image.Length < required)
                throw new ArgumentException("Pixel buffer is smaller than the image size.", "image");
        }
    }
}
