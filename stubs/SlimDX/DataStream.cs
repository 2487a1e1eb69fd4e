// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// A stream over locked memory, here a managed buffer owned by the resource.
    /// </summary>
    public class DataStream : MemoryStream
    {
        private readonly byte[] _buffer;
        private GCHandle _pin;

        public DataStream(byte[] buffer) : base(buffer, 0, buffer.Length, true, true) { _buffer = buffer; }

        /// <summary>
        /// The address of the locked memory: the buffer is pinned until the stream is disposed.
        /// </summary>
        public IntPtr DataPointer
        {
            get
            {
                if (!_pin.IsAllocated)
                    _pin = GCHandle.Alloc(_buffer, GCHandleType.Pinned);
                return _pin.AddrOfPinnedObject();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_pin.IsAllocated)
                _pin.Free();
            base.Dispose(disposing);
        }

        public void WriteRange<T>(T[] data) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            var bytes = new byte[size * data.Length];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, bytes.Length);
            }
            finally
            {
                handle.Free();
            }
            Write(bytes, 0, bytes.Length);
        }
    }

    public class DataRectangle
    {
        public DataRectangle(int pitch, DataStream data) { Pitch = pitch; Data = data; }
        public int Pitch { get; private set; }
        public DataStream Data { get; private set; }
    }

    public class DataBox
    {
        public DataBox(int rowPitch, int slicePitch, DataStream data) { RowPitch = rowPitch; SlicePitch = slicePitch; Data = data; }
        public int RowPitch { get; private set; }
        public int SlicePitch { get; private set; }
        public DataStream Data { get; private set; }
    }
}
