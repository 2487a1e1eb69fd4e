/*
 * Resamples a rectangle of raw 8-bit, 16-bit or 3-byte-per-pixel image data into an unmanaged
 * destination buffer. The single-channel cases use signed or unsigned pixel types as the caller
 * asks. SubSample methods shrink by box averaging: each source pixel is added to the output cell
 * chosen by the floor of its scaled coordinate, and each output is the truncated mean of its cell.
 * SuperSample methods enlarge by bilinear interpolation, using per-axis index and weight tables
 * from BuildBilinearIndexes. Every entry point first calls CheckSourceBounds, then pins the
 * managed source array and writes output rows back to back with no row padding.
 */
using System;
using System.Drawing;
using Meltavex.Libraries.Dicom;

/// <summary>
/// Each override writes newImageSize.Width * newImageSize.Height pixels of the target depth into
/// newImage, so that buffer must hold at least that many.
/// </summary>
internal class ImageResampler : Interpolator {

    internal ImageResampler() { }
    /// <summary>
    /// Box-averages srcRect down to newImageSize and assumes neither axis grows. With ratios of at
    /// most 1, the scaled coordinate advances at most one cell per source pixel, so rounding can
    /// leave only the last cell empty. Example: width 4 to 2 gives wRatio 0.5, and fx runs 0, 0.5,
    /// 1, 1.5. Source columns 0-1 then feed output 0 and columns 2-3 feed output 1, each with count
    /// 2.
    /// </summary>
    protected override unsafe void SubSample8(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 1);
        fixed(Byte* pImage = image) {
            // dsList holds per-output-column sums and counts holds how many source pixels went
            // into each column; both are cleared at the start of every output row.
            Int32[] dsList = new Int32[newImageSize.Width];
            Int32[] counts = new Int32[newImageSize.Width];
            // fy accumulates hRatio once per consumed source row, and its floor names the output
            // row that source row belongs to.
            Single wRatio = (Single)newImageSize.Width / (Single)srcRect.Width;
            Single hRatio = (Single)newImageSize.Height / (Single)srcRect.Height;
            Single fx;
            Single fy = 0.0F;
            Int32 y = srcRect.Y;
            if (signed) {
                // src points at the first row of srcRect only; the column offset srcRect.X is
                // applied per pixel inside the loop through x.
                SByte* src = (SByte*)(pImage + (y * imageSize.Width));
                SByte* dst = (SByte*)newImage.ToPointer();
                // oy advances only after the inner while loop has summed every source row whose
                // floor(fy) equals oy.
                for(Int32 oy = 0; oy < newImageSize.Height; ) {
                    for(Int32 ox = 0; ox < dsList.Length; ox++) {
                        dsList[ox] = 0;
                        counts[ox] = 0;
                    }
                    // Consumes consecutive source rows while they still map to output row oy; the
                    // y bound stops at the rectangle's last row even if fy never reaches the final
                    // output rows, which are then left unwritten.
                    while(oy == (Int32)fy && y < srcRect.Bottom) {
                        Int32 x = srcRect.X;
                        // Little touches put in here to prime the cache
                        Int32 ignore;
                        ignore = src[x];
                        ignore = src[(x + srcRect.Right) / 2];
                        fx = 0.0F;
                        while(x < srcRect.Right) {
                            // Truncating the non-negative fx gives its floor, which selects the
                            // output column this source pixel joins.
                            Int32 ox = (Int32)fx;
                            dsList[ox] += src[x];
                            counts[ox] += 1;
                            fx += wRatio;
                            x++;
                        }
                        fy += hRatio;
                        y++;
                        src += imageSize.Width;
                    }
                    // counts[0] is zero only when no source row was assigned to this output row,
                    // because every summed row adds its first pixel to column 0; the destination
                    // row is then left untouched.
                    if(counts[0] != 0) {
                        // The loop leaves ox at the last column, which is checked separately
                        // because accumulated float error can keep fx from ever reaching it,
                        // leaving its count at zero.
                        Int32 ox = 0;
                        // Integer division truncates toward zero, so signed averages round toward
                        // zero, e.g. a sum of -5 over 2 pixels gives -2.
                        for(; ox < newImageSize.Width - 1; ox++)
                            dst[ox] = (SByte)(dsList[ox] / counts[ox]);
                        // last one needs to be special cased
                        if(counts[ox] != 0) dst[ox] = (SByte)(dsList[ox] / counts[ox]);
                    }
                    // dst moves ahead one packed output row for each oy, whether or not that row
                    // was written.
                    oy++;
                    dst += newImageSize.Width;
                }
            } else {
                // Same algorithm as the signed branch, on unsigned source and destination bytes.
                Byte* src = (pImage + y * imageSize.Width);
                Byte* dst = (Byte*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; ) {
                    for(Int32 ox = 0; ox < dsList.Length; ox++) {
                        dsList[ox] = 0;
                        counts[ox] = 0;
                    }
                    while(oy == (Int32)fy && y < srcRect.Bottom) {
                        Int32 x = srcRect.X;
                        // Little touches put in here to prime the cache
                        Int32 ignore;
                        ignore = src[x];
                        ignore = src[(x + srcRect.Right) / 2];
                        fx = 0.0F;
                        while(x < srcRect.Right) {
                            Int32 ox = (Int32)fx;
                            dsList[ox] += src[x];
                            counts[ox] += 1;
                            fx += wRatio;
                            x++;
                        }
                        fy += hRatio;
                        y++;
                        src += imageSize.Width;
                    }
                    if(counts[0] != 0) {
                        Int32 ox = 0;
                        for(; ox < newImageSize.Width - 1; ox++)
                            dst[ox] = (Byte)(dsList[ox] / counts[ox]);
                        // last one needs to be special cased
                        if(counts[ox] != 0) dst[ox] = (Byte)(dsList[ox] / counts[ox]);
                    }
                    oy++;
                    dst += newImageSize.Width;
                }
            }
        }
    }
    /// <summary>
    /// Bilinear enlargement: each output pixel blends the source pixel at (Index, Index) with its
    /// right, lower and lower-right neighbours using the x and y fractional weights. Example: an x
    /// weight of 0.25 between 100 and 200 gives 125 on a row; the y weight then blends the two row
    /// results, and the cast truncates.
    /// </summary>
    protected override unsafe void SuperSample8(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 1);
        // Index tables are built once per call in absolute source coordinates, with the srcRect
        // offset included, and are shared by every row and column.
        SampleWeight[] x = BuildBilinearIndexes(srcRect.X, srcRect.Width, newImageSize.Width);
        SampleWeight[] y = BuildBilinearIndexes(srcRect.Y, srcRect.Height, newImageSize.Height);
        fixed(Byte* pSrc = image) {
            if(signed) {
                // Offsets are taken from the start of the image array because the tables already
                // include srcRect.X and srcRect.Y.
                SByte* pnsSrc = (SByte*)pSrc;
                SByte* dst8 = (SByte*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; oy++) {
                    Int32 t1 = y[oy].Index;
                    Single t2 = y[oy].Weight;
                    for(Int32 ox = 0; ox < newImageSize.Width; ox++) {
                        Int32 l1 = x[ox].Index;
                        Single l2 = x[ox].Weight;
                        // l is the horizontal blend along row t1 and r the same blend along row t1
                        // + 1. Reading Index + 1 on both axes relies on BuildBilinearIndexes
                        // keeping Index below the rectangle's last row and column.
                        Single l = pnsSrc[t1 * imageSize.Width + l1] * (1.0F - l2) + pnsSrc[t1 * imageSize.Width + l1 + 1] * l2;
                        Single r = pnsSrc[(t1 + 1) * imageSize.Width + l1] * (1.0F - l2) + pnsSrc[(t1 + 1) * imageSize.Width + l1 + 1] * l2;
                        *dst8++ = (SByte)(l * (1.0F - t2) + r * t2);
                    }
                }
            } else {
                Byte* src8 = pSrc;
                Byte* dst8 = (Byte*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; oy++) {
                    Int32 t1 = y[oy].Index;
                    Single t2 = y[oy].Weight;
                    for(Int32 ox = 0; ox < newImageSize.Width; ox++) {
                        Int32 l1 = x[ox].Index;
                        Single l2 = x[ox].Weight;
                        Single l = src8[t1 * imageSize.Width + l1] * (1.0F - l2) + src8[t1 * imageSize.Width + l1 + 1] * l2;
                        Single r = src8[(t1 + 1) * imageSize.Width + l1] * (1.0F - l2) + src8[(t1 + 1) * imageSize.Width + l1 + 1] * l2;
                        *dst8++ = (Byte)(l * (1.0F - t2) + r * t2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Box-averages 16-bit samples like SubSample8, but keeps each column's pixel count in the
    /// destination row itself instead of a separate array. Each count is then overwritten with the
    /// average. Because counts are added to whatever is already there, the destination rows must
    /// start at zero.
    /// </summary>
    protected override unsafe void SubSample16(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 2);
        fixed(Byte* pImage = image) {
            Int32[] dsList = new Int32[newImageSize.Width];
            Single wRatio = (Single)newImageSize.Width / (Single)srcRect.Width;
            Single hRatio = (Single)newImageSize.Height / (Single)srcRect.Height;
            Single fx;
            Single fy = 0.0F;
            Int32 y = srcRect.Y;
            if(signed) {
                // Pointer arithmetic on Int16* counts 2-byte elements, so y * imageSize.Width
                // skips whole rows.
                Int16* src = (Int16*)pImage + y * imageSize.Width;
                Int16* dst = (Int16*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; ) {
                    for(Int32 ox = 0; ox < dsList.Length; ox++)
                        dsList[ox] = 0;
                    while(oy == (Int32)fy && y < srcRect.Bottom) {
                        Int32 x = srcRect.X;
                        // Little touches put in here to prime the cache
                        Int32 ignore;
                        ignore = src[x];
                        ignore = src[(x + srcRect.Right) / 2];
                        fx = 0.0F;
                        while(x < srcRect.Right) {
                            Int32 ox = (Int32)fx;
                            dsList[ox] += src[x];
                            *(dst + ox) += 1;
                            fx += wRatio;
                            x++;
                        }
                        fy += hRatio;
                        y++;
                        src += imageSize.Width;
                    }
                    // The first destination cell holds column 0's count, which is nonzero exactly
                    // when some source row landed in this output row.
                    if(*dst != 0) {
                        Int32 ox = 0;
                        // Each cell is read as the divisor before the quotient replaces it in the
                        // same statement.
                        for(; ox < newImageSize.Width - 1; ox++)
                            dst[ox] = (Int16)(dsList[ox] / dst[ox]);
                        // last one needs to be special cased
                        if(dst[ox] != 0) dst[ox] = (Int16)(dsList[ox] / dst[ox]);
                    }
                    oy++;
                    dst += newImageSize.Width;
                }
            } else {
                // Reinterprets the same memory as unsigned, so samples above 32767 add into the
                // sums as positive values.
                UInt16* src = (UInt16*)((Int16*)pImage + y * imageSize.Width);
                UInt16* dst = (UInt16*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; ) {
                    for(Int32 ox = 0; ox < dsList.Length; ox++)
                        dsList[ox] = 0;
                    while(oy == (Int32)fy && y < srcRect.Bottom) {
                        Int32 x = srcRect.X;
                        // Little touches put in here to prime the cache
                        Int32 ignore;
                        ignore = src[x];
                        ignore = src[(x + srcRect.Right) / 2];
                        fx = 0.0F;
                        while(x < srcRect.Right) {
                            Int32 ox = (Int32)fx;
                            UInt16 g = src[x];
                            dsList[ox] += g;
                            *(dst + ox) += 1;
                            fx += wRatio;
                            x++;
                        }
                        fy += hRatio;
                        y++;
                        src += imageSize.Width;
                    }
                    if(*dst != 0) {
                        Int32 ox = 0;
                        for(; ox < newImageSize.Width - 1; ox++)
                            dst[ox] = (UInt16)(dsList[ox] / dst[ox]);
                        // last one needs to be special cased
                        if(dst[ox] != 0) dst[ox] = (UInt16)(dsList[ox] / dst[ox]);
                    }
                    oy++;
                    dst += newImageSize.Width;
                }
            }
        }
    }

    /// <summary>
    /// Same bilinear scheme as SuperSample8 on 2-byte samples; the Int16 or UInt16 pointers make
    /// every index count pixels rather than bytes.
    /// </summary>
    protected override unsafe void SuperSample16(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 2);
        SampleWeight[] x = BuildBilinearIndexes(srcRect.X, srcRect.Width, newImageSize.Width);
        SampleWeight[] y = BuildBilinearIndexes(srcRect.Y, srcRect.Height, newImageSize.Height);
        fixed(Byte* pSrc = image) {
            if(signed) {
                Int16* pnsSrc = (Int16*)pSrc;
                Int16* dst16 = (Int16*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; oy++) {
                    Int32 t1 = y[oy].Index;
                    Single t2 = y[oy].Weight;
                    for(Int32 ox = 0; ox < newImageSize.Width; ox++) {
                        Int32 l1 = x[ox].Index;
                        Single l2 = x[ox].Weight;
                        Single l = pnsSrc[t1 * imageSize.Width + l1] * (1.0F - l2) + pnsSrc[t1 * imageSize.Width + l1 + 1] * l2;
                        Single r = pnsSrc[(t1 + 1) * imageSize.Width + l1] * (1.0F - l2) + pnsSrc[(t1 + 1) * imageSize.Width + l1 + 1] * l2;
                        *dst16++ = (Int16)(l * (1.0F - t2) + r * t2);
                    }
                }
            } else {
                UInt16* src16 = (UInt16*)pSrc;
                UInt16* dst16 = (UInt16*)newImage.ToPointer();
                for(Int32 oy = 0; oy < newImageSize.Height; oy++) {
                    Int32 t1 = y[oy].Index;
                    Single t2 = y[oy].Weight;
                    for(Int32 ox = 0; ox < newImageSize.Width; ox++) {
                        Int32 l1 = x[ox].Index;
                        Single l2 = x[ox].Weight;
                        Single l = src16[t1 * imageSize.Width + l1] * (1.0F - l2) + src16[t1 * imageSize.Width + l1 + 1] * l2;
                        Single r = src16[(t1 + 1) * imageSize.Width + l1] * (1.0F - l2) + src16[(t1 + 1) * imageSize.Width + l1 + 1] * l2;
                        *dst16++ = (UInt16)(l * (1.0F - t2) + r * t2);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Box-averages 3-byte pixels, summing each byte channel separately in dsList, which has three
    /// entries per output pixel. The first byte of each destination pixel holds the pixel count, so
    /// the destination must start zeroed.
    /// </summary>
    protected override unsafe void SubSample24(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 3);
        fixed(Byte* pImage = image) {
            Int32[] dsList = new Int32[newImageSize.Width * 3];
            Single wRatio = (Single)newImageSize.Width / (Single)srcRect.Width;
            Single hRatio = (Single)newImageSize.Height / (Single)srcRect.Height;
            Single fx;
            Single fy = 0.0F;
            Int32 y = srcRect.Y;
            // Source rows are imageSize.Width * 3 bytes apart, with no row padding.
            Byte* src = pImage + y * imageSize.Width * 3;
            Byte* dst = (Byte*)newImage.ToPointer();
            for(Int32 oy = 0; oy < newImageSize.Height; ) {
                for(Int32 ox = 0; ox < dsList.Length; ox++)
                    dsList[ox] = 0;
                while(oy == (Int32)fy && y < srcRect.Bottom) {
                    Int32 x = srcRect.X;
                    // Little touches put in here to prime the cache
                    Int32 ignore;
                    ignore = src[x * 3];
                    ignore = src[(x + srcRect.Right) * 3 / 2];
                    fx = 0.0F;
                    while(x < srcRect.Right) {
                        // The output cell is chosen from fx first and then scaled to a byte
                        // offset, e.g. fx 2.6 gives cell 2 and offset 6.
                        Int32 ox = (Int32)fx * 3;
                        Int32 sx = x * 3;
                        dsList[ox] += src[sx];
                        dsList[ox + 1] += src[sx + 1];
                        dsList[ox + 2] += src[sx + 2];
                        dst[ox] += 1;
                        fx += wRatio;
                        x++;
                    }
                    fy += hRatio;
                    y++;
                    src += imageSize.Width * 3;
                }
                if(dst[0] != 0) {
                    Int32 el = 0;
                    for(; el < newImageSize.Width - 1; el++) {
                        // Channels 2 and 1 are divided before channel 0 because dst[el3] is both
                        // the count used as divisor and channel 0's slot.
                        Int32 el3 = el * 3;
                        dst[el3 + 2] = (Byte)(dsList[el3 + 2] / dst[el3]);
                        dst[el3 + 1] = (Byte)(dsList[el3 + 1] / dst[el3]);
                        dst[el3] = (Byte)(dsList[el3] / dst[el3]);
                    }
                    // last one needs to be special cased
                    if(dst[el * 3] != 0) {
                        Int32 el3 = el * 3;
                        dst[el3 + 2] = (Byte)(dsList[el3 + 2] / dst[el3]);
                        dst[el3 + 1] = (Byte)(dsList[el3 + 1] / dst[el3]);
                        dst[el3] = (Byte)(dsList[el3] / dst[el3]);
                    }
                }
                oy++;
                dst += newImageSize.Width * 3;
            }

        }
    }

    /// <summary>
    /// Bilinear enlargement of 3-byte pixels. t1 and t3 are the byte offsets of the two source rows
    /// and l1 is the byte offset of the left pixel. The right neighbour sits 3 bytes further, so
    /// channel c reads l1 + c and l1 + 3 + c, and the channels are written out in the same order.
    /// </summary>
    protected override unsafe void SuperSample24(Byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, Boolean signed) {
        CheckSourceBounds(image, imageSize, srcRect, 3);
        SampleWeight[] x = BuildBilinearIndexes(srcRect.X, srcRect.Width, newImageSize.Width);
        SampleWeight[] y = BuildBilinearIndexes(srcRect.Y, srcRect.Height, newImageSize.Height);
        fixed(Byte* pSrc = image) {
            Byte* src8 = pSrc;
            Byte* dst8 = (Byte*)newImage.ToPointer();
            for(Int32 oy = 0; oy < newImageSize.Height; oy++) {
                Int32 t1 = y[oy].Index * imageSize.Width * 3;
                Int32 t3 = (y[oy].Index + 1) * imageSize.Width * 3;
                Single t2 = y[oy].Weight;
                for(Int32 ox = 0; ox < newImageSize.Width; ox++) {
                    Int32 l1 = x[ox].Index * 3;
                    Single l2 = x[ox].Weight;
                    Single l = src8[t1 + l1] * (1.0F - l2) + src8[t1 + l1 + 3] * l2;
                    Single r = src8[t3 + l1] * (1.0F - l2) + src8[t3 + l1 + 3] * l2;
                    *dst8++ = (Byte)(l * (1.0F - t2) + r * t2);
                    l = src8[t1 + l1 + 1] * (1.0F - l2) + src8[t1 + l1 + 4] * l2;
                    r = src8[t3 + l1 + 1] * (1.0F - l2) + src8[t3 + l1 + 4] * l2;
                    *dst8++ = (Byte)(l * (1.0F - t2) + r * t2);
                    l = src8[t1 + l1 + 2] * (1.0F - l2) + src8[t1 + l1 + 5] * l2;
                    r = src8[t3 + l1 + 2] * (1.0F - l2) + src8[t3 + l1 + 5] * l2;
                    *dst8++ = (Byte)(l * (1.0F - t2) + r * t2);
                }
            }
        }
    }

    /// <summary>
    /// Rejects a null array, negative sizes or offsets, a rectangle extending past imageSize, and
    /// an array shorter than imageSize at the given bytes per pixel. Sums and products are widened
    /// to Int64 so large dimensions cannot wrap around before the comparison. Example: a 512 x 512
    /// image at 2 bytes per pixel needs at least 524288 bytes.
    /// </summary>
    private static void CheckSourceBounds(Byte[] image, Size imageSize, Rectangle srcRect, Int32 bytesPerPixel) {
        if(image == null)
            throw new ArgumentNullException("image");
        if(imageSize.Width < 0 || imageSize.Height < 0
            || srcRect.X < 0 || srcRect.Y < 0 || srcRect.Width < 0 || srcRect.Height < 0
            || (Int64)srcRect.X + srcRect.Width > imageSize.Width
            || (Int64)srcRect.Y + srcRect.Height > imageSize.Height
            || (Int64)imageSize.Width * imageSize.Height * bytesPerPixel > image.Length)
            throw new ArgumentException("Source rectangle or image size does not fit the image data");
    }

    /// <summary>
    /// Maps output positions 0..newLength-1 onto source positions spaced (srcLength - 1) /
    /// newLength apart. Index is the floor plus start, and Weight is the fractional part. Example:
    /// srcLength 3 and newLength 4 give a step of 0.5 and positions 0, 0.5, 1, 1.5, so index
    /// offsets 0, 0, 1, 1 with weights 0, 0.5, 0, 0.5. The last position stays below srcLength - 1,
    /// so Index + 1 is still inside the rectangle when srcLength is at least 2.
    /// </summary>
    private SampleWeight[] BuildBilinearIndexes(Int32 start, Int32 srcLength, Int32 newLength) {
        Single incr = (Single)(srcLength - 1) / (Single)newLength;
        SampleWeight[] l = new SampleWeight[newLength];
        for(Int32 l1 = 0; l1 < newLength; l1++) {
            Single x = l1 * incr;
            l[l1].Index = (Int32)x + start;
            l[l1].Weight = x - (Single)Math.Floor(x);
        }
        return l;
    }

    // Structures...
    private struct SampleWeight {
        /// <summary>
        /// Absolute source coordinate of the first sample of the interpolated pair.
        /// </summary>
        public Int32 Index;
        /// <summary>
        /// Fraction in [0, 1) given to the sample at Index + 1; the sample at Index gets the rest.
        /// </summary>
        public Single Weight;
        public SampleWeight(Int32 index, Single weight) {
            Index = index;
            Weight = weight;
        }
    }
}
