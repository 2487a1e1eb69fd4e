/*
 * Draws and drags the cross-localizer for one camera. The slab faces of that camera's image plane
 * are intersected with each view's drawing plane and clipped to the viewport. CrossLocalize takes
 * its plane from the camera and re-fires the camera's change signal as its own, so views redraw
 * when the camera moves. While its camera is the scene's selected camera, the lines are
 * full-length and red and a child handle shows rotation grips; otherwise they are light-blue stubs
 * near the viewport edges. Dragging a line moves the camera along the plane normal, and dragging a
 * grip rotates the camera about the view's forward axis, snapping to 15-degree steps while Shift
 * is held.
 */
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Draw the planes for all the orthogonal views of a MPR stack.
    /// 
    /// This DrawingModel is meant to be added to the Drawings collection
    /// of ImagePresentation.  The Drawings collection takes care of
    /// translating the models to the image-pixel coordinate system.
    /// 
    /// Normally, MPR views (along a particular dimension) do not draw
    /// other planes.  However, the MPR-3D orientation view <J> will
    /// draw the three orthogonal planes, with true positions and 
    /// orientations.
    /// 
    /// Normally, 3D views (Volume_3D) do not drawn any MPR stack.
    /// However, the MPR-3D orientation view will draw them.
    /// </summary>
    public class CrossLocalize : CrossPlaneModel
    {
        /// <summary>
        /// Color used while this localizer's camera is the selected camera; Draw picks between the
        /// two colors on each call.
        /// </summary>
        static PixelValue SelectedColor = PixelValue.Red;
        /// <summary>
        /// Color used for localizers of cameras that are not selected, and also the starting color
        /// set by the constructor.
        /// </summary>
        static PixelValue NonSelectedColor = PixelValue.FromArgb(System.Drawing.Color.LightSteelBlue.ToArgb());

        /// <summary>
        /// Source of the plane; both plane properties read the camera's current image plane on
        /// every call, so no plane is cached here.
        /// </summary>
        ICamera _camera;
        public ICamera Camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        public override string Name
        {
            get { return "Cross Localize Plane"; }
        }

        public override Plane CrossPlane
        {
            // Converts the camera's world image plane into this model's local frame, so
            // WorldCrossPlane does not need the base ToWorldTransform round trip.
            get { return Plane.Transform(_camera.ImagePlane, FromWorldTransform); }
        }

        public override Plane WorldCrossPlane
        {
            get { return _camera.ImagePlane; }
        }

        public bool IsActive(IDrawingContainer container)
        {
            // The container argument is not used: the result only depends on whether this camera
            // is the scene's selected camera, so it is the same in every view.
            return _camera == (TopModel as SceneModel).SelectedCamera;
        }

        #region constructors

        public CrossLocalize(ICamera camera)
        {
            DrawType = DrawType.Tool;
            Color = NonSelectedColor;
            _camera = camera;

            // Relays camera changes so that any container showing this localizer is told to redraw
            // when the camera moves or rotates.
            _camera.ChangeSignal.Fired += ChangeSignal_Fired;

            // add rotation handle
            var rotationHandle = new CrossLocalizeRotationHandle(this);
            // An identity transform gives the handle the same coordinate frame as the localizer,
            // so its world points match the localizer's.
            rotationHandle.ToParentTransform = Matrix.Identity;

            Children.Add(rotationHandle);
        }

        void ChangeSignal_Fired(object sender, ChangeSignalArgs e)
        {
            ChangeSignal.Fire(e.DrawingContainer, e.Rapid);
        }
        #endregion constructors

        #region overrides
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // The scene-wide annotation switch hides the localizer in every container before any
            // view-type checks run.
            if (!container.Scene.AnnotationSettings.CrossLocalizeVisible) 
                return false;

            // Curved-MPR cameras are shown only in cross-curve views. Other cameras are shown only
            // in orthogonal MPR views whose drawing plane is not parallel to the camera plane.
            if (Camera.FixedView == FixedView.CurvedMPR)
            {
                return container.FixedView == FixedView.CrossCurve;
            }
            else
            {
                return (container.FixedView & FixedView.GroupMprOrtho) != 0 && base.IsVisibleInContainer(container);
            }
        }

        public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
        {
            // Orientation, curved-MPR 3D and cross-curve views redraw on every change. Other views
            // redraw when the base rule says so or when the view uses this same camera.
            if (container.FixedView == FixedView.Orientation_3D
                || container.FixedView == FixedView.CurvedMPR_3D
                || container.FixedView == FixedView.CrossCurve)
            {
                return true;
            }

            return base.ShouldRedrawOnChange(container, e) || container.Camera == _camera;
        }

        protected override IEnumerable<Line> GetLinesToDraw(IDrawingContainer container)
        {
            // The slab's front and back faces are the camera plane shifted by half the slab
            // thickness along its normal. For example, thickness 4 puts them at +2 and -2 along
            // the normal; thickness 0 makes both faces coincide.
            var planeFront = Plane.Transform(WorldCrossPlane, Matrix.Translation(WorldCrossPlane.Normal * _camera.ViewSettings.Thickness/2));
            var planeBack = Plane.Transform(WorldCrossPlane, Matrix.Translation(-WorldCrossPlane.Normal * _camera.ViewSettings.Thickness / 2));

            var lines = GetLinesForPlane(container, planeFront);
            lines.AddRange(GetLinesForPlane(container, planeBack));

            return lines;
        }

        protected override List<Line> GetLinesForPlane(IDrawingContainer container, Plane plane)
        {
            var viewport = container.Viewport;
            // Stub length for inactive localizers is a tenth of the smaller viewport side; for
            // example, an 800 by 600 viewport gives 60 pixels.
            int pad = Math.Min(viewport.Width, viewport.Height) / 10;

            // Line where this face cuts the view's drawing plane, before clipping to the viewport
            // inset by 5 pixels.
            Line line = Line.FromPlanesIntersection(plane, container.DefaultDrawingPlane);

            // clip so it is always on the screen (for hit testing)
            foreach (var frustumPlane in GetFrustumPlanes(container, 5))
            {
                line = Line.Clip(line, frustumPlane);
            }

            var lines = new List<Line>();
            if (IsActive(container))
            {
                // full-length
                lines.Add(line);
            }
            else
            {
                // half-length
                foreach (var frustumPlane in GetFrustumPlanes(container, pad))
                {
                    // only clip if it's going in-opposite directions for more than 1/10th of a degree, because
                    // otherwise it could be really long (i.e. if it's nearly parallel to a frustum plane), or never finish if the lines never go opposite directions
                    if (Math.Abs(Vector3.Dot(frustumPlane.Normal, line.Direction)) > .001f)
                    {
                        // Clipping against the negated side plane keeps the part of the line lying
                        // between that side's 5-pixel and pad-pixel insets. This gives a short
                        // stub at each edge the line crosses; a side the line never reaches yields
                        // an empty line, which is dropped.
                        var clippedLine = Line.Clip(line, -frustumPlane);
                        if (!clippedLine.IsEmpty)
                        {
                            lines.Add(clippedLine);
                        }
                    }
                }
            }
            return lines;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            // Recomputed on each draw, so selecting another camera recolors the lines at the next
            // redraw without any extra bookkeeping.
            Color = IsActive(e.Container) ? SelectedColor : NonSelectedColor;
            base.Draw(e);
        }

        protected override void DoMove(MouseDrawingArgs mouseArgs)
        {
            base.DoMove(mouseArgs);
            // WorldOffset is this drag event's mouse movement; a zero offset returns without
            // firing a change.
            var move = mouseArgs.WorldOffset;

            if (move == Vector3.Zero) return;

            // The amount is the movement projected onto the plane normal, with its sign flipped.
            // For example, normal (0,0,1) and movement (1,2,3) give -3.
            Single amount = -Vector3.Dot(CrossPlane.Normal, move);
            if (amount != 0)
            {
                CameraModel cameraModel = _camera as CameraModel;
                if (cameraModel != null)
                {
                    // MoveInOut is given the whole scene's world bounding box; when the scene has
                    // none, the camera is left where it is, but the change below still fires.
                    BoundingBox? bb = cameraModel.TopModel.WorldBoundingBox;
                    if (bb.HasValue) cameraModel.MoveInOut(amount, bb.Value);
                }
            }

            // Fires a non-rapid change for the dragging container even when the camera did not
            // move.
            ChangeSignal.Fire(mouseArgs.DrawingContainer, false);
        }
        #endregion overrides

        /// <summary>
        /// Empty override, so the localizer adds no items to the context menu.
        /// </summary>
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
        }
    }

    /// <summary>
    /// Cross localize rotation handle
    /// </summary>
    public class CrossLocalizeRotationHandle 
        : DrawingModel
    {
        #region Settings
        /// <summary>
        /// Sizes in screen pixels, shared by every rotation handle through the static instance and
        /// editable through the Settings dialog.
        /// </summary>
        class Settings : SettingsBase
        {
            /// <summary>
            /// Grips sit where the plane line meets the viewport inset by this many pixels.
            /// </summary>
            public int _distFromEdge = 30;
            public int _edgeHandleSize = 15;
            public int _pivotHandleSize = 5;
            /// <summary>
            /// Hit radius around each grip, in screen pixels, converted to world units at the mouse
            /// point.
            /// </summary>
            public int _mouseRadius = 10;
        }

        static Settings _settings = new Settings();
        #endregion Settings

        /// <summary>
        /// Localizer that owns this handle; its camera, color, visibility and active state drive
        /// everything the handle does.
        /// </summary>
        CrossLocalize _localize;
        /// <summary>
        /// Grip icon texture, created on the first draw from that draw's renderer.
        /// </summary>
        ITexture2D _icon;
        /// <summary>
        /// Angle readout shown next to the mouse while OnDragEdit runs.
        /// </summary>
        LabelModel _angleLabelMod;

        void SetupAngleLabel()
        {
            // The label is a child model, red at 9.5 points, and starts hidden so it shows only
            // during a rotate drag.
            _angleLabelMod = new LabelModel();
            _angleLabelMod.Color = PixelValue.Red;
            _angleLabelMod.Alignment = ContentAlignment.TopLeft;
            _angleLabelMod.Font.Size = 9.5f;
            Children.Add(_angleLabelMod);

            _angleLabelMod.Visible = false;
        }

        public CrossLocalizeRotationHandle(CrossLocalize localize)
        {
            _localize = localize;
            // Copied once at construction, so a later change to the localizer's DrawType does not
            // reach the handle.
            DrawType = _localize.DrawType;
            SetupAngleLabel();
        }

        void LoadImages(IRenderer renderer)
        {
            // Builds an ARGB texture the size of the embedded bitmap and copies the pixels into
            // it. TrackDisposable ties the texture's lifetime to this model.
            var stream = PixelStream.FromBitmap(Bitmaps.GetBitmap("rotate-cw.png"));
            _icon = renderer.GraphicsProvider.CreateSingleTexture2D(new PixelRegion(stream.PixelRegion.Width, stream.PixelRegion.Height, PixelType.ARGB), 1);
            stream.Fill(_icon.LockForWriting());
            _icon.UnlockAll();

            TrackDisposable(_icon);
        }

        public override PixelValue Color
        {
            // Reads the localizer's color, so the grips follow its red or blue state set in
            // CrossLocalize.Draw.
            get { return _localize.Color; }
            set { base.Color = value; }
        }

        public override bool ModelValid
        {
            get { return true; }
        }

        public override string Name
        {
            get { return "Rotation Handle"; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // Grips appear only where the localizer itself is visible and its camera is the
            // selected one.
            return _localize.IsVisibleInContainer(container) && _localize.IsActive(container);
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            var worldMouse = MouseToWorld(mousePoint, container);

            // Converts the 10-pixel hit radius into world units at the mouse position, so the hit
            // area keeps the same screen size at any zoom.
            float threshold = container.GetScreenPixelSize(worldMouse) * _settings._mouseRadius;

            foreach (var handle in GetRotationHandles(container))
            {
                if (Vector3.Distance(worldMouse, handle) < threshold)
                {
                    return true;
                }
            }

            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            // Draws the icon at each grip end plus a smaller dot at the pivot point, only while
            // the localizer is active.
            if (_localize.IsActive(e.Container))
            {
                if (_icon == null)
                    LoadImages(e.Renderer);

                foreach (var handle in GetRotationHandles(e.Container))
                {
                    e.Renderer.DrawDot(handle, _settings._edgeHandleSize, Color, _icon);
                }

                e.Renderer.DrawDot(GetRotationCenter(e.Container), _settings._pivotHandleSize, Color);
            }
        }

        /// <summary>
        /// Each drag event applies the incremental rotation given by the change in mouse angle
        /// about the pivot. Separately, it computes the localizer's total angle from its default
        /// orientation for the readout and for snapping.
        /// </summary>
        public override void OnDragEdit(MouseDrawingArgs args)
        {
            var container = args.DrawingContainer;
            var containerCam = container.Camera;
            var localizeCam = _localize.Camera;

            // convert mouse movement vectors to 2D in rotation center coordinate system
            var center = GetRotationCenter(container);
            // The pivot's position in container (screen) coordinates, which the mouse points below
            // are compared with.
            var rotationOriginWorld = container.TransformWorldToContainer(center);
            // Screen Y grows downward, so the Atan2 calls below flip Y to make counterclockwise
            // angles positive. For example, the mouse moving from right of the pivot (0) to
            // straight above it (π/2) gives +π/2.
            var mousePointLast = new Vector2(args.ScreenLast.X, (float)args.ScreenLast.Y);
            var mousePointCurrent = new Vector2(args.ScreenCurrent.X, (float)args.ScreenCurrent.Y);

            // get angle
            var rotationAngle = Math.Atan2(rotationOriginWorld.Y - mousePointCurrent.Y, mousePointCurrent.X - rotationOriginWorld.X) -
                Math.Atan2(rotationOriginWorld.Y - mousePointLast.Y, mousePointLast.X - rotationOriginWorld.X);
            
            // get rotation axis
            var cam1 = CameraModel.CreateCamera(localizeCam.FixedView);
            // Fresh default cameras for the localizer's and the view's fixed views give the
            // unrotated reference planes.
            var cam2 = CameraModel.CreateCamera(containerCam.FixedView);

            var plane1 = cam1.ImagePlane;
            var plane2 = cam2.ImagePlane;
            var planeMine = localizeCam.ImagePlane;

            // line1 is where the default localizer plane meets the default view plane, and line2
            // is where the current localizer plane meets it. The angle between them is the total
            // rotation shown to the user.
            var line1 = Line.FromPlanesIntersection(plane2, plane1);
            var line2 = Line.FromPlanesIntersection(plane2, planeMine);

            var cross = Vector3.Cross(Vector3.Normalize(line1.Direction), Vector3.Normalize(line2.Direction));
            // atan2 # for sign bit not working with our vectors, maybe because they're almost the same vector?
            var rotationAngle3d = Math.Acos(Vector3.Dot(Vector3.Normalize(line1.Direction), Vector3.Normalize(line2.Direction)));
            // Acos only gives 0 to 180 degrees, so the sign is taken from whether the cross
            // product points along the view's forward direction.
            if (Vector3.Dot(cross, containerCam.CameraForward) > 0)
                rotationAngle3d *= -1;

            rotationAngle3d *= 180 / Math.PI;

            // snapping to axes. convert to degress
            bool snap = (Control.ModifierKeys.HasFlag(Keys.Shift));
            if (snap)
            {
                // Snapping works when the total angle is within 2 degrees of a multiple of 15. For
                // example, 16.8 gives mod 1.8 and snaps to 15; 43.5 gives mod 13.5 and snaps to
                // 45; -16.8 gives mod 1.8 and snaps to -15.
                var period = 15;
                var mag = 2f;
                var mod = Math.Abs(rotationAngle3d % period);
                if(mod < mag || mod > period-mag)
                {
                    double snapAngle;
                    if(mod < mag)
                    {
                        if (rotationAngle3d < 0) snapAngle = rotationAngle3d + mod;
                        else if(rotationAngle3d > 0) snapAngle = rotationAngle3d - mod;
                        else snapAngle = rotationAngle3d;
                    }
                    else
                    {
                        if (rotationAngle3d < 0) snapAngle = rotationAngle3d - (period - mod);
                        else if(rotationAngle3d > 0) snapAngle = rotationAngle3d + (period-mod);
                        else snapAngle = rotationAngle3d;
                    }
                    // The snap correction is added, in radians, to this event's incremental
                    // rotation, so the applied rotation lands the plane on the snapped angle.
                    rotationAngle += (snapAngle - rotationAngle3d) * (Math.PI/180);
                    rotationAngle3d = snapAngle;
                }
            }

            // The label's alignment depends on which viewport quadrant the mouse is in. In the
            // lower quadrants it is also nudged 10 pixels horizontally toward the center; a mouse
            // exactly on a center line falls to the last case.
            _angleLabelMod.Visible = true;
            // flippy stuff so label doesn't go off screen
            if (mousePointCurrent.Y < args.DrawingContainer.Viewport.Height / 2
                && mousePointCurrent.X < args.DrawingContainer.Viewport.Width / 2)
            {
                _angleLabelMod.Alignment = ContentAlignment.BottomLeft;
            }
            else if (mousePointCurrent.Y < args.DrawingContainer.Viewport.Height / 2
                && mousePointCurrent.X > args.DrawingContainer.Viewport.Width / 2)
            {
                _angleLabelMod.Alignment = ContentAlignment.BottomRight;
            }
            else if (mousePointCurrent.Y > args.DrawingContainer.Viewport.Height / 2
                && mousePointCurrent.X < args.DrawingContainer.Viewport.Width / 2)
            {
                mousePointCurrent.X += 10;
                _angleLabelMod.Alignment = ContentAlignment.TopLeft;
            }
            else
            {
                mousePointCurrent.X -= 10;
                _angleLabelMod.Alignment = ContentAlignment.TopRight;
            }
            
            // Anchors the label at the mouse position mapped onto the view's drawing plane.
            _angleLabelMod.ToParentTransform = Matrix.Translation(MouseToWorld(mousePointCurrent, args.DrawingContainer));
            _angleLabelMod.Text = string.Format("{0:0.00} °", rotationAngle3d); 

            // perform the rotation
            if (rotationAngle != 0)
            {
                // Rotates about the pivot: translate the pivot to the origin, rotate by the
                // negated angle about the view's forward axis, then translate back. The result is
                // appended to the camera's existing transform.
                var transform = Matrix.Translation(-center) * Matrix.RotationAxis(containerCam.CameraForward, (float)-rotationAngle) * Matrix.Translation(center);
                localizeCam.ToParentTransform = localizeCam.ToParentTransform * transform;

                // The localizer's camera fires a rapid change for all views. The view's own camera
                // fires one limited to the post-image tool stage, so only the overlays redraw
                // there.
                localizeCam.ChangeSignal.Fire(null, true);
                containerCam.ChangeSignal.Fire(args.DrawingContainer, true, DrawStage.Stage3_PostImage, DrawType.Tool);
            }

            // Hidden again before returning, so the readout is shown only while this call runs.
            _angleLabelMod.Visible = false;
        }

        protected Vector3 GetRotationCenter(IDrawingContainer container)
        {
            // Crossing the localizer's forward with (its forward × the view's forward) gives a
            // direction that lies in the localizer plane and tilts toward the view's forward. A
            // line from the localizer's center along it is then met with the drawing plane.
            var center = Vector3.Cross(Vector3.Cross(_localize.Camera.CameraForward, container.Camera.CameraForward),
                                       _localize.Camera.CameraForward);

            Vector3 absCenter;
            Line.Intersects(Line.NewLine(_localize.Camera.WorldCenter, center), container.DefaultDrawingPlane, out absCenter);
            return absCenter;
        }

        protected IEnumerable<Vector3> GetRotationHandles(IDrawingContainer container)
        {
            // Grips are the two ends of the plane line after clipping to the viewport inset by
            // _distFromEdge pixels, so there are either two grips or none.
            var planeLine = Line.FromPlanesIntersection(_localize.WorldCrossPlane, container.DefaultDrawingPlane);

            // clip once per edge of frustum
            foreach (var frustumPlane in CrossPlaneModel.GetFrustumPlanes(container, _settings._distFromEdge))
            {
                planeLine = Line.Clip(planeLine, frustumPlane);
            }

            // check that line was not culled
            if (planeLine.Type == LineType.Segment)
            {
                yield return planeLine.Point1;
                yield return planeLine.Point2;
            }
        }

        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            // The Settings item appears only in beta builds; the dialog edits the shared static
            // settings, so its changes affect every rotation handle.
            if (Licensing.IsBeta)
            {
                var localize = new ToolStripMenuItem("Settings...");
                menu.Add(localize);
                localize.Click += (sender, e) =>
                    {
                        var dialog = new SettingsDialog(_settings);
                        container.TrackDialog(dialog, DialogPositioning.DockControl);
                        dialog.Show();
                    };
            }
        }
    }
}
