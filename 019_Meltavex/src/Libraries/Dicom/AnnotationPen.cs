/*
 * Freehand pen stroke. Every drag and the final point are appended through AddPoint with no limit
 * on the count, and the stroke is drawn and stored as an open polyline once it has two points.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationPen")]
    public class AnnotationPen: AnnotationPath {
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (IsValid()) {
                annotationStore.StorePath(GetDrawingPath(), false);
            }
        }

        protected override GraphicsPath GetDrawingPath() {
            GraphicsPath path = new GraphicsPath();
            if (Points.Count > 1) {
                path.AddLines(Points.ToArray());
            }
            return path;
        }

        /// <summary>
        /// Dragging appends a point rather than moving one, which is what builds up the freehand
        /// line.
        /// </summary>
        public override void DragPoint(PointF newPt) {
            AddPoint(newPt);
        }

        public override void LastPoint(PointF newPt) {
            AddPoint(newPt);
        }

        protected override int GetMaxPoints() {
            return int.MaxValue;
        }

        protected override Annotation CreateClone() {
            return new AnnotationPen {
            };
        }
    }
}
