/*
 * Measures a volume on an image in two drawing phases. The user first outlines a closed polygon,
 * then draws an axis across it, and each LastPoint call ends one phase. Once the axis is complete,
 * CalculateSlices cuts the polygon with segments at 20 fractions along the axis and caches them in
 * _slices, which both drawing and measuring reuse. GetMeasurements treats each segment as the
 * diameter of a disc one twentieth of the axis length thick and sums the discs into millilitres.
 * Graphics and text are stored only after both phases are finished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Libraries.Dicom {
    /// <summary>
    /// Polygon annotation extended with an axis. The XmlType name is what the serializer writes for
    /// this class, so changing it affects how previously saved annotations are read.
    /// </summary>
    [XmlType(TypeName = "SerializedAnnotationMeasureVolume")]
    public class AnnotationMeasureVolume: AnnotationPolygon, IAnnotationText {

        /// <summary>
        /// Ends of the axis drawn after the polygon. They stay null until AddPoint reaches the axis
        /// phase, and Undo resets both together.
        /// </summary>
        public PointF? AxisStartPoint, AxisEndPoint;
        /// <summary>
        /// Phase flags: the first LastPoint sets PolygonComplete and the next sets AxisComplete.
        /// AddPoint, drawing and Undo all branch on them.
        /// </summary>
        public bool AxisComplete, PolygonComplete;

        /// <summary>
        /// Nothing is stored until both phases are done. The path then carries polygon, axis and
        /// slice figures, and the text is stored without a link to its anchor.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore) {
            if (IsFinished()) {
                annotationStore.StorePath(GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText { Text = GetText(), AnchorPoint = GetTextAnchor(), LinkAnchorPointAndText = false });
            }
        }

        /// <summary>
        /// Copies only the axis and phase state; the slice cache starts null, so the clone builds
        /// its own slices on first use.
        /// </summary>
        protected override Annotation CreateClone() {
            return new AnnotationMeasureVolume {
                AxisStartPoint = AxisStartPoint,
                AxisEndPoint = AxisEndPoint,
                AxisComplete = AxisComplete,
                PolygonComplete = PolygonComplete
            };
        }

        /// <summary>
        /// Routes the point by phase. Before the polygon closes it extends the outline; afterwards
        /// the first point fixes the axis start and every later point overwrites the axis end, so
        /// drags through the pen base move the end.
        /// </summary>
        public override void AddPoint(PointF newPt) {
            if (!PolygonComplete) {
                base.AddPoint(newPt);
            } else if (!AxisStartPoint.HasValue) {
                AxisStartPoint = newPt;
            } else {
                AxisEndPoint = newPt;
            }
            // The unit check runs after the point is stored, so with any unit other than
            // centimetres or millimetres on either axis, every added point is recorded and then
            // throws.
            if (Calibration.UnitTypeX != UnitType.Centimeters && Calibration.UnitTypeX != UnitType.Millimeters || Calibration.UnitTypeY != UnitType.Centimeters && Calibration.UnitTypeY != UnitType.Millimeters) {
                throw new InvalidOperationException(string.Format("Unable to measure volume when units do not measure distance. Units X: {0} Units Y: {1}", UnitTypeNames.GetName(Calibration.UnitTypeX), UnitTypeNames.GetName(Calibration.UnitTypeY)));
            }
        }

        /// <summary>
        /// base.LastPoint sends the point through AddPoint above, so it lands in the current phase
        /// before that phase is marked complete.
        /// </summary>
        public override void LastPoint(PointF newPt) {
            base.LastPoint(newPt);
            if (!PolygonComplete) {
                PolygonComplete = true;
            } else {
                AxisComplete = true;
            }
        }

        /// <summary>
        /// Finished also requires the axis phase to be closed.
        /// </summary>
        public override bool IsFinished() {
            return base.IsFinished() && AxisComplete;
        }

        /// <summary>
        /// Requires more than two polygon points (from the polygon base) and both axis ends,
        /// whether or not the axis is complete.
        /// </summary>
        public override bool IsValid() {
            return base.IsValid() && (AxisStartPoint.HasValue && AxisEndPoint.HasValue);
        }

        public override bool CanUndo() {
            return true;
        }

        /// <summary>
        /// Steps back one phase at a time. A completed axis is removed without touching the
        /// polygon; a closed polygon loses all its points and reopens before the base undo runs.
        /// </summary>
        public override bool Undo() {
            if (AxisComplete) {
                AxisEndPoint = AxisStartPoint =  null;
                AxisComplete = false;
                return true;
            } else if (PolygonComplete) {
                Points.Clear();
                PolygonComplete = false;
            }
            return base.Undo();
        }

        /// <summary>
        /// Before the polygon closes, the outline is an open polyline of two or more points.
        /// Afterwards the axis and, once it is complete, the slice segments are added as separate
        /// figures so they are not joined to the outline.
        /// </summary>
        protected override GraphicsPath GetDrawingPath() {
            GraphicsPath path = new GraphicsPath();
            if (PolygonComplete) {
                path.AddPolygon(Points.ToArray());
                if (AxisStartPoint.HasValue && AxisEndPoint.HasValue) {
                    path.StartFigure();
                    path.AddLine(AxisStartPoint.Value, AxisEndPoint.Value);
                    if (AxisComplete) {
                        // Slices are built on the first draw or measurement and reused afterwards.
                        if (_slices == null) {
                            CalculateSlices();
                        }
                        foreach (var line in _slices) {
                            path.StartFigure();
                            path.AddLine(line.Start, line.End);
                        }
                    }
                }
            } else if (Points.Count > 1) {
                path.AddLines(Points.ToArray());
            }
            return path;
        }

        /// <summary>
        /// For each axis fraction, walks samples one unit apart outward from the axis point, first
        /// one way and then the other. It records where each walk enters and leaves the polygon
        /// region, then pairs consecutive recorded points into slice segments.
        /// </summary>
        private void CalculateSlices() {
            var polygonPath = new GraphicsPath();
            polygonPath.AddPolygon(Points.ToArray());
            Region polygonRegion = new Region(polygonPath);
            _slices = new List<CrossSectionLine>();
            double azimuth = GetAnglePiMax(AxisStartPoint.Value, AxisEndPoint.Value, _image);
            double sin = Math.Sin(azimuth);
            double cos = Math.Cos(azimuth);
            // Fractions 0.0478, 0.0956 and so on up to 20 × 0.0478 = 0.956 pass the < 1 test. The
            // 21st reaches about 1.004 and stops the loop, giving the 20 positions that
            // GetMeasurements divides the axis length by.
            const float increment = 0.0478f;
            float length = 0;
            while ((length += increment) < 1) {
                var sliceMidPoint = Annotation.Midpoint(AxisStartPoint.Value, AxisEndPoint.Value, length);
                
                // Each walk stops once a sample falls outside the polygon bounds grown by one unit
                // on every side.
                var polygonRectangle = polygonPath.GetBounds();
                polygonRectangle.Inflate(1, 1);

                double step = 1.0;
                var linePoints = new List<PointF>();
                // When the axis point lies inside the polygon, the walk starts inside, so the
                // first exit it finds closes a span running through the axis point.
                var currentPoint = polygonRegion.IsVisible(sliceMidPoint) ? (PointF?) sliceMidPoint : null;
                PointF? currentPrev = null;
                PointF? currentNext = null;
                if (currentPoint.HasValue) {
                    currentPrev = new PointF(sliceMidPoint.X - (float)((step - 1) * sin), sliceMidPoint.Y +(float)((step - 1) * cos));
                    currentNext = new PointF(sliceMidPoint.X - (float)((step + 1) * sin), sliceMidPoint.Y + (float)((step + 1) * cos));
                }
                PointF calcPt;
                do {
                    float dX = (float)(-step * sin);
                    float dY = (float)(step * cos);
                    calcPt = new PointF(sliceMidPoint.X + dX, sliceMidPoint.Y + dY);
                    var prev = new PointF(sliceMidPoint.X - (float)((step - 1) * sin), sliceMidPoint.Y +(float)((step - 1) * cos));
                    var next = new PointF(sliceMidPoint.X - (float)((step + 1) * sin), sliceMidPoint.Y + (float)((step + 1) * cos));
                    // A crossing is kept only if a neighbour one step before or after is also
                    // inside. A run of a single inside sample fails this at both entry and exit,
                    // so it is dropped at both ends together.
                    if (polygonRegion.IsVisible(calcPt)) {
                        if (!currentPoint.HasValue) {
                            if (polygonRegion.IsVisible(prev) || polygonRegion.IsVisible(next)) {
                                // Insertion at the front orders this direction's points from
                                // farthest to nearest the axis point.
                                linePoints.Insert(0, calcPt);
                            }
                        } 
                        currentPoint = calcPt;
                        currentPrev = prev;
                        currentNext = next;
                    } else {
                        if (currentPoint.HasValue) {
                            if (polygonRegion.IsVisible(currentPrev.Value) || polygonRegion.IsVisible(currentNext.Value)) {
                                linePoints.Insert(0, currentPoint.Value);
                            }
                        }
                        currentPoint = null;
                        currentNext = null;
                        currentPrev = null;
                    }
                    step += 1;
                } while (polygonRectangle.Contains(calcPt));

                // Second walk runs from the same axis point in the opposite direction, with the
                // same entry and exit rules.
                step = 1.0;
                currentPoint = polygonRegion.IsVisible(sliceMidPoint) ? (PointF?) sliceMidPoint : null;
                currentNext = null;
                currentPrev = null;
                if (currentPoint.HasValue) {
                    currentPrev = new PointF(sliceMidPoint.X + (float)((step - 1) * sin), sliceMidPoint.Y - (float)((step - 1) * cos));
                    currentNext = new PointF(sliceMidPoint.X + (float)((step + 1) * sin), sliceMidPoint.Y - (float)((step + 1) * cos));
                }
                PointF pos;
                do {
                    float dX = (float)(-step * sin);
                    float dY = (float)(step * cos);
                    pos = new PointF(sliceMidPoint.X - dX, sliceMidPoint.Y - dY);
                    var prev = new PointF(sliceMidPoint.X + (float)((step - 1) * sin), sliceMidPoint.Y - (float)((step - 1) * cos));
                    var next = new PointF(sliceMidPoint.X + (float)((step + 1) * sin), sliceMidPoint.Y - (float)((step + 1) * cos));
                    if (polygonRegion.IsVisible(pos)) {
                        if (!currentPoint.HasValue) {
                            if (polygonRegion.IsVisible(prev) || polygonRegion.IsVisible(next)) {
                                // Appending continues the order outward on this side, so the whole
                                // list runs along the cut from one side to the other.
                                linePoints.Add(pos);
                            }
                        } 
                        currentPoint = pos;
                        currentPrev = prev;
                        currentNext = next;
                    } else {
                        if (currentPoint.HasValue) {
                            if (polygonRegion.IsVisible(currentPrev.Value) || polygonRegion.IsVisible(currentNext.Value)) {
                                linePoints.Add(currentPoint.Value);
                            }
                        }
                        currentPoint = null;
                        currentNext = null;
                        currentPrev = null;
                    }
                    step += 1;
                } while (polygonRectangle.Contains(pos));
                // Consecutive points become start and end. With the axis point inside, the nearest
                // point of each walk bounds the span that crosses the axis.
                for (int i = 0; i < linePoints.Count; i += 2) {
                    _slices.Add(new CrossSectionLine { Start = linePoints[i], End = linePoints[i + 1] });
                }
            }
        }

        /// <summary>
        /// The volume is added only when Complete is set; slices are computed here if drawing has
        /// not done it yet.
        /// </summary>
        protected override FindingMeasurement[] GetMeasurements() {
            var foundMeasurements = new List<FindingMeasurement>(base.GetMeasurements());
            if (Complete) {
                if (_slices == null) {
                    CalculateSlices();
                }
                var calibration = Calibration;
                double axisDistance = Annotation.CalculateDistance(AxisStartPoint.Value, AxisEndPoint.Value, calibration.UnitDeltaX, calibration.UnitDeltaY);
                double volume = 0;
                // Slab thickness is one twentieth of the calibrated axis length, matching the 20
                // slice positions.
                double step = axisDistance / 20;
                foreach (CrossSectionLine slice in _slices) {
                    // Each segment is taken as a disc diameter. Example: a 10 cm axis gives step
                    // 0.5 cm, and a 4 cm segment gives radius 2, adding pi × 4 × 0.5 ≈ 6.28.
                    double radius = Annotation.CalculateDistance(slice.Start, slice.End, calibration.UnitDeltaX, calibration.UnitDeltaY) / 2;
                    double sliceVolume = Math.PI * (radius * radius) * step;
                    volume += sliceVolume;
                }
                // Millimetre lengths yield cubic millimetres, which are divided by 1000 to give
                // millilitres; centimetre lengths already give cubic centimetres, which equal
                // millilitres. Only the Y unit decides this.
                if (Calibration.UnitTypeY == UnitType.Millimeters) {
                    volume /= 1000;
                }
                foundMeasurements.Add(new FindingMeasurement {
                    Type = "Volume",
                    Value = volume,
                    UnitType = UnitTypeNames.GetName(UnitType.Milliliters),
                });
            }
            return foundMeasurements.ToArray();
        }

        /// <summary>
        /// Writes one line per measurement, with the base class measurements ahead of the volume.
        /// </summary>
        public override string GetText() {
            var text = new StringBuilder();
            foreach (FindingMeasurement measurement in GetMeasurements()) {
                text.AppendLine(measurement.ToString());
            }
            return text.ToString();
        }

        /// <summary>
        /// Once the annotation is valid, the text sits at the top-right corner of the polygon
        /// points' bounding box.
        /// </summary>
        public override PointF GetTextAnchor() {
            if (IsValid()) {
                var polygonPath = new GraphicsPath();
                polygonPath.AddLines(Points.ToArray());
                var rect = polygonPath.GetBounds();
                return new PointF(rect.Right, rect.Top);
            }
            return base.GetTextAnchor();
        }

        /// <summary>
        /// One slice segment, in image coordinates.
        /// </summary>
        private struct CrossSectionLine {
            public PointF Start, End;
        }

        /// <summary>
        /// Slice cache; it stays null until CalculateSlices runs.
        /// </summary>
        private List<CrossSectionLine> _slices;
    }
}
