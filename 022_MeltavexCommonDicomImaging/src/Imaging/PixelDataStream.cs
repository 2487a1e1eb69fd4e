/*
 * Wraps a MemoryStream as a Stream that also carries a PixelDataInfo describing its bytes and an
 * optional 8-bit grayscale mask of the same size. The overridden Stream members forward to the
 * inner MemoryStream, so position, length and buffer are that stream's. Constructors either copy
 * bytes in from an array or another stream, or reserve an empty buffer from rows, columns and a
 * format while filling in matching bit depths and photometric interpretation. ExtractPixelStream
 * copies a rectangle out of the inner buffer by raw memory copy, and Clone duplicates the bytes,
 * the info and the mask.
 */
using System;
using System.IO;
using System.Linq;

namespace Meltavex.Common.DicomImaging.Imaging {
    using System.Drawing;
    using System.Runtime.InteropServices;

    public class PixelDataStream : Stream, ICloneable {
        #region Data

        private MemoryStream memoryStream;
        private PixelDataInfo pixelDataInfo;
        /// <summary>
        /// Null means no mask; the Mask setter accepts only an 8-bit grayscale stream whose Rows
        /// and Columns match this stream's.
        /// </summary>
        private PixelDataStream mask;

        #endregion Data

        #region Constructors and destructors

        /// <summary>
        /// pixelDataInfo stays null until the PixelDataInfo getter is first read, at which point a
        /// default-constructed instance is supplied.
        /// </summary>
        public PixelDataStream() {
            MemoryStream = new MemoryStream();
        }

        ///<param name="buffer"> The buffer will be copied in the MemoryStream</param>
        public PixelDataStream(byte[] buffer, PixelDataInfo pixelInfo) {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }
            if (pixelInfo == null) {
                throw new ArgumentNullException("pixelInfo");
            }
            // Sets the capacity to the array length before Write copies the bytes, so the inner
            // stream need not grow. Position is reset afterwards because Write leaves it at the
            // end.
            MemoryStream = new MemoryStream(buffer.Length);
            Write(buffer, 0, buffer.Length);
            this.PixelDataInfo = pixelInfo;
            Position = 0;
        }

