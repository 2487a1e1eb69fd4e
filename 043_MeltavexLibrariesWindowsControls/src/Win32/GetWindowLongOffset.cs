/*
 * Negative nIndex values for GetWindowLongW and the SetWindowLong imports.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public enum GetWindowLongOffset : int
    {
        WndProc     = -4,
        HInstance   = -6,
        HWndParent  = -8,
        Style       = -16,
        ExStyle     = -20,
        UserData    = -21,
        Id          = -12
    }
}
