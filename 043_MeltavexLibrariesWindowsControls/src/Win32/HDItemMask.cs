namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// For Header Control. Values for the HDITEM structure fields
    /// http://msdn.microsoft.com/en-us/library/bb775247(v=vs.85).aspx
    /// </summary>
    public enum HdItemMask : int
    {
        /// <summary>
        /// Width and Height share the value 1. Which one applies depends on whether the item is
        /// being read or set.
        /// </summary>
        Width       = 0X0001,   // Getting - cxy is width
        Height      = 0X0001,   // Setting - cxy is height
        Text        = 0X0002,
        Format      = 0X0004,
        LParam      = 0X0008,
        Bitmap      = 0X0010,
        Image       = 0X0020,
        DiSetItem   = 0X0040,
        Order       = 0X0080,
        Filter      = 0X0100
    }
}
