/*
 * Keeps a lazily built outline path for a shape annotation and uses it for three things: drawing,
 * hit-testing and region-of-interest statistics. ConstructDrawingPath supplies the outline, which
 * is cached until any property change disposes it. DrawGraphic draws a transformed clone of the
 * cached path. HitTestGraphic builds its own widened copy of the path. The ROI methods pass the
 * path, and any excluded paths, to ROICalculation. The string properties expose the computed
 * statistics for XML, writing them only once they have been calculated.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using static Meltavex.Instrumentation.Logging;
using System;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public abstract class AnnotationDrawing : Annotation {
        private float _widenedRadius = -1;
        /// <summary>
        /// Both paths are in image coordinates and owned by this instance, which disposes them on
        /// invalidation; the widened path is built separately because Widen changes the path it is
        /// called on.
        /// </summary>
        private GraphicsPath _graphicsPath, _widenedPath;
        /// <summary>
        /// Must return a new path on every call, since one result becomes the drawing cache and
        /// another is widened in place for hit-testing.
        /// </summary>
        protected abstract GraphicsPath ConstructDrawingPath();

        protected override void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix) {
            GraphicsPath gPath = GetDrawingPath();
            if (gPath != null && gPath.PointCount > 0) {
                // Transform changes the path in place, so a clone is drawn and the cached path
                // stays in image coordinates for the next frame and for the ROI and hit-test code.
                using (GraphicsPath pathClone = (GraphicsPath)gPath.Clone()) {
                    pathClone.Transform(imageToClientMatrix);
                    graphics.DrawPath(Pen, pathClone);
                }
            }
        }
        
        /// <summary>
        /// Paths are dropped before the base call, so anything that call triggers and that reads
        /// GetDrawingPath rebuilds the path from the new property values.
        /// </summary>
        protected override void OnPropertyChanged(string name) {
            InvalidateGraphicsPaths();
            base.OnPropertyChanged(name);
        }

        private void InvalidateGraphicsPaths() {
            if (_graphicsPath != null) _graphicsPath.Dispose();
            _graphicsPath = null;
            InvalidateWidenedPath();
        }

        private void InvalidateWidenedPath() {
            if (_widenedPath != null) _widenedPath.Dispose();
            _widenedPath = null;
        }

        /// <summary>
        /// Returns the cached instance, which is disposed on the next property change, so callers
        /// should clone it rather than keep or dispose it.
        /// </summary>
        protected GraphicsPath GetDrawingPath() {
            if (_graphicsPath == null) {
                _graphicsPath = ConstructDrawingPath();
            }
            return _graphicsPath;
        }

        /// <summary>
        /// Defaults to the drawing outline; overrides can supply a different region for the
        /// statistics.
        /// </summary>
        public virtual GraphicsPath GetROIPath() {
            return GetDrawingPath();
        }

        /// <summary>
        /// For bounds (10, 20, 40, 60) the anchor is (10 + 40/2, 20 + 60/2) = (30, 50).
        /// </summary>
        public override PointF GetTextAnchor() {
            RectangleF aabb = GetContainingRectFImageCoords();
            //anchor at middle
            return new PointF(aabb.X + aabb.Width / 2, aabb.Y + aabb.Height / 2);
        }

        public override ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber) {
            // Only annotations that also implement IAnnotationROI hand over their region; any
            // other annotation computes with a null path.
            if (this is IAnnotationROI)
                return ROICalculation.Compute(GetROIPath(), image, frameNumber);
            return ROICalculation.Compute(null, image, frameNumber);
        }

        public override ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber) {
            return ROICalculation.ComputeForFlow(GetROIPath(), image, frameNumber);
        }

        public ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber) {
            return ROICalculation.ComputeForFlow(GetROIPath(), phaseImage, magnitudeImage, frameNumber);
        }

        public ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber,
            List<AnnotationDrawing> excludeAnnotations, bool phaseWeighted, Predicate<float> valueFilter) {
            GraphicsPath graphicsPath = GetROIPath();
            List<GraphicsPath> excludePaths = new List<GraphicsPath>();
            // A null or empty exclusion list yields an empty path list rather than null.
            if (excludeAnnotations != null && excludeAnnotations.Count > 0)
            {
                // Takes each excluded annotation's drawing path, not its GetROIPath result, and
                // passes the cached instances themselves.
                excludeAnnotations.ForEach(annotation => excludePaths.Add(annotation.GetDrawingPath()));
            }
            return ROICalculation.ComputeForFlow(graphicsPath, excludePaths, phaseImage, magnitudeImage, frameNumber, phaseWeighted, valueFilter);
        }

        /// <summary>
        /// Each statistic getter returns null until a calculation exists, and because IsNullable is
        /// false, XmlSerializer then omits the element, so statistics are written only once
        /// calculated.
        /// </summary>
        [XmlElement("roiAvg", IsNullable = false)]
        public string ROIAvg {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Average.ToString();
            }
            set {
                ROICalculation.Average = float.Parse(value);
            }
        }

        [XmlElement("roiAvgValid", IsNullable = false)]
        public virtual string ROIAvgValid {
            get {
                return null;
            }
            set {
                ROICalculation.Calculated = true;
            }
        }

        [XmlElement("roiStdDev", IsNullable = false)]
        public string ROIStdDev {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.StdDev.ToString();
            }
            set {
                ROICalculation.StdDev = float.Parse(value);
            }
        }

        [XmlElement("roiStdDevValid", IsNullable = false)]
        public virtual string ROIStdDevValid {
            get {
                return null;
            }
            set {
                ROICalculation.Calculated = true;
            }
        }

        [XmlElement("roiSum", IsNullable = false)]
        public string ROISum {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Sum.ToString();
            }
            set {
                ROICalculation.Sum = float.Parse(value);
            }
        }

        [XmlElement("roiMin", IsNullable = false)]
        public string ROIMin {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Min.ToString();
            }
            set {
                ROICalculation.Min = float.Parse(value);
            }
        }

        [XmlElement("roiMax", IsNullable = false)]
        public string ROIMax {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Max.ToString();
            }
            set {
                ROICalculation.Max = float.Parse(value);
            }
        }

        [XmlElement("roiMedian", IsNullable = false)]
        public string ROIMedian {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Median.ToString();
            }
            set {
                ROICalculation.Median = float.Parse(value);
            }
        }

        [XmlElement("roiCount", IsNullable = false)]
        public string ROICount {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Count.ToString();
            }
            set {
                ROICalculation.Count = int.Parse(value);
            }
        }

        [XmlElement("roiArea", IsNullable = false)]
        public string ROIArea {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Area.ToString();
            }
            set {
                ROICalculation.Area = float.Parse(value);
            }
        }

        [XmlElement("roiThickness", IsNullable = false)]
        public string ROIThickness {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return ROICalculation.Thickness.ToString();
            }
            set {
                ROICalculation.Thickness = float.Parse(value);
            }
        }

        [XmlElement("roiValid", IsNullable = false)]
        public string ROIValid {
            get {
                if (!ROICalculation.Calculated) {
                    return null;
                }
                return "true";
            }
            set {
                ROICalculation.Calculated = true;
            }
        }

        /// <summary>
        /// Tests a point against the outline grown by the radius, so thin lines can be picked
        /// within a tolerance.
        /// </summary>
        protected override bool HitTestGraphic(float x, float y, float radius, out IDraggable annotationHit) {
            if (_widenedRadius != radius) InvalidateWidenedPath();
            if (_widenedPath == null) {
                _widenedPath = ConstructDrawingPath();
                try {
                    // If Widen throws, the exception is swallowed and the unwidened path is tested
                    // instead.
                    _widenedPath.Widen(new Pen(Color.Black, radius));
                } catch { }
            }
            RectangleF bounds = _widenedPath.GetBounds();
            // With an empty bounds rectangle at (10, 10) and radius 3, a click at (12, 10) is 2
            // away, which is within 3, so it counts as a hit.
            if (bounds.IsEmpty) {
                //if the path is nominally empty (e.g. a single point) bounds will be empty, so just check whether the point is close enough
                if (CalculateDistancePixels(bounds.Location, new PointF(x, y)) <= radius) {
                    annotationHit = this;
                    return true;
                }
            } else if (_widenedPath.IsVisible(x,y)) {
                annotationHit = this;
                return true;
            }

            annotationHit = null;
            return false;
        }
    }
}
