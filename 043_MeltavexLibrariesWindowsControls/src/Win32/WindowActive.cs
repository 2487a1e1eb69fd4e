/*
 * WM_ACTIVATE low-word states: inactive, activated otherwise, or activated by a mouse click.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public class WindowActive
    {
        public static readonly int Inactive = 0x00000000 ;
        public static readonly int Active = 0x00000001 ;
        public static readonly int ClickActive = 0x00000002 ;
    }
}
