/*
 * A DICOM image view that renders through a graphics provider's 2D textures rather than bitmaps.
 * The constructor picks the shared provider, lifts the interpolation cap and builds a tabar
 * filter. PreloadDisplayData fetches changed display data, sizes the textures to the data
 * rectangle in AllocateResources, and copies pixels in through CopyPixelData, after which the
 * view's display data is released. DoDraw passes the textures to the renderer with one color map,
 * taken from a settings colormap, a highlight map or a GSDF table built once by the static
 * constructor. A reference view for subtraction can be attached, and it is preloaded when this
 * view loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Graphics;
using System.Linq;
using Meltavex.Pacs.Documents;
using System.Diagnostics;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class GCDicomImageView : DicomImageView
    {
        /// <summary>
        /// P/Invoke binding to the Win32 RtlMoveMemory routine, which copies length bytes from src
        /// to dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);

        /// <summary>
        /// Textures holding the pixels, created in a set of three by AllocateResources; null before
        /// allocation and after DisposeTexture.
        /// </summary>
        private IEnumerable<ITexture2D> _displayTexture;
        /// <summary>
        /// Size and format the textures were created with; AllocateResources compares its size with
        /// each new data rectangle to decide whether to rebuild.
        /// </summary>
        private PixelRegion _pixelRegion;
        private IGraphicsProvider _graphics;
        private PixelType _format;
        /// <summary>
        /// Static tables indexed by the GSDF type and shared by every instance; filled once by
        /// CreateLUTs.
        /// </summary>
        private static ColorMap[][] _colorMaps;
        private TabarFilter _tabarFilter;
        /// <summary>
        /// View recorded by Subtract; the base class is not told about it here.
        /// </summary>
        private GCDicomImageView _subtractReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="GCDicomImageView">GCDicomImageView</see> class.
        /// </summary>
        /// <param name="image">image document view-model</param>
        /// <param name="frameNumber"></param>
        /// <param name="throwException">If true and the image cannot be found when attempting to retrieve it, a FileNotFoundException is thrown.  Otherwise a null image is displayed without exception.</param>
        public GCDicomImageView(ImageDicomFileDocumentViewModel image, int frameNumber, bool throwException)
            : base(image, frameNumber, throwException)
		{
            // When the image has more than one frame, DoDecompression is switched off for this
            // view.
            if (DicomImage.Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames > 1)
            {
                DoDecompression = false;
            }
            _graphics = GraphicsCoreRenderer.GraphicsProvider;

            //To keep bitmap manipulation fast, we need to set the max display texture size to a humongously large number, so we don't have to do any bicubic interpolation.
            this.UpdateMaxInterpolationSize(new Size(Int32.MaxValue, Int32.MaxValue), new Size(0, 0));

            // The filter is sized to the full image and receives its laterality and view position;
            // the TabarFilter property exposes it only when the settings enable it.
            _tabarFilter = new TabarFilter(_graphics, new Size(image.Width, image.Height), this.GetResource, image.ImageLaterality, image.ViewPosition);
        }

        /// <summary>
        /// Initializes static members of the <see cref="GCDicomImageView"/> class. 
        /// </summary>
        static GCDicomImageView()
        {
            CreateLUTs();
        }

        public override TabarFilter TabarFilter
        {
            get
            {
                // Callers get null when there is no settings provider or the filter is disabled,
                // so they must handle null.
                TabarFilter key = null;
                if (SettingsProvider != null && SettingsProvider.IsTabarFilterEnabled)
                {
                    key = _tabarFilter;
                }
                return key;
            }
        }

        protected override bool DisplaySurfaceLoaded
        {
            get
            {
                // An allocated but empty texture set still counts as not loaded.
                return _displayTexture != null && _displayTexture.Count() > 0;
            }
        }

        public override void LoadDisplayData()
        {
            base.LoadDisplayData();            
            // The reference is preloaded only when it has no textures yet, so a loaded reference
            // is not refilled on every load.
            if (_subtractReference != null && _subtractReference._displayTexture == null)
            {
                _subtractReference.PreloadDisplayData();
            }
        }

        public override void PreloadDisplayData()
        {
            // We don't want to preload if the image failed to load
            if (DicomImage.Model.LoadException != null)
            {
                return;
            }

            // This lock is also taken by Dispose, DisposeDisplayData and DisposeTexture, so
            // textures cannot be freed while they are being filled.
            lock (this)
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                Rectangle dataRect = new Rectangle(0, 0, DicomImage.Width, DicomImage.Height);
                // The data rectangle is clamped to the interpolation cap. The constructor set that
                // cap to Int32.MaxValue, so a 3328x4096 image normally keeps its full rectangle.
                if (DicomImage.Width > _maxInterpolationSize.Width || DicomImage.Height > _maxInterpolationSize.Height)
                {
                    dataRect = new Rectangle(new Point(0, 0), _maxInterpolationSize);
                }
                // The last argument asks for data even when nothing changed, whenever no texture
                // surface is loaded yet.
                DisplayImage imageDisplayData = GetDisplayImageDataIfChanged(SourceRect, dataRect, !DisplaySurfaceLoaded);
                if (imageDisplayData.ImageData != null)
                {
                    bool dataChanged = false;
                    // Textures may be rebuilt here. dataChanged marks that their contents are
                    // stale and must be refilled below.
                    AllocateResources(null, imageDisplayData, out dataChanged);
                    if (dataChanged)
                    {
                        _needToUpdatePixels = true;
                    }
                }
                // Pixels are copied only when flagged and when textures exist; with bitmap
                // manipulation off, no textures are created and the flag stays set.
                if (_needToUpdatePixels && _displayTexture != null)
                {
                    FillResourcePixels(imageDisplayData);
                    _needToUpdatePixels = false;
                }

                // Both flags are cleared after the update so the next call does not treat the same
                // render geometry as changed.
                _renderRectSizeChanged = _renderCenterChanged = false;
                PrepareResourceForDrawing(null, dataRect.Size);
                stopwatch.Stop();
            }
        }

        public override void Dispose()
        {
            lock(this)
            {
                // Textures are released before base disposal, inside the same lock.
                DisposeDisplayData();
                base.Dispose();
            }
        }

        public override void Subtract(IDicomImageView reference)
        {
            // Must be same width, height, and bpp
            if (reference.DicomImage.Width == this.DicomImage.Width &&
                reference.DicomImage.Height == this.DicomImage.Height &&
                reference.DicomImage.BPP == this.DicomImage.BPP)
            {
                GCDicomImageView newImage = reference as GCDicomImageView;
                if (newImage != null)
                {
                    _subtractReference = newImage;
                }
            }
        }

        public GCDicomImageView SubtractReference
        {
            get { return _subtractReference; }
        }

        public IEnumerable<ITexture2D> DisplayTexture
        {
            get
            {
                return _displayTexture;
            }
        }

        public override void Reset()
        {
            // The reference is dropped before the base reset, so a reset view does not subtract.
            _subtractReference = null;
            base.Reset();
        }

        private void OnDeviceLost(object o, EventArgs e)
        {
            // Once the field is null, the next preload reports no surface, and both fetches the
            // data and rebuilds the textures.
            DisposeTexture();
        }

        Bitmap GetResource(string resourceName)
        {
            return Bitmaps.GetBitmap(resourceName);
        }
        
        /// <summary>
        /// Allocate display surface.
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="imageDisplayData"></param>
        /// <param name="dataChanged"></param>
        protected override void AllocateResources(IGraphicsRenderer renderer, DisplayImage imageDisplayData, out bool dataChanged)
        {
            dataChanged = false;
            // A texture set of the same size is reused, even when the pixel format chosen below
            // would now differ.
            if (_displayTexture == null || _pixelRegion.Width != imageDisplayData.DataRect.Width || _pixelRegion.Height != imageDisplayData.DataRect.Height)
            {
                if (_displayTexture != null)
                {
                    DisposeTexture();
                }
                // Color images get ARGB, grayscale with more than 8 bits allocated gets Float, and
                // everything else gets UnsignedByte.
                _format = PixelType.Float;
                if (DicomImage.IsColorImage)
                {
                    _format = PixelType.ARGB;
                }
                else if( this.DicomImage.Model.GetIOD<ImagePixelModuleIOD>().BitsAllocated > 8 )
                {
                    _format = PixelType.Float;
                }
                else
                {
                    _format = PixelType.UnsignedByte;
                }
                // When manipulation is not allowed, no textures are created, yet dataChanged is
                // still set.
                if (_allowBitmapManipulation)
                {
                    _pixelRegion = new PixelRegion(imageDisplayData.DataRect.Width, imageDisplayData.DataRect.Height, _format);
                    // Three textures are made from the same region description, and CopyPixelData
                    // fills each one.
                    _displayTexture = _graphics.CreateTextures2D(_pixelRegion, 3);
                }

                dataChanged = true;
            }
        }

        /// <summary>
        /// Fills the display textures with image pixels.
        /// </summary>
        protected override void FillResourcePixels(DisplayImage imageDisplayData)
        {
            // The copy must happen before DeallocateDisplayData, which frees the source buffer;
            // afterwards the textures are the only copy of the pixels.
            CopyPixelData(imageDisplayData, _displayTexture);
            // Don't hold onto the data any longer than we have to
            DeallocateDisplayData();
        }

        protected override void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize)
        {
            // Nothing to do
        }
       
        protected override void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle sourceRect, Matrix renderTransform)
        {
            bool doColorize = false;
            ColorMap[] colorMap = null;
            if(SettingsProvider != null)
            {
                doColorize = SettingsProvider.ShouldColorize(!String.IsNullOrWhiteSpace(_colorMapName));
                colorMap = SettingsProvider.GetColorMap(_colorMapName);
            }
            // The texture set, both rectangles, the transform and the view's pixel padding go to
            // the renderer in one parameter object.
            DrawImageParameters imageParameters =
            new DrawImageParameters(_displayTexture, destinationRect, sourceRect, GraphicsUnit.Pixel, renderTransform, this.PixelPadding, null);
            // Order of choice: a settings colormap when colorization applies, then the highlight
            // map, then the GSDF table.
            if(doColorize && colorMap != null)
            {
                imageParameters.ColorMap = colorMap;
            }
            else if (_highlightMap != null)
            {
                imageParameters.ColorMap = _highlightMap;
            }
            else
            {
                // GetActiveLUT returns null when GSDF is off, so the image is drawn without a
                // color map.
                imageParameters.ColorMap = GetActiveLUT();
            }
            renderer.DrawImage(imageParameters);
        }

        protected override void DisposeDisplayData()
        {
            lock(this)
            {
                DisposeTexture();

                base.DisposeDisplayData();
            }
        }

        /// <summary>
        /// Disposes the texture.
        /// </summary>
        public void DisposeTexture()
        {
            lock (this)
            {
                if (_displayTexture != null)
                {
                    foreach (ITexture2D texture in _displayTexture)
                    {
                        texture.Dispose();
                    }
                    // Nulling the field makes DisplaySurfaceLoaded false and forces
                    // AllocateResources to rebuild.
                    _displayTexture = null;
                }
            }
        }

        /// <summary>
        /// Copies the pixel data into the textures.
        /// </summary>
        /// <param name="imageDisplayData"></param>
        /// <param name="texture"></param>
        private void CopyPixelData(DisplayImage imageDisplayData, IEnumerable<ITexture2D> texture)
        {
            if (_allowBitmapManipulation)
            {
                byte[] pixelData = imageDisplayData.ImageData;
                try
                {
                    using (MemoryStream stream = new MemoryStream(pixelData))
                    {
                        // Source type: color gives ARGB, 8 bits allocated gives UnsignedByte,
                        // PixelRepresentation 0 gives Float, and any other value gives
                        // UnsignedShort.
                        PixelType sourceType = PixelType.UnsignedByte;
                        if (DicomImage.IsColorImage)
                        {
                            sourceType = PixelType.ARGB;
                        }
                        else if (DicomImage.Model.GetIOD<ImagePixelModuleIOD>().BitsAllocated == 8)
                        {
                            sourceType = PixelType.UnsignedByte;
                        }
                        else if (PixelRepresentation == 0)
                        {
                            sourceType = PixelType.Float;
                        }
                        else
                        {
                            sourceType = PixelType.UnsignedShort;
                        }
                        // The stream is read as a DataRect-sized grid of sourceType pixels.
                        PixelStream sourceData = new PixelStream(stream, imageDisplayData.DataRect.Width, imageDisplayData.DataRect.Height, sourceType);
                        foreach (ITexture2D textureLevel in texture)
                        {
                            // Each texture is locked for writing and unlocked in finally, so a
                            // failed fill does not leave it locked.
                            var destData = textureLevel.LockForWriting();
                            try
                            {
                                sourceData.Fill(destData);
                            }
                            finally
                            {
                                textureLevel.UnlockAll();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Before rethrowing, the exception is tagged with which input was null; the
                    // bare throw keeps the original stack trace.
                    if (texture == null)
                    {
                        ex.Data["NullTexture"] = "texture is null";
                    }
                    if (pixelData == null)
                    {
                        ex.Data["NullPixelData"] = "pixelData is null";
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates color Look-Up Tables (LUTs)
        /// </summary>
        private static void CreateLUTs()
        {
            try
            {
                // One table is built for each of the three GSDF lookup arrays in the base class.
                _colorMaps = new ColorMap[3][];

                // Any exception is swallowed by the empty catch, so tables not yet built stay
                // null.
                for (byte i = 0; i < 3; i++)
                {
                    byte[] LUT = DicomImageView.GSDF_LUTs[i];
                    _colorMaps[i] = new ColorMap[LUT.Length];
                    for (int j = 0; j < LUT.Length; j++)
                    {
                        _colorMaps[i][j] = new ColorMap();
                        // Each entry maps gray level j to the table value. For j = 100 it maps
                        // (100,100,100) to (LUT[100], LUT[100], LUT[100]).
                        _colorMaps[i][j].OldColor = Color.FromArgb(j, j, j);
                        _colorMaps[i][j].NewColor = Color.FromArgb(LUT[j], LUT[j], LUT[j]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Determine if GSDF is enabled, and which GSDF LUT should be used
        /// </summary>
        /// <returns></returns>
        private ColorMap[] GetActiveLUT()
        {
            if (this.UseGSDF)
            {
                // The GSDF type is cast to a table index, 0 to 2.
                return _colorMaps[(int)_gsdfType];
            }
            return null;
        }
    }
}
