/*
 * Draws an ellipse from up to three points: the first two are the ends of one axis, and the third
 * sets the other axis by its perpendicular distance from the line between them.
 * ConstructDrawingPath builds the outline from these points. AnnotationPointsToControlPoints turns
 * them into four axis ends, which are used both for saving and for the edit handles.
 * CreateControlPoints wraps those ends in handles that read the current points and rewrite all
 * three when moved. InvalidateControlPoints runs after each handle move and at the end of a drag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    [System.Xml.Serialization.XmlType("SerializedAnnotationGeneralEllipse")]
    public class AnnotationGeneralEllipse : AnnotationPath
    {
		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
		{
		    if (IsValid())
			{
                PointF[] controlPoints = AnnotationPointsToControlPoints(Points);
                annotationStore.StoreEllipseGraphic(new SimpleEllipse { MajorAxisA = controlPoints[0], MajorAxisB = controlPoints[1], MinorAxisA = controlPoints[2], MinorAxisB = controlPoints[3], Filled = false });
		    }
		}

		protected override GraphicsPath ConstructDrawingPath()
        {
            if (Points.Count < 2)
            {
                return null;
            }
            float dx = Points[1].X - Points[0].X;
            float dy = Points[1].Y - Points[0].Y;
            float cx = (Points[1].X + Points[0].X) / 2;
            float cy = (Points[1].Y + Points[0].Y) / 2;
            float width = (float) Math.Sqrt(dx * dx + dy * dy);
            float angle = (float)Math.Atan2(dy, dx);
            // With only two points, the minor axis defaults to one eighth of the major length, so
            // ends 10 apart give a 10 by 1.25 ellipse.
            float height = width / 8;
            if (Points.Count > 2)
            {
                // Minor radius projection: || (ay - by) * cx - (ax - bx) * cy || / |A - B|
                float ax = Points[2].X - Points[0].X;
                float ay = Points[2].Y - Points[0].Y;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                // Twice the perpendicular distance of the third point from the axis line, taken as
                // the cross product over the axis length. With ends (0,0) and (10,0) and third
                // point (3,2), the cross product is 20, the distance 2 and the height 4.
                height = 2 * Math.Abs(dx * ay - ax * dy) / length;
            }
            GraphicsPath obj = new GraphicsPath();
            // The ellipse is laid out centred on the origin along the x axis. With the matrix's
            // default prepend order, it is rotated by the axis angle first and then moved to the
            // midpoint of the two ends.
            obj.AddEllipse(new RectangleF(-width / 2, -height / 2, width, height));
            Matrix objMatrix = new Matrix();
            objMatrix.Translate(cx, cy);
            objMatrix.Rotate((float) (angle * 180 / Math.PI));
            obj.Transform(objMatrix);
            return obj;
        }

        public override bool IsValid()
        {
            return Points.Count == 3;
        }

        protected override int GetMaxPoints()
        {
            return 3;
        }

        public override void DragPoint(PointF newPt)
        {
            // Appends only while there are fewer than two points, and after that moves the newest
            // point in place, so these calls alone never take the count past two.
            if (Points.Count < 2)
            {
                AddPoint(newPt);
            }
            else
            {
                Points[Points.Count - 1] = newPt;
            }
        }

        public override void LastPoint(PointF newPt)
        {
            if (Points.Count < 2)
            {
                AddPoint(newPt);
            }
            else
            {
                Points[Points.Count - 1] = newPt;
            }
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            // Below two points there is no axis to build an outline from, so the base rectangle is
            // returned.
            if (Points.Count < 2)
            {
                return base.GetContainingRectFImageCoords();
            }
            RectangleF boundingRect = GetDrawingPath().GetBounds();
            return boundingRect;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationGeneralEllipse();
        }

        /// <summary>
        /// Expects at least three points. Returns the major-axis ends as given, plus two minor-axis
        /// ends on either side of the midpoint, each offset by the third point's signed
        /// perpendicular distance at a quarter turn from the axis. For example, ends (0,0) and
        /// (10,0) with (3,2) give perpProj 2 and minor ends (5,2) and (5,-2).
        /// </summary>
        private static PointF[] AnnotationPointsToControlPoints(IList<PointF> apoints)
        {
            //AB is major axis; C is start point of minor axis
            float dxAB = apoints[1].X - apoints[0].X;
            float dyAB = apoints[1].Y - apoints[0].Y;
            float cx = (apoints[1].X + apoints[0].X) / 2;
            float cy = (apoints[1].Y + apoints[0].Y) / 2;
            float abLength = (float)Math.Sqrt(dxAB * dxAB + dyAB * dyAB);
            double angleAB = Math.Atan2(dyAB, dxAB);
            float dxC = apoints[2].X - apoints[0].X;
            float dyC = apoints[2].Y - apoints[0].Y;
            float perpProj = (dxAB * dyC - dxC * dyAB) / abLength;
            float heightx = (float)(perpProj * Math.Cos(angleAB));
            float heighty = (float)(perpProj * Math.Sin(angleAB));
            return new[] { apoints[0], apoints[1], new PointF(cx - heighty, cy + heightx), new PointF(cx + heighty, cy - heightx) };
        }

        private static PointF[] ControlPointsToAnnotationPoints(IList<PointF> cpoints)
        {
            return new[] { cpoints[0], cpoints[1], cpoints[2], PointF.Empty };
        }




        public override void DragEnd()
        {
            base.DragEnd();

            InvalidateControlPoints();
        }

        protected override IEnumerable<AnnotationControlPoint> CreateControlPoints()
        {
            for (int i = 0; i < 4; i++)
            {
                // Copies the loop variable so each handle's lambdas keep their own index instead
                // of sharing the final value of i.
                int j = i;
                PointF[] annoPoints = AnnotationPointsToControlPoints(Points);
                PointF cp = annoPoints[j];
                // Handles pair as 0 with 1 and 2 with 3; the minor point is two places on, so
                // handle 0 uses point 2 and handle 2 uses point 0.
                PointF opposite = annoPoints[(j % 2 == 0) ? j + 1 : j - 1];
                PointF minor = annoPoints[(j + 2) % 4];
                PointF center = new PointF((cp.X + opposite.X) / 2.0f, (cp.Y + opposite.Y) / 2.0f);
                float bRadius = (float)CalculateDistancePixels(minor, center);

                yield return new AnnotationControlPoint(this, true)
                {
                    GetPoint = () => AnnotationPointsToControlPoints(Points)[j],
                    MovePoint = (dx, dy) =>
                    {
                        // cp is captured, so each move builds on the last. The dragged handle
                        // becomes point 0, its mirror through the fixed center becomes point 1,
                        // and point 2 is placed bRadius away at a right angle. Dragging a
                        // minor-axis handle therefore makes that axis the one stored first.
                        cp = new PointF(cp.X + dx, cp.Y + dy);
                        double ang = Math.Atan2(cp.Y - center.Y, cp.X - center.X);
                        float dx2 = cp.X - center.X;
                        float dy2 = cp.Y - center.Y;
                        Points[0] = cp;
                        Points[1] = new PointF(center.X - dx2, center.Y - dy2);
                        Points[2] = new PointF((float)(center.X - Math.Sin(ang) * bRadius), (float)(center.Y + Math.Cos(ang) * bRadius));
                        InvalidateControlPoints();
                    }
                };
            }
        }
    }
}
