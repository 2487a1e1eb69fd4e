/*
 * Flag values for extra mouse buttons; Macros.GET_XBUTTON_WPARAM casts the high word of wParam to
 * this type.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Xbutton definitions. http://msdn.microsoft.com/en-us/library/fsk45f6d.aspx
    /// </summary>
    public enum XBUTTON : int
    {
        One = 0x0001,
        Two = 0x0002,
        Three = 0x0004,
        Four = 0x0008,
        Five = 0x0010
    }
}
