/*
 * Keeps a text label tied to a point in image space and works out where it is drawn on screen. The
 * point is mapped to client space, then shifted by the measured text size and a pad according to
 * the horizontal and vertical anchors. That same placement feeds the bounding rectangle, the
 * drawing and the hit test, so all three agree. Dragging moves the stored point and sets
 * PositionOverride, and SetAnchorByAngle picks anchors from a direction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class AnnotationLabel : IDraggable
    {
        #region IDraggable Members

        public PointF Position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
                // Flags the measured size as stale so that GetTextSize measures the new text.
                _recomputeSize = true;
            }
        }

        public TextAnchorV TextAnchorV { get; set; }

        public TextAnchorH TextAnchorH { get; set; }

        public float Pad { get; set; }

        public bool PositionOverride { get; set; }

        bool _recomputeSize;
        string _text;
        SizeF _cashedTextSize;
        PointF _position;

        /// <summary>
        /// Called first by both constructors; the second constructor then sets text and position
        /// over these defaults.
        /// </summary>
        protected void SetDefaults()
        {
            _text = "";
            _recomputeSize = true;
            _cashedTextSize = SizeF.Empty;
            Position = PointF.Empty;
            TextAnchorV = TextAnchorV.Middle;
            TextAnchorH = TextAnchorH.Left;
            Pad = 5;
        }

        public AnnotationLabel()
        {
            SetDefaults();
        }

        public AnnotationLabel(string text, PointF position)
        {
            SetDefaults();
            Text = text;
            Position = position;
        }

        public SizeF GetTextSize(Font font)
        {
            // Null or empty text always measures as zero size, whatever the flag says.
            if (string.IsNullOrEmpty(Text))
            {
                _cashedTextSize = SizeF.Empty;
            }
            else
            {
                if (_recomputeSize)
                {
                    // The 1x1 bitmap only supplies a Graphics object to measure with; the size
                    // comes from MeasureString with the given font.
                    using (Bitmap temp = new Bitmap(1, 1))
                    {
                        using (Graphics g = Graphics.FromImage(temp))
                        {
                            _cashedTextSize = g.MeasureString(Text, font);
                        }
                    }
                }
            }
            return _cashedTextSize;
        }

        // Get anchor position in client space, offset based on alignment.
        public PointF GetTextAnchorClientCoords(Matrix transformationMatrix, Font font)
        {
            PointF location = Annotation.TransformPoint(Position, transformationMatrix);

            SizeF textSize = GetTextSize(font);
            float w = textSize.Width;
            float h = textSize.Height;
            float pad = Pad;

            // Left starts the text pad to the right of the point, Right ends it pad to the left,
            // and Middle centres it with no pad; Top and Bottom likewise put it below or above, as
            // client Y grows downward. With text 40 by 12, pad 5 and point (100,100), Right and
            // Bottom give (55,83).
            switch (TextAnchorH)
            {
                case TextAnchorH.Left:
                    location.X += pad;
                    break;
                case TextAnchorH.Middle:
                    location.X -= w / 2;
                    break;
                case TextAnchorH.Right:
                    location.X -= w + pad;
                    break;
                default:
                    break;
            }

            switch (TextAnchorV)
            {
                case TextAnchorV.Top:
                    location.Y += pad;
                    break;
                case TextAnchorV.Middle:
                    location.Y -= h / 2;
                    break;
                case TextAnchorV.Bottom:
                    location.Y -= h + pad;
                    break;
                default:
                    break;
            }

            return location;
        }

        public RectangleF GetBoundingRectF(Matrix imageToClientMatrix, Font font)
        {
            PointF textLocation = GetTextAnchorClientCoords(imageToClientMatrix, font);
            RectangleF labelRect = new RectangleF(textLocation, GetTextSize(font));
            return labelRect;
        }

        public void DrawText(IGraphicsRenderer graphics, Matrix imageToClientMatrix, Font font, Brush brush)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            PointF textLocation = GetTextAnchorClientCoords(imageToClientMatrix, font);
            graphics.DrawString(Text, font, brush, textLocation);
        }

        /// <summary>
        /// The angle is in radians. A cosine or sine above 0.5 (within 60 degrees of that axis)
        /// picks a side, otherwise the middle: 0 gives Left and Middle, and pi/2 gives Middle and
        /// Top, so the text sits off the point in the angle's direction.
        /// </summary>
        public void SetAnchorByAngle(double angle)
        {
            const double b = 0.5;
            if (Math.Cos(angle) > b)
            {
                TextAnchorH = TextAnchorH.Left;
            }
            else if (Math.Cos(angle) < -b)
            {
                TextAnchorH = TextAnchorH.Right;
            }
            else
            {
                TextAnchorH = TextAnchorH.Middle;
            }
            if (Math.Sin(angle) > b)
            {
                TextAnchorV = TextAnchorV.Top;
            }
            else if (Math.Sin(angle) < -b)
            {
                TextAnchorV = TextAnchorV.Bottom;
            }
            else
            {
                TextAnchorV = TextAnchorV.Middle;
            }
        }

        #endregion

        internal bool HitTest(float x, float y, Font font, Matrix imageToClientMatrix, out IDraggable annotationHit)
        {
            // x and y go through the same matrix as the label, so the point and rectangle are
            // compared in client space.
            PointF mousePoint = Annotation.TransformPoint(new PointF(x, y), imageToClientMatrix);
            if (GetBoundingRectF(imageToClientMatrix, font).Contains(mousePoint))
            {
                annotationHit = this;
                return true;
            }
            else
            {
                annotationHit = null;
                return false;
            }
        }

        public void DragEdit(float dx, float dy)
        {
            // Marks the position as set by hand and shifts the stored point by the deltas, in the
            // same space as Position.
            PositionOverride = true;
            _position = new PointF(_position.X + dx, _position.Y + dy);
        }

        public void DragEnd()
        {
        }

        /// <summary>
        /// Left out of XML serialization; the cursor is always the move-text one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual AnnotationCursor Cursor
        {
            get { return AnnotationCursor.MoveText; }
        }
    }
}
