/*
 * Resizes a rectangle of an 8-bit, 16-bit or 24-bit interleaved pixel buffer into a packed
 * destination buffer through the Interpolator overrides. Reduction averages every source pixel
 * that falls into each destination cell: it walks source rows in order, accumulating integer sums
 * per destination column until the running vertical position moves on to the next destination row.
 * Enlargement first builds, per axis, a map of source index and fractional weight, then blends the
 * four neighbouring source pixels for each destination pixel. Signed data is read through sbyte or
 * short pointers so negative samples average and blend with their sign. The 16- and 24-bit
 * reductions keep their per-cell sample counts inside the destination row itself before
 * overwriting them with the averages.
 */
using System;
using System.Drawing;
namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Every method writes newImageSize.Width by newImageSize.Height pixels back to back with no
    /// row padding, and reads source rows imageSize.Width pixels apart, so srcRect is expected to
    /// lie inside imageSize.
    /// </summary>
    internal class BilinearInterpolator : Interpolator
    {
        internal BilinearInterpolator() : base() { }

        #region Interpolation

        /// <summary>
        /// Reduce an 8 Bit image.
        /// </summary>
        /// <param name="image">The image to reduce.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SubSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // Pinning the managed array keeps the garbage collector from moving it while raw
            // pointers into it are in use; the pointers are only valid inside this block.
            fixed (byte* pImage = image)
            {
                // Add up points.
                int[] sums = new int[newImageSize.Width];
                // sums and divs are indexed by destination column and reused for every destination
                // row; divs counts the source pixels actually added to each column, so the average
                // divides by the real count rather than an assumed block size.
                int[] divs = new int[newImageSize.Width];

                // Steps are destination size over source size, so when reducing each source column
                // advances x by less than one and neighbouring columns truncate to the same
                // destination column. Example: source width 4 into width 2 gives xStep 0.5, and
                // columns map to 0, 0, 1, 1.
                float xStep = ((float)newImageSize.Width / (float)srcRect.Width);
                float yStep = ((float)newImageSize.Height / (float)srcRect.Height);
                float x;
                float y = 0;
                int row = srcRect.Y;

                if (signed)
                {
                    // srcRow points at the start of the rectangle's first source row; columns are
                    // then indexed absolutely from srcRect.X, so the horizontal offset needs no
                    // pointer adjustment.
                    sbyte* srcRow = (sbyte*)pImage + (row * imageSize.Width);
                    sbyte* dstRow = (sbyte*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        // clear the sum and div arrays.
                        for (int i = 0; i < sums.Length; i++)
                        {
                            sums[i] = 0;
                            divs[i] = 0;
                        }

                        // Consumes source rows while the running y still truncates to the current
                        // destination row. With source height 4 into 2, yStep is 0.5: dstY 0 takes
                        // the rows at y 0 and 0.5 and stops when y reaches 1.0, leaving the next
                        // two rows for dstY 1. The row test stops the walk at the rectangle's
                        // bottom.
                        while (dstY == (int)y && row < srcRect.Bottom)
                        {
                            // pre-cache
                            int col = srcRect.X;
                            sbyte tmp = srcRow[col];
                            tmp = srcRow[(col + srcRect.Right) / 2];

                            x = 0;
                            for (; col < srcRect.Right; col++)
                            {
                                int dest = (int)x;
                                // Samples are widened to int before summing, so a block of many
                                // values neither wraps nor loses its sign.
                                sums[dest] += srcRow[col];
                                divs[dest]++;
                                x += xStep;
                            }
                            y += yStep;
                            row++;
                            srcRow += imageSize.Width;
                        }

                        // A destination row that received no source rows keeps whatever the buffer
                        // held. Column 0 gets a sample from every source row because x restarts at
                        // 0, and when reducing x moves by at most 1, so every column before the
                        // last is filled once column 0 is; the last column is tested alone because
                        // the summed float steps can stop just short of it.
                        if (divs[0] != 0)
                        {
                            int dstX = 0;
                            for (; dstX < newImageSize.Width - 1; dstX++)
                            {
                                // Integer division truncates toward zero: a sum of 7 over 2
                                // samples gives 3, and a signed sum of -7 over 2 gives -3.
                                dstRow[dstX] = (sbyte)(sums[dstX] / divs[dstX]);
                            }
                            if (divs[dstX] != 0)
                            {
                                dstRow[dstX] = (sbyte)(sums[dstX] / divs[dstX]);
                            }
                        }
                        // Destination rows are packed, so the next row starts newImageSize.Width
                        // samples later.
                        dstRow += newImageSize.Width;
                    }
                }
                else
                {
                    // The unsigned branch repeats the same walk through byte pointers, so values
                    // from 128 to 255 average as large positives.
                    byte* srcRow = pImage + (row * imageSize.Width);
                    byte* dstRow = (byte*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        // clear the sum and div arrays.
                        for (int i = 0; i < sums.Length; i++)
                        {
                            sums[i] = 0;
                            divs[i] = 0;
                        }

                        while (dstY == (int)y && row < srcRect.Bottom)
                        {
                            // pre-cache
                            int col = srcRect.X;
                            byte tmp = srcRow[col];
                            tmp = srcRow[(col + srcRect.Right) / 2];

                            x = 0;
                            for (; col < srcRect.Right; col++)
                            {
                                int dest = (int)x;
                                sums[dest] += srcRow[col];
                                divs[dest]++;
                                x += xStep;
                            }
                            y += yStep;
                            row++;
                            srcRow += imageSize.Width;
                        }

                        if (divs[0] != 0)
                        {
                            int dstX = 0;
                            for (; dstX < newImageSize.Width - 1; dstX++)
                            {
                                dstRow[dstX] = (byte)(sums[dstX] / divs[dstX]);
                            }
                            if (divs[dstX] != 0)
                            {
                                dstRow[dstX] = (byte)(sums[dstX] / divs[dstX]);
                            }
                        }
                        dstRow += newImageSize.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Magnify the image up.
        /// </summary>
        /// <param name="image">The image to magnify up.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SuperSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // Source index and weight for every destination column and row are computed once here,
            // so the pixel loops only look them up and blend.
            SuperSampleIndex[] xMap = GetSuperSampleMap(srcRect.X, srcRect.Width, newImageSize.Width);
            SuperSampleIndex[] yMap = GetSuperSampleMap(srcRect.Y, srcRect.Height, newImageSize.Height);

            fixed (byte* pImage = image)
            {
                if (signed)
                {
                    // Unlike the reduction, these pointers start at the buffer origin and each
                    // read computes a full row-major index, because the maps already include
                    // srcRect.X and srcRect.Y.
                    sbyte* srcPixels = (sbyte*)pImage;
                    sbyte* dstPixels = (sbyte*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        int srcY = yMap[dstY].Index;
                        float yWeight = yMap[dstY].Weight;

                        for (int dstX = 0; dstX < newImageSize.Width; dstX++)
                        {
                            int srcX = xMap[dstX].Index;
                            float xWeight = xMap[dstX].Weight;

                            // Blends horizontally on the mapped row and on the row below; the +1
                            // neighbours stay inside the rectangle because the map never yields
                            // the rectangle's last column or row. Example: neighbours 10 and 20
                            // with xWeight 0.25 give 12.5.
                            float sample1 = srcPixels[srcY * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[srcY * imageSize.Width + srcX + 1] * xWeight;
                            float sample2 = srcPixels[(srcY + 1) * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[(srcY + 1) * imageSize.Width + srcX + 1] * xWeight;

                            *dstPixels = (sbyte)(sample1 * (1 - yWeight) + sample2 * yWeight);
                            // The float blend is truncated by the cast before being stored, so
                            // 12.5 becomes 12; output is written strictly in order, matching the
                            // packed destination.
                            dstPixels++;
                        }
                    }
                }
                else
                {
                    byte* srcPixels = pImage;
                    byte* dstPixels = (byte*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        int srcY = yMap[dstY].Index;
                        float yWeight = yMap[dstY].Weight;

                        for (int dstX = 0; dstX < newImageSize.Width; dstX++)
                        {
                            int srcX = xMap[dstX].Index;
                            float xWeight = xMap[dstX].Weight;

                            float sample1 = srcPixels[srcY * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[srcY * imageSize.Width + srcX + 1] * xWeight;
                            float sample2 = srcPixels[(srcY + 1) * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[(srcY + 1) * imageSize.Width + srcX + 1] * xWeight;

                            *dstPixels = (byte)(sample1 * (1 - yWeight) + sample2 * yWeight);
                            dstPixels++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reduce the size of an image
        /// </summary>
        /// <param name="image">The image to reduce.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SubSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // This reduction has no separate count array: each destination cell is incremented as
            // a counter while samples land in it, then overwritten by its average, so the
            // destination row must hold zeros on entry for the counts to start from zero.
            fixed (byte* pImage = image)
            {
                // Add up points; the destination row holds the sample counts.
                int[] sums = new int[newImageSize.Width];

                // Same stepping as the 8-bit reduction: each destination cell averages the block
                // of source samples whose running x and y truncate to it.
                float xStep = ((float)newImageSize.Width / (float)srcRect.Width);
                float yStep = ((float)newImageSize.Height / (float)srcRect.Height);
                float x;
                float y = 0;
                int row = srcRect.Y;

                if (signed)
                {
                    // Casting before adding the offset makes the pointer arithmetic count 16-bit
                    // samples, so row * imageSize.Width is in samples, not bytes.
                    short* srcRow = (short*)pImage + (row * imageSize.Width);
                    short* dstRow = (short*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        // clear the sum array.
                        for (int i = 0; i < sums.Length; i++)
                        {
                            sums[i] = 0;
                        }

                        while (dstY == (int)y && row < srcRect.Bottom)
                        {
                            // pre-cache
                            int col = srcRect.X;
                            short tmp = srcRow[col];
                            tmp = srcRow[(col + srcRect.Right) / 2];

                            x = 0;
                            for (; col < srcRect.Right; col++)
                            {
                                int dest = (int)x;
                                sums[dest] += srcRow[col];
                                // The count for this destination column lives in the destination
                                // cell itself and replaces the divs array of the 8-bit version.
                                dstRow[dest]++;
                                x += xStep;
                            }
                            y += yStep;
                            row++;
                            srcRow += imageSize.Width;
                        }

                        // *dstRow is the count of column 0; as in the 8-bit case a zero there
                        // means no source row reached this destination row, and the row is left as
                        // counts.
                        if (*dstRow != 0)
                        {
                            int dstX = 0;
                            for (; dstX < newImageSize.Width - 1; dstX++)
                            {
                                // Each cell is read once as the divisor and then replaced by the
                                // average, so reusing the destination as count storage does not
                                // disturb the columns still to be divided.
                                dstRow[dstX] = (short)(sums[dstX] / dstRow[dstX]);
                            }
                            if (dstRow[dstX] != 0)
                            {
                                dstRow[dstX] = (short)(sums[dstX] / dstRow[dstX]);
                            }
                        }
                        dstRow += newImageSize.Width;
                    }
                }
                else
                {
                    // The unsigned branch repeats the walk through ushort pointers so samples up
                    // to 65535 are summed as positives.
                    ushort* srcRow = (ushort*)pImage + (row * imageSize.Width);
                    ushort* dstRow = (ushort*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        // clear the sum array.
                        for (int i = 0; i < sums.Length; i++)
                        {
                            sums[i] = 0;
                        }

                        while (dstY == (int)y && row < srcRect.Bottom)
                        {
                            // pre-cache
                            int col = srcRect.X;
                            ushort tmp = srcRow[col];
                            tmp = srcRow[(col + srcRect.Right) / 2];

                            x = 0;
                            for (; col < srcRect.Right; col++)
                            {
                                int dest = (int)x;
                                // The sample is read as ushort and then added into the int sum, so
                                // it stays non-negative whatever its top bit.
                                ushort value = srcRow[col];
                                sums[dest] += value;
                                dstRow[dest]++;
                                x += xStep;
                            }
                            y += yStep;
                            row++;
                            srcRow += imageSize.Width;
                        }

                        if (*dstRow != 0)
                        {
                            int dstX = 0;
                            for (; dstX < newImageSize.Width - 1; dstX++)
                            {
                                dstRow[dstX] = (ushort)(sums[dstX] / dstRow[dstX]);
                            }
                            if (dstRow[dstX] != 0)
                            {
                                dstRow[dstX] = (ushort)(sums[dstX] / dstRow[dstX]);
                            }
                        }
                        dstRow += newImageSize.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Magnify the image up.
        /// </summary>
        /// <param name="image">The image to magnify up.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SuperSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // Same bilinear scheme as the 8-bit version; indices count 16-bit samples because the
            // short and ushort pointers scale them by two bytes.
            SuperSampleIndex[] xMap = GetSuperSampleMap(srcRect.X, srcRect.Width, newImageSize.Width);
            SuperSampleIndex[] yMap = GetSuperSampleMap(srcRect.Y, srcRect.Height, newImageSize.Height);

            fixed (byte* pImage = image)
            {
                if (signed)
                {
                    short* srcPixels = (short*)pImage;
                    short* dstPixels = (short*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        int srcY = yMap[dstY].Index;
                        float yWeight = yMap[dstY].Weight;

                        for (int dstX = 0; dstX < newImageSize.Width; dstX++)
                        {
                            int srcX = xMap[dstX].Index;
                            float xWeight = xMap[dstX].Weight;

                            // Blends the left and right neighbours on the mapped row and the row
                            // below, each weighted by xWeight, before the vertical blend by
                            // yWeight.
                            float sample1 = srcPixels[srcY * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[srcY * imageSize.Width + srcX + 1] * xWeight;
                            float sample2 = srcPixels[(srcY + 1) * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[(srcY + 1) * imageSize.Width + srcX + 1] * xWeight;

                            *dstPixels = (short)(sample1 * (1 - yWeight) + sample2 * yWeight);
                            dstPixels++;
                        }
                    }
                }
                else
                {
                    ushort* srcPixels = (ushort*)pImage;
                    ushort* dstPixels = (ushort*)newImage.ToPointer();
                    for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                    {
                        int srcY = yMap[dstY].Index;
                        float yWeight = yMap[dstY].Weight;

                        for (int dstX = 0; dstX < newImageSize.Width; dstX++)
                        {
                            int srcX = xMap[dstX].Index;
                            float xWeight = xMap[dstX].Weight;

                            float sample1 = srcPixels[srcY * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[srcY * imageSize.Width + srcX + 1] * xWeight;
                            float sample2 = srcPixels[(srcY + 1) * imageSize.Width + srcX] * (1 - xWeight) + srcPixels[(srcY + 1) * imageSize.Width + srcX + 1] * xWeight;

                            *dstPixels = (ushort)(sample1 * (1 - yWeight) + sample2 * yWeight);
                            dstPixels++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reduce an 24 Bit Color image.
        /// </summary>
        /// <param name="image">The image to reduce.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SubSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // sums holds three interleaved channels per destination pixel, indexed pixel * 3 plus
            // channel, matching the three bytes per pixel of source and destination.
            fixed (byte* pImage = image)
            {
                // Add up points; the destination row holds the sample counts.
                int[] sums = new int[newImageSize.Width * 3];

                float xStep = ((float)newImageSize.Width / (float)srcRect.Width);
                float yStep = ((float)newImageSize.Height / (float)srcRect.Height);
                float x;
                float y = 0;
                int row = srcRect.Y;

                // Offsets are multiplied by 3 because each pixel occupies three consecutive bytes;
                // there is no signed branch in the 24-bit path.
                byte* srcRow = pImage + (row * imageSize.Width * 3);
                byte* dstRow = (byte*)newImage.ToPointer();
                for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                {
                    // clear the sum array.
                    for (int i = 0; i < sums.Length; i++)
                    {
                        sums[i] = 0;
                    }

                    while (dstY == (int)y && row < srcRect.Bottom)
                    {
                        // pre-cache
                        int col = srcRect.X;
                        byte tmp = srcRow[col * 3];
                        tmp = srcRow[((col + srcRect.Right) * 3) / 2];

                        x = 0;
                        for (; col < srcRect.Right; col++)
                        {
                            // dest and src are byte offsets of a pixel's first channel; x is
                            // truncated to a destination pixel before being scaled by 3.
                            int dest = ((int)x) * 3;
                            int src = col * 3;
                            sums[dest] += srcRow[src];
                            sums[dest + 1] += srcRow[src + 1];
                            sums[dest + 2] += srcRow[src + 2];
                            // The sample count for each destination pixel is kept in its channel-0
                            // byte, which doubles as the divisor below.
                            dstRow[dest]++;
                            x += xStep;
                        }
                        y += yStep;
                        row++;
                        srcRow += imageSize.Width * 3;
                    }

                    if (*dstRow != 0)
                    {
                        int dstX = 0;
                        for (; dstX < newImageSize.Width - 1; dstX++)
                        {
                            int desti = dstX * 3;
                            // Channels 2 and 1 are written first because channel 0 still holds the
                            // count; writing it last keeps the divisor intact for all three
                            // channels of the pixel.
                            dstRow[desti + 2] = (byte)(sums[desti + 2] / dstRow[desti]);
                            dstRow[desti + 1] = (byte)(sums[desti + 1] / dstRow[desti]);
                            dstRow[desti] = (byte)(sums[desti] / dstRow[desti]);
                        }
                        // The last pixel is checked on its own for the same reason as in the 8-bit
                        // reduction: the summed x steps can stop just short of it.
                        if (dstRow[dstX * 3] != 0)
                        {
                            int desti = dstX * 3;
                            dstRow[desti + 2] = (byte)(sums[desti + 2] / dstRow[desti]);
                            dstRow[desti + 1] = (byte)(sums[desti + 1] / dstRow[desti]);
                            dstRow[desti] = (byte)(sums[desti] / dstRow[desti]);
                        }
                    }
                    // The destination row advances by three bytes per destination pixel.
                    dstRow += newImageSize.Width * 3;
                }
            }
        }

        /// <summary>
        /// Magnify the 24 Bit Color image up.
        /// </summary>
        /// <param name="image">The image to magnify up.</param>
        /// <param name="imageSize">The image size.</param>
        /// <param name="srcRect">The rectangle to analyze.</param>
        /// <param name="newImageSize">The new size to convert to.</param>
        /// <param name="newImage">The new image.</param>
        protected override unsafe void SuperSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            // The maps are in pixel units; the loops below scale them to byte offsets for the
            // three-byte pixels.
            SuperSampleIndex[] xMap = GetSuperSampleMap(srcRect.X, srcRect.Width, newImageSize.Width);
            SuperSampleIndex[] yMap = GetSuperSampleMap(srcRect.Y, srcRect.Height, newImageSize.Height);

            fixed (byte* pImage = image)
            {
                byte* srcPixels = pImage;
                byte* dstPixels = (byte*)newImage.ToPointer();
                for (int dstY = 0; dstY < newImageSize.Height; dstY++)
                {
                    // srcY and srcYPlus1 are byte offsets to the mapped source row and the row
                    // below, computed once per destination row.
                    int srcY = yMap[dstY].Index * imageSize.Width * 3;
                    int srcYPlus1 = (yMap[dstY].Index + 1) * imageSize.Width * 3;
                    float yWeight = yMap[dstY].Weight;

                    for (int dstX = 0; dstX < newImageSize.Width; dstX++)
                    {
                        // srcX is the byte offset of the left neighbour; the right neighbour's
                        // matching channel lies 3 bytes further, hence the +3, +4 and +5 reads.
                        int srcX = xMap[dstX].Index * 3;
                        float xWeight = xMap[dstX].Weight;

                        //////// BLUE //////////////////////////////
                        // Interpolate the top x pixels.
                        float sample1 = srcPixels[srcY + srcX] * (1 - xWeight) + srcPixels[srcY + srcX + 3] * xWeight;
                        // Interpolate the bottom x pixels.
                        float sample2 = srcPixels[srcYPlus1 + srcX] * (1 - xWeight) + srcPixels[srcYPlus1 + srcX + 3] * xWeight;
                        // Interpolate between top and bottom pixels.
                        *dstPixels = (byte)(sample1 * (1 - yWeight) + sample2 * yWeight);
                        dstPixels++;

                        //////// GREEN //////////////////////////////
                        // Interpolate the top x pixels.
                        sample1 = srcPixels[srcY + srcX + 1] * (1 - xWeight) + srcPixels[srcY + srcX + 4] * xWeight;
                        // Interpolate the bottom x pixels.
                        sample2 = srcPixels[srcYPlus1 + srcX + 1] * (1 - xWeight) + srcPixels[srcYPlus1 + srcX + 4] * xWeight;
                        // Interpolate between top and bottom pixels.
                        *dstPixels = (byte)(sample1 * (1 - yWeight) + sample2 * yWeight);
                        dstPixels++;

                        //////// RED //////////////////////////////
                        // Interpolate the top x pixels.
                        sample1 = srcPixels[srcY + srcX + 2] * (1 - xWeight) + srcPixels[srcY + srcX + 5] * xWeight;
                        // Interpolate the bottom x pixels.
                        sample2 = srcPixels[srcYPlus1 + srcX + 2] * (1 - xWeight) + srcPixels[srcYPlus1 + srcX + 5] * xWeight;
                        // Interpolate between top and bottom pixels.
                        *dstPixels = (byte)(sample1 * (1 - yWeight) + sample2 * yWeight);
                        dstPixels++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the interpolation map for x or y axis.
        /// </summary>
        /// <param name="offset">The offset into the src.</param>
        /// <param name="srcSize">The size of the source image.</param>
        /// <param name="destSize">The size of the destination image.</param>
        /// <returns>An array of super sample indices.</returns>
        private SuperSampleIndex[] GetSuperSampleMap(int offset, int srcSize, int destSize)
        {
            // Using srcSize - 1 keeps every mapped position below the last source sample, so Index
            // + 1 stays in range. Example: srcSize 4 and destSize 6 give step 0.5 and positions 0,
            // 0.5, 1, 1.5, 2, 2.5, that is indices 0, 0, 1, 1, 2, 2 with weights alternating 0 and
            // 0.5. With srcSize 1 the step is 0, so every entry maps to offset with weight 0.
            float step = (float)(srcSize - 1) / (float)destSize;
            SuperSampleIndex[] map = new SuperSampleIndex[destSize];
            for (int i = 0; i < destSize; i++)
            {
                float mapIndex = ((float)i * step);
                // Adding offset makes Index an absolute source coordinate; the int cast equals
                // floor here because mapIndex is never negative.
                map[i].Index = (int)mapIndex + offset;
                // Weight is the fractional part, in [0, 1), and is the share taken from the next
                // source sample.
                map[i].Weight = mapIndex - (float)Math.Floor(mapIndex);
            }
            return map;
        }
        #endregion

        /// <summary>
        /// SuperSampleIndex structure.  This structure stores the pixel coordinates and
        /// weighting for a certain sample.
        /// </summary>
        private struct SuperSampleIndex
        {
            /// <summary>
            /// The pixel coordinate index.
            /// </summary>
            public int Index;

            /// <summary>
            /// The super sample weight (partial pixel).
            /// </summary>
            public float Weight;

            /// <summary>
            /// SuperSampleIndex structure.  Default constructor.
            /// </summary>
            public SuperSampleIndex(int index, float weight)
            {
                this.Index = index;
                this.Weight = weight;
            }
        }
    }
}
