/*
 * Keeps one texture for the last color map requested and rebuilds it when a different map instance
 * is passed or that map's Version has changed, disposing the old texture; disposing the cache
 * disposes the current texture.
 */
namespace Meltavex.PACS.Graphics.Drawing {
    public class ColorMapTextureCache : DisposableBase {
        private ColorMap _colorMap;
        private int _version;
        private ITexture2D _texture;

        protected override void DisposeManaged() {
            if(_texture!=null) {
                _texture.Dispose();
                _texture = null;
            }
            base.DisposeManaged();
        }
        public ITexture2D GetTexture(IGraphicsProvider graphics, ColorMap colormap) {
            if(_texture==null || _colorMap!=colormap || _version!=colormap.Version) {
                _colorMap = colormap;
                _version = colormap.Version;
                if(_texture!=null) {
                    _texture.Dispose();
                }
                _texture = colormap.CreateTexture(graphics);
            }
            return _texture;
        }
    }
}
