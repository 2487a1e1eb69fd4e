/*
 * Implements a line measurement that derives findings from its start and end points and the image
 * calibration, renders them as text, and stores the path and text together. When the X and Y units
 * match it reports one calibrated length. When they differ (for example seconds against cm/s) it
 * snaps nearly axis-aligned lines when drawing and reports deltas and slope. For velocity axes it
 * adds pressure values from 4 times the squared velocity, and deceleration and half times for
 * lines whose end has larger X and Y than the start. GetMeasurements fills the Measurements cache,
 * which InvalidateRoi clears; GetText and SaveAnnotationToIOD read from it.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Meltavex.Common.DicomImaging.Interfaces;

    [XmlType("SerializedAnnotationMeasureLength")]
    public class AnnotationMeasureLength : AnnotationSpan, IAnnotationText 
    {
        /// <summary>
        /// Drawing and text placement treat a change of less than 5 units as axis-aligned, but
        /// GetMeasurements only reports a delta when the change is more than 5 units, so a change
        /// of exactly 5 counts as neither.
        /// </summary>
        private const int AxisThreshhold = 5; // any "line" within 5 pixels of an axis is treated as a horizontal or vertical line
        /// <summary>
        /// Cached result of GetMeasurements; it is null until first computed and is reused only
        /// while the annotation is Complete.
        /// </summary>
        private FindingMeasurement[] Measurements;

        #region IAnnotationText

        /// <summary>
        /// Writes nothing for an invalid annotation; otherwise it stores the drawing path first and
        /// then the measurement text at the text anchor, not linked to the graphic.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (this.IsValid()) 
            {
                annotationStore.StorePath(this.GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText
                                              {
                                                  Text = this.GetText(),
                                                  AnchorPoint = this.GetTextAnchor(),
                                                  LinkAnchorPointAndText = false
                                              });
            }
        }

        /// <summary>
        /// Returns an empty path when the annotation is invalid or has no calibration, so nothing
        /// is drawn or stored for it.
        /// </summary>
        protected override GraphicsPath ConstructDrawingPath()
        {
            var path = new GraphicsPath();
            
            var cal = this.Calibration;

            if (this.IsValid() && cal != null)
            {
                if (cal.UnitTypeX == cal.UnitTypeY)
                {
                    path.AddLine(this.StartPoint, this.EndPoint);
                }
                else
                {
                    // Both flags can be true for a very short line; the horizontal case is checked
                    // first and wins.
                    var horizontalLine = Math.Abs(this.EndPoint.Y - this.StartPoint.Y) < AxisThreshhold;
                    var verticalLine = Math.Abs(this.EndPoint.X - this.StartPoint.X) < AxisThreshhold;

                    if (horizontalLine) // Constant Y, Changing X
                    {
                        // Snaps the end onto the start's Y: start (10,20) and end (90,23) differ
                        // by 3 < 5 in Y, so the line is drawn to (90,20).
                        var actualEndPoint = new PointF(this.EndPoint.X, this.StartPoint.Y);
                        path.AddLine(this.StartPoint, actualEndPoint);
                    }
                    else if (verticalLine) // Constant X, Changing Y
                    {
                        var actualEndPoint = new PointF(this.StartPoint.X, this.EndPoint.Y);
                        path.AddLine(this.StartPoint, actualEndPoint);
                    }
                    else // Neither is Constant, Draw a normal line
                    {
                        path.AddLine(this.StartPoint, this.EndPoint);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Returns the set of <see cref="FindingMeasurement"/> objects.
        /// </summary>
        /// <returns>An <see cref="FindingMeasurement"/> for Length or DeltaX/DeltaY dependings on the Calibrations <see cref="UnitType"/></returns>
        protected override FindingMeasurement[] GetMeasurements()
        {
            var cal = this.Calibration;
            // A finished annotation reuses its cached array; an incomplete one is rebuilt on every
            // call while it is being drawn.
            if (this.Complete && this.Measurements != null) return this.Measurements;
            // Without calibration nothing is computed, and the cached array is returned as is,
            // null if it was never filled.
            if (cal == null) return this.Measurements;

            // Starts from the base class findings and appends this class's own findings to them.
            var list = new List<FindingMeasurement>(base.GetMeasurements());
            var unitX = cal.UnitTypeX;
            var unitY = cal.UnitTypeY;

            if (unitX == unitY)
            {
                list.Add(new FindingMeasurement
                             {
                                 Type = "Length",
                                 Value = this.Length,
                                 UnitType = UnitTypeNames.GetName(unitX)
                             });
            }
            else
            {
                // Each flag is set on its own, so a diagonal line reports both DeltaX and DeltaY,
                // and a line under the threshold on both axes reports neither.
                var isXLine = Math.Abs(this.EndPoint.X - this.StartPoint.X) > AxisThreshhold;
                var isYLine = Math.Abs(this.EndPoint.Y - this.StartPoint.Y) > AxisThreshhold;

                if (isXLine) // the y axis doesn't change
                {
                    list.Add(new FindingMeasurement
                    {
                        Type = "DeltaX",
                        Name = cal.UnitTypeX == UnitType.Seconds ? "T" : null,
                        Value = this.DeltaX,
                        UnitType = UnitTypeNames.GetName(unitX)
                    });
                }

                if (isYLine) // the x axis doesn't change
                {
                    list.Add(new FindingMeasurement
                    {
                        Type = "DeltaY",
                        Name = cal.UnitTypeY == UnitType.CentimetersPerSecond ? "dV" : null,
                        Value = this.DeltaY,
                        UnitType = UnitTypeNames.GetName(unitY)
                    });
                }

                if (unitY == UnitType.CentimetersPerSecond)
                {
                    // Converts pixel offset from the reference line to m/s and then to mmHg with
                    // 4·v². Example: UnitDeltaY 2, start 50 px and end 100 px from the reference
                    // give 1 and 2 m/s, then 4 and 16 mmHg, so PG is 12. Squaring drops the sign,
                    // and this block runs even when isYLine is false.
                    var realStartY = (this.StartPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y)) * cal.UnitDeltaY / 100.0F; // in m/s
                    var startY = (Math.Pow((realStartY), 2) * 4); // in mmHg
                    var realEndY = (this.EndPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y)) * cal.UnitDeltaY / 100.0F; // in m/s
                    var endY = (Math.Pow((realEndY), 2) * 4); // in mmHg

                    list.Add(new FindingMeasurement
                    {
                        Type = "DeltaY Derived",
                        Name = "PG",
                        Value = Math.Abs(endY - startY),
                        UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                    });

                    list.Add(new FindingMeasurement
                    {
                        Type = "StartY Derived",
                        Name = "Start P",
                        Value = startY,
                        UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                    });

                    list.Add(new FindingMeasurement
                    {
                        Type = "EndY Derived",
                        Name = "End P",
                        Value = endY,
                        UnitType = UnitTypeNames.GetName(UnitType.MillimetersOfMercury)
                    });
                }

                // Slope is only added when both axes change beyond the threshold, so its divisor
                // is a real delta.
                if (isXLine && isYLine)
                {
                    list.Add(new FindingMeasurement
                    {
                        Type = "Slope",
                        Name = "Slope",
                        Value = this.Slope,
                        UnitType = String.Format("{0}/{1}", UnitTypeNames.GetName(unitY), UnitTypeNames.GetName(unitX))
                    });
                }
            }


            // Positions are pixel offsets from the reference point, shifted by the calibration
            // bounds origin, times units per pixel. They are added for matching units too, but
            // GetText hides them unless they carry a name.
            if (cal.HasReferencePoint)
            {
                list.Add(new FindingMeasurement
                {
                    Type = "StartX",
                    Value = (this.StartPoint.X - (cal.ReferencePoint.X + cal.Bounds.X)) * cal.UnitDeltaX,
                    UnitType = UnitTypeNames.GetName(cal.UnitTypeX)
                });

                list.Add(new FindingMeasurement
                {
                    Type = "StartY",
                    Name = cal.UnitTypeY == UnitType.CentimetersPerSecond ? "Start V" : null,
                    Value = (this.StartPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y)) * cal.UnitDeltaY,
                    UnitType = UnitTypeNames.GetName(cal.UnitTypeY)
                });

                list.Add(new FindingMeasurement
                {
                    Type = "EndX",
                    Value = (this.EndPoint.X - (cal.ReferencePoint.X + cal.Bounds.X)) * cal.UnitDeltaX,
                    UnitType = UnitTypeNames.GetName(cal.UnitTypeX)
                });

                list.Add(new FindingMeasurement
                {
                    Type = "EndY",
                    Name = cal.UnitTypeY == UnitType.CentimetersPerSecond ? "End V" : null,
                    Value = (this.EndPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y)) * cal.UnitDeltaY,
                    UnitType = UnitTypeNames.GetName(cal.UnitTypeY)
                });
            }

            // Take decelleration time measurements

            if (this.StartPoint.X < this.EndPoint.X &&
                this.StartPoint.Y < this.EndPoint.Y &&
                cal.UnitTypeX == UnitType.Seconds &&
                cal.UnitTypeY == UnitType.CentimetersPerSecond)
            {
                // Moves both points into coordinates relative to the reference point, where y = 0
                // is the zero-velocity baseline.
                var startX = this.StartPoint.X - (cal.ReferencePoint.X + cal.Bounds.X);
                var startY = this.StartPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y);
                var endX = this.EndPoint.X - (cal.ReferencePoint.X + cal.Bounds.X);
                var endY = this.EndPoint.Y - (cal.ReferencePoint.Y + cal.Bounds.Y);

                var yDelta = startY - endY;
                var xDelta = startX - endX;

                // The strict X and Y comparisons above make both deltas nonzero, so neither this
                // division nor the one below divides by zero.
                var slope = yDelta / xDelta;

                var intersectY = startY - (startX * slope); // Find b in y = mx + b (b = y - mx)
                var xIntersectY = -(intersectY / slope); // Find x intercept, set y = 0, 0 = mx + b, so x is -b/m

                // DT is the X distance from the start point to where the extended line meets the
                // baseline. Example: relative start (10,-60), end (40,-30) give slope 1, b = -70,
                // intercept x = 70, so dt = 60 px; with UnitDeltaX 0.005 s that is 0.3 s, and PHT
                // = 0.29 × dt gives 0.087 s.
                var dt = xIntersectY - startX;
                var pht = 0.29f * dt;

                list.Add(new FindingMeasurement
                             {
                                 Type = "DT",
                                 Name = "DT",
                                 Value = dt * cal.UnitDeltaX,
                                 UnitType = UnitTypeNames.GetName(cal.UnitTypeX)
                             });

                list.Add(new FindingMeasurement
                {
                    Type = "PHT",
                    Name = "PHT",
                    Value = pht * cal.UnitDeltaX,
                    UnitType = UnitTypeNames.GetName(cal.UnitTypeX)
                });
            }

            // Stored so later calls on a completed annotation return this array until
            // InvalidateRoi clears it.
            this.Measurements = list.ToArray();
            return this.Measurements;
        }

        #endregion

        #region Options

        [XmlIgnore] 
        public double Length
        {
            // Calibrated distance between the two points as a magnitude; it reads Calibration
            // without a null check, unlike GetMeasurements.
            get { return Math.Abs(Annotation.CalculateDistance(this.StartPoint, this.EndPoint, this.Calibration.UnitDeltaX, this.Calibration.UnitDeltaY)); }
        }

        [XmlIgnore]
        public double DeltaX
        {
            // Magnitude of the X change in calibrated units.
            get { return Math.Abs(Annotation.CalculateDX(this.StartPoint, this.EndPoint, this.Calibration.UnitDeltaX)); }
        }

        [XmlIgnore]
        public double DeltaY
        {
            // Magnitude of the Y change in calibrated units.
            get { return Math.Abs(Annotation.CalculateDY(this.StartPoint, this.EndPoint, this.Calibration.UnitDeltaY)); }
        }

        [XmlIgnore]
        public double Slope
        {
            // Both deltas are magnitudes, so the slope is never negative; it is 0 instead of
            // dividing when either delta is zero.
            get
            {
                var dx = this.DeltaX;
                var dy = this.DeltaY;

                if (dx == 0 || dy == 0)
                {
                    return 0;
                }

                return dy / dx;
            }
        }

        [XmlIgnore]
        public bool DrawLength
        {
            get
            {
                // Inverse view of HideText; setting one sets the other.
                return !this.HideText;
            }

            set
            {
                this.HideText = !value;
            }
        }

        #endregion

        #region Overridden

        public override string GetText()
        {
            return this.GetText(null);
        }

        /// <summary>
        /// Builds one line per measurement. StartX and EndX are never shown. StartY and EndY appear
        /// only when named, which happens only on a cm/s Y axis ("Start V"/"End V").
        /// </summary>
        public string GetText(string format)
        {
            var sw = new StringBuilder();

            foreach (var meas in this.GetMeasurements())
            {
                switch (meas.Type)
                {
                    case "StartX":
                    case "EndX":
                        break;
                    case "StartY":
                    case "EndY":
                        if (!String.IsNullOrEmpty(meas.Name))
                        {
                            sw.AppendLine(meas.ToString(format));
                        }
                        break;
                    default:
                        sw.AppendLine(meas.ToString(format));
                        break;
                }
            }
            return sw.ToString();
        }

        public override PointF GetTextAnchor()
        {
            // With matching units the text goes at the point with the larger X; when both X values
            // are equal, EndPoint is used.
            if (this.Calibration.UnitTypeX == this.Calibration.UnitTypeY) // x and y units are the same
            {
                return (this.StartPoint.X > this.EndPoint.X) ? this.StartPoint : this.EndPoint; // Use furthest point
            }
            else
            {
                var horizontalLine = Math.Abs(this.EndPoint.Y - this.StartPoint.Y) < AxisThreshhold;
                var verticalLine = Math.Abs(this.EndPoint.X - this.StartPoint.X) < AxisThreshhold;

                if (horizontalLine) // Constant Y, Changing X
                {
                    // For a snapped horizontal line the text sits at the line's X midpoint, offset
                    // 5 units in Y from the start.
                    return new PointF(this.StartPoint.X + ((this.EndPoint.X - this.StartPoint.X)/2), this.StartPoint.Y + AxisThreshhold);
                }
                else if (verticalLine) // Constant X, Changing Y
                {
                    // For a snapped vertical line the text sits 5 units right of the start, at the
                    // line's Y midpoint.
                    return new PointF(this.StartPoint.X + AxisThreshhold, this.StartPoint.Y + ((this.EndPoint.Y - this.StartPoint.Y)/2));
                }
                else
                {
                    return (this.StartPoint.X > this.EndPoint.X) ? this.StartPoint : this.EndPoint; // Use furthest point
                }                
            }
        }

        protected override Annotation CreateClone()
        {
            // The new instance gets only DrawLength here, which carries HideText over through the
            // property.
            return new AnnotationMeasureLength
                        {
                            DrawLength = this.DrawLength
                        };
        }

        /// <summary>
        /// Returns a control point for each point.
        /// </summary>
        /// <inheritdoc/>
        protected override IEnumerable<AnnotationControlPoint> CreateControlPoints()
        {
            // Every point in Points gets its own control point.
            for (var i = 0; i < this.Points.Count; i++)
            {
                yield return new AnnotationControlPoint(this, this.Points, i, false);
            }
        }

        /// <summary>
        /// Overridden, so the link line is drawn between the intersections with both bounds.
        /// </summary>
        protected override void DrawTextToGraphicLink(RectangleF graphicBounds, RectangleF textBounds,
                                                      IGraphicsRenderer graphics)
        {
            var textInflated = textBounds;
            // Inflating the text bounds by 10 on each side means the link is drawn only when the
            // graphic is more than 10 units away from the text.
            textInflated.Inflate(10f, 10f);
            if (!graphicBounds.IntersectsWith(textInflated))
            {
                // Rectangles don't intersect, so draw a line between
                var graphicCenter = new PointF(graphicBounds.X + graphicBounds.Width / 2, graphicBounds.Y + graphicBounds.Height / 2);
                var textCenter = new PointF(textBounds.X + textBounds.Width / 2, textBounds.Y + textBounds.Height / 2);

                bool found1, found2;
                // Each point lies where the line between the two centres leaves its own rectangle,
                // so the link runs edge to edge and not centre to centre.
                PointF pointText = GetPointOfIntersection(textCenter, graphicCenter, textBounds, out found1);
                PointF pointGraphic = GetPointOfIntersection(graphicCenter, textCenter, graphicBounds, out found2);

                // Only draw if both intersection points were found
                if (found1 && found2)
                {
                    graphics.DrawLine(this.Pen, new PointF[] { pointText, pointGraphic });
                }
            }
        }

        public override void DragEdit(float dx, float dy)
        {
            base.DragEdit(dx, dy);

            // Moving the annotation makes its text visible again, even if it was hidden before.
            this.HideText = false;
        }

        internal override void InvalidateRoi()
        {
            base.InvalidateRoi();

            // Clearing the cache makes the next GetMeasurements call recompute, even for a
            // completed annotation.
            this.Measurements = null;
        }

        #endregion
    }
}
