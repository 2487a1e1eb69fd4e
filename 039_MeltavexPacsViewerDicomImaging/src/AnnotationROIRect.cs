/*
 * A rectangle annotation tagged with the region-of-interest and text interfaces; all drawing and
 * editing come from AnnotationRect, and cloning returns a new empty instance.
 */
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Used for drawing region of interest.
  /// </summary>
  [XmlType("SerializedAnnotationROIRect")]
  public class AnnotationROIRect : AnnotationRect, IAnnotationROI, IAnnotationText
  {
    public AnnotationROIRect()
    {
    }

    protected override Annotation CreateClone()
    {
      return new AnnotationROIRect();
    }
  }
}
