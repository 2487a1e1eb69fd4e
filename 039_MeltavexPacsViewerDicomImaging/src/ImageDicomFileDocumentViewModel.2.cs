/*
 * Exposes DICOM header values and viewer state for one image, and edits its pixel buffers. Most
 * getters read through GetInteger, GetFloat or GetString only when Model.LoadException is null,
 * and otherwise return a default or rethrow that exception. Viewer settings such as the source
 * rectangle, window and manual calibration are kept in backing fields and also written to private
 * tags, so they are saved with the file. The pixel edits (resize, crop, blackout, flips, rotation)
 * rewrite each frame's buffer through _frames, update Width/Height or the header, and fire change
 * events only after every buffer is replaced. When an OrientationManager is set, flips and
 * rotations only change its display state and leave the pixels alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.DicomImaging;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Documents;
using Meltavex.PACS.Graphics;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument> {
        // Private tags used to store viewer state in the file
        private const Tag PrivateImageXTag = (Tag) 0x00050035;
        private const Tag PrivateImageYTag = (Tag) 0x00050037;
        private const Tag PrivateImageWidthTag = (Tag) 0x00050039;
        private const Tag PrivateImageHeightTag = (Tag) 0x00050041;
        private const Tag PrivateWindowCenterTag = (Tag) 0x00050043;
        private const Tag PrivateWindowWidthTag = (Tag) 0x00050045;
        private const Tag PrivatePixelSpacingTag = (Tag) 0x00050055;
        /// <summary>
        /// SaveOriginalSeriesUID writes this tag only when it is absent, so the first source series
        /// stays recorded across later copies.
        /// </summary>
        private const Tag PrivateSeriesUidTag = (Tag) 0x00050057;

        // Overlay elements without their group: Overlay adds the group (id << 16) of the overlay
        // it reads or writes. The annotation container, user, date and time sit at the elements
        // of OldMeltavexTag.NR_OVERLAY_DATA, NR_OVERLAY_USERNAME, NR_OVERLAY_DATE, NR_OVERLAY_TIME.
        internal const Tag OVERLAY_ROWS = (Tag) 0x0010;
        internal const Tag OVERLAY_COLUMNS = (Tag) 0x0011;
        internal const Tag FIND_NUMBER_OF_FRAMES = (Tag) 0x0015;
        internal const Tag OVERLAY_VALUES = (Tag) 0x0040;
        internal const Tag OVERLAY_TYPE = (Tag) 0x0045;
        internal const Tag OVERLAY_ORIGIN = (Tag) 0x0050;
        internal const Tag OVERLAY_IMAGE_FRAME_ORIGIN = (Tag) 0x0051;
        internal const Tag OVERLAY_BITS_ALLOCATED = (Tag) 0x0100;
        internal const Tag OVERLAY_BIT_POSITION = (Tag) 0x0102;
        internal const Tag OVERLAY_DATA = (Tag) 0x3000;
        internal const Tag UNKNOWN = (Tag) 0x3002;
        internal const Tag OVERLAY_COMMENTS = (Tag) 0x3003;
        internal const Tag OVERLAY_DATE = (Tag) 0x3004;
        internal const Tag OVERLAY_TIME = (Tag) 0x3005;
        internal const Tag ANNOTATION_TYPE = Tag.NR_AUDIO_ANNOTATION;

        /// <summary>
        /// START_TRIM is 1-based and the result is a 0-based index: START_TRIM 5 gives 4. The
        /// fallback of 1 maps a failed load to frame 0.
        /// </summary>
        public Int32 StartFrame {
            get {
                Int32 ret = 1;
                if (Model.LoadException == null)
                    GetInteger(Tag.START_TRIM, ref ret);
                return ret - 1;
            }
        }

        /// <summary>
        /// STOP_TRIM is 1-based like START_TRIM. The fallback of NumFrames makes the last frame the
        /// end index, e.g. 10 frames give 9.
        /// </summary>
        public Int32 EndFrame {
            get {
                Int32 ret = NumFrames;
                if (Model.LoadException == null)
                    GetInteger(Tag.STOP_TRIM, ref ret);
                return ret - 1;
            }
        }

        /// <summary>
        /// Looping is on when the sequencing value is 0 or the load failed. Any nonzero stored
        /// value turns it off.
        /// </summary>
        public Boolean Loop {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null)
                    GetInteger(Tag.PREFERRED_PLAYBACK_SEQUENCING, ref ret);
                return ret == 0;
            }
        }

        /// <summary>
        /// This and the other plain integer getters below return 0 after a failed load, so callers
        /// cannot tell a failed load from a stored zero.
        /// </summary>
        public Int32 CardiacNumberOfImages {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.CARDIAC_NUMBER_OF_IMAGES, ref ret);
                    return ret;
                }
                return ret;
            }
        }

        public Int32 InstanceNumber {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.INSTANCE_NUMBER, ref ret);
                    return ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// Reads the header WINDOW_WIDTH. WindowWidth below instead returns the viewer's current
        /// value, which is saved in a private tag.
        /// </summary>
        public Int32 windowWidthHeader {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.WINDOW_WIDTH, ref ret);
                    return ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// Integer division truncates: a stored _venc of 1505 gives 150.
        /// </summary>
        public Int32 Venc_GE {
            get {
                return _venc / 10;
            }
        }

        /// <summary>
        /// Unlike the defaulting getters, this one throws. It rethrows the load exception, or
        /// raises InvalidOperationException when the tag cannot be read.
        /// </summary>
        public float VencScale_GE {
            get {
                float venc_scale = 0;
                if (Model.LoadException == null) {

                    if (!GetFloat(Tag.GE_VENC_SCALE, ref venc_scale)) {
                        // This is only available on GE images
                        throw new InvalidOperationException("Failed to get GE_VENC_SCALE");
                    }
                } else {
                    // Throw the exception that happened while loading
                    throw Model.LoadException;
                }
                return venc_scale;
            }
        }

        public Boolean MagMask_GE {
            get {
                Boolean mag_mask_enabled = false;
                if (Model.LoadException == null) {
                    Int32 ret = 0;
                    if (GetInteger(Tag.GE_MAG_MASK, ref ret)) {
                        // For non-negative values this tests bit 1: 2 or 3 gives true, while 1 or
                        // 4 gives false.
                        if (((ret / 2) % 2) == 1) {
                            mag_mask_enabled = true;
                        }
                    } else {
                        // This is only available on GE images
                        throw new InvalidOperationException("Failed to get GE_MAG_MASK");
                    }
                } else {
                    // Throw the exception that happened while loading
                    throw Model.LoadException;
                }
                return mag_mask_enabled;
            }
        }

        /// <summary>
        /// Expects 'v', a digit, then digits up to the first underscore. For example "v150_abc"
        /// parses "150" and returns 150. Any other shape, a missing tag, or a non-numeric run
        /// before the underscore throws InvalidOperationException.
        /// </summary>
        public Int32 Venc_SIEMENS {
            get {
                Int32 venc = 0;
                if (Model.LoadException == null) {
                    String sv_s = null;
                    Boolean tmp_success = false;
                    if (GetString(Tag.SIEMENS_VENC, ref sv_s)) {
                        if (!String.IsNullOrEmpty(sv_s)) {
                            if (sv_s.Length > 2) {
                                int us_idx = sv_s.IndexOf('_');
                                // us_idx > 1 ensures at least one character sits between the 'v'
                                // and the underscore, so Substring is never asked for an empty
                                // run.
                                if (us_idx > 1) {
                                    if (sv_s[0] == 'v' && Char.IsDigit(sv_s[1])) {
                                        tmp_success = Int32.TryParse(sv_s.Substring(1, us_idx - 1), out venc);
                                    }
                                }
                            }
                        }
                    }
                    if (!tmp_success) {
                        throw new InvalidOperationException("Failed to get VENC from Siemens' image.");
                    }
                } else {
                    throw Model.LoadException; // Throw the exception that happened while loading
                }
                return venc;
            }
        }

        public Int32 PatientWeight {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.PATIENT_WEIGHT, ref ret);
                    return ret;
                }
                return ret;
            }
        }

        public Int32 HeartRate {
            get {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.HEART_RATE, ref ret);
                    return ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// Image height
        /// </summary>
        public Int32 Height {
            get {
                return _height;
            }
            // Compares with ROWS as stored in the header, not with _height. Only a different value
            // writes ROWS, updates _height and fires a change. After a failed load nothing
            // changes, including _height.
            set {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.ROWS, ref ret);
                    if (ret != value) {
                        SetInteger(Tag.ROWS, value);
                        _height = value;
                        FireChangedEvent(-1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Image width
        /// </summary>
        public Int32 Width {
            get {
                return _width;
            }
            // Same pattern as Height, but for COLUMNS and _width.
            set {
                Int32 ret = 0;
                if (Model.LoadException == null) {
                    GetInteger(Tag.COLUMNS, ref ret);
                    if (ret != value) {
                        SetInteger(Tag.COLUMNS, value);
                        _width = value;
                        FireChangedEvent(-1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Image bits per pixel
        /// </summary>
        public Int32 BPP {
            // Returns 0 after a failed load. The pixel methods use this value to choose between
            // one-byte and two-byte grayscale access.
            get {
                Int32 bpp = 0;
                if (Model.LoadException == null)
                    GetInteger(Tag.BITS_ALLOCATED, ref bpp);
                return bpp;
            }
        }
        public Int32 BitsStored {
            get {
                Int32 bitsStored = 0;
                if (Model.LoadException == null)
                    GetInteger(Tag.BITS_STORED, ref bitsStored);
                return bitsStored;
            }
        }

        public string PhotometricInterpretation {
            get {
                string ret = "MONOCHROME2"; // Default is instructed in the DIS standard
                if (Model.LoadException == null)
                    GetString(Tag.PHOTOMETRIC_INTERPRETATION, ref ret);
                return ret;
            }
        }


        /// <summary>
        /// Pixel Representation
        /// </summary>
        public Int32 PixelRepresentation {
            get {
                return _pixelRepresentation;
            }
            // The backing field changes even after a failed load, but the header is written only
            // when loaded, and no change event fires. GetPixelValue reads _pixelRepresentation to
            // choose between signed and unsigned 16-bit samples.
            set {
                _pixelRepresentation = value;
                if (Model.LoadException == null)
                    SetInteger(Tag.PIXEL_REPRESENTATION, value);
            }
        }

        /// <summary>
        /// Pixel window/level
        /// </summary>
        public Int32 WindowCenter {
            get {
                return _windowCenter;
            }
            // There is no equality check, so every assignment writes the private tag and fires a
            // change, as long as the load succeeded.
            set {
                _windowCenter = value;
                if (Model.LoadException == null) {
                    SetInteger(PrivateWindowCenterTag, _windowCenter);
                    FireChangedEvent(-1, true);
                }
            }
        }

        /// <summary>
        /// Pixel window/level
        /// .x: center
        /// .y: width
        /// </summary>
        public Int32 WindowWidth {
            get {
                return _windowWidth;
            }
            // Same as WindowCenter, but stores the width in its own private tag.
            set {
                _windowWidth = value;
                if (Model.LoadException == null) {
                    SetInteger(PrivateWindowWidthTag, _windowWidth);
                    FireChangedEvent(-1, true);
                }
            }
        }

        /// <summary>
        /// Rectangle to view
        /// </summary>
        public Rectangle SourceRect {
            get {
                return _rect;
            }
            // Nothing happens for an equal rectangle. Otherwise the field is always updated, and
            // the four coordinates are written to separate private tags only when the load
            // succeeded.
            set {
                if (_rect != value) {
                    _rect = value;

                    if (Model.LoadException == null) {
                        SetInteger(PrivateImageXTag, _rect.X);
                        SetInteger(PrivateImageYTag, _rect.Y);
                        SetInteger(PrivateImageWidthTag, _rect.Width);
                        SetInteger(PrivateImageHeightTag, _rect.Height);
                        FireChangedEvent(-1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Frame of Reference UID
        /// </summary>
        public string FrameOfReferenceUID {
            get {
                return _frameOfRefUID;
            }
        }


        /// <summary>
        /// Image Laterality
        /// </summary>
        public string ImageLaterality {
            get {
                return _imageLaterality;
            }
        }


        /// <summary>
        /// View Position
        /// </summary>
        public string ViewPosition {
            get {
                return _viewPosition;
            }
        }

        /// <summary>
        /// Used to detect which series the image originally came from after it's been copied to a new series.
        /// </summary>
        internal string OriginalSeriesUID {
            get {
                return _originalSeriesUID;
            }
        }

        /// <summary>
        /// Returns the original frame number if it can be found.  Returns -1 if it can't be found.
        /// </summary>
        public int OriginalFrameNumber {
            // Yields InstanceNumber only for images that carry an original SOP instance UID and
            // are not flagged as key images. Every other case, including a null Model or missing
            // IOD, returns -1.
            get {
                if (Model != null && Model.LoadException == null) {
                    NRSOPCommonModuleIOD nrSopIO = Model.GetIOD<NRSOPCommonModuleIOD>();
                    if (nrSopIO != null && nrSopIO.HasMeltavexOriginalSOPInstanceUID && !nrSopIO.HasMeltavexKeyImageFlag) {
                        SOPCommonModuleIOD sopIO = Model.GetIOD<SOPCommonModuleIOD>();
                        if (sopIO != null) {
                            return sopIO.InstanceNumber;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Saves the original series UID if it doesn't already exist
        /// </summary>
        public void SaveOriginalSeriesUID() {
            // The existence check makes this a write-once value. Later calls keep whatever series
            // UID was stored first.
            if (Model.LoadException == null && !Exists(PrivateSeriesUidTag))
                SetString(PrivateSeriesUidTag, _originalSeriesUID);
        }

        /// <summary>
        /// Slice location
        /// </summary>
        public float SliceLocation {
            get {
                return _sliceLocation;
            }
        }


        /// <summary>
        /// Slice thickness
        /// </summary>
        public float SliceThickness {
            get {
                return _sliceThickness;
            }
        }

        /// <summary>
        /// Lossy Image Compression Ratio
        /// </summary>
        public float CompressionRatio {
            get {
                return _compressionRatio;
            }
            set {
                // Like PixelRepresentation, the field is set unconditionally and the header only
                // when loaded, with no change event.
                _compressionRatio = value;

                if (Model.LoadException == null) {
                    SetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, value);
                }
            }
        }

        /// <summary>
        /// Returns true if image orientation information is available.
        /// </summary>
        public bool HasImageOrientation {
            // ReferenceImages and GetSpineLabelReferences require the same three vectors before
            // doing any geometry.
            get { return _orientationX != null && _orientationY != null && _patientPos != null; }
        }

        public bool HasTimeSequence {
            get {
                return true;
            }
        }

        /// <summary>
        /// Trigger time wins when present. Otherwise the acquisition time is converted to
        /// milliseconds since DateTime.MinValue. It returns 0 when neither is readable or the load
        /// failed.
        /// </summary>
        public float TimeSequence {
            get {
                float ret = 0;
                if (Model.LoadException == null) {
                    // Prefer the cardiac trigger time if it exists
                    if (GetFloat(Tag.TRIGGER_TIME, ref ret))
                        return ret;

                    // Otherwise just use the acquisition time
                    DateTime dts = DateTime.MinValue;
                    if (GetDate(Tag.ACQUISITION_TIME, ref dts))
                        return (float)(dts - DateTime.MinValue).TotalMilliseconds;
                }
                return 0;
            }
        }

        /// <summary>
        /// Image orientation of the patient - this is the position of the top left corner of the image
        /// </summary>
        public Vector3D PatientPosition {
            get {
                return _patientPos;
            }
            // A null value clears the field but leaves the header untouched. Non-null positions
            // are written as x, y, z.
            set {
                _patientPos = value;
                if (Model.LoadException == null && _patientPos != null) {
                    List<float> position = new List<float>(3);
                    position.Add(_patientPos.x);
                    position.Add(_patientPos.y);
                    position.Add(_patientPos.z);
                    SetFloatList(Tag.IMAGE_POSITION_PATIENT, position);
                }
            }
        }

        /// <summary>
        /// Row 1 is the row direction, row 2 the column direction, and row 3 their cross product,
        /// which is the slice normal. M44 is set to 1. Dereferencing OrientationX or OrientationY
        /// throws if either is null, so check HasImageOrientation first.
        /// </summary>
        public Matrix OrientationMatrix {
            get {
                Matrix o = new Matrix();
                o.M11 = OrientationX.x;
                o.M12 = OrientationX.y;
                o.M13 = OrientationX.z;
                o.M21 = OrientationY.x;
                o.M22 = OrientationY.y;
                o.M23 = OrientationY.z;

                Vector3D orientationZ = OrientationX.Cross(OrientationY);
                o.M31 = orientationZ.x;
                o.M32 = orientationZ.y;
                o.M33 = orientationZ.z;
                o.M44 = 1;
                return o;
            }
        }
        /// <summary>
        /// Direction of the image x-axis - the direction of the rows
        /// </summary>
        public Vector3D OrientationX {
            get {
                return _orientationX;
            }
            // The field is assigned before SetOrientationElement runs, so that call sees the new
            // axis.
            set {
                _orientationX = value;
                SetOrientationElement();
            }
        }

        /// <summary>
        /// Direction of the image y-axis - the direction of the columns.
        /// </summary>
        public Vector3D OrientationY {
            get {
                return _orientationY;
            }
            // Same as OrientationX: the field is assigned before the element is written.
            set {
                _orientationY = value;
                SetOrientationElement();
            }
        }

        /// <summary>
        /// Gets the prone view plane of the image
        /// </summary>
        public Plane ClosestPlane {
            get {
                return _plane;
            }
        }

        /// <summary>
        /// Returns whether or not the image has valid pixel spacing data
        /// </summary>
        public bool HasPixelSpacing {
            // A spacing of 0 is treated as absent.
            get { return _pixelSpacingX != 0; }
        }

        /// <summary>
        /// Returns true if the image has manual calibration information.
        /// </summary>
        public bool HasBeenCalibrated {
            get { return _nrPixelSpacingX != 0; }
        }

        /// <summary>
        /// Physical spacing, in millimeters, between pixels. X.
        /// </summary>
        public float PixelSpacingX {
            // Header spacing is used only when it exists and no manual calibration does. Otherwise
            // the calibration value is returned, which is 0 when neither exists. For example,
            // header 0.5 and calibration 0.3 return 0.3.
            get {
                if (HasPixelSpacing && !HasBeenCalibrated) {
                    return _pixelSpacingX;
                } else {
                    return _nrPixelSpacingX;
                }
            }
        }

        /// <summary>
        /// Physical spacing, in millimeters, between pixels. Y.
        /// </summary>
        public float PixelSpacingY {
            get {
                if (HasPixelSpacing && !HasBeenCalibrated) {
                    return _pixelSpacingY;
                } else {
                    return _nrPixelSpacingY;
                }
            }
        }

        /// <summary>
        /// VerifyValidRegions runs first, and ToArray returns a new array, so callers cannot add to
        /// or remove from _regions.
        /// </summary>
        public RegionalCalibration[] Regions {
            get {
                VerifyValidRegions();
                return _regions.ToArray();
            }
        }

        /// <summary>
        /// Checks if the image point is contained in a valid region for a regional calibration.
        /// This function assumes that the point is in image pixel coordinates before regional calibration.
        /// </summary>
        /// <param name="imageLocation">The position in the image whose regional calibration is being determined.</param>
        /// <returns>The regional calibration that matches the position.</returns>
        public RegionalCalibration GetRegionalCalibration(PointF imageLocation) {
            // Returns the first region whose bounds contain the point and whose X and Y units are
            // both known. Find returns the type's default when none matches.
            VerifyValidRegions();
            return _regions.Find(delegate(RegionalCalibration r) {
                return r.Bounds.Contains(imageLocation) && r.UnitTypeX != UnitType.Unknown && r.UnitTypeY != UnitType.Unknown;
            });
        }

        /// <summary>
        /// Checks if the PACS file has regional calibration data.
        /// </summary>
        public bool HasRegionalCalibration {
            // Only checks that the ultrasound region sequence tag exists, not whether any region
            // in it is usable.
            get {
                return (Model != null && Model.LoadException == null && Exists(Tag.SEQUENCE_OF_US_REGIONS));
            }
        }

        /// <summary>
        /// Contains the location of all of the annotations in the image.
        /// </summary>
        public List<Overlay> Overlays {
            get {
                return _overlays;
            }
        }

        public IAnnotationManager AnnotationManager { get; set; }

        public IOrientationManager OrientationManager {
            get { return _orientationManager; }
            // Re-running AutoOrientProne is skipped for compressed images.
            set {
                if (_orientationManager != value) {
                    _orientationManager = value;
                    if (!Compressed) {
                        AutoOrientProne();
                    }
                }
            }
        }

        /// <summary>
        /// Overlays are cleared before the file is re-read. DicomImageInit runs only if the reload
        /// succeeded, and its exception is kept in _loadException rather than thrown. The pixel
        /// event fires in every case.
        /// </summary>
        public void Reload() {
            _overlays.Clear();
            DicomFileReload();
            if (!ErrorLoadingFile) {
                try {
                    DicomImageInit();
                } catch (Exception e) {
                    _loadException = e;
                }
            }
            FirePixelDataChangedEvent(-1, false);
        }

        /// <summary>
        /// Unlike Reload(), this neither clears overlays nor reruns DicomImageInit.
        /// </summary>
        public void Reload(RequiredTags requiredTags, bool throwException) {
            DicomFileReload(requiredTags, throwException);
            FirePixelDataChangedEvent(-1, false);
        }

        #region Geometric Functions

        /// <summary>
        /// Computes the reference point for an image and all other images.
        /// </summary>
        /// <param name="images">The image to compute references for.</param>
        /// <returns>A list of the references points for this image to all of the other images.</returns>
        public Reference[] ReferenceImages(List<ImageDicomFileDocumentViewModel> images, bool allowDifferentFrameOfReference) {
            // Returns null when this image lacks position or orientation. Otherwise it returns one
            // reference per input image, in the same order, computed against this image's slice
            // normal.
            if (_patientPos == null || _orientationX == null || _orientationY == null) {
                return null;
            }

            Vector3D normal = _orientationX.Cross(_orientationY);

            Reference[] references = new Reference[images.Count];

            for (int i = 0; i < images.Count; i++) {
                references[i] = CalculateReference(images[i], normal, allowDifferentFrameOfReference);
            }

            return references;
        }

        /// <summary>
        /// Gets an instance of the spine label reference class that contains the spine label reference information for this image.
        /// </summary>
        /// <param name="spineLabelReferences">The list of spine label references that need to be generated.</param>
        /// <returns>A list of spine label references.</returns>
        public List<SpineLabelReference> GetSpineLabelReferences(List<SpineLabelReference> spineLabelReferences) {
            // Labels for which CalculateSpineLabelReference returns null are dropped, so the
            // result can be shorter than the input.
            if (Model.LoadException != null || _patientPos == null || _orientationX == null || _orientationY == null) {
                return null;
            }

            Vector3D normal = _orientationX.Cross(_orientationY);

            List<SpineLabelReference> updatedReferences = new List<SpineLabelReference>();
            for (int i = 0; i < spineLabelReferences.Count; i++) {
                var labelRef = CalculateSpineLabelReference(spineLabelReferences[i], normal);

                if (labelRef != null) {
                    updatedReferences.Add(labelRef);
                }
            }
            return updatedReferences;
        }

        #endregion Geometric Functions

        /// <summary>
        /// Color images return the third byte of the 3-byte pixel, unscaled. For example, x=3, y=2
        /// and Width=10 give index 2*30+9+2=71. Grayscale values are multiplied by Slope, offset by
        /// Intercept, and truncated to int: a raw 1000 with slope 1 and intercept -1024 gives -24.
        /// </summary>
        public unsafe int GetPixelValue(byte[] rawImage, int x, int y) {
            int pixelValue = 0;

            if (IsColorImage) {
                pixelValue = rawImage[(y * Width * 3) + (x * 3) + 2];
            }
            else {
                if (BPP <= 8) {
                    // 8-bit grayscale index is y*Width+x: x=3, y=2 and Width=10 read byte 23.
                    pixelValue = (int) ((rawImage[(y * Width) + x] * Slope) + Intercept);
                }
                else {
                    // The 16-bit path checks bounds in ShortPixelIndex before the unsafe read. The
                    // byte paths rely on normal array bounds checks.
                    int index = ShortPixelIndex(rawImage, Width, x, y);
                    fixed (byte* pnt = rawImage) {
                        if (_pixelRepresentation > 0) {
                            // Load the image as int16
                            short* pnt16 = (short*) pnt;
                            pixelValue = (int) ((pnt16[index] * Slope) + Intercept);
                        }
                        else {
                            // Load the image as uint16
                            ushort* pnt16 = (ushort*) pnt;
                            pixelValue = (int) ((pnt16[index] * Slope) + Intercept);
                        }
                    }
                }
            }

            return pixelValue;
        }

        /// <summary>
        /// Returns the unscaled pixel values too. It's necessary to do rescale pixels change length etc.
        /// </summary>
        public unsafe int GetPixelValueRaw(byte[] rawImage, int x, int y) {
            int pixelValue = 0;

            if (IsColorImage) {
                pixelValue = rawImage[(y * Width * 3) + (x * 3) + 2];
            }
            else {
                if (BPP <= 8) {
                    pixelValue = rawImage[(y * Width) + x];
                }
                else {
                    int index = ShortPixelIndex(rawImage, Width, x, y);
                    fixed (byte* pnt = rawImage) {
                        if (_pixelRepresentation > 0) {
                            // Load the image as int16
                            short* pnt16 = (short*) pnt;
                            pixelValue = pnt16[index];
                        }
                        else {
                            // Load the image as uint16
                            ushort* pnt16 = (ushort*) pnt;
                            pixelValue = pnt16[index];
                        }
                    }
                }
            }

            return pixelValue;
        }

        /// <summary>
        /// Computed in long so a large y*width cannot wrap. The whole 2-byte sample must fit: width
        /// 512, x=10 and y=2 give index 1034, which needs at least 2070 bytes.
        /// </summary>
        private static int ShortPixelIndex(byte[] rawImage, int width, int x, int y) {
            long index = ((long) y * width) + x;
            if (index < 0 || (index + 1) * 2 > rawImage.Length)
                throw new IndexOutOfRangeException();
            return (int) index;
        }

        /// <summary>
        /// Pixel distance between the points sets one spacing for both axes. For example, (0,0) to
        /// (30,40) is 50 pixels, so 10 mm gives 0.2 mm per pixel. After this, HasBeenCalibrated is
        /// true and PixelSpacingX/Y return this value.
        /// </summary>
        public void CalibrateImage(PointF p1, PointF p2, float mm) {
            if (Model.LoadException != null)
                return;

            float x = (p1.X - p2.X) * (p1.X - p2.X);
            float y = (p1.Y - p2.Y) * (p1.Y - p2.Y);

            _nrPixelSpacingX = _nrPixelSpacingY = mm / (float) Math.Sqrt(x + y);

            // The private tag stores Y before X.
            SetTag(PrivatePixelSpacingTag,
                LookupVR(PrivatePixelSpacingTag),
                _nrPixelSpacingY.ToString(),
                _nrPixelSpacingX.ToString());
            FireChangedEvent(-1, true);
        }

        /// <summary>
        /// Scales the image so that it has the specified physical dimensions.
        /// </summary>
        /// <param name="destWidth">The width, in millimeters, that the image should be.</param>
        /// <param name="destHeight">The height, in millimeters, that the image should be.</param>
        public unsafe void Resize(Double destWidth, Double destHeight) {
            if (Model.LoadException != null)
                return;

            if (!HasPixelSpacing) {
                throw new Exception("Cannot resize an image that doesn't have pixel spacing information.");
            }
            if (Model.DicomFile.IsLocked)
                throw new Exception("Please wait and try again later - Cannot resize an image that is being streamed.");

            // Compute new width and height
            Int32 newWidth = (Int32) (destWidth / PixelSpacingX);
            Int32 newHeight = (Int32) (destHeight / PixelSpacingY);

            if (newWidth % 2 != 0) {
                if (newWidth * PixelSpacingX < destWidth)
                    newWidth++;
                else
                    newWidth--;
            }
            if (newHeight % 2 != 0) {
                if (newHeight * PixelSpacingY < destHeight)
                    newHeight++;
                else
                    newHeight--;
            }

            if (newWidth == Width && newHeight == Height)
                return;

            // Half the size difference centers the image. For example, 512 down to 334 gives an
            // offset of 89 on each side.
            Int32 xCenterOffset = Math.Abs(Width - newWidth) / 2;
            Int32 yCenterOffset = Math.Abs(Height - newHeight) / 2;

            Int32 bytesPerPixel = IsColorImage ? 3 : (BPP + 7) / 8;
            Int32 rowStride = Width * bytesPerPixel;
            Int32 newRowStride = newWidth * bytesPerPixel;

            // When shrinking, the offset moves into the source to trim edges. When growing, it
            // moves into the destination to pad. numRows and numCols cover only the overlapping
            // area.
            Int32 sourceRow = newHeight < Height ? yCenterOffset : 0;
            Int32 destRow = newHeight > Height ? yCenterOffset : 0;
            Int32 numRows = Math.Min(newHeight, Height);
            Int32 sourceCol = newWidth < Width ? xCenterOffset : 0;
            Int32 destCol = newWidth > Width ? xCenterOffset : 0;
            Int32 numCols = Math.Min(newWidth, Width);

            for (int frame = 0; frame < NumFrames; frame++) {
                byte[] newData = new byte[newWidth * newHeight * bytesPerPixel];

                // Fill the background with black.
                if (PhotometricInterpretation == "MONOCHROME1" || PixelRepresentation == 1) {
                    for (int i = 0; i < newData.Length; i++) {
                        newData[i] = 255;
                    }
                }

                byte[] source = _frames[frame].GetPixelDataBuffer(true);
                // Copy scan lines
                for (int r = 0; r < numRows; r++) {
                    Buffer.BlockCopy(source, ((r + sourceRow) * rowStride + (sourceCol * bytesPerPixel)), newData, (((r + destRow) * newRowStride) + (destCol * bytesPerPixel)), numCols * bytesPerPixel);
                }

                // The old data is disposed of when we set the new pixel data buffer.
                _frames[frame].SetPixelDataBuffer(newData);
            }

            // These throw OnImageChanged events, so they should occur after all of the data is changed.
            Width = newWidth;
            Height = newHeight;

            FirePixelDataChangedEvent(-1, false);
        }

        /// <summary>
        /// Crop the image to the specified rectangle.
        /// </summary>
        /// <param name="cropRect">The area to crop the image to.</param>
        public unsafe void Crop(Rectangle cropRect) {
            if (Model.LoadException != null)
                return;

            if (Model.DicomFile.IsLocked)
                throw new Exception("Please wait and try again later - Cannot crop an image that is being streamed.");

            // Make sure the rect has non-zero area.
            cropRect = Rectangle.Intersect(cropRect, new Rectangle(0, 0, Width, Height));
            if (cropRect.Width == 0 || cropRect.Height == 0)
                return;

            Int32 bytesPerPixel = IsColorImage ? 3 : (BPP + 7) / 8;
            Int32 rowStride = Width * bytesPerPixel;
            Int32 newRowStride = cropRect.Width * bytesPerPixel;

            for (Int32 frame = 0; frame < _numFrames; frame++) {
                byte[] src = _frames[frame].GetPixelDataBuffer(true);
                byte[] dst = new byte[cropRect.Width * cropRect.Height * bytesPerPixel];

                fixed (byte* pDstStart = dst) {
                    // Copy scan lines
                    for (int r = 0; r < cropRect.Height; r++) {
                        // Each row starts at the crop's X offset in the source and is copied into
                        // the pinned destination at its packed row offset.
                        Marshal.Copy(src, (((r + cropRect.Y) * rowStride) + (cropRect.X * bytesPerPixel)), new IntPtr(pDstStart + (r * newRowStride)), cropRect.Width * bytesPerPixel);
                    }
                }

                // SetPixelDataBuffer cleans up the old data at this point
                _frames[frame].SetPixelDataBuffer(dst);
            }

            // These throw OnImageChanged events, so they should occur after all of the data is changed.
            Width = cropRect.Width;
            Height = cropRect.Height;

            FirePixelDataChangedEvent(-1, false);
        }

        public unsafe void BlackOutRect(Rectangle rect) {
            // Clipping happens before the load check, so an empty or outside rectangle is a silent
            // no-op.
            rect = Rectangle.Intersect(rect, new Rectangle(0, 0, Width, Height));
            if (Model.LoadException != null || rect.Width == 0 || rect.Height == 0)
                return;

            // Only frame 0 is blanked.
            byte[] pixelBuffer = _frames[0].GetPixelDataBuffer(true);
            Int32 sampleBytes = IsColorImage ? 3 : (BPP <= 8 ? 1 : 2);
            // The buffer must hold every row up to rect.Bottom at the current width, or the method
            // returns unchanged.
            if (pixelBuffer == null || pixelBuffer.LongLength < (long) _width * rect.Bottom * sampleBytes)
                return;

            fixed (byte* pnt = pixelBuffer) {
                // Color pixels zero all three bytes. 16-bit grayscale writes 0 regardless of sign.
                // Grayscale above 16 bits matches no branch, so nothing is written, but the buffer
                // is still stored and the event fired.
                if (IsColorImage) {
                    byte* pntByte = pnt;

                    for (int y = rect.Y; y < rect.Bottom; y++) {
                        for (int x = rect.X * 3; x < rect.Right * 3; x += 3) {
                            (pntByte + y * _width * 3)[x] = 0;
                            (pntByte + (y * _width * 3) + x)[1] = 0;
                            (pntByte + (y * _width * 3) + x)[2] = 0;
                        }
                    }
                }
                else {
                    if (BPP <= 8) {
                        byte* pntByte = pnt;

                        for (int y = rect.Y; y < rect.Bottom; y++) {
                            for (int x = rect.X; x < rect.Right; x++) {
                                (pntByte + y * _width)[x] = 0;
                            }
                        }
                    }
                    else if (BPP <= 16) {
                        short* pntShort = (short*) pnt;

                        for (int y = rect.Y; y < rect.Bottom; y++) {
                            for (int x = rect.X; x < rect.Right; x++) {
                                (pntShort + y * _width)[x] = 0;
                            }
                        }
                    }
                }
            }

            // The buffer is a copy of the frame's data, so it is stored back.
            _frames[0].SetPixelDataBuffer(pixelBuffer);
            FirePixelDataChangedEvent(0, false);
        }

        public void FlipAroundHorizontalAxis(Boolean wasUserInitiated = true) {
            if (Model.LoadException != null)
                return;

            // Toggling the vertical mirror and adding 180 degrees gives the same result as a
            // horizontal flip. Only the manager's display state changes, never the pixels.
            if (this.OrientationManager != null) {
                // If there's an orientation manager, let it handle the flipping
                SOPCommonModuleIOD sop = new SOPCommonModuleIOD(Model.DicomFile.DataSet);
                Boolean oldVal = OrientationManager.GetFlipAlongVerticalAccess(sop);
                OrientationManager.SetFlipAlongVerticalAccess(sop, !oldVal, wasUserInitiated);
                OrientationManager.AddRotationDegrees(sop, 180, wasUserInitiated);
                FireChangedEvent(-1, false);
            } else {
                // The raw buffers must be decompressed before they can be reordered.
                if (Compressed)
                    Decompress();

                lock (this) {
                    // The history entry records the size before the operation.
                    _operationHistory.Add(new PixelDataOperationEntry(PixelDataOperation.FlipHorizontal, Width, Height));

                    Int32 bpp = BytesPerPixel;

                    Stream ms = _frames[0].GetPixelDataStream();

                    // Fail if not enough bytes
                    if (ms == null || ms.Length < Width * Height * bpp)
                        return;

                    ms.Position = 0;

                    // Regions and annotations are flipped with the same dimensions as the pixels,
                    // so they stay aligned.
                    FlipRegions(Width, Height, true);
                    FlipAnnotations(Width, Height, true);

                    for (int i = 0; i < NumFrames; i++) {
                        byte[] sourceBytes = _frames[i].GetPixelDataBuffer(true);
                        byte[] destBytes = new byte[sourceBytes.Length];

                        FlipAroundHorizontalAxis(Width, Height, sourceBytes, destBytes);

                        _frames[i].SetPixelDataBuffer(destBytes);
                    }


                    // The top-left corner moves to the old bottom edge along the column direction.
                    // For example, 512 rows at 0.5 mm shift it 256 mm. The column axis is then
                    // reversed. Both setters write the header.
                    if (_patientPos != null && _orientationX != null) {
                        PatientPosition = _patientPos.Add(_orientationY.ScalarMultiply(Height * _pixelSpacingY));
                        OrientationY = _orientationY.ScalarMultiply(-1);
                    }
                }
                FirePixelDataChangedEvent(-1, false);
            }
        }

        public void FlipAroundVerticalAxis(Boolean wasUserInitiated = true) {
            if (Model.LoadException != null)
                return;

            if (this.OrientationManager != null) {
                // If there's an orientation manager, let it handle the flipping
                SOPCommonModuleIOD sop = new SOPCommonModuleIOD(Model.DicomFile.DataSet);
                // Only the mirror flag toggles here, with no added rotation.
                Boolean oldVal = OrientationManager.GetFlipAlongVerticalAccess(sop);
                OrientationManager.SetFlipAlongVerticalAccess(sop, !oldVal, wasUserInitiated);
                FireChangedEvent(-1, false);
            } else {
                if (Compressed)
                    Decompress();

                lock (this) {
                    _operationHistory.Add(new PixelDataOperationEntry(PixelDataOperation.FlipVertical, Width, Height));

                    Int32 bytesPerPixel = BytesPerPixel;

                    Stream ms = _frames[0].GetPixelDataStream();

                    // Fail if not enough bytes
                    if (ms == null || ms.Length < Width * Height * bytesPerPixel)
                        return;

                    ms.Position = 0;

                    FlipRegions(Width, Height, false);
                    FlipAnnotations(Width, Height, false);

                    for (int i = 0; i < NumFrames; i++) {
                        byte[] sourceBytes = _frames[i].GetPixelDataBuffer(true);
                        byte[] destBytes = new byte[sourceBytes.Length];

                        FlipAroundVerticalAxis(Width, Height, sourceBytes, destBytes);

                        _frames[i].SetPixelDataBuffer(destBytes);
                    }

                    // The corner moves to the old right edge along the row axis, and the row axis
                    // is reversed.
                    if (_patientPos != null && _orientationX != null) {
                        PatientPosition = _patientPos.Add(_orientationX.ScalarMultiply(Width * _pixelSpacingX));
                        OrientationX = _orientationX.ScalarMultiply(-1);
                    }
                }
                FirePixelDataChangedEvent(-1, false);
            }
        }

        public void RotateRight(Boolean wasUserInitiated = true) {
            if (Model.LoadException != null)
                return;

            if (this.OrientationManager != null) {
                // If there's an orientation manager, let it handle the rotations
                SOPCommonModuleIOD sop = new SOPCommonModuleIOD(Model.DicomFile.DataSet);
                // The sign is inverted for a mirrored image, because a mirror reverses the
                // on-screen direction of a rotation.
                Int16 rot = 90;
                if (FlipAlongVerticalAxis) {
                    rot *= -1;
                }
                OrientationManager.AddRotationDegrees(sop, rot, wasUserInitiated);
                FireChangedEvent(-1, false);
            } else {
                if (Compressed)
                    Decompress();

                lock (this) {
                    _operationHistory.Add(new PixelDataOperationEntry(PixelDataOperation.RotateRight, Width, Height));

                    Int32 bytesPerPixel = BytesPerPixel;

                    // The pre-rotation size is captured because the header and backing fields are
                    // swapped below.
                    Int32 height = Height;
                    Int32 width = Width;

                    Stream ms = _frames[0].GetPixelDataStream();

                    // Fail if not enough bytes
                    if (ms == null || ms.Length < Width * Height * bytesPerPixel)
                        return;

                    ms.Position = 0;

                    // Dimensions are passed swapped so regions and annotations map into the
                    // rotated frame.
                    RotateRegions(Height, Width, true);
                    RotateAnnotations(Height, Width, true);

                    for (int i = 0; i < NumFrames; i++) {
                        byte[] sourceBytes = _frames[i].GetPixelDataBuffer(true);
                        byte[] destBytes = new byte[sourceBytes.Length];

                        RotateRight(Width, Height, sourceBytes, destBytes);

                        _frames[i].SetPixelDataBuffer(destBytes);
                    }

                    // COLUMNS takes the old height and ROWS the old width, set directly rather
                    // than through the setters, so a single FireChangedEvent follows. For example,
                    // 512 wide by 256 high becomes 256 wide by 512 high.
                    int oldWidth = _width;
                    if (Model.LoadException == null) {
                        GetInteger(Tag.COLUMNS, ref oldWidth);
                        if (oldWidth != height) {
                            SetInteger(Tag.COLUMNS, height);
                            _width = height;
                        }
                    }

                    int oldHeight = _height;
                    if (Model.LoadException == null) {
                        GetInteger(Tag.ROWS, ref oldHeight);
                        if (oldHeight != width) {
                            SetInteger(Tag.ROWS, width);
                            _height = width;
                        }
                    }

                    // The axes swap: the new row direction is the old column direction reversed,
                    // and the new column direction is the old row direction.
                    if (_patientPos != null && _orientationX != null) {
                        PatientPosition = _patientPos.Add(_orientationY.ScalarMultiply(Height * _pixelSpacingY));

                        Vector3D tmp = _orientationX;
                        Vector3D tmp2 = _orientationY;
                        OrientationX = tmp2.ScalarMultiply(-1);
                        OrientationY = tmp;
                    }
                }
                // The dimension change fires before the pixel change, after both header updates.
                FireChangedEvent(-1, true);

                FirePixelDataChangedEvent(-1, false);
            }
        }
    }
}
