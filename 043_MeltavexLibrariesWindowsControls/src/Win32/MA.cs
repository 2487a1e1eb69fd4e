/*
 * Int codes 1 to 4 that a window may return for WM_MOUSEACTIVATE.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public enum MA : int
    {
        Activate             = 1, 
        ActivateAndEat       = 2,
        NoActivate           = 3,
        NoActivateAndEat     = 4
    }
}
