using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// This interface allows to abstract the rendering system.
    /// This will allow for faster image processing without any burden to upgrade CalbeTro if ever we decided to implement a new rendering system.
    /// </summary>
    public interface IGraphicsRenderer : IDisposable
    {
        /// <summary>
        /// Determines if the renderer actually uses a secondary buffer.
        /// </summary>
        bool CanUseDoubleBuffer { get; }

        /// <summary>
        /// Renders the document image into a GDI+ Graphics; sizeChanged indicates the target size
        /// changed since the last render.
        /// </summary>
        void RenderDocumentImage(System.Drawing.Graphics g, RenderImageParameters renderParams, bool sizeChanged);

        void DrawString(string s, Font font, Brush brush, PointF position);
        SizeF MeasureString(string s, Font font);
        void DrawRectangle(Pen pen, RectangleF rect);
        void DrawLine(Pen pen, PointF[] points);
        void DrawPoint(Brush brush, PointF position);
        void DrawCircle(Pen pen, PointF center, float radius);
        void DrawEllipse(Pen pen, RectangleF rect);
        void DrawPolygon(Pen pen, PointF[] points);
        /// <summary>
        /// borderPen is optional; when null only the fill is drawn.
        /// </summary>
        void DrawFilledPolygon(SolidBrush fillBrush, PointF[] points, Pen borderPen = null);
        void DrawPath(Pen pen, GraphicsPath path);
        void DrawOverlayImage(DrawImageParameters imageInfo);
        void DrawIcon(Icon icon, Point position);
        void DrawImage(DrawImageParameters imageInfo);
        /// <summary>
        /// Each GetHdc call must be paired with ReleaseHdc, since GDI+ drawing is blocked while the
        /// device context is held.
        /// </summary>
        System.IntPtr GetHdc();
        void ReleaseHdc(System.IntPtr hdc);

        Region Clip { get; set; }
        /// <summary>
        /// DPI holds horizontal and vertical resolution as X and Y.
        /// </summary>
        PointF DPI { get; }
        Size ScreenSize { get; set; }
    }
}
