/*
 * Places a text label on an image, optionally framed by a four-point outline. The label is valid
 * when it has text, a non-zero anchor, and either no points or exactly four. Setting Text or
 * TextAnchor, or adding a point, recomputes Complete from that rule. Dragging builds the outline
 * in stages and recomputes the anchor after every move, centring it between the outline points.
 * GetLabels yields one centred label at that anchor. With no outline, the anchor is the only
 * transformable point, so transforms move the label itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

// ReSharper disable InconsistentNaming

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationSpineLabel")]
	public class AnnotationSpineLabel : AnnotationPolygon, IAnnotationText
	{
        #region Private Fields
        /// <summary>
        /// Backing fields. CreateClone copies them directly, which skips the setters that recompute
        /// Complete.
        /// </summary>
        private string mText;
        private PointF mTextAnchor;
        #endregion

        #region Public Properties

        [XmlElement("text")]
        public string Text
        {
            get { return mText; }
            set
            {
                mText = value;
                // Each assignment re-evaluates validity, so Complete can turn off again, for
                // example when the text is set to null.
                Complete = IsValid();
            }
        }

        [XmlElement("textAnchorPt")]
        public PointF TextAnchor
        {
            get { return mTextAnchor; }
            set
            {
                mTextAnchor = value;
                // A PointF at (0, 0) counts as empty, so an anchor at the image origin leaves the
                // label invalid.
                Complete = IsValid();
            }
        }

        [XmlIgnore()]
        public override ArrayList TransformablePoints
        {
            get
            {
                ArrayList points = base.TransformablePoints;
                // With no outline points, the anchor is exposed as the single point so transforms
                // can move the label.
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
                    // A one-point list is taken as the anchor, matching the getter; any other
                    // count goes to the base as outline points. A null value is ignored.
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
        #endregion
        
		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // Saves once Complete is set or the point count reaches GetMaxPoints. The outline path
            // is stored, then each label's text at its position.
            if (IsFinished())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
                foreach (var label in GetLabels())
                {
                    annotationStore.StoreText(new SimpleText() { Text = label.Text, AnchorPoint = label.Position, LinkAnchorPointAndText = false });
                }
            }
        }

		protected override Annotation CreateClone()
		{
            AnnotationSpineLabel annotation = new AnnotationSpineLabel();
            annotation.mText = mText;
            annotation.mTextAnchor = mTextAnchor;
            return annotation;
        }

        #region Overrides

        public override string GetText()
        {
            return Text;
        }

        public override PointF GetTextAnchor()
        {
            // With points present, the anchor is first recomputed from them, which also
            // re-evaluates Complete through the TextAnchor setter. Without points, the stored
            // anchor is returned.
            if (Points.Count > 0)
            {
                ComputeTextAnchor();
            }
            return TextAnchor;
        }

        public override List<AnnotationLabel> GetLabels()
        {
            List<AnnotationLabel> labels = new List<AnnotationLabel>();
            // There is always exactly one label, centred both horizontally and vertically on the
            // anchor.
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
            // Zero points means a free-standing label and four means a framed one. Two or three
            // points leave the label invalid.
            return (mText != null && !mTextAnchor.IsEmpty && (Points.Count == 0 || Points.Count == 4));
        }

        public override bool IsFinished()
        {
            {
                // Finished when complete or when the point limit from GetMaxPoints is reached.
                return (Complete) || (Points.Count >= GetMaxPoints());
            }
        }

        protected override GraphicsPath GetDrawingPath()
        {
            GraphicsPath path = new GraphicsPath();
            // The outline is closed into a polygon only once Complete is set and more than two
            // points exist. Before that, the points are drawn as an open polyline.
            if (Complete && Points.Count > 2)
            {
                path.AddPolygon(Points.ToArray());
            }
            else if (Points.Count > 1)
            {
                path.AddLines(Points.ToArray());
            }
            return path;
        }

        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);
            // Validity is checked after each point, so adding the fourth point while text and
            // anchor are set completes the label.
            Complete = IsValid();
        }

		public override void DragPoint(PointF newPt)
        {
            // Drag stages: with fewer than two points, a point is added. At two points the second
            // follows the mouse, and at three a fourth is added. At four the third point follows
            // the mouse, and beyond four the last one does. The anchor is recomputed after every
            // step.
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
            // Releasing the mouse is handled as one more drag step.
            DragPoint(newPt);
        }

        #endregion

        #region Public functions

        public void ComputeTextAnchor()
        {
            PointF text = new PointF();

            // Two points: the anchor is Midpoint of them at 0.5. Four points: Midpoint at 0.5 of
            // the first pair's Midpoint and the second pair's Midpoint. Any other count uses the
            // centre of the drawing path's bounds.
            if (NumPoints == 2)
            {
                text = Midpoint(Points[0], Points[1], 0.5f);
            }
            else if (NumPoints == 4)
            {
                text = Midpoint(Midpoint(Points[0], Points[1], 0.5f),
                                              Midpoint(Points[2], Points[3], 0.5f), 0.5f);
            }
            else
            {
                RectangleF bounds = GetContainingRectFImageCoords();
                text = new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            }

            // Goes through the setter, so every recompute also re-evaluates Complete.
            TextAnchor = text;
        }

        /// <summary>
        /// Gets a list of points encompassing the text.
        /// </summary>
        /// <returns>A list of the points still in image coordinates</returns>
        public List<PointF> GetContainingPolyFImageCoords()
        {
            List<PointF> containingPolygon = new List<PointF>();
            // With more than two points, the outline itself is the polygon. Otherwise a box around
            // the rendered text is used instead.
            if (NumPoints > 2)
            {
                containingPolygon.AddRange(Points);
            }
            else
            {
                // Set up a 4x4 client area of which we can get the text bounds (just to get the relative bounds, so that things that are
                // CENTERED at the text anchor are relatively close to what we want: we want the text anchor to be centered in the
                // bottom portion of the identifying spine.
                Rectangle clientArea = new Rectangle(0, 0, 4, 4);
                Matrix labelMatrix = AnnotationPolygon.ConvertCoordinates(clientArea, clientArea);

                RectangleF textBounds = RectangleF.Empty;
                foreach (AnnotationLabel label in GetLabels())
                {
                    RectangleF labelBounds = label.GetBoundingRectF(labelMatrix, Font);
                    // Empty label bounds are skipped, and the first non-empty one seeds the union
                    // so the zero-sized RectangleF.Empty is never merged in.
                    if (labelBounds.Size != SizeF.Empty)
                    {
                        // Get the aggregate bounds for all the labels
                        textBounds = textBounds.Size != SizeF.Empty ? RectangleF.Union(textBounds, labelBounds) : labelBounds;
                    }
                }

                if (textBounds.Size != SizeF.Empty)
                {
                    // Corners are added top-left, top-right, bottom-right, bottom-left. If no
                    // label has a size, the list stays empty.
                    containingPolygon.Add(textBounds.Location);
                    containingPolygon.Add(new PointF(textBounds.Right, textBounds.Top));
                    containingPolygon.Add(new PointF(textBounds.Right, textBounds.Bottom));
                    containingPolygon.Add(new PointF(textBounds.Left, textBounds.Bottom));
                }
            }

            return containingPolygon;
        }
        #endregion
	}
}
