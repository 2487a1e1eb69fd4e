/*
 * List-view message numbers, each LVM_FIRST (0x1000) plus an offset, sent through SendMessageW.
 */
using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    public class ListViewMessage
    {
        /// <summary>
        /// Offsets 95 to 97 are the Unicode column messages, which take an LvColumn with UTF-16
        /// text.
        /// </summary>
        public static readonly UInt32 GetColumn     = 0x1000 + 95;
        public static readonly UInt32 SetColumn     = 0x1000 + 96;
        public static readonly UInt32 InsertColumn  = 0x1000 + 97;

        public static readonly UInt32 DeleteColumn          = 0x1000 + 28;
        public static readonly UInt32 SetColumnOrderArray   = 0x1000 + 58;
        /// <summary>
        /// Returns the header control handle, which HeaderMessage.HitTest can be sent to.
        /// </summary>
        public static readonly UInt32 GetHeader             = 0x1000 + 31;


        public static readonly UInt32 GetExtendedListViewStyle = 0x1000 + 55;
        public static readonly UInt32 SetExtendedListViewStyle = 0x1000 + 54;
    }
}
