using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.Pacs.ViewerDicomImaging {
    [XmlType("SerializedAnnotationGeneralAngle")]
    public class AnnotationGeneralAngle : AnnotationPath, IAnnotationText {
        private bool _arcValid = false;
        private RectangleF _arcRect;
        private float _arcStart, _arcSweep;
        private PointF _arcCenter;
        private float _radius;

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (IsValid()) {
                annotationStore.StorePath(GetDrawingPath(),false);
            }
        }

        public override RectangleF GetContainingRectFImageCoords() {
            return GetDrawingPath().GetBounds();
        }

        /// <summary>
        /// The tool takes two lines of two points each. Points 0-1 form one line and points 2-3 the
        /// other.
        /// </summary>
        protected override int GetMaxPoints() {
            return 4;
        }

        public override bool IsValid() {
            return Points.Count >= 4;
        }

        protected override GraphicsPath ConstructDrawingPath() {
            GraphicsPath gPath = new GraphicsPath();

            // Steps by two so each pair becomes a separate segment. An odd trailing point is left
            // undrawn.
            for (int i = 0; i < Points.Count - 1; i+= 2) { //add all line segments
                gPath.StartFigure();
                gPath.AddLine(Points[i], Points[i + 1]);
            }

            if (Points.Count == 4) {
                ComputeArc();
                gPath.StartFigure();
                try {
                    gPath.AddArc(_arcRect, _arcStart, _arcSweep);
                } catch (Exception) {
                    //if the clock gets reversed due to rendering precision, the ArgumentException doesn't get handled consistently between our different renderers. Let's just ignore these. They're tiny angles anyway.
                }

            }
            return gPath;
        }

        private static bool IsBetween(float a, float b, float c) { // a <= c <= b
            if (a < b)
                return (c >= a && c <= b);
            return (c >= b && c <= a);
        }

        private static bool IsBetween(PointF a, PointF b, PointF c) { // a <= c <= b
            return (IsBetween(a.X, b.X, c.X) && IsBetween(a.Y, b.Y, c.Y));
        }

        private static float HowClose(PointF a, PointF b, PointF c) { //Is c near a and b?
            if (IsBetween(a, b, c))
                return 0f;
            return Math.Min(PDist(a, c), PDist(b, c));
        }

        private void ComputeArc() {
            // Arc geometry is cached until an edit clears _arcValid.
            if (_arcValid)
                return;
            if (!IsValid())
                return;

            PointF xCross = GetCrossing(Points[0], Points[1], Points[2], Points[3]);
            // Each ray runs from the crossing toward the farther end of its line, so the arc sits
            // between the longer arms.
            int index1 = PDist2(xCross, Points[0]) > PDist2(xCross, Points[1]) ? 0 : 1;
            int index2 = PDist2(xCross, Points[2]) > PDist2(xCross, Points[3]) ? 2 : 3;
            PointF ray1 = PNorm(PSub(Points[index1], xCross));
            PointF ray2 = PNorm(PSub(Points[index2], xCross));

            // How long of a ray to use to do the test. Matching one of the segment lengths will work most of the time, but fail in bizarre situations.
            // For instance, if sides 0 and 2 are the long sides that each cross the other at a length matching one of the short sides (1 and 3).
            // That scenario is quite unnatural and unlikely to happen.
            List<float> sDists = new List<float>(6);
            // Candidate radii: points 10% in from each segment end, plus 20% of the way out along
            // each ray.
            sDists.Add(PDist(xCross, Midpoint(Points[0], Points[1], 0.1f)));
            sDists.Add(PDist(xCross, Midpoint(Points[1], Points[0], 0.1f)));
            sDists.Add(PDist(xCross, Midpoint(Points[2], Points[3], 0.1f)));
            sDists.Add(PDist(xCross, Midpoint(Points[3], Points[2], 0.1f)));
            sDists.Add(PDist(xCross, Midpoint(xCross, Points[index1], 0.2f)));
            sDists.Add(PDist(xCross, Midpoint(xCross, Points[index2], 0.2f)));
            sDists.Sort();

            // Search along the rays (by explicitly calculating the point at the length and testing whether it is on the wrong side of the lines). Find the biggest arc that does not cross any segment.
            // A given angle may cross its own lines, or the other line, but generally not both. By taking the biggest arc that doesn't cross any lines, we circumvent the two cases.
            //
            // The first case is where the angle includes handles inside the angle. In this case the arc might cross the other line. The biggest arc, though, hits its native line exactly once (on the wrong side).
            // The second case is where the angle will swing up and over to hit the wrong line, but it won't hit its own native line because it is on the same side.
            // In this case, the arc hugs the ray till the wrong line, but then wanders off the end of its native line and hits it again from the other side. There is a smaller arc that doesn't hit through a line, however.
            float tooClose = float.MaxValue;
            int arcMaxIndex = 0;
            for (int i = 0; i < sDists.Count; i++) {
                float close0 = HowClose(Points[0], Points[1], PAdd(xCross, PMul(ray1, sDists[i])));
                float close1 = HowClose(Points[2], Points[3], PAdd(xCross, PMul(ray2, sDists[i])));
                float close = Math.Max(close0, close1);
                // A radius whose ray points lie within both segments' extents is taken at once.
                // Otherwise the least-bad candidate is kept.
                if (close == 0f) {
                    arcMaxIndex = i; break;
                }
                if (close < tooClose) {
                    tooClose = close;
                    arcMaxIndex = i;
                }
            }

            float arcMax = sDists[arcMaxIndex];
            
            double a1 = GetAnglePiMax(xCross, Points[index1],_image);
            double a2 = GetAnglePiMax(xCross, Points[index2], _image) - a1;
            // Wrap the sweep into [-pi, pi] so the arc takes the smaller turn. For example, a raw
            // 300 degrees becomes -60 degrees.
            if (a2 > Math.PI)
                a2 = a2 - 2 * Math.PI;
            if (a2 < -Math.PI)
                a2 = a2 + 2 * Math.PI;

            _radius = arcMax;
            _arcCenter = xCross;

            _arcValid = true;
            _arcRect = new RectangleF(xCross.X - arcMax, xCross.Y - arcMax, 2 * arcMax, 2 * arcMax);
            _arcStart = (float)ToDegrees(a1);
            _arcSweep = (float)ToDegrees(a2);
        }

        protected override List<AnnotationLabel> CreateLabels() {
            double annoAngle = ToRadians(_arcStart + _arcSweep/2);
            PointF attach = PAdd(_arcCenter,PMul(new PointF((float)Math.Cos(annoAngle),(float)Math.Sin(annoAngle)),_radius));
            // The label shows the absolute sweep to one decimal, so a clockwise arc still reads as
            // a positive angle.
            string s = string.Format("{0:F1} º", Math.Round(Math.Abs(_arcSweep),1));
            List<AnnotationLabel> rv = new List<AnnotationLabel>();
            // The label position is computed even when the arc is invalid, but a label is returned
            // only for a valid arc.
            if (_arcValid) {
                AnnotationLabel label = new AnnotationLabel(s, attach);
                label.SetAnchorByAngle(annoAngle);
                rv.Add(label);
            }
            return rv;
        }

        // Ignore this point for testing arcs if it has snapped to another point.
        private bool IsSnapped(int ptIndex) {
            for (int i = 0; i < ptIndex; i++) {
                if (Points[i] == Points[ptIndex])
                    return true;
            }
            return false;
        }

        // If the latest point is very close to one of the first two points, snap it to that point.
        private void SnapLastPoint() {
            if (Points.Count <= 2)
                return;
            // Once point 2 has snapped onto an earlier point, point 3 is not snapped.
            if (Points.Count == 4 && IsSnapped(2))
                return;

            PointF ptLast = Points[Points.Count-1];
            float fBiggest = float.MinValue;
            float fSmallest = float.MaxValue;
            PointF ptClosest = Points[0];
            for (int i = 0; i < 2; i++) {
                PointF ptTest = Points[i];
                float fD = PDist(ptTest, ptLast);
                if (fD < fSmallest) {
                    fSmallest = fD;
                    ptClosest = ptTest;
                }
                if (fD > fBiggest) {
                    fBiggest = fD;
                }
            }
            // Snap when the nearer first-line endpoint is under 10% of the distance to the farther
            // one. For example, distances of 3 and 50 snap, since 3 is less than 5.
            if (fSmallest < 0.1f * fBiggest) {
                Points[Points.Count-1] = ptClosest;
            }
        }

        public override void AddPoint(PointF newPt) {
            base.AddPoint(newPt);
            SnapLastPoint();
        }

        public override void DragPoint(PointF newPt) {
            // An even count means the current segment is complete, so a drag moves its end point.
            // An odd count means it is missing its end, so a point is added.
            if (Points.Count == 0 || Points.Count % 2 == 1) {
                AddPoint(newPt);
            } else {
                if (Points[Points.Count - 1] != newPt) {
                    Points[Points.Count - 1] = newPt;
                    SnapLastPoint();
                    _arcValid = false;
                }
            }
        }

        public override void LastPoint(PointF newPt) {
            if (Points.Count == 0 || Points.Count % 2 == 1) {
                AddPoint(newPt);
            } else {
                if (Points[Points.Count - 1] != newPt) {
                    Points[Points.Count - 1] = newPt;
                    SnapLastPoint();
                    _arcValid = false;
                }
            }
        }

        protected override Annotation CreateClone() {
            return new AnnotationGeneralAngle();
        }

        public override void DragEdit(float dx, float dy) {
            base.DragEdit(dx, dy);
            _arcValid = false;
        }

        internal override void InvalidateRoi() {
            base.InvalidateRoi();
            _arcValid = false;
        }

        protected override IEnumerable<AnnotationControlPoint> CreateControlPoints() {
            for (int index = 0; index < Points.Count; index++)
                yield return new AnnotationControlPoint(this, Points, index, false);
        }
    }
}
