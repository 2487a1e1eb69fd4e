namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The layouts SetProcessDefaultLayout takes: left to right, or right to left (LAYOUT_RTL).
    /// </summary>
    public enum ProcessLayout : uint
    {
        LeftToRight = 0x00000000,
        RightToLeft = 0x00000001
    }
}
