// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX.Direct3D9
{
    public static class ResultCode
    {
        public static readonly Result Success = new Result(0);
        public static readonly Result DeviceLost = new Result(unchecked((int)0x88760868));
        public static readonly Result DeviceNotReset = new Result(unchecked((int)0x88760869));
    }
}
