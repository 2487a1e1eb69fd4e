/*
 * Declares P/Invoke entry points into user32, gdi32, advapi32 and winmm for painting, window,
 * menu, hook, timer and account-lookup calls, gathered in a class that has only a private
 * constructor and static externs. Every import sets SetLastError, so Marshal.GetLastWin32Error
 * gives the Win32 error right after a failed call. ExactSpelling means each method name, W suffix
 * included, must match the exported name exactly. Structs from the Win32 namespace passed by ref
 * must keep their fields in the native order.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NativeLibs = Meltavex.Libraries.WindowsControls.Win32;
using ndw = System.Drawing;
using nw = System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls;

/// <summary>
/// This class defines the entry points into Win32 libraries.
/// </summary>
internal sealed class NativeMethods
{
    #region NativeMethods - Constructor
    /// <summary>
    /// This class only contains interop definitions. It is not meant to be instatiated.
    /// </summary>
    private NativeMethods()
    {

    }
    #endregion

    #region User32 - Implement the C Windows (Win32) Native DLL API Functions

    #region Updated APIs

    /// <summary>
    /// Must be paired with EndPaint on the same window and PaintStruct; it returns the paint DC.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr BeginPaint(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.PaintStruct lpPaint);

    /// <summary>
    /// Hands a hook notification on to the next procedure in the chain.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern long CallNextHookEx(IntPtr hHook, int ncode, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Forwards a message to a saved window procedure after subclassing through the WndProc offset.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern long CallWindowProcW(IntPtr lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Point is in parent client coordinates; it returns the parent itself when no child contains
    /// the point.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr ChildWindowFromPoint(IntPtr hWndParent, NativeLibs.POINT Point);

    #endregion


    /// <summary>
    /// Default processing for messages the window procedure does not handle.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int DefWindowProcW(IntPtr hWnd, uint msg, uint wParam, int lParam);

    /// <summary>
    /// MenuFlag.ByCommand or ByPosition in uFlags decides how uPosition is read.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int DeleteMenu(IntPtr hmenu, uint uPosition, uint uFlags);

    /// <summary>
    /// Only windows created by the calling thread can be destroyed.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int DestroyWindow(IntPtr hWnd);

    /// <summary>
    /// Returns false while the object is still selected into a DC.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// Ends the BeginPaint cycle; its DC must not be used afterwards.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int EndPaint(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.PaintStruct lpPaint);

    /// <summary>
    /// The high bit of the returned SHORT is set while the key is down.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetAsyncKeyState(int vKey);

    /// <summary>
    /// nMaxCount is the buffer size in characters, the terminating null included.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetClassNameW(IntPtr hWnd, ref string lpClassName, int nMaxCount);

    /// <summary>
    /// Left and top come back as zero, so right and bottom are the width and height.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetClientRect(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.Rect lpRect);

    /// <summary>
    /// Each call needs a ReleaseDC with the same handle; a zero hWnd gives the screen DC.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr GetDC(IntPtr hWnd);

    /// <summary>
    /// Takes DCExFlags combined with OR, e.g. Window | IntersectRgn = 0x81 to draw the frame
    /// clipped to hrgnClip.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, uint flags);

    /// <summary>
    /// bRevert 0 returns the window menu for editing; nonzero restores the default one.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);

    /// <summary>
    /// Returns zero when nothing needs repainting; a nonzero bErase also erases the background.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetUpdateRect(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.Rect lpRect, int bErase);

    /// <summary>
    /// DC covering the caption and borders too; release it with ReleaseDC.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "GetWindowDC")]
    public static extern IntPtr GetWindowDC(IntPtr hwndWindow);

    /// <summary>
    /// nIndex takes GetWindowLongOffset values such as Style (-16) or ExStyle (-20).
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetWindowLongW(IntPtr hWnd, int nIndex);

    /// <summary>
    /// Full window bounds, non-client area included, in screen coordinates.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetWindowRect(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.Rect lpRect);

    /// <summary>
    /// Returns the creating thread id and writes the process id into processId.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int processId);

    /// <summary>
    /// uFlags combine MenuFlag values; ByPosition | Separator (0x0C00) inserts a separator and
    /// ignores lpNewItem.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int InsertMenuW(IntPtr hmenu, uint uPosition, uint uFlags, IntPtr idNewItem, string lpNewItem);

    /// <summary>
    /// Rect is in client coordinates; a nonzero erase clears the background before repainting.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int InvalidateRect(IntPtr hWnd, ref Meltavex.Libraries.WindowsControls.Win32.Rect rect, int erase);
    
    /// <summary>
    /// Nonzero when the window is minimized.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int IsIconic(IntPtr hWnd);
    
    /// <summary>
    /// Nonzero when the window is maximized.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int IsZoomed(IntPtr hWnd);
    
    /// <summary>
    /// Sizes are in/out: a call with buffers that are too small fails and writes back the sizes
    /// needed.
    /// </summary>
    [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int LookupAccountNameW([MarshalAs(UnmanagedType.LPWStr)] string lpSystemName, [MarshalAs(UnmanagedType.LPWStr)] string lpAccountName, IntPtr sid, ref int cbSid, ref string referencedDomainName, ref int cbReferencedDomainName, ref short use);

    /// <summary>
    /// Returns zero on success, otherwise an MCI error code; uReturnLength counts characters.
    /// </summary>
    [DllImport("Winmm.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern uint mciSendStringW(string lpstrCommand, ref string lpstrReturnString, int uReturnLength, IntPtr hwndCallback);
    
    /// <summary>
    /// Queues the message and returns without waiting for it to be processed.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "PostMessageW") ]
    public static extern int PostMessageW(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// hWnd must be the window the DC was obtained for.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    
    /// <summary>
    /// Blocks until the target window procedure returns, and passes back its result.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr SendMessageW(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Windows may refuse the request and return zero.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Returns the previous parent, or zero on failure.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    /// <summary>
    /// A defaultLayout of 1 (LAYOUT_RTL) mirrors windows created afterwards; 0 keeps left-to-right.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern bool SetProcessDefaultLayout(uint defaultLayout);

    /// <summary>
    /// Binds to the same SetWindowLongW export as the IntPtr overload below; both return the
    /// previous value.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern long SetWindowLongW(IntPtr hWnd, int nIndex, long dwNewLong);

    /// <summary>
    /// The IntPtr form can pass a window procedure pointer with GetWindowLongOffset.WndProc (-4).
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "SetWindowLongW")]
    public static extern IntPtr SetWindowLongW(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    /// <summary>
    /// Only 64-bit user32 exports this entry point, so a 32-bit process gets
    /// EntryPointNotFoundException here and must use SetWindowLongW.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint="SetWindowLongPtrW") ]
    public static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

    /// <summary>
    /// Width and height include the non-client area; flags choose which arguments are ignored.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int width, int height, uint flags);

    /// <summary>
    /// Returns whether the window was visible before the call, not whether the call succeeded.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// Each call needs a timeEndPeriod with the same uPeriod.
    /// </summary>
    [DllImport("winmm.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int timeBeginPeriod(uint uPeriod);

    /// <summary>
    /// uPeriod must equal the value given to timeBeginPeriod.
    /// </summary>
    [DllImport("winmm.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int timeEndPeriod(uint uPeriod);

    /// <summary>
    /// cbSize is 8 for TIMECAPS's two ints; its limits bound uPeriod for timeBeginPeriod.
    /// </summary>
    [DllImport("winmm.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int timeGetDevCaps(ref Meltavex.Libraries.WindowsControls.Win32.TIMECAPS timeCaps, uint cbSize);

    /// <summary>
    /// Wraps after about 49.7 days, so compare times by unsigned subtraction.
    /// </summary>
    [DllImport("winmm.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern uint timeGetTime();    // returns the Windows time, in milliseconds

    /// <summary>
    /// Tracking stops after one WM_MOUSELEAVE and has to be requested again.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ] 
    public static extern int TrackMouseEvent(ref Meltavex.Libraries.WindowsControls.Win32.TrackMouseEventStruct tme);

    /// <summary>
    /// Takes the same hook handle that CallNextHookEx is given.
    /// </summary>
    [DllImport("USER32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern int UnhookWindowsHookEx(IntPtr hhook);

    #endregion



    #region Gdi32 - Implement the C Gdi32 Native DLL API Functions

    /// <summary>
    /// The memory DC is freed with DeleteDC, not ReleaseDC; a zero hDC matches the screen.
    /// </summary>
    [DllImport("Gdi32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

    /// <summary>
    /// Right and bottom are exclusive; (0,0,100,40,10,10) rounds each corner with a 10-pixel
    /// ellipse; free the region with DeleteObject.
    /// </summary>
    [DllImport("GDI32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true) ]
    public static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

    #endregion
}
