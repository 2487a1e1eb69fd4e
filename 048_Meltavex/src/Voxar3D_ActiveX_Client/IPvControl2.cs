/*
 * Imported COM interface that creates the control on window handles passed as ints and forwards
 * window messages through Handle, which reports whether each message was handled; both calls
 * return a method-result object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Voxar3D_ActiveX_Client
{
    [TypeIdentifier, Guid("CFC7E043-7958-4DFB-A853-BDEC8A50108A"), ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPvControl2
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Create([In] int window, [In] int main_window, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Handle([In] uint message, [In] int wparam, [In] int lparam, out bool handled, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
    }
}
