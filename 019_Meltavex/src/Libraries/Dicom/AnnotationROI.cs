/*
 * Polygon that only adds the ROI and text interfaces.
 */
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationROI")]
    public class AnnotationROI : AnnotationPolygon, IAnnotationROI, IAnnotationText {
    }
}
