// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Local
namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	/// <summary>
	/// Handlers receive the new endoscopic direction as their only argument and return nothing, so
	/// subscribers cannot report a result back to whoever raises it.
	/// </summary>
	public delegate void EndoViewDirChangeEventHandler( EndoscopicDirection direction );

	/// <summary>
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms632619(v=vs.85).aspx
	/// </summary>
	enum WindowMessageEnum
	{
		// ReSharper disable UnusedMember.Global
		Null = 0x0000,
		/// <summary>
		/// Values match the Win32 WM_ message numbers, so a raw window message number can be cast
		/// to this enum and compared; gaps in the numbering are message codes not listed here.
		/// </summary>
		Create = 0x0001,
		Destroy = 0x0002,
		Move = 0x0003,
		Size = 0x0005,
		Activate = 0x0006,
		SetFocus = 0x0007,
		KillFocus = 0x0008,
		Enable = 0x000A,
		SetRedraw = 0x000B,
		SetText = 0x000C,
		GetText = 0x000D,
		GetTextLength = 0x000E,
		Paint = 0x000F,
		Close = 0x0010,
		QueryEndSession = 0x0011,
		Quit = 0x0012,
		QueryOpen = 0x0013,
		EraseBkgnd = 0x0014,
		SysColorChange = 0x0015,
		EndSession = 0x0016,
		ShowWindow = 0x0018,
		WinIniChange = 0x001A,
		DevModeChange = 0x001B,
		ActivateApp = 0x001C,
		FontChange = 0x001D,
		TimeChange = 0x001E,
		CancelMode = 0x001F,
		SetCursor = 0x0020,
		MouseActivate = 0x0021,
		ChildActivate = 0x0022,
		QueueSync = 0x0023,
		GetMinMaxInfo = 0x0024,
		PaintIcon = 0x0026,
		IconEraseBkgnd = 0x0027,
		NextDlgCtl = 0x0028,
		SpoolerStatus = 0x002A,
		DrawItem = 0x002B,
		MeasureItem = 0x002C,
		DeleteItem = 0x002D,
		VKeyToItem = 0x002E,
		CharToItem = 0x002F,
		SetFont = 0x0030,
		GetFont = 0x0031,
		SetHotKey = 0x0032,
		GetHotkey = 0x0033,
		QueryDragIcon = 0x0037,
		CompareItem = 0x0039,
		GetObject = 0x003D,
		Compacting = 0x0041,
		CommNotify = 0x0044,
		WindowPosChanging = 0x0046,
		WindowPosChanged = 0x0047,
		Power = 0x0048,
		CopyData = 0x004A,
		CancelJournal = 0x004B,
		Notify = 0x004E,
		InputLangChangeRequest = 0x0050,
		InputLangChange = 0x0051,
		TCard = 0x0052,
		Help = 0x0053,
		UserChanged = 0x0054,
		NotifyFormat = 0x0055,
		ContextMenu = 0x007B,
		StyleChanging = 0x007C,
		StyleChanged = 0x007D,
		DisplayChange = 0x007E,
		GetIcon = 0x007F,
		SetIcon = 0x0080,
		NcCreate = 0x0081,
		NcDestroy = 0x0082,
		NcCalcSize = 0x0083,
		NcHitTest = 0x0084,
		NcPaint = 0x0085,
		NcActivate = 0x0086,
		GetDlgCode = 0x0087,
		SyncPaint = 0x0088,
		/// <summary>
		/// The Nc messages concern the non-client area such as title bar and borders; each sits
		/// 0x160 below its client-area counterpart, for example NcLButtonDown 0x00A1 + 0x160 =
		/// LButtonDown 0x0201.
		/// </summary>
		NcMouseMove = 0x00A0,
		NcLButtonDown = 0x00A1,
		NcLButtonUp = 0x00A2,
		NcLButtonDblClk = 0x00A3,
		NcRButtonDown = 0x00A4,
		NcRButtonUp = 0x00A5,
		NcRButtonDblClk = 0x00A6,
		NcMButtonDown = 0x00A7,
		NcMButtonUp = 0x00A8,
		NcMButtonDblClk = 0x00A9,
		NcXButtonDown = 0x00AB,
		NcXButtonUp = 0x00AC,
		NcXButtonDblClk = 0x00AD,
		Input = 0x00FF,
		/// <summary>
		/// Keyboard messages occupy 0x0100 to 0x0109; the Sys variants arrive when Alt is held or
		/// no window has keyboard focus.
		/// </summary>
		KeyDown = 0x0100,
		KeyUp = 0x0101,
		Char = 0x0102,
		DeadChar = 0x0103,
		SysKeyDown = 0x0104,
		SysKeyUp = 0x0105,
		SysChar = 0x0106,
		SysDeadChar = 0x0107,
		UniChar = 0x0109,
		ImeStartComposition = 0x010D,
		ImeEndComposition = 0x010E,
		ImeComposition = 0x010F,
		InitDialog = 0x0110,
		Command = 0x0111,
		SysCommand = 0x0112,
		Timer = 0x0113,
		HScroll = 0x0114,
		VScroll = 0x0115,
		InitMenu = 0x0116,
		InitMenuPopup = 0x0117,
		CtlColorListBox = 0x0134,
		/// <summary>
		/// Client-area mouse messages run contiguously from 0x0200 to 0x020D; the MK flags below
		/// describe the key state carried in their wParam.
		/// </summary>
		MouseMove = 0x0200,
		LButtonDown = 0x0201,
		LButtonUp = 0x0202,
		LButtonDblClk = 0x0203,
		RButtonDown = 0x0204,
		RButtonUp = 0x0205,
		RButtonDblClk = 0x0206,
		MButtonDown = 0x0207,
		MButtonUp = 0x0208,
		MButtonDblClk = 0x0209,
		MouseWheel = 0x020A,
		XButtonDown = 0x020B,
		XButtonUp = 0x020C,
		XButtonDblClk = 0x020D,
		Sizing = 0x0214,
		Moving = 0x0216,
		NcMouseLeave = 0x02A2,
		/// <summary>
		/// Codes from 0x0400 upward are free for a window class's private messages.
		/// </summary>
		User = 0x0400,

		/// <summary>
		/// Private message one above User: 0x0400 + 1 = 0x0401, so it cannot clash with any system
		/// message listed above, all of which are below 0x0400.
		/// </summary>
		UserShowHeaderContextMenu = 0x0401
		// ReSharper enable UnusedMember.Global
	}

	// ReSharper disable InconsistentNaming
	public enum XBUTTON
	{
		/// <summary>
		/// Identifies which extra mouse button an XButton message refers to; Win32 carries this in
		/// the high word of wParam, so a wParam of 0x00020000 shifted right by 16 yields XBUTTON2.
		/// </summary>
		XBUTTON1 = 0x0001,
		XBUTTON2 = 0x0002
	}
	// ReSharper restore InconsistentNaming

	/// <summary>
	/// Constants for Windows.Messages.WParam
	/// Key state or modifiers
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms646275(v=vs.85).aspx
	/// http://stackoverflow.com/questions/4292224/what-is-bit-flag-0x80000000-used-for
	/// 0x40000000 means keyboard was already down
	/// 0x80000000 is WM_MOUSEWHEEL up (1) or down (0)
	/// </summary>
	[System.Flags]
	public enum MK
	{
		/// <summary>
		/// Bits combine with bitwise OR; for instance the left button down with Shift held gives
		/// LBUTTON | SHIFT = 0x0005.
		/// </summary>
		LBUTTON = 0x0001,
		RBUTTON = 0x0002,
		SHIFT = 0x0004,
		CONTROL = 0x0008,
		MBUTTON = 0x0010,
		/// <summary>
		/// These XBUTTON bits are key-state flags 0x20 and 0x40, not the values 1 and 2 of the
		/// XBUTTON enum, so the two enums cannot be cast into each other.
		/// </summary>
		XBUTTON1 = 0x0020,
		XBUTTON2 = 0x0040,
	}
}
