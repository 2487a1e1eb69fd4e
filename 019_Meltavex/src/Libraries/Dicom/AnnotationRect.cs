/*
 * Rectangle annotation spanning its start and end points. The path is the rectangle between them,
 * empty until both points exist, and it is stored only in that case.
 */
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationRect")]
    public class AnnotationRect : AnnotationSpan {
        
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (IsValid()) {
                annotationStore.StorePath(GetDrawingPath(), false);
            }
        }

        protected override GraphicsPath GetDrawingPath() {
            var path = new GraphicsPath();
            if (IsValid()) {
                path.AddRectangle(RectFFromPoints(StartPoint, EndPoint));
            }
            return path;
        }

        protected override Annotation CreateClone() {
            return new AnnotationRect {
            };
        }
    }
}
