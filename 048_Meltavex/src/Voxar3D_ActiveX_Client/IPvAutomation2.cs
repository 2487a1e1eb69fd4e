/*
 * Imports a COM interface by GUID and marks it with TypeIdentifier for type equivalence. Invoke
 * passes arguments as an object array by reference and returns outputs plus a method-result
 * object, and GetDispatchStatus reports the status of a dispatch id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Voxar3D_ActiveX_Client
{
    [ComImport, Guid("9F1239B1-1E86-425C-B66D-7D648E20C8C9"), TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPvAutomation2
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Invoke([In] uint dispAction, [In] uint dispId, [In] ref object[] argsIn, out object[] argsOut, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDispatchStatus([In] uint dispId, out eDispStatus dispStatus, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
    }
}
