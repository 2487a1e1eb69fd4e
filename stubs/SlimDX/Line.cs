// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public class Line : ComObject
    {
        public Line(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }
}
