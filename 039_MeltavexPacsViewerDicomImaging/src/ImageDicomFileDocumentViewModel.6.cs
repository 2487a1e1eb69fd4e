/*
 * Edits, compresses, decompresses and saves one loaded DICOM document on behalf of a viewer,
 * working on the parsed file held by Model and on a per-frame pixel list in _frames. Most members
 * first check Model.LoadException and quietly do nothing, or return false, 1.0 or null, when
 * loading failed. Compression rewrites frame buffers in place and then updates the
 * lossy-compression tags and the transfer syntax (TSN), which the JPEG2000Compressed,
 * LossyCompressed and related properties read back. When KeepCompressedData is on, changed frames
 * are recorded in _dirtyFrames and decompressed again from their compressed bytes. Methods that
 * touch the dataset or frames lock on the instance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Dicom;
using Meltavex.Pacs.Documents;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.Compression;
using System.Diagnostics;
using DicomData = Meltavex.Libraries.Dicom.DicomData;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
    {
        /// <summary>
        /// Replaces the four identifying IDs, sets a placeholder patient name, shifts the birth
        /// date and removes the listed identifying tags. It does nothing when loading failed.
        /// </summary>
        public void Anonymize(string newPatientID, string newStudyUID, string newSeriesUID, string newInstanceUID)
        {
             if (Model.LoadException == null)
             {
                 SetString(Tag.PATIENT_ID, newPatientID);
                 SetString(Tag.STUDY_INSTANCE_UID, newStudyUID);
                 SetString(Tag.SERIES_INSTANCE_UID, newSeriesUID);
                 SetString(Tag.SOP_INSTANCE_UID, newInstanceUID);
                SetName(Tag.PATIENT_NAME, "Anonymous", "Patient");
                 // birthDate is passed by ref to GetDate, so DateTime.Now is the value it holds
                 // before GetDate runs.
                 DateTime birthDate = DateTime.Now;
                 DateTime now = DateTime.Now;
                 GetDate(Tag.PATIENT_BIRTH_DATE, ref birthDate);
                 // Keeps only the birth year and takes the month, day and time from the clock. For
                 // example, a stored 1970-03-15 read on 2 June at 10:20:30 becomes 1970-06-02
                 // 10:20:30.
                 DateTime nowBirthDate = new DateTime(birthDate.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                 SetDate(Tag.PATIENT_BIRTH_DATE, nowBirthDate);
                 // The birth time is written from the same shifted DateTime, so it carries the
                 // current clock time.
                 SetDate(Tag.PATIENT_BIRTH_TIME, nowBirthDate);
                // Two tags given only by raw number are removed along with the named tags below.
                Remove((Tag)0x00500065);
                Remove((Tag)0x0005000B);
                Remove(Tag.INSTITUTION_NAME);
                Remove(Tag.INSTITUTION_ADDRESS);
                Remove(Tag.PATIENTS_TELEPHONE_NUMBERS);
                Remove(Tag.REFERRING_PHYSICIAN);
                Remove(Tag.REQUESTING_PHYSICIAN);
                Remove(Tag.PHYSICIAN_READING_STUDY);
                Remove(Tag.TECHNICIAN);
                Remove(Tag.ACCESSION_NUMBER);
             }
        }

        /// <summary>
        /// True only when a cached path is set, the file exists on disk and its read-only attribute
        /// is set. DicomFileSave skips writing when this is true.
        /// </summary>
        public bool ReadOnly
        {
            get { return Model.CachedFilePath != null && File.Exists(Model.CachedFilePath) && (File.GetAttributes(Model.CachedFilePath) & FileAttributes.ReadOnly) > 0; }
        }

        /// <summary>
        /// Compares the file's current last-write time with _lastWriteTime. It reports false when
        /// there is no path or no file, so DicomFileReload then takes the in-memory path if
        /// compressed data is kept.
        /// </summary>
        public bool HasFileChanged
        {
            get
            {
                if (Model.CachedFilePath == null || Model.CachedFilePath == null || !File.Exists(Model.CachedFilePath))
                {
                    return false;
                }

                return File.GetLastWriteTime(Model.CachedFilePath) != _lastWriteTime;
            }
        }

        public bool ErrorLoadingFile
        {
            get
            {
                return (Model.State == DocumentState.Error);
            }
        }

        /// <summary>
        /// Frees the parsed dataset under the lock. It is skipped when loading failed or when the
        /// dataset is already unloaded.
        /// </summary>
        public void UnloadDatasetFromMemory()
        {
            lock (this)
            {
                if (Model.LoadException == null)
                {
                    if (!Model.DicomFile.DataSet.IsUnloaded)
                    {
                        Model.DicomFile.Unload();
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the flag down to every frame so that each frame keeps or drops its compressed
        /// bytes in step with this object.
        /// </summary>
        public bool KeepCompressedData
        {
            get { return _keepCompressedData; }
            set
            {
                _keepCompressedData = value;
                foreach (PixelData pixelData in _frames)
                {
                    pixelData.KeepCompressedData = value;
                }
                // Turning the flag on always starts a new, empty dirty list and drops any earlier
                // one. UpdateCompressedPixelData and DicomFileReload only add to the list while
                // the flag is on.
                if (_keepCompressedData)
                {
                    _dirtyFrames = new List<int>();
                }
                else
                {
                    _dirtyFrames = null;
                }
            }
        }

        /// <summary>
        /// Reads the whole stream into memory, overwrites the first match of a misspelled
        /// character-set term in the leading bytes with "ISO_IR 100", and returns a new
        /// MemoryStream over the patched bytes. The input must be seekable, because its Position is
        /// reset and its Length is used. Only the first match is replaced.
        /// </summary>
        public Stream FixCharacterSet(Stream dicomData)
        {
            byte[] buffer = new byte[dicomData.Length];

            dicomData.Position = 0;
            dicomData.Read(buffer, 0, (int)dicomData.Length);

            // The search covers at most the first 2000 bytes, so a term stored later in the stream
            // is left as it is.
            int searchLength = (int)Math.Min(dicomData.Length, 2000);
            char[] searchChars = new char[] { 'I', 'S', 'R', '_', 'I', 'R', '_', '1', '0', '0' };
            char[] replacementChars = new char[] { 'I', 'S', 'O', '_', 'I', 'R', ' ', '1', '0', '0' };
            int matchIndex = -1;
            int startIndex = -1;
            int matchCharIndex = 0;

            for (int i = 0; i < searchLength; ++i)
            {
                // On any mismatch the partial match is dropped and matching starts again at the
                // next byte, comparing it with the first search character.
                if (buffer[i] != searchChars[matchCharIndex])
                {
                    startIndex = -1;
                    matchCharIndex = 0;
                    continue;
                }

                // The post-increment records startIndex only when the first character matches.
                // After the tenth matching character, matchCharIndex equals the pattern length and
                // the start of the match is taken.
                if (matchCharIndex++ == 0)
                {
                    startIndex = i;
                }

                if (matchCharIndex != searchChars.Length)
                {
                    continue;
                }

                matchIndex = startIndex;
                break;
            }

            // The search and replacement arrays are both ten characters long, so the patch
            // overwrites exactly the matched bytes and the buffer length does not change.
            if (matchIndex >= 0)
            {
                foreach (char c in replacementChars)
                {
                    buffer[matchIndex++] = (byte)c;
                }
            }

            return new MemoryStream(buffer);
        }

        /// <summary>
        /// Builds on the rows returned by DicomDatasetGetData and appends one row per file
        /// meta-information element, with its tag, resolved name, VR and displayed value. When
        /// loading failed, only the dataset rows are returned.
        /// </summary>
        public DicomData GetData(bool recognizedOnly)
        {
            DicomData data = new DicomData();

            data = DicomDatasetGetData(recognizedOnly);

            if (Model.LoadException == null)
            {
                foreach (Element element in ((IODLegacy)Model.DicomFile.MetaData).BaseElementList)
                {
                    // With recognizedOnly set, binary OB elements are left out of the listing.
                    if (recognizedOnly && element.VR == VR.OB)
                    {
                        continue;
                    }

                    DicomData.ElementsRow row = data.Elements.NewElementsRow();
                    row.Tag = (uint)element.Tag;
                    // The name comes from the Tag enum first, then from OldMeltavexTag, and falls
                    // back to the raw tag value.
                    if (Enum.GetName(typeof(Tag), element.Tag) != null)
                    {
                        row.Name = ((Tag)element.Tag).ToString();
                    }
                    else if (Enum.GetName(typeof(OldMeltavexTag), element.Tag) != null)
                    {
                        row.Name = ((OldMeltavexTag)element.Tag).ToString();
                    }
                    else
                    {
                        row.Name = element.Tag.ToString();
                    }
                    row.Type = element.VR.ToString();
                    try
                    {
                        string value = "";
                        string thisString = "";
                        // Reads each of the VM values by index and joins them with a backslash,
                        // the DICOM value separator. For example, values "A" and "B" give "A\B".
                        // The separator is added only after a nonempty value has been collected.
                        for (int i = 0; i < element.VM; ++i)
                        {
                            GetString((Tag)element.Tag, ref thisString, false, i, false);
                            if (value.Length > 0)
                            {
                                value += @"\";
                            }
                            value += thisString;
                        }
                        row.Value = value;
                    }
                    catch (Exception exc)
                    {
                        // A value that fails to read is shown as the exception message, so one bad
                        // element does not stop the rest of the listing.
                        row.Value = exc.Message;
                    }
                    data.Elements.AddElementsRow(row);
                }
            }

            return data;
        }

        public void DicomFileReload()
        {
            DicomFileReload(RequiredTags.None, false);
        }

        /// <summary>
        /// Reloads the document in one of two ways. When compressed data is kept and the file on
        /// disk is unchanged, it decompresses the in-memory compressed frames again. Otherwise it
        /// reloads the model and reruns initialization with RequiredTags.None.
        /// </summary>
        public void DicomFileReload(RequiredTags requiredTags, bool throwException)
        {
            // Every cached compressed frame is marked dirty before Decompress, so all of them are
            // rebuilt from the kept bytes rather than read from disk.
            if (_keepCompressedData && !HasFileChanged)
            { 
                lock (this)
                {
                    for (int i = 0; i < _compressedPixelData.Count; ++i)
                    {
                        _dirtyFrames.Add(i);
                    } 
                    Decompress();
                }
            }
            else
            {
                // The model is reloaded before DicomFileInit so that initialization reads the
                // freshly loaded file.
                Model.Reload();
                DicomFileInit(RequiredTags.None, throwException, false);
            }
        }

        /// <summary>
        /// Stores new compressed bytes for one frame and then decompresses. It only acts when
        /// loading succeeded and KeepCompressedData is on, which also guarantees _dirtyFrames is
        /// not null.
        /// </summary>
        private void UpdateCompressedPixelData(int frame, Stream pixelData)
        {
            if (Model.LoadException != null || !_keepCompressedData)
            {
                return;
            }

            lock (this)
            {
                byte[] buffer = null;
                // For a MemoryStream, the underlying array is taken without copying. Any other
                // stream is read from position 0 into a new array of its length.
                MemoryStream ms = pixelData as MemoryStream;

                try
                {
                    if (ms != null)
                    {
                        buffer = ms.GetBuffer();
                    }
                }
                finally
                {
                    if (buffer == null)
                    {
                        buffer = new byte[pixelData.Length];
                        pixelData.Position = 0;
                        pixelData.Read(buffer, 0, buffer.Length);
                    }
                }

                // The frame is marked dirty before Decompress runs, and the stored lossy ratio is
                // reread into _compressionRatio.
                _dirtyFrames.Add(frame);
                _frames[frame].UpdateCompressedPixelData(buffer);
                GetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref _compressionRatio);
                Decompress();
            }
        }


        public void Close()
        {
            Close(false);
        }

        public void Close(bool keepDatasetInMemory)
        {

        }

        /// <summary>
        /// JPEG 2000 compression with layer validation turned on.
        /// </summary>
        public float DicomFileCompress(int ratio)
        {
            return Compress(ratio, true);
        }

        /// <summary>
        /// Compresses every frame to JPEG 2000 and returns a compression ratio. A ratio above 4
        /// truncates the code stream to a lossy target; a ratio of 4 or less yields lossless JPEG
        /// 2000. Frame buffers are replaced in place, and the lossy tags and TSN are updated to
        /// match.
        /// </summary>
        public float Compress(int ratio, bool layerValidation)
        {
            // Returns 1.0 without changes when loading failed or when the raw-number tag is
            // present.
            if (Model.LoadException != null || Exists((Tag)0x00050053))
            {
                return 1.0f;
            }

            if (!JPEG2000Compressed && Model.DicomFile.MetaData.Tsn.Compressed)
            {
                return 1.0f; // Don't support compressing from some other compressed format yet
            }

            lock (this)
            {
                // Palette-color images are forced to a ratio of 1, so they only ever get lossless
                // compression.
                if (PaletteColor)
                {
                    ratio = 1;
                }
                // Cached compressed bytes are cleared because the frames are about to be
                // re-encoded.
                if (_compressedPixelData != null)
                {
                    _compressedPixelData.Clear();
                }

                IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.BestQuality);

                int wasLossyCompressed = 0;
                string tmpLossyImageCompressionString = string.Empty;
                // The lossy flag has embedded NULs and spaces removed. An empty value counts as
                // "0", and text that does not parse also leaves the flag at 0.
                if (GetString(Tag.LOSSY_IMAGE_COMPRESSION, ref tmpLossyImageCompressionString))
                {
                    tmpLossyImageCompressionString = tmpLossyImageCompressionString.Replace("\0", string.Empty).Trim();

                    if (tmpLossyImageCompressionString == string.Empty)
                        tmpLossyImageCompressionString = @"0";
                    int.TryParse(tmpLossyImageCompressionString, out wasLossyCompressed);
                }
                int columns = 0;
                int rows = 0;
                // These are the values the ref parameters hold before GetInteger runs.
                int bitsAllocated = 16;
                int samplesPerPix = 1;
                int frames = 1;
                float compressionRatio = 0.0f;

                GetInteger(Tag.COLUMNS, ref columns);
                GetInteger(Tag.ROWS, ref rows);


                GetInteger(Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);

                GetInteger(Tag.SAMPLES_PER_PIXEL, ref samplesPerPix);
                // For data already in JPEG 2000, the method returns early when the request cannot
                // be met from the existing code stream.
                if (JPEG2000Compressed)
                {
                    // Any ratio of 4 or less on JPEG 2000 data returns 4 without re-encoding.
                    if (ratio <= 4)
                        return 4;
                    if (wasLossyCompressed != 0)
                        GetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref compressionRatio);
                    // Asking for a ratio no higher than the one already stored returns the stored
                    // ratio unchanged. For example, stored 12 and requested 10 returns 12.
                    if (ratio <= compressionRatio)
                        return compressionRatio;
                    if (compressionRatio <= 4.0f && wasLossyCompressed != 0)//If it is a lossless layer compressed
                        return compressionRatio;

                    // For lossless JPEG 2000, a frame whose code stream reports fewer than 10
                    // layers triggers Decompress. The loop below rereads JPEG2000Compressed for
                    // every frame, so the resulting TSN decides whether the frames are encoded
                    // again from raw pixels.
                    if (layerValidation && JPEG2000LosslessCompressed)
                    {
                        for (int i = 0; i < frames; ++i)
                        {
                            uint[] layers = ReadLayers(i);
                            if (layers != null && layers.Length < 10)
                            {
                                Decompress();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Data already flagged lossy is only re-encoded losslessly, never truncated
                    // further.
                    if (wasLossyCompressed != 0)
                        ratio = 1;
                }


                // Uncompressed bytes per frame, rounding bits up to whole bytes. For example, 512
                // by 512 at 12 bits allocated and 1 sample gives 512*512*2*1 = 524288.
                uint oldSize = (uint)(columns * rows * (((bitsAllocated + 7) / 8) * samplesPerPix));

                //
                // Compress the pixel data, one frame at a time
                //
                for (int i = 0; i < frames; ++i)
                {
                    // Frames with an empty buffer are skipped and keep their contents.
                    byte[] buffer = _frames[i].GetPixelDataBuffer(false);
                    if (buffer.Length == 0)
                    {
                        continue;
                    }
                    int signedSamples = 0;
                    GetInteger(Tag.PIXEL_REPRESENTATION, ref signedSamples);
                    RawImage compressedImage = null;
                    if (!JPEG2000Compressed)
                    {
                        // Build a RawImage to hand off to the compression library
                        RawImage rawImage = new RawImage();
                        rawImage.Width = (uint)columns;
                        rawImage.Height = (uint)rows;
                        // PixelDepth counts bits across all samples. For example, 8 bits by 3
                        // samples is 24, which gives 3 color components, while 16 or 32 gives 1.
                        rawImage.PixelDepth = (uint)(bitsAllocated * samplesPerPix);
                        rawImage.SignedSamples = (signedSamples != 0);

                        // This is incorrect for Planar RGB, but the compression library doesn't
                        // care right now anyway
                        rawImage.ColorComponents = (uint)((rawImage.PixelDepth > 16 && rawImage.PixelDepth != 32) ? 3 : 1);
                        rawImage.Buffer = buffer;

                        if (imageCompressor != null)
                        {
                            try
                            {
                                // Raw frames are first encoded losslessly, and the frame buffer is
                                // replaced with the encoded bytes.
                                compressedImage = imageCompressor.Compress(rawImage);
                            }
                            catch (Exception exc)
                            {
                                throw new ApplicationException("An error occurred in the compression library.", exc);
                            }
                            if (compressedImage != null)
                            {
                                buffer = compressedImage.Buffer;
                                _frames[i].SetPixelDataBuffer(compressedImage.Buffer);
                            }
                        }
                    }

                    // Lossy targets are reached by truncating the JPEG 2000 stream. If this frame
                    // was already JPEG 2000, a RawImage describing it is built so it can be
                    // truncated directly.
                    if (ratio > 4)
                    {
                        if (compressedImage == null)
                        {
                            compressedImage = new RawImage();
                            compressedImage.Width = (uint)columns;
                            compressedImage.Height = (uint)rows;
                            compressedImage.PixelDepth = (uint)(bitsAllocated * samplesPerPix);
                            compressedImage.SignedSamples = (signedSamples != 0);
                            compressedImage.CompressionMethod = ImageCompressionMethod.JPEG2000;
                            compressedImage.ColorComponents = (uint)((compressedImage.PixelDepth > 16 && compressedImage.PixelDepth != 32) ? 3 : 1);
                            compressedImage.Buffer = buffer;
                        }

                        // Truncate the file to reach the desired compression ratio
                        float perBitDepth = (float)compressedImage.PixelDepth / ratio;
                        // The target bit rate per pixel is PixelDepth divided by the ratio. For
                        // example, 16 bits at a ratio of 10 gives 1.6 bits per pixel.
                        RawImage truncatedBuffer = null;

                        try
                        {
                            truncatedBuffer = imageCompressor.Truncate(compressedImage, perBitDepth);
                        }
                        catch (Exception exc)
                        {
                            throw new ApplicationException("An error occurred in the compression library.", exc);
                        }

                        if (truncatedBuffer != null)
                        {
                            buffer = truncatedBuffer.Buffer;
                            _frames[i].SetPixelDataBuffer(truncatedBuffer.Buffer);
                            // The achieved ratio is the raw size over the truncated size, for
                            // example 524288 / 52429 ≈ 10. It is overwritten for each frame, so
                            // the returned value comes from the last frame truncated.
                            compressionRatio = (float)oldSize / truncatedBuffer.Buffer.Length;

                            Trace.WriteLine(String.Format("{0} compressed successfully from {1} to {2} ({3} : 1).",
                                Model.CachedFilePath, oldSize, truncatedBuffer.Buffer.Length, compressionRatio));
                        }
                    }
                }

                // Only a ratio above 4 marks the data lossy, with flag "01" plus the ratio.
                // Otherwise the TSN becomes lossless JPEG 2000, and compressionRatio keeps
                // whatever it held: 0 unless a stored ratio was read.
                if (ratio > 4)
                {
                    SetString(Tag.LOSSY_IMAGE_COMPRESSION, @"01");
                    SetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, compressionRatio);
                    Model.DicomFile.MetaData.Tsn = WellKnownTSNs.JPEG2000;
                }
                else
                {
                    Model.DicomFile.MetaData.Tsn = WellKnownTSNs.JPEG2000Lossless;
                }
                return compressionRatio;
            }
        }


        /// <summary>
        /// Re-encodes every frame as baseline JPEG, then marks the data lossy, sets the photometric
        /// interpretation to YBR_FULL_422 and sets the TSN to Jpeg_1. It returns 1.0 without
        /// changes when loading failed, when the raw-number tag is present, when another compressed
        /// format is in use, or for palette color.
        /// </summary>
        public float DicomFileCompressJPEG()
        {
            if (Model.LoadException != null || Exists((Tag)0x00050053))
            {
                return 1.0f;
            }

            if (Model.DicomFile.MetaData.Tsn.Compressed && !JPEG2000Compressed)
            {
                return 1.0f; // Don't support compressing from some other compressed format yet
            }

            if (PaletteColor)
            {
                return 1.0f;
            }

            // JPEG 2000 data is decompressed first so the JPEG encoder receives raw pixels.
            if (JPEG2000Compressed)
            {
                Decompress();
            }

            lock (this)
            {
                if (_compressedPixelData != null)
                {
                    _compressedPixelData.Clear();
                }

                // When the data was already lossy, the starting ratio is the stored one, and each
                // frame's ratio is added to it.
                float thisCompressionRatio = 0;
                int wasLossyCompressed = 0;
                string tmpLossyImageCompressionString = string.Empty;
                if (GetString(Tag.LOSSY_IMAGE_COMPRESSION, ref tmpLossyImageCompressionString))
                {
                    tmpLossyImageCompressionString = tmpLossyImageCompressionString.Replace("\0", string.Empty).Trim();

                    if (tmpLossyImageCompressionString == string.Empty)
                        tmpLossyImageCompressionString = @"0";
                    int.TryParse(tmpLossyImageCompressionString, out wasLossyCompressed);
                }
                if (wasLossyCompressed > 0)
                {
                    GetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref thisCompressionRatio);
                }

                int columns = 0;
                int rows = 0;
                int bitsAllocated = 16;
                int samplesPerPix = 1;
                int frames = 1;

                GetInteger(Tag.COLUMNS, ref columns);
                GetInteger(Tag.ROWS, ref rows);
                GetInteger(Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(Tag.SAMPLES_PER_PIXEL, ref samplesPerPix);
                GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);

                uint oldSize = (uint)(columns * rows * (((bitsAllocated + 7) / 8) * samplesPerPix));

                //
                // Compress the pixel data, one frame at a time
                //
                for (int i = 0; i < frames; ++i)
                {
                    byte[] buffer = _frames[i].GetPixelDataBuffer(false); 
                    if (buffer.Length == 0)
                    {
                        continue;
                    }

                    int signedSamples = 0;
                    GetInteger(Tag.PIXEL_REPRESENTATION, ref signedSamples);

                    RawImage compressedImage = null;
                    // A JPEG compressor is created for each frame. If the factory returns null,
                    // the frame is left as it is, but the tags are still updated after the loop.
                    IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG, JPEG2000Version.BestQuality);

                    // Build a RawImage to hand off to the compression library
                    RawImage rawImage = new RawImage();
                    rawImage.Width = (uint)columns;
                    rawImage.Height = (uint)rows;
                    rawImage.PixelDepth = (uint)(bitsAllocated * samplesPerPix);
                    rawImage.SignedSamples = (signedSamples != 0);

                    // This is incorrect for Planar RGB, but the compression library doesn't
                    // care right now anyway
                    rawImage.ColorComponents = (uint)((rawImage.PixelDepth > 16 && rawImage.PixelDepth != 32) ? 3 : 1);
                    rawImage.Buffer = buffer;

                    if (imageCompressor != null)
                    {
                        try
                        {
                            // Data already flagged lossy is encoded with the JPEGQualityMax
                            // setting instead of the compressor's default.
                            if (wasLossyCompressed != 0)
                            {
                                compressedImage = imageCompressor.Compress(rawImage, JPEGQualityMax);
                            }
                            else
                            {
                                compressedImage = imageCompressor.Compress(rawImage);
                            }
                        }
                        catch (Exception exc)
                        {
                            throw new ApplicationException("An error occurred in the compression library.", exc);
                        }

                        if (compressedImage != null)
                        {
                            buffer = compressedImage.Buffer;
                            _frames[i].SetPixelDataBuffer(compressedImage.Buffer);
                            thisCompressionRatio += (float)oldSize / compressedImage.Buffer.Length;

                            Trace.WriteLine(String.Format("{0} compressed successfully from {1} to {2} ({3} : 1).",
                                Model.CachedFilePath, oldSize, compressedImage.Buffer.Length, thisCompressionRatio));
                        }
                    }
                }

                // These tags are written even when no frame was encoded.
                SetString(Tag.LOSSY_IMAGE_COMPRESSION, @"01");
                SetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, thisCompressionRatio);
                SetString(Tag.PHOTOMETRIC_INTERPRETATION, "YBR_FULL_422");

                Model.DicomFile.MetaData.Tsn = WellKnownTSNs.Jpeg_1;
                return thisCompressionRatio;
            }
        }

        /// <summary>
        /// True for any compressed TSN, including JPEG 2000, and false when loading failed or no
        /// TSN is set.
        /// </summary>
        public bool TsnCompressed
        {
            get
            {
                return Model.LoadException == null && (Model.DicomFile.MetaData.Tsn != null) && Model.DicomFile.MetaData.Tsn.Compressed;
            }
        }

        /// <summary>
        /// True only for the three transfer syntaxes this class writes itself: JPEG 2000, lossless
        /// JPEG 2000 and Jpeg_1.
        /// </summary>
        public bool Compressed
        {
            get
            {
                return Model.LoadException == null && (Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000 || Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000Lossless ||
                    Model.DicomFile.MetaData.Tsn == WellKnownTSNs.Jpeg_1);
            }
        }

        public bool NonJPEG2000Compressed
        {
            get
            {
                return Model.LoadException == null && Model.DicomFile.MetaData.Tsn != null && Model.DicomFile.MetaData.Tsn.Compressed;
            }
        }

        /// <summary>
        /// JPEG 2000 (not the lossless variant) and Jpeg_1 count as lossy here.
        /// </summary>
        public bool LossyCompressed
        {
            get
            {
                return Model.LoadException == null && (Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000 ||
                    Model.DicomFile.MetaData.Tsn == WellKnownTSNs.Jpeg_1);
            }
        }

        public bool JPEGCompressed
        {
            get
            {
                return Model.LoadException == null && Model.DicomFile.MetaData.Tsn == WellKnownTSNs.Jpeg_1;
            }
        }

        /// <summary>
        /// Compress, DicomFileCompressJPEG, ReadLayers and the layer checks all branch on this
        /// property, so a change to the TSN changes their paths.
        /// </summary>
        public bool JPEG2000Compressed
        {
            get
            {
                return (Model.LoadException == null && (Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000 ||
                    Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000Lossless));
            }
        }

        public bool JPEG2000LosslessCompressed
        {
            get
            {
                return Model.LoadException == null && Model.DicomFile.MetaData.Tsn == WellKnownTSNs.JPEG2000Lossless;
            }
        }

        /// <summary>
        /// Decompresses every frame, sets the TSN to explicit VR little endian, and then adjusts
        /// the pixels or the photometric interpretation to give displayable RGB or grayscale data.
        /// It runs when the TSN is one of the three formats above, or when the data is uncompressed
        /// but frames are marked dirty.
        /// </summary>
        public void DicomFileDecompress()
        {
            lock (this)
            {
                // With an uncompressed TSN and no dirty frames there is nothing to do.
                if (Model.LoadException != null || (!Compressed && (_dirtyFrames == null || _dirtyFrames.Count == 0)))
                {
                    return;
                }

                // A TSN compressed by some other scheme is left untouched.
                if (!Compressed && Model.DicomFile.MetaData.Tsn.Compressed)
                {
                    return;
                }

                //
                // Decompress the pixel data, if it is compressed
                //
                int columns = 0;
                int rows = 0;
                int bitsAllocated = 16;
                int samplesPerPix = 1;
                int frames = 1;
                GetInteger(Tag.COLUMNS, ref columns);
                GetInteger(Tag.ROWS, ref rows);
                GetInteger(Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(Tag.SAMPLES_PER_PIXEL, ref samplesPerPix);
                GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);

                bool isYBRToRGB = false;

                // isYBRToRGB ends up holding the value reported by the last frame, and that value
                // decides the YBR handling below.
                foreach (PixelData pixelData in _frames)
                {
                    pixelData.Decompress(out isYBRToRGB);
                }

                if (_dirtyFrames != null)
                {
                    _dirtyFrames.Clear();
                }

                //
                // We have the original pixel data, and the decompressed set, new update the photometric
                // interpretation (if necessary) and the TSN
                //
                Model.DicomFile.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
                // MONOCHROME2 is the value currPI holds before GetString runs.
                string currPI = "MONOCHROME2";
                GetString(Tag.PHOTOMETRIC_INTERPRETATION, ref currPI, false);//Get the interpretation, false is to shut down the Trace.WriteLine troubler.
                // Palette color sets _paletteColor, which later makes Compress force a ratio of 1
                // and DicomFileCompressJPEG refuse. It throws unless the settings allow palette
                // images.
                if (currPI == "PALETTE COLOR")
                {
                    _paletteColor = true;
                    // The pixel data is uncompressed, but more processing can't be done to it as it uses
                    // a look up table to display the proper color
                    if (!DicomSettings.AllowPaletteColorImages)
                    {
                        throw new Exception("Palette Color images are not supported.");
                    }
                }
                else if (currPI == "RGB")
                {
                    FixPlanarPixelData();
                }
                else if (currPI == "YBR_FULL")
                {
                    FixPlanarPixelData();
                    // ConvertYBRFullToRGB converts the PixelData byte array in place.
                    if (isYBRToRGB)
                    {
                        SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                    }
                    else
                    {
                        ConvertYBRFullToRGB();
                    }
                }
                else if (currPI == "YBR_FULL_422")
                {
                    // When the decoder already produced RGB, only the tag is changed. Otherwise
                    // the pixels are converted from YBR_FULL_422.
                    if (isYBRToRGB)
                    {
                        SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                    }
                    else
                    {
                        ConvertYBRFull422ToRGB();
                    }
                }
                else if (currPI == "YBR_RCT" || currPI == "YBR_ICT")
                {
                    // For YBR_RCT and YBR_ICT only the tag is changed to RGB, without converting
                    // the pixels.
                    SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                }
                else
                {
                    // FixOverlays runs only for interpretations not matched above, such as
                    // MONOCHROME2.
                    FixOverlays();
                }
            }
        }
        /// <summary>
        /// Asks the JPEG 2000 library for the layer list of one frame and returns it trimmed at the
        /// first zero. It returns null when the data is not JPEG 2000, the frame buffer is empty or
        /// no layer is reported. Compress treats fewer than 10 entries as needing decompression.
        /// </summary>
        public uint[] ReadLayers(int frame)
        {
            IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.BestQuality);
            lock (this)
            {
                if (Model.LoadException == null && JPEG2000Compressed && imageCompressor != null)
                {
                    RawImage rawImage = new RawImage();

                    // JPEG2000Compressed is true only if the TSN is: JPEG2000 or JPEG2000Lossless
                    if (_compressedPixelData != null && _compressedPixelData.Count > frame)
                    {
                        // Kept compressed bytes for the frame are used when present; otherwise the
                        // frame's current buffer is read.
                        rawImage.Buffer = _compressedPixelData[frame];
                    }
                    else
                    {
                        rawImage.Buffer = _frames[frame].GetPixelDataBuffer(false);
                    }

                    if (rawImage.Buffer.Length == 0)
                    {
                        return null;
                    }

                    // The library fills up to 25 slots, and a zero marks the end of the list.
                    uint[] readData = new uint[25];

                    rawImage.CompressionMethod = ImageCompressionMethod.JPEG2000;
                    try
                    {
                        imageCompressor.ReadLayers(rawImage, readData);
                    }
                    catch (Exception exc)
                    {
                        throw new ApplicationException("An error occurred in the compression library.", exc);
                    }
                    // A zero in the first slot means no layers, so the method falls through and
                    // returns null.
                    if (readData[0] != 0)
                    {
                        // Trims at the first zero. For example, [a, b, c, 0, ...] returns a
                        // three-element array, and a list filling all 25 slots is returned whole.
                        if (readData[readData.Length - 1] == 0)
                        {
                            int i = 0;
                            while (i < readData.Length && readData[i] != 0)
                            {
                                ++i;
                            }

                            uint[] shortenedArray = new uint[i];
                            Array.Copy(readData, shortenedArray, i);

                            return shortenedArray;
                        }
                        return readData;
                    }
                }
            }
            return null;
        }

        public void Encrypt()
        {
        }

        public void Decrypt()
        {
        }

        /// <summary>
        /// Writes the whole file to the caller's stream under the lock. It writes nothing when
        /// loading failed.
        /// </summary>
        public void DicomFileSaveTo(Stream stream)
        {
            if (Model.LoadException == null)
            {
                lock (this)
                {
                    Model.DicomFile.Save(stream);
                }
            }
        }

        /// <summary>
        /// Saves to the cached path. It returns silently when loading failed and throws when no
        /// path is set. A read-only file is skipped without error. An existing file is replaced
        /// only after a temp copy has been written and has passed the optional checks.
        /// </summary>
        public void DicomFileSave()
        {
            if (Model.LoadException != null)
            {
                return;
            }

            lock (this)
            {
                if (Model.CachedFilePath == null)
                {
                    throw new ApplicationException("No filename specified, use SaveAs.");
                }
                else if (!ReadOnly)
                {
                    // The target directory is created first so that a new path can be written.
                    string directoryName = Path.GetDirectoryName(Model.CachedFilePath);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    // An existing file is written to a temp file in the same directory and then
                    // swapped in. A new file is written directly to its path.
                    bool fileExists = File.Exists(Model.CachedFilePath);
                    string tempFileName = Path.Combine(directoryName, Meltavex.Libraries.Dicom.DicomFile.CreateTempFileName("temp"));
                    string filePath = fileExists ? tempFileName : Model.CachedFilePath;
                    try
                    {
                        // Implicit VR little endian is upgraded to explicit VR before saving, so
                        // the saved file uses explicit VR.
                        if (Model.DicomFile.MetaData.Tsn == WellKnownTSNs.ImplicitVrLittleEndian)
                        {
                            Model.DicomFile.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
                        }
                        Model.DicomFile.SaveAs(filePath);
                    }
                    catch (Exception exc)
                    {
                        // The temp file is deleted before the error is wrapped and rethrown. When
                        // the original file exists, it has not been touched at this point.
                        File.Delete(tempFileName);
                        throw new ApplicationException("Unable to save contents to file.", exc);
                    }

                    Close(true);   // Keep the dataset is in memory after closing

                    // The checks run on the written file before the original is removed, so a
                    // failed check throws and leaves the existing file in place.
                    if (DicomSettings.CheckForZeroLengthFiles)
                    {
                        if (new FileInfo(filePath).Length == 0)
                        {
                            throw new ApplicationException(string.Format("Zero-length file detected: {0}", filePath));
                        }
                    }

                    if (DicomSettings.CheckForInvalidFiles)
                    {
                        try
                        {
                            // Validity is tested by reopening the written file with a fresh
                            // DicomFile over tags 0x00030000 to the maximum. Any exception there
                            // is reported as an invalid file.
                            using (Meltavex.Common.DicomData.DicomFile _testDicomFile = new Meltavex.Common.DicomData.DicomFile())
                            {
                                _testDicomFile.PrivateDictionary = new PrivateDictionary();
                                _testDicomFile.DataSetStartTag = 0x00030000u;
                                _testDicomFile.DataSetEndTag = uint.MaxValue;
                                _testDicomFile.Open(filePath, false);
                            }
                        }
                        catch
                        {
                            throw new ApplicationException(string.Format("Invalid file detected: {0}", filePath));
                        }
                    }

                    if (fileExists)
                    {
                        // Up to 10 attempts are made to delete and move. Attempt n failing waits
                        // n*100 ms, so the nine waits total 4.5 s, and the tenth failure removes
                        // the temp file and throws.
                        int retries = 10;
                        while (true)
                        {
                            try
                            {
                                File.Delete(Model.CachedFilePath);
                                File.Move(tempFileName, Model.CachedFilePath);
                                break;
                            }
                            catch (IOException ioExc)
                            {
                                if (--retries <= 0)
                                {
                                    // Clean up after ourselves
                                    File.Delete(tempFileName);
                                    throw new ApplicationException("Unable to overwrite existing file with changes.", ioExc);
                                }
                                else
                                {
                                    // Sleep for a bit
                                    System.Threading.Thread.Sleep((10 - retries) * 100);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
