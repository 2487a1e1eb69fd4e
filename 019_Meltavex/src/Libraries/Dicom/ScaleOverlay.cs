/*
 * Draws calibrated rulers along the bottom and right edges of the visible source rectangle as a
 * non-interactive annotation. DrawAnnotation first checks the image calibration. If the
 * calibration is missing or regional, it draws a centred warning instead. Otherwise it decides
 * whether the view is small enough for millimetre ticks, then calls DrawScale once per axis. The
 * point, drag, undo, path and text overrides all do nothing, so the overlay cannot be edited or
 * saved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;




namespace Meltavex.Libraries.Dicom
{
    public class ScaleOverlay : AnnotationSpan
    {
        public ScaleOverlay()
        {
            // DrawingProperties supplies every pen, brush and font used in the drawing below.
            DrawingProperties = new DrawingProperties();
        }

        protected override GraphicsPath GetDrawingPath()
        {
            return null;
        }

        public override void AddPoint(PointF newPt)
        {
            return;
        }

        protected override Annotation CreateClone()
        {
            // The clone is a fresh instance, with no state copied from this one.
            return new ScaleOverlay();
        }

        public override bool CanRedo()
        {
            // The overlay keeps no undo or redo history.
            return false;
        }

        public override bool CanUndo()
        {
            return false;
        }

        protected override void Cleanup()
        {
            base.Cleanup();
        }

        public override void DragPoint(PointF newPt)
        {
            return;
        }

        protected override void DrawAnnotation(IGraphicsRenderer graphics, Rectangle sourceRect, System.Drawing.Rectangle destRect)
        {
            float pixelSpacingX = _image.PixelSpacingX, pixelSpacingY = _image.PixelSpacingY;

            string alert = null;
            if (_image.HasRegionalCalibration)
            {
                alert = Strings.ScaleNotAvailableWithRegionalCalibration;
            }
            // Checked after the regional test, so the zero-spacing message wins when both
            // conditions apply.
            if (pixelSpacingX == 0 || pixelSpacingY == 0)
            {
                alert = Strings.CalibrationRequiredForScale;
            }

            if (alert != null)
            {
                //draw string
                SizeF stringdim = graphics.MeasureString(alert, this.Font);
                // Centres the text horizontally and places its baseline area 5 pixels above the
                // bottom of destRect.
                PointF stringPt = new PointF(destRect.Left + destRect.Width / 2f - stringdim.Width / 2f, (destRect.Top + destRect.Height - (stringdim.Height + 5)));
                graphics.DrawString(alert, DrawingProperties.WarningTextFont, DrawingProperties.WarningTextBrush, stringPt);
                return;
            }

            // turn on isometirc scale if area is too small
            bool isometricScale = false;
            // Width times spacing, divided by 10, is the extent in tens of spacing units. For 200
            // pixels at 0.3, this gives 60/10 = 6, so the check turns on the finer scale.
            if ((int)((float)(sourceRect.Width * pixelSpacingX / 10)) <= 6)
                isometricScale = true;
            if ((int)((float)(sourceRect.Height * pixelSpacingY / 10)) <= 6)
                isometricScale = true;

            // One tick step is 1/spacing image pixels. The horizontal scale steps along X and the
            // vertical scale along Y.
            DrawScale(new PointF(1 / pixelSpacingX, 0.0F), graphics, sourceRect, destRect, true, isometricScale);
            DrawScale(new PointF(0.0F, 1 / pixelSpacingY), graphics, sourceRect, destRect, false, isometricScale);
        }


        protected override void DrawGraphic(IGraphicsRenderer graphics, System.Drawing.Drawing2D.Matrix imageToClientMatrix)
        {
            return;
        }

        protected override void DrawText(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            return;
        }

        public override void LastPoint(PointF newPt)
        {
            return;
        }



        protected override void SaveAnnotationToIOD(Meltavex.Common.DicomImaging.Interfaces.IAnnotationStore annotationStore)
        {

        }

        private delegate T2 PointCombiner<in T0, in T1, out T2>(T0 arg, T1 arg2);

        private void DrawScale(PointF step, IGraphicsRenderer graphics, Rectangle sourceRect, Rectangle destRect, bool isHorizontal, bool isometricScale)
        {

            // The step is wrapped in an array because Matrix.TransformVectors transforms an array
            // in place.
            var points = new PointF[] { step };

            var transform = ConvertCoordinates(destRect, sourceRect);

            var markerLength = 10.0F;

            // Measures screen area in units of 1024×1024 pixels, raised to at least 1.5, so
            // smaller screens all share the 1.5 factor.
            float zoom = graphics.ScreenSize.Width * graphics.ScreenSize.Height / 1048576; // 1024*1024
            zoom = zoom < 1.5f ? 1.5f : zoom;

            PointF iterator, finalPoint, scaleStart;
            float calc;
            PointCombiner<PointF, PointF, PointF> CalculatePoint;

            Func<PointF, float, bool> ComparePoints;
            if (isHorizontal)
            {

                // Adds the offset directly and rounds to whole pixels. Negative Y offsets draw
                // upward from the bottom edge.
                CalculatePoint = (i, t) => new PointF((float)Math.Round(i.X + t.X), (float)Math.Round(i.Y + t.Y));

                // Stops the loop once the iterator's X passes the end position.
                ComparePoints = (i, t) => i.X <= t;

                // The scale runs from 10% to 90% of the width, along the bottom edge.
                calc = (sourceRect.Width * 0.9f) + sourceRect.X;
                iterator = new PointF((sourceRect.Width * 0.1f) + sourceRect.X, sourceRect.Bottom);
                scaleStart = iterator;

                finalPoint = new PointF(calc, sourceRect.Bottom);

            }
            else
            {

                // Swaps the offset components, so the same marker offsets, such as (0,-10), become
                // (-10,0) and point left from the right edge.
                CalculatePoint = (i, t) => new PointF((float)Math.Round(i.X + t.Y), (float)Math.Round(i.Y + t.X));

                ComparePoints = (i, t) => i.Y <= t;
                calc = (sourceRect.Height * 0.9f) + sourceRect.Y;
                iterator = new PointF(sourceRect.Right, (sourceRect.Height * 0.1f) + sourceRect.Y);
                scaleStart = iterator;

                finalPoint = new PointF(sourceRect.Right, calc);
            }
            // Only the linear part of the transform is applied, so the step is rescaled without
            // translation. This transformed step advances the iterator.
            transform.TransformVectors(points);

            // Each tick is a central GraphicPen line with outline lines on both sides and an
            // outline cap at the far end. The lambda captures markerLength, so the length set
            // before each call takes effect.
            Action<PointF> drawMarker = pt =>
            {
                graphics.DrawLine(DrawingProperties.GraphicOutlinePen, new[]
                    {
                        CalculatePoint(pt, new PointF(-1, -4)),
                        CalculatePoint(pt, new PointF(-1, -markerLength))
                    });
                graphics.DrawLine(DrawingProperties.GraphicPen, new[]
                    {
                        CalculatePoint(pt, new PointF(0, -3)),
                        CalculatePoint(pt, new PointF(0, -markerLength))
                    });
                graphics.DrawLine(DrawingProperties.GraphicOutlinePen, new[]
                    {
                        CalculatePoint(pt, new PointF(1, -markerLength)),
                        CalculatePoint(pt, new PointF(-2, -markerLength))
                    });

                graphics.DrawLine(DrawingProperties.GraphicOutlinePen, new[]
                        {
                            CalculatePoint(pt, new PointF(1, -4)),
                            CalculatePoint(pt, new PointF(1, -markerLength))
                        });
            };

            // These two corners define an outline box around the baseline, from slightly before
            // the start to slightly after the end.
            var i1 = CalculatePoint(scaleStart, new PointF(-1, -4));
            var i2 = CalculatePoint(finalPoint, new PointF(1, -2));
            var size1 = new SizeF(i2.X - i1.X, i2.Y - i1.Y);


            graphics.DrawRectangle(DrawingProperties.GraphicOutlinePen, new RectangleF(i1, size1));

            graphics.DrawLine(DrawingProperties.GraphicPen, new PointF[]
                {
                    CalculatePoint(scaleStart, new PointF(0, -3)),
                    CalculatePoint(finalPoint, new PointF(0, -3))
                });



            int iteration = 0;

            while (ComparePoints(iterator, calc))
            {
                // Every 10th step gets a long tick and every 50th a longer one. At zoom 1.5,
                // iteration 0 gives 15 and iteration 10 gives 9.
                if (iteration % 10 == 0)
                {
                    markerLength = zoom * (iteration % 50 == 0 ? 10 : 6.0F);
                    drawMarker(iterator);
                }
                else if (isometricScale)
                {
                    markerLength = zoom * 3.0F;
                    drawMarker(iterator);
                }

                iterator.X += points[0].X;
                iterator.Y += points[0].Y;

                iteration++;
            }

            // Through the combiner, the horizontal label sits 3 right of the end and 13 above the
            // edge. The vertical label sits 22 left of the edge and 3 below the end.
            PointF legendPos = isHorizontal ? new PointF(3, -13) : new PointF(3, -22);

            // The unit label follows the tick mode: mm when every step is marked, cm otherwise.
            string legend = isometricScale ? "mm" : "cm";

            graphics.DrawString(legend, DrawingProperties.TextFont, DrawingProperties.TextBrush,
                                         CalculatePoint(finalPoint, legendPos));
        }
    }

}
