/*
 * Base for two-point annotations that keep the start point at Points[0] and the end point at
 * Points[1]. Dragging and finishing both set the end point, and the bounding rectangle spans the
 * two points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  public abstract class AnnotationSpan : AnnotationDrawing
  {
    [XmlElement("startPt")]
    public PointF StartPoint
    {
      get
      {
        if (!StartPtValid)
        {
          return PointF.Empty;
        }

        return Points[0];
      }

      set
      {
        // On an empty list the value is appended first so that index 0 exists.
        if (Points.Count < 1)
        {
          Points.Add(value);
        }

        Points[0] = value;
      }
    }

    [XmlElement("startPtValid")]
    public bool StartPtValid
    {
      get
      {
        return Points.Count > 0;
      }

      set
      { }
    }

    [XmlElement("endPt")]
    public PointF EndPoint
    {
      get
      {
        if (!EndPtValid)
        {
          // With only a start point, the end reads as the start, so the bounding rectangle
          // collapses to that single point.
          return StartPoint;
        }

        return Points[1];
      }

      set
      {
        // Pads the list with the value until index 1 exists; on an empty list both points become
        // the new value.
        while (Points.Count < 2)
        {
          Points.Add(value);
        }

        Points[1] = value;
      }
    }

    [XmlElement("endPtValid")]
    public bool EndPtValid
    {
      get
      {
        return Points.Count > 1;
      }

      set
      {
        Complete = value;
      }
    }

    public override bool IsValid()
    {
      return Points.Count > 1;
    }

    protected override int GetMaxPoints()
    {
      return 2;
    }

    public override RectangleF GetContainingRectFImageCoords()
    {
      return Annotation.RectFFromPoints(StartPoint, EndPoint);
    }

    public override void DragPoint(PointF newPt)
    {
      EndPoint = newPt;
    }

    public override void LastPoint(PointF newPt)
    {
      EndPoint = newPt;
    }
  }
}
