/*
 * Imports the COM IOleMessageFilter interface as an IUnknown-based interface. PreserveSig makes
 * each method return its int result directly, so the runtime does not turn failure codes into
 * exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
  /// <summary>COM message filter.</summary>
  [ComImport]
  [Guid("00000016-0000-0000-C000-000000000046")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IOleMessageFilter
  {
    [PreserveSig]
    int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

    [PreserveSig]
    int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

    [PreserveSig]
    int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
  }
}
