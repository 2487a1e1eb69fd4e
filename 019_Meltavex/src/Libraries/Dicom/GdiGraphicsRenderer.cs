/*
 * Implements IGraphicsRenderer over one System.Drawing.Graphics supplied at construction,
 * forwarding each draw, measure, clip and device-context call to it. Most methods pass their
 * arguments straight through. Points, circles and remapped images first build the rectangle, pen
 * or ImageAttributes that GDI+ expects. DPI and ScreenSize are read once from that Graphics in the
 * constructor.
 */
namespace Meltavex.Libraries.Dicom {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;

    public class GdiGraphicsRenderer : IGraphicsRenderer {
        private System.Drawing.Graphics gdiGraphics;
        private PointF dpi;
        private Size screenSize;

        public GdiGraphicsRenderer(System.Drawing.Graphics g) {
            this.gdiGraphics = g;
            this.DPI = new PointF(g.DpiX, g.DpiY);
            // The visible clip size is truncated by the int cast, so a clip 800.7 wide gives a
            // ScreenSize width of 800.
            this.ScreenSize = new Size((int)g.VisibleClipBounds.Size.Width, (int)g.VisibleClipBounds.Size.Height);
        }

        public void DrawString(string s, Font font, Brush brush, PointF position) {
            gdiGraphics.DrawString(s, font, brush, position);
        }

        public SizeF MeasureString(string s, Font font) {
            return gdiGraphics.MeasureString(s, font);
        }

        public void DrawRectangle(Pen pen, RectangleF rect) {
            // Unpacks the RectangleF into the float X, Y, width and height overload.
            gdiGraphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawLine(Pen pen, PointF[] points) {
            // Draws connected segments through the points in order, without closing the shape as
            // DrawPolygon does.
            gdiGraphics.DrawLines(pen, points);
        }

        public void DrawPoint(Brush brush, PointF position) {
            // A point is the outline of a 2x2 rectangle drawn with a 2-wide pen made from the
            // brush, centred on the position; for (10,10) the rectangle spans (9,9) to (11,11).
            DrawRectangle(new Pen(brush, 2), new RectangleF(position.X - 1, position.Y - 1, 2, 2));
        }

        public void DrawCircle(Pen pen, PointF center, float radius) {
            // Builds the circle's bounding square; centre (50,40) with radius 5 gives the
            // rectangle (45,35,10,10).
            RectangleF r = new RectangleF(center.X - radius, center.Y - radius, radius * 2, radius * 2);
            gdiGraphics.DrawEllipse(pen, r);
        }

        public void DrawEllipse(Pen pen, RectangleF rect) {
            gdiGraphics.DrawEllipse(pen, rect);
        }

        public void DrawPolygon(Pen pen, PointF[] points) {
            gdiGraphics.DrawPolygon(pen, points);
        }

        public void DrawPath(Pen pen, GraphicsPath path) {
            gdiGraphics.DrawPath(pen, path);
        }

        public void DrawOverlayImage(Bitmap image, Rectangle destRect, Rectangle sourceRect, GraphicsUnit graphicsUnit, ImageAttributes imageAttr)
        {
            gdiGraphics.DrawImage(image, destRect, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, graphicsUnit, imageAttr);
        }

        public void DrawImage(object image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit) {
            // The image is cast to Bitmap, so passing any other type throws InvalidCastException.
            gdiGraphics.DrawImage((Bitmap)image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit);            
        }

        public void DrawImage(object image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ColorMap[] colorMap) {
            ImageAttributes imageAttribute = new ImageAttributes();
            // The remap table is applied only when there are entries; a null or empty map draws
            // through default ImageAttributes, leaving colours unchanged.
            if (colorMap != null && colorMap.Length > 0) {
                imageAttribute.SetRemapTable(colorMap);
            }
            gdiGraphics.DrawImage((Bitmap)image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit, imageAttribute);            
        }

        public void DrawIcon(Icon icon, Point position) {
            gdiGraphics.DrawIcon(icon, position.X, position.Y);
        }

        /// <summary>
        /// While the returned HDC is held, the GDI+ rule is that the Graphics cannot be drawn on,
        /// so every GetHdc needs a matching ReleaseHdc first.
        /// </summary>
        public IntPtr GetHdc() {
            return gdiGraphics.GetHdc();
        }

        public void ReleaseHdc(IntPtr hdc) {
            gdiGraphics.ReleaseHdc(hdc);
        }

        public System.Drawing.Region Clip {
            get { return gdiGraphics.Clip; }
            set { gdiGraphics.Clip = value; }
        }

        /// <summary>
        /// Dots per inch of the monitor in the X and Y direction.
        /// </summary>
        public PointF DPI {
            get { return dpi; }
            // The protected setter means only the constructor or a subclass can change DPI.
            protected set { dpi = value; }
        }

        public Size ScreenSize {
            get { return screenSize; }
            set { screenSize = value; }
        }
    }
}
