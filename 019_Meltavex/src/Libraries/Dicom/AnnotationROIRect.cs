/*
 * Rectangle that only adds the ROI and text interfaces.
 */
using System.Xml.Serialization;

namespace Meltavex.Libraries.Dicom { 
    [XmlType(TypeName = "SerializedAnnotationROIRect")]
    public class AnnotationROIRect : AnnotationRect, IAnnotationROI, IAnnotationText {
    }
}
