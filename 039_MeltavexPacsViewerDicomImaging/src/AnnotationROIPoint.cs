/*
 * A point annotation tagged with the region-of-interest and text interfaces; it draws its point
 * with the inherited Brush, and cloning returns a new empty instance.
 */
using System.Drawing;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Used for drawing region of interest.
  /// </summary>
  [XmlType("SerializedAnnotationROIPoint")]
  public class AnnotationROIPoint : AnnotationPoint, IAnnotationROI, IAnnotationText
  {
    public AnnotationROIPoint()
    {
    }

    protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point)
    {
      graphics.DrawPoint(Brush, point);
    }

    protected override Annotation CreateClone()
    {
      return new AnnotationROIPoint();
    }
  }
}
