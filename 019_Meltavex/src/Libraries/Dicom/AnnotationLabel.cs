/*
 * Places a text label next to a point given in image coordinates. The point is transformed into
 * client coordinates, then shifted by the measured text size and a pad according to a horizontal
 * and a vertical anchor, giving the top-left corner where the text is drawn. GetTextSize feeds
 * both the bounding rectangle and the drawing, and SetAnchorByAngle picks the two anchors from a
 * direction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    public class AnnotationLabel
    {
        String mText = "";
        /// <summary>
        /// Set by the Text setter and by SetDefaults, so both constructors leave it true;
        /// GetTextSize measures only while it is true.
        /// </summary>
        bool mSizeDirty = false;
        SizeF mLabelSize;
        PointF mPosition;
        TextAnchorV mTextAnchorV;
        TextAnchorH mTextAnchorH;
        /// <summary>
        /// Gap in client pixels between the anchor point and the near edge of the text, applied
        /// after the transform; SetDefaults makes it 5.
        /// </summary>
        float mPad;
        
        public AnnotationLabel()
        {
            SetDefaults();
        }

        public AnnotationLabel(string text, PointF position)
        {
            SetDefaults();
            this.Text = text;
            this.Position = position;
        }

        protected void SetDefaults()
        {
            mText = "";
            mSizeDirty = true;
            mLabelSize = SizeF.Empty;
            this.Position = PointF.Empty;
            this.TextAnchorV = TextAnchorV.Middle;
            this.TextAnchorH = TextAnchorH.Left;
            this.Pad = 5.0f;
        }
        
        public PointF Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public string Text
        {
            get { return mText; }
            set 
            {
                mText = value;
                mSizeDirty = true;
            }
        }

        public TextAnchorV TextAnchorV
        {
            get { return mTextAnchorV; }
            set { mTextAnchorV = value; }
        }

        public TextAnchorH TextAnchorH
        {
            get { return mTextAnchorH; }
            set { mTextAnchorH = value; }
        }

        public float Pad
        {
            get { return mPad; }
            set { mPad = value; }
        }

        /// <summary>
        /// Return the size of the text given the current font.  When the text or font
        /// changes, the size must be recalculated.  The size is measured
        /// again on each call while there is text.
        /// </summary>
        public SizeF GetTextSize(System.Drawing.Font font)
        {
            // Empty or null text yields a zero size without measuring. Otherwise a throwaway 1x1
            // bitmap supplies a Graphics for MeasureString, so no visible surface is needed. The
            // font is not part of the dirty check.
            if (String.IsNullOrEmpty(Text))
                mLabelSize = SizeF.Empty;
            else if (mSizeDirty)
            {
                using (Bitmap image = new Bitmap(1, 1))
                {
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        mLabelSize = g.MeasureString(Text, font);
                    }
                }
            }

            return mLabelSize;
        }

        public PointF GetTextAnchorClientCoords(Matrix transformationMatrix, System.Drawing.Font font)
        {
            // Example: Position maps to (100, 50), the text measures 40 x 12, Pad is 5, and the
            // anchors are Left and Middle. X becomes 105 and Y becomes 44, so the text starts 5
            // pixels right of the point and is centred on it vertically. Right and Bottom also
            // subtract the pad, so the text ends short of the point.
            PointF ptOrigin = Annotation.TransformPoint(Position, transformationMatrix);

            SizeF szTextSize = GetTextSize(font);
            float w = szTextSize.Width;
            float h = szTextSize.Height;
            float pad = Pad;

            switch (this.TextAnchorH)
            {
                case TextAnchorH.Left:
                    ptOrigin.X += pad;
                    break;
                case TextAnchorH.Middle:
                    ptOrigin.X -= w / 2;
                    break;
                case TextAnchorH.Right:
                    ptOrigin.X -= (w + pad);
                    break;
            }

            switch (this.TextAnchorV)
            {
                case TextAnchorV.Top:
                    ptOrigin.Y += pad;
                    break;
                case TextAnchorV.Middle:
                    ptOrigin.Y -= h / 2;
                    break;
                case TextAnchorV.Bottom:
                    ptOrigin.Y -= (h + pad);
                    break;
            }

            return ptOrigin;
        }

        public RectangleF GetBoundingRectF(Matrix transformationMatrix, System.Drawing.Font font)
        {
            // With empty text the rectangle has zero size at the anchor point.
            return new RectangleF(GetTextAnchorClientCoords(transformationMatrix, font), GetTextSize(font));
        }

        public void DrawText(IGraphicsRenderer graphics, Matrix imageToClientMatrix, System.Drawing.Font font, System.Drawing.Brush brush)
        {
            // Nothing is drawn for empty or null text.
            if (String.IsNullOrEmpty(Text))
                return;

            PointF ptClientOrigin = GetTextAnchorClientCoords(imageToClientMatrix, font);
            graphics.DrawString(Text, font, brush, ptClientOrigin);
        }

        // Sets the anchor of the text to be the compass corner closest to the specified angle
        public void SetAnchorByAngle(double angle)
        {
            // The angle is in radians, and a cosine or sine beyond 0.5 means the direction lies
            // within 60 degrees of that axis. With screen Y growing downward, angle 0 gives Left
            // and Middle, so the text sits to the right of the point; pi/2 gives Middle and Top,
            // so the text sits below the point.
            double limit = 0.5;
            if (Math.Cos(angle) > limit)
                this.TextAnchorH = TextAnchorH.Left;
            else if (Math.Cos(angle) < -limit)
                this.TextAnchorH = TextAnchorH.Right;
            else
                this.TextAnchorH = TextAnchorH.Middle;

            if (Math.Sin(angle) > limit)
                this.TextAnchorV = TextAnchorV.Top;
            else if (Math.Sin(angle) < -limit)
                this.TextAnchorV = TextAnchorV.Bottom;
            else
                this.TextAnchorV = TextAnchorV.Middle;
        }
    }
}
