/*
 * Point annotation that adds the ROI and text interfaces. It draws itself as a single point with
 * the annotation brush, the same way its base does.
 */
using System.Drawing;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationROIPoint")]
    public class AnnotationROIPoint: AnnotationPoint, IAnnotationROI, IAnnotationText {
        
        protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point) {
            graphics.DrawPoint(Brush, point);
        }
    }
}
