/*
 * Adds up the channel values of every pixel written to it, keeping per-channel totals in R, G, B
 * and A and the number of pixels in Count. Integer channels are scaled to [0, 1] before summing.
 * Four pixel types are read straight from the raw buffer through pointers, and every other type is
 * decoded pixel by pixel through PixelValue.FromStream. Positions are ignored, so the Seek
 * overloads do nothing.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    using System.IO;

    public class Summation : IPixelDestination
    {
        private PixelType pixelType;
        public double R,G,B,A;
        public long Count;

        public Summation(PixelType pixelType)
        {
            R = G = B = A = 0;
            this.pixelType = pixelType;
        }

        private void Sum(PixelValue b)
        {
            Count++;
            R += b.R;
            G += b.G;
            B += b.B;
            A += b.A;
        }

        public PixelRegion PixelRegion
        {
            // Reports an Int32.MaxValue extent, because only values matter here.
            get { return new PixelRegion(Int32.MaxValue,Int32.MaxValue,pixelType); }
        }

        public void Seek(int x, int y, int z)
        {
        }

        public void Seek(int x, int y)
        {
        }

        /// <summary>
        /// count is a length in bytes, not in pixels.
        /// </summary>
        public unsafe void Write(byte[] buffer, int offset, int count)
        {
            fixed( byte* b = buffer )
            {
                switch (pixelType)
                {
                    case PixelType.UnsignedByte:
                        var buf = b + offset;
                        var end = b + offset + count;
                        // Each byte is one single-channel pixel divided by 255, so Count grows by
                        // the byte count.
                        while( buf<end )
                            R += (*buf++ / (double)(byte.MaxValue));
                        Count += (uint)count;
                        break;
                    case PixelType.UnsignedShort:
                    case PixelType.A8L8:
                        // UnsignedShort and A8L8 are both read as one ushort per pixel, added to R
                        // and scaled by 65535, so each pixel takes two bytes.
                        var bufs = (ushort*)(b + offset);
                        var ends = (ushort*)(b + offset + count);
                        while (bufs < ends)
                            R += (*bufs++ / (double)(ushort.MaxValue));
                        Count += (uint)count/2;
                        break;
                    case PixelType.ARGB:
                        var bufb = b + offset;
                        var endb = b + offset + count;
                        // Bytes are stored in B, G, R, A order, four per pixel.
                        while (bufb < endb)
                        {
                            B += (*bufb++ / (double)(byte.MaxValue));
                            G += (*bufb++ / (double)(byte.MaxValue));
                            R += (*bufb++ / (double)(byte.MaxValue));
                            A += (*bufb++ / (double)(byte.MaxValue));
                        }
                        Count += (uint)count/4;
                        break;
                    case PixelType.ABGR32F:
                        var buff = (float*)(b + offset);
                        var endf = (float*)(b + offset + count);
                        // Four floats per pixel in R, G, B, A order, added unscaled, so each pixel
                        // takes 16 bytes.
                        while (buff < endf)
                        {
                            R += *buff++;
                            G += *buff++;
                            B += *buff++;
                            A += *buff++;
                        }
                        Count += (uint)count/16;
                        break;
                    default:
                        // Decodes one pixel at a time until the slice is used up; Sum increments
                        // Count for each pixel.
                        var stream = new MemoryStream( buffer, offset, count );
                        while ( stream.Position < stream.Length )
                        {
                            PixelValue temp;
                            PixelValue.FromStream(pixelType, stream, out temp);
                            Sum(temp);
                        }
                        break;
                }
            }
        }

        public void SetPixelValue(PixelValue v, int x, int y, int z)
        {
            Sum(v);
        }

        public void SetPixelValue(PixelValue v, int x, int y)
        {
            Sum(v);
        }
    }
}
