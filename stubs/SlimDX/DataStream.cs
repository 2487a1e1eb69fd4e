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
        private GCHandle _pin;

        public DataStream(byte[] buffer) : base(buffer, 0, buffer.Length, true, true) { }

        /// <summary>
        /// The address of the buffer, pinned until the resource is unlocked or the stream disposed.
        /// </summary>
        public IntPtr DataPointer
        {
            get
            {
                if (!_pin.IsAllocated)
                    _pin = GCHandle.Alloc(GetBuffer(), GCHandleType.Pinned);
                return _pin.AddrOfPinnedObject();
            }
        }

        internal void Unpin()
        {
            if (_pin.IsAllocated)
                _pin.Free();
        }

        protected override void Dispose(bool disposing)
        {
            Unpin();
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
