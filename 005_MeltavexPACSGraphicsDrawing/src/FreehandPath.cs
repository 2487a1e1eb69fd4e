/*
 * Freehand path drawn by dragging. Each drag event appends the mouse position, in model-local
 * coordinates, to DrawnPoints; when the drag ends, the points are fitted with a smoothing spline
 * that becomes the model's spline. Until a valid spline exists, the raw points are drawn as dots
 * and hit-tested as small spheres; after that, drawing and hit testing go to the SplineModel base.
 * The path is not drawn in cross-curve views. Granularity, scaled to world units by the view's
 * screen pixel size, sets the spacing for the spline fit.
 */
using Meltavex.PACS.Graphics.Drawing.Resources;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Represents the set of control points for the path
    /// </summary>
    public class FreehandPath : SplineModel
    {
        private List<Vector3> _drawnPoints = new List<Vector3>();
        public List<Vector3> DrawnPoints { get { return _drawnPoints; } set { _drawnPoints = value; } }

        /// <summary>
        /// Spacing for the spline fit in screen pixels; scaled to world units when the fit runs.
        /// </summary>
        float _granularity = 10;

        public FreehandPath()
        {            
            ModelFinished = false;
        }

        public override string Name
        {
            get
            {
                return Strings.ModelFreehandPath;
            }
        }

        protected virtual float Granularity
        {
            get { return _granularity; }
            set { _granularity = value; }
        }

        public bool HideFromMouse { get; set; }

        #region DrawingModel Overrides

        public override void Draw(ImageDrawingArgs e)
        {
            // Nothing is drawn in cross-curve views.
            CameraCrossCurve cross = e.Container.Camera as CameraCrossCurve;
            if (cross != null)
                return;

            if (ModelValid)
            {
                if (SplineIsValid)
                {
                    base.Draw(e);
                }
                else
                {
                    // draw points only
                    e.Renderer.DrawSimple(DrawingType.Dots, _drawnPoints, Color, ToWorldTransform);
                }
            }
        }

        public override bool ModelValid
        {
            get
            {
                // At least two points are needed before anything is drawn.
                return _drawnPoints.Count > 1;
            }
        }

        /// <summary>
        /// Overload handles mouse events, creates points at intervals
        /// </summary>
        /// <param name="e"></param>
        public override void OnDragCreate(MouseDrawingArgs e)
        {
            // Points are stored in local coordinates, so moving the model moves the path; they are
            // converted back with ToWorldTransform where needed.
            _drawnPoints.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));

            if (e.DragOp == DragOp.End)
            {
                EndDragging(e);
            }

            // Fires a rapid change on every drag event so the growing path redraws while the mouse
            // moves.
            ChangeSignal.Fire(e.DrawingContainer, true);
        }

        /// <summary>
        /// Calcluate the bounding box, world
        /// </summary>
        public override BoundingBox? WorldBoundingBox
        {
            get
            {
                // A missing or empty point list gives no bounding box. Otherwise the base (spline)
                // box is preferred, and the raw points in world space are used only when the base
                // has none.
                if (_drawnPoints == null || _drawnPoints.Count == 0)
                    return null;

                var bb = base.WorldBoundingBox;
                if (bb.HasValue)
                    return bb;

                var finder = new List<Vector3>(_drawnPoints.Count);
                foreach (Vector3 v in _drawnPoints)
                {
                    finder.Add(Vector3.TransformCoordinate(v, ToWorldTransform));
                }                            

                return BoundingBox.FromPoints(finder.ToArray());
            }
        }

        /// <summary>
        /// Returns a value indicating if the distance between the ray & sphere are intersecting
        /// </summary>
        /// <param name="mouse"></param>
        /// <returns></returns>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (!ModelFinished)
            {
                // While the path is still being created, the model takes all mouse input with the
                // right-drag cursor, so the drag keeps feeding OnDragCreate.
                if (Cursor != RightDragCursor)
                {
                    Cursor = RightDragCursor;
                }

                return true;
            }
            else 
            {
                if (HideFromMouse)
                    return false;

                if (SplineIsValid)
                {
                    return base.DoesIntersect(mousePoint, container);
                }
                else
                {
                    var ray = container.UnprojectRay(mousePoint.X, mousePoint.Y);
                    // The ray is moved into local space so it can be compared with the stored
                    // local points.
                    ray = Ray.TransformNormal(ray, FromWorldTransform);

                    // The pick radius is 8 screen pixels at the model's center, times the model's
                    // uniform scale, since the spheres are tested in local space.
                    float radius = UniformScaleComponent* container.GetScreenPixelSize(WorldCenter)*8;
                    foreach (Vector3 v in _drawnPoints)
                    {
                        float distance;
                        if (Ray.Intersects(ray, new BoundingSphere(v, radius), out distance))
                        {
                            Cursor = DefaultCursor;
                            return true;       
                        }
                    }
                    return false;
                }
            }
        } 
        #endregion

        /// <summary>
        /// Subclasses can override to break out gracefully, if shift key is down or similar
        /// </summary>
        /// <returns></returns>
        protected virtual void EndDragging(MouseDrawingArgs e)
        {
            ModelFinished = true;
            ApproximateDrawnPointWithSpline(e.DrawingContainer);
        }

        public void ApproximateDrawnPointWithSpline(IDrawingContainer container)
        {
            // For example, 10 pixels at 0.5 world units per pixel gives a spacing of 5; with no
            // container the raw value of 10 is used.
            float granularity = _granularity * (container == null ? 1 : container.GetScreenPixelSize(WorldCenter));
            SplineSmoothingType type = SplineSmoothingType.CurvatureSinc | SplineSmoothingType.Distance;
            Spline.SetControlPointsWithApproximation(_drawnPoints, granularity, type, 0.22f);
            // The fitted control points are copied into the model's spline, which switches drawing
            // and hit testing to the spline path.
            SetSplineControlPoints(Spline.ControlPoints, false);
        }
    }
}
