using System;

namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Structure. CNotification for list view
    /// For more info, see http://msdn.microsoft.com/en-us/library/windows/desktop/bb775247(v=vs.85).aspx
    /// </summary>
    public struct HdItem
    {
        // Flag values that indicate which members contains valid data or must be filled in
        public int mask;

        // Width (in pixels) of the item or bitmap
        public int cxy;

        // Address of the buffer containing the item text when the structure is being used to set, request, or delete item information
        // When the structure is being used to receive item information, this member specifies the address of the buffer to receive the item text
        // 		When using the LVM_GETCOLUMN message, if this member is LPSTR_TEXTCALLBACK, the message returns LPSTR_TEXTCALLBACK
        // 		When using the LVM_SETCOLUMN message, if the member is set to LPSTR_TEXTCALLBACK, column text stored in the list-view control is not changed
        public string pszText;

        // Bitmap handle. This member is ignored unless fmt contains HDF_BITMAP.
        public IntPtr hbm;

        // Size of the buffer pointed to by the pszText member
        // If the structure is not receiving information, this member is ignored
        public int cchTextMax;

        // An integer believed to be the same as fmt
        public int fmt;

        // 32-bit value to associate with the item
        public int lParam;

        // Zero-based index of an image within an image list. This member is ignored unless fmt contains the HDF_IMAGE flag.
        public int iImage;

        // Index of the order in which items are being displayed.
        public int iOrder;

        // Specifies flags of type HDITEM flags (this is the old pre XP style). If this member is HDFT_ISOWNERDRAW, the server draws the item in owner-draw mode, using the accompanying item identifier. In owner-draw mode, the server sends the control’s parent window WM_DRAWITEM and WM_MEASUREITEM messages to fill the control’s size and position. If the type field contains HDFT_ISSTRING, the pvFilter member must point to an HDTEXTFILTER structure containing filter attributes for the text of the item.
        public uint type;

        // Address of either an HDITEM structure, an HDTEXTFILTER structure or an HDBITMAPFILTER structure depending on the type field value
        public IntPtr pvFilter;
    }
}
