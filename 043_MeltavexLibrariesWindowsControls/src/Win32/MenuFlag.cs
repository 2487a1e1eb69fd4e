namespace Meltavex.Libraries.WindowsControls.Win32
{
    public enum MenuFlag : int
    {
        /// <summary>
        /// Unchecked, Enabled, String and ByCommand are all zero, so their presence cannot be
        /// tested with a bit mask.
        /// </summary>
        Unchecked       = 0x00000000,   //Same as MF_ENABLED

        Enabled         = 0x00000000,   //Indicates that the menu item is enabled and can be selected, and is restored from a grayed (disabled) state.
        String          = 0x00000000,   // The menu item is a text string; the lpNewItem parameter is a pointer to the string.
        /// <summary>
        /// The values for Disabled (2) and Grayed (1) are different bits.
        /// </summary>
        Disabled        = 0x00000002,   //Indicates that the menu item is disabled but not grayed, so it cannot be selected.
        Grayed          = 0x00000001,   //Indicates that the menu item is disabled and grayed so it cannot be selected.

        Checked         = 0x00000008,   // Places a check mark next to the menu item. If the application provides check-mark bitmaps (see the SetMenuItemBitmaps function), this flag displays the selectedCheck-mark bitmap next to the menu item.

        Popup           = 0x00000010,   //Specifies that the menu item opens a drop-down menu or submenu. The uIDNewItem parameter specifies the identifier of the menu item that activates the drop-down menu or submenu. This is used to add a drop-down menu or submenu to a menu bar item. It cannot be used as a top-level menu item.
        BarBreak        = 0x00000020,   // Places the item on a new line (for menu bars) or in a new column (for a pop-up menu). A vertical line separates the new column from the old.
        Break           = 0x00000040,   //Places the item on a new line (for menu bar items) or in a new column (for pop-up menu items). For pop-up menu items, a vertical line separates the new column from the old.
        /// <summary>
        /// ByPosition makes uPosition a zero-based index. When it is absent, uPosition is treated
        /// as a command identifier.
        /// </summary>
        ByPosition      = 0x00000400,   // Indicates that the uPosition parameter gives the identifier of the menu item. If neither the MF_BYCOMMAND nor MF_BYPOSITION flag is specified, the MF_BYCOMMAND flag is the default flag.
        ByCommand       = 0x00000000,
        Separator       = 0x00000800    // Specifies that the menu item is a separator. This value is ignored unless the menu is a pop-up menu. Pop-up separators cannot be grayed(disabled), highlighted, checked, or opened. They do not have identifiers.
    }
}
