using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Reflection;

using Meltavex.Common;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Dicom;
using Meltavex.Libraries.Compression;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Wraps a DICOM image
    /// Provides file manipulation methods
    /// </summary>
    public partial class DicomFile : DicomDataset, IDisposable
    {
        #region Data Members
        /// <summary>
        /// Shared by every instance; CreateTempFileName draws a number from 0 to 998 from it so
        /// that two names made in the same tick on the same thread are less likely to clash.
        /// </summary>
        private static Random tempFileGenerator = new Random();
        /// <summary>
        /// Path this object was opened from and that Save writes to; Save throws while it is null,
        /// and ReadOnly and HasFileChanged report false while it is null.
        /// </summary>
        protected string _filename;
        /// <summary>
        /// Set by Open when loading or validation fails; ErrorLoadingFile reports it, and SaveAs
        /// does nothing while it is set.
        /// </summary>
        protected Exception _loadException = null;
        /// <summary>
        /// Compress treats any requested ratio at or below this value as lossless and returns this
        /// value for JPEG 2000 data when asked for such a ratio.
        /// </summary>
        public const byte LosslessLimit = 4;		// compression factor for lossless jpeg 2000 compression
        /// <summary>
        /// During layer validation in Compress, a lossless JPEG 2000 frame with fewer quality
        /// layers than this is decompressed so that the image is encoded again from raw pixels.
        /// </summary>
        public const byte LayerLimit = 10;			// minimum number of layers for layer validation
        /// <summary>
        /// The parsed file that owns the meta data, including the transfer syntax, and the dataset;
        /// Close(false) sets it to null, so members that read _file.MetaData need an open file.
        /// </summary>
        public Meltavex.Common.DicomData.DicomFile _file;
        /// <summary>
        /// Taken from NUMBER_OF_FRAMES, or 1 when that tag is missing but pixel data exists;
        /// SetPixelDataStream raises it when it appends frames.
        /// </summary>
        protected int _numFrames = 0;
        protected int _compressionVersion;
        /// <summary>
        /// Written by SetOneEncapsulatedImageFrame as uncompressed bytes divided by compressed
        /// bytes, so a 131072-byte raw frame stored in 32768 bytes gives 4.
        /// </summary>
        protected float _compressionRatio = 1;
        /// <summary>
        /// While true, compressedFrames and compressedFrameNums exist as lists; the
        /// KeepCompressedData setter creates or drops them together.
        /// </summary>
        private bool keepCompressedData = false;	// this causes us to cache the compressed data
        /// <summary>
        /// Last write time of the file recorded by Open; HasFileChanged compares it with the file
        /// on disk, and it stays at MinValue for objects not opened from a path.
        /// </summary>
        private DateTime lastWriteTime = DateTime.MinValue;
        /// <summary>
        /// Indexed by frame number; DecompressFrame and ReadLayers read a frame from here in place
        /// of the PIXEL_DATA value when the list is long enough.
        /// </summary>
        private List<byte[]> compressedFrames;		// sets of compressed pixel data
        /// <summary>
        /// Decompress clears this list after decoding; while the transfer syntax is not compressed,
        /// DecompressFrame decodes only the frames listed here.
        /// </summary>
        private List<int> compressedFrameNums;		// frame numbers waiting to be decompressed
        /// <summary>
        /// Set when a PALETTE COLOR image is validated or decompressed; Compress then forces a
        /// lossless ratio of 1 and CompressJPEG returns without changes.
        /// </summary>
        private bool paletteColor = false;
        private bool jpegCompressed = false;
        /// <summary>
        /// Computed once when the type is first used; PixelDataStreamToFile writes frame data files
        /// into this folder.
        /// </summary>
        public static string UnloadedDataDirectory = System.IO.Path.Combine(Meltavex.Common.Configuration.Settings.LocalUserFolder, "Unloaded");
        /// <summary>
        /// Path of an external decoder expected beside this assembly; Open runs it for compressed
        /// transfer syntaxes this class cannot decode itself.
        /// </summary>
        private static string dcmdjpegEXE = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "dcmdjpeg.exe");

        /// <summary>
        /// The locked source file handed to the constructor; its pixel changes reach this object
        /// through DiskImage_ElementValueChanged until it reports an IsLocked change or Close
        /// clears it.
        /// </summary>
        private Meltavex.Common.DicomData.DicomFile DiskImage { get; set; }
        #endregion

        #region Project File Members
        /// <summary>
        /// Checked by ValidateTags when RequiredTags.Dataset is requested; each tag must exist and
        /// hold at least one value.
        /// </summary>
        private DicomDataset.Tag[] tagsImageNeeded = new DicomDataset.Tag[] {
			DicomDataset.Tag.STUDY_INSTANCE_UID,
			DicomDataset.Tag.SERIES_INSTANCE_UID,
			DicomDataset.Tag.SOP_CLASS_UID,
			DicomDataset.Tag.SOP_INSTANCE_UID, 
			DicomDataset.Tag.STUDY_DATE, 
			DicomDataset.Tag.PATIENT_ID,
		};
        /// <summary>
        /// Checked by ValidateTags when RequiredTags.Image is requested, which the single-argument
        /// constructors and Open(string) include by default.
        /// </summary>
        private DicomDataset.Tag[] tagsPixelNeeded = new DicomDataset.Tag[] {
			DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, 
			DicomDataset.Tag.PIXEL_REPRESENTATION, 
			DicomDataset.Tag.ROWS, 
			DicomDataset.Tag.COLUMNS, 
			DicomDataset.Tag.HIGH_BIT, 
			DicomDataset.Tag.BITS_ALLOCATED, 
			DicomDataset.Tag.BITS_STORED, 
			DicomDataset.Tag.PIXEL_DATA,
		};
        #endregion

        #region Constructors/Destructor
        /// <summary>
        /// DICOM image
        /// </summary>
        public DicomFile()
        {
            // Builds an empty in-memory file with no name, so Save fails until FileName is set;
            // CreateSingleFrameImage uses this and then replaces the dataset.
            _file = new Meltavex.Common.DicomData.DicomFile();
            this._file.DataSetStartTag = 0x00030000;
            // Private tags are read through a MeltaVexDictionary, as in Open and in the check that
            // Save runs.
            _file.PrivateDictionary = new MeltaVexDictionary();
            // The Dataset setter also hands this new list to _file, since it differs from the list
            // _file created.
            Dataset = new ElementList();
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        public DicomFile(string filename) : this (filename, RequiredTags.Dataset|RequiredTags.Image, true)
        { 
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        /// <param name="requiredTags">DICOM required tags</param>
        public DicomFile(string filename, RequiredTags requiredTags) : this (filename, requiredTags, true)
        {

        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        public DicomFile(string filename, RequiredTags requiredTags, bool throwException)
        {
            // On failure with throwException false the object is left closed with _loadException
            // set; ErrorLoadingFile reports this.
            this.Open(filename, requiredTags, throwException);
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        /// <param name="validatePixelData">Flag to check that every frame has pixel data</param>
        public DicomFile(string filename, RequiredTags requiredTags, bool throwException, bool validatePixelData)
        {
            // Passing validatePixelData true makes CheckFileValidity also fail when any frame
            // stream is empty.
            this.Open(filename, requiredTags, throwException, validatePixelData);
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        /// <param name="startTag">DataSet start tag</param>
        /// <param name="endTag">DataSet end tag</param>
        public DicomFile(string filename, RequiredTags requiredTags,
            bool throwException, uint startTag, uint endTag)
        {
            // The start and end tags limit which part of the dataset the underlying reader loads.
            this.Open(filename, requiredTags, throwException, startTag, endTag);
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="filename">filename for dicom image</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        public DicomFile(string filename, RequiredTags requiredTags, bool throwException, bool forceQuickLoad, uint startTag, uint endTag)
        {
            // Pixel data is not checked frame by frame here; forceQuickLoad is passed to Open,
            // which does not read it in the shown code.
            this.Open(filename, requiredTags, throwException, false, forceQuickLoad , startTag, endTag);
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="stream">Image to load</param>
        public DicomFile(Stream stream) : this (stream, RequiredTags.Dataset|RequiredTags.Image, true)
        {

        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="stream">Image to load</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        public DicomFile(Stream stream, RequiredTags requiredTags, bool throwException) : this (stream, requiredTags, throwException, null, false)
        {
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="stream">Image to load</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        /// <param name="tags"> DICOM tags </param>
        /// <param name="validatePixelData">Flag to check that every frame has pixel data</param>
        public DicomFile(Stream stream, RequiredTags requiredTags, bool throwException, List<uint> tags, bool validatePixelData)
        {
            // Goes through the stream form of Open, which rewinds the stream before parsing, so
            // the stream must support seeking.
            this.Open(stream, requiredTags, throwException, tags, validatePixelData);
        }

        /// <summary>
        /// DICOM image
        /// </summary>
        /// <param name="df">Image to load</param>
        /// <param name="requiredTags">DICOM required tags</param>
        /// <param name="throwException">Flag to throw exception</param>
        /// <param name="validatePixelData">Flag to check that every frame has pixel data</param>
        public DicomFile(Meltavex.Common.DicomData.DicomFile df, RequiredTags requiredTags, bool throwException, bool validatePixelData)
        {
            // A locked file is not edited in place: this object works on an unlocked-then-locked
            // copy with a cloned dataset, and keeps the source as DiskImage so its later pixel
            // changes are mirrored here.
            if (df.IsLocked)
            {
                _file = new Meltavex.Common.DicomData.DicomFile(df.MetaData);
                // Cloning keeps edits made through this object out of the locked source's dataset.
                _file.DataSet = df.DataSet.Clone();
                _file.Lock();
                DiskImage = df;
                // Both handlers are removed again in DiskImage_PropertyChanged once the source
                // reports an IsLocked change.
                DiskImage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DiskImage_PropertyChanged);
                DiskImage.DataSet.ElementValueChanged += new System.EventHandler<ElementValueChangedEventArgs>(DiskImage_ElementValueChanged);
                // Turning caching on creates the lists SetOneEncapsulatedImageFrame needs; without
                // it that method returns at once and source pixel changes would be ignored.
                KeepCompressedData = true;
            }
            else
            {
                // An unlocked file is used directly, so edits through this object change df
                // itself.
                _file = df;
            }
            _file.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_file_PropertyChanged);

            this._filename = _file.Name;
            this.Dataset = _file.DataSet;
            // Element changes on this dataset raise OnDicomFileElementValueChanged; Close(false)
            // removes the handler.
            Dataset.ElementValueChanged += new EventHandler<ElementValueChangedEventArgs>(Dataset_ElementValueChanged);

            GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref _numFrames);
            // For example a single-frame image without NUMBER_OF_FRAMES but with PIXEL_DATA counts
            // 1 frame, and one with neither counts 0.
            if (_numFrames == 0 && Exists(DicomDataset.Tag.PIXEL_DATA)) _numFrames = 1;

        }

        /// <summary>
        /// Disposes of the object
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only ArgumentOutOfRangeException from Close is swallowed; any other failure
            // propagates and base.Dispose is not reached.
            try
            {
                this.Close();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // We may not be able to delete the file
                // Unfortunate but just eat the exception
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the number of frames in the dicom file
        /// </summary>
        public int NumFrames
        {
            get { return _numFrames; }
        }

        /// <summary>
        /// Determines if the pixel data is encapsulated
        /// </summary>
        public bool IsPixelDataEncapsulated
        {
            get
            {
                lock (this)
                {
                    // Encapsulated here means PIXEL_DATA holds more than one value, one stream per
                    // frame; a single-frame image whose one value holds its pixels counts as not
                    // encapsulated.
                    return Exists(DicomDataset.Tag.PIXEL_DATA) && this.GetElement(DicomDataset.Tag.PIXEL_DATA).VM > 1;
                }
            }
        }

        /// <summary>
        /// indicates if this is a palette color dicom image
        /// </summary>
        public bool PaletteColor
        {
            get { return paletteColor; }
        }

        /// <summary>
        /// Retrieves the memory stream (a copy of the DICOM image)
        /// </summary>
        /// <param name="frame"></param>
        public MemoryStream CreatePixelDataMemoryStream(int frame)
        {
            lock (this)
            {
                // The stream is read-only for the caller but, since makeCopy is false, may share
                // the frame's own buffer, so later changes to that frame buffer show through it.
                return new MemoryStream(GetPixelDataBuffer(frame, false), false);
            }
        }
        /// <summary>
        /// Returns value number frame of PIXEL_DATA rewound to position 0, or null when there is no
        /// pixel element; callers read the whole stream from the start, and the rewind affects
        /// every holder of that stream.
        /// </summary>
        internal Stream GetFrameStream(int frame)
        {
            lock (this)
            {
                Meltavex.Common.DicomData.Element pixeldata = GetElement(DicomDataset.Tag.PIXEL_DATA);
                Stream stream = null;
                if (pixeldata != null)
                {
                    stream = (Stream)pixeldata.GetValue(frame);
                    if (stream != null) stream.Position = 0;
                }
                return stream;
            }
        }

        /// <summary>
        /// Retrieves the memory stream from the Encapsulated Document element
        /// </summary>
        /// <param name="frame"></param>
        public MemoryStream GetEncapsulatedDocumentMemoryStream(int frame)
        {
            lock (this)
            {
                // Same pattern as pixel data, but for the encapsulated document element: a
                // MemoryStream value is wrapped without copying and any other stream is read into
                // a new array.
                Meltavex.Common.DicomData.Element elem = GetElement(DicomDataset.Tag.ENCAPSULATED_DOCUMENT);
                Stream frameStream = null;
                if (elem != null)
                {
                    frameStream = (Stream)elem.GetValue(frame);
                    // Rewinding first lets the read below copy the whole value from its start.
                    frameStream.Position = 0;
                }

                if (frameStream is MemoryStream)
                {
                    return new MemoryStream(((MemoryStream)frameStream).GetBuffer(), false);
                }
                else {
                    byte[] frameData = new byte[frameStream.Length];
                    frameStream.Read(frameData, 0, (int)frameStream.Length);
                    return new MemoryStream(frameData, false);
                }
            }
        }

        /// <summary>
        /// Retrieves the frame buffer
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="makeCopy">If true, a copy will always be created. If false,
        /// the underlying buffer may be returned instead of the copy.</param>
        /// <returns>The frame buffer</returns>
        public byte[] GetPixelDataBuffer(int frame, bool makeCopy)
        {
            // Locking here and in the callers is reentrant, so methods that already hold the lock
            // can call this freely.
            lock (this)
            {
                Stream stream = GetFrameStream(frame);
                // No pixel data yields an empty array, which Compress, CompressJPEG and
                // DecompressFrame take as a frame to skip.
                if (stream == null) return new byte[0];
                // Without a copy a MemoryStream frame hands back its live array, so writing into
                // the result changes the stored frame; ExtractEmbeddedOverlays reads frames this
                // way.
                if (stream is MemoryStream && !makeCopy) return ((MemoryStream)stream).GetBuffer();

                // With a copy, or a non-memory stream such as a file, the bytes are read from
                // position 0, where GetFrameStream left the stream.
                byte[] ret = new byte[stream.Length];
                stream.Read(ret, 0, (int)stream.Length);
                return ret;
            }
        }

        /// <summary>
        /// Retrieves the frame length
        /// </summary>
        /// <param name="frame"></param>
        /// <returns>The frame buffer length</returns>
        public long GetPixelDataBufferLength(int frame)
        {
            lock (this)
            {
                Stream stream = GetFrameStream(frame);
                // A missing pixel element reports length 0 rather than throwing.
                return stream == null ? 0 : stream.Length;
            }
        }

        /// <summary>
        /// Assigns the frame buffer
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="buffer"></param>
        public void SetPixelDataBuffer(int frame, byte[] buffer)
        {
            lock (this)
            {
                // The array is wrapped with publiclyVisible true and not copied, so a later
                // GetPixelDataBuffer(frame, false) returns this same array.
                SetPixelDataStream(frame, new MemoryStream(buffer, 0, buffer.Length, true, true));
            }
        }

        /// <summary>
        /// Sets the pixel data stream to the specified stream
        /// </summary>
        public void SetPixelDataStream(int frame, Stream newStream)
        {
            lock (this)
            {
                // With no pixel element yet, one is created from this stream and the frame index
                // is ignored; the VR is OW when bits allocated exceed 8, counting 16 when that tag
                // is missing, else OB.
                if (!Exists(DicomDataset.Tag.PIXEL_DATA))
                {
                    int bits_allocated = 16;
                    GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bits_allocated);
                    var element = new Meltavex.Common.DicomData.Element((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.PIXEL_DATA,
                        (bits_allocated > 8) ? Meltavex.Common.DicomData.VR.OW : Meltavex.Common.DicomData.VR.OB, newStream);
                    this.AddElement(element);
                    // The new element holds one value, so the frame count becomes 1.
                    _numFrames = element.VM;
                }
                else
                {
                    Meltavex.Common.DicomData.Element element = GetElement(DicomDataset.Tag.PIXEL_DATA);
                    // An existing frame is replaced: its old stream is disposed first, and a
                    // FileStream's file, such as those from PixelDataStreamToFile, is deleted.
                    if (element.VM > frame)
                    {
                        Stream oldstream = (Stream)element.GetValue(frame);
                        oldstream.Dispose();
                        if (oldstream is FileStream)
                        {
                            System.IO.File.Delete(((FileStream)oldstream).Name);
                        }
                        element.SetValue(frame, newStream);
                    }
                    else
                    {
                        // An index at or past the value count appends, so frame 5 on a one-frame
                        // element lands at index 1; NUMBER_OF_FRAMES and _numFrames follow the new
                        // count, here 2.
                        element.Add(newStream);
                        SetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, element.VM);
                        _numFrames = element.VM;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of overlay groups in the dataset
        /// </summary>
        public List<uint> OverlayGroups
        {
            get
            {
                // Overlay elements live in groups 0x6000 to 0x60FF; the list holds each group's
                // offset from 0x6000 as it would be added to a base overlay tag.
                Meltavex.Common.DicomData.ElementList overlays = Dataset.GetRange(0x60000000u, 0x60FFFFFFu);
                List<uint> groups = new List<uint>(20);
                uint currGroup = uint.MaxValue;
                foreach (Meltavex.Common.DicomData.Element elem in overlays)
                {
                    // Offset example: tag 0x60023000 gives 0x00020000; consecutive elements of one
                    // group add a single entry.
                    if ((((uint)elem.Tag) & 0xFFFF0000) - 0x60000000u != currGroup)
                    {
                        currGroup = (((uint)elem.Tag) & 0xFFFF0000) - 0x60000000u;
                        // Only even groups are kept, so group offset 2 is listed while group 1,
                        // from tag 0x60010010, is not.
                        if (((currGroup >> 16) % 2) == 0) groups.Add(currGroup);
                    }
                }

                return groups;
            }
        }

        /// <summary>
        /// Returns the Abstract Syntax Type
        /// </summary>
        public string AbstractSyntax
        {
            get
            {
                string abs = string.Empty;
                // Reads SOP_CLASS_UID from the dataset of _file and returns an empty string when
                // the element is absent.
                Meltavex.Common.DicomData.Element pdvMetaInfo = this.MyDicomFile.DataSet.Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.SOP_CLASS_UID);
                if (pdvMetaInfo != null)
                {
                    abs = (string)pdvMetaInfo.GetValue(0);
                }

                return abs;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Only pixel data changes in the source are handled: the new stream at that value index is
        /// cached and decoded into this copy, then the change is reported.
        /// </summary>
        private void DiskImage_ElementValueChanged(object sender, ElementValueChangedEventArgs e)
        {
            Meltavex.Common.DicomData.VrDictionary.Tags tag = e.ElementTag;
            if (tag == (Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.PIXEL_DATA)
            {
                SetOneEncapsulatedImageFrame(e.ValueIndex, DiskImage.DataSet.Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.PIXEL_DATA).GetValue(e.ValueIndex) as Stream);
                this.OnDicomFileElementValueChanged(e);
            }
        }

        /// <summary>
        /// Any IsLocked change ends the link to the source: this copy is unlocked, takes the
        /// source's name, drops both handlers, disposes the source and turns caching off, which
        /// discards cached codestreams.
        /// </summary>
        private void DiskImage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string name = e.PropertyName;
            if (name == "IsLocked")
            {
                if (_file != null)
                    _file.Unlock();
                if (DiskImage != null) {
                    _filename = DiskImage.Name;
                    // Removing with a new delegate works because delegates compare equal when
                    // their target and method match.
                    DiskImage.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DiskImage_PropertyChanged);
                    if (DiskImage.DataSet != null)
                    {
                        DiskImage.DataSet.ElementValueChanged -= new EventHandler<ElementValueChangedEventArgs>(DiskImage_ElementValueChanged);
                    }
                    DiskImage.Dispose();
                    DiskImage = null;
                }
                this.KeepCompressedData = false;
            }
        }

        /// <summary>
        /// Forwards element changes of this object's own dataset to the overridable hook.
        /// </summary>
        private void Dataset_ElementValueChanged(object sender, ElementValueChangedEventArgs e)
        {
            this.OnDicomFileElementValueChanged(e);
        }

        /// <summary>
        /// Forwards property changes of the underlying file to the overridable hook with the
        /// property name.
        /// </summary>
        private void _file_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.OnDicomFilePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Called when the value of an element is changed
        /// </summary>
        protected virtual void OnDicomFileElementValueChanged(ElementValueChangedEventArgs e)
        {
            // The base hook only writes a verbose trace line; subclasses override it to react to
            // edits.
            this.Trace("OnDicomFileElementValueChanged", string.Format("Element: {0}", e.ElementTag.ToString()));
        }

        /// <summary>
        /// Called when a property of the dicom file changes
        /// </summary>
        protected virtual void OnDicomFilePropertyChanged(string propertyName)
        {
            // The base hook only traces; subclasses override it to react to file property changes
            // such as locking.
            this.Trace("OnDicomFilePropertyChanged", string.Format("Property name: {0}", propertyName));
        }

        /// <summary>
        /// Logs a verbose trace line, "method: message", through OnLogRequest
        /// </summary>
        protected void Trace(string method, string message)
        {
            OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
        }
        #endregion

        #region File Manipulation Methods/Operators
        /// <summary>
        /// This method is to be overriden and remove any private tags
        /// </summary>
        public virtual void PrepFileForDICOMTransfer()
        { 
            // The base preparation strips the listed private tags and any overlay groups marked
            // with the private overlay tag; subclasses override it to remove more.
            this.RemoveNRPrivateTags();
            return;
        }

        /// <summary>
        /// Create a Dicom File from one of the frames of the input Dicom File
        /// </summary>
        public DicomFile CreateSingleFrameImage(int frame)
        {
            // NUMBER_OF_FRAMES defaults to 1 when missing, and the frame's pixels are copied so
            // the new image does not share this image's buffer.
            lock (this)
            {
                int numFrames = 1;
                this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);
                byte[] buf = this.GetPixelDataBuffer(frame, true);

                Meltavex.Common.DicomData.Element pixeldata = this.Dataset.Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.PIXEL_DATA);
                // Pixel data is removed before cloning so the clone does not carry every frame;
                // the finally block puts the element back on success or failure.
                this.Remove(DicomDataset.Tag.PIXEL_DATA);
                try
                {
                    Meltavex.Common.DicomData.ElementList singleframedataset = this.Dataset.Clone();
                    // The single frame becomes the only pixel value, with VR OB whatever the bit
                    // depth.
                    Meltavex.Common.DicomData.Element newpixeldata = new Meltavex.Common.DicomData.Element((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.PIXEL_DATA, VR.OB, new MemoryStream(buf, 0, buf.Length, true, true));
                    singleframedataset.Add(newpixeldata);
                    DicomFile singleframeDicomFile = new DicomFile();
                    singleframeDicomFile.Dataset = singleframedataset;
                    // The new file keeps this file's transfer syntax, so a compressed frame stays
                    // marked as compressed.
                    singleframeDicomFile._file.MetaData.Tsn = this._file.MetaData.Tsn;
                    singleframeDicomFile.Remove(DicomDataset.Tag.NUMBER_OF_FRAMES);
                    // The original frame count is stored so RestoreMultiframeImageFields can tell
                    // a split frame from a true single-frame image.
                    singleframeDicomFile.SetInteger(DicomDataset.Tag.NR_ORIGINAL_NUMBER_OF_FRAMES, (int)numFrames);
                    // Every frame except the last loses these four private elements; with 3
                    // frames, frames 0 and 1 drop them and frame 2 keeps them.
                    if (frame < numFrames - 1)
                    {
                        singleframeDicomFile.Remove(DicomDataset.Tag.PRIVATE_CREATOR_6003);
                        singleframeDicomFile.Remove(DicomDataset.Tag.PRIVATE_6003_1010);
                        singleframeDicomFile.Remove(DicomDataset.Tag.PRIVATE_CREATOR_7FE1);
                        singleframeDicomFile.Remove(DicomDataset.Tag.PRIVATE_7FE1_1001);
                    }
                    return singleframeDicomFile;
                }
                finally
                {
                    Dataset.Add(pixeldata);
                }
            }
        }

        /// <summary>
        /// Restores the fields of the original multi-frame image:
        /// Instance Number
        /// Series Instance UID
        /// SOP Instance UID
        /// </summary>
        public void RestoreMultiframeImageFields()
        {
            // Works only when the stored original frame count is above 1; it puts back instance
            // number, series UID and SOP instance UID, making a new SOP UID when the stored one is
            // empty, then removes the stored copies.
            int pfsInSequence = 1;
            int imageNumber = 1;
            string seriesinstanceuid = "";
            string sopinstanceuid = "";

            // Without the stored count the default 1 fails the test below and nothing changes.
            this.GetInteger(DicomDataset.Tag.NR_ORIGINAL_NUMBER_OF_FRAMES, ref pfsInSequence);
            this.GetInteger(DicomDataset.Tag.NR_ORIGINAL_IMAGE_NUMBER, ref imageNumber);
            this.GetString(DicomDataset.Tag.NR_ORIGINAL_SERIES_UID, ref seriesinstanceuid);
            this.GetString(DicomDataset.Tag.NR_ORIGINAL_SOP_INSTANCE_UID, ref sopinstanceuid);
            if (pfsInSequence > 1)
            {
                this.SetInteger(DicomDataset.Tag.INSTANCE_NUMBER, imageNumber);
                this.SetString(DicomDataset.Tag.SERIES_INSTANCE_UID, seriesinstanceuid);
                this.SetString(DicomDataset.Tag.SOP_INSTANCE_UID, sopinstanceuid.Length > 0 ? sopinstanceuid : DicomDataset.GenerateUID());
                this.Remove(DicomDataset.Tag.NR_ORIGINAL_NUMBER_OF_FRAMES);
                this.Remove(DicomDataset.Tag.NR_ORIGINAL_IMAGE_NUMBER);
                this.Remove(DicomDataset.Tag.NR_ORIGINAL_SERIES_UID);
                this.Remove(DicomDataset.Tag.NR_ORIGINAL_SOP_INSTANCE_UID);
            }
        }

        /// <summary>
        /// Remove non-recognized private tags
        /// </summary>
        public void RemoveNRPrivateTags()
        {
            // NRPrivateTags comes from the base class; removing a tag that is absent is harmless
            // to the loop.
            foreach (DicomDataset.Tag tag in NRPrivateTags)
                this.Remove(tag);
            this.RemoveNRPrivateOverlays();
        }

        public void RemoveNRPrivateOverlays()
        {
            // Each even overlay group is cleared in full, including its data and ROI statistics,
            // but only when it carries the NR_OVERLAY_PRIVATE_1 marker; unmarked groups stay.
            List<uint> ol = this.OverlayGroups;
            for (int i = 0; i < ol.Count; i++)
            {
                uint index = ol[i];
                if (this.Exists(DicomDataset.Tag.NR_OVERLAY_PRIVATE_1 + index))
                {
                    this.Remove(DicomDataset.Tag.NR_OVERLAY_PRIVATE_1 + index);
                    this.Remove(DicomDataset.Tag.NR_OVERLAY_PRIVATE_2 + index);
                    this.Remove(DicomDataset.Tag.NR_OVERLAY_PRIVATE_3 + index);
                    this.Remove(DicomDataset.Tag.NR_OVERLAY_PRIVATE_4 + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_GROUP_LENGTH + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_ROWS + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_COLUMNS + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_PLANES + index);
                    this.Remove(DicomDataset.Tag.NUMBER_OF_FRAMES_IN_OVERLAY + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_DESCRIPTION + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_TYPE + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_SUBTYPE + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_ORIGIN + index);
                    this.Remove(DicomDataset.Tag.IMAGE_FRAME_ORIGIN + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_PLANE_ORIGIN + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_BITS_ALLOCATED + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_BIT_POSITION + index);
                    this.Remove(DicomDataset.Tag.ROI_AREA + index);
                    this.Remove(DicomDataset.Tag.ROI_MEAN + index);
                    this.Remove(DicomDataset.Tag.ROI_STANDARD_DEVIATION + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_LABEL + index);
                    this.Remove(DicomDataset.Tag.OVERLAY_DATA + index);
                }
            }
        }

        /// <summary>
        /// Remove unnecessary tags so that the file is smaller
        /// </summary>
        public void PurgeExtraneousElements()
        {
            // With an empty keep list, only the tags from AddNecessaryTags survive, plus overlay
            // groups and group 0005.
            PurgeExtraneousElements(new DicomDataset.Tag[0]);
        }

        /// <summary>
        /// Remove unnecessary tags so that the file is smaller
        /// </summary>
        /// <param name="tagsToKeep">List of tags to keep</param>
        public void PurgeExtraneousElements(DicomDataset.Tag[] tagsToKeep)
        {
            // The comparer unboxes each item as DicomDataset.Tag, so the keep list and the tags
            // AddNecessaryTags adds must be of that type.
            ArrayList tags = new ArrayList(tagsToKeep);
            AddNecessaryTags(tags);
            tags.Sort(new TagComparer());

            if (Dataset != null)
            {
                // The sweep below is a sorted merge, so both the dataset and the keep list must be
                // in ascending tag order.
                Dataset.Sort();
                Meltavex.Common.DicomData.ElementList final = new Meltavex.Common.DicomData.ElementList();
                foreach (Meltavex.Common.DicomData.Element elem in Dataset)
                {
                    uint tag = (uint)elem.Tag;
                    uint tagKeep = 0;
                    if (tags.Count > 0) tagKeep = (uint)(DicomDataset.Tag)tags[0];
                    
                    // Always copy overlay groups and private group 0005
                    if ((tag >= 0x60000000u && tag < 0x70000000u)
                    || (tag >= 0x00050000u && tag < 0x00060000u))
                    {
                        final.Add(elem);
                        continue;
                    }

                    // The keep list is advanced past tags lower than the current element; once it
                    // is empty, every remaining element outside the two copied ranges is dropped.
                    while (tags.Count > 0 && tag > tagKeep)
                    {
                        tags.RemoveAt(0);
                        if (tags.Count > 0)
                        {
                            tagKeep = (uint)(DicomDataset.Tag)tags[0];
                        }
                    }

                    // Example: keep list [0x00080016, 0x00100020] and elements 0x00080016,
                    // 0x00080020, 0x00100020 keep the first and third; 0x00080020 is smaller than
                    // the next keep tag and is skipped.
                    if (tags.Count > 0 && tag >= tagKeep && tag == tagKeep)
                    {
                        final.Add(elem);
                        tags.RemoveAt(0);
                    }
                }

                // Assigning the new list also replaces the dataset of _file through the Dataset
                // setter.
                this.Dataset = final;
            }
        }

        /// <summary>
        /// Anonymize this dicom image
        /// </summary>
        /// <param name="newPatientID">New Patient ID</param>
        public void Anonymize(string newPatientID)
        {
            // Patient ID and name are replaced, both birth fields get the current date and time,
            // and the listed staff, institution, phone and accession elements are removed.
            SetString(DicomDataset.Tag.PATIENT_ID, newPatientID);
            SetName(DicomDataset.Tag.PATIENT_NAME, "Anonymous", "Patient");
            DateTime anon = DateTime.Now;
            SetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, anon);
            SetDate(DicomDataset.Tag.PATIENT_BIRTH_TIME, anon);
            Remove(DicomDataset.Tag.INSTITUTION_NAME);
            Remove(DicomDataset.Tag.PATIENTS_TELEPHONE_NUMBERS);
            Remove(DicomDataset.Tag.REFERRING_PHYSICIAN);
            Remove(DicomDataset.Tag.REQUESTING_PHYSICIAN);
            Remove(DicomDataset.Tag.PHYSICIAN_READING_STUDY);
            Remove(DicomDataset.Tag.TECHNICIAN);
            Remove(DicomDataset.Tag.ACCESSION_NUMBER);
        }
        #endregion

        #region Open/Close Methods
        /// <summary>
        /// File name of this dicom file (field with setter)
        /// </summary>
        public string FileName
        {
            // Changing the name does not reopen anything; the next Save writes to the new path.
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Sees if the dicom image is read only
        /// </summary>
        public bool ReadOnly
        {
            // A missing or unnamed file is not read-only; when this is true Save returns without
            // writing.
            get { return _filename != null && File.Exists(this._filename) && (File.GetAttributes(this._filename) & FileAttributes.ReadOnly) > 0; }
        }

        /// <summary>
        /// query if file has changed
        /// </summary>
        public bool HasFileChanged
        {
            get
            {
                // Reports false when closed, unnamed or the file is gone; otherwise any difference
                // from the time recorded by Open counts as a change, and Reload then reopens from
                // disk.
                if (this._file == null || this._filename == null || !File.Exists(this._filename))
                {
                    return false;
                }
                return File.GetLastWriteTime(this._filename) != this.lastWriteTime;
            }
        }

        /// <summary>
        /// Was there a problem loading the file
        /// </summary>
        public bool ErrorLoadingFile
        {
            // True after a failed Open until the next Open clears it or LoadException is set to
            // null.
            get { return _loadException != null; }
        }

        /// <summary>
        /// Queries the unloaded state of the dataset
        /// </summary>
        public void UnloadDatasetFromMemory()
        {
            lock (this)
            {
                if (_file != null)
                {
                    bool isUnloaded = _file.DataSet.IsUnloaded;
                }		
            }
        }

        /// <summary>
        /// Determines how to handle compressed data.
        /// True causes us to cache the compressed data.
        /// </summary>
        public bool KeepCompressedData
        {
            // Setting true replaces both lists with empty ones each time, so any cached
            // codestreams are discarded even when caching was already on.
            get { return keepCompressedData; }
            set 
            {
                keepCompressedData = value;
                if (keepCompressedData)
                {
                    compressedFrames = new List<byte[]>();
                    compressedFrameNums = new List<int>();
                }
                else
                {
                    compressedFrames = null;
                    compressedFrameNums = null;
                }
            }
        }

        /// <summary>
        /// open up a file for viewing / editing
        /// </summary>
        public void Open(string filename)
        {
            // Requires both dataset and image tags and throws on failure.
            Open(filename, RequiredTags.Dataset | RequiredTags.Image, true);
        }

        /// <summary>
        /// open up a file for viewing / editing
        /// </summary>
        /// <param name="filename">Name of file to open</param>
        /// <param name="requiredTags">which tags are required</param>
        /// <param name="throwException">should throw an exception</param>
        public void Open(string filename, RequiredTags requiredTags, bool throwException)
        {
            Open(filename, requiredTags, throwException, false);
        }

        /// <summary>
        /// open up a file for viewing / editing
        /// </summary>
        /// <param name="filename">Name of file to open</param>
        /// <param name="requiredTags">which tags are required</param>
        /// <param name="throwException">should throw an exception</param>
        /// <param name="validatePixelData">validates pixel data</param>
        public void Open(string filename, RequiredTags requiredTags, bool throwException, bool validatePixelData)
        {
            // The range from 0x00030000 to uint.MaxValue loads the dataset from group 0003 to its
            // end.
            Open(filename, requiredTags, throwException, validatePixelData, false, 0x00030000, uint.MaxValue);
        }

        /// <summary>
        /// open up a file for viewing / editing
        /// </summary>
        /// <param name="filename">Name of file to open</param>
        /// <param name="requiredTags">which tags are required</param>
        /// <param name="throwException">should throw an exception</param>
        /// <param name="startTag">DataSet start tag</param>
        /// <param name="endTag">DataSet end tag</param>
        public void Open(string filename, RequiredTags requiredTags, bool throwException, uint startTag, uint endTag)
        {
            // Pixel data is not checked frame by frame in this form.
            Open(filename, requiredTags, throwException, false, false, startTag, endTag);
        }

        /// <summary>
        /// open up a file for viewing / editing
        /// </summary>
        /// <param name="filename">Name of file to open</param>
        /// <param name="requiredTags">which tags are required</param>
        /// <param name="throwException">should throw an exception</param>
        /// <param name="validatePixelData">validate pixel data</param>
        /// <param name="forceQuickLoad">force quick loading</param>
        /// <param name="startTag">image start</param>
        /// <param name="endTag">image end</param>
        public void Open(string filename, RequiredTags requiredTags, bool throwException, bool validatePixelData, bool forceQuickLoad, uint startTag, uint endTag)
        {
            // Closes any previous content first, then loops: the first pass parses normally, and
            // when DicomSettings.AllowVRToggle is set a failed load is tried once more with VR
            // toggling; success returns from inside the loop.
            lock (this)
            {
                this.Close();
                _loadException = null;
                bool vrToggle = false;

                while (true)
                {
                    try
                    {
                        // Try to load the file
                        try
                        {
                            // Within one pass, an IOException is retried up to 20 times with 200
                            // ms pauses, 19 pauses or 3.8 seconds in all, before it is thrown.
                            int count = 20;
                            while (true)
                            {
                                try
                                {
                                    _file = new Meltavex.Common.DicomData.DicomFile();
                                    _file.DataSetStartTag = startTag;
                                    _file.DataSetEndTag = endTag;
                                    _file.PrivateDictionary = new MeltaVexDictionary();
                                    _file.VRToggle = vrToggle;
                                    try
                                    {
                                        try
                                        {
                                            // Opening from the path first; a reader failure caused
                                            // by an unknown character set is handled below by
                                            // patching the header bytes in memory.
                                            _file.Open(filename, false);
                                        }
                                        catch (Meltavex.Common.DicomData.StreamReader.DicomReaderFailure e)
                                        {
                                            if (e.InnerException is Meltavex.Common.DicomData.CharacterSet.UnknownCharacterSet)
                                            {
                                                // The whole file is read through FixCharacterSet
                                                // into a MemoryStream and parsed from there; any
                                                // other reader failure is rethrown.
                                                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                                                {
                                                    MemoryStream fixedFile = (MemoryStream)FixCharacterSet(fs);
                                                    _file.Open(fixedFile);
                                                }
                                            }
                                            else
                                            {
                                                throw;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Any parse failure retries on the same object with VR
                                        // toggling when allowed and not yet tried; otherwise it
                                        // propagates to the handlers below.
                                        if (!DicomSettings.AllowVRToggle || vrToggle)
                                        {
                                            throw e;
                                        }

                                        _file.VRToggle = vrToggle = true;
                                        _file.Open(filename, false);
                                    }

                                    // other compressed transfer syntaxes are decompressed with an external tool
                                    if (_file.MetaData.Tsn.Compressed && !this.Compressed && _file.MetaData.Tsn != Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1 && _file.MetaData.Tsn != Meltavex.Common.DicomData.WellKnownTSNs.RleLossless)
                                    {
                                        // decompress the dataset and load it with the new dataset
                                        try
                                        {
                                            // Compressed syntaxes other than those Compressed
                                            // recognizes, JPEG baseline and RLE go to the external
                                            // decoder: the file is closed, decoded to a fresh temp
                                            // path, that output is parsed, and the temp file is
                                            // deleted.
                                            _file.Close();
                                            string filepath = Path.GetTempFileName();
                                            // The temp name is reserved and its empty file removed
                                            // so the decoder creates the output itself; only the
                                            // output file's existence is checked after it exits.
                                            File.Delete(filepath);
                                            ProcessStartInfo info = new ProcessStartInfo(DicomFile.dcmdjpegEXE, string.Format(Strings.DicomFile0004, filename, filepath));
                                            info.WindowStyle = ProcessWindowStyle.Hidden;
                                            info.CreateNoWindow = true;
                                            info.UseShellExecute = false;
                                            // The call blocks until the decoder exits, with no
                                            // window shown.
                                            Process process = Process.Start(info);
                                            process.WaitForExit();
                                            if (!File.Exists(filepath)) throw new Exception(Strings.DicomFile0005);
                                            try
                                            {
                                                _file.Open(filepath, false);
                                                // Close(true) releases the temp file's stream while
                                                // keeping the parsed dataset, so the finally block
                                                // can delete the file.
                                                Close(true);
                                            }
                                            finally
                                            {
                                                File.Delete(filepath);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Decoder failures are wrapped with a resource
                                            // message; the handler below closes the object and
                                            // wraps them again as InvalidDicomImageException.
                                            throw new Exception(Strings.DicomFile0006, e);
                                        }
                                    }

                                    // assign the dataset out
                                    this.Dataset = _file.DataSet;
                                    // The original path and its write time are recorded even when
                                    // the dataset came from the decoded temp file.
                                    this._filename = filename;
                                    this.lastWriteTime = File.GetLastWriteTime(filename);

                                    break;
                                }
                                catch (IOException e)
                                {
                                    // A partial load is closed before retrying; once retries are
                                    // used up, or on the VR-toggled pass, the error is thrown.
                                    this.Close();
                                    if (--count <= 0 || vrToggle) throw e;
                                    System.Threading.Thread.Sleep(200);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            this.Close();
                            // Every load error, including exhausted retries, becomes
                            // InvalidDicomImageException and reaches the outer handler.
                            throw new InvalidDicomImageException(Strings.DicomFile0007, e);
                        }

                        // check that the image contains all the data
                        try
                        {
                            // CheckFileValidity closes the object and throws
                            // InvalidDicomImageException when any step fails.
                            CheckFileValidity(requiredTags, throwException || (DicomSettings.AllowVRToggle && !vrToggle), validatePixelData);
                        }
                        catch (Exception e)
                        {
                            // Marking the toggle as tried makes the outer handler treat a
                            // validation failure as final, so only load failures lead to the
                            // VR-toggled pass.
                            vrToggle = true;
                            throw e;
                        }

                        return;
                    }
                    catch (Exception e)
                    {
                        // A final failure is stored in _loadException and thrown if requested;
                        // otherwise Open returns with the object closed by the handlers above.
                        if (!DicomSettings.AllowVRToggle || vrToggle)
                        {
                            _loadException = e;
                            if (throwException) throw e;
                            return;
                        }
                        // A first-pass load failure with toggling allowed loops again with
                        // vrToggle set.
                        vrToggle = true;
                    }
                }
            }
        }

        /// <summary>
        /// Open up a stream for viewing / editing
        /// </summary>
        public void Open(Stream stream)
        {
            Open(stream, RequiredTags.Dataset|RequiredTags.Image, true, null, false);
        }

        /// <summary>
        /// Open up a stream for viewing / editing
        /// </summary>
        public void Open(Stream stream, RequiredTags requiredTags, bool throwException)
        {
            Open(stream, requiredTags, throwException, null, false);
        }

        /// <summary>
        /// Open up a stream for viewing / editing
        /// </summary>
        public void Open(Stream stream, RequiredTags requiredTags, bool throwException, List<uint> tags, bool validatePixelData)
        {
            // Same two-pass scheme as the path form, but without I/O retries, without the external
            // decoder and without recording a file name or write time; validation runs once after
            // loading succeeds.
            lock (this)
            {
                Close();
                _loadException = null;
                bool vrToggle = false;

                // Try to load the file
                while (true)
                {
                    try
                    {
                        try
                        {
                            _file = new Meltavex.Common.DicomData.DicomFile();
                            // Loads from group 0003 with no end tag set, as the parameterless
                            // constructor does.
                            _file.DataSetStartTag = 0x00030000;
                            _file.PrivateDictionary = new MeltaVexDictionary();
                            _file.VRToggle = vrToggle;
                            try
                            {
                                // Rewinding before each parse lets the same stream be read again
                                // on the toggled attempt.
                                stream.Position = 0;
                                _file.Open(stream);
                            }
                            catch (Exception e)
                            {
                                if (!DicomSettings.AllowVRToggle || vrToggle)
                                {
                                    throw e;
                                }

                                _file.VRToggle = vrToggle = true;
                                stream.Position = 0;
                                _file.Open(stream);
                            }

                            // assign the dataset out
                            this.Dataset = _file.DataSet;
                        }
                        catch (Exception e)
                        {
                            Close();
                            // Load errors become InvalidDicomImageException and go to the handler
                            // below, which decides whether to try again.
                            throw new InvalidDicomImageException(Strings.DicomFile0008, e);
                        }
                        // A successful load leaves the loop; validation follows.
                        break;
                    }
                    catch (Exception e)
                    {
                        if (!DicomSettings.AllowVRToggle || vrToggle)
                        {
                            // A final load failure is stored; with throwException false the loop
                            // ends and validation is skipped.
                            _loadException = e;
                            if (throwException) throw e;
                            break;
                        }
                        vrToggle = true;
                    }
                }

                // check that the image contains all the data
                try
                {
                    // Validation failures are recorded and thrown if requested; unlike the path
                    // form they do not trigger a toggled retry.
                    if (_loadException == null)
                        CheckFileValidity(requiredTags, throwException, validatePixelData);
                }
                catch (Exception e)
                {
                    _loadException = e;
                    if (throwException) throw e;
                }
            }
        }


        /// <summary>
        /// Reads the rest of the stream into memory, patches the first match in its first 2000
        /// bytes, and returns a MemoryStream, which Open casts back to that type.
        /// </summary>
        public Stream FixCharacterSet(Stream dicomData)
        {
            byte[] data = new byte[dicomData.Length];
            dicomData.Read(data, 0, (int)dicomData.Length);

            // replace the first ISR_IR_100 character set in the header with the supported ISO_IR 100
            int numCharsToLook = (int)Math.Min(dicomData.Length, 2000);
            char[] IR_100IsrString = new char[] { 'I', 'S', 'R', '_', 'I', 'R', '_', '1', '0', '0' };
            char[] IR_100IsoString = new char[] { 'I', 'S', 'O', '_', 'I', 'R', ' ', '1', '0', '0' };
            int ir100IndexOffset = -1;
            int startIndex = -1;
            int currIndex = 0;
            // Byte-by-byte match of the 10-character sequence; a mismatch resets the match state.
            for (int i = 0; i < numCharsToLook; i++)
            {
                if (data[i] == IR_100IsrString[currIndex])
                {
                    if (currIndex++ == 0)
                        startIndex = i;
                    if (currIndex == IR_100IsrString.Length)
                    {
                        ir100IndexOffset = startIndex;
                        break;
                    }
                    continue;
                }

                startIndex = -1;
                currIndex = 0;
            }

            // The replacement has the same length as the match, so element lengths and offsets in
            // the file stay valid.
            if (ir100IndexOffset >= 0)
            {
                foreach (char header in IR_100IsoString)
                {
                    data[ir100IndexOffset++] = (byte)header;
                }
            }

            return new MemoryStream(data);
        }

        /// <summary>
        /// Returns the elements of the dataset and of the meta data
        /// </summary>
        public override DicomData GetData(bool recognizedOnly)
        {
            // Adds a row for each meta-data element to the rows the base produces for the dataset.
            DicomData data = base.GetData(recognizedOnly);
            foreach (Meltavex.Common.DicomData.Element element in ((Meltavex.Common.DicomData.Iod.IODLegacy)_file.MetaData).BaseElementList)
            {
                // With recognizedOnly, elements of VR UN are left out, as unknown tags would be.
                if (recognizedOnly && element.VR == VR.UN) continue;

                DicomData.ElementsRow row = data.Elements.NewElementsRow();
                row.Tag = (uint)element.Tag;
                // The row name comes from DicomDataset.Tag when the tag is in that enum, else from
                // OldMeltavexTag, else the raw tag's text.
                if (Enum.GetName(typeof(DicomDataset.Tag), element.Tag) != null)
                    row.Name = ((DicomDataset.Tag)element.Tag).ToString();
                else if (Enum.GetName(typeof(DicomDataset.OldMeltavexTag), element.Tag) != null)
                    row.Name = ((DicomDataset.OldMeltavexTag)element.Tag).ToString();
                else
                    row.Name = element.Tag.ToString();
                row.Type = element.VR.ToString();
                try
                {
                    string value = "";
                    string item = "";
                    // Multiple values are joined with a backslash, the DICOM value separator, so
                    // values "A" and "B" give "A\B".
                    for (int i = 0; i < element.VM; i++)
                    {
                        GetString((DicomDataset.Tag)element.Tag, ref item, false, i, false);
                        if (value.Length > 0) value += "\\";
                        value += item;
                    }
                    row.Value = value;
                }
                catch (Exception e)
                {
                    // A value that cannot be turned into text shows the exception message instead
                    // of failing the whole listing.
                    row.Value = e.Message;
                }
                data.Elements.AddElementsRow(row);
            }
            return data;
        }

        /// <summary>
        /// Reloads the image, from the cached compressed data if the file is unchanged
        /// </summary>
        public virtual void Reload()
        {
            // Requires no tags and does not throw when reopening from disk fails.
            Reload(RequiredTags.None, false);
        }

        /// <summary>
        /// Reloads the image, from the cached compressed data if the file is unchanged
        /// </summary>
        public virtual void Reload(RequiredTags requiredTags, bool throwException)
        {
            // With cached codestreams and an unchanged file, every cached frame is queued and
            // decoded again; otherwise the file is reopened from FileName, which closes the
            // current content first.
            if (keepCompressedData && !HasFileChanged)
            {
                lock (this)
                {
                    for (int i = 0; i < compressedFrames.Count; i++)
                        compressedFrameNums.Add(i);
                    Decompress();
                }
            }
            else
            {
                Open(FileName, requiredTags, throwException);
            }
        }

        /// <summary>
        /// Caches the compressed data of one frame and decompresses it
        /// </summary>
        private void SetOneEncapsulatedImageFrame(int frame, Stream stream)
        {
            // Does nothing unless caching is on, which the locked-source constructor turns on.
            if (!keepCompressedData) return;
            lock (this)
            {
                // A still-compressed copy is decoded first, so the cached frame below is decoded
                // into raw pixel data.
                if (Compressed) Decompress();

                byte[] buffer = null;
                // A MemoryStream contributes its own array without copying; any other stream is
                // read from its start into a new array.
                MemoryStream memoryStream = stream as MemoryStream;
                try
                {
                    if (memoryStream != null) buffer = memoryStream.GetBuffer();
                }
                finally
                {
                    if (buffer == null)
                    {
                        buffer = new byte[stream.Length];
                        stream.Position = 0;
                        stream.Read(buffer, 0, buffer.Length);
                    }
                }
                // The cache must already have an entry at this frame index for the assignment to
                // succeed.
                compressedFrames[frame] = buffer;
                compressedFrameNums.Add(frame);

                int width = 0, height = 0, bitsAllocated = 0, samplesPerPixel = 1;
                GetInteger(DicomDataset.Tag.COLUMNS, ref width);
                GetInteger(DicomDataset.Tag.ROWS, ref height);
                GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
                // Uncompressed size uses whole bytes per sample; for 256x256, 16 bits and 1 sample
                // that is 131072 bytes, and a 32768-byte frame gives a ratio of 4.
                int uncompressedSize = width * height * (bitsAllocated / 8) * samplesPerPixel;
                _compressionRatio = (float)uncompressedSize / (float)stream.Length;
                SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, _compressionRatio);
                // The frame just queued is decoded from the cache into the pixel element.
                Decompress();
            }
        }

        /// <summary>
        /// Closes the file and releases the dataset
        /// </summary>
        public void Close()
        {
            // A full close that deletes file-backed frames and releases the dataset.
            Close(false);
        }

        /// <summary>
        /// Closes the file
        /// </summary>
        /// <param name="keepDatasetInMemory">only close the underlying file stream</param>
        public void Close(bool keepDatasetInMemory)
        {
            // keepDatasetInMemory only closes the underlying file stream, which Save and Open use
            // so the file on disk can be replaced or deleted while the parsed data stays usable.
            lock (this)
            {
                if (_file != null)
                {
                    if (keepDatasetInMemory)
                    {
                        if (_file.FileStream != null)
                            _file.FileStream.Close();
                    }
                    else
                    {
                        // Frames are walked only when pixel data is split per frame, otherwise
                        // just value 0; file-backed frames are closed and their files deleted.
                        for (int frame = 0; frame < (IsPixelDataEncapsulated ? _numFrames : 1); frame++)
                        {
                            FileStream fileStream = GetFrameStream(frame) as FileStream;
                            if (fileStream != null)
                            {
                                fileStream.Close();
                                File.Delete(fileStream.Name);
                            }
                        }
                        // Releasing the link to a locked source here does not unhook its handlers
                        // or dispose it.
                        DiskImage = null;
                        // Turning caching off drops the cached codestreams.
                        KeepCompressedData = false;
                        if (Dataset != null)
                        {
                            Dataset.ElementValueChanged -= new EventHandler<ElementValueChangedEventArgs>(Dataset_ElementValueChanged);
                            Dataset = null;
                        }
                        // Unhooks the property handler before closing and discarding the
                        // underlying file.
                        _file.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_file_PropertyChanged);
                        _file.Close();
                        _file = null;
                    }
                }
                else
                {
                    // With nothing open, only the base dataset is cleared.
                    Dataset = null;
                }
            }
        }

        /// <summary>
        /// Compresses the pixel data with jpeg 2000
        /// </summary>
        /// <param name="ratio">compression ratio, lossless up to LosslessLimit</param>
        /// <returns>The resulting compression ratio</returns>
        public virtual float Compress(int ratio)
        {
            // Layer validation is on, so weakly layered lossless JPEG 2000 data is encoded again
            // from raw pixels.
            return Compress(ratio, true);
        }

        /// <summary>
        /// Compresses the pixel data with jpeg 2000
        /// </summary>
        /// <param name="ratio">compression ratio, lossless up to LosslessLimit</param>
        /// <param name="layerValidation">decompress lossless images with too few layers first</param>
        /// <returns>The resulting compression ratio</returns>
        public virtual float Compress(int ratio, bool layerValidation)
        {
            // Returns 1 with no change when compression is disabled by tag or the data is already
            // in a compressed syntax other than JPEG 2000.
            if (Exists(DicomDataset.Tag.COMPRESSION_DISABLED)) return 1f;
            if (!JPEG2000Compressed && _file.MetaData.Tsn.Compressed) return 1f;

            lock (this)
            {
                // Palette images are only compressed losslessly.
                if (PaletteColor) ratio = 1;
                // Cached codestreams no longer match the pixel data once it is recompressed.
                if (compressedFrames != null) compressedFrames.Clear();

                IImageCompressor compressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.Kakadu);
                int lossyCompression = 0;
                string lossy = string.Empty;
                // The text is stripped of NULs and spaces; "01" parses to 1, and empty or
                // unparseable text counts as 0, not lossy.
                if (GetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, ref lossy))
                {
                    lossy = lossy.Replace("\0", string.Empty).Trim();
                    if (lossy == string.Empty) lossy = "0";
                    int.TryParse(lossy, out lossyCompression);
                }

                int width = 0, height = 0, bitsAllocated = 16, samplesPerPixel = 1, numFrames = 1;
                GetInteger(DicomDataset.Tag.COLUMNS, ref width);
                GetInteger(DicomDataset.Tag.ROWS, ref height);
                GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);
                GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);

                float compressionRatio = 0f;
                if (JPEG2000Compressed)
                {
                    // JPEG 2000 data asked for a ratio of 4 or less returns 4 without changes.
                    if (ratio <= LosslessLimit) return LosslessLimit;
                    // Only data already marked lossy supplies its stored ratio; otherwise it stays
                    // 0.
                    if (lossyCompression != 0) GetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref compressionRatio);
                    // A request at or below the stored ratio returns it unchanged, so requesting
                    // 10 when 20 is stored returns 20.
                    if (ratio <= compressionRatio) return compressionRatio;
                    // Lossy data whose stored ratio is 4 or less is left alone and that ratio
                    // returned.
                    if (compressionRatio <= LosslessLimit && lossyCompression != 0) return compressionRatio;
                    if (layerValidation && JPEG2000LosslessCompressed)
                    {
                        // One frame with fewer than LayerLimit layers decodes the whole image,
                        // which turns off JPEG2000Compressed so the loop below compresses from raw
                        // pixels.
                        for (int frame = 0; frame < numFrames; frame++)
                        {
                            uint[] layers = ReadLayers(frame);
                            if (layers != null && layers.Length < LayerLimit)
                            {
                                Decompress();
                                break;
                            }
                        }
                    }
                }
                else if (lossyCompression != 0)
                {
                    // already lossy images are only compressed losslessly
                    ratio = 1;
                }

                // Bytes per sample are rounded up: 512x512 at 16 bits and 1 sample gives 524288
                // bytes, and 8 bits with 3 samples gives 3 bytes a pixel.
                uint uncompressedSize = (uint)(width * height * ((bitsAllocated + 7) / 8 * samplesPerPixel));
                for (int frame = 0; frame < numFrames; frame++)
                {
                    byte[] buffer = GetPixelDataBuffer(frame, false);
                    // Frames with no pixel data are skipped.
                    if (buffer.Length == 0) continue;

                    int pixelRepresentation = 0;
                    GetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, ref pixelRepresentation);
                    RawImage compressed = null;
                    // Raw frames are first encoded losslessly, and that codestream replaces the
                    // frame and feeds the truncation step.
                    if (!JPEG2000Compressed)
                    {
                        RawImage image = new RawImage();
                        image.Width = (uint)width;
                        image.Height = (uint)height;
                        image.PixelDepth = (uint)(bitsAllocated * samplesPerPixel);
                        image.SignedSamples = pixelRepresentation != 0;
                        // Three components when the pixel depth is above 16 and not 32, so 24 bits
                        // gives 3 while 16 or 32 bits gives 1.
                        image.ColorComponents = (uint)(image.PixelDepth > 16 && image.PixelDepth != 32 ? 3 : 1);
                        image.Buffer = buffer;
                        if (compressor != null)
                        {
                            try
                            {
                                compressed = compressor.Compress(image);
                            }
                            catch (Exception e)
                            {
                                throw new ApplicationException("An error occurred in the compression library.", e);
                            }
                            if (compressed != null)
                            {
                                buffer = compressed.Buffer;
                                SetPixelDataBuffer(frame, compressed.Buffer);
                            }
                        }
                    }

                    // Lossy output truncates the lossless codestream to a bit rate of pixel depth
                    // over ratio; 16-bit pixels at ratio 10 give 1.6 bits per pixel.
                    if (ratio > LosslessLimit)
                    {
                        // JPEG 2000 frames that were not re-encoded above are described here so
                        // the existing codestream can be truncated.
                        if (compressed == null)
                        {
                            compressed = new RawImage();
                            compressed.Width = (uint)width;
                            compressed.Height = (uint)height;
                            compressed.PixelDepth = (uint)(bitsAllocated * samplesPerPixel);
                            compressed.SignedSamples = pixelRepresentation != 0;
                            compressed.CompressionMethod = ImageCompressionMethod.JPEG2000;
                            compressed.ColorComponents = (uint)(compressed.PixelDepth > 16 && compressed.PixelDepth != 32 ? 3 : 1);
                            compressed.Buffer = buffer;
                        }
                        float bitRate = (float)compressed.PixelDepth / ratio;
                        RawImage truncated = null;
                        try
                        {
                            truncated = compressor.Truncate(compressed, bitRate);
                        }
                        catch (Exception e)
                        {
                            throw new ApplicationException("An error occurred in the compression library.", e);
                        }
                        if (truncated != null)
                        {
                            buffer = truncated.Buffer;
                            SetPixelDataBuffer(frame, truncated.Buffer);
                            // The ratio from the last frame processed is kept; 524288 raw bytes
                            // truncated to 52429 give about 10.0.
                            compressionRatio = (float)uncompressedSize / truncated.Buffer.Length;
                            System.Diagnostics.Trace.WriteLine(string.Format(Strings.DicomFile0009, FileName, uncompressedSize, truncated.Buffer.Length, compressionRatio));
                        }
                    }
                }

                // Lossy output marks the image lossy, stores the ratio and sets the lossy JPEG
                // 2000 syntax; otherwise the lossless JPEG 2000 syntax is set.
                if (ratio > LosslessLimit)
                {
                    SetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, "01");
                    SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, compressionRatio);
                    _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000;
                }
                else
                {
                    _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000Lossless;
                }
                // On the lossless path with no earlier stored ratio the returned value is 0.
                return compressionRatio;
            }
        }

        /// <summary>
        /// Compresses the pixel data with jpeg
        /// </summary>
        /// <returns>The resulting compression ratio</returns>
        public virtual float CompressJPEG()
        {
            // Disabled compression, other compressed syntaxes and palette images return 1
            // unchanged; JPEG 2000 data is decoded first so it can be encoded as JPEG.
            if (Exists(DicomDataset.Tag.COMPRESSION_DISABLED)) return 1f;
            if (_file.MetaData.Tsn.Compressed && !JPEG2000Compressed) return 1f;
            if (PaletteColor) return 1f;
            if (JPEG2000Compressed) Decompress();

            lock (this)
            {
                // Cached codestreams no longer match once frames are re-encoded.
                if (compressedFrames != null) compressedFrames.Clear();

                float compressionRatio = 0f;
                int lossyCompression = 0;
                string lossy = string.Empty;
                if (GetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, ref lossy))
                {
                    lossy = lossy.Replace("\0", string.Empty).Trim();
                    if (lossy == string.Empty) lossy = "0";
                    int.TryParse(lossy, out lossyCompression);
                }
                // An image already marked lossy starts from its stored ratio, and each frame's
                // ratio is added to it below.
                if (lossyCompression != 0) GetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref compressionRatio);

                int width = 0, height = 0, bitsAllocated = 16, samplesPerPixel = 1, numFrames = 1;
                GetInteger(DicomDataset.Tag.COLUMNS, ref width);
                GetInteger(DicomDataset.Tag.ROWS, ref height);
                GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
                GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);

                // Same whole-byte size as in Compress, used for each frame's ratio.
                uint uncompressedSize = (uint)(width * height * ((bitsAllocated + 7) / 8 * samplesPerPixel));
                for (int frame = 0; frame < numFrames; frame++)
                {
                    byte[] buffer = GetPixelDataBuffer(frame, false);
                    if (buffer.Length == 0) continue;

                    int pixelRepresentation = 0;
                    GetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, ref pixelRepresentation);
                    RawImage compressed = null;
                    // A JPEG compressor is created per frame; a null compressor leaves that frame
                    // unchanged.
                    IImageCompressor compressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG, JPEG2000Version.Kakadu);
                    RawImage image = new RawImage();
                    image.Width = (uint)width;
                    image.Height = (uint)height;
                    image.PixelDepth = (uint)(bitsAllocated * samplesPerPixel);
                    image.SignedSamples = pixelRepresentation != 0;
                    image.ColorComponents = (uint)(image.PixelDepth > 16 && image.PixelDepth != 32 ? 3 : 1);
                    image.Buffer = buffer;
                    if (compressor != null)
                    {
                        try
                        {
                            // Images already lossy are encoded at quality 100; others use the
                            // compressor's default.
                            if (lossyCompression != 0)
                                compressed = compressor.Compress(image, 100);
                            else
                                compressed = compressor.Compress(image);
                        }
                        catch (Exception e)
                        {
                            throw new ApplicationException("An error occurred in the compression library.", e);
                        }
                        if (compressed != null)
                        {
                            buffer = compressed.Buffer;
                            SetPixelDataBuffer(frame, compressed.Buffer);
                            // Per-frame ratios add up, so two frames at 5.0 each record 10.0.
                            compressionRatio += (float)uncompressedSize / compressed.Buffer.Length;
                            System.Diagnostics.Trace.WriteLine(string.Format(Strings.DicomFile0009, FileName, uncompressedSize, compressed.Buffer.Length, compressionRatio));
                        }
                    }
                }

                // The image is marked lossy with photometric interpretation YBR_FULL_422 and the
                // JPEG baseline syntax, which Decompress later relabels as RGB after decoding.
                SetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, "01");
                SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, compressionRatio);
                SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "YBR_FULL_422");
                _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1;
                return compressionRatio;
            }
        }

        /// <summary>
        /// Is the transfer syntax a compressed one
        /// </summary>
        public bool TsnCompressed
        {
            // True for any compressed transfer syntax, including RLE and JPEG 2000; false when
            // closed or no syntax is set.
            get { return _file != null && _file.MetaData.Tsn != null && _file.MetaData.Tsn.Compressed; }
        }

        /// <summary>
        /// Is the pixel data jpeg or jpeg 2000 compressed
        /// </summary>
        public bool Compressed
        {
            get
            {
                // True only for the three syntaxes this class decodes with its compressor: lossy
                // and lossless JPEG 2000 and JPEG baseline.
                return _file != null && (_file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000
                    || _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000Lossless
                    || _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1);
            }
        }

        /// <summary>
        /// Is the transfer syntax a compressed one
        /// </summary>
        public bool NonJPEG2000Compressed
        {
            // Same test as TsnCompressed: any compressed syntax, JPEG 2000 included.
            get { return _file != null && _file.MetaData.Tsn != null && _file.MetaData.Tsn.Compressed; }
        }

        /// <summary>
        /// Is the pixel data lossy compressed
        /// </summary>
        public bool LossyCompressed
        {
            get
            {
                // Lossless JPEG 2000 is not counted as lossy.
                return _file != null && (_file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000
                    || _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1);
            }
        }

        /// <summary>
        /// Is the pixel data jpeg compressed
        /// </summary>
        public bool JPEGCompressed
        {
            get { return _file != null && _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1; }
        }

        /// <summary>
        /// Is the pixel data jpeg 2000 compressed
        /// </summary>
        public bool JPEG2000Compressed
        {
            // Covers both lossy and lossless JPEG 2000.
            get
            {
                return _file != null && (_file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000
                    || _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000Lossless);
            }
        }

        /// <summary>
        /// Is the pixel data lossless jpeg 2000 compressed
        /// </summary>
        public bool JPEG2000LosslessCompressed
        {
            get { return _file != null && _file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000Lossless; }
        }

        /// <summary>
        /// Decompresses all frames of the pixel data
        /// </summary>
        public virtual void Decompress()
        {
            lock (this)
            {
                // Returns when nothing is compressed and no cached frame is queued, and also when
                // the syntax is compressed in a form this class does not decode.
                if (!Compressed && (compressedFrameNums == null || compressedFrameNums.Count == 0)) return;
                if (!Compressed && _file.MetaData.Tsn.Compressed) return;

                int width = 0, height = 0, bitsAllocated = 16, samplesPerPixel = 1, numFrames = 1;
                GetInteger(DicomDataset.Tag.COLUMNS, ref width);
                GetInteger(DicomDataset.Tag.ROWS, ref height);
                GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
                GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);

                bool wasJpegCompressed = false;
                // Each frame is decoded through DecompressFrame; a null result leaves that frame
                // as it was.
                for (int frame = 0; frame < numFrames; frame++)
                {
                    byte[] pixels = DecompressFrame(width, height, bitsAllocated, samplesPerPixel, frame, out wasJpegCompressed);
                    if (pixels != null) SetPixelDataBuffer(frame, pixels);
                }
                // After decoding, the queue is emptied and the syntax set to explicit VR little
                // endian.
                if (compressedFrameNums != null) compressedFrameNums.Clear();
                _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.ExplicitVrLittleEndian;

                string photometricInterpretation = "MONOCHROME2";
                GetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, ref photometricInterpretation, false);
                // Palette images are flagged and rejected when settings forbid them, after the
                // pixels are already decoded.
                if (photometricInterpretation == "PALETTE COLOR")
                {
                    paletteColor = true;
                    if (!DicomSettings.AllowPaletteColorImages)
                        throw new Exception(Strings.DicomFile0011);
                }
                else if (photometricInterpretation == "RGB")
                {
                    // Planar RGB is interleaved; YBR_FULL is also interleaved and then converted,
                    // unless the JPEG decoder already produced RGB.
                    NormalizeColorPixelData();
                }
                else if (photometricInterpretation == "YBR_FULL")
                {
                    NormalizeColorPixelData();
                    if (wasJpegCompressed)
                        SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                    else
                        ConvertYBR_FULLToRGB();
                }
                else if (photometricInterpretation == "YBR_FULL_422")
                {
                    // JPEG output is already RGB, so only the label changes; other YBR_FULL_422
                    // data is converted.
                    if (wasJpegCompressed)
                        SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                    else
                        ConvertYBR_FULL_422ToRGB();
                }
                else if (photometricInterpretation == "YBR_RCT" || photometricInterpretation == "YBR_ICT")
                {
                    // Data labelled YBR_RCT or YBR_ICT is relabelled RGB without any pixel change.
                    SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                }
                else
                {
                    // Monochrome and any other interpretation go on to overlay extraction.
                    ExtractEmbeddedOverlays();
                }
            }
        }

        /// <summary>
        /// Decompresses one frame of the pixel data
        /// </summary>
        /// <returns>The decompressed frame, or null if there is nothing to decompress</returns>
        public byte[] DecompressFrame(int width, int height, int bppAllocated, int samplesPerPixel, int frameNum, out bool wasJpegCompressed)
        {
            lock (this)
            {
                wasJpegCompressed = false;
                // The same guards as Decompress, plus: while the syntax is not compressed, only
                // frames queued in compressedFrameNums are decoded.
                if (!Compressed && (compressedFrameNums == null || compressedFrameNums.Count == 0)) return null;
                if (!Compressed && _file.MetaData.Tsn.Compressed) return null;
                if (!Compressed && compressedFrameNums != null && !compressedFrameNums.Contains(frameNum)) return null;

                byte[] buffer = null;
                // A cached codestream for this frame is preferred over the stored pixel value; an
                // empty buffer returns null.
                if (compressedFrames != null && compressedFrames.Count > frameNum)
                    buffer = compressedFrames[frameNum];
                else
                    buffer = GetPixelDataBuffer(frameNum, false);
                if (buffer.Length == 0) return null;

                RawImage decompressed = null;
                RawImage image = new RawImage();
                image.Width = (uint)width;
                image.Height = (uint)height;
                image.PixelDepth = (uint)(bppAllocated * samplesPerPixel);
                image.Buffer = buffer;
                image.ColorComponents = (uint)(image.PixelDepth > 16 && image.PixelDepth != 32 ? 3 : 1);
                // JPEG baseline is decoded as JPEG and reported through wasJpegCompressed;
                // anything else, including queued cache entries after the syntax is reset, is
                // decoded as JPEG 2000.
                if (JPEGCompressed)
                {
                    image.CompressionMethod = ImageCompressionMethod.JPEG;
                    wasJpegCompressed = true;
                }
                else
                {
                    image.CompressionMethod = ImageCompressionMethod.JPEG2000;
                }

                IImageCompressor compressor = ImageCompressorFactory.CreateCompressor(image.CompressionMethod, JPEG2000Version.Kakadu);
                try
                {
                    decompressed = compressor.Decompress(image);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("An error occurred in the compression library.", e);
                }

                // While caching and still compressed, the codestream is kept at the frame's index,
                // or appended when the list is shorter, so frames decoded in order 0, 1, 2 fill
                // matching indexes.
                if (keepCompressedData && Compressed)
                {
                    if (compressedFrames.Count > frameNum)
                        compressedFrames[frameNum] = buffer;
                    else
                        compressedFrames.Add(buffer);
                }
                System.Diagnostics.Trace.WriteLine(string.Format(Strings.DicomFile0010, FileName, buffer.Length, decompressed.Buffer.Length));
                // The decoded buffer is returned without being stored; Decompress writes it back.
                return decompressed.Buffer;
            }
        }

        /// <summary>
        /// Reads the quality layers of a jpeg 2000 compressed frame
        /// </summary>
        /// <returns>The layers, or null if there are none</returns>
        public uint[] ReadLayers(int frame)
        {
            // Works only for JPEG 2000 data, reading the cached codestream when there is one,
            // otherwise the stored frame.
            IImageCompressor compressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.Kakadu);
            lock (this)
            {
                if (JPEG2000Compressed && compressor != null)
                {
                    RawImage image = new RawImage();
                    if (compressedFrames != null && compressedFrames.Count > frame)
                        image.Buffer = compressedFrames[frame];
                    else
                        image.Buffer = GetPixelDataBuffer(frame, false);
                    if (image.Buffer.Length == 0) return null;

                    // The compressor fills up to 25 entries; a zero first entry means no layers
                    // and returns null.
                    uint[] layers = new uint[25];
                    image.CompressionMethod = ImageCompressionMethod.JPEG2000;
                    try
                    {
                        compressor.ReadLayers(image, layers);
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException("An error occurred in the compression library.", e);
                    }
                    if (layers[0] == 0) return null;
                    // A full array is returned as is; otherwise it is cut at the first zero, so 5,
                    // 9, 14, 0, ... gives three layers, which Compress compares with LayerLimit.
                    if (layers[layers.Length - 1] != 0) return layers;

                    int count = 0;
                    while (count < layers.Length && layers[count] != 0) count++;
                    uint[] result = new uint[count];
                    Array.Copy(layers, result, count);
                    return result;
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
        /// Writes the dicom file to a stream
        /// </summary>
        public virtual void SaveTo(Stream stream)
        {
            lock (this)
            {
                // Writes the current dataset and meta data as they are, with no name change,
                // syntax change or checks.
                _file.Save(stream);
            }
        }

        /// <summary>
        /// Saves the dicom file, an existing file is replaced through a temporary file
        /// </summary>
        public virtual void Save()
        {
            lock (this)
            {
                // Without a name Save throws; a read-only target is skipped without error.
                if (_filename == null) throw new ApplicationException(Strings.DicomFile0012);
                if (ReadOnly) return;

                string directory = Path.GetDirectoryName(_filename);
                // The target folder is created when missing.
                if (directory.Length > 0) Directory.CreateDirectory(directory);
                bool exists = File.Exists(_filename);
                string tempFile = Path.Combine(directory, CreateTempFileName("temp"));
                // An existing file is written to a temp file in the same folder and swapped in
                // afterwards; a new file is written directly.
                string target = exists ? tempFile : _filename;
                try
                {
                    // Implicit VR little endian is rewritten as explicit VR little endian before
                    // writing.
                    if (_file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian)
                        _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.ExplicitVrLittleEndian;
                    _file.SaveAs(target);
                }
                catch (Exception e)
                {
                    // On a write failure the temp file is removed; deleting a file that does not
                    // exist does not throw.
                    File.Delete(tempFile);
                    throw new ApplicationException(Strings.DicomFile0013, e);
                }
                // Releases the underlying file stream so the original file can be deleted below;
                // the dataset stays in memory.
                Close(true);

                // When the setting is on, an empty output file is an error.
                if (DicomSettings.CheckForZeroLengthFiles && new FileInfo(target).Length == 0)
                    throw new ApplicationException(string.Format(Strings.DicomFile0014, target));

                if (DicomSettings.CheckForInvalidFiles)
                {
                    try
                    {
                        // When the setting is on, the written file must parse again with a fresh
                        // reader; any failure becomes an ApplicationException naming the target.
                        using (Meltavex.Common.DicomData.DicomFile check = new Meltavex.Common.DicomData.DicomFile())
                        {
                            check.PrivateDictionary = new MeltaVexDictionary();
                            check.DataSetStartTag = 0x00030000;
                            check.DataSetEndTag = uint.MaxValue;
                            check.Open(target, false);
                        }
                    }
                    catch
                    {
                        throw new ApplicationException(string.Format(Strings.DicomFile0015, target));
                    }
                }

                if (exists)
                {
                    // Delete-then-move is retried up to 10 times on IOException, pausing 100, 200
                    // and up to 900 ms, 4.5 seconds in all; the tenth failure removes the temp
                    // file and throws.
                    int retries = 10;
                    while (true)
                    {
                        try
                        {
                            File.Delete(_filename);
                            File.Move(tempFile, _filename);
                            return;
                        }
                        catch (IOException e)
                        {
                            if (--retries <= 0)
                            {
                                File.Delete(tempFile);
                                throw new ApplicationException(Strings.DicomFile0016, e);
                            }
                            System.Threading.Thread.Sleep((10 - retries) * 100);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the dicom file under another name
        /// </summary>
        public void SaveAs(string filename)
        {
            // Does nothing when the last load failed; otherwise saves under the new name and
            // restores the original name, so the object stays tied to its first path.
            if (ErrorLoadingFile) return;
            lock (this)
            {
                string originalName = _filename;
                _filename = filename;
                Save();
                _filename = originalName;
            }
        }

        /// <summary>
        /// Returns the SOP instance UIDs of the source images
        /// </summary>
        public List<string> GetSourceImageUids()
        {
            // Collects the first value of each referenced SOP instance UID in
            // REFERENCED_IMAGE_SEQUENCE; items without one are skipped and a missing sequence
            // gives an empty list.
            List<string> uids = new List<string>();
            Meltavex.Common.DicomData.Element sequence = Dataset.Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.REFERENCED_IMAGE_SEQUENCE);
            if (sequence != null)
            {
                for (int i = 0; i < sequence.SequenceItemCount; i++)
                {
                    Meltavex.Common.DicomData.Element uid = sequence.GetSequenceItem(i).Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.REFERENCED_SOP_INSTANCE_UID);
                    if (uid != null && uid.VM > 0)
                    {
                        string value = uid.GetValue(0) as string;
                        if (value != null) uids.Add(value);
                    }
                }
            }
            return uids;
        }

        /// <summary>
        /// Queries to see if a tag has a value for the dicomfile
        /// </summary>
        public override Meltavex.Common.DicomData.Element GetElement(DicomDataset.Tag tag)
        {
            // Lookups through this override also find meta-data elements, so tags from the file
            // meta group resolve as well.
            Meltavex.Common.DicomData.Element value = base.GetElement(tag);
            if (value == null && _file.MetaData != null) value = ((Meltavex.Common.DicomData.Iod.IODLegacy)_file.MetaData).BaseElementList.Get((Meltavex.Common.DicomData.VrDictionary.Tags)tag);
            return value;
        }

        /// <summary>
        /// Set the jpeg pixel buffer directly
        /// </summary>
        public void SetJpegPixelBuffer(int frame, byte[] jpegBuffer)
        {
            // Marks the image as JPEG baseline and lossy, then stores the bytes unchanged as the
            // frame; the ratio and photometric interpretation are left as they are.
            _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1;
            SetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, "01");
            SetPixelDataBuffer(frame, jpegBuffer);
        } 

        /// <summary>
        /// Dicom dataset stored in this dicom file
        /// </summary>
        public override Meltavex.Common.DicomData.ElementList Dataset
        {
            get { return base.Dataset; }
            set 
            { 
                // Keeps the base dataset and the dataset of _file as the same list; assigning null
                // clears only the base.
                base.Dataset = value;
                if (_file != null && value != null && value != _file.DataSet)
                    _file.DataSet = value;
            }
        }
        #endregion

        #region Private Methods

        private void CheckFileValidity(RequiredTags requiredTags, bool throwException, bool validatePixelData)
        {
            try
            {
                // Frame count is set from NUMBER_OF_FRAMES, or 1 for pixel data without that tag.
                this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref _numFrames);
                if (_numFrames == 0 && Exists(DicomDataset.Tag.PIXEL_DATA)) _numFrames = 1;

                string uid = "";
                this.GetString(DicomDataset.Tag.SOP_CLASS_UID, ref uid);
                // Sets the meta-data media storage SOP class from the dataset's SOP class UID.
                _file.MetaData.MediaStorageSopClassUid = WellKnownASNs.GetOrCreatePrivateASN(uid);
                // Required tags are checked before any pixel processing, so a missing tag fails
                // early.
                if ((requiredTags & RequiredTags.Dataset) == RequiredTags.Dataset) ValidateTags(this.tagsImageNeeded);
                if ((requiredTags & RequiredTags.Image) == RequiredTags.Image) ValidateTags(this.tagsPixelNeeded);
                // Legacy private compression tags can set the transfer syntax, which the following
                // steps read to decide what is compressed.
                HandleEncapsulatedCompressionParams();
                ValidatePixelData();
                // Splitting multi-frame pixel data runs after the syntax fix-ups, since it reads
                // compressed frames and raw frames differently.
                SetPixelDataEncapsulated();
                if (validatePixelData) CheckValidPixelData();
                string photometricInterpretation = "MONOCHROME2";
                this.GetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, ref photometricInterpretation, false);
                // Color handling mirrors Decompress, but here YBR data is always converted; the
                // converters return at once for compressed data.
                if (photometricInterpretation == "PALETTE COLOR")
                {
                    paletteColor = true;
                    if (!DicomSettings.AllowPaletteColorImages)
                        throw new Exception(Strings.DicomFile0017);
                }
                else if (photometricInterpretation == "RGB")
                {
                    NormalizeColorPixelData();
                }
                else if (photometricInterpretation == "YBR_FULL")
                {
                    NormalizeColorPixelData();
                    ConvertYBR_FULLToRGB();
                }
                else if (photometricInterpretation == "YBR_FULL_422")
                {
                    ConvertYBR_FULL_422ToRGB();
                }
                else
                {
                    ExtractEmbeddedOverlays();
                }
            }
            catch (Exception e)
            {
                // Any failure closes the object and is wrapped so Open reports an invalid image.
                this.Close();
                throw new InvalidDicomImageException(Strings.DicomFile0018, e);
            }
        }

        /// <summary>
        /// Virtual so subclasses can add tags that PurgeExtraneousElements must keep beside the
        /// caller's list.
        /// </summary>
        protected virtual void AddNecessaryTags(ArrayList tags)
        {
            // study, series and patient tags
            tags.Add(DicomDataset.Tag.STUDY_INSTANCE_UID);
            tags.Add(DicomDataset.Tag.SERIES_INSTANCE_UID);
            tags.Add(DicomDataset.Tag.INSTANCE_NUMBER);
            tags.Add(DicomDataset.Tag.SOP_INSTANCE_UID);
            tags.Add(DicomDataset.Tag.SOP_CLASS_UID);
            tags.Add(DicomDataset.Tag.PATIENT_ID);
            tags.Add(DicomDataset.Tag.PATIENT_NAME);
            tags.Add(DicomDataset.Tag.PATIENT_AGE);
            tags.Add(DicomDataset.Tag.PATIENT_BIRTH_DATE);
            tags.Add(DicomDataset.Tag.PATIENT_GENDER);
            tags.Add(DicomDataset.Tag.STUDY_DATE);
            tags.Add(DicomDataset.Tag.STUDY_TIME);
            tags.Add(DicomDataset.Tag.STUDY_DESCRIPTION);
            tags.Add(DicomDataset.Tag.STUDY_ID);
            tags.Add(DicomDataset.Tag.SERIES_NUMBER);
            tags.Add(DicomDataset.Tag.REFERRING_PHYSICIAN);
            tags.Add(DicomDataset.Tag.PHYSICIAN_READING_STUDY);
            tags.Add(DicomDataset.Tag.TECHNICIAN);
            tags.Add(DicomDataset.Tag.MODALITY);
            tags.Add(DicomDataset.Tag.SERIES_DESCRIPTION);
            tags.Add(DicomDataset.Tag.SERIES_NUMBER);

            // compression tags
            tags.Add(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION);
            tags.Add(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO);

            // required image tags
            tags.Add(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION);
            tags.Add(DicomDataset.Tag.PIXEL_REPRESENTATION);
            tags.Add(DicomDataset.Tag.PIXEL_DATA);
            tags.Add(DicomDataset.Tag.BITS_ALLOCATED);
            tags.Add(DicomDataset.Tag.BITS_STORED);
            tags.Add(DicomDataset.Tag.HIGH_BIT);
            tags.Add(DicomDataset.Tag.COLUMNS);
            tags.Add(DicomDataset.Tag.ROWS);
            tags.Add(DicomDataset.Tag.SAMPLES_PER_PIXEL);
            tags.Add(DicomDataset.Tag.PLANAR_CONFIGURATION);
            tags.Add(DicomDataset.Tag.NUMBER_OF_FRAMES);

            // required color palette tags
            tags.Add(DicomDataset.Tag.RED_PALETTE_COLOR_LUT_DESCRIPTOR);
            tags.Add(DicomDataset.Tag.GREEN_PALETTE_COLOR_LUT_DESCRIPTOR);
            tags.Add(DicomDataset.Tag.BLUE_PALETTE_COLOR_LUT_DESCRIPTOR);
            tags.Add(DicomDataset.Tag.RED_PALETTE_COLOR_LUT_DATA);
            tags.Add(DicomDataset.Tag.GREEN_PALETTE_COLOR_LUT_DATA);
            tags.Add(DicomDataset.Tag.BLUE_PALETTE_COLOR_LUT_DATA);
        }

        /// <summary>
        /// Null after a full Close.
        /// </summary>
        public Meltavex.Common.DicomData.DicomFile MyDicomFile
        {
            get { return _file; }
        }

        /// <summary>
        /// Settable so callers can clear or record a load error by hand.
        /// </summary>
        public Exception LoadException
        {
            get { return _loadException; }
            set{ _loadException = value; }
        }

        /// <summary>
        /// Ensure that tags are not missing and their values exist
        /// </summary>
        private void ValidateTags(DicomDataset.Tag[] tagList)
        {
            // Stops at the first problem: a missing tag throws
            // MissingRequiredDicomElementException, and a present tag with no values throws
            // InvalidDicomImageException naming it.
            foreach (DicomDataset.Tag tag in tagList)
            {
                if (!this.Exists(tag))
                    throw new MissingRequiredDicomElementException((uint)tag);

                if (this.GetElement(tag).VM == 0)
                    throw new InvalidDicomImageException((uint)tag, string.Format(Strings.DicomFile0019, tag.ToString()));
            }
        }

        private void CheckValidPixelData()
        {
            try
            {
                // Each of NUMBER_OF_FRAMES frames, 1 when missing, must have a non-empty stream;
                // any problem is wrapped in an ApplicationException.
                if (this.Exists(DicomDataset.Tag.PIXEL_DATA))
                {
                    int numFrames = 1;
                    this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);
                    for (int i = 0; i < numFrames; i++)
                    {
                        if (GetFrameStream(i).Length == 0)
                            throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, string.Format("Frame {0} contains no pixel data.", i));
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unable to validate pixel data.", e);
            }
        }

        /// <summary>
        /// Moves overlays stored in the unused high bits of the pixel data
        /// into overlay data elements and clears those bits
        /// </summary>
        private unsafe void ExtractEmbeddedOverlays()
        {
            // Works on uncompressed pixel data whose bits stored are fewer than bits allocated,
            // reading each pixel as a 16-bit value.
            if (this.Compressed) return;
            try
            {
                int bitsAllocated = 16;
                this.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                int bitsStored = 16;
                this.GetInteger(DicomDataset.Tag.BITS_STORED, ref bitsStored);
                if (bitsAllocated == bitsStored) return;	// no spare bits that could hold overlays

                var regions = OverlayGroups;
                // No overlay groups means nothing to extract.
                if (regions.Count == 0) return;

                bool remapBits = false;
                int rows = 0;
                int cols = 0;
                this.GetInteger(DicomDataset.Tag.COLUMNS, ref cols);
                this.GetInteger(DicomDataset.Tag.ROWS, ref rows);

                foreach (uint index in regions)
                {
                    // do we need to extract this overlay?
                    if (this.Exists((DicomDataset.Tag.OVERLAY_DATA + index)) || this.Exists((DicomDataset.Tag.NR_OVERLAY_PRIVATE_1 + index))) continue;

                    remapBits = true;
                    int bitPos = 0;
                    this.GetInteger((DicomDataset.Tag.OVERLAY_BIT_POSITION + index), ref bitPos);
                    // The bitmap covers every frame of the image, so each frame's bits land at its
                    // own offset in the overlay.
                    BitArray overlay = new BitArray(cols * rows * NumFrames, false);
                    int numFrames = NumFrames;
                    this.GetInteger((DicomDataset.Tag.NUMBER_OF_FRAMES_IN_OVERLAY + index), ref numFrames);
                    int overlayFrameNum = 1;
                    this.GetInteger((DicomDataset.Tag.IMAGE_FRAME_ORIGIN + index), ref overlayFrameNum);
                    // IMAGE_FRAME_ORIGIN is 1-based; subtracting 1 gives the first pixel frame to
                    // read.
                    overlayFrameNum--;
                    for (int frameNum = overlayFrameNum; frameNum < overlayFrameNum + numFrames; frameNum++)
                    {
                        byte[] pixdata = this.GetPixelDataBuffer(frameNum, false);
                        fixed (byte* buffer = pixdata)
                        {
                            ushort* pixbuf = (ushort*)buffer;

                            // save out overlay from monochrome image
                            int overlayIndex = 0;
                            for (int row = 0; row < rows; row++)
                            {
                                for (int col = 0; col < cols; col++)
                                {
                                    int maskedIndex = ((frameNum * cols * rows) + (row * cols) + col);
                                    // Takes the bit at the overlay's bit position from each pixel,
                                    // row by row.
                                    int maskValue = pixbuf[overlayIndex] & (1 << bitPos);
                                    overlay.Set(maskedIndex, maskValue > 0 ? true : false);
                                    overlayIndex++;
                                }
                            }
                        }
                    }
                    // write out overlay
                    byte[] overlayBytes = new byte[(cols * rows * NumFrames + 7) / 8];
                    // Bits are packed least significant first: bits 0 and 3 set in the first eight
                    // give byte value 9, and 10x10x1 pixels need (100 + 7) / 8 = 13 bytes.
                    int byteIndex = 0;
                    int pos = 0;
                    for (; pos < overlay.Length; byteIndex++)
                    {
                        for (int index2 = 0; pos < overlay.Length && index2 < 8; index2++, pos++)
                        {
                            if (overlay[pos])
                                overlayBytes[byteIndex] |= (byte)(1 << index2);
                        }
                    }
                    // The overlay is described as 1 bit at position 0 with the image's rows and
                    // columns.
                    this.SetInteger((DicomDataset.Tag.OVERLAY_BITS_ALLOCATED + index), 1);
                    this.SetInteger((DicomDataset.Tag.OVERLAY_BIT_POSITION + index), 0);
                    this.SetInteger((DicomDataset.Tag.OVERLAY_ROWS + index), rows);
                    this.SetInteger((DicomDataset.Tag.OVERLAY_COLUMNS + index), cols);
                    this.AddElement(new Meltavex.Common.DicomData.Element((Meltavex.Common.DicomData.VrDictionary.Tags)(DicomDataset.Tag.OVERLAY_DATA + index), VR.OB, new MemoryStream(overlayBytes, 0, overlayBytes.Length, true, true)));
                    // For multi-frame images the overlay is declared to cover all frames from
                    // frame 1.
                    if (NumFrames > 1)
                    {
                        this.SetInteger((DicomDataset.Tag.NUMBER_OF_FRAMES_IN_OVERLAY + index), NumFrames);
                        this.SetInteger((DicomDataset.Tag.IMAGE_FRAME_ORIGIN + index), 1);
                    }
                    // Sorting keeps the dataset ordered after the new elements are added.
                    this.Sort();
                }

                // done extracting overlays, remap monochrome image
                if (remapBits)
                {
                    // When the stored bits fit in one byte, pixels are cut to their low byte and
                    // bits allocated becomes 8; 16 allocated with 8 stored gives one byte a pixel.
                    if (bitsAllocated > 8 && bitsStored <= 8)
                    {
                        for (int frameNum = 0; frameNum < NumFrames; frameNum++)
                        {
                            byte[] pixdata = this.GetPixelDataBuffer(frameNum, false);
                            byte[] pixOut = new byte[cols * rows];
                            fixed (byte* buffer = pixdata)
                            {
                                ushort* pixbuf = (ushort*)buffer;
                                for (int i = 0; i < pixOut.Length; i++)
                                    pixOut[i] = (byte)(pixbuf[i] & 0xFF);
                            }
                            this.SetPixelDataBuffer(frameNum, pixOut);
                        }
                        bitsAllocated = 8;
                        this.SetInteger(DicomDataset.Tag.BITS_ALLOCATED, bitsAllocated);
                    }
                    else
                    {
                        for (int frameNum = 0; frameNum < NumFrames; frameNum++)
                        {
                            // Otherwise a copy of each frame is masked to the stored bits, 12
                            // stored bits giving mask 0x0FFF, and written back.
                            byte[] pixdata = this.GetPixelDataBuffer(frameNum, true);
                            fixed (byte* buffer = pixdata)
                            {
                                ushort* pixbuf = (ushort*)buffer;
                                ushort mask = 0;
                                for (int i = 0; i < bitsStored; i++)
                                    mask |= (ushort)(1 << i);
                                for (int i = 0; i < cols * rows; i++)
                                    pixbuf[i] &= mask;
                            }
                            this.SetPixelDataBuffer(frameNum, pixdata);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is wrapped with a resource message.
                throw new ApplicationException(Strings.DicomFile0021, e);
            }
        }

        /// <summary>
        /// Decodes RLE compressed pixel data
        /// </summary>
        private byte[] DecodeRLEDataset(Stream stream, int samplesPerPixel, int width, int height)
        {
            byte[] wb;
            // The caller passes bytes per pixel, 3 for color, so the output size is width times
            // height times that value.
            uint uncompressedLength = (uint)(width * height * samplesPerPixel);
            // One byte per pixel decodes directly; any other value except 3 throws.
            if (samplesPerPixel == 1)
            {
                wb = DecodeRLE(stream, uncompressedLength);
            }
            else if (samplesPerPixel == 3)
            {
                Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD transferSyntax = new Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD(this.MyDicomFile.DataSet);
                // Color RLE is accepted only as planar RGB, which CheckFileValidity later
                // interleaves because planar configuration stays 1.
                if (transferSyntax.PlanarConfiguration == 1 && transferSyntax.PhotometricInterpretation == "RGB")
                {
                    wb = DecodeRLE(stream, uncompressedLength);
                }
                else
                {
                    throw new ArgumentException("Unsupported pixel format.");
                }
            }
            else
            {
                throw new ArgumentException(String.Format("Unsupported bytesPerPixel size: {0}.", samplesPerPixel));
            }

            return wb;
        }

        /// <summary>
        /// decodes rle data
        /// </summary>
        private unsafe byte[] DecodeRLE(Stream stream, uint uncompressedLength)
        {
            // read data stream into local buffer
            byte[] data = new byte[stream.Length];
            // The whole stream is read from its start into memory before decoding.
            stream.Position = 0;
            stream.Read(data, 0, data.Length);

            byte[] uncompressedData = new byte[(int)uncompressedLength];
            int writeIndex = 0;

            // The 4-byte segment count must be present, and the count must fit in the remaining
            // header.
            if (data.Length < 4)
                throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "RLE header is too short.");

            fixed (byte* start = data)
            {
                byte* dbuf = start;
                byte* end = start + data.Length;
                uint numSegments = *(uint*)(dbuf); dbuf += 4;
                if (numSegments > (uint)(data.Length - 4) / 4)
                    throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "RLE segment count exceeds the pixel data.");
                uint[] segmentOffsets = new uint[numSegments];
                for (int i = 0; i < numSegments; i++)
                {
                    segmentOffsets[i] = *(uint*)(dbuf); dbuf += 4;
                }
                uint[] segLengths = new uint[numSegments];
                // Segment lengths are worked out backwards, each ending where the next starts;
                // 1000 bytes with offsets 64 and 500 give lengths 436 and 499.
                uint nextoffset = (uint)(data.Length - 1);
                for (int i = (int)numSegments - 1; i >= 0; i--)
                {
                    // Offsets must not decrease toward the end, otherwise a negative length would
                    // result.
                    if (segmentOffsets[i] > nextoffset)
                        throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "RLE segment offset is out of range.");
                    segLengths[i] = nextoffset - segmentOffsets[i];
                    nextoffset = segmentOffsets[i];
                }
                for (int i = 0; i < numSegments; i++)
                {
                    // Segments are decoded in order and their output appended one after another.
                    dbuf = start + segmentOffsets[i];
                    uint segreadposition = 0;
                    while (segreadposition < segLengths[i])
                    {
                        if (dbuf >= end) break;
                        sbyte control = (sbyte)*(dbuf++);
                        segreadposition++;
                        // 0 to 127: copy the next control + 1 bytes
                        if (control >= 0 && control <= 127)
                        {
                            for (int cnt = 0; cnt < control + 1 && dbuf < end; cnt++)
                            {
                                if (writeIndex < uncompressedData.Length)
                                    uncompressedData[writeIndex++] = *(dbuf);
                                dbuf++;
                                segreadposition++;
                            }
                        }

                        // -1 to -127: repeat the next byte -control + 1 times
                        else if (control <= -1 && control >= -127)
                        {
                            if (dbuf >= end) break;
                            byte repeatingPattern = *(dbuf);
                            dbuf++;
                            segreadposition++;
                            for (int cnt = 0; cnt < -control + 1; cnt++)
                            {
                                // Output past the expected size is dropped, and short input leaves
                                // the rest as zeros.
                                if (writeIndex < uncompressedData.Length)
                                    uncompressedData[writeIndex++] = repeatingPattern;
                            }
                        }
                    }
                }
            }

            return uncompressedData;
        }

        /// <summary>
        /// Do checks 
        /// </summary>
        private void ValidatePixelData()
        {
            lock (this)
            {
                try
                {
                    // Images without pixel data skip every check below.
                    if (!Exists(DicomDataset.Tag.PIXEL_DATA)) return;	// validation doesn't matter for those w/o image data

                    // handle missing bits allocated
                    int bitsAllocated = 16;
                    // A missing bits allocated is derived from bits stored and written back: 12
                    // stored gives 16, 8 stored gives 8.
                    if (!GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated))
                    {
                        int bitsStored = 16;
                        this.GetInteger(DicomDataset.Tag.BITS_STORED, ref bitsStored);
                        bitsAllocated = (bitsStored > 8) ? 16 : 8;
                        SetInteger(DicomDataset.Tag.BITS_ALLOCATED, bitsAllocated);
                    }

                    // compressed frames are stored one per value
                    int numFrames = 1;
                    // Frame count is parsed from the raw text value of NUMBER_OF_FRAMES, staying 1
                    // when absent or unparseable.
                    if (this.MyDicomFile.DataSet.Exists((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.NUMBER_OF_FRAMES))
                    {
                        Meltavex.Common.DicomData.Element elem = this.MyDicomFile.DataSet.Get((Meltavex.Common.DicomData.VrDictionary.Tags)DicomDataset.Tag.NUMBER_OF_FRAMES);
                        if (elem.VM > 0) int.TryParse((string)elem.GetValue(0), out numFrames);
                    }
                    // Compressed syntaxes hold one value per frame; uncompressed data holds all
                    // frames in one value.
                    int numStoredFrames = this.MyDicomFile.MetaData.Tsn.Compressed ? numFrames : 1;

                    this.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                    // From here bitsAllocated holds whole bytes per pixel, so 16 bits gives 2.
                    bitsAllocated = (bitsAllocated + 7) / 8;
                    string photometricInterpretation = "";
                    this.GetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, ref photometricInterpretation);
                    if (photometricInterpretation.IndexOf("MONOCHROME") < 0 && photometricInterpretation != "PALETTE COLOR")
                        bitsAllocated = 3;	// color images use three bytes per pixel

                    // palette color images need their lookup tables
                    if (photometricInterpretation == "PALETTE COLOR")
                    {
                        // Palette images need all six lookup descriptors and tables.
                        if (!Exists(DicomDataset.Tag.RED_PALETTE_COLOR_LUT_DESCRIPTOR) ||
                            !Exists(DicomDataset.Tag.GREEN_PALETTE_COLOR_LUT_DESCRIPTOR) ||
                            !Exists(DicomDataset.Tag.BLUE_PALETTE_COLOR_LUT_DESCRIPTOR) ||
                            !Exists(DicomDataset.Tag.RED_PALETTE_COLOR_LUT_DATA) ||
                            !Exists(DicomDataset.Tag.GREEN_PALETTE_COLOR_LUT_DATA) ||
                            !Exists(DicomDataset.Tag.BLUE_PALETTE_COLOR_LUT_DATA))
                            throw new Exception(Strings.DicomFile0022);
                    }

                    int width = 0, height = 0;
                    this.GetInteger(DicomDataset.Tag.ROWS, ref height);
                    this.GetInteger(DicomDataset.Tag.COLUMNS, ref width);

                    // decode RLE compressed pixel data
                    if (this._file.MetaData.Tsn == Meltavex.Common.DicomData.WellKnownTSNs.RleLossless)
                    {
                        // RLE frames are decoded and stored raw, and the syntax becomes explicit
                        // VR little endian so later steps treat the data as uncompressed.
                        for (int frameNum = 0; frameNum < numFrames; frameNum++)
                        {
                            Stream pixelStream = this.GetFrameStream(frameNum);
                            SetPixelDataBuffer(frameNum, this.DecodeRLEDataset(pixelStream, bitsAllocated, width, height));
                        }
                        this._file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.ExplicitVrLittleEndian;
                    }

                    // uncompressed pixel data must be long enough
                    if (!Compressed
                        && !_file.MetaData.Tsn.Compressed
                        && photometricInterpretation != "YBR_FULL"
                        && photometricInterpretation != "YBR_FULL_422")
                    {
                        for (int i = 0; i < numStoredFrames; i++)
                        {
                            // With one stored value, 10 frames of 512x512 at 2 bytes need 5242880
                            // bytes; split frames need 524288 each.
                            int size = numStoredFrames == 1 ? numFrames * bitsAllocated * width * height : bitsAllocated * width * height;
                            if (GetFrameStream(i).Length < size)
                                throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "Pixel data length is too short.");
                        }
                    }

                    // some images claim to be compressed when they are not
                    if (this._file.MetaData.Tsn.Compressed && GetFrameStream(0).Length >= width * height * bitsAllocated)
                    {
                        // Frame 0 at least as long as a raw frame, 524288 bytes for 512x512 at 2
                        // bytes, is taken as uncompressed.
                        this._file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.ExplicitVrLittleEndian;
                    }

                    int uncompressedsize = width * height * bitsAllocated;
                    if (photometricInterpretation == "YBR_FULL_422" && !_file.MetaData.Tsn.Compressed && GetFrameStream(0).Length < uncompressedsize)
                    {
                        // YBR_FULL_422 data shorter than 3 bytes a pixel, under 30000 bytes for
                        // 100x100, is taken as JPEG so Decompress decodes it.
                        _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.Jpeg_1;
                    }
                }
                catch (Exception e)
                {
                    // Any failure is wrapped with a resource message.
                    throw new ApplicationException(Strings.DicomFile0023, e);
                }
            }
        }

        /// <summary>
        /// Converts the private compression tags of older files into the
        /// matching transfer syntax, only the kakadu library is supported
        /// </summary>
        private void HandleEncapsulatedCompressionParams()
        {
            try
            {
                string compressionLib = null;
                // A missing COMPRESSION_LIBRARY means nothing to convert; an empty value skips
                // conversion and leaves the legacy tags.
                if (!GetString(DicomDataset.Tag.COMPRESSION_LIBRARY, ref compressionLib, true)) return;
                if (compressionLib != null && compressionLib.Length > 0)
                {
                    // Only KAKADU, in any case, is accepted; another library name throws.
                    if (compressionLib.ToUpper() != "KAKADU")
                    {
                        if (compressionLib == "JPEG2000") compressionLib = "MeltaVex 5.2 Wavelet";
                        throw new InvalidDicomImageException((uint)DicomDataset.Tag.COMPRESSION_LIBRARY, "Unsupported compression library " + compressionLib);
                    }

                    // check the compression method
                    float compressionFactor = 0;
                    GetFloat(DicomDataset.Tag.COMPRESSION_FACTOR, ref compressionFactor);
                    // A factor above 1 is lossy, so 8 marks the image lossy with ratio 8 and sets
                    // lossy JPEG 2000; a factor above 0 up to 1 sets lossless; 0 or less leaves
                    // the syntax.
                    if (compressionFactor > 0)
                    {
                        if (compressionFactor > 1)
                        {
                            // lossy images need to specify this field manually
                            // since lossless is 1, lossy is compression factor
                            SetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, "01");
                            SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, compressionFactor);
                            _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000;		// lossy
                        }
                        else
                        {
                            _file.MetaData.Tsn = Meltavex.Common.DicomData.WellKnownTSNs.JPEG2000Lossless;		// lossless
                        }
                    }

                    // we've already interpretted the important bits, so we don't need these tags anymore
                    Remove(DicomDataset.Tag.COMPRESSION_FACTOR);
                    // The legacy compression tags are removed once converted.
                    Remove(DicomDataset.Tag.COMPRESSION_VERSION);
                    Remove(DicomDataset.Tag.COMPRESSION_LIBRARY);
                    Remove(DicomDataset.Tag.COMPRESSION_LIBRARY_VERSION);
                }
            }
            catch (Exception e)
            {
                // Any failure is wrapped with a resource message.
                throw new ApplicationException(Strings.DicomFile0024, e);
            }
        }

        /// <summary>
        /// Splits multi-frame pixel data stored in a single value into one value per frame
        /// </summary>
        private void SetPixelDataEncapsulated()
        {
            lock (this)
            {
                try
                {
                    // Only multi-frame pixel data still held in one value is split; frame size is
                    // width times height times bytes per sample times samples, 65536 for 256x256
                    // at 8 bits.
                    if (_numFrames > 1 && GetElement(DicomDataset.Tag.PIXEL_DATA) != null)
                    {
                        int width = 0, height = 0, bitsAllocated = 16, samplesPerPixel = 1;
                        this.GetInteger(DicomDataset.Tag.COLUMNS, ref width);
                        this.GetInteger(DicomDataset.Tag.ROWS, ref height);
                        this.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bitsAllocated);
                        this.GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);
                        int bufferSize = width * height * ((bitsAllocated + 7) / 8 * samplesPerPixel);
                        if (!IsPixelDataEncapsulated)
                        {
                            Stream pixelStream = this.GetFrameStream(0);
                            if (pixelStream != null)
                            {
                                int numFrames = this._numFrames;
                                List<byte[]> frames = new List<byte[]>();

                                // loop and load all the frames
                                if (!Compressed)
                                {
                                    // Raw data is read as consecutive fixed-size chunks from the
                                    // start of the single stream.
                                    for (int index = 0; index < numFrames; index++)
                                    {
                                        byte[] frameContents = new byte[bufferSize];
                                        pixelStream.Read(frameContents, 0, frameContents.Length);
                                        frames.Add(frameContents);
                                    }
                                }
                                else
                                {
                                    // Compressed data starts with one 32-bit value per frame, each
                                    // read as that frame's byte count for the reads that follow.
                                    BinaryReader br = new BinaryReader(pixelStream);

                                    uint[] offsets = new uint[numFrames];
                                    for (int index = 0; index < numFrames; index++)
                                        offsets[index] = br.ReadUInt32();

                                    for (int index = 0; index < numFrames; index++)
                                    {
                                        byte[] frameContents = br.ReadBytes((int)offsets[index]);
                                        frames.Add(frameContents);
                                    }
                                }

                                // assign to the pixelData tag
                                this.Remove(DicomDataset.Tag.PIXEL_DATA);
                                int index2 = 0;
                                foreach (byte[] frame in frames)
                                {
                                    SetPixelDataBuffer(index2, frame);
                                    index2++;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException(Strings.DicomFile0025, e);
                }
            }
        }

        /// <summary>
        /// Swaps the blue and red bytes of every pixel of uncompressed frames
        /// </summary>
        private unsafe void ConvertBGRToRGB()
        {
            lock (this)
            {
                if (this.Compressed) return;
                int NumFrames = 1;
                int rows = 0, cols = 0;
                this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref NumFrames);
                this.GetInteger(DicomDataset.Tag.ROWS, ref rows);
                this.GetInteger(DicomDataset.Tag.COLUMNS, ref cols);
                // Columns are counted in bytes, three per pixel.
                cols *= 3;								// three bytes per pixel
                for (int i = 0; i < NumFrames; i++)
                {
                    byte[] buf = this.GetPixelDataBuffer(i, true);
                    fixed (byte* pBuf = buf)
                    {
                        for (int row = 0; row < rows; row++)
                        {
                            for (int col = 0; col < cols; col += 3)
                            {
                                int index = row * cols + col;
                                // The first and third bytes of each pixel are swapped in a copy,
                                // which then replaces the frame.
                                byte blue = pBuf[index];
                                pBuf[index] = pBuf[index + 2];
                                pBuf[index + 2] = blue;
                            }
                        }
                    }

                    SetPixelDataBuffer(i, buf);						// rewrite pixel data
                }
                SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
            }
        }

        /// <summary>
        /// Converts uncompressed YBR_FULL pixel data to RGB
        /// </summary>
        private unsafe void ConvertYBR_FULLToRGB()
        {
            lock (this)
            {
                // Works only on uncompressed data; each frame copy must hold three bytes for every
                // pixel.
                if (this.Compressed) return;
                int NumFrames = 1;
                int rows = 0, cols = 0;
                this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref NumFrames);
                this.GetInteger(DicomDataset.Tag.ROWS, ref rows);
                this.GetInteger(DicomDataset.Tag.COLUMNS, ref cols);
                cols *= 3;
                for (int i = 0; i < NumFrames; i++)
                {
                    byte[] buf = this.GetPixelDataBuffer(i, true);
                    if (buf.Length < rows * cols)
                        throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "Invalid YBR_FULL image: not enough pixel data.");
                    fixed (byte* pBuf = buf)
                    {
                        for (int row = 0; row < rows; row++)
                        {
                            for (int col = 0; col < cols; col += 3)
                            {
                                int index = row * cols + col;
                                byte red, green, blue;
                                // Each Y, Cb, Cr triple is replaced in place with its red, green
                                // and blue bytes.
                                YUVtoRGB(pBuf[index], pBuf[index + 1], pBuf[index + 2], out red, out green, out blue);
                                pBuf[index] = red;
                                pBuf[index + 1] = green;
                                pBuf[index + 2] = blue;
                            }
                        }
                    }

                    SetPixelDataBuffer(i, buf);						// rewrite pixel data
                }
                // After conversion the image is labelled RGB with interleaved samples.
                SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                SetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, 0);
            }
        }

        /// <summary>
        /// Converts uncompressed YBR_FULL_422 pixel data to RGB. ValidatePixelData takes such data
        /// shorter than three bytes a pixel for JPEG, so what gets here holds Y, Cb and Cr for every
        /// pixel, as YBR_FULL does
        /// </summary>
        private void ConvertYBR_FULL_422ToRGB()
        {
            ConvertYBR_FULLToRGB();
        }

        /// <summary>
        /// Interleaves uncompressed color pixel data stored by plane (planar configuration 1)
        /// into color-by-pixel order (planar configuration 0)
        /// </summary>
        private void NormalizeColorPixelData()
        {
            lock (this)
            {
                // Works only on uncompressed data with planar configuration 1.
                if (this.Compressed) return;
                int planarConfiguration = 0;
                this.GetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, ref planarConfiguration);
                if (planarConfiguration != 1) return;
                int NumFrames = 1;
                int rows = 0, cols = 0;
                this.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref NumFrames);
                this.GetInteger(DicomDataset.Tag.ROWS, ref rows);
                this.GetInteger(DicomDataset.Tag.COLUMNS, ref cols);
                int planeSize = rows * cols;
                for (int i = 0; i < NumFrames; i++)
                {
                    byte[] buf = this.GetPixelDataBuffer(i, true);
                    if (buf.Length < planeSize * 3)
                        throw new InvalidDicomImageException((uint)DicomDataset.Tag.PIXEL_DATA, "Invalid color image: not enough pixel data.");
                    byte[] interleaved = new byte[planeSize * 3];
                    // A 2x2 image stored RRRR GGGG BBBB becomes RGB RGB RGB RGB.
                    for (int pixel = 0; pixel < planeSize; pixel++)
                    {
                        interleaved[pixel * 3] = buf[pixel];
                        interleaved[pixel * 3 + 1] = buf[planeSize + pixel];
                        interleaved[pixel * 3 + 2] = buf[2 * planeSize + pixel];
                    }

                    SetPixelDataBuffer(i, interleaved);				// rewrite pixel data
                }
                // Marks the data as interleaved so later steps treat it as color-by-pixel.
                SetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, 0);
            }
        }
        #endregion

        /// <summary>
        /// Writes the pixel data of a frame to a file in the unloaded data directory.
        /// </summary>
        /// <param name="stream">Pixel data of the frame.</param>
        /// <param name="frameNum">Frame number.</param>
        /// <returns>Stream of the written file, positioned at the start.</returns>
        private FileStream PixelDataStreamToFile(MemoryStream stream, int frameNum)
        {
            FileStream fs = null;
            // The name joins the series UID, image UID and frame number, so writing the same frame
            // again replaces its file.
            string fileName = Path.Combine(UnloadedDataDirectory, string.Format("{0}.{1}.{2}.{3}", Series.UID, Image.UID, frameNum, "pixeldata"));
            Directory.CreateDirectory(UnloadedDataDirectory);
            try
            {
                fs = File.Create(fileName);
                stream.WriteTo(fs);
                fs.Position = 0;
            }
            catch (Exception e)
            {
                // On failure the partly written file is closed and deleted before the exception is
                // rethrown; on success the open stream is returned, and Close and
                // SetPixelDataStream delete such files when they drop the frame.
                if (fs != null) fs.Close();
                File.Delete(fileName);
                throw e;
            }

            return fs;
        }

        /// <summary>
        /// Carries the offending tag number and a description of the problem beside the message.
        /// </summary>
        [Serializable]
        public class InvalidDicomImageException : ApplicationException, System.Runtime.Serialization.ISerializable
        {
            private uint m_offendingElement;
            private string m_offense;

            public InvalidDicomImageException(string msg, Exception inner) : base (msg, inner)
            {
                // Wrapping another InvalidDicomImageException copies its tag and description, so
                // Open's outer wraps still expose them.
                InvalidDicomImageException idie = inner as InvalidDicomImageException;
                if (idie != null)
                {
                    this.m_offendingElement = idie.OffendingElement;
                    this.m_offense = idie.Offense;
                }
            }

            public InvalidDicomImageException(uint offendingElement, string offense)
                : this (offendingElement, offense, null)
            {
            }

            public InvalidDicomImageException(uint offendingElement, string offense, Exception inner)
                : base (string.Format(Strings.DicomFile0001, offendingElement, offense), inner)
            {
                this.m_offendingElement = offendingElement;
                this.m_offense = offense;
            }

            protected InvalidDicomImageException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context)
            {
                // Reads the two fields under the same keys GetObjectData writes.
                this.m_offendingElement = info.GetUInt32("OffendingElement");
                this.m_offense = info.GetString("Offense");
            }

            void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
                // Keys here must match those read by the serialization constructor.
                info.AddValue("OffendingElement", this.m_offendingElement);
                info.AddValue("Offense", this.m_offense);
            }

            public string Offense
            {
                get
                {
                    return this.m_offense;
                }
            }

            public uint OffendingElement
            {
                get
                {
                    return this.m_offendingElement;
                }
            }
        }

        [Serializable]
        public class MissingRequiredDicomElementException : InvalidDicomImageException
        {
            /// <summary>
            /// The description is a resource format filled with the missing tag number.
            /// </summary>
            public MissingRequiredDicomElementException(uint offendingElement)
                : base (offendingElement, string.Format(Strings.DicomFile0020, offendingElement))
            {
            }
        }

        /// <summary>
        /// Sorts tags by their numeric value
        /// </summary>
        private class TagComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Items must be boxed DicomDataset.Tag values; tags compare as unsigned numbers,
                // so 0x7FE00010 sorts after 0x00080016.
                uint first = (uint)(DicomDataset.Tag)x;
                uint second = (uint)(DicomDataset.Tag)y;
                return first.CompareTo(second);
            }
        }

        /// <summary>
        /// converts YUV to RGB
        /// </summary>
        private static void YUVtoRGB(byte Y, byte Cb, byte Cr, out byte R, out byte G, out byte B)
        {
            // Full-range conversion with chroma centered at 128: Y 100, Cb 128, Cr 200 gives about
            // 200.9, 48.6 and 100, stored as 200, 48 and 100.
            double r = Y + 1.402 * (Cr - 128);
            double g = Y - 0.34414 * (Cb - 128) - 0.71414 * (Cr - 128);
            double b = Y + 1.772 * (Cb - 128);
            // Results are clamped to 0 to 255, and the byte casts truncate fractions.
            if (r < 0) r = 0;
            else if (r > 255) r = 255;
            if (g < 0) g = 0;
            else if (g > 255) g = 255;
            if (b < 0) b = 0;
            else if (b > 255) b = 255;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        /// <summary>
        /// Creates a temporary file name
        /// </summary>
        public static string CreateTempFileName(string extension)
        {
            DateTime time = DateTime.Now;
            // Combines the time to ten-thousandths of a second, the thread's hash code, a random
            // number below 999 and the extension through a resource format.
            return string.Format(Strings.DicomFile0026, time.ToString("MM-dd-yy, HH-mm-ss-ffff"), System.Threading.Thread.CurrentThread.GetHashCode(), tempFileGenerator.Next(999), extension);
        }
    }
}
