/*
 * Counts pixel sample values per color channel across one or more uncompressed pixel streams that
 * share an identical layout. The first stream's format, samples per pixel, photometric
 * interpretation, bit depths, signedness, rows and columns become the required properties, and
 * every stream, including appended ones, must match them exactly. Per-channel
 * HistogramBinCollections are built lazily on the first GetChannelHistogram call over the required
 * properties' allocated value range; after that, Append feeds each new stream straight into the
 * existing bins. The 8-, 24- and 32-bit loops read raw buffers through pointers and skip pixels
 * whose mask byte is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging.Imaging.Analysis
{
    public partial class Histogram : IDisposable
    {
        /// <summary>
        /// Uses this stream's properties as the required set, so the following CheckData can only
        /// fail on a compressed or native DICOM stream.
        /// </summary>
        public Histogram(PixelDataStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            CheckProperties(stream);
            // CheckProperties must run first so that CheckData has the required properties to
            // compare against.
            CheckData(stream);
            _streams.Add(stream);
        }

        /// <summary>
        /// Throws ArgumentException for an empty list. The first element defines the required
        /// properties, and each element, the first included, must pass CheckData; a failure part
        /// way through makes the constructor throw, so no object is returned.
        /// </summary>
        public Histogram(List<PixelDataStream> streams)
        {
            if (streams == null)
            {
                throw new ArgumentNullException("streams");
            }
            else if (streams.Count == 0)
            {
                throw new ArgumentException("Empty list.");
            }

            // Must come before the loop because CheckData compares against _reqProperties; without
            // it every stream would be compared with a default PixelDataInfo.
            CheckProperties(streams[0]);
            foreach (PixelDataStream pixelData in streams)
            {
                CheckData(pixelData);
                _streams.Add(pixelData);
            }
        }

        /// <summary>
        /// Equals the first stream's SamplesPerPixel and sets how many channel histograms exist.
        /// </summary>
        public uint NumberOfChannels
        {
            get
            {
                return _reqProperties.SamplesPerPixel;
            }
        }

        /// <summary>
        /// A read-only wrapper over the live list, so later Append calls show through it.
        /// </summary>
        public ReadOnlyCollection<PixelDataStream> PixelDataStreams
        {
            get
            {
                return _streams.AsReadOnly();
            }
        }

        /// <summary>
        /// Validates the stream against the required properties; if histograms already exist, only
        /// this stream's samples are added to them, otherwise it waits for the first full analysis.
        /// </summary>
        public void Append(PixelDataStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            CheckData(stream);
            // The stream is listed before analysis, so PixelDataStreams includes it even if
            // analysis then throws.
            _streams.Add(stream);

            // _channelHistograms is null until the first full analysis, and that analysis walks
            // _streams, which already holds this stream; adding it here only when the bins exist
            // keeps each stream counted once.
            if (_channelHistograms != null)
            {
                AnalyzePixelData(stream);
            }
        }

        /// <summary>
        /// Disposes each channel collection and drops all references; the streams themselves are
        /// only removed from the list, not disposed. Afterwards _reqProperties and _streams are
        /// null, so members that read them throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (_channelHistograms != null)
            {
                // NumberOfChannels matches the array length because both come from the same
                // SamplesPerPixel value.
                for (int i = 0; i < NumberOfChannels; i++)
                {
                    _channelHistograms[i].Dispose();
                }
                _channelHistograms = null;
            }

            if (_reqProperties != null)
            {
                _reqProperties = null;
            }

            _streams.Clear();
            _streams = null;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for channel &gt;= NumberOfChannels; the first valid
        /// call builds every channel's bins from all streams, and later calls return the same
        /// collection objects.
        /// </summary>
        public HistogramBinCollection GetChannelHistogram(uint channel)
        {
            if (channel >= NumberOfChannels)
            {
                throw new ArgumentOutOfRangeException("Invalid color channel.");
            }
            if (_channelHistograms == null)
            {
                AnalyzePixelData();
            }

            // Returns the live collection, so its bins keep changing when Append adds streams
            // later.
            return _channelHistograms[channel];
        }

        /// <summary>
        /// Checks buffer sizes first so the pointer loops have the byte counts their layouts need,
        /// then dispatches on format; the paired RGB/BGR and ARGB/ABGR formats share one routine
        /// that tests the exact format itself.
        /// </summary>
        private void AnalyzePixelData(PixelDataStream stream)
        {
            CheckBufferSize(stream);
            switch (stream.PixelDataInfo.PixelDataFormat)
            {
                case PixelDataFormat.Format8bppGrayScale:
                    AnalyzeFormat8bppGrayScale(stream);
                    break;

                case PixelDataFormat.Format16bppGrayScale:
                    AnalyzeFormat16bppGrayScale(stream);
                    break;

                case PixelDataFormat.Format24bppRgb:
                case PixelDataFormat.Format24bppBgr:
                    AnalyzeFormat24bppRgb(stream);
                    break;

                case PixelDataFormat.Format32bppArgb:
                case PixelDataFormat.Format32bppAbgr:
                    AnalyzeFormat32bppArgb(stream);
                    break;

                case PixelDataFormat.Format48bppRgb:
                case PixelDataFormat.Format48bppBgr:
                    AnalyzeFormat48bppRgb(stream);
                    break;

                case PixelDataFormat.Format64bppArgb:
                case PixelDataFormat.Format64bppAbgr:
                    AnalyzeFormat64bppArgb(stream);
                    break;

                default:
                    // The format comes from the stream, but CheckData has already required it to
                    // equal the first stream's format, so all streams take the same branch.
                    throw new DicomDataException(string.Format("Unsupported or unknown PixelDataFormat: {0}.", stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.InvalidOperation);
            }
        }

        /// <summary>
        /// Allocates one collection per channel, each spanning MinimumAllocatedValue to
        /// MaximumAllocatedValue of the required properties, then accumulates every stream in list
        /// order. A sample outside that range makes the bin indexer throw IndexOutOfRangeException.
        /// </summary>
        private void AnalyzePixelData()
        {
            // Assigning the array here is also what Append sees as analysis having been done.
            _channelHistograms = new HistogramBinCollection[_reqProperties.SamplesPerPixel];
            int minimum = _reqProperties.MinimumAllocatedValue;
            int maximum = _reqProperties.MaximumAllocatedValue;
            for (int i = 0; i < _channelHistograms.Length; i++)
            {
                _channelHistograms[i] = new HistogramBinCollection(minimum, maximum);
            }
            foreach (PixelDataStream stream in _streams)
            {
                AnalyzePixelData(stream);
            }
        }

        /// <summary>
        /// Reads one byte per pixel for rows * columns pixels. Signed data is cast through sbyte,
        /// so byte 0xFF lands in bin -1 instead of bin 255.
        /// </summary>
        private unsafe void AnalyzeFormat8bppGrayScale(PixelDataStream stream)
        {
            // fixed pins the managed buffer so the garbage collector cannot move it while the raw
            // pointer walks it.
            fixed (byte* p = stream.GetBuffer())
            {
                byte* ptr = p;
                uint rows = stream.PixelDataInfo.Rows;
                uint columns = stream.PixelDataInfo.Columns;
                // With a mask, the mask pointer advances one byte per pixel and a pixel is counted
                // only where its mask byte is 0.
                if (stream.Mask == null)
                {
                    if (stream.PixelDataInfo.Signed)
                    {
                        // The int counter is compared with the uint product, which C# widens to
                        // long for the comparison.
                        for (int i = 0; i < rows * columns; i++)
                        {
                            _channelHistograms[0][(sbyte)*ptr].Increment();
                            ptr++;
                        }
                    }
                    else
                    {
                        // Unsigned data indexes bins 0 to 255 directly.
                        for (int i = 0; i < rows * columns; i++)
                        {
                            _channelHistograms[0][(byte)*ptr].Increment();
                            ptr++;
                        }
                    }
                }
                else
                {
                    fixed (byte* q = stream.Mask.GetBuffer())
                    {
                        byte* mptr = q;
                        if (stream.PixelDataInfo.Signed)
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                // A nonzero mask byte excludes its pixel, but both pointers still
                                // advance, so data and mask stay aligned.
                                if (*mptr == 0)
                                {
                                    _channelHistograms[0][(sbyte)*ptr].Increment();
                                }
                                ptr++;
                                mptr++;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                if (*mptr == 0)
                                {
                                    _channelHistograms[0][(byte)*ptr].Increment();
                                }
                                ptr++;
                                mptr++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts three channels per pixel while stepping SamplesPerPixel bytes, so with
        /// SamplesPerPixel 4 the fourth byte is skipped. Needs at least three channel histograms,
        /// or indexing channel 2 throws IndexOutOfRangeException.
        /// </summary>
        private unsafe void AnalyzeFormat24bppRgb(PixelDataStream stream)
        {
            fixed (byte* p = stream.GetBuffer())
            {
                byte* ptr = p;
                uint rows = stream.PixelDataInfo.Rows;
                uint columns = stream.PixelDataInfo.Columns;
                // With SamplesPerPixel 3, pixel n starts at byte 3n; for example, pixel 2 starts
                // at byte 6.
                uint offset = stream.PixelDataInfo.SamplesPerPixel;
                if (stream.Mask == null)
                {
                    if (stream.PixelDataInfo.Signed)
                    {
                        if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppRgb)
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(sbyte)*ptr].Increment();
                                _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(sbyte)*(ptr + 2)].Increment();
                                // Advancing by the stride rather than by 3 keeps every read
                                // aligned to a pixel start.
                                ptr += offset;
                            }
                        }
                        else
                        {
                            // For Format24bppBgr, byte +2 feeds channel 0 and byte +0 feeds
                            // channel 2, the reverse of the RGB branch, so both layouts fill the
                            // channels in the same component order.
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(sbyte)*(ptr + 2)].Increment();
                                _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(sbyte)*ptr].Increment();
                                ptr += offset;
                            }
                        }
                    }
                    else
                    {
                        if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppRgb)
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(byte)*ptr].Increment();
                                _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(byte)*(ptr + 2)].Increment();
                                ptr += offset;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(byte)*(ptr + 2)].Increment();
                                _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(byte)*ptr].Increment();
                                ptr += offset;
                            }
                        }
                    }
                }
                else
                {
                    // The masked variants repeat the four unmasked loops and count a pixel only
                    // where its mask byte is 0; the mask pointer steps once per pixel while the
                    // data pointer steps by the stride.
                    fixed (byte* q = stream.Mask.GetBuffer())
                    {
                        byte* mptr = q;
                        if (stream.PixelDataInfo.Signed)
                        {
                            if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppRgb)
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(sbyte)*ptr].Increment();
                                        _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(sbyte)*(ptr + 2)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(sbyte)*(ptr + 2)].Increment();
                                        _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(sbyte)*ptr].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                        }
                        else
                        {
                            if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format24bppRgb)
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(byte)*ptr].Increment();
                                        _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(byte)*(ptr + 2)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(byte)*(ptr + 2)].Increment();
                                        _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(byte)*ptr].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same layout handling as the 24-bit routine plus a fourth channel: channel 3
        /// always takes byte +3, and Abgr swaps only bytes +0 and +2. SamplesPerPixel below 4 makes
        /// indexing channel 3 throw IndexOutOfRangeException.
        /// </summary>
        private unsafe void AnalyzeFormat32bppArgb(PixelDataStream stream)
        {
            fixed (byte* p = stream.GetBuffer())
            {
                byte* ptr = p;
                uint rows = stream.PixelDataInfo.Rows;
                uint columns = stream.PixelDataInfo.Columns;
                uint offset = stream.PixelDataInfo.SamplesPerPixel;
                if (stream.Mask == null)
                {
                    if (stream.PixelDataInfo.Signed)
                    {
                        if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppArgb)
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(sbyte)*ptr].Increment();
                                _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(sbyte)*(ptr + 2)].Increment();
                                _channelHistograms[3][(sbyte)*(ptr + 3)].Increment();
                                ptr += offset;
                            }
                        }
                        else
                        {
                            // For Abgr, byte +2 goes to channel 0 and byte +0 to channel 2, while
                            // byte +3 stays on channel 3.
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(sbyte)*(ptr + 2)].Increment();
                                _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(sbyte)*ptr].Increment();
                                _channelHistograms[3][(sbyte)*(ptr + 3)].Increment();
                                ptr += offset;
                            }
                        }
                    }
                    else
                    {
                        if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppArgb)
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(byte)*ptr].Increment();
                                _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(byte)*(ptr + 2)].Increment();
                                _channelHistograms[3][(byte)*(ptr + 3)].Increment();
                                ptr += offset;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < rows * columns; i++)
                            {
                                _channelHistograms[0][(byte)*(ptr + 2)].Increment();
                                _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                _channelHistograms[2][(byte)*ptr].Increment();
                                _channelHistograms[3][(byte)*(ptr + 3)].Increment();
                                ptr += offset;
                            }
                        }
                    }
                }
                else
                {
                    fixed (byte* q = stream.Mask.GetBuffer())
                    {
                        byte* mptr = q;
                        if (stream.PixelDataInfo.Signed)
                        {
                            if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppArgb)
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(sbyte)*ptr].Increment();
                                        _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(sbyte)*(ptr + 2)].Increment();
                                        _channelHistograms[3][(sbyte)*(ptr + 3)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(sbyte)*(ptr + 2)].Increment();
                                        _channelHistograms[1][(sbyte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(sbyte)*ptr].Increment();
                                        _channelHistograms[3][(sbyte)*(ptr + 3)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                        }
                        else
                        {
                            if (stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format32bppArgb)
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(byte)*ptr].Increment();
                                        _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(byte)*(ptr + 2)].Increment();
                                        _channelHistograms[3][(byte)*(ptr + 3)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < rows * columns; i++)
                                {
                                    if (*mptr == 0)
                                    {
                                        _channelHistograms[0][(byte)*(ptr + 2)].Increment();
                                        _channelHistograms[1][(byte)*(ptr + 1)].Increment();
                                        _channelHistograms[2][(byte)*ptr].Increment();
                                        _channelHistograms[3][(byte)*(ptr + 3)].Increment();
                                    }
                                    ptr += offset;
                                    mptr++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws DicomDataException with InvalidParameter when the data buffer, or the mask buffer
        /// if present, is shorter than the loops read; unlisted formats pass unchecked and are
        /// rejected afterwards by the dispatch switch.
        /// </summary>
        private static void CheckBufferSize(PixelDataStream stream)
        {
            // Casting to long before multiplying keeps rows * columns from wrapping around in uint
            // arithmetic.
            long pixels = (long)stream.PixelDataInfo.Rows * (long)stream.PixelDataInfo.Columns;
            // An empty image needs no bytes, so even a null buffer passes.
            if (pixels == 0)
            {
                return;
            }

            // The stride here is SamplesPerPixel, the same pointer step the 24- and 32-bit loops
            // use, so both must change together.
            long stride = stream.PixelDataInfo.SamplesPerPixel;
            long required;
            switch (stream.PixelDataInfo.PixelDataFormat)
            {
                case PixelDataFormat.Format8bppGrayScale:
                    required = pixels;
                    break;

                case PixelDataFormat.Format16bppGrayScale:
                    // 16-bit grayscale needs two bytes per pixel; the 48- and 64-bit formats below
                    // need six and eight, with no stride term.
                    required = pixels * 2;
                    break;

                case PixelDataFormat.Format24bppRgb:
                case PixelDataFormat.Format24bppBgr:
                    // The last pixel starts at (pixels - 1) * stride and reads 3 bytes, so no
                    // trailing padding is required after it; a 2 x 2 image with stride 4 needs 3 *
                    // 4 + 3 = 15 bytes, not 16.
                    required = (pixels - 1) * stride + 3;
                    break;

                case PixelDataFormat.Format32bppArgb:
                case PixelDataFormat.Format32bppAbgr:
                    required = (pixels - 1) * stride + 4;
                    break;

                case PixelDataFormat.Format48bppRgb:
                case PixelDataFormat.Format48bppBgr:
                    required = pixels * 6;
                    break;

                case PixelDataFormat.Format64bppArgb:
                case PixelDataFormat.Format64bppAbgr:
                    required = pixels * 8;
                    break;

                default:
                    return;
            }

            byte[] buffer = stream.GetBuffer();
            // A null buffer fails this check, as a short one does.
            if (buffer == null || buffer.LongLength < required)
            {
                throw new DicomDataException("PixelDataStream buffer is smaller than its rows and columns require.", DicomDataExceptionErrorCodes.InvalidParameter);
            }

            if (stream.Mask != null)
            {
                byte[] mask = stream.Mask.GetBuffer();
                // The mask needs one byte per pixel, whatever the pixel format.
                if (mask == null || mask.LongLength < pixels)
                {
                    throw new DicomDataException("Mask buffer is smaller than its rows and columns require.", DicomDataExceptionErrorCodes.InvalidParameter);
                }
            }
        }

        /// <summary>
        /// Does no checking: it copies eight properties of the stream into _reqProperties, which
        /// then serve as the standard for CheckData and whose SamplesPerPixel sizes the channel
        /// array.
        /// </summary>
        private void CheckProperties(PixelDataStream stream)
        {
            _reqProperties.PixelDataFormat = stream.PixelDataInfo.PixelDataFormat;
            _reqProperties.SamplesPerPixel = stream.PixelDataInfo.SamplesPerPixel;
            _reqProperties.PhotometricInterpretation = stream.PixelDataInfo.PhotometricInterpretation;
            _reqProperties.BitsAllocated = stream.PixelDataInfo.BitsAllocated;
            _reqProperties.BitsStored = stream.PixelDataInfo.BitsStored;
            _reqProperties.Signed = stream.PixelDataInfo.Signed;
            _reqProperties.Rows = stream.PixelDataInfo.Rows;
            _reqProperties.Columns = stream.PixelDataInfo.Columns;
        }

        /// <summary>
        /// Rejects compressed and native DICOM streams with InvalidOperation, then compares the
        /// same eight properties CheckProperties copied; the first difference found throws
        /// DicomDataException with InvalidParameter.
        /// </summary>
        private void CheckData(PixelDataStream stream)
        {
            if (stream.IsCompressed)
            {
                throw new DicomDataException(string.Format("PixelDataStream must not be compressed: {0}.",
                    stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.InvalidOperation);
            }

            if (stream.IsUncompressedNativeDicomStream)
            {
                throw new DicomDataException(string.Format("PixelDataStream must not be native Dicom format: {0}.",
                    stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.InvalidOperation);
            }

            // The else-if chain stops at the first mismatch; every mismatch leads to the same
            // exception.
            bool reset = false;
            if (stream.PixelDataInfo.PixelDataFormat != _reqProperties.PixelDataFormat)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.SamplesPerPixel != _reqProperties.SamplesPerPixel)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.PhotometricInterpretation != _reqProperties.PhotometricInterpretation)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.BitsAllocated != _reqProperties.BitsAllocated)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.BitsStored != _reqProperties.BitsStored)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.Signed != _reqProperties.Signed)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.Rows != _reqProperties.Rows)
            {
                reset = true;
            }
            else if (stream.PixelDataInfo.Columns != _reqProperties.Columns)
            {
                reset = true;
            }

            if (reset)
            {
                throw new DicomDataException("stream properties do not match required properties.", DicomDataExceptionErrorCodes.InvalidParameter);
            }
        }


        /// <summary>
        /// Null until the first full analysis; Append treats non-null as the signal to count new
        /// streams at once, and Dispose sets it back to null.
        /// </summary>
        private HistogramBinCollection[] _channelHistograms;
        /// <summary>
        /// Set only by CheckProperties, which only the constructors call.
        /// </summary>
        private PixelDataInfo _reqProperties = new PixelDataInfo();
        /// <summary>
        /// Holds references in the order the streams were added; full analysis walks them in this
        /// order.
        /// </summary>
        private List<PixelDataStream> _streams = new List<PixelDataStream>();
    }
}
