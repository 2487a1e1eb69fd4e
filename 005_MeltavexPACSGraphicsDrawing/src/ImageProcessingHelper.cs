using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Static class providing methods for image processing 
    /// </summary>
    public static partial class ImageProcessingHelper
    {

        /// <summary>
        /// Applies a linear kernel with a given width to a data buffer in one dimension
        /// </summary>
        /// <param name="srcBytePtr">pointer to the source buffer or edge pixels (in bytes)</param>
        /// <param name="srcType">data type of the source buffer or edge pixels</param>
        /// <param name="numChannels">number of channels (1 grayscale, 3 RGB)</param>
        /// <param name="srcCount">number of pixels in the source buffer</param>
        /// <param name="destPtr">pointer to the destination buffer (floating point type)</param>
        /// <param name="kernelPtr">pointer to the kernel buffer (floating point type)</param>
        /// <param name="kernelWidth">width of the kernel in number of elements</param>
        public static unsafe void ApplyLinearKernel(byte* srcBytePtr, Type srcType, 
            int numChannels, int srcCount, float* destPtr, float* kernelPtr, int kernelWidth)
        {
            //prepare loop counters
            int invalidhalf = (kernelWidth - 1) / 2;
            // invalidhalf is the number of taps on each side of the centre tap, and invalidpix is
            // the same reach in interleaved samples. Example: kernelWidth 5 with 3 channels gives
            // invalidhalf 2 and invalidpix 6.
            int invalidpix = numChannels * invalidhalf;

            //for float source type:
            if (srcType == typeof(float))
            {
                float* srcPtr = (float*)srcBytePtr;
                //************ process the left boundary values
                for (int dest = 0; dest < invalidpix; dest++)
                {
                    float sum = 0;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        // The tap index steps by numChannels so that only samples of the same
                        // channel are mixed. Example: dest 1, invalidpix 6, k 0 with 3 channels
                        // gives sth -5.
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth < 0)
                        {
                            // A tap that falls before the buffer start is clamped to the first
                            // sample of the same channel, which repeats the edge value.
                            sth = dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }

                //****** process the central buffer part
                float* sptr = srcPtr;
                // The central loop needs srcCount to be at least 2 * invalidpix. With fewer
                // samples this range is empty and the boundary loops below overlap.
                for (int dest = invalidpix; dest < srcCount - invalidpix; dest++)
                {
                    float sum = 0;
                    float* kptr = kernelPtr;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        // sptr begins at the leftmost tap of the window for dest. Because it is
                        // never offset, kernel tap k reads source sample dest - invalidpix + k *
                        // numChannels.
                        sum += (*kptr++) * (*sptr);
                        sptr += numChannels;
                    }
                    destPtr[dest] = sum;
                    // This rewinds the kernelWidth channel strides and then moves one sample
                    // forward, so the window slides to the next interleaved sample. Example:
                    // kernelWidth 5 with 3 channels rewinds 14 samples.
                    sptr -= kernelWidth * numChannels - 1;
                }

                //********** process the right boundary values
                for (int dest = srcCount - invalidpix; dest < srcCount; dest++)
                {
                    float sum = 0;
                    // lastbuffpix is the start of the last pixel. Adding dest % numChannels then
                    // selects the last sample of the same channel, provided srcCount is a multiple
                    // of numChannels.
                    int lastbuffpix = srcCount - numChannels;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth >= srcCount)
                        {
                            // A tap past the end is clamped to the last sample of the same
                            // channel, which repeats the right edge value.
                            sth = lastbuffpix + dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }
            }
            else if (srcType == typeof(byte))
            {
                //****** src type is byte
                byte* srcPtr = (byte*)srcBytePtr;
                //************ process the left boundary values
                for (int dest = 0; dest < invalidpix; dest++)
                {
                    float sum = 0;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth < 0)
                        {
                            sth = dest % numChannels;
                        }
                        // In the integer branches each sample is widened to float before it is
                        // weighted, so the sum does not overflow the source type.
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }

                //****** process the central buffer part
                byte* sptr = srcPtr;
                for (int dest = invalidpix; dest < srcCount - invalidpix; dest++)
                {
                    float sum = 0;
                    float* kptr = kernelPtr;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        sum += (*kptr++) * (*sptr);
                        sptr += numChannels;
                    }
                    destPtr[dest] = sum;
                    sptr -= kernelWidth * numChannels - 1;
                }

                //********** process the right boundary values
                for (int dest = srcCount - invalidpix; dest < srcCount; dest++)
                {
                    float sum = 0;
                    int lastbuffpix = srcCount - numChannels;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth >= srcCount)
                        {
                            sth = lastbuffpix + dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }
            }
            else if (srcType == typeof(sbyte))
            {
                //******* src type is signed byte
                sbyte* srcPtr = (sbyte*)srcBytePtr;
                //************ process the left boundary values
                for (int dest = 0; dest < invalidpix; dest++)
                {
                    float sum = 0;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth < 0)
                        {
                            sth = dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }

                //****** process the central buffer part
                sbyte* sptr = srcPtr;
                for (int dest = invalidpix; dest < srcCount - invalidpix; dest++)
                {
                    float sum = 0;
                    float* kptr = kernelPtr;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        sum += (*kptr++) * (*sptr);
                        sptr += numChannels;
                    }
                    destPtr[dest] = sum;
                    sptr -= kernelWidth * numChannels - 1;
                }

                //********** process the right boundary values
                for (int dest = srcCount - invalidpix; dest < srcCount; dest++)
                {
                    float sum = 0;
                    int lastbuffpix = srcCount - numChannels;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth >= srcCount)
                        {
                            sth = lastbuffpix + dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }
            }
            else if (srcType == typeof(ushort))
            {
                //******* src type is unsigned short
                ushort* srcPtr = (ushort*)srcBytePtr;
                //************ process the left boundary values
                for (int dest = 0; dest < invalidpix; dest++)
                {
                    float sum = 0;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth < 0)
                        {
                            sth = dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }

                //****** process the central buffer part
                ushort* sptr = srcPtr;
                for (int dest = invalidpix; dest < srcCount - invalidpix; dest++)
                {
                    float sum = 0;
                    float* kptr = kernelPtr;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        sum += (*kptr++) * (*sptr);
                        sptr += numChannels;
                    }
                    destPtr[dest] = sum;
                    sptr -= kernelWidth * numChannels - 1;
                }

                //********** process the right boundary values
                for (int dest = srcCount - invalidpix; dest < srcCount; dest++)
                {
                    float sum = 0;
                    int lastbuffpix = srcCount - numChannels;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth >= srcCount)
                        {
                            sth = lastbuffpix + dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }
            }
            else if (srcType == typeof(short))
            {
                //******* src type is signed short
                short* srcPtr = (short*)srcBytePtr;
                //************ process the left boundary values
                for (int dest = 0; dest < invalidpix; dest++)
                {
                    float sum = 0;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth < 0)
                        {
                            sth = dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }

                //****** process the central buffer part
                short* sptr = srcPtr;
                for (int dest = invalidpix; dest < srcCount - invalidpix; dest++)
                {
                    float sum = 0;
                    float* kptr = kernelPtr;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        sum += (*kptr++) * (*sptr);
                        sptr += numChannels;
                    }
                    destPtr[dest] = sum;
                    sptr -= kernelWidth * numChannels - 1;
                }

                //********** process the right boundary values
                for (int dest = srcCount - invalidpix; dest < srcCount; dest++)
                {
                    float sum = 0;
                    int lastbuffpix = srcCount - numChannels;
                    for (int k = 0; k < kernelWidth; k++)
                    {
                        int sth = dest - invalidpix + k * numChannels;
                        if (sth >= srcCount)
                        {
                            sth = lastbuffpix + dest % numChannels;
                        }
                        sum += kernelPtr[k] * srcPtr[sth];
                    }
                    destPtr[dest] = sum;
                }
            }
        }

        /// <summary>
        /// Applies the kernel separated to a GH 8 bit buffer
        /// </summary>
        /// <param name="sourceBuffer">input buffer</param>
        /// <param name="destBuffer">output buffer</param>
        /// <param name="rowkernel">row kernel</param>
        /// <param name="colkernel">col kernel</param>
        /// <param name="rowOperation">row operation to apply</param>
        /// <param name="imgParams">properties of the image to be processed</param>
        public static unsafe void ApplySeparableKernel(byte[] sourceBuffer, byte[] destBuffer, float[] rowkernel,
            float[] colkernel, RowOperation rowOperation, ImageParams imgParams)
        {
            int srclen = sourceBuffer.Length;
            int destlen = destBuffer.Length;

            fixed (byte* srcbuffer = sourceBuffer)
            {
                fixed (byte* destbuffer = destBuffer)
                {
                    // Both buffers stay pinned for the whole pointer overload call, so the GC
                    // cannot move them while it runs.
                    ApplySeparableKernel(srcbuffer, destbuffer, rowkernel, colkernel,
                        rowOperation, imgParams);
                }
            }
        }

        /// <summary>
        /// Applies the kernel separated (rows first, then columns) to an image buffer
        /// </summary>
        /// <param name="srcBuffer">input buffer</param>
        /// <param name="destBuffer">output buffer, of the same size and type as the input</param>
        /// <param name="rowkernel">row kernel</param>
        /// <param name="colkernel">col kernel</param>
        /// <param name="rowOperation">operation applied to each row after the row pass, or null</param>
        /// <param name="imgParams">properties of the image to be processed</param>
        public static unsafe void ApplySeparableKernel(byte* srcBuffer, byte* destBuffer, float[] rowkernel,
            float[] colkernel, RowOperation rowOperation, ImageParams imgParams)
        {
            int w = imgParams.Width;
            int h = imgParams.Height;
            int channels = imgParams.ChannelNum;
            Type type = imgParams.DataType;
            int rowSamples = w * channels;
            int rowBytes = rowSamples * imgParams.BytesPerSample;
            float[] rows = new float[rowSamples * h];
            float[] column = new float[rowSamples];

            fixed (float* rowsPtr = rows)
            fixed (float* rowKernelPtr = rowkernel)
            fixed (float* columnPtr = column)
            {
                // Row pass: each image row is filtered into the float buffer.
                for (int y = 0; y < h; y++)
                {
                    ApplyLinearKernel(srcBuffer + y * rowBytes, type, channels, rowSamples,
                        rowsPtr + y * rowSamples, rowKernelPtr, rowkernel.Length);
                    if (rowOperation != null)
                    {
                        float[] row = new float[rowSamples];
                        Array.Copy(rows, y * rowSamples, row, 0, rowSamples);
                        rowOperation(row, row);
                        Array.Copy(row, 0, rows, y * rowSamples, rowSamples);
                    }
                }

                // Column pass: each output row is the weighted sum of the filtered rows around it;
                // rows past the top or bottom edge repeat the edge row.
                int half = (colkernel.Length - 1) / 2;
                for (int y = 0; y < h; y++)
                {
                    Array.Clear(column, 0, rowSamples);
                    for (int k = 0; k < colkernel.Length; k++)
                    {
                        int sy = Math.Max(0, Math.Min(h - 1, y - half + k));
                        AddLinearScalar(typeof(float), (byte*)(rowsPtr + sy * rowSamples), rowSamples, colkernel[k], columnPtr);
                    }
                    CopyLinearScalar(columnPtr, rowSamples, 1f, destBuffer + y * rowBytes, type);
                }
            }
        }

        /// <summary>
        /// linear scale and write to an output buffer
        /// </summary>
        /// <param name="srcPtr">input buffer</param>
        /// <param name="srcCount">length of the input buffer</param>
        /// <param name="scalar">scalar</param>
        /// <param name="destBytePtr">output buffer</param>
        /// <param name="destType">data type of the output buffer</param>
        public static unsafe void CopyLinearScalar(float* srcPtr, int srcCount,
            float scalar, byte* destBytePtr, Type destType)
        {
            // Integer targets round half up by adding 0.5 and clamp to the type's range before the
            // cast truncates. Example: 254.6 becomes 255, and -3 becomes 0. An unrecognised
            // destType writes nothing.
            if (destType == typeof(byte))
            {
                //designed variable type: byte
                byte* destPtr = (byte*)destBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ = (byte)Math.Max(0, Math.Min(255, 0.5f + scalar * (*srcPtr++)));
                }
            }
            else if (destType == typeof(sbyte))
            {
                //designed variable type: sbyte
                sbyte* destPtr = (sbyte*)destBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ = (sbyte)Math.Max(-128, Math.Min(127, 0.5f + scalar * (*srcPtr++)));
                }
            }
            else if (destType == typeof(ushort))
            {
                //designed variable type: ushort
                ushort* destPtr = (ushort*)destBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ = (ushort)Math.Max(0, Math.Min(65535, 0.5f + scalar * (*srcPtr++)));
                }
            }
            else if (destType == typeof(short))
            {
                //designed variable type: short
                short* destPtr = (short*)destBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ = (short)Math.Max(-32768, Math.Min(32767, 0.5f + scalar * (*srcPtr++)));
                }
            }
            else if (destType == typeof(float))
            {
                //designed variable format: float
                float* destPtr = (float*)destBytePtr;
                // Float output is scaled only. It is neither rounded nor clamped.
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ = scalar * (*srcPtr++);
                }
            }
        }

        /// <summary>
        /// linear scale and write to an output buffer
        /// </summary>
        /// <param name="srcType">source buffer data type</param>
        /// <param name="srcBytePtr">pointer to the input buffer</param>
        /// <param name="srcCount">length of the source buffer</param>
        /// <param name="scalar">scalar</param>
        /// <param name="destPtr">output buffer</param>
        public static unsafe void AddLinearScalar(Type srcType, byte* srcBytePtr, int srcCount,
            float scalar, float* destPtr)
        {
            // This accumulates into destPtr instead of overwriting it, so destPtr must be
            // initialised first. Repeated calls build a weighted sum.
            if (srcType == typeof(byte))
            {
                //designed variable type: byte
                byte* srcPtr = (byte*)srcBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ += scalar * (*srcPtr++);
                }
            }
            else if (srcType == typeof(sbyte))
            {
                //designed variable type: sbyte
                sbyte* srcPtr = (sbyte*)srcBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ += scalar * (*srcPtr++);
                }
            }
            else if (srcType == typeof(ushort))
            {
                //designed variable type: ushort
                ushort* srcPtr = (ushort*)srcBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ += scalar * (*srcPtr++);
                }
            }
            // This test is a separate if, not an else-if, so it runs even after an earlier branch
            // has matched.
            if (srcType == typeof(short))
            {
                //designed variable type: short
                short* srcPtr = (short*)srcBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ += scalar * (*srcPtr++);
                }
            }
            else if (srcType == typeof(float))
            {
                //designed variable format: float
                float* srcPtr = (float*)srcBytePtr;
                for (int k = 0; k < srcCount; k++)
                {
                    *destPtr++ += scalar * (*srcPtr++);
                }
            }
        }

        /// <summary>
        /// create a Gaussian kernel
        /// </summary>
        /// <param name="sigma">parameter for the Gaussian weighting function</param>
        /// <param name="size">number of kernel elements</param>
        /// <returns>kernel</returns>
        public static float[] CreateGaussian1DKernel(float sigma, int size)
        {
            float s2 = sigma * sigma;
            // c is the normal density normalisation 1/(sqrt(2*pi)*sigma), so the kernel sum
            // approaches 1 only when size covers several sigma. A sigma of zero produces NaN or
            // infinite values.
            double c = 1.0 / (Math.Sqrt(2.0 * Math.PI) * sigma);
            float[] kernel = new float[size];
            for (int k = 0; k < size; k++)
            {
                // For odd sizes the centre is at size/2. Example: size 5 gives offsets -2..2. For
                // even sizes the offsets are asymmetric, with size 4 giving -2..1.
                float r = (float)(k - size / 2);
                kernel[k] = (float)(Math.Exp(-r * r / (2.0f * s2)) * c);
            }
            return kernel;
        }

        /// <summary>
        /// Image parameter structure
        /// </summary>
        public class ImageParams
        {
            /// <summary>
            /// is current image buffer a color image 
            /// </summary>
            public bool IsColorImage { get; set; }
            /// <summary>
            /// is poximage data type is signed
            /// </summary>
            public bool Signed { get; set; }
            /// <summary>
            /// bits per sample
            /// </summary>
            public int Bpp { get; set; }
            /// <summary>
            /// width of the image in pixels
            /// </summary>
            public int Width { get; set; }
            /// <summary>
            /// height of th image in pixels
            /// </summary>
            public int Height { get; set; }
            /// <summary>
            /// number of channels (3 RGB color image, 1 grayscale image)
            /// </summary>
            public int ChannelNum
            {
                get
                {
                    return IsColorImage ? 3 : 1;
                }
            }
            /// <summary>
            /// bytes per sample in one channel (greyscale or r, g or b)
            /// </summary>
            public int BytesPerSample
            {
                get
                {
                    // Any Bpp above 8 is stored in two bytes, so for example 12-bit data is read
                    // as 16-bit.
                    return (Bpp <= 8) ? 1 : 2;
                }
            }
            /// <summary>
            /// data type of the source data
            /// </summary>
            public Type DataType
            {
                get
                {
                    // Colour images are unaffected by this property. ApplyKernel treats them as
                    // unsigned 8-bit whatever Signed and Bpp are set to.
                    if (BytesPerSample == 1 && Signed)
                    {
                        return typeof(sbyte);
                    }
                    else if (BytesPerSample == 2 && Signed)
                    {
                        return typeof(short);
                    }
                    else if (BytesPerSample == 2 && !Signed)
                    {
                        return typeof(ushort);
                    }
                    else
                    {
                        // Unsigned samples of 8 bits or fewer map to byte, and this is also the
                        // fallback.
                        return typeof(byte);
                    }
                }
            }
        }

        /// <summary>
        /// function delegate
        /// </summary>
        /// <param name="src">source buffer</param>
        /// <param name="dest">destination buffer</param>
        public unsafe delegate void RowOperation(float[] src, float[] dest);

        /// <summary>
        /// Applies a 3x3 kernel to a buffer
        /// </summary>
        /// <param name="sourceBuffer">input image buffer</param>
        /// <param name="destBuffer">output image buffer</param>
        /// <param name="kernel">3x3 kernel to apply</param>
        /// <param name="weight">normalization weight of the kernel</param>
        /// <param name="imgParams">parameters of the input image</param>
        public static unsafe void ApplyKernel(byte[] sourceBuffer, byte[] destBuffer, float[][] kernel,
            float weight, ImageParams imgParams)
        {
            // weight divides every sum. A weight of zero produces an infinite iw.
            float iw = 1.0f / weight;
            bool isColorImage = imgParams.IsColorImage;
            int w = imgParams.Width;
            int h = imgParams.Height;
            bool signed = imgParams.Signed;
            int bpp = imgParams.Bpp;

            fixed (byte* destPtr = destBuffer)
            {
                fixed (byte* srcPtr = sourceBuffer)
                {
                    // The first and last rows and columns are never written, so destBuffer keeps
                    // whatever it already held there.
                    if (isColorImage)
                    {
                        //color image
                        byte* sptr = srcPtr;
                        byte* dptr = destPtr;
                        // Colour data is packed 3 bytes per pixel with no row padding, so the row
                        // stride is 3 * w.
                        int stridew = 3 * w;
                        for (int i = 1; i < h - 1; i++) //skip first and last two rows
                        {
                            // Byte offsets of the left, centre and right neighbours within a row
                            // are 0, 3 and 6. The loop writes at prevRp1, which is the centre
                            // pixel.
                            int prevRp1 = 3; //iterator: 2 pixels behind pp (+1 so compiler can evaluate offset to row start)
                            int prevRp2 = 0; //iterator: 1 pixel behind pp
                            int prevR = 6; //iterator: 3 pixels behind pp (pointer for kernel[.][x])
                            while (prevRp1 < (w - 1) * 3) //skip first and last two pixels
                            {
                                float rr = 0, rg = 0, rb = 0;
                                int prevrow = (i - 1) * stridew;
                                for (int k = 0; k < 3; k++)
                                {
                                    // Channels are read in buffer order as byte 0, 1 and 2,
                                    // accumulating into rb, rg and rr. Each channel is filtered on
                                    // its own.
                                    rb += kernel[k][0] * sptr[prevrow + prevRp2];
                                    rb += kernel[k][1] * sptr[prevrow + prevRp1];
                                    rb += kernel[k][2] * sptr[prevrow + prevR];
                                    rg += kernel[k][0] * sptr[prevrow + prevRp2 + 1];
                                    rg += kernel[k][1] * sptr[prevrow + prevRp1 + 1];
                                    rg += kernel[k][2] * sptr[prevrow + prevR + 1];
                                    rr += kernel[k][0] * sptr[prevrow + prevRp2 + 2];
                                    rr += kernel[k][1] * sptr[prevrow + prevRp1 + 2];
                                    rr += kernel[k][2] * sptr[prevrow + prevR + 2];

                                    prevrow += stridew;
                                }
                                rr *= iw;
                                rg *= iw;
                                rb *= iw;
                                // Clamping to 0..255 before the byte cast prevents wraparound. The
                                // cast then truncates without rounding.
                                rr = (rr > 255) ? 255 : ((rr < 0) ? 0 : rr);
                                rg = (rg > 255) ? 255 : ((rg < 0) ? 0 : rg);
                                rb = (rb > 255) ? 255 : ((rb < 0) ? 0 : rb);
                                // prevrow is reused here as the start offset of the current row,
                                // for the write.
                                prevrow = i * stridew;
                                //set result
                                dptr[prevrow + prevRp1] = (byte)rb;
                                dptr[prevrow + prevRp1 + 1] = (byte)rg;
                                dptr[prevrow + prevRp1 + 2] = (byte)rr;
                                prevRp1 += 3;
                                prevRp2 += 3;
                                prevR += 3;
                            }
                        }
                    }
                    else if (bpp <= 8)
                    {
                        if (!signed)
                        {
                            //8 bits, unsigned
                            byte* sptr = srcPtr;
                            byte* dptr = destPtr;
                            for (int i = 1; i < h - 1; i++) //skip first and last two rows
                            {
                                // Single-channel data: the three row offsets are in samples, not
                                // bytes. The pointer type sets the byte width.
                                int prevrow = (i - 1) * w;
                                int currrow = i * w;
                                int nextrow = (i + 1) * w;
                                int prevRp1 = 1; //iterator: 2 pixels behind pp (+1 so compiler can evaluate offset to row start)
                                int prevRp2 = 0; //iterator: 1 pixel behind pp
                                int prevR = 2; //iterator: 3 pixels behind pp (pointer for kernel[.][x])
                                // The loop ends at column w-2, which leaves the last column
                                // unwritten.
                                while (prevRp1 < w - 1) //skip first and last two pixels or values
                                {
                                    float r = kernel[0][0] * sptr[prevrow + prevRp2];
                                    r += kernel[0][1] * sptr[prevrow + prevRp1];
                                    r += kernel[0][2] * sptr[prevrow + prevR];
                                    r += kernel[1][0] * sptr[currrow + prevRp2];
                                    r += kernel[1][1] * sptr[currrow + prevRp1];
                                    r += kernel[1][2] * sptr[currrow + prevR];
                                    r += kernel[2][0] * sptr[nextrow + prevRp2];
                                    r += kernel[2][1] * sptr[nextrow + prevRp1];
                                    r += kernel[2][2] * sptr[nextrow + prevR];
                                    r *= iw;
                                    r = (r > 255) ? 255 : ((r < 0) ? 0 : r);
                                    //set result
                                    dptr[currrow + prevRp1] = (byte)r;
                                    prevRp1++;
                                    prevRp2++;
                                    prevR++;
                                }
                            }
                        }
                        else
                        {
                            //8 bits, signed
                            sbyte* sptr = (sbyte*)srcPtr;
                            sbyte* dptr = (sbyte*)destPtr;
                            for (int i = 1; i < h - 1; i++) //skip first and last two rows
                            {
                                int prevrow = (i - 1) * w;
                                int currrow = i * w;
                                int nextrow = (i + 1) * w;
                                int prevRp1 = 1; //iterator: 2 pixels behind pp (+1 so compiler can evaluate offset to row start)
                                int prevRp2 = 0; //iterator: 1 pixel behind pp
                                int prevR = 2; //iterator: 3 pixels behind pp (pointer for kernel[.][x])
                                while (prevRp1 < w - 1) //skip first and last two pixels or values
                                {
                                    float r = kernel[0][0] * sptr[prevrow + prevRp2];
                                    r += kernel[0][1] * sptr[prevrow + prevRp1];
                                    r += kernel[0][2] * sptr[prevrow + prevR];
                                    r += kernel[1][0] * sptr[currrow + prevRp2];
                                    r += kernel[1][1] * sptr[currrow + prevRp1];
                                    r += kernel[1][2] * sptr[currrow + prevR];
                                    r += kernel[2][0] * sptr[nextrow + prevRp2];
                                    r += kernel[2][1] * sptr[nextrow + prevRp1];
                                    r += kernel[2][2] * sptr[nextrow + prevR];
                                    r *= iw;
                                    // The clamp keeps the result within the sbyte range before the
                                    // cast.
                                    r = (r > 127) ? 127 : ((r < -128) ? -128 : r);
                                    //set result
                                    dptr[currrow + prevRp1] = (sbyte)r;
                                    prevRp1++;
                                    prevRp2++;
                                    prevR++;
                                }
                            }
                        }
                    }
                    else if (!signed)
                    {
                        //16 bits, unsigned
                        ushort* sptr = (ushort*)srcPtr;
                        ushort* dptr = (ushort*)destPtr;
                        for (int i = 1; i < h - 1; i++) //skip first and last two rows
                        {
                            int prevrow = (i - 1) * w;
                            int currrow = i * w;
                            int nextrow = (i + 1) * w;
                            int prevRp1 = 1; //iterator: 2 pixels behind pp (+1 so compiler can evaluate offset to row start)
                            int prevRp2 = 0; //iterator: 1 pixel behind pp
                            int prevR = 2; //iterator: 3 pixels behind pp (pointer for kernel[.][x])
                            while (prevRp1 < w - 1) //skip first and last two pixels or values
                            {
                                float r = kernel[0][0] * sptr[prevrow + prevRp2];
                                r += kernel[0][1] * sptr[prevrow + prevRp1];
                                r += kernel[0][2] * sptr[prevrow + prevR];
                                r += kernel[1][0] * sptr[currrow + prevRp2];
                                r += kernel[1][1] * sptr[currrow + prevRp1];
                                r += kernel[1][2] * sptr[currrow + prevR];
                                r += kernel[2][0] * sptr[nextrow + prevRp2];
                                r += kernel[2][1] * sptr[nextrow + prevRp1];
                                r += kernel[2][2] * sptr[nextrow + prevR];
                                r *= iw;
                                r = (r > 65535) ? 65535 : ((r < 0) ? 0 : r);
                                //set result
                                dptr[currrow + prevRp1] = (ushort)r;
                                prevRp1++;
                                prevRp2++;
                                prevR++;
                            }
                        }
                    }
                    else
                    {
                        //16 bits, signed
                        short* sptr = (short*)srcPtr;
                        short* dptr = (short*)destPtr;
                        for (int i = 1; i < h - 1; i++) //skip first and last two rows
                        {
                            int prevrow = (i - 1) * w;
                            int currrow = i * w;
                            int nextrow = (i + 1) * w;
                            int prevRp1 = 1; //iterator: 2 pixels behind pp (+1 so compiler can evaluate offset to row start)
                            int prevRp2 = 0; //iterator: 1 pixel behind pp
                            int prevR = 2; //iterator: 3 pixels behind pp (pointer for kernel[.][x])
                            while (prevRp1 < w - 1) //skip first and last two pixels or values
                            {
                                float r = kernel[0][0] * sptr[prevrow + prevRp2];
                                r += kernel[0][1] * sptr[prevrow + prevRp1];
                                r += kernel[0][2] * sptr[prevrow + prevR];
                                r += kernel[1][0] * sptr[currrow + prevRp2];
                                r += kernel[1][1] * sptr[currrow + prevRp1];
                                r += kernel[1][2] * sptr[currrow + prevR];
                                r += kernel[2][0] * sptr[nextrow + prevRp2];
                                r += kernel[2][1] * sptr[nextrow + prevRp1];
                                r += kernel[2][2] * sptr[nextrow + prevR];
                                r *= iw;
                                r = (r > 32767) ? 32767 : ((r < -32768) ? -32768 : r);
                                //set result
                                dptr[currrow + prevRp1] = (short)r;
                                prevRp1++;
                                prevRp2++;
                                prevR++;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// write RGB image to file
        /// </summary>
        /// <param name="pixData">pixel data buffer</param>
        /// <param name="w">width of the image in pixels</param>
        /// <param name="h">height of the image in pixels</param>
        /// <param name="filename">file name</param>
        /// <param name="fileFormat">file format</param>
        public static unsafe void WriteToImageRGB(byte[] pixData, int w, int h, string filename,
            ImageFormat fileFormat)
        {
            // Create a System.Drawing.Bitmap.
            using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                // Create a destination System.Drawing.Rectangle.
                Rectangle destRect = new Rectangle(0, 0, w, h);

                // Lock the bitmap's bits to write.
                BitmapData bmpData = bmp.LockBits(destRect, ImageLockMode.WriteOnly,
                    PixelFormat.Format24bppRgb);

                // Set up the data pointers.
                for (int i = 0; i < h; i++)
                {
                    // Bitmap rows are Stride bytes apart, and Stride can exceed 3 * w because of
                    // padding. Each row is therefore addressed from Scan0 and not written as one
                    // block.
                    byte* ptr = (byte*)bmpData.Scan0 + bmpData.Stride * i;
                    for (int j = 0; j < w; j++)//with step 3 due to 24 bit format
                    {
                        //grayscale to RGB
                        int idx = i * w + j;
                        // pixData holds one grey byte per pixel, which is copied into the B, G and
                        // R bytes.
                        byte v = pixData[idx];
                        *ptr++ = v;
                        *ptr++ = v;
                        *ptr++ = v;
                    }
                }
                // Unlock the bits.
                bmp.UnlockBits(bmpData);

                bmp.Save(filename, fileFormat);
            }
        }

        /// <summary>
        /// Write Test Image
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="pixels"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public static unsafe void WriteTestImages(string filename,byte[] pixels, int w, int h)
        {
            // Create a System.Drawing.Bitmap.
            using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                // Create a destination System.Drawing.Rectangle.
                Rectangle destRect = new Rectangle(0, 0, w, h);

                // Lock the bitmap's bits to write.
                BitmapData bmpData = bmp.LockBits(destRect, ImageLockMode.WriteOnly,
                    PixelFormat.Format24bppRgb);

                // Set up the data pointers.
                for (int i = 0; i < h; i++)
                {
                    byte* ptr = (byte*)bmpData.Scan0 + bmpData.Stride * i;
                    for (int j = 0; j < w; j++)//with step 3 due to 24 bit format
                    {
                        //pixels
                        int idx = i * w + j;
                        byte v = pixels[idx];
                        *ptr++ = v;
                        *ptr++ = v;
                        *ptr++ = v;
                    }
                }
                // Unlock the bits.
                bmp.UnlockBits(bmpData);

                // The output path is fixed to a png in c:\temp, so fileFormat-style options do not
                // apply here.
                bmp.Save(@"c:\temp\"+filename+".png", ImageFormat.Png);
            }
        }

        /// <summary>
        /// write ARGB image to file
        /// </summary>
        /// <param name="pixData">pixel data buffer</param>
        /// <param name="w">width of the image in pixels</param>
        /// <param name="h">height of the image in pixels</param>
        /// <param name="filename">file name</param>
        /// <param name="fileFormat">file format</param>
        public static void WriteToImageARGB(byte[] pixData, int w, int h, string filename,
            ImageFormat fileFormat)
        {
            // Create a System.Drawing.Bitmap.
            using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                // Create a destination System.Drawing.Rectangle.
                Rectangle destRect = new Rectangle(0, 0, w, h);

                // Lock the bitmap's bits to write.
                BitmapData bmpData = bmp.LockBits(destRect, ImageLockMode.WriteOnly,
                    PixelFormat.Format32bppArgb);

                // This copies Stride * Height bytes, so pixData must be laid out with the bitmap's
                // stride, which is 4 * w for 32bpp, and be at least that long.
                Marshal.Copy(pixData, 0, bmpData.Scan0, bmpData.Stride * bmpData.Height);
               
                // Unlock the bits.
                bmp.UnlockBits(bmpData);

                bmp.Save(filename, fileFormat);
            }
        }

        /// <summary>
        /// write RGB image to file
        /// </summary>
        /// <param name="bm32argb">32 bit ARGB bitmap</param>
        /// <param name="filename">file name</param>
        /// <param name="fileFormat">file format</param>
        public static void WriteToImageRGB(Bitmap bm32argb, string filename, ImageFormat fileFormat)
        {
            using (Bitmap bm24rgb = new Bitmap(bm32argb.Width, bm32argb.Height, PixelFormat.Format24bppRgb))
            {
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm24rgb))
                {
                    // Drawing onto a 24bpp target drops the alpha channel by compositing onto that
                    // target.
                    gr.DrawImage(bm32argb, new Rectangle(0, 0, bm24rgb.Width, bm24rgb.Height));
                    bm24rgb.Save(filename, fileFormat);
                }
            }
        }

        /// <summary>
        /// write grayscale image to file
        /// </summary>
        /// <param name="pixBuffer">pixel data buffer</param>
        /// <param name="width">width of the image in pixels</param>
        /// <param name="height">height of the image in pixels</param>
        /// <param name="filename">file name</param>
        /// <param name="fileFormat">file format</param>
        public static unsafe void WriteToImageGrayIndexed(byte[] pixBuffer, int width, int height, string filename,
            ImageFormat fileFormat)
        {
            // Create a System.Drawing.Bitmap.
            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
            {
                // Create a destination System.Drawing.Rectangle.
                Rectangle destRect = new Rectangle(0, 0, width, height);

                // Lock the bitmap's bits to write.
                BitmapData bmpData = bmp.LockBits(destRect, ImageLockMode.WriteOnly,
                    PixelFormat.Format8bppIndexed);

                // Set up the data pointers.
                for (int i = 0; i < height; i++)
                {
                    // An 8bpp indexed bitmap keeps its default palette, so stored byte values are
                    // palette indices and not guaranteed grey levels.
                    byte* ptr = (byte*)bmpData.Scan0 + bmpData.Stride * i;
                    for (int j = 0; j < width; j++)
                    {
                        int idx = i * width + j;
                        byte v = pixBuffer[idx];
                        *ptr++ = v;
                    }
                }

                // Unlock the bits.
                bmp.UnlockBits(bmpData);

                bmp.Save(filename, fileFormat);
            }
        }

        /// <summary>
        /// Convert ARGB to 8 bit channel 1 image
        /// </summary>
        /// <param name="pix32ARGB">Input buffer</param>
        /// <param name="width">width of the image in pixels</param>
        /// <param name="height">height of the image in pixels</param>
        /// <returns>Output buffer</returns>
        public static byte[] ConvertARGBTo8Bit(byte[] pix32ARGB, int width, int height)
        {
            byte[] result = new byte[width * height];
            for (int i = 0; i < result.Length; i++)
            {
                // Only byte 1 of each 4-byte pixel is kept. In a Format32bppArgb memory layout
                // that is green, which equals the grey value when R, G and B are equal.
                result[i] = pix32ARGB[4 * i + 1];
            }
            return result;
        }

        /// <summary>
        /// Convert intensity buffer to RGB Bitmap
        /// </summary>
        /// <param name="pixData">input buffer</param>
        /// <param name="w">width of the image in pixels</param>
        /// <param name="h">height of the image in pixels</param>
        /// <returns>Bitmap</returns>
        public static unsafe Bitmap ConvertToRGBBitmap(byte[] pixData, int w, int h)
        {
            // Create a System.Drawing.Bitmap.
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);

            // Create a destination System.Drawing.Rectangle.
            Rectangle destRect = new Rectangle(0, 0, w, h);

            // Lock the bitmap's bits to write.
            BitmapData bmpData = bmp.LockBits(destRect, ImageLockMode.WriteOnly, 
                PixelFormat.Format24bppRgb);

            // Set up the data pointers.
            for (int i = 0; i < h; i++)
            {
                // The caller owns the returned bitmap and must dispose it.
                byte* ptr = (byte*)bmpData.Scan0 + bmpData.Stride * i;
                for (int j = 0; j < w; j++)//with step 3 due to 24 bit format
                {
                    //grayscale to RGB
                    int idx = i * w + j;
                    byte v = pixData[idx];
                    *ptr++ = v;
                    *ptr++ = v;
                    *ptr++ = v;
                }
            }
            // Unlock the bits.
            bmp.UnlockBits(bmpData);

            return bmp;
        }
    }
}
