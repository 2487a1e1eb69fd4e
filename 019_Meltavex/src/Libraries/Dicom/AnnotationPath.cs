/*
 * Base for annotations defined by a list of image points. It exposes the points to XML
 * serialization and computes their bounding rectangle.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom {
    public abstract class AnnotationPath: AnnotationDrawing {
        [XmlArray("points")]
        public List<PointF> XmlPoints {
            get { return Points; }
            set { Points = value; }
        }

        [XmlElement("pointsValid")]
        public bool PointsValid {
            get { return Complete; }
            // The setter ignores the value read from XML and always marks the annotation complete.
            set { Complete = true; }
        }

        /// <summary>
        /// Valid once there are at least two points.
        /// </summary>
        public override bool IsValid() {
            return Points.Count > 1;
        }
        
        public override RectangleF GetContainingRectFImageCoords() {
            return GetContainingRectFImageCoords(Points);
        }

        /// <summary>
        /// Returns an empty rectangle for a null or empty list. Otherwise it seeds the minimum and
        /// maximum from the first point and widens them over every point.
        /// </summary>
        public static RectangleF GetContainingRectFImageCoords(List<PointF> points) {
            if (points == null || points.Count == 0) {
                return RectangleF.Empty;
            }
            var minX = points[0].X;
            var maxX = minX;
            var minY = points[0].Y;
            var maxY = minY;
            foreach (var pt in points) {
                if (pt.X < minX) {
                    minX = pt.X;
                }
                if (pt.Y < minY) {
                    minY = pt.Y;
                }
                if (pt.X > maxX) {
                    maxX = pt.X;
                }
                if (pt.Y > maxY) {
                    maxY = pt.Y;
                }
            }
            return RectFFromPoints(new PointF(minX, minY), new PointF(maxX, maxY));
        }
    }
}
