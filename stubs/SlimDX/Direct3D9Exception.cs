// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;

namespace SlimDX.Direct3D9
{
    public class Direct3D9Exception : Exception
    {
        public Direct3D9Exception(string message) : base(message) { }
        public Direct3D9Exception(string message, Exception innerException) : base(message, innerException) { }
        public Result ResultCode { get; set; }
    }
}
