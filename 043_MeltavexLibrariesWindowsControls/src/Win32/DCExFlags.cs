/*
 * Flag bits for the GetDCEx import, combined with OR; e.g. Window | ClipSiblings gives 0x11, a
 * whole-window DC that leaves out sibling windows.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Flags used when retrieving a DC with GetDCEx.
    /// </summary>
    public enum DCExFlags : int
    {
        Window              = 0x00000001,
        Cache               = 0x00000002,
        NoResetAttrs        = 0x00000004,
        ClipChildren        = 0x00000008,
        ClipSiblings        = 0x00000010,
        ParentClip          = 0x00000020,
        ExcludeRgb          = 0x00000040,
        /// <summary>
        /// IntersectRgn and ExcludeRgb act on the hrgnClip argument of GetDCEx.
        /// </summary>
        IntersectRgn        = 0x00000080,
        ExcludeUpdate       = 0x00000100,
        IntersectUpdate     = 0x00000200,
        LockWindowUpdate    = 0x00000400,
        Validate            = 0x00200000
    }
}
