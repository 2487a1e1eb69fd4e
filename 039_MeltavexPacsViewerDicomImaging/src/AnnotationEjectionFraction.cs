/*
 * Ejection-fraction annotation drawn in two stages. The first gesture traces a muscle polygon, and
 * every later gesture shapes the inherited circle, which finishes the annotation. Once complete,
 * it scans the pixels inside its own drawing path to find minimum and maximum values and a middle
 * threshold. Pixels that pass ValueFilter become the cached ventricle points, drawn as translucent
 * dots. Muscle points are the remaining inside pixels. Any threshold change clears both point
 * caches so the next read recomputes them, and AdjustThresholds notifies listeners through
 * ThresholdsChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public class AnnotationEjectionFraction : AnnotationCircle, IAnnotationROI, IAnnotationText {
        private List<PointF> _musclePoints = new List<PointF>();
        private List<PointF> _ventriclePoints = new List<PointF>();
        private List<PointF> _modifyPoints = new List<PointF>();
        private AnnotationPolygon _muscleRegion = new AnnotationPolygon();
        private bool _traceMuscle = true;

        private bool _useMinValueFilter;
        /// <summary>
        /// The extremes start as sentinels (float.MinValue for max, float.MaxValue for min),
        /// meaning not yet computed, so the getters fill them on first read.
        /// </summary>
        private float _maxValue, _minValue, _middleValue;
        private bool _finished = false;

        public AnnotationEjectionFraction() {
            MaxValue = float.MinValue;
            MinValue = float.MaxValue;
            MiddleValue = 0;
            MuscleColor = Color.Red;
            VentricleColor = Color.Green;
        }

        public Predicate<float> ValueFilter {
            get {
                // With min 0, middle 100 and max 200, the lower band keeps 0–100 and the upper
                // band keeps 100–200; a pixel of exactly 100 passes either band.
                return _useMinValueFilter
                           ? new Predicate<float>(pixelValue => (pixelValue >= MinValue) && (pixelValue <= MiddleValue))
                           : new Predicate<float>(pixelValue => (pixelValue >= MiddleValue) && (pixelValue <= MaxValue));
            }
        }

        [XmlIgnore]
        public List<PointF> MusclePoints {
            get {
                // The ventricle list is filled first because CalculateMusclePoints subtracts it
                // from the inside pixels.
                if (_ventriclePoints == null || _ventriclePoints.Count == 0)
                    _ventriclePoints = CalculateFilteredPoints();
                return CalculateMusclePoints();
            }
        }

        [XmlIgnore]
        public List<PointF> VentriclePoints {
            get {
                if (_ventriclePoints == null || _ventriclePoints.Count == 0)
                    _ventriclePoints = CalculateFilteredPoints();
                return _ventriclePoints;
            }
        }

        [XmlIgnore]
        public float MaxValue {
            get {
                if (_maxValue == float.MinValue)
                    CalculateFilterValues();
                return _maxValue;
            }
            set {
                _maxValue = value;
                // If the middle is now above the new max it is moved to the midpoint: with min 0,
                // middle 100 and max lowered to 80, the middle becomes 40.
                if (_middleValue > _maxValue)
                    _middleValue = (_minValue + _maxValue) / 2;
                _ventriclePoints.Clear();
                _musclePoints.Clear();
            }
        }

        [XmlIgnore]
        public float MiddleValue {
            get {
                return _middleValue;
            }
            set {
                _middleValue = value;
                // An out-of-range middle is recentred rather than clamped to the edge: with min 0
                // and max 200, setting 250 gives 100.
                if (_middleValue < _minValue || _middleValue > _maxValue)
                    _middleValue = (_minValue + _maxValue) / 2;
                _ventriclePoints.Clear();
                _musclePoints.Clear();
            }
        }

        [XmlIgnore]
        public float MinValue {
            get {
                if (_minValue == float.MaxValue)
                    CalculateFilterValues();
                return _minValue;
            }
            set {
                _minValue = value;
                if (_middleValue < _minValue)
                    _middleValue = (_minValue + _maxValue) / 2;
                _ventriclePoints.Clear();
                _musclePoints.Clear();
            }
        }

        [XmlIgnore]
        public Color MuscleColor { get; set; }

        [XmlIgnore]
        public Color VentricleColor { get; set; }

        public override string GetText() { return ""; }

        public event EventHandler ThresholdsChanged;

        public override bool IsFinished() { return _finished; }

        public override void AddPoint(PointF newPt) {
            // Until the first LastPoint, points build the muscle polygon; afterwards they go to
            // the inherited circle.
            if (_traceMuscle) {
                _muscleRegion.AddPoint(newPt);
            } else {
                base.AddPoint(newPt);
            }
        }

        public override void DragPoint(PointF newPt) {
            if (_traceMuscle) {
                _muscleRegion.DragPoint(newPt);
            } else {
                base.DragPoint(newPt);
            }
        }

        public override void LastPoint(PointF newPt) {
            if (_traceMuscle) {
                _muscleRegion.LastPoint(newPt);
            } else {
                base.LastPoint(newPt);
                _finished = true;
            }
            // Runs in both branches, so the first finished gesture always ends muscle tracing,
            // while _finished becomes true only after the circle's gesture.
            _traceMuscle = false;
        }

        public override RectangleF GetContainingRectFImageCoords() {
            return _traceMuscle ? _muscleRegion.GetContainingRectFImageCoords() : base.GetContainingRectFImageCoords();
        }

        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix) {
            if (!Complete) {
                _muscleRegion.DrawGraphicInternal(graphics, imageToClientMatrix);
                base.DrawGraphic(graphics, imageToClientMatrix);
            } else {
                if (MaxValue == float.MinValue)
                    CalculateFilterValues();

                // Forces the upper band, so the drawn ventricle points are the pixels from the
                // middle value up to the maximum.
                _useMinValueFilter = false;

                if (_ventriclePoints == null || _ventriclePoints.Count == 0)
                    _ventriclePoints = CalculateFilteredPoints();

                _muscleRegion.DrawGraphicInternal(graphics, imageToClientMatrix);
                // Each point is drawn with alpha 50 of the ventricle colour, mapped from image to
                // client coordinates.
                _ventriclePoints.ForEach(point => graphics.DrawPoint(new SolidBrush(Color.FromArgb(50, VentricleColor)), Annotation.TransformPoint(point, imageToClientMatrix)));
            }
        }

        public List<PointF> CalculateMusclePoints() {
            GraphicsPath gPath = GetDrawingPath();
            RectangleF bounds = gPath.GetBounds();
            bounds.Inflate(1, 1);
            Region region = new Region(gPath);

            List<PointF> calculatedPoints = new List<PointF>();

            // Scans whole pixels over bounds grown by one; the int casts truncate, so a Left of
            // 10.6 becomes 9.6 and then 9.
            for (int x = (int)bounds.Left; x < (int)bounds.Right; x++) {
                for (int y = (int)bounds.Top; y < (int)bounds.Bottom; y++) {
                    Point point = new Point(x, y);
                    // The Point is converted to PointF for the list lookup, which searches the
                    // whole ventricle list for each pixel.
                    if (region.IsVisible(point) && !_ventriclePoints.Contains(point)) {
                        calculatedPoints.Add(new PointF(x, y));
                    }
                }
            }
            return calculatedPoints;
        }

        public void CalculateFilterValues() {
            GraphicsPath gPath = GetDrawingPath();
            RectangleF bounds = gPath.GetBounds();
            bounds.Inflate(1, 1);
            Region region = new Region(gPath);

            byte[] pixels = _image.GetPixelData(_frameNumber).GetPixelDataBuffer(false);

            for (int x = (int)bounds.Left; x < (int)bounds.Right; x++) {
                for (int y = (int)bounds.Top; y < (int)bounds.Bottom; y++) {
                    Point point = new Point(x, y);
                    if (region.IsVisible(point)) {
                        float pixelValue = _image.GetPixelValue(pixels, x, y);
                        // Compares with the fields but assigns through the setters, so the caches
                        // are cleared along the way; because the comparisons start from the
                        // current values, a repeat call can only widen the range.
                        if (pixelValue > _maxValue)
                            MaxValue = pixelValue;
                        if (pixelValue < _minValue)
                            MinValue = pixelValue;
                    }
                }
            }
            // Pixels spanning 20 to 180 give a middle of 100.
            MiddleValue = (_maxValue + _minValue) / 2;
        }

        public void AdjustThresholds(Point deltas) {
            // X shifts the middle first and Y then shifts the minimum, whose setter recentres the
            // middle if it now lies below: with min 50, middle 100, max 200 and deltas (-10, 70),
            // the middle becomes 90, the min becomes 120, and the middle becomes 160.
            MiddleValue += deltas.X;
            MinValue += deltas.Y;
            if (ThresholdsChanged != null)
                ThresholdsChanged(this, EventArgs.Empty);
        }

        protected List<PointF> CalculateFilteredPoints() {
            GraphicsPath gPath = GetDrawingPath();
            RectangleF bounds = gPath.GetBounds();
            bounds.Inflate(1, 1);
            Region region = new Region(gPath);

            List<PointF> calculatedPoints = new List<PointF>();
            byte[] pixels = _image.GetPixelData(_frameNumber).GetPixelDataBuffer(false);

            for (int x = (int)bounds.Left; x < (int)bounds.Right; x++) {
                for (int y = (int)bounds.Top; y < (int)bounds.Bottom; y++) {
                    Point point = new Point(x, y);
                    if (region.IsVisible(point)) {
                        float pixelValue = _image.GetPixelValue(pixels, x, y);
                        // Uses whichever band _useMinValueFilter selects at the time of the scan.
                        if (ValueFilter(pixelValue))
                            calculatedPoints.Add(new PointF(x, y));
                    }
                }
            }
            return calculatedPoints;
        }
    }
}
