using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Meltavex.Dicom;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// The render engine for one frame of a DICOM image. It keeps the zoom, pan and window/level
    /// state, builds the gray-level lookup table, prepares the pixel data for display (filters,
    /// subtraction, interpolation) and draws the image, the scale, findings and annotations through
    /// an IGraphicsRenderer. Subclasses own the display surface (GDI bitmap, GDI+ bitmap,
    /// textures): they allocate it, fill it with pixels and draw it.
    /// </summary>
    public abstract class DicomImageView : IDicomImageView
    {
        #region Nested types

        /// <summary> Interpolation used when the display data is resized. </summary>
        public enum InterpolationType
        {
            /// <summary>
            /// The kind chosen in _interpolationType, Bilinear by default, is passed to
            /// Interpolator.GetInterpolator only for grayscale data; color data is resized by
            /// StretchColor's nearest-neighbour copy whatever is set here.
            /// </summary>
            NearestNeighbor,
            Bilinear,
            Mitchell
        }

        /// <summary> Where the current window/level values came from. </summary>
        public enum WindowLevelValueType
        {
            /// <summary>
            /// Returned by CalculateWindowLevel when the frame has no readable stored values, so
            /// the window spans the whole stored range instead.
            /// </summary>
            Unknown,
            /// <summary>
            /// Returned when the image's own window centre and width were taken over.
            /// </summary>
            WindowLevel,
            /// <summary>
            /// Returned when the window came from this frame's pixel range, or from the fixed
            /// 128/256 window used for color images.
            /// </summary>
            Calculated,
            FromSeriesLevel
        }

        /// <summary>
        /// Returns true when the phase is aliased, with the corrected phase in phaseNew.
        /// </summary>
        public delegate bool CheckPhaseAliasingDelegate(float phase, out float phaseNew);

        /// <summary>
        /// Signature of HideAllAnnotationsChanged; handlers receive the new value of
        /// HideAllAnnotationsInAllViews.
        /// </summary>
        public delegate void BoolValueChanged(bool value);

        /// <summary>
        /// One frame of an (obsolete) overlay group of the image, as shown by this view.
        /// </summary>
        public class OverlayView
        {
            /// <summary>
            /// Built by OverlayViews, one per overlay of the image, paired with that overlay's
            /// frame for the view's frame number; the frame may be null.
            /// </summary>
            internal OverlayView(Overlay overlay, Overlay.Frame frame)
            {
                Overlay = overlay;
                Frame = frame;
            }

            public Overlay Overlay { get; private set; }

            internal Overlay.Frame Frame { get; private set; }

            public ArrayList Annotations
            {
                get
                {
                    // Without frame annotations a fresh empty list is returned on each call, so
                    // anything added to it is not kept.
                    if (Frame == null || Frame.Annotations == null)
                    {
                        return new ArrayList();
                    }
                    return Frame.Annotations;
                }
            }

            /// <summary> Takes the annotation off this overlay frame. </summary>
            public void DeleteAnnotation(Annotation annotation)
            {
                if (Frame != null && Frame.Annotations != null)
                {
                    // Nothing happens when the frame has no annotation list or does not hold the
                    // annotation.
                    Frame.Annotations.Remove(annotation);
                }
            }
        }

        #endregion

        #region Static members

        /// <summary>
        /// Registry of every constructed view, held through weak references so the list alone never
        /// keeps a view alive; dead entries are pruned in RedrawAllViews and Dispose, and all
        /// access goes through lock(_allViews).
        /// </summary>
        static readonly List<WeakReference> _allViews = new List<WeakReference>();
        /// <summary>
        /// Backing field of HideAllAnnotationsInAllViews, shared by all views.
        /// </summary>
        static bool _hideAllAnnotationsInAllViews;
        /// <summary>
        /// Built on the first read of GSDF_LUTs and reused afterwards, indexed by (int)GSDFType.
        /// </summary>
        static byte[][] _gsdfLUTs;

        /// <summary> Number of gray shades of the display surfaces (236 on 8-bit displays). </summary>
        protected static int NumShadesOfGray = 256;

        /// <summary>
        /// Raised before RedrawAllViews when HideAllAnnotationsInAllViews actually changes; setting
        /// the same value raises nothing.
        /// </summary>
        public static event BoolValueChanged HideAllAnnotationsChanged;

        /// <summary> True when the screen runs with an 8-bit palette. </summary>
        public static bool Using8BitDisplay
        {
            // A failed screen query counts as 32 bits, which makes this false.
            get { return ScreenBitsPerPixel() == 8; }
        }

        public static bool HideAllAnnotationsInAllViews
        {
            get { return _hideAllAnnotationsInAllViews; }
            set
            {
                // The equality check keeps repeated sets from firing the event and redrawing every
                // view.
                if (_hideAllAnnotationsInAllViews != value)
                {
                    _hideAllAnnotationsInAllViews = value;
                    // Copied to a local so that a handler removed between the null test and the
                    // call cannot turn into a null call.
                    BoolValueChanged handler = HideAllAnnotationsChanged;
                    if (handler != null)
                    {
                        handler(value);
                    }
                    RedrawAllViews();
                }
            }
        }

        public static bool HideSpineLabelReferences { get; set; }
        public static bool DisplaySpineLabelReferencesCoplanarMatching { get; set; }
        public static bool DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries { get; set; }
        public static bool DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries { get; set; }
        public static Pen SpineLabelReferencePen { get; set; }
        public static SolidBrush SpineLabelReferenceBrush { get; set; }
        public static Font SpineLabelReferenceFont { get; set; }

        /// <summary>
        /// Grayscale Standard Display Function tables, one per GSDFType (emissive, reflective,
        /// transmissive): each maps a perceptually linear gray level to the driving level of a
        /// gamma 2.2 display with that kind's typical luminance range.
        /// </summary>
        public static byte[][] GSDF_LUTs
        {
            get
            {
                if (_gsdfLUTs == null)
                {
                    // Three tables of 256 entries each; the two numbers passed for each kind are
                    // the luminance range handed to CreateGSDFLUT.
                    _gsdfLUTs = new byte[(int)GSDFType.NumTypes][];
                    _gsdfLUTs[(int)GSDFType.Emissive] = CreateGSDFLUT(0.5, 350.0);
                    _gsdfLUTs[(int)GSDFType.Reflective] = CreateGSDFLUT(5.0, 150.0);
                    _gsdfLUTs[(int)GSDFType.Transmissive] = CreateGSDFLUT(0.5, 3000.0);
                }
                return _gsdfLUTs;
            }
        }

        /// <summary> False when the screen shows fewer than 256 colors. </summary>
        public static bool ValidateDisplayBitDepth()
        {
            // An 8-bit palette passes, while 4-bit or 1-bit screens fail; errors reading the
            // screen count as 32 bits and pass.
            return ScreenBitsPerPixel() >= 8;
        }

        /// <summary> Asks every open view to redraw. </summary>
        public static void RedrawAllViews()
        {
            // Live views are copied out under the lock and redrawn after it is released, so Redraw
            // handlers never run while the registry is locked.
            List<DicomImageView> views = new List<DicomImageView>();
            lock (_allViews)
            {
                // Collected views are pruned here as a side effect of every redraw request.
                _allViews.RemoveAll(w => !w.IsAlive);
                foreach (WeakReference w in _allViews)
                {
                    DicomImageView view = w.Target as DicomImageView;
                    if (view != null)
                    {
                        views.Add(view);
                    }
                }
            }
            foreach (DicomImageView view in views)
            {
                view.FireRedraw();
            }
        }

        /// <summary> Zoom that shows the whole source rectangle inside the destination. </summary>
        public static float CalculateZoomToFit(Rectangle destRect, Rectangle srcRect)
        {
            // A degenerate source yields 1 instead of dividing by zero.
            if (srcRect.Width <= 0 || srcRect.Height <= 0)
            {
                return 1.0f;
            }
            // The smaller ratio keeps both sides inside: an 800x600 destination over a 512x512
            // source gives min(1.5625, 1.171875) = 1.171875.
            return Math.Min((float)destRect.Width / srcRect.Width, (float)destRect.Height / srcRect.Height);
        }

        /// <summary> Zoom that covers the whole destination with the source rectangle. </summary>
        public static float CalculateZoomToFill(Rectangle destRect, Rectangle srcRect)
        {
            if (srcRect.Width <= 0 || srcRect.Height <= 0)
            {
                return 1.0f;
            }
            // The larger ratio covers both sides and crops the other: the same 800x600 over
            // 512x512 gives 1.5625, an 800x800 image with 200 rows cut off.
            return Math.Max((float)destRect.Width / srcRect.Width, (float)destRect.Height / srcRect.Height);
        }

        /// <summary> Rotates p around (centerX, centerY) by the given degrees (clockwise on screen). </summary>
        public static Point RotatePoint(int centerX, int centerY, float degrees, Point p)
        {
            double rad = degrees * Math.PI / 180.0;
            double cos = Math.Cos(rad);
            double sin = Math.Sin(rad);
            double dx = p.X - centerX;
            double dy = p.Y - centerY;
            // With y growing downward a positive angle turns clockwise: centre (0,0), 90 degrees
            // and p (10,0) give cos 0 and sin 1, hence (0,10), below the centre; results are
            // rounded to whole pixels.
            return new Point((int)Math.Round(centerX + dx * cos - dy * sin), (int)Math.Round(centerY + dx * sin + dy * cos));
        }

        static int ScreenBitsPerPixel()
        {
            try
            {
                // Without a primary screen, or when the query throws, 32 bits is assumed, so the
                // 8-bit checks report an ordinary display.
                return Screen.PrimaryScreen != null ? Screen.PrimaryScreen.BitsPerPixel : 32;
            }
            catch (Exception)
            {
                return 32;
            }
        }

        /// <summary> DICOM PS3.14 luminance of JND index j. </summary>
        static double GSDFLuminance(double j)
        {
            // The input is a JND index and must be positive for the logarithm; the rational
            // polynomial in ln(j) yields a base-10 exponent, hence Math.Pow(10, ...).
            double x = Math.Log(j);
            double num = -1.3011877 + 8.0242636e-2 * x + 1.3646699e-1 * x * x - 2.5468404e-2 * x * x * x + 1.3635334e-3 * x * x * x * x;
            double den = 1 - 2.5840191e-2 * x - 1.0320229e-1 * x * x + 2.8745620e-2 * x * x * x - 3.1978977e-3 * x * x * x * x + 1.2992634e-4 * x * x * x * x * x;
            return Math.Pow(10, num / den);
        }

        /// <summary> DICOM PS3.14 JND index of luminance l. </summary>
        static double GSDFIndex(double l)
        {
            // Goes the other way from GSDFLuminance, as a polynomial in log10 of the luminance;
            // the luminance must be positive.
            double x = Math.Log10(l);
            return 71.498068 + 94.593053 * x + 41.912053 * x * x + 9.8247004 * Math.Pow(x, 3) + 0.28175407 * Math.Pow(x, 4)
                - 1.1878455 * Math.Pow(x, 5) - 0.18014349 * Math.Pow(x, 6) + 0.14710899 * Math.Pow(x, 7) - 0.017046845 * Math.Pow(x, 8);
        }

        static byte[] CreateGSDFLUT(double minLuminance, double maxLuminance)
        {
            byte[] lut = new byte[256];
            // The display's JND range is split into 255 equal steps, so equal steps of input gray
            // become equal perceptual steps.
            double jMin = GSDFIndex(minLuminance);
            double jMax = GSDFIndex(maxLuminance);
            for (int p = 0; p < 256; p++)
            {
                // Index p maps linearly into [jMin, jMax]: p 0 gives jMin, whose luminance is the
                // minimum, and p 255 gives jMax, the maximum.
                double l = GSDFLuminance(jMin + (jMax - jMin) * p / 255.0);
                // The luminance becomes a fraction of the range clamped to 0..1, so rounding in
                // the two polynomials cannot push it outside.
                double rel = Math.Max(0.0, Math.Min(1.0, (l - minLuminance) / (maxLuminance - minLuminance)));
                // The fraction is gamma-encoded with exponent 1/2.2: rel 0 stores 0, rel 1 stores
                // 255, and rel 0.25 stores round(255 x 0.5325) = 136.
                lut[p] = (byte)Math.Round(255.0 * Math.Pow(rel, 1.0 / 2.2));
            }
            return lut;
        }

        #endregion

        #region Member data

        /// <summary>
        /// The view model whose frame is shown; it supplies pixels, geometry, window values,
        /// annotations and the PixelDataChanged event.
        /// </summary>
        ImageDicomFileDocumentViewModel _image;
        /// <summary>
        /// Frame index into the image; indices at or past NumFrames yield no data.
        /// </summary>
        readonly int _frameNumber;

        // Zoom and pan
        ZoomType _zoomType = ZoomType.NotDefined;
        /// <summary>
        /// Current zoom; for ToFit and ToFill each layout overwrites it with the computed ratio.
        /// </summary>
        float _zoomLevel = 1.0f;
        /// <summary>
        /// Client point kept with the zoom; SetZoom keeps the image point under it fixed.
        /// </summary>
        Point _zoomCenter;
        PointF _imageCenter;            // image point shown at the centre of the client area
        /// <summary>
        /// False means the image centre is unknown, and the next layout or pan takes the middle of
        /// the image.
        /// </summary>
        bool _imageCenterSet;
        bool _stretch;
        /// <summary>
        /// Client area of the last layout; an empty rectangle makes DrawImage lay out again and
        /// makes CommitZoom do nothing.
        /// </summary>
        Rectangle _clientRect;
        /// <summary>
        /// Part of the client area the image covers after clipping.
        /// </summary>
        Rectangle _clientLocation;
        /// <summary>
        /// Part of the image, in image pixels, that is visible in the client area; each layout
        /// recomputes it.
        /// </summary>
        Rectangle _sourceRect;
        /// <summary>
        /// Maps image pixels to client pixels; _clientToImage is its inverse and serves the point
        /// conversions.
        /// </summary>
        Matrix _imageToClient = new Matrix();
        Matrix _clientToImage = new Matrix();
        /// <summary>
        /// Like _imageToClient, but starting from display-data coordinates, which differ when the
        /// data is downsampled.
        /// </summary>
        Matrix _renderTransform = new Matrix();

        // Window / level
        int _windowCenter;
        /// <summary>
        /// Window in modality values (stored x slope + intercept); the WindowWidth setter keeps it
        /// at least 1.
        /// </summary>
        int _windowWidth;
        /// <summary>
        /// Baseline window saved by SaveReferenceWindowLevelValues; Reset returns to it.
        /// </summary>
        int _referenceWindowCenter;
        int _referenceWindowWidth;
        /// <summary>
        /// When set, the lookup table maps each gray g to maxGray - g.
        /// </summary>
        bool _inverted;
        string _windowLevelInfo;
        /// <summary>
        /// A stored slope of 0 has already been replaced by 1 here.
        /// </summary>
        protected float _slope = 1.0f;
        /// <summary>
        /// Subtract_Obsolete replaces it to undo its offset; OnPixelDataChanged rereads it from the
        /// image.
        /// </summary>
        protected float _intercept;
        /// <summary>
        /// Modality value from which pixels are highlighted; null turns the highlight map off.
        /// </summary>
        protected int? _highlightThreshold;
        protected ColorMap[] _highlightMap;
        protected string _colorMapName;
        protected GSDFType _gsdfType = GSDFType.Emissive;

        // Display data
        byte[] _frameData;              // the frame as stored (decompressed when allowed)
        /// <summary>
        /// Non-null once a filter has run; from then on it, not _frameData, is read, filtered
        /// further and displayed.
        /// </summary>
        byte[] _processedData;          // the frame after filters, subtraction and the like
        /// <summary>
        /// Data from the last GetDisplayImageDataIfChanged call, pinned while held so
        /// _interpolatedImage stays valid.
        /// </summary>
        byte[] _displayBuffer;          // the data handed to the display surface
        /// <summary>
        /// Allocated as Pinned in SetDisplayBuffer and freed in ReleaseDisplayBuffer before the
        /// next one is taken.
        /// </summary>
        GCHandle _displayBufferHandle;
        protected IntPtr _interpolatedImage = IntPtr.Zero;
        /// <summary>
        /// Maps stored value to display gray: 256 entries for 8-bit and color data, 65536 for wider
        /// data, indexed by the raw sample bits.
        /// </summary>
        protected byte[] LUT;
        /// <summary>
        /// False while the frame is an undecoded JPEG stream; pixel reads, filters, pixel-based
        /// windows and resizing are then skipped.
        /// </summary>
        protected bool _allowBitmapManipulation = true;
        /// <summary>
        /// Dirty flags: the surface must be refilled, the LUT rebuilt, or the layout changed size
        /// or centre.
        /// </summary>
        protected bool _needToUpdatePixels = true;
        protected bool _needToProcessIntensities = true;
        protected bool _renderRectSizeChanged = true;
        protected bool _renderCenterChanged = true;
        /// <summary>
        /// Largest display data kept at image resolution; larger images are scaled down to fit. It
        /// stays unbounded until UpdateMaxInterpolationSize sets a limit.
        /// </summary>
        protected Size _maxInterpolationSize = new Size(int.MaxValue, int.MaxValue);
        /// <summary>
        /// Screen-size limit for the path that resizes only the visible part; Empty turns that path
        /// off.
        /// </summary>
        protected Size _maxScreenSize = Size.Empty;
        protected int _minSizeForInterpolation;
        protected InterpolationType _interpolationType = InterpolationType.Bilinear;
        /// <summary>
        /// Rectangles of the last prepared display data, compared to skip rebuilding and used to
        /// scale the render transform.
        /// </summary>
        Rectangle _lastDataRect;
        Rectangle _lastSourceRect;
        /// <summary>
        /// Set by LoadDisplayData once frame data exists, and cleared when the display data is
        /// disposed.
        /// </summary>
        bool _displayDataLoaded;
        bool _disposed;
        /// <summary>
        /// True while the image lacks usable window values, until EnsureWindowLevel computes them
        /// from the pixels.
        /// </summary>
        bool _windowLevelPending;

        // Filters
        bool _subtracted;
        bool _smoothed;
        bool _sharpened;
        bool _equalized;
        bool _localContrastEnhanced;

        /// <summary>
        /// Cached padding description of the image; reset when the pixels change.
        /// </summary>
        PixelPadding _pixelPadding;
        /// <summary>
        /// Built on first use by OverlayViews and kept afterwards.
        /// </summary>
        List<OverlayView> _overlayViews;
        ScaleOverlay _scaleOverlay;
        DrawingProperties _scaleDrawingProperties;
        MammoTomosynthesisNavigationIcon _tomoNavigationIcon;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a view of one frame. With throwException a missing image file throws
        /// FileNotFoundException; otherwise the view shows nothing.
        /// </summary>
        protected DicomImageView(ImageDicomFileDocumentViewModel image, int frameNumber, bool throwException)
        {
            // Every member reads the image, so a null one is rejected before anything else.
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            _image = image;
            _frameNumber = frameNumber;
            DoDecompression = true;

            // Load failures throw only on request: a FileNotFoundException is rethrown as it is,
            // and any other exception is wrapped into one, with the original as the inner
            // exception.
            if (image.Model != null && image.Model.LoadException != null && throwException)
            {
                if (image.Model.LoadException is System.IO.FileNotFoundException)
                {
                    throw image.Model.LoadException;
                }
                throw new System.IO.FileNotFoundException(image.Model.LoadException.Message, image.Model.LoadException);
            }

            if (image.Model != null && image.Model.LoadException == null)
            {
                // A stored slope of 0 becomes 1, so converting back to stored values never divides
                // by zero.
                _slope = image.Slope == 0 ? 1.0f : image.Slope;
                _intercept = image.Intercept;
                _sourceRect = image.SourceRect;
                // Ready-made window values are taken at once; they count only with a positive
                // width and either an explicit window or NR view settings.
                if (image.WindowWidth > 0 && (image.HasWindowLevel || image.HasNRViewSettings))
                {
                    CalculateWindowLevel(true);
                }
                else
                {
                    // Worked out from the pixels when first drawn, once the subclass has chosen
                    // how the frame is read (DoDecompression).
                    _windowLevelPending = true;
                }
            }
            // A missing or empty source rectangle becomes the whole image, each side at least 1.
            if (_sourceRect.Width <= 0 || _sourceRect.Height <= 0)
            {
                _sourceRect = new Rectangle(0, 0, Math.Max(image.Width, 1), Math.Max(image.Height, 1));
            }
            // While the window is still pending this saves zeros; EnsureWindowLevel replaces them
            // once it computes the window.
            SaveReferenceWindowLevelValues();

            // Undone in UnloadDicomImage and Dispose; while subscribed, the image's event keeps a
            // reference to the view.
            image.PixelDataChanged += OnPixelDataChanged;
            lock (_allViews)
            {
                _allViews.Add(new WeakReference(this));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// New pixels in the image (edits, rotations, streamed frames) replace what this view
        /// shows of that frame; a rotation also changes the image size, so the layout is redone.
        /// </summary>
        void OnPixelDataChanged(ImageDicomFileDocumentViewModel sender, int frame, bool justAppendedCompressedData)
        {
            // A negative frame number is treated as every frame; a change to any other frame is
            // ignored.
            if (frame >= 0 && frame != _frameNumber)
            {
                return;
            }
            // Taken under the same instance lock as DrawImage, so a draw never sees a half-cleared
            // state.
            lock (this)
            {
                // Cached frame and filter results are dropped along with the filter flags, so the
                // next read fetches the new pixels.
                _frameData = null;
                _processedData = null;
                _subtracted = _smoothed = _sharpened = _equalized = _localContrastEnhanced = false;
                // Reread because Subtract_Obsolete replaces the intercept.
                _intercept = _image.Intercept;
                _pixelPadding = null;
                // A source rectangle that reaches beyond the new size, as after a rotation, is
                // reset to the whole image and recentred.
                if (_sourceRect.Right > sender.Width || _sourceRect.Bottom > sender.Height)
                {
                    _sourceRect = new Rectangle(0, 0, Math.Max(sender.Width, 1), Math.Max(sender.Height, 1));
                    _imageCenterSet = false;
                }
                // An empty client rectangle forces DrawImage to redo the layout on the next draw.
                _clientRect = Rectangle.Empty;
                _needToUpdatePixels = true;
            }
            // Raised after leaving the lock.
            FireRedraw();
        }

        public event EventHandler ZoomChanged;
        public event EventHandler Redraw;
        public event EventHandler Reload;

        protected void FireRedraw()
        {
            EventHandler handler = Redraw;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void FireZoomChanged()
        {
            EventHandler handler = ZoomChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Abstract display surface

        /// <summary> True while the subclass holds a filled display surface. </summary>
        protected abstract bool DisplaySurfaceLoaded { get; }

        /// <summary>
        /// Called by DrawImage with new display data; a true dataChanged tells the base class that
        /// the surface was recreated and must be refilled.
        /// </summary>
        protected abstract void AllocateResources(IGraphicsRenderer renderer, DisplayImage imageDisplayData, out bool dataChanged);

        /// <summary>
        /// Called after AllocateResources whenever pixels need refilling; DrawImage clears
        /// _needToUpdatePixels afterwards.
        /// </summary>
        protected abstract void FillResourcePixels(DisplayImage imageDisplayData);

        /// <summary>
        /// Called on every draw, even when no new data was prepared, with the destination size.
        /// </summary>
        protected abstract void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize);

        /// <summary>
        /// Last step of DrawImage; sourceRect is in display-data coordinates, and the transform
        /// maps those coordinates to the client area.
        /// </summary>
        protected abstract void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle sourceRect, Matrix renderTransform);

        #endregion

        #region Image properties

        public ImageDicomFileDocumentViewModel DicomImage
        {
            get { return _image; }
        }

        public int FrameNumber
        {
            get { return _frameNumber; }
        }

        public int OriginalFrameNumber
        {
            get
            {
                // A negative original frame number means none is recorded, and the view's own
                // frame is used instead.
                int original = _image.OriginalFrameNumber;
                return original >= 0 ? original : _frameNumber;
            }
        }

        public string OriginalSeriesUID
        {
            // Falls back to the series UID when no original is recorded.
            get { return _image.OriginalSeriesUID ?? _image.Series.UID; }
        }

        /// <summary> When false, compressed JPEG frames are handed to the surface undecoded. </summary>
        protected bool DoDecompression { get; set; }

        public int PixelRepresentation
        {
            get { return _image.PixelRepresentation; }
        }

        public PixelPadding PixelPadding
        {
            get
            {
                // Computed once from the loaded DICOM file; images not loaded from a
                // DicomFileDocument get PixelPadding.Empty.
                if (_pixelPadding == null)
                {
                    DicomFileDocument document = _image.Model as DicomFileDocument;
                    _pixelPadding = (document != null && document.LoadException == null && document.DicomFile != null)
                        ? new PixelPadding(document.DicomFile) : PixelPadding.Empty;
                }
                return _pixelPadding;
            }
        }

        public float RescaleSlope
        {
            get { return _slope; }
        }

        public float RescaleIntercept
        {
            get { return _intercept; }
        }

        public virtual TabarFilter TabarFilter
        {
            // Null here; a subclass may return a filter.
            get { return null; }
        }

        public IImageViewSettingsProvider SettingsProvider { get; set; }

        public IFindingsProvider FindingsProvider { get; set; }

        public IAnnotationReferencesProvider AnnotationReferencesProvider { get; set; }

        public DrawingProperties ScaleDrawingProperties
        {
            get { return _scaleDrawingProperties; }
            set
            {
                _scaleDrawingProperties = value;
                // The overlay takes new properties only if it already exists and the value is not
                // null; otherwise DrawScale applies them when it creates the overlay.
                if (_scaleOverlay != null && value != null)
                {
                    _scaleOverlay.DrawingProperties = value;
                }
            }
        }

        public GSDFType GSDF
        {
            get { return _gsdfType; }
            set { _gsdfType = value; }
        }

        /// <summary> Whether the GSDF table of GSDF is applied when drawing. </summary>
        public bool UseGSDF { get; set; }

        public string ColorMapName
        {
            get { return _colorMapName; }
            set
            {
                _colorMapName = value;
                // The color map is applied when drawing, so the shown image is drawn again.
                FireRedraw();
            }
        }

        #endregion

        #region Zoom and pan

        public ZoomType ZoomType
        {
            get { return _zoomType; }
        }

        public float ZoomLevel
        {
            get { return _zoomLevel; }
        }

        public Point ZoomCenter
        {
            get { return _zoomCenter; }
        }

        public bool Stretch
        {
            get { return _stretch; }
            set
            {
                // Stretch scales X and Y separately to fill the client area, as GetStretchLevels
                // computes.
                _stretch = value;
                _renderRectSizeChanged = true;
            }
        }

        public Rectangle SourceRect
        {
            get { return _sourceRect; }
            set
            {
                // A new rectangle recentres the view on its middle: (100,50,200,100) puts the
                // centre at (200,100). The next layout recomputes the rectangle itself.
                if (_sourceRect != value)
                {
                    _sourceRect = value;
                    _imageCenter = new PointF(value.X + value.Width / 2f, value.Y + value.Height / 2f);
                    _imageCenterSet = true;
                    _renderCenterChanged = true;
                }
            }
        }

        public Matrix ImageToClientTransformer
        {
            get { return _imageToClient; }
        }

        public Matrix ClientToImageTransformer
        {
            get { return _clientToImage; }
        }

        /// <summary> Maps display-data coordinates to the client area. </summary>
        public Matrix RenderTransformer
        {
            get { return _renderTransform; }
        }

        public void SetZoom(ZoomType zoomType, float zoomLevel, Point zoomCenter)
        {
            // The image point under zoomCenter stays where it is.
            if (_clientRect.Width > 0 && _clientRect.Height > 0 && zoomType == ZoomType.Custom && _zoomLevel > 0)
            {
                // The point is found with the transform of the previous layout, before the new
                // level applies.
                PointF imagePoint = ConvertPointToImageSpace(new PointF(zoomCenter.X, zoomCenter.Y));
                PointF clientCenter = new PointF(_clientRect.X + _clientRect.Width / 2f, _clientRect.Y + _clientRect.Height / 2f);
                // The new centre keeps that point under zoomCenter. With a client of 800x600
                // (centre 400,300), zoomCenter (500,300) over image point (260,256) and a new
                // level of 2, centre x = 260 - 100/2 = 210; after layout, (260-210) x 2 + 400 =
                // 500.
                _imageCenter = new PointF(imagePoint.X - (zoomCenter.X - clientCenter.X) / zoomLevel,
                                          imagePoint.Y - (zoomCenter.Y - clientCenter.Y) / zoomLevel);
                _imageCenterSet = true;
            }
            // Nothing is laid out here; the change takes effect at CommitZoom or at the next draw.
            _zoomType = zoomType;
            _zoomLevel = zoomLevel;
            _zoomCenter = zoomCenter;
            _renderRectSizeChanged = true;
            FireZoomChanged();
        }

        /// <summary> Applies the zoom set by SetZoom to the source rectangle and transforms. </summary>
        public void CommitZoom()
        {
            // Before any layout there is no client size, and the zoom waits for the first draw.
            if (_clientRect.Width > 0 && _clientRect.Height > 0)
            {
                Rectangle location;
                // Only the side effects on the source rectangle and the transforms are wanted
                // here, not the returned location.
                CalculateDestinationClientRect(_clientRect, out location, CurrentZoomProperties());
            }
        }

        public void AdjustZoom(float zoomChange, Point zoomCenter)
        {
            // The change is relative: level 1.5 with change 0.1 gives 1.65, and -0.5 halves it.
            // The floor of 0.01 keeps the level positive.
            float newLevel = Math.Max(0.01f, _zoomLevel * (1.0f + zoomChange));
            SetZoom(ZoomType.Custom, newLevel, zoomCenter);
            CommitZoom();
        }

        public void AdjustPan(Point panDeltas)
        {
            // Panning before any layout starts from the middle of the image.
            if (!_imageCenterSet)
            {
                _imageCenter = new PointF(_image.Width / 2f, _image.Height / 2f);
                _imageCenterSet = true;
            }
            float levelX = _zoomLevel;
            float levelY = _zoomLevel;
            GetStretchLevels(ref levelX, ref levelY);
            // Client deltas become image deltas by dividing by the zoom: a 100-pixel drag at level
            // 2 moves the centre 50 image pixels the other way, so the image follows the mouse.
            _imageCenter = new PointF(_imageCenter.X - panDeltas.X / levelX, _imageCenter.Y - panDeltas.Y / levelY);
            _renderCenterChanged = true;
            // Fit and fill layouts reset the centre, so panning switches the zoom to Custom to
            // keep the new position.
            if (_zoomType == ZoomType.ToFit || _zoomType == ZoomType.ToFill || _zoomType == ZoomType.NotDefined)
            {
                _zoomType = ZoomType.Custom;
            }
            CommitZoom();
            FireRedraw();
        }

        public void CopyZoomFromView(IDicomImageView view)
        {
            SetZoom(view.ZoomType, view.ZoomLevel, view.ZoomCenter);
            // An empty source rectangle in the other view leaves this view's centre alone.
            if (view.SourceRect.Width > 0 && view.SourceRect.Height > 0)
            {
                SourceRect = view.SourceRect;
            }
            CommitZoom();
        }

        /// <summary> Puts the image back in the middle of the view with the current zoom. </summary>
        public void ResetPosition()
        {
            // Zoom type and level stay; only the centre returns to the middle of the image.
            _imageCenter = new PointF(_image.Width / 2f, _image.Height / 2f);
            _imageCenterSet = true;
            _renderCenterChanged = true;
            CommitZoom();
            FireRedraw();
        }

        ZoomProperties CurrentZoomProperties()
        {
            ZoomProperties zoom = new ZoomProperties();
            zoom.Type = _zoomType;
            zoom.Level = _zoomLevel;
            zoom.Center = _zoomCenter;
            return zoom;
        }

        void GetStretchLevels(ref float levelX, ref float levelY)
        {
            // Applies only with stretch and known sizes; otherwise both levels stay the uniform
            // zoom. An 800x600 client over a 400x400 image gives 2 and 1.5.
            if (_stretch && _clientRect.Width > 0 && _clientRect.Height > 0 && _image.Width > 0 && _image.Height > 0)
            {
                levelX = (float)_clientRect.Width / _image.Width;
                levelY = (float)_clientRect.Height / _image.Height;
            }
        }

        /// <summary>
        /// Works out where in clientRect the image is drawn, updates the source rectangle and the
        /// transforms, and returns the part of the client area the image covers.
        /// </summary>
        public void CalculateDestinationClientRect(Rectangle clientRect, out Rectangle clientLocation, ZoomProperties defaultZoom)
        {
            // The first layout takes the zoom from the settings provider, falling back to
            // defaultZoom; an undefined type becomes ToFit and a missing level becomes 1.
            if (_zoomType == ZoomType.NotDefined)
            {
                ZoomProperties zoom = SettingsProvider != null ? SettingsProvider.GetZoom(defaultZoom) : defaultZoom;
                _zoomType = zoom.Type == ZoomType.NotDefined ? ZoomType.ToFit : zoom.Type;
                _zoomLevel = zoom.Level > 0 ? zoom.Level : 1.0f;
                _zoomCenter = zoom.Center;
            }

            if (clientRect.Size != _clientRect.Size)
            {
                _renderRectSizeChanged = true;
            }
            _clientRect = clientRect;

            // Sides of at least 1 keep the zoom ratios finite for images without a size.
            Rectangle imageRect = new Rectangle(0, 0, Math.Max(_image.Width, 1), Math.Max(_image.Height, 1));
            switch (_zoomType)
            {
                // Fit and fill recompute the level and recentre on every layout, so earlier pans
                // are lost unless the type has been changed.
                case ZoomType.ToFit:
                    _zoomLevel = CalculateZoomToFit(clientRect, imageRect);
                    _imageCenter = new PointF(imageRect.Width / 2f, imageRect.Height / 2f);
                    _imageCenterSet = true;
                    break;
                case ZoomType.ToFill:
                    _zoomLevel = CalculateZoomToFill(clientRect, imageRect);
                    _imageCenter = new PointF(imageRect.Width / 2f, imageRect.Height / 2f);
                    _imageCenterSet = true;
                    break;
                // One image pixel per client pixel, keeping the current centre.
                case ZoomType.NoZoom:
                    _zoomLevel = 1.0f;
                    break;
                case ZoomType.TrueSize:
                    // The level given with SetZoom is kept (printing asks for 1:1); without one the
                    // image is shown at its physical size: pixel spacing in mm, 96 pixels an inch.
                    if (_zoomLevel <= 0)
                    {
                        // Example: 0.2 mm spacing gives 0.2 x 96 / 25.4 = 0.756, since one screen
                        // pixel is 25.4/96 = 0.2646 mm.
                        _zoomLevel = _image.HasPixelSpacing && _image.PixelSpacingX > 0 ? _image.PixelSpacingX * 96f / 25.4f : 1.0f;
                    }
                    break;
                default:
                    // Custom and any other type keep their level; a level that is not positive
                    // falls back to fit.
                    if (_zoomLevel <= 0)
                    {
                        _zoomLevel = CalculateZoomToFit(clientRect, imageRect);
                    }
                    break;
            }
            if (!_imageCenterSet)
            {
                _imageCenter = new PointF(imageRect.Width / 2f, imageRect.Height / 2f);
                _imageCenterSet = true;
            }

            float levelX = _zoomLevel;
            float levelY = _zoomLevel;
            GetStretchLevels(ref levelX, ref levelY);

            PointF clientCenter = new PointF(clientRect.X + clientRect.Width / 2f, clientRect.Y + clientRect.Height / 2f);
            // GDI+ Matrix calls prepend by default, so a point passes these steps in reverse
            // order: minus the image centre, scaled, rotated, mirrored, then moved to the client
            // centre.
            Matrix imageToClient = new Matrix();
            imageToClient.Translate(clientCenter.X, clientCenter.Y);
            if (_image.FlipAlongVerticalAxis)
            {
                imageToClient.Scale(-1, 1);
            }
            if (_image.RotationDegrees != 0)
            {
                imageToClient.Rotate(_image.RotationDegrees);
            }
            imageToClient.Scale(levelX, levelY);
            imageToClient.Translate(-_imageCenter.X, -_imageCenter.Y);

            Matrix clientToImage = imageToClient.Clone();
            // A singular matrix, from a zero level, is left uninverted rather than throwing.
            if (clientToImage.IsInvertible)
            {
                clientToImage.Invert();
            }

            // The whole image in client space, clipped to the client area.
            PointF[] corners = new PointF[]
            {
                new PointF(0, 0), new PointF(imageRect.Width, 0),
                new PointF(imageRect.Width, imageRect.Height), new PointF(0, imageRect.Height)
            };
            // Example: level 2, centre (256,256), a 512x512 image and an 800x600 client at the
            // origin put corner (0,0) at (-112,-212) and (512,512) at (912,812). Bounds are taken
            // because rotation can turn the corners.
            imageToClient.TransformPoints(corners);
            RectangleF imageInClient = BoundsOf(corners);
            // Clipped to the client area; in the example this is the full 800x600.
            Rectangle location = Rectangle.Round(RectangleF.Intersect(imageInClient, clientRect));

            // The visible part of the image in image space.
            PointF[] clientCorners = new PointF[]
            {
                new PointF(location.Left, location.Top), new PointF(location.Right, location.Top),
                new PointF(location.Right, location.Bottom), new PointF(location.Left, location.Bottom)
            };
            // Mapped back, the example yields image points (56,106) to (456,406), so the source
            // rectangle is (56,106,400,300).
            clientToImage.TransformPoints(clientCorners);
            Rectangle visible = Rectangle.Round(RectangleF.Intersect(BoundsOf(clientCorners), imageRect));
            // When nothing is visible, as after a pan off screen, the whole image is used.
            if (visible.Width <= 0 || visible.Height <= 0)
            {
                visible = imageRect;
            }
            // _renderCenterChanged is raised only for a real change.
            if (visible != _sourceRect)
            {
                _sourceRect = visible;
                _renderCenterChanged = true;
            }

            _imageToClient = imageToClient;
            _clientToImage = clientToImage;
            _clientLocation = location;
            // The render transform is rebuilt from the new image transform at every layout.
            UpdateRenderTransform();

            clientLocation = location;
        }

        static RectangleF BoundsOf(PointF[] points)
        {
            // Axis-aligned bounds, needed because rotation makes the mapped corners
            // non-rectangular.
            float left = points.Min(p => p.X);
            float top = points.Min(p => p.Y);
            float right = points.Max(p => p.X);
            float bottom = points.Max(p => p.Y);
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Display data can be smaller than the image (interpolated); the render transform maps
        /// its coordinates through the image to the client area.
        /// </summary>
        void UpdateRenderTransform()
        {
            Matrix render = _imageToClient.Clone();
            // Only data covering the whole image is scaled: a 4000-wide image with 2048-wide data
            // scales by 1.953, so data pixel 1024 maps to image pixel 2000. Scale prepends, so it
            // runs before the image transform.
            if (_lastDataRect.Width > 0 && _lastDataRect.Height > 0 && _lastSourceRect == new Rectangle(0, 0, _image.Width, _image.Height))
            {
                render.Scale((float)_image.Width / _lastDataRect.Width, (float)_image.Height / _lastDataRect.Height);
            }
            PointF offset = GetRendererOffset();
            if (offset != PointF.Empty)
            {
                // Appended, so the offset is added in client space after every other step.
                render.Translate(offset.X, offset.Y, MatrixOrder.Append);
            }
            _renderTransform = render;
        }

        public Point ConvertPointToImageSpace(Point p)
        {
            PointF result = ConvertPointToImageSpace(new PointF(p.X, p.Y));
            // Floor gives the index of the pixel containing the point, so -0.5 becomes -1, not 0.
            return new Point((int)Math.Floor(result.X), (int)Math.Floor(result.Y));
        }

        public PointF ConvertPointToImageSpace(PointF p)
        {
            PointF[] points = new PointF[] { p };
            _clientToImage.TransformPoints(points);
            return points[0];
        }

        public Point ConvertPointToClientSpace(Point p)
        {
            PointF result = ConvertPointToClientSpace(new PointF(p.X, p.Y));
            // Client coordinates are rounded to the nearest pixel.
            return Point.Round(result);
        }

        public PointF ConvertPointToClientSpace(PointF p)
        {
            PointF[] points = new PointF[] { p };
            _imageToClient.TransformPoints(points);
            return points[0];
        }

        /// <summary> Offset the renderer adds to image coordinates (e.g. half a texel). </summary>
        public virtual PointF GetRendererOffset()
        {
            return PointF.Empty;
        }

        /// <summary> Size of the image on screen at the current zoom. </summary>
        public Size GetImageDisplaySize()
        {
            float levelX = _zoomLevel;
            float levelY = _zoomLevel;
            GetStretchLevels(ref levelX, ref levelY);
            // Uses the separate stretch levels when stretch is on.
            return new Size((int)Math.Round(_image.Width * levelX), (int)Math.Round(_image.Height * levelY));
        }

        /// <summary>
        /// Limits for the display data of views of type T: maxForTextures bounds the data kept at
        /// image resolution, maxForScreen the data interpolated to the screen (empty: none).
        /// </summary>
        public void UpdateMaxInterpolationSize<T>(Size maxForTextures, Size maxForScreen) where T : IDicomImageView
        {
            // Lets a caller update only the views of one subclass type.
            if (this is T)
            {
                UpdateMaxInterpolationSize(maxForTextures, maxForScreen);
            }
        }

        public void UpdateMaxInterpolationSize(Size maxForTextures, Size maxForScreen)
        {
            // A texture limit without positive sides is ignored; any accepted change marks the
            // pixels dirty.
            if (maxForTextures.Width > 0 && maxForTextures.Height > 0 && maxForTextures != _maxInterpolationSize)
            {
                _maxInterpolationSize = maxForTextures;
                _needToUpdatePixels = true;
            }
            // Any screen limit is accepted, Empty included; Empty turns screen-sized data off in
            // DrawImage.
            if (maxForScreen != _maxScreenSize)
            {
                _maxScreenSize = maxForScreen;
                _needToUpdatePixels = true;
            }
        }

        /// <summary> Stores zoom, window/level and the visible region in the image settings. </summary>
        public void SaveViewSettings(Rectangle viewRect)
        {
            if (SettingsProvider != null)
            {
                SettingsProvider.SetZoom(CurrentZoomProperties());
                SettingsProvider.OldClientRectangle = viewRect;
            }
            if (_image.Model != null && _image.Model.LoadException == null)
            {
                // A pending window is computed before saving, so the image does not receive zeros.
                EnsureWindowLevel();
                _image.WindowCenter = _windowCenter;
                _image.WindowWidth = _windowWidth;
                _image.SourceRect = _sourceRect;
            }
        }

        #endregion

        #region Window / level

        /// <summary>
        /// Images without window values of their own get them from their pixels on first use.
        /// </summary>
        void EnsureWindowLevel()
        {
            // CalculateWindowLevel clears the pending flag, so this computes at most once per
            // pending state.
            if (_windowLevelPending)
            {
                CalculateWindowLevel(false);
                // The reference is saved only when none was stored, so it does not overwrite one
                // that already exists.
                if (_referenceWindowWidth <= 0)
                {
                    SaveReferenceWindowLevelValues();
                }
            }
        }

        public int WindowCenter
        {
            get
            {
                EnsureWindowLevel();
                return _windowCenter;
            }
            set
            {
                EnsureWindowLevel();
                // Equal values change nothing and do not redraw.
                if (_windowCenter != value)
                {
                    _windowCenter = value;
                    _needToProcessIntensities = true;
                    FireRedraw();
                }
            }
        }

        public int WindowWidth
        {
            get
            {
                EnsureWindowLevel();
                return _windowWidth;
            }
            set
            {
                EnsureWindowLevel();
                // Widths below 1 are raised to 1.
                int width = Math.Max(1, value);
                if (_windowWidth != width)
                {
                    _windowWidth = width;
                    _needToProcessIntensities = true;
                    FireRedraw();
                }
            }
        }

        public bool Inverted
        {
            get { return _inverted; }
            set
            {
                if (_inverted != value)
                {
                    _inverted = value;
                    _needToProcessIntensities = true;
                    FireRedraw();
                }
            }
        }

        public string WindowLevelInfo
        {
            get { return _windowLevelInfo; }
            set { _windowLevelInfo = value; }
        }

        public void UpdateWindowLevelInfo()
        {
            // Width is labelled Window and centre Level, read straight from the fields; a pending
            // window is not computed here.
            _windowLevelInfo = string.Format("Window = {0} Level = {1}\r\nRescale Slope = {2} Intercept = {3}",
                _windowWidth, _windowCenter, _slope, _intercept);
        }

        public void SaveReferenceWindowLevelValues()
        {
            _referenceWindowCenter = _windowCenter;
            _referenceWindowWidth = _windowWidth;
        }

        /// <summary>
        /// Mouse deltas change the window: X the width and Y the center, scaled to the range of
        /// the stored values.
        /// </summary>
        public void AdjustWindowLevel(Point deltas)
        {
            EnsureWindowLevel();
            int min;
            int max;
            int stored;
            CalculateMinMaxIntensities(out min, out max, out stored);
            // The step is at least 1 and grows with the stored range: 12 bits with slope 1 give
            // range 4095 and step 3.999, so an X delta of 10 widens the window by 39 after
            // truncation.
            float range = Math.Abs((max - min) * _slope);
            float step = Math.Max(1f, range / 1024f);
            // Goes through the setters, which clamp, mark the LUT dirty and redraw.
            WindowWidth = (int)Math.Max(1, _windowWidth + deltas.X * step);
            WindowCenter = (int)(_windowCenter + deltas.Y * step);
            FireRedraw();
        }

        /// <summary> The window in stored pixel values (before slope and intercept). </summary>
        public void GetXFormedWindowWidthCenter(out int windowWidth, out int windowCenter)
        {
            EnsureWindowLevel();
            float slope = _slope == 0 ? 1.0f : _slope;
            // Inverts modality = stored x slope + intercept: width 400 and centre 40 with slope 1
            // and intercept -1024 give 400 and 1064.
            windowWidth = (int)Math.Round(_windowWidth / Math.Abs(slope));
            windowCenter = (int)Math.Round((_windowCenter - _intercept) / slope);
        }

        /// <summary>
        /// The range of stored values the pixels can take, and the number of bits stored.
        /// </summary>
        protected void CalculateMinMaxIntensities(out int min, out int max, out int stored)
        {
            stored = _image.BitsStored;
            // Color images count as 8 bits; images without BitsStored use BPP with 8 as the least,
            // and anything above 16 is capped at 16.
            if (_image.IsColorImage || stored <= 0)
            {
                stored = _image.IsColorImage ? 8 : Math.Max(8, _image.BPP);
            }
            stored = Math.Min(stored, 16);
            if (PixelRepresentation != 0)
            {
                // Signed 12 bits give -2048..2047; unsigned 12 bits give 0..4095.
                min = -(1 << (stored - 1));
                max = (1 << (stored - 1)) - 1;
            }
            else
            {
                min = 0;
                max = (1 << stored) - 1;
            }
        }

        /// <summary>
        /// Sets the window from the image's own values when it has them and they may be used,
        /// else from the range of the pixel values of this frame.
        /// </summary>
        public WindowLevelValueType CalculateWindowLevel(bool useSuppliedValuesIfAvailable = true)
        {
            // Cleared first, so a Redraw handler that reads WindowCenter does not start the
            // computation again.
            _windowLevelPending = false;
            // Only with useSuppliedValuesIfAvailable; Subtract_Obsolete and the complex
            // computations pass false to force a window from the pixels.
            if (useSuppliedValuesIfAvailable && _image.WindowWidth > 0 && (_image.HasWindowLevel || _image.HasNRViewSettings))
            {
                _windowCenter = _image.WindowCenter;
                _windowWidth = _image.WindowWidth;
                _needToProcessIntensities = true;
                FireRedraw();
                return WindowLevelValueType.WindowLevel;
            }

            if (_image.IsColorImage)
            {
                // Color samples are 0..255, so this window spans them exactly.
                _windowCenter = 128;
                _windowWidth = 256;
                _needToProcessIntensities = true;
                FireRedraw();
                return WindowLevelValueType.Calculated;
            }

            // Reads the processed data once a filter has run; an undecoded JPEG frame yields no
            // values.
            int[] values = ReadValues(GetWorkingData());
            if (values == null || values.Length == 0)
            {
                // Without values, the window spans the whole stored range in modality units.
                int min;
                int max;
                int stored;
                CalculateMinMaxIntensities(out min, out max, out stored);
                _windowWidth = Math.Max(1, (int)((max - min) * Math.Abs(_slope)));
                _windowCenter = (int)((min + max) / 2f * _slope + _intercept);
                _needToProcessIntensities = true;
                FireRedraw();
                return WindowLevelValueType.Unknown;
            }

            int low = int.MaxValue;
            int high = int.MinValue;
            PixelPadding padding = PixelPadding;
            foreach (int v in values)
            {
                // Values inside the image's padding range are left out of the range.
                if (padding.HasPixelPadding && v >= padding.MinValue && v <= padding.MaxValue)
                {
                    continue;
                }
                if (v < low) low = v;
                if (v > high) high = v;
            }
            // If every value was padding, the range collapses to 0.
            if (low > high)
            {
                low = high = 0;
            }
            float modalityLow = low * _slope + _intercept;
            float modalityHigh = high * _slope + _intercept;
            // Example: stored 0..4095 with slope 1 and intercept -1024 give -1024..3071, so width
            // 4095 and centre Math.Round(1023.5) = 1024, rounding to even.
            _windowWidth = Math.Max(1, (int)Math.Round(Math.Abs(modalityHigh - modalityLow)));
            _windowCenter = (int)Math.Round((modalityLow + modalityHigh) / 2f);
            _needToProcessIntensities = true;
            FireRedraw();
            return WindowLevelValueType.Calculated;
        }

        /// <summary>
        /// Builds the lookup table from stored value to display gray (window, inversion) and the
        /// highlight map.
        /// </summary>
        protected virtual void ProcessDicomIntensities()
        {
            EnsureWindowLevel();
            bool color = _image.IsColorImage;
            // Wide data uses 16-bit table indices; color and 8-bit data use 8-bit indices.
            bool wide = !color && _image.BPP > 8;
            bool signed = !color && PixelRepresentation != 0;
            int size = wide ? 65536 : 256;
            int maxGray = NumShadesOfGray - 1;
            // Color samples pass through without rescaling.
            float slope = color ? 1.0f : _slope;
            float intercept = color ? 0.0f : _intercept;
            byte[] lut = new byte[size];
            for (int i = 0; i < size; i++)
            {
                int stored = i;
                if (signed)
                {
                    // Signed samples reinterpret the index bits: 65535 in a wide table is -1, and
                    // 200 in an 8-bit table is -56.
                    stored = wide ? (int)(short)(ushort)i : (int)(sbyte)(byte)i;
                }
                // WindowLevelFilter.Window receives the modality value, the centre, the width (at
                // least 1) and the output range 0..maxGray.
                double gray = Meltavex.Common.DicomImaging.Imaging.Filters.WindowLevelFilter.Window(stored * slope + intercept, _windowCenter, Math.Max(1, _windowWidth), 0, maxGray);
                int g = (int)Math.Round(gray);
                // Inversion comes after windowing, so the window stays in modality terms.
                lut[i] = (byte)(_inverted ? maxGray - g : g);
            }
            LUT = lut;

            if (SettingsProvider != null)
            {
                // The provider receives the current threshold and its answer is kept.
                _highlightThreshold = SettingsProvider.GetHighlightThreshold(_highlightThreshold);
            }
            _highlightMap = _highlightThreshold != null ? CreateHighlightMap(_highlightThreshold.Value) : null;

            _needToProcessIntensities = false;
            // A new table means the surface has to be refilled.
            _needToUpdatePixels = true;
        }

        /// <summary> Grays at or above the display gray of the threshold are drawn in red. </summary>
        ColorMap[] CreateHighlightMap(int threshold)
        {
            float width = Math.Max(1, _windowWidth);
            // The threshold becomes a gray through the same window: centre 40, width 400 and
            // threshold 100 give ((100-39.5)/399+0.5) x 255 = 166.2, so grays from 167 up are
            // highlighted.
            float gray = ((threshold - (_windowCenter - 0.5f)) / Math.Max(1f, width - 1) + 0.5f) * (NumShadesOfGray - 1);
            int first = (int)Math.Max(0, Math.Min(NumShadesOfGray, Math.Ceiling(gray)));
            List<ColorMap> map = new List<ColorMap>();
            for (int g = 0; g < NumShadesOfGray; g++)
            {
                // When inverted, the highlighted grays are the mirrored set: with first 167 that
                // is 0..88.
                bool highlighted = _inverted ? g <= NumShadesOfGray - 1 - first : g >= first;
                if (highlighted)
                {
                    ColorMap entry = new ColorMap();
                    entry.OldColor = Color.FromArgb(g, g, g);
                    // Highlighted grays turn red while green and blue keep a quarter of the gray,
                    // so brightness differences stay visible: 200 becomes (255,50,50).
                    entry.NewColor = Color.FromArgb(255, g / 4, g / 4);
                    map.Add(entry);
                }
            }
            return map.ToArray();
        }

        #endregion

        #region Display data

        public bool DisplayDataLoaded
        {
            get { return _displayDataLoaded; }
        }

        public bool HasDisplayDataChanged
        {
            // True once a filter has produced processed data.
            get { return _processedData != null; }
        }

        /// <summary> The frame as stored, decompressed unless DoDecompression is off. </summary>
        protected byte[] GetFrameData()
        {
            // Cached until the pixels change, the display data is disposed, or a phase unwrap
            // writes to this image.
            if (_frameData != null)
            {
                return _frameData;
            }
            // No data for images that failed to load or for frames past the end.
            if (_image.Model == null || _image.Model.LoadException != null || _frameNumber >= _image.NumFrames)
            {
                return null;
            }
            PixelData pixelData = _image.GetPixelData(_frameNumber);
            if (pixelData == null)
            {
                return null;
            }

            // Reset on each read, so a later read of decompressed data allows processing again.
            _allowBitmapManipulation = true;
            if (pixelData.Compressed)
            {
                if (pixelData.JPEGCompressed && !DoDecompression)
                {
                    // Decoded later by the display surface itself.
                    _allowBitmapManipulation = false;
                    _frameData = pixelData.GetPixelDataBuffer(true);
                }
                else
                {
                    bool wasJpegCompressed;
                    // When decompression returns null, the buffer from GetPixelDataBuffer(true) is
                    // used.
                    _frameData = pixelData.DecompressFrame(out wasJpegCompressed) ?? pixelData.GetPixelDataBuffer(true);
                }
            }
            else
            {
                _frameData = pixelData.GetPixelDataBuffer(false);
            }
            return _frameData;
        }

        /// <summary> The data to display: the processed copy when filters ran, else the frame. </summary>
        byte[] GetWorkingData()
        {
            return _processedData ?? GetFrameData();
        }

        int BytesPerSample
        {
            get { return _image.IsColorImage ? 3 : (_image.BPP > 8 ? 2 : 1); }
        }

        /// <summary>
        /// Prepares the display data for dataRect (the size of the surface) from sourceRect, or
        /// returns a DisplayImage without ImageData when nothing changed and force is false.
        /// Data larger than the interpolation limit is interpolated down.
        /// </summary>
        protected DisplayImage GetDisplayImageDataIfChanged(Rectangle sourceRect, Rectangle dataRect, bool force)
        {
            DisplayImage displayImage = new DisplayImage();
            displayImage.SourceRect = sourceRect;
            displayImage.DataRect = dataRect;

            // Rebuilt when forced, when pixels are dirty, when either rectangle changed or when no
            // buffer is held; a DisplayImage without ImageData tells the caller to keep the
            // current surface.
            bool changed = force || _needToUpdatePixels || dataRect != _lastDataRect || sourceRect != _lastSourceRect || _displayBuffer == null;
            if (!changed)
            {
                return displayImage;
            }

            byte[] data = GetWorkingData();
            if (data == null)
            {
                return displayImage;
            }

            Size imageSize = new Size(_image.Width, _image.Height);
            // The source is clipped to the image; an empty result falls back to the whole image.
            Rectangle source = Rectangle.Intersect(sourceRect, new Rectangle(Point.Empty, imageSize));
            if (source.Width <= 0 || source.Height <= 0)
            {
                source = new Rectangle(Point.Empty, imageSize);
            }

            byte[] displayData;
            if (!_allowBitmapManipulation)
            {
                // Undecoded JPEG data goes through unchanged, for the surface to decode.
                displayData = data;
                displayImage.ImageSize = imageSize;
                displayImage.SourceRect = source;
                displayImage.DataRect = new Rectangle(Point.Empty, dataRect.Size);
                displayImage.DisplayDataType = DisplayDataType.Full;
            }
            else if (dataRect.Size == imageSize && dataRect.Location == Point.Empty)
            {
                // Data already at image size is passed on without a copy.
                displayData = data;
                displayImage.ImageSize = imageSize;
                displayImage.DataRect = dataRect;
                displayImage.DisplayDataType = DisplayDataType.Full;
            }
            else
            {
                // Interpolate source (or the whole image) to the data size.
                Rectangle from = dataRect.Location == Point.Empty && sourceRect.Size == imageSize ? new Rectangle(Point.Empty, imageSize) : source;
                // The interpolation source is the whole image when the request starts at the
                // origin and covers the image; otherwise it is the clipped source.
                Size to = dataRect.Size;
                if (!_image.IsColorImage)
                {
                    uint bufferSize;
                    Interpolator interpolator = Interpolator.GetInterpolator(_interpolationType);
                    // Grayscale data goes through the chosen interpolator with the sample size in
                    // bits and the signedness.
                    displayData = interpolator.StretchImage(data, imageSize, from, to, BytesPerSample * 8, PixelRepresentation != 0, out bufferSize);
                }
                else
                {
                    displayData = StretchColor(data, imageSize, from, to);
                }
                displayImage.ImageSize = to;
                displayImage.DataRect = new Rectangle(Point.Empty, to);
                displayImage.SourceRect = from;
                // Interpolated means the whole image at a new size; Partial means a cropped part,
                // as with screen-sized data.
                displayImage.DisplayDataType = from.Size == imageSize ? DisplayDataType.Interpolated : DisplayDataType.Partial;
            }

            displayImage.ImageData = displayData;
            displayImage.ImageDataSize = displayData.Length;
            // The new data stays pinned until the next call or a release.
            SetDisplayBuffer(displayData);

            _lastDataRect = dataRect;
            _lastSourceRect = sourceRect;
            // The render transform depends on _lastDataRect and _lastSourceRect, so it is rebuilt
            // after they change.
            UpdateRenderTransform();
            return displayImage;
        }

        /// <summary> Nearest-neighbour resize of 3-byte color data. </summary>
        static byte[] StretchColor(byte[] data, Size imageSize, Rectangle from, Size to)
        {
            byte[] result = new byte[to.Width * to.Height * 3];
            for (int y = 0; y < to.Height; y++)
            {
                // Each target row and column picks a source sample by integer scaling: 512 source
                // columns into 256 read column x from source 2x, so target 10 reads source 20.
                // Long arithmetic avoids overflow, and indices are kept inside the image.
                int sy = Math.Min(imageSize.Height - 1, from.Y + (int)((long)y * from.Height / Math.Max(1, to.Height)));
                for (int x = 0; x < to.Width; x++)
                {
                    int sx = Math.Min(imageSize.Width - 1, from.X + (int)((long)x * from.Width / Math.Max(1, to.Width)));
                    int src = (sy * imageSize.Width + sx) * 3;
                    int dst = (y * to.Width + x) * 3;
                    // Samples past the end of the data stay black.
                    if (src + 2 < data.Length)
                    {
                        result[dst] = data[src];
                        result[dst + 1] = data[src + 1];
                        result[dst + 2] = data[src + 2];
                    }
                }
            }
            return result;
        }

        /// <summary> Pins the display data so _interpolatedImage points at it. </summary>
        void SetDisplayBuffer(byte[] data)
        {
            // The previous handle is freed first so pins do not pile up.
            ReleaseDisplayBuffer();
            _displayBuffer = data;
            _displayBufferHandle = GCHandle.Alloc(_displayBuffer, GCHandleType.Pinned);
            _interpolatedImage = _displayBufferHandle.AddrOfPinnedObject();
        }

        void ReleaseDisplayBuffer()
        {
            if (_displayBufferHandle.IsAllocated)
            {
                _displayBufferHandle.Free();
            }
            // After release no pointer to the old data remains.
            _interpolatedImage = IntPtr.Zero;
            _displayBuffer = null;
        }

        /// <summary> Drops the display data once it is on the display surface. </summary>
        protected void DeallocateDisplayData()
        {
            lock (this)
            {
                ReleaseDisplayBuffer();
            }
        }

        /// <summary> Frees the display data; subclasses free their surfaces first. </summary>
        protected virtual void DisposeDisplayData()
        {
            lock (this)
            {
                // _processedData survives here, so filter results remain through an unload and
                // reload.
                ReleaseDisplayBuffer();
                _frameData = null;
                _needToUpdatePixels = true;
                _displayDataLoaded = false;
            }
        }

        /// <summary> Reads the frame (and the lookup table) ahead of drawing. </summary>
        public virtual void PreloadDisplayData()
        {
            if (_image.Model == null || _image.Model.LoadException != null)
            {
                return;
            }
            lock (this)
            {
                // Runs under the same instance lock as drawing, so a preload and a draw do not
                // fill the cache at the same time.
                GetFrameData();
                if (_needToProcessIntensities || LUT == null)
                {
                    ProcessDicomIntensities();
                }
            }
        }

        public virtual void LoadDisplayData()
        {
            bool wasLoaded = _displayDataLoaded;
            PreloadDisplayData();
            // Loaded means frame data exists; a frame that cannot be read leaves this false, and
            // DrawImage tries again on the next draw.
            _displayDataLoaded = _frameData != null;
            // Reload fires only on the change from unloaded to loaded.
            if (!wasLoaded && _displayDataLoaded)
            {
                EventHandler handler = Reload;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public void UnloadDisplayData()
        {
            DisposeDisplayData();
        }

        public void UnloadDicomImage()
        {
            // Detaches from the image and drops all cached data, filter results included.
            _image.PixelDataChanged -= OnPixelDataChanged;
            DisposeDisplayData();
            _processedData = null;
            _image.RemoveView(this);
        }

        /// <summary>
        /// Draws the frame into destinationRect. Without a transform the view's own transform
        /// is used.
        /// </summary>
        public void DrawImage(IGraphicsRenderer renderer, Rectangle destinationRect, Matrix renderTransform = null)
        {
            if (_image.Model == null || _image.Model.LoadException != null)
            {
                return;
            }

            // The whole draw runs under the instance lock that also guards the caches and filter
            // writes.
            lock (this)
            {
                if (!_displayDataLoaded)
                {
                    LoadDisplayData();
                }
                // The LUT is rebuilt before the pixels are prepared, because rebuilding marks them
                // dirty.
                if (_needToProcessIntensities || LUT == null)
                {
                    ProcessDicomIntensities();
                }
                // Layout is redone on the first draw, after a pixel change clears _clientRect, and
                // whenever the destination size changes.
                if (_clientRect.Width <= 0 || _clientRect.Height <= 0 || destinationRect.Size != _clientRect.Size)
                {
                    Rectangle location;
                    CalculateDestinationClientRect(destinationRect, out location, CurrentZoomProperties());
                }

                Size imageSize = new Size(_image.Width, _image.Height);
                // Screen interpolation resizes only the visible part to its size on screen. It
                // needs a screen limit that the covered area fits, no caller transform, no
                // rotation or flip, and processable pixels.
                bool screenInterpolation = _maxScreenSize.Width > 0 && _maxScreenSize.Height > 0
                    && _clientLocation.Width > 0 && _clientLocation.Height > 0
                    && _clientLocation.Width <= _maxScreenSize.Width && _clientLocation.Height <= _maxScreenSize.Height
                    && renderTransform == null && _image.RotationDegrees == 0 && !_image.FlipAlongVerticalAxis && _allowBitmapManipulation;

                Rectangle sourceRect;
                Rectangle dataRect;
                if (screenInterpolation)
                {
                    // The visible part of the image, resized to its size on the screen.
                    sourceRect = _sourceRect;
                    dataRect = new Rectangle(Point.Empty, _clientLocation.Size);
                }
                else
                {
                    sourceRect = new Rectangle(Point.Empty, imageSize);
                    // Otherwise the whole image is prepared, shrunk to fit the texture limit:
                    // 4000x3000 under 2048x2048 becomes 2048x1536.
                    dataRect = new Rectangle(Point.Empty, FitInto(imageSize, _maxInterpolationSize));
                }

                // Forced when the surface holds nothing or the pixels are dirty.
                DisplayImage displayImage = GetDisplayImageDataIfChanged(sourceRect, dataRect, !DisplaySurfaceLoaded || _needToUpdatePixels);
                if (displayImage.ImageData != null)
                {
                    bool dataChanged;
                    AllocateResources(renderer, displayImage, out dataChanged);
                    // A recreated surface is always refilled.
                    if (dataChanged)
                    {
                        _needToUpdatePixels = true;
                    }
                    if (_needToUpdatePixels)
                    {
                        FillResourcePixels(displayImage);
                        _needToUpdatePixels = false;
                    }
                }
                // The layout flags are cleared once the data matches the layout.
                _renderRectSizeChanged = _renderCenterChanged = false;

                // Called even when no new data was prepared.
                PrepareResourceForDrawing(renderer, destinationRect.Size);

                Matrix transform;
                Rectangle drawSource;
                if (screenInterpolation)
                {
                    // Screen-sized data maps one to one and only needs a move to the covered area.
                    transform = new Matrix();
                    transform.Translate(_clientLocation.X, _clientLocation.Y);
                    drawSource = new Rectangle(Point.Empty, _clientLocation.Size);
                }
                else
                {
                    transform = renderTransform ?? _renderTransform;
                    // The visible image rectangle in data coordinates: a 4000x3000 image,
                    // 2048x1536 data and source (1000,500,2000,1000) give (512,256,1024,512).
                    drawSource = ImageToDataRect(_sourceRect, imageSize, dataRect.Size);
                }
                DoDraw(renderer, destinationRect, drawSource, transform);
            }
        }

        static Size FitInto(Size size, Size limit)
        {
            // Sizes that fit are returned as they are; nothing is scaled up.
            if (size.Width <= limit.Width && size.Height <= limit.Height)
            {
                return size;
            }
            float scale = Math.Min((float)limit.Width / size.Width, (float)limit.Height / size.Height);
            // The smaller ratio keeps the aspect; sides are truncated and kept at least 1.
            return new Size(Math.Max(1, (int)(size.Width * scale)), Math.Max(1, (int)(size.Height * scale)));
        }

        static Rectangle ImageToDataRect(Rectangle rect, Size imageSize, Size dataSize)
        {
            if (imageSize == dataSize || imageSize.Width == 0 || imageSize.Height == 0)
            {
                return rect;
            }
            float sx = (float)dataSize.Width / imageSize.Width;
            float sy = (float)dataSize.Height / imageSize.Height;
            return Rectangle.Round(new RectangleF(rect.X * sx, rect.Y * sy, rect.Width * sx, rect.Height * sy));
        }

        /// <summary> Writes this view's display data into a frame of image. </summary>
        public void CopyDisplayToDicomImage(ImageDicomFileDocumentViewModel image, int frame)
        {
            byte[] data = GetWorkingData();
            if (data == null || image == null)
            {
                return;
            }
            // A copy, so the image and the view do not share one array.
            byte[] copy = new byte[data.Length];
            Buffer.BlockCopy(data, 0, copy, 0, data.Length);
            image.GetPixelData(frame).SetPixelDataBuffer(copy);
            image.FirePixelDataChangedEvent(frame, false);
        }

        #endregion

        #region Pixel processing

        /// <summary> Stored values of a grayscale frame. </summary>
        int[] ReadValues(byte[] data)
        {
            if (data == null || _image.IsColorImage || !_allowBitmapManipulation)
            {
                return null;
            }
            // Limited by both the image size and the data length, so short data yields fewer
            // values.
            int count = Math.Min(_image.Width * _image.Height, data.Length / BytesPerSample);
            int[] values = new int[count];
            bool signed = PixelRepresentation != 0;
            if (BytesPerSample == 2)
            {
                for (int i = 0; i < count; i++)
                {
                    // 16-bit samples are little-endian; signed ones are reinterpreted as short, so
                    // 0xFFFF gives -1.
                    ushort raw = (ushort)(data[2 * i] | (data[2 * i + 1] << 8));
                    values[i] = signed ? (short)raw : raw;
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    values[i] = signed ? (sbyte)data[i] : data[i];
                }
            }
            return values;
        }

        /// <summary> Stores processed values as the display data of the view. </summary>
        void WriteValues(int[] values)
        {
            int min;
            int max;
            int stored;
            // Values are clamped to the stored range before packing, so filter overshoot
            // saturates: with 12-bit unsigned data, -5 becomes 0 and 5000 becomes 4095.
            CalculateMinMaxIntensities(out min, out max, out stored);
            // Pixels not covered by values stay 0.
            byte[] data = new byte[_image.Width * _image.Height * BytesPerSample];
            int count = Math.Min(values.Length, _image.Width * _image.Height);
            for (int i = 0; i < count; i++)
            {
                int v = Math.Max(min, Math.Min(max, values[i]));
                if (BytesPerSample == 2)
                {
                    data[2 * i] = (byte)(v & 0xff);
                    data[2 * i + 1] = (byte)((v >> 8) & 0xff);
                }
                else
                {
                    data[i] = (byte)(v & 0xff);
                }
            }
            lock (this)
            {
                // The result becomes the working data for display and for further filters, set
                // under the lock.
                _processedData = data;
                _needToUpdatePixels = true;
            }
        }

        int[] ReadViewValues(IDicomImageView view)
        {
            DicomImageView other = view as DicomImageView;
            if (other == null)
            {
                return null;
            }
            return other.ReadValues(other.GetWorkingData());
        }

        bool SameGeometry(IDicomImageView view)
        {
            // Only width and height are compared.
            return view != null && view.DicomImage.Width == _image.Width && view.DicomImage.Height == _image.Height;
        }

        /// <summary> Applies a 3x3 kernel; border pixels keep their value. </summary>
        int[] Convolve(int[] values, int[] kernel, int divisor)
        {
            int w = _image.Width;
            int h = _image.Height;
            // Starts from a copy so the one-pixel border keeps its values.
            int[] result = (int[])values.Clone();
            for (int y = 1; y < h - 1; y++)
            {
                for (int x = 1; x < w - 1; x++)
                {
                    int sum = 0;
                    int k = 0;
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            sum += values[(y + dy) * w + x + dx] * kernel[k++];
                        }
                    }
                    // Integer division truncates toward zero.
                    result[y * w + x] = sum / divisor;
                }
            }
            return result;
        }

        public bool Subtracted
        {
            get { return _subtracted; }
        }

        /// <summary> Subtracts the reference view's pixels from this view's. </summary>
        public virtual void Subtract(IDicomImageView reference)
        {
            DicomImageView view = reference as DicomImageView;
            if (view != null)
            {
                Subtract_Obsolete(view);
            }
        }

        /// <summary>
        /// This frame minus the reference frame, shifted to the middle of the stored range so
        /// negative differences stay visible.
        /// </summary>
        protected void Subtract_Obsolete(DicomImageView reference)
        {
            if (!SameGeometry(reference) || reference.DicomImage.BPP != _image.BPP)
            {
                return;
            }
            int[] values = ReadValues(GetWorkingData());
            int[] referenceValues = reference.ReadValues(reference.GetFrameData());
            if (values == null || referenceValues == null)
            {
                return;
            }
            int min;
            int max;
            int stored;
            CalculateMinMaxIntensities(out min, out max, out stored);
            // Unsigned data is shifted up by half the range, 2048 for 12 bits, so negative
            // differences fit; signed data keeps them unshifted.
            int offset = PixelRepresentation != 0 ? 0 : (max + 1) / 2;
            int count = Math.Min(values.Length, referenceValues.Length);
            for (int i = 0; i < count; i++)
            {
                // Example with 12-bit unsigned data: 1000 minus 1200 plus 2048 gives 1848.
                values[i] = values[i] - referenceValues[i] + offset;
            }
            WriteValues(values);
            // The intercept takes the offset back, so the shown values are the differences
            // themselves (around 0, as the subtraction's window of 143 at level 1 expects).
            _intercept = -offset * _slope;
            _subtracted = true;
            // The window is recomputed from the difference pixels instead of taken from the image.
            CalculateWindowLevel(false);
            FireRedraw();
        }

        public bool Smoothed
        {
            get { return _smoothed; }
        }

        public void Smooth()
        {
            int[] values = ReadValues(GetWorkingData());
            if (values == null)
            {
                return;
            }
            // A 3x3 kernel summing to 16, so flat areas keep their value.
            WriteValues(Convolve(values, new int[] { 1, 2, 1, 2, 4, 2, 1, 2, 1 }, 16));
            _smoothed = true;
            FireRedraw();
        }

        public bool Sharpened
        {
            get { return _sharpened; }
        }

        public void Sharpen()
        {
            int[] values = ReadValues(GetWorkingData());
            if (values == null)
            {
                return;
            }
            // The kernel sums to 1: flat areas stay as they are, while a pixel 10 above its four
            // neighbours ends up 50 above them.
            WriteValues(Convolve(values, new int[] { 0, -1, 0, -1, 5, -1, 0, -1, 0 }, 1));
            _sharpened = true;
            FireRedraw();
        }

        public bool Equalized
        {
            get { return _equalized; }
        }

        /// <summary> Spreads the stored values evenly over their range. </summary>
        public void EqualizeHistogram()
        {
            int[] values = ReadValues(GetWorkingData());
            if (values == null || values.Length == 0)
            {
                return;
            }
            int low = values.Min();
            int high = values.Max();
            // One bin per value between the minimum and maximum; the running counts give each
            // value's rank.
            int bins = high - low + 1;
            int[] cdf = new int[bins];
            foreach (int v in values)
            {
                cdf[v - low]++;
            }
            for (int i = 1; i < bins; i++)
            {
                cdf[i] += cdf[i - 1];
            }
            int cdfMin = cdf.First(c => c > 0);
            int total = values.Length;
            for (int i = 0; i < values.Length; i++)
            {
                int c = cdf[values[i] - low];
                // Maps each rank onto low..high. Values {10,10,10,20} give cdf 3 at 10 and 4 at
                // 20, with cdfMin 3, so 10 stays 10 and 20 maps to 10 + 1 x 10 / 1 = 20. An image
                // with a single value is left alone.
                values[i] = total == cdfMin ? values[i] : low + (int)((long)(c - cdfMin) * (high - low) / (total - cdfMin));
            }
            WriteValues(values);
            _equalized = true;
            FireRedraw();
        }

        public bool LocalContrastEnhanced
        {
            get { return _localContrastEnhanced; }
        }

        /// <summary>
        /// Doubles each pixel's difference from the mean of its 15x15 neighbourhood.
        /// </summary>
        public void LocalContrastEnhancement()
        {
            int[] values = ReadValues(GetWorkingData());
            if (values == null)
            {
                return;
            }
            int w = _image.Width;
            int h = _image.Height;
            const int radius = 7;
            // A summed-area table with an extra zero row and column, so any box sum takes four
            // lookups.
            long[] integral = new long[(w + 1) * (h + 1)];
            for (int y = 0; y < h; y++)
            {
                long row = 0;
                for (int x = 0; x < w; x++)
                {
                    row += values[y * w + x];
                    integral[(y + 1) * (w + 1) + x + 1] = integral[y * (w + 1) + x + 1] + row;
                }
            }
            int[] result = new int[values.Length];
            for (int y = 0; y < h; y++)
            {
                // The 15x15 box is cut at the borders, and the mean is taken over the pixels
                // inside it.
                int y0 = Math.Max(0, y - radius);
                int y1 = Math.Min(h, y + radius + 1);
                for (int x = 0; x < w; x++)
                {
                    int x0 = Math.Max(0, x - radius);
                    int x1 = Math.Min(w, x + radius + 1);
                    long sum = integral[y1 * (w + 1) + x1] - integral[y0 * (w + 1) + x1] - integral[y1 * (w + 1) + x0] + integral[y0 * (w + 1) + x0];
                    int mean = (int)(sum / ((y1 - y0) * (x1 - x0)));
                    int v = values[y * w + x];
                    // Example: with a mean of 100, a value of 110 becomes 120 and a value of 90
                    // becomes 80.
                    result[y * w + x] = mean + 2 * (v - mean);
                }
            }
            WriteValues(result);
            _localContrastEnhanced = true;
            FireRedraw();
        }

        public void Minimum(List<IDicomImageView> list)
        {
            CombineViews(list, Math.Min);
        }

        public void Maximum(List<IDicomImageView> list)
        {
            CombineViews(list, Math.Max);
        }

        void CombineViews(List<IDicomImageView> list, Func<int, int, int> combine)
        {
            int[] values = ReadValues(GetWorkingData());
            if (values == null || list == null)
            {
                return;
            }
            foreach (IDicomImageView view in list)
            {
                // Skips this view and views of another size; the others are folded in one after
                // another.
                if (view == this || !SameGeometry(view))
                {
                    continue;
                }
                int[] other = ReadViewValues(view);
                if (other == null)
                {
                    continue;
                }
                int count = Math.Min(values.Length, other.Length);
                for (int i = 0; i < count; i++)
                {
                    // Pixel by pixel over the common length.
                    values[i] = combine(values[i], other[i]);
                }
            }
            // No filter flag is set for minimum or maximum.
            WriteValues(values);
            FireRedraw();
        }

        /// <summary>
        /// Unwraps the phase of phaseImage: where a pixel differs from the mean of its
        /// neighbourhood (radius) by more than half the stored range, a full range is added or
        /// taken away. Pixels whose magnitude is below thresholdPct of the largest magnitude are
        /// left alone. The result becomes this view's pixels.
        /// </summary>
        public void TryUnwrap(IDicomImageView phaseImage, IDicomImageView magImage, int radius, int thresholdPct, int idx)
        {
            if (!SameGeometry(phaseImage))
            {
                return;
            }
            int[] phase = ReadViewValues(phaseImage);
            if (phase == null)
            {
                return;
            }
            int[] magnitude = magImage != null && SameGeometry(magImage) ? ReadViewValues(magImage) : null;
            int min;
            int max;
            int stored;
            CalculateMinMaxIntensities(out min, out max, out stored);
            // For 12-bit unsigned data the range is 4096, so a pixel more than 2048 from its
            // neighbourhood mean is moved by 4096 toward it.
            int range = max - min + 1;
            // The threshold is thresholdPct percent of the largest magnitude, in integer
            // arithmetic; without magnitudes no pixel is skipped.
            int limit = magnitude != null && magnitude.Length > 0 ? magnitude.Max() * thresholdPct / 100 : int.MinValue;
            int w = _image.Width;
            int h = _image.Height;
            int r = Math.Max(1, radius);
            // Means are taken from the original phase, not from pixels already changed.
            int[] result = (int[])phase.Clone();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    if (magnitude != null && i < magnitude.Length && magnitude[i] < limit)
                    {
                        continue;
                    }
                    long sum = 0;
                    int n = 0;
                    for (int yy = Math.Max(0, y - r); yy <= Math.Min(h - 1, y + r); yy++)
                    {
                        for (int xx = Math.Max(0, x - r); xx <= Math.Min(w - 1, x + r); xx++)
                        {
                            sum += phase[yy * w + xx];
                            n++;
                        }
                    }
                    int mean = (int)(sum / n);
                    int diff = phase[i] - mean;
                    if (diff > range / 2)
                    {
                        result[i] = phase[i] - range;
                    }
                    else if (diff < -range / 2)
                    {
                        result[i] = phase[i] + range;
                    }
                }
            }
            WriteValues(result);
            // The result is also written into this view's own image frame.
            CopyDisplayToDicomImage(_image, _frameNumber);
            FireRedraw();
        }

        /// <summary>
        /// Unwraps aliased phase pixels inside the annotation's region on one frame of phaseImage;
        /// the magnitude pixels at the same place scale each phase value.
        /// </summary>
        public unsafe void UnwrapPhase(AnnotationDrawing annotation, ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber,
            Predicate<float> valueFilter, float vencScale, CheckPhaseAliasingDelegate checkPhaseAliasingDel)
        {
            GraphicsPath roiPath = annotation.GetROIPath();
            RectangleF bounds = roiPath.GetBounds();
            // The bounds grow by a pixel and are clipped to the image; each pixel is then tested
            // against the region.
            bounds.Inflate(1, 1);
            bounds = RectangleF.Intersect(bounds, new RectangleF(0, 0, phaseImage.Width, phaseImage.Height));
            using (Region region = new Region(roiPath))
            {
                byte[] rawPhase = phaseImage.GetPixelData(frameNumber).GetPixelDataBuffer(false);
                byte[] rawMagnitude = magnitudeImage.GetPixelData(frameNumber).GetPixelDataBuffer(false);
                int width = phaseImage.Width;
                fixed (byte* pin = rawPhase)
                {
                    // The phase buffer is addressed as 16-bit samples, row by row, with
                    // phaseImage.Width samples per row.
                    short* pixels = (short*)pin;
                    for (int x = (int)bounds.Left; x < (int)bounds.Right; x++)
                    {
                        for (int y = (int)bounds.Top; y < (int)bounds.Bottom; y++)
                        {
                            float phase = phaseImage.GetPixelValue(rawPhase, x, y);
                            float magnitude = magnitudeImage.GetPixelValue(rawMagnitude, x, y);
                            // Pixels are left alone when they lie outside the region, are rejected
                            // by valueFilter, or have zero magnitude, which would otherwise divide
                            // by zero.
                            if (!region.IsVisible(x, y) || (valueFilter != null && !valueFilter(phase)) || magnitude == 0)
                            {
                                continue;
                            }
                            // The phase is divided by magnitude and vencScale before the aliasing
                            // check and multiplied back afterwards.
                            float flow = phase / magnitude / vencScale;
                            float newValue;
                            if (checkPhaseAliasingDel(flow, out newValue))
                            {
                                // Truncated toward zero when stored.
                                pixels[y * width + x] = (short)(int)(newValue * magnitude * vencScale);
                            }
                        }
                    }
                }
                // Written back even when no pixel changed.
                phaseImage.GetPixelData(frameNumber).SetPixelDataBuffer(rawPhase);
            }
            // Only when this view shows phaseImage are its caches dropped, so the next draw
            // rereads the changed frame.
            if (phaseImage == _image)
            {
                _frameData = null;
                _processedData = null;
                _needToUpdatePixels = true;
            }
            FireRedraw();
        }

        /// <summary>
        /// Susceptibility weighting: the phase (atan2 of imaginary over real) is high-pass
        /// filtered with a fsize box, turned into a mask for negative phases and applied m times
        /// to the magnitude.
        /// </summary>
        public void SusceptibilityComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index)
        {
            double[] phase;
            double[] magnitude;
            if (!ComplexParts(reImage, imImage, out magnitude, out phase))
            {
                return;
            }
            // The box mean of the phase is its low-pass part; subtracting it leaves the high-pass
            // phase.
            double[] lowPass = BoxFilter(phase, Math.Max(1, fsize));
            int[] result = new int[phase.Length];
            for (int i = 0; i < phase.Length; i++)
            {
                double p = phase[i] - lowPass[i];
                // The difference is wrapped back into -pi..pi.
                p = Math.Atan2(Math.Sin(p), Math.Cos(p));
                // Negative phases scale from 0 at -pi to 1 at 0, and positive ones keep 1.
                // Example: -pi/2 gives 0.5, and with m 4 a factor of 0.0625, so magnitude 1000
                // becomes Math.Round(62.5) = 62.
                double mask = p < 0 ? (Math.PI + p) / Math.PI : 1.0;
                result[i] = (int)Math.Round(magnitude[i] * Math.Pow(mask, m));
            }
            WriteValues(result);
            CopyDisplayToDicomImage(_image, _frameNumber);
            // The window is taken from the new pixels.
            CalculateWindowLevel(false);
            FireRedraw();
        }

        /// <summary>
        /// Method 1: magnitude of the complex pixels, smoothed with a fsize box. Other methods:
        /// the largest magnitude found over m neighbouring rows (a minimum intensity projection
        /// of the inverted image stands out the same way).
        /// </summary>
        public void MagnitudeComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index, int method)
        {
            double[] phase;
            double[] magnitude;
            if (!ComplexParts(reImage, imImage, out magnitude, out phase))
            {
                return;
            }
            // A size of 1 or less leaves the magnitudes unfiltered.
            double[] filtered = fsize > 1 ? BoxFilter(magnitude, fsize) : magnitude;
            int[] result = new int[filtered.Length];
            if (method == 1)
            {
                for (int i = 0; i < filtered.Length; i++)
                {
                    result[i] = (int)Math.Round(filtered[i]);
                }
            }
            else
            {
                int w = _image.Width;
                int h = _image.Height;
                int span = Math.Max(1, m);
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        double best = 0;
                        // The column window spans span/2 rows above and below, so m 4 covers rows
                        // y-2..y+2; best starts at 0, so only positive values count.
                        for (int yy = Math.Max(0, y - span / 2); yy <= Math.Min(h - 1, y + span / 2); yy++)
                        {
                            best = Math.Max(best, filtered[yy * w + x]);
                        }
                        result[y * w + x] = (int)Math.Round(best);
                    }
                }
            }
            WriteValues(result);
            CopyDisplayToDicomImage(_image, _frameNumber);
            CalculateWindowLevel(false);
            FireRedraw();
        }

        bool ComplexParts(IDicomImageView reImage, IDicomImageView imImage, out double[] magnitude, out double[] phase)
        {
            magnitude = null;
            phase = null;
            if (!SameGeometry(reImage) || !SameGeometry(imImage))
            {
                return false;
            }
            int[] re = ReadViewValues(reImage);
            int[] im = ReadViewValues(imImage);
            if (re == null || im == null)
            {
                return false;
            }
            int count = Math.Min(re.Length, im.Length);
            magnitude = new double[count];
            phase = new double[count];
            for (int i = 0; i < count; i++)
            {
                // Each part is first rescaled with its own view's slope and intercept.
                float r = re[i] * reImage.RescaleSlope + reImage.RescaleIntercept;
                float q = im[i] * imImage.RescaleSlope + imImage.RescaleIntercept;
                // Example: re 3 and im 4 give magnitude 5 and phase atan2(4,3) = 0.927.
                magnitude[i] = Math.Sqrt(r * r + q * q);
                phase[i] = Math.Atan2(q, r);
            }
            return true;
        }

        double[] BoxFilter(double[] values, int size)
        {
            int w = _image.Width;
            int h = _image.Height;
            // Size 5 gives radius 2 and a 5x5 box; an even size gives the same box as the next odd
            // size.
            int r = size / 2;
            double[] result = new double[values.Length];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    double sum = 0;
                    int n = 0;
                    for (int yy = Math.Max(0, y - r); yy <= Math.Min(h - 1, y + r); yy++)
                    {
                        for (int xx = Math.Max(0, x - r); xx <= Math.Min(w - 1, x + r); xx++)
                        {
                            int i = yy * w + xx;
                            if (i < values.Length)
                            {
                                sum += values[i];
                                n++;
                            }
                        }
                    }
                    if (y * w + x < result.Length)
                    {
                        // Border boxes hold fewer pixels, so the mean divides by the count
                        // actually summed.
                        result[y * w + x] = n > 0 ? sum / n : 0;
                    }
                }
            }
            return result;
        }

        #endregion

        #region Annotations

        IAnnotationManager AnnotationManager
        {
            get
            {
                // No manager while the image is not loaded; most annotation members then do
                // nothing or return empty results.
                return _image.Model != null && _image.Model.LoadException == null ? _image.AnnotationManager : null;
            }
        }

        bool IsMultiFrame
        {
            // Uses OriginalNumberOfFrames rather than NumFrames.
            get { return _image.OriginalNumberOfFrames > 1; }
        }

        public Annotation AnnotationInProgress
        {
            get
            {
                IAnnotationManager manager = AnnotationManager;
                return manager != null ? manager.GetActiveAnnotation(_image.InstanceUidForAnnotations, _frameNumber) : null;
            }
            set
            {
                IAnnotationManager manager = AnnotationManager;
                if (manager != null)
                {
                    manager.SetActiveAnnotation(_image.InstanceUidForAnnotations, _frameNumber, value);
                }
            }
        }

        public void SetAnnotationInProgressAsCompleted()
        {
            // Taken before the image completes it, so it can be reported afterwards.
            Annotation completed = AnnotationInProgress;
            _image.SetAnnotationInProgressAsCompleted(_frameNumber);
            UpdateAnnotationReferences();
            // A completed annotation is a finding: a measurements form that asked for it by name takes its figures.
            if (completed != null && completed.Complete && FindingsProvider != null)
                FindingsProvider.Report(_image.InstanceUidForAnnotations.ToString(), completed);
        }

        /// <summary> The annotations of this frame, oldest first. </summary>
        List<Annotation> GetAnnotations()
        {
            List<Annotation> annotations = new List<Annotation>();
            IAnnotationManager manager = AnnotationManager;
            if (manager != null)
            {
                // Null entries from the manager are dropped.
                annotations.AddRange(manager.GetAnnotations(_image, _frameNumber).Where(a => a != null));
            }
            return annotations;
        }

        public Annotation LastAnnotation
        {
            get
            {
                Annotation inProgress = AnnotationInProgress;
                if (inProgress != null)
                {
                    return inProgress;
                }
                // With nothing in progress, the last of the frame's annotations, or null when
                // there are none.
                return GetAnnotations().LastOrDefault();
            }
        }

        public bool HasAnnotations
        {
            // Overlay annotations count as well.
            get { return AnnotationInProgress != null || GetAnnotations().Count > 0 || OverlayViews.Any(o => o.Annotations.Count > 0); }
        }

        public bool HasVoiceAnnotation
        {
            get
            {
                return GetAnnotations().Any(a => a is AnnotationVoice)
                    || OverlayViews.Any(o => o.Annotations.OfType<AnnotationVoice>().Any());
            }
        }

        /// <summary>
        /// The overlays of the image shown on this frame. The list is made once and kept, so
        /// clearing it takes the overlays off this view.
        /// </summary>
        public List<OverlayView> OverlayViews
        {
            get
            {
                if (_overlayViews == null)
                {
                    List<OverlayView> views = new List<OverlayView>();
                    if (_image.Model != null && _image.Model.LoadException == null && _image.Overlays != null)
                    {
                        foreach (Overlay overlay in _image.Overlays)
                        {
                            // Each overlay contributes one view, paired with its frame for this
                            // frame number.
                            views.Add(new OverlayView(overlay, overlay.GetFrame(_frameNumber)));
                        }
                    }
                    _overlayViews = views;
                }
                return _overlayViews;
            }
        }

        public void AddAnnotations(List<Annotation> annotationList)
        {
            IAnnotationManager manager = AnnotationManager;
            if (manager == null || annotationList == null || annotationList.Count == 0)
            {
                return;
            }
            // The frame number and the multi-frame flag go with the list; references are
            // republished afterwards.
            manager.AddAnnotations(annotationList, _image.InstanceUidForAnnotations, _image.SOPClassUid, _frameNumber, IsMultiFrame);
            UpdateAnnotationReferences();
            FireRedraw();
        }

        /// <summary> Takes back the annotation in progress, or else the last one. </summary>
        public bool UndoAnnotation()
        {
            IAnnotationManager manager = AnnotationManager;
            if (manager == null)
            {
                return false;
            }
            Annotation annotation = LastAnnotation;
            // One still being drawn is held only in the active slot (the manager undoes completed ones): dropping it takes it back.
            bool inProgress = annotation != null && annotation == AnnotationInProgress;
            if (inProgress)
                AnnotationInProgress = null;
            // Otherwise the manager undoes the given completed annotation; when nothing is undone
            // there is no redraw.
            bool undone = inProgress || (annotation != null && manager.UndoAnnotation(_image.InstanceUidForAnnotations, _frameNumber, annotation));
            if (undone)
            {
                UpdateAnnotationReferences();
                FireRedraw();
            }
            return undone;
        }

        public bool CanUndoAnnotation()
        {
            IAnnotationManager manager = AnnotationManager;
            return manager != null && (AnnotationInProgress != null || manager.CanUndo(_image.InstanceUidForAnnotations, _frameNumber));
        }

        public bool RedoAnnotation()
        {
            IAnnotationManager manager = AnnotationManager;
            if (manager == null)
            {
                return false;
            }
            // Takes the last entry of the manager's undone list for this frame.
            Annotation annotation = manager.GetUndoneAnntations(_image.InstanceUidForAnnotations, _frameNumber).LastOrDefault();
            bool redone = annotation != null && manager.RedoAnnotation(annotation, _image.InstanceUidForAnnotations, _image.SOPClassUid, _frameNumber, IsMultiFrame);
            if (redone)
            {
                UpdateAnnotationReferences();
                FireRedraw();
            }
            return redone;
        }

        public bool CanRedoAnnotation()
        {
            IAnnotationManager manager = AnnotationManager;
            return manager != null && manager.GetUndoneAnntations(_image.InstanceUidForAnnotations, _frameNumber).Any();
        }

        /// <summary> Erases the annotations of this frame that are not saved yet. </summary>
        public void EraseAnnotations()
        {
            IAnnotationManager manager = AnnotationManager;
            if (manager == null)
            {
                return;
            }
            // The active slot is emptied first, so the annotation in progress goes too.
            manager.SetActiveAnnotation(_image.InstanceUidForAnnotations, _frameNumber, null);
            manager.EraseUnsavedAnnotations(_image.InstanceUidForAnnotations, _frameNumber);
            UpdateAnnotationReferences();
            FireRedraw();
        }

        public List<AnnotationReference> AnnotationReferences
        {
            get
            {
                if (AnnotationReferencesProvider == null)
                {
                    return new List<AnnotationReference>();
                }
                return AnnotationReferencesProvider.GetAllAnnotationReferences() ?? new List<AnnotationReference>();
            }
        }

        /// <summary> Publishes this view's annotations to the references provider. </summary>
        public void UpdateAnnotationReferences()
        {
            IAnnotationReferencesProvider provider = AnnotationReferencesProvider;
            if (provider == null)
            {
                return;
            }
            // The provider is shared between views, so only references pointing to this view are
            // removed; they are then rebuilt from the current annotations.
            List<AnnotationReference> own = provider.GetAllAnnotationReferences()
                .Where(r => r.ImageView == this).ToList();
            if (own.Count > 0)
            {
                provider.RemoveReferences(own);
            }
            List<AnnotationReference> references = GetAnnotations().Select(a => new AnnotationReference(a, this)).ToList();
            if (references.Count > 0)
            {
                provider.AddOrUpdateReferences(references);
            }
        }

        /// <summary> Copies of the annotations other views publish. </summary>
        public List<Annotation> ConvertAnnotationReferencesToAnnotations()
        {
            // Own references are skipped, and each other annotation is passed through Clone.
            return AnnotationReferences.Where(r => r.ImageView != this && r.Annotation != null)
                .Select(r => r.Annotation.Clone()).ToList();
        }

        #endregion

        #region Drawing of overlays

        /// <summary> Draws the calibrated scale when the settings ask for it. </summary>
        public void DrawScale(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null)
        {
            if (SettingsProvider == null || !SettingsProvider.ShowScale)
            {
                return;
            }
            // Created on first use and kept; existing ScaleDrawingProperties are applied at that
            // point.
            if (_scaleOverlay == null)
            {
                _scaleOverlay = new ScaleOverlay();
                if (_scaleDrawingProperties != null)
                {
                    _scaleOverlay.DrawingProperties = _scaleDrawingProperties;
                }
            }
            // A transform from the caller wins over the view's own; once a layout exists, the
            // covered client area is used as the drawing area.
            _scaleOverlay.Draw(graphics, transform ?? _imageToClient, _sourceRect, ClientLocationOr(imageRect), _image, _frameNumber);
        }

        public void DrawFindings(IGraphicsRenderer graphics, Rectangle imageRect, Rectangle clientRect, Matrix transform = null)
        {
            if (FindingsProvider == null)
            {
                return;
            }
            List<string> datasetUIDs = new List<string>();
            datasetUIDs.Add(_image.SOPInstanceUID);
            // Findings are requested for this image's SOP instance UID only.
            FindingsProvider.Draw(graphics, clientRect, ClientLocationOr(imageRect), _sourceRect, datasetUIDs, _frameNumber);
        }

        /// <summary>
        /// Draws the overlay bitmaps and annotations of the frame, then the annotation in progress.
        /// </summary>
        public void DrawOverlays(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null, LabelsPadding labelsPadding = null)
        {
            Rectangle destination = ClientLocationOr(imageRect);
            foreach (OverlayView overlay in OverlayViews)
            {
                if (overlay.Frame != null && overlay.Frame.Bitmap != null)
                {
                    Bitmap bitmap = overlay.Frame.Bitmap;
                    Matrix overlayTransform = (transform ?? _imageToClient).Clone();
                    // The overlay's origin offset is prepended, so bitmap pixels are shifted in
                    // image space before the image transform applies.
                    overlayTransform.Translate(overlay.Frame.Location.X, overlay.Frame.Location.Y);
                    graphics.DrawOverlayImage(new DrawImageParameters(bitmap, destination, new Rectangle(Point.Empty, bitmap.Size),
                        GraphicsUnit.Pixel, overlayTransform, PixelPadding.Empty));
                }
                // Overlay annotations come first, then the frame's own, then the one in progress,
                // so the latest one is drawn on top.
                foreach (Annotation annotation in overlay.Annotations.OfType<Annotation>())
                {
                    annotation.Draw(graphics, transform ?? _imageToClient, _sourceRect, destination, _image, _frameNumber);
                }
            }
            foreach (Annotation annotation in GetAnnotations())
            {
                annotation.Draw(graphics, transform ?? _imageToClient, _sourceRect, destination, _image, _frameNumber);
            }
            Annotation inProgress = AnnotationInProgress;
            if (inProgress != null)
            {
                inProgress.Draw(graphics, transform ?? _imageToClient, _sourceRect, destination, _image, _frameNumber);
            }
        }

        /// <summary> The tomosynthesis navigation marker of multi-frame mammograms. </summary>
        public void DrawSpecializedTools(IGraphicsRenderer graphics, RenderImageParameters renderParams)
        {
            // Only for multi-frame MG images while overlays are shown.
            if (renderParams == null || renderParams.HideOverlays || _image.NumFrames <= 1 || _image.Modality != "MG")
            {
                return;
            }
            if (_tomoNavigationIcon == null)
            {
                // Made once per view.
                _tomoNavigationIcon = new MammoTomosynthesisNavigationIcon(_image);
            }
            _tomoNavigationIcon.Render(graphics, _frameNumber, renderParams.SurfaceRectangle, 1, renderParams.LabelsPadding);
        }

        /// <summary>
        /// Marks where the spine labels of other images lie on this image, when they share its
        /// frame of reference.
        /// </summary>
        public void DrawAnnotationReferences(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null)
        {
            if (HideSpineLabelReferences || _image.Model == null || _image.Model.LoadException != null || !_image.HasImageOrientation)
            {
                return;
            }
            Pen pen = SpineLabelReferencePen ?? Pens.Yellow;
            Brush brush = SpineLabelReferenceBrush ?? Brushes.Yellow;
            Font font = SpineLabelReferenceFont ?? SystemFonts.DefaultFont;
            Matrix toClient = transform ?? _imageToClient;

            // The spine labels of the other images that share this frame of reference, projected
            // onto this image plane. Labels on images parallel to this one are not projected.
            List<ImageDicomFileDocumentViewModel> sources = new List<ImageDicomFileDocumentViewModel>();
            foreach (AnnotationReference reference in AnnotationReferences)
            {
                if (!(reference.Annotation is AnnotationSpineLabel) || reference.ImageView == null || reference.ImageView == this)
                {
                    continue;
                }
                ImageDicomFileDocumentViewModel other = reference.ImageView.DicomImage;
                // Each other image is collected once, and only when it shares this image's frame
                // of reference UID.
                if (other == null || other == _image || sources.Contains(other) || other.FrameOfReferenceUID != _image.FrameOfReferenceUID)
                {
                    continue;
                }
                bool sameSeries = other.Series.UID == _image.Series.UID;
                // An image passes when its own non-matching flag (same series or different series)
                // is on, or when the matching flag is on.
                if (!(sameSeries ? DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries : DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries)
                    && !DisplaySpineLabelReferencesCoplanarMatching)
                {
                    continue;
                }
                sources.Add(other);
            }

            foreach (ImageDicomFileDocumentViewModel other in sources)
            {
                // The image model projects the other image's labels onto this image.
                List<SpineLabelReference> projected = _image.GetSpineLabelReferences(other.SpineLabelReferences);
                if (projected == null)
                {
                    continue;
                }
                foreach (SpineLabelReference label in projected)
                {
                    if (label.PatientPoint == null)
                    {
                        continue;
                    }
                    Point imagePoint = _image.ImagePointProjectionFromPatientPoint(label.PatientPoint);
                    PointF[] points = new PointF[] { imagePoint };
                    toClient.TransformPoints(points);
                    // A circle of radius 3 at the client point, with the text 5 pixels to the
                    // right and 5 up.
                    graphics.DrawCircle(pen, points[0], 3);
                    string text = label.SpineLabelAnnotation != null ? label.SpineLabelAnnotation.GetText() : null;
                    if (!string.IsNullOrEmpty(text))
                    {
                        graphics.DrawString(text, font, brush, new PointF(points[0].X + 5, points[0].Y - 5));
                    }
                }
            }
        }

        Rectangle ClientLocationOr(Rectangle imageRect)
        {
            // Falls back to the caller's rectangle before the first layout.
            return _clientLocation.Width > 0 && _clientLocation.Height > 0 ? _clientLocation : imageRect;
        }

        #endregion

        #region Reset, clone and dispose

        /// <summary>
        /// Back to the image as loaded: reference window/level, no inversion, no filters, zoom to
        /// fit.
        /// </summary>
        public virtual void Reset()
        {
            lock (this)
            {
                _processedData = null;
                _subtracted = _smoothed = _sharpened = _equalized = _localContrastEnhanced = false;
                // The window returns to the saved reference, at least 1 wide.
                _windowCenter = _referenceWindowCenter;
                _windowWidth = Math.Max(1, _referenceWindowWidth);
                _inverted = false;
                _colorMapName = null;
                // ToFit with an unset centre recentres on the next layout.
                _zoomType = ZoomType.ToFit;
                _imageCenterSet = false;
                _needToProcessIntensities = true;
                _needToUpdatePixels = true;
            }
            // Outside the lock; CommitZoom does nothing until a layout has happened.
            CommitZoom();
            FireZoomChanged();
            FireRedraw();
        }

        /// <summary> A new view of the same frame with the same display settings. </summary>
        public DicomImageView Clone()
        {
            // Needs a public subclass constructor taking (image, frame, bool); passing false keeps
            // a failed load from throwing.
            DicomImageView clone = (DicomImageView)Activator.CreateInstance(GetType(), _image, _frameNumber, false);
            clone._windowCenter = _windowCenter;
            clone._windowWidth = _windowWidth;
            clone._windowLevelPending = _windowLevelPending;
            clone._referenceWindowCenter = _referenceWindowCenter;
            clone._referenceWindowWidth = _referenceWindowWidth;
            clone._inverted = _inverted;
            clone._colorMapName = _colorMapName;
            clone._gsdfType = _gsdfType;
            clone._stretch = _stretch;
            clone._zoomType = _zoomType;
            clone._zoomLevel = _zoomLevel;
            clone._zoomCenter = _zoomCenter;
            clone._imageCenter = _imageCenter;
            clone._imageCenterSet = _imageCenterSet;
            clone._sourceRect = _sourceRect;
            // The processed array is shared, not copied; WriteValues allocates a new array each
            // time, so filtering either view leaves the other's data as it was.
            clone._processedData = _processedData;
            clone._subtracted = _subtracted;
            clone._smoothed = _smoothed;
            clone._sharpened = _sharpened;
            clone._equalized = _equalized;
            clone._localContrastEnhanced = _localContrastEnhanced;
            clone.SettingsProvider = SettingsProvider;
            clone.FindingsProvider = FindingsProvider;
            clone.AnnotationReferencesProvider = AnnotationReferencesProvider;
            clone.ScaleDrawingProperties = ScaleDrawingProperties;
            // The clone builds its own LUT on its first draw.
            clone._needToProcessIntensities = true;
            return clone;
        }

        public virtual void Dispose()
        {
            lock (this)
            {
                // A second Dispose returns at once.
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                ReleaseDisplayBuffer();
                _frameData = null;
                _processedData = null;
                _image.PixelDataChanged -= OnPixelDataChanged;
                _image.RemoveView(this);
            }
            lock (_allViews)
            {
                // Removes this view from the registry together with any dead entries.
                _allViews.RemoveAll(w => !w.IsAlive || w.Target == this);
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
