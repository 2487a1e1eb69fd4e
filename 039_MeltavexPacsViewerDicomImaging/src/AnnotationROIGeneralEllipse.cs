/*
 * General ellipse marked as a region of interest with text; its shape behaviour comes from
 * AnnotationGeneralEllipse, and a clone is a fresh instance.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationROIGeneralEllipse")]
    public class AnnotationROIGeneralEllipse : AnnotationGeneralEllipse, IAnnotationROI, IAnnotationText
    {
        protected override Annotation CreateClone()
        {
            return new AnnotationROIGeneralEllipse();
        }
    }
}
