namespace Meltavex.Libraries.WindowsControls.Win32
{
    public class CustomDrawReturnFlags
    {
        #region Constants
        /// <summary>
        /// These are return values for the NM_CUSTOMDRAW notification. They are public static
        /// fields rather than const, so they can be reassigned at runtime.
        /// </summary>
        public static int DoDefault = (int)0;       // Indicates that the control should do the default drawing for that stage or item
        public static int NewFont = (int)2;         // Indicates that the calling procedure has selected a font other than the default font into the device context. (Hence, another font should be used)
        public static int SkipDefault = (int)4;     // Indicates that the calling procedure has performed all the drawing and the control should not do any further drawing.
        public static int NotifyPostPaint = (int)16;// Indicates that the control should call the parent window for CDDS_POSTPAINT notifications for each item.
                                                    //      This flag will only have an effect if returned after an item's CDDS_ITEMPREPAINT stage.
                                                    //      If CDRF_NOTIFYPOSTPAINT is set after a CDDS_ITEMPREPAINT notification returns, the control sends a CDDS_ITEMPOSTPAINT notification to the parent window.
        public static int NotifyItemDraw = (int)32; // Indicates that the control should call the parent window for CDDS_ITEMPREPAINT and CDDS_ITEMPOSTPAINT notifications for each subitem.
                                                    //      This flag will only have an effect if returned during a CDDS_ITEMPREPAINT notification for each item.
                                                    //      If CDRF_NOTIFYITEMDRAW is set during a CDDS_ITEMPREPAINT notification, the control sends CDDS_ITEMPREPAINT | CDDS_SUBITEM and CDDS_ITEMPOSTPAINT | CDDS_SUBITEM notifications for each of the item’s subitems.
        #endregion
    }
}
