namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Draw state during a custuom draw cycle. These can be or'ed together to check which state a custom draw is in.
    /// </summary>
    public enum CustomDrawDrawState : int
    {
        /// <summary>
        /// PreErase equals PrePaint | PostPaint numerically, so stages must be compared for
        /// equality rather than tested with bit masks.
        /// </summary>
        PrePaint = 0x00000001,
        PostPaint = 0x00000002,
        PreErase = 0x00000003,
        PostErase = 0x00000004,
        /// <summary>
        /// Mask a value with Item to tell per-item stages from the control-wide ones.
        /// </summary>
        Item = 0x00010000,              // the dwItemSpec member is the index of the item being drawn
        ItemRepaint = 0x00010001,       // same as CDDS_ITEM | CDDS_PREPAINT
        ItemPostPaint = 0x00010002,     // same as CDDS_ITEM | CDDS_POSTPAINT
        ItemPreErase = 0x00010003,      // same as CDDS_ITEM | CDDS_PREERASE
        ItemPostErase = 0x00010004,     // same as CDDS_ITEM | CDDS_POSTERASE
        SubItem = 0x00020000,
    }
}
