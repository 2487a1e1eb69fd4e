/*
 * Measures the angle formed by three points, with the second point as the vertex. The outline is
 * the polyline through the points. Once all three exist, saving stores that path and a text of the
 * angle anchored at the vertex. Side lengths are scaled by the calibration deltas, so the angle is
 * taken in calibrated space.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    [System.Xml.Serialization.XmlType("SerializedAnnotationMeasureAngle")]
    public class AnnotationMeasureAngle : AnnotationPath, IAnnotationText
    {
		protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
		{
			if (IsValid())
			{
				annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText() {Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false});
			}
		}

		protected override GraphicsPath ConstructDrawingPath()
        {
            GraphicsPath mayPath = new GraphicsPath();
            if (Points.Count >= 2)
            {
                mayPath.AddLines(Points.ToArray());
            }
            return mayPath;
        }

        public override bool IsValid()
        {
            return Points.Count == 3;
        }

        protected override int GetMaxPoints()
        {
            return 3;
        }

        /// <summary>
        /// Angle in degrees; GetText works it out again from the points each time, as the third
        /// point moves while its drag goes on.
        /// </summary>
        double _angle;
        bool _bAngleValid;

        void CalculateAngle()
        {
            if (IsValid() && !_bAngleValid)
            {
                double lAB = CalculateDistance(Points[0], Points[2], Calibration.UnitDeltaX, Calibration.UnitDeltaY);
                double lAC = CalculateDistance(Points[1], Points[2], Calibration.UnitDeltaX, Calibration.UnitDeltaY);
                double lBC = CalculateDistance(Points[0], Points[1], Calibration.UnitDeltaX, Calibration.UnitDeltaY);
                double alpha = 0, beta = 0, gamma = 0;
                // Each branch gets the angle opposite the longest side with acos and a second
                // angle with asin. asin is only exact up to 90 degrees, and only the angle
                // opposite the longest side can exceed that. alpha, the angle at the second point
                // between its two sides, is the one reported.
                if (lAB >= lAC && lAB >= lBC)
                {
                    alpha = Math.Acos((lAC * lAC + lBC * lBC - lAB * lAB)/(2.0 * lAC * lBC));
                    beta = Math.Asin(lAC * Math.Sin(alpha) / lAB);
                    gamma = Math.PI - alpha - beta;
                }
                    else if (lAC >= lAB && lAC >= lBC)
                    {
                        beta = Math.Acos((lAB * lAB + lBC * lBC - lAC * lAC) / (2.0 * lAB * lBC));
                        gamma = Math.Asin(lBC * Math.Sin(beta) / lAC);
                        alpha = Math.PI - beta - gamma;
                    }
                    else if (lBC >= lAB && lBC >= lAC)
                    {
                        gamma = Math.Acos((lAB * lAB + lAC * lAC - lBC * lBC) / (2.0 * lAB * lAC));
                        alpha = Math.Asin(lAB * Math.Sin(gamma) / lBC);
                        beta = Math.PI - alpha - gamma;
                    }

                // With vertex (0,0) and ends (1,0) and (0,1) at unit calibration, the sides are 1,
                // 1 and the square root of 2, so alpha is acos(0), or 90 degrees.
                _angle = alpha / Math.PI * 180;
                _bAngleValid = true;
            }
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationMeasureAngle();
        }

        public override string GetText()
        {
            if (!IsValid())
                return "";

            // Without this, the flag left by the previous call would make CalculateAngle keep the
            // old angle.
            _bAngleValid = false;
            CalculateAngle();

            // Fixed-point text followed by a degree sign.
            return _angle.ToString("F") + "º";
        }

        public override PointF GetTextAnchor()
        {
            // Anchored at the vertex once it exists.
            if (Points.Count > 1)
            {
                return Points[1];
            }
            return PointF.Empty;
        }
    }
}
