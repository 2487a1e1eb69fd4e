using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Drawing surface handed to IFindingsProvider.Draw, so annotation and finding code draws
    /// through it rather than through one fixed Graphics type.
    /// </summary>
    public interface IGraphicsRenderer
    {
        void DrawString(string s, Font font, Brush brush, PointF position);

        SizeF MeasureString(string s, Font font);

        void DrawRectangle(Pen pen, RectangleF rect);

        void DrawLine(Pen pen, PointF[] points);

        void DrawPoint(Brush brush, PointF position);

        void DrawCircle(Pen pen, PointF center, float radius);

        void DrawEllipse(Pen pen, RectangleF rect);

        void DrawPolygon(Pen pen, PointF[] points);

        void DrawPath(Pen pen, GraphicsPath path);

        /// <summary>
        /// sourceRect is read in graphicsUnit; imageAttr applies colour and transparency
        /// adjustments while drawing.
        /// </summary>
        void DrawOverlayImage(Bitmap image, Rectangle destRect, Rectangle sourceRect,
            GraphicsUnit graphicsUnit, ImageAttributes imageAttr);

        void DrawIcon(Icon icon, Point position);

        /// <summary>
        /// image is typed as object, so the renderer decides which image types it accepts.
        /// </summary>
        void DrawImage(object image, Rectangle destRect, int srcX, int srcY, int srcWidth,
            int srcHeight, GraphicsUnit srcUnit);

        /// <summary>
        /// colorMap gives colour remappings applied to the image while drawing.
        /// </summary>
        void DrawImage(object image, Rectangle destRect, int srcX, int srcY, int srcWidth,
            int srcHeight, GraphicsUnit srcUnit, ColorMap[] colorMap);

        /// <summary>
        /// Every handle returned here must be passed back to ReleaseHdc before the surface is used
        /// again for drawing.
        /// </summary>
        IntPtr GetHdc();

        void ReleaseHdc(IntPtr hdc);

        /// <summary>
        /// Gets or sets the region of the drawing surface.
        /// </summary>
        Region Clip { set; get; }

        /// <summary>
        /// Gets the horizontal and vertical resolution, in dots per inch, of the display device.
        /// </summary>
        PointF DPI { get; }

        /// <summary>
        /// Gets or sets the horizontal and vertical size, in pixels, of the display device.
        /// </summary>
        Size ScreenSize { set; get; }
    }
}
