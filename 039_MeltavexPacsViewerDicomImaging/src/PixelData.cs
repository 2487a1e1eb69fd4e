namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using Meltavex.Instrumentation;
    using Meltavex.Libraries.Compression;

    /// <summary>
    /// Represents a container class that contains the necessary information to
    /// render an image.
    /// </summary>
    public class PixelData
    {
        /// <summary>
        /// Pixel data.
        /// </summary>
        private ImagePixelModuleIOD _pixelData;

        /// <summary>
        /// Image data.
        /// </summary>
        private GeneralImageModuleIOD _imageData;

        /// <summary>
        /// Meta data.
        /// </summary>
        private MetaDataIod _metaData;

        /// <summary>
        /// Local copy of the compressed pixel data.
        /// </summary>
        /// <remarks>This is bad on memory, but some software might expect it in compressed form.</remarks>
        private byte[] _compressedPixelData;

        /// <summary>
        /// Frame number.
        /// </summary>
        private int _frameNumber;

        /// <summary>
        /// Keep the compressed pixel data from a data set.
        /// </summary>
        private bool _keepCompressedPixelData;

        /// <summary>
        /// Compressed pixel data has changed and is dirty.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelData"/> class.
        /// </summary>
        /// <param name="pixelData">The pixel data.</param>
        /// <param name="imageData">The image data.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="frameNumber">Frame number.</param>
        public PixelData(ImagePixelModuleIOD pixelData, GeneralImageModuleIOD imageData, MetaDataIod metaData, int frameNumber)
        {
            // The frame number selects which frame of a multi-frame data set every stream read and
            // write below addresses.
            _pixelData = pixelData;
            _imageData = imageData;
            _metaData = metaData;
            _frameNumber = frameNumber;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the compressed pixel data is kept.
        /// </summary>
        public bool KeepCompressedData
        {
            get { return _keepCompressedPixelData; }
            set
            {
                // Turning the flag off drops any held compressed bytes at once, so later
                // decompression reads the current pixel stream instead.
                _keepCompressedPixelData = value;
                if (!_keepCompressedPixelData)
                {
                    _compressedPixelData = null;
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the transfer syntax is JPEG or JPEG 2000.
        /// </summary>
        public bool Compressed
        {
            get
            {
                // Only these three transfer syntaxes count as compressed here; other compressed
                // syntaxes make DecompressFrame return null.
                return _metaData.Tsn == WellKnownTSNs.JPEG2000 ||
                       _metaData.Tsn == WellKnownTSNs.JPEG2000Lossless ||
                       _metaData.Tsn == WellKnownTSNs.Jpeg_1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the transfer syntax is JPEG.
        /// </summary>
        public bool JPEGCompressed
        {
            get { return _metaData.Tsn == WellKnownTSNs.Jpeg_1; }
        }

        /// <summary>
        /// Get the pixel data buffer length.
        /// </summary>
        /// <returns>The length of the data buffer in bytes, or 0 if there is no pixel data.</returns>
        public long GetPixelDataBufferLength()
        {
            lock (this)
            {
                Stream data = _pixelData.PixelData(_frameNumber);
                // A frame with no stream reports 0 rather than throwing.
                return (data == null) ? 0 : data.Length;
            }
        }

        /// <summary>
        /// Decompress.
        /// </summary>
        /// <param name="wasJpegCompressed">Was JPEG compressed.</param>
        public void Decompress(out bool wasJpegCompressed)
        {
            byte[] decompressedData = DecompressFrame(out wasJpegCompressed);
            if (decompressedData != null)
            {
                this.SetPixelDataBuffer(decompressedData);
                // The pixel stream now holds decoded data, so the held compressed bytes are no
                // longer newer than it.
                _isDirty = false;
            }
        }

        /// <summary>
        /// Set the pixel data buffer.
        /// </summary>
        /// <param name="buffer">The buffer to set.</param>
        public void SetPixelDataBuffer(byte[] buffer)
        {
            lock (this)
            {
                // The stream wraps the caller's array without copying and exposes it, so
                // GetPixelDataBuffer(false) can hand the same array back.
                this.SetPixelDataStream(new MemoryStream(buffer, 0, buffer.Length, true, true));
            }
        }

        /// <summary>
        /// Set the pixel data stream.
        /// </summary>
        /// <param name="newStream">The stream to set.</param>
        public void SetPixelDataStream(Stream newStream)
        {
            // Rewound before storing so readers start at the first byte.
            newStream.Position = 0;
            lock (this)
            {
                // With no pixel data yet, the stream is stored as the given frame and nothing is
                // disposed.
                if (!_pixelData.HasPixelData)
                {
                    if (_pixelData.HasBitsAllocated)
                    {
                        int bitsAllocated = _pixelData.BitsAllocated;
                    }

                    _pixelData.PixelData(newStream, (uint)(_frameNumber));
                    return;
                }

                Stream originalStream = _pixelData.PixelData(_frameNumber);
                if (originalStream != null)
                {
                    // The old stream is disposed before its file is deleted, since the file cannot
                    // be removed while the stream holds it open.
                    originalStream.Dispose();

                    var fileStreamOriginalStream = originalStream as FileStream;
                    if (fileStreamOriginalStream != null)
                    {
                        // A file-backed frame is treated as a temporary file owned by this object
                        // and removed once replaced.
                        File.Delete(fileStreamOriginalStream.Name);
                    }

                    _pixelData.PixelData(newStream, (uint)(_frameNumber));
                    return;
                }

                // Reached only when pixel data exists but this frame has no stream; this overload
                // takes no frame number.
                _pixelData.PixelData(newStream);
            }
        }

        /// <summary>
        /// Updates the compressed pixel data.
        /// </summary>
        /// <param name="pixelData">The compressed pixel data.</param>
        public void UpdateCompressedPixelData(byte[] pixelData)
        {
            // When compressed data is not being kept, the bytes and the recorded ratio are both
            // left unchanged.
            if (!KeepCompressedData)
            {
                return;
            }

            lock (this)
            {
                _compressedPixelData = pixelData;
                _isDirty = true;

                int width = _pixelData.Columns;
                int height = _pixelData.Rows;
                int bitsAllocated = _pixelData.BitsAllocated;
                int samplesPerPixel = _pixelData.SamplesPerPixel;

                // Ratio is uncompressed size over compressed size, e.g. 512 x 512 x 2 bytes x 1
                // sample = 524288, over 131072 bytes gives 4. Bits allocated are divided by 8 in
                // integer arithmetic first.
                decimal compressionRatio = (decimal)(
                    (width * height * (bitsAllocated / 8) * samplesPerPixel)
                    / (float)(pixelData.Length));

                // Only the first ratio value is kept; it is added if absent and overwritten
                // otherwise.
                if (_imageData.LossyImageCompressionRatio.Count == 0)
                {
                    _imageData.LossyImageCompressionRatio.Add(compressionRatio);
                }
                else
                {
                    _imageData.LossyImageCompressionRatio[0] = compressionRatio;
                }
            }
        }

        /// <summary>
        /// Get the pixel data stream.
        /// </summary>
        /// <returns>The stream representing the pixel data.</returns>
        public Stream GetPixelDataStream()
        {
            lock (this)
            {
                return _pixelData.PixelData(_frameNumber);
            }
        }

        /// <summary>
        /// Get the pixel data buffer.
        /// </summary>
        /// <param name="makeCopy">Whether to make a copy.</param>
        /// <returns>The pixel data as a buffer of bytes.</returns>
        public byte[] GetPixelDataBuffer(bool makeCopy = true)
        {
            lock (this)
            {
                Stream stream = _pixelData.PixelData(_frameNumber);
                if (stream == null)
                {
                    // An empty array rather than null, so callers can test Length.
                    return new byte[0];
                }

                // Rewound so the copy below reads from the start regardless of earlier reads.
                stream.Position = 0;
                var memoryStream = stream as MemoryStream;
                if (memoryStream != null && makeCopy == false)
                {
                    // Returns the stream's own array without copying; writes to it change the
                    // stored frame, and its length can exceed the stream length.
                    return memoryStream.GetBuffer();
                }
                else
                {
                    byte[] bytes = new byte[stream.Length];
                    // Reads at most int.MaxValue bytes; one Read call is assumed to fill the
                    // array.
                    stream.Read(bytes, 0, (int)stream.Length);
                    return bytes;
                }
            }
        }

        /// <summary>
        /// Decompress.
        /// </summary>
        /// <param name="wasJpegCompressed">Whether the image was JPEG compressed.</param>
        /// <returns>Decompressed data or null if dataset is not compressed.</returns>
        public byte[] DecompressFrame(out bool wasJpegCompressed)
        {
            lock (this)
            {
                int width = _pixelData.Columns;
                int height = _pixelData.Rows;
                int bitsAllocated = _pixelData.BitsAllocated;
                int samplesPerPixel = _pixelData.SamplesPerPixel;
                wasJpegCompressed = false;

                // Uncompressed data with no newly set compressed bytes needs no work.
                if (!Compressed && !_isDirty)
                {
                    return null;
                }

                // A compressed syntax other than JPEG or JPEG 2000 is not decoded and yields null.
                if (Compressed == false && _metaData.Tsn.Compressed)
                {
                    return null;
                }

                byte[] userPixelData = null;
                if (_compressedPixelData != null)
                {
                    // Compressed bytes set through UpdateCompressedPixelData take precedence over
                    // the stored stream.
                    userPixelData = _compressedPixelData;
                }
                else
                {
                    userPixelData = this.GetPixelDataBuffer(false);
                }

                if (userPixelData.Length == 0)
                {
                    return null;
                }

                RawImage decompressedImage = null;

                var stopwatch = new Stopwatch();
                var compressedImage = new RawImage();
                compressedImage.Width = (uint)width;
                compressedImage.Height = (uint)height;
                compressedImage.PixelDepth = (uint)(bitsAllocated * samplesPerPixel);
                compressedImage.Buffer = userPixelData;

                // Depths above 16 bits are treated as three colour components, except 32 bits,
                // which stays single-component.
                compressedImage.ColorComponents = (uint)((compressedImage.PixelDepth > 16 && compressedImage.PixelDepth != 32) ? 3 : 1);

                // Any JPEG syntax here is decoded as lossless JPEG; everything else as JPEG 2000
                // Part 1.
                if (JPEGCompressed)
                {
                    compressedImage.CompressionMethod = ImageCompressionMethod.JpegLossless;
                    wasJpegCompressed = true;
                }
                else
                {
                    compressedImage.CompressionMethod = ImageCompressionMethod.Jpeg2000;
                }

                stopwatch.Start();

                IImageCompressor compressor = ImageCompressorFactory.CreateCompressor(compressedImage.CompressionMethod, JPEG2000Version.Part1);

                try
                {
                    decompressedImage = compressor.Decompress(compressedImage);
                }
                catch (Exception ex)
                {
                    // Context for the failure is reported before the exception is rethrown to the
                    // caller.
                    ex.CreateMeltavexExceptionReport(
                        new
                        {
                            Width = width,
                            Height = height,
                            BitsAllocated = bitsAllocated,
                            SamplesPerPixel = samplesPerPixel,
                            FrameNumber = _frameNumber,
                            WasJpegCompressed = wasJpegCompressed,
                            Call = " compressor.Decompress(compressedImage)"
                        });
                    throw ex;
                }

                stopwatch.Stop();

                if (KeepCompressedData && Compressed)
                {
                    // Keeps the source bytes so the compressed form stays available after the
                    // stream is replaced with decoded data.
                    _compressedPixelData = userPixelData;
                }

                Trace.WriteLine(string.Format("Uncompressed successfully from {0} to {1}.", userPixelData.Length, decompressedImage.Buffer.Length));

                return decompressedImage.Buffer;
            }
        }
    }
}
