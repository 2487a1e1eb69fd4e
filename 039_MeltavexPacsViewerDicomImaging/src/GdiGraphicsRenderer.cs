/*
 * Implements the renderer interface on top of a System.Drawing Graphics and drives a full paint of
 * one DICOM image view. Every drawing primitive forwards to the stored Graphics, so SetGraphics
 * must run before any of them; RenderDocumentImage does this itself. It then asks the view, under
 * a lock on that view, to draw its image, scale, findings and overlays back through this renderer.
 * Image drawing applies the caller's transform for one call and resets it afterwards. The
 * magnifier copies pixels that are already painted through a native GDI blit.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Documents;
using System.Diagnostics;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class GdiGraphicsRenderer : IGraphicsRenderer, IDisposable
    {
        /// <summary>
        /// Set by SetGraphics. It is null before the first call and after Dispose, and every
        /// drawing member depends on it.
        /// </summary>
        private Graphics _graphics;

        /// <summary>
        /// Native GDI block transfer between two device contexts, used by DrawMagnifyImage.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdcDst, int xDst, int yDst, int cx, int cy, IntPtr hdcSrc, int xSrc, int ySrc, uint ulRop);

        public GdiGraphicsRenderer()
        {
        }

        /// <summary>
        /// Also records DPI and takes ScreenSize from the visible clip bounds, truncated to whole
        /// pixels. RenderDocumentImage later overwrites ScreenSize with the size from its
        /// parameters.
        /// </summary>
        public void SetGraphics(Graphics g)
        {
            _graphics = g;
            DPI = new PointF(g.DpiX, g.DpiY);
            ScreenSize = new Size((int)g.VisibleClipBounds.Size.Width, (int)g.VisibleClipBounds.Size.Height);
        }

        #region IGraphicsRenderer Members

        public bool CanUseDoubleBuffer
        {
            get { return true; }
        }

        public void DrawString(string s, Font font, Brush brush, PointF position)
        {
            _graphics.DrawString(s, font, brush, position);
        }

        public SizeF MeasureString(string s, Font font)
        {
            return _graphics.MeasureString(s, font);
        }

        public void DrawRectangle(Pen pen, RectangleF rect)
        {
            _graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawLine(Pen pen, PointF[] points)
        {
            _graphics.DrawLines(pen, points);
        }

        /// <summary>
        /// Draws a 2x2 rectangle centered on position with a 2-pixel-wide pen, so the point shows
        /// as a small square.
        /// </summary>
        public void DrawPoint(Brush brush, PointF position)
        {
            DrawRectangle(new Pen(brush, 2), new RectangleF(position.X - 1, position.Y - 1, 2, 2));
        }

        /// <summary>
        /// Turns a center and radius into the bounding box DrawEllipse needs. For example, center
        /// (10,10) with radius 4 gives the box (6,6,8,8).
        /// </summary>
        public void DrawCircle(Pen pen, PointF center, float radius)
        {
            RectangleF rect = new RectangleF(center.X - radius, center.Y - radius, radius * 2, radius * 2);
            _graphics.DrawEllipse(pen, rect);

        }

        public void DrawEllipse(Pen pen, RectangleF rect)
        {
            _graphics.DrawEllipse(pen, rect);
        }

        public void DrawPolygon(Pen pen, PointF[] points)
        {
            _graphics.DrawPolygon(pen, points);
        }

        /// <summary>
        /// Fills with a new brush of fillBrush's color, then outlines only when borderPen is given,
        /// so the border lands on top of the fill.
        /// </summary>
        public void DrawFilledPolygon(SolidBrush fillBrush, PointF[] points, Pen borderPen = null)
        {
            SolidBrush LineBrush = new SolidBrush(fillBrush.Color);

            _graphics.FillPolygon(LineBrush, points);

            if (borderPen != null)
            {
                DrawPolygon(borderPen, points);
            }
        }

        public void DrawPath(Pen pen, System.Drawing.Drawing2D.GraphicsPath path)
        {
            _graphics.DrawPath(pen, path);
        }

        /// <summary>
        /// Unlike DrawImage, this passes the caller's ImageAttributes through and does not catch
        /// drawing errors. The transform applies to this draw only and is reset so later primitives
        /// use untransformed coordinates.
        /// </summary>
        public void DrawOverlayImage(DrawImageParameters imageInfo)
        {
            var transform = imageInfo.TransformationMatrix.Clone();

            _graphics.Transform = transform;
            _graphics.DrawImage(imageInfo.Image as Bitmap, imageInfo.SourceRectangle, imageInfo.SourceRectangle.X, imageInfo.SourceRectangle.Y, imageInfo.SourceRectangle.Width,
                imageInfo.SourceRectangle.Height, imageInfo.SourceUnit, imageInfo.ImageAttributes);
            _graphics.ResetTransform();
        }

        /// <summary>
        /// A non-empty ColorMap is applied through a remap table in ImageAttributes; otherwise the
        /// source rectangle is drawn directly. An OutOfMemoryException from GDI+ is reported and
        /// logged rather than rethrown, so painting continues without the image, and the transform
        /// is still reset.
        /// </summary>
        public void DrawImage(DrawImageParameters imageInfo)
        {
            var transform = imageInfo.TransformationMatrix.Clone();

            _graphics.Transform = transform;
            if (imageInfo.ColorMap != null && imageInfo.ColorMap.Length > 0)
            {
                var imageAttr = new System.Drawing.Imaging.ImageAttributes();
                imageAttr.SetRemapTable(imageInfo.ColorMap);
                try
                {
                    _graphics.DrawImage((Bitmap)imageInfo.Image, imageInfo.SourceRectangle, imageInfo.SourceRectangle.X, imageInfo.SourceRectangle.Y,
                        imageInfo.SourceRectangle.Width, imageInfo.SourceRectangle.Height, imageInfo.SourceUnit, imageAttr);
                }
                catch (OutOfMemoryException ex)
                {
                    ex.CreateMeltavexExceptionReport(imageInfo);
                    Logging.LogExceptionReport("GraphicsRenderer.DrawImage(8 params)", ex, "Check if OutOfMemoryException is a known misleading error message");
                }
            }
            else
            {
                try
                {
                    // The same rectangle serves as both source and destination, placed by the
                    // transform set above.
                    _graphics.DrawImage((Bitmap)imageInfo.Image, imageInfo.SourceRectangle, imageInfo.SourceRectangle, imageInfo.SourceUnit);
                }
                catch (OutOfMemoryException ex)
                {
                    ex.CreateMeltavexExceptionReport(imageInfo);
                    Logging.LogExceptionReport("GraphicsRenderer.DrawImage(4 params)", ex, "Check if OutOfMemoryException is a known misleading error message");
                }
            }
            _graphics.ResetTransform();
        }

        public void DrawIcon(Icon icon, Point position)
        {
            _graphics.DrawIcon(icon, position.X, position.Y);
        }

        /// <summary>
        /// While the HDC is held, the Graphics cannot take other drawing calls, so every GetHdc
        /// must be paired with ReleaseHdc before drawing continues.
        /// </summary>
        public IntPtr GetHdc()
        {
            return _graphics.GetHdc();
        }

        public void ReleaseHdc(IntPtr hdc)
        {
            _graphics.ReleaseHdc(hdc);
        }

        public System.Drawing.Region Clip
        {
            get { return _graphics.Clip; }
            set { _graphics.Clip = value; }
        }

        public PointF DPI { get; protected set; }

        public Size ScreenSize { get; set; }

        /// <summary>
        /// Paint entry point. It binds graphics, then renders fully only when data is ready, the
        /// view has a model, and that model loaded without an exception. Otherwise the surface is
        /// cleared to black and the view draws into the whole surface rectangle with ExtraDraw told
        /// that overlays are off.
        /// </summary>
        public void RenderDocumentImage(Graphics graphics, RenderImageParameters renderParams, bool sizeChanged)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            this.SetGraphics(graphics);

            if (renderParams != null && renderParams.ImageView != null)
            {
                // Serializes painting with any other code that locks the same image view object.
                lock (renderParams.ImageView)
                {
                    this.ScreenSize = renderParams.ScreenSize;

                    // The model is cast to DicomFileDocument, so a model of any other type throws
                    // here.
                    if (renderParams.DataReady && renderParams.ImageView.DicomImage.Model != null && 
                        ((DicomFileDocument)renderParams.ImageView.DicomImage.Model).LoadException == null)
                    {
                        // Label padding is reset before any layer draws, so each paint starts from
                        // empty padding.
                        renderParams.LabelsPadding.Reset();
                        renderParams.ImageView.UpdateMaxInterpolationSize<DicomImageView>(renderParams.RecommendedInterpolationLimit,
                            renderParams.RecommendedInterpolationLimit);

                        // Overlays are drawn only when this render does not hide them and the
                        // global hide-all switch on DicomImageView is off.
                        var drawOverlayInfo = (!renderParams.HideOverlays) && (!DicomImageView.HideAllAnnotationsInAllViews);

                        // The view's GSDF is set to Emissive on every paint, before the image is
                        // drawn.
                        renderParams.ImageView.GSDF = GSDFType.Emissive; 

                        // Render the image
                        renderParams.ImageView.DrawImage(this, renderParams.ImageRectangle);

                        if (drawOverlayInfo)
                        {
                            // Layers follow the image in this order so each one paints over the
                            // ones before it: scale, findings, overlays, then references.
                            renderParams.ImageView.DrawScale(this, renderParams.ImageRectangle);
                            renderParams.ImageView.DrawFindings(this, renderParams.ImageRectangle, renderParams.SurfaceRectangle);
                            // Draw overlays like patient name, institution name etc.
                            renderParams.ImageView.DrawOverlays(this, renderParams.ImageRectangle);

                            if (!renderParams.DrawAnnotationReferences)
                            {
                                renderParams.ImageView.DrawAnnotationReferences(this, renderParams.ImageRectangle);
                            }
                        }

                        // Runs after the built-in layers and receives whether overlays were
                        // enabled.
                        renderParams.ExtraDraw(this, drawOverlayInfo);

                        // The cursor icon is drawn only when the animated cursor exists, has an
                        // icon and has its Draw flag set.
                        if (renderParams.AnimatedCursor != null && renderParams.AnimatedCursor.Draw && renderParams.AnimatedCursor.Icon != null)
                        {
                            DrawIcon(renderParams.AnimatedCursor.Icon, renderParams.AnimatedCursor.CurrentLocation);
                        }

                        // The magnifier runs last because it copies pixels from what is already
                        // painted on the surface.
                        if (renderParams.MagnifyMode)
                        {
                            DrawMagnifyImage(graphics, renderParams);
                        }
                    }
                    else
                    {
                        graphics.Clear(Color.Black);
                        if (renderParams.ImageView != null)
                        {
                            renderParams.ImageView.DrawImage(this, renderParams.SurfaceRectangle);
                            renderParams.ExtraDraw(this, false);
                        }
                    }
                }

                // Runs after the lock is released. It traces the series number, instance number
                // and elapsed milliseconds when the model has a parent.
                if (renderParams.ImageView.DicomImage.Model != null && ((DicomFileDocument)renderParams.ImageView.DicomImage.Model).Parent != null)
                {
                    Trace.WriteLine($"\t\t-------------------   Render image {((DicomFileDocument)renderParams.ImageView.DicomImage.Model).Parent.DocumentData.SeriesNumber}:{renderParams.ImageView.DicomImage.InstanceNumber}   {stopwatch.ElapsedMilliseconds} ms");
                }
            }
        }

        /// <summary>
        /// Builds a magnifier window centered on the cursor from pixels already drawn on g, then
        /// frames it in aqua.
        /// </summary>
        private void DrawMagnifyImage(Graphics g, RenderImageParameters renderParams)
        {
            // Nothing is drawn when the cursor lies outside the surface rectangle.
            if (!renderParams.SurfaceRectangle.Contains(renderParams.CursorPosition))
            {
                return;
            }
            // The window is MagnifyWindowSize square and centered on the cursor. For example, size
            // 100 at cursor (300,200) gives the rectangle (250,150,100,100).
            var region = new Rectangle(renderParams.CursorPosition.X, renderParams.CursorPosition.Y,
                (int)renderParams.MagnifyWindowSize, (int)renderParams.MagnifyWindowSize);
            region.Location = new Point(renderParams.CursorPosition.X - region.Width / 2, renderParams.CursorPosition.Y - region.Height / 2);

            int dx = renderParams.SurfaceRectangle.X - renderParams.ImageRectangle.X;
            int dy = renderParams.SurfaceRectangle.Y - renderParams.ImageRectangle.Y;

            // The capture size is the window size times Magnification, truncated to int.
            var destRegion = new Rectangle(renderParams.CursorPosition.X, renderParams.CursorPosition.Y,
                (int)(renderParams.MagnifyWindowSize * renderParams.Magnification), (int)(renderParams.MagnifyWindowSize * renderParams.Magnification));
            destRegion.Location = new Point(renderParams.CursorPosition.X - destRegion.Width / 2 + dx, renderParams.CursorPosition.Y - destRegion.Height / 2 + dy);

            {
                using (Bitmap bmp = new Bitmap(destRegion.Width, destRegion.Height, g))
                {
                    using (Graphics g2 = Graphics.FromImage(bmp))
                    {
                        // Both device contexts are released before g.DrawImage below, since a
                        // Graphics whose HDC is held cannot draw.
                        var graphicsHdc = g.GetHdc();
                        var bmpHdc = g2.GetHdc();

                        // Copies a bitmap-sized block centered on the cursor from the painted
                        // surface into the bitmap.
                        BitBlt(bmpHdc, 0, 0, bmp.Width, bmp.Height, graphicsHdc, renderParams.CursorPosition.X - bmp.Width / 2,
                            renderParams.CursorPosition.Y - bmp.Height / 2, 0x00CC0020);

                        g2.ReleaseHdc(bmpHdc);
                        g.ReleaseHdc(graphicsHdc);
                    }
                    // Scales the capture into the window. With window 100 and Magnification 0.5, a
                    // 50x50 block is drawn at double size; with Magnification 2, a 200x200 block
                    // is drawn at half size.
                    g.DrawImage(bmp, region, new Rectangle(Point.Empty, bmp.Size), GraphicsUnit.Pixel);
                }

                // A 1-pixel aqua frame marks the window edge.
                using (Brush brush = new SolidBrush(Color.Aqua))
                {
                    using (Pen pen = new Pen(brush, 1))
                    {
                        g.DrawRectangle(pen, region);
                    }
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops the Graphics reference; the Graphics itself is not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _graphics = null;
            }
        }
        #endregion
    }
}
