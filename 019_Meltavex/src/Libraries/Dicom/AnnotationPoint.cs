/*
 * Single-point annotation built on the anchor base. It is stored as a point graphic only when its
 * anchor is set, and drawn with the annotation brush at its client-coordinate position.
 */
using System.Drawing;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationPoint")]
    public class AnnotationPoint: AnnotationAnchor {
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (AnchorValid) {
                annotationStore.StorePointGraphic(Anchor);
            }
        }

        protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point) {
            graphics.DrawPoint(Brush, point);
        }

        protected override Annotation CreateClone() {
            return new AnnotationPoint {
            };
        }
    }
}
