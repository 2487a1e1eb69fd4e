/*
 * Wraps one GDI+ Bitmap held in a private field and exposes most of the Image and Bitmap API by
 * forwarding each call to that field. The constructors pass their arguments straight to a Bitmap
 * constructor. The static factories first load through Image or Bitmap, then copy the result into
 * a new Bitmap through the Image-taking constructor. Pixel access, frame selection, property items
 * and saving all act on the same field, so state such as the active frame or a pixel lock carries
 * over between calls. Implicit conversions hand out that field itself, so an instance can be
 * passed wherever a Bitmap or Image is expected.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Meltavex.Common.DicomImaging.Imaging
{
    public sealed class DicomImage : ICloneable
    {
        /// <summary>
        /// The single wrapped bitmap. Only the private constructor leaves it null, which is why
        /// both implicit conversions test it before returning it.
        /// </summary>
        private Bitmap image = null;

        /// <summary>
        /// Leaves the bitmap field null.
        /// </summary>
        private DicomImage() { }

        public DicomImage(Image original)
        {
            // new Bitmap(Image) draws the original into a fresh bitmap, so later changes to
            // original do not reach this wrapper.
            image = new Bitmap(original);
        }

        public DicomImage(Stream stream)
        {
            image = new Bitmap(stream);
        }

        public DicomImage(string filename)
        {
            image = new Bitmap(filename);
        }

        public DicomImage(Image original, Size newSize)
        {
            image = new Bitmap(original, newSize);
        }

        public DicomImage(int width, int height)
        {
            image = new Bitmap(width, height);
        }

        public DicomImage(Stream stream, bool useIcm)
        {
            image = new Bitmap(stream, useIcm);
        }

        public DicomImage(string filename, bool useIcm)
        {
            image = new Bitmap(filename, useIcm);
        }

        public DicomImage(Type type, string resource)
        {
            image = new Bitmap(type, resource);
        }

        public DicomImage(Image original, int width, int height)
        {
            image = new Bitmap(original, width, height);
        }

        public DicomImage(int width, int height, Graphics g)
        {
            image = new Bitmap(width, height, g);
        }

        public DicomImage(int width, int height, PixelFormat format)
        {
            image = new Bitmap(width, height, format);
        }

        /// <summary>
        /// GDI+ uses the memory at scan0 directly instead of copying it, so that buffer must stay
        /// valid and must not move while this bitmap is in use. stride is bytes per row: 100 pixels
        /// in Format24bppRgb take 300 bytes, which is already a multiple of four as GDI+ expects.
        /// </summary>
        public DicomImage(int width, int height, int stride, PixelFormat format, IntPtr scan0)
        {
            image = new Bitmap(width, height, stride, format, scan0);
        }

        public int Flags
        {
            get { return image.Flags; }
        }

        public Guid[] FrameDimensionsList
        {
            get { return image.FrameDimensionsList; }
        }

        public int Height
        {
            get { return image.Height; }
        }

        public float HorizontalResolution
        {
            get { return image.HorizontalResolution; }
        }

        /// <summary>
        /// Image.Palette returns a copy, so editing its entries changes nothing until the edited
        /// palette is assigned back through this setter.
        /// </summary>
        public ColorPalette Palette
        {
            get { return image.Palette; }
            set { image.Palette = value; }
        }

        public SizeF PhysicalDimension
        {
            get { return image.PhysicalDimension; }
        }

        public PixelFormat PixelFormat
        {
            get { return image.PixelFormat; }
        }

        public int[] PropertyIdList
        {
            get { return image.PropertyIdList; }
        }

        public PropertyItem[] PropertyItems
        {
            get { return image.PropertyItems; }
        }

        public ImageFormat RawFormat
        {
            get { return image.RawFormat; }
        }

        public Size Size
        {
            get { return image.Size; }
        }

        /// <summary>
        /// Stored on the wrapped bitmap, so the value is still there on the object that the
        /// implicit conversions return.
        /// </summary>
        public object Tag
        {
            get { return image.Tag; }
            set { image.Tag = value; }
        }

        public float VerticalResolution
        {
            get { return image.VerticalResolution; }
        }

        public int Width
        {
            get { return image.Width; }
        }

        #region Static Methods

        /// <summary>
        /// The decoded image is copied into a new Bitmap by the Image constructor, so the returned
        /// wrapper never holds the object that Image.FromFile produced.
        /// </summary>
        public static DicomImage FromFile(string filename)
        {
            return new DicomImage(Image.FromFile(filename));
        }

        public static DicomImage FromFile(string filename, bool useEmbeddedColorManagement)
        {
            return new DicomImage(Image.FromFile(filename, useEmbeddedColorManagement));
        }

        public static DicomImage FromHbitmap(IntPtr hbitmap)
        {
            // Image.FromHbitmap copies the GDI bitmap, so the caller still owns hbitmap and must
            // release it.
            return new DicomImage((Image)Image.FromHbitmap(hbitmap));
        }

        public static DicomImage FromHbitmap(IntPtr hbitmap, IntPtr hpalette)
        {
            return new DicomImage((Image)Image.FromHbitmap(hbitmap, hpalette));
        }

        public static DicomImage FromStream(Stream stream)
        {
            return new DicomImage(Image.FromStream(stream));
        }

        public static DicomImage FromStream(Stream stream, bool useEmbeddedColorManagement)
        {
            return new DicomImage(Image.FromStream(stream, useEmbeddedColorManagement));
        }

        public static DicomImage FromStream(Stream stream, bool useEmbeddedColorManagement, bool validateImageData)
        {
            return new DicomImage(Image.FromStream(stream, useEmbeddedColorManagement, validateImageData));
        }

        #endregion

        /// <summary>
        /// pageUnit is passed by reference because GDI+ writes back the unit in which the returned
        /// rectangle is measured.
        /// </summary>
        public RectangleF GetBounds(ref GraphicsUnit pageUnit)
        {
            return image.GetBounds(ref pageUnit);
        }

        public EncoderParameters GetEncoderParameterList(Guid encoder)
        {
            return image.GetEncoderParameterList(encoder);
        }

        public int GetFrameCount(FrameDimension dimension)
        {
            return image.GetFrameCount(dimension);
        }

        public static int GetPixelFormatSize(PixelFormat pixfmt)
        {
            return Image.GetPixelFormatSize(pixfmt);
        }

        public PropertyItem GetPropertyItem(int propid)
        {
            return image.GetPropertyItem(propid);
        }

        /// <summary>
        /// The thumbnail Image is copied again into a new Bitmap, so the result is an independent
        /// wrapper, just as with the factories.
        /// </summary>
        public DicomImage GetThumbnailImage(int thumbWidth, int thumbHeight, Image.GetThumbnailImageAbort callback, IntPtr callbackData)
        {
            return new DicomImage(image.GetThumbnailImage(thumbWidth, thumbHeight, callback, callbackData));
        }

        public static bool IsAlphaPixelFormat(PixelFormat pixfmt)
        {
            return Image.IsAlphaPixelFormat(pixfmt);
        }

        public static bool IsCanonicalPixelFormat(PixelFormat pixfmt)
        {
            return Image.IsCanonicalPixelFormat(pixfmt);
        }

        public static bool IsExtendedPixelFormat(PixelFormat pixfmt)
        {
            return Image.IsExtendedPixelFormat(pixfmt);
        }

        public void RemovePropertyItem(int propid)
        {
            image.RemovePropertyItem(propid);
        }

        public void RotateFlip(RotateFlipType rotateFlipType)
        {
            image.RotateFlip(rotateFlipType);
        }

        public void Save(string filename)
        {
            image.Save(filename);
        } 

        public void Save(Stream stream, ImageFormat format)
        {
            image.Save(stream, format);
        }

        public void Save(string filename, ImageFormat format)
        {
            image.Save(filename, format);
        }

        public void Save(Stream stream, ImageCodecInfo encoder, EncoderParameters encoderParams)
        {
            image.Save(stream, encoder, encoderParams);
        }

        public void Save(string filename, ImageCodecInfo encoder, EncoderParameters encoderParams)
        {
            image.Save(filename, encoder, encoderParams);
        }

        /// <summary>
        /// Appends a frame to the file or stream opened by an earlier Save call that used
        /// multi-frame encoder parameters, so it must come after that Save.
        /// </summary>
        public void SaveAdd(EncoderParameters encoderParams)
        {
            image.SaveAdd(encoderParams);
        }

        /// <summary>
        /// The parameter shadows the field, hence this.image. The argument's image is added as the
        /// next frame of the earlier multi-frame Save.
        /// </summary>
        public void SaveAdd(Image image, EncoderParameters encoderParams)
        {
            this.image.SaveAdd(image, encoderParams);
        }

        /// <summary>
        /// The frame index is zero-based, up to GetFrameCount(dimension) minus one. Later pixel
        /// reads and saves act on whichever frame was selected last.
        /// </summary>
        public int SelectActiveFrame(FrameDimension dimension, int frameIndex)
        {
            return image.SelectActiveFrame(dimension, frameIndex);
        }

        public void SetPropertyItem(PropertyItem propitem) 
        {
            image.SetPropertyItem(propitem);
        }

        /// <summary>
        /// Passes the wrapped bitmap through the Image constructor, which draws a new Bitmap, so
        /// the clone does not share pixels with this instance.
        /// </summary>
        public DicomImage Clone()
        {
            return new DicomImage((Image)image);
        }

        public DicomImage Clone(Rectangle rect, PixelFormat format)
        {
            // Bitmap.Clone crops to rect in the requested format, and the result is then copied
            // once more into the new wrapper's own Bitmap.
            return new DicomImage((Image)image.Clone(rect, format));
        }

        public DicomImage Clone(RectangleF rect, PixelFormat format)
        {
            return new DicomImage((Image)image.Clone(rect, format));
        }

        public static DicomImage FromHicon(IntPtr hicon)
        {
            return new DicomImage((Image)Bitmap.FromHicon(hicon));
        }

        public static DicomImage FromResource(IntPtr hinstance, string bitmapName)
        {
            return new DicomImage((Image)Bitmap.FromResource(hinstance, bitmapName));
        }

        /// <summary>
        /// Each call creates a new GDI handle that the caller must free, with DeleteObject for
        /// bitmaps and DestroyIcon for icons.
        /// </summary>
        public IntPtr GetHbitmap()
        {
            return image.GetHbitmap();
        }

        public IntPtr GetHbitmap(Color background)
        {
            return image.GetHbitmap(background);
        }

        public IntPtr GetHicon()
        {
            return image.GetHicon();
        }

        /// <summary>
        /// x and y must lie in 0..Width-1 and 0..Height-1, or GDI+ throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return image.GetPixel(x, y);
        }

        /// <summary>
        /// Each LockBits must be matched by UnlockBits with the returned BitmapData before the
        /// bitmap is drawn, saved or locked again.
        /// </summary>
        public BitmapData LockBits(Rectangle rect, ImageLockMode flags, PixelFormat format)
        {
            return image.LockBits(rect, flags, format);
        }

        public BitmapData LockBits(Rectangle rect, ImageLockMode flags, PixelFormat format, BitmapData bitmapData)
        {
            return image.LockBits(rect, flags, format, bitmapData);
        }

        public void MakeTransparent()
        {
            image.MakeTransparent();
        }

        public void MakeTransparent(Color transparentColor)
        {
            image.MakeTransparent(transparentColor);
        }

        public void SetPixel(int x, int y, Color color)
        {
            image.SetPixel(x, y, color);
        }

        /// <summary>
        /// Changes only the stored DPI. Width and Height in pixels stay the same, while
        /// PhysicalDimension and GetBounds in physical units change.
        /// </summary>
        public void SetResolution(float xDpi, float yDpi)
        {
            image.SetResolution(xDpi, yDpi);
        }

        public void UnlockBits(BitmapData bitmapdata)
        {
            image.UnlockBits(bitmapdata);
        }

        /// <summary>
        /// Returns the wrapped bitmap itself, not a copy, so edits or disposal through the result
        /// affect this wrapper too. A null wrapper or an unset field yields null.
        /// </summary>
        public static implicit operator Bitmap(DicomImage image)
        {
            if (image == null || image.image == null)
                return null;
            return image.image;
        }

        public static implicit operator Image(DicomImage image)
        {
            if (image == null || image.image == null)
                return null;
            return image.image;
        }

        #region ICloneable Members

        /// <summary>
        /// Satisfies ICloneable through the typed Clone, so callers that hold only the interface
        /// also get an independent bitmap copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
