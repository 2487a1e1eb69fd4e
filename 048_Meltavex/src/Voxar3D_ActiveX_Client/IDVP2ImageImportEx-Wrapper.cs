namespace Voxar3D_ActiveX_Client {

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // created off the back of the following COM interface
    //  interface IPvImageImporter3 : IUnknown {
    //      HRESULT LoadImages([in] SAFEARRAY(BSTR) * uids, [in] eImageImportMode importMode, [in] IPvCompoundOperation * progressCallBack, [in] VARIANT_BOOL suppressDialogs, [out, retval] IPvMethodResult * *method_result);
    //      HRESULT Advise([in] IPvImageImporterEvents * importerEvents, [out, retval] IPvMethodResult * *method_result);
    //      HRESULT UnAdvise([out, retval] IPvMethodResult * *method_result);
    //  };
    [ComImport]
    [Guid("C59E43CF-70D0-4F48-BC61-40D583A68667")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IPvImageImporter3
    {
        /// <summary>
        /// The IDL returns the result through [out, retval], so each method here has it as a
        /// trailing out parameter and a void return; a failing HRESULT surfaces as a COMException
        /// instead of a result object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LoadImages([In] ref string[] uids, [In] eImageImportMode importMode, [In, MarshalAs(UnmanagedType.Interface)] IPvCompoundOperation progressCallBack00, [In] bool suppressDialogs, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        /// <summary>
        /// Advise takes a single events sink with no cookie, so UnAdvise needs no argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Advise([In, MarshalAs(UnmanagedType.Interface)] IPvImageImporterEvents importerEvents, [MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnAdvise([MarshalAs(UnmanagedType.Interface)] out IPvMethodResult method_result00);
    };

    // created off the back of the following COM interface
    //  interface IPvImageImporterEvents : IUnknown {
    //      HRESULT GetImage([in, MarshalAs(UnmanagedType.BStr)] BSTR uid, [in] eImageImportGetImageType pixelDataRequired, [out, MarshalAs(UnmanagedType.Struct)] VARIANT* dicomImage, [out] VARIANT_BOOL* includesMetaHeader, [out] eEndian* endian, [out] eDicomEncoding* dicomEncoding);
    //      HRESULT OnWarning([in] unsigned long __MIDL_0011, [in, MarshalAs(UnmanagedType.Struct)] VARIANT __MIDL_0012, [out, retval] VARIANT_BOOL * __MIDL_0013);
    //  };
    [ComImport]
    [Guid("40703B83-0C93-496F-BB63-08BDD21FF434")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IPvImageImporterEvents
    {
        /// <summary>
        /// The component calls this back for each requested UID; the out flags tell it how to parse
        /// the bytes returned in dicomImage, so they must describe that same buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetImage([In, MarshalAs(UnmanagedType.BStr)] string uid, [In] eImageImportGetImageType pixelDataRequired, [MarshalAs(UnmanagedType.Struct)] out object dicomImage, out bool includesMetaHeader, out eEndian endian, out eDicomEncoding dicomEncoding);
        /// <summary>
        /// The IDL leaves these parameters unnamed, so the generated names are kept as they stand
        /// to match the declared signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnWarning([In] uint __MIDL_0011, [In, MarshalAs(UnmanagedType.Struct)] object __MIDL_0012, out bool __MIDL_0013);
    };

}
