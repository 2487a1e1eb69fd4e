/*
 * Hosts a 3D scene and its camera in a WinForms control, and maps points between container pixels
 * and world space through view, projection and viewport matrices. Two of these matrices are cached
 * and cleared at every BeginScene. Rendering walks the scene tree once per draw stage: stages up
 * to the image stage are drawn in OnRenderScene, and the later stages, loose drawables, the
 * selection border and drawable child controls are drawn in OnRenderEnd. Mouse input starts with a
 * WM_NCHITTEST hit test that picks the model under the cursor. A drag state machine then sends
 * presses, moves and releases to that model's click and drag hooks. DoInit must run before
 * anything that touches the scene or the camera.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Hardware;
using Meltavex.PACS.Graphics.Win32;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Subclasses supply the frame, layer, window/level and view/volume settings. The base class
    /// owns the scene reference, the camera, coordinate mapping, rendering order, mouse routing and
    /// label building.
    /// </summary>
    public abstract class DrawingContainerBase : DrawingControl, IDrawingContainer
    {
        /// <summary>
        /// States of the drag machine in ProcessMouseEvent. None means hovering, or idle between
        /// gestures. Clicking means buttons have changed and the pointer has not yet left the small
        /// drag rectangle. Dragging means a drag is under way. DragTransition is entered when the
        /// button set changes in the middle of a drag.
        /// </summary>
        private enum DragState
        {
            None,
            Clicking,
            Dragging,
            DragTransition
        }

        /// <summary>
        /// Bit mask. DrawTree ANDs it with each model's VisibleViews, and it is tested for the
        /// GroupPerspective and GroupVolume flags when pixel size and maximum zoom are computed.
        /// </summary>
        private FixedView _fixedView = FixedView.Axial;
        private DialogTracker _dialogTracker;
        /// <summary>
        /// When true, every change to the scene's bounding box recentres the camera and zooms to
        /// fill. See the handler in DoInit.
        /// </summary>
        private bool _moveOnBoundingBoxChanged = true;
        
        /// <summary>
        /// Set to true only for the length of a synchronous Refresh in Scene_ModelAnywhereChanged,
        /// so subclass rendering can take a faster path for change-driven redraws.
        /// </summary>
        protected bool _forceFast;

        /// <summary>
        /// Both caches keep their value until InvalidateCachedTransforms runs. The constructor
        /// hooks that method to BeginScene, so each frame recomputes them at most once.
        /// </summary>
        private CachedComputation<Matrix> _cachedInverseViewProj;
        private CachedComputation<Matrix> _cachedViewProjContainer;
        protected SceneModel _scene;
        /// <summary>
        /// Extra drawables that sit outside the scene tree. OnRenderEnd draws them after the
        /// post-image stages, filtered by the scene's DrawTypes mask.
        /// </summary>
        protected List<IDrawable> _drawables = new List<IDrawable>();
        private ICamera _camera;
        private ControlSettings _controlSettings;

        /// <summary>
        /// Model found under the cursor by the last WM_NCHITTEST hit test. When it is null,
        /// ProcessMouseEvent returns false and the mouse events fall through to the base control.
        /// </summary>
        private IDrawingModel _modelHit;

        public abstract int NumberFrames { get; }
        public abstract int ActiveFrame { get; set; }
        public abstract List<string> ImageLayers { get; }
        public abstract string ActiveLayer { get; set; }
        public abstract ViewSettings ViewSettings { get; set; }
        public abstract VolumeSettings GetVolumeSettings(string presentationId);
        public abstract float GetMinImagePixelSize();
        public abstract PixelInfo PixelInfo { get; }
        public abstract float Window { get; }
        public abstract float Level { get; }

        /// <summary>
        /// The BeginScene subscription keeps the cached matrices from carrying stale values across
        /// camera or size changes between frames.
        /// </summary>
        public DrawingContainerBase()
        {
            _dialogTracker = new DialogTracker(this);

            BeginScene += (a, b) => InvalidateCachedTransforms();
        }

        public DrawingContainerBase(SceneModel scene, ICamera camera)
            : this()
        {
            DoInit(scene, camera);
        }

        /// <summary>
        /// _scene is assigned first because BoundingBox reads it when the camera is offset. A
        /// camera that is not a CameraXY is translated so its origin moves to the centre of the
        /// box; for example, a box centred at (5,0,0) shifts the camera by 5 along X. An empty
        /// scene gives the fallback box centred at the origin. The camera is then added as a scene
        /// child, and both scene change events are routed to the same handler.
        /// </summary>
        public virtual void DoInit(SceneModel scene, ICamera camera)
        {
            _scene = scene;
            _camera = camera;
            GraphicsProvider = scene.GraphicsProvider;

            if (!(_camera is CameraXY))
            {
                _camera.ToParentTransform *= Matrix.Translation(BoundingBox.Center);
            }

            _scene.Children.Add(_camera);

            _scene.BoundingBoxChanged += (a, b) =>
            {
                if (MoveOnBoundingBoxChanged)
                {
                    // Translating by the difference between the box centre and the camera's
                    // current world centre puts the camera back on the centre wherever it had been
                    // moved. ZoomToFill then refits the zoom to the new extent.
                    _camera.ToParentTransform = _camera.ToParentTransform*Matrix.Translation(BoundingBox.Center - _camera.WorldCenter);
                    ZoomToFill();
                }
            };

            _scene.ModelAnywhereChanged += Scene_ModelAnywhereChanged;
            _scene.ChangeSignal.Fired += Scene_ModelAnywhereChanged;
        }

        /// <summary>
        /// Dialogs are handed to the tracker created in the constructor. The same tracker closes
        /// them in CloseAllDialogs and is released in Dispose.
        /// </summary>
        public void TrackDialog(Form dialog, DialogPositioning positioning = DialogPositioning.None)
        {
            _dialogTracker.AddDialog(dialog, positioning);
        }

        public void TrackDialog(System.Windows.Window dialog, DialogPositioning positioning = DialogPositioning.None)
        {
            _dialogTracker.AddDialog(dialog, positioning);
        }

        public void CloseAllDialogs()
        {
            _dialogTracker.CloseAllDialogs();
        }

        /// <summary>
        /// Reset all view settingss
        /// </summary>
        public virtual void ResetAll()
        {
            if (Camera != null)
                ResetCamera();

            GetVolumeSettings(ActiveLayer).Reset();

            // The loop runs from the end so that RemoveAt does not shift the indices of children
            // that have not been checked yet.
            for (int i = Scene.Children.Count - 1; i >= 0; i--)
            {
                var child = Scene.Children[i];
                if (child.DrawType == DrawType.Annotation)
                {
                    Scene.Children.RemoveAt(i);
                    if (child != null) child.Dispose();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Takes the camera that DoInit added back out of the scene's children. The tracker
                // is set to null so a second Dispose call skips it.
                if (_scene != null && _scene.Children != null && _camera != null)
                    _scene.Children.Remove(_camera);

                if (_dialogTracker != null)
                {
                    _dialogTracker.Dispose();
                    _dialogTracker = null;
                }
            }
            base.Dispose(disposing);
        }
        
        public FixedView FixedView
        {
            get { return _fixedView; }
            set { _fixedView = value; }
        }

        public void InvalidateCachedTransforms()
        {
            // Only clears the caches. The matrices are rebuilt lazily the next time
            // InverseViewProj or ViewProjContainer is read.
            _cachedInverseViewProj.Invalidate();
            _cachedViewProjContainer.Invalidate();
        }

        // don't use these props directly unless you're sure they are up to date!
        private Matrix InverseViewProj
        {
            // Inverse of view times projection. UnprojectPoint uses it to carry container points
            // back into world space.
            get { return _cachedInverseViewProj.Cache(() => Matrix.Invert(ViewTransform*ProjectionTransform)); }
        }

        private Matrix ViewProjContainer
        {
            // Adds the viewport's window transform to view times projection, so after the divide
            // by W the result is in container pixels, not normalised device coordinates.
            get { return _cachedViewProjContainer.Cache(() => ViewTransform*ProjectionTransform*Viewport.ToWindowTransform); }
        }

        public Matrix ViewTransform
        {
            get
            {
                // Without a camera, view and projection both fall back to identity, so every
                // mapping leaves points unchanged.
                if (_camera != null)
                    return _camera.GetViewMatrix();
                return Matrix.Identity;
            }
        }
        public Matrix ProjectionTransform
        {
            get
            {
                if (_camera != null)
                    return _camera.GetProjectionMatrix(Viewport, 1.0f);
                return Matrix.Identity;
            }
        }
        public Viewport Viewport
        {
            // Built anew on every call from the current Width and Height, with a 0 to 1 depth
            // range.
            get { return new Viewport(0, 0, Width, Height, 0.0f, 1.0f); }
        }

        // Unprojects a ray from a container-space point into a 3D world coordinate
        // (so kind of like the inverse of ProjectPoint)
        public Ray UnprojectRay(float mousex, float mousey)
        {
            // Unprojects the same pixel at the camera's MinZ and MaxZ, giving one point at each
            // end of the depth range. The ray starts at the near point and points along the
            // normalised difference towards the far point.
            var pt0 = UnprojectPoint(new Vector3(mousex, mousey, _camera.MinZ));
            var pt1 = UnprojectPoint(new Vector3(mousex, mousey, _camera.MaxZ));
            return new Ray(pt0, Vector3.Normalize(pt1 - pt0));
        }

        /// <summary>
        /// Tests every Image3DModel in the scene and keeps the hit closest to the ray's origin. If
        /// nothing is hit, bestDist stays at float.MaxValue, the method returns false, and the
        /// outputs keep their Zero and Transparent defaults.
        /// </summary>
        public virtual bool RayCast(Ray ray, out Vector3 intersection, out PixelValue pixelValue)
        {
            intersection = Vector3.Zero;
            pixelValue = PixelValue.Transparent;
            var bestDist = float.MaxValue;

            foreach (var image3D in Scene.GetAllDecendantsOfType<Image3DModel>())
            {
                Vector3 point;
                PixelValue value;
                if (image3D.RayCast(ray, this, out point, out value))
                {
                    var dist = (point - ray.Position).Length;
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        intersection = point;
                        pixelValue = value;
                    }
                }
            }

            return (bestDist != float.MaxValue);
        }


        // The inverse operation of ProjectPoint!
        protected Vector3 UnprojectPoint(Vector3 point)
        {
            // The panorama branch reverses ProjectPoint. X is mapped linearly across the azimuth
            // bounds, Y across the inclination bounds and Z is taken as the radius. The spherical
            // coordinates are turned into camera-space Cartesian coordinates and then carried to
            // world space by the inverse view matrix.
            switch (ViewSettings.ProjectionType)
            {
                case ProjectionType.Panorama:
                    var ps = ViewSettings.CalculatePanoramaParams(Width, Height);

                    // panorama projections are inherently weird, as the Z has no intrinsic
                    // meaning.  I use the Z value to convey the radius.
                    float R = point.Z;
                    // Since we are using slope-intercept to by pass camera matrix we will add pi when necessary.
                    float azimuth = ((point.X / Width) * (ps.AzmithBounds.Y - ps.AzmithBounds.X) + ps.AzmithBounds.X);
                    // Height - Y flips the screen axis, which grows downward. The bottom row (Y =
                    // Height) gives the lower inclination bound and the top row (Y = 0) gives the
                    // upper one.
                    float inclination = (((Height - point.Y) / Height) * (ps.InclinationBounds.Y - ps.InclinationBounds.X) + ps.InclinationBounds.X);

                    // cylindrical annotation and other annotations don't get along so we have to short circuit view to them.
                    azimuth = azimuth >= 0 ? (float) (azimuth - Math.PI) : (float) (azimuth + Math.PI);

                    // Both ProjectPoint and this method apply the same shift by π. Two such shifts
                    // differ by 0 or 2π, and sine and cosine repeat every 2π, so a round trip
                    // lands on the same direction. For example, with azimuth bounds (-π, π), X =
                    // Width/2 gives 0, which is shifted to -π.
                    return Vector3.TransformCoordinate(new Vector3((float) (R * Math.Sin(inclination) * Math.Cos(azimuth)),
                        (float) (R * Math.Sin(inclination) * Math.Sin(azimuth)),
                        (float) (R * Math.Cos(inclination))), Matrix.Invert(_camera.GetViewMatrix()));

                case ProjectionType.Orthographic:
                case ProjectionType.Perspective:
                default:
                    // The camera's MinZ and MaxZ are passed as the depth range, so the Z values
                    // UnprojectRay supplies fall at the two ends of that range.
                    return Vector3.Unproject(point, 0, 0, Width, Height, _camera.MinZ, _camera.MaxZ, InverseViewProj);
            }
        }


        /// <summary>
        /// The panorama branch turns the point into camera space, takes its length as the radius,
        /// and computes inclination with acos(z/r) and azimuth with atan2(y, x). Each pair returned
        /// by SlopeInterceptToConvertBounds is applied as value * X + Y. The pairs are built from
        /// the panorama bounds and the target range passed beside them: -1 to 1 for the angles and
        /// 0 to 1 for the radius. Finally the viewport's window transform turns the result into
        /// pixels.
        /// </summary>
        public Vector3 ProjectPoint(Vector3 point)
        {
            switch (ViewSettings.ProjectionType)
            {
                case ProjectionType.Panorama:
                    var ps = ViewSettings.CalculatePanoramaParams(Width, Height);
                    var azimuthboundstr = Vector2.SlopeInterceptToConvertBounds(ps.AzmithBounds, new Vector2(-(float)1, 1));
                    var inclinationboundstr = Vector2.SlopeInterceptToConvertBounds(ps.InclinationBounds, new Vector2(-(float)1, 1));
                    var radiusboundstr = Vector2.SlopeInterceptToConvertBounds(ps.RadiusBounds, new Vector2(0, 1));
                    var cam = Vector3.TransformCoordinate(point, ViewTransform);
                    var pointlength = cam.Length;

                    // A point at the camera-space origin has length 0, so this ratio is 0/0 and
                    // the result is NaN.
                    float inclination = (float)Math.Acos(cam.Z / pointlength);
                    float azimuth = (float)Math.Atan2(cam.Y, cam.X);
                    // Since we are using slope-intercept to by pass camera matrix we will add pi when necessary.
                    azimuth = azimuth >= 0 ? (float)(azimuth - Math.PI) : (float)(azimuth + Math.PI);

                    return Vector3.TransformCoordinate(new Vector3(azimuth * azimuthboundstr.X + azimuthboundstr.Y,
                     inclination * inclinationboundstr.X + inclinationboundstr.Y,
                     pointlength * radiusboundstr.X + radiusboundstr.Y), Viewport.ToWindowTransform);

                case ProjectionType.Orthographic:
                case ProjectionType.Perspective:
                default:
                    // Perspective divide: the homogeneous result is divided by W, so perspective
                    // projection gives correct pixel positions.
                    var pt = Vector3.Transform(point, ViewProjContainer);
                    return pt.AsVector3()/pt.W;
            }
        }

        public Vector3 TransformContainerToWorld(float mousex, float mousey)
        {
            Vector3 intersection;
            // The bool returned by Intersects is ignored. A ray parallel to the image plane
            // therefore returns whatever intersection value the call left behind.
            Ray.Intersects(UnprojectRay(mousex, mousey), _camera.ImagePlane, out intersection);
            return intersection;
        }
        public Vector3 TransformContainerToWorld(float mousex, float mousey, Plane imageplane)
        {
            Vector3 intersection;
            Ray.Intersects(UnprojectRay(mousex, mousey), imageplane, out intersection);
            return intersection;
        }

        public Vector2 TransformWorldToContainer(Vector3 point)
        {
            // TransformCoordinate includes the divide by W. Depth is dropped, leaving only the
            // pixel X and Y.
            var pt = Vector3.TransformCoordinate(point, ViewProjContainer);
            return new Vector2(pt.X, pt.Y);
        }

        /// <summary>
        /// Returns the world length covered by one screen pixel. For perspective group views it is
        /// measured at worldPt, on a plane through that point facing the camera, because the scale
        /// changes with depth there. Otherwise it is the distance between container pixels (0,0)
        /// and (1,0) on the image plane, and worldPt is not used. For example, if those pixels map
        /// 0.5 apart, the result is 0.5.
        /// </summary>
        public float GetScreenPixelSize(Vector3 worldPt)
        {
            float pixsize;
            if ((FixedView & FixedView.GroupPerspective) != 0)
            {
                var screenPt = Vector3.TransformCoordinate(worldPt, ViewProjContainer);
                var cameraPlane = new Plane(worldPt, Camera.CameraForward);
                var worldPt2 = TransformContainerToWorld(screenPt.X + 1, screenPt.Y, cameraPlane);
                pixsize = (worldPt - worldPt2).Length;
            }
            else
            {
                pixsize = (TransformContainerToWorld(0, 0) - TransformContainerToWorld(1, 0)).Length;
            }
            return pixsize;
        }

        public float WorldToScreenPixelSize(float mm)
        {
            // The transformed length of the unit X vector is the number of pixels per world unit.
            // For example, 2 mm at 4 pixels per unit gives 8.
            return mm * Vector3.TransformedLength(Vector3.UnitX, ViewProjContainer);
        }

        public Plane DefaultDrawingPlane { get { return _camera.ImagePlane; } }

        /// <summary>
        /// Both clipping planes are moved half the camera's slab thickness from the image plane,
        /// one each way, and their normals point in opposite directions. With a thickness of 4, the
        /// planes lie 2 units in front of and 2 units behind the image plane.
        /// </summary>
        public Plane FrontClippingPlane
        {
            get
            {
                var imgPlane = DefaultDrawingPlane;
                float delta = _camera.ViewSettings.Thickness/2.0f;
                return new Plane(imgPlane.PointClosestToOrigin + imgPlane.Normal*delta, imgPlane.Normal);
            }
        }

        public Plane BackClippingPlane
        {
            get
            {
                var imgPlane = DefaultDrawingPlane;
                float delta = _camera.ViewSettings.Thickness/2.0f;
                return new Plane(imgPlane.PointClosestToOrigin - imgPlane.Normal * delta, -imgPlane.Normal);
            }
        }

        public Matrix GetPlanarReferenceTransform()
        {
            // Builds a frame whose origin is the image plane's point closest to the origin and
            // whose axes are the camera's right, up and forward vectors, with unit scale.
            return Matrix.ReferenceCoordinateSystemTransform(Camera.ImagePlane.PointClosestToOrigin, Camera.CameraRight, Camera.CameraUp, Camera.CameraForward, 1, 1, 1);
        }

        public virtual BoundingBox BoundingBox
        {
            get
            {
                // A missing box falls back to a 20-unit cube around the origin. So does a flat
                // box, for example one with zero depth, because its volume is 0. This keeps
                // centring and zoom-to-fill working with a finite box.
                var bb = _scene.WorldBoundingBox;
                if (bb.HasValue && bb.Value.Volume > 0)
                    return bb.Value;
                return new BoundingBox(new Vector3(-10, -10, -10), new Vector3(10, 10, 10));
            }
        }

        public SceneModel Scene { get { return _scene; } }
        /// <summary>
        /// These two methods only add or remove the ChangeSignal handler. The ModelAnywhereChanged
        /// subscription from DoInit stays in place. C# events accept duplicate handlers, so calling
        /// Subscribe twice makes each signal arrive twice.
        /// </summary>
        public void UnsubscribeFromChangeSignal()
        {
            Scene.ChangeSignal.Fired -= Scene_ModelAnywhereChanged;
        }
        public void SubscribeToChangeSignal()
        {
            Scene.ChangeSignal.Fired += Scene_ModelAnywhereChanged;
        }
        /// <summary>
        /// Filters a scene change and decides whether to redraw. A signal tagged with a
        /// presentation id counts only when it matches the active layer and the trigger time of the
        /// active frame. A model owner decides for itself whether to redraw, and also sets
        /// SurfaceChanged when the change touches image stages, clipping planes or the camera. For
        /// any other owner, the control redraws when the signal names this container or is not
        /// marked Rapid.
        /// </summary>
        private void Scene_ModelAnywhereChanged(object sender, ChangeSignalArgs args)
        {
            var redraw = false;

            if (args.PresentationId != null)
            {
                // ActiveFrame is used as an index into Scene.TriggerTimes, so it has to be within
                // that list's range whenever a presentation id is present.
                if (args.PresentationId != ActiveLayer || args.TriggerTime != Scene.TriggerTimes[ActiveFrame])
                {
                    return;
                }
            }

            if (args.Owner is IDrawingModel)
            {
                redraw = (args.Owner as IDrawingModel).ShouldRedrawOnChange(this, args);
                // SurfaceChanged is set when the signal itself carries no stage but its owner
                // draws in the pre-image or image stage. It is also set when the owner is a
                // clipping plane, a clipping plane list or this control's camera, or when the
                // signal names the pre-image or image stage.
                if ((args.DrawStage == DrawStage.Stage0_None) && (args.Owner.DrawStage == DrawStage.Stage1_PreImage || args.Owner.DrawStage == DrawStage.Stage2_Image) || (args.Owner is ClippingPlane || args.Owner is ClippingPlaneList || args.DrawStage == DrawStage.Stage1_PreImage || args.DrawStage == DrawStage.Stage2_Image || args.Owner == Camera))
                {
                    SurfaceChanged = true;
                }
            }
            else if (args.DrawingContainer == this || !args.Rapid)
            {
                redraw = true;
            }
            if (redraw)
            {
                // A signal raised off the UI thread is refreshed through BeginInvoke. _forceFast
                // is not set on that path, only on the synchronous one below.
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(() => Refresh())); // Do the refresh async since this is being called from the rendering thread.
                else
                {
                    _forceFast = true;

                    Refresh();

                    _forceFast = false;
                }
            }
        }
        public bool MoveOnBoundingBoxChanged
        {
            get { return _moveOnBoundingBoxChanged; }
            set { _moveOnBoundingBoxChanged = value; }
        }

        public ICamera Camera
        {
            set { _camera = value; }
            get { return _camera; }
        }

        public void ResetCamera()
        {
            // Does nothing without a camera. Otherwise it resets the camera against this container
            // and then refits the zoom to the bounding box.
            if (Camera != null)
            {
                Camera.Reset(this);
                ZoomToFill();
            }
        }

        public ControlSettings ControlSettings
        {
            set 
            { 
                _controlSettings = value;
            }
            get { return _controlSettings; }
        }

        /// <summary>
        /// The colour is kept in ViewSettings as an ARGB integer. When ViewSettings is null, the
        /// getter falls back to the control's own BackColor and the setter stores nothing.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                if (ViewSettings != null)
                    ViewSettings.BackColor = value.ToArgb();
            }
            get
            {
                if (ViewSettings != null)
                {
                    return Color.FromArgb(ViewSettings.BackColor);
                }
                else
                {
                    return base.BackColor;
                }
            }
        }

        /// <summary>
        /// Stage order used for rendering. OnRenderScene draws the stages up to Stage2_Image and
        /// OnRenderEnd draws the rest. DrawStages exposes this same list, so changes to it affect
        /// both methods. Stage0_None is not in the list, so DrawTree never draws models assigned to
        /// it.
        /// </summary>
        private List<DrawStage> _drawStages = new List<DrawStage>()
                                              {
                                                  DrawStage.Stage1_PreImage,
                                                  DrawStage.Stage2_Image,
                                                  DrawStage.Stage3_PostImage,
                                                  DrawStage.stage4_Top,
                                              };

        public List<DrawStage> DrawStages { get { return _drawStages; }}
        

        protected override void OnPaint(PaintEventArgs e)
        {
            // While ChangeSignal reports Suspended, painting is skipped entirely, including the
            // base class's painting.
            if (ChangeSignal.Suspended)
                return;

            base.OnPaint(e);
        }

        protected virtual ImageDrawingArgs GetImageDrawingArgs(IRenderer renderer)
        {
            // Writes fresh renderer defaults, including the current view and projection matrices,
            // before each set of drawing arguments is built. Both render passes therefore see the
            // same transforms.
            renderer.Defaults = GetRendererDefaults();
            return new ImageDrawingArgs(renderer, this);
        }

        protected RendererDefaults GetRendererDefaults()
        {
            return new RendererDefaults()
            {
                ViewTx = ViewTransform,
                ProjectionTx = ProjectionTransform,
                DropShadowAlpha = Scene.AnnotationSettings.DropShadowAlpha,
                DropshadowWithDots = Scene.AnnotationSettings.DropShadowDots,
                DropShadowWithSimple = Scene.AnnotationSettings.DropShadowLines,
                DropShadowWithText = Scene.AnnotationSettings.DropShadowText,
                DropShadowX = Scene.AnnotationSettings.DropShadowX,
                DropShadowY = Scene.AnnotationSettings.DropShadowY,
            };
        }

        protected override void OnRenderScene(IRenderer renderer)
        {
            base.OnRenderScene(renderer);

            ImageDrawingArgs e = GetImageDrawingArgs(renderer);

            // Each stage walks the whole scene tree once. A model is drawn only in the pass that
            // matches its own stage.
            foreach (var stage in _drawStages)
                if (stage <= DrawStage.Stage2_Image)
                    DrawTree(e, Scene, stage, Scene.AnnotationSettings.DrawTypes);
        }

        protected override void OnRenderEnd(IRenderer renderer)
        {
            ImageDrawingArgs e = GetImageDrawingArgs(renderer);

            // The order of drawing here is: post-image stage trees, then the loose drawables, then
            // the selection border (only when Tool drawing is enabled), then visible child
            // controls that implement IDrawable.
            foreach (var stage in _drawStages)
                if (stage > DrawStage.Stage2_Image)
                    DrawTree(e, Scene, stage, Scene.AnnotationSettings.DrawTypes);

            foreach (var d in _drawables)
            {
                if ((d.DrawType & Scene.AnnotationSettings.DrawTypes) != 0)
                {
                    d.OnDraw(e);
                }
            }

            if ((Scene.AnnotationSettings.DrawTypes & DrawType.Tool) != 0)
            {
                DrawBorder(renderer);
            }

            foreach (Control c in Controls)
            {
                var drawable = c as IDrawable;
                if (drawable != null && c.Visible && (drawable.DrawType & Scene.AnnotationSettings.DrawTypes) != 0)
                {
                    drawable.OnDraw(e);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that draws a parent before its children within one stage. A model is
        /// drawn only if its stage matches, its DrawType overlaps the mask, its VisibleViews
        /// overlaps _fixedView and it reports itself visible here. Its children are still visited
        /// when it is not drawn, unless ShouldContainerDrawChildren is false.
        /// </summary>
        private void DrawTree(ImageDrawingArgs e, IDrawingModel model, DrawStage stage, DrawType types)
        {
            if (model.DrawStage==stage && (model.DrawType & types) != 0 && (model.VisibleViews & _fixedView) != 0 && model.IsVisibleInContainer(this))
                model.Draw(e);

            if (model.ShouldContainerDrawChildren)
            {
                foreach (var child in  model.GetSortedChildren(this))
                    DrawTree(e, child, stage, types);
            }
        }

        /// <summary>
        /// Draws a red outline only while this container has focus. World and view are identity,
        /// and the projection maps pixels with Y growing downward. The strip repeats its first
        /// vertex to close the loop. For a 200×100 viewport the corners are (1,1), (199,1),
        /// (199,99) and (1,99).
        /// </summary>
        protected virtual void DrawBorder(IRenderer renderer)
        {
            if (IsContainerSelected)
            {
                var width = renderer.Viewport.Width;
                var height = renderer.Viewport.Height;

                using (var vertices = GraphicsProvider.CreateVertexList3D(DrawingType.LineStrip))
                {
                    var p = new SimpleParams();
                    p.Renderer.WorldTransform = Matrix.Identity;
                    p.Renderer.ViewTransform = Matrix.Identity;
                    p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, renderer.Viewport.Width, renderer.Viewport.Height, 0, 0.0f, 1f);
                    p.Color = PixelValue.Red;
                    var inset = 1;
                    vertices.AddVertex(new Vector3(inset, inset, 0));
                    vertices.AddVertex(new Vector3(width - inset, inset, 0));
                    vertices.AddVertex(new Vector3(width - inset, height - inset, 0));
                    vertices.AddVertex(new Vector3(inset, height - inset, 0));
                    vertices.AddVertex(new Vector3(inset, inset, 0));
                    p.Vertices3D = vertices;
                    renderer.Draw(p);
                }
            }
        }


        public override Bitmap RenderToBitmap(DrawType drawTypes)
        {
            // Renders off screen into an ARGB texture the size of the control. The scene's
            // DrawTypes are swapped for the requested mask for the length of the render and then
            // restored. Rendering follows the same OnBeginScene, OnRenderScene and OnRenderEnd
            // order as normal painting. The pixels are read back before the render target is
            // restored.
            using (var renderTexture = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Width, Height, new PixelInfo(PixelType.ARGB)), 1))
            {
                var r = GraphicsProvider.GetRenderer(renderTexture);

                DrawType oldTypes = Scene.AnnotationSettings.DrawTypes;
                Scene.AnnotationSettings.DrawTypes = drawTypes;

                OnBeginScene();
                r.BeginScene();

                OnRenderScene(r);
                OnRenderEnd(r);

                r.EndScene();
                r.Flush(true);

                Scene.AnnotationSettings.DrawTypes = oldTypes;

                var bmp = (renderTexture.LockForReading(0) as PixelStream).ToBitmap(Width, Height);
                renderTexture.UnlockAll();
                r.RestoreRenderTarget();
                return bmp;
            }
        }

        public virtual byte[] RenderToByte(DrawType drawTypes)
        {
            // Same off-screen pass as RenderToBitmap. The locked pixels are returned as a byte
            // array through ToByte3D instead of as a Bitmap.
            using (var renderTexture = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Width, Height, new PixelInfo(PixelType.ARGB)), 1))
            {
                var r = GraphicsProvider.GetRenderer(renderTexture);

                DrawType oldTypes = Scene.AnnotationSettings.DrawTypes;
                Scene.AnnotationSettings.DrawTypes = drawTypes;

                OnBeginScene();
                r.BeginScene();

                OnRenderScene(r);
                OnRenderEnd(r);

                r.EndScene();
                r.Flush(true);

                Scene.AnnotationSettings.DrawTypes = oldTypes;

                var bmp = (renderTexture.LockForReading(0) as PixelStream).ToByte3D();
                renderTexture.UnlockAll();
                r.RestoreRenderTarget();
                return bmp;
            }
        }

        private bool IsMessagePending
        {
            get
            {
                NativeMessage msg;
                // Flags of 0 mean PM_NOREMOVE, and a null window handle means any window of the
                // calling thread. The call reports whether a message is waiting without taking it
                // off the queue.
                return NativeMethods.PeekMessage(out msg, IntPtr.Zero, 0, 0, 0);
            }
        }

        #region Mouse Processing

        const int WM_NCHITTEST = 0x0084;

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // This is called when the mouse pointer is moved outside the client area.
            // (E.g. moved over the Title Bar). Typically we ignore these, leaving
            // it up to the Scene Control to update the cursor when needed.

            if (m.Msg == WM_NCHITTEST)
            {
                // The hit-test message carries screen coordinates. PointToScreen(Point.Empty)
                // gives the client origin on screen, so subtracting it turns the cursor position
                // into client pixels.
                var x = WinHelperMethods.GET_X_LPARAM(m.LParam);
                var y = WinHelperMethods.GET_Y_LPARAM(m.LParam);

                // Convert mouse position to a position relative to the Scene Control
                var screenToClientPt = PointToScreen(Point.Empty);

                var mousePt = new Vector2(x - screenToClientPt.X, y - screenToClientPt.Y);
                // While a drag is under way on a model, no new hit test is done, so the drag stays
                // with that model even when the cursor moves off it.
                if (_modelHit != null && _dragState != DragState.None)
                {
                    m.Result = new IntPtr(1);
                    return;
                }

                if (HitTestTree(Scene, mousePt, out _modelHit))
                {
                    m.Result = new IntPtr(1);
                    this.Cursor = _modelHit.Cursor;
                    return;
                }

                // Each branch answers with 1 (HTCLIENT) and does not pass the message to the base
                // class, so the whole control is treated as client area. The cursor is reset when
                // nothing was hit.
                m.Result = new IntPtr(1);
                this.Cursor = DefaultCursor;
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Children are tested before their parent, in index order, and the first hit ends the
        /// search. A parent can therefore only be returned when none of its descendants was hit. A
        /// null model returns false with modelHit set to null.
        /// </summary>
        protected bool HitTestTree(IDrawingModel model, Vector2 mousePoint, out IDrawingModel modelHit)
        {
            if (model != null)
            {
                for (int i = 0; i < model.Children.Count; i++)
                {
                    var child = model.Children[i];
                    if (HitTestTree(child, mousePoint, out modelHit))
                        return true; // Stop testing other graphics
                }
                // For now, let only Visible models, also it only list annotations.
                if (model.IsVisibleInContainer(this) && model.DoesIntersect(mousePoint, this))
                {
                    modelHit = model;
                    return true;
                }
            }
            modelHit = null;
            return false;
        }

        /// <summary>
        /// Hooks for subclasses. They receive clicks and drags that the hit model does not handle
        /// itself through its own mouse mode.
        /// </summary>
        public virtual void ProcessMouseDrag(MouseDrawingArgs e) { }
        public virtual void ProcessMouseClick(MouseDrawingArgs e) { }


        #region DRAG STUFF

        // This algorithm forms a kind of "state machine" that decides 
        // when the starting of a drag has "expired" and we declare a 
        // drag complete and start a new one if necessary.

        private MouseButtons _mouseButtons;
        /// <summary>
        /// _mouseButtonsTotal collects every button pressed during one gesture. A click reports
        /// this combined set, and it is cleared when the gesture ends.
        /// </summary>
        private MouseButtons _mouseButtonsTotal;

        private DragState _dragState;
        private Point _screenLast;
        private bool _isContainerSelected;

        private Rectangle _dragRect = Rectangle.Empty;
        /// <summary>
        /// Lazy, so MouseToWorld runs only if a handler actually reads the world point.
        /// </summary>
        private Lazy<Vector3> _worldLast = new Lazy<Vector3>(() => Vector3.Zero);

        /// <summary>
        /// Returns false when no model is under the cursor, so the caller uses the base mouse
        /// handling. Otherwise the event advances the drag state machine. Example: a press at
        /// (100,100) moves to Clicking with a drag rectangle covering 97 to 103 on each axis. A
        /// move to (102,101) changes nothing. A move to (104,100) leaves the rectangle and starts a
        /// drag.
        /// </summary>
        private bool ProcessMouseEvent(Point location, MouseButtons newButtons)
        {
            if (_modelHit == null)
                return false; // message not going to us; should go to OnMouseDOWN or OnMouseMO.

            // Mouse down and mouse up change the button set, but a plain move does not. Comparing
            // against the set from the previous event tells the two apart.
            var buttonHit = (_mouseButtons != newButtons); // true if Mouse Down OR Mouse Up

            var stillDragging = _dragRect.Contains(location);
            var mouseCurrent = new Vector2(location.X, location.Y);
            var screenPoint = location;
            Lazy<Vector3> worldPoint = new Lazy<Vector3>(() => _modelHit.MouseToWorld(mouseCurrent, this)); 

            switch (_dragState)
            {
                case DragState.None:
                    // In Clicking, a second press without a release matches neither branch below,
                    // so it only updates the stored button set.
                    if (buttonHit)
                    {
                        // drag not allowed when button down.
                        _dragState = DragState.Clicking;
                        _worldLast = worldPoint;
                        _screenLast = screenPoint;
                        _dragRect = CreateDragRect(location);
                    }
                    else
                    {
                        _modelHit.OnMouseMove(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, newButtons, this));
                        _screenLast = screenPoint;
                        _worldLast = worldPoint;
                    }
                    break;
                case DragState.Clicking: // MouseDown captured or up but no movement so far
                    if (newButtons == MouseButtons.None)
                    {
                        // button up, not drag.
                        _dragState = DragState.None;
                        // The click reports every button pressed during the gesture. A
                        // left-and-right chord therefore fails the single-button checks in
                        // ModelClick and goes to ProcessMouseClick.
                        ModelClick(new MouseDrawingArgs(worldPoint, worldPoint, screenPoint, screenPoint, _mouseButtonsTotal, this)); // one shot click
                        _mouseButtonsTotal = MouseButtons.None;
                    }
                    else if (!buttonHit && !stillDragging)
                    {
                        // start drag
                        _dragState = DragState.Dragging;
                        ModelDrag(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, newButtons, this, DragOp.Start));
                        _screenLast = screenPoint;
                        _worldLast = worldPoint;
                    }
                    break;
                case DragState.Dragging: // drag in progress watching for button change
                    if (!buttonHit)
                    {
                        ModelDrag(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, newButtons, this, DragOp.None));
                        _screenLast = screenPoint;
                        _worldLast = worldPoint;
                    }
                    else if (newButtons == MouseButtons.None)
                    {
                        // drag finished
                        _dragState = DragState.None;
                        // Hook to Notify End of Drag
                        ModelDrag(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, _mouseButtons, this, DragOp.End));
                        _mouseButtonsTotal = MouseButtons.None;
                    }
                    else // transition to new drag within time limit
                    {
                        // A button was added or released while others are still held. The current
                        // drag is ended, and a new drag rectangle waits for the pointer to move
                        // out of it again.
                        _dragState = DragState.DragTransition;
                        ModelDrag(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, _mouseButtons, this, DragOp.End));
                        _screenLast = screenPoint;
                        _worldLast = worldPoint;
                        _dragRect = CreateDragRect(location);
                    }
                    break;
                case DragState.DragTransition:
                    if (newButtons == MouseButtons.None)
                    {
                        _dragState = DragState.None;
                        _mouseButtonsTotal = MouseButtons.None;
                    }
                        // Do not start new drag if button is already down
                    else if (buttonHit)
                    {
                        _dragRect = CreateDragRect(location);
                        _worldLast = worldPoint;
                        _screenLast = screenPoint;
                    }
                    else if (!stillDragging)
                    {
                        _dragState = DragState.Dragging; // back to dragging
                        ModelDrag(new MouseDrawingArgs(_worldLast, worldPoint, _screenLast, screenPoint, _mouseButtons, this, DragOp.End));
                        _screenLast = screenPoint;
                        _worldLast = worldPoint;
                    }
                    break;
            }
            // The button state is updated only after the switch, so every branch above compares
            // the new buttons with those of the previous event.
            _mouseButtons = newButtons;
            _mouseButtonsTotal |= newButtons;
            return true;
        }

        private void ModelDrag(MouseDrawingArgs e)
        {
            // Button tests are exact equality, so any combination of buttons falls through to
            // ProcessMouseDrag. A left drag on a ClickCreate model that is an IntelligentFreehand
            // is not forwarded anywhere.
            if ((e.Button == MouseButtons.Left) && ((_modelHit.MouseMode & AnnotationMouseMode.DragEdit) != 0))
                _modelHit.OnDragEdit(e); // editting existing model 
            else if ((e.Button == MouseButtons.Right) && ((_modelHit.MouseMode & AnnotationMouseMode.DragCreate) != 0))
                _modelHit.OnDragCreate(e); // creating new model - overwrite OnDragCreate if mousemode.dragcreate;
            else if (e.Button == MouseButtons.Left && (_modelHit.MouseMode & AnnotationMouseMode.ClickCreate) != 0)
            {
                if (!(_modelHit is IntelligentFreehand))
                    ProcessMouseDrag(e);// LEFT CLICK DRAG OPERATIONS
            }
            else
            {
                ProcessMouseDrag(e);
            }
        }
        private void ModelClick(MouseDrawingArgs e)
        {
            // A left click goes to OnClickCreate for ClickCreate models. A right click opens the
            // model's menu when it has one. Everything else, including multi-button clicks, goes
            // to the subclass hook.
            if ((e.Button == MouseButtons.Left) && ((_modelHit.MouseMode & AnnotationMouseMode.ClickCreate) != 0))
                _modelHit.OnClickCreate(e);
            else if ((e.Button == MouseButtons.Right) && _modelHit.HasClickMenu)
                _modelHit.OnClickMenu(e);
            else
                ProcessMouseClick(e); // one-click operations for other purposes
        }
        private Rectangle CreateDragRect(Point p)
        {
            const int inset = 3;
            var size = 2 * inset + 1;
            // A 7×7 square centred on the press point. Rectangle.Contains treats the right and
            // bottom edges as outside, so moving 4 pixels on either axis starts a drag.
            return new Rectangle(p.X - inset, p.Y - inset, size, size);
        }


        #endregion

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Capturing the mouse keeps move and up events arriving even after the pointer leaves
            // the control, so a gesture can always finish.
            if (!Capture)
                Capture = true;

            // Clicking a model takes focus, except for the cross-localize models.
            if (!Focused && _modelHit != null && !(_modelHit is CrossLocalize) && !(_modelHit is CrossLocalizeRotationHandle))
                Select();

            // The pressed button is added to the buttons already held. If no model takes the
            // event, the press is also kept as the zoom focus when it lands on the scene.
            if (!ProcessMouseEvent(e.Location, _mouseButtons | e.Button))
            {
                base.OnMouseDown(e);
                SetZoomFocusLocation(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!ProcessMouseEvent(e.Location, e.Button))
                base.OnMouseMove(e);
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The released button is removed from the held set. When it was the last one, the
            // state machine sees None and ends the click or drag.
            if (!ProcessMouseEvent(e.Location, _mouseButtons & ~e.Button))
                base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }


        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
        }

        #endregion

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Marks the container as selected for DrawBorder, and makes its layer and camera the
            // scene's current ones.
            _isContainerSelected = true;
            Scene.CurrentSeriesID = ActiveLayer;
            Scene.SelectedCamera = Camera;

            if (_scene.AnnotationSettings.CrossLocalizeVisible)
                _scene.ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool); // Drop Shadow and bottom cross.
            else
                Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            _isContainerSelected = false;

            // Repaints so the selection border disappears.
            Invalidate();
        }

        public bool IsContainerSelected { get { return _isContainerSelected; } }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Rescales the zoom to the new width, but only once a camera exists.
            if (Camera != null)
                AdjustZoom();
        }

        /// <summary>
        /// Returns NaN unless the screen pixel size is positive and the display has exactly one
        /// monitor. Otherwise the result is (10 / screen pixel size) × monitor SizeH / display
        /// BoundsH. For example, 0.5, 300 and 1200 give 20 × 300 / 1200 = 5. A divide-by-zero while
        /// the pixel size is measured is treated as a size of 0.
        /// </summary>
        public float GetTrueMagnification()
        {
            var imagePixelSize = GetMinImagePixelSize();
            float screenPixelSize;

            try
            {
                screenPixelSize = GetScreenPixelSize(Camera.WorldCenter);
            }
            catch (DivideByZeroException)
            {
                screenPixelSize = 0;
            }

            float mag = float.NaN;
            if (screenPixelSize > 0)
            {
                var display = this.Display;
                if (display != null && display.Monitors.Count == 1)
                {
                    var monitor = display.Monitors.First();

                    // compute equivalent zoom:
                    var multiplier = 10f/screenPixelSize;

                    var bounds_mms = multiplier*monitor.SizeH;
                    var bounds_pixels = display.BoundsH;

                    mag = bounds_mms / bounds_pixels;
                }
            }

            return mag;
        }

        public void SetTrueMagnification(float mag)
        {
            var display = this.Display;
            if (display != null && display.Monitors.Count == 1)
            {
                var monitor = display.Monitors.First();
                // Applies only with exactly one monitor. The zoom becomes 10 × SizeH / BoundsH;
                // for example, 300 and 1200 give 2.5.
                var worldPix = 10f * monitor.SizeH / display.BoundsH;
                this.ViewSettings.Zoom = worldPix;
            }
        }

        /// <summary>
        /// Ratio of the smallest image pixel to one screen pixel in world units. For example, 0.25
        /// / 0.5 gives 0.5. Returns NaN when the screen pixel size is 0, including when measuring
        /// it divides by zero.
        /// </summary>
        public float GetPixelMagnification()
        {
            var minImagePixSize = GetMinImagePixelSize();
            float screenPixelSize;

            try
            {
                screenPixelSize = GetScreenPixelSize(Camera.WorldCenter);
            }
            catch (DivideByZeroException)
            {
                screenPixelSize = 0;
            }

            float psize;

            if (screenPixelSize == 0)
            {
                psize = float.NaN;
            }
            else
            {
                psize = minImagePixSize / screenPixelSize;
            }
            return psize;
        }

        public virtual void ZoomToFill()
        {
            // ZoomMax is set first because it is derived from the fit, so both values follow the
            // current bounding box and camera.
            ViewSettings.ZoomMax = ComputeZoomOutMax();
            ViewSettings.Zoom = ComputeZoomFit();
        }

        public virtual void ZoomTo100()
        {
            ViewSettings.Zoom = GetMinImagePixelSize();
        }

        protected virtual void AdjustZoom()
        {
            // The zoom keeps its on-screen scale when the width changes. Going from 800 to 400
            // gives a ratio of 0.5, which doubles Zoom and ZoomMin. A zero width or an empty
            // previous size skips this, which avoids dividing by zero.
            ViewSettings.ZoomMax = ComputeZoomOutMax();

            if (!_lastsize.IsEmpty && Width > 0)
            {
                var ratio = Width / (float)_lastsize.Width;
                ViewSettings.Zoom = ViewSettings.Zoom * (1.0f / ratio);
                ViewSettings.ZoomMin = ViewSettings.ZoomMin * (1.0f / ratio);
            }
        }

        protected float ComputeZoomOutMax()
        {
            float factor = 1.0f;
            // Volume views may zoom out to twice the fitted value, while other views stop at the
            // fit.
            if ((FixedView & FixedView.GroupVolume) != 0)
                factor = 2.0f;
            return factor*ComputeZoomFit();
        }

        protected float ComputeZoomFit()
        {
            // Corners are transformed by view and projection only, with no viewport step or divide
            // by W. The largest absolute X or Y, padded by 5%, scales the current zoom. For
            // example, a zoom of 1 with an extent of 2 gives 1 × 2 × 1.05 = 2.1.
            var viewProjContainer = ViewTransform * ProjectionTransform;

            var maxCoordX = float.MinValue;
            var maxCoordY = float.MinValue;

            foreach (var corner in BoundingBox.GetCorners())
            {
                var containerPoint = Vector3.Transform(corner, viewProjContainer);
                maxCoordX = Math.Max(maxCoordX, Math.Abs(containerPoint.X));
                maxCoordY = Math.Max(maxCoordY, Math.Abs(containerPoint.Y));
            }

            var ZoomMargin = 1.05f;
            maxCoordX *= ZoomMargin;
            maxCoordY *= ZoomMargin;


            return ViewSettings.Zoom * Math.Max(maxCoordX, maxCoordY);
        }


        private void SetZoomFocusLocation(MouseEventArgs e)
        {
            // Only a CameraModel keeps a zoom focus. The click point is stored only when the ray
            // through it hits the scene's world bounding box.
            var cameraModel = Camera as CameraModel;
            if (cameraModel != null)
            {
                // (Only do focus if mouse click is on an image that exists in the scene)
                float t;
                if (!Scene.WorldBoundingBox.HasValue ||
                    !Ray.Intersects(UnprojectRay(e.X, e.Y), Scene.WorldBoundingBox.Value, out t))
                    return; // mouse point must intersect the 3D scene (assume scene doesn't have big holes)

                cameraModel.CameraZoomFocus = new Vector2(e.X, e.Y); // point is on image, so remember it for zooming later.    
            }
        }

        #region UpdateLabels

        public PatientLabelControl PatientLabelControl { get; set; }

        public void UpdatePatientSpecificLabels()
        {
            // Warning labels are added only when the scene has some. Demographics and study labels
            // are looked up by the active layer and passed as null when that layer has no entry.
            if (PatientLabelControl != null)
            {
                if ((Scene.WarningLabels != null) && (Scene.WarningLabels.Count > 0))
                {
                    PatientLabelControl.AddWarningLabels(this);
                    PatientLabelControl.UpdateWarningInfo(this, Scene.WarningLabels);
                }
                PatientLabelControl.UpdateDemographicsInfo(this, GetDemographicsLabels());
                PatientLabelControl.UpdateStudyInfo(this, GetStudyLabels());
            }
        }

        private IEnumerable<LabelBase> GetDemographicsLabels()
        {
            if (Scene.DemographicsLabels.ContainsKey(ActiveLayer))
                return Scene.DemographicsLabels[ActiveLayer];

            return null;
        }

        private IEnumerable<LabelBase> GetStudyLabels()
        {
            if (Scene.StudyLabels.ContainsKey(ActiveLayer))
                return Scene.StudyLabels[ActiveLayer];

            return null;
        }

        public void UpdateViewSpecificLabels()
        {
            // Sends the thickness label and the view-specific labels to the label control. Both
            // lists are rebuilt on every call.
            if (PatientLabelControl != null)
            {
                PatientLabelControl.UpdateThicknessInfo(this, GetThicknessLabels());
                PatientLabelControl.UpdateVolumeInfo(this, GetViewSpecificLabels());
            }
        }

        protected IEnumerable<LabelBase> GetThicknessLabels()
        {
            // A single slice-thickness label in the bottom-left corner, using the default control
            // font.
            var infoLabels = new List<LabelBase>();

            var sliceThicknessLabel = new SliceThicknessLabel();
            sliceThicknessLabel.Alignment = ContentAlignment.BottomLeft;
            sliceThicknessLabel.Color = Color.DarkGoldenrod;
            sliceThicknessLabel.FontFamily = Control.DefaultFont.FontFamily;
            sliceThicknessLabel.FontSize = Control.DefaultFont.Size;
            sliceThicknessLabel.NewLine = true;
            infoLabels.Add(sliceThicknessLabel);
            
            return infoLabels;
        }

        protected IEnumerable<LabelBase> GetViewSpecificLabels()
        {
            // The window/level label is always included, with its size taken from SystemFonts and
            // not from Control.DefaultFont. Orthographic views then add a magnification label, and
            // all other projections add a field-of-view label. All are placed in the bottom-right
            // corner.
            var infoLabels = new List<LabelBase>();

            var wlLabel = new WindowLevelLabel();
            wlLabel.Alignment = ContentAlignment.BottomRight;
            wlLabel.Color = Color.DarkGoldenrod;
            wlLabel.FontFamily = Control.DefaultFont.FontFamily;
            wlLabel.FontSize = SystemFonts.DefaultFont.Size;
            wlLabel.NewLine = true;

            infoLabels.Add(wlLabel);

            switch (ViewSettings.ProjectionType)
            {
                case ProjectionType.Orthographic:
                    var magLabel = new MagnificationLabel();
                    magLabel.Alignment = ContentAlignment.BottomRight;
                    magLabel.Color = Color.DarkGoldenrod;
                    magLabel.FontFamily = Control.DefaultFont.FontFamily;
                    magLabel.FontSize = Control.DefaultFont.Size;
                    magLabel.NewLine = true;

                    infoLabels.Add(magLabel);
                    break;
                default:
                    var fovLabel = new FOVLabel();
                    fovLabel.Alignment = ContentAlignment.BottomRight;
                    fovLabel.Color = Color.DarkGoldenrod;
                    fovLabel.FontFamily = Control.DefaultFont.FontFamily;
                    fovLabel.FontSize = Control.DefaultFont.Size;
                    fovLabel.NewLine = true;

                    infoLabels.Add(fovLabel);
                    break;
            }
            return infoLabels;
        }

        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Processing the ESC key must be done at this level; not in OnKey methods.
            // (The OnKey (etc) are only processed if the control has focus).

            if (msg.Msg == 0x0100 || msg.Msg == 0x104) // Message.WM_KEYDOWN || Message.WM_SYSKEYDOWN
                if (keyData == Keys.Escape)
                {
                    // Escape removes a model that is still being created, and the key is then
                    // still passed to the base class.
                    CancelModelCreation();
                }
            return base.ProcessCmdKey(ref msg, keyData);

        }

        private void CancelModelCreation()
        {
            // Only direct scene children are searched. The first one whose ModelValid is false is
            // removed, so each Escape press cancels at most one model.
            if (Scene == null || Scene.Children == null) return;
            DrawingModel newModel = null;

            foreach (DrawingModel child in Scene.Children)
                if (child.ModelValid == false)
                {
                    newModel = child;
                    break;
                }

            if (newModel != null) 
                newModel.RemoveFromParent();

        }

        /// <summary>
        /// Subclasses can override this to report rendering-time limits. The base version always
        /// returns true.
        /// </summary>
        public virtual bool RenderingTimeOK() { return true; }

        /// <summary>
        /// Explicit interface member that exposes the control collection through
        /// IDrawingContainer.
        /// </summary>
        Control.ControlCollection IDrawingContainer.Controls
        {
            get { return Controls; }
        }
    }
}
