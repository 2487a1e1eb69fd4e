/*
 * Event arguments passed to drawing handlers. They carry the renderer, the drawing container, a
 * fast-draw flag, and an optional image name that limits which textures are drawn.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ImageDrawingArgs : EventArgs
    {
        private IRenderer _renderer;
        private IDrawingContainer _container;
        private string _limitedImage;
        private bool _drawFast;

        public ImageDrawingArgs(IRenderer renderer, IDrawingContainer container)
        {
            _renderer = renderer;
            _container = container;
        }

        public ImageDrawingArgs(IRenderer renderer, IDrawingContainer container, string limitImage, bool drawFast)
            : this(renderer, container)
        {
            _limitedImage = limitImage;
            _drawFast = drawFast;
        }

        public IRenderer Renderer
        {
            get { return _renderer; }
        }

        public IDrawingContainer Container
        {
            get { return _container; }
        }

        public bool DrawFast { get { return _drawFast; } }

        public bool ShouldTextureBeDrawn(string image)
        {
            // With no limiting name, whether from the two-argument constructor or a null passed
            // in, every image passes. Otherwise only an exact string match passes.
            return _limitedImage == null || _limitedImage == image;
        }
    }
}
