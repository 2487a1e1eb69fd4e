/*
 * Defines the resampling contract for DICOM pixel buffers. GetInterpolator hands out one lazily
 * created, cached instance per interpolation mode. StretchImage allocates the destination buffer
 * from the destination size and bytes per pixel, then pins it. It copies the source rectangle
 * directly when no scaling is needed, and otherwise dispatches by bit depth to the abstract
 * SuperSample or SubSample methods that subclasses implement. Those methods receive a pointer into
 * the pinned buffer and fill it, and the buffer is returned once they finish.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary> Abstract base class for image interpolators </summary>
    public abstract class Interpolator
    {
        #region Member Data

        // nearest neighbor interpolator
        private static Interpolator nearestNeighbor;

        // bilinear interpolator
        private static Interpolator bilinear;

        // mitchell interpolator
        private static Interpolator mitchell;

        #endregion

        /// <summary> Get the current interpolator based on arguments </summary>
        public static Interpolator GetInterpolator(DicomImageView.InterpolationType interpolationMode)
        {
            // Each mode's instance is created on first request and cached in its static field, so
            // later calls return the same object.
            switch (interpolationMode)
            {
                case DicomImageView.InterpolationType.NearestNeighbor:

                    if (nearestNeighbor == null)
                    {
                        nearestNeighbor = new NearestNeighborInterpolator();
                    }
                    return nearestNeighbor;

                case DicomImageView.InterpolationType.Bilinear:

                    if (bilinear == null)
                    {
                        bilinear = new BilinearInterpolator();
                    }
                    return bilinear;

                case DicomImageView.InterpolationType.Mitchell:

                    if (mitchell == null)
                    {
                        mitchell = new MitchellInterpolator();
                    }
                    return mitchell;
            }

            // Any mode not handled above yields null, so callers must check the result.
            return null;
        }

        /// <summary> Get the bufer size for the resized image </summary>
        public uint CalculateBufferSize(Size destSize, int bpp)
        {
            // Bytes per pixel are bpp rounded up to whole bytes: 512 × 512 at 12 bpp gives (12 +
            // 7) / 8 = 2, so 524288 bytes; 24 bpp gives 3 bytes per pixel.
            return (uint)(destSize.Width * destSize.Height * ((bpp + 7) / 8));
        }

        /// <summary> Perform image stretching based on the given arguments </summary>
        public unsafe byte[] StretchImage(byte[] image, Size imageSize, Rectangle srcRect, Size destSize, int bpp, bool signed, out uint bufferSize)
        {
            // The size is also handed back through bufferSize so callers know the valid length.
            bufferSize = CalculateBufferSize(destSize, bpp);

            // allocate buffer for subsampled image
            byte[] newImageBuffer = new byte[bufferSize];

            // The new buffer is pinned for the whole method so the subclass methods can write
            // through the raw pointer.
            fixed (byte* pNew = newImageBuffer)
            {
                // copy data if no scaling needed
                if ((destSize.Width == srcRect.Width) && (destSize.Height == srcRect.Height))
                {
                    // Fast... no stretching or interpolation
                    if ((uint)image.LongLength == bufferSize)
                    {
                        // When the whole source array is exactly the output size, it is copied
                        // verbatim regardless of srcRect; e.g. a 256 × 256 8-bit image with a 256
                        // × 256 rectangle copies all 65536 bytes.
                        Marshal.Copy(image, 0, new IntPtr(pNew), (int)bufferSize);
                    }
                    else if (bpp <= 8)   // subarray
                    {
                        // Otherwise the rectangle is cropped row by row: j walks source rows from
                        // srcRect.Y and k walks columns from srcRect.X.
                        byte* pNewImage = pNew;
                        int j = srcRect.Y;
                        for (int i = 0; i < destSize.Height; i++)
                        {
                            int k = srcRect.X;
                            for (int u = 0; u < destSize.Width; u++)
                            {
                                pNewImage[i * destSize.Width + u] = image[j * imageSize.Width + k];
                                k++;
                            }
                            j++;
                        }
                    }
                    else if (bpp <= 16)     // sub array is 16 bit images
                    {
                        // The first and last source samples are checked against the 16-bit sample
                        // count before the unchecked pointer reads; e.g. image width 512, srcRect
                        // at (10, 20) and output 100 × 50 need samples 10250 through 35437.
                        if (destSize.Width > 0 && destSize.Height > 0)
                        {
                            long firstIndex = (long)srcRect.Y * imageSize.Width + srcRect.X;
                            long lastIndex = ((long)srcRect.Y + destSize.Height - 1) * imageSize.Width + srcRect.X + destSize.Width - 1;
                            if (imageSize.Width < 0 || firstIndex < 0 || lastIndex >= image.LongLength / 2)
                                throw new IndexOutOfRangeException("Source rectangle exceeds the image data");
                        }

                        // The source is pinned and both buffers are read as 16-bit samples, so
                        // indices count samples, not bytes.
                        fixed (byte* oldPtr = image)
                        {
                            byte* pNewImage = pNew;
                            ushort* oldImage = (ushort*)oldPtr;
                            ushort* newImage = (ushort*)pNewImage;
                            int j = srcRect.Y;
                            for (int i = 0; i < destSize.Height; i++)
                            {
                                int k = srcRect.X;
                                for (int u = 0; u < destSize.Width; u++)
                                {
                                    newImage[i * destSize.Width + u] = oldImage[j * imageSize.Width + k];
                                    k++;
                                }
                                j++;
                            }
                        }
                    }
                    else if (bpp <= 24)    // Color
                    {
                        // Copy subimage to pNew;
                        byte* pNewImage = pNew;
                        // The color crop copies three bytes per pixel in their stored order.
                        int j = srcRect.Y;
                        for (int i = 0; i < destSize.Height; i++)
                        {
                            int k = srcRect.X;
                            for (int u = 0; u < destSize.Width; u++)
                            {
                                int index = u * 3;
                                int Koffset = k * 3;
                                // Blue
                                pNewImage[i * destSize.Width * 3 + index] = image[j * imageSize.Width * 3 + Koffset];
                                // Green
                                pNewImage[i * destSize.Width * 3 + index + 1] = image[j * imageSize.Width * 3 + Koffset + 1];
                                // Red
                                pNewImage[i * destSize.Width * 3 + index + 2] = image[j * imageSize.Width * 3 + Koffset + 2];
                                k++;
                            }
                            j++;
                        }
                    }

                }
                else if (destSize.Width > srcRect.Width || destSize.Height > srcRect.Height)
                {
                    // Upsampling is chosen when either dimension grows, even if the other shrinks;
                    // e.g. 100 × 100 to 200 × 50 supersamples.
                    if (bpp <= 8)     // no interpolation, 8 bit resize
                    {
                        // The signed flag is passed only to the resampling methods; the direct
                        // copy paths move raw samples.
                        SuperSample8(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                    else if (bpp <= 16)  // no interpolation, 16 bit resize
                    {
                        SuperSample16(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                    else if (bpp <= 24)  // no interpolation, color
                    {
                        SuperSample24(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                }
                else
                {
                    // Reached only when neither dimension grows and the two are not both equal, so
                    // at least one shrinks.
                    if (bpp <= 8)
                    {
                        SubSample8(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                    else if (bpp <= 16)  // 16 bit resize
                    {
                        SubSample16(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                    else if (bpp <= 24)  // color
                    {
                        SubSample24(image, imageSize, srcRect, destSize, new IntPtr(pNew), signed);
                    }
                }
            }

            // For bpp above 24 no branch runs, and the zero-filled buffer is returned as
            // allocated.
            return (newImageBuffer);
        }

        /// <summary> Perform resizing of an 8 bit image by subsampling </summary>
        protected abstract void SubSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary> Perform resizing of an 8 bit image by supersampling </summary>
        protected abstract void SuperSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary> Perform resizing of an 16 bit image by subsampling </summary>
        protected abstract void SubSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary> Perform resizing of an 16 bit image by supersampling </summary>
        protected abstract void SuperSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary> Perform resizing of a 24 bit image by subsampling </summary>
        protected abstract void SubSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

        /// <summary> Perform resizing of a 24 bit image by supersampling </summary>
        protected abstract void SuperSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed);

    }
}
