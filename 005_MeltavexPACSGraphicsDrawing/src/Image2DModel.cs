/*
 * Shows a 2D texture as an image-stage drawing, scaled to the texture's pixel size through a child
 * unit rectangle. With a PixelDistributer, the texture stays locked for writing while pixel
 * sources fill it; when the pixels are done, the lock is released (on the UI thread when a form is
 * open) and a change is fired. ModelValid, and so Draw, stays false until then. Slope and
 * intercept come from the container's volume settings for the presentation id, and the model never
 * takes the mouse.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Image2DModel : DrawingModel
    {
        private ITexture2D _texture;
        private IPixelDestination _textureDestination;
        private RectangleModel _rectangle;
        private string _presentationId;

        public Image2DModel(ITexture2D texture, string presentationId)
        {
            DrawType = DrawType.Image;
            DrawStage = DrawStage.Stage2_Image;

            _texture = texture;
            // TrackDisposable ties the texture's lifetime to this model.
            TrackDisposable(_texture);

            _presentationId = presentationId;

            _rectangle = new RectangleModel();
            // Scales the unit rectangle to the texture's size; for example, a 512 by 256 texture
            // gives a 512 by 256 rectangle in this model's frame.
            _rectangle.ToParentTransform = Matrix.Scaling(texture.PixelRegion.Width, texture.PixelRegion.Height, 1);
            TrackDisposable(_rectangle);
            _rectangle.Parent = this;
        }

        public Image2DModel(ITexture2D texture, PixelDistributer distributer, string presentationId)
            : this(texture, presentationId)
        {
            // The write lock is held across every PixelSourceReady call until PixelsDone releases
            // it.
            _textureDestination = _texture.LockForWriting();
            distributer.PixelSourceReady += distributer_PixelSourceReady;
            distributer.PixelsDone += distributer_PixelsDone;
        }

        void distributer_PixelsDone(object sender, EventArgs e)
        {
            if (Application.OpenForms.Count > 0)
            {
                // BeginInvoke on the first open form runs the unlock and the change on that form's
                // UI thread; with no forms open, they run directly on the calling thread.
                Application.OpenForms[0].BeginInvoke(new MethodInvoker(() =>
                {
                    _texture.UnlockAll();
                    // Clearing the destination is what makes ModelValid true, so drawing starts
                    // with the next change.
                    _textureDestination = null;
                    ChangeSignal.Fire(null, false);
                }));
            }
            else
            {
                _texture.UnlockAll();
                _textureDestination = null;
                ChangeSignal.Fire(null, false);
            }
        }

        void distributer_PixelSourceReady(object sender, PixelSourceArgs e)
        {
            // Each ready source writes into the same locked destination.
            e.PixelSource.Fill(_textureDestination);
        }

        public override bool ModelValid
        {
            get { return _texture != null && _textureDestination == null; }
        }

        public override string Name
        {
            get { return "Image"; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                var container = e.Container;
                var volumeSettings = container.GetVolumeSettings(_presentationId);
                var texParams = e.Renderer.NewTexture2DParams();
                texParams.Renderer.WorldTransform = _rectangle.ToWorldTransform;
                texParams.Image.Slope = volumeSettings.GetSlope(container);
                texParams.Image.Intercept = volumeSettings.GetIntercept(container);
                texParams.Image.Texture = _texture;
                // The unit rectangle's vertices are placed by the rectangle's world transform set
                // above, which gives the image its pixel size.
                texParams.Vertices3D = GraphicsProvider.UnitRectangle;
                e.Renderer.Draw(texParams);
            }
        }
    }
}
