namespace Meltavex.Libraries.WindowsControls.Win32
{
    public enum ListViewColumnMask : int
    {
        /// <summary>
        /// The bits select which LvColumn fields are read or written. An unset bit leaves that
        /// field ignored.
        /// </summary>
        Fmt     = 0X01,		// fmt is valid
        Width   = 0X02,     // cx is valid
        Text    = 0X04,     // pszText is valid
        SubItem = 0X08,     // iSubItem is valid
        Image   = 0X10,     // iImage is valid
        Order   = 0X20      // iOrder is valid
    }
}
