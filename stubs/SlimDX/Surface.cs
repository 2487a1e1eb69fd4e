// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public class Surface : ComObject
    {
        internal Surface(int width, int height, Format format) { Description = new SurfaceDescription(width, height, format); }
        public SurfaceDescription Description { get; private set; }

        private byte[] _data;

        public static Surface CreateRenderTarget(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool lockable)
        {
            return new Surface(width, height, format);
        }

        /// <summary>
        /// The surface's pixels, kept in memory; the stand-in draws nothing, so they stay as
        /// written (zero after creation).
        /// </summary>
        public DataRectangle LockRectangle(LockFlags flags)
        {
            int pitch = Description.Width * BaseTexture.BytesPerPixel(Description.Format);
            if (_data == null)
                _data = new byte[pitch * Description.Height];
            return new DataRectangle(pitch, new DataStream(_data));
        }

        public Result UnlockRectangle() { return ResultCode.Success; }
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
