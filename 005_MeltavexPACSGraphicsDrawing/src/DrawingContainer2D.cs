/*
 * Shows a list of 2D images one frame at a time through a 2D image camera. The images sit under a
 * holder model whose transform comes from the image orientation. On the first render of an image,
 * its textures are created, filled from its pixel stream and cached. Later renders reuse them with
 * the current window and level. Mouse drags go through the control settings and become window,
 * level, frame or camera changes. A right click opens a context menu that is built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Models.Camera;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class DrawingContainer2D : DrawingContainerBase
    {
        public DrawingContainer2D()
        {
            // The camera is created first because the image holder takes it as a child.
            Camera = CreateCamera(FixedView.TwoD);
            Camera.ToParentTransform = Matrix.Identity;
            FixedView = FixedView.TwoD;
            _images = new List<IImage>();
            _textures = new Dictionary<IImage, ITexture2D[]>();
            _imageHolder = new Image2DHolder();
            TrackDisposable(_imageHolder);
            _imageHolder.Children.Add(Camera);
            _mouseFilter.Parent = this;
            _mouseFilter.WrapMouse = true;
            // The filter's offset for the drag location is what the control settings interpret.
            _mouseFilter.MouseDrag += (sender, e) => ProcessMouseDrag(_mouseFilter.ComputeOffset(e.Location), e.Button);
            ControlSettings = ControlSettings.GetDefault2DControlSettings();
        }

        protected void ProcessMouseDrag(System.Drawing.Point offset, MouseButtons buttons)
        {
            float dragValue;
            // The drag is read twice, with the flag true and then false. Each result is applied
            // when it names an operation and has a nonzero amount, so one drag can change two
            // things.
            var op = ControlSettings.InterpretMouseEvent(buttons, offset, true, out dragValue);
            if (dragValue != 0 && op != MovingOperation.None)
                InterpretMovingOperation(op, dragValue);
            var op2 = ControlSettings.InterpretMouseEvent(buttons, offset, false, out dragValue);
            if (dragValue != 0 && op2 != MovingOperation.None)
                InterpretMovingOperation(op2, dragValue);
        }

        protected virtual void InterpretMovingOperation(MovingOperation op, float delta)
        {
            var volSettings = _volSettings;
            if (op == MovingOperation.Window)
            {
                // Window is kept positive: 50 with delta -80 becomes 0.00001 instead of -30.
                if ((volSettings.Window + delta) < 0)
                    volSettings.Window = 0.00001f;
                else
                    volSettings.Window += delta;
                Scene.ChangeSignal.Fire(this, true);
                volSettings.ChangeSignal.Fire(this, true);
                return;
            }
            if (op == MovingOperation.Level)
            {
                volSettings.Level += delta;
                volSettings.ChangeSignal.Fire(this, true);
                Scene.ChangeSignal.Fire(this, true);
                return;
            }
            if (op == MovingOperation.InOut)
            {
                // Math.Ceiling makes any positive delta step at least one frame, while a delta of
                // -0.7 rounds to 0 and leaves the frame unchanged. The ActiveFrame setter clamps
                // the result.
                ActiveFrame = ActiveFrame + (int)Math.Ceiling(delta);
                Scene.ChangeSignal.Fire(this, true);
                return;
            }
            // Any other operation is passed on to the camera.
            Camera.AddMovingOperation(op, delta, this);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Errors in click handling or menu building are logged and do not propagate.
            try
            {
                base.OnMouseClick(e);
                if (e.Button == MouseButtons.Right && !_mouseFilter.CancelContextMenu)
                {
                    if (_contextMenu == null)
                    {
                        _contextMenu = new ContextMenuStrip();
                        TrackDisposable(_contextMenu);
                        CommandBinder.BindAndPopulate(new CommandContext() { Root = this }, _contextMenu);
                    }
                    _contextMenu.Show(Cursor.Position);
                }
            }
            catch (Exception exception)
            {
                GraphicsLogging.LogError(exception);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Cached GPU textures are released before the base control is disposed.
            if (_textures != null)
            {
                foreach (var t in _textures.Values)
                    foreach (var t2 in t)
                        t2.Dispose();
                _textures.Clear();
            }
            base.Dispose(disposing);
        }

        public IEnumerable<IImage> Images { get { return _images; } }

        public void AddImage(IImage image)
        {
            image.Load();
            _images.Add(image);
        }

        public void AddImages(IEnumerable<IImage> images)
        {
            // Every image is loaded before any is added, and the sequence is enumerated twice,
            // once here and once by AddRange.
            foreach (var image in images)
            {
                image.Load();
            }
            _images.AddRange(images);
        }

        private ICamera CreateCamera(FixedView fixedView)
        {
            // Also stored in _cam2d so rendering can hand it the current image.
            return _cam2d = new Camera2DImage();
        }

        public override int NumberFrames
        {
            get
            {
                return _images != null ? _images.Count : 0;
            }
        }

        public override int ActiveFrame
        {
            get
            {
                return _activeFrame;
            }
            set
            {
                // With 5 frames, 9 becomes 4 and -2 becomes 0; with no images the result is 0.
                _activeFrame = Math.Max(0, Math.Min(value, NumberFrames - 1));
            }
        }

        public override List<string> ImageLayers
        {
            get
            {
                // One fixed layer whose id is the Guid.Empty string; the ActiveLayer setter
                // ignores assignments.
                return new List<string>(new[] { Guid.Empty.ToString() });
            }
        }

        public override string ActiveLayer
        {
            get
            {
                return Guid.Empty.ToString();
            }
            set
            {
            }
        }

        public override VolumeSettings GetVolumeSettings(string presentationId)
        {
            // The same settings are returned for every presentation id.
            return _volSettings;
        }

        public override ViewSettings ViewSettings
        {
            get { return _viewSettings; }
            set { }
        }

        public override PixelInfo PixelInfo
        {
            get
            {
                return _images != null ? _images[ActiveFrame].PixelInfo : new PixelInfo();
            }
        }

        public override float Window { get { return _volSettings.Window; } }
        public override float Level { get { return _volSettings.Level; } }

        protected override void OnRenderScene(IRenderer renderer)
        {
            base.OnRenderScene(renderer);
            if (_images.Count == 0)
                return;
            var image = _images[ActiveFrame];
            ITexture2D[] textures;
            // Textures are cached per image, so each image is loaded, split into textures and
            // uploaded only once.
            if (!_textures.TryGetValue(image, out textures))
            {
                image.Load();
                textures = GraphicsProvider.CreateTextures2D(image.PixelRegion, 0).ToArray();
                _textures.Add(image, textures);

                var stream = image.GetPixelStream();
                // One pixel stream fills the textures in the order CreateTextures2D returned them.
                foreach (var t in textures)
                {
                    stream.Fill(t.LockForWriting());
                    t.UnlockAll();
                }
            }
            _imageHolder.SetImage(image);
            // The holder is added to the scene only once.
            if (Scene != null && !Scene.Children.Contains(_imageHolder))
                Scene.Children.Add(_imageHolder);
            _cam2d.Image = image;

            var paramsSet = new Texture2DParams();
            paramsSet.Renderer.ViewTransform = Camera.GetViewMatrix();
            paramsSet.Renderer.ProjectionTransform = Camera.GetProjectionMatrix(Viewport, 1f);
            paramsSet.Image.Slope = _volSettings.GetSlope(this);
            paramsSet.Image.Intercept = _volSettings.GetIntercept(this);
            paramsSet.Image.MagFilter = ViewSettings.FilteringTechnique;
            foreach (var tex in textures)
            {
                // Combines scaling the unit rectangle to the texture's pixel size with the
                // texture's offset in the image and a shift by half the image size, so the whole
                // image is centered on the origin.
                paramsSet.Renderer.WorldTransform = Matrix.Scaling(tex.PixelRegion.Width, tex.PixelRegion.Height, 1) *
                    Matrix.Translation(tex.PixelRegion.Location) *
                    Matrix.Translation(-image.PixelRegion.Width / 2f, -image.PixelRegion.Height / 2f, 0);
                paramsSet.Image.Texture = tex;
                paramsSet.Vertices3D = GraphicsProvider.UnitRectangle;
                renderer.Draw(paramsSet);
            }
        }
        public override float GetMinImagePixelSize()
        {
            // The edge length of one image pixel in world units; with no image, nothing bounds it.
            if (_images.Count == 0)
                return Single.MaxValue;
            var toWorld = _imageHolder.ToWorldTransform;
            // The length of the transformed unit X and unit Y steps gives the world size of one
            // pixel along each axis. With scales 0.5 and 0.8 the result is 0.5.
            float xSize = (Vector3.TransformCoordinate(Vector3.UnitX, toWorld) - Vector3.TransformCoordinate(Vector3.Zero, toWorld)).Length;
            float ySize = (Vector3.TransformCoordinate(Vector3.UnitY, toWorld) - Vector3.TransformCoordinate(Vector3.Zero, toWorld)).Length;
            return Math.Min(xSize, ySize);
        }

        /// <summary>
        /// Spans from pixel (0,0) to the far corner of the active image, both in world space; with
        /// no images the box is empty.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                if (_images.Count == 0)
                    return new BoundingBox();
                var image = _images[ActiveFrame];
                return BoundingBox.FromPoints(new Vector3[] {
                    Vector3.TransformCoordinate(new Vector3(), _imageHolder.ToWorldTransform),
                    Vector3.TransformCoordinate(new Vector3((float)image.PixelRegion.Width, image.PixelRegion.Height, 0), _imageHolder.ToWorldTransform)
                });
            }
        }

        private List<IImage> _images;
        private Image2DHolder _imageHolder;
        private Meltavex.PACS.Graphics.Drawing.Models.Camera.Camera2DImage _cam2d;
        private Dictionary<IImage, ITexture2D[]> _textures;
        private int _activeFrame;
        private ContextMenuStrip _contextMenu;
        protected MouseFilter _mouseFilter = new MouseFilter();
        /// <summary>
        /// Window and level are stored per container and are changed in place by mouse drags.
        /// </summary>
        private VolumeSettings _volSettings = VolumeSettings.GetDefaultMpr();
        private ViewSettings _viewSettings = new ViewSettings();
    }
}
