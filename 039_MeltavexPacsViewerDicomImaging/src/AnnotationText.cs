/*
 * Free-floating text placed at an anchor point. It is valid only when the base anchor is valid and
 * the text is non-empty, and only a valid one is saved, as unlinked text at the anchor. It draws
 * no point marker, and moving it by drag also clears HideText.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Used for free floating text
  /// </summary>
  [XmlType("SerializedAnnotationText")]
  public class AnnotationText : AnnotationAnchor, IAnnotationText
  {
    private string _text;

    protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
    {
      if (this.IsValid())
      {
        var st = new SimpleText();
        st.Text = Text;
        st.AnchorPoint = this.Anchor;
        st.LinkAnchorPointAndText = false;

        annotationStore.StoreText(st);
      }
    }

    [XmlElement("text")]
    public string Text
    {
      get
      {
        return this._text;
      }
      set
      {
        this._text = value;
      }
    }

    [XmlElement("textValid")]
    public bool TextValid
    {
      get
      {
        return !string.IsNullOrEmpty(this._text);
      }
      // The setter does nothing; the flag is always derived from the current text.
      set
      {
      }
    }

    public override bool IsValid()
    {
      return base.IsValid() && TextValid;
    }

    public override string GetText()
    {
      return this.Text;
    }

    protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point)
    {
    }

    protected override Annotation CreateClone()
    {
      return new AnnotationText() { _text = _text };
    }

    public override bool HitTest(float x, float y, float radius, Matrix imageToClientMatrix, out IDraggable annotationHit)
    {
      if (base.HitTest(x, y, radius, imageToClientMatrix, out annotationHit))
      {
        // Any hit on the base anchor reports this annotation as the draggable object.
        annotationHit = this;
        return true;
      }

      annotationHit = null;
      return false;
    }

    public override void DragEdit(float dx, float dy)
    {
      base.DragEdit(dx, dy);
      // After a drag the text is shown again, even if it had been hidden.
      HideText = false;
    }
  }
}
