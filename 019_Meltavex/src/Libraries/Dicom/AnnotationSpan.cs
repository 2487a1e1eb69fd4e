/*
 * Base for two-point annotations such as rectangles. Start and end are the first two entries of
 * Points, at most two points are allowed, and both drags and the last point move the end. The XML
 * properties map onto those points, so deserialization rebuilds the list.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom {
    public abstract class AnnotationSpan: AnnotationDrawing {
        [XmlElement("startPt")]
        public PointF StartPoint {
            // An unset start reads as PointF.Empty, and an unset end reads as the start.
            get { return StartPtValid ? Points[0] : PointF.Empty; }
            set {
                if (Points.Count < 1) {
                    Points.Add(value);
                }
                Points[0] = value;
            }
        }
        [XmlElement("startPtValid")]
        public bool StartPtValid {
            get { return Points.Count > 0; }
            // The setter ignores its value; validity comes only from the point count.
            set {
            }
        }

        [XmlElement("endPt")]
        public PointF EndPoint {
            get { return EndPtValid ? Points[1] : StartPoint; }
            set {
                // Setting the end on an empty list fills both slots with the value, so start and
                // end begin equal.
                while (Points.Count < 2) {
                    Points.Add(value);
                }
                Points[1] = value;
            }
        }
        [XmlElement("endPtValid")]
        public bool EndPtValid {
            get { return Points.Count > 1; }
            // Reading endPtValid from XML sets Complete to the stored flag.
            set { Complete = value; }
        }

        public override bool IsValid() {
            return Points.Count > 1;
        }

        protected override int GetMaxPoints() {
            return 2;
        }

        public override RectangleF GetContainingRectFImageCoords() {
            return RectFFromPoints(StartPoint, EndPoint);
        }

        public override void DragPoint(PointF newPt) {
            EndPoint = newPt;
        }

        public override void LastPoint(PointF newPt) {
            EndPoint = newPt;
        }
    }
}
