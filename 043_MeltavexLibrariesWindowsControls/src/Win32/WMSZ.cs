namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The edge codes WM_SIZING carries in wParam.
    /// </summary>
    public class WMSZ
    {
        public const int LEFT = 1;
        public const int RIGHT = 2;
        public const int TOP = 3;
        public const int TOPLEFT = 4;
        public const int TOPRIGHT = 5;
        public const int BOTTOM = 6;
        public const int BOTTOMLEFT = 7;
        public const int BOTTOMRIGHT = 8;
    }
}
