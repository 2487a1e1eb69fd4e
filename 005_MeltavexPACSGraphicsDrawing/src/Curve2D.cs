/*
 * Implements an editable curve on a control whose points live in a unit square and are dragged as
 * child controls. Points are kept ordered by X: drags are clamped to [0,1], the first and last
 * points are locked in X, and each moved point is nudged so it cannot pass its neighbours.
 * AddDrawing builds a cardinal spline through the points with an adjustable tension, and the
 * ComputeValue/ComputeFunction methods sample that spline into Y values for given X positions.
 * Right-button drags change the tension, and the update event is raised after point drags, clicks
 * and tension changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Curve2D : Drawing2D, IComparable
    {
        /// <summary>
        /// Spline tension passed to GraphicsPath.AddCurve; right-button drags keep it within [0,1].
        /// </summary>
        protected float tension = 0.4f;
        /// <summary>
        /// Last right-button mouse position, the anchor for measuring vertical tension drags.
        /// </summary>
        protected Point mouse;
        private bool _active;
        public List<DragablePoint> points;

        public Curve2D(string name, Color lineColor)
		{
			Name = name;
			points = new List<DragablePoint>();
            ForeColor = lineColor;
		}

        public Color Color
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }
        protected override Cursor DefaultCursor
        {
            get { return Cursors.Hand; }
        }

        /// <summary>
        /// Setting Active pushes the same flag down to every point before storing it.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                foreach (DragablePoint point in points)
                    point._active = value;
                _active = value;
            }
        }

        public new event updateEvent update;
        /// <summary>
        /// Runs on each point's update event: converts the mouse position into unit coordinates,
        /// clamps it into [0,1] on both axes, and keeps a locked axis at its old value before
        /// ManagePosition enforces ordering and the curve's own update event is raised.
        /// </summary>
        private void handleDragUpdate(object sender, MouseEventArgs e, PointF valuePosition)
        {
            DragablePoint pt = (DragablePoint)sender;
            PointF newLoc = DoTransformFromClient(e.Location);
            if (newLoc.X > 1.0f)
                newLoc.X = 1.0f;
            if (newLoc.X < 0)
                newLoc.X = 0;
            if (newLoc.Y > 1.0f)
                newLoc.Y = 1.0f;
            if (newLoc.Y < 0.0f)
                newLoc.Y = 0.0f;
            if (!pt.isMovableX)
                newLoc.X = pt.X;
            if (!pt.isMovableY)
                newLoc.Y = pt.Y;
            pt.Point = newLoc;
            ManagePosition(pt);
            update(this, e, valuePosition);
        }
        protected override void UpdateRegion()
        {
            using (GraphicsPath gp = GetGraphicsPath())
            {
                // The 8-pixel pen widens the path so the hit region is a band around the curve
                // rather than a hairline.
                using (Pen pen = Pen)
                {
                    pen.Width = 8.0f;
                    try
                    {
                        gp.Widen(pen);
                    }
                    catch { }
                    this.Region = new Region(gp);
                }
            }
            base.UpdateRegion();
        }

        /// <summary>
        /// All points are made movable, then the first and last are locked in X so the curve always
        /// spans the same X range; an empty list makes points[0] throw.
        /// </summary>
        public void UpdateIsMovable()
        {
            foreach (DragablePoint pt in points)
            {
                pt.isMovableX = true;
                pt.isMovableY = true;
            }
            points[0].isMovableX = false;
            points[points.Count - 1].isMovableX = false;
            UpdateRegion();
        }

        /// <summary>
        /// Keeps pt strictly between its neighbours in X by moving it 0.01 past a neighbour it has
        /// crossed. Example: with the previous point at X 0.5, dragging pt to 0.4 puts it at 0.51;
        /// if the neighbour is already at 1 (or 0 for the next one), pt takes the neighbour's X
        /// exactly.
        /// </summary>
        public void ManagePosition(DragablePoint pt)
        {
            int id = points.IndexOf(pt);
            DragablePoint before = null;
            DragablePoint after = null;
            if (id - 1 >= 0)
            {
                before = points[id - 1];
            }
            if (id + 1 <= points.Count - 1)
            {
                after = points[id + 1];
            }
            if (before != null && before.X > pt.X)
            {
                if (before.X < 1)
                {
                    pt.Point = new PointF(before.X + 0.01f, pt.Y);
                }
                else
                {
                    pt.Point = new PointF(before.X, pt.Y);
                }
            }

            // This check sees the X already adjusted against the previous point, so the next point
            // wins when both are crossed.
            if (after != null && after.X < pt.X)
            {
                if (after.X > 0)
                {
                    pt.Point = new PointF(after.X - 0.01f, pt.Y);
                }
                else
                {
                    pt.Point = new PointF(after.X, pt.Y);
                }
                
            }
        }

		public void AddPoints(PointF[] pointfs)
		{
			List<DragablePoint> list = new List<DragablePoint>();
			foreach (PointF point in pointfs)
				list.Add(CreateDraggablePoint(point));
			AddOrderedPoints(list.ToArray());
		}

		/// <summary>
		/// The array is appended as given, without sorting; points passed here directly are not
		/// subscribed to handleDragUpdate, only those built by CreateDraggablePoint are.
		/// </summary>
		public void AddOrderedPoints(DragablePoint[] dPoints)
		{
			points.AddRange(dPoints);
			Controls.AddRange(dPoints);
            UpdateIsMovable();
		}

        protected internal void RemovePoint(DragablePoint point)
        {
            if (points.Contains(point))
            {
                point.update -= new updateEvent(handleDragUpdate);
                points.Remove(point);
                Controls.Remove(point);
                UpdateRegion();
            }
        }

        /// <summary>
        /// Clears every child control, not just the points, and does not rebuild the hit region.
        /// </summary>
        protected internal void RemoveAllPoints()
        {
            foreach (DragablePoint point in points)
                point.update -= new updateEvent(handleDragUpdate);
            points.Clear();
            Controls.Clear();
        }

        public void SortPoints()
        {
            // Order comes from DragablePoint's own comparison; the end-point locks are then
            // reassigned because the first and last entries may have changed.
            points.Sort();
            UpdateIsMovable();
        }

        private DragablePoint CreateDraggablePoint(PointF point)
        {
			DragablePoint p = new DragablePoint(Name, point, ForeColor, true, true);
            p.update += new updateEvent(handleDragUpdate);
            return p;
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the right button reaches the base handler and records the tension-drag anchor.
            if (e.Button == MouseButtons.Right)
            {
                base.OnMouseDown(e);
                mouse = e.Location;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            update(this, e, e.Location);
            UpdateRegion();
        }


        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // A left double-click adds a point at the clicked unit position, up to 254 points,
            // then re-sorts so the new point joins the ordered sequence.
            if (e.Button == MouseButtons.Left && points.Count < 255)
            {
                DragablePoint dp = CreateDraggablePoint(DoTransformFromClient(e.Location));
                points.Add(dp);
                Controls.Add(dp);
                SortPoints();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                base.OnMouseMove(e);
                // Moving up raises the tension and moving down lowers it, 0.01 per pixel. Example:
                // tension 0.4, dragging up 20 pixels gives e.Y - mouse.Y = -20, so tension becomes
                // 0.6.
                tension -= (e.Y - mouse.Y) / 100.0f;
                if (tension < 0)
                    tension = 0.0f;
                if (tension > 1)
                    tension = 1.0f;
                mouse = e.Location;
                UpdateRegion();
                update(this, e, e.Location);
            }
        }

        /// <summary>
        /// Flattens the spline into line segments, walks to the last path point with X &lt;= x, and
        /// interpolates linearly toward the next one, clamping the result to [0,1]. Example: path
        /// points (0,0), (0.5,1), (1,1) and x = 0.25 give p1 (0,0), p2 (0.5,1), value 0.5. With
        /// fewer than two curve points the path is empty and indexing it throws.
        /// </summary>
        public float ComputeValue(float x)
        {
            GraphicsPath gp = new GraphicsPath();
            AddDrawing(gp);
            gp.Flatten();
            int k = 0;
            PointF p1 = gp.PathPoints[0];
            while (k < gp.PointCount && gp.PathPoints[k].X <= x)
            {
                p1 = gp.PathPoints[k];
                k++;
            }
            // When x is past the last path point, p2 is held at the last point so the index stays
            // in range.
            if (k >= gp.PointCount)
                k = gp.PointCount - 1;
            PointF p2 = gp.PathPoints[k];
            float value = p1.Y;
            // Equal X values (x before the first point, or a vertical step) fall back to p1.Y to
            // avoid dividing by zero.
            if (p2.X - p1.X != 0)
                value = p1.Y + (p2.Y - p1.Y) * (x - p1.X) / (p2.X - p1.X);
            if (value < 0) value = 0;
            if (value > 1) value = 1;
            return value;
        }

        /// <summary>
        /// Returns a plain linear ramp i/width that does not depend on the curve; width 4 gives 0,
        /// 0.25, 0.5, 0.75.
        /// </summary>
        public float[] ComputeValueRange(int width)
        {
            var result = new float[width];
            for (int i = 0; i < width; i++)
            {
                result[i] = (float)i / (float)width;
            }
            return (result);
        }

        #region Used by Rendering
        public float[] ComputeFunction(int width)
        {
            return ComputeFunction(0, width, width);
        }

        /// <summary>
        /// Samples the curve at fullWidth evenly spaced X positions from 0 to 1, returning only
        /// those from start to end. Because x grows with i, k is carried forward between samples
        /// instead of restarting. Unlike ComputeValue the path is not flattened, so interpolation
        /// runs between the path's raw points.
        /// </summary>
        public float[] ComputeFunction(int start, int end, int fullWidth)
        {
            var result = new float[Math.Abs(end - start)];

            GraphicsPath gp = new GraphicsPath();
            AddDrawing(gp);
            int k = 0;
            PointF p1 = gp.PathPoints[0];
            for (int i = 0; i < result.Length; i++)
            {
                // Dividing by fullWidth - 1 makes the last sample land exactly on x = 1; fullWidth
                // 1 makes this a float division by zero.
                float x = (float)(start + i) / (float)(fullWidth - 1);
                while (k < gp.PointCount && gp.PathPoints[k].X <= x)
                {
                    p1 = gp.PathPoints[k];
                    k++;
                }
                if (k >= gp.PointCount)
                    k = gp.PointCount - 1;
                PointF p2 = gp.PathPoints[k];
                float value = p1.Y;
                if (p2.X - p1.X != 0)
                    value = p1.Y + (p2.Y - p1.Y) * (x - p1.X) / (p2.X - p1.X);
                if (value < 0) value = 0;
                if (value > 1) value = 1;
                result[i] = value;
            }
            return (result);
        }
        #endregion


        protected override void AddDrawing(GraphicsPath gp)
        {
            // A spline needs at least two points; with fewer the path stays empty.
            if (points.Count < 2) return;
            List<PointF> pts = new List<PointF>();
            PointF last = points[0].Point;
            pts.Add(points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                PointF current = points[i].Point;
                // Forces X to be non-decreasing along the spline input, so X values 0, 0.6, 0.4
                // become 0, 0.6, 0.6.
                if (last.X > current.X)
                    current = new PointF(last.X, current.Y);
                pts.Add(current);
                last = current;
            }
            gp.AddCurve(pts.ToArray(), tension);
        }

        /// <summary>
        /// Flattens the path, clamps each point to the control's pixel bounds, turns the polyline
        /// into a 2-pixel-wide triangle strip and renders it in the pen's colour.
        /// </summary>
        public override void DrawGraphicsPath(Pen pen, System.Drawing.Drawing2D.GraphicsPath path, ImageDrawingArgs e)
        {
            path.Flatten();
            PointF[] points = new PointF[path.PointCount];

            for (int i = 0; i < path.PointCount; i++)
            {
                var temp = path.PathPoints[i];
                temp.X = temp.X > this.Width ? this.Width : temp.X;
                temp.X = temp.X < 0 ? 0 : temp.X;
                temp.Y = temp.Y > this.Height ? this.Height : temp.Y;
                temp.Y = temp.Y < 0 ? 0 : temp.Y;
                points[i] = temp;
            }
            var width = 2f;

            var strip = ThickLine.CreateThickLine(points.Select(p => new Vector3(p.X, p.Y, 0f)).ToArray(), width, DrawingType.LineStrip, ThickLineCaps.None, ThickLineCaps.None, Vector3.UnitZ);
            var solidTris = e.Renderer.NewSimpleParams();
            solidTris.Renderer.WorldTransform = Matrix.Identity;
            solidTris.Renderer.ProjectionTransform = Matrix.Identity;
            // Identity world and projection plus this orthographic view map pixel coordinates
            // directly, with top 0 and bottom Height so Y grows downward as on screen.
            solidTris.Renderer.ViewTransform = Matrix.OrthoOffCenterLH(0, this.Width, Height, 0f, 0, 100);
            solidTris.Color = PixelValue.FromArgb(pen.Color.ToArgb());
            ((IVertex3DParams)solidTris).SetVertices3D(strip.Triangles, DrawingType.TriangleList);
            e.Renderer.Draw(solidTris);
        }
        /// <summary>
        /// Orders curves by the X of their first point; an argument that is not a Curve2D leaves
        /// curve null.
        /// </summary>
        public int CompareTo(object obj)
        {
            Curve2D curve = obj as Curve2D;
            if (points[0].X < curve.points[0].X)
                return -1;
            else if (points[0].X == curve.points[0].X)
                return 0;
            else
                return 1;
        }
    }
}
