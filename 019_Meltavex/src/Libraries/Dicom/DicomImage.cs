/*
 * Wraps a loaded DICOM dataset as an image. On construction or reload, GetOrchestratedMetaData
 * copies size, rescale, geometry, calibration, window and overlay values from tags into cached
 * fields; many properties read those fields, and their setters write back to the dataset and fire
 * Changed. Pixel edits (resize, crop, flips, rotations, inversion, padding, bitmap import) replace
 * each frame's buffer through SetPixelDataBuffer, and most of them end with RaisePixelDataChanged
 * for internal listeners. Patient-space helpers use the orientation vectors to build reference
 * lines between images and to test which spine labels cross an image. Every constructed image
 * joins a static cache list, and views register with it, so TryClose releases an image only once
 * no view remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Meltavex.Common.DicomData;
using Meltavex.Dicom;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// This class is meant to represent a DICOM image that can be loaded and
    /// decompressed easily. It provides getters and setters for most of the 
    /// commonly used tags in a DICOM image regarding size, format depth and 
    /// compression.  Many tags can also be interpreted here when they are not 
    /// readily available in the DICOM dataset.
    /// </summary>
    public class DicomImage : DicomFile
    {
        #region Notifications & Event Handling

        /// <summary>
        /// This delegate type allows for notification of changing image
        /// DICOM related data.
        /// </summary>
        /// <param name="sender">The <see cref="DicomImage"/> that has been changed.</param>
        /// <param name="frame">The frame that was changed.</param>
        /// <param name="justAppendedCompressedData">True if the change was caused by additional chunks.</param>
        public delegate void ChangedHandler(DicomImage sender, int frame, bool justAppendedCompressedData);
        /// <summary>
        /// Factory hook used by CreateView(CreateViewDelegate, int, bool). A factory that returns
        /// null makes CreateView fall back to its own choice between the GDI and GDI+ views.
        /// </summary>
        public delegate DicomImageView CreateViewDelegate(DicomImage image, int frameNumber, bool throwException);

        /// <summary>
        /// Backing delegate for the Changed event. The explicit add and remove accessors combine
        /// handlers into it and remove them from it directly, and FireChangedEvent invokes it.
        /// </summary>
        private ChangedHandler _ImageChanged;

        /// <summary>
        /// Callback that fires when the <see cref="DicomImage"/> has been changed.
        /// </summary>
        public event ChangedHandler Changed
        {
            add { _ImageChanged = (ChangedHandler)Delegate.Combine(_ImageChanged, value); }
            remove { _ImageChanged = (ChangedHandler)Delegate.Remove(_ImageChanged, value); }
        }

        /// <summary>
        /// Raised through OnAnnotationComplete after SetAnnotationInProgressAsCompleted has handed
        /// a finished annotation to the annotation manager.
        /// </summary>
        public delegate void AnnotationCompletionHandler(DicomImage sender, Annotation annotation);
        private AnnotationCompletionHandler _AnnotationCompletionHandler = null;

        public event AnnotationCompletionHandler AnnotationComplete
        {
            add { _AnnotationCompletionHandler = (AnnotationCompletionHandler)Delegate.Combine(_AnnotationCompletionHandler, value); }
            remove { _AnnotationCompletionHandler = (AnnotationCompletionHandler)Delegate.Remove(_AnnotationCompletionHandler, value); }
        }

        #endregion Notifications & Event Handling

        #region SpineLabelReferences

        /// <summary>
        /// Get a list of spine label references contained in this image
        /// </summary>
        /// <returns>The spine label references in this image</returns>
        public List<SpineLabelReference> SpineLabelReferences
        {
            get
            {
                // Builds a new list on every read from two sources: the annotations stored in each
                // legacy overlay frame, and the annotations the annotation manager keeps per frame
                // for this instance UID. Each spine label is saved together with a copy of this
                // image's geometry, so GetSpineLabelReferences on another image can later project
                // it without this object.
                List<SpineLabelReference> matches = new List<SpineLabelReference>();

                foreach (Overlay overlay in Overlays)
                {
                    // Overlay.GetFrame creates an empty frame on demand, so walking every frame
                    // index also fills each overlay's frame table up to NumFrames.
                    for (int i = 0; i < NumFrames; ++i)
                    {
                        Overlay.OverlayFrame data = overlay.GetFrame(i);
                        if (data != null)
                        {
                            foreach (Annotation annot in data.Annotations)
                            {
                                if (annot != null && annot is AnnotationSpineLabel)
                                {
                                    // The text anchor is cut to whole pixels before it is mapped
                                    // into patient space, so an anchor at (10.9, 20.4) is treated
                                    // as (10, 20). PatientPointFromImagePoint returns null when
                                    // the image has no orientation, so pos may be null here.
                                    PointF textAnchor = annot.GetTextAnchor();
                                    Point p = new Point((int)textAnchor.X, (int)textAnchor.Y);
                                    Vector3D pos = PatientPointFromImagePoint(p);
                                    SpineLabelReference altd = new SpineLabelReference((AnnotationSpineLabel)annot, SOPInstanceUID, i, FrameOfReferenceUID,
                                        PatientPosition, ClosestPlane, OrientationX, OrientationY, Width, Height,
                                        _pixelSpacingX, _pixelSpacingY, pos);

                                    matches.Add(altd);
                                }
                            }
                        }
                    }
                }

                // Second source: the annotation manager. It is used here without a null check, so
                // reading this property needs AnnotationManager to have been assigned.
                for (int i = 0; i < NumFrames; ++i)
                {
                    IEnumerable<Annotation> annots = AnnotationManager.GetAnnotations(InstanceUID, i);
                    if (annots != null)
                    {
                        foreach (Annotation annot in annots)
                        {
                            if(annot != null && annot is AnnotationSpineLabel)
                            {
                                PointF textAnchor = annot.GetTextAnchor();
                                Point p = new Point((int)textAnchor.X, (int)textAnchor.Y);
                                Vector3D pos = PatientPointFromImagePoint(p);
                                SpineLabelReference altd = new SpineLabelReference((AnnotationSpineLabel)annot, SOPInstanceUID, i, FrameOfReferenceUID,
                                    PatientPosition, ClosestPlane, OrientationX, OrientationY, Width, Height,
                                    _pixelSpacingX, _pixelSpacingY, pos);

                                matches.Add(altd);
                            }
                        }
                    }
                }

                return matches;
            }
        }

        #endregion SpineLabelReferences

        #region Instance Fields

        /// <summary>
        /// Views created by or registered with this image. TryClose refuses to dispose the image
        /// while this list is non-empty.
        /// </summary>
        List<DicomImageView> viewList = new List<DicomImageView>();
        /// <summary>
        /// Cached Modality tag. The automatic CT orientation correction in GetOrchestratedMetaData
        /// and Decompress runs only when this value equals "CT".
        /// </summary>
        string _modality;
        /// <summary>
        /// Rescale slope and intercept used by GetPixelValue. The defaults 1 and 0 leave stored
        /// values unchanged when the tags are absent; the bitmap import methods reset them to these
        /// values.
        /// </summary>
        float _slope = 1;
        float _intercept = 0;
        /// <summary>
        /// Compared as strings by ReferenceImage and ReferenceSpineLabel. The empty default means
        /// two images that both lack the tag count as sharing a frame of reference.
        /// </summary>
        string _frameOfReferenceUid = "";
        string _laterality = "";
        string _viewPosition = "";
        /// <summary>
        /// Holds the private tag 0x00050057 when the dataset has it, and otherwise the Series
        /// Instance UID, both read in GetOrchestratedMetaData. SaveOriginalSeriesUID writes it back
        /// to the private tag.
        /// </summary>
        string _originalSeriesUid = "";
        /// <summary>
        /// Ultrasound calibration regions, replaced as a whole by LoadRegions. When loading throws,
        /// this list keeps its previous contents and _regionsLoadException is set instead, which
        /// makes every later EnsureRegionsValid call throw.
        /// </summary>
        private List<RegionalCalibration> regions = new List<RegionalCalibration>();
        private Exception _regionsLoadException;
        /// <summary>
        /// Legacy overlays, rebuilt by UpdateOverlays on every metadata read. An Overlay made with
        /// a user name adds itself to this list from its constructor.
        /// </summary>
        private List<Overlay> _overlays = new List<Overlay>(10);
        private float _sliceLocation;
        private float _sliceThickness;
        /// <summary>
        /// Fallback window width and center, kept when the dataset holds neither the standard nor
        /// the private window tags. Color images start from 255 and 127 instead.
        /// </summary>
        private int _ww = 65;
        private int _wl = 30;

        int _bitsStored;
        int _width;
        int _height;
        int _pixelRepresentation;
        /// <summary>
        /// Patient-space position of the top-left pixel, plus the direction vectors along image
        /// rows (X) and down columns (Y). These stay null until the position and orientation tags
        /// are read with three and six values. _closestPlane stays UNKNOWN unless an orientation
        /// was found.
        /// </summary>
        DicomImage.Vector3D _patientPosition;
        DicomImage.Vector3D _orientationX;
        DicomImage.Vector3D _orientationY;
        DicomImage.Plane _closestPlane = DicomImage.Plane.UNKNOWN;
        /// <summary>
        /// Two spacing sources. The _pixelSpacing pair comes from the standard spacing tags or from
        /// the first ultrasound region; the _dicomPixelSpacing pair comes from a manual calibration
        /// (CalibrateImage or private tag 0x00050055). PixelSpacingX and PixelSpacingY prefer the
        /// first pair and fall back to the second.
        /// </summary>
        float _pixelSpacingX;
        float _pixelSpacingY;
        float _dicomPixelSpacingX;
        float _dicomPixelSpacingY;

        /// <summary>
        /// Derived from PhotometricInterpretation: any value that does not contain "MONOCHROME"
        /// marks a color image with 3 bytes per pixel.
        /// </summary>
        bool _colorImage = false;
        /// <summary>
        /// Display source rectangle, stored in private tags 0x00050035, 0x00050037, 0x00050039 and
        /// 0x00050041. It stays empty until metadata is read and then defaults to the whole image.
        /// </summary>
        Rectangle _sourceRect = new Rectangle(0, 0, 0, 0);
        // Extra chunks may be unnecessarily calculated, causing performance penalties, so the array
        // is created lazily only when required to prevent this cost.
        byte[] _extraChunks = null;
        /// <summary>
        /// Set once the CT orientation correction has flipped the pixels, so neither the metadata
        /// read nor Decompress applies it a second time.
        /// </summary>
        bool _hasOrientationBeenCorrected = false;
        /// <summary>
        /// Sticky flag. RaisePixelDataChanged turns it on for any change that is not just appended
        /// compressed data, and nothing in this class turns it off again.
        /// </summary>
        private bool _hasPixelDataChanged = false;

        /// <summary>
        /// Changes due to modifications made to the original (decompressed), uncompressed
        /// data.
        /// </summary>
        List<PixelDataOperationRecord> _modifications = new List<PixelDataOperationRecord>();

        /// <summary>
        /// External store of per-frame annotations keyed by instance UID. It may be null; most
        /// methods then skip their annotation-manager steps, but SpineLabelReferences does not.
        /// </summary>
        private IAnnotationManager _annotationManager;

        /// <summary>
        /// Internal subscribers notified by RaisePixelDataChanged, managed through
        /// AddPixelDataChangedHandler and RemovePixelDataChangedHandler.
        /// </summary>
        private PixelDataChangedHandler _pixelDataChanged;

        #endregion Instance Fields

        #region Static Fields and Properties

        /// <summary>
        /// Every constructor appends the new image here while holding a lock on the list itself.
        /// Only TryClose removes it, so an image stays referenced from here until it is closed.
        /// </summary>
        static List<DicomImage> _cachedImages = new List<DicomImage>(100);

        /// <summary>
        /// Reference normals indexed by Plane. The cross products evaluate to (0,0,1) for AXIAL,
        /// (1,0,0) for SAGITTAL and (0,-1,0) for CORONAL. CalculateOrientation compares a
        /// sign-adjusted image normal against each of them.
        /// </summary>
        static Vector3D[] Patient_Coordinate_Directions = new Vector3D[] { new Vector3D(1, 0, 0).Cross(new Vector3D(0, 1, 0)),
			new Vector3D(0, 1, 0).Cross(new Vector3D(0, 0, 1)),
			new Vector3D(1, 0, 0).Cross(new Vector3D(0, 0, 1)) };

        #endregion Static Fields and Properties

        #region Constructors

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        public DicomImage() // Do nothing special for the empty ctor
        {
            // Loads nothing, so the cached fields keep their defaults until tags are set.
            // CreateWithSameStudyInfo and bitmap-based construction start from an image made this
            // way.
            lock (_cachedImages)
            {
                _cachedImages.Add(this);
            }
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        public DicomImage(string filename, RequiredTags requiredTags) :
            this(filename, requiredTags, false)
        {
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        public DicomImage(string filename) :
            this(filename, RequiredTags.Dataset | RequiredTags.Image)
        {
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="requiredTags"></param>
        /// <param name="throwException"></param>
        public DicomImage(string filename, RequiredTags requiredTags, bool throwException) :
            base(filename, requiredTags, throwException)
        {
            // The image joins the cache before its metadata is parsed, so an image whose metadata
            // fails still sits in the cache until TryClose.
            lock (_cachedImages)
            {
                _cachedImages.Add(this);
            }

            // Metadata is parsed only when the base load succeeded. A metadata failure is kept in
            // _loadException and rethrown only when throwException is true.
            if (!ErrorLoadingFile)
                try
                {
                    GetOrchestratedMetaData();
                }
                catch (Exception exc)
                {
                    // We should really refactor the code so that we can use exceptions here,
                    // but for now we need to limit our changes to the public interface, so
                    // we'll save the exception for later
                    _loadException = exc;
                    if (throwException)
                        throw exc;
                }
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        /// <param name="stream"></param>
        public DicomImage(Stream stream)
            : base(stream, RequiredTags.Dataset | RequiredTags.Image, true)
        {        
            // This overload always asks the base class to throw. Any metadata failure is recorded
            // and then rethrown, and Clone relies on this constructor.
            lock (_cachedImages)
            {
                _cachedImages.Add(this);
            }

            if (!ErrorLoadingFile)
            {
                try
                {
                    GetOrchestratedMetaData();
                }
                catch (Exception exc)
                {
                    // We should really refactor the code so that we can use exceptions here,
                    // but for now we need to limit our changes to the public interface, so
                    // we'll save the exception for later
                    _loadException = exc;
                    throw exc;
                }
                
            }
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="requiredTags"></param>
        /// <param name="throwException"></param>
        public DicomImage(MemoryStream stream, RequiredTags requiredTags, bool throwException) :
            this(stream, requiredTags, throwException, null)
        {
        }

        /// <summary>
        /// <see cref="DicomImage"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="requiredTags"></param>
        /// <param name="throwException"></param>
        /// <param name="tags"></param>
        public DicomImage(MemoryStream stream, RequiredTags requiredTags, bool throwException, List<uint> tags) :
            base(stream, requiredTags, throwException, tags, false)
        {
            // Same pattern as the file constructor, except that a metadata failure is always
            // rethrown after it is recorded, whatever throwException says.
            lock (_cachedImages)
            {
                _cachedImages.Add(this);
            }

            if (!ErrorLoadingFile)
            {
                try
                {
                    GetOrchestratedMetaData();
                }
                catch (Exception exc)
                {
                    // We should really refactor the code so that we can use exceptions here,
                    // but for now we need to limit our changes to the public interface, so
                    // we'll save the exception for later
                    _loadException = exc;
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Create a DicomImage from a MyDicomFile,
        /// primarily for dataset-only acceleration
        /// </summary>
        /// <param name="myDicomFile">the DicomFile from which to create the DicomImage</param>
        /// <param name="requiredTags">required tags or tag flags, see DicomFile class</param>
        /// <param name="throwException">throw error instead of quietly failing if true</param>
        public DicomImage(Meltavex.Common.DicomData.DicomFile myDicomFile, RequiredTags requiredTags, bool throwException, bool validatePixelData) :
            base(myDicomFile, requiredTags, throwException, validatePixelData)
        {
            // Wraps an already parsed file object. A metadata failure is recorded through the
            // LoadException property rather than the field, then rethrown.
            lock (_cachedImages)
            {
                _cachedImages.Add(this);
            }

            if (!ErrorLoadingFile)
            {
                try
                {
                    GetOrchestratedMetaData();
                }
                catch (Exception exc)
                {
                    // We should really refactor the code so that we can use exceptions here,
                    // but for now we need to limit our changes to the public interface, so
                    // we'll save the exception for later
                    LoadException = exc;
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Create a copy of this image by saving it to memory and loading it again.
        /// </summary>
        public DicomImage Clone()
        {
            // The copy makes a round trip through SaveTo, so PrepareForSave runs and extra chunk
            // counts are written before the copy is parsed. The copy is parsed by the Stream
            // constructor, which throws on metadata errors, and it joins the static cache like any
            // other image.
            MemoryStream stream = new MemoryStream();
            SaveTo(stream);
            stream.Position = 0;
            DicomImage clone = new DicomImage((Stream)stream);
            // The file name is copied by hand because an image loaded from a stream has none of
            // its own.
            clone._filename = _filename;
            return clone;
        }

        #endregion Constructors

        #region Changed Event Implementation

        /// <summary>
        /// Fires the image changed event for issues potentially affecting
        /// viewers of the image
        /// </summary>
        /// <param name="frame">The frame that was changed.</param>
        /// <param name="needsSaving">True if the change needs to be saved.</param>
        public void FireChangedEvent(int frame, bool needsSaving)
        {
            // Invokes Changed synchronously on the caller's thread; needsSaving reaches handlers
            // as their third argument. Methods in this class pass frame -1 for changes that affect
            // the whole image rather than one frame.
            if (_ImageChanged != null)
            {
                _ImageChanged(this, frame, needsSaving);
            }
        }

        #endregion Changed Event Implementation

        #region Internal Change Membmers

        internal delegate void PixelDataChangedHandler(DicomImage sender, int frame, bool justAppendedCompressedData);

        /// <summary>
        /// Internal counterpart of the Changed event. These handlers receive RaisePixelDataChanged
        /// notifications, which report pixel buffer changes rather than metadata edits.
        /// </summary>
        internal void AddPixelDataChangedHandler(PixelDataChangedHandler handler)
        {
            _pixelDataChanged = (PixelDataChangedHandler)Delegate.Combine(_pixelDataChanged, handler);
        }

        internal void RemovePixelDataChangedHandler(PixelDataChangedHandler handler)
        {
            _pixelDataChanged = (PixelDataChangedHandler)Delegate.Remove(_pixelDataChanged, handler);
        }

        #endregion Internal Change Membmers

        #region Properties

        /// <summary>
        /// Gets the SOP Instance UID of the instance of this image, which uniquely identifies the image.
        /// </summary>
        public String SOPInstanceUID
        {
            // Read from the dataset on every call rather than cached, so a changed SOP Instance
            // UID tag shows up at once.
            get { return GetString(DicomDataset.Tag.SOP_INSTANCE_UID); }
        }

        /// <summary>
        /// Get the instance uid of this image dataset (guaranteed not to be null !
        /// </summary>
        public Uid InstanceUID
        {
            // Wraps the current SOP Instance UID in a new Uid on every call. Every
            // annotation-manager lookup in this class uses it as the key.
            get { return new Uid(SOPInstanceUID); }
        }

        /// <summary>
        /// Get the private (not in dicom dictionary) implicit VR little 
        /// endian SOP class UID (Abstract Syntax) of this image
        /// </summary>
        public AbstractSyntax SOPClassUid
        {
            get
            {
               // Asks WellKnownASNs to look up the Abstract Syntax, or create a private entry for
               // it; the result is passed to the annotation manager when a completed annotation is
               // stored.
               return WellKnownASNs.GetOrCreatePrivateASN(AbstractSyntax);
            }
        }

        /// <summary>
        /// The modality of the image
        /// </summary>
        public string Modality
        {
            get { return _modality; }
            // Keeps the cached field and the Modality tag in step. The CT orientation check reads
            // the field, so a change here affects the next Decompress.
            set
            {
                _modality = value;
                SetString(DicomDataset.Tag.MODALITY, value);
            }
        }

        public bool IsColorImage { get { return _colorImage; } }

        /// <summary>
        /// True for any compressed transfer syntax other than JPEG 2000. CreateView uses it to keep
        /// such images off the 8-bit GDI view.
        /// </summary>
        public bool IsJpegCompressed { get { return MyDicomFile.MetaData.Tsn.Compressed && JPEG2000Compressed == false; } }

        /// <summary>
        /// True if the DICOM image has a window level operation already set
        /// </summary>
        public bool HasWindowLevel { get { return Exists(DicomDataset.Tag.WINDOW_CENTER); } }

        /// <summary>
        /// Tests for private tag 0x00050043, which the WindowCenter setter writes. Once that tag is
        /// present, GetOrchestratedMetaData takes window values from the private tags instead of
        /// the standard ones.
        /// </summary>
        public bool HasNRViewSettings { get { return Exists((DicomDataset.Tag)0x00050043); } }

        public bool HasMaskSubtractionSequence { get { return Exists(DicomDataset.Tag.MASK_SUBTRACTION_SEQUENCE); } } // Mask Subtraction Sequence (0028,6100)

        public bool ShouldSubtractAutomatically
        {
            get
            {
                // Requires both a Recommended Viewing Mode of "SUB" (case-insensitive) and a Mask
                // Operation of exactly "AVG_SUB" in the mask subtraction item. Without a mask
                // subtraction sequence the answer is false.
                DicomDataset dataset = GetSequence(DicomDataset.Tag.MASK_SUBTRACTION_SEQUENCE);

                if (dataset == null)
                    return false;

                string viewingMode = "";
                GetString(DicomDataset.Tag.RECOMMENDED_VIEWING_MODE, ref viewingMode, false);

                string maskOperation = "";
                dataset.GetString(DicomDataset.Tag.MASK_OPERATION, ref maskOperation, false); // Mask Operation (0028,6101)

                return viewingMode.ToUpper() == "SUB" && maskOperation == "AVG_SUB";
            }
        }

        public int MaskFrameNumber
        {
            get
            {
                // Returns -1 when there is no mask subtraction sequence. Otherwise it converts the
                // 1-based Mask Frame Numbers value to 0-based, so 3 becomes 2. When the sequence
                // exists but the tag does not, the result is 0.
                DicomDataset dataset = GetSequence(DicomDataset.Tag.MASK_SUBTRACTION_SEQUENCE);

                if (dataset == null)
                    return -1;

                int maskNum = 0;
                if (dataset.GetInteger(DicomDataset.Tag.MASK_FRAME_NUMBERS, ref maskNum))
                    --maskNum;
                return maskNum;
            }
        }

        public void GetApplicableFrameRange(ref int start, ref int end)
        {
            // Starts from the whole clip, 0 to NumFrames-1. A single-frame image takes its frame
            // count from private tag 0x00050063 instead, so that a clip reduced by
            // ConvertToSingleFrame can still report a range.
            start = 0;
            end = NumFrames - 1;

            if (NumFrames == 1)
            {
                int numFrames = GetInteger((DicomDataset.Tag)0x00050063);
                end = numFrames - 1;
            }

            DicomDataset dataset = GetSequence(DicomDataset.Tag.MASK_SUBTRACTION_SEQUENCE);

            if (dataset == null)
                return;

            Element applicableFrameRange = dataset.GetElement(DicomDataset.Tag.APPLICABLE_FRAME_RANGE); // Applicable Frame Range (0028, 6129) 

            // The range needs at least two values. Otherwise the defaults computed above stand.
            if (applicableFrameRange == null || applicableFrameRange.VM <= 1) return;

            // The stored values are 1-based, so a range of (1, 10) becomes start 0 and end 9.
            start = (ushort)applicableFrameRange.GetValue(0) - 1;
            end = (ushort)applicableFrameRange.GetValue(1) - 1;
        }

        public float FramesPerSecond
        {
            get
            {
                // Checks in order: Recommended Display Frame Rate, Cine Rate, then Frame Time.
                // Frame Time is in milliseconds, so 40 ms gives 1000/40 = 25 fps. Only a positive
                // frame time is used, which avoids dividing by zero.
                float fps = 0;
                // Preferred
                if (GetFloat(DicomDataset.Tag.RECOMMENDED_DISPLAY_FRAME_RATE, ref fps))
                    return fps;
                else if (GetFloat(DicomDataset.Tag.CINE_RATE, ref fps))
                    return fps;
                else
                {
                    if (GetFloat(DicomDataset.Tag.FRAME_TIME, ref fps) && fps > 0)
                        return 1000f / fps;
                    else if (Exists(DicomDataset.Tag.FRAME_TIME_VECTOR))
                    {
                        List<float> framerateVector = null;
                        // Falls back to the last entry of the Frame Time Vector, again as
                        // milliseconds per frame. Returns 0 when nothing usable is found.
                        GetFloatList(DicomDataset.Tag.FRAME_TIME_VECTOR, ref framerateVector);
                        if (framerateVector != null && framerateVector[framerateVector.Count - 1] > 0)
                            return 1000f / framerateVector[framerateVector.Count - 1];
                    }
                }
                return 0;
            }
        }

        public int StartFrame
        {
            get
            {
                // Start Trim is 1-based, and the default of 1 maps to frame 0.
                int startFrame = 1;
                GetInteger(DicomDataset.Tag.START_TRIM, ref startFrame);
                return startFrame - 1;
            }
        }

        public int EndFrame
        {
            get
            {
                // Stop Trim is 1-based, and the default of NumFrames maps to the last frame index.
                int endFrame = NumFrames;
                GetInteger(DicomDataset.Tag.STOP_TRIM, ref endFrame);
                return endFrame - 1;
            }
        }

        public bool Loop
        {
            get
            {
                // A missing Preferred Playback Sequencing tag, or a value of 0, means looping; any
                // other value turns looping off.
                int loop = 0;
                GetInteger(DicomDataset.Tag.PREFERRED_PLAYBACK_SEQUENCING, ref loop);
                return loop == 0;
            }
        }

        /// <summary>
        /// Height of the image
        /// </summary>
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                // Compares with the ROWS tag, not the cached _height. When the tag already holds
                // the value, nothing is written, cached or fired. Otherwise Changed fires for all
                // frames with needsSaving true.
                int currentHeight = 0;
                GetInteger(DicomDataset.Tag.ROWS, ref currentHeight);
                if (currentHeight != value)
                {
                    SetInteger(DicomDataset.Tag.ROWS, value);
                    _height = value;
                    FireChangedEvent(-1, true);
                }
            }
        }

        /// <summary>
        /// Width of the image
        /// </summary>
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Same rule as Height, using the COLUMNS tag: a write and a Changed event happen
                // only when the tag differs from the new value.
                int currentWidth = 0;
                GetInteger(DicomDataset.Tag.COLUMNS, ref currentWidth);
                if (currentWidth != value)
                {
                    SetInteger(DicomDataset.Tag.COLUMNS, value);
                    _width = value;
                    FireChangedEvent(-1, true);
                }
            }
        }

        public int BPP
        {
            get
            {
                // Read from the Bits Allocated tag on each call and 0 when it is absent. Resize,
                // Crop, BlackOutRect and GetPixelValue size pixels from this value, whereas
                // GetBytesPerPixel uses bits stored.
                int bpp = 0;
                GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref bpp);
                return bpp;
            }
        }

        public int BitsStored
        {
            get
            {
                int bitsStored = 0;
                GetInteger(DicomDataset.Tag.BITS_STORED, ref bitsStored);
                return bitsStored;
            }
        }

        public string PhotometricInterpretation
        {
            get
            {
                // Defaults to MONOCHROME2 when the tag is missing. Color detection elsewhere tests
                // for the substring "MONOCHROME" in this value.
                string photometricInterpretation = "MONOCHROME2";
                GetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, ref photometricInterpretation);
                return photometricInterpretation;
            }
        }

        public int PixelRepresentation
        {
            get { return _pixelRepresentation; }
            set
            {
                // A nonzero value means signed samples. GetPixelValue and Invert switch to signed
                // reads on it, and Resize fills padding bytes with 255 when it is 1.
                _pixelRepresentation = value;
                SetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, value);
            }
        }

        public int WindowCenter
        {
            get { return _wl; }
            set
            {
                // Writes the private tag 0x00050043 rather than the standard Window Center. That
                // tag also makes HasNRViewSettings true, so the next metadata read prefers it.
                _wl = value;
                SetInteger((DicomDataset.Tag)0x00050043, _wl);
                FireChangedEvent(-1, true);
            }
        }

        public int WindowWidth
        {
            get { return _ww; }
            set
            {
                // Writes the private tag 0x00050045, which GetOrchestratedMetaData reads back as
                // the window width whenever the private center tag exists.
                _ww = value;
                SetInteger((DicomDataset.Tag)0x00050045, _ww);
                FireChangedEvent(-1, true);
            }
        }

        public Rectangle SourceRect
        {
            get { return _sourceRect; }
            set
            {
                // The four private tags are written only when the rectangle actually changes, and
                // each change fires Changed for all frames with needsSaving true.
                if (_sourceRect != value)
                {
                    _sourceRect = value;
                    SetInteger((DicomDataset.Tag)0x00050035, _sourceRect.X);
                    SetInteger((DicomDataset.Tag)0x00050037, _sourceRect.Y);
                    SetInteger((DicomDataset.Tag)0x00050039, _sourceRect.Width);
                    SetInteger((DicomDataset.Tag)0x00050041, _sourceRect.Height);
                    FireChangedEvent(-1, true);
                }
            }
        }
        
        public string FrameOfReferenceUID
        {
            get { return _frameOfReferenceUid; }
        }

        public string ImageLaterality
        {
            get { return _laterality; }
        }

        public string ViewPosition
        {
            get { return _viewPosition; }
        }

        internal string OriginalSeriesUID { get { return _originalSeriesUid; } }

        public void SaveOriginalSeriesUID()
        {
            // Writes the private tag only when it is absent, so the first series UID recorded is
            // kept even after the image is moved to another series.
            if (!Exists((DicomDataset.Tag)0x00050057))
                SetString((DicomDataset.Tag)0x00050057, _originalSeriesUid);
        }

        /// <summary>
        /// Slice location of the current image from the beginning of the scan
        /// </summary>
        public float SliceLocation
        {
            get { return _sliceLocation; }
        }

        /// <summary>
        /// Spacing of slices between sided by side scans
        /// </summary>
        public float SliceThickness
        {
            get { return _sliceThickness; }
        }

        /// <summary>
        /// The compression ratio used for the JPEG2000 from an encapsulated format
        /// </summary>
        public float CompressionRatio
        {
            get
            {
                return _compressionRatio;
            }
            set
            {
                // Writes Lossy Image Compression Ratio as well as the cached value.
                // OnDicomFilePropertyChanged may later clear both when the image turns out to be
                // uncompressed.
                _compressionRatio = value;
                SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, value);
            }
        }

        #region Position and Orientation Properties

        public bool HasImageOrientation
        {
            get
            {
                // All three vectors are needed by every patient-space computation in this class,
                // so this is the guard callers should test first.
                return (_orientationX != null) && (_orientationY != null)
                        && (_patientPosition != null);
            }
        }

        public bool HasTimeSequence
        {
            get
            {
                float f = 0;
                DateTime t = DateTime.MinValue;
                // Either Trigger Time or Acquisition Time is enough. TimeSequence reads them in
                // the same order.
                return (GetFloat(DicomDataset.Tag.TRIGGER_TIME, ref f)|| GetDate(DicomDataset.Tag.ACQUISITION_TIME, ref t));
            }
        }

        public float TimeSequence
        {
            get
            {
                // Trigger Time wins when present. Otherwise Acquisition Time becomes milliseconds
                // since DateTime.MinValue, so a time of 00:00:01 on that date yields 1000.
                float time = 0;
                if (GetFloat(DicomDataset.Tag.TRIGGER_TIME, ref time))
                    return time;
                // else
                DateTime t = DateTime.MinValue;
                if (GetDate(DicomDataset.Tag.ACQUISITION_TIME, ref t))
                    return (float)(t - DateTime.MinValue).TotalMilliseconds;
                // else
                return 0;
            }
        }

        /// <summary>
        /// Position of the top left hand corner of the image in patient space
        /// </summary>
        public DicomImage.Vector3D PatientPosition
        {
            get { return _patientPosition; }
            set
            {
                // Assigning null clears the cached vector but leaves the Image Position Patient
                // tag unchanged.
                _patientPosition = value;
                if (_patientPosition != null)
                {
                    List<float> position = new List<float>(3);
                    position.Add(_patientPosition.x);
                    position.Add(_patientPosition.y);
                    position.Add(_patientPosition.z);
                    SetFloatList(DicomDataset.Tag.IMAGE_POSITION_PATIENT, position);
                }
            }
        }

        public DicomImage.Vector3D OrientationX
        {
            get { return _orientationX; }
            set
            {
                _orientationX = value;
                // UpdateOrientationTag writes all six values only when both axes are set.
                // Assigning one axis while the other is null changes the field but not the
                // dataset.
                UpdateOrientationTag();
            }
        }

        public DicomImage.Vector3D OrientationY
        {
            get { return _orientationY; }
            set
            {
                _orientationY = value;
                UpdateOrientationTag();
            }
        }

        public DicomImage.Plane ClosestPlane
        {
            get { return _closestPlane; }
        }

        public bool HasPixelSpacing
        {
            // Tests only the X spacing, which is set together with Y whenever a standard spacing
            // tag or an ultrasound region provides it.
            get { return _pixelSpacingX != 0; }
        }

        public bool HasBeenCalibrated
        {
            // True after CalibrateImage, or after a metadata read found the private calibration
            // tag while no standard spacing existed.
            get { return _dicomPixelSpacingX != 0; }
        }

        public float PixelSpacingX
        {
            get
            {
                // Example: with Pixel Spacing "0.5\0.4" the first value is the row spacing, so X
                // is 0.4 and Y is 0.5. Without any standard spacing, the manual calibration value
                // is returned, and 0 when there is neither.
                if (HasPixelSpacing)
                    return _pixelSpacingX;
                return _dicomPixelSpacingX;
            }
        }

        public float PixelSpacingY
        {
            get
            {
                if (HasPixelSpacing)
                    return _pixelSpacingY;
                return _dicomPixelSpacingY;
            }
        }

        public RegionalCalibration[] Regions
        {
            get
            {
                // Throws InvalidOperationException when the regions failed to load. The returned
                // array is new, so adding or removing entries in it does not change the image's
                // list.
                EnsureRegionsValid();
                return regions.ToArray();
            }
        }

        public RegionalCalibration GetRegionalCalibration(PointF imageLocation)
        {
            EnsureRegionsValid();
            // Returns the first region whose bounds contain the point, and null when none does.
            // Regions that overlap are resolved by their order in the sequence.
            return regions.Find(region => region.Bounds.Contains(imageLocation));
        }

        public bool HasRegionalCalibration
        {
            // Reports only that the sequence tag exists. Regions may still have failed to load,
            // which Regions and GetRegionalCalibration reveal by throwing.
            get { return Exists(DicomDataset.Tag.SEQUENCE_OF_US_REGIONS); }
        }

        public List<Overlay> Overlays
        {
            get { return _overlays; }
        }

        public IAnnotationManager AnnotationManager
        {
            get { return _annotationManager; }
            set { _annotationManager = value; }
        }

        public override void Reload()
        {
            // The overlays are cleared before the base reload. Metadata is then read again, and a
            // failure is only recorded, never thrown. Listeners are told all frames changed with
            // justAppendedCompressedData false, which also sets HasPixelDataChanged.
            _overlays.Clear();
            base.Reload();
            if (!ErrorLoadingFile)
            {
                try
                {
                    GetOrchestratedMetaData();
                }
                catch (Exception exc)
                {
                    _loadException = exc;
                }
            }
            RaisePixelDataChanged(-1, false);
        }

        public override void Reload(RequiredTags requiredTags, bool throwException)
        {
            // Unlike the parameterless overload, this one does not call GetOrchestratedMetaData,
            // so the cached fields such as _width and the orientation vectors keep their previous
            // values.
            base.Reload(requiredTags, throwException);
            RaisePixelDataChanged(-1, false);
        }

        /// <summary>
        /// Mutable three-component vector used for patient-space geometry. All arithmetic methods
        /// return new instances and leave both operands unchanged.
        /// </summary>
        public class Vector3D
        {
            public Vector3D() { }
            public Vector3D(float x, float y, float z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }
            public float x, y, z;

            public float Dot(DicomImage.Vector3D v)
            {
                return x * v.x + y * v.y + z * v.z;
            }
            public DicomImage.Vector3D Cross(DicomImage.Vector3D v)
            {
                // Right-handed cross product: (1,0,0) cross (0,1,0) gives (0,0,1). The image
                // normal throughout this class is OrientationX cross OrientationY.
                return new DicomImage.Vector3D(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
            }
            public DicomImage.Vector3D Add(DicomImage.Vector3D v)
            {
                return new DicomImage.Vector3D(x + v.x, y + v.y, z + v.z);
            }
            public DicomImage.Vector3D Subtract(DicomImage.Vector3D v)
            {
                return new DicomImage.Vector3D(x - v.x, y - v.y, z - v.z);
            }
            public DicomImage.Vector3D ScalarMultiply(float scalar)
            {
                return new DicomImage.Vector3D(x * scalar, y * scalar, z * scalar);
            }
            public float Magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
            public bool AlmostEquals(DicomImage.Vector3D v)
            {
                // Loose comparison with a tolerance of one unit per axis, so (10, 0, 0) and (10.9,
                // 0.5, -0.9) count as equal.
                return (Math.Abs(x - v.x) < 1) && (Math.Abs(y - v.y) < 1) && (Math.Abs(z - v.z) < 1);
            }

            /// <summary>
            /// Null-aware exact float comparison. Because == is overloaded, comparing two Vector3D
            /// variables tests their coordinates rather than their references, which ReferenceImage
            /// relies on to detect identical orientations.
            /// </summary>
            public static bool operator ==(DicomImage.Vector3D v1, DicomImage.Vector3D v2)
            {
                if ((object)v1 == null && (object)v2 == null) // Both null ....
                    return true;
                if ((object)v1 == null || (object)v2 == null) // one or other is null
                    return false;
                return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
            }

            public static bool operator !=(DicomImage.Vector3D v1, DicomImage.Vector3D v2)
            {
                return !(v1 == v2);
            }

            public override bool Equals(object obj)
            {
                return this == (Vector3D)obj;
            }

            public override int GetHashCode()
            {
                // The sum of the components cut to an int. Vectors that are exactly equal produce
                // the same sum, so this agrees with Equals.
                return (int)(x + y + z);
            }

        }

        /// <summary>
        /// Result of ReferenceImage: a label and two points, in this image's pixel coordinates,
        /// describing where another image's plane crosses this one.
        /// </summary>
        public class Reference
        {
            public Reference(
                bool coplanar,
                bool frameOfRefDifferent,
                int width,
                int height
            )
            {
                // Places both points at the image center, so the line has zero length. The label
                // reads "Different frame of reference" only when frameOfRefDifferent is true.
                Label = frameOfRefDifferent ? "Different frame of reference" : "";
                Start = new PointF(width * 0.5f, height * 0.5f);
                End = new PointF(width * 0.5f, height * 0.5f);
            }

            public Reference(
                string label,
                PointF start,
                PointF end
            )
            {
                Label = label;
                Start = start;
                End = end;
            }

            public string Label { get { return _label; } set { _label = value; } }
            public PointF Start { get { return _start; } set { _start = value; } }
            public PointF End { get { return _end; } set { _end = value; } }
            
            private string _label;
            private PointF _start;
            private PointF _end;
        }

        /// <summary>
        /// Snapshot of a spine label plus the geometry of the image it was drawn on: position,
        /// axes, size and spacing. ReferenceSpineLabel projects lines into that image using only
        /// these values.
        /// </summary>
        public class SpineLabelReference
        {
            public SpineLabelReference(AnnotationSpineLabel annotation, string imageSOPInstanceUID, int frameNumber, string frameOfRefUID,
                Vector3D patientPos, Plane imagePlane, Vector3D orientationX, Vector3D orientationY,
                int width, int height, float pixelSpacingX, float pixelSpacingY, Vector3D patientPoint)
            {
                SpineLabelAnnotation = annotation;
                ImageSOPInstanceUID = imageSOPInstanceUID;
                FrameNumber = frameNumber;
                FrameOfRefUID = frameOfRefUID;
                PatientPos = patientPos;
                ImagePlane = imagePlane;
                OrientationX = orientationX;
                OrientationY = orientationY;
                Width = width;
                Height = height;
                PixelSpacingX = pixelSpacingX;
                PixelSpacingY = pixelSpacingY;
                PatientPoint = patientPoint;
            }

            public AnnotationSpineLabel SpineLabelAnnotation { get { return _annotation; } set { _annotation = value; } }
            public string ImageSOPInstanceUID { get { return _imageSOPInstanceUID; } set { _imageSOPInstanceUID = value; } }
            public int FrameNumber { get { return _frameNumber; } set { _frameNumber = value; } }
            public string FrameOfRefUID { get { return _frameOfRefUid; } set { _frameOfRefUid = value; } }
            public Vector3D PatientPos { get { return _patientPosition; } set { _patientPosition = value; } }
            public Plane ImagePlane { get { return _imagePlane; } set { _imagePlane = value; } }
            public Vector3D OrientationX { get { return _orientationX; } set { _orientationX = value; } }
            public Vector3D OrientationY { get { return _orientationY; } set { _orientationY = value; } }
            public int Width { get { return _width; } set { _width = value; } }
            public int Height { get { return _height; } set { _height = value; } }
            public float PixelSpacingX { get { return _pixelSpacingX; } set { _pixelSpacingX = value; } }
            public float PixelSpacingY { get { return _pixelSpacingY; } set { _pixelSpacingY = value; } }
            /// <summary>
            /// The point of the spine label in patient space.
            /// </summary>
            public Vector3D PatientPoint { get { return _patientPoint; } set { _patientPoint = value; } }

            private AnnotationSpineLabel _annotation;
            private string _imageSOPInstanceUID;
            private int _frameNumber;
            private string _frameOfRefUid;
            private Vector3D _patientPosition;
            private Plane _imagePlane;
            private Vector3D _orientationX;
            private Vector3D _orientationY;
            private int _width;
            private int _height;
            private float _pixelSpacingX;
            private float _pixelSpacingY;
            private Vector3D _patientPoint;
        }

        /// <summary>
        /// Starts from an empty image and clones a fixed set of elements, named by numeric tag,
        /// into it. Tags this image lacks are skipped by CopyElement. The result has no pixel data
        /// and, like every image, joins the static cache.
        /// </summary>
        public DicomImage CreateWithSameStudyInfo()
        {
            DicomImage image = new DicomImage();
            CopyElement(5242981, image.Dataset);
            CopyElement(1048608, image.Dataset);
            CopyElement(1048592, image.Dataset);
            CopyElement(1048624, image.Dataset);
            CopyElement(1048626, image.Dataset);
            CopyElement(1052688, image.Dataset);
            CopyElement(1048640, image.Dataset);
            CopyElement(528480, image.Dataset);
            CopyElement(528496, image.Dataset);
            CopyElement(524310, image.Dataset);
            CopyElement(524384, image.Dataset);
            CopyElement(524320, image.Dataset);
            CopyElement(524336, image.Dataset);
            CopyElement(528432, image.Dataset);
            CopyElement(2097168, image.Dataset);
            CopyElement(2097165, image.Dataset);
            CopyElement(3280946, image.Dataset);
            CopyElement(524432, image.Dataset);
            CopyElement(524416, image.Dataset);
            CopyElement(524368, image.Dataset);
            CopyElement(327691, image.Dataset);
            return image;
        }

        #endregion Position and Orientation Properties

        #endregion Properties

        #region View Creation

        /// <summary>
        /// Create a <see cref="DicomImageView"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="DicomImageView"/> created.
        /// </returns>
        public DicomImageView CreateView(bool throwException)
        {
            // Shortcut that creates a view of frame 0.
            return CreateView(0, throwException);
        }

        public DicomImageView CreateView(CreateViewDelegate createView, int frameNumber, bool throwException)
        {
            DicomImageView view = null;

            // The factory's view is registered here. When the factory is null or returns null, the
            // built-in CreateView registers its own view, so neither path adds the same view
            // twice.
            if (createView != null)
                view = createView(this, frameNumber, throwException);

            if (view == null)
                view = CreateView(frameNumber, throwException);
            else
                viewList.Add(view);

            return view;
        }

        /// <summary>
        /// Create a <see cref="DicomImageView"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="DicomImageView"/> created.
        /// </returns>
        public DicomImageView CreateView(int frameNumber, bool throwException)
        {
            DicomImageView view = null;
            // The GDI view is chosen only for grayscale, non-JPEG images while 8-bit display is
            // on; all other images get the GDI+ view. Every created view is recorded so TryClose
            // can tell that the image is still in use.
            if (DicomImageView.Using8BitDisplay && !_colorImage && !IsJpegCompressed)
                view = new GdiDicomImageView(this, frameNumber, throwException);
            else
                view = new GdiPlusDicomImageView(this, frameNumber, throwException);
            viewList.Add(view);

            return view;
        }

        /// <summary>
        /// Release the image if no views are using it anymore.
        /// </summary>
        /// <returns>True if the image was closed.</returns>
        public bool TryClose()
        {
            // Disposes only when no view is registered. Views must call UnregisterView first, or
            // the image stays open and cached.
            if (viewList.Count == 0)
            {
                lock (_cachedImages)
                {
                    _cachedImages.Remove(this);
                }
                base.Dispose();
                return true;
            }
            return false;
        }

        internal void RegisterView(DicomImageView view)
        {
            // Ignores duplicates, so one UnregisterView call always fully removes a view.
            if (!viewList.Contains(view))
                viewList.Add(view);
        }

        internal void UnregisterView(DicomImageView view)
        {
            viewList.Remove(view);
        }

        #endregion View Creation

        #region Reference Lines

        /// <summary>
        /// Return an array of reference infos. The array coresponds one-to-one
        /// with the array of 3D pos and orientation-pair vectors. Each reference
        /// info tells whether the reference is coplanar and whether it touches an
        /// edge of the referring image.
        /// </summary>
        /// <param name="images"></param>
        /// <param name="allowDifferentFrameOfReference"></param>
        /// <returns></returns>
        public Reference[] ReferenceImages(List<DicomImage> images, bool allowDifferentFrameOfReference)
        {
            // Make sure we have something to work with
            if (_patientPosition == null || _orientationX == null || _orientationY == null)
                return null;

            // Returns null when this image has no full geometry. Otherwise it returns one
            // Reference per input image, in the same order, so the results can be matched to the
            // input list by index.
            Vector3D thisImagesNormal = _orientationX.Cross(_orientationY);
            Reference[] retValue = new Reference[images.Count];
            for (int i = 0; i < images.Count; ++i)
                retValue[i] = ReferenceImage(images[i], thisImagesNormal, allowDifferentFrameOfReference);

            return retValue;
        }

        /// <summary>
        /// Get the spine label references that cross this image's plane
        /// </summary>
        /// <param name="spineLabelReferences">The spine label references to test</param>
        /// <returns></returns>
        public List<SpineLabelReference> GetSpineLabelReferences(List<SpineLabelReference> spineLabelReferences)
        {
            // Returns null when this image lacks geometry. Otherwise it keeps only the references
            // whose label region is crossed by this image's plane, in input order.
            if (_patientPosition == null || _orientationX == null || _orientationY == null)
                return null;

            Vector3D thisImagesNormal = _orientationX.Cross(_orientationY);
            List<SpineLabelReference> matches = new List<SpineLabelReference>();

            for(int i = 0; i < spineLabelReferences.Count; ++i)
            {
                SpineLabelReference spr = ReferenceSpineLabel(spineLabelReferences[i], thisImagesNormal);
                if(spr != null)
                    matches.Add(spr);
            }

            return matches;
        }

        /// <summary>
        /// Given a 3-D location (on the prescribed plane), this function will determing what
        /// value of pixel is stored at that location.
        /// </summary>
        /// <param name="rawImage"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public unsafe int GetPixelValue(byte[] rawImage, int x, int y)
        {
            // Color images return the third byte of the 3-byte pixel with no rescale. Images of 8
            // bits or less apply slope and intercept to the byte, and deeper images read a 16-bit
            // word that is signed when PixelRepresentation is positive. Example: a stored 1000
            // with slope 1 and intercept -1024 returns -24. Indexing is not range-checked, so x
            // and y must lie inside the image.
            int iRetValue = 0;
            if (_colorImage) iRetValue = rawImage[y * Width * 3 + x * 3 + 2];
            else if (BPP <= 8) iRetValue = (int)((rawImage[y * Width + x]) * Slope + Intercept);
            else
            {
                fixed (byte* pRaw = rawImage)
                {
                    if (_pixelRepresentation > 0)
                    {
                        short* pSourceB = (short*)pRaw;
                        iRetValue = (int)((pSourceB[y * Width + x]) * Slope + Intercept);
                    }
                    else
                    {
                        ushort* pSourceB = (ushort*)pRaw;
                        iRetValue = (int)((pSourceB[y * Width + x]) * Slope + Intercept);
                    }
                }
            }
            return iRetValue;
        }

        #endregion Reference Lines

        #region Structured Annotation Adapters
        
        public void CalibrateImage(PointF p1, PointF p2, float mm)
        {
            // Spacing is the known length divided by the pixel distance between the two points.
            // Points (0,0) and (30,40) are 50 pixels apart, so 10 mm gives 0.2 mm per pixel for
            // both axes.
            float dx = (p1.X - p2.X) * (p1.X - p2.X);
            float dy = (p1.Y - p2.Y) * (p1.Y - p2.Y);
            _dicomPixelSpacingX = _dicomPixelSpacingY = mm / (float)Math.Sqrt(dx + dy);

            // Stored as two strings, Y first and then X, in private tag 0x00050055.
            // GetOrchestratedMetaData reads that tag back in the same order when no standard
            // spacing exists.
            SetTag((DicomDataset.Tag)0x00050055, DicomDataset.LookupVR((DicomDataset.Tag)0x00050055), new object[] { _dicomPixelSpacingY.ToString(), _dicomPixelSpacingX.ToString() });
            FireChangedEvent(-1, true);
        }

        #endregion Structured Annotation Adapters
        /// <summary>
        /// Resize the image to the specified dimensions. This will only work if the image has
        /// a valid Pixel Spacing attribute. Padding will be placed wherever necessary.
        /// </summary>
        /// <param name="destWidth">Desired image width</param>
        /// <param name="destHeight">Desired image height</param>
        public unsafe void Resize(double destWidth, double destHeight)
        {
            // Needs standard or ultrasound spacing, because the target size is given in physical
            // units. A file that is still streaming cannot be edited.
            if (!HasPixelSpacing)
                throw new Exception(Strings.DicomImage0003);

            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot resize an image that is being streamed.");

            int currentWidth = this.Width;
            double currentPixelWidth = this.PixelSpacingX;
            int currentHeight = this.Height;
            double currentPixelHeight = this.PixelSpacingY;

            int requestedWidth = (int)(destWidth / PixelSpacingX);
            // Each target is divided by the spacing and cut to an int, then made even by moving
            // toward the physical target. With spacing 0.5, a width of 100.7 gives 201 pixels; 201
            // × 0.5 = 100.5 is below 100.7, so it becomes 202.
            int requestedHeight = (int)(destHeight / PixelSpacingY);
            // we want width and height to be even !!! Round up or down accordingly
            if (requestedWidth % 2 != 0)
                if (requestedWidth * PixelSpacingX < destWidth)
                    requestedWidth += 1;
                else
                    requestedWidth -= 1;
            if (requestedHeight % 2 != 0)
                if (requestedHeight * PixelSpacingY < destHeight)
                    requestedHeight += 1;
                else
                    requestedHeight -= 1;

            // Returns without changing anything or firing events when the even size already
            // matches the image.
            if(requestedWidth == Width && requestedHeight == Height)
                return; // nothing to do

            // At this point the actual requested width is some discreet number of pixels.  Resize the
            // bytes to best fit this.
            int xOffset = Math.Abs(Width - requestedWidth) / 2;
            // Both offsets center the old content. Shrinking a width from 512 to 400 skips 56
            // source columns, while growing from 512 to 600 leaves 44 padding columns on the left.
            int yOffset = Math.Abs(Height - requestedHeight) / 2;
            // Need to know where to start copying .....
            int bytesPerPixel = _colorImage ? 3 : (BPP + 7) / 8;
            // Strides use the old Width, because the buffers are copied before the Width and
            // Height setters run.
            int stride = Width * bytesPerPixel;
            int newStride = requestedWidth * bytesPerPixel;
            // The source start moves only when shrinking and the destination start moves only when
            // growing, so exactly one side of each axis is offset. Only the overlap, the smaller
            // of the two sizes, is copied.
            int sourceHeightStart = (requestedHeight < Height) ? yOffset : 0;
            int destHeightStart = (requestedHeight > Height) ? yOffset : 0;
            int newDataHeight = Math.Min(requestedHeight, Height);
            int sourceWidthStart = (requestedWidth < Width) ? xOffset : 0;
            int destWidthStart = (requestedWidth > Width) ? xOffset : 0;
            int sourceDataWidth = Math.Min(requestedWidth, Width);

            for (int frame = 0; frame < NumFrames; ++frame)
            {
                // A fresh buffer per frame, zero-filled by the runtime. Rows and columns outside
                // the copied overlap keep the background value.
                byte[] newPixelData = new byte[requestedWidth * requestedHeight * bytesPerPixel];

                // Clear the image data if appropriate - These things are the reducing agents that
                // cause intensities to become 0 for the BG
                if (PhotometricInterpretation == "MONOCHROME1" || PixelRepresentation == 1)
                    for (int i = 0; i < newPixelData.Length; ++i)
                        newPixelData[i] = 255;

                // Each frame's pixels are fetched uncompressed, then replaced whole by
                // SetPixelDataBuffer below.
                byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                fixed (byte* pRawData = rawPixelData)
                {
                    // Copies one row of the overlap per pass from the pinned source into the new
                    // buffer at the centered position.
                    for (int heightPos = 0; heightPos < newDataHeight; ++heightPos)
                    {
                        // Copy the bytes from the source data into the correct location in the destination data
                        Marshal.Copy(new IntPtr(pRawData + (sourceHeightStart + heightPos) * stride + sourceWidthStart * bytesPerPixel),
                            newPixelData, (destHeightStart + heightPos) * newStride + destWidthStart * bytesPerPixel,
                            sourceDataWidth * bytesPerPixel);
                    }
                }

                // Store the new bytes for this frame
                SetPixelDataBuffer(frame, newPixelData);
            }

            // Update the new image information
            Width = requestedWidth;
            // Width and Height go through the setters, which update the tags and fire Changed.
            // Listeners are then told that the pixel data changed for all frames.
            Height = requestedHeight;
            RaisePixelDataChanged(-1, false);
        }

        /// <summary>
        /// Crop the image to the specified rectangle. The new image size will be the width and
        /// height of the cropped region
        /// </summary>
        /// <param name="cropRect">DICOM Image (pixel) coordinates of cropped region</param>
        public unsafe void Crop(System.Drawing.Rectangle cropRect)
        {
            // A file that is still streaming cannot be edited. The rectangle is then clipped to
            // the image, and a clip with zero width or height leaves the image untouched.
            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot crop an image that is being streamed.");

            // Make sure that the region makes sense in terms of the existing dimensions
            cropRect = System.Drawing.Rectangle.Intersect(cropRect, new System.Drawing.Rectangle(0, 0, Width, Height));
            if (cropRect.Width == 0 || cropRect.Height == 0)
                return;

            // Bytes per pixel come from Bits Allocated (3 for color), and the old stride from the
            // current Width, both fixed before any frame is rewritten.
            int bytesPerPixel = _colorImage ? 3 : (BPP + 7) / 8;
            int stride = Width * bytesPerPixel;
            int newStride = cropRect.Width * bytesPerPixel;

            // Iterates the _numFrames field; other edit methods read the NumFrames property.
            for (int frame = 0; frame < _numFrames; ++frame)
            {
                byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                byte[] newPixelData = new byte[cropRect.Width * cropRect.Height * bytesPerPixel];
                
                fixed (byte* pNewData = newPixelData)
                {
                    for (int heightPos = 0; heightPos < cropRect.Height; ++heightPos)
                    {
                        // Copies cropRect.Width pixels from each source row, starting at the
                        // rectangle's offset, into the pinned destination row.
                        Marshal.Copy(rawPixelData, (heightPos + cropRect.Y) * stride + cropRect.X * bytesPerPixel,
                            new IntPtr(pNewData + heightPos * newStride), cropRect.Width * bytesPerPixel);
                    }
                }

                SetPixelDataBuffer(frame, newPixelData);
            }

            // Update the new image information
            Width = cropRect.Width;
            // The new size is written only after every frame has been rewritten, so the strides
            // above stay valid for the whole loop.
            Height = cropRect.Height;
            RaisePixelDataChanged(-1, false);
        }

        /// <summary>
        /// Black out the pixels in a DICOM image that are located within the bounds of a
        /// rectangle. Some information about the image will remain behind.
        /// </summary>
        /// <param name="rect">Rectangle specifying pixel-space bounds</param>
        public unsafe void BlackOutRect(System.Drawing.Rectangle rect)
        {
            // Clipping to the image keeps the pointer writes below inside the buffer. An empty
            // intersection returns without raising any event.
            rect = System.Drawing.Rectangle.Intersect(rect, new System.Drawing.Rectangle(0, 0, Width, Height));
            if (rect.Width == 0 || rect.Height == 0)
                return;

            // Only frame 0 is touched. The zeros are written directly into the buffer returned for
            // it, with no SetPixelDataBuffer call.
            byte[] pixelData = GetPixelDataBuffer(0, false);        // only change the base frame

            // Blacken whatever location has been specified by the caller
            fixed (byte* pData = pixelData)
            {
                // Color pixels are three consecutive bytes, so a column index is scaled by 3 and
                // all three bytes are zeroed.
                if (_colorImage)
                {
                    byte* _pData = pData;
                    for (int j = rect.Y; j < rect.Bottom; j++)
                    {
                        for (int i = rect.X * 3; i < rect.Right * 3; i += 3)
                        {
                            *(_pData + j * _width * 3 + i) = 0;
                            *((_pData + j * _width * 3 + i) + 1) = 0;
                            *((_pData + j * _width * 3 + i) + 2) = 0;
                        }
                    }
                }
                else if (BPP <= 8)
                {
                    byte* _pData = pData;
                    for (int j = rect.Y; j < rect.Bottom; j++)
                    {
                        for (int i = rect.X; i < rect.Right; i++)
                        {
                            *(_pData + j * _width + i) = 0;
                        }
                    }
                }
                else if (BPP <= 16)
                {
                    // Used for images allocating 9 to 16 bits: each pixel is one 16-bit word.
                    // Deeper images fall through every branch and stay unchanged.
                    ushort* _pData = (ushort*)pData;
                    for (int j = rect.Y; j < rect.Bottom; j++)
                    {
                      for (int i = rect.X; i < rect.Right; i++)
                        *(_pData + j*_width + i) = 0;
                    }
                }
            }

            // Reports frame 0 as changed, matching the single frame edited above.
            RaisePixelDataChanged(0, false);
        }

        /// <summary>
        /// Flip the DICOM image horizontally.
        /// </summary>
        public void FlipHorizontal()
        {
            lock (this)
            {
                // Adds a record that OnDicomFilePropertyChanged replays on later frames once the
                // file is unlocked. The current Width and Height are saved so the replay knows the
                // buffer size.
                _modifications.Add(new PixelDataOperationRecord(PixelDataOperation.FlipHorizontal, Width, Height));

                int bytesPerPixel = GetBytesPerPixel();
                Stream pixelDataStreamOriginal = GetFrameStream(0);
                // Stops when frame 0 has no stream, or when its stream is shorter than one full
                // uncompressed frame.
                if (pixelDataStreamOriginal == null || pixelDataStreamOriginal.Length < (Width * Height * bytesPerPixel))
                    return;

                // Change the image information first
                UpdateCalibrationVertical(Width, Height, true);
                // Regions and annotations are moved before the pixels, while Width and Height
                // still describe the current image; a flip keeps the size anyway.
                UpdateLineAnnotationsVertical(Width, Height, true);

                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                    byte[] newData = new byte[rawPixelData.Length];
                    // FlipIntoNewDataHorizontal reverses the order of rows, so the top row of each
                    // frame ends up at the bottom.
                    FlipIntoNewDataHorizontal(Width, Height, rawPixelData, newData);
                    SetPixelDataBuffer(frame, newData);
                }

                // Change some orientation info
                if (_patientPosition != null && _orientationX != null)
                {
                    // After the rows are reversed, the old bottom-left corner becomes the new
                    // origin. So the position moves Height × spacing along the old Y axis, and the
                    // Y axis is reversed.
                    PatientPosition = _patientPosition.Add(_orientationY.ScalarMultiply((Height) * _pixelSpacingY));
                    OrientationY = _orientationY.ScalarMultiply(-1);
                }
                RaisePixelDataChanged(-1, false);
            }
        }

        /// <summary>
        /// Flip the DICOM image vertically.
        /// </summary>
        public void FlipVertical()
        {
            lock (this)
            {
                // Recorded for replay after unlocking, as in FlipHorizontal.
                _modifications.Add(new PixelDataOperationRecord(PixelDataOperation.FlipVertical, Width, Height));
                int bytesPerPixel = GetBytesPerPixel();
                Stream pixelDataStreamOriginal = GetFrameStream(0);
                if (pixelDataStreamOriginal == null || pixelDataStreamOriginal.Length < (Width * Height * bytesPerPixel))
                    return;

                // Change the image information first
                UpdateCalibrationVertical(Width, Height, false);
                UpdateLineAnnotationsVertical(Width, Height, false);

                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                    byte[] newData = new byte[rawPixelData.Length];
                    // FlipIntoNewDataVertical reverses the pixels within each row, so the left
                    // edge ends up on the right.
                    FlipIntoNewDataVertical(Width, Height, rawPixelData, newData);
                    SetPixelDataBuffer(frame, newData);
                }

                // Change some orientation info
                if (_patientPosition != null && _orientationX != null)
                {
                    // After each row is mirrored, the old top-right corner becomes the new origin.
                    // So the position moves Width × spacing along X, and X is reversed.
                    PatientPosition = _patientPosition.Add(_orientationX.ScalarMultiply((Width) * _pixelSpacingX));
                    OrientationX = _orientationX.ScalarMultiply(-1);
                }
                RaisePixelDataChanged(-1, false);
            }
        }

        /// <summary>
        /// Rotate the DICOM image to the right 90 degrees.
        /// </summary>
        public void RotateRight()
        {
            // Rotation cannot run while the file is streaming. Unlike the flips, it throws here
            // instead of returning quietly.
            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot rotate an image that is being streamed.");

            lock (this)
            {
                int bytesPerPixel = GetBytesPerPixel();
                // A quarter turn swaps the dimensions. The new sizes are kept aside so the copying
                // below can still use the old Width and Height.
                int newWidth = Height;
                int newHeight = Width;
                Stream pixelDataStreamOriginal = GetFrameStream(0);
                if (pixelDataStreamOriginal == null || pixelDataStreamOriginal.Length < (Width * Height * bytesPerPixel))
                    return;

                // Change the image information first
                UpdateCalibrationHorizontal(Height, Width, true);
                // Passed (Height, Width, true): the transforms receive the new width first. A
                // point (x, y) then maps to (oldHeight - y, x), the clockwise mapping the pixel
                // copy uses.
                UpdateLineAnnotationsHorizontal(Height, Width, true);

                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                    byte[] newData = new byte[rawPixelData.Length];
                    // Example on a 3×2 frame, rows [a b c] and [d e f]: the result is 2 wide and 3
                    // high, with rows [d a], [e b] and [f c].
                    RotateIntoNewDataRight(Width, Height, rawPixelData, newData);
                    SetPixelDataBuffer(frame, newData);
                }
                // New width and height (reverse the sense since rotating)
                Width = newWidth;
                // Each setter fires its own Changed event, so listeners briefly see the new width
                // together with the old height.
                Height = newHeight;

                // Orientation changes for swapping X and Y
                if (_patientPosition != null && _orientationX != null)
                {
                    // Axes after a clockwise turn: the new X is the old Y reversed and the new Y
                    // is the old X. The position is moved along the old Y axis by the updated
                    // Height × Y spacing.
                    PatientPosition = _patientPosition.Add(_orientationY.ScalarMultiply(Height * _pixelSpacingY));
                    Vector3D tempOrientX = _orientationX;
                    Vector3D tempOrientY = _orientationY;
                    OrientationX = tempOrientY.ScalarMultiply(-1);
                    OrientationY = tempOrientX;
                }
            }

            // Raised outside the lock, unlike in RotateLeft.
            RaisePixelDataChanged(-1, false);
        }

        /// <summary>
        /// Rotate the DICOM image to the left 90 degrees.
        /// </summary>
        public void RotateLeft()
        {
            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot rotate an image that is being streamed.");

            lock (this)
            {
                // Same sequence as RotateRight but counter-clockwise. The flag false selects the
                // mapping (x, y) to (y, oldWidth - x) for regions and annotations.
                int bytesPerPixel = GetBytesPerPixel();
                int newWidth = Height;
                int newHeight = Width;
                Stream pixelDataStreamOriginal = GetFrameStream(0);
                if (pixelDataStreamOriginal == null || pixelDataStreamOriginal.Length < (Width * Height * bytesPerPixel))
                    return;

                // Change the image information first
                UpdateCalibrationHorizontal(Height, Width, false);
                UpdateLineAnnotationsHorizontal(Height, Width, false);

                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                    byte[] newData = new byte[rawPixelData.Length];
                    // Example on a 3×2 frame, rows [a b c] and [d e f]: the result has rows [c f],
                    // [b e] and [a d].
                    RotateIntoNewDataLeft(Width, Height, rawPixelData, newData);
                    SetPixelDataBuffer(frame, newData);
                }
                Width = newWidth;
                Height = newHeight;

                // Actual orientation changes (swap X and Y)
                if (_patientPosition != null && _orientationX != null)
                {
                    // Axes after a counter-clockwise turn: the new X is the old Y and the new Y is
                    // the old X reversed. The position moves along the old X by the updated Width
                    // × X spacing.
                    PatientPosition = _patientPosition.Add(_orientationX.ScalarMultiply(Width * _pixelSpacingX));
                    Vector3D tempOrientX = _orientationX;
                    Vector3D tempOrientY = _orientationY;
                    OrientationX = tempOrientY;
                    OrientationY = tempOrientX.ScalarMultiply(-1);
                }

                RaisePixelDataChanged(-1, false);
            }
        }

        /// <summary>
        /// Invert the pixels in a DICOM image. Invert.
        /// </summary>
        public unsafe void Invert()
        {
            // Color images return without any change or event.
            if (IsColorImage) // Inverting color images not yet fully supported.
            {
                return;
            }

            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot invert an image that is being streamed.");

            int width = Width;
            int height = Height;

            // The signed and unsigned branches below give complementary results. For signed data,
            // (Max - v) + Min equals -1 - v, the bitwise complement, so 10 becomes -11.
            bool signed = (this._pixelRepresentation != 0);

            for (int frame = 0; frame < _numFrames; ++frame)
            {
                byte[] rawPixelData = GetPixelDataBuffer(frame, false);
                byte[] newData = new byte[rawPixelData.Length];

                fixed (byte* pin = rawPixelData)
                fixed (byte* pout = newData)
                {
                    // Only BitsStored exactly 8 uses the byte path. Every other depth is treated
                    // as 16-bit words.
                    if (_bitsStored == 8)
                    {
                        int len = rawPixelData.Length;
                        if (signed)
                        {
                            sbyte* pIn = (sbyte*)pin;
                            sbyte* pOut = (sbyte*)pout;

                            for (int i = 0; i < len; i++)
                            {
                                *pOut = (sbyte)((sbyte.MaxValue - *pIn) + sbyte.MinValue);
                                pIn++;
                                pOut++;
                            }
                        }
                        else
                        {
                            byte* pIn = pin;
                            byte* pOut = pout;

                            // Unsigned bytes map v to 255 - v, so 10 becomes 245 and 0 becomes
                            // 255.
                            for (int i = 0; i < len; i++)
                            {
                                *pOut = (byte)(255 - *pIn);
                                pIn++;
                                pOut++;
                            }
                        }

                    }
                    else // greyscale (12 or 16 bit)
                    {
                        // Two bytes per sample, so the word count is half the buffer length.
                        int len = rawPixelData.Length / 2;
                        if (signed)
                        {
                            short* pIn = (short*)pin;
                            short* pOut = (short*)pout;

                            for (int i = 0; i < len; i++)
                            {
                                *pOut = (short)((short.MaxValue - *pIn) + short.MinValue);
                                pIn++;
                                pOut++;
                            }
                        }
                        else
                        {
                            ushort* pIn = (ushort*)pin;
                            ushort* pOut = (ushort*)pout;

                            // Each unsigned word v becomes 65535 - v, measured against the full
                            // 16-bit range.
                            for (int i = 0; i < len; i++)
                            {
                                *pOut = (ushort)(ushort.MaxValue - *pIn);
                                pIn++;
                                pOut++;
                            }
                        }
                    }
                }

                SetPixelDataBuffer(frame, newData);
            }
            RaisePixelDataChanged(-1, false);
        }

        #region Annotation Adapters

        public void SaveAnnotations()
        {
            // Asks each legacy overlay to serialize its frames back into its own overlay group
            // tags. This must run before Save for annotation edits to reach the file.
            for (int i = 0; i < Overlays.Count; ++i)
                Overlays[i].WriteToImage();
        }
        #endregion Annotation Adapters

        /// <summary>
        /// Save a DICOM image
        /// </summary>
        public override void Save()
        {
            // Locking on the image keeps the extra-chunk tag and the pixel edits, which take the
            // same lock, from changing while the dataset is written.
            lock (this)
            {
                PrepareForSave();
                base.Save();
            }
        }

        /// <summary>
        /// Same preparation as Save, for writing to a caller-supplied stream; Clone depends on
        /// this.
        /// </summary>
        public override void SaveTo(Stream stream)
        {
            lock (this)
            {
                PrepareForSave();
                base.SaveTo(stream);
            }
        }

        /// <summary>
        /// Ensures that the extra chunk counts are available for saving in their
        /// dataset tag
        /// </summary>
        private void PrepareForSave()
        {
            // With any nonzero chunk count, the counts go into private tag 0x00050051 as unsigned
            // shorts, one per frame. Otherwise the tag is removed, so a stale tag never survives a
            // save.
            if (HasExtraChunks)
            {
                Element extraChunkElement = GetElement((DicomDataset.Tag)0x00050051);
                if (extraChunkElement == null)
                {
                    // A new element takes one value per entry of the array, in frame order.
                    extraChunkElement = new Element(0x00050051u, VR.US);
                    foreach (byte extraChunk in _extraChunks)
                        extraChunkElement.Add((ushort)extraChunk);
                    AddElement(extraChunkElement);
                }
                else
                {
                    // An existing element is overwritten index by index with the current counts.
                    for (int i = 0; i < _extraChunks.Length; ++i)
                        extraChunkElement.SetValue(i, (ushort)_extraChunks[i]);
                }
            }
            else
                Remove((DicomDataset.Tag)0x00050051);
        }

        public void ClearAnnotationInProgress()
        {
            // Clears the in-progress annotation on every frame. Without a manager there is nothing
            // to clear.
            if (AnnotationManager != null)
            {
                for (int i = 0; i < NumFrames; ++i)
                {
                    AnnotationManager.SetActiveAnnotation(InstanceUID, i, null);
                }
            }
        }

        public void SetAnnotationInProgressAsCompleted(int frameNumber)
        {
            if (AnnotationManager != null)
            {
                // Only a valid in-progress annotation is finished. An invalid or missing one stays
                // as it is and raises nothing.
                Annotation annot = AnnotationManager.GetActiveAnnotation(InstanceUID, frameNumber);
                if (annot != null && annot.IsValid())
                {
                    annot.Complete = true;
                    AnnotationManager.SetActiveAnnotation(InstanceUID, frameNumber, null);
                    // The order matters: the annotation is cleared as active before it is added as
                    // stored, so it is never both at once. The flag tells the manager whether the
                    // image has more than one frame.
                    AnnotationManager.AddAnnotation(annot, InstanceUID, SOPClassUid, frameNumber, NumFrames>1);
                    OnAnnotationComplete(annot);
                    FireChangedEvent(frameNumber, false);
                }
            }
        }

        /// <summary>
        /// Make this image represent a single frame.
        /// This will not do anything if the image is already a single frame
        /// because it would be pointless.
        /// </summary>
        /// <param name="frameNumber">the frame to copy into our new single frame</param>
        public void ConvertToSingleFrame(int frameNumber)
        {
            // Returns quietly for single-frame images and for frame numbers out of range, so
            // callers need not check first.
            if (NumFrames == 1 || frameNumber >= NumFrames || frameNumber < 0)
                return;

            if (MyDicomFile.IsLocked)
                throw new Exception("Cannot convert an image that is being streamed into a single frame image.");

            // The chosen frame's stream is fetched before the pixel data element is removed,
            // because removing it would discard every frame.
            Stream buffer = GetFrameStream(frameNumber);
            if (buffer != null)
            {
                // Removing the frame-count tags, including private 0x00050063, makes the result
                // read as a plain single-frame image. GetApplicableFrameRange then finds no stored
                // frame count.
                Remove(DicomDataset.Tag.PIXEL_DATA);
                Remove(DicomDataset.Tag.NUMBER_OF_FRAMES);
                Remove((DicomDataset.Tag)0x00050063);
                SetPixelDataStream(frameNumber, buffer);
                // The frame count is set directly. The events then report the kept frame index as
                // changed, with needsSaving true.
                _numFrames = 1;
                FireChangedEvent(frameNumber, true);
                RaisePixelDataChanged(frameNumber, false);
            }
        }

        public unsafe void PadToEvenDimensions()
        {
            if (MyDicomFile.IsLocked)
            {
                throw new Exception("Cannot pad an image that is being streamed to even dimensions.");
            }

            // Adds one column or row only when a dimension is odd: 511×300 becomes 512×300, with
            // the new column zero-filled on the right.
            int newWidth = Width + (Width % 2);
            int newHeight = Height + (Height % 2);

            if (newWidth != Width || newHeight != Height)
            {
                // create new pixel data stream(s)
                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    int bpp = GetBytesPerPixel();
                    byte[] newData = new byte[newWidth * newHeight * bpp];
                    byte[] oldData = GetPixelDataBuffer(frame, false);
                    // copy the old data in, leaving the extra empty space
                    fixed (byte* pNewData = newData)
                    {
                        for (int row = 0; row < Height; row++)
                        {
                            // Each old row is copied to the start of a wider destination row. The
                            // extra bytes at the row end and the extra row at the bottom stay
                            // zero.
                            Marshal.Copy(oldData, row * Width * bpp, new IntPtr(pNewData + row * newWidth * bpp), Width * bpp);
                        }
                    }
                    SetPixelDataBuffer(frame, newData);
                }

                Width = newWidth;
                Height = newHeight;
                RaisePixelDataChanged(-1, false);
            }
        }

#region Oriented Image Information

        /// <summary>
        /// Get the distance from this image's plane of a given patient point in space
        /// </summary>
        /// <param name="p">The point to find the distance from</param>
        /// <returns>The distance from the plane to the point in space</returns>
        public float DistanceFromImagePlane(Vector3D p)
        {
            if (_orientationX == null || _orientationY == null)
                return 0;
            // The normal's length is not normalized, so the result is a true distance only for
            // unit orientation vectors, which is what the orientation tag normally holds.
            Vector3D n = _orientationX.Cross(_orientationY); // The normal to this image plane
            Vector3D q = PatientPosition; // Top Left Hand Corner of image in 3D space)
            // This is |n · (q - p)|. For an axial image at z = 10 with normal (0,0,1), a point at
            // z = 25 is 15 away. Without orientation the result is 0.
            return Math.Abs(n.x * (q.x - p.x) + n.y * (q.y - p.y) + n.z * (q.z - p.z));
        }

        /// <summary>
        /// Get the patient position from an image point
        /// </summary>
        /// <param name="ip">The point on the image, where 0,0 is the upper left hand corner of the image</param>
        /// <returns>The patient point</returns>
        public DicomImage.Vector3D PatientPointFromImagePoint(Point ip)
        {
            if (_orientationX == null || _orientationY == null)
                return null;
            // Position + X × (column × X spacing) + Y × (row × Y spacing). With origin (0,0,0),
            // unit X and Y axes and spacing 0.5, the pixel (10, 20) maps to (5, 10, 0). Without
            // orientation the result is null.
            DicomImage.Vector3D w = _orientationX.ScalarMultiply((float)ip.X * PixelSpacingX);
            DicomImage.Vector3D h = _orientationY.ScalarMultiply((float)ip.Y * PixelSpacingY);
            return PatientPosition.Add(w).Add(h);
        }

        /// <summary>
        /// Get the point on the image from a 3d point. Note that if the 3d point is 
        /// not on the image plane, the point is projected onto the image plane.
        /// </summary>
        /// <param name="p"> The 3D point</param>
        /// <returns>The point on the image</returns>
        public Point ImagePointProjectionFromPatientPoint(Vector3D p)
        {
            if (_orientationX == null || _orientationY == null)
                return Point.Empty;

            // Find the offset between the image position and the point; projecting it onto
            // the in-plane axes drops the component normal to the image
            Vector3D delta = p.Subtract(PatientPosition);
            // Project this line segment onto the in-plane axes
            float xp = delta.Dot(_orientationX) / PixelSpacingX;
            // Inverse of PatientPointFromImagePoint for unit axes. The dot products drop any
            // offset along the normal, so (5, 10, 3) maps back to pixel (10, 20) after rounding.
            // Without orientation the result is Point.Empty.
            float yp = delta.Dot(_orientationY) / PixelSpacingY;
            // Create the point in space....
            return new Point((int)Math.Round(xp), (int)Math.Round(yp));
        }
    #endregion

         #region Transcoding Impl

        /// <summary>
        /// Compress the underlying images using a JPEG2000 compression.
        /// </summary>
        /// <param name="ratio">Compression ratio.</param>
        /// <example>
		/// 1. JPEG 2000
		/// See Table 8-2.  JPEG 2000 Compression Options
		/// 0   Default, automatic 
		/// 1   Lossless/Reversible/5-3 wavelet
		/// 2   Lossy/Irreversible/9-7 wavelet
		/// </example>
        public override float Compress(int ratio)
        {
            // A file that failed to load reports a ratio of 0 and is left alone.
            if(ErrorLoadingFile)
                return 0;
            
            return base.Compress(ratio);
        } 

       public override float CompressJPEG()
       {
           // Same guard as Compress: nothing is compressed for a file that failed to load.
           if (ErrorLoadingFile)
               return 0;
           return base.CompressJPEG();
       }

        /// <summary>
        /// Decompress any compressed underlying frames.
        /// </summary>
        public override void Decompress()
        {
            // A file that failed to load is skipped without taking the lock.
            if (ErrorLoadingFile)
                return;

            lock (this)
            {
                // The CT correction can only run after decompression, because the metadata read
                // skips compressed images. The flag keeps it to one run per image.
                base.Decompress();
                // Applies when the row axis points mostly along negative x and the modality is CT.
                // FlipVertical then mirrors each row and reverses X, so the row axis points along
                // positive x.
                if (HasImageOrientation && !_hasOrientationBeenCorrected &&
                    Math.Abs(OrientationX.x) > Math.Abs(OrientationX.y) &&
                    Math.Abs(OrientationX.x) > Math.Abs(OrientationX.z) &&
                    OrientationX.x < 0 &&
                    _modality == "CT")
                {
                    FlipVertical();
                    _hasOrientationBeenCorrected = true;
                }
            }
        }
               
        #endregion Transcoding Impl

        #region Color Conversions
        public static void RGBToHSV(byte r, byte g, byte b, out byte h, out byte s, out byte v)
        {
            // scale from 0 to 255 to 0 to 1
            float redX = r * 0.0039215683f;
            float greenY = g * 0.0039215683f;
            float blueZ = b * 0.0039215683f;

            // The minimum and maximum of the scaled components set value and saturation. Their
            // difference also serves as the divisor for hue, which is why a difference of 0 is
            // handled separately.
            float minimum = Math.Min(redX, Math.Min(greenY, blueZ));
            float maximum = Math.Max(redX, Math.Max(greenY, blueZ));
            float delta = maximum - minimum;

            // Value is the largest component back in the 0 to 255 range. Bitmap import keeps only
            // this channel as its gray level.
            v = (byte)(maximum * 255);

            // If delta == 0, grey with undefined hue and 0 saturation... 
            // so arbitrarily choose 0 for hue, saturation
            if (delta == 0.0f)
            {
                h = s = 0;
                return;
            }

            // If delta != 0, then saturation = delta / max
            s = (byte)(delta / maximum * 255);

            // Calculate (normalized) distance from white for each component
            float dR = (((maximum - redX) / 6) + (delta / 2)) / delta;
            // For red (255, 0, 0): delta is 1, so dR is 0.5 and dG and dB are both 2/3. Red is the
            // maximum, hue is dB - dG = 0, and h is 0.
            float dG = (((maximum - greenY) / 6) + (delta / 2)) / delta;
            float dB = (((maximum - blueZ) / 6) + (delta / 2)) / delta;

            // The checks run in red, green, blue order, so ties go to the earlier channel. Green
            // (0, 255, 0) gives 1/3 + dR - dB = 1/3, an h of about 85.
            float hue = 0.0f; // Because the initial condition is that the red is the max.
            // r is the max...
            if (redX == maximum)
                hue = dB - dG;
            // g is the max...
            else if (greenY == maximum)
                hue = (1.0f / 3.0f) + dR - dB;
            // b is the max...
            else if (blueZ == maximum)
                hue = (2.0f / 3.0f) + dG - dR;

            // Brings the hue back into [0, 1] before it is scaled to a byte.
            if (hue < 0.0f)
                hue += 1;
            else if (hue > 1.0f)
                hue -= 1;

            h = (byte)(hue * 255);
        }

        public static void HSVToRGB(byte h, byte s, byte v, out byte r, out byte g, out byte b)
        {
            // if s == 0, then h = -1 (undefined)
            if (s == 0)
            {
                r = g = b = v;
                return;
            }
            // Otherwise, do the following...
            float fH = h * 0.0039215683f;
            // Back to the 0 to 1 range. The variables f, p and q below are the three intermediate
            // channel levels used by each sector.
            float fS = s * 0.0039215683f;
            float fV = v * 0.0039215683f;

            fH *= 6;
            // The hue is split into sectors 0 to 5, and the fractional part (fH - i) drives the
            // rising or falling channel. An h near 255 gives i = 6, which the default branch
            // handles like sector 5.
            int i = (int)fH;		// Largest integer in fH
            float f = fV * (1 - fS);
            float p = fV * (1 - fS * (fH - i));
            float q = fV * (1 - fS * (1 - (fH - i)));

            float red, green, blue;

            // Example: h 0, s 255, v 255 lands in sector 0 with red 1, green q = 0 and blue f = 0,
            // which returns (255, 0, 0), the inverse of the RGBToHSV red example.
            switch (i)
            {
                case 0:
                    red = fV;
                    green = q;
                    blue = f;
                    break;
                case 1:
                    red = p;
                    green = fV;
                    blue = f;
                    break;
                case 2:
                    red = f;
                    green = fV;
                    blue = q;
                    break;
                case 3:
                    red = f;
                    green = p;
                    blue = fV;
                    break;
                case 4:
                    red = q;
                    green = f;
                    blue = fV;
                    break;
                default: /* case 5 */
                    red = fV;
                    green = f;
                    blue = p;
                    break;
            }
            r = (byte)(red * 255);
            g = (byte)(green * 255);
            b = (byte)(blue * 255);
        }
        #endregion Color Conversions

        #region File Constructors

        public unsafe void SetPixelDataFromBitmap(int frame, Bitmap bitmap)
        {
            // The dimensions are set first, so the LockBits rectangle and the buffer sizes below
            // follow the bitmap.
            Width = (int)bitmap.Width;
            Height = (int)bitmap.Height;

            // GDI+ converts the bitmap to 24bpp on locking if needed. In memory each pixel is then
            // ordered blue, green, red.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                // The image is redefined as 8-bit unsigned samples, which the window tags assume.
                // Removing any VOI LUT lets that window apply.
                SetInteger(DicomDataset.Tag.BITS_ALLOCATED, (int)8);
                _bitsStored = 8;
                SetInteger(DicomDataset.Tag.BITS_STORED, _bitsStored);
                SetInteger(DicomDataset.Tag.HIGH_BIT, 7);
                SetInteger(DicomDataset.Tag.WINDOW_CENTER, 128);     // Set the level and width to make opaque...
                SetInteger(DicomDataset.Tag.WINDOW_WIDTH, 256);
                SetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, 0);
                _pixelRepresentation = 0;
                SetInteger(DicomDataset.Tag.PIXEL_PADDING_VALUE, 0);

                Remove(DicomDataset.Tag.VOI_LUT);

                int width = Width;
                // The DICOM buffer is packed at Width × 3 bytes per row. The bitmap rows use
                // data.Stride, which GDI+ pads to a multiple of 4 bytes, so source rows are found
                // through the stride.
                int widthWithPaddingBytes = Width * 3;
                int height = Height;

                byte[] newData = null;

                // The choice follows the existing Photometric Interpretation tag, which this
                // method does not change, so a caller must set it before importing.
                _colorImage = PhotometricInterpretation.IndexOf("MONOCHROME") < 0;

                if (_colorImage)
                {
                    SetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, 3);
                    Remove(DicomDataset.Tag.RESCALE_INTERCEPT);
                    Remove(DicomDataset.Tag.RESCALE_SLOPE);
                    SetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, 0);

                    // Copy the bitmap data from the bitmap to the buffer
                    newData = new byte[width * height * 3];
                    for (int h = 0; h < height; h++)
                    {
                        for (int w = 0; w < widthWithPaddingBytes; w += 3)
                        {
                            // Swaps GDI's blue, green, red order into the red, green, blue order
                            // expected with planar configuration 0.
                            newData[(h * widthWithPaddingBytes) + w + 2] = ((byte*)data.Scan0.ToPointer())[(h * data.Stride) + w];
                            newData[(h * widthWithPaddingBytes) + w + 1] = ((byte*)data.Scan0.ToPointer())[((h * data.Stride) + w) + 1];
                            newData[(h * widthWithPaddingBytes) + w + 0] = ((byte*)data.Scan0.ToPointer())[((h * data.Stride) + w) + 2];
                        }
                    }
                }
                else
                {
                    // Grayscale import declares a full 0 to 255 pixel range with identity rescale
                    // and one sample per pixel. The window properties below also write the private
                    // window tags.
                    SetInteger(DicomDataset.Tag.SMALLEST_VALID_PIXEL_VALUE_RETIRED, 0);
                    SetInteger(DicomDataset.Tag.LARGEST_VALID_PIXEL_VALUE_RETIRED, 255);
                    SetInteger(DicomDataset.Tag.SMALLEST_IMAGE_PIXEL_VALUE, 0);
                    SetInteger(DicomDataset.Tag.LARGEST_IMAGE_PIXEL_VALUE, 255);
                    SetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, 1);
                    SetInteger(DicomDataset.Tag.RESCALE_INTERCEPT, 0);
                    _intercept = 0;
                    SetInteger(DicomDataset.Tag.RESCALE_SLOPE, 1);
                    _slope = 1;
                    Remove(DicomDataset.Tag.PLANAR_CONFIGURATION);
                    WindowCenter = 128;     // Set the level and width to make opaque...
                    WindowWidth = 256;

                    newData = new byte[width * height];
                    for (int h = 0; h < height; h++)
                    {
                        // The row start is found by stride, then three bytes are consumed per
                        // pixel in blue, green, red order.
                        byte* pDataLine = ((byte*)data.Scan0.ToPointer()) + (h * data.Stride);
                        for (int w = 0; w < width; w++)
                        {
                            byte blue = *pDataLine++;
                            byte green = *pDataLine++;
                            byte red = *pDataLine++;
                            // Only the value channel (the largest of red, green and blue) is kept
                            // as the gray level. A pixel (200, 50, 10) becomes about 200.
                            DicomImage.RGBToHSV(red, green, blue, out red, out green, out blue);
                            newData[(h * width) + w] = blue;
                        }
                    }
                }

                // The buffer is stored before the finally block unlocks the bitmap. This method
                // raises no pixel-changed event itself.
                SetPixelDataBuffer(frame, newData);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public unsafe void SetDicomFromBitmap(int frame, Bitmap originalBitmap, bool forceGray)
        {
            // Unlike SetPixelDataFromBitmap, this method sets Photometric Interpretation itself
            // and decides between color and gray from the bitmap format and forceGray.
            Width = (int)originalBitmap.Width;
            Height = (int)originalBitmap.Height;

            SetInteger(DicomDataset.Tag.BITS_ALLOCATED, (int)8);
            SetInteger(DicomDataset.Tag.BITS_STORED, 8);
            SetInteger(DicomDataset.Tag.HIGH_BIT, 7);
            SetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, 0);
            _pixelRepresentation = 0;
            _bitsStored = 8;
            // The window properties write the private window tags, so these values win on the next
            // metadata read.
            WindowCenter = 127;     // Set the level and width to make opaque...
            WindowWidth = 256;        

            // Only these two RGB formats go through the color-capable path. Every other format is
            // read as 8-bit indexed data.
            if (originalBitmap.PixelFormat == PixelFormat.Format32bppRgb ||
                originalBitmap.PixelFormat == PixelFormat.Format24bppRgb)
            {
                // Redrawing into a fresh 24bpp bitmap gives a known blue, green, red layout with
                // no alpha byte before the bytes are read. Both the bitmap and the Graphics object
                // are disposed by the using blocks.
                using (Bitmap correctFormat = new Bitmap(originalBitmap.Width, originalBitmap.Height, PixelFormat.Format24bppRgb))
                {
                    using (Graphics gr = Graphics.FromImage(correctFormat))
                        gr.DrawImage(originalBitmap, 0, 0, correctFormat.Width, correctFormat.Height);

                    BitmapData data = correctFormat.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                    try
                    {
                        int width = Width;
                        int widthWithPaddingBytes = Width * 3;
                        int height = Height;
                        byte[] newData = null;

                        // forceGray keeps only the value channel, as in SetPixelDataFromBitmap,
                        // and declares MONOCHROME2 with one sample.
                        if (forceGray)
                        {
                            _colorImage = false;
                            SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
                            SetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, 1);
                            newData = new byte[width * height];
                            for (int h = 0; h < height; h++)
                            {
                                byte* pDataLine = ((byte*)data.Scan0.ToPointer()) + (h * data.Stride);
                                for (int w = 0; w < width; w++)
                                {
                                    byte blue = *pDataLine++;
                                    byte green = *pDataLine++;
                                    byte red = *pDataLine++;
                                    DicomImage.RGBToHSV(red, green, blue, out red, out green, out blue);
                                    newData[(h * width) + w] = blue;
                                }
                            }

                        }
                        else
                        {
                            // Color output is interleaved red, green, blue (planar configuration
                            // 0), with the same per-pixel byte swap as SetPixelDataFromBitmap.
                            _colorImage = true;
                            SetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, 3);
                            SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
                            SetInteger(DicomDataset.Tag.PLANAR_CONFIGURATION, 0);
                            newData = new byte[width * height * 3];
                            for (int h = 0; h < height; h++)
                            {
                                for (int w = 0; w < widthWithPaddingBytes; w += 3)
                                {
                                    newData[(h * widthWithPaddingBytes) + w + 2] = ((byte*)data.Scan0.ToPointer())[(h * data.Stride) + w];
                                    newData[(h * widthWithPaddingBytes) + w + 1] = ((byte*)data.Scan0.ToPointer())[((h * data.Stride) + w) + 1];
                                    newData[(h * widthWithPaddingBytes) + w + 0] = ((byte*)data.Scan0.ToPointer())[((h * data.Stride) + w) + 2];
                                }
                            }
                        }

                        SetPixelDataBuffer(frame, newData);
                    }
                    finally
                    {
                        correctFormat.UnlockBits(data);
                    }
                }
            }
            else
            {
                // Other formats are locked as 8bpp indexed, and the raw index bytes become gray
                // levels. The bitmap's palette is not consulted.
                BitmapData data = originalBitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

                try
                {
                    SetString(DicomDataset.Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
                    SetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, 1);
                    byte value;
                    int width = Width;
                    int height = Height;
                    byte[] newData = null;

                    newData = new byte[width * height];
                    for (int h = 0; h < height; h++)
                    {
                        byte* pDataLine = ((byte*)data.Scan0.ToPointer()) + (h * data.Stride);
                        for (int w = 0; w < width; w++)
                        {
                            value = *pDataLine++;
                            newData[(h * width) + w] = value;
                        }
                    }

                    SetPixelDataBuffer(frame, newData);
                }
                finally
                {
                    originalBitmap.UnlockBits(data);
                }
            }

            // Both import paths leave identity rescale and a source rectangle covering the whole
            // bitmap, then notify listeners that all frames changed.
            Remove(DicomDataset.Tag.RESCALE_SLOPE);
            _slope = 1;
            Remove(DicomDataset.Tag.RESCALE_INTERCEPT);
            _intercept = 0;
            _sourceRect = new Rectangle(0, 0, Width, Height);
            RaisePixelDataChanged(-1, false);
        }

        #endregion File Constructors

        #region Element Changing Handling

        protected override void OnDicomFileElementValueChanged(ElementValueChangedEventArgs e)
        {
            VrDictionary.Tags tagEditing = e.ElementTag;
            // Tag 0x7FE00010 changing while the file is locked (the state the edit methods call
            // streaming) means more data has arrived. Listeners are told with
            // justAppendedCompressedData true, which leaves HasPixelDataChanged alone.
            if (tagEditing == (VrDictionary.Tags)0x7FE00010 && MyDicomFile.IsLocked)
            {
                SetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, _compressionRatio);
                FireChangedEvent(e.ValueIndex, false);
                RaisePixelDataChanged(e.ValueIndex, true);
            }
        }

        protected override void OnDicomFilePropertyChanged(string propertyName)
        {
            // Runs when locking ends. It first cleans up the compression ratio, then reapplies the
            // recorded flips to every frame of the now complete data.
            if (propertyName == "IsLocked" && MyDicomFile.IsLocked == false)           // Just un-Locked the file
            {
                // If we are going from compressed to uncompressed...delete the Compression Ratio if it is in the image
                if (Dataset.Exists((VrDictionary.Tags)0x00282112))
                {
                    // A missing Lossy Image Compression value counts as 0. Nulls and spaces are
                    // stripped before parsing, and a value that is not an integer makes int.Parse
                    // throw FormatException.
                    int compressed = 0;
                    string lossyImageCompression = string.Empty;
                    if (GetString(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION, ref lossyImageCompression) == true)
                    {
                        lossyImageCompression = lossyImageCompression.Replace("\0", string.Empty).Trim();
                        compressed = int.Parse(lossyImageCompression.Trim());
                    }

                    // A value of 0 means the data is not lossy, so the cached ratio and its tag
                    // are both cleared.
                    if (compressed == 0)
                    {
                        _compressionRatio = 0;
                        Remove(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO);
                    }
                }

                // We have to push changes to the actual frame in case anyone else trying to read them from 
                // the pixel data buffer.
                bool noSaveYet = true;
                // The element count (VM) of this element drives the loop, one pass per stored
                // frame value.
                Element pixelData = MyDicomFile.DataSet.Get((VrDictionary.Tags)0x7FE00010);

                if(pixelData != null)
                {
                    for (int i = 0; i < pixelData.VM; ++i)
                    {
                        // Have to reapply changes that have been made...
                        if (_modifications.Count > 0)
                        {
                            // Each record is replayed in the order the flips were made, reading
                            // the frame's current buffer and writing the transformed copy back.
                            foreach (PixelDataOperationRecord md in _modifications)
                            {
                                bool doOperation = true;
                                // Update the raw data to change the frame
                                byte[] newData = GetPixelDataBuffer(i, false); // Don't save, just this once!
                                byte[] origData = new byte[newData.Length];

                                switch (md.operation)
                                {
                                    case PixelDataOperation.FlipHorizontal:
                                        FlipIntoNewDataHorizontal(md.width, md.height, newData, origData);
                                        break;
                                    case PixelDataOperation.FlipVertical:
                                        FlipIntoNewDataVertical(md.width, md.height, newData, origData);
                                        break;
                                    case PixelDataOperation.RotateRight:
                                        RotateIntoNewDataRight(md.width, md.height, newData, origData);
                                        break;
                                    case PixelDataOperation.RotateLeft:
                                        RotateIntoNewDataLeft(md.width, md.height, newData, origData);
                                        break;
                                    default:
                                        doOperation = false;
                                        break;
                                }

                                // Only the operations listed in the switch replace the buffer. Any
                                // other record value leaves the frame untouched.
                                if (doOperation)
                                    SetPixelDataBuffer(i, origData);
                            }
                            noSaveYet = false;
                        }

                        // A frame that was replayed is reported as needing a save and as a real
                        // pixel change. An untouched frame is reported as only appended data.
                        FireChangedEvent(i, !noSaveYet);
                        RaisePixelDataChanged(i, noSaveYet);
                    }
                }
            }
        }
        #endregion Element Changing Handling

        #region Extra Chunks
        // Extra chunks used by OSIRIX to offset the chunks from the pixel data
        // specifies the number of chunks after the pixel data (NOT including the
        // pixel data itself
        public bool HasExtraChunks
        {
            // An array that exists but holds only zeros counts as no extra chunks, so
            // PrepareForSave removes the tag in that case.
            get
            {
                // Can't have extra chunks if we don't have a valid array
                bool hasExtraChunks = _extraChunks != null;
                if (hasExtraChunks)
                {
                    // All the values may be set to zero .... no extra chunks then
                    int total = 0;
                    foreach (byte extraChunk in _extraChunks)
                        total += extraChunk;
                    hasExtraChunks = total > 0;
                }
                return hasExtraChunks;
            }
            set
            {
                // Setting false discards the counts. Setting true only allocates zeros, one per
                // frame, so HasExtraChunks stays false until a nonzero count is set.
                if (!value)
                    _extraChunks = null;
                else
                {
                    if (_extraChunks == null)
                        _extraChunks = new byte[NumFrames];
                }
            }
        }

        public void SetNumExtraChunks(int frame, int num)
        {
            // A fresh zero array, one entry per frame, is created when no nonzero count exists
            // yet.
            if (!HasExtraChunks)
                _extraChunks = new byte[NumFrames];
            // Counts are stored as bytes, so values above 255 wrap: 300 is kept as 44. The frame
            // must be below NumFrames as it was when the array was allocated.
            _extraChunks[frame] = (byte)num;
        }

        #endregion Extra Chunks

        #region Abstract DicomFile Implementation Member Overrides

        internal void CreateLegacyOverlay(string userName)
        {
            // The Overlay constructor adds itself to _overlays, so the new object does not need to
            // be kept here.
            new Overlay(this, userName);
        }

        protected override void AddNecessaryTags(ArrayList tags)
        {
            // Extends the base class's tag list with the image tags this class reads, including
            // the old private window, zoom, spacing and extra chunk tags.
            base.AddNecessaryTags(tags);
            tags.Add(DicomDataset.Tag.IMAGE_LATERALITY);
            tags.Add(DicomDataset.Tag.IMAGE_ORIENTATION_PATIENT);
            tags.Add(DicomDataset.Tag.IMAGE_POSITION_PATIENT);
            tags.Add(DicomDataset.Tag.PIXEL_SPACING);
            tags.Add(DicomDataset.OldMeltavexTag.NR_PIXEL_SPACING);
            tags.Add(DicomDataset.Tag.IMAGER_PIXEL_SPACING);
            tags.Add(DicomDataset.Tag.WINDOW_CENTER);
            tags.Add(DicomDataset.Tag.WINDOW_WIDTH);
            tags.Add(DicomDataset.OldMeltavexTag.NR_WINDOW_CENTER);
            tags.Add(DicomDataset.OldMeltavexTag.NR_WINDOW_WIDTH);
            tags.Add(DicomDataset.OldMeltavexTag.NR_ZOOM_WIDTH);
            tags.Add(DicomDataset.OldMeltavexTag.NR_ZOOM_HEIGHT);
            tags.Add(DicomDataset.OldMeltavexTag.NR_ZOOM_X);
            tags.Add(DicomDataset.OldMeltavexTag.NR_ZOOM_Y);
            tags.Add(DicomDataset.Tag.RESCALE_SLOPE);
            tags.Add(DicomDataset.Tag.RESCALE_INTERCEPT);
            tags.Add(DicomDataset.OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS);
            tags.Add(DicomDataset.Tag.MASK_SUBTRACTION_SEQUENCE);
            tags.Add(DicomDataset.Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
            tags.Add(DicomDataset.Tag.CINE_RATE);
            tags.Add(DicomDataset.Tag.FRAME_TIME);
            tags.Add(DicomDataset.Tag.FRAME_TIME_VECTOR);
            tags.Add(DicomDataset.Tag.START_TRIM);
            tags.Add(DicomDataset.Tag.STOP_TRIM);
            tags.Add(DicomDataset.Tag.PREFERRED_PLAYBACK_SEQUENCING);
            tags.Add(DicomDataset.Tag.PIXEL_PADDING_VALUE);
            tags.Add(DicomDataset.Tag.FRAME_OF_REFERENCE_UID);
        }
        #endregion Abstract DicomFile Implementation Member Overrides

        #region Dicom Meta-Data

        public void CopyElement(uint tag, ElementList dest)
        {
            // The element is cloned before it is added, so later edits to either dataset stay
            // separate. A tag that is absent is skipped without error.
            Element element = this.Dataset.Get(tag);
            if (element != null)
                dest.Add(element.Clone());
        }

        /// <summary>
        /// Read the image related information from the dataset into the cached fields
        /// </summary>
        private void GetOrchestratedMetaData()
        {
            GetString(DicomDataset.Tag.MODALITY, ref _modality);
            GetInteger(DicomDataset.Tag.BITS_STORED, ref _bitsStored);
            GetInteger(DicomDataset.Tag.COLUMNS, ref _width);
            GetInteger(DicomDataset.Tag.ROWS, ref _height);
            GetFloat(DicomDataset.Tag.RESCALE_SLOPE, ref _slope);
            GetFloat(DicomDataset.Tag.RESCALE_INTERCEPT, ref _intercept);
            GetInteger(DicomDataset.Tag.PIXEL_REPRESENTATION, ref _pixelRepresentation);
            GetString(DicomDataset.Tag.FRAME_OF_REFERENCE_UID, ref _frameOfReferenceUid);
            GetString(DicomDataset.Tag.IMAGE_LATERALITY, ref _laterality);
            GetString((DicomDataset.Tag)0x00185101, ref _viewPosition); // View Position (0018,5101)
            // Prefers the saved original series UID in private tag 0x00050057 and falls back to
            // the current Series Instance UID.
            if (!GetString((DicomDataset.Tag)0x00050057, ref _originalSeriesUid))
                GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref _originalSeriesUid);
            GetFloat(DicomDataset.Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref _compressionRatio);

            // When the extra chunk tag is present and no in-memory counts exist yet, the list of
            // recorded flips is reset to empty.
            if (GetElement((DicomDataset.Tag)0x00050051) != null && _extraChunks == null)
                _modifications = new List<PixelDataOperationRecord>();

            _colorImage = PhotometricInterpretation.IndexOf("MONOCHROME") < 0;
            GetFloat(DicomDataset.Tag.SLICE_THICKNESS, ref _sliceThickness);

            List<float> values = null;
            // Position needs exactly three values and orientation exactly six. Anything else
            // leaves the vectors null, and HasImageOrientation false.
            if (GetFloatList(DicomDataset.Tag.IMAGE_POSITION_PATIENT, ref values) && values.Count == 3)
                _patientPosition = new Vector3D(values[0], values[1], values[2]);

            if (GetFloatList(DicomDataset.Tag.IMAGE_ORIENTATION_PATIENT, ref values) && values.Count == 6)
            {
                _orientationX = new Vector3D(values[0], values[1], values[2]);
                _orientationY = new Vector3D(values[3], values[4], values[5]);
                // The closest anatomical plane is worked out right after the axes are read, while
                // they are known to be non-null.
                CalculateOrientation();
            }

            // Regions load after Width and Height, because LoadRegions checks region bounds
            // against them. A failure is stored rather than thrown so the rest of the metadata
            // still loads.
            try
            {
                LoadRegions();
            }
            catch (Exception exc)
            {
                _regionsLoadException = exc;
            }

            // Spacing tags list the row spacing first, so values[0] is Y and values[1] is X. Pixel
            // Spacing wins over Imager Pixel Spacing.
            if (GetFloatList(DicomDataset.Tag.PIXEL_SPACING, ref values) && values.Count == 2)
            {
                _pixelSpacingY = values[0];
                _pixelSpacingX = values[1];
            }
            else if (GetFloatList(DicomDataset.Tag.IMAGER_PIXEL_SPACING, ref values) && values.Count == 2)
            {
                _pixelSpacingY = values[0];
                _pixelSpacingX = values[1];
            }
            else if (regions.Count > 0)
            {
                // Only the first region is used, and only axes in centimeters count: a delta of
                // 0.02 cm becomes 0.2 mm. Other units leave that axis at 0, and HasPixelSpacing is
                // then false.
                RegionalCalibration region = regions[0];
                _pixelSpacingX = region.UnitTypeX == UnitType.Centimeters ? region.UnitDeltaX * 10f : 0f;
                _pixelSpacingY = region.UnitTypeY == UnitType.Centimeters ? region.UnitDeltaY * 10f : 0f;
            }
            else if (GetFloatList((DicomDataset.Tag)0x00050055, ref values) && values.Count == 2)
            {
                // The manual calibration tag is consulted only when no other source exists, and it
                // fills the separate _dicomPixelSpacing pair.
                _dicomPixelSpacingY = values[0];
                _dicomPixelSpacingX = values[1];
            }

            if (HasImageOrientation)
            {
                // Slice location is taken from the center of the image
                Vector3D halfWidth = OrientationX.ScalarMultiply(_width * _pixelSpacingX * 0.5f);
                // The slice location is the image center projected onto the axis normal to the
                // closest plane. For origin (0,0,-50), 512×512 pixels at 0.5 mm, the center is
                // (128, 128, -50), so an axial slice gets -50.
                Vector3D halfHeight = OrientationY.ScalarMultiply(_height * _pixelSpacingY * 0.5f);
                Vector3D center = PatientPosition.Add(halfWidth).Add(halfHeight);
                switch (ClosestPlane)
                {
                    case Plane.AXIAL:
                        _sliceLocation = center.z;
                        break;
                    case Plane.CORONAL:
                        _sliceLocation = center.y;
                        break;
                    case Plane.SAGITTAL:
                        _sliceLocation = center.x;
                        break;
                    default:
                        break;
                }
            }
            else if (GetFloat(DicomDataset.Tag.SLICE_LOCATION, ref _sliceLocation))
            {
                string patientPosition = "";
                // Without orientation the Slice Location tag is used as is, except that a Patient
                // Position of "FFS" negates it.
                if (GetString(DicomDataset.Tag.PATIENT_POSITION, ref patientPosition, false) && patientPosition == "FFS")
                    _sliceLocation = -_sliceLocation;
            }

            // Color images ignore the standard window tags and start from 127 and 255. Only the
            // private window tags can override those values.
            if (IsColorImage)
            {
                _wl = 127;
                _ww = 255;
                if (HasNRViewSettings)
                {
                    GetInteger((DicomDataset.Tag)0x00050045, ref _ww);
                    GetInteger((DicomDataset.Tag)0x00050043, ref _wl);
                }
            }
            else
            {
                DicomDataset.Tag widthTag = DicomDataset.Tag.WINDOW_WIDTH;
                DicomDataset.Tag centerTag = DicomDataset.Tag.WINDOW_CENTER;
                // Grayscale images read one pair of tags, the private pair when HasNRViewSettings
                // is true and the standard pair otherwise. Missing tags keep the current values.
                if (HasNRViewSettings)
                {
                    widthTag = (DicomDataset.Tag)0x00050045;
                    centerTag = (DicomDataset.Tag)0x00050043;
                }
                GetInteger(widthTag, ref _ww);
                GetInteger(centerTag, ref _wl);
            }

            // Each of the four private tags overrides one part of the default rectangle, which
            // starts as the whole image.
            int sourceX = 0;
            int sourceY = 0;
            int sourceWidth = Width;
            int sourceHeight = Height;
            GetInteger((DicomDataset.Tag)0x00050035, ref sourceX);
            GetInteger((DicomDataset.Tag)0x00050037, ref sourceY);
            GetInteger((DicomDataset.Tag)0x00050039, ref sourceWidth);
            GetInteger((DicomDataset.Tag)0x00050041, ref sourceHeight);
            _sourceRect = new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight);

            // Overlays are rebuilt from the dataset. Loading a bitmap overlay may decompress the
            // image, and Decompress can apply the CT correction itself.
            UpdateOverlays();

            // The same correction as in Decompress, here for images that are already uncompressed.
            // The flag stops it running again if overlay loading already flipped the image.
            if (HasImageOrientation && !Compressed && !_hasOrientationBeenCorrected &&
                Math.Abs(OrientationX.x) > Math.Abs(OrientationX.y) &&
                Math.Abs(OrientationX.x) > Math.Abs(OrientationX.z) &&
                OrientationX.x < 0 &&
                _modality == "CT")
            {
                FlipVertical();
                _hasOrientationBeenCorrected = true;
            }
        }

        /// <summary>
        /// Read the ultrasound regions from the dataset
        /// </summary>
        private void LoadRegions()
        {
            // Builds a local list and assigns it only at the end, so a throw partway through
            // leaves the previous regions in place.
            List<RegionalCalibration> loadedRegions = new List<RegionalCalibration>();
            if (Exists(DicomDataset.Tag.SEQUENCE_OF_US_REGIONS))
            {
                Element sequenceOfUSRegions = GetElement(DicomDataset.Tag.SEQUENCE_OF_US_REGIONS);
                for (int i = 0; i < sequenceOfUSRegions.SequenceItemCount; i++)
                {
                    // Each region's bounds come from the min and max X and Y values of its
                    // sequence item, read as unsigned integers.
                    uint minX = Convert.ToUInt32(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186018, i).GetValue(0));
                    uint minY = Convert.ToUInt32(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601A, i).GetValue(0));
                    uint maxX = Convert.ToUInt32(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601C, i).GetValue(0));
                    uint maxY = Convert.ToUInt32(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601E, i).GetValue(0));

                    // A region that extends past the image's Width or Height throws. The caller
                    // then records the exception, and later region access fails through
                    // EnsureRegionsValid.
                    if (minX > Width || maxX > Width)
                        throw new DicomFile.InvalidDicomImageException(0x00186011, "Region bounds are invalid.");
                    if (minY > Height || maxY > Height)
                        throw new DicomFile.InvalidDicomImageException(0x00186011, "Region bounds are invalid.");

                    Point referencePoint = Point.Empty;
                    bool hasReferencePoint = false;
                    // The reference pixel is optional and is used only when both its X and Y
                    // elements exist.
                    Element referencePixelX = sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186020, i);
                    Element referencePixelY = sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186022, i);
                    if (referencePixelX != null && referencePixelY != null)
                    {
                        referencePoint = new Point(Convert.ToInt32(referencePixelX.GetValue(0)), Convert.ToInt32(referencePixelY.GetValue(0)));
                        hasReferencePoint = true;
                    }

                    RegionalCalibration region = new RegionalCalibration();
                    // The max values become a width and height by subtraction: min (10, 20) and
                    // max (110, 220) give a 100×200 rectangle at (10, 20).
                    region.Bounds = new Rectangle((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
                    region.UnitTypeX = (UnitType)Convert.ToUInt16(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186024, i).GetValue(0));
                    region.UnitTypeY = (UnitType)Convert.ToUInt16(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186026, i).GetValue(0));
                    region.UnitDeltaX = (float)Convert.ToDouble(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018602C, i).GetValue(0));
                    region.UnitDeltaY = (float)Convert.ToDouble(sequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018602E, i).GetValue(0));
                    region.ReferencePoint = referencePoint;
                    region.HasReferencePoint = hasReferencePoint;
                    loadedRegions.Add(region);
                }
            }
            regions = loadedRegions;
        }

        private void EnsureRegionsValid()
        {
            // Every region accessor and editor calls this first, so a region load failure surfaces
            // as InvalidOperationException, with the original exception as the inner one.
            if (_regionsLoadException != null)
                throw new InvalidOperationException("The regions defined within this image cannot be modified, due to an error intepreting the original region information.", _regionsLoadException);
        }
        #endregion Dicom Meta-Data
       
        #region Edit Methods

        private void UpdateCalibrationHorizontal(float _width, float _height, bool top)
        {
            // Callers pass the new width and height. With top true, a region's X becomes width -
            // (Y + height) and its Y becomes the old X, a clockwise turn; otherwise X becomes the
            // old Y and Y becomes height - (old X + width).
            EnsureRegionsValid();

            // Rotate the regions
            foreach (RegionalCalibration region in regions)
            {
                if (top)
                {
                    float _x = region.Bounds.X;
                    region.Bounds.X = _width - (region.Bounds.Y + region.Bounds.Height);
                    region.Bounds.Y = _x;
                }
                else
                {
                    float _x = region.Bounds.X;
                    region.Bounds.X = region.Bounds.Y;
                    region.Bounds.Y = _height - (_x + region.Bounds.Width);
                }

                // Swap width and height
                float temp = region.Bounds.Width;
                region.Bounds.Width = region.Bounds.Height;
                region.Bounds.Height = temp;

                // A quarter turn swaps the axes, so the unit types and physical deltas swap
                // together with the bounds.
                UnitType unittemp = region.UnitTypeX;
                region.UnitTypeX = region.UnitTypeY;
                region.UnitTypeY = unittemp;

                float floattemp = region.UnitDeltaX;
                region.UnitDeltaX = region.UnitDeltaY;
                region.UnitDeltaY = floattemp;

                region.ReferencePoint = new Point(region.ReferencePoint.Y + (int)region.Bounds.Width, region.ReferencePoint.X + (int)region.Bounds.Height);
            }

            // The rotated regions are written back into the existing sequence items so that a save
            // keeps them.
            SaveUpdatedCalibration();
        }

        private void UpdateCalibrationVertical(float _width, float _height, bool bottom)
        {
            EnsureRegionsValid();

            // Flip the regions
            foreach (RegionalCalibration region in regions)
            {
                // With bottom true (FlipHorizontal) the region is mirrored top to bottom;
                // otherwise it is mirrored left to right, matching the pixel operation of each
                // caller.
                if (bottom)
                {
                    region.Bounds.Y = _height - (region.Bounds.Y + region.Bounds.Height);
                    region.ReferencePoint.X = (int)region.Bounds.Height - region.ReferencePoint.Y;
                }
                else
                { // x = w - ( x + width )
                    region.Bounds.X = _width - (region.Bounds.X + region.Bounds.Width);
                    region.ReferencePoint.X = (int)region.Bounds.Width - region.ReferencePoint.X;
                }
            }

            SaveUpdatedCalibration();
        }

        private void SaveUpdatedCalibration()
        {
            EnsureRegionsValid();

            // Writes each in-memory region back into the sequence item with the same index. This
            // relies on the list having been loaded from this sequence in order.
            if (Exists(DicomDataset.Tag.SEQUENCE_OF_US_REGIONS))
            {
                Element SequenceOfUSRegions = GetElement(DicomDataset.Tag.SEQUENCE_OF_US_REGIONS);
                for (int i = 0; i < regions.Count; i++)
                {
                    RegionalCalibration region = regions[i];
                    // RegionLocationMinX0
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186018, i).SetValue(0, (uint)region.Bounds.X);
                    // RegionLocationMinY0
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601A, i).SetValue(0, (uint)region.Bounds.Y);
                    // RegionLocationMaxX1
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601C, i).SetValue(0, (uint)(region.Bounds.X + region.Bounds.Width));
                    // RegionLocationMaxY1
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018601E, i).SetValue(0, (uint)(region.Bounds.Y + region.Bounds.Height));
                    // PhysicalUnitsXDirection
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186024, i).SetValue(0, (ushort)region.UnitTypeX);
                    // PhysicalUnitsYDirection
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x00186026, i).SetValue(0, (ushort)region.UnitTypeY);
                    // PhysicalDeltaX
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018602C, i).SetValue(0, (double)region.UnitDeltaX);
                    // PhysicalDeltaY
                    SequenceOfUSRegions.GetSequenceItemElement((VrDictionary.Tags)0x0018602E, i).SetValue(0, (double)region.UnitDeltaY);
                    if (region.HasReferencePoint)
                    {
                        SequenceOfUSRegions.GetSequenceElement((VrDictionary.Tags)0x00186020).SetValue(0, region.ReferencePoint.X);
                        SequenceOfUSRegions.GetSequenceElement((VrDictionary.Tags)0x00186022).SetValue(0, region.ReferencePoint.Y);
                    }
                }
            }
        }

        public float Slope
        {
            // Rescale values cached at load or reset by the bitmap import methods. They are not
            // re-read when the tags are edited directly.
            get { return _slope; }
        }

        public float Intercept
        {
            get {  return _intercept; }
        }

        /// <summary>
        /// Once true it stays true for the life of the object. RaisePixelDataChanged sets it, and
        /// nothing in this class clears it.
        /// </summary>
        public bool HasPixelDataChanged { get { return _hasPixelDataChanged; } }

        /// <summary>
        /// Calculate the closest patient plane based on the orientation vectors.
        /// </summary>
        private void CalculateOrientation()
        {
            // Signs are forced so that x and z are nonnegative and y is nonpositive, matching the
            // reference normals. Rows (0,1,0) and columns (0,0,-1) give (-1,0,0), which becomes
            // (1,0,0), so the plane is SAGITTAL.
            Vector3D thisImagesNormal = _orientationX.Cross(_orientationY);
            if (thisImagesNormal.x < 0) thisImagesNormal.x *= -1;
            if (thisImagesNormal.y > 0) thisImagesNormal.y *= -1;
            if (thisImagesNormal.z < 0) thisImagesNormal.z *= -1;

            // Calculate axial difference, and take the minimum to closest match
            float minMagnitude = Math.Abs((Patient_Coordinate_Directions[0].Subtract(thisImagesNormal)).Magnitude);
            // Starts with AXIAL and switches only when another plane is strictly closer, so exact
            // ties keep the lower plane index.
            _closestPlane = Plane.AXIAL;
            for (int i = 1; i < (int)Plane.NUM_PLANES; ++i)
            {
                float magnitude = Math.Abs((Patient_Coordinate_Directions[i].Subtract(thisImagesNormal)).Magnitude);
                if (magnitude < minMagnitude)
                {
                    minMagnitude = magnitude;
                    _closestPlane = (Plane)i;
                }
            }
        }

        /// <summary>
        /// Update the overlays, if any
        /// </summary>
        private void UpdateOverlays()
        {
            // Overlay groups come from the base class. A group becomes an Overlay only when it
            // holds serialized annotations (0x60003002) or bitmap data (0x60003000).
            _overlays.Clear();
            List<uint> groups = OverlayGroups;
            for (int i = 0; i < groups.Count; i++)
            {
                uint group = groups[i];
                if (Exists((DicomDataset.Tag)(0x60003002u | group)) ||
                    Exists((DicomDataset.Tag)(0x60003000u | group)))
                {
                    // Group values carry the overlay ID in their upper 16 bits, as the shift
                    // shows: group 0x00020000 gives ID 2, and the Overlay then reads tags such as
                    // 0x60023002.
                    Overlay overlay = new Overlay(this, group >> 16);
                    _overlays.Add(overlay);
                }
            }

            // check for a vanpo annotation!            
            UpdateVanPoAnnotations();                        
        }

        /// <summary>
        /// If there are van-pOstrand annotations, convert them into annotations and
        /// read into a new overlay.
        /// </summary>
        private void UpdateVanPoAnnotations()
        {
            // van postrand annotations - convert to new overlay format!
            if (!Exists((DicomDataset.Tag)0x00030013) &&
                !Exists((DicomDataset.Tag)0x00030015) &&
                !Exists((DicomDataset.Tag)0x00030017))
                return;

            // Runs only when at least one of the three private data tags exists. The timestamp
            // falls back to the current time when tag 0x00030011 is missing or cannot be parsed.
            DateTime timeStamp = DateTime.Now;
            string tempString = "";

            GetString((DicomDataset.Tag)0x00030011, ref tempString, false);
            try { timeStamp = DateTime.Parse(tempString); }
            catch { }

            tempString = "";

            // The string read here becomes both the overlay's user and the owner name passed to
            // every annotation created below.
            GetString((DicomDataset.Tag)0x0003000F, ref tempString);

            // This Overlay constructor adds itself to _overlays and takes the next free ID. Every
            // converted annotation goes into its frame 0.
            Overlay tempOverlay = new Overlay(this, tempString);
            tempOverlay.SetTimeStamp(timeStamp);

            Overlay.OverlayFrame tempData = tempOverlay.GetFrame(0);

            SolidBrush brush = new SolidBrush(Color.Magenta);
            Pen pen = new Pen(brush, 1f);
            Font font = new Font("Arial", 8f);

            // Ink (pencil) annotation data
            Stream pathData = null;

            // Pen data is a series of pairs of 32-bit integers, 8 bytes per point, so 40 bytes
            // hold 5 points. A negative X marks the start of a new stroke.
            if (GetBinaryData((DicomDataset.Tag)0x00030013, ref pathData))
            {
                BinaryReader br = new BinaryReader(pathData, Encoding.ASCII);

                AnnotationPen currentPen = (AnnotationPen)Annotation.CreateAnnotation(AnnotationType.Pen, tempString, pen, brush, font, this, 0);

                int num = ((int)pathData.Length) / 8;
                for (int i = 0; i < num; i++)
                {
                    float x = br.ReadInt32();
                    float y = br.ReadInt32();

                    PointF pt = new PointF(x, y);
                    // At each marker the current stroke is kept only if it has at least two
                    // points, and a new pen annotation is started.
                    if(pt.X < 0)	// start a new annotation object
                    { 
                        if (currentPen != null)
                        {
                            if (currentPen.TransformablePoints.Count > 1)
                            {
                                currentPen.Complete = true;
                                tempData.Annotations.Add( currentPen );
                            }
                        }

                        currentPen = (AnnotationPen)Annotation.CreateAnnotation(AnnotationType.Pen, tempString, pen, brush, font, this, 0);
                    }
                    else
                        currentPen.AddPoint(pt);
                }

                // Add the last one
                if (currentPen != null) 
                {
                    // The last stroke has no closing marker, so it is checked and added here under
                    // the same two-point rule.
                    if (currentPen.TransformablePoints.Count > 1) 
                    {
                        currentPen.Complete = true;
                        tempData.Annotations.Add( currentPen );
                    }
                }

                // The source tag is removed after conversion, so the data exists only in the new
                // overlay and is not converted again on the next load.
                Remove((DicomDataset.Tag)0x00030013);
            }

            //Text
            pathData = null;

            if (GetBinaryData((DicomDataset.Tag)0x00030015, ref pathData))
            {
                BinaryReader br = new BinaryReader(pathData, Encoding.ASCII);

                // Text data starts with a record count. Each record then holds X, Y, a byte length
                // and that many ASCII bytes.
                int num = br.ReadInt32();
                for (int i = 0; i < num; i++)
                {
                    AnnotationText tempStamp = (AnnotationText)Annotation.CreateAnnotation(AnnotationType.Text, tempString, pen, brush, font, this, 0);

                    float tempX = br.ReadInt32();
                    float tempY = br.ReadInt32();
                    tempStamp.Anchor = new PointF(tempX, tempY);

                    int textLength = br.ReadInt32();
                    // A negative length, or one longer than the rest of the stream, throws
                    // InvalidDataException rather than reading past the data.
                    if (textLength < 0 || textLength > pathData.Length - pathData.Position)
                        throw new InvalidDataException("Text annotation length is invalid.");
                    string textString = Encoding.ASCII.GetString(br.ReadBytes(textLength), 0, textLength);

                    tempStamp.Text = textString;
                    tempStamp.Complete = true;
                    tempData.Annotations.Add( tempStamp );
                }

                Remove((DicomDataset.Tag)0x00030015);
            }

            //Measure lines
            pathData = null;

            if (GetBinaryData((DicomDataset.Tag)0x00030017, ref pathData))
            {
                BinaryReader br = new BinaryReader(pathData, Encoding.ASCII);

                // Each measurement takes 20 bytes: start X and Y, end X and Y, and one more
                // integer that is skipped. 60 bytes hold 3 lines.
                int num = ((int)pathData.Length) / 20;	// 20 bytes per line measure
                for (int i = 0; i < num; i++)
                {
                    AnnotationMeasureLength tempPolyLine = (AnnotationMeasureLength)Annotation.CreateAnnotation(AnnotationType.MeasureLength, tempString, pen, brush, font, this, 0);

                    float tempX = br.ReadInt32();
                    float tempY = br.ReadInt32();
                    tempPolyLine.StartPoint = new PointF(tempX, tempY);

                    tempX = br.ReadInt32();
                    tempY = br.ReadInt32();
                    tempPolyLine.EndPoint = new PointF(tempX, tempY);

                    br.ReadInt32(); // just advances
                    tempPolyLine.Complete = true;
                    tempData.Annotations.Add( tempPolyLine );
                }

                Remove((DicomDataset.Tag)0x00030017);
            }

            // Adds the converted overlay to the image's overlay list so it can be drawn and
            // written back through WriteToImage.
            _overlays.Add(tempOverlay);
        }
        
        /// <summary>
        /// Calculate the applicable reference data between two image planes. There are special
        /// cases in this calculation, too. First, you can have a different frame of reference, in
        /// which case the two planes may or may not be parallel, for which the referenced slices
        /// must be parallel and planar. Second, you may have a case where you have two different
        /// frames of reference and in addition the frames are not parallel. We indicate this case,
        /// also by setting the start and end points to the center of the image.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="thisImagesNormal"></param>
        /// <returns></returns>
        private Reference ReferenceImage(DicomImage s, Vector3D thisImagesNormal, bool allowDifferentFrameOfReference)
        {
            // Check to make sure that we're in the same frame of reference... if not, that's a no-no
            if (!allowDifferentFrameOfReference && _frameOfReferenceUid != s._frameOfReferenceUid)
                return new Reference(false, true, Width, Height);
            // If both are ps and we're calculating reference link ourself, er, ourselves -- no line
            if ((_orientationX == s._orientationX && this._orientationY == s._orientationY))
                return new Reference(true, false, Width, Height);

            // Also check for an invalid image definition...
            if (s._orientationX == null || s._orientationY == null)
                return new Reference(true, false, Width, Height);

            // Calculate the normal to the reference image plane. Calculate the direction vector
            // along which the intersection lies. The equation for a plane is given by
            // Ax + By + Cz = D, where A = n.x, B = n.y, C = n.z and D = 0 for the origin.
            // Then D = n.x*p.x + n.y*p.y + n.z*p.z, where p is in the plane. In the plane.
            // So the points of intersection satisfy the equations n1x*p.x + n1y*p.y + n1z*p.z = D,
            // and n2x*p.x + n2y*p.y + n2z*p.z = D. Taking cross product of the normals gives the
            // direction vector dv := n1 X n2. Choose the component with greatest magnitude, and
            // set it to 0, if positive or negative. Then the component of p with the same index
            // should be 0. The other 2 components should be defined by the appropriate equations,
            // which are of the form p.x*n1.x + p.y*n1.y (if p.z = 0) = D.

            // First, get the normal of the reference image. Then find the direction of the line.
            Vector3D referenceImageNormal = s._orientationX.Cross(s._orientationY);
            // The intersection line runs along the cross product of the two normals. Each plane
            // satisfies n · p + d = 0 with d = -n · position, which is where d1 and d2 below come
            // from.
            Vector3D dv = referenceImageNormal.Cross(thisImagesNormal);

            // Find the highest direction vector, then set to 0 and calculate appropriate components.
            int maxIndex = 0;
            Vector3D dvAbs = new Vector3D();
            dvAbs.x = (dv.x >= 0 ? dv.x : -dv.x);
            dvAbs.y = (dv.y >= 0 ? dv.y : -dv.y);
            dvAbs.z = (dv.z >= 0 ? dv.z : -dv.z);

            // The coordinate set to zero is the one where dv has the largest magnitude, which
            // keeps the divisor below as large as possible. For dv = (0.2, -0.9, 0.1), y is
            // chosen.
            if (dvAbs.x > dvAbs.y)
            {
                if (dvAbs.x > dvAbs.z)
                    maxIndex = 1;
                else
                    maxIndex = 3;
            }
            else
            {
                if (dvAbs.y > dvAbs.z)
                    maxIndex = 2;
                else
                    maxIndex = 3;
            }

            // Here we calculate planar points, if they're on the edge of the reference image.
            Vector3D planarPoint1 = new Vector3D();
            float d1 = -referenceImageNormal.Dot(s.PatientPosition);
            float d2 = -thisImagesNormal.Dot(_patientPosition);

            // Each case solves the two plane equations by Cramer's rule with one coordinate fixed
            // at 0. The determinant equals the chosen component of dv.
            switch (maxIndex)
            {
                case 1: // Search for inteserction where the x component is (planar) 0
                    planarPoint1.x = 0;
                    planarPoint1.y = (d2 * referenceImageNormal.z - d1 * thisImagesNormal.z) / dv.x;
                    planarPoint1.z = (d1 * thisImagesNormal.y - d2 * referenceImageNormal.y) / dv.x;
                    break;
                case 2: // Search for inteserction where the y component is (planar) 0
                    planarPoint1.x = (d1 * thisImagesNormal.z - d2 * referenceImageNormal.z) / dv.y;
                    planarPoint1.y = 0;
                    planarPoint1.z = (d2 * referenceImageNormal.x - d1 * thisImagesNormal.x) / dv.y;
                    break;
                case 3: // Search for inteserction where the z component is 0
                    planarPoint1.x = (d2 * referenceImageNormal.y - d1 * thisImagesNormal.y) / dv.z;
                    planarPoint1.y = (d1 * thisImagesNormal.x - d2 * referenceImageNormal.x) / dv.z;
                    planarPoint1.z = 0;
                    break;
                default:
                    break;
            }

            // Second point of intersection calculated -- make an arbitrary point along the line first
            Vector3D lineEnd = dv.ScalarMultiply(100.0f);
            // The second point is 100 times dv along the line. Its distance only needs to be large
            // enough to give the projected line a direction.
            Vector3D planarPoint2 = planarPoint1.Add(lineEnd);

            planarPoint1 = planarPoint1.Subtract(PatientPosition);
            // Offsets from this image's origin are projected onto its axes and divided by the axis
            // lengths, so unit orientation vectors give millimetres. The spacing division below
            // then turns them into pixels.
            PointF planarStart = new PointF(planarPoint1.Dot(_orientationX) / _orientationX.Magnitude, planarPoint1.Dot(_orientationY) / _orientationY.Magnitude);
            planarPoint2 = planarPoint2.Subtract(PatientPosition);
            PointF planarEnd = new PointF(planarPoint2.Dot(_orientationX) / _orientationX.Magnitude, planarPoint2.Dot(_orientationY) / _orientationY.Magnitude);

            planarStart.X /= _pixelSpacingX;
            planarStart.Y /= _pixelSpacingY;

            planarEnd.X /= _pixelSpacingX;
            planarEnd.Y /= _pixelSpacingY;

            // Code to handle special cases...
            if (Math.Abs(planarStart.X - planarEnd.X) < 0.01f)
            {
                // A vertical line, with X the same to within 0.01 pixel, runs from y = 25 down to
                // Height - 15, leaving margins at the image edges.
                planarStart.Y = 25;
                planarEnd.Y = Height - 15;
            }
            else if (Math.Abs(planarStart.Y - planarEnd.Y) < 0.01f)
            {
                planarStart.X = 25;
                planarEnd.X = Width - 15;
            }
            else
            {
                // Any other line is first ordered left to right, so the slope and the clamping
                // below work along increasing X.
                if (planarStart.X > planarEnd.X)
                {
                    // Swap the points so that planar_start.x < planar_end.x
                    float tempFloat = planarStart.X;
                    float tempFloat1 = planarStart.Y;

                    planarStart.X = planarEnd.X;
                    planarStart.Y = planarEnd.Y;
                    planarEnd.X = tempFloat;
                    planarEnd.Y = tempFloat1;
                }

                // Calculate the slope, the bounds check them all offset by 1000.0f in
                // each direction along the lines.
                float slope = (planarEnd.Y - planarStart.Y) / (planarEnd.X - planarStart.X);

                // Both ends are pushed 1000 pixels further along the line so they lie outside the
                // image. Each end is then pulled back onto the margin box, 25 pixels from the top
                // and left and 15 from the right and bottom.
                planarStart.X -= 1000.0f;
                planarStart.Y -= 1000.0f * slope;
                planarEnd.X += 1000.0f;
                planarEnd.Y += 1000.0f * slope;

                // Each clamp slides the end point along the line to the margin it crossed. The
                // absolute values keep the start moving right and the end moving left, whatever
                // the sign of the slope.
                if (planarStart.X < 25)
                {
                    planarStart.Y += (25 - planarStart.X) * slope;
                    planarStart.X = 25;
                }
                if (planarStart.Y < 25)
                {
                    planarStart.X += Math.Abs((25 - planarStart.Y) / slope);
                    planarStart.Y = 25;
                }
                if (planarStart.Y > Height - 15)
                {
                    planarStart.X += Math.Abs((planarStart.Y - (Height - 15)) / slope);
                    planarStart.Y = Height - 15;
                }
                if (planarEnd.X > Width - 15)
                {
                    planarEnd.Y -= (planarEnd.X - (Width - 15)) * slope;
                    planarEnd.X = Width - 15;
                }
                if (planarEnd.Y < 25)
                {
                    planarEnd.X -= Math.Abs((25 - planarEnd.Y) / slope);
                    planarEnd.Y = 25;
                }
                if (planarEnd.Y > Height - 15)
                {
                    planarEnd.X -= Math.Abs((planarEnd.Y - (Height - 15)) / slope);
                    planarEnd.Y = Height - 15;
                }
            }
            // The label is the other image's slice location with one decimal in the current
            // culture, for example "-12.5".
            return new Reference(s.SliceLocation.ToString("F1"), planarStart, planarEnd);
        }

        /// <summary>
        /// Similar to ReferenceImage with the exceptions that no hybrid coplanar reference lines
        /// exist with spine labels and there are no "different frame of reference" lines.
        /// </summary>
        /// <param name="spineLabelReference"></param>
        private SpineLabelReference ReferenceSpineLabel(SpineLabelReference spineLabelReference, Vector3D thisImagesNormal)
        {
            // Check to make sure that we're in the same frame of reference... if not, that's a no-no
            if (_frameOfReferenceUid != spineLabelReference.FrameOfRefUID)
                return null;
            // If both are ps and we're calculating reference link ourself, er, ourselves -- no line
            if (_orientationX == spineLabelReference.OrientationX && this._orientationY == spineLabelReference.OrientationY)
                return null;

            // Also check for an invalid image definition...
            if (spineLabelReference.OrientationX == null || spineLabelReference.OrientationY == null)
                return null;

            // Calculate the normal to the reference image plane. Calculate the direction vector
            // along which the intersection lies. The equation for a plane is given by
            // Ax + By + Cz = D, where A = n.x, B = n.y, C = n.z and D = 0 for the origin.
            // Then D = n.x*p.x + n.y*p.y + n.z*p.z, where p is in the plane. In the plane.
            // So the points of intersection satisfy the equations n1x*p.x + n1y*p.y + n1z*p.z = D,
            // and n2x*p.x + n2y*p.y + n2z*p.z = D. Taking cross product of the normals gives the
            // direction vector dv := n1 X n2. Choose the component with greatest magnitude, and
            // set it to 0, if positive or negative. Then the component of p with the same index
            // should be 0. The other 2 components should be defined by the appropriate equations,
            // which are of the form p.x*n1.x + p.y*n1.y (if p.z = 0) = D.

            // First, get the normal of the reference image. Then find the direction of the line.
            Vector3D referenceImageNormal = spineLabelReference.OrientationX.Cross(spineLabelReference.OrientationY);
            // Same plane-intersection method as ReferenceImage, but with the roles reversed. The
            // line is projected into the spine label's source image, using the geometry stored in
            // the reference, so the normal order is also swapped.
            Vector3D dv = thisImagesNormal.Cross(referenceImageNormal);

            // Find the highest direction vector, then set to 0 and calculate appropriate components.
            int maxIndex = 0;
            Vector3D dvAbs = new Vector3D();
            dvAbs.x = (dv.x >= 0 ? dv.x : -dv.x);
            dvAbs.y = (dv.y >= 0 ? dv.y : -dv.y);
            dvAbs.z = (dv.z >= 0 ? dv.z : -dv.z);

            if (dvAbs.x > dvAbs.y)
            {
                if (dvAbs.x > dvAbs.z)
                    maxIndex = 1;
                else
                    maxIndex = 3;
            }
            else
            {
                if (dvAbs.y > dvAbs.z)
                    maxIndex = 2;
                else
                    maxIndex = 3;
            }

            // Here we calculate planar points, if they're on the edge of the reference image.
            Vector3D planarPoint1 = new Vector3D();
            // d1 belongs to this image's plane and d2 to the label's image, matching the swapped
            // normal order in the formulas below.
            float d1 = -thisImagesNormal.Dot(this.PatientPosition);
            float d2 = -referenceImageNormal.Dot(spineLabelReference.PatientPos);

            switch (maxIndex)
            {
                case 1: // Search for inteserction where the x component is (planar) 0
                    planarPoint1.x = 0;
                    planarPoint1.y = (d2 * thisImagesNormal.z - d1 * referenceImageNormal.z) / dv.x;
                    planarPoint1.z = (d1 * referenceImageNormal.y - d2 * thisImagesNormal.y) / dv.x;
                    break;
                case 2: // Search for inteserction where the y component is (planar) 0
                    planarPoint1.x = (d1 * referenceImageNormal.z - d2 * thisImagesNormal.z) / dv.y;
                    planarPoint1.y = 0;
                    planarPoint1.z = (d2 * thisImagesNormal.x - d1 * referenceImageNormal.x) / dv.y;
                    break;
                case 3: // Search for inteserction where the z component is 0
                    planarPoint1.x = (d2 * thisImagesNormal.y - d1 * referenceImageNormal.y) / dv.z;
                    planarPoint1.y = (d1 * referenceImageNormal.x - d2 * thisImagesNormal.x) / dv.z;
                    planarPoint1.z = 0;
                    break;
                default:
                    break;
            }

            // Second point of intersection calculated -- make an arbitrary point along the line first
            Vector3D lineEnd = dv.ScalarMultiply(100.0f);
            Vector3D planarPoint2 = planarPoint1.Add(lineEnd);

            // Projection uses the label image's origin, axes and spacing, so the line ends up in
            // the pixel coordinates the label's polygon uses.
            planarPoint1 = planarPoint1.Subtract(spineLabelReference.PatientPos);
            PointF planarStart = new PointF(planarPoint1.Dot(spineLabelReference.OrientationX) / spineLabelReference.OrientationX.Magnitude, 
                planarPoint1.Dot(spineLabelReference.OrientationY) / spineLabelReference.OrientationY.Magnitude);
            planarPoint2 = planarPoint2.Subtract(spineLabelReference.PatientPos);
            PointF planarEnd = new PointF(planarPoint2.Dot(spineLabelReference.OrientationX) / spineLabelReference.OrientationX.Magnitude, 
                planarPoint2.Dot(spineLabelReference.OrientationY) / spineLabelReference.OrientationY.Magnitude);

            planarStart.X /= spineLabelReference.PixelSpacingX;
            planarStart.Y /= spineLabelReference.PixelSpacingY;

            planarEnd.X /= spineLabelReference.PixelSpacingX;
            planarEnd.Y /= spineLabelReference.PixelSpacingY;

            // Code to handle special cases...
            if (Math.Abs(planarStart.X - planarEnd.X) < 0.01f)
            {
                // Vertical and horizontal lines span the label image's full height or width, with
                // no margins. Clamping in the general case also stops at 0 and at the image size.
                planarStart.Y = 0;
                planarEnd.Y = spineLabelReference.Height;
            }
            else if (Math.Abs(planarStart.Y - planarEnd.Y) < 0.01f)
            {
                planarStart.X = 0;
                planarEnd.X = spineLabelReference.Width;
            }
            else
            {
                if (planarStart.X > planarEnd.X)
                {
                    // Swap the points so that planar_start.x < planar_end.x
                    float tempFloat = planarStart.X;
                    float tempFloat1 = planarStart.Y;

                    planarStart.X = planarEnd.X;
                    planarStart.Y = planarEnd.Y;
                    planarEnd.X = tempFloat;
                    planarEnd.Y = tempFloat1;
                }

                // Calculate the slope, the bounds check them all offset by 1000.0f in
                // each direction along the lines.
                float slope = (planarEnd.Y - planarStart.Y) / (planarEnd.X - planarStart.X);

                planarStart.X -= 1000.0f;
                planarStart.Y -= 1000.0f * slope;
                planarEnd.X += 1000.0f;
                planarEnd.Y += 1000.0f * slope;

                if (planarStart.X < 0)
                {
                    planarStart.Y += (0 - planarStart.X) * slope;
                    planarStart.X = 0;
                }
                if (planarStart.Y < 0)
                {
                    planarStart.X += Math.Abs(planarStart.Y / slope);
                    planarStart.Y = 0;
                }
                if (planarStart.Y > spineLabelReference.Height)
                {
                    planarStart.X += Math.Abs((planarStart.Y - spineLabelReference.Height) / slope);
                    planarStart.Y = spineLabelReference.Height;
                }
                if (planarEnd.X > spineLabelReference.Width)
                {
                    planarEnd.Y -= (planarEnd.X - spineLabelReference.Width) * slope;
                    planarEnd.X = spineLabelReference.Width;
                }
                if (planarEnd.Y < 0)
                {
                    planarEnd.X -= Math.Abs(planarEnd.Y / slope);
                    planarEnd.Y = 0;
                }
                if (planarEnd.Y > spineLabelReference.Height)
                {
                    planarEnd.X -= Math.Abs((planarEnd.Y - spineLabelReference.Height) / slope);
                    planarEnd.Y = spineLabelReference.Height;
                }
            }

            // now see if the line intersects the poly points -- if so, we're done with this poly piece
            SpineLabelReference crossReference = null;

            // The label's outline is treated as a closed polygon, and the first edge the line
            // crosses accepts the reference. Outlines with fewer than two points never match.
            List<PointF> pts = spineLabelReference.SpineLabelAnnotation.GetContainingPolyFImageCoords();
            if (pts.Count > 1)
            {
                for (int i = 0; i < pts.Count; ++i)
                {
                    PointF pt = pts[i];
                    // The last vertex pairs with the first, which closes the polygon.
                    PointF nextPt = pts[(i == pts.Count - 1) ? 0 : i + 1];

                    if (LinesIntersect(planarStart, planarEnd, pt, nextPt))
                    {
                        crossReference = spineLabelReference;
                        break;
                    }
                }
            }

            return crossReference;
        }

        private bool LinesIntersect(PointF planarStart, PointF planarEnd, PointF point, PointF nextPt)
        {
            // D is the cross product of the two segment directions. It is 0 for parallel segments
            // or zero-length ones, which then count as not crossing.
            float D = (planarEnd.X - planarStart.X)*(nextPt.Y - point.Y) - (planarEnd.Y - planarStart.Y)*(nextPt.X - point.X);
            // test if they are parallel (includes either being a point)
            if (D == 0)
                return false;       // for our purposes we are going to say parallel lines do not cross because we only care about it going through the spine label

            // sI and tI are the crossing's positions along the polygon edge and along the line.
            // Both must lie in [0, 1] for the segments themselves to cross. For (0,0)-(10,0) and
            // (5,-5)-(5,5), D is 100 and both are 0.5, so they cross.
            float sI = ((planarStart.Y - point.Y) * (nextPt.X - point.X) - (planarStart.X - point.X) * (nextPt.Y - point.Y)) / D;
            float tI = ((planarStart.Y - point.Y) * (planarEnd.X - planarStart.X) - (planarStart.X - point.X) * (planarEnd.Y - planarStart.Y)) / D;
            if (sI < 0 || sI > 1 || tI < 0 || tI > 1)
                return false;

            return true;
        }

        protected virtual void OnAnnotationComplete(Annotation annotation)
        {
            // Raises AnnotationComplete synchronously. A derived class can override this to react
            // without subscribing.
            if (_AnnotationCompletionHandler != null)
            {
                _AnnotationCompletionHandler(this, annotation);
            }
        }

        private void UpdateLineAnnotationsHorizontal(float _width, float _height, bool top)
        {
            // Rotates every overlay annotation on every frame. The manager's in-progress
            // annotation is also rotated inside this overlay loop, once per overlay.
            for (int overlayIndex = 0; overlayIndex < _overlays.Count; ++overlayIndex)
            {
                Overlay overlay = _overlays[overlayIndex];
                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    if (overlay.GetFrame(frame) != null)
                    {
                        if (overlay.GetFrame(frame).Annotations != null)
                        {
                            for (int i = 0; i < overlay.GetFrame(frame).Annotations.Count; ++i)
                            {
                                if (overlay.GetFrame(frame).Annotations[i] != null)
                                    InPlaceTransform(_width, _height, top, (Annotation)overlay.GetFrame(frame).Annotations[i]);
                            }
                        }
                        if(AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUID, frame) != null)
                            InPlaceTransform(_width, _height, top, AnnotationManager.GetActiveAnnotation(InstanceUID, frame));
                    }
                }
            }
            // Then rotates the annotations stored by the manager for each frame, and that frame's
            // in-progress annotation once more. Without a manager this loop does nothing.
            for (int frame = 0; frame < NumFrames; ++frame)
            {
                IEnumerable<Annotation> annots = AnnotationManager != null ? AnnotationManager.GetAnnotations(InstanceUID, frame) : null;
                if(annots != null)
                {
                    foreach (Annotation annot in annots)
                    {
                        InPlaceTransform(_width, _height, top, annot);
                    }
                }

                if (AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUID, frame) != null)
                    InPlaceTransform(_width, _height, top, AnnotationManager.GetActiveAnnotation(InstanceUID, frame));
            }
        }

        private void UpdateLineAnnotationsVertical(float _width, float _height, bool bottom)
        {
            // Mirrors every overlay annotation, then the manager's stored and in-progress
            // annotations for each frame, using InPlaceTransformVertical.
            for (int overlayIndex = 0; overlayIndex < _overlays.Count; ++overlayIndex)
            {
                Overlay overlay = _overlays[overlayIndex];
                for (int frame = 0; frame < NumFrames; ++frame)
                {
                    if (overlay.GetFrame(frame) != null && overlay.GetFrame(frame).Annotations != null)
                    {
                        for (int i = 0; i < overlay.GetFrame(frame).Annotations.Count; ++i)
                        {
                            if (overlay.GetFrame(frame).Annotations[i] != null)
                                InPlaceTransformVertical(_width, _height, bottom, (Annotation)overlay.GetFrame(frame).Annotations[i]);
                        }
                    }
                }
            }
            for (int frame = 0; frame < NumFrames; ++frame)
            {
                IEnumerable<Annotation> annots = AnnotationManager != null ? AnnotationManager.GetAnnotations(InstanceUID, frame) : null;
                if(annots != null)
                {
                    foreach (Annotation annot in annots)
                    {
                        InPlaceTransformVertical(_width, _height, bottom, annot);
                    }
                }
                if (AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUID, frame) != null)
                    InPlaceTransformVertical(_width, _height, bottom, AnnotationManager.GetActiveAnnotation(InstanceUID, frame));
            }
        }

        private void InPlaceTransform(float _width, float _height, bool top, Annotation annotation)
        {
            // Rotate the lines
            if (annotation != null)
            {
                // Each point is read out, changed and stored back, because PointF is a struct and
                // the list holds boxed copies. Assigning the list back lets the annotation react
                // to the change.
                ArrayList points = annotation.TransformablePoints;
                if (top)
                {
                    for (int i = 0; i < points.Count; ++i)
                    {
                        // With top true, (x, y) becomes (width - y, x); otherwise it becomes (y,
                        // height - x). With a new width of 300, the point (10, 20) rotates
                        // clockwise to (280, 10).
                        PointF temp = (PointF)points[i];
                        float __x = temp.X;
                        temp.X = _width - temp.Y;
                        temp.Y = __x;
                        points[i] = temp;
                    }
                }
                else
                {
                    for (int i = 0; i < points.Count; ++i)
                    {
                        PointF temp = (PointF)(points[i]);
                        float __x = temp.X;
                        temp.X = temp.Y;
                        temp.Y = _height - __x;
                        points[i] = temp;
                    }
                }
                annotation.TransformablePoints = points;
            }
        }

        private int GetBytesPerPixel()
        {
            // Palette-color images use one index byte per pixel. Otherwise color uses 3 bytes and
            // grayscale rounds BitsStored up to whole bytes, so 12 bits give 2.
            if (PaletteColor)
                return 1;
            return _colorImage ? 3 : (_bitsStored + 7) / 8;
        }

        /// <summary>
        /// Operations that OnDicomFilePropertyChanged knows how to replay on pixel data after the
        /// file is unlocked.
        /// </summary>
        private enum PixelDataOperation { FlipHorizontal, FlipVertical, RotateRight, RotateLeft };

        /// <summary>
        /// One entry of the replay list: which operation was made and the image size when it was
        /// made.
        /// </summary>
        private class PixelDataOperationRecord
        {
            public PixelDataOperation operation;
            public int width;
            public int height;

            public PixelDataOperationRecord(PixelDataOperation op, int width, int height)
            {
                operation = op;
                this.width = width;
                this.height = height;
            }
        }

        private unsafe void FlipIntoNewDataHorizontal(int width, int height, byte[] original, byte[] flipped)
        {
            int bytesPerPixel = GetBytesPerPixel();
            // A row is Width × bytes per pixel long. Rows are copied whole, so the bytes inside a
            // pixel keep their order.
            int differenceInLines = (Width * bytesPerPixel);

            fixed (byte* pOrig = original)
            fixed (byte* pOut = flipped)
            {
                byte* pIn = pOrig;
                // The destination pointer starts at the last row and steps back one row for each
                // source row, so source row 0 lands in the last row.
                byte* pOutInv = pOut + ((Height - 1) * differenceInLines);

                for (int indexY = 0; indexY < Height; ++indexY)
                {
                    // Copy one src row to another dest row
                    for (int i = 0; i < differenceInLines; i++)
                        pOutInv[i] = pIn[i];
                    // Increment pointers corrrectly
                    pIn += differenceInLines;
                    pOutInv -= differenceInLines;
                }
            }
        }

        private unsafe void FlipIntoNewDataVertical(int width, int height, byte[] original, byte[] flipped)
        {
            int bytesPerPixel = GetBytesPerPixel();
            // Each row is written left to right while its source pixels are read from the right
            // end backwards. Whole pixels are copied, so multi-byte samples keep their byte order.
            int differenceInLines = Width * bytesPerPixel;

            fixed (byte* pOrig = original)
            fixed (byte* pNew = flipped)
            {
                byte* pIn = pOrig;
                byte* pFlip = pNew;
                for (int indexY = 0; indexY < Height; ++indexY)
                {
                    // Copy one src row to another dest row
                    byte* pLineSrc = pIn + differenceInLines - bytesPerPixel; // Start reading from the back
                    // The inner loop copies one pixel's bytes. pLineSrc then moves one pixel left
                    // while pFlip moves one pixel right.
                    for (int indexX = 0; indexX < differenceInLines; indexX += bytesPerPixel, pLineSrc -= bytesPerPixel)
                    {
                        for (int i = 0; i < bytesPerPixel; i++)
                            pFlip[i] = pLineSrc[i];
                        // Increment pointers 
                        pFlip += bytesPerPixel;
                    }
                    pIn += differenceInLines;
                }
            }
        }

        /// <summary>
        /// Rotate the image data buffer to the right (clockwise) by 90 degrees, saving into a new buffer
        /// </summary>
        /// <param name="width">The width of the original data</param>
        /// <param name="height">The height of the original data</param>
        /// <param name="original">The original data buffer</param>
        /// <param name="rotated">The destination/output data buffer</param>
        private unsafe void RotateIntoNewDataRight(int width, int height, byte[] original, byte[] rotated)
        {
            int bytesPerPixel = GetBytesPerPixel();
            int differenceInLines = Width * bytesPerPixel;
            // The destination row length comes from the old Height, because the old height becomes
            // the new width.
            int newLineSize = Height * bytesPerPixel;
            int columns = Width;

            fixed (byte* pOrig = original)
            fixed (byte* pNew = rotated)
            {
                byte* pIn = pOrig;
                int row = 0;
                // Old row 0 fills the last destination column, and each later row fills the column
                // to its left. The old column index becomes the new row index, giving the
                // clockwise turn.
                int newColumn = newLineSize - 1 - (bytesPerPixel - 1);

                while (row < Height && newColumn >= 0)
                {
                    // Walks one old row pixel by pixel, writing each pixel down the current
                    // destination column.
                    for (int oldColumn = 0, newRow = 0; oldColumn < differenceInLines && newRow < columns; newRow++)
                    {
                        // Copy the line
                        for (int i = 0; i < bytesPerPixel; ++i)
                            pNew[newRow * newLineSize + newColumn + i] = pIn[row * differenceInLines + oldColumn + i];
                        oldColumn += bytesPerPixel;
                    }

                    // Increment and decrement pointers appropriately
                    row++;
                    newColumn -= bytesPerPixel;
                }
            }
        }

        /// <summary>
        /// Rotate the image data buffer to the left (counter-clockwise) by 90 degrees, saving into a new buffer
        /// </summary>
        /// <param name="width">The width of the original data</param>
        /// <param name="height">The height of the original data</param>
        /// <param name="original">The original data buffer</param>
        /// <param name="rotated">The destination/output data buffer</param>
        private unsafe void RotateIntoNewDataLeft(int width, int height, byte[] original, byte[] rotated)
        {
            int bytesPerPixel = GetBytesPerPixel();
            int differenceInLines = Width * bytesPerPixel;
            int newLineSize = Height * bytesPerPixel;
            int columns = Width;

            fixed (byte* pOrig = original)
            fixed (byte* pNew = rotated)
            {
                byte* pIn = pOrig;
                int row = 0;
                // Old row 0 fills destination column 0, and each later row fills the next column.
                // Within a row, the old columns are written bottom-up.
                int newColumn = 0;

                while (row < Height && newColumn < newLineSize)
                {
                    // Starting newRow at the last index means the old left edge lands at the
                    // bottom of the column, which gives the counter-clockwise turn.
                    for (int oldColumn = 0, newRow = columns - 1; oldColumn < differenceInLines && newRow >= 0; newRow--)
                    {
                        // Copy the line
                        for (int i = 0; i < bytesPerPixel; ++i)
                            pNew[newRow * newLineSize + newColumn + i] = pIn[row * differenceInLines + oldColumn + i];
                        oldColumn += bytesPerPixel;
                    }

                    // Increment and decrement pointers appropriately
                    row++;
                    newColumn += bytesPerPixel;
                }
            }
        }

        private void InPlaceTransformVertical(float _width, float _height, bool bottom, Annotation annotation)
        {
            if (annotation != null)
            { // Flip the lines
                // With bottom true, y becomes height - y; otherwise x becomes width - x. In a
                // 512-pixel-high image a point at y 100 moves to 412. The points are written back
                // as boxed copies, as in InPlaceTransform.
                ArrayList points = annotation.TransformablePoints;
                if (bottom)
                {
                    for (int i = 0; i < points.Count; ++i)
                    {
                        PointF temp = (PointF)points[i];
                        temp.Y = _height - temp.Y;
                        points[i] = temp;
                    }
                }
                else
                {
                    for (int i = 0; i < points.Count; ++i)
                    {
                        PointF temp = (PointF)points[i];
                        temp.X = _width - temp.X;
                        points[i] = temp;
                    }
                }
                annotation.TransformablePoints = points;
            }
        }

        /// <summary>
        /// Write the orientation vectors back into the dataset
        /// </summary>
        private void UpdateOrientationTag()
        {
            // Writes the six orientation values only when both axes exist, X first and then Y, the
            // order GetOrchestratedMetaData reads them.
            if (OrientationX == null || OrientationY == null)
                return;

            List<float> orientation = new List<float>();
            orientation.Add(OrientationX.x);
            orientation.Add(OrientationX.y);
            orientation.Add(OrientationX.z);
            orientation.Add(OrientationY.x);
            orientation.Add(OrientationY.y);
            orientation.Add(OrientationY.z);
            SetFloatList(DicomDataset.Tag.IMAGE_ORIENTATION_PATIENT, orientation);
        }

        #endregion Edit Methods

        #region PixelDataChanged Event

        internal void RaisePixelDataChanged(int frame, bool justAppendedCompressedData)
        {
            // Marks the pixel data as changed unless only compressed data was appended, then
            // notifies the internal subscribers. A frame of -1 stands for all frames.
            _hasPixelDataChanged = _hasPixelDataChanged || !justAppendedCompressedData; // if nobody ever wrote to this after this loaded, this prevents us from saving more there !
            if (_pixelDataChanged != null)
            {
                _pixelDataChanged(this, frame, justAppendedCompressedData);
            }
        }

        #endregion PixelDataChanged Event

        #region Overlays

        /// <summary>
        /// Legacy overlay stored in an overlay group of the image. It keeps per-frame annotation
        /// lists, or a 1-bit bitmap, and can serialize annotations back into the group's tags.
        /// </summary>
        public class Overlay
        {
            private DicomImage _image;
            private string _user;
            private DateTime _timeStamp;
            private uint _id;
            /// <summary>
            /// Frame index mapped to OverlayFrame. Entries are filled when loaded or created on
            /// first GetFrame.
            /// </summary>
            private Hashtable _frames;

            [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
            internal Overlay(DicomImage image, string userName)
            {
                _image = image;
                _user = userName;
                _timeStamp = DateTime.Now;
                // The ID is assigned from the overlays already present before this one adds itself
                // to the list, so it never collides with the last ID.
                _frames = new Hashtable(image.NumFrames, 1f);
                AssignNextId();
                image._overlays.Add(this);
            }

            [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
            internal Overlay(DicomImage image, uint id)
            {
                _image = image;
                _id = id;
                _frames = new Hashtable(image.NumFrames, 1f);
                // The loading constructor does not add itself to the image's list. UpdateOverlays
                // adds the result.
                LoadFromImage();
            }

            internal OverlayFrame GetFrame(int frame)
            {
                // A missing entry makes the Hashtable return null, so the frame is created on
                // demand and every frame index yields an object.
                OverlayFrame data = (OverlayFrame)_frames[frame];
                if (data == null)
                    _frames[frame] = data = new OverlayFrame(this, frame);
                return data;
            }

            public uint ID { get { return _id; } }

            public string User { get { return _user; } }

            public DateTime TimeStamp { get { return _timeStamp; } }

            internal void SetTimeStamp(DateTime timeStamp)
            {
                _timeStamp = timeStamp;
            }

            /// <summary>
            /// Write the annotations of this overlay into the overlay group of the image
            /// </summary>
            internal void WriteToImage()
            {
                bool hasVoice = false;
                // Only overlays with a user name are written. Bitmap overlays loaded from the
                // image have none, so they are never rewritten.
                if (_user != null)
                {
                    MemoryStream overlayData = null;
                    BinaryWriter writer = null;
                    // Each frame is written as a 32-bit length followed by that many bytes, the
                    // layout LoadFromImage reads back.
                    for (int frame = 0; frame < _image.NumFrames; frame++)
                    {
                        OverlayFrame data = GetFrame(frame);
                        MemoryStream frameData = data.SerializeAnnotations();
                        hasVoice = data.HasVoice;
                        // The first frame creates the stream. Later frames pre-grow it by the
                        // exact size of the length and data, and because Position stays at the old
                        // end, the writes below fill the added bytes exactly.
                        if (overlayData == null)
                        {
                            overlayData = new MemoryStream((int)frameData.Length);
                            writer = new BinaryWriter(overlayData);
                        }
                        else
                            overlayData.SetLength(overlayData.Length + frameData.Length + 4);

                        writer.Write((int)frameData.Length);
                        overlayData.Write(frameData.GetBuffer(), 0, (int)frameData.Length);
                    }

                    if (hasVoice)
                        _image.SetString((DicomDataset.Tag)0x0003001B, "VOICE");

                    // `_id << 16` binds tighter than `|`, so overlay ID 2 writes to tags like
                    // 0x60020100.
                    _image.SetInteger((DicomDataset.Tag)(0x60000100u | _id << 16), 1);      // Overlay Bits Allocated
                    _image.SetInteger((DicomDataset.Tag)(0x60000102u | _id << 16), 0);      // Overlay Bit Position
                    _image.SetInteger((DicomDataset.Tag)(0x60000010u | _id << 16), _image.Height);
                    _image.SetInteger((DicomDataset.Tag)(0x60000011u | _id << 16), _image.Width);
                    _image.SetString((DicomDataset.Tag)(0x60000040u | _id << 16), "G");
                    _image.SetString((DicomDataset.Tag)(0x60000045u | _id << 16), "USER");
                    // A 2-byte placeholder is written in the bitmap data tag, and the serialized
                    // annotations go into tag 0x60003002 of the same group.
                    _image.SetBinaryDataStream((DicomDataset.Tag)(0x60003000u | _id << 16), new MemoryStream(new byte[2]));
                    // The frame-count tags are written only for images with more than one frame.
                    if (_image.NumFrames > 1)
                    {
                        _image.SetInteger((DicomDataset.Tag)(0x60000015u | _id << 16), _image.NumFrames);
                        _image.SetInteger((DicomDataset.Tag)(0x60000051u | _id << 16), 1);
                    }
                    _image.SetString((DicomDataset.Tag)(0x60003003u | _id << 16), _user);
                    _image.SetDate((DicomDataset.Tag)(0x60003004u | _id << 16), _timeStamp);
                    _image.SetDate((DicomDataset.Tag)(0x60003005u | _id << 16), _timeStamp);
                    _image.SetBinaryDataStream((DicomDataset.Tag)(0x60003002u | _id << 16), overlayData);
                }
            }

            private void AssignNextId()
            {
                // Takes the last overlay's ID plus 2, so existing IDs 0 and 2 give 4. An image
                // with no overlays starts at 0.
                if (_image.Overlays.Count > 0)
                {
                    _id = _image.Overlays[_image.Overlays.Count - 1].ID + 2;
                    return;
                }
                _id = 0;
            }

            /// <summary>
            /// Read either the serialized annotations or the overlay bitmap from the image
            /// </summary>
            private unsafe void LoadFromImage()
            {
                Stream data = null;
                // Serialized annotations take priority. The user and timestamp are read from the
                // same group, and the bitmap path below is skipped.
                if (_image.GetBinaryData((DicomDataset.Tag)(0x60003002u + (_id << 16)), ref data))
                {
                    _image.GetString((DicomDataset.Tag)(0x60003003u + (_id << 16)), ref _user);
                    _image.GetDate((DicomDataset.Tag)(0x60003004u + (_id << 16)), ref _timeStamp);
                    _image.GetDate((DicomDataset.Tag)(0x60003005u + (_id << 16)), ref _timeStamp);

                    BinaryReader reader = new BinaryReader(data);
                    for (int frame = 0; frame < _image.NumFrames; frame++)
                    {
                        OverlayFrame frameData = new OverlayFrame(this, frame);
                        int length = reader.ReadInt32();
                        // Each frame's length is checked against the remaining stream before
                        // allocation, so corrupt data throws InvalidDataException rather than
                        // reading past the data.
                        if (length < 0 || length > data.Length - data.Position)
                            throw new InvalidDataException("Overlay frame length is invalid.");
                        byte[] buffer = new byte[length];
                        reader.Read(buffer, 0, length);
                        frameData.DeserializeAnnotations(new MemoryStream(buffer));
                        _frames[frame] = frameData;
                    }
                    return;
                }

                // When the bitmap data is missing and the image is compressed, the image is
                // decompressed and the tag is read again. This can start Decompress from the
                // metadata read.
                if (!_image.GetBinaryData((DicomDataset.Tag)(0x60003000u + (_id << 16)), ref data) && _image.Compressed)
                {
                    _image.Decompress();
                    _image.GetBinaryData((DicomDataset.Tag)(0x60003000u + (_id << 16)), ref data);
                }

                if (data == null)
                    return;

                Point origin = new Point(0, 0);
                // The origin tag holds two 1-based values, each reduced by one to give a
                // zero-based pixel origin.
                if (_image.Exists((DicomDataset.Tag)(0x60000050u + (_id << 16))))
                {
                    int value = 0;
                    _image.GetInteger((DicomDataset.Tag)(0x60000050u + (_id << 16)), 0, ref value);
                    origin.X = value - 1;
                    value = 0;
                    _image.GetInteger((DicomDataset.Tag)(0x60000050u + (_id << 16)), 1, ref value);
                    origin.Y = value - 1;
                }

                // The bitmap size defaults to the image size and is overridden by the group's own
                // columns and rows tags when present.
                int columns = _image._width;
                int rows = _image.Height;
                _image.GetInteger((DicomDataset.Tag)(0x60000011u + (_id << 16)), ref columns);
                _image.GetInteger((DicomDataset.Tag)(0x60000010u + (_id << 16)), ref rows);

                for (int frame = 0; frame < _image.NumFrames; frame++)
                {
                    // One 1-bit bitmap per frame, palette entry 0 black and entry 1 white. Frames
                    // are read one after another from the same stream.
                    Bitmap bitmap = new Bitmap(columns, rows, PixelFormat.Format1bppIndexed);
                    ColorPalette palette = bitmap.Palette;
                    palette.Entries[0] = Color.FromArgb(0, 0, 0);
                    palette.Entries[1] = Color.FromArgb(255, 255, 255);
                    bitmap.Palette = palette;

                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, columns, rows), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
                    try
                    {
                        // The source bit starts at 7, so the first pixel reads a byte. It is not
                        // reset per row, so bits run continuously across row ends, while each
                        // destination row starts on a fresh byte.
                        int sourceBit = 7;
                        byte current = 0;
                        for (int y = 0; y < rows; y++)
                        {
                            byte* pLine = (byte*)bits.Scan0.ToPointer() + y * bits.Stride;
                            int destBit = 8;
                            for (int x = 0; x < columns; x++)
                            {
                                // Overlay data is stored least significant bit first
                                if (++sourceBit >= 8)
                                {
                                    sourceBit = 0;
                                    current = (byte)data.ReadByte();
                                }
                                // Destination bits fill from the most significant bit down, as the
                                // 1bpp format requires. The byte pointer advances after every
                                // eight pixels.
                                if (--destBit < 0)
                                {
                                    destBit = 7;
                                    pLine++;
                                }
                                *pLine = (byte)(*pLine | (byte)(((current & (1 << sourceBit)) >> sourceBit) << destBit));
                            }
                        }
                    }
                    finally
                    {
                        bitmap.UnlockBits(bits);
                    }

                    // Bitmap overlays get empty annotation lists and no annotation in progress.
                    // The origin read above becomes the frame's location.
                    _frames[frame] = new OverlayFrame(this, 0, origin, bitmap, new ArrayList(), new ArrayList(), null);
                }
            }

            /// <summary>
            /// One frame of a legacy overlay: its annotations, an optional bitmap, undone
            /// annotations and the annotation in progress, plus whether any saved annotation is a
            /// voice note.
            /// </summary>
            internal class OverlayFrame
            {
                private Overlay _overlay;
                private bool _hasVoice;
                private Bitmap _bitmap;
                private Annotation _annotationInProgress;
                private int _id = -1;
                private Point _location = new Point(0, 0);
                private ArrayList _annotations = new ArrayList();
                private ArrayList _undoneAnnotations = new ArrayList();

                [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
                internal OverlayFrame(Overlay overlay, int id)
                {
                    _overlay = overlay;
                    _id = id;
                }

                [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
                internal OverlayFrame(Overlay overlay, int id, Point location, Bitmap bitmap, ArrayList annotations, ArrayList undoneAnnotations, Annotation annotationInProgress)
                {
                    _overlay = overlay;
                    _id = id;
                    _location = location;
                    _bitmap = bitmap;
                    _annotations = annotations;
                    _undoneAnnotations = undoneAnnotations;
                    _annotationInProgress = annotationInProgress;
                }

                /// <summary>
                /// Set only by SerializeAnnotations, so it reflects the frame's annotations once
                /// they have been serialized.
                /// </summary>
                public bool HasVoice { get { return _hasVoice; } }

                public int Id { get { return _id; } }

                public Point Location { get { return _location; } }

                public Bitmap Bitmap { get { return _bitmap; } }

                public ArrayList Annotations { get { return _annotations; } }

                public ArrayList GetUndoneAnnotations()
                {
                    return _undoneAnnotations;
                }

                public Annotation GetAnnotationInProgress()
                {
                    return _annotationInProgress;
                }

                public void SetAnnotationInProgress(Annotation annotation)
                {
                    _annotationInProgress = annotation;
                }

                public void ResetState()
                {
                }

                /// <summary>
                /// Output is a count followed by length-prefixed annotation blobs. Only non-null
                /// annotations with SaveAnnotation set are counted and written.
                /// </summary>
                internal MemoryStream SerializeAnnotations()
                {
                    MemoryStream stream = null;
                    int count = 0;
                    foreach (Annotation annotation in Annotations)
                    {
                        if (annotation != null && annotation.SaveAnnotation)
                            count++;
                    }

                    // With nothing to save, the stream still carries a count of 0, so the reader
                    // always finds a valid header.
                    if (count == 0)
                    {
                        stream = new MemoryStream(4);
                        BinaryWriter emptyWriter = new BinaryWriter(stream);
                        emptyWriter.Write(0);
                        emptyWriter.Flush();
                    }
                    else
                    {
                        BinaryWriter writer = null;
                        foreach (Annotation annotation in Annotations)
                        {
                            if (annotation != null && annotation.SaveAnnotation)
                            {
                                if (annotation is AnnotationVoice)
                                    _hasVoice = true;

                                MemoryStream annotationData = annotation.Serialize();
                                // The first annotation creates the stream and writes the count.
                                // Later ones pre-grow it exactly, with the same Position rule as
                                // WriteToImage.
                                if (stream == null)
                                {
                                    stream = new MemoryStream((int)annotationData.Length);
                                    writer = new BinaryWriter(stream);
                                    writer.Write(count);
                                    writer.Flush();
                                }
                                else
                                    stream.SetLength(stream.Length + annotationData.Length + 4);

                                writer.Write((int)annotationData.Length);
                                stream.Write(annotationData.GetBuffer(), 0, (int)annotationData.Length);
                            }
                        }
                    }
                    return stream;
                }

                internal void DeserializeAnnotations(Stream stream)
                {
                    BinaryReader reader = new BinaryReader(stream);
                    // Reads the count, then each length-prefixed annotation. Lengths are checked
                    // against the remaining stream, and annotations that fail to deserialize as
                    // null are skipped.
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        int length = reader.ReadInt32();
                        if (length < 0 || length > stream.Length - stream.Position)
                            throw new InvalidDataException("Annotation length is invalid.");
                        Annotation annotation = Annotation.Deserialize(new MemoryStream(reader.ReadBytes(length)), _overlay._image, _id, null);
                        if (annotation != null)
                            Annotations.Add(annotation);
                    }
                }
            }
        }

        #endregion Overlays

        /// <summary>
        /// Closest anatomical plane of an image. The non-negative values index
        /// Patient_Coordinate_Directions.
        /// </summary>
        public enum Plane
        {
            /// <summary>
            /// Remains the value when the orientation tag is missing or malformed.
            /// </summary>
            UNKNOWN = -1,
            AXIAL = 0,
            SAGITTAL = 1,
            CORONAL = 2,
            /// <summary>
            /// Upper bound for the plane search loop in CalculateOrientation, not a real plane.
            /// </summary>
            NUM_PLANES = 3,
        }
    }
}
