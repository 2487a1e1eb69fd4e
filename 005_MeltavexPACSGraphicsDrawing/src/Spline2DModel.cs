/*
 * A closed freehand spline that lies on its own model-space Z = 0 plane. Area rasterizes the curve
 * through the control points onto whole-unit points and scales the count by the size of one model
 * unit in world space. Visibility requires the spline's plane to be parallel to the container's
 * drawing plane and its center to lie between the clipping planes, unless the view is a group
 * volume. GetCenter and GetBottomMost give label anchor points from the control points.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Spline2DModel : FreehandPath
    {
        public override string Name
        {
            get { return Strings.ModelSpline2D; }
        }

        float _area = -1;
        Plane _plane = new Plane(Vector3.UnitZ, 0f);
        public Plane Plane
        {
            get
            {
                return _plane;
            }
        }
        public Plane WorldPlane
        {
            get
            {
                return Plane.Transform(_plane, ToWorldTransform);
            }
        }
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // Group-volume views show the spline no matter where its plane lies.
            if ((container.FixedView & FixedView.GroupVolume) != 0)
            {
                return true;
            }
            if (!Plane.Parallel(WorldPlane, container.DefaultDrawingPlane))
            {
                return false;
            }
            // The world center must be on the non-positive side of both the front and back
            // clipping planes, which means inside the slab between them.
            if (Plane.DotCoordinate(container.FrontClippingPlane, WorldCenter) > 0f)
            {
                return false;
            }
            if (Plane.DotCoordinate(container.BackClippingPlane, WorldCenter) > 0f)
            {
                return false;
            }
            return true;
        }
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // Mouse points are projected onto the spline's own plane, not onto the container's
            // default plane.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, WorldPlane);
        }

        public float Area
        {
            get
            {
                // The area is recomputed on every read.
                _area = ComputeArea();
                return _area;
            }
        }

        float ComputeArea()
        {
            // A null spline is treated like one with no control points, so its area is 0.
            List<Vector3> cpoints = Spline != null ? Spline.ControlPoints : new List<Vector3>();
            if (cpoints.Count == 0)
            {
                return 0f;
            }
            // The integer box is grown by one unit on each side, so curve bulges just outside the
            // control points are still sampled.
            int minX = (int)Math.Floor(cpoints.Min(v => v.X)) - 1;
            int maxX = (int)Math.Ceiling(cpoints.Max(v => v.X)) + 1;
            int minY = (int)Math.Floor(cpoints.Min(v => v.Y)) - 1;
            int maxY = (int)Math.Ceiling(cpoints.Max(v => v.Y)) + 1;
            using (GraphicsPath gp = new GraphicsPath())
            {
                var scpoints = cpoints.ConvertAll(v => new System.Drawing.PointF(v.X, v.Y));
                // Only X and Y are used, since the curve lies on the model's Z = 0 plane. It is a
                // closed cardinal curve with tension 0.5 through the control points.
                gp.AddClosedCurve(scpoints.ToArray(), 0.5f);
                using (System.Drawing.Region r = new System.Drawing.Region(gp))
                {
                    int count = 0;
                    for (int y = minY; y <= maxY; y++)
                    {
                        for (int x = minX; x <= maxX; x++)
                        {
                            if (r.IsVisible(x, y))
                            {
                                count++;
                            }
                        }
                    }
                    // Each counted point is one model unit square, sized by the world lengths of
                    // the unit X and Y axes. For example, 20 points at 0.5 × 0.5 per unit give an
                    // area of 5.
                    float pixelsize = Vector3.TransformedLength(Vector3.UnitX, ToWorldTransform) * Vector3.TransformedLength(Vector3.UnitY, ToWorldTransform);
                    return count * pixelsize;
                }
            }
        }
        public void ResetArea()
        {
            _area = -1;
        }
        internal Vector3 GetCenter()
        {
            float xsum = 0;
            float ysum = 0;
            float zsum = 0;
            // This needs Spline to be non-null. The average is taken in world coordinates, and
            // Vector3.Zero is returned when the spline is not valid.
            if (Spline.Valid)
            {
                foreach (Vector3 v_ in Spline.ControlPoints)
                {
                    Vector3 v = Vector3.TransformCoordinate(v_, ToWorldTransform);
                    xsum += v.X;
                    ysum += v.Y;
                    zsum += v.Z;
                }
                int num = Spline.ControlPoints.Count;
                return new Vector3(xsum / num, ysum / num, zsum / num);
            }
            return Vector3.Zero;
        }
        /// <summary>
        /// Chooses the control point with the smallest model-space Y. On a tie the first one wins,
        /// and Z is always returned as 0.
        /// </summary>
        internal Vector3 GetBottomMost()
        {
            float ymin = float.MaxValue;
            float xymin = 0;
            if (Spline.Valid)
            {
                foreach (Vector3 v_ in Spline.ControlPoints)
                {
                    Vector3 v = v_;
                    if (v.Y < ymin)
                    {
                        ymin = v.Y;
                        xymin = v.X;
                    }
                }
                return new Vector3(xymin, ymin, 0f); 
            }
            return Vector3.Zero;
        }
    }
}
