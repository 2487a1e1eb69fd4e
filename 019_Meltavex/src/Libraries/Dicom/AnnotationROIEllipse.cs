/*
 * Ellipse that only adds the ROI and text interfaces.
 */
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom { 
    [XmlType(TypeName = "SerializedAnnotationROIEllipse")]
    public class AnnotationROIEllipse : AnnotationEllipse, IAnnotationROI, IAnnotationText {
    }
}
