namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Item state during a custom draw cycle.
    /// </summary>
    public enum CustomDrawItemState : int
    {
        /// <summary>
        /// Selected includes the Default bit, so test with equality rather than a bit mask.
        /// </summary>
        Selected    = 0x0201,
        Default     = 0x0200
    }
}
