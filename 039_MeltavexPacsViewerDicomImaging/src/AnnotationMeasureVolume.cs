/*
 * Measures a volume in two phases: the user first traces a closed outline, then draws an axis line
 * across it, and both phases use the same AddPoint and LastPoint calls, kept apart by the
 * PolygonComplete and AxisComplete flags. Once the axis is finished, the outline is cut into
 * chords, called spines, at evenly spaced anchors along the axis. Each spine is found by walking
 * across the outline's region from its anchor. GetMeasurements treats each spine as the diameter
 * of a circular disc one twentieth of the axis length thick and sums the discs into milliliters.
 * The spines are computed lazily and cached, and they are drawn, saved and reported together with
 * the outline and the axis.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;

    [XmlType("SerializedAnnotationMeasureVolume")]
    public class AnnotationMeasureVolume : AnnotationPolygon, IAnnotationText
    {
        /// <summary>
        /// First axis point, set by the first AddPoint after the outline is closed and cleared
        /// again by Undo.
        /// </summary>
        public PointF? AxisStartPoint;

        /// <summary>
        /// Second axis point; each later AddPoint once the start exists overwrites it, so the last
        /// point given wins.
        /// </summary>
        public PointF? AxisEndPoint;

        /// <summary>
        /// Set by the second LastPoint call; IsFinished, the spine drawing and Undo all depend on
        /// it.
        /// </summary>
        public bool AxisComplete;

        /* ConstructDrawingPath adds the polygon only when this is true. */
        public bool PolygonComplete;

        /// <summary>
        /// Chord segments across the outline, built by CalculateSpines on first use and reused
        /// afterwards; null until then.
        /// </summary>
        private List<LineF> Spines;

        /// <summary>
        /// Writes nothing until the axis is finished, then stores the full path (outline, axis and
        /// spines) and the measurement text at the top-right anchor, with the text not linked to
        /// the anchor.
        /// </summary>
        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (this.IsFinished())
            {
                annotationStore.StorePath(this.GetDrawingPath(), false);
                annotationStore.StoreText(new SimpleText
                {
                    Text = this.GetText(),
                    AnchorPoint = this.GetTextAnchor(),
                    LinkAnchorPointAndText = false,
                });
            }
        }

        /// <summary>
        /// Copies the axis points and phase flags; Spines stays null, so the copy rebuilds its
        /// chords when it is first drawn or measured.
        /// </summary>
        protected override Annotation CreateClone()
        {
            return new AnnotationMeasureVolume
            {
                AxisStartPoint = this.AxisStartPoint,
                AxisEndPoint = this.AxisEndPoint,
                AxisComplete = this.AxisComplete,
                PolygonComplete = this.PolygonComplete,
            };
        }

        /// <summary>
        /// Routes each point by phase: points go to the polygon until it is closed, then the first
        /// point becomes the axis start and every later one replaces the axis end.
        /// AnnotationPen.LastPoint also calls AddPoint, so a point passed to LastPoint takes the
        /// same route.
        /// </summary>
        public override void AddPoint(PointF newPt)
        {
            if (!this.PolygonComplete)
            {
                base.AddPoint(newPt);
            }
            else if (!this.AxisStartPoint.HasValue)
            {
                this.AxisStartPoint = newPt;
            }
            else
            {
                this.AxisEndPoint = newPt;
            }

            // Volume needs a physical length on both axes, so each unit type must be centimeters
            // or millimeters, or the call throws; the check runs after the point has been
            // recorded.
            if (this.Calibration.UnitTypeX != UnitType.Centimeters && this.Calibration.UnitTypeX != UnitType.Millimeters ||
                this.Calibration.UnitTypeY != UnitType.Centimeters && this.Calibration.UnitTypeY != UnitType.Millimeters)
            {
                throw new InvalidOperationException(String.Format("Unable to measure volume when units do not measure distance. Units X: {0} Units Y: {1}", UnitTypeNames.GetName(this.Calibration.UnitTypeX), UnitTypeNames.GetName(this.Calibration.UnitTypeY)));
            }
        }

        /// <summary>
        /// The first call closes the outline and the second finishes the axis; base.LastPoint runs
        /// first, so the final point is routed by AddPoint under the phase that is still open.
        /// </summary>
        public override void LastPoint(PointF newPt)
        {
            base.LastPoint(newPt);
            if (!this.PolygonComplete)
            {
                this.PolygonComplete = true;
            }
            else
            {
                this.AxisComplete = true;
            }
        }

        /// <summary>
        /// Finished only when the base reports finished and the axis has been completed.
        /// </summary>
        public override bool IsFinished()
        {
            return base.IsFinished() && this.AxisComplete;
        }

        /// <summary>
        /// Valid once the polygon rule of more than two points holds and both axis ends exist, even
        /// if the axis is not yet marked complete.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && this.AxisStartPoint.HasValue && this.AxisEndPoint.HasValue;
        }

        public override bool CanUndo()
        {
            return true;
        }

        /// <summary>
        /// Steps back one phase per call: a finished axis is cleared on its own and returns true.
        /// Otherwise a closed outline loses all its points and reopens before the base undo runs on
        /// the emptied list. With an open outline only the base undo applies.
        /// </summary>
        public override bool Undo()
        {
            if (this.AxisComplete)
            {
                this.AxisStartPoint = this.AxisEndPoint = null;
                this.AxisComplete = false;
                return true;
            }
            else if (this.PolygonComplete)
            {
                this.Points.Clear();
                this.PolygonComplete = false;
            }

            return base.Undo();
        }

        #region Private

        /// <summary>
        /// Before the outline is closed, only an open polyline is drawn, and only from two points
        /// up.
        /// </summary>
        protected override GraphicsPath ConstructDrawingPath()
        {
            var path = new GraphicsPath();
            if (this.PolygonComplete)
            {
                path.AddPolygon(this.Points.ToArray());
                if (this.AxisStartPoint.HasValue && this.AxisEndPoint.HasValue)
                {
                    // StartFigure keeps the axis, and later each spine, from being joined to the
                    // last outline vertex.
                    path.StartFigure();
                    path.AddLine(this.AxisStartPoint.Value, this.AxisEndPoint.Value);

                    // Spines appear only after the axis is finished, since they are computed from
                    // both of its ends.
                    if (this.AxisComplete)
                    {
                        if (this.Spines == null)
                        {
                            this.CalculateSpines();
                        }

                        foreach (var spine in this.Spines)
                        {
                            path.StartFigure();
                            path.AddLine(spine.Point1, spine.Point2);
                        }
                    }
                }
            }
            else if (this.Points.Count > 1)
            {
                path.AddLines(Points.ToArray());
            }

            return path;
        }

        /// <summary>
        /// Endpoints of one spine, in the order the crossing walk recorded them.
        /// </summary>
        private struct LineF
        {
            public PointF Point1;
            public PointF Point2;
        }

        /// <summary>
        /// For each anchor along the axis, walks outward in unit steps, first along (-sin, cos) and
        /// then the opposite way, and records where the walk enters or leaves the outline's region;
        /// consecutive recorded points are then paired into spines.
        /// </summary>
        private void CalculateSpines()
        {
            var path = new GraphicsPath();
            path.AddPolygon(this.Points.ToArray());

            var region = new Region(path);
            this.Spines = new List<LineF>();

            // Angle from GetAnglePiMax for the axis on this image; its sine and cosine give the
            // unit step vector used by both walks.
            double angle = GetAnglePiMax(this.AxisStartPoint.Value, this.AxisEndPoint.Value, this._image);
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);

            // t advances before each test, so the anchors sit at t = 0.0478, 0.0956 … 0.956; a
            // 21st step would reach 1.0038, so exactly 20 anchors are used and neither axis end is
            // one of them, matching height / 20 in GetMeasurements.
            const float SegmentSize = 0.0478f;
            float t = 0;

            var bounds = path.GetBounds();
            // Inflating by one pixel lets the walks step just past the outline's edge before the
            // loop stops.
            bounds.Inflate(1, 1);
            while ((t += SegmentSize) < 1)
            {
                PointF anchorPoint = Annotation.Midpoint(this.AxisStartPoint.Value, this.AxisEndPoint.Value, t);
                var spinePoints = new List<PointF>();

                // previous holds the last inside point of the walk, or null while outside; an
                // anchor inside the outline counts as already inside, so no entry is recorded at
                // the anchor itself.
                PointF? previous = region.IsVisible(anchorPoint) ? (PointF?)anchorPoint : null;
                double t1 = 1;

                // Neighbours one step behind and one step ahead of the walk point; a crossing is
                // kept only if one of them is inside, which drops isolated one-step touches of the
                // region.
                PointF previousPath = new PointF(
                    anchorPoint.X - (float)((t1 - 1) * sin), 
                    anchorPoint.Y + (float)((t1 - 1) * cos));
                PointF nextPath = new PointF(
                    anchorPoint.X - (float)((t1 + 1) * sin),
                    anchorPoint.Y + (float)((t1 + 1) * cos));
                PointF? previousPathPoint = null;
                PointF? nextPathPoint = null;
                if (previous != null)
                {
                    previousPathPoint = previousPath;
                    nextPathPoint = nextPath;
                }
                 
                #region Lower half spine
                // Lower walk: crossings are inserted at the front, so this half ends up ordered
                // from the far end inward toward the anchor.
                PointF location1;
                do
                {
                    float dx1 = -(float)((t1) * sin);
                    float dy1 = (float)((t1) * cos);

                    location1 = new PointF(
                        anchorPoint.X + dx1,
                        anchorPoint.Y + dy1);

                    previousPath = new PointF(
                        anchorPoint.X - (float)((t1 - 1) * sin),
                        anchorPoint.Y + (float)((t1 - 1) * cos));
                    nextPath = new PointF(
                        anchorPoint.X - (float)((t1 + 1) * sin),
                        anchorPoint.Y + (float)((t1 + 1) * cos));

                    // Outside-to-inside step: the new inside point is recorded as an edge if a
                    // neighbour is also inside.
                    if (region.IsVisible(location1))
                    {
                        if (!previous.HasValue)
                        {
                            if (region.IsVisible(previousPath) || region.IsVisible(nextPath))
                                spinePoints.Insert(0, location1);
                        }

                        previous = location1;
                        previousPathPoint = previousPath;
                        nextPathPoint = nextPath;
                    }
                    else
                    {
                        // Not visible.
                        if (previous.HasValue)
                        {
                            // Inside-to-outside step: the last inside point is recorded as the
                            // edge, tested with the neighbours saved when that point was visited.
                            if (region.IsVisible(previousPathPoint.Value) || region.IsVisible(nextPathPoint.Value))
                                spinePoints.Insert(0, previous.Value);
                        }

                        previous = null;
                        previousPathPoint = null;
                        nextPathPoint = null;
                    }

                    t1++;
                }
                while (bounds.Contains(location1));

                #endregion

                // The upper walk mirrors the lower one in the opposite direction and appends, so
                // the list runs from the lower far end through the anchor to the upper far end.
                double t2 = 1;

                if (region.IsVisible(anchorPoint)) previous = anchorPoint; else previous = null;
                previousPath = new PointF(
                    anchorPoint.X + (float)((t2 - 1) * sin),
                    anchorPoint.Y - (float)((t2 - 1) * cos));
                nextPath = new PointF(
                    anchorPoint.X + (float)((t2 + 1) * sin),
                    anchorPoint.Y - (float)((t2 + 1) * cos));
                previousPathPoint = null;
                nextPathPoint = null;
                if (previous != null)
                {
                    previousPathPoint = previousPath;
                    nextPathPoint = nextPath;
                }

                #region Upper half spine
                PointF location2;
                do
                {
                    float dx2 = -(float)((t2) * sin);
                    float dy2 = (float)((t2) * cos);

                    location2 = new PointF(
                        anchorPoint.X - dx2,
                        anchorPoint.Y - dy2);

                    previousPath = new PointF(
                        anchorPoint.X + (float)((t2 - 1) * sin),
                        anchorPoint.Y - (float)((t2 - 1) * cos));
                    nextPath = new PointF(
                        anchorPoint.X + (float)((t2 + 1) * sin),
                        anchorPoint.Y - (float)((t2 + 1) * cos));

                    if (region.IsVisible(location2))
                    {
                        if (!previous.HasValue)
                        {
                            if (region.IsVisible(previousPath) || region.IsVisible(nextPath))
                                spinePoints.Add(location2);
                        }

                        previous = location2;
                        previousPathPoint = previousPath;
                        nextPathPoint = nextPath;
                    }
                    else
                    {
                        // Not visible.
                        if (previous.HasValue)
                        {
                            if (region.IsVisible(previousPathPoint.Value) || region.IsVisible(nextPathPoint.Value))
                                spinePoints.Add(previous.Value);
                        }

                        previous = null;
                        previousPathPoint = null;
                        nextPathPoint = null;
                    }

                    t2++;
                }
                while (bounds.Contains(location2));
                #endregion

                // Pairs consecutive points into spines; for example, a convex outline around the
                // anchor yields [lower edge, upper edge] and so one spine.
                for (int i = 0; i < spinePoints.Count; i += 2)
                    this.Spines.Add(new LineF
                    {
                        Point1 = spinePoints[i],
                        Point2 = spinePoints[i + 1],
                    });
            }
        }

        /// <summary>
        /// Adds a Volume entry to the base measurements once Complete is set. Example: a 40 mm axis
        /// gives 2 mm discs; a 10 mm spine has radius 5 and area about 78.54 mm², so it adds about
        /// 157.08 mm³.
        /// </summary>
        protected override FindingMeasurement[] GetMeasurements()
        {
            var measurements = new List<FindingMeasurement>(base.GetMeasurements());

            if (this.Complete)
            {
                if (this.Spines == null)
                {
                    this.CalculateSpines();
                }

                RegionalCalibration calibration = Calibration;

                // The axis height and each spine diameter are scaled by the calibration's
                // per-pixel X and Y deltas through CalculateDistance.
                double height = CalculateDistance(this.AxisStartPoint.Value, this.AxisEndPoint.Value, calibration.UnitDeltaX, calibration.UnitDeltaY);
                double volume = 0;
                double delta = height / 20;

                foreach (var spine in this.Spines)
                {
                    double diameter = CalculateDistance(spine.Point1, spine.Point2, calibration.UnitDeltaX, calibration.UnitDeltaY);
                    double radius = diameter / 2;

                    double circle = Math.PI * radius * radius;
                    double segment = circle * delta;

                    volume += segment;
                }

                // Only the Y unit is checked: millimeter results are cubic millimeters and are
                // divided by 1000, so 157.08 becomes 0.157 mL, while centimeter results are
                // already cubic centimeters, which equal milliliters.
                if (Calibration.UnitTypeY == UnitType.Millimeters)
                {
                    volume /= 1000;
                }

                measurements.Add(new FindingMeasurement
                {
                    Type = "Volume",
                    Value = volume,
                    UnitType = UnitTypeNames.GetName(UnitType.Milliliters),
                });
            }

            return measurements.ToArray();
        }

        /// <summary>
        /// One line per measurement, base ones included, in the order GetMeasurements returns them.
        /// </summary>
        public override string GetText()
        {
            var builder = new StringBuilder();
            foreach (var measurement in this.GetMeasurements())
            {
                builder.AppendLine(measurement.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Anchors the text at the top-right corner of the outline points' bounding box once the
        /// annotation is valid.
        /// </summary>
        public override PointF GetTextAnchor()
        {
            if (this.IsValid())
            {
                var path = new GraphicsPath();
                path.AddLines(Points.ToArray());

                RectangleF bounds = path.GetBounds();
                return new PointF(bounds.Right, bounds.Top);
            }
            else
            {
                return base.GetTextAnchor();
            }
        }

        #endregion
    }
}
