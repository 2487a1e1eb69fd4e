using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Libraries.WindowsControls.Win32
{
	/// <summary>
	/// Wrapper class for any native methods we call.
	/// </summary>
	public sealed class Win32API
	{
		/// <summary>
		/// Privte constructor to disallow instantiation.
		/// </summary>
		private Win32API()
		{
		}

		/// <summary>
		/// Prepares the specified window for painting, fills a PAINTSTRUCT structure
		/// with information about the painting, and returns a handle to a device context
		/// for the window.
		/// </summary>
		/// <param name="hWnd">Handle to the window to be repainted.</param>
		/// <param name="lpPaint">Pointer to the PAINTSTRUCT structure that will receive painting
		/// information.</param>
		/// <returns>If the function succeeds, the return value is the handle to a display device
		/// context for the specified window. If the function fails, the return value is NULL,
		/// indicating that no display device context is available.</returns>
		public static IntPtr BeginPaint(IntPtr hWnd, ref PaintStruct lpPaint)
		{
			// Each BeginPaint must be followed by EndPaint on the same window with the same
			// PaintStruct. Call EndPaint only after painting is complete.
			return NativeMethods.BeginPaint(hWnd, ref lpPaint);
		}

		/// <summary>
		/// Gets the return value of the previous hook procedure (or window procedure) in
		/// the chain and passed it along.
		/// </summary>
		/// <param name="hhk">This parameter is ignored.</param>
		/// <param name="nCode">Specifies the hook code passed to the current hook procedure.
		/// The next hook procedure uses this code to determine how to process the hook information.</param>
		/// <param name="wParam">Specifies the wParam value passed to the current hook procedure.
		/// The meaning of this parameter depends on the type of hook associated with the current
		/// hook chain.</param>
		/// <param name="lParam">Specifies the lParam value passed to the current hook procedure.
		/// The meaning of this parameter depends on the type of hook associated with the current
		/// hook chain.</param>
		/// <returns>This value is returned by the next hook procedure in the chain.</returns>
		public static long CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam)
		{
			// The next hook's result is passed on unchanged. A hook procedure should return it
			// unless it means to block the hook.
			return NativeMethods.CallNextHookEx(
				hhk, nCode, wParam, lParam);
		}

		/// <summary>
		/// Passes message information to the specified window procedure.
		/// </summary>
		/// <param name="lpPrevWndFunc">Pointer to the previous window procedure. If this value
		/// is obtained by calling the GetWindowLong function with the nIndex parameter set
		/// to GWL_WNDPROC or DWL_DLGPROC, it is actually either the address of a window or
		/// dialog box procedure, or a special internal value meaningful only to CallWindowProc.</param>
		/// <param name="hWnd">Handle to the window procedure to receive the message.</param>
		/// <param name="msg">Specifies the message.</param>
		/// <param name="wParam">Specifies additional message-dependent information.</param>
		/// <param name="lParam">Specifies additional message-dependent information.</param>
		/// <returns>The return value specifies the result of the message processing and depends
		/// on the message sent.</returns>
		public static long CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg,
			IntPtr wParam, IntPtr lParam)
		{
			return NativeMethods.CallWindowProcW(
				lpPrevWndFunc, hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Determines which, if any, of the child windows belonging to a parent window contains
		/// a specified point.
		/// </summary>
		/// <param name="hWndParent">Handle to the parent window whose child windows are to
		/// be searched.</param>
		/// <param name="point">Specifies the client coordinates of the point to be searched
		/// for.</param>
		/// <returns>The return value is a handle to the child window that contains the point,
		/// or NULL if no such window exists (for example if the point lies outside the parent
		/// window or the parent window has no child windows).</returns>
		public static IntPtr ChildWindowFromPoint(IntPtr hWndParent, Point point)
		{
			// The System.Drawing.Point is copied field by field into the native POINT layout. The
			// coordinates are client coordinates of hWndParent.
			Meltavex.Libraries.WindowsControls.Win32.POINT winPoint = new Meltavex.Libraries.WindowsControls.Win32.POINT();
			winPoint.x = point.X;
			winPoint.y = point.Y;

			return NativeMethods.ChildWindowFromPoint(hWndParent, winPoint);
		}

		/// <summary>
		/// Creates a memory device context (DC) compatible with the specified device.
		/// </summary>
		/// <param name="hdc">Handle to an existing device context.</param>
		/// <returns>If the function succeeds, the return value is the handle to a memory
		/// device context. If the function fails, the return value is NULL.</returns>
		public static IntPtr CreateCompatibleDC(IntPtr hdc)
		{
			// The memory DC is independent of the source DC, so releasing the source DC does not
			// free it.
			return NativeMethods.CreateCompatibleDC(hdc);
		}

		/// <summary>
		/// Creates a rectangular region with rounded corners.
		/// </summary>
		/// <param name="nLeftRect">X-coordinate of the upper-left corner of the region.</param>
		/// <param name="nTopRect">Y-coordinate of the upper-left corner of the region.</param>
		/// <param name="nRightRect">X-coordinate of the lower-right corner of the region.</param>
		/// <param name="nBottomRect">Y-coordinate of the lower-right corner of the region.</param>
		/// <param name="nWidthEllipse">Width of the ellipse used to create the rounded corners.</param>
		/// <param name="nHeightEllipse">Height of the ellipse used to create the rounded corners.</param>
		/// <returns>If the function succeeds, the return value is the handle to the region.
		/// If the function fails, the return value is NULL.</returns>
		public static IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect,
			int nBottomRect, int nWidthEllipse, int nHeightEllipse)
		{
			// The region handle belongs to the caller. Free it with DeleteObject unless it is
			// handed to the system as a window region.
			return NativeMethods.CreateRoundRectRgn(
				nLeftRect, nTopRect, nRightRect, nBottomRect, nWidthEllipse, nHeightEllipse);
		}

		/// <summary>
		/// Calls the default window procedure to provide default processing for any window
		/// messages that the application does not process. This function ensures that every
		/// message is processed.
		/// </summary>
		/// <param name="hWnd">Handle to the window procedure that received the message.</param>
		/// <param name="msg">Specifies the message.</param>
		/// <param name="wParam">Specifies additional message information. The content of this
		/// parameter depends on the value of the Msg parameter.</param>
		/// <param name="lParam">Specifies additional message information. The content of this
		/// parameter depends on the value of the Msg parameter.</param>
		/// <returns>The return value is the result of the message processing and depends on
		/// the message.</returns>
		public static int DefWindowProc(IntPtr hWnd, uint msg, uint wParam, int lParam)
		{
			return NativeMethods.DefWindowProcW(hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Deletes an item from the specified menu.
		/// </summary>
		/// <param name="hMenu">Handle to the menu to be changed.</param>
		/// <param name="uPosition">Specifies the menu item to be deleted, as determined by
		/// the uFlags parameter.</param>
		/// <param name="flags">Controls how the uPosition parameter is interpreted.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool DeleteMenu(IntPtr hMenu, uint uPosition, MenuFlag flags)
		{
			// MenuFlag is cast to its uint bits, which decide whether uPosition is read as a
			// command id or a position. Any nonzero native result counts as success.
			return NativeMethods.DeleteMenu(
				hMenu, uPosition, (uint)flags) != 0;
		}

		/// <summary>
		/// Deletes a logical pen, brush, font, bitmap, region, or palette, freeing all system
		/// resources associated with the object. After the object is deleted, the specified
		/// handle is no longer valid.
		/// </summary>
		/// <param name="hgdiobj">A handle to a logical pen, brush, font, bitmap, region, or palette.</param>
		/// <returns>If the function succeeds, the return value is true. If the function
		/// fails, the return value is false.</returns>
		public static bool DeleteObject(IntPtr hgdiobj)
		{
			// After this call the handle is invalid and must not be used again.
			return NativeMethods.DeleteObject(hgdiobj);
		}

		/// <summary>
		/// Destory the specified window.
		/// </summary>
		/// <param name="hWnd">Handle to the window to destroy.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool DestroyWindow(IntPtr hWnd)
		{
			return NativeMethods.DestroyWindow(hWnd) != 0;
		}

		/// <summary>
		/// Marks the end of painting in the specified window. This function is required for
		/// each call to the BeginPaint function, but only after painting is complete.
		/// </summary>
		/// <param name="hWnd">Handle to the window that has been repainted.</param>
		/// <param name="lpPaint">Pointer a PAINTSTRUCT structure containing the painting information
		/// retrieved from the BeginPaint function.</param>
		/// <returns>The return value is always TRUE.</returns>
		public static bool EndPaint(IntPtr hWnd, ref PaintStruct lpPaint)
		{
			// Ends painting started by BeginPaint. Pass the PaintStruct that BeginPaint filled.
			return NativeMethods.EndPaint(hWnd, ref lpPaint) != 0;
		}

		/// <summary>
		/// Determines whether a key is up or down at the time the function is called, and
		/// whether the key was pressed after a previous call to GetAsyncKeyState.
		/// </summary>
		/// <param name="vKey">Specifies one of 256 possible virtual-key codes.</param>
		/// <returns>If the function succeeds, the return value specifies whether the key
		/// was pressed since the last call to GetAsyncKeyState, and whether the key is currently
		/// up or down. If the most significant bit is set, the key is down, and if the least
		/// significant bit is set, the key was pressed after the previous call to GetAsyncKeyState.</returns>
		public static int GetAsyncKeyState(VirtualKey vKey)
		{
			return NativeMethods.GetAsyncKeyState((int)vKey);
		}

		/// <summary>
		/// Retrieves the name of the class to which the specified window belongs.
		/// </summary>
		/// <param name="hWnd">Handle to the window and, indirectly, the class to which the
		/// window belongs.</param>
		/// <param name="lpClassName">Pointer to the buffer that is to receive the class name
		/// string. The buffer must be large enough to contain the string, including the terminating
		/// null character. Otherwise, it is truncated to the specified length.</param>
		/// <param name="nMaxCount">Specifies the length, in characters, of the buffer pointed
		/// to by the lpClassName parameter. The class name string is truncated if it is longer
		/// than the buffer.</param>
		/// <returns>If the function succeeds, the return value is the number of characters
		/// copied to the specified buffer.</returns>
		public static int GetClassName(IntPtr hWnd, ref string lpClassName,
			int nMaxCount)
		{
			return NativeMethods.GetClassNameW(hWnd,
				ref lpClassName, nMaxCount);
		}

		/// <summary>
		/// Retrieves the coordinates of a window's client area. The client coordinates specify
		/// the upper-left and lower-right corners of the client area. Because client coordinates
		/// are relative to the upper-left corner of a window's client area, the coordinates
		/// of the upper-left corner are (0,0).
		/// </summary>
		/// <param name="hWnd">Handle to the window whose client coordinates are to be retrieved.</param>
		/// <param name="lpRect">Pointer to a RECT structure that receives the client coordinates.
		/// The left and top members are zero. The right and bottom members contain the width
		/// and height of the window.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool GetClientRect(IntPtr hWnd, ref Rect lpRect)
		{
			return NativeMethods.GetClientRect(hWnd, ref lpRect) != 0;
		}

		/// <summary>
		/// Retrieves a handle to the device context (DC) for the client area of a specified
		/// window or for the entire screen. You can use the returned handle in subsequent
		/// GDI functions to draw in the DC.
		/// </summary>
		/// <param name="hWnd">Identifies the window whose DC is to be retrieved. If this value
		/// is NULL, GetDC retrieves the DC for the entire screen.</param>
		/// <returns>If the function succeeds, the return value is the handle to the DC for
		/// the specified window's client area. If the function fails, the return value is
		/// NULL.</returns>
		public static IntPtr GetDC(IntPtr hWnd)
		{
			// A DC obtained here must be given back with ReleaseDC for the same window. A zero
			// handle returns the DC for the whole screen.
			return NativeMethods.GetDC(hWnd);
		}

		/// <summary>
		/// Retrieves an IntPtr to a device context for areas beyond the standard window client area.
		/// </summary>
		/// <param name="hWnd">Handle to the window and, indirectly, the class to which the
		/// window belongs.</param>
		/// <param name="hRgnClip">Clipping region that may be combined with the visible region
		/// of the client window.</param>
		/// <param name="flags">Specifies how to use the hRgnClip parameter to form the final
		/// clipping region.</param>
		/// <returns>If the function succeeds, the return value is the device context for
		/// the client window. If the function fails, the return value is NULL, indicating
		/// that no device context is available.</returns>
		public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgnClip, DCExFlags flags)
		{
			// The DCExFlags value is passed as its raw uint bits. The returned DC is released with
			// ReleaseDC like one from GetDC.
			return NativeMethods.GetDCEx(
				hWnd, hRgnClip, (uint)flags);
		}

		/// <summary>
		/// Get the system menu for the specified form.
		/// </summary>
		/// <param name="form">Form to retreive the system menu.</param>
		/// <param name="revert">If true then revert to original copy.</param>
		/// <returns>If the revert parameter is FALSE, the return value is a handle to a copy
		/// of the system menu. Because the system menu is a window, it can be manipulated
		/// by using window functions such as SetWindowLong. If revert is set to TRUE, GetSystemMenu
		/// resets the system menu back to the default state. The previous copy of the system
		/// menu is destroyed unless the system menu has been returned from a call to GetSystemMenu.
		/// Then the return value is NULL.</returns>
		public static IntPtr GetSystemMenu(Form form, bool revert)
		{
			// Reading form.Handle creates the handle if needed. true is passed as 1 and false as
			// 0.
			return NativeMethods.GetSystemMenu(form.Handle,
				revert ? 1 : 0);
		}

		/// <summary>
		/// Retrieves the coordinates of the smallest rectangle that completely encloses the
		/// update region of the specified window. If there is no update region, GetUpdateRect
		/// retrieves an empty rectangle (left, top, right, and bottom are all set to 0).
		/// </summary>
		/// <param name="hWnd">Handle to the window whose update region is to be retrieved.</param>
		/// <param name="lpRect">Pointer to a RECT structure that receives the coordinates,
		/// in device units, of the enclosing rectangle. Can be NULL if you are retrieving
		/// only the update status or are only concerned with erasing the background before
		/// repainting.</param>
		/// <param name="bErase">Specifies whether the background must be erased. This parameter
		/// is TRUE if any application that created the window has called GetDC with the CS_OWNDC
		/// class style set and has not called ReleaseDC.</param>
		/// <returns>If the function succeeds, and there is an update region, the return value
		/// is nonzero. If the function succeeds, and the update region is empty, the return
		/// value is zero. If the function fails, the return value is -1. To get extended error
		/// information, call GetLastError.</returns>
		public static bool GetUpdateRect(IntPtr hWnd, ref Rect lpRect, bool bErase)
		{
			return NativeMethods.GetUpdateRect(hWnd, ref lpRect,
				bErase ? 1 : 0) != 0;
		}

		/// <summary>
		/// Retrieves the device context (DC) for the entire window, including title bar, menus,
		/// and scroll bars. A window device context permits painting anywhere in a window,
		/// because the origin of the device context is the upper-left corner of the window
		/// instead of the client area.
		/// </summary>
		/// <param name="hWnd">Handle to the window with a device context that is to be retrieved.</param>
		/// <returns>If the function succeeds, the return value is the handle to a device
		/// context (DC) for the specified window. If the function fails, the return value
		/// is NULL, indicating an error or an invalid hwnd parameter.</returns>
		public static IntPtr GetWindowDC(IntPtr hWnd)
		{
			// This DC covers the whole window, including the non-client area, with its origin at
			// the window's top-left corner. Release it with ReleaseDC.
			return NativeMethods.GetWindowDC(hWnd);
		}

		/// <summary>
		/// Retrieves information about the specified window. The function also retrieves 
		/// the 32-bit (long) value at the specified offset into the extra window memory of 
		/// a window. 
		/// </summary>
		/// <param name="hWnd">Handle to the window, indirectly, the class to which the window belongs.</param>
		/// <param name="offset">Specifies the zero-based offset of the value to retrieve.
		/// Valid values are in the range zero through the number of bytes of extra window
		/// memory, minus the size of an integer.</param>
		/// <returns>If the function succeeds, the return value is the requested 32-bit value.
		/// If the function fails, the return value is zero.</returns>
		public static int GetWindowLong(IntPtr hWnd, GetWindowLongOffset offset)
		{
			// The result is a 32-bit int, so it can hold a full pointer value only in a 32-bit
			// process.
			return NativeMethods.GetWindowLongW(hWnd, (int)offset);
		}

		/// <summary>
		/// Retrieves the dimensions of the bounding rectangle of the specified window. The
		/// dimensions are given in screen coordinates that are relative to the upper-left
		/// corner of the screen.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="lpRect">Pointer to a RECT structure that receives the screen coordinates
		/// of the upper-left and lower-right corners of the window.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool GetWindowRect(IntPtr hWnd, ref Rect lpRect)
		{
			return NativeMethods.GetWindowRect(hWnd, ref lpRect) != 0;
		}

		/// <summary>
		/// Get the thread id and process Id for the specified window.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="lpdwProcessId">A pointer to a variable that receives the process identifier.
		/// If this parameter is not NULL, GetWindowThreadProcessId copies the identifier
		/// of the process to the variable; otherwise, it does not.</param>
		/// <returns>The identifier of the thread that created the window.</returns>
		public static int GetWindowThreadProcessId(IntPtr hWnd, ref int lpdwProcessId)
		{
			// The return value is the thread id. The process id is written through lpdwProcessId.
			return NativeMethods.GetWindowThreadProcessId(
				hWnd, ref lpdwProcessId);
		}

		/// <summary>
		/// Inserts a new menu item into a menu, moving other items down the menu.
		/// </summary>
		/// <param name="hMenu">Handle to the menu to be changed.</param>
		/// <param name="uPosition">Specifies the menu item before which the new menu item
		/// is to be inserted, as determined by the uFlags parameter.</param>
		/// <param name="flags">Controls the interpretation of the uPosition parameter and
		/// the content of the new menu item</param>
		/// <param name="idNewItem">Specifies either the command identifier of the new menu
		/// item or, if uFlags is set to MF_POPUP, the handle of the drop-down menu or submenu.</param>
		/// <param name="newItem">Specifies the content of the new menu item.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool InsertMenu(IntPtr hMenu, uint uPosition, MenuFlag flags,
			IntPtr idNewItem, string newItem)
		{
			// uPosition is read under the same flags as the new item's content. A nonzero native
			// result means the item was inserted.
			return NativeMethods.InsertMenuW(
				hMenu, uPosition, (uint)flags, idNewItem, newItem) != 0;
		}

		/// <summary>
		/// Display a form on top of all other windows without setting focus to it.  This
		/// is important if you want that form to float above another fullscreen window
		/// like Google Earth.  If we didn't use this then the window could cause GE to
		/// unintentionally exit full screen mode.
		/// </summary>
		/// <param name="form">Form to display on top without focus</param>
		public static void ShowFormTopMostWithoutFocus(Form form)
		{
			// HWND_TOPMOST is the handle value -1 that SetWindowPos accepts as "insert after".
			// Creating the IntPtr here keeps the constant local to this method.
			IntPtr HWND_TOPMOST = new IntPtr(-1);
			// The form is hidden and TopMost is cleared first. The native calls below then decide
			// both visibility and Z order without WinForms activating the window.
			form.Visible = false;
			form.TopMost = false;
			// Reading form.Handle creates the window handle if it does not exist yet.
			// ShowNoActivate shows the window but leaves focus where it is.
			ShowWindow(form.Handle, ShowWindowCommand.ShowNoActivate);
			// The window keeps its current position and size and moves into the topmost band.
			// NoActivate stops this step from taking focus too.
			SetWindowPos(form.Handle, HWND_TOPMOST, form.Left, form.Top,
				form.Width, form.Height,
				SetWindowPosFlags.NoActivate);
			// The window is already shown natively, so this brings the WinForms Visible state in
			// line with it.
			form.Visible = true;
		}

		/// <summary>
		/// Invalidates the client area within the specified rectangle by adding the rectangle
		/// to the window's update region. The update region represents the portion of the
		/// window's client area that must be redrawn. Invalidated areas accumulate in the
		/// update region until the region is processed when the next WM_PAINT message occurs,
		/// or until the region is validated by using the ValidateRect or ValidateRgn function.
		/// The system sends a WM_PAINT message to a window whenever its update region is not
		/// empty and there are no other messages in the application queue for that window.
		/// </summary>
		/// <param name="hWnd">Handle to the window whose update region has changed.</param>
		/// <param name="lpRect">Pointer to a RECT structure that contains the client coordinates
		/// of the rectangle to be added to the update region.</param>
		/// <param name="bErase">Specifies whether the background within the update region
		/// is to be erased when the update region is processed. If this parameter is TRUE,
		/// the background is erased when the BeginPaint function is called. If this parameter
		/// is FALSE, the background remains unchanged.</param>
		/// <returns>If the function succeeds, and a new update region was established, the
		/// return value is nonzero. If the function succeeds, and an invalid region was already
		/// established, the return value is zero. If the function fails, the return value
		/// is -1.</returns>
		public static bool InvalidateRect(IntPtr hWnd, ref Rect lpRect, bool bErase)
		{
			return NativeMethods.InvalidateRect(
				hWnd, ref lpRect, bErase ? 1 : 0) != 0;
		}

		/// <summary>
		/// Check to see if the specified window is minimized.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <returns>If the window is iconic, TRUE; otherwise, FALSE.</returns>
		public static bool IsIconic(IntPtr hWnd)
		{
			return NativeMethods.IsIconic(hWnd) != 0;
		}

		/// <summary>
		/// Check to see if the specified window is maximized.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <returns>If the window is zoomed, the return value is nonzero; otherwise, it is 0.</returns>
		public static bool IsZoomed(IntPtr hWnd)
		{
			return NativeMethods.IsZoomed(hWnd) != 0;
		}

		/// <summary>
		/// Accepts a system name and an account name as input and returns a security IntPtr
		/// identifier (SID) for the account and the name of the domain on which the account
		/// was found.
		/// </summary>
		/// <param name="lpSystemName">Pointer to a null-terminated string that contains the
		/// name of the system on which the account name is to be looked up. If this parameter
		/// is NULL, the account name is looked up on the local system. If the account name
		/// cannot be found on the specified system, the function will fail and the GetLastError
		/// function will return the ERROR_NONE_MAPPED error, indicating that the account name
		/// could not be found on the specified system.</param>
		/// <param name="lpAccountName">Pointer to a null-terminated string that contains the
		/// name of the account for which a SID is needed.</param>
		/// <param name="Sid">IntPtr to a SID value of variable length. The cbSid parameter specifies
		/// the size of the Sid IntPtr.</param>
		/// <param name="cbSid">Size of the Sid buffer, in bytes. If this is too small, on
		/// return it contains the actual value needed.</param>
		/// <param name="ReferenceDomainName">Pointer to a singular character string that
		/// receives the name of the domain where the account name is found.</param>
		/// <param name="cchReferenceDomainName">Size of the ReferenceDomainName buffer, in
		/// tchars. If this is too small, on return it contains the actual value needed.</param>
		/// <param name="peUse">Pointer to a SID_NAME_USE enumerated type that receives a value
		/// that indicates the type of the account.</param>
		/// <returns>True if the account was found; otherwise, false.</returns>
		public static bool LookupAccountName(string lpSystemName, string lpAccountName,
			IntPtr Sid, ref int cbSid, ref string ReferenceDomainName,
			ref int cchReferenceDomainName, ref short peUse)
		{
			// Passing buffers that are too small makes the call fail and write the sizes needed
			// into cbSid and cchReferenceDomainName. Call again with buffers of those sizes.
			return NativeMethods.LookupAccountNameW(
				lpSystemName, lpAccountName, Sid, ref cbSid, ref ReferenceDomainName,
				ref cchReferenceDomainName, ref peUse) != 0;
		}

		/// <summary>
		/// Sends a command string to an MCI device. The device that the command is sent to
		/// is specified in the command string.
		/// </summary>
		/// <param name="command">Address of a null-terminated string that specifies an MCI
		/// command string.</param>
		/// <param name="returnBuffer">Buffer for return information. If no return information
		/// is needed, this parameter can be NULL.</param>
		/// <param name="returnBufferSizeInCharacters">Size, in characters, of the return buffer.</param>
		/// <param name="hWndCallback">Handle to a callback window if the "notify" flag was
		/// specified in the command string.</param>
		/// <returns>Return value is a variable whose value depends on the command message.
		/// If uReturnLength is zero and the high word of the return value is not zero, the
		/// high word specifies the error value. If the function succeeds, the return value
		/// is zero.</returns>
		public static UInt32 MciSendString(string command, ref string returnBuffer,
			int returnBufferSizeInCharacters, IntPtr hWndCallback)
		{
			// A zero result means success. The reply text comes back through returnBuffer, which
			// holds returnBufferSizeInCharacters characters.
			return NativeMethods.mciSendStringW(
				command, ref returnBuffer, returnBufferSizeInCharacters, hWndCallback);
		}

		/// <summary>
		/// Places (posts) a message in the message queue associated with the thread that
		/// created the specified window and returns without waiting for the thread to process
		/// the message.
		/// </summary>
		/// <param name="hWnd">Handle to the window whose window procedure is to receive the
		/// message.</param>
		/// <param name="msg">Specifies the message to be posted.</param>
		/// <param name="wParam">Specifies additional message-specific information.</param>
		/// <param name="lParam">Specifies additional message-specific information.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero</returns>
		public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			// PostMessage returns at once. The message is handled later by the thread that owns
			// hWnd.
			return NativeMethods.PostMessageW(
				hWnd, msg, wParam, lParam) != 0;
		}

		/// <summary>
		/// Releases a device context (DC), freeing it for use by other applications. The
		/// effect of the ReleaseDC function depends on the type of device context.
		/// </summary>
		/// <param name="hWnd">Handle to the window whose device context is to be released.</param>
		/// <param name="hDC">Identifies the device context to be released.</param>
		/// <returns>The return value indicates whether the device context is released. If
		/// the device context is released, the return value is 1.</returns>
		public static bool ReleaseDC(IntPtr hWnd, IntPtr hDC)
		{
			// Success is true only when the native result is exactly 1. Zero, or any other value,
			// gives false.
			return NativeMethods.ReleaseDC(hWnd, hDC) == 1;
		}

		/// <summary>
		/// Sends the specified message to a window or windows.
		/// </summary>
		/// <param name="hWnd">Handle to the window whose window procedure will receive the
		/// message.</param>
		/// <param name="msg">Specifies the message to be sent.</param>
		/// <param name="wParam">Specifies additional message-specific information.</param>
		/// <param name="lParam">Specifies additional message-specific information.</param>
		/// <returns>The return value (IntPtr) specifies the result of the message processing;
		/// it depends on the message sent.</returns>
		public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			// SendMessage does not return until the target window procedure has handled the
			// message. The result depends on the message.
			return NativeMethods.SendMessageW(
				hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Brings the thread that created the specified window into the foreground and activates
		/// the window. Keyboard input is directed to the window, and various visual cues
		/// are changed for the user. The system assigns a slightly higher priority to the
		/// thread that created the foreground window than it does to other threads.
		/// </summary>
		/// <param name="hWnd">Handle to the window that should be activated and brought to
		/// the foreground.</param>
		/// <returns>If the window was brought to the foreground, the return value is nonzero.
		/// If the window was not brought to the foreground, the return value is zero.</returns>
		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			// The system may refuse to change the foreground window. That case returns false
			// rather than throwing.
			return NativeMethods.SetForegroundWindow(hWnd) != 0;
		}

		/// <summary>
		/// Set the default layout for any newly created windows in the current process.
		/// </summary>
		/// <param name="layout">Layout setting.</param>
		/// <returns>Success state.</returns>
		public static bool SetProcessDefaultLayout(ProcessLayout layout)
		{
			// The layout applies only to windows created after this call in the current process.
			return NativeMethods.SetProcessDefaultLayout(
				(uint)layout);
		}

		/// <summary>
		/// Changes an attribute of the specified window. The function also sets the 32-bit
		/// (long) value at the specified offset into the extra window memory.
		/// </summary>
		/// <param name="hWnd">Handle to the window and, indirectly, the class to which the
		/// window belongs.</param>
		/// <param name="offset">Specifies the zero-based offset to the value to be set. Valid
		/// values are in the range zero through the number of bytes of extra window memory,
		/// minus the size of an integer.</param>
		/// <param name="dwNewLong">Specifies the replacement value.</param>
		/// <returns>If the function succeeds, the return value is the previous value of the
		/// specified 32-bit integer. If the function fails, the return value is zero.</returns>
		public static long SetWindowLong(IntPtr hWnd, GetWindowLongOffset offset, long dwNewLong)
		{
			// The long overload is chosen for integer values. The previous value comes back
			// widened to long.
			return NativeMethods.SetWindowLongW(
				hWnd, (int)offset, dwNewLong);
		}

		/// <summary>
		/// Changes an attribute of the specified window.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="offset">Specifies the zero-based offset to the value to be set. Valid
		/// values are in the range zero through the number of bytes of extra window memory,
		/// minus the size of an IntPtr.</param>
		/// <param name="dwNewLong">Specifies the replacement value.</param>
		/// <returns>If the function succeeds, the return value is the previous value of the
		/// specified offset. If the function fails, the return value is zero.</returns>
		public static IntPtr SetWindowLong(IntPtr hWnd, GetWindowLongOffset offset, IntPtr dwNewLong)
		{
			// This overload is picked whenever the new value is an IntPtr. SetWindowLongPtr relies
			// on this in a 32-bit process.
			return NativeMethods.SetWindowLongW(hWnd, (int)offset, dwNewLong);
		}

		/// <summary>
		/// Changes an attribute of the specified window.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="offset">Specifies the zero-based offset to the value to be set. Valid
		/// values are in the range zero through the number of bytes of extra window memory,
		/// minus the size of an IntPtr.</param>
		/// <param name="dwNewLong">Specifies the replacement value.</param>
		/// <returns>If the function succeeds, the return value is the previous value of the
		/// specified offset. If the function fails, the return value is zero.</returns>
		public static IntPtr SetWindowLongPtr(IntPtr hWnd, GetWindowLongOffset offset, IntPtr dwNewLong)
		{
			// For 32-bit host processes, SetWindowLongPtr is automatically mapped to the
			// SetWindowLong function.
			if (IntPtr.Size == 8)
				return NativeMethods.SetWindowLongPtrW(hWnd, (int)offset, dwNewLong);
			else
				return SetWindowLong(hWnd, offset, dwNewLong);
		}

		/// <summary>
		/// Changes the size, position, and Z order of a child, pop-up, or top-level window.
		/// These windows are ordered according to their appearance on the screen. The topmost
		/// window receives the highest rank and is the first window in the Z order.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="hWndInsertAfter">Handle to the window to precede the positioned window
		/// in the Z order. This parameter must be a window handle or one of the following
		/// values:
		/// HWND_BOTTOM				Places the window at the bottom of the Z order. If the hWnd
		///							parameter identifies a topmost window, the window loses
		///							its topmost status and is placed at the bottom of all other
		///							windows.
		/// HWND_NOTOPMOST			Places the window above all non-topmost windows (that is, behind
		///							all topmost windows). This flag has no effect if the window is
		///							already a non-topmost window.
		/// HWND_TOP				Places the window at the top of the Z order.
		/// HWND_TOPMOST			Places the window above all non-topmost windows. The window
		///							maintains its topmost position even when it is deactivated.
		/// </param>
		/// <param name="x">Specifies the new position of the left side of the window, in client
		/// coordinates.</param>
		/// <param name="y">Specifies the new position of the top of the window, in client
		/// coordinates.</param>
		/// <param name="cx">Specifies the new width of the window, in pixels.</param>
		/// <param name="cy">Specifies the new height of the window, in pixels.</param>
		/// <param name="flags">Specifies the window sizing and positioning flags.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y,
			int cx, int cy, SetWindowPosFlags flags)
		{
			// The SetWindowPosFlags value is passed as raw uint bits. Any nonzero native result
			// counts as success.
			return NativeMethods.SetWindowPos(
				hWnd, hWndInsertAfter, x, y, cx, cy, (uint)flags) != 0;
		}

		/// <summary>
		/// Sets the specified window's show state.
		/// </summary>
		/// <param name="hWnd">Handle to the window.</param>
		/// <param name="cmdShow">Specifies how the window is to be shown.</param>
		/// <returns>If the window was previously visible, the return value is nonzero. If
		/// the window was previously hidden, the return value is zero.</returns>
		public static int ShowWindow(IntPtr hWnd, ShowWindowCommand cmdShow)
		{
			return NativeMethods.ShowWindow(hWnd, (int)cmdShow);
		}

		/// <summary>
		/// Requests a minimum resolution for periodic timers.
		/// </summary>
		/// <param name="period">Minimum timer resolution, in milliseconds, for the application
		/// or driver. If this value is not within the range supported by the system, an error
		/// is returned.</param>
		/// <returns>TIMERR_NOERROR if successful or TIMERR_NOCANDO if the specified resolution
		/// value is out of range.</returns>
		public static int TimeBeginPeriod(UInt32 period)
		{
			// Each call must be matched by a TimeEndPeriod with the same period value. The
			// requested resolution stays in effect until then.
			return NativeMethods.timeBeginPeriod(period);
		}

		/// <summary>
		/// Clears a previously set minimum timer resolution.
		/// </summary>
		/// <param name="period">Minimum timer resolution specified in the previous call to
		/// timeBeginPeriod.</param>
		/// <returns>TIMERR_NOERROR if successful or TIMERR_NOCANDO if the specified resolution
		/// value does not match the resolution of a previous call to the TimeBeginPeriod
		/// function.</returns>
		public static int TimeEndPeriod(UInt32 period)
		{
			// The period must equal the one passed to an earlier TimeBeginPeriod. A different
			// value is rejected.
			return NativeMethods.timeEndPeriod(period);
		}

		/// <summary>
		/// Queries the timer device to determine its maximum and minimum resolution.
		/// </summary>
		/// <param name="lpTimeCaps">Pointer to a TIMECAPS structure that receives information
		/// about the timer device.</param>
		/// <param name="uSize">Size of the TIMECAPS structure.</param>
		/// <returns>TIMERR_NOERROR if successful.</returns>
		public static int TimeGetDevCaps(ref TIMECAPS lpTimeCaps, UInt32 uSize)
		{
			return NativeMethods.timeGetDevCaps(ref lpTimeCaps, uSize);
		}

		/// <summary>
		/// Retreives the system time, in milliseconds.
		/// </summary>
		/// <returns>The return value is the system time, in milliseconds.</returns>
		public static UInt32 TimeGetTime()
		{
			// The millisecond count is unsigned 32-bit and wraps to zero after 2^32 ms. Compute
			// elapsed time by unsigned subtraction. Example: a start of 4294967290 and a later
			// reading of 5 give 5 - 4294967290 = 11 in UInt32 arithmetic.
			return NativeMethods.timeGetTime();
		}

		/// <summary>
		/// Registers to receive notification of when the mouse pointer leaves a window or
		/// hovers over a window for a specified amount of time.
		/// </summary>
		/// <param name="lpEventTrack">Pointer to a TRACKMOUSEEVENTSTRUCT structure that contains
		/// tracking information.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool TrackMouseEvent(ref TrackMouseEventStruct lpEventTrack)
		{
			// The structure's size field must be filled in before the call. Tracking ends after
			// one leave or hover notification and must be requested again.
			return NativeMethods.TrackMouseEvent(
				ref lpEventTrack) != 0;
		}

		/// <summary>
		/// Remove a previously installed hook procedure from the hook chain.
		/// </summary>
		/// <param name="hhk">Handle to the hook to be removed.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function
		/// fails, the return value is zero.</returns>
		public static bool UnhookWindowsHookEx(IntPtr hhk)
		{
			// After a successful unhook, the hook handle must not be passed to CallNextHookEx
			// again.
			return NativeMethods.UnhookWindowsHookEx(hhk) != 0;
		}
	}
}
