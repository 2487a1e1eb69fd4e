// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;

namespace SlimDX
{
    /// <summary>
    /// Base of the resources.
    /// </summary>
    public abstract class ComObject : IDisposable
    {
        public bool Disposed { get; private set; }

        public IntPtr ComPointer { get { return IntPtr.Zero; } }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
