using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Represents a Annotation_v3 in the shape of an ellipse.
    /// </summary>
    [XmlType("SerializedAnnotationGeneralEllipse")]   
    public class AnnotationGeneralEllipse : AnnotationPath
    {
        /// <summary>
        /// Save the annotation to the DICOM concrete source of DicomImageGraphicLayer.
        /// 
        /// </summary>
        /// <param name="annotationStore"></param>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (IsValid())
            {
                // Points[0] and Points[1] are the ends of the major axis; Points[2] only sets the
                // minor-axis extent.
                float dx = Points[1].X - Points[0].X;
                float dy = Points[1].Y - Points[0].Y;
                float x0 = (Points[1].X + Points[0].X) / 2.0f;
                float y0 = (Points[1].Y + Points[0].Y) / 2.0f;
                // Here a is the full major-axis length, not the semi-axis. With points (0,0) and
                // (10,0) it is 10, centred at (5,0).
                float a = (float)Math.Sqrt(dx * dx + dy * dy);
                // Atan2 keeps the quadrant, so the rotation below follows the axis direction from
                // Points[0] to Points[1].
                float theta = (float)Math.Atan2(dy, dx);
                float dx2 = Points[2].X - Points[0].X;
                float dy2 = Points[2].Y - Points[0].Y;
                // The cross product divided by a gives the signed perpendicular distance of
                // Points[2] from the major axis. With the axis (0,0)-(10,0) and Points[2] at
                // (3,4), b = (10*4 - 3*0)/10 = 4. The sign depends on which side the point lies.
                float b = (dx * dy2 - dx2 * dy) / a;

                // Calculate Minor Axes
                Matrix mat = new Matrix();
                // Translate then Rotate prepends the rotation, so points are rotated about the
                // origin first and then moved to the centre.
                mat.Translate(x0, y0);
                mat.Rotate((float)(theta * 180f / Math.PI));
                // The offsets (0, ±b) lie on the local y axis, so after the transform they fall
                // perpendicular to the major axis through the centre, one on each side.
                PointF[] minorAxesPoints = new PointF[] { new PointF(0, b), new PointF(0, -b) };
                mat.TransformPoints(minorAxesPoints);

                // Make ellipse object
                annotationStore.StoreEllipseGraphic(new SimpleEllipse()
                {
                    MajorAxisA = this.Points[0],
                    MajorAxisB = this.Points[1],
                    MinorAxisA = minorAxesPoints[0],
                    MinorAxisB = minorAxesPoints[1],
                    Filled = false
                });
            }
        }

        /// <summary>
        /// Return the GraphicsPath of the ellipse formed from the set of points.
        /// Assumes that the first two
        /// points are the endpoints of the major axis, and the
        /// third point is a point outlining the edge of the minor axis.
        /// </summary>
        /// <returns>GraphicsPath that describes the ellipse formed from the current set of points.  
        /// GraphicsPath must be disposed of properly.</returns>
        protected override System.Drawing.Drawing2D.GraphicsPath GetDrawingPath()
        {
            // With fewer than two points there is no axis, so null is returned. Callers must
            // handle null.
            if (this.Points.Count < 2)
                return null;

            float dx = Points[1].X - Points[0].X;
            float dy = Points[1].Y - Points[0].Y;
            float x0 = (Points[1].X + Points[0].X) / 2.0f;
            float y0 = (Points[1].Y + Points[0].Y) / 2.0f;
            float a = (float)Math.Sqrt(dx * dx + dy * dy);
            float theta = (float)Math.Atan2(dy, dx);
            // Before the third point is placed, the minor axis defaults to one eighth of the major
            // axis, so an ellipse is visible while dragging.
            float min = a / 8.0f;

            if (this.Points.Count > 2)
            {
                float dx2 = Points[2].X - Points[0].X;
                float dy2 = Points[2].Y - Points[0].Y;
                // The full minor-axis length is twice the perpendicular distance of Points[2]. Abs
                // keeps the rectangle height non-negative. Unlike the save path, this value is a
                // full length, not a half.
                min = 2 * (float)Math.Abs(dx * dy2 - dx2 * dy) / a;
            }

            GraphicsPath gp = new GraphicsPath();
            // The ellipse is built centred at the origin and aligned with the x axis, then moved
            // and rotated into place by tx.
            gp.AddEllipse(new RectangleF(-a / 2.0f, -min / 2.0f, a, min));
            Matrix tx = new Matrix();
            tx.Translate((float)x0, (float)y0);
            tx.Rotate((float)(theta * 180f / Math.PI));
            gp.Transform(tx);
            return gp;
        }

        /// <summary>
        /// Returns whether or not the object is in a valid complete state.
        /// </summary>
        public override bool IsValid()
        {
            return Points.Count == 3;
        }

        /// <summary>
        /// Used for the interactive point placement process. 
        /// Returns the maximum number of points that the Annotation_v3 can have.
        /// </summary>
        /// <returns>The maximum number of points for this specific Annotation_v3.</returns>
        protected override int GetMaxPoints()
        {
            return 3;
        }

        /// <summary>
        /// Used for the interactive point placement process. 
        /// Add/Drag the point that we want to drag.  
        /// If we are in the middle of the point placement process, this is the point that is being dragged to a new place.
        /// If we haven't begun the point placement process, this function can be used to initially place the first point.
        /// </summary>
        /// <param name="newPt">The point in client coordinates (not adjusted for zoom, scroll, or window/level)</param>
        public override void DragPoint(System.Drawing.PointF newPt)
        {
            // While fewer than two points exist, a drag adds a point. After that, the drag moves
            // the last point, so the count never passes three here.
            if (this.Points.Count < 1)
                AddPoint(newPt);
            else if (this.Points.Count == 1)
                AddPoint(newPt);
            else
                this.Points[this.Points.Count - 1] = newPt;
        }

        /// <summary>
        /// Used for the interactive point placement process. 
        /// The final point that is placed.  Once it is placed, this point cannot
        /// be dragged, unless instantation of the Annotation_v3 occurs via a call to the
        /// DragPoint functions above.
        /// </summary>
        /// <param name="newPt">The last point in client coordinates (not adjusted for zoom, scroll, or window/level).</param>
        public override void LastPoint(System.Drawing.PointF newPt)
        {
            if (this.Points.Count < 1)
                AddPoint(newPt);
            else if (this.Points.Count == 1)
                AddPoint(newPt);
            else
                this.Points[this.Points.Count - 1] = newPt;
        }

        /// <summary>
        /// Returns the smallest rectangle that can fully contain this Annotation_v3s GraphicsPath.
        /// This can be used to determine if the Annotation_v3 is visible or not in a given
        /// image view.
        /// Useful when the Annotation_v3 is reconstructed, BUT the resulting image 
        /// does not contain all the pieces of the Annotation_v3.
        /// </summary>
        /// <returns></returns>
        public override RectangleF GetContainingRectFImageCoords()
        {
            if (Points.Count < 2)
                return base.GetContainingRectFImageCoords();  

            // Points.Count is at least 2 here, so GetDrawingPath does not return null.
            return GetDrawingPath().GetBounds();
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationGeneralEllipse();
        }
    }
}
