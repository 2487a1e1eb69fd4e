/*
 * Manages the pixel frames of one DICOM file through two stores: the encoded values of the
 * dataset's PixelData element and an in-memory list of decoded frames indexed by frame number.
 * Reads decode on demand through a codec shared by all instances and fill the list. Writes either
 * re-encode into the element or only update the list, and `Compress` later pushes list entries
 * back into the element. The instance subscribes to the dataset's value-change event, so any
 * change to PixelData clears that frame's list slot and raises `FrameChanged`, unless a bulk
 * rewrite has switched this off. The list object also serves as the lock for most dataset access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Imaging.Filters;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Common.DicomImaging.Codecs;

using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomImaging
{
    public sealed class DicomFilePixelData : Model
    {
        /// <summary>
        /// Created once in the static constructor and shared by every instance for all encode and
        /// decode calls.
        /// </summary>
        private static IDicomDataCodec dataCodec;
        private static DicomFileRepairService repairService;

        private static IDicomDataCodec DataCodec
        {
            get { return dataCodec; }
            set { dataCodec = value; }
        }

        private static DicomFileRepairService RepairService
        {
            get { return repairService; }
            set { repairService = value; }
        }

        /// <summary>
        /// Runs once per type, before first use, so `DataCodec` is set before any instance can
        /// encode or decode.
        /// </summary>
        static DicomFilePixelData()
        {
            DicomDataCodecFactory codecFactory = new DicomDataCodecFactory();
            DataCodec = codecFactory.CreateClass(2145386512);
        }

        private DicomFile dicomFile;
        /// <summary>
        /// Stored as given; no member shown here reads it.
        /// </summary>
        private IObjectMemoryManager<PixelDataStream> memoryManager;
        /// <summary>
        /// While true, PixelData changes made by this class's own bulk writes neither clear list
        /// slots through the handler nor raise `FrameChanged`.
        /// </summary>
        private bool disableFrameChangedEvent;

        private DicomFile DicomFile
        {
            get { return dicomFile; }
            set { dicomFile = value; }
        }

        private IObjectMemoryManager<PixelDataStream> MemoryManager
        {
            get { return memoryManager; }
            set { memoryManager = value; }
        }

        private bool DisableFrameChangedEvent
        {
            get { return disableFrameChangedEvent; }
            set { disableFrameChangedEvent = value; }
        }

        /// <summary>
        /// Subscribing here is what keeps the decoded list consistent with outside edits; `Dispose`
        /// removes the subscription.
        /// </summary>
        public DicomFilePixelData(DicomFile df, IObjectMemoryManager<PixelDataStream> memoryManager)
        {
            if (df == null) { throw new ArgumentNullException("df"); }

            DicomFile = df;
            DicomFile.DataSet.ElementValueChanged += DicomFileElementValueChangedHandler;

            MemoryManager = memoryManager;
        }

        /// <summary>
        /// Built fresh from the current dataset and transfer syntax on each read, so it follows
        /// later edits to either.
        /// </summary>
        public PixelDataInfo NativePixelDataInfoFormat
        {
            get { return new PixelDataInfo(new ImagePixelModuleIOD(DicomFile.DataSet), DicomFile.MetaData.Tsn); }
        }

        /// <summary>
        /// Returns 0 when the dataset has no PixelData element; otherwise the NumberOfFrames value,
        /// or the element's value count when that tag is absent.
        /// </summary>
        public uint NumberOfFrames
        {
            get
            {
                uint numOfFrames = 0;
                lock (DicomFile)
                {
                    Element pixElement = DicomFile.DataSet.Get(Tags.PixelData);
                    if (pixElement != null)
                    {
                        Element numOfFramesElement = DicomFile.DataSet.Get(Tags.NumberOfFrames);
                        if (numOfFramesElement == null)
                        {
                            numOfFrames = (uint)pixElement.VM;
                        }
                        else
                        {
                            numOfFrames = (uint)(uint)numOfFramesElement.GetValue(0);
                        }
                    }
                }
                return numOfFrames;
            }
            // Called only after a write leaves PixelData with more than one value; creates the
            // NumberOfFrames element if missing before storing the count.
            private set
            {
                Element numOfFramesElement = DicomFile.DataSet.Get(Tags.NumberOfFrames);
                if (numOfFramesElement == null)
                {
                    numOfFramesElement = new Element(Tags.NumberOfFrames, VR.IS, 0);
                    DicomFile.DataSet.Add(numOfFramesElement);
                }
                numOfFramesElement.SetValue(0, value);

                OnPropertyChanged("NumberOfFrames");
            }
        }

        /// <summary>
        /// Setting a syntax whose string form equals the current one does nothing and raises no
        /// change notification.
        /// </summary>
        public TransferSyntax TransferSyntax
        {
            get { return DicomFile.MetaData.Tsn; }
            set
             {
                 if (!String.Equals(value.ToString(), DicomFile.MetaData.Tsn.ToString()))
                 {
                     SetTransferSyntax(value);
                    OnPropertyChanged("TransferSyntax");
                 }
             }
        }

        public void Compress()
        {
            Compress(0);
        }

        /// <summary>
        /// The bound covers both stores, so a frame present only in the decoded list is still
        /// written. For example, with 2 stored frames and 3 list entries, frames 0 to 2 are
        /// encoded.
        /// </summary>
        public void Compress(float ratio)
        {
            for (uint i = 0; i < Math.Max((long)NumberOfFrames, PixelDataBufferCache.Count); i++)
            {
                PixelDataStream compressedData = GetCompressedFrame(i, ratio);

                // Suppresses the handler for this write, so the event does not fire for the frame.
                DisableFrameChangedEvent = true;
                SetPixelDataArrayElementValue(i, compressedData);
                DisableFrameChangedEvent = false;
            }
        }

        /// <summary>
        /// Clearing first throws away any frames set through `SetUncompressedFrame` but not yet
        /// compressed, then every stored frame is decoded again.
        /// </summary>
        public void Decompress()
        {
            try
            {
                lock (PixelDataBufferCache)
                {
                    PixelDataBufferCache.Clear();
                }

                for (uint i = 0; i < NumberOfFrames; i++)
                {
                    SetPixelDataCacheElementValue(i, GetUncompressedFrameInternal(i));
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error decompressing image frame. Any frames decompressed prior to the exception are still available.", ex);
            }
        }

        /// <summary>
        /// Returns the stored, possibly encoded, value of one frame wrapped with the current pixel
        /// format, or null when there is no PixelData element.
        /// </summary>
        public PixelDataStream GetNativeFrame(uint frame)
        {
            PixelDataStream pixelData = null;
            lock (PixelDataBufferCache)
            {
                Element value = DicomFile.DataSet.Get(Tags.PixelData);
                if (value != null)
                {
                    pixelData = new PixelDataStream(value.GetValue((int)frame) as Stream,
                                                                       new PixelDataInfo(new ImagePixelModuleIOD(DicomFile.DataSet),
                                                                                         DicomFile.MetaData.Tsn));
                }
            }
            return pixelData;
        }

        /// <summary>
        /// Decodes the frame only on a cache miss: an index past the list end or a slot that was
        /// cleared. Later calls return the same list entry.
        /// </summary>
        public PixelDataStream GetUncompressedFrame(uint frame)
        {
            lock (PixelDataBufferCache)
            {
                if (frame >= PixelDataBufferCache.Count || PixelDataBufferCache[(int)frame] == null)
                {
                    SetPixelDataCacheElementValue(frame, GetUncompressedFrameInternal(frame));
                }

                return PixelDataBufferCache[(int)frame];
            }
        }

        /// <summary>
        /// Stores a frame into the dataset. Input already in the native format is kept as is;
        /// otherwise it is converted to the native layout and encoded with the file's current
        /// transfer syntax.
        /// </summary>
        public void SetNativeFrame(uint frame, PixelDataStream pixelData)
        {
            PixelDataStream nativeData = null;
            if (NativePixelDataInfoFormat == pixelData.PixelDataInfo)
            {
                nativeData = pixelData;
            }
            else
            {
                nativeData = Encode(GetUncompressedNativeData(pixelData), DicomFile.MetaData.Tsn, 0);
            }

            lock (PixelDataBufferCache)
            {
                // A dataset without pixel data gets an empty PixelData element first, because the
                // element write below requires it to exist.
                if (DicomFile.DataSet.Get(Tags.PixelData) == null)
                {
                    CreateNativePixelDataElement(NativePixelDataInfoFormat);
                }
            }

            SetPixelDataArrayElementValue(frame, nativeData);
        }

        /// <summary>
        /// Only width and height are checked, and the frame goes to the decoded list alone; the
        /// dataset is unchanged until `Compress` encodes list entries.
        /// </summary>
        public void SetUncompressedFrame(uint frame, PixelDataStream pixelData)
        {
            PixelDataInfo pixelDataInfo = NativePixelDataInfoFormat;
            if (pixelData.PixelDataInfo.Columns != pixelDataInfo.Columns || pixelData.PixelDataInfo.Rows != pixelDataInfo.Rows)
            {
                throw new InvalidOperationException("Inconsistant image size. Image must have same width & height as what is defined for native pixel data.");
            }

            SetPixelDataCacheElementValue(frame, pixelData);
        }

        /// <summary>
        /// Treats the bytes as decoded pixels described by the file's current pixel module.
        /// </summary>
        public void SetFrame(uint frame, byte[] pixelData)
        {
            PixelDataInfo pixelDataInfo = new PixelDataInfo(new ImagePixelModuleIOD(DicomFile.DataSet), DicomFile.MetaData.Tsn);
            SetUncompressedFrame(frame, new PixelDataStream(pixelData, pixelDataInfo));
        }

        /// <summary>
        /// Treats the bytes as already in the file's current transfer syntax and stores them into
        /// the dataset.
        /// </summary>
        public void SetEncapsulatedFrame(uint frame, byte[] pixelData)
        {
            PixelDataInfo pixelDataInfo = new PixelDataInfo(new ImagePixelModuleIOD(DicomFile.DataSet), DicomFile.MetaData.Tsn);
            SetNativeFrame(frame, new PixelDataStream(pixelData, pixelDataInfo));
        }

        public void SetEncapsulatedFrame(uint frame, Stream pixelData)
        {
            PixelDataInfo pixelDataInfo = new PixelDataInfo(new ImagePixelModuleIOD(DicomFile.DataSet), DicomFile.MetaData.Tsn);
            SetNativeFrame(frame, new PixelDataStream(pixelData, pixelDataInfo));
        }

        /// <summary>
        /// Allocates an array of the stream's `Length` and fills it with one `Read` call.
        /// </summary>
        public static byte[] ClonePixelDataAsByteArray(PixelDataStream pixelData)
        {
            if (pixelData == null) { throw new ArgumentNullException("pixelData"); }

            byte[] rawData = new byte[pixelData.Length];
            pixelData.Read(rawData, 0, rawData.Length);

            return rawData;
        }

        /// <summary>
        /// Returns the argument itself; no copy is made.
        /// </summary>
        public static Stream GetPixelDataAsStream(PixelDataStream pixelData)
        {
            if (pixelData == null) { throw new ArgumentNullException("pixelData"); }
            return pixelData;
        }

        /// <summary>
        /// Returns the stream's internal buffer when `GetBuffer` succeeds, so no copy is made; if
        /// it throws, the exception is logged and the data is copied.
        /// </summary>
        public static byte[] GetPixelDataAsByteArray(PixelDataStream pixelData)
        {
            if (pixelData == null) { throw new ArgumentNullException("pixelData"); }

            byte[] rawData = null;
            bool copyNeeded = true;
            try
            {
                rawData = pixelData.GetBuffer();
                copyNeeded = false;
            }
            catch
            {
                Trace.WriteLine("MemoryStream not created in a manner that allows access to GetBuffer.");
            }

            if (copyNeeded)
            {
                rawData = ClonePixelDataAsByteArray(pixelData);
            }

            return rawData;
        }

        /// <summary>
        /// Raised for outside PixelData changes, with the changed frame index as the value index.
        /// </summary>
        public event EventHandler<ElementValueChangedEventArgs> FrameChanged;

        #region private methods

        /// <summary>
        /// Created on first access; after `Dispose` sets it to null, the next access yields a new
        /// empty list.
        /// </summary>
        private List<PixelDataStream> PixelDataBufferCache
        {
            get
            {
                if (pixelData == null)
                {
                    pixelData = new List<PixelDataStream>();
                }
                return pixelData;
            }
        }
        /// <summary>
        /// Index is the frame number; a null slot means the frame has not been decoded yet or was
        /// invalidated by a PixelData change.
        /// </summary>
        private List<PixelDataStream> pixelData;

        private void RaiseFrameChanged(uint frame)
        {
            this.DispatchEvent<ElementValueChangedEventArgs>(FrameChanged, new ElementValueChangedEventArgs((int)frame, Tags.PixelData));
        }

        /// <summary>
        /// Only PixelData changes matter: the matching list slot is cleared before listeners are
        /// told, so a listener that reads the frame gets a fresh decode.
        /// </summary>
        private void DicomFileElementValueChangedHandler(object sender, ElementValueChangedEventArgs e)
        {
            if (!DisableFrameChangedEvent)
            {
                Tags tag = e.ElementTag;
                if (tag == Tags.PixelData)
                {
                    ApplyPixelDataCacheChangedFilter((uint)e.ValueIndex);
                    RaiseFrameChanged((uint)e.ValueIndex);
                }
            }
        }

        /// <summary>
        /// Unsubscribing removes the dataset's reference to this object through the handler;
        /// `DicomFile` is null afterwards, so members that use it cannot run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (pixelData != null)
                {
                    pixelData.Clear();
                    pixelData = null;
                }

                DicomFile.DataSet.ElementValueChanged -= DicomFileElementValueChangedHandler;
                DicomFile = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses OB when BitsAllocated is 8 or less, else OW; the element starts with no frame
        /// values.
        /// </summary>
        private Element CreateNativePixelDataElement(PixelDataInfo pdi)
        {
            VR dataRep = pdi.BitsAllocated <= 8 ? VR.OB : VR.OW;
            Element pixelData = new Element(Tags.PixelData, dataRep);

            lock (PixelDataBufferCache)
            {
                DicomFile.DataSet.Add(pixelData);
            }
            return pixelData;
        }

        /// <summary>
        /// Runs after every frame write with the file's current syntax and sets
        /// LossyImageCompression to "01" for the listed syntaxes.
        /// </summary>
        private void CheckForJpegCommonError(TransferSyntax tsn)
        {
            if (
                tsn == WellKnownTSNs.Jpeg_1 ||
                tsn == WellKnownTSNs.Jpeg_10_12 ||
                tsn == WellKnownTSNs.Jpeg_11_13 ||
                tsn == WellKnownTSNs.Jpeg_14 ||
                tsn == WellKnownTSNs.Jpeg_14_1 ||
                tsn == WellKnownTSNs.Jpeg_15 ||
                 tsn == WellKnownTSNs.Jpeg_16_18 ||
                 tsn == WellKnownTSNs.Jpeg_17_19 ||
                 tsn == WellKnownTSNs.Jpeg_2_4 ||
                 tsn == WellKnownTSNs.Jpeg_20_22 ||
                 tsn == WellKnownTSNs.Jpeg_21_23 ||
                 tsn == WellKnownTSNs.Jpeg_24_26 ||
                 tsn == WellKnownTSNs.Jpeg_25_27 ||
                 tsn == WellKnownTSNs.Jpeg_28 ||
                 tsn == WellKnownTSNs.Jpeg_29 ||
                 tsn == WellKnownTSNs.Jpeg_3_5 ||
                 tsn == WellKnownTSNs.Jpeg_6_8 ||
                 tsn == WellKnownTSNs.Jpeg_7_9 ||
                 tsn == WellKnownTSNs.Jpeg_Lossy ||
                 tsn == WellKnownTSNs.JPEG2000 ||
                 tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompression ||
                 tsn == WellKnownTSNs.MPEG2)
            {
                //adding this so that when we create the compressed pixel
                //data, it will mark the image as JPEG lossy. this
                //is a common mistake that we never seem to catch.
                Element lossyCompressoned = DicomFile.DataSet.Get(Tags.LossyImageCompression);
                // An absent element is created empty, and an empty one gets a placeholder value,
                // so index 0 exists for `SetValue`.
                if (lossyCompressoned == null)
                {
                    lossyCompressoned = new Element(Tags.LossyImageCompression, VR.CS);
                    DicomFile.DataSet.Add(lossyCompressoned);
                }
                if (lossyCompressoned.VM == 0)
                {
                    lossyCompressoned.Add("");
                }
                lossyCompressoned.SetValue(0, "01");
            }
        }

        /// <summary>
        /// Codec failures are rethrown wrapped in `ApplicationException`; a codec result that is
        /// not a `PixelDataStream` comes back as null.
        /// </summary>
        private PixelDataStream Encode(PixelDataStream uncompressedData, TransferSyntax tsn, float ratio)
        {
            try
            {
                lock (PixelDataBufferCache)
                {
                    return DataCodec.Encode(uncompressedData, new PixelDataEncoderIOD(DicomFile.DataSet, tsn, ratio)) as PixelDataStream;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to compress image.", ex);
            }
        }

        /// <summary>
        /// Returns the input unchanged when its format already matches the native one. Otherwise it
        /// rewrites the input into the layout the dataset's pixel module describes, first
        /// converting a stream already in a native DICOM layout back to plain pixels.
        /// </summary>
        private PixelDataStream GetUncompressedNativeData(PixelDataStream pixelData)
        {
            PixelDataStream data = pixelData;
            try
            {
                if (NativePixelDataInfoFormat != pixelData.PixelDataInfo)
                {
                    if (pixelData.IsUncompressedNativeDicomStream)
                    {
                        pixelData = DicomPixelDataConverter.PixelStreamFromUncompressedNativeDicomPixelStream(pixelData, null);
                    }
                    data = DicomPixelDataConverter.PixelStreamToUncompressedNativeDicomPixelStream(new ImagePixelModuleIOD(DicomFile.DataSet), pixelData);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to create native Dicom pixel data from existing stream.", ex);
            }
            return data;
        }

        /// <summary>
        /// Prefers the decoded-list entry so that edits made through `SetUncompressedFrame` reach
        /// the dataset; otherwise it decodes the stored frame. The result is encoded with the
        /// current syntax and the given ratio.
        /// </summary>
        private PixelDataStream GetCompressedFrame(uint frame, float ratio)
        {
            PixelDataStream nativeData = null;
            if (frame < PixelDataBufferCache.Count && PixelDataBufferCache[(int)frame] != null)
            {
                nativeData = GetUncompressedNativeData(PixelDataBufferCache[(int)frame]);
            }
            else
            {
                nativeData = GetDecompressedFrame(frame);
            }
            return Encode(nativeData, DicomFile.MetaData.Tsn, ratio);
        }

        /// <summary>
        /// Decodes the stored frame, then converts it out of the native DICOM layout with filters
        /// bound to this file. A null decode result gives null, and that null is what gets cached.
        /// </summary>
        private PixelDataStream GetUncompressedFrameInternal(uint frame)
        {
            PixelDataStream data = null;

            try
            {
                PixelDataStream pixelData = GetDecompressedFrame(frame);
                if (pixelData != null)
                {
                    PixelDataFilters filters = new PixelDataFilters() { Dataset = DicomFile };
                    data = DicomPixelDataConverter.PixelStreamFromUncompressedNativeDicomPixelStream(pixelData, filters);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Unable to decompress image frame: {0}", frame), ex);
            }
            return data;
        }

        /// <summary>
        /// The frame index and the dataset go to the codec; the transfer syntax in effect is
        /// whatever the file's metadata holds at call time.
        /// </summary>
        private PixelDataStream GetDecompressedFrame(uint frame)
        {
            try
            {
                return DataCodec.Decode(DicomFile, new PixelDataDecoderIOD(DicomFile.DataSet, (int)frame)) as PixelDataStream;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Unable to decompress image frame: {0}", frame), ex);
            }
        }

        /// <summary>
        /// Clears the slot rather than removing it, so the indices of later frames stay the same.
        /// </summary>
        private void ApplyPixelDataCacheChangedFilter(uint frame)
        {
            lock (PixelDataBufferCache)
            {
                if (frame < PixelDataBufferCache.Count)
                {
                    PixelDataBufferCache[(int)frame] = null;
                }
            }
        }

        /// <summary>
        /// Requires an existing PixelData element. Missing indices are padded with null values: for
        /// example, with 1 value and frame 3, indices 1 to 3 are added, and the frame count is set
        /// to 4.
        /// </summary>
        private void SetPixelDataArrayElementValue(uint frame, PixelDataStream pixelData)
        {
            Element pixElement = DicomFile.DataSet.Get(Tags.PixelData);
            if (frame >= pixElement.VM)
            {
                for (int i = pixElement.VM; i <= frame; i++)
                {
                    pixElement.Add(null);
                }
            }
            // Clears the list slot directly as well, because the handler skips this step while
            // events are disabled.
            ApplyPixelDataCacheChangedFilter(frame);
            pixElement.SetValue((int)frame, pixelData);
            // A single stored value leaves NumberOfFrames untouched, so the tag is never added for
            // one-frame data.
            if (pixElement.VM > 1)
            {
                NumberOfFrames = (uint)pixElement.VM;
            }

            CheckForJpegCommonError(DicomFile.MetaData.Tsn);
        }

        /// <summary>
        /// Pads the list with nulls up to the frame: with 2 entries and frame 4, slots 2 to 4 are
        /// added, and then slot 4 is set.
        /// </summary>
        private void SetPixelDataCacheElementValue(uint frame, PixelDataStream pixelData)
        {
            lock (PixelDataBufferCache)
            {
                if (frame >= PixelDataBufferCache.Count)
                {
                    for (int i = PixelDataBufferCache.Count; i <= frame; i++)
                    {
                        PixelDataBufferCache.Add(null);
                    }
                }

                PixelDataBufferCache[(int)frame] = pixelData;
            }
        }

        /// <summary>
        /// Each frame is decoded while the metadata still names the old syntax and re-encoded to
        /// the new one. The metadata switches only after every frame is stored, because decoding
        /// under the new name would misread frames still in the old form.
        /// </summary>
        private void SetTransferSyntax(TransferSyntax tsn)
        {
            DisableFrameChangedEvent = true;
            for (uint i = 0; i < NumberOfFrames; i++)
            {
                SetPixelDataArrayElementValue(i, Encode(GetDecompressedFrame(i), tsn, 0));
            }
            DisableFrameChangedEvent = false;

            lock (PixelDataBufferCache)
            {
                DicomFile.MetaData.Tsn = tsn;
            }
        }

        #endregion
    }
}
