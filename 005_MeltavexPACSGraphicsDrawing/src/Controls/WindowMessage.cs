/*
 * Named uint constants for Win32 window message codes, grouped by range: general window messages
 * below 0x0100, keyboard and IME codes from 0x0100, command, timer, scroll and menu codes from
 * 0x0110, mouse codes from 0x0200, and application-defined codes from 0x0400. Message.Msg is an
 * int, so comparing it with these needs a cast.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class WindowMessage
    {
        public const uint Null = 0x0000;
        public const uint Create = 0x0001;
        public const uint Destroy = 0x0002;
        public const uint Move = 0x0003;
        public const uint Size = 0x0005;
        public const uint Activate = 0x0006;
        public const uint SetFocus = 0x0007;
        public const uint KillFocus = 0x0008;
        public const uint Enable = 0x000A;
        public const uint SetRedraw = 0x000B;
        public const uint SetText = 0x000C;
        public const uint GetText = 0x000D;
        public const uint GetTextLength = 0x000E;
        public const uint Paint = 0x000F;
        public const uint Close = 0x0010;
        public const uint QueryEndSession = 0x0011;
        public const uint Quit = 0x0012;
        public const uint QueryOpen = 0x0013;
        public const uint EraseBkgnd = 0x0014;
        public const uint SysColorChange = 0x0015;
        public const uint EndSession = 0x0016;
        public const uint ShowWindow = 0x0018;
        /// <summary>
        /// WinIniChange and SettingChange share 0x001A. They are two names for one code, so a
        /// switch can list only one of them.
        /// </summary>
        public const uint WinIniChange = 0x001A;
        public const uint SettingChange = 0x001A;
        public const uint DevModeChange = 0x001B;
        public const uint ActivateApp = 0x001C;
        public const uint FontChange = 0x001D;
        public const uint TimeChange = 0x001E;
        public const uint CancelMode = 0x001F;
        public const uint SetCursor = 0x0020;
        public const uint MouseActivate = 0x0021;
        public const uint ChildActivate = 0x0022;
        public const uint QueueSync = 0x0023;
        public const uint GetMinMaxInfo = 0x0024;
        public const uint PaintIcon = 0x0026;
        public const uint IconEraseBkgnd = 0x0027;
        public const uint NextDlgCtl = 0x0028;
        public const uint SpoolerStatus = 0x002A;
        public const uint DrawItem = 0x002B;
        public const uint MeasureItem = 0x002C;
        public const uint DeleteItem = 0x002D;
        public const uint VKeyToItem = 0x002E;
        public const uint CharToItem = 0x002F;
        public const uint SetFont = 0x0030;
        public const uint GetFont = 0x0031;
        public const uint SetHotKey = 0x0032;
        public const uint GetHotkey = 0x0033;
        public const uint QueryDragIcon = 0x0037;
        public const uint CompareItem = 0x0039;
        public const uint GetObject = 0x003D;
        public const uint Compacting = 0x0041;
        public const uint CommNotify = 0x0044;
        public const uint WindowPosChanging = 0x0046;
        public const uint WindowPosChanged = 0x0047;
        public const uint Power = 0x0048;
        public const uint CopyData = 0x004A;
        public const uint CancelJournal = 0x004B;
        public const uint Notify = 0x004E;
        public const uint InputLangChangeRequest = 0x0050;
        public const uint InputLangChange = 0x0051;
        public const uint TCard = 0x0052;
        public const uint Help = 0x0053;
        public const uint UserChanged = 0x0054;
        public const uint NotifyFormat = 0x0055;
        public const uint ContextMenu = 0x007B;
        public const uint StyleChanging = 0x007C;
        public const uint StyleChanged = 0x007D;
        public const uint DisplayChange = 0x007E;
        public const uint GetIcon = 0x007F;
        public const uint SetIcon = 0x0080;
        /// <summary>
        /// The Nc-prefixed codes cover the non-client area of a window, such as its frame and
        /// caption, in the range 0x0081 to 0x00AD.
        /// </summary>
        public const uint NcCreate = 0x0081;
        public const uint NcDestroy = 0x0082;
        public const uint NcCalcSize = 0x0083;
        public const uint NcHitTest = 0x0084;
        public const uint NcPaint = 0x0085;
        public const uint NcActivate = 0x0086;
        public const uint GetDlgCode = 0x0087;
        public const uint SyncPaint = 0x0088;
        /// <summary>
        /// Each non-client mouse code sits 0x160 below its client counterpart. For example,
        /// NcLButtonDown is 0x00A1 and LButtonDown is 0x0201.
        /// </summary>
        public const uint NcMouseMove = 0x00A0;
        public const uint NcLButtonDown = 0x00A1;
        public const uint NcLButtonUp = 0x00A2;
        public const uint NcLButtonDblClk = 0x00A3;
        public const uint NcRButtonDown = 0x00A4;
        public const uint NcRButtonUp = 0x00A5;
        public const uint NcRButtonDblClk = 0x00A6;
        public const uint NcMButtonDown = 0x00A7;
        public const uint NcMButtonUp = 0x00A8;
        public const uint NcMButtonDblClk = 0x00A9;
        public const uint NcXButtonDown = 0x00AB;
        public const uint NcXButtonUp = 0x00AC;
        public const uint NcXButtonDblClk = 0x00AD;

        public const uint Input = 0x00FF;
        /// <summary>
        /// The keyboard codes run from 0x0100 to 0x0109, with key-down, key-up, char and dead-char
        /// pairs for normal and system keys.
        /// </summary>
        public const uint KeyDown = 0x0100;
        public const uint KeyUp = 0x0101;
        public const uint Char = 0x0102;
        public const uint DeadChar = 0x0103;
        public const uint SysKeyDown = 0x0104;
        public const uint SysKeyUp = 0x0105;
        public const uint SysChar = 0x0106;
        public const uint SysDeadChar = 0x0107;
        public const uint UniChar = 0x0109;
        public const uint ImeStartComposition = 0x010D;
        public const uint ImeEndComposition = 0x010E;
        public const uint ImeComposition = 0x010F;
        public const uint InitDialog = 0x0110;
        public const uint Command = 0x0111;
        public const uint SysCommand = 0x0112;
        public const uint Timer = 0x0113;
        public const uint HScroll = 0x0114;
        public const uint VScroll = 0x0115;
        public const uint InitMenu = 0x0116;
        public const uint InitMenuPopup = 0x0117;
        public const uint CtlColorListBox = 0x0134;
        /// <summary>
        /// MouseFirst and MouseMove share 0x0200. A range test from MouseFirst through
        /// XButtonDblClk (0x020D) covers every client mouse code listed here.
        /// </summary>
        public const uint MouseFirst = 0x0200;
        public const uint MouseMove = 0x0200;
        /// <summary>
        /// Each button gets three consecutive codes: down, up and double-click. That gives left
        /// 0x0201 to 0x0203, right 0x0204 to 0x0206, middle 0x0207 to 0x0209 and extra buttons
        /// 0x020B to 0x020D.
        /// </summary>
        public const uint LButtonDown = 0x0201;
        public const uint LButtonUp = 0x0202;
        public const uint LButtonDblClk = 0x0203;
        public const uint RButtonDown = 0x0204;
        public const uint RButtonUp = 0x0205;
        public const uint RButtonDblClk = 0x0206;
        public const uint MButtonDown = 0x0207;
        public const uint MButtonUp = 0x0208;
        public const uint MButtonDblClk = 0x0209;
        /// <summary>
        /// This is the 0x20A code that EventTracer checks before printing a wheel delta instead of
        /// key flags.
        /// </summary>
        public const uint MouseWheel = 0x020A;
        public const uint XButtonDown = 0x020B;
        public const uint XButtonUp = 0x020C;
        public const uint XButtonDblClk = 0x020D;
        public const uint Sizing = 0x0214;
        public const uint Moving = 0x0216;
        public const uint NcMouseLeave = 0x02A2;

        /// <summary>
        /// Codes from 0x0400 upward are free for the application's own messages.
        /// </summary>
        public const uint User = 0x0400;
        /// <summary>
        /// Evaluates to 0x0401, the first private code after User.
        /// </summary>
        public const uint UserShowHeaderContextMenu = User + 1;
    }
}
