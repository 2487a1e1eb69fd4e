/*
 * Polygon region of interest with the same outline, drawing and validity rules as
 * AnnotationPolygon, marked for ROI statistics and text; a clone is a fresh instance.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationROI")]
    public class AnnotationROI : AnnotationPolygon, IAnnotationROI, IAnnotationText
    {
        protected override Annotation CreateClone()
        {
            return new AnnotationROI();
        }
    }
}
