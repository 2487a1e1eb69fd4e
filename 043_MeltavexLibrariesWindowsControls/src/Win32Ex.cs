using System;
using System.Runtime.InteropServices;
using Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Libraries.WindowsControls
{
	/// <summary>
	/// This class contains all extended WIN32 functionality is one place. This class contains no code,
	/// is only for bookkeeping purpose.
	/// </summary>
	public class Win32Ex
	{
		// HEADER SORTING CLASSES
		/// 
		/// These functions handle the sorting of the column headers to give it the little arrow point to support the 
		/// SortOrder property
		/// 
		public delegate int WndProc(IntPtr hWnd,int message,int wParam,int lParam);
		/// <summary>
		/// SetWindowLong stores only the function pointer, so the WndProc delegate passed here must
		/// be kept referenced by the caller or the garbage collector can free it while Windows
		/// still calls it.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WndProc winProc);
		
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern int CallWindowProc(IntPtr winProc, IntPtr hWnd, int msg, int wParam, int lParam);
		
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, ref HdHitTestInfo hti);

		[DllImport("USER32", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=true)]
		public static extern int InvalidateRect(IntPtr hWnd, IntPtr lpRect, int bErase);
		
		/// <summary>
		/// The two SendMessage overloads differ only in the struct passed by reference, so the
		/// message sent must match that struct's layout.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref LvColumn lvc);
	}
}
