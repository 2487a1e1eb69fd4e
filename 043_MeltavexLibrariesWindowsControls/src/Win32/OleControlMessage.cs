/*
 * Reflected message numbers, each Base 0x2000 plus the matching WM_ number, so a control can tell
 * a message that its parent sent back from the original.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Reflected messages (OCM_XXX), sent back to the control that caused them.
    /// </summary>
    public class OleControlMessage
    {
        public static readonly uint Base                = 0x2000;
        /// <summary>
        /// Base + 273 = 0x2111, WM_COMMAND reflected.
        /// </summary>
        public static readonly uint Command             = Base + 273;
        public static readonly uint CtlColorBtn         = Base + 309;
        public static readonly uint CtlColorEdit        = Base + 307;
        public static readonly uint CtlColorDlg         = Base + 310;
        public static readonly uint CtlColorListBox     = Base + 308;
        public static readonly uint CtlColorMsgBox      = Base + 306;
        public static readonly uint CtlColorScrollBar   = Base + 311;
        public static readonly uint CtlColorStatic      = Base + 312;
        public static readonly uint CtlColor            = Base + 25;
        /// <summary>
        /// 0x202B reaches owner-drawn controls with lParam pointing to a DrawItemStruct.
        /// </summary>
        public static readonly uint DrawItem            = Base + 43;
        public static readonly uint MeasureItem         = Base + 44;
        public static readonly uint DeleteItem          = Base + 45;
        public static readonly uint VKeyToItem          = Base + 46;
        public static readonly uint CharToItem          = Base + 47;
        public static readonly uint CompareItem         = Base + 57;
        public static readonly uint HScroll             = Base + 276;
        public static readonly uint VScroll             = Base + 277;
        public static readonly uint ParentNotify        = Base + 528;
        /// <summary>
        /// lParam points to an NmHdr, e.g. the start of an NmCustomDraw during custom draw.
        /// </summary>
        public static readonly uint Notify              = Base + 78;
    }
}
