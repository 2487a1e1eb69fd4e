/*
 * Circle marked as a region of interest with text; its behaviour comes from AnnotationCircle, and
 * a clone is a fresh instance.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationROICircle")]
    public class AnnotationROICircle : AnnotationCircle, IAnnotationROI, IAnnotationText
    {
        protected override Annotation CreateClone()
        {
            return new AnnotationROICircle();
        }
    }
}
