/*
 * Angle between two separately drawn lines given by exactly four points, taken as two pairs. Once
 * all four exist, it finds where the lines cross, keeps the end of each line farther from that
 * crossing, and draws an arc between them. The arc's radius is picked from six candidates so that
 * its ends fall on both segments where possible, and a label with the angle sits at the arc's
 * middle. Arc and label are cached behind a flag that point edits clear. While points are placed,
 * a new end landing close to an end of the first line is snapped onto it so the lines can share a
 * vertex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationGeneralAngle")]
    public class AnnotationGeneralAngle : AnnotationPath, IAnnotationText
    {
        private List<AnnotationLabel> labels = new List<AnnotationLabel>();
        /// <summary>
        /// Cleared by point edits; while it is true, UpdateArc returns at once and the cached arc
        /// and label are reused.
        /// </summary>
        private bool updated = false;
        /// <summary>
        /// Kept in image coordinates, with the start and sweep in degrees as GraphicsPath.AddArc
        /// takes them.
        /// </summary>
        private RectangleF arcRect;
        private float arcStart;
        private float arcSpan;

        public AnnotationGeneralAngle()
            : base()
        {
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
            }
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            return GetDrawingPath().GetBounds();
        }

        protected override int GetMaxPoints()
        {
            return 4;
        }

        public override bool IsValid()
        {
            return Points.Count >= 4;
        }

        protected override GraphicsPath GetDrawingPath()
        {
            var path = new GraphicsPath();

            // Draw the individual lines
            for (var i = 0; i < Points.Count - 1; i += 2)
            {
                path.StartFigure();
                path.AddLine(Points[i], Points[i + 1]);
            }

            // Add an arc so you can see the angle being measured
            if (Points.Count == 4)
            {
                // The arc needs all four points; with three, only the first line is drawn.
                UpdateArc();

                path.StartFigure();
                try
                {
                    path.AddArc(arcRect, arcStart, arcSpan);
                }
                catch (Exception) // Can happen in degenerate cases?
                {
                }
            }

            return path;
        }

        // float is between a and b?
        private static bool Between(float a, float b, float m)
        {
            // Inclusive at both ends and in either order: Between(5, 1, 3) is true.
            return a < b ? a <= m && m <= b : b <= m && m <= a;
        }

        // PointF is between a and b?
        private static bool Between(PointF a, PointF b, PointF m)
        {
            // Tests the bounding box of a and b, not the segment itself.
            return Between(a.X, b.X, m.X) && Between(a.Y, b.Y, m.Y);
        }

        private static float radius2(PointF a, PointF b, PointF c)
        {
            // Zero when c lies in the segment's box, otherwise its distance to the nearer end;
            // UpdateArc uses this as the gap between an arc end and its line.
            if (Between(a, b, c))
            {
                return 0;
            }
            return Math.Min(PDist(a, c), PDist(b, c));
        }

        private void UpdateArc()
        {
            if (updated || !IsValid())
            {
                return;
            }
            // Find the crossing points for the 2 lines and extend out to our furthest-out point
            var midpoint = GetCrossing(Points[0], Points[1], Points[2], Points[3]);

            // Extend out the first Pt and the third/fourth point such that they form legs intersecting at the crossing
            // point between the the two lines forming the angle
            var endptIdx1 = (PDist2(midpoint, Points[0]) > PDist2(midpoint, Points[1])) ? 0 : 1;
            // Keeps the end farther from the crossing: with a crossing at (0,0), Points[2] at
            // (0,1) and Points[3] at (0,9), this picks index 3.
            var endptIdx2 = (PDist2(midpoint, Points[2]) > PDist2(midpoint, Points[3])) ? 2 : 3;

            // To find a radius to draw the arc, try extending the end-points to all pairwise crossings of midpoint 
            // legs, and with each pair, find distance from midpoint to a line segment, which is a standard 2d point to 
            // line measurement
            var pt = PNorm(PSub(Points[endptIdx1], midpoint));
            // pt and pt2 are PNorm of the direction from the crossing to each chosen end, and each
            // candidate arc end is the crossing plus a radius times these.
            var pt2 = PNorm(PSub(Points[endptIdx2], midpoint));

            // Make a guess of all possible radii to optimize our search for a good arc radius
            var possibleRadii = new List<float>(6);
            // Six candidate radii come from distances to points placed with Midpoint at fractions
            // 0.1 along each line from both ends and 0.2 along each leg.
            possibleRadii.Add(PDist(midpoint, Midpoint(Points[0], Points[1], 0.1f)));
            possibleRadii.Add(PDist(midpoint, Midpoint(Points[1], Points[0], 0.1f)));
            possibleRadii.Add(PDist(midpoint, Midpoint(Points[2], Points[3], 0.1f)));
            possibleRadii.Add(PDist(midpoint, Midpoint(Points[3], Points[2], 0.1f)));
            possibleRadii.Add(PDist(midpoint, Midpoint(midpoint, Points[endptIdx1], 0.2f)));
            possibleRadii.Add(PDist(midpoint, Midpoint(midpoint, Points[endptIdx2], 0.2f)));
            // Sorted ascending, so the first radius with a zero gap, which ends the search, is the
            // smallest such radius.
            possibleRadii.Sort();

            var bestOffsetRad = float.MaxValue;
            var bestOffsetIdx = 0;
            for (var i = 0; i < possibleRadii.Count; i++)
            {
                var a = radius2(Points[0], Points[1], PAdd(midpoint, PMul(pt, possibleRadii[i])));
                var b = radius2(Points[2], Points[3], PAdd(midpoint, PMul(pt2, possibleRadii[i])));
                // The larger gap of the two legs scores a radius; only a strictly smaller score
                // replaces the best, so ties keep the earlier, smaller radius.
                var offsetRad = Math.Max(a, b);

                // A radius whose two arc ends both fall within their lines' boxes is taken at
                // once.
                if (offsetRad == 0)
                {
                    bestOffsetIdx = i;
                    break;
                }
                if (offsetRad < bestOffsetRad)
                {
                    bestOffsetRad = offsetRad;
                    bestOffsetIdx = i;
                }
            }
            // If no radius scores zero, the one with the smallest larger-side gap is used.
            var radius = possibleRadii[bestOffsetIdx];

            // finally, compute the start/sweep angle
            var angleStart = GetAnglePiMax(midpoint, Points[endptIdx1], _image);
            var angleSpan = GetAnglePiMax(midpoint, Points[endptIdx2], _image) - angleStart;
            // Wrapping into -pi..pi keeps the sweep at 180 degrees or less: a raw 270 degrees
            // becomes -90.
            if (angleSpan > Math.PI)
            {
                angleSpan -= 2 * Math.PI;
            }
            if (angleSpan < -Math.PI)
            {
                angleSpan += 2 * Math.PI;
            }

            // and set values
            updated = true;
            arcRect = new RectangleF(midpoint.X - radius, midpoint.Y - radius, 2 * radius, 2 * radius);
            arcStart = ToDegrees(angleStart);
            arcSpan = ToDegrees(angleSpan);

            var angleMid = angleStart + angleSpan / 2;
            // The label sits on the arc at its middle angle: crossing (0,0), radius 10 and middle
            // angle 0 give (10,0).
            var arcLabelPos = PAdd(midpoint, PMul(new PointF((float)Math.Cos(angleMid), (float)Math.Sin(angleMid)), radius));
            // Shows the absolute sweep in degrees, rounded to one decimal.
            var labelString = string.Format("{0:F1} \x00BA", Math.Round(Math.Abs(arcSpan), 1));
            labels.Clear();
            var label = new AnnotationLabel(labelString, arcLabelPos);
            label.SetAnchorByAngle(angleMid);
            labels.Add(label);
        }

        public override List<AnnotationLabel> GetLabels()
        {
            // While invalid, this returns the labels last built, which start as an empty list.
            if (IsValid())
            {
                UpdateArc();
            }
            return labels;
        }

        private bool SameAsPrevious(int p)
        {
            // Compares exact coordinates against every earlier point.
            for (var i = 0; i < p; i++)
            {
                if (Points[i] == Points[p])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Snaps the newest point onto the nearer end of the first line when it lies within a tenth
        /// of its distance to the farther end. Example: ends (0,0) and (100,0) and a new point
        /// (5,0) give distances 5 and 95; since 5 &lt; 9.5, the point becomes (0,0).
        /// </summary>
        private void MoveLastPoint()
        {
            // With two or fewer points there is no second line to snap.
            if (Points.Count <= 2)
            {
                return;
            }

            // If the third point already matches an earlier point, the fourth is left free, so at
            // most one end of the second line is snapped.
            if (Points.Count == 4 && SameAsPrevious(2))
            {
                return;
            }

            var pt = Points[Points.Count - 1];
            var max = float.MinValue;
            var mindist = float.MaxValue;
            var newpt = Points[0];

            for (var i = 0; i < 2; i++)
            {
                var p = Points[i];
                var dist = PDist(p, pt);
                if (dist < mindist)
                {
                    mindist = dist;
                    newpt = p;
                }
                if (dist > max)
                {
                    max = dist;
                }
            }
            if (mindist < 0.1f * max)
            {
                Points[Points.Count - 1] = newpt;
            }
        }

        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);
            MoveLastPoint();
        }

        public override void DragPoint(PointF newPt)
        {
            // An odd count means the current line has no end yet, so the point is appended and may
            // snap; otherwise the last point follows the pointer.
            if (Points.Count == 0 || Points.Count % 2 == 1)
            {
                AddPoint(newPt);
                return;
            }

            // An unchanged position skips the edit, so the cached arc stays in use.
            if (Points[Points.Count - 1] != newPt)
            {
                Points[Points.Count - 1] = newPt;
                MoveLastPoint();
                updated = false;
            }
        }

        public override void LastPoint(PointF newPt)
        {
            if (Points.Count == 0 || Points.Count % 2 == 1)
            {
                AddPoint(newPt);
                return;
            }

            if (Points[Points.Count - 1] != newPt)
            {
                Points[Points.Count - 1] = newPt;
                MoveLastPoint();
                updated = false;
            }
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationGeneralAngle();
        }
    }
}
