// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public class Surface : ComObject
    {
        internal Surface(int width, int height, Format format) { Description = new SurfaceDescription(width, height, format); }
        public SurfaceDescription Description { get; private set; }

        private byte[] _data;
        private DataStream _locked;

        /// <summary>
        /// The surface's pixels, a managed buffer made on the first lock; nothing draws into it.
        /// </summary>
        public DataRectangle LockRectangle(LockFlags flags)
        {
            if (_data == null)
                _data = new byte[Description.Width * Description.Height * BaseTexture.BytesPerPixel(Description.Format)];
            _locked = new DataStream(_data);
            return new DataRectangle(Description.Width * BaseTexture.BytesPerPixel(Description.Format), _locked);
        }

        public Result UnlockRectangle()
        {
            if (_locked != null)
                _locked.Unpin();
            _locked = null;
            return ResultCode.Success;
        }

        public static Surface CreateRenderTarget(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool lockable)
        {
            return new Surface(width, height, format);
        }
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
