namespace Voxar3D_ActiveX_Client {

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // created off the back of the following COM interface
    //  interface IPvVisual2 : IUnknown {
    //      HRESULT ClearContent([out, retval] IPvMethodResult* *method_result);
    //      HRESULT MemoryUsage([out]unsigned long* memoryUsageBytes, [out, retval] IPvMethodResult * *method_result);
    //      HRESULT ProgressDrawState([out] VARIANT_BOOL* needMoreTime, [out, retval] IPvMethodResult * *method_result);
    //      HRESULT Advise([in, MarshalAs(UnmanagedType.IUnknown)] VARIANT adviseInterface, [in, MarshalAs(UnmanagedType.BStr)] BSTR adviseInterfaceType, [in] unsigned long adviseFlags, [out] long* adviseCookie, [out, retval] IPvMethodResult* *method_result);
    //      HRESULT UnAdvise([in] long cookie, [out, retval] IPvMethodResult * *method_result);
    //  }
    [ComImport]
    [Guid("CA06C2F0-B0F8-4F49-9C4C-919F9E42CC1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IPvVisual2
    {
        /// <summary>
        /// Method order in this interface must match the IDL vtable order exactly, because IUnknown
        /// interfaces are bound by slot, not by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearContent([MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        /// <summary>
        /// The IDL declares an unsigned long, which is 32 bits, so uint is the matching width even
        /// on 64-bit processes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MemoryUsage(out uint memoryUsageBytes, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ProgressDrawState(out bool needMoreTime, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        /// <summary>
        /// The cookie returned here is the only handle UnAdvise accepts, so it must be kept for as
        /// long as the subscription lives.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Advise([In, MarshalAs(UnmanagedType.IUnknown)] object adviseInterface, [In, MarshalAs(UnmanagedType.BStr)] string adviseInterfaceType, [In] uint adviseFlags, out int adviseCookie, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnAdvise([In] int cookie, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);

    }

    /// <summary>
    /// TypeIdentifier ties this local enum to the type library type for type equivalence, so the
    /// name string and values must stay as declared.
    /// </summary>
    [TypeIdentifier("6328aaaa-5236-42e9-809f-675a21539cb0", "Voxar3D_ActiveX_Client.PvMprModalMprSlabRenderingMethod")]
    public enum PvMprModalMprSlabRenderingMethod
    {
        /// <summary>
        /// Values start at 1 and are passed to the component as is, so they must not be renumbered.
        /// </summary>
        IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MIP = 1,
        IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_MINIP = 2,
        IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_AVIP = 3,
        IDV_MPR_MODAL_MPR_SLAB_RENDERING_METHOD_VR = 4,
    }

}
