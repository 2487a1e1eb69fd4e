using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomImaging.Interfaces;
using System.Drawing.Imaging;
using Meltavex.Common.DicomData.Iod;


namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// This class draws a scale-based ruler onto the image. Depending on the size of the
    /// image the ruler shows mm or cm markers along the x and y axis.
    /// </summary>
    public class ScaleOverlay : AnnotationSpan
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ScaleOverlay()
            : base()
        {
            DrawingProperties = new DrawingProperties();
        }

        #region Required methods from Annotation

        /// <summary>
        /// Not applicable.
        /// </summary>
        protected override GraphicsPath ConstructDrawingPath()
        {
            // not applicable
            return null;
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        public override void AddPoint(PointF newPt)
        {
            // not applicable
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        /// <returns></returns>
        public override bool CanRedo()
        {
            // not applicable
            return false;
        }

        /// <summary>
        /// Not applicable
        /// </summary>
        /// <returns></returns>
        public override bool CanUndo()
        {
            // not applicable
            return false;
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        protected override void Cleanup()
        {
            base.Cleanup();

            // not applicable
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        public override void DragPoint(PointF newPt)
        {
            // not applicable
        }

        /// <summary>
        /// Generates both the x and y axis markers for the client control.
        /// </summary>
        protected override void DrawAnnotation(IGraphicsRenderer graphics, System.Drawing.Drawing2D.Matrix imageToClientMatrix, Rectangle sourceRect, Rectangle destRect)
        {
            // Width of a pixel or "bin" for this image
            float pixelSpacingX = _image.PixelSpacingX;
            // Pixel spacing is in millimetres per pixel; a zero value means the image carries no
            // calibration.
            float pixelSpacingY = _image.PixelSpacingY;

            // Determine whether a warning has to be shown instead of the scale
            string warningStatus = null;
            if (_image.HasRegionalCalibration)
            {
                warningStatus = "Cannot display scale on image with regional calibration.";
            }
            // This check runs after the regional-calibration check, so a missing calibration
            // message replaces the regional one when both apply.
            if (pixelSpacingX == 0.0f || pixelSpacingY == 0.0f)
            {
                warningStatus = "Calibration required to show scale.";
            }
            
            // The scale cannot be drawn; show the warning instead
            if (warningStatus != null)
            {
                SizeF textSize = graphics.MeasureString(warningStatus, Font);
                // The warning is centred horizontally and sits 5 pixels above the bottom edge of
                // the displayed image area.
                PointF textOrigin = new PointF(destRect.Left + destRect.Width / 2f - textSize.Width / 2, destRect.Top + destRect.Height - (textSize.Height + 5));
                graphics.DrawString(warningStatus, this.DrawingProperties.WarningTextFont, this.DrawingProperties.WarningTextBrush, textOrigin);
                return;
            }

            // Whether or not to display mm markers on the ruler; if the image spans 6 cm or less along
            // either axis, the ruler shows mm markers, otherwise only the whole cm markers are shown
            var displayMMMarkers = (int)(sourceRect.Width * pixelSpacingX) / 10 <= 6;
            // The whole-centimetre count is truncated before comparing, so 6.9 cm still counts as
            // 6 and keeps mm markers; either axis being short enough is sufficient.
            if (!displayMMMarkers)
            {
                displayMMMarkers = (int)(sourceRect.Height * pixelSpacingY) / 10 <= 6;
            }

            // Draws both the x and y axis on the image
            DrawMarkers(new PointF(1 / pixelSpacingX, 1 / pixelSpacingY), graphics, imageToClientMatrix, sourceRect, destRect, true, displayMMMarkers);
            // Both calls pass one millimetre as an image-pixel vector, e.g. 0.5 mm spacing gives 2
            // image pixels per mm, which DrawMarkers maps to screen distance.
            DrawMarkers(new PointF(1 / pixelSpacingX, 1 / pixelSpacingY), graphics, imageToClientMatrix, sourceRect, destRect, false, displayMMMarkers);
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        public override void LastPoint(PointF newPt)
        {
            // not applicable
        }

        /// <summary>
        /// Not applicable.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // not applicable
        }

        #endregion

        #region Core methods

        /// <summary>
        /// This draws the x or y axis markers based on the parameters of the image
        /// </summary>
        /// <param name="mmSize">Size of one millimeter in image pixels along x and y</param>
        /// <param name="graphics">Object drawing the onto the renderer</param>
        /// <param name="imageToClientMatrix">The original image converted to a transformation matrix</param>
        /// <param name="sourceRect">The entire size of the image to be rendered on the screen</param>
        /// <param name="destRect">The area of the control that the image is being displayed in, used to draw the marks along the bounds of the image</param>
        /// <param name="isHorizontal">Whether or not to draw the ruler along the x or y axis; true for x, false for y</param>
        /// <param name="displayMMMarkers">Whether or not to display mm as the base value for the minor gradients</param>
        private void DrawMarkers(PointF mmSize, IGraphicsRenderer graphics, System.Drawing.Drawing2D.Matrix imageToClientMatrix, Rectangle sourceRect, Rectangle destRect, bool isHorizontal, bool displayMMMarkers)
        {
            // Points that draw the ruler based on the screen dimensions
            PointF[] pointArray = { mmSize };
            // markerLength is captured by the draw lambda and reassigned in the loop before each
            // mark, so its starting value only matters for nothing drawn before the loop.
            float markerLength = 10;
            Func<PointF, PointF, PointF> CalculatePoint;
            Func<PointF, float, bool> CanDrawPoint;
            float stepUponEnd;
            // Line thickness scales with screen area in megapixels: 1920 x 1080 gives about 1.98,
            // and anything under 1.5 is clamped to 1.5.
            float thickness = graphics.ScreenSize.Width * graphics.ScreenSize.Height / 1048576;
            thickness = thickness < 1.5f ? 1.5f : thickness;
            PointF startPoint, endPoint;

            if (isHorizontal)
            {
                // Horizontal ruler: offsets are applied as given, so a negative Y adjustment moves
                // marks upward from the bottom edge.
                CalculatePoint = (point, adjustment) =>
                    {
                        return new PointF((float)(Math.Round(point.X + adjustment.X)), (float)(Math.Round(point.Y + adjustment.Y)));
                    };
                CanDrawPoint = (point, maxLength) =>
                    {
                        return point.X <= maxLength;
                    };
                // The ruler covers the middle 80% of the displayed image, from 10% to 90% of its
                // width.
                stepUponEnd = destRect.Width * 0.90f + destRect.X;
                startPoint = new PointF((destRect.Width * 0.1f) + destRect.X, destRect.Bottom);
                endPoint = new PointF(stepUponEnd, destRect.Bottom);
            }
            else
            {
                // Vertical ruler: the adjustment's X and Y are swapped, so the same offsets used
                // for the horizontal ruler draw marks leftward from the right edge.
                CalculatePoint = (point, adjustment) =>
                    {
                        return new PointF((float)(Math.Round(point.X + adjustment.Y)), (float)(Math.Round(point.Y + adjustment.X)));
                    };
                CanDrawPoint = (point, maxLength) =>
                    {
                        return point.Y <= maxLength;
                    };
                stepUponEnd = destRect.Height * 0.90f + destRect.Y;
                // The vertical ruler runs from 10% to 90% of the displayed image height along its
                // right edge.
                startPoint = new PointF(destRect.Right, destRect.Height * 0.1f + destRect.Y);
                endPoint = new PointF(destRect.Right, stepUponEnd);
            }

            // Transforms all vectors
            imageToClientMatrix.TransformVectors(pointArray);

            // Draws a single gradient mark with its outline at the given point
            Action<PointF> draw2GradientMarks = (startingPoint) =>
                {
                    // Each mark is a line in the graphic pen with an outline drawn on either side
                    // and a cap at the tip, so it stays visible on both light and dark pixels.
                    graphics.DrawLine(this.DrawingProperties.GraphicOutlinePen, new PointF[] { CalculatePoint(startingPoint, new PointF(-1, -4)), CalculatePoint(startingPoint, new PointF(-1, -markerLength)) });
                    graphics.DrawLine(this.DrawingProperties.GraphicPen, new PointF[] { CalculatePoint(startingPoint, new PointF(0, -3)), CalculatePoint(startingPoint, new PointF(0, -markerLength)) });
                    graphics.DrawLine(this.DrawingProperties.GraphicOutlinePen, new PointF[] { CalculatePoint(startingPoint, new PointF(1, -markerLength)), CalculatePoint(startingPoint, new PointF(-2, -markerLength)) });
                    graphics.DrawLine(this.DrawingProperties.GraphicOutlinePen, new PointF[] { CalculatePoint(startingPoint, new PointF(1, -4)), CalculatePoint(startingPoint, new PointF(1, -markerLength)) });
                };

            // Sets up the initial rectangle of the ruler
            PointF ctrStartPt = CalculatePoint(startPoint, new PointF(-1, -4));
            // The outline box is padded 1 pixel beyond each end and spans the offsets -4 to -2
            // around the base line drawn at -3.
            PointF ctrEndPt = CalculatePoint(endPoint, new PointF(1, -2));
            SizeF ctrSize = new SizeF(ctrEndPt.X - ctrStartPt.X, ctrEndPt.Y - ctrStartPt.Y);
            graphics.DrawRectangle(this.DrawingProperties.GraphicOutlinePen, new RectangleF(ctrStartPt, ctrSize));
            
            // Draws the base line of the ruler
            graphics.DrawLine(this.DrawingProperties.GraphicPen, new PointF[] { CalculatePoint(startPoint, new PointF(0, -3)), CalculatePoint(endPoint, new PointF(0, -3)) });
            
            // Draws a mark for every millimeter step along the ruler
            for (var i = 0; CanDrawPoint(startPoint, stepUponEnd); i++)
            {
                // Each iteration is one millimetre, so every tenth is a centimetre; index 0, 50,
                // 100 and so on gets the longest mark.
                if (i % 10 == 0)
                {
                    // Centimeter markers, longer every 5 cm
                    markerLength = thickness * (i % 50 == 0 ? 10f : 6f);
                    draw2GradientMarks(startPoint);
                }
                else if (displayMMMarkers)
                {
                    // Millimeter marker
                    markerLength = thickness * 4;
                    draw2GradientMarks(startPoint);
                }

                if (isHorizontal)
                {
                    // Abs keeps the step positive when the matrix flips or rotates the image,
                    // otherwise the loop would never reach stepUponEnd.
                    startPoint.X += Math.Abs(pointArray[0].X);
                }
                else
                {
                    startPoint.Y += Math.Abs(pointArray[0].Y);
                }
            }

            // The unit label is offset past the ruler's end, further along for the vertical ruler
            // so it clears the last mark.
            ctrStartPt = isHorizontal ? new PointF(3, -13) : new PointF(3, -22);
            string mm = displayMMMarkers ? "mm" : "cm";
            // Draws measurement symbol.
            graphics.DrawString(mm, this.DrawingProperties.TextFont, this.DrawingProperties.TextBrush, CalculatePoint(endPoint, ctrStartPt));
        }

        #endregion
        #region Standard GraphicsObject methods

        /// <summary>
        /// ScaleOverlay is not cloned.
        /// </summary>
        protected override Annotation CreateClone()
        {
            // Cloning is refused outright; callers that clone annotations must not include this
            // overlay.
            throw new NotSupportedException("ScaleOverlay is not cloned.");
        }

        #endregion

        /// <summary>
        /// Function taking two arguments and returning a result.
        /// </summary>
        private delegate TResult Func<in T, in U, out TResult>(T arg, U arg2);
    }
}
