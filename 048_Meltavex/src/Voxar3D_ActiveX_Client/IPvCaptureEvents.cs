/*
 * Imported COM callback interface with methods named for the start of a capture, each image and
 * the end. OnAcceptImage delivers a DICOM image as a variant with endian and encoding details and
 * can cancel through its out flag. SelectionStateInformation returns a series UID and number for a
 * study UID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Voxar3D_ActiveX_Client
{
    [ComImport, Guid("FD51F8E1-E444-4662-A01A-BCCB3684FED8"), TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPvCaptureEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SelectionStateInformation([In] [MarshalAs(UnmanagedType.BStr)] string studyUid, [MarshalAs(UnmanagedType.BStr)] out string seriesUid, out int seriesNum);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBeginCapture([In] int numberOfImages);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnAcceptImage([In] [MarshalAs(UnmanagedType.Struct)] object dicomImage, [In] bool includesMetaHeader, [In] bool isSelectionStateFile, [In] eEndian endian, [In] eDicomEncoding dicomEncoding, out bool cancelOperation);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnEndCapture([In] eCaptureOperationStatus endStatus);
    }
}
