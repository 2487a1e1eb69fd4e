/*
 * Window message numbers as uint constants, matching the uint message argument of the
 * SendMessageW, PostMessageW and CallWindowProcW imports. Being const, their values are compiled
 * into every caller, so changing one needs those callers rebuilt.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Represents commonly used Window (notification) messages. Native code equivalent = WindowMessages
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms632617(v=vs.85).aspx
    /// </summary>
    public class WindowMessage
    {
		/// <summary>
		/// Null (0) carries no action and can be posted to wake a message loop.
		/// </summary>
		public const uint Null = 0;
		public const uint Create = 1;
		public const uint Destroy = 2;
		public const uint Move = 3;
		/// <summary>
		/// lParam holds the new client width in the low word and the height in the high word, split
		/// with Macros.LOWWORD and HIWORD.
		/// </summary>
		public const uint Size = 5;
		public const uint Activate = 6;
		public const uint SetFocus = 7;
		public const uint KillFocus = 8;
		public const uint Enable = 10;
		public const uint SetRedraw = 11;
		public const uint SetText = 12;
		public const uint GetText = 13;
		public const uint GetTextLength = 14;
		public const uint Paint = 15;
		public const uint Close = 16;
		public const uint QueryEndSession = 17;
		public const uint Quit = 18;
		public const uint QueryOpen = 19;
		public const uint EraseBkgnd = 20;
		public const uint SysColorChange = 21;
		public const uint EndSession = 22;
		public const uint ShowWindow = 24;
		/// <summary>
		/// WinIniChange and SettingChange share 26 and are the same message.
		/// </summary>
		public const uint WinIniChange = 26;
		public const uint SettingChange = 26;
		public const uint DevModeChange = 27;
		public const uint ActivateApp = 28;
		public const uint FontChange = 29;
		public const uint TimeChange = 30;
		public const uint CancelMode = 31;
		public const uint SetCursor = 32;
		/// <summary>
		/// The reply is one of the MouseActivate or MA values, 1 to 4.
		/// </summary>
		public const uint MouseActivate = 33;
		public const uint ChildActivate = 34;
		public const uint QueueSync = 35;
		public const uint GetMinMaxInfo = 36;
		public const uint PaintIcon = 38;
		public const uint IconEraseBkgnd = 39;
		public const uint NextDlgCtl = 40;
		public const uint SpoolerStatus = 42;
		public const uint DrawItem = 43;
		public const uint MeasureItem = 44;
		public const uint DeleteItem = 45;
		public const uint VKeyToItem = 46;
		public const uint CharToItem = 47;
		public const uint SetFont = 48;
		public const uint GetFont = 49;
		public const uint SetHotKey = 50;
		public const uint GetHotkey = 51;
		public const uint QueryDragIcon = 55;
		public const uint CompareItem = 57;
		public const uint GetObject = 61;
		public const uint Compacting = 65;
		public const uint CommNotify = 68;
		public const uint WindowPosChanging = 70;
		public const uint WindowPosChanged = 71;
		public const uint Power = 72;
		public const uint CopyData = 74;
		public const uint CancelJournal = 75;
		/// <summary>
		/// lParam points at an NmHdr whose code picks the notification, e.g.
		/// NotificationMessage.CustomDraw.
		/// </summary>
		public const uint Notify = 78;
		public const uint InputLangChangeRequest = 80;
		public const uint InputLangChange = 81;
		public const uint TCard = 82;
		public const uint Help = 83;
		public const uint UserChanged = 84;
		public const uint NotifyFormat = 85;
		public const uint ContextMenu = 123;
		public const uint StyleChanging = 124;
		public const uint StyleChanged = 125;
		public const uint DisplayChange = 126;
		public const uint GetIcon = 127;
		public const uint SetIcon = 128;
		public const uint NcCreate = 129;
		public const uint NcDestroy = 130;
		/// <summary>
		/// With wParam nonzero, lParam points to NcCalcSizeParams, whose first rectangle becomes
		/// the client area on return.
		/// </summary>
		public const uint NcCalcSize = 131;
		/// <summary>
		/// Answered with a HitTest value; lParam holds screen coordinates read with
		/// Macros.GET_X_LPARAM and GET_Y_LPARAM.
		/// </summary>
		public const uint NcHitTest = 132;
		/// <summary>
		/// wParam is the update region, or 1 for the whole frame; draw it through GetDCEx with
		/// DCExFlags.Window | IntersectRgn.
		/// </summary>
		public const uint NcPaint = 133;
		public const uint NcActivate = 134;
		public const uint GetDlgCode = 135;
		public const uint SyncPaint = 136;
		public const uint NcMouseMove = 160;
		public const uint NcLButtonDown = 161;
		public const uint NcLButtonUp = 162;
		public const uint NcLButtonDblClk = 163;
		public const uint NcRButtonDown = 164;
		public const uint NcRButtonUp = 165;
		public const uint NcRButtonDblClk = 166;
		public const uint NcMButtonDown = 167;
		public const uint NcMButtonUp = 168;
		public const uint NcMButtonDblClk = 169;
		public const uint NcXButtonDown = 171;
		public const uint NcXButtonUp = 172;
		public const uint NcXButtonDblClk = 173;
		public const uint Input = 255;
		public const uint KeyDown = 256;
		public const uint KeyUp = 257;
		public const uint Char = 258;
		public const uint DeadChar = 259;
		public const uint SysKeyDown = 260;
		public const uint SysKeyUp = 261;
		public const uint SysChar = 262;
		public const uint SysDeadChar = 263;
		public const uint UniChar = 265;
		public const uint ImeStartComposition = 269;
		public const uint ImeEndComposition = 270;
		public const uint ImeComposition = 271;
		public const uint InitDialog = 272;
		public const uint Command = 273;
		/// <summary>
		/// Windows uses the low four bits of wParam, so compare wParam &amp; 0xFFF0 with codes such
		/// as Macros.SC_CLOSE.
		/// </summary>
		public const uint SysCommand = 274;
		public const uint Timer = 275;
		public const uint HScroll = 276;
		public const uint VScroll = 277;
		public const uint InitMenu = 278;
		public const uint InitMenuPopup = 279;
		public const uint CtlColorListBox = 308;
		/// <summary>
		/// Equals MouseMove (512); the client mouse messages listed run from here to XButtonDblClk
		/// (525).
		/// </summary>
		public const uint MouseFirst = 512;
		public const uint MouseMove = 512;
		public const uint LButtonDown = 513;
		public const uint LButtonUp = 514;
		public const uint LButtonDblClk = 515;
		public const uint RButtonDown = 516;
		public const uint RButtonUp = 517;
		public const uint RButtonDblClk = 518;
		public const uint MButtonDown = 519;
		public const uint MButtonUp = 520;
		public const uint MButtonDblClk = 521;
        /// <summary>
        /// The high word of wParam is the signed delta, read with Macros.GET_WHEEL_DELTA_WPARAM,
        /// 120 per notch.
        /// </summary>
        public const uint MouseWheel = 522;
        public const uint XButtonDown = 523;
        public const uint XButtonUp = 524;
        public const uint XButtonDblClk = 525;
        /// <summary>
        /// wParam is the dragged edge, matching SizingEdge values, and lParam points to a Rect that
        /// the handler may change.
        /// </summary>
        public const uint Sizing = 532;
		public const uint Moving = 534;
		/// <summary>
		/// Sent only after TrackMouseEvent with TrackMouseEventFlags.NonClient | Leave.
		/// </summary>
		public const uint NcMouseLeave = 674;
        /// <summary>
        /// WM_USER (1024) starts the range for private messages; UserShowHeaderContextMenu is the
        /// first one taken from it.
        /// </summary>
        public const uint User = 1024;
        public const uint UserShowHeaderContextMenu = 1025;
    }
}
