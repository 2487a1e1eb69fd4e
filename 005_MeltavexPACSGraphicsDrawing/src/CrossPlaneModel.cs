/*
 * Draws the line where a plane cuts each view's drawing plane, clipped to just inside the
 * viewport, and makes that line clickable with a resize cursor picked from the plane's on-screen
 * normal. Subclasses supply the plane through CrossPlane and WorldCrossPlane, or the lines through
 * GetLinesToDraw and GetLinesForPlane. Draw and DoesIntersect both go through GetLinesToDraw, so
 * the drawn and clickable lines match. GetFrustumPlanes turns the viewport corners, inset by a
 * pixel pad, into four side planes, and other classes use it too. The model is hidden where its
 * plane is parallel to the view.
 */
using Meltavex.PACS.Graphics.Drawing.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Draw the planes for all the orthogonal views of a MPR stack.
    /// 
    /// This DrawingModel is meant to be added to the Drawings collection
    /// of ImagePresentation.  The Drawings collection takes care of
    /// translating the models to the image-pixel coordinate system.
    /// 
    /// Normally, MPR views (along a particular dimension) do not draw
    /// other planes.  However, the MPR-3D orientation view <J> will
    /// draw the three orthogonal planes, with true positions and 
    /// orientations.
    /// 
    /// Normally, 3D views (Volume_3D) do not drawn any MPR stack.
    /// However, the MPR-3D orientation view will draw them.
    /// </summary>
    public class CrossPlaneModel : DrawingModel
    {
        /// <summary>
        /// Plane in this model's local frame; WorldCrossPlane converts it to world space with
        /// ToWorldTransform.
        /// </summary>
        protected Plane _plane;
        public CrossPlaneModel()
        {
            DrawType = DrawType.Tool;
            // The model starts out finished.
            _finished = true;
        }

        public override string Name
        {
            get { return "Cross Plane Model"; }
        }

        public virtual Plane CrossPlane
        {
            get { return _plane; }
            set { _plane = value; }
        }

        public virtual Plane WorldCrossPlane
        {
            get { return Plane.Transform(CrossPlane, ToWorldTransform); }
        }

        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer drawingContainer)
        {
            // A parallel plane has no intersection line with the view, so it can never be hit.
            if (IsParallelToContainer(drawingContainer))
                return false;

            var mouseWorld = MouseToWorld(mousePoint, drawingContainer);

            // A 5-screen-pixel tolerance converted to world units at the mouse point.
            float threshold = drawingContainer.GetScreenPixelSize(mouseWorld) * 5;
            foreach (var line in GetLinesToDraw(drawingContainer))
            {
                if (Line.Distance(line, mouseWorld) < threshold)
                {
                    // The cursor is set here as a side effect of a successful hit test.
                    Cursor = GetClosestCursor(WorldCrossPlane.Normal, drawingContainer);
                    return true;
                }
            }

            return false;
        }
        #region cursor stuff

        public static Cursor GetClosestCursor(Vector3 worldNormal, IDrawingContainer container)
        {
            // The normal is moved into view space and compared with the horizontal, vertical and
            // two diagonal screen directions using absolute cosines. The closest one wins, and on
            // a tie the earlier one is kept. For example, a normal near the view's X axis gives
            // SizeWE, while a normal along the view axis matches none and keeps Default.
            var containerNormal = Vector3.TransformNormal(Vector3.Normalize(worldNormal), container.ViewTransform);

            Cursor cursor = Cursors.Default;

            float bestAngleCosine = 0;
            float angleCosine;

            if (bestAngleCosine < (angleCosine = Math.Abs(Vector3.Dot(containerNormal, Vector3.UnitX))))
            {
                bestAngleCosine = angleCosine;
                cursor = Cursors.SizeWE;
            }

            if (bestAngleCosine < (angleCosine = Math.Abs(Vector3.Dot(containerNormal, Vector3.UnitY))))
            {
                bestAngleCosine = angleCosine;
                cursor = Cursors.SizeNS;
            }

            if (bestAngleCosine < (angleCosine = Math.Abs(Vector3.Dot(containerNormal, new Vector3(.7071f, .7071f, 0)))))
            {
                bestAngleCosine = angleCosine;
                cursor = Cursors.SizeNESW;
            }

            if (bestAngleCosine < (angleCosine = Math.Abs(Vector3.Dot(containerNormal, new Vector3(.7071f, -.7071f, 0)))))
            {
                bestAngleCosine = angleCosine;
                cursor = Cursors.SizeNWSE;
            }

            return cursor;
        }
        #endregion cursor stuff

        protected bool IsParallelToContainer(IDrawingContainer container)
        {
            return Plane.Parallel(WorldCrossPlane, container.DefaultDrawingPlane);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return !IsParallelToContainer(container);
        }

        public override void Draw(ImageDrawingArgs e)
        {
            var drawLines = new List<Vector3>();
            foreach (var line in GetLinesToDraw(e.Container))
            {
                if (line.Type == LineType.Segment)
                {
                    drawLines.Add(line.Point1);
                    drawLines.Add(line.Point2);
                }
            }

            // Only segments are drawn; lines clipped away entirely, or left unbounded, are
            // skipped.
            e.Renderer.DrawSimple(DrawingType.LineList, drawLines, Color);
        }

        /// <summary>
        /// Can be overridden to provide custom behavior
        /// </summary>
        protected virtual IEnumerable<Line> GetLinesToDraw(IDrawingContainer container)
        {
            return GetLinesForPlane(container, WorldCrossPlane);
        }

        protected virtual List<Line> GetLinesForPlane(IDrawingContainer container, Plane plane)
        {
            Line line = Line.FromPlanesIntersection(plane, container.DefaultDrawingPlane);

            // The line is kept 5 pixels inside the viewport edges so it stays clickable.
            int pad = 5;

            // clip so it is always on the screen (for hit testing)
            foreach (var frustumPlane in GetFrustumPlanes(container, pad))
            {
                line = Line.Clip(line, frustumPlane);
            }

            return new List<Line>(1) { line };
        }

        public static IEnumerable<Plane> GetFrustumPlanes(IDrawingContainer container, int pad)
        {
            var viewport = container.Viewport;

            var rays = new Ray[4];
            // Corners in order: top-left, top-right, bottom-right, bottom-left, each inset by pad
            // pixels.
            rays[0] = container.UnprojectRay(pad, pad);
            rays[1] = container.UnprojectRay(viewport.Width - pad, pad);
            rays[2] = container.UnprojectRay(viewport.Width - pad, viewport.Height - pad);
            rays[3] = container.UnprojectRay(pad, viewport.Height - pad);

            for (int i = 0; i < 4; ++i)
            {
                int next = (1 + i) % 4;

                // Each side plane passes through a corner ray's origin, a point along that ray,
                // and the next corner ray's origin. The corners wrap around, so the fourth plane
                // joins the bottom-left and top-left corners.
                var plane = new Plane(rays[i].Position,
                                      rays[i].Position + rays[i].Direction,
                                      rays[next].Position);

                yield return plane;
            }
        }

        /// <summary>
        /// Public entry point that runs the overridable DoMove for a drag.
        /// </summary>
        public void Move(MouseDrawingArgs e)
        {
            DoMove(e);
        }
    }
}
