/*
 * Circle that only adds the ROI and text interfaces.
 */
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationROICircle")]
    public class AnnotationROICircle : AnnotationCircle, IAnnotationROI, IAnnotationText {
    }
}
