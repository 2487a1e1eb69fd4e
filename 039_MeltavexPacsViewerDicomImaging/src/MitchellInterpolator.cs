using System;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// The Interpolator class that performs Mitchell interpolation.
    /// </summary>
    internal class MitchellInterpolator : Interpolator
    {
        /// <summary>
        /// Half-width of the filter support in source pixels; each output sample draws on
        /// filterWidth*2+1 source taps, so changing it changes the table size and the tap loops.
        /// </summary>
        int filterWidth = 2;

        /// <summary>
        /// Constructor for the class.  Simply calls the base class constructor.
        /// </summary>
        internal MitchellInterpolator ()
        {
        }

        /// <summary>
        /// Perform the interpolation for an 8-bit image that is being subsampled.
        /// </summary>
        /// <remarks>
        /// Mitchell interpolation has not yet been implemented for 8-bit images.
        /// </remarks>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample8 (byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize,
                                           IntPtr newImage, bool signed)
        {
        }

        /// <summary>
        /// Perform the interpolation for an 8-bit image that is being supersampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override unsafe void SuperSample8 (byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize,
                                                    IntPtr newImage, bool signed)
        {
            fixed (byte* pSrc = image) 
            {
                int x;      // loop counter
                int y;      // loop counter
                
                int windowSize;     // size of the filter
                // With filterWidth 2 this gives 5 taps per output pixel.
                windowSize = (filterWidth*2)+1;
                // The table holds one block of windowSize entries per output column followed by
                // one block per output row; the column pass starts reading at newImageSize.Width *
                // windowSize.
                Contrib[] contrib = new Contrib[(newImageSize.Height+newImageSize.Width)*windowSize];
                // The table is built from output and source sizes only, so the same table serves
                // every row and every column of this call.
                MakeFilterTable (newImageSize.Width, newImageSize.Height, srcRect.Width, srcRect.Height, contrib);

                if (signed) {
                    // Column scratch buffer; a source region taller than 8192 rows would overrun
                    // it.
                    sbyte[] tempResize = new sbyte[8192];
                    sbyte* pInSharedSrc = (sbyte*) pSrc;
                    // Move to the first pixel of srcRect; source rows are imageSize.Width pixels
                    // apart.
                    pInSharedSrc += (imageSize.Width * srcRect.Top);
                    pInSharedSrc += srcRect.Left;
                    sbyte* pOut = (sbyte*) newImage;
                    // The horizontal pass writes its srcRect.Height rows, each newImageSize.Width
                    // wide, into the bottom of the output buffer, so the vertical pass can later
                    // fill the buffer from the top. Output must be at least as tall as srcRect for
                    // this offset to stay inside the buffer.
                    sbyte* pOutRow = pOut + (newImageSize.Width * (newImageSize.Height-srcRect.Height));

                    // scale the rows
                    for (y=0; y<srcRect.Height; y++)
                    {
                        int i;        // loop counter
                        // Reset for every source row because each row reuses the same column block
                        // of the table.
                        int filter=0;   // subscript into the filter table
                        int sum;      // source pixel * pixel weight

                            // interpolate one row at a time
                        for (x=0; x<newImageSize.Width; x++)
                            {
                                sum = 0;
                                i = 0;
                                while (i < windowSize)
                                {
                                    // Tap indices are already reflected into 0..srcRect.Width-1 by
                                    // MakeFilterTable, so this reads stay inside the source row.
                                    sum += contrib[filter].iweight * pInSharedSrc[contrib[filter].pixel];
                                    filter++;
                                    i++;
                                }

                                // Weights are scaled by 16384 (2^14); shifting by 14 brings the
                                // sum back to pixel units. For a flat row of 100 with weights
                                // summing to about 16384, sum is about 1638400 and 1638400 >> 14 =
                                // 100.
                                sum >>= 14;
                                // Mitchell weights can be negative, so overshoot outside the
                                // signed 8-bit range is clamped rather than wrapped.
                                if (sum > sbyte.MaxValue)
                                {
                                    *pOutRow = sbyte.MaxValue;
                                }
                                else if (sum < sbyte.MinValue)
                                {
                                        *pOutRow = sbyte.MinValue;
                                }
                                else
                                {
                                    *pOutRow = (sbyte) sum;
                                }
                                pOutRow++;
                            }

                        pInSharedSrc += imageSize.Width;
                    }
                    
                    // scale the columns
                    pInSharedSrc = pOut;
                    // Points back at the intermediate rows written by the horizontal pass.
                    pInSharedSrc += (newImageSize.Width * (newImageSize.Height - srcRect.Height));
                    for (x = 0;x < newImageSize.Width;x++)
                    {
                        int i;        // loop counter
                        int sum;      // source pixel * pixel weight

                        // get one column
                        pOutRow = pInSharedSrc + x;
                        for (y = 0;y < srcRect.Height;y++)
                        {
                            // The column is copied out first because the vertical pass writes over
                            // the same buffer it reads from.
                            tempResize[y] = *pOutRow;
                            pOutRow += newImageSize.Width;
                        }
                        
                        // Output for this column starts at the top row; writing from the top is
                        // possible only because the intermediate rows sit in the bottom part.
                        pOutRow = pOut + x;

                        // set the filter offset for this column
                        int nFilterOffset = newImageSize.Width * windowSize;

                        // interpolate on one row
                        for (y = 0;y < newImageSize.Height;y++)
                        {
                            sum = 0;
                            i = 0;
                            while (i < windowSize)
                            {
                                sum += contrib[nFilterOffset].iweight * tempResize [contrib[nFilterOffset].pixel];
                                nFilterOffset++;
                                i++;
                            }
                            sum >>= 14;
                            if (sum > sbyte.MaxValue)
                            {
                                *pOutRow = sbyte.MaxValue;
                            }
                            else if (sum < sbyte.MinValue)
                            {
                                *pOutRow = sbyte.MinValue;
                            }
                            else
                            {
                                *pOutRow = (sbyte) sum;
                            }
                            pOutRow += newImageSize.Width;
                        }
                    }
                }
                else {
                    byte[] tempResize = new byte[8192];
                    byte* pInSharedSrc = pSrc;
                    pInSharedSrc += (imageSize.Width * srcRect.Top);
                    pInSharedSrc += srcRect.Left;
                    byte* pOut = (byte*) newImage;
                    byte* pOutRow = pOut + (newImageSize.Width * (newImageSize.Height-srcRect.Height));

                    // scale the rows
                    for (y=0; y<srcRect.Height; y++)
                    {
                        int i;        // loop counter
                        int filter=0;   // subscript into the filter table
                        int sum;      // source pixel * pixel weight

                            // interpolate one row at a time
                        for (x=0; x<newImageSize.Width; x++)
                            {
                                sum = 0;
                                i = 0;
                                while (i < windowSize)
                                {
                                    sum += contrib[filter].iweight * pInSharedSrc[contrib[filter].pixel];
                                    filter++;
                                    i++;
                                }

                                // Negative sums are clamped to 0 before the shift, so the unsigned
                                // result never wraps.
                                if (sum < 0)
                                {
                                    *pOutRow = 0;
                                }
                                else 
                                {
                                    sum >>= 14;
                                    if (sum > byte.MaxValue)
                                    {
                                        *pOutRow = byte.MaxValue;
                                    }
                                    else
                                    {
                                        *pOutRow = (byte) sum;
                                    }
                                }
                                pOutRow++;
                            }

                        pInSharedSrc += imageSize.Width;
                    }
                    
                    // scale the columns
                    pInSharedSrc = pOut;
                    pInSharedSrc += (newImageSize.Width * (newImageSize.Height - srcRect.Height));
                    for (x = 0;x < newImageSize.Width;x++)
                    {
                        int i;        // loop counter
                        int sum;      // source pixel * pixel weight

                        // get one column
                        pOutRow = pInSharedSrc + x;
                        for (y = 0;y < srcRect.Height;y++)
                        {
                            tempResize[y] = *pOutRow;
                            pOutRow += newImageSize.Width;
                        }
                        
                        pOutRow = pOut + x;

                        // set the filter offset for this column
                        int nFilterOffset = newImageSize.Width * windowSize;

                        // interpolate on one row
                        for (y = 0;y < newImageSize.Height;y++)
                        {
                            sum = 0;
                            i = 0;
                            while (i < windowSize)
                            {
                                sum += contrib[nFilterOffset].iweight * tempResize [contrib[nFilterOffset].pixel];
                                nFilterOffset++;
                                i++;
                            }
                            if (sum < 0)
                            {
                                *pOutRow = 0;
                            }
                            else
                            {
                                sum >>= 14;
                                if (sum > byte.MaxValue)
                                {
                                    *pOutRow = byte.MaxValue;
                                }
                                else
                                {
                                    *pOutRow = (byte) sum;
                                }
                            }
                            pOutRow += newImageSize.Width;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Perform the interpolation for a 16 bit image that is being subsampled.
        /// </summary>
        /// <remarks>
        /// Mitchell interpolation has not yet been implemented for 16 bit images.
        /// </remarks>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample16(byte[]image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
        }
        
        /// <summary>
        /// Perform the interpolation for an 16 bit image that is being supersampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override unsafe void SuperSample16(byte[] image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            fixed (byte* pSrc = image) 
            {
                int x;      // loop counter
                int y;      // loop counter

                int windowSize;     // size of the filter
                windowSize = (filterWidth*2)+1;
                Contrib[] contrib = new Contrib[(newImageSize.Height+newImageSize.Width)*windowSize];
                MakeFilterTable (newImageSize.Width, newImageSize.Height, srcRect.Width, srcRect.Height, contrib);
                // Upper bound for unsigned 16-bit results; values at or above it are clamped to
                // 65535.
                int histogramRange = 65536;
                if (signed) {
                    // Same 8192-row limit on the source region as in the 8-bit path.
                    short[] tempResize = new short[8192];
                    short* pInSharedSrc = (short*) pSrc;
                    pInSharedSrc += (imageSize.Width * srcRect.Top);
                    pInSharedSrc += srcRect.Left;
                    short* pOut = (short*) newImage;
                    short* pOutRow = pOut + (newImageSize.Width * (newImageSize.Height-srcRect.Height));

                    // scale the rows
                    for (y=0; y<srcRect.Height; y++)
                    {
                        int i;        // loop counter
                        int filter=0;   // subscript into the filter table
                        int sum;      // source pixel * pixel weight

                            // interpolate one row at a time
                        for (x=0; x<newImageSize.Width; x++)
                            {
                                sum = 0;
                                i = 0;
                                while (i < windowSize)
                                {
                                    // Each tap multiplies a 16-bit pixel by a weight up to about
                                    // 16384, so five taps stay well inside int range.
                                    sum += contrib[filter].iweight * pInSharedSrc[contrib[filter].pixel];
                                    filter++;
                                    i++;
                                }

                                sum >>= 14;
                                if (sum > short.MaxValue)
                                {
                                    *pOutRow = short.MaxValue;
                                }
                                else if (sum < short.MinValue)
                                {
                                        *pOutRow = short.MinValue;
                                }
                                else
                                {
                                    *pOutRow = (short) sum;
                                }
                                pOutRow++;
                            }

                        pInSharedSrc += imageSize.Width;
                    }
                    
                    // scale the columns
                    pInSharedSrc = pOut;
                    pInSharedSrc += (newImageSize.Width * (newImageSize.Height - srcRect.Height));
                    for (x = 0;x < newImageSize.Width;x++)
                    {
                        int i;        // loop counter
                        int sum;      // source pixel * pixel weight

                        // get one column
                        pOutRow = pInSharedSrc + x;
                        for (y = 0;y < srcRect.Height;y++)
                        {
                            tempResize[y] = *pOutRow;
                            pOutRow += newImageSize.Width;
                        }
                        
                        pOutRow = pOut + x;

                        // set the filter offset for this column
                        int nFilterOffset = newImageSize.Width * windowSize;

                        // interpolate on one row
                        for (y = 0;y < newImageSize.Height;y++)
                        {
                            sum = 0;
                            i = 0;
                            while (i < windowSize)
                            {
                                sum += contrib[nFilterOffset].iweight * tempResize [contrib[nFilterOffset].pixel];
                                nFilterOffset++;
                                i++;
                            }
                            sum >>= 14;
                            if (sum > short.MaxValue)
                            {
                                *pOutRow = short.MaxValue;
                            }
                            else if (sum < short.MinValue)
                            {
                                *pOutRow = short.MinValue;
                            }
                            else
                            {
                                *pOutRow = (short) sum;
                            }
                            pOutRow += newImageSize.Width;
                        }
                    }
                }
                else {
                    ushort[] tempResize = new ushort[8192];
                    ushort* pInSharedSrc = (ushort*) pSrc;
                    pInSharedSrc += (imageSize.Width * srcRect.Top);
                    pInSharedSrc += srcRect.Left;
                    ushort* pOut = (ushort*) newImage;
                    ushort* pOutRow = pOut + (newImageSize.Width * (newImageSize.Height-srcRect.Height));

                    // scale the rows
                    for (y=0; y<srcRect.Height; y++)
                    {
                        int i;        // loop counter
                        int filter=0;   // subscript into the filter table
                        int sum;      // source pixel * pixel weight

                            // interpolate one row at a time
                        for (x=0; x<newImageSize.Width; x++)
                            {
                                sum = 0;
                                i = 0;
                                while (i < windowSize)
                                {
                                    sum += contrib[filter].iweight * pInSharedSrc[contrib[filter].pixel];
                                    filter++;
                                    i++;
                                }

                                if (sum < 0) {
                                    *pOutRow = 0;
                                }
                                else {
                                    sum >>= 14;
                                    // Clamp to 65535 so an overshooting interpolated value does
                                    // not wrap to a small number.
                                    if (sum >= histogramRange)
                                    {
                                        *pOutRow = (ushort)(histogramRange-1);
                                    }
                                    else
                                    {
                                        *pOutRow = (ushort) sum;
                                    }
                                }
                                pOutRow++;
                            }

                        pInSharedSrc += imageSize.Width;
                    }
                    
                    // scale the columns
                    pInSharedSrc = pOut;
                    pInSharedSrc += (newImageSize.Width * (newImageSize.Height - srcRect.Height));
                    for (x = 0;x < newImageSize.Width;x++)
                    {
                        int i;        // loop counter
                        int sum;      // source pixel * pixel weight

                        // get one column
                        pOutRow = pInSharedSrc + x;
                        for (y = 0;y < srcRect.Height;y++)
                        {
                            tempResize[y] = *pOutRow;
                            pOutRow += newImageSize.Width;
                        }
                        
                        pOutRow = pOut + x;

                        // set the filter offset for this column
                        int nFilterOffset = newImageSize.Width * windowSize;

                        // interpolate on one row
                        for (y = 0;y < newImageSize.Height;y++)
                        {
                            sum = 0;
                            i = 0;
                            while (i < windowSize)
                            {
                                sum += contrib[nFilterOffset].iweight * tempResize [contrib[nFilterOffset].pixel];
                                nFilterOffset++;
                                i++;
                            }

                            if (sum < 0) {
                                *pOutRow = 0;
                            }
                            else {
                                sum >>= 14;
                                if (sum >= histogramRange)
                                {
                                    *pOutRow = (ushort)(histogramRange-1);
                                }
                                else
                                {
                                    *pOutRow = (ushort) sum;
                                }
                            }
                            pOutRow += newImageSize.Width;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Perform the interpolation for an 24-bit image that is being subsampled.
        /// </summary>
        /// <remarks>
        /// Mitchell interpolation has not yet been implemented for 24 bit images.
        /// </remarks>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample24(byte[]image,Size imageSize,Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
        }
        
        /// <summary>
        /// Perform the interpolation for an 24-bit image that is being supersampled.
        /// </summary>
        /// <remarks>
        /// Mitchell interpolation has not yet been implemented for 24 bit images.
        /// </remarks>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SuperSample24(byte[] image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
        }
        
        /// <summary>
        /// Mitchell-Netravali cubic with B = C = 1/3, returning the weight for a sample at distance
        /// t; the support is |t| &lt; 2 and the result is 0 outside it.
        /// </summary>
        float MitchellFilter(float t)
        {
             /* f(t) = 1/18*((12-9*B-6*C)|t|^3
                        +(-18+12*B+6*C)|t|^2
                        +(6-2*B))    , if |t| < 1
                      = 1/18*((-B-6*C)|t|^3
                        +(6*B+30*C)|t^2
                        +(-12*B-48*C)|t|
                        +(8*B+24*C))    , if 1 <= |t| < 2
                      = 0                , otherwise
            */
            float temp = t * t;
            // temp is taken before the sign flip because t*t does not depend on the sign.
            if (t < 0F) t = -t;
            if (t < 1.0F)
            {
                // Inner piece, |t| < 1: (7|t|^3 - 12t^2 + 16/3)/6. At t = 0 the weight is about
                // 0.889.
                t = ((7.0F * temp * t) + (-12.0F * temp) + 5.333333334F);
                return t/6f;
            }
            else if (t < 2.0F) {
                // Outer piece, 1 <= |t| < 2: (-7/3|t|^3 + 12t^2 - 20|t| + 32/3)/6. At t = 1 the
                // weight is about 0.056, and it reaches 0 at t = 2.
                t = (-2.333333332F * temp * t)+(12.0F * temp)+(-20F * t)+5.333333334F+5.333333334F;
                return t/6f;
            }
            else {
                return 0.0F;
            }
        }

        /// <summary>
        /// Builds fixed-point tap weights: first dW blocks for the horizontal pass, then dH blocks
        /// for the vertical pass, each block holding filterWidth*2+1 entries. pC must hold
        /// (dW+dH)*windowSize entries.
        /// </summary>
        void MakeFilterTable(int dW, int dH, int sW,int sH, Contrib[] pC)
        {
            int x, i, j, k;
            int n = 0;      // subscript into the filter table

            /* fill contribution arrays */
            for (x = 0; x < dW; x++) {
                float center, density, f;
                // Position of output pixel x in source coordinates. For sW=256 and dW=512, x=3
                // maps to 1.5.
                center = (float) x * (float) sW / dW;
                // First tap index; with center 1.5 and width 2 this gives left = 0 and taps 0..4.
                int left = (int) Math.Ceiling(center-filterWidth);
                j = left+filterWidth+filterWidth;
                for (i = left; i <= j; i++) {
                    f = center-i;
                    density = MitchellFilter(f);
                    // Taps outside the source are mirrored back inside: index -1 becomes 1, and
                    // index sW becomes sW-1.
                    if (i < 0)
                        k = -i;
                    else if (i >= sW)
                        k = sW - i + sW-1;
                    else
                        k = i;
                    pC[n].pixel = k;
                    // Weights are stored as fixed point scaled by 2^14, which matches the >> 14 in
                    // the resampling loops.
                    pC[n].iweight = (int)(density*16384);
                    ++n;
                }
            }
            for (x = 0; x < dH; x++) {
                float center, density, f;
                center = (float) x * (float) sH / dH;
                int left = (int) Math.Ceiling (center-filterWidth);
                j = left+filterWidth+filterWidth;
                for (i = left; i <= j; i++) {
                    f = center-i;
                    density = MitchellFilter(f);
                    if (i < 0)
                        k = -i;
                    else if (i >= sH)
                        k = sH - i + sH-1;
                    else
                        k = i;
                    pC[n].pixel = k;
                    pC[n].iweight= (int)(density*16384);
                    ++n;
                }
            }
        }

        /// <summary>
        /// One filter tap: the source index to read and its fixed-point weight.
        /// </summary>
        private struct Contrib {
            public int iweight;
            public int pixel;
        }
    }
}
