using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Shows one frame of a <see cref="DicomImage"/>. The base class prepares the display data: the
    /// image's source rectangle resampled to the destination size, and a window/level lookup table
    /// from the image's window values. A subclass turns that data into a drawing surface and draws
    /// it, through AllocateResources, FillResourcePixels, PrepareResourceForDrawing and DoDraw.
    /// </summary>
    public abstract class DicomImageView : IDisposable
    {
        #region Types

        /// <summary>
        /// How the source rectangle is resampled to the destination size.
        /// </summary>
        public enum InterpolationType
        {
            NearestNeighbor,
            Bilinear,
            Mitchell
        }

        #endregion Types

        #region Static Fields

        private static int _screenBitsPerPixel = -1;

        /// <summary>
        /// Number of grey levels the LUT maps to: 256, or 236 on an 8-bit display, where the GDI
        /// view leaves the remaining palette entries to the system.
        /// </summary>
        protected static int NumShadesOfGray = 256;

        #endregion Static Fields

        #region Member Data

        private DicomImage _image;
        private int _frameNumber;
        private DicomImage.PixelDataChangedHandler _pixelDataChangedHandler;

        /// <summary>
        /// True when the image could not be loaded and throwException was false: nothing is drawn.
        /// </summary>
        private bool _nullImage;

        /// <summary>
        /// False when the frame stays encoded (JPEG) and is handed to GDI+ to decode, so its pixels
        /// cannot be read or windowed here.
        /// </summary>
        protected bool _allowBitmapManipulation;

        /// <summary>
        /// Maps a stored pixel value (8 or 16 bits, as read from the display data) to a grey level
        /// between 0 and NumShadesOfGray - 1. For colour images it maps the HSV value component.
        /// </summary>
        protected byte[] LUT;

        /// <summary>
        /// Unmanaged copy of the display data rectangle, row after row without padding, in the
        /// image's pixel format.
        /// </summary>
        protected IntPtr _interpolatedImage = IntPtr.Zero;
        private int _interpolatedImageSize;

        protected bool _colorize;
        protected ColorMap[] _colorMap;
        protected ColorMap[] _highlightMap;

        private DisplayImage _displayData;
        private Rectangle _displaySourceRect;
        private Size _displaySize;

        private int _lutCenter;
        private int _lutWidth;
        private int _lutShades;

        #endregion Member Data

        #region Construction

        /// <summary>
        /// Creates a view of one frame of an image.
        /// </summary>
        /// <param name="image">The image shown.</param>
        /// <param name="frameNumber">The 0-based frame shown.</param>
        /// <param name="throwException">If true and the image could not be loaded, a
        /// FileNotFoundException is thrown. Otherwise the view draws nothing.</param>
        protected DicomImageView(DicomImage image, int frameNumber, bool throwException)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            _image = image;
            _frameNumber = frameNumber;

            if (image.ErrorLoadingFile)
            {
                if (throwException)
                    throw new FileNotFoundException("The DICOM image could not be loaded.", image.FileName, image.LoadException);
                _nullImage = true;
            }
            else
            {
                _allowBitmapManipulation = !image.IsJpegCompressed;
            }

            _pixelDataChangedHandler = new DicomImage.PixelDataChangedHandler(OnPixelDataChanged);
            image.AddPixelDataChangedHandler(_pixelDataChangedHandler);
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// True when the primary screen shows 256 colours or fewer.
        /// </summary>
        public static bool Using8BitDisplay
        {
            get
            {
                if (_screenBitsPerPixel < 0)
                    _screenBitsPerPixel = Screen.PrimaryScreen.BitsPerPixel;
                return _screenBitsPerPixel <= 8;
            }
        }

        /// <summary>
        /// The image this view shows.
        /// </summary>
        public DicomImage DicomImage
        {
            get { return _image; }
        }

        #endregion Properties

        #region Drawing

        /// <summary>
        /// Draws the image's source rectangle into destinationRect, windowed with the image's
        /// window center and width.
        /// </summary>
        public void Draw(IGraphicsRenderer renderer, Rectangle destinationRect)
        {
            lock (this)
            {
                if (_nullImage || destinationRect.Width <= 0 || destinationRect.Height <= 0)
                    return;

                if (!LoadDisplayData(destinationRect.Size))
                    return;

                if (_allowBitmapManipulation)
                    BuildLUT();

                bool dataChanged;
                AllocateResources(renderer, _displayData, destinationRect, out dataChanged);
                FillResourcePixels(_displayData);
                PrepareResourceForDrawing(renderer, destinationRect.Size);
                DoDraw(renderer, destinationRect, new Rectangle(Point.Empty, _displayData.DataRect.Size));
                _displayData.InterpolationChanged = false;
            }
        }

        /// <summary>
        /// Creates the drawing surface for the display data. dataChanged tells whether a new
        /// surface was made.
        /// </summary>
        protected abstract void AllocateResources(IGraphicsRenderer g, DisplayImage imageDisplayData, Rectangle destinationRect, out bool dataChanged);

        /// <summary>
        /// Writes the display data, through the LUT, into the drawing surface.
        /// </summary>
        protected abstract void FillResourcePixels(DisplayImage imageDisplayData);

        /// <summary>
        /// Last step before DoDraw, once the surface holds the pixels.
        /// </summary>
        protected abstract void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize);

        /// <summary>
        /// Draws srcRect of the drawing surface into destinationRect.
        /// </summary>
        protected abstract void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle srcRect);

        /// <summary>
        /// Makes the display data for the image's current source rectangle at destinationSize,
        /// unless the data already made still fits. Returns false when the frame has no pixels.
        /// </summary>
        private bool LoadDisplayData(Size destinationSize)
        {
            Size imageSize = new Size(_image.Width, _image.Height);
            if (imageSize.Width <= 0 || imageSize.Height <= 0)
                return false;

            // A source rectangle that is empty or reaches past the image is clipped to it; an empty
            // result shows the whole image.
            Rectangle sourceRect = Rectangle.Intersect(_image.SourceRect, new Rectangle(Point.Empty, imageSize));
            if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
                sourceRect = new Rectangle(Point.Empty, imageSize);

            if (_displayData != null && _displaySourceRect == sourceRect
                && (_displaySize == destinationSize || !_allowBitmapManipulation))
                return true;

            DisplayImage displayData = new DisplayImage();
            displayData.SourceRect = sourceRect;

            if (!_allowBitmapManipulation)
            {
                // The encoded frame is kept whole; the subclass decodes it at the image's size and
                // takes the source rectangle from the decoded bitmap.
                byte[] encoded = _image.GetPixelDataBuffer(_frameNumber, true);
                if (encoded.Length == 0)
                    return false;
                displayData.ImageData = encoded;
                displayData.ImageDataSize = encoded.Length;
                displayData.ImageSize = imageSize;
                displayData.DataRect = new Rectangle(Point.Empty, imageSize);
            }
            else
            {
                if (_image.JPEG2000Compressed)
                    _image.Decompress();

                byte[] pixels = _image.GetPixelDataBuffer(_frameNumber, false);
                if (pixels.Length == 0)
                    return false;

                int bpp = _image.IsColorImage ? 24 : _image.BPP;
                uint bufferSize;
                Interpolator interpolator = Interpolator.GetInterpolator(InterpolationType.Bilinear);
                displayData.ImageData = interpolator.StretchImage(pixels, imageSize, sourceRect,
                    destinationSize, bpp, _image.PixelRepresentation == 1, out bufferSize);
                displayData.ImageDataSize = (int)bufferSize;
                displayData.ImageSize = destinationSize;
                displayData.DataRect = new Rectangle(Point.Empty, destinationSize);
                CopyToInterpolatedImage(displayData, (bpp + 7) / 8);
            }

            displayData.InterpolationChanged = true;
            _displayData = displayData;
            _displaySourceRect = sourceRect;
            _displaySize = destinationSize;
            return true;
        }

        /// <summary>
        /// Copies the data rectangle of the display data into the unmanaged buffer.
        /// </summary>
        private void CopyToInterpolatedImage(DisplayImage displayData, int bytesPerPixel)
        {
            Rectangle dataRect = displayData.DataRect;
            int rowLength = dataRect.Width * bytesPerPixel;
            int size = rowLength * dataRect.Height;

            if (_interpolatedImage != IntPtr.Zero && _interpolatedImageSize != size)
                FreeInterpolatedImage();
            if (_interpolatedImage == IntPtr.Zero)
            {
                _interpolatedImage = Marshal.AllocHGlobal(size);
                _interpolatedImageSize = size;
            }

            int sourceStride = displayData.ImageSize.Width * bytesPerPixel;
            for (int row = 0; row < dataRect.Height; row++)
            {
                Marshal.Copy(displayData.ImageData, (dataRect.Y + row) * sourceStride + dataRect.X * bytesPerPixel,
                    new IntPtr(_interpolatedImage.ToInt64() + (long)row * rowLength), rowLength);
            }
        }

        /// <summary>
        /// Builds the window/level LUT when the image's window, or the number of grey levels, has
        /// changed since the last one.
        /// </summary>
        private void BuildLUT()
        {
            int center = _image.WindowCenter;
            int width = _image.WindowWidth;
            bool color = _image.IsColorImage;
            bool sixteenBit = !color && _image.BPP > 8;
            int lutLength = sixteenBit ? 65536 : 256;

            if (LUT != null && LUT.Length == lutLength && _lutCenter == center && _lutWidth == width
                && _lutShades == NumShadesOfGray)
                return;

            // Colour images window the HSV value only, which keeps its full 0 to 255 range and is
            // not rescaled. Greyscale values go through the modality rescale first, and
            // MONOCHROME1 images show their lowest values as white.
            int maxLevel = color ? 255 : NumShadesOfGray - 1;
            bool signed = !color && _image.PixelRepresentation == 1;
            bool invert = !color && _image.PhotometricInterpretation == "MONOCHROME1";
            double slope = color ? 1.0 : _image.Slope;
            double intercept = color ? 0.0 : _image.Intercept;

            byte[] lut = new byte[lutLength];
            for (int i = 0; i < lutLength; i++)
            {
                int stored = i;
                if (signed)
                    stored = sixteenBit ? (int)(short)i : (int)(sbyte)i;
                // Linear window function of DICOM PS3.3 C.11.2.1.2.
                double level = Meltavex.Common.DicomImaging.Imaging.Filters.WindowLevelFilter.Window(stored * slope + intercept, center, width, 0, maxLevel);

                if (invert)
                    level = maxLevel - level;
                lut[i] = (byte)Math.Round(level);
            }

            LUT = lut;
            _lutCenter = center;
            _lutWidth = width;
            _lutShades = NumShadesOfGray;
        }

        private void OnPixelDataChanged(DicomImage sender, int frame, bool justAppendedCompressedData)
        {
            // -1 means every frame; the display data is made again at the next Draw.
            if (frame == -1 || frame == _frameNumber)
            {
                lock (this)
                {
                    _displayData = null;
                }
            }
        }

        #endregion Drawing

        #region Cleanup

        /// <summary>
        /// Releases the display data. A subclass releases its drawing surface here too.
        /// </summary>
        protected virtual void DisposeDisplayData()
        {
            lock (this)
            {
                _displayData = null;
                FreeInterpolatedImage();
            }
        }

        private void FreeInterpolatedImage()
        {
            if (_interpolatedImage != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_interpolatedImage);
                _interpolatedImage = IntPtr.Zero;
                _interpolatedImageSize = 0;
            }
        }

        /// <summary>
        /// Releases the display data and detaches the view from its image, so the image can be
        /// closed once no view uses it.
        /// </summary>
        public virtual void Dispose()
        {
            lock (this)
            {
                DisposeDisplayData();
                LUT = null;
                if (_pixelDataChangedHandler != null)
                {
                    _image.RemovePixelDataChangedHandler(_pixelDataChangedHandler);
                    _pixelDataChangedHandler = null;
                }
                _image.UnregisterView(this);
            }
        }

        #endregion Cleanup
    }
}
