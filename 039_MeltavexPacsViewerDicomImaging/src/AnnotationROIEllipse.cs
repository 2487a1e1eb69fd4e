/*
 * Ellipse marked as a region of interest with text; all shape behaviour comes from
 * AnnotationEllipse, and a clone is a fresh instance.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationROIEllipse")] 
    public class AnnotationROIEllipse : AnnotationEllipse, IAnnotationROI, IAnnotationText
    {
        protected override Annotation CreateClone()
        {
            return new AnnotationROIEllipse();
        }
    }
}
