/*
 * Resizes 8-bit, 16-bit and 24-bit images by copying, for each output pixel, the source pixel
 * picked by a precomputed lookup. Every sampling hook first calls CreatePixelMap, which rebuilds
 * the shared cols and rows arrays for the current rectangle and output size. The hook then walks
 * the output in row order, writing through a pointer that only moves forward. Enlarging and
 * shrinking run the same code, and the signed flag is not needed because samples are copied
 * unchanged.
 */
using System;
using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    internal class NearestNeighborInterpolator : Interpolator
    {
        /// <summary>
        /// Source column and row for each output column and row, already offset by the rectangle
        /// origin. They are replaced on every call, so they hold only the most recent mapping.
        /// </summary>
        private int[] cols;
        private int[] rows;

        internal NearestNeighborInterpolator()
            : base()
        {
        }

        /// <summary>
        /// Reads the managed array directly. Only the output is accessed through a pointer.
        /// </summary>
        protected override void SubSample8(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            // Must run first, because the loops below index cols and rows by output position.
            CreatePixelMap(srcRect, newImageSize);

            unsafe
            {
                byte* buf = (byte*)(void*)newImage;
                byte* destPtr = buf;

                for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                {
                    int srcRow = rows[destRow];

                    for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                    {
                        *destPtr++ = image[srcRow * imageSize.Width + cols[destCol]];
                    }
                }
            }
        }

        protected override void SuperSample8(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            CreatePixelMap(srcRect, newImageSize);

            unsafe
            {
                byte* buf = (byte*)(void*)newImage;
                byte* destPtr = buf;

                for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                {
                    int srcRow = rows[destRow];

                    for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                    {
                        *destPtr++ = image[srcRow * imageSize.Width + cols[destCol]];
                    }
                }
            }
        }

        /// <summary>
        /// Pins the source so it can be read as 16-bit samples; source indices count pixels, not
        /// bytes.
        /// </summary>
        protected override void SubSample16(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            CreatePixelMap(srcRect, newImageSize);

            
            {
                unsafe
                {
                    fixed (byte* img = image)
                    {
                        ushort* srcPtr = (ushort*)img;
                        ushort* buf = (ushort*)(void*)newImage;
                        ushort* destPtr = buf;

                        for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                        {
                            int srcRow = rows[destRow];

                            for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                            {
                                *destPtr++ = srcPtr[srcRow * imageSize.Width + cols[destCol]];
                            }
                        }
                    }
                }
            }
        }

        protected override void SuperSample16(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            CreatePixelMap(srcRect, newImageSize);

            unsafe
            {
                fixed (byte* img = image)
                {
                    ushort* srcPtr = (ushort*)img;
                    ushort* buf = (ushort*)(void*)newImage;
                    ushort* destPtr = buf;

                    for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                    {
                        int srcRow = rows[destRow];

                        for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                        {
                            *destPtr++ = srcPtr[srcRow * imageSize.Width + cols[destCol]];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies three consecutive bytes per pixel, in the same order as the source.
        /// </summary>
        protected override void SubSample24(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            CreatePixelMap(srcRect, newImageSize);
            

            unsafe
            {
                byte* buf = (byte*)(void*)newImage;
                byte* destPtr = buf;

                for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                {
                    int srcRow = rows[destRow];

                    for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                    {
                        int col = cols[destCol] * 3;
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col];
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col + 1];
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col + 2];
                    }
                }
            }
        }

        protected override void SuperSample24(byte[] image, Size imageSize, Rectangle srcRect,
            Size newImageSize, IntPtr newImage, bool signed)
        {
            CreatePixelMap(srcRect, newImageSize);
            

            unsafe
            {
                byte* buf = (byte*)(void*)newImage;
                byte* destPtr = buf;

                for (int destRow = 0; destRow < newImageSize.Height; destRow++)
                {
                    int srcRow = rows[destRow];

                    for (int destCol = 0; destCol < newImageSize.Width; destCol++)
                    {
                        int col = cols[destCol] * 3;
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col];
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col + 1];
                        *destPtr++ = image[srcRow * imageSize.Width * 3 + col + 2];
                    }
                }
            }
        }

        /// <summary>
        /// Builds the output-to-source index maps. For example, a source rectangle 101 wide
        /// starting at X = 10, scaled to 50 columns, gives scale = 100 / 50 = 2.0, so output column
        /// 49 reads source column 98 + 10 = 108.
        /// </summary>
        private void CreatePixelMap(Rectangle srcRect, Size newImageSize)
        {
            // The scale uses Width - 1, so destCol * scale stays below Width - 1 and every mapped
            // column lies inside the rectangle.
            float scale = (srcRect.Width - 1) / (float)newImageSize.Width;

            cols = new int[newImageSize.Width];

            for (int destCol = 0; destCol < newImageSize.Width; destCol++)
            {
                cols[destCol] = (int)(destCol * scale) + srcRect.X;
            }

            scale = (srcRect.Height - 1) / (float)newImageSize.Height;

            rows = new int[newImageSize.Height];

            for (int r = 0; r < newImageSize.Height; r++)
            {
                rows[r] = (int)(r * scale) + srcRect.Y;
            }
        }
    }
}
