/*
 * Mirrors WINDOWPOS: window handle, z-order neighbour, position, size and SWP flags, as sent with
 * window-position messages.
 */
using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
	/// <summary>
	/// http://www.pinvoke.net/default.aspx/Structures.WINDOWPOS
	/// </summary>
	public struct WindowPos 
	{
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint flags;
	}
}
