// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System.Drawing;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// Keeps its device, transform and whether a batch is open; draws nothing.
    /// </summary>
    public class Sprite : ComObject
    {
        public Sprite(Device device)
        {
            Device = device;
            Transform = Matrix.Identity;
        }

        public Device Device { get; private set; }
        public Matrix Transform { get; set; }
        public bool IsDrawing { get; private set; }

        public Result Begin(SpriteFlags flags) { IsDrawing = true; return ResultCode.Success; }
        public Result End() { IsDrawing = false; return ResultCode.Success; }
        public Result Flush() { return ResultCode.Success; }
        public Result Draw(Texture texture, Rectangle sourceRectangle, Color4 color) { return ResultCode.Success; }
    }
}
