/*
 * Renders a DICOM image view onto a window surface through a hardware graphics provider that is
 * chosen once per process from a machine setting. The same object is the IGraphicsRenderer that
 * receives image, line, text and shape calls. RenderDocumentImage locks the view, fetches a
 * renderer for the surface, runs RenderData between BeginScene and EndScene, and presents the
 * frame; if that fails it logs once and paints a red message with GDI+ instead. RenderData works
 * out the window slope and intercept and stores them in Slope and Intercept, which DrawImage
 * reads. It then draws the image or a subtraction, the filter, zoom map, overlays and cursor, and
 * finally the magnifier, which re-enters RenderData into an offscreen texture. Shapes become
 * vertex lists, thick lines become quads, and curves become flattened GDI+ paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Meltavex.Common.Configuration;
using System.Windows.Forms;
using Meltavex.PACS.Services;
using Meltavex.PACS.Graphics;
using Matrix = Meltavex.PACS.Graphics.Matrix;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Each instance keeps per-surface state: the last colour map and its texture, the magnifier
    /// texture, and the last slope and intercept. The graphics provider is static and shared by
    /// every instance. The IGraphicsRenderer methods need _renderer, which InitializeGraphics sets,
    /// so they only work during or after a RenderDocumentImage call.
    /// </summary>
    public class GraphicsCoreRenderer : IGraphicsRenderer, IDisposable
    {
        /// <summary>
        /// Set once by the static constructor; every instance gets its renderers from this
        /// provider.
        /// </summary>
        public static IGraphicsProvider GraphicsProvider;
        /// <summary>
        /// Replaced on each RenderDocumentImage call by the provider's renderer for the current
        /// surface handle, and null until the first render.
        /// </summary>
        IRenderer _renderer;
        /// <summary>
        /// Stops repeated error logging: it is set after one failure is logged and cleared after
        /// the next successful present, so a run of failing frames produces a single log entry.
        /// </summary>
        bool _renderErrorLogged;
        /// <summary>
        /// Used only for the error message drawn with GDI+; it is 6 larger than the default control
        /// font.
        /// </summary>
        Font _errorFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 6);
        /// <summary>
        /// Offscreen target for the magnifier, kept across frames and rebuilt only when the magnify
        /// window size changes.
        /// </summary>
        ITexture2D _magTexture;
        /// <summary>
        /// Count of successful renders across all instances; it is written into the error log to
        /// show how many frames succeeded before a failure.
        /// </summary>
        static int DrawnImages;

        /// <summary>
        /// Runs once before first use, so the provider choice stays fixed for the life of the
        /// process. The setting is matched by substring after upper-casing. A missing value falls
        /// back to the DirectX text, a value such as "directx9" also selects DirectX 9, and any
        /// other value selects the OpenGL 2 provider.
        /// </summary>
        static GraphicsCoreRenderer()
        {
            var machineSettings = new ApplicationSettings().Machine;
            var preferredProvider = machineSettings.GetString("Advanced Graphics Renderer", "DirectX");
            if (preferredProvider.ToUpper().Contains("DIRECTX"))
            {
                GraphicsProvider = new Meltavex.PACS.Graphics.DirectX9.GraphicsProvider(false);
            }
            else
            {
                GraphicsProvider = new Meltavex.PACS.Graphics.OpenGL2.GraphicsProvider(false);
            }
        }

        /// <summary>
        /// The renderer stays null here; InitializeGraphics sets it at the start of each render.
        /// </summary>
        public GraphicsCoreRenderer()
        {
            _renderer = null;
        }

        /// <summary>
        /// Window slope and intercept from the most recent RenderData call; DrawImage passes them
        /// to DrawTexture for texture images.
        /// </summary>
        public float Slope { get; set; }
        public float Intercept { get; set; }

        /// <summary>
        /// Always false; the provider presents the frame directly to the surface handle.
        /// </summary>
        public bool CanUseDoubleBuffer
        {
            get { return false; }
        }

        /// <summary>
        /// Does nothing when the parameters or their ImageView are null. The lock serialises
        /// renders that share one view, because rendering writes view state such as GSDF and the
        /// preloaded display data.
        /// </summary>
        public void RenderDocumentImage(System.Drawing.Graphics graphics, RenderImageParameters renderParams, bool sizeChanged)
        {            
            if (renderParams != null && renderParams.ImageView != null)
            {   
                try
                {
                    lock (renderParams.ImageView)
                    {
                        // Set on every frame, before RenderData reads the view's window values.
                        renderParams.ImageView.GSDF = GSDFType.Emissive;
                        // Fetches the renderer for this surface and refreshes DPI, ScreenSize and
                        // the view's maximum interpolation size. This must come first because
                        // every later call uses _renderer.
                        InitializeGraphics(renderParams.SurfaceHandle, renderParams.SurfaceRectangle, graphics, renderParams.ImageView, sizeChanged);
                        _renderer.BeginScene();
                        // EndScene runs in finally, so the scene is closed even when drawing
                        // throws. Present is then skipped and the catch below paints the error
                        // instead.
                        try
                        {
                            RenderData(_renderer, renderParams);
                        }
                        finally
                        {
                            _renderer.EndScene();
                        }
                        _renderer.GraphicsProvider.Present(renderParams.SurfaceHandle);
                        // A successful frame re-arms logging, so the next failure is recorded
                        // again.
                        _renderErrorLogged = false;
                    }
                    // Counted outside the lock, only after a successful present.
                    DrawnImages++;
                }
                catch (Exception ex)
                {
                    // NotSupportedException messages are shown verbatim and are never logged;
                    // GetHdc and ReleaseHdc throw this type. Every other exception shows the
                    // generic resource string and is logged only once per run of failures.
                    String errMsg = Resources.Strings.ErrorDrawingImage;
                    if (ex is NotSupportedException)
                    {                        
                        errMsg = ex.Message;
                    }
                    else if (!_renderErrorLogged)
                    {
                        // These reads need ImageView.DicomImage and its patient, study and series
                        // to be non-null; they identify the failing image in the log context.
                        var pd = renderParams.ImageView.DicomImage.Patient;
                        var sd = renderParams.ImageView.DicomImage.Study;
                        var se = renderParams.ImageView.DicomImage.Series;
                        var datasetContext = new DatasetContext
                        {
                            PatientID = pd.ID,
                            Accession = sd.AccessionNumber,
                            Modality = se.Modality,
                            InstanceNumber = renderParams.ImageView.DicomImage.InstanceNumber
                        };
                        // Example: errMsg "Error", a surface {X=0,Y=0,Width=800,Height=600} and 42
                        // earlier frames give "Error ClientRect:{X=0,Y=0,Width=800,Height=600};
                        // DrawnImages = 42;".
                        var additionalInfo = String.Format("{0} ClientRect:{1}; DrawnImages = {2};",
                                                           errMsg,
                                                           renderParams.SurfaceRectangle,
                                                           DrawnImages.ToString());
                        Meltavex.Instrumentation.Logging.Default.Error(additionalInfo, ex, datasetContext);
                        _renderErrorLogged = true;
                    }
                    // When xpf throws an exception (which it does for certain hardware related issues), the surface is basically disabled. Cleanup and recreate it.
                    CleanupGraphics();

                    // The message is drawn with the GDI+ Graphics passed in, not the hardware
                    // renderer, so it still shows after the renderer itself failed.
                    graphics.Clear(Color.Black);

                    // The text is centred on the surface, then, per axis, on the image rectangle
                    // when that has a positive size. Example: an 800 by 600 surface and a 200 by
                    // 20 message give (300, 290); an image rectangle 400 wide moves X to 100.
                    var size = graphics.MeasureString(errMsg, _errorFont);
                    var location = new PointF(renderParams.SurfaceRectangle.Width / 2 - size.Width / 2,
                                      renderParams.SurfaceRectangle.Height / 2 - size.Height / 2);
                    if (renderParams.ImageRectangle.Width > 0)
                    {
                        location.X = renderParams.ImageRectangle.Width / 2 - size.Width / 2;
                    }
                    if (renderParams.ImageRectangle.Height > 0)
                    {
                        location.Y = renderParams.ImageRectangle.Height / 2 - size.Height / 2;
                    }

                    graphics.DrawString(errMsg, _errorFont, new SolidBrush(Color.Red), location);
                }
            }
        }

        /// <summary>
        /// Draws one full frame into the renderer's current target. transform is null for the
        /// on-screen pass. DrawMagnifyImage passes its own matrix to redraw the same content at
        /// magnifier scale into a texture.
        /// </summary>
        void RenderData(IRenderer renderer, RenderImageParameters renderParams, System.Drawing.Drawing2D.Matrix transform = null)
        {
            // Overlays are skipped while hidden or during cine playback, and also below when the
            // data is not ready or failed to load.
            var drawOverlays = !renderParams.HideOverlays && !renderParams.IsCinePlaying;


            // The defaults of slope 1 and intercept 0 stay in effect when the data is not ready,
            // so anything drawn then is not windowed.
            var slope = 1.0f;
            var intercept = 0.0f;
            if (renderParams.DataReady && renderParams.ImageView.DicomImage.Model != null &&
                renderParams.ImageView.DicomImage.Model.LoadException == null)
            {
                // Display data is preloaded before the window values are read from the view.
                renderParams.ImageView.PreloadDisplayData();
                GetSlopeAndIntercept(renderParams.ImageView, out slope, out intercept);
            }
            else
            {
                drawOverlays = false;
            }

            //Store the slope and intercept values away for the Tabar filter
            renderParams.LabelsPadding.Reset();
            // LabelsPadding has just been reset, so the zoom map can reserve its space afresh this
            // frame. The slope and intercept must be stored before ImageView.DrawImage below,
            // because DrawImage reads these properties.
            Slope = slope;
            Intercept = intercept;


            #region Setup Graphics Params
            // An orthographic view over the surface rectangle, with bottom Y+Height and top Y so
            // that y grows downward as in GDI+ pixel coordinates; depth spans 0 to 1. In the
            // magnifier pass SurfaceRectangle is the magnify window, so this projection covers
            // just that square.
            renderer.Defaults = new RendererDefaults()
                {
                    ViewTx =
                        Matrix.OrthoOffCenterRH(
                            renderParams.SurfaceRectangle.X,
                            renderParams.SurfaceRectangle.Width + renderParams.SurfaceRectangle.X,
                            renderParams.SurfaceRectangle.Height + renderParams.SurfaceRectangle.Y,
                            renderParams.SurfaceRectangle.Y,
                            0, 1)
                };
            
            // Clears the whole target to black before anything is drawn.
            renderer.Clear(PixelValue.Black);

            #endregion


            // Subtraction is used only when the view is a GCDicomImageView whose reference holds
            // the same number of textures as the view, so the two lists can be paired by index;
            // otherwise the view draws itself.
            GCDicomImageView gcView = renderParams.ImageView as GCDicomImageView;
            if (gcView != null && gcView.SubtractReference != null && gcView.SubtractReference.DisplayTexture != null && gcView.SubtractReference.DisplayTexture.Count() == gcView.DisplayTexture.Count())
            {
                // Copies the 2D affine part of RenderTransformer. The GDI+ Elements are m11, m12,
                // m21, m22, dx, dy, and the offsets dx and dy go to M41 and M42.
                var subMatrix = Matrix.Identity;
                subMatrix.M11 = gcView.RenderTransformer.Elements[0];
                subMatrix.M12 = gcView.RenderTransformer.Elements[1];
                subMatrix.M21 = gcView.RenderTransformer.Elements[2];
                subMatrix.M22 = gcView.RenderTransformer.Elements[3];
                subMatrix.M41 = gcView.RenderTransformer.Elements[4];
                subMatrix.M42 = gcView.RenderTransformer.Elements[5];

                // Each pair of textures at the same index is drawn as one subtraction, using the
                // window slope and intercept and Average blending.
                for (int i = 0; i < gcView.DisplayTexture.Count(); i++)
                {
                    DrawSubtract(gcView.DisplayTexture.ElementAt(i), gcView.SubtractReference.DisplayTexture.ElementAt(i), subMatrix, slope, intercept, BlendingTechnique.Average, null);
                }
            }
            else
            { 
                /* Normally a Document subclass would implement its own Draw method.
                   But, to sharing the ImageView-like code between ViewExtToolControl and DicomViewControl via GCDicomImageView Document Subclass for example,
                    it is more effective to use a ViewModel subclass to do the drawing, i.e. GCDicomImageView. */
                renderParams.ImageView.DrawImage(this, renderParams.ImageRectangle, transform);
            }
            

            #region Drawing Filter

            // Drawn after the image so it lands on top. The magnifier transform, when given,
            // replaces RenderTransformer.
            if (renderParams.ImageView.TabarFilter != null)
            {
                renderParams.ImageView.TabarFilter.Draw(_renderer, transform ?? renderParams.ImageView.RenderTransformer, renderParams.SurfaceRectangle);
            }

            #endregion

            #region Drawing not in MagnifyMode

            // Draw everything that isn't within the bounds of a magnify mag window.
            if (drawOverlays)
            {
                // DrawZoomMapRegion checks DrawZoomMap itself; the magnifier pass turns that flag
                // off, so no mini map appears inside the magnifier.
                DrawZoomMapRegion(renderParams);
            }

            #endregion

            #region Drawing for normal modes
            if (drawOverlays)
            {
                // Scale, findings, overlays and annotation references are drawn in this order,
                // each later one on top. Overlays get LabelsPadding, which the zoom map may have
                // widened this frame.
                renderParams.ImageView.DrawScale(this, renderParams.ImageRectangle, transform);
                renderParams.ImageView.DrawFindings(this, renderParams.ImageRectangle, renderParams.SurfaceRectangle, transform);
                renderParams.ImageView.DrawOverlays(this, renderParams.ImageRectangle, transform, renderParams.LabelsPadding);
                if (renderParams.DrawAnnotationReferences)
                {
                    renderParams.ImageView.DrawAnnotationReferences(this, renderParams.ImageRectangle, transform);
                }
            }
            #endregion

            #region Drawing for All Modes

            // Draw anything that needs to be drawn in all modes (e.g. metroview)
            renderParams.ExtraDraw(this, drawOverlays);

            // Draw AnimatedCursor
            if (renderParams.AnimatedCursor != null 
                && renderParams.AnimatedCursor.Draw && renderParams.AnimatedCursor.Icon != null)
            {
                // The cursor goes through DrawIcon and the overlay-image path, so its black pixels
                // become transparent.
                DrawIcon(renderParams.AnimatedCursor.Icon, renderParams.AnimatedCursor.CurrentLocation);
            }
            #endregion

            #region Draw Magnify Mode
            // if Magnify Mode: Render the image a second time for magnify mode'
            if (renderParams.MagnifyMode)
            {
                // This is the last step, so the magnifier and its border cover everything drawn
                // above. The nested RenderData call runs with MagnifyMode false, which stops the
                // recursion after one level.
                DrawMagnifyImage(renderParams);
            }
            #endregion
        }

        /// <summary>
        /// Draws the subtraction image of the two textures.
        /// </summary>
        /// <param name="texture1">The first texture. Must not be null.</param>
        /// <param name="texture2">The second texture. Must not be null.</param>
        /// <param name="matrix">the transformer to apply before drawing to the target</param>
        /// <param name="slope">the slope to apply to the image data when lowest and highest display pixel values are transformed into the 0-1 range.</param>
        /// <param name="intercept">the intercept to apply to the image data when lowest and highest display pixel values are transformed into the 0-1 range.</param>
        /// <param name="blending">the way the mask image should blend with the underlying image.</param>
        /// <param name="colorizeTexture">An optional grayscale color map indexed texture.</param>
        private void DrawSubtract(ITexture2D texture1, ITexture2D texture2, Matrix matrix, float slope, float intercept, BlendingTechnique blending = BlendingTechnique.Average, ITexture2D colorizeTexture = null)
        {
            // A null first texture is skipped silently.
            if (texture1 == null)
            {
                return;
            }

            // The parameters make the two weighted samples add up to (a × slope + intercept + 0.5)
            // + (b × −slope − intercept) = slope × (a − b) + 0.5. Equal pixels therefore come out
            // mid-grey at 0.5, and differences move above or below it.
            using (var subtract = _renderer.NewMath2DParams())
            {
                subtract.ColorMap = colorizeTexture;
                subtract.Blending.BlendingTechnique = blending;
                subtract.Image.Slope = slope;
                subtract.Image.Intercept = intercept + 0.5f;
                subtract.Image2.Slope = -slope;
                subtract.Image2.Intercept = -intercept;
                subtract.DoSum = true;
                subtract.Vertices3D = _renderer.GraphicsProvider.UnitRectangle;
                subtract.Image.MagFilter = FilteringTechnique.Linear;

                // The unit rectangle is scaled to the first texture's draw box, moved to the box's
                // minimum corner, then taken through the view matrix. Example: a box at (0, 0)
                // sized 512 by 512 becomes a 512-pixel square in image space before the view
                // transform. Both textures share this geometry.
                var bb = texture1.PixelRegion.DrawBox;
                var worldTx = Matrix.Scaling(bb.Size.X, bb.Size.Y, 1) *
                    Matrix.Translation(bb.Minimum.X, bb.Minimum.Y, 0);
                subtract.Renderer.WorldTransform = worldTx * matrix;
                subtract.Image.Texture = texture1;
                subtract.Image2.Texture = texture2;
                _renderer.Draw(subtract);
            }
        }

        /// <summary>
        /// Draw a texture with the specified color mapping options.
        /// </summary>
        /// <param name="texture">The texture to draw. Must not be null.</param>
        /// <param name="imageInfo">the image information whose transformation matrix is applied before drawing to the target</param>
        /// <param name="slope">the slope to apply to the image data when lowest and highest display pixel values are transformed into the 0-1 range.</param>
        /// <param name="intercept">the intercept to apply to the image data when lowest and highest display pixel values are transformed into the 0-1 range.</param>
        /// <param name="blending">the way the mask image should blend with the underlying image.</param>
        /// <param name="colorizeTexture">An optional grayscale color map indexed texture.</param>
        private void DrawTexture(ITexture2D texture, DrawImageParameters imageInfo, float slope, float intercept, BlendingTechnique blending = BlendingTechnique.Average, ITexture2D colorizeTexture = null)
        {
            // Null textures are skipped silently. Slope and intercept come from the caller: the
            // window values for DICOM textures, and 1 and 0 for bitmaps and overlays.
            if (texture == null)
            {
                return;
            }

            var image = _renderer.NewTexture2DParams();
            image.Image.Texture = texture;
            image.ColorMap = colorizeTexture;
            image.Blending.BlendingTechnique = blending;
            image.Image.Slope = slope;
            image.Image.Intercept = intercept;
            image.Vertices3D = _renderer.GraphicsProvider.UnitRectangle;

            // Padding limits are copied only when padding is present, already normalised by the
            // padding object.
            if (imageInfo.PixelPadding != null && imageInfo.PixelPadding.HasPixelPadding)
            {
                image.Image.PixelPaddingMin = imageInfo.PixelPadding.NormalizedMinValue;
                image.Image.PixelPaddingMax = imageInfo.PixelPadding.NormalizedMaxValue;
                image.Image.HasPixelPadding = true;
            }
            image.Image.MagFilter = FilteringTechnique.Linear;

            // NOTE: We must use a new Matrix with only the 2D transformation portion of the RenderTransformer.
            // Rendering the 2D texture won't work correctly if using the whole 4 x 4 transformation matrix.
            var newMatrix = Matrix.Identity;
            newMatrix.M11 = imageInfo.TransformationMatrix.Elements[0];
            newMatrix.M12 = imageInfo.TransformationMatrix.Elements[1];
            newMatrix.M21 = imageInfo.TransformationMatrix.Elements[2];
            newMatrix.M22 = imageInfo.TransformationMatrix.Elements[3];
            newMatrix.M41 = imageInfo.TransformationMatrix.Elements[4];
            newMatrix.M42 = imageInfo.TransformationMatrix.Elements[5];

            // Same unit-rectangle mapping as in DrawSubtract: scale to the draw box, move to its
            // minimum corner, then apply the 2D matrix built above.
            var bb = texture.PixelRegion.DrawBox;
            var worldTx = Matrix.Scaling(bb.Size.X, bb.Size.Y, 1) *
                Matrix.Translation(bb.Minimum.X, bb.Minimum.Y, 0);
            image.Renderer.WorldTransform = worldTx * newMatrix;
            _renderer.Draw(image);
        }

        /// <summary>
        /// Draw a bitmap whose size is SrcRect.Width by SrcRect.Height.
        /// </summary>
        /// <param name="image">The bitmap to draw.</param>
        /// <param name="imageInfo">The image information.</param>
        private void DrawBitmap(Bitmap image, DrawImageParameters imageInfo)
        {
            // A new texture is created from the bitmap for this one draw and disposed right after.
            // Slope 1 and intercept 0 keep the bitmap's own values, while the current colour-map
            // texture is still passed.
            using (var texture = _renderer.GraphicsProvider.CreateTextureWithBitmap(image, 3))
            {
                DrawTexture(texture, imageInfo, 1f, 0f, BlendingTechnique.Average, ColorizeTexture);
            }
        }

        /// <summary>
        /// Returns true when we have image true color mapping which allows pseudocoloring
        /// using a lookup table.
        /// </summary>
        bool Colorize { get; set; }

        /// <summary>
        /// A texture used for pseudocoloring and truecoloring. The texture must be 1 pixel tall and 256 pixels wide.
        /// </summary>
        ITexture2D ColorizeTexture { get; set; }

        /// <summary>
        /// The colour-map array the texture was last built from. Arrays compare by reference with
        /// Equals, so a new array with identical contents rebuilds the texture, while the same
        /// array passed again reuses it.
        /// </summary>
        ColorMap[] _colorMap;
        /// <summary>
        /// Creates a texture with a color map in it.
        /// </summary>
        /// <param name="colorMap">the color map to create.</param>
        void CreateColorMapTexture(ColorMap[] colorMap)
        {
            // A null map only clears Colorize; ColorizeTexture and _colorMap are kept.
            if (colorMap == null)
            {
                Colorize = false;
                return;
            }

            if ((_colorMap == null) || (!_colorMap.Equals(colorMap)))
            {
                _colorMap = colorMap;
                // The old texture is disposed before its replacement is created.
                if (ColorizeTexture != null)
                {
                    ColorizeTexture.Dispose();
                }

                const int colorization = 256;
                Colorize = true;
                // One row of 256 float ABGR pixels, one per map index.
                ColorizeTexture = _renderer.GraphicsProvider.CreateSingleTexture2D(new PixelRegion(colorization, 1, PixelType.ABGR32F), 0);

                var rectTextureColor = ColorizeTexture.LockForWriting();
                var pixel = new PixelValue();

                // Maps shorter than 256 entries are first padded with a grey ramp where entry i is
                // i / 256 in each channel (128 gives 0.5, 255 about 0.996). The map entries then
                // overwrite the first Length slots.
                if (colorMap.Length < colorization)
                {
                    // Fill in the default, i.e. grayscale values
                    for (int i = 0; i < colorization; i++)
                    {
                        pixel.B = ((float)i / colorization);
                        pixel.G = ((float)i / colorization);
                        pixel.R = ((float)i / colorization);
                        pixel.A = 1;
                        rectTextureColor.SetPixelValue(pixel, i, 0);
                    }
                }

                for (int i = 0; i < colorMap.Length; i++)
                {
                    // Byte channels are scaled by 1/256, so 255 becomes 0.99609375 and 0 stays 0;
                    // alpha is always opaque.
                    pixel.B = ((float)colorMap[i].NewColor.B / colorization);
                    pixel.G = ((float)colorMap[i].NewColor.G / colorization);
                    pixel.R = ((float)colorMap[i].NewColor.R / colorization);
                    pixel.A = 1;
                    rectTextureColor.SetPixelValue(pixel, i, 0);
                }
                // Called once, after both loops have written every pixel.
                ColorizeTexture.UnlockAll();
            }
        }

        #region Drawing Methods

        /// <summary>
        /// Draws a single path segment. An open segment is just drawn as lines with even round ends, while a closed
        /// segment has the starting and ending point joined instead of rounded, and the line width is transformed
        /// to account for the miter offset.
        /// </summary>
        /// <param name="segment">The segment points. Cannot be null or empty.</param>
        /// <param name="close">True if this segment should be closed into a loop, otherwise false.</param>
        private void DrawPathSegment(Pen pen, ArraySegment<PointF> segment, bool close)
        {
            // Build a line segment which goes down the segment
            var count = segment.Count;
            // A closed segment gets one extra slot that repeats the first point, so DrawLine sees
            // a loop whose last point equals its first and adds the closing join. Example: 4
            // points closed become 5, the fifth a copy of the first.
            if (close)
            {
                ++count;
            }
            var pts = new PointF[count];
            for (int i = 0; i < segment.Count; ++i)
            {
                // Points are read at Offset + i because the ArraySegment is a slice of the whole
                // path point array.
                var pt = segment.Array[(segment.Offset + i)];
                pts[i] = new PointF(pt.X, pt.Y);
            }
            if (close)
            {
                pts[count - 1] = pts[0];
            }

            this.DrawLine(pen, pts);
        }

        /// <summary>
        /// Redraws the frame at magnified scale into an offscreen texture, then draws that texture
        /// in a square window centred on the cursor, framed by a one-pixel aqua border.
        /// </summary>
        private void DrawMagnifyImage(RenderImageParameters renderParams)
        {
            // Only draw magnify mode if the mouse pointer is over the image
            if (!renderParams.SurfaceRectangle.Contains(renderParams.CursorPosition))
            {
                return;
            }
            if (renderParams.ImageView != null)
            {
                // Create a texture the same size as the magnify window
                var magRect = new Rectangle(
                        renderParams.CursorPosition.X, renderParams.CursorPosition.Y,
                        (int)renderParams.MagnifyWindowSize, (int)renderParams.MagnifyWindowSize);
                // Centres the window on the cursor: a 200-pixel window at cursor (300, 200)
                // becomes (200, 100, 200, 200).
                magRect.Offset(-(magRect.Width / 2), -(magRect.Height / 2));
                // The texture is reused across frames and recreated only when its width or height
                // differs from the window size.
                if (_magTexture == null || _magTexture.PixelRegion.Width != renderParams.MagnifyWindowSize || _magTexture.PixelRegion.Height != renderParams.MagnifyWindowSize)
                {
                    if (_magTexture != null)
                    {
                        _magTexture.Dispose();
                    }
                    _magTexture = _renderer.GraphicsProvider.CreateSingleTexture2D(new PixelRegion(magRect.Width, magRect.Height, PixelType.ABGR32F), 1);
                }

                var deflatedRect = magRect;
                // Resizes the square to side × Magnification about the same centre. For a 200
                // window, 0.5 shrinks it by 50 on each side to 100 by 100 at (250, 150), while 2
                // grows it to 400 by 400.
                deflatedRect.Inflate(new Size(
                    -(deflatedRect.Width - (int)(deflatedRect.Width * renderParams.Magnification)) / 2,
                    -(deflatedRect.Height - (int)(deflatedRect.Height * renderParams.Magnification)) / 2
                    ));
                var points = new[] { deflatedRect.Location, new Point(deflatedRect.Right, deflatedRect.Bottom) };

                // Both corners go through the client-to-image transform. The result is intersected
                // with the view's SourceRect and becomes the source rectangle for the magnifier
                // transform.
                renderParams.ImageView.ClientToImageTransformer.TransformPoints(points);
                deflatedRect = new Rectangle(points[0], (new Size(points[1].X - points[0].X, points[1].Y - points[0].Y)));
                deflatedRect = Rectangle.Intersect(renderParams.ImageView.SourceRect, deflatedRect);

                ushort rotationDegrees = renderParams.ImageView.DicomImage.RotationDegrees;
                bool flipAlongVerticalAxis = renderParams.ImageView.DicomImage.FlipAlongVerticalAxis;
                // A smaller Magnification gives a larger scale: zoom 2 with Magnification 0.5
                // gives 4.
                float scaleFactor = renderParams.ImageView.ZoomLevel;
                scaleFactor /= renderParams.Magnification;

                System.Drawing.Drawing2D.Matrix transform = CreateTransformer(magRect, deflatedRect, flipAlongVerticalAxis, rotationDegrees, scaleFactor);

                #region Draw rectangle around mag window
                // Border one pixel outside the window: Inflate(1, 1) followed by a shift of −1
                // turns (200, 100, 200, 200) into (198, 98, 202, 202).
                var magW = magRect;
                magW.Inflate(1, 1);
                magW.X = magW.X - 1;
                magW.Y = magW.Y - 1;
                DrawRectangle(new System.Drawing.Pen(System.Drawing.Brushes.Aqua), magW);
                #endregion

                #region Triple Transformation function
                // The nested pass copies only the overlay, data-ready and annotation flags. With
                // MagnifyMode and DrawZoomMap off it cannot recurse or draw a mini map, and its
                // surface rectangle is the window itself.
                RenderImageParameters newRenderParams = new RenderImageParameters(renderParams.SurfaceHandle, magRect, renderParams.ImageView, renderParams.ImageRectangle, null, null);
                newRenderParams.HideOverlays = renderParams.HideOverlays;
                newRenderParams.DataReady = renderParams.DataReady;
                newRenderParams.DrawAnnotationReferences = renderParams.DrawAnnotationReferences;
                newRenderParams.MagnifyMode = false;
                newRenderParams.DrawZoomMap = false;
                // Drawing goes into _magTexture until RestoreRenderTarget. The nested RenderData
                // also replaces renderer.Defaults with a projection over the window, which is why
                // the screen draw below sets its own transforms.
                _renderer.SetRenderTarget(_magTexture);
                _renderer.Clear(PixelValue.Black);
                RenderData(_renderer, newRenderParams, transform);
                _renderer.RestoreRenderTarget();
                #endregion

                #region Draw magnify mode to Screen graphics

                var renderTex = _renderer.NewTexture2DParams();
                renderTex.Image.Texture = _magTexture;
                renderTex.Image.Slope = 1;
                renderTex.Image.Intercept = 0;
                renderTex.Vertices3D = _renderer.GraphicsProvider.UnitRectangle;

                // Flip in texture coords is easier that way
                var coordTx = Matrix.Translation(-0.5f, -0.5f, 0) * Matrix.Scaling(1, -1, 1) * Matrix.Translation(0.5f, 0.5f, 0);
                // coordTx maps y to 1 − y about the unit square's centre (translate by −0.5,
                // mirror, translate back), so the rendered texture appears the right way up. The
                // unit square is then scaled to the texture size and placed at the window's
                // corner.
                var worldTx = Matrix.Scaling(_magTexture.PixelRegion.Width, _magTexture.PixelRegion.Height, 1) * Matrix.Translation(magRect.X, magRect.Y, 0);
                // Projection over the whole surface in pixels, with y pointing down.
                renderTex.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, renderParams.SurfaceRectangle.Width, renderParams.SurfaceRectangle.Height, 0, 0, 1);
                renderTex.Renderer.ViewTransform = Matrix.Identity;
                renderTex.Blending.BlendingTechnique = BlendingTechnique.Average;
                // Create the texture map matrix
                renderTex.Renderer.WorldTransform = coordTx * worldTx;
                _renderer.Draw(renderTex);
                #endregion
            }
        }

        /// <summary>
        /// Draws a thumbnail of the whole image in the bottom-right corner, outlines SourceRect on
        /// it in yellow, and reserves label space beside it.
        /// </summary>
        private void DrawZoomMapRegion(RenderImageParameters renderParams)
        {
            if (renderParams.DrawZoomMap)
            {
                // The map width is 0.0625 of the surface width, its height follows the image
                // aspect, and either side is raised to 50 if too small. Examples: surface 1600
                // with a 256 by 512 image gives 100 by 200; surface 400 with a square image gives
                // 25, raised to 50 by 50; surface 1200 with a 512 by 256 image gives 75 by 37.5,
                // raised to 100 by 50.
                float marginSize = 3;
                float fracSize = 0.625f / 10;
                float minSize = 50;

                var imageSize = new SizeF(renderParams.ImageView.DicomImage.Width, renderParams.ImageView.DicomImage.Height);
                float ratio = imageSize.Height / imageSize.Width;
                var mapSize = new SizeF(renderParams.SurfaceRectangle.Width * fracSize, renderParams.SurfaceRectangle.Width * fracSize * ratio);
                if (mapSize.Width < minSize)
                {
                    mapSize.Width = minSize;
                    mapSize.Height = minSize * ratio;
                }
                else if (mapSize.Height < minSize)
                {
                    mapSize.Height = minSize;
                    mapSize.Width = minSize / ratio;
                }
                // Anchored 3 pixels in from the right and bottom edges: a 100 by 50 map on a 1200
                // by 800 surface sits at (1097, 747).
                var rect = new RectangleF(
                    renderParams.SurfaceRectangle.Width - mapSize.Width - marginSize,
                    renderParams.SurfaceRectangle.Height - mapSize.Height - marginSize,
                    mapSize.Width,
                    mapSize.Height);
                // Maps image pixel coordinates onto the map rectangle; with the GDI+ prepend order
                // the scale applies to points first, then the offset.
                var transform = new System.Drawing.Drawing2D.Matrix();
                transform.Translate(rect.X, rect.Y);
                transform.Scale(mapSize.Width / imageSize.Width, mapSize.Height / imageSize.Height);

                // Draw big black box under the zoomRect
                var zoomPoints = new[]
                {
                    new Vector3(rect.Left, rect.Bottom, 0),
                    new Vector3(rect.Left, rect.Top, 0),
                    new Vector3(rect.Right, rect.Bottom, 0),
                    new Vector3(rect.Right, rect.Top, 0),
                };
                // Opaque black backing drawn before the thumbnail, as a two-triangle strip over
                // the four corners.
                _renderer.DrawSimple(DrawingType.TriangleStrip, zoomPoints, PixelValue.Black);
                // Reserves the map width plus both margins, for example 106 for a 100-wide map, so
                // bottom-right labels drawn later by DrawOverlays clear the map.
                renderParams.LabelsPadding.BottomRight.X = (int)(rect.Width + marginSize * 2);

                // Draw "mini" image, i.e. use zoom transform
                renderParams.ImageView.DrawImage(this, renderParams.ImageRectangle, transform);

                #region Code for drawing rectangle using Graphics class
                var zoomPoints2 = new[]
                {
                    new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Top),
                    new PointF(renderParams.ImageView.SourceRect.Right, renderParams.ImageView.SourceRect.Top),
                    new PointF(renderParams.ImageView.SourceRect.Right, renderParams.ImageView.SourceRect.Bottom),
                    new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Bottom),
                    new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Top),
                };
                // The five corners of SourceRect, the last repeating the first, go through the
                // same transform, so the yellow outline marks that region on the thumbnail.
                transform.TransformPoints(zoomPoints2);
                DrawLine(Pens.Yellow, zoomPoints2);
                #endregion
            }
        }

        /// <summary>
        /// Builds the client-from-image matrix for the magnifier. GDI+ Matrix calls prepend by
        /// default, so points go through the steps in reverse order: move the source centre to the
        /// origin, rotate, shift by half the rotated source size, scale, move to the client corner,
        /// and, when flipping, mirror last.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix CreateTransformer(Rectangle clientLocation, Rectangle srcRect, bool flipAlongVerticalAxis, float rotationDegrees, float scaleFactor)
        {
            DicomImageView.RotatePoint(0, 0, rotationDegrees, srcRect.Location);

            System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();

            Point offset = new Point(srcRect.Width / 2, srcRect.Height / 2);
            // At 90 or 270 degrees the source's width and height swap on screen, so the half-size
            // offset swaps too; a 200 by 100 source rotated 90 uses (50, 100).
            if (rotationDegrees % 180 > 0)
            {
                offset = new Point(srcRect.Height / 2, srcRect.Width / 2);
            }

            // Relative to the client centre, points are swapped and then rotated 90 degrees, which
            // turns (x, y) into (−x, y): a mirror across the vertical line through the centre.
            if (flipAlongVerticalAxis)
            {
                transform.Translate(clientLocation.X + clientLocation.Width / 2, clientLocation.Y + clientLocation.Height / 2);
                transform.Rotate(90);
                transform.Multiply(new System.Drawing.Drawing2D.Matrix(0, 1, 1, 0, 0, 0));
                transform.Translate(-(clientLocation.X + clientLocation.Width / 2), -(clientLocation.Y + clientLocation.Height / 2));
            }

            // Example with no rotation or flip, scale 2, client at (0, 0) and source (100, 100,
            // 200, 100): the source centre (200, 150) goes to (0, 0), then to (100, 50), then to
            // (200, 100).
            transform.Translate(clientLocation.X, clientLocation.Y);
            transform.Scale(scaleFactor, scaleFactor);
            transform.Translate(offset.X, offset.Y);
            transform.Rotate(rotationDegrees);
            transform.Translate(-(srcRect.X + srcRect.Width / 2), -(srcRect.Y + srcRect.Height / 2));
            return transform;
        }

        #endregion

        #region Image Processing
        /// <summary>
        /// Turns the view's window width and centre into the linear terms used by the texture
        /// draws. For a sample v read as v / 2^allocatedBits, (v / 2^allocatedBits) × slope +
        /// intercept equals (v − (centre − width/2)) / width. That is 0 at the window's low edge
        /// and 1 at its high edge.
        /// </summary>
        private void GetSlopeAndIntercept(IDicomImageView imageView, out float slope, out float intercept)
        {
            int windowWidth;
            int sceneWindowCenter;
            imageView.GetXFormedWindowWidthCenter(out windowWidth, out sceneWindowCenter);
            int storedBits = 0;
            // Colour images keep 8 allocated bits and no offset, so maxValue is 256; greyscale
            // images read their bit counts from the DICOM tags.
            int allocatedBits = 8;
            int pixRepOffset = 0;
            if (!imageView.DicomImage.IsColorImage)
            {
                imageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_STORED, ref storedBits);
                imageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_ALLOCATED, ref allocatedBits);
                // Signed data (pixel representation above 0) gets an offset of half the stored
                // range, for example 2048 for 12 stored bits, and this offset is added to the
                // window centre below.
                pixRepOffset = Math.Abs(imageView.PixelRepresentation > 0 ? 1 << (storedBits - 1) : 0);
            }

            int maxValue = 1 << allocatedBits;

            sceneWindowCenter += pixRepOffset;

            // Inverting negates the width, which negates the slope and flips the ramp. Width 400,
            // centre 40 and 16 allocated bits give slope 163.84 and intercept 0.4; inverted they
            // give slope −163.84 and intercept 0.6.
            if (imageView.Inverted)
            {
                windowWidth = -windowWidth;
            }

            intercept = ((-1.0f / windowWidth) * (sceneWindowCenter - windowWidth / 2f));
            slope = ((float)maxValue) / windowWidth;
        }
        #endregion

        /// <summary>
        /// Set the max render size based on the graphics card, the monitor size, and whether or not it is a wall image view.
        /// </summary>
        /// <param name="imageView">the image view to update</param>
        /// <param name="monitorSize">the bounds of the monitor the image view in on</param>
        private void UpdateMaxSize(IDicomImageView imageView, Size monitorSize)
        {
            // Null views are ignored. Both limits are int.MaxValue, so the monitor size is the
            // only other input passed on.
            if (imageView == null) { return; }

            int maxLen = int.MaxValue;

            // Using max values right now.
            var maxInterpSize = new Size(maxLen, maxLen);

            imageView.UpdateMaxInterpolationSize<GCDicomImageView>(maxInterpSize, monitorSize);
        }

        private void InitializeGraphics(IntPtr handle, Rectangle clientRectangle, System.Drawing.Graphics graphics, IDicomImageView imageView, bool sizeChanged)
        {
            // Runs at the start of every render, so the renderer, DPI and screen size follow the
            // current surface and the monitor that holds the window handle.
            _renderer = GraphicsProvider.GetRenderer(handle);
            DPI = new PointF(graphics.DpiX, graphics.DpiY);
            ScreenSize = Screen.FromHandle(handle).Bounds.Size;
            UpdateMaxSize(imageView, ScreenSize);
        }

        private void CleanupGraphics()
        {
        }

        #region IGraphicsRenderer

        public void DrawString(string s, Font font, Brush brush, PointF position)
        {
            // The position is truncated to whole pixels, and the brush must be a SolidBrush
            // because only its colour is passed on; any other brush type makes the cast throw.
            _renderer.DrawText(s, font, (int)position.X, (int)position.Y, PixelValue.FromArgb(((SolidBrush)brush).Color.ToArgb()));
        }

        public SizeF MeasureString(string s, Font font)
        {
            // Measured by the graphics provider, not by GDI+.
            return _renderer.GraphicsProvider.MeasureText(s, font).Size;
        }

        /// <summary>
        /// The fifth point repeats the first so that DrawLine closes the outline; the Rectangle
        /// overload below builds the same loop from integer bounds.
        /// </summary>
        public void DrawRectangle(Pen pen, RectangleF rect)
        {
            var points = new[]
            {
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, rect.Bottom),
                new PointF( rect.Left, rect.Top),
            };
            this.DrawLine(pen, points);
        }

        public void DrawRectangle(Pen pen, Rectangle rect)
        {
            var points = new[]
            {
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, rect.Bottom),
                new PointF( rect.Left, rect.Top),
            };
            this.DrawLine(pen, points);
        }

        /// <summary>
        /// A pen of width exactly 1 sends the points unchanged as a line list; any other width,
        /// fractional ones included, builds filled quads per segment. Only the pen's colour and
        /// width are used.
        /// </summary>
        public void DrawLine(Pen pen, PointF[] points)
        {
            var pixel = PixelValue.FromArgb(pen.Color.ToArgb());
            if (pen.Width == 1)
            {
                var linePoints = Array.ConvertAll(points, point => new Vector3(point.X, point.Y, 0));
                _renderer.DrawSimple(DrawingType.LineList, linePoints, pixel);
            }
            else
            {
                // For each consecutive pair of points, a quad as wide as the pen straddles the
                // segment. The offset (normal.X, −normal.Y) is (dy, −dx) scaled to half the width,
                // perpendicular to the segment. From (0, 0) to (10, 0) at width 4 it is (0, −2),
                // giving corners (0, −2), (0, 2), (10, −2), (10, 2).
                var polygon = new Vector3[4];
                var triangles = new Vector3[6];
                Vector3[] lastInnerOuter = null;
                var firstInnerOuter = new Vector3[2];
                var halfWidth = pen.Width / 2;
                // Fewer than two points draw nothing in this branch.
                if (points.Length > 1)
                {
                    var prev = new Vector2(points[0].X, points[0].Y);

                    for (int i = 1; i < points.Length; ++i)
                    {
                        var cur = new Vector2(points[i].X, points[i].Y);
                        var delta = cur - prev;
                        var normal = new Vector2(delta.Y, delta.X);
                        normal.Normalize();
                        // now have a direction of 1
                        normal *= halfWidth;

                        polygon[0] = new Vector3(prev.X + normal.X, prev.Y - normal.Y, 0);
                        polygon[1] = new Vector3(prev.X - normal.X, prev.Y + normal.Y, 0);
                        polygon[2] = new Vector3(cur.X + normal.X, cur.Y - normal.Y, 0);
                        polygon[3] = new Vector3(cur.X - normal.X, cur.Y + normal.Y, 0);

                        _renderer.DrawSimple(DrawingType.TriangleStrip, polygon, pixel);

                        // From the second segment on, a six-vertex fan centred on the current
                        // point links this quad's start corners with the previous quad's end
                        // corners.
                        if (lastInnerOuter != null)
                        {
                            triangles[0] = new Vector3(cur.X, cur.Y, 0);
                            triangles[1] = polygon[0];
                            triangles[2] = lastInnerOuter[1];
                            triangles[3] = polygon[1];
                            triangles[4] = lastInnerOuter[0];
                            triangles[5] = polygon[0];

                            _renderer.DrawSimple(DrawingType.TriangleFan, triangles, pixel);
                        }
                        if (lastInnerOuter == null)
                        {
                            lastInnerOuter = new Vector3[2];
                        }
                        // This quad's end corners are kept for the next segment's fan.
                        lastInnerOuter[0] = polygon[2];
                        lastInnerOuter[1] = polygon[3];

                        // The first quad's start corners are kept so that a path whose last point
                        // equals its first, as DrawRectangle and DrawPolygon produce, gets one
                        // more fan joining the end back to the start.
                        if (i == 1)
                        {
                            firstInnerOuter[0] = polygon[0];
                            firstInnerOuter[1] = polygon[1];
                        }
                        else if (i + 1 == points.Length && points[0] == points[i])
                        {
                            triangles[0] = new Vector3(cur.X, cur.Y, 0);
                            triangles[1] = firstInnerOuter[0];
                            triangles[2] = lastInnerOuter[1];
                            triangles[3] = firstInnerOuter[1];
                            triangles[4] = lastInnerOuter[0];
                            triangles[5] = firstInnerOuter[0];

                            _renderer.DrawSimple(DrawingType.TriangleFan, triangles, pixel);
                        }
                        prev = cur;
                    }
                }
            }
        }

        /// <summary>
        /// Fills a 3 by 3 square around the position, so (10, 10) covers (9, 9) to (12, 12), as a
        /// two-triangle strip; the brush is wrapped in a pen only to read its colour.
        /// </summary>
        public void DrawPoint(Brush brush, PointF position)
        {
            var pen = new Pen(brush, 1);
            var rect = new RectangleF(position.X - 1, position.Y - 1, 3, 3);
            var points = Array.ConvertAll(new[]
            {
                new PointF(rect.Left, rect.Bottom),
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Right, rect.Top),
            }, point => new Vector3(point.X, point.Y, 0));

            _renderer.DrawSimple(DrawingType.TriangleStrip, points, PixelValue.FromArgb(pen.Color.ToArgb()));
        }

        /// <summary>
        /// Builds the bounding square of side 2 × radius and draws it as an ellipse path, which
        /// DrawPath flattens into line segments.
        /// </summary>
        public void DrawCircle(Pen pen, PointF center, float radius)
        {
            RectangleF bounds = new RectangleF(center.X - radius, center.Y - radius, radius * 2, radius * 2);
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddEllipse(bounds);
            DrawPath(pen, path);
        }

        public void DrawEllipse(Pen pen, RectangleF rect)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddEllipse(rect);
            DrawPath(pen, path);
        }

        /// <summary>
        /// Closes the outline by appending the first point; at least one point is needed because
        /// points[0] is read.
        /// </summary>
        public void DrawPolygon(Pen pen, PointF[] points)
        {
            var lLoop = new List<PointF>(points);
            lLoop.Add(points[0]);
            this.DrawLine(pen, lLoop.ToArray());
        }

        /// <summary>
        /// The fill is a triangle fan from the first vertex, which covers convex polygons exactly.
        /// The optional border is a closed loop in the pen's colour, drawn without a drop shadow.
        /// </summary>
        public void DrawFilledPolygon(System.Drawing.SolidBrush fillBrush, PointF[] points, System.Drawing.Pen borderPen = null)
        {
            var pixel = PixelValue.FromArgb(fillBrush.Color.ToArgb());
            var polyPoints = Array.ConvertAll(points, point => new Vector3(point.X, point.Y, 0));
            using (var s = _renderer.NewSimpleParams())
            {
                s.SetVertices3D(polyPoints, DrawingType.TriangleFan);
                s.DropShadow.DropShadow = false;
                s.Color =
                    pixel;
                _renderer.Draw(s);
            }
            if (borderPen != null)
            {
                var lines = _renderer.NewSimpleParams();
                var lLoop = new List<Vector3>(polyPoints);
                lLoop.Add(polyPoints[0]);
                lines.SetVertices3D(lLoop, DrawingType.LineList);
                lines.DropShadow.DropShadow = false;
                lines.Color =
                PixelValue.FromArgb(borderPen.Color.ToArgb());
                _renderer.Draw(lines);
            }
        }

        /// <summary>
        /// Flattens the caller's path in place, so the GraphicsPath passed in holds only line
        /// points afterwards.
        /// </summary>
        public void DrawPath(Pen pen, System.Drawing.Drawing2D.GraphicsPath path)
        {
            // Flatten the path. The problem with flatten (which hides bezier curves from
            // the rest of the code) is that you lose the optimal rounded joins at corners.
            // see http://hypertriton.com/forums/viewtopic.php?f=17&t=74 for details.
            path.Flatten();

            // Now the path is only lines, so examine each line and then see if the line
            // has reached a logical conclusion. That appears to include this line being
            // closed, another line starting after it, something with a closed state or
            // if there is a hard break. From there, we build another path to draw.
            var startIndex = 0;
            // A point whose low three type bits equal Start begins a new figure, and the 0x80 flag
            // marks the point that closes one. A figure ends at the point before a Start, at a
            // closing point, or at the last point, and figures of a single point are skipped.
            // Example: a flattened ellipse of n points whose last point is flagged closed is drawn
            // as a closed loop at i = n − 1.
            for (int i = startIndex; i < path.PointCount; ++i)
            {
                // determine if this or the next iteration completes the cycle
                var hasPathTransition = (path.PathTypes[i] & 0x07) == (byte)PathPointType.Start;
                var isLastPoint = i + 1 == path.PointCount;
                var isClosingPoint = (path.PathTypes[i] & 0x80) == 0x80;
                if (hasPathTransition || isLastPoint || isClosingPoint)
                {
                    // rewind by one since we're breaking path into logically connected segments
                    var offset = (hasPathTransition) ? (i - 1) : (i);
                    // is this is a line (not just a single point)
                    if (startIndex < offset)
                    {
                        // Draw the segment
                        DrawPathSegment(pen, new ArraySegment<PointF>(path.PathPoints, startIndex, offset - startIndex + 1), isClosingPoint);
                    }
                }

                // The start index moves to this Start point so the next figure begins there; at i
                // = 0 the computed end is −1, so nothing is drawn.
                if (hasPathTransition)
                {
                    startIndex = i;
                }
            }
        }

        #region DrawOverlayImage
        /// <summary>
        /// DrawOverlayImage
        /// </summary>
        public void DrawOverlayImage(DrawImageParameters imageInfo)
        {
            var scaleApplied = false;
            var scaleFactor = 0.0f;
            var image = imageInfo.Image as Bitmap;

            var clientRect = imageInfo.SourceRectangle;
            var maxClientWidth = clientRect.Width;
            var maxClientHeight = clientRect.Height;

            if (clientRect.Width > maxClientWidth || clientRect.Height > maxClientHeight)
            {
                scaleFactor = ((float)maxClientWidth) / clientRect.Width;
                if (scaleFactor > ((float)maxClientHeight) / clientRect.Height)
                {
                    scaleFactor = ((float)maxClientHeight) / clientRect.Height;
                }
                clientRect = new Rectangle((int)(clientRect.X * scaleFactor), (int)(clientRect.Y * scaleFactor),
                    (int)(clientRect.Width * scaleFactor), (int)(clientRect.Height * scaleFactor));

                scaleApplied = true;
            }

            if (scaleApplied)
            {
                var scaledImage = new Bitmap(image, new Size((int)(image.Width * scaleFactor), (int)(image.Height * scaleFactor)));
                scaledImage.MakeTransparent(Color.Black);
                image = scaledImage;
            }
            // One-bit images have black made transparent, so only the set bits show over the
            // image.
            if (image.PixelFormat == PixelFormat.Format1bppIndexed)
            {
                image.MakeTransparent(Color.Black);
            }

            // A texture is made for this draw and disposed afterwards. Slope 1, intercept 0 and no
            // colour map keep the overlay's own colours, blended with Average.
            using (var texture = _renderer.GraphicsProvider.CreateTextureWithBitmap(image, 0))
            {
                DrawTexture(texture, imageInfo, 1, 0, BlendingTechnique.Average, null);
            }

        }
        #endregion
        #endregion

        /// <summary>
        /// Draws an icon at a given point
        /// </summary>
        /// <param name="icon">Icon to be drawn</param>
        /// <param name="position">Point at which to draw</param>
        public void DrawIcon(Icon icon, Point position)
        {
            // The icon is converted to a bitmap on each call and its black made transparent. The
            // translate places the icon's top-left corner at position and goes into the parameters
            // that DrawOverlayImage draws.
            Bitmap image = icon.ToBitmap();
            image.MakeTransparent(Color.Black);

            System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
            transform.Translate(position.X, position.Y);

            DrawImageParameters imageInfo = new DrawImageParameters(image, new Rectangle(position, image.Size),
                new Rectangle(new Point(0, 0), image.Size), GraphicsUnit.Pixel, transform, null, null);

            DrawOverlayImage(imageInfo);
        }

        /// <summary>
        /// Draws an image, a texture or a set of textures with the current color map.
        /// </summary>
        /// <param name="imageInfo">The image information.</param>
        public void DrawImage(DrawImageParameters imageInfo)
        {
            // The colour map is refreshed first, so every branch draws with the current
            // ColorizeTexture. Bitmaps use slope 1 and intercept 0; a single texture uses the
            // stored window slope and intercept with no blending; each texture of a set uses
            // Average blending; any other image type draws nothing.
            CreateColorMapTexture(imageInfo.ColorMap);
            if (imageInfo.Image is Bitmap)
            {
                DrawBitmap(imageInfo.Image as Bitmap, imageInfo);
            }
            else if (imageInfo.Image is ITexture2D)
            {
                DrawTexture((ITexture2D)imageInfo.Image, imageInfo, Slope, Intercept, BlendingTechnique.None, ColorizeTexture);
            }
            else if (imageInfo.Image is IEnumerable<ITexture2D>)
            {
                foreach (var texture in (IEnumerable<ITexture2D>)imageInfo.Image)
                {
                    DrawTexture(texture, imageInfo, Slope, Intercept, BlendingTechnique.Average, ColorizeTexture);
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException, as does ReleaseHdc below.
        /// </summary>
        public IntPtr GetHdc()
        {
            throw new NotSupportedException();
        }

        public void ReleaseHdc(IntPtr hdc)
        {
            throw new NotSupportedException();
        }

        #region XPF Specific Methods

        public Region Clip { get; set; }

        /// <summary>
        /// Refreshed from the GDI+ Graphics object on every render.
        /// </summary>
        public PointF DPI { get; private set; }

        public System.Drawing.Size ScreenSize { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, the colour-map texture is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ColorizeTexture != null)
                {
                    ColorizeTexture.Dispose();
                }
            }
        }
        #endregion
    }
}
