/*
 * A spine-tagging label: a shape of zero or four points carrying one text label centred on a
 * computed anchor. Dragging fills the points in a fixed order and recomputes the anchor after each
 * move. Complete is re-evaluated from IsValid whenever the text, the anchor or the points change.
 * Once finished, the label is saved to the annotation store as its drawing path plus each label's
 * text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Used for spine tagging label
  /// </summary>
  [XmlType("SerializedAnnotationSpineLabel")]
  public class AnnotationSpineLabel : AnnotationPolygon, IAnnotationText
  {
    private string _text;
    private PointF _textAnchor;

    protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
    {
      // An unfinished label writes nothing to the store.
      if (!this.IsFinished())
      {
        return;
      }

      annotationStore.StorePath(GetDrawingPath(),false);

      foreach (AnnotationLabel label in GetLabels())
      {
        var st = new SimpleText();
        st.Text = label.Text;
        st.AnchorPoint = label.Position;
        st.LinkAnchorPointAndText = false;

        annotationStore.StoreText(st);
      }
    }

    protected override Annotation CreateClone()
    {
      return new AnnotationSpineLabel
      {
        _text = this._text, _textAnchor = this._textAnchor
      };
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
        this.Complete = this.IsValid();
      }
    }

    [XmlElement("textAnchorPt")]
    public PointF TextAnchor
    {
      get
      {
        return this._textAnchor;
      }

      set
      {
        this._textAnchor = value;
        this.Complete = this.IsValid();
      }
    }

    [XmlIgnore]
    public override System.Collections.ArrayList TransformablePoints
    {
      get 
      {
        // A label with no points exposes its text anchor as its only transformable point, so
        // transforms still move it.
        System.Collections.ArrayList points = base.TransformablePoints;

        if (points.Count == 0)
        {
          points.Add(GetTextAnchor());
        }

        return points; 
      }

      set
      {
        if (value != null)
        {
          // A single point is read back as the text anchor, which mirrors the getter's no-points
          // case; any other count goes to the polygon points.
          if (value.Count == 1)
          {
            TextAnchor = (PointF)value[0];
          }
          else
          {
            base.TransformablePoints = value;
          }
        }
      }
    }

    public override string GetText()
    {
      return Text;
    }

    public override PointF GetTextAnchor()
    {
      // When points exist, the anchor is recomputed from them; with no points, the stored anchor
      // is returned as it is.
      if (Points.Count > 0)
      {
        ComputeTextAnchor();
      }
      return TextAnchor;
    }

    protected override List<AnnotationLabel> CreateLabels()
    {
      List<AnnotationLabel> labels = new List<AnnotationLabel>();
      AnnotationLabel label = new AnnotationLabel(GetText(), GetTextAnchor());
      label.TextAnchorH = TextAnchorH.Middle;
      label.TextAnchorV = TextAnchorV.Middle;
      labels.Add(label);
      return labels;
    }

    public override RectangleF GetContainingRectFImageCoords()
    {
      return GetDrawingPath().GetBounds();
    }

    public override bool IsValid()
    {
      // Valid needs non-null text, a non-empty anchor, and either no points (a text-only label) or
      // exactly four.
      return this._text != null
          && !this._textAnchor.IsEmpty
          && (this.Points.Count == 0 || this.Points.Count == 4);
    }

    public override bool IsFinished()
    {
      // The label is finished when Complete is set or when the point count has reached
      // GetMaxPoints.
      return this.Complete || !(this.Points.Count < this.GetMaxPoints());
    }

    protected override GraphicsPath ConstructDrawingPath()
    {
      var pth = new GraphicsPath();
      // A completed shape with three or more points is closed as a polygon. Otherwise two or more
      // points draw open lines, and fewer points give an empty path.
      if (this.Complete && this.Points.Count > 2)
      {
        pth.AddPolygon(this.Points.ToArray());
      }
      else if (this.Points.Count > 1)
      {
        pth.AddLines(this.Points.ToArray());
      }

      return pth;
    }

    public override void AddPoint(PointF newPt)
    {
      base.AddPoint(newPt);
      this.Complete = this.IsValid();
    }

    public override void DragPoint(PointF newPt)
    {
      // With fewer than two points a drag appends a point. At two points it moves the second one.
      // At three it appends the fourth. At four it moves the third. Beyond four it moves the last
      // point.
      if (Points.Count < 2)
      {
        AddPoint(newPt);
      }
      else if (Points.Count == 2)
      {
        Points[1] = newPt;
      }
      else if (Points.Count < 4)
      {
        AddPoint(newPt);
      }
      else if (Points.Count == 4)
      {
        Points[2] = newPt;
      }
      else
      {
        Points[Points.Count - 1] = newPt;
      }

      ComputeTextAnchor();
    }

    public override void LastPoint(PointF newPt)
    {
      DragPoint(newPt);
    }

    public void ComputeTextAnchor()
    {
      PointF textAnchorPt = new PointF();
      // For two points the anchor is the Midpoint of that pair at .5. For four points it is the
      // Midpoint of the edge midpoints 0–1 and 2–3: (0,0),(10,0),(10,4),(0,4) gives (5,0) and
      // (5,4), and so (5,2). Otherwise it is the centre of the path bounds.
      if (NumPoints == 2)
      {
        textAnchorPt = Midpoint(Points[0], Points[1], .5f);
      }
      else if (NumPoints == 4)
      {
        textAnchorPt = Midpoint(Midpoint(Points[0], Points[1], .5f), Midpoint(Points[2], Points[3], .5f), .5f);
      }
      else
      {
        RectangleF rect = GetContainingRectFImageCoords();
        textAnchorPt = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
      }
      TextAnchor = textAnchorPt;
    }

    public List<PointF> GetContainingPolyFImageCoords()
    {
      List<PointF> poly = new List<PointF>();
      // With three or more points, the points themselves form the polygon. Otherwise the polygon
      // is the four corners of the union of the sized label bounds, or it stays empty when no
      // label has a size.
      if (NumPoints > 2)
      {
        poly.AddRange(Points);
      }
      else
      {
        // The same 4x4 rectangle is passed as both source and destination, together with the image
        // flip and rotation, to build the matrix used to measure the labels.
        Rectangle pixelRect = new Rectangle(0, 0, 4, 4);
        Matrix matrix = ConvertCoordinates(pixelRect, pixelRect, Image.FlipAlongVerticalAxis, Image.RotationDegrees);

        RectangleF rect = RectangleF.Empty;

        foreach (AnnotationLabel label in GetLabels())
        {
          RectangleF labelRect = label.GetBoundingRectF(matrix, Font);
          if (labelRect.Size != SizeF.Empty)
          {
            if (rect.Size != SizeF.Empty)
            {
              rect = RectangleF.Union(rect, labelRect);
            }
            else
            {
              rect = labelRect;
            }
          }
        }

        if (rect.Size != SizeF.Empty)
        {
          poly.Add(rect.Location);
          poly.Add(new PointF(rect.Right, rect.Top));
          poly.Add(new PointF(rect.Right, rect.Bottom));
          poly.Add(new PointF(rect.Left, rect.Bottom));
        }
      }

      return poly;
    }

    public override bool HitTest(float x, float y, float radius, Matrix imageToClientMatrix, out IDraggable annotationHit)
    {
      if (base.HitTest(x, y, radius, imageToClientMatrix, out annotationHit))
      {
        // A hit anywhere on the shape reports the label itself as the draggable object.
        annotationHit = this;
        return true;
      }

      annotationHit = null;
      return false;
    }

    /// <summary>
    /// The body is empty, so drag edits leave the label unchanged.
    /// </summary>
    public override void DragEdit(float dx, float dy)
    {
    }

    public override AnnotationCursor Cursor
    {
      get { return AnnotationCursor.MoveRestricted; }
    }
  }
}
