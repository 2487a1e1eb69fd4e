/*
 * Reads and writes volume files in two layouts: a current one that starts with a marshalled
 * TexFileV3 header, and an older one that ReadOld parses field by field. Read peeks at the first
 * four bytes to choose the layout, then lazily yields one TexFileStack per time point, each over
 * its own in-memory copy of that point's pixel bytes. WriteHeader and the Write overloads produce
 * the current layout, with pixel data starting right after the header.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using System.Collections;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public static class TexFile4D
    {
        
        /// <summary>
        /// Iterator method: the file is opened only when enumeration starts and is closed when
        /// enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<IImageStack> Read(string path)
        {
            using (var fs = File.OpenRead(path))
            {
                var head = new byte[4];
                fs.Read(head, 0, 4);
                fs.Seek(0, SeekOrigin.Begin);

                // Bytes 2 and 3 form a little-endian version, e.g. 0x03 0x00 gives 3. A file
                // without the 'T','X' magic, or below version 3, goes to the older parser, which
                // reads from the rewound start.
                var version = head[2] | (head[3] << 8);
                if (head[0] != 'T' || head[1] != 'X' || version < 3)
                {
                    foreach (var p in ReadOld(fs, path))
                    {
                        yield return p;
                    }

                    yield break;
                }
                
                var structSize = Marshal.SizeOf(typeof(TexFileV3));
                
                if (fs.Length < structSize) throw new Exception("File to short");
                
                var headBytes = new byte[structSize];
                fs.Read(headBytes, 0, structSize);
                TexFileV3 hdr;

                GCHandle handle = GCHandle.Alloc(headBytes, GCHandleType.Pinned);
                try
                {
                    // Copies the pinned bytes into the struct following its marshalling
                    // attributes; the handle is freed even if this throws.
                    hdr = (TexFileV3)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(TexFileV3));
                }
                finally
                {
                    handle.Free();
                }

                if (!hdr.Verify(fs.Length))
                {
                    throw new Exception("Not valid ver.3 Tex file");
                }

                // Skips any bytes between the header and the pixel data.
                fs.Seek(hdr.PixelDataStart, SeekOrigin.Begin);

                for (int tt = 0; tt < hdr.Times; tt++)
                {
                    var data = new byte[hdr.TextureLength];
                    fs.Read(data, 0, data.Length);
                    // Without a series UID, the file name plus the path's hash in eight hex digits
                    // is used, e.g. "a.tex.0012ABCD"; otherwise the file name is joined to the
                    // stored UID.
                    string uid = hdr.SeriesUid;
                    if (uid == String.Empty)
                        uid = String.Format("{0}.{1:X8}", Path.GetFileName(path), path.GetHashCode());
                    else
                        uid = String.Format("{0}.{1}", Path.GetFileName(path), uid.ToString());

                    var orientation = PixelOrientation.FromTransform(Matrix.FromArray(hdr.Transform));
                    orientation.FrameOfReferenceUID = hdr.FrameOfReferenceUid;
                    // PresentationId keeps the raw stored UID while SeriesUID gets the file-name
                    // prefix; TriggerTime is the time point's index.
                    var info = new Meltavex.PACS.Graphics.PixelInfo(hdr.PixelType)
                    {
                        HasPixelPadding = hdr.HasPixelPadding,
                        PixelPaddingMin = PixelValue.FromFloat(hdr.PixelPaddingMin),
                        PixelPaddingMax = PixelValue.FromFloat(hdr.PixelPaddingMax),
                        PresentationId = hdr.SeriesUid,
                        SeriesUID = uid,
						TriggerTime = tt
                    };
                    var region = new PixelRegion(hdr.Width, hdr.Height, hdr.Depth, info);

                    var stream = new PixelStream(new MemoryStream(data), region);

                    yield return new TexFileStack(orientation, stream);
                }
            }
        }

        /// <summary>
        /// Older layout: pixel type, three dimensions, optionally a time count and a 16-byte GUID,
        /// then sixteen transform floats, then the pixel blocks. The two header forms follow the
        /// field order of TexFileV1 and TexFileV2.
        /// </summary>
        public static IEnumerable<IImageStack> ReadOld(Stream fs, string path)
        {

            using (var br = new BinaryReader(fs))
            {

                // Four 32-bit fields plus sixteen 4-byte floats make 80 bytes.
                int headerLen = 80;  //Total Bytes required for header
                if (fs.Length < headerLen) throw new Exception("Not a Tex file" + path);

                PixelType pixType = (PixelType)br.ReadInt32();
                int pixSz = Meltavex.PACS.Graphics.Util.PixelSize(pixType);

                // Dimensions
                int bxdim = br.ReadInt32();
                int bydim = br.ReadInt32();
                int bzdim = br.ReadInt32();
                if (pixSz < 0) throw new Exception("Not a Tex file: " + path);
                long blockSize = pixSz;
                // Multiplies one dimension at a time and rejects as soon as the product passes the
                // file length or int range, before any large allocation.
                foreach (int dim in new[] { bxdim, bydim, bzdim })
                {
                    if (dim < 0) throw new Exception("Not a Tex file: " + path);
                    blockSize *= dim;
                    if (blockSize > fs.Length || blockSize > int.MaxValue) throw new Exception("Not a Tex file: " + path);
                }
                int blockBytes = (int)blockSize;

                //Initially set time to 1
                int ntimepts = 1;
                string guid_str = string.Empty;

                // determine how many 3D images are in rest of stream
                if (fs.Length > headerLen + blockBytes)
                {
                    ntimepts = br.ReadInt32();
                    Guid guid = new Guid(br.ReadBytes(16));
                    guid_str = guid.ToString();
                    headerLen += sizeof(Int32) + 16;
                }

                // sanity check file size to make certain header is ok
                int nblocks = ntimepts;

                // Bounding the block count by file length over block size keeps the product below
                // within range; with zero-size blocks that bound is skipped.
                if (nblocks < 0 || (blockBytes > 0 && nblocks > fs.Length / blockBytes))
                {
                    throw new Exception("Not a Tex file: " + path);
                }

                // The file must hold exactly the header and all blocks. With 2-byte pixels at
                // 64x64x1 one block is 8192 bytes: 8272 bytes means one block with the short
                // header, 24676 means three blocks with the long one.
                if (fs.Length != (long)nblocks * blockBytes + headerLen)
                {
                    throw new Exception("Not a Tex file: " + path);
                }

                float[] transformfloat = new float[4 * 4];
                // The transform comes after the optional fields, so it sits just before the pixel
                // blocks in either form.
                for (int i = 0; i < 4 * 4; i++) transformfloat[i] = br.ReadSingle();

                for (int i = 0; i < nblocks; i++)
                {
                    var buffer = new byte[blockBytes];
                    br.Read(buffer, 0, blockBytes);
                    PixelOrientation orientation = Meltavex.PACS.Graphics.PixelOrientation.FromTransform(Matrix.FromArray(transformfloat));
                    PixelRegion region = new PixelRegion(bxdim, bydim, bzdim, pixType);
                    region.PixelInfo.TriggerTime = i;
                    region.PixelInfo.PresentationId = guid_str;
                    if (guid_str == string.Empty)
                        region.PixelInfo.SeriesUID = String.Format("{0}.{1:X8}", Path.GetFileName(path), path.GetHashCode());
                    else
                        region.PixelInfo.SeriesUID = String.Format("{0}.{1}", Path.GetFileName(path), guid_str.ToString());
                    // Offset 0, then the byte length of one row and of one slice.
                    PixelStream pixelStream = new PixelStream(new MemoryStream(buffer), region, 0, bxdim * pixSz, bxdim * bydim * pixSz);
                    yield return new TexFileStack(orientation, pixelStream);
                    
                }


            }
        }


        public struct TexFileV1
        {
            public PixelType PixelType;
            public int Width;
            public int Height;
            public int Depth;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] Transform;
        }

        public struct TexFileV2
        {
            public PixelType PixelType;
            public int Width;
            public int Height;
            public int Depth;
            public int Times;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SeriesId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] Transform;
        }

        /// <summary>
        /// Marshalled header of the current layout; its field order and fixed-size array and string
        /// attributes set its byte size and offsets, so any change alters the file format.
        /// </summary>
        public struct TexFileV3
        {
            public byte Magic0;
            public byte Magic1;
            public ushort Version;
            
            public PixelType PixelType;
            public int Width;
            public int Height;
            public int Depth;
            public int Times;
            public int PixelDataStart;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] Transform;

            
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SeriesUid;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string FrameOfReferenceUid;

            public int DataLength {  get { return Meltavex.PACS.Graphics.Util.PixelSize(PixelType) * Width * Height * Depth * Times; } }
            /// <summary>
            /// Byte length of one time point's volume; DataLength is this times Times.
            /// </summary>
            public int TextureLength { get { return Meltavex.PACS.Graphics.Util.PixelSize(PixelType) * Width * Height * Depth ; } }

            public bool HasPixelPadding;
            public float PixelPaddingMin;
            public float PixelPaddingMax;

            /// <summary>
            /// Checks magic and version, then builds the per-time-point byte length with stepwise
            /// bounds like ReadOld. For 2-byte pixels at 256x256x10 one texture is 1,310,720 bytes,
            /// so Times 3 requires exactly 3,932,160 bytes after PixelDataStart.
            /// </summary>
            public bool Verify(long streamLength)
            {
                if (Magic0 != 'T' || Magic1 != 'X' || Version < 3) return false;

                long textureLength = Meltavex.PACS.Graphics.Util.PixelSize(PixelType);
                foreach (int dim in new[] { Width, Height, Depth })
                {
                    if (textureLength <= 0 || dim <= 0) return false;
                    textureLength *= dim;
                    if (textureLength > streamLength || textureLength > int.MaxValue) return false;
                }

                return Times > 0
                && Times <= streamLength / textureLength
                && PixelDataStart >= Marshal.SizeOf(typeof(TexFileV3))
                && streamLength - PixelDataStart == textureLength * Times;
            }
        }

        public static void WriteHeader(Stream stream, int xdim, int ydim, int zdim, int tdim, Matrix transform,
            PixelType pixelType = PixelType.Float, string seriesUID = null, string frameOfReferenceUID = null,
            bool hasPixelPadding = false, float pixelPaddingMin = 0.0f, float pixelPaddingMax = 0.0f)
        {
            // PixelDataStart equals the header size, so pixel data written right after the header
            // is where Read seeks to.
            var headV3 = new TexFileV3()
            {
                Magic0 = (byte)'T',
                Magic1 = (byte)'X',
                Version = 3,
                Width = xdim,
                Height = ydim,
                Depth = zdim,
                Times = tdim,
                PixelType = pixelType,
                Transform = transform.ToArray(),
                PixelDataStart = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TexFileV3)),
                SeriesUid = seriesUID,
                FrameOfReferenceUid = frameOfReferenceUID,
                HasPixelPadding = hasPixelPadding,
                PixelPaddingMin = pixelPaddingMin,
                PixelPaddingMax = pixelPaddingMax
            };

            int structSize = Marshal.SizeOf(typeof(TexFileV3));
            var headBytes = new byte[structSize];
            GCHandle handle = GCHandle.Alloc(headBytes, GCHandleType.Pinned);
            try
            {
                // False skips releasing old contents, since the buffer is newly allocated.
                Marshal.StructureToPtr(headV3, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }

            stream.Write(headBytes, 0, structSize);
        }

        /// <summary>
        /// Data must be exactly one texture length times tdim bytes, or Verify rejects the file on
        /// reading; each call gets a new GUID as series UID.
        /// </summary>
        public static void Write(string path, int xdim, int ydim, int zdim, int tdim, Matrix transform, byte[] data, PixelType pixelType = PixelType.Float)
        {
            using (var fs = File.Open(path, FileMode.Create))
            {
                WriteHeader(fs, xdim, ydim, zdim, tdim, transform, pixelType, System.Guid.NewGuid().ToString());
                fs.Write(data, 0, data.Length);

            }
        }

        public static void Write(string path, int xdim, int ydim, int zdim, int tdim, Matrix transform, byte[] data, PixelType pixelType,
            string seriesUID = null, string frameOfReferenceUID = null, bool hasPixelPadding = false, float pixelPaddingMin = 0.0f, float pixelPaddingMax = 0.0f)
        {
            using (var fs = File.Open(path, FileMode.Create))
            {
                WriteHeader(fs, xdim, ydim, zdim, tdim, transform, pixelType, seriesUID, frameOfReferenceUID, 
                    hasPixelPadding, pixelPaddingMin, pixelPaddingMax);
                fs.Write(data, 0, data.Length);
            }
        }

        public static void Write(string path, int xdim, int ydim, int zdim, int tdim, Matrix transform, ushort[] data)
        {
            using (var fs = File.Open(path, FileMode.Create))
            using (var bw = new BinaryWriter(fs))
            {

                WriteHeader(fs, xdim, ydim, zdim, tdim, transform, PixelType.UnsignedShort, System.Guid.NewGuid().ToString());

                // Each value goes out as two little-endian bytes after the header.
                foreach (var i in data)
                {
                    bw.Write(i);
                }
            }
        }
    }
}
