/*
 * Wraps one loaded DICOM image document in a view model that reads display and geometry values
 * from its dataset, tracks the views drawn from it, and reacts to pixel data streamed in after the
 * first load. The constructor adds each instance to a shared static registry and wires it to the
 * document's events. TryClose takes it back out, but only once no views remain. When the document
 * is still streaming, each arriving frame replaces that frame's compressed data, and the recorded
 * flips and rotations are replayed on it. When streaming ends, the compression bookkeeping is
 * settled and every frame is announced as changed. Almost every dataset read is guarded by the
 * model's LoadException, so a failed load yields empty, zero or -1 values instead of touching the
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
    {
        /// <summary>
        /// Backing field for OrientationManager, which keeps rotation and flip state against the
        /// SOP Common module of the dataset; the orientation members use the property, not this
        /// field.
        /// </summary>
        private IOrientationManager _orientationManager;

        /// <summary>
        /// Process-wide registry of constructed view models, starting with room for 0x64 (100)
        /// entries. The model constructor adds to it and TryClose removes from it, each under a
        /// lock on the list itself. The parameterless constructor never registers.
        /// </summary>
        private static List<ImageDicomFileDocumentViewModel> LoadedImages =
            new List<ImageDicomFileDocumentViewModel>(0x64);

        /// <summary>
        /// Unit normals of the three standard planes, each built as the cross product of two axis
        /// vectors. With a right-handed cross product these come out as (0,0,1), (1,0,0) and
        /// (0,-1,0), in the order named by the inline comments.
        /// </summary>
        private static Vector3D[] PLANE_NORMALS =
        {
            // Transverse
            (new Vector3D(1.0f, 0.0f, 0.0f)).Cross(new Vector3D(0.0f, 1.0f, 0.0f)),
            // Sagittal
            (new Vector3D(0.0f, 1.0f, 0.0f)).Cross(new Vector3D(0.0f, 0.0f, 1.0f)),
            // Coronal
            (new Vector3D(1.0f, 0.0f, 0.0f)).Cross(new Vector3D(0.0f, 0.0f, 1.0f))
        };

        private float _intercept;
        private int _pixelRepresentation;
        private int _venc;
        private float _pixelSpacingX;
        private float _pixelSpacingY;
        private int _width;
        private int _height;
        private float _nrPixelSpacingX;
        private float _nrPixelSpacingY;
        /// <summary>
        /// Rescale slope defaults to 1 so that an image without a slope value leaves stored pixel
        /// values unscaled.
        /// </summary>
        private float _slope = 1f;
        private string _modality;
        private string _frameOfRefUID = "";
        private float _sliceLocation;
        private float _sliceThickness;
        private Vector3D _patientPos;
        private Vector3D _orientationX;
        private Vector3D _orientationY;
        private Plane _plane = Plane.Unknown;
        private List<Overlay> _overlays = new List<Overlay>(10);
        private int _windowWidth = 65;
        private int _windowCenter = 30;
        private string _imageLaterality = "";
        private bool _isColorImage;
        private string _viewPosition = "";

        /// <summary>
        /// Decoded pixel data, one entry per frame, indexed by zero-based frame number;
        /// OnModelNewPixelDataAvailable indexes it with the streamed frame number.
        /// </summary>
        private List<PixelData> _frames = new List<PixelData>();
        /// <summary>
        /// Set while the datasource streams images and cleared when streaming stops, so compressed
        /// frames are retained only while more may still arrive.
        /// </summary>
        private bool _keepCompressedData;
        private List<byte[]> _compressedPixelData;
        private List<DicomImageView> _views = new List<DicomImageView>();
        private List<RegionalCalibration> _regions = new List<RegionalCalibration>();
        private Rectangle _rect;

        private List<int> _dirtyFrames;
        protected System.Exception _loadException;
        private DateTime _lastWriteTime = DateTime.MinValue;
        private byte[] _numExtraChunks;
        private string _originalSeriesUID = "";
        /// <summary>
        /// Ordered record of flips and rotations already applied to the pixels; streamed frames
        /// replay it in the same order so late frames match earlier ones.
        /// </summary>
        private List<PixelDataOperationEntry> _operationHistory = new List<PixelDataOperationEntry>();
        private bool _isOrientedProne;
        protected int _numFrames;
        protected float _compressionRatio = 1f;
        protected int _compressionVersion;
        private Exception InitRegionsException;
        /// <summary>
        /// Separate lock objects: DisposeLock serialises disposal with the model event handlers,
        /// apart from the lock(this) used around frame buffer edits.
        /// </summary>
        private object _dataLock = new object();
        private bool _pixelDataChanged;
        private bool _paletteColor;
        private bool _fixPlanarDataForStreamedImage;
        private Element _element;
        private const string DicomValueDelimiter = "\\";

        private object DisposeLock = new object();
        private static readonly CultureInfo ForceEnUsCultureInfo = new CultureInfo("en-US", false);
        private static string DecompressionUtilityFilename = "";
        private static Random Rand = new Random();
        public const byte LosslessLimit = 4;
        private const int JPEGQualityMax = 100;
        public const byte LayerLimit = 10;

        public static string UnloadedDataDirectory;
        public static readonly List<char> InvalidChars = new List<char>();

        /// <summary>
        /// Dataset-level identifying tags: study, series, SOP class and instance UIDs, study date
        /// and patient ID.
        /// </summary>
        Tag[] _requiredDatasetTags = new Tag[] 
        {
            Tag.STUDY_INSTANCE_UID,
            Tag.SERIES_INSTANCE_UID,
            Tag.SOP_CLASS_UID,
            Tag.SOP_INSTANCE_UID,
            Tag.STUDY_DATE,
            Tag.PATIENT_ID,
        };
        /// <summary>
        /// Image pixel description tags, together with the pixel data element itself.
        /// </summary>
        Tag[] _requiredImageTags = new Tag[]
        {
            Tag.PHOTOMETRIC_INTERPRETATION,
            Tag.PIXEL_REPRESENTATION,
            Tag.ROWS,
            Tag.COLUMNS,
            Tag.HIGH_BIT,
            Tag.BITS_ALLOCATED,
            Tag.BITS_STORED,
            Tag.PIXEL_DATA,
        };

        /// <summary>
        /// Public per-instance array of raw 32-bit values cast to Tag; callers may read or replace
        /// its entries.
        /// </summary>
        public Tag[] NRPrivateTags = new Tag[]
        {
            (Tag)0x00030003u, (Tag)0x00030005u, (Tag)0x00030007u, (Tag)0x0003000Fu,
            (Tag)0x00030011u, (Tag)0x00030013u, (Tag)0x00030015u, (Tag)0x00030017u,
            (Tag)0x00030019u, (Tag)0x0003001Bu, (Tag)0x0003001Du,
            (Tag)0x00050001u, (Tag)0x00050003u, (Tag)0x00050005u, (Tag)0x00050006u,
            (Tag)0x00050007u, (Tag)0x00050009u, (Tag)0x0005000Bu, (Tag)0x0005000Du,
            (Tag)0x0005000Fu, (Tag)0x00050011u, (Tag)0x00050013u, (Tag)0x00050015u,
            (Tag)0x00050017u, (Tag)0x00050019u, (Tag)0x0005001Bu, (Tag)0x0005001Du,
            (Tag)0x0005001Fu, (Tag)0x00050021u, (Tag)0x00050023u, (Tag)0x00050025u,
            (Tag)0x00050027u, (Tag)0x00050029u, (Tag)0x00050031u, (Tag)0x00050033u,
            (Tag)0x00050035u, (Tag)0x00050037u, (Tag)0x00050039u, (Tag)0x00050041u,
            (Tag)0x00050043u, (Tag)0x00050045u, (Tag)0x00050051u, (Tag)0x00050053u,
            (Tag)0x00050055u, (Tag)0x00050057u, (Tag)0x00050058u, (Tag)0x00050059u,
            (Tag)0x00050061u, (Tag)0x00050062u, (Tag)0x00050063u, (Tag)0x00500065u,
            (Tag)0x00050101u, (Tag)0x00050102u, (Tag)0x00050103u, (Tag)0x00050104u,
            (Tag)0x00050105u, (Tag)0x00050106u, (Tag)0x00050107u, (Tag)0x00050108u,
            (Tag)0x00050109u, (Tag)0x00050110u, (Tag)0x00050111u, (Tag)0x00050112u,
            (Tag)0x00050119u, (Tag)0x00050120u, (Tag)0x00050121u, (Tag)0x00050122u,
            (Tag)0x00050123u, (Tag)0x00050124u, (Tag)0x00050125u, (Tag)0x00050126u,
            (Tag)0x00050127u, (Tag)0x00050128u, (Tag)0x00050129u, (Tag)0x00050130u,
            (Tag)0x00050131u, (Tag)0x00050132u, (Tag)0x00050133u, (Tag)0x00050134u,
            (Tag)0x00050135u,
        };

        /// <summary>
        /// Runs once per process, before first use of the type, to fill the static path and display
        /// settings.
        /// </summary>
        static ImageDicomFileDocumentViewModel()
        {
            UnloadedDataDirectory = Path.Combine(Settings.LocalUserFolder, "Unloaded");
            // Collects every character disallowed in paths or file names, plus the separators and
            // a few punctuation marks. The platform lists overlap, so duplicates are possible,
            // which does not affect membership tests.
            InvalidChars.AddRange(Path.GetInvalidPathChars());
            InvalidChars.AddRange(Path.GetInvalidFileNameChars());
            InvalidChars.Add(Path.AltDirectorySeparatorChar);
            InvalidChars.Add(Path.DirectorySeparatorChar);
            InvalidChars.Add(Path.VolumeSeparatorChar);
            InvalidChars.AddRange(new char[] { '^', '\'', ',', '*', '?' });
            // Reads the current user's Windows regional time format; a format string containing
            // 'H' means a 24-hour clock. Any registry failure leaves the 12-hour default set just
            // before.
            try
            {
                Use24HourTime = false;
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\International");
                if (key != null)
                {
                    using (key)
                    {
                        string tFormat = (string)key.GetValue("sTimeFormat");
                        if (tFormat != null)
                        {
                            Use24HourTime = tFormat.IndexOf('H') >= 0;
                        }
                    }
                }
            }
            catch
            {
                // assume 12 then...
            }
            // Resolves the decompression utility next to the running assembly, so it depends on
            // the install folder rather than the working directory.
            DecompressionUtilityFilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "dcmdjpeg.exe");
        }

        private DicomFile LockedCopyOfDicomFile { get; set; }

        public event ChangedHandler Changed;
        public event AnnotationCompletionHandler AnnotationComplete;

        /// <summary>
        /// Returns an empty string after a failed load instead of reading a dataset that may not
        /// exist.
        /// </summary>
        public string SOPInstanceUID
        {
            get
            {
                if (Model.LoadException == null)
                {
                    return GetString(Tag.SOP_INSTANCE_UID);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps SOPInstanceUID, so a failed load produces a Uid built from an empty string.
        /// </summary>
        public Uid InstanceUID
        {
            get
            {
                return new Uid(SOPInstanceUID);
            }
        }

        public AbstractSyntax SOPClassUid
        {
            get
            {
                return WellKnownASNs.GetOrCreatePrivateASN(AbstractSyntax);
            }
        }

        /// <summary>
        /// Chooses the UID that annotations are stored against. A flagged key image uses its own
        /// SOP instance UID; any other image uses the original SOP instance UID held in the module.
        /// Without a model, after a failed load, or with no module, it falls back to Uid("0").
        /// </summary>
        public Uid InstanceUidForAnnotations
        {
            get
            {
                if (Model != null && Model.LoadException == null)
                {
                    var nrSOPCommon = Model.GetIOD<NRSOPCommonModuleIOD>();
                    if (nrSOPCommon != null)
                    {
                        if (nrSOPCommon.HasMeltavexKeyImageFlag && nrSOPCommon.MeltavexKeyImageFlag)
                        {
                            return nrSOPCommon.SOPInstanceUID;
                        }
                        else
                        {
                            return nrSOPCommon.MeltavexOriginalSOPInstanceUID;
                        }
                    }
                }
                return new Uid("0");
            }
        }

        public string Modality
        {
            get { return this._modality; }
            // The cached field is updated even after a failed load; the dataset is written only
            // when it is usable.
            set
            {
                this._modality = value;

                if (Model.LoadException == null)
                {
                    this.SetString(Tag.MODALITY, value);
                }
            }
        }

        public bool IsColorImage
        {
            get { return this._isColorImage; }
        }

        /// <summary>
        /// True for compressed transfer syntaxes other than JPEG 2000. CreateView uses it to keep
        /// such images off the 8-bit GDI path.
        /// </summary>
        public bool IsJpegCompressed
        {
            get
            {
                return Model.LoadException == null && (Model.DicomFile.MetaData.Tsn.Compressed && !JPEG2000Compressed);
            }
        }

        public bool HasWindowLevel
        {
            get { return Model.LoadException == null && Exists(Tag.WINDOW_CENTER); }
        }

        public bool HasNRViewSettings
        {
            get { return Model.LoadException == null && Exists(PrivateWindowCenterTag); }
        }

        public bool HasMaskSubtractionSequence
        {
            get { return Model.LoadException == null && Model.DicomFile.DataSet.Exists(Tags.MaskSubtractionSequence); }
        }

        /// <summary>
        /// True only when the top-level Recommended Viewing Mode is "SUB" (compared
        /// case-insensitively through ToUpper) and at least one mask subtraction item has Mask
        /// Operation exactly "AVG_SUB". An absent or empty viewing mode returns false without
        /// scanning the items.
        /// </summary>
        public bool ShouldSubtractAutomatically
        {
            get
            {
                var isSubtraction = false;
                var sq = Model.LoadException != null ? null : this.Model.DicomFile.DataSet.Get(Tags.MaskSubtractionSequence);
                if (sq != null)
                {
                    var recommendedViewingMode = string.Empty;
                    var maskModuleIOD = new MaskModuleIOD(Model.DicomFile.DataSet);
                    if (maskModuleIOD.HasRecommendedViewingMode)
                    {
                        recommendedViewingMode = maskModuleIOD.RecommendedViewingMode;
                    }
                    if (!string.IsNullOrEmpty(recommendedViewingMode))
                    {
                        for (var i = 0; i < sq.SequenceItemCount; ++i)
                        {
                            var maskOperation = string.Empty;
                            maskModuleIOD = new MaskModuleIOD(sq.GetSequenceItem(i));
                            if (maskModuleIOD.HasMaskOperation)
                            {
                                maskOperation = maskModuleIOD.MaskOperation;
                            }
                            // Each pass overwrites isSubtraction, and the loop stops at the first
                            // match. For example, items with "TID" then "AVG_SUB" end with true
                            // after the second item.
                            var b = isSubtraction = recommendedViewingMode.ToUpper() == "SUB" && maskOperation == "AVG_SUB";
                            if (b)
                            {
                                break;
                            }
                        }
                    }
                }
                return isSubtraction;
            }
        }

        /// <summary>
        /// Zero-based index of the mask frame, taken from the first sequence item whose Mask Frame
        /// Numbers list is non-empty. Only the first number in that list is used. Returns -1 when
        /// there is no sequence, no such item, or a failed load.
        /// </summary>
        public int MaskFrameNumber
        {
            get
            {
                var frameNumber = -1;
                var sq = Model.LoadException != null ? null : this.Model.DicomFile.DataSet.Get(Tags.MaskSubtractionSequence);
                if (sq != null)
                {
                    for (var i = 0; i < sq.SequenceItemCount; ++i)
                    {
                        var maskModuleIOD = new MaskModuleIOD(sq.GetSequenceItem(i));
                        if (maskModuleIOD.HasMaskFrameNumbers)
                        {
                            var frameNumbers = maskModuleIOD.MaskFrameNumbers;
                            if (frameNumbers.Count > 0)
                            {
                                frameNumber = frameNumbers[0];
                                // DICOM frame numbers start at 1, so the value is shifted down: a
                                // stored mask frame 3 becomes index 2.
                                --frameNumber;
                                break;
                            }
                        }
                    }
                }
                return frameNumber;
            }
        }

        /// <summary>
        /// Leaves start and end untouched after a failed load, so callers should preset them.
        /// </summary>
        public void GetApplicableFrameRange(ref int start, ref int end)
        {
            if (Model.LoadException != null)
            {
                return;
            }
            // The default is the whole zero-based frame range, for example 0..9 for ten frames.
            start = 0;
            end = NumFrames - 1;
            // A single-frame document takes its end from the stored original frame count instead,
            // so a stored count of 10 gives end 9.
            if (NumFrames == 1)
            {
                var lastImage = GetInteger((Tag)OldMeltavexTag.NR_ORIGINAL_NUMBER_OF_FRAMES);
                end = (lastImage - 1);
            }
            var sq = Model.GetSequenceIOD<MaskSubtractionSequenceIOD>(Tags.MaskSubtractionSequence);
            // The Applicable Frame Range from the first mask subtraction item overrides both
            // bounds. It needs at least two values, and its 1-based numbers are converted: values
            // 2 and 8 become start 1 and end 7.
            if ((sq != null) && sq.BaseElement.SequenceItemCount > 0)
            {
                var item = sq.BaseElement.GetSequenceItemElement(Tags.ApplicableFrameRange, 0);
                if (item != null && item.VM > 1)
                {
                    start = (ushort)item.GetValue(0) - 1;
                    end = (ushort)item.GetValue(1) - 1;
                }
            }
        }


        #region Startup methods

        /// <summary>
        /// PropertyChanged is always subscribed so that DeinitializeModel can unsubscribe it
        /// unconditionally. DicomFileInit must run before DicomImageInit, and both run only when
        /// the document loaded.
        /// </summary>
        private void InitializeModel(ImageDicomFileDocument model)
        {
            model.PropertyChanged += OnModelPropertyChanged;
            if (model.LoadException == null)
            {
                // Streaming datasources deliver pixel data after construction, so compressed data
                // is kept and the per-frame arrival event is wired.
                if ((model.DocumentData.Datasource != null) && model.DocumentData.Datasource.StreamImages)
                {
                    this.KeepCompressedData = true;
                    model.NewPixelDataAvailable += OnModelNewPixelDataAvailable;
                }

                this.DicomFileInit(0, true, false);

                this.DicomImageInit();
            }
            else
            {
                // After a failed load no initialisation runs; the model's exception is copied so
                // this view model reports the same failure.
                LoadException = model.LoadException;
            }
        }

        /// <summary>
        /// Mirrors InitializeModel's subscriptions. Removing a handler that OnModelPropertyChanged
        /// already detached is a no-op for a C# event.
        /// </summary>
        private void DeinitializeModel(ImageDicomFileDocument model)
        {
            if (model == null)
            {
                return;
            }

            model.PropertyChanged -= OnModelPropertyChanged;
            if ((model.DocumentData != null) &&
                (model.DocumentData.Datasource != null) && model.DocumentData.Datasource.StreamImages)
            {
                model.NewPixelDataAvailable -= OnModelNewPixelDataAvailable;
            }
        }

        /// <summary>
        /// Registers in LoadedImages before initialising, so the instance is listed even when the
        /// model failed to load.
        /// </summary>
        public ImageDicomFileDocumentViewModel(ImageDicomFileDocument model) : base(model)
        {
            lock (LoadedImages)
            {
                LoadedImages.Add(this);
            }

            this.HorizontalJustification = DisplaySetJustification.Center;
            this.VerticalJustification = DisplaySetJustification.Center;
            InitializeModel(model);
        }

        /// <summary>
        /// Creates an instance with no model and no registration in LoadedImages.
        /// </summary>
        public ImageDicomFileDocumentViewModel()
        {
        }
        #endregion

        #region Dispose methods

        /// <summary>
        /// Holding DisposeLock means a model event handler, which takes the same lock and then
        /// checks IsDisposed, either finishes first or sees the disposed state and returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            AcquireLock(DisposeLock);
            try
            {
                DeinitializeModel(this.Model);
                base.Dispose(disposing);
            }
            finally
            {
                ReleaseLock(DisposeLock);
            }
        }
        #endregion

        #region Changed methods

        /// <summary>
        /// Only the IsStreaming property turning false is handled; every other property name is
        /// ignored.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AcquireLock(DisposeLock);
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                var doc = sender as ImageDicomFileDocument;
                switch (e.PropertyName)
                {
                    case "IsStreaming":
                        if (!doc.IsStreaming)
                        {
                            // Streaming has ended, so no more frames will arrive; the frame
                            // handler is detached and compressed frames are no longer retained.
                            Model.NewPixelDataAvailable -= OnModelNewPixelDataAvailable;
                            KeepCompressedData = false;
                            var gim = Model.GetIOD<GeneralImageModuleIOD>();
                            // A Lossy Image Compression Ratio is removed, and the cached ratio set
                            // to 0, when the image is not flagged lossy, that is, the flag is
                            // absent or false. A ratio stays only beside a true lossy flag.
                            if (gim.HasLossyImageCompressionRatio)
                            {
                                if ((!gim.HasLossyImageCompression) || ((gim.HasLossyImageCompression) && (!gim.LossyImageCompression)))
                                {
                                    _compressionRatio = 0f;
                                    Model.DicomFile.DataSet.Remove(Tags.LossyImageCompressionRatio);
                                }
                            }
                            // Announces a change for every frame of a multi-frame image, or for
                            // frame 0 when no positive frame count is present, so views redraw
                            // with the final data.
                            var mm = Model.GetIOD<MultiFrameModuleIOD>();
                            if (mm.HasNumberOfFrames && (mm.NumberOfFrames > 0))
                            {
                                for (var f = 0; f < mm.NumberOfFrames; ++f)
                                {
                                    FireChangedEvent(f, false);
                                }
                            }
                            else
                            {
                                FireChangedEvent(0, false);
                            }
                        }
                        break;
                }
            }
            finally
            {
                ReleaseLock(DisposeLock);
            }
        }

        #endregion

        #region PixelDataOperations

        /// <summary>
        /// Returns the display to 0 degrees with no flip; the orientation manager records whether
        /// the user asked for this.
        /// </summary>
        public void ResetImageDisplayOrientation(bool wasUserInitiated)
        {
            SOPCommonModuleIOD sopCommon = new SOPCommonModuleIOD(this.Model.DicomFile.DataSet);
            this.OrientationManager.SetRotationDegrees(sopCommon, 0, wasUserInitiated);
            this.OrientationManager.SetFlipAlongVerticalAccess(sopCommon, false, wasUserInitiated);
        }

        /// <summary>
        /// Reports 0 whenever the orientation manager, model, file or dataset is missing, rather
        /// than throwing.
        /// </summary>
        public ushort RotationDegrees
        {
            get
            {
                if (this.OrientationManager != null && this.Model != null && this.Model.DicomFile != null && this.Model.DicomFile.DataSet != null)
                {
                    SOPCommonModuleIOD sopCommon = new SOPCommonModuleIOD(this.Model.DicomFile.DataSet);
                    return this.OrientationManager.GetRotationDegrees(sopCommon);
                }
                return 0;
            }
        }

        public bool FlipAlongVerticalAxis
        {
            get
            {
                if (this.OrientationManager != null && this.Model != null && this.Model.DicomFile != null)
                {
                    SOPCommonModuleIOD sopCommon = new SOPCommonModuleIOD(this.Model.DicomFile.DataSet);
                    return this.OrientationManager.GetFlipAlongVerticalAccess(sopCommon);
                }
                return false;
            }
        }

        public DisplaySetJustification HorizontalJustification { get; set; }

        public DisplaySetJustification VerticalJustification { get; set; }

        /// <summary>
        /// True once any flip or rotation has been recorded, and so once streamed frames will have
        /// operations replayed on them.
        /// </summary>
        public bool PixelDataOperationsApplied
        {
            get
            {
                return _operationHistory.Count > 0;
            }
        }

        private void OnModelNewPixelDataAvailable(object sender, ImageDicomFileDocument.NewPixelDataAvailableEventArgs e)
        {
            AcquireLock(DisposeLock);
            try
            {
                if (IsDisposed)
                {
                    return;
                }

                // Wraps the received bytes in a read-only stream with a publicly visible buffer,
                // then replaces that frame's compressed data before any operations are replayed.
                var stream = new MemoryStream(e.PixelData, 0, (int)e.PixelData.Length, false, true);
                UpdateCompressedPixelData((int)e.Frame, stream);
                // Replays every recorded operation in order on the new frame. Each step reads the
                // frame's current buffer into a fresh one of equal length, so every step builds on
                // the previous one. Each entry's stored width and height are used because a
                // rotation swaps the dimensions for the next step. Unknown operations leave the
                // buffer unchanged.
                lock (this)
                {
                    if (_operationHistory.Count > 0 &&
                        Model.DicomFile.DataSet.Get(Tags.PixelData) != null)
                    {
                        foreach (var opEntry in _operationHistory)
                        {
                            bool operate = true;
                            var buff = _frames[(int)e.Frame].GetPixelDataBuffer(false);
                            var newBuff = new byte[buff.Length];
                            switch (opEntry.Operation)
                            {
                                case PixelDataOperation.FlipHorizontal:
                                    FlipAroundHorizontalAxis(opEntry.Width, opEntry.Height, buff, newBuff);
                                    break;
                                case PixelDataOperation.FlipVertical:
                                    FlipAroundVerticalAxis(opEntry.Width, opEntry.Height, buff, newBuff);
                                    break;
                                case PixelDataOperation.RotateRight:
                                    RotateRight(opEntry.Width, opEntry.Height, buff, newBuff);
                                    break;
                                case PixelDataOperation.RotateLeft:
                                    RotateLeft(opEntry.Width, opEntry.Height, buff, newBuff);
                                    break;
                                default:
                                    operate = false;
                                    break;
                            }
                            if (operate)
                            {
                                _frames[(int)e.Frame].SetPixelDataBuffer(newBuff);
                            }
                        }
                    }
                }

                // Both events fire after the lock is released, so listeners see the frame with all
                // replayed operations applied.
                FireChangedEvent((int)e.Frame, false);
                FirePixelDataChangedEvent((int)e.Frame, true);
            }
            finally
            {
                ReleaseLock(DisposeLock);
            }
        }

        #endregion

        /// <summary>
        /// The copy wraps a cloned document, so it is fully initialised and registered like any new
        /// instance. The cached file path is copied by hand after construction.
        /// </summary>
        public ImageDicomFileDocumentViewModel Clone()
        {
            ImageDicomFileDocumentViewModel retVal = new ImageDicomFileDocumentViewModel((ImageDicomFileDocument)this.Model.Clone());
            retVal.Model.CachedFilePath = this.Model.CachedFilePath;
            return retVal;
        }

        #region DicomImageView creation methods

        public DicomImageView CreateView(bool throwException)
        {
            return CreateView(0, throwException);
        }

        /// <summary>
        /// Falls back to the built-in view when no factory is given or the factory returns null.
        /// The fallback adds its own view to _views, so nothing is recorded twice.
        /// </summary>
        public DicomImageView CreateView(CreateViewDelegate createView, int frameNumber, bool throwException)
        {
            DicomImageView theView = null;
            if (createView != null)
            {
                theView = createView(this, frameNumber, throwException);
            }
            if (theView == null)
            {
                return CreateView(frameNumber, throwException);
            }
            else
            {
                _views.Add(theView);
            }
            return theView;
        }

        public DicomImageView CreateView(int frameNumber, bool throwException)
        {
            DicomImageView theView;
            // Grayscale, non-JPEG images use the GDI view when 8-bit display is on; every other
            // image uses the GDI+ view.
            if (DicomImageView.Using8BitDisplay && !this._isColorImage && !IsJpegCompressed)
            {
                theView = new GdiDicomImageView(this, frameNumber, throwException);
            }
            else
            {
                theView = new GdiPlusDicomImageView(this, frameNumber, throwException);
            }

            _views.Add(theView);

            return theView;
        }
        #endregion

        #region Disposal methods
        /// <summary>
        /// Closes only when no views are recorded. It then leaves the registry and disposes,
        /// returning true; otherwise it returns false and changes nothing.
        /// </summary>
        public bool TryClose()
        {
            if (_views.Count == 0)
            {
                lock (LoadedImages)
                {
                    LoadedImages.Remove(this);
                }
                this.Dispose();
                return true;
            }
            return false;
        }
        #endregion

        #region SpineLabel methods

        /// <summary>
        /// Builds a new list on each read, combining spine labels found in every overlay frame with
        /// those held by the annotation manager for each frame. Each reference carries this image's
        /// UID, frame index, geometry and the label's position in patient space.
        /// </summary>
        public List<SpineLabelReference> SpineLabelReferences
        {
            get
            {
                List<SpineLabelReference> retVal = new List<SpineLabelReference>();
                if (Model.LoadException == null)
                {
                    // Get spine labels from overlays
                    foreach (Overlay ov in Overlays)
                    {
                        for (int i = 0; i < NumFrames; i++)
                        {
                            Overlay.Frame curFrame = ov.GetFrame(i);
                            if (curFrame != null)
                            {
                                foreach (Annotation annot in curFrame.Annotations)
                                {
                                    if ((annot != null) && (annot is AnnotationSpineLabel))
                                    {
                                        PointF anchor = annot.GetTextAnchor();
                                        // The text anchor is truncated to whole pixels before
                                        // mapping to patient space, so an anchor at (12.7, 3.9)
                                        // maps from (12, 3).
                                        Point imagePoint = new Point((int)anchor.X, (int)anchor.Y);
                                        Vector3D patientPoint = PatientPointFromImagePoint(imagePoint);
                                        SpineLabelReference spineLabelRef = new SpineLabelReference((AnnotationSpineLabel)annot,
                                            SOPInstanceUID, i,
                                            FrameOfReferenceUID, PatientPosition, ClosestPlane,
                                            OrientationX, OrientationY,
                                            Width, Height,
                                            _pixelSpacingX, _pixelSpacingY,
                                            patientPoint);
                                        retVal.Add(spineLabelRef);
                                    }
                                }
                            }
                        }
                    }

                    // Get spine labels from annotation managers
                    for (int i = 0; i < NumFrames; i++)
                    {
                        IEnumerable<Annotation> annots = AnnotationManager.GetAnnotations(this, i);
                        if (annots != null)
                        {
                            foreach (Annotation annot in annots)
                            {
                                if ((annot != null) && (annot is AnnotationSpineLabel))
                                {
                                    PointF anchor = annot.GetTextAnchor();
                                    Point imagePoint = new Point((int)anchor.X, (int)anchor.Y);
                                    Vector3D patientPoint = PatientPointFromImagePoint(imagePoint);
                                    SpineLabelReference spineLabelRef = new SpineLabelReference((AnnotationSpineLabel)annot,
                                        SOPInstanceUID, i,
                                        FrameOfReferenceUID, PatientPosition, ClosestPlane,
                                        OrientationX, OrientationY,
                                        Width, Height,
                                        _pixelSpacingX, _pixelSpacingY,
                                        patientPoint);
                                    retVal.Add(spineLabelRef);
                                }
                            }
                        }
                    }
                }
                return retVal;
            }
        }

        #endregion

        #region FramesPerSecond

        /// <summary>
        /// Takes the first rate it finds, in this order: Recommended Display Frame Rate, then Cine
        /// Rate, both in frames per second. Next it tries Frame Time in milliseconds, where 40 ms
        /// gives 1000/40 = 25 fps. Last it uses the final entry of the Frame Time Vector. It
        /// returns 0 when none yields a positive rate.
        /// </summary>
        public float FramesPerSecond
        {
            get
            {
                var retVal = 0.0f;
                if (Model != null && Model.LoadException == null)
                {
                    if (GetFloat(Tag.RECOMMENDED_DISPLAY_FRAME_RATE, ref retVal))
                    {
                        return retVal;
                    }
                    if (GetFloat(Tag.CINE_RATE, ref retVal))
                    {
                        return retVal;
                    }
                    if (GetFloat(Tag.FRAME_TIME, ref retVal))
                    {
                        // A zero or negative frame time would divide badly, so it falls through to
                        // the frame time vector.
                        if (retVal > 0)
                        {
                            return (1000f / retVal);
                        }
                    }
                    if (Exists(Tag.FRAME_TIME_VECTOR))
                    {
                        List<float> frameTimes = null;
                        GetFloatList(Tag.FRAME_TIME_VECTOR, ref frameTimes);
                        if (frameTimes != null)
                        {
                            // Only the last entry of the frame time vector is used, so a vector
                            // ending in 50 ms gives 20 fps.
                            if ((float)frameTimes[frameTimes.Count - 1] > 0)
                            {
                                return (1000f / (float)frameTimes[frameTimes.Count - 1]);
                            }
                        }
                    }
                }
                return 0f;
            }
        }
        #endregion
    }
}
