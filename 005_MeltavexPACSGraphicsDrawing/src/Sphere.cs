/*
 * Holds a sphere annotation defined by the two end points of a diameter. OnDragCreate stores these
 * points after mapping them through FromWorldTransform. Each draw traces the circle where the
 * current view cuts the sphere, as a closed line strip of sampled points, or the whole sphere's
 * outline in group-volume views. An optional child label shows the volume and, for each image
 * layer, the minimum, average and maximum pixel values inside the sphere. Those statistics are
 * cached per presentation id and cleared when the active frame changes or an edit drag ends.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing {
    public class Sphere : PanoramaAwareModel {
        protected Vector3 _startPt; //Use world coords
        protected Vector3 _endPt; //Use world coords
        /// <summary>
        /// Keyed by presentation id. An empty result is not stored, so it is recomputed on every
        /// label draw.
        /// </summary>
        private Dictionary<string, VOICalculation> _calculations = new Dictionary<string, VOICalculation>();
        /// <summary>
        /// The trigger-time index the cached statistics belong to.
        /// </summary>
        private int _triggerTime = 0;
        private SphereLabel _label;

        public Sphere() {
            _finished = false;
            Color = PixelValue.Green;
        }

        public Vector3 StartPoint {
            get { return _startPt; }
            set { _startPt = value; }
        }

        public Vector3 EndPoint {
            get { return _endPt; }
            set { _endPt = value; }
        }

        public override bool Moveable {
            get { return true; }
        }

        public float Radius {
            get { return Vector3.Distance(_startPt, _endPt) / 2; }
        }

        public Vector3 Center {
            get { return (_startPt + _endPt) / 2; }
        }

        public override bool ModelValid {
            // Two coinciding points, such as a click without a drag, give an invalid sphere that
            // Draw skips.
            get { return _startPt != _endPt; }
        }

        public override string Name {
            get { return "Sphere"; }
        }


        public BoundingSphere WorldBoundingSphere {
            get {
                var center = Vector3.TransformCoordinate((Center), ToWorldTransform);
                // Both end points are transformed, so a scaling ToWorldTransform changes the world
                // radius.
                float r = Vector3.Distance(Vector3.TransformCoordinate(_startPt, ToWorldTransform), Vector3.TransformCoordinate(_endPt, ToWorldTransform)) / 2;
                return new BoundingSphere(center, r);
            }
        }

        public override BoundingBox? WorldBoundingBox {
            get {
                return BoundingBox.FromSphere(WorldBoundingSphere);
            }
        }

        public float WorldVolume {
            get {
                var sphere = WorldBoundingSphere;
                // This is 4/3·π·r³. For example, r = 10 gives about 4188.8.
                return (float)(4 * Math.PI * sphere.Radius * sphere.Radius * sphere.Radius / 3);
            }
        }

        protected override bool IsVisiblePlanerSlab(IDrawingContainer container) {
            // In a planar slab, the sphere shows only when the drawing plane actually cuts through
            // it.
            return Plane.Intersects(container.DefaultDrawingPlane, WorldBoundingSphere) == PlaneIntersectionType.Intersecting;
        }

        public virtual float GetModelRadiusInContainer(IDrawingContainer container) {
            if (container.FixedView.HasFlag(FixedView.GroupVolume)) {
                return Radius;
            }
            // The circle cut by the plane has radius √(r² − d²). For example, r = 10 and d = 6
            // give 8. When the plane lies farther away than r, Math.Sqrt returns NaN.
            float dist = Math.Abs(Plane.DotCoordinate(Plane.Transform(container.DefaultDrawingPlane, FromWorldTransform), Center));
            float r = Radius;
            return (float)Math.Sqrt(r * r - dist * dist);
        }

        public virtual Vector3 GetModelCenterInContainer(IDrawingContainer container) {
            if (container.FixedView.HasFlag(FixedView.GroupVolume)) {
                return Center;
            }
            Plane plane = Plane.Transform(container.DefaultDrawingPlane, FromWorldTransform);
            Vector3 modelCenter = Center;
            float dist = Plane.DotCoordinate(plane, modelCenter);
            // Moves the centre back along the plane normal by its signed distance to the plane.
            return modelCenter - dist * plane.Normal;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) {
            // Until creation finishes, every point counts as a hit and the right-drag cursor is
            // shown.
            if (!_finished) {
                Cursor = RightDragCursor;
                return true;
            }
            float threshold = container.Scene.AnnotationSettings.MouseCloseSquared;
            // Only points on the outline count as hits: each sampled vertex is projected to the
            // screen and compared within the squared threshold. A click inside the circle does not
            // hit.
            Func<Vector3, bool> isClose = v => ((Vector2)ModelToScreenPoint(container, v) - mousePoint).LengthSquared < threshold;
            return GetModelVertices(container).Any(isClose);
        }

        public override void OnDragCreate(MouseDrawingArgs args) {
            base.OnDragCreate(args);
            if (args.DragOp == DragOp.Start) {
                // The start point is fixed at the first drag event, while the end point follows
                // every event.
                _startPt = Vector3.TransformCoordinate(args.WorldLast, FromWorldTransform);
            }
            _endPt = Vector3.TransformCoordinate(args.WorldCurrent, FromWorldTransform);
            if (args.DragOp == DragOp.End) {
                ModelFinished = true;
            }
            ChangeSignal.Fire(args.DrawingContainer, true);
        }

        protected IEnumerable<Vector3> GetModelVertices(IDrawingContainer container) {
            float radius = GetModelRadiusInContainer(container);
            Vector3 normal = GetModelNormalInContainer(container);
            // Two unit axes perpendicular to the normal span the plane of the drawn circle.
            Vector3 x = Vector3.Normalize(Vector3.GetANormal(normal));
            Vector3 y = Vector3.Normalize(Vector3.Cross(normal, x));
            const int stepSize = 5;

            Vector3 center = Center;
            // Steps of 5 from 0 to 360 inclusive give 73 points. The last point equals the first,
            // which closes the line strip.
            for (int i = 0; i <= 360; i += stepSize) {
                double theta = (Math.PI * 2 * i) / 360;
                var p = (float)Math.Cos(theta) * x + (float)Math.Sin(theta) * y;
                yield return radius * p + center;
            }
        }

        public override void Draw(ImageDrawingArgs e) {
            if (ModelValid) {
                // Outside panorama, vertices are drawn in model space through ToWorldTransform. In
                // panorama, they are first turned into screen points and drawn with identity world
                // and view transforms and the window projection.
                if (e.Container.FixedView != FixedView.Panorama) {
                    e.Renderer.DrawSimple(DrawingType.LineStrip, GetModelVertices(e.Container), Color, ToWorldTransform);
                }
                else {
                    var scenePointParameters = e.Renderer.NewSimpleParams();
                    scenePointParameters.Renderer.WorldTransform = Matrix.Identity;
                    scenePointParameters.Renderer.ViewTransform = Matrix.Identity;
                    scenePointParameters.Renderer.ProjectionTransform = e.Container.Viewport.FromWindowTransform;
                    scenePointParameters.Color = Color;
                    scenePointParameters.SetVertices3D(GetModelVertices(e.Container).Select(v => ModelToScreenPoint(e.Container, v)), DrawingType.LineStrip);
                    e.Renderer.Draw(scenePointParameters);
                }
                // Runs on every valid draw, so toggling DisplayVOI takes effect at the next draw.
                UpdateVOI();
            }
        }

        public virtual Vector3 GetModelNormalInContainer(IDrawingContainer container) {
            // With panorama and perspective projection, the circle faces the camera eye. Otherwise
            // it lies perpendicular to the camera's forward direction.
            if (container.ViewSettings.ProjectionType == ProjectionType.Panorama) {
                var camEye = Vector3.TransformCoordinate(container.Camera.WorldCenter, FromWorldTransform);
                return Vector3.Normalize(Center - camEye);
            }
            else if (container.ViewSettings.ProjectionType == ProjectionType.Perspective) {
                var camEye = Vector3.TransformCoordinate(container.Camera.WorldCenter, FromWorldTransform);
                return Vector3.Normalize(Center - camEye);
            }
            return Vector3.TransformNormal(container.Camera.CameraForward, FromWorldTransform);
        }


        [XmlAttribute("VOI")]
        public bool DisplayVOI { get; set; }

        private void UpdateVOI() {
            if (!DisplayVOI && _label != null) {
                _label.RemoveFromParent();
                _label.Dispose();
                _label = null;
            }
            else if (DisplayVOI && _label == null && ModelFinished) {
                AddLabel();
            }
        }

        public override void OnDragEdit(MouseDrawingArgs args) {
            base.OnDragEdit(args);
            // The label is hidden while editing. At the end of the drag, the cache is cleared so
            // the statistics are recomputed for the new geometry.
            if (_label != null) {
                _label.Visible = false;
                if (args.DragOp == DragOp.End) {
                    _calculations.Clear();
                    _label.Visible = true;
                }
            }
        }

        private class SphereLabel : LabelModel {
            Sphere _sphere;

            public SphereLabel(Sphere sphere) {
                _sphere = sphere;
                Alignment = ContentAlignment.TopLeft;
            }


            public override Vector3 GetWorldAnchorPoint(IDrawingContainer container) {
                var pt = _sphere.GetModelCenterInContainer(container);
                var radius = _sphere.GetModelRadiusInContainer(container);
                var up = Vector3.Normalize(Vector3.TransformNormal(container.Camera.CameraUp, _sphere.FromWorldTransform));
                var right = Vector3.Normalize(Vector3.TransformNormal(container.Camera.CameraRight, _sphere.FromWorldTransform));
                // (−up + right)·0.7071 is about unit length, so the anchor sits on the circle
                // toward the lower right.
                return Vector3.TransformCoordinate(pt + 0.7071f * radius * (-up + right), _sphere.ToWorldTransform);
            }
            public override void Draw(ImageDrawingArgs e) {
                // Text is reassigned on every draw, and its setter discards the texture, so the
                // texture is rebuilt each time.
                Text = _sphere.GetVOIText(e.Container);
                base.Draw(e);
            }

            /// <summary>
            /// The label and the sphere share one colour.
            /// </summary>
            public override PixelValue Color {
                get {
                    return _sphere.Color;
                }
                set {
                    _sphere.Color = value;
                }
            }
        }


        private void AddLabel() {
            // The label is kept out of saved output, and VisibleViews is copied only at creation.
            _label = new SphereLabel(this) { Alignment = ContentAlignment.TopLeft, Font = { Size = 10 }, VisibleViews = VisibleViews };
            _label.ShouldSave = false;
            Children.Add(_label);
        }

        private void CalculateVOI(string id, IDrawingContainer container) {
            if (!_calculations.ContainsKey(id)) {
                var sphere = WorldBoundingSphere;
                VOICalculation calc = VOICalculation.Empty;
                // Merges the statistics of every image in the layer at the current trigger time.
                foreach (var image in GetImages(id, _triggerTime)) {
                    calc = VOICalculation.Merge(calc, image.CalculateVoi(sphere));
                }
                if (!calc.IsEmpty) {
                    _calculations.Add(id, calc);
                }
            }
        }

        protected List<Image3DModel> GetImages(string presentationId, int timeidx) {
            SceneModel scene = TopModel as SceneModel;
            var imgs = scene.GetAllDecendantsOfType<Image3DModel>().Where(i => i.PresentationId == presentationId);
            // The trigger-time filter applies only when the index exists in the scene. Otherwise
            // images from all times are used.
            if (timeidx < scene.TriggerTimes.Count) {
                var time = scene.TriggerTimes[timeidx];
                imgs = imgs.Where(i => i.PixelRegion.PixelInfo.TriggerTime == time);
            }
            return imgs.ToList();
        }

        private string GetVOIText(IDrawingContainer container) {
            int idx = container.ActiveFrame;
            // The active frame serves as the trigger-time index. A change of frame invalidates the
            // whole cache.
            if (_triggerTime != idx) {
                _triggerTime = idx;
                _calculations.Clear();
            }
            StringBuilder sb = new StringBuilder();
            // The volume is divided by 1000 before printing with the cc suffix. For example, r =
            // 10 gives 4188.79 / 1000, printed as "Volume 4.2 cc.".
            sb.AppendFormat("Volume {0:0.0} cc.\n", Math.Pow(WorldBoundingSphere.Radius, 3) * Math.PI * 4 / 3 / 1000);
            foreach (string i in container.ImageLayers) {
                CalculateVOI(i, container);
                var imgs = GetImages(i, _triggerTime);
                // A layer with no images at this trigger time adds no lines.
                if (imgs.Count > 0) {
                    var midx = imgs[0].PixelRegion.PixelInfo;
                    var units = midx.Units;
                    float intercept = midx.RescaleIntercept;
                    float slope = midx.RescaleSlope;
                    // Sign-shifted pixels are offset by −0.5 before scaling. The factor stays 1
                    // unless SuvScaleFactor is above 1e-8.
                    float shift = midx.SignShifted ? -.5f : 0;
                    float factor = 1;
                    if (midx.SuvScaleFactor > 1e-8f) {
                        factor = (float)midx.SuvScaleFactor;
                    }
                    if (_calculations.ContainsKey(i)) {
                        var voi = _calculations[i];
                        if (voi.Count > 0) {
                            // Each statistic is scaled by 65535, then slope and intercept are
                            // applied, then the factor. For example, an average of 0.5 with slope
                            // 1, intercept −1024 and factor 1 prints "Avg 31743.5".
                            sb.AppendFormat("Min {0:0.0} {1}\n", (slope * (voi.Min + shift) * 65535 + intercept) * factor, units);
                            sb.AppendFormat("Avg {0:0.0} {1}\n", (slope * (voi.Average + shift) * 65535 + intercept) * factor, units);
                            sb.AppendFormat("Max {0:0.0} {1}\n", (slope * (voi.Max + shift) * 65535 + intercept) * factor, units);
                        }
                    }
                }


            }
            return sb.ToString();
        }

    }
}
