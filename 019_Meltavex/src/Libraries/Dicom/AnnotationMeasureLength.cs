/*
 * Turns a two-point span into a length measurement whose results depend on the calibration. When
 * the X and Y unit types match, it reports one length. When they differ, it reports separate X and
 * Y changes and a slope, pressure gradients when Y is in centimetres per second, and deceleration
 * and pressure half times when X is also in seconds. GetMeasurements builds and caches the list,
 * GetText turns it into display lines, and SaveAnnotationToIOD writes the drawn path and that text
 * to the store. In mixed-unit mode, spans within 5 pixels of horizontal or vertical are drawn and
 * labelled as exactly horizontal or vertical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Represents a Annotation_v3 in the shape of a line.
    /// </summary>
    [XmlType("SerializedAnnotationMeasureLength")]
    public class AnnotationMeasureLength : AnnotationSpan, IAnnotationText
    {
        /// <summary>
        /// Measurement list built by GetMeasurements. It is rebuilt on each call until the
        /// annotation is Complete, and after that it is returned as is, so later calibration or
        /// point changes are not picked up by that method.
        /// </summary>
        FindingMeasurement[] _measurements;

        /// <summary>
        /// Save the annotation to the DICOM concrete source of DicomImageGraphicLayer.
        /// 
        /// </summary>
        /// <param name="annotationStore"></param>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // Nothing is stored until the span is valid. The text is stored unlinked from its
            // anchor, at the position GetTextAnchor picks.
            if (IsValid())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText() { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
            }
        }

        /// <summary>
        /// Return the GraphicsPath based on the set of points that this Annotation_v3 has.
        /// Assumes a simple line Annotation_v3 with two points.
        /// </summary>
        /// <returns>GraphicsPath that describes the line formed from the current set of points.  
        /// GraphicsPath must be disposed of properly.</returns>
        protected override GraphicsPath GetDrawingPath()
        {
            GraphicsPath gp = new GraphicsPath();
            // An invalid span gives an empty path rather than null, so the caller always receives
            // a path to draw or dispose.
            if (IsValid())
            {
                if (Calibration.UnitTypeX == Calibration.UnitTypeY)
                {
                    gp.AddLine(this.StartPoint, this.EndPoint);
                }
                else
                {
                    // Example: start (10, 20) and end (60, 23) give a height of 3, so the drawn
                    // line runs to (60, 20). Only the drawing snaps; StartPoint, EndPoint and the
                    // measurements keep the real coordinates.
                    bool heightSmall = (Math.Abs(this.EndPoint.Y - this.StartPoint.Y) < 5f);
                    bool widthSmall = (Math.Abs(this.EndPoint.X - this.StartPoint.X) < 5f);

                    if (heightSmall)
                    {
                        PointF o = new PointF(this.EndPoint.X, this.StartPoint.Y);
                        gp.AddLine(this.StartPoint, o);
                    }
                    else if (widthSmall)
                    {
                        PointF o = new PointF(this.StartPoint.X, this.EndPoint.Y);
                        gp.AddLine(this.StartPoint, o);
                    }
                    else
                        gp.AddLine(this.StartPoint, this.EndPoint);
                }
            }
            return gp;
        }

        protected override FindingMeasurement[] GetMeasurements()
        {
            if (!Complete || _measurements == null)
            {
                // Starts from the base class list, so its measurements come first and the span's
                // own are appended after them.
                List<FindingMeasurement> measurements = new List<FindingMeasurement>(base.GetMeasurements());

                UnitType typeX = Calibration.UnitTypeX;
                UnitType typeY = Calibration.UnitTypeY;

                if (typeX == typeY)
                {
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "Length",
                        Value = this.Length,
                        UnitType = UnitTypeNames.GetName(typeX)
                    });
                }
                else
                {
                    // Uses strictly greater than 5 pixels, so a change of 5 pixels or less on an
                    // axis leaves that axis's delta out of the list.
                    bool significantXDiff = Math.Abs(this.EndPoint.X - this.StartPoint.X) > 5f;
                    bool significantYDiff = Math.Abs(this.EndPoint.Y - this.StartPoint.Y) > 5f;


                    if (significantXDiff)
                    {
                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "DeltaX",
                            Name = Calibration.UnitTypeX == UnitType.Seconds ? "T" : null,
                            Value = this.DeltaX,
                            UnitType = UnitTypeNames.GetName(typeX)
                        });
                    }

                    if (significantYDiff)
                    {
                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "DeltaY",
                            Name = Calibration.UnitTypeY == UnitType.CentimetersPerSecond ? "dV" : null,
                            Value = this.DeltaY,
                            UnitType = UnitTypeNames.GetName(typeY)
                        });
                    }
                    // Gradients are computed even when the Y change is not significant. Velocities
                    // are taken relative to the reference Y, and dividing by 100 turns cm/s into
                    // m/s for the formula. For example, an offset of 100 pixels at 2 cm/s per
                    // pixel gives 200 cm/s, which is 2 m/s and 16 mmHg. PG is the absolute
                    // difference of the end and start values.
                    if (typeY == UnitType.CentimetersPerSecond)
                    {
                        // Start and end pressure gradients (4v^2), in mmHg
                        double v1 = ((StartPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY) / 100.0f;
                        double startPG = 4.0f * (v1 * v1);
                        double v2 = ((EndPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY) / 100.0f;
                        double endPG = 4.0f * (v2 * v2);

                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "DeltaY Derived",
                            Name = "PG",
                            Value = Math.Abs(endPG - startPG),
                            UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                        });
                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "StartY Derived",
                            Name = "Start P",
                            Value = startPG,
                            UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                        });
                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "EndY Derived",
                            Name = "End P",
                            Value = endPG,
                            UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                        });
                    }

                    // A slope is added only when both axis changes are significant.
                    if (significantXDiff && significantYDiff)
                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "Slope",
                            Name = "Slope",
                            Value = Slope,
                            UnitType = string.Format("{0}/{1}", UnitTypeNames.GetName(typeY), UnitTypeNames.GetName(typeX))
                        });
                }

                // Positions are measured from the calibration reference point offset by the Bounds
                // origin, then scaled by the unit deltas. StartY and EndY get a name only for cm/s
                // Y units, and that name decides whether GetText shows them.
                if (Calibration.HasReferencePoint)
                {
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "StartX",
                        Value = (this.StartPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)

                    });
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "StartY",
                        Name = Calibration.UnitTypeY == UnitType.CentimetersPerSecond ? "Start V" : null,
                        Value = (this.StartPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)
                    });
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "EndX",
                        Value = (this.EndPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * Calibration.UnitDeltaX,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)
                    });
                    measurements.Add(new FindingMeasurement()
                    {
                        Type = "EndY",
                        Name = Calibration.UnitTypeY == UnitType.CentimetersPerSecond ? "End V" : null,
                        Value = (this.EndPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y)) * Calibration.UnitDeltaY,
                        UnitType = UnitTypeNames.GetName(Calibration.UnitTypeY)
                    });
                }

                // Deceleration time and pressure half time
                if (StartPoint.X < EndPoint.X )
                {
                    // Requires the end to lie right of and below the start in pixel terms, with X
                    // in seconds and Y in cm/s. The strict inequalities keep both the slope and
                    // its divisor non-zero.
                    if (StartPoint.Y < EndPoint.Y && Calibration.UnitTypeX == UnitType.Seconds && Calibration.UnitTypeY == UnitType.CentimetersPerSecond)
                    {
                        // The reference offsets cancel in the slope. t2 is the horizontal pixel
                        // distance from the start to where the extended line meets the reference
                        // Y. For example, start (10, -100) and end (60, -50) relative to the
                        // reference give slope 1, and the line crosses at X 110. So t2 is 100 and
                        // PHT is 0.29 times that, 29 pixels, before both are scaled by UnitDeltaX.
                        float slope = ((StartPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y) - (EndPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y))) /
                          ((StartPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X) - (EndPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)))));
                        float t2 = -(StartPoint.Y - (Calibration.ReferencePoint.Y + Calibration.Bounds.Y) -
                            (StartPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X)) * slope) / slope - (StartPoint.X - (Calibration.ReferencePoint.X + Calibration.Bounds.X));
                        float pht = .29f * t2;

                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "DT",
                            Name = "DT",
                            Value = t2 * Calibration.UnitDeltaX,
                            UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)

                        });

                        measurements.Add(new FindingMeasurement()
                        {
                            Type = "PHT",
                            Name = "PHT",
                            Value = pht * Calibration.UnitDeltaX,
                            UnitType = UnitTypeNames.GetName(Calibration.UnitTypeX)

                        });
                    }
                }

                // Stored even when not Complete, so the cached array is replaced on every call
                // until completion.
                _measurements = measurements.ToArray();
            }
            return _measurements;
        }

        /// <summary>
        /// Return the Length of the line either in cm or in pixels.
        /// </summary>
        [XmlIgnore]
        public double Length
        {
            get
            {
                // Scaled by the X and Y unit deltas through Annotation.CalculateDistance, and made
                // non-negative here.
                return Math.Abs(Annotation.CalculateDistance(this.StartPoint, this.EndPoint, Calibration.UnitDeltaX, Calibration.UnitDeltaY));
            }
        }

        /// <summary>
        /// Return the X change of the line either in cm or in pixels.
        /// </summary>
        [XmlIgnore]
        public double DeltaX
        {
            get
            {
                return Math.Abs(Annotation.CalculateDX(this.StartPoint, this.EndPoint, Calibration.UnitDeltaX));
            }
        }

        /// <summary>
        /// Return the Y change of the line either in cm or in pixels.
        /// </summary>
        [XmlIgnore]
        public double DeltaY
        {
            get
            {
                return Math.Abs(Annotation.CalculateDY(this.StartPoint, this.EndPoint, Calibration.UnitDeltaY));
            }
        }

        /// <summary>
        /// Return the slope of the line as the Y change divided by the X change.  if one 
        /// of these is zero, 0 is returned.
        /// </summary>
        [XmlIgnore]
        public double Slope
        {
            get
            {
                double dx = this.DeltaX;
                double dy = this.DeltaY;

                // Example: DeltaX 0.5 and DeltaY 80 give 160. Both inputs are absolute values, so
                // the result is never negative.
                if (dx == 0 || dy == 0)
                    return 0;

                return dy / dx;
            }
        }
        /// <summary>
        /// Returns or sets whether or not the measurement text is drawn.
        /// </summary>
        [XmlIgnore]
        public bool DrawLength
        {
            // Inverse view of HideText; setting one flips the other.
            get { return !this.HideText; }
            set { this.HideText = !value; }
        }

        public override string GetText()
        {            
            // Each measurement becomes one line through its ToString. StartX and EndX are never
            // shown, and StartY and EndY only when named; an empty list gives an empty string.
            StringBuilder sb = new StringBuilder();

            FindingMeasurement[] measurements = GetMeasurements();
            
            foreach(FindingMeasurement measurement in measurements)
            {
                switch (measurement.Type)
                {
                    case "StartX":
                    case "EndX":
                        break;

                    case "StartY":
                    case "EndY":
                        if (!string.IsNullOrEmpty(measurement.Name))
                            sb.AppendLine(measurement.ToString());
                        break;

                    default:
                        sb.AppendLine(measurement.ToString());
                        break;
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// This returns the position in pixel coordinates to anchor the top left corner of 
        /// the text.  For this Annotation_v3 we return the rightmost endpoint,
        /// or a point beside a nearly horizontal or vertical line.
        /// </summary>
        /// <returns></returns>
        public override PointF GetTextAnchor()
        {
            // In mixed-unit mode, a near-horizontal span puts the text 5 pixels below the start at
            // the horizontal midpoint. A near-vertical span puts it 5 pixels right of the start at
            // the vertical midpoint, matching the snapped drawing. Otherwise the rightmost
            // endpoint is used, and EndPoint wins a tie.
            if (Calibration.UnitTypeX != Calibration.UnitTypeY)
            {
                bool heightSmall = (Math.Abs(this.EndPoint.Y - this.StartPoint.Y) < 5f);
                bool widthSmall = (Math.Abs(this.EndPoint.X - this.StartPoint.X) < 5f);

                if (heightSmall)
                    return new PointF(this.StartPoint.X + (this.EndPoint.X - this.StartPoint.X) / 2, this.StartPoint.Y + 5f);
                else if (widthSmall)
                    return new PointF(this.StartPoint.X + 5f, this.StartPoint.Y + (this.EndPoint.Y - this.StartPoint.Y) / 2);
                else
                    return (this.StartPoint.X > this.EndPoint.X ? this.StartPoint : this.EndPoint);
            }
            else
                return (this.StartPoint.X > this.EndPoint.X ? this.StartPoint : this.EndPoint);
        }

        /// <summary>
        /// Return a new Annotation that has the same properties as this one.
        /// </summary>
        /// <returns></returns>
        protected override Annotation CreateClone()
        {
            // Returns a new empty instance of this type; no points or cached measurements are
            // carried over by this method.
            return new AnnotationMeasureLength();
        }
    }
}
