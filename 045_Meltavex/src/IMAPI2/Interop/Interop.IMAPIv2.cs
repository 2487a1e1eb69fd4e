/*
 * Declares COM interop types for receiving IMAPI2 progress and device events in .NET, plus a few
 * IMAPI2 enums. Each D-named interface is an IDispatch source interface whose GUID and DispId
 * values must match what the COM object fires. Each matching _Event interface carries
 * ComEventInterface, which ties that source interface to a named event provider type. .NET code
 * can then subscribe with ordinary events whose StdCall delegates mirror the source method's
 * parameters in order and marshaling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using IMAPI2.Interop;

namespace IMAPI2.Interop
{
    #region "IMAPI2 Helpers"

    // These are added events to handle raising of certain items

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [Guid("2735413C-7F64-5B0F-8F00-5D77AFBE261E")]
    public interface DDiscFormat2DataEvents
    {
        /// <summary>
        /// DispId 0x200 is the dispatch identifier the data-writing source uses to fire Update. The
        /// InternalCall/Runtime flags leave the body to the runtime, since a ComImport method has
        /// none in managed code. Both sender and progress arrive as IDispatch objects.
        /// </summary>
        [DispId(0x200)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    /// <summary>
    /// Unlike the event interfaces, this one is IUnknown-based, so a COM object that implements it
    /// can be cast to it to read or assign the burn verification level through the property below.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D2FFD834-958B-426D-8470-2A13879C6A91")]
    public interface IBurnVerification
    {
        [DispId(0x400)]
        IMAPI_BURN_VERIFICATION_LEVEL BurnVerificationLevel
        {
            get;
            set;
        }
    }

    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [Guid("2735413A-7F64-5B0F-8F00-5D77AFBE261E")]
    [ComImport]
    public interface DDiscFormat2EraseEvents
    {
        /// <summary>
        /// Erase progress comes as whole seconds rather than a progress object. A handler that
        /// wants a percentage divides elapsedSeconds by estimatedTotalSeconds, e.g. 30 of 120 gives
        /// 25%, and has to allow for a total of zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(0x200)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In] int elapsedSeconds, [In] int estimatedTotalSeconds);
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    [Guid("27354142-7F64-5B0F-8F00-5D77AFBE261E")]
    public interface DDiscFormat2RawCDEvents
    {
        /// <summary>
        /// Same DispId and parameters as the data-writing Update; only the source GUID tells the
        /// two apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(0x200)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    [Guid("2735413F-7F64-5B0F-8F00-5D77AFBE261E")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    public interface DDiscFormat2TrackAtOnceEvents
    {
        /// <summary>
        /// Track-at-once writing uses the same Update shape, identified by its own GUID.
        /// </summary>
        [DispId(0x200)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    [Guid("27354131-7F64-5B0F-8F00-5D77AFBE261E")]
    [ComImport]
    public interface DDiscMaster2Events
    {
        /// <summary>
        /// Device arrival and removal are two methods on one source, with DispIds 0x100 and 0x101,
        /// and each passes the device's unique id as a BSTR string.
        /// </summary>
        [DispId(0x100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void NotifyDeviceAdded([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.BStr)] string uniqueId);
        [DispId(0x101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void NotifyDeviceRemoved([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.BStr)] string uniqueId);
    }

    [ComImport]
    [Guid("2C941FDF-975B-59BE-A960-9A2A262853A5")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface DFileSystemImageEvents
    {
        /// <summary>
        /// Fired while an image is built, with the name of the file being processed and sector
        /// counts. copiedSectors over totalSectors gives progress, e.g. 500 of 2000 sectors is 25%.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(0x100)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.BStr)] string currentFile, [In] int copiedSectors, [In] int totalSectors);
    }

    [ComImport]
    [Guid("D25C30F9-4087-4366-9E24-E55BE286424B")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface DFileSystemImageImportEvents
    {
        /// <summary>
        /// Import progress reports directory and file counts separately and gives the imported file
        /// system as an FsiFileSystems value. The DispId here is 0x101, unlike the 0x100 of the
        /// image Update.
        /// </summary>
        [DispId(0x101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void UpdateImport([In, MarshalAs(UnmanagedType.IDispatch)] object sender, FsiFileSystems fileSystem, [MarshalAs(UnmanagedType.BStr)] string currentItem, int importedDirectoryItems, int totalDirectoryItems, int importedFileItems, int totalFileItems);
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    [Guid("27354137-7F64-5B0F-8F00-5D77AFBE261E")]
    public interface DWriteEngine2Events
    {
        /// <summary>
        /// Write engine progress uses DispId 0x100, with sender and progress passed as IDispatch
        /// objects.
        /// </summary>
        [DispId(0x100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    /// <summary>
    /// ComVisible(false) and FHidden keep this managed-side interface out of COM's view.
    /// ComEventInterface names the source interface and DiscFormat2Data_EventProvider, which .NET
    /// uses when a handler is added to or removed from Update.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(DDiscFormat2DataEvents), typeof(DiscFormat2Data_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DiscFormat2Data_Event
    {
        /// <summary>
        /// Adding a DiscFormat2Data_EventHandler here subscribes it to the DDiscFormat2DataEvents
        /// Update callback.
        /// </summary>
        event DiscFormat2Data_EventHandler Update;
    }

    /// <summary>
    /// StdCall marks the delegate for unmanaged calls. Its parameters mirror
    /// DDiscFormat2DataEvents.Update in order and marshaling, so a change on one side needs the
    /// same change on the other.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscFormat2Data_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object progress);


    /// <summary>
    /// Erase events pair DDiscFormat2EraseEvents with DiscFormat2Erase_EventProvider in the same
    /// way.
    /// </summary>
    [ComEventInterface(typeof(DDiscFormat2EraseEvents), typeof(DiscFormat2Erase_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface DiscFormat2Erase_Event
    {
        event DiscFormat2Erase_EventHandler Update;
    }

    /// <summary>
    /// Parameters match the erase source's Update: sender, then elapsed seconds and estimated total
    /// seconds as ints.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscFormat2Erase_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In] int elapsedSeconds, [System.Runtime.InteropServices.In] int estimatedTotalSeconds);


    /// <summary>
    /// Raw CD events pair their own source interface with DiscFormat2RawCD_EventProvider.
    /// </summary>
    [ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden), ComEventInterface(typeof(DDiscFormat2RawCDEvents), typeof(DiscFormat2RawCD_EventProvider))]
    public interface DiscFormat2RawCD_Event
    {
        event DiscFormat2RawCD_EventHandler Update;
    }

    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscFormat2RawCD_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object progress);


    /// <summary>
    /// Track-at-once events pair their source interface with DiscFormat2TrackAtOnce_EventProvider.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(DDiscFormat2TrackAtOnceEvents), typeof(DiscFormat2TrackAtOnce_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DiscFormat2TrackAtOnce_Event
    {
        event DiscFormat2TrackAtOnce_EventHandler Update;
    }

    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscFormat2TrackAtOnce_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object progress);


    /// <summary>
    /// One _Event interface exposes both device notifications as separate events, each with its own
    /// delegate type.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(DDiscMaster2Events), typeof(DiscMaster2_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DiscMaster2_Event
    {
        event DiscMaster2_NotifyDeviceAddedEventHandler NotifyDeviceAdded;
        event DiscMaster2_NotifyDeviceRemovedEventHandler NotifyDeviceRemoved;
    }

    /// <summary>
    /// The added and removed delegates have the same parameters but are distinct types, so each
    /// event accepts only its own delegate.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscMaster2_NotifyDeviceAddedEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, string uniqueId);

    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DiscMaster2_NotifyDeviceRemovedEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, string uniqueId);


    /// <summary>
    /// Image-building progress pairs DFileSystemImageEvents with DFileSystemImage_EventProvider.
    /// </summary>
    [ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden), ComEventInterface(typeof(DFileSystemImageEvents), typeof(DFileSystemImage_EventProvider))]
    public interface DFileSystemImage_Event
    {
        event DFileSystemImage_EventHandler Update;
    }

    /// <summary>
    /// The order is sender, current file name, copied sectors and total sectors, matching
    /// DFileSystemImageEvents.Update.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DFileSystemImage_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, string currentFile, [System.Runtime.InteropServices.In] int copiedSectors, [System.Runtime.InteropServices.In] int totalSectors);


    /// <summary>
    /// Import events use the event name UpdateImport, the same as the source method's name.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(DFileSystemImageImportEvents), typeof(DFileSystemImageImport_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DFileSystemImageImport_Event
    {
        event DFileSystemImageImport_EventHandler UpdateImport;
    }

    /// <summary>
    /// Seven parameters in the source method's order: sender, file system, current item, then
    /// imported and total directory counts, followed by imported and total file counts.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DFileSystemImageImport_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In]FsiFileSystems fileSystem, string currentItem, [System.Runtime.InteropServices.In] int importedDirectoryItems, [System.Runtime.InteropServices.In] int totalDirectoryItems, [System.Runtime.InteropServices.In] int importedFileItems, [System.Runtime.InteropServices.In] int totalFileItems);

    /// <summary>
    /// Write engine events pair DWriteEngine2Events with DWriteEngine2_EventProvider.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(DWriteEngine2Events), typeof(DWriteEngine2_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWriteEngine2_Event
    {
        event DWriteEngine2_EventHandler Update;
    }

    /// <summary>
    /// Same sender and progress shape as the data-writing delegate, but a separate type bound only
    /// to write engine events.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void DWriteEngine2_EventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object sender, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object progress);
    #endregion


    #region "IMAPI2 Enums"
    // This is used in the calling of DFilesystemImagesImport events
    public enum FsiFileSystems
    {
        /// <summary>
        /// Values 1, 2 and 4 are distinct bits, so several file systems can be combined with OR,
        /// e.g. ISO9660 with Joliet is 3. None is zero, and Unknown sits on a high bit apart from
        /// the others.
        /// </summary>
        FsiFileSystemNone = 0,
        FsiFileSystemISO9660 = 1,
        FsiFileSystemJoliet = 2,
        FsiFileSystemUDF = 4,
        FsiFileSystemUnknown = 0x40000000
    }

    // Helper enums

    public enum FsiItemType
    {
        /// <summary>
        /// Item kinds are numbered 0, 1 and 2 in declaration order, with not-found as 0.
        /// </summary>
        FsiItemNotFound,
        FsiItemDirectory,
        FsiItemFile
    }

    public enum EmulationType
    {
        /// <summary>
        /// Emulation kinds are numbered 0 to 4 in declaration order, with no emulation as 0. The
        /// numbers, not the names, are what cross to COM, so the order must not change.
        /// </summary>
        EmulationNone,
        Emulation12MFloppy,
        Emulation144MFloppy,
        Emulation288MFloppy,
        EmulationHardDisk
    }
    #endregion
}
