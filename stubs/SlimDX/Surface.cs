// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public class Surface : ComObject
    {
        internal Surface(int width, int height, Format format) { Description = new SurfaceDescription(width, height, format); }
        public SurfaceDescription Description { get; private set; }
    }

    public class SurfaceDescription
    {
        internal SurfaceDescription(int width, int height, Format format) { Width = width; Height = height; Format = format; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Format Format { get; private set; }
    }

    public class VolumeDescription
    {
        internal VolumeDescription(int width, int height, int depth, Format format) { Width = width; Height = height; Depth = depth; Format = format; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Depth { get; private set; }
        public Format Format { get; private set; }
    }
}
