/*
 * Polygon that reuses the pen's point input. It draws an open polyline while being drawn and a
 * closed shape once complete, and needs at least three points to be valid.
 */
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationPolygon")]
    public class AnnotationPolygon: AnnotationPen {
        protected override GraphicsPath GetDrawingPath() {
            GraphicsPath path = new GraphicsPath();
            if (Complete) {
                path.AddPolygon(Points.ToArray());
            } else if (Points.Count > 1) {
                path.AddLines(Points.ToArray());
            }
            return path;
        }

        public override bool IsValid() {
            return Points.Count > 2;
        }

        protected override Annotation CreateClone() {
            return new AnnotationPolygon {
            };
        }
    }
}
