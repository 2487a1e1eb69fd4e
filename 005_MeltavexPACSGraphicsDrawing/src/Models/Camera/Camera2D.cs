/*
 * Orthographic 2D camera whose view comes from its own model transform. Forward is local +Z and up
 * is local +Y, both carried into world space, and the eye sits ViewSettings.Distance behind the
 * world centre. ToParentTransform wraps the stored transform with a mapping between a unit square
 * centred on the origin and the image's pixel grid. GetViewMatrix and GetProjectionMatrix turn
 * this pose and ViewSettings into renderer matrices. The camera itself is never drawn, picked or
 * shown in a container.
 */
using System.Windows.Media.Media3D;


namespace Meltavex.PACS.Graphics.Drawing.Models.Camera
{
    public class Camera2D : DrawingModel, ICamera
    {
        private IImage _image;

        public IImage Image
        {
            get { return _image; }
            set { _image = value; }
        }
        
        public FixedView FixedView
        {
            get { return FixedView.TwoD; }
            set{}
        }

        private ViewSettings _viewSettings = new ViewSettings();

        public ViewSettings ViewSettings
        {
            get { return _viewSettings; }
            set { _viewSettings = value; }
        }
        
        /// <summary>
        /// The eye point is the world centre moved back Distance units along the forward axis. E.g.
        /// centre (0,0,0), forward (0,0,1) and Distance 10 give (0,0,-10).
        /// </summary>
        public Vector3 CameraPosition
        {
            get
            {
                return WorldCenter - _viewSettings.Distance * CameraForward;
            }
        }

        public Vector3 CameraFocus
        {
            get { return WorldCenter; }
        }

        public Vector3 CameraForward
        {
            get{ return Vector3.TransformNormal(Vector3.UnitZ, ToWorldTransform); }
        }

        public Vector3 CameraUp
        {
            get { return Vector3.TransformNormalOrtho(Vector3.UnitY, ToWorldTransform); }
        }

        public Vector3 CameraRight
        {
            get { return Vector3.Cross(CameraForward, CameraUp); }
        }

        public Vector3 LightDirection
        {
            get
            {
                return Vector3.UnitZ;
            }
            set { }
        }

        /// <summary>
        /// The plane passes through the world centre, with its normal pointing back toward the eye,
        /// opposite CameraForward.
        /// </summary>
        public Plane ImagePlane
        {
            get { return new Plane(WorldCenter, -CameraForward ); }
        }

        public float MaxZ
        {
            get { return _viewSettings.Far; }
        }

        public float MinZ
        {
            get { return _viewSettings.Near; }
        }

        /// <summary>
        /// The ortho volume is the viewport's pixel size times Zoom, so a larger Zoom covers more
        /// of the world, and the height is divided by the pixel aspect ratio. E.g. an 800x600
        /// viewport with Zoom 2 and ratio 1 gives 1600x1200; ratio 2 gives 1600x600.
        /// </summary>
        public Matrix GetProjectionMatrix(Graphics.Viewport viewport, float pixelWidthDivHeight)
        {
            return Matrix.OrthoRH(
                (viewport.Width * _viewSettings.Zoom),
                (viewport.Height * _viewSettings.Zoom) / pixelWidthDivHeight,
                _viewSettings.Near,
                _viewSettings.Far);
        }

        public Matrix GetViewMatrix()
        {
            return Matrix.LookAtRH(CameraPosition, CameraFocus, CameraUp );
        }

        public void AddMovingOperation(MovingOperation op, float delta, IDrawingContainer container)
        {
            
        }

        public void Reset(IDrawingContainer container)
        {

        }

        public override Vector3 WorldCenter
        {
            get
            {
                return base.WorldCenter;
            }
        }

        /// <summary>
        /// The getter appends the normalized-to-image mapping and the setter removes it with the
        /// inverse. A value reads back as set only while Image stays the same in between.
        /// </summary>
        public override Matrix ToParentTransform
        {
            get
            {
               return base.ToParentTransform * NormalizedToImageTransform;
            }
            set
            {
                base.ToParentTransform = value * ImageToNormalizedTransform;
            }
        }

        /// <summary>
        /// With the left factor applied first, the centred unit square is shifted to span 0..1 and
        /// then scaled by pixel size. For a 512-wide image, x -0.5 maps to 0 and x 0.5 maps to 512.
        /// With no image, both mappings are identity.
        /// </summary>
        public Matrix NormalizedToImageTransform
        {
            get
            {
                if (_image == null)
                    return Matrix.Identity;
                return Matrix.Translation(0.5f, 0.5f, 0) * Matrix.Scaling(_image.PixelRegion.Width, _image.PixelRegion.Height, 1);
            }
        }

        public Matrix ImageToNormalizedTransform
        {
            get
            {
                if (_image == null)
                    return Matrix.Identity;
                return Matrix.Scaling(1f / _image.PixelRegion.Width, 1f / _image.PixelRegion.Height, 1) * Matrix.Translation(-0.5f, -0.5f, 0);
            }
        }

        public override bool ModelValid
        {
            get { return true; }
        }

        public override string Name
        {
            get { return "2D Camera"; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return false;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return default(Vector3);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
        }
    }
}
