/*
 * Point with int x and y, laid out like the Win32 POINT.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public struct POINT
    {
        public int x;
        public int y;
    }
}
