/*
 * General ellipse that only adds the ROI and text interfaces.
 */
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom {
    [XmlType(TypeName = "SerializedAnnotationROIGeneralEllipse")]
    public class AnnotationROIGeneralEllipse : AnnotationGeneralEllipse, IAnnotationROI, IAnnotationText {
    }
}
