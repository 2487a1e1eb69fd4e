/*
 * Holds an XML string for 3D annotations. Setting non-blank text marks it Complete, and only a
 * non-blank string is valid and saved, as a point at (0,0).
 */
using System.Drawing;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  [XmlType("ThreeDAnnotations")]
  public class ThreeDAnnotations : AnnotationNonGraphic
  {
    private string _xmlString = string.Empty;

    public string XMLString
    {
      get
      {
        return this._xmlString;
      }
      set
      {
        this._xmlString = value;

        // Blank text leaves Complete as it was; it does not clear it.
        if (!string.IsNullOrWhiteSpace(this._xmlString))
        {
          this.Complete = true;
        }
      }
    }

    public override bool IsValid()
    {
      return !string.IsNullOrWhiteSpace(this.XMLString);
    }

    protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
    {
      if (this.IsValid())
      {
        var point = new PointF(0, 0);
        annotationStore.StorePointGraphic(point);
      }
    }

    protected override Annotation CreateClone()
    {
      // Cloning goes through the setter, so a copy of a non-blank string is also Complete.
      return new ThreeDAnnotations
      {
        XMLString = this.XMLString
      };
    }
  }
}
