/*
 * Draws and edits a pair of parallel lines over an image, and dims everything outside the band
 * between them. The lines are stored in image coordinates as DraggableLine objects. Draw maps them
 * through the caller's matrix and stretches them to the surface edges. It then fills a translucent
 * black polygon beyond each line, draws both lines in teal and finally draws two icon handles.
 * HitTest returns whichever IDraggable was hit, handles before lines, and the caller then feeds it
 * drag deltas and a DragEnd. A DragEnd on a line only flags it; the next Draw writes the stretched
 * endpoints back into image space.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Meltavex.PACS.Graphics;
using System.Collections.ObjectModel;
using Matrix = System.Drawing.Drawing2D.Matrix;




namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class TabarFilter
    {
        private ObservableCollection<PointF> _points = new ObservableCollection<PointF>();
        private Size _imageSize;
        /// <summary>
        /// Both lines are stored in image coordinates. They are moved together by a shared
        /// translation or by a rotation about one common center, or one at a time by a translation,
        /// so they stay parallel; the blackout code relies on that.
        /// </summary>
        private DraggableLine _topLine;
        private DraggableLine _bottomLine;
        private IGraphicsProvider _graphicsProvider;
        /// <summary>
        /// May be null; CreateControlPoints then returns an empty list, so no handles are drawn or
        /// hit.
        /// </summary>
        private Func<string, Bitmap> _getResource;
        private List<TabarFilterControlPoint> _controlPoints;


        /// <summary>
        /// The lines start horizontal, each one eighth of the image height from the middle, and are
        /// then turned about a shared center. For an 800 x 1000 image they lie at y = 375 and y =
        /// 625 from x = 0 to x = 800. The center is (400, 500): the midpoint between the top line's
        /// start and the bottom line's end, which here is the image center.
        /// </summary>
        public TabarFilter(IGraphicsProvider graphicsProvider, Size imageSize, Func<string, Bitmap> getResource, string laterality, string viewPosition)
        {
            _imageSize = imageSize;
            _graphicsProvider = graphicsProvider;
            var midpointHeight = imageSize.Height / 2.0f;
            var distFromMiddle = imageSize.Height / 8.0f;
            _topLine = new DraggableLine(new PointF(0, midpointHeight - distFromMiddle), new PointF(imageSize.Width, midpointHeight - distFromMiddle));
            _bottomLine = new DraggableLine(new PointF(0, midpointHeight + distFromMiddle), new PointF(imageSize.Width, midpointHeight + distFromMiddle));
            //do a default 30 degree rotation

            var rotateX = _topLine.Start.X - (_topLine.Start.X - _bottomLine.End.X) / 2.0f;
            var rotateY = _topLine.Start.Y - (_topLine.Start.Y - _bottomLine.End.Y) / 2.0f;
            var degrees = 30.0f;
            // Laterality "R" turns the default 30 degrees into -30, tilting the lines the other
            // way.
            if (laterality == "R")
            {
            	degrees = -1.0f * degrees;
            }
            // A "CC" view position forces 0 degrees whatever the laterality, which leaves both
            // lines horizontal.
            if (viewPosition == "CC")
            {
            	degrees = 0.0f;
            }
            // Rotating both lines by the same angle about one center keeps them parallel, with
            // their perpendicular spacing still a quarter of the image height.
            _topLine.Rotate(rotateX, rotateY, degrees);
            _bottomLine.Rotate(rotateX, rotateY, degrees);

            // Stored after the lines are set up; the handles that use it are only created on the
            // first access to ControlPoints.
            _getResource = getResource;
            
        }

        /// <summary>
        /// Order matters. The translucent fills go first so that the teal lines drawn next are not
        /// dimmed, and the handles come last so they sit on top. matrix maps image coordinates to
        /// the surface; surfaceRect is the area the lines are stretched across.
        /// </summary>
        public void Draw(IRenderer renderer, Matrix matrix, Rectangle surfaceRect)
        {
            PointF topLineStart;
            PointF topLineEnd;
            // Besides returning surface-space endpoints clipped to surfaceRect, this writes them
            // back into the line in image space if a drag has ended since the last call.
            _topLine.ConvertAndExtend(matrix, surfaceRect, out topLineStart, out topLineEnd);

            PointF bottomLineStart;
            PointF bottomLineEnd;
            _bottomLine.ConvertAndExtend(matrix, surfaceRect, out bottomLineStart, out bottomLineEnd);

            // Both pairs must be the stretched, edge-clipped endpoints. The blackout polygons test
            // whether an endpoint lies exactly on the left or right edge to decide which corners
            // to include.
            CalculateAndDrawBlackoutRegions(renderer, new PointFPair(topLineStart, topLineEnd), new PointFPair(bottomLineStart, bottomLineEnd), surfaceRect);

            var pixelColor = PixelValue.FromArgb(Color.Teal.ToArgb());

            DrawLine(pixelColor, topLineStart, topLineEnd, renderer);
            DrawLine(pixelColor, bottomLineStart, bottomLineEnd, renderer);

            //control point

            foreach (var cp in ControlPoints)
            {
                // Each handle transforms its own image-space location through the same matrix.
                cp.Draw(renderer, matrix);
            }


        }

        /// <summary>
        /// The first read builds the list; later reads return the same instance, so the handles and
        /// their delegates are created only once for this filter.
        /// </summary>
        protected List<TabarFilterControlPoint> ControlPoints
        {
            get
            {
                if (_controlPoints == null)
                {
                    _controlPoints = CreateControlPoints();
                }
                return _controlPoints;
            }
        }

        /// <summary>
        /// Two handles: a rotate handle at the midpoint of the top line and a slide handle at the
        /// midpoint of the bottom line. Their positions are delegates, so the handles follow the
        /// lines as they move.
        /// </summary>
        protected List<TabarFilterControlPoint> CreateControlPoints()
        {
            var controlPoints = new List<TabarFilterControlPoint>();

            if (_getResource != null)
            {

                // Dragging this handle calls Rotate with the drag delta. Ending the drag flags
                // both lines, because both were moved, so the next Draw re-normalizes both.
                controlPoints.Add(new TabarFilterControlPoint(_imageSize, _getResource("Rotate.png"), Rotate, () =>
                {
                	return _topLine.GetPointNearMid(0);
                }, () =>
                {
                	_topLine.DragEnd();
                	_bottomLine.DragEnd();
                }));

                // Dragging this handle passes the delta to Translate, which moves the whole band.
                controlPoints.Add(new TabarFilterControlPoint(_imageSize, _getResource("Slide.png"), Translate, () =>
                {
                	return _bottomLine.GetPointNearMid(0); 
                }, () =>
                {
                	_topLine.DragEnd();
                	_bottomLine.DragEnd();
                }));

            }
            return controlPoints;
        }

        /// <summary>
        /// Handles are tested first, so a point that falls on a handle and also within a line's
        /// band picks the handle. Comparing the squared distance with radius squared times 5 gives
        /// an effective radius of about 2.24 times radius; for radius 4 that is a distance under
        /// about 8.9. Handle locations and stored line points are both in image coordinates, so x
        /// and y are compared in that space.
        /// </summary>
        public bool HitTest(float x, float y, float radius, Matrix imageToClientMatrix, out IDraggable annotationHit)
        {
            foreach (var controlPoint in ControlPoints)
            {
                var point = controlPoint.Location;
                var size = controlPoint.Size;
                // The offset is measured from Location shifted back by half the icon's width and
                // height, not from Location itself.
                var xDist = x - point.X + (size.Width / 2.0f);
                var yDist = y - point.Y + (size.Height / 2.0f);

                //Up the hit test radius
                if (xDist * xDist + yDist * yDist < radius * radius * 5)
                {
                    annotationHit = controlPoint;
                    return true;
                }
            }
            // No handle is close enough, so the lines are tried; annotationHit ends up null when
            // nothing is hit.
            return HitTestGraphic(x, y, radius, out annotationHit);
        }

        /// <summary>
        /// The top line is tested first, so where both lines' bands contain the point the top line
        /// wins.
        /// </summary>
        protected bool HitTestGraphic(float x, float y, float radius, out IDraggable annotationHit)
        {
            if (_topLine.HitTest(radius, x, y))
            {
                annotationHit = _topLine;
                return true;
            }

            if (_bottomLine.HitTest(radius, x, y))
            {
                annotationHit = _bottomLine;
                return true;
            }

            annotationHit = null; 
            return false;
        }

        /// <summary>
        /// Only the sign of dy counts and dx is ignored. Dragging up (dy &lt; 0) adds 5 degrees,
        /// dragging down subtracts 5, and dy of 0 leaves the lines as they are. Each drag event
        /// therefore turns the band by a fixed 5-degree step regardless of drag speed.
        /// </summary>
        private void Rotate(float dx, float dy)
        {
            var rotationDegrees = 0.0;
            if (dy < 0)
            {
                rotationDegrees += 5;
            }
            else if (dy > 0)
            {
                rotationDegrees -= 5;
            }
            // The center is recomputed from the current endpoints on every call, so the rotation
            // follows the band after it has been moved. With top start (0, 375) and bottom end
            // (800, 625) the center is (400, 500).
            var rotateX = _topLine.Start.X - (_topLine.Start.X - _bottomLine.End.X) / 2.0f;
            var rotateY = _topLine.Start.Y - (_topLine.Start.Y - _bottomLine.End.Y) / 2.0f;
            _topLine.Rotate(rotateX, rotateY, rotationDegrees);
            _bottomLine.Rotate(rotateX, rotateY, rotationDegrees);
        }

        /// <summary>
        /// Adds the same delta to both lines, so their spacing and angle are kept.
        /// </summary>
        private void Translate(float dx, float dy)
        {
            _topLine.Translate(dx, dy);
            _bottomLine.Translate(dx, dy);
        }

        /// <summary>
        /// A two-vertex line strip draws a single segment; the end vertex is placed one unit to the
        /// right of end.
        /// </summary>
        private void DrawLine(PixelValue color, PointF start, PointF end, IRenderer renderer)
        {
            Vector3[] vertices = { new Vector3(start.X, start.Y, 0), new Vector3(end.X + 1, end.Y, 0) };

            renderer.DrawSimple(DrawingType.LineStrip, vertices,
                                color);


        }

        /// <summary>
        /// Fills, in translucent black, the part of surfaceRect beyond each line on the side away
        /// from the other line, leaving the band between them clear. Each polygon starts at its
        /// line's start, walks the surface corners on its side and ends at its line's end. The
        /// branch is picked from line1's slope alone, which is enough because the lines are kept
        /// parallel. The cases are near-vertical, near-horizontal, or sloped, where the x
        /// intercepts tell which line lies on which side.
        /// </summary>
        void CalculateAndDrawBlackoutRegions(IRenderer renderer, PointFPair line1, PointFPair line2, RectangleF surfaceRect)
        {
            //y = mx + b
            float m1 = float.NaN;             //m
	        // A vertical line leaves m1 as NaN instead of dividing by zero. The NaN carries into
	        // b1 and xIntercept1, and the vertical branch below catches it first.
	        if (line1.Start.X != line1.End.X)
            	m1 = (line1.Start.Y - line1.End.Y) / (line1.Start.X - line1.End.X);
	        float m2 = float.NaN;             //m
	        if (line2.Start.X != line2.End.X)
            	m2 = (line2.Start.Y - line2.End.Y) / (line2.Start.X - line2.End.X);
            float b1 = (m1 == float.NaN) ? (float.NaN) : (line1.Start.Y - (m1 * line1.Start.X));      //b
            float b2 = (m2 == float.NaN) ? (float.NaN) : (line2.Start.Y - (m2 * line2.Start.X));    //b
            
            //x intercepts
            float xIntercept1 = -b1 / m1;
            // The x intercepts are where each line crosses y = 0 in surface space. For y = 0.5x +
            // 100 the intercept is -200, and for the parallel y = 0.5x + 300 it is -600. The first
            // line then has the larger intercept and, with y growing downward, lies above the
            // second.
            float xIntercept2 = -b2 / m2;
            List<Meltavex.PACS.Graphics.Vector3> pathPoints1 = new List<Meltavex.PACS.Graphics.Vector3>();
            List<Meltavex.PACS.Graphics.Vector3> pathPoints2 = new List<Meltavex.PACS.Graphics.Vector3>();

            pathPoints1.Add(new Meltavex.PACS.Graphics.Vector3(line1.Start.X, line1.Start.Y, 0));
            pathPoints2.Add(new Meltavex.PACS.Graphics.Vector3(line2.Start.X, line2.Start.Y, 0));

            // Slopes steeper than 100000 are treated like vertical ones. The line with the smaller
            // start x is the left line: its polygon takes the left edge's corners and the other
            // polygon takes the right edge's corners.
            if (float.IsNaN(m1) || Math.Abs(m1) > 100000)
            {
                if (line1.Start.X < line2.Start.X)
                {
                    // Corner order follows the start point. A start on the top edge goes to the
                    // top corner and then the bottom corner, otherwise the reverse, so the path
                    // runs along the edge without crossing itself before it returns to the end
                    // point.
                    if (line1.Start.Y == surfaceRect.Top)
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    }
                    else
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    }

                    if (line2.Start.Y == surfaceRect.Top)
                    {
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    }
                    else
                    {
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    }
                }
                else
                {
                    if (line1.Start.Y == surfaceRect.Top)
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    }
                    else
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    }

                    if (line2.Start.Y == surfaceRect.Top)
                    {
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    }
                    else
                    {
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    }
                }
            }
            else if (Math.Abs(m1) < 0.000001)
            {
                // Near-horizontal lines (|m1| < 0.000001): the line with the smaller start y is
                // higher on the surface, so its polygon takes the top corners and the other
                // polygon takes the bottom corners.
                if (line1.Start.Y < line2.Start.Y)
                {
                    // Whether the start lies on the left edge decides whether the left or the
                    // right corner comes first, so each path walks from its start to its end
                    // without crossing itself.
                    if (line1.Start.X == surfaceRect.Left)
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    }
                    else
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    }
                }
                else
                {
                    if (line1.Start.X == surfaceRect.Left)
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    }
                    else
                    {
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    }
                }
            }
            else if (xIntercept1 < xIntercept2)
            {
                // Sloped lines, with line1 having the smaller x intercept. For parallel lines with
                // y growing downward, line1 is then the upper line when m1 < 0 and the lower one
                // when m1 > 0. With m1 < 0, line1's polygon covers the top-left part and line2's
                // the bottom-right part; the else branch mirrors this vertically.
                if (m1 < 0)
                {
                    // Endpoints come from ConvertAndExtend, which puts each one on the left or
                    // right edge or on the top or bottom edge. A corner is added only when it lies
                    // on the polygon's side of the line. For example, bottom-left is needed only
                    // when line1 starts on the bottom edge, to the right of Left.
                    if (line1.Start.X > surfaceRect.Left)
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    if (line2.Start.X == surfaceRect.Left)
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    if (line1.End.X == surfaceRect.Right)
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    if (line2.End.X < surfaceRect.Right)
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                }
                else
                {
                    if (line1.Start.X > surfaceRect.Left)
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    if (line2.Start.X == surfaceRect.Left)
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    if (line1.End.X == surfaceRect.Right)
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    if (line2.End.X < surfaceRect.Right)
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                }
            }
            else
            {
                // Here line1 has the larger x intercept, so the roles swap. With m1 < 0, line1 is
                // the lower line: its polygon covers the bottom-right part and line2's the
                // top-left part. The else branch mirrors this.
                if (m1 < 0)
                {
                    if (line1.Start.X == surfaceRect.Left)
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    if (line2.Start.X > surfaceRect.Left)
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    if (line1.End.X < surfaceRect.Right)
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    if (line2.End.X == surfaceRect.Right)
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                }
                else
                {
                    if (line1.Start.X == surfaceRect.Left)
                        pathPoints1.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    if (line2.Start.X > surfaceRect.Left)
                        pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Top, 0));
                    pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Top, 0));
                    pathPoints2.Add(new Vector3(surfaceRect.Left, surfaceRect.Bottom, 0));
                    if (line1.End.X < surfaceRect.Right)
                        pathPoints1.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                    if (line2.End.X == surfaceRect.Right)
                        pathPoints2.Add(new Vector3(surfaceRect.Right, surfaceRect.Bottom, 0));
                }
            }

            // Ending at the line's end point closes each polygon along the line itself, which is
            // the edge of the clear band.
            pathPoints1.Add(new Meltavex.PACS.Graphics.Vector3(line1.End.X, line1.End.Y, 0));
            pathPoints2.Add(new Meltavex.PACS.Graphics.Vector3(line2.End.X, line2.End.Y, 0));

            int alpha = 126; //0=invisible, 255=solid, 126=50% translucent                 
            byte val = 0;
            // A triangle fan from the first vertex fills each polygon correctly because each one
            // is a half-plane clipped to a rectangle and so is convex. The fill colour is black
            // with the alpha above.
            renderer.DrawSimple(Meltavex.PACS.Graphics.DrawingType.TriangleFan, pathPoints1, PixelValue.FromByte(val, val, val, (byte)alpha));
            renderer.DrawSimple(Meltavex.PACS.Graphics.DrawingType.TriangleFan, pathPoints2, PixelValue.FromByte(val, val, val, (byte)alpha));
        }
        
       
        /// <summary>
        /// Start and end of a line already stretched to the surface edges, in surface coordinates.
        /// </summary>
        private struct PointFPair
        {
            public PointF Start;
            public PointF End;
            public PointFPair(PointF start, PointF end)
            {
                Start = start;
                End = end;
            }
        }

        /// <summary>
        /// An icon handle that keeps no position of its own: its position comes from a delegate,
        /// and its drags are forwarded to callbacks.
        /// </summary>
        public class TabarFilterControlPoint : IDraggable
        {
            private Bitmap _icon;
            private Size _imageSize;
            private Func<PointF> _location;
            private Action<float, float> _actionOnDrag;
            private Action _actionOnDragEnd;

            /// <summary>
            /// icon must not be null, because it is made transparent here and its size is read
            /// later by Size and Draw.
            /// </summary>
            internal TabarFilterControlPoint(Size imageSize, Bitmap icon, Action<float, float> actionOnDrag, Func<PointF> location, Action actionOnDragEnd)
            {
                _imageSize = imageSize;

                _actionOnDrag = actionOnDrag;
                _location = location;
                _actionOnDragEnd = actionOnDragEnd;

                if (_icon == null)
                {
                    _icon = icon;
                    // MakeTransparent changes the bitmap passed in, so black pixels in the
                    // caller's bitmap become transparent as well.
                    _icon.MakeTransparent(Color.Black);
                }
            }

            /// <summary>
            /// Read fresh on every access, in image coordinates. Without a delegate the handle sits
            /// at the image center, for example (400, 500) for an 800 x 1000 image.
            /// </summary>
            public PointF Location
            {
                get
                {
                    if (_location != null)
                    {
                        return _location();
                    }
                    else
                    {
                        return new PointF(_imageSize.Width / 2f, _imageSize.Height / 2f);
                    }
                }
            }

            /// <summary>
            /// Icon size in pixels; HitTest uses it to offset the point it measures from.
            /// </summary>
            public Size Size
            {
                get
                {
                    return _icon.Size;
                }
            }

            /// <summary>
            /// Maps Location to surface space and shifts it left and up by half the icon width on
            /// both axes before drawing.
            /// </summary>
            public void Draw(IRenderer renderer, Matrix matrix)
            {
                var points = new[] { Location };
                matrix.TransformPoints(points);
                // Adjust point position so that the icon is centered around the point
                var position = new PointF(points[0].X - _icon.Width / 2f,
                                          points[0].Y - _icon.Width / 2f);
                // A texture is created from the bitmap on every draw and disposed right after it,
                // so nothing is kept between frames.
                using (var texture = renderer.GraphicsProvider.CreateTextureWithBitmap(_icon, 1))
                {
                    DrawTexture(renderer, position, texture, BlendingTechnique.Text);
                }
            }


            /// <summary>
            /// Draws the renderer's unit rectangle with the texture on it, scaled to the texture's
            /// draw-box size and translated to location.
            /// </summary>
            private void DrawTexture(IRenderer renderer, PointF location,
                                         ITexture2D texture, BlendingTechnique blending = BlendingTechnique.Text)
            {
                if (texture == null)
                    return;

                var parameters = renderer.NewTexture2DParams();

                parameters.Image.Texture = texture;
                parameters.Blending.BlendingTechnique = blending;
                parameters.Image.Slope = 1.0f;
                parameters.Image.Intercept = 0.0f;
                parameters.Vertices3D = renderer.GraphicsProvider.UnitRectangle;
                parameters.Image.MagFilter = FilteringTechnique.Linear;
                var region = texture.PixelRegion.DrawBox;
                var scaling = Meltavex.PACS.Graphics.Matrix.Scaling(region.Size.X, region.Size.Y, 1);
                var translation = Meltavex.PACS.Graphics.Matrix.Translation(location.X, location.Y, 0);
                parameters.Renderer.WorldTransform = scaling * translation;
                renderer.Draw(parameters);
            }

            /// <summary>
            /// Forwards the drag delta to the filter's Rotate or Translate; a null callback makes
            /// the drag do nothing.
            /// </summary>
            public void DragEdit(float dx, float dy)
            {
                if (_actionOnDrag != null)
                {
                    _actionOnDrag(dx, dy);
                }
            }

            public void DragEnd()
            {
                if (_actionOnDragEnd != null)
                {
                    _actionOnDragEnd();
                }
            }

            /// <summary>
            /// MovePoint for handles, whereas a whole line reports MoveAll.
            /// </summary>
            public AnnotationCursor Cursor
            {
                get { return AnnotationCursor.MovePoint; }
            }
        }


        /// <summary>
        /// A line given by two points in image coordinates that can be hit-tested, dragged, rotated
        /// and stretched to a surface. Its hit test and slope checks treat it as an infinite line
        /// rather than a segment.
        /// </summary>
        public class DraggableLine : IDraggable
        {
            private PointF _start;
            private PointF _end;
            /// <summary>
            /// Set by DragEnd and cleared by the next ConvertAndExtend that has an invertible
            /// matrix, which then rewrites Start and End.
            /// </summary>
            private bool _dragEnded;
            public DraggableLine(PointF start, PointF end)
            {
                _start = start;
                _end = end;

            }

            public PointF Start
            {
                get { return _start; }
                set { _start = value; }
            }

            public PointF End
            {
                get { return _end; }
                set { _end = value; }
            }

            /// <summary>
            /// Returns the point on the line half way between the endpoints in x, with x shifted by
            /// variance for sloped lines only. For (0, 375) to (800, 625) the slope is 0.3125 and
            /// the y intercept 375, so variance 0 gives (400, 500).
            /// </summary>
            public PointF GetPointNearMid(float variance)
            {
                //y = mx + b
                float slope = float.NaN;
                float yintercept = 0f;
                if (_start.X - _end.X != 0)
                {
                    slope = (_start.Y - _end.Y) / (_start.X - _end.X);
                    yintercept = _start.Y - (slope * _start.X);
                }
                float x12;
                float y12;
                // A NaN slope (vertical line) or one steeper than 100000 takes the start's x and
                // the mean of the two y values, instead of solving y from x.
                if (float.IsNaN(slope) || Math.Abs(slope) > 100000)
                {
                    x12 = _start.X;
                    y12 = _start.Y + (_end.Y - _start.Y) / 2;
                }
                else if (Math.Abs(slope) < 0.000001)
                {
                    x12 = _start.X + (_end.X - _start.X) / 2;
                    y12 = _start.Y;
                }
                else
                {
                    x12 = _start.X + (_end.X - _start.X) / 2 + variance;
                    y12 = yintercept + (slope * x12);
                }

                return new PointF(x12, y12);
            }

            /// <summary>
            /// Maps Start and End through matrix, then stretches the line across surfaceRect. It
            /// finds where the line meets the left and right edges, and slides any point that falls
            /// above Top or below Bottom along the line to that edge. For y = 2x + 100 on a 1000 x
            /// 800 surface at the origin, the left point is (0, 100); the right one, at y = 2100,
            /// is clamped to (350, 800).
            /// </summary>
            public void ConvertAndExtend(Matrix matrix, Rectangle surfaceRect, out PointF start, out PointF end)
            {
                var points = new[] { Start, End };
                matrix.TransformPoints(points);
                //y = mx + b
                if (points[0].X - points[1].X == 0)
                {
                    // A vertical line is stretched from y = 0 to the bottom edge of the surface.
                    start = new PointF(points[0].X, 0);
                    end = new PointF(points[1].X, surfaceRect.Bottom);
                }
                else
                {
                    var slope = (points[0].Y - points[1].Y) / (points[0].X - points[1].X);
                    var yintercept = points[0].Y - (slope * points[0].X);
                    float x = surfaceRect.Left;
                    var y = yintercept + (slope * x); //negative is positive in image space
                    if (y < surfaceRect.Top)
                    {
                        y = surfaceRect.Top;
                        x = (slope == 0) ? (surfaceRect.Left) : ((y - yintercept) / slope);
                    }
                    else if (y > surfaceRect.Bottom)
                    {
                        y = surfaceRect.Bottom;
                        x = (slope == 0) ? (surfaceRect.Left) : ((y - yintercept) / slope);
                    }
                    
                    start = new PointF(x, y);
                    x = surfaceRect.Right;
                    y = yintercept + (slope * x);
                    if (y < surfaceRect.Top)
                    {
                        y = surfaceRect.Top;
                        x = (slope == 0) ? (surfaceRect.Right) : ((y - yintercept) / slope);
                    }
                    else if (y > surfaceRect.Bottom)
                    {
                        y = surfaceRect.Bottom;
                        x = (slope == 0) ? (surfaceRect.Right) : ((y - yintercept) / slope);
                    }
                    end = new PointF(x, y);
                }
                // After a drag has ended, the stretched surface points are mapped back through the
                // inverse matrix and become the new Start and End, so the stored line again spans
                // the visible area. The matrix is cloned because Invert changes it in place.
                if (_dragEnded && matrix.IsInvertible)
                {
                    _dragEnded = false;
                    var newMatrix = matrix.Clone();
                    newMatrix.Invert();
                    var invertedPoints = new[] { start, end };
                    newMatrix.TransformPoints(invertedPoints);
                    Start = invertedPoints[0];
                    End = invertedPoints[1];
                }
            }
            /// <summary>
            /// Turns both endpoints about (cx, cy); the helper converts degrees to radians.
            /// </summary>
            public void Rotate(float cx, float cy, double degrees)
            {
                _start = this.Rotate(cx, cy, degrees, _start);
                _end = this.Rotate(cx, cy, degrees, _end);
            }

            public void Translate(float dx, float dy)
            {
                _start = new PointF(_start.X + dx, _start.Y + dy);
                _end = new PointF(_end.X + dx, _end.Y + dy);
            }

            /// <summary>
            /// For a vertical line, the point hits when its x is within radius of the line.
            /// Otherwise it hits when its y is within radius of the line's y at that x. Measured at
            /// right angles to the line, that band is narrower: radius / sqrt(1 + slope squared),
            /// about 0.71 times radius at slope 1.
            /// </summary>
            public bool HitTest(float radius, float x, float y)
            {
                float slope;
                if ((Start.X - End.X) == 0)
                {
                    if (((Start.X - radius) <= x) && (x <= (Start.X + radius)))
                    {
                        return true;
                    }
                }
                else
                {
                    slope = (Start.Y - End.Y) / (Start.X - End.X);
                    var yintercept = Start.Y - (slope * Start.X);
                    var yclick = (x * slope) + yintercept;
                    if ((yclick - radius) <= y && y <= (yclick + radius))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// 2D rotation about (cx, cy): shift the point so the center is at the origin, rotate,
            /// then shift back. With y growing downward on screen, a positive angle turns
            /// clockwise. For example, (800, 375) about (400, 500) by 90 degrees gives about (525,
            /// 900).
            /// </summary>
            private PointF Rotate(float cx, float cy, double degrees, PointF point)
            {
                var radians = (float)(degrees * System.Math.PI / 180.0);
                var sin = System.Math.Sin(radians);
                var cos = System.Math.Cos(radians);
                var midpoint = new PointF(point.X - cx, point.Y - cy);

                var cosx = (midpoint.X * cos - midpoint.Y * sin);
                var siny = (midpoint.X * sin + midpoint.Y * cos);
                return new PointF((float)(cosx + cx), (float)(siny + cy));
            }

            /// <summary>
            /// Moves the line by the drag delta, limited by its direction. A vertical line drops dy
            /// and moves only sideways; a horizontal line (slope 0) drops dx and moves only up or
            /// down; sloped lines take the full delta.
            /// </summary>
            public void DragEdit(float dx, float dy)
            {
                // With float operands, division by zero gives infinity or NaN instead of throwing,
                // so the slope can be computed before the vertical check.
                var slope = (Start.Y - End.Y) / (Start.X - End.X);
                if ((Start.X - End.X) == 0)
                {
                    dy = 0;
                }
                if (slope*dx == 0)
                {
                    dx = 0;
                }
                _start.X += dx;
                _start.Y += dy;
                _end.X += dx;
                _end.Y += dy;
                
            }

            /// <summary>
            /// Only flags the line; the stored endpoints are rewritten by the next
            /// ConvertAndExtend.
            /// </summary>
            public void DragEnd()
            {
                _dragEnded = true;
            }


            public AnnotationCursor Cursor
            {
                get { return AnnotationCursor.MoveAll; }
            }
        }
    }
}