        public PixelDataStream(Stream buffer, PixelDataInfo pixelInfo) {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }
            if (pixelInfo == null) {
                throw new ArgumentNullException("pixelInfo");
            }
            MemoryStream = new MemoryStream((int)buffer.Length);
            // SetLength zero-fills the inner stream up to the source length without moving
            // Position, so the following Write overwrites those bytes starting at 0.
            MemoryStream.SetLength(buffer.Length);
            byte[] tmpBuffer = new byte[buffer.Length];
            buffer.Read(tmpBuffer, 0, tmpBuffer.Length);
            Write(tmpBuffer, 0, tmpBuffer.Length);
            // The source is rewound to 0 afterwards whatever its earlier position was; Clone
            // passes this stream as the source, so cloning rewinds the original too.
            buffer.Position = 0;
            Position = 0;
            this.PixelDataInfo = pixelInfo;
        }

        /// <summary>
        /// Reserves rows * columns * bytes-per-pixel of capacity, for example 512 x 512
        /// Format16bppGrayScale reserves 524288 bytes. Length stays 0 until data is written, and
        /// PixelDataInfo is created lazily by its getter and then filled in.
        /// </summary>
        public PixelDataStream(uint rows, uint columns, PixelDataFormat format) {
            MemoryStream = new MemoryStream((int)(rows * columns * PixelDataInfo.GetBytesPerPixelFromPixelDataFormat(format)));
            this.PixelDataInfo.Rows = rows;
            this.PixelDataInfo.Columns = columns;
            this.PixelDataInfo.PixelDataFormat = format;

            // A format without a case here, such as any DICOM-encoded one, leaves bit depths,
            // samples and photometric interpretation at the defaults of a new PixelDataInfo.
            switch (format) {
                case PixelDataFormat.Format8bppGrayScale:
                    this.PixelDataInfo.BitsAllocated = 8;
                    this.PixelDataInfo.BitsStored = 8;
                    this.PixelDataInfo.HighBit = 7;
                    this.PixelDataInfo.SamplesPerPixel = 1;
                    this.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                    break;
                case PixelDataFormat.Format16bppGrayScale:
                    this.PixelDataInfo.BitsAllocated = 16;
                    this.PixelDataInfo.BitsStored = 16;
                    this.PixelDataInfo.HighBit = 15;
                    this.PixelDataInfo.SamplesPerPixel = 1;
                    this.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                    break;
                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                    this.PixelDataInfo.BitsAllocated = 8;
                    this.PixelDataInfo.BitsStored = 8;
                    this.PixelDataInfo.HighBit = 7;
                    this.PixelDataInfo.SamplesPerPixel = 3;
                    this.PixelDataInfo.PhotometricInterpretation = "RGB";
                    break;
                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                    this.PixelDataInfo.BitsAllocated = 8;
                    this.PixelDataInfo.BitsStored = 8;
                    this.PixelDataInfo.HighBit = 7;
                    this.PixelDataInfo.SamplesPerPixel = 4;
                    this.PixelDataInfo.PhotometricInterpretation = "ARGB";
                    break;
                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    this.PixelDataInfo.BitsAllocated = 16;
                    this.PixelDataInfo.BitsStored = 16;
                    this.PixelDataInfo.HighBit = 15;
                    this.PixelDataInfo.SamplesPerPixel = 3;
                    this.PixelDataInfo.PhotometricInterpretation = "RGB";
                    break;
                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    this.PixelDataInfo.BitsAllocated = 16;
                    this.PixelDataInfo.BitsStored = 16;
                    this.PixelDataInfo.HighBit = 15;
                    this.PixelDataInfo.SamplesPerPixel = 4;
                    this.PixelDataInfo.PhotometricInterpretation = "ARGB";
                    break;
            }
        }

        /// <summary>
        /// Reserves capacity only and leaves Length at 0, so callers must SetLength or Write before
        /// reading, as ExtractPixelStream does.
        /// </summary>
        public PixelDataStream(uint capacity, PixelDataInfo pixelInfo) {
            if (pixelInfo == null) {
                throw new ArgumentNullException("pixelInfo");
            }
            MemoryStream = new MemoryStream((int)capacity);
            this.PixelDataInfo = pixelInfo;
        }

        #endregion Constructors and destructors

        #region Properties
        //
        // Summary:
        //     Gets or sets the number of bytes allocated for this stream.
        //
        // Returns:
        //     The length in bytes of the stream.
        //
        // Exceptions:
        //   System.ArgumentOutOfRangeException:
        //     The value specified for a set operation is negative or is even greater than
        //     System.Int32.MaxValue.
        //
        //   System.OutOfMemoryException:
        //     There is insufficient memory to allocate a buffer for the stream.
        public uint Capacity {
            get { return (uint)MemoryStream.Capacity; }
            set { MemoryStream.Capacity = (int)value; }
        }

        private MemoryStream MemoryStream {
            get { return memoryStream; }
            set { memoryStream = value; }
        }

        public bool IsCompressed {
            get {
                bool rval = false;

                // True only for the JPEG, JPEG 2000, JPEG 2000 lossless and RLE lossless formats;
                // the uncompressed DICOM byte orders and the in-memory RGB or grayscale formats
                // give false.
                if (PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg ||
                    PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg2000 ||
                    PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg2000Lossless ||
                    PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomRleLossless) {
                    rval = true;
                }

                return rval;
            }
        }

        public bool IsNativeDicomStream {
            get {
                bool rval = false;

                // True for the four compressed DICOM formats and for both uncompressed DICOM byte
                // orders. In-memory formats such as Format24bppRgb and Unknown give false.
                if (PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg || PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg2000 || PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomJpeg2000Lossless || PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomRleLossless || IsUncompressedNativeDicomStream) {
                    rval = true;
                }

                return rval;
            }
        }

        public bool IsUncompressedNativeDicomStream {
            get {
                bool rval = false;

                if (PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomBigEndian || PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatDicomLittleEndian) {
                    rval = true;
                }

                return rval;
            }
        }


        public PixelDataStream Mask {
            get { return mask; }
            set {
                // A null value clears the mask without any check. Otherwise the format and size
                // checks run first, and a failure throws ArgumentException and leaves the old mask
                // in place.
                if (value != null) {
                    // Mask must be 8bpp
                    if (value.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format8bppGrayScale) {
                        throw new ArgumentException("Invalid PixelDataFormat.");
                    }
                    // Rows and Columns must be equal to 'this'
                    if ((value.PixelDataInfo.Rows != this.PixelDataInfo.Rows) || (value.PixelDataInfo.Columns != this.PixelDataInfo.Columns)) {
                        throw new ArgumentException("Rows or Columns mismatch.");
                    }
                }
                mask = value;
            }
        }

        /// <summary>
        ///  Describes the pixel data held by this stream
        /// </summary>
        public PixelDataInfo PixelDataInfo {
            get {
                // Creating the instance on demand gives the parameterless and format-based
                // constructors something to fill. Because the setter is private, callers change
                // the description in place after construction.
                if (pixelDataInfo == null) {
                    pixelDataInfo = new PixelDataInfo();
                }
                return pixelDataInfo;
            }
            private set { pixelDataInfo = value; }
        }

        #endregion Properties

        #region Methods

        public PixelDataStream Clone() {
            // Builds the copy from this stream's bytes and a cloned PixelDataInfo, and clones the
            // mask recursively, so no buffer is shared; going through the Stream constructor
            // rewinds this stream to 0.
            PixelDataStream rval = new PixelDataStream(this, this.PixelDataInfo.Clone());
            if (this.Mask != null) {
                rval.Mask = this.Mask.Clone();
            }
            return rval;
        }

        public override System.IAsyncResult BeginRead(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state) {
            return MemoryStream.BeginRead(buffer, offset, count, callback, state);
        }

        public override System.IAsyncResult BeginWrite(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state) {
            return MemoryStream.BeginWrite(buffer, offset, count, callback, state);
        }

        public override bool CanRead {
            get { return MemoryStream.CanRead; }
        }

        public override bool CanSeek {
            get { return MemoryStream.CanSeek; }
        }

        public override bool CanWrite {
            get { return MemoryStream.CanWrite; }
        }

        //Closes the underlying MemoryStream.

        public override void Close() {
            MemoryStream.Close();
        }

        public override int EndRead(IAsyncResult asyncResult) {
            return MemoryStream.EndRead(asyncResult);
        }

        public override void EndWrite(IAsyncResult asyncResult) {
            MemoryStream.EndWrite(asyncResult);
        }

        /// <summary>
        /// Copies a rectangle of pixels into a new stream row by row. region must lie within
        /// Columns by Rows, and its last byte must fall inside Length, or
        /// ArgumentOutOfRangeException is thrown. The result gets a cloned PixelDataInfo resized to
        /// the region, with Position at 0.
        /// </summary>
        public unsafe PixelDataStream ExtractPixelStream(Rectangle region) {
            uint bytesPerPixel = PixelDataInfo.BytesPerPixel;
            uint rowLength = PixelDataInfo.RowLength;

            Rectangle datasetRegion = new Rectangle(0, 0, (int)this.PixelDataInfo.Columns, (int)this.PixelDataInfo.Rows);

            if (!datasetRegion.Contains(region)) {
                throw new ArgumentOutOfRangeException("region");
            }

            uint partialRowLength = (uint)(region.Width * bytesPerPixel);
            uint height = (uint)region.Height;

            if (height > 0) {
                // This is the offset just past the last copied byte. For X=10, Y=20, a 100x50
                // region at 2 bytes per pixel in a 512-column image (rowLength 1024): 69*1024 + 20
                // + 200 = 70876. A zero-height region skips this check and yields an empty stream.
                long lastRowEnd = (long)(region.Y + height - 1) * rowLength + (long)region.X * bytesPerPixel + partialRowLength;
                if (lastRowEnd > this.Length) {
                    throw new ArgumentOutOfRangeException("region");
                }
            }

            PixelDataStream pixelStream = new PixelDataStream((uint)(region.Height * region.Width * bytesPerPixel), this.PixelDataInfo.Clone());
            // Setting the length to the region's byte count makes the destination hold that many
            // bytes before they are written through its raw buffer.
            pixelStream.SetLength((region.Height * region.Width * bytesPerPixel));

            // Both arrays are pinned with fixed, so the pointers stay valid while memcpy runs. The
            // source pointer starts at Y * rowLength + X * bytesPerPixel and advances by the full
            // row stride, while the destination advances only by the region's packed row width.
            fixed (byte* newBytes = pixelStream.GetBuffer()) {
                byte* nb = newBytes;
                fixed (byte* oldBytes = this.GetBuffer()) {
                    byte* ob = oldBytes + (region.Y * rowLength + region.X * bytesPerPixel);
                    for (int row = 0; row < height; row++) {
                        MemCopy((IntPtr)nb, (IntPtr)ob, (int)partialRowLength);
                        ob += rowLength;
                        nb += partialRowLength;
                    }
                }
            }
            pixelStream.Position = 0;
            // Columns and Rows are replaced after cloning, so the result's RowLength equals the
            // packed region row width used in the copy.
            pixelStream.PixelDataInfo.Columns = (uint)region.Width;
            pixelStream.PixelDataInfo.Rows = (uint)region.Height;
            return pixelStream;
        }

        public override void Flush() {
            MemoryStream.Flush();
        }

        /// <summary>
        /// Binds memcpy from msvcrt.dll through P/Invoke; ExtractPixelStream calls it once per
        /// copied row.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy")]
        private static extern IntPtr MemCopy([In] IntPtr dest, [In] IntPtr src, int length);

        #region Mapped methods

        //GetBuffer()	Returns the unsigned byte array from which the current stream was created.
        public byte[] GetBuffer() {
            // Returns the inner array itself, which is sized to Capacity and can be longer than
            // Length; writes through it change this stream's contents directly.
            return MemoryStream.GetBuffer();
        }

        public override long Length {
            get { return MemoryStream.Length; }
        }

        public override long Position {
            get { return MemoryStream.Position; }
            set { MemoryStream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            return MemoryStream.Read(buffer, offset, count);
        }

        public override int ReadByte() {
            return MemoryStream.ReadByte();
        }

        public override long Seek(long offset, SeekOrigin origin) {
            return MemoryStream.Seek(offset, origin);
        }

        public override void SetLength(long value) {
            MemoryStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count) {
            MemoryStream.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value) {
            MemoryStream.WriteByte(value);
        }

        //WriteTo(Stream)	Writes the entire contents of this memory stream to another stream.

        public virtual void WriteTo(Stream stream) {
            MemoryStream.WriteTo(stream);
        }

        #endregion Mapped methods

        //ICloneable

        //Clone()	Creates a new object that is a copy of the current instance.

        object ICloneable.Clone() {
            // The explicit interface member lets the public Clone return a typed PixelDataStream
            // while still satisfying ICloneable.
            return this.Clone();
        }
        #endregion Methods
    }
}
