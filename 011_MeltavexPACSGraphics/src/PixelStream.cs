/*
 * Reads and writes the pixels of a PixelRegion held in a Stream, described by a start offset, a
 * byte stride between rows and a byte stride between z slices, with rows optionally stored
 * bottom-up. CalculatePosition maps region coordinates to byte offsets, Seek moves the stream
 * there, and Read, Write and the pixel accessors then work from the stream's current position, so
 * each access seeks first. Fill copies the overlap of two regions row by row, converting between a
 * few pixel formats, and ToByte3D builds on it. Factory methods create streams from bitmaps or as
 * windows onto another stream's bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics
{
    public unsafe class PixelStream : IPixelSource, IPixelDestination
    {
        private readonly PixelRegion _region;
        private readonly Stream _stream;
        private readonly int _start; //beginning offset, in bytes, for the first pixel
        private readonly int _pixelSize; //size of the pixel value, in bytes
        private readonly int _stride; //#byte offset of the next pixel in y
        private readonly int _slice; //#byte offset of the next pixel in z
        /// <summary>
        /// When set, rows are stored bottom-up: row Y2 - 1 sits at the start offset and row Y1 one
        /// stride before the end of the slice.
        /// </summary>
        private bool _yFlipped = false;

        public PixelRegion PixelRegion
        {
            get { return _region; }
        }

        public bool YFlipped
        {
            get { return _yFlipped; }
            set { _yFlipped = value; }
        }
                
        // to provide access to a limited view of the stream
        public PixelStream(Stream stream, PixelRegion pixelRegion, int start, int ystride, int zstride)
        {
            _stream = stream;
            _start = start;
            _region = pixelRegion;
            _pixelSize = Util.PixelSize(pixelRegion.PixelType);
            _stride = ystride;
            _slice = zstride;
        }

        public PixelStream(Stream stream, PixelRegion pixelRegion, int start, int ystride)
            : this(stream, pixelRegion, start, ystride, ystride * pixelRegion.Height)
        {

        }

        /// <summary>
        /// Tightly packed layout: a 100-pixel-wide two-byte region gives a 200-byte row stride and
        /// 200 × Height bytes per slice.
        /// </summary>
        public PixelStream(Stream stream, PixelRegion pixelRegion, int start)
            : this(stream, pixelRegion, start, Util.PixelSize(pixelRegion.PixelType) * pixelRegion.Width,
                   (Util.PixelSize(pixelRegion.PixelType) * pixelRegion.Width) * pixelRegion.Height)
        {

        }

        // to provide access to a stream made up of all one type
        public PixelStream(Stream stream, int width, int height, int depth, PixelType type)
            : this(stream, new PixelRegion(width, height, depth, type), 0,
                   Util.PixelSize(type) * width, (Util.PixelSize(type) * width) * height)
        {

        }

        public PixelStream(Stream stream, int width, int height, PixelType type)
            : this(stream, new PixelRegion(width, height, type), 0,
                   Util.PixelSize(type) * width, (Util.PixelSize(type) * width) * height)
        {

        }

        public PixelStream(Stream stream, PixelRegion region)
            : this(stream, region, 0,
                   Util.PixelSize(region.PixelType) * region.Width, (Util.PixelSize(region.PixelType) * region.Width) * region.Height)
        {
            
        }

        /// <summary>
        /// The new region is the old one placed at the given z, and a slice stride of 0 maps every
        /// z to the same plane of bytes; the flip flag is carried over.
        /// </summary>
        public PixelStream(PixelStream pixelStream, int depth)
            : this(pixelStream._stream, new PixelRegion(pixelStream.PixelRegion, depth), pixelStream._start, pixelStream._stride, 0)
        {
            YFlipped = pixelStream.YFlipped;
        }

        public static PixelStream FromBitmap(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;


            // move the bitmap into memory 
            BitmapData d = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly,
                                          System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // with sufficient padding to read evenly


            int stride = d.Stride;

            // The locked stride can include row padding, so whole padded rows are copied and the
            // same stride is passed to the stream, which then skips the padding.
            byte[] data = new byte[stride * height];
            Marshal.Copy(d.Scan0, data, 0, data.Length);

            // The bitmap is unlocked once its pixels are copied; the stream reads only the managed
            // copy.
            bitmap.UnlockBits(d);

            return new PixelStream(new MemoryStream(data),
                                   new PixelRegion(width, height, 1, PixelType.ARGB),
                                   0, stride, stride * height);
        }
        
        public static PixelStream FromBitmapGrayscale(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;


            // move the bitmap into memory 
            BitmapData d = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // with sufficient padding to read evenly


            int stride = d.Stride;

            byte[] data = new byte[stride * height];
            Marshal.Copy(d.Scan0, data, 0, data.Length);

            bitmap.UnlockBits(d);

            // Packed one byte per pixel with no padding, so the row stride becomes width.
            byte[] l8Data = new byte[width * height];
            for (int j = 0; j < height; ++j)
            {
                for (int i = 0; i < width; ++i)
                {
                    // Takes the first byte of each 4-byte pixel, which in 32bpp ARGB memory order
                    // (blue, green, red, alpha) is the blue component.
                    l8Data[width * j + i] = data[stride * j + 4 * i];
                }
            }

            return new PixelStream(new MemoryStream(l8Data),
                new PixelRegion(width, height, 1, PixelType.UnsignedByte),
                0, width, width * height);
        }
        
        public static PixelStream FromIntersection(PixelStream pixelStream, PixelRegion pixelRegion)
        {
            // The window's start offset is taken from the parent's CalculatePosition at the
            // overlap's X1 and Z1 and a row chosen by the parent's flip flag.
            PixelRegion p = PixelRegion.FromIntersection(pixelStream.PixelRegion, pixelRegion);

            int position = 0; 
            
            if (pixelStream._yFlipped)
            {
                position = pixelStream.CalculatePosition(p.X1, p.Y1, p.Z1);
            }
            else
            {
                position = pixelStream.CalculatePosition(p.X1, p.Y2 - 1, p.Z1);
            }

            // The window shares the parent's Stream object, so seeking through either one moves
            // the same position.
            return new PixelStream(pixelStream._stream, p, position, pixelStream._stride, pixelStream._slice) { YFlipped = pixelStream.YFlipped};
        }

        public int MinBytesNeeded
        {
            // Offset of the last row of the last slice plus one row of pixels; a packed 4 × 3 × 2
            // region of two-byte pixels gives 0 + 24 × 1 + 8 × 2 + 2 × 4 = 48 bytes.
            get { return _start + _slice * (_region.Depth - 1) + _stride * (_region.Height - 1) + _pixelSize * _region.Width; }
        }

        public int CalculatePosition(int x, int y, int z)
        {
            if (_yFlipped)
            {
                // Rows are counted back from Y2 - 1: with Y1 = 20, Y2 = 23 and an 8-byte stride,
                // row 20 lies 16 bytes in, where the unflipped layout puts it at 0.
                return _start + _slice * (z - _region.Z1) + _stride * (_region.Y2 - y - 1) + _pixelSize * (x - _region.X1);
            }
            return _start + _slice * (z - _region.Z1) + _stride * (y - _region.Y1) + _pixelSize * (x - _region.X1);
        }
        public void Seek(int x, int y, int z)
        {
            _stream.Seek(CalculatePosition(x, y, z), SeekOrigin.Begin);
        }

        public void Seek(int x, int y)
        {
            Seek(x, y, 0);
        }

        public void Fill(IPixelDestination destination)
        {
            // Both regions use the same coordinate space, so only the overlap is copied, and it is
            // addressed with the same coordinates in source and destination.
            PixelRegion overlap = PixelRegion.FromIntersection(_region, destination.PixelRegion);

            if (overlap.IsEmpty)
            {
                return;
            }

            // we're only going to handle certain formats, because we can't
            // be sure that they're being read correctly

            PixelType source = PixelRegion.PixelType;
            PixelType dest = destination.PixelRegion.PixelType;

            // One overlap row in source and destination format; the buffer takes the larger of the
            // two so conversions can run in place.
            int slen = overlap.Width * Util.PixelSize(source);
            int dlen = overlap.Width * Util.PixelSize(dest);

            byte[] pdata = new byte[Math.Max(slen, dlen)];

            // Pinned once for the whole copy so the pointer loops can work on the row buffer
            // directly.
            fixed (byte* pPixels = pdata)
            {
                if (source == dest)
                {
                    // Same format: each row is read and written unchanged.
                    for (int z = overlap.Z1; z < overlap.Z2; z++)
                    {
                        for (int y = overlap.Y1; y < overlap.Y2; y++)
                        {
                            Seek(overlap.X1, y, z);
                            destination.Seek(overlap.X1, y, z);
                            _stream.Read(pdata, 0, slen);
                            destination.Write(pdata, 0, dlen);
                        }
                    }
                }
                else if (source == PixelType.RGB && dest == PixelType.ARGB)
                {
                    for (int z = overlap.Z1; z < overlap.Z2; z++)
                    {
                        for (int y = overlap.Y1; y < overlap.Y2; y++)
                        {
                            Seek(overlap.X1, y, z);
                            destination.Seek(overlap.X1, y, z);
                            _stream.Read(pdata, 0, slen);
                            // Runs backward from the row end because each 3-byte pixel grows to 4
                            // bytes, and running forward would overwrite source bytes not yet
                            // read; source pixel k ends up in bytes 4k to 4k+2, with 255 in byte
                            // 4k+3.
                            byte* s = (pPixels + dlen);
                            byte* sm = (pPixels + slen);
                            while (s > pPixels)
                            {
                                *--s = (byte)(255);
                                *--s = *--sm;
                                *--s = *--sm;
                                *--s = *--sm;
                            }
                            destination.Write(pdata, 0, dlen);
                        }
                    }
                }
                else if (source == PixelType.ARGB && dest == PixelType.RGB)
                {
                    for (int z = overlap.Z1; z < overlap.Z2; z++)
                    {
                        for (int y = overlap.Y1; y < overlap.Y2; y++)
                        {
                            Seek(overlap.X1, y, z);
                            destination.Seek(overlap.X1, y, z);
                            _stream.Read(pdata, 0, slen);
                            // Runs forward because output pixels are narrower, keeping the first
                            // three bytes of each 4-byte pixel and dropping the fourth.
                            byte* s = (pPixels);
                            byte* sm = (pPixels);
                            for (int x = 0; x < overlap.Width; x++)
                            {
                                *s++ = *sm++;
                                *s++ = *sm++;
                                *s++ = *sm++;
                                sm++;
                            }
                            destination.Write(pdata, 0, dlen);
                        }
                    }
                }
                else if (source == PixelType.SignedShort && dest == PixelType.UnsignedShort)
                {
                    for (int z = overlap.Z1; z < overlap.Z2; z++)
                    {
                        for (int y = overlap.Y1; y < overlap.Y2; y++)
                        {
                            Seek(overlap.X1, y, z);
                            destination.Seek(overlap.X1, y, z);
                            _stream.Read(pdata, 0, slen);
                            // Adds 32768, so -32768 becomes 0, 0 becomes 32768 and 32767 becomes
                            // 65535, in place since both types are two bytes.
                            short* s = (short*)(pPixels);
                            ushort* d = (ushort*)(pPixels);
                            for (int x = 0; x < overlap.Width; x++)
                            {
                                *d++ = (ushort)(*s++ - short.MinValue);
                            }
                            destination.Write(pdata, 0, dlen);
                        }
                    }
                }
                else if (source == PixelType.UnsignedShort && dest == PixelType.SignedShort)
                {
                    for (int z = overlap.Z1; z < overlap.Z2; z++)
                    {
                        for (int y = overlap.Y1; y < overlap.Y2; y++)
                        {
                            Seek(overlap.X1, y, z);
                            destination.Seek(overlap.X1, y, z);
                            _stream.Read(pdata, 0, slen);
                            // The inverse shift: 0 becomes -32768 and 65535 becomes 32767.
                            ushort* s = (ushort*)(pPixels);
                            short* d = (short*)(pPixels);
                            for (int x = 0; x < overlap.Width; x++)
                            {
                                *d++ = (short)(*s++ + short.MinValue);
                            }
                            destination.Write(pdata, 0, dlen);
                        }
                    }
                }
                else
                {
                    // Any pair of formats not handled above is rejected.
                    throw new ArgumentException("Incompatible pixel formats");
                }
            }
        }

        public void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            PixelRegion r = _region;

            // Coordinates outside the region are clamped to its nearest edge pixel, so x = -5 with
            // X1 = 0 reads column 0 and x = X2 reads column X2 - 1.
            if (x < r.X1)
            {
                x = r.X1;
            }
            if (x >= r.X2)
            {
                x = r.X2 - 1;
            }
            if (y < r.Y1)
            {
                y = r.Y1;
            }
            if (y >= r.Y2)
            {
                y = r.Y2 - 1;
            }
            if (z < r.Z1)
            {
                z = r.Z1;
            }
            if (z >= r.Z2)
            {
                z = r.Z2 - 1;
            }

            this.Seek(x, y, z);
            PixelValue.FromStream(r.PixelType, _stream, out pv);
        }

        public void GetPixelIntensities(int x, int y, int z, int length, float* pDestination)
        {
            // Unlike GetPixelValue this does not clamp, so x, y, z and the run of length pixels
            // must lie inside the region.
            this.Seek(x, y, z);
            PixelValue.FromStream(_region.PixelType, _stream, length, pDestination);
        }

        // returns a bit stream of pixels above threshold (in pixel space)
        // only handles unsigned byte and unsigned short formats
        public BitStream GetThreshold(float threshold)
        {
            // The threshold is given as a pixel value and is turned into the raw stored scale
            // through PixelInfo before comparing.
            int rawThreshold = (int)Math.Round((double)this.PixelRegion.PixelInfo.PixelValueToRawValue(threshold));

            BitStream v = new BitStream(this.PixelRegion.Size);
            
            // One full stride is read per row, then only the first Width pixels are tested; the
            // byte and ushort pointers keep advancing across the 64-pixel blocks of that row.
            byte[] data = new byte[_stride];

            fixed (byte* p = data)
            {
                for (int z = this.PixelRegion.Z1; z < this.PixelRegion.Z2; z++)
                {
                    for (int y = this.PixelRegion.Y1; y < this.PixelRegion.Y2; y++)
                    {
                        Seek(this.PixelRegion.X1, y, z); 
                        int length = this.PixelRegion.Width;
                        _stream.Read(data, 0, _stride);
                        byte* pby = p;
                        ushort* pus = (ushort*)p;
                        // Each row is packed 64 pixels per ulong; a last block of fewer pixels
                        // fills only the top bits.
                        for (int i = 0; i < length; i+= 64)
                        {
                            ulong bits = 0;
                            switch (this.PixelRegion.PixelType)
                            {
                                case PixelType.UnsignedByte:
                                    // The first pixel of a block gets the lowest used bit and the
                                    // last pixel bit 63: a full block puts pixel 0 at bit 0, a
                                    // 3-pixel block uses bits 61, 62 and 63; only pixels strictly
                                    // above the threshold set a bit.
                                    for (int n = (int)Math.Min(64, length - i) - 1; n >= 0; --n)
                                    {
                                        if (*pby++ > rawThreshold)
                                            bits |= (ulong)0x8000000000000000 >> n;
                                    }
                                    break;
                                case PixelType.UnsignedShort:
                                    for (int n = (int)Math.Min(64, length - i) - 1; n >= 0; --n)
                                    {
                                        if (*pus++ > rawThreshold)
                                            bits |= (ulong)0x8000000000000000 >> n;
                                    }
                                    break;
                            }
                            // Pixel types other than the two handled leave bits at 0, so every
                            // pixel reads as below threshold.
                            v.SetBlock(bits, i, y - this.PixelRegion.Y1, z - this.PixelRegion.Z1);
                        }
                    }
                }
            }

            return v;
        }

        public void GetPixelValue(int x, int y, out PixelValue pv)
        {
            GetPixelValue(x, y, 0, out pv);
        }

        public void SetPixelValue(PixelValue v, int x, int y, int z)
        {
            PixelType t = _region.PixelType;
            int size = Util.PixelSize(t);

            byte[] data = new byte[size];
            // The value is encoded in the region's pixel type into a one-pixel buffer, then
            // written at the pixel's offset without clamping.
            v.Write(t, data, 0);
            Seek(x, y, z);
            Write(data, 0, size);
        }

        public void SetPixelValue(PixelValue v, int x, int y)
        {
            SetPixelValue(v, x, y, 0);
        }


        public void Write(byte[] buffer, int offset, int count)
        {
            // Works at the current stream position, which Seek or an earlier Read or Write left
            // there.
            _stream.Write(buffer, offset, count);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public Bitmap ToBitmap(int targetwidth, int targetheight)
        {
            if (_region.PixelInfo.PixelType != PixelType.ARGB)
            {
                throw new Exception("Unsupported pixel type");
            }

            // Only the ARGB layout matches the bitmap's 32-bit format; the bitmap is cropped or
            // padded, not scaled, to the target size.
            Bitmap b = new Bitmap(targetwidth, targetheight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData d = b.LockBits(new Rectangle(0, 0, targetwidth, targetheight), ImageLockMode.WriteOnly,
                                     System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte[] data = new byte[d.Stride * d.Height];

            // Copies from the region's first z slice the rows and columns both sizes share; target
            // pixels beyond the region stay zero, which is transparent black.
            for (int j = 0; j < Math.Min(d.Height, _region.Height); j++)
            {
                Seek(_region.X1, _region.Y1 + j, _region.Z1);
                _stream.Read(data, j * d.Stride, Math.Min(targetwidth, _region.Width) * 4);
            }

            Marshal.Copy(data, 0, d.Scan0, d.Stride * d.Height);
            b.UnlockBits(d);
            
            

            return b;
        }

        public byte[] ToByte3D()
        {
            int x = _region.Width;
            int y = _region.Height;
            int z = _region.Depth;
            
            int fsize = Util.PixelSize(_region.PixelInfo.PixelType);
            
            // Packed Width × Height × Depth buffer in the same pixel type, filled through a
            // default-layout stream over it, so Fill takes its same-format path.
            byte[] data = new byte[x * y * z * fsize];
            
            using (MemoryStream ms = new MemoryStream(data))
            {
                PixelStream e = new PixelStream(ms, _region);

                this.Fill(e);
            }

            return data;
        }
    }
}
