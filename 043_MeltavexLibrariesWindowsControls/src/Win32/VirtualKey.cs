namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The VK_ codes GetAsyncKeyState takes for the mouse buttons and modifier keys.
    /// </summary>
    public enum VirtualKey : int
    {
        LButton = 0x01,
        RButton = 0x02,
        MButton = 0x04,
        Shift = 0x10,
        Control = 0x11,
        Menu = 0x12
    }
}
