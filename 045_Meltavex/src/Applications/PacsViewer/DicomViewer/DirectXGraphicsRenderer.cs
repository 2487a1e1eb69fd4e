/*
 * Draws DICOM images and their vector overlays through Direct3D 9 (SlimDX), and exposes a GDI-like
 * drawing surface of strings, lines, rectangles, polygons, paths, icons and images on a shared
 * Sprite and device. RenderDocumentImage is the entry point. It rebuilds the device, swap chain,
 * sprite, pixel effect and image texture as needed, computes the window slope and intercept, and
 * opens a scene. It then lets the image view call back into the drawing methods and presents the
 * frame, or falls back to GDI to print an error. Image textures live in a static dictionary keyed
 * by adapter. Device lost and reset events release resources and clear the lost flag.
 */
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.DicomViewer.Views;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Libraries.WindowsControls.Win32;
using Meltavex.Pacs.ViewerDicomImaging;
using SlimDX;
using SlimDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using Matrix = SlimDX.Matrix;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Most drawing methods reach the device through _sprite.Device, so either SetGraphics or a
    /// successful InitializeGraphics must run before any of them is called.
    /// </summary>
    internal class DirectXGraphicsRenderer : IGraphicsRenderer, IDisposable
    {
        /// <summary>
        /// Static, so every renderer instance on the same adapter reads and replaces the same
        /// CustomTexture entry. Disposing or recreating a texture through one instance therefore
        /// changes what the others draw.
        /// </summary>
        private static Dictionary<AdapterInformation, DirectXConfiguration.CustomTexture> _imageDisplayTextures =
            new Dictionary<AdapterInformation, DirectXConfiguration.CustomTexture>();

        /// <summary>
        /// Obtained from the adapter's device control in InitializeGraphics. CleanupGraphics only
        /// drops this reference and does not dispose it.
        /// </summary>
        private Device _device;
        /// <summary>
        /// Bound to the window handle passed to InitializeGraphics, and rebuilt whenever the
        /// surface size changes or the device is replaced.
        /// </summary>
        private SwapChain _swapChain;
        private AdapterInformation _adapter;
        /// <summary>
        /// Every primitive, text and texture draw goes through this sprite. It is either injected
        /// by SetGraphics or created in InitializeGraphics on the current device.
        /// </summary>
        private Sprite _sprite;
        /// <summary>
        /// Loaded from an embedded resource by InitializePixelEffect. It stays null if loading
        /// failed, and DrawTexture and DrawBitmap then draw the texture without any shader.
        /// </summary>
        private Effect _pixelEffect;
        /// <summary>
        /// Created lazily by GetDXLine and released in DisposeImageDisplay.
        /// </summary>
        private Line _line;
        /// <summary>
        /// Cached overlay texture, reused by DrawOverlayImage while both the image and the source
        /// size stay the same as on the previous call.
        /// </summary>
        private Texture _overlayDisplayTexture;
        /// <summary>
        /// The last image drawn as an overlay. DrawOverlayImage compares the next image against it
        /// to decide whether the texture must be refilled.
        /// </summary>
        private Image _oldImage;
        /// <summary>
        /// Source size last copied into the overlay texture. It starts at 0x0, so the first overlay
        /// of any size counts as changed.
        /// </summary>
        private Size _overlayDisplayTextureSize = new Size(0, 0);
        /// <summary>
        /// Set when TestCooperativeLevel, BeginScene-time calls or Present report a lost device.
        /// While it is true, RenderDocumentImage returns before drawing, and the next
        /// InitializeGraphics rebuilds the graphics objects.
        /// </summary>
        private bool _deviceLost = false;
        /// <summary>
        /// Monitor bounds, read once when the adapter is first chosen and then passed to
        /// UpdateMaxSize as the monitor size.
        /// </summary>
        private Rectangle _monitorRect;
        /// <summary>
        /// Limits error logging to the first failure in a run. A successful Present clears it, so a
        /// later failure is logged again.
        /// </summary>
        private bool _directXErrorLogged = false;
        /// <summary>
        /// GDI font for the fallback error text, six points larger than the default control font.
        /// </summary>
        private Font _errorFont = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 6f);
        /// <summary>
        /// Direct3D fonts cached by a hash of the GDI font's description and style. Each is created
        /// on the device current at the time and is disposed in DisposeImageDisplay.
        /// </summary>
        private Dictionary<int, SlimDX.Direct3D9.Font> _fonts = new Dictionary<int, SlimDX.Direct3D9.Font>();
        /// <summary>
        /// Records that BeginScene ran, so the finally block calls EndScene only for a scene that
        /// was actually opened.
        /// </summary>
        private bool _sceneBegan = false;
        /// <summary>
        /// Render target slot used both when binding the back buffer and when reading it back for
        /// magnification.
        /// </summary>
        private int _renderTargetIndex = 0;
        /// <summary>
        /// Filled on the first UpdateMaxSize call from the device's capabilities.
        /// </summary>
        private Capabilities _cachedCapabilities = null;
        /// <summary>
        /// Counts completed renders across all instances. The number is only written into the error
        /// log.
        /// </summary>
        private static int DrawnImages = 0; // used for debug

        /// <summary>
        /// Constructs a new DirectXGraphicsRenderer object.
        /// </summary>
        public DirectXGraphicsRenderer()
        {
            // Identity mapping, which stays in effect until RenderDocumentImage computes window
            // values from the image.
            this.Slope = 1f;
            this.Intercept = 0f;
        }

        /// <summary>
        /// Create the 2D image display texture to use.
        /// </summary>
        /// <param name="width">The size of the texture in the horizontal direction.</param>
        /// <param name="height">The size of the texture in the vertical direction.</param>
        /// <param name="format">The SlimDX Format enumeration to use to create the texture.</param>
        public void CreateImageDisplayTexture(int width, int height, Format format)
        {
            // Creates or replaces the display texture for the current adapter whenever the
            // normalized size or the format differs from the cached entry. The cached entry is
            // updated in place before the texture is created.
            bool destroyAndCreateTexture = false;
            // Devices that report the Pow2 capability need texture sizes passed through
            // DirectXConfiguration.NormalizeInt. Other devices use the requested size as is.
            bool needsPowerOf2 = ((_sprite.Device.Capabilities.TextureCaps & TextureCaps.Pow2) == TextureCaps.Pow2);
            width = needsPowerOf2 ? DirectXConfiguration.NormalizeInt(width) : width;
            height = needsPowerOf2 ? DirectXConfiguration.NormalizeInt(height) : height;

            DirectXConfiguration.CustomTexture imageTextures;
            // The first call for an adapter adds an empty entry. Later calls change that same
            // object, so other instances on the adapter see the new size and format.
            if (!_imageDisplayTextures.ContainsKey(_adapter))
            {
                imageTextures = new DirectXConfiguration.CustomTexture();
                _imageDisplayTextures.Add(_adapter, imageTextures);
            }
            else
            {
                imageTextures = _imageDisplayTextures[_adapter];
            }

            // The check runs after normalization, so the size compared against the device limits
            // is the normalized one. The NotSupportedException message is shown on screen by
            // RenderDocumentImage rather than logged.
            if ((_sprite.Device.Capabilities.MaxTextureHeight < height) ||
                (_sprite.Device.Capabilities.MaxTextureWidth < width))
            {
                throw new NotSupportedException(string.Format(Strings.R_DirectXRenderer0001,
                    _sprite.Device.Capabilities.MaxTextureWidth, _sprite.Device.Capabilities.MaxTextureHeight));
            }

            // The recorded size and format are overwritten before the texture exists. If creation
            // then throws, the entry already holds the new values and its texture is the old one
            // or null.
            if (imageTextures.ImageTextureSize.Width != width)
            {
                imageTextures.ImageTextureSize.Width = width;
                destroyAndCreateTexture = true;
            }

            if (imageTextures.ImageTextureSize.Height != height)
            {
                imageTextures.ImageTextureSize.Height = height;
                destroyAndCreateTexture = true;
            }

            if (imageTextures.Format != format)
            {
                imageTextures.Format = format;
                destroyAndCreateTexture = true;
            }

            // A null texture, for example after DisposeImageDisplay, forces creation even when
            // size and format match.
            if (destroyAndCreateTexture || (imageTextures.ImageDisplayTexture == null))
            {
                // The old texture is released before the replacement is created, so at most one
                // display texture exists per adapter.
                if (imageTextures.ImageDisplayTexture != null)
                {
                    imageTextures.ImageDisplayTexture.Dispose();
                }

                // One mip level in the default pool, so it must be released when the device is
                // lost. OnDeviceLost does that through DisposeImageDisplay.
                imageTextures.ImageDisplayTexture = new Texture(_sprite.Device,
                    imageTextures.ImageTextureSize.Width,
                    imageTextures.ImageTextureSize.Height,
                    1,
                    Usage.Dynamic,
                    imageTextures.Format,
                    Pool.Default);
            }
        }

        /// <summary>
        /// Holds the distribution of colors used for a color mapped image.
        /// </summary>
        private Texture ColorizeTexture { get; set; }

        /// <summary>
        /// Turn on colored image rendering.
        /// </summary>
        private bool Colorize { get; set; }

        /// <summary>
        /// The image texture being used by the directx control.
        /// </summary>
        private DirectXConfiguration.CustomTexture ImageTexture
        {
            get
            {
                // Returns null until CreateImageDisplayTexture has run for the current adapter.
                // InitializeGraphics tests for null, while DrawTexture and DrawBitmap use the
                // result directly.
                if (_imageDisplayTextures.ContainsKey(_adapter))
                {
                    return _imageDisplayTextures[_adapter];
                }
                return null;
            }
        }

        /// <summary>
        /// Create a light normalized color map.
        /// </summary>
        /// <param name="colorMap">The color map distribtuion of colors.</param>
        private unsafe void CreateColorMapTexture(ColorMap[] colorMap)
        {
            // Reset on every call, so a null map turns colorizing off. The previous
            // ColorizeTexture is still kept in that case.
            Colorize = false;
            if ((colorMap != null))
            {
                // A non-null map always rebuilds the lookup texture, even when it is the same map
                // as last time.
                if ((ColorizeTexture != null))
                {
                    ColorizeTexture.Dispose();
                }
                // One 4-byte texel for each of the 256 possible 8-bit input values.
                int colorMapSize = 256;
                Colorize = true;

                // A 256x1 lookup texture. Only level 0 is locked and written.
                ColorizeTexture = new Texture(_sprite.Device, colorMapSize, 1, 0, Usage.Dynamic, Format.X8R8G8B8, Pool.Default);
                // With height 1 there is a single row, so texels are addressed directly as index
                // times 4 and the pitch is not needed.
                byte* colorMapPtr = (byte*)(ColorizeTexture.LockRectangle(0, LockFlags.None).Data.DataPointer);
                int tempPtr = 0;

                //Generate 1-1 relationship for colors.
                if (colorMap.Length < colorMapSize)
                {
                    for (int i = 0; i < colorMapSize; i++)
                    {
                        tempPtr = i * 4;
                        *(colorMapPtr + tempPtr) = (byte)i;
                        *(colorMapPtr + tempPtr + 1) = (byte)i;
                        *(colorMapPtr + tempPtr + 2) = (byte)i;
                        *(colorMapPtr + tempPtr + 3) = 255;
                    }
                }

                //Color provided map
                for (int i = 0; i < colorMap.Length; i++)
                {
                    // The slot is chosen by the blue component of OldColor. For example OldColor.B
                    // = 10 writes bytes 40 to 43. The bytes go in B, G, R, A order to match the
                    // in-memory layout of X8R8G8B8, and the fourth byte is always 255.
                    tempPtr = colorMap[i].OldColor.B * 4;
                    *(colorMapPtr + tempPtr) = colorMap[i].NewColor.B;
                    *(colorMapPtr + tempPtr + 1) = colorMap[i].NewColor.G;
                    *(colorMapPtr + tempPtr + 2) = colorMap[i].NewColor.R;
                    *(colorMapPtr + tempPtr + 3) = 255;
                }
                ColorizeTexture.UnlockRectangle(0);
            }
        }

        /// <summary>
        /// Injects an externally owned sprite, adapter and effect. This lets the drawing methods
        /// and CreateImageDisplayTexture work without going through InitializeGraphics.
        /// </summary>
        public void SetGraphics(SlimDX.Direct3D9.Sprite sprite, AdapterInformation adapter, Effect pixelEffect)
        {
            _sprite = sprite;
            _adapter = adapter;
            _pixelEffect = pixelEffect;
        }

        /// <summary>
        /// Draws a string.
        /// </summary>
        /// <param name="brush">The brush to draw the string with.</param>
        /// <param name="position">The position to draw the string. This is the top left pixel of the string.</param>
        public void DrawString(string s, Font font, Brush brush, PointF position)
        {
            // The vertex format is switched for text and then restored, so later
            // DrawUserPrimitives calls keep the format they expect. The brush must be a
            // SolidBrush, because the cast throws for any other brush, and the position is
            // truncated to whole pixels.
            VertexFormat oldFmt = _sprite.Device.VertexFormat;
            _sprite.Device.VertexFormat = VertexFormat.Position | VertexFormat.Texture1 | VertexFormat.Diffuse;
            GetDXFont(font).DrawString(_sprite, s, (int)position.X, (int)position.Y, new SlimDX.Color4(((SolidBrush)brush).Color));
            _sprite.Device.VertexFormat = oldFmt;
            // Flushing submits the queued sprite text now, so it keeps its place relative to
            // primitives drawn afterwards.
            _sprite.Flush();
        }

        public SizeF MeasureString(string s, Font font)
        {
            // Measured as a single line, so line breaks in the text are not wrapped. Only the
            // width and height of the resulting rectangle are returned.
            Rectangle textArea = GetDXFont(font).MeasureString(_sprite, s, DrawTextFormat.SingleLine);
            return new SizeF(textArea.Width, textArea.Height);
        }

        /// <summary>
        /// Draws a nonrotated outlined rectangle.
        /// </summary>
        /// <param name="pen">The pen to draw the rectangle with.</param>
        /// <param name="rect">The rectangle to draw.</param>
        public void DrawRectangle(Pen pen, RectangleF rect)
        {
            // Five points, with the last repeating the first. For thick pens this makes DrawLine
            // take its closed-figure branch and fill the final corner.
            PointF[] points = new PointF[]{
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, rect.Bottom),
                new PointF(rect.Left, rect.Top)};
            DrawLine(pen, points);
        }

        public void DrawLine(Pen pen, PointF[] points)
        {
            // Alpha test and alpha blending are turned off while lines are drawn and restored
            // afterwards, so line colors are written without transparency.
            int oldAlphaTest = _sprite.Device.GetRenderState(RenderState.AlphaTestEnable);
            int oldAB = _sprite.Device.GetRenderState(RenderState.AlphaBlendEnable);

            _sprite.Device.SetRenderState(RenderState.AlphaTestEnable, false);
            _sprite.Device.SetRenderState(RenderState.AlphaBlendEnable, false);

            // One-pixel pens use a hardware line strip, so N points draw N-1 connected lines. Each
            // point is shifted one pixel right and down, the same offset DrawFilledPolygon uses.
            if (pen.Width == 1)
            {
                DirectXGraphicsRenderer.CustomVertex.PositionColored[] verts = Array.ConvertAll(points, point => new DirectXGraphicsRenderer.CustomVertex.PositionColored(
                    new Vector3(point.X + 1, point.Y + 1, 0), pen.Color));
                _sprite.Device.DrawUserPrimitives(
                    PrimitiveType.LineStrip, 0, verts.Length - 1, verts);
            }
            else
            {
                // Thicker pens draw each segment as a quad of two triangles whose width equals
                // pen.Width, centered on the segment.
                CustomVertex.PositionColored[] curVerts = new CustomVertex.PositionColored[4];
                CustomVertex.PositionColored[] newSide = new CustomVertex.PositionColored[6];
                CustomVertex.PositionColored[] prevVerts = null;
                CustomVertex.PositionColored[] firstVerts = new CustomVertex.PositionColored[2];
                // Half the pen width on each side of the segment's center line.
                float offset = pen.Width / 2;
                // Fewer than two points draw nothing.
                if (points.Length > 1)
                {
                    Vector2 lastPoint = new Vector2(points[0].X, points[0].Y);
                    for (int i = 1; i < points.Length; i++)
                    {
                        Vector2 currPoint = new Vector2(points[i].X, points[i].Y);
                        Vector2 dir = currPoint - lastPoint;
                        // Combined with the +X and -Y signs below, the effective offset is (dy,
                        // -dx) times half the width, which is perpendicular to the segment. For
                        // (0,0) to (10,0) at width 4 this gives corners (0,-2), (0,2), (10,-2) and
                        // (10,2).
                        Vector2 perp = new Vector2(dir.Y, dir.X);
                        perp.Normalize();
                        perp *= offset;

                        curVerts[0] = new CustomVertex.PositionColored(lastPoint.X + perp.X, lastPoint.Y - perp.Y, pen.Color);
                        curVerts[1] = new CustomVertex.PositionColored(lastPoint.X - perp.X, lastPoint.Y + perp.Y, pen.Color);
                        curVerts[2] = new CustomVertex.PositionColored(currPoint.X + perp.X, currPoint.Y - perp.Y, pen.Color);
                        curVerts[3] = new CustomVertex.PositionColored(currPoint.X - perp.X, currPoint.Y + perp.Y, pen.Color);
                        // Four vertices in strip order yield the segment's two triangles.
                        _sprite.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 0, 2, curVerts);

                        // From the second segment on, the join between segments is filled from the
                        // previous segment's end corners and this segment's start corners, so the
                        // corners show no notch.
                        if (prevVerts != null)
                        {
                            newSide[0] = new CustomVertex.PositionColored(currPoint.X, currPoint.Y, pen.Color);
                            newSide[1] = curVerts[0];
                            newSide[2] = prevVerts[1];
                            newSide[3] = curVerts[1];
                            newSide[4] = prevVerts[0];
                            newSide[5] = curVerts[0];
                            _sprite.Device.DrawUserPrimitives(PrimitiveType.TriangleList, 0, 4, newSide);
                        }

                        if (prevVerts == null)
                        {
                            prevVerts = new CustomVertex.PositionColored[2];
                        }

                        // The end corners of this segment become the inputs for the next join.
                        prevVerts[0] = curVerts[2];
                        prevVerts[1] = curVerts[3];

                        // The first segment's start corners are kept so that a figure whose last
                        // point equals its first can be joined back to its start.
                        if (i == 1)
                        {
                            firstVerts[0] = curVerts[0];
                            firstVerts[1] = curVerts[1];
                        }
                        else if (i + 1 == points.Length && points[0] == points[i])
                        {
                            newSide[0] = new CustomVertex.PositionColored(currPoint.X, currPoint.Y, pen.Color);
                            newSide[1] = firstVerts[0];
                            newSide[2] = prevVerts[1];
                            newSide[3] = firstVerts[1];
                            newSide[4] = prevVerts[0];
                            newSide[5] = firstVerts[0];
                            _sprite.Device.DrawUserPrimitives(PrimitiveType.TriangleList, 0, 4, newSide);
                        }

                        lastPoint = currPoint;
                    }
                }
            }

            // The caller's alpha test and blend states are restored for both pen widths.
            _sprite.Device.SetRenderState(RenderState.AlphaTestEnable, oldAlphaTest);
            _sprite.Device.SetRenderState(RenderState.AlphaBlendEnable, oldAB);

            // Submits any sprite batch so later sprite draws do not reorder around these
            // primitives.
            _sprite.Flush();
        }

        public void DrawPoint(Brush brush, PointF position)
        {
            // The pen is created only to carry the brush's color into the vertices.
            Pen p = new Pen(brush, 1);
            // The points are drawn better if the size of the rectangle is 3x3 with
            // the point centered.
            RectangleF rect = new RectangleF(position.X - 1, position.Y - 1, 3, 3);
            // The four corners are listed in strip order, so two triangles cover the 3x3 square
            // centered on the point. Render states are left unchanged and the sprite is not
            // flushed here.
            CustomVertex.PositionColored[] verts = Array.ConvertAll(
                                    new PointF[]{
                                        new PointF(rect.Left, rect.Bottom),
                                        new PointF(rect.Left, rect.Top),
                                        new PointF(rect.Right, rect.Bottom),
                                        new PointF(rect.Right, rect.Top)
                                    }, point => { return new CustomVertex.PositionColored(point.X, point.Y, p.Color); });
            _sprite.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 0, 2, verts);
        }

        public void DrawCircle(Pen pen, PointF center, float radius)
        {
            // The bounding box is 2r square around the center. DrawPath flattens the ellipse into
            // a closed polyline before it is drawn.
            RectangleF rect = new RectangleF(center.X - radius, center.Y - radius, radius * 2, radius * 2);
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(rect);
            DrawPath(pen, path);
        }

        public void DrawEllipse(Pen pen, RectangleF rect)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(rect);
            DrawPath(pen, path);
        }

        /// <summary>
        /// The first point is appended so the outline closes. An empty array throws at points[0].
        /// </summary>
        public void DrawPolygon(Pen pen, PointF[] points)
        {
            List<PointF> pointList = new List<PointF>(points);
            pointList.Add(points[0]);
            DrawLine(pen, pointList.ToArray());
        }

        public void DrawFilledPolygon(SolidBrush fillBrush, PointF[] points, Pen borderPen = null)
        {
            // Vertices carry the fill color and get the same one-pixel offset as thin lines, so
            // fill and border line up.
            CustomVertex.PositionColored[] polyPoints = Array.ConvertAll(
                                    points, point => { return new CustomVertex.PositionColored(point.X + 1, point.Y + 1, fillBrush.Color); });
            VertexFormat oldFmt = this._sprite.Device.VertexFormat;
            int oldAB = _sprite.Device.GetRenderState(RenderState.AlphaBlendEnable);
            int oldAlphaTest = _sprite.Device.GetRenderState(RenderState.AlphaTestEnable);
            // The vertex format is set to match PositionColored, and blending and alpha test are
            // turned off, so the fill is opaque. All three are restored at the end.
            _sprite.Device.VertexFormat = VertexFormat.Diffuse | VertexFormat.Position;
            _sprite.Device.SetRenderState(RenderState.AlphaBlendEnable, false);
            _sprite.Device.SetRenderState(RenderState.AlphaTestEnable, false);
            _sprite.Device.DrawUserPrimitives(PrimitiveType.TriangleList, polyPoints.Length - 2, polyPoints);
            // The border is drawn after the fill so it stays on top. DrawLine saves and restores
            // its own render states inside this block.
            if (borderPen != null)
            {
                DrawPolygon(borderPen, points);
            }
            _sprite.Device.VertexFormat = oldFmt;
            _sprite.Device.SetRenderState(RenderState.AlphaBlendEnable, oldAB);
            _sprite.Device.SetRenderState(RenderState.AlphaTestEnable, oldAlphaTest);
        }

        /// <summary>
        /// Flattens curves into line points, then cuts the path into figures. A figure ends at the
        /// point before the next Start tag, at the point carrying CloseSubpath, or at the last
        /// point. For a lone ellipse flattened to n points, nothing is drawn at index 0, and at
        /// index n-1 the points 0 to n-1 are drawn closed.
        /// </summary>
        public void DrawPath(Pen pen, GraphicsPath path)
        {
            path.Flatten();
            int lastEnd = 0;
            for (int i = lastEnd; i < path.PointCount; i++)
            {
                // New figure starts when type is FigureStart (0x00)
                // New figure can also start from CloseSubpath tag (0x80)
                bool newFigure = ((path.PathTypes[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start);
                // Figure ENDS when the next point is a start tag or there are no more points
                // can start from CloseSubpath tag (0x80)
                bool lastPoint = (i + 1 == path.PointCount);
                bool closeFigure = ((path.PathTypes[i] & (byte)PathPointType.CloseSubpath) != 0);

                if (newFigure || lastPoint || closeFigure)
                {
                    // At a Start tag the current point belongs to the next figure, so the figure
                    // being closed ends one point earlier.
                    int drawStart = (newFigure ? i - 1 : i);
                    // Needs at least two points, so a lone Start point draws nothing.
                    if (lastEnd < drawStart)
                    {
                        DrawPathSegment(pen, new ArraySegment<PointF>(path.PathPoints, lastEnd, drawStart - lastEnd + 1), closeFigure);
                    }
                }
                if (newFigure)
                {
                    // Only a Start tag moves the beginning of the next figure.
                    lastEnd = i;
                }
            }
        }

        /// <summary>
        /// Copies a GDI bitmap into an A8R8G8B8 texture, scaling it down to fit the device limits
        /// if needed, and draws it with the sprite under the caller's transform. Image must be a
        /// Bitmap, because the as-cast yields null otherwise.
        /// </summary>
        public unsafe void DrawOverlayImage(DrawImageParameters imageInfo)
        {
            bool redraw = false;
            float distortion = 0;

            Bitmap image = imageInfo.Image as Bitmap;

            Rectangle sourceRectangle = imageInfo.SourceRectangle;
            Size maxSizes = new Size(_sprite.Device.Capabilities.MaxTextureWidth, _sprite.Device.Capabilities.MaxTextureHeight);

            // On devices that report Pow2, the texture dimensions are passed through NormalizeInt.
            bool needsPowerOf2 = ((_sprite.Device.Capabilities.TextureCaps & TextureCaps.Pow2) == TextureCaps.Pow2);

            int displayWidth = needsPowerOf2 ? DirectXConfiguration.NormalizeInt(sourceRectangle.Width) : sourceRectangle.Width;
            int displayHeight = needsPowerOf2 ? DirectXConfiguration.NormalizeInt(sourceRectangle.Height) : sourceRectangle.Height;

            // If either dimension exceeds the device limit, both are set to the maximum, so the
            // texture may become larger than needed on the other side.
            if ((displayWidth > maxSizes.Width) || (displayHeight > maxSizes.Height))
            {
                displayWidth = maxSizes.Width;
                displayHeight = maxSizes.Height;
            }

            // Uses the smaller ratio so the whole source fits. For a 5000x3000 source with a
            // 4096x4096 limit and no Pow2, the ratio is min(0.8192, 1.365) = 0.8192, and the
            // rectangle becomes 4096x2457.
            if ((sourceRectangle.Width > displayWidth) ||
                (sourceRectangle.Height > displayHeight))
            {
                distortion = (float)displayWidth / (float)sourceRectangle.Width;
                if (distortion > (float)displayHeight / (float)sourceRectangle.Height)
                {
                    distortion = (float)displayHeight / (float)sourceRectangle.Height;
                }
                sourceRectangle = new Rectangle((int)(sourceRectangle.X * distortion),
                    (int)(sourceRectangle.Y * distortion),
                    (int)(sourceRectangle.Width * distortion),
                    (int)(sourceRectangle.Height * distortion));

                // Tells the refill step to resample the bitmap by the same factor.
                redraw = true;
            }

            // The texture is refilled when the source size or the image differs from the previous
            // call, or when no texture exists.
            bool sizeChanged = ((_overlayDisplayTextureSize.Width != sourceRectangle.Width) ||
                                (_overlayDisplayTextureSize.Height != sourceRectangle.Height));
            bool imageChanged = !image.Equals(_oldImage);
            // The image is remembered even when the texture is reused.
            _oldImage = image;

            if ((_overlayDisplayTexture == null) || sizeChanged || imageChanged)
            {
                if (_overlayDisplayTexture != null)
                {
                    _overlayDisplayTexture.Dispose();
                    _overlayDisplayTexture = null;
                }

                _overlayDisplayTextureSize = sourceRectangle.Size;
                // The texture takes the full display size, while only the top-left sourceRectangle
                // area is filled and drawn.
                _overlayDisplayTexture = new Texture(_sprite.Device, displayWidth, displayHeight, 0, Usage.Dynamic, Format.A8R8G8B8, Pool.Default);

                // The scaled copy makes black transparent, so a resampled overlay does not cover
                // the image with black.
                if (redraw)
                {
                    Bitmap temp = new Bitmap(image, new Size((int)(image.Width * distortion), (int)(image.Height * distortion)));
                    temp.MakeTransparent(Color.Black);
                    image = temp;
                }

                // The source is locked in its own pixel format, so the loop below must understand
                // that layout.
                BitmapData imageData = image.LockBits(new Rectangle(sourceRectangle.X, sourceRectangle.Y, sourceRectangle.Width, sourceRectangle.Height),
                    ImageLockMode.ReadOnly, image.PixelFormat);
                DataRectangle rect = _overlayDisplayTexture.LockRectangle(0, LockFlags.None);

                int startHeight = 0;
                int maxHeight = sourceRectangle.Height;
                int startWidth = 0;
                int maxWidth = sourceRectangle.Width;

                try
                {
                    PixelFormat imagePixelFormat = image.PixelFormat;

                    //Pointer to the texture
                    byte* tempDest = (byte*)rect.Data.DataPointer;

                    // Each texture row starts at a multiple of the texture pitch, and each source
                    // row at a multiple of the bitmap stride. The two can differ.
                    for (int height = startHeight; height < maxHeight; height++)
                    {
                        // Determine where to start processing based on the source size
                        byte* tempSrc = (byte*)imageData.Scan0 + (height * imageData.Stride);

                        // Determine where to put the data based on the specified target size
                        byte* tempDestHeight = tempDest + ((height - startHeight) * rect.Pitch);

                        // Start offset for 1 bpp images is 8, so it'll get decremented to 7 on the first pass
                        int pixel1bpp = 8;

                        // Pixel formats other than 1bpp indexed and 32bpp ARGB match neither case
                        // and write nothing.
                        for (int width = startWidth; width < maxWidth; width++)
                        {
                            switch (imagePixelFormat)
                            {
                                case PixelFormat.Format1bppIndexed:
                                    {
                                        // Offset test
                                        if (--pixel1bpp < 0)
                                        {
                                            // Bits are read from the most significant bit first.
                                            // The counter starts at 8 so that the first decrement
                                            // gives bit 7. After bit 0 it wraps to 7 and moves to
                                            // the next source byte: byte 0xA0 yields 255, 0, 255,
                                            // 0, 0, 0, 0, 0.
                                            pixel1bpp = 7;
                                            tempSrc++;
                                        }

                                        // Set pixel value one at a time
                                        byte tempbit = (byte)*tempSrc;
                                        byte shiftedbit = 0;
                                        if (((tempbit & (1 << pixel1bpp)) >> pixel1bpp) == 1)
                                        {
                                            // A set bit becomes opaque white. A clear bit becomes
                                            // fully transparent black.
                                            shiftedbit = 255;
                                        }

                                        *(tempDestHeight) = shiftedbit; // B
                                        *(tempDestHeight + 1) = shiftedbit; // G
                                        *(tempDestHeight + 2) = shiftedbit; // R
                                        *(tempDestHeight + 3) = shiftedbit; // A
                                        tempDestHeight += 4;
                                    }
                                    continue;

                                // Rearrange groups of bytes
                                case PixelFormat.Format32bppArgb:
                                    *(tempDestHeight) = *(tempSrc); // B to B
                                    *(tempDestHeight + 1) = *(tempSrc + 1); // G to G
                                    *(tempDestHeight + 2) = *(tempSrc + 2); // R to R
                                    *(tempDestHeight + 3) = *(tempSrc + 3); // A to A
                                    tempDestHeight += 4;
                                    tempSrc += 4;
                                    break;
                            }
                        }
                    }
                }
                finally
                {
                    // Both locks are released even if copying throws.
                    _overlayDisplayTexture.UnlockRectangle(0);
                    image.UnlockBits(imageData);
                }
            }

            // Mip filtering is turned off for the sprite draw.
            _sprite.Device.SetSamplerState(0, SamplerState.MipFilter, SlimDX.Direct3D9.TextureFilter.None);

            // The GDI+ Elements array is [m11, m12, m21, m22, dx, dy]. The translation goes into
            // row four (M41, M42) of the Direct3D matrix, which uses row vectors.
            Matrix transition = Matrix.Identity;
            transition.M11 = imageInfo.TransformationMatrix.Elements[0];
            transition.M12 = imageInfo.TransformationMatrix.Elements[1];
            transition.M21 = imageInfo.TransformationMatrix.Elements[2];
            transition.M22 = imageInfo.TransformationMatrix.Elements[3];
            transition.M41 = imageInfo.TransformationMatrix.Elements[4];
            transition.M42 = imageInfo.TransformationMatrix.Elements[5];

            // Multiplied onto the current sprite transform. Afterwards the transform is reset to
            // identity, so any transform set before the call is gone.
            _sprite.Transform *= transition;

            // Only the filled area is drawn, starting at texel (0,0), in full white so the texels
            // keep their colors.
            _sprite.Draw(_overlayDisplayTexture, new Rectangle(0, 0, sourceRectangle.Width, sourceRectangle.Height), new SlimDX.Color4(1f, 1f, 1f, 1f));

            _sprite.Transform = Matrix.Identity;
            _sprite.Flush();
        }

        /// <summary>
        /// Window slope passed to the pixel effect. RenderDocumentImage sets it each frame from
        /// GetSlopeAndIntercept.
        /// </summary>
        public float Slope { get; set; }

        /// <summary>
        /// Window intercept passed to the pixel effect together with Slope.
        /// </summary>
        public float Intercept { get; set; }

        public bool CanUseDoubleBuffer
        {
            get
            {
                // Reports no double buffering, because this renderer presents through its own swap
                // chain.
                return (false);
            }
        }
        public void DrawImage(DrawImageParameters imageInfo)
        {
            // The color map texture is rebuilt, or colorizing turned off, on every call, before
            // the image type is checked.
            CreateColorMapTexture(imageInfo.ColorMap);
            // Bitmaps are copied into the shared display texture. CustomTexture images are copied
            // on the GPU. Any other image type draws nothing.
            if (imageInfo.Image is Bitmap)
            {
                DrawBitmap(imageInfo.Image as Bitmap, imageInfo);
                return;
            }

            if (imageInfo.Image is DirectXConfiguration.CustomTexture)
            {
                var texture = (DirectXConfiguration.CustomTexture)imageInfo.Image;
                DrawTexture(texture.ImageDisplayTexture, texture.ImageRect, imageInfo);
            }
        }

        /// <summary>
        /// Copies the given texture into this adapter's shared display texture and draws that copy
        /// through the pixel effect, using the image's window, color map and padding settings.
        /// </summary>
        private void DrawTexture(Texture texture, Rectangle imageRect, DrawImageParameters imageInfo)
        {
            if (texture == null)
            {
                return;
            }
            try
            {
                // Marking the whole texture dirty makes UpdateTexture copy all of it. Direct3D 9
                // expects the source in system memory and the destination in the default pool.
                texture.AddDirtyRectangle();
                _sprite.Device.UpdateTexture(texture, ImageTexture.ImageDisplayTexture);
                _sprite.Begin(SpriteFlags.AlphaBlend);

                if (_pixelEffect != null)
                {
                    // The technique name picks the shader path. The color path also receives the
                    // color lookup texture and the highlight threshold values.
                    if (Colorize)
                    {
                        _pixelEffect.Technique = "Image2DColor";
                        _pixelEffect.SetTexture("ColorMap", ColorizeTexture);
                        _pixelEffect.SetValue("HasHighlightThreshold", imageInfo.HasHighlightThreshold);
                        _pixelEffect.SetValue("HighlightThreshold", imageInfo.HighlightThreshold);
                        _pixelEffect.SetValue("MaxIntensity", imageInfo.MaxIntensity);
                    }
                    else
                    {
                        _pixelEffect.Technique = "Image2D";
                    }

                    // Slope and Intercept map stored pixel values into the display window. They
                    // are set for both techniques.
                    _pixelEffect.SetValue("Slope", Slope);
                    _pixelEffect.SetValue("Intercept", Intercept);

                    // The padding parameters are written only when the image has pixel padding.
                    if ((imageInfo.PixelPadding != null) && imageInfo.PixelPadding.HasPixelPadding)
                    {
                        _pixelEffect.SetValue("HasPixelPadding", true);
                        _pixelEffect.SetValue("PixelPaddingMin", imageInfo.PixelPadding.NormalizedMinValue);
                        _pixelEffect.SetValue("PixelPaddingMax", imageInfo.PixelPadding.NormalizedMaxValue);
                        _pixelEffect.SetValue("AllowedDiffVariance", imageInfo.PixelPadding.AllowedDiffVariance);
                    }
                    // The effect is begun before the sprite draws so its pass applies to that
                    // draw.
                    _pixelEffect.Begin();
                    _pixelEffect.BeginPass(0);
                }

                // Linear filtering for magnification, minification and mip levels. DrawBitmap uses
                // no mip filter instead.
                _sprite.Device.SetSamplerState(0, SlimDX.Direct3D9.SamplerState.MagFilter, SlimDX.Direct3D9.TextureFilter.Linear);
                _sprite.Device.SetSamplerState(0, SlimDX.Direct3D9.SamplerState.MinFilter, SlimDX.Direct3D9.TextureFilter.Linear);
                _sprite.Device.SetSamplerState(0, SlimDX.Direct3D9.SamplerState.MipFilter, SlimDX.Direct3D9.TextureFilter.Linear);

                Matrix transition = Matrix.Identity;
                transition.M11 = imageInfo.TransformationMatrix.Elements[0];
                transition.M12 = imageInfo.TransformationMatrix.Elements[1];
                transition.M21 = imageInfo.TransformationMatrix.Elements[2];
                transition.M22 = imageInfo.TransformationMatrix.Elements[3];
                transition.M41 = imageInfo.TransformationMatrix.Elements[4];
                transition.M42 = imageInfo.TransformationMatrix.Elements[5];

                _sprite.Transform *= transition;
                // Draws the shared display texture rather than the texture passed in, limited to
                // imageRect.
                _sprite.Draw(ImageTexture.ImageDisplayTexture, imageRect, new SlimDX.Color4(1f, 1f, 1f, 1f));

                _sprite.Transform = Matrix.Identity;
            }
            finally
            {
                try
                {
                    // The sprite ends before the effect pass ends. A failure in either is rethrown
                    // as an ApplicationException with the original as inner exception.
                    _sprite.End();
                    if (_pixelEffect != null)
                    {
                        _pixelEffect.EndPass();
                        _pixelEffect.End();
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException(Strings.R_DirectXImageControl0004, e);
                }
            }
        }

        private unsafe void DrawBitmap(Bitmap image, DrawImageParameters imageInfo)
        {
            int pitch = 0;
            Size size = new Size(0, 0);
            PixelFormat pixelFormat = PixelFormat.Undefined;
            uint bpp = 0;

            // Sizes the shared texture to the bitmap, possibly rounded up by normalization, in
            // A8R8G8B8.
            CreateImageDisplayTexture(image.Width, image.Height, Format.A8R8G8B8);

            // The returned pixel format and bytes-per-pixel always describe X8R8G8B8, which gives
            // 32bpp ARGB and 4, whatever the bitmap's own format is.
            IntPtr tempOut = LockImageDisplayTexture(out pitch, out size, out pixelFormat, out bpp);
            // Locking with a 32bpp ARGB format gives 4-byte pixels to copy even when the bitmap is
            // stored in another format, because GDI+ converts during LockBits.
            BitmapData tempData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, pixelFormat);

            byte* tempSrc = (byte*)tempData.Scan0;
            byte* tempDest = (byte*)tempOut;
            // Padding bytes at the end of a source row. For 32-bit pixels the stride is width
            // times 4, so a 300-pixel row gives stride 1200, padding 0, and 1200 bytes copied per
            // row.
            uint rowStride = (uint)(tempData.Stride / bpp - tempData.Width) * bpp;

            for (int y = 0; y < image.Height; ++y)
            {
                // Copies one row. The destination moves by the texture pitch, which can be larger
                // than the row when the texture is wider than the bitmap.
                CopyMemory((IntPtr)tempDest, (IntPtr)tempSrc, (uint)(tempData.Stride - rowStride));
                tempSrc += tempData.Stride;
                tempDest += pitch;
            }
            image.UnlockBits(tempData);
            UnLockImageDisplayTexture();
            // Records the bitmap's area so that only that part of a possibly larger texture is
            // drawn.
            UpdateImageRect(0, 0, image.Width, image.Height);

            try
            {
                _sprite.Begin(SpriteFlags.AlphaBlend);

                // Here the effect is used only when colorizing, and its technique name comes from
                // a resource string. Without a color map the sprite draws the texture unshaded.
                if (Colorize && (_pixelEffect != null))
                {
                    _pixelEffect.Technique = Strings.R_DirectXImageControl0001;
                    _pixelEffect.SetTexture("ColorMap", ColorizeTexture);
                    _pixelEffect.Begin();
                    _pixelEffect.BeginPass(0);
                }

                ImageTexture.ImageDisplayTexture.GetLevelDescription(0);
                _sprite.Device.SetSamplerState(0, SamplerState.MipFilter, SlimDX.Direct3D9.TextureFilter.None);

                Matrix transition = Matrix.Identity;
                transition.M11 = imageInfo.TransformationMatrix.Elements[0];
                transition.M12 = imageInfo.TransformationMatrix.Elements[1];
                transition.M21 = imageInfo.TransformationMatrix.Elements[2];
                transition.M22 = imageInfo.TransformationMatrix.Elements[3];
                transition.M41 = imageInfo.TransformationMatrix.Elements[4];
                transition.M42 = imageInfo.TransformationMatrix.Elements[5];

                // Same Elements-to-matrix mapping as the other image paths. The sprite transform
                // is reset to identity after the draw.
                _sprite.Transform *= transition;
                _sprite.Draw(ImageTexture.ImageDisplayTexture, ImageTexture.ImageRect, new SlimDX.Color4(1f, 1f, 1f, 1f));

                _sprite.Transform = Matrix.Identity;
            }
            finally
            {
                try
                {
                    // End is always attempted, and the effect pass is closed only under the same
                    // condition that opened it.
                    _sprite.End();
                    if (Colorize && (_pixelEffect != null))
                    {
                        _pixelEffect.EndPass();
                        _pixelEffect.End();
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(Strings.R_DirectXImageControl0004, ex);
                }
            }
        }

        /// <summary>
        /// Only X8R8G8B8 maps to 32bpp ARGB. Every other format returns Undefined.
        /// </summary>
        private PixelFormat GetDesiredBitmapPixelFormat(Format format)
        {
            PixelFormat rvalue = PixelFormat.Undefined;
            if (format == Format.X8R8G8B8)
            {
                rvalue = PixelFormat.Format32bppArgb;
            }
            return rvalue;
        }

        private SlimDX.Direct3D9.Format GetDesiredPixelFormat(PixelFormat pixelFormat)
        {
            // Unlisted GDI formats fall back to X8R8G8B8, the same as the 24- and 32-bit cases.
            SlimDX.Direct3D9.Format tempFormat = Format.X8R8G8B8;

            switch (pixelFormat)
            {
                case PixelFormat.Format32bppArgb:
                    tempFormat = Format.X8R8G8B8;
                    break;

                case PixelFormat.Format24bppRgb:
                    tempFormat = Format.X8R8G8B8;
                    break;

                case PixelFormat.Format8bppIndexed:
                    tempFormat = Format.L8;
                    break;

                case PixelFormat.Format16bppGrayScale:
                    tempFormat = Format.L16;
                    break;
            }
            return tempFormat;
        }

        private uint GetBytesPerPixelFromFormat(Format format)
        {
            // A8, G16R16 and every unlisted format return 0. The only caller in this class passes
            // X8R8G8B8, which gives 4.
            uint tempPixelGranularity = 0;
            switch (format)
            {
                case Format.R3G3B2:
                    tempPixelGranularity = 1;
                    break;

                case Format.R5G6B5:
                case Format.X1R5G5B5:
                case Format.A1R5G5B5:
                case Format.A4R4G4B4:
                case Format.A8R3G3B2:
                case Format.X4R4G4B4:
                    tempPixelGranularity = 2;
                    break;

                case Format.R8G8B8:
                    tempPixelGranularity = 3;
                    break;

                case Format.A8R8G8B8:
                case Format.X8R8G8B8:
                case Format.A2B10G10R10:
                case Format.A8B8G8R8:
                case Format.X8B8G8R8:
                case Format.A2R10G10B10:
                case Format.A2W10V10U10:
                    tempPixelGranularity = 4;
                    break;

                case Format.A16B16G16R16:
                    tempPixelGranularity = 8;
                    break;

                case Format.A32B32G32R32F:
                    tempPixelGranularity = 16;
                    break;

                case Format.A8:
                    break;

                case Format.G16R16:
                    break;
            }
            return tempPixelGranularity;
        }

        private SlimDX.Direct3D9.Font GetDXFont(System.Drawing.Font font)
        {
            // Font.ToString includes the name and size, so the key separates fonts by those and by
            // style.
            int key = (font.ToString() + font.Style).GetHashCode();
            if (!_fonts.ContainsKey(key))
            {
                // Height comes from the GDI font's Height in pixels, weight from Bold, plus the
                // italic flag and the font name. The font is created on the sprite's current
                // device.
                _fonts[key] = new SlimDX.Direct3D9.Font(
                    _sprite.Device,
                    font.Height, 0,
                    font.Bold ? FontWeight.Bold : FontWeight.Normal,
                    0,
                    font.Italic,
                    CharacterSet.Default,
                    Precision.Default,
                    FontQuality.ClearTypeNatural,
                    PitchAndFamily.Default,
                    font.Name);
            }
            return _fonts[key];
        }

        private Line GetDXLine()
        {
            // Created on first use and kept until DisposeImageDisplay releases it.
            if (_line == null)
            {
                _line = new SlimDX.Direct3D9.Line(_sprite.Device);
            }
            return (_line);
        }

        private void InitializePixelEffect()
        {
            // Loads only when no effect exists. CleanupGraphics nulls the effect, so it is
            // reloaded after every rebuild.
            if (_pixelEffect == null)
            {
                try
                {
                    // The shader source is looked up in the entry assembly's resources, not this
                    // assembly's.
                    Stream fileStream = Assembly.GetEntryAssembly().GetManifestResourceStream("Meltavex.Applications.PacsViewer.DirectXHLSL.fx");
                    ShaderFlags shaderFlags = ShaderFlags.None;
                    shaderFlags |= ShaderFlags.OptimizationLevel3;
                    shaderFlags |= ShaderFlags.SkipValidation;
                    _pixelEffect = Effect.FromStream(_device, fileStream, shaderFlags);
                    fileStream.Dispose();
                }
                catch (Exception e)
                {
                    Meltavex.Instrumentation.Logging.Default.Verbose("unable to load pixel effect from stream", e);
                    _pixelEffect = null;
                }
            }
        }

        private IntPtr LockImageDisplayTexture(out int pitch, out Size size, out PixelFormat pixelFormat, out uint bpp)
        {
            // Throws KeyNotFoundException if CreateImageDisplayTexture has not run for this
            // adapter. Every lock must be followed by UnLockImageDisplayTexture.
            var imageTextures = _imageDisplayTextures[_adapter];
            DataRectangle rect = imageTextures.ImageDisplayTexture.LockRectangle(0, LockFlags.None);
            pitch = rect.Pitch;
            size = new Size(imageTextures.ImageTextureSize.Width, imageTextures.ImageTextureSize.Height);
            pixelFormat = GetDesiredBitmapPixelFormat(Format.X8R8G8B8);
            bpp = GetBytesPerPixelFromFormat(Format.X8R8G8B8);
            return rect.Data.DataPointer;
        }

        private void UnLockImageDisplayTexture()
        {
            // Releases the lock taken by LockImageDisplayTexture on the same adapter's texture.
            var imageTextures = _imageDisplayTextures[_adapter];
            imageTextures.ImageDisplayTexture.UnlockRectangle(0);
        }

        private void UpdateImageRect(int x, int y, int width, int height)
        {
            // The rectangle is shared through the static cache and read by DrawBitmap when
            // drawing.
            var imageTextures = _imageDisplayTextures[_adapter];
            imageTextures.ImageRect = new Rectangle(x, y, width, height);
        }

        private void Flush()
        {
            // Issues an event query and waits in a loop until the GPU reports all earlier commands
            // done. Passing true asks the driver to flush its command buffer while it is polled.
            using (Query flushState = new Query(_device, QueryType.Event))
            {
                flushState.Issue(Issue.End);
                do
                {
                } while (!flushState.GetData<bool>(true));
            }
        }

        /// <summary>
        /// Releases the sprite, swap chain and effect so InitializeGraphics recreates them.
        /// Textures, fonts and the line are released by DisposeImageDisplay instead.
        /// </summary>
        private void CleanupGraphics()
        {
            if (_sprite != null)
            {
                _sprite.Dispose();
                _sprite = null;
            }

            if (_device != null)
            {
                _device = null;
            }

            if (_swapChain != null)
            {
                _swapChain.Dispose();
                _swapChain = null;
            }

            if (_pixelEffect != null)
            {
                _pixelEffect.Dispose();
                _pixelEffect = null;
            }
        }

        private void DisposeImageDisplay()
        {
            // Disposes the adapter's shared texture but keeps its entry, so its size and format
            // stay recorded. The null texture makes the next CreateImageDisplayTexture create a
            // new one.
            if (_adapter != null && _imageDisplayTextures.ContainsKey(_adapter) && _imageDisplayTextures[_adapter] != null)
            {
                if (_imageDisplayTextures[_adapter].ImageDisplayTexture != null)
                {
                    _imageDisplayTextures[_adapter].ImageDisplayTexture.Dispose();
                }
                _imageDisplayTextures[_adapter].ImageDisplayTexture = null;
            }

            if (ColorizeTexture != null)
            {
                ColorizeTexture.Dispose();
                ColorizeTexture = null;
            }
            if (_overlayDisplayTexture != null)
            {
                _overlayDisplayTexture.Dispose();
                _overlayDisplayTexture = null;
            }

            if (_line != null)
            {
                _line.Dispose();
                _line = null;
            }
            // The fonts are disposed first and the dictionary is cleared afterwards, so the loop
            // never changes the collection it is reading.
            foreach (var key in _fonts.Keys)
            {
                _fonts[key].Dispose();
            }
            _fonts.Clear();
        }

        private void DrawMagnifyImage(RenderImageParameters renderParams)
        {
            // only draw magnification if it's in the image boundaries
            if (!renderParams.SurfaceRectangle.Contains(renderParams.CursorPosition))
            {
                return;
            }

            using (Surface backBuffer = _device.GetRenderTarget(_renderTargetIndex))
            {
                // A MagnifyWindowSize square centered on the cursor, clipped to the back buffer.
                Rectangle window = new Rectangle(renderParams.CursorPosition.X, renderParams.CursorPosition.Y,
                    (int)renderParams.MagnifyWindowSize, (int)renderParams.MagnifyWindowSize);
                window.Offset(-window.Width / 2, -window.Height / 2);
                window = Rectangle.Intersect(new Rectangle(0, 0,
                    backBuffer.Description.Width, backBuffer.Description.Height), window);
                Rectangle zoom = window;

                // Shrinks the window to the sampled area. For a 200 px window and Magnification
                // 0.5 it shrinks by 50 px on each side to 100x100, which is then stretched onto
                // 198x198, about twice the size.
                zoom.Inflate(
                    new Size(
                        -(zoom.Width - (int)(zoom.Width * renderParams.Magnification)) / 2,
                        -(zoom.Height - (int)(zoom.Height * renderParams.Magnification)) / 2));

                // Copying first to a separate surface avoids stretching a region of the back
                // buffer onto an overlapping region of itself.
                using (Surface tempZoomSurface = Surface.CreateRenderTarget(_device, zoom.Width, zoom.Height,
                    Format.X8R8G8B8, MultisampleType.None, 0, false))
                {
                    _device.StretchRectangle(backBuffer, zoom, tempZoomSurface,
                        new Rectangle(Point.Empty, zoom.Size), TextureFilter.None);

                    // The window is filled aqua, and the magnified copy is then drawn one pixel
                    // inside it, leaving a one-pixel aqua border.
                    _device.ColorFill(backBuffer, window, new SlimDX.Color4(Color.Aqua));

                    window.Inflate(new Size(-1, -1));

                    _device.StretchRectangle(tempZoomSurface, new Rectangle(Point.Empty, zoom.Size),
                        backBuffer, window, TextureFilter.Linear);
                }
            }
        }

        private void DrawZoomMapRegion(RenderImageParameters renderParams)
        {
            if (renderParams.DrawZoomMap) // Zoom map rectangle
            {
                // The thumbnail is 1/16 of the surface width, keeps the image's aspect ratio, and
                // its smaller side is at least 50 px. On a 1024 px surface a 512x512 image gives
                // 64x64, while a 512x256 image gives 64x32, which is raised to 100x50.
                float borderSpacing = 3;
                float maxWidth = 0.0625f;
                float minSize = 50; // minimum dimension size in pixels for either width or height
                SizeF type = new SizeF((float)renderParams.ImageView.DicomImage.Width, (float)renderParams.ImageView.DicomImage.Height);
                float aspectRatio = type.Height / type.Width;

                SizeF dimensions = new SizeF(renderParams.SurfaceRectangle.Width * maxWidth, renderParams.SurfaceRectangle.Width * maxWidth * aspectRatio);
                if (dimensions.Width < minSize)
                { // width is too small, resize so that both width and height are greater or equal to the minSize
                    dimensions.Width = minSize;
                    dimensions.Height = minSize * aspectRatio;
                }
                else if (dimensions.Height < minSize)
                { // height is too small, resize so that both width and height are greater or equal to the minSize
                    dimensions.Height = minSize;
                    dimensions.Width = minSize / aspectRatio;
                }

                // Placed in the bottom-right corner, three pixels from the edges and to the left
                // of any labels already reserved there.
                RectangleF sizeRect = new RectangleF(
                    renderParams.SurfaceRectangle.Width - dimensions.Width - borderSpacing - renderParams.LabelsPadding.BottomRight.X,
                    renderParams.SurfaceRectangle.Height - dimensions.Height - borderSpacing, // Bottom right corner
                    dimensions.Width, dimensions.Height);
                System.Drawing.Drawing2D.Matrix translationMatrix = new System.Drawing.Drawing2D.Matrix();
                translationMatrix.Translate(sizeRect.X, sizeRect.Y);
                // GDI+ prepends by default, so points are scaled first and then translated. This
                // maps image pixel coordinates into the thumbnail rectangle.
                translationMatrix.Scale(dimensions.Width / type.Width, dimensions.Height / type.Height);

                // Reserves the thumbnail's width plus spacing so later bottom-right labels move to
                // its left.
                renderParams.LabelsPadding.BottomRight.X += (int)(sizeRect.Width + (borderSpacing * 2)); // status mapping needs to move over
                // Draws the whole image a second time, through the thumbnail matrix.
                renderParams.ImageView.DrawImage(this, renderParams.ImageRectangle, translationMatrix); // This call saves/restores the existing matrix
                // A closed outline of the view's source rectangle, mapped through the same matrix,
                // shows in yellow which part of the image is currently visible.
                PointF[] mapPoints = new PointF[]{new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Top),
                    new PointF(renderParams.ImageView.SourceRect.Right, renderParams.ImageView.SourceRect.Top),
                    new PointF(renderParams.ImageView.SourceRect.Right, renderParams.ImageView.SourceRect.Bottom),
                    new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Bottom),
                    new PointF(renderParams.ImageView.SourceRect.Left, renderParams.ImageView.SourceRect.Top)};
                translationMatrix.TransformPoints(mapPoints);
                // The outline is drawn inside its own sprite batch.
                _sprite.Begin(SpriteFlags.AlphaBlend);
                DrawLine(Pens.Yellow, mapPoints);
                _sprite.End();
            }
        }

        private void InitializeGraphics(IntPtr handle, Rectangle clientRectangle, Graphics graphics, IDicomImageView imageView, bool sizeChanged)
        {
            // A device lost earlier forces a rebuild even if the checks below find nothing new.
            bool deviceStateChanged = _deviceLost;

            try
            {
                if (_device != null)
                {
                    // Check if the device can be reset.
                    if (_device.TestCooperativeLevel() == SlimDX.Direct3D9.ResultCode.DeviceNotReset)
                    {
                        deviceStateChanged = _deviceLost = true;
                    }
                }

                if (_adapter == null)
                {
                    // The first call picks the default adapter and reads its monitor bounds once.
                    // It also marks the state changed so that everything is built.
                    _adapter = DirectXConfiguration.DefaultAdapter;
                    MonitorInfo monitor = new MonitorInfo();
                    // GetMonitorInfo requires cbSize to hold the structure size before the call.
                    monitor.cbSize = Marshal.SizeOf(monitor);
                    GetMonitorInfo(_adapter.Monitor, ref monitor);
                    _monitorRect = new Rectangle(
                        monitor.rcMonitor.RECT.X,
                        monitor.rcMonitor.RECT.Y,
                        monitor.rcMonitor.RECT.Width,
                        monitor.rcMonitor.RECT.Height
                        );
                    deviceStateChanged = true;
                }

                // We need to reconstruct everything if the image size or format has changed
                Size neededSize = imageView.GetImageDisplaySize();
                // If the image's display size differs from the cached texture, textures, fonts and
                // the line are released first.
                if (ImageTexture != null &&
                    (ImageTexture.ImageTextureSize.Width != neededSize.Width ||
                    ImageTexture.ImageTextureSize.Height != neededSize.Height))
                {
                    DisposeImageDisplay();
                }

                if (deviceStateChanged)
                {
                    // Releases the sprite, swap chain and effect so they are recreated for the new
                    // device state.
                    CleanupGraphics();
                }

                if (_device == null || _deviceLost)
                {
                    if (_adapter != null)
                    {
                        // Each handler is removed before it is added, so it stays attached only
                        // once even though this block runs after every loss. Removing a handler
                        // that is not attached has no effect.
                        DirectXConfiguration.GetDeviceControl(_adapter).DeviceLostEvent -= OnDeviceLost;
                        DirectXConfiguration.GetDeviceControl(_adapter).DeviceResetEvent -= OnDeviceReset;
                    }

                    DirectXConfiguration.GetDeviceControl(_adapter).DeviceLostEvent += OnDeviceLost;
                    DirectXConfiguration.GetDeviceControl(_adapter).DeviceResetEvent += OnDeviceReset;
                    // The lost flag is passed to GetDevice. If the returned device still needs a
                    // reset, GetDevice is called again with true.
                    _device = DirectXConfiguration.GetDeviceControl(_adapter).GetDevice(_deviceLost);
                    // Check if the device can be reset.
                    if (_device.TestCooperativeLevel() == SlimDX.Direct3D9.ResultCode.DeviceNotReset)
                    {
                        // Get out of the situation where the device is not reset
                        _device = DirectXConfiguration.GetDeviceControl(_adapter).GetDevice(true);
                    }

                    // The max texture size may have changed.
                    this.UpdateMaxSize(imageView, _monitorRect.Size);
                    sizeChanged = true;
                }

                if (sizeChanged || _swapChain == null)
                {
                    // A windowed swap chain on the target window, with a discarded A8R8G8B8 back
                    // buffer sized to the client area, presentation synced to one vertical
                    // retrace, and no depth buffer.
                    PresentParameters pp = new PresentParameters();
                    pp.Windowed = true;
                    pp.DeviceWindowHandle = handle;
                    pp.SwapEffect = SwapEffect.Discard;
                    pp.BackBufferFormat = Format.A8R8G8B8;
                    pp.BackBufferWidth = clientRectangle.Width;
                    pp.BackBufferHeight = clientRectangle.Height;
                    pp.PresentationInterval = PresentInterval.One;
                    pp.EnableAutoDepthStencil = false;
                    pp.BackBufferCount = 1;
                    if (_swapChain != null)
                    {
                        _swapChain.Dispose();
                        _swapChain = null;
                    }
                    _swapChain = new SwapChain(_device, pp);
                    sizeChanged = false;
                }

                // Reloads the effect if cleanup removed it.
                InitializePixelEffect();

                if (_sprite == null)
                {
                    _sprite = new Sprite(_device);
                }

                // Setup the DPI and ScreenSize before drawing an image.
                this.DPI = new PointF(graphics.DpiX, graphics.DpiY);
                this.ScreenSize = Screen.FromHandle(handle).Bounds.Size;

                // Update the maximum interpolation size of the monitor.
                this.UpdateMaxSize(imageView, _monitorRect.Size);

                // Color images use A8R8G8B8. Grayscale images with more than 8 allocated bits use
                // L16, and the rest use L8. The L16 starting value is replaced in every branch.
                Format tempImageFormat = Format.L16;
                if (imageView.DicomImage.IsColorImage)
                {
                    tempImageFormat = Format.A8R8G8B8;
                }
                else
                {
                    if (imageView.DicomImage.Model.GetIOD<ImagePixelModuleIOD>().BitsAllocated > 8)
                    {
                        tempImageFormat = Format.L16;
                    }
                    else
                    {
                        tempImageFormat = Format.L8;
                    }
                }

                Size imageSize = imageView.GetImageDisplaySize();
                // A zero display size falls back to the client area size.
                if (imageSize.Width == 0 || imageSize.Height == 0)
                {
                    imageSize = clientRectangle.Size;
                }

                // The texture is recreated when it is missing, too small or the wrong format. A
                // larger existing texture is kept.
                if (ImageTexture == null || ImageTexture.ImageDisplayTexture == null ||
                    ImageTexture.ImageTextureSize.Width < imageSize.Width ||
                    ImageTexture.ImageTextureSize.Height < imageSize.Height ||
                    ImageTexture.Format != tempImageFormat)
                {
                    this.CreateImageDisplayTexture(imageSize.Width, imageSize.Height, tempImageFormat);
                }

                // Reached only when every step succeeded, which ends the lost state.
                _deviceLost = false;
            }
            catch (Direct3D9Exception Error)
            {
                // A lost device is recorded and swallowed, so the caller skips the frame. Any
                // other Direct3D error reaches RenderDocumentImage's error display.
                if (Error.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceLost)
                {
                    _deviceLost = true;
                    return;
                }
                throw;
            }
        }
        public Region Clip { get; set; }

        public void ReleaseHdc(IntPtr hdc)
        {
            // GDI device contexts are not available from this renderer. Both HDC calls always
            // throw.
            throw new NotSupportedException();
        }

        public IntPtr GetHdc()
        {
            throw new NotSupportedException();
        }

        public void DrawIcon(Icon icon, Point position)
        {
            // Draw an icon by dumping it onto a transparent bitmap
            Bitmap iconBitmap = icon.ToBitmap();
            // The icon is turned into a fresh bitmap with black made transparent, so
            // DrawOverlayImage sees a different image on every call and refills its texture. The
            // matrix only translates to the position.
            iconBitmap.MakeTransparent(Color.Black);
            System.Drawing.Drawing2D.Matrix mat = new System.Drawing.Drawing2D.Matrix();
            mat.Translate(position.X, position.Y);

            DrawImageParameters parameters = new DrawImageParameters(iconBitmap, new Rectangle(position, iconBitmap.Size),
                new Rectangle(new Point(0, 0), iconBitmap.Size), GraphicsUnit.Pixel, mat, null, null);

            this.DrawOverlayImage(parameters);
        }

        /// <summary>
        /// Contextual display measures in dots per inch.
        /// </summary>
        public PointF DPI { get; private set; }

        /// <summary>
        /// Maximum display surface size in pixels.
        /// </summary>
        public Size ScreenSize { get; set; }

        /// <summary>
        /// Public rendering function. This call requires all information to draw a directx render to
        /// a surface.
        /// </summary>
        public void RenderDocumentImage(Graphics graphics, RenderImageParameters renderParams, bool sizeChanged)
        {
            // Without an image view, an image or with a load error, nothing is drawn or presented
            // and no error text is shown.
            if ((renderParams != null) && (renderParams.ImageView != null) &&
                (renderParams.ImageView.DicomImage != null) &&
                (renderParams.ImageView.DicomImage != null) &&
                (renderParams.ImageView.DicomImage.LoadException == null))
            {
                try
                {
                    // Locking the view keeps other code that locks the same view object from
                    // running during the frame.
                    lock (renderParams.ImageView)
                    {
                        // Overlays are skipped when hidden on request or while cine playback runs.
                        bool drawOverlays = !renderParams.HideOverlays && !renderParams.IsCinePlaying;
                        // rendering to DX must occur in byte space since threshold is byte-wise
                        renderParams.ImageView.GSDF = GSDFType.None;

                        InitializeGraphics(renderParams.SurfaceHandle, renderParams.SurfaceRectangle, graphics, renderParams.ImageView, sizeChanged);

                        // A lost device skips the whole frame. The next call retries
                        // initialization.
                        if (_deviceLost)
                        {
                            return;
                        }

                        //Grab the backbuffer.
                        using (Surface backbuffer = _swapChain.GetBackBuffer(0))
                        {
                            // The swap chain's back buffer becomes the render target, and the
                            // using block releases this reference after Present.
                            _device.SetRenderTarget(_renderTargetIndex, backbuffer);

                            try
                            {
                                _device.Clear(ClearFlags.Target, new SlimDX.Color4(0), 0.0f, 0);

                                // Defaults to an identity mapping when the data is not ready.
                                float slope = 1.0f;
                                float intercept = 0.0f;

                                // The window is computed only for ready data with a loaded model.
                                // Ready data with a failed model keeps the identity mapping and
                                // turns overlays off.
                                if (renderParams.DataReady)
                                {
                                    if (renderParams.ImageView.DicomImage.Model != null &&
                                        renderParams.ImageView.DicomImage.Model.LoadException == null)
                                    {
                                        renderParams.ImageView.PreloadDisplayData();
                                        this.GetSlopeAndIntercept(renderParams.ImageView, out slope, out intercept);
                                    }
                                    else
                                    {
                                        // don't draw the overlays if the image is garbage
                                        drawOverlays = false;
                                    }
                                }

                                // Cleared every frame before the zoom map and the overlays reserve
                                // label space.
                                renderParams.LabelsPadding.Reset();

                                _device.BeginScene();
                                // Set right after BeginScene so the finally block knows EndScene
                                // is due.
                                _sceneBegan = true;

                                // Stored for DrawTexture, which passes these values to the shader
                                // when the view draws.
                                this.Slope = slope;
                                this.Intercept = intercept;

                                _device.SetRenderState(RenderState.AlphaBlendEnable, true);
                                // With the Maximum blend operation the output keeps the larger of
                                // source and destination per channel. Blending is turned off again
                                // right after the image.
                                _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Maximum);
                                // The view calls back into this renderer's DrawImage and the other
                                // drawing methods.
                                renderParams.ImageView.DrawImage(this, renderParams.ImageRectangle);
                                _device.SetRenderState(RenderState.AlphaBlendEnable, false);

                                if (drawOverlays)
                                {
                                    // Drawn before the other overlays so the label space it
                                    // reserves is used by them.
                                    DrawZoomMapRegion(renderParams);
                                }

                                try
                                {
                                    // One sprite batch wraps all overlay, tool, event and cursor
                                    // drawing. Its End runs in the finally block.
                                    _sprite.Begin(SpriteFlags.AlphaBlend);
                                    if (drawOverlays)
                                    {
                                        renderParams.ImageView.DrawScale(this, renderParams.ImageRectangle);
                                        renderParams.ImageView.DrawFindings(this, renderParams.ImageRectangle, renderParams.SurfaceRectangle);
                                        renderParams.ImageView.DrawOverlays(this, renderParams.ImageRectangle, labelsPadding: renderParams.LabelsPadding);
                                        if (renderParams.DrawAnnotationReferences)
                                        {
                                            renderParams.ImageView.DrawAnnotationReferences(this, renderParams.ImageRectangle);
                                        }
                                    }
                                    // Draw specialized tools.
                                    renderParams.ImageView.DrawSpecializedTools(this, renderParams);

                                    //Fire rendering event
                                    renderParams.ExtraDraw(this, drawOverlays);

                                    // The animated cursor is drawn last in the batch, so it sits
                                    // on top of the overlays.
                                    if (renderParams.AnimatedCursor != null &&
                                        renderParams.AnimatedCursor.Draw &&
                                        renderParams.AnimatedCursor.Icon != null)
                                    {
                                        this.DrawIcon(renderParams.AnimatedCursor.Icon, renderParams.AnimatedCursor.CurrentLocation);
                                    }
                                }
                                finally
                                {
                                    try
                                    {
                                        _sprite.End();
                                    }
                                    catch (Exception e)
                                    {
                                        throw new ApplicationException(Strings.R_DirectXImageControl0005, e);
                                    }
                                }

                                // Expensive operation, do after everything else.
                                if (renderParams.MagnifyMode)
                                {
                                    DrawMagnifyImage(renderParams);
                                }
                            }
                            finally
                            {
                                try
                                {
                                    // EndScene runs only for a scene that began. A failure is
                                    // rethrown as an ApplicationException.
                                    if (_device != null && _sceneBegan)
                                    {
                                        _device.EndScene();
                                        _sceneBegan = false;
                                    }
                                }
                                catch (Exception e)
                                {
                                    throw new ApplicationException(Strings.R_DirectXImageControl0006, e);
                                }
                            }

                            try
                            {
                                _swapChain.Present(Present.None);
                                // A successful Present clears the log flag, so the next failure is
                                // logged again.
                                _directXErrorLogged = false;
                            }
                            catch (Direct3D9Exception Error)
                            {
                                // A lost device at Present is recorded and the frame is dropped
                                // without an error message.
                                if (Error.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceLost)
                                {
                                    _deviceLost = true;
                                    return;
                                }
                                throw;
                            }
                        }
                    }

                    // Skipped by every early return, so it counts only frames that went through
                    // Present.
                    DrawnImages++;
                }
                catch (Exception ex)
                {
                    string error = Strings.R_DirectXImageControl0003;

                    // A NotSupportedException, such as a texture larger than the device allows,
                    // shows its own message and is not logged. Other errors show a generic message
                    // and are logged once until Present succeeds again.
                    if (ex is NotSupportedException)
                    {
                        // handle the texture size exception elegantly
                        error = ex.Message;
                    }
                    else if (!_directXErrorLogged)
                    {
                        var patient = renderParams.ImageView.DicomImage.Patient;
                        var study = renderParams.ImageView.DicomImage.Study;
                        var series = renderParams.ImageView.DicomImage.Series;
                        // The log entry carries the patient, accession, modality and instance of
                        // the image that failed, together with the back buffer size, free texture
                        // memory and render count.
                        var context = new Meltavex.PACS.Services.DatasetContext()
                        {
                            PatientID = patient.ID,
                            Accession = study.AccessionNumber,
                            Modality = series.Modality,
                            InstanceNumber = renderParams.ImageView.DicomImage.InstanceNumber
                        };
                        Meltavex.Instrumentation.Logging.Default.Error(string.Format(Strings.R_DirectXImageControl0007,
                            error,
                            _swapChain != null ? _swapChain.PresentParameters.BackBufferHeight.ToString() : Strings.R_DirectXImageControl0008,
                            _swapChain != null ? _swapChain.PresentParameters.BackBufferWidth.ToString() : Strings.R_DirectXImageControl0008,
                            renderParams.SurfaceRectangle,
                            _device != null ? _device.AvailableTextureMemory.ToString() : Strings.R_DirectXImageControl0008,
                            DrawnImages.ToString()), ex, context);
                        _directXErrorLogged = true;
                    }

                    // Graphics objects are released so the next render rebuilds them. The error is
                    // then drawn with GDI on a black background.
                    CleanupGraphics();
                    graphics.Clear(Color.Black);

                    SizeF size = graphics.MeasureString(error, _errorFont);
                    // Centered on the surface: an 800x600 surface with a 200x20 text gives (300,
                    // 290). A non-empty image rectangle replaces either axis with the center of
                    // that rectangle.
                    PointF drawPoint = new PointF(renderParams.SurfaceRectangle.Width / 2 - size.Width / 2,
                        renderParams.SurfaceRectangle.Height / 2 - size.Height / 2);

                    if (renderParams.ImageRectangle.Width > 0)
                    {
                        drawPoint.X = renderParams.ImageRectangle.Width / 2 - size.Width / 2;
                    }

                    if (renderParams.ImageRectangle.Height > 0)
                    {
                        drawPoint.Y = renderParams.ImageRectangle.Height / 2 - size.Height / 2;
                    }

                    graphics.DrawString(error, _errorFont, new SolidBrush(Color.Red), drawPoint);
                }
            }
        }

        private void DrawPathSegment(Pen pen, ArraySegment<PointF> segment, bool close)
        {
            int count = segment.Count;
            if (close)
            {
                // A closed figure gets one extra slot that repeats the first point, which makes
                // DrawLine fill the closing corner.
                count += 1;
            }
            PointF[] points = new PointF[count];
            for (int i = 0; i < segment.Count; ++i)
            {
                PointF pt = segment.Array[segment.Offset + i];
                // The points are copied into a new array, so the path's own point array is left
                // unchanged.
                points[i] = new PointF(pt.X, pt.Y);
            }
            if (close)
            {
                points[count - 1] = points[0];
            }
            DrawLine(pen, points);
        }

        private void GetSlopeAndIntercept(IDicomImageView imageView, out float slope, out float intercept)
        {
            int windowWidth = 0, windowCenter = 0;
            imageView.GetXFormedWindowWidthCenter(out windowWidth, out windowCenter);

            int numChannelBits = 0;
            int numAllocatedBits = 8;
            int signedOffset = 0;

            if (!imageView.DicomImage.IsColorImage)
            {
                imageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_STORED, ref numChannelBits);
                imageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.BITS_ALLOCATED, ref numAllocatedBits);
                // A minus sign binds tighter than a shift, so this is 1 << (bitsStored - 1). For
                // signed data with 12 stored bits the offset is 2048, which moves the window
                // center into the unsigned range.
                signedOffset = Math.Abs(imageView.PixelRepresentation > 0 ? 1 << numChannelBits - 1 : 0);
            }

            // Color images keep the default of 8 allocated bits, giving 256.
            int rescaleSlopeIndex = 1 << numAllocatedBits;
            windowCenter += signedOffset;


            if (imageView.Inverted)
            {
                // A negative width reverses the ramp. With W = -400 and C = 1000 at 16 bits, the
                // intercept is 3 and the slope is -163.84, so raw 800 maps to 1 and raw 1200 maps
                // to 0.
                windowWidth = -windowWidth;
            }
            // With 16 allocated bits, W = 400 and C = 1000, the slope is 65536/400 = 163.84 and
            // the intercept is -2. Raw/65536 times the slope plus the intercept is 0 at raw 800
            // and 1 at raw 1200. Float division means a width of 0 gives infinite values rather
            // than an exception.
            intercept = (-1f / (windowWidth) * (windowCenter - windowWidth / 2f));
            slope = (float)rescaleSlopeIndex / (float)windowWidth;
        }

        private void UpdateMaxSize(IDicomImageView imageView, Size monitorSize)
        {
            // A null view leaves the limits unchanged.
            if (imageView == null)
            {
                return;
            }
            if (_cachedCapabilities == null)
            {
                // Read from the current device on the first call only.
                _cachedCapabilities = _device.Capabilities;
            }
            // The device's maximum texture size and the monitor size are passed to the view as its
            // interpolation limits.
            imageView.UpdateMaxInterpolationSize<DirectXImageView>(
                new Size(_cachedCapabilities.MaxTextureWidth, _cachedCapabilities.MaxTextureHeight),
                monitorSize);
        }

        protected void OnDeviceLost(object sender, EventArgs e)
        {
            // Default-pool textures, fonts, the line, the sprite, the swap chain and the effect
            // are released so the device can be reset.
            DisposeImageDisplay();
            CleanupGraphics();
        }

        protected void OnDeviceReset(object sender, EventArgs e)
        {
            // Clears only the flag. Objects released on loss are recreated by the next
            // InitializeGraphics, because the device reference is null by then.
            _deviceLost = false;
        }

        #region Win32
        /// <summary>
        /// Matches the Win32 MONITORINFO layout, with the monitor rectangle first and then the work
        /// area.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MonitorInfo
        {
            public int cbSize;
            public Rect rcMonitor;
            public Rect rcWork;
            public uint dwFlags;
        }

        /// <summary>
        /// RtlMoveMemory copies raw bytes and also handles overlapping ranges. DrawBitmap uses it
        /// to copy each row.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);

        /// <summary>
        /// Fills the structure for a monitor handle. The caller must set cbSize first.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            // The class has no finalizer. Suppressing finalization only matters for derived types
            // that add one.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases textures and fonts first, then the graphics objects, and then detaches
                // from the device events. The static texture entry for the adapter is kept with a
                // null texture.
                DisposeImageDisplay();
                CleanupGraphics();
                if (_adapter != null)
                {
                    DirectXConfiguration.GetDeviceControl(this._adapter).DeviceLostEvent -= OnDeviceLost;
                    DirectXConfiguration.GetDeviceControl(this._adapter).DeviceResetEvent -= OnDeviceReset;
                    _adapter = null;
                }
                _sprite = null;
                _pixelEffect = null;
            }
        }
        #endregion

        #region CustomVertex
        /// <summary>
        /// A vertex with three float position values followed by a packed ARGB color, matching the
        /// order of the Position and Diffuse vertex format.
        /// </summary>
        class CustomVertex
        {
            /// <summary>
            /// Position and Color Vertex.
            /// </summary>
            public struct PositionColored
            {
                public SlimDX.Vector3 Position;
                public int Color;
                public static readonly VertexFormat format = VertexFormat.Diffuse | VertexFormat.Position;

                public PositionColored(PointF position, System.Drawing.Color color) : this(position.X, position.Y, color) { }

                public PositionColored(Vector2 position, System.Drawing.Color color) : this(position.X, position.Y, color) { }

                /// <summary>
                /// Two-dimensional positions get z = 0.
                /// </summary>
                public PositionColored(float x, float y, System.Drawing.Color color) : this(x, y, 0, color)
                { }

                public PositionColored(Vector3 position, System.Drawing.Color color)
                {
                    this.Position = position;
                    // Packs the color as a 32-bit ARGB value, the layout the Diffuse component
                    // expects.
                    this.Color = color.ToArgb();
                }

                public PositionColored(float x, float y, float z, System.Drawing.Color color)
                    : this(new Vector3(x, y, z), color) { }
            }
        }
        #endregion
    }
}
