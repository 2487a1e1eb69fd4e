/*
 * Enlarges 8-bit and 16-bit images with a separable cubic filter using fixed-point weights. Both
 * passes share one kernel table built by CalculateMitchellCoordsAndKernels: it holds five taps per
 * output column, followed by five taps per output row. The first pass filters every source row
 * horizontally and writes the results into the bottom srcRect.Height rows of the output buffer.
 * The second pass copies each of those columns into a temporary buffer and filters it vertically
 * into the full output column. Weighted sums are scaled back by 14 bits and clamped to the range
 * of the sample type.
 */
using System;
using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    internal class MitchellInterpolator : Interpolator
    {
        /// <summary>
        /// Number of taps on each side of the centre; the kernel width is twice this plus one.
        /// </summary>
        int m_kernelEntriesPerRay = 2;

        internal MitchellInterpolator()
            : base()
        {

        }

        protected override void SubSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
           
        }

        /// <summary>
        /// Enlarges 8-bit samples, reading them as sbyte when signed is true and as byte otherwise.
        /// </summary>
        protected override unsafe void SuperSample8(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            fixed (byte* pimage = image)
            {
                int j;
                int i;
                int r;
                // This gives 2 * 2 + 1 = 5 taps per output sample.
                int kernelEntries = (m_kernelEntriesPerRay << 1) + 1;
                // One run of taps per output column plus one per output row. For example, a
                // 300x200 output needs (200 + 300) * 5 = 2500 entries.
                int kernelBounds = (newImageSize.Height + newImageSize.Width) * kernelEntries;
                MitchellKernelEntry[] kernels = new MitchellKernelEntry[kernelBounds];

                // The table depends only on the source and output sizes, so it is built once and
                // reused for every row and column.
                CalculateMitchellCoordsAndKernels(newImageSize.Width, newImageSize.Height, srcRect.Width, srcRect.Height,kernels);
              

                int rdum, sum;

                if (signed == true)
                {
                    // This only has to hold one column of srcRect.Height intermediate values; it
                    // is never smaller than 8192.
                    sbyte[] tbuffer = new sbyte[Math.Max(8192, srcRect.Height)];

                    sbyte* pdest;
                    sbyte* psrc = (sbyte*)pimage;

                    // psrc points at the top-left sample of the source rectangle, so kernel
                    // offsets P are relative to srcRect.Left.
                    psrc += imageSize.Width * srcRect.Top;
                    psrc += srcRect.Left;

                    pdest = (sbyte*)(void*)newImage;
                    // Horizontal results go into the last srcRect.Height rows of the output, which
                    // serve as the staging area for the vertical pass.
                    pdest += newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    // First group the rows.
                    for (j = 0; j < srcRect.Height; j++)
                    {
                        // Every source row uses the same horizontal taps, so the kernel index
                        // restarts at the first entry.
                        r = 0;

                        for (i = 0; i < newImageSize.Width; i++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                // Each weight is scaled by 16384, so the sum carries 14 fractional
                                // bits.
                                sum += kernels[r].k * (*(psrc + kernels[r].P));

                                r++;
                                rdum++;
                            }

                            // The shift removes the 14-bit scale before clamping to the sbyte
                            // range.
                            sum >>= 14;

                            if (sum > 127)
                                *pdest = 127;
                            else if (sum < -128)
                                *pdest = -128;
                            else
                                *pdest = (sbyte)sum;

                            pdest++;
                        }

                        psrc += imageSize.Width;
                    }

                    // Copy column out to temporary buffer and resample it.
                    psrc = (sbyte*)(void*)newImage;
                    // This points back at the staging rows written by the horizontal pass.
                    psrc = psrc + newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    for (i = 0; i < newImageSize.Width; i++)
                    {
                        // The column is copied out first because the vertical pass writes the same
                        // column from the top and would overwrite staged values it has not read
                        // yet.
                        pdest = psrc + i;

                        for (j = 0; j < srcRect.Height; j++)
                        {
                            tbuffer[j] = *pdest;
                            pdest += newImageSize.Width;
                        }

                        // Output for column i starts at the top row and steps down one full row
                        // per sample.
                        pdest = (sbyte*)(void*)newImage;

                        pdest += i;

                        // The vertical taps follow all newImageSize.Width horizontal runs in the
                        // table.
                        r = kernelEntries * newImageSize.Width;

                        for (j = 0; j < newImageSize.Height; j++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * tbuffer[kernels[r].P];

                                r++;
                                rdum++;
                            }

                            sum >>= 14;

                            if (sum > 127)
                                *pdest = 127;
                            else if (sum < -128)
                                *pdest = -128;
                            else
                                *pdest = (sbyte)sum;

                            pdest += newImageSize.Width;
                        }
                    }
                }
                else
                {
                    byte[] tbuffer = new byte[Math.Max(8192, srcRect.Height)];

                    byte* pdest;
                    byte* psrc = (byte*)pimage;
                    psrc += imageSize.Width * srcRect.Top;
                    psrc += srcRect.Left;

                    pdest = (byte*)(void*)newImage;
                    pdest += newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    // First group the rows.
                    for (j = 0; j < srcRect.Height; j++)
                    {
                        r = 0;

                        for (i = 0; i < newImageSize.Width; i++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * (*(psrc + kernels[r].P));

                                r++;
                                rdum++;
                            }

                            // A negative sum is set to 0 before shifting. Positive sums are
                            // shifted and capped at 255.
                            if (sum < 0)
                                *pdest = 0;
                            else
                            {
                                sum >>= 14;

                                if (sum > 255)
                                    *pdest = 255;
                                else
                                    *pdest = (byte)sum;
                            }

                            pdest++;
                        }

                        psrc += imageSize.Width;
                    }

                    // Copy column out to temporary buffer and resample it.
                    psrc = (byte*)(void*)newImage;
                    psrc = psrc + newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    for (i = 0; i < newImageSize.Width; i++)
                    {
                        pdest = psrc + i;

                        for (j = 0; j < srcRect.Height; j++)
                        {
                            tbuffer[j] = *pdest;
                            pdest += newImageSize.Width;
                        }

                        pdest = (byte*)(void*)newImage;

                        pdest += i;

                        r = kernelEntries * newImageSize.Width;

                        for (j = 0; j < newImageSize.Height; j++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * tbuffer[kernels[r].P];

                                r++;
                                rdum++;
                            }

                            if (sum < 0)
                                *pdest = 0;
                            else
                            {
                                sum >>= 14;

                                if (sum > 255)
                                    *pdest = 255;
                                else
                                    *pdest = (byte)sum;
                            }

                            pdest += newImageSize.Width;
                        }
                    }
                }
            }
        }

        protected override void SubSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            
        }

        /// <summary>
        /// Same two-pass scheme as SuperSample8, but on 16-bit samples read as short or ushort.
        /// </summary>
        protected override unsafe void SuperSample16(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            fixed (byte* pimage = image)
            {
                int rdum, sum;



                int j;
                int i;
                int r;
                // Unsigned results are capped at valueRange - 1, which is 65535.
                int valueRange = 65536;

                int kernelEntries = (m_kernelEntriesPerRay << 1) + 1;
                int kernelBounds = (newImageSize.Height + newImageSize.Width) * kernelEntries;
                MitchellKernelEntry[] kernels = new MitchellKernelEntry[kernelBounds];

                CalculateMitchellCoordsAndKernels(newImageSize.Width, newImageSize.Height, srcRect.Width, srcRect.Height, kernels);


                if (signed == true)
                {
                    short[] tbuffer = new short[Math.Max(8192, srcRect.Height)];

                    short* pdest;
                    // The pointer is typed as short, so the offsets below count samples, not
                    // bytes.
                    short* psrc = (short*)pimage;

                    psrc += imageSize.Width * srcRect.Top;
                    psrc += srcRect.Left;

                    pdest = (short*)(void*)newImage;
                    pdest += newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    // First group the rows.
                    for (j = 0; j < srcRect.Height; j++)
                    {
                        r = 0;

                        for (i = 0; i < newImageSize.Width; i++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * (*(psrc + kernels[r].P));

                                r++;
                                rdum++;
                            }

                            sum >>= 14;

                            if (sum > 32767)
                                *pdest = 32767;
                            else if (sum < -32768)
                                *pdest = -32768;
                            else
                                *pdest = (short)sum;

                            pdest++;
                        }

                        psrc += imageSize.Width;
                    }

                    // Copy column out to temporary buffer and do sample group 16 bits at a time.
                    psrc = (short*)(void*)newImage;
                    psrc = psrc + newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    for (i = 0; i < newImageSize.Width; i++)
                    {
                        pdest = psrc + i;

                        for (j = 0; j < srcRect.Height; j++)
                        {
                            tbuffer[j] = *pdest;
                            pdest += newImageSize.Width;
                        }

                        pdest = (short*)(void*)newImage;

                        pdest += i;

                        r = kernelEntries * newImageSize.Width;

                        for (j = 0; j < newImageSize.Height; j++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * tbuffer[kernels[r].P];

                                r++;
                                rdum++;
                            }

                            sum >>= 14;

                            if (sum > 32767)
                                *pdest = 32767;
                            else if (sum < -32768)
                                *pdest = -32768;
                            else
                                *pdest = (short)sum;

                            pdest += newImageSize.Width;
                        }
                    }
                }
                else
                {
                    ushort[] tbuffer = new ushort[Math.Max(8192, srcRect.Height)];

                    ushort* pdest;
                    ushort* psrc = (ushort*)pimage;

                    psrc += imageSize.Width * srcRect.Top;
                    psrc += srcRect.Left;

                    pdest = (ushort*)(void*)newImage;
                    pdest += newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    // First group the rows.
                    for (j = 0; j < srcRect.Height; j++)
                    {
                        r = 0;

                        for (i = 0; i < newImageSize.Width; i++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * (*(psrc + kernels[r].P));

                                r++;
                                rdum++;
                            }

                            if (sum < 0)
                            {
                                *pdest = 0;
                            }
                            else
                            {
                                sum >>= 14;

                                // This caps the result at 65535. A negative sum has already been
                                // set to 0 above.
                                if (sum >= valueRange)
                                    *pdest = (ushort)(valueRange - 1);
                                else
                                    *pdest = (ushort)sum;
                            }

                            pdest++;
                        }

                        psrc += imageSize.Width;
                    }

                    // Copy column out to temporary buffer and do sample group 16 bits at a time.
                    psrc = (ushort*)(void*)newImage;
                    psrc = psrc + newImageSize.Width * (newImageSize.Height - srcRect.Height);

                    for (i = 0; i < newImageSize.Width; i++)
                    {
                        pdest = psrc + i;

                        for (j = 0; j < srcRect.Height; j++)
                        {
                            tbuffer[j] = *pdest;
                            pdest += newImageSize.Width;
                        }

                        pdest = (ushort*)(void*)newImage;

                        pdest += i;

                        r = kernelEntries * newImageSize.Width;

                        for (j = 0; j < newImageSize.Height; j++)
                        {
                            sum = 0;
                            rdum = 0;

                            while (rdum < kernelEntries)
                            {
                                sum += kernels[r].k * tbuffer[kernels[r].P];

                                r++;
                                rdum++;
                            }

                            if (sum < 0)
                            {
                                *pdest = 0;
                            }
                            else
                            {
                                sum >>= 14;

                                if (sum >= valueRange)
                                    *pdest = (ushort)(valueRange - 1);
                                else
                                    *pdest = (ushort)sum;
                            }

                            pdest += newImageSize.Width;
                        }
                    }
                }
            }
        }

        protected override void SubSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
            
        }

        protected override void SuperSample24(byte[] image, Size imageSize, Rectangle srcRect, Size newImageSize, IntPtr newImage, bool signed)
        {
           
        }

        /// <summary>
        /// A piecewise cubic in |x| that is nonzero only for |x| &lt; 2, matching the two taps on
        /// each side of the centre.
        /// </summary>
        float CalculateMitchellFilter(float x)
        {
            float temp;
            float xsq = x * x;

            // xsq is computed before the sign flip; the square is the same either way.
            if (x < 0.0f)
                x = -x;

            if (x < 1.0f)
            {
                temp = 7.0f * xsq * x - 12.0f * xsq + 5.33333333333333f;
                return (temp / 6.0f);
            }
            else if (x < 2.0f)
            {
                temp = 12.0f * xsq - 2.3333333333333f * x * xsq - 20.0f * x + 5.33333333333333f + 5.3333333333333f;
                return (temp / 6.0f);
            }

            // Taps two or more source samples away from the centre get zero weight.
            return 0.0f;
        }

        /// <summary>
        /// Fills kernels with newWidth runs of horizontal taps, then newHeight runs of vertical
        /// taps. Each run holds 2 * m_kernelEntriesPerRay + 1 entries, so the array must have at
        /// least (newWidth + newHeight) * 5 slots.
        /// </summary>
        void CalculateMitchellCoordsAndKernels(int newWidth, int newHeight, int width, int height, MitchellKernelEntry[] kernels)
        {
            int i = 0;
            int k = 0;

            for (i = 0; i < newWidth; i++)
            {
                // Maps an output index back to a source position. For example, width 100, newWidth
                // 200 and i = 3 give center 1.5.
                float center = i * width / (float)(newWidth);

                // Continuing the example, ceil(1.5 - 2) = 0, so the taps cover source columns 0
                // through 4 at distances 1.5, 0.5, -0.5, -1.5 and -2.5.
                int total = (int)Math.Ceiling(center - m_kernelEntriesPerRay);

                int last = total + m_kernelEntriesPerRay + m_kernelEntriesPerRay;
                int actcoord;

                for (; total <= last; total++)
                {
                    float temp = center - total;
                    temp = CalculateMitchellFilter(temp);

                    // Out-of-range taps are mirrored at the edges: -1 maps to 1, and for width
                    // 100, column 101 maps to 98.
                    if (total < 0)
                        actcoord = -total;
                    else if (total >= width)
                    {
                        actcoord = width - total + width - 1;
                    }
                    else
                        actcoord = total;

                    // For very small images a mirrored coordinate can still fall outside the
                    // range, so it is clamped to [0, width - 1].
                    if (actcoord >= width)
                        actcoord = width - 1;
                    if (actcoord < 0)
                        actcoord = 0;


                    kernels[k].P = actcoord;
                    // The weight is stored as a fixed-point integer with 14 fractional bits, which
                    // the sampling loops undo with >> 14.
                    kernels[k].k = (int)(temp * 16384.0f);

                    k++;
                }
            }

            // The vertical runs continue from k after the horizontal ones, which is why the column
            // pass starts at kernelEntries * newWidth.
            for (i = 0; i < newHeight; i++)
            {
                float center = i * height / (float)(newHeight);


                int total = (int)Math.Ceiling(center - m_kernelEntriesPerRay);

                int last = total + m_kernelEntriesPerRay + m_kernelEntriesPerRay;
                int actcoord;

                for (; total <= last; total++)
                {
                    float temp = center - total;
                    temp = CalculateMitchellFilter(temp);

                    if (total < 0)
                        actcoord = -total;
                    else if (total >= height)
                    {
                        actcoord = height - total + height - 1;
                    }
                    else
                        actcoord = total;

                    if (actcoord >= height)
                        actcoord = height - 1;
                    if (actcoord < 0)
                        actcoord = 0;

                    kernels[k].P = actcoord;
                    kernels[k].k = (int)(temp * 16384.0f);

                    k++;
                }
            }
        }

        /// <summary>
        /// One filter tap: k is the weight scaled by 16384, and P is the source offset within a row
        /// or the index within the column buffer.
        /// </summary>
        struct MitchellKernelEntry
        {
            public int k;
            public int P;
        };
    }
}
