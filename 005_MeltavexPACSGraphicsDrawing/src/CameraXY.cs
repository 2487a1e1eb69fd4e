/*
 * A 2D camera that looks straight down the Z axis and keeps pan, zoom and roll as changes to its
 * own ToParentTransform. Its direction vectors are derived on each read: backward is fixed at +Z,
 * while up and right come from the world transform. AddMovingOperation is the single entry for
 * user moves, and each move ends by firing ChangeSignal for the container. The camera never draws,
 * is never hit by the mouse, and asks for a redraw only in the container that uses it.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class CameraXY : DrawingModel, ICamera
    {
        private ViewSettings _viewSettings = new ViewSettings();
        public CameraXY()
        {
            DrawType = DrawType.None;
            DrawStage = DrawStage.Stage0_None;
        }
        public FixedView FixedView
        {
            get;
            set;
        }
        public ViewSettings ViewSettings
        {
            get
            {
                return _viewSettings;
            }
            set
            {
                _viewSettings = value;
            }
        }
        /// <summary>
        /// The eye sits ViewSettings.Distance units behind the focus along +Z. For example, a world
        /// center of (10,20,0) and a distance of 50 give (10,20,50).
        /// </summary>
        public Vector3 CameraPosition
        {
            get
            {
                return WorldCenter + ViewSettings.Distance * CameraBackward;
            }
        }
        public Vector3 CameraFocus
        {
            get
            {
                return WorldCenter;
            }
        }
        public Vector3 CameraForward
        {
            get
            {
                return -CameraBackward;
            }
        }
        public Vector3 CameraBackward
        {
            get
            {
                // Fixed in world space, so rolling or zooming never tilts the viewing axis; only
                // CameraUp and CameraRight follow ToWorldTransform.
                return Vector3.UnitZ;
            }
        }
        public Vector3 CameraUp
        {
            get
            {
                // TransformNormal ignores translation, so panning does not change this vector, but
                // roll turns it and zoom scales it, so it is not normalized.
                return Vector3.TransformNormal(Vector3.UnitY, ToWorldTransform);
            }
        }
        public Vector3 CameraDown
        {
            get
            {
                return -CameraUp;
            }
        }
        public virtual Vector3 CameraLeft
        {
            get
            {
                return -CameraRight;
            }
        }
        public virtual Vector3 CameraRight
        {
            get
            {
                return Vector3.TransformNormal(Vector3.UnitX, ToWorldTransform);
            }
        }
        public Vector3 LightDirection { get; set; }
        public Plane ImagePlane
        {
            get
            {
                // The image plane is the world Z = 0 plane, whatever the camera transform.
                return new Plane(Vector3.UnitZ, 0f);
            }
        }

        public float MaxZ
        {
            get { return 100; }
        }

        public float MinZ
        {
            get { return 0.1f; }
        }

        public override bool ModelValid
        {
            get { return true; }
        }

        public override string Name
        {
            get { return "Camera"; }
        }

        /// <summary>
        /// The projection is identity; all placement of the view is carried by the view matrix
        /// below.
        /// </summary>
        public Matrix GetProjectionMatrix(Viewport viewport, float pixelWidthDivHeight)
        {
            return Matrix.Identity;
        }

        public Matrix GetViewMatrix()
        {
            return FromWorldTransform;
        }
        /// <summary>
        /// Every case except Thickness and CutAngle puts a new transform in front of
        /// ToParentTransform. Operations not listed in the switch change nothing but still fire
        /// ChangeSignal.
        /// </summary>
        public void AddMovingOperation(MovingOperation op, float delta, IDrawingContainer container)
        {
            switch (op)
            {
                case MovingOperation.Thickness:
                    MoveThickness(delta);
                    break;
                case MovingOperation.Roll:
                    // Roll is a rotation about Z only, by delta radians.
                    ToParentTransform = Matrix.RotationYawPitchRoll(0, 0, delta) * ToParentTransform;
                    break;
                case MovingOperation.Zoom:
                    // Delta is a relative change. For example, 0.2 becomes a factor of 1.2 on X
                    // and Y, and Z stays at 1.
                    delta = 1 + delta;
                    ToParentTransform = Matrix.Scaling(delta, delta, 1) * ToParentTransform;
                    break;
                case MovingOperation.Horizontal:
                    // A pixel delta is turned into half-viewport units. For example, 100 px on an
                    // 800 px wide viewport gives 0.25, which is applied along -X.
                    delta /= container.Viewport.Width / 2;
                    ToParentTransform = Matrix.Translation(-Vector3.UnitX * delta) * ToParentTransform;
                    break;
                case MovingOperation.Vertical:
                    // This uses the same half-viewport scaling as Horizontal, but along +Y.
                    delta /= container.Viewport.Height / 2;
                    ToParentTransform = Matrix.Translation(Vector3.UnitY * delta) * ToParentTransform;
                    break;
                case MovingOperation.CutAngle:
                    ChangeCutAngle(delta);
                    break;
            }
            // The second argument is false here, while drawing models pass true when they change
            // themselves.
            ChangeSignal.Fire(container, false);
        }
        /// <summary>
        /// This changes nothing unless the parent is a SceneModel that has a SplineModel
        /// descendant, and only the first such spline is adjusted.
        /// </summary>
        protected virtual void ChangeCutAngle(float delta)
        {
            if (Parent is SceneModel)
            {
                SplineModel splineModel = (Parent as SceneModel).GetFirstDecendantOfType<SplineModel>();
                if (splineModel != null)
                {
                    splineModel.CutAngle += delta;
                }
            }
        }
        private void MoveThickness(float delta)
        {
            // The old thickness is kept before the change, so other code can compare the two
            // values.
            _viewSettings.LastThickness = _viewSettings.Thickness;
            _viewSettings.Thickness += delta;
            // Thickness never goes below 1. For example, 1.5 with delta -2 gives -0.5, which is
            // clamped to 1.
            if (_viewSettings.Thickness < 1)
            {
                _viewSettings.Thickness = 1;
            }
        }
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return false;
        }
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return false;
        }
        /// <summary>
        /// The camera redraws only in a container whose Camera is this exact instance.
        /// </summary>
        public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
        {
            return container.Camera == this;
        }
        public void Reset(IDrawingContainer container)
        {

        }
        public override void Draw(ImageDrawingArgs e)
        {

        }
    }
}
