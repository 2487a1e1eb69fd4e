/*
 * Groups many line segments into one drawing model, so they are drawn in a single renderer call
 * and hit-tested as one object. AddLineStrip turns point sequences into segments held in the
 * model's local space. Draw sends the endpoints under ToWorldTransform, and both hit tests move
 * the mouse ray into that same space by FromWorldTransform and compare distances against an
 * eight-pixel threshold. The model is never shown in a container whose camera is a
 * CameraCrossCurve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysCore = System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    // combination of modelsinto a single one for quicker rendering
    public class LineList : DrawingModel
    {
        public List<Line> Lines { get { return _lines; } }
        /// <summary>
        /// The list is exposed directly through Lines, so callers can add lines of any type, but
        /// Draw renders only segments.
        /// </summary>
        List<Line> _lines = new List<Line>();

        #region implementation of DrawingModel

        public override bool ModelValid
        {
            get { return true; }
        }
        public override string Name
        {
            get { return "Group of Lines"; }
        }

        public bool HideFromMouse { get; set; }

        /// <summary>
        /// Consecutive points become segments, so n points give n-1 segments, or n when closed. For
        /// example, a closed strip of 3 points gives 3 segments. A closed strip of one point gives
        /// a zero-length segment from that point to itself.
        /// </summary>
        public void AddLineStrip(IEnumerable<Vector3> points, bool isClosed)
        {
            Vector3[] ps = points.ToArray();
            for (int i = 1; i < ps.Length; ++i)
                Lines.Add(Line.NewSegment(ps[i - 1], ps[i]));
            if (isClosed)
                Lines.Add(Line.NewSegment(ps[ps.Length - 1], ps[0]));
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            if (container.Camera is CameraCrossCurve)
                return false;
            return true;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public bool DoesIntersectLine(Vector2 mousePoint, IDrawingContainer container, out Line line)
        {
            Ray ray = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            ray = Ray.TransformNormal(ray, this.FromWorldTransform);
            // Eight screen pixels measured at the model's world centre, multiplied by
            // UniformScaleComponent. For example, a pixel size of 0.5 with a scale component of 1
            // gives a threshold of 4.
            float maxDistance = this.UniformScaleComponent * container.GetScreenPixelSize(this.WorldCenter) * 8; // 8-pixel threshold
            float min = float.MaxValue;
            Line nearestLine = Line.Empty;
            // Scans every line for the nearest one. With no lines, min stays at float.MaxValue,
            // the test fails and Line.Empty is returned.
            foreach (Line l in _lines)
            {
                float dist = Line.Distance(l, ray);
                if (dist < min)
                {
                    min = dist;
                    nearestLine = l;
                }
            }

            if (min < maxDistance)
            {
                line = nearestLine;
                return true;
            }
            line = Line.Empty;
            return false;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Unlike DoesIntersectLine, this check honours HideFromMouse and returns at the first
            // line within range instead of finding the nearest.
            if (this.HideFromMouse)
                return false;

            Ray ray = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            ray = Ray.TransformDirected(ray, this.FromWorldTransform);
            float maxDistance = this.UniformScaleComponent * container.GetScreenPixelSize(this.WorldCenter) * 8; // 8-pixel threshold
            foreach (Line l in _lines)
            {
                if (Line.Distance(l, ray) < maxDistance)
                    return true;
            }
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            List<Vector3> lines = new List<Vector3>();
            // Lines that are not segments are skipped. Each segment adds its two endpoints in
            // turn, giving the pairs a line list expects.
            foreach (Line l in _lines)
            {
                if (l.Type == LineType.Segment)
                {
                    lines.Add(l.Point1);
                    lines.Add(l.Point2);
                }
            }
            e.Renderer.DrawSimple(DrawingType.LineList, lines, Color, this.ToWorldTransform);
        }
        #endregion
    }
}
